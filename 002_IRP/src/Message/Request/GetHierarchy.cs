/*
 * Fetches the hierarchy named by HierarchyName: Execute serializes this request, encodes it as
 * UTF-8 and sends it with the short timeout. GetProfiles also calls it for V1_2 to build
 * certificate profiles from the returned hierarchy.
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
    public class GetHierarchy:Request<Hierarchy>,IRequestProcessor<Hierarchy>
    {
        [XmlElement("Hierarchy_Name")]
        public string HierarchyName { get; set; }

        public Hierarchy Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetHierarchy>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }

        public GetHierarchy():base(MessageTypes.Default.GetHierarchy)
        {
        }
    }
}
