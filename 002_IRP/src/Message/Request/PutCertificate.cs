/*
 * Request that sends a certificate with its name, profile, type and creation time, and returns the
 * server's Acknowledgement. Element names and some content depend on the protocol version. Under
 * V1_2 it writes PKCS7, Created and the fixed type text "End-Entity Client". Under other versions
 * it writes Certificate, Creation_Time and the numeric CertType. Execute serializes the object
 * itself and hands the bytes to the base Execute.
 */
using IRP.Infrastructure;
using System;
using System.Text;
using System.Xml.Serialization;
using Enum = IRP.Common.Enumerator;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using IRP.Common.Interface;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class PutCertificate : Request<Acknowledgement>, IRequestProcessor<Acknowledgement>
    {

        [XmlIgnore]
        public Enum.CertificateType CertType { get; set; }

        [XmlElement(ElementName = "Certificate_Name")]
        public string CertificateName { get; set; }

        [XmlElement(ElementName = "Profile_Name")]
        public string ProfileName { get; set; }

        [XmlElement(ElementName = "Certificate_Type")]
        public string CertificateType
        {
            // Outside V1_2, a CertType whose underlying value is 2 is written as "2". The setter
            // is empty because XmlSerializer skips properties without a public setter, so any
            // value read back is dropped.
            get => Version == Enum.ProtocolVersion.V1_2 ? "End-Entity Client" : ((short)CertType).ToString();
            set { }
        }

        [XmlIgnore]
        public DateTime CreationTime { get; set; }

        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created", Type = typeof(string))]
        [XmlElement(ElementName = "Creation_Time", Type = typeof(string))]
        public string Creation_Time_Ele
        {
            // T and Z are literal text in the pattern and no UTC conversion is done, so the value
            // is written as held, including milliseconds.
            get => CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read.
            set => CreationTime = DateTime.Parse(value);
        }

        [XmlElement(ElementName = "Certificate", Type = typeof(string))]
        [XmlElement(ElementName = "PKCS7", Type = typeof(string))]
        [XmlChoiceIdentifier("CertItemType")]
        public string Cert { get; set; }

        /// <summary>
        /// Picks the Cert element name on write: PKCS7 under V1_2, Certificate otherwise.
        /// </summary>
        [XmlIgnore]
        public Enum.CertItemChoice CertItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CertItemChoice.PKCS7 : Enum.CertItemChoice.Certificate; set { } }

        [XmlIgnore]
        public Enum.CreationTimeChoice CreatedItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CreationTimeChoice.Created : Enum.CreationTimeChoice.Creation_Time; set { } }

        public PutCertificate() : base(MessageTypes.Default.PutCertificate)
        {
        }

        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            MessageSerializer<PutCertificate> messageSerializer = new MessageSerializer<PutCertificate>();
            string request = messageSerializer.Serialize(this);
            byte[] req = Encoding.UTF8.GetBytes(request);
            // No timeout is passed, so the base Execute falls back to SHORT_TIMEOUT.
            return Execute(client, req);

        }
    }
}
