/*
 * Holds the fixed strings and conversions that a BackBlaze B2 storage client relies on, and
 * defines that client's exception type. It has API endpoint paths, JSON field names, HTTP header
 * names and error text, plus public aliases for the B2 action, bucket type, allowed operation and
 * capability enums. Parsing goes from JSON: each *FromJsonArray method reads a JSON string array
 * item by item through a *FromStr mapper into a TElSet. Writing goes back: each *ToJsonArray
 * method tests a fixed list of known enum values against a set and appends the matching *ToStr
 * names. FormatWithHttp and FormatWithJson build readable messages from failed HTTP responses.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Collections.Generic;
using SBUtils;
using SBConstants;
using SBTypes;
using SBPDFCore;
using SBCustomCertStorage;
using SBX509;
using SBJOSE;
using SBJSON;
using SBBaseClasses;
using SBSocketClasses;
using SBHTTPConnectionClasses;
using SBHTTPClientClasses;
using SBHTTPCommonClasses;
using SBHTTPUtils;
using SBTransportProtocolSecurity;
using SBBackBlaze;
using SBBackBlazeStructures;
using SBDataStorage;

namespace SBBackBlazeDataStorage
{
	/// <summary>
	/// Static holder for the constants and helpers. Callers reach its members through __Global or
	/// through the empty Unit subclass.
	/// </summary>
	public class __Global
	{
		///<summary>
		///Unknown action.
		///</summary>
		public const TSBBackBlazeAction aUnknown = TSBBackBlazeAction.aUnknown;
		///<summary>
		///Upload.
		///</summary>
		public const TSBBackBlazeAction aUpload = TSBBackBlazeAction.aUpload;
		///<summary>
		///Hide.
		///</summary>
		public const TSBBackBlazeAction aHide = TSBBackBlazeAction.aHide;
		///<summary>
		///Folder.
		///</summary>
		public const TSBBackBlazeAction aFolder = TSBBackBlazeAction.aFolder;
		///<summary>
		///Start.
		///</summary>
		public const TSBBackBlazeAction aStart = TSBBackBlazeAction.aStart;
		///<summary>
		///Unknown bucket type.
		///</summary>
		public const TSBBackBlazeBucketType btUnknown = TSBBackBlazeBucketType.btUnknown;
		///<summary>
		///All public.
		///</summary>
		public const TSBBackBlazeBucketType btallPublic = TSBBackBlazeBucketType.btallPublic;
		///<summary>
		///All private.
		///</summary>
		public const TSBBackBlazeBucketType btallPrivate = TSBBackBlazeBucketType.btallPrivate;
		///<summary>
		///Snapshot.
		///</summary>
		public const TSBBackBlazeBucketType btSnapshot = TSBBackBlazeBucketType.btSnapshot;
		///<summary>
		///Unknown operation.
		///</summary>
		public const TSBBackBlazeAllowedOperation aoUnknown = TSBBackBlazeAllowedOperation.aoUnknown;
		///<summary>
		///Download file by name.
		///</summary>
		public const TSBBackBlazeAllowedOperation aoDownloadFileByName = TSBBackBlazeAllowedOperation.aoDownloadFileByName;
		///<summary>
		///Download file by Id.
		///</summary>
		public const TSBBackBlazeAllowedOperation aoDownloadFileById = TSBBackBlazeAllowedOperation.aoDownloadFileById;
		///<summary>
		///Upload file.
		///</summary>
		public const TSBBackBlazeAllowedOperation aoUploadFile = TSBBackBlazeAllowedOperation.aoUploadFile;
		///<summary>
		///Upload part.
		///</summary>
		public const TSBBackBlazeAllowedOperation aoUploadPart = TSBBackBlazeAllowedOperation.aoUploadPart;
		///<summary>
		///Unknown capability.
		///</summary>
		public const TSBBackBlazeCapability cUnknown = TSBBackBlazeCapability.cUnknown;
		///<summary>
		///List keys.
		///</summary>
		public const TSBBackBlazeCapability cListKeys = TSBBackBlazeCapability.cListKeys;
		///<summary>
		///Write keys.
		///</summary>
		public const TSBBackBlazeCapability cWriteKeys = TSBBackBlazeCapability.cWriteKeys;
		///<summary>
		///Delete keys.
		///</summary>
		public const TSBBackBlazeCapability cDeleteKeys = TSBBackBlazeCapability.cDeleteKeys;
		///<summary>
		///List buckets.
		///</summary>
		public const TSBBackBlazeCapability cListBuckets = TSBBackBlazeCapability.cListBuckets;
		///<summary>
		///Write buckets.
		///</summary>
		public const TSBBackBlazeCapability cWriteBuckets = TSBBackBlazeCapability.cWriteBuckets;
		///<summary>
		///Delete buckets.
		///</summary>
		public const TSBBackBlazeCapability cDeleteBuckets = TSBBackBlazeCapability.cDeleteBuckets;
		///<summary>
		///List files.
		///</summary>
		public const TSBBackBlazeCapability cListFiles = TSBBackBlazeCapability.cListFiles;
		///<summary>
		///Read files.
		///</summary>
		public const TSBBackBlazeCapability cReadFiles = TSBBackBlazeCapability.cReadFiles;
		///<summary>
		///Share files.
		///</summary>
		public const TSBBackBlazeCapability cShareFiles = TSBBackBlazeCapability.cShareFiles;
		///<summary>
		///Write files.
		///</summary>
		public const TSBBackBlazeCapability cWriteFiles = TSBBackBlazeCapability.cWriteFiles;
		///<summary>
		///Delete files.
		///</summary>
		public const TSBBackBlazeCapability cDeleteFiles = TSBBackBlazeCapability.cDeleteFiles;
		
		/// <summary>
		/// Error texts for raising EElBackBlazeDataStorageError. Most have no placeholders.
		/// SHttpRequestFailed expects two format arguments: the status code as {0} and the server
		/// message as {1}.
		/// </summary>
		internal const string SHTTPClientNotFound = @"HTTP client not found";
		internal const string SInvalidBucketName = @"Invalid bucket name";
		internal const string SInvalidFileName = @"Invalid file name";
		internal const string SBackBlazeStorageNotFound = @"BackBlaze B2 data storage component not found";
		internal const string SUseDSRawReadBlockInstead = @"Use DSRawReadBlock() method instead";
		internal const string SCanUseCRCCheckOnlyInPassthroughMode = @"CRC check can be only used in passthrough mode";
		internal const string SObjectAlreadyExists = @"Object already exists";
		internal const string SBucketDoesNotExist = @"Bucket does not exist";
		internal const string SApplicationKeyDoesNotExist = @"Application Key does not exist";
		internal const string SNotImplemented = @"Not implemented";
		internal const string SListingHasBeenCompleted = @"Listing has been completed by previous calls";
		internal const string SUnexpectedEmptyResponse = @"Unexpected empty response received";
		internal const string SHttpRequestFailed = @"HTTP request failed with code {0}, message is {1}";
		/// <summary>
		/// Used by FormatWithHttp. {0} is the HTTP status and the quoted {1} is the HTTP reason
		/// text.
		/// </summary>
		internal const string SServerHttpErrorTemplate = @"BackBlaze server reports the following error: {0} ""{1}""";
		/// <summary>
		/// Used by FormatWithJson when a JSON error body exists. It repeats the status line and
		/// adds the JSON "code" as {2} and "message" as {3}, each on its own CRLF-separated line.
		/// </summary>
		internal const string SServerJsonErrorTemplate = "BackBlaze server reports the following error: {0} \"{1}\"\r\nError code: {2}\r\nMessage: {3}";
		
		/// <summary>
		/// Host, API prefix and version. BackBlazeRoot is their concatenation behind the https
		/// scheme. If one of the parts changes, the root and every path below must change with it.
		/// </summary>
		internal const string BackBlazeHost = @"api.backblazeb2.com";
		internal const string BackBlazeApi = @"/b2api";
		internal const string BackBlazeVersion = @"/v1";
		internal const string BackBlazeRoot = @"https://api.backblazeb2.com/b2api/v1";
		/// <summary>
		/// The account authorization endpoint is the only entry here given as a full URL. The
		/// entries after it are host-relative paths that all begin with the /b2api/v1 prefix.
		/// </summary>
		internal const string BackBlazeAuthorizeAccount = @"https://api.backblazeb2.com/b2api/v1/b2_authorize_account";
		internal const string BackBlazeListKeys = @"/b2api/v1/b2_list_keys";
		internal const string BackBlazeCreateKey = @"/b2api/v1/b2_create_key";
		internal const string BackBlazeDeleteKey = @"/b2api/v1/b2_delete_key";
		internal const string BackBlazeListBuckets = @"/b2api/v1/b2_list_buckets";
		internal const string BackBlazeCreateBucket = @"/b2api/v1/b2_create_bucket";
		internal const string BackBlazeUpdateBucket = @"/b2api/v1/b2_update_bucket";
		internal const string BackBlazeDeleteBucket = @"/b2api/v1/b2_delete_bucket";
		internal const string BackBlazeListFileNames = @"/b2api/v1/b2_list_file_names";
		internal const string BackBlazeListFileVersions = @"/b2api/v1/b2_list_file_versions";
		internal const string BackBlazeGetFileInfo = @"/b2api/v1/b2_get_file_info";		
		internal const string BackBlazeHideFile = @"/b2api/v1/b2_hide_file";		
		internal const string BackBlazeDeleteFileVersion = @"/b2api/v1/b2_delete_file_version";		
		internal const string BackBlazeGetDownloadAuthorization = @"/b2api/v1/b2_get_download_authorization";
		internal const string BackBlazeDownloadFileById = @"/b2api/v1/b2_download_file_by_id";
		internal const string BackBlazeDownloadFileByName = @"/b2api/v1/b2_download_file_by_name";
		internal const string BackBlazeGetUploadURL = @"/b2api/v1/b2_get_upload_url";
		internal const string BackBlazeUploadFile = @"/b2api/v1/b2_upload_file";
		internal const string BackBlazeStartLargeFile = @"/b2api/v1/b2_start_large_file";
		internal const string BackBlazeGetUploadPartURL = @"/b2api/v1/b2_get_upload_part_url";
		internal const string BackBlazeUploadPart = @"/b2api/v1/b2_upload_part";
		internal const string BackBlazeListParts = @"/b2api/v1/b2_list_parts";
		internal const string BackBlazeListUnfinishedLargeFiles = @"/b2api/v1/b2_list_unfinished_large_files";
		internal const string BackBlazeCancelLargeFile = @"/b2api/v1/b2_cancel_large_file";
		internal const string BackBlazeFinishLargeFile = @"/b2api/v1/b2_finish_large_file";
		
		
		/// <summary>
		/// HTTP header names and media types. CErrorCode and CErrorMessage are the keys
		/// FormatWithJson reads from a JSON error object.
		/// </summary>
		internal const string CContentType = @"Content-Type";
		internal const string CContentDisposition = @"Content-Disposition";
		internal const string CContentLength = @"Content-Length";
		internal const string CApplicationJson = @"application/json";
		internal const string CApplicationOctetStream = @"application/octet-stream";
		internal const string CErrorCode = @"code";
		internal const string CErrorMessage = @"message";
		
		/// <summary>
		/// JSON keys for bucket CORS rules.
		/// </summary>
		internal const string CCorsRules = @"corsRules";
		internal const string CCorsRuleName = @"corsRuleName";
		internal const string CAllowedOrigins = @"allowedOrigins";
		internal const string CAllowedOperations = @"allowedOperations";
		internal const string CAllowedHeaders = @"allowedHeaders";
		internal const string CExposeHeaders = @"exposeHeaders";
		internal const string CMaxAgeSeconds = @"maxAgeSeconds";

		/// <summary>
		/// Wire strings for bucket types and file actions. BucketTypeFromStr/BucketTypeToStr and
		/// FileActionFromStr/FileActionToStr map between these and the enum values, so the two
		/// directions must stay in step.
		/// </summary>
		internal const string CAllPublic = @"allPublic";
		internal const string CAllPrivate = @"allPrivate";
		internal const string CSnapshot = @"snapshot";		
		internal const string CUpload = @"upload";
		internal const string CHide = @"hide";
		internal const string CFolder = @"folder";
		internal const string CStart = @"start";
		
		/// <summary>
		/// CAuthorization is an HTTP header name. The rest are JSON keys for account authorization
		/// and for bucket prefix and lifecycle settings.
		/// </summary>
		internal const string CAuthorization = @"Authorization";
		internal const string CAccountId = @"accountId";
		internal const string CAuthorizationToken = @"authorizationToken";
		internal const string CAllowed = @"allowed";
		internal const string CApiUrl = @"apiUrl";
		internal const string CDownloadUrl = @"downloadUrl";
		internal const string CRecommendedPartSize = @"recommendedPartSize";
		internal const string CAbsoluteMinimumPartSize = @"absoluteMinimumPartSize";
		internal const string CFileNamePrefix = @"fileNamePrefix";
		internal const string CDaysFromUploadingToHiding = @"daysFromUploadingToHiding";
		internal const string CDaysFromHidingToDeleting = @"daysFromHidingToDeleting";

		/// <summary>
		/// JSON keys for creating, listing and deleting application keys. CKeys and
		/// CNextApplicationKeyId are response keys for a key listing.
		/// </summary>
		internal const string CApplicationKeyId = @"applicationKeyId";
		internal const string CApplicationKey = @"applicationKey";
		internal const string CKeyName = @"keyName";
		internal const string CCapabilities = @"capabilities";
		internal const string CExpirationTimestamp = @"expirationTimestamp";
		internal const string CNamePrefix = @"namePrefix";
		internal const string CMaxKeyCount = @"maxKeyCount";
		internal const string CStartApplicationKeyId = @"startApplicationKeyId";
		internal const string CKeys = @"keys";
		internal const string CNextApplicationKeyId = @"nextApplicationKeyId";
		internal const string CValidDurationInSeconds = @"validDurationInSeconds";
		
		/// <summary>
		/// JSON keys for bucket records. CBucketTypes is the array that BucketTypesFromJsonArray
		/// and BucketTypesToJsonArray work with.
		/// </summary>
		internal const string CBuckets = @"buckets";
		internal const string CBucketId = @"bucketId";
		internal const string CBucketName = @"bucketName";
		internal const string CBucketType = @"bucketType";
		internal const string CBucketTypes = @"bucketTypes";
		internal const string CBucketInfo = @"bucketInfo";
		internal const string CLifecycleRules = @"lifecycleRules";
		internal const string CRevision = @"revision";
		internal const string CIfRevisionIs = @"ifRevisionIs";

		/// <summary>
		/// JSON keys for file records. CFileContentLength and CFileContentType are the lower-camel
		/// JSON spellings, separate from the Content-Length and Content-Type header constants
		/// above.
		/// </summary>
		internal const string CFileId = @"fileId";
		internal const string CFileName = @"fileName";
		internal const string CContentSha1 = @"contentSha1";
		internal const string CFileContentLength = @"contentLength";
		internal const string CFileContentType = @"contentType";
		internal const string CFileInfo = @"fileInfo";
		internal const string CAction = @"action";
		internal const string CUploadTimestamp = @"uploadTimestamp";
		
		/// <summary>
		/// JSON keys for file listing requests and their paging.
		/// </summary>
		internal const string CFiles = @"files";
		internal const string CPrefix = @"prefix";
		internal const string CDelim = @"delimiter";
		internal const string CMaxFileCount = @"maxFileCount";
		internal const string CStartFileName = @"startFileName";
		internal const string CStartFileId = @"startFileId";
		
		/// <summary>
		/// Upload URL key and the X-Bz-* header names. CXBzInfo ends with a hyphen, so it reads as
		/// a header name prefix rather than a full name. CLastModified and CFileContentDisposition
		/// are key names in snake case and hyphen form, not header names.
		/// </summary>
		internal const string CUploadUrl = @"uploadUrl";
		internal const string CXBzFileId = @"X-Bz-File-Id";
		internal const string CXBzFileName = @"X-Bz-File-Name";
		internal const string CXBzContentSha1 = @"X-Bz-Content-Sha1";
		internal const string CLastModified = @"src_last_modified_millis";
		internal const string CFileContentDisposition = @"b2-content-disposition";
		internal const string CXBzInfo = @"X-Bz-Info-";
		
		/// <summary>
		/// Header and JSON keys for multipart uploads.
		/// </summary>
		internal const string CXBzPartNumber = @"X-Bz-Part-Number";
		internal const string CLargeFileSha1 = @"large_file_sha1";
		internal const string CPartSha1Array = @"partSha1Array";
		
		/// <summary>
		/// Operation names that AllowedOperationFromStr and AllowedOperationToStr map to and from
		/// TSBBackBlazeAllowedOperation.
		/// </summary>
		internal const string CDownloadFileByName = @"b2_download_file_by_name";
		internal const string CDownloadFileById = @"b2_download_file_by_id";
		internal const string CUploadFile = @"b2_upload_file";
		internal const string CUploadPart = @"b2_upload_part";
		
		/// <summary>
		/// Capability names that CapabilityFromStr and CapabilityToStr map to and from
		/// TSBBackBlazeCapability. There are eleven, one for each non-unknown capability.
		/// </summary>
		internal const string CListKeysName = @"listKeys";
		internal const string CWriteKeysName = @"writeKeys";
		internal const string CDeleteKeysName = @"deleteKeys";
		internal const string CListBucketsName = @"listBuckets";
		internal const string CWriteBucketsName = @"writeBuckets";
		internal const string CDeleteBucketsName = @"deleteBuckets";
		internal const string CListFilesName = @"listFiles";
		internal const string CReadFilesName = @"readFiles";
		internal const string CShareFilesName = @"shareFiles";
		internal const string CWriteFilesName = @"writeFiles";
		internal const string CDeleteFilesName = @"deleteFiles";
		
		internal const string CDoNotVerify = @"do_not_verify";
		internal const string CUnverified = @"unverified:";
		
		
		
		public __Global()
			: base()
		{
		}
		
		/// <summary>
		/// Returns SServerHttpErrorTemplate filled with the status and reason. For example, 404 and
		/// "Not Found" give: BackBlaze server reports the following error: 404 "Not Found".
		/// </summary>
		internal static string FormatWithHttp(int AHttpStatus, string AHttpMessage)
		{
			string Result;
			
			Result = String.Format(__Global.SServerHttpErrorTemplate, AHttpStatus, AHttpMessage);

			return Result;
		}
		
		/// <summary>
		/// Builds a message from the HTTP status line plus, when present, the parsed JSON error
		/// body. With a null body the result equals FormatWithHttp.
		/// </summary>
		internal static string FormatWithJson(int HttpStatus, string HttpMessage, TElJsonEntity ErrorData)
		{
			string Result;
			
			if (ErrorData == null)
				Result = __Global.FormatWithHttp(HttpStatus, HttpMessage);
			else
			{
				// Code and message default to empty. A JSON entity that is not an object, such as
				// an array, still produces the longer template, just with blank code and message
				// lines.
				string Code = SBStrUtils.__Global.EmptyString;
				string Msg = SBStrUtils.__Global.EmptyString;

				if (ErrorData is TElJsonObject)
				{
					// A missing "code" or "message" key falls back to the empty default passed
					// here. For example, 400, "Bad Request" and
					// {"code":"bad_request","message":"x"} give the two-line header followed by
					// "Error code: bad_request" and "Message: x".
					Code = (ErrorData as TElJsonObject).GetStringValue(__Global.CErrorCode, SBStrUtils.__Global.EmptyString);
					Msg = (ErrorData as TElJsonObject).GetStringValue(__Global.CErrorMessage, SBStrUtils.__Global.EmptyString);
				}

				Result = String.Format(__Global.SServerJsonErrorTemplate, HttpStatus, HttpMessage, Code, Msg);
			}

			return Result;
		}
		
		/// <summary>
		/// Maps a wire string to a bucket type. Every comparison passes true as its third argument.
		/// Any string that matches none of the three names, including an empty one, yields
		/// btUnknown rather than an error.
		/// </summary>
		internal static TSBBackBlazeBucketType BucketTypeFromStr(string Str)
		{
			TSBBackBlazeBucketType Result;
			
			if (SBStrUtils.__Global.StringEquals(Str, __Global.CAllPublic, true))
				Result = TSBBackBlazeBucketType.btallPublic;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CAllPrivate, true))
				Result = TSBBackBlazeBucketType.btallPrivate;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CSnapshot, true))
				Result = TSBBackBlazeBucketType.btSnapshot;
			else
				Result = TSBBackBlazeBucketType.btUnknown;

			return Result;			
		}
		
		/// <summary>
		/// Reverse of BucketTypeFromStr. btUnknown, and any value outside the three named cases,
		/// maps to the empty string. The ToJsonArray helpers treat that empty string as "skip".
		/// </summary>
		internal static string BucketTypeToStr(TSBBackBlazeBucketType Value)
		{
			string Result;
			
			switch (Value)
			{
				case TSBBackBlazeBucketType.btallPublic: Result = __Global.CAllPublic;
					break;
				case TSBBackBlazeBucketType.btallPrivate: Result = __Global.CAllPrivate;
					break;
				case TSBBackBlazeBucketType.btSnapshot: Result = __Global.CSnapshot;
					break;
				default: Result = SBStrUtils.__Global.EmptyString;
					break;
			}

			return Result;
		}
		
		/// <summary>
		/// Turns a JSON string array into a set of bucket types. A null array gives the starting
		/// empty set. Unrecognized names are not dropped: they add btUnknown to the set.
		/// </summary>
		internal static TElSet BucketTypesFromJsonArray(TElJsonArray BucketTypes)
		{
			TElSet Result;
			
			// Starts from an empty object array cast to TElSet, so the loop only adds to an empty
			// result.
			Result = (TElSet)new object[] {};

			if (BucketTypes != null)
			{
				
				// The bound is Length - 1. For an empty array the test 0 <= -1 fails and the
				// do-while body never runs. Otherwise the bound is bumped to Length and the loop
				// stops when v1 reaches it. For example, Length 3 visits indices 0, 1 and 2.
				int vr1 = (BucketTypes.Length - 1);
				int v1 = 0;
				if (v1 <= vr1)
				{
					vr1++;
					
					do
					{
						Result += new object[] { __Global.BucketTypeFromStr(BucketTypes.GetStringValue(v1)) };
						v1++;
						
					} while (v1 != vr1);
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Serializes a bucket type set. Output order is always allPublic, allPrivate, snapshot,
		/// whatever order the set was built in. btUnknown is never written because it is not among
		/// the probed values.
		/// </summary>
		internal static TElJsonArray BucketTypesToJsonArray(TElSet BucketTypes)
		{
			TElJsonArray Result;
			// The input set is copied into a small struct so the shared helper can test membership
			// for each probed value.
			__Global.Tsigma_BucketTypesToJsonArray _z2;
			_z2 = new __Global.Tsigma_BucketTypesToJsonArray();
			_z2.BucketTypes_P = BucketTypes;
			
			Result = new TElJsonArray();
			
			__Global.Tsigma_PrivBucketTypeToJsonArray(_z2, TSBBackBlazeBucketType.btallPublic, Result);
			__Global.Tsigma_PrivBucketTypeToJsonArray(_z2, TSBBackBlazeBucketType.btallPrivate, Result);
			__Global.Tsigma_PrivBucketTypeToJsonArray(_z2, TSBBackBlazeBucketType.btSnapshot, Result);
			return Result;
		}
		
		/// <summary>
		/// Maps an operation name to TSBBackBlazeAllowedOperation, with the same comparison flag as
		/// the other mappers. Anything unmatched becomes aoUnknown.
		/// </summary>
		internal static TSBBackBlazeAllowedOperation AllowedOperationFromStr(string Str)
		{
			TSBBackBlazeAllowedOperation Result;
			
			if (SBStrUtils.__Global.StringEquals(Str, __Global.CDownloadFileByName, true))
				Result = TSBBackBlazeAllowedOperation.aoDownloadFileByName;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CDownloadFileById, true))
				Result = TSBBackBlazeAllowedOperation.aoDownloadFileById;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CUploadFile, true))
				Result = TSBBackBlazeAllowedOperation.aoUploadFile;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CUploadPart, true))
				Result = TSBBackBlazeAllowedOperation.aoUploadPart;
			else
				Result = TSBBackBlazeAllowedOperation.aoUnknown;

			return Result;			
		}
		
		/// <summary>
		/// Inverse of AllowedOperationFromStr. aoUnknown and any unnamed value give the empty
		/// string.
		/// </summary>
		internal static string AllowedOperationToStr(TSBBackBlazeAllowedOperation Value)
		{
			string Result;
			
			switch (Value)
			{
				case TSBBackBlazeAllowedOperation.aoDownloadFileByName: Result = __Global.CDownloadFileByName;
					break;
				case TSBBackBlazeAllowedOperation.aoDownloadFileById: Result = __Global.CDownloadFileById;
					break;
				case TSBBackBlazeAllowedOperation.aoUploadFile: Result = __Global.CUploadFile;
					break;
				case TSBBackBlazeAllowedOperation.aoUploadPart: Result = __Global.CUploadPart;
					break;
				default: Result = SBStrUtils.__Global.EmptyString;
					break;
			}

			return Result;
		}
		
		/// <summary>
		/// Same null-safe, index-driven loop as BucketTypesFromJsonArray, applied to allowed
		/// operations. Unknown names contribute aoUnknown to the result set.
		/// </summary>
		internal static TElSet AllowedOperationsFromJsonArray(TElJsonArray AllowedOperations)
		{
			TElSet Result;
			
			Result = (TElSet)new object[] {};

			if (AllowedOperations != null)
			{
				
				int vr1 = (AllowedOperations.Length - 1);
				int v1 = 0;
				if (v1 <= vr1)
				{
					vr1++;
					
					do
					{
						Result += new object[] { __Global.AllowedOperationFromStr(AllowedOperations.GetStringValue(v1)) };
						v1++;
						
					} while (v1 != vr1);
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Writes allowed operations in the fixed order download by name, download by id, upload
		/// file, upload part. Only these four values are probed, so aoUnknown never appears in the
		/// array.
		/// </summary>
		internal static TElJsonArray AllowedOperationsToJsonArray(TElSet AllowedOperations)
		{
			TElJsonArray Result;
			__Global.Tsigma_AllowedOperationsToJsonArray _z2;
			_z2 = new __Global.Tsigma_AllowedOperationsToJsonArray();
			_z2.AllowedOperations_P = AllowedOperations;
			
			Result = new TElJsonArray();
			__Global.Tsigma_PrivAllowedOperationToJsonArray(_z2, TSBBackBlazeAllowedOperation.aoDownloadFileByName, Result);
			__Global.Tsigma_PrivAllowedOperationToJsonArray(_z2, TSBBackBlazeAllowedOperation.aoDownloadFileById, Result);
			__Global.Tsigma_PrivAllowedOperationToJsonArray(_z2, TSBBackBlazeAllowedOperation.aoUploadFile, Result);
			__Global.Tsigma_PrivAllowedOperationToJsonArray(_z2, TSBBackBlazeAllowedOperation.aoUploadPart, Result);
			
			return Result;
		}
		
		/// <summary>
		/// Maps a capability name to TSBBackBlazeCapability by testing the eleven names in turn. A
		/// string matching none of them yields cUnknown.
		/// </summary>
		internal static TSBBackBlazeCapability CapabilityFromStr(string Str)
		{
			TSBBackBlazeCapability Result;
			
			if (SBStrUtils.__Global.StringEquals(Str, __Global.CListKeysName, true))
				Result = TSBBackBlazeCapability.cListKeys;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CWriteKeysName, true))
				Result = TSBBackBlazeCapability.cWriteKeys;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CDeleteKeysName, true))
				Result = TSBBackBlazeCapability.cDeleteKeys;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CListBucketsName, true))
				Result = TSBBackBlazeCapability.cListBuckets;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CWriteBucketsName, true))
				Result = TSBBackBlazeCapability.cWriteBuckets;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CDeleteBucketsName, true))
				Result = TSBBackBlazeCapability.cDeleteBuckets;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CListFilesName, true))
				Result = TSBBackBlazeCapability.cListFiles;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CReadFilesName, true))
				Result = TSBBackBlazeCapability.cReadFiles;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CShareFilesName, true))
				Result = TSBBackBlazeCapability.cShareFiles;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CWriteFilesName, true))
				Result = TSBBackBlazeCapability.cWriteFiles;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CDeleteFilesName, true))
				Result = TSBBackBlazeCapability.cDeleteFiles;
			else
				Result = TSBBackBlazeCapability.cUnknown;

			return Result;			
		}
		
		/// <summary>
		/// Inverse of CapabilityFromStr. cUnknown and any unnamed value give the empty string.
		/// </summary>
		internal static string CapabilityToStr(TSBBackBlazeCapability Value)
		{
			string Result;
			
			switch (Value)
			{
				case TSBBackBlazeCapability.cListKeys: Result = __Global.CListKeysName;
					break;
				case TSBBackBlazeCapability.cWriteKeys: Result = __Global.CWriteKeysName;
					break;
				case TSBBackBlazeCapability.cDeleteKeys: Result = __Global.CDeleteKeysName;
					break;
				case TSBBackBlazeCapability.cListBuckets: Result = __Global.CListBucketsName;
					break;
				case TSBBackBlazeCapability.cWriteBuckets: Result = __Global.CWriteBucketsName;
					break;
				case TSBBackBlazeCapability.cDeleteBuckets: Result = __Global.CDeleteBucketsName;
					break;
				case TSBBackBlazeCapability.cListFiles: Result = __Global.CListFilesName;
					break;
				case TSBBackBlazeCapability.cReadFiles: Result = __Global.CReadFilesName;
					break;
				case TSBBackBlazeCapability.cShareFiles: Result = __Global.CShareFilesName;
					break;
				case TSBBackBlazeCapability.cWriteFiles: Result = __Global.CWriteFilesName;
					break;
				case TSBBackBlazeCapability.cDeleteFiles: Result = __Global.CDeleteFilesName;
					break;
				default: Result = SBStrUtils.__Global.EmptyString;
					break;
			}

			return Result;
		}
		
		/// <summary>
		/// Same loop shape as the other FromJsonArray methods. A null array returns the starting
		/// empty set, and unknown names add cUnknown.
		/// </summary>
		internal static TElSet CapabilitiesFromJsonArray(TElJsonArray Capabilities)
		{
			TElSet Result;
			
			Result = (TElSet)new object[] {};

			if (Capabilities != null)
			{
				
				int vr1 = (Capabilities.Length - 1);
				int v1 = 0;
				if (v1 <= vr1)
				{
					vr1++;
					
					do
					{
						Result += new object[] { __Global.CapabilityFromStr(Capabilities.GetStringValue(v1)) };
						v1++;
						
					} while (v1 != vr1);
				}
			}

			return Result;
		}
		
		/// <summary>
		/// Probes all eleven known capabilities in the order keys, buckets, files, each list then
		/// write then delete, with read and share files inserted before write files. The JSON array
		/// follows that order, not the set's.
		/// </summary>
		internal static TElJsonArray CapabilitiesToJsonArray(TElSet Capabilities)
		{
			TElJsonArray Result;
			__Global.Tsigma_CapabilitiesToJsonArray _z2;
			_z2 = new __Global.Tsigma_CapabilitiesToJsonArray();
			_z2.Capabilities_P = Capabilities;
			
			Result = new TElJsonArray();
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cListKeys, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cWriteKeys, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cDeleteKeys, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cListBuckets, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cWriteBuckets, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cDeleteBuckets, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cListFiles, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cReadFiles, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cShareFiles, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cWriteFiles, Result);
			__Global.Tsigma_PrivCapabilityToJsonArray(_z2, TSBBackBlazeCapability.cDeleteFiles, Result);
			
			return Result;
		}
		
		/// <summary>
		/// Maps a file action string to TSBBackBlazeAction. Any other string, including an empty
		/// one, gives aUnknown.
		/// </summary>
		internal static TSBBackBlazeAction FileActionFromStr(string Str)
		{
			TSBBackBlazeAction Result;
			
			if (SBStrUtils.__Global.StringEquals(Str, __Global.CUpload, true))
				Result = TSBBackBlazeAction.aUpload;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CHide, true))
				Result = TSBBackBlazeAction.aHide;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CFolder, true))
				Result = TSBBackBlazeAction.aFolder;
			else if (SBStrUtils.__Global.StringEquals(Str, __Global.CStart, true))
				Result = TSBBackBlazeAction.aStart;
			else
				Result = TSBBackBlazeAction.aUnknown;

			return Result;			
		}
		
		/// <summary>
		/// Inverse of FileActionFromStr. aUnknown maps to the empty string.
		/// </summary>
		internal static string FileActionToStr(TSBBackBlazeAction Value)
		{
			string Result;
			
			switch (Value)
			{
				case TSBBackBlazeAction.aUpload: Result = __Global.CUpload;
					break;
				case TSBBackBlazeAction.aHide: Result = __Global.CHide;
					break;
				case TSBBackBlazeAction.aFolder: Result = __Global.CFolder;
					break;
				case TSBBackBlazeAction.aStart: Result = __Global.CStart;
					break;
				default: Result = SBStrUtils.__Global.EmptyString;
					break;
			}

			return Result;
		}
		
		/// <summary>
		/// Carries one input set into Tsigma_PrivBucketTypeToJsonArray. The other two structs do
		/// the same for operations and capabilities.
		/// </summary>
		private struct Tsigma_BucketTypesToJsonArray
		{
			public TElSet BucketTypes_P;
		}
		
		private struct Tsigma_AllowedOperationsToJsonArray
		{
			public TElSet AllowedOperations_P;
		}
		
		private struct Tsigma_CapabilitiesToJsonArray
		{
			public TElSet Capabilities_P;
		}
		
		/// <summary>
		/// Appends the name of one bucket type when the set contains it. The empty-string check
		/// keeps values without a wire name out of the JSON array.
		/// </summary>
		private static void Tsigma_PrivBucketTypeToJsonArray(__Global.Tsigma_BucketTypesToJsonArray _z2, TSBBackBlazeBucketType BucketType, TElJsonArray Res)
		{
			if (TElSet.op_In(BucketType, _z2.BucketTypes_P))
			{
				string Str = __Global.BucketTypeToStr(BucketType);
				if (!SBStrUtils.__Global.StringIsEmpty(Str))
					Res.Append(Str);
			}
		}
		
		/// <summary>
		/// Allowed-operation counterpart of Tsigma_PrivBucketTypeToJsonArray. It appends the
		/// operation name only when the value is in the set and has a non-empty name.
		/// </summary>
		private static void Tsigma_PrivAllowedOperationToJsonArray(__Global.Tsigma_AllowedOperationsToJsonArray _z2, TSBBackBlazeAllowedOperation AllowedOperation, TElJsonArray Res)
		{
			if (TElSet.op_In(AllowedOperation, _z2.AllowedOperations_P))
			{
				string Str = __Global.AllowedOperationToStr(AllowedOperation);
				if (!SBStrUtils.__Global.StringIsEmpty(Str))
					Res.Append(Str);
			}
		}
		
		/// <summary>
		/// Capability counterpart of the helpers above. It appends at most one name per call and
		/// changes nothing when the capability is absent from the set.
		/// </summary>
		private static void Tsigma_PrivCapabilityToJsonArray(__Global.Tsigma_CapabilitiesToJsonArray _z2, TSBBackBlazeCapability Capability, TElJsonArray Res)
		{
			if (TElSet.op_In(Capability, _z2.Capabilities_P))
			{
				string Str = __Global.CapabilityToStr(Capability);
				if (!SBStrUtils.__Global.StringIsEmpty(Str))
					Res.Append(Str);
			}
		}
	}
	
	/// <summary>
	/// Empty subclass that exposes every __Global member under the name Unit. It adds no members of
	/// its own.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
			: base()
		{
		}
	}
	
	/// <summary>
	/// Exception raised by the B2 storage code. Every constructor forwards its arguments unchanged
	/// to EElDataStorageError and adds no state. Code can catch this type on its own or through the
	/// base class with all other storage errors.
	/// </summary>
	public class EElBackBlazeDataStorageError : EElDataStorageError
	{
		public EElBackBlazeDataStorageError(string AMessage)
			: base(AMessage)
		{
		}

		public EElBackBlazeDataStorageError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElBackBlazeDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Constructors from here on take a format string and one or more typed parameters, passed
		/// as they are to the matching base overload. The parameter types must match an existing
		/// base signature, or the call will not compile.
		/// </summary>
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These overloads add a supplementary error code between the primary code and the format
		/// string, again passed through unchanged.
		/// </summary>
		public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElBackBlazeDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
