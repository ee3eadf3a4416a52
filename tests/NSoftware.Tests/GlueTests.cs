using System;
using Xunit;
using CoreException = nsoftware.SecureBlackbox.sbx200n;

namespace NSoftware.Tests
{
	public class GlueTests
	{
		[Fact]
		public void CoreExceptionKeepsCodesAndWrapsForeignErrors()
		{
			var lib = new SBBaseClasses.ESecureBlackboxError(0x100004, "bad value");
			var wrapped = new CoreException(lib);
			Assert.Equal(0x100004, wrapped.a());
			Assert.Equal("bad value", wrapped.b());
			Assert.Same(lib, wrapped.InnerException);
			Assert.Equal(-1, new CoreException(new InvalidOperationException("x")).a());
			Assert.Equal(-1, new CoreException("plain").a());

			// failures turned into the core exception: library codes kept, context text first
			var e = Assert.Throws<CoreException>(() => sbx200ki.a(lib, "Server listener error"));
			Assert.Equal(0x100004, e.a());
			Assert.Equal("Server listener error: bad value", e.b());
			var core = new CoreException(5, "as is");
			Assert.Same(core, Assert.Throws<CoreException>(() => sbx200ki.a(core)));
			Assert.Equal(-1, Assert.Throws<CoreException>(() => sbx200ki.a(new System.IO.IOException("disk"))).a());

			// raisers of the glue
			e = Assert.Throws<CoreException>(() => sbx200jo.b(1048578, "No key provided"));
			Assert.Equal(1048578, e.a());
			e = Assert.Throws<CoreException>(() => sbx200jo.a(28311555, "failed: 0x{0}", new object[] { sbx200jo.a(0x1F, 5) }));
			Assert.Equal("failed: 0x0001F", e.b());

			// the glue object keeps the first error, wrapped, until cleared
			var obj = new sbx200t(null, null);
			obj.a(new InvalidOperationException("first"));
			obj.a(new CoreException(7, "second"));
			Assert.IsType<CoreException>(obj.fu());
			Assert.Equal("first", obj.fu().Message);
			obj.a((Exception)null);
			obj.a(new CoreException(7, "second"));
			Assert.Equal(7, ((CoreException)obj.fu()).a());
		}

		[Fact]
		public void SettingTextIsParsedAndWritten()
		{
			// indexed property names
			Assert.True(sbx200jo.q("MessageHeaderSubject[3]"));
			Assert.False(sbx200jo.q("Subject"));
			Assert.Equal("MessageHeaderSubject", sbx200jo.s("MessageHeaderSubject[3]"));
			Assert.Equal(3, sbx200jo.r("MessageHeaderSubject[3]"));
			Assert.Throws<CoreException>(() => sbx200jo.r("Name[x]"));

			// page lists, splits and joins
			Assert.Equal(new[] { 0, 2, 3, 4, 7 }, sbx200jo.u("0, 2-4,x,7"));
			Assert.Equal(new[] { "charset", "utf-8" }, sbx200jo.a(" charset = utf-8 ", '=', true));
			Assert.Equal("b,c", sbx200jo.a(new[] { "a", "b", "c" }, ',', 1));

			// hex both ways; bad text raises the core exception
			Assert.Equal("00FF10", sbx200jo.b(new byte[] { 0, 255, 16 }, 0, 3));
			Assert.Equal(new byte[] { 0, 255, 16 }, sbx200jo.e("00 ff10"));
			Assert.Throws<CoreException>(() => sbx200jo.e("0g"));

			// typed conversions of the setting strings and the name=value form
			Assert.Equal(new[] { 1, 2, 30 }, sbx200t.lj.akm.a("1,2,30", (int[])null));
			Assert.Equal(new[] { 9 }, sbx200t.lj.akm.a("1,z", new[] { 9 }));
			Assert.Equal("1,2,30", sbx200t.a(new[] { 1, 2, 30 }));
			Assert.False(sbx200t.lj.akm.a("No", true));
			Assert.Equal(-5L, sbx200t.a("x", -5L));
			var obj = new sbx200t(null, null);
			Assert.Equal("", obj.ce("CodePage=65001"));
			Assert.Equal(65001, obj.CodePage);
			Assert.Equal("65001", obj.ce(" CodePage "));
			Assert.Throws<CoreException>(() => obj.ce("Nope"));

			// dates: empty time gives empty text, ISO text round-trips
			Assert.Equal("", sbx200jo.d(sbx200jo.g()));
			var t = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
			Assert.Equal(t, sbx200jo.w(sbx200jo.d(t)));
		}

