/*
 * Declares a packed key-file header struct, a certificate validation callback with its result
 * values, and a pair holding a validity period.
 */
namespace SBX509
{
  /// <summary>
  /// Pack = 1 with sequential layout places the six uint fields back to back in declaration order,
  /// giving 6 × 4 = 24 bytes.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
  public struct TPVKHeader
  {
    public uint magic;
    public uint reserved;
    public uint keytype;
    public uint encrypted;
    public uint saltlen;
    public uint keylen;
  }


  /// <summary>
  /// Validity and Reason are ref, so a handler can override the outcome and the reason code that
  /// the raiser then uses.
  /// </summary>
  public delegate void TSBCertificateValidateEvent(object Sender, TElX509Certificate X509Certificate,
    ref TSBCertificateValidity Validity, ref int Reason);

  public enum TSBCertificateValidity : int
  {
    cvOk,
    cvSelfSigned,
    cvInvalid,
    cvStorageError,
    cvChainUnvalidated
  }


  public struct TValidity
  {
    public System.DateTime NotBefore;
    public System.DateTime NotAfter;
  }
}
