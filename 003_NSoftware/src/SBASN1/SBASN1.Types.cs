/*
 * Declares the shared delegate, enum, struct and constant types for several namespaces, with no
 * method bodies. The ASN.1 delegates describe parser callbacks, and their ref parameters let a
 * handler send a decision or count back to whoever raises the event. The Apple types mirror Core
 * Foundation and Security framework records and codes for interop. The __Global class holds
 * message strings and numeric error codes for the Apple certificate storage. The archive delegates
 * cover error, progress, stream-supply and read/write callbacks for the BZip2, GZip and base
 * archive code.
 */
using System;
using System.Reflection;

using SBUtils;
using SBTimestampCore;
using SBTimestampCommon;
using SBTimestampServer;
using SBTimestampClient;
using SBSimpleBlackbox;
using SBTypes;
using SBAttributeDecoder;
using SBASN1;
using SBASN1Tree;
using SBCDP;
using SBCertificateRequest;
using SBCertValidation;
using SBCRL;
using SBCustomCertStorage;
using SBDNSUtils;
using SBDSAUtils;
using SBECCUtils;
using SBGOSTCommon;
using SBHTTPClient;
using SBHTTPCommon;
using SBHTTPFormClient;
using SBHTTPMultipartForm;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBIdnaCore;
using SBINTCertStorage;
using SBINTCertStorageCore;
using SBKeyboardInteractive;
using SBLDAPAttributeFilter;
using SBLDAPAttributeStorage;
using SBLDAPClient;
using SBLDAPCommon;
using SBLDAPMessageList;
using SBLDAPStorage;
using SBLDAPSubschema;
using SBLDAPTypes;
using SBLDAPUtils;
using SBLDIF;
using SBOCSPClient;
using SBOCSPCommon;
using SBP11;
using SBPEM;
using SBPKCS10;
using SBPKCS11;
using SBPKCS11Structures;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBRDN;
using SBRSA;
using SBRSABlindSignature;
using SBRSACommon;
using SBSDTUtils;
using SBSSHAgent;
using SBSSHAgentClient;
using SBSSHAgentCommon;
using SBSSHAgentServer;
using SBSSHBase;
using SBSSHCertCommon;
using SBSSHClient;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHPipe;
using SBSSHServer;
using SBSSHWinAgentClient;
using SBStorageSettings;
using SBStringConversion;
using SBStringList;
using SBTSPClient;
using SBUTF8;
using SBUtilityObjects;
using SBX509;
using SBX509Extensions;
using SBAttributeDecoderHelpers;

using ArrayList = System.Collections.ArrayList;

using SBPDFDocument;
using SBPKCS7;
using SBPDFGraphicRenderer;
using SBPDFRenderingInfo;
using SBPDFSecurity;


namespace SBASN1
{
    /// <summary>
    /// Raised with a tag byte and a 64-bit data length. ReturnData and UserData are ref, so a
    /// handler can set per-tag state that the invoker reads back. The data and completion delegates
    /// below also take a UserData argument.
    /// </summary>
    public delegate void TSBASN1DataAvailableEvent(Object Sender, byte TagID, Int64 DataLen, ref Boolean ReturnData, ref Object UserData);

    public delegate void TSBASN1DataCompletedEvent(Object Sender, Object UserData);

    /// <summary>
    /// The payload arrives as a slice: Count bytes of Buffer starting at StartIndex, not the whole
    /// array. Setting the ref SkipRest hands a stop request back to the invoker.
    /// </summary>
    public delegate void TSBASN1DataEvent(Object Sender, Object UserData, byte[] Buffer, int StartIndex, int Count, ref Boolean SkipRest);

    /// <summary>
    /// Size is ref, so the handler can overwrite it and the invoker sees the new value after the
    /// call, for example fewer bytes than requested.
    /// </summary>
    public delegate void TSBASN1ReadEvent(Object Sender, byte[] Buffer, ref int Size);

    /// <summary>
    /// Count is passed by ref as Int64, so lengths above int.MaxValue fit and the handler can
    /// report a changed count.
    /// </summary>
    public delegate void TSBASN1SkipEvent(Object Sender, ref Int64 Count);

