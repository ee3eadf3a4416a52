/*
 * Declares the exception type and the event-argument classes that an FTP client component uses to
 * report to and query its handlers, plus an empty class that takes all its behaviour from sbx200a.
 * Every event class keeps its data in internal fields, so only code inside this assembly can fill
 * them before raising an event. Handlers see that data through public properties. Only the
 * properties with setters (Charset on the intercept class, Accept, SignedData, Skip and Cancel)
 * let a handler write a value back into the arguments object. All other properties are read-only
 * to handlers.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    /// <summary>
    /// ComVisible(false) keeps this type out of the COM type library even if the assembly itself is
    /// exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public class AboutDtlsserverTypeEditor : sbx200a {
        public AboutDtlsserverTypeEditor() {
        }
    }
    /// <summary>
    /// Marked Serializable so instances can pass through .NET serialization like other exceptions.
    /// The constructors only forward to SecureBlackboxException, so the message and inner-exception
    /// handling are the base class's.
    /// </summary>
    [Serializable()]
    public class SecureBlackboxFtpclientException : SecureBlackboxException {
        public SecureBlackboxFtpclientException() {
        }

        public SecureBlackboxFtpclientException(String msg) : 
                base(msg) {
        }

        public SecureBlackboxFtpclientException(String msg, Exception e) : 
                base(msg, e) {
        }

        /// <summary>
        /// Internal, so only code in this assembly can build this exception from an sbx200n value.
        /// The value is passed unchanged to the matching base constructor.
        /// </summary>
        internal SecureBlackboxFtpclientException(sbx200n e) : 
                base(e) {
        }
    }
    /// <summary>
    /// Differs from the other argument classes in two ways: its fields use lower-camel names, and
    /// Charset is a public read-write property rather than a hidden internal field.
    /// </summary>
    public class FtpclientSupercoreInterceptEventArgs : EventArgs {
        
        internal int _opId;
        
        internal String _id;
        
        internal Object _obj;
        
        internal String _charset;
        
        public int OpId {
            get {
                return _opId;
            }
        }
        
        public String Id {
            get {
                return _id;
            }
        }
        
        public Object Obj {
            get {
                return _obj;
            }
        }
        
        /// <summary>
        /// The only writable member of this class, so a handler can replace the charset string the
        /// assembly stored there.
        /// </summary>
        public String Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        
        public FtpclientSupercoreInterceptEventArgs() {
        }
    }
    public class FtpclientCertificateValidateEventArgs : EventArgs {
        
        /// <summary>
        /// Internal and without a property, so handlers never see it. Of the event classes shown,
        /// only the async-completed one lacks it.
        /// </summary>
        internal String Charset;
        
        internal String _Address;
        
        /// <summary>
        /// A new instance starts with Accept false, the bool default. It stays false unless
        /// assembly code sets _Accept before raising the event or a handler assigns the property.
        /// </summary>
        internal bool _Accept;
        
        public String Address {
            get {
                return _Address;
            }
        }
        
        public bool Accept {
            get {
                return _Accept;
            }
            set {
                _Accept = value;
            }
        }
        
        public FtpclientCertificateValidateEventArgs() {
        }
    }
    /// <summary>
    /// Has the same shape as the send variant below; only the class name tells received control
    /// lines from sent ones.
    /// </summary>
    public class FtpclientControlReceiveEventArgs : EventArgs {
        
        internal String Charset;
        
        internal String _TextLine;
        
        public String TextLine {
            get {
                return _TextLine;
            }
        }
        
        public FtpclientControlReceiveEventArgs() {
        }
    }
    public class FtpclientControlSendEventArgs : EventArgs {
        
        internal String Charset;
        
        internal String _TextLine;
        
        public String TextLine {
            get {
                return _TextLine;
            }
        }
        
        public FtpclientControlSendEventArgs() {
        }
    }
    public class FtpclientErrorEventArgs : EventArgs {
        
        internal String Charset;
        
        internal int _ErrorCode;
        
        internal String _Description;
        
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }
        
        public String Description {
            get {
                return _Description;
            }
        }
        
        public FtpclientErrorEventArgs() {
        }
    }
    /// <summary>
    /// External signing event arguments.
    /// </summary>
    /// <remarks>
    /// External signing event arguments.
    /// </remarks>
    public class FtpclientExternalSignEventArgs : EventArgs {
        
        /// <summary>
        /// Only the assembly can fill OperationId, HashAlgorithm, Pars and Data. SignedData is the
        /// one field a handler can write.
        /// </summary>
        internal String Charset;
        
        internal String _OperationId;
        
        internal String _HashAlgorithm;
        
        internal String _Pars;
        
        internal String _Data;
        
        internal String _SignedData;
        
        public String OperationId {
            get {
                return _OperationId;
            }
        }
        
        public String HashAlgorithm {
            get {
                return _HashAlgorithm;
            }
        }
        
        public String Pars {
            get {
                return _Pars;
            }
        }
        
        public String Data {
            get {
                return _Data;
            }
        }
        
        /// <summary>
        /// The only settable property here, so it is the single way a handler passes a result back
        /// in this object.
        /// </summary>
        public String SignedData {
            get {
                return _SignedData;
            }
            set {
                _SignedData = value;
            }
        }
        
        public FtpclientExternalSignEventArgs() {
        }
    }
    /// <summary>
    /// Skip and Cancel are separate flags, so a handler can set either, both or neither. Both start
    /// false.
    /// </summary>
    public class FtpclientFileOperationEventArgs : EventArgs {
        
        internal String Charset;
        
        /// <summary>
        /// A plain int with no enum shown here, so the meaning of each Operation value is set by
        /// the code that raises the event.
        /// </summary>
        internal int _Operation;
        
        internal String _RemotePath;
        
        internal String _LocalPath;
        
        internal bool _Skip;
        
        internal bool _Cancel;
        
        public int Operation {
            get {
                return _Operation;
            }
        }
        
        public String RemotePath {
            get {
                return _RemotePath;
            }
        }
        
        public String LocalPath {
            get {
                return _LocalPath;
            }
        }
        
        public bool Skip {
            get {
                return _Skip;
            }
            set {
                _Skip = value;
            }
        }
        
        public bool Cancel {
            get {
                return _Cancel;
            }
            set {
                _Cancel = value;
            }
        }
        
        public FtpclientFileOperationEventArgs() {
        }
    }
    /// <summary>
    /// Carries what FileOperation carries, minus Skip, plus the ErrorCode and Comment the assembly
    /// stores for the finished operation. Cancel is its only writable flag.
    /// </summary>
    public class FtpclientFileOperationResultEventArgs : EventArgs {
        
        internal String Charset;
        
        internal int _Operation;
        
        internal String _RemotePath;
        
        internal String _LocalPath;
        
        internal int _ErrorCode;
        
        internal String _Comment;
        
        internal bool _Cancel;
        
        public int Operation {
            get {
                return _Operation;
            }
        }
        
        public String RemotePath {
            get {
                return _RemotePath;
            }
        }
        
        public String LocalPath {
            get {
                return _LocalPath;
            }
        }
        
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }
        
        public String Comment {
            get {
                return _Comment;
            }
        }
        
        public bool Cancel {
            get {
                return _Cancel;
            }
            set {
                _Cancel = value;
            }
        }
        
        public FtpclientFileOperationResultEventArgs() {
        }
    }
    public class FtpclientListEntryEventArgs : EventArgs {
        
        internal String Charset;
        
        internal String _Filename;
        
        public String Filename {
            get {
                return _Filename;
            }
        }
        
        public FtpclientListEntryEventArgs() {
        }
    }
    public class FtpclientNotificationEventArgs : EventArgs {
        
        internal String Charset;
        
        internal String _EventID;
        
        internal String _EventParam;
        
        public String EventID {
            get {
                return _EventID;
            }
        }
        
        public String EventParam {
            get {
                return _EventParam;
            }
        }
        
        public FtpclientNotificationEventArgs() {
        }
    }
    /// <summary>
    /// Total and Current are long, so they can hold values above int's maximum of 2,147,483,647.
    /// Cancel starts false and is the only member a handler can change.
    /// </summary>
    public class FtpclientProgressEventArgs : EventArgs {
        
        internal String Charset;
        
        internal long _Total;
        
        internal long _Current;
        
        internal bool _Cancel;
        
        public long Total {
            get {
                return _Total;
            }
        }
        
        public long Current {
            get {
                return _Current;
            }
        }
        
        public bool Cancel {
            get {
                return _Cancel;
            }
            set {
                _Cancel = value;
            }
        }
        
        public FtpclientProgressEventArgs() {
        }
    }
    public class FtpclientTextDataLineEventArgs : EventArgs {
        
        internal String Charset;
        
        internal String _TextLine;
        
        public String TextLine {
            get {
                return _TextLine;
            }
        }
        
        public FtpclientTextDataLineEventArgs() {
        }
    }
    /// <summary>
    /// Unlike the other event classes here, it has no Charset field. Both of its members are
    /// read-only to handlers.
    /// </summary>
    public class FtpclientAsyncCompletedEventArgs : EventArgs {
        
        internal int _ErrorCode;
        
        internal String _Description;
        
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }
        
        public String Description {
            get {
                return _Description;
            }
        }
        
        public FtpclientAsyncCompletedEventArgs() {
        }
    }
}
