// The certificate, PKCS#10/#12 and extension units of the 003 library.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// Certificates, PKCS#12 and extensions as the 005 certificate jobs use them, on data made by
    /// System.Security.Cryptography. Certificate and PKCS#12 parsing are not licence-gated;
    /// certificate request parsing is, and ends in the library's licence error.
    /// </summary>
    public class PkiTests
    {
        private static X509Certificate2 MakeCertificate(out RSA Key)
        {
            Key = RSA.Create(2048);
            var req = new CertificateRequest("CN=Device One, O=Example Org, C=DE", Key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddEmailAddress("user@example.org");
            san.AddDnsName("device.example.org");
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 2, true));
            return req.CreateSelfSigned(new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2034, 1, 1, 0, 0, 0, TimeSpan.Zero));
        }

        [Fact]
        public void CertificateFromDerReadsSubjectValidityAndExtensions()
        {
            RSA key;
            using var made = MakeCertificate(out key);
            var cert = new SBX509.TElX509Certificate();
            cert.LoadFromBuffer(made.RawData);

            Assert.Equal(made.RawData.Length, cert.CertificateSize);
            Assert.Equal(new DateTime(2024, 1, 1), cert.ValidFrom);
            Assert.Equal(new DateTime(2034, 1, 1), cert.ValidTo);
            Assert.Equal(made.SerialNumber.TrimStart('0'), Convert.ToHexString(cert.SerialNumber).TrimStart('0'));
            Assert.Equal("Device One", cert.SubjectRDN.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME));
            Assert.Equal("Example Org", cert.SubjectRDN.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_ORGANIZATION));
            var ext = cert.Extensions;
            Assert.Equal(4 | 64 | 256 | 2048, ext.Included & (4 | 64 | 256 | 2048));
            Assert.True(ext.KeyUsage.DigitalSignature);
            Assert.True(ext.KeyUsage.KeyEncipherment);
            Assert.False(ext.KeyUsage.NonRepudiation);
            Assert.True(ext.KeyUsage.Critical);
            Assert.True(ext.ExtendedKeyUsage.ClientAuthentication);
            Assert.False(ext.ExtendedKeyUsage.ServerAuthentication);
            Assert.True(ext.BasicConstraints.CA);
            Assert.Equal(2, ext.BasicConstraints.PathLenConstraint);
            Assert.True(ext.SubjectAlternativeName.Content.ContainsEmailAddress("USER@example.org"));
            int dns = ext.SubjectAlternativeName.Content.FindNameByType(SBX509Ext.TSBGeneralName.gnDNSName, 0);
            Assert.Equal("device.example.org", ext.SubjectAlternativeName.Content[dns].DNSName);
        }

        [Fact]
        public void NonCertificateDataIsRefused()
        {
            var cert = new SBX509.TElX509Certificate();
            Assert.ThrowsAny<Exception>(() => cert.LoadFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x01 }));
        }

        [Fact]
        public void AutoLoadReadsEachCertificateFormAndReportsOtherData()
        {
            RSA key;
            using var made = MakeCertificate(out key);
            byte[] pem = System.Text.Encoding.ASCII.GetBytes(made.ExportCertificatePem());
            byte[] p7b = new X509Certificate2Collection(made).Export(X509ContentType.Pkcs7);
            byte[] pfx = made.Export(X509ContentType.Pkcs12, "pa55word");
            foreach (byte[] form in new[] { made.RawData, pem, p7b, pfx })
            {
                var cert = new SBX509.TElX509Certificate();
                Assert.Equal(0, cert.LoadFromBufferAuto(form, 0, form.Length, "pa55word"));
                Assert.Equal("Device One", cert.SubjectRDN.GetFirstStringValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME));
            }

            byte[] text = System.Text.Encoding.ASCII.GetBytes("not a certificate\n");
            Assert.Equal(SBX509.__Global.SB_X509_ERROR_UNRECOGNIZED_FORMAT, new SBX509.TElX509Certificate().LoadFromBufferAuto(text, 0, text.Length, ""));
            Assert.True(SBBaseClasses.__Global.DefaultExceptionHandler(new SBBaseClasses.EElLicenseError("no key"), ""));
            Assert.False(SBBaseClasses.__Global.DefaultExceptionHandler(new SBBaseClasses.EElCertificateError("bad"), ""));
        }

        [Fact]
        public void Pkcs12FromDotNetYieldsCertificateWithItsPrivateKey()
        {
            RSA key;
            using var made = MakeCertificate(out key);
            byte[] pfx = made.Export(X509ContentType.Pkcs12, "pa55word");

            var msg = new SBPKCS12.TElPKCS12Message();
            msg.Password = "pa55word";
            Assert.Equal(0, msg.LoadFromBuffer(pfx));
            Assert.Equal(1, msg.Certificates.Count);
            Assert.True(msg.Certificates[0].PrivateKeyExists);
            Assert.Equal(made.RawData, SBUtils.__Global.CloneArray(msg.Certificates[0].CertificateBinary, 0, msg.Certificates[0].CertificateSize));

            var wrong = new SBPKCS12.TElPKCS12Message();
            wrong.Password = "not it";
            Assert.Equal(SBPKCS12.__Global.SB_PKCS12_ERROR_INVALID_PASSWORD, wrong.LoadFromBuffer(pfx));
        }

        [Fact]
        public void CertificateWithKeySavedAsPfxLoadsInDotNet()
        {
            RSA key;
            using var made = MakeCertificate(out key);
            var msg = new SBPKCS12.TElPKCS12Message();
            msg.Password = "";
            Assert.Equal(0, msg.LoadFromBuffer(made.Export(X509ContentType.Pkcs12, "")));
            var cert = msg.Certificates[0];

            int size = 0;
            byte[] output = new byte[0];
            cert.SaveToBufferPFX(ref output, 0, ref size, "secret");
            output = new byte[size];
            Assert.Equal(0, cert.SaveToBufferPFX(ref output, 0, ref size, "secret"));

            using var back = new X509Certificate2(output, "secret", X509KeyStorageFlags.Exportable);
            Assert.True(back.HasPrivateKey);
            Assert.Equal(made.Thumbprint, back.Thumbprint);
            byte[] sig = back.GetRSAPrivateKey().SignData(new byte[] { 1, 2, 3 }, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Assert.True(key.VerifyData(new byte[] { 1, 2, 3 }, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void RequestExtensionsWrittenAsDotNetReadsThem()
        {
            var exts = new SBX509Ext.TElCertificateExtensions();
            exts.ExtendedKeyUsage.EmailProtection = true;
            exts.KeyUsage.DigitalSignature = true;
            exts.KeyUsage.NonRepudiation = true;
            exts.Included = 2116;
            int i = exts.SubjectAlternativeName.Content.Add();
            var name = exts.SubjectAlternativeName.Content.get_Names(i);
            name.NameType = SBX509Ext.TSBGeneralName.gnRFC822Name;
            name.RFC822Name = "user@example.org";

            var writer = new SBX509Ext.TElExtensionWriter(exts, false);
            byte[] der = writer.WriteExtensions();

            var seq = new System.Formats.Asn1.AsnReader(der, System.Formats.Asn1.AsnEncodingRules.DER).ReadSequence();
            var found = new System.Collections.Generic.Dictionary<string, byte[]>();
            while (seq.HasData)
            {
                var e = seq.ReadSequence();
                string oid = e.ReadObjectIdentifier();
                if (e.PeekTag().HasSameClassAndValue(System.Formats.Asn1.Asn1Tag.Boolean))
                    e.ReadBoolean();
                found[oid] = e.ReadOctetString();
            }
            Assert.Equal(3, found.Count);
            var ku = new X509KeyUsageExtension(new AsnEncodedData("2.5.29.15", found["2.5.29.15"]), false);
            Assert.Equal(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation, ku.KeyUsages);
            var eku = new X509EnhancedKeyUsageExtension(new AsnEncodedData("2.5.29.37", found["2.5.29.37"]), false);
            Assert.Equal("1.3.6.1.5.5.7.3.4", eku.EnhancedKeyUsages[0].Value);
            var sanReader = new System.Formats.Asn1.AsnReader(found["2.5.29.17"], System.Formats.Asn1.AsnEncodingRules.DER).ReadSequence();
            Assert.Equal("user@example.org", sanReader.ReadCharacterString(System.Formats.Asn1.UniversalTagNumber.IA5String, new System.Formats.Asn1.Asn1Tag(System.Formats.Asn1.TagClass.ContextSpecific, 1)));

            // And read back through the library's own reader.
            var back = new SBX509Ext.TElCertificateExtensions();
            var reader = new SBX509Ext.TElExtensionReader(back, true);
            foreach (var kv in found)
                reader.ParseExtension(SBStrUtils.__Global.StrToOID(kv.Key), false, kv.Value);
            Assert.Equal(2116, back.Included);
            Assert.True(back.ExtendedKeyUsage.EmailProtection);
            Assert.True(back.SubjectAlternativeName.Content.ContainsEmailAddress("user@example.org"));
        }

        [Fact]
        public void CertificateRequestParsingStopsAtTheLicenceCheck()
        {
            using var rsa = RSA.Create(2048);
            byte[] csr = new CertificateRequest("CN=x", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSigningRequest();
            var req = new SBPKCS10.TElCertificateRequest();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => req.LoadFromBuffer(csr));
        }
    
        private static SBX509.TElX509Certificate Load(byte[] der)
        {
            var cert = new SBX509.TElX509Certificate();
            cert.LoadFromBuffer(der);
            return cert;
        }

        [Fact]
        public void ValidateWithCAChecksRsaPssAndEcdsaChains()
        {
            var from = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var to = new DateTimeOffset(2034, 1, 1, 0, 0, 0, TimeSpan.Zero);
            using var caRsa = RSA.Create(2048);
            using var otherRsa = RSA.Create(2048);
            using var caEc = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var leafKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var caReq = new CertificateRequest("CN=Test RSA CA", caRsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            caReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var caCert = caReq.CreateSelfSigned(from, to);
            var otherReq = new CertificateRequest("CN=Test RSA CA", otherRsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var otherCert = otherReq.CreateSelfSigned(from, to);
            var ecReq = new CertificateRequest("CN=Test EC CA", caEc, HashAlgorithmName.SHA256);
            ecReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var ecCaCert = ecReq.CreateSelfSigned(from, to);
            var leafReq = new CertificateRequest("CN=leaf.example.org", leafKey, HashAlgorithmName.SHA256);
            byte[] serial = { 1, 2, 3, 4 };
            // Leaves signed by the RSA CA (PKCS#1 v1.5 and PSS) and by the P-256 CA.
            using var leafPkcs1 = leafReq.Create(caCert.SubjectName, X509SignatureGenerator.CreateForRSA(caRsa, RSASignaturePadding.Pkcs1), from, to, serial);
            using var leafPss = leafReq.Create(caCert.SubjectName, X509SignatureGenerator.CreateForRSA(caRsa, RSASignaturePadding.Pss), from, to, serial);
            using var leafEc = leafReq.Create(ecCaCert, from, to, serial);

            var ca = Load(caCert.RawData);
            var ecCa = Load(ecCaCert.RawData);
            var other = Load(otherCert.RawData);
            Assert.True(Load(leafPkcs1.RawData).ValidateWithCA(ca));
            Assert.True(Load(leafPss.RawData).ValidateWithCA(ca));
            Assert.True(Load(leafEc.RawData).ValidateWithCA(ecCa));
            Assert.True(ca.ValidateWithCA(ca));
            Assert.True(ecCa.ValidateWithCA(ecCa));
            // Wrong CA: other key, other key type.
            Assert.False(Load(leafPkcs1.RawData).ValidateWithCA(other));
            Assert.False(Load(leafPss.RawData).ValidateWithCA(other));
            Assert.False(Load(leafEc.RawData).ValidateWithCA(ca));
            Assert.False(Load(leafPkcs1.RawData).ValidateWithCA(ecCa));
            // Tampered: one octet of the signed part (the subject's CN) changed.
            foreach (var der in new[] { leafPkcs1.RawData, leafPss.RawData, leafEc.RawData })
            {
                var bad = (byte[])der.Clone();
                int at = IndexOf(bad, System.Text.Encoding.ASCII.GetBytes("leaf.example"));
                bad[at] ^= 0x01;
                Assert.False(Load(bad).ValidateWithCA(der == leafEc.RawData ? ecCa : ca));
            }
            // Validate() (self-signed check) is behind the licence.
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => ca.Validate());
            // What a key can do and how it is saved follow the certificate's key algorithm.
            Assert.True(ca.CanSign && ca.CanEncrypt);
            Assert.True(ecCa.CanSign);
            Assert.False(ecCa.CanEncrypt);
            ca.LoadKeyFromBuffer(caRsa.ExportRSAPrivateKey());
            Assert.True(ca.SaveKeyToBufferPEM(out byte[] pem, ""));
            Assert.Contains("BEGIN RSA PRIVATE KEY", System.Text.Encoding.ASCII.GetString(pem));
        }

        [Fact]
        public void ChainWhoseFirstCertificateHasExpiredIsInvalid()
        {
            var from = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
            using var rootRsa = RSA.Create(2048);
            using var caRsa = RSA.Create(2048);
            using var leafRsa = RSA.Create(2048);
            var rootReq = new CertificateRequest("CN=Test Root", rootRsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            rootReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var root = rootReq.CreateSelfSigned(from, from.AddYears(20));
            var caReq = new CertificateRequest("CN=Test CA", caRsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            caReq.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            using var ca = caReq.Create(root, from, from.AddYears(15), new byte[] { 1 });
            // Correctly signed by the CA, but expired a year after issue.
            using var leaf = new CertificateRequest("CN=leaf.example.org", leafRsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .Create(ca.SubjectName, X509SignatureGenerator.CreateForRSA(caRsa, RSASignaturePadding.Pkcs1), from, from.AddYears(1), new byte[] { 2 });

            var chain = new SBX509.TElX509CertificateChain(null);
            Assert.True(chain.Add(Load(leaf.RawData), false));
            Assert.True(chain.Add(Load(ca.RawData), false));
            int reason = 0;
            Assert.Equal(SBX509.TSBCertificateValidity.cvInvalid, chain.Validate(ref reason, DateTime.UtcNow));
            Assert.Equal(SBX509.__Global.vrExpired, reason);
        }

        private static int IndexOf(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (data.AsSpan(i, part.Length).SequenceEqual(part)) return i;
            return -1;
        }
}
}
