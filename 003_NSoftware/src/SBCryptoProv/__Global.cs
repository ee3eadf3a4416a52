/*
 * Supplies the shared vocabulary of the crypto provider layer: integer codes for algorithm
 * classes, symmetric modes, paddings, verification results, operation kinds and errors, plus
 * byte-array names that act as property keys for providers, keys, algorithms, contexts, stored
 * objects and containers. The integer codes are compile-time constants, while the names are
 * created once when the type is first initialized. Several names in different groups hold
 * identical text, so a consumer comparing the bytes cannot tell them apart. The only behaviour is
 * two helpers that turn a failed provider lookup into an EElCryptoProviderManagerError carrying
 * ERROR_CP_NO_SUITABLE_PROV.
 */
using SBConstants;
using SBCryptoProvBase;
using SBCryptoProv;
using SBUtils;

namespace SBCryptoProv
{
    /// <summary>
    /// Every member is const or static, so callers reach everything through the type name and never
    /// need an instance.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// Aliases of the TSBKeyContainerAccessMode enum members, so callers can name an access
        /// mode without qualifying it by the enum type; each alias has exactly the value of the
        /// enum member it copies.
        /// </summary>
        public const TSBKeyContainerAccessMode kcamDefault = TSBKeyContainerAccessMode.kcamDefault;

        public const TSBKeyContainerAccessMode kcamTransactional = TSBKeyContainerAccessMode.kcamTransactional;

        public const TSBKeyContainerAccessMode kcamInstant = TSBKeyContainerAccessMode.kcamInstant;

        /// <summary>
        /// Algorithm class codes run 0 to 4, with 0 meaning none. They are plain ints rather than
        /// an enum, so nothing in this class rejects an out-of-range value. As C# const fields they
        /// are copied into each assembly that reads them when that assembly is compiled, so
        /// renumbering any of them requires rebuilding every consumer.
        /// </summary>
        public const int SB_ALGCLASS_NONE = 0;

        public const int SB_ALGCLASS_BLOCK = 1;

        public const int SB_ALGCLASS_STREAM = 2;

        public const int SB_ALGCLASS_PUBLICKEY = 3;

        public const int SB_ALGCLASS_HASH = 4;

        /// <summary>
        /// Symmetric mode codes: 0 selects the default and 1 to 5 cover block-level and classic
        /// chaining modes.
        /// </summary>
        public const int SB_SYMENC_MODE_DEFAULT = 0;

        public const int SB_SYMENC_MODE_BLOCK = 1;

        public const int SB_SYMENC_MODE_CBC = 2;

        public const int SB_SYMENC_MODE_CFB8 = 3;

        public const int SB_SYMENC_MODE_CTR = 4;

        public const int SB_SYMENC_MODE_ECB = 5;

        /// <summary>
        /// CCM, GCM and ChaCha20-Poly1305 continue the run directly after ECB, giving a mode range
        /// of 0 to 8; their extra inputs have matching AEAD, CCM and ChaCha20-Poly1305 context
        /// property names further down.
        /// </summary>
        public const int SB_SYMENC_MODE_CCM = 6;
        public const int SB_SYMENC_MODE_GCM = 7;
        public const int SB_SYMENC_MODE_AEADCHACHA20POLY1305 = 8;

        /// <summary>
        /// Padding codes run 0 to 2. The same small numbers recur across groups, for example
        /// SB_SYMENC_PADDING_PKCS5, SB_SYMENC_MODE_BLOCK and SB_ALGCLASS_BLOCK are all 1, so a bare
        /// value means nothing without knowing which group it came from.
        /// </summary>
        public const int SB_SYMENC_PADDING_NONE = 0;

        public const int SB_SYMENC_PADDING_PKCS5 = 1;

        public const int SB_SYMENC_PADDING_ANSIX923 = 2;

        /// <summary>
        /// Verification result codes with 0 as success; every nonzero value marks a failure, split
        /// into a bad signature (1), a missing key (2) and a general failure (3).
        /// </summary>
        public const int SB_VR_SUCCESS = 0;

        public const int SB_VR_INVALID_SIGNATURE = 1;

        public const int SB_VR_KEY_NOT_FOUND = 2;

        public const int SB_VR_FAILURE = 3;

        /// <summary>
        /// Operation kinds run 0 to 12, with 0 as none. If a caller passes one of these to
        /// RaiseNoSuitableProvError, the message shows only the bare number, for example 11 for
        /// SB_OPTYPE_KEY_CREATE, so this table is the key for reading such messages.
        /// </summary>
        public const int SB_OPTYPE_NONE = 0;

        public const int SB_OPTYPE_ENCRYPT = 1;

        public const int SB_OPTYPE_DECRYPT = 2;

        public const int SB_OPTYPE_SIGN = 3;

