/*
 * Gathers the X.509 module's supporting pieces. On TElX509Certificate it has an iterated key
 * derivation, 3DES-CBC decryption, an RC4 transform and random blocks, plus a MetaClass that
 * forwards format detection to static routines. It also holds the TName record, a certificate
 * chain, a storage base class, module constants with PVK and serial-number helpers, and the module
 * exception. A chain grows one certificate at a time: Add accepts a certificate only if its
 * subject matches the issuer of the current last entry, then stores a clone that the chain owns
 * and frees in Destroy. Validate walks the entries pairwise, checking each against the next as its
 * CA and treating a self-signed last entry as the root. Results come back as a
 * TSBCertificateValidity plus a Reason bitmask built from the vr* flags, and the static
 * NegativeSerialWorkaround switch is shared by both serial-number helpers.
 */
using System;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBRC4;
using SBSymmetricCrypto;
using SBCryptoProv;
using static SBUtils.__Global;

namespace SBX509
{
  /// <summary>Encapsulates an X.509 certificate.</summary>
  public partial class TElX509Certificate : TSBControlBase 
  {
    /// <summary>
    /// Fills Key with Size bytes built from 20-byte blocks. Block i starts as Salt followed by the
    /// 4-byte index i (counting from 1) and is passed through fxu with Pass Iterations times, each
    /// output fed back in as the next input. Every output is XORed into an accumulator, which
    /// becomes that block of the key.
    /// </summary>
    private void DeriveKeyPBKDF2(string Pass, byte[] Salt, int Iterations, int Size, ref byte[] Key)
    {
      int HashSize, BlockCount, BlockIndex, SaltLen, Iteration, I;
      byte[] Block = null;
      byte[] Accum = null;
      // The block size is fixed at 20, and BlockCount and the key offsets below all step by it.
      HashSize = 20;
      // Ceiling division: Size 20 gives 1 block and Size 21 gives 2. Size 0 gives (-1)/20 = 0 plus
      // 1, so one block is still computed before the key is cut to zero length.
      BlockCount = (Size - 1) / HashSize + 1;
      SetLength(ref Key, BlockCount * HashSize);
      for (BlockIndex = 1; BlockIndex <= BlockCount; BlockIndex++)
      {
        // The accumulator is resized and cleared for every block, so one block's rounds never leak
        // into the next.
        SetLength(ref Accum, HashSize);
        FillChar(Accum, HashSize, (byte)0, 0);
        // A null salt counts as empty, leaving Block as just the 4 index bytes.
        SaltLen = (Salt != null) ? Salt.Length : 0;
        SetLength(ref Block, SaltLen + 4);
        SBMove(Salt, 0, Block, 0, SaltLen);
        // Writing the block index after the salt gives each block a different starting input.
        GetBytes32((uint)BlockIndex, ref Block, SaltLen);
        // The first round uses salt plus index; later rounds chain on the previous output. With
        // Iterations of zero or less no round runs, and the block keeps its cleared value.
        for (Iteration = 0; Iteration <= Iterations - 1; Iteration++)
        {
          Block = fxu(Pass, Block);
          // A null output adds nothing to the accumulator for that round.
          if (Block != null)
          {
            for (I = 0; I < Block.Length; I++)
              Accum[I] = (byte)(Accum[I] ^ Block[I]);
          }
        }
        // Block n lands at offset (n-1)*20; for example, block 2 fills bytes 20 to 39.
        SBMove(Accum, 0, Key, (BlockIndex - 1) * HashSize, HashSize);
      }
      // Trims the whole-block buffer to the requested Size; Size 32 from two blocks drops the last
      // 8 of 40 bytes.
      SetLength(ref Key, Size);
    }
    
    /// <summary>
    /// Decrypts InSize bytes of InBuf from InIndex with 3DES-CBC under Key and IV, writing to
    /// OutBuf at OutIndex, and returns the byte count the cipher reports. With UsePadding the
    /// PKCS#5 padding is removed, so the result can be shorter than InSize.
    /// </summary>
    private static int Decrypt3DES(byte[] Key, byte[] IV, byte[] InBuf, int InIndex, int InSize, ref byte[] OutBuf, int OutIndex, bool UsePadding)
    {
      TElSymmetricKeyMaterial SymKey = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
      TEl3DESSymmetricCrypto Crypto = new TEl3DESSymmetricCrypto(SBConstants.__Global.SB_OID_DES_EDE3_CBC, TSBSymmetricCryptoMode.cmDefault, (TElCustomCryptoProvider)null);
      try
      {
        SymKey.Key = Key;
        SymKey.IV = IV;
        Crypto.KeyMaterial = SymKey;
        if (UsePadding)
          Crypto.Padding = TSBSymmetricCipherPadding.cpPKCS5;
        else
          Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
        // OutSize goes in as the space offered (InSize) and comes back as the count actually
        // written.
        int OutSize = InSize;
        Crypto.Decrypt(InBuf, InIndex, InSize, ref OutBuf, OutIndex, ref OutSize);
        return OutSize;
      }
      finally
      {
        // Both objects are freed even when Decrypt throws; FreeAndNil takes a ref object, so each
        // is copied into Obj first.
        object Obj = Crypto;
        FreeAndNil(ref Obj);
        Obj = SymKey;
        FreeAndNil(ref Obj);
      }
    }
    
