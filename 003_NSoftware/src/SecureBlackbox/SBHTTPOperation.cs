using System;
using System.IO;

namespace SBSOAPUtils
{
	/// <summary>The SOAP client component as the events owner of its core (attachment events).</summary>
	public interface TElSOAPClientEventWrapper
	{
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] lastAttachment);
	}

	// Attachment event delegates of the SOAP client core (SecureBlackbox.SOAPClient); no file raises them (the core
	// reports through its owner, TElSOAPClientEventWrapper).
	public delegate void ONFSOAPMessageBeforeAttachmentSendEvent(object Sender, bool[] LastAttachment);
	public delegate void ONFSOAPMessageAfterAttachmentReceiveEvent(object Sender);
}

namespace SecureBlackbox
{
	/// <summary>
	/// Class registration of a readable-named core: the glue's registration (type, construction, registering and
	/// unregistering the class, setting text conversions) under the names the readable cores use.
	/// </summary>
	public abstract class ControlConfigurationBase : sbx200b5.ms
	{
		protected ControlConfigurationBase()
		{
		}

		public abstract Type GetControlType();

		public abstract object Construct(object Owner, object Base);

		/// <summary>Registers the class.</summary>
		public abstract void ReportCloseDetected();

		/// <summary>Unregisters the class.</summary>
		public abstract void FinalizeComponent();

		public override Type ce()
		{
			return GetControlType();
		}

		public override object cf(object owner, object context)
		{
			return Construct(owner, context);
		}

		public override void cg()
		{
			ReportCloseDetected();
		}

		public override void ch()
		{
			FinalizeComponent();
		}

		public string ConfigAttrValueToStr(bool value)
		{
			return ((sbx200t.lj)this).a(value);
		}

		public string ConfigAttrValueToStr(int value)
		{
			return ((sbx200t.lj)this).a((long)value);
		}

		public string ConfigAttrValueToStr(string value)
		{
			return ((sbx200t.lj)this).a(value);
		}

		/// <summary>The setting text as a boolean; the default when it is none.</summary>
		public bool StrToBoolDef(string value, bool defaultValue)
		{
			return ((sbx200t.lj)this).a(value, defaultValue);
		}

		/// <summary>The setting text as a string value.</summary>
		public string ParseConfigAttrValueStr(string value)
		{
			return this.b(value);
		}
	}

	/// <summary>Registering and unregistering a component class by its registration.</summary>
	public partial class SBComponent
	{
		public static void ReportCloseDetected(ControlConfigurationBase Config)
		{
			sbx200t.b(Config);
		}

		public static void FinalizeComponent(ControlConfigurationBase Config)
		{
			sbx200t.a(Config);
		}
	}

	/// <summary>Stream and error helpers of the readable-named cores (on sbx200ki).</summary>
	public static partial class ComponentUtils
	{
		/// <summary>Opens an input file for reading.</summary>
		public static Stream CreateFileStream(string fileName)
		{
			return sbx200ki.e(fileName);
		}

		/// <summary>A read-only stream over the bytes (null reads as empty).</summary>
		public static Stream CreateMemoryStream(byte[] data)
		{
			return sbx200ki.b(data);
		}

		/// <summary>Raises the failure as the core exception with the context text before its message.</summary>
		public static void ExceptionOccurred(Exception error, string message)
		{
			sbx200ki.a(error, message);
		}

		/// <summary>Raises the failure as the core exception with the given code and text.</summary>
		public static void ExceptionOccurred(Exception error, int code, string message)
		{
			sbx200ki.a(error, code, message);
		}

