/*
 * Holds SAML service provider state and support types. TElSAMLSPSession carries one user's
 * progress through the sign-on and logout exchanges: the current stage, outstanding request IDs,
 * name ID and session indexes. TElSAMLMemoryOneTimeUseCache keeps assertion ID and issue-instant
 * pairs in a list guarded by a shared-resource write lock. Add, Find and Clear each take that lock
 * and release it in a finally block, and Find reports whether an identical pair was already
 * stored. The remaining types are an error class, a document/response pair, the stored record, and
 * stage constants with a URL path helper.
 */
using System;
using SBX509;
using System.Threading;

using SBSSLServer;
using SBTypes;
using SBXMLCore;
using SBXMLSAMLProtocol;
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBArrayUtils;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBLists;
using SBSharedResource;
using SBStringList;
using SBThreading;

namespace SBSAMLServiceProvider
{
/// <summary>
/// Per-user SP session state; the constructor sets Stage to spsStart and empties every ID string.
/// </summary>
public class TElSAMLSPSession : TElSAMLSession
{
	private TSBSAMLSPStage FStage;
	private string FSAMLSession;
	private string FAuthnRequestID;
	private string FLogoutRequestID;
	private bool FSAMLCookieSet;
	private TElSAMLID FNameID;
	/// <summary>
	/// Created in the constructor and freed in Destroy; the property has only a getter, so callers
	/// change the list's contents but never replace the list.
	/// </summary>
	private TElStringList FSessionIndexes;
	private bool FRedirected;
	
	public TElSAMLSPSession() : base()
	{
		FSAMLSession = SBStrUtils.__Global.EmptyString;
		FAuthnRequestID = SBStrUtils.__Global.EmptyString;
		FLogoutRequestID = SBStrUtils.__Global.EmptyString;
		FSessionIndexes = new TElStringList();
		FStage = TSBSAMLSPStage.spsStart;
		FSAMLCookieSet = false;
		FRedirected = false;
	}
	
	/// <summary>
	/// Frees the strings, the index list and any assigned NameID. Whatever object was last given to
	/// NameID is freed here, so a caller must not free it separately.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSAMLSession);
		SBUtils.__Global.ReleaseString(ref FAuthnRequestID);
		SBUtils.__Global.ReleaseString(ref FLogoutRequestID);
		// FreeAndNil takes a ref object, and a ref argument must match the parameter type exactly,
		// so the field goes through an object local and is copied back.
		object indexesObj = FSessionIndexes;
		SBUtils.__Global.FreeAndNil(ref indexesObj);
		FSessionIndexes = (TElStringList)indexesObj;
		if (FNameID != null)
		{
			object nameIDObj = FNameID;
			SBUtils.__Global.FreeAndNil(ref nameIDObj);
			FNameID = (TElSAMLID)nameIDObj;
		}
		
		base.Destroy();
	}
	
	/// <summary>
	/// The base generates the session first; then SAMLSession is replaced by a new random string on
	/// every call.
	/// </summary>
	public override void Generate(int TTL)
	{
		base.Generate(TTL);
		FSAMLSession = SBXMLSAMLCore.__Global.RandomString();
	}
	
	public TSBSAMLSPStage Stage
	{
		get { return FStage; }
		set { FStage = value; }
	}
	
	public string SAMLSession
	{
		get { return FSAMLSession; }
		set { FSAMLSession = value; }
	}
	
	public string AuthnRequestID
	{
		get { return FAuthnRequestID; }
		set { FAuthnRequestID = value; }
	}
	
	public string LogoutRequestID
	{
		get { return FLogoutRequestID; }
		set { FLogoutRequestID = value; }
	}
	
	public bool SAMLCookieSet
	{
		get { return FSAMLCookieSet; }
		set { FSAMLCookieSet = value; }
	}
	
	public TElSAMLID NameID
	{
		get { return FNameID; }
		// The setter does not free a previous NameID, so the replaced object stays the caller's to
		// free.
		set { FNameID = value; }
	}
	
	public TElStringList SessionIndexes
	{
		get { return FSessionIndexes; }
	}
	
	public bool Redirected
	{
		get { return FRedirected; }
		set { FRedirected = value; }
	}
}

[SBTypes.PopulateAsyncMethods(true)]
public class TElSAMLMemoryOneTimeUseCache : TElSAMLCustomOneTimeUseCache
{
	/// <summary>
	/// FMtx guards FList and every record in it; FLockOwner holds the managed thread ID of the
	/// current holder, with 0 meaning none.
	/// </summary>
	protected TElSharedResource FMtx;
	protected ArrayList FList;
	private int FLockOwner;
	
	public TElSAMLMemoryOneTimeUseCache() : base()
	{
		FMtx = new TElSharedResource();
		FList = new ArrayList();
	}
	
