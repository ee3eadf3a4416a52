/*
 * Holds the SASL module's shared constants and its client factory. The clients draw on the
 * mechanism names, error codes and message texts kept here, and the DIGEST-MD5 names list that
 * mechanism's directive keys. CreateSASLClient maps a mechanism name to a new client. Its array
 * overload picks the first name in the caller's list for which a client exists.
 */
using SBUtils;
using System.Security.Cryptography;
using SBX509;


namespace SBSASL
{
    public class __Global
    {

        /// <summary>
        /// Aliases of the TSBSASLSecurityLevel members; the base client reports saslAuthOnly unless
        /// a subclass overrides GetSecurityLevel.
        /// </summary>
        public const TSBSASLSecurityLevel saslAuthOnly = TSBSASLSecurityLevel.saslAuthOnly;
        public const TSBSASLSecurityLevel saslAuthIntegrity = TSBSASLSecurityLevel.saslAuthIntegrity;
        public const TSBSASLSecurityLevel saslAuthConfidentiality = TSBSASLSecurityLevel.saslAuthConfidentiality;
        /// <summary>
        /// Mechanism names as returned by MechanismName; the factory builds clients for PLAIN,
        /// LOGIN, CRAM-MD5, DIGEST-MD5 and XOAUTH2 only, so EXTERNAL, ANONYMOUS, NTLM and GSSAPI
        /// make it return null.
        /// </summary>
        public const string SB_SASL_MECHANISM_PLAIN = "PLAIN";
        public const string SB_SASL_MECHANISM_LOGIN = "LOGIN";
        public const string SB_SASL_MECHANISM_CRAM_MD5 = "CRAM-MD5";
        public const string SB_SASL_MECHANISM_EXTERNAL = "EXTERNAL";
        public const string SB_SASL_MECHANISM_ANONYMOUS = "ANONYMOUS";
        public const string SB_SASL_MECHANISM_DIGEST_MD5 = "DIGEST-MD5";
        public const string SB_SASL_MECHANISM_NTLM = "NTLM";
        public const string SB_SASL_MECHANISM_GSSAPI = "GSSAPI";
        public const string SB_SASL_MECHANISM_XOAUTH2 = "XOAUTH2";
        /// <summary>
        /// Error codes are consecutive offsets from this base; the CRAM-MD5 client raises base + 1
        /// when given an empty challenge.
        /// </summary>
        public const int SB_SASL_ERROR_BASE = 47696;
        public const int SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE = SB_SASL_ERROR_BASE + 1;
        public const int SB_SASL_CRAM_ERROR_INVALID_CHALLENGE = SB_SASL_ERROR_BASE + 2;
        public const int SB_SASL_DIGEST_ERROR_INVALID_CHALLENGE = SB_SASL_ERROR_BASE + 3;
        public const int SB_SASL_DIGEST_ERROR_INVALID_REALM = SB_SASL_ERROR_BASE + 4;
        public const int SB_SASL_DIGEST_ERROR_PARAMETER_NOT_SPECIFIED = SB_SASL_ERROR_BASE + 5;
        public const int SB_SASL_XOAUTH2_ERROR_UNKNOWN_RESPONSE = SB_SASL_ERROR_BASE + 6;
        public const int SB_SASL_XOAUTH2_ERROR_AUTHENTICATION_FAILED = SB_SASL_ERROR_BASE + 7;

        /// <summary>
        /// Message texts for raised errors; those containing {0} are format strings that take one
        /// argument.
        /// </summary>
        internal const string SEmptyValueName = "Value name cannot be empty";

        internal const string SEmptyChallenge = "Server challenge cannot be empty";
        internal const string SInvalidChallenge = "Server challenge is invalid";

        internal const string SRepeatedQuotation = "Repeated quotations not allowed";

        internal const string SDigestMD5RealmError = "Server not contain user specified realm";

