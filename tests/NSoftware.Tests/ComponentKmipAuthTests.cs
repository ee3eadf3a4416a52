using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// KMIP, authentication and crypto-key components: components over their cores, no licence key is set.
	public class ComponentKmipAuthTests
	{
		[Fact]
		public void KmipclientReachesItsCoreAndRefusesOperationsWithoutLicence()
		{
			using var c = new Kmipclient();
			// the constructor's resets went to the right core settings
			Assert.Equal("", c.Host);
			Assert.Equal(0, c.Port);
			Assert.Equal("", c.Username);
			c.Host = "kmip.example.test";
			c.Port = 5696;
			c.Username = "alice";
			c.Password = "secret";
			c.EncoderType = KmipclientEncoderTypes.etXML;
			Assert.Equal("kmip.example.test", c.Host);
			Assert.Equal(5696, c.Port);
			Assert.Equal("alice", c.Username);
			Assert.Equal("secret", c.Password);
			Assert.Equal(KmipclientEncoderTypes.etXML, c.EncoderType);
			Assert.Empty(c.Objects);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.GetList(0));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.GenerateKey("AES", 256, "k1"));
		}

		[Fact]
		public void KmipObjectListWrapsTheGlueObjectsAndLooksUpByIdentifier()
		{
			var list = new KMIPObjectList();
			list.Add(new KMIPObject("id-1", 2, 0, SBKMIPConstants.__Global.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_AES, 256, "first"));
			list.Add(new KMIPObject("ID-2", 1, 0, 0, 0, "second"));
			var glue = new global::SecureBlackbox.KMIPObjectList();
			glue.Add(new SBUserStorage.sbx200ic("id-1", 1, 0, 0, 0, ""));
			glue.Add(new SBUserStorage.sbx200ic("ID-2", 1, 0, 0, 0, ""));
			Assert.Equal(1, glue.Lookup("id-2"));
			Assert.Equal(-1, glue.Lookup("id-3"));
			Assert.Equal(2, list.Count);
			Assert.Equal("second", list[1].ID);
			Assert.Equal(KMIPObjectTypes.otSymmetricKey, list[0].ObjectType);
			Assert.Equal(256, list[0].KeyLength);
			var copy = (KMIPObject)list[0].Clone();
			Assert.Equal("id-1", copy.UniqueIdentifier);
		}

		[Fact]
		public void RequestKeyUsageMapsToKmipUsageMask()
		{
			using var req = new SBPKCS10.TElCertificateRequest();
			// no key usage extension: every usage
			int all = SBKMIPCommon.__Global.GetCertificateRequesKeyUsage(req);
			Assert.NotEqual(0, all & SBKMIPConstants.__Global.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_CRL_SIGN);
			req.Extensions.Included |= 4;
			req.Extensions.KeyUsage.DigitalSignature = true;
			req.Extensions.KeyUsage.KeyEncipherment = true;
			int mask = SBKMIPCommon.__Global.GetCertificateRequesKeyUsage(req);
			Assert.Equal(SBKMIPConstants.__Global.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_SIGN | SBKMIPConstants.__Global.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_VERIFY
				| SBKMIPConstants.__Global.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_WRAP_KEY | SBKMIPConstants.__Global.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_UNWRAP_KEY, mask);
		}

		// The KMIP server core with its protected event entry points opened for the test (the simple server raises them).
		class KmipServerCoreProbe : sbx200co
		{
			public KmipServerCoreProbe(object owner) : base(owner, null) { }
			public bool Auth(string user, string password, bool serverVerdict)
			{
				var creds = new SBKMIPCommon.TElKMIPCredentialList();
				int i = creds.Add((int)SBKMIPConstants.TKMIPCredentialType.ctUsernameAndPassword);
				((SBKMIPCommon.TElKMIPPasswordCredential)creds[i]).Username = user;
				((SBKMIPCommon.TElKMIPPasswordCredential)creds[i]).Password = password;
				bool accepted = serverVerdict;
				DoAuthAttempt(this, 7, creds, ref accepted);
				return accepted;
			}
			public void BeforeKey(ref int algorithm, ref int length, ref int curve) { DoBeforeGenerateKey(this, 7, ref algorithm, ref length, ref curve); }
			public void BeforeCert(SBX509Ex.TElX509CertificateEx cert) { DoBeforeGenerateCert(this, 9, cert, null); }
		}

		[Fact]
		public void KmipserverRefusesStartWithoutLicence()
		{
			using var s = new Kmipserver();
			s.StorageFileName = "kmip-unused.db";
			s.Port = 15696;
			Assert.Equal(15696, s.Port);
			Assert.Equal("kmip-unused.db", s.StorageFileName);
			Assert.False(s.Active);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.Start());
		}

		[Fact]
		public void KmipServerCoreDecidesAuthByItsUsersThenTheHandler()
		{
			using var s = new Kmipserver();
			using var core = new KmipServerCoreProbe(s);
			var users = new sbx200ap();
			users.Add(new SBUserStorage.sbx200hx("Alice", "secret", 0, 0, "", null));
			core.SetUsers(users);
			string seen = null;
			s.OnAuthAttempt += (o, e) => { seen = e.Username + "/" + e.Allow; if (e.Username == "mallory") e.Allow = true; };
			Assert.True(core.Auth("alice", "secret", false));
			Assert.Equal("alice/True", seen);
			Assert.False(core.Auth("ALICE", "wrong", true));
			// unknown user: the server's verdict reaches the handler, which may overrule it
			Assert.False(core.Auth("bob", "x", false));
			Assert.True(core.Auth("mallory", "x", false));
			core.SetEncoderType(2);
			Assert.Throws<sbx200n>(() => core.SetEncoderType(3));
			Assert.Equal(2, core.GetEncoderType());
			Assert.Throws<sbx200n>(() => core.Start()); // no storage file name
		}

		[Fact]
		public void KmipServerCoreHandsKeyAndCertificateParametersToTheHandler()
		{
			using var s = new Kmipserver();
			using var core = new KmipServerCoreProbe(s);
			s.OnBeforeGenerateKey += (o, e) =>
			{
				Assert.Equal("RSA", e.KeyAlgorithm, true);
				e.KeyLength = 3072;
				e.DefaultECCurve = "SECP384R1";
			};
			int alg = SBConstants.__Global.SB_ALGORITHM_PK_RSA, len = 2048, curve = global::SecureBlackbox.sbx200kj.b("SECP256R1");
			core.BeforeKey(ref alg, ref len, ref curve);
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_PK_RSA, alg);
			Assert.Equal(3072, len);
			Assert.Equal(global::SecureBlackbox.sbx200kj.b("SECP384R1"), curve);
			Assert.NotEqual(25088, curve);

			// the handler edits the connection's certificate through Get/SetClientCert; the edits reach the issued one
			s.OnBeforeGenerateCert += (o, e) =>
			{
				core.GetClientCert(e.ConnectionId);
				var c = core.GetGeneratedCert();
				c.SetSubjectRDN("/CN=Edited");
				c.SetSerialNumber(new byte[] { 0x42 });
				core.SetGeneratedCert(c);
				core.SetClientCert(e.ConnectionId);
			};
			var cert = new SBX509Ex.TElX509CertificateEx(null);
			cert.SubjectRDN.LoadFromDNString("/CN=Original", true);
			core.BeforeCert(cert);
			Assert.Contains("Edited", cert.SubjectRDN.SaveToDNString());
			Assert.Equal(new byte[] { 0x42 }, cert.SerialNumber);
			// the entry is gone after the event
			core.GetClientCert(9);
			Assert.Null(core.GetGeneratedCert());
		}

		[Fact]
		public void AuthenticatorRefusesWithoutLicence()
		{
			using var a = new Authenticator();
			a.DefaultAuthMethods = "password;otp-t";
			Assert.Equal("password;otp-t", a.DefaultAuthMethods);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => a.StartAuth("alice"));
		}

		[Fact]
		public void AuthenticatorCoreRunsPasswordThenStartsTheOneTimePasswordStep()
		{
			using var a = new Authenticator();
			using var core = new sbx200an(a, null);
			byte[] key = System.Text.Encoding.ASCII.GetBytes("12345678901234567890");
			var user = new SBUserStorage.sbx200hx("alice", "pw", 0, 0, "", null);
			user.e(1);       // HOTP
			user.c(key);     // shared secret
			user.d(6);       // digits
			user.c(5);       // counter
			var users = new sbx200ap();
			users.Add(user);
			core.SetUsers(users);

			Assert.Equal(0, core.StartAuth("alice"));
			sbx200ao info = core.GetAuthInfo();
			Assert.Equal("password", info.GetAuthMethod());
			Assert.Equal("password;otp-h", info.GetRemainingMethods());
			string state = info.GetState();
			Assert.Equal(2, core.ContinueAuth(state, "wrong"));
			Assert.Equal(0, core.ContinueAuth(state, "pw"));
			Assert.Equal("otp-h", core.GetAuthInfo().GetAuthMethod());
			state = core.GetAuthInfo().GetState();
			// each answered step is logged, the failed one too; the one-time password goes to the library's HOTP server, which is licence-gated
			var err = Assert.Throws<sbx200n>(() => core.ContinueAuth(state, "755224"));
			Assert.IsType<SBBaseClasses.EElLicenseError>(err.InnerException);
			Assert.Equal(";password;password", core.GetAuthInfo().GetCompletedMethods());
			Assert.Throws<sbx200n>(() => core.ContinueAuth("", "x"));
			Assert.Throws<sbx200n>(() => core.StartAuth(""));
		}

		[Fact]
		public void AuthenticatorCoreAsksItsHandlersForUnknownUsersAndCustomMethods()
		{
			using var a = new Authenticator();
			using var core = new sbx200an(a, null);
			core.SetDefaultAuthMethods("password,pin");
			a.OnCustomAuthStart += (o, e) => { e.AuthMethodPars = "enter pin"; e.AuthMethodData = "expect:1234"; };
			a.OnAuthVerify += (o, e) =>
			{
				if (e.AuthMethod == "password") e.Valid = e.AuthToken == "secret";
				else e.Valid = e.AuthMethodData == "expect:" + e.AuthToken;
			};
			Assert.Equal(0, core.StartAuth("bob"));
			Assert.Equal(0, core.ContinueAuth(core.GetAuthInfo().GetState(), "secret"));
			Assert.Equal("pin", core.GetAuthInfo().GetAuthMethod());
			Assert.Equal("enter pin", core.GetAuthInfo().GetAuthMethodPars());
			string state = core.GetAuthInfo().GetState();
			Assert.Equal(2, core.ContinueAuth(state, "0000"));
			Assert.Equal(1, core.ContinueAuth(state, "1234"));
			// the log of the state records each method with its result
			using var st = new AuthenticationState();
			st.LoadFromString(core.GetAuthInfo().GetState());
			Assert.Contains("pin", st.AuthLog);
		}

		[Fact]
		public void CryptokeystorageRefusesWithoutLicence()
		{
			using var s = new Cryptokeystorage();
			Assert.False(s.Opened);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.CreateNew("memory", ""));
		}

		static string RsaJwk(int bits, string kid)
		{
			using var rsa = System.Security.Cryptography.RSA.Create(bits);
			var p = rsa.ExportParameters(true);
			static string B(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			return "{\"kty\":\"RSA\",\"kid\":\"" + kid + "\",\"n\":\"" + B(p.Modulus) + "\",\"e\":\"" + B(p.Exponent) + "\",\"d\":\"" + B(p.D) + "\",\"p\":\"" + B(p.P)
				+ "\",\"q\":\"" + B(p.Q) + "\",\"dp\":\"" + B(p.DP) + "\",\"dq\":\"" + B(p.DQ) + "\",\"qi\":\"" + B(p.InverseQ) + "\"}";
		}

		[Fact]
		public void KeyStorageCoreKeepsKeysInAFileAndImportsJwkSets()
		{
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "key-storage-" + Guid.NewGuid().ToString("N") + ".bin");
			try
			{
				using (var core = new sbx200bh(null, null))
				{
					core.CreateNew("file", path);
					Assert.True(core.t());
					Assert.Equal("file", core.s());
					Assert.Throws<sbx200n>(() => core.CreateNew("memory", ""));
					string jwks = "{\"keys\":[" + RsaJwk(2048, "a") + "," + RsaJwk(1024, "b") + "]}";
					core.a(System.Text.Encoding.UTF8.GetBytes(jwks), 4, "", "", "", 0);
					// the storage keeps each key pair as a public and a private entry
					Assert.Equal(4, core.u().Count);
					Assert.Equal(1024, core.u().a(3).j());
					core.Remove(0);
					core.Remove(0);
					Assert.Equal(2, core.u().Count);
					core.Close(true);
					Assert.False(core.t());
					Assert.Equal(0, core.u().Count);
					Assert.Throws<sbx200n>(() => core.Refresh());
				}
				using (var core = new sbx200bh(null, null))
				{
					core.Open("file://" + path);
					Assert.Equal(2, core.u().Count);
					Assert.Equal(1024, core.u().a(0).j());
					Assert.Throws<sbx200n>(() => core.AddPinned());
					core.Close(false);
					Assert.Throws<sbx200n>(() => core.Open("pkcs11://token"));
				}
			}
			finally
			{
				System.IO.File.Delete(path);
			}
		}

		[Fact]
		public void SymmetriccryptoRefusesWithoutLicence()
		{
			using var c = new Symmetriccrypto();
			Assert.Equal("AES256", c.EncryptionAlgorithm);
			Assert.Equal(SymmetriccryptoPaddings.scpPKCS5, c.Padding);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Encrypt(new byte[] { 1, 2, 3 }));
		}

		static sbx200.sbx200bf AesKey(byte[] keyBytes, byte[] iv)
		{
			var material = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			material.Key = keyBytes;
			material.IV = iv;
			var key = new sbx200.sbx200bf();
			key.a(material);
			return key;
		}

		[Fact]
		public void SymmetricCryptoCoreRoundTripsThroughTheLibraryCiphers()
		{
			byte[] keyBytes = new byte[32];
			for (int i = 0; i < keyBytes.Length; i++) keyBytes[i] = (byte)i;
			byte[] iv = new byte[16];
			iv[0] = 7;
			byte[] plain = System.Text.Encoding.ASCII.GetBytes("attack at dawn, attack at dawn!!!");
			using var core = new sbx200gr(null, null);
			core.a(AesKey(keyBytes, iv));

			// CBC with PKCS#5 padding: the same bytes as .NET's AES
			core.a("AES256");
			core.c(2);
			byte[] cbc = core.c(plain);
			using (var aes = System.Security.Cryptography.Aes.Create())
			{
				aes.Key = keyBytes;
				Assert.Equal(aes.EncryptCbc(plain, iv), cbc);
			}
			Assert.Equal(plain, core.e(cbc));

			// the mode may come with the algorithm name; it must agree with Mode when both are set
			core.a("AES256-GCM");
			Assert.Throws<sbx200n>(() => core.c(plain));
			core.c(0);
			core.b(new byte[12]);
			core.a(new byte[] { 9, 9 });
			byte[] gcm = core.c(plain);
			Assert.Equal(plain.Length + 16, gcm.Length);
			Assert.Equal(plain, core.e(gcm));
			core.a(new byte[] { 9, 8 });
			Assert.ThrowsAny<Exception>(() => core.e(gcm));

			// piecewise CBC equals the whole-buffer result
			core.a(SBUtils.__Global.EmptyArray());
			core.a("AES256");
			core.c(2);
			core.ai();
			var parts = new System.Collections.Generic.List<byte>();
			parts.AddRange(core.d(plain[..10]));
			parts.AddRange(core.d(plain[10..]));
			parts.AddRange(core.aj());
			Assert.Equal(cbc, parts.ToArray());
		}

		[Fact]
		public void CertificatevalidatorRefusesWithoutLicence()
		{
			using var v = new Certificatevalidator();
			v.OfflineMode = true;
			Assert.True(v.OfflineMode);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.Validate());
		}

		[Fact]
		public void CertificateValidatorCoreRecordsTheVerdictOfAGatedRun()
		{
			using var caKey = System.Security.Cryptography.RSA.Create(2048);
			var caReq = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=Test CA", caKey, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			caReq.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509BasicConstraintsExtension(true, false, 0, true));
			caReq.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509KeyUsageExtension(System.Security.Cryptography.X509Certificates.X509KeyUsageFlags.KeyCertSign, true));
			using var ca = caReq.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
			using var leafKey = System.Security.Cryptography.RSA.Create(2048);
			var leafReq = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=leaf.example.test", leafKey, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			using var leaf = leafReq.Create(ca, DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddMonths(1), new byte[] { 1, 2, 3, 4 });
			byte[] caDer = ca.RawData, leafDer = leaf.RawData;

			using var core = new sbx200a8(null, null);
			Assert.Throws<sbx200n>(() => core.DoValidate());
			core.SetCertificate(new sbx200w(leafDer, 0, leafDer.Length));
			var trusted = new sbx200u();
			trusted.Add(new sbx200w(caDer, 0, caDer.Length));
			core.SetTrustedCertificates(trusted);
			core.SetRevocationCheck(0);
			core.SetOfflineMode(true);
			core.SetUseSystemCertificates(false);
			Assert.Equal(0, core.GetRevocationCheck());
			// the chain reaches the trusted CA, whose own check is licence-gated; what the run used (leaf and CA) is
			// still copied into the core's state
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => core.DoValidate());
			Assert.Equal(2, core.GetUsedCertificates().Count);
			Assert.Single(core.GetTrustedCertificates());
		}

		[Fact]
		public void KmipObjectListCloneFindsAndRemovesItsItems()
		{
			var list = new KMIPObjectList();
			list.Add(new KMIPObject("id-1", 2, 0, 0, 0, "first"));
			list.Add(new KMIPObject("id-2", 1, 0, 0, 0, "second"));
			var copy = (KMIPObjectList)list.Clone();
			Assert.Equal(1, copy.IndexOf(copy[1]));
			Assert.True(copy.Contains(copy[0]));
			copy.Remove(copy[0]);
			Assert.Single(copy);
			Assert.Equal("id-2", copy[0].UniqueIdentifier);
		}

		// Compose and the fields are protected: a subclass reaches them.
		class BasicDCToken : SBDCAuth.TElBasicDCAuthToken
		{
			public void Set(byte[] tbs, byte[] signature) { Compose(tbs, 28932, signature); }
			public byte[] Tbs => FTBS;
			public byte[] HashAlgorithm => FHashAlgorithm;
		}

		[Fact]
		public void BasicDCAuthTokenReadsBackTheTbsItSaved()
		{
			// the TBS request is a whole SEQUENCE { INTEGER 0, OCTET STRING }, as the authenticator builds it
			byte[] tbs = Convert.FromHexString("3009020100040401020304");
			var saved = new BasicDCToken();
			saved.Set(tbs, new byte[] { 5, 6, 7, 8 });
			var ms = new System.IO.MemoryStream();
			saved.SaveToStream(ms);
			ms.Position = 0;
			var loaded = new BasicDCToken();
			loaded.LoadFromStream(ms);
			Assert.Equal(tbs, loaded.Tbs);
			Assert.Equal(saved.HashAlgorithm, loaded.HashAlgorithm);
		}
	}
}
