/*
 * Holds the shared constants, list-target enumeration and parameter classes for the OneDrive
 * storage that uses the v5.0 API at apis.live.net. __Global collects error texts and format
 * templates, OAuth and API endpoint URLs, BITS upload header lines and JSON field names. It also
 * has small helpers for parsing dates, naming object types and deciding whether a listing targets
 * a real folder. TElOneDriveListParams extends the base operation params, which carry an object ID
 * and a locale, with filter, paging, sorting and list-target values. Unit exposes everything in
 * __Global through inheritance.
 */
namespace SBOneDriveDataStorageV1
{
using System;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;

/// <summary>
/// Chooses where a listing reads from. IsRealFolder treats sdlwID, sdlwOwn and sdlwFriendly as real
/// folders, and sdlwShared and sdlwRecent as not.
/// </summary>
public enum TSBOneDriveListWhere : int
{
    sdlwID,
    sdlwOwn,
    sdlwShared,
    sdlwRecent,
    sdlwFriendly
}

	/// <summary>
	/// Static constants and helpers shared by the storage code. Unit inherits from it, so both
	/// names reach the same members.
	/// </summary>
	public class __Global
	{
	    internal const string SHTTPClientNotFound = "The property TElOneDriveDataStorageV1.HTTPClient does not point to a transport component";
	    internal const string SAuthorizationNotStarted = "Authorization not started; call StartAuthorization() method first";
	    internal const string SEmptyAuthorizationCode = "Authorization code could not be empty";
	    internal const string SAuthorizationFailed = "Authorization failed";
	    internal const string SInvalidObjectId = "No object ID specified";
	    internal const string SEmptyServerResponse = "Empty server response";
	    internal const string SInvalidServerResponse = "Invalid server response";
	    internal const string SServerErrorNoCode = "<no code>";
	    internal const string SServerErrorNoDesc = "<no description>";
	    internal const string SCommentsNotEnabled = "Comments are not allowed for non-shared objects";
	    internal const string STagsNotEnabled = "Comments are not allowed for this object";
	    internal const string SInvalidOperationParameter = "Invalid operation parameter specified";
	    internal const string SOperationInterruptedByUser = "Operation interrupted by user";
	    internal const string SOneDriveDataStorageNotFound = "OneDrive data storage not found";
	    internal const string SUnsupportedOperation = "OneDrive data storage does not support this operation";
	    internal const string SInvalidOperation = "Invalid operation; this operation must not be executed";
	    internal const string SFailedOpenSession = "Failed to open BITS session";
	    internal const string SFailedCloseSession = "Failed to close BITS session";
	    internal const string SFailedChunkUpload = "Failed to upload chunk";
	    internal const string SChunkedNotSupportedForProtected = "Cannot write protected objects in chunked mode.";
	    /// <summary>
	    /// Text returned by GetObjectClassName for a null object.
	    /// </summary>
	    internal const string SEmpty = "NULL";
	    /// <summary>
	    /// Message templates such as this one and SServerErrorTemplate take their values through
	    /// the numbered placeholders {0} and {1}.
	    /// </summary>
	    internal const string SHttpRequestFailed = "HTTP request to OneDriver server failed. Status: {0}. Message: {1}.";
	    internal const string SServerErrorTemplate = "OneDrive server reports the following error.\r\nCode: {0}\r\nDescription: {1}";
	    internal const string SInvalidObjectType = "Invalid data object created for type \"{0}\"; expected \"{1}\"";
	    internal const string SAccessTokenExpiredNoRefresh = "Access token has expired at {0} but no required refresh token available to renew it";
	    internal const string SAccessTokenExpiredRefreshFailed = "Access token has expired at {0} but token refreshing process failed";
	    internal const string SCannotAssign = "Cannot assign a \"%s\" to a \"%s\"";

