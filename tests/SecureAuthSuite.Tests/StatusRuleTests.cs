using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IRP.Common.Enumerator;
using Secure.Auth.Suite.Common.Models.Data;
using Secure.Auth.Suite.Mac.CertValidation;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Models;
using Secure.Auth.Suite.Mac.Views;
using Xunit;
using CertificateStatus = Secure.Auth.Suite.Common.Models.Data.CertificateStatus;

namespace SecureAuthSuite.Tests
{
    /// <summary>
    /// The status rules the screens rest on: renewal and expiry of a device, the server's node
    /// status, and a certificate's status against the trusted authorities.
    /// </summary>
    public class StatusRuleTests
    {
        [Theory]
        [InlineData(DeviceStatus.ACTIVE, -1, DeviceStatus.EXPIRED)]
        [InlineData(DeviceStatus.ACTIVE, 10, DeviceStatus.EXPIRING)]
        [InlineData(DeviceStatus.EXPIRING, -3, DeviceStatus.EXPIRED)]
        [InlineData(DeviceStatus.ACTIVE, 60, DeviceStatus.ACTIVE)]
        [InlineData(DeviceStatus.PENDING, -1, DeviceStatus.PENDING)]
        public void Products_RenewalStatus_FollowsDaysLeftAndTheProfileThreshold(DeviceStatus status, int daysLeft, DeviceStatus expected)
        {
            using (var home = new AppHome())
            {
                home.InitDatabase();
                using (var dbCtx = new AppDbContext())
                {
                    var profile = new Profile { ProfileName = "device", RenewalThreshold = 30 };
                    var device = new Device { DeviceId = "dev-1", Product = Product.STRONG_DEVICE_AUTHENTICATION, Status = status };
                    dbCtx.AddRange(profile, device);
                    dbCtx.SaveChanges();
                    dbCtx.Certificates.Add(new Certificate { DeviceId = device.Id, ProfileId = profile.Id, ValidTo = DateTime.UtcNow.AddDays(daysLeft).AddHours(1), CreatedTime = DateTime.UtcNow });
                    dbCtx.SaveChanges();

                    var sessionDevice = SessionDevice.Build(dbCtx, device);
                    var products = (ProductsController)RuntimeHelpers.GetUninitializedObject(typeof(ProductsController));
                    typeof(ProductsController).GetMethod("CheckRenewalStatus", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(products, new object[] { dbCtx, sessionDevice });

                    Assert.Equal(expected, sessionDevice.Status);
                }
                using (var dbCtx = new AppDbContext())
                    Assert.Equal(expected, dbCtx.Devices.Single().Status);
            }
        }

        [Theory]
        [InlineData(NodeStatus.INACTIVE, DeviceStatus.INACTIVE, DeviceStatus.PENDING)]
        [InlineData(NodeStatus.ALLOWED, DeviceStatus.PENDING, DeviceStatus.APPROVED)]
        [InlineData(NodeStatus.PROVISIONED, DeviceStatus.PENDING, DeviceStatus.APPROVED)]
        [InlineData(NodeStatus.PROVISIONED, DeviceStatus.ACTIVE, DeviceStatus.ACTIVE)]
        [InlineData(NodeStatus.BLOCKED, DeviceStatus.ACTIVE, DeviceStatus.BLOCKED)]
        [InlineData(NodeStatus.DEACTIVATED, DeviceStatus.PENDING, DeviceStatus.REJECTED)]
        public void NodeStatus_MapsToTheDeviceStatus(NodeStatus node, DeviceStatus current, DeviceStatus expected)
        {
            Assert.Equal(expected, node.ToDbModel(current));
        }

        [Fact]
        public void CertificateStatus_IsDecidedAgainstTheTrustedAuthorities()
        {
            using (var home = new AppHome())
            {
                var (ca, caKey) = MakeCa("CN=Trusted Test CA");
                var (otherCa, otherKey) = MakeCa("CN=Other Test CA");
                var authorities = new X509Certificate2Collection(ca);

                var valid = MakeLeaf(ca, caKey, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(90));
                var expired = MakeLeaf(ca, caKey, DateTime.UtcNow.AddDays(-30), DateTime.UtcNow.AddDays(-1));
                var foreign = MakeLeaf(otherCa, otherKey, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(90));

                Assert.Equal(CertificateStatus.EXPIRED, expired.GetStatus(0, authorities));
                Assert.Equal(CertificateStatus.INVALID, foreign.GetStatus(0, authorities));
                // The expiry offset (days before the end) counts as expired.
                Assert.Equal(CertificateStatus.EXPIRED, valid.GetStatus(100, authorities));

                var validator = new TrustedAuthoritiesCertValidator(valid, authorities);
                Assert.True(validator.ValidateExpiry(0));
                Assert.True(validator.ValidateChain());
                Assert.False(new TrustedAuthoritiesCertValidator(foreign, authorities).ValidateChain());
            }
        }

        private static (X509Certificate2, RSA) MakeCa(string subject)
        {
            var key = RSA.Create(2048);
            var req = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            return (req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-60), DateTimeOffset.UtcNow.AddYears(2)), key);
        }

        private static X509Certificate2 MakeLeaf(X509Certificate2 ca, RSA caKey, DateTime from, DateTime to)
        {
            using (var key = RSA.Create(2048))
            {
                var req = new CertificateRequest("CN=device", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var signer = X509SignatureGenerator.CreateForRSA(caKey, RSASignaturePadding.Pkcs1);
                var serial = Guid.NewGuid().ToByteArray();
                return new X509Certificate2(req.Create(ca.SubjectName, signer, from, to, serial).RawData);
            }
        }
    }
}
