/*
 * Shared constants and string converters for the Box data storage code. They include public
 * aliases of the role, status, sync-state, shared-link access and collaboration enums, error texts
 * and format templates, API host, path and URL pieces, JSON member names and wire values, and
 * comma-separated field lists. Each enum has a ToStr converter and a StrTo...Def converter that
 * together map it to its wire string and back. The ToStr side returns null for the Unknown member,
 * and the StrTo...Def side returns the caller's Default for any string it does not match.
 * ParseBoxDateTime turns date text into a DateTime and falls back to an empty or given date. Unit
 * derives from __Global, so every member can be reached through either class name.
 */
using System;
#nullable enable
namespace SBBoxDataStorage
{
	/// <summary>
	/// Every member is const or static, so the class holds no per-instance state and calls into it
	/// never depend on each other's order.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// Public aliases, one const per enum member, so code can write bgrAdmin instead of
		/// TSBBoxGroupRole.bgrAdmin. Each alias holds the enum value itself, so a comparison gives
		/// the same result with either spelling.
		/// </summary>
		public const TSBBoxGroupRole bgrUnknown = TSBBoxGroupRole.bgrUnknown;
		public const TSBBoxGroupRole bgrMember = TSBBoxGroupRole.bgrMember;
		public const TSBBoxGroupRole bgrAdmin = TSBBoxGroupRole.bgrAdmin;
		public const TSBBoxUserRole burUnknown = TSBBoxUserRole.burUnknown;
		public const TSBBoxUserRole burAdmin = TSBBoxUserRole.burAdmin;
		public const TSBBoxUserRole burCoadmin = TSBBoxUserRole.burCoadmin;
		public const TSBBoxUserRole burUser = TSBBoxUserRole.burUser;
		public const TSBBoxUserStatus busUnknown = TSBBoxUserStatus.busUnknown;
		public const TSBBoxUserStatus busActive = TSBBoxUserStatus.busActive;
		public const TSBBoxUserStatus busInactive = TSBBoxUserStatus.busInactive;
		/// <summary>
		/// Each Unknown member below has no wire string: its ToStr converter returns null for it,
		/// and a StrTo...Def converter only returns it when the caller passes it as Default.
		/// </summary>
		public const TSBBoxSyncState bssUnknown = TSBBoxSyncState.bssUnknown;
		public const TSBBoxSyncState bssNotSynced = TSBBoxSyncState.bssNotSynced;
		public const TSBBoxSyncState bssPartiallySynced = TSBBoxSyncState.bssPartiallySynced;
		public const TSBBoxSyncState bssSynced = TSBBoxSyncState.bssSynced;
		public const TSBBoxSharedLinkAccess bslUnknown = TSBBoxSharedLinkAccess.bslUnknown;
		public const TSBBoxSharedLinkAccess bslOpen = TSBBoxSharedLinkAccess.bslOpen;
		public const TSBBoxSharedLinkAccess bslCollaborators = TSBBoxSharedLinkAccess.bslCollaborators;
		public const TSBBoxSharedLinkAccess bslCompany = TSBBoxSharedLinkAccess.bslCompany;
		public const TSBBoxObjectStatus bosUnknown = TSBBoxObjectStatus.bosUnknown;
		public const TSBBoxObjectStatus bosActive = TSBBoxObjectStatus.bosActive;
		public const TSBBoxObjectStatus bosTrashed = TSBBoxObjectStatus.bosTrashed;
		public const TSBBoxCollaborationStatus bcsUnknown = TSBBoxCollaborationStatus.bcsUnknown;
		public const TSBBoxCollaborationStatus bcsPending = TSBBoxCollaborationStatus.bcsPending;
		public const TSBBoxCollaborationStatus bcsRejected = TSBBoxCollaborationStatus.bcsRejected;
		public const TSBBoxCollaborationStatus bcsAccepted = TSBBoxCollaborationStatus.bcsAccepted;
		/// <summary>
		/// There are eight collaboration roles, and the seven other than bcrUnknown each have a
		/// wire string in CollaborationRoleToStr.
		/// </summary>
		public const TSBBoxCollaborationRole bcrUnknown = TSBBoxCollaborationRole.bcrUnknown;
		public const TSBBoxCollaborationRole bcrEditor = TSBBoxCollaborationRole.bcrEditor;
		public const TSBBoxCollaborationRole bcrViewer = TSBBoxCollaborationRole.bcrViewer;
		public const TSBBoxCollaborationRole bcrPreviewer = TSBBoxCollaborationRole.bcrPreviewer;
		public const TSBBoxCollaborationRole bcrUploader = TSBBoxCollaborationRole.bcrUploader;
		public const TSBBoxCollaborationRole bcrPreviewerUploader = TSBBoxCollaborationRole.bcrPreviewerUploader;
		public const TSBBoxCollaborationRole bcrViewerUploader = TSBBoxCollaborationRole.bcrViewerUploader;
		public const TSBBoxCollaborationRole bcrCoOwner = TSBBoxCollaborationRole.bcrCoOwner;
		/// <summary>
		/// Fixed message texts with no placeholders. They are internal, so only code in this
		/// assembly can use them.
		/// </summary>
		internal const String SHttpClientNotFound = "The property TElBoxDataStorage.HTTPClient does not point to a transport component";
		internal const String SAuthorizationNotStarted = "Authorization not started; call StartAuthorization() method first";
		internal const String SEmptyAuthorizationCode = "Authorization code must not be empty";
		internal const String SEmptyRedirectURL = "Redirect URL must not be empty";
		internal const String SAuthorizationFailed = "Authorization failed";
		internal const String SEmptyServerResponse = "Empty server response received";
		internal const String SInvalidServerResponse = "Invalid server response received";
		/// <summary>
		/// Two angle-bracketed texts for a missing error code and a missing error description. They
		/// fit the {0} and {1} slots of SServerErrorTemplate.
		/// </summary>
		internal const String SServerErrorNoCode = "<no code>";
		internal const String SServerErrorNoDesc = "<no description>";
		internal const String SNoDataStorage = "Box data storage not found";
		internal const String SInvalidOperation = "This operation must not be executed";
		internal const String SInvalidOperationParameter = "Invalid operation parameter(s)";
		internal const String SCannotReadFolder = "Cannot read from a folder object";
		internal const String SCannotWriteFolder = "Cannot write to a folder object";
		internal const String SOperationInterruptedByUser = "Operation interrupted by user";
		internal const String SCannotFindOriginalItem = "Cannot find original file or comment";
		/// <summary>
		/// Templates from here down carry String.Format placeholders. Here {0} takes the error code
		/// and {1} the description, and the CR LF pairs make the message three lines long.
		/// </summary>
		internal const String SServerErrorTemplate = "Box server reports the following error.\r\nCode: {0}\r\nDescription: {1}";
		/// <summary>
		/// {0} is the type actually found and {1} the type expected, and each appears inside double
		/// quotes.
		/// </summary>
		internal const String SInvalidObjectType = "Unexpected object type: \"{0}\"; expected: \"{1}\"";
		/// <summary>
		/// In each of these one-slot templates, {0} receives the text that failed to map to an
		/// enum.
		/// </summary>
		internal const String SInvalidUserRole = "Invalid user role: {0}";
		internal const String SInvalidUserStatus = "Invalid user status: {0}";
		internal const String SInvalidGroupRole = "Invalid group member role: {0}";
		internal const String SInvalidSyncState = "Invalid sync state: {0}";
		internal const String SInvalidAccess = "Invalid access: {0}";
		internal const String SInvalidObjectStatus = "Invalid object status: {0}";
		internal const String SInvalidCollaborationStatus = "Invalid collaboration status: {0}";
		internal const String SInvalidCollaborationRole = "Invalid collaboration role: {0}";
		/// <summary>
		/// {0} takes the HTTP status and {1} the message. In SFileContentNotReady, the next
		/// template, {0} is a number of seconds.
		/// </summary>
		internal const String SHttpRequestFailed = "HTTP request to Box server failed. Status: {0}. Message: {1}.";
		internal const String SFileContentNotReady = "File content is not ready yet. Please try again in {0} seconds";
		/// <summary>
		/// Protocol, host and path pieces of the API root. BoxRootUrl spells out their
		/// concatenation as a literal rather than building it, so a change to any piece must be
		/// repeated by hand in every full URL below.
		/// </summary>
		internal const String BoxProtocol = "https://";
		internal const String BoxHost = "api.box.com";
		internal const String BoxPath = "/2.0";
		internal const String BoxRootUrl = "https://api.box.com/2.0";
		/// <summary>
		/// Uploads use a separate host whose path has an extra /api prefix. BoxUploadUrl is
		/// BoxProtocol, this host and this path written out as one literal.
		/// </summary>
		internal const String BoxUploadHost = "upload.box.com";
		internal const String BoxUploadPath = "/api/2.0";
		internal const String BoxUploadUrl = "https://upload.box.com/api/2.0";
		/// <summary>
		/// Where a path constant has a matching Url constant, that Url is BoxRootUrl followed by
		/// the path, written in full. For example, BoxFilesUrl equals BoxRootUrl + BoxFilesPath.
		/// Paths without a Url, such as BoxContentPath or BoxTrashPath, are left for callers to
		/// append.
		/// </summary>
		internal const String BoxCollaborationsPath = "/collaborations";
		internal const String BoxCollaborationsUrl = "https://api.box.com/2.0/collaborations";
		internal const String BoxCommentsPath = "/comments";
		internal const String BoxCommentsUrl = "https://api.box.com/2.0/comments";
		internal const String BoxContentPath = "/content";
		internal const String BoxCopyPath = "/copy";
		internal const String BoxEmailAliasesPath = "/email_aliases";
		internal const String BoxFilesPath = "/files";
		internal const String BoxFilesUrl = "https://api.box.com/2.0/files";
		/// <summary>
		/// This one joins BoxUploadUrl with BoxFilesPath instead of BoxRootUrl, so it must change
		/// along with the upload pieces, not the root ones.
		/// </summary>
		internal const String BoxUploadFilesUrl = "https://upload.box.com/api/2.0/files";
		internal const String BoxFoldersPath = "/folders";
		internal const String BoxFoldersUrl = "https://api.box.com/2.0/folders";
		internal const String BoxGroupMembershipsPath = "/group_memberships";
		internal const String BoxGroupMembershipsUrl = "https://api.box.com/2.0/group_memberships";
		internal const String BoxGroupsPath = "/groups";
		internal const String BoxGroupsUrl = "https://api.box.com/2.0/groups";
		internal const String BoxItemsPath = "/items";
		internal const String BoxMembershipsPath = "/memberships";
		internal const String BoxTrashPath = "/trash";
		internal const String BoxUsersPath = "/users";
		internal const String BoxUsersUrl = "https://api.box.com/2.0/users";
		internal const String BoxVersionsPath = "/versions";
		/// <summary>
		/// This is a char, not a string. Joined to a string with +, it contributes that single
		/// character.
		/// </summary>
		internal const char BoxRootId = '0';
		internal const String BoxCurrentId = "current";
		/// <summary>
		/// MIME type texts, kept separate from the JSON names that follow.
		/// </summary>
		internal const String CApplicationJson = "application/json";
		internal const String CApplicationOctetStream = "application/octet-stream";
		/// <summary>
		/// JSON member names and wire values. Several double as enum strings in the converters
		/// below: CActive serves both user and object status, and CAdmin serves both user and group
		/// roles.
		/// </summary>
		internal const String CAccepted = "accepted";
		internal const String CAccess = "access";
		internal const String CAccessibleBy = "accessible_by";
		internal const String CAcknowledgedAt = "acknowledged_at";
		internal const String CActive = "active";
		internal const String CAddress = "address";
		internal const String CAdmin = "admin";
		internal const String CAvatarUrl = "avatar_url";
		internal const String CCanComment = "can_comment";
		internal const String CCanDelete = "can_delete";
		internal const String CCanDownload = "can_download";
		internal const String CCanInviteCollaborator = "can_invite_collaborator";
		internal const String CCanRename = "can_rename";
		internal const String CCanPreview = "can_preview";
		internal const String CCanSetShareAccess = "can_set_share_access";
		internal const String CCanShare = "can_share";
		internal const String CCanSeeManagedUsers = "can_see_managed_users";
		internal const String CCanUpload = "can_upload";
		internal const String CCoadmin = "coadmin";
		internal const String CCode = "code";
		internal const String CCollaboration = "collaboration";
		internal const String CCollaborators = "collaborators";
		internal const String CComment = "comment";
		internal const String CCommentCount = "comment_count";
		internal const String CCompany = "company";
		internal const String CContentCreatedAt = "content_created_at";
		internal const String CContentModifiedAt = "content_modified_at";
		internal const String CCoOwner = "co-owner";
		internal const String CCreatedAt = "created_at";
		internal const String CCreatedBy = "created_by";
		internal const String CDescription = "description";
		internal const String CDownloadCount = "download_count";
		internal const String CDownloadUrl = "download_url";
		internal const String CEditor = "editor";
		internal const String CEmail = "email";
		internal const String CEmailAlias = "email_alias";
		internal const String CEnterprise = "enterprise";
		internal const String CEntries = "entries";
		internal const String CError = "error";
		internal const String CETag = "etag";
		internal const String CExpiresAt = "expires_at";
		/// <summary>
		/// Lowercase texts of the two JSON boolean literals, as plain strings.
		/// </summary>
		internal const String CFalse = "false";
		internal const String CFields = "fields";
		internal const String CFile = "file";
		internal const String CFileName = "filename";
		internal const String CFileVersion = "file_version";
		internal const String CFolder = "folder";
		internal const String CFolderUploadEmail = "folder_upload_email";
		internal const String CGroup = "group";
		internal const String CGroupMembership = "group_membership";
		internal const String CHasCollaborations = "has_collaborations";
		internal const String CHelpUrl = "help_url";
		internal const String CId = "id";
		internal const String CInactive = "inactive";
		internal const String CIsConfirmed = "is_confirmed";
		internal const String CIsExemptFromDeviceLimits = "is_exempt_from_device_limits";
		internal const String CIsExemptFromLoginVerification = "is_exempt_from_login_verification";
		internal const String CIsPasswordEnabled = "is_password_enabled";
		internal const String CIsPasswordResetRequried = "is_password_reset_required";
		internal const String CIsReplyComment = "is_reply_comment";
		internal const String CIsSyncEnabled = "is_sync_enabled";
		internal const String CItem = "item";
		internal const String CItemCollection = "item_collection";
		internal const String CItemStatus = "item_status";
		internal const String CJobTitle = "job_title";
		internal const String CLanguage = "language";
		internal const String CLimit = "limit";
		internal const String CLogin = "login";
		internal const String CMaxUploadSize = "max_upload_size";
		internal const String CMember = "member";
		internal const String CMessage = "message";
		internal const String CModifiedAt = "modified_at";
		internal const String CModifiedBy = "modified_by";
		internal const String CName = "name";
		internal const String CNotify = "notify";
		internal const String CNotSynced = "not_synced";
		internal const String COffset = "offset";
		internal const String COpen = "open";
		internal const String COwnedBy = "owned_by";
		internal const String CParent = "parent";
		internal const String CParentId = "parent_id";
		internal const String CPartiallySynced = "partially_synced";
		internal const String CPathCollection = "path_collection";
		internal const String CPending = "pending";
		internal const String CPermissions = "permissions";
		internal const String CPhone = "phone";
		internal const String CPreviewCount = "preview_count";
		internal const String CPreviewer = "previewer";
		/// <summary>
		/// These two role strings contain a space, and CCoOwner uses a hyphen.
		/// StrToCollaborationRoleDef matches only these exact forms.
		/// </summary>
		internal const String CPreviewerUploader = "previewer uploader";
		internal const String CPurgedAt = "purged_at";
		internal const String CRecursive = "recursive";
		internal const String CRejected = "rejected";
		internal const String CRequestId = "request_id";
		internal const String CRole = "role";
		internal const String CSequenceId = "sequence_id";
		internal const String CSha1 = "sha1";
		internal const String CSharedLink = "shared_link";
		internal const String CSize = "size";
		internal const String CSpaceAmount = "space_amount";
		internal const String CSpaceUsed = "space_used";
		internal const String CStatus = "status";
		internal const String CSynced = "synced";
		internal const String CSyncState = "sync_state";
		internal const String CTaggedMessage = "tagged_message";
		internal const String CTotalCount = "total_count";
		internal const String CTrackingCodes = "tracking_codes";
		internal const String CTrash = "trash";
		internal const String CTrashed = "trashed";
		internal const String CTrashedAt = "trashed_at";
		internal const String CTrue = "true";
		internal const String CType = "type";
		internal const String CUnsharedAt = "unshared_at";
		internal const String CUploader = "uploader";
		internal const String CUrl = "url";
		internal const String CUser = "user";
		internal const String CVanityUrl = "vanity_url";
		internal const String CVersionNumber = "version_number";
		internal const String CViewer = "viewer";
		internal const String CViewerUploader = "viewer uploader";
		/// <summary>
		/// Field lists are comma-separated with no spaces. Each *All list is its *Standard list, a
		/// comma and its *Special or *Specials list, written out as one literal. A name added to
		/// either part therefore has to be added to the *All string as well.
		/// </summary>
		internal const String CCommentFieldsStandard = "type,id,is_reply_comment,message,created_by,created_at,modified_at";
		internal const String CCommentFieldsSpecial = "tagged_message";
		internal const String CCommentFieldsAll = "type,id,is_reply_comment,message,created_by,created_at,modified_at,tagged_message";
		internal const String CFileFieldsStandard = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status";
		internal const String CFileFieldsSpecials = "version_number,comment_count";
		internal const String CFileFieldsAll = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count";
		internal const String CFolderFieldsStandard = "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status";
		internal const String CFolderFieldsSpecials = "sync_state,has_collaborations";
		internal const String CFolderFieldsAll = "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations";
		/// <summary>
		/// Holds exactly the names of CFileFieldsAll followed by the two names of
		/// CFolderFieldsSpecials, and no others.
		/// </summary>
		internal const String CObjectFieldsAll = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count,sync_state,has_collaborations";
		/// <summary>
		/// Holds the same names as CObjectFieldsAll, except that path_collection is left out and
		/// folder_upload_email is inserted after item_status.
		/// </summary>
		internal const String CListFields = "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,item_status,folder_upload_email,version_number,comment_count,sync_state,has_collaborations";
		/// <summary>
		/// The user lists follow the same Standard, Specials and All rule as the lists above.
		/// </summary>
		internal const String CUserFieldsStandard = "name,login,created_at,modified_at,language,space_amount,space_used,max_upload_size,status,job_title,phone,address,avatar_url";
		internal const String CUserFieldsSpecials = "role,tracking_codes,can_see_managed_users,is_sync_enabled,is_exempt_from_device_limits,is_exempt_from_login_verification,enterprise";
		internal const String CUserFieldsAll = "name,login,created_at,modified_at,language,space_amount,space_used,max_upload_size,status,job_title,phone,address,avatar_url,role,tracking_codes,can_see_managed_users,is_sync_enabled,is_exempt_from_device_limits,is_exempt_from_login_verification,enterprise";

