/*
 * Wraps an XML encryption engine (XmlencryptorCore) in a component-model class. Each public
 * Xmlencryptor property reads or writes the core's state and converts CoreException into library
 * exceptions. Encrypt and EncryptAsync run the core's DoEncrypt with whatever input, output, key
 * and method settings are in place when they are called. The Fire* methods build event-argument
 * objects, invoke any attached handler and copy back values a handler may change. A license check
 * runs in the constructor or lazily on the first Config, Encrypt or EncryptAsync call, and
 * rtk_pass records that it passed. The file also declares a designer type editor, an exception
 * type and Xmlsigner event-argument classes whose public setters exist only on fields a handler
 * may write.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// Type editor with no members of its own; all behaviour comes from AboutTypeEditorBase, and
/// ComVisible(false) keeps the type out of COM type export.
/// </summary>
[ComVisibleAttribute(false)]
public class AboutXmlencryptorTypeEditor : AboutTypeEditorBase {
    public AboutXmlencryptorTypeEditor() : base() {
    }
}
/// <summary>
/// Exception type for library errors; Serializable lets instances be serialized. The internal
/// constructor below turns a CoreException into this public type.
/// </summary>
[SerializableAttribute]
public class SecureBlackboxXmlsignerException : SecureBlackboxException {
    public SecureBlackboxXmlsignerException() : base() {
    }
    public SecureBlackboxXmlsignerException(string msg) : base(msg) {
    }
    public SecureBlackboxXmlsignerException(string msg, Exception e) : base(msg, e) {
    }
    /// <summary>
    /// Internal, so only code in this assembly can wrap a CoreException this way; outside callers
    /// use the message-based constructors.
    /// </summary>
    internal SecureBlackboxXmlsignerException(CoreException e) : base(e) {
    }
}

/// <summary>
/// Arguments for a low-level intercept callback. OpId, Id and Obj are set internally and exposed
/// read-only, and Charset is the only member with a public setter.
/// </summary>
public class XmlsignerSupercoreInterceptEventArgs : EventArgs {
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;
    public int OpId { get {
            return _opId;
        }
    }
    public string Id { get {
            return _id;
        }
    }
    public object Obj { get {
            return _obj;
        }
    }
    public string Charset { get {
            return _charset;
        } set {
            _charset = value;
        }
    }
    public XmlsignerSupercoreInterceptEventArgs() {
    }
}
/// <summary>
/// Error details for handlers. The backing fields are internal so only the firing code fills them,
/// and handlers read them through getters.
/// </summary>
public class XmlsignerErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { get {
            return _ErrorCode;
        }
    }
    public string Description { get {
            return _Description;
        }
    }
    public XmlsignerErrorEventArgs() {
    }
}
/// <summary>
/// Arguments for an external signing callback. The handler reads the operation identifier, hash
/// algorithm, parameters and data, and SignedData is the only writable value it can set in reply.
/// </summary>
public class XmlsignerExternalSignEventArgs : EventArgs {
    internal string Charset;
    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    internal string _SignedData;
    public string OperationId { get {
            return _OperationId;
        }
    }
    public string HashAlgorithm { get {
            return _HashAlgorithm;
        }
    }
    public string Pars { get {
            return _Pars;
        }
    }
    public string Data { get {
            return _Data;
        }
    }
    public string SignedData { get {
            return _SignedData;
        } set {
            _SignedData = value;
        }
    }
    public XmlsignerExternalSignEventArgs() {
    }
}
/// <summary>
/// Element formatting callback. The handler can replace StartTagWhitespace and EndTagWhitespace,
/// while Level, Path and HasChildElements are read-only context about the element.
/// </summary>
public class XmlsignerFormatElementEventArgs : EventArgs {
    internal string Charset;
    internal string _StartTagWhitespace;
    internal string _EndTagWhitespace;
    internal int _Level;
    internal string _Path;
    internal bool _HasChildElements;
    public string StartTagWhitespace { get {
            return _StartTagWhitespace;
        } set {
            _StartTagWhitespace = value;
        }
    }
    public string EndTagWhitespace { get {
            return _EndTagWhitespace;
        } set {
            _EndTagWhitespace = value;
        }
    }
    public int Level { get {
            return _Level;
        }
    }
    public string Path { get {
            return _Path;
        }
    }
    public bool HasChildElements { get {
            return _HasChildElements;
        }
    }
    public XmlsignerFormatElementEventArgs() {
    }
}
/// <summary>
/// Text formatting callback. Text is writable so a handler can substitute it, and TextType, Level
/// and Path are read-only context.
/// </summary>
public class XmlsignerFormatTextEventArgs : EventArgs {
    internal string Charset;
    internal string _Text;
    internal int _TextType;
    internal int _Level;
    internal string _Path;
    public string Text { get {
            return _Text;
        } set {
            _Text = value;
        }
    }
    public int TextType { get {
            return _TextType;
        }
    }
    public int Level { get {
            return _Level;
        }
    }
    public string Path { get {
            return _Path;
        }
    }
    public XmlsignerFormatTextEventArgs() {
    }
}
/// <summary>
/// Generic notification made of an event identifier and one string parameter, both read-only to the
/// handler.
/// </summary>
public class XmlsignerNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;
    public string EventID { get {
            return _EventID;
        }
    }
    public string EventParam { get {
            return _EventParam;
        }
    }
    public XmlsignerNotificationEventArgs() {
    }
}
/// <summary>
/// Carries a reference URI and the index of that reference, both read-only to the handler.
/// </summary>
public class XmlsignerResolveReferenceEventArgs : EventArgs {
    internal string Charset;
    internal string _URI;
    internal int _ReferenceIndex;
    public string URI { get {
            return _URI;
        }
    }
    public int ReferenceIndex { get {
            return _ReferenceIndex;
        }
    }
    public XmlsignerResolveReferenceEventArgs() {
    }
}
/// <summary>
/// Completion result for an asynchronous run; fields the firing code leaves unset keep the language
/// defaults of 0 and null.
/// </summary>
public class XmlsignerAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { get {
            return _ErrorCode;
        }
    }
    public string Description { get {
            return _Description;
        }
    }
    public XmlsignerAsyncCompletedEventArgs() {
    }
}


/**
 * <summary>The basic XMLEncryptor class for encrypting XML documents.</summary>
 */
