/*
 * Runs a session against a cloud storage service and keeps a lazily loaded list of its user
 * groups. CompleteAuthorization finishes an OAuth2 exchange held in FOAuth by posting through the
 * shared HTTP client, then stores the tokens, frees FOAuth and turns the client's OAuth2 mode on.
 * The acquire, copy and list methods each build a parameter object naming the fields to fetch,
 * pass it to a DS* method, free it in a finally block, and write to the global dumper only when
 * one is set with a non-zero level. TElBoxGroups fills its list on first use and rebuilds it in
 * Refresh, reusing group objects whose IDs reappear.
 */
namespace SBBoxDataStorage {
internal static class BoxStorageUtils {
    /// <summary>
    /// Lets typed fields and locals be passed by ref to the global FreeAndNil, which takes an
    /// object reference; whatever that helper leaves in Temp is cast back and written to Obj.
    /// </summary>
    internal static void FreeAndNil<T>(ref T Obj) where T : class
    {
        object Temp = Obj;
        SBUtils.__Global.FreeAndNil(ref Temp);
        Obj = (T)Temp;
    }
}
public partial class TElBoxDataStorage : SBDataStorage.TElCustomDataStorage {
    /// <summary>
    /// Requires FOAuth to exist (error 129056 otherwise) and a non-empty code (129058), both
    /// checked before any allocation. FOAuth.Process is called twice: first on a synthetic request
    /// line carrying the code, which yields the request to post; then on the server's reply. On
    /// success the tokens are copied out and FOAuth is freed, so a second call fails with 129056
    /// until authorization is started again.
    /// </summary>
    public void CompleteAuthorization(string AuthorizationCode)
    {
        SBStringList.TElStringList requestLines;
        SBOAuth2.TElOAuth2Request request;
        byte[] response = null;
        // The log entry deliberately omits the code value itself.
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CompleteAuthorization", "AuthorizationCode: (hidden)");
        if (FOAuth == null)
            throw new EElBoxDataStorageError(129056, "Authorization not started; call StartAuthorization() method first");
        if (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode))
            throw new EElBoxDataStorageError(129058, "Authorization code must not be empty");
        CheckTransport();
        request = new SBOAuth2.TElOAuth2Request();
        try {
            requestLines = new SBStringList.TElStringList();
            try {
                // The code is URL-encoded and wrapped in a GET request line with a code query
                // parameter, the form in which FOAuth.Process receives it here along with an empty
                // body.
                requestLines.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthorizationCode) + " HTTP/1.1");
                // The placeholder request from the constructor is freed before the variable is
                // overwritten, so the outer finally only ever frees the object Process returned.
                BoxStorageUtils.FreeAndNil(ref request);
                request = FOAuth.Process(requestLines, SBUtils.__Global.EmptyArray());
            } finally {
                // The request lines are freed whether or not Process throws.
                BoxStorageUtils.FreeAndNil(ref requestLines);
            }
            // The headers produced by FOAuth are applied to this one post only; the inner finally
            // clears them, so later requests on the shared client do not carry them even if Post
            // throws.
            FHttpClient.RequestParameters.CustomHeaders.Assign(request.Header);
            // The output stream is emptied first so its size after the post equals just this
            // reply's body.
            SBStreams.__Global.StreamClear(FHttpOutput);
            try {
                FHttpClient.Post(request.URL, request.Body);
            } finally {
                FHttpClient.RequestParameters.CustomHeaders.Clear();
            }
            // The buffer is sized from the stream, cast to int; an empty reply leaves it
            // zero-length and skips the read below.
            SBUtils.__Global.SetLength(ref response, (int)SBStreams.__Global.StreamSize(FHttpOutput));
            if (((response != null) ? ((System.Array)response).Length : 0) > 0) {
                FHttpOutput.Position = 0;
                SBStreams.__Global.StreamRead(FHttpOutput, ref response, 0, (response != null) ? ((System.Array)response).Length : 0);
                // The stream is cleared again after reading so the reply body does not stay in the
                // shared output stream.
                SBStreams.__Global.StreamClear(FHttpOutput);
            }
            BoxStorageUtils.FreeAndNil(ref request);
            // The reply headers and body go back to FOAuth; any non-null request returned means
            // the exchange did not finish and is reported as error 129052.
            request = FOAuth.Process(FHttpClient.ResponseHeaders, response);
            if (request != null)
                throw new EElBoxDataStorageError(129052, "Authorization failed");
            // Reached only on success; if an error is thrown above, the finally block frees only
            // the request.
            SBUtils.__Global.ReleaseArray(ref response);
        } finally {
            BoxStorageUtils.FreeAndNil(ref request);
        }
        // A thrown error skips these lines, so a failed attempt leaves the previous token fields
        // unchanged and FOAuth still allocated, and the 129056 check does not block a retry.
        FAccessToken = FOAuth.AccessToken;
        FAccessTokenExpiresAt = FOAuth.ExpiresAt;
        FRefreshToken = FOAuth.RefreshToken;
        // The access token is stored as the HTTP client's password and OAuth2 mode is switched on
        // for the client.
        FHttpClient.RequestParameters.Password = FAccessToken;
        FHttpClient.UseOAuth2 = true;
        BoxStorageUtils.FreeAndNil(ref FOAuth);
    }
    /// <summary>
    /// Detaches and closes the HTTP client, frees any pending OAuth state and the output stream,
    /// and clears the access token and its expiry. FRefreshToken, ClientID, ClientSecret and
    /// RedirectURL are left as they are.
    /// </summary>
    public void CloseSession()
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CloseSession", "Closing session");
        // Skipped when no HTTP client has been set.
        if (FHttpClient != null) {
            // The client's output stream is detached before FHttpOutput is freed two lines below.
            FHttpClient.OutputStream = null;
            FHttpClient.Close(false);
        }
        BoxStorageUtils.FreeAndNil(ref FOAuth);
        BoxStorageUtils.FreeAndNil(ref FHttpOutput);
        FAccessToken = SBStrUtils.__Global.EmptyString;
        FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
    }
    /// <summary>
    /// Fetches a file by ID. The third argument lists the fields to request; the fourth argument is
    /// true only in the folder variants and the fifth only in the trashed variants. Because of the
    /// as cast, a returned object that is not a TElBoxFile yields null rather than an exception.
    /// </summary>
    public TElBoxFile AcquireFile(string ID)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "ID: " + ID);
        TElBoxAcquireParams parameters = new TElBoxAcquireParams(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", false, false);
        TElBoxFile result;
        try {
            result = DSAcquireObject(parameters) as TElBoxFile;
        } finally {
            // The parameter object is freed even when DSAcquireObject throws.
            BoxStorageUtils.FreeAndNil(ref parameters);
        }
        // Result details are logged only when the dumper is active, and a null result is logged
        // explicitly.
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
            if (result != null) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result ID: " + result.ID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result ETag: " + result.ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result Description: " + result.Description);
            } else {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFile", "Result: NULL");
            }
        }
        return result;
    }
    /// <summary>
    /// Same steps as AcquireFile with the folder field list, which asks for folder_upload_email,
    /// sync_state and has_collaborations instead of sha1, version_number and comment_count, and
    /// with the fourth argument set to true.
    /// </summary>
    public TElBoxFolder AcquireFolder(string ID)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "ID: " + ID);
        TElBoxAcquireParams parameters = new TElBoxAcquireParams(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", true, false);
        TElBoxFolder result;
        try {
            result = DSAcquireObject(parameters) as TElBoxFolder;
        } finally {
            BoxStorageUtils.FreeAndNil(ref parameters);
        }
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
            if (result != null) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result ID: " + result.ID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result ETag: " + result.ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result Description: " + result.Description);
            } else {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result: NULL");
            }
        }
        return result;
    }
    /// <summary>
    /// Uses the same field list as AcquireFile; only the last constructor flag differs, set to true
    /// here.
    /// </summary>
    public TElBoxFile AcquireTrashedFile(string ID)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "ID: " + ID);
        TElBoxAcquireParams parameters = new TElBoxAcquireParams(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", false, true);
        TElBoxFile result;
        try {
            result = DSAcquireObject(parameters) as TElBoxFile;
        } finally {
            BoxStorageUtils.FreeAndNil(ref parameters);
        }
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
            if (result != null) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result ID: " + result.ID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result ETag: " + result.ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result Description: " + result.Description);
            } else {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result: NULL");
            }
        }
        return result;
    }
    /// <summary>
    /// Uses the same field list and folder flag as AcquireFolder, with the last flag set to true.
    /// </summary>
    public TElBoxFolder AcquireTrashedFolder(string ID)
    {
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "ID: " + ID);
        TElBoxAcquireParams parameters = new TElBoxAcquireParams(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", true, true);
        TElBoxFolder result;
        try {
            result = DSAcquireObject(parameters) as TElBoxFolder;
        } finally {
            BoxStorageUtils.FreeAndNil(ref parameters);
        }
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
            if (result != null) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result ID: " + result.ID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result ETag: " + result.ETag);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result Description: " + result.Description);
            } else {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result: NULL");
            }
        }
        return result;
    }
    /// <summary>
    /// Keeps the current name by passing an empty NewName.
    /// </summary>
    public TElBoxDataStorageObject CopyObject(TElBoxDataStorageObject Obj, TElBoxFolder Destination)
    {
        TElBoxDataStorageObject result = CopyObject(Obj, Destination, SBStrUtils.__Global.EmptyString);
        return result;
    }
    /// <summary>
    /// Throws 129030 when Obj or Destination is null, before any logging dereferences them. The
    /// field list requested for the copy depends on whether Obj is a folder. The security handler
    /// starts as null and is passed by ref but not used afterwards.
    /// </summary>
    public TElBoxDataStorageObject CopyObject(TElBoxDataStorageObject Obj, TElBoxFolder Destination, string NewName)
    {
        TElBoxCopyParams parameters;
        SBDataStorage.TElCustomDataStorageSecurityHandler handler = null;
        if ((Obj == null) || (Destination == null))
            throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Obj ID: " + Obj.ID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Obj Description: " + Obj.Description);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Obj ParentID: " + Obj.ParentID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Destination ID: " + Destination.ID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Destination Description: " + Destination.Description);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "NewName: " + NewName);
        }
        // Only a TElBoxFolder gets the folder field list; every other object is treated as a file.
        if (Obj is TElBoxFolder)
            parameters = new TElBoxCopyParams(Destination.ID, NewName, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations");
        else
            parameters = new TElBoxCopyParams(Destination.ID, NewName, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count");
        TElBoxDataStorageObject result;
        try {
            result = DSCopyObject(Obj, parameters, ref handler, null) as TElBoxDataStorageObject;
        } finally {
            // The parameter object is freed even when the copy throws.
            BoxStorageUtils.FreeAndNil(ref parameters);
        }
        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0)) {
            if (result != null) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result ID: " + result.ID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result Description: " + result.Description);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result ParentID: " + result.ParentID);
            } else {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result: NULL");
            }
        }
        return result;
    }
    /// <summary>
    /// Requests the user "me" and returns null when UserGet returns null. On success the JSON is
    /// freed after loading and the caller owns the returned user; if Load throws, both the user and
    /// the JSON are freed before rethrowing.
    /// </summary>
    public TElBoxUser GetAccountInfo()
    {
        SBJSON.TElJsonObject response = UserGet("me", SBStrUtils.__Global.EmptyString, null);
        TElBoxUser user;
        if (response == null) {
            user = null;
        } else {
            user = new TElBoxUser(this);
            try {
                user.Load(response, false);
                BoxStorageUtils.FreeAndNil(ref response);
            } catch (System.Exception ) {
                BoxStorageUtils.FreeAndNil(ref user);
                BoxStorageUtils.FreeAndNil(ref response);
                throw;
            }
        }
        return user;
    }
    /// <summary>
    /// Lists the "trash" location into Objects. The single field list merges file fields (sha1,
    /// version_number) with folder fields (sync_state, has_collaborations) because both kinds can
    /// appear; both numeric arguments are passed as 0.
    /// </summary>
    public void ListTrashed(SBDataStorage.TElDataStorageObjectList Objects)
    {
        TElBoxListParams parameters = new TElBoxListParams("trash", "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,item_status,folder_upload_email,version_number,comment_count,sync_state,has_collaborations", 0, 0);
        try {
            DSList(parameters, Objects);
        } finally {
            BoxStorageUtils.FreeAndNil(ref parameters);
        }
    }
    /// <summary>
    /// Chooses the folder or file purge by Obj's runtime type and sends its ETag along with its ID;
    /// Obj is passed by ref but is not reassigned here.
    /// </summary>
    public void PurgeObject(ref TElBoxDataStorageObject Obj)
    {
        if (Obj is TElBoxFolder) {
            FolderPurge(Obj.ID, Obj.ETag);
        } else {
            FilePurge(Obj.ID, Obj.ETag);
        }
    }
    /// <summary>
    /// Restores to the object's original location under its current name: no parent and an empty
    /// name.
    /// </summary>
    public void RestoreObject(TElBoxDataStorageObject Obj)
    {
        RestoreObject(Obj, null, SBStrUtils.__Global.EmptyString);
    }
    /// <summary>
    /// A null NewParent becomes an empty parent ID. The call is chosen by Obj's runtime type, and
    /// Obj is passed on as the last argument.
    /// </summary>
    public void RestoreObject(TElBoxDataStorageObject Obj, TElBoxFolder NewParent, string NewName)
    {
        string parentID;
        if (NewParent == null) {
            parentID = SBStrUtils.__Global.EmptyString;
        } else {
            parentID = NewParent.ID;
        }
        if (Obj is TElBoxFolder) {
            FolderRestore(Obj.ID, parentID, NewName, Obj);
        } else {
            FileRestore(Obj.ID, parentID, NewName, Obj);
        }
    }
    /// <summary>
    /// Set by CompleteAuthorization and cleared to empty by CloseSession.
    /// </summary>
    public string AccessToken { get {
        return FAccessToken;
    } }
    /// <summary>
    /// Set from FOAuth.ExpiresAt on successful authorization and reset by CloseSession.
    /// </summary>
    public System.DateTime AccessTokenExpiration { get {
        return FAccessTokenExpiresAt;
    } }
    public TElBoxGroups Groups { get {
        return FGroups;
    } }
    public TElBoxUsers Users { get {
        return FUsers;
    } }
    public string ClientID { get {
        return FClientID;
    } set {
        FClientID = value;
    } }
    public string ClientSecret { get {
        return FClientSecret;
    } set {
        FClientSecret = value;
    } }
    /// <summary>
    /// Assignment goes through SetHttpClient instead of writing the field directly.
    /// </summary>
    public SBHTTPSClient.TElHTTPSClient HTTPClient { get {
        return FHttpClient;
    } set {
        SetHttpClient(value);
    } }
    public override bool PassthroughMode { get {
        return FPassthroughMode;
    } set {
        FPassthroughMode = value;
    } }
    public string RedirectURL { get {
        return FRedirectURL;
    } set {
        FRedirectURL = value;
    } }
    /// <summary>
    /// Overwritten by CompleteAuthorization on success; CloseSession does not clear it.
    /// </summary>
    public string RefreshToken { get {
        return FRefreshToken;
    } set {
        FRefreshToken = value;
    } }
    public bool UseETags { get {
        return FUseETags;
    } set {
        FUseETags = value;
    } }
} // TElBoxDataStorage
/// <summary>
/// Owns the TElBoxGroup objects in FList and frees them on Clear and Destroy. A null FList means
/// the groups have never been loaded: Count and the indexer then call Refresh, which contacts the
/// server through the storage object.
/// </summary>
public class TElBoxGroups : SBBaseClasses.TSBDisposableBase {
    /// <summary>
    /// Null means not loaded yet; an empty list means loaded with no groups, and the two states are
    /// handled differently.
    /// </summary>
    protected internal SBLists.ArrayList FList;
    protected internal TElBoxDataStorage FStorage;
    /// <summary>
    /// Frees every group and empties the list but keeps FList allocated, so later Count calls do
    /// not trigger another Refresh.
    /// </summary>
    protected internal void Clear()
    {
        if ((FList == null) || (FList.Count == 0)) {
            return;
        }
        int index;
        TElBoxGroup group;
        {
            int stop = FList.Count - 1;
            index = 0;
            if (index <= stop)
                do {
                group = FList[index] as TElBoxGroup;
                if (group != null) {
                    // The slot is nulled before the group is freed, so the list never references a
                    // freed object.
                    FList[index] = null;
                    BoxStorageUtils.FreeAndNil(ref group);
                }
                ++index;
            } while (!(index == stop + 1));
        }
        FList.Clear();
    }
    /// <summary>
    /// Loads the list on first access; after that it only counts what is cached.
    /// </summary>
    protected internal int GetCount()
    {
        if (FList == null)
            Refresh();
        int result = FList.Count;
        return result;
    }
    /// <summary>
    /// Also loads on first access; an entry that is not a TElBoxGroup comes back as null.
    /// </summary>
    protected internal TElBoxGroup GetItem(int Index)
    {
        if (FList == null)
            Refresh();
        TElBoxGroup result = FList[Index] as TElBoxGroup;
        return result;
    }
    /// <summary>
    /// Throws 129043 when the collection has no storage, before any server request is made.
    /// </summary>
    protected internal TElBoxDataStorage GetStorage()
    {
        if (FStorage == null)
            throw new EElBoxDataStorageError(129043, "Box data storage not found");
        TElBoxDataStorage result = FStorage;
        return result;
    }
    /// <summary>
    /// Only unlinks the group from the list; it does not free it.
    /// </summary>
    protected internal void Remove(TElBoxGroup Group)
    {
        if (FList != null)
            FList.Remove(Group);
    }
    /// <summary>
    /// FList starts null so the first Count or indexer access triggers Refresh.
    /// </summary>
    public TElBoxGroups(TElBoxDataStorage AStorage) : base()
    {
        FStorage = AStorage;
        FList = null;
    }
    /// <summary>
    /// Frees the groups and the list, but only drops the storage reference; the storage is not
    /// owned.
    /// </summary>
    public override void Destroy()
    {
        Clear();
        BoxStorageUtils.FreeAndNil(ref FList);
        FStorage = null;
        base.Destroy();
    }
    /// <summary>
    /// Creates a group on the server with a JSON body holding only its name, loads the reply into a
    /// new object and appends it. If FList was still null it is created here, so later Count calls
    /// skip Refresh and show only the groups added so far.
    /// </summary>
    public TElBoxGroup Add(string Name)
    {
        SBJSON.TElJsonObject request = new SBJSON.TElJsonObject();
        try {
            request.SetStringValue("name", Name);
            SBJSON.TElJsonObject response = GetStorage().GroupCreate(request, SBStrUtils.__Global.EmptyString);
            TElBoxGroup group = new TElBoxGroup(FStorage);
            try {
                group.Load(response, false);
                if (FList == null) {
                    FList = new SBLists.ArrayList();
                }
                FList.Add(group);
            } catch (System.Exception ) {
                // A group that fails to load or be added is freed before the error is rethrown.
                BoxStorageUtils.FreeAndNil(ref group);
                throw;
            }
            return group;
        } finally {
            BoxStorageUtils.FreeAndNil(ref request);
        }
    }
    /// <summary>
    /// Linear scan returning the first group with a matching ID, or -1 when the list is null, empty
    /// or has no match; it never triggers Refresh. Null slots are skipped, which matters during
    /// Refresh.
    /// </summary>
    public int IndexOf(string ID)
    {
        if (FList != null && !(FList.Count == 0)) {
            int index;
            {
                int stop = FList.Count - 1;
                index = 0;
                if (index <= stop)
                    do {
                    TElBoxGroup group = (FList[index] as TElBoxGroup);
                    if (group != null && SBStrUtils.__Global.StringEquals((FList[index] as TElBoxGroup).ID, ID)) {
                        return index;
                    }
                    ++index;
                } while (!(index == stop + 1));
            }
        }
        return -1;
    }
    /// <summary>
    /// Matches by reference; returns -1 while the list has not been loaded.
    /// </summary>
    public int IndexOf(TElBoxGroup Group)
    {
        int result;
        if (FList == null) {
            result = -1;
        } else {
            result = FList.IndexOf(Group);
        }
        return result;
    }
    /// <summary>
    /// Requires an entries array in the reply, otherwise 129069. Entries that are not objects,
    /// whose type is not "group" or whose id is empty are skipped. Existing groups are reloaded and
    /// moved to the new list, and their old slots nulled; new IDs get new objects. Clear then frees
    /// whatever is left. Example: cached [A, B], reply [A, C] gives A reloaded, C created, B freed,
    /// FList = [A, C].
    /// </summary>
    public void Refresh()
    {
        SBJSON.TElJsonObject response = GetStorage().GroupList(SBStrUtils.__Global.EmptyString);
        try {
            SBJSON.TElJsonArray entries = response.GetArrayIfExists("entries");
            if (entries == null) {
                throw new EElBoxDataStorageError(129069, "Invalid server response received");
            }
            // An empty reply with a loaded list just empties it; if FList was null, the loop below
            // still runs and produces an empty list.
            if ((FList != null) && entries.Length == 0) {
                Clear();
                return;
            }
            SBLists.ArrayList newList = new SBLists.ArrayList();
            // Capacity is preset to the entry count; skipped entries leave it larger than the
            // final count.
            newList.Capacity = entries.Length;
            for (int index = 0; index < entries.Length; index++) {
                SBJSON.TElJsonObject entry = entries.GetObjectIfExists(index);
                if (entry == null) {
                    continue;
                }
                string value = entry.GetStringValue("type", SBStrUtils.__Global.EmptyString);
                if (!SBStrUtils.__Global.StringEquals(value, "group")) {
                    continue;
                }
                value = entry.GetStringValue("id", SBStrUtils.__Global.EmptyString);
                if (SBStrUtils.__Global.StringIsEmpty(value)) {
                    continue;
                }
                int existing;
                // With no cached list, every entry counts as new.
                if (FList == null) {
                    existing = -1;
                } else {
                    existing = IndexOf(value);
                }
                TElBoxGroup group;
                if (existing < 0) {
                    group = new TElBoxGroup(FStorage);
                    try {
                        group.Load(entry, false);
                    } catch (System.Exception E) {
                        // DefaultExceptionHandler decides whether the load error propagates;
                        // otherwise the new group is freed and the entry is skipped.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
                            throw;
                        }
                        BoxStorageUtils.FreeAndNil(ref group);
                        continue;
                    }
                } else {
                    group = FList[existing] as TElBoxGroup;
                    // Nulling the slot keeps Clear below from freeing the reused group, and keeps
                    // IndexOf from matching it again if the ID appears twice in the reply.
                    FList[existing] = null;
                    try {
                        // The second argument is true only when reloading an existing object,
                        // false for new ones.
                        group.Load(entry, true);
                    } catch (System.Exception E) {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
                            throw;
                        }
                        // A reused group whose reload fails is freed here; its slot is already
                        // null, so Clear will not free it again.
                        BoxStorageUtils.FreeAndNil(ref group);
                        continue;
                    }
                }
                newList.Add(group);
            }
            // Only groups missing from the reply remain in the old list, so this frees exactly the
            // stale ones.
            Clear();
            BoxStorageUtils.FreeAndNil(ref FList);
            FList = newList;
        } finally {
            // The response is freed on every path, including thrown errors.
            BoxStorageUtils.FreeAndNil(ref response);
        }
    }
    /// <summary>
    /// Reading Count may trigger a server round trip on first access.
    /// </summary>
    public int Count { get {
        return GetCount();
    } }
    /// <summary>
    /// Reading by index may trigger Refresh on first access.
    /// </summary>
    public TElBoxGroup this[int Index] { get {
        return GetItem(Index);
    } }
} // TElBoxGroups
} // SBBoxDataStorage
