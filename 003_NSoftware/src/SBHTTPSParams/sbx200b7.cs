/*
 * Holds the settings of an outgoing HTTP request in one of two modes, chosen at construction. With
 * no client, every property reads and writes the fields of this class. With a TElHTTPSClient,
 * every property is forwarded to that client's RequestParameters or HTTPVersion, and the fields
 * are then ignored. The public properties delegate to short-named accessor pairs whose overloads
 * differ only by parameter type, and j copies another instance property by property through those
 * same accessors. Dates cross the boundary as strings: sbx200jo.w converts them on write and
 * sbx200jo.d on read.
 */
namespace SBHTTPSParams {
[sbx200jd("HTTPRequestParameters", 770, "")]
public class sbx200b7 : sbx200hl
{
	/// <summary>
	/// When non-null, every accessor below uses this client instead of the fields; only the second
	/// constructor sets it, and nothing in this class changes it afterwards.
	/// </summary>
	protected internal SBHTTPSClient.TElHTTPSClient client;
	/// <summary>
	/// The fields from here down hold values only while client is null; the three date fields keep
	/// DateTime values although their properties expose strings.
	/// </summary>
	protected internal string cookie;
	protected internal long contentLength;
	protected internal long contentRangeStart;
	protected internal long contentRangeEnd;
	/// <summary>
	/// Start, end and full size of the content range are independent values; no accessor checks
	/// them against each other or against ContentLength.
	/// </summary>
	protected internal long contentRangeFullSize;
	protected internal string contentType;
	protected internal System.DateTime date;
	protected internal string accept;
	protected internal string acceptCharset;
	protected internal string acceptLanguage;
	protected internal string authorization;
	protected internal string connection;
	protected internal string from;
	protected internal string host;
	protected internal string username;
	protected internal string password;
	protected internal string referer;
	protected internal string userAgent;
	protected internal string ifMatch;
	protected internal System.DateTime ifModifiedSince;
	protected internal string ifNoneMatch;
	protected internal System.DateTime ifUnmodifiedSince;
	protected internal string customHeaders;
	/// <summary>
	/// Local copies of the first accept range; in client mode the client's AcceptRanges list is
	/// used instead.
	/// </summary>
	protected internal long acceptRangeStart;
	protected internal long acceptRangeEnd;
	/// <summary>
	/// Set to HTTP/1.1 by the parameterless constructor and read back as 1 by af.
	/// </summary>
	protected internal SBHTTPSConstants.TSBHTTPVersion httpVersion;
		/// <summary>
		/// Reads every value through the source's public properties and writes it through this
		/// instance's setters, so either side may be client-backed; for example, a local source
		/// copied into a client-backed target pushes each value into the client's
		/// RequestParameters. The HTTP version is not among the copied values. A source of another
		/// type is first reported through sbx200jo.c.
		/// </summary>
		public override void j(sbx200hl source)
		{
		sbx200b7 self = this;
		if (!(source is sbx200b7)) {
			sbx200jo.c();
		}
		// The overload is picked by argument type: a(string) sets the cookie while a(long) sets
		// the content length, and b through f likewise pair a string setter with a long setter.
		self.a(((sbx200b7) source).Cookie);
		self.a(((sbx200b7) source).ContentLength);
		self.b(((sbx200b7) source).ContentRangeStart);
		self.c(((sbx200b7) source).ContentRangeEnd);
		self.d(((sbx200b7) source).ContentRangeFullSize);
		self.b(((sbx200b7) source).ContentType);
		self.c(((sbx200b7) source).Date);
		self.d(((sbx200b7) source).Accept);
		self.e(((sbx200b7) source).AcceptCharset);
		self.f(((sbx200b7) source).AcceptLanguage);
		self.g(((sbx200b7) source).Authorization);
		self.h(((sbx200b7) source).Connection);
		self.i(((sbx200b7) source).From);
		self.j(((sbx200b7) source).Host);
		self.k(((sbx200b7) source).Username);
		// Going through l means the "oauth:" handling of the password setter also runs during a
		// copy into a client-backed instance.
		self.l(((sbx200b7) source).Password);
		self.m(((sbx200b7) source).Referer);
		self.n(((sbx200b7) source).UserAgent);
		self.o(((sbx200b7) source).IfMatch);
		self.p(((sbx200b7) source).IfModifiedSince);
		self.q(((sbx200b7) source).IfNoneMatch);
		self.r(((sbx200b7) source).IfUnmodifiedSince);
		self.s(((sbx200b7) source).CustomHeaders);
		self.e(((sbx200b7) source).AcceptRangeStart);
		self.f(((sbx200b7) source).AcceptRangeEnd);
		}
	