        /// <summary>
        /// Detached signing and verifying have their own codes, 4 and 6, separate from the plain
        /// forms 3 and 5.
        /// </summary>
        public const int SB_OPTYPE_SIGN_DETACHED = 4;

        public const int SB_OPTYPE_VERIFY = 5;

        public const int SB_OPTYPE_VERIFY_DETACHED = 6;

        public const int SB_OPTYPE_HASH = 7;

        public const int SB_OPTYPE_KEY_GENERATE = 8;

        public const int SB_OPTYPE_KEY_DECRYPT = 9;

        public const int SB_OPTYPE_RANDOM = 10;

        public const int SB_OPTYPE_KEY_CREATE = 11;

        public const int SB_OPTYPE_KEYCONTAINER_CREATE = 12;

        /// <summary>
        /// Numerically, this facility value plus ERROR_CRYPTOPROV_ERROR_FLAG is 86016 + 2048 =
        /// 88064, and the ERROR_CP_ values below sit just above that sum, so
        /// ERROR_CP_NOT_INITIALIZED is 88064 + 1. In hex these are 0x15000 and 0x800, which share
        /// no bits, so their sum also equals their bitwise OR.
        /// </summary>
        public const int ERROR_FACILITY_CRYPTOPROV = 86016;

        public const int ERROR_CRYPTOPROV_ERROR_FLAG = 2048;

        /// <summary>
        /// The error codes are written as literals, not computed from the facility and flag, so
        /// changing ERROR_FACILITY_CRYPTOPROV or ERROR_CRYPTOPROV_ERROR_FLAG leaves every ERROR_CP_
        /// value as it is.
        /// </summary>
        public const int ERROR_CP_NOT_INITIALIZED = 88065;

        public const int ERROR_CP_FEATURE_NOT_SUPPORTED = 88066;

        public const int ERROR_CP_OPERATION_NOT_SUPPORTED = 88067;

        public const int ERROR_CP_METHOD_NOT_IMPLEMENTED = 88068;

        public const int ERROR_CP_INVALID_KEY_PROP = 88069;

        public const int ERROR_CP_INVALID_KEY_MATERIAL = 88070;

        public const int ERROR_CP_INVALID_KEY_SIZE = 88071;

        public const int ERROR_CP_INVALID_IV_SIZE = 88072;

        public const int ERROR_CP_INVALID_ALG = 88073;

        public const int ERROR_CP_INVALID_CONTEXT = 88074;

        public const int ERROR_CP_INVALID_CRYPTOPROV = 88075;

        public const int ERROR_CP_INVALID_MODE = 88076;

        public const int ERROR_CP_INVALID_PROP_VALUE = 88077;

        public const int ERROR_CP_INVALID_PADDING = 88078;

        public const int ERROR_CP_INVALID_OPERATION = 88079;
        /// <summary>
        /// From 88065 up to 88150 the codes rise by exactly one with no gaps. Uniqueness matters
        /// because a code such as ERROR_CP_NO_SUITABLE_PROV travels inside
        /// EElCryptoProviderManagerError, and two failures sharing one value could not be told
        /// apart by code.
        /// </summary>
        public const int ERROR_CP_BUFFER_TOO_SMALL = 88080;

        public const int ERROR_CP_UNSUPPORTED_ALGORITHM = 88081;

        public const int ERROR_CP_UNSUPPORTED_PROPERTY = 88082;

        public const int ERROR_CP_UNSUPPORTED_PROP_VALUE = 88083;

        public const int ERROR_CP_UNSUPPORTED_PROVIDER = 88084;

        public const int ERROR_CP_UNSUPPORTED_KEY_FORMAT = 88085;

        public const int ERROR_CP_INSTANTIATION_FAILED = 88086;

        public const int ERROR_CP_CANT_UNREG_DEFAULT = 88087;

        public const int ERROR_CP_NO_SUITABLE_PROV = 88088;

        public const int ERROR_CP_CANT_CHANGE_ALG = 88089;

        public const int ERROR_CP_UNKNOWN_ALG_PROP = 88090;

        public const int ERROR_CP_CANT_CHANGE_RO_PROP = 88091;

        public const int ERROR_CP_WRONG_CONTEXT_TYPE = 88092;

        public const int ERROR_CP_CANT_CLONE_CONTEXT = 88093;

        public const int ERROR_CP_PRIMITIVE_OP_FAILED = 88094;

        public const int ERROR_CP_KEY_GENERATION_FAILED = 88095;

        public const int ERROR_CP_KEY_ALREADY_PREPARED = 88096;

        public const int ERROR_CP_KEY_NOT_PREPARED = 88097;

        public const int ERROR_CP_KEY_NOT_FOUND = 88098;

        public const int ERROR_CP_IV_NOT_FOUND = 88099;

        public const int ERROR_CP_WRONG_INPUT_SIZE = 88100;

        public const int ERROR_CP_INTERRUPTED_BY_USER = 88101;

