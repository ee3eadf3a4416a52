/*
 * Builds JSON requests for the Dropbox sharing endpoints and posts them through PerformPost, with
 * one method per endpoint. Each method follows the same path. It logs its inputs through the
 * global Dumper when logging is on, fills a TElJsonObject, posts it to a fixed
 * api.dropboxapi.com/2/sharing URL, reads the reply's ".tag" where the endpoint reports a result,
 * and frees the response and then the request in nested finally blocks. Share, unshare and member
 * removal can finish at once or hand back an async job ID. A job ID from SharingShareFolder is
 * polled with SharingCheckShareJobStatus, and one from SharingRemoveFolderMember with
 * SharingCheckRemoveMemberJobStatus, until the check returns true.
 */
using SBDataStorage;

using SBJSON;

using SBDumper;

using SBStringList;

using SBStrUtils;

using SBUtils;

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Adds every entry of Users to the shared folder in one request, all with the same
		/// AccessLevel. The body is {"shared_folder_id", "members": [{"member",
		/// "access_level"}...], optional "custom_message", "quiet"}. The reply is freed unread, so
		/// success means only that PerformPost did not throw. Users must not be null: the logging
		/// block tests for null, but the request loop reads Users.Count directly.
		/// </summary>
		protected internal void SharingAddFolderMember(string SharedFolderID, SBStringList.TElStringList Users, TSBDropboxObjectAccessLevel AccessLevel, string InvitationMessage, bool Quiet)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonObject jsonUser;
			SBJSON.TElJsonObject jsonAccessLevel;
			SBJSON.TElJsonArray jsonUsers;
			SBJSON.TElJsonEntity jsonResponse;
			object freed;
			int i;
			int stop;
			
			#region Log Input Parameters
			
			// Logging runs only when a global Dumper exists and its Level is nonzero. Every value
			// is written at ddlDebug under the same category, unit, class and method strings, so
			// the entries can be filtered per call.
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "SharedFolderID: " + SharedFolderID);

				if (Users != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "Users:");
			
					// stop is Count - 1 because the Pascal-style loop bound is inclusive. For
					// three users, i runs 0, 1, 2; for an empty list stop is -1 and nothing is
					// logged after the "Users:" header.
					stop = Users.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", Users[i]);
					}
				}
				
				// AccessLevel is logged as its integer enum value, not as the API string that
				// ObjectAccessLevelToStr produces for the request.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "AccessLevel: " + SBStrUtils.__Global.IntToStr((int) AccessLevel));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "InvitationMessage: " + InvitationMessage);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingAddFolderMember", "Quiet: " + SBUtils.__Global.SBBoolToStr(Quiet));

			}
			#endregion
			

			// The outer try/finally owns jsonMessage, so it is freed even when building the
			// members array or the post throws.
			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);
				
				jsonUsers = new SBJSON.TElJsonArray();
				try
				{
					// Builds one member entry per user, in list order. For two users the array
					// gets two objects whose "access_level" entries are identical, because
					// AccessLevel applies to everyone in the call.
					stop = Users.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						jsonUser = new SBJSON.TElJsonObject();
						
						jsonAccessLevel = new SBJSON.TElJsonObject();
						try
						{
							// Chooses how the user is identified. A value starting with "dbid:" is
							// always sent as a Dropbox ID, even if it also contains '@', because
							// that test comes first in the ||. A value with no '@' at all,
							// including an empty string, is also sent as a Dropbox ID. Only a
							// value that has an '@' and lacks the prefix is sent as an email.
							if (SBStrUtils.__Global.StringStartsWith(Users[i], "dbid:") || SBStrUtils.__Global.StringIndexOf(Users[i], '@') < 0)
							{
								jsonAccessLevel.SetStringValue(".tag", "dropbox_id");
								jsonAccessLevel.SetStringValue("dropbox_id", Users[i]);
							}
							else
							{
								jsonAccessLevel.SetStringValue(".tag", "email");
								jsonAccessLevel.SetStringValue("email", Users[i]);
							}
							
							// The tagged identifier object becomes the "member" field of this
							// user's entry. The finally below then frees jsonAccessLevel so the
							// variable can be reused for the access-level object.
							jsonUser.SetObject("member", jsonAccessLevel);
						}
						finally
						{
							// FreeAndNil takes its argument as an object by ref, so the typed
							// variable is routed through freed and cast back. That leaves
							// jsonAccessLevel null, and the same three-line pattern is used for
							// every free in this file.
							freed = jsonAccessLevel;
							SBUtils.__Global.FreeAndNil(ref freed);
							jsonAccessLevel = (SBJSON.TElJsonObject) freed;
						}

						// Here the access level is nested as {".tag": level}.
						// SharingUpdateFolderMember instead sends it as a plain string value.
						jsonAccessLevel = new SBJSON.TElJsonObject();
						try
						{
							jsonAccessLevel.SetStringValue(".tag", __Global.ObjectAccessLevelToStr(AccessLevel));
							jsonUser.SetObject("access_level", jsonAccessLevel);
						}
						finally
						{
							freed = jsonAccessLevel;
							SBUtils.__Global.FreeAndNil(ref freed);
							jsonAccessLevel = (SBJSON.TElJsonObject) freed;
						}
						
						jsonUsers.Append(jsonUser);
					}
					
					// The array is attached after the loop. An empty Users list still produces
					// "members": [] rather than omitting the key.
					jsonMessage.SetArray("members", jsonUsers);
				}
				finally
				{
					freed = jsonUsers;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonUsers = (SBJSON.TElJsonArray) freed;
				}

				// custom_message is left out when InvitationMessage is null or empty, while
				// "quiet" is always sent with its given value.
				if (InvitationMessage != null && InvitationMessage.Length > 0)
				{
					jsonMessage.SetStringValue("custom_message", InvitationMessage);
				}
				
				jsonMessage.SetBooleanValue("quiet", Quiet);
				
				// The empty try exists only so that the finally frees whatever PerformPost
				// returned. Nothing in the reply is checked here.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/add_folder_member", jsonMessage, "application/json", 200, true);
				try
				{
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
		}


		/// <summary>
		/// Removes one member from a shared folder. It reports through AsyncJobID: an empty string
		/// if the server finished at once, or a job ID to pass to
		/// SharingCheckRemoveMemberJobStatus. Any other reply shape throws
		/// EElDropboxDataStorageError, and AsyncJobID keeps its incoming value.
		/// </summary>
		protected internal void SharingRemoveFolderMember(string SharedFolderID, string User, bool LeaveACopy, ref string AsyncJobID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonObject jsonUser;
			SBJSON.TElJsonEntity jsonResponse;
			string responseTag;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "User: " + User);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "LeaveACopy: " + SBUtils.__Global.SBBoolToStr(LeaveACopy));
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);

				jsonUser = new SBJSON.TElJsonObject();
				try
				{
					// Same identifier rule as in SharingAddFolderMember: a "dbid:" prefix or no
					// '@' means Dropbox ID, otherwise email. Here the tagged object is the
					// request's top-level "member".
					if (SBStrUtils.__Global.StringStartsWith(User, "dbid:") || SBStrUtils.__Global.StringIndexOf(User, '@') < 0)
					{
						jsonUser.SetStringValue(".tag", "dropbox_id");
						jsonUser.SetStringValue("dropbox_id", User);
					}
					else
					{
						jsonUser.SetStringValue(".tag", "email");
						jsonUser.SetStringValue("email", User);
					}
					
					jsonMessage.SetObject("member", jsonUser);
				}
				finally
				{
					freed = jsonUser;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonUser = (SBJSON.TElJsonObject) freed;
				}
				
				// leave_a_copy is always sent, true or false, as given by the caller.
				jsonMessage.SetBooleanValue("leave_a_copy", LeaveACopy);
				
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/remove_folder_member", jsonMessage, "application/json", 200, false);
				try
				{
					// A reply that parses to anything other than a JSON object, such as an array
					// or a scalar, is rejected before any field is read.
					if (!(jsonResponse is SBJSON.TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					
					// A missing ".tag" yields the default "". That matches neither branch and ends
					// in the "Unexpected message" error.
					responseTag = (jsonResponse as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(responseTag, "complete"))
					{
						AsyncJobID = "";
					}
					else if (SBStrUtils.__Global.StringEquals(responseTag, "async_job_id"))
					{
						// If the "async_job_id" field is absent, AsyncJobID becomes "", which
						// reads the same as the "complete" case.
						AsyncJobID = (jsonResponse as SBJSON.TElJsonObject).GetStringValue("async_job_id", "");
					}
					else
					{
						// This throw happens inside the try, so the finally blocks still free the
						// response and the request. The output logging after them is skipped
						// because the exception propagates.
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
					}
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
			#region Log Output Parameters
			
			// Runs only on normal return, so a logged AsyncJobID is always one that was set from a
			// recognised reply.
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRemoveFolderMember", "AsyncJobID: " + AsyncJobID);
			}
			#endregion
		}


		/// <summary>
		/// Changes one existing member's access level in a shared folder. The member is identified
		/// with the same "dbid:"/'@' rule as in the other member calls. The reply is freed unread.
		/// </summary>
		protected internal void SharingUpdateFolderMember(string SharedFolderID, string User, TSBDropboxObjectAccessLevel AccessLevel)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonObject jsonUser;
			SBJSON.TElJsonEntity jsonResponse;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderMember", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderMember", "User: " + User);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderMember", "AccessLevel: " + SBStrUtils.__Global.IntToStr((int) AccessLevel));
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);

				jsonUser = new SBJSON.TElJsonObject();
				try
				{
					// Example: "dbid:" followed by an ID goes out as {".tag": "dropbox_id",
					// "dropbox_id": ...}. A value holding an '@' without that prefix goes out as
					// {".tag": "email", "email": ...}.
					if (SBStrUtils.__Global.StringStartsWith(User, "dbid:") || SBStrUtils.__Global.StringIndexOf(User, '@') < 0)
					{
						jsonUser.SetStringValue(".tag", "dropbox_id");
						jsonUser.SetStringValue("dropbox_id", User);
					}
					else
					{
						jsonUser.SetStringValue(".tag", "email");
						jsonUser.SetStringValue("email", User);
					}
					
					jsonMessage.SetObject("member", jsonUser);
				}
				finally
				{
					freed = jsonUser;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonUser = (SBJSON.TElJsonObject) freed;
				}

				// Unlike SharingAddFolderMember, access_level is a flat string field here, not a
				// {".tag": ...} object.
				jsonMessage.SetStringValue("access_level", __Global.ObjectAccessLevelToStr(AccessLevel));
				
				// Success is signalled only by PerformPost returning; the response body is freed
				// without being read.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/update_folder_member", jsonMessage, "application/json", 200, true);
				try
				{
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
		}


		/// <summary>
		/// Polls a member-removal job started by SharingRemoveFolderMember. It returns true when
		/// the reply tag is "complete" and false when it is "in_progress". Any other tag, including
		/// a failure report, throws EElDropboxDataStorageError, so callers looping on false also
		/// need to catch that error.
		/// </summary>
		protected internal bool SharingCheckRemoveMemberJobStatus(string AsyncJobID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			string responseTag;
			object freed;
			// Starts false so that the value is defined on every path. Every path that reaches the
			// return sets it explicitly.
			bool result = false;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckRemoveMemberJobStatus", "AsyncJobID: " + AsyncJobID);
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("async_job_id", AsyncJobID);
				
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/check_remove_member_job_status", jsonMessage, "application/json", 200, false);
				try
				{
					// Same shape check as the other status-reading calls: only a JSON object is
					// accepted.
					if (!(jsonResponse is SBJSON.TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					
					responseTag = (jsonResponse as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(responseTag, "complete"))
					{
						result = true;
					}
					else if (SBStrUtils.__Global.StringEquals(responseTag, "in_progress"))
					{
						result = false;
					}
					else
					{
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
					}
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
			#region Log Output Parameters
			
			// The result is logged as a boolean string after both JSON objects have been freed.
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckRemoveMemberJobStatus", "Result: " + SBUtils.__Global.SBBoolToStr(result));
			}
			#endregion
			

			return result;
		}


		/// <summary>
		/// Shares the folder at Path using the three policy enums converted to API strings. On a
		/// "complete" reply it fills SharedFolderID and clears AsyncJobID. On an "async_job_id"
		/// reply it does the reverse, and that ID is then polled with SharingCheckShareJobStatus.
		/// At most one of the two outputs is non-empty after a normal return.
		/// </summary>
		protected internal void SharingShareFolder(string Path, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy, bool ForceAsync, ref string AsyncJobID, ref string SharedFolderID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			string responseTag;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "Path: " + Path);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "UserPolicy: " + SBStrUtils.__Global.IntToStr((int) UserPolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "AclUpdatePolicy: " + SBStrUtils.__Global.IntToStr((int) AclUpdatePolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "SharedLinkPolicy: " + SBStrUtils.__Global.IntToStr((int) SharedLinkPolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "ForceAsync: " + SBUtils.__Global.SBBoolToStr(ForceAsync));
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("path", Path);
				// Each policy enum goes through its own converter from __Global. The converters
				// are the same ones SharingUpdateFolderPolicy uses, so both calls send matching
				// strings for a given enum value.
				jsonMessage.SetStringValue("member_policy", __Global.ObjectUserPolicyToStr(UserPolicy));
				jsonMessage.SetStringValue("acl_update_policy", __Global.ACLUpdatePolicyToStr(AclUpdatePolicy));
				jsonMessage.SetStringValue("shared_link_policy", __Global.SharedLinkPolicyToStr(SharedLinkPolicy));
				// ForceAsync is passed on as given. The reply handling below accepts either reply
				// form whatever this flag was.
				jsonMessage.SetBooleanValue("force_async", ForceAsync);
				
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/share_folder", jsonMessage, "application/json", 200, false);
				try
				{
					if (!(jsonResponse is SBJSON.TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					
					responseTag = (jsonResponse as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					// Both outputs are assigned in each branch, so neither keeps a value the
					// caller passed in. On an exception, both are left untouched.
					if (SBStrUtils.__Global.StringEquals(responseTag, "complete"))
					{
						AsyncJobID = "";
						// If "shared_folder_id" is missing from a complete reply, both outputs end
						// up empty.
						SharedFolderID = (jsonResponse as SBJSON.TElJsonObject).GetStringValue("shared_folder_id", "");
					}
					else if (SBStrUtils.__Global.StringEquals(responseTag, "async_job_id"))
					{
						SharedFolderID = "";
						AsyncJobID = (jsonResponse as SBJSON.TElJsonObject).GetStringValue("async_job_id", "");
					}
					else
					{
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
					}
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
			#region Log Output Parameters
			
			// Both outputs are logged, one of which is normally empty, showing which reply form
			// the server chose.
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "AsyncJobID: " + AsyncJobID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingShareFolder", "SharedFolderID: " + SharedFolderID);
			}
			#endregion
		}


		/// <summary>
		/// Unshares a folder by its ID, and leave_a_copy is always sent. AsyncJobID comes back
		/// empty on a "complete" reply or holds the job ID on an "async_job_id" reply. Other tags,
		/// or a non-object reply, throw.
		/// </summary>
		protected internal void SharingUnshareFolder(string SharedFolderID, bool LeaveACopy, ref string AsyncJobID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			string responseTag;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFolder", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFolder", "LeaveACopy: " + SBUtils.__Global.SBBoolToStr(LeaveACopy));
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);
				jsonMessage.SetBooleanValue("leave_a_copy", LeaveACopy);
				
				// Posted with the same arguments as the share and remove calls. The reply is then
				// read for its tag rather than freed unread.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/unshare_folder", jsonMessage, "application/json", 200, false);
				try
				{
					if (!(jsonResponse is SBJSON.TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					
					responseTag = (jsonResponse as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(responseTag, "complete"))
					{
						AsyncJobID = "";
					}
					else if (SBStrUtils.__Global.StringEquals(responseTag, "async_job_id"))
					{
						// Absent "async_job_id" gives "", indistinguishable from the complete case
						// for the caller.
						AsyncJobID = (jsonResponse as SBJSON.TElJsonObject).GetStringValue("async_job_id", "");
					}
					else
					{
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
					}
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
			#region Log Output Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnshareFolder", "AsyncJobID: " + AsyncJobID);
			}
			#endregion
		}


		/// <summary>
		/// Polls a share job started by SharingShareFolder. It returns true and sets SharedFolderID
		/// from the reply when the tag is "complete", and returns false with SharedFolderID set to
		/// "" when it is "in_progress". Any other tag throws.
		/// </summary>
		protected internal bool SharingCheckShareJobStatus(string AsyncJobID, ref string SharedFolderID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			string responseTag;
			object freed;
			bool result = false;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckShareJobStatus", "AsyncJobID: " + AsyncJobID);
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("async_job_id", AsyncJobID);
				
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/check_share_job_status", jsonMessage, "application/json", 200, false);
				try
				{
					if (!(jsonResponse is SBJSON.TElJsonObject))
					{
						throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
					}
					
					responseTag = (jsonResponse as SBJSON.TElJsonObject).GetStringValue(".tag", "");
					if (SBStrUtils.__Global.StringEquals(responseTag, "complete"))
					{
						result = true;
						
						// This read uses the one-argument GetStringValue, unlike the other field
						// reads here, which pass "" as a default.
						SharedFolderID = (jsonResponse as SBJSON.TElJsonObject).GetStringValue("shared_folder_id");
					}
					else if (SBStrUtils.__Global.StringEquals(responseTag, "in_progress"))
					{
						result = false;
						
						// Clearing the ID on each in-progress poll means the caller never holds a
						// folder ID before the job has completed.
						SharedFolderID = "";
					}
					else
					{
						throw new EElDropboxDataStorageError(129035, "Unexpected message");
					}
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
			#region Log Output Parameters
			
			// Only SharedFolderID is logged, not the boolean result; an empty value here matches
			// the in-progress case.
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingCheckShareJobStatus", "SharedFolderID: " + SharedFolderID);
			}
			#endregion


			return result;
		}


		/// <summary>
		/// Replaces the member, ACL-update and shared-link policies of an existing shared folder in
		/// one request. It uses the same enum-to-string converters as SharingShareFolder. Success
		/// is only that PerformPost returned, because the reply is freed unread.
		/// </summary>
		protected internal void SharingUpdateFolderPolicy(string SharedFolderID, TSBDropboxObjectUserPolicy UserPolicy, TSBDropboxACLUpdatePolicy AclUpdatePolicy, TSBDropboxSharedLinkPolicy SharedLinkPolicy)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "SharedFolderID: " + SharedFolderID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "UserPolicy: " + SBStrUtils.__Global.IntToStr((int) UserPolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "AclUpdatePolicy: " + SBStrUtils.__Global.IntToStr((int) AclUpdatePolicy));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUpdateFolderPolicy", "SharedLinkPolicy: " + SBStrUtils.__Global.IntToStr((int) SharedLinkPolicy));
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);
				jsonMessage.SetStringValue("member_policy", __Global.ObjectUserPolicyToStr(UserPolicy));
				jsonMessage.SetStringValue("acl_update_policy", __Global.ACLUpdatePolicyToStr(AclUpdatePolicy));
				jsonMessage.SetStringValue("shared_link_policy", __Global.SharedLinkPolicyToStr(SharedLinkPolicy));
				
				// Posted with the same trailing arguments as the reply-reading calls, but nothing
				// in the reply is examined afterwards.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/update_folder_policy", jsonMessage, "application/json", 200, false);
				try
				{
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
		}


		/// <summary>
		/// Mounts a shared folder given only its ID. The request body has the single field
		/// "shared_folder_id", and the reply is freed without being read.
		/// </summary>
		protected internal void SharingMountFolder(string SharedFolderID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingMountFolder", "SharedFolderID: " + SharedFolderID);
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);
				
				// Any failure surfaces only as an exception from PerformPost; the try block itself
				// has no checks.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/mount_folder", jsonMessage, "application/json", 200, false);
				try
				{
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
		}


		/// <summary>
		/// Unmounts a shared folder by ID, mirroring SharingMountFolder. The request body is the
		/// same single field; only the endpoint URL and the last PerformPost argument differ.
		/// </summary>
		protected internal void SharingUnmountFolder(string SharedFolderID)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingUnmountFolder", "SharedFolderID: " + SharedFolderID);
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("shared_folder_id", SharedFolderID);
				
				// The reply is freed unread, so a caller learns of failure only through an
				// exception.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/unmount_folder", jsonMessage, "application/json", 200, true);
				try
				{
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
		}


		/// <summary>
		/// Gives up the caller's membership of a shared file. Identifier is sent unchanged as the
		/// "file" field, with no "dbid:"/'@' classification as in the member calls. The reply is
		/// freed unread.
		/// </summary>
		protected internal void SharingRelinquishFileMembership(string Identifier)
		{
			TElDropboxDataStorage self = this;
			SBJSON.TElJsonObject jsonMessage;
			SBJSON.TElJsonEntity jsonResponse;
			object freed;
			#region Log Input Parameters
			
			if (SBDumper.__Global.Dumper != null && (int) SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "SharingRelinquishFileMembership", "Identifier: " + Identifier);
			}
			#endregion


			jsonMessage = new SBJSON.TElJsonObject();
			try
			{
				jsonMessage.SetStringValue("file", Identifier);
				
				// As in the other calls, request and response are each freed in their own finally,
				// response first, so neither leaks when PerformPost or a later step throws.
				jsonResponse = self.PerformPost("https://api.dropboxapi.com/2/sharing/relinquish_file_membership", jsonMessage, "application/json", 200, true);
				try
				{
				}
				finally
				{
					freed = jsonResponse;
					SBUtils.__Global.FreeAndNil(ref freed);
					jsonResponse = (SBJSON.TElJsonEntity) freed;
				}
			}
			finally
			{
				freed = jsonMessage;
				SBUtils.__Global.FreeAndNil(ref freed);
				jsonMessage = (SBJSON.TElJsonObject) freed;
			}
		}
	}
}
