/*
 * Declares the enum types that give named values for options and results of TSP, WebDAV and
 * WebSocket servers, a WebDAV client, and XML, XAdES and XML-encryption components. Many sets
 * repeat the same members under per-component type names. Members without explicit values are
 * numbered from zero in declaration order, so a member's number depends on its position.
 */
using System;
using System.Collections.Generic;

namespace nsoftware.SecureBlackbox  {
using SBLists;
using System.Collections;

/// <summary>
/// eoLocal is 0 and eoRemote is 1; the severity enums below number esInfo 0, esWarning 1, esFatal
/// 2.
/// </summary>
public enum TspserverErrorOrigins { eoLocal, eoRemote }
public enum TspserverErrorSeverities { esInfo, esWarning, esFatal }
/// <summary>
/// Members are numbered 0, 1, 2 in order, with cwddZero as the zero value.
/// </summary>
public enum WebdavclientLockDepths { cwddZero, cwddOne, cwddInfinity }
public enum WebdavclientLockScopes { cwlsExclusive, cwlsShared }
public enum WebdavserverErrorOrigins { eoLocal, eoRemote }
public enum WebdavserverErrorSeverities { esInfo, esWarning, esFatal }
public enum WebsocketserverErrorOrigins { eoLocal, eoRemote }
public enum WebsocketserverErrorSeverities { esInfo, esWarning, esFatal }
/// <summary>
/// Eight members numbered 0 to 7, from cxcmNone at 0 to cxcmCanonComment_v1_1 at 7; the other
/// canonicalization enums keep the same names at the same numbers.
/// </summary>
public enum XMLCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XadessignerCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XadessignerChainValidationResults { cvtValid, cvtValidButUntrusted, cvtInvalid, cvtCantBeEstablished }
/// <summary>
/// Nine members numbered 0 to 8, with crcNone as the zero value.
/// </summary>
public enum XadessignerRevocationChecks { crcNone, crcAuto, crcAllCRL, crcAllOCSP, crcAllCRLAndOCSP, crcAnyCRL, crcAnyOCSP, crcAnyCRLOrOCSP, crcAnyOCSPOrCRL }
/// <summary>
/// Values 1, 2 and 4 are distinct bits, but there is no Flags attribute, so a combined 3 formats as
/// "3", and the zero default names no member.
/// </summary>
public enum XadessignerSignatureTypes { cxstDetached = 1, cxstEnveloping = 2, cxstEnveloped = 4 }
/// <summary>
/// Seventeen forms numbered 0 to 16; a zero-initialized field reads as xafUnknown.
/// </summary>
public enum XadessignerXAdESForms { xafUnknown, xafBasic, xafBES, xafEPES, xafT, xafC, xafX, xafXL, xafA, xafExtendedBES, xafExtendedEPES, xafExtendedT, xafExtendedC, xafExtendedX, xafExtendedXLong, xafExtendedXL, xafExtendedA }
public enum XadessignerXAdESVersions { xavUnknown, xav111, xav122, xav132, xav141 }
public enum XadesverifierCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XadesverifierChainValidationResults { cvtValid, cvtValidButUntrusted, cvtInvalid, cvtCantBeEstablished }
/// <summary>
/// Twenty statuses numbered 0 to 19, from sqsUnknown at 0 to sqsNotInAccordance at 19.
/// </summary>
public enum XadesverifierQualifieds { sqsUnknown, sqsNone, sqsGranted, sqsWithdrawn, sqsSetByNationalLaw, sqsDeprecatedByNationalLaw, sqsRecognizedAtNationalLevel, sqsDeprecatedAtNationalLevel, sqsUnderSupervision, sqsSupervisionInCessation, sqsSupervisionCeased, sqsSupervisionRevoked, sqsAccredited, sqsAccreditationCeased, sqsAccreditationRevoked, sqsInAccordance, sqsExpired, sqsSuspended, sqsRevoked, sqsNotInAccordance }
public enum XadesverifierRevocationChecks { crcNone, crcAuto, crcAllCRL, crcAllOCSP, crcAllCRLAndOCSP, crcAnyCRL, crcAnyOCSP, crcAnyCRLOrOCSP, crcAnyOCSPOrCRL }
/// <summary>
/// xsvValid is 0, so a zero-initialized field reads as valid.
/// </summary>
public enum XadesverifierSignatureValidationResults { xsvValid, xsvUnknown, xsvCorrupted, xsvSignerNotFound, xsvFailure, xsvReferenceCorrupted }
public enum XadesverifierXAdESForms { xafUnknown, xafBasic, xafBES, xafEPES, xafT, xafC, xafX, xafXL, xafA, xafExtendedBES, xafExtendedEPES, xafExtendedT, xafExtendedC, xafExtendedX, xafExtendedXLong, xafExtendedXL, xafExtendedA }
public enum XadesverifierXAdESVersions { xavUnknown, xav111, xav122, xav132, xav141 }
/// <summary>
/// Decryptor and encryptor enums below share the same members and numbering.
/// </summary>
public enum XmldecryptorEncryptedDataTypes { cxedtElement, cxedtContent, cxedtExternal }
public enum XmldecryptorKeyEncryptionTypes { cxetKeyTransport, cxetKeyWrap }
public enum XmldecryptorKeyTransportMethods { cxktRSA15, cxktRSAOAEP }
public enum XmlencryptorEncryptedDataTypes { cxedtElement, cxedtContent, cxedtExternal }
public enum XmlencryptorKeyEncryptionTypes { cxetKeyTransport, cxetKeyWrap }
public enum XmlencryptorKeyTransportMethods { cxktRSA15, cxktRSAOAEP }
public enum XmlsignerCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
/// <summary>
/// Matches the XAdES signer's signature types, with the same 1, 2, 4 values.
/// </summary>
public enum XmlsignerSignatureTypes { cxstDetached = 1, cxstEnveloping = 2, cxstEnveloped = 4 }
public enum XmlverifierCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XmlverifierSignatureValidationResults { xsvValid, xsvUnknown, xsvCorrupted, xsvSignerNotFound, xsvFailure, xsvReferenceCorrupted }
}