	public string c()
	{
		string result;
		if (client == null) {
			result = cookie;
		} else {
			// In client mode the cookie is the Text of the client's cookie collection, so both
			// reading and writing go through that collection's text form.
			result = client.RequestParameters.Cookies.Text;
		}
		return result;
	}
	
	public void a(string value)
	{
		if (client == null) {
			cookie = value;
		} else {
			client.RequestParameters.Cookies.Text = value;
		}
	}
	
	public long e()
	{
		long result;
		if (client == null) {
			result = contentLength;
		} else {
			result = client.RequestParameters.ContentLength;
		}
		return result;
	}
	
	public void a(long value)
	{
		if (client == null) {
			contentLength = value;
		} else {
			client.RequestParameters.ContentLength = value;
		}
	}
	
	public long f()
	{
		long result;
		if (client == null) {
			result = contentRangeStart;
		} else {
			result = client.RequestParameters.ContentRangeStart;
		}
		return result;
	}
	
	public void b(long value)
	{
		if (client == null) {
			contentRangeStart = value;
		} else {
			client.RequestParameters.ContentRangeStart = value;
		}
	}
	
	public long g()
	{
		long result;
		if (client == null) {
			result = contentRangeEnd;
		} else {
			result = client.RequestParameters.ContentRangeEnd;
		}
		return result;
	}
	
	public void c(long value)
	{
		if (client == null) {
			contentRangeEnd = value;
		} else {
			client.RequestParameters.ContentRangeEnd = value;
		}
	}
	
	public long h()
	{
		long result;
		if (client == null) {
			result = contentRangeFullSize;
		} else {
			result = client.RequestParameters.ContentRangeFullSize;
		}
		return result;
	}
	
	public void d(long value)
	{
		if (client == null) {
			contentRangeFullSize = value;
		} else {
			client.RequestParameters.ContentRangeFullSize = value;
		}
	}
	
	public string j()
	{
		string result;
		if (client == null) {
			result = contentType;
		} else {
			result = client.RequestParameters.ContentType;
		}
		return result;
	}
	
	public void b(string value)
	{
		if (client == null) {
			contentType = value;
		} else {
			client.RequestParameters.ContentType = value;
		}
	}
	
	/// <summary>
	/// Turns the stored DateTime into text with sbx200jo.d; in local mode an unset date is
	/// default(DateTime), since neither constructor assigns it.
	/// </summary>
	public string k()
	{
		string result;
		if (client == null) {
			result = sbx200jo.d(date);
		} else {
			result = sbx200jo.d(client.RequestParameters.Date);
		}
		return result;
	}
	
	/// <summary>
	/// The text is passed through sbx200jo.w before storing, so the getter later returns the
	/// reconverted DateTime rather than the original string.
	/// </summary>
	public void c(string value)
	{
		if (client == null) {
			date = sbx200jo.w(value);
		} else {
			client.RequestParameters.Date = sbx200jo.w(value);
		}
	}
	
	public string m()
	{
		string result;
		if (client == null) {
			result = accept;
		} else {
			result = client.RequestParameters.Accept;
		}
		return result;
	}
	
	public void d(string value)
	{
		if (client == null) {
			accept = value;
		} else {
			client.RequestParameters.Accept = value;
		}
	}
	
