/*
 * Holds the message texts for the Office document code as public string constants on __Global, and
 * Unit inherits them so each text can be named through either class. Texts whose names start with
 * SF carry a {0} slot and take one argument when passed to String.Format. The rest, with a plain S
 * prefix, are complete sentences with no slots. They cover package parts and streams,
 * compound-file storage entries, binary header and record checks, password and cipher parameters,
 * and the ordering rules between signing, encrypting and calculating a signature.
 */
using System;
using System.Linq;
using System.IO;
using SecureBlackbox.Licensing;
using SecureBlackbox.Base;
using SecureBlackbox.WebCommon;


namespace SBOfficeResources
{
	/// <summary>
	/// Every member is const, so the C# compiler copies each value into any assembly that
	/// references it. A changed text only appears in those callers after they are rebuilt against
	/// this class. Public visibility makes the texts part of the surface other assemblies can
	/// compile against, so renaming a constant breaks them at build time rather than at run time.
	/// </summary>
	public class __Global
	{

    /// <summary>
    /// The slot takes the offending index. String.Format calls ToString on the argument, so
    /// formatting with the int 7 gives "Index out of bounds (7)", and a negative index shows with
    /// its minus sign.
    /// </summary>
    public const string SFOfficeIndexOutOfBounds = "Index out of bounds ({0})";
    public const string SFOfficeInvalidLogicalItemSuffixName = "Invalid suffix name for a logical item ({0})";
    public const string SFOfficeCannotCreatePartExists = "Cannot create part ({0}) the part {{1}} already exists";
    /// <summary>
    /// Like the neighbouring SF texts, this one wraps its argument in parentheses after the
    /// sentence. Formatting it with the name "Data" gives "The stream already exists (Data)".
    /// </summary>
    public const string SFOfficeStreamExists = "The stream already exists ({0})";
    public const string SFOfficeDuplicatePart = "Duplicate part ({0})";
    public const string SFOfficePackagePartNotFound = "Package part not found ({0})";
    /// <summary>
    /// Each Int and Str pair on these lines carries identical text, and only the suffix of the name
    /// differs. Formatting a numeric code such as 3 through the Int name, or an algorithm name
    /// through the Str name, produces the same sentence shape with the value in parentheses.
    /// </summary>
    public const string SFOfficeUnsupportedAlgorithmInt = "Unsupported algorithm ({0})";
    public const string SFOfficeUnsupportedAlgorithmStr = "Unsupported algorithm ({0})";
    public const string SFOfficeUnsupportedHashAlgorithmInt = "Unsupported hash algorithm ({0})";
    public const string SFOfficeUnsupportedHashAlgorithmStr = "Unsupported hash algorithm ({0})";
    public const string SFOfficePackageEntryNotFound = "Package entry not found ({0})";
    /// <summary>
    /// Unlike the parenthesised SF texts above, this one places its argument after a colon.
    /// Formatting it with "bad data" gives "Failed to load certificate from async state: bad data".
    /// </summary>
    public const string SFOfficeCertificateLoadFailedFromAsyncState = "Failed to load certificate from async state: {0}";
    /// <summary>
    /// From here to the end of the class, no text has a {0} slot. String.Format ignores surplus
    /// arguments, so passing any of these through it with values still yields the sentence
    /// unchanged.
    /// </summary>
    public const string SOfficeNotImplemented = "Not implemented";
    public const string SOfficeNoStreamAvailable = "No Stream Available";
    /// <summary>
    /// Three separate texts distinguish an XML element that is absent, one that is present but
    /// invalid, and an XML document that is absent altogether.
    /// </summary>
    public const string SOfficeNoXMLElementAvailable = "No XML element available";
    public const string SOfficeInvalidXMLElement = "Invalid XML element";
    public const string SOfficeNoXMLDocumentAvailable = "No XML document available";
    public const string SOfficeNoPackagePartAvailable = "No package part available";
    public const string SOfficeNoSignedPartAvailable = "No signed part available";
    public const string SOfficeNoSignedEntryAvailable = "No signed entry available";
    public const string SOfficeNoSignatureDefinitionAvailable = "No signature definition available";
    /// <summary>
    /// Separate texts for a missing certificate and for missing key data.
    /// </summary>
    public const string SOfficeNoCertificate = "No certificate";
    public const string SOfficeNoKeyData = "No key data";
    public const string SOfficeInvalidKeyEncryptorXMLElement = "Invalid key encryptor XML element";
    /// <summary>
    /// The four "too long" texts each name the string field that went over length. None of them
    /// states the limit, so the limit has to come from the check that raises the message.
    /// </summary>
    public const string SOfficeVersionStringTooLong = "Version string is too long";
    public const string SOfficeSignatureCommentsStringTooLong = "Signature comments string is too long";
    public const string SOfficeSignatureProviderURLStringTooLong = "Signature provider url string is too long";
    public const string SOfficeSignatureTextStringTooLong = "Signature text string is too long";
    /// <summary>
    /// A single generic text for any value that must be a positive integer. It names neither the
    /// parameter nor the value received.
    /// </summary>
    public const string SOfficePositiveIntegerExpected = "A positive integer is expected";
    public const string SOfficeSecurityHandlerAlreadyRegistered = "Security handler already registered";
    public const string SOfficeSecurityHandlerNotFound = "Security handler not found";
    /// <summary>
    /// Document state texts follow: not opened, not encrypted, and the exclusion between signing
    /// and encrypting. Encrypting a signed document and signing an encrypted one each have their
    /// own wording, as does encrypting a document that is already encrypted.
    /// </summary>
    public const string SOfficeDocumentNotOpened = "Document is not opened";
    public const string SOfficeDocumentNotEncrypted = "Document is not encrypted";
    public const string SOfficeCannotEncryptSignedDocument = "Cannot encrypt signed document";
    public const string SOfficeCannotSignEncryptedDocument = "Cannot sign encrypted document";
    public const string SOfficeCannotEncryptEncryptedDocument = "Cannot encrypt encrypted document";
    public const string SOfficeEncryptionHandlerCannotEncryptDocument = "Cannot encrypt document using this encryption handler";
    public const string SOfficeInvalidEncryptionHandler = "Invalid encryption handler";
    public const string SOfficeInvalidSignatureHandler = "Invalid signature handler";
    public const string SOfficeInvalidDocumentFormat = "Invalid document format";
    public const string SOfficeInvalidDocumentType = "Invalid document type";
    public const string SOfficeUnsupportedOperationDocumentFormat = "Operation is not supported for this document format";
    public const string SOfficeCannotChangeEncryptionHandler = "Cannot change encryption handler";
    /// <summary>
    /// Shared workbooks and protected documents have their own refusal texts, separate from the
    /// generic "Nothing to sign".
    /// </summary>
    public const string SOfficeCannotSignSharedWorkbook = "Cannot sign shared workbook";
    public const string SOfficeCannotSignProtectedDocument = "Cannot sign protected document";
    public const string SOfficeNothingToSign = "Nothing to sign";
    public const string SOfficeInvalidParamValue = "Invalid parameter value";
    public const string SOfficeNoOfficeDocumentPart = "No office document part";
    public const string SOfficeCannotModifyCalcPropsSignedSpreadsheet = "Cannot modify calculation properties for signed spreadsheet";
    /// <summary>
    /// Storage and stream entry names of an encrypted compound file. Each text names the single
    /// entry that was absent, so the message alone shows which lookup failed.
    /// </summary>
    public const string SOfficeEncryptedPackageEntryNotFound = "EncryptedPackage stream entry not found";
    /// <summary>
    /// In a regular C# literal the doubled backslash is an escape for one backslash, so the message
    /// reads DataSpaces\Version.
    /// </summary>
    public const string SOfficeDataSpacesVersionEntryNotFound = "DataSpaces\\Version stream entry not found";
    public const string SOfficeDataSpaceMapEntryNotFound = "DataSpaceMap stream entry not found";
    public const string SOfficeDataSpaceInfoEntryNotFound = "DataSpaceInfo storage entry not found";
    public const string SOfficeStrongEncryptionDataSpaceEntryNotFound = "StrongEncryptionDataSpace stream entry not found";
    public const string SOfficeInvalidDataSpaceDefinitionTransformReferenceEntry = "Invalid DataSpaceDefinition TransformReference entry";
    /// <summary>
    /// These three texts name successively deeper storage paths. Each level is joined by a single
    /// backslash once the escape is processed, from DataSpaces\TransformInfo down to its Primary
    /// stream.
    /// </summary>
    public const string SOfficeDataSpacesTransformInfoEntryNotFound = "DataSpaces\\TransformInfo storage entry not found";
    public const string SOfficeDataSpacesStrongEncryptionTransformNotFound = "DataSpaces\\TransformInfo\\StrongEncryptionTransform storage entry not found";
    public const string SOfficeDataSpacesStrongEncryptionTransformPrimaryNotFound = "DataSpaces\\TransformInfo\\StrongEncryptionTransform\\Primary stream entry not found";
    public const string SOfficeInvalidTransformInfoHeader = "Invalid TransformInfoHeader";
    public const string SOfficeEncryptionInfoEntryNotFound = "EncryptionInfo stream entry not found";
    /// <summary>
    /// Four read-only failures, split by operation (create or delete) and by target (part or part
    /// stream).
    /// </summary>
    public const string SOfficeFailedToCreatePartReadOnly = "Failed to create part (package is read-only)";
    public const string SOfficeFailedToDeletePartReadOnly = "Failed to delete part (package is read-only)";
    public const string SOfficeFailedToCreatePartStreamReadOnly = "Failed to create part stream (package is read-only)";
    public const string SOfficeFailedToDeletePartStreamReadOnly = "Failed to delete part stream (package is read-only)";
    /// <summary>
    /// These cover opening a part stream for writing, the content types stream, the package
    /// directory, part content types and interleaved part streams.
    /// </summary>
    public const string SOfficeFailedToOpenStreamForWriting = "Failed to open part stream for writing";
    public const string SOfficeContentTypesStreamNotFound = "Content Types stream not found";
    public const string SOfficePackageDirectoryNotExists = "The package directory does not exists";
    public const string SOfficeInvalidPackagePartContentType = "Invalid package part content type";
    public const string SOfficeFailedToGetInterleavedPartStream = "Failed to get interleaved part stream";
    /// <summary>
    /// Generic read and write failures with no detail about which field or offset was involved.
    /// </summary>
    public const string SOfficeFailedToReadData = "Failed to read data";
    public const string SOfficeFailedToReadValue = "Failed to read value";
    public const string SOfficeFailedToWriteValue = "Failed to write value";
    /// <summary>
    /// Length, size, version and reserved-value checks on binary structures. Each text names the
    /// structure and field that failed but carries no expected or actual number.
    /// </summary>
    public const string SOfficeInvalidDataSpacesFeatureIdentifier = "Invalid DataSpaces feature identifier";
    public const string SOfficeInvalidDataSpacesReaderVersion = "Invalid DataSpaces reader version";
    public const string SOfficeInvalidDataSpaceMapHeaderLength = "Invalid DataSpacesMap header length";
    public const string SOfficeInvalidDataSpaceMapEntryLength = "Invalid DataSpacesMapEntry length";
    public const string SOfficeInvalidDataSpaceDefinitionHeaderLength = "Invalid DataSpacesDefinition header length";
    public const string SOfficeInvalidTransformInfoHeaderTransformLength = "Invalid TransformInfoHeader transform length";
    public const string SOfficeInvalidReservedValue = "Invalid reserved value";
    public const string SOfficeInvalidEncryptionHeaderSizeExtra = "Invalid EncryptionHeader size extra value";
    public const string SOfficeInvalidEncryptionVerifierSaltSize = "Invalid EncryptionVerifier salt size";
    public const string SOfficeInvalidEncryptionHeaderLength = "Invalid EncryptionHeader length";
    public const string SOfficeInvalidCertificateInfoSize = "Invalid CertificateInfo size";
    public const string SOfficeInvalidCertificateInfoVersion = "Invalid CertificateInfo version";
    public const string SOfficeInvalidCertificateInfoSignerNameLength = "Invalid CertificateInfo signer name length";
    public const string SOfficeInvalidCertificateInfoIssuerNameLength = "Invalid CertificateInfo issuer name length";
    public const string SOfficeInvalidDocSigSerializedCertStoreVersion = "Invalid DocSigSerializedCertStore version";
    public const string SOfficeInvalidDocSigSerializedCertStoreFileType = "Invalid DocSigSerializedCertStore file type";
    public const string SOfficeInvalidCertStoreCertificateGroupSize = "Invalid CertStoreCertificateGroup size";
    public const string SOfficeInvalidEndElementMarkerEntry = "Invalid EndElementMarkerEntry";
    public const string SOfficeInvalidIntermediateCertificatesStoreSize = "Invalid IntermediateCertificatesStore size";
    /// <summary>
    /// Checks on persist directories, records, OfficeArt blocks, user edit atoms, workbook BOF
    /// records and the Current User stream. An invalid block and an unsupported block each get
    /// their own text.
    /// </summary>
    public const string SOfficeInvalidPersistDirectoryEntry = "Invalid PersistDirectoryEntry";
    public const string SOfficeInvalidRecordSize = "Invalid record size";
    public const string SOfficeInvalidOfficeArtBStoreContainerFileBlock = "Invalid OfficeArtBStoreContainerFileBlock";
    public const string SOfficeUnsupportedOfficeArtBStoreContainerFileBlock = "Unsupported OfficeArtBStoreContainerFileBlock";
    public const string SOfficeInvalidUserEditAtom = "Invalid UserEditAtom";
    public const string SOfficeInvalidPersistDirectoryAtom = "Invalid PersistDirectoryAtom";
    public const string SOfficeWorkbookBOFRecordNotFound = "Workbook BOF record not found";
    public const string SOfficeInvalidCurrentUserStreamSize = "Invalid Current User stream size";
    public const string SOfficeInvalidEncryptedStreamNameLength = "Invalid encrypted stream name length";
    public const string SOfficeUnsupportedAutoIncrementParameterValue = "Unsupported auto increment parameter value";
    /// <summary>
    /// Password and cipher texts. "Too short" and "too long" are kept apart from "Invalid
    /// password", so a length check can report which bound was crossed.
    /// </summary>
    public const string SOfficeInvalidPassword = "Invalid password";
    public const string SOfficePasswordTooShort = "Password is too short";
    public const string SOfficePasswordTooLong = "Password is too long";
    public const string SOfficeInvalidCipherMode = "Invalid cipher mode";
    public const string SOfficeInvalidEncryptionStream = "Invalid encryption stream";
    /// <summary>
    /// Separate texts for reading and for writing the data size of the EncryptedPackage stream,
    /// plus one for a size value judged invalid.
    /// </summary>
    public const string SOfficeFailedToReadDataSizeEncryptedPackage = "Failed to read data size from EncryptedPackage";
    public const string SOfficeFailedToWriteDataSizeEncryptedPackage = "Failed to write data size to EncryptedPackage";
    public const string SOfficeInvalidEncryptedPackageStreamSizeValue = "Invalid EncryptedPackage stream size value";
    /// <summary>
    /// Texts for encryption header fields and key-derivation parameters (algorithm, hash, key size,
    /// salt, block, hash and verifier sizes, spin count, key and HMAC key lengths) and the
    /// checksum. Each text names one field.
    /// </summary>
    public const string SOfficeInvalidEncryptionHeaderFlags = "Invalid EncryptionHeader flags";
    public const string SOfficeInvalidEncryptionAlgorithm = "Invalid encryption algorithm";
    public const string SOfficeInvalidHashAlgorithm = "Invalid hash algorithm";
    public const string SOfficeInvalidEncryptionAlgorithmKeySize = "Invalid encryption algorithm key size";
    public const string SOfficeInvalidSaltSize = "Invalid salt size";
    public const string SOfficeInvalidBlockSize = "Invalid block size";
    public const string SOfficeInvalidHashSize = "Invalid hash size";
    public const string SOfficeInvalidSpinCount = "Invalid spin count";
    public const string SOfficeInvalidVerifierHashSize = "Invalid verifier hash size";
    public const string SOfficeInvalidKeyLength = "Invalid key length";
    public const string SOfficeInvalidHMACKeySize = "Invalid HMAC key size";
    public const string SOfficeInvalidChecksum = "Invalid checksum";
    /// <summary>
    /// Signature life-cycle texts. Once a signature is calculated, attaching, detaching, signing
    /// again and changing signed parts or signature properties are each refused with their own
    /// text. Validating is refused in the opposite case, before calculation.
    /// </summary>
    public const string SOfficeCannotAttachSignature = "Cannot attach (signature already attached)";
    public const string SOfficeCannotAttachSignatureCalculated = "Cannot attach (signature already calculated)";
    public const string SOfficeCannotDetachSignatureCalculated = "Cannot detach (signature already calculated)";
    public const string SOfficeCannotSignSignatureCalculated = "Cannot sign (signature already calculated)";
    public const string SOfficeCannotCompleteAsyncSignNoSignature = "Cannot complete async sign (no signature)";
    public const string SOfficeCannotValidateSignatureNotCalculated = "Cannot validate (signature is not calculated)";
    public const string SOfficeCannotModifySignedParts = "Cannot modify signed parts (signature already calculated)";
    public const string SOfficeCannotModifySignatureProperties = "Cannot modify signature properties (signature already calculated)";
    /// <summary>
    /// Two attachment links: a signature handler must be attached to a document, and a signed part
    /// must be attached to a signature handler. Each text names the link that is missing.
    /// </summary>
    public const string SOfficeSignatureHandlerNotAttached = "The signature handler is not attached to a document";
    public const string SOfficeSignedPartNotAttached = "The signed part is not attached to a signature handler";
    public const string SOfficeSignedPartExists = "Signed part already exists";
    public const string SOfficeSignedRelPartExists = "Signed relationship part already exists";
    /// <summary>
    /// The encryption counterpart of the locks above: once the document is encrypted, handler
    /// properties and key encryptors can no longer be changed.
    /// </summary>
    public const string SOfficeCannotModifyEncryptionHandlerProperties = "Cannot modify encryption handler properties (document already encrypted)";
    public const string SOfficeCannotModifyKeyEncryptors = "Cannot modify key encryptors (document already encrypted)";
    /// <summary>
    /// Texts for an integrity failure and for a buffer that holds less data than needed.
    /// </summary>
    public const string SOfficeDataIntegrityError = "Data integrity error";
    public const string SOfficeInsufficientData = "Insufficient data";
    /// <summary>
    /// Texts for package signature XML: the package-specific Object and Manifest elements,
    /// canonicalization, relationships, and the Origin, Fixed Document, Fixed Document Sequence and
    /// Signature Definitions parts.
    /// </summary>
    public const string SOfficePackageObjectElementNotFound = "The package-specific Object element not found";
    public const string SOfficeInvalidPackageObjectElement = "Invalid package-specific Object element";
    public const string SOfficeInvalidTransformInPackageManifestElement = "Invalid transform in package-specific Manifest element";
    public const string SOfficeUnsupportedCanonicalizationMethod = "Unsupported canonicalization method";
    public const string SOfficeNoRelationships = "No relationsips";
    public const string SOfficeOriginPartNotFound = "Digital Signature Origin part not found";
    public const string SOfficePackageSignatureCorrupted = "Package signature corrupted";
    public const string SOfficeFixedDocumentPartNotFound = "Fixed Document part not found";
    public const string SOfficeFixedDocumentSequencePartNotFound = "Fixed Document Sequence part not found";
    public const string SOfficeInvalidSignatureDefinitionPart = "Invalid Signature Definitions part";
    public const string SOfficeSignatureInfoV1RequiredElementMissing = "Required element is missing (in SignatureInfoV1 element)";
    /// <summary>
    /// The asynchronous signing texts: a bad operation state, and embedding a certificate into a
    /// signed part after signing.
    /// </summary>
    public const string SOfficeBadAsyncState = "Bad asynchronous operation state";
    public const string SOfficeCannotEmbedCertificateIntoSignedPartAfterSigning = "Cannot embed certificate into a signed part after signing";
    /// <summary>
    /// Manifest, MIME type and file entry texts. The signed entry texts mirror the signed part
    /// texts above, using the same "already exists" and "signature already calculated" wording.
    /// </summary>
    public const string SOfficeManifestStreamNotFound = "Manifest stream not found";
    public const string SOfficeMimetypeStreamNotFound = "MIME Media Type stream not found";
    public const string SOfficeFileEntryNotEncrypted = "File entry is not encrypted";
    public const string SOfficeInvalidFileEntrySizeValue = "Invalid file entry size value";
    public const string SOfficeSignedEntryExists = "Signed entry already exists";
    public const string SOfficeCannotModifySignedEntries = "Cannot modify signed entries (signature already calculated)";


  }

	/// <summary>
	/// Unit adds no members. Const members are static, and C# resolves inherited static names
	/// through a derived class, so Unit.SOfficeInvalidPassword and __Global.SOfficeInvalidPassword
	/// name the same text.
	/// </summary>
	public class Unit : __Global
	{


	}

}
