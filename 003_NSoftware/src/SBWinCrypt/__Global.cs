/*
 * Exposes Windows certificate store, CryptoAPI, CryptUI and CNG key storage functions to managed
 * code as static members of one class. Functions from crypt32, advapi32 and kernel32 are bound at
 * load time through DllImport. The cryptui and ncrypt entry points are resolved lazily: each
 * wrapper passes its own cached static IntPtr field to GetProcedureAddress, which fills the field
 * on first success, then turns the address into the matching delegate type and invokes it. When
 * the address stays zero the wrapper returns a fixed fallback value instead of calling. The
 * constants supply the flag, identifier and error values these calls expect.
 */
using System;
using System.Runtime.InteropServices;

namespace SBWinCrypt {
  /// <summary>
  /// Fields and methods here are all static or const, so the cached function addresses below are
  /// process-wide state shared by every caller.
  /// </summary>
  public class __Global {
    /// <summary>
    /// Each delegate mirrors one native export for Marshal.GetDelegateForFunctionPointer. Parameter
    /// count, widths and order must match the export exactly, because nothing checks the signature
    /// and a mismatch corrupts the native call. With no UnmanagedFunctionPointer attribute they use
    /// the platform default (Winapi) calling convention. uint returns carry BOOL or status values,
    /// and IntPtr parameters are raw pointers whose memory the caller allocates and frees.
    /// </summary>
    public delegate uint TSBCryptUIDlgViewCertificate(IntPtr pCertViewInfo, ref uint pfPropertiesChanged);
    /// <summary>
    /// pcsc is the address of a parameter block the caller lays out in unmanaged memory; the result
    /// is a native pointer, not a managed object.
    /// </summary>
    public delegate IntPtr TSBCryptUIDlgSelectCertificate(IntPtr pcsc);
    /// <summary>
    /// Title and display text are raw UTF-16 pointers rather than strings, so the caller owns that
    /// memory and must keep it alive until the call returns.
    /// </summary>
    public delegate IntPtr TSBCryptUIDlgSelectCertificateFromStore(IntPtr hCertStore, IntPtr hWnd, IntPtr pwszTitle, IntPtr pwszDisplayString, uint dwDontUseColumn, uint dwFlags, IntPtr pvReserved);
    public delegate uint TSBCryptUIWizImport(uint dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, IntPtr pImportSrc, IntPtr hDestCertStore);
    /// <summary>
    /// Parameters marked LPWStr are copied by the marshaler into temporary UTF-16 buffers that live
    /// only for the call; a null string is passed as a null pointer.
    /// </summary>
    public delegate uint TSBNCryptCreatePersistedKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags);
    /// <summary>
    /// cbOutput must state the real capacity of pbOutput, since native code writes up to that many
    /// bytes there; the produced length comes back through pcbResult.
    /// </summary>
    public delegate uint TSBNCryptDecrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
    public delegate uint TSBNCryptDeleteKey(IntPtr hKey, uint dwFlags);
    public delegate uint TSBNCryptDeriveKey(IntPtr hSharedSecret, [MarshalAs(UnmanagedType.LPWStr)] string pwszKDF, IntPtr pParameterList, IntPtr pbDerivedKey, uint cbDerivedKey, ref uint pcbResult, uint dwFlags);
    public delegate uint TSBNCryptEncrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
    public delegate uint TSBNCryptExportKey(IntPtr hKey, IntPtr hExportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
    /// <summary>
    /// ppAlgList is the address of a pointer slot that receives a native array. It is IntPtr, not
    /// ref IntPtr, so the caller reads the slot itself and later releases the array with
    /// NCryptFreeBuffer.
    /// </summary>
    public delegate uint TSBNCryptEnumAlgorithms(IntPtr hProvider, uint dwAlgOperations, ref uint pdwAlgCount, IntPtr ppAlgList, uint dwFlags);
    /// <summary>
    /// ppKeyName and ppEnumState are both addresses of pointer slots owned by the caller; the same
    /// state slot is passed again on each call to continue from the previous key.
    /// </summary>
    public delegate uint TSBNCryptEnumKeys(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszScope, IntPtr ppKeyName, IntPtr ppEnumState, uint dwFlags);
    public delegate uint TSBNCryptEnumStorageProviders(ref uint pdwProviderCount, IntPtr ppProviderList, uint dwFlags);
    public delegate uint TSBNCryptFinalizeKey(IntPtr hKey, uint dwFlags);
    /// <summary>
    /// Releases memory that ncrypt allocated for returned data such as enumeration results; handles
    /// to providers, keys and secrets go to NCryptFreeObject instead.
    /// </summary>
    public delegate uint TSBNCryptFreeBuffer(IntPtr pvInput);
    public delegate uint TSBNCryptFreeObject(IntPtr hObject);
    public delegate uint TSBNCryptGetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);
    public delegate uint TSBNCryptImportKey(IntPtr hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, ref IntPtr phKey, IntPtr pbData, uint cbData, uint dwFlags);
    public delegate uint TSBNCryptIsAlgSupported(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, uint dwFlags);
    public delegate uint TSBNCryptIsKeyHandle(IntPtr hKey);
    public delegate uint TSBNCryptKeyDerivation(IntPtr hProvider, IntPtr hKey, [MarshalAs(UnmanagedType.LPWStr)] string pswzDerivedKeyAlg, uint cbDerivedKeyLength, IntPtr pParameterList, ref IntPtr phDerivedKey, uint dwFlags);
    public delegate uint TSBNCryptNotifyChangeKey(IntPtr hProvider, IntPtr phEvent, uint dwFlags);
    public delegate uint TSBNCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags);
    /// <summary>
    /// Same export as TSBNCryptOpenKey but with the key name as a raw pointer, so a caller can pass
    /// a native UTF-16 string it already holds without a managed string round-trip.
    /// </summary>
    public delegate uint TSBNCryptOpenKey2(IntPtr hProvider, ref IntPtr phKey, IntPtr pszKeyName, uint dwLegacyKeySpec, uint dwFlags);
    public delegate uint TSBNCryptOpenStorageProvider(ref IntPtr phProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszProviderName, uint dwFlags);
    /// <summary>
    /// Pointer form of TSBNCryptOpenStorageProvider; the provider name pointer is passed to native
    /// code unchanged.
    /// </summary>
    public delegate uint TSBNCryptOpenStorageProvider2(ref IntPtr phProvider, IntPtr pszProviderName, uint dwFlags);
    public delegate uint TSBNCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, ref IntPtr phSecret, uint dwFlags);
    public delegate uint TSBNCryptSetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbInput, uint cbInput, uint dwFlags);
    /// <summary>
    /// Unlike the other size-returning delegates, pcbResult here is IntPtr rather than ref uint:
    /// the caller supplies the address of its own 4-byte buffer and reads the signature length from
    /// it afterwards.
    /// </summary>
    public delegate uint TSBNCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, uint cbHashValue, IntPtr pbSignature, uint cbSignature, IntPtr pcbResult, uint dwFlags);
    /// <summary>
    /// Both ref parameters are outputs that receive a CNG provider handle and key handle built from
    /// the legacy CryptoAPI handles passed in.
    /// </summary>
    public delegate uint TSBNCryptTranslateHandle(ref IntPtr phProvider, ref IntPtr phKey, IntPtr hLegacyProv, IntPtr hLegacyKey, uint dwLegacyKeySpec, uint dwFlags);
    public delegate uint TSBNCryptVerifySignature(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, uint cbHashValue, IntPtr pbSignature, uint cbSignature, uint dwFlags);



    /// <summary>
    /// Disposition values for the dwAddDisposition argument of CertAddEncodedCertificateToStore.
    /// </summary>
    public const int CERT_STORE_ADD_NEW = 1;

    public const int CERT_STORE_ADD_REPLACE_EXISTING = 3;

    public const int CERT_STORE_ADD_ALWAYS = 4;

    public const int CERT_STORE_READONLY_FLAG = 0x00008000;

    /// <summary>
    /// Encoding flags sit in separate bit ranges so they can be OR-ed when a call takes both
    /// certificate and message encodings, for example X509_ASN_ENCODING | PKCS_7_ASN_ENCODING =
    /// 0x00010001.
    /// </summary>
    public const int CRYPT_ASN_ENCODING = 0x00000001;
    public const int CRYPT_NDR_ENCODING = 0x00000002;

    /// <summary>
    /// Error codes are uint because their high bit is set: 0x80091002 is above int.MaxValue, so an
    /// int declaration would need an unchecked cast, and comparing with uint status results would
    /// need casts as well.
    /// </summary>
    public const uint CRYPT_E_UNKNOWN_ALGO = 0x80091002;

    public const uint CRYPT_E_EXISTS = 0x80092005;

    public const int X509_ASN_ENCODING = 0x00000001;
    public const int X509_NDR_ENCODING = 0x00000002;
    public const int PKCS_7_ASN_ENCODING = 0x00010000;
    public const int PKCS_7_NDR_ENCODING = 0x00020000;

    /// <summary>
    /// Certificate field numbers. The CERT_FIND_* values below keep a compare kind in the upper 16
    /// bits and one of these field numbers in the low bits.
    /// </summary>
    public const int CERT_INFO_VERSION_FLAG = 1;
    public const int CERT_INFO_SERIAL_NUMBER_FLAG = 2;
    public const int CERT_INFO_SIGNATURE_ALGORITHM_FLAG = 3;
    public const int CERT_INFO_ISSUER_FLAG = 4;
    public const int CERT_INFO_NOT_BEFORE_FLAG = 5;
    public const int CERT_INFO_NOT_AFTER_FLAG = 6;
    public const int CERT_INFO_SUBJECT_FLAG = 7;
    public const int CERT_INFO_SUBJECT_PUBLIC_KEY_INFO_FLAG = 8;
    public const int CERT_INFO_ISSUER_UNIQUE_ID_FLAG = 9;
    public const int CERT_INFO_SUBJECT_UNIQUE_ID_FLAG = 10;
    public const int CERT_INFO_EXTENSION_FLAG = 11;

    /// <summary>
    /// Shift that moves a CERT_COMPARE_* kind into the upper half of a CERT_FIND_* value.
    /// </summary>
    public const int CERT_COMPARE_SHIFT = 16;

    public const int CERT_COMPARE_ANY = 0;
    public const int CERT_COMPARE_SHA1_HASH = 1;
    public const int CERT_COMPARE_NAME = 2;
    public const int CERT_COMPARE_ATTR = 3;
    public const int CERT_COMPARE_MD5_HASH = 4;
    public const int CERT_COMPARE_PROPERTY = 5;
    public const int CERT_COMPARE_PUBLIC_KEY = 6;
    /// <summary>
    /// Aliases CERT_COMPARE_SHA1_HASH (both 1), so code that switches on these values cannot tell
    /// the two apart.
    /// </summary>
    public const int CERT_COMPARE_HASH = 1;
    public const int CERT_COMPARE_NAME_STR_A = 7;
    public const int CERT_COMPARE_NAME_STR_W = 8;
    public const int CERT_COMPARE_KEY_SPEC = 9;
    public const int CERT_COMPARE_ENHKEY_USAGE = 10;
    /// <summary>
    /// Aliases CERT_COMPARE_ENHKEY_USAGE (both 10).
    /// </summary>
    public const int CERT_COMPARE_CTL_USAGE = 10;

    public const int CERT_FIND_ANY = 0;

    /// <summary>
    /// CERT_COMPARE_SHA1_HASH &lt;&lt; CERT_COMPARE_SHIFT = 1 &lt;&lt; 16 = 65536, with no field
    /// number in the low bits.
    /// </summary>
    public const int CERT_FIND_SHA1_HASH = 65536;

    /// <summary>
    /// CERT_COMPARE_MD5_HASH &lt;&lt; 16 = 4 * 65536 = 262144.
    /// </summary>
    public const int CERT_FIND_MD5_HASH = 262144;

    /// <summary>
    /// Same value as CERT_FIND_SHA1_HASH, just as CERT_COMPARE_HASH equals CERT_COMPARE_SHA1_HASH.
    /// </summary>
    public const int CERT_FIND_HASH = 65536;

    /// <summary>
    /// CERT_COMPARE_PROPERTY &lt;&lt; 16 = 5 * 65536 = 327680.
    /// </summary>
    public const int CERT_FIND_PROPERTY = 327680;

    /// <summary>
    /// CERT_COMPARE_PUBLIC_KEY &lt;&lt; 16 = 6 * 65536 = 393216.
    /// </summary>
    public const int CERT_FIND_PUBLIC_KEY = 393216;

    /// <summary>
    /// CERT_COMPARE_NAME &lt;&lt; 16 | CERT_INFO_SUBJECT_FLAG = 131072 + 7 = 131079.
    /// </summary>
    public const int CERT_FIND_SUBJECT_NAME = 131079;

    /// <summary>
    /// CERT_COMPARE_ATTR &lt;&lt; 16 | CERT_INFO_SUBJECT_FLAG = 196608 + 7 = 196615.
    /// </summary>
    public const int CERT_FIND_SUBJECT_ATTR = 196615;

    /// <summary>
    /// Same compare kind as CERT_FIND_SUBJECT_NAME with the issuer field instead: 131072 + 4 =
    /// 131076.
    /// </summary>
    public const int CERT_FIND_ISSUER_NAME = 131076;

    public const int CERT_FIND_ISSUER_ATTR = 196612;

    /// <summary>
    /// CERT_COMPARE_NAME_STR_A &lt;&lt; 16 | subject = 458752 + 7 = 458759; the W form below uses
    /// compare kind 8, giving 524288 + 7.
    /// </summary>
    public const int CERT_FIND_SUBJECT_STR_A = 458759;

    public const int CERT_FIND_SUBJECT_STR_W = 524295;

    /// <summary>
    /// The unsuffixed form equals the wide variant (524295), so pvFindPara must point at a UTF-16
    /// string when it is used.
    /// </summary>
    public const int CERT_FIND_SUBJECT_STR = 524295;

    public const int CERT_FIND_ISSUER_STR_A = 458756;

    public const int CERT_FIND_ISSUER_STR_W = 524292;

    /// <summary>
    /// Likewise equals the wide issuer variant, 524288 + 4 = 524292.
    /// </summary>
    public const int CERT_FIND_ISSUER_STR = 524292;

    /// <summary>
    /// CERT_COMPARE_KEY_SPEC &lt;&lt; 16 = 9 * 65536 = 589824.
    /// </summary>
    public const int CERT_FIND_KEY_SPEC = 589824;

    public const int CERT_FIND_ENHKEY_USAGE = 655360;

    /// <summary>
    /// Same value as CERT_FIND_ENHKEY_USAGE, 10 &lt;&lt; 16 = 655360.
    /// </summary>
    public const int CERT_FIND_CTL_USAGE = 655360;

    /// <summary>
    /// The mask 0x00FF0000 selects bits 16 to 23 of a system store flag; masking and then shifting
    /// right by CERT_SYSTEM_STORE_LOCATION_SHIFT turns a location flag back into its _ID, for
    /// example (131072 &amp; 16711680) &gt;&gt; 16 = 2, the LOCAL_MACHINE id.
    /// </summary>
    public const int CERT_SYSTEM_STORE_LOCATION_MASK = 16711680;
    public const int CERT_SYSTEM_STORE_LOCATION_SHIFT = 16;

    public const int CERT_SYSTEM_STORE_CURRENT_USER_ID = 1;
    public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ID = 2;
    public const int CERT_SYSTEM_STORE_CURRENT_SERVICE_ID = 4;
    public const int CERT_SYSTEM_STORE_SERVICES_ID = 5;
    public const int CERT_SYSTEM_STORE_USERS_ID = 6;
    public const int CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY_ID = 7;
    public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY_ID = 8;
    public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE_ID = 9;

    /// <summary>
    /// Each location flag is its _ID shifted left by 16: CURRENT_USER is 1 &lt;&lt; 16 = 65536.
    /// </summary>
    public const int CERT_SYSTEM_STORE_CURRENT_USER = 65536;

    /// <summary>
    /// 2 &lt;&lt; 16 = 131072.
    /// </summary>
    public const int CERT_SYSTEM_STORE_LOCAL_MACHINE = 131072;

    /// <summary>
    /// 4 &lt;&lt; 16 = 262144; id 3 has no location constant here.
    /// </summary>
    public const int CERT_SYSTEM_STORE_CURRENT_SERVICE = 262144;

    public const int CERT_SYSTEM_STORE_SERVICES = 327680;

    public const int CERT_SYSTEM_STORE_USERS = 393216;

    public const int CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY = 458752;

    /// <summary>
    /// 9 &lt;&lt; 16 = 589824, listed before LOCAL_MACHINE_GROUP_POLICY even though that one is
    /// numerically smaller.
    /// </summary>
    public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE = 589824;

    /// <summary>
    /// 8 &lt;&lt; 16 = 524288.
    /// </summary>
    public const int CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY = 524288;

    /// <summary>
    /// Open-store flags OR-ed into CertOpenStore's dwFlags together with a location flag from
    /// above.
    /// </summary>
    public const int CERT_STORE_OPEN_EXISTING_FLAG = 16384;

    public const int CERT_STORE_CREATE_NEW_FLAG = 8192;

    public const int CERT_STORE_DELETE_FLAG = 16;


    /// <summary>
    /// Provider names for the string form of CertOpenStore's first argument; LDAP_W and LDAP hold
    /// the identical name.
    /// </summary>
    public const string sz_CERT_STORE_PROV_PHYSICAL = "Physical";

    public const string sz_CERT_STORE_PROV_LDAP_W = "Ldap";

    public const string sz_CERT_STORE_PROV_LDAP = "Ldap";

    public const string sz_CERT_STORE_PROV_REG = "Reg";

    public const string sz_CERT_STORE_PROV_SYSTEM = "System";

    public const string sz_CERT_STORE_PROV_MEMORY = "Memory";

    /// <summary>
    /// Name of the OID function set for store provider open functions.
    /// </summary>
    public const string CRYPT_OID_OPEN_STORE_PROV_FUNC = "CertDllOpenStoreProv";

    /// <summary>
    /// Numeric provider id; values like this go through CertOpenStore2, whose provider argument is
    /// IntPtr, as new IntPtr(CERT_STORE_PROV_PHYSICAL).
    /// </summary>
    public const int CERT_STORE_PROV_PHYSICAL = 14;

    /// <summary>
    /// Property ids for the dwPropId argument of CertGetCertificateContextProperty and
    /// CertSetCertificateContextProperty.
    /// </summary>
    public const int CERT_KEY_PROV_INFO_PROP_ID = 2;

    public const int CERT_KEY_CONTEXT_PROP_ID = 5;

    public const int CERT_KEY_SPEC_PROP_ID = 6;

    public const int CERT_FRIENDLY_NAME_PROP_ID = 11;

    /// <summary>
    /// Property ids that attach a CNG key handle to a certificate context, as opposed to the legacy
    /// provider handle and key spec ids above.
    /// </summary>
    public const int CERT_NCRYPT_KEY_HANDLE_PROP_ID = 78;

    public const int CERT_NCRYPT_KEY_HANDLE_TRANSFER_PROP_ID = 99;

    /// <summary>
    /// Key specs for CryptGetUserKey's dwKeySpec and the dwLegacyKeySpec parameters of the NCrypt
    /// calls.
    /// </summary>
    public const int AT_KEYEXCHANGE = 1;

    public const int AT_SIGNATURE = 2;

    /// <summary>
    /// Blob types for the dwBlobType argument of CryptExportKey.
    /// </summary>
    public const int PUBLICKEYBLOB = 6;

    public const int PRIVATEKEYBLOB = 7;

    public const int PLAINTEXTKEYBLOB = 8;

    public const int CRYPT_SILENT = 0x00000040;

    /// <summary>
    /// Alias of CRYPT_SILENT under the message-function name, same value 0x40.
    /// </summary>
    public const int CRYPT_MESSAGE_SILENT_KEYSET_FLAG = CRYPT_SILENT;

    public const string szOID_RSA_MD5 = "1.2.840.113549.2.5";

    /// <summary>
    /// Cipher mode values, set on a key through CryptSetKeyParam.
    /// </summary>
    public const int CRYPT_MODE_CBC = 1;
    public const int CRYPT_MODE_ECB = 2;
    public const int CRYPT_MODE_OFB = 3;
    public const int CRYPT_MODE_CFB = 4;
    public const int CRYPT_MODE_CTS = 5;

    /// <summary>
    /// ALG_ID values are built from three parts OR-ed together: a class shifted left by 13, a type
    /// shifted left by 9, and a sub-id in the low bits. ALG_CLASS_HASH = 4 &lt;&lt; 13 = 32768.
    /// </summary>
    public const int ALG_CLASS_HASH = (4 << 13);

    /// <summary>
    /// 5 &lt;&lt; 13 = 40960.
    /// </summary>
    public const int ALG_CLASS_KEY_EXCHANGE = (5 << 13);

    /// <summary>
    /// 1 &lt;&lt; 13 = 8192.
    /// </summary>
    public const int ALG_CLASS_SIGNATURE = (1 << 13);

    /// <summary>
    /// 2 &lt;&lt; 13 = 16384.
    /// </summary>
    public const int ALG_CLASS_MSG_ENCRYPT = (2 << 13);

    public const int ALG_TYPE_ANY = (0);

    /// <summary>
    /// 5 &lt;&lt; 9 = 2560; the other types follow the same pattern, with RSA at 1024 and GR3410 at
    /// 3584.
    /// </summary>
    public const int ALG_TYPE_DH = (5 << 9);

    public const int ALG_TYPE_DSS = (1 << 9);

    public const int ALG_TYPE_RSA = (2 << 9);

    public const int ALG_TYPE_SECURECHANNEL = (6 << 9);
    public const int ALG_TYPE_GR3410 = (7 << 9);

    /// <summary>
    /// Sub-ids only have meaning within a class and type. Several values repeat across this list:
    /// SHA1, DESX and KEA are all 4, and SHA_512 and AES_128 are both 14.
    /// </summary>
    public const int ALG_SID_SSL3SHAMD5 = 8;
    public const int ALG_SID_SHA1 = 4;
    public const int ALG_SID_MD2 = 1;
    public const int ALG_SID_MD4 = 2;
    public const int ALG_SID_MD5 = 3;
    public const int ALG_SID_MAC = 5;

    public const int CALG_SSL3_SHAMD5 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SSL3SHAMD5);
    /// <summary>
    /// CALG_SHA1 = 32768 | 0 | 4 = 32772. CALG_SHA below is composed from the same parts and equals
    /// it.
    /// </summary>
    public const int CALG_SHA1 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA1);
    public const int CALG_MAC = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MAC);
    public const int CALG_MD2 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD2);
    public const int CALG_MD4 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD4);
    /// <summary>
    /// CALG_MD5 = 32768 | 3 = 32771.
    /// </summary>
    public const int CALG_MD5 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD5);

    public const int ALG_SID_AES = 17;
    public const int ALG_SID_AES_128 = 14;
    public const int ALG_SID_AES_192 = 15;
    public const int ALG_SID_AES_256 = 16;
    public const int ALG_SID_SHA_256 = 12;
    public const int ALG_SID_SHA_384 = 13;
    public const int ALG_SID_SHA_512 = 14;

    public const int ALG_SID_DH_EPHEM = 2;
    public const int ALG_SID_DSS_ANY = 0;
    public const int ALG_SID_RSA_ANY = 0;
    public const int ALG_SID_SHA = 4;
    public const int ALG_SID_ANY = 0;
    public const int ALG_SID_3DES_112 = 9;
    public const int ALG_SID_DESX = 4;
    public const int ALG_SID_SEAL = 2;
    public const int ALG_SID_DH_SANDF = 1;
    public const int ALG_SID_AGREED_KEY_ANY = 3;
    public const int ALG_SID_KEA = 4;
    public const int ALG_SID_SKIPJACK = 10;
    public const int ALG_SID_TEK = 11;
    public const int ALG_SID_CYLINK_MEK = 12;
    public const int ALG_SID_SSL3_MASTER = 1;
    public const int ALG_SID_SCHANNEL_MASTER_HASH = 2;
    public const int ALG_SID_SCHANNEL_MAC_KEY = 3;
    public const int ALG_SID_SCHANNEL_ENC_KEY = 7;
    public const int ALG_SID_PCT1_MASTER = 4;
    public const int ALG_SID_SSL2_MASTER = 5;
    public const int ALG_SID_TLS1_MASTER = 6;
    public const int ALG_SID_RC5 = 13;
    public const int ALG_SID_HMAC = 9;
    public const int ALG_SID_TLS1PRF = 10;
    public const int ALG_SID_HASH_REPLACE_OWF = 11;
    /// <summary>
    /// GR3411, GR3410 and G28147 share sub-id 30; only the class and type bits of the composed CALG
    /// values separate them.
    /// </summary>
    public const int ALG_SID_GR3411 = 30;
    public const int ALG_SID_GR3410 = 30;
    public const int ALG_SID_GR3410EL = 35;
    public const int ALG_SID_G28147 = 30;
    public const int ALG_SID_PRODIVERS = 38;
    public const int ALG_SID_PRO_EXP = 31;

    /// <summary>
    /// Block-cipher ids here are decimal literals rather than composed from parts. CALG_3DES alone
    /// is typed short, so unlike the int constants it needs an explicit cast to be passed to a uint
    /// parameter such as CryptGenKey's Algid.
    /// </summary>
    public const short CALG_3DES = 26115;
    public const int CALG_AES = 26129;
    public const int CALG_AES_128 = 26126;
    public const int CALG_AES_192 = 26127;
    public const int CALG_AES_256 = 26128;
    /// <summary>
    /// CALG_SHA_256 = 32768 | 12 = 32780; SHA_384 and SHA_512 give 32781 and 32782.
    /// </summary>
    public const int CALG_SHA_256 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA_256);
    public const int CALG_SHA_384 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA_384);
    public const int CALG_SHA_512 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA_512);
    /// <summary>
    /// CALG_DH_EPHEM = 40960 | 2560 | 2 = 43522.
    /// </summary>
    public const int CALG_DH_EPHEM = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_DH_EPHEM);
    public const int CALG_DSS_SIGN = (ALG_CLASS_SIGNATURE | ALG_TYPE_DSS | ALG_SID_DSS_ANY);
    /// <summary>
    /// CALG_RSA_KEYX = 40960 | 1024 | 0 = 41984; CALG_RSA_SIGN on the next lines uses the signature
    /// class instead, 8192 | 1024 = 9216.
    /// </summary>
    public const int CALG_RSA_KEYX = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_RSA | ALG_SID_RSA_ANY);
    public const int CALG_RSA_SIGN = (ALG_CLASS_SIGNATURE | ALG_TYPE_RSA | ALG_SID_RSA_ANY);

    public const int CALG_SHA = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA);

    /// <summary>
    /// The signature class with type and sub-id both zero, so 8192.
    /// </summary>
    public const int CALG_NO_SIGN = (ALG_CLASS_SIGNATURE | ALG_TYPE_ANY | ALG_SID_ANY);
    public const int CALG_3DES_112 = 26121;
    public const int CALG_DESX = 26116;
    public const int CALG_SEAL = 26626;
    public const int CALG_DH_SF = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_DH_SANDF);
    public const int CALG_AGREEDKEY_ANY = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_AGREED_KEY_ANY);
    public const int CALG_KEA_KEYX = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | ALG_SID_KEA);
    /// <summary>
    /// Key exchange class combined with MD5's hash sub-id: 40960 | 0 | 3 = 40963.
    /// </summary>
    public const int CALG_HUGHES_MD5 = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_ANY | ALG_SID_MD5);
    public const int CALG_SKIPJACK = 26122;
    public const int CALG_TEK = 26123;
    public const int CALG_CYLINK_MEK = 26124;
    /// <summary>
    /// Secure-channel ids combine the message-encrypt class 16384 with type 3072. For example,
    /// CALG_TLS1_MASTER = 16384 | 3072 | 6 = 19462.
    /// </summary>
    public const int CALG_SSL3_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SSL3_MASTER);
    public const int CALG_SCHANNEL_MASTER_HASH = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SCHANNEL_MASTER_HASH);
    public const int CALG_SCHANNEL_MAC_KEY = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SCHANNEL_MAC_KEY);
    public const int CALG_SCHANNEL_ENC_KEY = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SCHANNEL_ENC_KEY);
    public const int CALG_PCT1_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_PCT1_MASTER);
    public const int CALG_SSL2_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_SSL2_MASTER);
    public const int CALG_TLS1_MASTER = (ALG_CLASS_MSG_ENCRYPT | ALG_TYPE_SECURECHANNEL | ALG_SID_TLS1_MASTER);
    public const int CALG_RC5 = 26125;
    public const int CALG_HMAC = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_HMAC);
    public const int CALG_TLS1PRF = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_TLS1PRF);
    public const int CALG_HASH_REPLACE_OWF = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_HASH_REPLACE_OWF);
    /// <summary>
    /// ECDH and ECDSA use literal sub-ids 5 and 3 instead of named ALG_SID constants: CALG_ECDH =
    /// 40960 | 2560 | 5 = 43525.
    /// </summary>
    public const int CALG_ECDH = (ALG_CLASS_KEY_EXCHANGE | ALG_TYPE_DH | 5);
    /// <summary>
    /// 8192 | 512 | 3 = 8707.
    /// </summary>
    public const int CALG_ECDSA = (ALG_CLASS_SIGNATURE | ALG_TYPE_DSS | 3);
    public const int CALG_GR3411 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_GR3411);
    /// <summary>
    /// CALG_GR3410 = 8192 | 3584 | 30 = 11806; CALG_GR3410EL on the next line differs only in the
    /// sub-id, 11776 + 35 = 11811.
    /// </summary>
    public const int CALG_GR3410 = (ALG_CLASS_SIGNATURE | ALG_TYPE_GR3410 | ALG_SID_GR3410);
    public const int CALG_GR3410EL = (ALG_CLASS_SIGNATURE | ALG_TYPE_GR3410 | ALG_SID_GR3410EL);
    public const int CALG_G28147 = 26142;
    public const int CALG_PRO_DIVERS = 26150;
    public const int CALG_PRO_EXPORT = 26143;

    /// <summary>
    /// dwParam values for CryptGetHashParam and CryptSetHashParam.
    /// </summary>
    public const int HP_HASHSIZE = 4;
    public const int HP_HASHVAL = 2;
    public const int HP_HMAC_INFO = 5;

    /// <summary>
    /// dwParam values for CryptGetKeyParam and CryptSetKeyParam.
    /// </summary>
    public const int KP_KEYLEN = 9;
    public const int KP_ALGID = 7;
    public const int KP_BLOCKLEN = 8;
    public const int KP_PERMISSIONS = 6;
    public const int KP_CERTIFICATE = 26;

    public const uint CRYPT_E_UNEXPECTED_MSG_TYPE = 0x8009200A;

    public const uint _NTE_BAD_ALGID = 0x80090008;

    public const uint CRYPT_E_NO_DECRYPT_CERT = 0x8009200C;

    public const int CRYPT_IPSEC_HMAC_KEY = 0x00000100;

    /// <summary>
    /// NTE_* status codes, compared against the uint results of the NCrypt wrappers.
    /// </summary>
    public const uint NTE_BAD_SIGNATURE = 0x80090006;

    public const uint NTE_INVALID_HANDLE = 0x80090026;

    /// <summary>
    /// dwParam values for CryptGetProvParam and CryptSetProvParam.
    /// </summary>
    public const int PP_ENUMALGS = 1;
    public const int PP_ENUMCONTAINERS = 2;
    public const int PP_KEYEXCHANGE_PIN = 32;
    public const int PP_SIGNATURE_PIN = 33;

    /// <summary>
    /// Enumeration through CryptGetProvParam passes CRYPT_FIRST on the first call and CRYPT_NEXT on
    /// each later one.
    /// </summary>
    public const int CRYPT_FIRST = 1;

    public const int CRYPT_NEXT = 2;

    /// <summary>
    /// Key generation and import flags, OR-ed into dwFlags.
    /// </summary>
    public const int CRYPT_EXPORTABLE = 0x00000001;

    public const int CRYPT_USER_PROTECTED = 0x00000002;

    public const int CRYPT_NO_SALT = 0x00000010;

    /// <summary>
    /// Declared uint because 0xF0000000 exceeds int.MaxValue; it is OR-ed into
    /// CryptAcquireContext's dwFlags.
    /// </summary>
    public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;

    /// <summary>
    /// Provider types for CryptAcquireContext's dwProvType; PROV_RSA and PROV_RSA_FULL are the same
    /// value, 1.
    /// </summary>
    public const int PROV_RSA = 1;
    public const int PROV_DSS = 3;
    public const int PROV_SSL = 6;
    public const int PROV_RSA_SCHANNEL = 12;
    public const int PROV_RSA_SIG = 2;
    public const int PROV_DSS_DH = 13;
    public const int PROV_DH_SCHANNEL = 18;
    public const int PROV_RSA_AES = 24;
    public const int PROV_RSA_FULL = 1;
    public const int PROV_EC_ECDSA_SIG = 14;
    public const int PROV_EC_ECNRA_SIG = 15;
    public const int PROV_EC_ECDSA_FULL = 16;
    public const int PROV_EC_ECNRA_FULL = 17;
    public const int PROV_GOST_94_DH = 71;
    public const int PROV_GOST_2001_DH = 75;

    /// <summary>
    /// Keyset flags for CryptAcquireContext's dwFlags.
    /// </summary>
    public const int CRYPT_NEWKEYSET = 0x00000008;

    public const int CRYPT_MACHINE_KEYSET = 0x00000020;

    public const int CRYPT_DELETEKEYSET = 0x00000010;

    public const int CERT_KEY_PROV_HANDLE_PROP_ID = 1;

    /// <summary>
    /// Numeric store provider ids, passed to CertOpenStore2 as IntPtr values. The unsuffixed
    /// FILENAME, SYSTEM and LDAP ids equal their W forms (8, 10 and 16).
    /// </summary>
    public const int CERT_STORE_PROV_MSG = 1;

    public const int CERT_STORE_PROV_MEMORY = 2;

    public const int CERT_STORE_PROV_FILE = 3;

    public const int CERT_STORE_PROV_REG = 4;

    public const int CERT_STORE_PROV_PKCS7 = 5;

    public const int CERT_STORE_PROV_SERIALIZED = 6;

    public const int CERT_STORE_PROV_FILENAME_A = 7;

    public const int CERT_STORE_PROV_FILENAME_W = 8;

    public const int CERT_STORE_PROV_FILENAME = 8;

    public const int CERT_STORE_PROV_SYSTEM_A = 9;

    public const int CERT_STORE_PROV_SYSTEM_W = 10;

    public const int CERT_STORE_PROV_SYSTEM = 10;

    public const int CERT_STORE_PROV_LDAP_W = 16;

    public const int CERT_STORE_PROV_LDAP = 16;

    public const int CRYPT_MACHINE_DEFAULT = 0x00000001;

    public const int CRYPT_USER_DEFAULT = 0x00000002;

    public const int PP_NAME = 4;

    /// <summary>
    /// Predefined registry roots, typed uint because the high bit is set; this matches the uint key
    /// parameter of RegCloseKey.
    /// </summary>
    public const uint HKEY_CLASSES_ROOT = 0x80000000;

    public const uint HKEY_CURRENT_USER = 0x80000001;

    public const uint HKEY_LOCAL_MACHINE = 0x80000002;

    public const uint HKEY_USERS = 0x80000003;

    public const uint HKEY_PERFORMANCE_DATA = 0x80000004;

    public const uint HKEY_CURRENT_CONFIG = 0x80000005;

    public const uint HKEY_DYN_DATA = 0x80000006;

    public const int KEY_READ = 131097;

    /// <summary>
    /// Win32 success code, returned as 0 by the registry functions.
    /// </summary>
    public const int ERROR_SUCCESS = 0;

    /// <summary>
    /// Provider names for CryptAcquireContext's pszProvider, each paired with a PROV_* type above.
    /// </summary>
    public const string MS_DEF_PROV = "Microsoft Base Cryptographic Provider v1.0";
    public const string MS_ENHANCED_PROV = "Microsoft Enhanced Cryptographic Provider v1.0";
    public const string MS_ENH_DSS_DH_PROV = "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider";
    public const string MS_DEF_RSA_SIG_PROV = "Microsoft RSA Signature Cryptographic Provider";
    public const string MS_DEF_RSA_SCHANNEL_PROV = "Microsoft RSA SChannel Cryptographic Provider";
    public const string MS_ENHANCED_RSA_SCHANNEL_PROV = "Microsoft Enhanced RSA SChannel Cryptographic Provider";
    public const string MS_DEF_DSS_PROV = "Microsoft Base DSS Cryptographic Provider";
    public const string MS_DEF_DSS_DH_PROV = "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider";
    public const string MS_ENH_RSA_AES_PROV = "Microsoft Enhanced RSA and AES Cryptographic Provider";
    public const string MS_ENH_RSA_AES_PROV_XP = "Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)";
    public const string MS_SCARD_PROV = "Microsoft Base Smart Card Crypto Provider";
    public const string MS_STRONG_PROV = "Microsoft Strong Cryptographic Provider";
    public const string MS_DEF_DH_SCHANNEL_PROV = "Microsoft DH SChannel Cryptographic Provider";
    public const string CP_GR3410_94_PROV = "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider";
    public const string CP_GR3410_2001_PROV = "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider";

    /// <summary>
    /// CNG algorithm identifier strings for the string algorithm parameters of the NCrypt calls.
    /// </summary>
    public const string BCRYPT_SHA1_ALGORITHM = "SHA1";
    public const string BCRYPT_SHA256_ALGORITHM = "SHA256";
    public const string BCRYPT_SHA384_ALGORITHM = "SHA384";
    public const string BCRYPT_SHA512_ALGORITHM = "SHA512";
    public const string BCRYPT_MD2_ALGORITHM = "MD2";
    public const string BCRYPT_MD5_ALGORITHM = "MD5";
    public const string BCRYPT_GOST_R3411_1994_ALGORITHM = "GOST R 34.11-94";
    /// <summary>
    /// Magic numbers for ECC public key blobs of type BCRYPT_ECCPUBLIC_BLOB, one per curve size
    /// named.
    /// </summary>
    public const int BCRYPT_ECDSA_PUBLIC_P256_MAGIC = 0x31534345;
    public const int BCRYPT_ECDSA_PUBLIC_P384_MAGIC = 0x33534345;
    public const int BCRYPT_ECDSA_PUBLIC_P521_MAGIC = 0x35534345;
    public const string BCRYPT_ECCPUBLIC_BLOB = "ECCPUBLICBLOB";

    /// <summary>
    /// Padding selectors for dwFlags of NCryptEncrypt, NCryptDecrypt, NCryptSignHash and
    /// NCryptVerifySignature, paired with a matching pPaddingInfo structure. The NCRYPT_PAD_* flags
    /// below have the same values (PKCS1 2, OAEP 4).
    /// </summary>
    public const int BCRYPT_PAD_NONE = 1;
    public const int BCRYPT_PAD_PKCS1 = 2;
    public const int BCRYPT_PAD_OAEP = 4;
    public const int BCRYPT_PAD_PSS = 8;

    public const int NCRYPT_PAD_PKCS1_FLAG = 0x00000002;
    public const int NCRYPT_PAD_OAEP_FLAG = 0x00000004;
    public const int NCRYPT_ALLOW_DECRYPT_FLAG = 0x00000001;
    public const int NCRYPT_ALLOW_SIGNING_FLAG = 0x00000002;


    /// <summary>
    /// crypt32, advapi32 and kernel32 are used by DllImport. ncrypt and cryptui are passed to
    /// GetProcedureAddress at run time, so when either DLL is absent the wrappers return a fallback
    /// value instead of the process failing to bind.
    /// </summary>
    internal const string CRYPT32 = "crypt32.dll";

    internal const string OLE32 = "ole32.dll";

    internal const string ADVAPI32 = "advapi32.dll";

    internal const string KERNEL32 = "kernel32.dll";

    internal const string NCRYPT = "ncrypt.dll";

    internal const string CRYPTUI = "cryptui.dll";


    /// <summary>
    /// Cached export addresses, one per late-bound function. IntPtr.Zero means not yet resolved or
    /// not found, and GetProcedureAddress repeats the lookup every time a field is still zero.
    /// </summary>
    internal static IntPtr _CryptUIDlgViewCertificate = IntPtr.Zero;

    internal static IntPtr _CryptUIDlgSelectCertificate = IntPtr.Zero;

    internal static IntPtr _CryptUIDlgSelectCertificateFromStore = IntPtr.Zero;

    internal static IntPtr _CryptUIWizImport = IntPtr.Zero;

    internal static IntPtr _NCryptCreatePersistedKey = IntPtr.Zero;

    internal static IntPtr _NCryptDecrypt = IntPtr.Zero;

    internal static IntPtr _NCryptDeleteKey = IntPtr.Zero;

    internal static IntPtr _NCryptDeriveKey = IntPtr.Zero;

    internal static IntPtr _NCryptEncrypt = IntPtr.Zero;

    internal static IntPtr _NCryptEnumAlgorithms = IntPtr.Zero;

    internal static IntPtr _NCryptEnumKeys = IntPtr.Zero;

    internal static IntPtr _NCryptEnumStorageProviders = IntPtr.Zero;

    internal static IntPtr _NCryptExportKey = IntPtr.Zero;

    internal static IntPtr _NCryptFinalizeKey = IntPtr.Zero;

    internal static IntPtr _NCryptFreeBuffer = IntPtr.Zero;

    internal static IntPtr _NCryptFreeObject = IntPtr.Zero;

    internal static IntPtr _NCryptGetProperty = IntPtr.Zero;

    internal static IntPtr _NCryptImportKey = IntPtr.Zero;

    internal static IntPtr _NCryptIsAlgSupported = IntPtr.Zero;

    internal static IntPtr _NCryptIsKeyHandle = IntPtr.Zero;

    internal static IntPtr _NCryptNotifyChangeKey = IntPtr.Zero;

    /// <summary>
    /// Shared by both NCryptOpenKey overloads, which resolve the same export and differ only in the
    /// delegate type used to call it.
    /// </summary>
    internal static IntPtr _NCryptOpenKey = IntPtr.Zero;

    /// <summary>
    /// Shared by both NCryptOpenStorageProvider overloads in the same way.
    /// </summary>
    internal static IntPtr _NCryptOpenStorageProvider = IntPtr.Zero;

    internal static IntPtr _NCryptSecretAgreement = IntPtr.Zero;

    internal static IntPtr _NCryptSetProperty = IntPtr.Zero;

    internal static IntPtr _NCryptSignHash = IntPtr.Zero;

    internal static IntPtr _NCryptTranslateHandle = IntPtr.Zero;

    internal static IntPtr _NCryptVerifySignature = IntPtr.Zero;

    internal static IntPtr _NCryptKeyDerivation = IntPtr.Zero;


    /// <summary>
    /// Names the W export explicitly; with CharSet.Auto the string is marshaled as UTF-16 on
    /// NT-based Windows, which matches it. Because this is a DllImport, a missing export throws
    /// EntryPointNotFoundException on first call instead of producing a fallback value.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertOpenSystemStoreW", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static IntPtr CertOpenSystemStore(IntPtr hProv, string szSubsystemProtocol);

    /// <summary>
    /// SetLastError=true on each import lets callers read the failure reason with
    /// Marshal.GetLastWin32Error right after a zero or null result, before another interop call
    /// overwrites it.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertFindCertificateInStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static IntPtr CertFindCertificateInStore([In] IntPtr hCertStore, [In] uint dwCertEncodingType, [In] uint dwFindFlags, [In] uint dwFindType, IntPtr pvFindPara, IntPtr pPrevCertContext);

    /// <summary>
    /// BOOL results come back as uint: nonzero means success and 0 means failure.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertCloseStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertCloseStore(IntPtr hCertStore, uint dwFlags);

    [DllImport(CRYPT32, EntryPoint = "CertEnumSystemStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertEnumSystemStore(uint dwFlags, IntPtr pvSystemStoreLocationPara, IntPtr pvArg, PFN_CERT_ENUM_SYSTEM_STORE pfnEnum);

    /// <summary>
    /// ppCertContext is ref so the added context can be handed back; a context received there is
    /// released with CertFreeCertificateContext.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertAddEncodedCertificateToStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertAddEncodedCertificateToStore(IntPtr hCertStore, uint dwCertEncodingType, IntPtr pbCertEncoded, uint cbCertEncoded, uint dwAddDisposition, ref IntPtr ppCertContext);

    [DllImport(CRYPT32, EntryPoint = "CertFreeCertificateContext", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertFreeCertificateContext(IntPtr pCertContext);

    [DllImport(CRYPT32, EntryPoint = "CertDeleteCertificateFromStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertDeleteCertificateFromStore(IntPtr pCertContext);

    /// <summary>
    /// Enumeration feeds each returned context back in as pPrevCertContext; IntPtr.Zero starts from
    /// the first certificate and a null result ends the walk.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertEnumCertificatesInStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static IntPtr CertEnumCertificatesInStore([In] IntPtr hCertStore, [In] IntPtr pPrevCertContext);

    /// <summary>
    /// Gives a context an extra reference so it can outlive an enumeration step; each duplicate
    /// needs its own CertFreeCertificateContext.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertDuplicateCertificateContext", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static IntPtr CertDuplicateCertificateContext(IntPtr pCertContext);

    [DllImport(CRYPT32, EntryPoint = "CertEnumPhysicalStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertEnumPhysicalStore(IntPtr pvSystemStore, uint dwFlags, IntPtr pvArg, PFN_CERT_ENUM_PHYSICAL_STORE pfnEnum);

    /// <summary>
    /// Provider marshaled as an ANSI string (LPStr), for the sz_CERT_STORE_PROV_* names.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertOpenStore", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static IntPtr CertOpenStore([MarshalAs(UnmanagedType.LPStr)] string lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, IntPtr pvPara);

    /// <summary>
    /// Same export as CertOpenStore with the provider as a raw pointer, so numeric
    /// CERT_STORE_PROV_* ids can be passed as IntPtr values. CharSet.Unicode has no effect on
    /// IntPtr parameters.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertOpenStore", CharSet = CharSet.Unicode, SetLastError=true)]
    extern public static IntPtr CertOpenStore2(IntPtr lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, IntPtr pvPara);

    /// <summary>
    /// Uses the usual two-call pattern: a call with pvData set to IntPtr.Zero reports the needed
    /// size in pcbData, and a second call passes a buffer of that size.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CertGetCertificateContextProperty", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertGetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, IntPtr pvData, ref uint pcbData);

    [DllImport(CRYPT32, EntryPoint = "CertSetCertificateContextProperty", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CertSetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, uint dwFlags, IntPtr pvData);

    /// <summary>
    /// The entry name has no A or W suffix and ExactSpelling defaults to false, so the runtime
    /// appends the suffix that matches CharSet.Auto (W on NT-based Windows) and marshals the LPTStr
    /// strings to match. CryptSignHash below is bound the same way.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "CryptAcquireContext", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptAcquireContext(ref IntPtr hProv, [MarshalAs(UnmanagedType.LPTStr)] string pszContainer, [MarshalAs(UnmanagedType.LPTStr)] string pszProvider, uint dwProvType, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptContextAddRef", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptContextAddRef(IntPtr hProv, IntPtr pdwReserved, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptGetUserKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptGetUserKey(IntPtr hProv, uint dwKeySpec, ref IntPtr phUserKey);

    [DllImport(ADVAPI32, EntryPoint = "CryptDestroyKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptDestroyKey(IntPtr hKey);

    [DllImport(ADVAPI32, EntryPoint = "CryptReleaseContext", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptReleaseContext(IntPtr hProv, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptExportKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptExportKey(IntPtr hKey, IntPtr hExpKey, uint dwBlobType, uint dwFlags, IntPtr pbData, ref uint pdwDataLen);

    /// <summary>
    /// phKey receives the imported key handle, which is released with CryptDestroyKey.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "CryptImportKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptImportKey([In] IntPtr hProv, [In] IntPtr pbData, [In] uint dwDataLen, IntPtr hPubKey, [In] uint dwFlags, ref IntPtr phKey);

    [DllImport(CRYPT32, EntryPoint = "CryptSignMessage", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptSignMessage(IntPtr pSignPara, uint fDetachedSignature, uint cToBeSigned, IntPtr rgpbToBeSigned, IntPtr rgcbToBeSigned, IntPtr pbSignedBlob, ref uint pcbSignedBlob);

    [DllImport(ADVAPI32, EntryPoint = "CryptCreateHash", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptCreateHash(IntPtr hProv, uint AlgId, IntPtr hKey, uint dwFlags, ref IntPtr phHash);

    [DllImport(ADVAPI32, EntryPoint = "CryptSetHashParam", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptSetHashParam(IntPtr hHash, uint dwParam, IntPtr pbData, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptGetHashParam", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptGetHashParam(IntPtr hHash, uint dwParam, IntPtr pbData, ref uint pdwDataLen, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptSignHash", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptSignHash(IntPtr hHash, uint dwKeySpec, [MarshalAs(UnmanagedType.LPTStr)] string sDescription, uint dwFlags, IntPtr pbSignature, ref uint pdwSigLen);

    [DllImport(ADVAPI32, EntryPoint = "CryptDestroyHash", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptDestroyHash(IntPtr hHash);

    [DllImport(ADVAPI32, EntryPoint = "CryptHashData", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptHashData(IntPtr hHash, IntPtr pbData, uint dwDataLen, uint dwFlags);

    /// <summary>
    /// Bound to the ANSI export by name, but sDescription is a raw pointer, so no string marshaling
    /// takes place for it.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "CryptVerifySignatureA", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptVerifySignature(IntPtr hHash, IntPtr pbSignature, uint dwSigLen, IntPtr hPubKey, IntPtr sDescription, uint dwFlags);

    /// <summary>
    /// Returns a native pointer to a UTF-16 string, which the caller reads with
    /// Marshal.PtrToStringUni.
    /// </summary>
    [DllImport(CRYPT32, EntryPoint = "CryptFindLocalizedName", CharSet = CharSet.Unicode, SetLastError=true)]
    extern public static IntPtr CryptFindLocalizedName([MarshalAs(UnmanagedType.LPWStr)] string pwszCryptName);

    [DllImport(CRYPT32, EntryPoint = "CryptDecryptMessage", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptDecryptMessage(IntPtr pDecryptPara, IntPtr pbEncryptedBlob, uint cbEncryptedBlob, IntPtr pbDecrypted, ref uint pcbDecrypted, IntPtr ppXchgCert);

    /// <summary>
    /// Decrypts pbData in place; pdwDataLen holds the input length on entry and the plaintext
    /// length on return.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "CryptDecrypt", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptDecrypt(IntPtr hKey, IntPtr hHash, uint Final, uint dwFlags, IntPtr pbData, ref uint pdwDataLen);

    /// <summary>
    /// Encrypts pbData in place. dwBufLen is the buffer's total capacity and must leave room for
    /// output longer than the input length in pdwDataLen.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "CryptEncrypt", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptEncrypt(IntPtr hKey, IntPtr hHash, uint Final, uint dwFlags, IntPtr pbData, ref uint pdwDataLen, uint dwBufLen);

    [DllImport(ADVAPI32, EntryPoint = "CryptDuplicateKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptDuplicateKey(IntPtr hKey, IntPtr pdwReserved, uint dwFlags, ref IntPtr phKey);

    [DllImport(CRYPT32, EntryPoint = "CertCreateCertificateContext", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static IntPtr CertCreateCertificateContext(uint dwCertEncodingType, IntPtr pbCertEncoded, uint cbCertEncoded);

    [DllImport(ADVAPI32, EntryPoint = "CryptGetProvParam", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptGetProvParam(IntPtr hProv, uint dwParam, IntPtr pbData, ref uint pwdDataLen, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptGetKeyParam", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptGetKeyParam(IntPtr hKey, uint dwParam, IntPtr pbData, ref uint pdwDataLen, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptDeriveKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptDeriveKey(IntPtr hProv, uint Algid, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);

    [DllImport(ADVAPI32, EntryPoint = "CryptGenKey", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptGenKey(IntPtr hProv, uint Algid, uint dwFlags, ref IntPtr phKey);

    [DllImport(CRYPT32, EntryPoint = "CryptUnregisterOIDFunction", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptUnregisterOIDFunction(uint dwEncodingType, [MarshalAs(UnmanagedType.LPStr)] string pszFuncName, [MarshalAs(UnmanagedType.LPStr)] string pszOID);

    /// <summary>
    /// Takes the key as uint, the same type as the HKEY_* constants, and returns a Win32 error
    /// code, with ERROR_SUCCESS (0) meaning success.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "RegCloseKey", CharSet = CharSet.Ansi, SetLastError=true)]
    extern public static int RegCloseKey(uint Key);

    [DllImport(ADVAPI32, EntryPoint = "CryptSetProvParam", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptSetProvParam(IntPtr hProv, uint dwParam, IntPtr pbData, uint dwFlags);

    [DllImport(ADVAPI32, EntryPoint = "CryptSetKeyParam", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptSetKeyParam(IntPtr hKey, uint dwParam, IntPtr pbData, uint dwFlags);

    /// <summary>
    /// Fills dwLen bytes at pbBuffer, which the caller must have allocated with at least that size.
    /// </summary>
    [DllImport(ADVAPI32, EntryPoint = "CryptGenRandom", CharSet = CharSet.Auto, SetLastError=true)]
    extern public static uint CryptGenRandom(IntPtr hProv, uint dwLen, IntPtr pbBuffer);

    /// <summary>
    /// Loads a module by name, or adds a reference if it is already loaded; GetProcedureAddress
    /// calls it only after GetModuleHandle comes back empty.
    /// </summary>
    [DllImport(KERNEL32, EntryPoint = "LoadLibrary", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern IntPtr LoadLibrary(string lpLibFileName);

    /// <summary>
    /// Returns the handle of an already loaded module without changing its reference count.
    /// </summary>
    [DllImport(KERNEL32, EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern IntPtr GetModuleHandle(string lpModuleName);

    /// <summary>
    /// CharSet.Ansi because GetProcAddress takes export names only as single-byte strings.
    /// </summary>
    [DllImport(KERNEL32, EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

    public static uint CryptRegisterOIDFunction(uint dwEncodingType, string pszFuncName, string pszOID, string pwszDll, string pszOverrideFuncName) {
      return 0;
    }

    public static uint CryptInstallOIDFunctionAddress(IntPtr hModule, uint dwEncodingType, [MarshalAs(UnmanagedType.LPStr)] string pszFuncName, uint cFuncEntry, _CRYPT_OID_FUNC_ENTRY rgFuncEntry, uint dwFlags) {
      return 0;
    }

    /// <summary>
    /// Produces a new random GUID through managed Guid.NewGuid rather than a native call, so there
    /// is no status code to check.
    /// </summary>
    public static System.Guid CoCreateGuid() {
      System.Guid res = System.Guid.NewGuid();
      return res;
    }

    public static int RegOpenKeyEx(uint Key, string szSubkey, uint Reserved, uint samDesired, ref uint phkResult) {
      return 0;
    }

    /// <summary>
    /// Resolves ProcName from ModuleName into P, but only while P is still zero, so an address
    /// found once is reused by every later call. It reports failure only by leaving P at zero, so
    /// each caller re-checks its own field afterwards. No lock is taken, so concurrent first calls
    /// may each perform the lookup.
    /// </summary>
    public static void GetProcedureAddress(ref IntPtr P, string ModuleName, string ProcName) {
      // A nonzero P counts as already resolved. A zero P, including one left by an earlier failed
      // lookup, triggers the whole lookup again.
      if (P == IntPtr.Zero) {
        // GetModuleHandle is tried first so an already loaded DLL is reused without raising its
        // reference count.
        IntPtr hLib = GetModuleHandle(ModuleName);
        if (hLib == IntPtr.Zero) {
          hLib = LoadLibrary(ModuleName);
          if (hLib == IntPtr.Zero) {
            // Leaves P at IntPtr.Zero when the DLL cannot be loaded at all.
            return;
          }
        }
        // May still store IntPtr.Zero when the DLL loads but lacks the export. This code never
        // frees the module, and the cached address relies on it staying loaded.
        P = GetProcAddress(hLib, ProcName);
      }
    }

    /// <summary>
    /// Binds to the W export. It returns 0 (BOOL false) when cryptui or the export is unavailable,
    /// and otherwise returns the dialog's own result, with pfPropertiesChanged passed through by
    /// reference.
    /// </summary>
    public static uint CryptUIDlgViewCertificate(IntPtr pCertViewInfo, ref uint pfPropertiesChanged) {
      GetProcedureAddress(ref _CryptUIDlgViewCertificate, CRYPTUI, "CryptUIDlgViewCertificateW");
      uint res;
      if (_CryptUIDlgViewCertificate == IntPtr.Zero) {
        res = default(uint);
      }
      else {
        // A new delegate is built from the cached address on each call; only the address is
        // cached, not the delegate.
        res = (Marshal.GetDelegateForFunctionPointer(_CryptUIDlgViewCertificate, typeof(TSBCryptUIDlgViewCertificate)) as TSBCryptUIDlgViewCertificate) (pCertViewInfo, ref pfPropertiesChanged);
      }
      return res;
    }

    /// <summary>
    /// Binds to the W export and returns IntPtr.Zero when it cannot be resolved; otherwise it
    /// returns the native pointer unchanged.
    /// </summary>
    public static IntPtr CryptUIDlgSelectCertificate(IntPtr pcsc) {
      GetProcedureAddress(ref _CryptUIDlgSelectCertificate, CRYPTUI, "CryptUIDlgSelectCertificateW");
      IntPtr res;
      if (_CryptUIDlgSelectCertificate == IntPtr.Zero) {
        res = IntPtr.Zero;
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_CryptUIDlgSelectCertificate, typeof(TSBCryptUIDlgSelectCertificate)) as TSBCryptUIDlgSelectCertificate) (pcsc);
      }
      return res;
    }

    /// <summary>
    /// This export has no W suffix; its string parameters are already raw wide pointers, so no
    /// string marshaling occurs.
    /// </summary>
    public static IntPtr CryptUIDlgSelectCertificateFromStore(IntPtr hCertStore, IntPtr hWnd, IntPtr pwszTitle, IntPtr pwszDisplayString, uint dwDontUseColumn, uint dwFlags, IntPtr pvReserved) {
      GetProcedureAddress(ref _CryptUIDlgSelectCertificateFromStore, CRYPTUI, "CryptUIDlgSelectCertificateFromStore");
      IntPtr res;
      if (_CryptUIDlgSelectCertificateFromStore == IntPtr.Zero) {
        res = IntPtr.Zero;
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_CryptUIDlgSelectCertificateFromStore, typeof(TSBCryptUIDlgSelectCertificateFromStore)) as TSBCryptUIDlgSelectCertificateFromStore) (hCertStore, hWnd, pwszTitle, pwszDisplayString, dwDontUseColumn, dwFlags, pvReserved);
      }
      return res;
    }

    /// <summary>
    /// Falls back to 0 (BOOL false) like the other CryptUI wrappers.
    /// </summary>
    public static uint CryptUIWizImport(uint dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, IntPtr pImportSrc, IntPtr hDestCertStore) {
      GetProcedureAddress(ref _CryptUIWizImport, CRYPTUI, "CryptUIWizImport");
      uint res;
      if (_CryptUIWizImport == IntPtr.Zero) {
        res = default(uint);
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_CryptUIWizImport, typeof(TSBCryptUIWizImport)) as TSBCryptUIWizImport) (dwFlags, hwndParent, pwszWizardTitle, pImportSrc, hDestCertStore);
      }
      return res;
    }

    /// <summary>
    /// Returns 0xFFFFFFFF when ncrypt.dll or the export is missing; that nonzero value makes
    /// callers who test for a 0 status treat absent CNG as failure. A key created here cannot be
    /// used until NCryptFinalizeKey succeeds on it, and properties are set with NCryptSetProperty
    /// in between.
    /// </summary>
    public static uint NCryptCreatePersistedKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags) {
      GetProcedureAddress(ref _NCryptCreatePersistedKey, NCRYPT, "NCryptCreatePersistedKey");
      uint res;
      if (_NCryptCreatePersistedKey == IntPtr.Zero) {
        // unchecked is needed because -1 is outside uint's range in a constant expression; the
        // resulting value is 4294967295.
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptCreatePersistedKey, typeof(TSBNCryptCreatePersistedKey)) as TSBNCryptCreatePersistedKey) (hProvider, ref phKey, pszAlgId, pszKeyName, dwLegacyKeySpec, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Passing pbOutput as IntPtr.Zero makes the native call report the required size in pcbResult,
    /// so callers typically call twice: once for the size, once with a buffer of that size.
    /// </summary>
    public static uint NCryptDecrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags) {
      GetProcedureAddress(ref _NCryptDecrypt, NCRYPT, "NCryptDecrypt");
      uint res;
      if (_NCryptDecrypt == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptDecrypt, typeof(TSBNCryptDecrypt)) as TSBNCryptDecrypt) (hKey, pbInput, cbInput, pPaddingInfo, pbOutput, cbOutput, ref pcbResult, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Same resolve-and-fallback shape; the key handle and flags are forwarded unchanged.
    /// </summary>
    public static uint NCryptDeleteKey(IntPtr hKey, uint dwFlags) {
      GetProcedureAddress(ref _NCryptDeleteKey, NCRYPT, "NCryptDeleteKey");
      uint res;
      if (_NCryptDeleteKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptDeleteKey, typeof(TSBNCryptDeleteKey)) as TSBNCryptDeleteKey) (hKey, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// hSharedSecret is the secret handle produced by NCryptSecretAgreement; the derived bytes are
    /// written to pbDerivedKey, up to cbDerivedKey, and their count returned in pcbResult.
    /// </summary>
    public static uint NCryptDeriveKey(IntPtr hSharedSecret, [MarshalAs(UnmanagedType.LPWStr)] string pwszKDF, IntPtr pParameterList, IntPtr pbDerivedKey, uint cbDerivedKey, ref uint pcbResult, uint dwFlags) {
      GetProcedureAddress(ref _NCryptDeriveKey, NCRYPT, "NCryptDeriveKey");
      uint res;
      if (_NCryptDeriveKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptDeriveKey, typeof(TSBNCryptDeriveKey)) as TSBNCryptDeriveKey) (hSharedSecret, pwszKDF, pParameterList, pbDerivedKey, cbDerivedKey, ref pcbResult, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Mirrors NCryptDecrypt: the same size-query pattern applies, and pPaddingInfo must match the
    /// padding flag given in dwFlags.
    /// </summary>
    public static uint NCryptEncrypt(IntPtr hKey, IntPtr pbInput, uint cbInput, IntPtr pPaddingInfo, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags) {
      GetProcedureAddress(ref _NCryptEncrypt, NCRYPT, "NCryptEncrypt");
      uint res;
      if (_NCryptEncrypt == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptEncrypt, typeof(TSBNCryptEncrypt)) as TSBNCryptEncrypt) (hKey, pbInput, cbInput, pPaddingInfo, pbOutput, cbOutput, ref pcbResult, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// pdwAlgCount receives the number of elements in the array written through ppAlgList.
    /// </summary>
    public static uint NCryptEnumAlgorithms(IntPtr hProvider, uint dwAlgOperations, ref uint pdwAlgCount, IntPtr ppAlgList, uint dwFlags) {
      GetProcedureAddress(ref _NCryptEnumAlgorithms, NCRYPT, "NCryptEnumAlgorithms");
      uint res;
      if (_NCryptEnumAlgorithms == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptEnumAlgorithms, typeof(TSBNCryptEnumAlgorithms)) as TSBNCryptEnumAlgorithms) (hProvider, dwAlgOperations, ref pdwAlgCount, ppAlgList, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Each call reports one key name; the caller keeps passing the same ppEnumState slot and later
    /// frees both the names and the state with NCryptFreeBuffer.
    /// </summary>
    public static uint NCryptEnumKeys(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszScope, IntPtr ppKeyName, IntPtr ppEnumState, uint dwFlags) {
      GetProcedureAddress(ref _NCryptEnumKeys, NCRYPT, "NCryptEnumKeys");
      uint res;
      if (_NCryptEnumKeys == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptEnumKeys, typeof(TSBNCryptEnumKeys)) as TSBNCryptEnumKeys) (hProvider, pszScope, ppKeyName, ppEnumState, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// pdwProviderCount receives the number of entries in the array written through ppProviderList,
    /// which is freed with NCryptFreeBuffer.
    /// </summary>
    public static uint NCryptEnumStorageProviders(ref uint pdwProviderCount, IntPtr ppProviderList, uint dwFlags) {
      GetProcedureAddress(ref _NCryptEnumStorageProviders, NCRYPT, "NCryptEnumStorageProviders");
      uint res;
      if (_NCryptEnumStorageProviders == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptEnumStorageProviders, typeof(TSBNCryptEnumStorageProviders)) as TSBNCryptEnumStorageProviders) (ref pdwProviderCount, ppProviderList, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// pszBlobType selects the output format. The same two-call size pattern as NCryptDecrypt
    /// applies to pbOutput and pcbResult.
    /// </summary>
    public static uint NCryptExportKey(IntPtr hKey, IntPtr hExportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags) {
      GetProcedureAddress(ref _NCryptExportKey, NCRYPT, "NCryptExportKey");
      uint res;
      if (_NCryptExportKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptExportKey, typeof(TSBNCryptExportKey)) as TSBNCryptExportKey) (hKey, hExportKey, pszBlobType, pParameterList, pbOutput, cbOutput, ref pcbResult, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Completes a key from NCryptCreatePersistedKey; after it succeeds, the properties set on the
    /// key are in effect and the key can be used.
    /// </summary>
    public static uint NCryptFinalizeKey(IntPtr hKey, uint dwFlags) {
      GetProcedureAddress(ref _NCryptFinalizeKey, NCRYPT, "NCryptFinalizeKey");
      uint res;
      if (_NCryptFinalizeKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptFinalizeKey, typeof(TSBNCryptFinalizeKey)) as TSBNCryptFinalizeKey) (hKey, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// A 0xFFFFFFFF result here means the lookup failed and the buffer was not freed.
    /// </summary>
    public static uint NCryptFreeBuffer(IntPtr pvInput) {
      GetProcedureAddress(ref _NCryptFreeBuffer, NCRYPT, "NCryptFreeBuffer");
      uint res;
      if (_NCryptFreeBuffer == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptFreeBuffer, typeof(TSBNCryptFreeBuffer)) as TSBNCryptFreeBuffer) (pvInput);
      }
      return res;
    }

    /// <summary>
    /// Releases provider, key and secret handles from the other NCrypt calls; the same fallback
    /// applies if the export is missing.
    /// </summary>
    public static uint NCryptFreeObject(IntPtr hObject) {
      GetProcedureAddress(ref _NCryptFreeObject, NCRYPT, "NCryptFreeObject");
      uint res;
      if (_NCryptFreeObject == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptFreeObject, typeof(TSBNCryptFreeObject)) as TSBNCryptFreeObject) (hObject);
      }
      return res;
    }

    /// <summary>
    /// Follows the same two-call size pattern as NCryptDecrypt; pszProperty names the property to
    /// read.
    /// </summary>
    public static uint NCryptGetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags) {
      GetProcedureAddress(ref _NCryptGetProperty, NCRYPT, "NCryptGetProperty");
      uint res;
      if (_NCryptGetProperty == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptGetProperty, typeof(TSBNCryptGetProperty)) as TSBNCryptGetProperty) (hObject, pszProperty, pbOutput, cbOutput, ref pcbResult, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// phKey receives the new key handle; pbData and cbData hold the blob bytes in the format named
    /// by pszBlobType.
    /// </summary>
    public static uint NCryptImportKey(IntPtr hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, ref IntPtr phKey, IntPtr pbData, uint cbData, uint dwFlags) {
      GetProcedureAddress(ref _NCryptImportKey, NCRYPT, "NCryptImportKey");
      uint res;
      if (_NCryptImportKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptImportKey, typeof(TSBNCryptImportKey)) as TSBNCryptImportKey) (hProvider, hImportKey, pszBlobType, pParameterList, ref phKey, pbData, cbData, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// A 0 result means the algorithm is supported, so the 0xFFFFFFFF fallback reads as not
    /// supported.
    /// </summary>
    public static uint NCryptIsAlgSupported(IntPtr hProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszAlgId, uint dwFlags) {
      GetProcedureAddress(ref _NCryptIsAlgSupported, NCRYPT, "NCryptIsAlgSupported");
      uint res;
      if (_NCryptIsAlgSupported == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptIsAlgSupported, typeof(TSBNCryptIsAlgSupported)) as TSBNCryptIsAlgSupported) (hProvider, pszAlgId, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Unlike the other NCrypt wrappers this falls back to 0, because the native result is a BOOL
    /// and 0 there means not a key handle. A missing export therefore reads as not a key handle
    /// rather than as an error status.
    /// </summary>
    public static uint NCryptIsKeyHandle(IntPtr hKey) {
      GetProcedureAddress(ref _NCryptIsKeyHandle, NCRYPT, "NCryptIsKeyHandle");
      uint res;
      if (_NCryptIsKeyHandle == IntPtr.Zero) {
        res = default(uint);
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptIsKeyHandle, typeof(TSBNCryptIsKeyHandle)) as TSBNCryptIsKeyHandle) (hKey);
      }
      return res;
    }

    /// <summary>
    /// phDerivedKey receives a handle to the derived key, whose length in bytes is given by
    /// cbDerivedKeyLength.
    /// </summary>
    public static uint NCryptKeyDerivation(IntPtr hProvider, IntPtr hKey, [MarshalAs(UnmanagedType.LPWStr)] string pswzDerivedKeyAlg, uint cbDerivedKeyLength, IntPtr pParameterList, ref IntPtr phDerivedKey, uint dwFlags) {
      GetProcedureAddress(ref _NCryptKeyDerivation, NCRYPT, "NCryptKeyDerivation");
      uint res;
      if (_NCryptKeyDerivation == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptKeyDerivation, typeof(TSBNCryptKeyDerivation)) as TSBNCryptKeyDerivation) (hProvider, hKey, pswzDerivedKeyAlg, cbDerivedKeyLength, pParameterList, ref phDerivedKey, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// phEvent is passed as a raw pointer to a handle slot that the caller owns.
    /// </summary>
    public static uint NCryptNotifyChangeKey(IntPtr hProvider, IntPtr phEvent, uint dwFlags) {
      GetProcedureAddress(ref _NCryptNotifyChangeKey, NCRYPT, "NCryptNotifyChangeKey");
      uint res;
      if (_NCryptNotifyChangeKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptNotifyChangeKey, typeof(TSBNCryptNotifyChangeKey)) as TSBNCryptNotifyChangeKey) (hProvider, phEvent, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// String overload; the marshaler converts pszKeyName to a temporary UTF-16 buffer for the
    /// duration of the call.
    /// </summary>
    public static uint NCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, [MarshalAs(UnmanagedType.LPWStr)] string pszKeyName, uint dwLegacyKeySpec, uint dwFlags) {
      GetProcedureAddress(ref _NCryptOpenKey, NCRYPT, "NCryptOpenKey");
      uint res;
      if (_NCryptOpenKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptOpenKey, typeof(TSBNCryptOpenKey)) as TSBNCryptOpenKey) (hProvider, ref phKey, pszKeyName, dwLegacyKeySpec, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Pointer overload. It shares _NCryptOpenKey with the string overload but calls through
    /// TSBNCryptOpenKey2, so the name pointer reaches native code unchanged; whichever overload
    /// runs first resolves the shared field.
    /// </summary>
    public static uint NCryptOpenKey(IntPtr hProvider, ref IntPtr phKey, IntPtr pszKeyName, uint dwLegacyKeySpec, uint dwFlags) {
      GetProcedureAddress(ref _NCryptOpenKey, NCRYPT, "NCryptOpenKey");
      uint res;
      if (_NCryptOpenKey == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        // Only the managed delegate signature differs from the string overload; the native
        // function is the same.
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptOpenKey, typeof(TSBNCryptOpenKey2)) as TSBNCryptOpenKey2) (hProvider, ref phKey, pszKeyName, dwLegacyKeySpec, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// phProvider receives the provider handle that NCryptOpenKey, NCryptCreatePersistedKey and
    /// NCryptImportKey take, and it is released with NCryptFreeObject.
    /// </summary>
    public static uint NCryptOpenStorageProvider(ref IntPtr phProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszProviderName, uint dwFlags) {
      GetProcedureAddress(ref _NCryptOpenStorageProvider, NCRYPT, "NCryptOpenStorageProvider");
      uint res;
      if (_NCryptOpenStorageProvider == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptOpenStorageProvider, typeof(TSBNCryptOpenStorageProvider)) as TSBNCryptOpenStorageProvider) (ref phProvider, pszProviderName, dwFlags);
      }
      return res;
    }
    
    /// <summary>
    /// Pointer overload sharing _NCryptOpenStorageProvider; calls through
    /// TSBNCryptOpenStorageProvider2 so the name pointer is passed unchanged.
    /// </summary>
    public static uint NCryptOpenStorageProvider(ref IntPtr phProvider, IntPtr pszProviderName, uint dwFlags) {
      GetProcedureAddress(ref _NCryptOpenStorageProvider, NCRYPT, "NCryptOpenStorageProvider");
      uint res;
      if (_NCryptOpenStorageProvider == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptOpenStorageProvider, typeof(TSBNCryptOpenStorageProvider2)) as TSBNCryptOpenStorageProvider2) (ref phProvider, pszProviderName, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// phSecret receives a secret handle rather than key bytes; NCryptDeriveKey turns that handle
    /// into bytes.
    /// </summary>
    public static uint NCryptSecretAgreement(IntPtr hPrivKey, IntPtr hPubKey, ref IntPtr phSecret, uint dwFlags) {
      GetProcedureAddress(ref _NCryptSecretAgreement, NCRYPT, "NCryptSecretAgreement");
      uint res;
      if (_NCryptSecretAgreement == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptSecretAgreement, typeof(TSBNCryptSecretAgreement)) as TSBNCryptSecretAgreement) (hPrivKey, hPubKey, ref phSecret, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// cbInput must match the number of bytes at pbInput, since native code reads that many.
    /// </summary>
    public static uint NCryptSetProperty(IntPtr hObject, [MarshalAs(UnmanagedType.LPWStr)] string pszProperty, IntPtr pbInput, uint cbInput, uint dwFlags) {
      GetProcedureAddress(ref _NCryptSetProperty, NCRYPT, "NCryptSetProperty");
      uint res;
      if (_NCryptSetProperty == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptSetProperty, typeof(TSBNCryptSetProperty)) as TSBNCryptSetProperty) (hObject, pszProperty, pbInput, cbInput, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// pcbResult is forwarded as a raw address, so the caller must pass a valid 4-byte buffer for
    /// the signature length.
    /// </summary>
    public static uint NCryptSignHash(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, uint cbHashValue, IntPtr pbSignature, uint cbSignature, IntPtr pcbResult, uint dwFlags) {
      GetProcedureAddress(ref _NCryptSignHash, NCRYPT, "NCryptSignHash");
      uint res;
      if (_NCryptSignHash == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptSignHash, typeof(TSBNCryptSignHash)) as TSBNCryptSignHash) (hKey, pPaddingInfo, pbHashValue, cbHashValue, pbSignature, cbSignature, pcbResult, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Both ref outputs receive new CNG handles converted from the legacy provider and key handles
    /// passed in.
    /// </summary>
    public static uint NCryptTranslateHandle(ref IntPtr phProvider, ref IntPtr phKey, IntPtr hLegacyProv, IntPtr hLegacyKey, uint dwLegacyKeySpec, uint dwFlags) {
      GetProcedureAddress(ref _NCryptTranslateHandle, NCRYPT, "NCryptTranslateHandle");
      uint res;
      if (_NCryptTranslateHandle == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptTranslateHandle, typeof(TSBNCryptTranslateHandle)) as TSBNCryptTranslateHandle) (ref phProvider, ref phKey, hLegacyProv, hLegacyKey, dwLegacyKeySpec, dwFlags);
      }
      return res;
    }

    /// <summary>
    /// Returns 0 for a valid signature. A mismatch comes back as a nonzero status such as
    /// NTE_BAD_SIGNATURE, and the 0xFFFFFFFF fallback also reads as not verified.
    /// </summary>
    public static uint NCryptVerifySignature(IntPtr hKey, IntPtr pPaddingInfo, IntPtr pbHashValue, uint cbHashValue, IntPtr pbSignature, uint cbSignature, uint dwFlags) {
      GetProcedureAddress(ref _NCryptVerifySignature, NCRYPT, "NCryptVerifySignature");
      uint res;
      if (_NCryptVerifySignature == IntPtr.Zero) {
        res = unchecked((uint) (-1));
      }
      else {
        res = (Marshal.GetDelegateForFunctionPointer(_NCryptVerifySignature, typeof(TSBNCryptVerifySignature)) as TSBNCryptVerifySignature) (hKey, pPaddingInfo, pbHashValue, cbHashValue, pbSignature, cbSignature, dwFlags);
      }
      return res;
    }

  }
}
