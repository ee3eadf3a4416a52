// The messaging, time-stamp and one-time-password units of the 003 library.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// One-time passwords against the RFC 4226 / RFC 6238 vectors, RSA-PSS parameters as RFC 4055 encodes
    /// them, CMS signer identifiers matched to certificates, and the time-stamp token reader and the
    /// envelope decryptor, which stop at the licence check of the message classes.
    /// </summary>
    public class PkiMoreTests
    {
        [Fact]
        public void HotpAndTotpGiveTheRfcValues()
        {
            var hotp = new SBOTPCommon.TElHOTPPasswordGenerator(Encoding.ASCII.GetBytes("12345678901234567890"), 6);
            string[] expected = { "755224", "287082", "359152", "969429", "338314", "254676", "287922", "162583", "399871", "520489" };
            for (int counter = 0; counter < expected.Length; counter++)
                Assert.Equal(expected[counter], hotp.GeneratePassword(counter));

            var totp = new SBOTPCommon.TElTOTPPasswordGenerator(Encoding.ASCII.GetBytes("12345678901234567890"), 8);
            Assert.Equal(30, totp.TimeInterval);
            Assert.Equal("94287082", totp.GeneratePassword(new DateTime(1970, 1, 1, 0, 0, 59)));
            Assert.Equal("07081804", totp.GeneratePassword(new DateTime(2005, 3, 18, 1, 58, 29)));
            totp.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256;
            totp.KeySecret = Encoding.ASCII.GetBytes("12345678901234567890123456789012");
            Assert.Equal("46119246", totp.GeneratePassword(new DateTime(1970, 1, 1, 0, 0, 59)));
            totp.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA512;
            totp.KeySecret = Encoding.ASCII.GetBytes("1234567890123456789012345678901234567890123456789012345678901234");
            Assert.Equal("38618901", totp.GeneratePassword(new DateTime(2033, 5, 18, 3, 33, 20)));

            Assert.Throws<SBOTPCommon.EElOTPError>(() => new SBOTPCommon.TElHOTPPasswordGenerator(new byte[] { 1 }, 0).GeneratePassword(0));
            // The client hands out passwords only behind the licence check.
            var client = new SBOTPClient.TElHOTPClient(Encoding.ASCII.GetBytes("12345678901234567890"), 6);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.GetPassword(0));
        }

        [Fact]
        public void PssParametersReadAndWrite()
        {
            // RSASSA-PSS-params: SHA-256, MGF1 with SHA-256, salt 32 (trailer absent = 1)
            byte[] der = Convert.FromHexString(
                "3034A00F300D06096086480165030402010500A11C301A06092A864886F70D010108300D06096086480165030402010500A203020120");
            var meta = SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance;
            int hash = 0, salt = 0, mgf = 0, mgfHash = 0, trailer = 0;
            Assert.True(meta.ReadPSSParams(der, 0, der.Length, ref hash, ref salt, ref mgf, ref mgfHash, ref trailer));
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, hash);
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, mgfHash);
            Assert.Equal(32, salt);
            Assert.Equal(1, trailer);

            byte[] written = meta.WritePSSParams(SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, 48, mgf, 1);
            Assert.True(meta.ReadPSSParams(written, 0, written.Length, ref hash, ref salt, ref mgf, ref mgfHash, ref trailer));
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, hash);
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA384, mgfHash);
            Assert.Equal(48, salt);

            // no parameters: the RFC 4055 defaults; a trailer other than 1 is refused
            Assert.True(meta.ReadPSSParams(null, 0, 0, ref hash, ref salt, ref mgf, ref mgfHash, ref trailer));
            Assert.Equal(SBConstants.__Global.SB_ALGORITHM_DGST_SHA1, hash);
            Assert.Equal(20, salt);
            byte[] badTrailer = Convert.FromHexString("3005A303020102");
            Assert.False(meta.ReadPSSParams(badTrailer, 0, badTrailer.Length, ref hash, ref salt, ref mgf, ref mgfHash, ref trailer));
        }

        [Fact]
        public void SignerIdentifierMatchesCertificate()
        {
            using var key = RSA.Create(2048);
            var req = new CertificateRequest("CN=Signer, O=Example Org", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            using var made = req.Create(new X500DistinguishedName("CN=Issuing CA, O=Example Org"), X509SignatureGenerator.CreateForRSA(key, RSASignaturePadding.Pkcs1),
                new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero), new byte[] { 0x01, 0x23, 0x45 });
            var cert = new SBX509.TElX509Certificate();
            cert.LoadFromBuffer(made.RawData);

            var id = new SBPKCS7Utils.TElPKCS7Issuer();
            id.Issuer.Assign(cert.IssuerRDN);
            id.SerialNumber = new byte[] { 0x01, 0x23, 0x45 };
            Assert.True(SBMessages.__Global.CertCorrespondsToIssuer(cert, id));
            id.SerialNumber = new byte[] { 0x01, 0x23, 0x46 };
            Assert.False(SBMessages.__Global.CertCorrespondsToIssuer(cert, id));

            id.IssuerType = SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier;
            id.SubjectKeyIdentifier = new X509SubjectKeyIdentifierExtension(req.PublicKey, false).RawData[2..];
            Assert.True(SBMessages.__Global.CertCorrespondsToIssuer(cert, id));
            id.SubjectKeyIdentifier = new byte[] { 1, 2, 3, 4, 5 };
            Assert.False(SBMessages.__Global.CertCorrespondsToIssuer(cert, id));
        }

        [Fact]
        public void TokenAndEnvelopeReadersStopAtTheLicenceCheck()
        {
            // ContentInfo { signedData, [0] SignedData { version 3, digestAlgorithms {}, eContentInfo { id-ct-TSTInfo } , signerInfos {} } }
            byte[] token = Convert.FromHexString(
                "3025" + "06092A864886F70D010702" + "A018" + "3016" + "020103" + "3100" + "300D060B2A864886F70D0109100104" + "3100");
            var info = new SBTSPClient.TElClientTSPInfo();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => info.ParseCMS(token));

            var decryptor = new SBMessages.TElMessageDecryptor(null);
            byte[] output = new byte[token.Length];
            int size = output.Length;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => decryptor.Decrypt(token, ref output, ref size));
        }

        [Fact]
        public void MessageSignerStopsAtTheLicenceCheck()
        {
            using var key = RSA.Create(2048);
            var req = new CertificateRequest("CN=Signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var made = req.CreateSelfSigned(new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero));
            var cert = new SBX509.TElX509Certificate();
            cert.LoadFromBuffer(made.RawData);
            var storage = new SBCustomCertStorage.TElMemoryCertStorage();
            storage.Add(cert, false);

            var signer = new SBMessages.TElMessageSigner();
            signer.CertStorage = storage;
            signer.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            byte[] output = null;
            int size = 0;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Sign(Encoding.ASCII.GetBytes("content"), ref output, ref size, false));
        }

        [Fact]
        public void DistributedSigningNodeTreeRoundTripsThroughJson()
        {
            var root = new SBDCEnc.TElDCNode();
            root.Name = "request";
            root.AddNode("operation", "sign");
            root.AddNode("hashalg", 28932);
            root.AddNode("detached", true);
            var stream = new System.IO.MemoryStream();
            var encoding = SBDCJSONEnc.__Global.DCJSONEncoding();
            encoding.Encode(root, stream);
            Assert.Contains("\"operation\"", Encoding.ASCII.GetString(stream.ToArray()));

            stream.Position = 0;
            var back = new SBDCEnc.TElDCNode();
            encoding.Decode(back, stream, -1);
            Assert.Equal("request", back.Name);
            Assert.Equal("sign", back.ReadString("operation", "", true));
            Assert.Equal(28932, back.ReadInteger("hashalg", 0, true));
            Assert.True(back.ReadBoolean("detached", false, true));
        }

        [Fact]
        public void PgpPacketHeadersFollowRfc4880()
        {
            // New format, 2-octet length (RFC 4880 4.2.2.2): 1000 = ((0xC3 - 192) << 8) + 0x28 + 192.
            var uid = new SBPGPEntities.TElPGPUserIDEntity { Name = new string('a', 1000) };
            var ms = new System.IO.MemoryStream();
            uid.SaveToStream(ms);
            byte[] packet = ms.ToArray();
            Assert.Equal(new byte[] { 0xCD, 0xC3, 0x28 }, packet[..3]);
            Assert.Equal(1003, packet.Length);
            var back = new SBPGPEntities.TElPGPUserIDEntity();
            back.LoadFromStream(new System.IO.MemoryStream(packet));
            Assert.Equal(uid.Name, back.Name);

            // Old format, 1-octet length: tag 13 in bits 5..2.
            var old = new SBPGPEntities.TElPGPUserIDEntity { Name = "Bob", OldPacket = true };
            ms = new System.IO.MemoryStream();
            old.SaveToStream(ms);
            Assert.Equal(new byte[] { 0xB4, 0x03, (byte)'B', (byte)'o', (byte)'b' }, ms.ToArray());

            // Partial body lengths: 0xE9 = 1 << 9 octets, then a definite 5.
            byte[] partial = new byte[2 + 512 + 1 + 5];
            partial[0] = 0xCD; partial[1] = 0xE9;
            for (int i = 2; i < partial.Length; i++) partial[i] = (byte)'x';
            partial[2 + 512] = 0x05;
            back.LoadFromStream(new System.IO.MemoryStream(partial));
            Assert.Equal(new string('x', 517), back.Name);

            // A header octet without bit 7, and a packet of another tag, are refused.
            Assert.Throws<SBPGPExceptions.EElPGPInvalidPacketException>(() => back.LoadFromStream(new System.IO.MemoryStream(new byte[] { 0x4D, 0x00 })));
            Assert.Throws<SBPGPExceptions.EElPGPInvalidPacketException>(() => back.LoadFromStream(new System.IO.MemoryStream(new byte[] { 0xCC, 0x00 })));
        }

        [Fact]
        public void PgpStreamProcessorSkipsPacketsNoHandlerTakes()
        {
            // Marker packet (old format, tag 10), a tag-60 packet in partial lengths (512 + 2), then a user ID.
            var data = new System.IO.MemoryStream();
            data.Write(new byte[] { 0xA8, 0x03, (byte)'P', (byte)'G', (byte)'P', 0xFC, 0xE9 });
            data.Write(new byte[512]);
            data.Write(new byte[] { 0x02, 0x00, 0x00, 0xCD, 0x05 });
            data.Write(Encoding.ASCII.GetBytes("Alice"));
            data.Position = 0;

            var tags = new System.Collections.Generic.List<byte>();
            SBPGPEntities.TElPGPUserIDEntity uid = null;
            var proc = new SBPGPEntities.TElPGPStreamProcessor();
            proc.OnPacket += (object sender, byte type, ref SBPGPEntities.TElPGPEntity entity, ref bool stop) =>
            {
                tags.Add(type);
                if (type == 13)
                    entity = uid = new SBPGPEntities.TElPGPUserIDEntity();
            };
            proc.ProcessStream(data);
            Assert.Equal(new byte[] { 10, 60, 13 }, tags);
            Assert.Equal("Alice", uid.Name);
        }

        private sealed class CertificateEx : SBX509Ex.TElX509CertificateEx
        {
            public bool Correspond(SBAlgorithmIdentifier.TElAlgorithmIdentifier Key, SBAlgorithmIdentifier.TElAlgorithmIdentifier Operation)
            {
                return AlgorithmsCorrespond(Key, Operation);
            }
        }

        [Fact]
        public void CertificateGenerationMatchesTheCaKeyWithItsSignatureAlgorithm()
        {
            // The check Generate makes before signing with a CA key: it compares certificate ids, while loaded
            // certificates carry SB_ALGORITHM_* numbers, so every CA key was refused ("Signature algorithm mismatch").
            using var rsa = RSA.Create(2048);
            using var ec = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var now = DateTimeOffset.UtcNow;
            var rsaCert = new SBX509.TElX509Certificate();
            rsaCert.LoadFromBuffer(new CertificateRequest("CN=rsa", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(now, now.AddDays(1)).RawData);
            var ecCert = new SBX509.TElX509Certificate();
            ecCert.LoadFromBuffer(new CertificateRequest("CN=ec", ec, HashAlgorithmName.SHA256).CreateSelfSigned(now, now.AddDays(1)).RawData);
            var gen = new CertificateEx();
            Assert.True(gen.Correspond(rsaCert.PublicKeyAlgorithmIdentifier, rsaCert.SignatureAlgorithmIdentifier));
            Assert.True(gen.Correspond(ecCert.PublicKeyAlgorithmIdentifier, ecCert.SignatureAlgorithmIdentifier));
            Assert.False(gen.Correspond(rsaCert.PublicKeyAlgorithmIdentifier, ecCert.SignatureAlgorithmIdentifier));
            Assert.False(gen.Correspond(ecCert.PublicKeyAlgorithmIdentifier, rsaCert.SignatureAlgorithmIdentifier));
            // Generating itself (and CRL signing) stops at the licence check.
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => gen.Generate(rsaCert, 0, 32));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new SBCRLEx.TElCertificateRevocationListEx().SaveToBuffer(out byte[] _, rsaCert));
        }

        [Fact]
        public void CmcControlAttributesSaveAtTheGivenStartIndex()
        {
            byte[] buf = { 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE, 0xEE };
            int size = 5;
            var reg = new SBCMC.TElRegistrationInformationAttribute { RegInfo = new byte[] { 1, 2, 3 } };
            Assert.True(reg.SaveToBuffer(ref buf, 3, ref size));
            Assert.Equal(new byte[] { 0xEE, 0xEE, 0xEE, 0x04, 0x03, 1, 2, 3 }, buf);
            size = 4;
            var nonce = new SBCMC.TElSenderNonceAttribute { Nonce = new byte[] { 9, 9 } };
            Assert.True(nonce.SaveToBuffer(ref buf, 1, ref size));
            Assert.Equal(new byte[] { 0xEE, 0x04, 0x02, 9, 9, 1, 2, 3 }, buf);
        }

        [Fact]
        public void PgpKeyFromCaIssuedCertificateNamesItsSubject()
        {
            using var caKey = RSA.Create(2048);
            using var key = RSA.Create(2048);
            var req = new CertificateRequest("E=alice@example.com, CN=Alice", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var made = req.Create(new X500DistinguishedName("E=ca@example.com, CN=Issuing CA"), X509SignatureGenerator.CreateForRSA(caKey, RSASignaturePadding.Pkcs1),
                new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero), new byte[] { 0x05 });
            var cert = new SBX509.TElX509Certificate();
            cert.LoadFromBuffer(made.RawData);

            var pgp = new SBPGPKeys.TElPGPPublicKey();
            pgp.AssignFromX509(cert);
            Assert.Equal(1, pgp.UserIDCount);
            Assert.Equal("Alice <alice@example.com>", pgp.get_UserIDs(0).Name);

            // With the private key loaded, the secret key takes the RSA key through the same algorithm id.
            Assert.Equal(0, cert.LoadKeyFromBufferPKCS8(key.ExportPkcs8PrivateKey(), ""));
            var secret = new SBPGPKeys.TElPGPSecretKey();
            secret.AssignFromX509(cert);
            Assert.Equal(pgp.KeyID(), secret.KeyID());
        }

        [Fact]
        public void OcspRequestPassesOverAResponderThatIsNotHttp()
        {
            // Two OCSP locations: an LDAP one, then HTTP on a port nothing listens on. The HTTP one is tried.
            using var caKey = RSA.Create(2048);
            using var key = RSA.Create(2048);
            var from = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
            var caReq = new CertificateRequest("CN=Issuing CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var ca = caReq.CreateSelfSigned(from, from.AddYears(6));
            var req = new CertificateRequest("CN=Leaf", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509AuthorityInformationAccessExtension(new[] { "ldap://ocsp.example/", "http://127.0.0.1:1/" }, null));
            using var leaf = req.Create(ca.SubjectName, X509SignatureGenerator.CreateForRSA(caKey, RSASignaturePadding.Pkcs1), from, from.AddYears(5), new byte[] { 0x07 });

            var manager = new SBX200t.sbx200dh(null, null);
            manager.b(new sbx200w(leaf.RawData, 0, leaf.RawData.Length));
            manager.a(new sbx200w(ca.RawData, 0, ca.RawData.Length));
            var error = Assert.ThrowsAny<Exception>(() => manager.m());
            Assert.Contains("http://127.0.0.1:1/", error.Message);
        }
    }
}