	    /// <summary>
	    /// Aliases of the enum values, so code using Unit or __Global can name them without the
	    /// enum prefix.
	    /// </summary>
	    public const TSBOneDriveListWhere sdlwID = TSBOneDriveListWhere.sdlwID;
	    public const TSBOneDriveListWhere sdlwOwn = TSBOneDriveListWhere.sdlwOwn;
	    public const TSBOneDriveListWhere sdlwShared = TSBOneDriveListWhere.sdlwShared;
	    public const TSBOneDriveListWhere sdlwRecent = TSBOneDriveListWhere.sdlwRecent;
	    public const TSBOneDriveListWhere sdlwFriendly = TSBOneDriveListWhere.sdlwFriendly;

	    /// <summary>
	    /// Space-separated OAuth scope lists. The read-only set differs from full access in one
	    /// scope only: wl.skydrive instead of wl.skydrive_update.
	    /// </summary>
	    internal const string OneDriveFullAccess = "wl.offline_access wl.skydrive_update wl.contacts_skydrive wl.contacts_photos";
	    internal const string OneDriveReadOnly = "wl.offline_access wl.skydrive wl.contacts_skydrive wl.contacts_photos";
	    /// <summary>
	    /// Chunk upload URL templates take three values in order. The root variant places its
	    /// second value after a literal 0x prefix.
	    /// </summary>
	    internal const string OneDriveChunkUploadFolderUrl = "https://cid-{0}.users.storage.live.com/items/{1}/{2}";
	    internal const string OneDriveChunkUploadRootUrl = "https://cid-{0}.users.storage.live.com/users/0x{1}/LiveFolders/{2}";
	    internal const string OneDriveAuthURL = "https://login.live.com/oauth20_authorize.srf";
	    internal const string OneDriveTokenURL = "https://login.live.com/oauth20_token.srf";
	    internal const string OneDriveOldRedirectURL = "https://login.live.com/oauth20_desktop.srf";
	    internal const string OneDriveNewRedirectURL = "urn:ietf:wg:oauth:2.0:oob";
	    /// <summary>
	    /// Complete header lines for the BITS chunked upload: open a session, send fragments, then
	    /// close or cancel it. OneDriveBitsSessionID and OneDriveBitsFileID are header names only,
	    /// without values.
	    /// </summary>
	    internal const string OneDriveBitsHeader = "X-Http-Method-Override: BITS_POST";
	    internal const string OneDriveCreateSessionHeader = "BITS-Packet-Type: Create-Session";
	    internal const string OneDriveSupportedProtocolHeader = "BITS-Supported-Protocols: {7df0354d-249b-430f-820d-3d2a9bef4931}";
	    internal const string OneDriveBitsSessionID = "BITS-Session-Id";
	    internal const string OneDriveBitsFileID = "X-Resource-Id";
	    internal const string OneDriveBitsFragmentHeader = "BITS-Packet-Type: Fragment";
	    internal const string OneDriveBitsCloseHeader = "BITS-Packet-Type: Close-Session";
	    internal const string OneDriveBitsCancelHeader = "BITS-Packet-Type: Cancel-Session";
	    internal const string OneDriveHost = "apis.live.net";
	    /// <summary>
	    /// OneDriveURL, OneDriveSharedURL, OneDriveRecentURL and OneDriveSearchURL are
	    /// OneDriveRootURL joined with OneDriveRootPath plus a suffix, written out in full. A
	    /// change to the root therefore has to be repeated in each of them.
	    /// </summary>
	    internal const string OneDriveRootURL = "https://apis.live.net/v5.0";
	    internal const string OneDriveRootPath = "/me/skydrive";
	    internal const string OneDriveURL = "https://apis.live.net/v5.0/me/skydrive";
	    internal const string OneDriveFilesPath = "/files";
	    internal const string OneDriveSharedURL = "https://apis.live.net/v5.0/me/skydrive/shared";
	    internal const string OneDriveRecentURL = "https://apis.live.net/v5.0/me/skydrive/recent_docs";
	    internal const string OneDriveCommentsPath = "/comments";
	    internal const string OneDriveTagsPath = "/tags";
	    internal const string OneDriveQuotaPath = "/quota";
	    internal const string OneDriveContentPath = "/content";
	    /// <summary>
	    /// Folders and albums as one comma-separated value.
	    /// </summary>
	    internal const string OneDriveFilterContainers = "folders,albums";
	    internal const string OneDriveMePath = "/me";
	    internal const string OneDriveSearchURL = "https://apis.live.net/v5.0/me/skydrive/search";

