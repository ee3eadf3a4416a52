/*
 * Response for an acknowledgement, read and written by XmlSerializer under a root element named
 * Message. The creation time passes through a string element, and UserId is written only for
 * protocol V1_2 replies to the Upa request type.
 */
using System;
using System.Xml.Serialization;
using IRP.Message.Base;
using MessageTypes = IRP.Infrastructure.MessageTypes;
using ProtocolVersion = IRP.Common.Enumerator.ProtocolVersion;

namespace IRP.Message.Response
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Acknowledgement : Base.Response
    {
        [XmlElement(ElementName = "Creation_Time")]
        public string Creation_Time_Ele
        {
            get
            {
                // The setter stores the parsed time as UTC, which is what the trailing Z in this
                // format assumes.
                return CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            set
            {
                CreationTime = DateTime.Parse(value).ToUniversalTime();
            }
        }
        [XmlIgnore]
        public DateTime CreationTime { get; set; }
        [XmlElement(ElementName = "UserId")]
        public string UserId { get; set; }
        public bool ShouldSerializeCreation_Time_Ele()
        {
            // An unset CreationTime leaves out the Creation_Time element entirely.
            return CreationTime != default(DateTime);
        }

        public bool ShouldSerializeUserId()
        {
            return Version == ProtocolVersion.V1_2 && MessageRequestType == MessageTypes.Default.Upa;
        }
    }
}