		[Fact]
		public void TypedListsHoldCopies()
		{
			// the attachment list of the mail model: items are stored as copies made through i()/j()
			var list = new global::SecureBlackbox.sbx200cr();
			var original = new sbx200id(true) { ID = "logo", Data = new byte[] { 1, 2, 3 } };
			original.CreationDate = "2024-05-06T07:08:09Z";
			list.Add(original);
			original.ID = "changed";
			original.Data[0] = 9;
			sbx200id stored = list[0];
			Assert.NotSame(original, stored);
			Assert.Equal("logo", stored.ID);
			Assert.Equal(new byte[] { 1, 2, 3 }, stored.Data);
			Assert.True(stored.e());
			Assert.Equal("2024-05-06T07:08:09Z", stored.CreationDate);
			Assert.Equal("", stored.ReadDate);

			// growing makes fresh items through the list's factory; a list copy copies the items
			list.Count = 3;
			Assert.Equal(-1, list[2].Size);
			Assert.False(list[2].e());
			var copy = (global::SecureBlackbox.sbx200cr)list.k();
			Assert.Equal(3, copy.Count);
			Assert.NotSame(list[0], copy[0]);
			Assert.Equal("logo", copy[0].ID);

			// an item that is not a glue object cannot be copied; Assign of another class raises; the base class has
			// no create-new of its own
			list.d(new object());
			Assert.Throws<CoreException>(() => new global::SecureBlackbox.sbx200cr().c(list));
			Assert.Throws<CoreException>(() => new sbx200id().j(new sbx200hl()));
			Assert.Throws<CoreException>(() => new sbx200hl().ex());
		}

		[Fact]
		public void CertificateObjectLoadsAndAnswersFields()
		{
			// a CA certificate with SKI, CRL distribution points and an OCSP location, made by System.Security.Cryptography
			using var rsa = System.Security.Cryptography.RSA.Create(2048);
			var req = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=Glue Test CA, O=Example",
				rsa, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			req.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509BasicConstraintsExtension(true, false, 0, true));
			var ski = new System.Security.Cryptography.X509Certificates.X509SubjectKeyIdentifierExtension(req.PublicKey, false);
			req.CertificateExtensions.Add(ski);
			req.CertificateExtensions.Add(System.Security.Cryptography.X509Certificates.CertificateRevocationListBuilder.BuildCrlDistributionPointExtension(
				new[] { "http://crl.example/a.crl", "http://crl.example/b.crl" }));
			req.CertificateExtensions.Add(new System.Security.Cryptography.X509Certificates.X509AuthorityInformationAccessExtension(
				new[] { "http://ocsp.example" }, new[] { "http://ca.example/ca.cer" }));
			var from = new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero);
			using var made = req.CreateSelfSigned(from, from.AddYears(2));
			byte[] der = made.RawData;

			var cert = new sbx200w(der, 0, der.Length);
			Assert.Equal(der, cert.GetBytes());
			Assert.Contains("Glue Test CA", cert.SubjectRDN);
			Assert.Equal(cert.SubjectRDN, cert.IssuerRDN);
			Assert.True(cert.GetSelfSigned());
			Assert.True(cert.GetCA());
			Assert.Equal(made.SerialNumberBytes.ToArray(), cert.SerialNumber);
			Assert.Equal(Convert.FromHexString(ski.SubjectKeyIdentifier), cert.SubjectKeyID);
			Assert.Equal(made.GetCertHash(), cert.GetFingerprint());
			Assert.Equal(2048, cert.KeyBits);
			Assert.Equal("http://crl.example/a.crl|http://crl.example/b.crl", cert.GetCRLDistributionPoints());
			Assert.Equal("http://ocsp.example", cert.GetOCSPLocations());
			Assert.Equal(from.UtcDateTime, sbx200jo.w(cert.GetValidFrom()));
			Assert.False(cert.GetPrivateKeyExists());
			Assert.Equal(new byte[0], cert.GetCAKeyID());
			// names through the algorithm table
			Assert.Equal("rsaEncryption", cert.KeyAlgorithm);
			Assert.Equal("sha256WithRSAEncryption", cert.GetSigAlgorithm());
			Assert.Equal("Glue Test CA", cert.GetSubject());

