using nsoftware.async.ZalreNo;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

/// <summary>
/// The short load names the SAML reader core (sbx200e9) calls on the readable SAML item glue of SBSAML.cs and on the
/// glue attribute: each is that object's LoadFrom* method.
/// </summary>
public static class SamlReaderItemNames
{
	public static void a(this nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute o, TElSAMLAttributeElement element, TElSAMLSecurityHandler handler) { o.LoadFrom(element, handler); }
	public static void a(this SAMLAssertionIDRequestInfo o, TElSAMLAssertionIDRequestElement element) { o.LoadFromElement(element); }
	public static void a(this SAMLAuthnQueryInfo o, TElSAMLAuthnQueryElement element) { o.LoadFromElement(element); }
	public static void a(this SAMLAuthnRequestInfo o, TElSAMLAuthnRequestElement element) { o.LoadFromElement(element); }
	public static void a(this SAMLArtifactInfo o, TElSAMLArtifact artifact) { o.LoadFromArtifact(artifact); }
}
