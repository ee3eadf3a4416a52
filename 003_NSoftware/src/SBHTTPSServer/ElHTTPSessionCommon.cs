/*
 * Holds the state of an HTTPS server session and the registered OAuth2 client applications, and
 * keeps both in lock-guarded in-memory lists. A session carries a random ID with an optional
 * expiry, login flags, and OAuth2 data that ResetOAuth2 clears as a group. The custom storage and
 * manager classes define the operations, and those operations throw until overridden. The memory
 * variants implement them over an ArrayList behind a TElSharedResource write lock, tracking the
 * owning thread so that thread's repeated Lock does not block. Stored objects are freed by Clear
 * and Destroy, while Remove hands them back without freeing.
 */
using System;
using System.Runtime.CompilerServices;

using SBSharedResource;
using SBBaseClasses;
using SBStringList;
using SBLists;
using SBOAuth2;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBRandom.__Global;

namespace SBHTTPSServer
{

/// <summary>
/// A session record; once added to TElHTTPMemorySessionManager it is owned there, since that
/// manager's Clear and Destroy free it.
/// </summary>
public class TElHTTPSession : TSBDisposableBase
{
	/// <summary>
	/// Starts with an empty expiry, so IsExpired reports false until Generate sets one. OwnTag
	/// defaults to true, so a Tag assigned later is freed with the session unless OwnTag is
	/// cleared.
	/// </summary>
	public TElHTTPSession() : base()
	{
		FSessionID = EmptyString;
		FUsername = EmptyString;
		FRedirectURL = EmptyString;
		FAuthCode = EmptyString;
		FAccessToken = EmptyString;
		FState = EmptyString;
		FRefreshToken = EmptyString;
		FConfirmPostfix = EmptyString;
		FCSRFValue = EmptyString;
		FExpires = EmptyDateTime();
		FTokenExpires = EmptyDateTime();
		FAuthenticated = false;
		FOAuth2Authenticated = false;
		FGrantType = TSBOAuth2GrantType.oauthAuthorizationCode;
		FTag = null;
		FOwnTag = true;
		FAuthAttempts = 0;
	}

	/// <summary>
	/// Frees Tag only when the session owns it and it is set. The object goes through a local
	/// because FreeAndNil takes an object reference, and FTag gets back whatever FreeAndNil leaves
	/// in that local.
	/// </summary>
	public override void Destroy()
	{
		if ((FOwnTag) && (FTag != null))
		{
			object Obj = FTag;
			FreeAndNil(ref Obj);
			FTag = Obj;
		}

		ReleaseString(ref FSessionID);
		ReleaseString(ref FUsername);
		ReleaseString(ref FRedirectURL);
		ReleaseString(ref FAuthCode);
		ReleaseString(ref FAccessToken);
		ReleaseString(ref FState);
		ReleaseString(ref FConfirmPostfix);
		ReleaseString(ref FCSRFValue);
		base.Destroy();
	}

	/// <summary>
	/// Assigns a new session ID from SBRndString(32) and sets the expiry TTL milliseconds after the
	/// current UTC time; for example, TTL 1800000 puts Expires 30 minutes ahead. Calling it again
	/// replaces both, so lookups by the old ID stop matching.
	/// </summary>
	public void Generate(int TTL)
	{
		FSessionID = SBRndString(32);
		FExpires = DateTimeAddMillis(UTCNow(), TTL);
	}

	/// <summary>
	/// Clears only the OAuth2 data and the redirect, confirm and CSRF values. The session ID,
	/// username, Authenticated flag, expiry, grant type, tag and attempt counter are kept, so the
	/// session itself stays usable.
	/// </summary>
	public void ResetOAuth2()
	{
		FAuthCode = EmptyString;
		FAccessToken = EmptyString;
		FState = EmptyString;
		FRefreshToken = EmptyString;
		FTokenExpires = EmptyDateTime();
		FOAuth2Authenticated = false;
		FRedirectURL = EmptyString;
		FConfirmPostfix = EmptyString;
		FCSRFValue = EmptyString;
	}

	/// <summary>
	/// An empty expiry means the session never expires; otherwise it counts as expired once Expires
	/// lies before the current UTC time.
	/// </summary>
	public bool IsExpired()
	{
		bool Result;
		bool HasExpiry;
		HasExpiry = (!(IsEmptyDateTime(FExpires)));
		if (!HasExpiry)
			Result = false;
		else
			Result = DateTimeBefore(FExpires, UTCNow());
		return Result;
	}

