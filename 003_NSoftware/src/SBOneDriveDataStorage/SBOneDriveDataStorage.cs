/*
 * Supplies the OneDrive storage code with fixed texts: error messages, Microsoft Graph request
 * paths and URLs, OAuth scope lists, OData keys and JSON property names. It also holds small
 * helpers that convert strings into typed values. The enum aliases at the top let code write
 * odtPersonal or odqNearing without naming the enum type. The Try helpers return false together
 * with a fallback (an empty date, or the Unknown enum member) when the text does not match, so a
 * caller can test the result without catching an exception. GetObjectClassName returns the SEmpty
 * text for null and the full type name otherwise.
 */
using System;
using System.IO;
using SecureBlackbox.Licensing;
using SecureBlackbox.Base;
using SecureBlackbox.WebCommon;


namespace SBOneDriveDataStorage
{
	public class __Global
	{
  
    /// <summary>
    /// Each alias is a const copy of an enum member. It can therefore stand anywhere the enum value
    /// itself could, including case labels and attribute arguments.
    /// </summary>
    public const TSBOneDriveDriveType odtUnknown = TSBOneDriveDriveType.odtUnknown;
    public const TSBOneDriveDriveType odtPersonal = TSBOneDriveDriveType.odtPersonal;
    public const TSBOneDriveDriveType odtBusiness = TSBOneDriveDriveType.odtBusiness;
    public const TSBOneDriveDriveType odtDocumentLibrary = TSBOneDriveDriveType.odtDocumentLibrary;
    public const TSBOneDriveQuotaState odqUnknown = TSBOneDriveQuotaState.odqUnknown;
    public const TSBOneDriveQuotaState odqNormal = TSBOneDriveQuotaState.odqNormal;
    public const TSBOneDriveQuotaState odqNearing = TSBOneDriveQuotaState.odqNearing;
    public const TSBOneDriveQuotaState odqCritical = TSBOneDriveQuotaState.odqCritical;
    public const TSBOneDriveQuotaState odqExceeded = TSBOneDriveQuotaState.odqExceeded;
    public const TSBOneDriveDrivesUsage oduNone = TSBOneDriveDrivesUsage.oduNone;
    public const TSBOneDriveDrivesUsage oduDefault = TSBOneDriveDrivesUsage.oduDefault;
    public const TSBOneDriveDrivesUsage oduAll = TSBOneDriveDrivesUsage.oduAll;

/// <summary>
/// Internal message texts. The ones with {0} and {1} slots take their values through String.Format.
/// SEmpty is the text GetObjectClassName returns for a null object.
/// </summary>
internal const string SHTTPClientNotFound = "The property TElOneDriveDataStorage.HTTPClient does not point to a transport component";
internal const string SAuthorizationNotStarted = "Authorization not started; call StartAuthorization() method first";
internal const string SEmptyAuthorizationCode = "Authorization code could not be empty";
internal const string SAuthorizationFailed = "Authorization failed";
internal const string SEmptyServerResponse = "Empty server response";
internal const string SInvalidServerResponse = "Invalid server response";
/// <summary>
/// Fillers with the same shape as the two slots of SServerErrorTemplate, for an error that has no
/// code or no description.
/// </summary>
internal const string SServerErrorNoCode = "<no code>";
internal const string SServerErrorNoDesc = "<no description>";
internal const string SOperationInterruptedByUser = "Operation interrupted by user";
internal const string SOneDriveDataStorageNotFound = "OneDrive data storage not found";
internal const string SChunkedNotSupportedForProtected = "Cannot write protected objects in chunked mode.";
internal const string SEmpty = "NULL";
internal const string SHttpRequestFailed = "HTTP request to OneDriver server failed. Status: {0}. Message: {1}.";
/// <summary>
/// The \r\n escapes insert CRLF breaks, so the formatted text spans three lines: the header, then
/// Code, then Description.
/// </summary>
internal const string SServerErrorTemplate = "OneDrive server reports the following error.\r\nCode: {0}\r\nDescription: {1}";
/// <summary>
/// Both expiry texts take the expiry time as {0}. One covers the case where no refresh token is
/// held, the other a refresh attempt that failed.
/// </summary>
internal const string SAccessTokenExpiredNoRefresh = "No refresh token available to renew the access token as it has expired at {0}";
internal const string SAccessTokenExpiredRefreshFailed = "Failed to refresh the access token as it has expired at {0}";
internal const string SCannotAssign = "Cannot assign a \"%s\" to a \"%s\"";
internal const string SInvalidODataContext = "Invalid context specified for the object: {0} (expected: {1})";
internal const string SFailedChunkUpload = "Failed to upload a chunk at offset {0}";

/// <summary>
/// OAuth scope lists are separated by spaces. Each NoGroups form is its full counterpart with
/// directory.read.all removed. offline_access is the standard scope that requests a refresh token.
/// </summary>
internal const string OneDriveDirectoryReadAll = "directory.read.all";
internal const string OneDriveFullAccessNoGroups = "files.readwrite.all offline_access";
internal const string OneDriveFullAccess = "files.readwrite.all offline_access directory.read.all";
internal const string OneDriveReadOnlyNoGroups = "files.read.all offline_access";
internal const string OneDriveReadOnly = "files.read.all offline_access directory.read.all";
/// <summary>
/// Authorization and token endpoints of the Microsoft identity platform v2.0 for the common tenant.
/// The redirect value is the out-of-band URN, under which the authorization code is shown to the
/// user instead of being sent to a web address.
/// </summary>
internal const string OneDriveAuthURL = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";
internal const string OneDriveTokenURL = "https://login.microsoftonline.com/common/oauth2/v2.0/token";
internal const string OneDriveRedirectURL = "urn:ietf:wg:oauth:2.0:oob";
internal const string OneDriveProtocol = "https://";
/// <summary>
/// These are the Microsoft Graph v1.0 base and its relative segments. Each full URL below equals
/// the base joined with those segments. For example, the base plus /me plus /drive gives
/// OneDriveUserDefaultDriveUrl.
/// </summary>
internal const string OneDriveBaseUrl = "https://graph.microsoft.com/v1.0";
internal const string OneDriveDrivePath = "/drive";
internal const string OneDriveDrivesPath = "/drives";
internal const string OneDriveMePath = "/me";
internal const string OneDriveGroupsPath = "/groups";
internal const string OneDriveItemIdPath = "/{0}";
internal const string OneDriveDriveUrl = "https://graph.microsoft.com/v1.0/drives/{0}";
internal const string OneDriveCompanyDefaultDriveUrl = "https://graph.microsoft.com/v1.0/drive";
internal const string OneDriveCompanyDrivesUrl = "https://graph.microsoft.com/v1.0/drives";
internal const string OneDriveUserDefaultDriveUrl = "https://graph.microsoft.com/v1.0/me/drive";
internal const string OneDriveUserDrivesUrl = "https://graph.microsoft.com/v1.0/me/drives";
internal const string OneDriveGroupsDefaultDriveUrl = "https://graph.microsoft.com/v1.0/groups/{0}/drive";
internal const string OneDriveGroupsDrivesUrl = "https://graph.microsoft.com/v1.0/groups/{0}/drives";
internal const string OneDriveRootPath = "/root";
internal const string OneDriveItemsPath = "/items";
internal const string OneDriveMemberOfPath = "https://graph.microsoft.com/v1.0/me/memberOf";
internal const string OneDriveSpecialPath = "/special/{0}";
/// <summary>
/// Graph path addressing: "root:" followed by a path, so formatting with /Docs/a.txt gives
/// /root:/Docs/a.txt. OneDriveItemById addresses an item by its id instead.
/// </summary>
internal const string OneDriveItemByPathName = "/root:{0}";
internal const string OneDriveItemById = "/items/{0}";
internal const string OneDriveChildrenPath = "/children";
internal const string OneDriveDefaultTargetPath = "/drive/root:{0}";
internal const string OneDriveDriveTargetPath = "/drives/{0}/root:{1}";
/// <summary>
/// An OData query option. A $filter of "folder ne null" keeps only items whose folder facet is
/// present, so only folders are returned.
/// </summary>
internal const string OneDriveFilterParam = "$filter";
internal const string OneDriveFoldersOnlyFilter = "folder ne null";
internal const string OneDriveCopyPath = "/copy";
internal const string OneDriveContentPath = "/content";
/// <summary>
/// These insert a file name as a path segment between colons. For example, "a.txt" gives
/// :/a.txt:/content for a one-shot upload, or :/a.txt:/createUploadSession to open a chunked
/// session.
/// </summary>
internal const string OneDriveFullUploadPath = ":/{0}:/content";
internal const string OneDriveCreateUploadSessionPath = "/createUploadSession";
internal const string OneDriveChunckedUploadPath = ":/{0}:/createUploadSession";

/// <summary>
/// The HTTP verb for a partial update of an item.
/// </summary>
internal const string OneDrivePatchVerb = "PATCH";

internal const string CODataContext = "@odata.context";
internal const string CODataContextMetadata = "https://graph.microsoft.com/v1.0/$metadata";
internal const string CODataContextDirectoryObjects = "https://graph.microsoft.com/v1.0/$metadata#directoryObjects";
internal const string CODataContextDrives = "https://graph.microsoft.com/v1.0/$metadata#drives";
internal const string CODataContextDrivesEntity = "https://graph.microsoft.com/v1.0/$metadata#drives/$entity";
internal const string CODataNextLink = "@odata.nextLink";
internal const string CODataType = "@odata.type";
internal const string CODataTypeGroup = "#microsoft.graph.group";

/// <summary>
/// JSON property names and enumerated values of Graph drive and item objects. The quota and drive
/// type words are the ones TryStrToQuotaState and TryStrToDriveType match against.
/// </summary>
internal const string CApplicationOctetStream = "application/octet-stream";
internal const string CAppRoot = "approot";
internal const string CBusiness = "business";
internal const string CCameraRoll = "cameraroll";
internal const string CChildCount = "childCount";
internal const string CCode = "code";
internal const string CCreatedBy = "createdBy";
internal const string CCreatedDateTime = "createdDateTime";
internal const string CCritical = "critical";
internal const string CCTag = "cTag";
internal const string CDeleted = "deleted";
internal const string CDescription = "description";
internal const string CDisplayName = "displayName";
internal const string CDocumentLibrary = "documentLibrary";
internal const string CDocuments = "documents";
internal const string CDownloadUrl = "@microsoft.graph.downloadUrl";
internal const string CDriveId = "driveId";
internal const string CDriveType = "driveType";
internal const string CError = "error";
internal const string CETag = "eTag";
internal const string CExceeded = "exceeded";
internal const string CFile = "file";
internal const string CFileSystemInfo = "fileSystemInfo";
internal const string CFolder = "folder";
internal const string CId = "id";
internal const string CInnerError = "innererror";
internal const string CLastModifiedBy = "lastModifiedBy";
internal const string CLastMofifiedDateTime = "lastModifiedDateTime";
internal const string CMe = "me";
internal const string CMessage = "message";
internal const string CMusic = "music";
internal const string CName = "name";
internal const string CNearing = "nearing";
internal const string CNextExpectedRanges = "nextExpectedRanges";
internal const string CNormal = "normal";
internal const string COwner = "owner";
internal const string CParentReference = "parentReference";
internal const string CPath = "path";
internal const string CPersonal = "personal";
internal const string CPhotos = "photos";
internal const string CQuota = "quota";
internal const string CRemaining = "remaining";
internal const string CRoot = "root";
internal const string CSize = "size";
internal const string CSpecialFolder = "specialFolder";
internal const string CState = "state";
internal const string CTotal = "total";
internal const string CUploadUrl = "uploadUrl";
internal const string CUsed = "used";
internal const string CUser = "user";
internal const string CValue = "value";
internal const string CWebUrl = "webUrl";

