/*
 * Managed mirrors of Windows CryptoAPI and CNG structures, plus delegate signatures for CNG and
 * CryptUI functions and for store-enumeration callbacks. None of these structs carries a layout
 * attribute, so C# marshals them with sequential layout. Field order and type widths therefore
 * define the native layout, and IntPtr fields make the sizes differ between 32-bit and 64-bit
 * processes. The NCrypt delegates return a 32-bit status code, which is zero on success, and hand
 * results back through ref parameters or buffers the caller supplies.
 */
namespace SBWinCrypt
{
  /// <summary>
  /// In a 64-bit process this marshals to 24 bytes: two 8-byte pointers, a 4-byte count and 4 bytes
  /// of padding. In a 32-bit process it is 12 bytes.
  /// </summary>
  public struct BCRYPT_OAEP_PADDING_INFO
  {
    public System.IntPtr pszAlgId;
    public System.IntPtr pbLabel;
    public uint cbLabel;
  }


  public struct BCRYPT_PKCS1_PADDING_INFO
  {
    public System.IntPtr pszAlgId;
  }


  /// <summary>
  /// pszAlgId names the hash and cbSalt gives the salt length in bytes. This marshals to 16 bytes
  /// on 64-bit (8 + 4 + 4 padding) and 8 bytes on 32-bit.
  /// </summary>
  public struct BCRYPT_PSS_PADDING_INFO
  {
    public System.IntPtr pszAlgId;
    public uint cbSalt;
  }


  public struct CERT_EXTENSION
  {
    /// <summary>
    /// LPStr marshals the string as a pointer to a null-terminated ANSI copy, so an OID made of
    /// digits and dots round-trips unchanged.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] public string pszObjId;
    /// <summary>
    /// Declared as uint rather than bool, so it keeps a 4-byte width in the marshaled layout.
    /// </summary>
    public uint fCritical;
    public CRYPTOAPI_BLOB Value;
  }


  public struct CERT_INFO
  {
    public uint dwVersion;
    public CRYPTOAPI_BLOB SerialNumber;
    public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
    public CRYPTOAPI_BLOB Issuer;
    public _FILETIME NotBefore;
    public _FILETIME NotAfter;
    public CRYPTOAPI_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public CRYPT_BIT_BLOB IssuerUniqueId;
    public CRYPT_BIT_BLOB SubjectUniqueId;
    public uint cExtension;
  }


  public struct CERT_PUBLIC_KEY_INFO
  {
    public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    public CRYPT_BIT_BLOB PublicKey;
  }


  public struct CERT_STORE_PROV_FIND_INFO
  {
    /// <summary>
    /// Following the Win32 convention, cbSize holds the marshaled size of this structure itself,
    /// which Marshal.SizeOf returns.
    /// </summary>
    public uint cbSize;
    public uint dwMsgAndCertEncodingType;
    public uint dwFindFlags;
    public uint dwFindType;
    public System.IntPtr pvFindPara;
  }


  public struct CRL_CONTEXT
  {
    public uint dwCertEncodingType;
    public System.IntPtr pbCrlEncoded;
    public uint cbCrlEncoded;
    public CRL_INFO pCrlInfo;
    public System.IntPtr hCertStore;
  }


  public struct CRL_ENTRY
  {
    public CRYPTOAPI_BLOB SerialNumber;
    public _FILETIME RevocationDate;
    public uint cExtension;
    public CERT_EXTENSION rgExtension;
  }


  public struct CRL_INFO
  {
    public uint dwVersion;
    public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
    public CRYPTOAPI_BLOB Issuer;
    public _FILETIME ThisUpdate;
    public _FILETIME NextUpdate;
    public uint cCRLEntry;
    public CRL_ENTRY rgCRLEntry;
    public uint cExtension;
    public CERT_EXTENSION rgExtension;
  }


