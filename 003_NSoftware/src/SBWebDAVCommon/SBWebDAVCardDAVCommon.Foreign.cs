using System;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using SBStrUtils;
using SBDumper;
using SBDiskFSAdapter;
using SBCustomFSAdapter;
using SBTypes;
using SBTimer;
using SBTCPServer;
using SBHTTPSServer;
using SBSSLServer;
using SBLists;
using SBWebDAVCommon;

namespace SBWebDAVServer{
public class TElSimpleWebDAVServer : TElSimpleSSLServer
{
	protected internal string FAuthRealm;
	protected internal bool FAuthBasic;
	protected internal bool FAuthDigest;
	protected internal int FAuthDigestExpire;
	protected internal TElDiskFileSystemAdapter FDefaultFSAdapter;
	protected internal TElCustomFileSystemAdapter FFSAdapter;
	protected internal TElCustomFileSystemAdapter FMetaFSAdapter;
	protected internal TElCustomFileSystemAdapter FDefaultMetaFSAdapter;
	protected internal TElHTTPSUsers FUsers;
	protected internal long FDefaultLockTimeout;
	protected internal bool FAllowInfinity;
	protected internal bool FPublishExclusiveLocks;
	protected internal bool FPublishSharedLocks;
	protected internal TElWebDAVCustomLockList FLockList;
	protected internal TElWebDAVCustomLockList FDefaultLockList;
	protected internal TElWebDAVCustomResourceStorage FResourceStorage;
	protected internal bool FDeleteWithProperties;
	protected internal TElTimer FMetaFlushTimer;
	protected internal TSBSimpleHTTPSServerAuthAttemptEvent FOnAuthAttempt;
	protected internal TSBSimpleWebDAVQueryQuotaEvent FOnQueryQuota;
	protected internal TSBSimpleWebDAVBeforeRequestEvent FOnBeforeRequest;
	protected internal string GetDocumentRoot()
	{
		TElSimpleWebDAVServer _self = this;
		// DocumentRoot and MetadataRoot read and write BasePath on whichever adapter is current.
		// Setting a root before swapping adapters leaves the new adapter with its own BasePath.
		string Value = ((TElCustomFileSystemAdapter)(_self.CurrentFSAdapter())).BasePath;
		return Value;
	}
	
	protected internal void  SetDocumentRoot(string Value)
	{
		TElSimpleWebDAVServer _self = this;
		((TElCustomFileSystemAdapter)(_self.CurrentFSAdapter())).BasePath = Value;
	}
	
	protected internal string GetMetadataRoot()
	{
		TElSimpleWebDAVServer _self = this;
		string Value = ((TElCustomFileSystemAdapter)(_self.CurrentMetaFSAdapter())).BasePath;
		return Value;
	}
	
	protected internal void  SetMetadataRoot(string Value)
	{
		TElSimpleWebDAVServer _self = this;
		((TElCustomFileSystemAdapter)(_self.CurrentMetaFSAdapter())).BasePath = Value;
	}
	
	protected internal void  SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
	{
		FFSAdapter = Value;
		if (FResourceStorage is TElWebDAVDiskResourceStorage)
			(FResourceStorage as TElWebDAVDiskResourceStorage).FSAdapter = Value;
	}
	
	protected internal void  SetMetaFileSystemAdapter(TElCustomFileSystemAdapter Value)
	{
		FMetaFSAdapter = Value;
		if (FResourceStorage is TElWebDAVDiskResourceStorage)
			(FResourceStorage as TElWebDAVDiskResourceStorage).MetaFSAdapter = Value;
	}
	
	protected internal void  SetLockList(TElWebDAVCustomLockList Value)
	{
		FLockList = Value;
	}
	
	protected internal int GetMetadataFlushTimeout()
	{
		int Result = FMetaFlushTimer.Interval;
		return Result;
	}
	
	protected internal void  SetMetadataFlushTimeout(int Value)
	{
		FMetaFlushTimer.Interval = Value;
	}
	
