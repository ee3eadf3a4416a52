using System;
using System.Collections;
using System.IO;
using SBJSON;
using SBStringList;

namespace SBKeyVault
{
	/// <summary>
	/// Client of a cloud key vault's REST interface (JSON over the library's HTTPS client, which
	/// the owner hands in through HTTPClient). Open signs in with the client credentials: an
	/// unauthenticated request draws the server's Bearer challenge, whose authorization and
	/// resource parameters name the token endpoint (authorization + "/oauth2/token") and the
	/// resource the client-credentials grant asks for. Keys, certificates and secrets are read
	/// through the three collections; with AutoOpen set, the first request opens the vault.
	/// </summary>
	public class TElKeyVault : SBBaseClasses.TSBDisposableBase
	{
		internal const string ApiVersion = "7.0";

		protected internal SBHTTPSClient.TElHTTPSClient FHTTPClient;
		protected internal string FVaultName = "";
		protected internal TSBKeyVaultEnvironment FEnvironment = TSBKeyVaultEnvironment.vaultCloud;
		protected internal string FClientID = "";
		protected internal string FClientSecret = "";
		protected internal bool FAutoOpen;
		protected internal string FAccessToken = "";
		protected internal bool FActive;
		protected internal TElKeyVaultKeys FKeys;
		protected internal TElKeyVaultCertificates FCertificates;
		protected internal TElKeyVaultSecrets FSecrets;

		public TElKeyVault() : base()
		{
			FKeys = new TElKeyVaultKeys(this);
			FCertificates = new TElKeyVaultCertificates(this);
			FSecrets = new TElKeyVaultSecrets(this);
		}

		public override void Destroy()
		{
			Close();
			object Tmp = FKeys;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FKeys = null;
			Tmp = FCertificates;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FCertificates = null;
			Tmp = FSecrets;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FSecrets = null;
			FHTTPClient = null;
			base.Destroy();
		}

		/// <summary>The vault's domain for the environment.</summary>
		protected internal string GetDomain()
		{
			switch (FEnvironment)
			{
				case TSBKeyVaultEnvironment.vaultChinaCloud:
					return "vault.azure.cn";
				case TSBKeyVaultEnvironment.vaultUSGoverment:
					return "vault.usgovcloudapi.net";
				case TSBKeyVaultEnvironment.vaultGermanCloud:
					return "vault.microsoftazure.de";
				default:
					return "vault.azure.net";
			}
		}

		/// <summary>https://name.domain, the root of every request.</summary>
		protected internal string GetBaseUrl()
		{
			return "https://" + FVaultName + "." + GetDomain();
		}

		/// <summary>
		/// Base URL + Path (which starts with '/') + the API version parameter.
		/// </summary>
		protected internal string MakeUrl(string Path)
		{
			return AddApiVersion(GetBaseUrl() + Path);
		}

		protected internal static string AddApiVersion(string Url)
		{
			if (SBStrUtils.__Global.StringIndexOf(Url, "api-version=") >= 0)
				return Url;
			return Url + (SBStrUtils.__Global.StringIndexOf(Url, '?') >= 0 ? "&" : "?") + "api-version=" + ApiVersion;
		}

		protected internal void CheckClient()
		{
			if (FHTTPClient == null)
				throw new EElKeyVaultError(28674, "No HTTP client assigned");
		}

		/// <summary>
		/// Signs in: reads the Bearer challenge of the vault and asks its token endpoint for an
		/// access token with the client credentials.
		/// </summary>
		public void Open()
		{
			if (FActive)
				return;
			CheckClient();
			if (!TElKeyVaultUtils.IsNameValid(FVaultName))
				throw new EElKeyVaultError(28673, "Invalid Key Vault name");
			if (SBStrUtils.__Global.StringIsEmpty(FClientID))
				throw new EElKeyVaultError(28674, "No client ID specified");
			FAccessToken = RequestAccessToken();
			FActive = true;
		}

		/// <summary>Drops the access token and the objects read so far.</summary>
		public void Close()
		{
			FActive = false;
			FAccessToken = "";
			if (FKeys != null)
				FKeys.Clear();
			if (FCertificates != null)
				FCertificates.Clear();
			if (FSecrets != null)
				FSecrets.Clear();
		}