    /// <summary>
    /// Tag arrives here as a uint plus a separate Int16 TagType and a constrained flag, unlike
    /// asn1tCallBackFunc, which passes the tag as raw bytes. The ref Valid lets the handler mark
    /// the tag as accepted or rejected.
    /// </summary>
    public delegate void TSBASN1TagEvent(Object Sender, Int16 TagType, Boolean TagConstrained, uint Tag, Int64 Size, byte[] Data, int BitRest, ref Boolean Valid);

    /// <summary>
    /// Reports the header size apart from the content length, so header plus TagLen gives the full
    /// encoded size when UndefLen is false. UndefLen corresponds to the BER indefinite-length form.
    /// </summary>
    public delegate void TSBASN1TagHeaderEvent(Object Sender, byte TagID, Int64 TagLen, Int32 HeaderLen, Boolean UndefLen);

    /// <summary>
    /// Returns bool instead of using a ref flag. The tag is a byte array with an explicit TagSize,
    /// and sizes are Int32, so this form cannot describe lengths above int.MaxValue.
    /// </summary>
    public delegate bool asn1tCallBackFunc(byte[] Stream, Int16 TagType, Boolean TagConstrained, byte[] Tag,
                                                Int32 TagSize, Int32 Size, byte[] Data, Int32 BitRest);

    /// <summary>
    /// Returns an int count instead of using a ref parameter as TSBASN1ReadEvent does.
    /// </summary>
    public delegate int asn1tReadFunc(byte[] Stream, byte[] Data, int Size);

    /// <summary>
    /// FromIndex defaults to 0, so a direct call through this delegate type that omits it writes
    /// from the start of Data.
    /// </summary>
    public delegate void asn1tWriteFunc(byte[] Stream, byte[] Data, int Size, int FromIndex = 0);

}

namespace SBASN1Tree
{
    /// <summary>
    /// The four source kinds have explicit values 0 to 3, so stored or marshalled integers map back
    /// to fixed names.
    /// </summary>
    public enum TSBASN1DataSourceType : int
    {
        dstBuffer = 0,
        dstStream = 1,
        dstVirtual = 2,
        dstReference = 3,
    }

    /// <summary>
    /// Has a single member, so a default-initialised field of this type is adfDefault.
    /// </summary>
    public enum TSBASN1DisplayFormat : int
    {
        adfDefault = 0,
    }

    /// <summary>
    /// Has a single member with value 0, so default(TSBASN1StreamAccess) is saStoreStream.
    /// </summary>
    public enum TSBASN1StreamAccess : int
    {
        saStoreStream = 0,
    }

    /// <summary>
    /// The ref Skip lets a handler decide per tag, before any data events for it.
    /// </summary>
    public delegate void TSBASN1StreamProcessorTagBeginEvent(Object Sender, TElASN1TagInfo TagInfo, ref Boolean Skip);
    /// <summary>
    /// Same slice convention as TSBASN1DataEvent: only Count bytes from StartIndex are meaningful.
    /// </summary>
    public delegate void TSBASN1StreamProcessorTagDataEvent(Object Sender, TElASN1TagInfo TagInfo, byte[] Buffer, int StartIndex, int Count, ref Boolean SkipRest);
    public delegate void TSBASN1StreamProcessorTagEndEvent(Object Sender, TElASN1TagInfo TagInfo);

    /// <summary>
    /// Only three distinct values exist, so a switch on this enum needs three cases.
    /// </summary>
    public enum TSBASN1TagPathAction : int
    {
        tpaContinue = 0,
        tpaSkip = 1,
        tpaTerminate = 2,
        /// <summary>
        /// tpaAbort is an alias with value 2, so it compares equal to tpaTerminate and ToString may
        /// print either name.
        /// </summary>
        tpaAbort = tpaTerminate,
    }

