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
			[Fact]
		public void OfficeQuickSignerRefusesWithoutLicenceAndItsCoreChecksItsSetup()
		{
			using (var signer = new Officequicksigner())
			{
				signer.InputBytes = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			}
			using var core = new sbx200ds(null, null);
			// no input at all, then an output file and an output stream at once: refused before a document is made
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.dk()).a());
			core.c(new byte[] { 1, 2, 3 });
			core.ah("out.docx");
			core.a(new MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.dk()).a());
			// signature types outside 0..5 fall back to 0; an empty hash name is SHA256, an unknown one is refused
			core.n(9);
			Assert.Equal(0, core.c3());
			core.ai("");
			Assert.Equal("SHA256", core.c4());
			Assert.Equal(1048580, Assert.Throws<sbx200n>(() => core.ai("NoSuchHash")).a());
			Assert.Equal("SHA256", core.c4());
		}

		[Fact]
		public void OfficeWorkStreamGoesToFileStreamOrBytes()
		{
			var work = new MemoryStream(new byte[] { 5, 6, 7 });
			work.Position = 2;
			// no file, no stream: the content is handed back
			Assert.Equal(new byte[] { 5, 6, 7 }, sbx200ki.a(work, "", null, ""));
			var output = new MemoryStream();
			Assert.Empty(sbx200ki.a(work, "", output, ""));
			Assert.Equal(new byte[] { 5, 6, 7 }, output.ToArray());
			string file = Path.Combine(Path.GetTempPath(), "sbg1m-" + Guid.NewGuid().ToString("N") + ".bin");
			try
			{
				Assert.Empty(sbx200ki.a(work, file, output, ""));
				Assert.Equal(new byte[] { 5, 6, 7 }, File.ReadAllBytes(file));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
