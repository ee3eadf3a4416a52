// Joins for the callers of the algorithm-name tables (SecureBlackbox/sbx200kj.cs) and of the LightChange settings
// classes (NSoftware/SecureBlackbox/LightChange/Sbx200ab.cs): root and SB* files name them unqualified. In the
// build together with those files.
global using sbx200kj = global::SecureBlackbox.sbx200kj;
global using sbx200ab = global::NSoftware.SecureBlackbox.LightChange.sbx200ab;
global using sbx200ac = global::NSoftware.SecureBlackbox.LightChange.sbx200ac;
global using sbx200ad = global::NSoftware.SecureBlackbox.LightChange.sbx200ad;
global using sbx200ae = global::NSoftware.SecureBlackbox.LightChange.sbx200ae;
global using sbx200af = global::NSoftware.SecureBlackbox.LightChange.sbx200af;
global using sbx200ag = global::NSoftware.SecureBlackbox.LightChange.sbx200ag;
// The OCSP response object (moved with its text unchanged to SBX200t/OCSPManager.Foreign.cs) and the CRL object
// (SecureBlackbox/CRL.cs, declared there as "CRL" under the same glue attribute as sbx200w's "Certificate").
global using sbx200dj = global::SBX200t.sbx200dj;
global using sbx200bb = global::SecureBlackbox.CRL;
