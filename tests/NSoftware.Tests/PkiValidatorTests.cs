// The certificate validator and the request-signature certificate check of the 003 library.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// Which sources the certificate validator's trust and signer lookups count as trusted, and
    /// which request-signing certificates the DC authentication core accepts. Subclasses reach
    /// the lookups, storages and handlers, which are protected.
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

        class DcAuthCore : sbx200bk
        {
            public DcAuthCore() : base(null, null) { }
            public void CheckRequestSignature(byte[] Signature, byte[] Hash, byte[] SigningCert)
            {
                var pars = new SBStringList.TElStringList();
                pars.Add("SigningCertificate=" + Convert.ToHexString(SigningCert));
                pkcs1Handler.ValidateSignature(Signature, Hash, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, pars);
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

        [Fact]
        public void DcAuthRefusesARequestSignedWithACertificateNothingVouchesFor()
        {
            using var key = RSA.Create(2048);
            var req = new CertificateRequest("CN=Request Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            byte[] hash = SHA256.HashData(new byte[] { 1, 2, 3 });
            byte[] signature = key.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var core = new DcAuthCore();
            var error = Assert.Throws<SBDCServer.EElDCServerError>(() => core.CheckRequestSignature(signature, hash, made.RawData));
            Assert.Equal("Originator's certificate is not valid", error.Message);
        }

        class CachingValidator : Validator
        {
            public void CacheAsInvalid(SBX509.TElX509Certificate Cert) { AddCertificateToCache(Cert, DateTime.UtcNow, SBX509.TSBCertificateValidity.cvInvalid, 0); }
        }

        [Fact]
        public void OptimisticSignerSearchPassesAnUncleanCacheEntryToTheTrustedStores()
        {
            var cert = MakeCertificate("CN=Cached Invalid Signer, O=Example Org");
            var trusted = new SBCustomCertStorage.TElMemoryCertStorage();
            trusted.Add(cert, true);
            var v = new CachingValidator();
            v.UseSystemStorages = false;
            v.CrossCertificationValidationStrategy = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic;
            v.AddTrustedCertificates(trusted);
            v.CacheAsInvalid(cert);
            Assert.True(v.FindsTrustedSigner(cert));
        }
    }
}
