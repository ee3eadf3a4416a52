/*
 * Requests one certificate by name, profile and serial number. Some element names and the
 * Certificate_Type text depend on Version, and V1_2 gets the alternative spellings and a fixed
 * type string. Execute sends the request with the long timeout and returns the Certificate
 * response.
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
    public class GetCertificate:Request<Response.Certificate>,IRequestProcessor<Response.Certificate>
    {
        

        [XmlElement("Certificate_Name")]
        public string CertificateName { get; set; }

        [XmlElement("Profile_Name")]
        public string ProfileName { get; set; }

        [XmlIgnore]
        public CertificateType CertType { get; set; }

        [XmlElement("Certificate_Type")]
        public string CertificateType { 
            get 
            {
                // For V1_2 the text is always "End-Entity Client". Otherwise it is CertType's
                // numeric value: for example, a member whose value is 2 is written as "2". Because
                // the setter is empty, reading XML never changes CertType.
                return Version == ProtocolVersion.V1_2 ? "End-Entity Client" : ((short)CertType).ToString();
            }
            set { }
        }

        [XmlIgnore]
        public DateTime CreationTime { get; set; }

        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created")]
        [XmlElement(ElementName = "Creation_Time")]
        public string Creation_Time_Ele
        {
            get
            {                
                // CreationTime is formatted as stored, with no time-zone conversion, and the
                // trailing Z is written as literal text. If the value was never set,
                // DateTime.MinValue is printed.
                return CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            set
            {
                 // DateTime.Parse throws on null or unparsable text, and that stops
                 // deserialization.
                 CreationTime = DateTime.Parse(value);               
            }
        }

        [XmlElement("Serial_No")]
        public string SerialNo { get; set; }

        [XmlIgnore]
        public CreationTimeChoice CreatedItemType { 
            get 
            {
                // Created is chosen for V1_2 and Creation_Time for all other versions.
                return Version == ProtocolVersion.V1_2 ? CreationTimeChoice.Created : CreationTimeChoice.Creation_Time;
            }
            set {  }
        }


        public GetCertificate():base(MessageTypes.Default.GetCertificate)
        {}


        public Response.Certificate Execute(IRP.Net.ITcp client)
        {
            var serializer = new MessageSerializer<GetCertificate>();
            var requestXml = serializer.Serialize(this);
            var requestPayload = ASCIIEncoding.UTF8.GetBytes(requestXml);

            return Execute(client, requestPayload, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));
        }
    }
}