	public string n()
	{
		string result;
		if (client == null) {
			result = acceptCharset;
		} else {
			result = client.RequestParameters.AcceptCharset;
		}
		return result;
	}
	
	public void e(string value)
	{
		if (client == null) {
			acceptCharset = value;
		} else {
			client.RequestParameters.AcceptCharset = value;
		}
	}
	
	public string o()
	{
		string result;
		if (client == null) {
			result = acceptLanguage;
		} else {
			result = client.RequestParameters.AcceptLanguage;
		}
		return result;
	}
	
	public void f(string value)
	{
		if (client == null) {
			acceptLanguage = value;
		} else {
			client.RequestParameters.AcceptLanguage = value;
		}
	}
	
	public string p()
	{
		string result;
		if (client == null) {
			result = authorization;
		} else {
			result = client.RequestParameters.Authorization;
		}
		return result;
	}
	
	public void g(string value)
	{
		if (client == null) {
			authorization = value;
		} else {
			client.RequestParameters.Authorization = value;
		}
	}
	
	public string r()
	{
		string result;
		if (client == null) {
			result = connection;
		} else {
			result = client.RequestParameters.Connection;
		}
		return result;
	}
	
	public void h(string value)
	{
		if (client == null) {
			connection = value;
		} else {
			client.RequestParameters.Connection = value;
		}
	}
	
	public string s()
	{
		string result;
		if (client == null) {
			result = from;
		} else {
			result = client.RequestParameters.From;
		}
		return result;
	}
	
	public void i(string value)
	{
		if (client == null) {
			from = value;
		} else {
			client.RequestParameters.From = value;
		}
	}
	
	public string t()
	{
		string result;
		if (client == null) {
			result = host;
		} else {
			result = client.RequestParameters.Host;
		}
		return result;
	}
	
	public void j(string value)
	{
		if (client == null) {
			host = value;
		} else {
			client.RequestParameters.Host = value;
		}
	}
	
	public string u()
	{
		string result;
		if (client == null) {
			result = username;
		} else {
			result = client.RequestParameters.Username;
		}
		return result;
	}
	
	public void k(string value)
	{
		if (client == null) {
			username = value;
		} else {
			client.RequestParameters.Username = value;
		}
	}
	
	/// <summary>
	/// In client mode this returns what l stored on the client, which for an "oauth:" value is the
	/// cut substring rather than the string passed in.
	/// </summary>
	public string v()
	{
		string result;
		if (client == null) {
			result = password;
		} else {
			result = client.RequestParameters.Password;
		}
		return result;
	}
	
	/// <summary>
	/// In local mode the value is kept verbatim, prefix included; only client mode interprets it.
	/// </summary>
	public void l(string value)
	{
		if (client == null) {
			password = value;
			return;
		}
		// A value starting with "oauth:" turns on UseOAuth2 and stores only a substring; the 6
		// added to sbx200jo.k() equals the length of that prefix, so for "oauth:tok" the cut
		// starts just past the prefix as offset by sbx200jo.k().
		if (SBStrUtils.__Global.StringStartsWith(value, "oauth:", true)) {
			client.UseOAuth2 = true;
			client.RequestParameters.Password = SBStrUtils.__Global.StringSubstring(value, sbx200jo.k() + 6);
			return;
		}
		// Any other value clears UseOAuth2, so setting a plain password after an "oauth:" one
		// switches the client back.
		client.UseOAuth2 = false;
		client.RequestParameters.Password = value;
	}
	
	public string w()
	{
		string result;
		if (client == null) {
			result = referer;
		} else {
			result = client.RequestParameters.Referer;
		}
		return result;
	}
	
	public void m(string value)
	{
		if (client == null) {
			referer = value;
		} else {
			client.RequestParameters.Referer = value;
		}
	}
	
	public string x()
	{
		string result;
		if (client == null) {
			result = userAgent;
		} else {
			result = client.RequestParameters.UserAgent;
		}
		return result;
	}
	
