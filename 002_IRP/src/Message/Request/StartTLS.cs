/*
 * StartTLS request with no fields of its own. Execute serializes it and returns the server's
 * Acknowledgement.
 */
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using System.Xml.Serialization;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class StartTls : Request<Acknowledgement>, IRequestProcessor<Acknowledgement>
    {
        public StartTls() : base(MessageTypes.Default.StartTLS)
        {
        }

        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            MessageSerializer<StartTls> messageSerializer = new MessageSerializer<StartTls>();
            string request = messageSerializer.Serialize(this);
            byte[] req = System.Text.Encoding.UTF8.GetBytes(request);
            // Only the request and acknowledgement exchange happens here, with the default
            // SHORT_TIMEOUT. Nothing in this method changes the connection passed as client.
            return Execute(client, req);

        }
    }
}
