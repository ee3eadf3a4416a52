/*
 * Sets up an SSH server subclass for file-transfer sessions. It turns off shell and command
 * access, turns on SFTP, and holds the settings and handler delegates that its session threads can
 * reach. When a session thread is requested, CreateSessionThread builds a
 * TElSimpleSFTPServerSessionThread and gives it a reference back to this server. Each setting is a
 * field behind a property that stores the value without checks. Each handler field is filled
 * through a public event whose add and remove combine delegates onto the field or strip them from
 * it.
 */
using System;
using SBUtils;
using SBSftpCommon;
using System.Collections.Generic;
using System.Security.Cryptography;
using SBSimpleSSHServer;
using SBSSHCommon;
using SBPublicKey;
using SBCertificate;
using SBTypes;
using SBStrUtils;
using SBCustomFSAdapter;
using SBSSHConstants;
using SBBaseClasses;

namespace SBSimpleSFTPServer
{
	/// <summary>
	/// Holds no per-connection state. One instance carries the settings and handler lists, and each
	/// session thread made by CreateSessionThread shares them through the SFTPServer reference it
	/// is given.
	/// </summary>
	public class TElSimpleSFTPServer : TElSimpleSSHServer
	{
		/// <summary>
		/// Overrides the base factory so each new session is the SFTP kind and can find its server.
		/// The thread is built first and the back-reference is set second, before the return, so
		/// the caller never gets a thread whose SFTPServer is unset. Result is declared as the base
		/// type, which is why the cast is needed. The as cast cannot yield null here, because the
		/// object was just created as that exact type.
		/// </summary>
		protected internal override TElSimpleSSHServerSessionThread CreateSessionThread()
		{
			TElSimpleSSHServerSessionThread Result = new TElSimpleSFTPServerSessionThread();
			((Result as TElSimpleSFTPServerSessionThread)).SFTPServer = this;
			return Result;
		}
		
		/// <summary>
		/// Starts as true, set by the constructor through AllowSftp. The property stores it without
		/// any check.
		/// </summary>
		protected internal bool FAllowSftp;
		
		/// <summary>
		/// Null until set, because the constructor does not assign it. The property passes any
		/// string through, empty or null included.
		/// </summary>
		protected internal string FFilenameCharset;
		
		/// <summary>
		/// Set to 127 by the constructor through the Versions property. Neither the field nor the
		/// property checks the value, so any short, zero or negative included, is kept as given.
		/// </summary>
		protected internal short FVersions;
		
		/// <summary>
		/// False until set through ReadOnly, which stores it without side effects.
		/// </summary>
		protected internal bool FReadOnly;
		
		/// <summary>
		/// Null until assigned through FileSystemAdapter or SetFileSystemAdapter. A new assignment
		/// replaces the reference and does nothing with the previous adapter object.
		/// </summary>
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		
		/// <summary>
		/// The constructor fills this field and FDefaultOwnerGroup with fixed default text. Their
		/// setters accept any value, null included.
		/// </summary>
		protected internal string FDefaultOwnerUsername;
		
		protected internal string FDefaultOwnerGroup;
		
		/// <summary>
		/// The constructor sets this to false explicitly, which is the same as the field's default.
		/// </summary>
		protected internal bool FAsyncDataWindowManagement;
		
		/// <summary>
		/// Each handler field from here to FOnGetServerObject is null until a handler is added
		/// through the public event of matching name below. The fields are protected internal, so
		/// code in this assembly or a subclass can also assign one directly. A direct assignment
		/// replaces the whole invocation list instead of adding to it.
		/// </summary>
		protected internal TElSFTPSimpleServerWriteEvent FOnSFTPWriteFile;
		
		protected internal TElSFTPSimpleServerWriteResultEvent FOnSFTPWriteFileResult;
		
		protected internal TElSFTPServerRequestFileHashEvent FOnSFTPRequestFileHash;
		
		protected internal TElSFTPServerBeforeRequestAttributesEvent FOnSFTPBeforeRequestAttributes;
		
		protected internal TElSFTPServerRequestAttributesEvent FOnSFTPRequestAttributes;
		
		protected internal TElSFTPServerRequestAttributesResultEvent FOnSFTPRequestAttributesResult;
		
		protected internal TElSFTPSimpleServerCloseHandleEvent FOnSFTPCloseHandle;
		
		protected internal TElSFTPServerReceiveEvent FOnSFTPReceive;
		
		protected internal TElSFTPServerBeforeSetAttributesEvent FOnSFTPBeforeSetAttributes;
		
		protected internal TElSFTPServerSetAttributesEvent FOnSFTPSetAttributes;
		
		protected internal TElSFTPServerSetAttributesResultEvent FOnSFTPSetAttributesResult;
		
		protected internal TElSFTPServerCreateDirectoryEvent FOnSFTPCreateDirectory;
		
		protected internal TElSFTPServerRequestAvailableSpaceEvent FOnSFTPRequestAvailableSpace;
		
		protected internal TElSFTPServerRequestFileHashByHandleEvent FOnSFTPRequestFileHashByHandle;
		
		protected internal TElSFTPServerTextSeekEvent FOnSFTPTextSeek;
		
