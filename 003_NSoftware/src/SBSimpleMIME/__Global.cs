/*
 * Holds format strings used to report DomainKeys signing failures, message assembly failures and
 * empty mandatory fields.
 */
using SBConstants;
using SBDomainKeys;
using SBLDAPCommon;
using SBMIMECommon;
using SBMessageClasses;
using SBPEM;
using SBPFX;
using SBPKCS12;
using SBPKCS7;
using SBPublicKeyCrypto;
using SBSimpleMessages;
using SBSMIME;
using SBSymmetricCrypto;
using SBTSPCommon;
using SBUtils;
using SBVCard;
using SBX509;
using SBCMS;
using SBCustomCertStorage;

namespace SBSimpleMIME
{
    public static class __Global
    {
        /// <summary>
        /// The %d and %s markers are printf-style placeholders for an error number or a field name.
        /// </summary>
        internal const string SDomainKeysSigningFailed = "DomainKeys signing failed due to error %d";
        internal const string SMessageAssemblyFailed = "Message could not be assembled due to error %d";
        internal const string SMandatoryFieldEmpty = "Mandatory field %s is empty";
    }
}
