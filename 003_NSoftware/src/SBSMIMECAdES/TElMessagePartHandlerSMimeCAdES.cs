/*
 * Extends the S/MIME MIME part handler so that signatures can be created and checked as CAdES
 * through a signature processor, while still handling clear-signed multiparts, embedded signed
 * data and encrypted data. Parsing enters through OnParse, which calls DecoderDecode; that method
 * picks CheckSignClearFormat, CheckSignEmbedded or DecodeEncrypted, and the last two pass the
 * recovered inner MIME text to ProcessRecursive. ProcessRecursive parses that text and, for a
 * nested S/MIME layer, calls DecoderDecode on the new part's handler with the same root handler.
 * Decoding state lives in inherited fields (decoded part, signed, encrypted and signature-validity
 * flags, decryption certificates), and each nested layer merges its state into its parent and the
 * root. Sign falls back to the base class unless UseCAdES is on, and the static constructor
 * registers this handler in place of the base one.
 */
using System;

namespace SBSMIMECAdES {
public class TElMessagePartHandlerSMimeCAdES : SBSMIMECore.TElMessagePartHandlerSMime
{
  /// <summary>
  /// Validity returned by the CAdES processor during the last CAdES check; it is left unchanged
  /// when Validate throws.
  /// </summary>
  protected internal SBCAdES.TSBCAdESSignatureValidity FCAdESValidity;
  /// <summary>
  /// Error code from the last CAdES check: the ErrorCode of a library exception, -1 for any other
  /// exception, or 82177 when a revocation check was requested with no CRLs and no OCSP responses
  /// supplied.
  /// </summary>
  protected internal int FCAdESErrorCode;
  protected internal int FCAdESReason;
  /// <summary>
  /// Certificate validity and reason (the field above), copied from the processor's
  /// certificate-validator callback; each callback overwrites the previous values.
  /// </summary>
  protected internal SBX509.TSBCertificateValidity FCAdESCertValidity;
  /// <summary>
  /// When false, Sign delegates to the base S/MIME signer and CheckSignature uses plain CMS
  /// validation. ProcessRecursive copies this flag to nested handlers.
  /// </summary>
  protected internal bool FUseCAdES;
  /// <summary>
  /// Event delegates; ProcessRecursive passes only the validate delegate on to nested handlers.
  /// </summary>
  protected internal TSBSMimeCAdESSign FOnSign;
  protected internal TSBSMimeCAdESValidate FOnValidate;
  
  /// <summary>
  /// Swaps the base S/MIME handler's metaclass for this class's metaclass in the global registry.
  /// The first use of the type therefore replaces the base handler.
  /// </summary>
  static TElMessagePartHandlerSMimeCAdES() {
    SBMIME.__Global.RegisteredMessagePartHandlers.RemoveHandler(SBSMIMECore.TElMessagePartHandlerSMime.MetaClass.Instance);
    SBMIME.__Global.RegisteredMessagePartHandlers.AddHandler(MetaClass.Instance);
  }
  
  public TElMessagePartHandlerSMimeCAdES(object aParams) : base(aParams) {
    FUseCAdES = false;
  }
  
