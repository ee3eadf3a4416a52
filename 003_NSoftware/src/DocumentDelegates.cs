using System;

// Event delegates of the document-side glue cores that no file declares; the cores keep them as events beside the
// calls they make on their owner's event interface (sbx200aw, sbx200o), whose shapes they follow.

/// <summary>ExternalSign of the CAdES signer core: operation id, hash algorithm, parameters, data, signed data out.</summary>
public delegate void sbx200jy(Object A_0, string A_1, string A_2, string A_3, string A_4, string[] A_5);

/// <summary>Archive reader core events: BeforeExtractFile (path, size, data source, extraction path, skip).</summary>
public delegate void sbx200j9(Object A_0, string A_1, long A_2, int[] A_3, string[] A_4, bool[] A_5);
/// <summary>AfterExtractFile (path, size, data source).</summary>
public delegate void sbx200ka(Object A_0, string A_1, long A_2, int A_3);
/// <summary>Progress (processed, total, overall processed, overall total, cancel).</summary>
public delegate void sbx200kb(Object A_0, long A_1, long A_2, long A_3, long A_4, bool[] A_5);
/// <summary>RecipientFound (recipient hash, certificate found).</summary>
public delegate void sbx200kc(Object A_0, byte[] A_1, bool A_2);
/// <summary>DecryptionPasswordNeeded (password target, cancel).</summary>
public delegate void sbx200kd(Object A_0, string A_1, bool[] A_2);
/// <summary>SignatureFound (issuer RDN, serial number, subject key id, certificate found, validate signature, validate chain).</summary>
public delegate void sbx200ke(Object A_0, string A_1, byte[] A_2, byte[] A_3, bool A_4, bool[] A_5, bool[] A_6);
