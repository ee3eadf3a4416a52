/*
 * Asks for the capabilities of a Domain. Execute serializes this object, encodes the XML as UTF-8
 * and calls the base Execute with the short timeout to get a Capabilities response.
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
    public class GetCapabilities:Request<Capabilities>,IRequestProcessor<Capabilities>
    {
        /// <summary>
        /// XmlSerializer leaves a null Domain out of the XML instead of writing an empty element.
        /// </summary>
        [XmlElement("Domain")]
        public string Domain { get; set; }

        public Capabilities Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetCapabilities>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }

        public GetCapabilities():base(MessageTypes.Default.GetCapabilities)
        {
        }
    }
}
