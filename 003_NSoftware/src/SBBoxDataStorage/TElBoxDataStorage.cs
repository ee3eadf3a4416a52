/*
 * Sends HTTP requests for a cloud data-storage component through an assigned HTTPS client and
 * turns each reply body into a JSON object. Every Perform* method runs the same sequence:
 * CheckTransport, clear the shared reply stream FHttpOutput, set any conditional header, send,
 * reset the headers in a finally block, then return early on an empty body when allowed or call
 * ParseServerResponse. CreateProxyStream and its two handlers wrap transfer streams so
 * ReportProgress can publish byte counts and cancel a transfer when the callback sets Abort.
 * RaiseServerError turns an error reply into an exception. The reply stream and the progress
 * counters are instance fields shared by all calls on one instance.
 */
using System;
using System.IO;
using SBDataStorage;
using SBDataStorageUtils;
using SBDumper;
using SBHTTPSClient;
using SBJSON;
using SBOAuth2;
using SBStreams;
using SBStrUtils;
using SBStringList;
using SBUtils;
using StrUtils = SBStrUtils.__Global;
using StreamHelper = SBStreams.__Global;
using UtilsHelper = SBUtils.__Global;
using Dumper = SBDumper.__Global;
using BaseClassesHelper = SBBaseClasses.__Global;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : TElCustomDataStorage
	{
		protected internal string FAccessToken;
		/// <summary>
		/// Not read by the code here; FAccessToken, FClientID, FClientSecret, FRedirectURL and
		/// FRefreshToken are likewise only declared in this part of the class.
		/// </summary>
		protected internal DateTime FAccessTokenExpiresAt;
		protected internal string FClientID;
		protected internal string FClientSecret;
		protected internal TElBoxGroups FGroups;
		protected internal TElHTTPSClient FHttpClient;
		/// <summary>
		/// Receives every reply body. Perform* methods clear it before sending, so its size
		/// afterwards is the size of that reply alone. CheckTransport creates it and SetHttpClient
		/// frees it.
		/// </summary>
		protected internal MemoryStream FHttpOutput;
		protected internal TElOAuth2Client FOAuth;
		/// <summary>
		/// Bytes moved so far through the current proxy stream. CreateProxyStream resets it to
		/// zero.
		/// </summary>
		protected internal long FProxyProcessed;
		protected internal TSBDataStorageProgressFunc FProxyProgressFunc;
		/// <summary>
		/// Expected byte count for the current transfer. A value of -1 means the size is unknown,
		/// and HandleProxyAfterWrite then takes it from the reply's ContentLength.
		/// </summary>
		protected internal long FProxyTotal;
		protected internal string FRedirectURL;
		protected internal string FRefreshToken;
		/// <summary>
		/// When true, DELETE, POST and PUT send the caller's ETag as If-Match. GET ignores this
		/// flag and uses If-None-Match whenever an ETag is given.
		/// </summary>
		protected internal bool FUseETags;
		protected internal TElBoxUsers FUsers;

		/// <summary>
		/// Ensures a transport is assigned. Our own MemoryStream is attached as the client's
		/// output stream, so the replies can be read back by ParseServerResponse. A stream the
		/// caller set is replaced.
		/// </summary>
		protected internal void CheckTransport()
		{
			if (FHttpClient == null)
			{
				throw new EElBoxDataStorageError(129039, "The property TElBoxDataStorage.HTTPClient does not point to a transport component"
					);
			}

			// Reattaches when the client's output stream was changed elsewhere, or when no buffer
			// exists yet, for example after SetHttpClient has freed it.
			if (FHttpClient.OutputStream != FHttpOutput || FHttpOutput == null)
			{
				if (FHttpOutput == null)
				{
					FHttpOutput = new MemoryStream();
				}

				FHttpClient.OutputStream = FHttpOutput;
			}
		}

		/// <summary>
		/// Picks the object class from the JSON "type" field: "folder" gives TElBoxFolder, "file"
		/// gives TElBoxFile.
		/// </summary>
		protected internal TElBoxDataStorageObject CreateDataObject(TElJsonObject Data)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone && Data != null)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Data: " + Data.Text);
			}

			// A missing "type" field yields the empty default, which matches neither branch and so
			// produces null.
			string type = Data.GetStringValue("type", StrUtils.EmptyString);
			TElBoxDataStorageObject result;
			if (StrUtils.StringEquals(type, "folder"))
			{
				result = new TElBoxFolder(this);
			}
			else if (StrUtils.StringEquals(type, "file"))
			{
				result = new TElBoxFile(this);
			}
			else
			{
				// Unknown types are not an error here. The caller receives null and must check for
				// it.
				result = null;
			}

			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (result != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result ID: " + result.ID);
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result Description: " + result.Description);
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result ParentID: " + result.ParentID);
				}
				else
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CreateDataObject", "Result: NULL");
				}
			}

			return result;
		}

		/// <summary>
		/// Wraps a transfer stream so each chunk moved by the HTTP client updates FProxyProcessed.
		/// For uploads the client reads the body from the stream, so the read event is hooked; for
		/// downloads the client writes the reply into it, so the write event is hooked. TotalBytes
		/// may be -1 for downloads whose size is not yet known. One set of counters serves the
		/// whole instance, so creating a new proxy resets progress for the previous one.
		/// </summary>
		protected internal TElProxyStream CreateProxyStream(Stream Stream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc)
		{
			TElProxyStream result = new TElProxyStream(Stream);
			if (UploadMode)
			{
				result.OnAfterRead += HandleProxyAfterRead;
			}
			else
			{
				result.OnAfterWrite += HandleProxyAfterWrite;
			}

			this.FProxyProcessed = 0;
			this.FProxyTotal = TotalBytes;
			this.FProxyProgressFunc = ProgressFunc;
			return result;
		}

		protected internal void HandleProxyAfterRead(object Sender, long Count)
		{
			// Reports before adding Count, so each report lags one chunk behind. With total 1000
			// and reads of 400, 400 and 200, this handler reports 0, 400 and 800.
			ReportProgress(FProxyProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
			this.FProxyProcessed += Count;
		}

		protected internal void HandleProxyAfterWrite(object Sender, long Count)
		{
			// The first write marks the point where reply headers are in, so ContentLength can
			// replace the unknown total. The 0 report is sent only when no bytes were counted yet.
			// With ContentLength 500 and writes of 200 and 300, the reports are (500, 0), (500,
			// 200) and (500, 500), all as dsoRead.
			if (FProxyTotal == -1)
			{
				this.FProxyTotal = this.FHttpClient.ContentLength;
				if (this.FProxyProcessed == 0)
				{
					ReportProgress(this.FProxyProgressFunc, TSBDataStorageOperation.dsoRead, this.FProxyTotal, 0);
				}
			}

			this.FProxyProcessed += Count;
			ReportProgress(this.FProxyProgressFunc, TSBDataStorageOperation.dsoRead, this.FProxyTotal, FProxyProcessed);
		}

		/// <summary>
		/// Reads the whole reply into memory and parses it as JSON. Only a JSON object is accepted.
		/// The caller owns the returned object.
		/// </summary>
		protected internal TElJsonObject ParseServerResponse()
		{
			byte[] buffer = null;
			// An empty body never reaches the parser.
			if (StreamHelper.StreamSize(FHttpOutput) == 0)
			{
				throw new EElBoxDataStorageError(129069, "Empty server response received");
			}

			// The buffer is sized from the stream length, so the read below fills it completely.
			UtilsHelper.SetLength(ref buffer, (int)StreamHelper.StreamSize(this.FHttpOutput));
			TElJsonEntity data;
			try
			{
				this.FHttpOutput.Position = 0;
				StreamHelper.StreamRead(this.FHttpOutput, ref buffer, 0, (int)(buffer != null ? buffer.Length : 0));
				// The stream is cleared right after copying, so the next request starts from an
				// empty buffer even if parsing fails.
				StreamHelper.StreamClear(this.FHttpOutput);
				try
				{
					data = TElJsonEntity.Read(buffer);
				}
				catch (Exception E)
				{
					// When the default handler claims the exception, it is rethrown unchanged.
					// Otherwise it becomes error 129069 with the parser's message appended.
					if (BaseClassesHelper.DefaultExceptionHandler(E, this.InternalObjectID))
					{
						throw;
					}
					else
					{
						throw new EElBoxDataStorageError(129069, "Invalid server response received\r\n" + E.Message);
					}
				}
			}
			finally
			{
				// The byte copy is released whether or not parsing succeeded.
				UtilsHelper.ReleaseArray(ref buffer);
			}

			// Valid JSON that is not an object, such as an array or a bare value, is freed here
			// before the error is raised, so the parsed entity does not outlive the call.
			if (data == null || !(data is TElJsonObject))
			{
				object TempObj0 = data;
				UtilsHelper.FreeAndNil(ref TempObj0);
				data = (TElJsonEntity)TempObj0;
				throw new EElBoxDataStorageError(129069, "Invalid server response received");
			}

			TElJsonObject result = data as TElJsonObject;
			return result;
		}

		/// <summary>
		/// Every path ends by throwing. A null reply, or a reply whose "type" field is missing or
		/// empty, gives the generic 129069 error with the status code. Any other reply becomes
		/// EElBoxServerError built from the JSON.
		/// </summary>
		protected internal void RaiseServerError(int ResponseCode, ref TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "RaiseServerError", "ResponseCode: " + StrUtils.IntToStr(ResponseCode));
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "RaiseServerError", "Response: " + Response.Text);
				}
			}

			if (Response == null)
			{
				throw new EElBoxDataStorageError(129069, ResponseCode, "Invalid server response received");
			}

			// The finally passes the reply to FreeAndNil and writes the result back through ref
			// even though every path throws. The caller therefore gives up the reply object by
			// calling this method.
			try
			{
				if (StrUtils.StringIsEmpty(Response.GetStringValue("type", StrUtils.EmptyString)))
				{
					throw new EElBoxDataStorageError(129069, ResponseCode, "Invalid server response received");
				}
				else
				{
					throw new EElBoxServerError(129072, ResponseCode, Response);
				}
			}
			finally
			{
				object TempObj1 = Response;
				UtilsHelper.FreeAndNil(ref TempObj1);
				Response = (TElJsonObject)TempObj1;
			}
		}

		/// <summary>
		/// Runs only when a callback is set. The callback can cancel by setting Abort. The 129042
		/// exception is raised in whatever code called this method, including the proxy handlers in
		/// the middle of a transfer.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
		{
			if (ProgressFunc != null)
			{
				bool Abort = false;
				ProgressFunc(Operation, Total, Current, null, ref Abort);
				if (Abort)
				{
					throw new EElBoxDataStorageError(129042, "Operation interrupted by user");
				}
			}
		}

		/// <summary>
		/// Releases the reply buffer tied to the previous client. The next CheckTransport creates a
		/// fresh buffer for the new client.
		/// </summary>
		protected internal void SetHttpClient(TElHTTPSClient Value)
		{
			if (FHttpClient != null)
			{
				// Detaches the buffer only if the old client still points at it. An output stream
				// set by someone else is left in place.
				if (FHttpClient.OutputStream == FHttpOutput)
				{
					FHttpClient.OutputStream = null;
				}

				object TempObj2 = FHttpOutput;
				UtilsHelper.FreeAndNil(ref TempObj2);
				FHttpOutput = (MemoryStream)TempObj2;
			}

			this.FHttpClient = Value;
		}

		/// <summary>
		/// Returns the HTTP status code without checking it. Response stays null unless the reply
		/// had a body, so callers decide from the code whether to call RaiseServerError.
		/// </summary>
		protected internal int PerformDelete(string Url, string ETag, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "ETag: " + ETag);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "AllowEmptyResponse: " + UtilsHelper.SBBoolToStr(AllowEmptyResponse));
			}

			this.CheckTransport();
			Response = null;
			// Clearing before the request lets the size check below see only this reply.
			StreamHelper.StreamClear(this.FHttpOutput);
			if (this.FUseETags)
			{
				// Set whenever FUseETags is true, even if ETag is empty.
				this.FHttpClient.RequestParameters.IfMatch = ETag;
			}

			int Result;
			try
			{
				Result = this.FHttpClient.Delete(Url);
			}
			finally
			{
				// The client is shared by all requests, so a header left set would be sent with
				// the next request. The finally block clears it even when Delete throws.
				this.FHttpClient.RequestParameters.IfMatch = StrUtils.EmptyString;
			}

			// An empty body is a normal outcome only when the caller allows it. Otherwise it is an
			// error, while the status code is still ignored.
			if (StreamHelper.StreamSize(this.FHttpOutput) == 0)
			{
				if (AllowEmptyResponse)
				{
					return Result;
				}
				else
				{
					throw new EElBoxDataStorageError(129069, "Empty server response received");
				}
			}

			Response = this.ParseServerResponse();
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformDelete", "Result: " + StrUtils.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Works like PerformDelete except for the conditional header. A non-empty ETag becomes
		/// If-None-Match, so an unchanged resource can come back as status 304 with no body.
		/// </summary>
		protected internal int PerformGet(string Url, string ETag, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "ETag: " + ETag);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "AllowEmptyResponse: " + UtilsHelper.SBBoolToStr(AllowEmptyResponse));
			}

			this.CheckTransport();
			Response = null;
			StreamHelper.StreamClear(this.FHttpOutput);
			if (!StrUtils.StringIsEmpty(ETag))
			{
				this.FHttpClient.RequestParameters.IfNoneMatch = ETag;
			}

			int Result;
			try
			{
				Result = this.FHttpClient.Get(Url);
			}
			finally
			{
				this.FHttpClient.RequestParameters.IfNoneMatch = StrUtils.EmptyString;
			}

			// A 304 reply to a conditional request returns before the empty-body check, so it
			// succeeds even when AllowEmptyResponse is false. Response stays null. Without an
			// ETag, a 304 goes through the normal checks.
			if (!StrUtils.StringIsEmpty(ETag) && Result == 304)
			{
				return Result;
			}

			if (StreamHelper.StreamSize(this.FHttpOutput) == 0)
			{
				if (AllowEmptyResponse)
				{
					return Result;
				}
				else
				{
					throw new EElBoxDataStorageError(129069, "Empty server response received");
				}
			}

			Response = this.ParseServerResponse();
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformGet", "Result: " + StrUtils.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Sends a POST with an empty string body. Header, empty-body and parsing rules are the
		/// same as in PerformDelete.
		/// </summary>
		protected internal int PerformPost(string Url, string ETag, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "ETag: " + ETag);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "AllowEmptyResponse: " + UtilsHelper.SBBoolToStr(AllowEmptyResponse));
			}

			this.CheckTransport();
			Response = null;
			StreamHelper.StreamClear(this.FHttpOutput);
			if (this.FUseETags)
			{
				this.FHttpClient.RequestParameters.IfMatch = ETag;
			}

			int Result;
			try
			{
				Result = this.FHttpClient.Post(Url, "");
			}
			finally
			{
				this.FHttpClient.RequestParameters.IfMatch = StrUtils.EmptyString;
			}

			if (StreamHelper.StreamSize(this.FHttpOutput) == 0)
			{
				if (AllowEmptyResponse)
				{
					return Result;
				}
				else
				{
					throw new EElBoxDataStorageError(129069, "Empty server response received");
				}
			}

			Response = this.ParseServerResponse();
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Result: " + StrUtils.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Posts a JSON object as the request body. A null Info falls back to the bodyless overload
		/// with the same arguments.
		/// </summary>
		protected internal int PerformPost(string Url, string ETag, TElJsonObject Info, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "ETag: " + ETag);
				if (Info != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Info: " + Info.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "AllowEmptyResponse: " + UtilsHelper.SBBoolToStr(AllowEmptyResponse));
			}

			if (Info == null)
			{
				int result = this.PerformPost(Url, ETag, AllowEmptyResponse, out Response);
				return result;
			}

			this.CheckTransport();
			Response = null;
			StreamHelper.StreamClear(this.FHttpOutput);
			// The JSON is serialized into a temporary stream. It is rewound to position 0 so the
			// client sends it from the start.
			MemoryStream Info2 = new MemoryStream();
			int rResult;
			try
			{
				Info.Write(Info2);
				StreamHelper.SetStreamPosition(Info2, 0);
				this.FHttpClient.RequestParameters.ContentType = "application/json";
				if (this.FUseETags)
				{
					this.FHttpClient.RequestParameters.IfMatch = ETag;
				}

				rResult = this.FHttpClient.Post(Url, Info2, false);
			}
			finally
			{
				// Both headers set for this request are reset, and the temporary body stream is
				// freed, whether or not Post succeeds.
				this.FHttpClient.RequestParameters.ContentType = StrUtils.EmptyString;
				this.FHttpClient.RequestParameters.IfMatch = StrUtils.EmptyString;
				object TempObj3 = Info2;
				UtilsHelper.FreeAndNil(ref TempObj3);
				Info2 = (MemoryStream)TempObj3;
			}

			if (StreamHelper.StreamSize(this.FHttpOutput) == 0)
			{
				if (AllowEmptyResponse)
				{
					return rResult;
				}
				else
				{
					throw new EElBoxDataStorageError(129069, "Empty server response received");
				}
			}

			Response = this.ParseServerResponse();
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Result: " + StrUtils.IntToStr(rResult));
			}

			return rResult;
		}

		/// <summary>
		/// Sends a multipart web form: the Form fields plus Data as a file part named by FileName.
		/// There is no AllowEmptyResponse flag, so an empty reply is always an error here.
		/// </summary>
		protected internal int PerformPost(string Url, string ETag, string FileName, TElStringList Form, Stream Data, out TElJsonObject Response)
		{
			int i;
			int stop;
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "ETag: " + ETag);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "FileName: " + FileName);
				if (Form != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Form:");
					stop = Form.Count - 1;
					for (i = 0; i <= stop; i++)
					{
						Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", Form[i]);
					}
				}

				if (Data != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Data:");
					// The payload is dumped only at trace level, because it is raw file content
					// rather than request metadata.
					Dumper.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", Data);
				}
			}

			this.CheckTransport();
			Response = null;
			StreamHelper.StreamClear(this.FHttpOutput);
			if (this.FUseETags)
			{
				this.FHttpClient.RequestParameters.IfMatch = ETag;
			}

			int Result;
			try
			{
				Result = this.FHttpClient.PostWebForm(Url, Form, FileName, FileName, Data, StrUtils.EmptyString, false);
			}
			finally
			{
				this.FHttpClient.RequestParameters.IfMatch = StrUtils.EmptyString;
			}

			if (StreamHelper.StreamSize(this.FHttpOutput) == 0)
			{
				throw new EElBoxDataStorageError(129069, "Empty server response received");
			}

			Response = this.ParseServerResponse();
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPost", "Result: " + StrUtils.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Uploads a raw stream as the PUT body. It is also the sending path for the JSON overload
		/// of PerformPut.
		/// </summary>
		protected internal int PerformPut(string Url, string ETag, Stream Data, string DataMimeType, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "ETag: " + ETag);
				if (Data != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Data:");
					Dumper.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", Data);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "DataMimeType: " + DataMimeType);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "AllowEmptyResponse: " + UtilsHelper.SBBoolToStr(AllowEmptyResponse));
			}

			this.CheckTransport();
			Response = null;
			StreamHelper.StreamClear(this.FHttpOutput);
			// An empty MIME type defaults to application/octet-stream.
			if (StrUtils.StringIsEmpty(DataMimeType))
			{
				this.FHttpClient.RequestParameters.ContentType = "application/octet-stream";
			}
			else
			{
				this.FHttpClient.RequestParameters.ContentType = DataMimeType;
			}

			if (this.FUseETags)
			{
				this.FHttpClient.RequestParameters.IfMatch = ETag;
			}

			int Result;
			try
			{
				Result = this.FHttpClient.Put(Url, Data, false);
			}
			finally
			{
				// Content type and If-Match are both cleared after the request so neither carries
				// over to the next call on the shared client.
				this.FHttpClient.RequestParameters.ContentType = StrUtils.EmptyString;
				this.FHttpClient.RequestParameters.IfMatch = StrUtils.EmptyString;
			}

			if (StreamHelper.StreamSize(this.FHttpOutput) == 0)
			{
				if (AllowEmptyResponse)
				{
					return Result;
				}
				else
				{
					throw new EElBoxDataStorageError(129069, "Empty server response received");
				}
			}

			Response = this.ParseServerResponse();
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Result: " + StrUtils.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Serializes Info to JSON and sends it through the stream overload with content type
		/// application/json. All header handling and reply checks happen inside that overload.
		/// </summary>
		protected internal int PerformPut(string Url, string ETag, TElJsonObject Info, bool AllowEmptyResponse, out TElJsonObject Response)
		{
			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Url: " + Url);
				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "ETag: " + ETag);
				if (Info != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Info: " + Info.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "AllowEmptyResponse: " + UtilsHelper.SBBoolToStr(AllowEmptyResponse));
			}

			// The temporary stream lives only for the request and is freed in the finally block
			// after the inner PerformPut returns or throws.
			MemoryStream Info2 = new MemoryStream();
			int rResult;
			try
			{
				Info.Write(Info2);
				StreamHelper.SetStreamPosition(Info2, 0);
				rResult = this.PerformPut(Url, ETag, Info2, "application/json", AllowEmptyResponse, out Response);
			}
			finally
			{
				object TempObj4 = Info2;
				UtilsHelper.FreeAndNil(ref TempObj4);
				Info2 = (MemoryStream)TempObj4;
			}

			if (Dumper.Dumper != null && Dumper.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Response != null)
				{
					Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Response: " + Response.Text);
				}

				Dumper.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "PerformPut", "Result: " + StrUtils.IntToStr(rResult));
			}

			return rResult;
		}
	}
}
