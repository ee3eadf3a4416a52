/*
 * Declares the public enumerations that name option settings and result codes for the
 * nsoftware.SecureBlackbox namespace. There are no methods, fields or shared state. Every member
 * has an explicit number on the default int base, so reordering lines does not change any value,
 * but renumbering a member changes what a stored or passed integer means. Many groups repeat the
 * same member names and numbers under different type names, one per component. A value can move
 * between two such types by casting through int, for example
 * (SoapverifierRevocationChecks)(int)PdfsignerRevocationChecks.crcAuto gives crcAuto because both
 * are 1.
 */
#region Using Directives
using System; // For basic .NET functionality
using System.Runtime.InteropServices; // For DllImport
using System.Collections; // For ArrayList and IList
using System.Collections.Generic; // For List<>
using System.Text; // For StringBuilder


#endregion

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The values run 0 to 2 with no gaps. Any new member needs a number not already used here, or an
/// integer written under the old meaning will read back as a different name.
/// </summary>
public enum FileDataSources {
   fdsFile = 0,
   fdsStream = 1,
   fdsBuffer = 2
};

/// <summary>
/// cttText is 0, so a field of this type left at its default value selects text, not binary.
/// </summary>
public enum FtpclientTransferTypes {
   cttText = 0,
   cttBinary = 1
};

/// <summary>
/// chvHTTP10 is 0, so an unset value of this type names the first member rather than chvHTTP11.
/// </summary>
public enum HTTPVersions {
   chvHTTP10 = 0,
   chvHTTP11 = 1
};

/// <summary>
/// The same five names and numbers appear in the two Publickeycrypto encoding enums and the two
/// Symmetriccrypto encoding enums. Because these are distinct types, assigning one to another needs
/// a cast through int. The value carries over unchanged, for example cetBase64 stays 2.
/// </summary>
public enum HashfunctionOutputEncodings {
   cetDefault = 0,
   cetBinary = 1,
   cetBase64 = 2,
   cetCompact = 3,
   cetJSON = 4
};

/// <summary>
/// The members and numbers 0 to 3 are repeated exactly by OauthclientKeepAlivePolicies,
/// RestclientKeepAlivePolicies and SoapclientKeepAlivePolicies. Any edit here must be mirrored in
/// those three, or int casts between them will land on different names.
/// </summary>
public enum HttpclientKeepAlivePolicies {
   ckapStandardDefined = 0,
   ckapPreferKeepAlive = 1,
   ckapRelyOnServer = 2,
   ckapKeepAlivesDisabled = 3
};

/// <summary>
/// eoLocal is 0 and is the default. The same pair is repeated for the OCSP, REST, SAML identity
/// provider, SAML service provider, TLS client and TLS server error origin types.
/// </summary>
public enum HttpserverErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

/// <summary>
/// The numbers rise from esInfo (0) to esFatal (2). A comparison such as severity &gt;=
/// HttpserverErrorSeverities.esWarning therefore selects both warnings and fatal errors.
/// </summary>
public enum HttpserverErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

/// <summary>
/// The nonzero members are distinct powers of two (1, 2, 4, 8), so they can be combined with
/// bitwise OR. The type has no [Flags] attribute, so a combination such as otCertificate |
/// otPublicKey holds 5, has no name, and ToString() returns "5". OR with otUnknown (0) changes
/// nothing.
/// </summary>
public enum KMIPObjectTypes {
   otUnknown = 0,
   otCertificate = 1,
   otSymmetricKey = 2,
   otPublicKey = 4,
   otPrivateKey = 8
};

/// <summary>
/// These names and numbers are identical to KmipserverEncoderTypes. As separate types, a client
/// setting cannot be assigned to a server setting without a cast.
/// </summary>
public enum KmipclientEncoderTypes {
   etTTLV = 0,
   etXML = 1,
   etJSON = 2
};

