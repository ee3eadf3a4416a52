/*
 * Response describing a certificate hierarchy: its name, CRL and AIA URIs, and contact details.
 * Each contact field accepts two element spellings, and a matching choice field records which one
 * was read and selects which one is written. Renewal days, validation frequency, user revocation
 * and certificate types are written only for protocol V1_2.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IRP.Message.Response
{
    using IRP.Common.Enumerator;
    using IRP.Common.Interface;
    using IRP.Infrastructure;
    using IRP.Message.Base;
    using Item = IRP.Common.Enumerator.ArchiveItemChoice;

    [XmlRoot(ElementName = "Message", Namespace = "")]
    public class Hierarchy : Response
    {
        [XmlElement(ElementName = "Hierarchy_Name")]
        public string HierarchyName { get; set; }
        [XmlElement(ElementName = "Crl_Dp_Uri")]
        public string CrlDpUri { get; set; }
        [XmlElement(ElementName = "Aia_Ocsp_Uri")]
        public string AiaOcspUri { get; set; }
        [XmlElement(ElementName = "Aia_Ca_Crt_Uri")]
        public string AiaCaCrtUri { get; set; }
        [XmlElement(ElementName = "RenewalDays")]
        public int RenewalDays { get; set; }
        [XmlElement(ElementName = "ValidationFrequency")]
        public int ValidationFrequency { get; set; }
        [XmlElement(ElementName = "UserRevocation")]
        public bool UserRevocation { get; set; }
        [XmlElement(ElementName = "Certificate_Types")]
        public List<string> CertTypes { get; set; }
        /// <summary>
        /// Set CNameType, CEmailType and CPhoneType before serializing, because their values pick
        /// between the underscored and the joined element names. If left unset, they hold the
        /// enum's default value.
        /// </summary>
        [XmlChoiceIdentifier("CNameType")]
        [XmlElement(ElementName = "Contact_Name")]
        [XmlElement(ElementName = "ContactName")]
        public string ContactName { get; set; }
        [XmlChoiceIdentifier("CEmailType")]
        [XmlElement(ElementName = "Contact_Email")]
        [XmlElement(ElementName = "ContactEmail")]
        public string ContactEmail { get; set; }
        [XmlChoiceIdentifier("CPhoneType")]
        [XmlElement(ElementName = "Contact_Phone")]
        [XmlElement(ElementName = "ContactPhone")]
        public string ContactPhone { get; set; }

        [XmlIgnore]
        public ContactNameChoice CNameType;
        [XmlIgnore]
        public ContactEmailChoice CEmailType;
        [XmlIgnore]
        public ContactPhoneChoice CPhoneType;

        public Hierarchy()
        {
            // CertTypes starts empty rather than null, so adding types needs no null check, and an
            // empty list writes no Certificate_Types elements.
            CertTypes = new List<string>();
        }

        public bool ShouldSerializeRenewalDays()
        {
            // Without these version checks, the int and bool fields would be written for every
            // version, even when they are 0 or false.
            return Version == ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeValidationFrequency()
        {
            return Version == ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeUserRevocation()
        {
            return Version == ProtocolVersion.V1_2;
        }

        public bool ShouldSerializeCertTypes()
        {
            return Version == ProtocolVersion.V1_2;
        }
    }
}
