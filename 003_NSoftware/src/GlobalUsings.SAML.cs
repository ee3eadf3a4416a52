// Joins of the SAML item wrappers: the short names the wrappers give their glue objects, which stand in sbx200fi.cs.
global using SAMLAuthzDecisionQueryCore = global::sbx200fi;
global using SAMLLogoutRequestImpl = global::sbx200fj;
global using SAMLManageNameIDRequestImpl = global::sbx200fk;
global using SAMLNameIDMappingRequestImpl = global::sbx200fl;
global using SAMLAssertionInfoImpl = global::sbx200fm;
global using SAMLPOSTBindingImpl = global::sbx200fp;
global using SAMLRedirectBindingImpl = global::sbx200fq;
global using SAMLResponseCore = global::sbx200fr;
// The SAML IdP server component core (sbdependent200/sbx297.cs), named unqualified by the Samlidpserver component.
global using sbx200e7 = global::sbdependent200.sbx200e7;
// The SAML attribute glue object (moved into SBOpenPGPImpl.SAML.Foreign.cs), named sbx200in by its lists and the reader core.
global using sbx200in = global::nsoftware.SecureBlackbox.GlueObjects.SAMLAttribute;
// The readable SAML item glue of async/ZalreNo/SBSAML.cs, under the short names its item wrappers give it.
global using SAMLArtifactCore = global::nsoftware.async.ZalreNo.SAMLArtifactInfo;
global using SAMLAssertionIDRequestCore = global::nsoftware.async.ZalreNo.SAMLAssertionIDRequestInfo;
global using SAMLAuthnQueryCore = global::nsoftware.async.ZalreNo.SAMLAuthnQueryInfo;
global using SAMLAuthnRequestCore = global::nsoftware.async.ZalreNo.SAMLAuthnRequestInfo;
// The same glue under the names the item lists give it.
global using sbx200fb = global::nsoftware.async.ZalreNo.SAMLArtifactInfo;
global using sbx200fc = global::nsoftware.async.ZalreNo.SAMLAssertionIDRequestInfo;
global using sbx200fe = global::nsoftware.async.ZalreNo.SAMLAuthnQueryInfo;
global using sbx200ff = global::nsoftware.async.ZalreNo.SAMLAuthnRequestInfo;