        public const int ERROR_CP_WRONG_OBJECT_TYPE = 88102;

        public const int ERROR_CP_WRONG_KEY_TYPE = 88103;

        public const int ERROR_CP_NO_SESSION = 88104;

        public const int ERROR_CP_NO_MODULE = 88105;

        public const int ERROR_CP_NO_DRIVER = 88106;

        public const int ERROR_CP_KEY_NOT_EXPORTABLE = 88107;

        public const int ERROR_CP_OBJECT_ACQUIRED = 88108;

        public const int ERROR_CP_OBJECT_PERSISTENT = 88109;

        public const int ERROR_CP_BAD_DATA_FORMAT = 88110;

        public const int ERROR_CP_DATA_TOO_LARGE = 88111;

        public const int ERROR_CP_DECRYPTION_FAILED = 88112;

        public const int ERROR_CP_SIGNING_FAILED = 88113;

        public const int ERROR_CP_CONTAINER_NOT_FOUND = 88114;

        public const int ERROR_CP_UNSUPPORTED_CONTAINER_ACCESS_MODE = 88115;

        public const int ERROR_CP_CONTAINER_NOT_OPENED = 88116;

        public const int ERROR_CP_NO_KEY_WITH_HANDLE = 88117;

        public const int ERROR_CP_KEY_NOT_FROM_CONTAINER = 88118;

        public const int ERROR_CP_NO_OBJECT_WITH_HANDLE = 88119;

        public const int ERROR_CP_OBJECT_NOT_PREPARED = 88120;
        public const int ERROR_CP_OBJECT_NOT_FROM_CONTAINER = 88121;

        public const int ERROR_CP_CANNOT_CLONE_CONTAINER = 88122;

        public const int ERROR_CP_UNSUPPORTED_OBJECT_TYPE = 88123;

        public const int ERROR_CP_CANNOT_CHANGE_OBJECT = 88124;

        public const int ERROR_CP_UNSUPPORTED_CONTAINER_FORMAT = 88125;

        public const int ERROR_CP_UNSUPPORTED_PROTECTION = 88126;

        public const int ERROR_CP_UNSUPPORTED_ELEMENT_FORMAT = 88127;

        public const int ERROR_CP_PROTECTION_INFO_NOT_AVAILABLE = 88128;

        public const int ERROR_CP_PROTECTION_LOCKED = 88129;

        public const int ERROR_CP_ELEMENT_UNPROTECTION_FAILED = 88130;

        public const int ERROR_CP_NO_PASSWORD = 88131;

        public const int ERROR_CP_ELEMENT_ALREADY_PROTECTED = 88132;

        public const int ERROR_CP_INTERNAL_ERROR = 88133;

        public const int ERROR_CP_ELEMENT_PROTECTION_FAILED = 88134;

        public const int ERROR_CP_PROTECTION_NOT_LOCKED = 88135;

        public const int ERROR_CP_ELEMENT_PROTECTED = 88136;

        public const int ERROR_CP_ELEMENT_CHANGED = 88137;

        public const int ERROR_CP_UNSUPPORTED_S2K = 88138;

        public const int ERROR_CP_INVALID_PASSWORD = 88139;

        public const int ERROR_CP_NO_FILESYSTEM_ADAPTER = 88140;

        public const int ERROR_CP_CONTAINER_FILE_ALREADY_EXISTS = 88141;

        public const int ERROR_CP_CANT_CREATE_CONTAINER_FILE = 88142;

        public const int ERROR_CP_CANT_ACCESS_CONTAINER_FILE = 88143;

        public const int ERROR_CP_OBJECT_PROTECTED = 88144;

        public const int ERROR_CP_PROTECTION_CANT_BE_CHANGED = 88145;

        public const int ERROR_CP_UNSUPPORTED_KEY_TYPE = 88146;
        public const int ERROR_CP_OBJECT_REFERENCES_EXIST = 88147;

        public const int ERROR_CP_CONTAINER_READONLY = 88148;

        public const int ERROR_CP_CONTAINER_PERSISTENT = 88149;

        public const int ERROR_CP_BAD_PARAMETER = 88150;

        /// <summary>
        /// The sequence jumps after 88150: this code is 88165, and 88151 to 88164 and 88166 to
        /// 88264 are not used by any constant in this class.
        /// </summary>
        public const int ERROR_CP_ELEVATION_NEEDED = 88165;

        /// <summary>
        /// 88265 and 88266 are adjacent; 88265 is 88064 + 201, well past the main run that ends at
        /// offset 86.
        /// </summary>
        public const int ERROR_CP_BACKEND_ERROR = 88265;

        public const int ERROR_CP_CONTEXT_NOT_ACQUIRED = 88266;

