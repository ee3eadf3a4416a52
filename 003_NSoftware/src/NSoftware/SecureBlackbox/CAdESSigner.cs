/*
 * Creates and extends CAdES signatures inside CMS signed messages: new signatures,
 * countersignatures, level upgrades, added timestamps, archival, and a two-stage asynchronous
 * flow. Each operation first reads its input from a file, a stream or a byte array. It then
 * creates or opens a TElSignedCMSMessage and wraps one of its signatures in a new
 * TElCAdESSignatureProcessor that SetupProcessor configures. It runs the call for the chosen level
 * or operation and writes the whole message through SaveMessage to the output file, the output
 * stream or OutputBytes. Timestamps come from TSP clients built once in the constructor and
 * pointed at TimestampServer by CreateTSPClient, while file-based timestamp requests and external
 * signing go back to the owner through handlers. Streams this class opens itself are freed after
 * each call, and streams supplied by the caller stay open.
 */
using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Holds all operation settings in fields that are read at call time, so they must be set before
/// the operation that uses them. The public operations named by sbx200jg (Sign, SignExternal,
/// Countersign, Upgrade, Archive, Timestamp and the async pair) are thin wrappers over
/// InternalSign, InternalUpdate or inline code.
/// </summary>
[sbx200jc("CAdESSigner", 281, "")]
public class CAdESSigner : sbx200ay
{
  /// <summary>
  /// Level codes that InternalSign, InternalUpdate and SignAsyncBegin switch on. Of the 22 codes,
  /// five need no timestamp: BES, EPES, BaselineB, ExtendedBES and ExtendedEPES. Those five are the
  /// only levels SignAsyncBegin accepts.
  /// </summary>
  private const int LevelBES = 1;
  private const int LevelEPES = 2;
  private const int LevelT = 3;
  private const int LevelC = 4;
  private const int LevelXType1 = 5;
  private const int LevelXType2 = 6;
  private const int LevelXLType1 = 7;
  private const int LevelXLType2 = 8;
  private const int LevelBaselineB = 9;
  private const int LevelBaselineT = 10;
  private const int LevelBaselineLT = 11;
  private const int LevelBaselineLTA = 12;
  /// <summary>
  /// LevelA appears only in IsTimestampedLevel and in the upgrade switch of InternalUpdate.
  /// InternalSign has no case for it, so signing directly at this level reaches its default branch
  /// with code 28311567.
  /// </summary>
  private const int LevelExtendedBES = 13;
  private const int LevelExtendedEPES = 14;
  private const int LevelExtendedT = 15;
  private const int LevelExtendedC = 16;
  private const int LevelExtendedXType1 = 17;
  private const int LevelExtendedXType2 = 18;
  private const int LevelExtendedXLType1 = 19;
  private const int LevelExtendedXLType2 = 20;
  private const int LevelExtendedA = 21;
  private const int LevelA = 22;

  /// <summary>
  /// Timestamp kinds for the Timestamp operation. InternalUpdate maps 1 to a signature timestamp, 7
  /// to a content timestamp, and 2 through 6 to validation timestamps of the matching
  /// TSBCMSTimestampType; any other value reaches the default branch.
  /// </summary>
  private const int TimestampSignature = 1;
  private const int TimestampESC = 2;
  private const int TimestampCertsAndCRLs = 3;
  private const int TimestampArchive = 4;
  private const int TimestampArchive2 = 5;
  private const int TimestampArchive3 = 6;
  private const int TimestampContent = 7;

  /// <summary>
  /// Values compared with ExternalCrypto.Method. A value of 1 selects rstCMS in SetupProcessor and
  /// asmPKCS7 in SignAsyncBegin, and 0 selects rstPKCS1 and asmPKCS1; anything else goes to the
  /// error branch in both places.
  /// </summary>
  private const int AsyncSignMethodPKCS1 = 0;
  private const int AsyncSignMethodPKCS7 = 1;
  /// <summary>
  /// ExternalCrypto.Mode values for which ExternalSignHash routes the request and the answer
  /// through sbx200kj.a. Mode 4 also makes SignAsyncBegin serialize with the JSON encoding, and it
  /// sets the flag passed to sbx200k9.a in SignAsyncEnd and ExtractAsyncData.
  /// </summary>
  private const int ExternalCryptoModeDCAuth = 3;
  private const int ExternalCryptoModeDCAuthJSON = 4;

  protected sbx200jy onExternalSign;
  /// <summary>
  /// Set only when the constructor's owner argument is an sbx200aw. While it is null,
  /// HandleTimestampNeeded and HandleTLSCertValidate do nothing and ExternalSignHash returns at
  /// once.
  /// </summary>
  protected sbx200aw owner;
  /// <summary>
  /// Input source. CheckInputAndOutput validates the file, stream and byte settings, and
  /// OpenInputStream picks from them with the file first, then the stream, then the bytes. The
  /// data* trio supplies separate content for a detached message and is picked by OpenDataStream in
  /// the same way.
  /// </summary>
  protected string inputFile;
  protected string outputFile;
  protected string dataFile;
  protected System.IO.Stream inputStream;
  protected System.IO.Stream outputStream;
  protected System.IO.Stream dataStream;
  protected byte[] inputBytes;
  /// <summary>
  /// Written only in SaveMessage's MemoryStream branch. InternalSign, InternalUpdate and
  /// SignAsyncBegin reset it before doing any work.
  /// </summary>
  protected byte[] outputBytes;
  protected byte[] dataBytes;
  protected string tempPath;
  /// <summary>
  /// The setter frees the previous object, creates a new sbx200w and has the assigned value's
  /// NativeCertificate Clone into it, so this field never refers to the caller's object. cj frees
  /// it.
  /// </summary>
  protected sbx200w signingCertificate;
  /// <summary>
  /// signingChainStorage is the collection this class owns, and SetupProcessor passes it to
  /// sbx200kk.a. signingChain either points at it or is null, which is why cj frees only the
  /// storage.
  /// </summary>
  protected sbx200u signingChainStorage;
  protected sbx200u signingChain;
  protected string hashAlgorithm;
  protected System.DateTime claimedSigningTime;
  protected string timestampServer;
  /// <summary>
  /// Selects the existing signature that countersigning, Upgrade, Archive, Timestamp and
  /// SignAsyncEnd act on. Each checks it against SignatureCount and accepts 0 to SignatureCount -
  /// 1. Adding a new top-level signature to an existing message ignores it.
  /// </summary>
  protected int signatureIndex;
  protected string contentType;
  protected sbx200az signedAttributes;
  protected sbx200az unsignedAttributes;
  /// <summary>
  /// Network objects created once in the constructor and reused by every operation. httpTSPClient
  /// sends through httpsClient, and fileTSPClient hands its requests to HandleTimestampNeeded.
  /// </summary>
  protected SBHTTPTSPClient.TElHTTPTSPClient httpTSPClient;
  protected SBTSPClient.TElFileTSPClient fileTSPClient;
  protected SBHTTPSClient.TElHTTPSClient httpsClient;
  protected string policyID;
  /// <summary>
  /// The policy fields feed only the EPES variants (CreateEPES, CreateExtendedEPES and their async
  /// forms). policyHash is held as bytes and converted at the PolicyHash accessors.
  /// </summary>
  protected byte[] policyHash;
  protected string policyHashAlgorithm;
  protected string policyURI;
  protected string policyUNOrganization;
  protected int[] policyUNNumbers;
  protected string policyExplicitText;
  protected sbx200ab externalCrypto;
  protected string profile;
  /// <summary>
  /// When usePSS is set, InternalSign passes schemeParams and hashAlgorithm with the certificate to
  /// sbx200kj.a before signing. The o override also writes usePSS onto each signature.
  /// </summary>
  protected string schemeParams;
  protected bool usePSS;
  protected string asyncDocumentID;
  /// <summary>
  /// inputIsHash sets ContentIsHash only when InternalSign creates a new message. asyncDocumentID
  /// goes out in the pre-sign parameters and is passed again when a reply is read.
  /// </summary>
  protected bool inputIsHash;
  /// <summary>
  /// HandleTimestampNeeded clears this field before notifying the owner. cc can set it by name,
  /// which lets a notification handler supply the response during that same call.
  /// </summary>
  protected string timestampResponse;

  /// <summary>
  /// Lets any class-typed field go through sbx200jo.a by reference. The value is placed in an
  /// object variable, passed, and whatever reference comes back is cast into the caller's variable.
  /// </summary>
  private static void FreeAndNil<T>(ref T obj) where T : class
  {
    object instance = obj;
    sbx200jo.a(ref instance);
    obj = (T)instance;
  }

  /// <summary>
  /// Returns true for the 17 codes that involve a timestamp, and false for the other five and for
  /// any unknown code. The sign and update paths use it to demand a timestamp server before opening
  /// any stream.
  /// </summary>
  private static bool IsTimestampedLevel(int level)
  {
    switch (level)
    {
      case LevelT:
      case LevelC:
      case LevelXType1:
      case LevelXType2:
      case LevelXLType1:
      case LevelXLType2:
      case LevelBaselineT:
      case LevelBaselineLT:
      case LevelBaselineLTA:
      case LevelExtendedT:
      case LevelExtendedC:
      case LevelExtendedXType1:
      case LevelExtendedXType2:
      case LevelExtendedXLType1:
      case LevelExtendedXLType2:
      case LevelExtendedA:
      case LevelA:
        return true;
      default:
        return false;
    }
  }

