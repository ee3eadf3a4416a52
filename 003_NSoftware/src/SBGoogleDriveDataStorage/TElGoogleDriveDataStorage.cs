/*
 * Talks to Google Drive's REST interface through an HTTPS client component, and holds the OAuth
 * settings, upload tuning and progress state for the storage. Each Perform method calls
 * CheckTransport so the client writes into one shared MemoryStream, clears that buffer and sends
 * the request. Unless the body is empty and allowed, it then hands the buffer to
 * ParseServerResponse, which returns a JSON object the caller owns. The HTTP status comes back
 * unjudged; RaiseServerError turns a failed reply into an exception. Proxy streams report transfer
 * progress through handlers that share counters set by CreateProxyStream.
 */
using System;
using System.IO;

using SBSymbols;
using SBUtils;
using SBTypes;
using SBConstants;
using SBMIME;
using SBDataStorage;
using SBHTTPSClient;
using SBOAuth2;
using SBJSON;
using SBDumper;
using SBDataStorageUtils;
using SBStreams;

namespace SBGoogleDriveDataStorage
{
    using Dumper = SBDumper.__Global;
    using SBUtils = global::SBUtils.__Global;
    using SBStrUtils = global::SBStrUtils.__Global;
    using SBStreams = global::SBStreams.__Global;
    using SBBaseClasses = global::SBBaseClasses.__Global;

    /// <summary>
    /// Describes a client component to access Google Drive and similar storages.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
    {

        /// <summary>
        /// Bearer token state and OAuth client settings; CreateOAuthClient copies the client ID,
        /// secret and redirect URL into each new OAuth client it builds.
        /// </summary>
        protected internal string FAccessToken;
        protected internal DateTime FAccessTokenExpiresAt;
        /// <summary>
        /// SetChunkedUploadChunkSize only accepts a new value that is a multiple of 262144 bytes.
        /// </summary>
        protected internal long FChunkedUploadChunkSize;
        /// <summary>
        /// SetChunkedUploadThreshold keeps this at 262144 or more and not below the chunk size.
        /// </summary>
        protected internal long FChunkedUploadThreshold;
        protected internal string FClientID;
        protected internal string FClientSecret;
        /// <summary>
        /// Transport shared by every request; replace it only through SetHttpClient so the response
        /// buffer is detached and released.
        /// </summary>
        protected internal TElHTTPSClient FHttpClient;
        /// <summary>
        /// Response buffer owned by this storage, created lazily by CheckTransport and cleared
        /// before each request; ParseServerResponse empties it again after reading.
        /// </summary>
        protected internal MemoryStream FHttpOutput;
        protected internal TElOAuth2Client FOAuth;
        /// <summary>
        /// Progress counters shared by CreateProxyStream and the two proxy handlers, so only one
        /// proxied transfer is tracked at a time; a total of -1 means the size is not known until
        /// the download starts.
        /// </summary>
        protected internal long FProxyProcessed;
        protected internal TSBDataStorageProgressFunc FProxyProgressFunc;
        protected internal long FProxyTotal;
        protected internal bool FReadOnly;
        protected internal string FRedirectURL;
        protected internal string FRefreshToken;
        /// <summary>
        /// With gdrAppFolder, CreateOAuthClient asks for the narrow app-data scope, and that choice
        /// takes precedence over FReadOnly.
        /// </summary>
        protected internal TSBGoogleDriveRoot FRoot;
        protected internal bool FUpdateViewedDateOnWrite;
        /// <summary>
        /// When true, PerformPatch sends a real PATCH verb; otherwise it sends POST with a
        /// method-override header.
        /// </summary>
        protected internal bool FUsePatchMethod;
        protected internal TElGoogleDriveTeamDrives FTeamDrives;
        protected internal bool FUseTeamDrives;
        /// <summary>
        /// Must run before each request. A private MemoryStream is attached as the client's output
        /// stream, replacing any other, so that response parsing always has a buffer to read.
        /// </summary>
        protected internal void CheckTransport()
        {
            // Every request path relies on this check, so a missing transport fails with a clear
            // error instead of a null reference.
            if (FHttpClient == null)
                throw new EElGoogleDriveDataStorageError(129039, "The property TElGoogleDriveDataStorage.HTTPClient does not point to a transport component");
            // The client's output stream is reattached whenever something else replaced it, since
            // responses must land in FHttpOutput for the size checks and parsing.
            if (FHttpClient.OutputStream != FHttpOutput || FHttpOutput == null)
            {
                if (FHttpOutput == null)
                    FHttpOutput = new MemoryStream();
                FHttpClient.OutputStream = FHttpOutput;
            }
        }
        /// <summary>
        /// Returns a one-element parent list for a folder; a null folder maps to the literal "root"
        /// parent.
        /// </summary>
        protected internal string[] ConvertParent(TElGoogleDriveFolder AParent)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                if (AParent != null)
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", "AParent ID: " + AParent.ID);
                else
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", "AParent: NULL");
            }

