using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Foundation;
using PrivoDor;
using Xunit;

namespace MacOS.Tests
{
    /// <summary>001: the MacUtils binding, through objc_msgSend into the native MacUtils class.</summary>
    [Collection("home")]
    public class MacUtilsTests : IDisposable
    {
        readonly string home = Directory.CreateTempSubdirectory("macutils").FullName;
        readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        public MacUtilsTests()
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }

        static byte[] MakePkcs12(string password)
        {
            using (var key = RSA.Create(2048))
            {
                var req = new CertificateRequest("CN=device.example, O=Test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30)))
                    return cert.Export(X509ContentType.Pfx, password);
            }
        }

        [Fact]
        public void ImportPKCS12_PutsTheIdentityInTheKeychain()
        {
            var pfx = MakePkcs12("s3cret");

            var status = new MacUtils().ImportPKCS12(NSData.FromArray(pfx), "s3cret", false);

            Assert.Equal(0, status);
            var keychain = File.ReadAllText(Path.Combine(home, ".macos-standin", "keychain.json"));
            Assert.Contains("device.example", keychain);
            Assert.Contains("\"Kind\": \"Identity\"", keychain);
        }

        [Fact]
        public void ImportPKCS12_WrongPasswordOrSameIdentityTwice_IsNotZero()
        {
            var pfx = MakePkcs12("right");
            var utils = new MacUtils();

            Assert.NotEqual(0, utils.ImportPKCS12(NSData.FromArray(pfx), "wrong", true));
            Assert.False(File.Exists(Path.Combine(home, ".macos-standin", "keychain.json")));
            Assert.Equal(0, utils.ImportPKCS12(NSData.FromArray(pfx), "right", true));
            Assert.NotEqual(0, utils.ImportPKCS12(NSData.FromArray(pfx), "right", true));
        }

        [Fact]
        public void ImportPKCS12_NullArguments_Throw()
        {
            var utils = new MacUtils();
            Assert.Throws<ArgumentNullException>(() => utils.ImportPKCS12(null, "x", false));
            Assert.Throws<ArgumentNullException>(() => utils.ImportPKCS12(NSData.FromArray(new byte[1]), null, false));
        }

        /// <summary>A subclass from another assembly dispatches through objc_msgSendSuper.</summary>
        class DerivedUtils : MacUtils
        {
        }

        [Fact]
        public void Subclass_ReachesTheNativeMethodsThroughSuper()
        {
            var utils = new DerivedUtils();

            Assert.Equal(0, utils.ImportPKCS12(NSData.FromArray(MakePkcs12("pw")), "pw", false));
            Assert.NotNull(utils.DNSServers);
        }

        [Fact]
        public void DNSServers_AreTheResolversNameServers()
        {
            var expected = File.Exists("/etc/resolv.conf")
                ? File.ReadAllLines("/etc/resolv.conf").Select(l => l.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                      .Where(p => p.Length >= 2 && p[0] == "nameserver").Select(p => p[1]).ToArray()
                : new string[0];

            var servers = new MacUtils().DNSServers;

            Assert.Equal(expected, servers);
            Assert.All(servers, s => Assert.True(IPAddress.TryParse(s, out _), s));
        }
    }
}
