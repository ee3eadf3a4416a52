using System;
using System.IO;
using SBBaseClasses;
using SBUtils;
using SBStrUtils;
using SBStringList;
using SBX509;
using SBHTTPSServer;
using SBHTTPSCommon;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;

namespace SBSAMLIdentityProvider
{
	/// <summary>
	/// The HTTP side of the identity provider: request headers and body from the HTTPS server,
	/// the IdP session cookie, dispatch by path, and the reply.
	/// </summary>
	public partial class TElSAMLIdentityProvider
	{
		protected internal void DoRequestHeadersReceived(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
		{
			ProcessHeaders(RequestInfo, ref Accepted);
		}

		protected internal void DoData(object Sender, byte[] Buffer)
		{
			FData.Write(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}

		protected internal void DoRequestBodyReceived(object Sender, TElHTTPServerRequestParams RequestInfo)
		{
			FData.Position = 0;
			ProcessRequest();
			SendResponse();
		}

		protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;
			if (FOnReceive != null)
				FOnReceive(this, ref Buffer, MaxSize, out Written);
		}

		protected internal void DoSend(object Sender, byte[] Buffer)
		{
			if (FOnSend != null)
				FOnSend(this, Buffer);
		}

		protected internal virtual void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (FOnSSLError != null)
				FOnSSLError(this, ErrorCode, Fatal, Remote);
		}

		protected internal void DoOpenConnection(object Sender)
		{
			if (FOnOpenConnection != null)
				FOnOpenConnection(this);
		}

		protected internal void DoCloseConnection(object Sender, TSBCloseReason CloseDescription)
		{
			if (FOnCloseConnection != null)
				FOnCloseConnection(this, CloseDescription);
		}

		/// <summary>
		/// Certificates of the back-channel HTTPS client (artifact resolution at the service
		/// provider) are accepted unless an OnCertificateValidate handler says otherwise.
		/// </summary>
		protected internal void DoCertificateValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvOk;
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
		}