public class Xmlencryptor: IDisposable, IXmlencryptorEvents, ICoreComponent {
	static readonly object licenseManagerLock = new object();
	/**
	 * <summary>Fires after an XML document has been encrypted.</summary>
	 */
	public delegate void OnEncryptCompletedHandler(object sender, XmlencryptorAsyncCompletedEventArgs e);
	/**
	 * <summary>Information about errors during signing.</summary>
	 */
	public delegate void OnErrorHandler(object sender, XmlencryptorErrorEventArgs e);
	/**
	 * <summary>Reports the XML element that is currently being processed.</summary>
	 */
	public delegate void OnFormatElementHandler(object sender, XmlencryptorFormatElementEventArgs e);
	/**
	 * <summary>Reports XML text that is currently being processed.</summary>
	 */
	public delegate void OnFormatTextHandler(object sender, XmlencryptorFormatTextEventArgs e);
	/**
	 * <summary>This event notifies the application about an underlying control flow event.</summary>
	 */
	public delegate void OnNotificationHandler(object sender, XmlencryptorNotificationEventArgs e);
	/**
	 * <summary>Allows to work with underlying SBB component.</summary>
	 */
	public delegate void OnSupercoreInterceptHandler(object sender, XmlencryptorSupercoreInterceptEventArgs e);
	/// <summary>
	/// The core object that holds the encryption settings and performs the work; properties read
	/// and write its state directly, so this class keeps no copies of those settings.
	/// </summary>
	private XmlencryptorCore obj;
	/// <summary>
	/// Lock object handed to the core at construction. SyncRoot later reads and replaces the core's
	/// lock, not this field.
	/// </summary>
	private object syncObj;
	private static object httpCtx = null;
	private static object GetHttpContextBase() {
		return null;
	}
	/// <summary>
	/// Returns httpCtx when it is set, otherwise GetHttpContextBase's result, and null if either
	/// throws; with both as written here the result is null.
	/// </summary>
	private static object GetHttpContext() {
		try {
			return (object)httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}
	/// <summary>
	/// Runtime license key. It is null until supplied to the constructor, set through
	/// RuntimeLicense, or fetched by that property's getter.
	/// </summary>
	private string rtk;
	/// <summary>
	/// True once a license check has passed or the environment reported a license; Config, Encrypt
	/// and EncryptAsync call LicenseValidator.Check only while it is false.
	/// </summary>
	private bool rtk_pass;
	/// <summary>
	/// License object that MyDispose disposes and clears when it is set.
	/// </summary>
	private System.ComponentModel.License lob;
#region Constructors
	/**
	 * <summary>Creates a new instance of the Xmlencryptor class.</summary>
	 */
	public Xmlencryptor()
		: this(null, null) {
	}
	/**
	 * <summary>Creates a new instance of the Xmlencryptor class.</summary>
	 */
	public Xmlencryptor(string rtk)
		: this(null, rtk) {
	}
	/**
	 * <summary>Creates a new instance of the Xmlencryptor class.</summary>
	 */
	public Xmlencryptor(System.ComponentModel.IContainer container)
		: this(container, null) {
	}
	/// <summary>
	/// Name of the asynchronous call in progress, or empty when none. EncryptAsync uses it to allow
	/// one run at a time and clears it when the background work ends.
	/// </summary>
	private string asyncMethodName = "";
	/**
	 * <summary>Creates a new instance of the Xmlencryptor class.</summary>
	 */
	public Xmlencryptor(System.ComponentModel.IContainer container, string rtk) {
		// Adds this instance to the designer container when one is given; without a container the
		// caller owns disposal.
		if (container != null) container.Add(this as System.ComponentModel.IComponent);
		// Runs before the core is created and before any license lookup below.
		LicenseState.Initialize();
		try {
			this.syncObj = new object();
			// The core receives this instance and the shared lock object; every later property
			// access goes through it.
			this.obj = new XmlencryptorCore(this, syncObj);
			// Initial settings. The string values match the DefaultValue attributes on Encoding,
			// EncryptionMethod, InputFile, KeyWrapMethod, OutputFile and XMLNode, so the designer
			// treats them as unchanged.
			this.obj.SetEncoding("");
			this.obj.SetEncryptedDataType(0);
			this.obj.SetEncryptionMethod("AES256");
			this.obj.SetEncryptKey(false);
			this.obj.SetInputFile("");
			this.obj.SetKeyEncryptionType(0);
			this.obj.SetKeyTransportMethod(0);
			this.obj.SetKeyWrapMethod("Camellia256");
			this.obj.SetOutputFile("");
			this.obj.SetUseGCM(false);
			this.obj.SetXMLNode("");
		}
		catch (CoreException e) {
		}
		// An environment-level license marks the check as passed immediately and ignores any rtk
		// argument.
		if (LicenseEnvironment.IsLicensed()) {
			this.rtk_pass = true;
			return;
		}
		// An explicit key is validated now and then registered through LicenseState. With neither
		// a license nor a key, rtk_pass stays false and the check waits for the first Config,
		// Encrypt or EncryptAsync call.
		if (rtk != null) {
			this.rtk = rtk;
			LicenseValidator.Check(785, typeof(Xmlencryptor), rtk);
			this.rtk_pass = true;
			LicenseState.SetRuntimeLicense(rtk);
			return;
		}
	}
#endregion
	/// <summary>
	/// Releases the license object if held, then the core; reached only through Dispose(true).
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (this.obj != null)
			this.obj.Dispose();
	}
	/**
	 * <summary>Runtime license key (derived automatically from the development license).</summary>
	 */
	[BrowsableAttribute(false)]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValue("")]
	[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		// A cached non-empty key is returned as is. Otherwise LicenseValidator is asked to derive
		// one, any exception from that is ignored, and a non-empty result is registered with
		// LicenseState. The getter returns "" rather than null when no key was found.
		get {
			if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
			try {
				int retLen = 0;
				this.rtk = LicenseValidator.GetRuntimeKey(785, typeof(Xmlencryptor), ref retLen);
			} catch (Exception) {}
			if (!string.IsNullOrEmpty(rtk)) LicenseState.SetRuntimeLicense(rtk);
			if (this.rtk != null) return this.rtk;
			return "";
		}
		set {
			// The value "-" clears both the stored key and the registered runtime license.
			if (value == "-") {
				this.rtk = null;
				LicenseState.SetRuntimeLicense("");
				return;
			}
			// Null and "" are ignored, so the current key stays; any other value replaces it and
			// is registered.
			if (value != null && value.Length > 0) {
				this.rtk = value;
				LicenseState.SetRuntimeLicense(rtk);
			}
		}
	}
