/*
 * Response listing capabilities as repeated Capability elements, plus a User_Capability flag that
 * the constructor sets to true unless it is changed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Infrastructure;
    using IRP.Message.Base;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Capabilities : Response
    {
        [XmlElement(ElementName = "Capability")]
        public List<string> Capability { get; set; }
        [XmlElement(ElementName = "User_Capability")]
        public bool User_Capability { get; set; }

        public Capabilities()
        {
            User_Capability = true;
        }
    }
}
