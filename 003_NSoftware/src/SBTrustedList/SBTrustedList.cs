/*
 * Declares callback delegates that receive an XML signer, an error code with a message, or a
 * response code, plus an enum of signature validation outcomes.
 */
namespace SBTrustedList
{
  public delegate void TSBTSLAfterSignEvent(object Sender, SBXMLSig.TElXMLSigner Signer);
  public delegate void TSBTSLBeforeSignEvent(object Sender, SBXMLSig.TElXMLSigner Signer);
  public delegate void TSBTSLManagerErrorEvent(object Sender, int ErrorCode, string ErrorMsg);
  public delegate void TSBTSLManagerHTTPErrorEvent(object Sender, int ResponseCode);
  public delegate void TSBTSLPrepareSignatureEvent(object Sender, SBXMLSig.TElXMLSigner Signer);

  /// <summary>
  /// Values run from Unknown = 0 to InvalidReferenceDigest = 4 by position, so a zeroed field reads
  /// as Unknown.
  /// </summary>
  public enum TSBTSLXMLSignatureValidationStatus : int
  {
    Unknown,
    Valid,
    InvalidSignature,
    NoCertificate,
    InvalidReferenceDigest,
    // other names the callers use
    tsxsvsOK = Valid,
    /// <summary>
    /// Set explicitly to 5, which is also the next value after InvalidReferenceDigest (4).
    /// </summary>
    InvalidPublicKey = 5
  }
}
