/*
 * Holds the results of an HTTP response in the same two modes as the request parameters. Without a
 * client, the date, content length, status code and reason phrase live in fields and are writable.
 * With a TElHTTPSClient, they are read from the client's Date, ContentLength, ServerStatusCode and
 * ServerReasonPhrase, and every setter reports "The property is read-only" through sbx200jo.b
 * instead of storing.
 */
namespace SBHTTPSParams {
[sbx200jd("HTTPResponseParameters", 771, "")]
public class sbx200b8 : sbx200hl
{
	protected internal SBHTTPSClient.TElHTTPSClient client;
	protected internal System.DateTime date;
	protected internal long contentLength;
	protected internal int statusCode;
	protected internal string reasonPhrase;
		/// <summary>
		/// Copies through this instance's setters, so copying into a client-backed instance sends
		/// each call down the read-only branch.
		/// </summary>
		public override void j(sbx200hl source)
		{
		sbx200b8 self = this;
		if (!(source is sbx200b8)) {
			sbx200jo.c();
		}
		self.a(((sbx200b8) source).Date);
		self.a(((sbx200b8) source).ContentLength);
		self.a(((sbx200b8) source).StatusCode);
		self.b(((sbx200b8) source).ReasonPhrase);
		}
	
	public string c()
	{
		string result;
		if (client == null) {
			// Client mode reads the client's own Date rather than a request parameter, converting
			// it with sbx200jo.d as local mode does.
			result = sbx200jo.d(date);
		} else {
			result = sbx200jo.d(client.Date);
		}
		return result;
	}
	
	public void a(string value)
	{
		if (client == null) {
			date = sbx200jo.w(value);
		} else {
			sbx200jo.b(1048579, "The property is read-only");
		}
	}
	
	public long e()
	{
		long result;
		if (client == null) {
			result = contentLength;
		} else {
			result = client.ContentLength;
		}
		return result;
	}
	
	public void a(long value)
	{
		if (client == null) {
			contentLength = value;
		} else {
			sbx200jo.b(1048579, "The property is read-only");
		}
	}
	
	public int f()
	{
		int result;
		if (client == null) {
			result = statusCode;
		} else {
			result = client.ServerStatusCode;
		}
		return result;
	}
	
	public void a(int value)
	{
		if (client == null) {
			statusCode = value;
		} else {
			sbx200jo.b(1048579, "The property is read-only");
		}
	}
	
	public string g()
	{
		string result;
		if (client == null) {
			result = reasonPhrase;
		} else {
			result = client.ServerReasonPhrase;
		}
		return result;
	}
	
	public void b(string value)
	{
		if (client == null) {
			reasonPhrase = value;
		} else {
			sbx200jo.b(1048579, "The property is read-only");
		}
	}
	
	/// <summary>
	/// Only the reason phrase is initialised; date, length and status code keep their language
	/// defaults.
	/// </summary>
	public sbx200b8()
	{
		this.client = null;
		this.reasonPhrase = "";
	}
	public sbx200b8(SBHTTPSClient.TElHTTPSClient httpsClient) : this()
	{
		client = httpsClient;
	}
	public override void cj()
	{
		base.cj();
	}
	
	public string Date
	{
		get
		{
			sbx200b8 self = this;
			return self.c();
		}
		set
		{
			sbx200b8 self = this;
			self.a(value);
		}
		}
	
	public long ContentLength
	{
		get
		{
			sbx200b8 self = this;
			return self.e();
		}
		set
		{
			sbx200b8 self = this;
			self.a(value);
		}
		}
	
	public int StatusCode
	{
		get
		{
			sbx200b8 self = this;
			return self.f();
		}
		set
		{
			sbx200b8 self = this;
			self.a(value);
		}
		}
	
	public string ReasonPhrase
	{
		get
		{
			sbx200b8 self = this;
			return self.g();
		}
		set
		{
			sbx200b8 self = this;
			self.b(value);
		}
		}
	}
}
