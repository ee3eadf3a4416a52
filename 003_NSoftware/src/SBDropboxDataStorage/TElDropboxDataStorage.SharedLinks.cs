/*
 * Wraps the Dropbox sharing endpoints for leaving a shared folder and for creating, reading,
 * changing, revoking and listing shared links. Each method logs its arguments when the global
 * dumper is active, builds a JSON request, sends it through PerformPost and reads the JSON reply,
 * either into by-reference parameters or into TElDropboxDataStorageSharedLink objects through
 * LoadFromJSON. Request, settings and response objects are released in finally blocks, so an
 * exception still frees them. LiberalMode decides whether a reply that fails to load is logged and
 * tolerated or rethrown in the create, modify and list methods, while the metadata call always
 * rethrows. Listing returns a cursor and a has-more flag so the caller can page through results.
 */
namespace SBDropboxDataStorage {
public partial class TElDropboxDataStorage: SBDataStorage.TElCustomDataStorage {
/// <summary>
/// Removes the account's membership in the shared folder SharedFolderID and reports through
/// AsyncJobID whether the server finished at once (empty string) or returned a job ID. If the call
/// throws, AsyncJobID keeps whatever value the caller passed in.
/// </summary>
protected internal void SharingRelinquishFolderMembership(string SharedFolderID, 
	bool LeaveACopy, ref string AsyncJobID) {
	// Each argument is logged on its own, and only when a dumper exists and its level is nonzero;
	// the same guard comes before every log write in this file.
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFolderMembership"
			, "SharedFolderID: " + SharedFolderID);
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFolderMembership"
			, "LeaveACopy: " + SBUtils.__Global.SBBoolToStr(LeaveACopy));
	var xRequest = new SBJSON.TElJsonObject();
	try {
		xRequest.SetStringValue("shared_folder_id", SharedFolderID);
		// leave_a_copy is written only when true, so a false value is left out of the request
		// rather than sent as false.
		if (LeaveACopy) 
			xRequest.SetBooleanValue("leave_a_copy", LeaveACopy);
		// The reply comes back as a plain object that this method owns; the inner finally frees it
		// even when the tag check below throws.
		object xEntity = PerformPost("https://api.dropboxapi.com/2/sharing/"
			+ "relinquish_folder_membership", xRequest, "application/json" as string, 
			200, false);
		try {
			// Any reply that is not a JSON object, including a null one, is rejected before any
			// field is read.
			if (!((xEntity as SBJSON.TElJsonObject) != null)) 
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			// A missing .tag yields an empty string, which matches neither known tag and so ends
			// in the Unexpected message error.
			var xTag = (xEntity as SBJSON.TElJsonObject).GetStringValue(
				".tag", "");
			// With a .tag of complete, AsyncJobID becomes empty; with async_job_id, it is read
			// from the key of the same name, defaulting to empty; any other tag throws.
			if (SBStrUtils.__Global.StringEquals(xTag, "complete")) 
				AsyncJobID = "";
			else 
			if (SBStrUtils.__Global.StringEquals(xTag, "async_job_id")) 
				AsyncJobID = (xEntity as SBJSON.TElJsonObject).GetStringValue(
					"async_job_id", "");
			else 
				throw new EElDropboxDataStorageError(129035, "Unexpected message");
		} finally {
			SBUtils.__Global.FreeAndNil(ref xEntity);
		}
	} finally {
		object xObj = xRequest;
		SBUtils.__Global.FreeAndNil(ref xObj);
	}
	// Logged only after both JSON objects are freed, so a failed call never reaches this line.
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFolderMembership"
			, "AsyncJobID: " + AsyncJobID);
}
/// <summary>
/// Creates a shared link for Path with the requested visibility and an optional password and
/// expiry, and returns a new link object loaded from the reply. In LiberalMode a reply that fails
/// to load is logged, and the method returns whatever FreeAndNil left in xResult instead of
/// throwing.
/// </summary>
protected internal TElDropboxDataStorageSharedLink SharingCreateSharedLinkWithSettings(string Path, 
	TSBDropboxSharedObjectVisibility Visibility, string Password, System.DateTime Expires) {
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Path: " + Path);
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Visibility: " + SBStrUtils.__Global.IntToStr((int)Visibility));
	// The password is logged only as a run of asterisks of the same length, so "secret" appears as
	// six asterisks and a null password as nothing.
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString((
			SBDumper.TSBDumperDetailLevel) 5, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Password: " + new string('*', (Password == null ? 0 : Password.Length)));
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Expires: " + SBUtils.__Global.DateTimeToString(Expires));
	// Only public, team-only and password visibility are accepted; any other value throws before a
	// request object exists, so nothing needs freeing.
	if (!(Visibility == TSBDropboxSharedObjectVisibility.sovPublic || 
		Visibility == TSBDropboxSharedObjectVisibility.sovTeamOnly 
		|| Visibility == TSBDropboxSharedObjectVisibility.sovPassword)) 
		throw new EElDropboxDataStorageError(129030, "Unsupported object visibility value");
	var xRequest = new SBJSON.TElJsonObject();
	TElDropboxDataStorageSharedLink xResult;
	try {
		xRequest.SetStringValue("path", Path);
		// Visibility, password and expiry are sent inside a nested settings object, while path
		// sits at the top level of the request.
		var xSettings = new SBJSON.TElJsonObject();
		try {
			xSettings.SetStringValue("requested_visibility", __Global.SharedObjectVisibilityToStr(
				Visibility));
			// A null or empty password is left out of the settings entirely.
			if ((Password == null ? 0 : Password.Length) > 0) 
				xSettings.SetStringValue("link_password", Password);
			// An empty DateTime means no expiry and omits the key; any other value is sent as ISO
			// 8601 text.
			if (!(SBUtils.__Global.IsEmptyDateTime(Expires))) 
				xSettings.SetStringValue("expires", SBUtils.__Global.DateTimeToISO8601Time(
					Expires, false));
			xRequest.SetObject("settings", xSettings);
		} finally {
			// The settings object is freed here whether or not building it succeeded; it is freed
			// only after SetObject has been called on the request.
			object xObj = xSettings;
			SBUtils.__Global.FreeAndNil(ref xObj);
		}
		object xEntity = PerformPost(
			"https://api.dropboxapi.com/2/sharing/create_shared_link_with_settings", xRequest, 
			"application/json" as string, 200, false);
		try {
			// Rejects a missing or non-object reply before a result object is created, so there is
			// nothing to free on that path.
			if (!((xEntity as SBJSON.TElJsonObject) != null)) 
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			// The link object is created with this storage passed to its constructor, then filled
			// from the reply.
			xResult = new TElDropboxDataStorageSharedLink(this);
			try {
				xResult.LoadFromJSON(xEntity as SBJSON.TElJsonObject);
			} catch (System.Exception xEx) {
				// The half-loaded link is freed through an object-typed variable, and the cast
				// copies the freed reference back so the null check before the result logging sees
				// it.
				object xObj = xResult;
				SBUtils.__Global.FreeAndNil(ref xObj);
				xResult = (TElDropboxDataStorageSharedLink)xObj;
				// Outside LiberalMode the original load exception propagates unchanged; in
				// LiberalMode it is only logged and the method carries on to return xResult.
				if (!(LiberalMode)) 
					throw;
				else 
				if (SBDumper.__Global.Dumper != null && 
					SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteException(
						SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
						, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
						, xEx);
			}
		} finally {
			SBUtils.__Global.FreeAndNil(ref xEntity);
		}
	} finally {
		object xObj = xRequest;
		SBUtils.__Global.FreeAndNil(ref xObj);
	}
	// The null check keeps the result logging from touching a link that was freed in LiberalMode.
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 
		&& (xResult != null)) {
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Result ID: " + xResult.ID);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Result PathLower: " + xResult.PathLower);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCreateSharedLinkWithSettings"
			, "Result Expires: " + SBUtils.__Global.DateTimeToString(xResult.Expires))
		;
	}
	return xResult;
}
/// <summary>
/// Reads metadata for a shared link URL, optionally for SubPath inside it and with a link password.
/// If OrigObject is given, the reply is loaded into it and it is returned; otherwise a new link
/// object is created. Load failures are always rethrown, whatever LiberalMode says.
/// </summary>
protected internal TElDropboxDataStorageSharedLink SharingGetSharedLinkMetadata(string Link, 
	string SubPath, string Password, TElDropboxDataStorageSharedLink OrigObject) {
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata"
			, "Link: " + Link);
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata"
			, "SubPath: " + SubPath);
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString((
			SBDumper.TSBDumperDetailLevel) 5, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata"
			, "Password: " + new string('*', (Password == null ? 0 : Password.Length)));
	var xRequest = new SBJSON.TElJsonObject();
	TElDropboxDataStorageSharedLink xResult;
	try {
		xRequest.SetStringValue("url", Link);
		// SubPath and password are each sent only when non-empty, so a plain link lookup sends
		// just the url key.
		if ((SubPath == null ? 0 : SubPath.Length) > 0) 
			xRequest.SetStringValue("path", SubPath);
		if ((Password == null ? 0 : Password.Length) > 0) 
			xRequest.SetStringValue("link_password", Password);
		object xEntity = PerformPost("https://api.dropboxapi.com/2/sharing/"
			+ "get_shared_link_metadata", xRequest, "application/json" as string, 
			200, false);
		try {
			if (!((xEntity as SBJSON.TElJsonObject) != null)) 
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			// Reusing OrigObject lets the caller refresh an existing link object in place instead
			// of receiving a second one.
			if (OrigObject != null) 
				xResult = OrigObject;
			else 
				xResult = new TElDropboxDataStorageSharedLink(this);
			try {
				xResult.LoadFromJSON(xEntity as SBJSON.TElJsonObject);
			} catch (System.Exception) {
				// Only an object this method created is freed on failure; a caller-supplied
				// OrigObject is left to the caller, possibly partly loaded.
				if (OrigObject == null) {
					object xObj = xResult;
					SBUtils.__Global.FreeAndNil(ref xObj);
					xResult = (TElDropboxDataStorageSharedLink)xObj;
				}
				// Unlike the create and modify calls, this rethrow does not depend on LiberalMode.
				throw;
			}
		} finally {
			SBUtils.__Global.FreeAndNil(ref xEntity);
		}
	} finally {
		object xObj = xRequest;
		SBUtils.__Global.FreeAndNil(ref xObj);
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 
		&& (xResult != null)) {
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata"
			, "Result ID: " + xResult.ID);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata"
			, "Result PathLower: " + xResult.PathLower);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingGetSharedLinkMetadata"
			, "Result Expires: " + SBUtils.__Global.DateTimeToString(xResult.Expires))
		;
	}
	return xResult;
}