        /// <summary>
        /// This general error code lies far below the 88065-and-up range, so it cannot collide with
        /// an ERROR_CP_ value, though it equals other 1-valued codes such as
        /// SB_VR_INVALID_SIGNATURE and SB_OPTYPE_ENCRYPT.
        /// </summary>
        public const int SB_CRYPTOPROV_GENERAL_ERROR = 1;

        /// <summary>
        /// Each name is built from a string through TByteArrayConst's explicit conversion. Being
        /// static readonly rather than const, these fields are created once during type
        /// initialization and are not inlined into callers the way the int codes above are.
        /// </summary>
        public static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = (TByteArrayConst)"pkcs#1";

        public static readonly TByteArrayConst SB_ALGSCHEME_OAEP = (TByteArrayConst)"oaep";

        public static readonly TByteArrayConst SB_ALGSCHEME_PSS = (TByteArrayConst)"pss";

        /// <summary>
        /// Holds the same text as SB_ALGSCHEME_PKCS1 but is declared as a separate field.
        /// </summary>
        public static TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = (TByteArrayConst)"pkcs#1";

        /// <summary>
        /// Provider property names begin here. Every name in this class carries the same '@' suffix
        /// after a short distinct prefix; the groups that follow use the same pattern for
        /// smart-card, KMIP and vault settings.
        /// </summary>
        public static readonly TByteArrayConst SB_PROVPROP_DLL_PATH = (TByteArrayConst)"dll-path@secureblackbox.com";

        public static readonly TByteArrayConst SB_PROVPROP_SESSION_HANDLE = (TByteArrayConst)"session-handle@secureblackbox.com";

        public static readonly TByteArrayConst SB_PROVPROP_WINDOW_HANDLE = (TByteArrayConst)"window-handle@secureblackbox.com";