    /// <summary>
    /// Action is ref, so the handler returns a TSBASN1TagPathAction choice to the invoker.
    /// </summary>
    public delegate void TSBASN1TagPathHandler(Object Sender, TElASN1TagPath Path, TElASN1TagInfo TagInfo, ref TSBASN1TagPathAction Action);
    /// <summary>
    /// Read is ref, so the handler reports how many bytes it placed into Buffer from Offset onward,
    /// bounded by MaxSize. StartIndex is Int64, so virtual sources can exceed 2 GB.
    /// </summary>
    public delegate void TSBASN1VirtualDataNeededEvent(Object Sender, Int64 StartIndex, byte[] Buffer, int Offset, int MaxSize, ref int Read);

}



namespace SBAlgorithmIdentifier
{
    /// <summary>
    /// The curve follows from value % 2 (0 for Ed25519, 1 for Ed448), and adding 2 gives the ph
    /// variant of the same curve. For example, edvEd448 (1) + 2 = edvEd448ph (3).
    /// </summary>
    public enum TSBEdDSAAlgorithmVariant : int
    {
        edvEd25519 = 0,
        edvEd448 = 1,
        edvEd25519ph = 2,
        edvEd448ph = 3,
    }

}

namespace SBAppleCertStorage
{
    /// <summary>
    /// resType is fully qualified because SBAppleCommon is not imported above. trust is a raw
    /// native handle passed as IntPtr.
    /// </summary>
    public delegate void TElEvaluationResultEvent(Object Sender, String res, SBAppleCommon.SB_SecTrustResultType resType, IntPtr trust);

    /// <summary>
    /// Holds internal constants and one flag; being static, it cannot be instantiated.
    /// </summary>
    public static class __Global
    {

        /// <summary>
        /// The "due to ... error: " messages end in a colon and space, leaving room for text
        /// appended after them.
        /// </summary>
        internal const String SIndexOutOfBounds = "Index out of bounds";
        internal const String SUnsupportedAlgorithm = "Unsupported algorithm";
        internal const String SNoResult = "No result objects from Apple Security Framework API";
        internal const String SReadOnly = "Cannot modify - storage is in ReadOnly mode";
        internal const String SNoPassword = "Only password protected private keys allowed";
        internal const String SMatchingPrivKeyNotFound = "Matching private key not found";
        internal const String SFailedToClearAll = "Failed to clear keychain due to Apple Security Framework error: ";
        internal const String SFailedToGetPrivateKey = "Failed to retrieve certificate private key";
        internal const String SFailedToAddCertificate = "Failed to add certificate to keychain due to Apple Security Framework error: ";
        internal const String SFailedToSetTrusted = "Failed to set certificate as trusted due to Apple Security Framework error: ";
        internal const String SUnableToDeleteCertificate = "Unable to delete certificate due to Apple Security Framework error: ";
        internal const String SFailedToBind = "Binding to existing private key failed due to Apple Security Framework error: ";
        internal const String SFailedToExport = "Failed to export certificate and private key due to Apple Security Framework error: ";
        internal const String SFailedToValidateCertificate = "Failed to validate certificate due to Apple Security Framework error: ";
        internal const String SFailedToGetCertificates = "Failed to get certificates due to Apple Security Framework error: ";
        internal const String SFailedToGetKeychains = "Failed to get list of keychains due to Apple Security Framework error: ";
        internal const String SFailedToChangeSearchList = "Failed to change keychain search list due to Apple Security Framework error: ";
        internal const String SFailedToOpenKeychain = "Failed to open keychain due to Apple Security Framework error: ";
        internal const String SUnableToDeleteKeychain = "Unable to delete keychain due to Apple Security Framework error: ";
        internal const String SUnableToCreateKeychain = "Unable to create keychain due to Apple Security Framework error: ";
        internal const String SMethodNotAvailable = "This method is not available on current OS";
        /// <summary>
        /// Holds a {0} placeholder for the step, meant for string.Format with one of the sStep
        /// names below.
        /// </summary>
        internal const String SFailedToAddCertificateStep = "Failed to add certificate to keychain on step {0} due to Apple Security Framework error: ";
        /// <summary>
        /// The {0} placeholder here takes an error value, not a step name.
        /// </summary>
        internal const String SFailedToSaveCertificateToPFX = "Error {0} when trying to save the certificate to the intermediate PFX container";