    /// <summary>
    /// Returns a new 16-byte buffer filled by SBRndGenerate.
    /// </summary>
    private static byte[] GenerateRandomBlock()
    {
      byte[] Result = null;
      SetLength(ref Result, 16);
      SBRandom.__Global.SBRndGenerate(ref Result, (Result != null) ? Result.Length : 0);
      return Result;
    }
    
    /// <summary>
    /// Runs RC4 over the whole Buffer in place with a fresh context built from Key, so every call
    /// starts the keystream from its beginning. Because RC4 XORs data with the keystream, the same
    /// call both encrypts and decrypts.
    /// </summary>
    private static void RC4Transform(byte[] Key, ref byte[] Buffer)
    {
      TRC4Context Context = default(TRC4Context);
      byte[] Output = null;
      SBRC4.__Global.Initialize(ref Context, Key);
      int Len = (Buffer != null) ? Buffer.Length : 0;
      SBRC4.__Global.Encrypt(ref Context, Buffer, ref Output, (uint)Len);
      // Encrypt writes to a separate Output array; its first Len bytes are copied back over
      // Buffer.
      SBMove(Output, 0, Buffer, 0, Len);
    }
    
    /// <summary>
    /// Class-level companion of TElX509Certificate: the single Instance builds certificates and
    /// forwards each detection call, passing itself, to static routines of TElX509Certificate.
    /// </summary>
    public class MetaClass
    {
      public static readonly MetaClass Instance = new MetaClass();
      
      /// <summary>
      /// Protected, so only subclasses can create further instances; other code uses Instance.
      /// </summary>
      protected MetaClass()
      {
      }
      
      /// <summary>
      /// Derived metaclasses override this to report the type they stand for.
      /// </summary>
      public virtual Type ActualType()
      {
        return typeof(TElX509Certificate);
      }
      
      /// <summary> Tries to determine the old certificate file format.</summary>
      /// <param name="Buffer">Buffer containing the certificate.</param>
      /// <param name="Index">The beginning of the certificate data within the buffer.</param>
      /// <param name="Size">The size of the certificate data within the buffer.</param>
      protected internal virtual int DetectCertFileFormatOld(byte[] Buffer, int Index, int Size)
      {
        return TElX509Certificate.fxm(this, Buffer, Index, Size);
      }
      
      /// <summary> Creates a new instance of the class, with the specified owner component.</summary>
      /// <param name="Owner">The owner component.</param>
      public object @new(TSBComponentBase Owner)
      {
        return new TElX509Certificate(Owner);
      }
      
      /// <summary> Creates a new instance of the class.</summary>
      public object @new()
      {
        return new TElX509Certificate();
      }
      
      /// <summary> Determines the format of an input blob (file) that may be a certificate.</summary>
      /// <param name="FileName">File containing the certificate.</param>
      public virtual int DetectCertFileFormat(string FileName)
      {
        return TElX509Certificate.fxn(this, FileName);
      }
      
      /// <summary> Detects the underlying certificate format.</summary>
      /// <param name="Stream">The stream containing the certificate.</param>
      public virtual int DetectCertFileFormat(System.IO.Stream Stream)
      {
        return TElX509Certificate.fxn(this, Stream);
      }
      
      /// <summary> Determines the format of an input blob (file) that may be a certificate.</summary>
      /// <param name="Buffer">Buffer containing the certificate.</param>
      /// <param name="Index">The beginning of the certificate within the buffer.</param>
      /// <param name="Size">The size of the certificate within the buffer.</param>
      public virtual int DetectCertFileFormat(byte[] Buffer, int Index, int Size)
      {
        return TElX509Certificate.fxn(this, Buffer, Index, Size);
      }
      
      /// <summary> Determines the format of an input blob (file) that contains a private key.</summary>
      /// <param name="Stream">The stream containing the private key.</param>
      /// <param name="Password">The password, if required.</param>
      public virtual int DetectKeyFileFormat(System.IO.Stream Stream, string Password)
      {
        return TElX509Certificate.fxo(this, Stream, Password);
      }
      
      /// <summary> Determines the format of an input blob (file) that contains a private key.</summary>
      /// <param name="FileName">File containing the private key.</param>
      /// <param name="Password">The password, if required.</param>
      public virtual int DetectKeyFileFormat(string FileName, string Password)
      {
        return TElX509Certificate.fxo(this, FileName, Password);
      }
      