/// <summary>
/// svtValid is 0, so a result field that was never assigned reads as valid. Values 0 to 4 match
/// every other svt-prefixed result enum and SignatureValidities.
/// </summary>
public enum KmipclientSignatureValidationResults {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

public enum KmipserverEncoderTypes {
   etTTLV = 0,
   etXML = 1,
   etJSON = 2
};

/// <summary>
/// The numbers rise from mpLowest (0) to mpHighest (4), with mpNormal in the middle at 2. The
/// default value is therefore mpLowest, not mpNormal.
/// </summary>
public enum MailPriorities {
   mpLowest = 0,
   mpLow = 1,
   mpNormal = 2,
   mpHigh = 3,
   mpHighest = 4
};

public enum MailSignatureFormats {
   msMultipartSigned = 0,
   msSignedData = 1
};

/// <summary>
/// These nine members, 0 to 8, are shared by name and number with RevocationCheckKinds and the
/// Officesigner, Officeverifier, Pdfsigner, Pdfverifier, Soapsigner and Soapverifier revocation
/// enums. crcNone is 0 and is the default.
/// </summary>
public enum MailreaderRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

/// <summary>
/// MailwriterHeaderEncodings and MailwriterTextEncodings have these same four members and numbers.
/// Being distinct types, a header setting cannot be passed where an attachment or text setting is
/// expected without a cast.
/// </summary>
public enum MailwriterAttachEncodings {
   meAuto = 0,
   me8bit = 1,
   meBase64 = 2,
   meQuotedPrintable = 3
};

public enum MailwriterHeaderEncodings {
   meAuto = 0,
   me8bit = 1,
   meBase64 = 2,
   meQuotedPrintable = 3
};

public enum MailwriterTextEncodings {
   meAuto = 0,
   me8bit = 1,
   meBase64 = 2,
   meQuotedPrintable = 3
};

/// <summary>
/// stUnknown is 0, so an unset value reads as unknown rather than as any of the three concrete
/// signature kinds.
/// </summary>
public enum MessagesignerSignatureTypes {
   stUnknown = 0,
   stPKCS1Detached = 1,
   stPKCS7Detached = 2,
   stPKCS7Enveloping = 3
};

public enum MessagetimestampverifierSignatureValidationResults {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

public enum MessageverifierSignatureValidationResults {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

/// <summary>
/// oaNone is 0 and is the default. The two concrete algorithms follow at 1 and 2.
/// </summary>
public enum OTPAlgorithms {
   oaNone = 0,
   oaHmac = 1,
   oaTime = 2
};

/// <summary>
/// ogtAuthorizationCode is 0, so it is what a field of this type holds before assignment.
/// </summary>
public enum OauthclientGrantTypes {
   ogtAuthorizationCode = 0,
   ogtImplicit = 1,
   ogtPasswordCredentials = 2,
   ogtClientCredentials = 3
};

public enum OauthclientKeepAlivePolicies {
   ckapStandardDefined = 0,
   ckapPreferKeepAlive = 1,
   ckapRelyOnServer = 2,
   ckapKeepAlivesDisabled = 3
};

public enum OcspserverErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

public enum OcspserverErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

/// <summary>
/// These six members are repeated with identical numbers as OfficequicksignerSignatureTypes and
/// OfficesignerSignatureTypes.
/// </summary>
public enum OfficeSignatureTypes {
   ostDefault = 0,
   ostBinaryCryptoAPI = 1,
   ostBinaryXML = 2,
   ostOpenXML = 3,
   ostOpenXPS = 4,
   ostOpenDocument = 5
};

/// <summary>
/// odfUnknown is 0. The same five members and numbers are used by the encryptor, quicksigner,
/// signer and verifier document format types.
/// </summary>
public enum OfficedecryptorDocumentFormats {
   odfUnknown = 0,
   odfBinary = 1,
   odfOpenXML = 2,
   odfOpenXPS = 3,
   odfOpenDocument = 4
};

/// <summary>
/// These are identical in names and numbers to OfficeencryptorEncryptionTypes. oetDefault is 0 and
/// is distinct from every named scheme.
/// </summary>
public enum OfficedecryptorEncryptionTypes {
   oetDefault = 0,
   oetBinaryRC4 = 1,
   oetBinaryRC4CryptoAPI = 2,
   oetOpenXMLStandard = 3,
   oetOpenXMLAgile = 4,
   oetOpenDocument = 5
};

public enum OfficeencryptorDocumentFormats {
   odfUnknown = 0,
   odfBinary = 1,
   odfOpenXML = 2,
   odfOpenXPS = 3,
   odfOpenDocument = 4
};

public enum OfficeencryptorEncryptionTypes {
   oetDefault = 0,
   oetBinaryRC4 = 1,
   oetBinaryRC4CryptoAPI = 2,
   oetOpenXMLStandard = 3,
   oetOpenXMLAgile = 4,
   oetOpenDocument = 5
};

public enum OfficequicksignerDocumentFormats {
   odfUnknown = 0,
   odfBinary = 1,
   odfOpenXML = 2,
   odfOpenXPS = 3,
   odfOpenDocument = 4
};

public enum OfficequicksignerSignatureTypes {
   ostDefault = 0,
   ostBinaryCryptoAPI = 1,
   ostBinaryXML = 2,
   ostOpenXML = 3,
   ostOpenXPS = 4,
   ostOpenDocument = 5
};

/// <summary>
/// cvtValid is 0 and cvtCantBeEstablished is 3. The same four members appear for Officeverifier,
/// Pdfverifier, Samlreader, Soapsigner and Soapverifier chain results.
/// </summary>
public enum OfficesignerChainValidationResults {
   cvtValid = 0,
   cvtValidButUntrusted = 1,
   cvtInvalid = 2,
   cvtCantBeEstablished = 3
};

public enum OfficesignerDocumentFormats {
   odfUnknown = 0,
   odfBinary = 1,
   odfOpenXML = 2,
   odfOpenXPS = 3,
   odfOpenDocument = 4
};

public enum OfficesignerRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum OfficesignerSignatureTypes {
   ostDefault = 0,
   ostBinaryCryptoAPI = 1,
   ostBinaryXML = 2,
   ostOpenXML = 3,
   ostOpenXPS = 4,
   ostOpenDocument = 5
};

/// <summary>
/// There are seventeen members, 0 to 16: the basic forms at 1 to 8 and the extended forms at 9 to
/// 16. A fixed offset does not pair them. xafBES 2 maps to xafExtendedBES 9 (+7) and xafX 6 maps to
/// xafExtendedX 13 (+7), but the extra xafExtendedXLong at 14 makes xafXL 7 map to xafExtendedXL 15
/// (+8).
/// </summary>
public enum OfficesignerXAdESForms {
   xafUnknown = 0,
   xafBasic = 1,
   xafBES = 2,
   xafEPES = 3,
   xafT = 4,
   xafC = 5,
   xafX = 6,
   xafXL = 7,
   xafA = 8,
   xafExtendedBES = 9,
   xafExtendedEPES = 10,
   xafExtendedT = 11,
   xafExtendedC = 12,
   xafExtendedX = 13,
   xafExtendedXLong = 14,
   xafExtendedXL = 15,
   xafExtendedA = 16
};

/// <summary>
/// xavUnknown is 0. The numbers then rise 1 to 4 in the same order as the digits in the member
/// names.
/// </summary>
public enum OfficesignerXAdESVersions {
   xavUnknown = 0,
   xav111 = 1,
   xav122 = 2,
   xav132 = 3,
   xav141 = 4
};

public enum OfficeverifierChainValidationResults {
   cvtValid = 0,
   cvtValidButUntrusted = 1,
   cvtInvalid = 2,
   cvtCantBeEstablished = 3
};

public enum OfficeverifierDocumentFormats {
   odfUnknown = 0,
   odfBinary = 1,
   odfOpenXML = 2,
   odfOpenXPS = 3,
   odfOpenDocument = 4
};

/// <summary>
/// There are twenty members, 0 to 19, identical to QualifiedStatuses, PdfverifierQualifieds and
/// SoapverifierQualifieds. sqsUnknown (0) and sqsNone (1) are separate values, so an unset field
/// reads as unknown rather than none.
/// </summary>
public enum OfficeverifierQualifieds {
   sqsUnknown = 0,
   sqsNone = 1,
   sqsGranted = 2,
   sqsWithdrawn = 3,
   sqsSetByNationalLaw = 4,
   sqsDeprecatedByNationalLaw = 5,
   sqsRecognizedAtNationalLevel = 6,
   sqsDeprecatedAtNationalLevel = 7,
   sqsUnderSupervision = 8,
   sqsSupervisionInCessation = 9,
   sqsSupervisionCeased = 10,
   sqsSupervisionRevoked = 11,
   sqsAccredited = 12,
   sqsAccreditationCeased = 13,
   sqsAccreditationRevoked = 14,
   sqsInAccordance = 15,
   sqsExpired = 16,
   sqsSuspended = 17,
   sqsRevoked = 18,
   sqsNotInAccordance = 19
};

public enum OfficeverifierRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum OfficeverifierSignatureValidationResults {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

public enum OfficeverifierXAdESForms {
   xafUnknown = 0,
   xafBasic = 1,
   xafBES = 2,
   xafEPES = 3,
   xafT = 4,
   xafC = 5,
   xafX = 6,
   xafXL = 7,
   xafA = 8,
   xafExtendedBES = 9,
   xafExtendedEPES = 10,
   xafExtendedT = 11,
   xafExtendedC = 12,
   xafExtendedX = 13,
   xafExtendedXLong = 14,
   xafExtendedXL = 15,
   xafExtendedA = 16
};

public enum OfficeverifierXAdESVersions {
   xavUnknown = 0,
   xav111 = 1,
   xav122 = 2,
   xav132 = 3,
   xav141 = 4
};

/// <summary>
/// rpmNone is 0, so replay protection mode defaults to the first member.
/// </summary>
public enum OtpReplayProtectionModes {
   rpmNone = 0,
   rpmStateless = 1,
   rpmStateful = 2
};

/// <summary>
/// The numbers rise from psacNone (0) to psacAll (3).
/// </summary>
public enum PDFSignatureAllowedChanges {
   psacNone = 0,
   psacFillInForms = 1,
   psacComment = 2,
   psacAll = 3
};

/// <summary>
/// pslLegacy is 0 and is the default. pslDocumentTimestamp comes last at 4.
/// </summary>
public enum PDFSignatureLevels {
   pslLegacy = 0,
   pslBES = 1,
   pslEPES = 2,
   pslLTV = 3,
   pslDocumentTimestamp = 4
};

public enum PDFWidgetBackgroundStyles {
   pwbsDefault = 0,
   pwbsNoBackground = 1,
   pwbsCustom = 2
};

/// <summary>
/// pwitJPEG2000 is 0, so the default is that member rather than pwitJPEG at 1.
/// </summary>
public enum PDFWidgetImageTypes {
   pwitJPEG2000 = 0,
   pwitJPEG = 1,
   pwitCustom = 2
};

public enum PGPCertificationTypes {
   pctGeneric = 0,
   pctPersona = 1,
   pctCasual = 2,
   pctPositive = 3
};

/// <summary>
/// pkvStrictlyValid is 0 and pkvUnknown is 4. An unset value of this type therefore reads as
/// strictly valid, unlike the enums here that start with an unknown member.
/// </summary>
public enum PGPKeyValidities {
   pkvStrictlyValid = 0,
   pkvValid = 1,
   pkvInvalid = 2,
   pkvFailure = 3,
   pkvUnknown = 4
};

/// <summary>
/// These names and numbers match PgpwriterProtections. They rise from pptNone (0) to pptHigh (3).
/// </summary>
public enum PGPProtectionTypes {
   pptNone = 0,
   pptLow = 1,
   pptNormal = 2,
   pptHigh = 3
};

/// <summary>
/// There are sixteen members numbered consecutively 0 to 15, with pscNotSpecified last. The default
/// is therefore pscDocument.
/// </summary>
public enum PGPSignatureClasses {
   pscDocument = 0,
   pscTextDocument = 1,
   pscStandalone = 2,
   pscUIDGeneric = 3,
   pscUIDPersona = 4,
   pscUIDCasual = 5,
   pscUIDPositive = 6,
   pscSubkeyBinding = 7,
   pscPublicKeyBinding = 8,
   pscDirectKey = 9,
   pscKeyRevocation = 10,
   pscSubkeyRevocation = 11,
   pscCertRevocation = 12,
   pscTimestamp = 13,
   pscThirdParty = 14,
   pscNotSpecified = 15
};

/// <summary>
/// psvValid is 0 and psvUnknown is 4, the same end positions as PGPKeyValidities. The members in
/// between differ, so the two types cannot be mapped by int cast.
/// </summary>
public enum PGPSignatureValidities {
   psvValid = 0,
   psvCorrupted = 1,
   psvUnknownAlgorithm = 2,
   psvNoKey = 3,
   psvUnknown = 4
};

public enum PdfdecryptorEncryptionTypes {
   petNone = 0,
   petPassword = 1,
   petCertificate = 2
};

/// <summary>
/// Numbering starts at 1 with no member for 0. default(PdfencryptorEncryptionTypes) still holds 0,
/// which has no name here, and its ToString() returns "0". petPassword and petCertificate keep the
/// numbers 1 and 2 used by the decryptor, signer and verifier variants.
/// </summary>
public enum PdfencryptorEncryptionTypes {
   petPassword = 1,
   petCertificate = 2
};

public enum PdfsignerEncryptionTypes {
   petNone = 0,
   petPassword = 1,
   petCertificate = 2
};

public enum PdfsignerRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum PdfverifierChainValidationResults {
   cvtValid = 0,
   cvtValidButUntrusted = 1,
   cvtInvalid = 2,
   cvtCantBeEstablished = 3
};

public enum PdfverifierEncryptionTypes {
   petNone = 0,
   petPassword = 1,
   petCertificate = 2
};

public enum PdfverifierQualifieds {
   sqsUnknown = 0,
   sqsNone = 1,
   sqsGranted = 2,
   sqsWithdrawn = 3,
   sqsSetByNationalLaw = 4,
   sqsDeprecatedByNationalLaw = 5,
   sqsRecognizedAtNationalLevel = 6,
   sqsDeprecatedAtNationalLevel = 7,
   sqsUnderSupervision = 8,
   sqsSupervisionInCessation = 9,
   sqsSupervisionCeased = 10,
   sqsSupervisionRevoked = 11,
   sqsAccredited = 12,
   sqsAccreditationCeased = 13,
   sqsAccreditationRevoked = 14,
   sqsInAccordance = 15,
   sqsExpired = 16,
   sqsSuspended = 17,
   sqsRevoked = 18,
   sqsNotInAccordance = 19
};

public enum PdfverifierRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum PdfverifierSignatureValidationResults {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

public enum PgpwriterProtections {
   pptNone = 0,
   pptLow = 1,
   pptNormal = 2,
   pptHigh = 3
};

/// <summary>
/// patNoAuthentication is 0. The three schemes follow at 1 to 3.
/// </summary>
public enum ProxyAuthTypes {
   patNoAuthentication = 0,
   patBasic = 1,
   patDigest = 2,
   patNTLM = 3
};

/// <summary>
/// cptNone is 0. cptHTTP is numbered 4, after cptWebTunnel, so adding a proxy kind must start at 5.
/// </summary>
public enum ProxyTypes {
   cptNone = 0,
   cptSocks4 = 1,
   cptSocks5 = 2,
   cptWebTunnel = 3,
   cptHTTP = 4
};

public enum PublickeycryptoInputEncodings {
   cetDefault = 0,
   cetBinary = 1,
   cetBase64 = 2,
   cetCompact = 3,
   cetJSON = 4
};

public enum PublickeycryptoOutputEncodings {
   cetDefault = 0,
   cetBinary = 1,
   cetBase64 = 2,
   cetCompact = 3,
   cetJSON = 4
};

public enum PublickeycryptoSignatureValidationResults {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

/// <summary>
/// This set matches, name for name and number for number, the per-component Qualifieds enums.
/// </summary>
public enum QualifiedStatuses {
   sqsUnknown = 0,
   sqsNone = 1,
   sqsGranted = 2,
   sqsWithdrawn = 3,
   sqsSetByNationalLaw = 4,
   sqsDeprecatedByNationalLaw = 5,
   sqsRecognizedAtNationalLevel = 6,
   sqsDeprecatedAtNationalLevel = 7,
   sqsUnderSupervision = 8,
   sqsSupervisionInCessation = 9,
   sqsSupervisionCeased = 10,
   sqsSupervisionRevoked = 11,
   sqsAccredited = 12,
   sqsAccreditationCeased = 13,
   sqsAccreditationRevoked = 14,
   sqsInAccordance = 15,
   sqsExpired = 16,
   sqsSuspended = 17,
   sqsRevoked = 18,
   sqsNotInAccordance = 19
};

/// <summary>
/// crapmAuto is 2, not 0. An unset value therefore selects crapmCompatible.
/// </summary>
public enum RenegotiationAttackPreventionModes {
   crapmCompatible = 0,
   crapmStrict = 1,
   crapmAuto = 2
};

public enum RestclientKeepAlivePolicies {
   ckapStandardDefined = 0,
   ckapPreferKeepAlive = 1,
   ckapRelyOnServer = 2,
   ckapKeepAlivesDisabled = 3
};

public enum RestserverErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

public enum RestserverErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

/// <summary>
/// crcAnyCRLOrOCSP (7) and crcAnyOCSPOrCRL (8) differ only in the order of the names but are
/// separate values, so a switch over this type must handle both.
/// </summary>
public enum RevocationCheckKinds {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum SAMLAssertionStatementTypes {
   csastAuthn = 0,
   csastAttribute = 1,
   csastAuthzDecision = 2
};

public enum SAMLAssertionTypes {
   csatAssertionIDRef = 0,
   csatAssertionURIRef = 1,
   csatAssertion = 2,
   csatEncryptedAssertion = 3
};

/// <summary>
/// cacctNone is 0. The four comparison kinds follow at 1 to 4.
/// </summary>
public enum SAMLAuthnContextComparisons {
   cacctNone = 0,
   cacctExact = 1,
   cacctMinimum = 2,
   cacctMaximum = 3,
   cacctBetter = 4
};

public enum SAMLAuthnRefTypes {
   cacrtUnknown = 0,
   cacrtClass = 1,
   cacrtDecl = 2
};

public enum SAMLConditionTypes {
   csctAudienceRestriction = 0,
   csctOneTimeUse = 1,
   csctProxyRestriction = 2
};

public enum SAMLDecisions {
   csadnPermit = 0,
   csadnDeny = 1,
   csadnIndeterminate = 2
};

public enum SAMLPOSTBindingModes {
   cspmClient = 0,
   cspmServer = 1
};

public enum SAMLResponseTypes {
   csrtResponse = 0,
   csrtArtifactResponse = 1,
   csrtNameIDMappingResponse = 2
};

/// <summary>
/// cftUnknown sits at 4, in the middle, and more specific kinds follow at 5 to 8. A range test such
/// as value &gt;= cftUnknown also matches cftSocket, cftCharDevice, cftBlockDevice and cftFIFO.
/// </summary>
public enum SFTPFileTypes {
   cftFile = 0,
   cftDirectory = 1,
   cftSymblink = 2,
   cftSpecial = 3,
   cftUnknown = 4,
   cftSocket = 5,
   cftCharDevice = 6,
   cftBlockDevice = 7,
   cftFIFO = 8
};

/// <summary>
/// There are nine formats, 0 to 8, with ckfOpenSSH at 0 as the default.
/// </summary>
public enum SSHKeyFormats {
   ckfOpenSSH = 0,
   ckfOpenSSH2 = 1,
   ckfIETF = 2,
   ckfPuTTY = 3,
   ckfX509 = 4,
   ckfBinary = 5,
   ckfSSH1 = 6,
   ckfPGP = 7,
   ckfPKCS8 = 8
};

/// <summary>
/// smDefault (0) is a separate value from smNoTLS (1), so an unset mode is not the same as an
/// explicit no-TLS choice.
/// </summary>
public enum SSLModes {
   smDefault = 0,
   smNoTLS = 1,
   smExplicitTLS = 2,
   smImplicitTLS = 3
};

public enum SamlidpserverErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

public enum SamlidpserverErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

/// <summary>
/// These six binding members, 0 to 5, are shared by the SingleSignOn variant, SamlreaderBindings,
/// both Samlspserver binding types and SamlwriterBindings.
/// </summary>
public enum SamlidpserverPreferredSingleLogoutResponseBindings {
   csbtNone = 0,
   csbtSOAP = 1,
   csbtPAOS = 2,
   csbtRedirect = 3,
   csbtPOST = 4,
   csbtArtifact = 5
};

public enum SamlidpserverPreferredSingleSignOnResponseBindings {
   csbtNone = 0,
   csbtSOAP = 1,
   csbtPAOS = 2,
   csbtRedirect = 3,
   csbtPOST = 4,
   csbtArtifact = 5
};

public enum SamlreaderBindings {
   csbtNone = 0,
   csbtSOAP = 1,
   csbtPAOS = 2,
   csbtRedirect = 3,
   csbtPOST = 4,
   csbtArtifact = 5
};

public enum SamlreaderChainValidationResults {
   cvtValid = 0,
   cvtValidButUntrusted = 1,
   cvtInvalid = 2,
   cvtCantBeEstablished = 3
};

/// <summary>
/// There are twelve members, 0 to 11, identical to SamlwriterOutputTypes. cstyResponse is the last
/// at 11.
/// </summary>
public enum SamlreaderInputTypes {
   cstyNone = 0,
   cstyAssertionIDRequest = 1,
   cstySubjectQuery = 2,
   cstyAuthnQuery = 3,
   cstyAttributeQuery = 4,
   cstyAuthzDecisionQuery = 5,
   cstyAuthnRequest = 6,
   cstyManageNameIDRequest = 7,
   cstyLogoutRequest = 8,
   cstyNameIDMappingRequest = 9,
   cstyArtifactResolve = 10,
   cstyResponse = 11
};

/// <summary>
/// Values 0 to 4 line up with the svt-prefixed results, and xsvReferenceCorrupted adds 5.
/// SoapverifierSignatureValidationResults has the same six. Casting 5 into an svt type gives a
/// value with no name.
/// </summary>
public enum SamlreaderSignatureValidationResults {
   xsvValid = 0,
   xsvUnknown = 1,
   xsvCorrupted = 2,
   xsvSignerNotFound = 3,
   xsvFailure = 4,
   xsvReferenceCorrupted = 5
};

public enum SamlspserverErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

public enum SamlspserverErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

public enum SamlspserverPreferredIDPToSPBindings {
   csbtNone = 0,
   csbtSOAP = 1,
   csbtPAOS = 2,
   csbtRedirect = 3,
   csbtPOST = 4,
   csbtArtifact = 5
};

public enum SamlspserverSPToIDPBindings {
   csbtNone = 0,
   csbtSOAP = 1,
   csbtPAOS = 2,
   csbtRedirect = 3,
   csbtPOST = 4,
   csbtArtifact = 5
};

public enum SamlwriterBindings {
   csbtNone = 0,
   csbtSOAP = 1,
   csbtPAOS = 2,
   csbtRedirect = 3,
   csbtPOST = 4,
   csbtArtifact = 5
};

public enum SamlwriterOutputTypes {
   cstyNone = 0,
   cstyAssertionIDRequest = 1,
   cstySubjectQuery = 2,
   cstyAuthnQuery = 3,
   cstyAttributeQuery = 4,
   cstyAuthzDecisionQuery = 5,
   cstyAuthnRequest = 6,
   cstyManageNameIDRequest = 7,
   cstyLogoutRequest = 8,
   cstyNameIDMappingRequest = 9,
   cstyArtifactResolve = 10,
   cstyResponse = 11
};

/// <summary>
/// stpcDefault is 0. The three named configurations follow at 1 to 3.
/// </summary>
public enum SecureTransportPredefinedConfigurations {
   stpcDefault = 0,
   stpcCompatible = 1,
   stpcComprehensiveInsecure = 2,
   stpcHighlySecure = 3
};

public enum SignatureValidities {
   svtValid = 0,
   svtUnknown = 1,
   svtCorrupted = 2,
   svtSignerNotFound = 3,
   svtFailure = 4
};

public enum SoapclientKeepAlivePolicies {
   ckapStandardDefined = 0,
   ckapPreferKeepAlive = 1,
   ckapRelyOnServer = 2,
   ckapKeepAlivesDisabled = 3
};

public enum SoapclientSOAPResponseTypes {
   srtUnknown = 0,
   srtBinary = 1,
   srtXMLDocument = 2,
   srtSOAPMessage = 3
};

/// <summary>
/// spvAuto is 0, so the version choice defaults to automatic.
/// </summary>
public enum SoapclientSOAPVersions {
   spvAuto = 0,
   spv11 = 1,
   spv12 = 2
};

/// <summary>
/// These eight methods, 0 to 7, are shared with the Soapsigner and Soapverifier canonicalization
/// types. The _v1_1 members come after cxcmMinCanon at 6 and 7.
/// </summary>
public enum SoapquicksignerCanonicalizationMethods {
   cxcmNone = 0,
   cxcmCanon = 1,
   cxcmCanonComment = 2,
   cxcmExclCanon = 3,
   cxcmExclCanonComment = 4,
   cxcmMinCanon = 5,
   cxcmCanon_v1_1 = 6,
   cxcmCanonComment_v1_1 = 7
};

/// <summary>
/// cwecNone is 4, the last member. A value never assigned is therefore cwecInSignature, not none.
/// </summary>
public enum SoapquicksignerEmbedCertificateMethods {
   cwecInSignature = 0,
   cwecInBinarySecurityToken = 1,
   cwecInSignedBinarySecurityToken = 2,
   cwecInBinarySecurityTokenAndSignature = 3,
   cwecNone = 4
};

/// <summary>
/// sstUnknown is 0. Identical numbers are used by SoapsignerSignatureTypes and
/// SoapverifierSignatureTypes.
/// </summary>
public enum SoapquicksignerSignatureTypes {
   sstUnknown = 0,
   sstWSSSignature = 1,
   sstSOAPSignature = 2
};

public enum SoapsignerCanonicalizationMethods {
   cxcmNone = 0,
   cxcmCanon = 1,
   cxcmCanonComment = 2,
   cxcmExclCanon = 3,
   cxcmExclCanonComment = 4,
   cxcmMinCanon = 5,
   cxcmCanon_v1_1 = 6,
   cxcmCanonComment_v1_1 = 7
};

public enum SoapsignerChainValidationResults {
   cvtValid = 0,
   cvtValidButUntrusted = 1,
   cvtInvalid = 2,
   cvtCantBeEstablished = 3
};

public enum SoapsignerEmbedCertificateMethods {
   cwecInSignature = 0,
   cwecInBinarySecurityToken = 1,
   cwecInSignedBinarySecurityToken = 2,
   cwecInBinarySecurityTokenAndSignature = 3,
   cwecNone = 4
};

public enum SoapsignerRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum SoapsignerSignatureTypes {
   sstUnknown = 0,
   sstWSSSignature = 1,
   sstSOAPSignature = 2
};

public enum SoapsignerXAdESForms {
   xafUnknown = 0,
   xafBasic = 1,
   xafBES = 2,
   xafEPES = 3,
   xafT = 4,
   xafC = 5,
   xafX = 6,
   xafXL = 7,
   xafA = 8,
   xafExtendedBES = 9,
   xafExtendedEPES = 10,
   xafExtendedT = 11,
   xafExtendedC = 12,
   xafExtendedX = 13,
   xafExtendedXLong = 14,
   xafExtendedXL = 15,
   xafExtendedA = 16
};

public enum SoapsignerXAdESVersions {
   xavUnknown = 0,
   xav111 = 1,
   xav122 = 2,
   xav132 = 3,
   xav141 = 4
};

public enum SoapverifierCanonicalizationMethods {
   cxcmNone = 0,
   cxcmCanon = 1,
   cxcmCanonComment = 2,
   cxcmExclCanon = 3,
   cxcmExclCanonComment = 4,
   cxcmMinCanon = 5,
   cxcmCanon_v1_1 = 6,
   cxcmCanonComment_v1_1 = 7
};

public enum SoapverifierChainValidationResults {
   cvtValid = 0,
   cvtValidButUntrusted = 1,
   cvtInvalid = 2,
   cvtCantBeEstablished = 3
};

public enum SoapverifierQualifieds {
   sqsUnknown = 0,
   sqsNone = 1,
   sqsGranted = 2,
   sqsWithdrawn = 3,
   sqsSetByNationalLaw = 4,
   sqsDeprecatedByNationalLaw = 5,
   sqsRecognizedAtNationalLevel = 6,
   sqsDeprecatedAtNationalLevel = 7,
   sqsUnderSupervision = 8,
   sqsSupervisionInCessation = 9,
   sqsSupervisionCeased = 10,
   sqsSupervisionRevoked = 11,
   sqsAccredited = 12,
   sqsAccreditationCeased = 13,
   sqsAccreditationRevoked = 14,
   sqsInAccordance = 15,
   sqsExpired = 16,
   sqsSuspended = 17,
   sqsRevoked = 18,
   sqsNotInAccordance = 19
};

public enum SoapverifierRevocationChecks {
   crcNone = 0,
   crcAuto = 1,
   crcAllCRL = 2,
   crcAllOCSP = 3,
   crcAllCRLAndOCSP = 4,
   crcAnyCRL = 5,
   crcAnyOCSP = 6,
   crcAnyCRLOrOCSP = 7,
   crcAnyOCSPOrCRL = 8
};

public enum SoapverifierSignatureTypes {
   sstUnknown = 0,
   sstWSSSignature = 1,
   sstSOAPSignature = 2
};

public enum SoapverifierSignatureValidationResults {
   xsvValid = 0,
   xsvUnknown = 1,
   xsvCorrupted = 2,
   xsvSignerNotFound = 3,
   xsvFailure = 4,
   xsvReferenceCorrupted = 5
};

public enum SoapverifierXAdESForms {
   xafUnknown = 0,
   xafBasic = 1,
   xafBES = 2,
   xafEPES = 3,
   xafT = 4,
   xafC = 5,
   xafX = 6,
   xafXL = 7,
   xafA = 8,
   xafExtendedBES = 9,
   xafExtendedEPES = 10,
   xafExtendedT = 11,
   xafExtendedC = 12,
   xafExtendedX = 13,
   xafExtendedXLong = 14,
   xafExtendedXL = 15,
   xafExtendedA = 16
};

public enum SoapverifierXAdESVersions {
   xavUnknown = 0,
   xav111 = 1,
   xav122 = 2,
   xav132 = 3,
   xav141 = 4
};

public enum SymmetriccryptoInputEncodings {
   cetDefault = 0,
   cetBinary = 1,
   cetBase64 = 2,
   cetCompact = 3,
   cetJSON = 4
};

/// <summary>
/// There are eight members, 0 to 7, with scmDefault at 0 kept separate from the named modes.
/// </summary>
public enum SymmetriccryptoModes {
   scmDefault = 0,
   scmECB = 1,
   scmCBC = 2,
   scmCTR = 3,
   scmCFB8 = 4,
   scmGCM = 5,
   scmCCM = 6,
   scmPoly1305 = 7
};

public enum SymmetriccryptoOutputEncodings {
   cetDefault = 0,
   cetBinary = 1,
   cetBase64 = 2,
   cetCompact = 3,
   cetJSON = 4
};

/// <summary>
/// scpNone is 0 and is the default.
/// </summary>
public enum SymmetriccryptoPaddings {
   scpNone = 0,
   scpPKCS5 = 1,
   scpANSIX923 = 2
};

/// <summary>
/// There are fifteen kinds, 0 to 14, with tstUnknown at 0. tstArchive, tstArchive2 and tstArchive3
/// are distinct consecutive values 7 to 9.
/// </summary>
public enum TimestampTypes {
   tstUnknown = 0,
   tstLegacy = 1,
   tstTrusted = 2,
   tstGeneric = 3,
   tstESC = 4,
   tstContent = 5,
   tstCertsAndCRLs = 6,
   tstArchive = 7,
   tstArchive2 = 8,
   tstArchive3 = 9,
   tstIndividualDataObjects = 10,
   tstAllDataObjects = 11,
   tstSignature = 12,
   tstRefsOnly = 13,
   tstSigAndRefs = 14
};

/// <summary>
/// eoLocal is 0 and is the default. The numbers match the other ErrorOrigins types.
/// </summary>
public enum TlsclientErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

public enum TlsclientErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

/// <summary>
/// These are identical in names and numbers to TlsclientErrorOrigins but are a separate type.
/// </summary>
public enum TlsserverErrorOrigins {
   eoLocal = 0,
   eoRemote = 1
};

public enum TlsserverErrorSeverities {
   esInfo = 0,
   esWarning = 1,
   esFatal = 2
};

}