#region IDisposable Implementation
	/// <summary>
	/// Resources are released only when disposing is true; the false branch does nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
			MyDispose();
	}
	public void Dispose()
	{
		Dispose(true);
		// SuppressFinalize tells the runtime not to run a finalizer on an object already cleaned
		// up.
		GC.SuppressFinalize(this);
	}
#endregion
#region Events
	/**
	 * <summary>Allows to work with underlying SBB component.</summary>
	 */
	[DescriptionAttribute("Allows to work with underlying SBB component.")]
	public event OnSupercoreInterceptHandler OnSupercoreIntercept;
	/**
	 * <summary>Information about errors during signing.</summary>
	 */
	[DescriptionAttribute("Information about errors during signing.")]
	public event OnErrorHandler OnError;
	/**
	 * <summary>Reports the XML element that is currently being processed.</summary>
	 */
	[DescriptionAttribute("Reports the XML element that is currently being processed.")]
	public event OnFormatElementHandler OnFormatElement;
	/**
	 * <summary>Reports XML text that is currently being processed.</summary>
	 */
	[DescriptionAttribute("Reports XML text that is currently being processed.")]
	public event OnFormatTextHandler OnFormatText;
	/**
	 * <summary>This event notifies the application about an underlying control flow event.</summary>
	 */
	[DescriptionAttribute("This event notifies the application about an underlying control flow event.")]
	public event OnNotificationHandler OnNotification;
	/**
	 * <summary>Fires after an XML document has been encrypted.</summary>
	 */
	public event OnEncryptCompletedHandler EncryptCompleted;
	/**
	 * <summary>Gets or sets an object that can be used to synchronize access to this component..</summary>
	 */
	[BrowsableAttribute(false)]
	[DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		// Reads go to the core, not to syncObj. After a set, this getter returns the new object
		// while the syncObj field still refers to the constructor's lock.
		get {
			return this.obj.GetSyncRoot();
		}
		set {
			((CoreBase)this.obj).SetSyncRoot(value);
		}
	}
	/**
	 * <summary>Fires on every call to the low-level interface methods.</summary>
	 */
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
		// Each Fire method returns at once when no handler is attached, so no event args are built
		// and no charset is read.
		if (OnSupercoreIntercept == null) return;
		XmlencryptorSupercoreInterceptEventArgs e = new XmlencryptorSupercoreInterceptEventArgs();
		e.Charset = obj.GetCharset();
		e._opId = opId;
		e._id = id;
		e._obj = sbbObj;
		// A handler exception does not escape into the caller. It becomes a CoreException with
		// code -1, is shown to any OnError handlers, and is then passed to the core's ReportError.
		try {
			OnSupercoreIntercept(this, e);
		} catch(Exception ex) {
			CoreException f = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
			if (OnError != null) {
				XmlencryptorErrorEventArgs _e = new XmlencryptorErrorEventArgs();
				_e._ErrorCode = f.GetErrorCode();
				_e._Description = f.GetDescription();
				OnError(this, _e);
			}
			((CoreBase)this.obj).ReportError(f);
		}
	}
	/**
	 * <summary>Fires when a runtime exception occurs.</summary>
	 */
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		// A failing Error handler is not forwarded to OnError again, which would re-enter the same
		// handler; it goes only to ReportError.
		if (this.OnError == null) return;
		XmlencryptorErrorEventArgs e = new XmlencryptorErrorEventArgs();
		e.Charset = this.obj.GetCharset();
		e._ErrorCode = errorCode;
		e._Description = description;
		try {
			this.OnError(this, e);
		}
		catch(Exception ex) {
			CoreException f = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
			((CoreBase)this.obj).ReportError(f);
		}
	}
	/**
	 * <summary>Reports the XML element that is currently being processed.</summary>
	 */
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
		// The whitespace arguments are one-element arrays used as in/out slots. Element 0 is
		// copied into the event args, and the possibly changed value is copied back after the
		// handler.
		if (OnFormatElement == null) return;
		XmlencryptorFormatElementEventArgs e = new XmlencryptorFormatElementEventArgs();
		e.Charset = obj.GetCharset();
		e._StartTagWhitespace = startTagWhitespace[0];
		e._EndTagWhitespace = endTagWhitespace[0];
		e._Level = level;
		e._Path = path;
		e._HasChildElements = hasChildElements;
		try {
			OnFormatElement(this, e);
		} catch(Exception ex) {
			CoreException f = new CoreException(ex, -1, "An unhandled error occurred in the FormatElement event handler: " + ex.Message);
			if (OnError != null) {
				XmlencryptorErrorEventArgs _e = new XmlencryptorErrorEventArgs();
				_e._ErrorCode = f.GetErrorCode();
				_e._Description = f.GetDescription();
				OnError(this, _e);
			}
			((CoreBase)this.obj).ReportError(f);
		}
		// The write-back runs even if the handler threw, so a change made before the exception is
		// kept. Example: a handler sets StartTagWhitespace to "\n  " and then throws;
		// startTagWhitespace[0] still ends up as "\n  ".
		startTagWhitespace[0] = e._StartTagWhitespace;
		endTagWhitespace[0] = e._EndTagWhitespace;
	}
	/**
	 * <summary>Reports XML text that is currently being processed.</summary>
	 */
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireFormatText(string[] text, int textType, int level, string path) {
		// Uses the same in/out convention as FireFormatElement: text[0] goes in and the possibly
		// replaced text comes back.
		if (OnFormatText == null) return;
		XmlencryptorFormatTextEventArgs e = new XmlencryptorFormatTextEventArgs();
		e.Charset = obj.GetCharset();
		e._Text = text[0];
		e._TextType = textType;
		e._Level = level;
		e._Path = path;
		try {
			OnFormatText(this, e);
		} catch(Exception ex) {
			CoreException f = new CoreException(ex, -1, "An unhandled error occurred in the FormatText event handler: " + ex.Message);
			if (OnError != null) {
				XmlencryptorErrorEventArgs _e = new XmlencryptorErrorEventArgs();
				_e._ErrorCode = f.GetErrorCode();
				_e._Description = f.GetDescription();
				OnError(this, _e);
			}
			((CoreBase)this.obj).ReportError(f);
		}
		// Runs whether or not the handler threw; if no handler changed Text, the original string
		// is written back unchanged.
		text[0] = e._Text;
	}
	/**
	 * <summary>This event notifies the application about an underlying control flow event.</summary>
	 */
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public void FireNotification(string eventID, string eventParam) {
		// Notification args are read-only, so unlike the formatting events nothing is copied back.
		if (OnNotification == null) return;
		XmlencryptorNotificationEventArgs e = new XmlencryptorNotificationEventArgs();
		e.Charset = obj.GetCharset();
		e._EventID = eventID;
		e._EventParam = eventParam;
		try {
			OnNotification(this, e);
		} catch(Exception ex) {
			CoreException f = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
			if (OnError != null) {
				XmlencryptorErrorEventArgs _e = new XmlencryptorErrorEventArgs();
				_e._ErrorCode = f.GetErrorCode();
				_e._Description = f.GetDescription();
				OnError(this, _e);
			}
			((CoreBase)this.obj).ReportError(f);
		}
	}
