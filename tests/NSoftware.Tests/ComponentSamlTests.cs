using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	// SAML item wrappers over their glue objects and the library's SAML elements; no licence key is set.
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
		public void AssertionInfoCopyKeepsTheAssertionType()
		{
			var info = new SAMLAssertionInfo();
			info.AssertionType = SAMLAssertionTypes.csatAssertion;
			var copy = (SAMLAssertionInfo)info.Clone();
			Assert.Equal(SAMLAssertionTypes.csatAssertion, copy.AssertionType);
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
	
		// ---- Samlwriter: its core writes through the library's SAML engine; the SAML reader core reads it back ----

		[Fact]
		public void WriterComponentRefusesWithoutLicence()
		{
			using (var writer = new Samlwriter())
			{
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.CreateNew((int)SamlwriterOutputTypes.cstyResponse));
			}
		}

		[Fact]
		public void WriterCoreResponseWithAssertionsReadsBackThroughTheReaderCore()
		{
			using var writer = new SamlwriterCore(null, null);
			writer.CreateNew((int)SamlwriterOutputTypes.cstyResponse);
			writer.SetIssuer("Format=urn:oasis:names:tc:SAML:2.0:nameid-format:entity;Value=https://idp.example.test");
			writer.SetInResponseTo("req-17");
			writer.SetDestination("https://sp.example.test/acs");
			writer.GetResponse().StatusCodeValue = "urn:oasis:names:tc:SAML:2.0:status:Success";

			writer.GetAssertionInfo().AssertionType = 2;
			writer.GetAssertionInfo().ConditionsNotBefore = "2026-12-14T03:00:00Z";
			writer.GetAssertionInfo().ConditionsNotOnOrAfter = "2026-12-14T04:00:00Z";
			writer.SetAssertionIssuer("Value=https://idp.example.test");
			writer.SetAssertionSubjectID("Format=urn:oasis:names:tc:SAML:2.0:nameid-format:persistent;Value=alice");
			writer.GetAssertionConditions().Add(new sbx200iq { ConditionType = 0, AudienceList = "https://sp.example.test\r\n" });
			writer.GetAssertionStatements().Add(new sbx200ix { StatementType = 1 });
			// one attribute names its statement, the other names none: both go into the attribute statement
			writer.GetAssertionAttributes().Add(new nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute { Name = "mail", Values = "ContentType=xs:string;Value=alice@example.test\r\n", StatementIndex = 0 });
			writer.GetAssertionAttributes().Add(new nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute { Name = "uid", Values = "ContentType=xs:string;Value=alice\r\n", StatementIndex = -1 });
			Assert.Equal(0, writer.AddAssertion());
			writer.ClearAssertion();
			writer.GetAssertionInfo().AssertionType = 0;
			writer.GetAssertionInfo().IDRef = "ref-2";
			// a response holds no references; the assertion's advice does
			Assert.Equal(1048580, Assert.Throws<sbx200n>(() => writer.AddAssertion()).a());
			Assert.Equal(0, writer.AddAdviceAssertion(0));
			Assert.Equal(1, writer.GetAssertionCount());

			string xml = writer.Save();
			Assert.StartsWith("<?xml", xml);
			using var reader = new nsoftware.IPWorksSSL.sbx200e9(null, null);
			reader.b(xml);
			Assert.Equal((int)SamlwriterOutputTypes.cstyResponse, reader.a1());
			Assert.Equal("Format=urn:oasis:names:tc:SAML:2.0:nameid-format:entity;Value=https://idp.example.test", reader.m());
			Assert.Equal("req-17", reader.h());
			Assert.Equal("https://sp.example.test/acs", reader.j());
			Assert.Equal("urn:oasis:names:tc:SAML:2.0:status:Success", reader.al().StatusCodeValue);
			Assert.Equal(1, reader.@as());
			reader.b(0);
			Assert.Equal(2, reader.ao().AssertionType);
			Assert.Equal("Format=urn:oasis:names:tc:SAML:2.0:nameid-format:persistent;Value=alice", reader.r());
			Assert.Equal(new DateTime(2026, 12, 14, 4, 0, 0), SBUtils.__Global.ISO8601TimeToDateTime(reader.ao().ConditionsNotOnOrAfter));
			Assert.Equal("https://sp.example.test\r\n", reader.t()[0].AudienceList);
			Assert.Single(reader.y());
			Assert.Equal(1, reader.y().a(0).StatementType);
			Assert.Equal("mail\r\nuid\r\n", reader.y().a(0).Attributes);
			Assert.Equal(2, reader.au().Count);
			Assert.Equal("mail", reader.au().GetAttribute(0).Name);
			Assert.Equal(0, reader.au().GetAttribute(1).StatementIndex);
			Assert.Equal("ContentType=xs:string;Value=alice\r\n", reader.au().GetAttribute(1).Values);
			Assert.Equal(1, reader.ao().AdviceAssertionCount);
			reader.a(0, 0);
			Assert.Equal(0, reader.ao().AssertionType);
			Assert.Equal("ref-2", reader.ao().IDRef);
		}

		[Fact]
		public void WriterCoreRequestsThroughRedirectAndPostBindingsAndArtifactReadBack()
		{
			using var writer = new SamlwriterCore(null, null);
			writer.CreateNew((int)SamlwriterOutputTypes.cstyLogoutRequest);
			writer.SetIssuer("Value=https://sp.example.test");
			writer.GetLogoutRequest().NameID = "Format=urn:oasis:names:tc:SAML:2.0:nameid-format:transient;Value=bob";
			writer.GetLogoutRequest().SessionIndexes = "s-1\r\n";
			writer.SetBinding((int)SamlwriterBindings.csbtRedirect);
			writer.GetRedirectBinding().URL = "https://idp.example.test/slo";
			writer.GetRedirectBinding().RelayState = "rs-9";
			string url = writer.Save();
			Assert.StartsWith("https://idp.example.test/slo?SAMLRequest=", url);

			using var reader = new nsoftware.IPWorksSSL.sbx200e9(null, null);
			reader.c(true);
			reader.b(url);
			Assert.Equal((int)SamlwriterOutputTypes.cstyLogoutRequest, reader.a1());
			Assert.Equal((int)SamlwriterBindings.csbtRedirect, reader.af());
			Assert.Equal("Format=urn:oasis:names:tc:SAML:2.0:nameid-format:transient;Value=bob", reader.aa().NameID);
			Assert.Equal("s-1\r\n", reader.aa().SessionIndexes);
			Assert.Equal(writer.GetID(), reader.ab());
			Assert.Equal("rs-9", reader.az().RelayState);

			// an AuthnRequest through the POST binding: the condition entries and the scoping IdP list come along
			writer.CreateNew((int)SamlwriterOutputTypes.cstyAuthnRequest);
			writer.GetAuthnRequest().SetAssertionConsumerServiceURL("https://sp.example.test/acs");
			writer.GetAuthnRequest().SetScopingRequesterIDs("https://sp2.example.test\r\n");
			writer.GetAuthnRequestConditions().Add(new sbx200iq { ConditionType = 0, AudienceList = "https://idp.example.test\r\n" });
			writer.GetAuthnRequestScopingIDPList().Add(new sbx200ir { ProviderID = "https://idp2.example.test", Name = "Second" });
			writer.SetBinding((int)SamlwriterBindings.csbtPOST);
			writer.GetPOSTBinding().URL = "https://idp.example.test/sso";
			// client mode: the posted body (the message in it); server mode: the self-posting page
			string body = writer.Save();
			Assert.StartsWith("SAMLRequest=", body);
			Assert.Equal(writer.GetPOSTBinding().Body, Uri.UnescapeDataString(body.Substring(12)));
			reader.a0().Mode = 1; // a server reads the posted body
			reader.b(body);
			Assert.Equal(writer.GetID(), reader.ab());
			reader.a0().Mode = 0; // a client reads the page
			writer.GetPOSTBinding().Mode = 1;
			string form = writer.Save();
			Assert.Contains("action=\"https://idp.example.test/sso\"", form);
			reader.b(form);
			Assert.Equal((int)SamlwriterOutputTypes.cstyAuthnRequest, reader.a1());
			Assert.Equal((int)SamlwriterBindings.csbtPOST, reader.af());
			Assert.Equal("https://sp.example.test/acs", reader.am().GetAssertionConsumerServiceURL());
			Assert.Equal("https://idp.example.test\r\n", reader.z()[0].AudienceList);
			Assert.Equal("https://idp2.example.test", reader.aw()[0].ProviderID);
			Assert.Equal("Second", reader.aw()[0].Name);
			Assert.Equal("https://sp2.example.test\r\n", reader.am().GetScopingRequesterIDs());

			// the artifact binding sends the Artifact item: its source ID is made from the URI, a message handle drawn
			writer.SetBinding((int)SamlwriterBindings.csbtArtifact);
			writer.GetArtifact().SetURI("https://idp.example.test");
			writer.GetArtifact().SetEndpointIndex(3);
			reader.b(writer.Save());
			Assert.Equal((int)SamlwriterBindings.csbtRedirect, reader.af());
			Assert.Equal(3, reader.aj().GetEndpointIndex());
			Assert.Equal(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes("https://idp.example.test")), reader.aj().GetSourceID());
			Assert.Equal(writer.GetArtifact().GetMessageHandle(), reader.aj().GetMessageHandle());
			Assert.Equal(20, reader.aj().GetMessageHandle().Length);
		}

		[Fact]
		public void WriterCoreSigningAndEncryptionStopAtTheEnginesLicenceCheck()
		{
			using var key = System.Security.Cryptography.RSA.Create(2048);
			var req = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=IdP", key,
				System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			using var x509 = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
			var cert = new sbx200w();
			Assert.Equal(0, cert.NativeCertificate.LoadFromBufferPFX(x509.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, "pw"), "pw"));

			using var writer = new SamlwriterCore(null, null);
			writer.SetSigningCertificate(cert);
			writer.SetEncryptionCertificate(cert);
			// an encrypted assertion goes to the engine's XML encryptor
			writer.CreateNew((int)SamlwriterOutputTypes.cstyResponse);
			writer.GetAssertionInfo().AssertionType = 3;
			writer.SetAssertionIssuer("Value=https://idp.example.test");
			writer.AddAssertion();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.Save());
			// a signed message goes to the engine's XML signer
			writer.CreateNew((int)SamlwriterOutputTypes.cstyLogoutRequest);
			writer.GetLogoutRequest().NameID = "Value=bob";
			writer.SetSign(true);
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => writer.Save());
		}

		[Fact]
		public void WriterCoreRefusesWhatItCannotWrite()
		{
			using var writer = new SamlwriterCore(null, null);
			// nothing created yet
			Assert.Equal(30408710, Assert.Throws<sbx200n>(() => writer.Save()).a());
			writer.CreateNew((int)SamlwriterOutputTypes.cstyAuthnRequest);
			// only a response and an authorization decision query carry assertions
			Assert.Equal(1048580, Assert.Throws<sbx200n>(() => writer.AddAssertion()).a());
			// signing without a certificate
			writer.SetSign(true);
			Assert.Equal(1048578, Assert.Throws<sbx200n>(() => writer.Save()).a());
			writer.SetSign(false);
			// the engine has no PAOS binding; an unknown binding value is refused when set
			writer.SetBinding((int)SamlwriterBindings.csbtPAOS);
			Assert.Equal(30408706, Assert.Throws<sbx200n>(() => writer.Save()).a());
			Assert.Equal(30408706, Assert.Throws<sbx200n>(() => writer.SetBinding(6)).a());
		}

		// ---- the library's SAML elements read from parsed XML and written again ----

		private static SBXMLCore.TElXMLDOMDocument ParseXml(string xml)
		{
			var doc = new SBXMLCore.TElXMLDOMDocument();
			doc.LoadFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));
			return doc;
		}

		[Fact]
		public void ProtocolElementsReadFromADocumentKeepTheirContentAndSaveAgain()
		{
			const string P = "xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\"";
			var src = ParseXml("<samlp:ArtifactResponse " + P + " ID=\"_a1\" Version=\"2.0\" IssueInstant=\"2026-12-14T10:00:00Z\">" +
				"<samlp:Status><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/></samlp:Status>" +
				"<samlp:LogoutRequest ID=\"_l1\" Version=\"2.0\" IssueInstant=\"2026-12-14T10:00:00Z\"><saml:NameID>bob</saml:NameID></samlp:LogoutRequest>" +
				"</samlp:ArtifactResponse>");
			var artifact = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
			artifact.LoadFromXML(src.DocumentElement);
			var doc = new SBXMLCore.TElXMLDOMDocument();
			doc.AppendChild(artifact.SaveToXML(doc, null));
			Assert.Contains(">bob</saml:NameID></samlp:LogoutRequest>", doc.DocumentElement.OuterXML);
			// the payload stays in the document it was read from
			Assert.Contains("LogoutRequest", src.DocumentElement.OuterXML);

			var context = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
			context.LoadFromXML(ParseXml("<samlp:RequestedAuthnContext " + P + " Comparison=\"minimum\">" +
				"<saml:AuthnContextClassRef>urn:oasis:names:tc:SAML:2.0:ac:classes:Password</saml:AuthnContextClassRef></samlp:RequestedAuthnContext>").DocumentElement);
			Assert.Equal((short)2, context.Comparison);

			// Evidence is optional in an authorization decision query
			var query = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();
			query.LoadFromXML(ParseXml("<samlp:AuthzDecisionQuery " + P + " ID=\"_q1\" Version=\"2.0\" IssueInstant=\"2026-12-14T10:00:00Z\" Resource=\"https://sp.example.test/doc\">" +
				"<saml:Subject><saml:NameID>bob</saml:NameID></saml:Subject><saml:Action Namespace=\"urn:oasis:names:tc:SAML:1.0:action:rwedc\">Read</saml:Action>" +
				"</samlp:AuthzDecisionQuery>").DocumentElement);
			Assert.Equal("https://sp.example.test/doc", query.Resource);
			Assert.Null(query.Evidence);
		}

		[Fact]
		public void EntityMetadataReadFromADocumentSavesItsProtocolsKeysAndLocationsAsRead()
		{
			var entity = new SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement();
			entity.LoadFromXML(ParseXml("<md:EntityDescriptor xmlns:md=\"urn:oasis:names:tc:SAML:2.0:metadata\" entityID=\"https://sp.example.test\">" +
				"<md:SPSSODescriptor protocolSupportEnumeration=\"urn:oasis:names:tc:SAML:1.1:protocol\">" +
				"<md:KeyDescriptor use=\"signing\"/>" +
				"<md:Organization><md:OrganizationName xml:lang=\"en\">Example</md:OrganizationName>" +
				"<md:OrganizationDisplayName xml:lang=\"en\">Example</md:OrganizationDisplayName><md:OrganizationURL xml:lang=\"en\">https://example.test</md:OrganizationURL></md:Organization>" +
				"<md:AssertionConsumerService Binding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" Location=\"https://sp.example.test/acs\" index=\"0\"/>" +
				"</md:SPSSODescriptor>" +
				"<md:AdditionalMetadataLocation namespace=\"urn:example\">https://sp.example.test/md?a=1&amp;b=2</md:AdditionalMetadataLocation>" +
				"</md:EntityDescriptor>").DocumentElement);
			var doc = new SBXMLCore.TElXMLDOMDocument();
			doc.AppendChild(entity.SaveToXML(doc, null));
			string xml = doc.DocumentElement.OuterXML;
			// a 1.1-only role does not claim 2.0 support
			Assert.Contains("protocolSupportEnumeration=\"urn:oasis:names:tc:SAML:1.1:protocol\"", xml);
			// the schema puts key descriptors before the organization
			Assert.True(xml.IndexOf("KeyDescriptor") < xml.IndexOf("Organization>"));
			Assert.Contains("namespace=\"urn:example\">https://sp.example.test/md?a=1&amp;b=2</", xml);
		}
	}
}
