/*
 * Wraps the SMTP client held in q. b(address, port) builds and opens the client, records the
 * server's extensions in djt, and logs in when a username is set. k, a(Stream), a(byte[]) and
 * b(fileName) send a message, and j closes the client. Client events are forwarded to a sbx200f6
 * owner, while the sent and received handlers track DATA/BDAT transfers so that commands, replies
 * and message data fire as separate events. Named settings pass through cb and cc as strings, and
 * oz is the factory that creates instances.
 */
using System;
using System.Runtime.CompilerServices;
using SBSimpleSSL;
using System.IO;
using SBSSLCommon;
using SBSMTPClient;
using SBSimpleMessages;
using SBMessages;
using SBUtils;
using SBX509;
using SBCryptoProv;
using SBPEM;
using SBASN1Tree;
using SBASN1;
using SBTypes;
using SBStrUtils;
using SBSASL;
using SBStreams;

public class sbx200f7 : sbx200bq
{
	/// <summary>
	/// This stays null when the owner is not a sbx200f6, and every event handler checks for that
	/// before firing.
	/// </summary>
	protected sbx200f6 djm;

	protected string djn;

	protected string djo;

	/// <summary>
	/// True while the session is sending message data after a DATA or BDAT command.
	/// </summary>
	protected bool djp;

	/// <summary>
	/// Set once a server reply arrives after the last command; together with djp it decides when
	/// data mode ends.
	/// </summary>
	protected bool djq;

	protected sbx200ch djr;

	protected string djs;

	protected sbx200f8 djt;

	protected string i;

	/// <summary>
	/// Comma-separated mechanism list with the highest priority first; cc stores it only after
	/// a(string) has normalized it.
	/// </summary>
	protected string dju;

	protected int djv;

	protected bool l;

	protected bool djw;

	protected bool djx;

	protected int djy;

	/// <summary>
	/// When this is non-empty, k writes the message to a file in this directory before sending.
	/// </summary>
	protected string djz;

	protected SBSMTPClient.TElSMTPClient q;

	/// <summary>
	/// Runs after a successful Open. With a web tunnel proxy it copies the tunnel's response
	/// headers and body into bia, then passes the client and bii to sbx200ml.a.
	/// </summary>
	protected void f()
	{
		if (base.bia.ProxyType == (int)nsoftware.SecureBlackbox.ProxyTypes.cptWebTunnel)
		{
			base.bia.ResponseHeaders = this.q.WebTunnelResponseHeaders.Text;
			base.bia.ResponseBody = this.q.WebTunnelResponseBody;
		}
		sbx200ml.a(this.q, this.bii);
	}

	/// <summary>
	/// The entry at index gets priority count - index, so earlier entries rank higher. With the
	/// default LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM, LOGIN gets 5, PLAIN 4, DIGEST-MD5 3, CRAM-MD5
	/// 2 and NTLM 1. AuthSASLPriority takes the first SASL entry's value, here 3, and each SASL
	/// name is enabled with its own priority.
	/// </summary>
	protected void g()
	{
		if (this.q == null)
			return;
		// Zeroing all three priorities and clearing the SASL list first means any mechanism
		// missing from dju stays off.
		this.q.AuthPlainPriority = 0;
		this.q.AuthLoginPriority = 0;
		this.q.AuthSASLPriority = 0;
		this.q.ClearSASLMechanisms();
		string[] mechanisms = SBStrUtils.__Global.StringSplit(this.dju, ',');
		int count = ((mechanisms != null) ? mechanisms.Length : 0);
		int index = 0;
		int last = (count - 1);
		if (index <= last)
		{
			do
			{
				string mechanism = mechanisms[index];
				if (SBStrUtils.__Global.StringEquals(mechanism, "PLAIN"))
					this.q.AuthPlainPriority = (count - index);
				else
				{
					if (SBStrUtils.__Global.StringEquals(mechanism, "LOGIN"))
						this.q.AuthLoginPriority = (count - index);
					else
					{
						if (this.q.AuthSASLPriority == 0)
							this.q.AuthSASLPriority = (count - index);
						this.q[mechanism] = true;
						this.q.set_SASLMechanismPriorities(mechanism, (count - index));
					}
				}
				++index;
			}
			while (index != last+1);
		}
	}

