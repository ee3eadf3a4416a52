/*
 * Adds Dropbox operations to the storage class: paging through a shared folder's members, listing
 * folder contents, reading file bytes, copying objects and fetching secure metadata. Listing and
 * member queries follow a cursor pattern, where the first call returns a cursor and continue calls
 * are repeated while more results remain. Reads, copies and listings go through the shared DS*
 * operation bracket, DSStartOperation then DSFinishOperation. In normal mode, metadata lives in
 * separate metadata files whose paths come from ConstructMetadataPath or ConstructMetadataFolder.
 * Passthrough mode and embedded metadata mode skip or forbid those files.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using SBCustomCertStorage;
using SBConstants;
using SBException;
using SBX509;
using SBTypes;
using SBClient;
using SBX509Trust;
using SBTrustManager;
using SBUtils;
using SBClientTypes;
using SBClientGlobals;
using SBClientConnection;
using SBBridged2Client;
using SBBridgedClient;
using SBTimedAuthority;
using SBTimedAuthorityTSM;
using SBCRLStorage;
using SBOCSPStorage;
using SBHTTPCommon;
using SBHTTPConnectionFactory;
using SBHTTPTypes;
using SBHTTPClient;
using SBHTTPSClient;
using SBHTTPS;
using SBHTTPUtils;
using SBSimpleBase64;
using SBSimpleBaseX;
using SBLDAPTypes;
using SBLDAPGlobals;
using SBLDAPClient;
using SBLDAPSClient;
using SBCustomCertStorageLDAPClient;
using SBRandom;
using SharedLogger;
using SBCustomCertStoragePKIClient;
using SBJSON;
using SBBaseFileStorage;
using SBRestClient;
using SBDataStorage;
using SBDropboxConnection;
using SBEncoding;
using SBStreams;
using SBUnicode;
using SBLists;
using SBStrUtils;
using SBWebDAVConsts;
using SBWebDAVTypes;
using SBWebDAVUtils;
using SBWebDAVStorage;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Fetches one further page of folder members for Cursor and appends users, groups and
		/// invitees to List, in that order. Entries already in List are kept, because the list is
		/// never cleared here. NewCursor and HasMore are written back so the caller can loop until
		/// HasMore is false.
		/// </summary>
		protected internal void SharingListFolderMembersContinue(string Cursor, SBLists.ArrayList List, ref string NewCursor, ref bool HasMore)
		{
			TElDropboxDataStorage _ = this;
			SBDumper.TElDumper __ = SBDumper.__Global.Dumper;
			if (__ != null && __.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Cursor: " + Cursor);
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Response;
			string NewCursorStr;
			TElJsonArray Arr;
			int I;
			TElDropboxUserMembershipInfo Usr;
			TElDropboxGroupMembershipInfo Grp;
			TElDropboxInviteeMembershipInfo Inv;
			int i;
			Exception E;
			object Tmp;
			
			// Request and Response are freed in nested finally blocks. The inner try starts only
			// after PerformPost has returned a Response, so a failed post frees just the Request.
			try
			{
				Request.SetStringValue("cursor", Cursor);
				Response = _.PerformPost("https://api.dropboxapi.com/2/sharing/list_folder_members/continue", Request, "application/json", 200, false);
				try
				{
					// A body that parsed to anything other than a JSON object, such as an array or
					// a scalar, is rejected before any array is read.
					if (!(Response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					// A missing "users" key gives null and the block is skipped. Only the other
					// two keys then contribute entries.
					Arr = (Response as TElJsonObject).GetArrayIfExists("users");
					if (Arr != null)
					{
						i = Arr.Length - 1;
						I = 0;
						if (I <= i)
							do
							{
								// Array elements that are not JSON objects are passed over
								// silently, even when LiberalMode is off.
								if (Arr[I] is TElJsonObject)
								{
									Usr = new TElDropboxUserMembershipInfo();
									try
									{
										Usr.LoadFromJSON(Arr[I] as TElJsonObject);
										List.Add(Usr);
									}
									catch (Exception ex215)
									{
										E = ex215;
										{
											SBDumper.TElDumper _D2 = SBDumper.__Global.Dumper;
											if (_D2 != null && _D2.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
												_D2.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", E);
										}
										Tmp = Usr;
										SBUtils.__Global.FreeAndNil(ref Tmp);
										if (!_.LiberalMode)
											throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							} while (I++ != i);
					}
					// Groups follow the same rules as users: non-object elements are skipped, and
					// a failing entry is freed, then dropped or rethrown depending on LiberalMode.
					Arr = (Response as TElJsonObject).GetArrayIfExists("groups");
					if (Arr != null)
					{
						i = Arr.Length - 1;
						I = 0;
						if (I <= i)
							do
							{
								if (Arr[I] is TElJsonObject)
								{
									Grp = new TElDropboxGroupMembershipInfo();
									try
									{
										Grp.LoadFromJSON(Arr[I] as TElJsonObject);
										List.Add(Grp);
									}
									catch (Exception ex216)
									{
										E = ex216;
										{
											SBDumper.TElDumper _D3 = SBDumper.__Global.Dumper;
											if (_D3 != null && _D3.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
												_D3.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", E);
										}
										Tmp = Grp;
										SBUtils.__Global.FreeAndNil(ref Tmp);
										if (!_.LiberalMode)
											throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							} while (I++ != i);
					}
					// Invitees are handled last with the same rules, so within one page List holds
					// all users, then all groups, then all invitees.
					Arr = (Response as TElJsonObject).GetArrayIfExists("invitees");
					if (Arr != null)
					{
						i = Arr.Length - 1;
						I = 0;
						if (I <= i)
							do
							{
								if (Arr[I] is TElJsonObject)
								{
									Inv = new TElDropboxInviteeMembershipInfo();
									try
									{
										Inv.LoadFromJSON(Arr[I] as TElJsonObject);
										List.Add(Inv);
									}
									catch (Exception ex217)
									{
										E = ex217;
										{
											SBDumper.TElDumper _D4 = SBDumper.__Global.Dumper;
											if (_D4 != null && _D4.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
												_D4.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", E);
										}
										Tmp = Inv;
										SBUtils.__Global.FreeAndNil(ref Tmp);
										if (!_.LiberalMode)
											throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									}
								}
							} while (I++ != i);
					}
					// A missing "cursor" key yields an empty string.
					NewCursorStr = (Response as TElJsonObject).GetStringValue("cursor", "");
					NewCursor = NewCursorStr;
					// HasMore is taken only from whether the returned cursor is non-empty. An
					// empty or missing cursor ends the caller's paging loop.
					HasMore = (NewCursor ?? "").Length > 0;
				}
				finally
				{
					Tmp = Response;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
			finally
			{
				Tmp = Request;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
			// The dump walks all of List, including entries that were already present before this
			// call. Each entry is logged by its concrete membership type.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "List:");
					i = List.Count - 1;
					I = 0;
					if (I <= i)
						do
						{
							if (List[I] is TElDropboxUserMembershipInfo)
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserAccountID: " + (List[I] as TElDropboxUserMembershipInfo).UserAccountID);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserTeamMemberID: " + (List[I] as TElDropboxUserMembershipInfo).UserTeamMemberID);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Initials: " + (List[I] as TElDropboxUserMembershipInfo).Initials);
							}
							if (List[I] is TElDropboxGroupMembershipInfo)
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "GroupName: " + (List[I] as TElDropboxGroupMembershipInfo).GroupName);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "GroupID: " + (List[I] as TElDropboxGroupMembershipInfo).GroupID);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Initials: " + (List[I] as TElDropboxGroupMembershipInfo).Initials);
							}
							if (List[I] is TElDropboxInviteeMembershipInfo)
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "InviteeEmail: " + (List[I] as TElDropboxInviteeMembershipInfo).InviteeEmail);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "Initials: " + (List[I] as TElDropboxInviteeMembershipInfo).Initials);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserAccountID: " + (List[I] as TElDropboxInviteeMembershipInfo).UserAccountID);
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "UserTeamMemberID: " + (List[I] as TElDropboxInviteeMembershipInfo).UserTeamMemberID);
							}
						} while (I++ != i);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFolderMembersContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}
		
		/// <summary>
		/// Fills ObjList with the contents of one folder, paging until the folder is exhausted or
		/// the file limit is reached. In normal mode it can also pull in the matching metadata
		/// folder and merge those entries into the objects.
		/// </summary>
		protected internal override void DSList(object Data, TElDataStorageObjectList ObjList)
		{
			TElDropboxDataStorage _ = this;
			// The operation is started before parameters are read, so the bad-parameter and
			// listing errors below happen inside the dsoList bracket.
			_.DSStartOperation(TSBDataStorageOperation.dsoList);
			int Limit, I;
			string Pth;
			string MdPath;
			bool MediaInfo, DelInfo, MembersInfo, Recur;
			
			if (Data is TElDropboxListParams)
			{
				Limit = (Data as TElDropboxListParams).FileLimit;
				Pth = (Data as TElDropboxListParams).Identifier;
				// The root is sent as an empty path rather than "/", so "/" and an empty
				// identifier list the same folder.
				if (Pth == "/")
					Pth = SBStrUtils.__Global.EmptyString;
				MediaInfo = (Data as TElDropboxListParams).IncludeMediaInfo;
				DelInfo = (Data as TElDropboxListParams).IncludeDeleted;
				MembersInfo = (Data as TElDropboxListParams).IncludeHasExplicitSharedMembers;
				Recur = (Data as TElDropboxListParams).Recursive;
			}
			else
			{
				// Without list parameters, the root is listed non-recursively with no extras. A
				// limit of -1 means no limit in the paging loop below.
				Limit = -1;
				Pth = SBStrUtils.__Global.EmptyString;
				MediaInfo = false;
				DelInfo = false;
				MembersInfo = false;
				Recur = false;
			}
			SBDumper.TElDumper __ = SBDumper.__Global.Dumper;
			if (__ != null && __.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "FileLimit: " + SBStrUtils.__Global.IntToStr(Limit));
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Path: " + Pth);
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "IncludeMediaInfo: " + SBUtils.__Global.SBBoolToStr(MediaInfo));
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(DelInfo));
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "IncludeHasExplicitSharedMembers: " + SBUtils.__Global.SBBoolToStr(MembersInfo));
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Recursive: " + SBUtils.__Global.SBBoolToStr(Recur));
			}
			string Cursor = SBStrUtils.__Global.EmptyString;
			bool HasMore = false;
			// ObjList is emptied first, so the Limit comparison counts only objects from this
			// listing.
			ObjList.Clear();
			TElDataStorageObjectList MdList = new TElDataStorageObjectList();
			
			try
			{
				_.FilesListFolder(Pth, Recur, MediaInfo, DelInfo, MembersInfo, ObjList, ref Cursor, ref HasMore);
				// The limit is checked only between pages, so ObjList can end up larger than
				// Limit. For example, with Limit 100 and pages of 80, the first page gives 80 <
				// 100, so another page is fetched and the list holds 160 before the loop stops.
				while (HasMore && (Limit == -1 || Limit > ObjList.Count))
					_.FilesListFolderContinue(Cursor, ObjList, ref Cursor, ref HasMore);
				// Metadata files are listed only in normal mode (neither passthrough nor
				// embedded), when they are stored in a metadata subdirectory or directory, and
				// when picking them up on list is enabled.
				if (!PassthroughMode && !FEmbeddedMetadataMode && (FMetadataLocation == TSBDropboxMetadataLocation.dmlMetadataSubdir || FMetadataLocation == TSBDropboxMetadataLocation.dmlMetadataDir) && FPickMetadataOnList)
				{
					MdPath = _.ConstructMetadataFolder(Pth);
					// Cursor and HasMore are reset so that paging state left from the object
					// listing does not leak into the metadata listing.
					HasMore = false;
					Cursor = "";
					// The metadata folder is always read non-recursively and in full, with no
					// Limit. Only the include-deleted flag is carried over from the object
					// listing.
					_.FilesListFolder(MdPath, false, false, DelInfo, false, MdList, ref Cursor, ref HasMore);
					while (HasMore)
						_.FilesListFolderContinue(Cursor, MdList, ref Cursor, ref HasMore);
				}
				// The merge runs even when the metadata branch was skipped, in which case MdList
				// is empty.
				_.CombineObjectsWithMetadata(ObjList, MdList);
			}
			finally
			{
				// MdList is owned only by this method and is freed whether the listing succeeded
				// or threw. ObjList belongs to the caller.
				object Tmp = MdList;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
			// This finish call is reached only when nothing above threw.
			_.DSFinishOperation(TSBDataStorageOperation.dsoList);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && ObjList != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "ObjList:");
				int i = ObjList.Count - 1;
				I = 0;
				if (I <= i)
					do
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Name: " + ObjList[I].Name);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "Secured: " + SBUtils.__Global.SBBoolToStr(ObjList[I].Secured));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSList", "RawSize: " + SBStrUtils.__Global.IntToStr(ObjList[I].RawSize));
					} while (I++ != i);
			}
		}
		
		/// <summary>
		/// Downloads a file, or a byte range of it, into Stream. The source path comes from read
		/// parameters or from the file object. When progress is reported, the bytes flow through a
		/// proxy stream that raises progress callbacks.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElDropboxDataStorage _ = this;
			string Pth = null;
			bool ReportProgress;
			TElDropboxObjectReadParams ReadParams;
			Stream Dummy;
			TElDropboxDataStorageFileSystemObject FileObj;
			TSBDropboxDataStorageIdentifierType PthPrefKind = default(TSBDropboxDataStorageIdentifierType);
			object Tmp;
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", Stream);
				}
			}
			byte[] FileHash = SBUtils.__Global.EmptyArray();
			ReadParams = Data as TElDropboxObjectReadParams;
			// Read parameters take precedence over Obj. An object path is used only when Data
			// carries no read parameters.
			if (ReadParams != null)
			{
				Pth = ReadParams.Identifier;
				ReportProgress = ReadParams.ReportOperationProgress;
			}
			else if (Obj is TElDropboxDataStorageFile)
			{
				// The object's best available path is chosen, and that path's kind is stored in
				// PthPrefKind but not used afterwards. A file with no usable path is rejected as
				// bad parameters.
				if (!(Obj as TElDropboxDataStorageFile).GetMostAppropriatePath(true, true, true, ref Pth, ref PthPrefKind))
					throw new EElDropboxDataStorageError(129030, "Bad parameters");
				// Reads identified by object always report progress. Reads identified by
				// parameters report progress only when their flag asks for it.
				ReportProgress = true;
			}
			else
				throw new EElDropboxDataStorageError(129030, "Bad parameters");
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", "Path: " + Pth);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", "ReportProgress: " + SBUtils.__Global.SBBoolToStr(ReportProgress));
			}
			// DSStartOperation and DSFinishOperation are called only when progress is reported, so
			// the two calls stay paired on the success path.
			if (ReportProgress)
			{
				_.DSStartOperation(TSBDataStorageOperation.dsoRead);
				// The proxy wraps the caller's Stream with the requested Size and forwards
				// progress to ProgressFunc.
				Dummy = _.CreateProxyStream(Stream, Size, false, ProgressFunc);
			}
			else
				Dummy = Stream;
			try
			{
				// FilesDownload returns a storage object describing the downloaded file.
				FileObj = _.FilesDownload(Pth, Offset, Size, Dummy, Obj as TElDropboxDataStorageFileSystemObject);
				// When no Obj was supplied, the returned object has no other owner and is freed
				// here. When Obj was supplied, it is passed in, and the result is not freed.
				if (Obj == null)
				{
					Tmp = FileObj;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
			finally
			{
				// Only the proxy is freed. The caller's Stream is left open because the caller
				// owns it.
				if (Dummy != Stream)
				{
					Tmp = Dummy;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
			// An empty download (ContentLength 0) may pass no data through the proxy, so a single
			// 0-of-0 progress report is sent to give the caller at least one callback.
			if (FHttpClient.ContentLength == 0 && ReportProgress)
				_.ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoRead, 0, 0);
			// Read is the size of the whole target stream, not the number of bytes added by this
			// call. The two match only when Stream started empty.
			Read = SBStreams.__Global.StreamSize(Stream);
			if (ReportProgress)
				_.DSFinishOperation(TSBDataStorageOperation.dsoRead);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
		}
		
		/// <summary>
		/// Reads the whole object by forwarding -1 for both offset and size to DSRawReadBlock. The
		/// Read count it returns is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			long Dummy = 0;
			
			DSRawReadBlock(-1, -1, Stream, ref Dummy, Obj, Data, ProgressFunc);
		}
		
		/// <summary>
		/// Copies a file or folder on the server, either from a path or from a copy reference. In
		/// normal mode it then copies the source's metadata file or writes SecMetadata to the copy.
		/// Returns the new object produced by the copy call.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSRawCopyObject(TElCustomDataStorageObject Obj, object Data, byte[] SecMetadata, bool PreserveMetadata, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElDropboxDataStorage _ = this;
			SBDumper.TElDumper __ = SBDumper.__Global.Dumper;
			if (__ != null && __.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "SecMetadata:");
				__.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", SecMetadata, 0, (SecMetadata ?? new byte[] {}).Length);
				__.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "PreserveMetadata: " + SBUtils.__Global.SBBoolToStr(PreserveMetadata));
			}
			// In embedded mode, supplying metadata is an error. This check runs before the
			// operation starts, so no dsoCopy bracket is opened for it.
			if (FEmbeddedMetadataMode && (SecMetadata ?? new byte[] {}).Length > 0)
				throw new EElDropboxDataStorageError(129027, "Attempt to access metadata files in embedded metadata mode");
			_.DSStartOperation(TSBDataStorageOperation.dsoCopy);
			TElCustomDataStorageObject Result;
			TElDropboxDataStorageFileSystemObject MdObj;
			TElDropboxObjectCopyParams Params;
			string SrcPath, DstPath, CopyRef;
			string MdPath, MdDestPath;
			bool AllowSharedFolder, AutoRename, Exists;
			int I;
			
			// Copy parameters give the source, destination, copy reference and flags directly.
			// Otherwise the source comes from the object and a free destination name is searched
			// for.
			if (Data is TElDropboxObjectCopyParams)
			{
				Params = Data as TElDropboxObjectCopyParams;
				SrcPath = Params.Identifier;
				DstPath = Params.DestPath;
				CopyRef = Params.CopyRef;
				AllowSharedFolder = Params.AllowSharedFolder;
				AutoRename = Params.AutoRename;
			}
			else if (Obj is TElDropboxDataStorageFileSystemObject)
			{
				if (Obj is TElDropboxDataStorageFile)
					SrcPath = (Obj as TElDropboxDataStorageFile).PathLower;
				else if (Obj is TElDropboxDataStorageFolder)
					SrcPath = (Obj as TElDropboxDataStorageFolder).PathLower;
				else
					throw new EElDropboxDataStorageError(129067, "Invalid object kind");
				CopyRef = "";
				Exists = false;
				I = 0;
				// Probes candidate names GetCopyName(SrcPath, 0), (SrcPath, 1) and so on, one
				// ObjectExists call each, until one does not exist. Here Exists is set once a free
				// name is found. For example, if index 0 is taken and index 1 is free, the loop
				// ends with I = 1 and that name as DstPath.
				do
				{
					DstPath = GetCopyName(SrcPath, I);
					if (!_.ObjectExists(DstPath))
						Exists = true;
					else
						I++;
				} while (!Exists);
				// Copies made from an object alone never allow shared folders or automatic
				// renaming.
				AllowSharedFolder = false;
				AutoRename = false;
			}
			else
				throw new EElDropboxDataStorageError(129030, "Bad parameters");
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "SourcePath: " + SrcPath);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "DestPath: " + DstPath);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "CopyRef: " + CopyRef);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "AllowSharedFolder: " + SBUtils.__Global.SBBoolToStr(AllowSharedFolder));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "AutoRename: " + SBUtils.__Global.SBBoolToStr(AutoRename));
			}
			// An empty source path means the copy is identified only by reference. In normal mode
			// no source metadata path can be built, so a request to preserve metadata is refused.
			if ((SrcPath ?? "").Length == 0 && !PassthroughMode && !FEmbeddedMetadataMode && PreserveMetadata)
				throw new EElDropboxDataStorageError(129059, "Cannot preserve metadata on copy by reference");
			// A non-empty CopyRef takes priority: the source path is ignored and the reference is
			// saved at DstPath.
			if ((CopyRef ?? "").Length == 0)
				Result = _.FilesCopy(SrcPath, DstPath, AllowSharedFolder, AutoRename);
			else
				Result = _.FilesCopyReferenceSave(CopyRef, DstPath);
			// Passthrough and embedded modes keep no separate metadata files, so nothing more is
			// needed for them.
			if (!PassthroughMode && !FEmbeddedMetadataMode)
			{
				MdDestPath = _.ConstructMetadataPath(DstPath);
				if (PreserveMetadata)
				{
					MdPath = _.ConstructMetadataPath(SrcPath);
					// With PreserveMetadata, the source's metadata file is copied to the
					// destination's metadata path. The object returned for that copy is not needed
					// and is freed at once.
					MdObj = _.FilesCopy(MdPath, MdDestPath, false, false);
					object Tmp = MdObj;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
				else
					_.DSSetSecMetadata(SecMetadata, Result, null);
			}
			_.DSFinishOperation(TSBDataStorageOperation.dsoCopy);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "Result Name: " + Result.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "Result Secured: " + SBUtils.__Global.SBBoolToStr(Result.Secured));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "DSRawCopyObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(Result.RawSize));
			}
			return Result;
		}
		
		/// <summary>
		/// Returns the secure metadata for a file object or a path identifier. Object metadata is
		/// loaded lazily and cached on the file object.
		/// </summary>
		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj, object Data, ref byte[] SecMetadata)
		{
			TElDropboxDataStorage _ = this;
			if (FEmbeddedMetadataMode)
				throw new EElDropboxDataStorageError(129027, "Attempt to access metadata files in embedded metadata mode");
			// A null Obj is allowed and falls through to Data. A non-null Obj must be a file,
			// because folders carry no secure metadata here.
			if (Obj != null && !(Obj is TElDropboxDataStorageFile))
				throw new EElDropboxDataStorageError(129067, "Invalid object kind");
			TElDropboxDataStorageFile FileObj;
			bool Result;
			
			if (Obj != null)
			{
				FileObj = Obj as TElDropboxDataStorageFile;
				// Metadata is fetched only for secured files whose cache is empty, and the result
				// is stored in the object's own field. Later calls then reuse the cached value.
				if (FileObj.FSecured && ((FileObj.FSecMetadata ?? new byte[] {}).Length == 0))
					_.GetObjectMetadata(FileObj.PathLower, ref FileObj.FSecMetadata);
				// A clone is returned so the caller cannot change the cached bytes. For a file
				// that is not secured, this is the cached value, possibly empty, and the result is
				// still true.
				SecMetadata = SBUtils.__Global.CloneArray(FileObj.FSecMetadata);
				Result = true;
			}
			else if (Data is TElDropboxBaseParams)
			{
				// Only path-type identifiers with a non-empty path are looked up on the server.
				// Any other identifier returns true and leaves SecMetadata as the caller passed
				// it.
				if (((Data as TElDropboxBaseParams).IdentifierType == TSBDropboxDataStorageIdentifierType.ditPath) && (((Data as TElDropboxBaseParams).Identifier ?? "").Length > 0))
					Result = _.GetObjectMetadata((Data as TElDropboxBaseParams).Identifier, ref SecMetadata);
				else
					Result = true;
			}
			else
				throw new EElDropboxDataStorageError(129030, "Bad parameters");
			return Result;
		}
	}
}
