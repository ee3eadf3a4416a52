using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SecureBlackbox.Verify.CAdESVerifier;
using Xunit;

namespace NSoftware.Tests
{
	// The readable CAdES verifier (TElCAdESVerifier on the glue's CAdES base); no licence key is set. Its chain path
	// (certificate validation) is licence-gated; the signature check alone is not, so with the chain left out (the owner trusts
	// the signer, no deep time-stamp/countersignature validation) it verifies what the library's own CMS signer makes.
	public class ComponentCadesTests
	{
		private sealed class Logger : TElEventLogger
		{
			public bool Trust;
			public readonly List<string> Events = new List<string>();

			public void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain)
			{
				Events.Add("found " + IssuerRDN + " " + CertFound);
				if (Trust)
					ValidateChain[0] = false;
			}
			public void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult) { Events.Add("signature " + ValidationResult); }
			public void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails) { Events.Add("chain " + SubjectRDN); }
			public void FireCountersignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult) { }
			public void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails) { }
			public void FireTLSCertValidate(string ServerHostname, string CertificateInfo, bool[] Accept) { }
		}

		private static byte[] Sign(byte[] data, bool detached, DateTime signingTime = default)
		{
			using RSA key = RSA.Create(2048);
			var req = new CertificateRequest("CN=cades signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
			var cert = new SBX509.TElX509Certificate(null);
			cert.LoadFromBuffer(c.RawData);
			Assert.Equal(0, cert.LoadKeyFromBufferPKCS8(key.ExportPkcs8PrivateKey(), ""));
			var msg = new SBCMS.TElSignedCMSMessage();
			msg.CreateNew(data, 0, data.Length);
			msg.Detached = detached;
			var sig = msg.GetSignature(msg.AddSignature());
			sig.DigestAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
			sig.SigningOptions = sig.SigningOptions | 1 | 4; // signed attributes, content type
			if (signingTime != default)
			{
				sig.SigningTime = signingTime;
				sig.SigningOptions = sig.SigningOptions | 2; // signing time
			}
			sig.Sign(cert);
			var ms = new MemoryStream();
			msg.Save(ms);
			return ms.ToArray();
		}

		private static TElCAdESVerifier Verifier(Logger logger)
		{
			var v = new TElCAdESVerifier(logger, null);
			v.ce("DeepTimestampValidation=false");
			v.ce("DeepCountersignatureValidation=false");
			return v;
		}

		[Fact]
		public void VerifyRefusesWithoutLicenceWhenTheChainIsValidated()
		{
			byte[] der = Sign(Encoding.ASCII.GetBytes("content"), false);
			using var v = new TElCAdESVerifier(null, null);
			v.InputBytes = der;
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.Verify());
		}

		[Fact]
		public void VerifiesTheLibrarysCmsSignatureAndRefusesATamperedOne()
		{
			byte[] data = Encoding.ASCII.GetBytes("content signed for the CAdES verifier");
			byte[] der = Sign(data, false);
			var logger = new Logger { Trust = true };
			using (var v = Verifier(logger))
			{
				v.InputBytes = der;
				v.Verify();
				Assert.True(v.GetVerified());
				Assert.Equal(0, v.SignatureValidationResult);
				Assert.Equal(data, v.OutputBytes);
				Assert.Equal("SHA256", v.HashAlgorithm);
				Assert.Equal(Convert.ToHexString(SHA256.HashData(data)), v.MessageDigest);
				Assert.Single(v.Certificates);
				Assert.Contains("cades signer", v.SigningCertificate.SubjectRDN);
				Assert.Equal(new[] { "found /CN=cades signer True", "signature 0" }, logger.Events);

				int at = Array.IndexOf(der, (byte)'c', 40); // first octet of the content
				der[at] ^= 1;
				v.InputBytes = der;
				v.Verify();
				Assert.False(v.GetVerified());
				Assert.Equal(2, v.SignatureValidationResult);
			}
		}

		[Fact]
		public void VerifiesADetachedSignatureFromAStreamOfData()
		{
			byte[] data = Encoding.ASCII.GetBytes("detached content");
			byte[] der = Sign(data, true);
			using var v = Verifier(new Logger { Trust = true });
			v.InputStream = new MemoryStream(der);
			v.DataStream = new MemoryStream(data);
			v.VerifyDetached();
			Assert.Equal(0, v.SignatureValidationResult);
			v.InputStream = new MemoryStream(der); // a caller's stream is read from where it stands
			v.DataStream = new MemoryStream(Encoding.ASCII.GetBytes("other content"));
			v.VerifyDetached();
			Assert.False(v.GetVerified());
		}

		[Fact]
		public void RefusesMissingInputAndReadsNoticeNumbersBack()
		{
			using var v = new TElCAdESVerifier(null, null);
			Assert.Equal(1048578, Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => v.Verify()).a());
			v.InputFile = Path.Combine(Path.GetTempPath(), "no-such-cades-" + Guid.NewGuid().ToString("N") + ".p7s");
			Assert.Equal(28311553, Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => v.Verify()).a());
			// the notice numbers read back comma-separated, without a leading or trailing comma
			v.ce("PolicyUNNumbers=1,2,30");
			Assert.Equal("1,2,30", v.GetPolicyUNNumbers());
			using var signer = new nsoftware.SecureBlackbox.CAdESSigner(null, null);
			signer.d("1,2,30");
			Assert.Equal("1,2,30", signer.f());
		}

		[Fact]
		public void CountersigningAtATimestampedLevelAsksForATimestampServer()
		{
			using RSA key = RSA.Create(2048);
			var req = new CertificateRequest("CN=cades countersigner", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
			byte[] pfx = c.Export(X509ContentType.Pfx, "pw");
			using var signer = new nsoftware.SecureBlackbox.CAdESSigner(null, null);
			signer.a(new sbx200w(pfx, 0, pfx.Length, "pw"));
			signer.a(Sign(Encoding.ASCII.GetBytes("content"), false));
			// Countersign (not adding a signature) at level T with no TimestampServer set
			var err = Assert.Throws<nsoftware.SecureBlackbox.sbx200n>(() => signer.d(3, false));
			Assert.Equal(1048578, err.a());
		}

		[Fact]
		public void TimestampingAnExistingSignatureLeavesItsDigestAlgorithmAndSigningTime()
		{
			var signedAt = new DateTime(2024, 3, 1, 10, 0, 0);
			using var owner = new nsoftware.SecureBlackbox.Cadessigner();
			int digest = 0;
			DateTime time = default;
			owner.OnSupercoreIntercept += (sender, e) =>
			{
				if (e.Id == "CAdESSigner.BeforeUpdate.CMSSignature")
				{
					digest = ((SBCMS.TElCMSSignature)e.Obj).DigestAlgorithm;
					time = ((SBCMS.TElCMSSignature)e.Obj).SigningTime;
				}
			};
			using var signer = new nsoftware.SecureBlackbox.CAdESSigner(owner, null);
			signer.a(Sign(Encoding.ASCII.GetBytes("content"), false, signedAt));
			// another hash algorithm and no claimed signing time set on the component
			signer.HashAlgorithm = "SHA512";
			signer.TimestampServer = "virtual://";
			// the time-stamp itself fails here (nobody answers the request)
			Assert.ThrowsAny<Exception>(() => signer.b(1));
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, digest);
			Assert.Equal(signedAt, time);
		}
	}
}