	/// <summary>
	/// The custom adapter takes priority. The default adapter is used only while no custom one has
	/// been assigned, so assigning null goes back to the default.
	/// </summary>
	protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
	{
		TElCustomFileSystemAdapter result;
		if (FFSAdapter == null)
		{
			result = FDefaultFSAdapter;
		}
		else
		{
			result = FFSAdapter;
		}

		return result;
	}	// CurrentFSAdapter
	
	protected internal TElCustomFileSystemAdapter CurrentMetaFSAdapter()
	{
		TElCustomFileSystemAdapter result;
		if (FMetaFSAdapter == null)
		{
			result = FDefaultMetaFSAdapter;
		}
		else
		{
			result = FMetaFSAdapter;
		}

		return result;
	}	// CurrentMetaFSAdapter
	
	protected internal TElWebDAVCustomLockList CurrentLockList()
	{
		TElWebDAVCustomLockList result;
		if (FLockList == null)
		{
			result = FDefaultLockList;
		}
		else
		{
			result = FLockList;
		}

		return result;
	}	// CurrentLockList
	
	protected internal override TElTCPServerClientThread CreateSessionThread()
	{
		TElTCPServerClientThread result = new TElSimpleWebDAVServerThread();
		return result;
	}
	
	protected internal override void  SetActive(bool Value)
	{
		TElSimpleWebDAVServer _self = this;
		// Activation requires both roots to be non-empty and different from each other, so
		// metadata is not written into the served document tree. Deactivation is never blocked by
		// this check.
		if (Value && (String.IsNullOrEmpty(_self.DocumentRoot) || String.IsNullOrEmpty(_self.MetadataRoot) || SBStrUtils.__Global.StringEquals(_self.DocumentRoot, _self.MetadataRoot)))
			throw new SBWebDAVCommon.EElWebDAVServerError("Both documents and metadata folders should be set and should not be equal");
		// The flush timer follows the active state, and DoFlushMetadata also skips work while the
		// server is inactive.
		FMetaFlushTimer.Enabled = Value;
		base.SetActive(Value);
	}	// SetActive
	
	protected internal void  DoFlushMetadata(object Sender)
	{
		TElSimpleWebDAVServer _self = this;
		if (_self.Active)
		{
			_self.FlushMetadata();
		}
	}	// DoFlushMetadata
	
	protected internal void  DoWriteFileTag(object Sender, string Path, string TagName, string TagValue, ref int ResultCode)
	{
		// The trailing slash is removed so that collection paths with and without a slash resolve
		// to the same metadata entry.
		FResourceStorage.Write(SBWebDAVCommon.__Global.URLRemoveSlash(Path), TagName, TagValue);
		ResultCode = 0;
	}	// DoWriteFileTag
	
	protected internal void  DoReadFileTag(object Sender, string Path, string TagName, ref string TagValue, ref int ResultCode)
	{
		if (FResourceStorage.Read(SBWebDAVCommon.__Global.URLRemoveSlash(Path), TagName, ref TagValue))
		{
			ResultCode = 0;
		}
		else
		{
			// A non-zero code signals that the tag is absent. Write and delete always report 0.
			ResultCode = 103454;
		}

	}	// DoReadFileTag
	
	protected internal void  DoDeleteFileTag(object Sender, string Path, string TagName, ref int ResultCode)
	{
		FResourceStorage.Delete(SBWebDAVCommon.__Global.URLRemoveSlash(Path), TagName);
		ResultCode = 0;
	}	// DoDeleteFileTag
	
