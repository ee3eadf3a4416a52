/*
 * Sends Google Drive v3 file requests for the data storage: copying, deleting, reading metadata,
 * creating files, starting and querying resumable uploads, and patching. Each method writes its
 * arguments to the global dumper when debug output is on. It then builds a request URL, usually
 * from FileComposeUrl plus query flags, where FUseTeamDrives adds supportsTeamDrives. The request
 * goes out through the PerformGet/Post/Patch/Delete helpers or straight through FHttpClient, and
 * any status other than the one expected goes to RaiseServerError. JSON request bodies built here
 * are released in finally blocks, and parsed responses are either returned to the caller or
 * released after loading into a supplied metadata object. FileTouch and FileTrash go through
 * FilePatch, and the resumable FileInsert returns the session URL that FileResume later queries.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Runtime.CompilerServices;
namespace SBGoogleDriveDataStorage
{
	using System.IO;
	using System.Security.Cryptography.X509Certificates;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using SBASN1Tree;
	using SBBaseClasses;
	using SBCAdESCore;
	using SBConstants;
	using SBCustomCertStorage;
	using SBDataStorage;
	using SBDecompressionOutputStream;
	using SBDumper;
	using SBDumperWrappers;
	using SBGoogleDriveCommon;
	using SBGoogleDriveConstants;
	using SBHTTPSClient;
	using SBHTTPSCommon;
	using SBInflate;
	using SBJSON;
	using SBPublicKeyCrypto;
	using SBSocket;
	using SBStreams;
	using SBStrUtils;
	using SBTypes;
	using SBUtils;
	/// <summary>
	/// Google Drive Data Storage.
	/// </summary>
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
	{
	
	/// <summary>
	/// Creates modified file copy.
	/// </summary>
	/// <param name="SourceID">File ID of the file whose copy to create.</param>
	/// <param name="CopyName">Name of the created copy.</param>
	/// <param name="CopyDescription">Description of the created copy.</param>
	/// <param name="CopyStarred">'1' if  the created copy to be starred, '0' otherwise.</param>
	/// <param name="Destinations">Destinations.</param>
	/// <param name="KeepRevisionForever">'1' to create new revision, '0' to append to existing.</param>
	/// <param name="Fields">Fields to fill in the resulting JSON object.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FileCopy(string SourceID, string CopyName, string CopyDescription, bool CopyStarred, string[] Destinations, bool KeepRevisionForever, string Fields)
	{
		// Argument logging runs only when a global dumper exists and its level is not ddlNone, so
		// the strings are never built otherwise; every method in this class starts with the same
		// guard.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "SourceID: " + SourceID);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "CopyName: " + CopyName);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "CopyDescription: " + CopyDescription);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "CopyStarred: " + SBUtils.__Global.SBBoolToStr(CopyStarred));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "Destinations:");
			if (Destinations != null)
			{
				for (int I = 0; I < Destinations.Length; I++)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", Destinations[I]);
			}
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "Fields: " + Fields);
		}
		// An empty source ID is rejected with error 129030 before any URL is built; the check
		// comes after logging, so the bad value still shows in the debug trace.
		if (SBStrUtils.__Global.StringIsEmpty(SourceID))
			throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
		// The "/copy" suffix and Fields go to FileComposeUrl, and the optional query flags below
		// are appended to the string it returns.
		string url = FileComposeUrl(SourceID, "/copy", Fields);
		if (KeepRevisionForever)
			url = url + "keepRevisionForever=" + "true";
		if (FUseTeamDrives)
			url = url + "&supportsTeamDrives=" + "true";
		// info is the JSON request body; it is created before the try so that the finally can
		// release it whether the post succeeds, fails or RaiseServerError throws.
		TElJsonObject info = new TElJsonObject();
		TElJsonObject res = null;
		try
		{
			// Only non-empty values become properties, so a null or empty name or description is
			// left out of the body instead of being sent as an empty string.
			if (!string.IsNullOrEmpty(CopyName))
				info.SetStringValue("name", CopyName);
			if (!string.IsNullOrEmpty(CopyDescription))
				info.SetStringValue("description", CopyDescription);
			// starred is written only when true; a false value leaves the property absent.
			if (CopyStarred)
				info.SetBooleanValue("starred", CopyStarred);
			// A null or zero-length Destinations array adds no "parents" key; for example
			// {"a","b"} becomes "parents":["a","b"] in the body.
			if ((Destinations != null ? Destinations.Length : 0) != 0)
			{
				TElJsonArray destinations = new TElJsonArray();
				try
				{
					if (Destinations != null)
					{
						for (int I = 0; I < Destinations.Length; I++)
							destinations.Append(Destinations[I]);
					}
				}
				catch (Exception)
				{
					// The array is released here only when appending fails, because until it is
					// assigned to info nothing else refers to it; the exception is then rethrown
					// unchanged.
					object tObj = destinations;
					SBUtils.__Global.FreeAndNil(ref tObj);
					destinations = (TElJsonArray)tObj;
					throw;
				}
				info["parents"] = destinations;
			}
			// Any status but 200 hands the code and the parsed response, by ref, to
			// RaiseServerError.
			int res_code = PerformPost(url, info, false, out res);
			if (res_code != 200)
				RaiseServerError(res_code, ref res);
		}
		finally
		{
			// info is released on every path, but res is declared outside the try and survives it,
			// so the caller receives the parsed copy result and becomes responsible for it.
			object tObj = info;
			SBUtils.__Global.FreeAndNil(ref tObj);
			info = (TElJsonObject)tObj;
		}
		// res can still be null at this point, so the result text is logged only when an object is
		// present.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && res != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileCopy", "Result: " + res.Text);
		return res;
	}

	/// <summary>
	/// Deletes a file.
	/// </summary>
	/// <param name="FileID">Identifier of the file to delete.</param>
	protected internal void FileDelete(string FileID)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileDelete", "FileID: " + FileID);
		// As in FileCopy, an empty ID fails with 129030 before any request is sent.
		if (SBStrUtils.__Global.StringIsEmpty(FileID))
			throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
		int http_result;
		string url = FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
		if (FUseTeamDrives)
			url = url + "supportsTeamDrives=" + "true";
		TElJsonObject res;
		// A delete counts as successful only on 204 (no content), not 200; any other code goes to
		// RaiseServerError.
		http_result = PerformDelete(url, true, out res);
		if (http_result != 204)
			RaiseServerError(http_result, ref res);
		// The parsed response is never handed back, so it is released before returning; the method
		// has no result on success.
		object tObj = res;
		SBUtils.__Global.FreeAndNil(ref tObj);
		res = (TElJsonObject)tObj;
	}

	/// <summary>
	/// Gets file metadata.
	/// </summary>
	/// <param name="FileID">Identifier of the file to query metadata for.</param>
	/// <param name="Fields">Fields to fill in the result.</param>
	/// <param name="Obj">File meta-data object to load with results.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FileGet(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileGet", "FileID: " + FileID);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileGet", "Fields: " + Fields);
		}
		int http_result;
		// Fields goes into the URL so the server can limit which properties come back; an empty
		// value is passed on as is.
		string url = FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, Fields);
		if (FUseTeamDrives)
			url = url + "supportsTeamDrives=" + "true";
		TElJsonObject res;
		http_result = PerformGet(url, false, out res);
		if (http_result != 200)
			RaiseServerError(http_result, ref res);
		// With an Obj supplied, the response is loaded into it and then released in the finally
		// even if Load throws, so the returned reference is the released one; without Obj the
		// caller receives res and must release it.
		if (Obj != null)
		{
			try
			{
				// The second Load argument is true exactly when Fields is non-empty, that is when
				// the response was restricted to chosen properties.
				Obj.Load(res, !SBStrUtils.__Global.StringIsEmpty(Fields));
			}
			finally
			{
				object tObj = res;
				SBUtils.__Global.FreeAndNil(ref tObj);
				res = (TElJsonObject)tObj;
			}
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && res != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileGet", "Result: " + res.Text);
		return res;
	}

	/// <summary>
	/// Returns JSON object necessary to start the file insert operation
	/// when one needs only metadata (i.e. create a folder) or to start the
	/// streamed insert op.
	/// </summary>
	/// <param name="Name">Name associated with the file.</param>
	/// <param name="Description">Short description of the file.</param>
	/// <param name="MimeType">MIME type of the file.</param>
	/// <param name="Starred">TRUE if the file is starred, FALSE otherwise.</param>
	/// <param name="Parents">Parent directory paths.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FileInsertPrepareInfo(string Name, string Description, string MimeType, bool Starred, string[] Parents)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Name: " + Name);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Description: " + Description);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "MimeType: " + MimeType);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Parents:");
			if (Parents != null)
			{
				for (int I = 0; I < Parents.Length; I++)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", Parents[I]);
			}
		}
		// name is always written, even for an empty Name, while description and mimeType are added
		// only when they are non-empty.
		TElJsonObject req_info = new TElJsonObject();
		req_info.SetStringValue("name", Name);
		if (!SBStrUtils.__Global.StringIsEmpty(Description))
			req_info.SetStringValue("description", Description);
		if (!SBStrUtils.__Global.StringIsEmpty(MimeType))
			req_info.SetStringValue("mimeType", MimeType);
		// Parents follows the same rule as Destinations in FileCopy: a null or empty array adds no
		// "parents" key, and each element becomes one array entry in order.
		if ((Parents != null ? Parents.Length : 0) != 0)
		{
			TElJsonArray parents = new TElJsonArray();
			try
			{
				if (Parents != null)
				{
					for (int I = 0; I < Parents.Length; I++)
						parents.Append(Parents[I]);
				}
			}
			catch (Exception)
			{
				// Released only if appending fails, because the array is not yet owned by
				// req_info; the exception then propagates.
				object tObj = parents;
				SBUtils.__Global.FreeAndNil(ref tObj);
				parents = (TElJsonArray)tObj;
				throw;
			}
			req_info["parents"] = parents;
		}
		// starred appears in the body only when true.
		if (Starred)
			req_info.SetBooleanValue("starred", Starred);
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && req_info != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsertPrepareInfo", "Result: " + req_info.Text);
		// The caller owns the returned object; both FileInsert overloads release it in a finally
		// once the post is done.
		return req_info;
	}

	/// <summary>
	/// Starts a resumable upload of a file into Google Drive storage.
	/// </summary>
	/// <param name="Name">Name associated with the file (i.e. Backup.tar.gz).</param>
	/// <param name="Description">Short description of the file.</param>
	/// <param name="MimeType">MIME type of the file.</param>
	/// <param name="Starred">TRUE if the file is starred, FALSE otherwise.</param>
	/// <param name="Parents">Parent directory paths.</param>
	/// <returns>System.String.</returns>
	protected internal string FileInsert(string Name, string Description, string MimeType, bool Starred, string[] Parents)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Name: " + Name);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Description: " + Description);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "MimeType: " + MimeType);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Parents:");
			if (Parents != null)
			{
				for (int I = 0; I < Parents.Length; I++)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", Parents[I]);
			}
		}
		// This upload endpoint with uploadType=resumable receives only the metadata body; the file
		// content is not sent by this method.
		string url = "https://www.googleapis.com/upload/drive/v3/files?uploadType=resumable";
		if (FUseTeamDrives)
			url = url + "&supportsTeamDrives=" + "true";
		TElJsonObject req_info;
		TElJsonObject res = null;
		// The body is built before the try, so if FileInsertPrepareInfo throws there is nothing
		// yet to release.
		req_info = FileInsertPrepareInfo(Name, Description, MimeType, Starred, Parents);
		try
		{
			// This is the only PerformPost call in this class that passes true as the third
			// argument.
			int res_code = PerformPost(url, req_info, true, out res);
			if (res_code != 200)
				RaiseServerError(res_code, ref res);
		}
		finally
		{
			object tObj = req_info;
			SBUtils.__Global.FreeAndNil(ref tObj);
			req_info = (TElJsonObject)tObj;
		}
		// The JSON body of the response carries nothing needed here and is released straight away;
		// the result is taken from a header instead.
		object tObj1 = res;
		SBUtils.__Global.FreeAndNil(ref tObj1);
		res = (TElJsonObject)tObj1;
		// The header is read from FHttpClient's last response, so this must follow PerformPost
		// with no other request on the same client in between; the returned URL is what FileResume
		// expects as UploadUrl, and an empty one fails with 129057.
		string location = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Location");
		if (SBStrUtils.__Global.StringIsEmpty(location))
			throw new EElGoogleDriveDataStorageError(129057, "Failed to start a resumable upload session: no session id returned");
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Result: " + location);
		return location;
	}

	/// <summary>
	/// Creates a file in Google Drive storage from its metadata.
	/// </summary>
	/// <param name="Name">Name associated with the file (i.e. Backup.tar.gz).</param>
	/// <param name="Description">Short description of the file.</param>
	/// <param name="MimeType">MIME type of the file.</param>
	/// <param name="Starred">TRUE if the file is starred, FALSE otherwise.</param>
	/// <param name="Parents">Parent directory paths.</param>
	/// <param name="KeepRevisionForever">'1' to create new revision, '0' to append to existing.</param>
	/// <param name="Fields">Fields to fill in the resulting JSON object.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FileInsert(string Name, string Description, string MimeType, bool Starred, string[] Parents, bool KeepRevisionForever, string Fields)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Name: " + Name);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Description: " + Description);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "MimeType: " + MimeType);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Starred: " + SBUtils.__Global.SBBoolToStr(Starred));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Parents:");
			if (Parents != null)
			{
				for (int I = 0; I < Parents.Length; I++)
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", Parents[I]);
			}
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Fields: " + Fields);
		}
		// The metadata-only create posts to the plain files endpoint; Fields, or "*" when it is
		// empty, is URL-encoded into a fields parameter, so the request always names which
		// properties to return.
		string url = "https://www.googleapis.com/drive/v3/files?";
		if (!SBStrUtils.__Global.StringIsEmpty(Fields))
			url = url + "fields=" + SBEncoding.__Global.URLEncode(Fields) + "&";
		else
			url = url + "fields=" + SBEncoding.__Global.URLEncode("*") + "&";
		// Each optional parameter ends with "&" so that the next one can follow directly.
		if (KeepRevisionForever)
			url = url + "keepRevisionForever=true" + "&";
		if (FUseTeamDrives)
			url = url + "supportsTeamDrives=" + "true";
		// The body is built by the same helper as the resumable overload, so both send identical
		// metadata for the same arguments.
		TElJsonObject req_info = FileInsertPrepareInfo(Name, Description, MimeType, Starred, Parents);
		TElJsonObject res;
		try
		{
			// res is assigned by the out argument inside the try and still holds the server reply
			// after the finally releases req_info.
			int res_code = PerformPost(url, req_info, false, out res);
			if (res_code != 200)
				RaiseServerError(res_code, ref res);
		}
		finally
		{
			object tObj = req_info;
			SBUtils.__Global.FreeAndNil(ref tObj);
			req_info = (TElJsonObject)tObj;
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && res != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileInsert", "Result: " + res.Text);
		return res;
	}

	
	/// <summary>
	/// Moves or modifies file attributes.
	/// </summary>
	/// <param name="FileID">Identifier of the file to move/patch.</param>
	/// <param name="OldParents">Identifier(s) of old parent(s).</param>
	/// <param name="NewParents">Identifier(s) of new parent(s).</param>
	/// <param name="KeepRevisionForever">'1' to create new revision, '0' to update
	/// the previous one (if possible).</param>
	/// <param name="Info">File patch definition.</param>
	/// <param name="Fields">Fields to request for the result.</param>
	/// <param name="Obj">File meta-data object to load with results.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FilePatch(string FileID, string OldParents, string NewParents, bool KeepRevisionForever, TElJsonObject Info, string Fields, TElGoogleDriveDataStorageObject Obj)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "FileID: " + FileID);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "OldParents: " + OldParents);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "NewParents: " + NewParents);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(KeepRevisionForever));
			if (Info != null)
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "Info: " + Info.Text);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "Fields: " + Fields);
		}
		// The URL starts from FileComposeUrl with Fields, and each query item added below ends
		// with "&" except the last team-drive flag.
		string url = FileComposeUrl(FileID, SBStrUtils.__Global.EmptyString, Fields);
		url = url + "uploadType=resumable" + "&";
		// A move is requested only when both OldParents and NewParents are non-empty; one without
		// the other adds nothing. For example OldParents "A" and NewParents "B" add
		// "removeParents=A&addParents=B&", with both values inserted exactly as given.
		if (!(SBStrUtils.__Global.StringIsEmpty(OldParents)) && !(SBStrUtils.__Global.StringIsEmpty(NewParents)))
			url = url + "removeParents=" + OldParents + "&" + "addParents" + "=" + NewParents + "&";
		if (KeepRevisionForever)
			url = url + "keepRevisionForever=true" + "&";
		if (FUseTeamDrives)
			url = url + "supportsTeamDrives=" + "true";
		TElJsonObject res;
		// Info is passed to PerformPatch but not released here; it stays the caller's, which is
		// why FileTouch and FileTrash free their own body after the call.
		int http_result = PerformPatch(url, Info, false, out res);
		if (http_result != 200)
			RaiseServerError(http_result, ref res);
		// As in FileGet, a supplied Obj is loaded and the response then released even if Load
		// throws; here Load always gets true, whatever Fields holds.
		if (Obj != null)
		{
			try
			{
				Obj.Load(res, true);
			}
			finally
			{
				object tObj = res;
				SBUtils.__Global.FreeAndNil(ref tObj);
				res = (TElJsonObject)tObj;
			}
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && res != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FilePatch", "Result: " + res.Text);
		return res;
	}

	/// <summary>
	/// Continues file upload between connections.
	/// </summary>
	/// <param name="UploadUrl">Upload URL, as returned by FileInsert.</param>
	/// <returns>System.Int64.</returns>
	protected internal long FileResume(string UploadUrl)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileResume", "UploadUrl: " + UploadUrl);
		TElJsonObject response;
		string location;
		int code, http_result;
		long result = 0;
		// The output stream is emptied first so that its size after the PUT reflects only this
		// request's response body.
		SBStreams.__Global.StreamClear(FHttpOutput);
		// The content range and custom headers are reset so that nothing set for an earlier
		// request on the shared client is sent with this status query.
		FHttpClient.RequestParameters.ContentRangeStart = 0;
		FHttpClient.RequestParameters.ContentRangeEnd = 0;
		FHttpClient.RequestParameters.ContentRangeFullSize = 0;
		FHttpClient.RequestParameters.CustomHeaders.Clear();
		FHttpClient.RequestParameters.CustomHeaders.Add("Content-Range: bytes */*");
		http_result = FHttpClient.Put(UploadUrl, SBUtils.__Global.EmptyArray());
		// Any other status, completed uploads included, is handled as a failure to resume.
		if (http_result != 308)
		{
			// A response body is parsed only when one arrived; if parsing throws,
			// DefaultExceptionHandler decides whether to rethrow, and otherwise response stays
			// null.
			if (SBStreams.__Global.StreamSize(FHttpOutput) != 0)
			{
				try
				{
					response = ParseServerResponse();
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					response = null;
				}
				if (response != null)
					RaiseServerError(http_result, ref response);
			}
			// This is reached when there was no body, no parsable body, or RaiseServerError
			// returned; the error carries codes 129070 and 129029 with the server's status code
			// and reason phrase.
			throw new EElGoogleDriveDataStorageError(129070, 129029, "Cannot resume file upload\r\nReason:\r\nHTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}", FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
		}
		// The Range header holds the last byte the server stored, such as "bytes=0-524287"; with
		// no header nothing has been received, so the upload resumes at offset 0.
		location = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Range");
		if (string.IsNullOrEmpty(location))
		{
			result = 0;
			return result;
		}
		// The number is taken after the last '-' or, if there is none, after the last space; if
		// neither is found the header is rejected with 129071.
		code = SBStrUtils.__Global.StringLastIndexOf(location, '-');
		if (code < 0)
			code = SBStrUtils.__Global.StringLastIndexOf(location, ' ');
		if (code < 0)
			throw new EElGoogleDriveDataStorageError(129070, 129071, "Cannot resume file upload\r\nReason:\r\ninvalid Range field format \"{0}\"", location);
		location = SBStrUtils.__Global.StringSubstring(location, code + 1);
		// Text after the separator that is not a valid 64-bit integer also fails with 129071.
		if (!SBStrUtils.__Global.TryStrToInt64(location, out result))
			throw new EElGoogleDriveDataStorageError(129070, 129071, "Cannot resume file upload\r\nReason:\r\ninvalid integer in Range field \"{0}\"", location);
		// Adding 1 turns the last stored byte index into the next offset to send: "bytes=0-524287"
		// yields "524287" and a result of 524288.
		result = result + 1;
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileResume", "Result: " + SBStrUtils.__Global.IntToStr(result));
		return result;
	}
	
	/// <summary>
	/// Sets file "modified time" to the current time.
	/// </summary>
	/// <param name="FileID">Identifier of the file to set modification time for.</param>
	/// <param name="Fields">Fields to be filled with information about the file.</param>
	/// <param name="Obj">File meta-data object to load with results.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FileTouch(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileTouch", "FileID: " + FileID);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileTouch", "Fields: " + Fields);
		}
		// info is built and freed here because FilePatch uses the body but does not take ownership
		// of it.
		TElJsonObject info = new TElJsonObject();
		TElJsonObject res;
		try
		{
			// modifiedTime is set to the current time as an RFC 3339 string; the empty parents and
			// false KeepRevisionForever mean no move and no revision request.
			info.SetStringValue("modifiedTime", SBUtils.__Global.DateTimeToRFC3339(SBUtils.__Global.DateTimeNow(), true));
			res = FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, info, Fields, Obj);
		}
		finally
		{
			object tObj = info;
			SBUtils.__Global.FreeAndNil(ref tObj);
			info = (TElJsonObject)tObj;
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && res != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileTouch", "Result: " + res.Text);
		return res;
	}

	/// <summary>
	/// Sets file trashed flag.
	/// </summary>
	/// <param name="FileID">Identifier of the file to trash.</param>
	/// <param name="Fields">Fields to fill in the result.</param>
	/// <param name="Obj">File meta-data object to load with results.</param>
	/// <returns>TElJsonObject.</returns>
	protected internal TElJsonObject FileTrash(string FileID, string Fields, TElGoogleDriveDataStorageObject Obj)
	{
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
		{
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileTrash", "FileID: " + FileID);
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileTrash", "Fields: " + Fields);
		}
		TElJsonObject info = new TElJsonObject();
		TElJsonObject res;
		try
		{
			// The file is only flagged as trashed through a patch, not removed as FileDelete does;
			// empty parent IDs keep FilePatch from adding move parameters.
			info.SetBooleanValue("trashed", true);
			res = FilePatch(FileID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, false, info, Fields, Obj);
		}
		finally
		{
			object tObj = info;
			SBUtils.__Global.FreeAndNil(ref tObj);
			info = (TElJsonObject)tObj;
		}
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone && res != null)
			SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileTrash", "Result: " + res.Text);
		return res;
	}

	}
}
