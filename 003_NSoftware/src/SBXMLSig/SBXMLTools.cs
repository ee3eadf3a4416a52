/*
 * Holds the fixed English message texts that XML signature code in this assembly uses for its
 * errors, plus one table of HMAC output lengths. Every member is an internal constant or a static
 * read-only field, so nothing here keeps changing state or needs calls in any order.
 */
using SBX509;
using SBXMLDefs;
using SBUtils;
using SBXMLSig;
using SBXMLCore;
using SBConstants;
 
namespace SBXMLSig
{
	/// <summary>
    /// Contains different constants used by XML Security.
    /// </summary>
    public class __Global
    {
        // Private consts
        internal const string SXMLNoKeyDataAvailable = @"No key data available.";
        /// <summary>
        /// Key-data messages name the key kind that a signing or checking step expected but did not
        /// get.
        /// </summary>
        internal const string SXMLHMACKeyDataExpected = @"HMAC key data expected.";
        internal const string SXMLDSAKeyDataExpected = @"DSA key data expected.";
        internal const string SXMLRSAKeyDataExpected = @"RSA key data expected.";
        internal const string SXMLGOST94KeyDataExpected = @"GOST R 34.10-94 key data expected.";
        internal const string SXMLGOST2001KeyDataExpected = @"GOST R 34.10-2001 key data expected.";
        internal const string SXMLECDSAKeyDataExpected = @"ECDSA key data expected";
        internal const string SXMLRSAPSSParametersExpected = @"RSA-PSS parameters expected";
        internal const string SXMLUnsupportedHMACMethod = @"HMAC method not supported.";
        internal const string SXMLUnsupportedSignMethod = @"Signature method not supported.";
        internal const string SXMLUnsupportedSignatureAlgorithm = @"Unsupported signature algorithm.";
        internal const string SXMLSignatureNotLoaded = @"Signature not loaded or already removed.";
        internal const string SXMLNoCanon = @"No canonicalization method used.";
        internal const string SXMLCertUnsupportedSignMethod =
            @"Signature method not supported for this type of the certificate.";
        internal const string SXMLTooManyQualifyingProperties = @"Too many QualifyingProperties elements.";
        internal const string SXMLTooManySignatureProperties =
           @"SignatureProperties element exist in more than one QualifyingProperties.";
        internal const string SXMLNoSignatureProperties =
            @"SignatureProperties element doesn't exist in QualifyingProperties.";
        internal const string SXMLInternalError = @"Internal error";
        internal const string SXMLBadAsyncState = @"Bad asynchronous operation state";

        /// <summary>
        /// The asynchronous messages cover a pre-signed signature that cannot be found and
        /// signature methods that cannot run in async mode.
        /// </summary>
        internal const string SXMLAsyncSignatureNotFound =  @"Pre-signed Signature element not found";
        internal const string SXMLAsyncModeNotSupported = @"Async mode is not supported for this signature method type.";
        /// <summary>
        /// A format string whose single {0} placeholder the caller fills with the timestamp failure
        /// detail.
        /// </summary>
        internal const string SFXMLTimestampFailed = @"Timestamp failed ({0}).";

        /// <summary>
        /// Seven entries, read by index; 160 appears twice, at index 1 and at index 6.
        /// </summary>
        internal static readonly int[] HMACOutputLengthes =
            {128, 160, 224, 256, 384, 512, 160};
    }

    /// <summary>
    /// Unit adds nothing, so the inherited constants can also be reached through the Unit name.
    /// </summary>
    public class Unit : __Global
    {
    }
}
