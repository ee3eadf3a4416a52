/*
 * Implements an S3-backed storage's copy, security-metadata read, object lookup, release, delete
 * and list operations. Most operations run between DSStartOperation and DSFinishOperation of the
 * same kind. Each HTTP call is built by PrepareHTTPRequest, sent through FHTTPClient, and followed
 * by FinalizeHTTPRequest in a finally block. Security metadata travels either as a base64
 * "x-amz-meta-" header named by FSecMetadataID or, when FEmbeddedMetadataMode is set, through the
 * embedded path. GetObjectInfo is shared by DSGetSecMetadata and DSAcquireObject; it fills a
 * "name=value" metadata list and content properties from the last response's headers.
 */
#pragma warning disable 1591

using System;
using System.IO;
using SBDataStorage;
using SBUtils;
using SBHTTPSCommon;
using SBHTTPSClient;
using SBStringList;
using SBStrUtils;
using SBXMLUtils;
using SBEncoding;
using SBBaseClasses;
using SBTypes;

namespace SBAWSDataStorage
{
	public partial class TElAWSS3DataStorage : TElCustomDataStorage
	{

		/// <summary>
		/// Copies an object with a server-side S3 copy: a PUT to the destination whose headers name
		/// the source, so no object bytes pass through this client. Explicit copy parameters choose
		/// both source and destination; a bare storage object is duplicated inside its own bucket
		/// under a generated free key.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSRawCopyObject(TElCustomDataStorageObject Obj, Object Data, byte[] SecMetadata, bool PreserveMetadata, TSBDataStorageProgressFunc ProgressFunc)
		{
			int Result = 0;

			string SourceBucket = null;
			string SourceKey = null;
			string DestBucket = null;
			string DestKey = null;
			
			int StatusCode = 0;
			string ErrorCode = null;
			string ErrorMessage = null;
			string RequestId = null;

			TElAWSS3ObjectCopyParams TypedData = null;
			
			// In embedded metadata mode a non-empty external security blob is refused. A null or
			// empty blob is still allowed, so plain copies keep working in that mode.
			if (FEmbeddedMetadataMode && (SecMetadata != null && SecMetadata.Length > 0))
				throw new EElAWSS3DataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
			
			DSStartOperation(TSBDataStorageOperation.dsoCopy);

			if (Data is TElAWSS3ObjectCopyParams)
			{
				TypedData = Data as TElAWSS3ObjectCopyParams;
				SourceBucket = TypedData.BucketName;
				SourceKey = TypedData.Key;
				
				DestBucket = TypedData.DestBucketName;
				DestKey = TypedData.DestKey;
			}
			else if (Obj is TElAWSS3DataStorageObject)
			{
				// copy within the same bucket
				
				SourceBucket = (Obj as TElAWSS3DataStorageObject).BucketName;
				SourceKey = (Obj as TElAWSS3DataStorageObject).Key;
				
				// A same-bucket copy needs a key that is not taken yet.
				DestBucket = SourceBucket;
			
				bool Exists = false;
				int N = 0;
			
				// The flag is set when ObjectExists reports the candidate key absent. N goes 0, 1,
				// 2… through GenerateCopyKey until a free key is found, with one existence request
				// per attempt.
				do 
				{
					DestKey = GenerateCopyKey(SourceKey, N);
					
					if (!ObjectExists(DestBucket, DestKey))
						Exists = true;
					else N++;
				} while (!Exists);
			}
			else
			{
				// Anything other than copy params or an S3 storage object is rejected before any
				// request is made.
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", SecMetadata, 0, (SecMetadata != null) ?SecMetadata.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "SourceBucket: " + SourceBucket);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "SourceKey: " + SourceKey);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "DestBucket: " + DestBucket);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "DestKey: " + DestKey);
			}
			// Only the destination key is validated, because the source key already names an
			// existing object.
			ValidateKeyName(DestKey);
			
			string DestEKey = EncodeKey(DestKey);
			string SourceEKey = EncodeKey(SourceKey);

			string BodyData = "";

			TElStringList Headers = new TElStringList();

			try
			{
				 // The copy source is the bucket name followed directly by the encoded source key.
				 // No separator is inserted here.
				 Headers.Add("x-amz-copy-source: /" + SourceBucket + SourceEKey);
				
				 // In S3, COPY keeps the source object's metadata, and REPLACE makes the request's
				 // x-amz-meta- headers the new metadata. The metadata headers below are added only
				 // in the REPLACE case.
				 if (PreserveMetadata)
					 Headers.Add("x-amz-metadata-directive: COPY");
				 else
					 Headers.Add("x-amz-metadata-directive: REPLACE");

				// At most one copy-source precondition header is added, chosen by Condition. If S3
				// finds the precondition false, the PUT does not return 200, and the status check
				// below raises.
				if (TypedData != null)
				{
					if ((Data as TElAWSS3ObjectCopyParams).Condition == TSBAWSS3ReadObjectCondition.awsrIfModifiedSince)
					{
						string S = SBXMLUtils.__Global.DateTimeToXMLString((Data as TElAWSS3ObjectCopyParams).DateTime);
						Headers.Add("x-amz-copy-source-if-modified-since: " + S);
					}
					else if ((Data as TElAWSS3ObjectCopyParams).Condition == TSBAWSS3ReadObjectCondition.awsrIfUnmodifiedSince)
					{
						string S = SBXMLUtils.__Global.DateTimeToXMLString((Data as TElAWSS3ObjectCopyParams).DateTime);
						Headers.Add("x-amz-copy-source-if-unmodified-since: " + S);
					}
					else if ((Data as TElAWSS3ObjectCopyParams).Condition == TSBAWSS3ReadObjectCondition.awsrIfMatch)
					{
						Headers.Add("x-amz-copy-source-if-match: " + (Data as TElAWSS3ObjectCopyParams).ETag);
					}
					else if ((Data as TElAWSS3ObjectCopyParams).Condition == TSBAWSS3ReadObjectCondition.awsrIfNoneMatch)
					{
						Headers.Add("x-amz-copy-source-if-none-match: " + (Data as TElAWSS3ObjectCopyParams).ETag);
					}
					
					// A storage class is sent only when it is non-empty. Otherwise S3 applies its
					// default.
					if ((Data as TElAWSS3ObjectCopyParams).StorageClass != null && (Data as TElAWSS3ObjectCopyParams).StorageClass.Length > 0)
						Headers.Add("x-amz-storage-class: " + (Data as TElAWSS3ObjectCopyParams).StorageClass);
					
					// Caller-supplied raw header lines are appended unchanged after the generated
					// ones.
					if ((Data as TElAWSS3ObjectCopyParams).Headers != null)
					{
						for (int i = 0; i <= (Data as TElAWSS3ObjectCopyParams).Headers.Count - 1; i++)
						{
							Headers.Add((Data as TElAWSS3ObjectCopyParams).Headers[i]);
						}
					}
				}

				if (!PreserveMetadata)
				{
					// Under REPLACE, the security blob goes out as one header: "x-amz-meta-" +
					// FSecMetadataID + ": " + base64 of the bytes. DSGetSecMetadata reads it back
					// under that ID.
					if (!FEmbeddedMetadataMode && SecMetadata != null && SecMetadata.Length > 0)
					{
						string ID = FSecMetadataID;
						string Value = SBEncoding.__Global.Base64EncodeArray(SecMetadata, false);

						string S = "x-amz-meta-" + ID + ": " + Value;

						Headers.Add(S);
					}
					
					// User metadata comes from the copy params when they were given, otherwise
					// from the source object. Each entry must be "name=value"; entries that
					// StringSplitPV cannot split are skipped silently.
					TElStringList M = null;
					if (TypedData != null)
					{
						M = (Data as TElAWSS3ObjectCopyParams).Metadata;
					}
					else if (Obj != null)
					{
						M = (Obj as TElAWSS3DataStorageObject).Metadata;
					}
					
					if (M != null)
					{
						for (int i = 0; i <= M.Count - 1; i++)
						{
							string Name = null;
							string Value = null;

							if (SBStrUtils.__Global.StringSplitPV(M[i], out Name, out Value))
							{
								string S = "x-amz-meta-" + Name + ": " + Value;

								Headers.Add(S);
							}
						}
					}
				}

				 // The request body is empty, and the signature uses the empty-payload hash to
				 // match it.
				 PrepareHTTPRequest("PUT", DestBucket, DestEKey, "", "", BodyData, GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			}
			finally
			{
				// The header list is freed whether or not request preparation succeeded.
				object Tmp = Headers;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Headers = Tmp as TElStringList;
			}
				
			string HTTPPrefix = GetHTTPPrefix();

			try
			{
				using (var Input = new MemoryStream())
				{
					// The PUT sends an empty stream because the copy is described entirely by the
					// headers prepared above.
					Result = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, DestBucket, DestEKey, ""), Input, false);
				}
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			
			// Only 200 counts as success. Any other status goes to RaiseServerError.
			if (Result != 200)
				RaiseServerError(Result);

			// The copy response body is parsed from FOutputStream into the status, error code,
			// message and request ID outputs.
			ProcessCopyResponse(FOutputStream, ref StatusCode, ref ErrorCode, ref ErrorMessage, ref RequestId);
			
			// The returned object is obtained through AcquireObject for the destination bucket and
			// key, not built from the source object.
			TElCustomDataStorageObject NewObj = AcquireObject(DestBucket, DestKey);
			
			DSFinishOperation(TSBDataStorageOperation.dsoCopy);
			
			return NewObj;
		}