      /// <summary> Determines the format of an input blob (file) that contains a private key.</summary>
      /// <param name="Buffer">Buffer containing the private key.</param>
      /// <param name="Index">The beginning of the private key within the buffer.</param>
      /// <param name="Size">The size of the private key within the buffer.</param>
      /// <param name="Password">The password, if required.</param>
      public virtual int DetectKeyFileFormat(byte[] Buffer, int Index, int Size, string Password)
      {
        return TElX509Certificate.fxo(this, Buffer, Index, Size, Password);
      }
    }
  } //TElX509Certificate
  
  /// <summary>Represents a certificate name.</summary>
  public struct TName 
  {
    /// <summary>
    /// Seven plain string components of a name; the struct does no parsing or checking of them.
    /// </summary>
    public string Country;
    public string StateOrProvince;
    public string Locality;
    public string Organization;
    public string OrganizationUnit;
    public string CommonName;
    public string EMailAddress;

    /// <summary>
    /// Calls ReleaseString on each of the seven fields.
    /// </summary>
    public void Release()
    {
      ReleaseString(ref Country);
      ReleaseString(ref StateOrProvince);
      ReleaseString(ref Locality);
      ReleaseString(ref Organization);
      ReleaseString(ref OrganizationUnit);
      ReleaseString(ref CommonName);
      ReleaseString(ref EMailAddress);
    }
  } //TName

  /// <summary>
  /// Ordered list of certificates in which each entry after the first is meant to be the issuer of
  /// the entry before it; Force and storage additions skip that check. The chain owns the clones it
  /// stores and frees them in Destroy.
  /// </summary>
  [PopulateAsyncMethods(true)]
  public class TElX509CertificateChain : TSBControlBase 
  {
    /// <summary>
    /// Holds the clones owned by this chain; index 0 is the first certificate added and the last
    /// index is the candidate root.
    /// </summary>
    protected SBLists.ArrayList FCertificates;
    
    protected int GetCount()
    {
      int Result = FCertificates.Count;
      return Result;
    }
    
    /// <summary>
    /// Stores a clone rather than the caller's object and links it back to this chain through
    /// FChain. No issuer check happens here; Add and TElBaseCertStorage.AddToChain both end in this
    /// method.
    /// </summary>
    protected internal void DoAdd(TElX509Certificate Certificate)
    {
      TElX509Certificate CertClone = new TElX509Certificate(null);
      Certificate.Clone(CertClone, true);
      CertClone.FChain = this;
      FCertificates.Add(CertClone);
    }
    
    /// <summary>
    /// False for an empty chain; otherwise true only if the last entry is self-signed.
    /// </summary>
    protected internal bool GetComplete()
    {
      TElX509CertificateChain _this = this;
      bool Result = (_this.Count > 0) && _this[_this.Count - 1].SelfSigned;
      return Result;
    }
    
    /// <summary>
    /// Returns the stored clone itself, so changes made through it affect the chain's copy.
    /// </summary>
    public TElX509Certificate GetCertificate(int Index)
    {
      TElX509Certificate Result = FCertificates[Index] as TElX509Certificate;
      return Result;
    }
    
    public TElX509CertificateChain(SBBaseClasses.TSBComponentBase Owner) : /* parent constructor */ base()
    {
      FCertificates = new SBLists.ArrayList();
    }

    public TElX509CertificateChain() : this(null) { /* Default constructor */ }

    /// <summary>
    /// Frees the stored clones from last to first, removing each from the list once freed, then
    /// frees the list before base cleanup. Certificates obtained earlier through the indexer are
    /// freed objects afterwards.
    /// </summary>
    public override void Destroy()
    {
      TElX509Certificate Cert;
      object Obj;
      while (FCertificates.Count > 0)
      {
        Cert = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
        Obj = Cert;
        FreeAndNil(ref Obj);
        FCertificates.RemoveAt(FCertificates.Count - 1);
      }
      
      Obj = FCertificates;
      FreeAndNil(ref Obj);
      FCertificates = null;
      base.Destroy();
    }
    
    /// <summary>Adds a certificate to the chain.</summary>
    /// <param name="Certificate">The certificate to add.</param>
    /// <returns><b>True</b> if successful, false otherwise.</returns>
    /// <remarks>
    ///   <para>If the chain is not empty, the certificate is added only if its subject matches 
    /// the issuer of the last certificate in the chain. A copy of the certificate is stored.</para>
    /// </remarks>
    public bool Add(TElX509Certificate Certificate)
    {
      TElX509CertificateChain _this = this;
      TElX509Certificate LastCert;
      bool Result = false;
      // A null certificate is rejected before any comparison.
      if (Certificate == null)
        return Result;
      
      // An empty chain accepts any non-null certificate. Otherwise the last entry's IssuerRDN must
      // match the new SubjectRDN; on a mismatch nothing is stored and false is returned.
      if (FCertificates.Count > 0)
      {
        LastCert = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
        Result = SBRDN.__Global.CompareRDN(LastCert.IssuerRDN, Certificate.SubjectRDN);
        if (!Result)
          return Result;
      }
      
      _this.DoAdd(Certificate);
      Result = true;
      return Result;
    }
    
