/*
 * Keeps local copies of Box object metadata: per-object permission flags, shared-link details, and
 * the comment and collaboration lists of a file or folder. Each type fills itself from a server
 * JSON object through Load. With Update false, Load clears the object first and then reads every
 * key. With Update true, keys missing from the JSON keep their current values. The two collections
 * fetch their entries lazily through the owner's storage object, match fresh server entries to
 * existing items by ID, reuse those items, and free items the server no longer returns. Assign and
 * Clone make deep copies, and each copy reuses the same owner reference.
 */
using System;
namespace SBBoxDataStorage {


/// <summary>
/// Nine permission flags read from a "permissions" JSON object; they are all false until Load sets
/// them.
/// </summary>
public class TElBoxDataStorageObjectPermissions
{
	protected internal bool FCanComment;
	protected internal bool FCanDelete;
	protected internal bool FCanDownload;
	protected internal bool FCanInviteCollaborator;
	protected internal bool FCanPreview;
	protected internal bool FCanRename;
	protected internal bool FCanSetShareAccess;
	protected internal bool FCanShare;
	protected internal bool FCanUpload;
	/// <summary>
	/// In the code here the owner is only stored and handed on to clones; the class never reads it.
	/// </summary>
	protected internal TElBoxDataStorageObject FOwner;
	protected internal void Clear()
	{
		FCanComment = false;
		FCanDelete = false;
		FCanDownload = false;
		FCanInviteCollaborator = false;
		FCanPreview = false;
		FCanRename = false;
		FCanSetShareAccess = false;
		FCanShare = false;
		FCanUpload = false;
	}
	/// <summary>
	/// Reads each can_* key into its flag, with the flag's current value passed as the fallback.
	/// </summary>
	protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
	{
		// Writes debug output only when a dumper exists and its level is nonzero. The null check
		// on Data guards only this log line; the reads below need a non-null Data.
		if ((SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0))
		{
			if ((Data != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, string.Empty, "Cloud", "SBBoxDataStorage", "TElBoxDataStorageObjectPermissions", "Load", "Data: " + Data.Text);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, string.Empty, "Cloud", "SBBoxDataStorage", "TElBoxDataStorageObjectPermissions", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
		}
		// A full load clears first, so every key missing from the JSON reads as false. An update
		// skips the clear, so missing keys keep the values from the previous load.
		if ((!Update))
		{
			Clear();
		}
		FCanComment = Data.GetBooleanValue("can_comment", FCanComment);
		FCanDelete = Data.GetBooleanValue("can_delete", FCanDelete);
		FCanDownload = Data.GetBooleanValue("can_download", FCanDownload);
		FCanInviteCollaborator = Data.GetBooleanValue("can_invite_collaborator", FCanInviteCollaborator);
		FCanPreview = Data.GetBooleanValue("can_preview", FCanPreview);
		FCanRename = Data.GetBooleanValue("can_rename", FCanRename);
		FCanSetShareAccess = Data.GetBooleanValue("can_set_share_access", FCanSetShareAccess);
		FCanShare = Data.GetBooleanValue("can_share", FCanShare);
		FCanUpload = Data.GetBooleanValue("can_upload", FCanUpload);
	}
	public TElBoxDataStorageObjectPermissions(TElBoxDataStorageObject AOwner) 
	{
		FOwner = AOwner;
		FCanComment = false;
		FCanDelete = false;
		FCanDownload = false;
		FCanInviteCollaborator = false;
		FCanPreview = false;
		FCanRename = false;
		FCanSetShareAccess = false;
		FCanShare = false;
		FCanUpload = false;
	}
	/// <summary>
	/// Clears before the null test, so Assign(null) leaves all nine flags false.
	/// </summary>
	public void Assign(TElBoxDataStorageObjectPermissions Source)
	{
		Clear();
		if ((Source == null))
			return ;
		FCanComment = Source.FCanComment;
		FCanDelete = Source.FCanDelete;
		FCanDownload = Source.FCanDownload;
		FCanInviteCollaborator = Source.FCanInviteCollaborator;
		FCanPreview = Source.FCanPreview;
		FCanRename = Source.FCanRename;
		FCanSetShareAccess = Source.FCanSetShareAccess;
		FCanShare = Source.FCanShare;
		FCanUpload = Source.FCanUpload;
	}
	/// <summary>
	/// The clone shares this object's owner, and Assign copies every flag into it.
	/// </summary>
	public TElBoxDataStorageObjectPermissions Clone()
	{
		TElBoxDataStorageObjectPermissions Result = new TElBoxDataStorageObjectPermissions(FOwner);
		Result.Assign(this);
		return Result;
	}
	public bool CanComment
	{
		get
		{
			return FCanComment;
		}
	}
	public bool CanDelete
	{
		get
		{
			return FCanDelete;
		}
	}
	public bool CanDownload
	{
		get
		{
			return FCanDownload;
		}
	}
	public bool CanInviteCollaborator
	{
		get
		{
			return FCanInviteCollaborator;
		}
	}
	public bool CanPreview
	{
		get
		{
			return FCanPreview;
		}
	}
	public bool CanRename
	{
		get
		{
			return FCanRename;
		}
	}
	public bool CanSetShareAccess
	{
		get
		{
			return FCanSetShareAccess;
		}
	}
	public bool CanShare
	{
		get
		{
			return FCanShare;
		}
	}
	public bool CanUpload
	{
		get
		{
			return FCanUpload;
		}
	}
}

/// <summary>
/// Shared-link state for a Box object: URLs, counters, password flag, unshare time, access level
/// and an optional permissions object.
/// </summary>
public class TElBoxSharedLink : SBBaseClasses.TSBDisposableBase
{
	protected internal TSBBoxSharedLinkAccess FAccess;
	protected internal long FDownloadCount;
	protected internal string FDownloadUrl;
	protected internal bool FIsPasswordEnabled;
	protected internal TElBoxDataStorageObject FOwner;
	protected internal TElBoxSharedLinkPermissions FPermissions;
	protected internal long FPreviewCount;
	protected internal DateTime FUnsharedAt;
	protected internal string FUrl;
	protected internal string FVanityUrl;
	/// <summary>
	/// Resets every field to its empty value. The permissions object is freed and left null rather
	/// than emptied, so Permissions returns null until a Load finds a "permissions" key.
	/// </summary>
	protected internal void Clear()
	{
		FAccess = TSBBoxSharedLinkAccess.bslUnknown;
		FDownloadCount = 0;
		FIsPasswordEnabled = false;
		FPreviewCount = 0;
		FUnsharedAt = SBUtils.__Global.EmptyDateTime();
		SBUtils.__Global.ReleaseString(ref FDownloadUrl);
		FDownloadUrl = SBStrUtils.__Global.EmptyString;
		SBUtils.__Global.ReleaseString(ref FUrl);
		FUrl = SBStrUtils.__Global.EmptyString;
		SBUtils.__Global.ReleaseString(ref FVanityUrl);
		FVanityUrl = SBStrUtils.__Global.EmptyString;
		// FreeAndNil takes a ref object, so the field is passed through a temporary and then read
		// back, which leaves the field null.
		object tmpRefParam63 = FPermissions;
		SBUtils.__Global.FreeAndNil(ref tmpRefParam63);
		FPermissions = (TElBoxSharedLinkPermissions) tmpRefParam63;
	}
	protected internal void Load(SBJSON.TElJsonObject Data, bool Update)
	{
		if ((SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0))
		{
			if ((Data != null))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxSharedLink", "Load", "Data: " + Data.Text);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxSharedLink", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
		}
		if ((!Update))
		{
			Clear();
		}
		// The URL, password and counter keys use their current values as fallbacks, so an update
		// keeps values the JSON leaves out.
		FUrl = Data.GetStringValue("url", FUrl);
		FDownloadUrl = Data.GetStringValue("download_url", FDownloadUrl);
		FVanityUrl = Data.GetStringValue("vanity_url", FVanityUrl);
		FIsPasswordEnabled = Data.GetBooleanValue("is_password_enabled", FIsPasswordEnabled);
		// unshared_at and access are read with an empty-string fallback rather than the current
		// value. For access, the current FAccess goes to StrToAccessDef as its default.
		FUnsharedAt = __Global.ParseBoxDateTime(Data.GetStringValue("unshared_at", SBStrUtils.__Global.EmptyString));
		FDownloadCount = Data.GetIntegerValue("download_count", FDownloadCount);
		FPreviewCount = Data.GetIntegerValue("preview_count", FPreviewCount);
		FAccess = __Global.StrToAccessDef(Data.GetStringValue("access", SBStrUtils.__Global.EmptyString), FAccess);
		// A "permissions" sub-object creates the permissions object on first use and loads it with
		// the same Update flag. If the key is missing, a full load frees it to null, while an
		// update keeps the existing one.
		SBJSON.TElJsonObject tmp64 = Data.GetObjectIfExists("permissions");
		if ((tmp64 != null))
		{
			if ((FPermissions == null))
			{
				FPermissions = new TElBoxSharedLinkPermissions(this);
			}
			FPermissions.Load(tmp64, Update);
		}
		else if ((!Update))
		{
			object tmpRefParam65 = FPermissions;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam65);
			FPermissions = (TElBoxSharedLinkPermissions) tmpRefParam65;
		}
	}
	public TElBoxSharedLink(TElBoxDataStorageObject AOwner) 
	{
		FOwner = AOwner;
		FAccess = TSBBoxSharedLinkAccess.bslUnknown;
		FDownloadCount = 0;
		FDownloadUrl = SBStrUtils.__Global.EmptyString;
		FIsPasswordEnabled = false;
		FPermissions = null;
		FPreviewCount = 0;
		FUnsharedAt = SBUtils.__Global.EmptyDateTime();
		FUrl = SBStrUtils.__Global.EmptyString;
		FVanityUrl = SBStrUtils.__Global.EmptyString;
	}
	/// <summary>
	/// Releases the three strings and frees the permissions object before the base destructor runs.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FDownloadUrl);
		SBUtils.__Global.ReleaseString(ref FUrl);
		SBUtils.__Global.ReleaseString(ref FVanityUrl);
		object tmpRefParam67 = FPermissions;
		SBUtils.__Global.FreeAndNil(ref tmpRefParam67);
		FPermissions = (TElBoxSharedLinkPermissions) tmpRefParam67;
		base.Destroy();
	}
	/// <summary>
	/// Clear runs first, so a null Source gives an empty link, and a Source without permissions
	/// leaves Permissions null. Strings are copied by reference and the date through DateTimeClone.
	/// Permissions get a fresh object owned by this link, filled through its Assign.
	/// </summary>
	public void Assign(TElBoxSharedLink Source)
	{
		Clear();
		if ((Source == null))
			return ;
		FAccess = Source.FAccess;
		FDownloadCount = Source.FDownloadCount;
		FDownloadUrl = Source.FDownloadUrl;
		FIsPasswordEnabled = Source.FIsPasswordEnabled;
		FPreviewCount = Source.FPreviewCount;
		FUnsharedAt = SBUtils.__Global.DateTimeClone(Source.FUnsharedAt);
		FUrl = Source.FUrl;
		FVanityUrl = Source.FVanityUrl;
		if ((Source.FPermissions != null))
		{
			FPermissions = new TElBoxSharedLinkPermissions(this);
			FPermissions.Assign(Source.FPermissions);
		}
	}
	/// <summary>
	/// The clone shares the owner, and Assign deep-copies the permissions into it.
	/// </summary>
	public TElBoxSharedLink Clone()
	{
		TElBoxSharedLink Result = new TElBoxSharedLink(FOwner);
		Result.Assign(this);
		return Result;
	}
	public TSBBoxSharedLinkAccess Access
	{
		get
		{
			return FAccess;
		}
	}
	public long DownloadCount
	{
		get
		{
			return FDownloadCount;
		}
	}
	public string DownloadURL
	{
		get
		{
			return FDownloadUrl;
		}
	}
	public bool IsPasswordEnabled
	{
		get
		{
			return FIsPasswordEnabled;
		}
	}
	public TElBoxSharedLinkPermissions Permissions
	{
		get
		{
			return FPermissions;
		}
	}
	public long PreviewCount
	{
		get
		{
			return FPreviewCount;
		}
	}
	public DateTime UnsharedAt
	{
		get
		{
			return FUnsharedAt;
		}
	}
	public string URL
	{
		get
		{
			return FUrl;
		}
	}
	public string VanityURL
	{
		get
		{
			return FVanityUrl;
		}
	}
}