	    /// <summary>
	    /// The JSON MIME type and the JSON field names used in requests and responses. CX and CY
	    /// are single characters rather than strings.
	    /// </summary>
	    internal const string CJsonMimeType = "application/json";
	    internal const string CAccess = "access";
	    internal const string CAlbum = "album";
	    internal const string CAlbumArtist = "album_artist";
	    internal const string CAltitude = "altitude";
	    internal const string CArtist = "artist";
	    internal const string CAudio = "audio";
	    internal const string CAvailable = "available";
	    internal const string CBitrate = "bitrate";
	    internal const string CCameraMaker = "camera_make";
	    internal const string CCameraModel = "camera_model";
	    internal const string CClientUpdatedTime = "client_updated_time";
	    internal const string CCode = "code";
	    internal const string CCommentsCount = "comments_count";
	    internal const string CCommentsEnabled = "comments_enabled";
	    internal const string CCount = "count";
	    internal const string CCreatedTime = "created_time";
	    internal const string CData = "data";
	    internal const string CDescription = "description";
	    internal const string CDestination = "destination";
	    internal const string CDuration = "duration";
	    internal const string CError = "error";
	    internal const string CExposureDenominator = "exposure_denominator";
	    internal const string CExposureNumerator = "exposure_numerator";
	    internal const string CFile = "file";
	    internal const string CFirstName = "first_name";
	    internal const string CFocalLength = "focal_length";
	    internal const string CFocalRatio = "focal_ratio";
	    internal const string CFolder = "folder";
	    internal const string CFrom = "from";
	    internal const string CFull = "full";
	    internal const string CGender = "gender";
	    internal const string CGenre = "genre";
	    internal const string CHeight = "height";
	    internal const string CId = "id";
	    internal const string CImages = "images";
	    internal const string CIsEmbeddable = "is_embeddable";
	    internal const string CLastName = "last_name";
	    internal const string CLatitude = "latitude";
	    internal const string CLink = "link";
	    internal const string CLocale = "locale";
	    internal const string CLocation = "location";
	    internal const string CLongitude = "longitude";
	    internal const string CMessage = "message";
	    internal const string CName = "name";
	    internal const string CNext = "next";
	    internal const string CNormal = "normal";
	    internal const string CNotebook = "notebook";
	    internal const string CPaging = "paging";
	    internal const string CParentId = "parent_id";
	    internal const string CPhoto = "photo";
	    internal const string CPicture = "picture";
	    internal const string CQuota = "quota";
	    internal const string COverwrite = "overwrite";
	    internal const string CSharedWith = "shared_with";
	    internal const string CSize = "size";
	    internal const string CSource = "source";
	    internal const string CSuppressRedirects = "suppress_redirects";
	    internal const string CTagsCount = "tags_count";
	    internal const string CTagsEnabled = "tags_enabled";
	    internal const string CThumbnail = "thumbnail";
	    internal const string CTitle = "title";
	    internal const string CType = "type";
	    internal const string CUpdatedTime = "updated_time";
	    internal const string CUploadLocation = "upload_location";
	    internal const string CUser = "user";
	    internal const string CVideo = "video";
	    internal const string CWhenTaken = "when_taken";
	    internal const string CWidth = "width";
	    internal const char CX = 'x';
	    internal const char CY = 'y';

	    /// <summary>
	    /// Parses an ISO 8601 time string. An empty input returns false with EmptyDateTime and
	    /// attempts no parse. A parse exception goes to DefaultExceptionHandler: if that returns
	    /// true the exception is rethrown, otherwise the result is false and DT is EmptyDateTime.
	    /// Callers therefore get a defined DT on every path that does not throw.
	    /// </summary>
	    internal static bool TryOneDriveStrToDateTime(string S, out DateTime DT) 
	    {
	        bool result;
	        if (SBStrUtils.__Global.StringIsEmpty(S)) {
	            DT = SBUtils.__Global.EmptyDateTime();
	            return false;
	        }
	        try {
	            DT = SBUtils.__Global.ISO8601TimeToDateTime(S);
	            result = true;
	        } catch (Exception E) {
	            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
	                throw;
	            }
	            DT = SBUtils.__Global.EmptyDateTime();
	            result = false;
	        }
	        return result;
	    }