	/// <summary>
	/// Creates a fresh client for each connection. It resets command tracking, wires the error,
	/// progress, received and sent events to this object's handlers, and copies the address, port,
	/// domain, binary, BCC and buffer settings. It then applies the base options and maps TLSMode,
	/// after which g sets authentication priorities and ds runs.
	/// </summary>
	protected void a(string address, int port)
	{
		this.djo = sbx200jo.i();
		this.djp = false;
		this.djq = false;
		this.q = new SBSMTPClient.TElSMTPClient();
		base.b((SBSimpleSSL.TElCustomSimpleSSLClient)this.q);
		this.q.OnError += new SBUtils.TSBErrorEvent(this.a);
		this.q.OnProgress += new SBTypes.TSBProgressEvent(this.a);
		this.q.OnReceived += new SBUtils.TSBReceivedTextDataEvent(this.a);
		this.q.OnSent += new SBUtils.TSBSentTextDataEvent(this.b);
		((SBSimpleSSL.TElSimpleSSLClient)this.q).Address = address;
		this.q.AllowBinaryMode = this.l;
		this.q.BinaryChunkSize = this.djv;
		this.q.Domain = this.djn;
		((SBSimpleSSL.TElSimpleSSLClient)this.q).Port = port;
		this.q.RemoveBCC = this.djx;
		this.q.SendBufferSize = this.djy;
		base.a((SBSimpleSSL.TElCustomSimpleSSLClient)this.q);
		// Default and no-TLS both mean plain SMTP. Explicit TLS upgrades the open connection,
		// while implicit TLS is encrypted from the start; other values leave UseSSL and SSLMode
		// untouched here.
		switch (base.bic.TLSMode)
		{
			case (int)nsoftware.SecureBlackbox.SSLModes.smDefault:
			case (int)nsoftware.SecureBlackbox.SSLModes.smNoTLS:
			{
				this.q.UseSSL = false;
				break;
			}
			case (int)nsoftware.SecureBlackbox.SSLModes.smExplicitTLS:
			{
				this.q.UseSSL = true;
				this.q.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
				break;
			}
			case (int)nsoftware.SecureBlackbox.SSLModes.smImplicitTLS:
			{
				this.q.UseSSL = true;
				this.q.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
				break;
			}
		}
		this.g();
		this.ds();
	}

	/// <summary>
	/// Guard for the send methods, which reports error 0x100003 whenever q is null.
	/// </summary>
	protected void h()
	{
		if (this.q == null)
			sbx200jo.b(0x100003, "The client is not connected");
	}

	protected override void ae(string certificate, bool[] accept)
	{
		if (this.djm != null)
			this.djm.FireCertificateValidate(certificate, accept);
	}