        public static readonly TByteArrayConst SB_PROVPROP_SC_DATA = (TByteArrayConst)"sc-data@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_SC_MODULUS = (TByteArrayConst)"sc-modulus@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_SC_EXP = (TByteArrayConst)"sc-exp@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_SC_AID = (TByteArrayConst)"sc-aid@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_READER_NAME = (TByteArrayConst)"reader-name@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_SC_HANDLE = (TByteArrayConst)"sc-handle@secureblackbox.com";
        /// <summary>
        /// These two SB_OBJPROP names sit among the provider names but refer to object and key
        /// handles. Their text differs from SB_OBJPROP_PKCS11_OBJ_HANDLE, which is objhandle, so
        /// the smart-card and PKCS#11 object handles are separate keys.
        /// </summary>
        public static readonly TByteArrayConst SB_OBJPROP_SC_OBJ_HANDLE = (TByteArrayConst)"sc-objhandle@secureblackbox.com";
        public static readonly TByteArrayConst SB_OBJPROP_SC_KEY_HANDLE = (TByteArrayConst)"sc-keyhandle@secureblackbox.com";
        /// <summary>
        /// KMIP connection settings. Host, port, encoder, transport and protocol version are named
        /// here only as keys; this class records no type or range for their values.
        /// </summary>
        public static readonly TByteArrayConst SB_PROVPROP_HOST = (TByteArrayConst)"kmip-host@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_PORT = (TByteArrayConst)"kmip-port@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_ENCODER_TYPE = (TByteArrayConst)"kmip-encoder-type@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_TRANSPORT_TYPE = (TByteArrayConst)"kmip-transport-type@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_MAJOR_PROTOCOL_VERSION = (TByteArrayConst)"kmip-major-protocol-version@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_MINOR_PROTOCOL_VERSION = (TByteArrayConst)"kmip-minor-protocol-version@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_USERNAME = (TByteArrayConst)"kmip-username@secureblackbox.com";
        /// <summary>
        /// These name where a credential is supplied, not the credential itself, as with
        /// SB_PROVPROP_VAULT_CLIENTSECRET below.
        /// </summary>
        public static readonly TByteArrayConst SB_PROVPROP_PASSWORD = (TByteArrayConst)"kmip-password@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_VAULT_CLIENTID = (TByteArrayConst)"vault-client-id@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_VAULT_CLIENTSECRET = (TByteArrayConst)"vault-client-secret@secureblackbox.com";
        public static readonly TByteArrayConst SB_PROVPROP_VAULT_NAME = (TByteArrayConst)"vault-name@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_KEYPASSPHRASE = (TByteArrayConst)"key-passphrase@secureblackbox.com";
        /// <summary>
        /// SB_KEYPROP_ID has the same uid text as SB_OBJPROP_ID, so keys and objects share one
        /// identifier name, while SB_CONTAINERPROP_ID uses a different text.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_ID = (TByteArrayConst)"uid@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_KEYFORMAT = (TByteArrayConst)"key-format@secureblackbox.com";
        /// <summary>
        /// The hash, MGF, trailer-field and salt-size key names have the same text as the matching
        /// SB_CTXPROP_ names, so a key and a context are addressed with the same name for each of
        /// these four settings.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_HASH_ALGORITHM = (TByteArrayConst)"hash-algorithm@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_MGF_ALGORITHM = (TByteArrayConst)"mgf-algorithm@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_TRAILER_FIELD = (TByteArrayConst)"trailer-field@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_SALT_SIZE = (TByteArrayConst)"salt-size@secureblackbox.com";
        /// <summary>
        /// This one is strlabel while SB_CTXPROP_STR_LABEL is str-label, so unlike the four shared
        /// names above, the key and context label names are different keys.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_STRLABEL = (TByteArrayConst)"strlabel@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_RSA_M = (TByteArrayConst)"rsa-m@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_RSA_E = (TByteArrayConst)"rsa-e@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_RSA_D = (TByteArrayConst)"rsa-d@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DSA_STRICT_VALIDATION = (TByteArrayConst)"dsa-strict@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_RSA_RAWKEY = (TByteArrayConst)"rsa-raw-key@secureblackbox.com";
        /// <summary>
        /// DSA, ElGamal and Diffie-Hellman each get one name per key component; the Diffie-Hellman
        /// group adds a peer value and a flag name for preserving group parameters.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_DSA_P = (TByteArrayConst)"dsa-p@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DSA_Q = (TByteArrayConst)"dsa-q@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DSA_G = (TByteArrayConst)"dsa-g@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DSA_X = (TByteArrayConst)"dsa-x@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DSA_Y = (TByteArrayConst)"dsa-y@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DSA_QBITS = (TByteArrayConst)"dsa-qbits@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_P = (TByteArrayConst)"elg-p@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_G = (TByteArrayConst)"elg-g@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_X = (TByteArrayConst)"elg-x@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_ELGAMAL_Y = (TByteArrayConst)"elg-y@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DH_P = (TByteArrayConst)"dh-p@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DH_G = (TByteArrayConst)"dh-g@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DH_X = (TByteArrayConst)"dh-x@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DH_Y = (TByteArrayConst)"dh-y@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DH_PEER_Y = (TByteArrayConst)"dh-peer-y@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS = (TByteArrayConst)"dh-preserve-group@secureblackbox.com";
        /// <summary>
        /// Names for Windows key sources: a certificate context, container and provider names, key
        /// provider info, the key-exchange and signature PINs, and CNG key and provider handles.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_CERTCONTEXT = (TByteArrayConst)"win32-certcontext@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_CONTAINERNAME = (TByteArrayConst)"win32-containername@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_PROVIDERNAME = (TByteArrayConst)"win32-provname@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_KEYPROVINFO = (TByteArrayConst)"win32-keyprovinfo@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_KEYEXCHANGEPIN = (TByteArrayConst)"win32-keyexchangepin@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_SIGNATUREPIN = (TByteArrayConst)"win32-signaturepin@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_CNG_KEY_HANDLE = (TByteArrayConst)"win32-cngkeyhandle@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_WIN32_CNG_PROV_HANDLE = (TByteArrayConst)"win32-cngprovhandle@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EFFECTIVE_KEY_LENGTH = (TByteArrayConst)"effective-key-length@secureblackbox.com";
        /// <summary>
        /// PKCS#11 key names: three handle names (key, session, public key) followed by
        /// attribute-style names for persistent, label, subject, id, sensitive and private.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_KEY_HANDLE = (TByteArrayConst)"p11-key-handle@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_SESSION_HANDLE = (TByteArrayConst)"p11-session-handle@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PUBKEY_HANDLE = (TByteArrayConst)"p11-pubkey-handle@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PERSISTENT = (TByteArrayConst)"p11-persistent@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_LABEL = (TByteArrayConst)"p11-label@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_SUBJECT = (TByteArrayConst)"p11-subject@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_ID = (TByteArrayConst)"p11-id@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_SENSITIVE = (TByteArrayConst)"p11-sensitive@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PRIVATE = (TByteArrayConst)"p11-private@secureblackbox.com";
        /// <summary>
        /// Further PKCS#11 names tied to object creation; this class fixes only their names, not
        /// the value each one takes.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_CREATE_PUBLIC = (TByteArrayConst)"p11-create-public@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_ADD_PRIVATE_FLAG = (TByteArrayConst)"p11-add-private-flag@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_FORCE_OBJECT_CREATION = (TByteArrayConst)"p11-force-object-creation@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT = (TByteArrayConst)"p11-create-free-object@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST = (TByteArrayConst)"p11-public-key-first@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_WSC_CERTOBJECT = (TByteArrayConst)"wsc-certobject@secureblackbox.com";

