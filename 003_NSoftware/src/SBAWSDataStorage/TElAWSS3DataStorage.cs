/*
 * Moves whole objects between streams and an Amazon S3 bucket for the data storage framework, and
 * reads objects back in whole or by byte range. A write takes its key, bucket, content type,
 * headers and metadata from TElAWSS3ObjectWriteParams when one is passed as Data, otherwise from
 * the TElAWSS3DataStorageObject in Obj. A write of known size below FMultipartUploadThreshold is
 * hashed into a temporary stream and sent as one PUT; otherwise it goes as a multipart upload of
 * initiate, part PUTs and completion. Reads build Range and conditional headers, GET into a proxy
 * stream, then copy metadata, content headers and ETag back into the read params or the object.
 * Every request is wrapped as PrepareHTTPRequest, one FHTTPClient call, then FinalizeHTTPRequest
 * in a finally block, and each operation is bracketed by DSStartOperation and DSFinishOperation.
 */
using System;
using System.IO;

using SBUtils;
using SBStrUtils;
using SBEncoding;
using SBDumper;
using SBDataStorage;
using SBHashFunction;
using SBBaseClasses;

using SBHTTPSClient;
using SBStringList;
using SBXMLUtils;

namespace SBAWSDataStorage
{
	/// <summary>
	/// AWS S3 implementation of data storage API for storing data in Amazon S3 cloud.
	/// </summary>
	public partial class TElAWSS3DataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Uploads Count bytes of Stream, or the whole stream when Count is not positive, and
		/// stores the returned ETag in the write params' NewETag and in the storage object's FETag.
		/// </summary>
		protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] SecMetadata, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			string URL;
			int resp;
			long Size;
			string ContentCRC;
			TElStringList Headers;
			// Receives a hash from CopyStreamAndCalculateHashes that becomes the Content-MD5
			// header on the single-request path; the multipart path instead resizes it into a 64
			// KiB read buffer.
			var cleanArray = SBUtils.__Global.EmptyArray<byte>();
			string Key;
			string BucketName;

			// External security metadata cannot be sent in embedded mode, so a non-empty
			// SecMetadata is rejected before the operation is even started.
			if (FEmbeddedMetadataMode && (((SecMetadata != null) ? SecMetadata.Length : 0) > 0))
				throw new EElAWSS3DataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");

			string HeaderKey = default;
			string HeaderValue = default;
			string Header = default;
			TElAWSS3ObjectWriteParams dp = default;
			string ContentType = default;
			TElStringList md = default;
			long PartSize;
			bool TempUsed = false;
			string UploadID = default;
			byte[] PieceHash = null;
			Stream TFS = default;
			object FreeTarget;

			string ETag = "";
			// Paired with DSFinishOperation at the end of the method.
			DSStartOperation(TSBDataStorageOperation.dsoWrite);

			if (!FPassthroughMode && FUseCRCCheck)
				throw new EElAWSS3DataStorageError(129028, "CRC check can be only used in passthrough mode");

			#region Dumping
			var dumperParams = SBDumper.__Global.Dumper;
			if (dumperParams != null && !(dumperParams.Level == TSBDumperDetailLevel.ddlNone))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", Stream);
				}

				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
					"DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
					"DSRawWriteObject", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
					"DSRawWriteObject", SecMetadata, 0, (SecMetadata != null) ? SecMetadata.Length : 0);
			}
			#endregion

			// Write params passed as Data take precedence over Obj; the key is checked with
			// ValidateKeyName only in this branch.
			dp = Data as TElAWSS3ObjectWriteParams;
			if (dp != null)
			{
				#region Dumping
				var dumper = SBDumper.__Global.Dumper;
				if (dumper != null && !(dumper.Level == TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "Key: " + dp.Key);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "BucketName: " + dp.BucketName);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "ContentType: " + dp.ContentType);
				}
				#endregion

				ValidateKeyName(dp.Key);
				Key = EncodeKey(dp.Key);
				BucketName = dp.BucketName;
				ContentType = dp.ContentType;
			}
			else
			{
				// Without write params, Obj must be an S3 storage object, or the call fails with
				// error 129030.
				if (!((Obj as TElAWSS3DataStorageObject) is object))
					throw new EElAWSS3DataStorageError(129030, "Bad parameters");

				#region Dumping
				var dumper1 = SBDumper.__Global.Dumper;
				if (dumper1 != null && !(dumper1.Level == TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "Key: " + (Obj as TElAWSS3DataStorageObject).Key);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "BucketName: " + (Obj as TElAWSS3DataStorageObject).BucketName);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawWriteObject", "ContentType: " + (Obj as TElAWSS3DataStorageObject).ContentType);
				}
				#endregion

				Key = EncodeKey((Obj as TElAWSS3DataStorageObject).Key);
				BucketName = (Obj as TElAWSS3DataStorageObject).BucketName;
				ContentType = (Obj as TElAWSS3DataStorageObject).ContentType;
			}

			// A negative size from TryGetStreamSize means the length is unknown.
			if (Count > 0)
				Size = Count;
			else
				Size = TryGetStreamSize(Stream);

			// With a threshold of 100 MB, a 10 MB stream goes as one PUT and a 150 MB stream goes
			// multipart; an unknown size (-1) always goes multipart, because a single PUT needs
			// the whole content hashed in advance.
			var MultipartUpload = (Size >= 0)? Size >= FMultipartUploadThreshold : true;

			ContentCRC = "";
			Headers = new TElStringList();
			try
			{
				// Custom headers from the params are copied first; only the params path can add
				// x-amz-storage-class.
				if (dp != null)
				{
					if (dp.Headers != null)
					{
						int stop = dp.Headers.Count - 1;
						for (int i = 0; i <= stop; i++)
							Headers.Add(dp.Headers[i]);
					}

					if (((dp.ContentDisposition != null)? dp.ContentDisposition.Length : 0) > 0)
						Headers.Add("Content-Disposition: " + dp.ContentDisposition);

					if (((dp.ContentEncoding != null)? dp.ContentEncoding.Length : 0) > 0)
						Headers.Add("Content-Encoding: " + dp.ContentEncoding);

					if (((dp.StorageClass != null)? dp.StorageClass.Length : 0) > 0)
						Headers.Add("x-amz-storage-class: " + dp.StorageClass);
				}
				else
				{
					if ((((Obj as TElAWSS3DataStorageObject).ContentDisposition != null)? (Obj as TElAWSS3DataStorageObject).ContentDisposition.Length : 0) > 0)
						Headers.Add("Content-Disposition: " + (Obj as TElAWSS3DataStorageObject).ContentDisposition);
					if ((((Obj as TElAWSS3DataStorageObject).ContentEncoding != null)? (Obj as TElAWSS3DataStorageObject).ContentEncoding.Length : 0) > 0)
						Headers.Add("Content-Encoding: " + (Obj as TElAWSS3DataStorageObject).ContentEncoding);
				}

				// Security metadata travels base64-encoded in a single x-amz-meta- header named by
				// FSecMetadataID.
				if (((SecMetadata != null) ? SecMetadata.Length : 0) > 0)
				{
					HeaderKey = FSecMetadataID;
					HeaderValue = SBEncoding.__Global.Base64EncodeArray(SecMetadata, false);

					Header = "x-amz-meta-" + HeaderKey + ": " + HeaderValue;

					Headers.Add(Header);
				}

				if (dp != null)
					md = dp.Metadata;
				else if (Obj != null)
					md = (Obj as TElAWSS3DataStorageObject).Metadata;
				else
					md = null;

				if (md != null)
				{
					int stop = md.Count - 1;
					for (int i = 0; i <= stop; i++)
					{
						// Only entries that StringSplitPV can split into key and value become
						// x-amz-meta- headers; the rest are skipped without error.
						if (SBStrUtils.__Global.StringSplitPV(md[i], out HeaderKey, out HeaderValue))
						{
							Header = "x-amz-meta-" + HeaderKey + ": " + HeaderValue;
							Headers.Add(Header);
						}
					}

				}

				if (!MultipartUpload)
				{
					// The content is copied to a temporary stream so its hashes exist before the
					// request is signed, and the body can then be sent from position 0; TempUsed
					// says whether this method must free the stream.
					TFS = CreateTemporaryStream(ref TempUsed);

					try
					{
						__Global.CopyStreamAndCalculateHashes(Stream, Size, TFS, 28930, FVersion4SignatureHashAlgorithm, ref cleanArray, ref PieceHash);
						TFS.Position = 0;

						if (UseCRCCheck)
						{
							ContentCRC = SBEncoding.__Global.Base64EncodeArray(cleanArray, false);
							Headers.Add("Content-MD5: " + ContentCRC);
						}

						// PieceHash, the hash of the whole body, is given to PrepareHTTPRequest as
						// the payload hash.
						PrepareHTTPRequest("PUT", BucketName, Key, "", ContentType, ContentCRC, PieceHash, Headers, FUseVersion4Signatures, null);

						var ProxyStream = CreateProxyStream(TFS, Size, true, ProgressFunc);
						try
						{
							URL = GetHTTPPrefix();

							try
							{
								resp = FHTTPClient.Put(ComposeResourceURL(URL, BucketName, Key, ""), ProxyStream, false);
							}
							finally
							{
								FinalizeHTTPRequest();
							}

							// Only 200 counts as success for the single PUT.
							if (resp != 200)
								RaiseServerError(resp);

							ETag = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "ETag");
						}
						finally
						{
							FreeTarget = ProxyStream;
							SBUtils.__Global.FreeAndNil(ref FreeTarget);
						}

					}
					finally
					{
					    // The temporary stream is freed only when CreateTemporaryStream flagged it
					    // as created for this call.
					    if (TempUsed)
					    {
					        FreeTarget = TFS;
					        SBUtils.__Global.FreeAndNil(ref FreeTarget);
					    }
					}
				}
				else
				{
					// Starts the multipart upload with a POST to ?uploads and an empty-payload
					// hash. The custom headers and metadata go only on this request, because the
					// part and completion requests pass null headers.
					PrepareHTTPRequest("POST", BucketName, Key, "?uploads", ContentType, "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);

					// The proxy wraps the source stream, so parts are pulled from it in order and
					// progress is reported as they are read.
					var ProxyStream = CreateProxyStream(Stream, Size, true, ProgressFunc);
					try
					{
						URL = GetHTTPPrefix();

						try
						{
							resp = FHTTPClient.Post(ComposeResourceURL(URL, BucketName, Key, "?uploads"), "");
						}
						finally
						{
							FinalizeHTTPRequest();
						}

						if (resp != 200)
							RaiseServerError(resp);

						// The upload ID is parsed from the initiate response body and is needed by
						// every part and completion request.
						UploadID = ProcessMultipartUploadInitiateResult(FOutputStream);

						bool PartsStored = false;
						var PartETags = new TElStringList();
						try
						{
							// Parts are never smaller than 5 MiB, the S3 minimum: a configured
							// part size of 1 MiB still gives 5,242,880-byte parts.
							PartSize = Math.Max(FMultipartUploadPartSize, 5 * 1024 * 1024);

							SBUtils.__Global.SetLength(ref cleanArray, 65536);
							bool lastPieceRead = false;
							int partNumber = 1;

							// Holds one whole part in memory, so a retry can resend it from the
							// start.
							var TMS = new MemoryStream();
							try
							{
								while (true)
								{
									TMS.SetLength(0);

									TElHashFunction PieceHasher;
									// A fresh hasher per part is needed only for version 4
									// signatures; without them PieceHash stays null.
									if (FUseVersion4Signatures)
									{
										PieceHasher = new TElHashFunction(FVersion4SignatureHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
									}
									else
									{
										PieceHasher = null;
									}

									try
									{
										// Fills the part in chunks of at most 64 KiB: a
										// 5,242,880-byte part takes 80 reads of 65,536 bytes. A
										// read returning 0 marks the end of the source, so the
										// final part may be shorter than PartSize.
										while (TMS.Length < PartSize)
										{
											int toRead = (int)Math.Min(65536, PartSize - TMS.Length);
											int actualRead = ProxyStream.Read(cleanArray, 0, toRead);
											if (actualRead > 0)
											{
												TMS.Write(cleanArray, 0, actualRead);
												if (PieceHasher != null)
												{
													PieceHasher.Update(cleanArray, 0, actualRead);
												}
											}
											else
											{
												lastPieceRead = true;
												break;
											}
										}

										if (PieceHasher != null)
										{
											PieceHash = PieceHasher.Finish();
										}
									}
									finally
									{
										FreeTarget = PieceHasher;
										SBUtils.__Global.FreeAndNil(ref FreeTarget);
									}

									// Makes 1 + FRetryCount attempts, so FRetryCount = 2 gives up
									// to three PUTs, and stops at the first 200. Only non-200
									// responses are retried; an exception from Put leaves the loop
									// at once. The position is reset so each attempt sends the
									// whole part.
									for (int i = 1 + FRetryCount; i > 0; i--)
									{
										TMS.Position = 0;

										var ResURL = "?partNumber=" + SBStrUtils.__Global.IntToStr(partNumber) + "&uploadId=" + UploadID;
										PrepareHTTPRequest("PUT", BucketName, Key, ResURL, "", "", PieceHash, null, FUseVersion4Signatures, null);
										try
										{
											resp = FHTTPClient.Put(ComposeResourceURL(URL, BucketName, Key, ResURL), TMS, false);
										}
										finally
										{
											FinalizeHTTPRequest();
										}

										if (resp == 200)
											break;
									}

									if (resp != 200)
										RaiseServerError(resp);

									// ETags are kept in upload order, so index i belongs to part
									// number i + 1 in the completion body.
									var etag = SBStrUtils.__Global.StringTrim(FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "ETag"));

									PartETags.Add(etag);

									// The part in which the source ran out is the last one sent;
									// otherwise the part number advances.
									if (lastPieceRead)
										break;

									partNumber++;
								}

							}
							finally
							{
								FreeTarget = TMS;
								SBUtils.__Global.FreeAndNil(ref FreeTarget);
							}
							// Set only when every part was uploaded without an exception, and it
							// gates the completion request below.
							PartsStored = true;

						}
						finally
						{
							// The completion request sits in a finally block, but it is sent only
							// when every part was stored.
							string QueryURL = "";
							if (PartsStored)
							try
							{
								// Builds the completion XML from the collected ETags: two parts
								// give <Part><PartNumber>1</PartNumber><ETag>…</ETag></Part>
								// followed by the same for part 2.
								QueryURL = "<CompleteMultipartUpload>";
								{
									int stop = PartETags.Count - 1;
									for (int i = 0; i <= stop; i++)
									{
										QueryURL += "<Part><PartNumber>" + SBStrUtils.__Global.IntToStr(i + 1) + "</PartNumber><ETag>" + PartETags[i] + "</ETag></Part>";
									}

								}
								QueryURL += "</CompleteMultipartUpload>";
								{
									var RequestBody = QueryURL;
									var ResURL = "?uploadId=" + UploadID;

									// The XML body is hashed so it can be signed as the request
									// payload.
									PieceHash = __Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, RequestBody);

									// ContentCRC is still empty here, because only the
									// single-request path sets it.
									PrepareHTTPRequest("POST", BucketName, Key, ResURL, "", ContentCRC, PieceHash, null, FUseVersion4Signatures, null);
                                    try
                                    {
                                        resp = FHTTPClient.Post(ComposeResourceURL(URL, BucketName, Key, ResURL), RequestBody);
                                    }
                                    finally
                                    {
                                        FinalizeHTTPRequest();
                                    }

                                    // The completion response carries the ETag of the assembled
                                    // object.
                                    ETag = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "ETag");
								}

							}
							catch (Exception E)
							{
								// DefaultExceptionHandler decides whether the exception is
								// rethrown; when it returns false, the method carries on to the
								// status check below.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
									throw;
							}

							// The ETag list is freed whether or not the parts were stored.
							FreeTarget = PartETags;
							SBUtils.__Global.FreeAndNil(ref FreeTarget);

							// The completion status is checked outside the try, and only when the
							// completion request was attempted.
							if (PartsStored && (resp != 200))
								RaiseServerError(resp);
						}

					}
					finally
					{
						FreeTarget = ProxyStream;
						SBUtils.__Global.FreeAndNil(ref FreeTarget);
					}
				}
			}
			finally
			{
				// Headers is owned by this method and freed on every path, and the buffer
				// reference is dropped.
				FreeTarget = Headers;
				SBUtils.__Global.FreeAndNil(ref FreeTarget);
			    cleanArray = null;
			}

			// An empty ETag leaves the previously stored values unchanged.
			if (((ETag != null) ? ETag.Length : 0) > 0)
			{
				if (dp != null)
					dp.NewETag = ETag;

				if ((Obj as TElAWSS3DataStorageObject) is object)
					(Obj as TElAWSS3DataStorageObject).FETag = ETag;
			}

			// Reports completion with the final size as both the done and the total count.
			ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoWrite, Size, Size);

			DSFinishOperation(TSBDataStorageOperation.dsoWrite);
		}

		/// <summary>
		/// Downloads an object or a byte range into Stream, where -1 for Offset or Size means
		/// unspecified. Read is set to the byte count, taken from Content-Range when the server
		/// sends one. Metadata, content headers and ETag are then copied into the read params or
		/// the object.
		/// </summary>
		protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			#region Dumping
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
					"DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
					"DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
			}
			#endregion

			DSStartOperation(TSBDataStorageOperation.dsoRead);

			string URL;
			int resp;
			string Key, RangeHeader, LastModified, ContentType, ContentDisposition, ContentEncoding, HeaderKey,
				HeaderValue, ETag, BucketName;
			int Index;
			TElStringList Headers;
			object FreeTarget;

			TElAWSS3ObjectReadParams rp = Data as TElAWSS3ObjectReadParams;
			if (rp != null)
			{
				#region Dumping
				if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawReadBlock", "Key: " + rp.Key);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawReadBlock", "BucketName: " + rp.BucketName);
				}
				#endregion

				Key = EncodeKey(rp.Key);
				BucketName = rp.BucketName;
			}
			else
			{
				if (!((Obj as TElAWSS3DataStorageObject) is object))
					throw new EElAWSS3DataStorageError(129030, "Bad parameters");

				#region Dumping
				var dumper1 = SBDumper.__Global.Dumper;
				if (dumper1 != null && !(dumper1.Level == TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawReadBlock", "Key: " + (Obj as TElAWSS3DataStorageObject).Key);
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawReadBlock", "BucketName: " + (Obj as TElAWSS3DataStorageObject).BucketName);
				}
				#endregion

				Key = EncodeKey((Obj as TElAWSS3DataStorageObject).Key);
				BucketName = (Obj as TElAWSS3DataStorageObject).BucketName;
			}

			// The proxy wraps the destination and is passed to PrepareHTTPRequest, because the GET
			// call itself takes no stream.
			var ProxyStream = CreateProxyStream(Stream, Size, false, ProgressFunc);
			try
			{
				Headers = new TElStringList();
				try
				{
					if (rp != null && rp.Headers != null)
					{
						int stop = rp.Headers.Count - 1;
						for (int i = 0; i <= stop; i++)
							Headers.Add(rp.Headers[i]);
					}

					// Offset 100 and Size 50 give "bytes=100-149"; Offset -1 and Size 50 give
					// "bytes=0-49"; Offset 100 and Size -1 give "bytes=100-", which reads to the
					// end. When both are -1, no Range header is sent.
					if ((Offset != -1) || (Size != -1))
					{
						RangeHeader = "bytes=";
						if (Offset == -1)
							Offset = 0;
						RangeHeader = RangeHeader + SBStrUtils.__Global.IntToStr(Offset) + "-";
						if (Size != -1)
							RangeHeader += SBStrUtils.__Global.IntToStr(Offset + Size - 1);
						Headers.Add("Range:" + RangeHeader);
					}

					// At most one conditional header is added, chosen by rp.Condition; the dates
					// are formatted by DateTimeToXMLString.
					if ((rp != null && rp.Condition == TSBAWSS3ReadObjectCondition.awsrIfModifiedSince))
					{
						LastModified = SBXMLUtils.__Global.DateTimeToXMLString(rp.DateTime);
						Headers.Add("If-Modified-Since: " + LastModified);
					}
					else if ((rp != null && rp.Condition == TSBAWSS3ReadObjectCondition.awsrIfUnmodifiedSince))
					{
						LastModified = SBXMLUtils.__Global.DateTimeToXMLString(rp.DateTime);
						Headers.Add("If-Unmodified-Since: " + LastModified);
					}
					else if ((rp != null && rp.Condition == TSBAWSS3ReadObjectCondition.awsrIfMatch))
					{
						Headers.Add("If-Match: " + rp.ETag);
					}
					else if ((rp != null && rp.Condition == TSBAWSS3ReadObjectCondition.awsrIfNoneMatch))
					{
						Headers.Add("If-None-Match: " + rp.ETag);
					}

					PrepareHTTPRequest("GET", BucketName, Key, "", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, ProxyStream);
				}
				finally
				{
					FreeTarget = Headers;
					SBUtils.__Global.FreeAndNil(ref FreeTarget);
				}

				// Reports the start of the read with an unknown total (-1).
				ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoRead, -1, 0);
				URL = GetHTTPPrefix();

				try
				{
					resp = FHTTPClient.Get(ComposeResourceURL(URL, BucketName, Key, ""));
				}
				finally
				{
					FinalizeHTTPRequest();
				}

				// 200 is a full response and 206 a partial one for a Range request; any other
				// status raises a server error.
				switch (resp)
				{
					case 200:
					case 206:
                    {
						break;
					}

					default:
					{
						RaiseServerError(resp);
						break;
					}
				}
			}
			finally
			{
				// The proxy is freed before the response headers are parsed.
				FreeTarget = ProxyStream;
				SBUtils.__Global.FreeAndNil(ref FreeTarget);
			}

			// An empty body still gets a zero progress report.
			if (FHTTPClient.ContentLength == 0L)
			{
				ReportProgress(ProgressFunc, TSBDataStorageOperation.dsoRead, 0, 0);
			}

			// The stream length is the default result when no Content-Range header overrides it.
			Read = Stream.Length;

			var Metadata = new TElStringList();
			try
			{
				// The 11 skipped characters are the "x-amz-meta-" prefix, so "x-amz-meta-owner:
				// team" becomes the entry "owner=team".
				int stop = FAWSHeaders.Count - 1;
				for (int i = 0; i <= stop; i++)
				{
					if (SBStrUtils.__Global.StringStartsWith(FAWSHeaders[i], "x-amz-meta-"))
					{
						RangeHeader = SBStrUtils.__Global.StringSubstring(FAWSHeaders[i], 11);
						if (SBStrUtils.__Global.StringSplitPV(RangeHeader, out HeaderKey, out HeaderValue, ':'))
						{
							HeaderKey = SBStrUtils.__Global.StringTrim(HeaderKey);
							HeaderValue = SBStrUtils.__Global.StringTrim(HeaderValue);
							Metadata.Add(HeaderKey + "=" + HeaderValue);
						}
					}
				}

				// The read params' metadata list is replaced when it exists; otherwise the storage
				// object's list is.
				if ((rp != null && rp.Metadata != null))
				{
					rp.Metadata.Clear();
					rp.Metadata.Assign(Metadata);
				}
				else if ((Obj != null && (Obj as TElAWSS3DataStorageObject).Metadata != null))
				{
					(Obj as TElAWSS3DataStorageObject).Metadata.Clear();
					(Obj as TElAWSS3DataStorageObject).Metadata.Assign(Metadata);
				}
			}
			finally
			{
				FreeTarget = Metadata;
				SBUtils.__Global.FreeAndNil(ref FreeTarget);
			}

			// Defaults are empty, so any header missing from the response clears the stored value.
			ContentType = "";
			ContentDisposition = "";
			ContentEncoding = "";
			ETag = "";
			{
				int stop = FHTTPClient.ResponseHeaders.Count - 1;
				for (int i = 0; i <= stop; i++)
				{
					// Response header lines with no ':' are skipped.
					if (SBStrUtils.__Global.StringSplitPV(FHTTPClient.ResponseHeaders[i], out HeaderKey, out HeaderValue, ':'))
					{
						HeaderKey = SBStrUtils.__Global.StringTrim(HeaderKey);
						HeaderValue = SBStrUtils.__Global.StringTrim(HeaderValue);
					}
					else
					{
						continue;
					}

					// "bytes 100-149/1000" is cut after the space to "100-149/1000", giving
					// FirstByte 100 and LastByte 149, so Read = 149 - 100 + 1 = 50.
					if (SBUtils.__Global.CompareStr(HeaderKey, "Content-Range") == 0)
					{
						Index = SBStrUtils.__Global.StringIndexOf(HeaderValue, ' ');
						HeaderValue = SBStrUtils.__Global.StringSubstring(HeaderValue, Index + 1);

						Index = SBStrUtils.__Global.StringIndexOf(HeaderValue, '-');
						RangeHeader = SBStrUtils.__Global.StringSubstring(HeaderValue, 0, Index);
						var FirstByte = SBStrUtils.__Global.StrToInt64Def(RangeHeader, -1);
						HeaderValue = SBStrUtils.__Global.StringSubstring(HeaderValue, Index + 1, ((HeaderValue != null) ? HeaderValue.Length : 0) - Index - 1);

						Index = SBStrUtils.__Global.StringIndexOf(HeaderValue, '/');
						RangeHeader = SBStrUtils.__Global.StringSubstring(HeaderValue, 0, Index);
						var LastByte = SBStrUtils.__Global.StrToInt64Def(RangeHeader, -1);
						Read = LastByte - FirstByte + 1;
					}
					else if (SBUtils.__Global.CompareStr(HeaderKey, "Content-Type") == 0)
					{
						ContentType = HeaderValue;
					}
					else if (SBUtils.__Global.CompareStr(HeaderKey, "Content-Disposition") == 0)
					{
						ContentDisposition = HeaderValue;
					}
					else if (SBUtils.__Global.CompareStr(HeaderKey, "Content-Encoding") == 0)
					{
						ContentEncoding = HeaderValue;
					}
					else if (SBUtils.__Global.CompareStr(HeaderKey, "ETag") == 0)
					{
						ETag = HeaderValue;
					}
				}

			}

			// Results go to the read params' Obj* properties when they were passed, otherwise to
			// the storage object's fields.
			if (rp != null)
			{
				rp.ObjContentType = ContentType;
				rp.ObjContentDisposition = ContentDisposition;
				rp.ObjContentEncoding = ContentEncoding;
				rp.ObjETag = ETag;
			}
			else if (Obj != null)
			{
				(Obj as TElAWSS3DataStorageObject).FContentType = ContentType;
				(Obj as TElAWSS3DataStorageObject).FContentDisposition = ContentDisposition;
				(Obj as TElAWSS3DataStorageObject).FContentEncoding = ContentEncoding;
				(Obj as TElAWSS3DataStorageObject).FETag = ETag;
			}

			DSFinishOperation(TSBDataStorageOperation.dsoRead);

			#region Dumping
			if (SBDumper.__Global.Dumper != null && !(SBDumper.__Global.Dumper.Level == TSBDumperDetailLevel.ddlNone))
			{
				if (Stream != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawReadBlock", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
						"DSRawReadBlock", Stream);
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage",
					"DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
			}
			#endregion
		}

		/// <summary>
		/// Reads the whole object by passing -1 for both Offset and Size, so no Range header is
		/// sent; the byte count is discarded.
		/// </summary>
		protected internal override void DSRawReadObject(Stream Stream, TElCustomDataStorageObject Obj, object Data, TSBDataStorageProgressFunc ProgressFunc)
		{
			long read = 0;

			DSRawReadBlock(-1, -1, Stream, ref read, Obj, Data, ProgressFunc);
		}
	}
}