  /// <summary>
  /// Validates the source and sink settings before any stream is opened. Each check pairs a
  /// condition with an error code and message: no input at all, an input file together with an
  /// input stream, a named input file missing on disk, and an output file together with an output
  /// stream. Input bytes together with an input stream pass every check, and OpenInputStream then
  /// uses the stream. Data sources are not checked here.
  /// </summary>
  private void CheckInputAndOutput()
  {
    if (sbx200jo.y(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0))
      sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");

    if (!sbx200jo.y(inputFile) && inputStream != null)
      sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");

    if (!sbx200jo.y(inputFile) && !System.IO.File.Exists(inputFile))
      sbx200jo.b(28311553, "The input file does not exist");

    if (!sbx200jo.y(outputFile) && outputStream != null)
      sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
  }

  /// <summary>
  /// Only a stream created here from the file or the bytes belongs to this class. Callers compare
  /// the result with inputStream by reference and free it only when they differ.
  /// </summary>
  private Stream OpenInputStream()
  {
    Stream result;
    if (!sbx200jo.y(inputFile))
      result = sbx200ki.e(inputFile);
    else if (inputStream == null)
      result = sbx200ki.b(inputBytes);
    else
      result = inputStream;
    return result;
  }

  /// <summary>
  /// Returns null when no data file, no data stream and no non-empty dataBytes are set.
  /// InternalSign turns a null result into Detached = false for an opened message.
  /// </summary>
  private Stream OpenDataStream()
  {
    Stream result;
    if (!sbx200jo.y(dataFile))
      result = sbx200ki.e(dataFile);
    else if (dataStream == null)
    {
      if (dataBytes != null && dataBytes.Length != 0)
        result = sbx200ki.b(dataBytes);
      else
        result = null;
    }
    else
      result = dataStream;
    return result;
  }

  /// <summary>
  /// The target is the output file, the caller's outputStream, or a MemoryStream whose contents
  /// become OutputBytes. The finally block fills OutputBytes in the MemoryStream case and frees
  /// whichever stream this method created, while a caller-supplied outputStream stays open.
  /// </summary>
  private void SaveMessage(SBCMS.TElSignedCMSMessage message)
  {
    Stream outStream;
    if (!sbx200jo.y(outputFile))
      outStream = sbx200ki.d(outputFile);
    else if (outputStream == null)
      outStream = new MemoryStream();
    else
      outStream = outputStream;
    try
    {
      a(0, "CAdESSigner.BeforeSaveCMSMessage.SignedCMSMessage", message);
      message.Save(outStream);
    }
    finally
    {
      if (sbx200jo.y(outputFile) && outputStream == null)
        outputBytes = sbx200ki.b(outStream);
      if (outStream != null && outStream != outputStream)
        FreeAndNil(ref outStream);
    }
  }

  protected SBTSPClient.TElCustomTSPClient CreateTSPClient(string url)
  {
    SBTSPClient.TElCustomTSPClient result = null;

    if (SBStrUtils.__Global.StringStartsWith(url, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
    {
      httpTSPClient.URL = url;
      if (!string.IsNullOrEmpty(awt))
        httpTSPClient.HashAlgorithm = sbx200kj.e(awt);
      else
        httpTSPClient.HashAlgorithm = sbx200kj.e(hashAlgorithm);
      if (!string.IsNullOrEmpty(awu))
        httpTSPClient.ReqPolicy = SBStrUtils.__Global.StrToOID(awu);
      // httpsClient goes to sbx200m9.a with the current SocketSettings, Proxy and TLSSettings, and
      // am is called again, on every timestamped operation rather than only at construction.
      sbx200m9.a(httpsClient, SocketSettings, Proxy, TLSSettings, "");
      am(httpsClient);
      result = httpTSPClient;
    }
    else if (SBStrUtils.__Global.StringStartsWith(url, "virtual://", true))
    {
      if (!string.IsNullOrEmpty(awu))
        fileTSPClient.ReqPolicy = SBStrUtils.__Global.StrToOID(awu);
      if (!string.IsNullOrEmpty(awt))
        sbx200kj.a(fileTSPClient, url, awt);
      else
        sbx200kj.a(fileTSPClient, url, hashAlgorithm);
      result = fileTSPClient;
    }
    else
      sbx200jo.b(1048584, "Unsupported timestamp type");

    return result;
  }

  /// <summary>
  /// Copies validation settings from awg and the aw* fields onto the processor, gives it trusted
  /// certificates, and subscribes this signer's handlers. Each of the three callers creates a new
  /// processor per operation and frees it afterwards, so the four subscriptions do not pile up.
  /// With external set, the remote signature type follows ExternalCrypto.Method, hash calculation
  /// follows externalCrypto, and OnRemoteSign is routed to HandleRemoteSign.
  /// </summary>
  protected void SetupProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool external)
  {
    processor.ForceCompleteChainValidation = awg.ForceCompleteChainValidation;
    processor.IgnoreChainValidationErrors = awg.IgnoreChainValidationErrors;

    processor.DeepTimestampValidation = awh;
    processor.DeepCountersignatureValidation = awi;
    processor.AllowPartialValidationInfo = awj;
    processor.SkipValidationTimestampedSignatures = awk;
    processor.ReportInvalidTimestamps = awl;
    processor.AddReferenceToSigningCert = awm;
    processor.AddReferencesToIrrevocableCerts = awn;
    processor.AddReferencesToAllUsedCertsAndRevInfo = awo;
    processor.UseArchivalTimestampV3 = awp;

    // Any non-zero RevocationCheck value turns revocation checking on, and zero turns it off.
    processor.PerformRevocationCheck = (awg.RevocationCheck != 0);

    processor.OfflineMode = awg.OfflineMode;
    processor.GracePeriod = awg.GracePeriod;

    // NativeTrustedCertificates is read only after awg.cf and the sbx200kk.a call on
    // signingChainStorage. Keep that order when moving lines, so anything those calls contribute
    // is in place when it is read.
    awg.cf();
    sbx200kk.a(signingChainStorage, awq, true);
    processor.TrustedCertificates = awg.NativeTrustedCertificates;

    processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(this.a);
    processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.a);
    processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(this.a);
    processor.OnBeforeAddValidationTimestamp += new SBCAdES.TSBCAdESBeforeAddValidationTimestampEvent(this.a);

    if (external)
    {
      if (ExternalCrypto.Method == AsyncSignMethodPKCS7)
        processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
      else if (ExternalCrypto.Method == AsyncSignMethodPKCS1)
        processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
      else
        sbx200jo.b(1048578, "Unsupported async sign method");

      processor.RemoteSigningParams.ExternalHashCalculation = externalCrypto.ExternalHashCalculation;
      processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(this.HandleRemoteSign);
      processor.RemoteSigningMode = true;
    }

    // awg.ce and ConnectionInfo.ah run last, after the event and remote-signing setup, on both the
    // external and the local path.
    awg.ce();
    awg.ConnectionInfo.ah();
  }

