using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentPgpKeyManagerTests
	{
		[Fact]
		public void PgpkeymanagerRefusesWithoutLicence()
		{
			using var manager = new Pgpkeymanager();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => manager.ExportKey());
		}

		[Fact]
		public void KeyManagerCoreChecksItsStateAndArgumentsBeforeTheEngine()
		{
			var core = new sbx200ek(null, null);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.m()).a());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.o()).a());
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => core.p()).a());
			Assert.Equal(1048577, Assert.Throws<sbx200n>(() => core.a((string)null, 2048, "", 0)).a());
			Assert.Equal(1048577, Assert.Throws<sbx200n>(() => core.a("user", "RSA", 2048, "RSA", 2048, "", -1)).a());
			// The engine's licence error is not taken for bad key data: it reaches the caller.
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => core.a(new byte[] { 1, 2, 3, 4 }));
			Assert.Null(core.f());
		}
	}
}
