/*
 * Wraps a message timestamper behind string-named properties and a single Timestamp operation.
 * Callers set an input (file, stream or bytes), an optional output (file or stream) and a
 * timestamp server, then call Timestamp. It checks those settings, picks an HTTP or a file-based
 * TSP client from the server's scheme, and runs the timestamper from input to output. For the
 * file-based client, each timestamp request is passed to the owner as a TimestampRequest
 * notification, and the reply comes back through the TimestampResponse property. ClassInfo is the
 * registered singleton that reports this type and creates instances.
 */
using System;
using System.IO;

using SBHTTPTSPClient;
using SBHTTPSClient;
using SBMessages;
using SBTSPClient;
using SBX509;
using SBBaseClasses;
using SBUtils;
using SBStrUtils;

namespace sbx200h.sbx200hi
{
	[sbx200jc("MessageTimestamper", 287, "")]
	public class MessageTimestamper : sbx200kg
	{
		protected sbx200c8 owner;
		protected TElMessageTimestamper timestamper;
		protected TElHTTPTSPClient httpTspClient;
		protected SBTSPClient.TElFileTSPClient fileTspClient;
		protected TElHTTPSClient httpClient;
		protected string tspHashAlgorithm;
		protected string tspReqPolicy;
		protected string inputFile;
		protected string outputFile;
		protected Stream inputStream;
		protected Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		protected string timestampServer;
		protected string dataFileName;
		protected string tempPath;
		protected string timestampResponse;
		
