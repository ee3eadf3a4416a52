/*
 * PutKeyArchive sent under the PutPKCS12 message type. The inherited choices therefore write
 * PKCS12-style archive element names, and ShouldSerializePassphrase decides about the passphrase
 * from this message type.
 */
using IRP.Infrastructure;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Xml.Serialization;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class PutPKCS12 : PutKeyArchive
    {
        public PutPKCS12() : base(MessageTypes.Default.PutPKCS12)
        {
        }
        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            // The serializer must be typed to PutPKCS12, because a serializer built for
            // PutKeyArchive rejects a derived instance it was not told about.
            MessageSerializer<PutPKCS12> messageSerializer = new MessageSerializer<PutPKCS12>();
            string request = messageSerializer.Serialize(this);
            byte[] req = System.Text.Encoding.UTF8.GetBytes(request);
            return Execute(client, req, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));

        }
    }
}
