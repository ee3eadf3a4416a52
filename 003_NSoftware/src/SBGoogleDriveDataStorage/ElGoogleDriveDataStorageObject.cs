/*
 * Holds the metadata of one Google Drive file item and forwards actions on it to its owning
 * storage. Load fills the fields from a JSON object of kind "drive#file". It either clears
 * everything first or, in update mode, keeps current values for keys the response lacks. The
 * owners, last-modifying and trashing users, permissions, properties and comments are child
 * objects owned by this item; Clear, Assign and Destroy keep them consistent. Setters and actions
 * such as copy, move, rename, trash and refresh call the storage returned by GetStorage, which
 * throws when no storage is attached.
 */
using System;
using System.IO;

using SBTypes;
using SBConstants;
using SBDataStorage;
using SBStrUtils;
using SBLists;
using SBUtils;
using SBBaseClasses;
using SBDumper;
using SBJSON;

namespace SBGoogleDriveDataStorage
{
[PopulateAsyncMethods(true)]
public class TElGoogleDriveDataStorageObject : TElCustomDataStorageObject
{
/// <summary>
/// True when an entry of the "spaces" array in the loaded JSON equals "appDataFolder"; it is
/// recomputed only when a response contains that array.
/// </summary>
protected internal bool FAppDataContents;

/// <summary>
/// Created in the constructor with this item as owner, emptied by Clear and freed in Destroy.
/// </summary>
protected internal TElGoogleDriveComments FComments;

protected internal DateTime FCreatedDate;

protected internal string FDescription;

protected internal bool FEditable;

protected internal bool FCopyable;

protected internal bool FExplicitlyTrashed;

protected internal string FIconLink;

protected internal string FID;

protected internal string FKind;

/// <summary>
/// Null until a response carries "lastModifyingUser"; owned by this item and freed by Clear and
/// Destroy.
/// </summary>
protected internal TElGoogleDriveUser FLastModifyingUser;

protected internal DateTime FLastViewedByMeDate;

protected internal string FMimeType;

protected internal DateTime FModifiedByMeDate;

protected internal DateTime FModifiedDate;

/// <summary>
/// Holds TElGoogleDriveUser instances owned by this item; ClearOwners frees them before emptying
/// the list.
/// </summary>
protected internal ArrayList FOwners;

/// <summary>
/// Parent IDs as read from the "parents" array; the Parent property only yields a value when there
/// is exactly one.
/// </summary>
protected internal string[] FParents;

protected internal TElGoogleDrivePermissions FPermissions;

protected internal TElGoogleDriveProperties FProperties;

protected internal bool FCopyRequiresWriterPermission;

protected internal bool FShared;

protected internal DateTime FSharedWithMeDate;

protected internal bool FStarred;

/// <summary>
/// Back-reference to the owning storage; Destroy drops it without freeing it.
/// </summary>
protected internal TElGoogleDriveDataStorage FStorage;

protected internal string FThumbnailLink;

protected internal bool FTrashed;

protected internal bool FViewedByMe;

protected internal string FWebContentLink;

protected internal string FWebViewLink;

protected internal bool FWritersCanShare;

protected internal string FTeamDriveId;

protected internal bool FHasAugmentedPermissions;

protected internal bool FCanMoveTeamDriveItem;

protected internal bool FCanReadTeamDrive;

/// <summary>
/// Loaded, owned and freed the same way as FLastModifyingUser.
/// </summary>
protected internal TElGoogleDriveUser FTrashingUser;

protected internal DateTime FTrashedTime;

/// <summary>
/// The library helper takes a ref object, so the field is passed through a local object and cast
/// back; afterwards the field holds whatever the helper left, normally null.
/// </summary>
private static void FreeAndNil<T>(ref T Value) where T : class
{
	object obj = Value;
	SBUtils.__Global.FreeAndNil(ref obj);
	Value = obj as T;
}

/// <summary>
/// Frees every owner and empties the list. stop is raised to Count, so the do-while visits indices
/// 0..Count-1; with three owners, stop goes 2→3 and i takes 0, 1 and 2. Each slot is nulled before
/// its user is freed so the list never refers to a freed object.
/// </summary>
protected internal void ClearOwners()
{
	if (FOwners.Count != 0)
	{
		int i = 0;
		TElGoogleDriveUser user = null;
		int stop = FOwners.Count - 1;
		if (i <= stop)
		{
			stop++;
			do
			{
				user = FOwners[i] as TElGoogleDriveUser;
				FOwners[i] = null;
				FreeAndNil(ref user);
				i++;
			} while(i != stop);
		}

		FOwners.Clear();
	}
}

/// <summary>
/// Virtual so a subclass can supply the ID differently; the ID property reads through this method
/// rather than the field.
/// </summary>
protected internal virtual string GetID()
{
	string result = FID;
	return result;
}

/// <summary>
/// Every storage-backed operation goes through here, so an item without storage fails with error
/// 129043 before any request is built.
/// </summary>
protected internal TElGoogleDriveDataStorage GetStorage()
{
	if (FStorage == null)
	{
		throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
	}

	TElGoogleDriveDataStorage result = FStorage;
	return result;
}

/// <summary>
/// With Update false the item is cleared, "kind" must equal "drive#file" or error 129069 is thrown,
/// and "id" is read without a fallback. With Update true each missing key keeps the current value.
/// The date fields are reassigned from the parser on every call, with the empty string when their
/// key is absent, rather than defaulting to their current value.
/// </summary>
protected internal virtual void Load(TElJsonObject Data, bool Update)
{
	TElGoogleDriveDataStorageObject Self = this;
	// Debug output is written only when a dumper is set and its level is not off.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlOff)
	{
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorageObject", "Load", "Data: " + Data.Text);
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorageObject", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
	}

	if (!Update)
	{
		// Clearing first means nothing from a previously loaded item survives a full load.
		Clear();
		FKind = Data.GetStringValue("kind");
		if (!SBStrUtils.__Global.StringEquals(FKind, "drive#file"))
		{
			throw new EElGoogleDriveDataStorageError(129069, "Invalid server response received");
		}

		FID = Data.GetStringValue("id");
	}
	else
	{
		// In update mode a partial response may omit kind and id, so the current values serve as
		// defaults.
		FKind = Data.GetStringValue("kind", FKind);
		FID = Data.GetStringValue("id", FID);
	}

	FWebViewLink = Data.GetStringValue("webViewLink", FWebViewLink);
	// The flag is reset to false only when "spaces" is present; the loop stops at the first
	// "appDataFolder" entry.
	TElJsonArray arr = Data.GetArrayIfExists("spaces");
	if (arr != null)
	{
		FAppDataContents = false;
		int i = 0;
		int stop = arr.Length - 1;
		if (i <= stop)
		{
			stop++;
			do
			{
				if (SBStrUtils.__Global.StringEquals(arr.GetStringValue(i, SBStrUtils.__Global.EmptyString), "appDataFolder", true))
				{
					FAppDataContents = true;
					break;
				}

				i++;
			} while(i != stop);
		}
	}

	FDescription = Data.GetStringValue("description", FDescription);
	FExplicitlyTrashed = Data.GetBooleanValue("explicitlyTrashed", FExplicitlyTrashed);
	FIconLink = Data.GetStringValue("iconLink", FIconLink);
	FMimeType = Data.GetStringValue("mimeType", FMimeType);
	FName = Data.GetStringValue("name", FName);
	FShared = Data.GetBooleanValue("shared", FShared);
	FThumbnailLink = Data.GetStringValue("thumbnailLink", FThumbnailLink);
	FWebContentLink = Data.GetStringValue("webContentLink", FWebContentLink);
	FWritersCanShare = Data.GetBooleanValue("writersCanShare", FWritersCanShare);
	FCreatedDate = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("createdTime", SBStrUtils.__Global.EmptyString));
	FLastViewedByMeDate = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("viewedByMeTime", SBStrUtils.__Global.EmptyString));
	FModifiedByMeDate = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("modifiedByMeTime", SBStrUtils.__Global.EmptyString));
	FModifiedDate = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("modifiedTime", SBStrUtils.__Global.EmptyString));
	FSharedWithMeDate = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("sharedWithMeTime", SBStrUtils.__Global.EmptyString));
	FTrashedTime = __Global.ParseGoogleDriveDateTime(Data.GetStringValue("trashedTime", SBStrUtils.__Global.EmptyString));
	FTeamDriveId = Data.GetStringValue("teamDriveId", FTeamDriveId);
	FHasAugmentedPermissions = Data.GetBooleanValue("hasAugmentedPermissions", FHasAugmentedPermissions);
	// The four capability flags change only when a "capabilities" object is present; otherwise
	// they keep their values.
	TElJsonObject o = Data.GetObjectIfExists("capabilities");
	if (o != null)
	{
		FEditable = o.GetBooleanValue("canEdit", FEditable);
		FCopyable = o.GetBooleanValue("canCopy", FCopyable);
		FCanMoveTeamDriveItem = o.GetBooleanValue("canMoveTeamDriveItem", FCanMoveTeamDriveItem);
		FCanReadTeamDrive = o.GetBooleanValue("canReadTeamDrive", FCanReadTeamDrive);
	}

	FCopyRequiresWriterPermission = Data.GetBooleanValue("copyRequiresWriterPermission", FCopyRequiresWriterPermission);
	FStarred = Data.GetBooleanValue("starred", FStarred);
	FTrashed = Data.GetBooleanValue("trashed", FTrashed);
	FViewedByMe = Data.GetBooleanValue("viewedByMe", FViewedByMe);
	// A present "owners" array replaces the whole owner list, even in update mode.
	arr = Data.GetArrayIfExists("owners");
	if (arr != null)
	{
		Self.LoadOwners(arr);
	}

	// The array is resized to the JSON length and every entry copied; when "parents" is absent the
	// previous parents stay, which after a full load means the empty array left by Clear.
	arr = Data.GetArrayIfExists("parents");
	if (arr != null)
	{
		SBUtils.__Global.SetLength(ref FParents, arr.Length);
		int i = 0;
		int stop = arr.Length - 1;
		if (i <= stop)
		{
			stop++;
			do
			{
				FParents[i] = arr.GetStringValue(i);
				i++;
			} while(i != stop);
		}
	}

	// The user is created lazily and loaded with the same Update flag. If loading throws and
	// DefaultExceptionHandler does not ask for a rethrow, a full load frees the half-filled user
	// so the field becomes null, while an update keeps the existing object.
	o = Data.GetObjectIfExists("lastModifyingUser");
	if (o != null)
	{
		if (FLastModifyingUser == null)
		{
			FLastModifyingUser = new TElGoogleDriveUser();
		}

		try
		{
			FLastModifyingUser.Load(o, Update);
		}
		catch (Exception e)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(e, Self.InternalObjectID))
			{
				throw;
			}

			if (!Update)
			{
				FreeAndNil(ref FLastModifyingUser);
			}
		}
	}

	o = Data.GetObjectIfExists("trashingUser");
	if (o != null)
	{
		if (FTrashingUser == null)
		{
			FTrashingUser = new TElGoogleDriveUser();
		}

		try
		{
			FTrashingUser.Load(o, Update);
		}
		catch (Exception e)
		{
			if (SBBaseClasses.__Global.DefaultExceptionHandler(e, Self.InternalObjectID))
			{
				throw;
			}

			if (!Update)
			{
				FreeAndNil(ref FTrashingUser);
			}
		}
	}

	// Both "appProperties" (as private) and "properties" (as public) are loaded into the one
	// FProperties collection, tagged by visibility.
	o = Data.GetObjectIfExists("appProperties");
	if (o != null)
	{
		FProperties.Load(o, TSBGoogleDrivePropertyVisibility.gdpvPrivate, false);
	}

	o = Data.GetObjectIfExists("properties");
	if (o != null)
	{
		FProperties.Load(o, TSBGoogleDrivePropertyVisibility.gdpvPublic, false);
	}
}

