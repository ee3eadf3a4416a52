/*
 * Queries a capability for either a user or a node. The message type is left empty at construction
 * and is set in Execute depending on whether NodeId is set. Version picks the name of the
 * capability element. The request is serialized, encoded as UTF-8 and sent with the long timeout.
 */
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using System;
using System.Text;
using System.Xml.Serialization;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName="Message",Namespace="")]
    public class GetEntityCapability:Request<EntityCapability>,IRequestProcessor<EntityCapability>
    {
        [XmlChoiceIdentifier("CapNameItem")]
        [XmlElement("Capability")]
        [XmlElement("UserCapability")]
        public EntityCapabilities Capability { get; set; }

        [XmlElement("User_Id")]
        public string UserId { get; set; }

        [XmlElement("Node_Id")]
        public string NodeId { get; set; }

        [XmlElement("Assign")]
        public bool Assign { get; set; }

        [XmlIgnore]
        public CapabilityItemChoice CapNameItem
        {
            get
            {
                // V1_2 writes the element as UserCapability, and every other version writes
                // Capability.
                return Version == ProtocolVersion.V1_2 ? CapabilityItemChoice.UserCapability : CapabilityItemChoice.Capability;
            }
            set
            { }
        }

        public GetEntityCapability():base(String.Empty)
        {
        }

        public EntityCapability Execute(IRP.Net.ITcp client)
        {
            // This assignment has to run before serialization so that the chosen type goes into
            // the XML. A null or empty NodeId selects the user query, and any other value selects
            // the node query, even when UserId is also set.
            MessageType = String.IsNullOrEmpty(NodeId)
                                ? MessageTypes.Default.GetUserCapability
                                : MessageTypes.Default.GetNodeCapability;

            var serializer = new MessageSerializer<GetEntityCapability>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));
        }
    }
}
