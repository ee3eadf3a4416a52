using System;
using Xunit;

namespace NSoftware.Tests
{
	// vCard items read by the library's directory-info loader.
	public class DocsVCardTests
	{
		[Fact]
		public void Version21CardWithBareParametersLoads()
		{
			// vCard 2.1 writes type parameters bare, without "TYPE=".
			var card = new SBVCard.TElVCard();
			card.LoadFromString("BEGIN:VCARD\r\nVERSION:2.1\r\nN:Example;Alice\r\nTEL;WORK;VOICE:+1 555 0100\r\nEND:VCARD\r\n");
			Assert.Equal(SBVCard.__Global.SB_VCARDCAL_VERSION_2_1, card.Version);
			var tel = card["TEL"].SingleProperty;
			Assert.Equal("+1 555 0100", tel.Value);
			Assert.Equal(2, tel.AttributeCount);
			Assert.Equal("WORK", tel[0].Name);
			Assert.Equal("VOICE", tel[1].Name);
		}
	}
}
