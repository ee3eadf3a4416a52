// The certificate validator of the 003 library.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// Which sources the certificate validator's trust and signer lookups count as trusted. A
    /// subclass reaches the lookups and storages, which are protected.
    /// </summary>
    public class PkiValidatorTests
    {
        class Validator : SBCertValidator.TElX509CertificateValidator
        {
            public void SetSystemTrust(SBCustomCertStorage.TElMemoryCertStorage Storage) { FNetStdStorageTrust = Storage; }
            public void AddChainCertificate(SBX509.TElX509Certificate Cert) { FChainCertificates.Add(Cert, true); }
            public bool Trusts(SBX509.TElX509Certificate Cert) { return CheckIfTrusted(Cert); }
            public bool FindsTrustedSigner(SBX509.TElX509Certificate Cert)
            {
                bool trusted = false;
                Assert.NotNull(FindSignerCertificate(null, Cert.SubjectRDN, null, ref trusted));
                return trusted;
            }
        }

        private static SBX509.TElX509Certificate MakeCertificate(string Subject)
        {
            using var key = RSA.Create(2048);
            var req = new CertificateRequest(Subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            var cert = new SBX509.TElX509Certificate();
            cert.LoadFromBuffer(made.RawData);
            return cert;
        }

        [Fact]
        public void SystemTrustStoreCountsOnlyWhileSystemTrustIsHonoured()
        {
            var cert = MakeCertificate("CN=System Root, O=Example Org");
            var system = new SBCustomCertStorage.TElMemoryCertStorage();
            system.Add(cert, true);
            var v = new Validator();
            v.SetSystemTrust(system);
            v.UseSystemStorages = true;
            v.SystemStoreFlags = 0;
            Assert.True(v.Trusts(cert));
            v.IgnoreSystemTrust = true;
            Assert.False(v.Trusts(cert));
        }

        [Fact]
        public void SignerFoundOnlyInThePeersChainIsNotTrusted()
        {
            var cert = MakeCertificate("CN=Chain Signer, O=Example Org");
            var v = new Validator();
            v.UseSystemStorages = false;
            v.AddChainCertificate(cert);
            Assert.False(v.FindsTrustedSigner(cert));
        }
    }
}
