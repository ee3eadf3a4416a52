/*
 * Wraps Dropbox sharing calls for the storage class. Each method builds a JSON request object,
 * posts it through PerformPost, checks that the reply is a JSON object, turns the reply's entries
 * into item objects appended to the caller's list, and returns a paging cursor and a HasMore flag.
 * The request and the response are freed in nested finally blocks. Received files are listed in
 * two steps: the first call sends a limit and optional actions, and later calls pass the cursor
 * back until HasMore is false. Both received-file methods refresh the id map through
 * SharingUpdateIdMap once they succeed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using SBArrayUtils;
using SBUtils;
using SBConstants;
using SBHTTPConnection;
using SBHTTPSConnection;
using SBHTTPConnectionClient;
using SBHTTPTypes;
using SBSSLCommon;
using SBWinCertStorage;
using SBCustomCertStorage;
using SBSSLTypes;
using SBJSON;
using SBDataStorage;
using SBDataStorageTypes;
using SBDataStorageFileStream;
using SBDataStorageStreamTable;
using SBDataStorageMemoryStream;
using SBDataStorageEncStreamTable;
using SBRandom;
using SBStrUtils;
using SBJOSEAsn1;
using SBJOSE;
using SBPEM;
using SBLog;
using SBDumper;
using SBBaseClasses;
using SBLists;
using SBCustomDataStorage;
using SBDropboxCommon;
using SBBaseFileStorage;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBHMAC;
using SBEncoding;
using SBHTTPConstants;
using SBPatterns;
using SBSharing;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage
	{
		/// <summary>
		/// Lists the first page of files shared with the account. Each parsed entry becomes a
		/// TElDropboxDataStorageSharedFile appended to List via AddToList. Cursor and HasMore are
		/// written only after every entry has been processed, so if anything throws they keep the
		/// values the caller passed in.
		/// </summary>
		protected internal void SharingListReceivedFiles(TElSet Actions, int Limit, TElDataStorageObjectList List, ref String Cursor, ref bool HasMore)
		{
			// Debug output is produced only when a dumper exists and its level is nonzero; every
			// logging block in these methods uses this same guard.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}
			
			// The request belongs to this method and is freed in the outer finally. If PerformPost
			// throws, the inner finally is never entered and only the request is freed.
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Response = null;
			
			try
			{
				// Limit is sent as given; there is no range check here, so zero or a negative
				// value reaches the server unchanged.
				Request.SetIntegerValue("limit", Limit);
				
				if (Actions != new object [] {})
				{
					// When this branch runs, the actions set is converted with
					// SharedFileActionsToJsonArray and attached under "actions".
					TElJsonArray JSonActions = __Global.SharedFileActionsToJsonArray(Actions);
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "Actions: " + JSonActions.Write());
					}
					// The local array is freed in finally even if SetArray throws, so it does not
					// outlive this block.
					try
					{
						Request.SetArray("actions", JSonActions);
					}
					finally
					{
						object Obj = JSonActions;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				
	
				// The request is posted with 200 as the expected status. The last argument is
				// false here and in the other listing calls, but true in the transfer call.
				Response = PerformPost("https://api.dropboxapi.com/2/sharing/list_received_files", Request, "application/json", 200, false);
				try
				{
					// Non-object top-level JSON is rejected before any field is read, so the
					// as-casts below never produce null.
					if (!(Response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									
					// A missing "entries" array adds nothing to the list, but the cursor is still
					// processed. A missing "cursor" defaults to an empty string.
					TElJsonArray JsonEntries = (Response as TElJsonObject).GetArrayIfExists("entries");
					String JsonCursor = (Response as TElJsonObject).GetStringValue("cursor", "");
					
					if (JsonEntries != null)
					{
						for (int i = 0; i < JsonEntries.Length; i++)
						{
							// Elements that are not JSON objects are skipped silently, whatever
							// LiberalMode is.
							if (JsonEntries[i] is TElJsonObject)
							{
								// The item is constructed with this storage instance, unlike the
								// membership items built later.
								TElDropboxDataStorageSharedFile Item = new TElDropboxDataStorageSharedFile(this);
								try
								{
									Item.LoadFromJSON(JsonEntries[i] as TElJsonObject);
									Item.AddToList(List);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
											"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", E);
									}
									
									object Obj = Item;
									SBUtils.__Global.FreeAndNil(ref Obj);
									
									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}
					
					// HasMore is derived only from the cursor length. For example, a cursor "abc"
					// has length 3 > 0, so HasMore is true; an absent cursor becomes "", so
					// HasMore is false.
					Cursor = JsonCursor;
					HasMore = (Cursor != null ? Cursor.Length : 0) > 0;
				}
				finally
				{
					// The response is freed whether parsing succeeded or threw.
					object Obj = Response;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
				
			// This runs only after both JSON objects are freed, and only if nothing above threw,
			// so the id map is refreshed from the list as it now stands.
			SharingUpdateIdMap();
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				// The dump walks the whole List from index 0, so items from earlier pages or
				// supplied by the caller are printed too. Each item is read as a
				// TElDropboxDataStorageSharedFile.
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
						"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "List:");
					for (int i = 0; i < List.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "ID: " + (List[i] as TElDropboxDataStorageSharedFile).ID);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "ParentSharedFolderID: " + (List[i] as TElDropboxDataStorageSharedFile).ParentSharedFolderID);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "PathDisplay: " + (List[i] as TElDropboxDataStorageSharedFile).PathDisplay);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "PreviewURL: " + (List[i] as TElDropboxDataStorageSharedFile).PreviewURL);
					}
				}
					
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFiles", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Fetches the next page of received files from a cursor returned by an earlier call, with
		/// the same entry parsing and LiberalMode rule. The new cursor goes into NewCursor and the
		/// Cursor parameter is left untouched, so the caller loops by passing NewCursor back in
		/// while HasMore is true.
		/// </summary>
		protected internal void SharingListReceivedFilesContinue(String Cursor, TElDataStorageObjectList List, ref String NewCursor, ref bool HasMore)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "Cursor: " + Cursor);
			}
			
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Response = null;
			
			try
			{
				// Only the cursor is sent; limit and actions were fixed by the first call. The
				// cursor is not checked for null or empty here.
				Request.SetStringValue("cursor", Cursor);
	
				Response = PerformPost("https://api.dropboxapi.com/2/sharing/list_received_files/continue", Request, "application/json", 200, false);
				try
				{
					if (!(Response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									
					TElJsonArray JsonEntries = (Response as TElJsonObject).GetArrayIfExists("entries");
					String JsonCursor = (Response as TElJsonObject).GetStringValue("cursor", "");
					
					if (JsonEntries != null)
					{
						for (int i = 0; i < JsonEntries.Length; i++)
						{
							if (JsonEntries[i] is TElJsonObject)
							{
								TElDropboxDataStorageSharedFile Item = new TElDropboxDataStorageSharedFile(this);
								try
								{
									Item.LoadFromJSON(JsonEntries[i] as TElJsonObject);
									Item.AddToList(List);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
											"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", E);
									}
									
									object Obj = Item;
									SBUtils.__Global.FreeAndNil(ref Obj);
									
									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}
					
					// The same rule applies as for the first page: a reply without a cursor yields
					// NewCursor "" and HasMore false, which ends the caller's loop.
					NewCursor = JsonCursor;
					HasMore = (NewCursor != null ? NewCursor.Length : 0) > 0;
				}
				finally
				{
					object Obj = Response;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
				
			// The id map is refreshed after every continuation page, so ids from each page are
			// mapped as soon as it arrives.
			SharingUpdateIdMap();
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
						"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "List:");
					for (int i = 0; i < List.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "ID: " + (List[i] as TElDropboxDataStorageSharedFile).ID);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "ParentSharedFolderID: " + (List[i] as TElDropboxDataStorageSharedFile).ParentSharedFolderID);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "PathDisplay: " + (List[i] as TElDropboxDataStorageSharedFile).PathDisplay);
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "PreviewURL: " + (List[i] as TElDropboxDataStorageSharedFile).PreviewURL);
					}
				}
					
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "NewCursor: " + NewCursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListReceivedFilesContinue", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}

		/// <summary>
		/// Transfers a shared folder to another Dropbox user identified by DropboxUserID. Only the
		/// success of the post matters; the reply body is never inspected.
		/// </summary>
		protected internal void SharingTransferFolder(String SharedFolderID, String DropboxUserID)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingTransferFolder", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingTransferFolder", "DropboxUserID: " + DropboxUserID);
			}
			
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Response = null;
			
			try
			{
				Request.SetStringValue("shared_folder_id", SharedFolderID);
				Request.SetStringValue("to_dropbox_id", DropboxUserID);
	
				// The empty try block keeps the same ownership pattern as the other methods, so
				// the response is still freed after a successful post.
				Response = PerformPost("https://api.dropboxapi.com/2/sharing/transfer_folder", Request, "application/json", 200, true);
				try
				{
				}
				finally
				{
					object Obj = Response;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>
		/// Lists who can access one file: users, groups and invitees, all collected into a single
		/// mixed List. Unlike the received-file methods, it does not call SharingUpdateIdMap.
		/// </summary>
		protected internal void SharingListFileMembers(String Identifier, TElSet Actions, bool IncludeInherited, int Limit, SBLists.ArrayList List, 
			ref String Cursor, ref bool HasMore)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Identifier: " + Identifier);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "IncludeInherited: " + SBUtils.__Global.SBBoolToStr(IncludeInherited));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Limit: " + SBStrUtils.__Global.IntToStr(Limit));
			}
			
			TElJsonObject Request = new TElJsonObject();
			TElJsonEntity Response = null;
			
			try
			{
				// Identifier is sent as the "file" value exactly as given.
				Request.SetStringValue("file", Identifier);
				
				if (Actions != new object [] {})
				{
					// Actions here are converted with UserActionsToJsonArray, not the shared-file
					// conversion used by SharingListReceivedFiles.
					TElJsonArray JSonActions = __Global.UserActionsToJsonArray(Actions);
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
							"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Actions: " + JSonActions.Write());
					}
					try
					{
						Request.SetArray("actions", JSonActions);
					}
					finally
					{
						object Obj = JSonActions;
						SBUtils.__Global.FreeAndNil(ref Obj);
					}
				}
				
				// include_inherited and limit are always sent, after the optional actions.
				Request.SetBooleanValue("include_inherited", IncludeInherited);
				Request.SetIntegerValue("limit", Limit);
	
				Response = PerformPost("https://api.dropboxapi.com/2/sharing/list_file_members", Request, "application/json", 200, false);
				try
				{
					if (!(Response is TElJsonObject))
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
									
					// The three arrays are parsed in a fixed order. For example, 2 users, 1 group
					// and 1 invitee land at list positions 0–1, 2 and 3 after any existing items.
					// Each missing array is simply skipped.
					TElJsonArray JsonUsers = (Response as TElJsonObject).GetArrayIfExists("users");
					if (JsonUsers != null)
					{
						for (int i = 0; i < JsonUsers.Length; i++)
						{
							if (JsonUsers[i] is TElJsonObject)
							{
								// Membership items are created without a storage reference and
								// appended with List.Add.
								TElDropboxUserMembershipInfo Item = new TElDropboxUserMembershipInfo();
								try
								{
									Item.LoadFromJSON(JsonUsers[i] as TElJsonObject);
									List.Add(Item);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
											"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", E);
									}
									
									object Obj = Item;
									SBUtils.__Global.FreeAndNil(ref Obj);
									
									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					// Groups are parsed only after every user, with the same skip and LiberalMode
					// handling.
					TElJsonArray JsonGroups = (Response as TElJsonObject).GetArrayIfExists("groups");
					if (JsonGroups != null)
					{
						for (int i = 0; i < JsonGroups.Length; i++)
						{
							if (JsonGroups[i] is TElJsonObject)
							{
								TElDropboxGroupMembershipInfo Item = new TElDropboxGroupMembershipInfo();
								try
								{
									Item.LoadFromJSON(JsonGroups[i] as TElJsonObject);
									List.Add(Item);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
											"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", E);
									}
									
									object Obj = Item;
									SBUtils.__Global.FreeAndNil(ref Obj);
									
									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}

					// Invitees come last and follow the same handling.
					TElJsonArray JsonInvitees = (Response as TElJsonObject).GetArrayIfExists("invitees");
					if (JsonInvitees != null)
					{
						for (int i = 0; i < JsonInvitees.Length; i++)
						{
							if (JsonInvitees[i] is TElJsonObject)
							{
								TElDropboxInviteeMembershipInfo Item = new TElDropboxInviteeMembershipInfo();
								try
								{
									Item.LoadFromJSON(JsonInvitees[i] as TElJsonObject);
									List.Add(Item);
								}
								catch (Exception E)
								{
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
									{
										SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
											"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", E);
									}
									
									object Obj = Item;
									SBUtils.__Global.FreeAndNil(ref Obj);
									
									if (!LiberalMode)
										throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
								}
							}
						}
					}
					
					// The cursor is read only after all three arrays are processed, so a failure
					// in any of them leaves Cursor and HasMore as the caller passed them.
					String JsonCursor = (Response as TElJsonObject).GetStringValue("cursor", "");
					
					Cursor = JsonCursor;
					// The same rule applies: a nonempty cursor means more members remain, and an
					// absent cursor gives "" and false.
					HasMore = (Cursor != null ? Cursor.Length : 0) > 0;
				}
				finally
				{
					object Obj = Response;
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			finally
			{
				object Obj = Request;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				if (List != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
						"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "List:");
					for (int i = 0; i < List.Count; i++)
					{
						// Each list element is identified by its type. An element matching none of
						// the three membership types produces no output.
						if (List[i] as TSBDisposableBase is TElDropboxUserMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "UserAccountID: " + (List[i] as TElDropboxUserMembershipInfo).UserAccountID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "UserTeamMemberID: " + (List[i] as TElDropboxUserMembershipInfo).UserTeamMemberID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Initials: " + (List[i] as TElDropboxUserMembershipInfo).Initials);
						}
						
						if (List[i] as TSBDisposableBase is TElDropboxGroupMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "GroupName: " + (List[i] as TElDropboxGroupMembershipInfo).GroupName);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "GroupID: " + (List[i] as TElDropboxGroupMembershipInfo).GroupID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Initials: " + (List[i] as TElDropboxGroupMembershipInfo).Initials);
						}
						
						if (List[i] as TSBDisposableBase is TElDropboxInviteeMembershipInfo)
						{
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "InviteeEmail: " + (List[i] as TElDropboxInviteeMembershipInfo).InviteeEmail);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Initials: " + (List[i] as TElDropboxInviteeMembershipInfo).Initials);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "UserAccountID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserAccountID);
							SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
								"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "UserTeamMemberID: " + (List[i] as TElDropboxInviteeMembershipInfo).UserTeamMemberID);
						}
					}
				}
					
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "Cursor: " + Cursor);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", 
					"SBDropboxDataStorage", "TElDropboxDataStorage", "SharingListFileMembers", "HasMore: " + SBUtils.__Global.SBBoolToStr(HasMore));
			}
		}
	}
}