/// <summary>
/// Rebuilds the owner list from a JSON array. Entries that are not objects are skipped, and an
/// owner whose Load throws without being rethrown is freed and left out, so a three-entry array
/// holding one string gives OwnerCount 2.
/// </summary>
protected internal void LoadOwners(TElJsonArray Arr)
{
	TElGoogleDriveDataStorageObject Self = this;
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLevel.dlOff)
	{
		SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorageObject", "LoadOwners", "Arr: " + Arr.Write());
	}

	ClearOwners();
	int i = 0;
	TElJsonObject obj = null;
	TElGoogleDriveUser itm = null;
	int stop = Arr.Length - 1;
	if (i <= stop)
	{
		stop++;
		do
		{
			obj = Arr.GetObjectIfExists(i);
			if ( obj != null )
			{
				itm = new TElGoogleDriveUser();
				try
				{
					itm.Load(obj, false);
					FOwners.Add(itm);
				}
				catch (Exception e)
				{
					if ( SBBaseClasses.__Global.DefaultExceptionHandler(e, Self.InternalObjectID) )
					{
						throw ;
					}
					FreeAndNil(ref itm);
				}
			}
			i++;
		} while(i != stop);
	}
}

/// <summary>
/// Sends a patch only when the value differs. The request body is {"description": Value}, passed
/// with this item to FilePatch; this method does not assign FDescription itself. The request object
/// is freed in finally even when the call throws.
/// </summary>
protected internal void SetDescription(string Value)
{
	TElGoogleDriveDataStorageObject Self = this;
	if (!SBStrUtils.__Global.StringEquals(FDescription, Value))
	{
		TElJsonObject req = new TElJsonObject();
		try
		{
			req.SetStringValue("description", Value);
			Self.GetStorage().FilePatch(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, req, SBStrUtils.__Global.EmptyString, this);
		}
		finally
		{
			FreeAndNil(ref req);
		}
	}
}

