using System;

// Event delegates of the core classes that no file declares.

/// <summary>RecipientFound of the message decryptor core (sbx200c3): a recipient's issuer DN text, serial number,
/// subject key ID, and whether a matching certificate is loaded (the values it hands to FireRecipientFound).</summary>
public delegate void sbx200sm(Object A_0, String A_1, byte[] A_2, byte[] A_3, bool A_4);

/// <summary>PasswordNeeded of the crypto key manager core (sbx200be): what the password is for; the handler gives the
/// password or cancels (Cryptokeymanager's FirePasswordNeeded(neededFor, password[], cancel[]) in core form).</summary>
public delegate void sbx200mv(Object A_0, String A_1, ref String A_2, ref bool A_3);

/// <summary>OnStoreCertificate of the validation helpers (sbx200kw, the XAdES helper): a certificate met while
/// validating, and the URIs it was got from (the helper calls it with both; OfficeSigner's HandleStoreCertificate).</summary>
public delegate void sbx200k3(byte[] A_0, string[] A_1);

/// <summary>OnStoreCRL of the validation helpers: a CRL's bytes and its URIs.</summary>
public delegate void sbx200k4(byte[] A_0, string[] A_1);

/// <summary>OnStoreOCSPResponse of the validation helpers: an OCSP response's bytes and its URIs.</summary>
public delegate void sbx200k5(byte[] A_0, string[] A_1);

/// <summary>OnTLSCertValidate of the HTTPS validation helper (sbx200k2): the server's host name and IP, and the
/// verdict cell the handler may change (as FireTLSCertValidate(serverHostname, serverIP, accept[])).</summary>
public delegate void sbx200k6(string A_0, string A_1, bool[] A_2);

/// <summary>OnTimestampNeeded of the validation helpers: the helper asking, and the time-stamp request text.</summary>
public delegate void sbx200k7(sbx200s A_0, string A_1);

/// <summary>OnStoreCertificate of OfficeSigner (its own event, of the helper's shape sbx200k3).</summary>
public delegate void sbx200kt(byte[] A_0, string[] A_1);

/// <summary>OnStoreCRL of OfficeSigner (shape of sbx200k4).</summary>
public delegate void sbx200ku(byte[] A_0, string[] A_1);

/// <summary>OnStoreOCSPResponse of OfficeSigner (shape of sbx200k5).</summary>
public delegate void sbx200kv(byte[] A_0, string[] A_1);

/// <summary>OnDecryptionPasswordNeeded of the Office decryptor core (sbx200dn): the core asking, and the cancel cell
/// (the form of its owner's FireDecryptionPasswordNeeded(cancelDecryption[]); the handler sets the password and clears
/// the flag to go on).</summary>
public delegate void sbx200p2(Object A_0, bool[] A_1);
