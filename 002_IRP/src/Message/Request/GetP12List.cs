/*
 * Requests a list of PKCS#12 entries and carries a name, a filter, a maximum count and a last
 * index. Version decides how the name element is spelled. Execute sends the XML, encoded as UTF-8,
 * with the short timeout and returns a P12List.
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
    public class GetP12List:Request<P12List>,IRequestProcessor<P12List>
    {
        [XmlChoiceIdentifier("P12NameType")]
        [XmlElement("PKCS12_Name")]
        [XmlElement("Pkcs12_Name")]
        public string P12Name { get; set; }

        /// <summary>
        /// A null Filter is left out of the XML rather than written as empty.
        /// </summary>
        [XmlElement("Filter")]
        public string Filter { get; set; }

        /// <summary>
        /// Because this is a value type it is always written, as 0 when it was not set. The same
        /// holds for LastIndex.
        /// </summary>
        [XmlElement("Max_Count")]
        public int MaxCount { get; set; }

        [XmlElement("Last_Index")]
        public int LastIndex { get; set; }

        [XmlIgnore]
        public ArchiveNameItemChoice P12NameType
        {
            get
            {
                // V1_2 writes the element as PKCS12_Name, and all other versions write
                // Pkcs12_Name.
                return Version == ProtocolVersion.V1_2 ? ArchiveNameItemChoice.PKCS12_Name : ArchiveNameItemChoice.Pkcs12_Name;
            }
            set
            { }
        }

        public GetP12List():base(MessageTypes.Default.GetPKCS12List)
        {
        }

        public P12List Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetP12List>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.SHORT_TIMEOUT));
        }
    }

}