/// <summary>
/// Same patch pattern as SetDescription, comparing with DateTimeCompare and sending the value as an
/// RFC 3339 "modifiedTime" string.
/// </summary>
protected internal void SetModifiedDate(DateTime Value)
{
	TElGoogleDriveDataStorageObject Self = this;
	if (SBUtils.__Global.DateTimeCompare(FModifiedDate, Value) != 0)
	{
		TElJsonObject req = new TElJsonObject();
		try
		{
			req.SetStringValue("modifiedTime", SBUtils.__Global.DateTimeToRFC3339(Value, true));
			Self.GetStorage().FilePatch(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, req, SBStrUtils.__Global.EmptyString, this);
		}
		finally
		{
			FreeAndNil(ref req);
		}
	}
}

/// <summary>
/// Returns the empty string when no last-modifying user was loaded.
/// </summary>
protected internal string GetLastModifyingUserName()
{
	string result = (FLastModifyingUser != null) ? FLastModifyingUser.DisplayName : SBStrUtils.__Global.EmptyString;
	return result;
}

/// <summary>
/// The index goes straight to the ArrayList, so a value outside 0..OwnerCount-1 raises its
/// ArgumentOutOfRangeException.
/// </summary>
protected internal TElGoogleDriveUser GetOwner(int Index)
{
	TElGoogleDriveUser result = FOwners[Index] as TElGoogleDriveUser;
	return result;
}