	/// <summary>
	/// Applies the same rule as IsExpired to TokenExpires: with no token expiry set, the token is
	/// reported as not expired.
	/// </summary>
	public bool IsAccessTokenExpired()
	{
		bool Result;
		bool HasExpiry;
		HasExpiry = (!(IsEmptyDateTime(FTokenExpires)));
		if (!HasExpiry)
			Result = false;
		else
			Result = DateTimeBefore(FTokenExpires, UTCNow());
		return Result;
	}

	public string SessionID
	{
		get {
				return FSessionID;
		}
		set {
				FSessionID  = value;
		}
	}

	public string Username
	{
		get {
				return FUsername;
		}
		set {
				FUsername  = value;
		}
	}

	/// <summary>
	/// Read-only here; Expires changes only through Generate.
	/// </summary>
	public DateTime Expires
	{
		get {
				return FExpires;
		}
	}

	public bool Authenticated
	{
		get {
				return FAuthenticated;
		}
		set {
				FAuthenticated  = value;
		}
	}

	public bool OAuth2Authenticated
	{
		get {
				return FOAuth2Authenticated;
		}
		set {
				FOAuth2Authenticated  = value;
		}
	}

	public string RedirectURL
	{
		get {
				return FRedirectURL;
		}
		set {
				FRedirectURL  = value;
		}
	}

	/// <summary>
	/// Arbitrary data attached to the session; whether Destroy frees it depends on OwnTag.
	/// </summary>
	public object Tag
	{
		get {
				return FTag;
		}
		set {
				FTag  = value;
		}
	}

	/// <summary>
	/// When true, Destroy frees Tag; set it to false when the tag object is shared or freed
	/// elsewhere.
	/// </summary>
	public bool OwnTag
	{
		get {
				return FOwnTag;
		}
		set {
				FOwnTag  = value;
		}
	}

	public string AuthCode
	{
		get {
				return FAuthCode;
		}
		set {
				FAuthCode  = value;
		}
	}

	public string AccessToken
	{
		get {
				return FAccessToken;
		}
		set {
				FAccessToken  = value;
		}
	}

	public string RefreshToken
	{
		get {
				return FRefreshToken;
		}
		set {
				FRefreshToken  = value;
		}
	}

	public DateTime TokenExpires
	{
		get {
				return FTokenExpires;
		}
		set {
				FTokenExpires  = value;
		}
	}

	public string State
	{
		get {
				return FState;
		}
		set {
				FState  = value;
		}
	}

	public TSBOAuth2GrantType GrantType
	{
		get {
				return FGrantType;
		}
		set {
				FGrantType  = value;
		}
	}

	public string ConfirmPostfix
	{
		get {
				return FConfirmPostfix;
		}
		set {
				FConfirmPostfix  = value;
		}
	}

	public string CSRFValue
	{
		get {
				return FCSRFValue;
		}
		set {
				FCSRFValue  = value;
		}
	}

	/// <summary>
	/// A stored count that this class never changes by itself; the constructor starts it at zero.
	/// </summary>
	public int AuthAttempts
	{
		get {
				return FAuthAttempts;
		}
		set {
				FAuthAttempts  = value;
		}
	}
	protected internal string FSessionID;
	protected internal string FUsername;
	/// <summary>
	/// The empty date/time value stands for no expiry, as IsExpired reads it.
	/// </summary>
	protected internal DateTime FExpires;
	protected internal bool FAuthenticated;
	protected internal bool FOAuth2Authenticated;
	protected internal string FRedirectURL;
	protected internal string FAuthCode;
	/// <summary> The application the authorization code was issued to. </summary>
	protected internal string FAuthCodeClientID;
	protected internal string FAccessToken;
	protected internal string FRefreshToken;
	/// <summary>
	/// Empty means no token expiry, as IsAccessTokenExpired reads it.
	/// </summary>
	protected internal DateTime FTokenExpires;
	protected internal string FState;
	/// <summary>
	/// Defaults to the authorization-code grant in the constructor and is not reset by ResetOAuth2.
	/// </summary>
	protected internal TSBOAuth2GrantType FGrantType;
	protected internal object FTag;
	protected internal bool FOwnTag;
	protected internal string FConfirmPostfix;
	protected internal string FCSRFValue;
	protected internal int FAuthAttempts;
} // TElHTTPSession

/// <summary>
/// A registered OAuth2 client; it owns its Scopes list, which both constructors create and Destroy
/// frees.
/// </summary>
public class TElHTTPOAuth2ApplicationInfo : TSBDisposableBase
{
	public TElHTTPOAuth2ApplicationInfo() : base()
	{
		FClientID = EmptyString;
		FClientSecret = EmptyString;
		FName = EmptyString;
		FRedirectURI = EmptyString;
		FScopes = new TElStringList();
	}

