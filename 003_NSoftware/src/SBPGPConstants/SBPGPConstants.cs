/*
 * Defines the numeric vocabulary of the PGP layer. It holds a protection-level enum mirrored as
 * constants, and short codes for algorithms, curves, packet tags, signature subpackets, signature
 * types, trust levels, revocation reasons, text encodings and write flags. It also holds byte
 * constants for armor and cleartext markers. Codes are grouped only by name prefix, and groups
 * reuse numbers (0 is plaintext, uncompressed and automatic hash alike), so a value means
 * something only together with its group. SKAlgorithms and SKAlgorithmNames form a parallel
 * id-to-name table, and Unit exposes every constant through inheritance.
 */
using SBConstants;
using SBUtils;
using SBPGPConstants;
namespace SBPGPConstants
{
    /// <summary>
    /// Protection levels rise from 0 to 3, so ordering comparisons between them follow the strength
    /// of the level.
    /// </summary>
    public enum TSBPGPProtectionType
    {
        ptNone = 0,
        ptLow = 1,
        ptNormal = 2,
        ptHigh = 3
    }
    public class __Global
    {
        /// <summary>
        /// These const copies let code inheriting from __Global or Unit write ptNone without the
        /// enum prefix; each must stay equal to its enum member.
        /// </summary>
        public const TSBPGPProtectionType ptNone = TSBPGPProtectionType.ptNone;
        public const TSBPGPProtectionType ptLow = TSBPGPProtectionType.ptLow;
        public const TSBPGPProtectionType ptNormal = TSBPGPProtectionType.ptNormal;
        public const TSBPGPProtectionType ptHigh = TSBPGPProtectionType.ptHigh;
        /// <summary>
        /// PGP Public Key algorithm: RSA - int literal 1
        /// </summary>
        public const short SB_PGP_ALGORITHM_PK_RSA = 1;
        /// <summary>
        /// Codes 2 and 3 mark RSA keys limited to one use, beside the general RSA code 1.
        /// </summary>
        public const short SB_PGP_ALGORITHM_PK_RSA_ENCRYPT = 2;
        public const short SB_PGP_ALGORITHM_PK_RSA_SIGN = 3;
        /// <summary>
        /// Public-key codes jump from 3 to 16, and 21 is absent, so these codes are not a
        /// contiguous range.
        /// </summary>
        public const short SB_PGP_ALGORITHM_PK_ELGAMAL_ENCRYPT = 16;
        public const short SB_PGP_ALGORITHM_PK_DSA = 17;
        public const short SB_PGP_ALGORITHM_PK_ECDH = 18;
        public const short SB_PGP_ALGORITHM_PK_ECDSA = 19;
        public const short SB_PGP_ALGORITHM_PK_ELGAMAL = 20;
        public const short SB_PGP_ALGORITHM_PK_EDDSA = 22;
        /// <summary>
        /// 100 lies outside the 1 to 22 span of the public-key codes above, so it never matches one
        /// of them.
        /// </summary>
        public const short SB_PGP_ALGORITHM_X509 = 100;
        /// <summary>
        /// Symmetric codes restart at 0 and overlap the public-key numbers (1 is both RSA and
        /// IDEA); codes 5 and 6 are not defined.
        /// </summary>
        public const short SB_PGP_ALGORITHM_SK_PLAINTEXT = 0;
        public const short SB_PGP_ALGORITHM_SK_IDEA = 1;
        public const short SB_PGP_ALGORITHM_SK_3DES = 2;
        public const short SB_PGP_ALGORITHM_SK_CAST5 = 3;
        public const short SB_PGP_ALGORITHM_SK_BLOWFISH = 4;
        public const short SB_PGP_ALGORITHM_SK_AES128 = 7;
        public const short SB_PGP_ALGORITHM_SK_AES192 = 8;
        public const short SB_PGP_ALGORITHM_SK_AES256 = 9;
        public const short SB_PGP_ALGORITHM_SK_TWOFISH256 = 10;
        public const short SB_PGP_ALGORITHM_CM_UNCOMPRESSED = 0;
        public const short SB_PGP_ALGORITHM_CM_ZIP = 1;
        public const short SB_PGP_ALGORITHM_CM_ZLIB = 2;
        public const short SB_PGP_ALGORITHM_CM_BZIP2 = 3;
        /// <summary>
        /// Hash code 0 asks for an automatic choice rather than naming a digest; codes 4 to 7 are
        /// not defined.
        /// </summary>
        public const short SB_PGP_ALGORITHM_MD_AUTO = 0;
        public const short SB_PGP_ALGORITHM_MD_MD5 = 1;
        public const short SB_PGP_ALGORITHM_MD_SHA1 = 2;
        public const short SB_PGP_ALGORITHM_MD_RIPEMD160 = 3;
        /// <summary>
        /// -1 is below every other algorithm code here, all of which are 0 or more, so it cannot
        /// collide with any group.
        /// </summary>
        public const short SB_PGP_ALGORITHM_UNKNOWN = -1;
        public const short SB_PGP_ALGORITHM_MD_SHA256 = 8;
        public const short SB_PGP_ALGORITHM_MD_SHA384 = 9;
        public const short SB_PGP_ALGORITHM_MD_SHA512 = 10;
        public const short SB_PGP_ALGORITHM_MD_SHA224 = 11;
        public const short SB_PGP_ALGORITHM_MD_SHA3_256 = 12;
        public const short SB_PGP_ALGORITHM_MD_SHA3_384 = 13;
        public const short SB_PGP_ALGORITHM_MD_SHA3_512 = 14;
        public const short SB_PGP_MAXPUBNUMS = 6;
        public const short SB_PGP_MAXSIGNUMS = 2;
        /// <summary>
        /// Curve 0 means unknown, so a curve field left at the default short value reads as
        /// unknown.
        /// </summary>
        public const short SB_PGP_CURVE_UNKNOWN = 0;
        public const short SB_PGP_CURVE_P256 = 1;
        public const short SB_PGP_CURVE_P384 = 2;
        public const short SB_PGP_CURVE_P521 = 3;
        public const short SB_PGP_CURVE_ED25519 = 4;
        public const short SB_PGP_CURVE_CURVE25519 = 5;
        public const short SB_PGP_CURVE_BRAINPOOLP256R1 = 6;
        public const short SB_PGP_CURVE_BRAINPOOLP512R1 = 7;
        /// <summary>
        /// Packet tags start at reserved 0; 15 and 16 are not defined before 17 to 19 follow.
        /// </summary>
        public const short SB_PGP_PKT_RESERVED = 0;
        public const short SB_PGP_PKT_PUBKEYESK = 1;
        public const short SB_PGP_PKT_SIGNATURE = 2;
        public const short SB_PGP_PKT_SYMKEYESK = 3;
        public const short SB_PGP_PKT_ONEPASSSIG = 4;
        public const short SB_PGP_PKT_SECKEY = 5;
        public const short SB_PGP_PKT_PUBKEY = 6;
        public const short SB_PGP_PKT_SECSUBKEY = 7;
        public const short SB_PGP_PKT_COMPRESSED = 8;
        public const short SB_PGP_PKT_SYMENC = 9;
        public const short SB_PGP_PKT_MARKER = 10;
        public const short SB_PGP_PKT_LITERAL = 11;
        public const short SB_PGP_PKT_TRUST = 12;
        public const short SB_PGP_PKT_USERID = 13;
        public const short SB_PGP_PKT_PUBSUBKEY = 14;
        public const short SB_PGP_PKT_USERATTR = 17;
        public const short SB_PGP_PKT_SYMENCPRO = 18;
        public const short SB_PGP_PKT_MDC = 19;
        /// <summary>
        /// Subpacket types start at 2 with gaps at 8, 13 to 15 and 17 to 19; 100 sits well outside
        /// the run.
        /// </summary>
        public const short SB_PGP_SIGSUBPKT_CREATIONTIME = 2;
        public const short SB_PGP_SIGSUBPKT_EXPIRATIONTIME = 3;
        public const short SB_PGP_SIGSUBPKT_EXPORTABLE = 4;
        public const short SB_PGP_SIGSUBPKT_TRUST = 5;
        public const short SB_PGP_SIGSUBPKT_REGEXP = 6;
        public const short SB_PGP_SIGSUBPKT_REVOCABLE = 7;
        public const short SB_PGP_SIGSUBPKT_KEYEXPIRATIONTIME = 9;
        public const short SB_PGP_SIGSUBPKT_PLACEHOLDER = 10;
        public const short SB_PGP_SIGSUBPKT_PREFERREDSYMALG = 11;
        public const short SB_PGP_SIGSUBPKT_REVOCATIONKEY = 12;
        public const short SB_PGP_SIGSUBPKT_ISSUERKEYID = 16;
        public const short SB_PGP_SIGSUBPKT_NOTATIONDATA = 20;
        public const short SB_PGP_SIGSUBPKT_PREFERREDHASHALG = 21;
        public const short SB_PGP_SIGSUBPKT_PREFERREDCOMPRALG = 22;
        public const short SB_PGP_SIGSUBPKT_KEYSERVERPREF = 23;
        public const short SB_PGP_SIGSUBPKT_PREFERREDKEYSERVER = 24;
        public const short SB_PGP_SIGSUBPKT_PRIMARYUSERID = 25;
        public const short SB_PGP_SIGSUBPKT_POLICYURL = 26;
        public const short SB_PGP_SIGSUBPKT_KEYFLAGS = 27;
        public const short SB_PGP_SIGSUBPKT_SIGNERSUSERID = 28;
        public const short SB_PGP_SIGSUBPKT_REASONFORREVOCATION = 29;
        public const short SB_PGP_SIGSUBPKT_FEATURES = 30;
        public const short SB_PGP_SIGSUBPKT_TARGET = 31;
        public const short SB_PGP_SIGSUBPKT_EMBEDDED_SIG = 32;
        public const short SB_PGP_SIGSUBPKT_ISSUER_FPR = 33;
        public const short SB_PGP_SIGSUBPKT_X509 = 100;
        /// <summary>
        /// 255, the largest value a byte holds, stands apart from every signature type listed here.
        /// </summary>
        public const short SB_PGP_SIGTYPE_DOCUMENT = 0;
        public const short SB_PGP_SIGTYPE_TEXTDOCUMENT = 1;
        public const short SB_PGP_SIGTYPE_STANDALONE = 2;
        public const short SB_PGP_SIGTYPE_UID_GENERIC = 16;
        public const short SB_PGP_SIGTYPE_UID_PERSONA = 17;
        public const short SB_PGP_SIGTYPE_UID_CASUAL = 18;
        public const short SB_PGP_SIGTYPE_UID_POSITIVE = 19;
        public const short SB_PGP_SIGTYPE_SUBKEYBINDING = 24;
        public const short SB_PGP_SIGTYPE_PKEYBINDING = 25;
        public const short SB_PGP_SIGTYPE_DIRECTKEY = 31;
        public const short SB_PGP_SIGTYPE_KEYREVOCATION = 32;
        public const short SB_PGP_SIGTYPE_SUBKEYREVOCATION = 40;
        public const short SB_PGP_SIGTYPE_CERTREVOCATION = 48;
        public const short SB_PGP_SIGTYPE_TIMESTAMP = 64;
        public const short SB_PGP_SIGTYPE_THIRDPARTY = 80;
        public const short SB_PGP_SIGTYPE_NOTSPECIFIED = 255;
        /// <summary>
        /// The subpacket type and the JPEG format code are both 1 but describe different fields.
        /// </summary>
        public const short SB_PGP_USERATTR_SUBPKT_IMAGE = 1;
        public const short SB_PGP_USERATTR_IMAGE_JPEG = 1;
        /// <summary>
        /// 0x80, 0x40 and 0x20 are single bits that can be ORed into one byte; DISABLED and
        /// WARNONLY reuse 0x20 and 0x80, so a bit's meaning depends on which set the byte is read
        /// against.
        /// </summary>
        public const short SB_PGP_TRUST_BUCKSTOP = 128;
        public const short SB_PGP_TRUST_CHECKED = 64;
        public const short SB_PGP_TRUST_CONTIGUOUS = 32;
        public const short SB_PGP_TRUST_DISABLED = 32;
        public const short SB_PGP_TRUST_WARNONLY = 128;
        /// <summary>
        /// Key trust codes skip 3 and 4, so checks must compare against the listed values rather
        /// than assume a dense 0 to 7 run.
        /// </summary>
        public const short SB_PGP_KEYTRUST_UNDEFINED = 0;
        public const short SB_PGP_KEYTRUST_UNKNOWN = 1;
        public const short SB_PGP_KEYTRUST_NOTTRUST = 2;
        public const short SB_PGP_KEYTRUST_USUALTRUST = 5;
        public const short SB_PGP_KEYTRUST_ALWAYSTRUST = 6;
        public const short SB_PGP_KEYTRUST_INKEYRING = 7;
        public const short SB_PGP_SIGTRUST_UNDEFINED = 0;
        public const short SB_PGP_SIGTRUST_UNKNOWN = 1;
        public const short SB_PGP_SIGTRUST_NOTTRUST = 2;
        public const short SB_PGP_SIGTRUST_REASONTRUST = 5;
        public const short SB_PGP_SIGTRUST_COMPLETETRUST = 6;
        public const short SB_PGP_SIGTRUST_ULTIMATETRUST = 7;
        /// <summary>
        /// UID trust is its own dense 0 to 3 scale and does not line up with key or signature
        /// trust: 2 means no trust there but marginal trust here.
        /// </summary>
        public const short SB_PGP_UIDTRUST_UNDEFINED = 0;
        public const short SB_PGP_UIDTRUST_NOTTRUST = 1;
        public const short SB_PGP_UIDTRUST_MARGINALTRUST = 2;
        public const short SB_PGP_UIDTRUST_COMPLETETRUST = 3;
        /// <summary>
        /// Key revocation reasons take 0 to 3, while the user-ID reason is 32.
        /// </summary>
        public const short SB_PGP_REVOCATION_NOREASON = 0;
        public const short SB_PGP_REVOCATION_KEY_SUPERCEDED = 1;
        public const short SB_PGP_REVOCATION_KEY_COMPROMISED = 2;
        public const short SB_PGP_REVOCATION_KEY_RETIRED = 3;
        public const short SB_PGP_REVOCATION_UID_NOLONGERVALID = 32;
        /// <summary>
        /// Encodings run 0 for automatic, 1 for binary, and 2 to 6 for Unicode forms split by byte
        /// order; 100 marks unknown outside that run.
        /// </summary>
        public const short SB_PGP_ENCODING_AUTO = 0;
        public const short SB_PGP_ENCODING_BINARY = 1;
        public const short SB_PGP_ENCODING_UTF8 = 2;
        public const short SB_PGP_ENCODING_UTF16BE = 3;
        public const short SB_PGP_ENCODING_UTF16LE = 4;
        public const short SB_PGP_ENCODING_UTF32BE = 5;
        public const short SB_PGP_ENCODING_UTF32LE = 6;
        public const short SB_PGP_ENCODING_UNKNOWN = 100;
        /// <summary>
        /// 0x03 is 0x01|0x02 and 0x09 is 0x08|0x01, so both include the NOHEADER bit. NOSIGNATURES
        /// and WRITETRUST reuse 0x01 and 0x04, so one flag word holding both sets cannot tell them
        /// apart.
        /// </summary>
        public const short SB_PGP_WRITEFLG_NOHEADER = 0x01;
        public const short SB_PGP_WRITEFLG_SIGHASHHEADER = 0x03;
        public const short SB_PGP_WRITEFLG_SIGONLYHASHED = 0x04;
        public const short SB_PGP_WRITEFLG_SIGHASHTRAILER = 0x09;
        public const short SB_PGP_WRITEFLG_NOSIGNATURES = 0x01;
        public const short SB_PGP_WRITEFLG_WRITETRUST = 0x04;
        /// <summary>
        /// 65536 bytes is 64 KiB; it is an int because it exceeds the short maximum of 32767.
        /// </summary>
        public const int SB_PGP_MAX_SIGSTREAM_LENGTH = 65536;
        /// <summary>
        /// The ids and names are parallel arrays in display order, with CAST5 (id 3) last, so an
        /// index is not an id. Id 3 is found at index 8, which gives name "CAST5". Both arrays hold
        /// 9 entries, and a new algorithm must go into both at the same position.
        /// </summary>
        public static readonly int[] SKAlgorithms = new int[] {0, 1, 2, 4, 7, 8, 9, 10, 3};
        public static readonly string[] SKAlgorithmNames = new string[] {"Plaintext", "IDEA", "Triple DES", "Blowfish", "AES128", "AES192", "AES256", "Twofish256", "CAST5"};
        /// <summary>
        /// These are the armor line words without the surrounding dashes.
        /// </summary>
        public static readonly TByteArrayConst BEGIN_LINE = (TByteArrayConst) "BEGIN ";
        public static readonly TByteArrayConst END_LINE = (TByteArrayConst) "END ";
        /// <summary>
        /// "- " is the prefix that OpenPGP cleartext dash-escaping puts before a line starting with
        /// a dash.
        /// </summary>
        public static readonly TByteArrayConst DASHSPACE = (TByteArrayConst) "- ";
        /// <summary>
        /// This is the full header line that opens a cleartext-signed message.
        /// </summary>
        public static readonly TByteArrayConst CLEARTEXT_ID = (TByteArrayConst) "-----BEGIN PGP SIGNED MESSAGE-----";
        public static readonly TByteArrayConst C_PGP_SIGN_DSS = (TByteArrayConst) "pgp-sign-dss";
        public static readonly TByteArrayConst C_PGP_SIGN_RSA = (TByteArrayConst) "pgp-sign-rsa";
        /// <summary>
        /// The prefix is three zero characters and \f (12), which read as a big-endian 32-bit
        /// length gives 12, the length of "pgp-sign-dss".
        /// </summary>
        public static readonly TByteArrayConst C_PGP_SIGN_DSS_PREFIXED = (TByteArrayConst) "\0\0\0\fpgp-sign-dss";
        public static readonly TByteArrayConst C_PGP_SIGN_RSA_PREFIXED = (TByteArrayConst) "\0\0\0\fpgp-sign-rsa";
    }
    /// <summary>
    /// Unit adds no members, and inheriting from __Global makes every constant reachable as Unit.X.
    /// </summary>
    public class Unit: __Global
    {
    }
    /// <summary>
    /// Each of these four classes holds one process-wide mutable int that starts at 0; a write is
    /// seen by every reader.
    /// </summary>
    internal static class TSBPGPSymmetricKeyAlgorithm
    {
        public static int Value;
    }
    internal static class TSBPGPPublicKeyAlgorithm
    {
        public static int Value;
    }
    internal static class TSBPGPHashAlgorithm
    {
        public static int Value;
    }
    internal static class TSBPGPCompressionAlgorithm
    {
        public static int Value;
    }
}
