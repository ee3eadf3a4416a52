/*
 * Common reply envelope. Request.Execute first deserializes the buffered reply into this type to
 * compare its message ID and protocol version with the request, and only then reads the full typed
 * response.
 */
using IRP.Common.Enumerator;
using System;
using System.Xml.Serialization;
namespace IRP.Message.Base
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Response
    {
        [XmlElement(ElementName = "Message_Request_Type")]
        public string MessageRequestType { get; set; }

        [XmlElement(ElementName = "Status")]
        public ResponseStatus Status { get; set; }

        [XmlElement(ElementName = "Failure_Info")]
        public string FailureInfo { get; set; }

        [XmlElement(ElementName = "Retry_After")]
        public short RetryAfter { get; set; }

        [XmlElement(ElementName = "Request_Status")]
        public string RequestStatus { get; set; }

        [XmlElement(ElementName = "Message_Type")]
        public string MessageType { get; set; }

        [XmlElement(ElementName = "Protocol_Version")]
        public ProtocolVersion Version { get; set; }

        /// <summary>
        /// Either element spelling is accepted, and deserialization records in MsgIDType which one
        /// the server sent.
        /// </summary>
        [XmlChoiceIdentifier("MsgIDType")]
        [XmlElement(ElementName = "Message_ID", Type = typeof(uint))]
        [XmlElement(ElementName = "Message_Id", Type = typeof(uint))]
        public uint MessageId { get; set; }

        [XmlIgnore]
        public MessageIdChoice MsgIDType { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public Response()
        {
        }
    }
}
