// Root names of the glue's typed item lists (SBSSHKeyUtils) that sbclasslists.cs wraps unqualified:
// sbx200hr external crypto, sbx200hs proxy settings, sbx200ht socket settings, sbx200hu TLS settings,
// sbx200hv timestamp info, sbx200hw auth info.
global using sbx200hr = global::SBSSHKeyUtils.sbx200hr;
global using sbx200hs = global::SBSSHKeyUtils.sbx200hs;
global using sbx200ht = global::SBSSHKeyUtils.sbx200ht;
global using sbx200hu = global::SBSSHKeyUtils.sbx200hu;
global using sbx200hv = global::SBSSHKeyUtils.sbx200hv;
global using sbx200hw = global::SBSSHKeyUtils.sbx200hw;
global using sbx200ii = global::nsoftware.SecureBlackbox.GlueObjects.PGPSignature;
global using PGPSignatureImpl = global::nsoftware.SecureBlackbox.GlueObjects.PGPSignature;
