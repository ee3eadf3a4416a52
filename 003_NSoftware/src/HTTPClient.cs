/*
 * Runs HTTP requests through the object in bpj and keeps the response for later reading. Every
 * request method follows the same path: check the arguments, call ca(), point bpj.OutputStream at
 * a stream (usually a fresh MemoryStream), and send either the named verb or the customRequest
 * text. Afterwards it may copy the response bytes into outputBytes and into outputFile, and any
 * exception goes to sbx200ki.a with a message. In the finally block it calls cb(), closes bpj
 * unless bpr is set, clears OutputStream and passes the streams it created to Release. Request
 * bodies can also be supplied on demand through HandleDynamicDataNeeded, which ak hooks up and
 * which draws on dynamicData, and the nested HTTPClientInfo singleton creates instances.
 */
using System;
using SBCustomCertStorage;
using SBStrUtils;
using SBStreams;
using SBUtils;
using SBX509;
using System.IO;
using SBSocket;
using SBBinaryTreeUtils;
using SBHTTPConsts;
using SBHTTPSClient;
using SBHTTPReqRes;
using SBStringList;
using SBVCard;
using SBICalendar;

[sbx200jc("HTTPClient", 769, "")]
public class HTTPClient : sbx200b5
{
	/// <summary>
	/// Code passed with each argument-check message below, such as an empty URL, an unset file name
	/// or a missing input stream.
	/// </summary>
	private const int InvalidParameterError = 1048577;

	protected sbx200o2 dynamicDataNeeded;

	/// <summary>
	/// Response bytes of the last request made with caching on. When caching is off, a request
	/// leaves this untouched, so it still holds the previous response or the constructor's value.
	/// </summary>
	protected byte[] outputBytes;

	/// <summary>
	/// Body bytes that HandleDynamicDataNeeded hands to bpj on request. Set it through
	/// SetDynamicData.
	/// </summary>
	protected byte[] dynamicData;

	/// <summary>
	/// When null or empty, each method sends its own verb. Any other text is passed to
	/// bpj.CustomRequest in place of the verb by every request method except PostWebForm.
	/// </summary>
	protected string customRequest;

	/// <summary>
	/// Decides whether the response stream is read into outputBytes. Get and GetBytes ignore it and
	/// always cache.
	/// </summary>
	protected bool cacheStreamOutput;

	/// <summary>
	/// When non-empty, each request also copies its response stream into this file.
	/// </summary>
	protected string outputFile;

	/// <summary>
	/// The object is taken by value and then passed by ref, so sbx200jo.a can change only this
	/// local parameter and never the caller's variable.
	/// </summary>
	private static void Release(object obj)
	{
		sbx200jo.a(ref obj);
	}