    /// <summary>
    /// With Force false this behaves like Add(Certificate). With Force true, both the null check
    /// and the issuer/subject check are skipped and the certificate goes straight to DoAdd.
    /// </summary>
    public bool Add(TElX509Certificate Certificate, bool Force)
    {
      TElX509CertificateChain _this = this;
      TElX509Certificate LastCert;
      bool Result = false;
      // The else binds to the inner if, so the RDN check runs only when Force is false and
      // Certificate is non-null.
      if (!Force)
        if (Certificate == null)
          return Result;
        else if (FCertificates.Count > 0)
        {
          LastCert = FCertificates[FCertificates.Count - 1] as TElX509Certificate;
          Result = SBRDN.__Global.CompareRDN(LastCert.IssuerRDN, Certificate.SubjectRDN);
          if (!Result)
            return Result;
        }
      
      _this.DoAdd(Certificate);
      Result = true;
      return Result;
    }
    
    /// <summary>Validates a certificate chain.</summary>
    /// <param name="Reason">The reason why validation has failed.</param>
    /// <param name="ValidityMoment">Moment of time to check validity.</param>
    /// <returns>The validity of the chain.</returns>
    /// <remarks>
    ///   <para>This method verifies that the certificates form a valid chain of signatures and 
    /// that the date of the first certificate is in effect.</para>
    /// </remarks>
    public TSBCertificateValidity Validate(ref int Reason, DateTime ValidityMoment)
    {
      TElX509CertificateChain _this = this;
      // Passes CheckCACertDates as false, so only the first certificate's dates are checked.
      TSBCertificateValidity Result = _this.Validate(ref Reason, false, ValidityMoment);
      return Result;
    }
    
    /// <summary>
    /// Checks dates, links each entry to the next with ValidateWithCA, and checks a self-signed
    /// last entry as the root; Reason collects vr* bits. Example: expired leaf with a valid
    /// self-signed CA. At I=0, Reason becomes 32|8 = 40 and Result cvInvalid; the link check then
    /// clears 16 and 32, leaving 8. At I=1, Result stays cvInvalid, so the call returns cvInvalid
    /// with Reason vrExpired.
    /// </summary>
    public TSBCertificateValidity Validate(ref int Reason, bool CheckCACertDates, DateTime ValidityMoment)
    {
      int I;
      TElX509Certificate Cert, CACert;
      double VM;
      TSBCertificateValidity Result = TSBCertificateValidity.cvOk;
      // Starts by assuming an unknown root; the bit is cleared by a signature check against a CA
      // or by a self-signed last entry. An empty chain skips the loop and returns cvOk with only
      // this bit set.
      Reason = __Global.vrUnknownCA;
      VM = DateTimeToOADate(ValidityMoment);
      // A moment that converts to 0.0 is replaced by the current UTC time.
      if (VM == 0.0)
        VM = DateTimeToOADate(DateTime.Now.ToUniversalTime());
      
      for (I = 0; I <= FCertificates.Count - 1; I++)
      {
        Cert = FCertificates[I] as TElX509Certificate;
        // Entry 0 always has its dates checked; CA entries are checked only when CheckCACertDates
        // is set.
        if (CheckCACertDates || (I == 0))
        {
          if (DateTimeToOADate(Cert.ValidFrom) > VM)
          {
            // Either early, ...
            Reason = (Reason | __Global.vrNotYetValid);
            // A date failure does not stop the loop, so signatures are still checked and more
            // Reason bits can be added.
            Result = TSBCertificateValidity.cvInvalid;
          }
            
          if (DateTimeToOADate(Cert.ValidTo) < VM)
          {
            // Or late.
            Reason = (Reason | __Global.vrExpired);
            Result = TSBCertificateValidity.cvInvalid;
          }
        }
        
        if (Result == TSBCertificateValidity.cvStorageError)
        {
          Reason = (Reason & (~__Global.vrUnknownCA));
          return Result;
        }
        else if (I < FCertificates.Count - 1)
        {
          // The next entry serves as this entry's issuer, matching the order Add enforces.
          CACert = FCertificates[I + 1] as TElX509Certificate;
          if (Cert.ValidateWithCA(CACert))
          {
            Reason = (Reason & (~__Global.vrInvalidSignature));
            Reason = (Reason & (~__Global.vrUnknownCA));
            // A passing signature check does not undo an earlier date failure.
            if (Result != TSBCertificateValidity.cvInvalid)
              Result = TSBCertificateValidity.cvOk;
          }
          else
          {
            // Chain is invalid, ...
            Reason = (Reason | __Global.vrInvalidSignature);
            // A broken link ends validation at once; later entries are not examined.
            Reason = (Reason & (~__Global.vrUnknownCA));
            Result = TSBCertificateValidity.cvInvalid;
            return Result;
          }
        }
        else if (Cert.SelfSigned)
        {
          // Self-signed status is reported only when no earlier check marked the result invalid.
          if ((Result != TSBCertificateValidity.cvStorageError) && (Result != TSBCertificateValidity.cvInvalid))
          {
            // ...self-signed certificate...
            Result = TSBCertificateValidity.cvSelfSigned;
          }
            
          // A self-signed last entry counts as a known root, so the unknown-CA bit is cleared
          // here.
          Reason = (Reason & (~__Global.vrUnknownCA));
          // A failing self-check of the root makes the result invalid even when every link passed.
          if (!Cert.Validate())
          {
            // ... still, the signature maybe bad.
            Result = TSBCertificateValidity.cvInvalid;
            Reason = (Reason | __Global.vrInvalidSignature);
          }
        }
      }
      
      // If the last entry is not self-signed, Result stays as it was (cvOk if nothing failed)
      // while vrUnknownCA remains set, so Reason has to be read along with Result.
      return Result;
    }
    
