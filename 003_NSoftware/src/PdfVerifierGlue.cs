// The PDF signer and verifier cores under the names their components give them (they stand in namespaces sbb and
// SecureBlackbox.NetStd).
global using sbx200ee = global::sbb.sbx200ee;
global using sbx200eh = global::SecureBlackbox.NetStd.sbx200eh;

// Events of the PDF verifier core (sbx200eh), shaped as its owner's Fire calls (sbx200eg) with the sender first; the
// core keeps the handlers a subscriber adds.

/// <summary>A signature was found: its signer, whether the certificate is known; the handler may turn off its validation.</summary>
public delegate void sbx200qh(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);

/// <summary>A signature was validated: its signer and the validation result.</summary>
public delegate void sbx200qi(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);

/// <summary>A certificate chain was validated: subject, validation result and details.</summary>
public delegate void sbx200qj(object sender, string subjectRDN, int validationResult, int validationDetails);

/// <summary>A time-stamp was validated: its signer, time, validation result, chain validation result and details.</summary>
public delegate void sbx200lb(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails);