	public TElSimpleWebDAVServer()
	{
		TElSimpleWebDAVServer _self = this;
		FAuthRealm = "ZalreNo WebDAV Server";
		FAuthBasic = false;
		FAuthDigest = false;
		FAuthDigestExpire = 20;
		// The default lock timeout is kept as a long because its value does not fit in an int.
		FDefaultLockTimeout = 4100000000L;
		FAllowInfinity = false;
		FPublishExclusiveLocks = true;
		FPublishSharedLocks = true;
		FDeleteWithProperties = false;
		FFSAdapter = null;
		FMetaFSAdapter = null;
		FLockList = null;
		FDefaultLockList = new TElWebDAVMemoryLockList();
		FUsers = new SBHTTPSServer.TElHTTPSUsers(_self);
		FUsers.AuthRealm = FAuthRealm;
		FDefaultFSAdapter = new TElDiskFileSystemAdapter();
		FDefaultMetaFSAdapter = new TElDiskFileSystemAdapter();
		// Only the default document adapter forwards file tags to the resource storage. A custom
		// adapter set through FileSystemAdapter does not get these handlers wired to it here.
		FDefaultFSAdapter.OnWriteFileTag += new SBDiskFSAdapter.TElVFSWriteFileTagEvent(this.DoWriteFileTag);
		FDefaultFSAdapter.OnReadFileTag += new SBDiskFSAdapter.TElVFSReadFileTagEvent(this.DoReadFileTag);
		FDefaultFSAdapter.OnDeleteFileTag += new SBDiskFSAdapter.TElVFSDeleteFileTagEvent(this.DoDeleteFileTag);
		// The storage is built from the default adapters because the custom ones are still null at
		// this point. The FileSystemAdapter and MetaFileSystemAdapter setters later pass
		// replacements on to it.
		FResourceStorage = new TElWebDAVDiskResourceStorage(_self.CurrentFSAdapter(), _self.CurrentMetaFSAdapter());
		FMetaFlushTimer = new TElTimer();
		// The timer stops when the server is destroyed and is freed before the adapters and
		// storage it flushes.
		FMetaFlushTimer.RecreateThreads = true;
		// The interval is in milliseconds. The default of 600000 flushes metadata every 10
		// minutes.
		FMetaFlushTimer.Interval = 600000;
		FMetaFlushTimer.OnTimer += new SBTypes.TNotifyEvent(this.DoFlushMetadata);
	}	// Create
	
	public override void  Destroy()
	{
		// The timer is disabled before freeing so that a tick cannot flush a resource storage that
		// is already being freed. Custom adapters and lock lists belong to the caller and are not
		// freed here.
		FMetaFlushTimer.Enabled = false;
		object t_Object;
		t_Object = FMetaFlushTimer;
		SBUtils.__Global.FreeAndNil(ref t_Object);
		FMetaFlushTimer = (TElTimer) t_Object;
		t_Object = FUsers;
		SBUtils.__Global.FreeAndNil(ref t_Object);
		FUsers = (TElHTTPSUsers) t_Object;
		t_Object = FDefaultFSAdapter;
		SBUtils.__Global.FreeAndNil(ref t_Object);
		FDefaultFSAdapter = (TElDiskFileSystemAdapter) t_Object;
		t_Object = FDefaultMetaFSAdapter;
		SBUtils.__Global.FreeAndNil(ref t_Object);
		FDefaultMetaFSAdapter = (TElCustomFileSystemAdapter) t_Object;
		t_Object = FDefaultLockList;
		SBUtils.__Global.FreeAndNil(ref t_Object);
		FDefaultLockList = (TElWebDAVCustomLockList) t_Object;
		t_Object = FResourceStorage;
		SBUtils.__Global.FreeAndNil(ref t_Object);
		FResourceStorage = (TElWebDAVCustomResourceStorage) t_Object;
		SBUtils.__Global.ReleaseString(ref FAuthRealm);
		base.Destroy();
	}	// Destroy
	
	public void  FlushMetadata()
	{
		if (FResourceStorage != null)
		{
			FResourceStorage.Flush();
		}

	}	// FlushMetadata
	
	public string DocumentRoot
	{
		get
		{
			TElSimpleWebDAVServer _self = this;
			string result;
			result = _self.GetDocumentRoot();
			return result;
		}

		set
		{
			TElSimpleWebDAVServer _self = this;
			_self.SetDocumentRoot(value);
		}

	}

	public string MetadataRoot
	{
		get
		{
			TElSimpleWebDAVServer _self = this;
			string result;
			result = _self.GetMetadataRoot();
			return result;
		}
		
		set
		{
			TElSimpleWebDAVServer _self = this;
			_self.SetMetadataRoot(value);
		}
		
	}