	public void n(string value)
	{
		if (client == null) {
			userAgent = value;
		} else {
			client.RequestParameters.UserAgent = value;
		}
	}
	
	public string y()
	{
		string result;
		if (client == null) {
			result = ifMatch;
		} else {
			result = client.RequestParameters.IfMatch;
		}
		return result;
	}
	
	public void o(string value)
	{
		if (client == null) {
			ifMatch = value;
		} else {
			client.RequestParameters.IfMatch = value;
		}
	}
	
	public string z()
	{
		string result;
		if (client == null) {
			result = sbx200jo.d(ifModifiedSince);
		} else {
			result = sbx200jo.d(client.RequestParameters.IfModifiedSince);
		}
		return result;
	}
	
	public void p(string value)
	{
		if (client == null) {
			ifModifiedSince = sbx200jo.w(value);
		} else {
			client.RequestParameters.IfModifiedSince = sbx200jo.w(value);
		}
	}
	
	public string aa()
	{
		string result;
		if (client == null) {
			result = ifNoneMatch;
		} else {
			result = client.RequestParameters.IfNoneMatch;
		}
		return result;
	}
	
	public void q(string value)
	{
		if (client == null) {
			ifNoneMatch = value;
		} else {
			client.RequestParameters.IfNoneMatch = value;
		}
	}
	
	public string ab()
	{
		string result;
		if (client == null) {
			result = sbx200jo.d(ifUnmodifiedSince);
		} else {
			result = sbx200jo.d(client.RequestParameters.IfUnmodifiedSince);
		}
		return result;
	}
	
	public void r(string value)
	{
		if (client == null) {
			ifUnmodifiedSince = sbx200jo.w(value);
		} else {
			client.RequestParameters.IfUnmodifiedSince = sbx200jo.w(value);
		}
	}
	
	/// <summary>
	/// Custom headers are exchanged as one string; in client mode that string is the Text of the
	/// client's CustomHeaders collection.
	/// </summary>
	public string ac()
	{
		string result;
		if (client == null) {
			result = customHeaders;
		} else {
			result = client.RequestParameters.CustomHeaders.Text;
		}
		return result;
	}
	
	public void s(string value)
	{
		if (client == null) {
			customHeaders = value;
		} else {
			client.RequestParameters.CustomHeaders.Text = value;
		}
	}
	
	public long ad()
	{
		long result;
		if (client == null) {
			result = acceptRangeStart;
		} else {
			// Client mode reads range 0 of AcceptRanges through get_RangeStart and ignores any
			// further ranges.
			result = client.RequestParameters.AcceptRanges.get_RangeStart(0);
		}
		return result;
	}
	
	public void e(long value)
	{
		if (client == null) {
			acceptRangeStart = value;
			return;
		}
		// Forcing RangeCount to 1 before writing range 0 ensures index 0 exists and drops any
		// further ranges the client held; setting both start and end leaves exactly one range.
		client.RequestParameters.AcceptRanges.RangeCount = 1;
		client.RequestParameters.AcceptRanges.set_RangeStart(0, value);
	}
	
	public long ae()
	{
		long result;
		if (client == null) {
			result = acceptRangeEnd;
		} else {
			// The end is read through the AcceptRanges indexer at 0, whereas the start uses
			// get_RangeStart(0).
			result = client.RequestParameters.AcceptRanges[0];
		}
		return result;
	}
	
	public void f(long value)
	{
		if (client == null) {
			acceptRangeEnd = value;
			return;
		}
		client.RequestParameters.AcceptRanges.RangeCount = 1;
		client.RequestParameters.AcceptRanges[0] = value;
	}
	
