using System;

// Event delegates of the core classes that no file declares.

/// <summary>RecipientFound of the message decryptor core (sbx200c3): a recipient's issuer DN text, serial number,
/// subject key ID, and whether a matching certificate is loaded (the values it hands to FireRecipientFound).</summary>
public delegate void sbx200sm(Object A_0, String A_1, byte[] A_2, byte[] A_3, bool A_4);