	/// <summary>
	/// Takes the write lock through FMtx directly rather than Lock, then frees every record and the
	/// list. The mutex is freed in finally, so it is freed even if freeing a record throws.
	/// </summary>
	public override void Destroy()
	{
		FMtx.WaitToWrite();
		try
		{
			TElSAMLOneTimeUseRecord data;
			int i = 0;
			// With an empty list l_stop is -1 and the loop is skipped; with 3 records i runs 0, 1,
			// 2 and stops at 3.
			int l_stop = FList.Count - 1;
			if (i <= l_stop)
			{
				int l_stop_ = l_stop + 1;
				do
				{
					data = FList[i] as TElSAMLOneTimeUseRecord;
					object dataObj = data;
					SBUtils.__Global.FreeAndNil(ref dataObj);
					data = (TElSAMLOneTimeUseRecord)dataObj;
					i++;
				}
				while (i != l_stop_);
			}
			
			object listObj = FList;
			SBUtils.__Global.FreeAndNil(ref listObj);
			FList = (ArrayList)listObj;
		}
		finally
		{
			object mtxObj = FMtx;
			SBUtils.__Global.FreeAndNil(ref mtxObj);
			FMtx = (TElSharedResource)mtxObj;
		}
		
		base.Destroy();
	}
	
	/// <summary>
	/// FLocked makes Lock and Unlock non-reentrant: a second Lock by the holding thread does nothing,
	/// and one Unlock by it releases the lock whatever number of Lock calls came before.
	/// </summary>
	public override void Lock()
	{
		// If thread 5 holds the lock and calls Lock again, nothing happens. If thread 7 calls it,
		// thread 7 blocks in WaitToWrite until thread 5 reaches Done.
		if (!FLocked || FLockOwner != Thread.CurrentThread.ManagedThreadId)
		{
			FMtx.WaitToWrite();
			FLocked = true;
			FLockOwner = Thread.CurrentThread.ManagedThreadId;
		}
	}
	
	public override void Unlock()
	{
		// A call from a thread that is not the holder returns without releasing anything.
		if (FLocked && FLockOwner == Thread.CurrentThread.ManagedThreadId)
		{
			FLocked = false;
			FLockOwner = 0;
			FMtx.Done();
		}
	}
	
	/// <summary>
	/// Because Lock is not reentrant, a caller that already holds the lock loses it when Clear's
	/// own Unlock runs. The same applies to Add and Find.
	/// </summary>
	public override void Clear()
	{
		Lock();
		try
		{
			TElSAMLOneTimeUseRecord data;
			int i = 0;
			int l_stop = FList.Count - 1;
			if (i <= l_stop)
			{
				int l_stop_ = l_stop + 1;
				do
				{
					// Each record is freed before FList.Clear runs, since clearing the list alone
					// would not free the records.
					data = FList[i] as TElSAMLOneTimeUseRecord;
					object dataObj = data;
					SBUtils.__Global.FreeAndNil(ref dataObj);
					data = (TElSAMLOneTimeUseRecord)dataObj;
					i++;
				}
				while (i != l_stop_);
			}
			
			FList.Clear();
		}
		finally
		{
			Unlock();
		}
	}
	
	public override int Add(TElSAMLAssertionElement Assertion)
	{
		// The record is filled before the lock is taken, so the lock covers only the list append.
		TElSAMLOneTimeUseRecord rec = new TElSAMLOneTimeUseRecord();
		rec.ID = SBStrUtils.__Global.StringSubstring(Assertion.ID, 0);
		rec.IssueInstant = Assertion.IssueInstant;
		Lock();
		try
		{
			// Returns the new record's index in FList. No duplicate check is made: adding the same
			// assertion twice stores two records.
			return FList.Add(rec);
		}
		finally
		{
			Unlock();
		}
	}
	