		protected internal string RequestAccessToken()
		{
			FHTTPClient.RequestParameters.Authorization = "";
			FHTTPClient.RequestParameters.ContentType = "";
			MemoryStream Body = new MemoryStream();
			FHTTPClient.OutputStream = Body;
			int Status;
			string Challenge;
			try
			{
				Status = FHTTPClient.Get(MakeUrl("/keys"));
				Challenge = FHTTPClient.GetHeaderByName(FHTTPClient.ResponseHeaders, "WWW-Authenticate");
			}
			finally
			{
				FHTTPClient.OutputStream = null;
			}
			if (Status != 401 || SBStrUtils.__Global.StringIsEmpty(Challenge))
				throw new EElKeyVaultError(28675, "Authorization failed: no authentication challenge received (HTTP status {0})", Status);
			if (SBStrUtils.__Global.StringStartsWith(Challenge, "Bearer ", true))
				Challenge = SBStrUtils.__Global.StringSubstring(Challenge, 7);
			string Authority = TElKeyVaultUtils.GetBearerParam(Challenge, "authorization");
			if (SBStrUtils.__Global.StringIsEmpty(Authority))
				Authority = TElKeyVaultUtils.GetBearerParam(Challenge, "authorization_uri");
			string Resource = TElKeyVaultUtils.GetBearerParam(Challenge, "resource");
			if (SBStrUtils.__Global.StringIsEmpty(Authority) || SBStrUtils.__Global.StringIsEmpty(Resource))
				throw new EElKeyVaultError(28675, "Authorization failed: unsupported authentication challenge");
			while (Authority.Length > 0 && Authority[Authority.Length - 1] == '/')
				Authority = Authority.Substring(0, Authority.Length - 1);

			string Form = "grant_type=client_credentials&client_id=" + SBEncoding.__Global.URLEncode(FClientID) +
				"&client_secret=" + SBEncoding.__Global.URLEncode(FClientSecret) +
				"&resource=" + SBEncoding.__Global.URLEncode(Resource);
			TElKeyVaultResponse Response = Send(2, Authority + "/oauth2/token", Form, "application/x-www-form-urlencoded", 200, false);
			try
			{
				string Token = ((TElJsonObject)Response.Body).GetStringValue("access_token", "");
				if (SBStrUtils.__Global.StringIsEmpty(Token))
					throw new EElKeyVaultError(28675, "Authorization failed: no access token received");
				return Token;
			}
			finally
			{
				object Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// One HTTP exchange: Method 0 GET, 2 POST, 3 DELETE. Returns null for 404 when
		/// AllowNotFound; otherwise the reply checked by TElKeyVaultUtils.ProcessServerResponse
		/// (JSON object body).
		/// </summary>
		protected internal TElKeyVaultResponse Send(int Method, string Url, string Content, string ContentType, int ExpectedStatus, bool AllowNotFound)
		{
			MemoryStream Body = new MemoryStream();
			Stream BodyRef = Body;
			FHTTPClient.RequestParameters.ContentType = Content != null ? ContentType : "";
			FHTTPClient.OutputStream = Body;
			int Status;
			try
			{
				if (Method == 2)
					Status = FHTTPClient.Post(Url, Content != null ? Content : "");
				else if (Method == 3)
					Status = FHTTPClient.Delete(Url);
				else
					Status = FHTTPClient.Get(Url);
			}
			finally
			{
				FHTTPClient.OutputStream = null;
			}
			try
			{
				if (AllowNotFound && Status == 404)
					return null;
				Body.Position = 0;
				return TElKeyVaultUtils.ProcessServerResponse(Status, FHTTPClient.ServerReasonPhrase, FHTTPClient.ResponseHeaders,
					ref BodyRef, ExpectedStatus, false, true, false);
			}
			finally
			{
				if (BodyRef != null)
					BodyRef.Dispose();
			}
		}

		/// <summary>
		/// An authorized request to the vault (opens it first when AutoOpen is set). Body is JSON
		/// text or null. An expired token (401) is renewed once.
		/// </summary>
		protected internal TElKeyVaultResponse Request(int Method, string Url, TElJsonObject Body, int ExpectedStatus, bool AllowNotFound)
		{
			CheckClient();
			if (!FActive)
			{
				if (!FAutoOpen)
					throw new EElKeyVaultError(28674, "The Key Vault is not open");
				Open();
			}
			string Content = Body != null ? Body.Write() : null;
			for (int Attempt = 0; ; Attempt++)
			{
				FHTTPClient.RequestParameters.Authorization = "Bearer " + FAccessToken;
				try
				{
					return Send(Method, Url, Content, "application/json", ExpectedStatus, AllowNotFound);
				}
				catch (EElKeyVaultServerError E)
				{
					if (Attempt > 0 || E.SupplErrorCode != 401)
						throw;
					FAccessToken = RequestAccessToken();
				}
				finally
				{
					FHTTPClient.RequestParameters.Authorization = "";
				}
			}
		}

		public bool AutoOpen { get { return FAutoOpen; } set { FAutoOpen = value; } }

		public bool Active { get { return FActive; } }

		public SBHTTPSClient.TElHTTPSClient HTTPClient { get { return FHTTPClient; } set { FHTTPClient = value; } }

		public string VaultName
		{
			get { return FVaultName; }
			set { if (!SBStrUtils.__Global.StringEquals(FVaultName, value)) { Close(); FVaultName = value; } }
		}

		public TSBKeyVaultEnvironment Environment
		{
			get { return FEnvironment; }
			set { if (FEnvironment != value) { Close(); FEnvironment = value; } }
		}

		public string ClientID
		{
			get { return FClientID; }
			set { if (!SBStrUtils.__Global.StringEquals(FClientID, value)) { Close(); FClientID = value; } }
		}

		public string ClientSecret
		{
			get { return FClientSecret; }
			set { if (!SBStrUtils.__Global.StringEquals(FClientSecret, value)) { Close(); FClientSecret = value; } }
		}

		public TElKeyVaultKeys Keys { get { return FKeys; } }

		public TElKeyVaultCertificates Certificates { get { return FCertificates; } }

		public TElKeyVaultSecrets Secrets { get { return FSecrets; } }
	}

	/// <summary>
	/// An object of the vault: name and version (from its identifier URL), enabled flag, and
	/// whether its details were read (Loaded) or only its list entry.
	/// </summary>
	public class TElKeyVaultObject : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElKeyVault FVault;
		protected internal string FName = "";
		protected internal string FVersion = "";
		protected internal string FID = "";
		protected internal bool FEnabled = true;
		protected internal bool FLoaded;

		public TElKeyVaultObject(TElKeyVault Vault) : base()
		{
			FVault = Vault;
		}

		/// <summary>Identifier URL, name and version from ID; enabled flag from "attributes".</summary>
		protected internal void ReadIdentity(string ID, string PathStart, TElJsonObject Item)
		{
			string Name, Version;
			TElKeyVaultUtils.SplitRawId(ID, PathStart, out Name, out Version);
			FID = ID;
			FName = Name;
			FVersion = Version;
			TElJsonObject Attributes = Item.GetObjectIfExists("attributes");
			FEnabled = Attributes == null || Attributes.GetBooleanValue("enabled", true);
		}

		public string Name { get { return FName; } }

		public string Version { get { return FVersion; } }

		public bool Enabled { get { return FEnabled; } }

		public bool Loaded { get { return FLoaded; } }
	}

