/*
 * Wraps several Dropbox API calls for accounts, folder listing, folder creation, metadata lookup
 * and deletion. Each method builds a JSON request object, sends it through PerformPost expecting
 * HTTP status 200, checks the shape of the reply, and turns its entries into account-info or
 * file-system objects; request and reply are released in nested finally blocks whether the call
 * succeeds or throws. When the global dumper is set and its level is not ddlNone, inputs are
 * logged before the call and results after it. Liberal mode decides whether a malformed entry is
 * skipped or recorded as null, or aborts the whole call with an error. Listing is paged:
 * FilesListFolder returns a cursor and a has-more flag, and FilesListFolderContinue takes such a
 * cursor and returns the next one in turn.
 */
using System;
using SBDataStorage;

namespace SBDropboxDataStorage {

using SBJSON;
using SBStringList;
using SBUtils;

#region Import TElDropboxDataStorage class methods

        public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage
        {
/// <summary>
/// Fetches account details for every ID in a single batch request and fills AccountInfos in the
/// order of the reply array. If AccountIDs is empty, the method returns with AccountInfos cleared
/// and sends no request. In liberal mode, an entry that fails keeps its slot as null so positions
/// still line up. For example, three IDs whose second reply entry is malformed yield [info, null,
/// info]. In strict mode the same case throws, and AccountInfos keeps only the entries added before
/// the failure.
/// </summary>
protected internal void UsersGetAccountBatch(TElStringList AccountIDs, SBLists.ArrayList AccountInfos) {
      TElDropboxDataStorage __self = this;
	TElJsonObject Request;
	TElJsonEntity Response;
	TElDropboxAccountInfo Info;
	int i;
	object Tmp;

	// Input logging runs only when a dumper is installed and its level is not ddlNone; the null
	// check keeps the logging from touching a missing list.
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) &&
		(AccountIDs != null))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
		"AccountIDs:");
		for (i = 0; i <= AccountIDs.Count - 1; i++)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
			__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
			AccountIDs[i]);
		}
	}

	// Clearing comes first, so entries from an earlier call never mix with this one and the early
	// return below leaves an empty list.
	AccountInfos.Clear();
	if (AccountIDs.Count == 0)
	{
		return;
	}

	Request = new TElJsonObject();
	try
	{
		// The IDs go out as one JSON array under account_ids, so the whole batch is a single round
		// trip.
		Request.SetArray("account_ids", __Global.StringListToJsonArray(AccountIDs));

		Response = PerformPost("https://api.dropboxapi.com/2/users/get_account_batch", Request, "application/json",
			200, false);
		try
		{
			// This endpoint answers with a top-level JSON array, unlike the other calls in this
			// class, which all expect an object.
			if (!(Response is TElJsonArray))
			{
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			}

			for (i = 0; i <= (Response as TElJsonArray).Length - 1; i++)
			{
				if ((Response as TElJsonArray).GetObject(i) is TElJsonObject)
				{
					// A fresh Info is made for each array element, and it belongs to AccountInfos
					// only once Add has succeeded.
					Info = new TElDropboxAccountInfo(this);
					try
					{
						Info.Load((Response as TElJsonArray).GetObject(i));
						AccountInfos.Add(Info);
					}
					catch (System.Exception E)
					{
						if (SBDumper.__Global.Dumper != null &&
						(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						{
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug,
							__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
							E);
						}

						// If Load fails, the partly filled Info is freed first so it is not
						// leaked. The code then either leaves a null placeholder or rethrows the
						// original exception with its stack intact.
						Tmp = Info;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Info = (TElDropboxAccountInfo)Tmp;
						if (FLiberalMode)
						{
							AccountInfos.Add(null);
						}
						else
						{
							throw;
						}
					}
				}
				else
				{
					// Elements that are not JSON objects follow the same liberal or strict rule,
					// but the strict path throws a different error code from the load failure
					// above.
					if (FLiberalMode)
					{
						AccountInfos.Add(null);
					}
					else
					{
						throw new EElDropboxDataStorageError(129065, "Invalid account info object");
					}
				}
			}
		}
		finally
		{
			// The reply is freed even when parsing throws; the outer finally then frees the
			// request, so both are released on every path.
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	// The result log skips null placeholders, because those slots have no account fields to print.
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) &&
		(AccountInfos != null))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
		"AccountInfos:");
		for (i = 0; i <= AccountInfos.Count - 1; i++)
		{
			if (!(AccountInfos[i] == null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
				"AccountID: " + (AccountInfos[i] as TElDropboxAccountInfo).AccountID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
				"DisplayName: " + (AccountInfos[i] as TElDropboxAccountInfo).DisplayName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccountBatch",
				"TeamID: " + (AccountInfos[i] as TElDropboxAccountInfo).TeamID);
			}
		}
	}
}