protected internal int GetOwnerCount()
{
	int result = FOwners.Count;
	return result;
}

/// <summary>
/// Returns the single parent only; with zero or two parents the result is the empty string.
/// </summary>
protected internal string GetParent()
{
	string result = ((((FParents!=null) ? FParents.Length : 0) == 1) ? FParents[0] : SBStrUtils.__Global.EmptyString);
	return result;
}

/// <summary>
/// Strings start empty, dates start at EmptyDateTime, and the permissions, properties and comments
/// collections are created here with this item as owner. FEditable and FCopyable are not assigned
/// and keep the C# default false.
/// </summary>
public TElGoogleDriveDataStorageObject(TElGoogleDriveDataStorage AStorage)
{
	FStorage = AStorage;
	FWebViewLink = SBStrUtils.__Global.EmptyString;
	FAppDataContents = false;
	FComments = new TElGoogleDriveComments(this);
	FCreatedDate = SBUtils.__Global.EmptyDateTime();
	FDescription = SBStrUtils.__Global.EmptyString;
	FExplicitlyTrashed = false;
	FIconLink = SBStrUtils.__Global.EmptyString;
	FID = SBStrUtils.__Global.EmptyString;
	FKind = SBStrUtils.__Global.EmptyString;
	FLastModifyingUser = null;
	FLastViewedByMeDate = SBUtils.__Global.EmptyDateTime();
	FMimeType = SBStrUtils.__Global.EmptyString;
	FModifiedByMeDate = SBUtils.__Global.EmptyDateTime();
	FModifiedDate = SBUtils.__Global.EmptyDateTime();
	FOwners = new ArrayList();
	SBUtils.__Global.SetLength(ref FParents, 0);
	FPermissions = new TElGoogleDrivePermissions(this);
	FProperties = new TElGoogleDriveProperties(this);
	FCopyRequiresWriterPermission = false;
	FShared = false;
	FSharedWithMeDate = SBUtils.__Global.EmptyDateTime();
	FStarred = false;
	FThumbnailLink = SBStrUtils.__Global.EmptyString;
	FTrashed = false;
	FViewedByMe = false;
	FWebContentLink = SBStrUtils.__Global.EmptyString;
	FWritersCanShare = false;
	FTeamDriveId = SBStrUtils.__Global.EmptyString;
	FHasAugmentedPermissions = false;
	FCanMoveTeamDriveItem = false;
	FCanReadTeamDrive = false;
	FTrashingUser = null;
	FTrashedTime = SBUtils.__Global.EmptyDateTime();
}

