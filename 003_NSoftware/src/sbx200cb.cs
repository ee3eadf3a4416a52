using System;

/// <summary>
/// HTTP server core: the TLS server core (sbx200cc) whose listener is the library's simple HTTPS server (kept in
/// <see cref="bqz"/>). The cores of the REST, TSP, OCSP and WebSocket servers derive from it: they may make their own
/// listener in an() (setting bqz), and handle requests in a2 and authentication attempts in a1, which a8() (run once
/// the listener exists) hooks to the listener's OnRequest/OnAuthAttempt. Requests go by method to an owner with the
/// HTTP server request events (sbx200b9); unhandled ones keep the listener's own answer; authentication attempts keep
/// the listener's verdict.
/// </summary>
public partial class sbx200cb : sbx200cc
{
	protected SBHTTPSServer.TElSimpleHTTPSServer bqz;

	/// <summary>The listener: a simple HTTPS server.</summary>
	protected override SBSSLServer.TElSimpleSSLServer an()
	{
		SBHTTPSServer.TElSimpleHTTPSServer server = new SBHTTPSServer.TElSimpleHTTPSServer();
		bqz = server;
		return server;
	}

	/// <summary>Hooks the listener's request and authentication events to a2 and a1.</summary>
	protected virtual void a8()
	{
		bqz.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(this.a1);
		bqz.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(this.a2);
	}

	/// <summary>A text the listener reports on a connection (with its level); nothing to do at this level.</summary>
	protected virtual void a0(object sender, long connectionId, string text, int level)
	{
	}

	/// <summary>An authentication attempt: the listener's verdict stands unless a derived core decides.</summary>
	protected virtual void a1(object sender, long connectionId, string username, string password, ref bool allow)
	{
	}

	/// <summary>
	/// A request: raised by its method to an owner with the HTTP server request events (sbx200b9: GET, POST, PUT,
	/// DELETE, HEAD, OPTIONS, TRACE), whose handler answers it and sets handled; other requests, and all of them
	/// without such an owner, are left to the listener's own handling.
	/// </summary>
	protected virtual void a2(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams request, SBHTTPSServer.TElHTTPServerResponseParams response, ref bool handled)
	{
		sbx200b9 events = (object)bre as sbx200b9;
		if (events == null)
		{
			return;
		}
		bool[] handledRef = sbx200jo.b(handled);
		switch (request.Method)
		{
			case SBHTTPSCommon.TSBHTTPMethod.hmGet: events.FireGetRequest(connectionId, request.URL, handledRef); break;
			case SBHTTPSCommon.TSBHTTPMethod.hmPost: events.FirePostRequest(connectionId, request.URL, handledRef); break;
			case SBHTTPSCommon.TSBHTTPMethod.hmPut: events.FirePutRequest(connectionId, request.URL, handledRef); break;
			case SBHTTPSCommon.TSBHTTPMethod.hmDelete: events.FireDeleteRequest(connectionId, request.URL, handledRef); break;
			case SBHTTPSCommon.TSBHTTPMethod.hmHead: events.FireHeadRequest(connectionId, request.URL, handledRef); break;
			case SBHTTPSCommon.TSBHTTPMethod.hmOptions: events.FireOptionsRequest(connectionId, request.URL, handledRef); break;
			case SBHTTPSCommon.TSBHTTPMethod.hmTrace: events.FireTraceRequest(connectionId, request.URL, handledRef); break;
			default: return;
		}
		handled = sbx200jo.a(handledRef);
	}

	/// <summary>Answers the connection's request with status 200 and the text as body of that content type.</summary>
	public void b(long connectionId, string body, string contentType)
	{
		bqz.SetResponseStatus(connectionId, 200);
		bqz.SetResponseHeader(connectionId, "Content-Type", contentType);
		bqz.SetResponseString(connectionId, body);
	}

	public sbx200cb(object owner, object options) : base(owner, options)
	{
		this.a8();
	}

	public override sbx200t.lj cd()
	{
		return sbx200cb.mu.a;
	}

	new public static void e()
	{
		b(sbx200cb.mu.a);
	}

	new public static void c()
	{
		a(sbx200cb.mu.a);
	}

	new public static void b(sbx200t.lj classInfo)
	{
		sbx200t.b(classInfo);
	}

	new public static void a(sbx200t.lj classInfo)
	{
		sbx200t.a(classInfo);
	}

	public class mu : sbx200cc.mv
	{
		new public static readonly sbx200cb.mu a;

		protected mu()
		{
		}

		static mu()
		{
			a = new sbx200cb.mu();
		}

		public override Type ce()
		{
			return typeof(sbx200cb);
		}

		public override object cf(object owner, object options)
		{
			return new sbx200cb(owner, options);
		}

		public override void cg()
		{
			sbx200cb.b((sbx200t.lj)this);
		}

		public override void ch()
		{
			sbx200cb.a((sbx200t.lj)this);
		}
	}
}