	public TElCustomFileSystemAdapter FileSystemAdapter
	{
		get
		{
			return FFSAdapter;
		}
		
		set
		{
			TElSimpleWebDAVServer _self = this;
			_self.SetFileSystemAdapter(value);
		}
		
	}

	public TElCustomFileSystemAdapter MetaFileSystemAdapter
	{
		get
		{
			return FMetaFSAdapter;
		}
		
		set
		{
			TElSimpleWebDAVServer _self = this;
			_self.SetMetaFileSystemAdapter(value);
		}
		
	}

	public TElHTTPSUsers Users
	{
		get
		{
			return FUsers;
		}
	}

	public TElWebDAVCustomLockList LockList
	{
		get
		{
			return FLockList;
		}
		
		set
		{
			TElSimpleWebDAVServer _self = this;
			_self.SetLockList(value);
		}
		
	}
	
	public string AuthRealm
	{
		get
		{
			return FAuthRealm;
		}
		
		set
		{
			FAuthRealm = value;
		}
		
	}
	
	public bool AuthBasic
	{
		get
		{
			return FAuthBasic;
		}
		
		set
		{
			FAuthBasic = value;
		}
		
	}
	
	public bool AuthDigest
	{
		get
		{
			return FAuthDigest;
		}
		
		set
		{
			FAuthDigest = value;
		}
		
	}
	
	public int AuthDigestExpire
	{
		get
		{
			return FAuthDigestExpire;
		}
		
		set
		{
			FAuthDigestExpire = value;
		}
		
	}
	
	public long DefaultLockTimeout
	{
		get
		{
			return FDefaultLockTimeout;
		}
		
		set
		{
			FDefaultLockTimeout = value;
		}
		
	}
	
	public bool AllowInfinity
	{
		get
		{
			return FAllowInfinity;
		}
		
		set
		{
			FAllowInfinity = value;
		}
		
	}
	
	public bool PublishExclusiveLocks
	{
		get
		{
			return FPublishExclusiveLocks;
		}
		
		set
		{
			FPublishExclusiveLocks = value;
		}
		
	}
	
	public bool PublishSharedLocks
	{
		get
		{
			return FPublishSharedLocks;
		}
		
		set
		{
			FPublishSharedLocks = value;
		}
		
	}
	
	public bool DeleteWithProperties
	{
		get
		{
			return FDeleteWithProperties;
		}
		
		set
		{
			FDeleteWithProperties = value;
		}
		
	}
	
	public int MetadataFlushTimeout
	{
		get
		{
			TElSimpleWebDAVServer _self = this;
			int result;
			result = _self.GetMetadataFlushTimeout();
			return result;
		}

		set
		{
			TElSimpleWebDAVServer _self = this;
			_self.SetMetadataFlushTimeout(value);
		}

	}

	public event TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt
	{
		add
		{
			FOnAuthAttempt = (TSBSimpleHTTPSServerAuthAttemptEvent)System.Delegate.Combine(FOnAuthAttempt, value);
		}
		remove
		{
			FOnAuthAttempt = (TSBSimpleHTTPSServerAuthAttemptEvent)System.Delegate.Remove(FOnAuthAttempt, value);
		}
	}

	public event TSBSimpleWebDAVQueryQuotaEvent OnQueryQuota
	{
		add
		{
			FOnQueryQuota = (TSBSimpleWebDAVQueryQuotaEvent)System.Delegate.Combine(FOnQueryQuota, value);
		}
		remove
		{
			FOnQueryQuota = (TSBSimpleWebDAVQueryQuotaEvent)System.Delegate.Remove(FOnQueryQuota, value);
		}
	}

	public event TSBSimpleWebDAVBeforeRequestEvent OnBeforeRequest
	{
		add
		{
			FOnBeforeRequest = (TSBSimpleWebDAVBeforeRequestEvent)System.Delegate.Combine(FOnBeforeRequest, value);
		}
		remove
		{
			FOnBeforeRequest = (TSBSimpleWebDAVBeforeRequestEvent)System.Delegate.Remove(FOnBeforeRequest, value);
		}
	}
}	// TElSimpleWebDAVServer

public class __Global
{
	
