/*
 * Quit request that carries only the base message type, protocol version and random message ID.
 * Execute serializes it and returns the server's Acknowledgement.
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
    public class Quit : Request<Acknowledgement>, IRequestProcessor<Acknowledgement>
    {
        public Quit() : base(MessageTypes.Default.Quit)
        {
        }

        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            MessageSerializer<Quit> messageSerializer = new MessageSerializer<Quit>();
            string request = messageSerializer.Serialize(this);
            byte[] req = System.Text.Encoding.UTF8.GetBytes(request);
            // No timeout is given, so the base Execute waits SHORT_TIMEOUT. It throws if the
            // reply's message ID or version does not match this request.
            return Execute(client, req);

        }
    }
}
