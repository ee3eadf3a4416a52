using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SBStringList;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBDataStorage;
using SBXMLCore;
using SBBaseClasses;

namespace SBAWSDataStorage
{
	/// <summary>Options bit of TElAWSS3DataStorage.Options read by the object reads.</summary>
	public enum TSBAWSOption : int
	{
		awsHTTPHeadInsteadOfGet = 1,
	}

	// Request core of the S3 storage (fields, request preparation, V2/V4 signing, XML result parsers).
	public partial class TElAWSS3DataStorage
	{
		protected internal TElHTTPSClient FHTTPClient;
		protected internal TSBAWSProtocol FProtocol;
		protected internal object FSecurityHandler;
		protected internal TSBAWSAuthType FAuthType;
		protected internal string FKeyID;
		protected internal string FAccessKey;
		protected internal string FSecurityToken;
		protected internal bool FUseSSL;
		protected internal MemoryStream FOutputStream;
		protected internal TElStringList FAWSHeaders;
		protected internal bool FUseCRCCheck;
		protected internal bool FUseDelayedPut;
		protected internal bool FUseURLEncoding;
		protected internal bool FUseVersion4Signatures;
		protected internal int FVersion4SignatureHashAlgorithm;
		protected internal byte[] FLastV4SigHash;
		protected internal string FSecMetadataID;
		protected internal int FOptions;
		protected internal long FMultipartUploadPartSize;
		protected internal long FMultipartUploadThreshold;
		protected internal int FRetryCount;
		protected internal TSBAWSS3BucketAccessType FBucketAccessType;
		protected internal string FBaseURL;
		protected internal string FRegionID;
		protected internal TSBAWSS3Region FRegion;
		protected internal bool FDisposed;
		protected internal TSBAWSS3BeforeRequestSigningEvent FOnBeforeRequestSigning;
		protected internal long FProxyTotal;
		protected internal long FProxyProcessed;
		protected internal TSBDataStorageProgressFunc FProxyCurrProgressFunc;

		// state of the request being prepared, read by the V4 signer when the client has its headers ready
		private string FReqMethod;
		private string FReqPayloadHash;
		private DateTime FReqDate;

		protected internal string GetHTTPPrefix()
		{
			return FUseSSL ? "https://" : "http://";
		}

		protected internal byte[] GetEmptyDataV4SigHash()
		{
			using (SHA256 h = SHA256.Create())
				return h.ComputeHash(new byte[0]);
		}

		internal static string HexLower(byte[] Data)
		{
			StringBuilder sb = new StringBuilder();
			if (Data != null)
				foreach (byte b in Data)
					sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		// AWS URI encoding: unreserved characters stay, everything else %XX (upper case); '/' kept when asked
		internal static string AWSURIEncode(string S, bool KeepSlash)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(S ?? ""))
			{
				char c = (char)b;
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '~' || (KeepSlash && c == '/'))
					sb.Append(c);
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		private static string URLDecode(string S)
		{
			return Uri.UnescapeDataString((S ?? "").Replace('+', ' '));
		}

