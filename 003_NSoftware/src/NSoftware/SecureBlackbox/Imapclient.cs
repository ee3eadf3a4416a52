/*
 * Wraps an IMAP client core object as a component with synchronous methods, Task-returning
 * variants, designer-facing properties and .NET events. Each public operation first makes sure a
 * license check has passed for this instance, then forwards to the core and turns a CoreException
 * into a public exception type. The core calls back into the Fire* methods. These copy the
 * arguments into event-args objects, run any subscribers, and send a handler's exception to
 * OnError and back to the core. The Async variants share one in-flight marker and refuse to start
 * while it names an earlier call. They report their outcome through a matching Completed event
 * rather than through a faulted task.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Passes itself to ImapClientCore at construction as the callback target, so the core can
    /// reach the public Fire* members. All state visible to callers lives in the core; this class
    /// adds only the license flags, the async marker and the event plumbing.
    /// </summary>
    public class Imapclient : IDisposable, IImapClientCallbacks, ICoreEventSink {
        /// <summary>
        /// The core that every property, method and Fire* charset lookup goes through. It is
        /// assigned once in the constructor. It stays null if the ImapClientCore constructor itself
        /// throws a CoreException, because that exception is swallowed there.
        /// </summary>
        private ImapClientCore obj;
        /// <summary>
        /// Lock object created per instance and handed to the core together with this instance.
        /// This class does not read it again; SyncRoot asks the core instead.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime license key. It is set by the keyed constructor, by the RuntimeLicense setter,
        /// or lazily by the RuntimeLicense getter, and it is passed to every deferred validation.
        /// </summary>
        string rtk = null;
        /// <summary>
        /// Becomes true once validation has succeeded or the environment reports itself
        /// pre-licensed. Each operation checks it and calls LicenseValidator.Validate only while it
        /// is false. If Validate throws, the flag stays false, so the next call validates again.
        /// </summary>
        bool rtk_pass;
        /// <summary>
        /// License object released and cleared in MyDispose when it is not null.
        /// </summary>
        private License lob;

        static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Static cache consulted first by GetHttpContext; the fallback is used whenever this is
        /// null.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Returns null in every case, so it is the value GetHttpContext falls back to when httpCtx
        /// is null.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Yields httpCtx when set, otherwise the base lookup. Any exception from either step is
        /// swallowed and null is returned, so callers only ever see an object or null.
        /// </summary>
        static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }
        

        /// <summary>
        /// Chains to the main constructor with no container and no key. Unless the environment is
        /// pre-licensed, validation is therefore deferred to the first operation, which runs it
        /// with a null key.
        /// </summary>
        public Imapclient() : this(null, null) { 

        }

        /// <summary>
        /// Supplies a key with no container, so validation runs immediately inside the main
        /// constructor.
        /// </summary>
        public Imapclient(string rtk) : this(null, rtk) { 
        }

        /// <summary>
        /// Designer entry point: the instance joins the container, and validation is deferred as
        /// with the parameterless constructor.
        /// </summary>
        public Imapclient(IContainer container) : this(container, null) { 
        }

        /// <summary>
        /// The empty string means no Async call is running; otherwise it holds the name of the call
        /// in flight. Only the Async methods check and set it, and each task clears it in its
        /// finally block. The synchronous methods ignore it.
        /// </summary>
        private string asyncMethodName = "";

        /// <summary>
        /// All other constructors end here. The order is: register with the container, initialize
        /// the license context, build the core, then decide how licensing is settled. The last step
        /// is either pre-licensed, validated now with the given key, or left for the first
        /// operation.
        /// </summary>
        public Imapclient(IContainer container, string rtk) {
            // This is required for Windows Forms designer support.
            if (container != null) container.Add(this as IComponent);
            
            
            // Runs before the core is created so the license context exists by the time any core
            // code or later validation uses it.
            LicenseContext.Initialize();
            try {
                syncObj = new Object();
                // The core receives this instance as its callback target and the per-instance
                // lock.
                obj = new ImapClientCore(this, syncObj);
                // Starts both credentials as empty strings, in line with the DefaultValue("")
                // attributes on Password and Username.
                obj.SetPassword("");
                obj.SetUsername("");
            } catch (CoreException) {
            }

            // A pre-licensed environment marks the instance as passed and returns at once. Any key
            // given to the constructor is then neither stored nor registered.
            if (LicenseEnvironment.IsPreLicensed()) {
                rtk_pass = true;
                return;
            }

            // With an explicit key, validation happens during construction. rtk_pass is set and
            // the key registered with the license context only after Validate returns normally.
            if (rtk != null) {
                this.rtk = rtk;
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
                LicenseContext.SetRuntimeLicense(rtk);
                return;
            }
        }

        // Cleanup object resources, any managed object is the "client" duty
        private void MyDispose() {
            // If the component acquired a license during design-time or
            // runtime, then release the license here 
            if (lob != null) {
                // Releasing and clearing the field means a repeated MyDispose does not dispose the
                // license object twice.
                lob.Dispose();
                lob = null;
            }

            // The core is disposed after the license object. The null check covers a core
            // constructor that threw during construction.
            if (obj != null) obj.Dispose();
        }

        [Category("IMAPClient")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Browsable(false)]
        public string RuntimeLicense {
            get {
                // A non-empty cached key is returned without contacting the validator. An empty
                // string is treated like null and triggers a fresh lookup.
                if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
                try {
                    int __retcode = 0;
                    // The return code written through the ref argument is not inspected; only the
                    // returned key string matters here.
                    this.rtk = LicenseValidator.GetRuntimeLicense( 304, typeof(Imapclient), ref __retcode);
                } catch (
                    Exception) {
                    /* ignore */
                }
                // A key obtained from the validator is registered with the license context, so
                // later validation in this process can find it.
                if (!String.IsNullOrEmpty(this.rtk)) LicenseContext.SetRuntimeLicense(this.rtk);
                // Never returns null. For example, if rtk is null and GetRuntimeLicense throws,
                // the exception is ignored, rtk stays null, and the getter returns "".
                if (this.rtk != null) return this.rtk;
                return "";
            }
            // Accepts three kinds of input: "-" clears the key, a non-empty string replaces it,
            // and null or "" leave the current key unchanged.
            set {
                // "-" is the reset value. It clears the cached key and registers an empty runtime
                // license, so the next getter call asks the validator again.
                if (value == "-") {
                    this.rtk = null;
                    LicenseContext.SetRuntimeLicense("");
                } else if (value != null && value.Length > 0) {
                    // The new key is cached and registered at once. rtk_pass is not touched, so an
                    // instance that has already passed keeps its state.
                    this.rtk = value;
                    LicenseContext.SetRuntimeLicense(rtk);
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern: only the disposing path releases resources. A call with false
        /// does nothing in this class.
        /// </summary>
        protected virtual void Dispose(Boolean disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        /// <summary>
        /// Runs the disposing path, then tells the garbage collector that finalization is no longer
        /// needed for this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region Events

        /// <summary>
        /// Raised from FireSupercoreIntercept with the core's operation id, an identifier string
        /// and the core-level object. Handlers can work with the underlying object directly.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>
        /// Raised from FireBeforeAuth. Its args carry only the charset, so the handler can adjust
        /// the component before authentication continues in the core.
        /// </summary>
        [Description("Fires before the authentication starts.")]
        public event OnBeforeAuthHandler OnBeforeAuth;

        /// <summary>
        /// Raised from FireCertificateValidate. The Accept value a handler leaves on the args is
        /// written back to the core's one-element array.
        /// </summary>
        [Description("Fires when the server's TLS certificate has to be validated.")]
        public event OnCertificateValidateHandler OnCertificateValidate;

        /// <summary>
        /// Raised once per command string reported by the core through FireCommand.
        /// </summary>
        [Description("Reports a command sent to the server.")]
        public event OnCommandHandler OnCommand;

        [Description("Returns the data that accompanies the command.")]
        public event OnCommandDataHandler OnCommandData;

        [Description("Reports the receipt of a reply to a command.")]
        public event OnCommandReplyHandler OnCommandReply;

        [Description("Returns the data that accompanies a reply to a command.")]
        public event OnCommandReplyDataHandler OnCommandReplyData;

        /// <summary>
        /// Raised directly by FireError. It is also raised by every other Fire* method when that
        /// method's own handler throws.
        /// </summary>
        [Description("Provides information about errors during SMTP operations.")]
        public event OnErrorHandler OnError;

        [Description("Reports the mailbox status returned from the server.")]
        public event OnMailboxStatusHandler OnMailboxStatus;

        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        /// <summary>
        /// Raised from FireProgress. A Cancel value set by the handler is copied back to the core's
        /// array after the handler returns.
        /// </summary>
        [Description("Reports the progress of the data transfer operation.")]
        public event OnProgressHandler OnProgress;

        /// <summary>
        /// The *Completed events fire from inside the task started by the matching Async method,
        /// after the marker is cleared. They fire whether the core call succeeded or threw a
        /// CoreException.
        /// </summary>
        public event OnCloseMailboxCompletedHandler CloseMailboxCompleted;
        public event OnConnectCompletedHandler ConnectCompleted;
        public event OnCopyMessageCompletedHandler CopyMessageCompleted;
        public event OnCreateMailboxCompletedHandler CreateMailboxCompleted;
        public event OnDeleteMailboxCompletedHandler DeleteMailboxCompleted;
        public event OnDisconnectCompletedHandler DisconnectCompleted;
        public event OnExamineMailboxCompletedHandler ExamineMailboxCompleted;
        public event OnGetMailboxStatusCompletedHandler GetMailboxStatusCompleted;
        public event OnListAllMessagesCompletedHandler ListAllMessagesCompleted;
        public event OnListDeletedMessagesCompletedHandler ListDeletedMessagesCompleted;
        public event OnListMailboxesCompletedHandler ListMailboxesCompleted;
        public event OnListNewMessagesCompletedHandler ListNewMessagesCompleted;
        public event OnListRecentMessagesCompletedHandler ListRecentMessagesCompleted;
        public event OnListUnseenMessagesCompletedHandler ListUnseenMessagesCompleted;
        public event OnMarkMessageDeletedCompletedHandler MarkMessageDeletedCompleted;
        public event OnMarkMessageSeenCompletedHandler MarkMessageSeenCompleted;
        public event OnPingCompletedHandler PingCompleted;
        public event OnPostBytesCompletedHandler PostBytesCompleted;
        public event OnPostFileCompletedHandler PostFileCompleted;
        public event OnPostMessageCompletedHandler PostMessageCompleted;
        public event OnPostStreamCompletedHandler PostStreamCompleted;
        public event OnPurgeMessagesCompletedHandler PurgeMessagesCompleted;
        public event OnReceiveBytesCompletedHandler ReceiveBytesCompleted;
        public event OnReceiveFileCompletedHandler ReceiveFileCompleted;
        public event OnReceiveMessageCompletedHandler ReceiveMessageCompleted;
        public event OnReceiveStreamCompletedHandler ReceiveStreamCompleted;
        public event OnRefreshMailboxCompletedHandler RefreshMailboxCompleted;
        public event OnRenameMailboxCompletedHandler RenameMailboxCompleted;
        public event OnSelectMailboxCompletedHandler SelectMailboxCompleted;
        public event OnUpdateMessageCompletedHandler UpdateMessageCompleted;
        #endregion

        /// <summary>
        /// Each synchronous event has its own args type. The *Completed delegates below all share
        /// ImapclientAsyncCompletedEventArgs.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, ImapclientSupercoreInterceptEventArgs e);

        public delegate void OnBeforeAuthHandler(object sender, ImapclientBeforeAuthEventArgs e);

        public delegate void OnCertificateValidateHandler(object sender, ImapclientCertificateValidateEventArgs e);

        public delegate void OnCommandHandler(object sender, ImapclientCommandEventArgs e);

        public delegate void OnCommandDataHandler(object sender, ImapclientCommandDataEventArgs e);

        public delegate void OnCommandReplyHandler(object sender, ImapclientCommandReplyEventArgs e);

        public delegate void OnCommandReplyDataHandler(object sender, ImapclientCommandReplyDataEventArgs e);

        public delegate void OnErrorHandler(object sender, ImapclientErrorEventArgs e);

        public delegate void OnMailboxStatusHandler(object sender, ImapclientMailboxStatusEventArgs e);

        public delegate void OnNotificationHandler(object sender, ImapclientNotificationEventArgs e);

        public delegate void OnProgressHandler(object sender, ImapclientProgressEventArgs e);

        /// <summary>
        /// Shared completion signature: the args hold an error code and description, which are set
        /// only when the core call failed.
        /// </summary>
        public delegate void OnCloseMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnConnectCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnCopyMessageCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnCreateMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnDeleteMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnDisconnectCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnExamineMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnGetMailboxStatusCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnListAllMessagesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnListDeletedMessagesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnListMailboxesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnListNewMessagesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnListRecentMessagesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnListUnseenMessagesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnMarkMessageDeletedCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnMarkMessageSeenCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnPingCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnPostBytesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnPostFileCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnPostMessageCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnPostStreamCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnPurgeMessagesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnReceiveBytesCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnReceiveFileCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnReceiveMessageCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnReceiveStreamCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnRefreshMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnRenameMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnSelectMailboxCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);
        public delegate void OnUpdateMessageCompletedHandler(object sender, ImapclientAsyncCompletedEventArgs e);

        /// <summary>
        /// Hidden from IntelliSense because the core calls it, not application code. It does
        /// nothing when no handler is attached, so no args object is built.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                ImapclientSupercoreInterceptEventArgs e = new ImapclientSupercoreInterceptEventArgs();
                // Every Fire* method copies the core's current charset onto the args, so string
                // conversions in the args use the same encoding as the core.
                e.Charset = obj.GetCharset();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;

                try {
                    // Handlers run synchronously on whatever thread the core used for the
                    // callback.
                    OnSupercoreIntercept(this, e);
                } catch (System.Exception ex) {
                    // A handler exception does not escape into the core. It is wrapped with code
                    // -1 and a message naming the event and quoting the original message.
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    // OnError is raised directly rather than through FireError. The error args
                    // here carry only code and description. ReportError on the core follows
                    // whether or not an OnError subscriber exists.
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// Same guard, charset copy and exception routing as FireSupercoreIntercept, but there are
        /// no other arguments to pass.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireBeforeAuth() {
            if (OnBeforeAuth != null) {
                ImapclientBeforeAuthEventArgs e = new ImapclientBeforeAuthEventArgs();
                e.Charset = obj.GetCharset();
                try {
                    OnBeforeAuth(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the BeforeAuth event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// accept is a one-element array used as an in/out parameter. Element 0 seeds the args, and
        /// the handler's final choice is written back into it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCertificateValidate(string address, bool[] accept) {
            if (OnCertificateValidate != null) {
                ImapclientCertificateValidateEventArgs e = new ImapclientCertificateValidateEventArgs();
                e.Charset = obj.GetCharset();
                e._Address = address;
                // The handler sees the core's current decision as its starting value.
                e._Accept = accept[0];

                try {
                    OnCertificateValidate(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the CertificateValidate event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                // Runs after the try/catch, so the value is copied back even if the handler threw.
                // For example, accept[0] starts false, the handler sets Accept to true and then
                // throws: the core still receives true, along with the reported error.
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Passes the command text through unchanged. The exception routing matches the other Fire*
        /// methods.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCommand(string cmd) {
            if (OnCommand != null) {
                ImapclientCommandEventArgs e = new ImapclientCommandEventArgs();
                e.Charset = obj.GetCharset();
                e._Cmd = cmd;

                try {
                    OnCommand(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Command event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// Pairs a command with its accompanying data string. Both are passed to subscribers as
        /// received from the core.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCommandData(string cmd, string data) {
            if (OnCommandData != null) {
                ImapclientCommandDataEventArgs e = new ImapclientCommandDataEventArgs();
                e.Charset = obj.GetCharset();
                e._Cmd = cmd;
                e._Data = data;

                try {
                    OnCommandData(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the CommandData event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// Reports a command together with the reply received for it. Both strings come straight
        /// from the core.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCommandReply(string cmd, string reply) {
            if (OnCommandReply != null) {
                ImapclientCommandReplyEventArgs e = new ImapclientCommandReplyEventArgs();
                e.Charset = obj.GetCharset();
                e._Cmd = cmd;
                e._Reply = reply;

                try {
                    OnCommandReply(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the CommandReply event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// Carries the data attached to a command's reply, keyed by the command string.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCommandReplyData(string cmd, string data) {
            if (OnCommandReplyData != null) {
                ImapclientCommandReplyDataEventArgs e = new ImapclientCommandReplyDataEventArgs();
                e.Charset = obj.GetCharset();
                e._Cmd = cmd;
                e._Data = data;

                try {
                    OnCommandReplyData(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the CommandReplyData event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// The only Fire* method whose catch block does not raise OnError again. An exception from
        /// an OnError handler goes straight to the core's ReportError, so it cannot loop back into
        /// the same handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                ImapclientErrorEventArgs e = new ImapclientErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;

                try {
                    OnError(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// Copies the five integer counters and the mailbox name onto the args as given. The values
        /// are not checked or adjusted here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireMailboxStatus(string name, int totalMessages, int recentMessages, int unseenMessages, int nextUID, int UIDValidity) {
            if (OnMailboxStatus != null) {
                ImapclientMailboxStatusEventArgs e = new ImapclientMailboxStatusEventArgs();
                e.Charset = obj.GetCharset();
                e._Name = name;
                e._TotalMessages = totalMessages;
                e._RecentMessages = recentMessages;
                e._UnseenMessages = unseenMessages;
                e._NextUID = nextUID;
                e._UIDValidity = UIDValidity;

                try {
                    OnMailboxStatus(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the MailboxStatus event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// Forwards an event id and parameter string from the core. No id is interpreted in this
        /// class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                ImapclientNotificationEventArgs e = new ImapclientNotificationEventArgs();
                e.Charset = obj.GetCharset();
                e._EventID = eventID;
                e._EventParam = eventParam;

                try {
                    OnNotification(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                
            }
        }

        /// <summary>
        /// cancel works like accept in FireCertificateValidate: element 0 seeds e._Cancel and
        /// receives the handler's final value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireProgress(long total, long current, bool[] cancel) {
            if (OnProgress != null) {
                ImapclientProgressEventArgs e = new ImapclientProgressEventArgs();
                e.Charset = obj.GetCharset();
                e._Total = total;
                e._Current = current;
                // Starting from the core's current cancel state means a handler that leaves Cancel
                // alone passes that state back unchanged.
                e._Cancel = cancel[0];

                try {
                    OnProgress(this, e);
                } catch (System.Exception ex) {
                    CoreException ee = new CoreException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
                    if (OnError != null) {
                        ImapclientErrorEventArgs ee2 = new ImapclientErrorEventArgs();
                        ee2._ErrorCode = ee.GetErrorCode();
                        ee2._Description = ee.GetDescription();
                        OnError(this, ee2);
                    }
                    ((CoreComponent)obj).ReportError((System.Exception)ee);
                }
                // For example, with total 1000 and current 400, a handler that sets Cancel to true
                // makes cancel[0] true when control returns to the core. The same happens if the
                // handler throws after setting it.
                cancel[0] = e._Cancel;
            }
        }

        #region Properties
        /// <summary>
        /// The getter wraps whatever list the core holds, and a null core list gives null. The
        /// setter hands the core the wrapped list's underlying object, or null to pass null
        /// through.
        /// </summary>
        [Browsable(false)]
        [Description("The certificates that must be rejected as trust anchors.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList BlockedCertificates {
            get {
                try {
                    CoreCertificateList ret = obj.GetBlockedCertificates();
                    // The list wrapper is built with false as its second argument. The lists
                    // exposed only for reading (Mailboxes, Messages, ServerChain) pass true there
                    // instead.
                    return ret == null ? null : new CertificateList(ret, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    // CoreException from either accessor becomes SecureBlackboxException, not the
                    // IMAP-specific exception type that most other members use.
                    obj.SetBlockedCertificates(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Same get/set wrapping as BlockedCertificates, applied to the client certificate chain
        /// held by the core.
        /// </summary>
        [Browsable(false)]
        [Description("The TLS client certificate chain.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList ClientChain {
            get {
                try {
                    CoreCertificateList ret = obj.GetClientChain();
                    return ret == null ? null : new CertificateList(ret, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    obj.SetClientChain(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Read-only: a fresh ConnectionInfo wrapper is built around the core object on each get.
        /// Failures surface as SecureBlackboxImapclientException.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Returns the details of the underlying network connection.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionInfo ConnectionInfo {
            get {
                try {
                    CoreConnectionInfo ret = obj.GetConnectionInfo();
                    return ret == null ? null : new ConnectionInfo(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        /// <summary>
        /// Returning false keeps this property out of designer-generated code, which matches its
        /// Hidden serialization attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeConnectionInfo() {
            return false;
        }

        /// <summary>
        /// Builds a new IMAPMailboxStatus wrapper on each read. It returns null when the core has
        /// no current mailbox object.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Returns the selected (active) mailbox status.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMAPMailboxStatus CurrentMailbox {
            get {
                try {
                    CoreIMAPMailboxStatus ret = obj.GetCurrentMailbox();
                    return ret == null ? null : new IMAPMailboxStatus(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        /// <summary>
        /// Excluded from designer serialization for the same reason as ConnectionInfo: it is
        /// runtime state, not configuration.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeCurrentMailbox() {
            return false;
        }

        /// <summary>
        /// The getter reads through ImapClientCore, while the setter casts the core to
        /// TlsClientCore. Assigning therefore requires the core to be a TlsClientCore. An
        /// InvalidCastException would pass through, because only CoreException is caught here.
        /// </summary>
        [Browsable(false)]
        [Description("Additional certificates for chain validation.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList KnownCertificates {
            get {
                try {
                    CoreCertificateList ret = obj.GetKnownCertificates();
                    return ret == null ? null : new CertificateList(ret, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    ((TlsClientCore)obj).SetKnownCertificates(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Same pattern as KnownCertificates for certificate revocation lists: the setter casts to
        /// TlsClientCore, and null clears the core's list.
        /// </summary>
        [Browsable(false)]
        [Description("Additional CRLs for chain validation.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CRLList KnownCRLs {
            get {
                try {
                    CoreCRLList ret = obj.GetKnownCRLs();
                    return ret == null ? null : new CRLList(ret, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    ((TlsClientCore)obj).SetKnownCRLs(value == null ? null : (CoreCRLList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Same pattern for OCSP responses: the wrapper is built with false, and the setter unwraps
        /// through the TlsClientCore cast.
        /// </summary>
        [Browsable(false)]
        [Description("Additional OCSP responses for chain validation.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public OCSPResponseList KnownOCSPs {
            get {
                try {
                    CoreOCSPResponseList ret = obj.GetKnownOCSPs();
                    return ret == null ? null : new OCSPResponseList(ret, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    ((TlsClientCore)obj).SetKnownOCSPs(value == null ? null : (CoreOCSPResponseList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Get-only. The core's mailbox list is wrapped with true as the second constructor
        /// argument, unlike the settable certificate lists.
        /// </summary>
        [Browsable(false)]
        [Description("Populates a list of mailboxes available on the server.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IMAPMailboxInfoList Mailboxes {
            get {
                try {
                    CoreIMAPMailboxInfoList ret = obj.GetMailboxes();
                    return ret == null ? null : new IMAPMailboxInfoList(ret, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Each read wraps the core's message in a new MailMessage. Assigning unwraps the given
        /// message, or passes null to the core.
        /// </summary>
        [Browsable(false)]
        [Description("Contains a pinned e-mail message.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MailMessage Message {
            get {
                try {
                    CoreMailMessage ret = obj.GetMessage();
                    return ret == null ? null : new MailMessage(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }

            set {
                try {
                    obj.SetMessage(value == null ? null : value.Unwrap());
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        /// <summary>
        /// Serialized only when a message is present. The check calls the getter, so it reaches the
        /// core and may throw SecureBlackboxImapclientException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMessage() {
            return Message != null;
        }

        /// <summary>
        /// Get-only, wrapped with true like Mailboxes. Its content depends on whichever list
        /// operation last ran in the core.
        /// </summary>
        [Browsable(false)]
        [Description("Populates a list of messages returned by the last list call.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IMAPMessageInfoList Messages {
            get {
                try {
                    CoreIMAPMessageInfoList ret = obj.GetMessages();
                    return ret == null ? null : new IMAPMessageInfoList(ret, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Marked browsable but read-only: the settings object can be inspected, yet the property
        /// itself has no setter.
        /// </summary>
        [Browsable(true), ReadOnly(true)]
        [Description("The proxy server settings.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ProxySettings Proxy {
            get {
                try {
                    CoreProxySettings ret = obj.GetProxy();
                    return ret == null ? null : new ProxySettings(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        /// <summary>
        /// Kept out of designer serialization although its attribute says Content. This method's
        /// false result is what the designer goes by.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy() {
            return false;
        }

        /// <summary>
        /// The server's chain is exposed for reading only, wrapped with true. Its CoreException
        /// maps to SecureBlackboxException.
        /// </summary>
        [Browsable(false)]
        [Description("The TLS server's certificate chain.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList ServerChain {
            get {
                try {
                    CoreCertificateList ret = obj.GetServerChain();
                    return ret == null ? null : new CertificateList(ret, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Server details from the core, wrapped on each read. The result is null when the core
        /// holds no info object.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Description("Encapsulates information about the server.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMAPServerInfo ServerInfo {
            get {
                try {
                    CoreIMAPServerInfo ret = obj.GetServerInfo();
                    return ret == null ? null : new IMAPServerInfo(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeServerInfo() {
            return false;
        }

        /// <summary>
        /// Exposes the core's socket settings through a new wrapper on each read. There is no
        /// setter, so the property cannot be replaced.
        /// </summary>
        [Browsable(true), ReadOnly(true)]
        [Description("Manages network connection settings.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SocketSettings SocketSettings {
            get {
                try {
                    CoreSocketSettings ret = obj.GetSocketSettings();
                    return ret == null ? null : new SocketSettings(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings() {
            return false;
        }

        /// <summary>
        /// Exposes the core's TLS settings object the same way SocketSettings exposes socket
        /// settings.
        /// </summary>
        [Browsable(true), ReadOnly(true)]
        [Description("Manages TLS layer settings.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TLSSettings TLSSettings {
            get {
                try {
                    CoreTLSSettings ret = obj.GetTLSSettings();
                    return ret == null ? null : new TLSSettings(ret);
                } catch (CoreException ex) {
                    throw new SecureBlackboxImapclientException(ex);
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings() {
            return false;
        }

        /// <summary>
        /// Same get/set shape as KnownCertificates, including the TlsClientCore cast in the setter.
        /// </summary>
        [Browsable(false)]
        [Description("A list of trusted certificates for chain validation.")]
        [Category("IMAPClient")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList TrustedCertificates {
            get {
                try {
                    CoreCertificateList ret = obj.GetTrustedCertificates();
                    return ret == null ? null : new CertificateList(ret, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }

            set {
                try {
                    ((TlsClientCore)obj).SetTrustedCertificates(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        /// <summary>
        /// Passes straight through to the core. The constructor initialized it to "", and failures
        /// map to SecureBlackboxImapclientException.
        /// </summary>
        [Category("IMAPClient")]
        [Description("The authentication password.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string Password {
            get {
                try {
                    return obj.GetPassword();
                } catch (CoreException ee) {
                    throw new SecureBlackboxImapclientException(ee);
                }
            }

            set {
                try {
                    obj.SetPassword(value);
                } catch (CoreException ee) {
                    throw new SecureBlackboxImapclientException(ee);
                }
            }
        }
        /// <summary>
        /// Mirrors Password: a plain pass-through to the core's username, with the same exception
        /// mapping.
        /// </summary>
        [Category("IMAPClient")]
        [Description("The authentication username.")]
        [DefaultValue("")]
        [Browsable(true)]
        public string Username {
            get {
                try {
                    return obj.GetUsername();
                } catch (CoreException ee) {
                    throw new SecureBlackboxImapclientException(ee);
                }
            }

            set {
                try {
                    obj.SetUsername(value);
                } catch (CoreException ee) {
                    throw new SecureBlackboxImapclientException(ee);
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads the lock from the core, not from the syncObj field. Assigning replaces it inside
        /// the core through the CoreComponent view.
        /// </summary>
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object SyncRoot
        {
            get { return obj.GetSyncRoot(); }
            set { ((CoreComponent)obj).SetSyncRoot(value); }
        }

        #region Methods
        /// <summary>
        /// Pattern shared by every synchronous operation below: validate the license once if not
        /// yet passed, call the core method with the arguments unchanged, and rethrow CoreException
        /// as SecureBlackboxImapclientException.
        /// </summary>
        public void CloseMailbox() {
            // Deferred validation uses whatever key rtk holds at this moment, including one set
            // later through RuntimeLicense. On success, later calls skip this block.
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            // Only CoreException is translated. Any other exception type from the core reaches the
            // caller unchanged.
            try {
                obj.CloseMailbox();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Pattern shared by every Async method below. It validates the license synchronously on
        /// the calling thread, so a license failure throws before any task exists. It then claims
        /// the in-flight marker and runs the core call inside a task. It reports the result through
        /// the Completed event instead of faulting the task.
        /// </summary>
        public Task CloseMailboxAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            // A second Async call, of any kind, made while the marker is non-empty throws
            // InvalidOperationException naming the earlier call. No task is started for the
            // rejected call.
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            // The marker is set on the calling thread before the task starts, so the check above
            // sees it as soon as this method returns.
            asyncMethodName = "CloseMailboxAsync";
            // Task.Factory.StartNew queues the lambda on the current task scheduler. The returned
            // Task is what the caller awaits.
            return Task.Factory.StartNew(() => {
                // A CoreException is caught and kept here rather than rethrown, so a failed core
                // call still completes the Task successfully. The failure is visible only through
                // the Completed event args.
                CoreException ee = null;
                try {
                    obj.CloseMailbox();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    // Cleared in finally before the event is raised, so a Completed handler may
                    // start the next Async call without hitting the marker check.
                    asyncMethodName = "";
                    // The Completed event is raised only when subscribed. Without a subscriber, a
                    // CoreException from the core leaves no trace.
                    if (CloseMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        // On success, ErrorCode and Description keep the args' default values.
                        // They are filled only when the core threw.
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        CloseMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Validates like the other operations, then handles one key locally before forwarding
        /// everything else to the core's Config.
        /// </summary>
        public string Config(string configurationString) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            // Only the exact, case-sensitive string "NodeID" is answered by NodeIdentity and never
            // reaches the core. "nodeid", for example, goes to the core.
            if (configurationString == "NodeID") return NodeIdentity.GetNodeID();
            try {
                return (obj.Config(configurationString));
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }

        /// <summary>
        /// Hands address and port to the core without checking either. Errors from the core, such
        /// as a refused connection, arrive as SecureBlackboxImapclientException.
        /// </summary>
        public void Connect(string address, int port) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.Connect(address, port);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// The lambda captures address and port, so the task uses the values passed to this call.
        /// </summary>
        public Task ConnectAsync(string address, int port) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ConnectAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.Connect(address, port);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ConnectCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ConnectCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards the UID and target mailbox name to the core. The wrapper does not check that
        /// either is valid.
        /// </summary>
        public void CopyMessage(int UID, string mailboxName) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.CopyMessage(UID, mailboxName);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous copy. The UID and mailbox name are captured by the task, and the result is
        /// reported through CopyMessageCompleted.
        /// </summary>
        public Task CopyMessageAsync(int UID, string mailboxName) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "CopyMessageAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.CopyMessage(UID, mailboxName);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (CopyMessageCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        CopyMessageCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Passes the name unchanged to the core. An empty or null name is left for the core to
        /// accept or reject.
        /// </summary>
        public void CreateMailbox(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.CreateMailbox(name);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous form of CreateMailbox. It finishes through CreateMailboxCompleted,
        /// including when the core raised an error.
        /// </summary>
        public Task CreateMailboxAsync(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "CreateMailboxAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.CreateMailbox(name);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (CreateMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        CreateMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards the mailbox name to the core's DeleteMailbox and maps any CoreException.
        /// </summary>
        public void DeleteMailbox(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.DeleteMailbox(name);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Runs the delete in a task. A CoreException does not fault the returned Task; it appears
        /// only in DeleteMailboxCompleted's args.
        /// </summary>
        public Task DeleteMailboxAsync(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "DeleteMailboxAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.DeleteMailbox(name);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (DeleteMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        DeleteMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Takes no arguments. It still runs the deferred license check, so a first-ever call to
        /// Disconnect can throw from validation.
        /// </summary>
        public void Disconnect() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.Disconnect();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Shares the same in-flight marker as ConnectAsync. A DisconnectAsync started while
        /// ConnectAsync is still running is rejected with InvalidOperationException.
        /// </summary>
        public Task DisconnectAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "DisconnectAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.Disconnect();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (DisconnectCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        DisconnectCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards the mailbox name to the core's ExamineMailbox. The wrapper keeps no record of
        /// which mailbox was opened.
        /// </summary>
        public void ExamineMailbox(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ExamineMailbox(name);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task-based ExamineMailbox. The outcome is reported through ExamineMailboxCompleted, with
        /// error details filled only on failure.
        /// </summary>
        public Task ExamineMailboxAsync(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ExamineMailboxAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ExamineMailbox(name);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ExamineMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ExamineMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Returns nothing itself. Whatever status the core produces is not returned by this
        /// wrapper; the core may report it through FireMailboxStatus.
        /// </summary>
        public void GetMailboxStatus(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.GetMailboxStatus(name);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous status request. Any MailboxStatus event the core raises during it runs on
        /// the task's thread, before GetMailboxStatusCompleted.
        /// </summary>
        public Task GetMailboxStatusAsync(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "GetMailboxStatusAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.GetMailboxStatus(name);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (GetMailboxStatusCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        GetMailboxStatusCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// No arguments: calls the core's ListAllMessages. The wrapper itself returns and stores
        /// nothing.
        /// </summary>
        public void ListAllMessages() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListAllMessages();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of ListAllMessages. It completes through ListAllMessagesCompleted.
        /// </summary>
        public Task ListAllMessagesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ListAllMessagesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ListAllMessages();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ListAllMessagesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ListAllMessagesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Delegates to the core's ListDeletedMessages with the same validation and exception
        /// mapping as the other list calls.
        /// </summary>
        public void ListDeletedMessages() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListDeletedMessages();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous ListDeletedMessages. It follows the shared marker and completion pattern.
        /// </summary>
        public Task ListDeletedMessagesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ListDeletedMessagesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ListDeletedMessages();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ListDeletedMessagesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ListDeletedMessagesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Calls the core's ListMailboxes. The result is read separately through the Mailboxes
        /// property, which wraps the core's current list.
        /// </summary>
        public void ListMailboxes() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListMailboxes();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of ListMailboxes. Read Mailboxes after ListMailboxesCompleted has fired,
        /// because the list is built inside the task.
        /// </summary>
        public Task ListMailboxesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ListMailboxesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ListMailboxes();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ListMailboxesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ListMailboxesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Calls the core's ListNewMessages. It shares Messages with the other list calls, so only
        /// the latest call's list is visible there.
        /// </summary>
        public void ListNewMessages() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListNewMessages();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous ListNewMessages. It completes through ListNewMessagesCompleted.
        /// </summary>
        public Task ListNewMessagesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ListNewMessagesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ListNewMessages();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ListNewMessagesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ListNewMessagesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Delegates to the core's ListRecentMessages. Validation and exception mapping match the
        /// other list operations.
        /// </summary>
        public void ListRecentMessages() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListRecentMessages();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of ListRecentMessages, gated by the shared in-flight marker.
        /// </summary>
        public Task ListRecentMessagesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ListRecentMessagesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ListRecentMessages();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ListRecentMessagesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ListRecentMessagesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Delegates to the core's ListUnseenMessages. The wrapper passes no filter of its own.
        /// </summary>
        public void ListUnseenMessages() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ListUnseenMessages();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous ListUnseenMessages. It reports through ListUnseenMessagesCompleted.
        /// </summary>
        public Task ListUnseenMessagesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ListUnseenMessagesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ListUnseenMessages();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ListUnseenMessagesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ListUnseenMessagesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Passes a single UID to the core. Only the core decides what happens for an unknown UID.
        /// </summary>
        public void MarkMessageDeleted(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.MarkMessageDeleted(UID);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of MarkMessageDeleted. The UID is captured by the task.
        /// </summary>
        public Task MarkMessageDeletedAsync(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "MarkMessageDeletedAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.MarkMessageDeleted(UID);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (MarkMessageDeletedCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        MarkMessageDeletedCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Passes a single UID to the core's MarkMessageSeen and maps any CoreException.
        /// </summary>
        public void MarkMessageSeen(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.MarkMessageSeen(UID);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous MarkMessageSeen. It completes through MarkMessageSeenCompleted.
        /// </summary>
        public Task MarkMessageSeenAsync(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "MarkMessageSeenAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.MarkMessageSeen(UID);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (MarkMessageSeenCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        MarkMessageSeenCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// No arguments. Like every operation, it is subject to deferred license validation before
        /// the core is reached.
        /// </summary>
        public void Ping() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.Ping();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of Ping. Because the marker is shared, a PingAsync cannot overlap any other
        /// Async call on the same instance.
        /// </summary>
        public Task PingAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "PingAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.Ping();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (PingCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        PingCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards the byte array, flags integer and internal-date string unchanged. No flag
        /// values are interpreted and no date is parsed here.
        /// </summary>
        public void PostBytes(byte[] bytes, int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.PostBytes(bytes, flags, internalDate);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// The task captures the bytes array by reference. Changes the caller makes to the array
        /// before the core reads it are seen by the core.
        /// </summary>
        public Task PostBytesAsync(byte[] bytes, int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "PostBytesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.PostBytes(bytes, flags, internalDate);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (PostBytesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        PostBytesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Passes the file name to the core, which opens the file; this wrapper does no file I/O
        /// itself.
        /// </summary>
        public void PostFile(string filename, int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.PostFile(filename, flags, internalDate);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous PostFile. File or core errors raised as CoreException surface only in
        /// PostFileCompleted.
        /// </summary>
        public Task PostFileAsync(string filename, int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "PostFileAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.PostFile(filename, flags, internalDate);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (PostFileCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        PostFileCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Takes no content argument. What the core posts comes from its own state, which the
        /// Message property sets.
        /// </summary>
        public void PostMessage(int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.PostMessage(flags, internalDate);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of PostMessage. Set Message before calling, since the core reads it inside
        /// the task.
        /// </summary>
        public Task PostMessageAsync(int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "PostMessageAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.PostMessage(flags, internalDate);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (PostMessageCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        PostMessageCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Hands the caller's stream to the core. This wrapper neither disposes nor repositions it.
        /// </summary>
        public void PostStream(System.IO.Stream stream, int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.PostStream(stream, flags, internalDate);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// The stream is used on the task's thread, so the caller must not touch it until
        /// PostStreamCompleted fires or the Task finishes.
        /// </summary>
        public Task PostStreamAsync(System.IO.Stream stream, int flags, string internalDate) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "PostStreamAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.PostStream(stream, flags, internalDate);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (PostStreamCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        PostStreamCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// No arguments. It calls the core's PurgeMessages and maps any CoreException.
        /// </summary>
        public void PurgeMessages() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.PurgeMessages();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous PurgeMessages. It completes through PurgeMessagesCompleted.
        /// </summary>
        public Task PurgeMessagesAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "PurgeMessagesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.PurgeMessages();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (PurgeMessagesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        PurgeMessagesCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// The only synchronous operation here that returns data: the byte array comes straight
        /// from the core's ReceiveBytes.
        /// </summary>
        public byte[] ReceiveBytes(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                return obj.ReceiveBytes(UID);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Unlike the other Async methods, it returns Task&lt;byte[]&gt; carrying the core's
        /// result.
        /// </summary>
        public Task<byte[]> ReceiveBytesAsync(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ReceiveBytesAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                // Starts as null and stays null if the core throws, so a failed call completes the
                // Task with a null result rather than faulting it.
                byte[] ret = null;
                try {
                    ret = obj.ReceiveBytes(UID);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ReceiveBytesCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ReceiveBytesCompleted(this,  eee);
                    }
                }
                // Returned after the finally block has cleared the marker and raised
                // ReceiveBytesCompleted, so handlers run before awaiting callers see the bytes.
                return ret;
            });
        }

        /// <summary>
        /// Passes the UID and destination file name to the core, which writes the file; this
        /// wrapper does no file handling.
        /// </summary>
        public void ReceiveFile(int UID, string filename) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ReceiveFile(UID, filename);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous ReceiveFile. The file name is captured by the task, and the result is
        /// reported through ReceiveFileCompleted.
        /// </summary>
        public Task ReceiveFileAsync(int UID, string filename) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ReceiveFileAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ReceiveFile(UID, filename);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ReceiveFileCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ReceiveFileCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Calls the core's ReceiveMessage with the UID and returns nothing; the Message property
        /// reads the core's message.
        /// </summary>
        public void ReceiveMessage(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ReceiveMessage(UID);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of ReceiveMessage. Read Message after ReceiveMessageCompleted, once the
        /// core has finished inside the task.
        /// </summary>
        public Task ReceiveMessageAsync(int UID) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ReceiveMessageAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ReceiveMessage(UID);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ReceiveMessageCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ReceiveMessageCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// The core writes into the caller's stream. The stream is not closed or rewound here.
        /// </summary>
        public void ReceiveStream(int UID, System.IO.Stream stream) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.ReceiveStream(UID, stream);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// The stream is written on the task's thread. Avoid using it until ReceiveStreamCompleted
        /// fires or the Task finishes.
        /// </summary>
        public Task ReceiveStreamAsync(int UID, System.IO.Stream stream) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "ReceiveStreamAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.ReceiveStream(UID, stream);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (ReceiveStreamCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        ReceiveStreamCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// No arguments. It calls the core's RefreshMailbox with the usual validation and exception
        /// mapping.
        /// </summary>
        public void RefreshMailbox() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.RefreshMailbox();
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous RefreshMailbox. It completes through RefreshMailboxCompleted.
        /// </summary>
        public Task RefreshMailboxAsync() {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "RefreshMailboxAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.RefreshMailbox();
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (RefreshMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        RefreshMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards both names unchanged. Whether the old and new names may be equal is left to the
        /// core.
        /// </summary>
        public void RenameMailbox(string name, string newName) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.RenameMailbox(name, newName);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of RenameMailbox. Both names are captured by the task.
        /// </summary>
        public Task RenameMailboxAsync(string name, string newName) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "RenameMailboxAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.RenameMailbox(name, newName);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (RenameMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        RenameMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Forwards the name to the core's SelectMailbox. CurrentMailbox reads the core's state
        /// afterwards.
        /// </summary>
        public void SelectMailbox(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.SelectMailbox(name);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Asynchronous SelectMailbox. Read CurrentMailbox only after SelectMailboxCompleted has
        /// fired.
        /// </summary>
        public Task SelectMailboxAsync(string name) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "SelectMailboxAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.SelectMailbox(name);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (SelectMailboxCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        SelectMailboxCompleted(this,  eee);
                    }
                }
            });
        }

        /// <summary>
        /// Passes the UID and the two flag integers to the core unchanged. The wrapper does not
        /// check whether the same bits appear in both setFlags and clearFlags.
        /// </summary>
        public void UpdateMessage(int UID, int setFlags, int clearFlags) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            try {
                obj.UpdateMessage(UID, setFlags, clearFlags);
            } catch (CoreException ee) {
                throw new SecureBlackboxImapclientException(ee);
            }
        }
        /// <summary>
        /// Task version of UpdateMessage. It is the last operation using the shared marker and
        /// completion-event pattern.
        /// </summary>
        public Task UpdateMessageAsync(int UID, int setFlags, int clearFlags) {
            if (!rtk_pass) {
                LicenseValidator.Validate(304, typeof(Imapclient), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
            asyncMethodName = "UpdateMessageAsync";
            return Task.Factory.StartNew(() => {
                CoreException ee = null;
                try {
                    obj.UpdateMessage(UID, setFlags, clearFlags);
                } catch (CoreException ee2) {
                    ee = ee2;
                } finally {
                    asyncMethodName = "";
                    if (UpdateMessageCompleted != null) {
                        ImapclientAsyncCompletedEventArgs eee = new ImapclientAsyncCompletedEventArgs();
                        if (ee != null) {
                            eee._ErrorCode = ee.GetErrorCode();
                            eee._Description = ee.GetDescription();
                        }
                        UpdateMessageCompleted(this,  eee);
                    }
                }
            });
        }

        #endregion
    }
}