	public const TSBWebDAVPropfindMode
		pfmProp = TSBWebDAVPropfindMode.pfmProp,
		pfmPropname = TSBWebDAVPropfindMode.pfmPropname,
		pfmAllprop = TSBWebDAVPropfindMode.pfmAllprop;
	public const TSBWebDAVIfListType
		ltNoTagged = TSBWebDAVIfListType.ltNoTagged,
		ltTagged = TSBWebDAVIfListType.ltTagged,
		ltUnknown = TSBWebDAVIfListType.ltUnknown;
	public const TSBWebDAVIfStateType
		stLockToken = TSBWebDAVIfStateType.stLockToken,
		stEtag = TSBWebDAVIfStateType.stEtag;
	public const TSBWebDAVFileOpenMode
		wdfmOpenRead = TSBWebDAVFileOpenMode.wdfmOpenRead,
		wdfmOpenWrite = TSBWebDAVFileOpenMode.wdfmOpenWrite;
	public const string SServerName = "WebDAV Server";
	public const string SAllowHeader = "Allow: OPTIONS,PUT,POST,GET,HEAD,DELETE,PROPFIND,PROPPATCH,COPY,MOVE,LOCK,UNLOCK";
	public const string SMsHeader = "MS-Author-Via: DAV";
	public const string SXMLContentType = "application/xml";
	public const string SDAV12Header = "DAV: 1,2,3";
	public const string SDAV1Header = "DAV: 1,3";
	public const string SACLHeader = ",access-control";
	public const string SCardDAVHeader = ",addressbook";
	public const string SCalDAVHeader = ",calendar-access";
	public const string SExtendedMkColHeader = "DAV: extended-mkcol";
	public const string SAllowACLHeader = ",REPORT,ACL";
	public const string SAllowCalDAVHeader = ",MKCALENDAR";
	public const string SDirContentType = "httpd/unix-directory";
	public const string SLockTokenPrefix = "opaquelocktoken";
	public const string SSerializeName = "WebDAVBlackbox";
	public const string SSerializeNS = "http://www.vendor.example/";
	public const string SLangEn = "en";
	public const string SWriteProperties = "Write properties";
	public const string SWriteResourceContent = "Write resource content";
	public const string SWriteACL = "Write ACL";
	public const string SBind = "Bind";
	public const string SUnbind = "Unbind";
	public const string SReadACL = "Read ACL";
	public const string SReadCurrentUserPrivilegeSetProperty = "Read current user privilege set property";
	public const string SUnlockResource = "Unlock resource";
	public const string SReadAnyObject = "Read any object";
	public const string SWriteAnyObject = "Write any object";
	public const string SAnyOperation = "Any operation";
	public const short
		wdpWriteProps = 1,
		wdpWriteContent = 2,
		wdpWriteACL = 4,
		wdpBind = 8,
		wdpUnbind = 16,
		wdpReadACL = 32,
		wdpReadCurrUserPrivilegeSet = 64,
		wdpUnlock = 128;
	public const int wdpCalReadFreeBusy = 0x100;
	public static short wdpRead;
	public static short wdpWrite;
	public static short wdpAll;


	/// <summary>
	/// Returns the first lock whose token matches exactly (case-sensitive), or null when none does.
	/// Every item must be a TElWebDAVLock, otherwise the cast yields null and reading Token throws.
	/// </summary>
	public static SBWebDAVCommon.TElWebDAVLock FindLockInList(SBLists.ArrayList List, string Token)
	{
		SBWebDAVCommon.TElWebDAVLock result = null;
		int I;
		for (I = 0; I <= List.Count - 1; I++)
		{
			if ((List[I] as SBWebDAVCommon.TElWebDAVLock).Token == Token)
			{
				result = List[I] as SBWebDAVCommon.TElWebDAVLock;
				return result;

			}

		}

		return result;
	}	// FindLockInList