	/// <summary>
	/// Leaves the client ID and secret empty; Generate fills them.
	/// </summary>
	public TElHTTPOAuth2ApplicationInfo(string Name, string RedirectURI) : base()
	{
		FClientID = EmptyString;
		FClientSecret = EmptyString;
		FName = Name;
		FRedirectURI = RedirectURI;
		FScopes = new TElStringList();
	}

	public override void Destroy()
	{
		ReleaseString(ref FClientID);
		ReleaseString(ref FClientSecret);
		ReleaseString(ref FName);
		ReleaseString(ref FRedirectURI);
		object Obj = FScopes;
		FreeAndNil(ref Obj);
		FScopes = (TElStringList) Obj;
		base.Destroy();
	}

	/// <summary>
	/// Passes default lengths on: 32 for the client ID and 48 for the secret.
	/// </summary>
	public void Generate()
	{
		Generate(32, 48);
	}

	/// <summary>
	/// Overwrites both credentials with new SBRndString values, so Find no longer matches the old
	/// client ID.
	/// </summary>
	public void Generate(int IDLen, int SecretLen)
	{
		FClientID = SBRndString(IDLen);
		FClientSecret = SBRndString(SecretLen);
	}

	public string ClientID
	{
		get {
				return FClientID;
		}
		set {
				FClientID  = value;
		}
	}

	public string ClientSecret
	{
		get {
				return FClientSecret;
		}
		set {
				FClientSecret  = value;
		}
	}

	public string Name
	{
		get {
				return FName;
		}
		set {
				FName  = value;
		}
	}

	public string RedirectURI
	{
		get {
				return FRedirectURI;
		}
		set {
				FRedirectURI  = value;
		}
	}

	/// <summary>
	/// The list object stays fixed for the lifetime of the info; callers edit its contents rather
	/// than replace it.
	/// </summary>
	public TElStringList Scopes
	{
		get {
				return FScopes;
		}
	}
	protected internal string FClientID;
	protected internal string FClientSecret;
	protected internal string FName;
	protected internal string FRedirectURI;
	protected internal TElStringList FScopes;
} // TElHTTPOAuth2ApplicationInfo

/// <summary>
/// Base contract for application storage; every operation except construction and Destroy throws
/// until a subclass overrides it.
/// </summary>
public class TElHTTPOAuth2CustomApplicationStorage : TSBDisposableBase
{
	public TElHTTPOAuth2CustomApplicationStorage() : base()
	{
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public virtual void Lock()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual void Unlock()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual void Clear()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual int Add(TElHTTPOAuth2ApplicationInfo Info)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPOAuth2ApplicationInfo Remove(int Index)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPOAuth2ApplicationInfo Find(string ClientID)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	/// <summary>
	/// Routes through GetCount, so subclasses only override that method.
	/// </summary>
	public int Count
	{
		get {
				return GetCount();
		}
	}

	/// <summary>
	/// Exposed under the indexer name Applications; reads go through GetApplicationInfo.
	/// </summary>
	[IndexerName("Applications")]
	public TElHTTPOAuth2ApplicationInfo this[int Index]
	{
		get {
				return GetApplicationInfo(Index);
		}
	}

	protected virtual int GetCount()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	protected virtual TElHTTPOAuth2ApplicationInfo GetApplicationInfo(int Index)
	{
		throw new EElHTTPSServerError("Not implemented");
	}
	/// <summary>
	/// Set while a thread holds the lock; the memory subclass checks it together with its owner
	/// thread ID.
	/// </summary>
	protected internal bool FLocked;
} // TElHTTPOAuth2CustomApplicationStorage

/// <summary>
/// In-memory storage guarded by one TElSharedResource write lock. It owns stored infos, since Clear
/// and Destroy free them.
/// </summary>
public class TElHTTPOAuth2MemoryApplicationStorage : TElHTTPOAuth2CustomApplicationStorage
{
	public TElHTTPOAuth2MemoryApplicationStorage() : base()
	{
		FMtx = new TElSharedResource();
		FInfos = new ArrayList();
	}

