using System;
using SBDC;
using SBMessages;
using SBPAdES;
using SBPDFSecurity;
using Xunit;

namespace NSoftware.Tests
{
    /// <summary>
    /// PDF public-key and PAdES signature handlers, and the message signer's asynchronous
    /// (remote) signing and time-stamping they call. Signing and verifying a PDF signature value are
    /// licence-gated, in the handlers and in the signer, so both end in the licence error here.
    /// </summary>
    public class DocsPadesTests
    {
        private sealed class PublicKeyProbe : TElPDFPublicKeySecurityHandler
        {
            public byte[] Sign(byte[] hash) => SignHash(hash, 0, hash.Length);
            public bool Verify(byte[] hash) => ValidateHash(hash, 0, hash.Length);
            public int AsyncEstimate() => GetEstimatedSignatureSize(true);
        }

        private sealed class PadesProbe : TElPDFAdvancedPublicKeySecurityHandler
        {
            public byte[] Sign(byte[] hash) => SignHash(hash, 0, hash.Length);
            public bool Verify(byte[] hash) => ValidateHash(hash, 0, hash.Length);
        }

        [Fact]
        public void SigningAndVerifyingAPdfSignatureNeedALicence()
        {
            var hash = new byte[32];
            var pk = new PublicKeyProbe { SignatureType = TSBPDFPublicKeySignatureType.pstPKCS7SHA1 };
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pk.Sign(hash));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pk.Verify(hash));
            // The size of a remote PKCS#7 signature is found by a trial InitiateAsyncSign.
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pk.AsyncEstimate());
            var pades = new PadesProbe();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pades.Sign(hash));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => pades.Verify(hash));
        }

        [Fact]
        public void AsyncSigningAndTimestampingOfTheMessageSignerNeedALicence()
        {
            var signer = new TElMessageSigner();
            var data = new byte[] { 1, 2, 3 };
            byte[] output = null;
            int size = 0;
            TElDCAsyncState state = null;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.InitiateAsyncSign(data, 0, data.Length, ref output, 0, ref size, true,
                null, TSBDCAsyncSignMethod.asmPKCS7, new byte[] { 9 }, ref state));
            Assert.Null(state);
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.CompleteAsyncSign(data, 0, data.Length, ref output, 0, ref size, new TElDCAsyncState()));
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => signer.Timestamp(data, 0, data.Length, ref output, 0, ref size));
        }

        [Fact]
        public void ValidatingABinaryOfficeCryptoApiSignatureNeedsALicence()
        {
            var handler = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => handler.Validate());
        }

        [Fact]
        public void SamlSpServerMetadataIsReadBackAsPeerMetadata()
        {
            var sp = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
            sp.URL = "http://localhost:8080";
            sp.AssertionConsumerService = "/sp/acs";
            sp.AssertionConsumerServiceBindings = 16;
            var ms = new System.IO.MemoryStream();
            sp.SaveMetadata(ms);
            ms.Position = 0;
            var peer = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
            peer.LoadIDPMetadata(ms);
            var entity = Assert.IsType<SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement>(peer.Metadata.RootElement);
            Assert.Equal("http://localhost:8080/sp/metadata", entity.EntityID);
            var descr = Assert.IsType<SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement>(Assert.Single(entity.Descriptors.ToArray()));
            var acs = Assert.IsType<SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement>(Assert.Single(descr.AssertionConsumerServices.ToArray()));
            Assert.Equal("http://localhost:8080/sp/acs", acs.Location);
        }
    }
}