/// <summary>
/// Lists one page of a folder and appends the converted entries to List without clearing it, so
/// successive pages build up in the same list. Cursor and HasMore are written only after every
/// entry has been handled. If anything throws, the caller's values stay unchanged. The Include
/// flags are passed straight through as request fields.
/// </summary>
protected internal void FilesListFolder(string Path, bool Recursive, bool IncludeMediaInfo, bool IncludeDeleted,
	bool IncludeHasExplicitSharedMembers, SBDataStorage.TElDataStorageObjectList List, ref string Cursor, ref bool HasMore) {
      TElDropboxDataStorage __self = this;
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"Path: " + Path);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"Recursive: " + SBUtils.__Global.SBBoolToStr(Recursive));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"IncludeMediaInfo: " + SBUtils.__Global.SBBoolToStr(IncludeMediaInfo));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"IncludeHasExplicitSharedMembers: " + SBUtils.__Global.SBBoolToStr(IncludeHasExplicitSharedMembers));
	}

	object Tmp;
	TElJsonObject Request = new TElJsonObject();
	try
	{
		// Path is sent exactly as given; unlike FilesGetMetadata, no leading-slash check is done
		// here.
		Request.SetStringValue("path", Path);
		Request.SetBooleanValue("recursive", Recursive);
		Request.SetBooleanValue("include_media_info", IncludeMediaInfo);
		Request.SetBooleanValue("include_deleted", IncludeDeleted);
		Request.SetBooleanValue("include_has_explicit_shared_members", IncludeHasExplicitSharedMembers);

		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/list_folder", Request, "application/json",
			200, false);
		try
		{
			if (!(Response is TElJsonObject))
			{
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			}

			// Entries, cursor and has_more are read before the loop, so a reply missing any of
			// them fails before anything is added to List.
			TElJsonArray Entries = (Response as TElJsonObject).GetArray("entries");
			string NewCursor = (Response as TElJsonObject).GetStringValue("cursor");
			bool NewHasMore = (Response as TElJsonObject).GetBooleanValue("has_more");

			for (int i = 0; i <= Entries.Length - 1; i++)
			{
				try
				{
					// Each entry becomes a typed object through
					// CreateFileSystemObjectFromMetadataJSON and is attached to the caller's List
					// by the object itself through AddToList.
					TElDropboxDataStorageFileSystemObject Obj = CreateFileSystemObjectFromMetadataJSON(Entries[i]);
					Obj.AddToList(List);
				}
				catch (System.Exception E)
				{
					if ((SBDumper.__Global.Dumper != null) &&
						(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID,
						"Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder", E);
					}

					// In liberal mode a bad entry is dropped silently, with no null placeholder as
					// in UsersGetAccountBatch, so List holds only the good entries. In strict mode
					// the original exception is replaced by a generic invalid-response error,
					// after it has been logged.
					if (!LiberalMode)
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
				}
			}

			// The outputs are assigned last, so a failure part-way through a page never hands back
			// a cursor for entries that were not processed.
			Cursor = NewCursor;
			HasMore = NewHasMore;
		}
		finally
		{
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	// The result log prints the whole List, including any entries that were already in it before
	// this call.
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		if (List != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
			__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
			"List:");
			for (int i = 0; i <= List.Count - 1; i++)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
				"Name: " + List[i].Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
				"PathDisplay: " + (List[i] as TElDropboxDataStorageFileSystemObject).PathDisplay);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
				"SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)(List[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
			}
		}

		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"Cursor: " + Cursor);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolder",
		"HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
	}
}