	public class TElKeyVaultKey : TElKeyVaultObject
	{
		protected internal TSBKeyVaultKeyType FKeyType = TSBKeyVaultKeyType.vaultKeyUnknown;
		protected internal bool FManaged;
		protected internal string FCurve = "";
		protected internal byte[] FN = SBUtils.__Global.EmptyArray();
		protected internal byte[] FE = SBUtils.__Global.EmptyArray();
		protected internal byte[] FX = SBUtils.__Global.EmptyArray();
		protected internal byte[] FY = SBUtils.__Global.EmptyArray();

		public TElKeyVaultKey(TElKeyVault Vault) : base(Vault)
		{
		}

		/// <summary>
		/// A key list entry ({"kid", "attributes", "managed"}) or a key bundle ({"key": JWK, ...});
		/// the JWK's kty (RSA, RSA-HSM, EC, EC-HSM) gives the key type, n/e or crv/x/y the public
		/// part (base64url).
		/// </summary>
		protected internal void ReadJson(TElJsonObject Item)
		{
			FManaged = Item.GetBooleanValue("managed", false);
			TElJsonObject Jwk = Item.GetObjectIfExists("key");
			if (Jwk == null)
			{
				ReadIdentity(Item.GetStringValue("kid", ""), "keys", Item);
				return;
			}
			ReadIdentity(Jwk.GetStringValue("kid", ""), "keys", Item);
			string Kty = Jwk.GetStringValue("kty", "");
			if (SBStrUtils.__Global.StringEquals(Kty, "RSA", true) || SBStrUtils.__Global.StringEquals(Kty, "RSA-HSM", true))
			{
				FKeyType = TSBKeyVaultKeyType.vaultKeyRSA;
				FN = TElKeyVaultUtils.Base64UrlDecodeArray(Jwk.GetStringValue("n", ""));
				FE = TElKeyVaultUtils.Base64UrlDecodeArray(Jwk.GetStringValue("e", ""));
			}
			else if (SBStrUtils.__Global.StringEquals(Kty, "EC", true) || SBStrUtils.__Global.StringEquals(Kty, "EC-HSM", true))
			{
				FKeyType = TSBKeyVaultKeyType.vaultKeyEC;
				FCurve = Jwk.GetStringValue("crv", "");
				FX = TElKeyVaultUtils.Base64UrlDecodeArray(Jwk.GetStringValue("x", ""));
				FY = TElKeyVaultUtils.Base64UrlDecodeArray(Jwk.GetStringValue("y", ""));
			}
			else
				FKeyType = TSBKeyVaultKeyType.vaultKeyUnknown;
			FLoaded = true;
		}

