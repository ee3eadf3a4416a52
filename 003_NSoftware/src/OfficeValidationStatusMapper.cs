/// <summary>
/// Converts each of six SBOfficeSecurity validation-status enums into one shared integer scale.
/// These cover whole signatures and single parts or entries in OpenXML, binary and OpenOffice
/// documents. Every overload maps Valid to 0, the invalid-signature, bad-digest and missing-item
/// statuses to 2, and anything else to 4; only the three signature-level overloads also return 3,
/// for NoCertificate. The overload is picked by the compile-time type of the argument, so callers
/// get the same scale whichever format produced the status.
/// </summary>
public class OfficeValidationStatusMapper {
        public static int ToValidity(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus Status) {
            int result;
            switch (Status) {
            // ValidButNotParts is grouped with the failures below and yields 2, so only a plain
            // Valid status yields 0.
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.Valid:
            result = 0;
            break;
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts:
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature:
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidPackageObjectReferenceDigest:
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidApplicationObjectReferenceDigest:
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidReferenceDigest:
            result = 2;
            break;
            case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate:
            result = 3;
            break;
            // Any status without its own case, including an integer cast to the enum outside its
            // named members, ends here as 4 rather than throwing.
            default:
            result = 4;
            break;
            }

            return result;
        }
        /// <summary>
        /// Same grouping as the OpenXML signature overload, with ValidButNotEntries in place of
        /// ValidButNotParts; for example InvalidPackageObjectReferenceDigest gives 2 and
        /// NoCertificate gives 3.
        /// </summary>
        public static int ToValidity(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus Status) {
            int result;
            switch (Status) {
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.Valid:
            result = 0;
            break;
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.ValidButNotEntries:
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidSignature:
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest:
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidApplicationObjectReferenceDigest:
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidReferenceDigest:
            result = 2;
            break;
            case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.NoCertificate:
            result = 3;
            break;
            default:
            result = 4;
            break;
            }

            return result;
        }
        /// <summary>
        /// This enum has three failure cases, ValidButNotEntries, InvalidSignature and
        /// InvalidReferenceDigest, and no package or application object digest cases to map.
        /// </summary>
        public static int ToValidity(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus Status) {
            int result;
            switch (Status) {
            case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.Valid:
            result = 0;
            break;
            case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.ValidButNotEntries:
            case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.InvalidSignature:
            case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest:
            result = 2;
            break;
            case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.NoCertificate:
            result = 3;
            break;
            default:
            result = 4;
            break;
            }

            return result;
        }
        /// <summary>
        /// Part-level statuses have no certificate case, so this overload returns only 0, 2 or 4; a
        /// missing part counts as 2, like a bad digest or content type.
        /// </summary>
        public static int ToValidity(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus Status) {
            int result;
            switch (Status) {
            case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.Valid:
            result = 0;
            break;
            case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.InvalidSignature:
            case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.InvalidDigest:
            case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.InvalidContentType:
            case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.PartIsMissing:
            result = 2;
            break;
            default:
            result = 4;
            break;
            }

            return result;
        }
        public static int ToValidity(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus Status) {
            int result;
            switch (Status) {
            case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.Valid:
            result = 0;
            break;
            case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.InvalidSignature:
            case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.InvalidDigest:
            case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EntryIsMissing:
            result = 2;
            break;
            // EntryNotSigned has its own case but gives 4, the same as the default branch, so an
            // unsigned entry gets the 4 of an unlisted status rather than the 2 of a missing
            // entry.
            case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EntryNotSigned:
            result = 4;
            break;
            default:
            result = 4;
            break;
            }

            return result;
        }
        /// <summary>
        /// OpenOffice entries map like binary entries minus the unsigned case, for example
        /// EntryIsMissing gives 2 and any unlisted status gives 4.
        /// </summary>
        public static int ToValidity(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus Status) {
            int result;
            switch (Status) {
            case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.Valid:
            result = 0;
            break;
            case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.InvalidSignature:
            case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.InvalidDigest:
            case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.EntryIsMissing:
            result = 2;
            break;
            default:
            result = 4;
            break;
            }

            return result;
        }
}