    /// <summary>The certificates list.</summary>
    [System.Runtime.CompilerServices.IndexerName("Certificates")]
    public TElX509Certificate this[int Index]
    {
      // IndexerName exposes this read-only indexer as Certificates to languages that use named
      // indexed properties.
      get
      {
        TElX509CertificateChain _this = this;
        return _this.GetCertificate(Index);
      }
    }

    /// <summary>Indicates whether the last certificate of the chain is self-signed.</summary>
    public bool Complete
    {
      get
      {
        TElX509CertificateChain _this = this;
        return _this.GetComplete();
      }
    }

    /// <summary>Returns a count of certificates within the chain.</summary>
    public int Count
    {
      get
      {
        TElX509CertificateChain _this = this;
        return _this.GetCount();
      }
    }
  } //TElX509CertificateChain
  
  /// <summary>Base class for certificate storage objects.</summary>
  public class TElBaseCertStorage : TSBControlBase 
  {    
    /// <summary>
    /// Lets storage subclasses put a certificate into a chain through DoAdd, without the
    /// issuer/subject check that Add applies.
    /// </summary>
    protected internal void AddToChain(TElX509CertificateChain Chain, TElX509Certificate Certificate)
    {
      Chain.DoAdd(Certificate);
    }
    
    public TElBaseCertStorage()
    {
    }

    public TElBaseCertStorage(string rtk) : base(rtk)
    {
    }

  } //TElBaseCertStorage
  
  public partial class __Global
  {
    /// <summary>
    /// Short aliases of the TSBCertificateValidity values returned by Validate.
    /// </summary>
    public const TSBCertificateValidity cvOk = TSBCertificateValidity.cvOk;
    public const TSBCertificateValidity cvSelfSigned = TSBCertificateValidity.cvSelfSigned;
    public const TSBCertificateValidity cvInvalid = TSBCertificateValidity.cvInvalid;
    public const TSBCertificateValidity cvStorageError = TSBCertificateValidity.cvStorageError;
    public const TSBCertificateValidity cvChainUnvalidated = TSBCertificateValidity.cvChainUnvalidated;
    
    /// <summary>
    /// Certificate file format codes, with cfUnknown as 0.
    /// </summary>
    public const short cfUnknown = 0;
    public const short cfDER = 1;
    public const short cfPEM = 2;
    public const short cfPFX = 3;
    public const short cfSPC = 4;
    
    /// <summary>
    /// Key file format codes, numbered apart from cf*, though the first four share values with
    /// them.
    /// </summary>
    public const short kffUnknown = 0;
    public const short kffDER = 1;
    public const short kffPEM = 2;
    public const short kffPFX = 3;
    public const short kffPVK = 4;
    public const short kffNET = 5;
    public const short kffPKCS8 = 6;
    
    /// <summary>
    /// Base of the module's error codes; the SB_X509_ERROR_* codes below are this base plus 1 to
    /// 20, in order.
    /// </summary>
    public const int ERROR_FACILITY_X509 = 20480;
    public const int SB_X509_ERROR_INVALID_PVK_FILE = 20481;
    public const int SB_X509_ERROR_INVALID_PASSWORD = 20482;
    public const int SB_X509_ERROR_NO_PRIVATE_KEY = 20483;
    public const int SB_X509_ERROR_UNSUPPORTED_ALGORITHM = 20484;
    public const int SB_X509_ERROR_INVALID_PRIVATE_KEY = 20485;
    public const int SB_X509_ERROR_INTERNAL_ERROR = 20486;
    public const int SB_X509_ERROR_BUFFER_TOO_SMALL = 20487;
    public const int SB_X509_ERROR_NO_CERTIFICATE = 20488;
    public const int SB_X509_ERROR_UNRECOGNIZED_FORMAT = 20489;
    public const int SB_X509_ERROR_EMPTY_ISSUER = 20490;
    public const int SB_X509_ERROR_EMPTY_SUBJECT = 20491;
    public const int SB_X509_ERROR_BLOB_SIZE_TOO_SMALL = 20492;
    public const int SB_X509_ERROR_INVALID_TBS_CERTIFICATE = 20493;
    public const int SB_X509_ERROR_CERTIFICATE_TOO_LONG = 20494;
    public const int SB_X509_ERROR_INVALID_KEY_MATERIAL = 20495;
    public const int SB_X509_ERROR_INVALID_PUBKEY_PARAMS = 20496;
    public const int SB_X509_ERROR_CANT_SET_FRIENDLY_NAME = 20497;
    public const int SB_X509_ERROR_UNSUPPORTED_KEY_TYPE = 20498;
    public const int SB_X509_ERROR_FAILED_TO_CLONE_CONTEXT = 20499;
    public const int SB_X509_ERROR_PRIVATE_KEY_NONEXTRACTABLE = 20500;
    