		/// <summary>
		/// Shares its delegate type with FOnSFTPRequestTempFolder but is a separate list. A handler
		/// added through one event is not called through the other.
		/// </summary>
		protected internal TElSFTPServerReturnPathEvent FOnSFTPMakeTempFolder;
		
		protected internal TElSFTPSimpleServerOpenFileEvent FOnSFTPOpenFile;
		
		/// <summary>
		/// Shares the TNotifyEvent type with FOnSFTPClose. They are still two independent lists,
		/// one per event.
		/// </summary>
		protected internal TNotifyEvent FOnSFTPOpen;
		
		protected internal TElSFTPServerCopyRemoteDataEvent FOnSFTPCopyRemoteData;
		
		protected internal TElSFTPServerReturnPathEvent FOnSFTPRequestTempFolder;
		
		protected internal TElSFTPServerCopyRemoteFileEvent FOnSFTPCopyRemoteFile;
		
		protected internal TElSftpServerVersionChangeEvent FOnSFTPVersionChange;
		
		protected internal TElSFTPServerExtendedRequestEvent FOnSFTPExtendedRequest;
		
		protected internal TElSFTPServerSendEvent FOnSFTPSend;
		
		protected internal TElSFTPServerReadSymLinkEvent FOnSFTPReadSymLink;
		
		protected internal TElSFTPSimpleServerFindFirstEvent FOnSFTPFindFirst;
		
		protected internal TElSFTPSimpleServerFindFirstResultEvent FOnSFTPFindFirstResult;
		
		protected internal TSBSftpErrorEvent FOnSFTPError;
		
		protected internal TNotifyEvent FOnSFTPClose;
		
		protected internal TElSFTPServerRemoveEvent FOnSFTPRemove;
		
		protected internal TElSFTPServerBlockEvent FOnSFTPBlock;
		
		protected internal TElSFTPServerSendVendorIDEvent FOnSFTPSendVendorID;
		
		protected internal TElSFTPServerUnblockEvent FOnSFTPUnblock;
		
		protected internal TElSFTPServerRequestStatVFSEvent FOnSFTPRequestStatVFS;
		
		/// <summary>
		/// Spelled with Sftp rather than SFTP, unlike its event OnSFTPBeforeFind. A case-sensitive
		/// search for the event name will not find this field.
		/// </summary>
		protected internal TElSFTPSimpleServerBeforeFindEvent FOnSftpBeforeFind;
		
		protected internal TElSFTPSimpleServerFindCloseEvent FOnSFTPFindClose;
		
		protected internal TElSFTPSimpleServerFindCloseResultEvent FOnSFTPFindCloseResult;
		
		protected internal TElSFTPServerCreateHardLinkEvent FOnSFTPCreateHardLink;
		
		protected internal TElSFTPSimpleServerRequestAttributes2Event FOnSFTPRequestAttributes2;
		
		protected internal TElSFTPServerRequestAbsolutePathEvent FOnSFTPRequestAbsolutePath;
		
		protected internal TElSFTPSimpleServerReadEvent FOnSFTPReadFile;
		
		protected internal TElSFTPSimpleServerReadResultEvent FOnSFTPReadFileResult;
		
		protected internal TElSFTPSimpleServerFindNextEvent FOnSFTPFindNext;
		
		protected internal TElSFTPSimpleServerFindNextResultEvent FOnSFTPFindNextResult;
		
		protected internal TElSFTPServerRequestHomeDirectoryEvent FOnSFTPRequestHomeDirectory;
		
		protected internal TElSFTPServerSetAttributes2Event FOnSFTPSetAttributes2;
		
		protected internal TElSFTPServerCreateSymLinkEvent FOnSFTPCreateSymLink;
		
		protected internal TElSFTPServerRenameFileEvent FOnSFTPRenameFile;
		
		protected internal TElSFTPServerBeforeCreateDirectoryEvent FOnSFTPBeforeCreateDirectory;
		
		protected internal TElSFTPServerCreateDirectoryResultEvent FOnSFTPCreateDirectoryResult;
		
		protected internal TElSFTPServerBeforeOpenFileEvent FOnSFTPBeforeOpenFile;
		
		protected internal TElSFTPServerOpenFileResultEvent FOnSFTPOpenFileResult;
		
		protected internal TElSFTPServerBeforeRemoveEvent FOnSFTPBeforeRemove;
		
		protected internal TElSFTPServerRemoveResultEvent FOnSFTPRemoveResult;
		
		protected internal TElSFTPServerBeforeRenameFileEvent FOnSFTPBeforeRenameFile;
		
		protected internal TElSFTPServerRenameFileResultEvent FOnSFTPRenameFileResult;
		
		protected internal TElSFTPServerBeforeCopyRemoteFileEvent FOnSFTPBeforeCopyRemoteFile;
		
		protected internal TElSFTPServerCopyRemoteFileResultEvent FOnSFTPCopyRemoteFileResult;
		
		protected internal TElSFTPServerCloseHandleResultEvent FOnSFTPCloseHandleResult;
		
		protected internal TSBSimpleSFTPServerGetServerObjectEvent FOnGetServerObject;

		/// <summary>
		/// Null until set through SFTPBaseDir, because the constructor leaves it untouched.
		/// </summary>
		protected internal string FSFTPBaseDir;