		/// <summary>
		/// Converts an ISO 8601 time string into a DateTime through ISO8601TimeToDateTime. An empty
		/// string is not parsed at all: it gives EmptyDateTime() and false. A successful parse
		/// gives true.
		/// </summary>
		internal static bool TryOneDriveStrToDateTime(string S, out DateTime DT)
		{
			bool Result;
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				DT = SBUtils.__Global.EmptyDateTime();
				Result = false;
			}
			else
			{
				try
				{
					DT = SBUtils.__Global.ISO8601TimeToDateTime(S);
					Result = true;
				}
				catch (Exception e)
				{
					// The default handler decides what happens to a parse failure. If it returns
					// true, the exception is re-thrown with "throw;", which keeps the original
					// stack trace. If it returns false, the result is an empty date and false.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
					{
						throw;
					}
					DT = SBUtils.__Global.EmptyDateTime();
					Result = false;
				}
			}
			return Result;
		}

		/// <summary>
		/// Compares S with the four quota words through StringEquals, in order. For example,
		/// "nearing" gives odqNearing and true, while "full" gives odqUnknown and false.
		/// </summary>
		internal static bool TryStrToQuotaState(string S, out TSBOneDriveQuotaState State)
		{
			bool Result;
			if (SBStrUtils.__Global.StringEquals(S, CNormal, true))
			{
				State = TSBOneDriveQuotaState.odqNormal;
				Result = true;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CNearing, true))
			{
				State = TSBOneDriveQuotaState.odqNearing;
				Result = true;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CCritical, true))
			{
				State = TSBOneDriveQuotaState.odqCritical;
				Result = true;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CExceeded, true))
			{
				State = TSBOneDriveQuotaState.odqExceeded;
				Result = true;
			}
			else
			{
				State = TSBOneDriveQuotaState.odqUnknown;
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Follows the same pattern with the three drive type words. For example, "business" gives
		/// odtBusiness and true, and any other text gives odtUnknown and false.
		/// </summary>
		internal static bool TryStrToDriveType(string S, out TSBOneDriveDriveType DriveType)
		{
			bool Result;
			if (SBStrUtils.__Global.StringEquals(S, CPersonal, true))
			{
				DriveType = TSBOneDriveDriveType.odtPersonal;
				Result = true;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CBusiness, true))
			{
				DriveType = TSBOneDriveDriveType.odtBusiness;
				Result = true;
			}
			else if (SBStrUtils.__Global.StringEquals(S, CDocumentLibrary, true))
			{
				DriveType = TSBOneDriveDriveType.odtDocumentLibrary;
				Result = true;
			}
			else
			{
				DriveType = TSBOneDriveDriveType.odtUnknown;
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// For null, returns SEmpty ("NULL"). Otherwise returns Type.FullName of the object's
		/// run-time type, including its namespace; for example, a string gives "System.String".
		/// </summary>
		internal static string GetObjectClassName(object Obj)
		{
			string Result;
			if (Obj == null)
			{
				Result = SEmpty;
			}
			else
			{
				Result = Obj.GetType().FullName;
			}
			return Result;
		}

	}

	/// <summary>
	/// Unit adds no members and exposes the inherited public enum aliases under its own name. The
	/// internal constants and helpers are reachable through it only from within the same assembly.
	/// </summary>
	public class Unit : __Global
	{


	}

}
