/*
 * Deletes blobs, lists blobs, and reads blob properties for the Azure-backed data storage class,
 * all through one shared HTTP client. Every request runs in the same order: PrepareHTTPRequest,
 * then GetHTTPPrefix plus GetResourceURL to build the address, then the verb on FHTTPClient, then
 * FinalizeHTTPRequest in a finally block. A status check follows and throws error 129029 on an
 * unexpected code. DSList picks the containers to visit and hands each to InternalList, which
 * pages through results with a continuation marker and passes each response to ProcessBlobList.
 * GetObjectInfo fills its ref outputs from FAzHeaders and FHTTPClient.ResponseHeaders; debug dumps
 * run only when a global dumper exists and its level is not error-only.
 */
namespace SBWinAzureDataStorage
{
	using SBTypes;
	using System;
	using SBUtils;
#region Unit "SBWinAzureDataStorage.pas"
	
	using SBHTTPSClient = SBHTTPSClient;
	using SBStringList = SBStringList;
	using SBDataStorage = SBDataStorage;
	using SBUtils = SBUtils;
	using SBStrUtils = SBStrUtils;
	using SBHTTPSCommon = SBHTTPSCommon;
	using SBDumper = SBDumper;
	
	/* TElWinAzureDataStorage */
	public partial class TElWinAzureDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Deletes one blob and, on success, frees the storage object and sets the caller's
		/// reference to null. The blob is named either by a parameter object in Data or by the
		/// storage object itself.
		/// </summary>
		protected internal override void DSDeleteObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Data)
		{
			DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);
			string httpPrefix, containerName, blobName, sas;
			int status;
			SBStringList.TElStringList headers;
			// Data wins when both are usable: a TElWinAzureBaseParams supplies container, name,
			// extra headers and SAS, and Obj's own names are then ignored.
			if (Data is TElWinAzureBaseParams)
			{
				TElWinAzureBaseParams baseParams = Data as TElWinAzureBaseParams;
				containerName = baseParams.ContainerName;
				blobName = baseParams.Name;
				headers = baseParams.Headers;
				sas = baseParams.SharedAccessSignature;
			}
			else if ((object)Obj is TElWinAzureDataStorageObject)
			{
				// Without parameters the request goes out with no extra headers and an empty SAS,
				// so the account credentials set up by PrepareHTTPRequest alone must authorise it.
				TElWinAzureDataStorageObject storageObject = (object)Obj as TElWinAzureDataStorageObject;
				containerName = storageObject.ContainerName;
				blobName = storageObject.Name;
				headers = null;
				sas = "";
			}
			else
			{
				// Neither source names a blob, so the method stops before any request is prepared.
				throw new EElWinAzureDataStorageError(129030, "Bad parameters");
			}
			// Logging runs only with a dumper whose level is not error-only; the SAS is never
			// written, only whether one was given.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperSeverityLevel.dslError)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSDeleteObject", "ContainerName: " + containerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSDeleteObject", "BlobName: " + blobName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSDeleteObject", "SAS: " + (string.IsNullOrEmpty(sas) ? "" : "(hidden)"));
			}
			// The request is prepared before the URL is built and the verb is sent;
			// FinalizeHTTPRequest must follow in every case, hence the try/finally around the
			// call.
			PrepareHTTPRequest("DELETE", FAccountName, containerName, blobName, null, "", "", 0L, headers, sas, "", null);
			httpPrefix = GetHTTPPrefix();
			try
			{
				status = FHTTPClient.Delete(httpPrefix + GetResourceURL(true, FAccountName, containerName, blobName, null, sas, false));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			// Only 202 counts as success for a delete. Any other code, including 200 or 204,
			// throws with the server's reason phrase, and Obj is left untouched.
			if (status != 202)
			{
				throw new EElWinAzureDataStorageError(129029, status, "HTTP request failed with code {0}, message is {1}", status, FHTTPClient.ServerReasonPhrase);
			}
			// DSFinishOperation is reached only after a 202. Every exception above leaves the
			// method before it.
			DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);
			// FreeAndNil disposes the object and writes null back through the ref parameter, so
			// the caller's variable no longer points at the deleted object.
			if (Obj != null)
			{
				object disposed = Obj;
				SBUtils.__Global.FreeAndNil(ref disposed);
				Obj = (SBDataStorage.TElCustomDataStorageObject)disposed;
			}
		}
		
		/// <summary>
		/// Appends listing results to ObjList, across every container of the account when Data is
		/// null or for the single container named in a TElWinAzureObjectListParams.
		/// </summary>
		protected internal override void DSList(object Data, SBDataStorage.TElDataStorageObjectList ObjList)
		{
			DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
			SBStringList.TElStringList containers;
			SBStringList.TElStringList prefixes = null;
			string keyPrefix = "";
			string delimiter = "";
			string sas = "";
			string marker = "";
			// The defaults serve the Data == null case: -1 means no cap on results, and listAll
			// true makes InternalList follow markers until the server stops returning one.
			int maxKeys = -1;
			int remaining;
			bool includeSnapshots = false;
			bool includeMetadata = false;
			bool includeUncommittedBlobs = false;
			bool listAll = true;
			SBStringList.TElStringList headers = null;
			containers = new SBStringList.TElStringList();
			try
			{
				if (Data == null)
				{
					// ListContainers fills the local list with every container name, and each one
					// is then listed in turn with the same empty prefix and delimiter.
					ListContainers(containers, (SBStringList.TElStringList)null);
				}
				else if (Data is TElWinAzureObjectListParams)
				{
					TElWinAzureObjectListParams listParams = Data as TElWinAzureObjectListParams;
					// With parameters exactly one container is listed, so the loop below runs
					// once.
					containers.Add(listParams.ContainerName);
					keyPrefix = listParams.Prefix;
					delimiter = listParams.Delimiter;
					maxKeys = listParams.MaxKeys;
					includeSnapshots = listParams.IncludeSnapshots;
					includeMetadata = listParams.IncludeMetadata;
					includeUncommittedBlobs = listParams.IncludeUncommittedBlobs;
					prefixes = listParams.Prefixes;
					sas = listParams.SharedAccessSignature;
					headers = listParams.Headers;
					// FListAll and FLastMarker carry paging state between calls: with listAll
					// false, InternalList fetches one page starting at this marker.
					listAll = listParams.FListAll;
					marker = listParams.FLastMarker;
				}
				else
				{
					throw new EElWinAzureDataStorageError(129030, "Bad parameters");
				}
				// remaining starts at the full cap and is passed by value, so InternalList cannot
				// change it here.
				remaining = maxKeys;
				int containerCount = containers.Count;
				for (int index = 0; index < containerCount; index++)
				{
					InternalList(containers[index], sas, ObjList, prefixes, headers, keyPrefix, delimiter, remaining, includeSnapshots, includeMetadata, includeUncommittedBlobs, listAll, ref marker);
					// The marker returned for the container is stored back on the parameter
					// object, so the next DSList call with the same object resumes from it.
					if (Data is TElWinAzureObjectListParams)
					{
						(Data as TElWinAzureObjectListParams).FLastMarker = marker;
					}
					// The cap is measured against ObjList.Count, which also counts any items the
					// list held before the call. For example, maxKeys 100 with 60 objects after
					// the first container leaves 40 for the next; reaching 100 stops the loop.
					if (maxKeys > 0)
					{
						remaining = maxKeys - ObjList.Count;
						if (remaining <= 0)
						{
							break;
						}
					}
				}
			}
			finally
			{
				// The container name list is freed even when a request throws.
				object disposed = containers;
				SBUtils.__Global.FreeAndNil(ref disposed);
				containers = (SBStringList.TElStringList)disposed;
			}
			DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
		}
		
		/// <summary>
		/// Fills the ref outputs with a blob's properties and user metadata, either from a HEAD
		/// request or from embedded security metadata when FEmbeddedMetadataMode is set. Metadata
		/// must be non-null, because it is cleared unconditionally.
		/// </summary>
		protected internal void GetObjectInfo(string ContainerName, string Name, string SharedAccessSignature, SBStringList.TElStringList Headers, SBStringList.TElStringList Metadata, ref string ContentType, ref string ContentEncoding, ref string ContentLanguage, ref string ContentMD5, ref string ETag, ref long SeqNum, ref System.DateTime LastModified, ref long Size, ref long AllocatedSize, ref bool Locked, ref string CopyStatus, ref string LeaseStatus, ref byte[] PlainSecMetadata)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperSeverityLevel.dslError)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "ContainerName: " + ContainerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "Name: " + Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "SharedAccessSignature: " + (string.IsNullOrEmpty(SharedAccessSignature) ? "" : "(hidden)"));
				if (Headers != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "Headers:");
					for (int i = 0; i < Headers.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", Headers[i]);
					}
				}
			}
			// PlainSecMetadata stays empty unless the embedded-metadata branch finds bytes.
			PlainSecMetadata = SBUtils.__Global.EmptyArray();
			if (!FEmbeddedMetadataMode)
			{
				// Caller headers are copied into a fresh list. The copy is freed right after
				// PrepareHTTPRequest returns, so PrepareHTTPRequest must have taken what it needs
				// from the list before then.
				SBStringList.TElStringList requestHeaders = new SBStringList.TElStringList();
				try
				{
					if (Headers != null)
					{
						for (int i = 0; i < Headers.Count; i++)
						{
							requestHeaders.Add(Headers[i]);
						}
					}
					PrepareHTTPRequest("HEAD", FAccountName, ContainerName, Name, null, "", "", 0L, requestHeaders, SharedAccessSignature, "", null);
				}
				finally
				{
					object disposed = requestHeaders;
					SBUtils.__Global.FreeAndNil(ref disposed);
					requestHeaders = (SBStringList.TElStringList)disposed;
				}
				string httpPrefix = GetHTTPPrefix();
				int status;
				try
				{
					status = FHTTPClient.Head(httpPrefix + GetResourceURL(true, FAccountName, ContainerName, Name, null, SharedAccessSignature, false));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
				// A HEAD request must return exactly 200; anything else throws before any output
				// beyond PlainSecMetadata is set.
				if (status != 200)
				{
					throw new EElWinAzureDataStorageError(129029, status, "HTTP request failed with code {0}, message is {1}", status, FHTTPClient.ServerReasonPhrase);
				}
			}
			else
			{
				byte[] secMetadata = SBUtils.__Global.EmptyArray();
				// The read parameters use no access condition, an empty string, zero and no header
				// lists, so only container, name and SAS steer the lookup.
				TElWinAzureObjectReadParams readParams = new TElWinAzureObjectReadParams(ContainerName, Name, SharedAccessSignature, TSBWinAzureObjectAccessCondition.msoaNone, System.DateTime.Now, "", 0L, (SBStringList.TElStringList)null, (SBStringList.TElStringList)null);
				try
				{
					// In this branch no HEAD is sent here, so the header parsing below reads
					// whatever FAzHeaders and the client's response headers hold after
					// DSGetEmbSecMetadata returns.
					DSGetEmbSecMetadata(null, readParams, ref secMetadata);
					if (secMetadata != null && secMetadata.Length > 0)
					{
						// A clone is taken so that PlainSecMetadata does not share the array that
						// DSGetEmbSecMetadata filled.
						PlainSecMetadata = SBUtils.__Global.CloneArray(secMetadata);
					}
				}
				finally
				{
					object disposed = readParams;
					SBUtils.__Global.FreeAndNil(ref disposed);
					readParams = (TElWinAzureObjectReadParams)disposed;
				}
			}
			// -1 marks "size not known yet"; the metadata loop or the Content-Length header may
			// replace it.
			Size = -1L;
			Metadata.Clear();
			int azHeaderCount = FAzHeaders.Count;
			for (int i = 0; i < azHeaderCount; i++)
			{
				// The prefix "x-ms-meta-" is ten characters long, which is why the substring
				// starts at 10. For example, "x-ms-meta-Color: red" becomes "Color: red", then the
				// pair "Color=red".
				if (SBStrUtils.__Global.StringStartsWith(FAzHeaders[i], "x-ms-meta-"))
				{
					string line = SBStrUtils.__Global.StringSubstring(FAzHeaders[i], 10);
					string key, value;
					if (SBStrUtils.__Global.StringSplitPV(line, out key, out value, ':'))
					{
						key = SBStrUtils.__Global.StringTrim(key);
						value = SBStrUtils.__Global.StringTrim(value);
						Metadata.Add(key + "=" + value);
						// A metadata entry named by FContentLengthMetadataID sets Size from its
						// value, or -1 if the value does not parse as a number.
						if (SBUtils.__Global.CompareStr(key, FContentLengthMetadataID) == 0)
						{
							Size = SBStrUtils.__Global.StrToInt64Def(value, -1L);
						}
					}
				}
			}
			// Every output except AllocatedSize is reset, so an absent header yields an empty
			// string, -1, false or the current time. AllocatedSize keeps the caller's value when
			// no Content-Length arrives.
			ContentType = "";
			ContentEncoding = "";
			ContentLanguage = "";
			ContentMD5 = "";
			LastModified = System.DateTime.Now;
			ETag = "";
			SeqNum = -1L;
			CopyStatus = "";
			LeaseStatus = "";
			Locked = false;
			int responseHeaderCount = FHTTPClient.ResponseHeaders.Count;
			for (int i = 0; i < responseHeaderCount; i++)
			{
				string header = FHTTPClient.ResponseHeaders[i];
				string headerName, headerValue;
				// Header lines without a colon are skipped.
				if (!SBStrUtils.__Global.StringSplitPV(header, out headerName, out headerValue, ':'))
				{
					continue;
				}
				headerName = SBStrUtils.__Global.StringTrim(headerName);
				headerValue = SBStrUtils.__Global.StringTrim(headerValue);
				if (SBUtils.__Global.CompareStr(headerName, "Content-Type") == 0)
				{
					ContentType = headerValue;
				}
				else if (SBUtils.__Global.CompareStr(headerName, "Content-Encoding") == 0)
				{
					ContentEncoding = headerValue;
				}
				else if (SBUtils.__Global.CompareStr(headerName, "Content-Language") == 0)
				{
					ContentLanguage = headerValue;
				}
				else if (SBUtils.__Global.CompareStr(headerName, "Content-Length") == 0)
				{
					// Content-Length always sets AllocatedSize, but it sets Size only if metadata
					// did not. For example, metadata length 1000 and Content-Length 1024 give Size
					// 1000 and AllocatedSize 1024.
					AllocatedSize = SBStrUtils.__Global.StrToInt64Def(headerValue, -1L);
					if (Size == -1L)
					{
						Size = AllocatedSize;
					}
				}
				else if (SBUtils.__Global.CompareStr(headerName, "Content-MD5") == 0)
				{
					ContentMD5 = headerValue;
				}
				else if (SBUtils.__Global.CompareStr(headerName, "x-ms-blob-sequence-number") == 0)
				{
					// StrToIntDef parses into an int that is widened to long; a value that does
					// not parse gives -1.
					SeqNum = SBStrUtils.__Global.StrToIntDef(headerValue, -1);
				}
				else if (SBUtils.__Global.CompareStr(headerName, "x-ms-lease-status") == 0)
				{
					// Locked is true only for the exact value "locked"; any other lease status
					// leaves it false but is still copied to LeaseStatus.
					Locked = SBUtils.__Global.CompareStr(headerValue, "locked") == 0;
					LeaseStatus = headerValue;
				}
				else if (SBUtils.__Global.CompareStr(headerName, "ETag") == 0)
				{
					ETag = headerValue;
				}
				else if (SBUtils.__Global.CompareStr(headerName, "Last-Modified") == 0)
				{
					// Last-Modified is converted from HTTP date format; without that header the
					// value stays the current time set above.
					LastModified = SBHTTPSCommon.TElHTTPUtils.HTTPTimeToDateTime(headerValue);
				}
				else if (SBUtils.__Global.CompareStr(headerName, "x-ms-copy-status") == 0)
				{
					CopyStatus = headerValue;
				}
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperSeverityLevel.dslError)
			{
				if (Metadata != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "Metadata:");
					int metadataCount = Metadata.Count;
					for (int i = 0; i < metadataCount; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", Metadata[i]);
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "ContentType: " + ContentType);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "ContentEncoding: " + ContentEncoding);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "ContentLanguage: " + ContentLanguage);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "ContentMD5: " + ContentMD5);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "SeqNum: " + SBStrUtils.__Global.IntToStr(SeqNum));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "LastModified: " + SBUtils.__Global.DateTimeToString(LastModified));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "AllocatedSize: " + SBStrUtils.__Global.IntToStr(AllocatedSize));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "Locked: " + SBUtils.__Global.SBBoolToStr(Locked));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "CopyStatus: " + CopyStatus);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "LeaseStatus: " + LeaseStatus);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", "PlainSecMetadata:");
				// A null array is dumped with length 0.
				int secMetadataLength = PlainSecMetadata != null ? PlainSecMetadata.Length : 0;
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "GetObjectInfo", PlainSecMetadata, 0, secMetadataLength);
			}
		}
		
		/// <summary>
		/// Lists one container, one page or all pages, appending objects and prefixes through
		/// ProcessBlobList. With ListAll false the marker for the next page is returned in Marker.
		/// With ListAll true, Marker is left as passed.
		/// </summary>
		protected internal void InternalList(string ContainerName, string SharedAccessSignature, SBDataStorage.TElDataStorageObjectList Objects, SBStringList.TElStringList Prefixes, SBStringList.TElStringList Headers, string KeyPrefix, string Delimiter, int MaxKeys, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, bool ListAll, ref string Marker)
		{
			int status;
			int remaining;
			int received = 0;
			string currentMarker;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperSeverityLevel.dslError)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "ContainerName: " + ContainerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "SharedAccessSignature: " + (string.IsNullOrEmpty(SharedAccessSignature) ? "" : "(hidden)"));
				if (Objects != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Objects:");
					int objectCount = Objects.Count;
					for (int i = 0; i < objectCount; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Name: " + Objects[i].Name);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Secured: " + SBUtils.__Global.SBBoolToStr(Objects[i].Secured));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "RawSize: " + SBStrUtils.__Global.IntToStr(Objects[i].RawSize));
					}
				}
				if (Prefixes != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Prefixes:");
					int prefixCount = Prefixes.Count;
					for (int i = 0; i < prefixCount; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", Prefixes[i]);
					}
				}
				if (Headers != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Headers:");
					int headerCount = Headers.Count;
					for (int i = 0; i < headerCount; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", Headers[i]);
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "KeyPrefix: " + KeyPrefix);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Delimiter: " + Delimiter);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "MaxKeys: " + SBStrUtils.__Global.IntToStr(MaxKeys));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "IncludeSnapshots: " + SBUtils.__Global.SBBoolToStr(IncludeSnapshots));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "IncludeMetadata: " + SBUtils.__Global.SBBoolToStr(IncludeMetadata));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "IncludeUncommittedBlobs: " + SBUtils.__Global.SBBoolToStr(IncludeUncommittedBlobs));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "ListAll: " + SBUtils.__Global.SBBoolToStr(ListAll));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Marker: " + Marker);
			}
			// ListAll always starts from the first page and ignores the incoming Marker; otherwise
			// listing resumes at the caller's marker.
			if (ListAll)
			{
				currentMarker = "";
			}
			else
			{
				currentMarker = Marker;
			}
			// remaining caps each page's maxresults and shrinks as pages arrive; values of zero or
			// below send no cap.
			remaining = MaxKeys;
			while (true)
			{
				SBStringList.TElStringList query = new SBStringList.TElStringList();
				try
				{
					// Each page builds a fresh query list, so parameters from the previous page
					// never accumulate.
					query.Add("restype=container");
					query.Add("comp=list");
					if (!string.IsNullOrEmpty(KeyPrefix))
					{
						query.Add("prefix=" + KeyPrefix);
					}
					if (!string.IsNullOrEmpty(Delimiter))
					{
						query.Add("delimiter=" + Delimiter);
					}
					if (!string.IsNullOrEmpty(currentMarker))
					{
						query.Add("marker=" + currentMarker);
					}
					if (remaining > 0)
					{
						query.Add("maxresults=" + SBStrUtils.__Global.IntToStr(remaining));
					}
					// Each chosen option is appended with an encoded comma, and the final three
					// characters are then cut off. For example, snapshots plus metadata gives
					// "include=snapshots%2Cmetadata%2C", trimmed to
					// "include=snapshots%2Cmetadata".
					if (IncludeSnapshots || IncludeMetadata || IncludeUncommittedBlobs)
					{
						string include = "include=";
						if (IncludeSnapshots)
						{
							include = include + "snapshots%2C";
						}
						if (IncludeMetadata)
						{
							include = include + "metadata%2C";
						}
						if (IncludeUncommittedBlobs)
						{
							include = include + "uncommittedblobs%2C";
						}
						include = SBStrUtils.__Global.StringSubstring(include, 0, include.Length - 3);
						query.Add(include);
					}
					// An empty blob name addresses the container itself, and the query list
					// carries the list operation.
					PrepareHTTPRequest("GET", FAccountName, ContainerName, "", query, "", "", 0L, Headers, SharedAccessSignature, "", null);
					string httpPrefix = GetHTTPPrefix();
					try
					{
						status = FHTTPClient.Get(httpPrefix + GetResourceURL(true, FAccountName, ContainerName, "", query, SharedAccessSignature, false));
					}
					finally
					{
						FinalizeHTTPRequest();
					}
				}
				finally
				{
					object disposed = query;
					SBUtils.__Global.FreeAndNil(ref disposed);
					query = (SBStringList.TElStringList)disposed;
				}
				// The query list is already freed here, but status was assigned before the finally
				// ran, so the check sees the real code.
				if (status != 200)
				{
					throw new EElWinAzureDataStorageError(129029, status, "HTTP request failed with code {0}, message is {1}", status, FHTTPClient.ServerReasonPhrase);
				}
				// ProcessBlobList reads the response body from FOutputStream, appends to Objects
				// and Prefixes, and updates currentMarker and received.
				ProcessBlobList(ContainerName, FOutputStream, Objects, Prefixes, ref currentMarker, ref received);
				// Single-page mode returns the server's next marker to the caller, which may be
				// empty when nothing is left.
				if (!ListAll)
				{
					Marker = currentMarker;
					break;
				}
				// An empty marker means the server has no further pages.
				if (string.IsNullOrEmpty(currentMarker))
				{
					break;
				}
				// Under a cap, received is subtracted from remaining. For example, MaxKeys 50 and
				// received 30 leave 20 as maxresults for the next request; zero or less ends the
				// loop.
				if (MaxKeys > 0)
				{
					remaining -= received;
					if (remaining <= 0)
					{
						break;
					}
				}
			}
			// Logs the outgoing Marker, which differs from the incoming one only in single-page
			// mode.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperSeverityLevel.dslError)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "InternalList", "Marker: " + Marker);
			}
		}
	}
#endregion
}