		/// <summary>
		/// Only assigns the field. The FileSystemAdapter setter routes through here, so a rule
		/// added to this method also applies to the property. Null is accepted and clears the
		/// adapter.
		/// </summary>
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		/// <summary>
		/// Shell and command access are switched off and SFTP is switched on, so a new instance
		/// starts with only the SFTP flag allowed. Versions goes through its property, which only
		/// stores the value, so writing the field directly would have the same effect. Fields not
		/// set here keep their type defaults: the base directory, the charset, the read-only flag,
		/// the adapter and every handler start as null or false.
		/// </summary>
		public TElSimpleSFTPServer(TSBComponentBase AOwner) : base(AOwner)
		{
			AllowShell = false;
			AllowCommand = false;
			AllowSftp = true;
			// Owner name and group are plain string literals written straight into the fields,
			// bypassing the property setters, which do nothing extra anyway.
			FDefaultOwnerUsername = "user";
			FDefaultOwnerGroup = "group";
			Versions = 127;
			FAsyncDataWindowManagement = false;
		}
		
		/// <summary>
		/// Stores the flag without side effects. The constructor's true is its starting value.
		/// </summary>
		public bool AllowSftp
		{
			get { return FAllowSftp; }
			set { FAllowSftp = value; }
		}
		
		/// <summary>
		/// Defaults to false. Setting it only stores the flag, with no check or notification.
		/// </summary>
		public bool ReadOnly
		{
			get { return FReadOnly; }
			set { FReadOnly = value; }
		}

		/// <summary>
		/// The string is kept exactly as given. No separator is added or trimmed, no path check is
		/// made, and null is allowed.
		/// </summary>
		public string SFTPBaseDir
		{
			get { return FSFTPBaseDir; }
			set { FSFTPBaseDir = value; }
		}

		/// <summary>
		/// Stored as given with no validation of the charset name. Null, the starting value, is
		/// returned until something is set.
		/// </summary>
		public string FilenameCharset
		{
			get { return FFilenameCharset; }
			set { FFilenameCharset = value; }
		}
		
		/// <summary>
		/// Unlike the other properties here, setting this one goes through SetFileSystemAdapter
		/// rather than writing its field directly.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get { return FFileSystemAdapter; }
			set { SetFileSystemAdapter(value); }
		}
		
		/// <summary>
		/// Starts at 127 from the constructor. Because the type is short, values above 32767 cannot
		/// be assigned without an explicit cast. No range check is made on the stored value.
		/// </summary>
		public short Versions
		{
			get { return FVersions; }
			set { FVersions = value; }
		}
		
		/// <summary>
		/// Starts as the constructor's fixed text. Null or empty strings are stored unchanged.
		/// </summary>
		public string DefaultOwnerUsername
		{
			get { return FDefaultOwnerUsername; }
			set { FDefaultOwnerUsername = value; }
		}
		
		/// <summary>
		/// Starts as the constructor's fixed text. Like the owner name, it is replaced by whatever
		/// is assigned, null included.
		/// </summary>
		public string DefaultOwnerGroup
		{
			get { return FDefaultOwnerGroup; }
			set { FDefaultOwnerGroup = value; }
		}
		
		/// <summary>
		/// Starts false, set explicitly by the constructor. Setting it only stores the flag.
		/// </summary>
		public bool AsyncDataWindowManagement
		{
			get { return FAsyncDataWindowManagement; }
			set { FAsyncDataWindowManagement = value; }
		}

		/// <summary>
		/// Each event's add combines the new delegate onto the field's list, and its remove strips
		/// the delegate out; both cast the Delegate result back to the field's type. Combining onto
		/// a null field yields just the added delegate, so the first handler needs no special case.
		/// A handler added twice is in the list twice, and one remove takes out only its last
		/// occurrence. Removing the only handler leaves the field null.
		/// </summary>
		public event TElSFTPServerBlockEvent OnSFTPBlock
		{
			add { FOnSFTPBlock = (TElSFTPServerBlockEvent)Delegate.Combine(FOnSFTPBlock, value); }
			remove { FOnSFTPBlock = (TElSFTPServerBlockEvent)Delegate.Remove(FOnSFTPBlock, value); }
		}

		public event TElSFTPServerUnblockEvent OnSFTPUnblock
		{
			add { FOnSFTPUnblock = (TElSFTPServerUnblockEvent)Delegate.Combine(FOnSFTPUnblock, value); }
			remove { FOnSFTPUnblock = (TElSFTPServerUnblockEvent)Delegate.Remove(FOnSFTPUnblock, value); }
		}

		/// <summary>
		/// Adding a handler here does not attach it to OnSFTPOpen, even though both events use
		/// TNotifyEvent.
		/// </summary>
		public event TNotifyEvent OnSFTPClose
		{
			add { FOnSFTPClose = (TNotifyEvent)Delegate.Combine(FOnSFTPClose, value); }
			remove { FOnSFTPClose = (TNotifyEvent)Delegate.Remove(FOnSFTPClose, value); }
		}

		public event TElSFTPSimpleServerCloseHandleEvent OnSFTPCloseHandle
		{
			add { FOnSFTPCloseHandle = (TElSFTPSimpleServerCloseHandleEvent)Delegate.Combine(FOnSFTPCloseHandle, value); }
			remove { FOnSFTPCloseHandle = (TElSFTPSimpleServerCloseHandleEvent)Delegate.Remove(FOnSFTPCloseHandle, value); }
		}

