// Tlsserver (namespace nsoftware.ZalreNo) throws its errors under these names; they are the components' exceptions
// of nsoftware.SecureBlackbox (the Tlsserver-specific one and the general one).
global using ZalreNoTlsserverException = global::nsoftware.SecureBlackbox.SecureBlackboxTlsserverException;
global using ZalreNoException = global::nsoftware.SecureBlackbox.SecureBlackboxException;