/// <summary>
/// Strings and the parents array are released, then child objects freed. Owners are freed through
/// ClearOwners before the list itself, and the storage reference is only dropped before
/// base.Destroy runs.
/// </summary>
public override void Destroy()
{
	TElGoogleDriveDataStorageObject Self = this;
	SBUtils.__Global.ReleaseString(ref FWebViewLink);
	SBUtils.__Global.ReleaseString(ref FDescription);
	SBUtils.__Global.ReleaseString(ref FIconLink);
	SBUtils.__Global.ReleaseString(ref FID);
	SBUtils.__Global.ReleaseString(ref FKind);
	SBUtils.__Global.ReleaseString(ref FMimeType);
	SBUtils.__Global.ReleaseString(ref FThumbnailLink);
	SBUtils.__Global.ReleaseString(ref FWebContentLink);
	SBUtils.__Global.ReleaseString(ref FTeamDriveId);
	SBUtils.__Global.ReleaseArray(ref FParents);
	FreeAndNil(ref FLastModifyingUser);
	FreeAndNil(ref FPermissions);
	FreeAndNil(ref FProperties);
	FreeAndNil(ref FComments);
	FreeAndNil(ref FTrashingUser);
	Self.ClearOwners();
	FreeAndNil(ref FOwners);
	FStorage = null;
	base.Destroy();
}