		/// <summary>
		/// Subscribed in the constructor to fileTspClient's OnTimestampNeeded. It reads the whole
		/// request from position 0, turns it into text and clears timestampResponse before the
		/// notification fires. A reply is written only if timestampResponse is non-empty when the
		/// notification returns; in the code shown, only cc with the name TimestampResponse assigns
		/// that field. With no owner, or with an empty response, success stays false.
		/// </summary>
		protected void HandleTimestampNeeded(object sender, Stream request, Stream reply, ref bool success)
		{
			byte[] requestBytes = null;
			success = false;
			
			SBUtils.__Global.SetLength(ref requestBytes, (int)request.Length);
			request.Position = 0;
			request.Read(requestBytes, 0, (requestBytes != null) ? requestBytes.Length : 0);
			
			byte[] replyBytes;
			string requestText = sbx200jo.b(requestBytes, 0, (requestBytes != null) ? requestBytes.Length : 0);
			
			timestampResponse = "";
			if (owner != null)
			{
				owner.FireNotification("TimestampRequest", requestText);
			}
			
			if (((timestampResponse != null) ? timestampResponse.Length : 0) > 0)
			{
				// An exception while converting or writing the response is swallowed, so success
				// remains false instead of the exception reaching the timestamper.
				try
				{
					replyBytes = sbx200jo.e(timestampResponse);
					reply.Write(replyBytes, 0, (replyBytes != null) ? replyBytes.Length : 0);
					
					success = true;
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Maps the timestamper's enum to its property string; any value outside the three listed
		/// cases reads as an empty string.
		/// </summary>
		protected string GetTimestampType()
		{
			string result;
			
			switch (timestamper.TimestampType)
			{
				case TSBMessageTimestamperTimestampType.mttRFC5544: result = "RFC5544"; break;
				case TSBMessageTimestamperTimestampType.mttCMS: result = "CMS"; break;
				case TSBMessageTimestamperTimestampType.mttTSPReply: result = "TSPReply"; break;
				default: result = ""; break;
			}
			
			return result;
		}

		/// <summary>
		/// The match is case-insensitive, so "cms" selects mttCMS; an unrecognised string leaves
		/// the current type unchanged.
		/// </summary>
		protected void SetTimestampType(string value)
		{
			{
				if (SBStrUtils.__Global.StringEquals(value, "RFC5544", true))
				{
					timestamper.TimestampType = TSBMessageTimestamperTimestampType.mttRFC5544;
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(value, "CMS", true))
					{
						timestamper.TimestampType = TSBMessageTimestamperTimestampType.mttCMS;
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(value, "TSPReply", true))
						{
							timestamper.TimestampType = TSBMessageTimestamperTimestampType.mttTSPReply;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Applies the hash algorithm and request policy settings to whichever client Timestamp is
		/// about to add.
		/// </summary>
		protected void SetupTspClient(TElCustomTSPClient client)
		{
			// An empty or null tspHashAlgorithm falls back to this fixed numeric algorithm id;
			// otherwise the name is converted by sbx200kj.e.
			if (((tspHashAlgorithm != null) ? tspHashAlgorithm.Length : 0) == 0)
			{
				client.HashAlgorithm = 28932;
			}
			else
			{
				client.HashAlgorithm = sbx200kj.e(tspHashAlgorithm);
			}
			
			// The policy is only assigned when one is given. Because the same client objects are
			// reused across Timestamp calls, a policy set by an earlier call remains on the client
			// if tspReqPolicy is later empty.
			if (((tspReqPolicy != null) ? tspReqPolicy.Length : 0) > 0)
			{
				client.ReqPolicy = SBStrUtils.__Global.StrToOID(tspReqPolicy);
			}
		}
		
		public bool GetUseUndefSize()
		{
			bool result;
			
			result = timestamper.UseUndefSize;
			return result;
		}
		
		public void SetUseUndefSize(bool value)
		{
			timestamper.UseUndefSize = value;
		}
		
		public string GetMediaType()
		{
			string result;
			
			result = timestamper.MediaType;
			return result;
		}
		
		public void SetMediaType(string value)
		{
			timestamper.MediaType = value;
		}
		
		public bool GetProtectMetadata()
		{
			bool result;
			
			result = timestamper.ProtectMetadata;
			return result;
		}
		
		public void SetProtectMetadata(bool value)
		{
			timestamper.ProtectMetadata = value;
		}
		
		public string GetTempPath()
		{
			string result;
			
			result = tempPath;
			return result;
		}
		
		public void SetTempPath(string value)
		{
			tempPath = value;
		}
		
		/// <summary>
		/// Reads a property by name, matched case-insensitively, and passes unknown names to the
		/// base class. TimestampType is already a string, so it is returned without conversion.
		/// </summary>
		protected override string cb(string name)
		{
			MessageTimestamper self = this;
			string result;

			if (SBStrUtils.__Global.StringEquals(name, "UseUndefSize", true))
			{
				result = MessageTimestamper.ClassInfo.Instance.a(self.UseUndefSize);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "MediaType", true))
				{
					result = MessageTimestamper.ClassInfo.Instance.a(self.MediaType);
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "ProtectMetadata", true))
					{
						result = MessageTimestamper.ClassInfo.Instance.a(self.ProtectMetadata);
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
						{
							result = MessageTimestamper.ClassInfo.Instance.a(self.TempPath);
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
							{
								result = MessageTimestamper.ClassInfo.Instance.a(timestampResponse);
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "TimestampType", true))
								{
									result = self.GetTimestampType();
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
									{
										result = MessageTimestamper.ClassInfo.Instance.a(tspHashAlgorithm);
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
										{
											result = MessageTimestamper.ClassInfo.Instance.a(tspReqPolicy);
										}
										else
										{
											result = base.cb(name);
										}
									}
								}
							}
						}
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Writes a property by name, matched case-insensitively, as the counterpart of cb. The two
		/// boolean properties pass their current value along with the text. TimestampType goes
		/// through SetTimestampType, so unrecognised text changes nothing.
		/// </summary>
		protected override void cc(string name, string value)
		{
			MessageTimestamper self = this;

			if (SBStrUtils.__Global.StringEquals(name, "UseUndefSize", true))
			{
				self.UseUndefSize = MessageTimestamper.ClassInfo.Instance.a(value, self.UseUndefSize);
			}
			else
			{
				if (SBStrUtils.__Global.StringEquals(name, "MediaType", true))
				{
					self.MediaType = MessageTimestamper.ClassInfo.Instance.b(value);
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(name, "ProtectMetadata", true))
					{
						self.ProtectMetadata = MessageTimestamper.ClassInfo.Instance.a(value, self.ProtectMetadata);
					}
					else
					{
						if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
						{
							self.TempPath = MessageTimestamper.ClassInfo.Instance.b(value);
						}
						else
						{
							if (SBStrUtils.__Global.StringEquals(name, "TimestampResponse", true))
							{
								timestampResponse = MessageTimestamper.ClassInfo.Instance.b(value);
							}
							else
							{
								if (SBStrUtils.__Global.StringEquals(name, "TimestampType", true))
								{
									self.SetTimestampType(MessageTimestamper.ClassInfo.Instance.b(value));
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals(name, "TspHashAlgorithm", true))
									{
										tspHashAlgorithm = MessageTimestamper.ClassInfo.Instance.a(value);
									}
									else
									{
										if (SBStrUtils.__Global.StringEquals(name, "TspReqPolicy", true))
										{
											tspReqPolicy = MessageTimestamper.ClassInfo.Instance.a(value);
										}
										else
										{
											base.cc(name, value);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		[sbx200ji]
		protected bool UseUndefSize
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetUseUndefSize();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetUseUndefSize(value);
			}
		}
		[sbx200ji]
		protected string MediaType
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetMediaType();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetMediaType(value);
			}
		}
		[sbx200ji]
		protected bool ProtectMetadata
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetProtectMetadata();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetProtectMetadata(value);
			}
		}
		[sbx200ji]
		protected string TempPath
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetTempPath();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetTempPath(value);
			}
		}
		
		public string GetInputFile()
		{
			string result;
			
			result = inputFile;
			return result;
		}
		
		public void SetInputFile(string value)
		{
			inputFile = value;
		}
		
		public string GetOutputFile()
		{
			string result;
			
			result = outputFile;
			return result;
		}
		
		public void SetOutputFile(string value)
		{
			outputFile = value;
		}
		
		public Stream GetInputStream()
		{
			Stream result;
			
			result = inputStream;
			return result;
		}
		
		public void SetInputStream(Stream value)
		{
			inputStream = value;
		}
		
		public Stream GetOutputStream()
		{
			Stream result;
			
			result = outputStream;
			return result;
		}
		
		public void SetOutputStream(Stream value)
		{
			outputStream = value;
		}
		
		public byte[] GetInputBytes()
		{
			byte[] result;
			
			result = inputBytes;
			return result;
		}
		
		public void SetInputBytes(byte[] value)
		{
			inputBytes = sbx200jo.a(value);
		}
		
		public byte[] GetOutputBytes()
		{
			byte[] result;
			
			result = outputBytes;
			return result;
		}
		
		public string GetTimestampServer()
		{
			string result;
			
			result = timestampServer;
			return result;
		}
		
		public void SetTimestampServer(string value)
		{
			timestampServer = value;
		}
		
		/// <summary>
		/// Detached is the inverse of the timestamper's IncludeContent: true means the content is
		/// left out of the output.
		/// </summary>
		public bool GetDetached()
		{
			bool result;
			
			result = !timestamper.IncludeContent;
			return result;
		}
		
		public void SetDetached(bool value)
		{
			timestamper.IncludeContent = !value;
		}
		
		public string GetDataURI()
		{
			string result;
			
			result = timestamper.DataURI;
			return result;
		}
		
		public void SetDataURI(string value)
		{
			timestamper.DataURI = value;
		}
		
		public string GetDataFileName()
		{
			string result;
			
			result = dataFileName;
			return result;
		}
		
		public void SetDataFileName(string value)
		{
			dataFileName = value;
		}

		/// <summary>
		/// The owner is kept only when it is an sbx200c8; otherwise owner stays null, and
		/// HandleTimestampNeeded then never produces a reply.
		/// </summary>
		public MessageTimestamper(object ownerObject, object param)
			: base(ownerObject, param)
		{
			if (ownerObject is sbx200c8)
			{
				owner = (sbx200c8)ownerObject;
			}
			
			inputFile = "";
			outputFile = "";
			dataFileName = "";
			tempPath = "";
			inputStream = null;
			outputStream = null;
			timestampServer = "";
			tspHashAlgorithm = "";
			tspReqPolicy = "";
			httpClient = new TElHTTPSClient();
			httpClient.AutoValidateCertificates = true;
			httpTspClient = new TElHTTPTSPClient();
			httpTspClient.HTTPClient = httpClient;
			fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
			// Copies the HTTP client's initial hash algorithm so that both clients start from the
			// same value before SetupTspClient overrides it.
			fileTspClient.HashAlgorithm = httpTspClient.HashAlgorithm;
			fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(this.HandleTimestampNeeded);
			timestamper = new TElMessageTimestamper((SBBaseClasses.Component)null);
			
			sbx200k8.a().j();
		}
		
		/// <summary>
		/// Passes each component this object created through sbx200jo.a by reference and stores
		/// back what it leaves. This is done for the child components before base.cj runs.
		/// </summary>
		public override void cj()
		{
			object component = httpTspClient;
			sbx200jo.a(ref component);
			httpTspClient = (TElHTTPTSPClient)component;
			component = fileTspClient;
			sbx200jo.a(ref component);
			fileTspClient = (SBTSPClient.TElFileTSPClient)component;
			component = httpClient;
			sbx200jo.a(ref component);
			httpClient = (TElHTTPSClient)component;
			component = timestamper;
			sbx200jo.a(ref component);
			timestamper = (TElMessageTimestamper)component;
			base.cj();
		}
		
		public static void RegisterClass()
		{
			RegisterClassInfo(ClassInfo.Instance);
		}
		
		public static void UnregisterClass()
		{
			UnregisterClassInfo(ClassInfo.Instance);
		}
		[sbx200jg("Timestamp")]
		public void Timestamp()
		{
			MessageTimestamper self = this;
			// The validation runs in a fixed order: some input must be present, a file and a
			// stream may not both be given, the input file must exist, and a file and a stream may
			// not both be given for output.
			if (sbx200jo.y(inputFile) && (inputStream == null) && (inputBytes == null || ((inputBytes != null) ? inputBytes.Length : 0) == 0))
			{
				sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			if (!sbx200jo.y(inputFile) && !(inputStream == null))
			{
				sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if (!sbx200jo.y(inputFile) && !(File.Exists(inputFile)))
			{
				sbx200jo.b(28311553, "The input file does not exist");
			}
			
			if (!sbx200jo.y(outputFile) && !(outputStream == null))
			{
				sbx200jo.b(1048578, "Either output filename or output stream should be specified, but not both");
			}
			
			// Removes the client at index 0, the slot a previous call filled, before this call
			// adds its own client.
			timestamper.RemoveTSPClient(0);
			if (!sbx200jo.y(timestampServer))
			{
				if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true))
				{
					httpTspClient.URL = timestampServer;
					self.SetupTspClient(httpTspClient);
					timestamper.AddTSPClient(httpTspClient);
				}
				else
				{
					if (SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
					{
						// SetupTspClient runs first, and the sbx200kj.a call that takes the server
						// string and "SHA256" runs after it.
						self.SetupTspClient(fileTspClient);
						sbx200kj.a(fileTspClient, timestampServer, "SHA256");
						timestamper.AddTSPClient(fileTspClient);
					}
					else
					{
						sbx200jo.b(1048584, "Unsupported timestamp type");
					}
				}
			}
			else
			{
				sbx200jo.b(1048578, "No timestamp server specified");
			}
			
			// outputBytes is reset before any stream is opened, so output from a previous run is
			// not returned with this one.
			outputBytes = sbx200jo.h();
			
			Stream input;
			// The input source is chosen by priority: inputFile first, then inputStream, and
			// inputBytes only when neither of the others is set.
			if (!sbx200jo.y(inputFile))
			{
				input = sbx200ki.e(inputFile);
			}
			else
			{
				if (inputStream == null)
				{
					input = sbx200ki.b(inputBytes);
				}
				else
				{
					input = inputStream;
				}
			}
			Stream output;
			int errorCode;
			object disposable;
			try
			{
				// Output goes to outputFile, or to outputStream, or to a MemoryStream held here
				// when neither is set.
				if (!sbx200jo.y(outputFile))
				{
					output = sbx200ki.d(outputFile);
				}
				else
				{
					if (outputStream == null)
					{
						output = new MemoryStream();
					}
					else
					{
						output = outputStream;
					}
				}
				
				try
				{
					am(httpClient);
					self.a(0, "MessageTimestamper.BeforeTimestamp.MessageTimestamper", timestamper);
					// Without an explicit dataFileName, the name is taken from inputFile, so input
					// given as a stream or as bytes gets the name extracted from an empty path.
					if (sbx200jo.y(dataFileName))
					{
						timestamper.FileName = SBStrUtils.__Global.SBExtractFileName(inputFile);
					}
					else
					{
						timestamper.FileName = dataFileName;
					}
					
					// A non-zero result from the timestamper is passed to sbx200jo.b together with
					// that same code.
					errorCode = timestamper.Timestamp(input, output, 0);
					if (errorCode != 0)
					{
						sbx200jo.b(errorCode, "Timestamping failed");
					}
					// Only the MemoryStream case copies its content into outputBytes; file and
					// caller-supplied stream outputs leave OutputBytes as set at the reset above.
					if (sbx200jo.y(outputFile) && (outputStream == null))
					{
						outputBytes = sbx200ki.b(output);
					}
				}
				finally
				{
					// A stream the caller supplied is never passed to sbx200jo.a here; only
					// streams opened by this method are. The output is handled in the inner
					// finally, before the input in the outer one.
					if (output != outputStream)
					{
						disposable = output;
						sbx200jo.a(ref disposable);
						output = (Stream)disposable;
					}
				}
			}
			finally
			{
				if (input != inputStream)
				{
					disposable = input;
					sbx200jo.a(ref disposable);
					input = (Stream)disposable;
				}
			}
		}

		public string InputFile
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetInputFile();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetInputFile(value);
			}
		}

		public string OutputFile
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetOutputFile();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetOutputFile(value);
			}
		}