        /// <summary>
        /// The key and object KMIP identifier names below hold identical text, so one name serves
        /// both keys and objects.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_KMIP_UNIQUEIDENIFIER = (TByteArrayConst)"kmip-uniqueidentifier@secureblackbox.com";
        public static readonly TByteArrayConst SB_OBJPROP_KMIP_UNIQUEIDENIFIER = (TByteArrayConst)"kmip-uniqueidentifier@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER = (TByteArrayConst)"kmip-public-uniqueidentifier@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_KMIP_CREATE_PUBLIC = (TByteArrayConst)"kmip-create-public@secureblackbox.com";

        /// <summary>
        /// Label, subject, issuer and serial number are repeated as SB_OBJPROP_LABEL to
        /// SB_OBJPROP_SERIAL_NUMBER with identical text, while the format name has no object
        /// counterpart. They also differ from the p11- forms such as SB_KEYPROP_PKCS11_LABEL, so
        /// the generic and PKCS#11 names stay separate keys.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_LABEL = (TByteArrayConst)"uni-label@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_SUBJECT = (TByteArrayConst)"uni-subject@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_ISSUER = (TByteArrayConst)"uni-issuer@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_SERIAL_NUMBER = (TByteArrayConst)"uni-sn@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_STD_FORMAT = (TByteArrayConst)"uni-format@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_NO_LENGTH_CHECKS = (TByteArrayConst)"nolengthchecks@secureblackbox.com";

        /// <summary>
        /// Elliptic-curve names. Curve, field type and field each come in a plain form and an -int
        /// form with distinct text, so the two forms are kept under separate keys.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_EC_CURVE = (TByteArrayConst)"ec-curve@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_CURVE_INT = (TByteArrayConst)"ec-curve-int@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_TYPE = (TByteArrayConst)"ec-field-type@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_TYPE_INT = (TByteArrayConst)"ec-field-type-int@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_BITS = (TByteArrayConst)"ec-field-bits@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_SUBGROUP_BITS = (TByteArrayConst)"ec-subgroup-bits@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD = (TByteArrayConst)"ec-field@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_FIELD_INT = (TByteArrayConst)"ec-field-int@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_P = (TByteArrayConst)"ec-p@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_M = (TByteArrayConst)"ec-m@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_K1 = (TByteArrayConst)"ec-k1@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_K2 = (TByteArrayConst)"ec-k2@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_K3 = (TByteArrayConst)"ec-k3@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_K4 = (TByteArrayConst)"ec-k4@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_A = (TByteArrayConst)"ec-a@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_B = (TByteArrayConst)"ec-b@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_N = (TByteArrayConst)"ec-n@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_H = (TByteArrayConst)"ec-h@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_SEED = (TByteArrayConst)"ec-seed@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_X = (TByteArrayConst)"ec-x@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_Y = (TByteArrayConst)"ec-y@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_BP = (TByteArrayConst)"ec-bp@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_D = (TByteArrayConst)"ec-d@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_QX = (TByteArrayConst)"ec-qx@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_QY = (TByteArrayConst)"ec-qy@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_Q = (TByteArrayConst)"ec-q@secureblackbox.com";
        /// <summary>
        /// Point encoding names: compressed, hybrid and a raw point format.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_EC_COMPRESS_POINTS = (TByteArrayConst)"ec-compress@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_HYBRID_POINTS = (TByteArrayConst)"ec-hybrid@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EC_RAW_POINT_FORMAT = (TByteArrayConst)"ec-raw-pt-fmt@secureblackbox.com";

        /// <summary>
        /// EdDSA public and secret key names, plus a strict-validation name parallel to
        /// SB_KEYPROP_DSA_STRICT_VALIDATION.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_EDDSA_PUBLIC_KEY = (TByteArrayConst)"eddsa-public-key@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EDDSA_SECRET_KEY = (TByteArrayConst)"eddsa-secret-key@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_EDDSA_STRICT_VALIDATION = (TByteArrayConst)"eddsa-strict@secureblackbox.com";

        /// <summary>
        /// The GOST names keep upper-case R in their text, so any byte-exact comparison must match
        /// that case.
        /// </summary>
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_T = (TByteArrayConst)"gost-R3410-1994_t@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_P = (TByteArrayConst)"gost-R3410-1994_p@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_Q = (TByteArrayConst)"gost-R3410-1994_q@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_A = (TByteArrayConst)"gost-R3410-1994_a@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_X0 = (TByteArrayConst)"gost-R3410-1994_x0@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_C = (TByteArrayConst)"gost-R3410-1994_c@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_D = (TByteArrayConst)"gost-R3410-1994_d@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_X = (TByteArrayConst)"gost-R3410-1994_x@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_1994_Y = (TByteArrayConst)"gost-R3410-1994_y@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_PARAMSET = (TByteArrayConst)"gost-R3410_paramset@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET = (TByteArrayConst)"gost-R3410_digest_paramset@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET = (TByteArrayConst)"gost-R3410_encryption_paramset@secureblackbox.com";

