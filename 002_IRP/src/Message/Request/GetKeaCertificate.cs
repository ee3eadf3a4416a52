/*
 * Sends a request with no fields of its own, only what the base Request writes under the
 * GetKeaCertificate message type. It returns the Certificate that the base Execute produces, using
 * the short timeout.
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
    public class GetKeaCertificate:Request<Certificate>,IRequestProcessor<Certificate>
    {
        public GetKeaCertificate():base(MessageTypes.Default.GetKeaCertificate)
        {
            
        }

        public Certificate Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetKeaCertificate>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }
    }
}
