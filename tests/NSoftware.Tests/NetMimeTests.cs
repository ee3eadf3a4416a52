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
	}
}