        /// <summary>
        /// The step names fill the {0} slot of SFailedToAddCertificateStep.
        /// </summary>
        internal const String sStepCheckPassword = "Password Check";
        internal const String sStepSecCertAddToKeyChain = "Add Certificate to KeyChain";
        internal const String sStepSecItemDelete = "Call To SecItemDelete";
        internal const String sStepSaveToPFX = "Save To Intermediate PFX";
        internal const String sStepSecAccessCreate = "Call To SecAccessCreate";
        internal const String sStepSecPKCS12Import = "Import Intermediate PFX";
        internal const String sStepCFDictionaryGetValueIfPresent = "Call To CFDictionaryGetValueIfPresent";
        internal const String sStepSecItemAdd = "Call To SecItemAdd";

        /// <summary>
        /// Codes 1 to 20 follow the order of the first twenty S messages above. For example,
        /// IntFailedToBind is 12 and pairs with SFailedToBind.
        /// </summary>
        internal const int IntIndexOutOfBounds = 1;
        internal const int IntUnsupportedAlgorithm = 2;
        internal const int IntNoResult = 3;
        internal const int IntReadOnly = 4;
        internal const int IntNoPassword = 5;
        internal const int IntMatchingPrivKeyNotFound = 6;
        internal const int IntFailedToClearAll = 7;
        internal const int IntFailedToGetPrivateKey = 8;
        internal const int IntFailedToAddCertificate = 9;
        internal const int IntFailedToSetTrusted = 10;
        internal const int IntUnableToDeleteCertificate = 11;
        internal const int IntFailedToBind = 12;
        internal const int IntFailedToExport = 13;
        internal const int IntFailedToValidateCertificate = 14;
        internal const int IntFailedToGetCertificates = 15;
        internal const int IntFailedToGetKeychains = 16;
        internal const int IntFailedToChangeSearchList = 17;
        internal const int IntFailedToOpenKeychain = 18;
        internal const int IntUnableToDeleteKeychain = 19;
        internal const int IntUnableToCreateKeychain = 20;
        /// <summary>
        /// IntMethodNotAvailable jumps to 101 instead of 21, keeping it apart from the sequential
        /// codes.
        /// </summary>
        internal const int IntMethodNotAvailable = 101;

        /// <summary>
        /// A mutable static that starts false; any code that changes it affects every reader in the
        /// process.
        /// </summary>
        internal static bool IsIOS = false;
    }
}

namespace SBAppleCommon
{
    /// <summary>
    /// A bit-flag set: each member is a distinct power of two, so flags combine with |. For
    /// example, InteractionAllowed | ExtendRights = 3, and NoData alone is 1 &lt;&lt; 20 = 1048576.
    /// </summary>
    public enum SB_AuthorizationFlags : int
    {
        SB_kAuthorizationFlagDefaults = 0,
        SB_kAuthorizationFlagInteractionAllowed = (1 << 0),
        SB_kAuthorizationFlagExtendRights = (1 << 1),
        SB_kAuthorizationFlagPartialRights = (1 << 2),
        SB_kAuthorizationFlagDestroyRights = (1 << 3),
        SB_kAuthorizationFlagPreAuthorize = (1 << 4),
        SB_kAuthorizationFlagNoData = (1 << 20),
    }
    /// <summary>
    /// Without a StructLayout attribute, C# structs default to sequential layout, so the fields
    /// marshal in the declared order; the same holds for every struct below.
    /// </summary>
    public struct SB_AuthorizationItem
    {
        public IntPtr name;
        public uint valueLength;
        public IntPtr value;
        public uint flags;
    }

