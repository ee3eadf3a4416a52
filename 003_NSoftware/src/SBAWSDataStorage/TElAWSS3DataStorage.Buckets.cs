/*
 * Part of the S3 storage class that copies objects, reads and writes object and bucket ACLs, and
 * manages buckets: create, delete, existence, location, policy, lifecycle, payment and versioning
 * settings. Most requests follow one fixed sequence. PrepareHTTPRequest is given the method,
 * bucket, key or "/", a subresource such as "?acl" and a payload hash, then GetHTTPPrefix is read,
 * FHTTPClient sends the call, FinalizeHTTPRequest runs in a finally block, and the status code is
 * checked, with RaiseServerError on mismatch. Responses are read afterwards from the shared
 * FOutputStream, which is rewound first, so a result must be consumed before the next request on
 * the same instance. The shorter overloads pass the bucket or object name, with null headers, to
 * the full form.
 */
using System;
using System.IO;

namespace SBAWSDataStorage
{
	using TByteArray = System.Byte[];

	public partial class TElAWSS3DataStorage : SBDataStorage.TElCustomDataStorage
	{
		#region CopyObject functions

		/// <summary>
		/// Copies SourceBucketName/SourceKey to DestBucketName/DestKey and returns the new object.
		/// CopyParams is owned here and always freed in the finally block, even when the copy
		/// raises. Headers are passed on to either copy path as extra request headers.
		/// </summary>
		public SBDataStorage.TElCustomDataStorageObject CopyObject(string SourceBucketName, string SourceKey, string DestBucketName, string DestKey,
			TSBAWSS3ReadObjectCondition Condition, System.DateTime DateTime, string ETag, string StorageClass, bool PreserveMetadata, SBStringList.TElStringList Metadata, 
			SBStringList.TElStringList Headers)
		{
			TElAWSS3ObjectCopyParams CopyParams;
			SBDataStorage.TElCustomDataStorageObject CopyObject;
			object FreeAndNilTmp0;
			SBDataStorage.TElCustomDataStorageSecurityHandler Handler = default(SBDataStorage.TElCustomDataStorageSecurityHandler);
			object FreeAndNilTmp1;
			// CopyParams is built before the try, so if its constructor throws there is nothing
			// yet to free.
			CopyParams = new TElAWSS3ObjectCopyParams(DestBucketName, DestKey, SourceBucketName, SourceKey, Condition, DateTime, ETag, StorageClass, Headers, Metadata);
			try
			{
				// With PreserveMetadata set, the raw copy path is taken with an empty byte array
				// and a true flag. Otherwise DSCopyObject is used, and it may hand back a security
				// handler through the ref argument.
				if (PreserveMetadata)
				{
					CopyObject = DSRawCopyObject(null, CopyParams, SBUtils.__Global.EmptyArray(), true, null);
				}
				else
				{
					Handler = null;
					CopyObject = DSCopyObject(null, CopyParams, ref Handler, null);
					// Any handler returned by DSCopyObject is freed here and never reaches the
					// caller, who receives only the copied object.
					if (Handler != null)
					{
						FreeAndNilTmp1 = Handler;
						SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp1);
						Handler = (SBDataStorage.TElCustomDataStorageSecurityHandler)FreeAndNilTmp1;
					}
				}
			}
			finally
			{
				FreeAndNilTmp0 = CopyParams;
				SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp0);
				CopyParams = (TElAWSS3ObjectCopyParams)FreeAndNilTmp0;
			}
			return CopyObject;
		}

		#endregion

		#region Object ACL data access methods

		/// <summary>
		/// Object ACL reads come in two forms. The string overloads return the raw response text,
		/// and the Policy overloads parse that same response into a TElAWSS3AccessControlPolicy.
		/// </summary>
		public string GetObjectACL(string BucketName, string Key)
		{
			string result;
			result = GetObjectACL(BucketName, Key, (SBStringList.TElStringList)null);
			return result;
		}

		public string GetObjectACL(TElAWSS3DataStorageObject Obj)
		{
			string result;
			result = GetObjectACL(Obj.BucketName, Obj.Key, (SBStringList.TElStringList)null);
			return result;
		}

		/// <summary>
		/// InternalGetObjectACL performs the request and leaves the response in FOutputStream. The
		/// whole stream is then read into one buffer and decoded as UTF-8.
		/// </summary>
		public string GetObjectACL(string BucketName, string Key, SBStringList.TElStringList Headers)
		{
			string result;
			TByteArray OutputData = null;
			InternalGetObjectACL(BucketName, Key, Headers);
			FOutputStream.Position = 0;
			// The buffer is sized to the full stream length, cast to int, so the text covers
			// everything written by the request. A zero-length response gives an empty buffer and
			// an empty string.
			SBUtils.__Global.SetLength(ref OutputData, (int)FOutputStream.Length);
			FOutputStream.Read(OutputData, 0, OutputData == null ? 0 : OutputData.Length);
			result = SBStrUtils.__Global.UTF8ToStr(OutputData);
			return result;
		}

		public void GetObjectACL(string BucketName, string Key, TElAWSS3AccessControlPolicy Policy)
		{
			GetObjectACL(BucketName, Key, Policy, null);
		}

		public void GetObjectACL(TElAWSS3DataStorageObject Obj, TElAWSS3AccessControlPolicy Policy)
		{
			GetObjectACL(Obj.BucketName, Obj.Key, Policy, null);
		}

		/// <summary>
		/// The policy is loaded straight from the rewound FOutputStream. Policy must be non-null,
		/// because LoadFromXML is called on it without a check.
		/// </summary>
		public void GetObjectACL(string BucketName, string Key, TElAWSS3AccessControlPolicy Policy, SBStringList.TElStringList Headers)
		{
			InternalGetObjectACL(BucketName, Key, Headers);
			FOutputStream.Position = 0;
			Policy.LoadFromXML(FOutputStream);
		}

		public void SetObjectACL(string BucketName, string Key, string ACL)
		{
			SetObjectACL(BucketName, Key, ACL, null);
		}

		public void SetObjectACL(TElAWSS3DataStorageObject Obj, string ACL)
		{
			SetObjectACL(Obj.BucketName, Obj.Key, ACL, null);
		}

		/// <summary>
		/// The key is encoded once and the same encoded value is used both for signing and for the
		/// URL, so the signed resource matches the one requested.
		/// </summary>
		public void SetObjectACL(string BucketName, string Key, string ACL, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			string EncodedKey;
			EncodedKey = EncodeKey(Key);
			// The payload hash is computed over the ACL text with FVersion4SignatureHashAlgorithm,
			// because that same string is sent as the PUT body.
			PrepareHTTPRequest("PUT", BucketName, EncodedKey, "?acl", "", "",
				__Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, ACL), Headers, FUseVersion4Signatures, null);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, BucketName, EncodedKey, "?acl"), ACL);
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			// Only 200 counts as success here. Every other code, including 204, goes to
			// RaiseServerError.
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
		}

		public void SetObjectACL(string BucketName, string Key, TElAWSS3AccessControlPolicy Policy)
		{
			SetObjectACL(BucketName, Key, Policy, null);
		}

		public void SetObjectACL(TElAWSS3DataStorageObject Obj, TElAWSS3AccessControlPolicy Policy)
		{
			SetObjectACL(Obj.BucketName, Obj.Key, Policy, null);
		}

		/// <summary>
		/// The policy is serialized with SaveToXML and then sent through the string overload, so
		/// signing and status handling are shared with it.
		/// </summary>
		public void SetObjectACL(string BucketName, string Key, TElAWSS3AccessControlPolicy Policy, SBStringList.TElStringList Headers)
		{
			string StrPolicy;
			StrPolicy = Policy.SaveToXML();
			SetObjectACL(BucketName, Key, StrPolicy, Headers);
		}

		/// <summary>
		/// Both GetLocalETag overloads always throw error 129033 and return no value.
		/// </summary>
		public string GetLocalETag(Stream Stream)
		{
			throw new EElAWSS3DataStorageError(129033, "Not implemented");
		}

		public string GetLocalETag(string Filename)
		{
			throw new EElAWSS3DataStorageError(129033, "Not implemented");
		}

		public string GetRemoteETag(string BucketName, string Key)
		{
			string result;
			result = GetRemoteETag(BucketName, Key, null);
			return result;
		}

		public string GetRemoteETag(TElAWSS3DataStorageObject Obj)
		{
			string result;
			result = GetRemoteETag(Obj.BucketName, Obj.Key, null);
			return result;
		}

		/// <summary>
		/// This overload throws 129033, so the two shorter GetRemoteETag overloads, which call it,
		/// throw as well.
		/// </summary>
		public string GetRemoteETag(string BucketName, string Key, SBStringList.TElStringList Headers)
		{
			throw new EElAWSS3DataStorageError(129033, "Not implemented");
		}

		public void GetObjectTorrent(string BucketName, string Key, Stream Stream)
		{
			GetObjectTorrent(BucketName, Key, null, Stream);
		}

		public void GetObjectTorrent(TElAWSS3DataStorageObject Obj, Stream Stream)
		{
			GetObjectTorrent(Obj.BucketName, Obj.Key, null, Stream);
		}

		/// <summary>
		/// The torrent is fetched into FOutputStream and then copied into the caller's Stream.
		/// Writing starts at that stream's current position, and the stream is not rewound
		/// afterwards.
		/// </summary>
		public void GetObjectTorrent(string BucketName, string Key, SBStringList.TElStringList Headers, Stream Stream)
		{
			string HTTPPrefix;
			int StatusCode;
			string EncodedKey;
			TByteArray OutputData = null;
			int BytesRead;
			EncodedKey = EncodeKey(Key);
			// A GET has no body, so the empty-data hash is signed.
			PrepareHTTPRequest("GET", BucketName, EncodedKey, "?torrent", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Get(ComposeResourceURL(HTTPPrefix, BucketName, EncodedKey, "?torrent"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
			// The copy uses a 64 KiB buffer and repeats until Read returns 0. For example, a
			// 150,000-byte response is written in three chunks of 65,536, 65,536 and 18,928 bytes.
			SBUtils.__Global.SetLength(ref OutputData, 64 * 1024);
			FOutputStream.Position = 0;
			do
			{
				BytesRead = FOutputStream.Read(OutputData, 0, OutputData == null ? 0 : OutputData.Length);
				if (BytesRead > 0)
				{
					Stream.Write(OutputData, 0, BytesRead);
				}
			} while (BytesRead != 0);
		}

		#endregion

		#region Bucket management methods

		/// <summary>
		/// Existence is checked through BucketExists before a bucket object is built, and a missing
		/// bucket raises 129034. Only FName is set, so FCreationDate keeps its default value.
		/// </summary>
		public TElAWSS3DataStorageBucket AcquireBucket(string BucketName)
		{
			TElAWSS3DataStorageBucket result;
			if (BucketExists(BucketName, null))
			{
				result = new TElAWSS3DataStorageBucket(this);
				result.FName = BucketName;
			}
			else
			{
				throw new EElAWSS3DataStorageError(129034, "Bucket does not exist");
			}
			return result;
		}

		/// <summary>
		/// The bucket object is freed, and the caller's variable is set to the value FreeAndNil
		/// leaves behind.
		/// </summary>
		public void ReleaseBucket(ref TElAWSS3DataStorageBucket Bucket)
		{
			object FreeAndNilTmp0;
			FreeAndNilTmp0 = Bucket;
			SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp0);
			Bucket = (TElAWSS3DataStorageBucket)FreeAndNilTmp0;
		}

		public TElAWSS3DataStorageBucket CreateBucket(string BucketName)
		{
			TElAWSS3DataStorageBucket result;
			result = CreateBucket(BucketName, "", (SBStringList.TElStringList)null);
			return result;
		}

		public TElAWSS3DataStorageBucket CreateBucket(string BucketName, string Location)
		{
			TElAWSS3DataStorageBucket result;
			result = CreateBucket(BucketName, Location, (SBStringList.TElStringList)null);
			return result;
		}

		public TElAWSS3DataStorageBucket CreateBucket(string BucketName, string Location, string ACL)
		{
			TElAWSS3DataStorageBucket result;
			result = CreateBucket(BucketName, Location, ACL, null);
			return result;
		}

		public TElAWSS3DataStorageBucket CreateBucket(string BucketName, string Location, SBStringList.TElStringList Headers)
		{
			TElAWSS3DataStorageBucket result;
			result = CreateBucket(BucketName, Location, "", Headers);
			return result;
		}

		/// <summary>
		/// The name is validated before any request is built. CombinedHeaders is a private copy, so
		/// adding x-amz-acl never changes the caller's Headers list.
		/// </summary>
		public TElAWSS3DataStorageBucket CreateBucket(string BucketName, string Location, string ACL, SBStringList.TElStringList Headers)
		{
			TElAWSS3DataStorageBucket result;
			string HTTPPrefix;
			int StatusCode;
			string Body;
			SBStringList.TElStringList CombinedHeaders = null;
			object FreeAndNilTmp0;
			int I;
			int Sz;
			ValidateBucketName(BucketName);
			CombinedHeaders = new SBStringList.TElStringList();
			try
			{
				if (Headers != null)
				{
					Sz = Headers.Count - 1;
					I = 0;
					if (I <= Sz)
					{
						do
						{
							CombinedHeaders.Add(Headers[I]);
							I++;
						} while (I != Sz + 1);
					}
				}
				// A null or empty ACL adds no x-amz-acl header.
				if (ACL != null && ACL.Length > 0)
				{
					CombinedHeaders.Add("x-amz-acl: " + ACL);
				}
				// When no Location is given, the body is empty. The payload hash is always taken
				// over the exact Body string that is sent.
				if (Location != null && Location.Length > 0)
				{
					Body = ("<CreateBucketConfiguration><LocationConstraint>" + Location) + "</LocationConstraint></CreateBucketConfiguration>";
				}
				else
				{
					Body = "";
				}
				PrepareHTTPRequest("PUT", BucketName, "/", "", "", "",
					__Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, Body), CombinedHeaders,
					 FUseVersion4Signatures, null
				);
				HTTPPrefix = GetHTTPPrefix();
				try
				{
					StatusCode = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, BucketName, "/", ""), Body);
				}
				finally
				{
					FinalizeHTTPRequest();
				}
			}
			finally
			{
				// CombinedHeaders is freed whether or not the request throws. The status is
				// checked only after this cleanup.
				FreeAndNilTmp0 = CombinedHeaders;
				SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp0);
				CombinedHeaders = (SBStringList.TElStringList)FreeAndNilTmp0;
			}
			// Only 200 counts as success, and the bucket object is built only after that check.
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
			result = new TElAWSS3DataStorageBucket(this);
			result.FName = BucketName;
			// The creation date is taken from the local clock at the moment of return, not from
			// the server.
			result.FCreationDate = System.DateTime.Now;
			return result;
		}

		public void DeleteBucket(string BucketName)
		{
			DeleteBucket(BucketName, null);
		}

		/// <summary>
		/// The bucket is deleted on the server first. If that raises, ReleaseBucket is not reached
		/// and the caller's Bucket stays allocated.
		/// </summary>
		public void DeleteBucket(ref TElAWSS3DataStorageBucket Bucket)
		{
			DeleteBucket(Bucket.Name, null);
			ReleaseBucket(ref Bucket);
		}

		public void DeleteBucket(string BucketName, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			PrepareHTTPRequest("DELETE", BucketName, "/", "", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Delete(ComposeResourceURL(HTTPPrefix, BucketName, "/", ""));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			// A delete succeeds only on 204. A 200 status is treated as an error here.
			if (StatusCode != 204)
			{
				RaiseServerError(StatusCode);
			}
		}

		public bool BucketExists(string BucketName)
		{
			bool result;
			result = BucketExists(BucketName, null);
			return result;
		}

		public bool BucketExists(TElAWSS3DataStorageBucket Bucket)
		{
			bool result;
			result = BucketExists(Bucket.Name, null);
			return result;
		}

		/// <summary>
		/// The check runs a list request through InternalList and uses only its status code. A 200
		/// status returns true, 404 returns false, and any other code raises.
		/// </summary>
		public bool BucketExists(string BucketName, SBStringList.TElStringList Headers)
		{
			bool result;
			int StatusCode;
			string HTTPPrefix;
			result = false;
			// HTTPPrefix must be assigned before it can be passed by ref to InternalList.
			HTTPPrefix = "";
			StatusCode = InternalList(BucketName, null, null, null, "", "/", 1, false, false, true, ref HTTPPrefix);
			if (StatusCode == 200)
			{
				result = true;
			}
			else if (StatusCode == 404)
			{
				result = false;
			}
			else
			{
				RaiseServerError(StatusCode);
			}
			return result;
		}

		public string GetBucketLocation(string BucketName)
		{
			string result;
			result = GetBucketLocation(BucketName, null);
			return result;
		}

		public string GetBucketLocation(TElAWSS3DataStorageBucket Bucket)
		{
			string result;
			result = GetBucketLocation(Bucket.Name, null);
			return result;
		}

		public string GetBucketLocation(string BucketName, SBStringList.TElStringList Headers)
		{
			string result;
			string HTTPPrefix;
			int StatusCode;
			PrepareHTTPRequest("GET", BucketName, "/", "?location", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Get(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?location"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
			// ProcessBucketLocation turns the response in FOutputStream into the returned location
			// string.
			result = ProcessBucketLocation(FOutputStream);
			return result;
		}

		public string GetBucketACL(string BucketName)
		{
			string result;
			result = GetBucketACL(BucketName, (SBStringList.TElStringList)null);
			return result;
		}

		public string GetBucketACL(TElAWSS3DataStorageBucket Bucket)
		{
			string result;
			result = GetBucketACL(Bucket.Name, (SBStringList.TElStringList)null);
			return result;
		}

		/// <summary>
		/// This follows the same steps as the object ACL read. InternalGetBucketACL fills
		/// FOutputStream, and the whole stream is decoded from UTF-8.
		/// </summary>
		public string GetBucketACL(string BucketName, SBStringList.TElStringList Headers)
		{
			string result;
			TByteArray OutputData = null;
			InternalGetBucketACL(BucketName, Headers);
			FOutputStream.Position = 0;
			SBUtils.__Global.SetLength(ref OutputData, (int)FOutputStream.Length);
			FOutputStream.Read(OutputData, 0, OutputData == null ? 0 : OutputData.Length);
			result = SBStrUtils.__Global.UTF8ToStr(OutputData);
			return result;
		}

		public void GetBucketACL(string BucketName, TElAWSS3AccessControlPolicy Policy)
		{
			GetBucketACL(BucketName, Policy, null);
		}

		public void GetBucketACL(TElAWSS3DataStorageBucket Bucket, TElAWSS3AccessControlPolicy Policy)
		{
			GetBucketACL(Bucket.Name, Policy, null);
		}

		/// <summary>
		/// The ACL response is parsed into Policy, which must be non-null.
		/// </summary>
		public void GetBucketACL(string BucketName, TElAWSS3AccessControlPolicy Policy, SBStringList.TElStringList Headers)
		{
			InternalGetBucketACL(BucketName, Headers);
			FOutputStream.Position = 0;
			Policy.LoadFromXML(FOutputStream);
		}

		public void SetBucketACL(string BucketName, string ACL)
		{
			SetBucketACL(BucketName, ACL, null);
		}

		public void SetBucketACL(TElAWSS3DataStorageBucket Bucket, string ACL)
		{
			SetBucketACL(Bucket.Name, ACL, null);
		}

		/// <summary>
		/// The ACL text is both the hashed payload and the PUT body. Only 200 is accepted.
		/// </summary>
		public void SetBucketACL(string BucketName, string ACL, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			PrepareHTTPRequest("PUT", BucketName, "/", "?acl", "", "",
				__Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, ACL), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?acl"), ACL);
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
		}

		public void SetBucketACL(string BucketName, TElAWSS3AccessControlPolicy Policy)
		{
			SetBucketACL(BucketName, Policy, null);
		}

		public void SetBucketACL(TElAWSS3DataStorageBucket Bucket, TElAWSS3AccessControlPolicy Policy)
		{
			SetBucketACL(Bucket.Name, Policy, null);
		}

		/// <summary>
		/// The policy is serialized to XML and then sent through the string overload.
		/// </summary>
		public void SetBucketACL(string BucketName, TElAWSS3AccessControlPolicy Policy, SBStringList.TElStringList Headers)
		{
			string StrPolicy;
			StrPolicy = Policy.SaveToXML();
			SetBucketACL(BucketName, StrPolicy, Headers);
		}

		public string GetBucketPolicy(string BucketName)
		{
			string result;
			result = GetBucketPolicy(BucketName, null);
			return result;
		}

		public string GetBucketPolicy(TElAWSS3DataStorageBucket Bucket)
		{
			string result;
			result = GetBucketPolicy(Bucket.Name, null);
			return result;
		}

		/// <summary>
		/// The bucket policy is returned as raw UTF-8 text with no parsing.
		/// </summary>
		public string GetBucketPolicy(string BucketName, SBStringList.TElStringList Headers)
		{
			string result;
			string HTTPPrefix;
			int StatusCode;
			TByteArray OutputData = null;
			PrepareHTTPRequest("GET", BucketName, "/", "?policy", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Get(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?policy"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
			// FOutputStream is rewound and read in full, the same way as in the ACL string reads.
			FOutputStream.Position = 0;
			SBUtils.__Global.SetLength(ref OutputData, (int)FOutputStream.Length);
			FOutputStream.Read(OutputData, 0, OutputData == null ? 0 : OutputData.Length);
			result = SBStrUtils.__Global.UTF8ToStr(OutputData);
			return result;
		}

		public void SetBucketPolicy(string BucketName, string Policy)
		{
			SetBucketPolicy(BucketName, Policy, null);
		}

		public void SetBucketPolicy(TElAWSS3DataStorageBucket Bucket, string Policy)
		{
			SetBucketPolicy(Bucket.Name, Policy, null);
		}

		/// <summary>
		/// The policy string is both the hashed payload and the body. Either 200 or 204 counts as
		/// success.
		/// </summary>
		public void SetBucketPolicy(string BucketName, string Policy, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			PrepareHTTPRequest("PUT", BucketName, "/", "?policy", "", "",
				__Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, Policy), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?policy"), Policy);
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200 && StatusCode != 204)
			{
				RaiseServerError(StatusCode);
			}
		}

		/// <summary>
		/// Unlike the other setters, this one adds a Content-MD5 header built from the policy
		/// digest. Headers is copied, so the caller's list is not modified.
		/// </summary>
		public void SetBucketLifecyclePolicy(string BucketName, string Policy, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			SBStringList.TElStringList CombinedHeaders = null;
			object FreeAndNilTmp0;
			byte[] PolicyMD5;
			string PolicyMD5B64;
			string SourceString;
			CombinedHeaders = new SBStringList.TElStringList();
			try
			{
				if (Headers != null)
				{
					// Assigning Text replaces the whole content of the new list with the caller's
					// headers.
					CombinedHeaders.Text = Headers.Text;
				}
				// The policy is turned into UTF-8 bytes, and the digest is computed over exactly
				// those bytes with algorithm 28930. The result is Base64-encoded.
				PolicyMD5 = SBStrUtils.__Global.StrToUTF8(Policy);
				PolicyMD5 = SBHashFunction.TElHashFunction.Hash(28930, PolicyMD5, 0, PolicyMD5 == null ? 0 : PolicyMD5.Length);
				PolicyMD5B64 = SBEncoding.__Global.Base64EncodeArray(PolicyMD5, true);
				SourceString = "Content-MD5: " + PolicyMD5B64;
				CombinedHeaders.Add(SourceString);
				// The Base64 digest is passed as the sixth argument, where every other request in
				// this class passes an empty string. The same header line was also added to
				// CombinedHeaders.
				PrepareHTTPRequest("PUT", BucketName, "/", "?lifecycle", "", PolicyMD5B64,
					__Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, Policy), CombinedHeaders, FUseVersion4Signatures, null
				);
				HTTPPrefix = GetHTTPPrefix();
				try
				{
					StatusCode = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?lifecycle"), Policy);
				}
				finally
				{
					FinalizeHTTPRequest();
				}
				// The status is checked inside the outer try, so CombinedHeaders is still freed
				// when RaiseServerError throws.
				if (StatusCode != 200 && StatusCode != 204)
				{
					RaiseServerError(StatusCode);
				}
			}
			finally
			{
				FreeAndNilTmp0 = CombinedHeaders;
				SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp0);
				CombinedHeaders = (SBStringList.TElStringList)FreeAndNilTmp0;
			}
		}

		public void DeleteBucketPolicy(string BucketName)
		{
			DeleteBucketPolicy(BucketName, null);
		}

		public void DeleteBucketPolicy(TElAWSS3DataStorageBucket Bucket)
		{
			DeleteBucketPolicy(Bucket.Name, null);
		}

		/// <summary>
		/// Deleting the policy accepts 200 or 204. Any other status raises.
		/// </summary>
		public void DeleteBucketPolicy(string BucketName, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			PrepareHTTPRequest("DELETE", BucketName, "/", "?policy", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Delete(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?policy"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			switch (StatusCode)
			{
				case 200:
				case 204:
				break;
				default:
				{
					RaiseServerError(StatusCode);
				}
				break;
			}
		}

		public void SetBucketPaymentConfiguration(string BucketName, string PaymentConfig)
		{
			SetBucketPaymentConfiguration(BucketName, PaymentConfig, null);
		}

		/// <summary>
		/// True maps to "Requester" and false maps to "BucketOwner", which are the two Payer values
		/// sent by this class.
		/// </summary>
		public void SetBucketPaymentConfiguration(string BucketName, bool RequesterPays)
		{
			string PC;
			if (RequesterPays)
			{
				PC = "Requester";
			}
			else
			{
				PC = "BucketOwner";
			}
			SetBucketPaymentConfiguration(BucketName, PC);
		}

		public void SetBucketPaymentConfiguration(TElAWSS3DataStorageBucket Bucket, string PaymentConfig)
		{
			SetBucketPaymentConfiguration(Bucket.Name, PaymentConfig, null);
		}

		public void SetBucketPaymentConfiguration(TElAWSS3DataStorageBucket Bucket, bool RequesterPays)
		{
			string PC;
			if (RequesterPays)
			{
				PC = "Requester";
			}
			else
			{
				PC = "BucketOwner";
			}
			SetBucketPaymentConfiguration(Bucket.Name, PC);
		}

		/// <summary>
		/// PaymentConfig is placed into the Payer element as given, and the payload hash is taken
		/// over the finished XML body. Only 200 is accepted.
		/// </summary>
		public void SetBucketPaymentConfiguration(string BucketName, string PaymentConfig, SBStringList.TElStringList Headers)
		{
			string HTTPPrefix;
			int StatusCode;
			string Body;
			Body = "<RequestPaymentConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Payer>" + PaymentConfig + "</Payer></RequestPaymentConfiguration>";
			PrepareHTTPRequest("PUT", BucketName, "/", "?requestPayment", "", "", 
				__Global.CalculateStringHash(FVersion4SignatureHashAlgorithm, Body), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Put(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?requestPayment"), Body);
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
		}

		public string GetBucketPaymentConfiguration(string BucketName)
		{
			string result;
			result = GetBucketPaymentConfiguration(BucketName, null);
			return result;
		}

		public string GetBucketPaymentConfiguration(TElAWSS3DataStorageBucket Bucket)
		{
			string result;
			result = GetBucketPaymentConfiguration(Bucket.Name, null);
			return result;
		}

		/// <summary>
		/// The response must have RequestPaymentConfiguration as its root element, or error 129035
		/// is raised. If there is no Payer node, the result stays an empty string.
		/// </summary>
		public string GetBucketPaymentConfiguration(string BucketName, SBStringList.TElStringList Headers)
		{
			string result;
			string HTTPPrefix;
			int StatusCode;
			SBXMLCore.TElXMLDOMDocument XMLDoc = null;
			object FreeAndNilTmp0;
			SBXMLCore.TElXMLDOMNode Node;
			PrepareHTTPRequest("GET", BucketName, "/", "?requestPayment", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Get(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?requestPayment"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
			result = "";
			// XMLDoc is freed in the finally block, including when the root element check throws.
			XMLDoc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				FOutputStream.Position = 0;
				XMLDoc.LoadFromStream(FOutputStream, false, 4, "utf-8", false);
				if (SBUtils.__Global.CompareStr(XMLDoc.DocumentElement.LocalName, "RequestPaymentConfiguration") != 0)
				{
					throw new EElAWSS3Error(129035, "Unexpected message");
				}
				Node = XMLDoc.DocumentElement.FindNode("Payer");
				if (Node != null)
				{
					result = __Global.GetNodeInnerXML(Node);
				}
			}
			finally
			{
				FreeAndNilTmp0 = XMLDoc;
				SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp0);
				XMLDoc = (SBXMLCore.TElXMLDOMDocument)FreeAndNilTmp0;
			}
			return result;
		}

		public bool IsRequesterPaysBucket(string BucketName)
		{
			bool result;
			result = IsRequesterPaysBucket(BucketName, null);
			return result;
		}

		public bool IsRequesterPaysBucket(TElAWSS3DataStorageBucket Bucket)
		{
			bool result;
			result = IsRequesterPaysBucket(Bucket.Name, null);
			return result;
		}

		/// <summary>
		/// The comparison with "Requester" is exact, so "BucketOwner" or a missing Payer (an empty
		/// string) gives false.
		/// </summary>
		public bool IsRequesterPaysBucket(string BucketName, SBStringList.TElStringList Headers)
		{
			bool result;
			string PC;
			PC = GetBucketPaymentConfiguration(BucketName, Headers);
			result = SBUtils.__Global.CompareStr(PC, "Requester") == 0;
			return result;
		}

		public TSBAWSS3BucketVersioning GetBucketVersioning(string BucketName)
		{
			TSBAWSS3BucketVersioning result;
			result = GetBucketVersioning(BucketName, null);
			return result;
		}

		public TSBAWSS3BucketVersioning GetBucketVersioning(TElAWSS3DataStorageBucket Bucket)
		{
			TSBAWSS3BucketVersioning result;
			result = GetBucketVersioning(Bucket.Name, null);
			return result;
		}

		/// <summary>
		/// The root element must be VersioningConfiguration. If there is no Status node, the result
		/// is bvDisabled.
		/// </summary>
		public TSBAWSS3BucketVersioning GetBucketVersioning(string BucketName, SBStringList.TElStringList Headers)
		{
			TSBAWSS3BucketVersioning result;
			string HTTPPrefix;
			int StatusCode;
			String status;
			SBXMLCore.TElXMLDOMDocument XMLDoc = null;
			object FreeAndNilTmp0;
			SBXMLCore.TElXMLDOMNode Node;
			PrepareHTTPRequest("GET", BucketName, "/", "?versioning", "", "",
				GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null
			);
			HTTPPrefix = GetHTTPPrefix();
			try
			{
				StatusCode = FHTTPClient.Get(ComposeResourceURL(HTTPPrefix, BucketName, "/", "?versioning"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (StatusCode != 200)
			{
				RaiseServerError(StatusCode);
			}
			// bvDisabled is set before parsing, so it is also the value when no Status element is
			// present.
			result = TSBAWSS3BucketVersioning.bvDisabled;
			XMLDoc = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				FOutputStream.Position = 0;
				XMLDoc.LoadFromStream(FOutputStream, false, 4, "utf-8", false);
				if (SBUtils.__Global.CompareStr(XMLDoc.DocumentElement.LocalName, "VersioningConfiguration") != 0)
				{
					throw new EElAWSS3Error(129035, "Unexpected message");
				}
				Node = XMLDoc.DocumentElement.FindNode("Status");
				if (Node != null)
				{
					// Status is lowercased before comparing. For example, "Enabled" becomes
					// "enabled" and maps to bvEnabled.
					status = SBStrUtils.__Global.LowerCase(__Global.GetNodeInnerXML(Node));
                    if (SBUtils.__Global.CompareStr(status, "enabled") == 0)
					{
						result = TSBAWSS3BucketVersioning.bvEnabled;
					}
					else
                    if (SBUtils.__Global.CompareStr(status, "suspended") == 0)
					{
						result = TSBAWSS3BucketVersioning.bvSuspended;
					}
					else
					{
						// Any Status text other than enabled or suspended raises 129035 instead of
						// falling back to a default.
						throw new EElAWSS3Error(129035, "Unexpected message");
					}
				}
				else
				{
					result = TSBAWSS3BucketVersioning.bvDisabled;
				}
			}
			finally
			{
				FreeAndNilTmp0 = XMLDoc;
				SBUtils.__Global.FreeAndNil(ref FreeAndNilTmp0);
				XMLDoc = (SBXMLCore.TElXMLDOMDocument)FreeAndNilTmp0;
			}
			return result;
		}
			
		#endregion
	}
}