	protected override void af(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
	{
		if (this.djm != null)
			this.djm.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
	}

	/// <summary>
	/// These byte counters back bii's refresh events and read 0 when no client exists.
	/// </summary>
	protected long a(object sender)
	{
		long result = (long)((this.q == null) ? 0L : this.q.TotalBytesSent);
		return result;
	}

	protected long b(object sender)
	{
		long result = (long)((this.q == null) ? 0L : this.q.TotalBytesReceived);
		return result;
	}

	/// <summary>
	/// The cancel flag is wrapped in an array by sbx200jo.b so the owner's handler can change it,
	/// and the result is read back into the ref parameter.
	/// </summary>
	protected void a(object sender, long total, long current, ref bool cancel)
	{
		if (this.djm == null)
			return;
		bool[] cancelFlags = sbx200jo.b(cancel);
		this.djm.FireProgress(total, current, cancelFlags);
		cancel = sbx200jo.a(cancelFlags);
	}

	/// <summary>
	/// Only the error code reaches the owner; the fatal and remote flags are not passed on, and the
	/// message is empty.
	/// </summary>
	protected void a(object sender, int errorCode, bool fatal, bool remote)
	{
		if (this.djm != null)
			this.djm.FireError(errorCode, "");
	}

	/// <summary>
	/// After DATA, the server's intermediate reply only sets djq. The reply after the message body
	/// finds djp and djq both true and clears djp, ending data mode. A trailing CRLF is cut before
	/// FireCommandReply, which is tagged with the last command in djo.
	/// </summary>
	protected void a(object sender, byte[] data)
	{
		if (this.djm == null)
			return;
		if ((this.djp && this.djq))
			this.djp = false;
		this.djq = true;
		string reply = SBUtils.__Global.StringOfBytes(data);
		if (SBStrUtils.__Global.StringEndsWith(reply, "\r\n"))
			reply = SBStrUtils.__Global.StringSubstring(reply, sbx200jo.k(), ((reply != null) ? reply.Length : 0) - 2);
		this.djm.FireCommandReply(this.djo, reply);
	}

	/// <summary>
	/// Outside data mode, each sent chunk counts as one command: CRLF is cut, the text becomes djo,
	/// FireCommand runs and djq resets. A command of exactly DATA, or one starting with BDAT,
	/// switches to data mode, in which later chunks fire FireCommandData under that command.
	/// </summary>
	protected void b(object sender, byte[] data)
	{
		if (this.djm == null)
			return;
		if (this.djp)
			this.djm.FireCommandData(this.djo, SBUtils.__Global.StringOfBytes(data));
		else
		{
			this.djo = SBUtils.__Global.StringOfBytes(data);
			if (SBStrUtils.__Global.StringEndsWith(this.djo, "\r\n"))
				this.djo = SBStrUtils.__Global.StringSubstring(this.djo, sbx200jo.k(), ((this.djo != null) ? this.djo.Length : 0) - 2);
			this.djm.FireCommand(this.djo);
			this.djq = false;
			if ((SBStrUtils.__Global.StringEquals(this.djo, "DATA") || SBStrUtils.__Global.StringStartsWith(this.djo, "BDAT ")))
				this.djp = true;
		}
	}

	/// <summary>
	/// Entries are trimmed, empty ones are skipped, and the rest are upper-cased and joined with
	/// commas, so " login, xoauth2 " gives LOGIN,XOAUTH2. Each entry other than PLAIN and LOGIN
	/// must get a client from CreateSASLClient or error 0x100001 is reported, and that client is
	/// then handed to sbx200jo.a. An input with no usable entry reports "No authentication
	/// method(s) specified".
	/// </summary>
	protected string a(string methods)
	{
		string[] parts = null;
		string method = SBStrUtils.__Global.StringTrim(methods);
		if (sbx200jo.y(method))
			sbx200jo.b(0x100001, "No authentication method(s) specified");
		parts = SBStrUtils.__Global.StringSplit(method, ',', true);
		int count = ((parts != null) ? parts.Length : 0);
		int index = 0;
		SBSASL.TElSASLClient saslClient;
		string result = sbx200jo.i();
		int last = (count - 1);
		if (index <= last)
		{
			do
			{
				method = SBStrUtils.__Global.StringTrim(parts[index]);
				if (!sbx200jo.y(method))
				{
					if ((!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN") && !SBStrUtils.__Global.StringEqualsIgnoreCase(method, "LOGIN")))
					{
						saslClient = SBSASL.__Global.CreateSASLClient(method);
						if (saslClient == null)
							sbx200jo.a(0x100001, "The following authentication method is not supported: {0}", new object[]{method});
						object tempObj = saslClient;
						sbx200jo.a(ref tempObj);
						saslClient = (SBSASL.TElSASLClient)tempObj;
					}
					if (sbx200jo.y(result))
						result = SBStrUtils.__Global.StringToUpper(method);
					else
						result = result + ("," + SBStrUtils.__Global.StringToUpper(method));
				}
				++index;
			}
			while (index != last+1);
		}
		if (sbx200jo.y(result))
			sbx200jo.b(0x100001, "No authentication method(s) specified");
		return result;
	}

	/// <summary>
	/// Setting names match without regard to case, and unknown names go to base.cb; numbers and
	/// flags are formatted through oz.a.
	/// </summary>
	protected override string cb(string name)
	{
		string result;
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Authentications"))
			result = this.dju;
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryChunkSize"))
			result = oz.a.a((long)this.djv);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryMode"))
			result = oz.a.a(this.l);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ForceLogin"))
			result = oz.a.a(this.djw);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RemoveBCC"))
			result = oz.a.a(this.djx);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SendBufferSize"))
			result = oz.a.a((long)this.djy);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			result = oz.a.a(this.djz);
		else
			result = base.cb(name);
		return result;
	}

	/// <summary>
	/// Known names are parsed through oz.a with the current value passed alongside. Authentications
	/// goes through a(string), so an unsupported mechanism reports an error there.
	/// </summary>
	protected override void cc(string name, string value)
	{
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Authentications"))
			this.dju = this.a(value);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryChunkSize"))
			this.djv = oz.a.a(value, this.djv);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "BinaryMode"))
			this.l = oz.a.a(value, this.l);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ForceLogin"))
			this.djw = oz.a.a(value, this.djw);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "RemoveBCC"))
			this.djx = oz.a.a(value, this.djx);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SendBufferSize"))
			this.djy = oz.a.a(value, this.djy);
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			this.djz = oz.a.b(value);
		else
			base.cc(name, value);
	}

	/// <summary>
	/// Default settings: the mechanism list LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM, 65536-byte binary
	/// chunks, binary mode off, forced login on, BCC removal on, and a 1048576-byte (1 MiB) send
	/// buffer. No client exists until b connects.
	/// </summary>
	public sbx200f7(object owner, object context) : base(owner, context)
	{
		if (owner is sbx200f6)
			this.djm = (sbx200f6)owner;
		this.q = null;
		this.djn = sbx200jo.i();
		this.djo = sbx200jo.i();
		this.djp = false;
		this.djq = false;
		this.djr = null;
		this.djs = sbx200jo.i();
		this.djt = new sbx200f8();
		this.i = sbx200jo.i();
		this.dju = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
		this.djv = 65536;
		this.l = false;
		this.djw = true;
		this.djx = true;
		this.djy = 1048576;
		this.djz = sbx200jo.i();
		this.bii.OnRefreshBytesSent += new sbx200mk(this.a);
		this.bii.OnRefreshBytesReceived += new sbx200mk(this.b);
	}

	/// <summary>
	/// Disconnects first, and the finally block still releases the message, the server info and the
	/// base state if j throws.
	/// </summary>
	public override void cj()
	{
		try
		{
			this.j();
		}
		finally
		{
			object tempObj = this.djr;
			sbx200jo.a(ref tempObj);
			this.djr = (sbx200ch)tempObj;
			tempObj = this.djt;
			sbx200jo.a(ref tempObj);
			this.djt = (sbx200f8)tempObj;
			base.cj();
		}
	}

	public static new void e()
	{
		sbx200bq.b(oz.a);
	}

	public static new void c()
	{
		sbx200bq.a(oz.a);
	}

	/// <summary>
	/// A second call while q exists reports error 0x100003. If Open fails, dr runs and q is handed
	/// to sbx200jo.a before the exception goes to sbx200ki.a. Server capabilities are captured in
	/// djt right after connecting, and login is tried only when a username is set.
	/// </summary>
	public void b(string address, int port)
	{
		if (this.q != null)
			sbx200jo.b(0x100003, "The component is already connected");
		this.a(address, port);
		this.a(0, "SMTPClient.BeforeConnect.Client", (object)this.q);
		try
		{
			this.q.Open();
		}
		catch (Exception ex)
		{
			this.dr();
			object tempObj = this.q;
			sbx200jo.a(ref tempObj);
			this.q = (SBSMTPClient.TElSMTPClient)tempObj;
			sbx200ki.a(ex);
		}
		this.f();
		this.djt.a(this.q);
		this.a(0, "SMTPClient.AfterConnect.Client", (object)this.q);
		if (this.djm != null)
			this.djm.FireBeforeAuth();
		if (!sbx200jo.y(this.i))
		{
			try
			{
				this.q.AllowAuthentication = true;
				this.q.ForceAuthentication = this.djw;
				this.q.Username = this.i;
				// A password of the form oauth:<token> switches to XOAUTH2 alone: LOGIN and PLAIN
				// get priority 0 and the other SASL entries are cleared. The password becomes the
				// text after the six characters of the prefix.
				if (!SBStrUtils.__Global.StringStartsWith(this.djs, "oauth:", true))
					this.q.Password = this.djs;
				else
				{
					this.q.AuthLoginPriority = 0;
					this.q.AuthPlainPriority = 0;
					this.q.AuthSASLPriority = 10;
					this.q.ClearSASLMechanisms();
					this.q["XOAUTH2"] = true;
					this.q.set_SASLMechanismPriorities("XOAUTH2", 100);
					this.q.Password = SBStrUtils.__Global.StringSubstring(this.djs, sbx200jo.k() + 6);
				}
				this.q.Login();
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}
	}

	/// <summary>
	/// Does nothing without a client. Server info is cleared before closing, so Available reads
	/// false even if Close fails. The finally block resets command tracking, runs dr and hands q to
	/// sbx200jo.a.
	/// </summary>
	public void j()
	{
		if (this.q == null)
			return;
		this.djt.c();
		try
		{
			try
			{
				this.big.Clear();
				this.q.Close(false);
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}
		finally
		{
			this.djo = sbx200jo.i();
			this.djp = false;
			this.djq = false;
			this.dr();
			object tempObj = this.q;
			sbx200jo.a(ref tempObj);
			this.q = (SBSMTPClient.TElSMTPClient)tempObj;
		}
	}

	/// <summary>
	/// Sends the file's content as the raw message and hands the stream to sbx200jo.a afterwards.
	/// sbx200n exceptions are rethrown unchanged, and all others go through sbx200ki.a.
	/// </summary>
	public void b(string fileName)
	{
		if (sbx200jo.y(fileName))
			sbx200jo.b(0x100001, "The filename is not set");
		this.h();
		try
		{
			Stream stream = sbx200ki.e(fileName);
			try
			{
				this.q.Send(stream);
			}
			finally
			{
				object tempObj = stream;
				sbx200jo.a(ref tempObj);
				stream = (Stream)tempObj;
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex);
		}
	}

	/// <summary>
	/// Serializes djr with sbx200cw and sends it. With TempPath set, the message goes to a
	/// GUID-named file there and is sent through b(fileName), and sbx200jo.l gets the path even if
	/// sending fails. Otherwise the message is built in memory.
	/// </summary>
	public void k()
	{
		if (this.djr == null)
			sbx200jo.b(0x100002, "No mail message has been provided");
		this.h();
		try
		{
			sbx200cw writer;
			if (!sbx200jo.y(this.djz))
			{
				string tempFile = SBStrUtils.__Global.PathConcatenate(this.djz, SBUtils.__Global.GenerateGUID());
				try
				{
					writer = new sbx200cw(null, null);
					try
					{
						writer.Message = this.djr;
						writer.c(tempFile);
					}
					finally
					{
						object tempObj = writer;
						sbx200jo.a(ref tempObj);
						writer = (sbx200cw)tempObj;
					}
					this.b(tempFile);
				}
				finally
				{
					sbx200jo.l(tempFile);
				}
			}
			else
			{
				Stream stream = new MemoryStream();
				try
				{
					writer = new sbx200cw(null, null);
					try
					{
						writer.Message = this.djr;
						writer.b(stream);
					}
					finally
					{
						object tempObj = writer;
						sbx200jo.a(ref tempObj);
						writer = (sbx200cw)tempObj;
					}
					// After writing, the MemoryStream position sits at the end, so it is rewound
					// before the stream is handed on for sending.
					SBStreams.__Global.StreamRewind(stream);
					this.a(stream);
				}
				finally
				{
					object tempObj = stream;
					sbx200jo.a(ref tempObj);
					stream = (Stream)tempObj;
				}
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex);
		}
	}

	/// <summary>
	/// Unlike the other send methods, this one leaves the caller's stream with the caller and does
	/// not hand it to sbx200jo.a.
	/// </summary>
	public void a(Stream stream)
	{
		if (stream == null)
			sbx200jo.b(0x100001, "No input stream provided");
		this.h();
		try
		{
			this.q.Send(stream);
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex);
		}
	}

	/// <summary>
	/// Wraps the bytes in a stream from sbx200ki.b, sends it, and then hands the stream to
	/// sbx200jo.a.
	/// </summary>
	public void a(byte[] data)
	{
		this.h();
		try
		{
			Stream stream = sbx200ki.b(data);
			try
			{
				this.q.Send(stream);
			}
			finally
			{
				object tempObj = stream;
				sbx200jo.a(ref tempObj);
				stream = (Stream)tempObj;
			}
		}
		catch (sbx200n)
		{
			throw;
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex);
		}
	}

	public string m()
	{
		string result = this.djn;
		return result;
	}

	public sbx200ch n()
	{
		sbx200ch result = this.djr;
		return result;
	}

	public string o()
	{
		string result = this.djs;
		return result;
	}

	public sbx200f8 p()
	{
		sbx200f8 result = this.djt;
		return result;
	}

	public string r()
	{
		string result = this.i;
		return result;
	}

    public string Domain
    {
        get { return this.m(); }
        set { this.c(value); }
    }

    public sbx200ch Message
    {
        get { return this.n(); }
        set { this.a(value); }
    }

    public string Password
    {
        get { return this.o(); }
        set { this.d(value); }
    }

    public sbx200f8 ServerInfo
    {
        get { return this.p(); }
    }

    public string Username
    {
        get { return this.r(); }
        set { this.e(value); }
    }

    public void c(string domain)
	{
		this.djn = domain;
	}

	/// <summary>
	/// Passing the same reference does nothing, and null hands the stored message to sbx200jo.a.
	/// Any other message is copied with j into this object's own sbx200ch, which is created on
	/// first use.
	/// </summary>
	public void a(sbx200ch message)
	{
		if (((object)message == (object)this.djr))
			return;
		if (message == null)
		{
			object tempObj = this.djr;
			sbx200jo.a(ref tempObj);
			this.djr = (sbx200ch)tempObj;
		}
		else
		{
			if (this.djr == null)
				this.djr = new sbx200ch();
			this.djr.j((sbx200hl)message);
		}
	}

	/// <summary>
	/// Also pushes the value to a client that already exists.
	/// </summary>
	public void d(string password)
	{
		this.djs = password;
		if (this.q != null)
			this.q.Password = password;
	}

	public void e(string username)
	{
		this.i = username;
		if (this.q != null)
			this.q.Username = username;
	}

	public override sbx200t.lj cd()
	{
		return sbx200f7.oz.a;
	}

	public static void b(sbx200t.lj factory)
	{
		sbx200bq.b(factory);
	}

	public static void a(sbx200t.lj factory)
	{
		sbx200bq.a(factory);
	}

	/// <summary>
	/// Factory for sbx200f7: a is the shared instance, ce names the type, and cf builds a component
	/// for an owner and context. cg and ch pass the factory to sbx200f7.b and sbx200f7.a.
	/// </summary>
	public class oz : sbx200bq.ml
	{
		public static readonly sbx200f7.oz a = new sbx200f7.oz();

		protected oz()
		{
		}

		public override Type ce()
		{
			return (Type)typeof(sbx200f7);
		}

		public override object cf(object owner, object context)
		{
			return (object)new sbx200f7(owner, context);
		}

		public override void cg()
		{
			sbx200f7.b((sbx200t.lj)this);
		}

		public override void ch()
		{
			sbx200f7.a((sbx200t.lj)this);
		}
	}
}