		/// <summary>
		/// Returns the security blob stored as the metadata entry named FSecMetadataID. The result
		/// is false only when an exception was swallowed by DefaultExceptionHandler. A missing
		/// entry still returns true, with an empty array.
		/// </summary>
		protected internal override bool DSGetSecMetadata(TElCustomDataStorageObject Obj, Object Data, ref byte[] SecMetadata)
		{
			bool Result = true;

			string BucketName = null;
			string Key = null;
			
			string ContentType = null;
			string ContentDisposition = null;
			string ContentEncoding = null;
			string ETag = null;
			DateTime LastModified = default(DateTime);
			long Size = 0;
			byte[] PlainSecMetadata = null;

			// This reads only external, header-based metadata, so it is refused outright in
			// embedded mode.
			if (FEmbeddedMetadataMode)
				throw new EElAWSS3DataStorageError(129027, "An attempt to access external metadata objects was performed while in embedded metadata mode");
			
			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			
			// A storage object takes precedence over params when both are supplied.
			if (Obj is TElAWSS3DataStorageObject)
			{
				BucketName = (Obj as TElAWSS3DataStorageObject).BucketName;
				Key = (Obj as TElAWSS3DataStorageObject).Key;
			}
			else if (Data is TElAWSS3BaseParams)
			{
				BucketName = (Data as TElAWSS3BaseParams).BucketName;
				Key = (Data as TElAWSS3BaseParams).Key;
			}
			else
			{
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "BucketName: " + BucketName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "Key: " + Key);
			}

