// Stand-in for the IRP management server: the CA it makes at start, its TLS and key-escrow agent certificates, CSR signing.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

namespace IrpServer
{
    public sealed class Pki
    {
        public readonly X509Certificate2 Ca;
        public readonly X509Certificate2 Tls;
        public readonly X509Certificate2 Kea;
        public readonly string HierarchyName;
        private readonly RSA _caKey;
        private readonly RSA _keaKey;

        public Pki(string organization, string host)
        {
            HierarchyName = organization + " CA";
            var now = DateTimeOffset.UtcNow;

            _caKey = RSA.Create(2048);
            var caReq = new CertificateRequest(new X500DistinguishedName($"CN={HierarchyName}, O={organization}"), _caKey,
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            caReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 1, true));
            caReq.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature, true));
            caReq.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caReq.PublicKey, false));
            Ca = caReq.CreateSelfSigned(now.AddDays(-1), now.AddYears(10));

            var tlsKey = RSA.Create(2048);
            var tlsReq = new CertificateRequest(new X500DistinguishedName($"CN={host}, O={organization}"), tlsKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            if (System.Net.IPAddress.TryParse(host, out var ip))
                san.AddIpAddress(ip);
            else
                san.AddDnsName(host);
            tlsReq.CertificateExtensions.Add(san.Build());
            Tls = WithKey(Issue(tlsReq, 825, X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, "1.3.6.1.5.5.7.3.1"), tlsKey);

            _keaKey = RSA.Create(2048);
            var keaReq = new CertificateRequest(new X500DistinguishedName($"CN={organization} Key Escrow Agent, O={organization}"), _keaKey,
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Kea = Issue(keaReq, 825, X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment);
        }

        /// <summary>Loads a CSR (PEM or base64 DER), checks its signature and returns it ready for signing.</summary>
        public static CertificateRequest LoadCsr(string csr)
        {
            try
            {
                if (csr.Contains("-----BEGIN"))
                    return CertificateRequest.LoadSigningRequestPem(csr, HashAlgorithmName.SHA256,
                        CertificateRequestLoadOptions.UnsafeLoadCertificateExtensions, RSASignaturePadding.Pkcs1);
                return CertificateRequest.LoadSigningRequest(Convert.FromBase64String(csr.Trim()), HashAlgorithmName.SHA256,
                    CertificateRequestLoadOptions.UnsafeLoadCertificateExtensions, RSASignaturePadding.Pkcs1);
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException)
            {
                throw new IrpError(Status.Request, "Invalid CSR: " + e.Message);
            }
        }

        /// <summary>Signs a loaded CSR with the CA for a profile's certificate type; only the subject alternative name is kept from the CSR.</summary>
        public X509Certificate2 Sign(CertificateRequest csr, int validityDays, int certType)
        {
            var sanExt = csr.CertificateExtensions.FirstOrDefault(e => e.Oid?.Value == "2.5.29.17");
            csr.CertificateExtensions.Clear();
            if (sanExt != null)
                csr.CertificateExtensions.Add(sanExt);
            return Issue(csr, validityDays, X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, Eku(certType));
        }

        private X509Certificate2 Issue(CertificateRequest req, int days, X509KeyUsageFlags usage, params string[] ekus)
        {
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(usage, true));
            if (ekus.Length > 0)
            {
                var oids = new OidCollection();
                foreach (var eku in ekus)
                    oids.Add(new Oid(eku));
                req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(oids, false));
            }
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(Ca, true, false));

            var serial = RandomNumberGenerator.GetBytes(16);
            serial[0] = (byte)((serial[0] & 0x7F) | 0x01);
            var notBefore = DateTimeOffset.UtcNow.AddMinutes(-5);
            var notAfter = DateTimeOffset.UtcNow.AddDays(Math.Max(1, days));
            if (notAfter > Ca.NotAfter.ToUniversalTime())
                notAfter = Ca.NotAfter.ToUniversalTime();
            return req.Create(Ca, notBefore, notAfter, serial);
        }

        private static X509Certificate2 WithKey(X509Certificate2 cert, RSA key)
        {
            using var withKey = cert.CopyWithPrivateKey(key);
            return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null);
        }

        /// <summary>Extended key usages by the IRP certificate type number.</summary>
        private static string[] Eku(int certType)
        {
            switch (certType)
            {
                case 2: return new[] { "1.3.6.1.5.5.7.3.1" };
                case 3: case 4: case 5: return new[] { "1.3.6.1.5.5.7.3.4" };
                case 6: return new[] { "1.3.6.1.5.5.7.3.2", "1.3.6.1.4.1.311.20.2.2" };
                case 7: return new[] { "1.3.6.1.5.5.7.3.3" };
                case 8: return new[] { "1.3.6.1.4.1.311.10.3.12" };
                case 10: return new[] { "1.3.6.1.5.5.7.3.9" };
                case 11: return new[] { "1.3.6.1.5.5.7.3.31" };
                case 12: return new[] { "1.3.6.1.5.5.7.3.8" };
                default: return new[] { "1.3.6.1.5.5.7.3.2" };
            }
        }

        /// <summary>True when the certificate chains to this server's CA.</summary>
        public bool IssuedByCa(X509Certificate2 cert)
        {
            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.Add(Ca);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(cert);
        }

        /// <summary>Decrypts a passphrase the client encrypted to the key-escrow agent certificate (RSA PKCS#1 v1.5).</summary>
        public string DecryptPassphrase(string base64)
        {
            try
            {
                return Encoding.ASCII.GetString(_keaKey.Decrypt(Convert.FromBase64String(base64), RSAEncryptionPadding.Pkcs1));
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentNullException)
            {
                throw new IrpError(Status.Request, "Passphrase cannot be decrypted with the key escrow certificate");
            }
        }

        /// <summary>Capability token: a JWT signed RS256 with the CA key, the licence details in its LICENSE_INFORMATION claim.</summary>
        public string CapabilityToken(string entity, string feature, string status, DateTime expiresOn)
        {
            var header = new { alg = "RS256", typ = "JWT" };
            var license = JsonSerializer.Serialize(new { Feature = feature, ExpiresOn = Wire.DateText(expiresOn), Status = status });
            var payload = new Payload
            {
                sub = entity,
                iss = HierarchyName,
                iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                exp = new DateTimeOffset(expiresOn).ToUnixTimeSeconds(),
                LICENSE_INFORMATION = license
            };
            string signingInput = B64Url(JsonSerializer.SerializeToUtf8Bytes(header)) + "." + B64Url(JsonSerializer.SerializeToUtf8Bytes(payload));
            var signature = _caKey.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return signingInput + "." + B64Url(signature);
        }

        private class Payload
        {
            public string sub { get; set; }
            public string iss { get; set; }
            public long iat { get; set; }
            public long exp { get; set; }
            public string LICENSE_INFORMATION { get; set; }
        }

        private static string B64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
