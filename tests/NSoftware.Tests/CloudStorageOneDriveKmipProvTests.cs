using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using SBHTTPSClient;
using SBJSON;
using SBOneDriveDataStorage;

namespace NSoftware.Tests
{
	public class CloudStorageOneDriveKmipProvTests
	{
		class OneDrive : TElOneDriveDataStorage
		{
			public static string Item(string drive, string reference) => ItemUrl(drive, reference);
			public static string Child(string drive, string parent, string name) => ChildUrl(drive, parent, name);
			public static string Move(string drive, string id, string name) => MoveBody(drive, id, name).Write();
			public static void Check(int status, string body) => CheckReply(status, "Reason", body == null ? null : Encoding.UTF8.GetBytes(body));
			public static long Next(string body, long def) => NextExpectedOffset((TElJsonObject)TElJsonEntity.Read(body), def);
			public TElOneDriveDataStorageObject Parse(string body, string drive) => LoadDataObject((TElJsonObject)TElJsonEntity.Read(body), drive);
		}

		[Fact]
		public void OneDrive_GraphRequestsAndReplies()
		{
			Assert.Equal("https://graph.microsoft.com/v1.0/me/drive/root", OneDrive.Item("", ""));
			Assert.Equal("https://graph.microsoft.com/v1.0/drives/b%21x/items/01AB%2123", OneDrive.Item("b!x", "01AB!23"));
			Assert.Equal("https://graph.microsoft.com/v1.0/drives/d1/root:/Docs/a%20b.txt", OneDrive.Item("d1", "/Docs/a b.txt"));
			Assert.Equal("https://graph.microsoft.com/v1.0/drives/d1/items/F1:/r%26d.txt", OneDrive.Child("d1", "F1", "r&d.txt"));
			var move = (TElJsonObject)TElJsonEntity.Read(OneDrive.Move("d2", "F9", ""));
			Assert.Equal("F9", move.GetObject("parentReference").GetStringValue("id"));
			Assert.Equal("d2", move.GetObject("parentReference").GetStringValue("driveId"));
			Assert.False(move.ValueExists("name"));

			OneDrive.Check(204, null);
			var e = Assert.Throws<EElOneDriveServerError>(() => OneDrive.Check(404, "{\"error\":{\"code\":\"itemNotFound\",\"message\":\"The resource could not be found.\"}}"));
			Assert.Equal(("itemNotFound", "The resource could not be found."), (e.Code, e.Description));
			Assert.Contains("itemNotFound", e.Message);
			Assert.Throws<EElOneDriveDataStorageError>(() => OneDrive.Check(502, "<html>bad gateway</html>"));

			Assert.Equal(327680, OneDrive.Next("{\"expirationDateTime\":\"2030-01-01T00:00:00Z\",\"nextExpectedRanges\":[\"327680-\"]}", 0));
			Assert.Equal(77, OneDrive.Next("{}", 77));

			var s = new OneDrive();
			var folder = Assert.IsType<TElOneDriveFolder>(s.Parse("{\"id\":\"F1\",\"name\":\"Docs\",\"folder\":{\"childCount\":3},\"parentReference\":{\"driveId\":\"d1\",\"id\":\"R\"},\"createdDateTime\":\"2024-05-01T10:20:30Z\"}", ""));
			Assert.Equal(("F1", "Docs", 3, "d1", "R"), (folder.ID, folder.Name, folder.ChildCount, folder.DriveID, folder.ParentID));
			Assert.Equal(new DateTime(2024, 5, 1, 10, 20, 30), folder.Created);
			var file = Assert.IsType<TElOneDriveFile>(s.Parse("{\"id\":\"I2\",\"name\":\"a.txt\",\"size\":12,\"file\":{},\"webUrl\":\"https://x.example/a%20b\"}", "d1"));
			Assert.Equal((12L, "https://x.example/a b", "d1"), (file.Size, file.WebURL, file.DriveID));
		}

		class LiveStorage : SBOneDriveDataStorageV1.TElOneDriveDataStorageV1
		{
			public void Raise(int status, string body) => RaiseServerError(status, body == null ? null : (TElJsonObject)TElJsonEntity.Read(body));
		}

		class Audio : SBOneDriveDataStorageV1.TElOneDriveAudio
		{
			public Audio(SBOneDriveDataStorageV1.TElOneDriveDataStorageV1 s) : base(s) { }
			public void Parse(string body, bool update) => Load((TElJsonObject)TElJsonEntity.Read(body), update);
		}

