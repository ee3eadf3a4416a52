using IRP.Common;
using IRP.Common.Enumerator;
using Secure.Auth.Suite.Mac.CertStorage;
using Xunit;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// The device certificate request as the registration view starts it: extensions and subject
    /// are set, then generating the request reaches the library's licence check.
    /// </summary>
    public class CertRequestTests
    {
        [Fact]
        public void DeviceCsrStopsAtTheLibraryLicenceCheck()
        {
            var user = new User { Id = "alice", Name = "Alice", EmailAddress = "alice@example.test", Organization = "Example" };
            using (var storage = new MemoryCertStorage(NLog.LogManager.GetLogger("tests")))
            {
                Assert.Throws<SBBaseClasses.EElLicenseError>(() => storage.GenerateCSR(user, 2048, CertificateType.DEVICEAUTH, "device.example.test"));
            }
        }
    }
}