        internal const string SXOAuth2UnknownResponse = "Failed to parse server response";
        internal const string SDuplicateName = "Duplicate name: {0}";
        internal const string SDigestMD5NoRequiredParameter = "Required parameter not specified: {0}";
        internal const string SDigestMD5InvalidServerParameter = "Invalid server parameter: {0}";
        internal const string SXOAuth2AuthenticationFailed = "Authentication failed with status {0}";
        /// <summary>
        /// Lower-case directive names used as keys in DIGEST-MD5 challenge and response strings.
        /// </summary>
        internal const string SB_SASL_DIGEST_MD5_NONCE = "nonce";
        internal const string SB_SASL_DIGEST_MD5_REALM = "realm";
        internal const string SB_SASL_DIGEST_MD5_QOP = "qop";
        internal const string SB_SASL_DIGEST_MD5_QOP_AUTH = "auth";
        internal const string SB_SASL_DIGEST_MD5_QOP_AUTH_INT = "auth-int";
        internal const string SB_SASL_DIGEST_MD5_QOP_AUTH_CONF = "auth-conf";
        internal const string SB_SASL_DIGEST_MD5_STALE = "stale";
        internal const string SB_SASL_DIGEST_MD5_MAXBUF = "maxbuf";
        internal const string SB_SASL_DIGEST_MD5_CHARSET = "charset";
        internal const string SB_SASL_DIGEST_MD5_CHARSET_UTF8 = "utf-8";
        internal const string SB_SASL_DIGEST_MD5_ALGORITHM = "algorithm";
        internal const string SB_SASL_DIGEST_MD5_ALGORITHM_MD5_SESS = "md5-sess";
        internal const string SB_SASL_DIGEST_MD5_CIPHER = "cipher";
        internal const string SB_SASL_DIGEST_MD5_CIPHER_3DES = "3des";
        internal const string SB_SASL_DIGEST_MD5_CIPHER_DES = "des";
        internal const string SB_SASL_DIGEST_MD5_CIPHER_RC4_40 = "rc4-40";
        internal const string SB_SASL_DIGEST_MD5_CIPHER_RC4 = "rc4";
        internal const string SB_SASL_DIGEST_MD5_CIPHER_RC4_56 = "rc4-56";
        internal const string SB_SASL_DIGEST_MD5_AUTH_PARAM = "auth-param";
        internal const string SB_SASL_DIGEST_MD5_USERNAME = "username";
        internal const string SB_SASL_DIGEST_MD5_PASSWORD = "password";
        internal const string SB_SASL_DIGEST_MD5_CNONCE = "cnonce";
        internal const string SB_SASL_DIGEST_MD5_NC = "nc";
        internal const string SB_SASL_DIGEST_MD5_DIGEST_URI = "digest-uri";
        internal const string SB_SASL_DIGEST_MD5_SERV_TYPE = "serv-type";
        internal const string SB_SASL_DIGEST_MD5_HOST = "host";
        internal const string SB_SASL_DIGEST_MD5_SERV_NAME = "serv-name";
        internal const string SB_SASL_DIGEST_MD5_RESPONSE = "response";
        internal const string SB_SASL_DIGEST_MD5_AUTHZID = "authzid";
        internal const string SB_SASL_DIGEST_MD5_RESPONSE_AUTH = "rspauth";


        /// <summary>
        /// Returns a newly created client for the named mechanism, or null when no supported name
        /// matches.
        /// </summary>
        public static TElSASLClient CreateSASLClient(string Mechanism)
        {
            TElSASLClient Result = null;

            // An empty name returns null before any comparison is made.
            if (SBStrUtils.__Global.StringIsEmpty(Mechanism))
            {
                return Result;
            }

            // Names are tested in a fixed order with StringEquals, its third argument set to true;
            // the first match decides the client type.
            if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_PLAIN, true))
                Result = new TElSASLPlainClient();
            else
                if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_LOGIN, true))
                    Result = new TElSASLLoginClient();
                else
                    if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_CRAM_MD5, true))
                        Result = new TElSASLCRAMMD5Client();
                    else
                        if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_DIGEST_MD5, true))
                            Result = new TElSASLDigestMD5Client();
                        else
                            if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_XOAUTH2, true))
                                Result = new TElSASLXOAuth2Client();
            // Result stays null when no supported name matched.
            return Result;
        }

        /// <summary>
        /// Tries each name in array order and returns the first client created, so array order sets
        /// preference: {"GSSAPI", "PLAIN", "LOGIN"} returns a PLAIN client and never tests LOGIN.
        /// </summary>
        public static TElSASLClient CreateSASLClient(string[] Mechanisms)
        {
            int I;
            TElSASLClient Result = null;
            // A null array, an empty array or one with no supported names returns null.
            if (Mechanisms != null)
            {
                for (I = 0; I < Mechanisms.Length; I++)
                {
                    Result = CreateSASLClient(Mechanisms[I]);
                    if (Result != null)
                    {
                        return Result;
                    }
                }
            }
            return Result;
        }
    }
}