	public static void  Initialize()
	{
		InternalInitialize();
	}
internal static int SlashCount(string S)
{
	int result;
	int I;
	result = 0;
	// A null string counts zero slashes instead of throwing.
	for (I = 0; I <= (S == null ? 0 : S.Length) - 1; I++)
	{
		if (S[I] == '/')
		{
			result++;
		}

	}

	return result;
}	// SlashCount

internal static bool RangePresent(SBHTTPSServer.TElHTTPServerRequestParams RequestParams)
{
	bool result = RequestParams.AcceptRanges.RangeCount > 0;
	return result;
}

internal static bool ContentRangePresent(SBHTTPSServer.TElHTTPServerRequestParams RequestParams)
{
	// -1 in ContentRangeStart means no Content-Range header was present.
	bool result = RequestParams.ContentRangeStart > -1;
	return result;
}

internal static bool CheckRange(SBHTTPSServer.TElHTTPServerRequestParams RequestParams, long Len)
{
	bool result = true;
	long StartPos, EndPos;
	if (RequestParams.AcceptRanges.RangeCount > 0)
	{
		StartPos = RequestParams.AcceptRanges.get_RangeStart(0);
		EndPos = RequestParams.AcceptRanges[0];
		// Reject the range when both ends are the -2 marker, when a positive end is not below Len,
		// when a positive start comes with an end not below Len, or when start exceeds end.
		// Example: with Len 100, 0-99 passes and 0-100 fails.
		if ((StartPos == -2 && EndPos == -2) || ((EndPos > 0) && !(EndPos < Len)) || ((StartPos > 0) && !(EndPos < Len)) || ((StartPos >= 0) && (EndPos >= 0) && (StartPos > EndPos)))
		{
			result = false;
		}

	}

	return result;
}
internal static bool CheckContentRange(SBHTTPSServer.TElHTTPServerRequestParams RequestParams)
{
	bool result = true;
	// A range is valid only when end >= start. When a full size is given (not negative), end must
	// also be below it. Example: 0-99/100 passes and 0-100/100 fails. With no range (start of -1)
	// the check always passes.
	if (RequestParams.ContentRangeStart > -1 && (RequestParams.ContentRangeEnd < RequestParams.ContentRangeStart || (RequestParams.ContentRangeFullSize <= RequestParams.ContentRangeEnd && !(RequestParams.ContentRangeFullSize < 0))))
	{
		result = false;
	}

	return result;
}


internal static bool EmptyLockToken(string Token)
{
	bool result;
	// An empty or null token and the literal "(<>)" both count as no lock token.
	result = ((Token == null ? 0 : Token.Length) == 0) || (Token == "(<>)");
	return result;
}






/// <summary>
/// Maps an ACL privilege element name to its bit or aggregate value. An unknown name throws and
/// never maps to zero.
/// </summary>
internal static short StrToPrivilege(string S)
{
	short result;
	if (SBStrUtils.__Global.StringEquals(S, "write-properties"))
	{
		result = wdpWriteProps;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "write-content"))
	{
		result = wdpWriteContent;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "write-acl"))
	{
		result = wdpWriteACL;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "bind"))
	{
		result = wdpBind;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "unbind"))
	{
		result = wdpUnbind;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "read-acl"))
	{
		result = wdpReadACL;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "read-current-user-privilege-set"))
	{
		result = wdpReadCurrUserPrivilegeSet;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "unlock"))
	{
		result = wdpUnlock;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "read"))
	{
		result = wdpRead;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "write"))
	{
		result = wdpWrite;
	}
	else if (SBStrUtils.__Global.StringEquals(S, "all"))
	{
		result = wdpAll;
	}
	else
	{
		throw new SBWebDAVCommon.EElWebDAVError("Internal error");
	}

	return result;
}	// StrToPrivilege

