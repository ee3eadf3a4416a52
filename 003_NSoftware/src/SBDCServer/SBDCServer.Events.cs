/*
 * Declares the delegate types a signing server uses around a sign request. They cover the steps
 * before and after signing, certificate lookup and validation, key secret lookup, receipt of
 * parameters, and choosing a signature handler. Where a handler must return something, it does so
 * through ref parameters.
 */
using SBStringList;
using SBRDN;
using SBDC;
using SBMessages;
using SBX509;
using SBCMS;
using SBCustomCertStorage;
using SBCert;

namespace SBDCServer
{
	/// <summary>
	/// Allow is passed by ref so the handler can veto the request. The four RDN objects carry the
	/// signing certificate info and the input, key and output parameters.
	/// </summary>
	public delegate void TSBDCBeforeSignRequestEvent(object Sender, byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars, ref bool Allow);
	public delegate void TSBDCCertificatesFoundEvent(object Sender, TElX509Certificate SigningCert, TElCustomCertStorage OtherCerts);
	public delegate void TSBDCRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);
	/// <summary>
	/// The handler supplies Certificate and sets FreeOnFinish to say whether that certificate is to
	/// be released once processing ends.
	/// </summary>
	public delegate void TSBDCServerCertificateNeededEvent(object Sender, object CertID, ref TElX509Certificate Certificate, ref bool FreeOnFinish);
	public delegate void TSBDCServerCertificateValidateEvent(object Sender, TElX509Certificate Certificate, TElMemoryCertStorage OtherCertificates, ref bool Valid);
	public delegate void TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(object Sender, string KeyID, ref string KeySecret);
	public delegate void TSBDCServerParametersReceivedEvent(object Sender, TElRelativeDistinguishedName Params);
	public delegate void TSBDCServerSignatureFoundEvent(object Sender, string SigType, TElStringList Params, ref bool Accept);
	public delegate void TSBDCServerSignatureHandlerNeededEvent(object Sender, string SigType, TElStringList Params, ref TElDCServerRequestSignatureHandler Handler);
	/// <summary>
	/// Unlike TSBDCSignRequestEvent, SignResult is passed by value here, so the handler only reads
	/// the finished result.
	/// </summary>
	public delegate void TSBDCSignRequestCompleteEvent(object Sender, byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars, byte[] SignResult);
	public delegate void TSBDCSignRequestEvent(object Sender, byte[] Data, byte[] HashAlg, TSBDCRequestedCertificatesOption RequestedCertificates, TElRelativeDistinguishedName SigningCertInfo, TElRelativeDistinguishedName InputPars, TElRelativeDistinguishedName Keys, TElRelativeDistinguishedName OutputPars, ref byte[] SignResult);

}
