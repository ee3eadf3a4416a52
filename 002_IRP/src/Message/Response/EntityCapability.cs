using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common.Enumerator;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class EntityCapability : Response
    {
        /// <summary>
        /// CapType selects whether Token is written as Capability_Token or as Data, and records
        /// which one was read.
        /// </summary>
        [XmlIgnore]
        public EntityCapabilityChoice CapType;
        [XmlChoiceIdentifier("CapType")]
        [XmlElement(ElementName = "Capability_Token")]
        [XmlElement(ElementName = "Data")]
        public string Token { get; set; }
    }
}
