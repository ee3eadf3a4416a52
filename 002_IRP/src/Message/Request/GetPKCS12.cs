/*
 * Reuses GetKeyArchive's fields under the GetPKCS12 message type. That changes the archive-name
 * element and drops the passphrase.
 */
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Message.Response;
using System;
using System.Text;
using System.Xml.Serialization;
using IRP.Infrastructure;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName="Message",Namespace="")]
    public class GetPKCS12:GetKeyArchive
    {
        public GetPKCS12():base(MessageTypes.Default.GetPKCS12)
        {
        }

        /// <summary>
        /// This method hides the base method rather than overriding it. A call made through a
        /// GetKeyArchive reference runs the base version and serializes the request as
        /// GetKeyArchive.
        /// </summary>
        public new KeyArchive Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetPKCS12>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));
        }

    }
}
