using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>Events of Dcauthwebserver its core raises (the TLS server's, without received data, and the signing ones).</summary>
	public interface IDcauthwebserverEventSink
	{
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireCertificateValidate(long connectionID, bool[] accept);
		void FireConnect(long connectionID, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionID);
		void FireError(long connectionID, int errorCode, string description);
		void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
		void FireNotification(string eventID, string eventParam);
		void FireTLSEstablished(long connectionID);
		void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite);
		void FireTLSShutdown(long connectionID);
		void FireAuthAttempt(long connectionID, string username, string password, bool[] allow);
		void FireBeforeOpenStorage(long connectionId, string[] storageId, string[] signingCertificate, string[] certificatePassword);
		void FireCustomParametersReceived(long connectionId, string value);
		void FireKeySecretNeeded(long connectionId, string keyId, string[] keySecret);
		void FireLog(long connectionId, int logType, string details);
		void FireParameterReceived(long connectionId, string name, string value);
		void FirePasswordNeeded(string neededFor, string id, string[] password, bool[] cancel);
		void FireReadOption(long connectionId, string name, string[] value, bool[] success);
		void FireSelectCert(long connectionId, string[] commonName, string[] keyID, string[] keyUsage, string[] fingerprint, string[] storeType);
		void FireSignRequest(long connectionId, byte[] hash, string username, bool[] allow);
		void FireSignRequestCompleted(long connectionId, byte[] hash, string username, byte[] signature);
		void FireWriteOption(long connectionId, string name, string value);
	}

	/// <summary>The licence names Dcauthwebserver calls: runtime set-up (sbx200f) and the component check (sbx200c).</summary>
	public static class SecureBlackboxApi
	{
		public static void InitAPI()
		{
			sbx200f.a();
		}

		public static void WriteLicense(string runtimeKey)
		{
			sbx200f.a(runtimeKey);
		}
	}

	public static class SecureBlackboxConfig
	{
		/// <summary>Checks the licence for the component; raises the licence error when none is valid.</summary>
		public static void SimpleConfig(int productCode, Type componentType, string runtimeKey)
		{
			sbx200c.a(productCode, componentType, runtimeKey);
		}

		public static string SimpleConfig(int productCode, Type componentType, ref int flags)
		{
			return sbx200c.a(productCode, componentType, ref flags);
		}
	}

	/// <summary>The component's lock object on its core (sbx200t), as Dcauthwebserver sets it.</summary>
	internal static class DcauthwebserverCoreAccess
	{
		public static void set_SyncObj(this sbx200t core, object value)
		{
			core.h(value);
		}
	}

	public static class SecureBlackboxNode
	{
		public static string GetNodeId()
		{
			return sbx200d.a();
		}
	}

	/// <summary>
	/// The component as the TLS server core's event owner: its TLS server events passed on (received data, which the
	/// HTTP listener consumes itself, has no event on this component).
	/// </summary>
	internal sealed class DcauthwebserverServerRelay : sbx200ca
	{
		private readonly IDcauthwebserverEventSink FSink;

		public DcauthwebserverServerRelay(IDcauthwebserverEventSink sink)
		{
			FSink = sink;
		}

		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) { FSink.FireAccept(remoteAddress, remotePort, accept); }
		public void FireCertificateValidate(long connectionID, bool[] accept) { FSink.FireCertificateValidate(connectionID, accept); }
		public void FireConnect(long connectionID, string remoteAddress, int remotePort) { FSink.FireConnect(connectionID, remoteAddress, remotePort); }
		public void FireData(long connectionID, byte[] buffer) { }
		public void FireDisconnect(long connectionID) { FSink.FireDisconnect(connectionID); }
		public void FireError(long connectionID, int errorCode, string description) { FSink.FireError(connectionID, errorCode, description); }
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) { FSink.FireExternalSign(connectionID, operationId, hashAlgorithm, pars, data, signedData); }
		public void FireNotification(string eventID, string eventParam) { FSink.FireNotification(eventID, eventParam); }
		public void FireTLSEstablished(long connectionID) { FSink.FireTLSEstablished(connectionID); }
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) { FSink.FireTLSPSK(connectionID, identity, PSK, ciphersuite); }
		public void FireTLSShutdown(long connectionID) { FSink.FireTLSShutdown(connectionID); }
	}

	/// <summary>
	/// One signing request's view of the component: the DC authentication core (sbx200bk) raises its events without a
	/// connection; this passes them on to the component with the connection the request came on.
	/// </summary>
	internal sealed class DcauthwebserverRequestRelay : sbx200bj
	{
		private readonly IDcauthwebserverEventSink FSink;
		private readonly long FConnectionId;

		public DcauthwebserverRequestRelay(IDcauthwebserverEventSink sink, long connectionId)
		{
			FSink = sink;
			FConnectionId = connectionId;
		}

		public void FireCustomParametersReceived(string value) { FSink.FireCustomParametersReceived(FConnectionId, value); }
		public void FireError(int errorCode, string description) { FSink.FireError(FConnectionId, errorCode, description); }
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) { FSink.FireExternalSign(FConnectionId, operationId, hashAlgorithm, pars, data, signedData); }
		public void FireKeySecretNeeded(string keyId, string[] keySecret) { FSink.FireKeySecretNeeded(FConnectionId, keyId, keySecret); }
		public void FireNotification(string eventID, string eventParam) { FSink.FireNotification(eventID, eventParam); }
		public void FireParameterReceived(string name, string value) { FSink.FireParameterReceived(FConnectionId, name, value); }
		public void FirePasswordNeeded(string neededFor, string id, string[] password, bool[] cancel) { FSink.FirePasswordNeeded(neededFor, id, password, cancel); }
		public void FireSelectCert(string[] commonName, string[] keyID, string[] keyUsage, string[] fingerprint, string[] storeType) { FSink.FireSelectCert(FConnectionId, commonName, keyID, keyUsage, fingerprint, storeType); }
		public void FireSignRequest(byte[] hash, string username, bool[] allow) { FSink.FireSignRequest(FConnectionId, hash, username, allow); }
		public void FireSignRequestCompleted(byte[] hash, string username, byte[] signature) { FSink.FireSignRequestCompleted(FConnectionId, hash, username, signature); }
		// the web server reports no storage, TLS or time-stamp events of the signing
		public void FireStoreCertificate(byte[] cert, string[] URI) { }
		public void FireStoreOCSPResponse(byte[] OCSPResponse, string[] URI) { }
		public void FireTLSCertValidate(string serverHostname, string serverIP, bool[] accept) { }
		public void FireTimestampFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) { }
		public void FireTimestampValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) { }
	}

	/// <summary>
	/// Core of Dcauthwebserver: an HTTP server (the HTTP server core) whose signing endpoint takes the requests of the
	/// client-side signing module: a POST to SignEndpoint is signed by the glue's DC authentication core (sbx200bk) with
	/// the signing key of the storage (StorageId, SigningCertificate, CertPassword, KeyId/KeySecret; the component may
	/// change the storage for the request in BeforeOpenStorage) and answered with the core's response; the reply carries
	/// AllowOrigin as Access-Control-Allow-Origin when it is set, and an OPTIONS request to the endpoint (a browser's
	/// preflight) is answered with the methods and headers the endpoint takes. Other requests are left to the listener.
	/// </summary>
	public class DcauthwebserverCore : HttpServerCore
	{
		private string FAllowOrigin = "";
		private string FSignEndpoint = "/sign";
		private string FStorageId = "";
		private string FSigningCertificate = "";
		private string FCertPassword = "";
		private string FKeyId = "";
		private string FKeySecret = "";

		public DcauthwebserverCore(object owner, object options) : base(owner, options)
		{
		}

		private IDcauthwebserverEventSink Sink;

		/// <summary>The component is kept as the signing events' owner, and through a relay as the TLS server's.</summary>
		protected override void ao(object owner, object options)
		{
			Sink = owner as IDcauthwebserverEventSink;
			if (Sink != null)
			{
				bre = new DcauthwebserverServerRelay(Sink);
			}
			else
			{
				base.ao(owner, options);
			}
		}

		/// <summary>The request path (the URL without query) is the endpoint's, case-insensitive.</summary>
		private bool IsSignEndpoint(string url)
		{
			string path = url ?? "";
			int query = path.IndexOf('?');
			if (query >= 0)
			{
				path = path.Substring(0, query);
			}
			return SBStrUtils.__Global.StringEquals(path, FSignEndpoint, true);
		}

		protected override void a1(object sender, long connectionId, string username, string password, ref bool allow)
		{
			IDcauthwebserverEventSink sink = Sink;
			if (sink != null)
			{
				bool[] box = sbx200jo.b(allow);
				sink.FireAuthAttempt(connectionId, username, password, box);
				allow = sbx200jo.a(box);
			}
		}

		protected override void a2(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
		{
			IDcauthwebserverEventSink sink = Sink;
			if (sink == null || !IsSignEndpoint(request.URL))
			{
				return;
			}
			handled = true;
			if (!SBStrUtils.__Global.StringIsEmpty(FAllowOrigin))
			{
				bqz.SetResponseHeader(connectionId, "Access-Control-Allow-Origin", FAllowOrigin);
			}
			if (request.Method == SBHTTPSCommon.TSBHTTPMethod.hmOptions)
			{
				bqz.SetResponseHeader(connectionId, "Access-Control-Allow-Methods", "POST, OPTIONS");
				bqz.SetResponseHeader(connectionId, "Access-Control-Allow-Headers", "Content-Type");
				bqz.SetResponseStatus(connectionId, 200);
				return;
			}
			if (request.Method != SBHTTPSCommon.TSBHTTPMethod.hmPost)
			{
				bqz.SetResponseStatus(connectionId, 405);
				bqz.SetResponseHeader(connectionId, "Allow", "POST, OPTIONS");
				return;
			}
			string output = null;
			sbx200bk signer = new sbx200bk(new DcauthwebserverRequestRelay(sink, connectionId), null);
			try
			{
				string[] storageId = new string[] { FStorageId };
				string[] signingCertificate = new string[] { FSigningCertificate };
				string[] certificatePassword = new string[] { FCertPassword };
				sink.FireBeforeOpenStorage(connectionId, storageId, signingCertificate, certificatePassword);
				signer.s(storageId[0]);
				signer.u(signingCertificate[0]);
				signer.v(certificatePassword[0]);
				signer.q(FKeyId);
				signer.r(FKeySecret);
				signer.t(bqz.GetRequestString(connectionId));
				signer.cv();
				output = signer.co();
			}
			catch (Exception error)
			{
				int code = error is sbx200n ? ((sbx200n)error).a() : (error is SBBaseClasses.ESecureBlackboxError ? ((SBBaseClasses.ESecureBlackboxError)error).ErrorCode : -1);
				sink.FireError(connectionId, code, error.Message);
				bqz.SetResponseStatus(connectionId, 500);
				bqz.SetResponseString(connectionId, error.Message, "text/plain");
				return;
			}
			finally
			{
				signer.Dispose();
			}
			bqz.SetResponseStatus(connectionId, 200);
			bqz.SetResponseString(connectionId, output, "text/plain");
		}

		// ---- the names the component calls ----
		public object get_SyncObj() { return this.ft(); }
		public string get_Charset() { return this.ar(); }
		public void ThrowAsyncException(sbx200n error) { this.a(error); }
		public string funcConfig(string configurationString) { return this.ce(configurationString); }
		public void funcStart() { this.Start(); }
		public void funcStop() { this.Stop(); }
		public string funcListClients() { return this.ListClients(); }
		public void funcPinClient(long connectionId) { this.PinClient(connectionId); }
		public void funcDropClient(long connectionId, bool forced) { this.DropClient(connectionId, forced); }

		public bool get_PropActive() { return GetActive(); }
		public string get_PropAllowOrigin() { return FAllowOrigin; }
		public void set_PropAllowOrigin(string value) { FAllowOrigin = value ?? ""; }
		public bool get_PropAuthBasic() { return GetAuthBasic(); }
		public void set_PropAuthBasic(bool value) { SetAuthBasic(value); }
		public bool get_PropAuthDigest() { return GetAuthDigest(); }
		public void set_PropAuthDigest(bool value) { SetAuthDigest(value); }
		public int get_PropAuthDigestExpire() { return GetAuthDigestExpire(); }
		public void set_PropAuthDigestExpire(int value) { SetAuthDigestExpire(value); }
		public string get_PropAuthRealm() { return GetAuthRealm(); }
		public void set_PropAuthRealm(string value) { SetAuthRealm(value); }
		public int get_PropBoundPort() { return GetBoundPort(); }
		public string get_PropCertPassword() { return FCertPassword; }
		public void set_PropCertPassword(string value) { FCertPassword = value ?? ""; }
		public int get_PropErrorOrigin() { return GetErrorOrigin(); }
		public void set_PropErrorOrigin(int value) { SetErrorOrigin(value); }
		public int get_PropErrorSeverity() { return GetErrorSeverity(); }
		public void set_PropErrorSeverity(int value) { SetErrorSeverity(value); }
		public sbx200ab get_PropExternalCrypto() { return GetExternalCrypto(); }
		public int get_PropHandshakeTimeout() { return GetHandshakeTimeout(); }
		public void set_PropHandshakeTimeout(int value) { SetHandshakeTimeout(value); }
		public string get_PropHost() { return GetHost(); }
		public void set_PropHost(string value) { SetHost(value); }
		public string get_PropKeyId() { return FKeyId; }
		public void set_PropKeyId(string value) { FKeyId = value ?? ""; }
		public string get_PropKeySecret() { return FKeySecret; }
		public void set_PropKeySecret(string value) { FKeySecret = value ?? ""; }
		public sbx200bn get_PropPinnedClient() { return GetPinnedClient(); }
		public sbx200u get_PropPinnedClientChain() { return GetPinnedClientChain(); }
		public int get_PropPort() { return GetPort(); }
		public void set_PropPort(int value) { SetPort(value); }
		public int get_PropPortRangeFrom() { return GetPortRangeFrom(); }
		public void set_PropPortRangeFrom(int value) { SetPortRangeFrom(value); }
		public int get_PropPortRangeTo() { return GetPortRangeTo(); }
		public void set_PropPortRangeTo(int value) { SetPortRangeTo(value); }
		public sbx200u get_PropServerCertificates() { return GetServerCertificates(); }
		public void set_PropServerCertificates(sbx200u value) { SetServerCertificates(value); }
		public int get_PropSessionTimeout() { return GetSessionTimeout(); }
		public void set_PropSessionTimeout(int value) { SetSessionTimeout(value); }
		public string get_PropSignEndpoint() { return FSignEndpoint; }
		public void set_PropSignEndpoint(string value) { FSignEndpoint = value ?? ""; }
		public string get_PropSigningCertificate() { return FSigningCertificate; }
		public void set_PropSigningCertificate(string value) { FSigningCertificate = value ?? ""; }
		public sbx200af get_PropSocketSettings() { return GetSocketSettings(); }
		public string get_PropStorageId() { return FStorageId; }
		public void set_PropStorageId(string value) { FStorageId = value ?? ""; }
		public sbx200ag get_PropTLSSettings() { return GetTLSSettings(); }
		public bool get_PropUseTLS() { return GetUseTLS(); }
		public void set_PropUseTLS(bool value) { SetUseTLS(value); }
		public sbx200ap get_PropUsers() { return GetUsers(); }
		public void set_PropUsers(sbx200ap value) { SetUsers(value); }
		public string get_PropWebsiteName() { return GetWebsiteName(); }
		public void set_PropWebsiteName(string value) { SetWebsiteName(value); }

		public override sbx200t.lj cd()
		{
			return DcauthwebserverCore.Registration.a;
		}

		public new class Registration : HttpServerCore.Registration
		{
			new public static readonly DcauthwebserverCore.Registration a;

			protected Registration()
			{
			}

			static Registration()
			{
				a = new DcauthwebserverCore.Registration();
			}

			public override Type ce()
			{
				return typeof(DcauthwebserverCore);
			}

			public override object cf(object owner, object options)
			{
				return new DcauthwebserverCore(owner, options);
			}
		}
	}
}