		public event TElSFTPServerCreateDirectoryEvent OnSFTPCreateDirectory
		{
			add { FOnSFTPCreateDirectory = (TElSFTPServerCreateDirectoryEvent)Delegate.Combine(FOnSFTPCreateDirectory, value); }
			remove { FOnSFTPCreateDirectory = (TElSFTPServerCreateDirectoryEvent)Delegate.Remove(FOnSFTPCreateDirectory, value); }
		}

		public event TElSFTPServerCreateHardLinkEvent OnSFTPCreateHardLink
		{
			add { FOnSFTPCreateHardLink = (TElSFTPServerCreateHardLinkEvent)Delegate.Combine(FOnSFTPCreateHardLink, value); }
			remove { FOnSFTPCreateHardLink = (TElSFTPServerCreateHardLinkEvent)Delegate.Remove(FOnSFTPCreateHardLink, value); }
		}

		public event TElSFTPServerCreateSymLinkEvent OnSFTPCreateSymLink
		{
			add { FOnSFTPCreateSymLink = (TElSFTPServerCreateSymLinkEvent)Delegate.Combine(FOnSFTPCreateSymLink, value); }
			remove { FOnSFTPCreateSymLink = (TElSFTPServerCreateSymLinkEvent)Delegate.Remove(FOnSFTPCreateSymLink, value); }
		}

		/// <summary>
		/// Handlers for errors are combined the same way as the other events. Several handlers may
		/// be attached at once, and each stays in the list until it is removed.
		/// </summary>
		public event TSBSftpErrorEvent OnSFTPError
		{
			add { FOnSFTPError = (TSBSftpErrorEvent)Delegate.Combine(FOnSFTPError, value); }
			remove { FOnSFTPError = (TSBSftpErrorEvent)Delegate.Remove(FOnSFTPError, value); }
		}

		/// <summary>
		/// Reads and writes FOnSftpBeforeFind. This is the one event whose field name is cased
		/// differently.
		/// </summary>
		public event TElSFTPSimpleServerBeforeFindEvent OnSFTPBeforeFind
		{
			add { FOnSftpBeforeFind = (TElSFTPSimpleServerBeforeFindEvent)Delegate.Combine(FOnSftpBeforeFind, value); }
			remove { FOnSftpBeforeFind = (TElSFTPSimpleServerBeforeFindEvent)Delegate.Remove(FOnSftpBeforeFind, value); }
		}

		public event TElSFTPSimpleServerFindCloseEvent OnSFTPFindClose
		{
			add { FOnSFTPFindClose = (TElSFTPSimpleServerFindCloseEvent)Delegate.Combine(FOnSFTPFindClose, value); }
			remove { FOnSFTPFindClose = (TElSFTPSimpleServerFindCloseEvent)Delegate.Remove(FOnSFTPFindClose, value); }
		}

		public event TElSFTPSimpleServerFindCloseResultEvent OnSFTPFindCloseResult
		{
			add { FOnSFTPFindCloseResult = (TElSFTPSimpleServerFindCloseResultEvent)Delegate.Combine(FOnSFTPFindCloseResult, value); }
			remove { FOnSFTPFindCloseResult = (TElSFTPSimpleServerFindCloseResultEvent)Delegate.Remove(FOnSFTPFindCloseResult, value); }
		}

		public event TElSFTPSimpleServerFindFirstEvent OnSFTPFindFirst
		{
			add { FOnSFTPFindFirst = (TElSFTPSimpleServerFindFirstEvent)Delegate.Combine(FOnSFTPFindFirst, value); }
			remove { FOnSFTPFindFirst = (TElSFTPSimpleServerFindFirstEvent)Delegate.Remove(FOnSFTPFindFirst, value); }
		}

		public event TElSFTPSimpleServerFindFirstResultEvent OnSFTPFindFirstResult
		{
			add { FOnSFTPFindFirstResult = (TElSFTPSimpleServerFindFirstResultEvent)Delegate.Combine(FOnSFTPFindFirstResult, value); }
			remove { FOnSFTPFindFirstResult = (TElSFTPSimpleServerFindFirstResultEvent)Delegate.Remove(FOnSFTPFindFirstResult, value); }
		}

		public event TElSFTPSimpleServerFindNextEvent OnSFTPFindNext
		{
			add { FOnSFTPFindNext = (TElSFTPSimpleServerFindNextEvent)Delegate.Combine(FOnSFTPFindNext, value); }
			remove { FOnSFTPFindNext = (TElSFTPSimpleServerFindNextEvent)Delegate.Remove(FOnSFTPFindNext, value); }
		}

		public event TElSFTPSimpleServerFindNextResultEvent OnSFTPFindNextResult
		{
			add { FOnSFTPFindNextResult = (TElSFTPSimpleServerFindNextResultEvent)Delegate.Combine(FOnSFTPFindNextResult, value); }
			remove { FOnSFTPFindNextResult = (TElSFTPSimpleServerFindNextResultEvent)Delegate.Remove(FOnSFTPFindNextResult, value); }
		}