#endregion
#region Properties
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>The certificate used to encrypt a session key.</summary>
	 */
	[DescriptionAttribute("The certificate used to encrypt a session key.")]
	[CategoryAttribute("XMLEncryptor")]
	public Certificate KeyEncryptionCertificate {
		// Each read wraps the core's handle in a new Certificate, so two reads give different
		// wrapper objects for the same handle; null passes through in both directions.
		get {
			try {
				CertificateHandle retVal = this.obj.GetKeyEncryptionCertificate();
				if (retVal != null) return new Certificate(retVal);
				return null;
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// Only the unwrapped handle reaches the core, so the Certificate object itself is
				// not kept here.
				this.obj.SetKeyEncryptionCertificate(value != null ? (CertificateHandle)(value.Unwrap()) : null);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	private bool ShouldSerializeKeyEncryptionCertificate() { return KeyEncryptionCertificate != null; }
	/**
	 * <summary>Specifies namespaces for XPath expression.</summary>
	 */
	[DescriptionAttribute("Specifies namespaces for XPath expression.")]
	[CategoryAttribute("XMLEncryptor")]
	[BrowsableAttribute(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public XMLNamespaceList XPathNamespaces {
		get {
			// Uses the same wrapping pattern, but failures here surface as the base
			// SecureBlackboxException, not the Xmlencryptor-specific one.
			try {
				XmlNamespaceListHandle retVal = this.obj.GetXPathNamespaces();
				if (retVal != null) return new XMLNamespaceList(retVal, false, 0);
				return null;
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
		set {
			try {
				this.obj.SetXPathNamespaces(value != null ? (XmlNamespaceListHandle)(value.GetUnderlyingObject()) : null);
			}
			catch (CoreException e) {
				throw new SecureBlackboxException(e);
			}
		}
	}
	/**
	 * <summary>Specifies XML encoding.</summary>
	 */
	[DescriptionAttribute("Specifies XML encoding.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute("")]
	[BrowsableAttribute(true)]
	public string Encoding {
		get {
			try {
				return this.obj.GetEncoding();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetEncoding(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Specifies the type of the data being encrypted.</summary>
	 */
	[DescriptionAttribute("Specifies the type of the data being encrypted.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(XmlencryptorEncryptedDataTypes.cxedtElement)]
	[BrowsableAttribute(true)]
	public XmlencryptorEncryptedDataTypes EncryptedDataType {
		get {
			try {
				// The core stores this setting as an int, and the cast to the enum does no range
				// check, so any stored int is returned as is.
				return (XmlencryptorEncryptedDataTypes)this.obj.GetEncryptedDataType();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// The enum goes to the core as its underlying int; validity of the value is left
				// to the core.
				this.obj.SetEncryptedDataType((int)value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>The symmetric (session) key used to encrypt the data.</summary>
	 */
	[DescriptionAttribute("The symmetric (session) key used to encrypt the data.")]
	[CategoryAttribute("XMLEncryptor")]
	public byte[] EncryptionKey {
		get {
			try {
				// The getter returns the core's array with no copy made on this side.
				return this.obj.GetEncryptionKey();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// The setter clones the array first, so later changes to the caller's array do not
				// alter the key the core holds; null is passed through as null.
				this.obj.SetEncryptionKey(value != null ? (byte[])(value.Clone()) : null);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>The encryption method used to encrypt the document.</summary>
	 */
	[DescriptionAttribute("The encryption method used to encrypt the document.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute("AES256")]
	[BrowsableAttribute(true)]
	public string EncryptionMethod {
		get {
			try {
				return this.obj.GetEncryptionMethod();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetEncryptionMethod(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Specifies if the encryption key is encrypted.</summary>
	 */
	[DescriptionAttribute("Specifies if the encryption key is encrypted.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(false)]
	[BrowsableAttribute(true)]
	public bool EncryptKey {
		get {
			try {
				return this.obj.GetEncryptKey();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetEncryptKey(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	/**
	 * <summary>The data that should be encrypted.</summary>
	 */
	[DescriptionAttribute("The data that should be encrypted.")]
	[CategoryAttribute("XMLEncryptor")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] ExternalData {
		get {
			try {
				return this.obj.GetExternalData();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// Cloned on the way in for the same reason as EncryptionKey.
				this.obj.SetExternalData(value != null ? (byte[])(value.Clone()) : null);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>Use this property to pass the input to component in the byte array form.</summary>
	 */
	[DescriptionAttribute("Use this property to pass the input to component in the byte array form.")]
	[CategoryAttribute("XMLEncryptor")]
	public byte[] InputBytes {
		get {
			try {
				return this.obj.GetInputBytes();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// The input array is copied before it reaches the core, so the caller may reuse
				// its buffer after setting it.
				this.obj.SetInputBytes(value != null ? (byte[])(value.Clone()) : null);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>The XML document to be encrypted.</summary>
	 */
	[DescriptionAttribute("The XML document to be encrypted.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute("")]
	[BrowsableAttribute(true)]
	public string InputFile {
		get {
			try {
				return this.obj.GetInputFile();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetInputFile(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>Stream containing the XML document.</summary>
	 */
	[DescriptionAttribute("Stream containing the XML document.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(null)]
	public Stream InputStream {
		get {
			try {
				// The stream is passed by reference; this class does not open, close or rewind it.
				return this.obj.GetInputStream();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetInputStream(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>The symmetric key used to encrypt a session key.</summary>
	 */
	[DescriptionAttribute("The symmetric key used to encrypt a session key.")]
	[CategoryAttribute("XMLEncryptor")]
	public byte[] KeyEncryptionKey {
		get {
			try {
				return this.obj.GetKeyEncryptionKey();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// Cloned like the other byte-array settings; null clears the value in the core.
				this.obj.SetKeyEncryptionKey(value != null ? (byte[])(value.Clone()) : null);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Specifies how the session key is encrypted.</summary>
	 */
	[DescriptionAttribute("Specifies how the session key is encrypted.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(XmlencryptorKeyEncryptionTypes.cxetKeyTransport)]
	[BrowsableAttribute(true)]
	public XmlencryptorKeyEncryptionTypes KeyEncryptionType {
		get {
			try {
				// Same int-to-enum cast as EncryptedDataType, without a range check.
				return (XmlencryptorKeyEncryptionTypes)this.obj.GetKeyEncryptionType();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetKeyEncryptionType((int)value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Specifies how the session key is encrypted.</summary>
	 */
	[DescriptionAttribute("Specifies how the session key is encrypted.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(XmlencryptorKeyTransportMethods.cxktRSA15)]
	[BrowsableAttribute(true)]
	public XmlencryptorKeyTransportMethods KeyTransportMethod {
		get {
			try {
				return (XmlencryptorKeyTransportMethods)this.obj.GetKeyTransportMethod();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// KeyTransportMethod starts at 0 from the constructor and is stored by the core as
				// an int.
				this.obj.SetKeyTransportMethod((int)value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>The key wrap method used to encrypt the session key.</summary>
	 */
	[DescriptionAttribute("The key wrap method used to encrypt the session key.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute("Camellia256")]
	[BrowsableAttribute(true)]
	public string KeyWrapMethod {
		get {
			try {
				return this.obj.GetKeyWrapMethod();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetKeyWrapMethod(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>Use this property to read the output the component object has produced.</summary>
	 */
	[DescriptionAttribute("Use this property to read the output the component object has produced.")]
	[CategoryAttribute("XMLEncryptor")]
	[ReadOnlyAttribute(true)]
	public byte[] OutputBytes {
		get {
			try {
				// There is no setter; this only reflects the core's output buffer.
				return this.obj.GetOutputBytes();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Defines where to save the encrypted XML document.</summary>
	 */
	[DescriptionAttribute("Defines where to save the encrypted XML document.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute("")]
	[BrowsableAttribute(true)]
	public string OutputFile {
		get {
			try {
				return this.obj.GetOutputFile();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetOutputFile(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	[BrowsableAttribute(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	/**
	 * <summary>A stream where the encrypted XML document can be written to.</summary>
	 */
	[DescriptionAttribute("A stream where the encrypted XML document can be written to.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(null)]
	public Stream OutputStream {
		get {
			try {
				return this.obj.GetOutputStream();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				// The stream is handed to the core as is, and the caller keeps responsibility for
				// closing it.
				this.obj.SetOutputStream(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Specifies if GCM mode is enabled.</summary>
	 */
	[DescriptionAttribute("Specifies if GCM mode is enabled.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute(false)]
	[BrowsableAttribute(true)]
	public bool UseGCM {
		get {
			try {
				return this.obj.GetUseGCM();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetUseGCM(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
	/**
	 * <summary>Defines the XML element to encrypt.</summary>
	 */
	[DescriptionAttribute("Defines the XML element to encrypt.")]
	[CategoryAttribute("XMLEncryptor")]
	[DefaultValueAttribute("")]
	[BrowsableAttribute(true)]
	public string XMLNode {
		get {
			try {
				return this.obj.GetXMLNode();
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
		set {
			try {
				this.obj.SetXMLNode(value);
			}
			catch (CoreException e) {
				throw new SecureBlackboxXmlencryptorException(e);
			}
		}
	}
#endregion
#region Methods
	public string Config(string configurationString) {
		// A license check deferred by the constructor runs here on first use and is then not
		// repeated.
		if (!this.rtk_pass)
		{
			LicenseValidator.Check(785, typeof(Xmlencryptor), this.rtk);
			this.rtk_pass = true;
		}
		// "NodeID" is answered locally by NodeIdentity.Get and never reaches the core; every other
		// string goes to DoConfig.
		if (configurationString == "NodeID") return NodeIdentity.Get();
		try {
			return this.obj.DoConfig(configurationString);
		}
		catch (CoreException e) {
			throw new SecureBlackboxXmlencryptorException(e);
		}
	}
	/**
	 * <summary>Encrypts an XML document.</summary>
	 */
	public void Encrypt() {
		// Runs synchronously on the calling thread, using whatever settings are on the core at
		// that moment.
		if (!this.rtk_pass)
		{
			LicenseValidator.Check(785, typeof(Xmlencryptor), this.rtk);
			this.rtk_pass = true;
		}
		try {
			this.obj.DoEncrypt();
		}
		catch (CoreException e) {
			throw new SecureBlackboxXmlencryptorException(e);
		}
	}
		/// <summary>Encrypts an XML document.</summary>
		public Task EncryptAsync() {
			// The license check runs on the calling thread before the task starts, so a license
			// failure is thrown from EncryptAsync itself, not from the task.
			if (!this.rtk_pass) {
				LicenseValidator.Check(785, typeof(Xmlencryptor), this.rtk);
				this.rtk_pass = true;
			}
			// Allows only one asynchronous run at a time; a second call while the name is set
			// throws at once, before any work is scheduled.
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			this.asyncMethodName = "EncryptAsync";
			// DoEncrypt runs on a background task. A CoreException is caught and reported through
			// EncryptCompleted instead of faulting the task, so awaiting the task does not throw
			// for engine errors, while other exception types still fault it.
			return Task.Factory.StartNew(delegate() {
				CoreException enc_r = null;
				try {
					this.obj.DoEncrypt();
				}
				catch (CoreException e) {
					enc_r = e;
				} 
				finally {
					// Cleared in finally before EncryptCompleted is raised, so a completion
					// handler can start EncryptAsync again, and a non-Core exception also clears
					// it.
					this.asyncMethodName = "";
					if (this.EncryptCompleted != null) {
						XmlencryptorAsyncCompletedEventArgs e = new XmlencryptorAsyncCompletedEventArgs();
						// ErrorCode and Description are filled only on failure and keep their
						// defaults on success.
						if (enc_r != null) {
							e._ErrorCode = enc_r.GetErrorCode();
							e._Description = enc_r.GetDescription();
						}
						// The completion handler runs on the background thread, not the thread
						// that called EncryptAsync.
						this.EncryptCompleted(this, e);
					}
				}
			});
		}
#endregion
} // XMLEncryptor
}