/// <summary>
/// Fields are copied only when Source is the same class. Dates and the parents array are cloned so
/// no storage is shared, permissions and properties are assigned into this item's existing
/// collections, and users are cloned or freed to match the source. Owners, comments, FEditable and
/// FCopyable are not touched here.
/// </summary>
public override void Assign(TElCustomDataStorageObject Source)
{
	base.Assign(Source);
	if (Source is TElGoogleDriveDataStorageObject)
	{
		TElGoogleDriveDataStorageObject ssrc = Source as TElGoogleDriveDataStorageObject;
		FWebViewLink = ssrc.FWebViewLink;
		FAppDataContents = ssrc.FAppDataContents;
		FCreatedDate = SBUtils.__Global.DateTimeClone(ssrc.FCreatedDate);
		FDescription = ssrc.FDescription;
		FExplicitlyTrashed = ssrc.FExplicitlyTrashed;
		FIconLink = ssrc.FIconLink;
		FID = ssrc.FID;
		FKind = ssrc.FKind;
		FLastViewedByMeDate = SBUtils.__Global.DateTimeClone(ssrc.FLastViewedByMeDate);
		FMimeType = ssrc.FMimeType;
		FModifiedByMeDate = SBUtils.__Global.DateTimeClone(ssrc.FModifiedByMeDate);
		FModifiedDate = SBUtils.__Global.DateTimeClone(ssrc.FModifiedDate);
		FParents = SBUtils.__Global.CloneArray(ssrc.FParents);
		FPermissions.Assign(ssrc.FPermissions);
		FProperties.Assign(ssrc.FProperties);
		FCopyRequiresWriterPermission = ssrc.FCopyRequiresWriterPermission;
		FShared = ssrc.FShared;
		FSharedWithMeDate = SBUtils.__Global.DateTimeClone(ssrc.FSharedWithMeDate);
		FStarred = ssrc.FStarred;
		FThumbnailLink = ssrc.FThumbnailLink;
		FTrashed = ssrc.FTrashed;
		FViewedByMe = ssrc.FViewedByMe;
		FWebContentLink = ssrc.FWebContentLink;
		FWritersCanShare = ssrc.FWritersCanShare;
		FTeamDriveId = ssrc.FTeamDriveId;
		FHasAugmentedPermissions = ssrc.FHasAugmentedPermissions;
		FCanMoveTeamDriveItem = ssrc.FCanMoveTeamDriveItem;
		FCanReadTeamDrive = ssrc.FCanReadTeamDrive;
		FTrashedTime = ssrc.FTrashedTime;
		if (ssrc.FLastModifyingUser == null)
		{
			FreeAndNil(ref FLastModifyingUser);
		}
		else
		{
			FLastModifyingUser = ssrc.FLastModifyingUser.Clone();
		}

		if (ssrc.FTrashingUser == null)
		{
			FreeAndNil(ref FTrashingUser);
		}
		else
		{
			FTrashingUser = ssrc.FTrashingUser.Clone();
		}
	}
}

/// <summary>
/// Returns fields to their constructor values but keeps the permissions, properties and comments
/// collections, only emptying them. FEditable and FCopyable are not reset here.
/// </summary>
public virtual void Clear()
{
	TElGoogleDriveDataStorageObject Self = this;
	FWebViewLink = SBStrUtils.__Global.EmptyString;
	FAppDataContents = false;
	FCreatedDate = SBUtils.__Global.EmptyDateTime();
	FDescription = SBStrUtils.__Global.EmptyString;
	FExplicitlyTrashed = false;
	FIconLink = SBStrUtils.__Global.EmptyString;
	FID = SBStrUtils.__Global.EmptyString;
	FKind = SBStrUtils.__Global.EmptyString;
	FMimeType = SBStrUtils.__Global.EmptyString;
	FModifiedByMeDate = SBUtils.__Global.EmptyDateTime();
	FModifiedDate = SBUtils.__Global.EmptyDateTime();
	FName = SBStrUtils.__Global.EmptyString;
	SBUtils.__Global.SetLength(ref FParents, 0);
	FCopyRequiresWriterPermission = false;
	FShared = false;
	FSharedWithMeDate = SBUtils.__Global.EmptyDateTime();
	FStarred = false;
	FThumbnailLink = SBStrUtils.__Global.EmptyString;
	FTrashed = false;
	FViewedByMe = false;
	FWebContentLink = SBStrUtils.__Global.EmptyString;
	FWritersCanShare = false;
	FTeamDriveId = SBStrUtils.__Global.EmptyString;
	FHasAugmentedPermissions = false;
	FCanMoveTeamDriveItem = false;
	FCanReadTeamDrive = false;
	FTrashedTime = SBUtils.__Global.EmptyDateTime();
	FreeAndNil(ref FLastModifyingUser);
	FreeAndNil(ref FTrashingUser);
	FPermissions.Clear();
	FProperties.Clear();
	FComments.Clear();
	Self.ClearOwners();
}