/// <summary>
/// Fetches the next page for a cursor from an earlier listing and appends its entries to List under
/// the same liberal or strict rules as FilesListFolder. The next cursor comes back through
/// NewCursor rather than by overwriting Cursor, so the caller still has the cursor it passed in.
/// HasMore tells whether another call is needed.
/// </summary>
protected internal void FilesListFolderContinue(string Cursor, SBDataStorage.TElDataStorageObjectList List, ref string NewCursor, ref bool HasMore) {
      TElDropboxDataStorage __self = this;
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
		"Cursor: " + Cursor);
	}

	object Tmp;
	TElJsonObject Request = new TElJsonObject();
	try
	{
		// The cursor is the only request field, because the listing options were fixed by the call
		// that produced it.
		Request.SetStringValue("cursor", Cursor);

		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/list_folder/continue", Request,
			"application/json", 200, false);
		try
		{
			if (!(Response is TElJsonObject))
			{
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			}

			TElJsonArray Entries = (Response as TElJsonObject).GetArray("entries");
			// The cursor is kept in a local until the loop finishes, so NewCursor and HasMore
			// change only when the whole page succeeds.
			string ResponseCursor = (Response as TElJsonObject).GetStringValue("cursor");
			bool NewHasMore = (Response as TElJsonObject).GetBooleanValue("has_more");

			for (int i = 0; i <= Entries.Length - 1; i++)
			{
				try
				{
					TElDropboxDataStorageFileSystemObject Obj = CreateFileSystemObjectFromMetadataJSON(Entries[i]);
					Obj.AddToList(List);
				}
				catch (System.Exception E)
				{
					if ((SBDumper.__Global.Dumper != null) &&
						(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID,
						"Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue", E);
					}

					// Strict mode aborts the page here, and entries appended to List before the
					// failure stay in it.
					if (!LiberalMode)
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
				}
			}

			NewCursor = ResponseCursor;
			HasMore = NewHasMore;
		}
		finally
		{
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		if (List != null)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
			__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
			"List:");
			for (int i = 0; i <= List.Count - 1; i++)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
				"Name: " + List[i].Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
				"PathDisplay: " + (List[i] as TElDropboxDataStorageFileSystemObject).PathDisplay);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
				"SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)(List[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
			}
		}

		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
		"NewCursor: " + NewCursor);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesListFolderContinue",
		"HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
	}
}

/// <summary>
/// Creates a folder at Path and returns a new folder object loaded from the reply; the caller owns
/// the returned object. The AutoRename flag is sent as autorename and is not otherwise checked, so
/// the returned object reflects whatever the reply describes.
/// </summary>
protected internal TElDropboxDataStorageFolder FilesCreateFolder(string Path, bool AutoRename) {
      TElDropboxDataStorage __self = this;
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder",
		"Path: " + Path);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder",
		"AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
	}

	TElDropboxDataStorageFolder Result;
	object Tmp;
	TElJsonObject Request = new TElJsonObject();
	try
	{
		Request.SetStringValue("path", Path);
		Request.SetBooleanValue("autorename", AutoRename);

		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/create_folder", Request,
			"application/json", 200, false);
		try
		{
			if (!(Response is TElJsonObject))
			{
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			}

			// The folder object is created only after the reply shape has been checked, so a bad
			// reply never allocates it.
			Result = new TElDropboxDataStorageFolder(this);
			try
			{
				Result.LoadFromJSON((Response as TElJsonObject));
			}
			catch (System.Exception)
			{
				// If loading fails, the half-built folder is freed before the exception is
				// rethrown, so a failed call leaves no object behind.
				Tmp = Result;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Result = (TElDropboxDataStorageFolder)Tmp;
				throw;
			}
		}
		finally
		{
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	// Result details are logged only on success, since any failure has already left the method
	// through an exception.
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && !(Result == null))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder",
		"Result ID: " + Result.ID);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder",
		"Result SharedFolderID: " + Result.SharedFolderID);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesCreateFolder",
		"Result PathDisplay: " + Result.PathDisplay);
	}

	return Result;
}