/// <summary>
/// Changes the settings of an existing shared link and returns a new link object loaded from the
/// reply. Visibility is checked, and password and expiry are built, the same way as for creating a
/// link. RemoveExpiration adds a separate top-level flag. LiberalMode load failures behave as they
/// do in creation.
/// </summary>
protected internal TElDropboxDataStorageSharedLink SharingModifySharedLinkSettings(string Link
	, TSBDropboxSharedObjectVisibility Visibility, string Password, System.DateTime Expires
	, bool RemoveExpiration) {
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Link: " + Link);
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Visibility: " + SBStrUtils.__Global.IntToStr((int)Visibility));
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString((
			SBDumper.TSBDumperDetailLevel) 5, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Password: " + new string('*', (Password == null ? 0 : Password.Length)));
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Expires: " + SBUtils.__Global.DateTimeToString(Expires));
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "RemoveExpiration: " + SBUtils.__Global.SBBoolToStr(RemoveExpiration));
	// The same three visibility values as for creation are allowed; any other throws before any
	// JSON object is built.
	if (!(Visibility == TSBDropboxSharedObjectVisibility.sovPublic || 
		Visibility == TSBDropboxSharedObjectVisibility.sovTeamOnly 
		|| Visibility == TSBDropboxSharedObjectVisibility.sovPassword)) 
		throw new EElDropboxDataStorageError(129030, "Unsupported object visibility value");
	var xRequest = new SBJSON.TElJsonObject();
	TElDropboxDataStorageSharedLink xResult;
	try {
		// The link is identified by its URL under the url key rather than by a path.
		xRequest.SetStringValue("url", Link);
		var xSettings = new SBJSON.TElJsonObject();
		try {
			xSettings.SetStringValue("requested_visibility", __Global.SharedObjectVisibilityToStr(
				Visibility));
			if ((Password == null ? 0 : Password.Length) > 0) 
				xSettings.SetStringValue("link_password", Password);
			if (!(SBUtils.__Global.IsEmptyDateTime(Expires))) 
				xSettings.SetStringValue("expires", SBUtils.__Global.DateTimeToISO8601Time(
					Expires, false));
			xRequest.SetObject("settings", xSettings);
		} finally {
			object xObj = xSettings;
			SBUtils.__Global.FreeAndNil(ref xObj);
		}
		// remove_expiration sits at the top level of the request, outside settings, and is sent
		// only when true; a non-empty Expires is still placed in settings regardless of this flag.
		if (RemoveExpiration) 
			xRequest.SetBooleanValue("remove_expiration", true);
		object xEntity = PerformPost(
			"https://api.dropboxapi.com/2/sharing/modify_shared_link_settings", xRequest, 
			"application/json" as string, 200, false);
		try {
			if (!((xEntity as SBJSON.TElJsonObject) != null)) 
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			// A fresh object is always created here; no existing link object is updated.
			xResult = new TElDropboxDataStorageSharedLink(this);
			try {
				xResult.LoadFromJSON(xEntity as SBJSON.TElJsonObject);
			} catch (System.Exception xEx) {
				object xObj = xResult;
				SBUtils.__Global.FreeAndNil(ref xObj);
				xResult = (TElDropboxDataStorageSharedLink)xObj;
				// Outside LiberalMode the load exception propagates; inside it the error is logged
				// and the method returns what FreeAndNil left in xResult.
				if (!(LiberalMode)) 
  				throw;
				else 
				if (SBDumper.__Global.Dumper != null && 
					SBDumper.__Global.Dumper.Level != 0) 
					SBDumper.__Global.Dumper.WriteException(
						SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
						, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
						, xEx);
			}
		} finally {
			SBUtils.__Global.FreeAndNil(ref xEntity);
		}
	} finally {
		object xObj = xRequest;
		SBUtils.__Global.FreeAndNil(ref xObj);
	}
	if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 
		&& (xResult != null)) {
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Result ID: " + xResult.ID);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Result PathLower: " + xResult.PathLower);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingModifySharedLinkSettings"
			, "Result Expires: " + SBUtils.__Global.DateTimeToString(xResult.Expires))
		;
	}
	return xResult;
}
/// <summary>
/// Revokes the shared link with the given URL. No result is returned, and any failure reaches the
/// caller through PerformPost.
/// </summary>
protected internal void SharingRevokeSharedLink(string Link) {
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRevokeSharedLink"
			, "Link: " + Link);
	var xRequest = new SBJSON.TElJsonObject();
	try {
		xRequest.SetStringValue("url", Link);
		// The reply is not examined at all; it is freed straight away.
		object xEntity = PerformPost("https://api.dropboxapi.com/2/sharing/revoke_shared_link"
			, xRequest, "application/json" as string, 200, true);
		SBUtils.__Global.FreeAndNil(ref xEntity);
	} finally {
		object xObj = xRequest;
		SBUtils.__Global.FreeAndNil(ref xObj);
	}
}
/// <summary>
/// Lists shared links, optionally limited to one object, and adds each link that loads to List.
/// NewCursor and HasMore are set from the reply for paging. A non-empty Cursor continues an earlier
/// listing.
/// </summary>
protected internal void SharingListSharedLinks(string Identifier, 
	TSBDropboxDataStorageIdentifierType IdentifierType, bool DirectOnly, string Cursor
	, SBDataStorage.TElDataStorageObjectList List, ref  string NewCursor, ref  bool HasMore) {
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "Identifier: "
			 + Identifier);
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "IdentifierType: "
			 + SBStrUtils.__Global.IntToStr((int)IdentifierType));
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "DirectOnly: "
			 + SBUtils.__Global.SBBoolToStr(DirectOnly));
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) 
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "Cursor: "
			 + Cursor);
	var xRequest = new SBJSON.TElJsonObject();
	try {
		// With an empty or null Identifier no path is sent, so IdentifierType and DirectOnly are
		// ignored and the listing is not limited to one object.
		if ((Identifier == null ? 0 : Identifier.Length) > 0) {
			string xFullPath;
			// A path must start with a slash: "/docs/a.txt" is sent as it is, while "docs/a.txt"
			// throws before any request is made.
			if (IdentifierType == TSBDropboxDataStorageIdentifierType.ditPath) {
				if ((Identifier != null ? Identifier.Length : 0) > 0 && 
					Identifier[0] != '/') 
					throw new EElDropboxDataStorageError(129078, "Invalid object"
						+" identifier");
				xFullPath = Identifier;
			} else 
			if (IdentifierType == TSBDropboxDataStorageIdentifierType.ditID) 
				xFullPath = Identifier;
			else 
			if (IdentifierType == TSBDropboxDataStorageIdentifierType.ditRevision) {
				// A revision is prefixed with rev: only when it lacks it, so "abc" becomes
				// "rev:abc" and "rev:abc" stays as it is.
				if (SBStrUtils.__Global.StringStartsWith(Identifier, "rev:")) 
					xFullPath = Identifier;
				else 
					xFullPath = "rev:" + Identifier;
			} else 
				throw new EElDropboxDataStorageError(129047, "Unsupported operation")
					;
			xRequest.SetStringValue("path", xFullPath);
			// direct_only is sent only when true and only alongside a path.
			if (DirectOnly) 
				xRequest.SetBooleanValue("direct_only", DirectOnly);
		}
		// An empty cursor is omitted, which starts a new listing instead of continuing one.
		if ((Cursor == null ? 0 : Cursor.Length) > 0) 
			xRequest.SetStringValue("cursor", Cursor);
		object xEntity = PerformPost("https://api.dropboxapi.com/2/sharing/"
			+ "list_shared_links", xRequest, "application/json" as string, 200, true);
		try {
			if (!((xEntity as SBJSON.TElJsonObject) != null)) 
				throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
			// If the reply has no links array, nothing is added to List, but the cursor and
			// has-more values are still returned.
			var xLinks = (xEntity as SBJSON.TElJsonObject).GetArrayIfExists("links");
			var xCursor = (xEntity as SBJSON.TElJsonObject).GetStringValue("cursor", 
				"");
			var xHasMore = (xEntity as SBJSON.TElJsonObject).GetBooleanValue("has_more");
			if (xLinks != null) 
				for (var i = 0; i <= xLinks.Length - 1; i++) {
					// Entries that are not JSON objects are skipped silently, even outside
					// LiberalMode.
					if ((xLinks[i] as SBJSON.TElJsonObject) != null) {
						var xLink = new TElDropboxDataStorageSharedLink(this);
						try {
							xLink.LoadFromJSON(xLinks[i] as SBJSON.TElJsonObject);
							// AddToList is reached only after LoadFromJSON succeeds, so a link
							// that fails to load is never passed to it.
							xLink.AddToList(List);
						} catch (System.Exception xEx) {
							// A failing entry is logged and freed; outside LiberalMode the
							// original exception is replaced by a generic invalid-response error,
							// and in LiberalMode the loop moves on to the next entry.
							if (SBDumper.__Global.Dumper != null && 
								SBDumper.__Global.Dumper.Level != 0) 
								SBDumper.__Global.Dumper.WriteException(
									SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, 
									"Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage"
									, "SharingListSharedLinks", xEx);
							object xObj = xLink;
							SBUtils.__Global.FreeAndNil(ref xObj);
							if (!(LiberalMode)) 
								throw new EElDropboxDataStorageError(129060, 
									"Invalid JSON response");
						}
					}
				}
			// The by-reference outputs are set only after every entry has been processed, so any
			// exception leaves the caller's NewCursor and HasMore as they were.
			NewCursor = xCursor;
			HasMore = xHasMore;
		} finally {
			SBUtils.__Global.FreeAndNil(ref xEntity);
		}
	} finally {
		object xObj = xRequest;
		SBUtils.__Global.FreeAndNil(ref xObj);
	}
	if (SBDumper.__Global.Dumper != null && 
		SBDumper.__Global.Dumper.Level != 0) {
		// Every entry in List is logged, including any the caller added before this call, because
		// the list is never cleared here.
		if ((List != null)) {
			SBDumper.__Global.Dumper.WriteString(
				SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
				, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "List:"
				);
			for (var i = 0; i <= List.Count - 1; i++) {
				SBDumper.__Global.Dumper.WriteString(
					SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
					, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks"
					, "Name: " + List[i].Name);
				SBDumper.__Global.Dumper.WriteString(
					SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
					, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks"
					, "PathDisplay: " + (List[i] as TElDropboxDataStorageFileSystemObject
						).PathDisplay);
				SBDumper.__Global.Dumper.WriteString(
					SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
					, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks"
					, "SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)
					(List[i] as TElDropboxDataStorageFileSystemObject).SearchMatchType));
			}
		}
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "NewCursor: "
			 + NewCursor);
		SBDumper.__Global.Dumper.WriteString(
			SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud"
			, "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListSharedLinks", "HasMore: "
			 + SBUtils.__Global.SBBoolToStr(HasMore));
	}
}
}
}