    /// <summary>
    /// Powers of two, so these flags can be ORed into one set.
    /// </summary>
    public const int BT_WINDOWS = 1;
    public const int BT_PKCS11 = 2;
    public const int BT_WAB = 4;
    public const int BT_OUTLOOK = 8;
    public const int BT_FILE = 16;
    public const int BT_APPLE = 32;
    
    /// <summary>
    /// Bit flags combined in the Reason mask; Validate sets or clears vrNotYetValid, vrExpired,
    /// vrInvalidSignature and vrUnknownCA.
    /// </summary>
    public const int vrBadData = 1;
    public const int vrRevoked = 2;
    public const int vrNotYetValid = 4;
    public const int vrExpired = 8;
    public const int vrInvalidSignature = 16;
    public const int vrUnknownCA = 32;
    public const int vrCAUnauthorized = 64;
    public const int vrCRLNotVerified = 128;
    public const int vrOCSPNotVerified = 256;
    public const int vrIdentityMismatch = 512;
    public const int vrNoKeyUsage = 1024;
    public const int vrBlocked = 2048;
    public const int vrFailure = 4096;
    public const int vrChainLoop = 8192;
    public const int vrWeakAlgorithm = 16384;
    public const int vrUnused1 = 32768;
    public const int vrUnused2 = 65536;
    public const int vrUnused3 = 131072;
    public const int vrUnused4 = 262144;
    public const int vrUserEnforced = 524288;
    
    /// <summary>
    /// Message texts; RaiseX509Error uses seven of them, and the rest serve the module elsewhere.
    /// </summary>
    public const string sInvalidPVKFormat = "Invalid file format (possibly not a PVK?)";
    public const string sIncorrectPassphrase = "Incorrect password";
    public const string sNotEnoughBufferSpace = "Not enough buffer space";
    public const string SInvalidtbsCert = "Invalid certificate data";
    public const string SPrivateKeyNotFound = "Private key not found";
    public const string SPrivateKeyNotExtractable = "Private key not extractable";
    public const string SInvalidPointer = "Invalid pointer";
    public const string SInvalidRequestSignature = "Invalid request signature";
    public const string SUnknownAlgorithm = "Unknown algorithm";
    public const string SInternalError = "Internal Error. Please contact SecureBlackbox support for details.";
    public const string SNoCertificateFound = "No certificate found";
    public const string SInvalidCertificate = "No X.509 certificate data found";
    public const string SInvalidPrivateKey = "No private key found";
    public const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";
    public const string SCertAlgorithmMismatch = "Certificate algorithm mismatch";
    public const string SInvalidPublicKeyAlgorithm = "Invalid public key algorithm";
    public const string SInvalidSignatureAlgorithm = "Invalid signature algorithm";
    public const string SCertIsNotBeingGenerated = "Certificate is not being generated (use BeginGenerate() method)";
    public const string SCertificateTooLong = "Certificate is too long";
    public const string SPublicKeyTooLong = "Public key is too long";
    public const string SInvalidPKCS15ASN1Data = "Invalid PKCS#15 ASN.1 data";
    public const string SInvalidPassword = "Invalid password";
    public const string SInvalidParameter = "Invalid parameter";
    public const string SInvalidPublicKey = "Invalid public key";
    public const string SFailedToSetFriendlyName = "Failed to set certificate friendly name";
    /// <summary>
    /// {0} and {1} are string.Format placeholders filled when the message is built.
    /// </summary>
    public const string SInvalidPublicKeyPar = "Invalid or unsupported public key in certificate <{0}>";
    public const string SInvalidPublicKeyParInnEx = "Invalid or unsupported public key in certificate <{0}> (inner exception: {1})";
    public const string SAlgorithmUnsupportedByCryptoProvider = "Algorithm unsupported by the underlying cryptographic provider";
    
    internal const int SB_MAX_CERT_LENGTH = 32768;
    internal const int SB_CERT_BUFFER_SIZE = 4096;
    
    /// <summary>
    /// Writes the six 32-bit header fields little-endian in the order magic, reserved, keytype,
    /// encrypted, saltlen, keylen, at offsets 0, 4, 8, 12, 16 and 20, giving exactly 24 bytes.
    /// </summary>
    public static byte[] PVKHeaderToByteArray(TPVKHeader Header)
    {
      byte[] Result = null;
      SetLength(ref Result, 24);
      GetByteArrayFromDWordLE(Header.magic, Result, 0);
      GetByteArrayFromDWordLE(Header.reserved, Result, 4);
      GetByteArrayFromDWordLE(Header.keytype, Result, 8);
      GetByteArrayFromDWordLE(Header.encrypted, Result, 12);
      GetByteArrayFromDWordLE(Header.saltlen, Result, 16);
      GetByteArrayFromDWordLE(Header.keylen, Result, 20);
      return Result;
    }
    