		public event TNotifyEvent OnSFTPOpen
		{
			add { FOnSFTPOpen = (TNotifyEvent)Delegate.Combine(FOnSFTPOpen, value); }
			remove { FOnSFTPOpen = (TNotifyEvent)Delegate.Remove(FOnSFTPOpen, value); }
		}

		public event TElSFTPSimpleServerOpenFileEvent OnSFTPOpenFile
		{
			add { FOnSFTPOpenFile = (TElSFTPSimpleServerOpenFileEvent)Delegate.Combine(FOnSFTPOpenFile, value); }
			remove { FOnSFTPOpenFile = (TElSFTPSimpleServerOpenFileEvent)Delegate.Remove(FOnSFTPOpenFile, value); }
		}

		/// <summary>
		/// As with every event here, a null value passed to add leaves the list as it was, because
		/// Combine ignores a null operand. Passing remove a handler that is not in the list also
		/// changes nothing.
		/// </summary>
		public event TElSFTPSimpleServerReadEvent OnSFTPReadFile
		{
			add { FOnSFTPReadFile = (TElSFTPSimpleServerReadEvent)Delegate.Combine(FOnSFTPReadFile, value); }
			remove { FOnSFTPReadFile = (TElSFTPSimpleServerReadEvent)Delegate.Remove(FOnSFTPReadFile, value); }
		}

		public event TElSFTPSimpleServerReadResultEvent OnSFTPReadFileResult
		{
			add { FOnSFTPReadFileResult = (TElSFTPSimpleServerReadResultEvent)Delegate.Combine(FOnSFTPReadFileResult, value); }
			remove { FOnSFTPReadFileResult = (TElSFTPSimpleServerReadResultEvent)Delegate.Remove(FOnSFTPReadFileResult, value); }
		}

		public event TElSFTPServerReadSymLinkEvent OnSFTPReadSymLink
		{
			add { FOnSFTPReadSymLink = (TElSFTPServerReadSymLinkEvent)Delegate.Combine(FOnSFTPReadSymLink, value); }
			remove { FOnSFTPReadSymLink = (TElSFTPServerReadSymLinkEvent)Delegate.Remove(FOnSFTPReadSymLink, value); }
		}

		public event TElSFTPServerReceiveEvent OnSFTPReceive
		{
			add { FOnSFTPReceive = (TElSFTPServerReceiveEvent)Delegate.Combine(FOnSFTPReceive, value); }
			remove { FOnSFTPReceive = (TElSFTPServerReceiveEvent)Delegate.Remove(FOnSFTPReceive, value); }
		}

		public event TElSFTPServerRemoveEvent OnSFTPRemove
		{
			add { FOnSFTPRemove = (TElSFTPServerRemoveEvent)Delegate.Combine(FOnSFTPRemove, value); }
			remove { FOnSFTPRemove = (TElSFTPServerRemoveEvent)Delegate.Remove(FOnSFTPRemove, value); }
		}

		public event TElSFTPServerRenameFileEvent OnSFTPRenameFile
		{
			add { FOnSFTPRenameFile = (TElSFTPServerRenameFileEvent)Delegate.Combine(FOnSFTPRenameFile, value); }
			remove { FOnSFTPRenameFile = (TElSFTPServerRenameFileEvent)Delegate.Remove(FOnSFTPRenameFile, value); }
		}

		public event TElSFTPServerRequestAbsolutePathEvent OnSFTPRequestAbsolutePath
		{
			add { FOnSFTPRequestAbsolutePath = (TElSFTPServerRequestAbsolutePathEvent)Delegate.Combine(FOnSFTPRequestAbsolutePath, value); }
			remove { FOnSFTPRequestAbsolutePath = (TElSFTPServerRequestAbsolutePathEvent)Delegate.Remove(FOnSFTPRequestAbsolutePath, value); }
		}

		public event TElSFTPServerBeforeRequestAttributesEvent OnSFTPBeforeRequestAttributes
		{
			add { FOnSFTPBeforeRequestAttributes = (TElSFTPServerBeforeRequestAttributesEvent)Delegate.Combine(FOnSFTPBeforeRequestAttributes, value); }
			remove { FOnSFTPBeforeRequestAttributes = (TElSFTPServerBeforeRequestAttributesEvent)Delegate.Remove(FOnSFTPBeforeRequestAttributes, value); }
		}

		public event TElSFTPServerRequestAttributesEvent OnSFTPRequestAttributes
		{
			add { FOnSFTPRequestAttributes = (TElSFTPServerRequestAttributesEvent)Delegate.Combine(FOnSFTPRequestAttributes, value); }
			remove { FOnSFTPRequestAttributes = (TElSFTPServerRequestAttributesEvent)Delegate.Remove(FOnSFTPRequestAttributes, value); }
		}

		public event TElSFTPServerRequestAttributesResultEvent OnSFTPRequestAttributesResult
		{
			add { FOnSFTPRequestAttributesResult = (TElSFTPServerRequestAttributesResultEvent)Delegate.Combine(FOnSFTPRequestAttributesResult, value); }
			remove { FOnSFTPRequestAttributesResult = (TElSFTPServerRequestAttributesResultEvent)Delegate.Remove(FOnSFTPRequestAttributesResult, value); }
		}

