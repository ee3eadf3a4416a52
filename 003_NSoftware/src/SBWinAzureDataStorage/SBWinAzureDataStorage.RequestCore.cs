using System;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBDataStorage;
using SBHashFunction;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBStringList;
using SBXMLCore;

namespace SBWinAzureDataStorage
{
	/// <summary>
	/// Marks a by-reference parameter that is read and written back.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public class SBInOutAttribute : Attribute
	{
	}

	public class __Global
	{
		/// <summary>
		/// Text of an element node; "" for null or non-element nodes (a missing child gives "").
		/// </summary>
		internal static string GetNodeText(TElXMLDOMNode XmlNode)
		{
			return XmlNode is TElXMLDOMElement ? (XmlNode as TElXMLDOMElement).TextContent : "";
		}
	}

	public class EElWinAzureDataStorageError : EElDataStorageError
	{
		public EElWinAzureDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Containers of the account, as the container listing fills them.
	/// </summary>
	public class TElWinAzureDataStorageContainerList : TSBDisposableBase
	{
		protected internal SBLists.ArrayList FList = new SBLists.ArrayList();

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			for (int i = 0; i < FList.Count; i++)
			{
				object Item = FList[i];
				FList[i] = null;
				SBUtils.__Global.FreeAndNil(ref Item);
			}
			FList.Clear();
		}

		protected internal void AddContainer(string Name, string Address, DateTime LastModified, string ETag, TElStringList Metadata)
		{
			TElWinAzureDataStorageContainer Container = new TElWinAzureDataStorageContainer();
			Container.FName = Name;
			Container.FAddress = Address;
			Container.FLastModified = LastModified;
			Container.FETag = ETag;
			if (Metadata != null)
			{
				Container.FMetadata.Assign(Metadata);
			}
			FList.Add(Container);
		}

		public int Count
		{
			get { return FList.Count; }
		}

		public TElWinAzureDataStorageContainer this[int Index]
		{
			get { return FList[Index] as TElWinAzureDataStorageContainer; }
		}
	}

	public partial class TElWinAzureDataStorageContainer
	{
		private bool fxg;
	}

	public partial class TElWinAzureDataStorageListState
	{
		private bool fxg;
	}

	public partial class TElWinAzureAccessPolicy
	{
		private bool fxg;
	}

	/// <summary>
	/// The blob service request core: account settings, the shared HTTP client and its response
	/// buffer, SharedKey signing of each request and shared access signatures.
	/// </summary>
	public partial class TElWinAzureDataStorage
	{
		/// <summary>
		/// The service version sent as x-ms-version when a call names none.
		/// </summary>
		internal const string DefaultServiceVersion = "2012-02-12";

		protected internal TElHTTPSClient FHTTPClient;
		protected internal string FAccountName = "";
		protected internal string FAccountKey = "";
		protected internal bool FUseSSL = true;
		protected internal bool FUseURLEncoding;
		protected internal bool FDevMode;
		protected internal TElStringList FAzHeaders;
		protected internal MemoryStream FOutputStream;
		protected internal string FSecMetadataID;
		protected internal string FContentLengthMetadataID;
		protected internal int FCopyTimeout;
		protected internal bool FUsePadding;
		protected internal bool FUseCRCCheck;
		protected internal long FDefaultMaxBlobSize;
		protected internal bool FDisposed;
		protected internal long FProxyProcessed;
		protected internal long FProxyTotal;
		protected internal TSBDataStorageProgressFunc FProxyCurrProgressFunc;
		protected internal TSBWinAzureBeforeRequestSigningEvent FOnBeforeRequestSigning;

		protected internal string GetHTTPPrefix()
		{
			return FUseSSL ? "https://" : "http://";
		}

		private string EncodePath(string Path)
		{
			if (!FUseURLEncoding)
			{
				return Path;
			}
			string[] Parts = Path.Split('/');
			for (int i = 0; i < Parts.Length; i++)
			{
				Parts[i] = SBEncoding.__Global.URLEncode(Parts[i]);
			}
			return string.Join("/", Parts);
		}

