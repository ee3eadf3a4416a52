/*
 * Implements the Azure blob storage hooks of the data-storage base class: a server-side copy,
 * reading and writing a base64 "security metadata" value kept among a blob's metadata entries, and
 * creating and freeing object descriptors. Each hook brackets its work with DSStartOperation and
 * DSFinishOperation. Requests are built by passing headers to PrepareHTTPRequest, sent with
 * FHTTPClient.Put to GetHTTPPrefix plus GetResourceURL, and closed with FinalizeHTTPRequest. Blob
 * properties and metadata come from GetObjectInfo, whose metadata list holds name/value strings
 * split with StringSplitPV. A blob is named either by a TElWinAzureDataStorageObject, which
 * carries no SAS, or by a params object carrying container, name, SAS and optional extra headers.
 */
namespace SBWinAzureDataStorage
{
	using SBDataStorage;
	using System;
	using SBDumper;
	using SBUtils;
	using SBStringList;
	using SBXMLUtils;
	using SBEncoding;
	using SBStrUtils;
	using SBHTTPSClient;
	using System.IO;
	using SBThreading;
	using SBTypes;
	using SBBaseClasses;
	
	public partial class TElWinAzureDataStorage : SBDataStorage.TElCustomDataStorage
	{
		/// <summary>
		/// Starts a server-side blob copy by sending a PUT with an x-ms-copy-source header to the
		/// destination, then returns a descriptor for the destination blob. When Wait is set, it
		/// polls that descriptor until the copy finishes, fails or times out. Unless metadata is
		/// preserved or embedded mode is on, it writes a content-length entry, the security
		/// metadata and the caller's metadata entries onto the new blob.
		/// </summary>
		protected internal override SBDataStorage.TElCustomDataStorageObject DSRawCopyObject(SBDataStorage.TElCustomDataStorageObject Obj, System.Object Data, byte[] SecMetadata, bool PreserveMetadata, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
		{
			TElCustomDataStorageObject result = default(TElCustomDataStorageObject);
			TElWinAzureDataStorage _;
			_ = this;
			string Uri;
			int Ret;
			SBStringList.TElStringList Headers;
			int I;
			string Value;
			string MetadataID;
			System.IO.Stream Stream;
			string SourceName;
			string SourceContainerName;
			string DestName;
			string DestContainerName;
			string SourceSAS;
			string DestSAS;
			string CID = null;
			string CType = null;
			string CEnc = null;
			string CLang = null;
			string CMD5 = null;
			string CETag = null;
			string CStatus = null;
			string ResID;
			bool Locked = false;
			long Sz = 0;
			long ASz = 0;
			long SeqN = 0;
			SBStringList.TElStringList MD;
			bool Wait;
			bool DoWait;
			TElWinAzureObjectCopyParams TargetParams = default(TElWinAzureObjectCopyParams);
			SBStringList.TElStringList MetaHeaders;
			System.DateTime LastMod = default(System.DateTime);
			string Str;
			uint TickC;
			object Tmp;
			string LeaseID = null;
			byte[] Metadata = default(byte[]);
			// Security metadata is dumped only at the binary detail level, and a null array is
			// logged with length 0 so the dump call never dereferences it.
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary((TSBDumperDetailLevel)(5), _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", SecMetadata, 0, ((SecMetadata
				!= null)
				? (SecMetadata.Length)
				: (0)
				));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "PreserveMetadata: " + (SBUtils.__Global.SBBoolToStr(PreserveMetadata)));
			}
			// This check runs before DSStartOperation, so the rejected call leaves no operation
			// started. Empty or null SecMetadata passes even in embedded mode.
			if ((FEmbeddedMetadataMode ? ((SecMetadata != null) ? (SecMetadata.Length > 0) : false) : false))
			{
				throw new EElWinAzureDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
			}
			_.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
			// Explicit copy parameters take priority over Obj. They supply both sides of the copy,
			// both SAS values, the lease and the wait flag.
			if (Data is TElWinAzureObjectCopyParams)
			{
				TargetParams = Data as TElWinAzureObjectCopyParams;
				SourceContainerName = TargetParams.ContainerName;
				SourceName = TargetParams.Name;
				DestContainerName = TargetParams.DestContainerName;
				DestName = TargetParams.DestName;
				SourceSAS = TargetParams.SharedAccessSignature;
				DestSAS = TargetParams.DestSharedAccessSignature;
				LeaseID = TargetParams.LeaseID;
				Wait = TargetParams.Wait;
			}
			else
			{
				// Without parameters the copy stays in the source container, uses no SAS and does
				// not wait.
				if ((Obj is TElWinAzureDataStorageObject))
				{
					TargetParams = null;
					SourceSAS = "";
					DestSAS = "";
					SourceContainerName = (Obj as TElWinAzureDataStorageObject).ContainerName;
					SourceName = (Obj as TElWinAzureDataStorageObject).Name;
					DestContainerName = SourceContainerName;
					Wait = false;
					// Tries counter values 0, 1, 2 and so on, asking inx for a name each time, and
					// keeps the first name for which ObjectExists reports no blob. For example, if
					// the names for 0 and 1 exist and the name for 2 does not, DestName becomes
					// the name for 2. The loop has no upper bound.
					bool Found = false;
					I = 0;
					do
					{
						DestName = inx(SourceName, I);
						if (!(_.ObjectExists(DestContainerName, DestName)))
						{
							Found = true;
						}
						else
						{
							I++;
						}
					}
					while (!Found);
				}
				else
				{
					// Reached when Data is not copy parameters and Obj is not an Azure object.
					throw new EElWinAzureDataStorageError(129030, "Bad parameters");
				}
			}
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "SourceContainer: " + SourceContainerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "SourceName: " + SourceName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "DestContainer: " + DestContainerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "DestName: " + DestName);
				// Only whether a SAS is present is logged, as "<hidden>", so the signature itself
				// is not written to the dump.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "SAS: " + ((SourceSAS != null ? SourceSAS.Length : 0) > 0 ? "<hidden>" : ""));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "DestSAS: " + ((DestSAS != null ? DestSAS.Length : 0) > 0 ? "<hidden>" : ""));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "LeaseID: " + LeaseID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "Wait: " + (SBUtils.__Global.SBBoolToStr(Wait)));
			}
			DoWait = Wait;
			// The destination name is validated before any request, including a name generated by
			// the loop above.
			_.ValidateObjectName(DestName);
			Value = "";
			Headers = new SBStringList.TElStringList();
			try
			{
				// The copy source address carries SourceSAS when one is set.
				Headers.Add("x-ms-copy-source: " + _.GetHTTPPrefix() + _.GetResourceURL(true, FAccountName, SourceContainerName, SourceName,  null, SourceSAS, false));
				// The lease header is sent only for a non-empty LeaseID. Null and "" both skip it.
				if ((LeaseID != null ? LeaseID.Length : 0) > 0)
					Headers.Add("x-ms-lease-id: " + LeaseID);
				// The size entry is written only when the service would otherwise drop the
				// source's metadata and embedded mode is off. The source size is read with
				// GetObjectInfo and stored under FContentLengthMetadataID. For example, a
				// 1048576-byte source adds "x-ms-meta-<id>: 1048576".
				if ((!PreserveMetadata && !(FEmbeddedMetadataMode)))
				{
					MetadataID = FContentLengthMetadataID;
					MD = new SBStringList.TElStringList();
					try
					{
						_.GetObjectInfo(SourceContainerName, SourceName, SourceSAS, null, MD, ref CID, ref CType, ref CEnc, ref CLang, ref CMD5, ref SeqN, ref LastMod, ref Sz, ref ASz, ref Locked, ref CETag, ref CStatus, ref Metadata);
						Value = SBStrUtils.__Global.IntToStr(Sz);
					}
					finally
					{
						// FreeAndNil takes an object reference by ref, so the typed list goes
						// through Tmp and is cast back. The same pattern frees every list in this
						// file.
						Tmp = MD;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						MD = Tmp as SBStringList.TElStringList;
					}
					Str = "x-ms-meta-" + MetadataID + ": " + Value;
					Headers.Add(Str);
				}
				// Source conditions use the x-ms-source-* headers, which the service checks
				// against the source blob. Destination conditions below use the plain If-*
				// headers, which apply to the blob being written. Only one condition of each kind
				// can be sent.
				if (TargetParams != null)
				{
					if (TargetParams.Condition == TSBWinAzureObjectAccessCondition.msoaIfModifiedSince)
					{
						Value = SBXMLUtils.__Global.DateTimeToXMLString(TargetParams.DateTime);
						Headers.Add("x-ms-source-if-modified-since: " + Value);
					}
					else if (TargetParams.Condition == TSBWinAzureObjectAccessCondition.msoaIfUnmodifiedSince)
					{
						Value = SBXMLUtils.__Global.DateTimeToXMLString(TargetParams.DateTime);
						Headers.Add("x-ms-source-if-unmodified-since: " + Value);
					}
					else if (TargetParams.Condition == TSBWinAzureObjectAccessCondition.msoaIfMatch)
						Headers.Add("x-ms-source-if-match: " + TargetParams.ETag);
					else if (TargetParams.Condition == TSBWinAzureObjectAccessCondition.msoaIfNoneMatch)
						Headers.Add("x-ms-source-if-none-match: " + TargetParams.ETag);
					if (TargetParams.DestCondition == TSBWinAzureObjectAccessCondition.msoaIfModifiedSince)
					{
						Value = SBXMLUtils.__Global.DateTimeToXMLString(TargetParams.DestDateTime);
						Headers.Add("If-Modified-Since: " + Value);
					}
					else if (TargetParams.DestCondition == TSBWinAzureObjectAccessCondition.msoaIfUnmodifiedSince)
					{
						Value = SBXMLUtils.__Global.DateTimeToXMLString(TargetParams.DestDateTime);
						Headers.Add("If-Unmodified-Since: " + Value);
					}
					else if (TargetParams.DestCondition == TSBWinAzureObjectAccessCondition.msoaIfMatch)
						Headers.Add("If-Match: " + TargetParams.DestETag);
					else if (TargetParams.DestCondition == TSBWinAzureObjectAccessCondition.msoaIfNoneMatch)
						Headers.Add("If-None-Match: " + TargetParams.DestETag);
					// Caller headers are appended verbatim after the generated ones, without any
					// check for duplicates.
					if (TargetParams.Headers != null)
					{
						for (I = 0; I < TargetParams.Headers.Count; I++)
						{
							Headers.Add(TargetParams.Headers[I]);
						}
					}
				}
				// The same guard as the size entry: metadata is rebuilt only when it is not being
				// preserved and embedded mode is off.
				if ((!PreserveMetadata && !(FEmbeddedMetadataMode)))
				{
					// Security metadata is stored as one base64 value under FSecMetadataID and is
					// skipped when empty or null.
					if ((SecMetadata != null ? SecMetadata.Length : 0) > 0)
					{
						MetadataID = FSecMetadataID;
						Value = SBEncoding.__Global.Base64EncodeArray(SecMetadata, false);
						Str = "x-ms-meta-" + MetadataID + ": " + Value;
						Headers.Add(Str);
					}
					// Metadata comes from the parameters when given, otherwise from the source
					// object. Entries that StringSplitPV cannot split into a name and value are
					// skipped silently.
					if (TargetParams != null)
						MetaHeaders = TargetParams.Metadata;
					else if (TargetParams == null && Obj != null)
						MetaHeaders = ((Obj as TElWinAzureDataStorageObject)).Metadata;
					else
						MetaHeaders = null;
					if (MetaHeaders != null)
					{
						for (I = 0; I < MetaHeaders.Count; I++)
						{
							if (SBStrUtils.__Global.StringSplitPV(MetaHeaders[I], out MetadataID, out Value))
							{
								Str = "x-ms-meta-" + MetadataID + ": " + Value;
								Headers.Add(Str);
							}
						}
					}
				}
				ResID = "";
				// All request headers must already be in Headers here. The list is freed in the
				// finally block right after this call, before the PUT is sent.
				_.PrepareHTTPRequest("PUT", FAccountName, DestContainerName, DestName,  null, "",  "", 0, Headers, DestSAS, ResID,  null);
			}
			finally
			{
				Tmp = Headers;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Headers = Tmp as SBStringList.TElStringList;
			}
			Uri = _.GetHTTPPrefix();
			try
			{
				Stream = new System.IO.MemoryStream();
				try
				{
					// The copy request has an empty body. The service copies the data itself from
					// the x-ms-copy-source address.
					Ret = FHTTPClient.Put(Uri + _.GetResourceURL(true, FAccountName, DestContainerName, DestName,  null, DestSAS, false), "");
				}
				finally
				{
					Tmp = Stream;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Stream = Tmp as System.IO.Stream;
				}
			}
			finally
			{
				// FinalizeHTTPRequest runs even if Put throws, closing the request opened by
				// PrepareHTTPRequest.
				_.FinalizeHTTPRequest();
			}
			// Both 201 and 202 count as success, since the service may finish the copy at once or
			// accept it to finish in the background.
			if ((Ret != 201 && Ret != 202))
			{
				throw new EElWinAzureDataStorageError(129029, Ret, "HTTP request failed with code {0}, message is {1}", Ret, FHTTPClient.ServerReasonPhrase);
			}
			// The timeout clock starts after the PUT succeeds, so request time is not counted
			// against FCopyTimeout.
			TickC = SBUtils.__Global.GetTickCount();
			// The returned descriptor is also the source of CopyStatus for the wait loop below.
			result = _.AcquireObject(DestContainerName, DestName, DestSAS);
			if (DoWait)
			{
				while (true)
				{
					Str = ((result as TElWinAzureDataStorageObject)).CopyStatus;
					// An empty status or "success" ends the wait. Any other status except
					// "aborted" and "failed" keeps the loop polling.
					if ((Str != null ? Str.Length : 0) == 0 || Str == "success")
						break;
					if (Str == "aborted" || Str == "failed")
						throw new EElWinAzureDataStorageError(129080, "Copy operation aborted or failed");
					// FCopyTimeout of 0 means wait without limit. Otherwise, for example with
					// 3000, the first check after more than 3000 ticks have elapsed throws, even
					// if the copy is still in progress.
					if ((FCopyTimeout != 0 && (int)(SBUtils.__Global.TickDiff(TickC, SBUtils.__Global.GetTickCount())) > FCopyTimeout))
						throw new EElWinAzureDataStorageError(129081, "Copy operation timed out");
					// The loop waits 500 ms and then refreshes the descriptor, because CopyStatus
					// changes only after Refresh reloads it from the service.
					SBThreading.__Global.Sleep(500);
					((result as TElWinAzureDataStorageObject)).Refresh();
				}
			}
			// Finish is reached only on success. Every throw above leaves the copy operation
			// unfinished.
			_.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0 && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "Result Name: " + result.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "Result Secured: " + (SBUtils.__Global.SBBoolToStr(result.Secured)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSRawCopyObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(result.RawSize));
			}
			return result;
		}
		
		/// <summary>
		/// Reads the blob's metadata and base64-decodes the entry named FSecMetadataID into
		/// SecMetadata. Returns true when the lookup ran, even if no such entry exists, in which
		/// case SecMetadata stays empty. Returns false only when DefaultExceptionHandler chooses to
		/// swallow an error.
		/// </summary>
		protected internal override bool DSGetSecMetadata(SBDataStorage.TElCustomDataStorageObject Obj, System.Object Data, ref byte[] SecMetadata)
		{
			bool result = false;
			TElWinAzureDataStorage _;
			_ = this;
			string ContainerName;
			string BlobName;
			SBStringList.TElStringList MD;
			string Name = null;
			string Value = null;
			string CID = null;
			string CType = null;
			string CEnc = null;
			string CLang = null;
			string CMD5 = null;
			string CETag = null;
			string CStatus = null;
			int I;
			string SAS;
			SBStringList.TElStringList Headers;
			System.DateTime LastMod = default(System.DateTime);
			long Sz;
			long ASz;
			long SeqN;
			bool Locked = false;
			bool Success;
			object Tmp;
			byte[] Metadata = default(byte[]);
			// Unlike the copy, this refuses embedded mode regardless of input, because the value
			// it reads lives outside the blob data.
			if (FEmbeddedMetadataMode)
			{
				throw new EElWinAzureDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
			}
			_.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
			Sz = 0;
			ASz = 0;
			SeqN = 0;
			Headers = null;
			// An Azure object takes precedence over Data. In that case no SAS and no extra headers
			// are used.
			if (Obj is TElWinAzureDataStorageObject)
			{
				ContainerName = (Obj as TElWinAzureDataStorageObject).ContainerName;
				BlobName = (Obj as TElWinAzureDataStorageObject).Name;
				SAS = "";
			}
			else if (Data is TElWinAzureBaseParams)
			{
				// The params' extra headers are passed on to GetObjectInfo, so a caller can add
				// request headers to this read.
				ContainerName = (Data as TElWinAzureBaseParams).ContainerName;
				BlobName = (Data as TElWinAzureBaseParams).Name;
				SAS = (Data as TElWinAzureBaseParams).SharedAccessSignature;
				Headers = (Data as TElWinAzureBaseParams).Headers;
			}
			else
			{
				throw new EElWinAzureDataStorageError(129030, "Bad parameters");
			}
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSGetSecMetadata", "ContainerName: " + ContainerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSGetSecMetadata", "BlobName: " + BlobName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSGetSecMetadata", "SAS: " + ((SAS != null ? SAS.Length : 0) > 0 ? "<hidden>" : ""));
			}
			Success = true;
			// SecMetadata is set to an empty array before the lookup, so a missing entry or a
			// swallowed error never leaves the caller's old bytes in place.
			SecMetadata = SBUtils.__Global.EmptyArray();
			try
			{
				MD = new SBStringList.TElStringList();
				try
				{
					// GetObjectInfo fills MD with the blob's metadata as name/value strings.
					_.GetObjectInfo(ContainerName, BlobName, SAS, Headers, MD, ref CID, ref CType, ref CEnc, ref CLang, ref CMD5, ref SeqN, ref LastMod, ref Sz, ref ASz, ref Locked, ref CETag, ref CStatus, ref Metadata);
					for (I = 0; I < MD.Count; I++)
					{
						if (!(SBStrUtils.__Global.StringSplitPV(MD[I], out Name, out Value)))
							continue;
						// Names must match FSecMetadataID exactly, as judged by CompareStr. Only
						// the first match is decoded.
						if (SBUtils.__Global.CompareStr(Name, FSecMetadataID) == 0)
						{
							SecMetadata = SBEncoding.__Global.Base64DecodeArray(Value);
							break;
						}
					}
				}
				finally
				{
					Tmp = MD;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					MD = Tmp as SBStringList.TElStringList;
				}
			}
			catch (System.Exception E)
			{
				// DefaultExceptionHandler decides whether the error propagates. When it returns
				// false, the error becomes a false result instead.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, _.InternalObjectID))
					throw;
				Success = false;
			}
			_.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSGetSecMetadata", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary((TSBDumperDetailLevel)(5), _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSGetSecMetadata", SecMetadata, 0, ((SecMetadata
				!= null)
				? (SecMetadata.Length)
				: (0)
				));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSGetSecMetadata", "Result: " + (SBUtils.__Global.SBBoolToStr(Success)));
			}
			// The result is reported after DSFinishOperation, which runs on both the true and
			// false paths.
			result = Success;
			return result;
		}
		
		/// <summary>
		/// Replaces the security metadata value on a blob while keeping its other metadata entries.
		/// It reads the current entries, rebuilds the full list with the new base64 value, and
		/// sends it in a comp=metadata PUT.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] SecMetadata, SBDataStorage.TElCustomDataStorageObject Obj, System.Object Data)
		{
			TElWinAzureDataStorage _;
			_ = this;
			string ContainerName;
			string BlobName;
			SBStringList.TElStringList Headers;
			SBStringList.TElStringList Query;
			SBStringList.TElStringList MD;
			string Resource;
			int Ret;
			string Name = null;
			string Value = null;
			string CID = null;
			string CType = null;
			string CEnc = null;
			string CLang = null;
			string CMD5 = null;
			string CETag = null;
			string CStatus = null;
			long Sz = 0;
			System.DateTime LastMod = default(System.DateTime);
			int I;
			long ASz = 0;
			long SeqN = 0;
			bool Locked;
			string SAS;
			string MDStr;
			object Tmp;
			byte[] Metadata = default(byte[]);
			Locked = false;
			MDStr = null;
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSSetSecMetadata", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary((TSBDumperDetailLevel)(5), _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSSetSecMetadata", SecMetadata, 0, ((SecMetadata
				!= null)
				? (SecMetadata.Length)
				: (0)
				));
			}
			// The dump above runs first, so SecMetadata is logged even when embedded mode then
			// rejects the call.
			if (FEmbeddedMetadataMode)
			{
				throw new EElWinAzureDataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
			}
			_.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWriteInfo);
			// Same source choice as DSGetSecMetadata, but extra headers from the params are not
			// used here.
			if (Obj is TElWinAzureDataStorageObject)
			{
				ContainerName = (Obj as TElWinAzureDataStorageObject).ContainerName;
				BlobName = (Obj as TElWinAzureDataStorageObject).Name;
				SAS = "";
			}
			else if (Data is TElWinAzureBaseParams)
			{
				ContainerName = (Data as TElWinAzureBaseParams).ContainerName;
				BlobName = (Data as TElWinAzureBaseParams).Name;
				SAS = (Data as TElWinAzureBaseParams).SharedAccessSignature;
			}
			else
			{
				throw new EElWinAzureDataStorageError(129030, "Bad parameters");
			}
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSSetSecMetadata", "ContainerName: " + ContainerName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSSetSecMetadata", "BlobName: " + BlobName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSSetSecMetadata", "SAS: " + ((SAS != null ? SAS.Length : 0) > 0 ? "<hidden>" : ""));
			}
			Headers = new SBStringList.TElStringList();
			try
			{
				// Headers receives the blob's current metadata entries, not request headers, from
				// the metadata list argument of GetObjectInfo.
				_.GetObjectInfo(ContainerName, BlobName, SAS,  null, Headers, ref CID, ref CType, ref CEnc, ref CLang, ref CMD5, ref Sz, ref LastMod, ref SeqN, ref ASz, ref Locked, ref CETag, ref CStatus, ref Metadata);
				Query = new SBStringList.TElStringList();
				MD = new SBStringList.TElStringList();
				try
				{
					// comp=metadata is added to both the signed request and the URL, so
					// PrepareHTTPRequest and GetResourceURL must receive the same Query list.
					Query.Add("comp=metadata");
					for (I = 0; I < Headers.Count; I++)
					{
						if ((SBStrUtils.__Global.StringSplitPV(Headers[I], out Name, out Value)))
						{
							// Set Blob Metadata replaces the blob's whole metadata set, so every
							// other entry is sent again. The old security entry is dropped here so
							// the new one below is the only one.
							if ((SBUtils.__Global.CompareStr(Name, FSecMetadataID) != 0))
							{
								MDStr = "x-ms-meta-" + Name + ": " + Value;
								MD.Add(MDStr);
							}
						}
					}
					// The new value is always added, so this call never removes the security
					// entry.
					Value = SBEncoding.__Global.Base64EncodeArray(SecMetadata, false);
					MDStr = "x-ms-meta-" + FSecMetadataID + ": " + Value;
					MD.Add(MDStr);
					_.PrepareHTTPRequest("PUT", FAccountName, ContainerName, BlobName, Query, "",  "", 0, MD, SAS,  "",  null);
					Resource = _.GetHTTPPrefix();
					try
					{
						// FinalizeHTTPRequest runs before the status check, so the request is
						// closed even when a non-200 status throws.
						Ret = FHTTPClient.Put(Resource + _.GetResourceURL(true, FAccountName, ContainerName, BlobName, Query, SAS, false), "");
					}
					finally
					{
						_.FinalizeHTTPRequest();
					}
					// Only 200 is accepted for a metadata write.
					if (Ret != 200)
					{
						throw new EElWinAzureDataStorageError(129029, Ret, "HTTP request failed with code {0}, message is {1}", Ret, FHTTPClient.ServerReasonPhrase);
					}
				}
				finally
				{
					Tmp = Query;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Query = Tmp as SBStringList.TElStringList;
					Tmp = MD;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					MD = Tmp as SBStringList.TElStringList;
				}
			}
			finally
			{
				// The metadata list is freed last, after Query and MD, because it encloses their
				// try block.
				Tmp = Headers;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Headers = Tmp as SBStringList.TElStringList;
			}
			_.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWriteInfo);
		}
		
		/// <summary>
		/// Builds a descriptor for the blob named by Data and fills its properties, metadata and
		/// plain security metadata from a single GetObjectInfo call. The descriptor is marked
		/// Secured when security metadata is present.
		/// </summary>
		protected internal override SBDataStorage.TElCustomDataStorageObject DSAcquireObject(System.Object Data)
		{
			TElCustomDataStorageObject result = default(TElCustomDataStorageObject);
			TElWinAzureDataStorage _;
			_ = this;
			SBStringList.TElStringList Meta;
			string ContentType = null;
			string ContentEncoding = null;
			string ContentLanguage = null;
			string ContentMD5 = null;
			string ETag = null;
			System.DateTime LastModified = default(System.DateTime);
			long SequenceNumber;
			long Size;
			long AllocatedSize;
			int Index;
			bool Locked;
			string ConditionStr;
			string Status;
			object Tmp;
			byte[] Metadata = default(byte[]);
			SequenceNumber = 0;
			Size = 0;
			AllocatedSize = 0;
			Locked = false;
			ConditionStr = null;
			Status = null;
			_.DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
			// Data must be base params. An existing object is not accepted here.
			if (!(Data is TElWinAzureBaseParams))
			{
				throw new EElWinAzureDataStorageError(129030, "Bad parameters");
			}
			// The descriptor is created before the service is queried. If DefaultExceptionHandler
			// swallows an error, it is still returned with only the fields set before the failure.
			result = 
			new TElWinAzureDataStorageObject(this, (Data as TElWinAzureBaseParams).ContainerName, (Data as TElWinAzureBaseParams).Name);
			Meta = new SBStringList.TElStringList();
			try
			{
				try
				{
					// The returned metadata list is copied into FMetadata with Assign. Metadata
					// holds plain security bytes and is cloned, so the descriptor does not share
					// the array.
					_.GetObjectInfo((Data as TElWinAzureBaseParams).ContainerName, (Data as TElWinAzureBaseParams).Name, (Data as TElWinAzureBaseParams).SharedAccessSignature, (Data as TElWinAzureBaseParams).Headers, Meta, ref ContentType, ref ContentEncoding, ref ContentLanguage, ref ContentMD5, ref ETag, ref SequenceNumber, ref LastModified, ref Size, ref AllocatedSize, ref Locked, ref ConditionStr, ref Status, ref Metadata);
					((result as TElWinAzureDataStorageObject)).FContentType = ContentType;
					((result as TElWinAzureDataStorageObject)).FContentEncoding = ContentEncoding;
					((result as TElWinAzureDataStorageObject)).FContentLanguage = ContentLanguage;
					((result as TElWinAzureDataStorageObject)).FContentMD5 = ContentMD5;
					((result as TElWinAzureDataStorageObject)).FETag = ETag;
					((result as TElWinAzureDataStorageObject)).FSequenceNumber = SequenceNumber;
					((result as TElWinAzureDataStorageObject)).FLastModified = LastModified;
					((result as TElWinAzureDataStorageObject)).FMetadata.Assign(Meta);
					((result as TElWinAzureDataStorageObject)).FSize = Size;
					((result as TElWinAzureDataStorageObject)).FAllocatedSize = AllocatedSize;
					((result as TElWinAzureDataStorageObject)).FLocked = Locked;
					((result as TElWinAzureDataStorageObject)).FPlainSecMetadata = SBUtils.__Global.CloneArray(Metadata);
					// Non-empty plain security bytes mark the descriptor as Secured.
					if ((Metadata != null ? Metadata.Length : 0) > 0)
					{
						((result as TElWinAzureDataStorageObject)).FSecured = true;
					}
					// A metadata entry also marks it Secured when the entry text starts with
					// FSecMetadataID. This is a prefix test, unlike the exact name comparison in
					// the read and write hooks.
					for (Index = 0; Index < Meta.Count; Index++)
					{
						if ((SBStrUtils.__Global.StringStartsWith(Meta[Index], FSecMetadataID)))
						{
							((result as TElWinAzureDataStorageObject)).FSecured = true;
							break;
						}
					}
				}
				catch (System.Exception E)
				{
					// When the handler returns true, the exception propagates and
					// DSFinishOperation is skipped.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E,_.InternalObjectID))
						throw;
				}
			}
			finally
			{
				Tmp = Meta;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Meta = Tmp as SBStringList.TElStringList;
			}
			_.DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
			if (SBDumper.__Global.Dumper != null && (int)(SBDumper.__Global.Dumper.Level) != 0 && result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSAcquireObject", "Result Name: " + result.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSAcquireObject", "Result Secured: " + (SBUtils.__Global.SBBoolToStr(result.Secured)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _.InternalObjectID, "Cloud", "SBWinAzureDataStorage", "TElWinAzureDataStorage", "DSAcquireObject", "Result RawSize: " + SBStrUtils.__Global.IntToStr(result.RawSize));
			}
			// The result is non-null on every path that returns, since it is created before the
			// lookup.
			return result;
		}
		
		/// <summary>
		/// Frees an Azure descriptor and writes the freed reference back into the caller's
		/// variable. Any other object type is rejected with "Bad parameters" before anything is
		/// freed.
		/// </summary>
		protected internal override void DSReleaseObject(ref SBDataStorage.TElCustomDataStorageObject Obj, System.Object Data)
		{
			object Tmp;
			if (!(Obj is TElWinAzureDataStorageObject))
			{
				throw new EElWinAzureDataStorageError(129030, "Bad parameters");
			}
			// Obj is ref, so the cast of Tmp after FreeAndNil updates the caller's own reference,
			// not just a local copy.
			Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = Tmp as SBDataStorage.TElCustomDataStorageObject;
		}
		
	}
	
}