		/// <summary>Prepares FHTTPClient for one request: headers, output stream, and the V2 or V4 signature.
		/// FormattedKey is the already encoded key ("/a%20b") and Pars the query ("?acl", "?uploads", "?prefix=..").</summary>
		protected internal void PrepareHTTPRequest(string Method, string BucketName, string FormattedKey, string Pars, string ContentType, string ContentMD5, byte[] PayloadHash, TElStringList Headers, bool UseV4, Stream OutputStream)
		{
			FOutputStream.SetLength(0);
			FOutputStream.Position = 0;
			FAWSHeaders.Clear();
			FHTTPClient.OutputStream = OutputStream != null ? OutputStream : FOutputStream;
			FHTTPClient.RequestParameters.CustomHeaders.Clear();
			FHTTPClient.RequestParameters.ContentType = ContentType ?? "";
			FReqDate = DateTime.UtcNow;
			FHTTPClient.RequestParameters.Date = FReqDate;
			if (Headers != null)
				for (int i = 0; i < Headers.Count; i++)
					FHTTPClient.RequestParameters.CustomHeaders.Add(Headers[i]);
			if (!string.IsNullOrEmpty(ContentMD5))
				FHTTPClient.RequestParameters.CustomHeaders.Add("Content-MD5: " + ContentMD5);
			if (!string.IsNullOrEmpty(FSecurityToken))
				FHTTPClient.RequestParameters.CustomHeaders.Add("x-amz-security-token: " + FSecurityToken);

			string key = string.IsNullOrEmpty(FormattedKey) ? "/" : FormattedKey;
			FReqMethod = Method;
			if (UseV4)
			{
				FReqPayloadHash = (PayloadHash == null || PayloadHash.Length == 0) ? "UNSIGNED-PAYLOAD" : HexLower(PayloadHash);
				FHTTPClient.RequestParameters.CustomHeaders.Add("x-amz-date: " + FReqDate.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
				FHTTPClient.RequestParameters.CustomHeaders.Add("x-amz-content-sha256: " + FReqPayloadHash);
			}
			if (FOnBeforeRequestSigning != null)
				FOnBeforeRequestSigning(this, FHTTPClient);
			if (UseV4)
			{
				FHTTPClient.OnPreparedHeaders += HandleHTTPClientPrepareHeadersForV4Signing;
			}
			else
			{
				// V2 signs x-amz-date with an empty Date line, so the client's Date header format does not matter
				FHTTPClient.RequestParameters.CustomHeaders.Add("x-amz-date: " + FReqDate.ToString("r", CultureInfo.InvariantCulture));
				FHTTPClient.RequestParameters.CustomHeaders.Add("Authorization: " + CalculateAuthValueV2(Method, BucketName, key, Pars, ContentType, ContentMD5, FHTTPClient.RequestParameters.CustomHeaders, FReqDate));
				FHTTPClient.OnPreparedHeaders += HandleHTTPClientPreparedHeadersDummy;
			}
		}

		protected internal void FinalizeHTTPRequest()
		{
			if (FHTTPClient == null)
				return;
			FHTTPClient.OnPreparedHeaders -= HandleHTTPClientPrepareHeadersForV4Signing;
			FHTTPClient.OnPreparedHeaders -= HandleHTTPClientPreparedHeadersDummy;
			FAWSHeaders.Clear();
			if (FHTTPClient.ResponseHeaders != null)
				for (int i = 0; i < FHTTPClient.ResponseHeaders.Count; i++)
					if (FHTTPClient.ResponseHeaders[i].StartsWith("x-amz-", StringComparison.OrdinalIgnoreCase))
						FAWSHeaders.Add(FHTTPClient.ResponseHeaders[i]);
			FOutputStream.Position = 0;
		}

		// V4 canonical query: each name/value decoded then AWS-encoded, sorted by name; "?acl" gives "acl="
		internal static string CanonicalQueryV4(string Pars)
		{
			string q = Pars ?? "";
			if (q.StartsWith("?"))
				q = q.Substring(1);
			if (q.Length == 0)
				return "";
			System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
			foreach (string p in q.Split('&'))
			{
				if (p.Length == 0)
					continue;
				int eq = p.IndexOf('=');
				string n = eq < 0 ? p : p.Substring(0, eq);
				string v = eq < 0 ? "" : p.Substring(eq + 1);
				items.Add(AWSURIEncode(URLDecode(n), false) + "=" + AWSURIEncode(URLDecode(v), false));
			}
			items.Sort(string.CompareOrdinal);
			return string.Join("&", items);
		}

		/// <summary>AWS4-HMAC-SHA256 Authorization value over the headers the client is about to send
		/// ("Name: value" lines): host, content-type, content-md5, range and every x-amz- header are signed.</summary>
		protected internal string CalculateAuthValueV4(TElStringList Headers)
		{
			System.Collections.Generic.SortedDictionary<string, string> signed = new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal);
			for (int i = 0; i < Headers.Count; i++)
			{
				string h = Headers[i];
				int c = h.IndexOf(':');
				if (c <= 0)
					continue;
				string n = h.Substring(0, c).Trim().ToLowerInvariant();
				if (n == "host" || n == "content-type" || n == "content-md5" || n == "range" || n.StartsWith("x-amz-"))
				{
					string v = System.Text.RegularExpressions.Regex.Replace(h.Substring(c + 1).Trim(), " +", " ");
					signed[n] = signed.ContainsKey(n) ? signed[n] + "," + v : v;
				}
			}
			// the canonical URI and query come from the URL the client sends (callers put list queries in the path part)
			string url = FHTTPClient.FURL ?? "";
			int q = url.IndexOf('?');
			string query = q < 0 ? "" : url.Substring(q + 1);
			string path = q < 0 ? url : url.Substring(0, q);
			int s = path.IndexOf("://");
			s = s < 0 ? path.IndexOf('/') : path.IndexOf('/', s + 3);
			path = s < 0 ? "/" : path.Substring(s);
			return ComputeSignatureV4(FKeyID, FAccessKey, FRegionID, FReqDate, FReqMethod, CanonicalURIV4(path), CanonicalQueryV4(query), signed, FReqPayloadHash, out FLastV4SigHash);
		}