/// <summary>
/// Looks up metadata for one item named by path, ID or revision and returns it as a file-system
/// object. With OrigObject null, a new object of the kind given by the reply is created. Otherwise
/// OrigObject is refreshed in place and returned as the same instance, but only if the reply's .tag
/// matches its kind. A mismatch throws before any field of OrigObject is changed.
/// </summary>
protected internal TElDropboxDataStorageFileSystemObject FilesGetMetadata(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType,
	bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, TElDropboxDataStorageFileSystemObject OrigObject) {
      TElDropboxDataStorage __self = this;
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"Identifier: " + Identifier);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"IdentifierType: " + SBStrUtils.__Global.IntToStr((int)IdentifierType));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"IncludeMediaInfo: " + SBUtils.__Global.SBBoolToStr(IncludeMediaInfo));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"IncludeHasExplicitSharedMembers: " + SBUtils.__Global.SBBoolToStr(IncludeHasExplicitSharedMembers));
	}

	TElDropboxDataStorageFileSystemObject Result = null;

	string NewPath, OldTag;
	object Tmp;

	TElJsonObject Request = new TElJsonObject();
	try
	{
		// A path must start with '/'. For example, "/docs/a.txt" passes and "docs/a.txt" throws
		// 129078, while a null or empty path skips the check and is sent unchanged.
		if (IdentifierType == TSBDropboxDataStorageIdentifierType.ditPath)
		{
			if ((Identifier != null && Identifier.Length > 0) && (Identifier[0] != '/'))
			{
				throw new EElDropboxDataStorageError(129078, "Invalid object identifier");
			}

			NewPath = Identifier;
		}
		else if (IdentifierType == TSBDropboxDataStorageIdentifierType.ditID)
		{
			// IDs are passed through as given, with no format check.
			NewPath = Identifier;
		}
		else if (IdentifierType == TSBDropboxDataStorageIdentifierType.ditRevision)
		{
			// A revision gets the rev: prefix unless it already has one, so "abc" becomes
			// "rev:abc" and "rev:abc" is sent as is. The API takes a revision in the same path
			// field as a path or ID.
			if (SBStrUtils.__Global.StringStartsWith(Identifier, "rev:"))
			{
				NewPath = Identifier;
			}
			else
			{
				NewPath = "rev:" + Identifier;
			}
		}
		else
		{
			// Any other identifier type is rejected before a request is sent.
			throw new EElDropboxDataStorageError(129047, "Unsupported operation");
		}

		Request.SetStringValue("path", NewPath);
		Request.SetBooleanValue("include_media_info", IncludeMediaInfo);
		Request.SetBooleanValue("include_deleted", IncludeDeleted);
		Request.SetBooleanValue("include_has_explicit_shared_members", IncludeHasExplicitSharedMembers);

		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/get_metadata", Request, "application/json",
			200, false);
		try
		{
			if (!(Response is TElJsonObject))
			{
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			}

			if (OrigObject == null)
			{
				Result = CreateFileSystemObjectFromMetadataJSON(Response);
			}
			else
			{
				// The reply's .tag names the item kind; checking it first keeps, for example, a
				// file object from being filled with folder fields.
				OldTag = (Response as TElJsonObject).GetStringValue(".tag");
				if (!OrigObject.MatchesTag(OldTag))
				{
					throw new EElDropboxDataStorageError(129067, "Invalid object kind");
				}

				OrigObject.LoadFromJSON((Response as TElJsonObject));

				Result = OrigObject;
			}
		}
		finally
		{
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && !(Result == null))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"Result Name: " + Result.Name);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"Result PathDisplay: " + Result.PathDisplay);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesGetMetadata",
		"Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
	}

	return Result;
}