	public override Boolean Find(TElSAMLAssertionElement Assertion)
	{
		int i;
		bool result = false;
		Lock();
		try
		{
			int l_stop = FList.Count - 1;
			i = 0;
			if (i <= l_stop)
			{
				int l_stop_ = l_stop + 1;
				do
				{
					// A match needs both an equal ID and a DateTimeCompare result of 0. A stored
					// record with the same ID but another IssueInstant does not match. The scan is
					// linear and stops at the first hit.
					if (SBStrUtils.__Global.StringEquals(Assertion.ID, (FList[i] as TElSAMLOneTimeUseRecord).ID) && SBUtils.__Global.DateTimeCompare(Assertion.IssueInstant, (FList[i] as TElSAMLOneTimeUseRecord).IssueInstant) == 0)
					{
						result = true;
						break;
					}
					
					i++;
				}
				while (i != l_stop_);
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}
}

/// <summary>
/// Every constructor passes its arguments unchanged to EElSAMLError, so the error code and
/// formatting behave exactly as in the base.
/// </summary>
public class EElSAMLSPError : EElSAMLError
{
	
	public EElSAMLSPError(string AMessage) : base(AMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElSAMLSPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Holds references to a document and a response; it has no Destroy, so it never frees them.
/// </summary>
public class TElSAMLRequestResult
{
	private TElXMLDOMDocument FDoc;
	private TElSAMLStatusResponseType FResponse;
	
	public TElSAMLRequestResult(TElXMLDOMDocument Doc, TElSAMLStatusResponseType Response)
	{
		FDoc = Doc;
		FResponse = Response;
	}
	
	public TElXMLDOMDocument Doc
	{
		get { return FDoc; }
	}
	
	public TElSAMLStatusResponseType Response
	{
		get { return FResponse; }
	}
}

/// <summary>
/// One entry in the one-time-use cache. Destroy releases only the ID string, since IssueInstant is
/// a value type.
/// </summary>
public class TElSAMLOneTimeUseRecord : TSBDisposableBase
{
	protected string FID;
	protected DateTime FIssueInstant;
	
	public TElSAMLOneTimeUseRecord()
	{
		FID = SBStrUtils.__Global.EmptyString;
	}
	
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FID);
		base.Destroy();
	}
	
	public string ID
	{
		get { return FID; }
		set { FID = value; }
	}
	
	public DateTime IssueInstant
	{
		get { return FIssueInstant; }
		set { FIssueInstant = value; }
	}
}

public class __Global
{
	
	/// <summary>
	/// Aliases of the TSBSAMLSPStage values, so code deriving from __Global can name stages without
	/// the enum prefix.
	/// </summary>
	public const TSBSAMLSPStage spsStart = TSBSAMLSPStage.spsStart;
	public const TSBSAMLSPStage spsAuthnRequestSent = TSBSAMLSPStage.spsAuthnRequestSent;
	public const TSBSAMLSPStage spsResponseReceived = TSBSAMLSPStage.spsResponseReceived;
	public const TSBSAMLSPStage spsResourceSupplied = TSBSAMLSPStage.spsResourceSupplied;
	public const TSBSAMLSPStage spsLogoutRequestSent = TSBSAMLSPStage.spsLogoutRequestSent;
	public const TSBSAMLSPStage spsLogoutResponseReceived = TSBSAMLSPStage.spsLogoutResponseReceived;
	public const TSBSAMLSPStage spsLogoutRequestRecv = TSBSAMLSPStage.spsLogoutRequestRecv;
	public const TSBSAMLSPStage spsLogoutResponseSent = TSBSAMLSPStage.spsLogoutResponseSent;
	public const TSBSAMLSPStage spsArtifactResolveRecv = TSBSAMLSPStage.spsArtifactResolveRecv;
	public const TSBSAMLSPStage spsArtifactResponseSent = TSBSAMLSPStage.spsArtifactResponseSent;
	public const TSBSAMLSPStage spsFinish = TSBSAMLSPStage.spsFinish;
	/// <summary>
	/// Message texts for SP errors, visible only inside this assembly.
	/// </summary>
	internal const string SServerName = "SecureBlackbox SAML SP";
	internal const string SNoSessionManager = "SessionManager property is not assigned";
	internal const string SNoArtifactStorage = "ArtifactStorage property is not assigned";
	internal const string SWrongBinding = "Wrong binding type";
	internal const string SInternalError = "Internal error";
	
	/// <summary>
	/// Returns the path part of a URL. A string starting with '/' is returned unchanged, for
	/// example "/acs" gives "/acs". Anything else, including null or empty, goes to ParseURL and
	/// yields the path it finds.
	/// </summary>
	internal static string URLExtractPath(string URL)
	{
		string Proto = null;
		string User1 = null;
		string Pass = null;
		string Host = null;
		string PathS = null;
		string Param = null;
		string Frag = null;
		ushort Port = (ushort)0;
		string result;
		if (URL != null && URL.Length > 0 && URL[0] == '/')
		{
			result = URL;
		}
		else
		{
			SBStrUtils.__Global.ParseURL(URL, true, ref Proto, ref User1, ref Pass, ref Host, ref Port, ref PathS, ref Param, ref Frag);
			result = PathS;
		}
		
		// result is assigned before the parsed parts are released.
		SBUtils.__Global.ReleaseString(ref Proto);
		SBUtils.__Global.ReleaseString(ref User1);
		SBUtils.__Global.ReleaseString(ref Pass);
		SBUtils.__Global.ReleaseString(ref Host);
		SBUtils.__Global.ReleaseString(ref PathS);
		SBUtils.__Global.ReleaseString(ref Param);
		SBUtils.__Global.ReleaseString(ref Frag);
		return result;
	}
}

/// <summary>
/// Adds no members; it exposes the same constants and helper as __Global under another name.
/// </summary>
public class Unit : __Global
{
}
}
