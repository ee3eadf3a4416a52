// The Pgpkeyring component's core is the glue's PGP keyring (SBUtils/sbx200en.cs, "PGPKeyring"), named unqualified;
// the two interfaces the component declares are the keyring's event interface (sbx200em, which the core looks for in
// its owner) and the supercore interception interface (sbx200p).
global using sbx200en = global::SBUtils.sbx200en;
global using MIPGPKeyring = global::sbx200em;
global using MIPGPKeyringKeyManager = global::nsoftware.SecureBlackbox.sbx200p;