		// each path segment decoded, then encoded by the AWS rule (a %2F inside a segment stays %2F)
		internal static string CanonicalURIV4(string Path)
		{
			string[] seg = (string.IsNullOrEmpty(Path) ? "/" : Path).Split('/');
			for (int i = 0; i < seg.Length; i++)
				seg[i] = AWSURIEncode(Uri.UnescapeDataString(seg[i]), false);
			return string.Join("/", seg);
		}

		internal static string ComputeSignatureV4(string KeyID, string SecretKey, string Region, DateTime Date, string Method, string CanonicalURI, string CanonicalQuery, System.Collections.Generic.SortedDictionary<string, string> SignedHeaders, string PayloadHash, out byte[] Signature)
		{
			StringBuilder canon = new StringBuilder();
			canon.Append(Method).Append('\n').Append(CanonicalURI).Append('\n').Append(CanonicalQuery).Append('\n');
			foreach (var kv in SignedHeaders)
				canon.Append(kv.Key).Append(':').Append(kv.Value).Append('\n');
			canon.Append('\n');
			string signedNames = string.Join(";", SignedHeaders.Keys);
			canon.Append(signedNames).Append('\n').Append(PayloadHash);
			string amzDate = Date.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
			string day = Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
			string scope = day + "/" + Region + "/s3/aws4_request";
			string toSign;
			using (SHA256 h = SHA256.Create())
				toSign = "AWS4-HMAC-SHA256\n" + amzDate + "\n" + scope + "\n" + HexLower(h.ComputeHash(Encoding.UTF8.GetBytes(canon.ToString())));
			byte[] k = HMAC256(Encoding.UTF8.GetBytes("AWS4" + SecretKey), day);
			k = HMAC256(k, Region);
			k = HMAC256(k, "s3");
			k = HMAC256(k, "aws4_request");
			Signature = HMAC256(k, toSign);
			return "AWS4-HMAC-SHA256 Credential=" + KeyID + "/" + scope + ", SignedHeaders=" + signedNames + ", Signature=" + HexLower(Signature);
		}

		private static byte[] HMAC256(byte[] Key, string Data)
		{
			using (HMACSHA256 m = new HMACSHA256(Key))
				return m.ComputeHash(Encoding.UTF8.GetBytes(Data));
		}

		// sub-resources that belong to the V2 canonicalized resource
		private static readonly string[] V2SubResources = new string[] { "acl", "lifecycle", "location", "logging", "notification", "partNumber", "policy", "requestPayment", "torrent", "uploadId", "uploads", "versionId", "versioning", "versions", "website", "delete", "cors", "tagging" };