	    /// <summary>
	    /// Gives the full type name of Obj for use in messages, or SEmpty ("NULL") when Obj is
	    /// null.
	    /// </summary>
	    internal static string GetObjectClassName(object Obj) {
	        string result;
	        if (Obj == null) {
	            result = SEmpty;
	        } else {
	            result = Obj.GetType().FullName;
	        }
	        return result;
	    }

	    /// <summary>
	    /// A null Params counts as a real folder. For example, Where = sdlwFriendly gives true,
	    /// while sdlwShared or sdlwRecent gives false.
	    /// </summary>
	    internal static bool IsRealFolder(TElOneDriveListParams Params) {
	        bool result = Params == null || (
	            Params.Where == TSBOneDriveListWhere.sdlwID ||
	            Params.Where == TSBOneDriveListWhere.sdlwOwn ||
	            Params.Where == TSBOneDriveListWhere.sdlwFriendly
	        );
	        return result;
	    }
	}

/// <summary>
/// List options for a listing call. ALocale is the last constructor argument but is passed as the
/// base's second, after the object ID.
/// </summary>
internal class TElOneDriveListParams : TElOneDriveOperationParams 
{
    protected string FFilter;
    protected int FLimit;
    protected int FOffset;
    protected string FSortBy;
    protected string FSortOrder;

    /// <summary>
    /// Selects the list target read by the call. IsRealFolder uses it to tell folders from shared
    /// or recent views.
    /// </summary>
    protected TSBOneDriveListWhere FWhere;

    public TElOneDriveListParams(string AObjectID, TSBOneDriveListWhere AWhere, string AFilter,
        int ALimit, int AOffset, string ASortBy, string ASortOrder, string ALocale)
        : base(AObjectID, ALocale)
    {
        FFilter = AFilter;
        FLimit = ALimit;
        FOffset = AOffset;
        FSortBy = ASortBy;
        FSortOrder = ASortOrder;
        FWhere = AWhere;
    }

    /// <summary>
    /// Only the string fields are released. FWhere, FLimit and FOffset are value types and need no
    /// release.
    /// </summary>
    public override void Destroy() 
    {
        SBUtils.__Global.ReleaseString(ref FFilter);
        SBUtils.__Global.ReleaseString(ref FSortBy);
        SBUtils.__Global.ReleaseString(ref FSortOrder);

        base.Destroy();
    }
    
    public string Filter
    {
        get { return FFilter; }
    }

    public int Limit
    {
        get { return FLimit; }
    }

    public int Offset
    {
        get { return FOffset; }
    }

    public string SortBy
    {
        get { return FSortBy; }
    }

    public string SortOrder
    {
        get { return FSortOrder; }
    }

    public TSBOneDriveListWhere Where
    {
        get { return FWhere; }
    }
}

/// <summary>
/// Base parameters shared by operations: the object ID and the locale. Both are released in Destroy
/// before the base teardown.
/// </summary>
internal class TElOneDriveOperationParams : TSBDisposableBase
{
    protected internal string FObjectID;
    protected internal string FLocale;

    public TElOneDriveOperationParams(string AObjectID, string ALocale)
        : base()
    {
        FObjectID = AObjectID;
        FLocale = ALocale;
    }

    public override void Destroy() 
    {
        SBUtils.__Global.ReleaseString(ref FObjectID);
        SBUtils.__Global.ReleaseString(ref FLocale);

        base.Destroy();
    }

    public string ObjectID
    {
        get { return FObjectID; }
    }

    public string Locale
    {
        get { return FLocale; }
    }
}

}

namespace SBOneDriveDataStorageV1 {
    /// <summary>
    /// Empty subclass of __Global, so its constants and helpers can be reached through the Unit
    /// name.
    /// </summary>
    public class Unit : __Global {
        public Unit() {
        }
    }
}
