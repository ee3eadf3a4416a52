/*
 * Builds and sends the GET requests behind S3 listing and ACL reads, turns error replies into
 * exceptions, and reports transfer progress through proxy streams. InternalList,
 * InternalGetBucketACL and InternalGetObjectACL each follow the same steps: PrepareHTTPRequest,
 * then ComposeResourceURL and FHTTPClient.Get, then FinalizeHTTPRequest in a finally block, then
 * RaiseServerError when the status is not 200. The public List and AcquireObject overloads wrap
 * their arguments in a params object, pass it to DSList or DSAcquireObject, and free it
 * afterwards. ListInit and ListNext keep the paging marker in a state object between calls. The
 * proxy handlers share FProxyProcessed, FProxyTotal and FProxyCurrProgressFunc, so these fields
 * track progress for one proxied transfer at a time.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBStreams;
using SBXMLCore;
using SBStringList;
using SBHashTable;
using SBHTTPSClient;
using SBDataStorage;
using SBCloudCommon;
using SBDumper;
using SBBaseClasses;
using SBTypes;

namespace SBAWSDataStorage
{
	public partial class TElAWSS3DataStorage : TElCustomDataStorage
	{
		/// <summary>
		/// Sends one or more GET list requests on the bucket root and passes each response to
		/// ProcessObjectList, which fills Objects and Prefixes, moves marker forward and counts the
		/// keys it processed. With ListAll false, one page is fetched starting at Marker, and the
		/// next marker is written back through the ref parameter. With ListAll true, the incoming
		/// Marker is ignored and listing starts from an empty marker. TouchOnly stops after the
		/// first request without parsing anything. Returns the last HTTP status, and a non-200
		/// status throws only when RaiseHTTPError is set.
		/// </summary>
		protected internal int InternalList(string BucketName, TElDataStorageObjectList Objects, TElStringList Prefixes, TElStringList Headers, string KeyPrefix, string Delimiter, int MaxKeys, bool ListAll, bool RaiseHTTPError, bool TouchOnly, ref string Marker)
		{
			string url;
			int result = 0;
			int processedCount = 0;
			string marker;
			string formattedKey = SBStrUtils.__Global.EmptyString;
			string resourceURL = SBStrUtils.__Global.EmptyString;
			// lastCount is the remaining key budget, sent as max-keys. For example, with MaxKeys
			// 1000 and a first page of 600 keys, the next request asks for 400.
			int lastCount = MaxKeys;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "BucketName: " + BucketName);
				if (Headers != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "Headers:");
					int stop = Headers.Count - 1;
					for (int i = 0; i <= stop; i++)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", Headers[i]);
					}
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "KeyPrefix: " + KeyPrefix);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "Delimiter: " + Delimiter);
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "MaxKeys: " + SBStrUtils.__Global.IntToStr(MaxKeys));
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "ListAll: " + SBUtils.__Global.SBBoolToStr(ListAll));
			}
			if (ListAll)
			{
				marker = "";
			}
			else
			{
				marker = Marker;
			}
			// addQuestion is worked out once, from the starting marker, before the loop begins.
			// When it is true, prefix and delimiter are sent on every page even if they are empty.
			// For example, ListAll with an empty prefix and MaxKeys -1 gives false, so only later
			// marker parameters are sent.
			bool addQuestion = ((KeyPrefix != null) ? KeyPrefix.Length : 0) > 0 || ((marker != null) ? marker.Length : 0) > 0 || MaxKeys > 0;
			do
			{
				resourceURL = "";
				if (addQuestion)
				{
					resourceURL += "prefix=" + SBEncoding.__Global.URLEncode(KeyPrefix) + "&";
				}
				if (addQuestion)
				{
					resourceURL += "delimiter=" + SBEncoding.__Global.URLEncode(Delimiter) + "&";
				}
				// The marker parameter is added only on pages where a continuation marker is
				// known, so the first ListAll request has none.
				if (((marker != null) ? marker.Length : 0) > 0)
				{
					resourceURL += "marker=" + SBEncoding.__Global.URLEncode(marker) + "&";
				}
				if (lastCount > 0)
				{
					resourceURL += "max-keys=" + SBStrUtils.__Global.IntToStr(lastCount) + "&";
				}
				// Removes the trailing '&' and puts '?' in front, so "prefix=a&max-keys=10&"
				// becomes "?prefix=a&max-keys=10". An empty string stays empty and produces no
				// query.
				if (((resourceURL != null) ? resourceURL.Length : 0) > 0)
				{
					resourceURL = "?" + SBStrUtils.__Global.StringSubstring(resourceURL, 0, ((resourceURL != null) ? resourceURL.Length : 0) - 1 - 0);
				}
				// The request is prepared and signed over the bucket root "/" with the same query
				// string that is added to the URL that is actually fetched.
				PrepareHTTPRequest("GET", BucketName, "/", resourceURL, "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
				// After signing, a "/" is put in front, so the fetched URL has the query after the
				// bucket root. For example, a virtual-host URL ends in "bucket.host/?prefix=a".
				if (((resourceURL != null) ? resourceURL.Length : 0) > 0)
				{
					resourceURL = "/" + resourceURL;
				}
				url = GetHTTPPrefix();
				try
				{
					formattedKey = ComposeResourceURL(url, BucketName, resourceURL, "");
					result = FHTTPClient.Get(formattedKey);
				}
				finally
				{
					// The composed URL is released and the request is finalized even when Get
					// throws, so the next request starts from a finalized client.
					SBUtils.__Global.ReleaseString(ref formattedKey);
					FinalizeHTTPRequest();
				}
				if (result != 200 && RaiseHTTPError)
				{
					RaiseServerError(result);
				}
				// With TouchOnly, only the status is returned: Objects, Prefixes and Marker are
				// left untouched and no parsing is done.
				if (TouchOnly)
				{
					break;
				}
				// The count is reset on each page so that lastCount is reduced only by the keys
				// from this page.
				processedCount = 0;
				ProcessObjectList(BucketName, FOutputStream, Objects, Prefixes, ref marker, ref processedCount);
				if (!ListAll)
				{
					// The caller's Marker receives whatever ProcessObjectList left in marker, so
					// the next call can resume from that point.
					Marker = marker;
					break;
				}
				// ListAll ends as soon as a page leaves no continuation marker.
				if (((marker != null) ? marker.Length : 0) == 0)
				{
					break;
				}
				// With a positive MaxKeys, lastCount starts equal to MaxKeys and is reduced by
				// the number of keys on each page, so ListAll stops once MaxKeys are listed. With
				// MaxKeys at zero or below, paging continues until the marker is empty.
				if (MaxKeys > 0)
				{
					lastCount -= processedCount;
					if (lastCount <= 0)
					{
						break;
					}
				}
			}
			while (true);
			// The Marker logged here is the ref parameter, which a ListAll run never assigns.
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				if (Objects != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "Objects:");
					int stop = Objects.Count - 1;
					for (int i = 0; i <= stop; i++)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", Objects[i].Name);
					}
				}
				if (Prefixes != null)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "Prefixes:");
					int stop = Prefixes.Count - 1;
					for (int i = 0; i <= stop; i++)
					{
						SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", Prefixes[i]);
					}
				}
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "InternalList", "Marker: " + Marker);
			}
			return result;
		}

		/// <summary>
		/// Sends a GET for the bucket root with the "?acl" query and throws through
		/// RaiseServerError on any status other than 200. The response body is not parsed here.
		/// </summary>
		protected internal void InternalGetBucketACL(string BucketName, TElStringList Headers)
		{
			PrepareHTTPRequest("GET", BucketName, "/", "?acl", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			string url = GetHTTPPrefix();
			int res;
			try
			{
				res = FHTTPClient.Get(ComposeResourceURL(url, BucketName, "/", "?acl"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (res != 200)
			{
				RaiseServerError(res);
			}
		}

		/// <summary>
		/// The key is encoded once, and that same string is used both to sign the request and to
		/// build the URL, so the signed path matches the fetched path.
		/// </summary>
		protected internal void InternalGetObjectACL(string BucketName, string Key, TElStringList Headers)
		{
			string url;
			string formattedKey = EncodeKey(Key);
			PrepareHTTPRequest("GET", BucketName, formattedKey, "?acl", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			url = GetHTTPPrefix();
			int res;
			try
			{
				res = FHTTPClient.Get(ComposeResourceURL(url, BucketName, formattedKey, "?acl"));
			}
			finally
			{
				FinalizeHTTPRequest();
			}
			if (res != 200)
			{
				RaiseServerError(res);
			}
		}

		/// <summary>
		/// Wraps BaseStream so that reads (upload) or writes (download) trigger progress reports.
		/// The shared counters are reset on each call. A TotalBytes of -1 on download means the
		/// size is unknown, and HandleProxyAfterWrite fills it in later.
		/// </summary>
		protected internal Stream CreateProxyStream(Stream BaseStream, long TotalBytes, bool UploadMode, TSBDataStorageProgressFunc ProgressFunc)
		{
			SBDataStorageUtils.TElProxyStream stream2 = new SBDataStorageUtils.TElProxyStream(BaseStream);
			if (UploadMode)
			{
				stream2.OnAfterRead += new SBDataStorageUtils.TSBProxyStreamReadWriteEvent(HandleProxyAfterRead);
			}
			else
			{
				stream2.OnAfterWrite += new SBDataStorageUtils.TSBProxyStreamReadWriteEvent(HandleProxyAfterWrite);
			}
			Stream result = stream2;
			FProxyProcessed = 0L;
			FProxyTotal = TotalBytes;
			FProxyCurrProgressFunc = ProgressFunc;
			return result;
		}

		/// <summary>
		/// Reports the progress first and adds Count afterwards, so each report shows the bytes
		/// read before this chunk. For example, reads of 100 and then 50 report 0 and then 100.
		/// </summary>
		protected internal void HandleProxyAfterRead(object Sender, long Count)
		{
			ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
			FProxyProcessed += Count;
		}

		/// <summary>
		/// When the total is unknown (-1), it is taken from the client's ContentLength on the first
		/// write, and a report of 0 is made first. For example, with ContentLength 10000 and
		/// 4096-byte writes, the reports are 0, then 4096, then 8192, and so on.
		/// </summary>
		protected internal void HandleProxyAfterWrite(object Sender, long Count)
		{
			if (FProxyTotal == -1L)
			{
				FProxyTotal = FHTTPClient.ContentLength;
				if (FProxyProcessed == 0L)
				{
					ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, 0L);
				}
			}
			FProxyProcessed += Count;
			ReportProgress(FProxyCurrProgressFunc, TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
		}

		/// <summary>
		/// Computes the V4 authorization value from the prepared header list and appends it as an
		/// Authorization header. Headers must not be null: the null check guards only the logging,
		/// while Add is called regardless.
		/// </summary>
		protected internal void HandleHTTPClientPrepareHeadersForV4Signing(object Sender, TElStringList Headers)
		{
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && Headers != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "HandleHTTPClientPrepareHeadersForV4Signing", "Headers:");
				int stop = Headers.Count - 1;
				for (int i = 0; i <= stop; i++)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "HandleHTTPClientPrepareHeadersForV4Signing", Headers[i]);
				}
			}
			string Auth = CalculateAuthValueV4(Headers);
			Headers.Add("Authorization: " + Auth);
		}

		/// <summary>
		/// Only logs the headers; it adds and changes nothing.
		/// </summary>
		protected internal void HandleHTTPClientPreparedHeadersDummy(object Sender, TElStringList Headers)
		{
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && Headers != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "HandleHTTPClientPreparedHeadersDummy", "Headers:");
				int stop = Headers.Count - 1;
				for (int i = 0; i <= stop; i++)
				{
					SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "HandleHTTPClientPreparedHeadersDummy", Headers[i]);
				}
			}
		}

		/// <summary>
		/// The callback gets a cancel flag that starts as false. If the callback sets it to true,
		/// this throws, which aborts the transfer in progress. A null callback means no reporting
		/// and no cancellation.
		/// </summary>
		protected internal void ReportProgress(TSBDataStorageProgressFunc ProgressFunc, TSBDataStorageOperation Operation, long Total, long Current)
		{
			if (ProgressFunc != null)
			{
				bool result = false;
				ProgressFunc(Operation, Total, Current, null, ref result);
				if (result)
				{
					throw new EElAWSS3DataStorageError(129042, "Operation interrupted by user");
				}
			}
		}

		/// <summary>
		/// Returns -1 when reading Length throws, as it does for non-seekable .NET streams, unless
		/// DefaultExceptionHandler asks for a rethrow. Callers treat -1 as an unknown size.
		/// </summary>
		protected internal long TryGetStreamSize(Stream Stream)
		{
			long result = -1L;
			try
			{
				result = Stream.Length;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// The result always starts with exactly one "/". A null or empty key gives "/", and "a" or
		/// "/a" gives "/" plus the encoded "a". Only one leading slash is removed, so "//x" becomes
		/// "/" plus the encoded "/x".
		/// </summary>
		protected internal string EncodeKey(string S)
		{
			string result;
			string S2 = "/";
			if (((S != null) ? S.Length : 0) == 0)
			{
				return S2;
			}
			if (S[0] == '/')
			{
				result = SBStrUtils.__Global.StringSubstring(S, 1);
			}
			else
			{
				result = S;
			}
			if (FUseURLEncoding)
			{
				S2 += SBEncoding.__Global.URLEncode(result);
			}
			else
			{
				S2 += result;
			}
			return S2;
		}

		/// <summary>
		/// Chooses between virtual-host style (bucket in the host name) and path style (bucket as
		/// the first path segment). In auto mode, path style is chosen when the bucket name
		/// contains any uppercase ASCII letter.
		/// </summary>
		protected internal string ComposeResourceURL(string Prefix, string BucketName, string FormattedKey, string Pars)
		{
			char[] upperLatinChars = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
			bool virtualHostedAccess;
			switch (FBucketAccessType)
			{
				case TSBAWSS3BucketAccessType.awsbatVirtualHost:
					{
						virtualHostedAccess = true;
						break;
					}
				case TSBAWSS3BucketAccessType.awsbatVirtualPath:
					{
						virtualHostedAccess = false;
						break;
					}
				default:
					{
						virtualHostedAccess = true;
						if (BucketName != null)
						{
							// The inner break ends only the letter scan for this character. The
							// outer loop keeps going, but virtualHostedAccess can never return to
							// true once it is cleared.
							for (int i = 0; i < BucketName.Length; i++)
							{
								if (upperLatinChars != null)
								{
									for (int j = 0; j < upperLatinChars.Length; j++)
									{
										if (BucketName[0 + i] == upperLatinChars[j])
										{
											virtualHostedAccess = false;
											break;
										}
									}
								}
							}
						}
						break;
					}
			}
			if (virtualHostedAccess)
			{
				if (((BucketName != null) ? BucketName.Length : 0) > 0)
				{
					return Prefix + BucketName + "." + FBaseURL + FormattedKey + Pars;
				}
				return Prefix + FBaseURL + FormattedKey + Pars;
			}
			else
			{
				if (((BucketName != null) ? BucketName.Length : 0) > 0)
				{
					string result = Prefix + FBaseURL + "/" + BucketName + FormattedKey + Pars;
					// A path-style bucket URL with no key and no parameters gets a trailing slash,
					// as in ".../MyBucket/".
					if (((FormattedKey != null) ? FormattedKey.Length : 0) == 0 && ((Pars != null) ? Pars.Length : 0) == 0)
					{
						result = result + "/";
					}
					return result;
				}
				else
				{
					// Without a bucket, a slash is added between the base host and a key only when
					// the key does not already begin with one.
					if (((FormattedKey != null) ? FormattedKey.Length : 0) > 0 && FormattedKey[0] == '/')
					{
						return Prefix + FBaseURL + FormattedKey + Pars;
					}
					else
					{
						return Prefix + FBaseURL + "/" + FormattedKey + Pars;
					}
				}
			}
		}

		protected internal void SetHTTPClient(TElHTTPSClient Value)
		{
			FHTTPClient = Value;
		}

		protected internal void SetBaseURL(string Value)
		{
			int p = SBStrUtils.__Global.StringIndexOf(Value, "://");
			if (p < 0)
			{
				FBaseURL = Value;
			}
			else
			{
				FBaseURL = SBStrUtils.__Global.StringSubstring(Value, p + 3);
			}
			p = SBStrUtils.__Global.StringIndexOf(FBaseURL, '/');
			if (p >= 0)
			{
				FBaseURL = SBStrUtils.__Global.StringSubstring(FBaseURL, 0, p - 0);
			}
		}

		/// <summary>
		/// Sets the base host and region ID as a pair. awsrCustom leaves both unchanged, so a base
		/// URL set earlier is kept. Values with no case of their own fall back to the default host
		/// and us-east-1. FRegion is always updated.
		/// </summary>
		protected internal void SetRegion(TSBAWSS3Region Value)
		{
			switch (Value)
			{
				case TSBAWSS3Region.awsrUSStandard:
					FBaseURL = "s3-external-1.amazonaws.com";
					FRegionID = "us-east-1";
					break;
				case TSBAWSS3Region.awsrUSWestOregon:
					FBaseURL = "s3-us-west-2.amazonaws.com";
					FRegionID = "us-west-2";
					break;
				case TSBAWSS3Region.awsrUSWestNCalifornia:
					FBaseURL = "s3-us-west-1.amazonaws.com";
					FRegionID = "us-west-1";
					break;
				case TSBAWSS3Region.awsrEUIreland:
					FBaseURL = "s3-eu-west-1.amazonaws.com";
					FRegionID = "eu-west-1";
					break;
				case TSBAWSS3Region.awsrEUFrankfurt:
					FBaseURL = "s3-eu-central-1.amazonaws.com";
					FRegionID = "eu-central-1";
					break;
				case TSBAWSS3Region.awsrAPSingapore:
					FBaseURL = "s3-ap-southeast-1.amazonaws.com";
					FRegionID = "ap-southeast-1";
					break;
				case TSBAWSS3Region.awsrAPSydney:
					FBaseURL = "s3-ap-southeast-2.amazonaws.com";
					FRegionID = "ap-southeast-2";
					break;
				case TSBAWSS3Region.awsrAPTokyo:
					FBaseURL = "s3-ap-northeast-1.amazonaws.com";
					FRegionID = "ap-northeast-1";
					break;
				case TSBAWSS3Region.awsrSASaoPaulo:
					FBaseURL = "s3-sa-east-1.amazonaws.com";
					FRegionID = "sa-east-1";
					break;
				case TSBAWSS3Region.awsrAPSeoul:
					FBaseURL = "s3-ap-northeast-2.amazonaws.com";
					FRegionID = "ap-northeast-2";
					break;
				case TSBAWSS3Region.awsrUSEastOhio:
					FBaseURL = "s3-us-east-2.amazonaws.com";
					FRegionID = "us-east-2";
					break;
				case TSBAWSS3Region.awsrCanadaCentral:
					FBaseURL = "s3-ca-central-1.amazonaws.com";
					FRegionID = "ca-central-1";
					break;
				case TSBAWSS3Region.awsrAPMumbai:
					FBaseURL = "s3-ap-south-1.amazonaws.com";
					FRegionID = "ap-south-1";
					break;
				case TSBAWSS3Region.awsrEULondon:
					FBaseURL = "s3-eu-west-2.amazonaws.com";
					FRegionID = "eu-west-2";
					break;
				case TSBAWSS3Region.awsrCustom:
					break;
				default:
					FBaseURL = "s3.amazonaws.com";
					FRegionID = "us-east-1";
					break;
			}
			FRegion = Value;
		}

		/// <summary>
		/// Always throws. When the client's output stream holds data, it is parsed as XML for
		/// Error/Code and Error/Message, and the message includes both whenever either one is
		/// found. Otherwise the message holds only the status and the reason phrase.
		/// </summary>
		protected internal void RaiseServerError(int Code)
		{
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBAWSDataStorage", "TElAWSS3DataStorage", "RaiseServerError", "Code: " + SBStrUtils.__Global.IntToStr(Code));
			}
			TElXMLDOMDocument response;
			TElXMLDOMNode errorNode;
			TElXMLDOMNode child;
			string errorCode = SBStrUtils.__Global.EmptyString;
			string errorMessage = SBStrUtils.__Global.EmptyString;
			if (SBStreams.__Global.StreamSize(FHTTPClient.OutputStream) != 0)
			{
				response = new TElXMLDOMDocument();
				try
				{
					response.LoadFromStream(FHTTPClient.OutputStream);
					errorNode = response.FindNode("Error");
					if (errorNode != null)
					{
						child = errorNode.FindNode("Code");
						if (child != null)
						{
							errorCode = (child as TElXMLDOMElement).TextContent;
						}
						child = errorNode.FindNode("Message");
						if (child != null)
						{
							errorMessage = (child as TElXMLDOMElement).TextContent;
						}
					}
				}
				finally
				{
					object tmp = response;
					SBUtils.__Global.FreeAndNil(ref tmp);
					response = (TElXMLDOMDocument)tmp;
				}
			}
			if (!SBStrUtils.__Global.StringIsEmpty(errorCode) || !SBStrUtils.__Global.StringIsEmpty(errorMessage))
			{
				throw new EElAWSS3DataStorageError(129029, Code, string.Format("HTTP request failed with code {0} ({1})\r\nError code: {2}\r\nMessage: {3}", Code, FHTTPClient.ServerReasonPhrase ?? "", errorCode, errorMessage));
			}
			else
			{
				throw new EElAWSS3DataStorageError(129029, Code, string.Format("HTTP request failed with code {0} ({1})", Code, FHTTPClient.ServerReasonPhrase ?? ""));
			}
		}

		/// <summary>
		/// FDisposed makes any second call do nothing. Owned members are freed only when Disposing
		/// is true, and base.Dispose still runs if freeing them throws.
		/// </summary>
		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{
					if (Disposing)
					{
						object tmp = FOutputStream;
						SBUtils.__Global.FreeAndNil(ref tmp);
						FOutputStream = (MemoryStream)tmp;
						tmp = FAWSHeaders;
						SBUtils.__Global.FreeAndNil(ref tmp);
						FAWSHeaders = (TElStringList)tmp;
					}
					FDisposed = true;
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		/// <summary>
		/// The defaults are REST protocol, access-key authentication, SSL, URL-encoded keys, V4
		/// signing off, automatic bucket access style, and the default region host with us-east-1.
		/// </summary>
		public TElAWSS3DataStorage() : base()
		{
			FProtocol = TSBAWSProtocol.awspREST;
			FSecurityHandler = null;
			FAuthType = TSBAWSAuthType.awsaAccessKey;
			FKeyID = "";
			FAccessKey = "";
			FUseSSL = true;
			FOutputStream = new MemoryStream();
			FAWSHeaders = new TElStringList();
			FUseCRCCheck = false;
			FUseDelayedPut = true;
			FUseURLEncoding = true;
			FUseVersion4Signatures = false;
			FVersion4SignatureHashAlgorithm = 28932;
			SBUtils.__Global.SetLength(ref FLastV4SigHash, 0);
			FSecMetadataID = "eldosdefsecinfo";
			FOptions = 2;
			FMultipartUploadPartSize = 5242880L;
			FMultipartUploadThreshold = 5368709119L;
			FRetryCount = 0;
			FBucketAccessType = TSBAWSS3BucketAccessType.awsbatAuto;
			FBaseURL = "s3.amazonaws.com";
			FRegionID = "us-east-1";
			FRegion = TSBAWSS3Region.awsrDefault;
			FDisposed = false;
		}

		public TElAWSS3DataStorageObject AcquireObject(string BucketName, string Key)
		{
			return AcquireObject(BucketName, Key, (null as TElStringList));
		}

		/// <summary>
		/// The params object lives only for the DSAcquireObject call and is freed in the finally
		/// block whether or not that call throws.
		/// </summary>
		public TElAWSS3DataStorageObject AcquireObject(string BucketName, string Key, TElStringList Headers)
		{
			TElAWSS3BaseParams Params = new TElAWSS3BaseParams(BucketName, Key, Headers);
			try
			{
				return (DSAcquireObject(Params) as TElAWSS3DataStorageObject);
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Params = (TElAWSS3BaseParams)tmp;
			}
		}

		public TElAWSS3DataStorageObject AcquireObject(TElAWSS3DataStorageBucket Bucket, string Key)
		{
			return AcquireObject(Bucket.Name, Key, (null as TElStringList));
		}

		public void List(string BucketName, TElDataStorageObjectList Objects)
		{
			List(BucketName, Objects, (null as TElStringList));
		}

		public void List(string BucketName, TElDataStorageObjectList Objects, TElStringList Headers)
		{
			// Lists the whole bucket with an empty prefix, an empty delimiter, no prefix list, and
			// -1 as the maximum count.
			TElAWSS3ObjectListParams Params = new TElAWSS3ObjectListParams(BucketName, "", "", "", -1, (null as TElStringList), Headers);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Params = (TElAWSS3ObjectListParams)tmp;
			}
		}

		public void List(TElAWSS3DataStorageBucket Bucket, TElDataStorageObjectList Objects)
		{
			List(Bucket.Name, Objects);
		}

		public void List(string BucketName, TElDataStorageObjectList Objects, string Prefix, string Delimiter, int MaxCount, TElStringList Prefixes, TElStringList Headers)
		{
			TElAWSS3ObjectListParams Params = new TElAWSS3ObjectListParams(BucketName, "", Prefix, Delimiter, MaxCount, Prefixes, Headers);
			try
			{
				DSList(Params, Objects);
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Params = (TElAWSS3ObjectListParams)tmp;
			}
		}

		public string[] List(string BucketName)
		{
			return List(BucketName, (null as TElStringList));
		}

		public string[] List(TElAWSS3DataStorageBucket Bucket)
		{
			return List(Bucket.Name, (null as TElStringList));
		}

		/// <summary>
		/// Gathers the object names into a plain array. The loop variable named Objects is only the
		/// index.
		/// </summary>
		public string[] List(string BucketName, TElStringList Headers)
		{
			TElDataStorageObjectList obj = new TElDataStorageObjectList();
			string[] result = default(string[]);
			try
			{
				List(BucketName, obj, Headers);
				SBUtils.__Global.SetLength(ref result, obj.Count);
				int stop = obj.Count - 1;
				for (int Objects = 0; Objects <= stop; Objects++)
				{
					result[Objects] = obj[Objects].Name;
				}
			}
			finally
			{
				object tmp = obj;
				SBUtils.__Global.FreeAndNil(ref tmp);
				obj = (TElDataStorageObjectList)tmp;
			}
			return result;
		}

		/// <summary>
		/// Same as the name-only overload, but with a prefix filter and a maximum count, and no
		/// delimiter.
		/// </summary>
		public string[] List(string BucketName, string Prefix, int MaxCount)
		{
			TElDataStorageObjectList obj = new TElDataStorageObjectList();
			string[] result = default(string[]);
			try
			{
				List(BucketName, obj, Prefix, "", MaxCount, (null as TElStringList), (null as TElStringList));
				SBUtils.__Global.SetLength(ref result, obj.Count);
				int stop = obj.Count - 1;
				for (int Objects = 0; Objects <= stop; Objects++)
				{
					result[Objects] = obj[Objects].Name;
				}
			}
			finally
			{
				object tmp = obj;
				SBUtils.__Global.FreeAndNil(ref tmp);
				obj = (TElDataStorageObjectList)tmp;
			}
			return result;
		}

		/// <summary>
		/// Only creates the state object; no request is sent until ListNext is called.
		/// </summary>
		public TElAWSS3DataStorageListState ListInit(string BucketName)
		{
			TElAWSS3DataStorageListState Objects = new TElAWSS3DataStorageListState(BucketName, "", "", (null as TElStringList), (null as TElStringList));
			return Objects;
		}

		public TElAWSS3DataStorageListState ListInit(string BucketName, string Prefix, string Delimiter, TElStringList Prefixes, TElStringList Headers)
		{
			TElAWSS3DataStorageListState result = new TElAWSS3DataStorageListState(BucketName, Prefix, Delimiter, Prefixes, Headers);
			return result;
		}

		public void ListNext(TElAWSS3DataStorageListState State, TElDataStorageObjectList Objects)
		{
			ListNext(State, Objects, -1);
		}

		/// <summary>
		/// Fetches one page per call, starting from the state's last marker. The marker and
		/// executed flag are stored only after DSList returns, so a call that throws leaves the
		/// state as it was before.
		/// </summary>
		public void ListNext(TElAWSS3DataStorageListState State, TElDataStorageObjectList Objects, int MaxCount)
		{
			if (State.Completed())
			{
				throw new EElAWSS3DataStorageError(129031, "Listing has been completed by previous calls");
			}
			TElAWSS3ObjectListParams Params = new TElAWSS3ObjectListParams(State.FBucketName, "", State.FPrefix, State.FDelimiter, MaxCount, State.FPrefixes, State.FHeaders, State.FLastMarker);
			try
			{
				DSList(Params, Objects);
				State.FLastMarker = Params.FLastMarker;
				State.FExecuted = true;
			}
			finally
			{
				object tmp = Params;
				SBUtils.__Global.FreeAndNil(ref tmp);
				Params = (TElAWSS3ObjectListParams)tmp;
			}
		}

		/// <summary>
		/// Passes -1 as the maximum count.
		/// </summary>
		public string[] ListNext(TElAWSS3DataStorageListState State)
		{
			return ListNext(State, -1);
		}
	}
}
