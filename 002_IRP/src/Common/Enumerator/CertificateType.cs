using System.Xml.Serialization;

namespace IRP.Common.Enumerator
{
    /// <summary>
    /// XmlEnum maps each type to the numeric text exchanged with the server, "0" to "12".
    /// </summary>
    public enum CertificateType
    {
        [XmlEnum("0")] UNKNOWN,
        [XmlEnum("1")] TLSCLIENTAUTH,
        [XmlEnum("2")] TLSSERVERAUTH,
        [XmlEnum("3")] SMIMESIGNING,
        [XmlEnum("4")] SMIMEENCRYPTION,
        [XmlEnum("5")] SMIMEDUAL,
        [XmlEnum("6")] SCARDAUTH,
        [XmlEnum("7")] CODESIGNING,
        [XmlEnum("8")] DOCSIGNING,
        [XmlEnum("9")] DEVICEAUTH,
        [XmlEnum("10")] OCSPSIGNING,
        [XmlEnum("11")] VMC,
        [XmlEnum("12")] TIMESTAMPING
    }

    /// <summary>
    /// Values are sparse and equal to their XmlEnum text; gaps are numbers not used.
    /// </summary>
    internal enum CertificateTypeV2
    {
        /// <summary>
        /// Only kUnknown has a description, so GetDescription returns member names for all others.
        /// </summary>
        [System.ComponentModel.Description("Unknown")]
        [XmlEnum("0")] kUnknown = 0,
        // [2]; /// Not applicable - Registration agency cert type
        // [3]; /// Not applicable - Certificate authority cert type
        [XmlEnum("4")] kEndEntityServer = 4,/// End Entity Server Certificate Profile
        // [5]; /// Not applicable - CA
        [XmlEnum("6")] kALL = 6,/// All certificate types
        [XmlEnum("7")] kSMIME = 7,/// All SMIME certificate types (applies to SMIMESIGNING, SMIMEENCRYPTION, and SMIMEDUAL)
        [XmlEnum("8")] kCLIENTAUTH = 8,/// Security Client Certificate Profile
        [XmlEnum("9")] kSMIMESIGN = 9,/// Security Email Signing Certificate Profile
        [XmlEnum("10")] kSMIMEENC = 10,/// Security Email Encryption Certificate Profile
        // [11]; /// Not applicable
        [XmlEnum("12")] kEscrowAgent = 12,/// Security Escrow Agent Certificate Profile
        [XmlEnum("13")] kSCARDAUTH = 13,/// Security Smart Card Authentication Client Profile
        [XmlEnum("14")] kCodeSign = 14,// Security Code Signing Certificate Profile
        [XmlEnum("15")] kDocSign = 15,// Security Document Signing Certificate Profile
        [XmlEnum("16")] kDeviceAuth = 16,// Security Device Authentication Certificate Profile
        [XmlEnum("17")] kOCSPSign = 17,// Security OCSP Signing Certificate Profile
        [XmlEnum("18")] kVMC = 18,// Security Verified Mark Certificate Profile
        [XmlEnum("19")] kTimeStamp = 19,// Security Time Stamping Certificate Profile

        // [20]; /// Not applicable - Cod00 firmware signing
        // [21]; /// Not applicable - Cod01 firmware signing
    }
}
