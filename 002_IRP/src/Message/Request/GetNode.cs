/*
 * Looks up a node by id, with Version choosing NodeId or Node_Id as the element name. Execute
 * refuses V1_2 with InvalidOperationException before serializing. For other versions the XML is
 * encoded as UTF-8 and sent with the short timeout, and a Node is returned.
 */
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Text;
using System.Xml.Serialization;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message",Namespace="")]
    public class GetNode:Request<Node>,IRequestProcessor<Node>
    {
        
        
        [XmlElement("Node_Id")]
        [XmlElement("NodeId")]
        [XmlChoiceIdentifier("NodeItemType")]
        public string NodeId { get; set; }

        [XmlIgnore]
        public NodeIdChoice NodeItemType
        {
            get
            {
                // NodeId is chosen for V1_2 and Node_Id for every other version.
                return Version == ProtocolVersion.V1_2 ? NodeIdChoice.NodeId : NodeIdChoice.Node_Id;
            }
            // Values the serializer assigns are dropped, so the choice always follows Version.
            set
            { }
        }

        public GetNode():base(MessageTypes.Default.GetNode)
        {
        }

        public Node Execute(ITcp client)
        {
            if (Version == ProtocolVersion.V1_2)
                throw new InvalidOperationException("Operation not supported");

            var serializer = new MessageSerializer<GetNode>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }
    }
}
