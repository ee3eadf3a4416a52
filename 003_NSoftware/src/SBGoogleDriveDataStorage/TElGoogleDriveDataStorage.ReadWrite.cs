/*
 * Implements copying, reading, writing and releasing of Google Drive objects over a shared HTTP
 * client, along with the constructor, the destructor and two-step OAuth 2 authorization. The
 * requests made here go through FHttpClient. Its replies land in FHttpOutput unless a proxy stream
 * is set as OutputStream. Its request parameters (custom headers, content range, content type,
 * IfMatch) are shared state that each method sets before a call and resets in finally blocks.
 * Writes get an upload URL from FileInsert, FileUpdate or FileResume, then PUT the data whole or
 * in chunks and load the JSON reply into the object. StartAuthorization must run before
 * CompleteAuthorization, which uses the OAuth client it leaves in FOAuth.
 */
using System;
using System.IO;
using SBDataStorage;
using SBDataStorageUtils;
using SBDumper;
using SBEncoding;
using SBHTTPSClient;
using SBHTTPSConstants;
using SBHTTPSCommon;
using SBJSON;
using SBOAuth2;
using SBStreams;
using SBStringList;
using SBStrUtils;
using SBUtils;

namespace SBGoogleDriveDataStorage
{
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Copies a Drive object on the server through FileCopy and returns a new storage object
		/// built from the JSON reply. Without Params, the copy takes the source's name, description
		/// and starred flag, with no destinations and KeepRevisionForever off. With
		/// TElGoogleDriveCopyParams, all five values come from the params. Metadata and
		/// PreserveMetadata are only logged. The caller owns the returned object.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSRawCopyObject(TElCustomDataStorageObject Obj, object Params, byte[] Metadata, bool PreserveMetadata, TSBDataStorageProgressFunc ProgressFunc)
		{
			byte[] array = Metadata;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawCopyObject", "Metadata: ");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawCopyObject", Metadata, 0, (array != null) ? array.Length : 0);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawCopyObject", "PreserveMetadata: " + SBUtils.__Global.SBBoolToStr(PreserveMetadata));
			}

			if (Obj == null || !(Obj is TElGoogleDriveDataStorageObject))
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}
			// Params may be null. Any other non-null value must be TElGoogleDriveCopyParams.
			if (Params != null && !(Params is TElGoogleDriveCopyParams))
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}
			string name;
			string description;
			bool starred;
			bool flag;
			string[] destinations = null;
			if (Params == null)
			{
				name = (Obj as TElGoogleDriveDataStorageObject).Name;
				description = (Obj as TElGoogleDriveDataStorageObject).Description;
				starred = (Obj as TElGoogleDriveDataStorageObject).Starred;
				flag = false;
				// An empty destination array is passed rather than null.
				SBUtils.__Global.SetLength(ref destinations, 0);
			}
			else
			{
				name = (Params as TElGoogleDriveCopyParams).Name;
				description = (Params as TElGoogleDriveCopyParams).Description;
				starred = (Params as TElGoogleDriveCopyParams).Starred;
				flag = (Params as TElGoogleDriveCopyParams).KeepRevisionForever;
				destinations = (Params as TElGoogleDriveCopyParams).Destinations;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "CopyName: " + name);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "CopyDesc: " + description);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "Starred: " + SBUtils.__Global.SBBoolToStr(starred));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSAcquireObject", "KeepRevisionForever: " + SBUtils.__Global.SBBoolToStr(flag));
			}

			DSStartOperation(TSBDataStorageOperation.dsoCopy);
			TElJsonObject teState = FileCopy((Obj as TElGoogleDriveDataStorageObject).ID, name, description, starred, destinations, flag, SBStrUtils.__Global.EmptyString);
			TElCustomDataStorageObject tElCustomDataStorageObject;
			try
			{
				// The same JSON reply is passed to CreateDataObject and then to Load on the object
				// it returns. The finally block frees the reply whether or not loading succeeds.
				tElCustomDataStorageObject = CreateDataObject(teState);
				try
				{
					(tElCustomDataStorageObject as TElGoogleDriveDataStorageObject).Load(teState, false);
				}
				catch (Exception)
				{
					// FreeAndNil takes an object by ref, so the typed variable is copied to an
					// object local and back. The same pattern recurs throughout this file. Here
					// the half-built copy is freed before the exception is rethrown.
					object tElCustomDataStorageObject2 = tElCustomDataStorageObject;
					SBUtils.__Global.FreeAndNil(ref tElCustomDataStorageObject2);
					tElCustomDataStorageObject = (TElCustomDataStorageObject)tElCustomDataStorageObject2;
					throw;
				}
			}
			finally
			{
				object tElJsonObject = teState;
				SBUtils.__Global.FreeAndNil(ref tElJsonObject);
				teState = (TElJsonObject)tElJsonObject;
			}
			DSFinishOperation(TSBDataStorageOperation.dsoCopy);

			return tElCustomDataStorageObject;
		}

		/// <summary>
		/// Downloads part or all of a plain Drive file into Stream with a GET on the file URL plus
		/// alt=media. Folders and Google documents are rejected. When Size and Offset are both
		/// non-positive, the whole file is fetched with no Range header. Otherwise a negative
		/// Offset becomes 0, a non-positive Size becomes the rest of the file, and a Range header
		/// is added. Read is how far Stream's position moved during the request.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, TElCustomDataStorageObject Obj, object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", Stream);
				}
			}
			if (Obj == null || !(Obj is TElGoogleDriveDataStorageObject))
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}
			if (Obj is TElGoogleDriveFolder)
			{
				throw new EElGoogleDriveDataStorageError(129074, "Cannot read from a folder object");
			}
			if (Obj is TElGoogleDocument)
			{
				throw new EElGoogleDriveDataStorageError(129074, "Cannot read from a Google document object; use export instead");
			}
			long startPosition = SBStreams.__Global.StreamPosition(Stream);
			// Holds the index of the Range header added to the shared client, or -1 when none was
			// added. This lets the finally block remove exactly what this call added.
			int num = -1;
			if (Size <= 0L && Offset <= 0L)
			{
				Size = (Obj as TElGoogleDriveFile).FileSize;
			}
			else
			{
				if (Offset < 0L)
				{
					Offset = 0L;
				}
				if (Size <= 0L)
				{
					// For example, FileSize 1000 and Offset 400 give Size 600. An Offset past the
					// end gives a negative Size and a parameter error.
					Size = (Obj as TElGoogleDriveFile).FileSize - Offset;
					if (Size < 0L)
					{
						throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
					}
				}
				// With Offset 100 and Size 50 the header reads "Range: bytes=100-149". Size 0
				// happens when Offset equals FileSize, and it leaves the range open-ended, as in
				// "bytes=1000-".
				string name = "Range: bytes=" + SBStrUtils.__Global.IntToStr(Offset) + "-";
				if (Size > 0L)
				{
					name += SBStrUtils.__Global.IntToStr(Offset + Size - 1L);
				}
				num = FHttpClient.RequestParameters.CustomHeaders.Add(name);
			}
			CheckTransport();
			DSStartOperation(TSBDataStorageOperation.dsoRead);
			// The proxy is created over the caller's stream with Size and ProgressFunc and set as
			// the client's output. The response body is therefore written through it rather than
			// into FHttpOutput.
			TElProxyStream tElProxyStream = CreateProxyStream(Stream, Size, false, ProgressFunc);
			FHttpClient.OutputStream = tElProxyStream;
			int num2;
			string url;
			try
			{
				// alt=media is appended straight after the composed URL, with no separator added
				// here.
				url = FileComposeUrl((Obj as TElGoogleDriveFile).ID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString) + "alt=media";
				num2 = FHttpClient.Get(url);
			}
			finally
			{
				// Shared client state is restored whether or not the GET succeeds. IfMatch is
				// cleared, the output goes back to FHttpOutput, the proxy is freed, and the Range
				// header is removed by its saved index.
				FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
				FHttpClient.OutputStream = FHttpOutput;
				object tElProxyStream2 = tElProxyStream;
				SBUtils.__Global.FreeAndNil(ref tElProxyStream2);
				tElProxyStream = (TElProxyStream)tElProxyStream2;
				if (num >= 0)
				{
					FHttpClient.RequestParameters.CustomHeaders.RemoveAt(num);
				}
			}
			// 200 answers a whole-file request and 206 a Range request. Any other status raises an
			// error with the server's reason phrase.
			if (num2 != 200 && num2 != 206)
			{
				throw new EElGoogleDriveDataStorageError(129029, num2, "HTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}", num2, FHttpClient.ServerReasonPhrase);
			}
			Read = SBStreams.__Global.StreamPosition(Stream) - startPosition;
			DSFinishOperation(TSBDataStorageOperation.dsoRead);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
			}
		}

		/// <summary>
		/// Reads the whole object by passing -1 for both Offset and Size, which DSRawReadBlock
		/// treats as the full file with no Range header. The byte count it reports is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream, TElCustomDataStorageObject Obj, object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			long num = 0L;
			DSRawReadBlock(-1L, -1L, Stream, ref num, Obj, Params, ProgressFunc);
		}

		/// <summary>
		/// Writes at an offset always fail with an unsupported-operation error. Only whole-object
		/// writes through DSRawWriteObject are handled.
		/// </summary>
		protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] Metadata, bool OverwriteMetadata, ref long Written, TElCustomDataStorageObject Obj, object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			throw new EElGoogleDriveDataStorageError(129026, "Unsupported operation");
		}

		/// <summary>
		/// Uploads Stream's content as a new or existing Drive file, then reloads the object from
		/// the server's JSON reply. With Obj null, TElGoogleDriveCreateParams is required.
		/// FileInsert returns the upload URL, and a new TElGoogleDriveFile is filled from the
		/// params. For an existing plain file, a stored resumable URL is resumed through
		/// FileResume; otherwise FileUpdate supplies the URL. Data is sent in one PUT, or in chunks
		/// once the total reaches FChunkedUploadThreshold.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] Metadata, TElCustomDataStorageObject Obj, object Params, TSBDataStorageProgressFunc ProgressFunc)
		{
			byte[] array = Metadata;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", "Metadata:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "DSRawWriteObject", Metadata, 0, (array != null) ? array.Length : 0);
			}

			// Any non-empty Metadata is refused. Null and an empty array both pass.
			if (((array != null) ? array.Length : 0) != 0)
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}
			// This is the server-side byte offset. It is 0 for a fresh upload, the value from
			// FileResume when resuming, and later the next byte reported by each 308 reply.
			long num4 = 0L;
			string text;
			if (Obj == null)
			{
				if (Params == null || !(Params is TElGoogleDriveCreateParams))
				{
					throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				}
				TElGoogleDriveCreateParams tElGoogleDriveCreateParams = Params as TElGoogleDriveCreateParams;
				text = FileInsert(tElGoogleDriveCreateParams.Name, tElGoogleDriveCreateParams.Description, tElGoogleDriveCreateParams.MimeType, tElGoogleDriveCreateParams.Starred, tElGoogleDriveCreateParams.Parents);
				// The new object records the upload URL as its resumable URL. A later write to the
				// same object then goes through FileResume instead of starting over.
				Obj = new TElGoogleDriveFile(this);
				(Obj as TElGoogleDriveFile).FName = tElGoogleDriveCreateParams.Name;
				(Obj as TElGoogleDriveFile).FDescription = tElGoogleDriveCreateParams.Description;
				(Obj as TElGoogleDriveFile).FMimeType = tElGoogleDriveCreateParams.MimeType;
				(Obj as TElGoogleDriveFile).FStarred = tElGoogleDriveCreateParams.Starred;
				(Obj as TElGoogleDriveFile).FParents = SBUtils.__Global.CloneArray(tElGoogleDriveCreateParams.Parents);
				(Obj as TElGoogleDriveFile).FResumableUploadUrl = text;
				// Obj is not passed by ref, so the params' FObj is how the caller reaches the
				// newly created file object.
				tElGoogleDriveCreateParams.FObj = (Obj as TElGoogleDriveDataStorageObject);
			}
			else
			{
				if (!(Obj is TElGoogleDriveDataStorageObject))
				{
					throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
				}
				if (Obj is TElGoogleDriveFolder)
				{
					throw new EElGoogleDriveDataStorageError(129074, "Cannot write to a folder object");
				}
				if (Obj is TElGoogleDocument)
				{
					throw new EElGoogleDriveDataStorageError(129026, "Unsupported operation");
				}
				// An empty resumable URL means no upload is pending, so FileUpdate starts one for
				// the existing ID. Otherwise FileResume is called with the stored URL, and its
				// result becomes the offset to continue from.
				if (SBStrUtils.__Global.StringIsEmpty((Obj as TElGoogleDriveFile).ResumableUploadUrl))
				{
					text = FileUpdate((Obj as TElGoogleDriveDataStorageObject).ID, false, FUpdateViewedDateOnWrite);
				}
				else
				{
					num4 = FileResume((Obj as TElGoogleDriveFile).ResumableUploadUrl);
					text = (Obj as TElGoogleDriveFile).ResumableUploadUrl;
				}
			}
			// With a null Stream nothing is sent, the write operation is never started, and Obj is
			// not reloaded.
			if (Stream != null)
			{
				long num2 = Stream.Position;
				// The stream is moved to the offset the server already has. Count is reduced by
				// the distance skipped. For example, server offset 300, stream position 100 and
				// Count 1000 give Count 800.
				if (num4 != 0L && num2 != num4)
				{
					if (Count != 0L)
					{
						Count -= num4 - num2;
					}
					SBStreams.__Global.SetStreamPosition(Stream, num4);
					num2 = Stream.Position;
				}
				// The number of bytes to send is the rest of the stream, cut to Count when Count
				// is positive and smaller. For example, length 1000 and position 300 give 500 with
				// Count 500, and 700 with Count 0.
				long num3 = Stream.Length - num2;
				if (Count > 0L && Count < num3)
				{
					num3 = Count;
				}
				// With nothing left to send, the method returns before DSStartOperation and
				// without touching the server again.
				if (num3 <= 0L)
				{
					return;
				}
				DSStartOperation(TSBDataStorageOperation.dsoWrite);
				TElProxyStream tElProxyStream = CreateProxyStream(Stream, num3, true, ProgressFunc);
				try
				{
					// The comparison uses the size the file will reach: server offset plus
					// remaining bytes, against a threshold of 157286400 bytes (150 MiB) by
					// default. For example, 100 MiB already stored plus 60 MiB left gives 160 MiB,
					// so chunked mode is used.
					if (num4 + num3 >= FChunkedUploadThreshold)
					{
						if (Stream is TElProtectedObjectUploadStream)
						{
							throw new EElGoogleDriveDataStorageError(129026, "Cannot write protected objects in chunked mode.");
						}
						while (true)
						{
							// The reply buffer is emptied before every chunk so it holds only the
							// latest response. The emptiness check and the parse after the loop
							// rely on this.
							FHttpOutput.SetLength(0L);
							long num6;
							// Each chunk is the smaller of what remains and
							// ChunkedUploadChunkSize, which is 4194304 bytes by default.
							if (num3 < ChunkedUploadChunkSize)
							{
								num6 = num3;
							}
							else
							{
								num6 = ChunkedUploadChunkSize;
							}
							// The chunk proxy is built over the outer proxy from num2 with length
							// num6. If its Length differs from num6, the upload stops with an
							// error.
							TElProxyStream tElProxyStream2 = new TElProxyStream(tElProxyStream, num2, num6, true);
							try
							{
								if (tElProxyStream2.Length != num6)
								{
									throw new EElGoogleDriveDataStorageError(129025, "Invalid operation parameter(s)");
								}
								// Content-Range uses absolute stream positions, with Stream.Length
								// as the total. For example, num2 8388608 and num6 4194304 give
								// bytes 8388608-12582911.
								FHttpClient.RequestParameters.ContentRangeStart = num2;
								FHttpClient.RequestParameters.ContentRangeEnd = num2 + num6 - 1L;
								FHttpClient.RequestParameters.ContentRangeFullSize = Stream.Length;
								FHttpClient.RequestParameters.ContentType = (Obj as TElGoogleDriveDataStorageObject).MimeType;
								// Custom headers are cleared so that no header left on the shared
								// client goes out with the chunk.
								FHttpClient.RequestParameters.CustomHeaders.Clear();
								int num7 = FHttpClient.Put(text, tElProxyStream2, false);
								// 200 or 201 marks the final chunk as accepted, and the loop ends
								// with the file metadata in the response buffer.
								if (num7 == 200 || num7 == 201)
								{
									break;
								}
								// 308 means the server expects more data. Its Range header ends
								// with the last byte it has stored.
								if (num7 == 308)
								{
									string headerByName = TElHTTPUtils.GetHeaderByName(FHttpClient.ResponseHeaders, "Range");
									if (SBStrUtils.__Global.StringIsEmpty(headerByName))
									{
										throw new EElGoogleDriveDataStorageError(129070, 129071, "Cannot resume file upload\r\nReason:\r\nno Range header field in server response");
									}
									// The text after the last '-' is parsed, or after the last
									// space when there is no dash. For "bytes=0-4194303" this
									// yields 4194303, and adding one makes num4 4194304, the next
									// byte to send.
									int num8 = SBStrUtils.__Global.StringLastIndexOf(headerByName, '-');
									if (num8 < 0)
									{
										num8 = SBStrUtils.__Global.StringLastIndexOf(headerByName, ' ');
									}
									if (num8 < 0)
									{
										throw new EElGoogleDriveDataStorageError(129070, 129071, "invalid Range field format \"{0}\"");
									}
									headerByName = SBStrUtils.__Global.StringSubstring(headerByName, num8 + 1);
									if (!SBStrUtils.__Global.TryStrToInt64(headerByName, out num4))
									{
										throw new EElGoogleDriveDataStorageError(129070, 129071, "invalid integer in Range field \"{0}\"");
									}
									num4 += 1L;
									// If the server kept fewer bytes than were sent, num6 shrinks
									// to what it kept. num3 then drops only by that amount, and
									// the next chunk restarts at num4. For example, num2 0 with a
									// 4194304-byte chunk and a server end of 2999999 gives num6
									// 3000000.
									if (num2 + num6 != num4)
									{
										num6 = num4 - num2;
									}
									num2 = num4;
									num3 -= num6;
									continue;
								}
								// Any other status is an error. An empty body raises a
								// resumable-upload error. Otherwise the JSON body is parsed and
								// handed to RaiseServerError with the status.
								if (FHttpOutput.Length == 0L)
								{
									throw new EElGoogleDriveDataStorageError(129075, "Failed to complete the resumable upload\r\nStatus: {0}; message: {1}");
								}
								TElJsonObject tElJsonObject = ParseServerResponse();
								RaiseServerError(num7, ref tElJsonObject);
							}
							finally
							{
								// The chunk proxy is freed on every pass, since break and continue
								// both leave through this finally block.
								object tElProxyStream3 = tElProxyStream2;
								SBUtils.__Global.FreeAndNil(ref tElProxyStream3);
								tElProxyStream2 = (TElProxyStream)tElProxyStream3;
							}
						}
					}
					else
					{
						// The reply buffer is emptied so the check after the try block sees only
						// this PUT's reply.
						FHttpOutput.SetLength(0L);
						// Without a server offset, all Content-Range values stay 0. When resuming,
						// the range starts at num4 and spans num3 bytes of the full stream. For
						// example, num4 500, num3 1500 and length 2000 give 500-1999/2000.
						if (num4 == 0L)
						{
							FHttpClient.RequestParameters.ContentRangeStart = 0L;
							FHttpClient.RequestParameters.ContentRangeEnd = 0L;
							FHttpClient.RequestParameters.ContentRangeFullSize = 0L;
						}
						else
						{
							FHttpClient.RequestParameters.ContentRangeStart = num4;
							FHttpClient.RequestParameters.ContentRangeEnd = num4 + num3 - 1L;
							FHttpClient.RequestParameters.ContentRangeFullSize = Stream.Length;
						}
						FHttpClient.RequestParameters.ContentType = (Obj as TElGoogleDriveDataStorageObject).MimeType;
						FHttpClient.RequestParameters.CustomHeaders.Clear();
						int num9 = FHttpClient.Put(text, tElProxyStream, false);
						// This single-request path has no 308 handling. Any status other than 200
						// or 201 is an error.
						if (num9 != 200 && num9 != 201)
						{
							throw new EElGoogleDriveDataStorageError(129029, FHttpClient.ServerStatusCode, "HTTP request to Google Drive server failed\r\nStatus: {0}; message: {1}", FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
						}
					}
				}
				finally
				{
					// Shared client state is reset whatever happens. The proxy is freed, the URL
					// string is released, and IfMatch, content range and content type are cleared
					// so later requests do not inherit them.
					object tElProxyStream4 = tElProxyStream;
					SBUtils.__Global.FreeAndNil(ref tElProxyStream4);
					tElProxyStream = (TElProxyStream)tElProxyStream4;
					SBUtils.__Global.ReleaseString(ref text);
					FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
					FHttpClient.RequestParameters.ContentRangeStart = 0L;
					FHttpClient.RequestParameters.ContentRangeEnd = 0L;
					FHttpClient.RequestParameters.ContentRangeFullSize = 0L;
					FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
				}
				if (FHttpOutput.Length == 0L)
				{
					throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
				}
				// The last successful PUT reply carries the file's metadata. Load copies it into
				// Obj, which for a new file is the object created above.
				TElJsonObject tElJsonObject2 = ParseServerResponse();
				try
				{
					(Obj as TElGoogleDriveFile).Load(tElJsonObject2, true);
				}
				finally
				{
					object tElJsonObject3 = tElJsonObject2;
					SBUtils.__Global.FreeAndNil(ref tElJsonObject3);
					tElJsonObject2 = (TElJsonObject)tElJsonObject3;
				}
				DSFinishOperation(TSBDataStorageOperation.dsoWrite);
			}
		}

		/// <summary>
		/// Frees a storage object and sets the caller's reference to null. A file object first goes
		/// through FinishUploading. Anything else, null included, raises a parameter error, because
		/// "is" is false for null.
		/// </summary>
		protected internal override void DSReleaseObject(ref TElCustomDataStorageObject Obj, object Params)
		{
			if (!(Obj is TElGoogleDriveDataStorageObject))
			{
				throw new EElGoogleDriveDataStorageError(129030, "Invalid operation parameter(s)");
			}
			if (Obj is TElGoogleDriveFile)
			{
				FinishUploading(Obj as TElGoogleDriveFile);
			}
			object tElCustomDataStorageObject = Obj;
			SBUtils.__Global.FreeAndNil(ref tElCustomDataStorageObject);
			Obj = (TElCustomDataStorageObject)tElCustomDataStorageObject;
		}

		/// <summary>
		/// Setting security metadata is always refused with an error.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] Metadata, TElCustomDataStorageObject Obj, object Params)
		{
			throw new EElGoogleDriveDataStorageError(129067, "This operation must not be executed");
		}

		/// <summary>
		/// Indexes straight into FTeamDrives with no bounds check in this method.
		/// </summary>
		public TElGoogleDriveTeamDrive GetTeamDrive(int Index)
		{
			TElGoogleDriveTeamDrive result = FTeamDrives[Index];

			return result;
		}

		/// <summary>
		/// Sets defaults. Uploads switch to chunked mode at 157286400 bytes (150 MiB) and send
		/// 4194304-byte (4 MiB) chunks. Writes update the viewed date, the patch method is used,
		/// and overwrite is on. The HTTP client, reply buffer and OAuth client start null, and
		/// FOAuth is created by StartAuthorization.
		/// </summary>
		public TElGoogleDriveDataStorage()
			: base()
		{
			FAccessToken = SBStrUtils.__Global.EmptyString;
			FAccessTokenExpiresAt = SBUtils.__Global.EmptyDateTime();
			FChunkedUploadThreshold = 157286400L;
			FChunkedUploadChunkSize = 4194304L;
			FClientID = SBStrUtils.__Global.EmptyString;
			FClientSecret = SBStrUtils.__Global.EmptyString;
			FEmbeddedMetadataMode = true;
			FHttpClient = null;
			FHttpOutput = null;
			FOAuth = null;
			FOverwrite = true;
			FReadOnly = false;
			FRedirectURL = SBStrUtils.__Global.EmptyString;
			FRefreshToken = SBStrUtils.__Global.EmptyString;
			FRoot = TSBGoogleDriveRoot.gdrDrive;
			FUpdateViewedDateOnWrite = true;
			FUsePatchMethod = true;
			FTeamDrives = new TElGoogleDriveTeamDrives(this);
			FUseTeamDrives = false;
		}

		/// <summary>
		/// Sets the HTTPClient property to null and frees the reply buffer, the OAuth client and
		/// the team-drive list. Then it releases the token and client credential strings before the
		/// base destructor runs.
		/// </summary>
		public override void Destroy()
		{
			HTTPClient = null;
			object tSyncObject = FHttpOutput;
			SBUtils.__Global.FreeAndNil(ref tSyncObject);
			FHttpOutput = (MemoryStream)tSyncObject;
			object tSyncObject2 = FOAuth;
			SBUtils.__Global.FreeAndNil(ref tSyncObject2);
			FOAuth = (TElOAuth2Client)tSyncObject2;
			object tSyncObject3 = FTeamDrives;
			SBUtils.__Global.FreeAndNil(ref tSyncObject3);
			FTeamDrives = (TElGoogleDriveTeamDrives)tSyncObject3;
			SBUtils.__Global.ReleaseString(ref FAccessToken);
			SBUtils.__Global.ReleaseString(ref FClientID);
			SBUtils.__Global.ReleaseString(ref FClientSecret);
			SBUtils.__Global.ReleaseString(ref FRefreshToken);
			base.Destroy();
		}

		/// <summary>
		/// Begins OAuth 2 authorization and returns the URL the user must open, or an empty string
		/// when no user step is needed. While an access token is held, it only discards FOAuth and
		/// returns empty. With a stored refresh token, a refresh request is posted first, and if
		/// that succeeds the new tokens are installed and an empty string is returned. Otherwise
		/// offline access is requested and the authorization URL is returned, leaving FOAuth alive
		/// for CompleteAuthorization.
		/// </summary>
		public string StartAuthorization()
		{
			object tSyncObject;
			TElOAuth2Request tSyncObject2 = null;
			byte[] array = null;
			string result = SBStrUtils.__Global.EmptyString;

			// Any OAuth client left from an earlier, unfinished attempt is discarded.
			tSyncObject = FOAuth;
			SBUtils.__Global.FreeAndNil(ref tSyncObject);
			FOAuth = (TElOAuth2Client)tSyncObject;
			if (SBStrUtils.__Global.StringIsEmpty(FAccessToken))
			{
				// The session is closed and the client is prepared for token requests: no bearer
				// token, up to three redirects, keep-alive preferred, and HTTP/1.1.
				CloseSession();
				CheckTransport();
				FHttpClient.UseOAuth2 = false;
				FHttpClient.RequestParameters.Password = SBStrUtils.__Global.EmptyString;
				FHttpClient.MaxRedirections = 3;
				FHttpClient.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
				FHttpClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;
				FOAuth = CreateOAuthClient();
				if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
				{
					FOAuth.RefreshToken = FRefreshToken;
					tSyncObject2 = FOAuth.Refresh();
					try
					{
						// The refresh request's headers stay on the shared client only for this
						// POST. They are cleared right after, even on failure.
						FHttpClient.RequestParameters.CustomHeaders.Assign(tSyncObject2.Header);
						FHttpOutput.SetLength(0L);
						try
						{
							FHttpClient.Post(tSyncObject2.URL, tSyncObject2.Body);
						}
						finally
						{
							FHttpClient.RequestParameters.CustomHeaders.Clear();
						}
						// The reply is copied from FHttpOutput into an array of the same length,
						// and the buffer is then emptied. An empty reply leaves a zero-length
						// array, and nothing is read.
						SBUtils.__Global.SetLength(ref array, (int)FHttpOutput.Length);
						byte[] response = array;
						int num;
						if (response == null)
						{
							num = 0;
						}
						else
						{
							num = response.Length;
						}
						if (num > 0)
						{
							FHttpOutput.Position = 0L;
							FHttpOutput.Read(array, 0, array.Length);
							FHttpOutput.SetLength(0L);
						}
						tSyncObject = tSyncObject2;
						SBUtils.__Global.FreeAndNil(ref tSyncObject);
						tSyncObject2 = (TElOAuth2Request)tSyncObject;
						// Process returns null when the reply completes the token exchange. A
						// non-null result means the refresh did not finish, and execution falls
						// through to a full authorization.
						tSyncObject2 = FOAuth.Process(FHttpClient.ResponseHeaders, array);
						if (tSyncObject2 == null)
						{
							FAccessToken = FOAuth.AccessToken;
							FAccessTokenExpiresAt = FOAuth.ExpiresAt;
							// A reply without a new refresh token keeps the one already stored.
							if (!SBStrUtils.__Global.StringIsEmpty(FOAuth.RefreshToken))
							{
								FRefreshToken = FOAuth.RefreshToken;
							}
							FHttpClient.UseOAuth2 = true;
							FHttpClient.RequestParameters.Password = FAccessToken;
							FHttpClient.RequestParameters.CustomHeaders.Clear();
							tSyncObject = FOAuth;
							SBUtils.__Global.FreeAndNil(ref tSyncObject);
							FOAuth = (TElOAuth2Client)tSyncObject;
							return result;
						}
					}
					finally
					{
						tSyncObject = tSyncObject2;
						SBUtils.__Global.FreeAndNil(ref tSyncObject);
						tSyncObject2 = (TElOAuth2Request)tSyncObject;
					}
				}
				// access_type=offline is set only for the Start request and cleared once the URL
				// has been read.
				FOAuth.SetCustomParam("access_type", "offline");
				tSyncObject2 = FOAuth.Start();
				try
				{
					result = tSyncObject2.URL;
					FOAuth.ClearCustomParams();
				}
				finally
				{
					tSyncObject = tSyncObject2;
					SBUtils.__Global.FreeAndNil(ref tSyncObject);
					tSyncObject2 = (TElOAuth2Request)tSyncObject;
				}
			}
			return result;
		}

		/// <summary>
		/// Finishes authorization with the code the user received after opening the
		/// StartAuthorization URL. The code is wrapped in a synthetic "GET /?code=… HTTP/1.1"
		/// request line and passed to FOAuth.Process as if the redirect had arrived, which yields
		/// the token request to post. The token reply is processed again, and a non-null result
		/// means failure. On success the tokens are stored, the client switches to OAuth 2, and
		/// FOAuth is freed, so another call needs a new StartAuthorization.
		/// </summary>
		public void CompleteAuthorization(string AuthorizationCode)
		{
			object tSyncObject;
			TElOAuth2Request tSyncObject2 = null;
			byte[] array = null;
			if (FOAuth == null)
			{
				throw new EElGoogleDriveDataStorageError(129056, "Authorization not started; call StartAuthorization() method first");
			}
			if (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode))
			{
				throw new EElGoogleDriveDataStorageError(129058, "Authorization code could not be empty");
			}
			tSyncObject2 = new TElOAuth2Request();
			TElStringList tElStringList;
			try
			{
				tElStringList = new TElStringList();
				try
				{
					// The code is URL-encoded so that characters such as spaces or '&' cannot
					// break the request line or its query.
					tElStringList.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthorizationCode) + " HTTP/1.1");
					tSyncObject = tSyncObject2;
					SBUtils.__Global.FreeAndNil(ref tSyncObject);
					tSyncObject2 = (TElOAuth2Request)tSyncObject;
					tSyncObject2 = FOAuth.Process(tElStringList, SBUtils.__Global.EmptyArray());
				}
				finally
				{
					tSyncObject = tElStringList;
					SBUtils.__Global.FreeAndNil(ref tSyncObject);
					tElStringList = (TElStringList)tSyncObject;
				}
				// As in StartAuthorization, the token request's headers are put on the shared
				// client for this single POST and cleared afterwards.
				FHttpClient.RequestParameters.CustomHeaders.Assign(tSyncObject2.Header);
				FHttpOutput.SetLength(0L);
				try
				{
					FHttpClient.Post(tSyncObject2.URL, tSyncObject2.Body);
				}
				finally
				{
					FHttpClient.RequestParameters.CustomHeaders.Clear();
				}
				SBUtils.__Global.SetLength(ref array, (int)FHttpOutput.Length);
				byte[] response = array;
				int num;
				if (response == null)
				{
					num = 0;
				}
				else
				{
					num = response.Length;
				}
				if (num > 0)
				{
					FHttpOutput.Position = 0L;
					FHttpOutput.Read(array, 0, array.Length);
					FHttpOutput.SetLength(0L);
				}
				tSyncObject = tSyncObject2;
				SBUtils.__Global.FreeAndNil(ref tSyncObject);
				tSyncObject2 = (TElOAuth2Request)tSyncObject;
				tSyncObject2 = FOAuth.Process(FHttpClient.ResponseHeaders, array);
				if (tSyncObject2 != null)
				{
					throw new EElGoogleDriveDataStorageError(129052, "Authorization failed");
				}
				SBUtils.__Global.ReleaseArray(ref array);
			}
			finally
			{
				tSyncObject = tSyncObject2;
				SBUtils.__Global.FreeAndNil(ref tSyncObject);
				tSyncObject2 = (TElOAuth2Request)tSyncObject;
			}
			FAccessToken = FOAuth.AccessToken;
			FAccessTokenExpiresAt = FOAuth.ExpiresAt;
			// Unlike the refresh path, the refresh token is taken as returned here, even when it
			// is empty.
			FRefreshToken = FOAuth.RefreshToken;
			FHttpClient.RequestParameters.Password = FAccessToken;
			FHttpClient.UseOAuth2 = true;
			tSyncObject = FOAuth;
			SBUtils.__Global.FreeAndNil(ref tSyncObject);
			FOAuth = (TElOAuth2Client)tSyncObject;
		}
	}
}
