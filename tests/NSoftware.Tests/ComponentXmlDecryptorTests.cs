using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentXmlDecryptorTests
	{
		[Fact]
		public void XmlDecryptorRefusesDecryptWithoutLicence()
		{
			using var decryptor = new Xmldecryptor();
			decryptor.InputBytes = Encoding.UTF8.GetBytes("<root><a>1</a></root>");
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => decryptor.Decrypt());
		}

		[Fact]
		public void XmlDecryptorCoreChecksInputAndOutputAndFindsNoEncryptedData()
		{
			var core = new DevClr.sbx200hg(null, null);
			// no input at all
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.Decrypt()).a());
			// output file and stream at once
			core.SetInputBytes(Encoding.UTF8.GetBytes("<root><a>1</a></root>"));
			core.SetOutputFile("out.xml");
			core.SetOutputStream(new System.IO.MemoryStream());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.Decrypt()).a());
			// a document with nothing encrypted in it
			core.SetOutputFile("");
			core.SetOutputStream(null);
			Assert.Equal(39845896, Assert.Throws<sbx200n>(() => core.Decrypt()).a());
			core.cj();
		}
	}
}
