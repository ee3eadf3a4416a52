/*
 * Result codes for validating signatures on Office documents in binary, OpenDocument and Open XML
 * form, both for the whole signature and for each signed entry or part, plus where an Open XML
 * signature embeds its certificate. In every status enum Unknown is 0 and Valid is 1.
 */
using SBXMLSig;

namespace SBOfficeSecurity
{
    public enum TSBOfficeBinarySignatureValidationStatus : int
    {
        Unknown = 0,
        Valid = 1,
        ValidButNotEntries = 2,
        InvalidSignature = 3,
        NoCertificate = 4,
        InvalidPackageObjectReferenceDigest = 5,
        InvalidApplicationObjectReferenceDigest = 6,
        InvalidReferenceDigest = 7,
        // other names the callers use
        BadTimestamp = 8,
        /// <summary>
        /// BadTimestamp and ValidButNotTrusted take the new values 8 and 9 rather than repeating
        /// earlier ones, so each is a distinct status.
        /// </summary>
        ValidButNotTrusted = 9
    }
    public enum TSBOfficeBinaryEntryValidationStatus : int
    {
        Unknown = 0,
        Valid = 1,
        InvalidSignature = 2,
        InvalidDigest = 3,
        EntryIsMissing = 4,
        EntryNotSigned = 5,
    }
    public enum TSBOpenOfficeSignatureValidationStatus : int
    {
        Unknown = 0,
        Valid = 1,
        ValidButNotEntries = 2,
        InvalidSignature = 3,
        NoCertificate = 4,
        InvalidReferenceDigest = 5,
        // other names the callers use
        CRLError = 6,
        /// <summary>
        /// CRLError is 6 and NoCACert is 7, so both are distinct from the statuses above.
        /// </summary>
        NoCACert = 7
    }
    public enum TSBOpenOfficeEntryValidationStatus : int
    {
        Unknown = 0,
        Valid = 1,
        InvalidSignature = 2,
        InvalidDigest = 3,
        EntryIsMissing = 4,
    }

    /// <summary>
    /// InSignature is 0, so a default-initialized field of this type selects it.
    /// </summary>
    public enum TSBOfficeOpenXMLEmbedCertificate : int
    {
        InSignature = 0,
        InCertificatePart = 1,
        InSignedCertificatePart = 2,
        None = 3,
    }

    public enum TSBOfficeOpenXMLSignatureValidationStatus : int
    {
        Unknown = 0,
        Valid = 1,
        ValidButNotParts = 2,
        InvalidSignature = 3,
        NoCertificate = 4,
        InvalidPackageObjectReferenceDigest = 5,
        InvalidApplicationObjectReferenceDigest = 6,
        InvalidReferenceDigest = 7,
        // other names the callers use
        ValidButNotPackageObject = 8
    }

    public enum TSBOfficeOpenXMLPartValidationStatus : int
    {
        Unknown = 0,
        Valid = 1,
        InvalidSignature = 2,
        InvalidDigest = 3,
        InvalidContentType = 4,
        PartIsMissing = 5,
    }
}
