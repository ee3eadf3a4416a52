/*
 * Describes one certificate profile as XML elements: name, hierarchy, type, thresholds, validity,
 * algorithms and keystore details. For V1_2, GetProfiles fills most of it from hierarchy data and
 * leaves KeystoreAuto, KeystorePath, KeystorePin and OtaUri at their defaults.
 */
using IRP.Common.Enumerator;
using IRP.Infrastructure;
using System.Xml.Serialization;


namespace IRP.Message.Response
{
    public class CertificateProfile
    {
        [XmlElement(ElementName = "Profile_Name")]
        public string ProfileName { get; set; }

        [XmlElement(ElementName = "Hierarchy_Name")]
        public string HierarchyName { get; set; }

        /// <summary>
        /// Under XmlSerializer's default rules, enum-typed elements are written and read by member
        /// name unless the enum declares its own XmlEnum names.
        /// </summary>
        [XmlElement(ElementName = "Certificate_Type")]
        public CertificateType CertificateType { get; set; }

        [XmlElement(ElementName = "Renewal_Threshold")]
        public int RenewalThreshold { get; set; }

        [XmlElement(ElementName = "Validation_Threshold")]
        public int ValidationThreshold { get; set; }

        [XmlElement(ElementName = "Allow_Revocation")]
        public bool AllowRevocation { get; set; }

        /// <summary>
        /// This is a count of days. The V1_2 path in GetProfiles derives it as years times 365.
        /// </summary>
        [XmlElement(ElementName = "Validity_Days")]
        public int ValidityDays { get; set; }

        [XmlElement(ElementName = "Key_Algorithm")]
        public KeyAlgorithm KeyAlgorithm { get; set; }

        [XmlElement(ElementName = "Hash_Algorithm")]
        public HashAlgorithm HashAlgorithm { get; set; }

        [XmlElement(ElementName = "Keystore_Type")]
        public KeyStoreType KeystoreType { get; set; }

        [XmlElement(ElementName = "Keystore_Name")]
        public string KeystoreName { get; set; }

        [XmlElement(ElementName = "Keystore_Auto")]
        public bool KeystoreAuto { get; set; }

        [XmlElement(ElementName = "Keystore_Path")]
        public string KeystorePath { get; set; }

        [XmlElement(ElementName = "Keystore_Pin")]
        public string KeystorePin { get; set; }

        [XmlElement(ElementName = "Ota_Uri")]
        public string OtaUri { get; set; }
    }
}