		[Fact]
		public void OneDriveV1_LiveRepliesAndErrors()
		{
			var s = new LiveStorage();
			var e = Assert.Throws<SBOneDriveDataStorageV1.EElOneDriveServerError>(() => s.Raise(403, "{\"error\":{\"code\":\"request_token_missing\",\"message\":\"No token\"}}"));
			Assert.Equal(("request_token_missing", "No token"), (e.Code, e.Description));
			Assert.Throws<SBOneDriveDataStorageV1.EElOneDriveDataStorageError>(() => s.Raise(500, null));

			var a = new Audio(s);
			a.Parse("{\"id\":\"file.a1\",\"name\":\"song.mp3\",\"type\":\"audio\",\"size\":2048,\"album\":\"A\",\"duration\":180}", false);
			a.Parse("{\"title\":\"T\"}", true);
			Assert.Equal(("file.a1", "song.mp3", "audio", 2048L, "A", 180L, "T"), (a.ID, a.Name, a.ObjectType, a.Size, a.Album, a.Duration, a.Title));
			var copy = (SBOneDriveDataStorageV1.TElOneDriveAudio)a.Clone();
			Assert.Equal(("file.a1", "A"), (copy.ID, copy.Album));
			a.Parse("{\"id\":\"file.a1\",\"name\":\"x\"}", false);
			Assert.Equal(("", 0L), (a.Album, a.Size));
		}

