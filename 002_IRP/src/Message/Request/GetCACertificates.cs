/*
 * Requests the CA certificates of one hierarchy, with HierarchyName as its only field of its own.
 * Execute serializes the message, encodes it as UTF-8 and hands it to the base Execute with the
 * short timeout, which returns a CACertificates response.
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
    public class GetCACertificates:Request<CACertificates>,IRequestProcessor<CACertificates>
    {
        [XmlElement("Hierarchy_Name")]
        public string HierarchyName { get; set; }

        public CACertificates Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetCACertificates>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }

        public GetCACertificates():base(MessageTypes.Default.GetCACertificates)
        {
        }
    }
}
