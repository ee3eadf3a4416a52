// The ASiC signature glue object and its list (sbx200ak.cs) under the names the Asicverifier component gives them.
global using sbx200aj = global::ASiCSignature;
global using sbx200ak = global::ASiCSignatureList;

using System;
using System.IO;

/// <summary>
/// The ASiC verifier core ("ASiCVerifier"): opens an ASiC-S / ASiC-E container (the library's TElASiCContainer),
/// checks every CAdES signature entry, XAdES signature entry and time-stamp it holds (the container's own Validate:
/// signature value and the hashes of the signed documents/manifest), validates the signer's chain with the
/// validation settings, and extracts the documents (none, all, the signed ones, or those signed by a valid
/// signature). Written from its caller, Asicverifier.Component.cs (no readable twin in the tree); the settings and the
/// XAdES-specific checks are the XAdES verifying helper sbx200kz's, used as the root Office verifier uses it.
/// </summary>
public partial class sbx200ai : sbx200kg
{
	private const int ErrorInvalidSetup = 1048578;
	private const int ErrorInputFileNotFound = 16777221;
	private const int ExtractNone = 0, ExtractAll = 1, ExtractSigned = 2, ExtractSignedAndValid = 3;

	protected sbx200ah owner;
	protected sbx200kz validator;
	protected string inputFile;
	protected Stream inputStream;
	protected byte[] inputBytes;
	protected string outputPath;
	protected Stream outputStream;
	protected byte[] outputBytes;
	protected int extractionMode;
	protected string profile;
	protected sbx200ak signatures;
	protected sbx200aj currentSignature;
	protected sbx200w signingCertificate;
	protected int signatureValidationResult;
	protected bool allSignaturesValid;
	protected int level;
	protected string hashAlgorithm;
	protected string contentType;

	public sbx200ai(object A_0, object A_1) : base(A_0, A_1)
	{
		if (A_0 is sbx200ah)
		{
			owner = (sbx200ah)A_0;
		}
		validator = new sbx200kz();
		validator.OnTimestampFound += new sbx200lg(this.HandleTimestampFound);
		validator.OnTimestampValidated += new sbx200lh(this.HandleTimestampValidated);
		validator.OnChainValidated += new sbx200li(this.HandleChainValidated);
		validator.OnStoreCertificate += new sbx200k3(this.HandleStoreCertificate);
		validator.OnStoreCRL += new sbx200k4(this.HandleStoreCRL);
		validator.OnStoreOCSPResponse += new sbx200k5(this.HandleStoreOCSPResponse);
		validator.OnRetrieveCertificate += new sbx200lj(this.HandleRetrieveCertificate);
		validator.OnRetrieveCRL += new sbx200lk(this.HandleRetrieveCRL);
		validator.OnRetrieveOCSPResponse += new sbx200ll(this.HandleRetrieveOCSPResponse);
		((sbx200k2)validator).OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		validator.OnTimestampNeeded += new sbx200k7(this.HandleTimestampNeeded);
		inputFile = "";
		inputStream = null;
		inputBytes = sbx200jo.h();
		outputPath = "";
		outputStream = null;
		outputBytes = sbx200jo.h();
		extractionMode = ExtractNone;
		profile = "";
		signatures = new sbx200ak();
		currentSignature = null;
		signatureValidationResult = 1;
		allSignaturesValid = false;
		level = 0;
		hashAlgorithm = "";
		contentType = "";
	}

	public override void cj()
	{
		object obj = validator;
		sbx200jo.a(ref obj);
		validator = (sbx200kz)obj;
		obj = signatures;
		sbx200jo.a(ref obj);
		signatures = (sbx200ak)obj;
		obj = signingCertificate;
		sbx200jo.a(ref obj);
		signingCertificate = (sbx200w)obj;
		base.cj();
	}

	private static void Free(object value)
	{
		object obj = value;
		sbx200jo.a(ref obj);
	}

	// ---- events relayed to the owner ----

	protected void HandleChainValidated(string subject, int result, int details)
	{
		if (owner != null)
			owner.FireChainValidated(subject, result, details);
	}