  /// <summary>
  /// Opens the CMS blob in DataStream and validates its first signature, recording the outcome in
  /// fDecoderSignIsCorrectly. A non-empty ContentStream is used as detached content. An empty one
  /// is filled with the content embedded in the blob, so CheckSignEmbedded can parse it afterwards.
  /// </summary>
  protected internal void CheckSignature(System.IO.MemoryStream DataStream, System.IO.MemoryStream ContentStream) {
    SBCAdES.TElCAdESSignatureProcessor Processor = default(SBCAdES.TElCAdESSignatureProcessor);
    SBCMS.TElCMSSignature Signature = default(SBCMS.TElCMSSignature);
    SBCMS.TElSignedCMSMessage SignedCMSMessage;
    byte[] Content = null;
    object Temp;
    // Starts pessimistic, so any early exception or an invalid signature leaves the state false
    // rather than null.
    fDecoderSignIsCorrectly = SBSMIMECore.TElSMimeBoolState.smbsFalse;
    SignedCMSMessage = new SBCMS.TElSignedCMSMessage();
    try {
      // Both streams may just have been written, so each is rewound before the CMS parser reads
      // it.
      DataStream.Position = 0;
      ContentStream.Position = 0;
      if (SBStreams.__Global.StreamSize(ContentStream) > 0) {
        SignedCMSMessage.Open(DataStream, ContentStream, 0L, 0L);
      }
      else {
        SignedCMSMessage.Open(DataStream, null, 0L, 0L);
        if (SignedCMSMessage.Content.Size > 0) {
          // Sizes the stream and a temporary buffer to the embedded content length, copies the
          // content through the buffer, and leaves the stream positioned at its end. The caller
          // must rewind it before reading.
          ContentStream.SetLength(SignedCMSMessage.Content.Size);
          SBUtils.__Global.SetLength(ref Content, (int)(ContentStream.Length));
          SignedCMSMessage.Content.Read(ref Content, 0, (int)(SignedCMSMessage.Content.Size), 0L);
          ContentStream.Write(Content, 0, (int)(SignedCMSMessage.Content.Size));
          SBUtils.__Global.ReleaseArray(ref Content);
        }
      }
      // Only the first signature is checked; further signers in the message do not affect the
      // result.
      Signature = SignedCMSMessage[0];
      if (UseCAdES) {
        Processor = new SBCAdES.TElCAdESSignatureProcessor(Signature);
        try {
          // Subscribed before DoBeforeValidateSign so the certificate results of this validation
          // reach the CAdESCertValidity and CAdESReason properties.
          Processor.OnCertValidatorFinished += HandleCertValidatorFinished;
          // Lets OnValidate subscribers configure the processor, for example revocation data. The
          // check on the next line therefore sees their settings.
          DoBeforeValidateSign(Processor);
          // Records an error code up front when revocation checking is on but neither CRLs nor
          // OCSP responses were supplied. Validation still runs afterwards.
          if (Processor.PerformRevocationCheck && (Processor.CustomRevocationInfo.CRLs.Count == 0) && (Processor.CustomRevocationInfo.OCSPResponseCount == 0)) {
            FCAdESErrorCode = 82177;
          }
          try {
            FCAdESValidity = Processor.Validate();
            if (FCAdESValidity == SBCAdES.TSBCAdESSignatureValidity.asvValid) {
              fDecoderSignIsCorrectly = SBSMIMECore.TElSMimeBoolState.smbsTrue;
            }
          }
          catch (System.Exception E) {
            // Exceptions the library's default handler claims are rethrown. Any other exception
            // becomes an error code and a false sign state, so parsing can continue.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
              throw ;
            }
            if (E is SBBaseClasses.ESecureBlackboxError) {
              FCAdESErrorCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
            }
            else {
              FCAdESErrorCode = -1;
            }
            fDecoderSignIsCorrectly = SBSMIMECore.TElSMimeBoolState.smbsFalse;
          }
        }
        finally {
          Temp = Processor;
          SBUtils.__Global.FreeAndNil(ref Temp);
          Processor = (SBCAdES.TElCAdESSignatureProcessor)Temp;
        }
      }
      else {
        // Without CAdES, only a CMS result of csvValid marks the signature correct; any other
        // validity leaves it false.
        if (Signature.Validate() == SBPKICommon.TSBCMSSignatureValidity.csvValid) {
          fDecoderSignIsCorrectly = SBSMIMECore.TElSMimeBoolState.smbsTrue;
        }
      }
    }
    finally {
      Temp = SignedCMSMessage;
      SBUtils.__Global.FreeAndNil(ref Temp);
      SignedCMSMessage = (SBCMS.TElSignedCMSMessage)Temp;
    }
    // Reached only when no exception escaped, so a failed Open leaves fDecoderSigned as the caller
    // set it.
    fDecoderSigned = true;
  }
  
  /// <summary>
  /// Handles a clear-signed multipart. The signed content is the raw bytes of the first part, its
  /// header included. The signature is the decoded data of the last part. RootHandler is not used
  /// here.
  /// </summary>
  protected internal void CheckSignClearFormat(TElMessagePartHandlerSMimeCAdES RootHandler) {
    SBMIME.TElMessagePart FirstPart = fElMessagePart.GetPart(0);
    // The byte count covers the header and the body, starting at the header's stream position. For
    // example, a 120-byte header and an 880-byte body give 1000 bytes copied from
    // Header.StreamPosBegin.
    int TotalCount = FirstPart.Header.BodyLen + FirstPart.BodyLen;
    fElMessagePart.Stream.Position = FirstPart.Header.StreamPosBegin;
    System.IO.MemoryStream ContentStream = new System.IO.MemoryStream();
    object Temp;
    try {
      SBStreams.__Global.CopyStream(fElMessagePart.Stream, ContentStream, fElMessagePart.Stream.Position, TotalCount, true);
      SBMIME.TElMessagePart SignaturePart = fElMessagePart.GetPart(fElMessagePart.PartsCount - 1);
      System.IO.MemoryStream DataStream = new System.IO.MemoryStream();
      try {
        SBStreams.__Global.StreamWrite(DataStream, SignaturePart.Data);
        CheckSignature(DataStream, ContentStream);
      }
      finally {
        Temp = DataStream;
        SBUtils.__Global.FreeAndNil(ref Temp);
        DataStream = (System.IO.MemoryStream)Temp;
      }
    }
    finally {
      Temp = ContentStream;
      SBUtils.__Global.FreeAndNil(ref Temp);
      ContentStream = (System.IO.MemoryStream)Temp;
    }
  }
  
