/*
 * Gives the Dropbox storage class its short public methods for copying, renaming, previews,
 * revisions, Paper documents, sharing and account values, each one passing the work to lower-level
 * Files*, Sharing* or Paper* calls. Object-taking overloads check the object's kind and pick an
 * identifier from it, while string overloads pass null for the object and free whatever object
 * comes back. Batch copy, batch move and save-URL calls hand back a job ID that the matching
 * *Completed method checks later. Some sharing calls instead poll their job every 5000 until it
 * finishes or AsyncOperationTimeout runs out. List methods keep calling with a cursor while
 * HasMore stays true, so all pages end up in one list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SBCrypto;
using SBDropboxCommon;
using SBDataStorage;
using SBDropboxConstants;
using SBDropboxTypes;
using SBHMAC;
using SBHTTPCommon;
using SBHTTPSClient;
using SBHTTPTypes;
using SBJSON;
using SBJSONBase;
using SBMessages;
using SBSHA;
using SBStringList;
using SBBaseClasses;
using SBPEM;
using SBDropboxStream;
using SBSHA2;
using SBSHA512;
using SBSHA384;
using SBSHA224;
using SBSHA256;
using SBUtils;
using SBConstants;
using SBProgress;
using SBThreading;
using SBDataStorageConverter;
using SBASN1Tree;
using SBGraphics;
using SBLists;
using SBASN1;
using SBStrUtils;
using SBMD5;
using SBURL;
using SBServerSocket;
using SBCustomCertStorage;
using SBCryptoProv;
using SBX509;
using SBDropboxDataStorage;
using SBDataStorageKey;
using SBTypedDataStorage;
using SBMessageProcessor;
using SBPGPKey;
using SBPGPMessages;
using SBPGPCryptoData;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		public void Search(string Path, string Query, int Start, int MaxResults, TSBDropboxSearchMode SearchMode, TElDataStorageObjectList Objects, ref bool MoreResultsAvailable, ref int NextStart)
		{
			// Passes every argument straight through; MoreResultsAvailable and NextStart are
			// by-reference so the values FilesSearch sets reach the caller unchanged.
			FilesSearch(Path, Query, Start, MaxResults, SearchMode, Objects, ref MoreResultsAvailable, ref NextStart);
		}

		// These are simplified functions to operate with objects

		public TElCustomDataStorageObject CopyObject(string SourcePath, string DestPath, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject ResultVal;
			// Uses false for both AllowSharedFolder and AutoRename, so this overload matches the
			// five-argument one with those flags off.
			ResultVal = CopyObject(SourcePath, DestPath, false, false, NewHandler);
			return ResultVal;
		}

		/// <summary>
		/// Accepts only file objects; a folder or any other kind raises error 129067 before any
		/// request is made, and the file's PathLower becomes the source path.
		/// </summary>
		public TElCustomDataStorageObject CopyObject(TElDropboxDataStorageFileSystemObject Obj, string DestPath, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject ResultVal;
			if (!(Obj is TElDropboxDataStorageFile))
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			ResultVal = CopyObject(((TElDropboxDataStorageFile)(Obj)).PathLower, DestPath, false, false, NewHandler);
			return ResultVal;
		}

		public TElCustomDataStorageObject CopyObject(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject ResultVal;
			// An empty string goes in the copy-reference slot because this overload copies by
			// path; CopyObjectFromRef does the reverse and leaves the source path empty.
			TElDropboxObjectCopyParams Params = new TElDropboxObjectCopyParams(SourcePath, DestPath, "", AllowSharedFolder, AutoRename, null);
			try
			{
				TElCustomDataStorageSecurityHandler NewSchemaHandler = null;
				// DSCopyObject may return a new schema security handler through the ref argument;
				// this method does not pass it back, so it is freed here when one was set.
				ResultVal = DSCopyObject(null, Params, ref NewSchemaHandler, NewHandler);
				if (NewSchemaHandler != null)
				{
					object tempHandler = NewSchemaHandler;
					SBUtils.__Global.FreeAndNil(ref tempHandler);
				}
			}
			finally
			{
				// Params is freed in the finally block, so it is released even when DSCopyObject
				// throws.
				object tempParams = Params;
				SBUtils.__Global.FreeAndNil(ref tempParams);
			}
			return ResultVal;
		}

		public void CopyObjects(TElStringList SourcePaths, TElStringList DestPaths, ref string AsyncJobID)
		{
			// Same defaults as the single-object copy: shared folders not allowed and no automatic
			// renaming.
			CopyObjects(SourcePaths, DestPaths, false, false, ref AsyncJobID);
		}

		public void CopyObjects(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename, ref string AsyncJobID)
		{
			// Returns as soon as FilesCopyBatch hands back a job ID; the caller then polls
			// CopyObjectsCompleted with that ID.
			AsyncJobID = FilesCopyBatch(SourcePaths, DestPaths, AllowSharedFolder, AutoRename);
		}

		public bool CopyObjectsCompleted(string AsyncJobID)
		{
			bool ResultVal;
			// Gives back whatever FilesCopyBatchCheck reports for this job ID, so a caller may
			// need to call it repeatedly until it returns true.
			ResultVal = FilesCopyBatchCheck(AsyncJobID);
			return ResultVal;
		}

		public TElCustomDataStorageObject CopyObjectFromRef(string CopyRef, string DestPath, TElCustomDataStorageSecurityHandler NewHandler)
		{
			TElCustomDataStorageObject ResultVal;
			// Source path is empty and the copy reference carries the source; both flags are fixed
			// to false, with the same handler and Params cleanup as the path-based copy.
			TElDropboxObjectCopyParams Params = new TElDropboxObjectCopyParams("", DestPath, CopyRef, false, false, null);
			try
			{
				TElCustomDataStorageSecurityHandler NewSchemaHandler = null;
				ResultVal = DSCopyObject(null, Params, ref NewSchemaHandler, NewHandler);
				if (NewSchemaHandler != null)
				{
					object tempHandler = NewSchemaHandler;
					SBUtils.__Global.FreeAndNil(ref tempHandler);
				}
			}
			finally
			{
				object tempParams = Params;
				SBUtils.__Global.FreeAndNil(ref tempParams);
			}
			return ResultVal;
		}

		public string CreateCopyReference(string Path)
		{
			string ResultVal = null;
			DateTime CopyRefExpires = new DateTime();
			// FilesCopyReferenceGet fills the reference string and its expiry time and also
			// returns an object; only the string is kept, while the expiry is discarded and the
			// object freed.
			object tempObj = FilesCopyReferenceGet(Path, ref ResultVal, ref CopyRefExpires);
			SBUtils.__Global.FreeAndNil(ref tempObj);
			return ResultVal;
		}

		/// <summary>
		/// Unlike CopyObject, this accepts both files and folders, using PathLower for either; any
		/// other kind raises error 129067.
		/// </summary>
		public string CreateCopyReference(TElDropboxDataStorageFileSystemObject Obj)
		{
			string ResultVal;
			if (Obj is TElDropboxDataStorageFile)
			{
				ResultVal = CreateCopyReference(((TElDropboxDataStorageFile)(Obj)).PathLower);
			}
			else
			if (Obj is TElDropboxDataStorageFolder)
			{
				ResultVal = CreateCopyReference(((TElDropboxDataStorageFolder)(Obj)).PathLower);
			}
			else
			{
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			}
			return ResultVal;
		}

		public void GetPreview(string Path, Stream Strm)
		{
			// Path overload: the string is sent with the ditPath identifier type.
			GetPreview(Path, TSBDropboxDataStorageIdentifierType.ditPath, Strm);
		}

		public void GetPreview(TElDropboxDataStorageFileSystemObject Obj, Stream Strm)
		{
			string Identifier;
			TSBDropboxDataStorageIdentifierType IdentifierType;
			if (!(Obj is TElDropboxDataStorageFile))
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			// Picks the most specific identifier: the revision if it is non-empty, else the ID,
			// else PathLower. A null string and an empty one both count as absent through the
			// length test; for example, Revision "" with a non-empty ID gives ditID.
			if (((((TElDropboxDataStorageFile)(Obj)).Revision != null) ? ((TElDropboxDataStorageFile)(Obj)).Revision.Length : 0) > 0)
			{
				Identifier = ((TElDropboxDataStorageFile)(Obj)).Revision;
				IdentifierType = TSBDropboxDataStorageIdentifierType.ditRevision;
			}
			else
			if (((((TElDropboxDataStorageFile)(Obj)).ID != null) ? ((TElDropboxDataStorageFile)(Obj)).ID.Length : 0) > 0)
			{
				Identifier = ((TElDropboxDataStorageFile)(Obj)).ID;
				IdentifierType = TSBDropboxDataStorageIdentifierType.ditID;
			}
			else
			{
				Identifier = ((TElDropboxDataStorageFile)(Obj)).PathLower;
				IdentifierType = TSBDropboxDataStorageIdentifierType.ditPath;
			}
			// The object itself is passed along and FilesGetPreview's return value is not kept,
			// while the string overload passes null and frees the result.
			FilesGetPreview(Identifier, IdentifierType, Strm, Obj);
		}

		public void GetPreview(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, Stream Strm)
		{
			// No object is supplied, so the preview data goes only into Strm and the object
			// FilesGetPreview returns is freed.
			object tempObj = FilesGetPreview(Identifier, IdentifierType, Strm, null);
			SBUtils.__Global.FreeAndNil(ref tempObj);
		}

		public string GetDirectLink(string Path)
		{
			string ResultVal = "";
			// The link arrives through the ref argument; the returned object is freed because only
			// the string is wanted.
			object tempObj = FilesGetTemporaryLink(Path, null, ref ResultVal);
			SBUtils.__Global.FreeAndNil(ref tempObj);
			return ResultVal;
		}

		public string GetDirectLink(TElDropboxDataStorageFileSystemObject Obj)
		{
			string ResultVal;
			string Out = "";
			// Only files are accepted; the link comes back through Out, while the object is passed
			// in and the call's return value is ignored.
			if (!(Obj is TElDropboxDataStorageFile))
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			FilesGetTemporaryLink(((TElDropboxDataStorageFile)(Obj)).PathLower, Obj, ref Out);
			ResultVal = Out;
			return ResultVal;
		}

		public void GetThumbnail(string Path, string ImageFormat, TSBDropboxImageSize Size, Stream Stream)
		{
			// Path-based thumbnail: identifier type is ditPath, all other arguments pass through.
			GetThumbnail(Path, TSBDropboxDataStorageIdentifierType.ditPath, ImageFormat, Size, Stream);
		}

		public void GetThumbnail(TElDropboxDataStorageFileSystemObject Obj, string ImageFormat, TSBDropboxImageSize Size, Stream Stream)
		{
			string Identifier;
			TSBDropboxDataStorageIdentifierType IdentifierType;
			if (!(Obj is TElDropboxDataStorageFile))
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			// Same identifier choice as GetPreview: revision first, then ID, then PathLower.
			if (((((TElDropboxDataStorageFile)(Obj)).Revision != null) ? ((TElDropboxDataStorageFile)(Obj)).Revision.Length : 0) > 0)
			{
				Identifier = ((TElDropboxDataStorageFile)(Obj)).Revision;
				IdentifierType = TSBDropboxDataStorageIdentifierType.ditRevision;
			}
			else
			if (((((TElDropboxDataStorageFile)(Obj)).ID != null) ? ((TElDropboxDataStorageFile)(Obj)).ID.Length : 0) > 0)
			{
				Identifier = ((TElDropboxDataStorageFile)(Obj)).ID;
				IdentifierType = TSBDropboxDataStorageIdentifierType.ditID;
			}
			else
			{
				Identifier = ((TElDropboxDataStorageFile)(Obj)).PathLower;
				IdentifierType = TSBDropboxDataStorageIdentifierType.ditPath;
			}
			FilesGetThumbnail(Identifier, IdentifierType, ImageFormat, Size, Stream, Obj);
		}

		public void GetThumbnail(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, string ImageFormat, TSBDropboxImageSize Size, Stream Stream)
		{
			// Thumbnail bytes go to Stream; the returned object is freed because no object was
			// supplied.
			object tempObj = FilesGetThumbnail(Identifier, IdentifierType, ImageFormat, Size, Stream, null);
			SBUtils.__Global.FreeAndNil(ref tempObj);
		}

		public void RenameObject(string SourcePath, string DestPath)
		{
			// Rename is a move with shared folders not allowed and auto-rename off.
			RenameObject(SourcePath, DestPath, false, false);
		}

		public void RenameObject(TElDropboxDataStorageFileSystemObject Obj, string DestPath)
		{
			string FromPath;
			// Files and folders both give their PathLower as the source; other kinds raise 129067.
			// The call then passes Obj to FilesMove with both flags false.
			if (Obj is TElDropboxDataStorageFile)
			{
				FromPath = ((TElDropboxDataStorageFile)(Obj)).PathLower;
			}
			else
			if (Obj is TElDropboxDataStorageFolder)
			{
				FromPath = ((TElDropboxDataStorageFolder)(Obj)).PathLower;
			}
			else
			{
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			}
			FilesMove(FromPath, DestPath, false, false, Obj);
		}

		public void RenameObject(string SourcePath, string DestPath, bool AllowSharedFolder, bool AutoRename)
		{
			// With no object supplied, the object FilesMove returns is freed at once.
			object tempObj = FilesMove(SourcePath, DestPath, AllowSharedFolder, AutoRename, null);
			SBUtils.__Global.FreeAndNil(ref tempObj);
		}

		public void RenameObjects(TElStringList SourcePaths, TElStringList DestPaths, ref string AsyncJobID)
		{
			RenameObjects(SourcePaths, DestPaths, false, false, ref AsyncJobID);
		}


		public void RenameObjects(TElStringList SourcePaths, TElStringList DestPaths, bool AllowSharedFolder, bool AutoRename, ref string AsyncJobID)
		{
			// Batch move hands back a job ID at once; RenameObjectsCompleted checks it later.
			AsyncJobID = FilesMoveBatch(SourcePaths, DestPaths, AllowSharedFolder, AutoRename);
		}

		public bool RenameObjectsCompleted(string AsyncJobID)
		{
			bool ResultVal;
			// Returns FilesMoveBatchCheck's answer for the given job, in the same way as
			// CopyObjectsCompleted.
			ResultVal = FilesMoveBatchCheck(AsyncJobID);
			return ResultVal;
		}

		public void RestoreObject(string Path, string Rev)
		{
			// Calls the three-argument overload with AcquireObject false, so the restored object
			// is freed and nothing is returned.
			RestoreObject(Path, Rev, false);
		}

		public TElDropboxDataStorageFileSystemObject RestoreObject(string Path, string Rev, bool AcquireObject)
		{
			TElDropboxDataStorageFileSystemObject ResultVal;
			ResultVal = FilesRestore(Path, Rev);
			// When AcquireObject is false the restored object is freed and null returned; when
			// true the caller receives the object FilesRestore produced.
			if (!AcquireObject)
			{
				object tempObj = ResultVal;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				ResultVal = null;
			}
			return ResultVal;
		}

		public void ListRevisions(string Path, TElDataStorageObjectList Objects)
		{
			bool IsDeleted = false;
			// Passes -1 as MaxRevisions; the IsDeleted flag is filled but then discarded.
			ListRevisions(Path, -1, Objects, ref IsDeleted);
		}

		public void ListRevisions(TElDropboxDataStorageFileSystemObject Obj, TElDataStorageObjectList Objects)
		{
			ListRevisions(Obj, -1, Objects);
		}

		public void ListRevisions(string Path, int MaxRevisions, TElDataStorageObjectList Objects, ref bool IsDeleted)
		{
			FilesListRevisions(Path, MaxRevisions, Objects, ref IsDeleted);
		}

		public void ListRevisions(TElDropboxDataStorageFileSystemObject Obj, int MaxRevisions, TElDataStorageObjectList Objects)
		{
			bool tempp0 = false;
			// Non-file objects are rejected with error 129074 rather than the 129067 code the
			// other object overloads use; the deleted flag is again discarded.
			if (!(Obj is TElDropboxDataStorageFile))
				throw new EElDropboxDataStorageError(129074, "Wrong object type");
			ListRevisions(((TElDropboxDataStorageFile)(Obj)).PathLower, MaxRevisions, Objects, ref tempp0);
		}

		public void SaveURL(string Path, string URL, ref string AsyncJobID)
		{
			// FilesSaveURL's return value is handed back as the job ID for SaveURLCompleted to
			// check.
			AsyncJobID = FilesSaveURL(Path, URL);
		}

		public bool SaveURLCompleted(string AsyncJobID)
		{
			bool ResultVal;
			ResultVal = FilesSaveURLCheckJobStatus(AsyncJobID);
			return ResultVal;
		}

		public void ListDocuments(TSBDropboxDocumentFilter FilterBy, TSBDropboxDocumentSortMode SortBy, TSBDropboxDocumentSortOrder SortOrder, TElStringList ObjectIDs)
		{
			bool HasMore = false;
			string Cursor = null;
			// The first call passes 100 along with the filter and sort settings; Cursor starts
			// null and both Cursor and HasMore are set by the call.
			PaperDocsList(FilterBy, SortBy, SortOrder, ObjectIDs, 100, ref Cursor, ref HasMore);
			while (HasMore)
			{
				// Each continuation sends the current cursor and overwrites it with the next one,
				// adding IDs to ObjectIDs until HasMore turns false.
				PaperDocsListContinue(Cursor, ObjectIDs, ref Cursor, ref HasMore);
			}
		}

		public void InviteFileUsers(string Identifier, TElStringList Users, string InvitationMessage, bool IsComment, bool Quiet, TSBDropboxObjectAccessLevel AccessLevel)
		{
			SharingAddFileMember(Identifier, Users, InvitationMessage, IsComment, Quiet, AccessLevel);
		}

		public void RemoveFileUser(string Identifier, string User)
		{
			// Forwards to SharingRemoveFileMember2 with the identifier and user unchanged.
			SharingRemoveFileMember2(Identifier, User);
		}

		public void UnshareFile(string Identifier)
		{
			SharingUnshareFile(Identifier);
		}

		public void UpdateFileUser(string Identifier, string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			SharingUpdateFileMember(Identifier, User, AccessLevel);
		}

		public void InviteFolderUsers(string SharedFolderID, TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, string InvitationMessage, bool Quiet)
		{
			SharingAddFolderMember(SharedFolderID, Users, AccessLevel, InvitationMessage, Quiet);
		}

		public void RemoveFolderUser(string SharedFolderID, string User, bool LeaveACopy)
		{
			string AsyncJobID;
			uint StartTime;
			AsyncJobID = null;
			// If the request comes back with an empty or null job ID, the method returns straight
			// away; otherwise it polls that job below.
			SharingRemoveFolderMember(SharedFolderID, User, LeaveACopy, ref AsyncJobID);
			if (((AsyncJobID != null) ? AsyncJobID.Length : 0) > 0)
			{
				StartTime = SBUtils.__Global.GetTickCount();
				while (true)
				{
					// The status is checked before each sleep, so a job that is already done ends
					// the loop without waiting.
					if (SharingCheckRemoveMemberJobStatus(AsyncJobID))
						break;
					SBThreading.__Global.Sleep(5000);
					// The timeout is tested only after sleeping, and only when
					// AsyncOperationTimeout is positive; zero or less polls with no limit. With a
					// limit of 12000, the tick differences after each sleep are about 5000, 10000
					// and 15000, so the third one exceeds it and error 129087 is thrown, some time
					// after the limit.
					if (AsyncOperationTimeout > 0)
					{
						if (SBUtils.__Global.TickDiff(StartTime, SBUtils.__Global.GetTickCount()) > (uint)(AsyncOperationTimeout))
						{
							throw new EElDropboxDataStorageError(129087, "Operation timeout");
						}
					}
				}
			}
		}

		public void UpdateFolderUser(string SharedFolderID, string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			SharingUpdateFolderMember(SharedFolderID, User, AccessLevel);
		}

		public void UpdateFolderPolicy(string SharedFolderID, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
		{
			SharingUpdateFolderPolicy(SharedFolderID, UserPolicy, AclUpdatePolicy, SharedLinkPolicy);
		}

		public void ShareFolder(string Path, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy, ref string SharedFolderID)
		{
			string AsyncJobID;
			uint StartTime;
			AsyncJobID = null;
			// SharedFolderID may be filled by this first call or, for a job that runs on, by the
			// status check below.
			SharingShareFolder(Path, UserPolicy, AclUpdatePolicy, SharedLinkPolicy, true, ref AsyncJobID, ref SharedFolderID);
			if (((AsyncJobID != null) ? AsyncJobID.Length : 0) > 0)
			{
				StartTime = SBUtils.__Global.GetTickCount();
				while (true)
				{
					// The status check also writes SharedFolderID, so after the loop the caller
					// holds the ID of the finished share.
					if (SharingCheckShareJobStatus(AsyncJobID, ref SharedFolderID))
						break;
					SBThreading.__Global.Sleep(5000);
					if (AsyncOperationTimeout > 0)
					{
						if (SBUtils.__Global.TickDiff(StartTime, SBUtils.__Global.GetTickCount()) > (uint)(AsyncOperationTimeout))
						{
							throw new EElDropboxDataStorageError(129087, "Operation timeout");
						}
					}
				}
			}
		}

		public void UnshareFolder(string SharedFolderID, bool LeaveACopy)
		{
			string AsyncJobID;
			uint StartTime;
			string JobID;
			AsyncJobID = null;
			// Polls the same way as RemoveFolderUser, but with SharingCheckShareJobStatus.
			SharingUnshareFolder(SharedFolderID, LeaveACopy, ref AsyncJobID);
			if (((AsyncJobID != null) ? AsyncJobID.Length : 0) > 0)
			{
				JobID = null;
				StartTime = SBUtils.__Global.GetTickCount();
				while (true)
				{
					// JobID only receives the check's by-reference output and is never read.
					if (SharingCheckShareJobStatus(AsyncJobID, ref JobID))
						break;
					SBThreading.__Global.Sleep(5000);
					if (AsyncOperationTimeout > 0)
					{
						if (SBUtils.__Global.TickDiff(StartTime, SBUtils.__Global.GetTickCount()) > (uint)(AsyncOperationTimeout))
						{
							throw new EElDropboxDataStorageError(129087, "Operation timeout");
						}
					}
				}
			}
		}

		public void MountFolder(string SharedFolderID)
		{
			SharingMountFolder(SharedFolderID);
		}

		public void UnmountFolder(string SharedFolderID)
		{
			SharingUnmountFolder(SharedFolderID);
		}

		public void RelinquishFileAccess(string Identifier)
		{
			SharingRelinquishFileMembership(Identifier);
		}

		public void RelinquishFolderAccess(string SharedFolderID, bool LeaveACopy)
		{
			string AsyncJobID;
			uint StartTime;
			string JobID;
			AsyncJobID = null;
			// Polls in the same way as UnshareFolder, with the same unread JobID output.
			SharingRelinquishFolderMembership(SharedFolderID, LeaveACopy, ref AsyncJobID);
			if (((AsyncJobID != null) ? AsyncJobID.Length : 0) > 0)
			{
				JobID = null;
				StartTime = SBUtils.__Global.GetTickCount();
				while (true)
				{
					if (SharingCheckShareJobStatus(AsyncJobID, ref JobID))
						break;
					SBThreading.__Global.Sleep(5000);
					if (AsyncOperationTimeout > 0)
					{
						if (SBUtils.__Global.TickDiff(StartTime, SBUtils.__Global.GetTickCount()) > (uint)(AsyncOperationTimeout))
						{
							throw new EElDropboxDataStorageError(129087, "Operation timeout");
						}
					}
				}
			}
		}

		public TElDropboxDataStorageSharedLink AcquireSharedLink(string Link, string SubPath, string Password)
		{
			TElDropboxDataStorageSharedLink ResultVal;
			// Null is passed as the final argument, so the metadata comes back as a new object.
			ResultVal = SharingGetSharedLinkMetadata(Link, SubPath, Password, null);
			return ResultVal;
		}

		public TElDropboxDataStorageSharedLink AcquireSharedLink(string Link)
		{
			TElDropboxDataStorageSharedLink ResultVal;
			// Short form: empty subpath and empty password.
			ResultVal = SharingGetSharedLinkMetadata(Link, "", "", null);
			return ResultVal;
		}

		public string CreateSharedLink(string Path, TSBDropboxSharedObjectVisibility Visibility, string Password, DateTime Expires)
		{
			string ResultVal;
			TElDropboxDataStorageSharedLink Res = SharingCreateSharedLinkWithSettings(Path, Visibility, Password, Expires);
			try
			{
				// A null result gives an empty string instead of an exception.
				if (Res != null)
					ResultVal = Res.Link;
				else
					ResultVal = "";
			}
			finally
			{
				object tempObj = Res;
				// The link text is copied out before Res is freed in the finally block, so the
				// returned string stays usable.
				SBUtils.__Global.FreeAndNil(ref tempObj);
			}
			return ResultVal;
		}

		public string CreateSharedLink(string Path)
		{
			string ResultVal;
			// Defaults to public visibility, no password and the EmptyDateTime value as the
			// expiry.
			ResultVal = CreateSharedLink(Path, TSBDropboxSharedObjectVisibility.sovPublic, "", SBUtils.__Global.EmptyDateTime());
			return ResultVal;
		}

		public void ReadSharedLink(string Link, Stream Stream)
		{
			ReadSharedLink(Link, "", "", Stream);
		}

		public void ReadSharedLink(string Link, string SubPath, string Password, Stream Stream)
		{
			// File content is written to Stream; the object SharingGetSharedLinkFile returns is
			// freed.
			object tempObj = SharingGetSharedLinkFile(Link, SubPath, Password, Stream, null);
			SBUtils.__Global.FreeAndNil(ref tempObj);
		}

		public void ListSharedLinks(TElDataStorageObjectList List)
		{
			// Lists with an empty identifier, ditPath and DirectOnly false.
			ListSharedLinks("", TSBDropboxDataStorageIdentifierType.ditPath, false, List);
		}

		public void ListSharedLinks(string Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool DirectOnly, TElDataStorageObjectList List)
		{
			string Cursor = null;
			bool HasMore = false;
			// The first call passes the initial null cursor; later calls pass an empty identifier
			// and rely only on the cursor, adding each page to List.
			SharingListSharedLinks(Identifier, IdentifierType, DirectOnly, Cursor, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListSharedLinks("", TSBDropboxDataStorageIdentifierType.ditPath, false, Cursor, List, ref Cursor, ref HasMore);
			}
		}

		public string[] ListSharedLinks()
		{
			string[] ResultVal = new string[] {};
			TElDataStorageObjectList List = new TElDataStorageObjectList();
			try
			{
				ListSharedLinks(List);
				// The array is sized to List.Count before copying; an empty list gives a
				// zero-length array and the loop body never runs.
				SBUtils.__Global.SetLength(ref ResultVal, List.Count);
				int stop = List.Count - 1;
				int tempx = 0;
				if (tempx <= stop)
				{
					// stop is raised past the last index so the do-while can test for inequality;
					// with three links stop goes from 2 to 3 and tempx takes 0, 1 and 2.
					stop++;
					do
					{
						// Each entry is cast to a shared link and only its Link string is kept.
						ResultVal[tempx] = ((TElDropboxDataStorageSharedLink)(List[tempx])).Link;
						tempx++;
					} while (tempx != stop);
				}
			}
			finally
			{
				object tempList = List;
				// The temporary list is freed in finally, so it is released even when listing
				// throws.
				SBUtils.__Global.FreeAndNil(ref tempList);
			}
			return ResultVal;
		}

		public void ModifySharedLink(string Link, TSBDropboxSharedObjectVisibility Visibility, string Password, DateTime Expires, bool RemoveExpiration)
		{
			// Settings are changed by the call; its returned object is freed.
			object tempObj = SharingModifySharedLinkSettings(Link, Visibility, Password, Expires, RemoveExpiration);
			SBUtils.__Global.FreeAndNil(ref tempObj);
		}

		public void RevokeSharedLink(string Link)
		{
			SharingRevokeSharedLink(Link);
		}

		public TElDropboxDataStorageSharedFile AcquireSharedFile(string Identifier)
		{
			TElDropboxDataStorageSharedFile ResultVal;
			// An empty action set is passed.
			ResultVal = SharingGetFileMetadata(Identifier, new TSBDropboxSharedFileAction[]{}, null);
			return ResultVal;
		}

		public TElDropboxDataStorageSharedFile AcquireSharedFile(string Identifier, TSBDropboxSharedFileAction Action)
		{
			TElDropboxDataStorageSharedFile ResultVal;
			// The single action is wrapped in a one-element array and assigned to a TElSet.
			TElSet Actions = new TSBDropboxSharedFileAction[]{Action};
			ResultVal = SharingGetFileMetadata(Identifier, Actions, null);
			return ResultVal;
		}

		public TElDropboxDataStorageSharedFile AcquireSharedFile(string Identifier, TElSet Actions)
		{
			TElDropboxDataStorageSharedFile ResultVal;
			ResultVal = SharingGetFileMetadata(Identifier, Actions, null);
			return ResultVal;
		}

		public TElDropboxDataStorageSharedFolder AcquireSharedFolder(string SharedFolderID)
		{
			TElDropboxDataStorageSharedFolder ResultVal;
			ResultVal = SharingGetFolderMetadata(SharedFolderID, new TSBDropboxSharedFolderAction[]{}, null);
			return ResultVal;
		}

		public TElDropboxDataStorageSharedFolder AcquireSharedFolder(string SharedFolderID, TSBDropboxSharedFolderAction Action)
		{
			TElDropboxDataStorageSharedFolder ResultVal;
			TElSet Actions = new TSBDropboxSharedFolderAction[]{Action};
			ResultVal = SharingGetFolderMetadata(SharedFolderID, Actions, null);
			return ResultVal;
		}

		public TElDropboxDataStorageSharedFolder AcquireSharedFolder(string SharedFolderID, TElSet Actions)
		{
			TElDropboxDataStorageSharedFolder ResultVal;
			ResultVal = SharingGetFolderMetadata(SharedFolderID, Actions, null);
			return ResultVal;
		}

		public void ListSharedFolders(TElDataStorageObjectList List)
		{
			ListSharedFolders(new TSBDropboxSharedFolderAction[]{}, List);
		}

		public void ListSharedFolders(TElSet Actions, TElDataStorageObjectList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// false here, against true in ListMountableSharedFolders, is the only difference
			// between the two listings; both start with 100 and a null cursor.
			SharingListFolders(false, Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFoldersContinue(false, Cursor, List, ref Cursor, ref HasMore);
			}
		}

		public void ListMountableSharedFolders(TElDataStorageObjectList List)
		{
			ListMountableSharedFolders(new TSBDropboxSharedFolderAction[]{}, List);
		}

		public void ListMountableSharedFolders(TElSet Actions, TElDataStorageObjectList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// Same paging as ListSharedFolders with the first flag set to true.
			SharingListFolders(true, Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFoldersContinue(true, Cursor, List, ref Cursor, ref HasMore);
			}
		}

		public void ListSharedFiles(TElDataStorageObjectList List)
		{
			ListSharedFiles(new TSBDropboxSharedFileAction[]{}, List);
		}

		public void ListSharedFiles(TElSet Actions, TElDataStorageObjectList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// Received files are gathered page by page through the cursor into List.
			SharingListReceivedFiles(Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListReceivedFilesContinue(Cursor, List, ref Cursor, ref HasMore);
			}
		}

		public void TransferSharedFolderOwnership(string SharedFolderID, string DropboxUserID)
		{
			SharingTransferFolder(SharedFolderID, DropboxUserID);
		}

		public void ListSharedFileUsers(string Identifier, bool IncludeInherited, SBLists.ArrayList List)
		{
			// Delegates with an empty action set.
			ListSharedFileUsers(Identifier, new TSBDropboxSharedFileAction[]{}, IncludeInherited, List);
		}

		public void ListSharedFileUsers(string Identifier, TElSet Actions, bool IncludeInherited, SBLists.ArrayList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// Members are added to the ArrayList page by page, with IncludeInherited sent only on
			// the first call.
			SharingListFileMembers(Identifier, Actions, IncludeInherited, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFileMembersContinue(Cursor, List, ref Cursor, ref HasMore);
			}
		}

		public void ListSharedFolderUsers(string SharedFolderID, TElSet Actions, SBLists.ArrayList List)
		{
			bool HasMore = false;
			string Cursor = null;
			// Folder members are collected the same way, starting with 100 and a null cursor.
			SharingListFolderMembers(SharedFolderID, Actions, 100, List, ref Cursor, ref HasMore);
			while (HasMore)
			{
				SharingListFolderMembersContinue(Cursor, List, ref Cursor, ref HasMore);
			}
		}

		public void ListSharedFolderUsers(string SharedFolderID, SBLists.ArrayList List)
		{
			// Delegates with an empty action set.
			ListSharedFolderUsers(SharedFolderID, new TSBDropboxSharedFolderAction[]{}, List);
		}

		public TElDropboxAccountInfo AccountInfo
		{
			get
			{
				TElDropboxAccountInfo getAccountInfoRet;


				// Each read of the property calls GetAccountInfo afresh; nothing is stored here.
				getAccountInfoRet = GetAccountInfo();
				return getAccountInfoRet;
			}
		} // property

		public long SpaceAllocated
		{
			get
			{
				// Only returns the stored field; this getter does nothing to update it.
				return FSpaceAllocated;
			}
		} // property

		public long SpaceUsed
		{
			get
			{
				// Returns FSpaceUsed as stored; nothing here refreshes it.
				return FSpaceUsed;
			}
		} // property

		public long SpaceUsedByTeam
		{
			get
			{
				// Returns FSpaceUsedByTeam as stored.
				return FSpaceUsedByTeam;
			}
		} // property

		public string AccessToken
		{
			get
			{
				return FAccessToken;
			}
			set
			{
				FAccessToken = value;
			}
		} // property

		public DateTime AccessTokenExpiration
		{
			get
			{
				return FAccessTokenExpiresAt;
			}
			set
			{
				FAccessTokenExpiresAt = value;
			}
		} // property

		public string ClientID
		{
			get
			{
				return FClientID;
			}
			set
			{
				FClientID = value;
			}
		} // property

		public string ClientSecret
		{
			get
			{
				return FClientSecret;
			}
			set
			{
				FClientSecret = value;
			}
		} // property

		public SBHTTPSClient.TElHTTPSClient HTTPClient
		{
			get
			{
				return FHttpClient;
			}
			set
			{
				// Assignment goes through SetHttpClient rather than writing FHttpClient directly,
				// while the getter reads the field.
				SetHttpClient(value);
			}
		} // property
	} // class TElDropboxDataStorage
} // namespace SBDropboxDataStorage