		/// <summary>
		/// Host (account + ".blob.core.windows.net") when IncludeHost is set, "/container", "/blob"
		/// (each path segment URL-encoded when UseURLEncoding is on) and, unless PathOnly, the query:
		/// the parameters (values URL-encoded) and the ready-made shared access signature.
		/// </summary>
		protected internal string GetResourceURL(bool IncludeHost, string AccountName, string ContainerName, string BlobName,
			TElStringList QueryParams, string SharedAccessSignature, bool PathOnly)
		{
			StringBuilder Res = new StringBuilder();
			if (IncludeHost)
			{
				if (string.IsNullOrEmpty(AccountName))
				{
					throw new EElWinAzureDataStorageError(129030, "AccountName must not be empty");
				}
				Res.Append(AccountName).Append(".blob.core.windows.net");
			}
			if (!string.IsNullOrEmpty(ContainerName))
			{
				Res.Append('/').Append(EncodePath(ContainerName));
			}
			if (!string.IsNullOrEmpty(BlobName))
			{
				Res.Append('/').Append(EncodePath(BlobName));
			}
			if (IncludeHost && Res.Length == AccountName.Length + ".blob.core.windows.net".Length)
			{
				Res.Append('/');
			}
			if (PathOnly)
			{
				return Res.ToString();
			}
			string Query = "";
			if (QueryParams != null)
			{
				for (int i = 0; i < QueryParams.Count; i++)
				{
					string Name, Value;
					string Item;
					if (SBStrUtils.__Global.StringSplitPV(QueryParams[i], out Name, out Value))
					{
						Item = Name + "=" + SBEncoding.__Global.URLEncode(Value);
					}
					else
					{
						Item = QueryParams[i];
					}
					Query = Query.Length == 0 ? Item : Query + "&" + Item;
				}
			}
			if (!string.IsNullOrEmpty(SharedAccessSignature))
			{
				string Sas = SharedAccessSignature.TrimStart('?', '&');
				Query = Query.Length == 0 ? Sas : Query + "&" + Sas;
			}
			if (Query.Length > 0)
			{
				Res.Append('?').Append(Query);
			}
			return Res.ToString();
		}

		private string CustomHeaderValue(string LowerName)
		{
			TElStringList Headers = FHTTPClient.RequestParameters.CustomHeaders;
			for (int i = 0; i < Headers.Count; i++)
			{
				string Name, Value;
				if (SBStrUtils.__Global.StringSplitPV(Headers[i], out Name, out Value, ':') &&
					string.Equals(Name.Trim(), LowerName, StringComparison.OrdinalIgnoreCase))
				{
					return Value.Trim();
				}
			}
			return "";
		}

		private static string CollapseWhitespace(string S)
		{
			StringBuilder Sb = new StringBuilder();
			bool Space = false;
			foreach (char C in S.Trim())
			{
				if (C == ' ' || C == '\t')
				{
					if (!Space)
					{
						Sb.Append(' ');
					}
					Space = true;
				}
				else
				{
					Sb.Append(C);
					Space = false;
				}
			}
			return Sb.ToString();
		}

		/// <summary>
		/// The x-ms- request headers, names lower-cased and sorted, one "name:value\n" each
		/// (repeated names joined by commas, in sending order).
		/// </summary>
		protected internal string GetCanonicalizedHeadersString()
		{
			System.Collections.Generic.SortedDictionary<string, string> Headers =
				new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal);
			TElStringList Custom = FHTTPClient.RequestParameters.CustomHeaders;
			for (int i = 0; i < Custom.Count; i++)
			{
				string Name, Value;
				if (!SBStrUtils.__Global.StringSplitPV(Custom[i], out Name, out Value, ':'))
				{
					continue;
				}
				Name = Name.Trim().ToLowerInvariant();
				if (!Name.StartsWith("x-ms-"))
				{
					continue;
				}
				Value = CollapseWhitespace(Value);
				string Old;
				Headers[Name] = Headers.TryGetValue(Name, out Old) ? Old + "," + Value : Value;
			}
			StringBuilder Sb = new StringBuilder();
			foreach (System.Collections.Generic.KeyValuePair<string, string> H in Headers)
			{
				Sb.Append(H.Key).Append(':').Append(H.Value).Append('\n');
			}
			return Sb.ToString();
		}

