// The readable CAdES verifier (SecureBlackbox/Verify/CAdESVerifier/TElCAdESVerifier.cs) is the core of the "CAdESVerifier"
// component (282), the twin-less counterpart of the CAdES signer core (NSoftware/SecureBlackbox/CAdESSigner.cs, 281).
// Like that core it stands on the glue's CAdES component base sbx200ay; the classes it names are the glue's, joined here:
global using TSBObject = global::sbx200t;
global using TSBX509Certificate = global::sbx200w;
global using TCertificateList = global::sbx200u;
global using TCRLList = global::NSoftware.SecureBlackbox.LightChange.sbx200ac;
global using TOCSPResponseList = global::NSoftware.SecureBlackbox.LightChange.sbx200ad;
global using TElCAdESAttributes = global::sbx200az;
global using TElCAdESTimestampedInfo = global::TimestampInfo;
global using TElCAdESRuntimeOptions = global::nsoftware.SecureBlackbox.sbx200lf;
global using ComponentEnvironment = global::nsoftware.SecureBlackbox.sbx200k8;

namespace SecureBlackbox.Verify.CAdESVerifier
{
	/// <summary>
	/// The base the verifier derives from: the glue's CAdES component base (chain validation settings in awg, the CAdES
	/// validation options awh..awp, settings by name cb/cc, the class registration lw/cd, release cj). Declared in the
	/// verifier's namespace so that it, not SBBaseClasses.TSBComponentBase (which the file also imports), is the base.
	/// </summary>
	public class TSBComponentBase : sbx200ay
	{
		public TSBComponentBase(object owner, object parameter) : base(owner, parameter)
		{
		}
	}

	/// <summary>How the owner's SignatureFound answer treats a signer certificate (see TElCAdESVerifier.ReadSignatureInfo).</summary>
	public enum TSigningCertFoundValidity
	{
		scfvValid,
		scfvValidButUntrusted,
		scfvInvalid,
		scfvNotFound
	}

	/// <summary>
	/// The verifier's owner, which receives its events (the verifier reports to it only when it is its owner).
	/// Result codes are the component's: SignatureValidity, ChainValidity and the chain validation details.
	/// </summary>
	public interface TElEventLogger
	{
		/// <summary>The owner clears ValidateSignature[0] for a certificate it does not accept and ValidateChain[0] when the chain need not be checked.</summary>
		void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
		void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
		void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
		void FireCountersignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
		void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
		void FireTLSCertValidate(string ServerHostname, string CertificateInfo, bool[] Accept);
	}

	// The component's event types, on the Cadesverifier event arguments (the same fields as the owner's Fire* parameters).
	public delegate void TElSignatureFoundEventHandler(object sender, nsoftware.SecureBlackbox.CadesverifierSignatureFoundEventArgs e);
	public delegate void TElSignatureValidatedEventHandler(object sender, nsoftware.SecureBlackbox.CadesverifierSignatureValidatedEventArgs e);
	public delegate void TElChainValidatedEventHandler(object sender, nsoftware.SecureBlackbox.CadesverifierChainValidatedEventArgs e);
	public delegate void TElCountersignatureValidatedEventHandler(object sender, nsoftware.SecureBlackbox.CadesverifierCountersignatureValidatedEventArgs e);
	public delegate void TElTimestampValidatedEventHandler(object sender, nsoftware.SecureBlackbox.CadesverifierTimestampValidatedEventArgs e);
}