    public struct SB_AuthorizationItemSet
    {
        public uint count;
        public IntPtr items;
    }
    /// <summary>
    /// When marshalled, the delegate fields become native function pointers, so the delegates must
    /// stay referenced for as long as native code may call them.
    /// </summary>
    public struct SB_CFArrayCallBacks
    {
        public System.Int32 version;
        public SB_CFArrayRetainCallBack retain;
        public SB_CFArrayReleaseCallBack release;
        public SB_CFArrayCopyDescriptionCallBack copyDescription;
        public SB_CFArrayEqualCallBack equal;
    }
    public delegate IntPtr SB_CFArrayCopyDescriptionCallBack(IntPtr value);
    public delegate bool SB_CFArrayEqualCallBack(IntPtr value1, IntPtr value2);
    public delegate void SB_CFArrayReleaseCallBack(IntPtr allocator, IntPtr value);
    public delegate IntPtr SB_CFArrayRetainCallBack(IntPtr allocator, IntPtr value);

    /// <summary>
    /// The values follow the sign of a comparison: -1, 0 and 1.
    /// </summary>
    public enum SB_CFComparisionResult : int
    {
        SB_kCFCompareLessThan = -1,
        SB_kCFCompareEqualTo = 0,
        SB_kCFCompareGreaterThan = 1,
    }

    public delegate IntPtr SB_CFDictionaryCopyDescriptionCallBack(IntPtr value);
    public delegate bool SB_CFDictionaryEqualCallBack(IntPtr value1, IntPtr value2);
    public delegate System.UInt32 SB_CFDictionaryHashCallBack(IntPtr value);

    /// <summary>
    /// Unlike SB_CFDictionaryValueCallBacks, this struct carries a hash callback, so the two are
    /// not interchangeable even though their first five fields match.
    /// </summary>
    public struct SB_CFDictionaryKeyCallBacks
    {
        public int version;
        public SB_CFDictionaryRetainCallBack retain;
        public SB_CFDictionaryReleaseCallBack release;
        public SB_CFDictionaryCopyDescriptionCallBack copyDescription;
        public SB_CFDictionaryEqualCallBack equal;
        public SB_CFDictionaryHashCallBack hash;
    }

    public delegate void SB_CFDictionaryReleaseCallBack(IntPtr allocator, IntPtr value);
    public delegate IntPtr SB_CFDictionaryRetainCallBack(IntPtr allocator, IntPtr value);

    public struct SB_CFDictionaryValueCallBacks
    {
        public int version;
        public SB_CFDictionaryRetainCallBack retain;
        public SB_CFDictionaryReleaseCallBack release;
        public SB_CFDictionaryCopyDescriptionCallBack copyDescription;
        public SB_CFDictionaryEqualCallBack equal;
    }

    public struct SB_CFRange
    {
        public int location;
        public int length;
    }

    #region CFString Funcs

    /// <summary>
    /// The members are powers of two and combine with |. For example, CaseInsensitive | Numerically
    /// = 1 | 64 = 65.
    /// </summary>
    public enum SB_CFStringCompareFlags : int
    {
        SB_kCFCompareCaseInsensitive = 1,
        SB_kCFCompareBackwards = 4,
        SB_kCFCompareAnchored = 8,
        SB_kCFCompareNonliteral = 16,
        SB_kCFCompareLocalized = 32,
        SB_kCFCompareNumerically = 64,
        SB_kCFCompareDiacriticInsensitive = 128,
        SB_kCFCompareWidthInsensitive = 256,
        SB_kCFCompareForcedOrdering = 512,
    }

    /// <summary>
    /// SB_kCFStringEncodingUnicode and SB_kCFStringEncodingUTF16 share the value 256, so converting
    /// 256 back to a name yields only one of them.
    /// </summary>
    public enum SB_CFStringEncoding : int
    {
        SB_kCFStringEncodingMacRoman = 0,
        SB_kCFStringEncodingWindowsLatin1 = 1280,
        SB_kCFStringEncodingISOLatin1 = 513,
        SB_kCFStringEncodingNextStepLatin = 2817,
        SB_kCFStringEncodingASCII = 1536,
        SB_kCFStringEncodingUnicode = 256,
        SB_kCFStringEncodingUTF8 = 134217984,
        SB_kCFStringEncodingNonLossyASCII = 3071,
        SB_kCFStringEncodingUTF16 = 256,
        SB_kCFStringEncodingUTF16BE = 268435712,
        SB_kCFStringEncodingUTF16LE = 335544576,
        SB_kCFStringEncodingUTF32 = 201326848,
        SB_kCFStringEncodingUTF32BE = 402653440,
        SB_kCFStringEncodingUTF32LE = 469762304,
    }


