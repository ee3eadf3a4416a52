/*
 * Supplies the shared pieces of the PDF security handlers: public aliases for signature types,
 * message texts for errors, a matcher for relative distinguished names, and two exception
 * families. The message constants come in two kinds, plain texts and format strings with {0} and
 * {1} placeholders, which fit the exception constructors that take a format string and parameters.
 * CompareRDNARBug checks whether each attribute it examines in one relative distinguished name
 * also appears in another, and it honours the global flag that lets tags be ignored. Unit derives
 * from __Global, so the same constants and routines can be reached through either class name.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using SBASN1;
using SBASN1Tree;
using SBCipher;
using SBConstants;
using SBCustomCertStorage;
using SBHashFunction;
using SBPDF;
using SBPDFCustomHandler;
using SBPKCS7;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBRDN;
using SBRandom;
using SBStrUtils;
using SBUtils;
using SBX509;
using static SBArrayUtils.__Global;
using static SBConstants.__Global;
using static SBStrUtils.StringExtension;
using static SBUtils.Unit;
namespace SBPDFSecurity
{
    public partial class __Global
    {
        /// <summary>
        /// Constant copies of the enum members, so code that imports __Global statically can use
        /// the bare names without qualifying the enum type.
        /// </summary>
        public const TSBPDFPublicKeySignatureType pstX509RSASHA1 = TSBPDFPublicKeySignatureType.pstX509RSASHA1;

        public const TSBPDFPublicKeySignatureType pstPKCS7SHA1 = TSBPDFPublicKeySignatureType.pstPKCS7SHA1;

        /// <summary>
        /// These public texts can be used by callers outside the assembly, while the internal texts
        /// below are visible only inside it.
        /// </summary>
        public const string SPDFNoSigningCertificate = "No signing certificate found";

        public const string SPDFInvalidPKCS7Data = "Invalid PKCS#7 data";

        public const string SPDFTSPClientNotFound = "TSP client component not found";

        internal const string SPDFNoCertificateForEncryptionFound = "No proper certificate for encryption found";

        internal const string SPDFSignerCertificateNotFound = "Signer certificate not found";

        internal const string SPDFFailedToGenerateEncryptionKey = "Failed to generate encryption key";

        internal const string SPDFNotBoundToDocument = "Security handler is not bound to PDF document";

        internal const string SPDFUnexpectedCipherInfo = "Unexpected cipher info";

        internal const string SPDFUnsupportedFeature = "Unsupported feature";

        internal const string SPDFInvalidSigningCertificateChain = "Invalid signing certificate chain";

        internal const string SPDFUnsupportedHashAlgorithm = "Hash algorithm not supported";

        internal const string SPDFFailedToVerifyPermissions = "Failed to verify permissions";

        internal const string SPDFInvalidPasswordInfo = "Invalid password info";

        internal const string SPDFUnsupportedSignatureType = "Unsupported signature type";

        /// <summary>
        /// Format strings start with SF; each {n} placeholder takes the parameter at that position,
        /// so formatting SFPDFUnsupportedRevision with 5 gives "Unsupported revision: 5".
        /// </summary>
        internal const string SFPDFUnsupportedRevision = "Unsupported revision: {0}";

        internal const string SFPDFUnsupportedAlgorithm = "Unsupported algorithm: {0}";

        internal const string SFPDFUnsupportedKeyEncryptionAlgorithm = "Unsupported key encryption algorithm: {0}";

        internal const string SFPDFEncryptionFailed = "Encryption failed (error {0})";

        /// <summary>
        /// Holds two placeholders, {0} then {1}, so it needs one of the overloads that supply two
        /// parameters.
        /// </summary>
        internal const string SFPDFSigningFailedCodeInfo = "Signing failed (error {0} {1})";

        internal const string SFPDFInvalidPKCS7Data = "Invalid PKCS#7 data (error {0})";

        #region Declaration section

        public static readonly TByteArrayConst SB_OID_ADBE_REVOCATION_INFO_ARCHIVAL = (TByteArrayConst)"";
        #endregion

        #region Class/Record/Interface implementations

        /// <summary>
        /// Returns true when every attribute among the first MinCount of Name1 has a match in
        /// Name2, where a match needs an equal OID, equal value bytes, and an equal tag unless
        /// SBRDN.__Global.IgnoreTagsWhenComparingRDNs is set. The test is one-directional and does
        /// not pair entries one to one, so swapping the arguments can change the result.
        /// </summary>
        internal static bool CompareRDNARBug(TElRelativeDistinguishedName Name1, TElRelativeDistinguishedName Name2)
        {
            byte[] OID = SBUtils.__Global.EmptyArray();

            byte[] Val = SBUtils.__Global.EmptyArray();

            int I, J, MinCount;
            bool Found = false;
            byte Tag;
            bool Result = false;
            // Only the first MinCount attributes of Name1 are examined. For example, if Name1 is
            // [CN=A, O=B, C=X] and Name2 is [O=B, CN=A], MinCount is 2, CN=A and O=B are both
            // found, and the result is true even though C=X is never looked at.
            MinCount = (int)Math.Min(Name1.Count, Name2.Count);
            // If either name has no attributes, the method returns false, even when both names are
            // empty.
            if (MinCount == 0)
            {
                return Result;
            }
            for (I = 0; I <= MinCount - 1; I++)
            {
                OID = Name1.get_OIDs(I);
                Val = Name1[I];
                Tag = Name1.get_Tags(I);
                Found = false;
                // The inner loop scans all of Name2 rather than only its first MinCount entries,
                // and a single Name2 entry may satisfy several identical Name1 entries, so
                // duplicates in Name1 do not need duplicates in Name2.
                for (J = 0; J <= Name2.Count - 1; J++)
                {
                    // The OID and the value are compared as raw bytes. The tag test is skipped
                    // entirely when the global ignore flag is on, so the same text stored under
                    // different string tags still counts as a match.
                    if ((SBUtils.__Global.CompareContent(Name2.get_OIDs(J), OID)) && (SBUtils.__Global.CompareContent(Name2[J], Val)) &&
                        (Name2.get_Tags(J) == Tag || SBRDN.__Global.IgnoreTagsWhenComparingRDNs))
                    {
                        Found = true;
                        break;
                    }
                }
                // One unmatched attribute is enough to return false at once, and the remaining
                // attributes are not checked.
                if (!Found)
                {
                    return Result;
                }
            }
            // This is reached only after every examined attribute of Name1 has found a match.
            Result = true;
            return Result;
        }
        #endregion

        #region Auxilliary routines

        internal static void InternalFinalize()
        {
        }
        #endregion
    }

    /// <summary>
    /// This exception family is for public-key security handler failures; each constructor passes
    /// its arguments unchanged to the matching EElPDFSecurityHandlerError constructor.
    /// </summary>
    public class EElPDFPublicKeySecurityHandlerError : EElPDFSecurityHandlerError
    {
        public EElPDFPublicKeySecurityHandlerError(string AMessage) : base(AMessage)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The overloads that take a format string expect AMessageFormat to contain as many
        /// placeholders as they have parameters, for example SFPDFUnsupportedAlgorithm with one
        /// string.
        /// </summary>
        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// These overloads also carry a supplementary error code next to the main one, for example
        /// the two codes that SFPDFSigningFailedCodeInfo displays.
        /// </summary>
        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPublicKeySecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Adds nothing of its own; because it inherits __Global, members such as the message constants
    /// and CompareRDNARBug are also reachable as Unit members.
    /// </summary>
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }

    /// <summary>
    /// This exception family is for password security handler failures and has the same constructor
    /// set as the public-key family, each overload forwarding directly to the base class.
    /// </summary>
    public class EElPDFPasswordSecurityHandlerError : EElPDFSecurityHandlerError
    {
        public EElPDFPasswordSecurityHandlerError(string AMessage) : base(AMessage)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElPDFPasswordSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    public partial class EElPDFPublicKeySecurityHandlerPKCS7Error : EElPDFPublicKeySecurityHandlerError
    {
        /// <summary>
        /// The field is protected, so only this class or types derived from it can assign it; other
        /// code reads the value through ErrorInfo.
        /// </summary>
        protected string FErrorInfo;

        /// <summary>
        /// A read-only view of FErrorInfo; it returns whatever was last stored there, which may be
        /// null if nothing assigned it.
        /// </summary>
        public string ErrorInfo
        {
            get
            {
                return FErrorInfo;
            }
        }
    }
}
