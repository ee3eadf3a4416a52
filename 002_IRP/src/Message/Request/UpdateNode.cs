/*
 * Request built on CreateNode's members but sent with the UpdateNode message type, returning an
 * Acknowledgement. It is refused under protocol V1_2: both the constructor and Execute throw
 * InvalidOperationException for that version.
 */
using IRP.Infrastructure;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Xml.Serialization;
using Enum = IRP.Common.Enumerator;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class UpdateNode : CreateNode
    {
        public UpdateNode() : base(MessageTypes.Default.UpdateNode)
        {
            if (Version == Enum.ProtocolVersion.V1_2)
            {
                throw new InvalidOperationException("Operation not supported");
            }
        }
        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            // Checked again because Version has a public setter and may be set to V1_2 after
            // construction.
            if (Version == Enum.ProtocolVersion.V1_2)
            {
                throw new InvalidOperationException("Operation not supported");
            }

            // Typed to UpdateNode rather than CreateNode so the serializer accepts this derived
            // instance.
            MessageSerializer<UpdateNode> messageSerializer = new MessageSerializer<UpdateNode>();
            string request = messageSerializer.Serialize(this);
            byte[] req = System.Text.Encoding.UTF8.GetBytes(request);
            // SHORT_TIMEOUT is passed explicitly; it equals the value the base Execute would use
            // by default.
            return Execute(client, req, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }
    }
}
