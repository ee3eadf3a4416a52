using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// The SAML ID object (sbx200s5) and its text parser (sbx200fa.ot), through the SAML items that use them;
	// the public-key crypto core's verification-result mapping (sbx200mw).
	public class GlueRootTests
	{
		[Fact]
		public void SamlIdTextParsesAndRoundTripsThroughTheRequestElement()
		{
			var request = new sbx200fj();
			// a segment with no '=' is the Value, only the first '=' splits, keys in any case
			request.NameID = "format=urn:f;SPNameQualifier=sp=1;alice";
			Assert.Equal("Format=urn:f;SPNameQualifier=sp=1;Value=alice", request.NameID);
			// an empty text leaves the ID as it is; an unknown key is refused
			request.NameID = "";
			Assert.Equal("Format=urn:f;SPNameQualifier=sp=1;Value=alice", request.NameID);
			var err = Assert.Throws<sbx200n>(() => request.NameID = "Colour=red");
			Assert.Equal(1048580, err.a());

			request.NameID = "Format=urn:f;NameQualifier=idp;Value=bob";
			var element = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
			request.b(element, null);
			var written = (SBXMLSAMLCore.TElSAMLNameIDElement)element.NameID;
			Assert.Equal("bob", written.Value);
			Assert.Equal("idp", written.NameQualifier);
			var back = new sbx200fj();
			back.a(element, null);
			Assert.Equal(request.NameID, back.NameID);
			// the copy is independent of the source
			var copy = (sbx200fj)back.ex();
			back.NameID = "Value=carol";
			Assert.Equal("Format=urn:f;NameQualifier=idp;Value=bob", copy.NameID);
		}

		[Fact]
		public void VerificationOutcomesMapToSignatureValidationResults()
		{
			Assert.Equal(0, sbx200mw.a(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess));
			Assert.Equal(2, sbx200mw.a(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrInvalidSignature));
			Assert.Equal(3, sbx200mw.a(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrKeyNotFound));
			Assert.Equal(4, sbx200mw.a(SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure));
			// a JWS object that validated nothing reports unknown and hands out no headers
			var details = new JWSettings();
			int result = sbx200mw.a(new SBJWCrypto.TElJWSignature(), ref details.bor, ref details.bos);
			Assert.Equal(1, result);
			Assert.Null(details.bor);
			Assert.Equal("", details.GetProtectedHeader());
		}
	}
}