		/// <summary>Signature V2: "AWS KeyID:" + Base64(HMAC-SHA1(secret, verb\nMD5\ntype\ndate\namz-headers resource)).</summary>
		protected internal string CalculateAuthValueV2(string Method, string BucketName, string FormattedKey, string Pars, string ContentType, string ContentMD5, TElStringList Headers, DateTime Date)
		{
			System.Collections.Generic.SortedDictionary<string, string> amz = new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal);
			for (int i = 0; i < Headers.Count; i++)
			{
				string h = Headers[i];
				int c = h.IndexOf(':');
				if (c <= 0)
					continue;
				string n = h.Substring(0, c).Trim().ToLowerInvariant();
				if (n.StartsWith("x-amz-"))
				{
					string v = h.Substring(c + 1).Trim();
					amz[n] = amz.ContainsKey(n) ? amz[n] + "," + v : v;
				}
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(Method).Append('\n').Append(ContentMD5 ?? "").Append('\n').Append(ContentType ?? "").Append('\n');
			// Date line: empty when x-amz-date is among the signed headers
			sb.Append(amz.ContainsKey("x-amz-date") ? "" : Date.ToString("r", CultureInfo.InvariantCulture)).Append('\n');
			foreach (var kv in amz)
				sb.Append(kv.Key).Append(':').Append(kv.Value).Append('\n');
			string resource = (string.IsNullOrEmpty(BucketName) ? "" : "/" + BucketName) + FormattedKey;
			string q = (Pars ?? "").TrimStart('?');
			System.Collections.Generic.List<string> sub = new System.Collections.Generic.List<string>();
			foreach (string p in q.Split('&'))
			{
				string n = p.IndexOf('=') < 0 ? p : p.Substring(0, p.IndexOf('='));
				if (Array.IndexOf(V2SubResources, n) >= 0)
					sub.Add(URLDecode(p));
			}
			sub.Sort(string.CompareOrdinal);
			if (sub.Count > 0)
				resource += "?" + string.Join("&", sub);
			sb.Append(resource);
			using (HMACSHA1 m = new HMACSHA1(Encoding.UTF8.GetBytes(FAccessKey ?? "")))
				return "AWS " + FKeyID + ":" + Convert.ToBase64String(m.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString())));
		}

		protected internal void ValidateBucketName(string BucketName)
		{
			int len = BucketName == null ? 0 : BucketName.Length;
			if (len < 3 || len > 255)
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
			foreach (char c in BucketName)
				if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '-' || c == '_'))
					throw new EElAWSS3DataStorageError(129030, "Bad parameters");
		}

		protected internal void ValidateKeyName(string Key)
		{
			if (string.IsNullOrEmpty(Key) || Encoding.UTF8.GetByteCount(Key) > 1024)
				throw new EElAWSS3DataStorageError(129030, "Bad parameters");
		}

		// N counts from 0: "a.txt" -> "a.txt.copy", then "a.txt.copy.2", "a.txt.copy.3" ...
		protected internal string GenerateCopyKey(string Key, int N)
		{
			return N <= 0 ? Key + ".copy" : Key + ".copy." + (N + 1).ToString(CultureInfo.InvariantCulture);
		}

		private static TElXMLDOMElement LoadRoot(Stream S, out TElXMLDOMDocument Doc)
		{
			S.Position = 0;
			Doc = new TElXMLDOMDocument();
			Doc.LoadFromStream(S);
			for (TElXMLDOMNode n = Doc.FirstChild; n != null; n = n.NextSibling)
				if (n is TElXMLDOMElement)
					return (TElXMLDOMElement)n;
			return null;
		}

		private static string ChildText(TElXMLDOMNode Node, string Name)
		{
			TElXMLDOMNode n = Node == null ? null : Node.FindNode(Name);
			return n is TElXMLDOMElement ? ((TElXMLDOMElement)n).TextContent : "";
		}

		private static DateTime ParseTime(string S)
		{
			DateTime d;
			if (DateTime.TryParse(S, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d))
				return d;
			return DateTime.MinValue;
		}

		/// <summary>ListBucketResult: Contents into Objects, CommonPrefixes into Prefixes; Marker is set
		/// to NextMarker (or the last key) while IsTruncated, else emptied.</summary>
		protected internal void ProcessObjectList(string BucketName, Stream S, TElDataStorageObjectList Objects, TElStringList Prefixes, ref string Marker, ref int ProcessedCount)
		{
			TElXMLDOMDocument doc;
			TElXMLDOMElement root = LoadRoot(S, out doc);
			string lastKey = "";
			bool truncated = false;
			string next = "";
			try
			{
				if (root == null)
					throw new EElAWSS3Error(129035, "Unexpected message");
				for (TElXMLDOMNode n = root.FirstChild; n != null; n = n.NextSibling)
				{
					if (!(n is TElXMLDOMElement))
						continue;
					string name = n.LocalName;
					if (name == "Contents")
					{
						TElAWSS3DataStorageObject o = new TElAWSS3DataStorageObject(this, BucketName, ChildText(n, "Key"));
						o.FLastModified = ParseTime(ChildText(n, "LastModified"));
						o.FETag = ChildText(n, "ETag");
						long size;
						long.TryParse(ChildText(n, "Size"), NumberStyles.Integer, CultureInfo.InvariantCulture, out size);
						o.FSize = size;
						o.FStorageClass = ChildText(n, "StorageClass");
						TElXMLDOMNode owner = n.FindNode("Owner");
						o.FOwnerID = ChildText(owner, "ID");
						o.FOwnerDisplayName = ChildText(owner, "DisplayName");
						if (Objects != null)
							Objects.Add(o);
						else
							o.Dispose();
						lastKey = o.FKey;
						ProcessedCount++;
					}
					else if (name == "CommonPrefixes")
					{
						if (Prefixes != null)
							Prefixes.Add(ChildText(n, "Prefix"));
						ProcessedCount++;
					}
					else if (name == "IsTruncated")
						truncated = string.Equals(((TElXMLDOMElement)n).TextContent, "true", StringComparison.OrdinalIgnoreCase);
					else if (name == "NextMarker")
						next = ((TElXMLDOMElement)n).TextContent;
				}
			}
			finally
			{
				doc.Dispose();
			}
			Marker = truncated ? (string.IsNullOrEmpty(next) ? lastKey : next) : "";
		}

		protected internal void ProcessBucketList(Stream S, TElAWSS3DataStorageBucketList List)
		{
			TElXMLDOMDocument doc;
			TElXMLDOMElement root = LoadRoot(S, out doc);
			try
			{
				if (root == null)
					throw new EElAWSS3Error(129035, "Unexpected message");
				TElXMLDOMNode owner = root.FindNode("Owner");
				List.FOwnerID = ChildText(owner, "ID");
				List.FOwnerDisplayName = ChildText(owner, "DisplayName");
				TElXMLDOMNode buckets = root.FindNode("Buckets");
				for (TElXMLDOMNode n = buckets == null ? null : buckets.FirstChild; n != null; n = n.NextSibling)
				{
					if (!(n is TElXMLDOMElement) || n.LocalName != "Bucket")
						continue;
					TElAWSS3DataStorageBucket b = new TElAWSS3DataStorageBucket(this);
					b.FName = ChildText(n, "Name");
					b.FCreationDate = ParseTime(ChildText(n, "CreationDate"));
					List.FBuckets.Add(b);
				}
			}
			finally
			{
				doc.Dispose();
			}
		}

		/// <summary>Body of a copy reply: CopyObjectResult is success; an Error element (a copy can fail
		/// after the 200 status) gives its code, message and request id and raises as RaiseServerError does.</summary>
		protected internal void ProcessCopyResponse(Stream S, ref int StatusCode, ref string ErrorCode, ref string ErrorMessage, ref string RequestId)
		{
			if (S.Length == 0)
				return;
			TElXMLDOMDocument doc;
			TElXMLDOMElement root = LoadRoot(S, out doc);
			try
			{
				if (root != null && root.LocalName == "Error")
				{
					ErrorCode = ChildText(root, "Code");
					ErrorMessage = ChildText(root, "Message");
					RequestId = ChildText(root, "RequestId");
					throw new EElAWSS3DataStorageError(129029, 200, string.Format("HTTP request failed with code {0} ({1})\r\nError code: {2}\r\nMessage: {3}", 200, FHTTPClient.ServerReasonPhrase ?? "", ErrorCode, ErrorMessage));
				}
			}
			finally
			{
				doc.Dispose();
			}
		}

		/// <summary>LocationConstraint text; empty means us-east-1.</summary>
		protected internal string ProcessBucketLocation(Stream S)
		{
			TElXMLDOMDocument doc;
			TElXMLDOMElement root = LoadRoot(S, out doc);
			try
			{
				return root == null ? "" : root.TextContent;
			}
			finally
			{
				doc.Dispose();
			}
		}

		protected internal string ProcessMultipartUploadInitiateResult(Stream S)
		{
			TElXMLDOMDocument doc;
			TElXMLDOMElement root = LoadRoot(S, out doc);
			try
			{
				string id = ChildText(root, "UploadId");
				if (string.IsNullOrEmpty(id))
					throw new EElAWSS3Error(129035, "Unexpected message");
				return id;
			}
			finally
			{
				doc.Dispose();
			}
		}
	}

	public partial class TElAWSS3DataStorageBucket
	{
		private bool fxg;
	}

	public partial class TElAWSS3DataStorageListState
	{
		private bool fxg;
	}

	public partial class TElAWSS3AccessControlPolicy
	{
		private bool fxg;
	}
}