        public static readonly TByteArrayConst SB_KEYPROP_ENVELOPE_VALUE = (TByteArrayConst)"envelope-value@secureblackbox.com";
        public static readonly TByteArrayConst SB_KEYPROP_SBB_KEYID_BLOB = (TByteArrayConst)"sbb-keyid@secureblackbox.com";

        /// <summary>
        /// Algorithm property names describe sizes of an algorithm itself rather than of a
        /// particular key or context.
        /// </summary>
        public static readonly TByteArrayConst SB_ALGPROP_DIGEST_SIZE = (TByteArrayConst)"digest-size@secureblackbox.com";
        public static readonly TByteArrayConst SB_ALGPROP_BLOCK_SIZE = (TByteArrayConst)"block-size@secureblackbox.com";
        public static readonly TByteArrayConst SB_ALGPROP_DEFAULT_KEY_SIZE = (TByteArrayConst)"default-key-size@secureblackbox.com";

        /// <summary>
        /// Context property names for an operation context. Hash algorithm, salt size, trailer
        /// field and MGF algorithm reuse the key-property text, so SB_CTXPROP_HASH_ALGORITHM and
        /// SB_KEYPROP_HASH_ALGORITHM hold the same bytes.
        /// </summary>
        public static readonly TByteArrayConst SB_CTXPROP_SKIP_KEYSTREAM_BYTES = (TByteArrayConst)"skip-keystream-bytes@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_USE_ALGORITHM_PREFIX = (TByteArrayConst)"use-algorithm-prefix@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_HASH_ALGORITHM = (TByteArrayConst)"hash-algorithm@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_INPUT_IS_HASH = (TByteArrayConst)"input-is-hash@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_HASH_FUNC_OID = (TByteArrayConst)"hash-func-oid@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_ALGORITHM_SCHEME = (TByteArrayConst)"alg-scheme@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_SALT_SIZE = (TByteArrayConst)"salt-size@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_STR_LABEL = (TByteArrayConst)"str-label@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_TRAILER_FIELD = (TByteArrayConst)"trailer-field@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_MGF_ALGORITHM = (TByteArrayConst)"mgf-algorithm@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_PADDING_TYPE = (TByteArrayConst)"padding-type@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_GOSTR3411_1994_PARAMSET = (TByteArrayConst)"gost-R3411-1994-paramset@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_GOSTR3411_1994_PARAMETERS = (TByteArrayConst)"gost-R3411-1994-parameters@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_GOST28147_1989_PARAMSET = (TByteArrayConst)"gost-28147-1989-paramset@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_GOST28147_1989_PARAMETERS = (TByteArrayConst)"gost-28147-1989-parameters@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING = (TByteArrayConst)"gost-28147-use-key-meshing@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_GOST3410_UKM = (TByteArrayConst)"gost-3410-ukm@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_GOST3410_EPHEMERAL_KEY = (TByteArrayConst)"gost-3410-ephemeral-key@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_GOST3410_CEK_MAC = (TByteArrayConst)"gost-3410-cek-mac@secureblackbox.com";

        /// <summary>
        /// Generic AEAD nonce, tag size and associated-data names. CCM additionally has size names
        /// for associated data and payload, and ChaCha20-Poly1305 has its own AAD and tag names
        /// rather than reusing these generic ones.
        /// </summary>
        public static readonly TByteArrayConst SB_CTXPROP_AEAD_NONCE = (TByteArrayConst)"aead-nonce@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_AEAD_TAG_SIZE = (TByteArrayConst)"aead-tag-size@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_AEAD_ASSOCIATED_DATA = (TByteArrayConst)"aead-associated-data@secureblackbox.com";


        public static readonly TByteArrayConst SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE = (TByteArrayConst)"ccm-a-size@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_CCM_PAYLOAD_SIZE = (TByteArrayConst)"ccm-payload-size@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_CTR_LITTLE_ENDIAN = (TByteArrayConst)"ctr-little-endian@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_EC_PLAIN_ECDSA = (TByteArrayConst)"ecdsa-plain@secureblackbox.com";

        /// <summary>
        /// These two EdDSA context names hold different texts, hashed-eddsa and eddsa-hashed, so
        /// using one constant in place of the other addresses a different property.
        /// </summary>
        public static readonly TByteArrayConst SB_CTXPROP_EDDSA_HASHED_EDDSA = (TByteArrayConst)"hashed-eddsa@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_EDDSA_CONTEXT = (TByteArrayConst)"eddsa-hashed@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_CHACHA20_COUNTER = (TByteArrayConst)"chacha20-counter@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_AEADCHACHA20POLY1305_AAD = (TByteArrayConst)"aeadchacha20poly1305-aad@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_AEADCHACHA20POLY1305_TAG = (TByteArrayConst)"aeadchacha20poly1305-tag@secureblackbox.com";
        public static readonly TByteArrayConst SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE = (TByteArrayConst)"aeadchacha20poly1305-mode@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_MACALGORITHM = (TByteArrayConst)"macalgorithm@secureblackbox.com";