	/// <summary>
	/// Takes the write lock, then frees every stored info and then the list. The finally block
	/// frees the mutex itself even if freeing the entries threw.
	/// </summary>
	public override void Destroy()
	{
		FMtx.WaitToWrite();
		try
		{
			int I;
			object Obj;
			TElHTTPOAuth2ApplicationInfo Info;
			for (I = 0; I <= FInfos.Count - 1; I++)
			{
				Info = (TElHTTPOAuth2ApplicationInfo)(FInfos[I]);
				Obj = Info;
				FreeAndNil(ref Obj);
				Info = (TElHTTPOAuth2ApplicationInfo)(Obj);
			}

			Obj = FInfos;
			FreeAndNil(ref Obj);
			FInfos = (ArrayList)(Obj);
		}
		finally
		{
			object MtxObj = FMtx;
			FreeAndNil(ref MtxObj);
			FMtx = (TElSharedResource)(MtxObj);
		}
		base.Destroy();
	}

	/// <summary>
	/// Skips WaitToWrite when the calling thread already holds the lock, so an operation that locks
	/// while its own thread holds the lock does not block on itself.
	/// </summary>
	public override void Lock()
	{
		if (!(FLocked && FLockOwner == System.Threading.Thread.CurrentThread.ManagedThreadId))
		{
			FMtx.WaitToWrite();
			FLocked = true;
			FLockOwner = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}
	}

	/// <summary>
	/// Only the owning thread can release the lock; calls from other threads, or while unlocked, do
	/// nothing. There is no nesting count, so the owner's first Unlock releases the lock even after
	/// several Lock calls.
	/// </summary>
	public override void Unlock()
	{
		if (FLocked && FLockOwner == System.Threading.Thread.CurrentThread.ManagedThreadId)
		{
			FLocked = false;
			FLockOwner = 0;
			FMtx.Done();
		}
	}

	/// <summary>
	/// Frees each info before emptying the list, so references obtained earlier through Find or the
	/// indexer must not be used afterwards.
	/// </summary>
	public override void Clear()
	{
		Lock();
		try
		{
			int I;
			TElHTTPOAuth2ApplicationInfo Info;
			object Obj;
			for (I = 0; I <= FInfos.Count - 1; I++)
			{
				Info = (TElHTTPOAuth2ApplicationInfo)(FInfos[I]);
				Obj = Info;
				FreeAndNil(ref Obj);
				Info = (TElHTTPOAuth2ApplicationInfo)(Obj);
			}

			FInfos.Clear();
		}
		finally
		{
			Unlock();
		}
	}

