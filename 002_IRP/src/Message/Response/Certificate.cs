/*
 * Response describing one certificate. The XML carries the certificate type as a raw string, and
 * CertificateType decodes it in a way that depends on the protocol version. The creation time is
 * written under whichever element name CreatedItemType selects. For V1_2, the profile name, serial
 * number, status and creation time are left out of the output.
 */
using ProtocolVersion = IRP.Common.Enumerator.ProtocolVersion;
using System;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common;
    using IRP.Common.Enumerator;
    using IRP.Common.Extension;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Certificate : Response
    {
        [XmlElement(ElementName = "Certificate")]
        public string Cert { get; set; }
        [XmlElement(ElementName = "Certificate_Name")]
        public string CertificateName { get; set; }
        [XmlIgnore]
        public CertificateType CertificateType
        {
            get
            {
                // For V1_2 the element holds text that is matched against CertificateTypeV2
                // descriptions and then mapped through EnumMapping.ToCertType. For other versions
                // it holds a number: for example, "2" becomes (CertificateType)2, and non-numeric
                // text makes Convert.ToInt16 throw.
                if (Version == ProtocolVersion.V1_2)
                    return (CertificateType)EnumMapping.ToCertType[CertificateTypeEle.GetValueFromDescription<CertificateTypeV2>()];

                return (CertificateType)Convert.ToInt16(CertificateTypeEle);
            }
        }
        [XmlElement(ElementName = "Certificate_Type")]
        public string CertificateTypeEle { get; set; }
        [XmlElement(ElementName = "Profile_Name")]
        public string ProfileName { get; set; }
        [XmlIgnore]
        public DateTime CreationTime { get; set; }
        [XmlIgnore]
        public CreationTimeChoice CreatedItemType;
        /// <summary>
        /// XmlChoiceIdentifier ties this property to CreatedItemType. On reading, CreatedItemType
        /// records whether Created or Creation_Time appeared; on writing, its value picks the
        /// element name.
        /// </summary>
        [XmlChoiceIdentifier("CreatedItemType")]
        [XmlElement(ElementName = "Created")]
        [XmlElement(ElementName = "Creation_Time")]
        public string Creation_Time_Ele
        {
            get
            {
                return CreationTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            }
            set
            {
                CreationTime = DateTime.Parse(value).ToUniversalTime();
            }
        }
        [XmlElement(ElementName = "Certificate_Status")]
        public CertificateStatus CertStatus { get; set; }
        [XmlElement(ElementName = "Serial_No")]
        public string SerialNo { get; set; }

        public bool ShouldSerializeCreation_Time_Ele()
        {
            // Both conditions must hold, so either an unset time or a V1_2 message leaves out the
            // element.
            return CreationTime != default(DateTime) && Version != ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeProfileName()
        {
            return Version != ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeSerialNo()
        {
            return Version != ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeCertStatus()
        {
            return Version != ProtocolVersion.V1_2;
        }
    }
}