	protected void HandleTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validate, bool[] validateChain)
	{
		if (owner != null)
			owner.FireTimestampFound(issuerRDN, serialNumber, subjectKeyID, certFound, validate, validateChain);
	}

	protected void HandleTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int result, int chainResult, int chainDetails)
	{
		if (owner != null)
			owner.FireTimestampValidated(issuerRDN, serialNumber, subjectKeyID, time, result, chainResult, chainDetails);
	}

	protected void HandleStoreCertificate(byte[] data, string[] uri)
	{
		if (owner != null)
			owner.FireStoreCertificate(data, uri);
	}

	protected void HandleStoreCRL(byte[] data, string[] uri)
	{
		if (owner != null)
			owner.FireStoreCRL(data, uri);
	}

	protected void HandleStoreOCSPResponse(byte[] data, string[] uri)
	{
		if (owner != null)
			owner.FireStoreOCSPResponse(data, uri);
	}

	protected void HandleRetrieveCertificate(string uri)
	{
		if (owner != null)
			owner.FireRetrieveCertificate(uri);
	}

	protected void HandleRetrieveCRL(string uri)
	{
		if (owner != null)
			owner.FireRetrieveCRL(uri);
	}

	protected void HandleRetrieveOCSPResponse(string uri)
	{
		if (owner != null)
			owner.FireRetrieveOCSPResponse(uri);
	}

	protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept)
	{
		if (owner != null)
			owner.FireTLSCertValidate(serverHost, serverIP, accept);
	}

	/// <summary>A "virtual://" time-stamp server: the request goes to the owner, whose reply is read from the "TimestampResponse" setting.</summary>
	protected void HandleTimestampNeeded(sbx200s sender, string request)
	{
		if (owner != null)
		{
			owner.FireNotification("TimestampRequest", request);
			if (sender is sbx200kz && !ReferenceEquals(sender, validator))
			{
				((sbx200kz)sender).cm("TimestampResponse", validator.cl("TimestampResponse"));
			}
		}
	}

	// ---- verification ----

	/// <summary>The container's verdict -> the component's result: both the value and the hashes good 0, a bad value or hash 2, else unknown 1.</summary>
	protected static int ToResult(SBASiCContainer.TSBASiCSignatureValidity validity)
	{
		switch (validity)
		{
			case SBASiCContainer.TSBASiCSignatureValidity.asvValidSignatureAndHash:
			case SBASiCContainer.TSBASiCSignatureValidity.asvValidSignature:
				return 0;
			case SBASiCContainer.TSBASiCSignatureValidity.asvInvalidSignature:
			case SBASiCContainer.TSBASiCSignatureValidity.asvInvalidHash:
				return 2;
			default:
				return 1;
		}
	}

	/// <summary>XAdES form (component values) -> the ASiC level (AsicverifierLevels) of a XAdES signature.</summary>
	protected static int XAdESFormToLevel(int form)
	{
		switch (form)
		{
			case 2: return 1;
			case 3: return 2;
			case 4: return 3;
			case 5: return 4;
			case 6: return 5;
			case 7: return 7;
			case 8: return 22;
			case 9: return 13;
			case 10: return 14;
			case 11: return 15;
			case 12: return 16;
			case 13: return 17;
			case 14:
			case 15: return 19;
			case 16: return 21;
			default: return 0;
		}
	}

	/// <summary>The one document an ASiC-S container signs (its signatures name no manifest).</summary>
	protected static string SimpleSignedFile(SBASiCContainer.TElASiCContainer container)
	{
		if (container.SignatureForm != SBASiCContainer.TSBASiCSignatureForm.asfSimple)
			return "";
		SBArcZip.TElZipArchiveDirectoryEntry entry = container.ASiCSSignedEntry();
		return entry != null ? entry.FileName : "";
	}

	protected sbx200aj NewSignature()
	{
		sbx200aj result = new sbx200aj();
		signatures.d((object)result);
		currentSignature = result;
		return result;
	}

	protected void SetSigningCertificate(SBX509.TElX509Certificate certificate)
	{
		Free(signingCertificate);
		signingCertificate = null;
		if (certificate != null)
		{
			signingCertificate = new sbx200w();
			certificate.Clone((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, true);
		}
	}

	/// <summary>Signer's chain with the validation settings; the results go into the signature entry.</summary>
	protected void ValidateChain(sbx200aj signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain, bool xades)
	{
		validator.cf();
		try
		{
			if (xades)
				validator.a(true, true);
			else
				validator.a(certificate, chain);
		}
		finally
		{
			((sbx200k2)validator).cn();
		}
		signature.chainValidationResult = validator.ChainValidationResult;
		signature.chainValidationDetails = validator.ChainValidationDetails;
		signature.validationLog = validator.ValidationLog;
		if (certificate != null)
		{
			validator.a(certificate);
			signature.qualified = validator.QualifiedInfo.Qualified;
		}
	}

	protected void VerifyCAdES(SBASiCContainer.TElASiCContainer container, SBASiCContainer.TElASiCCAdESSignature signature, SBASiCContainer.TElASiCCAdESSignatureEntry entry, ref bool validated)
	{
		sbx200aj item = NewSignature();
		item.loadFrom(signature, entry, SimpleSignedFile(container));
		SBX509.TElX509Certificate certificate = entry.SigningCertificate;
		SetSigningCertificate(certificate);
		bool[] validate = sbx200jo.b(true);
		bool[] validateChain = sbx200jo.b(true);
		if (owner != null)
			owner.FireSignatureFound(item.signerIssuerRDN, item.signerSerialNumber, item.signerSKI, certificate != null, validate, validateChain);
		int result = 1;
		if (sbx200jo.a(validate))
		{
			a(0, "ASiCVerifier.BeforeValidate.CAdESSignature", (object)signature);
			if (!validated)
			{
				container.Validate(signature);
				validated = true;
			}
			result = certificate == null ? 3 : ToResult(entry.Validity);
		}
		item.validationResult = result;
		item.signatureTime = entry.Signature != null ? entry.Signature.SigningTime : item.signatureTime;
		if (entry.Signature != null)
		{
			hashAlgorithm = sbx200kj.d(entry.Signature.DigestAlgorithm);
			// the signature's own time-stamp (its first) feeds the Timestamp / TSACertificate results
			if (entry.Signature.TimestampCount > 0)
				validator.a(entry.Signature.get_Timestamps(0));
		}
		signatureValidationResult = result;
		if (owner != null)
			owner.FireSignatureValidated(item.signerIssuerRDN, item.signerSerialNumber, item.signerSKI, result);
		if (result == 0 && sbx200jo.a(validateChain) && certificate != null)
			ValidateChain(item, certificate, entry.SigningCertificateChain, false);
	}

	protected void VerifyXAdES(SBASiCContainer.TElASiCContainer container, SBASiCContainer.TElASiCXAdESSignature signature, SBASiCContainer.TElASiCXAdESSignatureEntry entry, ref bool validated)
	{
		sbx200aj item = NewSignature();
		item.loadFrom(signature, entry, SimpleSignedFile(container));
		SBX509.TElX509Certificate certificate = entry.SigningCertificate;
		SetSigningCertificate(certificate);
		bool[] validate = sbx200jo.b(true);
		bool[] validateChain = sbx200jo.b(true);
		if (owner != null)
			owner.FireSignatureFound(item.signerIssuerRDN, item.signerSerialNumber, item.signerSKI, certificate != null, validate, validateChain);
		int result = 1;
		if (sbx200jo.a(validate))
		{
			a(0, "ASiCVerifier.BeforeValidate.XAdESSignature", (object)signature);
			if (!validated)
			{
				container.Validate(signature);
				validated = true;
			}
			result = certificate == null ? 3 : ToResult(entry.Validity);
		}
		validator.w();
		validator.s();
		validator.u();
		validator.a((SBXMLAdESIntf.TElXAdESVerifier)(object)entry.XAdESProcessor);
		if (validator.XAdESEnabled)
		{
			validator.x();
			level = XAdESFormToLevel(validator.XAdESForm);
			// the XAdES properties (time-stamps, references) are checked only for a good signature value
			if (result == 0 && !validator.a(false, false))
				result = 2;
		}
		hashAlgorithm = sbx200kj.d(entry.HashAlgorithm);
		item.validationResult = result;
		signatureValidationResult = result;
		if (owner != null)
			owner.FireSignatureValidated(item.signerIssuerRDN, item.signerSerialNumber, item.signerSKI, result);
		if (result == 0 && sbx200jo.a(validateChain))
			ValidateChain(item, certificate, entry.SigningCertificateChain, validator.XAdESEnabled);
	}

	protected void VerifyTimestamp(SBASiCContainer.TElASiCContainer container, SBASiCContainer.TElASiCTimestamp timestamp)
	{
		sbx200aj item = NewSignature();
		item.loadFrom(timestamp, SimpleSignedFile(container));
		SBTSPClient.TElClientTSPInfo info = timestamp.TSPInfo;
		SBX509.TElX509Certificate tsaCertificate = info != null ? info.GetSignerCertificate() : null;
		string issuer = info != null ? info.GetSignerIssuerRDN() : "";
		byte[] serial = info != null ? info.GetSignerSerialNumber() : sbx200jo.h();
		byte[] ski = info != null ? info.GetSignerSubjectKeyIdentifier() : sbx200jo.h();
		item.signerIssuerRDN = issuer;
		item.signerSKI = ski;
		bool[] validate = sbx200jo.b(true);
		bool[] validateChain = sbx200jo.b(true);
		if (owner != null)
			owner.FireTimestampFound(issuer, serial, ski, tsaCertificate != null, validate, validateChain);
		int result = 1;
		if (sbx200jo.a(validate))
		{
			a(0, "ASiCVerifier.BeforeValidate.Timestamp", (object)timestamp);
			result = info == null ? 2 : ToResult(container.Validate(timestamp));
		}
		item.validationResult = result;
		if (result == 0 && sbx200jo.a(validateChain) && tsaCertificate != null)
			ValidateChain(item, tsaCertificate, info.Certificates, false);
		if (owner != null)
			owner.FireTimestampValidated(issuer, serial, ski, item.getTime(), result, item.chainValidationResult, item.chainValidationDetails);
	}

	protected bool IsExtracted(string fileName)
	{
		if (extractionMode == ExtractAll)
			return true;
		for (int i = 0; i < signatures.Count; i++)
		{
			sbx200aj item = signatures[i];
			if (extractionMode == ExtractSignedAndValid && item.validationResult != 0)
				continue;
			if (item.signedFiles.IndexOf(fileName) >= 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// The documents the mode selects (all; those a signature covers; those a valid signature covers) go to OutputPath (the owner may rename or skip each through
	/// FileExtractionStart); without a path, into OutputStream or else OutputBytes.
	/// </summary>
	protected void ExtractEntries(SBASiCContainer.TElASiCContainer container, SBArcZip.TElZipArchiveDirectoryEntry folder, MemoryStream collected)
	{
		for (int i = 0; i < folder.EntriesCount; i++)
		{
			SBArcZip.TElZipArchiveDirectoryEntry entry = folder[i];
			if (entry.IsDirectory)
			{
				if (!container.IsServiceEntry(entry))
					ExtractEntries(container, entry, collected);
				continue;
			}
			if (container.IsServiceEntry(entry) || !IsExtracted(entry.FileName))
				continue;
			string target = sbx200jo.y(outputPath) ? "" : SBStrUtils.__Global.PathConcatenate(outputPath, entry.FileName);
			string[] destFile = sbx200jo.p(target);
			if (owner != null)
				owner.FireFileExtractionStart(entry.FileName, (long)entry.FileSize, sbx200jo.d(entry.FileDateModified), destFile);
			string dest = sbx200jo.a(destFile);
			if (!sbx200jo.y(outputPath))
			{
				if (sbx200jo.y(dest))
					continue;
				container.Extract(entry, outputPath);
				if (!SBStrUtils.__Global.StringEquals(dest, target))
					File.Move(target, dest, true);
			}
			else
			{
				Stream into = outputStream != null ? outputStream : (Stream)collected;
				SBArcZip.TSBZipExtractionStreamNeededEvent handler = delegate(object sender, SBArcZip.TElZipArchiveDirectoryEntry e, ref Stream s) { s = into; };
				container.OnExtractionStreamNeeded += handler;
				try
				{
					container.Extract(entry, "");
				}
				finally
				{
					container.OnExtractionStreamNeeded -= handler;
				}
			}
		}
	}

	[sbx200jg("Verify")]
	public void ch()
	{
		if (sbx200jo.y(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0))
			sbx200jo.b(ErrorInvalidSetup, "Neither input filename nor an input stream have been provided");
		if (!sbx200jo.y(inputFile) && inputStream != null)
			sbx200jo.b(ErrorInvalidSetup, "Either input filename or input stream should be specified, but not both");
		if (!sbx200jo.y(inputFile) && !File.Exists(inputFile))
			sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
		signatures.Clear();
		currentSignature = null;
		SetSigningCertificate(null);
		signatureValidationResult = 1;
		allSignaturesValid = false;
		level = 0;
		hashAlgorithm = "";
		outputBytes = sbx200jo.h();
		validator.w();
		validator.s();
		validator.u();
		validator.ce();
		SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
		try
		{
			try
			{
				if (!sbx200jo.y(inputFile))
					container.Open(inputFile, true);
				else if (inputStream != null)
					container.Open(inputStream);
				else
					container.Open(new MemoryStream(inputBytes, false));
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to load the ASiC container");
			}
			try
			{
				a(0, "ASiCVerifier.AfterOpen.ASiCContainer", (object)container);
				bool allValid = container.ASiCSignatureCount > 0;
				for (int i = 0; i < container.ASiCSignatureCount; i++)
				{
					SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(i);
					bool validated = false;
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature sig = (SBASiCContainer.TElASiCCAdESSignature)signature;
						for (int j = 0; j < sig.SignatureEntryCount; j++)
						{
							VerifyCAdES(container, sig, sig[j], ref validated);
							allValid = allValid && currentSignature.validationResult == 0;
						}
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature sig = (SBASiCContainer.TElASiCXAdESSignature)signature;
						for (int j = 0; j < sig.SignatureEntryCount; j++)
						{
							VerifyXAdES(container, sig, sig[j], ref validated);
							allValid = allValid && currentSignature.validationResult == 0;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						VerifyTimestamp(container, (SBASiCContainer.TElASiCTimestamp)signature);
						allValid = allValid && currentSignature.validationResult == 0;
					}
				}
				allSignaturesValid = allValid;
				if (extractionMode != ExtractNone)
				{
					MemoryStream collected = new MemoryStream();
					ExtractEntries(container, container.Directory, collected);
					if (sbx200jo.y(outputPath) && outputStream == null)
						outputBytes = collected.ToArray();
				}
			}
			catch (nsoftware.SecureBlackbox.sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to verify the ASiC container");
			}
		}
		finally
		{
			Free(container);
		}
	}

	// ---- properties under the component's names ----

	public sbx200u ai() { return validator.BlockedCertificates; }
	public void c(sbx200u A_0) { validator.BlockedCertificates = A_0; }
	public sbx200u a0() { return validator.Certificates; }
	public sbx200ac a1() { return validator.CRLs; }
	public sbx200u ah() { return validator.KnownCertificates; }
	public void b(sbx200u A_0) { validator.KnownCertificates = A_0; }
	public sbx200ac aj() { return validator.KnownCRLs; }
	public void a(sbx200ac A_0) { ((sbx200kx)validator).KnownCRLs = A_0; }
	public sbx200ad al() { return validator.KnownOCSPs; }
	public void a(sbx200ad A_0) { ((sbx200kx)validator).KnownOCSPs = A_0; }
	public sbx200ad a2() { return validator.OCSPs; }
	public sbx200aj v() { return currentSignature; }
	public sbx200ak u() { return signatures; }
	public sbx200w x() { return signingCertificate; }
	public sbx200af br() { return validator.SocketSettings; }
	public sbx200al a7() { return validator.Timestamp; }
	public sbx200u bt() { return validator.TLSClientChain; }
	public void d(sbx200u A_0) { ((sbx200k2)validator).TLSClientChain = A_0; }
	public sbx200u bw() { return validator.TLSServerChain; }
	public sbx200ag bs() { return validator.TLSSettings; }
	public sbx200u ag() { return validator.TrustedCertificates; }
	public void a(sbx200u A_0) { validator.TrustedCertificates = A_0; }
	public sbx200w a3() { return validator.TSACertificate; }
	public bool y() { return allSignaturesValid; }
	public int ay() { return currentSignature != null ? currentSignature.chainValidationDetails : 0; }
	public int ax() { return currentSignature != null ? currentSignature.chainValidationResult : 3; }
	public string at() { return validator.ClaimedSigningTime; }
	public string t() { return contentType; }
	public int p() { return extractionMode; }
	public void a(int A_0) { extractionMode = A_0; }
	public string s() { return hashAlgorithm; }
	public bool ae() { return validator.IgnoreChainValidationErrors; }
	public void c(bool A_0) { validator.IgnoreChainValidationErrors = A_0; }
	public byte[] m() { return inputBytes; }
	public void a(byte[] A_0) { inputBytes = A_0; }
	public string g() { return inputFile; }
	public void d(string A_0) { inputFile = A_0; }
	public Stream h() { return inputStream; }
	public void a(Stream A_0) { inputStream = A_0; }
	public int r() { return level; }
	public bool aa() { return validator.OfflineMode; }
	public void a(bool A_0) { validator.OfflineMode = A_0; }
	public byte[] n() { return outputBytes; }
	public string k() { return outputPath; }
	public void e(string A_0) { outputPath = A_0; }
	public Stream j() { return outputStream; }
	public void b(Stream A_0) { outputStream = A_0; }
	/// <summary>The policy hash in its text form (the glue's byte/string conversion).</summary>
	public string bc() { byte[] hash = validator.SigPolicyHash; return sbx200jo.b(hash, 0, hash != null ? hash.Length : 0); }
	public string bd() { return validator.SigPolicyHashAlgorithm; }
	public string bb() { return validator.SigPolicyID; }
	public string be() { return validator.SigPolicyURI; }
	public string b1() { return profile; }
	public void h(string A_0) { profile = A_0; }
	public int az() { return currentSignature != null ? currentSignature.qualified : 0; }
	public int ad() { return validator.RevocationCheck; }
	public void c(int A_0) { validator.RevocationCheck = A_0; }
	public int w() { return signatureValidationResult; }
	public bool a6() { return validator.Timestamped; }
	public string au() { return validator.ValidatedSigningTime; }
	public string aw() { return validator.ValidationLog; }
	public string z() { return validator.ValidationMoment; }
	public void g(string A_0) { validator.ValidationMoment = A_0; }

	// ---- settings (Config) ----

	protected override string cb(string A_0)
	{
		if (validator.ck(A_0))
			return validator.cl(A_0);
		if (SBStrUtils.__Global.StringEquals(A_0, "ContentType", true))
			return sbx200ai.oc.a.a(contentType);
		return base.cb(A_0);
	}

	protected override void cc(string A_0, string A_1)
	{
		if (validator.ck(A_0))
			validator.cm(A_0, A_1);
		else
			base.cc(A_0, A_1);
	}

	// ---- class info ----

	public override sbx200t.lj cd()
	{
		return sbx200ai.oc.a;
	}

	public class oc : sbx200kg.li
	{
		public static readonly sbx200ai.oc a;

		protected oc()
		{
		}

		static oc()
		{
			sbx200ai.oc.a = new sbx200ai.oc();
		}

		public override Type ce()
		{
			return typeof(sbx200ai);
		}

		public override object cf(object A_0, object A_1)
		{
			return new sbx200ai(A_0, A_1);
		}

		public override void cg()
		{
			sbx200t.b(this);
		}

		public override void ch()
		{
			sbx200t.a(this);
		}
	}
}

/// <summary>Events of Asicverifier the ASiC verifier core (sbx200ai) raises.</summary>
public partial interface sbx200ah
{
	void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
	void FireFileExtractionStart(string fileName, long fileSize, string modDate, string[] destFile);
	void FireNotification(string eventID, string eventParam);
	void FireRetrieveCertificate(string URI);
	void FireRetrieveCRL(string URI);
	void FireRetrieveOCSPResponse(string URI);
	void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
	void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	void FireStoreCertificate(byte[] cert, string[] URI);
	void FireStoreCRL(byte[] CRL, string[] URI);
	void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI);
	void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
	void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
	void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept);
}
