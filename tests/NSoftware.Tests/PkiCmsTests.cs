using System;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// CMS (RFC 5652) through the library's SBCMS classes, checked with .NET's ASN.1 reader and RSA.
    /// </summary>
    public class PkiCmsTests
    {
        private static SBX509.TElX509Certificate LoadWithKey(X509Certificate2 c, RSA key)
        {
            var cert = new SBX509.TElX509Certificate(null);
            cert.LoadFromBuffer(c.RawData);
            Assert.Equal(0, cert.LoadKeyFromBufferPKCS8(key.ExportPkcs8PrivateKey(), ""));
            return cert;
        }

        private static byte[] Sign(SBX509.TElX509Certificate cert, byte[] data)
        {
            var msg = new SBCMS.TElSignedCMSMessage();
            msg.CreateNew(data, 0, data.Length);
            var sig = msg.GetSignature(msg.AddSignature());
            sig.DigestAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            sig.SigningOptions = sig.SigningOptions | 1 | 4; // signed attributes, content type
            sig.Sign(cert);
            var ms = new MemoryStream();
            msg.Save(ms);
            return ms.ToArray();
        }

        private static SBPKICommon.TSBCMSSignatureValidity Reopen(byte[] der)
        {
            var msg = new SBCMS.TElSignedCMSMessage();
            msg.Open(new MemoryStream(der), null);
            return msg.GetSignature(0).Validate();
        }

        private static SBPKCS7.TElPKCS7Message SaveAndReload(SBPKCS7.TElPKCS7Message msg)
        {
            byte[] buf = null;
            int size = 0;
            msg.SaveToBuffer(ref buf, ref size);
            Assert.True(msg.SaveToBuffer(ref buf, ref size));
            var back = new SBPKCS7.TElPKCS7Message();
            Assert.Equal(0, back.LoadFromBuffer(buf.Take(size).ToArray()));
            return back;
        }

        [Fact]
        public void DigestedAndUnknownPkcs7ContentSurvivesLoadAndSave()
        {
            byte[] content = Encoding.ASCII.GetBytes("hello");
            var msg = new SBPKCS7.TElPKCS7Message();
            msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctDigestedData;
            msg.DigestedData.DigestAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256);
            msg.DigestedData.Content = content;
            msg.DigestedData.Digest = SHA256.HashData(content);
            var back = SaveAndReload(msg);
            Assert.Equal(content, back.DigestedData.Content);
            Assert.Equal(SHA256.HashData(content), back.DigestedData.Digest);

            // ContentInfo of type 1.2.3.4 whose content is the primitive OCTET STRING "hello".
            byte[] inner = { 0x04, 0x05, 0x68, 0x65, 0x6C, 0x6C, 0x6F };
            byte[] der = new byte[] { 0x30, 0x0E, 0x06, 0x03, 0x2A, 0x03, 0x04, 0xA0, 0x07 }.Concat(inner).ToArray();
            var unknown = new SBPKCS7.TElPKCS7Message();
            Assert.Equal(0, unknown.LoadFromBuffer(der));
            back = SaveAndReload(unknown);
            Assert.Equal(SBPKCS7.TSBPKCS7ContentType.ctUnknown, back.ContentType);
            Assert.Equal(inner, back.Data);
        }

        [Fact]
        public void SignedDataOfTheCmsClassesVerifiesWithDotNetAndReopens()
        {
            using RSA key = RSA.Create(2048);
            var req = new CertificateRequest("CN=cms signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            byte[] data = Encoding.ASCII.GetBytes("content signed through TElSignedCMSMessage");
            byte[] der = Sign(LoadWithKey(c, key), data);

            // ContentInfo { signedData, [0] SignedData { version, digestAlgorithms, encapContentInfo, [0] certs, signerInfos } }
            var ci = new AsnReader(der, AsnEncodingRules.BER).ReadSequence();
            Assert.Equal("1.2.840.113549.1.7.2", ci.ReadObjectIdentifier());
            var sd = ci.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadSequence();
            sd.ReadInteger();
            sd.ReadSetOf();
            var encap = sd.ReadSequence();
            Assert.Equal("1.2.840.113549.1.7.1", encap.ReadObjectIdentifier());
            Assert.Equal(data, encap.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadOctetString());
            if (sd.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0)))
                sd.ReadEncodedValue();
            var si = sd.ReadSetOf().ReadSequence();
            si.ReadInteger();
            si.ReadSequence(); // issuerAndSerialNumber
            Assert.Equal("2.16.840.1.101.3.4.2.1", si.ReadSequence().ReadObjectIdentifier());
            byte[] signedAttrs = si.ReadEncodedValue().ToArray();
            var alg = si.ReadSequence();
            string sigOid = alg.ReadObjectIdentifier();
            Assert.Contains(sigOid, new[] { "1.2.840.113549.1.1.1", "1.2.840.113549.1.1.11" });
            byte[] signature = si.ReadOctetString();

            byte[] messageDigest = null;
            var attrs = new AsnReader(signedAttrs, AsnEncodingRules.DER).ReadSetOf(new Asn1Tag(TagClass.ContextSpecific, 0));
            while (attrs.HasData)
            {
                var a = attrs.ReadSequence();
                if (a.ReadObjectIdentifier() == "1.2.840.113549.1.9.4")
                    messageDigest = a.ReadSetOf().ReadOctetString();
            }
            Assert.Equal(SHA256.HashData(data), messageDigest);
            signedAttrs[0] = 0x31; // the signature covers the attributes as a SET
            Assert.True(c.GetRSAPublicKey().VerifyData(signedAttrs, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            Assert.Equal(SBPKICommon.TSBCMSSignatureValidity.csvValid, Reopen(der));
            int at = Array.IndexOf(der, (byte)'c', 40); // first octet of the content
            der[at] ^= 1;
            Assert.Equal(SBPKICommon.TSBCMSSignatureValidity.csvInvalid, Reopen(der));
        }

        [Theory]
        [InlineData(SBCMS.TSBCMSSignerAttributesVersion.saVersion1, "1.2.840.113549.1.9.16.2.18")]
        [InlineData(SBCMS.TSBCMSSignerAttributesVersion.saVersion2, "0.4.0.19122.1.1")]
        public void SignerAttributesAreWrittenUnderTheOidOfTheirVersion(SBCMS.TSBCMSSignerAttributesVersion version, string oid)
        {
            // RFC 5126 id-aa-ets-signerAttr carries SignerAttribute, ETSI EN 319 122 id-aa-ets-signerAttrV2 carries SignerAttributeV2.
            using RSA key = RSA.Create(2048);
            var req = new CertificateRequest("CN=cms signer", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            byte[] data = Encoding.ASCII.GetBytes("signed with signer attributes");
            var msg = new SBCMS.TElSignedCMSMessage();
            msg.CreateNew(data, 0, data.Length);
            var sig = msg.GetSignature(msg.AddSignature());
            sig.DigestAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            sig.SigningOptions = sig.SigningOptions | 1 | 4;
            sig.SignerAttributes.Included = true;
            sig.SignerAttributes.Version = version;
            sig.SignerAttributes.ClaimedAttributes.Count = 1;
            sig.SignerAttributes.ClaimedAttributes[0] = new byte[] { 0x55, 0x04, 0x0C }; // id-at-title
            sig.SignerAttributes.ClaimedAttributes.get_Values(0).Add(new byte[] { 0x0C, 0x03, 0x43, 0x45, 0x4F });
            sig.Sign(LoadWithKey(c, key));
            var ms = new MemoryStream();
            msg.Save(ms);

            var back = new SBCMS.TElSignedCMSMessage();
            back.Open(new MemoryStream(ms.ToArray()), null);
            var read = back.GetSignature(0);
            Assert.Equal(SBPKICommon.TSBCMSSignatureValidity.csvValid, read.Validate());
            Assert.True(read.SignerAttributes.Included);
            Assert.Equal(version, read.SignerAttributes.Version);
            Assert.Equal(1, read.SignerAttributes.ClaimedAttributes.Count);
            Assert.Contains(oid, SignedAttributeOids(ms.ToArray()));
        }

        private static string[] SignedAttributeOids(byte[] der)
        {
            var sd = new AsnReader(der, AsnEncodingRules.BER).ReadSequence();
            sd.ReadObjectIdentifier();
            sd = sd.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadSequence();
            sd.ReadInteger();
            sd.ReadSetOf();
            sd.ReadSequence();
            if (sd.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0)))
                sd.ReadEncodedValue();
            var si = sd.ReadSetOf().ReadSequence();
            si.ReadInteger();
            si.ReadSequence();
            si.ReadSequence();
            var attrs = si.ReadSetOf(new Asn1Tag(TagClass.ContextSpecific, 0));
            var oids = new System.Collections.Generic.List<string>();
            while (attrs.HasData)
                oids.Add(attrs.ReadSequence().ReadObjectIdentifier());
            return oids.ToArray();
        }

            private sealed class Encryptor : SBMessages.TElMessageEncryptor
        {
            public bool Recipient(SBPKCS7.TElPKCS7Recipient r, SBX509.TElX509Certificate cert, byte[] key) { return FillRecipient(r, cert, key); }
            public byte[] Cipher(byte[] data, byte[] key, byte[] iv) { byte[] o = null; Assert.True(EncryptData(data, key, iv, ref o)); return o; }
            public byte[] Params(int keyBytes, byte[] iv) { return AlgorithmParams(keyBytes, iv); }
        }

        [Fact]
        public void EnvelopeKeyTransportAndContentCipherMatchDotNet()
        {
            using RSA key = RSA.Create(2048);
            var req = new CertificateRequest("CN=recipient", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            var cert = new SBX509.TElX509Certificate(null);
            cert.LoadFromBuffer(c.RawData);
            byte[] cek = RandomNumberGenerator.GetBytes(32);
            byte[] iv = RandomNumberGenerator.GetBytes(16);

            var enc = new Encryptor();
            var r = new SBPKCS7.TElPKCS7Recipient();
            Assert.True(enc.Recipient(r, cert, cek));
            Assert.Equal(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 }, r.KeyEncryptionAlgorithm);
            Assert.Equal(cek, key.Decrypt(r.EncryptedKey, RSAEncryptionPadding.Pkcs1));
            enc.UseOAEP = true;
            r = new SBPKCS7.TElPKCS7Recipient();
            Assert.True(enc.Recipient(r, cert, cek));
            Assert.Equal(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x07 }, r.KeyEncryptionAlgorithm);
            Assert.Equal(cek, key.Decrypt(r.EncryptedKey, RSAEncryptionPadding.OaepSHA256));

            byte[] data = Encoding.ASCII.GetBytes("enveloped content, two AES blocks and a bit");
            enc.Algorithm = SBConstants.__Global.SB_ALGORITHM_CNT_AES256;
            using (Aes aes = Aes.Create())
            {
                aes.Key = cek;
                Assert.Equal(aes.EncryptCbc(data, iv, PaddingMode.PKCS7), enc.Cipher(data, cek, iv));
            }
            var p = new AsnReader(enc.Params(32, iv), AsnEncodingRules.DER);
            Assert.Equal(iv, p.ReadOctetString());
            enc.Algorithm = SBConstants.__Global.SB_ALGORITHM_CNT_RC2;
            var rc2 = new AsnReader(enc.Params(16, new byte[8]), AsnEncodingRules.DER).ReadSequence();
            Assert.Equal(58, (int)rc2.ReadInteger()); // RFC 8018 B.2.3: version 58 for 128 effective bits
            Assert.Equal(new byte[8], rc2.ReadOctetString());

            byte[] output = null;
            int size = 0;
            enc.CertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
            enc.CertStorage.Add(cert, true);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => enc.Encrypt(data, ref output, ref size));
            var tsp = new SBTSPServer.TElFileTSPServer();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => tsp.LoadRequestFromStream(new MemoryStream(new byte[] { 0x30, 0x00 })));
        }

        [Fact]
        public void TimestampAndCrlIsWrittenAsOneSequenceOfBoth()
        {
            // RFC 5544: TimeStampAndCRL ::= SEQUENCE { timeStamp, crl OPTIONAL }; a later timestamp of
            // TimeStampedData covers this whole encoding.
            byte[] token = { 0x30, 0x03, 0x02, 0x01, 0x05 };
            byte[] crl = { 0x30, 0x03, 0x02, 0x01, 0x07 };
            var data = new SBPKCS7.TElPKCS7TimestampedData();
            var ts = new SBPKCS7.TElPKCS7TimestampAndCRL { EncodedTimestamp = token };
            Assert.Equal(new byte[] { 0x30, 0x05 }.Concat(token), data.WriteTimestampAndCRL(ts));
            ts.EncodedCRL = crl;
            Assert.Equal(new byte[] { 0x30, 0x0A }.Concat(token).Concat(crl), data.WriteTimestampAndCRL(ts));
        }

        [Fact]
        public void RsaPublicKeyCheckAcceptsTheDigestInfoOfTheHash()
        {
            using RSA key = RSA.Create(2048);
            RSAParameters pub = key.ExportParameters(false);
            byte[] hash = SHA256.HashData(Encoding.ASCII.GetBytes("DKIM header block"));
            byte[] sig = key.SignHash(hash, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Assert.True(SBRSA.__Global.ValidateSignature(hash, pub.Modulus, pub.Exponent, sig));
            byte[] other = (byte[])hash.Clone();
            other[0] ^= 1;
            Assert.False(SBRSA.__Global.ValidateSignature(other, pub.Modulus, pub.Exponent, sig));
            sig[5] ^= 1;
            Assert.False(SBRSA.__Global.ValidateSignature(hash, pub.Modulus, pub.Exponent, sig));
        }
            [Fact]
        public void AuthenticodeChecksumAddsLittleEndianWordsAcrossOddChunks()
        {
            var c = new SBAuthenticode.TElAuthenticodeChecksum();
            c.Update(new byte[] { 0x01, 0x02, 0x03 }, 0, 3);
            Assert.Equal(0x0201u + 0x03u + 3u, c.Finish(3));

            byte[] data = new byte[4099];
            new Random(7).NextBytes(data);
            uint sum = 0;
            for (int i = 0; i < data.Length; i += 2)
            {
                sum += (uint)(data[i] | (i + 1 < data.Length ? data[i + 1] << 8 : 0));
                sum = (sum & 0xffff) + (sum >> 16);
            }
            var whole = new SBAuthenticode.TElAuthenticodeChecksum();
            whole.Update(data, 0, data.Length);
            var parts = new SBAuthenticode.TElAuthenticodeChecksum();
            parts.Update(data, 0, 3);
            parts.Update(data, 3, 1000);
            parts.Update(data, 1003, data.Length - 1003);
            Assert.Equal(whole.Finish((uint)data.Length), parts.Finish((uint)data.Length));
            uint expected = sum + (uint)data.Length;
            Assert.Equal(expected, whole.Finish((uint)data.Length));
        }

        private sealed class AuthenticodeManager : SBAuthenticode.TElAuthenticodeManager
        {
            public void LoadNested(byte[] der) { var l = new SBLists.TElByteArrayList(); l.Add(der); LoadNestedAuthenticode(l); }
        }

        [Fact]
        public void AuthenticodeNestedSignatureThatFailsToLoadIsNotListed()
        {
            // The default exception handler swallows the load error; the freed signature must not stay in the list.
            var m = new AuthenticodeManager();
            m.LoadNested(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05 });
            Assert.Equal(0, m.SignatureCount);
        }
    }
}