            // The array always has exactly one slot, so callers get a single parent and never an
            // empty list.
            string[] result = default;
            SBUtils.SetLength(ref result, 1);
            if (AParent == null)
                result[0] = "root";
            else
                result[0] = AParent.ID;
            return result;
        }

        /// <summary>
        /// Same shape as the folder overload, but a null team drive yields an empty-string ID
        /// rather than "root".
        /// </summary>
        protected internal string[] ConvertParent(TElGoogleDriveTeamDrive AParent)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                if (AParent != null)
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", "AParent ID: " + AParent.ID);
                else
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParent", "AParent: NULL");
            }

            string[] result = default;
            SBUtils.SetLength(ref result, 1);
            if (AParent == null)
                result[0] = "";
            else
                result[0] = AParent.ID;
            return result;
        }

        /// <summary>
        /// Maps a JSON array of parent objects to their "id" strings in the same order; a null
        /// array gives a zero-length result rather than null.
        /// </summary>
        protected internal string[] ConvertParents(TElJsonArray Arr)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone && Arr != null)
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParents", "Arr: " + Arr.Write());
            int I;
            string[] result = default;
            if (Arr == null)
                SBUtils.SetLength(ref result, 0);
            else
            {
                // For example, an array of two objects whose ids are "a" and "b" gives ["a", "b"].
                SBUtils.SetLength(ref result, Arr.Length);
                var stop = Arr.Length - 1;
                for (I = 0; I <= stop; I++)
                    result[I] = Arr.GetObjectIfExists(I).GetStringValue("id");
            }

            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParents", "Result:");
                string[] Items = result;
                int Count;
                if (Items != null)
                    Count = Items.Length;
                else
                    Count = 0;
                var stop = Count - 1;
                for (I = 0; I <= stop; I++)
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ConvertParents", result[I]);
            }

            return result;
        }

        /// <summary>
        /// Chooses the object class from the "mimeType" value only; the fields of Data are not
        /// copied into the new object here.
        /// </summary>
        protected internal TElGoogleDriveDataStorageObject CreateDataObject(TElJsonObject Data)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", "Data: " + Data.Text);
            // A missing mimeType reads as an empty string, which matches neither test and so
            // produces a plain file.
            string Temp = Data.GetStringValue("mimeType", SBStrUtils.EmptyString);
            TElGoogleDriveDataStorageObject result;
            // The folder test must come before the prefix test, because the folder MIME type also
            // starts with the same "application/vnd.google-apps." prefix and would otherwise
            // become a document.
            if (SBStrUtils.StringEquals(Temp, "application/vnd.google-apps.folder"))
                result = new TElGoogleDriveFolder(this);
            else if (SBStrUtils.StringStartsWith(Temp, "application/vnd.google-apps."))
                result = new TElGoogleDocument(this);
            else
                result = new TElGoogleDriveFile(this);
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone && result != null)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", "Result ID: " + result.ID);
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", "Result Kind: " + result.Kind);
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CreateDataObject", "Result Parent: " + result.Parent);
            }

            return result;
        }

        /// <summary>
        /// Builds a fresh authorization-code OAuth client on each call, so later changes to the ID,
        /// secret, redirect URL, root or read-only flag only take effect in clients created
        /// afterwards.
        /// </summary>
        protected internal TElOAuth2Client CreateOAuthClient()
        {
            TElOAuth2Client result = new TElOAuth2Client();
            result.AuthURL = "https://accounts.google.com/o/oauth2/auth";
            result.ClientID = FClientID;
            result.ClientSecret = FClientSecret;
            result.GrantType = TSBOAuth2GrantType.oauthAuthorizationCode;
            // With no redirect URL configured, the out-of-band redirect is used, in which the user
            // copies the code by hand.
            if (SBStrUtils.StringIsEmpty(FRedirectURL))
                result.RedirectURL = "urn:ietf:wg:oauth:2.0:oob";
            else
                result.RedirectURL = FRedirectURL;
            // Scope is chosen in order: app folder root first, then read-only, and full drive
            // access only when neither applies.
            if (FRoot == TSBGoogleDriveRoot.gdrAppFolder)
                result.Scope = "https://www.googleapis.com/auth/drive.appdata";
            else if (FReadOnly)
                result.Scope = "https://www.googleapis.com/auth/drive.readonly";
            else
                result.Scope = "https://www.googleapis.com/auth/drive";
            result.TokenURL = "https://accounts.google.com/o/oauth2/token";
            // Parameters are not put in the URL, so the token request carries them in its body.
            result.UseURLParams = false;
            return result;
        }

        /// <summary>
        /// Wraps the stream so that progress is counted as data passes through it. In upload mode
        /// the HTTP client reads the source, so reads are counted; otherwise the client writes
        /// received data into it, so writes are counted.
        /// </summary>
        protected internal TElProxyStream CreateProxyStream(Stream Stream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc)
        {
            TElProxyStream result = new TElProxyStream(Stream);
            if (UploadMode)
                result.OnAfterRead += new TSBProxyStreamReadWriteEvent(HandleProxyAfterRead);
            else
                result.OnAfterWrite += new TSBProxyStreamReadWriteEvent(HandleProxyAfterWrite);
            // Resets the shared counters, so creating a second proxy stream restarts the count for
            // the first.
            FProxyProcessed = 0L;
            FProxyTotal = TotalBytes;
            FProxyProgressFunc = ProgressFunc;
            return result;
        }

        /// <summary>
        /// Returns the cancel flag rather than throwing, unlike ReportProgress; with no callback,
        /// the inherited DSDefaultProgressFunc decides.
        /// </summary>
        protected internal bool DoProgressCancel(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
        {
            bool result = default;
            result = false;
            if (ProgressFunc != null)
                ProgressFunc(Operation, Total, Current, null, ref result);
            else
                DSDefaultProgressFunc(Operation, Total, Current, null, ref result);
            return result;
        }

        /// <summary>
        /// Completes a resumable upload by sending an empty PUT to its session URL and loading the
        /// returned metadata into Obj.
        /// </summary>
        protected internal void FinishUploading(TElGoogleDriveFile Obj)
        {
            // Does nothing when the object already has an ID or no resumable session URL, so
            // calling it again after success is harmless.
            if (!SBStrUtils.StringIsEmpty(Obj.FID) || (SBStrUtils.StringIsEmpty(Obj.FResumableUploadUrl)))
                return;
            // Sets the output stream directly and empties it, because the chunk uploads may have
            // left the client writing elsewhere or left data in the buffer.
            FHttpClient.OutputStream = FHttpOutput;
            SBStreams.StreamClear(FHttpOutput);
            // Clears custom headers, content type and range fields left over from chunk requests,
            // so the empty PUT carries none of them.
            FHttpClient.RequestParameters.CustomHeaders.Clear();
            FHttpClient.RequestParameters.ContentType = SBStrUtils.EmptyString;
            FHttpClient.RequestParameters.ContentRangeStart = 0L;
            FHttpClient.RequestParameters.ContentRangeEnd = 0L;
            FHttpClient.RequestParameters.ContentRangeFullSize = 0L;
            int ProviderRes = FHttpClient.Put(Obj.ResumableUploadUrl, SBUtils.EmptyArray<byte>());
            // An empty body here is treated as a failed completion, and the server status and
            // reason phrase go into the exception.
            if (SBStreams.StreamSize(FHttpOutput) == 0L)
                throw new EElGoogleDriveDataStorageError(129075, FHttpClient.ServerStatusCode, "Failed to complete the resumable upload\r\nStatus: {0}; message: {1}", FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
            TElJsonObject Response = ParseServerResponse();
            // RaiseServerError always throws and frees Response, so the Load below runs only for
            // status 200 or 201.
            if (ProviderRes != 200 && ProviderRes != 201)
                RaiseServerError(ProviderRes, ref Response);
            try
            {
                Obj.Load(Response, false);
            }
            finally
            {
                object TempObj = Response;
                SBUtils.FreeAndNil(ref TempObj);
                Response = (TElJsonObject)TempObj;
            }

            // Clearing the session URL makes later calls take the early return at the top.
            Obj.FResumableUploadUrl = "";
        }

        /// <summary>
        /// Reports before adding Count, so each report lags one read behind; for example, reads of
        /// 100 and 50 bytes report 0, then 100, while the counter ends at 150.
        /// </summary>
        protected internal void HandleProxyAfterRead(object Sender, long Count)
        {
            ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
            FProxyProcessed += Count;
        }

        /// <summary>
        /// A total of -1 means the size was unknown when the stream was created. It is taken from
        /// the client's Content-Length on the first write, and a starting report of 0 is sent once.
        /// </summary>
        protected internal void HandleProxyAfterWrite(object Sender, long Count)
        {
            if (FProxyTotal == -1L)
            {
                // Example: Content-Length 1000 and writes of 400 then 600 report (1000, 0), (1000,
                // 400) and (1000, 1000).
                FProxyTotal = FHttpClient.ContentLength;
                if (FProxyProcessed == 0L)
                    ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0L);
            }
            FProxyProcessed += Count;
            ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
        }

        /// <summary>
        /// Never returns: it always throws, and the finally block frees Response and sets the
        /// caller's reference to null.
        /// </summary>
        protected internal void RaiseServerError(int HTTPCode, ref TElJsonObject Response)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "RaiseServerError", "HTTPCode: " + SBStrUtils.IntToStr(HTTPCode));
            // A null response gives one error; a body with no "error" object gives another; only a
            // proper error object becomes EElGoogleDriveServerError, which carries the server's
            // details.
            if (Response == null)
                throw new EElGoogleDriveDataStorageError(129066, HTTPCode, "Invalid server response received");
            try
            {
                var err = Response.GetValueIfExists("error");
                if (((err == null)) || (!(err is TElJsonObject)))
                    throw new EElGoogleDriveDataStorageError(129060, HTTPCode, "Invalid server response received");
                throw new EElGoogleDriveServerError(129072, HTTPCode, err as TElJsonObject);
            }
            finally
            {
                object TempObj = Response;
                SBUtils.FreeAndNil(ref TempObj);
                Response = (TElJsonObject)TempObj;
            }

        }

        /// <summary>
        /// Consumes FHttpOutput completely: it copies the bytes, clears the buffer and parses them
        /// as JSON. The returned object belongs to the caller, who must free it.
        /// </summary>
        protected internal TElJsonObject ParseServerResponse()
        {
            { var withSwitchVar = this;
                byte[] Data = default;
                TElJsonEntity TempVal;
                if (SBStreams.StreamSize(FHttpOutput) == 0L)
                    throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
                // The byte array is sized to the whole buffer, and the position is reset before
                // reading because the client leaves it at the end after writing.
                SBUtils.SetLength(ref Data, (int)SBStreams.StreamSize(FHttpOutput));
                try
                {
                    FHttpOutput.Position = 0L;
                    SBStreams.StreamRead(FHttpOutput, ref Data, 0, Data != null ? Data.Length : 0);
                    SBStreams.StreamClear(FHttpOutput);
                    try
                    {
                        TempVal = TElJsonEntity.Read(Data);
                    }
                    catch(Exception E)
                    {
                        // If the default handler claims the exception, it is rethrown unchanged;
                        // otherwise the parser message is wrapped in a storage error.
                        if (SBBaseClasses.DefaultExceptionHandler(E, withSwitchVar.InternalObjectID))
                            throw;
                        throw new EElGoogleDriveDataStorageError(129069, "Invalid server response received\r\n" + E.Message);
                    }

                }
                finally
                {
                    SBUtils.ReleaseArray(ref Data);
                }

                object TempObj;
                // Valid JSON that is not an object, such as an array or a bare value, is freed and
                // rejected, so callers can rely on getting a TElJsonObject.
                if (((TempVal == null)) || (!(TempVal is TElJsonObject)))
                {
                    TempObj = TempVal;
                    SBUtils.FreeAndNil(ref TempObj);
                    TempVal = (TElJsonEntity)TempObj;
                    throw new EElGoogleDriveDataStorageError(129069, "Invalid server response received");
                }
                TElJsonObject result = TempVal as TElJsonObject;
                if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone && result != null)
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "ParseServerResponse", "Result: " + result.Text);
                return result;
            }
        }

        /// <summary>
        /// Does nothing without a callback; if the callback sets Cancel, it throws, which aborts
        /// the upload or download that is running.
        /// </summary>
        protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
        {
            if (ProgressFunc != null)
            {
                bool Cancel = default;
                Cancel = false;
                ProgressFunc(Operation, Total, Current, null, ref Cancel);
                if (Cancel)
                    throw new EElGoogleDriveDataStorageError(129042, "Operation interrupted by user");
            }
        }

        /// <summary>
        /// Detaches the private buffer from the old client and frees it; CheckTransport creates a
        /// new one for the new client on the next request.
        /// </summary>
        protected internal void SetHttpClient(TElHTTPSClient Value)
        {
            if (FHttpClient != null)
            {
                if (FHttpClient.OutputStream == FHttpOutput)
                    FHttpClient.OutputStream = null;
                object TempObj = FHttpOutput;
                SBUtils.FreeAndNil(ref TempObj);
                FHttpOutput = (MemoryStream)TempObj;
            }
            FHttpClient = Value;
        }

        /// <summary>
        /// Example: 524288 passes, because 524288 AND 262143 is 0, while 300000 fails, because
        /// 300000 AND 262143 is 37856. Setting the value it already has skips the check.
        /// </summary>
        protected internal void SetChunkedUploadChunkSize(long Value)
        {
            if ((FChunkedUploadChunkSize != Value) && ((Value & (262144 - 1)) != 0))
                throw new EElGoogleDriveDataStorageError(129030, "Upload chunk size must be at least and a multiple of 262144 bytes (256KB)");
            FChunkedUploadChunkSize = Value;
        }

        /// <summary>
        /// Example: with a 524288-byte chunk size, a threshold of 262144 is rejected and one of
        /// 1048576 is accepted; setting the value it already has skips the check.
        /// </summary>
        protected internal void SetChunkedUploadThreshold(long Value)
        {
            if ((FChunkedUploadThreshold != Value) && (Value < 262144 || Value < FChunkedUploadChunkSize))
                throw new EElGoogleDriveDataStorageError(129030, "Chunked upload threshold must be at least 262144 bytes (256KB) and cannot be less then the chunk size");
            FChunkedUploadThreshold = Value;
        }
        protected internal int GetTeamDriveCount()
        {
            int result = FTeamDrives.Count;
            return result;
        }
        /// <summary>
        /// Sends DELETE and returns the HTTP status as it is. Response stays null when the body is
        /// empty and AllowEmptyResponse is true; otherwise an empty body throws.
        /// </summary>
        protected internal int PerformDelete(string Url, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", "Url: " + Url);
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", "AllowEmptyResponse: " + SBUtils.SBBoolToStr(AllowEmptyResponse));
            }

            { var withSwitchVar = this;
                withSwitchVar.CheckTransport();
                Response = null;
                SBStreams.StreamClear(FHttpOutput);
                int result;
                try
                {
                    result = FHttpClient.Delete(Url);
                }
                finally
                {
                    // IfMatch is cleared even if the request throws, so a precondition set for
                    // this one request does not carry over to the next.
                    FHttpClient.RequestParameters.IfMatch = SBStrUtils.EmptyString;
                }
                if (SBStreams.StreamSize(FHttpOutput) == 0L)
                {
                    if (AllowEmptyResponse)
                        return result;
                    throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
                }
                // Any non-empty body is parsed, whatever the status, so an error body reaches the
                // caller as Response for RaiseServerError to examine.
                Response = withSwitchVar.ParseServerResponse();
                if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                {
                    if (Response != null)
                        Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", "Response: " + Response.Text);
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformDelete", "Result: " + SBStrUtils.IntToStr(result));
                }
                return result;
            }
        }

        /// <summary>
        /// Same pattern as PerformDelete using GET: it clears the buffer, sends the request, then
        /// either returns on an allowed empty body or parses the reply.
        /// </summary>
        protected internal int PerformGet(string Url, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", "Url: " + Url);
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", "AllowEmptyResponse: " + SBUtils.SBBoolToStr(AllowEmptyResponse));
            }

            { var withSwitchVar = this;
                withSwitchVar.CheckTransport();
                Response = null;
                SBStreams.StreamClear(FHttpOutput);
                int result = FHttpClient.Get(Url);
                if (SBStreams.StreamSize(FHttpOutput) == 0L)
                {
                    if (AllowEmptyResponse)
                        return result;
                    throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
                }
                Response = withSwitchVar.ParseServerResponse();
                if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                {
                    if (Response != null)
                        Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", "Response: " + Response.Text);
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformGet", "Result: " + SBStrUtils.IntToStr(result));
                }
                return result;
            }
        }

        /// <summary>
        /// Serializes Changes into a temporary stream and sends it as JSON, either as a true PATCH
        /// or as a POST carrying an override header, depending on FUsePatchMethod.
        /// </summary>
        protected internal int PerformPatch(string Url, TElJsonObject Changes, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", "Url: " + Url);
                if (Changes != null)
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", "Changes: " + Changes.Text);
            }

            { var withSwitchVar = this;
                withSwitchVar.CheckTransport();
                MemoryStream Stream;
                // Index stays -1 unless the override header was added, so the finally block
                // removes only the header this call inserted.
                int Index = -1;
                int result = -1;
                Response = null;
                SBStreams.StreamClear(FHttpOutput);
                Stream = new MemoryStream();
                try
                {
                    Changes.Write(Stream);
                    SBStreams.SetStreamPosition(Stream, 0L);
                    FHttpClient.RequestParameters.ContentType = "application/json";
                    if (FUsePatchMethod)
                        result = FHttpClient.CustomRequest(Url, "PATCH", Stream, false);
                    else
                    {
                        Index = FHttpClient.RequestParameters.CustomHeaders.Add("X-HTTP-Method-Override: PATCH");
                        result = FHttpClient.Post(Url, Stream, false);
                    }
                }
                finally
                {
                    // Request settings are restored after every attempt, so the content type,
                    // IfMatch and override header do not leak into later requests.
                    FHttpClient.RequestParameters.ContentType = SBStrUtils.EmptyString;
                    FHttpClient.RequestParameters.IfMatch = SBStrUtils.EmptyString;
                    if (Index >= 0)
                        FHttpClient.RequestParameters.CustomHeaders.RemoveAt(Index);
                    object TempObj = Stream;
                    SBUtils.FreeAndNil(ref TempObj);
                    Stream = (MemoryStream)TempObj;
                }
                if (SBStreams.StreamSize(FHttpOutput) == 0L)
                {
                    if (AllowEmptyResponse)
                        return result;
                    throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
                }
                Response = withSwitchVar.ParseServerResponse();
                if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                {
                    if (Response != null)
                        Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", "Response: " + Response.Text);
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPatch", "Result: " + SBStrUtils.IntToStr(result));
                }
                return result;
            }
        }

        /// <summary>
        /// Posts an empty body; IfMatch is cleared afterwards just as in the other request methods.
        /// </summary>
        protected internal int PerformPost(string Url, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Url: " + Url);
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.SBBoolToStr(AllowEmptyResponse));
            }

            { var withSwitchVar = this;
                withSwitchVar.CheckTransport();
                Response = null;
                SBStreams.StreamClear(FHttpOutput);
                int result;
                try
                {
                    result = FHttpClient.Post(Url, "");
                }
                finally
                {
                    FHttpClient.RequestParameters.IfMatch = SBStrUtils.EmptyString;
                }
                if (SBStreams.StreamSize(FHttpOutput) == 0L)
                {
                    if (AllowEmptyResponse)
                        return result;
                    throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
                }
                Response = withSwitchVar.ParseServerResponse();
                if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                {
                    if (Response != null)
                        Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Response: " + Response.Text);
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Result: " + SBStrUtils.IntToStr(result));
                }
                return result;
            }
        }

        /// <summary>
        /// Posts Info as a JSON body; a null Info falls through to the empty-body overload, which
        /// does its own logging and transport check.
        /// </summary>
        protected internal int PerformPost(string Url, TElJsonObject Info, bool AllowEmptyResponse, out TElJsonObject Response)
        {
            if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
            {
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Url: " + Url);
                if (Info != null)
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Info: " + Info.Text);
                Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.SBBoolToStr(AllowEmptyResponse));
            }

            { var withSwitchVar = this;
                MemoryStream Stream;
                if (Info == null)
                    return withSwitchVar.PerformPost(Url, AllowEmptyResponse, out Response);
                withSwitchVar.CheckTransport();
                Response = null;
                SBStreams.StreamClear(FHttpOutput);
                Stream = new MemoryStream();
                int result;
                try
                {
                    // The stream is rewound after writing, because otherwise the client would
                    // start reading at its end and send nothing.
                    Info.Write(Stream);
                    SBStreams.SetStreamPosition(Stream, 0L);
                    FHttpClient.RequestParameters.ContentType = "application/json";
                    result = FHttpClient.Post(Url, Stream, false);
                }
                finally
                {
                    FHttpClient.RequestParameters.ContentType = SBStrUtils.EmptyString;
                    FHttpClient.RequestParameters.IfMatch = SBStrUtils.EmptyString;
                    object TempObj = Stream;
                    SBUtils.FreeAndNil(ref TempObj);
                    Stream = (MemoryStream)TempObj;
                }
                // An empty reply is returned as status only when allowed; otherwise it throws,
                // just as in the other Perform methods.
                if (SBStreams.StreamSize(FHttpOutput) == 0L)
                {
                    if (AllowEmptyResponse)
                        return result;
                    throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
                }
                Response = withSwitchVar.ParseServerResponse();
                if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperLevel.dlNone)
                {
                    if (Response != null)
                        Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Response: " + Response.Text);
                    Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Result: " + SBStrUtils.IntToStr(result));
                }
                return result;
            }
        }
    }
}
