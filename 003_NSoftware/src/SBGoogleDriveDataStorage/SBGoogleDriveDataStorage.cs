/*
 * Gathers the Google Drive storage layer's shared constants and small conversion helpers in one
 * class. It re-exports enum members under short names and holds error texts, some with {0}/{1}
 * format placeholders. It also holds REST hosts, paths and full URLs, JSON field and parameter
 * names, and partial-response field selectors. The helpers turn server strings into enum values
 * with a default supplied by the caller, turn enum values back into the same strings, parse
 * timestamps, and copy between string arrays and JSON arrays. Unit derives from this class, so
 * every member is reachable under either name.
 */
using System;
using SBGoogleDriveFile;
using SBBaseFile;
using SBMIMEFile;
using SBFileDataStorageUtils;
using SBHTTPSClient;
using SBXMLCore;
using SBJSON;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBWebUtils;
using SBHTTP;
using SBBaseClasses;
using SBRandom;
using SBDataStorageUtils;
using SBFileDataStorage;
using SBHTTPClient;

namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// Has no instance state, because every member is a constant or static, so callers reach
	/// members through this class name or through Unit.
	/// </summary>
	public class __Global
	{
		/// <summary>
		/// These are aliases of enum members, so code can write gdrDrive instead of
		/// TSBGoogleDriveRoot.gdrDrive. A new enum member needs a matching line here before it can
		/// be used by a short name.
		/// </summary>
		public const TSBGoogleDriveRoot gdrDrive = TSBGoogleDriveRoot.gdrDrive;
		public const TSBGoogleDriveRoot gdrAppFolder = TSBGoogleDriveRoot.gdrAppFolder;
		public const TSBGoogleDriveMetadataLocation gdmlColocatedObjects = TSBGoogleDriveMetadataLocation.gdmlColocatedObjects;
		public const TSBGoogleDriveMetadataLocation gdmlMetadataSubdir = TSBGoogleDriveMetadataLocation.gdmlMetadataSubdir;
		public const TSBGoogleDriveMetadataLocation gdmlMetadataDir = TSBGoogleDriveMetadataLocation.gdmlMetadataDir;
		public const TSBGoogleDrivePropertyVisibility gdpvPrivate = TSBGoogleDrivePropertyVisibility.gdpvPrivate;
		public const TSBGoogleDrivePropertyVisibility gdpvPublic = TSBGoogleDrivePropertyVisibility.gdpvPublic;
		public const TSBGoogleDriveUserRole gdurReader = TSBGoogleDriveUserRole.gdurReader;
		public const TSBGoogleDriveUserRole gdurWriter = TSBGoogleDriveUserRole.gdurWriter;
		public const TSBGoogleDriveUserRole gdurOwner = TSBGoogleDriveUserRole.gdurOwner;
		public const TSBGoogleDriveUserRole gdurOrganizer = TSBGoogleDriveUserRole.gdurOrganizer;
		public const TSBGoogleDriveUserRole gdurCommenter = TSBGoogleDriveUserRole.gdurCommenter;
		public const TSBGoogleDrivePermissionScope gdpsUser = TSBGoogleDrivePermissionScope.gdpsUser;
		public const TSBGoogleDrivePermissionScope gdpsGroup = TSBGoogleDrivePermissionScope.gdpsGroup;
		public const TSBGoogleDrivePermissionScope gdpsDomain = TSBGoogleDrivePermissionScope.gdpsDomain;
		public const TSBGoogleDrivePermissionScope gdpsAnyone = TSBGoogleDrivePermissionScope.gdpsAnyone;
		public const TSBGoogleDriveCommentStatus gdcsOpen = TSBGoogleDriveCommentStatus.gdcsOpen;
		public const TSBGoogleDriveCommentStatus gdcsResolved = TSBGoogleDriveCommentStatus.gdcsResolved;
		public const TSBGoogleDriveReplyAction gdraNoAction = TSBGoogleDriveReplyAction.gdraNoAction;
		public const TSBGoogleDriveReplyAction gdraResolve = TSBGoogleDriveReplyAction.gdraResolve;
		public const TSBGoogleDriveReplyAction gdraReopen = TSBGoogleDriveReplyAction.gdraReopen;

		/// <summary>
		/// These are error texts, marked by the S prefix, while the C prefix further down marks
		/// protocol strings. SAuthorizationNotStarted states a required order: StartAuthorization()
		/// must be called first.
		/// </summary>
		internal const string SHttpClientNotFound = "The property TElGoogleDriveDataStorage.HTTPClient does not point to a transport component";
		internal const string SAuthorizationNotStarted = "Authorization not started; call StartAuthorization() method first";
		internal const string SEmptyAuthorizationCode = "Authorization code could not be empty";
		internal const string SAuthorizationFailed = "Authorization failed";
		internal const string SEmptyServerResponse = "Empty server response received";
		internal const string SInvalidServerResponse = "Invalid server response received";
		internal const string SServerErrorNoCode = "<no code>";
		internal const string SServerErrorNoDesc = "<no description>";
		internal const string SNoDataStorage = "Google Drive data storage not found";
		internal const string SInvalidOperationParameter = "Invalid operation parameter(s)";
		internal const string SInvalidOperation = "This operation must not be executed";
		internal const string SNotSecurableObject = "Cannot secure folder and documents";
		internal const string SCannotReadFolder = "Cannot read from a folder object";
		internal const string SCannotWriteFolder = "Cannot write to a folder object";
		internal const string SCannotReadDocument = "Cannot read from a Google document object; use export instead";
		internal const string SOperationInterruptedByUser = "Operation interrupted by user";
		internal const string SResumeUploadNoRangeField = "no Range header field in server response";
		internal const string SUploadNotStarted = "Failed to start a resumable upload session: no session id returned";
		/// <summary>
		/// 262144 is 256 × 1024. By this text a chunk size of 524288, which is two units, is
		/// accepted and 300000 is not. The threshold on the next line must be at least 262144 and
		/// no smaller than the chunk size.
		/// </summary>
		internal const string SInvalidChunkSize = "Upload chunk size must be at least and a multiple of 262144 bytes (256KB)";
		internal const string SInvalidChunkedThreshold = "Chunked upload threshold must be at least 262144 bytes (256KB) and cannot be less then the chunk size";
		internal const string SResumeUploadFailed = "Cannot resume file upload\r\nReason:\r\n";
		internal const string SChunkedNotSupportedForProtected = "Cannot write protected objects in chunked mode.";

		/// <summary>
		/// These are format templates whose {0} and {1} are filled by position. The first two take
		/// code then description, while SHttpRequestFailed and SUploadNotCompleted take status then
		/// message, so the argument order at each use must match.
		/// </summary>
		internal const string SServerErrorTemplate = "Google Drive server reports the following error.\r\nCode: {0}\r\nDescription: {1}";
		internal const string SMultipleServerErrorsTemlate = "Google Drive server reports multiple errors. The first one is below.\r\nCode: {0}\r\nDescription: {1}";
		/// <summary>
		/// Takes the received kind first and the expected kind second, for example CKindFile.
		/// </summary>
		internal const string SInvalidObjectKind = "Unexpected object kind: {0}; expected: {1}";
		internal const string SHttpRequestFailed = "HTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}";
		internal const string SPropertyNotFound = "Property with key \"{0}\" and visibility \"{1}\" could not be found";
		/// <summary>
		/// Both take the raw Range header text. SResumeUploadFailed ends with Reason: and a line
		/// break, so one of these texts or SResumeUploadNoRangeField can be appended to it.
		/// </summary>
		internal const string SResumeUploadInvalidRangeFormat = "invalid Range field format \"{0}\"";
		internal const string SResumeUploadInvalidRangeValue = "invalid integer in Range field \"{0}\"";
		internal const string SUploadNotCompleted = "Failed to complete the resumable upload\r\nStatus: {0}; message: {1}";

		// Well-known constants
		internal const string GoogleDriveHost = "www.googleapis.com";
		internal const string GoogleDrivePath = "/drive/v3";
		internal const string GoogleDriveRootUrl = "https://www.googleapis.com/drive/v3";
		internal const string GoogleDriveUploadUrl = "https://www.googleapis.com/upload/drive/v3";
		internal const string GoogleDriveAboutPath = "/about";
		internal const string GoogleDriveChildrenPath = "/children";
		internal const string GoogleDriveCommentsPath = "/comments";
		internal const string GoogleDriveCopyPath = "/copy";
		internal const string GoogleDriveFilesPath = "/files";
		internal const string GoogleDriveFilesUrl = "https://www.googleapis.com/drive/v3/files";
		internal const string GoogleDrivePermissionsPath = "/permissions";
		internal const string GoogleDrivePropertiesPath = "/properties";
		internal const string GoogleDriveRepliesPath = "/replies";
		internal const string GoogleDriveTeamDrives = "/teamdrives";
		internal const string GoogleDriveTeamDrivesUrl = "https://www.googleapis.com/drive/v3/teamdrives";
		/// <summary>
		/// The header name and PATCH go together: a request can carry PATCH as this header's value
		/// while it is sent with another HTTP verb.
		/// </summary>
		internal const string GoogleDriveMethodOverride = "X-HTTP-Method-Override";
		internal const string GoogleDrivePatchVerb = "PATCH";
		/// <summary>
		/// root is the Drive API alias for the user's top-level folder, and it can be used wherever
		/// a folder id is expected.
		/// </summary>
		internal const string GoogleDriveRootId = "root";
		/// <summary>
		/// These are out-of-band OAuth redirect URIs for installed applications, where no local web
		/// server receives the redirect. The two differ only by the :auto suffix.
		/// </summary>
		internal const string GoogleDriveOAuthRedirectUri = "urn:ietf:wg:oauth:2.0:oob";
		internal const string GoogleDriveOAuthRedirectUriAuto = "urn:ietf:wg:oauth:2.0:oob:auto";
		// Frequently used field names
		internal const string CAccessType = "access_type";
		internal const string CAction = "action";
		internal const string CAddParents = "addParents";
		internal const string CAdminManagedRestrictions = "adminManagedRestrictions";
		internal const string CAllowFileDiscovery = "allowFileDiscovery";
		internal const string CAnyone = "anyone";
		internal const string CAppDataFolder = "appDataFolder";
		internal const string CApplicationOctetStream = "application/octet-stream";
		internal const string CAppProperties = "appProperties";
		internal const string CAuthKey = "authKey";
		internal const string CAuthor = "author";
		internal const string CBoundary = "boundary";
		internal const string CCanAddChildren = "canAddChildren";
		internal const string CCanEdit = "canEdit";
		internal const string CCanChangeCopyRequiresWriterPermissionRestriction = "canChangeCopyRequiresWriterPermissionRestriction";
		internal const string CCanChangeDomainUsersOnlyRestriction = "canChangeDomainUsersOnlyRestriction";
		internal const string CCanChangeTeamDriveBackground = "canChangeTeamDriveBackground";
		internal const string CCanChangeTeamMembersOnlyRestriction = "canChangeTeamMembersOnlyRestriction";
		internal const string CCanCopy = "canCopy";
		internal const string CCanComment = "canComment";
		internal const string CCanDeleteTeamDrive = "canDeleteTeamDrive";
		internal const string CCanDownload = "canDownload";
		internal const string CCanListChildren = "canListChildren";
		internal const string CCanManageMembers = "canManageMembers";
		internal const string CCanMoveTeamDriveItem = "canMoveTeamDriveItem";
		internal const string CCanReadRevisions = "canReadRevisions";
		internal const string CCanReadTeamDrive = "canReadTeamDrive";
		internal const string CCanRemoveChildren = "canRemoveChildren";
		internal const string CCanRename = "canRename";
		internal const string CCanRenameTeamDrive = "canRenameTeamDrive";
		internal const string CCanShare = "canShare";
		internal const string CCapabilities = "capabilities";
		internal const string CCode = "code";
		internal const string CCommenter = "commenter";
		internal const string CComments = "comments";
		internal const string CContent = "content";
		internal const string CContentType = "Content-Type";
		internal const string CCopyRequiresWriterPermission = "copyRequiresWriterPermission";
		internal const string CCorpora = "corpora";
		internal const string CCreatedTime = "createdTime";
		internal const string CDeleted = "deleted";
		internal const string CDescription = "description";
		internal const string CDisplayName = "displayName";
		internal const string CDomain = "domain";
		internal const string CDomainSharingPolicy = "domainSharingPolicy";
		internal const string CDomainUsersOnly = "domainUsersOnly";
		internal const string CEMailMessage = "emailMessage";
		internal const string CEmailAddress = "emailAddress";
		internal const string CError = "error";
		internal const string CErrors = "errors";
		internal const string CExplicitlyTrashed = "explicitlyTrashed";
		internal const string CFalse = "false";
		internal const string CFields = "fields";
		internal const string CFiles = "files";
		internal const string CFileExtension = "fileExtension";
		internal const string CGroup = "group";
		internal const string CHtmlContent = "htmlContent";
		internal const string CIconLink = "iconLink";
		internal const string CId = "id";
		internal const string CIncludeDeleted = "includeDeleted";
		internal const string CIncludeTeamDriveItems = "includeTeamDriveItems";
		internal const string CHasAugmentedPermissions = "hasAugmentedPermissions";
		internal const string CHidden = "hidden";
		internal const string CKeepRevisionForever = "keepRevisionForever";
		internal const string CKey = "key";
		internal const string CKind = "kind";
		/// <summary>
		/// These are values of a resource's kind field. A single object reads, for example,
		/// drive#file, and a page of results reads drive#fileList, so the kind tells a list
		/// response from an item response.
		/// </summary>
		internal const string CKindAbout = "drive#about";
		internal const string CKindComment = "drive#comment";
		internal const string CKindCommentList = "drive#commentList";
		internal const string CKindReply = "drive#reply";
		internal const string CKindReplyList = "drive#replyList";
		internal const string CKindTeamDrive = "drive#teamDrive";
		internal const string CKindTeamDriveList = "drive#teamDriveList";
		internal const string CKindFile = "drive#file";
		internal const string CKindFileList = "drive#fileList";
		internal const string CKindParentReference = "drive#parentReference";
		internal const string CKindPermission = "drive#permission";
		internal const string CKindPermissionList = "drive#permissionList";
		internal const string CKindProperty = "drive#property";
		internal const string CKindPropertyList = "drive#propertyList";
		internal const string CKindUser = "drive#user";
		internal const string CLanguageCode = "languageCode";
		internal const string CLargestChangeID = "largestChangeId";
		internal const string CLastModifyingUser = "lastModifyingUser";
		internal const string CLocation = "Location";
		internal const string CMD5Checksum = "md5Checksum";
		internal const string CMe = "me";
		internal const string CMedia = "media";
		internal const string CMessage = "message";
		internal const string CMimeType = "mimeType";
		/// <summary>
		/// The folder MIME type starts with CMimeTypeDocumentPrefix, so a plain prefix test matches
		/// folders as well as Google-native documents. Code that treats the two differently must
		/// test for CMimeTypeFolder first.
		/// </summary>
		internal const string CMimeTypeDocumentPrefix = "application/vnd.google-apps.";
		internal const string CMimeTypeFolder = "application/vnd.google-apps.folder";
		internal const string CModifiedByMeTime = "modifiedByMeTime";
		internal const string CModifiedTime = "modifiedTime";
		internal const string CMultipart = "multipart";
		internal const string CMultipartRelated = "multipart/related";
		internal const string CName = "name";
		internal const string CNextPageToken = "nextPageToken";
		internal const string CNewRevision = "newRevision";
		internal const string CNotFound = "notFound";
		internal const string COffline = "offline";
		internal const string COpen = "open";
		internal const string COriginalFileName = "originalFilename";
		internal const string COwner = "owner";
		internal const string COrganizer = "organizer";
		internal const string COwners = "owners";
		internal const string CPageSize = "pageSize";
		internal const string CPageToken = "pageToken";
		internal const string CParents = "parents";
		internal const string CPermissionId = "permissionId";
		internal const string CPermissions = "permissions";
		internal const string CPhotoLink = "photoLink";
		internal const string CPicture = "picture";
		internal const string CPrivate = "private";
		internal const string CProperties = "properties";
		internal const string CPropertyNotFoundPrefix = "Property not found";
		internal const string CPublic = "public";
		/// <summary>
		/// Declared as a char, not a string. String concatenation converts it, but APIs that take a
		/// string need an explicit conversion.
		/// </summary>
		internal const char CQuery = 'q';
		internal const string CQuotaBytesUsed = "quotaBytesUsed";
		internal const string CReader = "reader";
		internal const string CReason = "reason";
		internal const string CRequestId = "requestId";
		internal const string CRemainingChangeIDs = "remainingChangeIds";
		internal const string CRemoveParents = "removeParents";
		internal const string CReopen = "reopen";
		internal const string CReplies = "replies";
		/// <summary>
		/// CResolve and CReopen match gdraResolve and gdraReopen. gdraNoAction has no action string
		/// among these constants.
		/// </summary>
		internal const string CResolve = "resolve";
		internal const string CResolved = "resolved";
		internal const string CRestrictions = "restrictions";
		internal const string CResumable = "resumable";
		internal const string CRole = "role";
		internal const string CRootFolderID = "rootFolderId";
		internal const string CSendNotificationEMails = "sendNotificationEmails";
		internal const string CSetModifiedDate = "setModifiedDate";
		internal const string CSize = "size";
		internal const string CShared = "shared";
		internal const string CSharedWithMeTime = "sharedWithMeTime";
		internal const string CSpaces = "spaces";
		internal const string CStarred = "starred";
		internal const string CStartModifiedTime = "startModifiedTime";
		internal const string CSupportsTeamDrives = "supportsTeamDrives";
		internal const string CTeamDrive = "teamDrive";
		internal const string CTeamDriveId = "teamDriveId";
		internal const string CTeamDrives = "teamDrives";
		internal const string CTeamMembersOnly = "teamMembersOnly";
		internal const string CThemeId = "themeId";
		internal const string CThumbnailLink = "thumbnailLink";
		internal const string CTransferOwnership = "transferOwnership";
		internal const string CTrashed = "trashed";
		internal const string CTrashedTime = "trashedTime";
		internal const string CTrashingUser = "trashingUser";
		internal const string CTrue = "true";
		internal const string CType = "type";
		internal const string CUploadType = "uploadType";
		internal const string CUser = "user";
		internal const string CValue = "value";
		internal const string CViewedByMe = "viewedByMe";
		internal const string CViewedByMeTime = "viewedByMeTime";
		internal const string CVisibility = "visibility";
		internal const string CWebContentLink = "webContentLink";
		internal const string CWebViewLink = "webViewLink";
		internal const string CWriter = "writer";
		internal const string CWritersCanShare = "writersCanShare";

		// Additional fields for the TGoogleDriveAbout structure
		internal const string CStorageQuota = "storageQuota";
		/// <summary>
		/// These are keys read from the about resource. In the Drive API, limit, usage,
		/// usageInDrive and usageInDriveTrash sit under storageQuota.
		/// </summary>
		internal const string CLimit = "limit";
		internal const string CUsage = "usage";
		internal const string CUsageInDrive = "usageInDrive";
		internal const string CUsageInDriveTrash = "usageInDriveTrash";
		internal const string CMaxUploadSize = "maxUploadSize";

		internal const string CCanCreateTeamDrives = "canCreateTeamDrives";
		
		// Partial resource fields
		internal const string TeamDriveListFields = "kind,nextPageToken,teamDrives";
		/// <summary>
		/// These are partial-response selectors. CommentListFields wraps the same list as
		/// CommentFields inside comments(...), and PermissionListFields does the same with
		/// PermissionFields, so a field added to one must also be added to the other.
		/// </summary>
		internal const string CommentFields = "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved";
		internal const string CommentListFields = "kind,nextPageToken,comments(author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved)";
		internal const string ReplyListFields = "kind,nextPageToken,replies";
		internal const string PermissionFields = "domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery";
		internal const string PermissionListFields = "kind,permissions(domain,emailAddress,id,kind,displayName,photoLink,role,type,allowFileDiscovery)";
		/// <summary>
		/// '*' asks the server for every field of the resource. These constants are chars, so they
		/// need a conversion wherever a string parameter is expected.
		/// </summary>
		internal const char AboutFields = '*';
		internal const char FileFields = '*';
		internal const char TeamDriveFields = '*';
		// Parses date-time as it appears in Google Drive server response
		internal static DateTime ParseGoogleDriveDateTime(string S)
		{
			DateTime Result;
			// Empty input returns EmptyDateTime without calling the ISO 8601 parser, so a missing
			// field and an unset date look the same to callers.
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				Result = SBUtils.__Global.EmptyDateTime();
				return Result;
			}

			try
			{
				Result = SBUtils.__Global.ISO8601TimeToDateTime(S);
			}
			catch (Exception E)
			{
				// On a parse failure, DefaultExceptionHandler decides the outcome. If it returns
				// true, throw; rethrows the original exception with its stack trace. Otherwise the
				// error is swallowed and EmptyDateTime is returned, the same value as for empty
				// input.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				Result = SBUtils.__Global.EmptyDateTime();
			}

			return Result;
		}

		/// <summary>
		/// Maps private and public to their visibility values and any other string to Default, so
		/// an unknown value from the server raises no error here.
		/// </summary>
		internal static TSBGoogleDrivePropertyVisibility StrToVisibilityDef(string S, TSBGoogleDrivePropertyVisibility Default)
		{
			TSBGoogleDrivePropertyVisibility Result;
			if (SBStrUtils.__Global.StringEquals(S, CPrivate, true))
			{
				Result = TSBGoogleDrivePropertyVisibility.gdpvPrivate;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CPublic, true))
			{
				Result = TSBGoogleDrivePropertyVisibility.gdpvPublic;
			}
			else
			{
				Result = Default;
			}

			return Result;
		}

		/// <summary>
		/// Default lets the caller choose how an unknown role string is treated; passing
		/// gdurReader, for example, makes any unrecognised role read-only.
		/// </summary>
		internal static TSBGoogleDriveUserRole StrToUserRoleDef(string S, TSBGoogleDriveUserRole Default)
		{
			TSBGoogleDriveUserRole Result;
			// Every role string that UserRoleToStr can produce is recognised here; any other
			// value falls back to Default.
			if (SBStrUtils.__Global.StringEquals(S, CReader, true))
			{
				Result = TSBGoogleDriveUserRole.gdurReader;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CWriter, true))
			{
				Result = TSBGoogleDriveUserRole.gdurWriter;
			}
			else if (SBStrUtils.__Global.StringEquals(S, COwner, true))
			{
				Result = TSBGoogleDriveUserRole.gdurOwner;
			}
			else if (SBStrUtils.__Global.StringEquals(S, COrganizer, true))
			{
				Result = TSBGoogleDriveUserRole.gdurOrganizer;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CCommenter, true))
			{
				Result = TSBGoogleDriveUserRole.gdurCommenter;
			}
			else
			{
				Result = Default;
			}

			return Result;
		}

		/// <summary>
		/// The inverse of StrToUserRoleDef. A value outside the five cases leaves Result at null,
		/// so the caller gets null, not an exception.
		/// </summary>
		internal static string UserRoleToStr(TSBGoogleDriveUserRole Role)
		{
			string Result = default(string);
			switch (Role)
			{
				case TSBGoogleDriveUserRole.gdurReader:
					Result = CReader;
					break;

				case TSBGoogleDriveUserRole.gdurWriter:
					Result = CWriter;
					break;

				case TSBGoogleDriveUserRole.gdurOwner:
					Result = COwner;
					break;

				case TSBGoogleDriveUserRole.gdurOrganizer:
					Result = COrganizer;
					break;

				case TSBGoogleDriveUserRole.gdurCommenter:
					Result = CCommenter;
					break;
			}

			return Result;
		}

		/// <summary>
		/// Reads the permission type string into a TSBGoogleDrivePermissionScope. It uses the same
		/// four strings as AccountTypeToStr, so a value written by that method reads back
		/// unchanged.
		/// </summary>
		internal static TSBGoogleDrivePermissionScope StrToAccountTypeDef(string S, TSBGoogleDrivePermissionScope Default)
		{
			TSBGoogleDrivePermissionScope Result;
			if (SBStrUtils.__Global.StringEquals(S, CUser, true))
			{
				Result = TSBGoogleDrivePermissionScope.gdpsUser;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CGroup, true))
			{
				Result = TSBGoogleDrivePermissionScope.gdpsGroup;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CDomain, true))
			{
				Result = TSBGoogleDrivePermissionScope.gdpsDomain;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CAnyone, true))
			{
				Result = TSBGoogleDrivePermissionScope.gdpsAnyone;
			}
			else
			{
				Result = Default;
			}

			return Result;
		}

		/// <summary>
		/// Any scope value outside the four cases yields null.
		/// </summary>
		internal static string AccountTypeToStr(TSBGoogleDrivePermissionScope AccountType)
		{
			string Result = default(string);
			switch (AccountType)
			{
				case TSBGoogleDrivePermissionScope.gdpsUser:
					Result = CUser;
					break;

				case TSBGoogleDrivePermissionScope.gdpsGroup:
					Result = CGroup;
					break;

				case TSBGoogleDrivePermissionScope.gdpsDomain:
					Result = CDomain;
					break;

				case TSBGoogleDrivePermissionScope.gdpsAnyone:
					Result = CAnyone;
					break;
			}

			return Result;
		}

		/// <summary>
		/// Always returns a new array: null or empty input gives an empty TElJsonArray, never null.
		/// Elements keep their order, so {"a","b"} becomes ["a","b"].
		/// </summary>
		internal static TElJsonArray StringArrayToJsonArray(string[] Arr)
		{
			int I;
			TElJsonArray Result = new TElJsonArray();

			if (Arr != null && Arr?.Length != 0)
			{
				for (I = 0; I < Arr.Length; I++)
				{
					Result.Append(new TElJsonValue(Arr[I]));
				}
			}

			return Result;
		}

		/// <summary>
		/// Null input gives an empty string array, not null. Otherwise the result has Arr.Length
		/// slots, each read with GetStringValue with EmptyString passed as the fallback value.
		/// </summary>
		internal static string[] JsonArrayToStringArray(TElJsonArray Arr)
		{
			int I;
			string[] Result = default(string[]);
			if (Arr == null)
			{
				SBUtils.__Global.SetLength(ref Result, 0);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Result, Arr.Length);
				// The bound Result.Length - 1 is inclusive, so with three elements the loop runs
				// for indexes 0, 1 and 2.
				for (I = 0; I <= Result.Length - 1; I++)
				{
					Result[I] = Arr.GetStringValue(I, SBStrUtils.__Global.EmptyString);
				}
			}

			return Result;
		}
	}



	/// <summary>
	/// Adds no members. It derives from __Global, so every constant and internal helper is also
	/// reachable as Unit.
	/// </summary>
	public class Unit : __Global
	{

	}
}