  /// <summary>
  /// Validates an embedded signed-data blob, then parses the content recovered from it as a new
  /// MIME part through ProcessRecursive. The parse result is returned; the signature outcome stays
  /// in fDecoderSignIsCorrectly.
  /// </summary>
  protected internal bool CheckSignEmbedded(TElMessagePartHandlerSMimeCAdES RootHandler, string HeaderCharSet, string BodyCharSet, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers, short AOptions) {
    System.IO.MemoryStream DataStream = new System.IO.MemoryStream();
    object Temp;
    try {
      SBStreams.__Global.StreamWrite(DataStream, fElMessagePart.Data);
      System.IO.MemoryStream ContentStream = new System.IO.MemoryStream();
      try {
        CheckSignature(DataStream, ContentStream);
        // CheckSignature leaves the stream positioned after the written content, so it must be
        // rewound before the header parser reads it.
        ContentStream.Position = 0;
        return ProcessRecursive(RootHandler, ContentStream, HeaderCharSet, BodyCharSet, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
      }
      finally {
        // If the decoded part now reads from ContentStream, ownership passes to it through
        // DisposeStream. Freeing the stream here would leave that part with a dead stream.
        if ((fDecoderDecodedPart != null) && ReferenceEquals(fDecoderDecodedPart.Stream, ContentStream)) {
          fDecoderDecodedPart.DisposeStream = true;
        }
        else {
          Temp = ContentStream;
          SBUtils.__Global.FreeAndNil(ref Temp);
          ContentStream = (System.IO.MemoryStream)Temp;
        }
      }
    }
    finally {
      Temp = DataStream;
      SBUtils.__Global.FreeAndNil(ref Temp);
      DataStream = (System.IO.MemoryStream)Temp;
    }
  }
  
  /// <summary>
  /// Entry point of decoding, run for the handler's own part and again for each nested S/MIME layer
  /// with the same RootHandler. It clears all state from a previous run, then either checks a
  /// clear-signed multipart or handles application PKCS data as signed or encrypted. It returns
  /// true when decoding and any signature check succeeded.
  /// </summary>
  protected internal bool DecoderDecode(string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers, TElMessagePartHandlerSMimeCAdES RootHandler) {
    bool IsCertStorages = false;
    
    SBMIMEStream.TAnsiStringMIMEStream msgBody = null;
    SBMIMEStream.TAnsiStringMIMEStream msgBody64 = null;
    SBMIMEEnc.TElBase64Stream smBase64Encoder = null;
    object Temp;
    
    // Two decryption storage slots. Only the first is ever filled, and only from a non-empty
    // fCertificatesStorage; DecodeEncrypted skips null slots.
    SBCustomCertStorage.TElCustomCertStorage[] CertStorages = new SBCustomCertStorage.TElCustomCertStorage[2];
    bool Result = false;
    // This local copy shadows the field for the rest of the method; both refer to the same part
    // object.
    SBMIME.TElMessagePart fElMessagePart = this.fElMessagePart;
    // Frees the previous run's decoded part, decrypted stream and both certificate storages, so
    // results from an earlier message cannot mix with this one.
    Temp = fDecoderDecodedPart;
    SBUtils.__Global.FreeAndNil(ref Temp);
    fDecoderDecodedPart = (SBMIME.TElMessagePart)Temp;
    Temp = fDecryptedStream;
    SBUtils.__Global.FreeAndNil(ref Temp);
    fDecryptedStream = (SBMIMEStream.TAnsiStringMIMEStream)Temp;
    Temp = fDecoderSignCertStorage;
    SBUtils.__Global.FreeAndNil(ref Temp);
    fDecoderSignCertStorage = (SBCustomCertStorage.TElCustomCertStorage)Temp;
    Temp = fDecoderCryptCertStorage;
    SBUtils.__Global.FreeAndNil(ref Temp);
    fDecoderCryptCertStorage = (SBCustomCertStorage.TElCustomCertStorage)Temp;
    fDecoderSigned = false;
    fDecoderCrypted = false;
    fDecoderSignIsCorrectly = SBSMIMECore.TElSMimeBoolState.smbsNull;
    if (IsSignedOnlyClearFormat(fElMessagePart)) {
      fDecoderSigned = true;
      CheckSignClearFormat(RootHandler);
      // For the clear-signed form the result is the signature validity itself: only smbsTrue gives
      // true.
      Result = fDecoderSignIsCorrectly == SBSMIMECore.TElSMimeBoolState.smbsTrue;
      return Result;
    }
    if (IsApplicationPkcsData(fElMessagePart)) {
      CertStorages[0] = null;
      CertStorages[1] = null;
      if (fCertificatesStorage != null) {
        if (fCertificatesStorage.Count > 0) {
          CertStorages[0] = fCertificatesStorage;
          IsCertStorages = true;
        }
      }
      try {
        // A single-pass loop, used so that break can leave early while the finally block still
        // releases the temporary streams.
        do {
          // A part without a body leaves Result false.
          if (!IsBody()) {
            break;
          }
          fElMessagePart.DataStream = null;
          msgBody = new SBMIMEStream.TAnsiStringMIMEStream();
          msgBody64 = new SBMIMEStream.TAnsiStringMIMEStream();
          // Data that is already decoded is used as it is. Otherwise the raw base64 body is read
          // from the part's stream into msgBody64 and decoded into msgBody.
          if (fElMessagePart.Data != null && ((Array)fElMessagePart.Data).Length > 0) {
            fElMessagePart.DataSize = fElMessagePart.Data != null ? ((Array)fElMessagePart.Data).Length : 0;
          }
          else if ((fElMessagePart.Stream != null) && (fElMessagePart.BodyLen > 0)) {
            msgBody64.Size = fElMessagePart.BodyLen;
            fElMessagePart.Stream.Position = fElMessagePart.StreamPosBegin;
            fElMessagePart.Stream.Read(msgBody64.Memory, 0, (int)(msgBody64.Size));
            smBase64Encoder = new SBMIMEEnc.TElBase64Stream(msgBody64, -1, 0);
            // Reserves three bytes per four base64 characters. For example, 400 encoded bytes
            // reserve 300; Squeeze then trims the buffer to the bytes actually decoded.
            msgBody.Capacity = (msgBody64.Size >> 2) * 3;
            smBase64Encoder._CopyTo(msgBody, 0L);
            msgBody.Squeeze();
            Temp = smBase64Encoder;
            SBUtils.__Global.FreeAndNil(ref Temp);
            smBase64Encoder = (SBMIMEEnc.TElBase64Stream)Temp;
            // The decoded bytes become the part's Data, and both work streams are emptied.
            // msgBody64 stays allocated because DecodeEncrypted reuses it as the plaintext buffer.
            fElMessagePart.Data = msgBody.Memory;
            fElMessagePart.DataSize = fElMessagePart.Data != null ? ((Array)fElMessagePart.Data).Length : 0;
            msgBody.Clear(0);
            msgBody64.Clear(0);
          }
          
          // A signed-data smime-type is only verified. The next branch tries verification first
          // and falls back to decryption when it throws. Any other type is decrypted directly.
          if (IsApplicationPkcsDataSMimeTypeSigned(fElMessagePart))
            Result = CheckSignEmbedded(RootHandler, HeaderCharset, BodyCharset, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, AOptions);
          else if (IsApplicationPkcsDataSMimeType(fElMessagePart, "")) {
            try {
              Result = CheckSignEmbedded(RootHandler, HeaderCharset, BodyCharset, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, AOptions);
            }
            catch (System.Exception E) {
              if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
                throw ;
              }
              // Decryption is only attempted when a non-empty certificate storage was supplied;
              // otherwise a decoder error is raised instead.
              if (!IsCertStorages) {
                throw new SBSMIMECore.ElSMimeException("Certificate storage not specified or the storage is empty");
              }
              Result = DecodeEncrypted(fElMessagePart, CertStorages, msgBody64, RootHandler, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
            }
          }
          else {
            if (!IsCertStorages) {
              throw new SBSMIMECore.ElSMimeException("Certificate storage not specified or the storage is empty");
            }
            Result = DecodeEncrypted(fElMessagePart, CertStorages, msgBody64, RootHandler, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
          }
          
          // Only the root handler moves the decoded part into fDecodedPart. Nested handlers keep
          // it in fDecoderDecodedPart so that ProcessRecursive in the parent can take it over.
          if ((fDecoderDecodedPart != null) && (RootHandler == this)) {
            fDecodedPart = fDecoderDecodedPart;
            fDecoderDecodedPart = null;
          }
        }
        while (false);
      }
      finally {
        // msgBody64 may now be the stream behind the decoded part, whether that part was moved to
        // fDecodedPart or not. It is freed only when neither part references it; otherwise the
        // referencing part is marked to dispose of it.
        if (((fDecodedPart == null) || (!ReferenceEquals(msgBody64, fDecodedPart.Stream))) && ((fDecoderDecodedPart == null) || (!ReferenceEquals(msgBody64, fDecoderDecodedPart.Stream)))) {
          Temp = msgBody64;
          SBUtils.__Global.FreeAndNil(ref Temp);
          msgBody64 = (SBMIMEStream.TAnsiStringMIMEStream)Temp;
        }
        else if ((fDecodedPart != null) && ReferenceEquals(msgBody64, fDecodedPart.Stream)) {
          fDecodedPart.DisposeStream = true;
        }
        else {
          fDecoderDecodedPart.DisposeStream = true;
        }
        Temp = msgBody;
        SBUtils.__Global.FreeAndNil(ref Temp);
        msgBody = (SBMIMEStream.TAnsiStringMIMEStream)Temp;
        Temp = smBase64Encoder;
        SBUtils.__Global.FreeAndNil(ref Temp);
        smBase64Encoder = (SBMIMEEnc.TElBase64Stream)Temp;
      }
    }
    return Result;
  }
  
  /// <summary>
  /// Decrypts MessagePart.Data with each non-null certificate storage in turn until one succeeds.
  /// It records the decryption certificate (and, if requested, its issuer chain) in the root
  /// handler's storage, then parses the plaintext from msgBody64 as a new MIME part.
  /// </summary>
  private bool DecodeEncrypted(SBMIME.TElMessagePart MessagePart, SBCustomCertStorage.TElCustomCertStorage[] CertStorages, SBMIMEStream.TAnsiStringMIMEStream msgBody64, TElMessagePartHandlerSMimeCAdES RootHandler, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers) {
    bool Result = false;
    object Temp;
    fDecoderCrypted = true;
    SBMessages.TElMessageDecryptor Decryptor = new SBMessages.TElMessageDecryptor((SBBaseClasses.Component)null);
    Decryptor.CryptoProviderManager = FCryptoProviderManager;
    try {
      int Size = 0;
      byte[] Buffer = null;
      // First call with no buffer. Any code other than 8196, or a non-positive size, ends
      // decryption with an exception; otherwise Size is the buffer length to allocate.
      int ErrorCode = Decryptor.Decrypt(MessagePart.Data, ref Buffer, ref Size);
      if ((ErrorCode != 8196) || (Size <= 0)) {
        if (ErrorCode != 8196) {
          throw new SBSMIMECore.ElSMimeException(string.Format("Message decryption error code: {0}", new object[] { ErrorCode }));
        }
        throw new SBSMIMECore.ElSMimeException("Failed to decrypt message: cannot calculate destination buffer size");
      }
      msgBody64.Size = Size;
      int BufferSize = Size;
      bool Decrypted = false;
      ErrorCode = 0;
      int StorageCount = CertStorages != null ? CertStorages.Length : 0;
      for (int i = 0; i < StorageCount; i++) {
        if (CertStorages[i] == null) {
          continue;
        }
        Decryptor.CertStorage = CertStorages[i];
        // Decrypt overwrites Size with the bytes written, so the full buffer size is restored
        // before each storage is tried.
        Size = BufferSize;
        Buffer = msgBody64.Memory;
        ErrorCode = Decryptor.Decrypt(MessagePart.Data, ref Buffer, ref Size);
        msgBody64.Memory = Buffer;
        if (ErrorCode == 0) {
          Decrypted = true;
          msgBody64.Size = Size;
          break;
        }
        // A failed attempt leaves msgBody64 empty; the last ErrorCode decides the message raised
        // after the loop.
        msgBody64.Size = 0;
      }
      if (!Decrypted) {
        if (ErrorCode == 8194) {
          throw new SBSMIMECore.ElSMimeException("Certificate needed to decode the message was not found");
        }
        throw new SBSMIMECore.ElSMimeException(string.Format("Message decryption error code: {0}", new object[] { ErrorCode }));
      }
      if (Decryptor.UsedCertificate < 0) {
        throw new SBSMIMECore.ElSMimeException("Certificate needed to decode the message was not found");
      }
      // Certificates are collected in the root handler's storage, so certificates from every
      // nested layer end up in one place.
      __Global.AddCertificate(ref RootHandler.fDecoderCryptCertStorage, Decryptor.CertStorage, Decryptor.UsedCertificate);
      if (DecoderIncludeIssuerCertificates && (Decryptor.CertStorage != null)) {
        SBX509.TElX509Certificate Cert = Decryptor.CertStorage[Decryptor.UsedCertificate];
        int IssuerIndex = Decryptor.CertStorage.GetIssuerCertificate(Cert);
        // Walks up the issuer chain within the decryption storage, adding each issuer not already
        // present, until GetIssuerCertificate returns a negative index.
        while (IssuerIndex >= 0) {
          Cert = Decryptor.CertStorage[IssuerIndex];
          if (!RootHandler.fDecoderCryptCertStorage.IsPresent(Cert)) {
            RootHandler.fDecoderCryptCertStorage.Add(Cert, false);
          }
          IssuerIndex = Decryptor.CertStorage.GetIssuerCertificate(Cert);
        }
      }
      Result = ProcessRecursive(RootHandler, msgBody64, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
    }
    finally {
      Temp = Decryptor;
      SBUtils.__Global.FreeAndNil(ref Temp);
      Decryptor = (SBMessages.TElMessageDecryptor)Temp;
    }
    return Result;
  }
  
  /// <summary>
  /// Raise OnValidate or OnSign with the processor, if any delegate is attached.
  /// </summary>
  protected internal void DoBeforeValidateSign(SBCAdES.TElCAdESSignatureProcessor Processor) {
    if (FOnValidate != null) {
      FOnValidate(this, Processor);
    }
  }
  
  protected internal void DoSign(SBCAdES.TElCAdESSignatureProcessor Processor) {
    if (FOnSign != null) {
      FOnSign(this, Processor);
    }
  }
  
  /// <summary>
  /// Subscribed to the CAdES processor in CheckSignature; keeps only the latest certificate
  /// validity and reason.
  /// </summary>
  protected internal void HandleCertValidatorFinished(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason) {
    FCAdESCertValidity = Validity;
    FCAdESReason = Reason;
  }


  /// <summary>
  /// Runs decoding when the parser reaches body data, unless the part is already handled and
  /// parsing is stopping. It returns 0 on success, 1 when decoding succeeded but fErrors is
  /// nonzero, and 9 when DecoderDecode returned false.
  /// </summary>
  protected internal override int OnParse(System.IO.Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers, SBMIME.TElOnParseState State, int Item, ref bool bIsHandled, ref bool bStopParse) {
    int Result = 0;
    if ((State == SBMIME.TElOnParseState.opsBodyData) && !(bIsHandled && bStopParse)) {
      if (DecoderDecode(HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, this)) {
        if (fErrors != 0) {
          Result = 1;
        }
      }
      else {
        Result = 9;
      }
    }
    return Result;
  }

  /// <summary>
  /// Parses InnerStream as a complete MIME entity into fDecoderDecodedPart. When the new part's
  /// handler is also of this class and the part is S/MIME again, it decodes that layer with the
  /// same RootHandler. The nested decoded part, encrypted flag and sign state are then lifted into
  /// this handler.
  /// </summary>
  protected internal bool ProcessRecursive(TElMessagePartHandlerSMimeCAdES RootHandler, System.IO.Stream InnerStream, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers) {
    SBMIME.TElMessageHeader MessageHeader = default(SBMIME.TElMessageHeader);
    
    byte[] HeaderBytes = SBMIME.__Global.GetHeaderFromStream(InnerStream);
    MessageHeader = new SBMIME.TElMessageHeader();
    // The header is parsed with a copy of the charset because Parse may change it through ref; the
    // original charset is still passed to the body parse below.
    string HeaderCharSet1 = HeaderCharset;
    MessageHeader.Parse(HeaderBytes, ref HeaderCharSet1, IgnoreHeaderNativeCharset);
    SBUtils.__Global.ReleaseString(ref HeaderBytes);
    
    // With option bit 1 set, the header is recorded as starting at offset 0 and spanning up to the
    // stream position reached after reading it.
    if ((1 & AOptions) == 1) {
      MessageHeader.StreamPosBegin = 0;
      MessageHeader.BodyLen = (int)(InnerStream.Position);
    }
    fDecoderDecodedPart = SBMIME.TElMessagePart.MetaClass.Instance.CreatePartForHeader(MessageHeader, fElMessagePart.ParentMessage, fElMessagePart.Parent);
    SBMIME.TElMessagePart OldDecodedPart;
    bool Result;

    int ParseResult = fDecoderDecodedPart.Parse(MessageHeader, InnerStream, "", HeaderCharset, BodyCharset, (short)(AOptions | 2), IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
    // Parse results 0 and 1 count as success, matching the codes OnParse returns.
    Result = (ParseResult == 0) || (ParseResult == 1);
    if (fDecoderDecodedPart.MessagePartHandler is TElMessagePartHandlerSMimeCAdES) {
      TElMessagePartHandlerSMimeCAdES NewHandler;
      NewHandler = fDecoderDecodedPart.MessagePartHandler as TElMessagePartHandlerSMimeCAdES;
      // Only the certificate storage, the CAdES flag and the validate delegate are passed to the
      // nested handler; the sign delegate is not.
      NewHandler.CertificatesStorage = fCertificatesStorage;
      NewHandler.UseCAdES = UseCAdES;
      NewHandler.FOnValidate = FOnValidate;
      if (NewHandler.IsApplicationPkcsData(fDecoderDecodedPart)) {
        do {
          // Options are fixed to 7 for the nested layer instead of passing AOptions. The nested
          // result replaces the parse result.
          Result = NewHandler.DecoderDecode(HeaderCharset, BodyCharset, 7, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, RootHandler);
          if (NewHandler.DecoderIsCrypted()) {
            fDecoderCrypted = true;
          }
          if (NewHandler.DecoderDecodedPart != null) {
            if (NewHandler.fDecoderSigned) {
              fDecoderSigned = NewHandler.fDecoderSigned;
              // Sign state only ever gets worse: once this handler holds smbsFalse, a nested
              // smbsTrue cannot overwrite it.
              if (fDecoderSignIsCorrectly != SBSMIMECore.TElSMimeBoolState.smbsFalse) {
                fDecoderSignIsCorrectly = NewHandler.fDecoderSignIsCorrectly;
              }
            }
            // The nested handler's decoded part replaces the intermediate part, which is freed.
            // Clearing the nested reference first keeps the part from being freed twice.
            OldDecodedPart = fDecoderDecodedPart;
            fDecoderDecodedPart = NewHandler.DecoderDecodedPart;
            NewHandler.DecoderDecodedPart = null;
            object Temp = OldDecodedPart;
            SBUtils.__Global.FreeAndNil(ref Temp);
            OldDecodedPart = (SBMIME.TElMessagePart)Temp;
          }
        }
        while (false);
      }
      else if (NewHandler.DecoderIsSignedOnly()) {
        fDecoderSigned = true;
        if (fDecoderSignIsCorrectly != SBSMIMECore.TElSMimeBoolState.smbsFalse) {
          fDecoderSignIsCorrectly = NewHandler.fDecoderSignIsCorrectly;
        }
        Result = fDecoderSignIsCorrectly == SBSMIMECore.TElSMimeBoolState.smbsTrue;
      }
      else {
        // A nested part that is neither PKCS data nor signed-only counts as success whatever the
        // parse returned.
        Result = true;
      }
    }

    return Result;
  }

  /// <summary>
  /// With UseCAdES off, this delegates to the base S/MIME signer. Otherwise it builds a CMS signed
  /// message over Source (detached when ClearFormat) and adds a signature with an S/MIME
  /// capabilities attribute. Each signature is handed to OnSign through the processor, and the
  /// message is saved to Dest.
  /// </summary>
  protected internal override void Sign(System.IO.Stream Source, System.IO.Stream Dest, SBCustomCertStorage.TElCustomCertStorage CertStorage, int DigestAlgorithm, bool Embedded, bool ClearFormat) {
    int i = 0;
    int j = 0;
    int k = 0;
    SBCMS.TElSignedCMSMessage SignedCMSMessage = default(SBCMS.TElSignedCMSMessage);
    SBCAdES.TElCAdESSignatureProcessor Processor = default(SBCAdES.TElCAdESSignatureProcessor);
    SBCMS.TElCMSSignature Signature = default(SBCMS.TElCMSSignature);
    SBASN1Tree.TElASN1ConstrainedTag capTag = default(SBASN1Tree.TElASN1ConstrainedTag);
    SBASN1Tree.TElASN1ConstrainedTag capEntryTag = default(SBASN1Tree.TElASN1ConstrainedTag);
    SBASN1Tree.TElASN1SimpleTag capOidTag = default(SBASN1Tree.TElASN1SimpleTag);
    object Temp;
    
    byte[] capValue = null;
    if (!FUseCAdES) {
      base.Sign(Source, Dest, CertStorage, DigestAlgorithm, Embedded, ClearFormat);
      return;
    }
    if (CertStorage == null) {
      throw new SBSMIMECore.ElSMimeException(81921, "No signing certificate storage");
    }
    int numCerts;
    // When FSigningCertIndex is outside the storage, every certificate with a private key will
    // sign, and at least one is required. An index inside the range counts as one signer.
    if ((FSigningCertIndex < 0) || (FSigningCertIndex >= CertStorage.Count)) {
      numCerts = 0;
      // Counts from 0 to Count-1 using an inclusive-bound loop; for example, Count 3 gives k = 2,
      // raised to 3, and i runs over 0, 1 and 2. An empty storage skips the loop.
      k = CertStorage.Count - 1;
      i = 0;
      if (i <= k) {
        k++;
        do {
          if (CertStorage[i].PrivateKeyExists) {
            numCerts++;
          }
        i++;
        } while (i != k);
      }
      if (numCerts == 0) {
        throw new SBSMIMECore.ElSMimeException(81922, "No signing certificate available");
      }
    }
    else {
      numCerts = 1;
    }
    
    SignedCMSMessage = new SBCMS.TElSignedCMSMessage();
    try {
      Processor = new SBCAdES.TElCAdESSignatureProcessor();
      try {
        SignedCMSMessage.Detached = ClearFormat;
        SignedCMSMessage.CreateNew(Source, 0, SBStreams.__Global.StreamSize(Source));
        k = CertStorage.Count - 1;
        i = 0;
        if (i <= k) {
          k++;
          do {
            // With a valid FSigningCertIndex a signature is added once, on the first pass.
            // Otherwise one signature is added for each certificate holding a private key.
            if (((FSigningCertIndex >= 0) && (i == 0)) || ((FSigningCertIndex < 0) && CertStorage[i].PrivateKeyExists)) {
              Signature = SignedCMSMessage[SignedCMSMessage.AddSignature()];
              Signature.DigestAlgorithm = DigestAlgorithm;
              // Builds a DER SEQUENCE (tag 48) of SEQUENCE entries, each holding an algorithm OID
              // (tag 6) and, for the RC2 entries, an INTEGER parameter (tag 2).
              capTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
              try {
                capTag.TagId = 48;
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_DES_EDE3_CBC;
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_RC2_CBC;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 2;
                capOidTag.Content = SBUtils.__Global.BytesOfString("\0\u0080");
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_AES128_CBC;
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_AES192_CBC;
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_AES256_CBC;
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_RC2_CBC;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 2;
                capOidTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)64);
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_DES_CBC;
                capEntryTag = ((SBASN1Tree.TElASN1ConstrainedTag)(capTag.GetField(capTag.AddField(true))));
                capEntryTag.TagId = 48;
                capOidTag = ((SBASN1Tree.TElASN1SimpleTag)(capEntryTag.GetField(capEntryTag.AddField(false))));
                capOidTag.TagId = 6;
                capOidTag.Content = (byte[])SBConstants.__Global.SB_OID_SHA1_RSA;
                j = 0;
                SBUtils.__Global.SetLength(ref capValue, 0);
                // SaveToBuffer is called twice: first with an empty buffer to get the required
                // length in j, then again after sizing capValue to j.
                capTag.SaveToBuffer(ref capValue, 0, ref j);
                SBUtils.__Global.SetLength(ref capValue, j);
                capTag.SaveToBuffer(ref capValue, 0, ref j);
              }
              finally {
                Temp = capTag;
                SBUtils.__Global.FreeAndNil(ref Temp);
                capTag = (SBASN1Tree.TElASN1ConstrainedTag)Temp;
              }
              // Appends one custom signed attribute with the S/MIME capabilities OID and the
              // encoded sequence as its only value.
              j = Signature.CustomSignedAttributes.Count;
              Signature.CustomSignedAttributes.Count = j + 1;
              Signature.CustomSignedAttributes[j] = (byte[])SBConstants.__Global.SB_OID_SMIME_CAPABILITIES;
              Signature.CustomSignedAttributes.get_Values(j).Add(capValue);
              SBUtils.__Global.ReleaseArray(ref capValue);
              if (FUseCAdES) {
                // The processor is bound to the current signature before OnSign fires, so the
                // subscriber works on that signature.
                Processor.Signature = Signature;
                DoSign(Processor);
              }
              else {
                if (!SBUtils.__Global.IsEmptyDateTime(EncoderSignTime)) {
                  Signature.SigningTime = SBUtils.__Global.DateTimeClone(EncoderSignTime);
                }
                else {
                  Signature.SigningTime = SBUtils.__Global.DateTimeUtcNow();
                }
                Signature.Sign(CertStorage[i], null);
              }
            }
          i++;
          } while (i != k);
        }
        // The message is saved only after every signature has been added.
        SignedCMSMessage.Save(Dest);
      }
      finally {
        Temp = Processor;
        SBUtils.__Global.FreeAndNil(ref Temp);
        Processor = (SBCAdES.TElCAdESSignatureProcessor)Temp;
      }
    }
    finally {
      Temp = SignedCMSMessage;
      SBUtils.__Global.FreeAndNil(ref Temp);
      SignedCMSMessage = (SBCMS.TElSignedCMSMessage)Temp;
    }
  }
  
  public static string GetDescription() {
    return MetaClass.Instance.GetDescription();
  }
  
  /// <summary>
  /// Read by Sign and CheckSignature at call time, so the flag must be set before signing or
  /// parsing.
  /// </summary>
  public bool UseCAdES {
    get {
      return FUseCAdES;
    }
    set {
      FUseCAdES = value;
    }
  }
  
  public event TSBSMimeCAdESSign OnSign {
    add {
      FOnSign = System.Delegate.Combine(FOnSign, value) as TSBSMimeCAdESSign;
    }
    remove {
      FOnSign = System.Delegate.Remove(FOnSign, value) as TSBSMimeCAdESSign;
    }
  }
  
  public event TSBSMimeCAdESValidate OnValidate {
    add {
      FOnValidate = System.Delegate.Combine(FOnValidate, value) as TSBSMimeCAdESValidate;
    }
    remove {
      FOnValidate = System.Delegate.Remove(FOnValidate, value) as TSBSMimeCAdESValidate;
    }
  }
  
  /// <summary>
  /// These four properties expose the results stored by the last CAdES check in CheckSignature.
  /// </summary>
  public SBCAdES.TSBCAdESSignatureValidity CAdESValidity {
    get {
      return FCAdESValidity;
    }
  }
  
  public int CAdESErrorCode {
    get {
      return FCAdESErrorCode;
    }
  }
  
  public SBX509.TSBCertificateValidity CAdESCertValidity {
    get {
      return FCAdESCertValidity;
    }
  }
  
  public int CAdESReason {
    get {
      return FCAdESReason;
    }
  }
  
  public override SBMIME.TElMessagePartHandler.MetaClass GetMetaClass() {
    return MetaClass.Instance;
  }
  
  /// <summary>
  /// Singleton factory through which the MIME registry identifies this handler type and creates its
  /// instances.
  /// </summary>
  public class MetaClass : SBSMIMECore.TElMessagePartHandlerSMime.MetaClass {
    
    public static readonly MetaClass Instance;
    
    protected MetaClass() {
    }
    
    static MetaClass() {
      Instance = new MetaClass();
    }
    
    public override string GetDescription() {
      return "SMIMECAdES";
    }

    public override System.Type ActualType() {
      return typeof(TElMessagePartHandlerSMimeCAdES);
    }

    /// <summary>
    /// Creates a handler with the given parameters; the constructor leaves UseCAdES false.
    /// </summary>
    public override object @new(object aParams) {
      return new TElMessagePartHandlerSMimeCAdES(aParams);
    }
    
  }
  
}
} // namespace