	/// <summary>
	/// Takes ownership and returns the new index from ArrayList.Add. It does not check for
	/// duplicates: if two infos share a ClientID, Find returns the earlier one.
	/// </summary>
	public override int Add(TElHTTPOAuth2ApplicationInfo Info)
	{
		int result;
		Lock();
		try
		{
			result = FInfos.Add(Info);
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Returns the info without freeing it, so the caller owns it afterwards. An out-of-range Index
	/// makes the ArrayList throw, and the finally block still unlocks.
	/// </summary>
	public override TElHTTPOAuth2ApplicationInfo Remove(int Index)
	{
		TElHTTPOAuth2ApplicationInfo result;
		Lock();
		try
		{
			result = (TElHTTPOAuth2ApplicationInfo)(FInfos[Index]);
			FInfos.RemoveAt(Index);
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Scans linearly with StringEquals and returns the first match, or null when none matches. The
	/// early return still runs the finally block, so the lock is released.
	/// </summary>
	public override TElHTTPOAuth2ApplicationInfo Find(string ClientID)
	{
		int I;
		TElHTTPOAuth2ApplicationInfo result = null;
		Lock();
		try
		{
			for (I = 0; I <= FInfos.Count - 1; I++)
			{
				if (StringEquals(ClientID, ((TElHTTPOAuth2ApplicationInfo)(FInfos[I])).ClientID))
				{
					result = (TElHTTPOAuth2ApplicationInfo)(FInfos[I]);
					return result;
				}
			}

		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Reads the count under the lock, but the value can be stale once Unlock returns.
	/// </summary>
	protected override int GetCount()
	{
		Lock();
		try
		{
			return FInfos.Count;
		}
		finally
		{
			Unlock();
		}
	}

	protected override TElHTTPOAuth2ApplicationInfo GetApplicationInfo(int Index)
	{
		Lock();
		try
		{
			return (TElHTTPOAuth2ApplicationInfo)(FInfos[Index]);
		}
		finally
		{
			Unlock();
		}
	}
	/// <summary>
	/// Write lock shared by every operation through Lock and Unlock.
	/// </summary>
	protected internal TElSharedResource FMtx;
	protected internal ArrayList FInfos;
	/// <summary>
	/// Managed thread ID of the lock holder; zero while unlocked.
	/// </summary>
	private int FLockOwner;
} // TElHTTPOAuth2MemoryApplicationStorage

/// <summary>
/// Base contract for session storage; like the application storage base, its operations throw until
/// overridden.
/// </summary>
public class TElHTTPCustomSessionManager : TSBDisposableBase
{
	public TElHTTPCustomSessionManager() : base()
	{
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public virtual void Lock()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual void Unlock()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual void Clear()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual int Add(TElHTTPSession Session)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPSession Remove(int Index)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPSession Remove(string SessionID)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual bool Remove(TElHTTPSession Session)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPSession FindBySessionID(string SessionID)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPSession FindByAuthCode(string AuthCode)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPSession FindByAccessToken(string Token)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public virtual TElHTTPSession FindByRefreshToken(string Token)
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	public int Count
	{
		get {
				return GetCount();
		}
	}

	/// <summary>
	/// Exposed under the indexer name Sessions and backed by GetSession.
	/// </summary>
	[IndexerName("Sessions")]
	public TElHTTPSession this[int Index]
	{
		get {
				return GetSession(Index);
		}
	}

	protected virtual int GetCount()
	{
		throw new EElHTTPSServerError("Not implemented");
	}

	protected virtual TElHTTPSession GetSession(int Index)
	{
		throw new EElHTTPSServerError("Not implemented");
	}
	protected internal bool FLocked;
} // TElHTTPCustomSessionManager

/// <summary>
/// In-memory session list that uses the same locking scheme as
/// TElHTTPOAuth2MemoryApplicationStorage. It owns stored sessions and frees them in Clear and
/// Destroy.
/// </summary>
public class TElHTTPMemorySessionManager : TElHTTPCustomSessionManager
{
	public TElHTTPMemorySessionManager() : base()
	{
		FMtx = new TElSharedResource();
		FSessions = new ArrayList();
	}

	/// <summary>
	/// Tears down in the same order as the application storage: entries, then the list, then the
	/// mutex in finally.
	/// </summary>
	public override void Destroy()
	{
		FMtx.WaitToWrite();
		try
		{
			int I;
			object Obj;
			TElHTTPSession Sess;
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				Sess = (TElHTTPSession)(FSessions[I]);
				Obj = Sess;
				FreeAndNil(ref Obj);
				Sess = (TElHTTPSession)(Obj);
			}

			Obj = FSessions;
			FreeAndNil(ref Obj);
			FSessions = (ArrayList)(Obj);
		}
		finally
		{
			object MtxObj = FMtx;
			FreeAndNil(ref MtxObj);
			FMtx = (TElSharedResource)(MtxObj);
		}
		base.Destroy();
	}

	/// <summary>
	/// Re-entrant for the owning thread only; other threads wait in WaitToWrite.
	/// </summary>
	public override void Lock()
	{
		if (!(FLocked && FLockOwner == System.Threading.Thread.CurrentThread.ManagedThreadId))
		{
			FMtx.WaitToWrite();
			FLocked = true;
			FLockOwner = System.Threading.Thread.CurrentThread.ManagedThreadId;
		}
	}

	/// <summary>
	/// One Unlock by the owner releases the lock, however many Lock calls came before it.
	/// </summary>
	public override void Unlock()
	{
		if (FLocked && FLockOwner == System.Threading.Thread.CurrentThread.ManagedThreadId)
		{
			FLocked = false;
			FLockOwner = 0;
			FMtx.Done();
		}
	}

	/// <summary>
	/// Frees every session, so session objects held elsewhere become invalid once this returns.
	/// </summary>
	public override void Clear()
	{
		Lock();
		try
		{
			TElHTTPSession Sess;
			int I;
			object Obj;
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				Sess = (TElHTTPSession)(FSessions[I]);
				Obj = Sess;
				FreeAndNil(ref Obj);
				Sess = (TElHTTPSession)(Obj);
			}

			FSessions.Clear();
		}
		finally
		{
			Unlock();
		}
	}

	/// <summary>
	/// Takes ownership and returns the list index. It makes no check for a stored session with the
	/// same ID, and lookups by ID then return the earlier one.
	/// </summary>
	public override int Add(TElHTTPSession Session)
	{
		int result;
		Lock();
		try
		{
			result = FSessions.Add(Session);
		}
		finally
		{
			Unlock();
		}
		return result;
	}
	/// <summary>
	/// Detaches the session without freeing it, so the caller then owns it; later entries shift
	/// down by one index.
	/// </summary>
	public override TElHTTPSession Remove(int Index)
	{
		TElHTTPSession result;
		Lock();
		try
		{
			result = (TElHTTPSession)(FSessions[Index]);
			FSessions.RemoveAt(Index);
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Matches by SessionID rather than by object identity. It removes the first stored session
	/// with the same ID and returns true if one was found, so Session must be non-null, and a
	/// different object with that ID would be the one removed.
	/// </summary>
	public override bool Remove(TElHTTPSession Session)
	{
		bool result;
		result = (!(Remove((string)((Session.SessionID)))==null));
		return result;
	}

	/// <summary>
	/// Removes the first session whose ID matches and returns it unfreed, or returns null when none
	/// matches. The return inside the loop still unlocks through finally.
	/// </summary>
	public override TElHTTPSession Remove(string SessionID)
	{
		int I;
		TElHTTPSession result = null;
		Lock();
		try
		{
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				if (StringEquals(SessionID, ((TElHTTPSession)(FSessions[I])).SessionID))
				{
					result = (TElHTTPSession)(FSessions[I]);
					FSessions.RemoveAt(I);
					return result;
				}
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Searches linearly under the lock; the returned session stays in the list and remains owned
	/// by the manager.
	/// </summary>
	public override TElHTTPSession FindBySessionID(string SessionID)
	{
		int I;
		TElHTTPSession result = null;
		Lock();
		try
		{
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				if (StringEquals(SessionID, ((TElHTTPSession)(FSessions[I])).SessionID))
				{
					result = (TElHTTPSession)(FSessions[I]);
					return result;
				}
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Lookups by auth code, access token and refresh token scan the same way, comparing with
	/// StringEquals against each session's current field. A code or token cleared by ResetOAuth2 is
	/// therefore no longer found by its old value.
	/// </summary>
	public override TElHTTPSession FindByAuthCode(string AuthCode)
	{
		int I;
		TElHTTPSession result = null;
		Lock();
		try
		{
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				if (StringEquals(AuthCode, ((TElHTTPSession)(FSessions[I])).AuthCode))
				{
					result = (TElHTTPSession)(FSessions[I]);
					return result;
				}
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	public override TElHTTPSession FindByAccessToken(string Token)
	{
		int I;
		TElHTTPSession result = null;
		Lock();
		try
		{
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				if (StringEquals(Token, ((TElHTTPSession)(FSessions[I])).AccessToken))
				{
					result = (TElHTTPSession)(FSessions[I]);
					return result;
				}
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	public override TElHTTPSession FindByRefreshToken(string Token)
	{
		int I;
		TElHTTPSession result = null;
		Lock();
		try
		{
			for (I = 0; I <= FSessions.Count - 1; I++)
			{
				if (StringEquals(Token, ((TElHTTPSession)(FSessions[I])).RefreshToken))
				{
					result = (TElHTTPSession)(FSessions[I]);
					return result;
				}
			}
		}
		finally
		{
			Unlock();
		}
		return result;
	}

	/// <summary>
	/// Locked read of the list size; it can be stale once Unlock returns.
	/// </summary>
	protected override int GetCount()
	{
		Lock();
		try
		{
			return FSessions.Count;
		}
		finally
		{
			Unlock();
		}
	}

	/// <summary>
	/// An out-of-range index throws from the ArrayList, and the finally block still unlocks.
	/// </summary>
	protected override TElHTTPSession GetSession(int Index)
	{
		Lock();
		try
		{
			return (TElHTTPSession)(FSessions[Index]);
		}
		finally
		{
			Unlock();
		}
	}
	protected internal TElSharedResource FMtx;
	protected internal ArrayList FSessions;
	/// <summary>
	/// Thread ID of the current lock holder; zero when free.
	/// </summary>
	private int FLockOwner;
} // TElHTTPMemorySessionManager
} // namespace SBHTTPSServer