    #endregion CFString Funcs

    #region SecKey Funcs

    /// <summary>
    /// The members have implicit values starting at 0, so inserting or reordering one shifts every
    /// later value. For example, SB_kSecFormatSSHv2 is 14.
    /// </summary>
    public enum SB_SecExternalFormat : int
    {
        SB_kSecFormatUnknown,
        SB_kSecFormatOpenSSL,
        SB_kSecFormatSSH,
        SB_kSecFormatBSAFE,
        SB_kSecFormatRawKey,
        SB_kSecFormatWrappedPKCS8,
        SB_kSecFormatWrappedOpenSSL,
        SB_kSecFormatWrappedSSH,
        SB_kSecFormatWrappedLSH,
        SB_kSecFormatX509Cert,
        SB_kSecFormatPEMSequence,
        SB_kSecFormatPKCS7,
        SB_kSecFormatPKCS12,
        SB_kSecFormatNetscapeCertSequence,
        SB_kSecFormatSSHv2
    }
    /// <summary>
    /// Implicit values run from 0 (Unknown) to 5 (Aggregate), so their order must stay fixed.
    /// </summary>
    public enum SB_SecExternalItemType : int
    {
        SB_kSecItemTypeUnknown,
        SB_kSecItemTypePrivateKey,
        SB_kSecItemTypePublicKey,
        SB_kSecItemTypeSessionKey,
        SB_kSecItemTypeCertificate,
        SB_kSecItemTypeAggregate
    }


    /// <summary>
    /// Each value is an explicit 32-bit constant used directly as a tag in SB_SecKeychainAttribute.
    /// </summary>
    public enum SB_SecItemAttr : int
    {
        SB_kSecCreationDateItemAttr = 0x63646174,
        SB_kSecModDateItemAttr = 0x6D646174,
        SB_kSecDescriptionItemAttr = 0x64657363,
        SB_kSecCommentItemAttr = 0x69636D74,
        SB_kSecCreatorItemAttr = 0x63727472,
        SB_kSecTypeItemAttr = 0x74797065,
        SB_kSecScriptCodeItemAttr = 0x73637270,
        SB_kSecLabelItemAttr = 0x6C61626C,
        SB_kSecInvisibleItemAttr = 0x696E7669,
        SB_kSecNegativeItemAttr = 0x6E656761,
        SB_kSecCustomIconItemAttr = 0x63757369,
        SB_kSecAccountItemAttr = 0x61636374,
        SB_kSecServiceItemAttr = 0x73766365,
        SB_kSecGenericItemAttr = 0x67656E61,
        SB_kSecSecurityDomainItemAttr = 0x73646D6E,
        SB_kSecServerItemAttr = 0x73727672,
        SB_kSecAuthenticationTypeItemAttr = 0x61747970,
        SB_kSecPortItemAttr = 0x706F7274,
        SB_kSecPathItemAttr = 0x70617468,
        SB_kSecVolumeItemAttr = 0x766C6D65,
        SB_kSecAddressItemAttr = 0x61646472,
        SB_kSecSignatureItemAttr = 0x73736967,
        SB_kSecProtocolItemAttr = 0x7074636C,
        SB_kSecCertificateType = 0x63747970,
        SB_kSecCertificateEncoding = 0x63656E63,
        SB_kSecCrlType = 0x63727470,
        SB_kSecCrlEncoding = 0x63726E63,
        SB_kSecAlias = 0x616C6973,
    }