	/// <summary>
	/// Maps the version to the integer form tagged HTTPVersionEnum: HTTP/1.1 gives 1, and any other
	/// version gives 0.
	/// </summary>
	public int af()
	{
		SBHTTPSConstants.TSBHTTPVersion version;
		if (client == null) {
			version = httpVersion;
		} else {
			version = client.HTTPVersion;
		}
		int result;
		if (version == SBHTTPSConstants.TSBHTTPVersion.hvHTTP11) {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}
	
	/// <summary>
	/// Accepts 0 for HTTP/1.0 and 1 for HTTP/1.1; any other code takes the default branch, which
	/// reports "Unsupported HTTP version" through sbx200jo.b.
	/// </summary>
	public void a([sbx200jl("HTTPVersionEnum")] int value)
	{
		// Starts as HTTP/1.0 so the variable is definitely assigned even when the default branch
		// is taken.
		SBHTTPSConstants.TSBHTTPVersion version = SBHTTPSConstants.TSBHTTPVersion.hvHTTP10;
		int code = value;
		switch (code)
		{
		case 0: 
		{
			version = SBHTTPSConstants.TSBHTTPVersion.hvHTTP10;
			break;
		}
		case 1: 
		{
			version = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
			break;
		}
		default: 
		{
			sbx200jo.b(1048580, "Unsupported HTTP version");
			break;
		}
		}
		if (client == null) {
			httpVersion = version;
		} else {
			client.HTTPVersion = version;
		}
	}
	
	/// <summary>
	/// Sets the string fields to empty and the version to HTTP/1.1; numeric and date fields keep
	/// the language defaults of zero and default(DateTime).
	/// </summary>
	public sbx200b7()
	{
		this.client = null;
		this.httpVersion = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;
		this.cookie = "";
		this.contentType = "";
		this.accept = "";
		this.acceptCharset = "";
		this.acceptLanguage = "";
		this.authorization = "";
		this.connection = "";
		this.from = "";
		this.host = "";
		this.username = "";
		this.password = "";
		this.referer = "";
		this.userAgent = "";
		this.ifMatch = "";
		this.ifNoneMatch = "";
		this.customHeaders = "";
	}
	/// <summary>
	/// Chains to the parameterless constructor first, so the fields get their defaults, and then
	/// switches every accessor to client mode.
	/// </summary>
	public sbx200b7(SBHTTPSClient.TElHTTPSClient httpsClient) : this()
	{
		client = httpsClient;
	}
	/// <summary>
	/// Adds nothing to the base behaviour.
	/// </summary>
	public override void cj()
	{
		base.cj();
	}
	
	/// <summary>
	/// Each public property wraps one getter and one setter one to one; here Cookie uses c and
	/// a(string).
	/// </summary>
	public string Cookie
	{
		get
		{
			sbx200b7 self = this;
			return self.c();
		}
		set
		{
			sbx200b7 self = this;
			self.a(value);
		}
		}
	
	public string ContentType
	{
		get
		{
			sbx200b7 self = this;
			return self.j();
		}
		set
		{
			sbx200b7 self = this;
			self.b(value);
		}
		}
	
	public long ContentLength
	{
		get
		{
			sbx200b7 self = this;
			return self.e();
		}
		set
		{
			sbx200b7 self = this;
			self.a(value);
		}
		}
	
	public long ContentRangeStart
	{
		get
		{
			sbx200b7 self = this;
			return self.f();
		}
		set
		{
			sbx200b7 self = this;
			self.b(value);
		}
		}
	
	public long ContentRangeEnd
	{
		get
		{
			sbx200b7 self = this;
			return self.g();
		}
		set
		{
			sbx200b7 self = this;
			self.c(value);
		}
		}
	
	public long ContentRangeFullSize
	{
		get
		{
			sbx200b7 self = this;
			return self.h();
		}
		set
		{
			sbx200b7 self = this;
			self.d(value);
		}
		}
	
	/// <summary>
	/// Exposed as a string although stored as a DateTime; IfModifiedSince and IfUnmodifiedSince
	/// follow the same conversion.
	/// </summary>
	public string Date
	{
		get
		{
			sbx200b7 self = this;
			return self.k();
		}
		set
		{
			sbx200b7 self = this;
			self.c(value);
		}
		}
	
	public string Accept
	{
		get
		{
			sbx200b7 self = this;
			return self.m();
		}
		set
		{
			sbx200b7 self = this;
			self.d(value);
		}
		}
	
	public string AcceptCharset
	{
		get
		{
			sbx200b7 self = this;
			return self.n();
		}
		set
		{
			sbx200b7 self = this;
			self.e(value);
		}
		}
	
	public string AcceptLanguage
	{
		get
		{
			sbx200b7 self = this;
			return self.o();
		}
		set
		{
			sbx200b7 self = this;
			self.f(value);
		}
		}
	
	public string Authorization
	{
		get
		{
			sbx200b7 self = this;
			return self.p();
		}
		set
		{
			sbx200b7 self = this;
			self.g(value);
		}
		}
	
	public string Connection
	{
		get
		{
			sbx200b7 self = this;
			return self.r();
		}
		set
		{
			sbx200b7 self = this;
			self.h(value);
		}
		}
	
	public string IfMatch
	{
		get
		{
			sbx200b7 self = this;
			return self.y();
		}
		set
		{
			sbx200b7 self = this;
			self.o(value);
		}
		}
	
	public string IfModifiedSince
	{
		get
		{
			sbx200b7 self = this;
			return self.z();
		}
		set
		{
			sbx200b7 self = this;
			self.p(value);
		}
		}
	
	public string IfNoneMatch
	{
		get
		{
			sbx200b7 self = this;
			return self.aa();
		}
		set
		{
			sbx200b7 self = this;
			self.q(value);
		}
		}
	
	public string IfUnmodifiedSince
	{
		get
		{
			sbx200b7 self = this;
			return self.ab();
		}
		set
		{
			sbx200b7 self = this;
			self.r(value);
		}
		}
	
	public string From
	{
		get
		{
			sbx200b7 self = this;
			return self.s();
		}
		set
		{
			sbx200b7 self = this;
			self.i(value);
		}
		}
	
	public string Username
	{
		get
		{
			sbx200b7 self = this;
			return self.u();
		}
		set
		{
			sbx200b7 self = this;
			self.k(value);
		}
		}
	
	public string Password
	{
		get
		{
			sbx200b7 self = this;
			return self.v();
		}
		set
		{
			sbx200b7 self = this;
			self.l(value);
		}
		}
	
	public string Referer
	{
		get
		{
			sbx200b7 self = this;
			return self.w();
		}
		set
		{
			sbx200b7 self = this;
			self.m(value);
		}
		}
	
	public string UserAgent
	{
		get
		{
			sbx200b7 self = this;
			return self.x();
		}
		set
		{
			sbx200b7 self = this;
			self.n(value);
		}
		}
	
	public string Host
	{
		get
		{
			sbx200b7 self = this;
			return self.t();
		}
		set
		{
			sbx200b7 self = this;
			self.j(value);
		}
		}
	
	public string CustomHeaders
	{
		get
		{
			sbx200b7 self = this;
			return self.ac();
		}
		set
		{
			sbx200b7 self = this;
			self.s(value);
		}
		}
	
	public long AcceptRangeStart
	{
		get
		{
			sbx200b7 self = this;
			return self.ad();
		}
		set
		{
			sbx200b7 self = this;
			self.e(value);
		}
		}
	
	public long AcceptRangeEnd
	{
		get
		{
			sbx200b7 self = this;
			return self.ae();
		}
		set
		{
			sbx200b7 self = this;
			self.f(value);
		}
		}
	
	/// <summary>
	/// Exposed as an int, where 0 means HTTP/1.0 and 1 means HTTP/1.1; the setter reports any other
	/// value.
	/// </summary>
	[sbx200jl("HTTPVersionEnum")]
	public int HTTPVersion
	{
		get
		{
			sbx200b7 self = this;
			return self.af();
		}
		set
		{
			sbx200b7 self = this;
			self.a(value);
		}
		}
	}
}
