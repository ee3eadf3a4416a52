/*
 * Implements a Dropbox-backed data storage on top of an HTTPS client by posting to Dropbox API v2
 * endpoints and turning the replies into JSON entities, file-system objects and account records.
 * Plain RPC calls go through PerformPost, which sends a JSON body. Content calls go through
 * PerformContentPost, which puts the JSON arguments in a header and streams the payload. Replies
 * land in an internal memory buffer attached by CheckTransport and are decoded by ParseResponse,
 * LoadResponseText or ExtractAPIResult. Proxy streams report transfer progress through instance
 * fields that CreateProxyStream resets, so those counters follow only the most recently created
 * proxy.
 */
using System;
using System.IO;
using SBUtils;
using SBJSON;
using SBStringList;
using SBOAuth2;
using SBDataStorage;
using SBDataStorageUtils;
using SBHTTPSClient;
using SBStrUtils;
using SBSocketClient;
using SBStreams;
using SBDumper;

#pragma warning disable 1573, 1591, 0219, 0168

namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage : TElCustomDataStorage
	{
	
		// Protected declarations
	
		protected internal string FAccessToken;
        protected internal DateTime FAccessTokenExpiresAt;
        protected internal TElDropboxAccountInfo FAccountInfo;
        protected internal string FClientID;
        protected internal string FClientSecret;
        protected internal TElHTTPSClient FHttpClient;
        /// <summary>
        /// Buffer that owns the captured response bodies. CheckTransport creates it lazily and
        /// attaches it as the client's output stream, and SetHttpClient frees it when the client is
        /// replaced.
        /// </summary>
        protected internal MemoryStream FHttpOutput;
        protected internal TElOAuth2Client FOAuth;
        protected internal string FRedirectUrl;
        protected internal long FSpaceAllocated;
        protected internal long FSpaceUsed;
        protected internal long FSpaceUsedByTeam;
        protected internal bool FLiberalMode;

        /// <summary>
        /// Bytes counted so far by the current proxy stream. CreateProxyStream sets it to zero, and
        /// the proxy handlers add to it.
        /// </summary>
        protected internal long FProxyProcessed;
        /// <summary>
        /// Expected total for the current proxy transfer. A value of -1 means unknown, and
        /// HandleProxyAfterWrite then takes it from the response content length on the first write.
        /// </summary>
        protected internal long FProxyTotal;
        protected internal TSBDataStorageProgressFunc FProxyCurrProgressFunc;

        protected internal TSBDropboxMetadataLocation FMetadataLocation;
        protected internal string FMetadataExtension;
        protected internal string FMetadataDirName;
        protected internal long FChunkedUploadThreshold;
        protected internal long FChunkedUploadChunkSize;
        protected internal int FAsyncOperationTimeout;
        protected internal bool FPickMetadataOnList;
        protected internal bool FHideMetadataObjects;

        /// <summary>
        /// Fetches the current account once and caches it. FAccountInfo is null when
        /// UsersGetCurrentAccount is called, so a new object is created there, and later calls
        /// return the same instance without a request. If the fetch throws, the field stays null
        /// and the next call tries again.
        /// </summary>
        protected internal TElDropboxAccountInfo GetAccountInfo()
        {
            if (FAccountInfo == null)
            {
                FAccountInfo = UsersGetCurrentAccount(FAccountInfo);
            }
            TElDropboxAccountInfo result = FAccountInfo;
            return result;
        }

        /// <summary>
        /// Detaches the internal buffer from the old client before freeing it, so the old client is
        /// not left writing into a freed stream. The next CheckTransport then builds a fresh buffer
        /// for the new client.
        /// </summary>
        protected internal void SetHttpClient(TElHTTPSClient Value)
        {
            if (FHttpClient != null)
            {
                if (object.ReferenceEquals(FHttpClient.OutputStream, FHttpOutput))
                {
                    FHttpClient.OutputStream = null;
                }
                object tempFHttpOutput = FHttpOutput;
                SBUtils.__Global.FreeAndNil(ref tempFHttpOutput);
                FHttpOutput = (MemoryStream)tempFHttpOutput;
            }
            FHttpClient = Value;
            if (FHttpClient != null)
            {
            }
        }

        /// <summary>
        /// Must run before every request. It throws when no client is set and makes sure responses
        /// are captured in FHttpOutput, where the parsing methods read them.
        /// </summary>
        protected internal void CheckTransport()
        {
            if (FHttpClient == null)
            {
                throw new EElDropboxDataStorageError(129039, "TElDropboxDataStorage.HTTPClient property does not point to a transport component");
            }
            // If the internal buffer is not the client's output stream, it is attached in place of
            // any other; if it is already attached it is emptied so the next response is not
            // appended to the previous one.
            if (FHttpClient.OutputStream != FHttpOutput || FHttpOutput == null)
            {
                if (FHttpOutput == null)
                {
                    // Recreated here after SetHttpClient has freed it, or on first use.
                    FHttpOutput = new MemoryStream();
                }
                FHttpClient.OutputStream = FHttpOutput;
            }
            else if (object.ReferenceEquals(FHttpClient.OutputStream, FHttpOutput))
            {
                SBStreams.__Global.StreamClear(FHttpOutput);
            }
        }

        /// <summary>
        /// Sends a POST and returns the parsed JSON reply, or null when the reply is empty or not
        /// JSON and AllowEmptyResponse permits that. An ExpectedStatus of 0 accepts any status
        /// code. The caller owns the returned entity.
        /// </summary>
        protected internal TElJsonEntity PerformPost(string Url, TElJsonObject Data, string DataType, int ExpectedStatus, bool AllowEmptyResponse)
        {
            string s;
            byte[] Buffer = null;
            TElJsonEntity Result;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "Url: " + Url);
                if (Data != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "Data: " + Data.Text);
                }
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "DataType: " + DataType);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "ExpectedStatus: " + SBStrUtils.__Global.IntToStr(ExpectedStatus));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }
            this.CheckTransport();
            // Clears the custom headers so that a Dropbox-API-Arg header or other headers left by
            // PerformContentPost are not sent again with this request.
            FHttpClient.RequestParameters.CustomHeaders.Clear();
            // The content type is set only when one is given. UsersGetCurrentAccount passes an
            // empty type and null data, so it posts an empty body with no explicit type.
            if (!SBStrUtils.__Global.StringIsEmpty(DataType))
            {
                FHttpClient.RequestParameters.ContentType = DataType;
            }
            try
            {
                if (Data == null)
                {
                    FHttpClient.Post(Url, "");
                }
                else
                {
                    SBUtils.__Global.SetLength(ref Buffer, 0);
                    // Serializes the JSON into the byte buffer from offset 0. The inner finally
                    // releases the buffer whether or not the post succeeds.
                    Data.Write(ref Buffer, 0);
                    try
                    {
                        FHttpClient.Post(Url, Buffer);
                    }
                    finally
                    {
                        SBUtils.__Global.ReleaseArray(ref Buffer);
                    }
                }
            }
            finally
            {
                // Resets the content type even when the post throws, so the next request does not
                // inherit it.
                FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
            }
            // The reply is parsed before the status check so that an error can carry the server's
            // JSON description.
            Result = this.ParseResponse();
            if ((ExpectedStatus != 0) && (FHttpClient.ServerStatusCode != ExpectedStatus))
            {
                // When the error body is not JSON, the plain-text body (if any) is used for the
                // exception instead.
                if (Result == null)
                {
                    s = this.LoadResponseText();
                    throw new EElDropboxServerError(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, s);
                }
                // The parsed entity is released in the finally block as the exception leaves, so
                // the caller never receives it.
                try
                {
                    throw new EElDropboxServerError(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, Result);
                }
                finally
                {
                    object tempResult = Result;
                    SBUtils.__Global.FreeAndNil(ref tempResult);
                    Result = (TElJsonEntity)tempResult;
                }
            }
            // A null result covers an empty body, a non-JSON content type and an unparseable body
            // alike. All three are errors unless the caller allows an empty reply.
            if ((Result == null) && (!AllowEmptyResponse))
            {
                throw new EElDropboxServerError(129060, "Unexpected empty response received");
            }
            if ((Result != null) && (SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformPost", "Result: " + Result.Write());
            }
            return Result;
        }

        /// <summary>
        /// Content-endpoint variant of PerformPost. Data is sent as a Dropbox-API-Arg header and
        /// RequestStream as the body. With a ResponseStream, the body is written there and the JSON
        /// result is taken from the Dropbox-API-Result header. Without one, the body is captured in
        /// the internal buffer and parsed as JSON.
        /// </summary>
        protected internal TElJsonEntity PerformContentPost(string Url, TElJsonObject Data, TElStringList AdditionalParameters, int[] ExpectedStatuses, Stream RequestStream, Stream ResponseStream)
        {
            string s, s2;
            byte[] Buffer = null;
            int I;
            bool Fail = false;
            bool R = false;
            TElJsonEntity Result;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "Url: " + Url);
                if (Data != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "Data: " + Data.Text);
                }
                if (AdditionalParameters != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "AdditionalParameters:");
                    for (int i = 0, _end_ = AdditionalParameters.Count - 1; i <= _end_; i++)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", AdditionalParameters[i]);
                    }
                }
                if ((ExpectedStatuses != null ? ExpectedStatuses.Length : 0) > 0)
                {
                    // Builds a comma-separated list for the log, for example {200, 409} gives
                    // "ExpectedStatuses: 200, 409".
                    s = "ExpectedStatuses: ";
                    if (ExpectedStatuses != null)
                    {
                        for (I = 0; I < ExpectedStatuses.Length - 1; I++)
                        {
                            s = s + SBStrUtils.__Global.IntToStr(ExpectedStatuses[I]) + ", ";
                        }
                    }
                    s = s + SBStrUtils.__Global.IntToStr(ExpectedStatuses[((ExpectedStatuses != null) ? ExpectedStatuses.Length : 0) - 1]);
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", s);
                }
                if (RequestStream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "RequestStream:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", RequestStream);
                }
            }
            this.CheckTransport();
            try
            {
                // Fail here means only that no response stream was supplied, so the reply body
                // goes to the internal buffer. It does not signal an error.
                Fail = ResponseStream == null;
                try
                {
                    FHttpClient.RequestParameters.CustomHeaders.Clear();
                    if (AdditionalParameters != null)
                    {
                        // Assign replaces the header list with the caller's entries, each a
                        // complete header line of the same form as the one added below.
                        FHttpClient.RequestParameters.CustomHeaders.Assign(AdditionalParameters);
                    }
                    if (Data != null)
                    {
                        SBUtils.__Global.SetLength(ref Buffer, 0);
                        Data.Write(ref Buffer, 0);
                        // The serialized JSON is turned back into a string so it can travel as a
                        // single header value.
                        s2 = SBStrUtils.__Global.UTF8ToStr(Buffer);
                        SBUtils.__Global.ReleaseArray(ref Buffer);
                        FHttpClient.RequestParameters.CustomHeaders.Add("Dropbox-API-Arg: " + s2);
                        SBUtils.__Global.ReleaseString(ref s2);
                    }
                    if (!Fail)
                    {
                        // Redirects the reply body to the caller's stream for this request only.
                        // The finally block sets OutputStream to null, and the next CheckTransport
                        // then reattaches the internal buffer because the two no longer match.
                        FHttpClient.OutputStream = ResponseStream;
                    }
                    if (RequestStream == null)
                    {
                        FHttpClient.Post(Url, "");
                    }
                    else
                    {
                        FHttpClient.Post(Url, RequestStream, false);
                    }
                }
                finally
                {
                    if (!Fail)
                    {
                        FHttpClient.OutputStream = null;
                    }
                    FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
                }
            }
            catch (Exception E)
            {
                // A lost connection is ignored only when a 2xx status was already received. For
                // example, status 200 followed by a socket drop goes on to result extraction,
                // while the same drop after a 409, or any other exception, is rethrown.
                if (!((E is EElSocketClientConnectionLostError)
                        && (FHttpClient.ServerStatusCode >= 200
                             && FHttpClient.ServerStatusCode < 300)))
                    throw;
            }
            // Chooses where the JSON result comes from. It is the buffered body when no response
            // stream was given, and the Dropbox-API-Result header when one was.
            if (Fail)
            {
                Result = this.ParseResponse();
            }
            else
            {
                Result = this.ExtractAPIResult();
            }
            // A null or empty status list accepts any status. Otherwise the status must match one
            // entry, so for {200, 206} a 206 passes and a 409 raises a server error.
            if ((ExpectedStatuses != null ? ExpectedStatuses.Length : 0) > 0)
            {
                R = false;
            }
            else
            {
                R = true;
            }
            if (ExpectedStatuses != null)
            {
                for (I = 0; I < ExpectedStatuses.Length; I++)
                {
                    if (FHttpClient.ServerStatusCode == ExpectedStatuses[I])
                    {
                        R = true;
                        break;
                    }
                }
            }
            if (!R)
            {
                // As in PerformPost, the result entity is freed while the exception propagates.
                try
                {
                    throw new EElDropboxServerError(FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase, Result);
                }
                finally
                {
                    object tempResult = Result;
                    SBUtils.__Global.FreeAndNil(ref tempResult);
                    Result = (TElJsonEntity)tempResult;
                }
            }
            else
            {
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
                {
                    if (ResponseStream != null)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "ResponseStream:");
                        SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", ResponseStream);
                    }
                    if (Result != null)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "PerformContentPost", "Result: " + Result.Write());
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Decodes the captured body as JSON. It returns null when the buffer is empty or when a
        /// Content-Type header is present and differs from application/json. A missing header still
        /// lets the body be parsed.
        /// </summary>
        protected internal TElJsonEntity ParseResponse()
        {
            byte[] TempData;
            string S;
            TElJsonEntity Result = null;
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                return Result;
            }
            S = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");
            if ((!SBStrUtils.__Global.StringIsEmpty(S)) && (!SBStrUtils.__Global.StringEquals(S, "application/json", true)))
            {
                return Result;
            }
            TempData = SBStreams.__Global.StreamReadAll(FHttpOutput);
            try
            {
                // A body that fails to parse is logged and turned into null rather than an
                // exception, leaving the decision to the caller's AllowEmptyResponse or status
                // checks.
                Result = TElJsonEntity.Read(TempData);
            }
            catch (Exception E)
            {
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
                {
                    SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ParseResponse", E);
                }
                Result = null;
            }
            SBUtils.__Global.ReleaseArray(ref TempData);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ParseResponse", "Result: " + Result.Write());
            }
            return Result;
        }

        /// <summary>
        /// Returns the captured body as a UTF-8 string, or an empty string when the buffer is empty
        /// or the content type is something other than text/plain.
        /// </summary>
        protected internal string LoadResponseText()
        {
            byte[] TempData;
            string S;
            int Index;
            string Result = SBStrUtils.__Global.EmptyString;
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
            {
                return Result;
            }
            S = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Content-Type");
            // Drops parameters after the first semicolon, for example "text/plain; charset=utf-8"
            // becomes "text/plain", before comparing.
            Index = SBStrUtils.__Global.StringIndexOf(S, ';');
            if (Index >= 0)
            {
                S = SBStrUtils.__Global.StringRemove(S, Index);
            }
            if ((!SBStrUtils.__Global.StringIsEmpty(S)) && (!SBStrUtils.__Global.StringEquals(S, "text/plain", true)))
            {
                return Result;
            }
            TempData = SBStreams.__Global.StreamReadAll(FHttpOutput);
            Result = SBStrUtils.__Global.UTF8ToStr(TempData);
            SBUtils.__Global.ReleaseArray(ref TempData);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "LoadResponseText", "Result: " + Result);
            }
            return Result;
        }

        /// <summary>
        /// Reads the JSON result of a content call from the Dropbox-API-Result response header
        /// rather than the body, because the body went to the caller's stream. A parse failure is
        /// logged and yields null.
        /// </summary>
        protected internal TElJsonEntity ExtractAPIResult()
        {
            byte[] TempData;
            TElJsonEntity Result;
            string s = FHttpClient.GetHeaderByName(FHttpClient.ResponseHeaders, "Dropbox-API-Result");
            TempData = SBStrUtils.__Global.StrToUTF8(s);
            try
            {
                Result = TElJsonEntity.Read(TempData);
            }
            catch (Exception E)
            {
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
                {
                    SBDumper.__Global.Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ExtractAPIResult", E);
                }
                Result = null;
            }
            SBUtils.__Global.ReleaseArray(ref TempData);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "ExtractAPIResult", "Result: " + Result.Write());
            }
            return Result;
        }

        /// <summary>
        /// Builds a file, folder or deleted-object wrapper from a metadata JSON object, chosen by
        /// its ".tag" value. A non-object or any other tag raises an error. The caller owns the
        /// returned object.
        /// </summary>
        protected internal TElDropboxDataStorageFileSystemObject CreateFileSystemObjectFromMetadataJSON(TElJsonEntity Metadata)
        {
            string TypeTag;
            TElJsonObject m;
            TElDropboxDataStorageFileSystemObject Result;
            if (!(Metadata is TElJsonObject))
            {
                throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
            }
            m = Metadata as TElJsonObject;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Metadata != null))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Metadata: " + m.Text);
            }
            TypeTag = m.GetStringValue(".tag");
            if (SBStrUtils.__Global.StringEquals(TypeTag, "file"))
            {
                Result = new TElDropboxDataStorageFile(this);
            }
            else if (SBStrUtils.__Global.StringEquals(TypeTag, "folder"))
            {
                Result = new TElDropboxDataStorageFolder(this);
            }
            else if (SBStrUtils.__Global.StringEquals(TypeTag, "deleted"))
            {
                Result = new TElDropboxDataStorageDeletedObject(this);
            }
            else
            {
                throw new EElDropboxDataStorageError(129092, "Unsupported object type");
            }
            try
            {
                // If loading the fields fails, the partly built object is freed before the
                // exception is rethrown, so nothing leaks to the caller.
                Result.LoadFromJSON(m);
            }
            catch (Exception E)
            {
                object tempResult = Result;
                SBUtils.__Global.FreeAndNil(ref tempResult);
                Result = (TElDropboxDataStorageFileSystemObject)tempResult;
                throw;
            }
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0) && (Result != null))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Result Name: " + Result.Name);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Result PathDisplay: " + Result.PathDisplay);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateFileSystemObjectFromMetadataJSON", "Result SearchMatchType: " + SBStrUtils.__Global.IntToStr((int)Result.SearchMatchType));
            }
            return Result;
        }

        /// <summary>
        /// Wraps BaseStream so that progress is reported as data passes through. In upload mode
        /// reads from the source are counted, and otherwise writes of the downloaded body are
        /// counted. The shared counters are reset here, so starting a second proxy redirects all
        /// progress to the new transfer.
        /// </summary>
        protected internal Stream CreateProxyStream(Stream BaseStream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
            {
                if (BaseStream != null)
                {
                    SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", "BaseStream:");
                    SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", BaseStream);
                }
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", "TotalBytes: " + SBStrUtils.__Global.IntToStr(TotalBytes));
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "CreateProxyStream", "UploadMode: " + SBUtils.__Global.SBBoolToStr(UploadMode));
            }
            TElProxyStream proxy = new TElProxyStream(BaseStream);
            if (UploadMode)
            {
                proxy.OnAfterRead += HandleProxyAfterRead;
            }
            else
            {
                proxy.OnAfterWrite += HandleProxyAfterWrite;
            }
            Stream Result = proxy;
            // TotalBytes is stored as given. A -1 here is resolved later by HandleProxyAfterWrite.
            FProxyProcessed = 0;
            FProxyTotal = TotalBytes;
            FProxyCurrProgressFunc = ProgressFunc;
            return Result;
        }

        /// <summary>
        /// Calls the progress callback if one is set. When the callback sets Cancel, this throws,
        /// which aborts the transfer from inside the stream event that triggered the report.
        /// </summary>
        protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
        {
            bool Cancel = false;
            if (ProgressFunc != null)
            {
                ProgressFunc(Operation, Total, Current, null, ref Cancel);
                if (Cancel)
                {
                    throw new EElDropboxDataStorageError(129042, "Synchronous operation has been cancelled");
                }
            }
        }

        /// <summary>
        /// Reports the count as it stood before this read and then adds Count. For reads of 100,
        /// 100 and 50 bytes with a total of 250, the reported values are 0, 100 and 200.
        /// </summary>
        protected internal void HandleProxyAfterRead(object Sender, long Count)
        {
            this.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
            FProxyProcessed += Count;
        }

        /// <summary>
        /// Download progress. When the total is unknown (-1), it is taken from the response content
        /// length on the first write, and a zero-progress report is sent first. For a 300-byte
        /// reply written as 100 and 200 bytes, the reports are (300, 0), (300, 100) and (300, 300).
        /// </summary>
        protected internal void HandleProxyAfterWrite(object Sender, long Count)
        {
            if (FProxyTotal == -1)
            {
                FProxyTotal = FHttpClient.ContentLength;
                if (FProxyProcessed == 0)
                {
                    this.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
                }
            }
            FProxyProcessed += Count;
            this.ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
        }

        /// <summary>
        /// Loads details of the given account. An empty AccountID falls back to the current
        /// account. When AccountInfo is supplied it is reloaded in place and returned, and
        /// otherwise a new object is created and owned by the caller.
        /// </summary>
        protected internal TElDropboxAccountInfo UsersGetAccount(string AccountID, TElDropboxAccountInfo AccountInfo)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "AccountID: " + AccountID);
            }
            if (SBStrUtils.__Global.StringIsEmpty(AccountID))
            {
                return this.UsersGetCurrentAccount(AccountInfo);
            }
            TElJsonObject TempData = new TElJsonObject();
            TElJsonEntity Metadata;
            TElDropboxAccountInfo Result;
            try
            {
                TempData.SetStringValue("account_id", AccountID);
                // Expects status 200 and a non-empty JSON reply. A non-object reply is rejected
                // just below.
                Metadata = this.PerformPost("https://api.dropboxapi.com/2/users/get_account", TempData, "application/json", 200, false);
                try
                {
                    if (!(Metadata is TElJsonObject))
                    {
                        throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
                    }
                    if (AccountInfo == null)
                    {
                        // A newly created record is freed if Load fails, so a failed call leaves
                        // nothing behind for the caller to release.
                        Result = new TElDropboxAccountInfo(this);
                        try
                        {
                            Result.Load(Metadata as TElJsonObject);
                        }
                        catch (Exception E)
                        {
                            object tempResult = Result;
                            SBUtils.__Global.FreeAndNil(ref tempResult);
                            Result = (TElDropboxAccountInfo)tempResult;
                            throw;
                        }
                    }
                    else
                    {
                        AccountInfo.Load(Metadata as TElJsonObject);
                        Result = AccountInfo;
                    }
                    if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "Result AccountID: " + Result.AccountID);
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "Result DisplayName: " + Result.DisplayName);
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetAccount", "Result TeamID: " + Result.TeamID);
                    }
                    // The result is returned before the finally blocks free the response entity
                    // and the request object. The account record keeps only what Load took from
                    // the JSON.
                    return Result;
                }
                finally
                {
                    object tempMetadata = Metadata;
                    SBUtils.__Global.FreeAndNil(ref tempMetadata);
                    Metadata = (TElJsonEntity)tempMetadata;
                }
            }
            finally
            {
                object tempTempData = TempData;
                SBUtils.__Global.FreeAndNil(ref tempTempData);
                TempData = (TElJsonObject)tempTempData;
            }
        }

        /// <summary>
        /// Same loading rules as UsersGetAccount, but it posts no body to get_current_account and
        /// so needs no account ID.
        /// </summary>
        protected internal TElDropboxAccountInfo UsersGetCurrentAccount(TElDropboxAccountInfo AccountInfo)
        {
			TElDropboxAccountInfo Result;
			// Null data and an empty content type make PerformPost send an empty body with no
			// explicit content type.
			TElJsonEntity Metadata = this.PerformPost("https://api.dropboxapi.com/2/users/get_current_account", null, SBStrUtils.__Global.EmptyString, 200, false);
			try {
				if (!(Metadata is TElJsonObject))
				{
					throw new EElDropboxDataStorageError(129060, "Invalid JSON response");
				}
				if (AccountInfo == null)
				{
					Result = new TElDropboxAccountInfo(this);
					try
					{
						Result.Load(Metadata as TElJsonObject);
					}
					catch (Exception E)
					{
						object tempResult = Result;
						SBUtils.__Global.FreeAndNil(ref tempResult);
						Result = (TElDropboxAccountInfo)tempResult;
						throw;
					}
				}
				else
				{
					AccountInfo.Load(Metadata as TElJsonObject);
					Result = AccountInfo;
				}
			} finally {
				// The response entity is freed whether loading succeeds or fails, and the account
				// record outlives it.
				object tempMetadata = Metadata;
				SBUtils.__Global.FreeAndNil(ref tempMetadata);
				Metadata = (TElJsonEntity)tempMetadata;
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level > 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetCurrentAccount", "Result AccountID: " + Result.AccountID);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetCurrentAccount", "Result DisplayName: " + Result.DisplayName);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBDropboxDataStorage", "TElDropboxDataStorage", "UsersGetCurrentAccount", "Result TeamID: " + Result.TeamID);
			}
			return Result;
		}

    }
}
