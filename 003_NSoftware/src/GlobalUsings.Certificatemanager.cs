// Certificatemanager's core (NSoftware/SecureBlackbox/NetStd/sbx200a3.cs, in the NetStd namespace), named unqualified
// by the component.
global using sbx200a3 = global::nsoftware.SecureBlackbox.NetStd.sbx200a3;