/// <summary>
/// Lazily loaded comments of a file. FList null means the list has not been fetched; FCount can
/// still hold a count.
/// </summary>
public class TElBoxComments : SBBaseClasses.TSBDisposableBase
{
	/// <summary>
	/// Item count as last set by Refresh, Add, InsertReply or Remove. It is read in place of
	/// FList.Count while FList is null.
	/// </summary>
	protected internal int FCount;
	/// <summary>
	/// Replies are kept directly after their top-level comment. FindOriginal and InsertReply rely
	/// on this order.
	/// </summary>
	protected internal SBLists.ArrayList FList;
	protected internal TElBoxFile FOwner;
	/// <summary>
	/// A null Source clears everything, including FList. Otherwise the existing items are freed,
	/// FCount is copied, and FList is either freed (when the source has no list) or filled with
	/// clones of the source's comments.
	/// </summary>
	protected internal void Assign(TElBoxComments Source)
	{
		if ((Source == null))
		{
			Clear();
			return ;
		}
		ClearItems();
		FCount = Source.FCount;
		if ((Source.FList == null))
		{
			object tmpRefParam110 = FList;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam110);
			FList = (SBLists.ArrayList) tmpRefParam110;
		}
		else
		{
			if ((FList == null))
			{
				FList = new SBLists.ArrayList();
			}
			// Counting loop: with Count 3, tmp111 becomes 3 after the increment and i runs 0, 1,
			// 2. When the list is empty the body is skipped.
			int tmp111 = Source.FList.Count - 1;
			int i = 0;
			if ((i <= tmp111))
			{
				tmp111++;
				do 
				{
					// ClearItems emptied FList beforehand, so the clone just added sits at index
					// i. Its owner is then set to this collection's owner.
					FList.Add(((TElBoxComment) Source.FList[i]).Clone());
					((TElBoxComment) FList[i]).FOwner = FOwner;
					i++;
				}
				while (!(i == tmp111));
			}
		}
	}
	/// <summary>
	/// Unlike ClearItems, this also frees the list itself and zeroes FCount, returning the
	/// collection to the not-loaded state.
	/// </summary>
	protected internal void Clear()
	{
		ClearItems();
		object tmpRefParam112 = FList;
		SBUtils.__Global.FreeAndNil(ref tmpRefParam112);
		FList = (SBLists.ArrayList) tmpRefParam112;
		FCount = 0;
	}
	/// <summary>
	/// Frees every comment but keeps the list object, leaving it empty and allocated.
	/// </summary>
	protected internal void ClearItems()
	{
		if ((FList == null ? true : FList.Count == 0))
			return ;
		int tmp113 = FList.Count - 1;
		int i = 0;
		if ((i <= tmp113))
		{
			tmp113++;
			do 
			{
				TElBoxComment Comment = ((TElBoxComment) FList[i]);
				if ((Comment != null))
				{
					// The slot is nulled before the comment is freed, so the list never holds a
					// freed object.
					FList[i] = null;
					object tmpRefParam114 = Comment;
					SBUtils.__Global.FreeAndNil(ref tmpRefParam114);
					Comment = (TElBoxComment) tmpRefParam114;
				}
				i++;
			}
			while (!(i == tmp113));
		}
		FList.Clear();
	}
	/// <summary>
	/// Returns the ID of the nearest top-level comment before Comment, which is the comment a reply
	/// belongs to. Example: in [A, r1, r2], Comment r2 at index 2 checks r1 (a reply), then A, and
	/// returns A's ID. The result is an empty string when the list is empty, when Comment is not in
	/// it, or when no top-level comment precedes it.
	/// </summary>
	protected internal string FindOriginal(TElBoxComment Comment)
	{
		int i = 0;
		int Index = 0;
		string Result = SBStrUtils.__Global.EmptyString;
		if ((FList == null ? true : FList.Count == 0))
			return Result;
		Index = FList.IndexOf(Comment);
		if ((Index < 0))
			return Result;
		// Descending loop: tmp115 becomes -1, so i runs from Index-1 down to 0. When Comment is at
		// index 0 the body is skipped.
		int tmp115 = 0;
		i = Index - 1;
		if ((i >= tmp115))
		{
			tmp115--;
			do 
			{
				TElBoxComment c = ((TElBoxComment) FList[i]);
				if ((c != null && !c.IsReply))
				{
					Result = c.ID;
					return Result;
				}
				i--;
			}
			while (!(i == tmp115));
		}
		return Result;
	}
	/// <summary>
	/// Returns the list size once the list is loaded, and the stored count before that, without
	/// fetching anything.
	/// </summary>
	protected internal int GetCount()
	{
		int Result = 0;
		if ((FList == null))
		{
			Result = FCount;
		}
		else
		{
			Result = FList.Count;
		}
		return Result;
	}
	/// <summary>
	/// Re-fetches when a nonzero count does not match the loaded list, including when nothing is
	/// loaded yet, so the index refers to fresh server data.
	/// </summary>
	protected internal TElBoxComment GetItem(int Index)
	{
		if ((FCount != 0 && (FList == null ? true : FList.Count != FCount)))
		{
			Refresh();
		}
		return ((TElBoxComment) FList[Index]);
	}
	/// <summary>
	/// Fails with code 129043 when there is no owning file; otherwise the owner supplies the
	/// storage.
	/// </summary>
	protected internal TElBoxDataStorage GetStorage()
	{
		if ((FOwner == null))
		{
			throw new EElBoxDataStorageError(129043, "Box data storage not found");
		}
		TElBoxDataStorage Result = FOwner.GetStorage();
		return Result;
	}
	/// <summary>
	/// Inserts Reply after Comment and any replies already following it. Example: in [A, r1, B], a
	/// reply to A moves Index 0 → 1 (r1 is a reply) → 2 (B is not), giving [A, r1, new, B] and
	/// returning 2. Returns a negative index without inserting when Comment is not found. FList
	/// must be non-null.
	/// </summary>
	protected internal int InsertReply(TElBoxComment Comment, TElBoxComment Reply)
	{
		int Index = FList.IndexOf(Comment);
		if ((Index < 0))
		{
			return Index;
		}
		// The index is advanced before it is tested, so Comment itself is never checked. The loop
		// stops at the end of the list or at the next top-level comment.
		do 
		{
			Index++;
		}
		while (!((Index == FList.Count || !((TElBoxComment) FList[Index]).IsReply)));
		FList.Insert(Index, Reply);
		FCount++;
		return Index;
	}
	/// <summary>
	/// Does nothing when the list is not loaded or Comment is absent. Removing a top-level comment
	/// also frees and removes every reply that follows it.
	/// </summary>
	protected internal void Remove(TElBoxComment Comment)
	{
		int Index = 0;
		if ((FList != null))
		{
			Index = FList.IndexOf(Comment);
			if ((Index < 0))
			{
				return ;
			}
			if ((!Comment.IsReply))
			{
				// i is never incremented: each RemoveAt moves the next entry into slot i, and the
				// loop stops at the first top-level comment or at the end.
				int i = Index + 1;
				while (i < FList.Count)
				{
					TElBoxComment c = ((TElBoxComment) FList[i]);
					if ((!c.IsReply))
					{
						break;
					}
					object tmpRefParam116 = c;
					SBUtils.__Global.FreeAndNil(ref tmpRefParam116);
					c = (TElBoxComment) tmpRefParam116;
					FList.RemoveAt(i);
					FCount--;
				}
			}
			// The comment itself is taken out of the list last and is not freed here. FCount drops
			// by one for it and by one for each reply removed.
			FList.RemoveAt(Index);
			FCount--;
		}
	}
	/// <summary>
	/// Starts in the not-loaded state, with no list and a count of zero.
	/// </summary>
	public TElBoxComments(TElBoxFile AOwner) 
	{
		FOwner = AOwner;
		FCount = 0;
		FList = null;
	}
	/// <summary>
	/// Frees all comments and the list, then drops the owner reference.
	/// </summary>
	public override void Destroy()
	{
		Clear();
		FOwner = null;
		base.Destroy();
	}
	/// <summary>
	/// Creates a comment on the server for the owner's ID, loads the response into a new comment,
	/// and appends it.
	/// </summary>
	public TElBoxComment Add(string Message)
	{
		SBJSON.TElJsonObject Data;
		TElBoxComment Result;
		// Brings the local list in line with the server first, so the new comment is appended to
		// an up-to-date list.
		if ((FCount != 0 && (FList == null ? true : FList.Count != FCount)))
		{
			Refresh();
		}
		// The server response is freed in the finally block whether or not loading succeeds.
		Data = GetStorage().CommentAdd(FOwner.ID, Message, false);
		try
		{
			Result = new TElBoxComment(FOwner);
			try
			{
				Result.Load(Data, false);
				if ((FList == null))
				{
					FList = new SBLists.ArrayList();
				}
				FList.Add(Result);
				FCount++;
			}
			catch (Exception E)
			{
				// On any failure the half-built comment is freed and the exception rethrown, so
				// nothing is appended and FCount is unchanged.
				object tmpRefParam117 = Result;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam117);
				Result = (TElBoxComment) tmpRefParam117;
				throw;
			}

		}		finally
		{
			object tmpRefParam118 = Data;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam118);
			Data = (SBJSON.TElJsonObject) tmpRefParam118;
		}
		return Result;
	}
	/// <summary>
	/// Linear search by ID; returns -1 when nothing matches or the list is empty or not loaded.
	/// </summary>
	public int IndexOf(string ID)
	{
		if ((FList != null && FList.Count != 0))
		{
			int tmp119 = FList.Count - 1;
			int i = 0;
			if ((i <= tmp119))
			{
				tmp119++;
				do 
				{
					TElBoxComment c = ((TElBoxComment) FList[i]);
					if ((c != null && SBStrUtils.__Global.StringEquals(c.ID, ID)))
					{
						return i;
					}
					i++;
				}
				while (!(i == tmp119));
			}
		}
		return -1;
	}
	/// <summary>
	/// Searches by reference; returns -1 when the list is not loaded.
	/// </summary>
	public int IndexOf(TElBoxComment Comment)
	{
		int Result = 0;
		if ((FList == null))
		{
			Result = -1;
		}
		else
		{
			Result = FList.IndexOf(Comment);
		}
		return Result;
	}
	/// <summary>
	/// Fetches the comment list from the server and rebuilds FList in server order. Existing
	/// comments with a matching ID are reused and updated; new ones are created, and any not
	/// returned are freed.
	/// </summary>
	public void Refresh()
	{
		SBJSON.TElJsonObject Response;
		SBJSON.TElJsonArray Entries;
		SBLists.ArrayList NewList;
		int j, idx;
		string S;
		TElBoxComment c;
		// The second argument lists the fields the request asks the server to include for each
		// comment.
		Response = GetStorage().CommentList(FOwner.ID, "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message");
		try
		{
			Entries = Response.GetArrayIfExists("entries");
			if ((Entries == null))
			{
				throw new EElBoxDataStorageError(129069, "Invalid server response received");
			}
			// FCount takes the raw entry count, including entries skipped below for a wrong type
			// or a missing ID.
			FCount = Entries.Length;
			// An empty server list with a loaded local list only empties it; FList stays
			// allocated. If nothing was loaded yet, the code goes on and installs an empty list.
			if ((FList != null && Entries.Length == 0))
			{
				ClearItems();
				return ;
			}
			NewList = new SBLists.ArrayList();
			NewList.Capacity = Entries.Length;
			for (j = 0; j < Entries.Length; j++)
			{
				SBJSON.TElJsonObject it = Entries.GetObjectIfExists(j);
				if ((it == null))
					continue;
				S = it.GetStringValue("type", SBStrUtils.__Global.EmptyString);
				if ((!SBStrUtils.__Global.StringEquals(S, "comment")))
					continue;
				S = it.GetStringValue("id", SBStrUtils.__Global.EmptyString);
				if ((SBStrUtils.__Global.StringIsEmpty(S)))
					continue;
				// Before the first load there is nothing to match, so every entry builds a new
				// comment with a full Load.
				if ((FList == null))
				{
					idx = -1;
				}
				else
				{
					idx = IndexOf(S);
				}
				if ((idx < 0))
				{
					c = new TElBoxComment(FOwner);
					try
					{
						c.Load(it, false);
					}
					catch (Exception E)
					{
						// When DefaultExceptionHandler returns true the error is rethrown and the
						// refresh aborts. Otherwise the entry is freed and skipped, so one bad
						// entry does not fail the whole refresh.
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
						{
							throw;
						}
						object tmpRefParam122 = c;
						SBUtils.__Global.FreeAndNil(ref tmpRefParam122);
						c = (TElBoxComment) tmpRefParam122;
						continue;
					}

				}
				else
				{
					// The reused comment's old slot is nulled so that the final ClearItems does
					// not free it. If its update fails, it is freed here and drops out of the
					// list.
					c = ((TElBoxComment) FList[idx]);
					FList[idx] = null;
					try
					{
						c.Load(it, true);
					}
					catch (Exception E)
					{
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
						{
							throw;
						}
						object tmpRefParam123 = c;
						SBUtils.__Global.FreeAndNil(ref tmpRefParam123);
						c = (TElBoxComment) tmpRefParam123;
						continue;
					}

				}
				NewList.Add(c);
			}
			// Only comments the server no longer returns are left in the old list. They are freed,
			// and then the old list is replaced by NewList.
			ClearItems();
			object tmpRefParam124 = FList;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam124);
			FList = (SBLists.ArrayList) tmpRefParam124;
			FList = NewList;
		}
		finally
		{
			object tmpRefParam125 = Response;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam125);
			Response = (SBJSON.TElJsonObject) tmpRefParam125;
		}
	}
	public int Count
	{
		get
		{
			return GetCount();
		}
	}
	public TElBoxComment this[int Index]
	{
		get
		{
			return GetItem(Index);
		}
	}
}

