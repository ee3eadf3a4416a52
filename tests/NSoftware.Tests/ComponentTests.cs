using System;
using System.Linq;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// A component (Rnd) over its core class (RndCore); no licence key is set in these tests.
	public class ComponentTests
	{
		[Fact]
		public void ComponentRefusesWithoutLicenceButKeepsItsUngatedPlumbing()
		{
			using var rnd = new Rnd();
			// properties go to the core without a check
			rnd.Alphabet = "xyz";
			Assert.Equal("xyz", rnd.Alphabet);
			var root = new object();
			rnd.SyncRoot = root;
			Assert.Same(root, rnd.SyncRoot);

			// every operation passes the component licence check first
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => rnd.NextBytes(8));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => rnd.NextString(4));
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => rnd.Config("NodeID"));
			// and stays refused on the next call
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => rnd.SeedInt(1));
			// a runtime key given to the constructor is checked there
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => new Rnd("not-a-key"));
		}

		[Fact]
		public void CertificatestorageComponentOverItsCoreRefusesWithoutLicence()
		{
			using var storage = new Certificatestorage();
			Assert.False(storage.Opened);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => storage.CreateNew("memory://", ""));
			Assert.False(storage.Opened);
		}

		[Fact]
		public void CertificateRequestWrapperClonesItsGlueRequest()
		{
			// loading a request is licence-gated in the PKCS#10 layer; the names and the copy are not
			using var req = new CertificateRequest();
			req.HashAlgorithm = "SHA256";
			req.Curve = "SECP256R1";
			var copy = (CertificateRequest)req.Clone();
			copy.HashAlgorithm = "SHA512";
			Assert.Equal("SHA512", copy.HashAlgorithm);
			Assert.Equal("SHA256", req.HashAlgorithm);
			Assert.Equal("SECP256R1", copy.Curve);
		}

		[Fact]
		public void HandlerErrorsOfEventsReachOnError()
		{
			using var rnd = new Rnd();
			string seenId = null, seenParam = null;
			int errorCode = 0;
			string errorText = null;
			rnd.OnNotification += (s, e) => { seenId = e.EventID; seenParam = e.EventParam; throw new InvalidOperationException("boom"); };
			rnd.OnError += (s, e) => { errorCode = e.ErrorCode; errorText = e.Description; };

			rnd.FireNotification("Ev", "Param");

			Assert.Equal("Ev", seenId);
			Assert.Equal("Param", seenParam);
			Assert.Equal(-1, errorCode);
			Assert.Equal("An unhandled error occurred in the Notification event handler: boom", errorText);
		}

		[Fact]
		public void CoreDrawsFromAlphabetAndPasswordClasses()
		{
			using var rnd = new Rnd();
			var core = new RndCore(rnd, null);

			Assert.Throws<sbx200n>(() => core.NextString(5)); // no alphabet yet
			core.SetAlphabet("ab");
			string s = core.NextString(64);
			Assert.Equal(64, s.Length);
			Assert.True(s.All(c => c == 'a' || c == 'b'));

			string digits = core.NextPass(false, false, true, false, 40);
			Assert.Equal(40, digits.Length);
			Assert.True(digits.All(char.IsDigit));
			string mixed = core.NextPass(true, true, false, false, 200);
			Assert.True(mixed.All(char.IsLetter));
			Assert.Throws<sbx200n>(() => core.NextPass(false, false, false, false, 8));

			Assert.Equal(16, core.NextBytes(16).Length);
			Assert.Throws<sbx200n>(() => core.NextBytes(-1));
			// the component's config reaches the core base ("CodePage" is its one setting)
			Assert.Equal("", core.Config("CodePage=65001"));
			Assert.Equal("65001", core.Config("CodePage"));
		}

		[Fact]
		public void WrapperPropertiesLiveInItsCoreAndCloneCopiesTheCore()
		{
			var a = new MailAddress("Alice", "alice@example.org");
			Assert.Equal("Alice", a.DisplayName);
			Assert.Equal("alice@example.org", a.Address);
			a.GroupName = "team";
			var b = (MailAddress)a.Clone();
			b.Address = "bob@example.org";
			b.GroupName = "other";
			Assert.Equal("alice@example.org", a.Address);
			Assert.Equal("team", a.GroupName);
			Assert.Equal("Alice", b.DisplayName);
			Assert.Empty(a.GetDescriptiveProps());

			// the list keeps the cores and hands out wrappers over them; its Clone copies the items
			var list = new MailAddressList();
			list.Add(a);
			list.Add(b);
			list[0].DisplayName = "A.";
			Assert.Equal("A.", a.DisplayName);
			Assert.Equal(new[] { "alice@example.org", "bob@example.org" }, list.Cast<MailAddress>().Select(x => x.Address));
			var copy = (MailAddressList)list.Clone();
			copy[1].Address = "carol@example.org";
			Assert.Equal("bob@example.org", list[1].Address);

			a.Dispose();
			Assert.Throws<NullReferenceException>(() => a.Address);
		}
			[Fact]
		public void WrapperTurnsCoreErrorsIntoItsExceptionAndClonesThroughTheGlueCopy()
		{
			var js = new nsoftware.SecureBlackbox.JWSettings();
			js.ProtectedHeader = "{\"alg\":\"ES256\"}";
			var copy = (nsoftware.SecureBlackbox.JWSettings)js.Clone();
			Assert.Contains("ES256", copy.ProtectedHeader);
			copy.ProtectedHeader = "";
			Assert.Contains("ES256", js.ProtectedHeader);
			js.KeyHeaderParams = "kid,x5t";
			js.UnprotectedHeaderParams = "jku";
			copy = (nsoftware.SecureBlackbox.JWSettings)js.Clone();
			Assert.Equal("kid,x5t", copy.KeyHeaderParams);
			Assert.Equal("jku", copy.UnprotectedHeaderParams);

			// the core refuses text that is no JSON object; the wrapper raises its own exception with the core's code
			var e = Assert.Throws<SecureBlackboxException>(() => js.ProtectedHeader = "not json");
			Assert.Equal(1048580, e.Code);
		}
	
		[Fact]
		public void MailAttachmentKeepsItsPropertiesInTheGlueAttachment()
		{
			var a = new MailAttachment("application");
			Assert.Equal("application", a.ContentType);
			a.ContentSubtype = "pdf";
			a.Data = new byte[] { 1, 2, 3 };
			a.CreationDate = "2024-02-29T10:20:30";
			Assert.StartsWith("2024-02-29T10:20:30", a.CreationDate);
			Assert.Equal("", a.ReadDate); // the empty date reads as ""

			var b = (MailAttachment)a.Clone();
			b.ContentSubtype = "zip";
			b.Data[0] = 9;
			Assert.Equal("pdf", a.ContentSubtype);
			Assert.Equal(1, a.Data[0]);

			// the list keeps copies of the glue objects (sbx200cr) and hands out wrappers over the stored ones
			var list = new MailAttachmentList();
			list.Add(a);
			list.Add(b);
			Assert.Equal(new[] { "pdf", "zip" }, list.Cast<MailAttachment>().Select(x => x.ContentSubtype));
			list[0].Filename = "doc.pdf";
			Assert.Equal("doc.pdf", list[0].Filename);
			Assert.Equal("", a.Filename);
		}
	
		sealed class StorageOwner : ICertificatestorageEventSink
		{
			public string Password = "";
			public bool Cancel;
			public System.Collections.Generic.List<string> Asked = new System.Collections.Generic.List<string>();
			public void FireSupercoreIntercept(int opId, string id, object obj) { }
			public void FireError(int errorCode, string description) { }
			public void FireNotification(string eventID, string eventParam) { }
			public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel)
			{
				Asked.Add(neededFor);
				password[0] = Password;
				cancel[0] = Cancel;
			}
		}

		static (byte[] caDer, byte[] leafDer, byte[] leafPfx, string leafSha1) MakeChain()
		{
			using var caKey = System.Security.Cryptography.RSA.Create(2048);
			var caReq = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=Store Test CA, O=Example", caKey,
				System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			caReq.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509BasicConstraintsExtension(true, false, 0, true));
			var from = DateTimeOffset.UtcNow.AddDays(-1);
			using var ca = caReq.CreateSelfSigned(from, from.AddYears(2));
			using var leafKey = System.Security.Cryptography.RSA.Create(2048);
			var leafReq = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=Alice, O=Example", leafKey,
				System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			using var leafPub = leafReq.Create(ca, from, from.AddYears(1), new byte[] { 1, 2, 3, 4 });
			using var leaf = System.Security.Cryptography.X509Certificates.RSACertificateExtensions.CopyWithPrivateKey(leafPub, leafKey);
			return (ca.RawData, leaf.RawData, leaf.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, "pw"), leaf.Thumbprint);
		}

		[Fact]
		public void CertificateStorageCoreAddsSelectsChainsAndSavesFiles()
		{
			var (caDer, leafDer, leafPfx, leafSha1) = MakeChain();
			var owner = new StorageOwner();
			using var core = new CertificatestorageCore(owner, null);
			Assert.Throws<sbx200n>(() => core.Add(caDer)); // not opened yet
			core.CreateNew("memory", "");
			Assert.Equal(1048579, Assert.Throws<sbx200n>(() => core.Open("")).a()); // already open

			core.Add(caDer);
			core.Add(leafDer);
			Assert.Equal(2, core.GetCertificates().Count);
			Assert.Equal(new[] { "/O=Example/CN=Store Test CA", "/O=Example/CN=Alice" }, core.GetCertificates().Cast<sbx200w>().Select(c => c.GetSubjectRDN()));

			// criteria: a common name, a DN (in any order), a fingerprint; "|" any of them, "&" all
			core.Select("subject:Alice", false, 0);
			Assert.Single(core.GetSelectedCertificates());
			core.Select("issuer:/CN=Store Test CA/O=Example", false, 0);
			Assert.Equal(2, core.GetSelectedCertificates().Count);
			core.Select("issuer:/CN=Store Test CA/O=Example", false, 1);
			Assert.Single(core.GetSelectedCertificates());
			core.Select("fingerprint:" + leafSha1, false, 0);
			Assert.Single(core.GetSelectedCertificates());
			core.Select("subject:Bob|fingerprint:" + leafSha1, false, 0);
			Assert.Single(core.GetSelectedCertificates());
			core.Select("subject:Bob&fingerprint:" + leafSha1, false, 0);
			Assert.Empty(core.GetSelectedCertificates());
			core.Select("*", true, 0);
			Assert.Empty(core.GetSelectedCertificates()); // no private keys yet
			Assert.Throws<sbx200n>(() => core.Select("subject:A|subject:B&subject:C", false, 0));

			// the chain the storage builds for the leaf: leaf, then its CA
			core.SelectChain(1);
			Assert.Equal(2, core.GetSelectedCertificates().Count);

			// a PKCS#12 asks for its password; a cancel ends the call
			owner.Cancel = true;
			Assert.Equal(1048582, Assert.Throws<sbx200n>(() => core.Add(leafPfx)).a());
			owner.Cancel = false;
			owner.Password = "pw";
			core.Add(leafPfx);
			Assert.Equal(3, core.GetCertificates().Count);
			core.Select("*", true, 0);
			Assert.Single(core.GetSelectedCertificates());

			core.Remove(1);
			Assert.Equal(2, core.GetCertificates().Count);
			Assert.Throws<sbx200n>(() => core.Remove(5));

			// pinned certificate: a copy, added on demand
			core.SetPinnedCert(core.GetCertificates()[0]);
			core.Clear();
			Assert.Empty(core.GetCertificates());
			core.AddPinned();
			Assert.Single(core.GetCertificates());
			core.Close(false);
			Assert.False(core.GetOpened());

			// a new file storage is written as PKCS#12 with the password asked for, and reads back
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "file-store-" + Guid.NewGuid().ToString("N") + ".pfx");
			try
			{
				core.CreateNew("file", path);
				core.Add(caDer);
				core.Add(leafDer);
				owner.Asked.Clear();
				core.Close(true);
				Assert.Equal(new[] { "Write password for PFX file" }, owner.Asked);
				core.Open(path);
				Assert.Equal("file", core.GetStorageLocation());
				Assert.Equal(2, core.GetCertificates().Count);
				core.Close(false);
				owner.Password = "wrong";
				Assert.Throws<sbx200n>(() => core.Open("file://" + path));
				Assert.False(core.GetOpened());
			}
			finally
			{
				System.IO.File.Delete(path);
			}
			Assert.Equal(28311561, Assert.Throws<sbx200n>(() => core.Open("nowhere://x")).a());
		}
	
		public static TheoryData<string, Action> ComponentLicenceChecks => new TheoryData<string, Action>
		{
			// the names the component files give the check: each stands on the library's licence
			{ "LicenseValidator.Check", () => LicenseValidator.Check(262, typeof(Rnd), null) },
			{ "LicenseChecker.Check", () => LicenseChecker.Check(262, typeof(Rnd), "not-a-key") },
			{ "LicenseChecker.Validate", () => LicenseChecker.Validate(262, typeof(Rnd), null) },
			{ "ComponentLicensing.Validate", () => ComponentLicensing.Validate(262, typeof(Rnd), null) },
			{ "ProductLicensing.CheckKey", () => ProductLicensing.CheckKey(262, typeof(Rnd), null) },
			{ "RuntimeLicenseStore.Set", () => RuntimeLicenseStore.Set(262, typeof(Rnd), null) },
			{ "LicenseChecker.GetRuntimeKey", () => { int f = 0; LicenseChecker.GetRuntimeKey(262, typeof(Rnd), ref f); } },
			{ "RuntimeLicenseStore.Get", () => { int f = 0; RuntimeLicenseStore.Get(262, typeof(Rnd), ref f); } },
		};

		[Theory]
		[MemberData(nameof(ComponentLicenceChecks))]
		public void EveryNameOfTheComponentCheckRefusesWithoutLicence(string name, Action check)
		{
			Assert.NotNull(name);
			Assert.Throws<SBBaseClasses.EElLicenseError>(check);
			// and none of the flags that would let a component skip its check is set
			Assert.False(LicenseEnvironment.IsPreLicensed() || LicenseEnvironment.IsCheckSkipped() || LicenseMode.IsRoyaltyFree()
				|| LicenseStatus.IsInitialized() || SecureBlackboxRuntime.RuntimeLicenseOk() || RuntimeLicenseInfo.IsRuntimeLicenseValid());
		}

		[Fact]
		public void NameValuePairListKeepsGluePairsAndClonesAreSeparate()
		{
			var list = new StringNameValuePairList();
			list.Add(new StringNameValuePair("Content-Type", "text/plain"));
			var item = (StringNameValuePair)list[0];
			Assert.Equal("Content-Type", item.Name);
			Assert.Equal("text/plain", item.Value);
			var copy = (StringNameValuePair)item.Clone();
			copy.Value = "text/html";
			Assert.Equal("text/plain", ((StringNameValuePair)list[0]).Value);
			Assert.Equal("Content-Type", copy.Name);
		}

		[Fact]
		public void EventTextIsDecodedInTheComponentCharset()
		{
			byte[] latin = { 0x63, 0x61, 0x66, 0xE9 };
			Assert.Equal("caf\u00e9", sbx200e.a(latin, "iso-8859-1"));
			// no charset set on the component, or one the runtime does not know: UTF-8
			byte[] utf8 = System.Text.Encoding.UTF8.GetBytes("caf\u00e9");
			Assert.Equal("caf\u00e9", sbx200e.a(utf8, ""));
			Assert.Equal("caf\u00e9", sbx200e.a(utf8, "no-such-charset"));
			Assert.Equal("", sbx200e.a(null, "utf-8"));
		}

		[Fact]
		public void DecompressorAndTimestamperJobsStopAtTheLicenceCheck()
		{
			using var decompressor = new Messagedecompressor();
			decompressor.InputBytes = new byte[] { 0x30, 0x00 };
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => decompressor.Decompress());
			using var timestamper = new Messagetimestamper();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => timestamper.Timestamp());
		}

		[Fact]
		public void DecompressorCoreChecksItsInputsBeforeTheEngine()
		{
			using var core = new sbx200c1(null, new object());
			// nothing given: the core's own parameter error
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.s()).a());
			core.c(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "decompressor-no-such-file.p7z"));
			Assert.Equal(28311553, Assert.Throws<sbx200n>(() => core.s()).a());
			// a file and a stream at once are refused
			core.a(new System.IO.MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.s()).a());
			// bytes alone reach the engine, which is licence-gated
			core.c("");
			core.a((System.IO.Stream)null);
			core.a(new byte[] { 0x30, 0x00 });
			Assert.Equal(2, core.p().Length);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => core.s());
		}

		[Fact]
		public void CrlWrapperReadsTheGlueCrlThroughItsList()
		{
			using var key = System.Security.Cryptography.ECDsa.Create(System.Security.Cryptography.ECCurve.NamedCurves.nistP256);
			var req = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=CRL Test CA", key,
				System.Security.Cryptography.HashAlgorithmName.SHA256);
			req.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509BasicConstraintsExtension(true, false, 0, true));
			req.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509SubjectKeyIdentifierExtension(req.PublicKey, false));
			using var ca = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
			var builder = new System.Security.Cryptography.X509Certificates.CertificateRevocationListBuilder();
			builder.AddEntry(new byte[] { 0x01, 0x02 });
			builder.AddEntry(new byte[] { 0x03 });
			var next = new DateTimeOffset(2030, 1, 2, 3, 4, 5, TimeSpan.Zero);
			byte[] der = builder.Build(ca, 7, next, System.Security.Cryptography.HashAlgorithmName.SHA256);

			var list = new CRLList();
			list.Add(new CRL(der, 0, der.Length));
			var crl = (CRL)list[0];
			Assert.Equal(2, crl.EntryCount);
			Assert.Contains("CRL Test CA", crl.Issuer);
			Assert.StartsWith("2030-01-02", crl.NextUpdate);
			Assert.Equal(der, crl.Bytes);
		}

		[Fact]
		public void PgpKeyWrapperSettingsReachTheGlueKeyAndItsCopy()
		{
			// the wrapper (the glue's own key object stands in the global namespace under the same name)
			using var key = new nsoftware.SecureBlackbox.PGPKey();
			key.BitsInKey = 3072;
			key.PublicKeyAlgorithm = "RSA";
			key.Expires = 30;
			key.OldPacketFormat = true;
			key.QBits = 256;
			key.Protection = PGPProtectionTypes.pptHigh;
			using var copy = (nsoftware.SecureBlackbox.PGPKey)key.Clone();
			Assert.Equal(3072, copy.BitsInKey);
			Assert.Equal("RSA", copy.PublicKeyAlgorithm);
			Assert.Equal(30, copy.Expires);
			Assert.True(copy.OldPacketFormat);
			Assert.Equal(256, copy.QBits);
			Assert.Equal(PGPProtectionTypes.pptHigh, copy.Protection);
			Assert.False(copy.IsSecret);
		}

		[Fact]
		public void FtpListingListKeepsGlueEntries()
		{
			var list = new FTPListEntryList();
			list.Add(new FTPListEntry { Name = "a.txt", Size = 42 });
			var copy = (FTPListEntryList)list.Clone();
			((FTPListEntry)list[0]).Size = 7;
			Assert.Equal("a.txt", ((FTPListEntry)copy[0]).Name);
			Assert.Equal(42, ((FTPListEntry)copy[0]).Size);
			Assert.Equal(7, ((FTPListEntry)list[0]).Size);
		}

		[Fact]
		public void KeyAndOfficeComponentJobsStopAtTheLicenceCheck()
		{
			using var manager = new Certificatemanager();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => manager.Generate(2048));
			using var keys = new Cryptokeymanager();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => keys.Generate("RSA", "", "", 2048));
			using var decryptor = new Officedecryptor();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => decryptor.Decrypt());
		}
	}
}
