global using sbx200lf = global::nsoftware.SecureBlackbox.sbx200lf;

// Events of the XAdES verifier settings object (sbx200kz), shaped as its Do* methods raise them.

/// <summary>A time-stamp was found: its signer, whether the signer certificate is known; the handler may turn off its validation.</summary>
public delegate void sbx200lg(string A_0, byte[] A_1, byte[] A_2, bool A_3, bool[] A_4, bool[] A_5);

/// <summary>A time-stamp was validated: signer, time, validation result, chain validation result and details.</summary>
public delegate void sbx200lh(string A_0, byte[] A_1, byte[] A_2, string A_3, int A_4, int A_5, int A_6);

/// <summary>A certificate chain was validated: subject, validation result and details.</summary>
public delegate void sbx200li(string A_0, int A_1, int A_2);

/// <summary>A certificate is needed: the URI it may be fetched from (the handler adds it to the known certificates).</summary>
public delegate void sbx200lj(string A_0);

/// <summary>A CRL is needed: the URI it may be fetched from.</summary>
public delegate void sbx200lk(string A_0);

/// <summary>An OCSP response is needed: the URI it may be fetched from.</summary>
public delegate void sbx200ll(string A_0);

// Events of the XAdES verifier core (sbx200hd): the same shapes as its settings object's (it forwards those to its owner).
// (sbx200lb, the time-stamp validated event, stands in PdfVerifierGlue.cs.)

/// <summary>A time-stamp was found (as sbx200lg).</summary>
public delegate void sbx200la(string A_0, byte[] A_1, byte[] A_2, bool A_3, bool[] A_4, bool[] A_5);

/// <summary>A certificate chain was validated (as sbx200li).</summary>
public delegate void sbx200p3(string A_0, int A_1, int A_2);

/// <summary>A certificate is needed (as sbx200lj).</summary>
public delegate void sbx200lc(string A_0);

/// <summary>A CRL is needed (as sbx200lk).</summary>
public delegate void sbx200ld(string A_0);

/// <summary>An OCSP response is needed (as sbx200ll).</summary>
public delegate void sbx200le(string A_0);
