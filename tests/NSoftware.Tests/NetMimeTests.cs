using System;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
	// MIME header pieces through the library's own address list (RFC 5322 addresses, RFC 2047
	// encoded words). Whole-message assembly and parsing sit behind the licence check.
	public class NetMimeTests
	{
		// Address lists live in a message; creating one runs the unit start that registers the
		// charsets the converters use.
		private static SBMIME.TElMailAddressList NewList()
		{
			return new SBMIME.TElMessage("test").To_;
		}

		private static string Assemble(SBMIME.TElMailAddressList list, SBMIME.TElHeaderEncoding enc)
		{
			byte[] raw = null;
			Assert.Equal(0, list.Assemble("To", ref raw, "utf-8", enc, false));
			return Encoding.ASCII.GetString(raw);
		}

		[Fact]
		public void AddressListAssemblesAndParsesBack()
		{
			SBMIME.TElMailAddressList list = NewList();
			list.AddAddress("Alice Smith", "alice@example.org");
			list.AddAddress("", "bob@example.org");
			string header = Assemble(list, SBMIME.TElHeaderEncoding.heAutoDetect);
			Console.WriteLine(header);
			Assert.StartsWith("To:", header);
			Assert.Contains("<alice@example.org>", header);

			SBMIME.TElMailAddressList back = NewList();
			Assert.Equal(0, back.Parse(header.Substring(3)));
			Assert.Equal(2, back.Count);
			Assert.Equal("alice@example.org", back.GetAddress(0).Address);
			Assert.Equal("Alice Smith", back.GetAddress(0).Alias);
			Assert.Equal("bob@example.org", back.GetAddress(1).Address);
		}

		[Fact]
		public void MailboxGivenOnlyAsTheAliasIsWrittenAsTheAddress()
		{
			NewList(); // registers the charsets the converter uses
			SBMIME.TElMailAddress entry = new SBMIME.TElMailAddress("bob@example.org", "");
			byte[] raw = null;
			entry.Assemble("To", ref raw, "utf-8", null);
			Assert.Contains("<bob@example.org>", Encoding.ASCII.GetString(raw));
			Assert.Equal("bob@example.org", entry.Address);

			// Through the list the entry also reaches the header.
			SBMIME.TElMailAddressList list = NewList();
			list.AddAddress("bob@example.org", "");
			Assert.Contains("bob@example.org", Assemble(list, SBMIME.TElHeaderEncoding.heAutoDetect));
		}

		[Theory]
		[InlineData(SBMIME.TElHeaderEncoding.heBase64, "?B?")]
		[InlineData(SBMIME.TElHeaderEncoding.heQuotedPrintable, "?Q?")]
		public void NonAsciiDisplayNameGoesOutAsEncodedWordAndComesBack(SBMIME.TElHeaderEncoding enc, string marker)
		{
			SBMIME.TElMailAddressList list = NewList();
			list.AddAddress("J\u00f6rg M\u00fcller", "joerg@example.org");
			string header = Assemble(list, enc);
			Console.WriteLine(header);
			Assert.Contains("=?utf-8" + marker, header);
			Assert.DoesNotContain("\u00f6", header);

			SBMIME.TElMailAddressList back = NewList();
			// The field value is parsed without its line end: text after the last address is kept as its alias.
			Assert.Equal(0, back.Parse(header.Substring(3).TrimEnd(), "utf-8", false));
			Assert.Equal("joerg@example.org", back.GetAddress(0).Address);
			Assert.Equal("J\u00f6rg M\u00fcller", back.GetAddress(0).Alias);
		}

		[Fact]
		public void AddressListWithAGroupHasCommasOnlyBetweenEntries()
		{
			SBMIME.TElMailAddressList list = NewList();
			list.AddAddress("", "alice@example.org");
			SBMIME.TElMailAddressGroup team = new SBMIME.TElMailAddressGroup();
			team.Name = "Team";
			team.AddAddress("", "bob@example.org");
			team.AddAddress("", "carol@example.org");
			list.AddGroup(team, false);
			string header = Assemble(list, SBMIME.TElHeaderEncoding.heAutoDetect);
			Console.WriteLine(header);
			// RFC 5322 address-list: a comma between the mailbox and the group, none after the last entry.
			Assert.Contains("<alice@example.org>, Team: <bob@example.org>, <carol@example.org>;", header);
			Assert.EndsWith(";\r\n", header);
		}

		[Fact]
		public void HeaderParametersKeepTheirNamesAndEachSplitOneIsJoined()
		{
			string charset = "utf-8";
			SBMIME.TElMessageHeader header = new SBMIME.TElMessageHeader();
			byte[] raw = Encoding.ASCII.GetBytes(
				"Content-Type: text/plain; a=1;b;c=2\r\n" +
				"Content-Disposition: attachment; filename*0=\"a \"; filename*1=\"b.txt\"; title*0=\"c \"; title*1=\"d\"\r\n\r\n");
			header.Parse(raw, ref charset, false);

			SBMIME.TElMessageHeaderField ct = header.GetField("Content-Type");
			// A ';' without '=' joins its text to the value before it; the next parameter keeps its name.
			Assert.Equal("2", ct.GetParamValue("c"));
			Assert.Equal("1;b", ct.GetParamValue("a"));

			// RFC 2231 continuations: both split parameters in a row are joined, not only the first.
			SBMIME.TElMessageHeaderField cd = header.GetField("Content-Disposition");
			Assert.Equal("a b.txt", cd.GetParamValue("filename"));
			Assert.Equal("c d", cd.GetParamValue("title"));
		}

		[Fact]
		public void HeaderQuotedPrintableStopsAtTheOutputLimit()
		{
			// An encoded word is cut by output length; every escaped byte takes three characters.
			byte[] source = { 0xE9, 0xE9, 0xE9, 0xE9, 0xE9, 0xE9 };
			int offset = 0;
			byte[] dest = null;
			SBMIMEEnc.__Global.EncodeQuotedPrintableBodyForHeader(source, ref offset, 12, ref dest);
			Assert.Equal("=E9=E9=E9=E9", Encoding.ASCII.GetString(dest));
			Assert.Equal(4, offset);
		}

		[Fact]
		public void LineWithoutLineEndIsReadWhole()
		{
			System.IO.MemoryStream source = new System.IO.MemoryStream(Encoding.ASCII.GetBytes("first\r\nlast line"));
			byte[] line = null;
			Assert.True(SBMIMEStream.__Global.ReadLineFromStream(source, ref line));
			Assert.Equal("first", Encoding.ASCII.GetString(line));
			Assert.True(SBMIMEStream.__Global.ReadLineFromStream(source, ref line));
			Assert.Equal("last line", Encoding.ASCII.GetString(line));
		}

		[Fact]
		public void PartDataGivenAsAStreamIsSavedAndAttached()
		{
			byte[] data = Encoding.ASCII.GetBytes("attached bytes");

			// A part holding a caller's stream writes that data out.
			SBMIME.TElMessagePart part = new SBMIME.TElMessagePart();
			part.SetData(new System.IO.MemoryStream(data), -1, false);
			System.IO.MemoryStream saved = new System.IO.MemoryStream();
			Assert.Equal(0, part.SaveDataToStream(saved));
			Assert.Equal(data, saved.ToArray());

			// A plain-text part asked to copy the stream holds its bytes.
			SBMIME.TElPlainTextPart text = new SBMIME.TElPlainTextPart();
			text.SetData(new System.IO.MemoryStream(data), int.MaxValue, true);
			byte[] held = null;
			int size = 0;
			text.GetData(ref held, ref size);
			Assert.Equal(data, held);

			// A message without a main part gets a multipart container for a stream attachment.
			SBMIME.TElMessage message = new SBMIME.TElMessage(false, "test");
			SBMIME.TElMessagePart attached = message.AttachData("application/octet-stream", "a.bin", new System.IO.MemoryStream(data));
			Assert.NotNull(attached);
			Assert.True(message.MainPart.IsMultipart());
		}
	}
}