/// <summary>
/// The checks go from single bits to aggregates. An exact single bit therefore maps to its own
/// name, and only the full aggregate values map to read, write or all. Any other combination
/// throws.
/// </summary>
internal static string PrivilegeToStr(short Privilege)
{
	string result;
	if (Privilege == wdpWriteProps)
	{
		result = "write-properties";
	}
	else if (Privilege == wdpWriteContent)
	{
		result = "write-content";
	}
	else if (Privilege == wdpWriteACL)
	{
		result = "write-acl";
	}
	else if (Privilege == wdpBind)
	{
		result = "bind";
	}
	else if (Privilege == wdpUnbind)
	{
		result = "unbind";
	}
	else if (Privilege == wdpReadACL)
	{
		result = "read-acl";
	}
	else if (Privilege == wdpReadCurrUserPrivilegeSet)
	{
		result = "read-current-user-privilege-set";
	}
	else if (Privilege == wdpUnlock)
	{
		result = "unlock";
	}
	else if (Privilege == wdpRead)
	{
		result = "read";
	}
	else if (Privilege == wdpWrite)
	{
		result = "write";
	}
	else if (Privilege == wdpAll)
	{
		result = "all";
	}
	else
	{
		throw new SBWebDAVCommon.EElWebDAVError("Internal error");
	}

	return result;
}	// PrivilegeToStr

/// <summary>
/// Collects the privileges set in Privileges, in a fixed order of groups (All, then Read, then
/// Write). Only the groups whose flag is set are included. The buffer has 10 slots, which covers
/// the 3+2+5 entries it can hold, and it is trimmed to the count actually found.
/// </summary>
internal static short[] PrivilegesArray(short Privileges, bool IncludeAll, bool IncludeRead, bool IncludeWrite)
{
	int I;
	short[] Result = default;
	Result = new short[10];
	I = 0;
	if (IncludeAll)
	{
		// The aggregate checks need every bit of the aggregate to be present, not just any one of
		// them. Since wdpRead includes 0x100, read-acl plus read-current-user-privilege-set alone
		// do not count as read.
		if ((Privileges & wdpRead) == wdpRead)
		{
			Result[I] = wdpRead;
			I++;
		}

		if ((Privileges & wdpWrite) == wdpWrite)
		{
			Result[I] = wdpWrite;
			I++;
		}

		if ((Privileges & wdpUnlock) == wdpUnlock)
		{
			Result[I] = wdpUnlock;
			I++;
		}

	}

	if (IncludeRead)
	{
		if ((Privileges & wdpReadACL) == wdpReadACL)
		{
			Result[I] = wdpReadACL;
			I++;
		}

		if ((Privileges & wdpReadCurrUserPrivilegeSet) == wdpReadCurrUserPrivilegeSet)
		{
			Result[I] = wdpReadCurrUserPrivilegeSet;
			I++;
		}

	}

	if (IncludeWrite)
	{
		if ((Privileges & wdpWriteProps) == wdpWriteProps)
		{
			Result[I] = wdpWriteProps;
			I++;
		}

		if ((Privileges & wdpWriteContent) == wdpWriteContent)
		{
			Result[I] = wdpWriteContent;
			I++;
		}

		if ((Privileges & wdpWriteACL) == wdpWriteACL)
		{
			Result[I] = wdpWriteACL;
			I++;
		}

		if ((Privileges & wdpBind) == wdpBind)
		{
			Result[I] = wdpBind;
			I++;
		}

		if ((Privileges & wdpUnbind) == wdpUnbind)
		{
			Result[I] = wdpUnbind;
			I++;
		}

	}

	SBUtils.__Global.SetLength(ref Result, I);
	return Result;
}	// PrivilegesArray
internal static void InternalInitialize()
{
	// wdpRead, wdpWrite and wdpAll start at zero and get their values only here, so Initialize
	// must run before StrToPrivilege, PrivilegeToStr or PrivilegesArray use them. Read works out
	// to 32|64|0x100 = 0x160 and Write to 1|2|4|8|16 = 31. All is 0x160|31|128 = 0x1FF.
	wdpRead = (short) (wdpReadACL | wdpReadCurrUserPrivilegeSet | wdpCalReadFreeBusy);
	wdpWrite = (short) (wdpWriteProps | wdpWriteContent | wdpWriteACL | wdpBind | wdpUnbind);
	wdpAll = (short) (wdpRead | wdpWrite | wdpUnlock);
}	// InternalInitialize
}
public class Unit : __Global
{
};
}
