using System;

// Event delegates of the core classes that no file declares.

/// <summary>RecipientFound of the message decryptor core (sbx200c3): a recipient's issuer DN text, serial number,
/// subject key ID, and whether a matching certificate is loaded (the values it hands to FireRecipientFound).</summary>
public delegate void sbx200sm(Object A_0, String A_1, byte[] A_2, byte[] A_3, bool A_4);

/// <summary>PasswordNeeded of the crypto key manager core (sbx200be): what the password is for; the handler gives the
/// password or cancels (Cryptokeymanager's FirePasswordNeeded(neededFor, password[], cancel[]) in core form).</summary>
public delegate void sbx200mv(Object A_0, String A_1, ref String A_2, ref bool A_3);
