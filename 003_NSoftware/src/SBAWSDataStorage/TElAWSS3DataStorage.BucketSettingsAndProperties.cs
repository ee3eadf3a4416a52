/*
 * Adds S3 bucket-level calls to the data storage: versioning, notification and website
 * configuration, bucket listing, closing the session, the settings properties, and small static
 * string and HMAC helpers. Every request method runs the same sequence: PrepareHTTPRequest with
 * verb, bucket, path, subresource and payload hash, then GetHTTPPrefix, then the FHTTPClient call
 * inside try/finally so FinalizeHTTPRequest always follows it, and finally a status-code check
 * that routes failures to RaiseServerError. Methods that read a reply parse it from FOutputStream,
 * the stream the client writes response bodies into. Overloads that take a bucket object or omit
 * Headers forward to the full overload with null headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SBAWSDataStorage
{
    public partial class TElAWSS3DataStorage : SBDataStorage.TElCustomDataStorage
    {
		public void SetBucketVersioning(string BucketName, TSBAWSS3BucketVersioning Value)
		{
			this.SetBucketVersioning(BucketName, Value, null);
		}

		public void SetBucketVersioning(TElAWSS3DataStorageBucket Bucket, TSBAWSS3BucketVersioning Value)
		{
			this.SetBucketVersioning(Bucket.Name, Value, null);
		}

		/// <summary>
		/// Only Enabled and Suspended pass the switch; any other value throws before a request is
		/// prepared. The XML body is hashed with FVersion4SignatureHashAlgorithm and passed to
		/// PrepareHTTPRequest, and Put then sends that same string, so the body must not change
		/// between hashing and sending.
		/// </summary>
		public void SetBucketVersioning(string BucketName, TSBAWSS3BucketVersioning Value, SBStringList.TElStringList Headers)
		{
			string Path;
			int Idx;
			string Request;
			switch (Value)
			{
				case TSBAWSS3BucketVersioning.bvEnabled:
				case TSBAWSS3BucketVersioning.bvSuspended:
					break;
				default:
					throw new EElAWSS3DataStorageError(129036, "\"Disabled\" versioning type cannot be applied to buckets");
			}

			// After the switch this final else cannot be reached, but it keeps Request definitely
			// assigned as the C# compiler requires.
			if (Value == TSBAWSS3BucketVersioning.bvEnabled)
				Request = "<VersioningConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>Enabled</Status></VersioningConfiguration>";
			else if (Value == TSBAWSS3BucketVersioning.bvSuspended)
				Request = "<VersioningConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Status>Suspended</Status></VersioningConfiguration>";
			else
				Request = "";

			this.PrepareHTTPRequest("PUT", BucketName, "/", "?versioning", "", "", __Global.CalculateStringHash(this.FVersion4SignatureHashAlgorithm, Request), Headers, this.FUseVersion4Signatures, null);
			Path = this.GetHTTPPrefix();
			// The finally pairs every PrepareHTTPRequest with FinalizeHTTPRequest whether Put
			// returns or throws.
			try
			{
				Idx = this.FHTTPClient.Put(this.ComposeResourceURL(Path, BucketName, "/", "?versioning"), Request);
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			// Only 200 counts as success here; any other status, including other 2xx codes, goes
			// to RaiseServerError.
			if (Idx != 200)
				this.RaiseServerError(Idx);
		}

		public void GetBucketNotificationConfiguration(string BucketName, SBStringList.TElStringList Topics, SBStringList.TElStringList Events)
		{
			this.GetBucketNotificationConfiguration(BucketName, Topics, Events, null);
		}

		public void GetBucketNotificationConfiguration(TElAWSS3DataStorageBucket Bucket, SBStringList.TElStringList Topics, SBStringList.TElStringList Events)
		{
			this.GetBucketNotificationConfiguration(Bucket.Name, Topics, Events, null);
		}

		public void GetBucketNotificationConfiguration(string BucketName, SBStringList.TElStringList Topics, SBStringList.TElStringList Events, SBStringList.TElStringList Headers)
		{
			this.PrepareHTTPRequest("GET", BucketName, "/", "?notification", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			string Topic, Event;
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Get(this.ComposeResourceURL(Path, BucketName, "/", "?notification"));
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			if (Idx != 200)
				this.RaiseServerError(Idx);

			SBXMLCore.TElXMLDOMDocument XML = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				// Rewind FOutputStream, which holds the response body, so parsing starts at its
				// first byte rather than where the last write left the position.
				this.FOutputStream.Position = 0;
				XML.LoadFromStream(this.FOutputStream, false, 4, "utf-8", false);
				// The root must be NotificationConfiguration; otherwise the method throws before
				// adding any entry.
				if (SBUtils.__Global.CompareStr(XML.DocumentElement.LocalName, "NotificationConfiguration") != 0)
					throw new EElAWSS3Error(129035, "Unexpected message");

				SBXMLCore.TElXMLDOMNodeList Children = XML.DocumentElement.ChildNodes;
				if (Children != null)
				{
					for (int I = 0, loopTo = Children.Length - 1; I <= loopTo; I++)
					{
						SBXMLCore.TElXMLDOMNode TopicNode = Children[I];
						// Text nodes and elements with other names are skipped. Each
						// TopicConfiguration element adds exactly one item to each list, so the
						// two lists grow in step.
						if (TopicNode is SBXMLCore.TElXMLDOMElement && SBUtils.__Global.CompareStr(TopicNode.LocalName, "TopicConfiguration") == 0)
						{
							SBXMLCore.TElXMLDOMNode TempNode = TopicNode.FindNode("Topic");
							Topic = __Global.GetNodeInnerXML(TempNode);

							TempNode = TopicNode.FindNode("Event");
							Event = __Global.GetNodeInnerXML(TempNode);

							Topics.Add(Topic);
							Events.Add(Event);
						}
					}
				}
			}
			finally
			{
				// FreeAndNil takes a ref object, so the typed local is copied to an object
				// variable and the result is cast back.
				object tempVar = XML;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				XML = (SBXMLCore.TElXMLDOMDocument)tempVar;
			}
		}

		public void SetBucketNotificationConfiguration(string BucketName, SBStringList.TElStringList Topics, SBStringList.TElStringList Events)
		{
			this.SetBucketNotificationConfiguration(BucketName, Topics, Events, null);
		}

		public void SetBucketNotificationConfiguration(TElAWSS3DataStorageBucket Bucket, SBStringList.TElStringList Topics, SBStringList.TElStringList Events)
		{
			this.SetBucketNotificationConfiguration(Bucket.Name, Topics, Events, null);
		}

		/// <summary>
		/// Topics and Events are parallel lists, and a count mismatch throws before any request.
		/// Example: Topics ["t1","t2"] and Events ["e1","e2"] produce two TopicConfiguration blocks
		/// pairing t1 with e1 and t2 with e2. Empty lists send the self-closing
		/// NotificationConfiguration element.
		/// </summary>
		public void SetBucketNotificationConfiguration(string BucketName, SBStringList.TElStringList Topics, SBStringList.TElStringList Events, SBStringList.TElStringList Headers)
		{
			if (Topics.Count != Events.Count)
				throw new EElAWSS3DataStorageError(129037, "Bad notification configuration");

			string Request;
			if (Topics.Count > 0)
			{
				Request = "<NotificationConfiguration>";
				// Items are inserted as given, so each Topics[I] and Events[I] must already be
				// valid element text.
				for (int I = 0, loopTo = Topics.Count - 1; I <= loopTo; I++)
				{
					Request += "<TopicConfiguration>";
					Request += "<Topic>" + Topics[I] + "</Topic>";
					Request += "<Event>" + Events[I] + "</Event>";
					Request += "</TopicConfiguration>";
				}

				Request += "</NotificationConfiguration>";
			}
			else
				Request = "<NotificationConfiguration />";

			this.PrepareHTTPRequest("PUT", BucketName, "/", "?notification", "", "", __Global.CalculateStringHash(this.FVersion4SignatureHashAlgorithm, Request), Headers, this.FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Put(this.ComposeResourceURL(Path, BucketName, "/", "?notification"), Request);
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			if (Idx != 200)
				this.RaiseServerError(Idx);
		}

		public void GetBucketWebSiteConfiguration(string BucketName, ref string IndexDocument, ref string ErrorDocument)
		{
			this.GetBucketWebSiteConfiguration(BucketName, ref IndexDocument, ref ErrorDocument, null);
		}

		public void GetBucketWebSiteConfiguration(TElAWSS3DataStorageBucket Bucket, ref string IndexDocument, ref string ErrorDocument)
		{
			this.GetBucketWebSiteConfiguration(Bucket.Name, ref IndexDocument, ref ErrorDocument, null);
		}

		/// <summary>
		/// The ref outputs are cleared only after the status check and before parsing, so each
		/// stays "" when the reply lacks its element.
		/// </summary>
		public void GetBucketWebSiteConfiguration(string BucketName, ref string IndexDocument, ref string ErrorDocument, SBStringList.TElStringList Headers)
		{
			this.PrepareHTTPRequest("GET", BucketName, "/", "?website", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Get(this.ComposeResourceURL(Path, BucketName, "/", "?website"));
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			if (Idx != 200)
				this.RaiseServerError(Idx);

			IndexDocument = "";
			ErrorDocument = "";
			SBXMLCore.TElXMLDOMDocument XML = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				this.FOutputStream.Position = 0;
				XML.LoadFromStream(this.FOutputStream, false, 4, "utf-8", false);
				if (SBUtils.__Global.CompareStr(XML.DocumentElement.LocalName, "WebsiteConfiguration") != 0)
					throw new EElAWSS3Error(129035, "Unexpected message");


				// The index page is read from the Suffix child of IndexDocument, and the error
				// page from the Key child of ErrorDocument, matching the body that
				// SetBucketWebSiteConfiguration sends.
				SBXMLCore.TElXMLDOMNode TempNode = XML.DocumentElement.FindNode("IndexDocument");
				if (TempNode != null)
				{
					SBXMLCore.TElXMLDOMNode TempNode2 = TempNode.FindNode("Suffix");
					IndexDocument = __Global.GetNodeInnerXML(TempNode2);
				}

				TempNode = XML.DocumentElement.FindNode("ErrorDocument");
				if (TempNode != null)
				{
					SBXMLCore.TElXMLDOMNode TempNode2 = TempNode.FindNode("Key");
					ErrorDocument = __Global.GetNodeInnerXML(TempNode2);
				}
			}
			finally
			{
				object tempVar = XML;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				XML = (SBXMLCore.TElXMLDOMDocument)tempVar;
			}
		}

		public void SetBucketWebSiteConfiguration(string BucketName, string IndexDocument, string ErrorDocument)
		{
			this.SetBucketWebSiteConfiguration(BucketName, IndexDocument, ErrorDocument, null);
		}

		public void SetBucketWebSiteConfiguration(TElAWSS3DataStorageBucket Bucket, string IndexDocument, string ErrorDocument)
		{
			this.SetBucketWebSiteConfiguration(Bucket.Name, IndexDocument, ErrorDocument, null);
		}

		public void SetBucketWebSiteConfiguration(string BucketName, string IndexDocument, string ErrorDocument, SBStringList.TElStringList Headers)
		{
			// Both IndexDocument and ErrorDocument elements are always sent, even when the strings
			// are empty, and the values are inserted without escaping.
			string Request = "<WebsiteConfiguration xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">" + "<IndexDocument><Suffix>" + IndexDocument + "</Suffix></IndexDocument>" + "<ErrorDocument><Key>" + ErrorDocument + "</Key></ErrorDocument>" + "</WebsiteConfiguration>";
			this.PrepareHTTPRequest("PUT", BucketName, "/", "?website", "", "", __Global.CalculateStringHash(this.FVersion4SignatureHashAlgorithm, Request), Headers, this.FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Put(this.ComposeResourceURL(Path, BucketName, "/", "?website"), Request);
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			if (Idx != 200)
				this.RaiseServerError(Idx);
		}

		public void DeleteBucketWebSiteConfiguration(string BucketName)
		{
			this.DeleteBucketWebSiteConfiguration(BucketName, null);
		}

		public void DeleteBucketWebSiteConfiguration(TElAWSS3DataStorageBucket Bucket)
		{
			this.DeleteBucketWebSiteConfiguration(Bucket.Name, null);
		}

		/// <summary>
		/// Unlike the other calls here, DELETE accepts both 200 and 204 as success.
		/// </summary>
		public void DeleteBucketWebSiteConfiguration(string BucketName, SBStringList.TElStringList Headers)
		{
			this.PrepareHTTPRequest("DELETE", BucketName, "/", "?website", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Delete(this.ComposeResourceURL(Path, BucketName, "/", "?website"));
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			switch (Idx)
			{
				case 200:
				case 204:
					break;
				default:
					this.RaiseServerError(Idx);
					break;
			}
		}

		public void ListBuckets(SBStringList.TElStringList Buckets)
		{
			this.ListBuckets(Buckets, null);
		}

		/// <summary>
		/// An empty bucket name and subresource address the service root, whose reply is the bucket
		/// listing. A temporary TElAWSS3DataStorageBucketList is filled by ProcessBucketList, only
		/// the names are appended to Buckets, and the temporary list is then freed.
		/// </summary>
		public void ListBuckets(SBStringList.TElStringList Buckets, SBStringList.TElStringList Headers)
		{
			this.PrepareHTTPRequest("GET", "", "/", "", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Get(this.ComposeResourceURL(Path, "", "/", ""));
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			if (Idx != 200)
				this.RaiseServerError(Idx);

			TElAWSS3DataStorageBucketList List = new TElAWSS3DataStorageBucketList(this);
			try
			{
				this.ProcessBucketList(this.FOutputStream, List);
				for (int I = 0, loopTo = List.Count - 1; I <= loopTo; I++)
					Buckets.Add(List[I].Name);
			}
			finally
			{
				object tempVar = List;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				List = (TElAWSS3DataStorageBucketList)tempVar;
			}
		}

		public void ListBuckets(TElAWSS3DataStorageBucketList Buckets)
		{
			this.ListBuckets(Buckets, null);
		}

		/// <summary>
		/// ProcessBucketList fills the caller's list directly; the caller owns that list and its
		/// lifetime.
		/// </summary>
		public void ListBuckets(TElAWSS3DataStorageBucketList Buckets, SBStringList.TElStringList Headers)
		{
			this.PrepareHTTPRequest("GET", "", "/", "", "", "", GetEmptyDataV4SigHash(), Headers, FUseVersion4Signatures, null);
			string Path = this.GetHTTPPrefix();
			int Idx;
			try
			{
				Idx = this.FHTTPClient.Get(this.ComposeResourceURL(Path, "", "/", ""));
			}
			finally
			{
				this.FinalizeHTTPRequest();
			}

			if (Idx != 200)
				this.RaiseServerError(Idx);

			this.ProcessBucketList(this.FOutputStream, Buckets);
		}

		/// <summary>
		/// Calls the string-list overload with null headers and copies the names into an array of
		/// the same length; an empty listing gives a zero-length array.
		/// </summary>
		public string[] ListBuckets()
		{
			string[] result = default;
			SBStringList.TElStringList List = new SBStringList.TElStringList();
			try
			{
				this.ListBuckets(List);
				SBUtils.__Global.SetLength(ref result, List.Count);
				for (int I = 0, loopTo = List.Count - 1; I <= loopTo; I++)
					result[I] = List[I];
			}
			finally
			{
				object tempVar = List;
				SBUtils.__Global.FreeAndNil(ref tempVar);
				List = (SBStringList.TElStringList)tempVar;
			}

			return result;
		}

		public string PerformIAMRequest(string Address, SBStringList.TElStringList Parameters, SBStringList.TElStringList Headers)
		{
			string result = default;
			return result;
		}

		/// <summary>
		/// Clears the client's OutputStream reference before Close(false). It does nothing when no
		/// client has been assigned.
		/// </summary>
		public void CloseSession()
		{
			if (this.FHTTPClient != null)
			{
				this.FHTTPClient.OutputStream = null;
				this.FHTTPClient.Close(false);
			}
		}

		/// <summary>
		/// This is the stream that the listing and configuration readers in this class parse after
		/// their requests.
		/// </summary>
		public System.IO.MemoryStream OutputStream
		{
			get
			{
				return this.FOutputStream;
			}
		}

		public TSBAWSProtocol Protocol
		{
			get
			{
				return this.FProtocol;
			}

			set
			{
				this.FProtocol = value;
			}
		}

		public TSBAWSAuthType AuthType
		{
			get
			{
				return this.FAuthType;
			}

			set
			{
				this.FAuthType = value;
			}
		}

		public string KeyID
		{
			get
			{
				return this.FKeyID;
			}

			set
			{
				this.FKeyID = value;
			}
		}

		public string AccessKey
		{
			get
			{
				return this.FAccessKey;
			}

			set
			{
				this.FAccessKey = value;
			}
		}

		public string SecurityToken
		{
			get
			{
				return this.FSecurityToken;
			}

			set
			{
				this.FSecurityToken = value;
			}
		}

		public bool UseSSL
		{
			get
			{
				return this.FUseSSL;
			}

			set
			{
				this.FUseSSL = value;
			}
		}

		/// <summary>
		/// The setter goes through SetHTTPClient rather than assigning FHTTPClient directly.
		/// </summary>
		public SBHTTPSClient.TElHTTPSClient HTTPClient
		{
			get
			{
				return this.FHTTPClient;
			}

			set
			{
				this.SetHTTPClient(value);
			}
		}

		public SBStringList.TElStringList AWSHeaders
		{
			get
			{
				return this.FAWSHeaders;
			}
		}

		public bool UseCRCCheck
		{
			get
			{
				return this.FUseCRCCheck;
			}

			set
			{
				this.FUseCRCCheck = value;
			}
		}

		public bool UseDelayedPut
		{
			get
			{
				return this.FUseDelayedPut;
			}

			set
			{
				this.FUseDelayedPut = value;
			}
		}

		public bool UseURLEncoding
		{
			get
			{
				return this.FUseURLEncoding;
			}

			set
			{
				this.FUseURLEncoding = value;
			}
		}

		/// <summary>
		/// This flag is passed into each PrepareHTTPRequest call in this class.
		/// </summary>
		public bool UseVersion4Signatures
		{
			get
			{
				return this.FUseVersion4Signatures;
			}

			set
			{
				this.FUseVersion4Signatures = value;
			}
		}

		/// <summary>
		/// This value is the algorithm given to CalculateStringHash for the body hashes of the PUT
		/// calls above.
		/// </summary>
		public int Version4SignatureHashAlgorithm
		{
			get
			{
				return this.FVersion4SignatureHashAlgorithm;
			}

			set
			{
				this.FVersion4SignatureHashAlgorithm = value;
			}
		}

		public string SecMetadataID
		{
			get
			{
				return this.FSecMetadataID;
			}

			set
			{
				this.FSecMetadataID = value;
			}
		}

		public long MultipartUploadPartSize
		{
			get
			{
				return this.FMultipartUploadPartSize;
			}

			set
			{
				this.FMultipartUploadPartSize = value;
			}
		}

		public long MultipartUploadThreshold
		{
			get
			{
				return this.FMultipartUploadThreshold;
			}

			set
			{
				this.FMultipartUploadThreshold = value;
			}
		}

		public int RetryCount
		{
			get
			{
				return this.FRetryCount;
			}

			set
			{
				this.FRetryCount = value;
			}
		}

		public int Options
		{
			get
			{
				return this.FOptions;
			}

			set
			{
				this.FOptions = value;
			}
		}

		/// <summary>
		/// The Overwrite, PassthroughMode and EmbeddedMetadataMode overrides read and write the
		/// base class fields directly.
		/// </summary>
		public override bool Overwrite
		{
			get
			{
				return base.FOverwrite;
			}

			set
			{
				base.FOverwrite = value;
			}
		}

		public override bool PassthroughMode
		{
			get
			{
				return base.FPassthroughMode;
			}

			set
			{
				base.FPassthroughMode = value;
			}
		}

		public TSBAWSS3BucketAccessType BucketAccessType
		{
			get
			{
				return this.FBucketAccessType;
			}

			set
			{
				this.FBucketAccessType = value;
			}
		}

		public override bool EmbeddedMetadataMode
		{
			get
			{
				return base.FEmbeddedMetadataMode;
			}

			set
			{
				base.FEmbeddedMetadataMode = value;
			}
		}

		/// <summary>
		/// The setter delegates to SetBaseURL. Region does the same through SetRegion, while
		/// RegionID is stored directly.
		/// </summary>
		public string BaseURL
		{
			get
			{
				return this.FBaseURL;
			}

			set
			{
				this.SetBaseURL(value);
			}
		}

		public string RegionID
		{
			get
			{
				return this.FRegionID;
			}

			set
			{
				this.FRegionID = value;
			}
		}

		public TSBAWSS3Region Region
		{
			get
			{
				return this.FRegion;
			}

			set
			{
				this.SetRegion(value);
			}
		}

		/// <summary>
		/// Handlers are chained with Delegate.Combine and Delegate.Remove, and removing the last
		/// handler leaves the field null.
		/// </summary>
		public event TSBAWSS3BeforeRequestSigningEvent OnBeforeRequestSigning
		{
			add
			{
				this.FOnBeforeRequestSigning = System.Delegate.Combine(this.FOnBeforeRequestSigning, value) as TSBAWSS3BeforeRequestSigningEvent;
			}

			remove
			{
				this.FOnBeforeRequestSigning = System.Delegate.Remove(this.FOnBeforeRequestSigning, value) as TSBAWSS3BeforeRequestSigningEvent;
			}
		}

		/// <summary>
		/// Collapses each run of space characters into one space, while tabs and other whitespace
		/// are kept as they are. P records whether the previous character was a space. Example: "a
		/// b  c" gives "a b c", a leading run keeps a single space, and null gives "".
		/// </summary>
		private static string CollapseSpaces(string St)
		{
			var P = false;
			string result = "";
			int Len, I;
			P = false;
			Len = (St != null? St.Length : 0);
			int loopTo;
			for(I = 0, loopTo = Len - 1; I <= loopTo; I++)
			{
				if (St[I] == ' ')
				{
					if (!P)
						result = result + (new string(St[I], 1));
					P = true;

				}
				else
				{
					result = result + (new string(St[I], 1));
					P = false;
				}
			}


			return result;
		}

		/// <summary>
		/// Appends '=' when the parameter has none. Example: "versioning" becomes "versioning=",
		/// while "a=b" is returned unchanged.
		/// </summary>
		private static string EnsureParamHasValue(string Par)
		{
			string result;
			if (SBStrUtils.__Global.StringIndexOf(Par, '=') < 0)
				result = Par + "=";
			else
				result = Par;

			return result;
		}

		/// <summary>
		/// Wraps HmacKey in HMAC key material, builds a hash function for Algorithm keyed with it,
		/// feeds HmacData and returns the MAC from Finish. Null data is fed as zero bytes. The
		/// nested finally blocks free the hash object first and the key material second.
		/// </summary>
		private static byte[] ComputeHMAC(int Algorithm, byte[] HmacKey, byte[] HmacData)
		{
			byte[] result;
			SBHashFunction.TElHashFunction Hash;
			SBHashFunction.TElHMACKeyMaterial KM = new SBHashFunction.TElHMACKeyMaterial(null);
			try
			{
				KM.Key = HmacKey;
				Hash = new SBHashFunction.TElHashFunction(Algorithm, KM);
				try
				{
					Hash.Key = KM;
					Hash.Update(HmacData, 0, (HmacData != null? HmacData.Length : 0));
					result = Hash.Finish();

				}
				finally
				{
					object tempVar = Hash;
					SBUtils.__Global.FreeAndNil(ref tempVar);
					Hash = (SBHashFunction.TElHashFunction)tempVar;
				}
			}
			finally
			{
				object tempVar2 = KM;
				SBUtils.__Global.FreeAndNil(ref tempVar2);
				KM = (SBHashFunction.TElHMACKeyMaterial)tempVar2;
			}

			return result;
		}

		/// <summary>
		/// Linear scan that stops at the first match; a null or empty array gives false.
		/// </summary>
		private static bool CharInArray(char C, char[] Arr)
		{
			bool result = false;
			for (int I = 0, loopTo = (Arr != null? Arr.Length : 0) - 1; I <= loopTo; I++)
			{
				if (Arr[I] == C)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Copies element by element into a new array of the same length; a null source is treated
		/// as length 0.
		/// </summary>
		private static char[] CloneCharArray(char[] Src)
		{
			char[] result = default;
			SBUtils.__Global.SetLength(ref result, (Src != null? Src.Length : 0));
			for(int I = 0, loopTo = (Src != null? Src.Length : 0) - 1; I <= loopTo; I++)
				result[I] = Src[I];


			return result;
		}

		/// <summary>
		/// Example: ("a.txt", 0) gives "a.txt.copy" and ("a.txt", 2) gives "a.txt.copy.2".
		/// </summary>
		private static string GetCopyName(string OrigName, int NameIdx)
		{
			string result;
			if (NameIdx == 0)
				result = OrigName + ".copy";
			else
				result = OrigName + ".copy." + SBStrUtils.__Global.IntToStr(NameIdx);

			return result;
		}
	}
}
