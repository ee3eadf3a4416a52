using System;
using System.Formats.Asn1;
using System.IO;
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
    }
}