			Result = true;
			// An empty array is the default, so a missing entry or a failed lookup never leaves
			// the caller's previous value in place.
			SecMetadata = SBUtils.__Global.EmptyArray();
				
			try
			{
				TElStringList Headers = new TElStringList();
					
				try
				{
					// GetObjectInfo fills Headers with metadata entries as "name=value", with the
					// "x-amz-meta-" prefix already removed. For example, the header
					// "x-amz-meta-ID: QUJD" becomes "ID=QUJD", which matches when ID equals
					// FSecMetadataID.
					GetObjectInfo(BucketName, Key, null, Headers, ref ContentType, ref ContentDisposition, ref ContentEncoding,
						ref ETag, ref LastModified, ref Size, ref PlainSecMetadata);
						
					for (int i = 0; i <= Headers.Count - 1; i++)
					{
						string Name = null;
						string Value = null;

						if (SBStrUtils.__Global.StringSplitPV(Headers[i], out Name, out Value) &&
							SBUtils.__Global.CompareStr(Name, FSecMetadataID) == 0)
						{
							// Only the first matching entry is decoded. Any later duplicates are
							// ignored.
							SecMetadata = SBEncoding.__Global.Base64DecodeArray(Value);
							break;
						}
					}
				}
				finally
				{
					object Tmp = Headers;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Headers = Tmp as TElStringList;
				}
			}
			catch (Exception E)
			{
				// If the handler returns true, the exception propagates, and DSFinishOperation
				// below is not reached. Otherwise the failure becomes a false result.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				else
					Result = false;
			}

			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "SecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", SecMetadata, 0, (SecMetadata != null) ?SecMetadata.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "DSRawCopyObject", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Writing security metadata in place is not supported here. Every call throws.
		/// </summary>
		protected internal override void DSSetSecMetadata(byte[] SecMetadata, TElCustomDataStorageObject Obj, Object Data)
		{
			throw new EElAWSS3DataStorageError(129026, "Unsupported operation");
		}