		/// <summary>
		/// Uses its own delegate type and field, separate from OnSFTPRequestAttributes. A handler
		/// for one is not called for the other.
		/// </summary>
		public event TElSFTPSimpleServerRequestAttributes2Event OnSFTPRequestAttributes2
		{
			add { FOnSFTPRequestAttributes2 = (TElSFTPSimpleServerRequestAttributes2Event)Delegate.Combine(FOnSFTPRequestAttributes2, value); }
			remove { FOnSFTPRequestAttributes2 = (TElSFTPSimpleServerRequestAttributes2Event)Delegate.Remove(FOnSFTPRequestAttributes2, value); }
		}

		public event TElSFTPServerSendEvent OnSFTPSend
		{
			add { FOnSFTPSend = (TElSFTPServerSendEvent)Delegate.Combine(FOnSFTPSend, value); }
			remove { FOnSFTPSend = (TElSFTPServerSendEvent)Delegate.Remove(FOnSFTPSend, value); }
		}

		public event TElSFTPServerBeforeSetAttributesEvent OnSFTPBeforeSetAttributes
		{
			add { FOnSFTPBeforeSetAttributes = (TElSFTPServerBeforeSetAttributesEvent)Delegate.Combine(FOnSFTPBeforeSetAttributes, value); }
			remove { FOnSFTPBeforeSetAttributes = (TElSFTPServerBeforeSetAttributesEvent)Delegate.Remove(FOnSFTPBeforeSetAttributes, value); }
		}

		public event TElSFTPServerSetAttributesEvent OnSFTPSetAttributes
		{
			add { FOnSFTPSetAttributes = (TElSFTPServerSetAttributesEvent)Delegate.Combine(FOnSFTPSetAttributes, value); }
			remove { FOnSFTPSetAttributes = (TElSFTPServerSetAttributesEvent)Delegate.Remove(FOnSFTPSetAttributes, value); }
		}

		public event TElSFTPServerSetAttributesResultEvent OnSFTPSetAttributesResult
		{
			add { FOnSFTPSetAttributesResult = (TElSFTPServerSetAttributesResultEvent)Delegate.Combine(FOnSFTPSetAttributesResult, value); }
			remove { FOnSFTPSetAttributesResult = (TElSFTPServerSetAttributesResultEvent)Delegate.Remove(FOnSFTPSetAttributesResult, value); }
		}

		/// <summary>
		/// Kept in its own field, apart from FOnSFTPSetAttributes. Attaching to one of these two
		/// events leaves the other's list unchanged.
		/// </summary>
		public event TElSFTPServerSetAttributes2Event OnSFTPSetAttributes2
		{
			add { FOnSFTPSetAttributes2 = (TElSFTPServerSetAttributes2Event)Delegate.Combine(FOnSFTPSetAttributes2, value); }
			remove { FOnSFTPSetAttributes2 = (TElSFTPServerSetAttributes2Event)Delegate.Remove(FOnSFTPSetAttributes2, value); }
		}

		public event TElSFTPServerTextSeekEvent OnSFTPTextSeek
		{
			add { FOnSFTPTextSeek = (TElSFTPServerTextSeekEvent)Delegate.Combine(FOnSFTPTextSeek, value); }
			remove { FOnSFTPTextSeek = (TElSFTPServerTextSeekEvent)Delegate.Remove(FOnSFTPTextSeek, value); }
		}

		public event TElSFTPSimpleServerWriteEvent OnSFTPWriteFile
		{
			add { FOnSFTPWriteFile = (TElSFTPSimpleServerWriteEvent)Delegate.Combine(FOnSFTPWriteFile, value); }
			remove { FOnSFTPWriteFile = (TElSFTPSimpleServerWriteEvent)Delegate.Remove(FOnSFTPWriteFile, value); }
		}

		public event TElSFTPSimpleServerWriteResultEvent OnSFTPWriteFileResult
		{
			add { FOnSFTPWriteFileResult = (TElSFTPSimpleServerWriteResultEvent)Delegate.Combine(FOnSFTPWriteFileResult, value); }
			remove { FOnSFTPWriteFileResult = (TElSFTPSimpleServerWriteResultEvent)Delegate.Remove(FOnSFTPWriteFileResult, value); }
		}

		public event TElSFTPServerExtendedRequestEvent OnSFTPExtendedRequest
		{
			add { FOnSFTPExtendedRequest = (TElSFTPServerExtendedRequestEvent)Delegate.Combine(FOnSFTPExtendedRequest, value); }
			remove { FOnSFTPExtendedRequest = (TElSFTPServerExtendedRequestEvent)Delegate.Remove(FOnSFTPExtendedRequest, value); }
		}

		public event TElSftpServerVersionChangeEvent OnSFTPVersionChange
		{
			add { FOnSFTPVersionChange = (TElSftpServerVersionChangeEvent)Delegate.Combine(FOnSFTPVersionChange, value); }
			remove { FOnSFTPVersionChange = (TElSftpServerVersionChangeEvent)Delegate.Remove(FOnSFTPVersionChange, value); }
		}

		public event TElSFTPServerSendVendorIDEvent OnSFTPSendVendorID
		{
			add { FOnSFTPSendVendorID = (TElSFTPServerSendVendorIDEvent)Delegate.Combine(FOnSFTPSendVendorID, value); }
			remove { FOnSFTPSendVendorID = (TElSFTPServerSendVendorIDEvent)Delegate.Remove(FOnSFTPSendVendorID, value); }
		}

