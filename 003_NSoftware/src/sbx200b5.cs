/*
 * Wraps an HTTPS client object and exposes its status, authentication, compression, redirection
 * and keep-alive settings as properties that read and write the client directly. It also relays
 * the client's events (headers, progress, redirects, cookies, document boundaries, TLS errors) to
 * an sbx200b3 owner when one was supplied. The constructor records the owner, creates the client,
 * subscribes the handlers and builds the parameter and header objects; cj later hands each owned
 * object to a release helper before the base cleanup runs. Header lists are converted both ways
 * between name/value collections and "Name: value" text lines, so request headers edited during
 * HeadersPrepared are written back into the outgoing request. Named configuration strings pass
 * through cb and cc, and cookie state uses a lazily created manager in "local" mode. The
 * secure-flag and cookie-format choices are remembered in fields until a manager is attached.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SBCookieMgr;

public class sbx200b5 : sbx200bq
{
	/// <summary>
	/// Owner that receives forwarded events. aj sets it only when the constructor's owner is an
	/// sbx200b3; otherwise it stays null and the forwarding handlers skip their Fire calls.
	/// </summary>
	protected sbx200b3 bpa;
	/// <summary>
	/// This field and bpc through bpi hold the delegate lists combined and removed by the public
	/// On... events declared near the end of the class.
	/// </summary>
	protected sbx200md bpb;
	protected sbx200md bpc;
	protected sbx200oy bpd;
	protected sbx200oz bpe;
	protected sbx200o0 bpf;
	protected sbx200o1 bpg;
	protected sbx200md bph;
	protected sbx200md bpi;
	/// <summary>
	/// The HTTPS client created in the constructor. The wrapper getters and setters go straight to
	/// it instead of caching, so a value read back is always the client's current one.
	/// </summary>
	protected SBHTTPSClient.TElHTTPSClient bpj;
	/// <summary>
	/// Cookie manager that v or am create on demand. It may stay null, in which case c2 returns the
	/// default string without serializing anything.
	/// </summary>
	protected TElCookieManager bpk;
	/// <summary>
	/// bpl and bpm keep the IgnoreSecureFlag choice and the default cookie format while the client
	/// may have no cookie manager yet; cc copies them onto the manager once am attaches one.
	/// </summary>
	protected bool bpl;
	protected int bpm;
	/// <summary>
	/// bpn holds the request headers and bpo the response headers; both are cleared by ca at the
	/// start of each session.
	/// </summary>
	protected sbx200b6 bpn;
	protected sbx200b6 bpo;
	protected sbx200b7 bpp;
	protected sbx200b8 bpq;
	/// <summary>
	/// KeepConnectionOpen value, read and written only through the cb and cc configuration keys.
	/// </summary>
	protected bool bpr;
	protected string bps;

	/// <summary>
	/// Turns a name/value collection into text lines, one line per entry, replacing the target's
	/// contents when clear is true. A null source leaves the target empty (when cleared) or
	/// unchanged.
	/// </summary>
	protected void a(sbx200b6 source, SBStringList.TElStringList target, bool clear)
	{
		if (clear)
		{
			target.Clear();
		}
		if (source != null)
		{
			for (int index = 0; index < source.Count; index++)
			{
				if (index == 0 && SBStrUtils.__Global.StringStartsWith(source.a(index).Value, "//"))
				{
					target.Add(source.a(index).Name + ":" + source.a(index).Value);
				}
				else if (!SBStrUtils.__Global.StringIsEmpty(source.a(index).Value))
				{
					// An entry with a value becomes "Name: value"; for example, name "Accept" with
					// value "text/html" gives "Accept: text/html".
					target.Add(source.a(index).Name + ": " + source.a(index).Value);
				}
				else
				{
					// An entry with an empty value is written as its bare name, so a line stored
					// whole as a name by the reverse conversion comes back unchanged.
					target.Add(source.a(index).Name);
				}
			}
		}
	}

	/// <summary>
	/// Reverse conversion from text lines into a name/value collection. A null or empty source
	/// leaves the target as the clear flag left it.
	/// </summary>
	protected void a(SBStringList.TElStringList source, sbx200b6 target, bool clear)
	{
		if (clear)
		{
			target.Clear();
		}
		if (source == null || source.Count == 0)
		{
			return;
		}
		// The first line is never split, so a line that itself contains ':' is kept whole as a
		// name paired with the value of sbx200jo.i().
		target.a(source[0], sbx200jo.i());
		for (int index = 1; index < source.Count; index++)
		{
			string name;
			string value;
			// When a line cannot be split at ':', the whole line becomes the name and the value is
			// empty.
			if (!SBStrUtils.__Global.StringSplitPV(source[index], out name, out value, ':'))
			{
				name = source[index];
				value = "";
			}
			// The name is trimmed on both sides but the value only at its start, so "Accept:
			// text/html " yields name "Accept" and value "text/html " with its trailing space.
			name = SBStrUtils.__Global.StringTrim(name);
			value = SBStrUtils.__Global.StringTrimStart(value);
			target.a(name, value);
		}
	}

	/// <summary>
	/// Runs before a session opens. Both header collections are emptied so that headers from an
	/// earlier request don't carry over; then ds and a(bpj) run, and the client is reported under
	/// the key "HTTPSClient.BeforeOpenSession.HTTPSClient".
	/// </summary>
	protected void ca()
	{
		sbx200b5 self = this;
		this.bpn.Clear();
		this.bpo.Clear();
		this.ds();
		self.a(this.bpj);
		this.a(0, "HTTPSClient.BeforeOpenSession.HTTPSClient", (object)this.bpj);
	}
	
	protected void cb()
	{
		sbx200b5 self = this;
		self.dr();
	}
	
	/// <summary>
	/// Pushes the remembered secure-flag and cookie-format choices onto the client's cookie
	/// manager, if it has one. The format is pushed only when it is non-zero, so a zero in bpm
	/// never overwrites the manager's own default. am calls this after attaching a manager.
	/// </summary>
	protected void cc()
	{
		if (this.bpj.CookieManager != null)
		{
			this.bpj.CookieManager.IgnoreSecureFlag = this.bpl;
			if (this.bpm != 0)
			{
				this.bpj.CookieManager.DefClientCookieFmt = this.bpm;
			}
		}
	}
	
	/// <summary>
	/// accept is passed as an array so the owner's handler can write its decision back to the
	/// caller.
	/// </summary>
	protected override void ae(string info, bool[] accept)
	{
		if (this.bpa != null)
		{
			this.bpa.FireCertificateValidate(info, accept);
		}
	}
	
	/// <summary>
	/// signedData is an array so the owner's handler can return the signature to the caller.
	/// </summary>
	protected override void af(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
	{
		if (this.bpa != null)
		{
			this.bpa.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
	}
	
	protected override void ag(string eventId, string eventParam)
	{
		if (this.bpa != null)
		{
			this.bpa.FireNotification(eventId, eventParam);
		}
	}
	
	/// <summary>
	/// Reacts only to the ServerHello disposition and casts the peer extensions to the server-side
	/// type.
	/// </summary>
	protected override void ah(Object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
	{
		if (disposition == SBSSLCommon.TSBSSLExtensionDisposition.tedServerHello)
		{
			string hint = (this.bpj.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
			// Unless sbx200jo.y(hint) is true, the hint is stored in bii whether or not an owner
			// exists; the notification is then sent only when there is an owner.
			if (!sbx200jo.y(hint))
			{
				this.bii.PreSharedIdentityHint = hint;
				if (this.bpa != null)
				{
					this.bpa.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
				}
			}
		}
	}
	
	/// <summary>
	/// b and c feed bii's byte counters through the handlers hooked in the constructor; sender is
	/// not used.
	/// </summary>
	protected long b(Object sender)
	{
		long result = this.bpj.TotalBytesSent;
		return result;
	}
	
	protected long c(Object sender)
	{
		long result = this.bpj.TotalBytesReceived;
		return result;
	}
	
	/// <summary>
	/// The message is built only when an owner exists. It shows the error code twice, the second
	/// time after "0x", followed by the fatal and remote flags.
	/// </summary>
	protected void a(Object sender, int errorCode, bool fatal, bool remote)
	{
		string message;
		if (this.bpa != null)
		{
			message = "TLS connection error " + sbx200jo.a(errorCode) + " (0x" + sbx200jo.a(errorCode, 8) + ") (fatal: " + sbx200jo.a(fatal) + ", remote: " + sbx200jo.a(remote) + ")";
			this.bpa.FireError(errorCode, message);
		}
	}
	
	protected void a(Object sender, long total, long current, ref bool cancel)
	{
		sbx200b5 self = this;
		// A progress call with current equal to 0 marks the start of a transfer. At that point the
		// connection info is copied into bii and, when automatic validation is on and the
		// connection is secure, the server chain is checked against big.
		if (current == 0L)
		{
			this.bii.a(this.bpj.ConnectionInfo);
			if (self.TLSSettings.AutoValidateCertificates && this.bpj.ConnectionInfo.SecureConnection)
			{
				sbx200kk.a(this.bpj.ConnectionInfo.ServerChain, this.big, true);
			}
		}
		bool[] array;
		if (this.bpa != null)
		{
			// cancel travels through a bool array so the owner's handler can set it; without an
			// owner, cancel keeps the client's value.
			array = sbx200jo.b(cancel);
			this.bpa.FireProgress(total, current, array);
			cancel = sbx200jo.a(array);
		}
	}
	
	/// <summary>
	/// newUrl and allowRedirection are wrapped in arrays so the owner can replace the target URL or
	/// refuse the redirect. Without an owner, both stay as the client set them.
	/// </summary>
	protected virtual void bp(Object sender, string oldUrl, ref string newUrl, ref bool allowRedirection)
	{
		string[] array;
		if (this.bpa != null)
		{
			array = sbx200jo.p(newUrl);
			bool[] array2 = sbx200jo.b(allowRedirection);
			this.bpa.FireRedirection(oldUrl, array, array2);
			newUrl = sbx200jo.a(array);
			allowRedirection = sbx200jo.a(array2);
		}
	}
	
	protected void a(Object sender, string cookieText)
	{
		if (this.bpa != null)
		{
			this.bpa.FireCookie(cookieText);
		}
	}
	
	/// <summary>
	/// Document begin and end are passed straight through to the owner when one exists.
	/// </summary>
	protected void d(Object sender)
	{
		if (this.bpa != null)
		{
			this.bpa.FireDocumentBegin();
		}
	}
	
	protected void e(Object sender)
	{
		if (this.bpa != null)
		{
			this.bpa.FireDocumentEnd();
		}
	}
	
	protected void a(Object sender, SBStringList.TElStringList headers)
	{
		sbx200b5 self = this;
		// Received headers replace the list, so after a redirect chain only the headers of the
		// final response remain here.
		self.a(headers, this.bpo, true);
		if (this.bpa != null)
		{
			this.bpa.FireHeadersReceived();
		}
	}
	
	/// <summary>
	/// The order matters. The client's prepared header lines replace bpn, connection details and
	/// certificate checks are refreshed, and the owner's HeadersPrepared handler runs, where it can
	/// edit bpn through RequestHeaders. Finally, bpn is written back over the client's list.
	/// </summary>
	protected void b(Object sender, SBStringList.TElStringList headers)
	{
		sbx200b5 self = this;
		self.a(headers, this.bpn, true);
		// When bia.ProxyType is 3, the tunnel's response headers and body are copied into bia
		// before the request headers are released.
		if (this.bia.ProxyType == 3)
		{
			this.bia.ResponseHeaders = this.bpj.WebTunnelResponseHeaders.Text;
			this.bia.ResponseBody = this.bpj.WebTunnelResponseBody;
		}
		this.bii.a(this.bpj.ConnectionInfo);
		if (self.TLSSettings.AutoValidateCertificates && this.bpj.ConnectionInfo.SecureConnection)
		{
			sbx200kk.a(this.bpj.ConnectionInfo.ServerChain, this.big, true);
		}
		if (this.bpa != null)
		{
			this.bpa.FireHeadersPrepared();
		}
		// Without this write-back, any header changes made in the HeadersPrepared handler would
		// never reach the request.
		self.a(this.bpn, headers, true);
	}
	
	/// <summary>
	/// Called from the constructor before the client exists. It only records the owner, and only
	/// when the owner has the sbx200b3 type.
	/// </summary>
	protected virtual void aj(Object owner, Object context)
	{
		if (owner is sbx200b3)
		{
			this.bpa = (sbx200b3)owner;
		}
	}
	
	/// <summary>
	/// Must run after bpj is created. It performs the base setup for the client and then subscribes
	/// each relay handler of this class to the client's events.
	/// </summary>
	protected virtual void ak()
	{
		sbx200b5 self = this;
		((sbx200bq)self).b(this.bpj);
		this.bpj.OnReceivingHeaders += new SBHTTPSCommon.TSBHTTPHeadersEvent(this.a);
		this.bpj.OnPreparedHeaders += new SBHTTPSCommon.TSBHTTPHeadersEvent(this.b);
		this.bpj.OnProgress += new SBTypes.TSBProgressEvent(this.a);
		this.bpj.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(this.bp);
		this.bpj.OnCookie += new SBHTTPSClient.TSBHTTPCookieEvent(this.a);
		this.bpj.OnDocumentBegin += new SBTypes.TNotifyEvent(this.d);
		this.bpj.OnDocumentEnd += new SBTypes.TNotifyEvent(this.e);
		this.bpj.OnError += new SBUtils.TSBErrorEvent(this.a);
	}
	
	public int ce()
	{
		int result = this.bpj.ServerStatusCode;
		return result;
	}
	
	public string cf()
	{
		string result = this.bpj.ServerReasonPhrase;
		return result;
	}
	
	public bool cg()
	{
		bool result = this.bpj.UseNTLMAuth;
		return result;
	}
	
	public void c(bool value)
	{
		this.bpj.UseNTLMAuth = value;
	}
	
	public bool ch()
	{
		bool result = this.bpj.UseDigestAuth;
		return result;
	}
	
	public void d(bool value)
	{
		this.bpj.UseDigestAuth = value;
	}
	
	public sbx200b6 ci()
	{
		sbx200b6 result = this.bpn;
		return result;
	}
	
	public sbx200b6 ck()
	{
		sbx200b6 result = this.bpo;
		return result;
	}
	
	public sbx200b7 cl()
	{
		sbx200b7 result = this.bpp;
		return result;
	}
	
	/// <summary>
	/// Passes value to bpp.j instead of replacing the field, so bpp remains the object built around
	/// bpj in the constructor.
	/// </summary>
	public void a(sbx200b7 value)
	{
		this.bpp.j(value);
	}
	
	public sbx200b8 cm()
	{
		sbx200b8 result = this.bpq;
		return result;
	}
	
	/// <summary>
	/// Maps the client's keep-alive enum to the integers 0 to 3 used by KeepAlivePolicy. Any other
	/// enum value reports an error through sbx200jo.b and yields -1.
	/// </summary>
	public int co()
	{
		int result;
		SBHTTPSClient.TSBHTTPKeepAlivePolicy policy = this.bpj.KeepAlivePolicy;
		switch (policy)
		{
			case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined:
			{
				result = 0;
				break;
			}
			case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive:
			{
				result = 1;
				break;
			}
			case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer:
			{
				result = 2;
				break;
			}
			case SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled:
			{
				result = 3;
				break;
			}
			default:
			{
				result = -1;
				sbx200jo.b(19922945, "Unsupported keep-alive policy");
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Inverse of co; for example, 2 selects kapRelyOnServer. Any value outside 0 to 3 reports an
	/// error through sbx200jo.b and assigns no policy.
	/// </summary>
	public void c([sbx200jl("KeepAlivePolicyEnum")] int policy)
	{
		switch (policy)
		{
			case 0:
			{
				this.bpj.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapStandardDefined;
				break;
			}
			case 1:
			{
				this.bpj.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
				break;
			}
			case 2:
			{
				this.bpj.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapRelyOnServer;
				break;
			}
			case 3:
			{
				this.bpj.KeepAlivePolicy = SBHTTPSClient.TSBHTTPKeepAlivePolicy.kapKeepAlivesDisabled;
				break;
			}
			default:
			{
				sbx200jo.b(1048580, "Unsupported keep-alive policy");
				break;
			}
		}
	}
	
	public int cp()
	{
		int result = this.bpj.RequestCompressionLevel;
		return result;
	}
	
	public void d(int value)
	{
		this.bpj.RequestCompressionLevel = value;
	}
	
	public bool cq()
	{
		bool result = this.bpj.RequestCompressionGZip;
		return result;
	}
	
	public void e(bool value)
	{
		this.bpj.RequestCompressionGZip = value;
	}
	
	public int cr()
	{
		int result = this.bpj.MaxRedirections;
		return result;
	}
	
	public void e(int value)
	{
		this.bpj.MaxRedirections = value;
	}
	
	public bool cs()
	{
		bool result = this.bpj.SuppressRedirectionContent;
		return result;
	}
	
	public void f(bool value)
	{
		this.bpj.SuppressRedirectionContent = value;
	}
	
	public bool ct()
	{
		bool result = false;
		return result;
	}
	
	public void g(bool value)
	{
	}
	
	public int cu()
	{
		int result = this.bpj.SendBufferSize;
		return result;
	}
	
	public void f(int value)
	{
		this.bpj.SendBufferSize = value;
	}
	
	public bool cv()
	{
		bool result = this.bpj.UseCompression;
		return result;
	}
	
	public void h(bool value)
	{
		this.bpj.UseCompression = value;
	}
	
	public bool cw()
	{
		bool result = this.bpj.Use100Continue;
		return result;
	}
	
	public void i(bool value)
	{
		this.bpj.Use100Continue = value;
	}
	
	public bool cx()
	{
		bool result = this.bpj.IgnoreUnknownTransferEncodings;
		return result;
	}
	
	public void j(bool value)
	{
		this.bpj.IgnoreUnknownTransferEncodings = value;
	}
	
	public bool cy()
	{
		bool result = this.bpj.ForceNTLMAuth;
		return result;
	}
	
	public void k(bool value)
	{
		this.bpj.ForceNTLMAuth = value;
	}
	
	public bool cz()
	{
		bool result = this.bpj.UseKerberosAuth;
		return result;
	}
	
	public void l(bool value)
	{
		this.bpj.UseKerberosAuth = value;
	}
	
	public bool c0()
	{
		bool result = this.bpj.AuthStickToLastURL;
		return result;
	}
	
	public void m(bool value)
	{
		this.bpj.AuthStickToLastURL = value;
	}
	
	/// <summary>
	/// TempPath lives only in bps; it is never passed to the client in this class.
	/// </summary>
	public string c1()
	{
		string result = this.bps;
		return result;
	}
	
	public void u(string value)
	{
		this.bps = value;
	}

	/// <summary>
	/// Returns a configuration value as text for this class's keys; all other names go to base.cb.
	/// Values are formatted by the shared ms.a descriptor, and integers are widened to long first.
	/// </summary>
	protected override string cb(string name)
	{
		sbx200b5 self = this;
		string result;
		if (SBStrUtils.__Global.StringEquals(name, "RequestCompressionLevel", true))
		{
			result = ((sbx200t.lj)ms.a).a((long)self.RequestCompressionLevel);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "RequestCompressionGZip", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.RequestCompressionGZip);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "MaxRedirections", true))
		{
			result = ((sbx200t.lj)ms.a).a((long)self.MaxRedirections);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SuppressRedirectionContent", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.SuppressRedirectionContent);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
		{
			result = ((sbx200t.lj)ms.a).a((long)self.SendBufferSize);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseCompression", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.UseCompression);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "Use100Continue", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.Use100Continue);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IgnoreUnknownTransferEncodings", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.IgnoreUnknownTransferEncodings);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ForceNTLMAuth", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.ForceNTLMAuth);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseKerberosAuth", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.UseKerberosAuth);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "AuthStickToLastURL", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.AuthStickToLastURL);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
		{
			result = ((sbx200t.lj)ms.a).a(self.TempPath);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Cookies"))
		{
			// Cookies returns the cookie manager's serialized contents from c2.
			result = ((sbx200t.lj)ms.a).a(self.c2());
		}
		else if (SBStrUtils.__Global.StringEquals(name, "KeepConnectionOpen", true))
		{
			// KeepConnectionOpen is read from bpr directly because it has no property.
			result = ((sbx200t.lj)ms.a).a(this.bpr);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IgnoreCookieSecureFlag"))
		{
			result = ((sbx200t.lj)ms.a).a(self.c3());
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DefClientCookieFmt"))
		{
			result = ((sbx200t.lj)ms.a).a(self.c4());
		}
		else
		{
			result = base.cb(name);
		}
		return result;
	}

	/// <summary>
	/// Parses text into the setting named by name. The keys match those of cb, so any value read
	/// there can be written back here; unknown names go to base.cc. Each typed parse also receives
	/// the setting's current value.
	/// </summary>
	protected override void cc(string name, string value)
	{
		sbx200b5 self = this;
		if (SBStrUtils.__Global.StringEquals(name, "RequestCompressionLevel", true))
		{
			self.RequestCompressionLevel = ((sbx200t.lj)ms.a).a(value, self.RequestCompressionLevel);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "RequestCompressionGZip", true))
		{
			self.RequestCompressionGZip = ((sbx200t.lj)ms.a).a(value, self.RequestCompressionGZip);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "MaxRedirections", true))
		{
			self.MaxRedirections = ((sbx200t.lj)ms.a).a(value, self.MaxRedirections);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SuppressRedirectionContent", true))
		{
			self.SuppressRedirectionContent = ((sbx200t.lj)ms.a).a(value, self.SuppressRedirectionContent);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
		{
			self.SendBufferSize = ((sbx200t.lj)ms.a).a(value, self.SendBufferSize);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseCompression", true))
		{
			self.UseCompression = ((sbx200t.lj)ms.a).a(value, self.UseCompression);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "Use100Continue", true))
		{
			self.Use100Continue = ((sbx200t.lj)ms.a).a(value, self.Use100Continue);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IgnoreUnknownTransferEncodings", true))
		{
			self.IgnoreUnknownTransferEncodings = ((sbx200t.lj)ms.a).a(value, self.IgnoreUnknownTransferEncodings);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
		{
			self.TempPath = ms.a.b(value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "KeepConnectionOpen", true))
		{
			this.bpr = ((sbx200t.lj)ms.a).a(value, this.bpr);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ForceNTLMAuth", true))
		{
			self.ForceNTLMAuth = ((sbx200t.lj)ms.a).a(value, self.ForceNTLMAuth);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseKerberosAuth", true))
		{
			self.UseKerberosAuth = ((sbx200t.lj)ms.a).a(value, self.UseKerberosAuth);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "AuthStickToLastURL", true))
		{
			self.AuthStickToLastURL = ((sbx200t.lj)ms.a).a(value, self.AuthStickToLastURL);
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Cookies"))
		{
			// Cookies text is loaded into the cookie manager by v.
			self.v(ms.a.b(value));
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IgnoreCookieSecureFlag"))
		{
			self.n(((sbx200t.lj)ms.a).a(value, self.c3()));
		}
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "DefClientCookieFmt"))
		{
			// DefClientCookieFmt goes through x, which accepts only the four format names.
			self.x(ms.a.b(value));
		}
		else
		{
			base.cc(name, value);
		}
	}

	/// <summary>
	/// Serializes the cookie manager into a memory stream and returns its bytes as a string; with
	/// no manager, the sbx200jo.i() value is returned.
	/// </summary>
	protected string c2()
	{
		string result = sbx200jo.i();
		if (this.bpk == null)
		{
			return result;
		}
		byte[] data;
		MemoryStream stream = new MemoryStream();
		try
		{
			this.bpk.SaveToStream(stream);
			data = SBStreams.__Global.StreamReadAll(stream);
		}
		finally
		{
			// The stream goes to sbx200jo.a in the finally block, so that call happens even if
			// saving or reading throws.
			object streamObj = stream;
			sbx200jo.a(ref streamObj);
		}
		result = SBUtils.__Global.StringOfBytes(data);
		return result;
	}

	/// <summary>
	/// Loads cookie text into the cookie manager. When sbx200jo.y(cookies) is true, an existing
	/// manager is cleared but kept rather than replaced. Otherwise a manager is created if needed.
	/// It is not attached to the client here; am does that in local mode.
	/// </summary>
	protected void v(string cookies)
	{
		if (sbx200jo.y(cookies))
		{
			if (this.bpk != null)
			{
				this.bpk.Clear();
			}
			return;
		}
		if (this.bpk == null)
		{
			this.bpk = new TElCookieManager();
		}
		byte[] data = SBUtils.__Global.BytesOfString(cookies);
		MemoryStream stream = new MemoryStream();
		try
		{
			SBStreams.__Global.StreamWrite(stream, data);
			// The write leaves the position at the end of the data, so without this rewind
			// LoadFromStream would start at the end and read nothing.
			SBStreams.__Global.SetStreamPosition(stream, 0L);
			try
			{
				this.bpk.LoadFromStream(stream);
			}
			catch (Exception ex)
			{
				// A failed load does not propagate directly; the exception is handed to
				// sbx200ki.a.
				sbx200ki.a(ex);
			}
		}
		finally
		{
			object streamObj = stream;
			sbx200jo.a(ref streamObj);
		}
	}

	/// <summary>
	/// "local" (any case) selects mode 1 in ajx, which makes am use this object's own cookie
	/// manager; other modes are handled by the base.
	/// </summary>
	protected override void al(string mode)
	{
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(mode, "local"))
		{
			this.ajx = 1;
		}
		else
		{
			base.al(mode);
		}
	}

	/// <summary>
	/// In mode 1 the client gets bpk, created first if needed. In every mode, cc then applies the
	/// remembered secure flag and format to whatever manager the client now has.
	/// </summary>
	protected override void am(SBHTTPSClient.TElHTTPSClient client)
	{
		sbx200b5 self = this;
		if (this.ajx == 1)
		{
			if (this.bpk == null)
			{
				this.bpk = new TElCookieManager();
			}
			client.CookieManager = this.bpk;
		}
		else
		{
			base.am(client);
		}
		self.cc();
	}

	/// <summary>
	/// Always remembers the value in bpl, so a manager attached later still receives it through cc.
	/// </summary>
	protected void n(bool value)
	{
		if (this.bpj.CookieManager != null)
		{
			this.bpj.CookieManager.IgnoreSecureFlag = value;
		}
		this.bpl = value;
	}

	/// <summary>
	/// Prefers the attached manager's current flag and falls back to bpl when there is none.
	/// </summary>
	protected bool c3()
	{
		bool result;
		if (this.bpj.CookieManager != null)
		{
			result = this.bpj.CookieManager.IgnoreSecureFlag;
		}
		else
		{
			result = this.bpl;
		}
		return result;
	}

	/// <summary>
	/// Maps a format name, compared without case, to 1 to 4; for example, "RFC6265" gives 4. An
	/// unrecognized name calls sbx200jo.b with cookieFormat still 0. The result goes to the
	/// attached manager and to bpm; a zero in bpm is later skipped by cc.
	/// </summary>
	protected void x(string format)
	{
		int cookieFormat = 0;
		if (SBStrUtils.__Global.StringCompareIgnoreCase(format, "netscape") == 0)
		{
			cookieFormat = 1;
		}
		else if (SBStrUtils.__Global.StringCompareIgnoreCase(format, "rfc2109") == 0)
		{
			cookieFormat = 2;
		}
		else if (SBStrUtils.__Global.StringCompareIgnoreCase(format, "rfc2965") == 0)
		{
			cookieFormat = 3;
		}
		else if (SBStrUtils.__Global.StringCompareIgnoreCase(format, "rfc6265") == 0)
		{
			cookieFormat = 4;
		}
		else
		{
			sbx200jo.b(1048577, "Invalid value");
		}
		if (this.bpj.CookieManager != null)
		{
			this.bpj.CookieManager.DefClientCookieFmt = cookieFormat;
		}
		this.bpm = cookieFormat;
	}

	/// <summary>
	/// Inverse of x, reading the manager's value when a manager exists. A format of 0, or any value
	/// outside 1 to 4, gives "undefined"; for example, with no manager and bpm still 0 the result
	/// is "undefined".
	/// </summary>
	protected string c4()
	{
		int cookieFormat;
		if (this.bpj.CookieManager != null)
		{
			cookieFormat = this.bpj.CookieManager.DefClientCookieFmt;
		}
		else
		{
			cookieFormat = this.bpm;
		}
		string result;
		if (cookieFormat == 1)
		{
			result = "netscape";
		}
		else if (cookieFormat == 2)
		{
			result = "rfc2109";
		}
		else if (cookieFormat == 3)
		{
			result = "rfc2965";
		}
		else if (cookieFormat == 4)
		{
			result = "rfc6265";
		}
		else
		{
			result = "undefined";
		}
		return result;
	}
	
	/// <summary>
	/// These protected properties wrap the getter and setter method pairs so that cb and cc can use
	/// property syntax; each one reaches the client through those methods.
	/// </summary>
	[sbx200ji]
	protected int RequestCompressionLevel
	{
		get
		{
			sbx200b5 self = this;
			return self.cp();
		}
		set
		{
			sbx200b5 self = this;
			self.d(value);
		}
	}
	
	[sbx200ji]
	protected bool RequestCompressionGZip
	{
		get
		{
			sbx200b5 self = this;
			return self.cq();
		}
		set
		{
			sbx200b5 self = this;
			self.e(value);
		}
	}
	
	[sbx200ji]
	protected int MaxRedirections
	{
		get
		{
			sbx200b5 self = this;
			return self.cr();
		}
		set
		{
			sbx200b5 self = this;
			self.e(value);
		}
	}
	
	[sbx200ji]
	protected bool SuppressRedirectionContent
	{
		get
		{
			sbx200b5 self = this;
			return self.cs();
		}
		set
		{
			sbx200b5 self = this;
			self.f(value);
		}
	}
	
	[sbx200ji]
	protected bool PersistentAuthHeader
	{
		get
		{
			sbx200b5 self = this;
			return self.ct();
		}
		set
		{
			sbx200b5 self = this;
			self.g(value);
		}
	}
	
	[sbx200ji]
	protected int SendBufferSize
	{
		get
		{
			sbx200b5 self = this;
			return self.cu();
		}
		set
		{
			sbx200b5 self = this;
			self.f(value);
		}
	}
	
	[sbx200ji]
	protected bool UseCompression
	{
		get
		{
			sbx200b5 self = this;
			return self.cv();
		}
		set
		{
			sbx200b5 self = this;
			self.h(value);
		}
	}
	
	[sbx200ji]
	protected bool Use100Continue
	{
		get
		{
			sbx200b5 self = this;
			return self.cw();
		}
		set
		{
			sbx200b5 self = this;
			self.i(value);
		}
	}
	
	[sbx200ji]
	protected bool IgnoreUnknownTransferEncodings
	{
		get
		{
			sbx200b5 self = this;
			return self.cx();
		}
		set
		{
			sbx200b5 self = this;
			self.j(value);
		}
	}
	
	[sbx200ji]
	protected bool ForceNTLMAuth
	{
		get
		{
			sbx200b5 self = this;
			return self.cy();
		}
		set
		{
			sbx200b5 self = this;
			self.k(value);
		}
	}
	
	protected bool UseKerberosAuth
	{
		get
		{
			sbx200b5 self = this;
			return self.cz();
		}
		set
		{
			sbx200b5 self = this;
			self.l(value);
		}
	}
	
	protected bool AuthStickToLastURL
	{
		get
		{
			sbx200b5 self = this;
			return self.c0();
		}
		set
		{
			sbx200b5 self = this;
			self.m(value);
		}
	}
	
	[sbx200ji]
	protected string TempPath
	{
		get
		{
			sbx200b5 self = this;
			return self.c1();
		}
		set
		{
			sbx200b5 self = this;
			self.u(value);
		}
	}
	
	/// <summary>
	/// The order is required. The owner is recorded first, then the client is created without a
	/// component owner and its events are subscribed. The parameter objects that wrap the client
	/// come next, followed by the byte-count hooks on bii. The header collections are created last,
	/// and the cookie fields start empty or zero.
	/// </summary>
	public sbx200b5(Object owner, Object context) : base(owner, context)
	{
		this.aj(owner, context);
		this.bpj = new SBHTTPSClient.TElHTTPSClient((SBBaseClasses.TSBComponentBase)null);
		this.ak();
		this.bpp = new sbx200b7(this.bpj);
		this.bpq = new sbx200b8(this.bpj);
		this.bii.OnRefreshBytesSent += new sbx200mk(this.b);
		this.bii.OnRefreshBytesReceived += new sbx200mk(this.c);
		this.bpn = new sbx200b6();
		this.bpo = new sbx200b6();
		this.bpk = null;
		this.bps = "";
		this.bpr = false;
		this.bpl = false;
		this.bpm = 0;
	}
	
	/// <summary>
	/// Each owned object is passed by reference to sbx200jo.a and the result is stored back into
	/// its field before base.cj runs; bpa is not passed.
	/// </summary>
	public override void cj()
	{
		Object obj = this.bpj;
		sbx200jo.a(ref obj);
		this.bpj = (SBHTTPSClient.TElHTTPSClient)obj;
		obj = this.bpk;
		sbx200jo.a(ref obj);
		this.bpk = (TElCookieManager)obj;
		obj = this.bpp;
		sbx200jo.a(ref obj);
		this.bpp = (sbx200b7)obj;
		obj = this.bpq;
		sbx200jo.a(ref obj);
		this.bpq = (sbx200b8)obj;
		obj = this.bpn;
		sbx200jo.a(ref obj);
		this.bpn = (sbx200b6)obj;
		obj = this.bpo;
		sbx200jo.a(ref obj);
		this.bpo = (sbx200b6)obj;
		base.cj();
	}
	
	public int StatusCode
	{
		get
		{
			sbx200b5 self = this;
			return self.ce();
		}
	}
	
	public string ReasonPhrase
	{
		get
		{
			sbx200b5 self = this;
			return self.cf();
		}
	}
	
	public bool UseNTLMAuth
	{
		get
		{
			sbx200b5 self = this;
			return self.cg();
		}
		set
		{
			sbx200b5 self = this;
			self.c(value);
		}
	}
	
	public bool UseDigestAuth
	{
		get
		{
			sbx200b5 self = this;
			return self.ch();
		}
		set
		{
			sbx200b5 self = this;
			self.d(value);
		}
	}
	
	/// <summary>
	/// This is the same bpn instance that b refills and writes back, so edits made here during
	/// HeadersPrepared change the outgoing request.
	/// </summary>
	public sbx200b6 RequestHeaders
	{
		get
		{
			sbx200b5 self = this;
			return self.ci();
		}
	}
	
	/// <summary>
	/// Its contents are replaced on every header reception, as the handler for received headers
	/// shows.
	/// </summary>
	public sbx200b6 ResponseHeaders
	{
		get
		{
			sbx200b5 self = this;
			return self.ck();
		}
	}
	
	public sbx200b7 RequestParameters
	{
		get
		{
			sbx200b5 self = this;
			return self.cl();
		}
		set
		{
			sbx200b5 self = this;
			self.a(value);
		}
	}
	
	public sbx200b8 ResponseParameters
	{
		get
		{
			sbx200b5 self = this;
			return self.cm();
		}
	}
	
	/// <summary>
	/// Accepts and returns the integers 0 to 3 mapped by co and c(int).
	/// </summary>
	[sbx200jl("KeepAlivePolicyEnum")]
	public int KeepAlivePolicy
	{
		get
		{
			sbx200b5 self = this;
			return self.co();
		}
		set
		{
			sbx200b5 self = this;
			self.c(value);
		}
	}
	
	/// <summary>
	/// The event accessors store handlers in the bp... fields through Delegate.Combine and
	/// Delegate.Remove; removing the last handler leaves the field null.
	/// </summary>
	[sbx200jj("HeadersReceived")]
	public event sbx200md OnHeadersReceived
	{
		add
		{
			this.bpb = Delegate.Combine(this.bpb, value) as sbx200md;
		}
		remove
		{
			this.bpb = Delegate.Remove(this.bpb, value) as sbx200md;
		}
	}
	
	[sbx200jj("HeadersPrepared")]
	public event sbx200md OnHeadersPrepared
	{
		add
		{
			this.bpc = Delegate.Combine(this.bpc, value) as sbx200md;
		}
		remove
		{
			this.bpc = Delegate.Remove(this.bpc, value) as sbx200md;
		}
	}
	
	[sbx200jj("Progress")]
	public event sbx200oy OnProgress
	{
		add
		{
			this.bpd = Delegate.Combine(this.bpd, value) as sbx200oy;
		}
		remove
		{
			this.bpd = Delegate.Remove(this.bpd, value) as sbx200oy;
		}
	}
	
	[sbx200jj("Redirection")]
	public event sbx200oz OnRedirection
	{
		add
		{
			this.bpe = Delegate.Combine(this.bpe, value) as sbx200oz;
		}
		remove
		{
			this.bpe = Delegate.Remove(this.bpe, value) as sbx200oz;
		}
	}
	
	[sbx200jj("CertificateValidate")]
	public event sbx200o0 OnCertificateValidate
	{
		add
		{
			this.bpf = Delegate.Combine(this.bpf, value) as sbx200o0;
		}
		remove
		{
			this.bpf = Delegate.Remove(this.bpf, value) as sbx200o0;
		}
	}
	
	[sbx200jj("Cookie")]
	public event sbx200o1 OnCookie
	{
		add
		{
			this.bpg = Delegate.Combine(this.bpg, value) as sbx200o1;
		}
		remove
		{
			this.bpg = Delegate.Remove(this.bpg, value) as sbx200o1;
		}
	}
	
	[sbx200jj("DocumentBegin")]
	public event sbx200md OnDocumentBegin
	{
		add
		{
			this.bph = Delegate.Combine(this.bph, value) as sbx200md;
		}
		remove
		{
			this.bph = Delegate.Remove(this.bph, value) as sbx200md;
		}
	}
	
	[sbx200jj("DocumentEnd")]
	public event sbx200md OnDocumentEnd
	{
		add
		{
			this.bpi = Delegate.Combine(this.bpi, value) as sbx200md;
		}
		remove
		{
			this.bpi = Delegate.Remove(this.bpi, value) as sbx200md;
		}
	}

	/// <summary>
	/// Returns the shared ms descriptor, the same object that cb and cc use to format and parse
	/// values.
	/// </summary>
	public override sbx200t.lj cd()
	{
		return ms.a;
	}

	/// <summary>
	/// Descriptor for this class, exposed as a single instance built in the static constructor. Its
	/// protected constructor stops outside code from creating more; ce reports the described type,
	/// and cf creates a new sbx200b5 for the given owner and context.
	/// </summary>
	public class ms : sbx200bq.ml
	{
		/// <summary>
		/// The new modifier hides the base class's static a, so ms.a refers to this descriptor.
		/// </summary>
		new public static readonly ms a;

		static ms()
		{
			a = new ms();
		}

		protected ms()
		{
		}

		public override Type ce()
		{
			return typeof(sbx200b5);
		}

		public override Object cf(Object owner, Object context)
		{
			return new sbx200b5(owner, context);
		}
	}
}
