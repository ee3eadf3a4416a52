/*
 * Request that submits a certificate signing request with its name, profile, certificate type,
 * creation time and validity days, and returns the server's Acknowledgement. Choice properties
 * switch element names by protocol version. V1_2 uses CSR_Name, CSR and Created, with the fixed
 * type text "End-Entity Client". Other versions use Csr_Name, Csr, Creation_Time and the numeric
 * CertType. Execute serializes the object and sends it with the long timeout.
 */
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Base;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Xml.Serialization;
using Enum = IRP.Common.Enumerator;

namespace IRP.Message.Request
{
    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class PutCsr : Request<Acknowledgement>, IRequestProcessor<Acknowledgement>
    {
        [XmlIgnore]
        public Enum.CertificateType CertType { get; set; }

        /// <summary>
        /// The element name comes from CsrNameItemType, which depends only on Version.
        /// </summary>
        [XmlChoiceIdentifier("CsrNameItemType")]
        [XmlElement(ElementName = "Csr_Name", Type = typeof(string))]
        [XmlElement(ElementName = "CSR_Name", Type = typeof(string))]
        public string CsrName { get; set; }

        [XmlElement(ElementName = "Profile_Name")]
        public string Profile_Name { get; set; }


        /// <summary>
        /// Outside V1_2 the short value of CertType is written as text. The empty setter keeps the
        /// property serializable and ignores values read back.
        /// </summary>
        [XmlElement(ElementName = "Certificate_Type")]
        public string CertificateType { get => Version == Enum.ProtocolVersion.V1_2 ? "End-Entity Client" : ((short)CertType).ToString(); set { } }

        [XmlIgnore]
        public DateTime CreationTime { get; set; }


        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created", Type = typeof(string))]
        [XmlElement(ElementName = "Creation_Time", Type = typeof(string))]
        public string Creation_Time_Ele
        {
            // Same pattern as the other requests: literal T and Z, milliseconds, and no UTC
            // conversion.
            get => CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            set => CreationTime = DateTime.Parse(value);
        }

        [XmlElement(ElementName = "Validity_Days")]
        public int Validity_Days { get; set; }

        /// <summary>
        /// Written as CSR under V1_2 and as Csr otherwise, as chosen by CsrItemType.
        /// </summary>
        [XmlElement(ElementName = "CSR", Type = typeof(string))]
        [XmlElement(ElementName = "Csr", Type = typeof(string))]
        [XmlChoiceIdentifier("CsrItemType")]
        public string Csr { get; set; }

        [XmlIgnore]
        public Enum.CsrItemChoice CsrItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CsrItemChoice.CSR : Enum.CsrItemChoice.Csr; set { } }

        [XmlIgnore]
        public Enum.CsrNameItemChoice CsrNameItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CsrNameItemChoice.CSR_Name : Enum.CsrNameItemChoice.Csr_Name; set { } }

        [XmlIgnore]
        public Enum.CreationTimeChoice CreatedItemType { get => Version == Enum.ProtocolVersion.V1_2 ? Enum.CreationTimeChoice.Created : Enum.CreationTimeChoice.Creation_Time; set { } }

        public PutCsr() : base(MessageTypes.Default.PutCsr)
        {
        }

        /// <summary>
        /// Execute the Request type and return the response
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public new Acknowledgement Execute(ITcp client)
        {
            MessageSerializer<PutCsr> messageSerializer = new MessageSerializer<PutCsr>();
            string request = messageSerializer.Serialize(this);
            byte[] req = System.Text.Encoding.UTF8.GetBytes(request);
            // CSR requests wait up to LONG_TIMEOUT instead of the base default SHORT_TIMEOUT.
            return Execute(client, req, TimeSpan.FromSeconds(Common.Constants.LONG_TIMEOUT));

        }
    }
}