			// with its key from a password-protected PKCS#12; the copy keeps key and fields
			byte[] pfx = made.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, "pw");
			var withKey = new sbx200w(pfx, 0, pfx.Length, "pw");
			Assert.True(withKey.GetPrivateKeyExists());
			var copy = (sbx200w)withKey.ex();
			Assert.NotSame(withKey.NativeCertificate, copy.NativeCertificate);
			Assert.True(copy.GetPrivateKeyExists());
			Assert.Equal(der, copy.GetBytes());
			copy.j(copy);
			Assert.Equal(der, copy.GetBytes());

			// extension setters: "|" lists in, the same lists out; empty drops the extension
			var fresh = new sbx200w();
			fresh.SetPolicyIDs("1.2.3.4|2.5.29.32.0");
			fresh.SetCRLDistributionPoints("http://x/1.crl|http://x/2.crl");
			fresh.SetOCSPLocations("http://o1|http://o2");
			fresh.SetCA(true);
			Assert.Equal("1.2.3.4|2.5.29.32.0", fresh.GetPolicyIDs());
			Assert.Equal("http://x/1.crl|http://x/2.crl", fresh.GetCRLDistributionPoints());
			Assert.Equal("http://o1|http://o2", fresh.GetOCSPLocations());
			Assert.True(fresh.GetCA());
			fresh.SetPolicyIDs("");
			fresh.SetCA(false);
			Assert.Equal("", fresh.GetPolicyIDs());
			Assert.False(fresh.GetCA());

			// a PKCS#12 the password doesn't open raises the core exception with the loader's code
			Assert.NotEqual(0, Assert.Throws<CoreException>(() => new sbx200w(pfx, 0, pfx.Length, "wrong")).a());
		}

		[Fact]
		public void TimestampOptionsAndNameTables()
		{
			// options of a virtual time-stamp address: query pairs, names ignoring case, URL-decoded values, defaults
			var options = new sbx200sg();
			options.a("virtual://tsa/x?ReqPolicy=1.2.3.4&halg=SHA%2D256;includecerts=true#frag");
			Assert.Equal("1.2.3.4", options.a("reqpolicy", ""));
			Assert.Equal("SHA-256", options.a("halg", ""));
			Assert.Equal("true", options.a("includecerts", ""));
			Assert.Equal("none", options.a("hashonly", "none"));
			options.a("virtual://tsa");
			Assert.Equal("", options.a("halg", ""));

			// name tables: every curve has the library's code (the NIST names share the SEC curves'), the algorithm
			// names with a library code have distinct codes
			Assert.Equal(sbx200sh.c.Length, sbx200sh.b.Length);
			Assert.DoesNotContain(25088, sbx200sh.b);
			Assert.Equal(sbx200sh.b[Array.IndexOf(sbx200sh.c, "SECP256R1")], sbx200sh.b[Array.IndexOf(sbx200sh.c, "NISTP256")]);
			Assert.Equal(82, sbx200sh.f.Length);
			var known = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(sbx200sh.e, x => x != SBConstants.__Global.SB_CERT_ALGORITHM_ID_UNKNOWN));
			Assert.Equal(known.Length, System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(known)));
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_PKA_RSA_SHA256, sbx200sh.e[Array.IndexOf(sbx200sh.f, "sha256WithRSAEncryption")]);

			// archive encryption names <-> ZIP strong-encryption IDs, WinZip AES key sizes
			Assert.Equal(0x6610u, sbx200kf.a("aes256"));
			Assert.Equal(0x6603u, sbx200kf.a("3DES"));
			Assert.Equal(0xFFFFu, sbx200kf.a("Serpent"));
			Assert.Equal("3DES", sbx200kf.b(0x6609u));
			Assert.Equal("", sbx200kf.b(0x1234u));
			Assert.Equal(256u, sbx200kf.a(sbx200kf.a("AES256")));
			Assert.Equal(192u, sbx200kf.a(sbx200kf.a("AES192")));
		}

		[Fact]
		public void FileTimestampClientHandsRequestToHandler()
		{
			byte[] hash = System.Security.Cryptography.SHA256.HashData(new byte[] { 1, 2, 3 });
			var client = new SBTSPClient.TElFileTSPClient();
			client.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			int server = 0, failure = 0;
			byte[] reply = null;
			// no handler: not configured
			Assert.Equal(83971, client.Timestamp(hash, ref server, ref failure, ref reply));

			byte[] seen = null;
			client.OnTimestampNeeded += (object sender, System.IO.Stream request, System.IO.Stream response, ref bool ok) =>
			{
				seen = new byte[request.Length];
				request.Read(seen, 0, seen.Length);
				ok = false;
			};
			// hash only: the handler gets the hash itself; a handler that fails ends the request
			client.HashOnlyNeeded = true;
			Assert.Equal(83970, client.Timestamp(hash, ref server, ref failure, ref reply));
			Assert.Equal(hash, seen);
			// otherwise an RFC 3161 request (a DER SEQUENCE holding the hash)
			client.HashOnlyNeeded = false;
			client.RequestFormat = 1;
			Assert.Equal(83970, client.Timestamp(hash, ref server, ref failure, ref reply));
			Assert.Equal(0x30, seen[0]);
			Assert.True(seen.Length > hash.Length);
		}

		[Fact]
		public void SshInfoAsksLiveConnectionAndKeepsVersionRule()
		{
			var info = new sbx200fy();
			info.a(1);
			info.OnChanged += (object o, ref long sent, ref long received, ref string reason) => { sent = 10; received = 5; reason = "closed"; };
			Assert.Equal(10, info.TotalBytesSent);
			Assert.Equal(5, info.TotalBytesReceived);
			Assert.Equal("closed", info.CloseReason);
			Assert.Equal(2, info.Version);
			info.Version = 1;
			var e = Assert.Throws<CoreException>(() => info.Version = 3);
			Assert.Equal(1048580, e.a());
			var copy = (sbx200fy)info.ex();
			Assert.Equal(1, copy.Version);
			Assert.Equal(info.EncryptionAlgorithmOutbound, copy.EncryptionAlgorithmOutbound);
			Assert.NotEqual("", copy.EncryptionAlgorithmOutbound);
			Assert.Equal(10, copy.TotalBytesSent);
		}

		[Fact]
		public void FtpListEntryClampsCodesAndKeepsDateText()
		{
			var when = new DateTime(2024, 3, 5, 10, 20, 30);
			var e = new sbx200bw("a.txt", "/d/a.txt", 12, 7, when, 2, "raw");
			Assert.Equal(0, e.FileType);
			Assert.Equal(2, e.EntryFormat);
			Assert.Equal(when, sbx200jo.w(e.FileDate));
			Assert.Equal(6, new sbx200bw("d", "/d", 0, 6, when, 4, "").FileType);
			Assert.Equal(0, new sbx200bw("d", "/d", 0, 6, when, 4, "").EntryFormat);
			var copy = (sbx200bw)e.ex();
			Assert.Equal("/d/a.txt", copy.Path);
			Assert.Equal(e.FileDate, copy.FileDate);
		}

		[Fact]
		public void CryptoKeyNamesItsMaterialAndCopiesIt()
		{
			var key = new sbx200.sbx200bf();
			key.a("Blowfish");
			Assert.Equal("Blowfish", key.g());
			var sym = new SBSymmetricCrypto.TElSymmetricKeyMaterial(28677, (SBCryptoProv.TElCustomCryptoProvider)null);
			sym.Key = new byte[16];
			key.a(sym);
			key.ID = new byte[] { 9 };
			Assert.Equal("AES128", key.g());
			Assert.True(key.Symmetric);
			Assert.Equal(new byte[16], key.Key);
			Assert.Equal(0x2900001, Assert.Throws<CoreException>(() => { key.a("DES"); }).a());
			Assert.Equal(0x100002, Assert.Throws<CoreException>(() => { key.d(new byte[] { 1 }); }).a());
			var copy = (sbx200.sbx200bf)key.ex();
			Assert.NotSame(key.NativeKey, copy.NativeKey);
			Assert.Equal(new byte[] { 9 }, copy.ID);
			Assert.Equal(key.Key, copy.Key);
		}

		[Fact]
		public void PgpSecretKeyS2KHashAndKeyManagerImportRules()
		{
			// the S2K hash: the next protection's hash while unprotected, then the one of the S2K in the packet
			var key = new SBPGPKeys.TElPGPSecretSubkey();
			key.Generate("", 1024, 1, false, 0);
			Assert.Equal(SBPGPConstants.__Global.SB_PGP_ALGORITHM_MD_SHA1, key.HashAlgorithm);
			key.HashAlgorithm = 10;
			Assert.Equal(10, key.HashAlgorithm);
			key.ChangePassphrase("pw", SBPGPConstants.TSBPGPProtectionType.ptHigh);
			key.HashAlgorithm = 8;
			Assert.Equal(10, key.HashAlgorithm);
			key.ChangeProtection("pw2", SBPGPConstants.TSBPGPProtectionType.ptNormal, 9, 8);
			Assert.Equal(8, key.HashAlgorithm);

			// import from a file: no name is a parameter error; reading key data stops at the licence check, not
			// taken for bad data
			var manager = new sbx200ek(null, null);
			Assert.Equal(0x100001, Assert.Throws<CoreException>(() => manager.e("")).a());
			string path = System.IO.Path.GetTempFileName();
			try
			{
				System.IO.File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => manager.e(path));
				Assert.Null(manager.Key);
			}
			finally
			{
				System.IO.File.Delete(path);
			}
		}

		[Fact]
		public void ServerTlsSettingsApplySuitesAndCurvesByName()
		{
			string[] suites = SBSSLConstants.__Global.SSLCipherSuiteNames;
			string[] curves = SBSSLConstants.__Global.SSLEllipticCurvesNames;
			var settings = new sbx200m2();
			settings.Ciphersuites = "-all," + suites[20] + ";+" + suites[10].ToLowerInvariant();
			settings.ECCurves = "-all;" + curves[2];

			var server = new SBSSLServer.TElSSLServer();
			settings.a(server);
			var tls = (SBSSLCommon.TElSSLClass)server;
			Assert.True(tls[(short)20] && tls[(short)10]);
			Assert.False(tls[(short)5]);
			// list order gives the priorities
			Assert.Equal(10000, server.get_CipherSuitePriorities(20));
			Assert.Equal(9999, server.get_CipherSuitePriorities(10));
			Assert.True(server[3]);
			Assert.False(server[4]);
			Assert.Equal(settings.w(), server.Versions);

			var simple = new SBSSLServer.TElSimpleSSLServer();
			settings.a(simple);
			Assert.True(simple[(short)10] && !simple[(short)5]);
			Assert.True(simple.get_ECCurves(3) && !simple.get_ECCurves(4));

			var copy = Assert.IsType<sbx200m2>(settings.ex());
			Assert.Equal(settings.Ciphersuites, copy.Ciphersuites);
		}

		[Fact]
		public void ComponentLicenceCheckRefusesWithoutKey()
		{
			nsoftware.SecureBlackbox.sbx200f.a();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => nsoftware.SecureBlackbox.sbx200c.a(274, typeof(GlueTests), (string)null));
			int dummy = 0;
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => nsoftware.SecureBlackbox.sbx200c.a(274, typeof(GlueTests), ref dummy));
			// a runtime key that the library's processing does not accept leaves the check refusing
			nsoftware.SecureBlackbox.sbx200f.a("00112233");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => nsoftware.SecureBlackbox.sbx200c.a(274, typeof(GlueTests), "00112233"));
		}

		[Fact]
		public void UserAccountListOwnsAccountsAndReportsChanges()
		{
			var list = new sbx200ap();
			var log = new System.Collections.Generic.List<string>();
			list.OnChanged += (sender, index, name, kind) => log.Add(kind + ":" + index + ":" + name);
			list.UseChangedEvent = true;
			list.UniqueUsernames = true;
			list.Add(new SBUserStorage.sbx200hx("alice", "pw", 0, 0, "/", null));
			list.Add(new SBUserStorage.sbx200hx("bob", "pw", 0, 0, "/", null));
			// duplicate names (case-insensitive) are refused, the list stays as it was
			Assert.Equal(1048580, Assert.Throws<CoreException>(() => list.Add(new SBUserStorage.sbx200hx("ALICE", "x", 0, 0, "/", null))).a());
			Assert.Equal(2, list.Count);
			Assert.Equal(1, list.a("BOB"));
			Assert.Equal(-1, list.a("carol"));
			// a held account reports its own changes through the list, and asks it before a rename
			list.a(0).b("new");
			list.CanChangeName = false;
			Assert.Throws<CoreException>(() => list.a(1).a("robert"));
			list.RemoveAt(1);
			Assert.Equal(new[] { "1:0:", "1:1:", "3:-1:alice", "2:-1:bob" }, log.ToArray());
			var copy = new sbx200ap();
			copy.c(list);
			var copyLog = new System.Collections.Generic.List<string>();
			copy.OnChanged += (sender, index, name, kind) => copyLog.Add(kind + ":" + (sender is SBUserStorage.sbx200hx));
			copy.UseChangedEvent = true;
			copy.a(0).b("again");
			Assert.Equal(new[] { "3:True" }, copyLog.ToArray());
		}

		[Fact]
		public void NameValueListAndSingleAddressParser()
		{
			var pairs = new sbx200b6();
			pairs.a("Content-Type", "text/plain");
			pairs.a("X-Tag", "one");
			pairs.a("x-tag", "two");
			Assert.Equal("one", pairs.a("X-TAG"));
			Assert.Equal("", pairs.a("Missing"));
			Assert.Equal("text/plain", pairs.a(0).Value);

			var parser = new sbx200pr();
			Assert.True(parser.a("John Doe <john@example.com>"));
			Assert.Equal("John Doe", parser.Alias);
			Assert.Equal("john@example.com", parser.Address);
			Assert.False(parser.a("a@example.com, b@example.com"));
		}
	}
}
