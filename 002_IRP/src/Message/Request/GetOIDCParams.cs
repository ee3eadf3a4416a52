/*
 * Asks for the OIDC parameters of a Domain. Execute serializes this object, encodes the XML as
 * UTF-8 and returns the OIDCParams response from the base Execute, passing the short timeout.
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
    [XmlRoot(ElementName = "Message",Namespace="")]
    public class GetOIDCParams:Request<OIDCParams>,IRequestProcessor<OIDCParams>
    {
        /// <summary>
        /// A null Domain is left out of the XML.
        /// </summary>
        [XmlElement("Domain")]
        public string Domain { get; set; }

        public GetOIDCParams():base(MessageTypes.Default.GetOIDCParams)
        {
        }

        public OIDCParams Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetOIDCParams>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }
    }
}