		public event TElSFTPServerRequestFileHashEvent OnSFTPRequestFileHash
		{
			add { FOnSFTPRequestFileHash = (TElSFTPServerRequestFileHashEvent)Delegate.Combine(FOnSFTPRequestFileHash, value); }
			remove { FOnSFTPRequestFileHash = (TElSFTPServerRequestFileHashEvent)Delegate.Remove(FOnSFTPRequestFileHash, value); }
		}

		public event TElSFTPServerRequestFileHashByHandleEvent OnSFTPRequestFileHashByHandle
		{
			add { FOnSFTPRequestFileHashByHandle = (TElSFTPServerRequestFileHashByHandleEvent)Delegate.Combine(FOnSFTPRequestFileHashByHandle, value); }
			remove { FOnSFTPRequestFileHashByHandle = (TElSFTPServerRequestFileHashByHandleEvent)Delegate.Remove(FOnSFTPRequestFileHashByHandle, value); }
		}

		public event TElSFTPServerRequestAvailableSpaceEvent OnSFTPRequestAvailableSpace
		{
			add { FOnSFTPRequestAvailableSpace = (TElSFTPServerRequestAvailableSpaceEvent)Delegate.Combine(FOnSFTPRequestAvailableSpace, value); }
			remove { FOnSFTPRequestAvailableSpace = (TElSFTPServerRequestAvailableSpaceEvent)Delegate.Remove(FOnSFTPRequestAvailableSpace, value); }
		}

		public event TElSFTPServerRequestHomeDirectoryEvent OnSFTPRequestHomeDirectory
		{
			add { FOnSFTPRequestHomeDirectory = (TElSFTPServerRequestHomeDirectoryEvent)Delegate.Combine(FOnSFTPRequestHomeDirectory, value); }
			remove { FOnSFTPRequestHomeDirectory = (TElSFTPServerRequestHomeDirectoryEvent)Delegate.Remove(FOnSFTPRequestHomeDirectory, value); }
		}

		public event TElSFTPServerRequestStatVFSEvent OnSFTPRequestStatVFS
		{
			add { FOnSFTPRequestStatVFS = (TElSFTPServerRequestStatVFSEvent)Delegate.Combine(FOnSFTPRequestStatVFS, value); }
			remove { FOnSFTPRequestStatVFS = (TElSFTPServerRequestStatVFSEvent)Delegate.Remove(FOnSFTPRequestStatVFS, value); }
		}

		public event TElSFTPServerCopyRemoteFileEvent OnSFTPCopyRemoteFile
		{
			add { FOnSFTPCopyRemoteFile = (TElSFTPServerCopyRemoteFileEvent)Delegate.Combine(FOnSFTPCopyRemoteFile, value); }
			remove { FOnSFTPCopyRemoteFile = (TElSFTPServerCopyRemoteFileEvent)Delegate.Remove(FOnSFTPCopyRemoteFile, value); }
		}

		public event TElSFTPServerCopyRemoteDataEvent OnSFTPCopyRemoteData
		{
			add { FOnSFTPCopyRemoteData = (TElSFTPServerCopyRemoteDataEvent)Delegate.Combine(FOnSFTPCopyRemoteData, value); }
			remove { FOnSFTPCopyRemoteData = (TElSFTPServerCopyRemoteDataEvent)Delegate.Remove(FOnSFTPCopyRemoteData, value); }
		}

		/// <summary>
		/// OnSFTPMakeTempFolder and OnSFTPRequestTempFolder accept the same delegate type. One
		/// method can serve both, but it must be added to each event separately.
		/// </summary>
		public event TElSFTPServerReturnPathEvent OnSFTPMakeTempFolder
		{
			add { FOnSFTPMakeTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Combine(FOnSFTPMakeTempFolder, value); }
			remove { FOnSFTPMakeTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Remove(FOnSFTPMakeTempFolder, value); }
		}

		public event TElSFTPServerReturnPathEvent OnSFTPRequestTempFolder
		{
			add { FOnSFTPRequestTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Combine(FOnSFTPRequestTempFolder, value); }
			remove { FOnSFTPRequestTempFolder = (TElSFTPServerReturnPathEvent)Delegate.Remove(FOnSFTPRequestTempFolder, value); }
		}

		public event TElSFTPServerBeforeCreateDirectoryEvent OnSFTPBeforeCreateDirectory
		{
			add { FOnSFTPBeforeCreateDirectory = (TElSFTPServerBeforeCreateDirectoryEvent)Delegate.Combine(FOnSFTPBeforeCreateDirectory, value); }
			remove { FOnSFTPBeforeCreateDirectory = (TElSFTPServerBeforeCreateDirectoryEvent)Delegate.Remove(FOnSFTPBeforeCreateDirectory, value); }
		}

		public event TElSFTPServerCreateDirectoryResultEvent OnSFTPCreateDirectoryResult
		{
			add { FOnSFTPCreateDirectoryResult = (TElSFTPServerCreateDirectoryResultEvent)Delegate.Combine(FOnSFTPCreateDirectoryResult, value); }
			remove { FOnSFTPCreateDirectoryResult = (TElSFTPServerCreateDirectoryResultEvent)Delegate.Remove(FOnSFTPCreateDirectoryResult, value); }
		}

