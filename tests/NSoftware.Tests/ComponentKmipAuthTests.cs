using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// KMIP, authentication and crypto-key components (sbg1q): components over their cores, no licence key is set.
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
	}
}
