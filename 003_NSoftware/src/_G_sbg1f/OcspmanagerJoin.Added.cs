// The Ocspmanager component and its CRLEntryInfoList name the glue's OCSP manager core and its entry list (G2's
// SBX200t/OCSPManager.cs, namespace SBX200t) unqualified.
global using sbx200dh = global::SBX200t.sbx200dh;
global using sbx200di = global::SBX200t.sbx200di;
