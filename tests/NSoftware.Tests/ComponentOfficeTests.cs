using System;
using System.IO;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// Office, ASiC and time-stamp verifier components over their glue cores; no licence key is set.
	public class ComponentOfficeTests
	{
		private static byte[] Seq(params byte[][] items)
		{
			var list = new SBLists.TElByteArrayList();
			foreach (var i in items)
				list.Add(i);
			return SBASN1.__Global.WriteListSequence(list);
		}

		// The binary-format RC4 CryptoAPI handler, driven the way the PowerPoint stream code drives it.
		private sealed class Rc4Handler : SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler
		{
			private const SBOfficeCommon.TSBOfficeBinaryDocumentType Ppt = SBOfficeCommon.TSBOfficeBinaryDocumentType.dtPowerPoint;

			public byte[] Run(bool encrypt, uint persistId, byte[] data)
			{
				MemoryStream output = new MemoryStream();
				ResetBlock(Ppt, persistId, false);
				if (encrypt)
					EncryptBlock(new MemoryStream(data), output, data.Length);
				else
					DecryptBlock(new MemoryStream(data), output, data.Length);
				return output.ToArray();
			}

			public byte[] Info()
			{
				MemoryStream info = new MemoryStream();
				SaveToStream(info, Ppt);
				return info.ToArray();
			}

			public void Info(byte[] info)
			{
				LoadFromStream(new MemoryStream(info), Ppt);
			}
		}

		[Fact]
		public void Rc4CryptoApiObjectKeyedByItsPersistIdDecryptsBack()
		{
			byte[] record = System.Text.Encoding.ASCII.GetBytes("persist object 5 of a slide deck");
			Rc4Handler writer = new Rc4Handler();
			writer.Password = "secret";
			byte[] encrypted = writer.Run(true, 5, record);

			// A reader that loads the header decrypts the object with the key of persist id 5, not of block 0.
			Rc4Handler reader = new Rc4Handler();
			reader.Info(writer.Info());
			reader.Password = "secret";
			Assert.Equal(record, reader.Run(false, 5, encrypted));
		}

		[Fact]
		public void PersistIdJustBelowAnEntryExtendsItDownwards()
		{
			SBOfficeBinaryCore.TElOfficePowerPointPersistDirectoryAtom directory = new SBOfficeBinaryCore.TElOfficePowerPointPersistDirectoryAtom();
			directory.AddPersistId(5, 500);
			directory.AddPersistId(6, 600);
			directory.AddPersistId(4, 400);
			Assert.Equal(400u, directory.GetOffsetById(4));
			Assert.Equal(500u, directory.GetOffsetById(5));
			Assert.Equal(600u, directory.GetOffsetById(6));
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
			// a work stream made of input bytes takes the saved document: writable, growable, apart from the caller's array
			byte[] input = new byte[] { 1, 2 };
			Stream fromBytes = sbx200ki.b(input);
			fromBytes.Position = 2;
			fromBytes.Write(new byte[] { 3, 4 }, 0, 2);
			fromBytes.Position = 0;
			fromBytes.WriteByte(9);
			Assert.Equal(new byte[] { 9, 2, 3, 4 }, sbx200ki.b(fromBytes));
			Assert.Equal(new byte[] { 1, 2 }, input);
			string file = Path.Combine(Path.GetTempPath(), "office-document-" + Guid.NewGuid().ToString("N") + ".bin");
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
			[Fact]
		public void OfficeStatusesMapToTheComponentsResults()
		{
			// a good signature value counts as valid even when it leaves parts unsigned (the parts have results of their own)
			Assert.Equal(0, sbx200p4.a(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts));
			Assert.Equal(2, sbx200p4.a(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidReferenceDigest));
			Assert.Equal(3, sbx200p4.a(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.NoCertificate));
			Assert.Equal(1, sbx200p4.a(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.Unknown));
			Assert.Equal(4, sbx200p4.a(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.PartIsMissing));
			Assert.Equal(2, sbx200p4.a(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.InvalidDigest));
			Assert.Equal(1, sbx200p4.a(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EntryNotSigned));
		}

		[Fact]
		public void AsicSignerRefusesWithoutLicenceAndItsCoreChecksItsSetup()
		{
			using (var signer = new Asicsigner())
			{
				signer.SourceBytes = new byte[] { 1, 2, 3 };
				signer.SourceName = "a.txt";
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			}
			using var core = new sbx200aa(null, null);
			// levels 0..22 and the three signature types only
			Assert.Equal(16777217, Assert.Throws<sbx200n>(() => core.b(23)).a());
			Assert.Equal(16777219, Assert.Throws<sbx200n>(() => core.c(0)).a());
			// source files: ',' separates too, read back with ';'
			core.a("a.txt,b.txt;c.txt");
			Assert.Equal("a.txt;b.txt;c.txt", core.g());
			core.a("");
			// XAdES takes no baseline level; a new container needs a source document
			core.c(2);
			core.b(9);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.cb()).a());
			core.c(3);
			core.b(0);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.cb()).a());
		}

		[Fact]
		public void AsicVerifierOfficeSignerAndVerifierRefuseWithoutLicence()
		{
			using (var verifier = new Asicverifier())
			{
				verifier.InputBytes = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
			}
			using (var signer = new Officesigner())
			{
				signer.InputBytes = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign());
			}
			using (var verifier = new Officeverifier())
			{
				verifier.InputBytes = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => verifier.Verify());
			}
			// the verifier core refuses a missing input before opening anything
			using var core = new sbx200ai(null, null);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.ch()).a());
		}
	}
}