    public enum SB_SecItemClass : int
    {
        SB_kSecPublicKeyItemClass = 15,
        SB_kSecPrivateKeyItemClass = 16,
        SB_kSecSymmetricKeyItemClass = 17,
        SB_kSecInternetPasswordItemClass = 0x696E6574,
        SB_kSecGenericPasswordItemClass = 0x67656E70,
        /// <summary>
        /// 0x80001000 is above int.MaxValue, so unchecked is needed for the cast. The stored value
        /// is negative: 2147487744 - 4294967296 = -2147479552.
        /// </summary>
        SB_kSecCertificateItemClass = unchecked((int)0x80001000)
    }
    public enum SB_SecItemImportExportFlags : int
    {
        /// <summary>
        /// The single flag has value 1 and is meant to be ORed into a flags field.
        /// </summary>
        SB_kSecItemPemArmour = (1 << 0)
    }
    /// <summary>
    /// The IntPtr fields are pointer-sized, so the struct size differs between 32-bit and 64-bit
    /// processes.
    /// </summary>
    public struct SB_SecItemImportExportKeyParameters
    {
        public uint version;
        public uint flags;
        public IntPtr passphrase;	/* kCFStringRef or NULL */
        public IntPtr alertTitle;	/* kCFStringRef or NULL */
        public IntPtr alertPrompt;	/* kCFStringRef or NULL */
        public IntPtr accessRef;	/* SecAccessRef or NULL */
        public IntPtr keyUsage;		/* CFArrayOfCFNumberRef, "CSSM_KEYUSE_xxx */
        public IntPtr keyAttrs;		/* CFArrayOfCFNumberRef, "CSSM_KEYATTR_xxx */
    }

    /// <summary>
    /// The values 1, 2 and 4 are distinct bits and can be ORed together.
    /// </summary>
    public enum SB_SecKeyImportExportFlags : int
    {
        SB_kSecKeyImportOnlyOne = 0x00000001,
        SB_kSecKeySecurePassphrase = 0x00000002,
        SB_kSecKeyNoAccessControl = 0x00000004
    }

    #endregion SecKey Funcs

    #region SecKeychain Funcs

    public struct SB_SecKeychainAttribute
    {
        public SB_SecItemAttr tag;          /* 4-byte attribute tag; */
        public uint length;             /* Length of attribute data */
        public IntPtr data;         /* Pointer to the attribute data */
    }
    public struct SB_SecKeychainAttributeList
    {
        public uint count;              /* Number of attributes in the attr array */
        public IntPtr attrs;        /* Pointer to the first attribute in the array */
    }

    /// <summary>
    /// The combined members equal bitwise ORs of the three base bits: UnlockRead 3 = 1 | 2,
    /// UnlockWrite 5 = 1 | 4, ReadWrite 6 = 2 | 4, and UnlockReadWrite 7 = 1 | 2 | 4.
    /// </summary>
    public enum SB_SecKeychainStatus : int
    {
        SB_kSecUnlockStateStatus = 0x0001,
        SB_kSecReadPermStatus = 0x0002,
        SB_UnlockReadPermStatus = 0x0003,
        SB_kSecWritePermStatus = 0x0004,
        SB_UnlockWritePermStatus = 0x0005,
        SB_ReadWritePermStatus = 0x0006,
        SB_UnlockReadWritePermStatus = 0x0007
    }

    #endregion SecKeychain Funcs

    #region SecTrust Funcs


    /// <summary>
    /// Deny is set to 3, so no member has the value 2, and the later implicit members continue from
    /// it: Unspecified 4, RecoverableTrustFailure 5, FatalTrustFailure 6, OtherError 7.
    /// </summary>
    public enum SB_SecTrustResultType : int
    {
        SB_kSecTrustResultInvalid,
        SB_kSecTrustResultProceed,
        SB_kSecTrustResultDeny = 3,
        SB_kSecTrustResultUnspecified,
        SB_kSecTrustResultRecoverableTrustFailure,
        SB_kSecTrustResultFatalTrustFailure,
        SB_kSecTrustResultOtherError
    }
    /// <summary>
    /// Implicit values 0, 1 and 2 in the declared order: User, Admin, System.
    /// </summary>
    public enum SB_SecTrustSettingsDomain : int
    {
        SB_kSecTrustSettingsDomainUser,
        SB_kSecTrustSettingsDomainAdmin,
        SB_kSecTrustSettingsDomainSystem
    }

