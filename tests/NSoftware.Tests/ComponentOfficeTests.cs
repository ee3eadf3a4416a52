using System;
using System.IO;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Office, ASiC and time-stamp verifier components over their glue cores (sbg1m); no licence key is set.
	public class ComponentOfficeTests
	{
		private static byte[] Seq(params byte[][] items)
		{
			var list = new SBLists.TElByteArrayList();
			foreach (var i in items)
				list.Add(i);
			return SBASN1.__Global.WriteListSequence(list);
		}

		[Fact]
		public void TimestampVerifierSplitsMessageImprints()
		{
			byte[] oid = SBConstants.__Global.GetOIDByHashAlgorithm(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
			byte[] hash = new byte[32];
			for (int i = 0; i < hash.Length; i++)
				hash[i] = (byte)i;
			byte[] imprint = Seq(Seq(SBASN1.__Global.WriteOID(oid)), SBASN1.__Global.WriteOctetString(hash));
			byte[] gotOid = null, gotHash = null;
			Assert.True(SBMessages.TElMessageTimestampVerifier.ParseMessageImprint(imprint, ref gotOid, ref gotHash));
			Assert.Equal(oid, gotOid);
			Assert.Equal(hash, gotHash);
			// an imprint without its hash value, and no imprint at all, are refused
			Assert.False(SBMessages.TElMessageTimestampVerifier.ParseMessageImprint(Seq(Seq(SBASN1.__Global.WriteOID(oid))), ref gotOid, ref gotHash));
			Assert.False(SBMessages.TElMessageTimestampVerifier.ParseMessageImprint(new byte[0], ref gotOid, ref gotHash));
		}

		[Fact]
		public void TimestampVerifierComponentAndEngineRefuseWithoutLicence()
		{
			using var v = new Messagetimestampverifier();
			v.InputBytes = new byte[] { 0x30, 0x00 };
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.Verify());
			v.DataBytes = new byte[] { 1 };
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.VerifyDetached());
			var engine = new SBMessages.TElMessageTimestampVerifier();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => engine.Verify(new MemoryStream(new byte[] { 0x30, 0x00 }), new MemoryStream()));
		}
	}
}
