// Event delegates of the message verifier core (nsoftware.SecureBlackbox.sbx200dd) that no file declares; the core keeps
// them as events and raises its findings through the owner's Fire* methods, so their shape is that of those methods.

/// <summary>SignatureFound of the message verifier core: the signer's issuer DN text, serial number and subject key ID,
/// whether its certificate is at hand, and the cells choosing whether to validate the signature and the chain.</summary>
public delegate void sbx200sk(object A_0, string A_1, byte[] A_2, byte[] A_3, bool A_4, bool[] A_5, bool[] A_6);

/// <summary>SignatureValidated of the message verifier core: the signer's issuer DN text, serial number, subject key
/// ID and the validation result.</summary>
public delegate void sbx200sl(object A_0, string A_1, byte[] A_2, byte[] A_3, int A_4);
