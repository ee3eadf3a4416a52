/*
 * Holds shared constants for the built-in KMIP server and one logging helper. The constants are
 * default crypto lengths, short codes for object kinds, object states and search-parameter data
 * types, and internal error-message strings. DumperKMIPSearchParam writes a search parameter to
 * the global dumper, one line per field. Its DataType value picks which value fields get written.
 */
using System;

namespace SBKMIPBuiltInServer
{
    public class __Global
    {
        public const int SB_KMIP_DEFAULT_CERT_CRYPTO_LENGTH = 32;
        public const int SB_KMIP_DEFAULT_PUBLICKEY_CRYPTO_LENGTH = 2048;
        public const int SB_KMIP_DEFAULT_ECKEY_CRYPTO_LENGTH = 521;
        public const string SB_KMIP_ATTRIBUTE_LIST_NAME = "Attribute List";

        /// <summary>
        /// Object kind codes compared as shorts. A new kind needs a value not already used by 0, 1
        /// or 2.
        /// </summary>
        public const short okCertificate = 0;
        public const short okKey = 1;
        public const short okOther = 2;

        /// <summary>
        /// Object state codes; the name osArhived is kept exactly as spelled, so callers must refer
        /// to it by that spelling.
        /// </summary>
        public const short osAll = 0;
        public const short osOnline = 1;
        public const short osArhived = 2;

        /// <summary>
        /// Search data type codes. DumperKMIPSearchParam switches on exactly these five values to
        /// decide which of TElKMIPSearchParam's value fields to print.
        /// </summary>
        public const short sdtString = 0;
        public const short sdtInteger = 1;
        public const short sdtDateTime = 2;
        public const short sdtBool = 3;
        public const short sdtByteArray = 4;

        /// <summary>
        /// Internal message texts, available to code in this assembly for its error reports.
        /// </summary>
        internal const string SIllegalCertificateAlgorithm = "Illegal algorithm for certificate";
        internal const string SIllegalSymmetricKeyAlgorithm = "Illegal algorithm for symmetric key";
        internal const string SIllegalPublicKeyAlgorithm = "Illegal algorithm for public key";
        internal const string SIllegalPrivateKeyAlgorithm = "Illegal algorithm for private key";
        internal const string SIllegalHashAlgorithm = "Illegal hash algorithm";
        internal const string SIllegalHMACAlgorithm = "Illegal HMAC algorithm";
        internal const string SIncorrectAttributes = "Incorrect attributes for search";
        internal const string SErrorSavingData = "Error saving data";
        internal const string SIllegalCryptoAlgorithm = "Illegal crypto algorithm";
        internal const string SMismatchedCryptoAlgorithm = "Mismatched crypto algorithm";
        internal const string SUnsupportedCertType = "Unsupported certificate type";
        internal const string SMultiPartPublicKeyEncryptNotSupport = "Multi-part encryption with public key not supported";
        internal const string SMultiPartCCMEncryptNotSupport = "Multi-part encryption in CCM mode not supported";
        internal const string SMultiPartPrivateKeyDecryptNotSupport = "Multi-part decryption with private key not supported";
        internal const string SMultiPartCCMDecryptNotSupport = "Multi-part decryption in CCM mode not supported";
        internal const string SMultiPartSignatureVerifyNotSupport = "Multi-part signature verify not supported";
        internal const string SIllegalObjectType = "Illegal object type";

        public __Global()
        {
        }

        /// <summary>
        /// Writes every line at the caller's Level, tagged with the given object id and source
        /// names. Three lines (name, count, multiple flag) are always written once dumping is on,
        /// followed by the type-specific lines.
        /// </summary>
        internal static void DumperKMIPSearchParam(SBDumper.TSBDumperDetailLevel Level, string ObjectId, string SourcePackage, string SourceModule,
                                                   string SourceClass, string SourceMethod, TElKMIPSearchParam SearchParam)
        {
            // When no dumper exists or its Level is 0, the method returns before reading
            // SearchParam. Nothing is formatted in that case.
            SBDumper.TElDumper Dumper = SBDumper.__Global.Dumper;
            if ((Dumper == null) || (Dumper.Level == 0))
            {
                return;
            }

            Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Name: " + SearchParam.Name);
            Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Count: " + SBStrUtils.__Global.IntToStr(SearchParam.Count));
            Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Multiple: " + SBUtils.__Global.SBBoolToStr(SearchParam.Multiple));

            // A DataType outside 0 to 4 matches no case, so only the three common lines appear.
            switch (SearchParam.DataType)
            {
                case sdtString:
                {
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: String");
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SearchParam.StringValue);
                    break;
                }
                // Integer and date-time parameters are ranges, so both the minimum and the maximum
                // are printed rather than a single value.
                case sdtInteger:
                {
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: Integer");
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Min value: " + SBStrUtils.__Global.IntToStr(SearchParam.MinIntValue));
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Max value: " + SBStrUtils.__Global.IntToStr(SearchParam.MaxIntValue));
                    break;
                }
                case sdtDateTime:
                {
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: DateTime");
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Min value: " + SBUtils.__Global.DateTimeToString(SearchParam.MinDateTimeValue));
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Max value: " + SBUtils.__Global.DateTimeToString(SearchParam.MaxDateTimeValue));
                    break;
                }
                case sdtBool:
                {
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: Boolean");
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value: " + SBUtils.__Global.SBBoolToStr(SearchParam.BoolValue));
                    break;
                }
                case sdtByteArray:
                {
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Type: ByteArray");
                    Dumper.WriteString(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, "Value:");
                    // A null ByteValue gives Length 0, so WriteBinary is asked for an empty range.
                    // For example, a 16-byte value is dumped from offset 0 for 16 bytes.
                    byte[] Value = SearchParam.ByteValue;
                    byte[] LengthSource = SearchParam.ByteValue;
                    int Length = (LengthSource != null) ? LengthSource.Length : 0;
                    Dumper.WriteBinary(Level, ObjectId, SourcePackage, SourceModule, SourceClass, SourceMethod, Value, 0, Length);
                    break;
                }
            }
        }
    }
}