	/// <summary>
	/// Shared body of the Get family. The caller owns output and decides caching. This method sets
	/// and clears bpj.OutputStream but never passes output to Release, which keeps it usable for
	/// GetStream's caller.
	/// </summary>
	protected void DoGet(string url, Stream output, bool cacheOutput)
	{
		this.ca();
		try
		{
			// Set before the request is sent so the response body lands in output. The finally
			// block clears it again so bpj does not keep the stream after the call.
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Get(url);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest);
				}
				// Get always passes true here; GetFile and GetStream pass cacheStreamOutput.
				if (cacheOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				// Copies from offset 0 for the stream's full size, so the file gets the whole
				// response no matter where the stream position was left. The target stream is
				// passed to Release even if the copy throws.
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "GET request failed");
			}
		}
		finally
		{
			// cb() runs first, even after a failure. Closing is skipped when bpr is true, so the
			// connection stays with bpj.
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
		}
	}

	/// <summary>
	/// Fills bpj's buffer with at most size bytes of body. It first asks bpa to fire its
	/// DynamicDataNeeded event with the requested size, and only after that reads dynamicData, so a
	/// handler can change the data during that event before its length is taken.
	/// </summary>
	protected void HandleDynamicDataNeeded(object sender, byte[] buffer, int size, ref int written)
	{
		if (this.bpa != null)
		{
			(this.bpa as sbx200b2).FireDynamicDataNeeded(size);
			written = this.dynamicData != null ? this.dynamicData.Length : 0;
			if (written > 0)
			{
				// Caps the count at the buffer size. For example, size 4096 with 10000 bytes of
				// data gives written 4096, and size 4096 with 100 bytes gives 100. Zero-length or
				// null data leaves written at 0 and nothing is transferred.
				written = (int)SBUtils.__Global.Min((long)size, (long)written);
				sbx200jo.a(this.dynamicData, 0, buffer, 0, written);
			}
		}
		else
		{
			// With no owner stored in bpa there is nothing to ask, so zero bytes are reported.
			written = 0;
		}
	}

	/// <summary>
	/// Keeps the owner in bpa only when it is an sbx200b2. Any other owner leaves bpa as it was,
	/// and then HandleDynamicDataNeeded reports zero bytes if bpa is still null.
	/// </summary>
	protected override void aj(object owner, object arg)
	{
		if (owner is sbx200b2)
		{
			this.bpa = (sbx200b2)owner;
		}
	}

	/// <summary>
	/// Base setup runs first, then HandleDynamicDataNeeded is subscribed to bpj, so the handler
	/// exists before any request needs body data.
	/// </summary>
	protected override void ak()
	{
		base.ak();
		this.bpj.OnDynamicDataNeeded += new TSBHTTPDynamicDataNeededEvent(this.HandleDynamicDataNeeded);
	}

	/// <summary>
	/// Decodes outputBytes as text. Multipart responses are always read as UTF-8. Otherwise the
	/// charset from the Content-Type header picks the decoding. The header comes from bpj's current
	/// response, while the bytes may come from an older request if caching was off.
	/// </summary>
	public string GetOutputString()
	{
		if (this.bpj.IsResponseMultipart)
		{
			return SBStrUtils.__Global.UTF8ToStr(this.outputBytes);
		}
		string contentType = this.bpj.GetHeaderByName(this.bpj.ResponseHeaders, "Content-Type");
		int index = sbx200jo.a(contentType, "charset");
		if (index >= sbx200jo.k())
		{
			contentType = sbx200jo.a(contentType, index);
			string[] parts = sbx200jo.a(contentType, '=', true);
			string charset;
			// The second piece is used only when the split gives exactly two pieces, for example
			// {"charset", "iso-8859-1"}. A result of any other length falls back to utf-8.
			if (parts != null && parts.Length == 2)
			{
				charset = parts[1];
			}
			else
			{
				charset = "utf-8";
			}
			return SBStrUtils.__Global.DecodeString(this.outputBytes, charset);
		}
		// No charset found in the header, so UTF-8 is used.
		return SBStrUtils.__Global.UTF8ToStr(this.outputBytes);
	}

	/// <summary>
	/// Returns a clone, so changes the caller makes do not alter the cached response.
	/// </summary>
	public byte[] GetOutputBytes()
	{
		return SBUtils.__Global.CloneArray(this.outputBytes);
	}

	public byte[] GetDynamicData()
	{
		return SBUtils.__Global.CloneArray(this.dynamicData);
	}

	/// <summary>
	/// The stored value comes from sbx200jo.a applied to the caller's array, not the array itself.
	/// </summary>
	public void SetDynamicData(byte[] value)
	{
		this.dynamicData = sbx200jo.a(value);
	}

	public string GetCustomRequest()
	{
		return this.customRequest;
	}

	public void SetCustomRequest(string value)
	{
		this.customRequest = value;
	}

	public bool GetCacheStreamOutput()
	{
		return this.cacheStreamOutput;
	}

	public void SetCacheStreamOutput(bool value)
	{
		this.cacheStreamOutput = value;
	}

	public string GetOutputFile()
	{
		return this.outputFile;
	}

	public void SetOutputFile(string value)
	{
		this.outputFile = value;
	}

	/// <summary>
	/// Reads a setting by name. CacheStreamOutput and OutputFile are handled here, and every other
	/// name goes to the base class.
	/// </summary>
	protected override string cb(string name)
	{
		if (SBStrUtils.__Global.StringEquals(name, "CacheStreamOutput", true))
		{
			return HTTPClientInfo.Instance.a(this.CacheStreamOutput);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "OutputFile", true))
		{
			return HTTPClientInfo.Instance.a(this.OutputFile);
		}
		else
		{
			return base.cb(name);
		}
	}

	/// <summary>
	/// Writing counterpart of cb(name). For CacheStreamOutput, the current value is passed along
	/// with the text to HTTPClientInfo.Instance.a.
	/// </summary>
	protected override void cc(string name, string value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "CacheStreamOutput", true))
		{
			this.CacheStreamOutput = HTTPClientInfo.Instance.a(value, this.CacheStreamOutput);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "OutputFile", true))
		{
			this.OutputFile = HTTPClientInfo.Instance.b(value);
		}
		else
		{
			base.cc(name, value);
		}
	}

	/// <summary>
	/// Protected wrappers over the Get/Set pairs, used by cb(name) and cc.
	/// </summary>
	[sbx200ji]
	protected bool CacheStreamOutput
	{
		get
		{
			return this.GetCacheStreamOutput();
		}
		set
		{
			this.SetCacheStreamOutput(value);
		}
	}

	[sbx200ji]
	protected string OutputFile
	{
		get
		{
			return this.GetOutputFile();
		}
		set
		{
			this.SetOutputFile(value);
		}
	}

	/// <summary>
	/// Starts with caching on, so the Put, Post and other verb methods fill outputBytes by default.
	/// Empty outputFile and customRequest mean no file copy and the standard verbs.
	/// </summary>
	public HTTPClient(object A_0, object A_1) : base(A_0, A_1)
	{
		this.dynamicData = sbx200jo.h();
		this.outputBytes = sbx200jo.h();
		this.outputFile = "";
		this.customRequest = "";
		this.cacheStreamOutput = true;
	}

	public override void cj()
	{
		base.cj();
	}

	/// <summary>
	/// The response goes into a private MemoryStream and is always cached into outputBytes,
	/// whatever cacheStreamOutput holds. The stream is passed to Release once DoGet returns or
	/// throws.
	/// </summary>
	[sbx200jg("Get")]
	public void Get(string url)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		Stream output = new MemoryStream();
		try
		{
			this.DoGet(url, output, true);
		}
		finally
		{
			Release(output);
		}
	}

	/// <summary>
	/// Because Get always caches, this returns a clone of the response just fetched.
	/// </summary>
	[sbx200jg("GetBytes")]
	public byte[] GetBytes(string url)
	{
		this.Get(url);
		return SBUtils.__Global.CloneArray(this.outputBytes);
	}

	/// <summary>
	/// Writes the response to the stream from sbx200ki.c for fileName, and also to outputFile when
	/// that is set. Caching into outputBytes follows cacheStreamOutput.
	/// </summary>
	[sbx200jg("GetFile")]
	public void GetFile(string url, string fileName)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		if (sbx200jo.y(fileName))
		{
			sbx200jo.b(InvalidParameterError, "The filename is not set");
		}
		Stream output = sbx200ki.c(fileName);
		try
		{
			this.DoGet(url, output, this.cacheStreamOutput);
		}
		finally
		{
			Release(output);
		}
	}

	/// <summary>
	/// A caller's stream receives the response and is never passed to Release, so the caller keeps
	/// ownership. With null, a temporary MemoryStream is made and released here instead.
	/// </summary>
	[sbx200jg("GetStream")]
	public void GetStream(string url, Stream stream)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		Stream output;
		if (stream != null)
		{
			output = stream;
		}
		else
		{
			output = new MemoryStream();
		}
		try
		{
			this.DoGet(url, output, this.cacheStreamOutput);
		}
		finally
		{
			if (stream == null)
			{
				Release(output);
			}
		}
	}

	/// <summary>
	/// Sends data as the body. With customRequest set, the same data goes with the custom verb, so
	/// for example "PATCH" turns this call into a PATCH carrying the same body.
	/// </summary>
	[sbx200jg("Put")]
	public void Put(string url, string data)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		// Called after the URL check, so a failed check leaves ca() uncalled and the finally block
		// unreached.
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Put(url, data);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, data);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to put data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			// Released last, after OutputStream is cleared, so bpj no longer refers to it.
			Release(output);
		}
	}

	/// <summary>
	/// Same flow as Put, with a byte-array body.
	/// </summary>
	[sbx200jg("PutBytes")]
	public void PutBytes(string url, byte[] data)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Put(url, data);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, data);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to put data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Opens fileName through sbx200ki.e and sends it as the body. The input stream is made outside
	/// the try, and is passed to Release in the finally block before OutputStream is cleared.
	/// </summary>
	[sbx200jg("PutFile")]
	public void PutFile(string url, string fileName)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		if (sbx200jo.y(fileName))
		{
			sbx200jo.b(InvalidParameterError, "The filename is not set");
		}
		this.ca();
		Stream input = sbx200ki.e(fileName);
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Put(url, input, false);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, input, false);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to put data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			Release(input);
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// The caller's input is sent and never passed to Release here, so the caller keeps ownership.
	/// Only the private response stream is released.
	/// </summary>
	[sbx200jg("PutStream")]
	public void PutStream(string url, Stream input)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		if (input == null)
		{
			sbx200jo.b(InvalidParameterError, "No input stream provided");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Put(url, input, false);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, input, false);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to put data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// String body sent with the named verb or with customRequest. Response handling matches Put.
	/// </summary>
	[sbx200jg("Post")]
	public void Post(string url, string data)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Post(url, data);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, data);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to post data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Byte-array version of Post.
	/// </summary>
	[sbx200jg("PostBytes")]
	public void PostBytes(string url, byte[] data)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Post(url, data);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, data);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to post data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// File version of Post. The input from sbx200ki.e is passed to Release in the finally block,
	/// after bpj is closed.
	/// </summary>
	[sbx200jg("PostFile")]
	public void PostFile(string url, string fileName)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		if (sbx200jo.y(fileName))
		{
			sbx200jo.b(InvalidParameterError, "The filename is not set");
		}
		this.ca();
		Stream input = sbx200ki.e(fileName);
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Post(url, input, false);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, input, false);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to post data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			Release(input);
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Stream version of Post. The caller's input stays with the caller.
	/// </summary>
	[sbx200jg("PostStream")]
	public void PostStream(string url, Stream input)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		if (input == null)
		{
			sbx200jo.b(InvalidParameterError, "No input stream provided");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Post(url, input, false);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest, input, false);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to post data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// No body is sent. The response stream still goes through caching and the outputFile copy, so
	/// outputBytes is replaced by whatever bpj wrote, which may be empty.
	/// </summary>
	[sbx200jg("Head")]
	public void Head(string url)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Head(url);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to request data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Same flow as Head, using bpj.Trace unless customRequest is set.
	/// </summary>
	[sbx200jg("Trace")]
	public void Trace(string url)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Trace(url);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to request data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Same flow as Head, using bpj.Delete unless customRequest is set.
	/// </summary>
	[sbx200jg("Delete")]
	public void Delete(string url)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Delete(url);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to request data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Same flow as Head, using bpj.Options unless customRequest is set.
	/// </summary>
	[sbx200jg("Options")]
	public void Options(string url)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			try
			{
				if (string.IsNullOrEmpty(this.customRequest))
				{
					this.bpj.Options(url);
				}
				else
				{
					this.bpj.CustomRequest(url, this.customRequest);
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream fileStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, fileStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(fileStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to request data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Posts form fields with an optional file. Unlike the other request methods, this one never
	/// checks customRequest. fieldList and the response stream are created here and passed to
	/// Release in the finally block.
	/// </summary>
	[sbx200jg("PostWebForm")]
	public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType)
	{
		if (sbx200jo.y(url))
		{
			sbx200jo.b(InvalidParameterError, "The URL is empty");
		}
		this.ca();
		TElStringList fieldList = new TElStringList();
		Stream output = new MemoryStream();
		try
		{
			this.bpj.OutputStream = output;
			// fields is assigned as the list's Text, so the list's own parsing of that text gives
			// the field entries.
			fieldList.Text = fields;
			try
			{
				// Without a file name, the form goes out with an empty file name and a null stream
				// under fileField.
				if (SBStrUtils.__Global.StringIsEmpty(fileName))
				{
					this.bpj.PostWebForm(url, fieldList, fileField, "", (Stream)null, contentType, false);
				}
				else
				{
					Stream fileStream = sbx200ki.e(fileName);
					try
					{
						// Only the bare file name from SBExtractFileName is sent; the local path
						// stays on this side. The upload stream is released right after the post,
						// before the response is handled.
						this.bpj.PostWebForm(url, fieldList, fileField, SBStrUtils.__Global.SBExtractFileName(fileName), fileStream, contentType, false);
					}
					finally
					{
						Release(fileStream);
					}
				}
				if (this.cacheStreamOutput)
				{
					this.outputBytes = SBStreams.__Global.StreamReadAll(output);
				}
				if (!SBStrUtils.__Global.StringIsEmpty(this.outputFile))
				{
					Stream targetStream = sbx200ki.d(this.outputFile);
					try
					{
						SBStreams.__Global.CopyStream(output, targetStream, 0L, SBStreams.__Global.StreamSize(output), true);
					}
					finally
					{
						Release(targetStream);
					}
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex, "Failed to post data");
			}
		}
		finally
		{
			this.cb();
			if (!this.bpr)
			{
				this.bpj.Close(true);
			}
			Release(fieldList);
			this.bpj.OutputStream = null;
			Release(output);
		}
	}

	/// <summary>
	/// Decoded text of outputBytes. See GetOutputString.
	/// </summary>
	public string OutputString
	{
		get
		{
			return this.GetOutputString();
		}
	}

	/// <summary>
	/// Returns a fresh clone on every read.
	/// </summary>
	public byte[] OutputBytes
	{
		get
		{
			return this.GetOutputBytes();
		}
	}

	public string CustomRequest
	{
		get
		{
			return this.GetCustomRequest();
		}
		set
		{
			this.SetCustomRequest(value);
		}
	}

	/// <summary>
	/// Stores handlers in dynamicDataNeeded through Delegate.Combine and Remove, so adding the same
	/// handler twice keeps two entries.
	/// </summary>
	[sbx200jj("DynamicDataNeeded")]
	public event sbx200o2 OnDynamicDataNeeded
	{
		add
		{
			this.dynamicDataNeeded = System.Delegate.Combine(this.dynamicDataNeeded, value) as sbx200o2;
		}
		remove
		{
			this.dynamicDataNeeded = System.Delegate.Remove(this.dynamicDataNeeded, value) as sbx200o2;
		}
	}

	/// <summary>
	/// Returns the shared HTTPClientInfo singleton, not a new object.
	/// </summary>
	public override sbx200t.lj cd()
	{
		return HTTPClient.HTTPClientInfo.Instance;
	}

	/// <summary>
	/// Type information and factory for HTTPClient, held as one static instance made in the static
	/// constructor. The protected constructor allows only this class and derived classes to create
	/// others.
	/// </summary>
	public class HTTPClientInfo : sbx200b5.ms
	{
		public static readonly HTTPClient.HTTPClientInfo Instance;

		protected HTTPClientInfo()
		{
		}

		static HTTPClientInfo()
		{
			HTTPClient.HTTPClientInfo.Instance = new HTTPClient.HTTPClientInfo();
		}

		public override Type ce()
		{
			return typeof(HTTPClient);
		}

		/// <summary>
		/// Passes both arguments unchanged to the HTTPClient constructor, which sets the same
		/// defaults as a direct construction.
		/// </summary>
		public override object cf(object A_0, object A_1)
		{
			return new HTTPClient(A_0, A_1);
		}
	}
}