/// <summary>
/// Lazily loaded collaborations of a folder. A null FList means not loaded; Count and the indexer
/// fetch the list on first use.
/// </summary>
public class TElBoxCollaborations : SBBaseClasses.TSBDisposableBase
{
	protected internal SBLists.ArrayList FList;
	protected internal TElBoxFolder FOwner;
	/// <summary>
	/// Frees this collection's items and then mirrors only whether Source has a list: none, or an
	/// empty one. No collaborations are copied. Source must be non-null.
	/// </summary>
	protected internal void Assign(TElBoxCollaborations Source)
	{
		Clear();
		if (Source.FList == null)
		{
			object tmpRefParam126 = FList;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam126);
			FList = (SBLists.ArrayList) tmpRefParam126;
		}
		else if (FList == null)
		{
			FList = new SBLists.ArrayList();
		}
	}
	/// <summary>
	/// Frees every collaboration but keeps the list object. Destroy also frees the list.
	/// </summary>
	protected internal void Clear()
	{
		if ((FList == null ? true : FList.Count == 0))
			return ;
		int tmp127 = FList.Count - 1;
		int i = 0;
		if ((i <= tmp127))
		{
			tmp127++;
			do 
			{
				TElBoxCollaboration c = ((TElBoxCollaboration) FList[i]);
				if ((c != null))
				{
					FList[i] = null;
					object tmpRefParam128 = c;
					SBUtils.__Global.FreeAndNil(ref tmpRefParam128);
					c = (TElBoxCollaboration) tmpRefParam128;
				}
				i++;
			}
			while (!(i == tmp127));
		}
		FList.Clear();
	}
	/// <summary>
	/// Reading the count triggers a server fetch when the list has not been loaded yet.
	/// </summary>
	protected internal int GetCount()
	{
		if ((FList == null))
		{
			Refresh();
		}
		int Result = FList.Count;
		return Result;
	}
	protected internal TElBoxCollaboration GetItem(int Index)
	{
		if ((FList == null))
		{
			Refresh();
		}
		return ((TElBoxCollaboration) FList[Index]);
	}
	protected internal TElBoxDataStorage GetStorage()
	{
		if ((FOwner == null))
		{
			throw new EElBoxDataStorageError(129043, "Box data storage not found");
		}
		TElBoxDataStorage Result = FOwner.GetStorage();
		return Result;
	}
	/// <summary>
	/// Removes only the local entry: the item is not freed here and no server request is made.
	/// </summary>
	protected internal void Remove(TElBoxCollaboration Collaboration)
	{
		if ((FList != null))
		{
			FList.Remove(Collaboration);
		}
	}
	/// <summary>
	/// Starts not loaded; the first Count, indexer or Add call fetches from the server.
	/// </summary>
	public TElBoxCollaborations(TElBoxFolder AOwner) 
	{
		FOwner = AOwner;
		FList = null;
	}
	/// <summary>
	/// Frees the items and the list, then drops the owner reference.
	/// </summary>
	public override void Destroy()
	{
		Clear();
		object tmpRefParam129 = FList;
		SBUtils.__Global.FreeAndNil(ref tmpRefParam129);
		FList = (SBLists.ArrayList) tmpRefParam129;
		FOwner = null;
		base.Destroy();
	}
	/// <summary>
	/// Creates a collaboration that gives a group the given role on the owner folder, then appends
	/// it locally.
	/// </summary>
	public TElBoxCollaboration Add(TElBoxGroupInfo Group, TSBBoxCollaborationRole Role, bool Notify)
	{
		SBJSON.TElJsonObject Params;
		SBJSON.TElJsonObject O;
		TElBoxCollaboration Result;
		// Loads the list first, since FList.Add below needs a non-null list.
		if ((FList == null))
		{
			Refresh();
		}
		// Builds
		// {"item":{"type":"folder","id":…},"accessible_by":{"type":"group","id":…},"role":…}. Each
		// nested object is attached to Params before O is reused.
		Params = new SBJSON.TElJsonObject();
		try
		{
			O = new SBJSON.TElJsonObject();
			Params["item"] = O;
			O.SetStringValue("type", "folder");
			O.SetStringValue("id", FOwner.ID);
			O = new SBJSON.TElJsonObject();
			Params["accessible_by"] = O;
			O.SetStringValue("type", "group");
			O.SetStringValue("id", Group.ID);
			Params.SetStringValue("role", __Global.CollaborationRoleToStr(Role));
			// O now holds the server's response, which is loaded into the new collaboration.
			O = GetStorage().CollaborationCreate(Params, Notify, SBStrUtils.__Global.EmptyString);
			Result = new TElBoxCollaboration(FOwner);
			try
			{
				// The response is freed once loaded, before the item is appended.
				Result.Load(O, false);
				object tmpRefParam130 = O;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam130);
				O = (SBJSON.TElJsonObject) tmpRefParam130;
				FList.Add(Result);
			}
			catch (Exception E)
			{
				// On failure both the new collaboration and the response are freed before
				// rethrowing, so the list is unchanged.
				object tmpRefParam131 = Result;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam131);
				Result = (TElBoxCollaboration) tmpRefParam131;
				object tmpRefParam132 = O;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam132);
				O = (SBJSON.TElJsonObject) tmpRefParam132;
				throw;
			}

		}		finally
		{
			object tmpRefParam133 = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam133);
			Params = (SBJSON.TElJsonObject) tmpRefParam133;
		}
		return Result;
	}
	/// <summary>
	/// Same request as the group overload, with accessible_by naming a user by ID.
	/// </summary>
	public TElBoxCollaboration Add(TElBoxUserInfo User, TSBBoxCollaborationRole Role, bool Notify)
	{
		SBJSON.TElJsonObject Params;
		SBJSON.TElJsonObject O;
		TElBoxCollaboration Result;
		if ((FList == null))
		{
			Refresh();
		}
		Params = new SBJSON.TElJsonObject();
		try
		{
			O = new SBJSON.TElJsonObject();
			Params["item"] = O;
			O.SetStringValue("type", "folder");
			O.SetStringValue("id", FOwner.ID);
			O = new SBJSON.TElJsonObject();
			Params["accessible_by"] = O;
			O.SetStringValue("type", "user");
			O.SetStringValue("id", User.ID);
			Params.SetStringValue("role", __Global.CollaborationRoleToStr(Role));
			O = GetStorage().CollaborationCreate(Params, Notify, SBStrUtils.__Global.EmptyString);
			Result = new TElBoxCollaboration(FOwner);
			try
			{
				Result.Load(O, false);
				object tmpRefParam134 = O;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam134);
				O = (SBJSON.TElJsonObject) tmpRefParam134;
				FList.Add(Result);
			}
			catch (Exception E)
			{
				object tmpRefParam135 = Result;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam135);
				Result = (TElBoxCollaboration) tmpRefParam135;
				object tmpRefParam136 = O;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam136);
				O = (SBJSON.TElJsonObject) tmpRefParam136;
				throw;
			}

		}		finally
		{
			object tmpRefParam137 = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam137);
			Params = (SBJSON.TElJsonObject) tmpRefParam137;
		}
		return Result;
	}
	/// <summary>
	/// Same request, with the user named by login instead of ID.
	/// </summary>
	public TElBoxCollaboration Add(string UserLogin, TSBBoxCollaborationRole Role, bool Notify)
	{
		SBJSON.TElJsonObject Params;
		SBJSON.TElJsonObject O;
		TElBoxCollaboration Result;
		if ((FList == null))
		{
			Refresh();
		}
		Params = new SBJSON.TElJsonObject();
		try
		{
			O = new SBJSON.TElJsonObject();
			Params["item"] = O;
			O.SetStringValue("type", "folder");
			O.SetStringValue("id", FOwner.ID);
			O = new SBJSON.TElJsonObject();
			Params["accessible_by"] = O;
			O.SetStringValue("type", "user");
			O.SetStringValue("login", UserLogin);
			Params.SetStringValue("role", __Global.CollaborationRoleToStr(Role));
			O = GetStorage().CollaborationCreate(Params, Notify, SBStrUtils.__Global.EmptyString);
			Result = new TElBoxCollaboration(FOwner);
			try
			{
				Result.Load(O, false);
				object tmpRefParam138 = O;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam138);
				O = (SBJSON.TElJsonObject) tmpRefParam138;
				FList.Add(Result);
			}
			catch (Exception E)
			{
				object tmpRefParam139 = Result;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam139);
				Result = (TElBoxCollaboration) tmpRefParam139;
				object tmpRefParam140 = O;
				SBUtils.__Global.FreeAndNil(ref tmpRefParam140);
				O = (SBJSON.TElJsonObject) tmpRefParam140;
				throw;
			}

		}		finally
		{
			object tmpRefParam141 = Params;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam141);
			Params = (SBJSON.TElJsonObject) tmpRefParam141;
		}
		return Result;
	}
	/// <summary>
	/// Linear search by collaboration ID; returns -1 when nothing matches or the list is empty or
	/// not loaded.
	/// </summary>
	public int IndexOf(string ID)
	{
		if ((FList != null && FList.Count != 0))
		{
			int tmp142 = FList.Count - 1;
			int i = 0;
			if ((i <= tmp142))
			{
				tmp142++;
				do 
				{
					TElBoxCollaboration c = ((TElBoxCollaboration) FList[i]);
					if ((c != null && SBStrUtils.__Global.StringEquals(c.ID, ID)))
					{
						return i;
					}
					i++;
				}
				while (!(i == tmp142));
			}
		}
		return -1;
	}
	public int IndexOf(TElBoxCollaboration Collaboration)
	{
		int Result = 0;
		if ((FList == null))
		{
			Result = -1;
		}
		else
		{
			Result = FList.IndexOf(Collaboration);
		}
		return Result;
	}
	/// <summary>
	/// Same rebuild as the comment refresh: entries of type "collaboration" with a non-empty ID are
	/// matched by ID, matches are reused and updated, unmatched items are freed, and FList is
	/// replaced.
	/// </summary>
	public void Refresh()
	{
		SBJSON.TElJsonObject Response;
		SBJSON.TElJsonArray Entries;
		SBLists.ArrayList NewList;
		int i, idx;
		string S;
		TElBoxCollaboration c;
		Response = GetStorage().CollaborationList(FOwner.ID, SBStrUtils.__Global.EmptyString);
		try
		{
			Entries = Response.GetArrayIfExists("entries");
			if ((Entries == null))
			{
				throw new EElBoxDataStorageError(129069, "Invalid server response received");
			}
			// An empty server result empties a loaded list but leaves it allocated.
			if ((FList != null && Entries.Length == 0))
			{
				Clear();
				return ;
			}
			NewList = new SBLists.ArrayList();
			NewList.Capacity = Entries.Length;
			for (i = 0; i < Entries.Length; i++)
			{
				SBJSON.TElJsonObject it = Entries.GetObjectIfExists(i);
				if ((it == null))
					continue;
				S = it.GetStringValue("type", SBStrUtils.__Global.EmptyString);
				if ((!SBStrUtils.__Global.StringEquals(S, "collaboration")))
					continue;
				S = it.GetStringValue("id", SBStrUtils.__Global.EmptyString);
				if ((SBStrUtils.__Global.StringIsEmpty(S)))
					continue;
				if ((FList == null))
				{
					idx = -1;
				}
				else
				{
					idx = IndexOf(S);
				}
				if ((idx < 0))
				{
					c = new TElBoxCollaboration(FOwner);
					try
					{
						c.Load(it, false);
					}
					catch (Exception E)
					{
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
						{
							throw;
						}
						object tmpRefParam146 = c;
						SBUtils.__Global.FreeAndNil(ref tmpRefParam146);
						c = (TElBoxCollaboration) tmpRefParam146;
						continue;
					}

				}
				else
				{
					// Nulling the old slot keeps the reused item from being freed by the Clear
					// call after the loop.
					c = ((TElBoxCollaboration) FList[idx]);
					FList[idx] = null;
					try
					{
						c.Load(it, true);
					}
					catch (Exception E)
					{
						if ((SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)))
						{
							throw;
						}
						object tmpRefParam147 = c;
						SBUtils.__Global.FreeAndNil(ref tmpRefParam147);
						c = (TElBoxCollaboration) tmpRefParam147;
						continue;
					}

				}
				NewList.Add(c);
			}
			// Clear frees only the collaborations the server did not return; then the old list is
			// freed and replaced by NewList.
			Clear();
			object tmpRefParam148 = FList;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam148);
			FList = (SBLists.ArrayList) tmpRefParam148;
			FList = NewList;
		}
		finally
		{
			object tmpRefParam149 = Response;
			SBUtils.__Global.FreeAndNil(ref tmpRefParam149);
			Response = (SBJSON.TElJsonObject) tmpRefParam149;
		}
	}
	/// <summary>
	/// May call the server, because GetCount refreshes an unloaded list.
	/// </summary>
	public int Count
	{
		get
		{
			return GetCount();
		}
	}
	/// <summary>
	/// May call the server, because GetItem refreshes an unloaded list before indexing.
	/// </summary>
	public TElBoxCollaboration this[int Index]
	{
		get
		{
			return GetItem(Index);
		}
	}
}
}