        public static readonly TByteArrayConst SB_CTXPROP_SHAKE_OUTPUT_LENGTH = (TByteArrayConst)"shake-output-length@secureblackbox.com";

        /// <summary>
        /// SB_OBJPROP_OBJECT_TYPE is a property name, and the three SB_OBJTYPE_ constants after it
        /// are type identifiers in the same string form, covering X.509 certificates, data and
        /// unknown objects.
        /// </summary>
        public static readonly TByteArrayConst SB_OBJPROP_OBJECT_TYPE = (TByteArrayConst)"objtype@secureblackbox.com";

        public static readonly TByteArrayConst SB_OBJTYPE_X509CERTIFICATE = (TByteArrayConst)"ot-x509@secureblackbox.com";

        public static readonly TByteArrayConst SB_OBJTYPE_DATA = (TByteArrayConst)"ot-data@secureblackbox.com";

        public static readonly TByteArrayConst SB_OBJTYPE_UNKNOWN = (TByteArrayConst)"ot-unk@secureblackbox.com";

        /// <summary>
        /// PKCS#11 object names. Their text lacks the p11- prefix used by
        /// SB_KEYPROP_PKCS11_KEY_HANDLE and SB_KEYPROP_PKCS11_SESSION_HANDLE, so object and key
        /// handles are different keys.
        /// </summary>
        public static readonly TByteArrayConst SB_OBJPROP_PKCS11_OBJ_HANDLE = (TByteArrayConst)"objhandle@secureblackbox.com";

        public static readonly TByteArrayConst SB_OBJPROP_PKCS11_SESSION_HANDLE = (TByteArrayConst)"objsesshandle@secureblackbox.com";

        public static readonly TByteArrayConst SB_OBJPROP_ID = (TByteArrayConst)"uid@secureblackbox.com";
        public static readonly TByteArrayConst SB_OBJPROP_LABEL = (TByteArrayConst)"uni-label@secureblackbox.com";
        public static readonly TByteArrayConst SB_OBJPROP_SUBJECT = (TByteArrayConst)"uni-subject@secureblackbox.com";
        public static readonly TByteArrayConst SB_OBJPROP_ISSUER = (TByteArrayConst)"uni-issuer@secureblackbox.com";
        public static readonly TByteArrayConst SB_OBJPROP_SERIAL_NUMBER = (TByteArrayConst)"uni-sn@secureblackbox.com";

        /// <summary>
        /// The only container property name; its text differs from the uid text of SB_KEYPROP_ID
        /// and SB_OBJPROP_ID.
        /// </summary>
        public static readonly TByteArrayConst SB_CONTAINERPROP_ID = (TByteArrayConst)"container-id@secureblackbox.com";


        /// <summary>
        /// Always throws and never returns, with code ERROR_CP_NO_SUITABLE_PROV and a message
        /// listing the three numbers as given. For example, Operation 1, Algorithm 3 and Mode 0
        /// produce 'Unsupported cryptographic operation. Operation: 1, Algorithm: 3, Mode: 0.'
        /// Because the return type is void, the C# compiler does not know control ends here, so a
        /// caller that must return a value still needs its own return or throw after the call.
        /// Being internal, only code in the same assembly can call it.
        /// </summary>
        internal static void RaiseNoSuitableProvError(int Operation, int Algorithm, int Mode)
        {
            // The ints are boxed into an object array for string.Format and print as plain
            // numbers, not mapped back to constant names.
            throw new EElCryptoProviderManagerError(ERROR_CP_NO_SUITABLE_PROV, string.Format("Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Mode: {2}.", new object[]
            {
                Operation,
                Algorithm,
                Mode
            }));
        }

        /// <summary>
        /// Overload for callers that identify the algorithm by text and add a parameter string;
        /// like the first, it always throws with ERROR_CP_NO_SUITABLE_PROV. string.Format prints a
        /// null Algorithm or AlgParams as nothing. For example, Operation 2, Algorithm aes,
        /// AlgParams 256 and Mode 2 give 'Operation: 2, Algorithm: aes, Params: 256, Mode: 2.'
        /// </summary>
        internal static void RaiseNoSuitableProvError(int Operation, string Algorithm, string AlgParams, int Mode)
        {
            // The placeholders run {0} to {3} against four array entries. A new message field
            // needs both a new placeholder and a new entry, because string.Format throws
            // FormatException when a placeholder index lies past the end of the array.
            throw new EElCryptoProviderManagerError(ERROR_CP_NO_SUITABLE_PROV, string.Format("Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Params: {2}, Mode: {3}.", new object[]
            {
                Operation,
                Algorithm,
                AlgParams,
                Mode
            }));
        }
    }
}
