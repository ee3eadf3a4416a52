using System;
using SBSSLServer;
using SBTCPServer;
using SBHTTPSServer;
using SBHTTPSCommon;
using SBBaseClasses;

namespace SBWebDAVServer
{
	/// <summary>
	/// One connection of TElSimpleWebDAVServer: a WebDAV server engine (over its own HTTP(S)
	/// server) on the accepted socket, working on the owner's file system adapter and lock list
	/// with the owner's TLS, authentication and lock settings. Users of the owner's list (or its
	/// OnAuthAttempt handler) authorize Basic/Digest requests; OnBeforeRequest and OnQueryQuota of
	/// the owner are asked with this connection's id.
	/// </summary>
	public class TElSimpleWebDAVServerThread : TElSimpleSSLServerThread
	{
		protected internal TElWebDAVServer FWebDAV;

		private TElSimpleWebDAVServer GetWebDAVOwner()
		{
			return (object)FOwner as TElSimpleWebDAVServer;
		}

		protected internal override TElTransportControlBase CreateTransport()
		{
			FWebDAV = new TElWebDAVServer();
			return FWebDAV;
		}

		protected internal override TElSSLServer GetSSLServer()
		{
			return FWebDAV != null && FWebDAV.FHTTPSServer != null ? FWebDAV.FHTTPSServer.SSLServer : null;
		}

		/// <summary>
		/// Copies the owner's TLS settings into the engine inside the HTTP server and the owner's
		/// WebDAV settings into this connection's WebDAV server, and hooks their events.
		/// </summary>
		protected internal override void Setup()
		{
			TElSimpleWebDAVServer owner = GetWebDAVOwner();
			TElSSLServer srv = FWebDAV.FHTTPSServer.SSLServer;
			srv.Enabled = owner.UseTLS;
			srv.CertStorage = owner.CertStorage;
			srv.Configure(owner.FConfiguration);
			srv.Versions = owner.Versions;
			srv.Options = owner.Options;
			srv.RenegotiationAttackPreventionMode = owner.RenegotiationAttackPreventionMode;
			srv.ClientAuthentication = owner.ClientAuthentication;
			srv.AuthenticationLevel = owner.AuthenticationLevel;
			srv.ForceCertificateChain = owner.ForceCertificateChain;
			srv.IgnoreServerNameExtension = owner.IgnoreServerNameExtension;
			srv.SessionPool = owner.SessionPool;
			srv.ClientCertStorage = owner.ClientCertStorage;
			srv.KeyStorage = owner.KeyStorage;
			srv.Extensions.Assign(owner.Extensions);
			int i;
			for (i = 0; i <= 241; i++)
				srv[(short)i] = owner[(short)i];
			for (i = 1; i <= 30; i++)
				srv[i] = owner.get_ECCurves(i);
			for (i = 0; i <= 2; i++)
				srv.set_ECPoints(i, owner.get_ECPoints(i));
			srv.ECCurveType = owner.ECCurveType;
			FWebDAV.SetSSLMode(owner.UseTLS);

			TElHTTPSServer http = FWebDAV.FHTTPSServer;
			http.AuthRealm = owner.FAuthRealm;
			http.AuthBasic = owner.FAuthBasic;
			http.AuthDigest = owner.FAuthDigest;
			http.AuthDigestExpire = owner.FAuthDigestExpire;

			FWebDAV.SetFileSystemAdapter(owner.CurrentFSAdapter());
			FWebDAV.SetGlobalLockList(owner.CurrentLockList());
			FWebDAV.FDefaultLockTimeout = owner.FDefaultLockTimeout;
			FWebDAV.FAllowInfinity = owner.FAllowInfinity;
			FWebDAV.FPublishExclusiveLocks = owner.FPublishExclusiveLocks;
			FWebDAV.FPublishSharedLocks = owner.FPublishSharedLocks;
			FWebDAV.FDeleteWithProperties = owner.FDeleteWithProperties;

			FWebDAV.FOnSend = DoSrvSend;
			FWebDAV.FOnReceive = DoSrvReceive;
			FWebDAV.FOnCertificateValidate = DoCertificateValidate;
			FWebDAV.FOnCiphersNegotiated = DoCiphersNegotiated;
			FWebDAV.FOnSSLError = DoSSLError;
			FWebDAV.FOnVerifyUserAuthInfo = DoVerifyUser;
			FWebDAV.FOnGetUserDigestAuthInfo = DoDigestInfo;
			FWebDAV.FOnBeforeRequest = DoBeforeRequest;
			// The engine refuses uploads beyond the quota it is told; without the owner's handler
			// there is no quota to ask for.
			if (owner.FOnQueryQuota != null)
				FWebDAV.FOnQueryQuota = DoQueryQuota;
		}

		protected internal void DoVerifyUser(object Sender, TElHTTPServerRequestParams ReqParams, TSBHTTPAuthMechanism AuthMechanism, string Username, string AuthInfo, ref bool Accept)
		{
			TElSimpleWebDAVServer owner = GetWebDAVOwner();
			Accept = owner.FUsers != null && owner.FUsers.IsValidPassword(Username, AuthInfo);
			if (owner.FOnAuthAttempt != null)
				owner.FOnAuthAttempt(owner, ThreadId, Username, AuthInfo, ref Accept);
		}

		/// <summary>Digest: the user's HA1 first; its password only when HA1 is not known.</summary>
		protected internal void DoDigestInfo(object Sender, TElHTTPServerRequestParams ReqParams, string Username, bool PasswordExpected, ref string AuthInfo, ref bool Accept)
		{
			TElSimpleWebDAVServer owner = GetWebDAVOwner();
			SBUsers.TElCustomUser user = owner.FUsers != null ? owner.FUsers.FindUser(Username) : null;
			Accept = user != null;
			if (user == null)
				return;
			if (PasswordExpected)
				AuthInfo = user.Password;
			else
				AuthInfo = user is TElHTTPSUser ? ((TElHTTPSUser)user).PasswordHA1 : "";
			if (AuthInfo == null)
				AuthInfo = "";
		}

		protected internal void DoBeforeRequest(object Sender, TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase)
		{
			TElSimpleWebDAVServer owner = GetWebDAVOwner();
			if (owner.FOnBeforeRequest != null)
				owner.FOnBeforeRequest(owner, ThreadId, Params, ref Accept, ref StatusCode, ref ReasonPhrase);
		}

		protected internal void DoQueryQuota(object Sender, ref long Available, ref long Used)
		{
			TElSimpleWebDAVServer owner = GetWebDAVOwner();
			if (owner.FOnQueryQuota != null)
				owner.FOnQueryQuota(owner, ThreadId, FWebDAV.FUsername, ref Available, ref Used);
		}
	}
}
