/*
 * Declares the data carriers for a server component's events, along with an exception type and a
 * COM-hidden editor class. Each event-argument class derives from EventArgs and keeps its values
 * in internal fields, which only code in this assembly can fill. Public properties expose those
 * fields. Read-only properties report what happened, such as a connection number, a path or a
 * reply code. The few properties with setters let a handler place a decision or result back on the
 * same instance, where any code still holding that object can read it. The classes share no state,
 * and every field starts at its language default until assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
    #region AboutFtpclientTypeEditor
    /// <summary>
    /// ComVisible(false) keeps this class out of COM type libraries and COM activation even when
    /// the rest of the assembly is exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public class AboutFtpclientTypeEditor : sbx200a
    {
        /// <summary>
        /// The constructor adds nothing beyond the implicit call to sbx200a's parameterless
        /// constructor, so all setup lives there.
        /// </summary>
        public AboutFtpclientTypeEditor()
        {
        }
    }
    #endregion

    #region SecureBlackboxException
    /// <summary>
    /// Serializable marks the type for runtime serialization; it declares no fields of its own, so
    /// only state held by the base exception takes part.
    /// </summary>
    [Serializable]
    public class SecureBlackboxFtpserverException : SecureBlackboxException
    {
        /// <summary>
        /// The three public constructors follow the usual Exception pattern of no arguments, a
        /// message, or a message plus inner exception, each forwarded unchanged to the base.
        /// </summary>
        public SecureBlackboxFtpserverException() : base()
        {
        }
        public SecureBlackboxFtpserverException(string msg) : base(msg)
        {
        }
        public SecureBlackboxFtpserverException(string msg, Exception e) : base(msg, e)
        {
        }
        /// <summary>
        /// Internal, so only code inside this assembly can build the exception from an sbx200n
        /// value; the value goes straight to the base constructor.
        /// </summary>
        internal SecureBlackboxFtpserverException(sbx200n e) : base(e) {}
    }
    #endregion

    #region Event Arg Classes

    #region FtpserverSupercoreInterceptEventArgs
    /// <summary>
    /// Unlike every other argument class here, fields use lowercase names and Charset has a public
    /// setter; the other three values stay read-only to handlers.
    /// </summary>
    public class FtpserverSupercoreInterceptEventArgs : EventArgs
    {
        /// <summary>
        /// Null until assigned; it is the only member of this class that a handler can change.
        /// </summary>
        internal string _charset;
        internal int _opId;
        internal string _id;
        /// <summary>
        /// Typed as object, so a handler must cast it to whatever type was stored; casting to the
        /// wrong type throws InvalidCastException at that point.
        /// </summary>
        internal object _obj;
        public int OpId {
			get { return _opId; }
		}
		public string Id {
			get { return _id; }
		}
		public object Obj {
			get { return _obj; }
		}
        public string Charset  {
            get { return _charset; }
            set {  _charset = value; }
        }
		public FtpserverSupercoreInterceptEventArgs() 
		{
		}
	}
    #endregion
    
    #region FtpserverAcceptEventArgs
    /// <summary>
    /// A handler decides here whether to take an incoming peer, judging by address and port it
    /// cannot alter.
    /// </summary>
    public class FtpserverAcceptEventArgs : EventArgs
	{
        /// <summary>
        /// Here and in the classes below, Charset is an internal field with no property, so event
        /// handlers can neither read nor change it; only assembly code sees it.
        /// </summary>
        internal string Charset;

		internal string _RemoteAddress;
        internal int _RemotePort;
        /// <summary>
        /// Starts as false, the bool default, unless assembly code sets it before the handler runs;
        /// a handler that returns without touching Accept leaves that value unchanged.
        /// </summary>
        internal bool _Accept;

		public string RemoteAddress
		{
			get { return _RemoteAddress; }
		}
		public int RemotePort
		{
			get { return _RemotePort; }
		}
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}

		public FtpserverAcceptEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAfterChangeDirectoryEventArgs
    /// <summary>
    /// The After* classes pair read-only identity data, a connection number and a path, with a
    /// writable int OperationStatus that reads 0 until something assigns it.
    /// </summary>
    public class FtpserverAfterChangeDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		/// <summary>
		/// Every class here that carries a connection number stores it as long, so the same value
		/// can be compared across different events without conversion.
		/// </summary>
		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			// The setter is the only public write path; a value stored by a handler stays in
			// _OperationStatus on this same instance for later readers.
			set { _OperationStatus = value; }
		}

		public FtpserverAfterChangeDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAfterCreateDirectoryEventArgs
    /// <summary>
    /// Same shape as the change-directory class: read-only connection and directory plus a writable
    /// status.
    /// </summary>
    public class FtpserverAfterCreateDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverAfterCreateDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAfterRemoveDirectoryEventArgs
    /// <summary>
    /// Same shape again; the directory string cannot be replaced by a handler, only the status.
    /// </summary>
    public class FtpserverAfterRemoveDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverAfterRemoveDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAfterRemoveFileEventArgs
    /// <summary>
    /// Identical layout to the directory variants, but the target is exposed as Path rather than
    /// Directory.
    /// </summary>
    public class FtpserverAfterRemoveFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverAfterRemoveFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAfterRenameFileEventArgs
    /// <summary>
    /// Carries two read-only paths, so a handler can see both ends of the rename but change
    /// neither, only OperationStatus.
    /// </summary>
    public class FtpserverAfterRenameFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string OldPath
		{
			get { return _OldPath; }
		}
		public string NewPath
		{
			get { return _NewPath; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverAfterRenameFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAfterRequestAttributesEventArgs
    /// <summary>
    /// Same three-member layout as the remove-file class, with Path read-only and OperationStatus
    /// writable.
    /// </summary>
    public class FtpserverAfterRequestAttributesEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverAfterRequestAttributesEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAuthAttemptEventArgs
    /// <summary>
    /// Username and Password are read-only strings; Allow is the handler's verdict and starts false
    /// unless assembly code sets it first, so a silent handler leaves that value.
    /// </summary>
    public class FtpserverAuthAttemptEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Username;
        internal string _Password;
        internal bool _Allow;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Username
		{
			get { return _Username; }
		}
		public string Password
		{
			get { return _Password; }
		}
		public bool Allow
		{
			get { return _Allow; }
			set { _Allow = value; }
		}

		public FtpserverAuthAttemptEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeChangeDirectoryEventArgs
    /// <summary>
    /// The Before* classes pair a read-only target with a writable int Action, which reads 0 until
    /// assigned, letting a handler record its choice before an operation.
    /// </summary>
    public class FtpserverBeforeChangeDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeChangeDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeCreateDirectoryEventArgs
    /// <summary>
    /// Same layout as the change-directory variant: connection, read-only directory and writable
    /// Action.
    /// </summary>
    public class FtpserverBeforeCreateDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeCreateDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeDownloadFileEventArgs
    /// <summary>
    /// Adds RestartAt, a read-only long that reads 0 until assembly code assigns it; being long, it
    /// holds values past the int range without overflow.
    /// </summary>
    public class FtpserverBeforeDownloadFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal long _RestartAt;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public long RestartAt
		{
			get { return _RestartAt; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeDownloadFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeFindEventArgs
    /// <summary>
    /// Same layout as the other directory Before* classes, with Action as the only writable member.
    /// </summary>
    public class FtpserverBeforeFindEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeFindEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeRemoveDirectoryEventArgs
    /// <summary>
    /// Connection, read-only directory and writable Action, identical to the create-directory
    /// variant.
    /// </summary>
    public class FtpserverBeforeRemoveDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeRemoveDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeRemoveFileEventArgs
    /// <summary>
    /// Path is read-only here, so a handler can only choose an Action, not redirect the removal to
    /// another file.
    /// </summary>
    public class FtpserverBeforeRemoveFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeRemoveFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeRenameFileEventArgs
    /// <summary>
    /// Both OldPath and NewPath are read-only, so the only thing a handler can influence is Action.
    /// </summary>
    public class FtpserverBeforeRenameFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string OldPath
		{
			get { return _OldPath; }
		}
		public string NewPath
		{
			get { return _NewPath; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeRenameFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeRequestAttributesEventArgs
    /// <summary>
    /// Same three-member layout as the remove-file Before* class.
    /// </summary>
    public class FtpserverBeforeRequestAttributesEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeRequestAttributesEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeSendReplyEventArgs
    /// <summary>
    /// Both Code and Reply have setters, so a handler may rewrite the numeric code and the reply
    /// text; the Command that led to the reply stays read-only.
    /// </summary>
    public class FtpserverBeforeSendReplyEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal int _Code;
        internal string _Reply;
        internal string _Command;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public int Code
		{
			get { return _Code; }
			set { _Code = value; }
		}
		public string Reply
		{
			get { return _Reply; }
			set { _Reply = value; }
		}
		public string Command
		{
			get { return _Command; }
		}

		public FtpserverBeforeSendReplyEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverBeforeUploadFileEventArgs
    /// <summary>
    /// Combines RestartAt with a read-only Append flag; both default to 0 and false when
    /// unassigned, and a handler can change only Action.
    /// </summary>
    public class FtpserverBeforeUploadFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal long _RestartAt;
        internal bool _Append;
        internal int _Action;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public long RestartAt
		{
			get { return _RestartAt; }
		}
		public bool Append
		{
			get { return _Append; }
		}
		public int Action
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public FtpserverBeforeUploadFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverCertificateValidateEventArgs
    /// <summary>
    /// Holds no certificate data itself, only the connection number and the writable Accept flag,
    /// which starts false unless set before the handler runs.
    /// </summary>
    public class FtpserverCertificateValidateEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal bool _Accept;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public bool Accept
		{
			get { return _Accept; }
			set { _Accept = value; }
		}

		public FtpserverCertificateValidateEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverChangeDirectoryEventArgs
    /// <summary>
    /// Unlike the Before* and After* directory classes, Directory has a setter here, so a handler
    /// can replace the path as well as report a status.
    /// </summary>
    public class FtpserverChangeDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
			set { _Directory = value; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverChangeDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverCommandProcessedEventArgs
    /// <summary>
    /// Every property is read-only, including ReplyCode, so this event only reports the command,
    /// current directory and code after the fact.
    /// </summary>
    public class FtpserverCommandProcessedEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _CurrentDirectory;
        internal string _Command;
        internal int _ReplyCode;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string CurrentDirectory
		{
			get { return _CurrentDirectory; }
		}
		public string Command
		{
			get { return _Command; }
		}
		public int ReplyCode
		{
			get { return _ReplyCode; }
		}

		public FtpserverCommandProcessedEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverCommandReceivedEventArgs
    /// <summary>
    /// Ignore is the only writable member and starts false, so unless a handler sets it the field
    /// keeps whatever value assembly code stored.
    /// </summary>
    public class FtpserverCommandReceivedEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Command;
        internal string _Parameters;
        internal bool _Ignore;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Command
		{
			get { return _Command; }
		}
		public string Parameters
		{
			get { return _Parameters; }
		}
		public bool Ignore
		{
			get { return _Ignore; }
			set { _Ignore = value; }
		}

		public FtpserverCommandReceivedEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverConnectEventArgs
    /// <summary>
    /// The port here is named Port, while the accept class uses RemotePort; both are read-only
    /// ints.
    /// </summary>
    public class FtpserverConnectEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _RemoteAddress;
        internal int _Port;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string RemoteAddress
		{
			get { return _RemoteAddress; }
		}
		public int Port
		{
			get { return _Port; }
		}

		public FtpserverConnectEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverCreateDirectoryEventArgs
    public class FtpserverCreateDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
			set { _Directory = value; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverCreateDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverDisconnectEventArgs
    /// <summary>
    /// Carries only the connection number, with nothing a handler can set.
    /// </summary>
    public class FtpserverDisconnectEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public FtpserverDisconnectEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverDownloadFileEventArgs
    /// <summary>
    /// Same members as the Before* download class, except OperationStatus replaces Action as the
    /// writable value.
    /// </summary>
    public class FtpserverDownloadFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal long _RestartAt;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public long RestartAt
		{
			get { return _RestartAt; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverDownloadFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverErrorEventArgs
    /// <summary>
    /// Carries no connection number; ErrorCode and Description are both read-only, so handlers can
    /// observe the failure but not change it.
    /// </summary>
    public class FtpserverErrorEventArgs : EventArgs
	{
        internal string Charset;

		internal int _ErrorCode;
        internal string _Description;

		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		public string Description
		{
			get { return _Description; }
		}

		public FtpserverErrorEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverExternalSignEventArgs
    /// <summary>
    /// All values are strings; SignedData is the only writable member and stays null unless a
    /// handler assigns it, so readers must allow for null.
    /// </summary>
    public class FtpserverExternalSignEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string OperationId
		{
			get { return _OperationId; }
		}
		public string HashAlgorithm
		{
			get { return _HashAlgorithm; }
		}
		public string Pars
		{
			get { return _Pars; }
		}
		public string Data
		{
			get { return _Data; }
		}
		public string SignedData
		{
			get { return _SignedData; }
			set { _SignedData = value; }
		}

		public FtpserverExternalSignEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverFindCloseEventArgs
    /// <summary>
    /// Only the connection number and a writable status; no directory or entry data travels with
    /// this class.
    /// </summary>
    public class FtpserverFindCloseEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverFindCloseEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverFindInitEventArgs
    /// <summary>
    /// Directory has a setter, as in the change-directory class, so a handler can substitute the
    /// directory along with the status.
    /// </summary>
    public class FtpserverFindInitEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
			set { _Directory = value; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverFindInitEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverFindNextEventArgs
    /// <summary>
    /// Like the close variant, carries no entry data itself, only the connection number and a
    /// writable status.
    /// </summary>
    public class FtpserverFindNextEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverFindNextEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverNotificationEventArgs
    /// <summary>
    /// Two read-only strings and no connection number, so these notifications are not tied to a
    /// single connection by this class.
    /// </summary>
    public class FtpserverNotificationEventArgs : EventArgs
	{
        internal string Charset;

		internal string _EventID;
        internal string _EventParam;

		public string EventID
		{
			get { return _EventID; }
		}
		public string EventParam
		{
			get { return _EventParam; }
		}

		public FtpserverNotificationEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverReadFileEventArgs
    /// <summary>
    /// Size is a read-only int that reads 0 when unassigned; no data buffer is held on this class.
    /// </summary>
    public class FtpserverReadFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal int _Size;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public int Size
		{
			get { return _Size; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverReadFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverRemoveDirectoryEventArgs
    /// <summary>
    /// Directory is settable here, unlike the Before* and After* remove-directory classes, which
    /// keep it read-only.
    /// </summary>
    public class FtpserverRemoveDirectoryEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Directory;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Directory
		{
			get { return _Directory; }
			set { _Directory = value; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverRemoveDirectoryEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverRemoveFileEventArgs
    /// <summary>
    /// Path stays read-only in this class, unlike the directory variants, so only OperationStatus
    /// can change.
    /// </summary>
    public class FtpserverRemoveFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverRemoveFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverRenameFileEventArgs
    /// <summary>
    /// Both paths are read-only, matching the other rename classes; a handler supplies only
    /// OperationStatus.
    /// </summary>
    public class FtpserverRenameFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _OldPath;
        internal string _NewPath;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string OldPath
		{
			get { return _OldPath; }
		}
		public string NewPath
		{
			get { return _NewPath; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverRenameFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverRequestAttributesEventArgs
    /// <summary>
    /// Same layout as the remove-file class: read-only path plus writable status.
    /// </summary>
    public class FtpserverRequestAttributesEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverRequestAttributesEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverTransferCompletedEventArgs
    /// <summary>
    /// Only the connection number and a writable status describe the finished transfer.
    /// </summary>
    public class FtpserverTransferCompletedEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverTransferCompletedEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverUploadFileEventArgs
    /// <summary>
    /// Same read-only RestartAt and Append values as the Before* upload class, with OperationStatus
    /// taking the place of Action.
    /// </summary>
    public class FtpserverUploadFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal string _Path;
        internal long _RestartAt;
        internal bool _Append;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public string Path
		{
			get { return _Path; }
		}
		public long RestartAt
		{
			get { return _RestartAt; }
		}
		public bool Append
		{
			get { return _Append; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverUploadFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverWriteFileEventArgs
    /// <summary>
    /// Like the read counterpart, holds no data buffer or size, only the connection number and a
    /// writable status.
    /// </summary>
    public class FtpserverWriteFileEventArgs : EventArgs
	{
        internal string Charset;

		internal long _ConnectionID;
        internal int _OperationStatus;

		public long ConnectionID
		{
			get { return _ConnectionID; }
		}
		public int OperationStatus
		{
			get { return _OperationStatus; }
			set { _OperationStatus = value; }
		}

		public FtpserverWriteFileEventArgs() 
		{
		}
	}
    #endregion

    #region FtpserverAsyncCompletedEventArgs
    /// <summary>
    /// Has no Charset field at all; ErrorCode reads 0 and Description reads null until assembly
    /// code fills them.
    /// </summary>
    public class FtpserverAsyncCompletedEventArgs : EventArgs
    {
        internal int _ErrorCode;
        internal string _Description;
        public int ErrorCode
        {
            get { return _ErrorCode; }
        }
        public string Description
        {
            get { return _Description; }
        }

        public FtpserverAsyncCompletedEventArgs()
        {
        }
    }
    #endregion

    #endregion
}