		/// <summary>The key's URL (its version when known) + "/" + Operation.</summary>
		protected internal string OperationUrl(string Operation)
		{
			string Path = "/keys/" + FName;
			if (!SBStrUtils.__Global.StringIsEmpty(FVersion))
				Path = Path + "/" + FVersion;
			return FVault.MakeUrl(Path + "/" + Operation);
		}

		/// <summary>POSTs {"alg", "value"} (+ extra) to the key operation; returns the reply object.</summary>
		protected internal TElKeyVaultResponse RunOperation(string Operation, string Algorithm, string ValueName, byte[] Value, string ExtraName, byte[] Extra)
		{
			TElJsonObject Req = new TElJsonObject();
			try
			{
				Req.SetStringValue("alg", Algorithm);
				Req.SetStringValue(ValueName, TElKeyVaultUtils.Base64UrlEncodeArray(Value));
				if (ExtraName != null)
					Req.SetStringValue(ExtraName, TElKeyVaultUtils.Base64UrlEncodeArray(Extra));
				return FVault.Request(2, OperationUrl(Operation), Req, 200, false);
			}
			finally
			{
				object Tmp = Req;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		protected internal byte[] RunValueOperation(string Operation, string Algorithm, byte[] Data)
		{
			TElKeyVaultResponse Response = RunOperation(Operation, Algorithm, "value", Data, null, null);
			try
			{
				return TElKeyVaultUtils.Base64UrlDecodeArray(((TElJsonObject)Response.Body).GetStringValue("value", ""));
			}
			finally
			{
				object Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		/// <summary>Encrypts Data (a key or short secret) with the vault key.</summary>
		public byte[] Encrypt(TSBKeyVaultEncryptionAlgorithm Algorithm, byte[] Data)
		{
			return RunValueOperation("encrypt", TElKeyVaultUtils.EncryptionAlgorithmToStr(Algorithm), Data);
		}

		public byte[] Decrypt(TSBKeyVaultEncryptionAlgorithm Algorithm, byte[] Data)
		{
			return RunValueOperation("decrypt", TElKeyVaultUtils.EncryptionAlgorithmToStr(Algorithm), Data);
		}

		/// <summary>Signs Digest (the hash of the message, as the algorithm names it).</summary>
		public byte[] Sign(TSBKeyVaultSignatureAlgorithm Algorithm, byte[] Digest)
		{
			return RunValueOperation("sign", TElKeyVaultUtils.SignatureAlgorithmToStr(Algorithm), Digest);
		}

		/// <summary>The server's verdict on Signature over Digest.</summary>
		public bool Verify(TSBKeyVaultSignatureAlgorithm Algorithm, byte[] Digest, byte[] Signature)
		{
			TElKeyVaultResponse Response = RunOperation("verify", TElKeyVaultUtils.SignatureAlgorithmToStr(Algorithm), "digest", Digest, "value", Signature);
			try
			{
				return ((TElJsonObject)Response.Body).GetBooleanValue("value", false);
			}
			finally
			{
				object Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		public TSBKeyVaultKeyType KeyType { get { return FKeyType; } }

		/// <summary>Keys behind a certificate are managed by the vault.</summary>
		public bool Managed { get { return FManaged; } }

		/// <summary>Modulus bits (RSA) or the curve's field size (EC).</summary>
		public int Bits
		{
			get
			{
				if (FKeyType == TSBKeyVaultKeyType.vaultKeyRSA)
				{
					int i = 0;
					while (i < FN.Length && FN[i] == 0)
						i++;
					if (i == FN.Length)
						return 0;
					int Top = FN[i], TopBits = 0;
					while (Top != 0) { TopBits++; Top >>= 1; }
					return (FN.Length - i - 1) * 8 + TopBits;
				}
				if (FKeyType == TSBKeyVaultKeyType.vaultKeyEC)
				{
					if (SBStrUtils.__Global.StringEquals(FCurve, "P-384", true))
						return 384;
					if (SBStrUtils.__Global.StringEquals(FCurve, "P-521", true))
						return 521;
					if (!SBStrUtils.__Global.StringIsEmpty(FCurve))
						return 256;
				}
				return 0;
			}
		}

		public string Curve { get { return FCurve; } }

		public byte[] N { get { return FN; } }

		public byte[] E { get { return FE; } }

		public byte[] X { get { return FX; } }

		public byte[] Y { get { return FY; } }
	}

	public class TElKeyVaultCertificate : TElKeyVaultObject
	{
		protected internal byte[] FCER = SBUtils.__Global.EmptyArray();
		protected internal bool FKeyExportable;

		public TElKeyVaultCertificate(TElKeyVault Vault) : base(Vault)
		{
		}

		/// <summary>
		/// A certificate list entry ({"id", "attributes"}) or bundle ({"id", "cer" in base64,
		/// "policy": {"key_props": {"exportable"}}, ...}).
		/// </summary>
		protected internal void ReadJson(TElJsonObject Item)
		{
			ReadIdentity(Item.GetStringValue("id", ""), "certificates", Item);
			string Cer = Item.GetStringValue("cer", "");
			if (SBStrUtils.__Global.StringIsEmpty(Cer))
				return;
			FCER = SBEncoding.__Global.Base64DecodeArray(Cer);
			TElJsonObject Policy = Item.GetObjectIfExists("policy");
			TElJsonObject KeyProps = Policy != null ? Policy.GetObjectIfExists("key_props") : null;
			FKeyExportable = KeyProps != null && KeyProps.GetBooleanValue("exportable", false);
			FLoaded = true;
		}

		/// <summary>The DER certificate.</summary>
		public byte[] CER { get { return FCER; } }

		public bool KeyExportable { get { return FKeyExportable; } }
	}

	public class TElKeyVaultSecret : TElKeyVaultObject
	{
		protected internal string FValue = "";
		protected internal string FContentType = "";

		public TElKeyVaultSecret(TElKeyVault Vault) : base(Vault)
		{
		}

		protected internal void ReadJson(TElJsonObject Item)
		{
			ReadIdentity(Item.GetStringValue("id", ""), "secrets", Item);
			FValue = Item.GetStringValue("value", "");
			FContentType = Item.GetStringValue("contentType", "");
			FLoaded = Item.ValueExists("value");
		}

		public string Value { get { return FValue; } }

		public string ContentType { get { return FContentType; } }
	}

	/// <summary>
	/// The objects of one collection of the vault ("keys", "certificates", "secrets"): List reads
	/// the server's listing (following nextLink), Load the details of one object; GetByName loads
	/// an object not read yet and gives null when the server has none of that name.
	/// </summary>
	public abstract class TElKeyVaultObjectList : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElKeyVault FVault;
		protected internal ArrayList FItems = new ArrayList();

		protected TElKeyVaultObjectList(TElKeyVault Vault) : base()
		{
			FVault = Vault;
		}

		protected internal abstract string CollectionPath { get; }

		protected internal abstract TElKeyVaultObject CreateItem(TElJsonObject Item);

		protected internal abstract void UpdateItem(TElKeyVaultObject Obj, TElJsonObject Item);

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public void Clear()
		{
			for (int i = 0; i < FItems.Count; i++)
			{
				object Tmp = FItems[i];
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
			FItems.Clear();
		}

		protected internal int IndexOfName(string Name)
		{
			for (int i = 0; i < FItems.Count; i++)
				if (SBStrUtils.__Global.StringEquals(((TElKeyVaultObject)FItems[i]).Name, Name, true))
					return i;
			return -1;
		}

		/// <summary>Replaces the collection with the server's listing.</summary>
		public void List()
		{
			Clear();
			string Url = FVault.MakeUrl("/" + CollectionPath);
			while (!SBStrUtils.__Global.StringIsEmpty(Url))
			{
				TElKeyVaultResponse Response = FVault.Request(0, Url, null, 200, false);
				try
				{
					TElJsonObject Body = (TElJsonObject)Response.Body;
					TElJsonArray Values = Body.GetArrayIfExists("value");
					if (Values != null)
						for (int i = 0; i < Values.Length; i++)
						{
							TElJsonObject Item = Values.GetObjectIfExists(i);
							if (Item != null)
								FItems.Add(CreateItem(Item));
						}
					Url = Body.IsNullValue("nextLink") ? "" : Body.GetStringValue("nextLink", "");
				}
				finally
				{
					object Tmp = Response;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
		}

		/// <summary>
		/// Reads the details of the object Name; false when the server has no such object.
		/// </summary>
		public bool Load(string Name)
		{
			if (!TElKeyVaultUtils.IsNameValid(Name))
				return false;
			TElKeyVaultResponse Response = FVault.Request(0, FVault.MakeUrl("/" + CollectionPath + "/" + Name), null, 200, true);
			if (Response == null)
				return false;
			try
			{
				TElJsonObject Item = (TElJsonObject)Response.Body;
				int Index = IndexOfName(Name);
				if (Index >= 0)
					UpdateItem((TElKeyVaultObject)FItems[Index], Item);
				else
					FItems.Add(CreateItem(Item));
				return true;
			}
			finally
			{
				object Tmp = Response;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		protected internal TElKeyVaultObject FindOrLoad(string Name)
		{
			int Index = IndexOfName(Name);
			if (Index < 0 || !((TElKeyVaultObject)FItems[Index]).Loaded)
			{
				if (!Load(Name))
					return null;
				Index = IndexOfName(Name);
			}
			return Index >= 0 ? (TElKeyVaultObject)FItems[Index] : null;
		}

		public bool Exists(string Name)
		{
			return IndexOfName(Name) >= 0 || Load(Name);
		}

		public int Count { get { return FItems.Count; } }
	}

	public class TElKeyVaultKeys : TElKeyVaultObjectList
	{
		public TElKeyVaultKeys(TElKeyVault Vault) : base(Vault)
		{
		}

		protected internal override string CollectionPath { get { return "keys"; } }

		protected internal override TElKeyVaultObject CreateItem(TElJsonObject Item)
		{
			TElKeyVaultKey Key = new TElKeyVaultKey(FVault);
			Key.ReadJson(Item);
			return Key;
		}

		protected internal override void UpdateItem(TElKeyVaultObject Obj, TElJsonObject Item)
		{
			((TElKeyVaultKey)Obj).ReadJson(Item);
		}

		public TElKeyVaultKey GetItem(int Index)
		{
			return (TElKeyVaultKey)FItems[Index];
		}

		public TElKeyVaultKey GetByName(string Name)
		{
			return (TElKeyVaultKey)FindOrLoad(Name);
		}
	}

	public class TElKeyVaultCertificates : TElKeyVaultObjectList
	{
		public TElKeyVaultCertificates(TElKeyVault Vault) : base(Vault)
		{
		}

		protected internal override string CollectionPath { get { return "certificates"; } }

		protected internal override TElKeyVaultObject CreateItem(TElJsonObject Item)
		{
			TElKeyVaultCertificate Cert = new TElKeyVaultCertificate(FVault);
			Cert.ReadJson(Item);
			return Cert;
		}

		protected internal override void UpdateItem(TElKeyVaultObject Obj, TElJsonObject Item)
		{
			((TElKeyVaultCertificate)Obj).ReadJson(Item);
		}

		public TElKeyVaultCertificate GetItem(int Index)
		{
			return (TElKeyVaultCertificate)FItems[Index];
		}

		public TElKeyVaultCertificate GetByName(string Name)
		{
			return (TElKeyVaultCertificate)FindOrLoad(Name);
		}

		/// <summary>Deletes the certificate (with its key and secret) from the vault.</summary>
		public void Delete(string Name)
		{
			if (!TElKeyVaultUtils.IsNameValid(Name))
				throw new EElKeyVaultError(28673, "Invalid object name \"{0}\"", Name);
			TElKeyVaultResponse Response = FVault.Request(3, FVault.MakeUrl("/certificates/" + Name), null, 200, false);
			object Tmp = Response;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			int Index = IndexOfName(Name);
			if (Index >= 0)
			{
				Tmp = FItems[Index];
				FItems.RemoveAt(Index);
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// Imports a PKCS#12 (certificate with its RSA key) under Name; Bits is the key size the
		/// import policy states.
		/// </summary>
		public TElKeyVaultCertificate ImportRSA(string Name, int Bits, byte[] PFXData, string Password, bool Exportable)
		{
			TElJsonObject KeyProps = new TElJsonObject();
			KeyProps.SetStringValue("kty", TElKeyVaultUtils.KeyTypeToStr(TSBKeyVaultKeyType.vaultKeyRSA));
			if (Bits > 0)
				KeyProps.SetIntegerValue("key_size", Bits);
			return Import(Name, KeyProps, PFXData, Password, Exportable);
		}

		/// <summary>Imports a PKCS#12 with an EC key on Curve ("P-256", ...) under Name.</summary>
		public TElKeyVaultCertificate ImportEC(string Name, string Curve, byte[] PFXData, string Password, bool Exportable)
		{
			TElJsonObject KeyProps = new TElJsonObject();
			KeyProps.SetStringValue("kty", TElKeyVaultUtils.KeyTypeToStr(TSBKeyVaultKeyType.vaultKeyEC));
			if (!SBStrUtils.__Global.StringIsEmpty(Curve))
				KeyProps.SetStringValue("crv", Curve);
			return Import(Name, KeyProps, PFXData, Password, Exportable);
		}

		protected internal TElKeyVaultCertificate Import(string Name, TElJsonObject KeyProps, byte[] PFXData, string Password, bool Exportable)
		{
			if (!TElKeyVaultUtils.IsNameValid(Name))
				throw new EElKeyVaultError(28673, "Invalid object name \"{0}\"", Name);
			if ((PFXData != null ? PFXData.Length : 0) == 0)
				throw new EElKeyVaultError(28673, "No certificate data");
			KeyProps.SetBooleanValue("exportable", Exportable);
			KeyProps.SetBooleanValue("reuse_key", false);
			TElJsonObject SecretProps = new TElJsonObject();
			SecretProps.SetStringValue("contentType", "application/x-pkcs12");
			TElJsonObject Policy = new TElJsonObject();
			Policy.SetObject("key_props", KeyProps);
			Policy.SetObject("secret_props", SecretProps);
			TElJsonObject Req = new TElJsonObject();
			try
			{
				Req.SetStringValue("value", SBEncoding.__Global.Base64EncodeArray(PFXData, false));
				if (!SBStrUtils.__Global.StringIsEmpty(Password))
					Req.SetStringValue("pwd", Password);
				Req.SetObject("policy", Policy);
				TElKeyVaultResponse Response = FVault.Request(2, FVault.MakeUrl("/certificates/" + Name + "/import"), Req, 200, false);
				try
				{
					TElJsonObject Item = (TElJsonObject)Response.Body;
					TElKeyVaultCertificate Cert;
					int Index = IndexOfName(Name);
					if (Index >= 0)
					{
						Cert = (TElKeyVaultCertificate)FItems[Index];
						Cert.ReadJson(Item);
					}
					else
					{
						Cert = (TElKeyVaultCertificate)CreateItem(Item);
						FItems.Add(Cert);
					}
					return Cert;
				}
				finally
				{
					object Tmp = Response;
					SBUtils.__Global.FreeAndNil(ref Tmp);
				}
			}
			finally
			{
				object Tmp = Req;
				SBUtils.__Global.FreeAndNil(ref Tmp);
			}
		}
	}

	public class TElKeyVaultSecrets : TElKeyVaultObjectList
	{
		public TElKeyVaultSecrets(TElKeyVault Vault) : base(Vault)
		{
		}

		protected internal override string CollectionPath { get { return "secrets"; } }

		protected internal override TElKeyVaultObject CreateItem(TElJsonObject Item)
		{
			TElKeyVaultSecret Secret = new TElKeyVaultSecret(FVault);
			Secret.ReadJson(Item);
			return Secret;
		}

		protected internal override void UpdateItem(TElKeyVaultObject Obj, TElJsonObject Item)
		{
			((TElKeyVaultSecret)Obj).ReadJson(Item);
		}

		public TElKeyVaultSecret GetByName(string Name)
		{
			return (TElKeyVaultSecret)FindOrLoad(Name);
		}
	}
}
