using System;
using System.IO;

public partial class AuthenticodeSignerImpl : sbx200kg {
	/// <summary>
	/// Only 1 and 2 pass SetStatementType; the value goes through sbx200me.f before it reaches
	/// AddSignature.
	/// </summary>
	private const int StatementTypeIndividual = 1;
	private const int StatementTypeCommercial = 2;
	/// <summary>
	/// Type 1 sends TimestampSignature to LegacyTimestamp; any other stored value, in practice 2,
	/// goes to TrustedTimestamp.
	/// </summary>
	private const int TimestampTypeLegacy = 1;
	private const int TimestampTypeTrusted = 2;
	/// <summary>
	/// SetHashAlgorithm rejects a name when sbx200kj.e maps it to this value.
	/// </summary>
	private const int UnknownAlgorithm = 32767;
	/// <summary>
	/// These codes are passed with a message to sbx200jo helpers whenever a check in this class
	/// fails.
	/// </summary>
	private const int ErrorInvalidSetup = 1048578;
	private const int ErrorInvalidValue = 1048580;
	private const int ErrorUnsupported = 1048584;
	private const int ErrorInputFileNotFound = 28311553;
	private const int ErrorTimestampFailed = 28311555;

	// Standard constructor
	public AuthenticodeSignerImpl(object host, object context) : base(host, context) {
		// A host of another type leaves owner null, and every owner path is then skipped:
		// notifications, TLS validation forwarding, and the start event, which then always lets
		// signing go on.
		if (host is sbx200aq) {
			owner = (sbx200aq)host;
		}
		settings = new sbx200k2();
		// TLS certificate checks made over the settings' connections are forwarded to the owner by
		// HandleTLSCertValidate.
		settings.OnTLSCertValidate += new sbx200k6(this.HandleTLSCertValidate);
		claimedSigningTime = sbx200jo.g();
		hashAlgorithm = "SHA256";
		inputFile = sbx200jo.i();
		inputStream = null;
		outputFile = sbx200jo.i();
		outputStream = null;
		removeExistingSignatures = false;
		signatureDescription = sbx200jo.i();
		signatureURL = sbx200jo.i();
		// Defaults are SHA256, an individual statement and trusted timestamping.
		statementType = StatementTypeIndividual;
		timestampServer = sbx200jo.i();
		timestampType = TimestampTypeTrusted;
		tspHashAlgorithm = "";
		tspReqPolicy = "";
		// 1 * 1024 * 1024 = 1,048,576 bytes; Sign copies this into the manager's BufferSize.
		bufferSize = 1 * 1024 * 1024;
		tempPath = "";
		profile = "";
		signingCertificate = null;
		signingChain = new sbx200u();
		// Both fields start as the same object, so passing the chain from GetSigningChain back to
		// SetSigningChain is a no-op and no self-copy happens.
		assignedSigningChain = signingChain;
		externalCrypto = new sbx200ab();
		sbx200k8.a().j();
	}
	/// <summary>
	/// Releases the validator first, then hands each owned object to sbx200jo.a and stores what
	/// comes back, before the base class runs its own cj.
	/// </summary>
	public override void cj() {
		ReleaseValidator();
		// A ref argument must have exactly the parameter's type, so each field is copied into an
		// object variable, passed by ref and cast back.
		object obj = signingCertificate;
		sbx200jo.a(ref obj);
		signingCertificate = (sbx200w)obj;
		obj = signingChain;
		sbx200jo.a(ref obj);
		signingChain = (sbx200u)obj;
		obj = externalCrypto;
		sbx200jo.a(ref obj);
		externalCrypto = (sbx200ab)obj;
		obj = settings;
		sbx200jo.a(ref obj);
		settings = (sbx200k2)obj;
		base.cj();
	}
	// Events
	protected void HandleTimestampNeeded(object sender, Stream request, Stream response, ref bool success) {
		byte[] requestBytes = null;
		// success stays false when there is no owner, when no response was set, or when decoding
		// or writing the response throws, because the catch below discards the exception.
		success = false;
		SBUtils.__Global.SetLength(ref requestBytes, (int)request.Length);
		request.Position = 0;
		request.Read(requestBytes, 0, requestBytes == null ? 0 : requestBytes.Length);
		string requestText = sbx200jo.b(requestBytes, 0, requestBytes == null ? 0 : requestBytes.Length);
		timestampResponse = "";
		if (owner != null) {
			owner.FireNotification("TimestampRequest", requestText);
		}
		if (timestampResponse != null && timestampResponse.Length > 0) {
			try {
				byte[] responseBytes = sbx200jo.e(timestampResponse);
				response.Write(responseBytes, 0, responseBytes == null ? 0 : responseBytes.Length);
				success = true;
			} catch (Exception) {}
		}
	}
	/// <summary>
	/// Without an owner, accept is left as the caller passed it.
	/// </summary>
	protected void HandleTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
		if (owner != null) {
			owner.FireTLSCertValidate(serverHost, serverIP, accept);
		}
	}
	// Helpers
	protected bool FireStartEvent(int specifiedChecksum, int actualChecksum, bool signed) {
		bool result;
		if (owner == null) {
			result = true;
		} else {
			bool[] cancel = sbx200jo.b(false);
			owner.FireStart(specifiedChecksum, actualChecksum, signed, cancel);
			result = !sbx200jo.a(cancel);
		}
		return result;
	}
	/// <summary>
	/// StartTimestamp builds the request before any network work, so every failure after it must
	/// end in CancelTimestamp to leave the signature with no half-finished timestamp.
	/// </summary>
	protected void TimestampSignature(SBAuthenticode.TElAuthenticodeSignature signature) {
		byte[] request = signature.StartTimestamp(sbx200me.e(timestampType));
		try {
			if (SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true)) {
				InitValidator();
			}
			byte[] response;
			try {
				settings.ConnectionInfo.ah();
				if (timestampType == TimestampTypeLegacy) {
					response = LegacyTimestamp(request);
				} else {
					response = TrustedTimestamp(request);
				}
			} finally {
				if (certValidator != null) {
					settings.ValidationLog = certValidator.InternalLogger.Log.Text;
				}
				ReleaseValidator();
			}
			signature.CompleteTimestamp(response);
		} catch (Exception) {
			// The exception is rethrown after the cancel, so Sign still sees it.
			signature.CancelTimestamp();
			throw;
		}
	}
	/// <summary>
	/// Posts the raw request bytes as application/octet-stream to timestampServer and returns the
	/// whole reply body. The client writes the reply into a MemoryStream set as its OutputStream.
	/// </summary>
	protected byte[] LegacyTimestamp(byte[] request) {
		SBHTTPSClient.TElHTTPSClient client = new SBHTTPSClient.TElHTTPSClient();
		MemoryStream buffer;
		byte[] result;
		object obj;
		try {
			am(client);
			settings.b(client);
			settings.a(client);
			client.RequestParameters.ContentType = "application/octet-stream";
			a(0, "AuthenticodeSigner.BeforeLegacyTimestamp.HttpClient", (object)client);
			if (certValidator != null) {
				a(0, "AuthenticodeSigner.BeforeLegacyTimestamp.Validator", (object)certValidator);
			}
			buffer = new MemoryStream();
			try {
				client.OutputStream = buffer;
				// Any status other than 200 passes ErrorTimestampFailed, with the server's status
				// code and reason phrase, to sbx200jo.a.
				if (client.Post(timestampServer, request) != 200) {
					sbx200jo.a(ErrorTimestampFailed, "Timestamping failed. Status: {0}. Reason: {1}", new object[] {client.ServerStatusCode, client.ServerReasonPhrase});
				}
				result = SBStreams.__Global.StreamReadAll(buffer);
			} finally {
				// The client's OutputStream is cleared before the buffer is released, so the
				// client keeps no link to the released stream.
				client.OutputStream = null;
				obj = buffer;
				sbx200jo.a(ref obj);
				buffer = (MemoryStream)obj;
			}
		} finally {
			obj = client;
			sbx200jo.a(ref obj);
			client = (SBHTTPSClient.TElHTTPSClient)obj;
		}
		return result;
	}
	protected byte[] TrustedTimestamp(byte[] request) {
		SBHTTPSClient.TElHTTPSClient httpClient;
		SBTSPClient.TElCustomTSPClient tspClient = null;
		int status;
		int failureInfo = 0;
		int serverResult = 0;
		if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true)) {
			tspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
		} else if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true)) {
			tspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
		} else {
			sbx200jo.b(ErrorUnsupported, "Unsupported timestamp type");
		}
		// An explicit TspHashAlgorithm is set here first. The HTTP branch below falls back to the
		// signing hash only when this is empty, so the explicit value wins.
		if (!string.IsNullOrEmpty(tspHashAlgorithm)) {
			tspClient.HashAlgorithm = sbx200kj.e(tspHashAlgorithm);
		}
		if (!string.IsNullOrEmpty(tspReqPolicy)) {
			tspClient.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
		}
		// The HTTP client is built and configured for every scheme, but only the HTTP TSP client
		// is given it.
		httpClient = new SBHTTPSClient.TElHTTPSClient();
		byte[] reply = null;
		try {
			am(httpClient);
			settings.b(httpClient);
			settings.a(httpClient);
			if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true)) {
				// The file TSP client gets the signing hash name, not tspHashAlgorithm, and its
				// OnTimestampNeeded is routed to HandleTimestampNeeded.
				sbx200kj.a(tspClient as SBTSPClient.TElFileTSPClient, timestampServer, hashAlgorithm);
				(tspClient as SBTSPClient.TElFileTSPClient).OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
			} else {
				(tspClient as SBHTTPTSPClient.TElHTTPTSPClient).HTTPClient = httpClient;
				if (string.IsNullOrEmpty(tspHashAlgorithm)) {
					tspClient.HashAlgorithm = sbx200kj.e(hashAlgorithm);
				}
				tspClient.RequestFormat = (int)SBTSPClient.Unit.tcrfHTTP;
				(tspClient as SBHTTPTSPClient.TElHTTPTSPClient).URL = timestampServer;
			}
			a(0, "AuthenticodeSigner.BeforeTrustedTimestamp.HttpClient", (object)httpClient);
			a(0, "AuthenticodeSigner.BeforeTrustedTimestamp.TspClient", (object)tspClient);
			if (certValidator != null) {
				a(0, "AuthenticodeSigner.BeforeTrustedTimestamp.Validator", (object)certValidator);
			}
			// A nonzero status passes ErrorTimestampFailed to sbx200jo.a, with the status
			// formatted by sbx200jo.a(status, 5).
			status = tspClient.Timestamp(request, ref serverResult, ref failureInfo, ref reply);
			if (status != 0) {
				sbx200jo.a(ErrorTimestampFailed, "Timestamping failed: 0x{0}", new object[] {sbx200jo.a(status, 5)});
			}
		} finally {
			// Both clients are released whether or not Timestamp succeeded.
			object obj = tspClient;
			sbx200jo.a(ref obj);
			tspClient = (SBTSPClient.TElCustomTSPClient)obj;
			obj = httpClient;
			sbx200jo.a(ref obj);
			httpClient = (SBHTTPSClient.TElHTTPSClient)obj;
		}
		return reply;
	}
	/// <summary>
	/// If any step of building or tuning the validator throws, the partly built validator is
	/// released before the exception is rethrown.
	/// </summary>
	protected void InitValidator() {
		try {
			settings.cf();
			certValidator = new SBCertValidator.TElX509CertificateValidator();
			settings.a(certValidator);
			settings.CertValidatorTuner.a(certValidator);
		} catch (Exception) {
			ReleaseValidator();
			throw;
		}
	}
	protected void ReleaseValidator() {
		settings.CertValidatorTuner.b(certValidator);
		object obj = certValidator;
		sbx200jo.a(ref obj);
		certValidator = (SBCertValidator.TElX509CertificateValidator)obj;
		settings.cn();
	}
	// Accessors
	protected override string cb(string name) {
		string result;
		if (settings.ck(name)) {
			result = settings.cl(name);
		} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BufferSize")) {
			result = Factory.Instance.a((long)bufferSize);
		} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath")) {
			result = Factory.Instance.a(tempPath);
		} else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)) {
			result = sbx200t.lj.akm.a(timestampResponse);
		} else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) {
			result = sbx200t.lj.akm.a(tspHashAlgorithm);
		} else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)) {
			result = sbx200t.lj.akm.a(tspReqPolicy);
		} else {
			result = base.cb(name);
		}
		return result;
	}
	/// <summary>
	/// Writes a named setting, with the same precedence as cb. The TimestampResponse branch is how
	/// a host fills in the reply that HandleTimestampNeeded reads after its notification.
	/// </summary>
	protected override void cc(string name, string value) {
		if (settings.ck(name)) {
			settings.cm(name, value);
		} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BufferSize")) {
			// The current bufferSize is passed as the second argument to Factory.Instance.a
			// together with the text.
			bufferSize = Factory.Instance.a(value, bufferSize);
		} else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath")) {
			tempPath = Factory.Instance.b(value);
		} else if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true)) {
			timestampResponse = sbx200t.lj.akm.b(value);
		} else if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true)) {
			tspHashAlgorithm = Factory.Instance.b(value);
		} else if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true)) {
			tspReqPolicy = Factory.Instance.b(value);
		} else {
			base.cc(name, value);
		}
	}
	/// <summary>
	/// Null unless the host passed to the constructor is an sbx200aq.
	/// </summary>
	protected sbx200aq owner;
	protected sbx200k2 settings;
	protected System.DateTime claimedSigningTime;
	/// <summary>
	/// The name as given, not the numeric id; Sign and TrustedTimestamp each turn it into an id
	/// with sbx200kj.e.
	/// </summary>
	protected string hashAlgorithm;
	protected string inputFile;
	protected System.IO.Stream inputStream;
	protected string outputFile;
	protected System.IO.Stream outputStream;
	protected byte[] inputBytes;
	/// <summary>
	/// Reset at the start of each Sign; filled only when the result was saved to an internal
	/// MemoryStream.
	/// </summary>
	protected byte[] outputBytes;
	protected bool removeExistingSignatures;
	protected string signatureDescription;
	protected string signatureURL;
	protected int statementType;
	protected string timestampServer;
	protected int timestampType;
	protected string tspHashAlgorithm;
	protected string tspReqPolicy;
	protected int bufferSize;
	protected string tempPath;
	protected string profile;
	/// <summary>
	/// Filled through cc and cleared by HandleTimestampNeeded before each notification.
	/// </summary>
	protected string timestampResponse;
	protected sbx200w signingCertificate;
	protected sbx200u signingChain;
	/// <summary>
	/// The last chain passed to SetSigningChain, or null after a null was passed; signingChain
	/// itself is never replaced.
	/// </summary>
	protected sbx200u assignedSigningChain;
	/// <summary>
	/// Exists only while an https timestamp is in progress; TimestampSignature releases it
	/// afterwards.
	/// </summary>
	protected SBCertValidator.TElX509CertificateValidator certValidator;
	protected sbx200ab externalCrypto;
	public static void Register() {
		RegisterFactory(Factory.Instance);
	}
	public static void Unregister() {
		UnregisterFactory(Factory.Instance);
	}
	[sbx200jg("Sign")]
	public void Sign() {
		bool noInput;
		// When sbx200jo.y(inputFile) holds and no input stream is set, the input counts as missing
		// only if inputBytes is null or empty.
		if (sbx200jo.y(inputFile) ? (inputStream == null) : false) {
			noInput = inputBytes == null || inputBytes.Length == 0;
		} else {
			noInput = false;
		}
		if (noInput) {
			sbx200jo.b(ErrorInvalidSetup, "Neither input filename nor an input stream have been provided");
		}
		if (!sbx200jo.y(inputFile) ? !(inputStream == null) : false) {
			sbx200jo.b(ErrorInvalidSetup, "Either input filename or input stream should be specified, but not both");
		}
		if (!sbx200jo.y(inputFile) ? !System.IO.File.Exists(inputFile) : false) {
			sbx200jo.b(ErrorInputFileNotFound, "The input file does not exist");
		}
		if (!sbx200jo.y(outputFile) ? !(outputStream == null) : false) {
			sbx200jo.b(ErrorInvalidSetup, "Either output filename or output stream should be specified, but not both");
		}
		if (signingCertificate == null) {
			sbx200jo.b(ErrorInvalidSetup, "No signing certificate is provided");
		}
		settings.ce();
		SBAuthenticode.TElAuthenticodeManager manager;
		bool isSigned;
		SBAuthenticode.TElAuthenticodeSignature signature;
		System.IO.Stream input = null;
		System.IO.Stream output = null;
		// Reset before any work, so a cancelled or failed run leaves no bytes from an earlier run.
		outputBytes = sbx200jo.h();
		manager = new SBAuthenticode.TElAuthenticodeManager();
		object obj;
		try {
			manager.BufferSize = bufferSize;
			// inputBytes are used only when neither a file nor a stream decides the input; a
			// caller stream takes priority over them.
			if (sbx200jo.y(inputFile)) {
				if (inputStream == null) {
					input = sbx200ki.b(inputBytes);
				} else {
					input = inputStream;
				}
			}
			try {
				try {
					if (!sbx200jo.y(inputFile)) {
						isSigned = manager.Open(inputFile);
					} else {
						isSigned = manager.Open(input);
					}
					a(0, "AuthenticodeSigner.AfterOpen.Manager", (object)manager);
					// The manager's checksums are cast to int for the event; a false result
					// returns at once, and the finally blocks below still release the manager and
					// any internal input stream.
					if (!FireStartEvent((int)manager.SpecifiedChecksum, (int)manager.ActualChecksum, isSigned)) {
						return;
					}
					// Existing signatures are removed only when the file is already signed and the
					// flag is set; otherwise the new signature is added beside any others.
					if (isSigned && removeExistingSignatures) {
						manager.RemoveSignatures();
					}
					signature = manager.AddSignature(SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(sbx200kj.e(hashAlgorithm)), signingCertificate.NativeCertificate, sbx200me.f(statementType), signatureDescription, signatureURL, claimedSigningTime);
					// The configured chain is copied into the signature's certificate store so
					// that it is embedded with the signature.
					sbx200kk.a(signingChain, (SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, false);
					a(0, "AuthenticodeSigner.AfterSign.Signature", (object)signature);
					if (!sbx200jo.y(timestampServer)) {
						TimestampSignature(signature);
						a(0, "AuthenticodeSigner.AfterTimestamp.Timestamp", (object)signature.Timestamp);
					}
					a(0, "AuthenticodeSigner.BeforeSave.Manager", (object)manager);
					// With no output file and no caller stream, the result goes to a new
					// MemoryStream whose content becomes OutputBytes.
					if (!sbx200jo.y(outputFile)) {
						manager.Save(outputFile);
					} else {
						if (outputStream == null) {
							output = new System.IO.MemoryStream();
						} else {
							output = outputStream;
						}
						try {
							manager.Save(output);
							if (outputStream == null) {
								outputBytes = sbx200ki.b(output);
							}
						} finally {
							// Only streams made here are released; a caller's output stream is
							// left open for the caller.
							if (output != null && !ReferenceEquals(output, outputStream)) {
								obj = output;
								sbx200jo.a(ref obj);
								output = (System.IO.Stream)obj;
							}
						}
					}
				} catch (Exception error) {
					// Every exception from opening, signing, timestamping or saving is handed to
					// sbx200ki.a.
					sbx200ki.a(error);
				}
			} finally {
				// A caller's input stream is never released here; only the one built from
				// inputBytes is.
				if (input != null && !ReferenceEquals(input, inputStream)) {
					obj = input;
					sbx200jo.a(ref obj);
					input = (System.IO.Stream)obj;
					input = null;
				}
			}
		} finally {
			obj = manager;
			sbx200jo.a(ref obj);
			manager = (SBAuthenticode.TElAuthenticodeManager)obj;
		}
	}
	[sbx200jg("SignExternal")]
	public void SignExternal() {
		// The body only calls sbx200jo.e(); the two async methods below that return values return
		// null after the call.
		sbx200jo.e();
	}
	[sbx200jg("SignAsyncBegin")]
	public string SignAsyncBegin() {
		sbx200jo.e();
		return null;
	}
	[sbx200jg("SignAsyncEnd")]
	public void SignAsyncEnd(string asyncReply) {
		sbx200jo.e();
	}
	[sbx200jg("ExtractAsyncData")]
	public string ExtractAsyncData(string asyncReply) {
		sbx200jo.e();
		return null;
	}
	public sbx200u GetBlockedCertificates() {
		return settings.BlockedCertificates;
	}
	public string GetClaimedSigningTime() {
		// The stored DateTime is formatted by sbx200jo.d; SetClaimedSigningTime parses with
		// sbx200jo.w.
		return sbx200jo.d(claimedSigningTime);
	}
	public string GetHashAlgorithm() {
		return hashAlgorithm;
	}
	public byte[] GetInputBytes() {
		return inputBytes;
	}
	public string GetInputFile() {
		return inputFile;
	}
	public Stream GetInputStream() {
		return inputStream;
	}
	public sbx200u GetKnownCertificates() {
		return settings.KnownCertificates;
	}
	public sbx200ac GetKnownCRLs() {
		return settings.KnownCRLs;
	}
	public sbx200ad GetKnownOCSPs() {
		return settings.KnownOCSPs;
	}
	public byte[] GetOutputBytes() {
		return outputBytes;
	}
	public string GetOutputFile() {
		return outputFile;
	}
	public Stream GetOutputStream() {
		return outputStream;
	}
	public bool GetRemoveExistingSignatures() {
		return removeExistingSignatures;
	}
	public string GetSignatureDescription() {
		return signatureDescription;
	}
	public string GetSignatureURL() {
		return signatureURL;
	}
	public sbx200w GetSigningCertificate() {
		return signingCertificate;
	}
	public sbx200u GetSigningChain() {
		return signingChain;
	}
	public int GetStatementType() {
		return statementType;
	}
	public string GetTimestampServer() {
		return timestampServer;
	}
	public int GetTimestampType() {
		return timestampType;
	}
	public sbx200u GetTrustedCertificates() {
		return settings.TrustedCertificates;
	}
	public sbx200ae GetProxy() {
		return settings.Proxy;
	}
	public sbx200af GetSocketSettings() {
		return settings.SocketSettings;
	}
	public sbx200ag GetTLSSettings() {
		return settings.TLSSettings;
	}
	public sbx200u GetTLSClientChain() {
		return settings.TLSClientChain;
	}
	public sbx200u GetTLSServerChain() {
		return settings.TLSServerChain;
	}
	public bool GetIgnoreChainValidationErrors() {
		return settings.IgnoreChainValidationErrors;
	}
	public bool GetOfflineMode() {
		return settings.OfflineMode;
	}
	public int GetRevocationCheck() {
		return settings.RevocationCheck;
	}
	public string GetValidationLog() {
		return settings.ValidationLog;
	}
	public sbx200ab GetExternalCrypto() {
		return externalCrypto;
	}
	public string GetProfile() {
		return profile;
	}
	// Mutators
	public void SetBlockedCertificates(sbx200u value) {
		settings.BlockedCertificates = value;
	}
	public void SetClaimedSigningTime(string value) {
		claimedSigningTime = sbx200jo.w(value);
	}
	public void SetHashAlgorithm(string value) {
		// An empty value per sbx200jo.y resets the algorithm to SHA256 instead of failing.
		if (sbx200jo.y(value)) {
			hashAlgorithm = "SHA256";
			return;
		}
		int algorithm = sbx200kj.e(value);
		if (algorithm == UnknownAlgorithm) {
			sbx200jo.b(ErrorInvalidValue, "Unsupported hash algorithm");
		}
		// A name may be known to sbx200kj.e yet still be rejected when it has no Authenticode
		// digest mapping, shown by a result of 0.
		if (SBAuthenticode.__Global.GetAuthenticodeDigestAlgorithm(algorithm) == 0) {
			sbx200jo.b(ErrorInvalidValue, "Unsupported hash algorithm");
		}
		// The name is stored only after both checks.
		hashAlgorithm = value;
	}
	public void SetInputBytes(byte[] value) {
		inputBytes = sbx200jo.a(value);
	}
	public void SetInputFile(string value) {
		inputFile = value;
	}
	public void SetInputStream(Stream value) {
		inputStream = value;
	}
	public void SetKnownCertificates(sbx200u value) {
		settings.KnownCertificates = value;
	}
	public void SetKnownCRLs(sbx200ac value) {
		settings.KnownCRLs = value;
	}
	public void SetKnownOCSPs(sbx200ad value) {
		settings.KnownOCSPs = value;
	}
	public void SetOutputFile(string value) {
		outputFile = value;
	}
	public void SetOutputStream(Stream value) {
		outputStream = value;
	}
	public void SetRemoveExistingSignatures(bool value) {
		removeExistingSignatures = value;
	}
	public void SetSignatureDescription(string value) {
		signatureDescription = value;
	}
	public void SetSignatureURL(string value) {
		signatureURL = value;
	}
	public void SetSigningCertificate(sbx200w value) {
		// Same-reference assignment returns early; otherwise the current certificate would be
		// released before being cloned from itself.
		if (ReferenceEquals(signingCertificate, value)) {
			return;
		}
		object obj = signingCertificate;
		sbx200jo.a(ref obj);
		signingCertificate = (sbx200w)obj;
		if (value != null) {
			// The certificate is cloned into a new sbx200w, so later changes to the caller's
			// object do not reach the component.
			signingCertificate = new sbx200w();
			value.NativeCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, true);
		}
	}
	public void SetSigningChain(sbx200u value) {
		if (!ReferenceEquals(value, assignedSigningChain)) {
			if (value != null) {
				// The caller's chain content is passed into the component's own chain through c;
				// the caller's object is never stored.
				signingChain.c((sbx200jp)value);
				assignedSigningChain = signingChain;
			} else {
				// Null empties the chain; Sign then embeds no extra certificates.
				signingChain.Clear();
				assignedSigningChain = null;
			}
		}
	}
	public void SetStatementType(int value) {
		if (value != StatementTypeIndividual && value != StatementTypeCommercial) {
			sbx200jo.b(ErrorInvalidValue, "Cannot sign the binary with this statement type");
		}
		statementType = value;
	}
	public void SetTimestampServer(string value) {
		timestampServer = value;
	}
	public void SetTimestampType(int value) {
		// Only 1 (legacy) and 2 (trusted) are accepted.
		if (value != TimestampTypeLegacy && value != TimestampTypeTrusted) {
			sbx200jo.b(ErrorInvalidValue, "Cannot timestamp the binary with this timestamp type");
		}
		timestampType = value;
	}
	public void SetTrustedCertificates(sbx200u value) {
		settings.TrustedCertificates = value;
	}
	public void SetIgnoreChainValidationErrors(bool value) {
		settings.IgnoreChainValidationErrors = value;
	}
	public void SetOfflineMode(bool value) {
		settings.OfflineMode = value;
	}
	public void SetRevocationCheck(int value) {
		settings.RevocationCheck = value;
	}
	public void SetTLSClientChain(sbx200u value) {
		settings.TLSClientChain = value;
	}
	public void SetProfile(string value) {
		profile = value;
	}
	// Properties
	public sbx200u BlockedCertificates {
		get { return GetBlockedCertificates(); }
		set { SetBlockedCertificates(value); }
	}
	public string ClaimedSigningTime {
		get { return GetClaimedSigningTime(); }
		set { SetClaimedSigningTime(value); }
	}
	public string HashAlgorithm {
		get { return GetHashAlgorithm(); }
		set { SetHashAlgorithm(value); }
	}
	public byte[] InputBytes {
		get { return GetInputBytes(); }
		set { SetInputBytes(value); }
	}
	public string InputFile {
		get { return GetInputFile(); }
		set { SetInputFile(value); }
	}
	public Stream InputStream {
		get { return GetInputStream(); }
		set { SetInputStream(value); }
	}
	public sbx200u KnownCertificates {
		get { return GetKnownCertificates(); }
		set { SetKnownCertificates(value); }
	}
	public sbx200ac KnownCRLs {
		get { return GetKnownCRLs(); }
		set { SetKnownCRLs(value); }
	}
	public sbx200ad KnownOCSPs {
		get { return GetKnownOCSPs(); }
		set { SetKnownOCSPs(value); }
	}
	public byte[] OutputBytes {
		get { return GetOutputBytes(); }
	}
	public string OutputFile {
		get { return GetOutputFile(); }
		set { SetOutputFile(value); }
	}
	public Stream OutputStream {
		get { return GetOutputStream(); }
		set { SetOutputStream(value); }
	}
	public sbx200ae Proxy {
		get { return GetProxy(); }
	}
	public bool RemoveExistingSignatures {
		get { return GetRemoveExistingSignatures(); }
		set { SetRemoveExistingSignatures(value); }
	}
	public string SignatureDescription {
		get { return GetSignatureDescription(); }
		set { SetSignatureDescription(value); }
	}
	public string SignatureURL {
		get { return GetSignatureURL(); }
		set { SetSignatureURL(value); }
	}
	public sbx200w SigningCertificate {
		get { return GetSigningCertificate(); }
		set { SetSigningCertificate(value); }
	}
	public sbx200u SigningChain {
		get { return GetSigningChain(); }
		set { SetSigningChain(value); }
	}
	public sbx200af SocketSettings {
		get { return GetSocketSettings(); }
	}
	public int StatementType {
		get { return GetStatementType(); }
		set { SetStatementType(value); }
	}
	public string TimestampServer {
		get { return GetTimestampServer(); }
		set { SetTimestampServer(value); }
	}
	public int TimestampType {
		get { return GetTimestampType(); }
		set { SetTimestampType(value); }
	}
	public sbx200ag TLSSettings {
		get { return GetTLSSettings(); }
	}
	public sbx200u TLSClientChain {
		get { return GetTLSClientChain(); }
		set { SetTLSClientChain(value); }
	}
	public sbx200u TLSServerChain {
		get { return GetTLSServerChain(); }
	}
	public sbx200u TrustedCertificates {
		get { return GetTrustedCertificates(); }
		set { SetTrustedCertificates(value); }
	}
	public bool IgnoreChainValidationErrors {
		get { return GetIgnoreChainValidationErrors(); }
		set { SetIgnoreChainValidationErrors(value); }
	}
	public bool OfflineMode {
		get { return GetOfflineMode(); }
		set { SetOfflineMode(value); }
	}
	public int RevocationCheck {
		get { return GetRevocationCheck(); }
		set { SetRevocationCheck(value); }
	}
	public string ValidationLog {
		get { return GetValidationLog(); }
	}
	public sbx200ab ExternalCrypto {
		get { return GetExternalCrypto(); }
	}
	public string Profile {
		get { return GetProfile(); }
		set { SetProfile(value); }
	}
	// Base overrides
	public override sbx200t.lj cd() {
		return Factory.Instance;
	}
	// Component
	public class Factory : sbx200kg.li {
		// Methods
		public override Type ce() {
			return typeof(AuthenticodeSignerImpl);
		}
		public override object cf(object host, object context) {
			return new AuthenticodeSignerImpl(host, context);
		}
		/// <summary>
		/// cg and ch register and unregister this factory, just like the static Register and
		/// Unregister, which pass Instance.
		/// </summary>
		public override void cg() {
			AuthenticodeSignerImpl.RegisterFactory(this);
		}
		public override void ch() {
			AuthenticodeSignerImpl.UnregisterFactory(this);
		}
		// Construction & destruction
		protected Factory() {}
		static Factory() {
			Instance = new Factory();
		}
		public static readonly Factory Instance;
	}
	public static void RegisterFactory(sbx200t.lj factory) {
		sbx200t.b(factory);
	}
	public static void UnregisterFactory(sbx200t.lj factory) {
		sbx200t.a(factory);
	}
}
