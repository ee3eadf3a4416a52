namespace SBWinCrypt
{
  /// <summary>
  /// Native counted byte buffer of the Windows crypto API (cbData bytes at pbData), used by the structures of SBWinCrypt.cs.
  /// </summary>
  public struct CRYPTOAPI_BLOB
  {
    public uint cbData;
    public System.IntPtr pbData;
  }


  /// <summary>
  /// Native attribute: object identifier and cValue blobs at rgValue.
  /// </summary>
  public struct _CRYPT_ATTRIBUTE
  {
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] public string pszObjId;
    public uint cValue;
    public System.IntPtr rgValue;
  }


  /// <summary>
  /// Native OID function entry: object identifier and the function's address.
  /// </summary>
  public struct _CRYPT_OID_FUNC_ENTRY
  {
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] public string pszOID;
    public System.IntPtr pvFuncAddr;
  }


  /// <summary>
  /// Native certificate viewer parameters (CryptUIDlgViewCertificate), filled field by field by TElX509Certificate's viewer.
  /// </summary>
  public struct CRYPTUI_VIEWCERTIFICATE_STRUCT
  {
    public uint dwSize;
    public System.IntPtr hwndParent;
    public uint dwFlags;
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] public string szTitle;
    public System.IntPtr pCertContext;
    public System.IntPtr rgszPurposes;
    public uint cPurposes;
    public System.IntPtr Union;
    public int fpCryptProviderDataTrustedUsage;
    public uint idxSigner;
    public uint idxCert;
    public int fCounterSigner;
    public uint idxCounterSigner;
    public uint cStores;
    public System.IntPtr rghStores;
    public uint cPropSheetPages;
    public System.IntPtr rgPropSheetPages;
    public uint nStartPage;
  }
}