		[Fact]
		public void OneDrive_RequestIsLicenceGated()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var client = new TElHTTPSClient
				{
					UseHTTPProxy = true,
					HTTPProxyHost = "127.0.0.1",
					HTTPProxyPort = ((IPEndPoint)listener.LocalEndpoint).Port
				};
				var s = new TElOneDriveDataStorage { HTTPClient = client, AccessToken = "token" };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.FindDrive("d1"));
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}

		class VaultKey : SBKeyVault.TElKeyVaultKey
		{
			public VaultKey(SBKeyVault.TElKeyVault v) : base(v) { }
			public void Read(string json) => ReadJson((TElJsonObject)TElJsonEntity.Read(json));
		}

		[Fact]
		public void KeyVaultProvider_ContextsEstimateAFullBlockOfTheKey()
		{
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			var prov = new SBCryptoProvKeyVault.TElKeyVaultCryptoProvider();
			var vault = (SBKeyVault.TElKeyVault)typeof(SBCryptoProvKeyVault.TElKeyVaultCryptoProvider).GetField("FVault", flags).GetValue(prov);
			// A vault RSA key with a 2048-bit modulus, known to the vault's key list.
			byte[] n = new byte[256];
			n[0] = 0xC5;
			n[255] = 0x01;
			var vk = new VaultKey(vault);
			vk.Read("{\"key\":{\"kid\":\"https://v.vault.azure.net/keys/k1/v1\",\"kty\":\"RSA\",\"n\":\"" +
				Convert.ToBase64String(n).TrimEnd('=').Replace('+', '-').Replace('/', '_') + "\",\"e\":\"AQAB\"}}");
			((System.Collections.ArrayList)typeof(SBKeyVault.TElKeyVaultObjectList).GetField("FItems", flags).GetValue(vault.Keys)).Add(vk);
			var asm = typeof(SBCryptoProvKeyVault.TElKeyVaultCryptoProvider).Assembly;
			var key = Activator.CreateInstance(asm.GetType("SBCryptoProvKeyVault.TElKeyVaultCryptoKey"), prov);
			key.GetType().GetField("FName", flags).SetValue(key, "k1");
			foreach (int operation in new[] { 1, 2, 4 }) // encrypt, decrypt, sign
			{
				var ctx = (SBCryptoProv.TElCustomCryptoContext)Activator.CreateInstance(asm.GetType("SBCryptoProvKeyVault.TElKeyVaultCryptoContext"),
					flags | System.Reflection.BindingFlags.Public, null, new object[] { operation, key, null }, null);
				Assert.Equal((2048, 257L), (ctx.KeySize, ctx.EstimateOutputSize(100)));
			}
		}

		[Fact]
		public void KeyVaultProvider_OaepNamesTheVaultAlgorithmOfItsHash()
		{
			var ctxType = typeof(SBCryptoProvKeyVault.TElKeyVaultCryptoProvider).Assembly.GetType("SBCryptoProvKeyVault.TElKeyVaultCryptoContext");
			var ctx = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ctxType);
			var determine = ctxType.GetMethod("DetermineEncryptionAlgorithm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			// OAEP without a hash is OAEP with SHA-1 (vault RSA-OAEP); only SHA-256 is RSA-OAEP-256.
			foreach (var (hash, expected) in new[] { ((byte[])null, SBKeyVault.TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP),
				((byte[])SBConstants.__Global.SB_OID_SHA1, SBKeyVault.TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP),
				((byte[])SBConstants.__Global.SB_OID_SHA256, SBKeyVault.TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP_256) })
			{
				var pars = new SBCryptoProv.TElCPParameters();
				pars.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP, 0);
				if (hash != null)
					pars.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, hash, 0);
				Assert.Equal(expected, determine.Invoke(ctx, new object[] { 29697, pars }));
			}
		}

		[Fact]
		public void Kmip_RecommendedCurveTable()
		{
			Assert.Equal(7, SBKMIPCommon.__Global.KMIPEllipticCurve(SBECCommon.__Global.GetCurveByOID(SBConstants.__Global.SB_OID_EC_PRIME256V1)));
			Assert.Equal(10, SBKMIPCommon.__Global.KMIPEllipticCurve(SBECCommon.__Global.GetCurveByOID(SBConstants.__Global.SB_OID_EC_SECP384R1)));
			Assert.Equal(3, SBKMIPCommon.__Global.KMIPEllipticCurve(SBECCommon.__Global.GetCurveByOID(SBConstants.__Global.SB_OID_EC_SECT163R2)));
			Assert.Equal(25, SBKMIPCommon.__Global.KMIPEllipticCurve(SBECCommon.__Global.GetCurveByOID(SBConstants.__Global.SB_OID_EC_SECP256K1)));
			Assert.Equal(68, SBKMIPCommon.__Global.KMIPEllipticCurve(SBECCommon.__Global.GetCurveByOID(SBConstants.__Global.SB_OID_EC_BRAINPOOLP512T1)));
			Assert.Equal(-1, SBKMIPCommon.__Global.KMIPEllipticCurve(SBECCommon.__Global.GetCurveByOID(SBConstants.__Global.SB_OID_EC_C2ONB191V4)));
			Assert.Equal(25088, SBKMIPCommon.__Global.EllipticCurveFromKMIP(69));
			for (int k = 1; k <= 68; k++)
				Assert.Equal(k, SBKMIPCommon.__Global.KMIPEllipticCurve(SBKMIPCommon.__Global.EllipticCurveFromKMIP(k)));
		}

		[Fact]
		public void KmipProvider_OptionsAndKeyIdentifiers()
		{
			var prov = new SBCryptoProvKMIP.TElKMIPCryptoProvider();
			var opts = (SBCryptoProvKMIP.TElKMIPCryptoProviderOptions)prov.Options;
			Assert.True(opts.UseForPublicKeyOperations);
			opts.UseForPublicKeyOperations = false;
			opts.UseForSymmetricKeyOperations = false;
			// A family switched off is refused before the server is asked.
			Assert.False(prov.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_PK_RSA, 0));
			Assert.False(prov.IsAlgorithmSupported(SBConstants.__Global.SB_ALGORITHM_CNT_AES128, 0));
			var copy = new SBCryptoProvKMIP.TElKMIPCryptoProviderOptions();
			copy.Assign(opts);
			Assert.False(copy.UseForPublicKeyOperations);
			Assert.True(copy.CreatePublicKeyObjects);

			// The key (internal) keeps only server identifiers: the public one alone is a public key.
			var keyType = typeof(SBCryptoProvKMIP.TElKMIPCryptoProvider).Assembly.GetType("SBCryptoProvKMIP.TElKMIPCryptoKey");
			var key = (SBCryptoProv.TElCustomCryptoKey)Activator.CreateInstance(keyType, prov);
			key.ChangeAlgorithm(SBConstants.__Global.SB_ALGORITHM_PK_ECDSA);
			Assert.False(key.IsValid);
			key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER, Encoding.ASCII.GetBytes("pub-1"));
			key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(25101));
			Assert.Equal((true, false, "pub-1"), (key.IsPublic, key.IsSecret, key.KeyHandle));
			var clone = key.Clone(null);
			Assert.Equal(25101, SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(clone.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), 0));
			Assert.Equal("pub-1", Encoding.ASCII.GetString(clone.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER, null)));
			Assert.Empty(clone.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_UNIQUEIDENIFIER, null));
			var sym = (SBCryptoProv.TElCustomCryptoKey)Activator.CreateInstance(keyType, prov);
			sym.ChangeAlgorithm(SBConstants.__Global.SB_ALGORITHM_CNT_AES128);
			// Creating it goes to the server: the session's transport stops at the licence check, and the
			// session reports that as its provider error; the key stays without an identifier.
			var ex = Assert.Throws<SBCryptoProvKMIP.EElKMIPCryptoProviderError>(() => sym.Generate(128, null, null, null));
			Assert.Contains("license", ex.Message);
			Assert.False(sym.IsValid);
		}
	}
}