/// <summary>
/// The result is the object returned by the storage's CopyObject for this item.
/// </summary>
public TElGoogleDriveDataStorageObject Copy(TElGoogleDriveFolder Destination)
{
	TElGoogleDriveDataStorageObject Self = this;
	TElGoogleDriveDataStorageObject result = Self.GetStorage().CopyObject(this, Destination);
	return result;
}

public TElGoogleDriveDataStorageObject Copy(TElGoogleDriveTeamDrive Destination)
{
	TElGoogleDriveDataStorageObject Self = this;
	TElGoogleDriveDataStorageObject result = Self.GetStorage().CopyObject(this, Destination);
	return result;
}

/// <summary>
/// DeleteObject takes a ref argument, so this item is passed through a local variable; whatever the
/// call writes back to it is discarded here.
/// </summary>
public void Delete()
{
	TElGoogleDriveDataStorageObject Self = this;
	TElCustomDataStorageObject obj;
	obj = this;
	Self.GetStorage().DeleteObject(ref obj);
}

public bool GetThumbnail(Stream Stream)
{
	TElGoogleDriveDataStorageObject Self = this;
	bool result = Self.GetStorage().GetObjectThumbnail(this, Stream);
	return result;
}

public void Move(TElGoogleDriveFolder Destination)
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().MoveObject(this, Destination);
}

public void Move(TElGoogleDriveFolder[] Destinations)
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().MoveObject(this, Destinations);
}

public void Move(TElGoogleDriveTeamDrive Destination)
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().MoveObject(this, Destination);
}

public void Move(TElGoogleDriveTeamDrive[] Destinations)
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().MoveObject(this, Destinations);
}

/// <summary>
/// Requests the metadata again by FID and passes this item as the target of the call.
/// </summary>
public void Refresh()
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().FileGet(FID, SBStrUtils.__Global.EmptyString, this);
}

/// <summary>
/// Same ref-through-a-local pattern as Delete.
/// </summary>
public void Release()
{
	TElGoogleDriveDataStorageObject Self = this;
	TElCustomDataStorageObject obj;
	obj = this;
	Self.GetStorage().ReleaseObject(ref obj);
}

public void Rename(string NewName)
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().RenameObject(this, NewName);
}

/// <summary>
/// Touch, Trash and Untrash identify the item only by FID and pass this item along to the storage
/// call.
/// </summary>
public void Touch()
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().FileTouch(FID, SBStrUtils.__Global.EmptyString, this);
}

public void Trash()
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().FileTrash(FID, SBStrUtils.__Global.EmptyString, this);
}

public void Untrash()
{
	TElGoogleDriveDataStorageObject Self = this;
	Self.GetStorage().FileUntrash(FID, SBStrUtils.__Global.EmptyString, this);
}

public bool AppDataContents
{
	get { return FAppDataContents; }
}

public TElGoogleDriveComments Comments
{
	get { return FComments; }
}

public DateTime CreatedDate
{
	get { return FCreatedDate; }
}

public string Description
{
	get { return FDescription; }
	set 
	{
		TElGoogleDriveDataStorageObject Self = this;
		Self.SetDescription(value);
	}
}

public bool Editable
{
	get { return FEditable; }
}

public bool Copyable
{
	get { return FCopyable; }
}

public bool ExplicitlyTrashed
{
	get { return FExplicitlyTrashed; }
}

public string IconLink
{
	get { return FIconLink; }
}

/// <summary>
/// Read through the virtual GetID, not the field.
/// </summary>
public string ID
{
	get { return GetID(); }
}

public string Kind
{
	get { return FKind; }
}

public TElGoogleDriveUser LastModifyingUser
{
	get { return FLastModifyingUser; }
}

public string LastModifyingUserName
{
	get 
	{
		TElGoogleDriveDataStorageObject Self = this;
		return Self.GetLastModifyingUserName();
	}
}

public DateTime LastViewedByMeDate
{
	get { return FLastViewedByMeDate; }
}

public string MimeType
{
	get { return FMimeType; }
}

public DateTime ModifiedByMeDate
{
	get { return FModifiedByMeDate; }
}

public DateTime ModifiedDate
{
	get { return FModifiedDate; }
	set 
	{
		TElGoogleDriveDataStorageObject Self = this;
		Self.SetModifiedDate(value);
	}
}