		/// <summary>
		/// Returns SBUtils' empty date when StringIsEmpty holds for S, and otherwise the result of
		/// ISO8601TimeToDateTime. A malformed string can end either as an exception or as the empty
		/// date, depending on the handler below.
		/// </summary>
		internal static DateTime ParseBoxDateTime(String S)
		{
			DateTime result;
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				result = SBUtils.__Global.EmptyDateTime();
			}
			else
			{
				try
				{
					result =  SBUtils.__Global.ISO8601TimeToDateTime(S);
				}
				catch (Exception E)
				{
					// DefaultExceptionHandler decides the outcome of a parse failure. If it
					// returns true, the exception propagates. If it returns false, the error is
					// dropped and the empty date is returned.
					if ( SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						// A bare throw rethrows the caught exception with its original stack
						// trace, which throw E would reset.
						throw;
					}
					result = SBUtils.__Global.EmptyDateTime();
				}
			}
			return result;
		}

		/// <summary>
		/// Same steps as the one-argument overload, but the caller's Default replaces the empty
		/// date both for empty input and for a dropped parse error. For example,
		/// ParseBoxDateTime("", d) returns d unchanged without calling the parser.
		/// </summary>
		internal static DateTime ParseBoxDateTime(String S, DateTime Default)
		{
			DateTime result;
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				result = Default;
			}
			else
			{
				try
				{
					result = SBUtils.__Global.ISO8601TimeToDateTime(S);
				}
				catch (Exception E)
				{
					if ( SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					result = Default;
				}
			}
			return result;
		}

		/// <summary>
		/// Compares S through StringEquals with CActive, then CInactive. Any other text yields
		/// Default, not busUnknown, unless the caller passes busUnknown as Default.
		/// </summary>
		internal static TSBBoxUserStatus StrToUserStatusDef(String S, TSBBoxUserStatus Default)
		{
			TSBBoxUserStatus result;
			if (SBStrUtils.__Global.StringEquals(S, CActive))
			{
				result = TSBBoxUserStatus.busActive;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CInactive))
			{
				result = TSBBoxUserStatus.busInactive;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Inverse of StrToUserStatusDef for the two known states. For busUnknown or any value
		/// outside the enum, result keeps its default of null, so callers get null rather than an
		/// empty string.
		/// </summary>
		internal static String UserStatusToStr(TSBBoxUserStatus Status)
		{
			String result = default(String);
			TSBBoxUserStatus _E0 = Status;
			if (_E0 == TSBBoxUserStatus.busActive)
			{
				result = CActive;
			}
			else if (_E0 == TSBBoxUserStatus.busInactive)
			{
				result = CInactive;
			}
			return result;
		}

		/// <summary>
		/// Tests admin, then coadmin, then user, and the first match wins. The user text is CUser,
		/// the same constant that serves as a JSON member name.
		/// </summary>
		internal static TSBBoxUserRole StrToUserRoleDef(String S, TSBBoxUserRole Default)
		{
			TSBBoxUserRole result;
			if (SBStrUtils.__Global.StringEquals(S, CAdmin))
			{
				result = TSBBoxUserRole.burAdmin;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CCoadmin))
			{
				result = TSBBoxUserRole.burCoadmin;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CUser))
			{
				result = TSBBoxUserRole.burUser;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// The switch has no default branch, so burUnknown and any value outside the enum return
		/// null.
		/// </summary>
		internal static String UserRoleToStr(TSBBoxUserRole Role)
		{
			String result = default(String);
			TSBBoxUserRole _E1 = Role;
			switch(_E1)
			{
				case TSBBoxUserRole.burAdmin:
					result = CAdmin;
					break;
				case TSBBoxUserRole.burCoadmin:
					result = CCoadmin;
					break;
				case TSBBoxUserRole.burUser:
					result = CUser;
					break;
			}
			return result;
		}

		/// <summary>
		/// Shares the admin text with StrToUserRoleDef, so the same wire value gives bgrAdmin here
		/// and burAdmin there. Which enum results depends only on which converter is called.
		/// </summary>
		internal static TSBBoxGroupRole StrToGroupRoleDef(String S, TSBBoxGroupRole Default)
		{
			TSBBoxGroupRole result;
			if (SBStrUtils.__Global.StringEquals(S, CAdmin))
			{
				result = TSBBoxGroupRole.bgrAdmin;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CMember))
			{
				result = TSBBoxGroupRole.bgrMember;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Returns member or admin for the two known group roles, and null for bgrUnknown.
		/// </summary>
		internal static String GroupRoleToStr(TSBBoxGroupRole Role)
		{
			String result = default(String);
			TSBBoxGroupRole _E2 = Role;
			if (_E2 == TSBBoxGroupRole.bgrMember)
			{
				result = CMember;
			}
			else if (_E2 == TSBBoxGroupRole.bgrAdmin)
			{
				result = CAdmin;
			}
			return result;
		}

		/// <summary>
		/// Maps the three known states to not_synced, partially_synced and synced. bssUnknown falls
		/// through the switch and returns null.
		/// </summary>
		internal static String SyncStateToStr(TSBBoxSyncState State)
		{
			String result = default(String);
			TSBBoxSyncState _E3 = State;
			switch(_E3)
			{
				case TSBBoxSyncState.bssNotSynced:
					result = CNotSynced;
					break;
				case TSBBoxSyncState.bssPartiallySynced:
					result = CPartiallySynced;
					break;
				case TSBBoxSyncState.bssSynced:
					result = CSynced;
					break;
			}
			return result;
		}

		/// <summary>
		/// For example, not_synced gives bssNotSynced, while unmatched text gives whatever Default
		/// the caller passed.
		/// </summary>
		internal static TSBBoxSyncState StrToSyncStateDef(String S, TSBBoxSyncState Default)
		{
			TSBBoxSyncState result;
			if (SBStrUtils.__Global.StringEquals(S, CNotSynced))
			{
				result = TSBBoxSyncState.bssNotSynced;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CPartiallySynced))
			{
				result = TSBBoxSyncState.bssPartiallySynced;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CSynced))
			{
				result = TSBBoxSyncState.bssSynced;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Maps open, collaborators and company. bslUnknown leaves the result null.
		/// </summary>
		internal static String AccessToStr(TSBBoxSharedLinkAccess Access)
		{
			String result = default(String);
			TSBBoxSharedLinkAccess _E4 = Access;
			switch(_E4)
			{
				case TSBBoxSharedLinkAccess.bslOpen:
					result = COpen;
					break;
				case TSBBoxSharedLinkAccess.bslCollaborators:
					result = CCollaborators;
					break;
				case TSBBoxSharedLinkAccess.bslCompany:
					result = CCompany;
					break;
			}
			return result;
		}

		/// <summary>
		/// The three texts are distinct, so the order of the tests does not affect the result.
		/// Unmatched text returns Default.
		/// </summary>
		internal static TSBBoxSharedLinkAccess StrToAccessDef(String S, TSBBoxSharedLinkAccess Default)
		{
			TSBBoxSharedLinkAccess result;
			if (SBStrUtils.__Global.StringEquals(S, COpen))
			{
				result = TSBBoxSharedLinkAccess.bslOpen;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CCollaborators))
			{
				result = TSBBoxSharedLinkAccess.bslCollaborators;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CCompany))
			{
				result = TSBBoxSharedLinkAccess.bslCompany;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Uses active, the same wire value as user status, and trashed. bosUnknown returns null.
		/// </summary>
		internal static String ObjectStatusToStr(TSBBoxObjectStatus Status)
		{
			String result = default(String);
			TSBBoxObjectStatus _E5 = Status;
			if (_E5 == TSBBoxObjectStatus.bosActive)
			{
				result = CActive;
			}
			else if (_E5 == TSBBoxObjectStatus.bosTrashed)
			{
				result = CTrashed;
			}
			return result;
		}

		/// <summary>
		/// Because active is shared, the same text parses here to bosActive and in
		/// StrToUserStatusDef to busActive.
		/// </summary>
		internal static TSBBoxObjectStatus StrToObjectStatusDef(String S, TSBBoxObjectStatus Default)
		{
			TSBBoxObjectStatus result;
			if (SBStrUtils.__Global.StringEquals(S, CActive))
			{
				result = TSBBoxObjectStatus.bosActive;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CTrashed))
			{
				result = TSBBoxObjectStatus.bosTrashed;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Seven cases with wire strings; bcrUnknown and out-of-range values return null. Two of
		/// the results contain a space and one a hyphen.
		/// </summary>
		internal static String CollaborationRoleToStr(TSBBoxCollaborationRole Role)
		{
			String result = default(String);
			TSBBoxCollaborationRole _E6 = Role;
			switch(_E6)
			{
				case TSBBoxCollaborationRole.bcrEditor:
					result = CEditor;
					break;
				case TSBBoxCollaborationRole.bcrViewer:
					result = CViewer;
					break;
				case TSBBoxCollaborationRole.bcrPreviewer:
					result = CPreviewer;
					break;
				case TSBBoxCollaborationRole.bcrUploader:
					result = CUploader;
					break;
				case TSBBoxCollaborationRole.bcrPreviewerUploader:
					result = CPreviewerUploader;
					break;
				case TSBBoxCollaborationRole.bcrViewerUploader:
					result = CViewerUploader;
					break;
				case TSBBoxCollaborationRole.bcrCoOwner:
					result = CCoOwner;
					break;
			}
			return result;
		}

		/// <summary>
		/// Tests the seven role strings one by one and returns at the first match. For each of
		/// those seven texts s, CollaborationRoleToStr(StrToCollaborationRoleDef(s, d)) returns s
		/// again.
		/// </summary>
		internal static TSBBoxCollaborationRole StrToCollaborationRoleDef(String S, TSBBoxCollaborationRole Default)
		{
			TSBBoxCollaborationRole result;
			if (SBStrUtils.__Global.StringEquals(S, CEditor))
			{
				result = TSBBoxCollaborationRole.bcrEditor;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CViewer))
			{
				result = TSBBoxCollaborationRole.bcrViewer;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CPreviewer))
			{
				result = TSBBoxCollaborationRole.bcrPreviewer;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CUploader))
			{
				result = TSBBoxCollaborationRole.bcrUploader;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CPreviewerUploader))
			{
				result = TSBBoxCollaborationRole.bcrPreviewerUploader;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CViewerUploader))
			{
				result = TSBBoxCollaborationRole.bcrViewerUploader;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CCoOwner))
			{
				result = TSBBoxCollaborationRole.bcrCoOwner;
			}
			else
			{
				result = Default;
			}
			return result;
		}

		/// <summary>
		/// Maps pending, rejected and accepted. bcsUnknown returns null.
		/// </summary>
		internal static String CollaborationStatusToStr(TSBBoxCollaborationStatus Status)
		{
			String result = default(String);
			TSBBoxCollaborationStatus _E7 = Status;
			switch(_E7)
			{
				case TSBBoxCollaborationStatus.bcsPending:
					result = CPending;
					break;
				case TSBBoxCollaborationStatus.bcsRejected:
					result = CRejected;
					break;
				case TSBBoxCollaborationStatus.bcsAccepted:
					result = CAccepted;
					break;
			}
			return result;
		}

		/// <summary>
		/// Tests accepted before pending and rejected, which is a different order from
		/// CollaborationStatusToStr. The three texts are distinct, so the order does not change the
		/// result.
		/// </summary>
		internal static TSBBoxCollaborationStatus StrToCollaborationStatusDef(String S, TSBBoxCollaborationStatus Default)
		{
			TSBBoxCollaborationStatus result;
			if (SBStrUtils.__Global.StringEquals(S, CAccepted))
			{
				result = TSBBoxCollaborationStatus.bcsAccepted;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CPending))
			{
				result = TSBBoxCollaborationStatus.bcsPending;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CRejected))
			{
				result = TSBBoxCollaborationStatus.bcsRejected;
			}
			else
			{
				result = Default;
			}
			return result;
		}
	}
	/// <summary>
	/// Adds nothing to __Global, so every const and static helper above can also be reached as
	/// Unit.Name.
	/// </summary>
	public class Unit : __Global
	{
	}

}
