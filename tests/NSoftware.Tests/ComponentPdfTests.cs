using System;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// PDF components, Archivewriter and the SAML wrappers (sbg1k); no licence key is set in these tests.
	public class ComponentPdfTests
	{
		[Fact]
		public void ArchivewriterRefusesWithoutLicence()
		{
			using var writer = new Archivewriter();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.CreateNew((int)ArchivewriterArchiveTypes.aftZip));
		}

		[Fact]
		public void PdfDecryptorRefusesWithoutLicence()
		{
			using (var dec = new Pdfdecryptor())
			{
				dec.InputBytes = Encoding.ASCII.GetBytes("%PDF-1.4\n");
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => dec.Decrypt());
			}
		}
	}
}
