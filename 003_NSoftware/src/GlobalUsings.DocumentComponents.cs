// Joins of the document-side components: names the glue and the wrappers use for objects that stand elsewhere.
// The certificate-validation helpers (nsoftware.SecureBlackbox), named unqualified by the root glue cores.
global using sbx200k2 = global::nsoftware.SecureBlackbox.sbx200k2;
global using sbx200kx = global::nsoftware.SecureBlackbox.sbx200kx;
// Glue objects and lists of SBUserStorage (sbx200hx.cs) named unqualified: the signature attribute ("SignatureAttribute" 276)
// and its list item, the JWS settings list ("JWSettingsList"); the user account's alias stands in NSoftware/SecureBlackbox/.
global using sbx200hy = global::SBUserStorage.sbx200hy;
global using sbx200h3 = global::SBUserStorage.sbx200h3;
global using SignatureAttributeImpl = global::SBUserStorage.sbx200hy;
// The Office signed part glue object ("OfficeSignedPart" 4354), item of sbx200dz.
global using sbx200ig = global::nsoftware.SecureBlackbox.GlueObjects.OfficeSignedPart;
global using OfficeSignedPartImpl = global::nsoftware.SecureBlackbox.GlueObjects.OfficeSignedPart;
// The Office signature glue object ("OfficeSignature" 4353, sbx200patch.cs).
global using OfficeSignatureCore = global::sbx200dx;
// The ASiC signature glue object and its list ("ASiCSignature" 8195, sbx200ak.cs).
global using ASiCSignatureImpl = global::ASiCSignature;
global using CoreASiCSignature = global::ASiCSignature;
global using CoreASiCSignatureList = global::ASiCSignatureList;
// The CAdES signer core ("CAdESSigner" 281, CAdESSigner.cs), which the Cadessigner component names sbx200ax.
global using sbx200ax = global::nsoftware.SecureBlackbox.CAdESSigner;
// The Authenticode signature glue object and its list (Nsoftware.DNSSDK200), item of the signer/verifier cores.
global using sbx200au = global::Nsoftware.DNSSDK200.AuthenticodeSignatureInfo;
global using sbx200av = global::Nsoftware.DNSSDK200.AuthenticodeSignatureList;
global using AuthenticodeSignatureCore = global::Nsoftware.DNSSDK200.AuthenticodeSignatureInfo;
// The PDF encryptor core (namespace sbx200j7), named unqualified by the Pdfencryptor component.
global using sbx200ec = global::sbx200j7.sbx200ec;
// The XML key-info glue item ("XMLKeyInfoItem" 1802, namespace nsoftware.async.ZalreNo), named unqualified by XMLKeyInfoItemList.
global using sbx200jb = global::nsoftware.async.ZalreNo.sbx200jb;
// The Office encryptor core (namespace nsoftware.SecureBlackbox.OfficeEncryptor), named unqualified by the Officeencryptor component.
global using sbx200dq = global::nsoftware.SecureBlackbox.OfficeEncryptor.sbx200dq;
// The Authenticode signer core (root AuthenticodeSignerImpl.cs), which the Authenticodesigner component names sbx200ar.
global using sbx200ar = global::AuthenticodeSignerImpl;
// The PDF permissions glue list ("PDFPermissionsList" of sbx200ea), named sbx200ih by the PDFPermissionsList wrapper.
global using sbx200ih = global::nsoftware.SecureBlackbox.GlueObjects.PDFPermissionsList;
