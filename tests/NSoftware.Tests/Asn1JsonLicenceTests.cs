using System;
using Xunit;
using SBASN1Tree;

namespace NSoftware.Tests
{
	public class Asn1JsonLicenceTests
	{
		[Fact]
		public void AsnTreeWritesDerAndReadsItBack()
		{
			TElASN1ConstrainedTag seq = TElASN1ConstrainedTag.CreateInstance();
			seq.TagId = 0x30;
			seq.AddSimpleField(0x02, new byte[] { 0x01, 0x00 });
			TElASN1ConstrainedTag inner = (TElASN1ConstrainedTag)seq.GetField(seq.AddField(true));
			inner.TagId = 0x30;
			inner.AddSimpleField(0x06, SBStrUtils.__Global.StrToOID("1.2.840.113549.1.1.11"));
			seq.AddSimpleField(0x04, new byte[200]);
			byte[] der = null;
			int size = 0;
			seq.SaveToBuffer(ref der, ref size);
			Assert.True(seq.SaveToBuffer(ref der, ref size));
			Assert.Equal(new byte[] { 0x30, 0x81, 0xDC, 0x02, 0x02, 0x01, 0x00, 0x30, 0x0B, 0x06, 0x09 }, SBUtils.__Global.CloneArray(der, 0, 11));
			Assert.Equal(223, size);

			TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
			Assert.True(root.LoadFromBuffer(der));
			Assert.Equal(1, root.Count);
			TElASN1CustomTag top = root.GetField(0);
			Assert.True(top.CheckType(0x30, true));
			Assert.Equal(3, top.Count);
			Assert.Equal(256, SBASN1Tree.__Global.ASN1ReadInteger(top.GetField(0)));
			Assert.Equal("1.2.840.113549.1.1.11", SBStrUtils.__Global.OIDToStr(top.GetField(1).GetField(0).Content));
			Assert.Equal(200, top.GetField(2).Content.Length);
		}

		[Fact]
		public void AsnTreeReadsIndefiniteLengthAndRejectsTruncation()
		{
			// SEQUENCE (indefinite) { INTEGER 5, SEQUENCE { NULL } } EOC
			byte[] ber = { 0x30, 0x80, 0x02, 0x01, 0x05, 0x30, 0x02, 0x05, 0x00, 0x00, 0x00 };
			TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
			Assert.True(root.LoadFromBuffer(ber));
			TElASN1CustomTag top = root.GetField(0);
			Assert.True(top.UndefSize);
			Assert.Equal(2, top.Count);
			Assert.Equal(5, SBASN1Tree.__Global.ASN1ReadInteger(top.GetField(0)));
			Assert.True(top.GetField(1).GetField(0).CheckType(0x05, false));

			TElASN1ConstrainedTag bad = TElASN1ConstrainedTag.CreateInstance();
			Assert.False(bad.LoadFromBuffer(new byte[] { 0x30, 0x05, 0x02, 0x01 }));
		}

		[Fact]
		public void SequenceWriterTakesContentsOver64KiB()
		{
			byte[] item = SBASN1.__Global.WriteOctetString(new byte[40000]);
			byte[] seq = SBASN1.__Global.WriteArraySequence(new byte[][] { item, item });
			int body = 2 * item.Length;
			Assert.Equal(new byte[] { 0x30, 0x83, 0x01, (byte)(body >> 8), (byte)body }, SBUtils.__Global.CloneArray(seq, 0, 5));
			Assert.Equal(5 + body, seq.Length);

			TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
			Assert.True(root.LoadFromBuffer(seq));
			Assert.Equal(2, root.GetField(0).Count);
			Assert.Equal(40000, root.GetField(0).GetField(1).Content.Length);
		}

		[Fact]
		public void JsonParsesAndSerializes()
		{
			SBJSON.TElJsonObject o = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(" {\"email\":\"a\\\"b@x.org\", \"n\": -12, \"ok\": true, \"list\": [1, {\"k\": null}], \"u\":\"\\u00e9\"} ");
			Assert.Equal("a\"b@x.org", o.GetStringValue("email"));
			Assert.Equal(-12, o.GetIntegerValue("n", 0));
			Assert.True(o.GetBooleanValue("ok", false));
			Assert.Equal("", o.GetStringValue("missing"));
			Assert.Equal(2, o.GetArray("list").Length);
			Assert.True(o.GetArray("list").GetObject(1).IsNullValue("k"));
			Assert.Equal("\u00e9", o.GetStringValue("u"));
			o.SetStringValue("tab", "x\ty");
			o.DeleteValue("list");
			Assert.Equal("{\"email\":\"a\\\"b@x.org\",\"n\":-12,\"ok\":true,\"u\":\"\u00e9\",\"tab\":\"x\\ty\"}", o.Write());
			Assert.Throws<SBJSON.EElJsonError>(() => SBJSON.TElJsonEntity.Read("{\"a\":1,}"));
			Assert.Throws<SBJSON.EElJsonError>(() => SBJSON.TElJsonEntity.Read("[1, 2"));
		}

		[Fact]
		public void GatedCallIsRefusedWithoutAValidKey()
		{
			SBUtils.__Global.SetLicenseKey("");
			Assert.False(SBUtils.__Global.SwSLicenseKeySet());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => SBUtils.__Global.CheckLicenseKey());
			Assert.False(SBUtils.__Global.SwSPackageIncluded(6));
			// a key the processing units do not accept leaves no key set
			SBUtils.__Global.SetLicenseKey("0123456789ABCDEF0123456789ABCDEF0123456789ABCDEF");
			Assert.False(SBUtils.__Global.SwSLicenseKeySet());
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => SBUtils.__Global.CheckLicenseKey());
			Assert.Equal(0u, SBUtils.__Global.GetTimeLen());
		}

		[Fact]
		public void IntegerWriterGivesTwosComplementForNegativeNumbers()
		{
			Assert.Equal(new byte[] { 0x02, 0x01, 0xFF }, SBASN1.__Global.WriteInteger(-1));
			Assert.Equal(new byte[] { 0x02, 0x01, 0x80 }, SBASN1.__Global.WriteInteger(-128));
			Assert.Equal(new byte[] { 0x02, 0x02, 0xFF, 0x7F }, SBASN1.__Global.WriteInteger(-129));
			Assert.Equal(new byte[] { 0x02, 0x04, 0x80, 0x00, 0x00, 0x00 }, SBASN1.__Global.WriteInteger(int.MinValue));
			Assert.Equal(new byte[] { 0x02, 0x02, 0x00, 0x80 }, SBASN1.__Global.WriteInteger(128));
		}
	}
}
