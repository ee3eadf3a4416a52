// The storages, retrievers and Key Vault client of the 003 library.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// The universal certificate storage over the built-in provider's key container (a stored
    /// certificate gets its key back), the Key Vault client's error reply and its licence stop,
    /// and the LDAP retrievers, which reach a local server and stop at the licence check of
    /// their LDAP client.
    /// </summary>
    public class PkiStorageTests
    {
        [Fact]
        public void UniversalCertStorageGivesACertificateItsStoredKey()
        {
            using var rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=Universal storage test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
            var cert = new SBX509.TElX509Certificate(null);
            cert.LoadFromBuffer(c.RawData);
            Assert.Equal(0, cert.LoadKeyFromBufferPKCS8(rsa.ExportPkcs8PrivateKey(), ""));

            var storage = new SBUniversalCertStorage.TElUniversalCertStorage();
            storage.CreateNew(false);
            storage.Add(cert, true);
            Assert.Equal(1, storage.Count);
            var stored = storage[0];
            Assert.Equal(c.RawData, stored.CertificateBinary);
            Assert.True(stored.PrivateKeyExists);
            var key = (SBPublicKeyCrypto.TElRSAKeyMaterial)stored.KeyMaterial;
            Assert.Equal(rsa.ExportParameters(false).Modulus, key.PublicModulus);
        }

        [Fact]
        public void UniversalKeyStorageReadsBackAStoredObject()
        {
            var storage = new SBUniversalKeyStorage.TElUniversalKeyStorage();
            storage.CreateNew(false);
            int idx = storage.AddObject(new byte[] { 1, 2, 3 }, null);
            Assert.Equal(new byte[] { 1, 2, 3 }, storage.get_Objects(idx));
        }

        [Fact]
        public void KeyVaultServerErrorCarriesTheStatusAndTheServerText()
        {
            var details = (SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read("{\"error\":{\"code\":\"KeyNotFound\",\"message\":\"A key with (name/id) k1 was not found\"}}");
            var e = Assert.Throws<SBKeyVault.EElKeyVaultServerError>(() => SBKeyVault.EElKeyVaultServerError.Report(404, "Not Found", details));
            Assert.Equal(28677, e.ErrorCode);
            Assert.Equal(404, e.SupplErrorCode);
            Assert.Contains("KeyNotFound", e.Message);
            Assert.Contains("k1 was not found", e.Message);
            e = Assert.Throws<SBKeyVault.EElKeyVaultServerError>(() => SBKeyVault.EElKeyVaultServerError.Report(500, "Internal", null));
            Assert.Equal(500, e.SupplErrorCode);
        }

        [Fact]
        public void KeyVaultRequestsStopAtTheLicenceCheck()
        {
            var vault = new SBKeyVault.TElKeyVault();
            vault.AutoOpen = true;
            vault.VaultName = "test-vault";
            vault.ClientID = "client";
            vault.ClientSecret = "secret";
            Assert.Throws<SBKeyVault.EElKeyVaultError>(() => vault.Keys.List()); // no HTTP client yet
            vault.HTTPClient = new SBHTTPSClient.TElHTTPSClient();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => vault.Keys.List());
            Assert.False(vault.Active);
            vault.VaultName = "bad name";
            Assert.Throws<SBKeyVault.EElKeyVaultError>(() => vault.Open());
        }

        [Fact]
        public void LdapRetrieversReachTheServerAndStopAtTheLicenceCheck()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                var certs = new SBLDAPCertRetriever.TElLDAPCertificateRetriever();
                Assert.Throws<SBBaseClasses.EElLicenseError>(() => certs.RetrieveCertificate(null,
                    SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier, "ldap://127.0.0.1:" + port + "/cn=CA?cACertificate;binary"));
                Assert.Equal("127.0.0.1", certs.LDAPSClient.Address);
                Assert.Equal(port, certs.LDAPSClient.Port);
                var crls = new SBLDAPCRL.TElLDAPCRLRetriever();
                Assert.Throws<SBBaseClasses.EElLicenseError>(() => crls.GetCRL(null, null,
                    SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier, "ldap://127.0.0.1:" + port + "/cn=CA?certificateRevocationList;binary"));
            }
            finally
            {
                listener.Stop();
            }
        }

        private static SBX509.TElX509Certificate UsageCertificate(int bits, X509KeyUsageFlags usage)
        {
            using var rsa = RSA.Create(bits);
            var req = new CertificateRequest("CN=Lookup test", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509KeyUsageExtension(usage, true));
            using var c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
            var cert = new SBX509.TElX509Certificate(null);
            cert.LoadFromBuffer(c.RawData);
            return cert;
        }

        [Fact]
        public void LookupsMatchAllRequestedUsagesAndKeySizeBounds()
        {
            var storage = new SBUniversalCertStorage.TElUniversalCertStorage();
            storage.CreateNew(false);
            storage.Add(UsageCertificate(2048, X509KeyUsageFlags.DigitalSignature), true);
            storage.Add(UsageCertificate(1024, X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign), true);

            var lookup = new SBUniversalCertStorage.TElUniversalCertificateLookup();
            lookup.Criteria = 256;
            lookup.Options = 2;
            lookup.KeyUsage = 1 | 4;
            lookup.KeyUsageLookupOptions = 1;
            Assert.Equal(1, storage.FindFirst(lookup));
            Assert.Equal(-1, storage.FindNext(lookup));

            var memory = new SBCustomCertStorage.TElMemoryCertStorage(null);
            memory.Add(UsageCertificate(2048, X509KeyUsageFlags.DigitalSignature), true);
            memory.Add(UsageCertificate(1024, X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign), true);
            var plain = new SBCustomCertStorage.TElCertificateLookup(null);
            plain.Criteria = 256;
            plain.Options = 2;
            plain.KeyUsage = 1 | 4;
            plain.KeyUsageLookupOptions = 1;
            Assert.Equal(1, memory.FindFirst(plain));
            Assert.Equal(-1, memory.FindNext(plain));

            lookup.Criteria = 32;
            lookup.KeySizeLookupOption = SBCustomCertStorage.TSBKeySizeLookupOption.ksloSmaller;
            lookup.PublicKeySizeMax = 1024;
            Assert.Equal(1, storage.FindFirst(lookup));
            Assert.Equal(-1, storage.FindNext(lookup));
        }
    }
}