  public struct CRYPT_ALGORITHM_IDENTIFIER
  {
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] public string pszObjId;
    public CRYPTOAPI_BLOB Parameters;
  }


  /// <summary>
  /// cUnusedBits counts the padding bits in the last byte: cbData = 3 with cUnusedBits = 4 holds 3
  /// × 8 − 4 = 20 significant bits.
  /// </summary>
  public struct CRYPT_BIT_BLOB
  {
    public uint cbData;
    public System.IntPtr pbData;
    public uint cUnusedBits;
  }


  public struct CTL_CONTEXT
  {
    public uint dwMsgAndCertEncodingType;
    public System.IntPtr pbCtlEncoded;
    public uint cbCtlEncoded;
    public CTL_INFO pCtlInfo;
    public System.IntPtr hCertStore;
    public System.IntPtr hCryptMsg;
    public System.IntPtr pbCtlContent;
    public uint cbCtlContent;
  }


  public struct CTL_ENTRY
  {
    public CRYPTOAPI_BLOB SubjectIdentifier;
    public uint cAttribute;
    public _CRYPT_ATTRIBUTE rgAttribute;
  }


  public struct CTL_INFO
  {
    public uint dwVersion;
    public CTL_USAGE SubjectUsage;
    public CRYPTOAPI_BLOB ListIdentifier;
    public CRYPTOAPI_BLOB SequenceNumber;
    public _FILETIME ThisUpdate;
    public _FILETIME NextUpdate;
    public CRYPT_ALGORITHM_IDENTIFIER SubjectAlgorithm;
    public uint cCTLEntry;
    public CTL_ENTRY rgCTLEntry;
    public uint cExtension;
    public CERT_EXTENSION rgExtension;
  }


  public struct CTL_USAGE
  {
    /// <summary>
    /// cUsageIdentifier counts the string pointers in the array at rgpszUsageIdentifier.
    /// </summary>
    public uint cUsageIdentifier;
    public System.IntPtr rgpszUsageIdentifier;
  }


  /// <summary>
  /// Each pointer is paired with a byte count: pbInnerString with cbInnerString, and pbOuterString
  /// with cbOuterString.
  /// </summary>
  public struct HMAC_INFO
  {
    public uint HashAlgid;
    public System.IntPtr pbInnerString;
    public uint cbInnerString;
    public System.IntPtr pbOuterString;
    public uint cbOuterString;
  }


  public struct NCryptAlgorithmName
  {
    public System.IntPtr pszName;
    public uint dwClass;
    public uint dwAlgOperations;
    public uint dwFlags;
  }


  /// <summary>
  /// cbBuffer is the byte length of the memory at pvBuffer, and BufferType tells the callee how to
  /// read that memory.
  /// </summary>
  public struct NCryptBuffer
  {
    public uint cbBuffer;
    public uint BufferType;
    public System.IntPtr pvBuffer;
  }


  /// <summary>
  /// cBuffers counts the NCryptBuffer entries stored one after another at pBuffers.
  /// </summary>
  public struct NCryptBufferDesc
  {
    public uint ulVersion;
    public uint cBuffers;
    public System.IntPtr pBuffers;
  }


  public struct NCryptKeyName
  {
    public System.IntPtr pszName;
    public System.IntPtr pszAlgid;
    public uint dwLegacyKeySpec;
    public uint dwFlags;
  }


  public struct NCryptProviderName
  {
    public System.IntPtr pszName;
    public System.IntPtr pszComment;
  }


  /// <summary>
  /// When an instance of this delegate or the next one goes to native code, keep a managed
  /// reference to it until the enumeration ends. Otherwise the garbage collector may reclaim the
  /// delegate while native code still calls it. A zero return stops the enumeration.
  /// </summary>
  public delegate uint PFN_CERT_ENUM_PHYSICAL_STORE(System.IntPtr pvSystemStore, uint dwFlags, System.IntPtr pwszStoreName,
    System.IntPtr pStoreInfo, System.IntPtr pvReserved, System.IntPtr pvArg);


  public delegate uint PFN_CERT_ENUM_SYSTEM_STORE(System.IntPtr pvSystemStore, uint dwFlags, System.IntPtr pStoreInfo,
    System.IntPtr pvReserved, System.IntPtr pvArg);


  internal delegate System.IntPtr TSBCryptUIDlgSelectCertificate(System.IntPtr pcsc);


  internal delegate System.IntPtr TSBCryptUIDlgSelectCertificateFromStore(System.IntPtr hCertStore, System.IntPtr hWnd,
    System.IntPtr pwszTitle, System.IntPtr pwszDisplayString, uint dwDontUseColumn, uint dwFlags, System.IntPtr pvReserved);


  internal delegate uint TSBCryptUIDlgViewCertificate(System.IntPtr pCertViewInfo, ref uint pfPropertiesChanged);


  internal delegate uint TSBCryptUIWizImport(uint dwFlags, System.IntPtr hwndParent, System.IntPtr pwszWizardTitle,
    System.IntPtr pImportSrc, System.IntPtr hDestCertStore);


  /// <summary>
  /// phKey is ref, so the callee writes the new key handle into it; the LPWStr arguments are
  /// marshaled as null-terminated UTF-16 copies.
  /// </summary>
  internal delegate uint TSBNCryptCreatePersistedKey(System.IntPtr hProvider, ref System.IntPtr phKey,
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszAlgId,
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszKeyName,
    uint dwLegacyKeySpec, uint dwFlags);


  /// <summary>
  /// pcbResult is ref, so the callee reports the bytes written to pbOutput. With a null pbOutput it
  /// reports the bytes it would need instead, so callers often make the call twice.
  /// </summary>
  internal delegate uint TSBNCryptDecrypt(System.IntPtr hKey, System.IntPtr pbInput, uint cbInput,
    System.IntPtr pPaddingInfo, System.IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);


  internal delegate uint TSBNCryptDeleteKey(System.IntPtr hKey, uint dwFlags);


  internal delegate uint TSBNCryptDeriveKey(System.IntPtr hSharedSecret, 
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pwszKDF,
    System.IntPtr pParameterList, System.IntPtr pbDerivedKey, uint cbDerivedKey, ref uint pcbResult, uint dwFlags);


  internal delegate uint TSBNCryptEncrypt(System.IntPtr hKey, System.IntPtr pbInput, uint cbInput,
    System.IntPtr pPaddingInfo, System.IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);


  internal delegate uint TSBNCryptEnumAlgorithms(System.IntPtr hProvider, uint dwAlgOperations,
    ref uint pdwAlgCount, System.IntPtr ppAlgList, uint dwFlags);


  internal delegate uint TSBNCryptEnumKeys(System.IntPtr hProvider, 
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszScope,
    System.IntPtr ppKeyName, System.IntPtr ppEnumState, uint dwFlags);


  internal delegate uint TSBNCryptEnumStorageProviders(ref uint pdwProviderCount, System.IntPtr ppProviderList, uint dwFlags);


  /// <summary>
  /// Uses the same size-reporting pattern as decrypt: the callee reports the needed or written
  /// length through pcbResult.
  /// </summary>
  internal delegate uint TSBNCryptExportKey(System.IntPtr hKey, System.IntPtr hExportKey,
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszBlobType,
    System.IntPtr pParameterList, System.IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);


  internal delegate uint TSBNCryptFinalizeKey(System.IntPtr hKey, uint dwFlags);


  /// <summary>
  /// Frees memory returned by other NCrypt calls, such as the lists produced by the enumeration
  /// functions.
  /// </summary>
  internal delegate uint TSBNCryptFreeBuffer(System.IntPtr pvInput);


  internal delegate uint TSBNCryptFreeObject(System.IntPtr hObject);


  internal delegate uint TSBNCryptGetProperty(System.IntPtr hObject, 
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszProperty,
    System.IntPtr pbOutput, uint cbOutput, ref uint pcbResult, uint dwFlags);


  internal delegate uint TSBNCryptImportKey(System.IntPtr hProvider, System.IntPtr hImportKey,
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszBlobType,
    System.IntPtr pParameterList, ref System.IntPtr phKey, System.IntPtr pbData, uint cbData, uint dwFlags);


  internal delegate uint TSBNCryptIsAlgSupported(System.IntPtr hProvider, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszAlgId, uint dwFlags);


  internal delegate uint TSBNCryptIsKeyHandle(System.IntPtr hKey);


  internal delegate uint TSBNCryptKeyDerivation(System.IntPtr hProvider, System.IntPtr hKey, 
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pswzDerivedKeyAlg,
    uint cbDerivedKeyLength, System.IntPtr pParameterList, ref System.IntPtr phDerivedKey, uint dwFlags);


  internal delegate uint TSBNCryptNotifyChangeKey(System.IntPtr hProvider, System.IntPtr phEvent, uint dwFlags);


  internal delegate uint TSBNCryptOpenKey(System.IntPtr hProvider, ref System.IntPtr phKey, 
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszKeyName,
    uint dwLegacyKeySpec, uint dwFlags);


  /// <summary>
  /// Unlike TSBNCryptOpenKey, this takes the key name as a raw pointer, so the caller allocates and
  /// frees the UTF-16 string itself.
  /// </summary>
  internal delegate uint TSBNCryptOpenKey2(System.IntPtr hProvider, ref System.IntPtr phKey, 
    System.IntPtr pszKeyName, uint dwLegacyKeySpec, uint dwFlags);


  internal delegate uint TSBNCryptOpenStorageProvider(ref System.IntPtr phProvider, 
     [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszProviderName,
     uint dwFlags);


  /// <summary>
  /// This variant takes the provider name as a raw pointer, and the caller owns that memory.
  /// </summary>
  internal delegate uint TSBNCryptOpenStorageProvider2(ref System.IntPtr phProvider, System.IntPtr pszProviderName, uint dwFlags);


  internal delegate uint TSBNCryptSecretAgreement(System.IntPtr hPrivKey, System.IntPtr hPubKey,
    ref System.IntPtr phSecret, uint dwFlags);


  internal delegate uint TSBNCryptSetProperty(System.IntPtr hObject, 
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszProperty,
    System.IntPtr pbInput, uint cbInput, uint dwFlags);


  /// <summary>
  /// Unlike the other NCrypt result sizes, pcbResult here is an IntPtr. The caller must pass the
  /// address of a 4-byte buffer and read the count from that buffer after the call.
  /// </summary>
  internal delegate uint TSBNCryptSignHash(System.IntPtr hKey, System.IntPtr pPaddingInfo,
    System.IntPtr pbHashValue, uint cbHashValue, System.IntPtr pbSignature, uint cbSignature,
    System.IntPtr pcbResult, uint dwFlags);


  internal delegate uint TSBNCryptTranslateHandle(ref System.IntPtr phProvider, ref System.IntPtr phKey, System.IntPtr hLegacyProv,
    System.IntPtr hLegacyKey, uint dwLegacyKeySpec, uint dwFlags);


  internal delegate uint TSBNCryptVerifySignature(System.IntPtr hKey, System.IntPtr pPaddingInfo, System.IntPtr pbHashValue,
    uint cbHashValue, System.IntPtr pbSignature, uint cbSignature, uint dwFlags);


  public struct _CERT_SYSTEM_STORE_INFO
  {
    public uint cbSize;
  }


  /// <summary>
  /// The two halves form one 64-bit count of 100-nanosecond ticks, computed as
  /// ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime. For example, high 1 and low 0 give
  /// 4294967296, the combined form that DateTime.FromFileTimeUtc takes.
  /// </summary>
  public struct _FILETIME
  {
    public uint dwLowDateTime;
    public uint dwHighDateTime;
  }


  /// <summary>
  /// The fields follow the GUID split into a 32-bit part, two 16-bit parts and the remaining bytes
  /// in Data4.
  /// </summary>
  public struct _GUID
  {
    public uint Data1;
    public ushort Data2;
    public ushort Data3;
    public byte[] Data4;
  }
}