  /// <summary>
  /// Shared body of Sign, SignExternal, Countersign and CountersignExternal. Modes a and b (from
  /// Sign) build a new message over the input, and b makes it detached. Mode c (Countersign with
  /// addSignature false) opens the input message and countersigns the signature at signatureIndex.
  /// Mode d opens it and adds another top-level signature. The checks run before any stream is
  /// opened.
  /// </summary>
  protected void InternalSign(sbx200re mode, int level, bool external)
  {
    CheckInputAndOutput();

    if (signingCertificate == null)
      sbx200jo.b(1048578, "No signing certificate is provided");

    // External signing skips the private-key check because HandleRemoteSign produces the signature
    // value instead.
    if (!external && !signingCertificate.NativeCertificate.PrivateKeyExists)
      sbx200jo.b(1048581, "The certificate does not have an associated private key");

    // Every timestamped level, a countersignature's too, needs a timestamp server.
    if (sbx200jo.y(timestampServer) && IsTimestampedLevel(level))
      sbx200jo.b(1048578, "No timestamp server specified");

    // Only SaveMessage sets OutputBytes, so a call that fails before saving leaves this reset
    // value instead of an earlier result.
    outputBytes = sbx200jo.h();

    Stream inStream = OpenInputStream();
    Stream dataIn = null;
    try
    {
      SBCMS.TElSignedCMSMessage message = new SBCMS.TElSignedCMSMessage();
      try
      {
        message.UseUndefSize = awr;
        a(0, "CAdESSigner.BeforeCreateSignature.SignedCMSMessage", message);

        SBCMS.TElCMSSignature sig;
        int index;
        if (mode == sbx200re.a || mode == sbx200re.b)
        {
          // The whole input, from offset 0 to inStream.Length, becomes the content. Reading Length
          // throws on a .NET stream that does not support seeking.
          message.CreateNew(inStream, 0L, inStream.Length);
          message.Content.ContentIsHash = inputIsHash;
          message.Detached = (mode == sbx200re.b);
          index = message.AddSignature();
          sig = message[index];
        }
        else
        {
          dataIn = OpenDataStream();
          // For an existing message, the data stream, if there is one, supplies detached content,
          // and the message is marked detached only when such a stream was found.
          message.Open(inStream, dataIn, 0L, 0L);
          message.Detached = (dataIn != null);

          if (mode == sbx200re.c)
          {
            // Valid indexes run from 0 to SignatureCount - 1; for example, with two signatures an
            // index of 2 is rejected with code 28311566.
            if (signatureIndex < 0 || signatureIndex >= message.SignatureCount)
              sbx200jo.b(28311566, "Signature index is out of bounds");
            index = message[signatureIndex].AddCountersignature();
            sig = message[signatureIndex][index];
          }
          else
          {
            index = message.AddSignature();
            sig = message[index];
          }
        }

        SBCAdES.TElCAdESSignatureProcessor sp = new SBCAdES.TElCAdESSignatureProcessor(sig);
        try
        {
          SetupProcessor(sp, external);
          // The signing time is assigned even when claimedSigningTime holds the constructor's
          // empty value, while the o override later assigns it only when IsEmptyDateTime is false.
          sig.DigestAlgorithm = sbx200kj.e(hashAlgorithm);
          sig.SigningTime = claimedSigningTime;
          a(signedAttributes, sig.CustomSignedAttributes, true);
          a(unsignedAttributes, sig.CustomUnsignedAttributes, true);

          // Runs only for synchronous signing, before the processor call, and only when usePSS is
          // set and the certificate object is present.
          if (usePSS && (signingCertificate.NativeCertificate != null))
            sbx200kj.a(signingCertificate.NativeCertificate, schemeParams, hashAlgorithm);

          SBTSPClient.TElCustomTSPClient tsp;
          // A TSP client is built whenever a server is set, even for levels that never use it. An
          // unsupported server scheme therefore makes BES signing fail as well.
          if (!sbx200jo.y(timestampServer))
            tsp = CreateTSPClient(timestampServer);
          else
            tsp = null;

          a(0, "CAdESSigner.BeforeSign.SignatureProcessor", sp);
          a(0, "CAdESSigner.BeforeSign.CMSSignature", sig);

          // When the sbx200jo.y test on contentType holds, EmptyArray is passed instead of parsing
          // with StrToOID; policyID below follows the same pattern.
          byte[] contentTypeOID;
          if (sbx200jo.y(contentType))
            contentTypeOID = SBUtils.__Global.EmptyArray();
          else
            contentTypeOID = SBStrUtils.__Global.StrToOID(contentType);

          byte[] policyOID;
          if (sbx200jo.y(policyID))
            policyOID = SBUtils.__Global.EmptyArray();
          else
            policyOID = SBStrUtils.__Global.StrToOID(policyID);

          SBX509.TElX509Certificate cert = signingCertificate.NativeCertificate;

          // Each level maps to one processor call. X and XL levels pass the same tsp twice, so
          // both of their timestamps come from one server. BaselineLTA takes neither awq nor a
          // content type, ExtendedA takes no content type, and the EPES variants add the policy
          // fields.
          switch (level)
          {
            case LevelBES:
              sp.CreateBES(cert, awq, contentTypeOID);
              break;
            case LevelEPES:
              sp.CreateEPES(cert, awq, contentTypeOID, policyOID, sbx200kj.e(policyHashAlgorithm), policyHash, policyURI, policyUNOrganization, policyUNNumbers, policyExplicitText);
              break;
            case LevelT:
              sp.CreateT(cert, awq, contentTypeOID, tsp);
              break;
            case LevelC:
              // The last argument is the negation of aws; UpgradeToC in InternalUpdate receives
              // the same value.
              sp.CreateC(cert, awq, contentTypeOID, tsp, !aws);
              break;
            case LevelXType1:
              sp.CreateXType1(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelXType2:
              sp.CreateXType2(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelXLType1:
              sp.CreateXLType1(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelXLType2:
              sp.CreateXLType2(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelBaselineB:
              sp.CreateBaselineB(cert, awq, contentTypeOID);
              break;
            case LevelBaselineT:
              sp.CreateBaselineT(cert, awq, contentTypeOID, tsp);
              break;
            case LevelBaselineLT:
              sp.CreateBaselineLT(cert, awq, contentTypeOID, tsp);
              break;
            case LevelBaselineLTA:
              sp.CreateBaselineLTA(cert, tsp, tsp);
              break;
            case LevelExtendedBES:
              sp.CreateExtendedBES(cert, awq, contentTypeOID);
              break;
            case LevelExtendedEPES:
              sp.CreateExtendedEPES(cert, awq, contentTypeOID, policyOID, sbx200kj.e(policyHashAlgorithm), policyHash, policyURI, policyUNOrganization, policyUNNumbers, policyExplicitText);
              break;
            case LevelExtendedT:
              sp.CreateExtendedT(cert, awq, contentTypeOID, tsp);
              break;
            case LevelExtendedC:
              sp.CreateExtendedC(cert, awq, contentTypeOID, tsp, !aws);
              break;
            case LevelExtendedXType1:
              sp.CreateExtendedXType1(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelExtendedXType2:
              sp.CreateExtendedXType2(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelExtendedXLType1:
              sp.CreateExtendedXLType1(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelExtendedXLType2:
              sp.CreateExtendedXLType2(cert, awq, contentTypeOID, tsp, tsp);
              break;
            case LevelExtendedA:
              sp.CreateExtendedA(cert, awq, tsp, tsp);
              break;
            default:
              sbx200jo.b(28311567, "Unsupported signature level");
              break;
          }
        }
        finally
        {
          FreeAndNil(ref sp);
        }

        // Saving happens only after the level call returns. An exception inside the switch skips
        // SaveMessage and leaves OutputBytes at its reset value.
        SaveMessage(message);
      }
      finally
      {
        FreeAndNil(ref message);
      }
    }
    finally
    {
      // Only streams opened here from files or bytes are freed. Caller streams are compared by
      // reference and left open.
      if (inStream != null && inStream != inputStream)
        FreeAndNil(ref inStream);
      if (dataIn != null && dataIn != dataStream)
        FreeAndNil(ref dataIn);
    }
  }

  /// <summary>
  /// Shared body of Upgrade (a), Archive (b for baseline, c for extended) and Timestamp (d). It
  /// always opens the existing message with any data stream, works on the signature at
  /// signatureIndex, and saves the whole message again. level matters only for a, and timestampType
  /// only for d.
  /// </summary>
  protected void InternalUpdate(sbx200rf operation, int level, int timestampType)
  {
    CheckInputAndOutput();

    // A server is required for every operation except an upgrade to a non-timestamped level, which
    // the next check rejects. For example, Upgrade to BES with no server skips this check because
    // IsTimestampedLevel(1) is false, and it then fails below with 28311568.
    if (sbx200jo.y(timestampServer) && (
      (operation == sbx200rf.a && IsTimestampedLevel(level)) ||
      operation == sbx200rf.d || operation == sbx200rf.b || operation == sbx200rf.c))
      sbx200jo.b(1048578, "No timestamp server specified");

    if (operation == sbx200rf.a && !IsTimestampedLevel(level))
      sbx200jo.b(28311568, "Cannot upgrade to the specified signature level");

    outputBytes = sbx200jo.h();

    Stream inStream = OpenInputStream();
    Stream dataIn = null;
    try
    {
      SBCMS.TElSignedCMSMessage message = new SBCMS.TElSignedCMSMessage();
      try
      {
        message.UseUndefSize = awr;
        a(0, "CAdESSigner.BeforeOpenCMSMessage.SignedCMSMessage", message);

        dataIn = OpenDataStream();
        message.Open(inStream, dataIn, 0L, 0L);

        if (signatureIndex < 0 || signatureIndex >= message.SignatureCount)
          sbx200jo.b(28311566, "Signature index is out of bounds");

        SBCMS.TElCMSSignature sig = message[signatureIndex];
        SBCAdES.TElCAdESSignatureProcessor sp = new SBCAdES.TElCAdESSignatureProcessor(sig);
        try
        {
          // Passing false means no remote-signing handler is attached, so updates never call
          // ExternalSignHash.
          SetupProcessor(sp, false);
          // The custom attributes are set again on the existing signature before the processor
          // runs, so the current settings apply to what it adds. Its digest algorithm and signing
          // time stay as they were signed.
          a(signedAttributes, sig.CustomSignedAttributes, true);
          a(unsignedAttributes, sig.CustomUnsignedAttributes, true);

          SBTSPClient.TElCustomTSPClient tsp;
          if (!sbx200jo.y(timestampServer))
            tsp = CreateTSPClient(timestampServer);
          else
            tsp = null;

          a(0, "CAdESSigner.BeforeUpdate.SignatureProcessor", sp);
          a(0, "CAdESSigner.BeforeUpdate.CMSSignature", sig);

          try
          {
            // Baseline and extended codes share a base call where the processor has one for both,
            // so BaselineT and ExtendedT both go to UpgradeToT. BaselineLT, BaselineLTA, ExtendedA
            // and A have their own calls, and the BaselineLT and A calls take a single client.
            if (operation == sbx200rf.a)
            {
              switch (level)
              {
                case LevelT:
                case LevelBaselineT:
                case LevelExtendedT:
                  sp.UpgradeToT(tsp);
                  break;
                case LevelC:
                case LevelExtendedC:
                  sp.UpgradeToC(tsp, !aws);
                  break;
                case LevelXType1:
                case LevelExtendedXType1:
                  sp.UpgradeToXType1(tsp, tsp);
                  break;
                case LevelXType2:
                case LevelExtendedXType2:
                  sp.UpgradeToXType2(tsp, tsp);
                  break;
                case LevelXLType1:
                case LevelExtendedXLType1:
                  sp.UpgradeToXLType1(tsp, tsp);
                  break;
                case LevelXLType2:
                case LevelExtendedXLType2:
                  sp.UpgradeToXLType2(tsp, tsp);
                  break;
                case LevelBaselineLT:
                  sp.UpgradeToBaselineLT(tsp);
                  break;
                case LevelBaselineLTA:
                  sp.UpgradeToBaselineLTA(tsp, tsp);
                  break;
                case LevelExtendedA:
                  sp.UpgradeToExtendedA(tsp, tsp);
                  break;
                case LevelA:
                  sp.UpgradeToA(tsp);
                  break;
                default:
                  sbx200jo.b(1048577, "Unsupported signature level");
                  break;
              }
            }
            else if (operation == sbx200rf.b)
              sp.ArchiveBaseline(tsp);
            else if (operation == sbx200rf.c)
              sp.ArchiveExtended(tsp);
            else if (operation == sbx200rf.d)
            {
              // ts starts at -1, and a negative index returned from any of the Add calls ends in
              // the Timestamping failed error.
              int ts = -1;
              switch (timestampType)
              {
                case TimestampSignature:
                  ts = sig.AddTimestamp(tsp);
                  break;
                case TimestampESC:
                  ts = sig.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtESC);
                  break;
                case TimestampCertsAndCRLs:
                  ts = sig.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
                  break;
                case TimestampArchive:
                  ts = sig.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtArchive);
                  break;
                case TimestampArchive2:
                  ts = sig.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtArchive2);
                  break;
                case TimestampArchive3:
                  ts = sig.AddValidationTimestamp(tsp, SBCMS.TSBCMSTimestampType.cvtArchive3);
                  break;
                case TimestampContent:
                  ts = sig.AddContentTimestamp(tsp);
                  break;
                default:
                  sbx200jo.b(1048577, "Unsupported timestamp type");
                  break;
              }
              if (ts < 0)
                sbx200jo.b(28311555, "Timestamping failed");
            }
          }
          catch (sbx200n)
          {
            throw;
          }
          catch (System.Exception e)
          {
            sbx200ki.a(e);
          }
        }
        finally
        {
          FreeAndNil(ref sp);
        }

        // The save runs only when the operation finished without an exception, and it writes the
        // whole message, not just the changed signature.
        SaveMessage(message);
      }
      finally
      {
        FreeAndNil(ref message);
      }
    }
    finally
    {
      if (inStream != null && inStream != inputStream)
        FreeAndNil(ref inStream);
      if (dataIn != null && dataIn != dataStream)
        FreeAndNil(ref dataIn);
    }
  }

  /// <summary>
  /// The processor calls this during external signing. The sender is cast to a processor when
  /// possible, so that ExternalSignHash can read its remote-signing and PSS settings, and the
  /// result is written back through the ref parameter.
  /// </summary>
  protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
  {
    SBCAdES.TElCAdESSignatureProcessor processor;
    if (sender is SBCAdES.TElCAdESSignatureProcessor)
      processor = sender as SBCAdES.TElCAdESSignatureProcessor;
    else
      processor = null;

    signedHash = this.ExternalSignHash(processor, hash);
  }

  /// <summary>
  /// Connects fileTSPClient to the owner. The request is read into a buffer sized from
  /// request.Length, converted by sbx200jo.b and sent as a TimestampRequest notification.
  /// timestampResponse is cleared first, so a value left from an earlier request is never reused.
  /// If the handler sets the field, for example through the TimestampResponse name in cc, it is
  /// converted by sbx200jo.e and written to response. success stays false when nothing was set or
  /// when the conversion or the write throws.
  /// </summary>
  protected void HandleTimestampNeeded(object sender, Stream request, Stream response, ref bool success)
  {
    byte[] reqData = null;
    success = false;

    // Length is cast to int, so the request must fit in an int-sized buffer. Position is set to 0
    // so the read starts at the first byte, wherever the stream was left.
    SBUtils.__Global.SetLength(ref reqData, (int)request.Length);
    request.Position = 0L;

    int reqLength = (reqData != null) ? reqData.Length : 0;
    request.Read(reqData, 0, reqLength);

    string reqDataStr = sbx200jo.b(reqData, 0, reqLength);

    timestampResponse = "";

    if (owner != null)
      owner.FireNotification("TimestampRequest", reqDataStr);
    if (!string.IsNullOrEmpty(timestampResponse))
    {
      try
      {
        byte[] respData = sbx200jo.e(timestampResponse);
        response.Write(respData, 0, (respData != null) ? respData.Length : 0);
        success = true;
      }
      catch (System.Exception)
      {
      }
    }
  }

  /// <summary>
  /// accept is an array, so the owner's handler can write its decision into the same array the
  /// caller holds.
  /// </summary>
  protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
  {
    if (owner != null)
      owner.FireTLSCertValidate(serverHost, serverIP, accept);
  }

  /// <summary>
  /// Asks the owner to sign the hash through FireExternalSign and returns the answer as bytes.
  /// Without an owner it returns the sbx200jo.h() value at once, and without a processor hashAlg
  /// and scheme are sent as empty strings.
  /// </summary>
  protected byte[] ExternalSignHash(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash)
  {
    byte[] result;
    if (owner == null)
    {
      result = sbx200jo.h();
      return result;
    }

    try
    {
      string[] ansArr;

      string scheme = "";
      string hashAlg = "";
      if (processor != null)
      {
        hashAlg = hashAlgorithm;
        // When ExternalHashCalculation is true the scheme text starts with InputIsHash=0,
        // otherwise with InputIsHash=1. For example, a non-PSS signature with
        // ExternalHashCalculation false gives InputIsHash=1;Scheme=PKCS1.
        if (processor.RemoteSigningParams.ExternalHashCalculation)
          scheme = "InputIsHash=0";
        else
          scheme = "InputIsHash=1";
        if (processor.Signature.UsePSS)
        {
          scheme += ";Scheme=PSS";
          // For PSS, the text returned by sbx200kj.a for the signing certificate is appended right
          // after ;Scheme=PSS.
          scheme += sbx200kj.a(signingCertificate.NativeCertificate);
        }
        else
          scheme += ";Scheme=PKCS1";
      }

      int hashLength = (hash != null) ? hash.Length : 0;
      string inputString;
      // In modes 3 and 4, the encoded hash goes through sbx200kj.a together with externalCrypto,
      // hashAlg and scheme before it reaches the owner, and the answer goes through sbx200kj.a
      // again afterwards. Other modes send the encoded hash and decode the answer directly.
      if (externalCrypto.Mode == ExternalCryptoModeDCAuth || externalCrypto.Mode == ExternalCryptoModeDCAuthJSON)
        inputString = sbx200kj.a(externalCrypto, "", hashAlg, scheme, sbx200jo.b(hash, 0, hashLength));
      else
        inputString = sbx200jo.b(hash, 0, hashLength);
      // The owner's handler fills ansArr during FireExternalSign, and its content is read back
      // through sbx200jo.a after the call.
      ansArr = sbx200jo.p("");

      owner.FireExternalSign("", hashAlg, scheme, inputString, ansArr);

      if (externalCrypto.Mode == ExternalCryptoModeDCAuth || externalCrypto.Mode == ExternalCryptoModeDCAuthJSON)
        result = sbx200jo.e(sbx200kj.a(externalCrypto, sbx200jo.a(ansArr)));
      else
        result = sbx200jo.e(sbx200jo.a(ansArr));
    }
    catch (System.Exception)
    {
      // Any exception, including one thrown by the owner's handler, yields the same sbx200jo.h()
      // value as a missing owner instead of propagating.
      result = sbx200jo.h();
    }

    return result;
  }

  /// <summary>
  /// Walks 18 single-bit masks, 1, 2, 4 and so on up to 131072 (2 to the 17th). For each one,
  /// UpdateSigningOption sets or clears that bit of the signature's SigningOptions according to the
  /// signer's awv and aww masks. Bits that appear in neither mask keep their current value, and a
  /// null signature makes this a no-op.
  /// </summary>
  protected void ApplySigningOptions(SBCMS.TElCMSSignature signature)
  {
    SigningOptionsContext context = new SigningOptionsContext();
    context.Signer = this;
    context.Signature = signature;
    if (context.Signature != null)
    {
      for (int option = 1; option <= 131072; option <<= 1)
        UpdateSigningOption(ref context, option);
    }
  }

  /// <summary>
  /// In o this runs after ApplySigningOptions, so with the profile ECDSS the bit with value 8 is
  /// cleared even when awv asked for it. The string comparison is exact and case-sensitive.
  /// </summary>
  protected void ApplyProfile(SBCMS.TElCMSSignature signature)
  {
    if (profile == "ECDSS")
      signature.SigningOptions = signature.SigningOptions & ~8;
  }

  /// <summary>
  /// Runs the base behaviour first, then adjusts the signature: the claimed signing time only when
  /// one is set, then the signing options, the profile and UsePSS. This order matters because
  /// ApplyProfile can undo a bit that ApplySigningOptions set.
  /// </summary>
  protected override void o(SBCAdES.TElCAdESSignatureProcessor processor, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
  {
    base.o(processor, signature, certificate, chain);
    if (signature == null) {
      return;
    }

    if (!SBUtils.__Global.IsEmptyDateTime(claimedSigningTime))
      signature.SigningTime = claimedSigningTime;

    ApplySigningOptions(signature);
    ApplyProfile(signature);
    signature.UsePSS = usePSS;
  }

  /// <summary>
  /// After the base handling, only the signing-option bits are reapplied to the signature. Signing
  /// time, profile and PSS are left as they are.
  /// </summary>
  protected override void p(SBCAdES.TElCAdESSignatureProcessor processor, SBCMS.TElCMSSignature signature, SBCMS.TSBCMSTimestampType timestampType, SBTSPClient.TElCustomTSPClient tspClient)
  {
    base.p(processor, signature, timestampType, tspClient);
    if (signature != null)
    {
      ApplySigningOptions(signature);
    }
  }

  #region Property access methods

  /// <summary>
  /// Single-letter accessor pairs behind the named properties below. Most read or write one field
  /// directly, and the ones with conversions carry their own comments.
  /// </summary>
  public string c()
  {
      string result = this.contentType;
      return result;
  }

  public void b(string value)
  {
    this.contentType = value;
  }


  public string e()
  {
      string result = this.policyUNOrganization;
      return result;
  }

  public void c(string value)
  {
    this.policyUNOrganization = value;
  }


  /// <summary>
  /// Builds the UN numbers as text by appending a comma and then each number, so {3, 7} first
  /// becomes ,3,7. The final call is given result.Length - 1 as its count, one less than the built
  /// text, which accounts for that leading comma.
  /// </summary>
  public string f()
  {
    string result = "";
    int count = (policyUNNumbers != null) ? policyUNNumbers.Length : 0;
    for (int i = 0; i < count; i++)
      result = result + "," + sbx200jo.a(policyUNNumbers[i]);

    if (!string.IsNullOrEmpty(result))
      result = sbx200jo.a(result, sbx200jo.k() + 1, result.Length - 1);
    return result;
  }

  /// <summary>
  /// Parses text into policyUNNumbers, growing the array by one element per piece. Each pass looks
  /// for a comma. If its position i is at or past sbx200jo.k(), the text before it becomes ss and
  /// the text after it becomes the remaining s; otherwise the whole of s is the last piece. Each
  /// piece is converted by sbx200jo.i. The cc path parses the same setting through SignerClassInfo
  /// instead.
  /// </summary>
  public void d(string value)
  {
    string s, ss;
    int i, sl, len;
    int[] res = null;

    res = sbx200jo.a(res, 0);

    s = value;
    while (!string.IsNullOrEmpty(s))
    {
      i = sbx200jo.a(s, ",");
      if (i >= sbx200jo.k())
      {
        ss = sbx200jo.a(s, sbx200jo.k(), i - sbx200jo.k());
        s = sbx200jo.a(s, i + 1);
      }
      else
      {
        ss = s;
        s = "";
      }
      sl = sbx200jo.i(ss);
      len = (res != null) ? res.Length : 0;
      res = sbx200jo.a(res, len + 1);
      res[len] = sl;
    }

    policyUNNumbers = res;
  }


  public string g()
  {
      string result = this.policyExplicitText;
      return result;
  }

  public void e(string value)
  {
    this.policyExplicitText = value;
  }


  public string h()
  {
      string result = this.tempPath;
      return result;
  }

  public void f(string value)
  {
    this.tempPath = value;
  }


  public string j()
  {
      string result = this.asyncDocumentID;
      return result;
  }

  public void g(string value)
  {
    this.asyncDocumentID = value;
  }


  public string k()
  {
      string result = this.profile;
      return result;
  }

  public void h(string value)
  {
    this.profile = value;
  }

  /// <summary>
  /// Reads a setting by name, compared case-insensitively under the invariant culture. Names not
  /// listed fall through to base.cb, so the base class's names keep working. ContentType and
  /// TempPath go through their properties, the rest read fields directly, and
  /// SignerClassInfo.Instance formats every value.
  /// </summary>
  protected override string cb(string name)
  {
    string result;
    if (string.Equals(name, ("ContentType"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(ContentType);
    else if (string.Equals(name, ("PolicyUNOrganization"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(policyUNOrganization);
    else if (string.Equals(name, ("PolicyUNNumbers"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(policyUNNumbers);
    else if (string.Equals(name, ("PolicyExplicitText"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(policyExplicitText);
    else if (string.Equals(name, ("TempPath"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(TempPath);
    else if (string.Equals(name, ("UsePSS"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(usePSS);
    else if (string.Equals(name, ("SchemeParams"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(schemeParams);
    else if (string.Equals(name, ("AsyncDocumentID"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(asyncDocumentID);
    else if (string.Equals(name, ("InputIsHash"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(inputIsHash);
    else if (string.Equals(name, ("TimestampResponse"), StringComparison.InvariantCultureIgnoreCase))
      result = SignerClassInfo.Instance.a(timestampResponse);
    else
      result = base.cb(name);
    return result;
  }

  /// <summary>
  /// Mirror of cb for writing. PolicyUNNumbers is parsed here by SignerClassInfo.Instance with an
  /// empty array as the second argument, not by the d method behind the property, and UsePSS and
  /// InputIsHash get false as that argument. Setting TimestampResponse here is what
  /// HandleTimestampNeeded reads back.
  /// </summary>
  protected override void cc(string name, string value)
  {
    if (string.Equals(name, ("ContentType"), StringComparison.InvariantCultureIgnoreCase))
      ContentType = SignerClassInfo.Instance.b(value);
    else if (string.Equals(name, ("PolicyUNOrganization"), StringComparison.InvariantCultureIgnoreCase))
      policyUNOrganization = SignerClassInfo.Instance.b(value);
    else if (string.Equals(name, ("PolicyUNNumbers"), StringComparison.InvariantCultureIgnoreCase))
      policyUNNumbers = SignerClassInfo.Instance.a(value, new int[0]);
    else if (string.Equals(name, ("PolicyExplicitText"), StringComparison.InvariantCultureIgnoreCase))
      policyExplicitText = SignerClassInfo.Instance.b(value);
    else if (string.Equals(name, ("TempPath"), StringComparison.InvariantCultureIgnoreCase))
      TempPath = SignerClassInfo.Instance.b(value);
    else if (string.Equals(name, ("UsePSS"), StringComparison.InvariantCultureIgnoreCase))
      usePSS = SignerClassInfo.Instance.a(value, false);
    else if (string.Equals(name, ("SchemeParams"), StringComparison.InvariantCultureIgnoreCase))
      schemeParams = SignerClassInfo.Instance.b(value);
    else if (string.Equals(name, ("AsyncDocumentID"), StringComparison.InvariantCultureIgnoreCase))
      asyncDocumentID = SignerClassInfo.Instance.b(value);
    else if (string.Equals(name, ("InputIsHash"), StringComparison.InvariantCultureIgnoreCase))
      inputIsHash = SignerClassInfo.Instance.a(value, false);
    else if (string.Equals(name, ("TimestampResponse"), StringComparison.InvariantCultureIgnoreCase))
      timestampResponse = SignerClassInfo.Instance.b(value);
    else
      base.cc(name, value);
  }

  /// <summary>
  /// Protected properties marked with sbx200ji over the accessor pairs above; cb and cc use
  /// ContentType and TempPath.
  /// </summary>
  [sbx200ji()]
  protected string ContentType
  {
    get
    {
        string result = this.c();
        return result;
    }
    set
    {
      this.b(value);
    }
  }


  [sbx200ji()]
  protected string PolicyUNOrganization
  {
    get
    {
        string result = this.e();
        return result;
    }
    set
    {
      this.c(value);
    }
  }


  [sbx200ji()]
  protected string PolicyUNNumbers
  {
    get
    {
        string result = this.f();
        return result;
    }
    set
    {
      this.d(value);
    }
  }


  [sbx200ji()]
  protected string PolicyExplicitText
  {
    get
    {
        string result = this.g();
        return result;
    }
    set
    {
      this.e(value);
    }
  }


  [sbx200ji()]
  protected string TempPath
  {
    get
    {
        string result = this.h();
        return result;
    }
    set
    {
      this.f(value);
    }
  }


  [sbx200ji()]
  protected string AsyncDocumentID
  {
    get
    {
        string result = this.j();
        return result;
    }
    set
    {
      this.g(value);
    }
  }


  public sbx200w t()
  {
      sbx200w result = this.signingCertificate;
      return result;
  }

  /// <summary>
  /// Frees the current certificate first. For a non-null value it creates a new sbx200w and has the
  /// value's NativeCertificate Clone into it. Null leaves the field cleared, which InternalSign
  /// rejects.
  /// </summary>
  public void a(sbx200w value)
  {
    FreeAndNil(ref signingCertificate);
    if (value != null)
    {
      signingCertificate = new sbx200w();
      value.NativeCertificate.Clone(signingCertificate.NativeCertificate, true);
    }
  }


  public sbx200u u()
  {
      sbx200u result = this.signingChain;
      return result;
  }

  /// <summary>
  /// Does nothing when given the same reference, which includes assigning back what the getter
  /// returned. A non-null value is passed to signingChainStorage.c, and signingChain then points at
  /// the storage. Null clears the storage and sets signingChain to null, while the storage object
  /// stays alive for SetupProcessor and cj.
  /// </summary>
  public void a(sbx200u value)
  {
    if (!ReferenceEquals(value, signingChain))
    {
      if (value != null)
      {
        signingChainStorage.c(value);
        signingChain = signingChainStorage;
      }
      else
      {
        signingChainStorage.Clear();
        signingChain = null;
      }
    }
  }


  public string v()
  {
      string result = this.hashAlgorithm;
      return result;
  }

  public void o(string value)
  {
    this.hashAlgorithm = value;
  }


  /// <summary>
  /// The time is kept as a DateTime and converted to and from text at this pair. The constructor's
  /// EmptyDateTime value is what the o override treats as not set.
  /// </summary>
  public string w()
  {
      string result = sbx200jo.d(this.claimedSigningTime);
      return result;
  }

  public void p(string value)
  {
    this.claimedSigningTime = sbx200jo.w(value);
  }


  public string x()
  {
      string result = this.timestampServer;
      return result;
  }

  public void q(string value)
  {
    this.timestampServer = value;
  }


  public int y()
  {
      int result = this.signatureIndex;
      return result;
  }

  public void a(int value)
  {
    this.signatureIndex = value;
  }


  public string z()
  {
      string result = this.inputFile;
      return result;
  }

  public void r(string value)
  {
    this.inputFile = value;
  }


  public string aa()
  {
      string result = this.outputFile;
      return result;
  }

  public void s(string value)
  {
    this.outputFile = value;
  }


  public string ab()
  {
      string result = this.dataFile;
      return result;
  }

  public void t(string value)
  {
    this.dataFile = value;
  }


  public System.IO.Stream ac()
  {
      System.IO.Stream result = this.inputStream;
      return result;
  }

  public void a(System.IO.Stream value)
  {
    this.inputStream = value;
  }


  public System.IO.Stream ad()
  {
      System.IO.Stream result = this.outputStream;
      return result;
  }

  public void b(System.IO.Stream value)
  {
    this.outputStream = value;
  }


  public System.IO.Stream ae()
  {
      System.IO.Stream result = this.dataStream;
      return result;
  }

  public void c(System.IO.Stream value)
  {
    this.dataStream = value;
  }


  public byte[] af()
  {
      byte[] result = this.inputBytes;
      return result;
  }

  public void a(byte[] value)
  {
    inputBytes = sbx200jo.a(value);
  }


  /// <summary>
  /// There is no setter, and only SaveMessage writes this field.
  /// </summary>
  public byte[] ag()
  {
      byte[] result = this.outputBytes;
      return result;
  }


  public byte[] ah()
  {
      byte[] result = this.dataBytes;
      return result;
  }

  public void b(byte[] value)
  {
    dataBytes = sbx200jo.a(value);
  }


  /// <summary>
  /// Both attribute collections are created once in the constructor and exposed without setters, so
  /// callers fill the existing objects. InternalSign, InternalUpdate and SignAsyncBegin pass them
  /// to each signature's custom attribute lists.
  /// </summary>
  public sbx200az ai()
  {
      sbx200az result = this.signedAttributes;
      return result;
  }


  public sbx200az aj()
  {
      sbx200az result = this.unsignedAttributes;
      return result;
  }


  public string al()
  {
      string result = this.policyID;
      return result;
  }

  public void u(string value)
  {
    this.policyID = value;
  }


  /// <summary>
  /// The text is converted by sbx200jo.e when set and by sbx200jo.b over the whole array when read.
  /// The bytes go to the EPES calls together with the algorithm held in policyHashAlgorithm.
  /// </summary>
  public string am()
  {
      string result = sbx200jo.b(policyHash, 0, (policyHash != null) ? policyHash.Length : 0);
      return result;
  }

  public void v(string value)
  {
    policyHash = sbx200jo.e(value);
  }


  public string ao()
  {
      string result = this.policyHashAlgorithm;
      return result;
  }

  public void x(string value)
  {
    this.policyHashAlgorithm = value;
  }


  public string @as()
  {
      string result = this.policyURI;
      return result;
  }

  public void y(string value)
  {
    this.policyURI = value;
  }


  public sbx200ab at()
  {
      sbx200ab result = this.externalCrypto;
      return result;
  }
  #endregion


  /// <summary>
  /// Sets defaults: SHA256 for both the signing and policy hash, index 0, and empty strings and
  /// arrays. It also builds the shared network objects. The HTTP TSP client uses httpsClient, awg
  /// receives the same HTTPS client and routes TLS certificate checks to HandleTLSCertValidate, and
  /// fileTSPClient sends its requests to HandleTimestampNeeded. An owner that is not an sbx200aw
  /// still goes to the base but leaves this.owner null.
  /// </summary>
  public CAdESSigner(Object owner, Object parameter) : base(owner, parameter)
  {
    if (owner is sbx200aw)
      this.owner = (sbx200aw)(owner);
    signedAttributes = new sbx200az();
    unsignedAttributes = new sbx200az();

    inputFile = "";
    outputFile = "";
    dataFile = "";

    inputStream = null;
    outputStream = null;
    dataStream = null;

    this.tempPath = "";
    signingCertificate = null;
    signingChainStorage = new sbx200u();
    signingChain = signingChainStorage;

    hashAlgorithm = "SHA256";
    claimedSigningTime = SBUtils.__Global.EmptyDateTime();
    timestampServer = "";
    signatureIndex = 0;

    httpsClient = new SBHTTPSClient.TElHTTPSClient();
    httpsClient.AutoValidateCertificates = true;
    am(httpsClient);

    awg.OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
    awg.a(httpsClient);

    httpTSPClient = new SBHTTPTSPClient.TElHTTPTSPClient();
    httpTSPClient.HTTPClient = httpsClient;

    fileTSPClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
    fileTSPClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);

    this.policyID = "";
    policyHash = sbx200jo.h();
    this.policyHashAlgorithm = "SHA256";
    this.policyURI = "";
    this.policyUNOrganization = "";
    this.policyUNNumbers = new int[0];
    this.policyExplicitText = "";
    this.contentType = "";
    this.externalCrypto = new sbx200ab();

    this.profile = "";
    this.schemeParams = "";
    this.usePSS = false;
    this.asyncDocumentID = "";
    this.inputIsHash = false;
  }

  /// <summary>
  /// Frees every object created by the constructor or the setters before the base cleanup runs.
  /// signingChain is not freed separately because it is either signingChainStorage or null, and
  /// caller-supplied streams are not touched.
  /// </summary>
  public override void cj()
  {
    FreeAndNil(ref externalCrypto);
    FreeAndNil(ref signedAttributes);
    FreeAndNil(ref unsignedAttributes);
    FreeAndNil(ref signingCertificate);
    FreeAndNil(ref signingChainStorage);
    FreeAndNil(ref httpTSPClient);
    FreeAndNil(ref fileTSPClient);
    FreeAndNil(ref httpsClient);

    base.cj();
  }

  /// <summary>
  /// detached selects mode b, otherwise mode a, and the signature is made with the certificate's
  /// own private key.
  /// </summary>
  [sbx200jg("Sign")]
  public void a([sbx200jl("CAdESSignatureLevel")] int level, bool detached)
  {
    sbx200re mode;
    if (detached)
      mode = sbx200re.b;
    else
      mode = sbx200re.a;
    this.InternalSign(mode, level, false);
  }

  /// <summary>
  /// Uses the same modes as Sign, but with external set the processor gets its signature value
  /// through HandleRemoteSign, so no private key is needed.
  /// </summary>
  [sbx200jg("SignExternal")]
  public void b([sbx200jl("CAdESSignatureLevel")] int level, bool detached)
  {
    sbx200re mode;
    if (detached)
      mode = sbx200re.b;
    else
      mode = sbx200re.a;
    this.InternalSign(mode, level, true);
  }

  /// <summary>
  /// First stage of asynchronous signing. It refuses a configured timestamp server and any level
  /// outside the five non-timestamped ones. It builds a new message over the input and prepares the
  /// signature with key credentials and parameters from externalCrypto. It returns the async state
  /// as text, serialized as JSON for mode 4 and as XML otherwise. The prepared message is also
  /// written through SaveMessage, and SignAsyncEnd later completes a signature in a message read
  /// from the input settings.
  /// </summary>
  [sbx200jg("SignAsyncBegin")]
  public string c([sbx200jl("CAdESSignatureLevel")] int level, bool detached)
  {
    CheckInputAndOutput();

    if (!sbx200jo.y(timestampServer))
    {
      throw new sbx200n(28311570, "Asynchronous signing cannot apply timestamping on the pre-signing stage.");
    }

    if (level != LevelBES && level != LevelEPES && level != LevelBaselineB && level != LevelExtendedBES && level != LevelExtendedEPES)
      sbx200jo.b(28311569, "Asynchronous pre-signing can only produce BES and EPES signatures");

    // asmPKCS1 is the starting value, and it is replaced only when Method is 1.
    SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
    if (externalCrypto.Method == AsyncSignMethodPKCS7)
      signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
    else if (externalCrypto.Method == AsyncSignMethodPKCS1)
      signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
    else
      sbx200jo.b(1048578, "Unsupported async sign method");

    outputBytes = sbx200jo.h();

    string result = null;
    Stream inStream = OpenInputStream();
    try
    {
      SBCMS.TElSignedCMSMessage message = new SBCMS.TElSignedCMSMessage();
      try
      {
        message.UseUndefSize = awr;
        a(0, "CAdESSigner.BeforeCreateSignature.SignedCMSMessage", message);

        message.CreateNew(inStream, 0L, inStream.Length);
        message.Detached = detached;

        int si = message.AddSignature();
        SBCMS.TElCMSSignature sig = message[si];

        SBCAdES.TElCAdESSignatureProcessor sp = new SBCAdES.TElCAdESSignatureProcessor(sig);
        try
        {
          // external is false here, so no remote-signing handler is attached; the signature is
          // completed later from the async reply.
          SetupProcessor(sp, false);
          sig.DigestAlgorithm = sbx200kj.e(hashAlgorithm);
          sig.SigningTime = claimedSigningTime;
          a(signedAttributes, sig.CustomSignedAttributes, true);
          a(unsignedAttributes, sig.CustomUnsignedAttributes, true);

          a(0, "CAdESSigner.BeforePreSign.SignatureProcessor", sp);
          a(0, "CAdESSigner.BeforePreSign.CMSSignature", sig);

          byte[] contentTypeOID;
          if (sbx200jo.y(contentType))
            contentTypeOID = SBUtils.__Global.EmptyArray();
          else
            contentTypeOID = SBStrUtils.__Global.StrToOID(contentType);

          byte[] policyOID;
          if (sbx200jo.y(policyID))
            policyOID = SBUtils.__Global.EmptyArray();
          else
            policyOID = SBStrUtils.__Global.StrToOID(policyID);

          SBDC.TElDCAsyncState asyncState = null;
          SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
          SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
          try
          {
            // The neocps parameter is added only when externalCrypto.ans is set, and both its name
            // and its value are passed as UTF-8.
            if (!string.IsNullOrEmpty(externalCrypto.ans))
              parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(externalCrypto.ans), 0);

            handler.KeyID = externalCrypto.KeyID;
            handler.KeySecret = externalCrypto.KeySecret;
            parameters.AsyncSignMethod = signMethod;
            parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
            parameters.SecurityParameters.SignatureHandler = handler;
            // Requests are authenticated through handler, which carries KeyID and KeySecret from
            // externalCrypto, using ano as the hash algorithm.
            parameters.SecurityParameters.UseAuthenticatedRequests = true;
            parameters.SecurityParameters.HashAlgorithm = externalCrypto.ano;
            parameters.PublicKeyAlgorithm = externalCrypto.anp;
            parameters.DocumentID = asyncDocumentID;

            // Unlike InternalSign, this path does not require a signing certificate and passes
            // null on when none is set.
            SBX509.TElX509Certificate signCert;
            if (signingCertificate != null)
              signCert = signingCertificate.NativeCertificate;
            else
              signCert = null;

            switch (level)
            {
              case LevelBES:
                asyncState = sp.CreateBESAsync(signCert, awq, contentTypeOID, parameters, SBStrUtils.__Global.StrToUTF8(externalCrypto.Data));
                break;
              case LevelEPES:
                asyncState = sp.CreateEPESAsync(signCert, awq, policyOID, sbx200kj.e(policyHashAlgorithm), policyHash, policyURI, policyUNOrganization, policyUNNumbers, policyExplicitText, contentTypeOID, parameters, SBStrUtils.__Global.StrToUTF8(externalCrypto.Data));
                break;
              case LevelBaselineB:
                asyncState = sp.CreateBaselineBAsync(signCert, awq, contentTypeOID, parameters, SBStrUtils.__Global.StrToUTF8(externalCrypto.Data));
                break;
              case LevelExtendedBES:
                asyncState = sp.CreateExtendedBESAsync(signCert, awq, contentTypeOID, parameters, SBStrUtils.__Global.StrToUTF8(externalCrypto.Data));
                break;
              case LevelExtendedEPES:
                asyncState = sp.CreateExtendedEPESAsync(signCert, awq, policyOID, sbx200kj.e(policyHashAlgorithm), policyHash, policyURI, policyUNOrganization, policyUNNumbers, policyExplicitText, contentTypeOID, parameters, SBStrUtils.__Global.StrToUTF8(externalCrypto.Data));
                break;
              default:
                sbx200jo.b(28311567, "Unsupported signature level");
                break;
            }
          }
          finally
          {
            // parameters and handler are freed as soon as the Create call returns, while the async
            // state it produced is still used below.
            FreeAndNil(ref parameters);
            FreeAndNil(ref handler);
          }

          System.IO.MemoryStream resultStream = new System.IO.MemoryStream();
          try
          {
            // Mode 4 serializes with the JSON encoding and every other mode with XML, and the
            // bytes are decoded as UTF-8 for the returned text.
            if (externalCrypto.Mode == ExternalCryptoModeDCAuthJSON)
              asyncState.SaveToStream(resultStream, SBDCJSONEnc.__Global.DCJSONEncoding());
            else
              asyncState.SaveToStream(resultStream, SBDCXMLEnc.__Global.DCXMLEncoding());
            result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(resultStream));
          }
          finally
          {
            FreeAndNil(ref resultStream);
          }
          FreeAndNil(ref asyncState);
        }
        finally
        {
          FreeAndNil(ref sp);
        }

        SaveMessage(message);
      }
      finally
      {
        FreeAndNil(ref message);
      }
    }
    finally
    {
      if (inStream != null && inStream != inputStream)
        FreeAndNil(ref inStream);
    }

    return result;
  }

  /// <summary>
  /// Second stage of asynchronous signing. It opens the message from the input with no data stream
  /// and takes the signature at signatureIndex. It rebuilds the async state from the reply with
  /// asyncDocumentID and the mode-4 flag, then has that signature complete itself before saving. A
  /// timestamp server set at this stage is refused, as in SignAsyncBegin.
  /// </summary>
  [sbx200jg("SignAsyncEnd")]
  public void z(string asyncReply)
  {
    CheckInputAndOutput();

    if (!sbx200jo.y(timestampServer))
    {
      throw new sbx200n(28311570, "Asynchronous signing cannot apply timestamping on the completion stage.");
    }

    Stream inStream = OpenInputStream();
    try
    {
      SBCMS.TElSignedCMSMessage message = new SBCMS.TElSignedCMSMessage();
      try
      {
        message.UseUndefSize = awr;
        a(0, "CAdESSigner.BeforeOpen.SignedCMSMessage", message);
        message.Open(inStream, null, 0L, 0L);

        if (signatureIndex < 0 || signatureIndex >= message.SignatureCount)
          sbx200jo.b(28311566, "Signature index is out of bounds");

        SBCMS.TElCMSSignature sig = message[signatureIndex];

        SBDC.TElDCAsyncState asyncState = sbx200k9.a(asyncReply, asyncDocumentID, externalCrypto.Mode == ExternalCryptoModeDCAuthJSON);
        try
        {
          a(0, "CAdESSigner.BeforeCompleteSign.SignedCMSMessage", message);
          sig.CompleteAsyncSign(asyncState);
          a(0, "CAdESSigner.AfterCompleteSign.SignedCMSMessage", message);
        }
        finally
        {
          FreeAndNil(ref asyncState);
        }

        SaveMessage(message);
      }
      finally
      {
        FreeAndNil(ref message);
      }
    }
    finally
    {
      if (inStream != null && inStream != inputStream)
        FreeAndNil(ref inStream);
    }
  }

  /// <summary>
  /// Runs update operation d; level 0 is ignored on that path, and timestampType selects the kind.
  /// </summary>
  [sbx200jg("Timestamp")]
  public void b([sbx200jl("CAdESTimestampType")] int timestampType)
  {
    this.InternalUpdate(sbx200rf.d, 0, timestampType);
  }

  /// <summary>
  /// addSignature true adds another top-level signature to the opened message (mode d), and false
  /// countersigns the signature at SignatureIndex (mode c).
  /// </summary>
  [sbx200jg("Countersign")]
  public void d([sbx200jl("CAdESSignatureLevel")] int level, bool addSignature)
  {
    sbx200re mode;
    if (addSignature)
      mode = sbx200re.d;
    else
      mode = sbx200re.c;
    this.InternalSign(mode, level, false);
  }

  [sbx200jg("CountersignExternal")]
  public void e([sbx200jl("CAdESSignatureLevel")] int level, bool addSignature)
  {
    sbx200re mode;
    if (addSignature)
      mode = sbx200re.d;
    else
      mode = sbx200re.c;
    this.InternalSign(mode, level, true);
  }

  /// <summary>
  /// Only timestamped levels are accepted, and a server is required for them.
  /// </summary>
  [sbx200jg("Upgrade")]
  public void c([sbx200jl("CAdESSignatureLevel")] int level)
  {
    this.InternalUpdate(sbx200rf.a, level, 0);
  }

  /// <summary>
  /// baseline selects ArchiveBaseline, otherwise ArchiveExtended; both need a server.
  /// </summary>
  [sbx200jg("Archive")]
  public void a(bool baseline)
  {
    if (baseline)
      this.InternalUpdate(sbx200rf.b, 0, 0);
    else
      this.InternalUpdate(sbx200rf.c, 0, 0);
  }

  /// <summary>
  /// Reads the reply the same way SignAsyncEnd does and returns the additional data stored in it as
  /// UTF-8 text. It uses no input, output or message, and the state is freed even when extraction
  /// throws.
  /// </summary>
  [sbx200jg("ExtractAsyncData")]
  public string aa(string asyncReply)
  {
    SBDC.TElDCAsyncState asyncState = sbx200k9.a(asyncReply, asyncDocumentID, externalCrypto.Mode == ExternalCryptoModeDCAuthJSON);

    try
    {
      a(0, "CAdESSigner.BeforeExtractAsyncData.AsyncState", asyncState);

      byte[] data = SBCMS.TElCMSSignature.ExtractAdditionalDataFromAsyncState(asyncState);

      return SBStrUtils.__Global.UTF8ToStr(data);
    }
    finally
    {
      FreeAndNil(ref asyncState);
    }
  }

  /// <summary>
  /// Public properties that delegate to the accessor methods above. Assignments take effect at the
  /// next operation, because every operation reads the fields at call time.
  /// </summary>
  public string InputFile
  {
    get
    {
        string result = this.z();
        return result;
    }
    set
    {
      this.r(value);
    }
  }

  public string OutputFile
  {
    get
    {
        string result = this.aa();
        return result;
    }
    set
    {
      this.s(value);
    }
  }

  public string DataFile
  {
    get
    {
        string result = this.ab();
        return result;
    }
    set
    {
      this.t(value);
    }
  }

  public System.IO.Stream InputStream
  {
    get
    {
        System.IO.Stream result = this.ac();
        return result;
    }
    set
    {
      this.a(value);
    }
  }

  public System.IO.Stream OutputStream
  {
    get
    {
        System.IO.Stream result = this.ad();
        return result;
    }
    set
    {
      this.b(value);
    }
  }

  public System.IO.Stream DataStream
  {
    get
    {
        System.IO.Stream result = this.ae();
        return result;
    }
    set
    {
      this.c(value);
    }
  }

  public byte[] InputBytes
  {
    get
    {
        byte[] result = this.af();
        return result;
    }
    set
    {
      this.a(value);
    }
  }

  /// <summary>
  /// Read-only; it holds the result only when no output file or stream was set.
  /// </summary>
  public byte[] OutputBytes
  {
    get
    {
        byte[] result = this.ag();
        return result;
    }
  }

  public byte[] DataBytes
  {
    get
    {
        byte[] result = this.ah();
        return result;
    }
    set
    {
      this.b(value);
    }
  }

  /// <summary>
  /// Assigning goes through a(sbx200w), which stores a new object, so the getter returns a
  /// different reference from the one that was set.
  /// </summary>
  public sbx200w SigningCertificate
  {
    get
    {
        sbx200w result = this.t();
        return result;
    }
    set
    {
      this.a(value);
    }
  }

  /// <summary>
  /// The getter returns the internal storage or null, never the object that was assigned.
  /// </summary>
  public sbx200u SigningChain
  {
    get
    {
        sbx200u result = this.u();
        return result;
    }
    set
    {
      this.a(value);
    }
  }

  public string HashAlgorithm
  {
    get
    {
        string result = this.v();
        return result;
    }
    set
    {
      this.o(value);
    }
  }

  public string ClaimedSigningTime
  {
    get
    {
        string result = this.w();
        return result;
    }
    set
    {
      this.p(value);
    }
  }

  public string TimestampServer
  {
    get
    {
        string result = this.x();
        return result;
    }
    set
    {
      this.q(value);
    }
  }

  /// <summary>
  /// There is no range check here; each operation checks the index against SignatureCount when it
  /// uses it.
  /// </summary>
  public int SignatureIndex
  {
    get
    {
        int result = this.y();
        return result;
    }
    set
    {
      this.a(value);
    }
  }

  public sbx200az SignedAttributes
  {
    get
    {
        sbx200az result = this.ai();
        return result;
    }
  }

  public sbx200az UnsignedAttributes
  {
    get
    {
        sbx200az result = this.aj();
        return result;
    }
  }

  public string PolicyID
  {
    get
    {
        string result = this.al();
        return result;
    }
    set
    {
      this.u(value);
    }
  }

  public string PolicyHash
  {
    get
    {
        string result = this.am();
        return result;
    }
    set
    {
      this.v(value);
    }
  }

  public string PolicyHashAlgorithm
  {
    get
    {
        string result = this.ao();
        return result;
    }
    set
    {
      this.x(value);
    }
  }

  public string PolicyURI
  {
    get
    {
        string result = this.@as();
        return result;
    }
    set
    {
      this.y(value);
    }
  }

  /// <summary>
  /// There is no setter: the object is created in the constructor and freed in cj, and it is
  /// configured through its own members.
  /// </summary>
  public sbx200ab ExternalCrypto
  {
    get
    {
        sbx200ab result = this.at();
        return result;
    }
  }

  public string Profile
  {
    get
    {
        string result = this.k();
        return result;
    }
    set
    {
      this.h(value);
    }
  }

  /// <summary>
  /// Handlers are kept in onExternalSign via Delegate.Combine and Delegate.Remove; removing a
  /// handler that was never added leaves the field unchanged.
  /// </summary>
  [sbx200jj("ExternalSign")]
  public event sbx200jy OnExternalSign
  {
    add
    {
      onExternalSign = (sbx200jy)(Delegate.Combine(onExternalSign, value));
    }
    remove
    {
      onExternalSign = (sbx200jy)(Delegate.Remove(onExternalSign, value));
    }
  }

  /// <summary>
  /// Returns the shared SignerClassInfo singleton, the same object cb and cc use for conversions.
  /// </summary>
  public override sbx200t.lj cd()
  {
    return SignerClassInfo.Instance;
  }

  /// <summary>
  /// awv is checked before aww, so a bit present in both masks ends up set. For example, option 4
  /// with awv 4 and aww 4 ORs 4 into SigningOptions. With awv 0 and aww 4 it ANDs SigningOptions
  /// with ~4, and with neither mask containing 4 nothing changes.
  /// </summary>
  private static void UpdateSigningOption(ref SigningOptionsContext context, int option)
  {
    if ((context.Signer.awv & option) == option)
      context.Signature.SigningOptions = context.Signature.SigningOptions | option;
    else if ((context.Signer.aww & option) == option)
      context.Signature.SigningOptions = context.Signature.SigningOptions & ~option;
  }

  /// <summary>
  /// Singleton created in the static constructor. It reports CAdESSigner as its type and creates
  /// new instances through cf with the given owner and parameter.
  /// </summary>
  public class SignerClassInfo : sbx200ay.lw
  {
    public static readonly SignerClassInfo Instance;
    protected SignerClassInfo() : base()
    {
    }

    static SignerClassInfo()
    {
        Instance = new SignerClassInfo();
    }

    public override Type ce()
    {
      return typeof(CAdESSigner);
    }

    public override Object cf(Object owner, Object parameter)
    {
      return new CAdESSigner(owner, parameter);
    }
  }

  /// <summary>
  /// Carries the signer and the target signature into UpdateSigningOption. It is passed by ref, so
  /// the 18 calls in one ApplySigningOptions pass share a single value.
  /// </summary>
  private struct SigningOptionsContext
  {
    public CAdESSigner Signer;
    public SBCMS.TElCMSSignature Signature;
  }
}
}