		/// <summary>
		/// "/account/container/blob" (the path as the request line has it), then "\nname:value" per
		/// query parameter, names lower-cased and sorted, values decoded, repeats joined by commas.
		/// </summary>
		protected internal string GetCanonicalizedResourceString(string AccountName, string ContainerName, string BlobName, TElStringList QueryParams)
		{
			string Path = GetResourceURL(false, AccountName, ContainerName, BlobName, null, "", true);
			StringBuilder Sb = new StringBuilder();
			Sb.Append('/').Append(AccountName).Append(Path.Length == 0 ? "/" : Path);
			if (QueryParams != null && QueryParams.Count > 0)
			{
				System.Collections.Generic.SortedDictionary<string, string> Params =
					new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal);
				for (int i = 0; i < QueryParams.Count; i++)
				{
					string Name, Value;
					if (!SBStrUtils.__Global.StringSplitPV(QueryParams[i], out Name, out Value))
					{
						Name = QueryParams[i];
						Value = "";
					}
					Name = Name.Trim().ToLowerInvariant();
					string Old;
					Params[Name] = Params.TryGetValue(Name, out Old) ? Old + "," + Value : Value;
				}
				foreach (System.Collections.Generic.KeyValuePair<string, string> P in Params)
				{
					Sb.Append('\n').Append(P.Key).Append(':').Append(P.Value);
				}
			}
			return Sb.ToString();
		}

		private string HmacBase64(string StringToSign)
		{
			byte[] Key = SBEncoding.__Global.Base64DecodeArray(FAccountKey);
			TElHMACKeyMaterial KM = new TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				KM.Key = Key;
				TElHashFunction HF = new TElHashFunction(29443, KM);
				try
				{
					HF.Update(Encoding.UTF8.GetBytes(StringToSign));
					return SBEncoding.__Global.Base64EncodeArray(HF.Finish(), false);
				}
				finally
				{
					object Tmp = HF;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
			finally
			{
				object Tmp = KM;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// The SharedKey signature of the prepared request: verb, Content-Encoding,
		/// Content-Language, Content-Length, Content-MD5, Content-Type, Date (empty: x-ms-date is
		/// sent), If-Modified-Since, If-Match, If-None-Match, If-Unmodified-Since, Range, each
		/// ending in LF, then the canonical headers and the canonical resource.
		/// </summary>
		protected internal string CalculateSignature(string HTTPMethod, string AccountName, string ContainerName, string BlobName, TElStringList QueryParams)
		{
			StringBuilder S = new StringBuilder();
			S.Append(HTTPMethod).Append('\n');
			S.Append(CustomHeaderValue("content-encoding")).Append('\n');
			S.Append(CustomHeaderValue("content-language")).Append('\n');
			if (HTTPMethod == "PUT" || HTTPMethod == "POST")
			{
				// service versions before 2015-02-21 sign the length even when it is 0
				S.Append(SBStrUtils.__Global.IntToStr(FHTTPClient.RequestParameters.ContentLength));
			}
			S.Append('\n');
			S.Append(CustomHeaderValue("content-md5")).Append('\n');
			S.Append(FHTTPClient.RequestParameters.ContentType ?? "").Append('\n');
			S.Append('\n');
			S.Append(CustomHeaderValue("if-modified-since")).Append('\n');
			S.Append(CustomHeaderValue("if-match")).Append('\n');
			S.Append(CustomHeaderValue("if-none-match")).Append('\n');
			S.Append(CustomHeaderValue("if-unmodified-since")).Append('\n');
			S.Append(CustomHeaderValue("range")).Append('\n');
			S.Append(GetCanonicalizedHeadersString());
			S.Append(GetCanonicalizedResourceString(AccountName, ContainerName, BlobName, QueryParams));
			return HmacBase64(S.ToString());
		}

		/// <summary>
		/// Resets the shared HTTP client for one request: headers (the caller's, x-ms-date,
		/// x-ms-version), content type and length, the Authorization header (SharedKey, or none
		/// with a shared access signature) and the response target (OutputStream, else the own
		/// buffer). Each request is followed by FinalizeHTTPRequest.
		/// </summary>
		protected internal void PrepareHTTPRequest(string HTTPMethod, string AccountName, string ContainerName, string BlobName,
			TElStringList QueryParams, string ContentType, string ContentMD5, long ContentLength, TElStringList Headers,
			string SharedAccessSignature, string Version, Stream OutputStream)
		{
			if (FHTTPClient == null)
			{
				throw new EElWinAzureDataStorageError(129039, "HTTP client not found");
			}
			FHTTPClient.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
			FHTTPClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;
			FAzHeaders.Clear();
			FHTTPClient.RequestParameters.Date = SBUtils.__Global.UTCNow();
			FHTTPClient.RequestParameters.ContentType = ContentType;
			FHTTPClient.RequestParameters.CustomHeaders.Clear();
			if (Headers != null)
			{
				for (int i = 0; i < Headers.Count; i++)
				{
					FHTTPClient.RequestParameters.CustomHeaders.Add(Headers[i]);
				}
			}
			if (!string.IsNullOrEmpty(ContentMD5))
			{
				FHTTPClient.RequestParameters.CustomHeaders.Add("Content-MD5: " + ContentMD5);
			}
			FHTTPClient.RequestParameters.CustomHeaders.Add("x-ms-date: " + TElHTTPUtils.DateTimeToHTTPTime(FHTTPClient.RequestParameters.Date));
			FHTTPClient.RequestParameters.CustomHeaders.Add("x-ms-version: " + (string.IsNullOrEmpty(Version) ? DefaultServiceVersion : Version));
			if (HTTPMethod == "PUT" || HTTPMethod == "POST")
			{
				FHTTPClient.RequestParameters.ContentLength = ContentLength;
			}
			if (FOnBeforeRequestSigning != null)
			{
				FOnBeforeRequestSigning(this, FHTTPClient);
			}
			if (string.IsNullOrEmpty(SharedAccessSignature))
			{
				FHTTPClient.RequestParameters.Authorization = "SharedKey " + AccountName + ":" +
					CalculateSignature(HTTPMethod, AccountName, ContainerName, BlobName, QueryParams);
			}
			else
			{
				FHTTPClient.RequestParameters.Authorization = "";
			}
			FOutputStream.SetLength(0);
			FHTTPClient.OutputStream = OutputStream ?? FOutputStream;
		}

		/// <summary>
		/// Rewinds the response buffer, keeps the x-ms- response headers in FAzHeaders and closes
		/// the connection.
		/// </summary>
		protected internal void FinalizeHTTPRequest()
		{
			FOutputStream.Position = 0;
			for (int i = 0; i < FHTTPClient.ResponseHeaders.Count; i++)
			{
				if (SBStrUtils.__Global.StringStartsWith(FHTTPClient.ResponseHeaders[i], "x-ms-", true))
				{
					FAzHeaders.Add(FHTTPClient.ResponseHeaders[i]);
				}
			}
			try
			{
				FHTTPClient.Close(true);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Container names: 3 to 63 lower-case letters, digits and single hyphens, starting and
		/// ending with a letter or digit; "$root" names the root container.
		/// </summary>
		protected internal void ValidateContainerName(string Name)
		{
			if (Name == "$root" || Name == "$logs")
			{
				return;
			}
			bool Ok = Name != null && Name.Length >= 3 && Name.Length <= 63 && Name[0] != '-' && Name[Name.Length - 1] != '-' && !Name.Contains("--");
			if (Ok)
			{
				foreach (char C in Name)
				{
					if (!((C >= 'a' && C <= 'z') || (C >= '0' && C <= '9') || C == '-'))
					{
						Ok = false;
						break;
					}
				}
			}
			if (!Ok)
			{
				throw new EElWinAzureDataStorageError(129030, "Invalid container name: {0}", Name ?? "");
			}
		}

		/// <summary>
		/// Blob names: 1 to 1024 characters.
		/// </summary>
		protected internal void ValidateObjectName(string Name)
		{
			if (string.IsNullOrEmpty(Name) || Name.Length > 1024)
			{
				throw new EElWinAzureDataStorageError(129030, "Invalid object name: {0}", Name ?? "");
			}
		}

		/// <summary>
		/// The I-th candidate name for a copy of Name, by the rule the library's Dropbox storage
		/// uses (GetCopyName): "name.copy" for 0, "name.copy.I" after.
		/// </summary>
		protected internal static string inx(string Name, int I)
		{
			return I == 0 ? Name + ".copy" : Name + ".copy." + SBStrUtils.__Global.IntToStr(I);
		}

		public void ListContainers(string SharedAccessSignature, TElWinAzureDataStorageContainerList Containers, TElStringList Headers)
		{
			string Marker = "";
			Containers.Clear();
			InternalListContainers("", SharedAccessSignature, Containers, Headers, 0, true, ref Marker);
		}

		public void ListContainers(string SharedAccessSignature, TElStringList Containers, TElStringList Headers)
		{
			Containers.Clear();
			TElWinAzureDataStorageContainerList List = new TElWinAzureDataStorageContainerList();
			try
			{
				ListContainers(SharedAccessSignature, List, Headers);
				for (int i = 0; i < List.Count; i++)
				{
					Containers.Add(List[i].Name);
				}
			}
			finally
			{
				object Tmp = List;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		private static string SasTime(DateTime T)
		{
			return T.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A service shared access signature (version 2012-02-12) for a container (sr=c) or a blob
		/// (sr=b): st/se/sp from the policy where set, si its identifier (a stored policy), sig the
		/// HMAC-SHA256 of "sp\nst\nse\n/account/container[/blob]\nsi\nsv" under the account key.
		/// Returned as query text to append to a URL.
		/// </summary>
		protected internal string CreateSharedAccessSignature(string ContainerName, string BlobName, TElWinAzureSingleAccessPolicy Policy)
		{
			DateTime Zero = SBUtils.__Global.DateTimeFromOADate(0);
			string St = Policy.FStartTime == Zero ? "" : SasTime(Policy.FStartTime);
			string Se = Policy.FExpiryTime == Zero ? "" : SasTime(Policy.FExpiryTime);
			string Sp = Policy.FPermissions ?? "";
			string Si = Policy.FID ?? "";
			string Resource = "/" + FAccountName + "/" + ContainerName + (string.IsNullOrEmpty(BlobName) ? "" : "/" + BlobName);
			string Sig = HmacBase64(Sp + "\n" + St + "\n" + Se + "\n" + Resource + "\n" + Si + "\n" + DefaultServiceVersion);
			StringBuilder Q = new StringBuilder("sv=" + DefaultServiceVersion);
			if (St.Length > 0)
			{
				Q.Append("&st=").Append(SBEncoding.__Global.URLEncode(St));
			}
			if (Se.Length > 0)
			{
				Q.Append("&se=").Append(SBEncoding.__Global.URLEncode(Se));
			}
			Q.Append("&sr=").Append(string.IsNullOrEmpty(BlobName) ? "c" : "b");
			if (Sp.Length > 0)
			{
				Q.Append("&sp=").Append(Sp);
			}
			if (Si.Length > 0)
			{
				Q.Append("&si=").Append(SBEncoding.__Global.URLEncode(Si));
			}
			Q.Append("&sig=").Append(SBEncoding.__Global.URLEncode(Sig));
			return Q.ToString();
		}

		public string CreateSharedAccessSignature(TElWinAzureDataStorageObject Obj, TElWinAzureSingleAccessPolicy Policy)
		{
			return CreateSharedAccessSignature(Obj.ContainerName, Obj.Name, Policy);
		}

		public string CreateSharedAccessSignature(TElWinAzureDataStorageContainer Container, TElWinAzureSingleAccessPolicy Policy)
		{
			return CreateSharedAccessSignature(Container.Name, "", Policy);
		}

		public string AccountName
		{
			get { return FAccountName; }
			set { FAccountName = value; }
		}

		public string AccountKey
		{
			get { return FAccountKey; }
			set { FAccountKey = value; }
		}

		public bool UseSSL
		{
			get { return FUseSSL; }
			set { FUseSSL = value; }
		}

		public TElHTTPSClient HTTPClient
		{
			get { return FHTTPClient; }
			set { SetHTTPClient(value); }
		}

		public event TSBWinAzureBeforeRequestSigningEvent OnBeforeRequestSigning
		{
			add { FOnBeforeRequestSigning += value; }
			remove { FOnBeforeRequestSigning -= value; }
		}
	}
}
