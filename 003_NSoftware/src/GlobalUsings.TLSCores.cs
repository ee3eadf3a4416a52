// Root-namespace callers (sbx200bt.cs, sbx200m6.cs) name the server connection entry unqualified; it stands in the
// SBX200B namespace.
global using sbx200bn = SBX200B.sbx200bn;
// The glue's list of server connection entries ("TLSClientEntryList"), named unqualified by the TLSClientEntryList wrapper.
global using sbx200h0 = global::SBUserStorage.sbx200h0;
// The TLS client core base (NSoftware/SecureBlackbox/sbx200bq.cs, namespace nsoftware.SecureBlackbox), the base
// root/SB* client cores derive from (sbx200bp DTLS client, sbx200dh OCSP manager, sbx200gt TLS client, FTPClientImpl).
global using sbx200bq = global::nsoftware.SecureBlackbox.sbx200bq;
// The DTLS client core (SBX200B namespace), named unqualified by the Dtlsclient component.
global using sbx200bp = global::SBX200B.sbx200bp;
// The OCSP manager core and its entries list (SBX200t namespace), named unqualified by the OCSP server core (sbx200dl)
// and the OCSP manager components.
global using sbx200dh = global::SBX200t.sbx200dh;
global using sbx200di = global::SBX200t.sbx200di;