    #endregion SecTrust Funcs
}

namespace SBArcBZip2
{
    /// <summary>
    /// TryContinue is ref, so the handler returns whether processing should go on after the
    /// reported error.
    /// </summary>
    public delegate void TSBBZip2ArchiveErrorEvent(Object Sender, int ErrorCode, String ErrorMessage, ref bool TryContinue);

    /// <summary>
    /// Stream is ref, so the handler supplies or replaces the stream that the invoker then uses.
    /// </summary>
    public delegate void TSBBZip2CompressionStreamNeededEvent(Object Sender, ref System.IO.Stream Stream);

    public delegate void TSBBZip2ExtractionStreamNeededEvent(Object Sender, ref System.IO.Stream Stream);

    /// <summary>
    /// Processed and Total are long, so sizes above 2 GB are reported; setting the ref Cancel
    /// returns a stop request.
    /// </summary>
    public delegate void TSBBzip2ProgressEvent(Object Sender, long Processed, long Total, ref bool Cancel);

    /// <summary>
    /// UserAction is a ref int; the handler writes its chosen action code back for the event
    /// identified by ForEvent.
    /// </summary>
    public delegate void TSBBzip2UserActionNeededEvent(Object Sender, int ForEvent, String Description, ref int UserAction);

}

namespace SBArcBase
{
    /// <summary>
    /// Buffer itself is ref, so the handler may hand back a different array; Written and Last
    /// return the byte count and an end marker.
    /// </summary>
    public delegate void TSBArcReadEvent(Object Sender, ref byte[] Buffer, int Index, ref int Written, ref bool Last);

    /// <summary>
    /// Only four distinct values exist (0 to 3); armIgnore equals armNever, and armIfNewer and
    /// armOnlyNewer both equal armNewer, so they behave the same wherever the value is compared.
    /// </summary>
    public enum TSBArcReplaceMode : int
    {
        armAlways = 0,
        armNever = 1,
        armNewer = 2,
        armReportError = 3,
        armIgnore = armNever,
        armIfNewer = armNewer,
        armOnlyNewer = armNewer,
    }

    /// <summary>
    /// Receives Size bytes of Buffer starting at Index, not the whole array.
    /// </summary>
    public delegate void TSBArcWriteEvent(Object Sender, byte[] Buffer, int Index, int Size);

}

namespace SBArcGZip
{
    /// <summary>
    /// Same shape as the BZip2 error event: TryContinue is ref and carries the handler's decision
    /// back.
    /// </summary>
    public delegate void TSBGZipArchiveErrorEvent(Object Sender, int ErrorCode, String ErrorMessage, ref bool TryContinue);

    public delegate void TSBGZipCompressionStreamNeededEvent(Object Sender, ref System.IO.Stream Stream);

    public delegate void TSBGZipExtractionStreamNeededEvent(Object Sender, ref System.IO.Stream Stream);

    /// <summary>
    /// Every member has an explicit value from 0 to 14, so the mapping holds even if members are
    /// reordered; fsUnknown is 14.
    /// </summary>
    public enum TSBGZipFileSystem : int
    {
        fsFAT = 0,
        fsAmiga = 1,
        fsVMS = 2,
        fsUnix = 3,
        fmVMCMS = 4,
        fsAtariTOS = 5,
        fsHPFS = 6,
        fsMacintosh = 7,
        fdZSystem = 8,
        fsCPM = 9,
        fsTOPS20 = 10,
        fsNTFS = 11,
        fsQDOS = 12,
        fsAcornRISCOS = 13,
        fsUnknown = 14,
    }

    /// <summary>
    /// Same contract as TSBBzip2ProgressEvent: long counters and a ref Cancel.
    /// </summary>
    public delegate void TSBGZipProgressEvent(Object Sender, long Processed, long Total, ref Boolean Cancel);

    /// <summary>
    /// UserAction is ref, so the handler's choice reaches the invoker after the call returns.
    /// </summary>
    public delegate void TSBGZipUserActionNeededEvent(Object Sender, int ForEvent, String Description, ref int UserAction);
}