		/// <summary>
		/// This event and its result counterpart OnSFTPOpenFileResult write two separate fields.
		/// Each needs its own handler.
		/// </summary>
		public event TElSFTPServerBeforeOpenFileEvent OnSFTPBeforeOpenFile
		{
			add { FOnSFTPBeforeOpenFile = (TElSFTPServerBeforeOpenFileEvent)Delegate.Combine(FOnSFTPBeforeOpenFile, value); }
			remove { FOnSFTPBeforeOpenFile = (TElSFTPServerBeforeOpenFileEvent)Delegate.Remove(FOnSFTPBeforeOpenFile, value); }
		}

		public event TElSFTPServerOpenFileResultEvent OnSFTPOpenFileResult
		{
			add { FOnSFTPOpenFileResult = (TElSFTPServerOpenFileResultEvent)Delegate.Combine(FOnSFTPOpenFileResult, value); }
			remove { FOnSFTPOpenFileResult = (TElSFTPServerOpenFileResultEvent)Delegate.Remove(FOnSFTPOpenFileResult, value); }
		}

		public event TElSFTPServerBeforeRemoveEvent OnSFTPBeforeRemove
		{
			add { FOnSFTPBeforeRemove = (TElSFTPServerBeforeRemoveEvent)Delegate.Combine(FOnSFTPBeforeRemove, value); }
			remove { FOnSFTPBeforeRemove = (TElSFTPServerBeforeRemoveEvent)Delegate.Remove(FOnSFTPBeforeRemove, value); }
		}

		public event TElSFTPServerRemoveResultEvent OnSFTPRemoveResult
		{
			add { FOnSFTPRemoveResult = (TElSFTPServerRemoveResultEvent)Delegate.Combine(FOnSFTPRemoveResult, value); }
			remove { FOnSFTPRemoveResult = (TElSFTPServerRemoveResultEvent)Delegate.Remove(FOnSFTPRemoveResult, value); }
		}

		public event TElSFTPServerBeforeRenameFileEvent OnSFTPBeforeRenameFile
		{
			add { FOnSFTPBeforeRenameFile = (TElSFTPServerBeforeRenameFileEvent)Delegate.Combine(FOnSFTPBeforeRenameFile, value); }
			remove { FOnSFTPBeforeRenameFile = (TElSFTPServerBeforeRenameFileEvent)Delegate.Remove(FOnSFTPBeforeRenameFile, value); }
		}

		public event TElSFTPServerRenameFileResultEvent OnSFTPRenameFileResult
		{
			add { FOnSFTPRenameFileResult = (TElSFTPServerRenameFileResultEvent)Delegate.Combine(FOnSFTPRenameFileResult, value); }
			remove { FOnSFTPRenameFileResult = (TElSFTPServerRenameFileResultEvent)Delegate.Remove(FOnSFTPRenameFileResult, value); }
		}

		public event TElSFTPServerBeforeCopyRemoteFileEvent OnSFTPBeforeCopyRemoteFile
		{
			add { FOnSFTPBeforeCopyRemoteFile = (TElSFTPServerBeforeCopyRemoteFileEvent)Delegate.Combine(FOnSFTPBeforeCopyRemoteFile, value); }
			remove { FOnSFTPBeforeCopyRemoteFile = (TElSFTPServerBeforeCopyRemoteFileEvent)Delegate.Remove(FOnSFTPBeforeCopyRemoteFile, value); }
		}

		public event TElSFTPServerCopyRemoteFileResultEvent OnSFTPCopyRemoteFileResult
		{
			add { FOnSFTPCopyRemoteFileResult = (TElSFTPServerCopyRemoteFileResultEvent)Delegate.Combine(FOnSFTPCopyRemoteFileResult, value); }
			remove { FOnSFTPCopyRemoteFileResult = (TElSFTPServerCopyRemoteFileResultEvent)Delegate.Remove(FOnSFTPCopyRemoteFileResult, value); }
		}

		/// <summary>
		/// Like every other event here, there is no locking around the read-combine-write of the
		/// field. Each add or remove is a plain field update.
		/// </summary>
		public event TElSFTPServerCloseHandleResultEvent OnSFTPCloseHandleResult
		{
			add { FOnSFTPCloseHandleResult = (TElSFTPServerCloseHandleResultEvent)Delegate.Combine(FOnSFTPCloseHandleResult, value); }
			remove { FOnSFTPCloseHandleResult = (TElSFTPServerCloseHandleResultEvent)Delegate.Remove(FOnSFTPCloseHandleResult, value); }
		}

		/// <summary>
		/// Combined like the SFTP events above. When several handlers are attached to a multicast
		/// delegate, a return value comes from the last handler invoked. If the delegate type has
		/// out or ref parameters, they end with whatever the last handler left in them.
		/// </summary>
		public event TSBSimpleSFTPServerGetServerObjectEvent OnGetServerObject
		{
			add { FOnGetServerObject = (TSBSimpleSFTPServerGetServerObjectEvent)Delegate.Combine(FOnGetServerObject, value); }
			remove { FOnGetServerObject = (TSBSimpleSFTPServerGetServerObjectEvent)Delegate.Remove(FOnGetServerObject, value); }
		}
	}
}