		/// <summary>
		/// Builds a storage object for the bucket and key in the params and fills its properties
		/// from a single GetObjectInfo call. The caller's extra request headers are forwarded with
		/// that call.
		/// </summary>
		protected internal override TElCustomDataStorageObject DSAcquireObject(Object Data)
		{
			string ContentType = null;
			string ContentDisposition = null;
			string ContentEncoding = null;
			string ETag = null;
			DateTime LastModified = default(DateTime);
			long Size = 0;
			byte[] PlainSecMetadata = null;

			DSStartOperation(TSBDataStorageOperation.dsoReadInfo);
			
			// Both null and wrong-typed data throw here, after DSStartOperation has already been
			// called.
			if (Data == null || !(Data is TElAWSS3BaseParams))
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			
			// The object is created before the request. If an exception is swallowed below, it is
			// still returned, carrying only its bucket and key.
			TElCustomDataStorageObject Obj = new TElAWSS3DataStorageObject(this, (Data as TElAWSS3BaseParams).BucketName, (Data as TElAWSS3BaseParams).Key);
				
			TElStringList Headers = new TElStringList();
				
			try
			{
				try
				{
					GetObjectInfo((Data as TElAWSS3BaseParams).BucketName, (Data as TElAWSS3BaseParams).Key, (Data as TElAWSS3BaseParams).Headers, 
						Headers, ref ContentType, ref ContentDisposition, ref ContentEncoding, ref ETag, ref LastModified, ref Size, ref PlainSecMetadata);

					(Obj as TElAWSS3DataStorageObject).FContentType = ContentType;
					(Obj as TElAWSS3DataStorageObject).FContentDisposition = ContentDisposition;
					(Obj as TElAWSS3DataStorageObject).FContentEncoding = ContentEncoding;
					(Obj as TElAWSS3DataStorageObject).FETag = ETag;
					(Obj as TElAWSS3DataStorageObject).FLastModified = LastModified;
					(Obj as TElAWSS3DataStorageObject).FMetadata.Assign(Headers);
					(Obj as TElAWSS3DataStorageObject).FSize = Size;
					(Obj as TElAWSS3DataStorageObject).FPlainSecMetadata = SBUtils.__Global.CloneArray(PlainSecMetadata);
					
					// An object counts as secured when embedded metadata was found.
					if ((PlainSecMetadata != null ? PlainSecMetadata.Length : 0) > 0)
						(Obj as TElAWSS3DataStorageObject).FSecured = true;
					
					// An object also counts as secured when any metadata entry starts with
					// FSecMetadataID. This is a prefix test on the "name=value" text, so longer
					// names that begin with the ID also qualify.
					for (int i = 0; i <= Headers.Count - 1; i++)
					{
						if (SBStrUtils.__Global.StringStartsWith(Headers[i], FSecMetadataID))
						{
							(Obj as TElAWSS3DataStorageObject).FSecured = true;
							break;
						}
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
			finally
			{
				object Tmp = Headers;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Headers = Tmp as TElStringList;
			}
	
			DSFinishOperation(TSBDataStorageOperation.dsoReadInfo);

			return Obj;
		}

		/// <summary>
		/// Frees only S3 storage objects and throws for any other type. The caller's reference is
		/// replaced with whatever FreeAndNil leaves in Tmp.
		/// </summary>
		protected internal override void DSReleaseObject(ref TElCustomDataStorageObject Obj, Object Data)
		{
			if (!(Obj is TElAWSS3DataStorageObject))
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			
			object Tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			Obj = Tmp as TElCustomDataStorageObject;
		}

		/// <summary>
		/// Deletes the object named by params, or failing that, by the storage object. Params win
		/// when both are given, and only params can contribute extra headers.
		/// </summary>
		protected internal override void DSDeleteObject(ref TElCustomDataStorageObject Obj, Object Data)
		{
			DSStartOperation(TSBDataStorageOperation.dsoDelete);

			string Key;
			string BucketName;
			TElStringList Headers;

			if (Data is TElAWSS3BaseParams)
			{
				Key = EncodeKey((Data as TElAWSS3BaseParams).Key);
				BucketName = (Data as TElAWSS3BaseParams).BucketName;
				Headers = (Data as TElAWSS3BaseParams).Headers;
			}
			else if (Obj is TElAWSS3DataStorageObject)
			{
				Key = EncodeKey((Obj as TElAWSS3DataStorageObject).Key);
				BucketName = (Obj as TElAWSS3DataStorageObject).BucketName;
				Headers = null;
			}
			else
			{
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			}

			PrepareHTTPRequest("DELETE", BucketName, Key, "", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);

			string HTTPPrefix = GetHTTPPrefix();
				
			int Result;

			try
			{
				Result = FHTTPClient.Delete(ComposeResourceURL(HTTPPrefix, BucketName, Key, ""));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			
			// Only 204 No Content counts as success for the DELETE.
			if (Result != 204)
				RaiseServerError(Result);

			DSFinishOperation(TSBDataStorageOperation.dsoDelete);

			// The caller's object is freed only after a successful delete. Null is allowed when
			// the target came from params.
			if (Obj != null)
			{
				object Tmp = Obj;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Obj = Tmp as TElCustomDataStorageObject;
			}
		}

		/// <summary>
		/// Lists objects into ObjList. With null data it walks every bucket from ListBuckets; with
		/// list params it lists just the one named bucket, using its prefix, delimiter, key limit
		/// and marker.
		/// </summary>
		protected internal override void DSList(Object Data, TElDataStorageObjectList ObjList)
		{
			DSStartOperation(TSBDataStorageOperation.dsoList);

			TElStringList Buckets;
			
			// -1 is passed through when no params are given. Only a positive MaxKeys turns on the
			// remaining-count logic below.
			int MaxKeys = -1;
			
			string Prefix = "";
			string Delimiter = "";
			
			TElStringList Prefixes = null; 
			
			bool ListAll = true;
			string Marker = "";
			
			if (Data == null)
			{
				Buckets = new TElStringList();
				
				ListBuckets(Buckets, null);
			}
			else if (Data is TElAWSS3ObjectListParams)
			{
				Buckets = new TElStringList();
					
				Buckets.Add((Data as TElAWSS3ObjectListParams).BucketName);
					
				Prefix = (Data as TElAWSS3ObjectListParams).Prefix;
				Delimiter = (Data as TElAWSS3ObjectListParams).Delimiter;
				
				MaxKeys = (Data as TElAWSS3ObjectListParams).MaxKeys;
				
				Prefixes = (Data as TElAWSS3ObjectListParams).Prefixes;
				
				ListAll = (Data as TElAWSS3ObjectListParams).FListAll;
				Marker = (Data as TElAWSS3ObjectListParams).FLastMarker;
			}
			else
			{
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			}

			int LocalMaxKeys = MaxKeys;

			try
			{
				// actual bucket processing
				for (int i = 0; i <= Buckets.Count - 1; i++)
				{
					// Marker is passed by reference, so each bucket's listing starts from the
					// marker the previous call left.
					InternalList(Buckets[i], ObjList, Prefixes, null, Prefix, Delimiter, LocalMaxKeys, ListAll, true, false, ref Marker);

					// The marker is stored back into the params after every bucket, so they hold
					// the last marker reached.
					if (Data is TElAWSS3ObjectListParams)
						(Data as TElAWSS3ObjectListParams).FLastMarker = Marker;

					if (MaxKeys > 0)
					{
						// The limit for the next bucket is what remains of MaxKeys, counted
						// against ObjList.Count. That count includes entries already in the list
						// before this call. For example, with MaxKeys 100 and 40 objects after the
						// first bucket, the next gets 60, and reaching 100 stops the loop.
						LocalMaxKeys = MaxKeys - ObjList.Count;
						
						if (LocalMaxKeys <= 0)
							break;
							
					}
				}
			}
			finally
			{
				// The bucket list is local to this call in both branches, so it is always freed
				// here.
				object Tmp = Buckets;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Buckets = Tmp as TElStringList;
			}

			DSFinishOperation(TSBDataStorageOperation.dsoList);
		}

		/// <summary>
		/// Fetches an object's metadata and content properties. In header mode this is a HEAD
		/// request, or a one-byte ranged GET. In embedded mode it goes through DSGetEmbSecMetadata.
		/// Metadata must not be null, because it is cleared unconditionally. All other outputs are
		/// reset before they are parsed.
		/// </summary>
		protected internal void GetObjectInfo(string BucketName, string Key, TElStringList Headers, TElStringList Metadata,
			ref string ContentType, ref string ContentDisposition, ref string ContentEncoding, ref string ETag, ref DateTime LastModified,
			ref long Size, ref byte[] PlainSecMetadata)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "BucketName: " + BucketName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "Key: " + Key);
				if (Headers != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "Headers:");
					for (int i = 0; i <= Headers.Count - 1; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", Headers[i]);
					}
				}
			}
			
			int Result = 0;
			PlainSecMetadata = SBUtils.__Global.EmptyArray();

			string EKey = EncodeKey(Key);
			
			if (!FEmbeddedMetadataMode)
			{
				// Caller headers are copied into RH, so adding the Range header never changes the
				// caller's list.
				TElStringList RH = new TElStringList();
				
				try
				{
					if (Headers != null)
					{
						for (int i = 0; i <= Headers.Count - 1; i++)
						{
							RH.Add(Headers[i]);
						}
					}
					
					if ((Options & (int)TSBAWSOption.awsHTTPHeadInsteadOfGet) == (int)TSBAWSOption.awsHTTPHeadInsteadOfGet)
						PrepareHTTPRequest("HEAD", BucketName, EKey, "", "", "", GetEmptyDataV4SigHash(), RH, FUseVersion4Signatures, null);
					else
					{
						// The range "bytes=0-0" asks for at most the first byte, so the GET
						// returns headers without downloading the object.
						string RN = "bytes=0-0";
						RH.Add("Range: " + RN);
						
						PrepareHTTPRequest("GET", BucketName, EKey, "", "", "", GetEmptyDataV4SigHash(), RH, FUseVersion4Signatures, null);
					}
				}
				finally
				{
					object Tmp = RH;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					RH = Tmp as TElStringList;
				}
				
				string HTTPPrefix = GetHTTPPrefix();
					
				try
				{
					if ((Options & (int)TSBAWSOption.awsHTTPHeadInsteadOfGet) == (int)TSBAWSOption.awsHTTPHeadInsteadOfGet)
						Result = FHTTPClient.Head(ComposeResourceURL(HTTPPrefix, BucketName, EKey, ""));
					else
						Result = FHTTPClient.Get(ComposeResourceURL(HTTPPrefix, BucketName, EKey, ""));
				}
				finally
				{
					FinalizeHTTPRequest();
				}
				
				// 206 is the normal reply to the ranged GET. 416 (range not satisfiable) is also
				// accepted; for an empty object no byte 0 exists.
				if (Result != 200 && Result != 206 && Result != 416)
					RaiseServerError(Result);
			}
			else
			{
				byte[] PSM = SBUtils.__Global.EmptyArray();
					
				// In embedded mode the read params carry no condition and forward the caller's
				// headers. They are freed once the embedded blob has been read.
				TElAWSS3ObjectReadParams Params = new TElAWSS3ObjectReadParams(BucketName, Key, TSBAWSS3ReadObjectCondition.awsrNone,
					DateTime.Now, "", Headers, null);
				
				try
				{
					DSGetEmbSecMetadata(null, Params, ref PSM);
						
					// The blob is copied out only when it is non-empty. Otherwise PlainSecMetadata
					// stays the empty array set above.
					if ((PSM != null ? PSM.Length : 0) > 0)
						PlainSecMetadata = SBUtils.__Global.CloneArray(PSM);
				}
				finally
				{
					object Tmp = Params;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Params = Tmp as TElAWSS3ObjectReadParams;
				}
			}

			Metadata.Clear();

			// Metadata entries come from FAWSHeaders, not from the caller's list. "x-amz-meta-" is
			// 11 characters, so the substring from index 11 holds the user name and value. For
			// example, "x-amz-meta-color: red" becomes "color=red" after splitting on ':' and
			// trimming.
			for (int i = 0; i <= FAWSHeaders.Count - 1; i++)
			{
				if (SBStrUtils.__Global.StringStartsWith(FAWSHeaders[i], "x-amz-meta-"))
				{
					string N = SBStrUtils.__Global.StringSubstring(FAWSHeaders[i], 11);

					string N1 = null;
					string V1 = null;

					if (SBStrUtils.__Global.StringSplitPV(N, out N1, out V1, ':'))
					{
						N1 = SBStrUtils.__Global.StringTrim(N1);
						V1 = SBStrUtils.__Global.StringTrim(V1);

						Metadata.Add(N1 + "=" + V1);
					}
				}
			}

			// These defaults survive when a header is absent: the current time for LastModified,
			// and -1 for Size. An unparsable Content-Length also yields -1.
			ContentType = "";
			ContentDisposition = "";
			ContentEncoding = "";
			LastModified = DateTime.Now;
			ETag = "";
			Size = -1;
			
			// Response headers are split on the first ':' and trimmed, and lines without a colon
			// are skipped. If a name repeats, the last occurrence wins.
			for (int i = 0; i <= FHTTPClient.ResponseHeaders.Count - 1; i++)
			{
				string Name = null;
				string Value = null;
				if (SBStrUtils.__Global.StringSplitPV(FHTTPClient.ResponseHeaders[i], out Name, out Value, ':'))
				{
					Name = SBStrUtils.__Global.StringTrim(Name);
					Value = SBStrUtils.__Global.StringTrim(Value);
				}
				else
					continue;

				if (SBUtils.__Global.CompareStr(Name, "Content-Type") == 0)
					ContentType = Value;
				else if (SBUtils.__Global.CompareStr(Name, "Content-Disposition") == 0)
					ContentDisposition = Value;
				else if (SBUtils.__Global.CompareStr(Name, "Content-Encoding") == 0)
					ContentEncoding = Value;
				else if (SBUtils.__Global.CompareStr(Name, "Content-Length") == 0)
					Size = SBStrUtils.__Global.StrToInt64Def(Value, -1);
				else if (SBUtils.__Global.CompareStr(Name, "ETag") == 0)
					ETag = Value;
				else if (SBUtils.__Global.CompareStr(Name, "Last-Modified") == 0)
					LastModified = TElHTTPUtils.HTTPTimeToDateTime(Value);
			}
			
			// A ranged GET's Content-Length describes only the returned range, not the object.
			// Size is therefore kept only when HEAD was used and is reset to -1 otherwise.
			if ((Options & (int)TSBAWSOption.awsHTTPHeadInsteadOfGet) != (int)TSBAWSOption.awsHTTPHeadInsteadOfGet)
				Size = -1;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				if (Metadata != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "Metadata:");
					for (int i = 0; i <= Metadata.Count - 1; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", Metadata[i]);
					}
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "ContentType: " + ContentType);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "ContentDisposition: " + ContentDisposition);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "ContentEncoding: " + ContentEncoding);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "ETag: " + ETag);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "LastModified: " + SBUtils.__Global.DateTimeToString(LastModified));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "Size: " + SBStrUtils.__Global.IntToStr(Size));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", "PlainSecMetadata:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "GetObjectInfo", PlainSecMetadata, 0, (PlainSecMetadata != null) ?PlainSecMetadata.Length : 0);
			}
		}

	}
}