		/// <summary>
		/// Checks the licence (as the service provider does), finds or creates the IdP session of
		/// the request's session cookie, and handles a request without a body at once.
		/// </summary>
		protected internal void ProcessHeaders(TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(25)))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (FSessionMgr == null)
				throw new EElSAMLIDPError(__Global.SNoSessionManager);
			FCurrentRequest = RequestInfo;
			FCurrentResponse = new TElHTTPServerResponseParams();
			FCurrentRequest.URL = __Global.URLExtractPath(FCurrentRequest.URL);
			FCurrentResponse.ContentLength = 0;
			FCurrentResponse.UseChunkedTransfer = false;
			FCurrentResponse.StatusCode = 500;
			FData.SetLength(0);
			FResponse.SetLength(0);
			FDestroySession = false;
			Accepted = true;
			string sessid = GetSessionCookie();
			FCurrentSession = null;
			if (!string.IsNullOrEmpty(sessid))
				FCurrentSession = FSessionMgr.Find(sessid) as TElSAMLIDPSession;
			if ((FCurrentSession != null) && (SBUtils.__Global.DateTimeCompare(SBUtils.__Global.UTCNow(), FCurrentSession.Expires) > 0))
				DestroySession();
			if (FCurrentSession == null)
			{
				TElSAMLIDPSession sess = new TElSAMLIDPSession();
				sess.Generate(FSessionTTL);
				sess.URL = FCurrentRequest.URL;
				FSessionMgr.Add(sess);
				FCurrentSession = sess;
				ChangeSessionStage(TSBSAMLIDPStage.idpsStart);
				if (FOnSessionCreate != null)
					FOnSessionCreate(this, sess);
			}
			if (FCurrentRequest.ContentLength <= 0)
			{
				ProcessRequest();
				SendResponse();
			}
		}

		/// <summary>
		/// The value of the IdP session cookie among the request's Cookie headers, or empty.
		/// </summary>
		protected internal string GetSessionCookie()
		{
			string result = SBStrUtils.__Global.EmptyString;
			for (int i = 0; i < FCurrentRequest.Cookies.Count; i++)
			{
				string[] parts = FCurrentRequest.Cookies[i].Split(new char[] { ';', ',' });
				for (int j = 0; j < parts.Length; j++)
				{
					string p = parts[j].Trim();
					int eq = p.IndexOf('=');
					if (eq <= 0)
						continue;
					if (SBStrUtils.__Global.StringEquals(p.Substring(0, eq).Trim(), FSessionCookieName))
						result = p.Substring(eq + 1).Trim().Trim('"');
				}
			}
			return result;
		}

		protected internal void ChangeSessionStage(TSBSAMLIDPStage Stage)
		{
			if (FCurrentSession != null)
				FCurrentSession.Stage = Stage;
		}

		/// <summary>
		/// Removes the current session from the manager, expires its cookie and frees it.
		/// </summary>
		protected internal bool DestroySession()
		{
			if (FCurrentSession == null)
				return false;
			TElSAMLSession removed = FSessionMgr.Remove(FCurrentSession.Session);
			if (removed == null)
				return false;
			FCurrentResponse.Cookies.Add(FSessionCookieName + "=" + FCurrentSession.Session + "; Path=/; Expires=" +
				TElHTTPUtils.DateTimeToHTTPTime(SBUtils.__Global.UnixTimeToDateTime(0)));
			ChangeSessionStage(TSBSAMLIDPStage.idpsFinish);
			if (FOnSessionDestroy != null)
				FOnSessionDestroy(this, FCurrentSession);
			FreeSessionRequest(FCurrentSession);
			FCurrentSession = null;
			object tmp = removed;
			SBUtils.__Global.FreeAndNil(ref tmp);
			return true;
		}

		/// <summary>
		/// Frees the request a session keeps between the AuthnRequest and the login (and the DOM
		/// document held in its Tag).
		/// </summary>
		protected internal static void FreeSessionRequest(TElSAMLSession Session)
		{
			if (Session.Request == null)
				return;
			SBXMLSAMLProtocol.TElSAMLRequestAbstractType req = Session.Request;
			Session.Request = null;
			FreeRequest(ref req);
		}

		protected internal static void FreeRequest(ref SBXMLSAMLProtocol.TElSAMLRequestAbstractType Req)
		{
			if (Req == null)
				return;
			object tmp = Req.Tag;
			Req.Tag = null;
			if (tmp != null)
				SBUtils.__Global.FreeAndNil(ref tmp);
			tmp = Req.Handler;
			Req.Handler = null;
			if (tmp != null)
				SBUtils.__Global.FreeAndNil(ref tmp);
			tmp = Req;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Req = null;
		}

		/// <summary>
		/// Sets the reply status as the service provider does: 400 and 500 destroy the session and
		/// write the error text, unless OnResponseStatusCode decides otherwise.
		/// </summary>
		protected internal void SetResponseStatus(int Value)
		{
			int val = Value;
			bool destroySession = (Value == 400) || (Value == 500);
			string e = __Global.SInternalError;
			if (FOnResponseStatusCode != null)
				FOnResponseStatusCode(this, ref val, ref e, ref destroySession);
			if (destroySession && !string.IsNullOrEmpty(e))
			{
				FResponse.SetLength(0);
				byte[] ebytes = SBStrUtils.__Global.StrToUTF8(e);
				FResponse.Write(ebytes, 0, ebytes.Length);
				FCurrentResponse.ContentType = "text/plain";
			}
			FCurrentResponse.StatusCode = val;
			FDestroySession = destroySession;
		}

		/// <summary>
		/// Path of the current request without its query.
		/// </summary>
		protected internal string RequestPath()
		{
			string s = FCurrentRequest.URL;
			int p = SBStrUtils.__Global.StringIndexOf(s, '?');
			if (p >= 0)
				s = SBStrUtils.__Global.StringSubstring(s, 0, p);
			return s;
		}

		/// <summary>
		/// Dispatches by path: metadata, single sign-on (AuthnRequest and the login form),
		/// single logout, artifact resolution, attribute queries, and with AllowIDPSSO the IdP's
		/// own SSO page and the IdP-initiated links. Anything else is 404.
		/// </summary>
		protected internal void ProcessRequest()
		{
			string path = RequestPath();
			if (SBStrUtils.__Global.StringEquals(path, FMetadataURL))
				SupplyMetadata();
			else if (SBStrUtils.__Global.StringEquals(path, FSSO))
				ProcessSingleSignOn();
			else if (SBStrUtils.__Global.StringEquals(path, FSLS))
				ProcessSingleLogout();
			else if (!string.IsNullOrEmpty(FARS) && SBStrUtils.__Global.StringEquals(path, FARS))
				ProcessArtifactResolve();
			else if (!string.IsNullOrEmpty(FAQS) && SBStrUtils.__Global.StringEquals(path, FAQS))
				ProcessAttributeQuery();
			else if (FAllowIDPSSO && SBStrUtils.__Global.StringEquals(path, FIDPSSOPage))
				SupplyIdPSSOPage();
			else if (FAllowIDPSSO && (FindIdPSSOLink(path) != null))
				ProcessIdPSSOLink(FindIdPSSOLink(path));
			else
				SetResponseStatus(404);
		}

		protected internal void SupplyMetadata()
		{
			SaveMetadata(FResponse);
			FCurrentResponse.ContentType = "application/xml";
			SetResponseStatus(200);
		}

		/// <summary>
		/// The IdP's own page listing the IdP-initiated sign-on links: OnPageContent is asked for
		/// its size (Size 0), then for the content.
		/// </summary>
		protected internal void SupplyIdPSSOPage()
		{
			byte[] content = SBUtils.__Global.EmptyArray();
			int size = 0;
			if (FOnPageContent != null)
			{
				FOnPageContent(this, FCurrentRequest, FCurrentResponse, ref content, ref size);
				if (size > 0)
				{
					if ((content == null) || (content.Length < size))
						content = new byte[size];
					FOnPageContent(this, FCurrentRequest, FCurrentResponse, ref content, ref size);
				}
			}
			if (size <= 0)
			{
				content = SBStrUtils.__Global.StrToUTF8(__Global.SIDPSSOPageContent);
				size = content.Length;
			}
			FResponse.Write(content, 0, size);
			FCurrentResponse.ContentType = "text/html";
			SetResponseStatus(200);
		}

		protected internal void SendResponse()
		{
			if (!string.IsNullOrEmpty(FServerName))
				FCurrentResponse.Server = FServerName;
			try
			{
				if (FDestroySession)
					DestroySession();
				else if ((FCurrentSession != null) && !FCurrentSession.CookieSet && !string.IsNullOrEmpty(FCurrentSession.Session))
				{
					FCurrentSession.CookieSet = true;
					string s = FSessionCookieName + "=" + FCurrentSession.Session + "; Path=/";
					if (FSessionTTL > 0)
						s = s + "; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(FCurrentSession.Expires);
					FCurrentResponse.Cookies.Add(s);
				}
				FCurrentResponse.CustomHeaders.Add("Cache-Control: no-cache, no-store, must-revalidate, private");
				FCurrentResponse.CustomHeaders.Add("Pragma: no-cache");
				FResponse.Position = 0;
				FCurrentResponse.ContentLength = FResponse.Length;
				FHTTPSServer.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
				if (FCurrentResponse.ContentLength > 0)
					FHTTPSServer.SendResponseData(FResponse);
			}
			finally
			{
				FResponse.SetLength(0);
				FHTTPSServer.ResponseComplete();
			}
		}
	}
}