		/// <summary>
		/// Hands a received body (the whole stream, from its start) to its target: the output file when one is named,
		/// else the output stream when one is given; the body itself is returned only when it has neither target.
		/// </summary>
		public static byte[] PrepareOutput(Stream input, string outputFile, Stream outputStream, int bufferSize)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(outputFile))
			{
				Stream file = sbx200ki.d(outputFile);
				try
				{
					Copy(input, file, bufferSize);
				}
				finally
				{
					file.Dispose();
				}
				return new byte[0];
			}
			if (outputStream != null)
			{
				Copy(input, outputStream, bufferSize);
				return new byte[0];
			}
			return SBStreams.__Global.StreamReadAll(input);
		}

		/// <summary>The same for a body received as bytes (an attachment part).</summary>
		public static byte[] PrepareOutput(byte[] input, string outputFile, Stream outputStream, int bufferSize)
		{
			Stream stream = sbx200ki.b(input);
			try
			{
				return PrepareOutput(stream, outputFile, outputStream, bufferSize);
			}
			finally
			{
				stream.Dispose();
			}
		}

		private static void Copy(Stream input, Stream output, int bufferSize)
		{
			SBStreams.__Global.SetStreamPosition(input, 0L);
			byte[] buffer = new byte[bufferSize > 0 ? bufferSize : 65536];
			int count;
			while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, count);
			}
		}
	}

	/// <summary>
	/// HTTP operation base of the readable-named HTTP cores (the SOAP client core): the HTTPS client core (sbx200b5:
	/// the library's HTTPS client with the TLS, proxy, socket settings, request/response headers and parameters and the
	/// HTTP events reported to an sbx200b3 owner) under readable names: the client (FHTTPSClient), the session start and
	/// end (OnPrepareHTTPSClientBeforeSend / OnHTTPSClientPostFinished), the owner's events (ClassSetEvents), the
	/// settings by name (GetConfiguration/SetConfiguration) and the class registration (GetControlConfigurationInstance).
	/// </summary>
	public abstract class SBHTTPOperation : sbx200b5
	{
		/// <summary>Copy buffer size of the received bodies.</summary>
		protected const int BufferSize = 65536;

		private object FBase;

		protected SBHTTPOperation(object Owner, object Base) : base(Owner, Base)
		{
		}

		/// <summary>The component's events owner (set by ClassSetEvents of the core).</summary>
		protected object Base
		{
			get { return FBase; }
			set { FBase = value; }
		}

		protected SBHTTPSClient.TElHTTPSClient FHTTPSClient
		{
			get { return this.bpj; }
		}

		protected override void aj(object owner, object context)
		{
			base.aj(owner, context);
			ClassSetEvents(owner, context);
		}

		protected virtual void ClassSetEvents(object Sender, object Base)
		{
		}

		protected virtual void ClassResetEvents()
		{
			FBase = null;
		}

		/// <summary>Starts a request session (headers cleared, settings applied to the client, hosts notified).</summary>
		protected void OnPrepareHTTPSClientBeforeSend()
		{
			this.ca();
		}

		/// <summary>Ends the request session.</summary>
		protected void OnHTTPSClientPostFinished()
		{
			this.cb();
		}

		/// <summary>Hands an object to the hosts at a named point of the operation (supercore interception).</summary>
		protected void CallDebugNotification(int OpId, string Id, object Obj)
		{
			this.a(OpId, Id, Obj);
		}

		protected virtual string GetConfiguration(string Path)
		{
			return base.cb(Path);
		}

		protected virtual void SetConfiguration(string Path, string Value)
		{
			base.cc(Path, Value);
		}

		protected override string cb(string name)
		{
			return GetConfiguration(name);
		}

		protected override void cc(string name, string value)
		{
			SetConfiguration(name, value);
		}

		/// <summary>Releases the operation's own state (called once, on release of the core).</summary>
		public virtual void Clear()
		{
		}

		public override void cj()
		{
			Clear();
			ClassResetEvents();
			base.cj();
		}

		public abstract ControlConfigurationBase GetControlConfigurationInstance();

		public override sbx200t.lj cd()
		{
			return GetControlConfigurationInstance();
		}

		/// <summary>The registration base of the cores deriving from the HTTP operation.</summary>
		public new abstract class SControlConfiguration : ControlConfigurationBase
		{
			protected SControlConfiguration()
			{
			}
		}
	}
}