    /// <summary>
    /// Tests a candidate RC4 key by decrypting the 4 bytes at InStartIndex and comparing them as an
    /// Int32 with a fixed constant. On a match, the decrypted bytes go to OutBuffer at
    /// OutStartIndex. Context is left 4 bytes into the keystream, so the caller can keep decrypting
    /// the following data with it.
    /// </summary>
    internal static bool PVK_CheckKey(byte[] Key, byte[] InBuffer, int InStartIndex, 
      ref byte[] OutBuffer, int OutStartIndex, ref TRC4Context Context)
    {
      byte[] Magic = null;
      SBRC4.__Global.Initialize(ref Context, Key);
      SetLength(ref Magic, 4);
      SBMove(InBuffer, InStartIndex, Magic, 0, 4);
      // Decrypts the copy in Magic in place, leaving InBuffer untouched.
      SBRC4.__Global.Decrypt(ref Context, Magic, ref Magic, 4);
      bool Result = BitConverter.ToInt32(Magic, 0) == 843141970;
      if (Result)
        SBMove(Magic, 0, OutBuffer, OutStartIndex, 4);
      return Result;
    }
    
    public static byte[] PVK_DeriveKey(byte[] Password, byte[] Salt, bool AWeakMethod)
    {
      // Hashes Salt followed by Password with SHA-1, giving a 20-byte digest.
      TMessageDigest160 Open = SBSHA.__Global.HashSHA1(SBConcatArrays(Salt, Password));
      byte[] Result = null;
      SetLength(ref Result, 16);
      // Weak mode keeps 5 digest bytes and zeroes the other 11, so the key is still 16 bytes but
      // only its first 5 depend on the inputs. Otherwise the first 16 of the 20 digest bytes are
      // used.
      if (AWeakMethod)
      {
        SBMove(DigestToByteArray160(Open), 0, Result, 0, 5);
        ZeroMemory(Result, 5, 11);
      }
      else
        SBMove(DigestToByteArray160(Open), 0, Result, 0, Result.Length);
        
      return Result;
    }
    
    /// <summary>Converts an error code to an exception.</summary>
    /// <param name="ErrorCode">The error code to convert.</param>
    public static void RaiseX509Error(int ErrorCode)
    {
      // Only these seven codes throw; any other value, including the remaining SB_X509_ERROR_*
      // codes, returns without raising anything.
      switch (ErrorCode)
      {
        case SB_X509_ERROR_INVALID_PVK_FILE:
          throw new EElX509Error(ErrorCode, sInvalidPVKFormat, ErrorCode);
        case SB_X509_ERROR_INVALID_PASSWORD:
          throw new EElX509Error(ErrorCode, sIncorrectPassphrase, ErrorCode);
        case SB_X509_ERROR_NO_PRIVATE_KEY:
          throw new EElX509Error(ErrorCode, SPrivateKeyNotFound, ErrorCode);
        case SB_X509_ERROR_UNSUPPORTED_ALGORITHM:
          throw new EElX509Error(ErrorCode, SUnknownAlgorithm, ErrorCode);
        case SB_X509_ERROR_INVALID_PRIVATE_KEY:
          throw new EElX509Error(ErrorCode, SInvalidPrivateKey, ErrorCode);
        case SB_X509_ERROR_INTERNAL_ERROR:
          throw new EElX509Error(ErrorCode, SInternalError, ErrorCode);
        case SB_X509_ERROR_BUFFER_TOO_SMALL:
          throw new EElX509Error(ErrorCode, sNotEnoughBufferSpace, ErrorCode);
      }
    }
    
    /// <summary>Checks whether the passed serial number matches the one in the certificate.</summary>
    /// <param name="Cert">The certificate.</param>
    /// <param name="Serial">The serial number to compare.</param>
    public static bool SerialNumberCorresponds(TElX509Certificate Cert, byte[] Serial)
    {
      bool Result = false;
      // With the workaround on, a certificate flagged NegativeSerial holds an extra leading zero
      // in SerialNumber, so a zero byte is prepended to Serial before comparing. For example,
      // Serial {0x80, 0x01} is matched against {0x00, 0x80, 0x01}.
      if (Cert.NegativeSerial && NegativeSerialWorkaround)
        Result = CompareContent(Cert.SerialNumber, SBConcatArrays(((byte)(0)), Serial));
      else
        Result = CompareContent(Cert.SerialNumber, Serial);
      return Result;
    }
    
