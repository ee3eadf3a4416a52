using System;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	public class CoreConversionTests
	{
		[Fact]
		public void OidTextAndDerAgreeWithTheStandardEncoding()
		{
			// sha256WithRSAEncryption, X.690 8.19: 1.2.840.113549.1.1.11
			byte[] der = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B };
			Assert.Equal(der, SBStrUtils.__Global.StrToOID("1.2.840.113549.1.1.11"));
			Assert.Equal("1.2.840.113549.1.1.11", SBStrUtils.__Global.OIDToStr(der));
			Assert.Equal(der, (byte[])SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION);
			// a joint-iso arc above 80 in the first octet (2.999.3 -> 88 37 03)
			Assert.Equal(new byte[] { 0x88, 0x37, 0x03 }, SBStrUtils.__Global.StrToOID("2.999.3"));
			Assert.Equal("2.999.3", SBStrUtils.__Global.OIDToStr(new byte[] { 0x88, 0x37, 0x03 }));
			Assert.Empty(SBStrUtils.__Global.StrToOID("1.2.x"));
		}

		[Fact]
		public void ErrorMessagesFillBothPlaceholderFormsAndKeepOtherBraces()
		{
			Assert.Equal("Unsupported algorithm (X)", new SBBaseClasses.ESecureBlackboxError(1, "Unsupported algorithm ({0})", "X").Message);
			Assert.Equal("error 7 in {a}", new SBBaseClasses.ESecureBlackboxError(1, "error %d in {a}", 7).Message);
		}

		[Fact]
		public void AlgorithmsMapToTheirOidsAndBack()
		{
			byte[] oid = SBConstants.__Global.GetOIDByAlgorithm(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
			Assert.Equal("2.16.840.1.101.3.4.2.1", SBStrUtils.__Global.OIDToStr(oid));
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.GetHashAlgorithmByOID(oid));
			int sig = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(SBConstants.__Global.SB_ALGORITHM_PK_RSA, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
			Assert.Equal("1.2.840.113549.1.1.11", SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDBySigAlgorithm(sig)));
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(sig));
			Assert.Equal(SBConstants.__Global.SB_ALGORITHM_UNKNOWN, SBConstants.__Global.GetAlgorithmByOID(new byte[] { 0x2A, 0x03 }, false));
		}

		[Fact]
		public void Base64AndHexRoundTripAndRejectBadInput()
		{
			byte[] data = Encoding.ASCII.GetBytes("any carnal pleas");
			string b64 = SBEncoding.__Global.Base64EncodeArray(data, false);
			Assert.Equal("YW55IGNhcm5hbCBwbGVhcw==", b64);
			Assert.Equal(data, SBEncoding.__Global.Base64DecodeArray(b64));
			Assert.Equal(data, SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(SBEncoding.__Global.Base64ToBase64Url(b64))));
			byte[] outBuf = new byte[64];
			int outSize = outBuf.Length;
			Assert.NotEqual(SBEncoding.TSBEncodingResult.erSuccess, SBEncoding.__Global.Base64Decode(Encoding.ASCII.GetBytes("YW5*"), ref outBuf, ref outSize));
			// wrapped lines: 64 characters, CRLF
			string wrapped = SBEncoding.__Global.Base64EncodeArray(new byte[60], true);
			Assert.Equal(64, wrapped.IndexOf("\r\n"));
			// two-pass finalisation as its callers make it: a size query keeps the tail for the real call
			SBEncoding.TSBBase64Context ctx = new SBEncoding.TSBBase64Context();
			SBEncoding.__Global.B64InitializeEncoding(ref ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			outSize = 0;
			SBEncoding.__Global.B64Encode(ref ctx, data, 0, data.Length, ref outBuf, 0, ref outSize);
			int tail = 0;
			SBEncoding.__Global.B64FinalizeEncoding(ref ctx, ref outBuf, outSize, ref tail);
			Assert.Equal(4, tail);
			SBEncoding.__Global.B64FinalizeEncoding(ref ctx, ref outBuf, outSize, ref tail);
			Assert.Equal(b64, Encoding.ASCII.GetString(outBuf, 0, outSize + tail));
			Assert.Equal("00FF10", SBUtils.__Global.BinaryToString(new byte[] { 0x00, 0xFF, 0x10 }));
			Assert.Equal("a%20b%2Fc%C3%A9", SBEncoding.__Global.URLEncode("a b/c\u00e9"));
			Assert.Equal("a b/c\u00e9", SBEncoding.__Global.URLDecode("a+b%2Fc%C3%A9", true));
		}

		[Fact]
		public void AsnTimesReadAsUtc()
		{
			Assert.Equal(new DateTime(2049, 12, 31, 23, 59, 59, DateTimeKind.Utc), SBUtils.__Global.UTCTimeToDateTime("491231235959Z", false));
			Assert.Equal(new DateTime(1950, 1, 1, 0, 0, 0, DateTimeKind.Utc), SBUtils.__Global.UTCTimeToDateTime("500101000000Z", false));
			Assert.Equal(new DateTime(2023, 3, 20, 8, 6, 46, DateTimeKind.Utc), SBUtils.__Global.GeneralizedTimeToDateTime("20230320100646+0200"));
			Assert.Equal("20230320100646Z", SBUtils.__Global.DateTimeToGeneralizedTime(new DateTime(2023, 3, 20, 10, 6, 46)));
		}

		[Fact]
		public void UnicodeCharsetsConvertSurrogatePairsBothWays()
		{
			string t = "a\u00e9\u20ac\U0001F600z";
			byte[] d;
			new SBChSConv.TPlConverter("utf-16", "utf-8").Convert(Encoding.Unicode.GetBytes(t), out d, 0);
			Assert.Equal(Encoding.UTF8.GetBytes(t), d);
			new SBChSConv.TPlConverter("UTF-8", "utf-16be").Convert(Encoding.UTF8.GetBytes(t), out d, 0);
			Assert.Equal(Encoding.BigEndianUnicode.GetBytes(t), d);
		}

		[Fact]
		public void ImapMailboxNamesUseModifiedUtf7ByName()
		{
			// RFC 3501 5.1.3 example; the IMAP client makes these two converters by name.
			string name = "~peter/mail/\u53f0\u5317/\u65e5\u672c\u8a9e";
			byte[] wire = Encoding.ASCII.GetBytes("~peter/mail/&U,BTFw-/&ZeVnLIqe-");
			string s;
			new SBChSConv.TPlConverter("imap4-utf-7", "utf-16").ConvertToUnicode(wire, out s, 0);
			Assert.Equal(name, s);
			byte[] d;
			new SBChSConv.TPlConverter("utf-16", "imap4-utf-7").ConvertFromUnicode("a&b\u00e4", out d, 0);
			new SBChSConv.TPlConverter("imap4-utf-7", "utf-16").ConvertToUnicode(d, out s, 0);
			Assert.Equal("a&b\u00e4", s);
		}

		[Fact]
		public void XmlReadsUtf8AndUtf16ThroughTheCharsetBufferDecoders()
		{
			var doc = new SBXMLCore.TElXMLDOMDocument();
			doc.LoadFromStream(new System.IO.MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><d a=\"\u00e9\u20ac\U0001F600\"/>")));
			Assert.Equal("\u00e9\u20ac\U0001F600", doc.DocumentElement.GetAttribute("a"));
			byte[] le = Encoding.Unicode.GetBytes("\uFEFF<?xml version=\"1.0\" encoding=\"UTF-16\"?><d a=\"\U0001F600\"/>");
			doc = new SBXMLCore.TElXMLDOMDocument();
			doc.LoadFromStream(new System.IO.MemoryStream(le));
			Assert.Equal("\U0001F600", doc.DocumentElement.GetAttribute("a"));
			// an overlong form of '/' (C0 AF) is not UTF-8
			byte[] bad = Encoding.ASCII.GetBytes("<d a=\"xx\"/>");
			bad[7] = 0xC0; bad[8] = 0xAF;
			doc = new SBXMLCore.TElXMLDOMDocument();
			Assert.Throws<SBXMLDefs.EElXMLEncodingError>(() => doc.LoadFromStream(new System.IO.MemoryStream(bad)));
		}

		[Fact]
		public void StringListSortsWithItsObjectsFindsTheLastMatchAndCopiesDeeply()
		{
			var list = new SBStringList.TElStringList();
			list.AddObject("b", 1);
			list.AddObject("a", 2);
			list.AddObject("b", 3);
			Assert.Equal(2, list.LastIndexOf("b"));
			list.Sorted = true;
			Assert.Equal(new[] { "a", "b", "b" }, new[] { list[0], list[1], list[2] });
			Assert.Equal(2, list.get_Objects(0));
			var copy = new SBStringList.TElStringList();
			copy.AddObject("old", 0);
			copy.AssignDeep(list);
			Assert.Equal(3, copy.Count);
			Assert.Equal("a", copy[0]);
			Assert.Equal(2, copy.get_Objects(0));
		}

		[Fact]
		public void ConvBufferMatchesAStringAfterBytesAlreadyRead()
		{
			var stream = new System.IO.MemoryStream(Encoding.ASCII.GetBytes("xab"));
			var buffer = new SBChSConv.TPlConvBuffer();
			bool exists = false;
			Assert.Equal((byte)'x', buffer.GetByte(stream, ref exists));
			Assert.True(buffer.CheckString(stream, Encoding.ASCII.GetBytes("ab")));
		}

		[Fact]
		public void CompareMemFindsEmptyTailsEqual()
		{
			// both tails empty, once with an empty second array
			Assert.True(SBUtils.__Global.CompareMem(new byte[] { 1, 2 }, 2, new byte[] { 3 }, 1));
			Assert.True(SBUtils.__Global.CompareMem(new byte[] { 1 }, 1, new byte[0], 0));
			Assert.False(SBUtils.__Global.CompareMem(new byte[] { 1, 2 }, 1, new byte[] { 3 }, 0));
		}
	}
}