/// <summary>
/// Deletes the item at Path and returns an object built from the reply that describes the deleted
/// item. It returns null when the reply is not a JSON object or cannot be converted. Unlike the
/// listing methods, a conversion failure is logged and swallowed whatever the liberal mode, so the
/// caller sees null instead of an exception.
/// </summary>
protected internal TElDropboxDataStorageFileSystemObject FilesDelete(string Path) {
      TElDropboxDataStorage __self = this;
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete",
		"Path: " + Path);
	}

	TElDropboxDataStorageFileSystemObject Result;
	object Tmp;
	TElJsonObject Request = new TElJsonObject();
	try
	{
		Request.SetStringValue("path", Path);

		TElJsonEntity Response = PerformPost("https://api.dropboxapi.com/2/files/delete", Request, "application/json",
			200, false);
		try
		{
			if (Response is TElJsonObject)
			{
				try
				{
					Result = CreateFileSystemObjectFromMetadataJSON(Response);
				}
				catch (System.Exception E)
				{
					if ((SBDumper.__Global.Dumper != null) &&
						(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "Cloud",
						"SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete", E);
					}

					// Null here means only that the reply could not be turned into an object;
					// whether the delete itself took effect is not checked.
					Result = null;
				}
			}
			else
			{
				Result = null;
			}
		}
		finally
		{
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) &&
		(Result != null))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete",
		"Result Name: " + Result.Name);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete",
		"Result PathDisplay: " + Result.PathDisplay);
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDelete",
		"Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
	}

	return Result;
}

/// <summary>
/// Asks for several paths to be deleted in one request and returns a string that tells how the
/// service handled it. An empty string means the batch finished at once. A non-empty string is the
/// async job ID returned for a batch still running. Any other reply tag throws. An empty Paths list
/// still sends a request with an empty entries array, unlike UsersGetAccountBatch, which returns
/// early.
/// </summary>
protected internal string FilesDeleteBatch(TElStringList Paths) {
      TElDropboxDataStorage __self = this;
	TElJsonObject Request, Item;
	TElJsonArray Entries;
	TElJsonEntity Response;
	int i;
	string Status; 
	string Result;
	object Tmp;

	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) &&
		(Paths != null))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatch",
		"Paths:");
		for (i = 0; i <= Paths.Count - 1; i++)
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
			__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatch",
			Paths[i]);
		}
	}

	Request = new TElJsonObject();
	try
	{
		// Each path is wrapped as its own object with a path field inside the entries array. The
		// array is built in its own try/finally so it is released even if building stops part-way.
		Entries = new TElJsonArray();
		try
		{
			for (i = 0; i <= Paths.Count - 1; i++)
			{
				Item = new TElJsonObject();
				Item.SetStringValue("path", Paths[i]);
				Entries.Append(Item);
			}

			Request.SetArray("entries", Entries);
		}
		finally
		{
			Tmp = Entries;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Entries = (TElJsonArray)Tmp;
		}

		Response = PerformPost("https://api.dropboxapi.com/2/files/delete_batch", Request, "application/json", 200,
			false);
		try
		{
			if (!(Response is TElJsonObject))
			{
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			}

			// A missing .tag reads as empty, which matches neither known status and so ends in the
			// unexpected-message error below.
			Status = (Response as TElJsonObject).GetStringValue(".tag", "");
			if (SBStrUtils.__Global.StringEquals(Status, "complete"))
			{
				Result = "";
			}
			else if (SBStrUtils.__Global.StringEquals(Status, "async_job_id"))
			{
				// A reply tagged async_job_id carries the job ID under the key of the same name;
				// if that key is absent, its default empty string would read the same as complete.
				Result = (Response as TElJsonObject).GetStringValue("async_job_id", "");
			}
			else
			{
				throw new EElDropboxDataStorageError(129035, "Unexpected message");
			}
		}
		finally
		{
			Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Response = (TElJsonEntity)Tmp;
		}
	}
	finally
	{
		Tmp = Request;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Request = (TElJsonObject)Tmp;
	}

	// The result is logged even when empty, so both a completed batch and an async job show up in
	// the debug output.
	if ((SBDumper.__Global.Dumper != null) &&
		(SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
	{
		SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
		__self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "FilesDeleteBatch",
		"Result: " + Result);
	}

	return Result;
}
        }
#endregion
} // namespace SBDropboxDataStorage