    /// <summary>Returns the original serial number for the certificate loaded from ASN.1 tree.</summary>
    /// <param name="Cert">The certificate.</param>
    public static byte[] GetOriginalSerialNumber(TElX509Certificate Cert)
    {
      // Always returns a copy, never the certificate's own array; in the workaround case the first
      // byte is dropped, undoing the prefix used by SerialNumberCorresponds.
      byte[] Result = CloneArray(Cert.SerialNumber);
      if (Cert.NegativeSerial && NegativeSerialWorkaround)
        Result = CloneArray(Result, 1, ((Result != null) ? Result.Length : 0) - 1);
      return Result;
    }
    
    public static bool IsEDDSAPublicKeyAlgorithm(int Alg)
    {
      // True only for the five values 88 to 92.
      bool Result = (Alg == 92) || (Alg == 88) || (Alg == 89) || (Alg == 90) || (Alg == 91);
      return Result;
    }
    
    /// <summary>
    /// Process-wide switch read by SerialNumberCorresponds and GetOriginalSerialNumber; changing it
    /// affects every certificate handled afterwards.
    /// </summary>
    public static bool NegativeSerialWorkaround = true;
    
    public __Global()
    {
    }
    
    /// <summary>
    /// Opens a Windows system certificate store by name at the location chosen by Access and
    /// returns its handle, or zero if neither open attempt succeeds.
    /// </summary>
    internal static nint OpenSystemStoreByName(string Name, SBWinCertStorage.TSBStorageAccessType Access)
    {
      nint storeContext;
      uint querySource;
      switch (Access)
      {
        case SBWinCertStorage.TSBStorageAccessType.atCurrentUser:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_CURRENT_USER;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atCurrentUserGroupPolicy:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_CURRENT_USER_GROUP_POLICY;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atLocalMachine:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_LOCAL_MACHINE;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atLocalMachineEnterprise:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_LOCAL_MACHINE_ENTERPRISE;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atLocalMachineGroupPolicy:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_LOCAL_MACHINE_GROUP_POLICY;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atServices:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_SERVICES;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atUsers:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_USERS;
          break;
        case SBWinCertStorage.TSBStorageAccessType.atCurrentService:
          querySource = SBWinCrypt.__Global.CERT_SYSTEM_STORE_CURRENT_SERVICE;
          break;
        default:
          // An unlisted access type leaves the location flags at 0.
          querySource = 0;
          break;
      }
      // The name is copied to unmanaged UTF-16 memory for the native call and released in finally,
      // even if CertOpenStore throws.
      var pName = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(Name);
      try {
        storeContext = SBWinCrypt.__Global.CertOpenStore("System", 65537u, 0, querySource, pName);
      } finally {
        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(pName);
      }
      // The fallback, CertOpenSystemStore, opens the store by name alone; Access plays no part in
      // it.
      if (storeContext == System.IntPtr.Zero)
      {
        storeContext = SBWinCrypt.__Global.CertOpenSystemStore(0, Name);
      }
      return storeContext;
    }
    
    /// <summary>
    /// Compares two byte strings as integers that may differ by one leading zero byte. Equal
    /// lengths compare directly; if one is a byte longer, its first byte must be 0 and the rest
    /// must match the shorter. Lengths two or more apart give false. Example: {0x00, 0x85} against
    /// {0x85} takes the last branch, checks the zero, then compares from offset 1.
    /// </summary>
    internal static bool CompareInt32Mem(byte[] Buffer1, byte[] Buffer2)
    {
      bool Result = false;
      // A null buffer counts as length 0.
      int Len1 = (Buffer1 != null) ? Buffer1.Length : 0;
      int Len2 = (Buffer2 != null) ? Buffer2.Length : 0;
      if ((Len1 != Len2) && ((Len1 + 1) != Len2) && ((Len1 - 1) != Len2))
        return Result;
      if (Len1 == Len2)
        Result = CompareMem(Buffer1, 0, Buffer2, 0);
      else if ((Len1 + 1) == Len2)
        Result = (Buffer2[0] == 0) && CompareMem(Buffer1, 0, Buffer2, 1);
      else if ((Len1 - 1) == Len2)
        Result = (Buffer1[0] == 0) && CompareMem(Buffer1, 1, Buffer2, 0);
      return Result;
    }
  } //__Global
  
  /// <summary>The exception that is thrown when an error is raised in the SBX509 module.</summary>
  public class EElX509Error : SBBaseClasses.ESecureBlackboxError
  {
    /// <summary>
    /// Each constructor forwards its arguments unchanged to the matching ESecureBlackboxError
    /// constructor; the Param overloads pass a format string together with the values that fill it.
    /// </summary>
    public EElX509Error(string AMessage)
      : base(AMessage)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }
    
    public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessage, System.Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    
    public EElX509Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    
    public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    
    public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    
    public EElX509Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
  } //EElX509Error
  
  /// <summary>
  /// Adds nothing to __Global; it exposes the same static members under the name Unit.
  /// </summary>
  public class Unit : __Global
  {
    public Unit()
    {
    }
  } //Unit
} // namespace SBX509