		public Stream InputStream
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetInputStream();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetInputStream(value);
			}
		}

		public Stream OutputStream
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetOutputStream();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetOutputStream(value);
			}
		}

		public byte[] InputBytes
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetInputBytes();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetInputBytes(value);
			}
		}

		public byte[] OutputBytes
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetOutputBytes();
			}
		}

		public string TimestampServer
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetTimestampServer();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetTimestampServer(value);
			}
		}

		public bool Detached
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetDetached();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetDetached(value);
			}
		}

		public string DataURI
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetDataURI();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetDataURI(value);
			}
		}

		public string DataFileName
		{
			get
			{
				MessageTimestamper self = this;
				return self.GetDataFileName();
			}
			set
			{
				MessageTimestamper self = this;
				self.SetDataFileName(value);
			}
		}
		
		public override sbx200t.lj cd()
		{
			return ClassInfo.Instance;
		}
		
		public static void RegisterClassInfo(sbx200t.lj classInfo)
		{
			sbx200t.b(classInfo);
		}
		
		public static void UnregisterClassInfo(sbx200t.lj classInfo)
		{
			sbx200t.a(classInfo);
		}
		
		/// <summary>
		/// Singleton descriptor for this type: the static constructor creates Instance once, cf
		/// builds new MessageTimestamper objects, and cg and ch register and unregister this
		/// descriptor through sbx200t.
		/// </summary>
		public class ClassInfo : sbx200kg.li
		{
			public readonly static MessageTimestamper.ClassInfo Instance;
			
			protected ClassInfo() : base()
			{
				
			}
			
			static ClassInfo()
			{
				Instance = new MessageTimestamper.ClassInfo();
			}
			
			public override Type ce()
			{
				return typeof(MessageTimestamper);
			}
			
			public override object cf(object ownerObject, object param)
			{
				return new MessageTimestamper(ownerObject, param);
			}
			
			public override void cg()
			{
				MessageTimestamper.RegisterClassInfo(this);
			}
			
			public override void ch()
			{
				MessageTimestamper.UnregisterClassInfo(this);
			}
		}
	}
}