public int OwnerCount
{
	get 
	{
		TElGoogleDriveDataStorageObject Self = this;
		return Self.GetOwnerCount();
	}
}

/// <summary>
/// IndexerName exposes this indexer as "Owners"; valid indices run from 0 to OwnerCount - 1.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("Owners")]
public TElGoogleDriveUser this[int Index]
{
	get 
	{
		TElGoogleDriveDataStorageObject Self = this;
		return Self.GetOwner(Index);
	}
}

public string Parent
{
	get 
	{
		TElGoogleDriveDataStorageObject Self = this;
		return Self.GetParent();
	}
}

/// <summary>
/// Returns the internal array itself, so changes made through it change this item's parents.
/// </summary>
public string[] Parents
{
	get { return FParents; }
}

public TElGoogleDrivePermissions Permissions
{
	get { return FPermissions; }
}

public TElGoogleDriveProperties Properties
{
	get { return FProperties; }
}

    /// <summary>
    /// Follows the patch pattern of SetDescription with a boolean body; the setter does not assign
    /// the field itself.
    /// </summary>
    public bool CopyRequiresWriterPermission
    {
        get { return FCopyRequiresWriterPermission; }
        set
        {
            if (FCopyRequiresWriterPermission != value)
            {
                TElJsonObject req = new TElJsonObject();
                try
                {
                    req.SetBooleanValue("copyRequiresWriterPermission", value);
                    GetStorage().FilePatch(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, req, SBStrUtils.__Global.EmptyString, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                }
            }
        }
    }

    public bool Shared
{
	get { return FShared; }
}

public DateTime SharedWithMeDate
{
	get { return FSharedWithMeDate; }
}

    /// <summary>
    /// Sends a boolean "starred" patch only when the value differs; the field is not assigned here.
    /// </summary>
    public bool Starred
    {
        get { return FStarred; }
        set
        {
            if (FStarred != value)
            {
                TElJsonObject req = new TElJsonObject();
                try
                {
                    req.SetBooleanValue("starred", value);
                    GetStorage().FilePatch(FID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, req, SBStrUtils.__Global.EmptyString, this);
                }
                finally
                {
                    FreeAndNil(ref req);
                }
            }
        }
    }

    public string ThumbnailLink
{
	get { return FThumbnailLink; }
}

public bool Trashed
{
	get { return FTrashed; }
}

public bool ViewedByMe
{
	get { return FViewedByMe; }
}

public string WebContentLink
{
	get { return FWebContentLink; }
}

public string WebViewLink
{
	get { return FWebViewLink; }
}

public bool WritersCanShare
{
	get { return FWritersCanShare; }
}

public string TeamDriveId
{
	get { return FTeamDriveId; }
}

public bool HasAugmentedPermissions
{
	get { return FHasAugmentedPermissions; }
}

public bool CanMoveTeamDriveItem
{
	get { return FCanMoveTeamDriveItem; }
}

public bool CanReadTeamDrive
{
	get { return FCanReadTeamDrive; }
}

public TElGoogleDriveUser TrashingUser
{
	get { return FTrashingUser; }
}

public DateTime TrashedTime
{
	get { return FTrashedTime; }
}

public class MetaClass
{
	public static readonly TElGoogleDriveDataStorageObject.MetaClass Instance = new TElGoogleDriveDataStorageObject.MetaClass();
	protected MetaClass() {}
	
	public virtual Type ActualType()
	{
		return typeof(TElGoogleDriveDataStorageObject);
	}
	
	public virtual object @new(TElGoogleDriveDataStorage AStorage)
	{
		return new TElGoogleDriveDataStorageObject(AStorage);
	}
}
/// <summary>
/// Virtual so a subclass can return its own factory and be created through the same path.
/// </summary>
public virtual TElGoogleDriveDataStorageObject.MetaClass GetMetaClass()
{
	return TElGoogleDriveDataStorageObject.MetaClass.Instance;
}

} // TElGoogleDriveDataStorageObject

} // SBGoogleDriveDataStorage
