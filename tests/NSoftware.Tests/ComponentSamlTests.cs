using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// G1 SAML side (sbg1i): SAML item wrappers over their glue objects and the library's SAML elements; no licence key is set.
	public class ComponentSamlTests
	{
		[Fact]
		public void LogoutRequestWrapperFieldsReachTheProtocolElementAndBack()
		{
			var list = new SAMLLogoutRequestList();
			var req = new SAMLLogoutRequest();
			req.NameID = "Format=urn:oasis:names:tc:SAML:2.0:nameid-format:persistent;NameQualifier=https://idp.example.test;Value=u-42";
			req.SessionIndexes = "s1\r\ns2\r\n";
			req.Reason = "urn:oasis:names:tc:SAML:2.0:logout:user";
			req.NotOnOrAfter = "2026-12-13T10:00:00Z";
			list.Add(req);
			var glue = Assert.IsType<sbx200it>(typeof(SAMLLogoutRequestList).GetMethod("GetUnderlyingObject",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(list, null));

			var element = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
			glue.a(0).b(element, null);
			var nameID = Assert.IsType<SBXMLSAMLCore.TElSAMLNameIDElement>(element.NameID);
			Assert.Equal("u-42", nameID.Value);
			Assert.Equal("https://idp.example.test", nameID.NameQualifier);
			Assert.Equal(new[] { "s1", "s2" }, new[] { element.SessionIndexes[0], element.SessionIndexes[1] });
			Assert.Equal(2, element.SessionIndexes.Count);
			Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0), element.NotOnOrAfter);

			var back = new sbx200fj();
			back.a(element, null);
			list.Add(new SAMLLogoutRequest());
			glue.a(1).j(back);
			var read = list[1];
			Assert.Equal(req.NameID, read.NameID);
			Assert.Equal(req.SessionIndexes, read.SessionIndexes);
			Assert.Equal(req.Reason, read.Reason);
			Assert.Equal(new DateTime(2026, 12, 13, 10, 0, 0), SBUtils.__Global.ISO8601TimeToDateTime(read.NotOnOrAfter));
			// a copy is the glue object's own copy: changing it leaves the source alone
			var copy = (SAMLLogoutRequest)read.Clone();
			copy.Reason = "other";
			Assert.Equal(req.Reason, list[1].Reason);
		}

		[Fact]
		public void AuthnQueryContextReachesTheProtocolElementAndBack()
		{
			var query = new SAMLAuthnQuery();
			query.SessionIndex = "idx-7";
			query.ContextClassRefs = "urn:oasis:names:tc:SAML:2.0:ac:classes:Password\r\nurn:oasis:names:tc:SAML:2.0:ac:classes:X509\r\n";
			query.RefType = SAMLAuthnRefTypes.cacrtDecl;
			query.Comparison = SAMLAuthnContextComparisons.cacctMaximum;
			var core = Assert.IsType<nsoftware.async.ZalreNo.SAMLAuthnQueryInfo>(typeof(SAMLAuthnQuery).GetMethod("Unwrap",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(query, null));

			var element = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();
			core.SaveToElement(element);
			Assert.Equal("idx-7", element.SessionIndex);
			Assert.Equal(2, element.RequestedAuthnContext.List.Count);
			Assert.Equal("urn:oasis:names:tc:SAML:2.0:ac:classes:X509", element.RequestedAuthnContext.List[1]);
			Assert.Equal((short)2, element.RequestedAuthnContext.RefType);
			Assert.Equal((short)3, element.RequestedAuthnContext.Comparison);

			var back = new nsoftware.async.ZalreNo.SAMLAuthnQueryInfo();
			back.LoadFromElement(element);
			Assert.Equal(query.ContextClassRefs, back.GetContextClassRefs());
			Assert.Equal((int)SAMLAuthnRefTypes.cacrtDecl, back.GetRefType());
			Assert.Equal((int)SAMLAuthnContextComparisons.cacctMaximum, back.GetComparison());
			Assert.Equal("idx-7", back.GetSessionIndex());
		}

		[Fact]
		public void IdpServerComponentRefusesWithoutLicence()
		{
			using (var idp = new Samlidpserver())
			{
				Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.ThrowsAny<Exception>(
					() => idp.SaveMetadataToStream(new System.IO.MemoryStream())).GetBaseException());
			}
		}
	}
}
