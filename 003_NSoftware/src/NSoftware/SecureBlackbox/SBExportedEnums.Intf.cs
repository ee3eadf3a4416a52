/*
 * Declares the integer-backed enums of the exported component layer. They cover results, modes and
 * kinds for the archive, signing, verification, certificate-validation, DTLS, DC-auth and FTP
 * components. Every member carries an explicit value starting at 0, so reordering lines keeps the
 * numbers, but editing a value changes what any stored or cast number means. Many enums repeat the
 * same member list under a per-component type name. Each is a separate type, so moving a value
 * between them takes an explicit cast, and that cast matches by number only.
 */
namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Same four members and values as AsicsignerSignatureTypes below. A cast between the two keeps
    /// the number, so castXAdES (2) stays castXAdES only while both lists stay in step. A zeroed
    /// field reads as castUnknown.
    /// </summary>
    public enum ASiCSignatureTypes  {
		castUnknown = 0,
		castCAdES = 1,
		castXAdES = 2,
		castTimestamp = 3,
	}

	/// <summary>
	/// The values run 0 through 5 with no gaps. default(Actions) and any unset field read as atAdd
	/// (0), not atSkip.
	/// </summary>
	public enum Actions  {
		atAdd = 0,
		atKeep = 1,
		atUpdate = 2,
		atDelete = 3,
		atExtract = 4,
		atSkip = 5,
	}

	/// <summary>
	/// Same eight members and values as ArchivewriterArchiveTypes, 0 to 7, with aftUnknown at 0.
	/// The tar combinations are members of their own, not flag sums. For example, aftTar | aftGzip
	/// is 4 | 2 = 6, which is aftTarBzip2, so these values must not be combined bitwise.
	/// </summary>
	public enum ArchivereaderArchiveTypes  {
		aftUnknown = 0,
		aftZip = 1,
		aftGzip = 2,
		aftBzip2 = 3,
		aftTar = 4,
		aftTarGzip = 5,
		aftTarBzip2 = 6,
		aftSFX = 7,
	}

	/// <summary>
	/// svtValid is 0, so a zeroed value reads as valid, not unknown. The same five values recur in
	/// the Asicverifier, Authenticodeverifier and Cadesverifier SignatureValidationResults enums.
	/// </summary>
	public enum ArchivereaderSignatureValidationResults  {
		svtValid = 0,
		svtUnknown = 1,
		svtCorrupted = 2,
		svtSignerNotFound = 3,
		svtFailure = 4,
	}

	public enum ArchivewriterArchiveTypes  {
		aftUnknown = 0,
		aftZip = 1,
		aftGzip = 2,
		aftBzip2 = 3,
		aftTar = 4,
		aftTarGzip = 5,
		aftTarBzip2 = 6,
		aftSFX = 7,
	}

	/// <summary>
	/// Same five values as EncryptionTypes further down. aetDefault (0) and aetNoEncryption (1) are
	/// distinct, so a zeroed value is aetDefault rather than aetNoEncryption.
	/// </summary>
	public enum ArchivewriterEncryptionTypes  {
		aetDefault = 0,
		aetNoEncryption = 1,
		aetGeneric = 2,
		aetWinZip = 3,
		aetStrong = 4,
	}

	/// <summary>
	/// cvtValid is 0 here and in every chain-result enum of this namespace, including
	/// ChainValidities and CertificatevalidatorInterimValidationResults, so a zeroed value reads as
	/// cvtValid. cvtValidButUntrusted (1) is a separate member, so a test for == cvtValid alone
	/// excludes it.
	/// </summary>
	public enum AsicsignerChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	/// <summary>
	/// Values run 0 to 22 with no gaps and match AsicverifierLevels member for member. They match
	/// CadesverifierLevels by number, with csl in place of asl. Numeric order is only declaration
	/// order: aslA (22) comes after aslExtendedA (21) and after the Baseline members 9 to 12.
	/// Comparing levels with &lt; or &gt; therefore compares these positions and nothing more.
	/// </summary>
	public enum AsicsignerLevels  {
		aslUnknown = 0,
		aslBES = 1,
		aslEPES = 2,
		aslT = 3,
		aslC = 4,
		aslXType1 = 5,
		aslXType2 = 6,
		aslXLType1 = 7,
		aslXLType2 = 8,
		aslBaselineB = 9,
		aslBaselineT = 10,
		aslBaselineLT = 11,
		aslBaselineLTA = 12,
		aslExtendedBES = 13,
		aslExtendedEPES = 14,
		aslExtendedT = 15,
		aslExtendedC = 16,
		aslExtendedXType1 = 17,
		aslExtendedXType2 = 18,
		aslExtendedXLType1 = 19,
		aslExtendedXLType2 = 20,
		aslExtendedA = 21,
		aslA = 22,
	}

	/// <summary>
	/// The same nine values, 0 to 8, recur in every RevocationChecks enum here. crcAnyCRLOrOCSP (7)
	/// and crcAnyOCSPOrCRL (8) name the same two sources yet are distinct members, so a switch over
	/// this type must handle each on its own.
	/// </summary>
	public enum AsicsignerRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum AsicsignerSignatureTypes  {
		castUnknown = 0,
		castCAdES = 1,
		castXAdES = 2,
		castTimestamp = 3,
	}

	public enum AsicverifierChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum AsicverifierExtractionModes  {
		aemNone = 0,
		aemAll = 1,
		aemSigned = 2,
		aemSignedAndValid = 3,
	}

	public enum AsicverifierLevels  {
		aslUnknown = 0,
		aslBES = 1,
		aslEPES = 2,
		aslT = 3,
		aslC = 4,
		aslXType1 = 5,
		aslXType2 = 6,
		aslXLType1 = 7,
		aslXLType2 = 8,
		aslBaselineB = 9,
		aslBaselineT = 10,
		aslBaselineLT = 11,
		aslBaselineLTA = 12,
		aslExtendedBES = 13,
		aslExtendedEPES = 14,
		aslExtendedT = 15,
		aslExtendedC = 16,
		aslExtendedXType1 = 17,
		aslExtendedXType2 = 18,
		aslExtendedXLType1 = 19,
		aslExtendedXLType2 = 20,
		aslExtendedA = 21,
		aslA = 22,
	}

	/// <summary>
	/// Twenty members, 0 to 19, identical in CadesverifierQualifieds and
	/// CertificatevalidatorQualifieds. sqsUnknown (0) is distinct from sqsNone (1), so a zeroed
	/// value reads as unknown rather than none.
	/// </summary>
	public enum AsicverifierQualifieds  {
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
		sqsNotInAccordance = 19,
	}

	public enum AsicverifierRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum AsicverifierSignatureValidationResults  {
		svtValid = 0,
		svtUnknown = 1,
		svtCorrupted = 2,
		svtSignerNotFound = 3,
		svtFailure = 4,
	}

	public enum AsyncSignMethods  {
		asmdPKCS1 = 0,
		asmdPKCS7 = 1,
	}

	public enum AuthenticatorChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum AuthenticatorRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum AuthenticodeStatementTypes  {
		acsUnknown = 0,
		acsIndividual = 1,
		acsCommercial = 2,
	}

	public enum AuthenticodesignerRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum AuthenticodesignerStatementTypes  {
		acsUnknown = 0,
		acsIndividual = 1,
		acsCommercial = 2,
	}

	public enum AuthenticodesignerTimestampTypes  {
		actUnknown = 0,
		actLegacy = 1,
		actTrusted = 2,
	}

	public enum AuthenticodeverifierChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum AuthenticodeverifierRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum AuthenticodeverifierSignatureValidationResults  {
		svtValid = 0,
		svtUnknown = 1,
		svtCorrupted = 2,
		svtSignerNotFound = 3,
		svtFailure = 4,
	}

	public enum CadessignerChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum CadessignerRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum CadesverifierChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum CadesverifierLevels  {
		cslUnknown = 0,
		cslBES = 1,
		cslEPES = 2,
		cslT = 3,
		cslC = 4,
		cslXType1 = 5,
		cslXType2 = 6,
		cslXLType1 = 7,
		cslXLType2 = 8,
		cslBaselineB = 9,
		cslBaselineT = 10,
		cslBaselineLT = 11,
		cslBaselineLTA = 12,
		cslExtendedBES = 13,
		cslExtendedEPES = 14,
		cslExtendedT = 15,
		cslExtendedC = 16,
		cslExtendedXType1 = 17,
		cslExtendedXType2 = 18,
		cslExtendedXLType1 = 19,
		cslExtendedXLType2 = 20,
		cslExtendedA = 21,
		cslA = 22,
	}

	public enum CadesverifierQualifieds  {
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
		sqsNotInAccordance = 19,
	}

	public enum CadesverifierRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum CadesverifierSignatureValidationResults  {
		svtValid = 0,
		svtUnknown = 1,
		svtCorrupted = 2,
		svtSignerNotFound = 3,
		svtFailure = 4,
	}

	public enum CertStatuses  {
		csUnknown = 0,
		csGood = 1,
		csRevoked = 2,
	}

	public enum CertificatevalidatorChainValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum CertificatevalidatorInterimValidationResults  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum CertificatevalidatorQualifieds  {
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
		sqsNotInAccordance = 19,
	}

	public enum CertificatevalidatorRevocationChecks  {
		crcNone = 0,
		crcAuto = 1,
		crcAllCRL = 2,
		crcAllOCSP = 3,
		crcAllCRLAndOCSP = 4,
		crcAnyCRL = 5,
		crcAnyOCSP = 6,
		crcAnyCRLOrOCSP = 7,
		crcAnyOCSPOrCRL = 8,
	}

	public enum ChainValidities  {
		cvtValid = 0,
		cvtValidButUntrusted = 1,
		cvtInvalid = 2,
		cvtCantBeEstablished = 3,
	}

	public enum DNSResolveModes  {
		dmAuto = 0,
		dmPlatform = 1,
		dmOwn = 2,
		dmOwnSecure = 3,
	}

	public enum DcauthInputEncodings  {
		encNone = 0,
		encAuto = 1,
		encBase64 = 2,
	}

	public enum DcauthOutputEncodings  {
		encNone = 0,
		encAuto = 1,
		encBase64 = 2,
	}

	public enum DcauthwebserverErrorOrigins  {
		eoLocal = 0,
		eoRemote = 1,
	}

	/// <summary>
	/// The numbers follow declaration order: esInfo 0, esWarning 1, esFatal 2. A test such as &gt;=
	/// esWarning therefore also matches esFatal, here and in the other ErrorSeverities enums.
	/// </summary>
	public enum DcauthwebserverErrorSeverities  {
		esInfo = 0,
		esWarning = 1,
		esFatal = 2,
	}

	public enum DtlsclientErrorOrigins  {
		eoLocal = 0,
		eoRemote = 1,
	}

	public enum DtlsclientErrorSeverities  {
		esInfo = 0,
		esWarning = 1,
		esFatal = 2,
	}

	public enum DtlsserverErrorOrigins  {
		eoLocal = 0,
		eoRemote = 1,
	}

	public enum DtlsserverErrorSeverities  {
		esInfo = 0,
		esWarning = 1,
		esFatal = 2,
	}

	public enum EncryptionTypes  {
		aetDefault = 0,
		aetNoEncryption = 1,
		aetGeneric = 2,
		aetWinZip = 3,
		aetStrong = 4,
	}

	/// <summary>
	/// ecmDefault (0) is separate from ecmDisabled (1), so a zeroed value is ecmDefault.
	/// </summary>
	public enum ExternalCryptoModes  {
		ecmDefault = 0,
		ecmDisabled = 1,
		ecmGeneric = 2,
		ecmDCAuth = 3,
		ecmDCAuthJSON = 4,
	}

	public enum FTPFileFormats  {
		cfefUnknown = 0,
		cfefUnix = 1,
		cfefWindows = 2,
		cfefMLSD = 3,
	}

	/// <summary>
	/// cfetCurrentDirectory (5) and cfetParentDirectory (6) are members of their own, apart from
	/// cfetDirectory (1). A filter testing == cfetDirectory does not match them.
	/// </summary>
	public enum FTPFileTypes  {
		cfetUnknown = 0,
		cfetDirectory = 1,
		cfetFile = 2,
		cfetSymlink = 3,
		cfetSpecial = 4,
		cfetCurrentDirectory = 5,
		cfetParentDirectory = 6,
	}
}
