/*
 * Builds, signs, optionally encrypts and parses full PKI data messages around a TElPKIData body
 * with four sequences: certificate requests, control attributes, nested CMS contents and other
 * messages. The Add and Remove methods edit those sequences and give each new entry a BodyPartId
 * of its index plus one. FControlAttributes keeps decoded control attribute objects aligned, index
 * for index, with ControlSequence. SaveToBuffer serializes the body into a signed CMS message,
 * which is signed either by a dummy self-signed certificate over the main request's key or by each
 * SigningCertificates entry. It encrypts the message when EncryptionCertificates is non-empty and
 * can wrap it in Base64 armor lines. LoadFromBuffer reverses this: it tries decryption, lets
 * OnSignature veto each signature, then reloads the body and rebuilds the control attribute list.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBCMS;
using SBCryptoProv;
using SBCustomCertStorage;
using SBHashFunction;
using SBLists;
using SBMessages;
using SBPKCS7Utils;
using SBTypes;
using SBX509;
using SBX509Ex;
using static SBUtils.__Global;
using static SBConstants.__Global;
using static SBEncoding.__Global;
using static SBStrUtils.__Global;
using static SBStreams.__Global;

namespace SBCMC {

///<summary>
/// A class for working with incoming and outgoing full PKI requests/responses.
///</summary>
[PopulateAsyncMethods(true)]
public class TElFullPKIRequest : TSBDisposableBase
{
  /// <summary>
  /// The body that becomes the signed content; it is owned here and freed in Destroy.
  /// </summary>
  private TElPKIData FPKIData;
  /// <summary>
  /// Supplies one signature per certificate in SaveToBuffer when no main request is set, and is
  /// handed to the signed message on load; Destroy does not free it.
  /// </summary>
  private TElCustomCertStorage FSigningCertificates;
  /// <summary>
  /// When non-empty, SaveToBuffer encrypts the signed message to these certificates; LoadFromBuffer
  /// gives it to the decryptor. Destroy does not free it.
  /// </summary>
  private TElCustomCertStorage FEncryptionCertificates;
  /// <summary>
  /// A value of -1 means no main request. Otherwise it is an index into ReqSequence whose PKCS#10
  /// key material signs the output through a generated dummy certificate; it is only checked when
  /// SaveToBuffer runs.
  /// </summary>
  private Int32 FMainRequestIndex;
  private TSBFullPKISignatureEvent FOnSignature;
  private TSBFullPKIFormat FStoreFormat;
  /// <summary>
  /// Decoded control attributes owned by this object; entry i corresponds to
  /// FPKIData.ControlSequence[i], and RemoveControlAttribute relies on that when it removes both at
  /// one index.
  /// </summary>
  private ArrayList FControlAttributes;

  private Int32 GetRequestCount()
  {
    return FPKIData.ReqSequence.Count;
  }

  private Int32 GetControlAttributeCount()
  {
    return FControlAttributes.Count;
  }

  private Int32 GetCMSCount()
  {
    return FPKIData.CMSSequence.Count;
  }

  private Int32 GetOtherMessageCount()
  {
    return FPKIData.OtherMsgSequence.Count;
  }

  /// <summary>
  /// For an in-range entry whose RequestType is not trtPKCS10 this returns null rather than
  /// throwing, so callers must check; SaveToBuffer turns that null into an error.
  /// </summary>
  private SBPKCS10.TElCertificateRequest GetRequest(Int32 Index)
  {
    SBPKCS10.TElCertificateRequest Result;

    Result = null;
    if((Index < 0) || (Index >= FPKIData.ReqSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }

    if((FPKIData.ReqSequence[Index] as TElTaggedRequest).RequestType == TSBTaggedRequestType.trtPKCS10)
    {
      Result = (FPKIData.ReqSequence[Index] as TElTaggedRequest).TaggedCertificationRequest.CertificationRequest;
    }
    return Result;
  }

  private TElControlAttribute GetControlAttribute(Int32 Index)
  {
    if((Index < 0) || (Index >= FControlAttributes.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }

    return FControlAttributes[Index] as TElControlAttribute;
  }

  private TElContentInfo GetCMS(Int32 Index)
  {
    if((Index < 0) || (Index >= FPKIData.CMSSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }

    return (FPKIData.CMSSequence[Index] as TElTaggedContentInfo).ContentInfo;
  }

  private TElOtherMsg GetOtherMessage(Int32 Index)
  {
    if((Index < 0) || (Index >= FPKIData.OtherMsgSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }

    return FPKIData.OtherMsgSequence[Index] as TElOtherMsg;
  }

  /// <summary>
  /// Starts with no main request and binary output; both certificate storages stay null until
  /// assigned.
  /// </summary>
  public TElFullPKIRequest()
  {
    FPKIData = new TElPKIData();
    FMainRequestIndex = -1;
    FStoreFormat = TSBFullPKIFormat.fpfBinary;
    FControlAttributes = new ArrayList();
  }

  /// <summary>
  /// Frees each decoded control attribute, then their list and the body; the signing and encryption
  /// storages are left alone.
  /// </summary>
  public override void Destroy()
  {
    TElControlAttribute Attr;
    Int32 i;
    object Obj;
    
    for (i = 0; i <= FControlAttributes.Count - 1; i++)
    {
      Attr = FControlAttributes[i] as TElControlAttribute;
      Obj = Attr;
      FreeAndNil(ref Obj);
    }
    Obj = FControlAttributes;
    FreeAndNil(ref Obj);
    FControlAttributes = (ArrayList)Obj;
    Obj = FPKIData;
    FreeAndNil(ref Obj);
    FPKIData = (TElPKIData)Obj;
    base.Destroy();
  }


  /// <summary>
  /// A null request gives null. Otherwise the request becomes entry 0 and also the main request, so
  /// the saved message is signed with the request's own key.
  /// </summary>
  public static TElFullPKIRequest CreateSimpleRequest(SBPKCS10.TElCertificateRequest Request)
  {
    TElFullPKIRequest Result;
    
    if(Request == null)
    {
      Result = null;
      return Result;
    }
    
    Result = new TElFullPKIRequest();
    Result.MainRequestIndex = Result.AddRequest(Request);
    return Result;
  }
  
  public static TElFullPKIRequest CreateSimpleRequest(SBPKCS10.TElCertificateRequest Request, TElCustomCertStorage EncryptionCertificates)
  {
    TElFullPKIRequest Result;
    
    Result = CreateSimpleRequest(Request);
    if(Result != null)
    {
      Result.EncryptionCertificates = EncryptionCertificates;
    }
    return Result;
  }
  
  /// <summary>
  /// Size is in/out: on entry the room from StartIndex, on exit the bytes needed. If the result is
  /// larger, the method returns false, sets Size and leaves Buffer untouched, so callers first pass
  /// Size 0 to learn the length. Each call repeats the whole encoding, signing and encryption.
  /// </summary>
  public bool SaveToBuffer(ref byte[] Buffer, Int32 StartIndex, ref Int32 Size)
  {
    bool Result;
    byte[] Data;
    TElSignedCMSMessage Msg;
    TElMessageEncryptor Encryptor;
    TElX509CertificateEx SelfCert;
    TElMemoryCertStorage CertStorage;
    TName Name = default(TName);
    MemoryStream TmpMemStm;
    MemoryStream MemStm;
    SBPKCS10.TElCertificateRequest Request;
    byte[] PK;
    byte[] KeyID;
    TElHashFunction Hash;
    Int32 klen;
    Int32 s;
    Int32 i;
    String s1;
    object Obj;
    
    Data = EmptyArray();
    PK = null;
    KeyID = null;
    SetLength(ref Data, 0);
    s1 = null;
    s = 0;
    // Two-pass sizing: the call with an empty array only reports the length in s, and the second
    // call fills the array.
    FPKIData.SaveToBuffer(ref Data, 0, ref s);
    SetLength(ref Data, s);
    FPKIData.SaveToBuffer(ref Data, 0, ref s);
    SetLength(ref Data, s);
    Msg = new TElSignedCMSMessage();
    try
    {
      CertStorage = new TElMemoryCertStorage((SBBaseClasses.Component)null);
      try
      {
        if(FMainRequestIndex >= 0)
        {
          SelfCert = new TElX509CertificateEx((TSBComponentBase)null);
          try
          {
            Request = this.GetRequest(FMainRequestIndex);
            if(Request == null)
            {
              throw new SBPKCS10.EElCertificateRequestError("Wrong certificate request index (possibly non-PKCS#10 request referenced)");
            }
            
            // The dummy certificate is self-issued under a fixed common name and generated with
            // the request's key material and signature algorithm, so its signatures verify against
            // the request's public key.
            Name.CommonName = "Dummy Signer";
            SelfCert.SetIssuer(Name);
            SelfCert.SetSubject(Name);
            SelfCert.PreserveKeyMaterial = true;
            SelfCert.SetKeyMaterial(Request.KeyMaterial);
            SelfCert.CAGenerate(Request.SignatureAlgorithm, 0);
            CertStorage.Add(SelfCert, true);
            // When bit value 2 is clear in Extensions.Included, a key identifier is made by
            // hashing the public key with the algorithm selected by 28929 and stored in the
            // request with that bit set. This changes the caller's request object, and a later
            // save finds the bit set and reuses the identifier.
            if((Request.Extensions.Included & 2) != 2)
            {
              Hash = new TElHashFunction(28929, (TElCustomCryptoProvider)null);
              try
              {
                klen = 0;
                // Same two-pass pattern: the first SavePublic reports klen, and the second fills
                // PK.
                Request.KeyMaterial.SavePublic(ref PK, 0, ref klen);
                SetLength(ref PK, klen);
                Request.KeyMaterial.SavePublic(ref PK, 0, ref klen);
                SetLength(ref PK, klen);
                Hash.Update(PK, 0, klen);
                KeyID = Hash.Finish();
                ReleaseArray(ref PK);
              }
              finally
              {
                Obj = Hash;
                FreeAndNil(ref Obj);
                Hash = (TElHashFunction)Obj;
              }
              Request.Extensions.Included = Request.Extensions.Included | 2;
              Request.Extensions.SubjectKeyIdentifier.Critical = false;
              Request.Extensions.SubjectKeyIdentifier.KeyIdentifier = KeyID;
              ReleaseArray(ref KeyID);
            }
            // KeyID is read back from the request in both branches above, so the signer loop below
            // can name it.
            KeyID = Request.Extensions.SubjectKeyIdentifier.KeyIdentifier;
          }
          finally
          {
            Obj = SelfCert;
            FreeAndNil(ref Obj);
            SelfCert = (TElX509CertificateEx)Obj;
          }
        }
        else
        {
          // Without a main request, each certificate in SigningCertificates adds one signature; if
          // neither is present, the message is written with no signatures.
          if(this.SigningCertificates != null)
          {
            FSigningCertificates.ExportTo(CertStorage);
          }
        }
        // The serialized body becomes the signed content, labelled with the PKI data content type.
        Msg.CreateNew(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
        Msg.ContentType = (byte[])SB_CMC_OID_PKI_DATA;
        Msg.UseUndefSize = false;
        for (i = 0; i <= CertStorage.Count - 1; i++)
        {
          s = Msg.AddSignature();
          Msg[s].Sign(CertStorage.CertificateList[i] as SBX509.TElX509Certificate, null);
          // A main-request signer is named by subject key identifier, not issuer and serial,
          // because the dummy certificate is known only through its key. KeyID holds the request's
          // subject key identifier.
          if(FMainRequestIndex >= 0)
          {
            Msg[s].Signer.IssuerType = TSBPKCS7IssuerType.itSubjectKeyIdentifier;
            Msg[s].Signer.SubjectKeyIdentifier = KeyID;
          }
        }
        MemStm = new MemoryStream();
        try
        {
          Msg.Save(MemStm);
          MemStm.Position = 0;
          if((FEncryptionCertificates != null) && (FEncryptionCertificates.Count > 0))
          {
            Encryptor = new TElMessageEncryptor((SBBaseClasses.Component)null);
            try
            {
              TmpMemStm = new MemoryStream();
              try
              {
                Encryptor.CertStorage = FEncryptionCertificates;
                // A non-zero result from Encrypt is an error code and is put into the exception
                // text.
                i = Encryptor.Encrypt(MemStm, TmpMemStm, 0);
                if(i != 0)
                {
                  throw new SBPKCS10.EElCertificateRequestError(String.Format("Encryption error {0}", i));
                }
                
                TmpMemStm.Position = 0;
                // The encrypted bytes are copied back into MemStm from position 0, so the read
                // below takes its output from one stream whether or not encryption ran.
                CopyStream(TmpMemStm, MemStm, 0, TmpMemStm.Length, true);
                MemStm.Position = 0;
              }
              finally
              {
                Obj = TmpMemStm;
                FreeAndNil(ref Obj);
                TmpMemStm = (MemoryStream)Obj;
              }
            }
            finally
            {
              Obj = Encryptor;
              FreeAndNil(ref Obj);
              Encryptor = (TElMessageEncryptor)Obj;
            }
          }
          SetLength(ref Data, (Int32)MemStm.Length);
          MemStm.Read(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
        }
        finally
        {
          Obj = MemStm;
          FreeAndNil(ref Obj);
          MemStm = (MemoryStream)Obj;
        }
      }
      finally
      {
        Obj = CertStorage;
        FreeAndNil(ref Obj);
        CertStorage = (TElMemoryCertStorage)Obj;
      }
    }
    finally
    {
      Obj = Msg;
      FreeAndNil(ref Obj);
      Msg = (TElSignedCMSMessage)Obj;
    }
    // Base64 output puts the encoded bytes between BEGIN and END NEW CERTIFICATE REQUEST lines
    // with CRLF endings, then stores the text as UTF-8 bytes.
    if(this.StoreFormat == TSBFullPKIFormat.fpfBase64)
    {
      s1 = ("-----BEGIN NEW CERTIFICATE REQUEST-----" + "\r\n")
        + Base64EncodeArray(Data, true)
        + "\r\n" + ("-----END NEW CERTIFICATE REQUEST-----" + "\r\n");
      Data = StrToUTF8(s1);
    }
    // Example: 900 result bytes with Size 0 give false and Size 900; calling again with Size 900
    // and room for 900 bytes copies them and returns true.
    if(((Data != null) ? (Int32)Data.Length : 0) > Size)
    {
      Size = (Data != null) ? (Int32)Data.Length : 0;
      Result = false;
    }
    else
    {
      SBMove(Data, 0, Buffer, StartIndex, (Data != null) ? (Int32)Data.Length : 0);
      Size = (Data != null) ? (Int32)Data.Length : 0;
      Result = true;
    }
    ReleaseArray(ref Data);
    return Result;
  }
  
  public void LoadFromBuffer(byte[] Buffer, Int32 StartIndex, Int32 Size)
  {
    TElSignedCMSMessage Msg;
    TElMessageDecryptor Decryptor;
    MemoryStream MemStm;
    byte[] Data;
    TElTaggedAttribute Attr;
    TElControlAttribute CAttr;
    Int32 i;
    Boolean Isvalid;
    Int32 s;
    Int32 r;
    object Obj;
    
    Data = EmptyArray();
    Decryptor = new TElMessageDecryptor((SBBaseClasses.Component)null);
    try
    {
      Decryptor.CertStorage = FEncryptionCertificates;
      Isvalid = false;
      SetLength(ref Data, 0);
      r = 0;
      // A null output only reports the decrypted length in r; the second call decrypts into Data.
      Decryptor.Decrypt(Buffer, StartIndex, Size, (byte[])null, 0, ref r);
      SetLength(ref Data, r);
      s = Decryptor.Decrypt(Buffer, StartIndex, Size, Data, 0, ref r);
      // Status 0 uses the decrypted bytes. Status 8193 is tolerated but leaves Isvalid false, so
      // the input bytes are used unchanged as the signed message. Any other status throws.
      if((s != 0) && (s != 8193))
      {
        throw new SBPKCS10.EElCertificateRequestError(String.Format("Decryption error {0}", s));
      }
      
      SetLength(ref Data, r);
      Isvalid = (s == 0);
    }
    finally
    {
      Obj = Decryptor;
      FreeAndNil(ref Obj);
      Decryptor = (TElMessageDecryptor)Obj;
    }
    if(!Isvalid)
    {
      SetLength(ref Data, Size);
      SBMove(Buffer, StartIndex, Data, 0, Size);
    }
    
    MemStm = new MemoryStream();
    try
    {
      MemStm.Write(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
      MemStm.Position = 0;
      Msg = new TElSignedCMSMessage();
      try
      {
        // The signing certificates are given to the message for opening; this method itself checks
        // signatures only through OnSignature.
        Msg.CertStorage = FSigningCertificates;
        Msg.Open(MemStm, null, 0, 0);
        // Without an OnSignature handler no signature is checked here. With one, each signature
        // goes to the handler in order; the first one that clears Isvalid stops the loop, and the
        // load fails before the body is touched.
        if(FOnSignature != null)
        {
          Isvalid = true;
          for(i = 0; i <= Msg.SignatureCount - 1; i++)
          {
            FOnSignature(this, Msg[i], ref Isvalid);
            if(!Isvalid)
            {
              break;
            }
          }
          if(!Isvalid)
          {
            throw new SBPKCS10.EElCertificateRequestError("Signature validation failed");
          }
        }
        // Only the signed content, the serialized TElPKIData, is kept for parsing below.
        SetLength(ref Data, (Int32)Msg.Content.Size);
        Msg.Content.Read(ref Data, 0, (Data != null) ? (Int32)Data.Length : 0, 0);
      }
      finally
      {
        Obj = Msg;
        FreeAndNil(ref Obj);
        Msg = (TElSignedCMSMessage)Obj;
      }
    }
    finally
    {
      Obj = MemStm;
      FreeAndNil(ref Obj);
      MemStm = (MemoryStream)Obj;
    }
    FPKIData.LoadFromBuffer(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
    // Control attribute objects from an earlier load are freed, so FControlAttributes is rebuilt
    // in step with ControlSequence.
    while (FControlAttributes.Count > 0)
    {
      CAttr = FControlAttributes[FControlAttributes.Count - 1] as TElControlAttribute;
      FControlAttributes.RemoveAt(FControlAttributes.Count - 1);
      Obj = CAttr;
      FreeAndNil(ref Obj);
    }
    // Each tagged attribute is turned into its TElControlAttribute subclass by the metaclass
    // factory and then filled from the tagged form, so list order matches ControlSequence order.
    for (i = 0; i <= FPKIData.ControlSequence.Count - 1; i++)
    {
      Attr = FPKIData.ControlSequence[i] as TElTaggedAttribute;
      CAttr = TElControlAttribute.MetaClass.Instance.CreateInstance(Attr);
      CAttr.LoadFromTagged(Attr);
      FControlAttributes.Add(CAttr);
    }
    
    ReleaseArray(ref Data);
  }
  
  /// <summary>
  /// Makes a buffer of Strm.Length bytes, fills it with a single Read call and parses it.
  /// </summary>
  public void LoadFromStream(Stream Strm)
  {
    byte[] Data;
    
    Data = EmptyArray();
    SetLength(ref Data, (Int32)Strm.Length);
    Strm.Read(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
    this.LoadFromBuffer(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
    ReleaseArray(ref Data);
  }
  
  /// <summary>
  /// SaveToBuffer runs twice, first with Size 0 to learn the length, so signing and any encryption
  /// happen twice per save.
  /// </summary>
  public void SaveToStream(Stream Strm)
  {
    byte[] Data;
    Int32 Size;
    
    Data = EmptyArray();
    SetLength(ref Data, 0);
    Size = 0;
    this.SaveToBuffer(ref Data, 0, ref Size);
    SetLength(ref Data, Size);
    this.SaveToBuffer(ref Data, 0, ref Size);
    SetLength(ref Data, Size);
    Strm.Write(Data, 0, (Data != null) ? (Int32)Data.Length : 0);
    ReleaseArray(ref Data);
  }
  
  public void SaveToFile(String FileName)
  {
    FileStream Strm;
    object Obj;
    
    // FileMode.Create makes a new file or truncates an existing one.
    Strm = new FileStream(FileName, FileMode.Create);
    try
    {
      this.SaveToStream(Strm);
    }
    finally
    {
      Obj = Strm;
      FreeAndNil(ref Obj);
      Strm = (FileStream)Obj;
    }
  }
  
  public void LoadFromFile(String FileName)
  {
    FileStream Strm;
    object Obj;
    
    // The file is opened read-only, and other readers may share it.
    Strm = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
    try
    {
      this.LoadFromStream(Strm);
    }
    finally
    {
      Obj = Strm;
      FreeAndNil(ref Obj);
      Strm = (FileStream)Obj;
    }
  }
  
  /// <summary>
  /// Wraps the request in a tagged certification request whose BodyPartId is its index plus one:
  /// index 2 gets id 3. Ids are not renumbered when earlier entries are removed, and
  /// MainRequestIndex is not changed.
  /// </summary>
  public Int32 AddRequest(SBPKCS10.TElCertificateRequest Req)
  {
    Int32 Result;
    TElTaggedRequest TR;
    
    TR = new TElTaggedRequest();
    Result = FPKIData.ReqSequence.Add(TR);
    TR.TaggedCertificationRequest = new TElTaggedCertificationRequest();
    TR.TaggedCertificationRequest.BodyPartId = (uint)(Result + 1);
    TR.TaggedCertificationRequest.CertificationRequest = Req;
    return Result;
  }
  
  /// <summary>
  /// Frees the tagged wrapper. MainRequestIndex is not adjusted, so afterwards it can refer to
  /// another entry or lie past the end, where GetRequest throws during SaveToBuffer.
  /// </summary>
  public void RemoveRequest(Int32 Index)
  {
    TElTaggedRequest TR;
    object Obj;
    
    if((Index < 0) || (Index >= FPKIData.ReqSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }
    
    TR = FPKIData.ReqSequence[Index] as TElTaggedRequest;
    FPKIData.ReqSequence.RemoveAt(Index);
    Obj = TR;
    FreeAndNil(ref Obj);
  }
  
  /// <summary>
  /// Attr itself is not stored. It is serialized and wrapped in a tagged attribute with its OID and
  /// an index-plus-one BodyPartId, and a fresh object decoded from that wrapper goes into
  /// FControlAttributes. The caller keeps Attr, and later changes to it have no effect here.
  /// </summary>
  public Int32 AddControlAttribute(TElControlAttribute Attr)
  {
    Int32 Result;
    TElTaggedAttribute TA;
    TElControlAttribute Attr2;
    byte[] Data;
    Int32 s;
    
    Data = EmptyArray();
    SetLength(ref Data, 0);
    s = 0;
    Attr.SaveToBuffer(ref Data, 0, ref s);
    SetLength(ref Data, s);
    Attr.SaveToBuffer(ref Data, 0, ref s);
    SetLength(ref Data, s);
    TA = new TElTaggedAttribute();
    Result = FPKIData.ControlSequence.Add(TA);
    TA.BodyPartId = (uint)(Result + 1);
    TA.AttrType = Attr.OID;
    TA.AttrValues.Add(new TElAttributeValue(Data));
    Attr2 = TElControlAttribute.MetaClass.Instance.CreateInstance(TA);
    Attr2.LoadFromTagged(TA);
    FControlAttributes.Add(Attr2);
    ReleaseArray(ref Data);
    return Result;
  }
  
  /// <summary>
  /// Removes and frees the same index in ControlSequence and FControlAttributes; the bounds check
  /// uses ControlSequence alone and relies on both lists having equal length.
  /// </summary>
  public void RemoveControlAttribute(Int32 Index)
  {
    TElTaggedAttribute TA;
    TElControlAttribute Attr;
    object Obj;
    
    if((Index < 0) || (Index >= FPKIData.ControlSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }
    
    TA = FPKIData.ControlSequence[Index] as TElTaggedAttribute;
    FPKIData.ControlSequence.RemoveAt(Index);
    Obj = TA;
    FreeAndNil(ref Obj);
    Attr = FControlAttributes[Index] as TElControlAttribute;
    FControlAttributes.RemoveAt(Index);
    Obj = Attr;
    FreeAndNil(ref Obj);
  }
  
  /// <summary>
  /// Stores the bytes and content type as given, with BodyPartId equal to the index plus one.
  /// </summary>
  public Int32 AddCMS(byte[] CMS, byte[] ContentType)
  {
    Int32 Result;
    TElTaggedContentInfo CI;
    
    CI = new TElTaggedContentInfo();
    Result = FPKIData.CMSSequence.Add(CI);
    CI.BodyPartId = (uint)(Result + 1);
    CI.ContentInfo.ContentType = ContentType;
    CI.ContentInfo.Content = CMS;
    return Result;
  }
  
  /// <summary>
  /// Nests another request by saving it in full, including signatures, encryption and any
  /// StoreFormat armor, then stores those bytes under the PKI data content type.
  /// </summary>
  public Int32 AddCMS(TElFullPKIRequest CMS)
  {
    Int32 Result;
    byte[] Data;
    Int32 s;
    
    Data = EmptyArray();
    SetLength(ref Data, 0);
    s = 0;
    CMS.SaveToBuffer(ref Data, 0, ref s);
    SetLength(ref Data, s);
    CMS.SaveToBuffer(ref Data, 0, ref s);
    if(((Data != null) ? (Int32)Data.Length : 0) != s)
    {
      SetLength(ref Data, s);
    }
    
    Result = this.AddCMS(Data, (byte[])SB_CMC_OID_PKI_DATA);
    ReleaseArray(ref Data);
    return Result;
  }
  
  public void RemoveCMS(Int32 Index)
  {
    TElTaggedContentInfo CInfo;
    object Obj;
    
    if((Index < 0) || (Index >= FPKIData.CMSSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }
    
    CInfo = FPKIData.CMSSequence[Index] as TElTaggedContentInfo;
    FPKIData.CMSSequence.RemoveAt(Index);
    Obj = CInfo;
    FreeAndNil(ref Obj);
  }
  
  /// <summary>
  /// Stores the message bytes and type as given, with BodyPartId equal to the index plus one.
  /// </summary>
  public Int32 AddOtherMsg(byte[] Msg, byte[] ContentType)
  {
    Int32 Result;
    TElOtherMsg OM;
    
    OM = new TElOtherMsg();
    Result = FPKIData.OtherMsgSequence.Add(OM);
    OM.BodyPartId = (uint)(Result + 1);
    OM.MsgType = ContentType;
    OM.MsgValue = Msg;
    return Result;
  }
  
  public void RemoveOtherMsg(Int32 Index)
  {
    TElOtherMsg OM;
    object Obj;
    
    if((Index < 0) || (Index >= FPKIData.OtherMsgSequence.Count))
    {
      throw new ArgumentOutOfRangeException("Index out of range");
    }
    
    OM = FPKIData.OtherMsgSequence[Index] as TElOtherMsg;
    FPKIData.OtherMsgSequence.RemoveAt(Index);
    Obj = OM;
    FreeAndNil(ref Obj);
  }
  
  /// <summary>
  /// Finds Part by content, not by identity: it serializes Part, compares the bytes with each
  /// stored entry of the same kind and returns the first matching BodyPartId. It returns -1 when
  /// nothing matches or Part is of an unhandled type.
  /// </summary>
  public Int32 GetBodyPartID(object Part)
  {
    Int32 Result;
    SBPKCS10.TElCertificateRequest Req;
    SBPKCS10.TElCertificateRequest Req1;
    TElControlAttribute Attr;
    TElControlAttribute Attr1;
    byte[] Data;
    byte[] Data1;
    TElFullPKIRequest FPR;
    TElTaggedContentInfo CI;
    TElOtherMsg OM;
    Int32 i;
    Int32 s;
    object Obj;
    
    Result = -1;
    Data = EmptyArray();
    Data1 = EmptyArray();
    try
    {
      if(Part is SBPKCS10.TElCertificateRequest)
      {
        Req = Part as SBPKCS10.TElCertificateRequest;
        SetLength(ref Data, 0);
        s = 0;
        Req.SaveToBuffer(ref Data, ref s);
        SetLength(ref Data, s);
        Req.SaveToBuffer(ref Data, ref s);
        SetLength(ref Data, s);
        // Only PKCS#10 entries are compared; other tagged requests are skipped.
        for (i = 0; i <= FPKIData.ReqSequence.Count - 1; i++)
        {
          if((FPKIData.ReqSequence[i] as TElTaggedRequest).RequestType == TSBTaggedRequestType.trtPKCS10)
          {
            Req1 = (FPKIData.ReqSequence[i] as TElTaggedRequest).TaggedCertificationRequest.CertificationRequest;
            SetLength(ref Data1, 0);
            s = 0;
            Req1.SaveToBuffer(ref Data1, ref s);
            SetLength(ref Data1, s);
            Req1.SaveToBuffer(ref Data1, ref s);
            SetLength(ref Data1, s);
            if(CompareMem(Data, Data1))
            {
              Result = (Int32)(FPKIData.ReqSequence[i] as TElTaggedRequest).TaggedCertificationRequest.BodyPartId;
              return Result;
            }
            
          }
        }
      }
      else
      {
        if(Part is TElControlAttribute)
        {
          Attr = Part as TElControlAttribute;
          SetLength(ref Data, 0);
          s = 0;
          Attr.SaveToBuffer(ref Data, 0, ref s);
          SetLength(ref Data, s);
          Attr.SaveToBuffer(ref Data, 0, ref s);
          SetLength(ref Data, s);
          for (i = 0; i <= FPKIData.ControlSequence.Count - 1; i++)
          {
            // Each stored attribute is decoded into a temporary object and serialized again, so
            // both sides are compared in the same encoding. Entries the factory returns null for
            // are skipped, and each temporary is freed after its check.
            Attr1 = TElControlAttribute.MetaClass.Instance.CreateInstance(FPKIData.ControlSequence[i] as TElTaggedAttribute);
            if(Attr1 != null)
            {
              try
              {
                Attr1.LoadFromTagged(FPKIData.ControlSequence[i] as TElTaggedAttribute);
                SetLength(ref Data1, 0);
                s = 0;
                Attr1.SaveToBuffer(ref Data1, 0, ref s);
                SetLength(ref Data1, s);
                Attr1.SaveToBuffer(ref Data1, 0, ref s);
                SetLength(ref Data1, s);
                if(CompareMem(Data, Data1))
                {
                  Result = (Int32)(FPKIData.ControlSequence[i] as TElTaggedAttribute).BodyPartId;
                  return Result;
                }
                
              }
              finally
              {
                Obj = Attr1;
                FreeAndNil(ref Obj);
                Attr1 = (TElControlAttribute)Obj;
              }
            }
          }
        }
        else
        {
          if(Part is TElFullPKIRequest)
          {
            FPR = Part as TElFullPKIRequest;
            SetLength(ref Data, 0);
            s = 0;
            // Serializing the nested request runs its full SaveToBuffer; a match needs those bytes
            // to equal a stored content exactly.
            FPR.SaveToBuffer(ref Data, 0, ref s);
            SetLength(ref Data, s);
            FPR.SaveToBuffer(ref Data, 0, ref s);
            SetLength(ref Data, s);
            for (i = 0; i <= FPKIData.CMSSequence.Count - 1; i++)
            {
              CI = FPKIData.CMSSequence[i] as TElTaggedContentInfo;
              if(CI != null)
              {
                Data1 = CI.ContentInfo.Content;
                if(CompareMem(Data, Data1))
                {
                  Result = (Int32)(FPKIData.CMSSequence[i] as TElTaggedContentInfo).BodyPartId;
                  return Result;
                }
                
              }
            }
          }
          else
          {
            // Other messages are matched on MsgValue alone; MsgType is not compared.
            if(Part is TElOtherMsg)
            {
              OM = Part as TElOtherMsg;
              Data = OM.MsgValue;
              for (i = 0; i <= FPKIData.OtherMsgSequence.Count - 1; i++)
              {
                OM = FPKIData.OtherMsgSequence[i] as TElOtherMsg;
                if(OM != null)
                {
                  Data1 = OM.MsgValue;
                  if(CompareMem(Data, Data1))
                  {
                    Result = (Int32)(FPKIData.OtherMsgSequence[i] as TElOtherMsg).BodyPartId;
                    return Result;
                  }
                }
              }
            }
          }
        }
      }
    }
    finally
    {
      // This finally block also runs on each early return above.
      ReleaseArray(ref Data);
      ReleaseArray(ref Data1);
    }
    return Result;
  }
  
  /// <summary>
  /// Returns null for entries that are not PKCS#10 requests.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("Requests")]
  public SBPKCS10.TElCertificateRequest this[Int32 Index]{get {return this.GetRequest(Index);}}
  /// <summary>
  /// Returns the decoded object owned by this instance; it is freed on removal, on reload or in
  /// Destroy.
  /// </summary>
  public TElControlAttribute get_ControlAttributes(Int32 Index){return this.GetControlAttribute(Index);}
  public TElContentInfo get_CMSs(Int32 Index){return this.GetCMS(Index);}
  public TElOtherMsg get_OtherMessages(Int32 Index){return this.GetOtherMessage(Index);}
  public Int32 RequestCount{get {return this.GetRequestCount();}}
  public Int32 ControlAttributeCount{get {return this.GetControlAttributeCount();}}
  public Int32 CMSCount{get {return this.GetCMSCount();}}
  public Int32 OtherMessageCount{get {return this.GetOtherMessageCount();}}
  public TSBFullPKIFormat StoreFormat{get {return FStoreFormat;} set {FStoreFormat = value;}}
  public TElCustomCertStorage SigningCertificates{get {return FSigningCertificates;} set {FSigningCertificates = value;}}
  public TElCustomCertStorage EncryptionCertificates{get {return FEncryptionCertificates;} set {FEncryptionCertificates = value;}}
  /// <summary>
  /// The setter does not validate; the value is checked only when SaveToBuffer calls GetRequest.
  /// </summary>
  public Int32 MainRequestIndex{get {return FMainRequestIndex;} set {FMainRequestIndex = value;}}
  
  /// <summary>
  /// Handlers are combined into one multicast delegate; LoadFromBuffer calls it once per signature
  /// with a ref flag that can reject the message.
  /// </summary>
  public event TSBFullPKISignatureEvent OnSignature
  {
    add {FOnSignature = Delegate.Combine(FOnSignature, value) as TSBFullPKISignatureEvent;}
    remove {FOnSignature = Delegate.Remove(FOnSignature, value) as TSBFullPKISignatureEvent;}
  }
}

}
