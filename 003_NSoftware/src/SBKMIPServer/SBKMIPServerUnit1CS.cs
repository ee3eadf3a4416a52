/*
 * Holds the fixed English message texts for a key-management server's error cases as public string
 * constants, covering object types, attributes, object states, date offsets, cryptographic
 * operations, authentication and message parsing. Unit derives from this class and adds nothing,
 * so each message can be named through either type. The values are const, so the compiler copies
 * each text into any code that reads it. An edited message therefore reaches that code only after
 * it is rebuilt.
 */
namespace SBKMIPServer;

using System;
using System.Drawing.Imaging;

/// <summary>
/// Has only constants and no instance state, so nothing here needs to be constructed or called in
/// any order.
/// </summary>
public class __Global {
	/// <summary>
	/// No message has format placeholders, so any detail such as an identifier has to be added by
	/// the code that uses the text.
	/// </summary>
	public const string SIllegalObjectType = "Object Type is not recognized";
	public const string SIllegalRevocationReason = "Revocation Reason is not recognized";
	public const string SNotSetCryptographicAlgorithm = "Cryptographic algorithm is not set";
	public const string SInvalidDerivationMethod = "Invalid derivation method";
	public const string SInvalidDerivationParameters = "Invalid derivation parameters";
	public const string SNotSetCertificatesValidate = "Not set certificates for validate";
	public const string SIncorrectObjectType = "Incorrect object type";
	/// <summary>
	/// These two messages form a pair, one for a differing algorithm and one for a differing length
	/// between the public and private attributes.
	/// </summary>
	public const string SNotSamePublicPrivateCryptographicAlgorithm = "Cryptographic algorithm in public and private attributes not same";
	public const string SNotSamePublicPrivateCryptographicLength = "Cryptographic length in public and private attributes not same";
	public const string SNotSetCryptographicParameters = "Cryptographic parameters is not set";
	public const string SNotSetCryptographicUsageMask = "Cryptographic usage mask is not set";
	/// <summary>
	/// This is the only message that tells the reader what to do. It names the
	/// OnAuthenticationValidate event, so the text goes stale if that event is renamed.
	/// </summary>
	public const string SUnassignedValidationHandler = "Authentication validation handler is not assigned. Please handle the OnAuthenticationValidate event and implement proper authentication validation code there.";
	public const string SDuplicateName = "Object with the same Name attribute value already exists";
	public const string SObjectNotFound = "Object not found";
	public const string SObjectNotReKeyed = "Object specified is not able to be re-keyed";
	public const string SObjectNotCertified = "Object specified is not able to be certified";
	public const string SObjectIsArchived = "Object is archived";
	public const string SObjectIsAlreadyArchived = "Object is already archived";
	public const string SObjectIsNotCertificate = "Object is not certificate";
	public const string SDuplicateAttributeName = "The same Attribute Name is present more than once";
	public const string SAttributeAlreadyExists = "The specified attribute already exists";
	public const string SAttributeNotExists = "The specified attribute does not exist";
	public const string SAttributeInstanceNotExists = "No matching attribute instance exists";
	public const string SAttributeNotSupported = "Attribute is not supported for this object";
	public const string SAttributeIsReadOnly = "Attribute is read only";
	/// <summary>
	/// This group of lifecycle messages spells state names into the text, such as Pre-Active here
	/// and Deactivated and Compromised below, so renaming a state needs matching edits.
	/// </summary>
	public const string SObjectStateNotPreActive = "Object is not in Pre-Active state";
	public const string SObjectTypeNotActivated = "Objects of this type is not able to be activated";
	public const string SObjectTypeNotRevoked = "Objects of this type is not able to be revoked";
	public const string SObjectStateNotDeactivated = "Objects with this state is not able to be deactivated";
	public const string SObjectAlreadyDestroyed = "Object exists, but has already been destroyed";
	public const string SObjectStateNotDestroyed = "Object is not in Pre-Active, Deactivated or Compromised state";
	public const string SDifferentObjectTypes = "Object type does not match type of cryptographic object provided";
	public const string SDifferentKeyFormatTypes = "Object key format type does not match type of cryptographic object provided";
	/// <summary>
	/// Two pairs follow. The Key variants name four date attributes, while the KeyPair variants
	/// name only Activation Date and Deactivation Date, so picking the wrong variant reports the
	/// wrong set of dates.
	/// </summary>
	public const string SOffsetValueWithIllegalAttributesKey = "Offset field is not permitted to be specified at the same time as any of the Activation Date, Process Start Date, Protect Stop Date, or Deactivation Date attributes";
	public const string SOffsetValueWithoutActivationDateKey = "An offset cannot be used to specify new Process Start, Protect Stop and/or Deactivation Date attribute values since no Activation Date has been specified for the existing key";
	public const string SOffsetValueWithIllegalAttributesKeyPair = "Offset field is not permitted to be specified at the same time as any of the Activation Date or Deactivation Date attributes";
	public const string SOffsetValueWithoutActivationDateKeyPair = "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key";
	public const string SInvalidCryptographicLength = "Invalid cryptographic length";
	public const string SIllegalKeyFormatType = "Illegal key format type";
	public const string SInvalidCertificateRequestType = "Invalid certificate request type";
	public const string SInvalidCertificateRequestKey = "Invalid certificate request key";
	public const string SIncorrectParameters = "Incorrect parameters";
	public const string SObjectCanNotDeriveKey = "Object cannot derive key";
	public const string SObjectCanNotEncrypt = "Object specified is not able to be used for encryption";
	public const string SObjectCanNotDecrypt = "Object specified is not able to be used for decryption";
	public const string SDerivationWithSecretData = "Ambiguous derivation data provided both with Derivation Data and Secret Data object";
	/// <summary>
	/// This is the only message about a pending operation found by its Correlation Value.
	/// </summary>
	public const string SNoOpeartionWithCorrelationValue = "No outstanding operation with the specified Correlation Value exists";
	public const string SCryptographicParametersNotSet = "Cryptographic parameters not set";
	public const string SObjectCanNotSign = "Object specified is not able to be used for signing";
	public const string SObjectCanNotVerifySign = "Object specified is not able to be used for signature verification";
	public const string SObjectCanNotMAC = "Object specified is not able to be used for generate MAC";
	public const string SObjectCanNotVerifyMAC = "Object specified is not able to be used for MAC verification";
	public const string SUniqueIdentifierEmpty = "UniqueIdentifier is empty";
	public const string SErrorAuthentication = "Error checking authentication";
	public const string SErrorParsing = "Message cannot be parsed";
	/// <summary>
	/// Covers a repeated field in a header, batch item or payload, unlike SDuplicateAttributeName,
	/// which covers a repeated attribute name.
	/// </summary>
	public const string SErrorDuplicates = "The same field is contained in a header/batch item/payload more than once";
	public const string SRejectedByUser = "Rejected by user";
	/// <summary>
	/// The last two messages concern server setup and protocol version rather than any stored
	/// object.
	/// </summary>
	public const string SServerMustBeInitialized = "Server must be initialized";
	public const string SProtocolMajorVersionMismatch = "Protocol major version mismatch";
}

/// <summary>
/// Declares no members, so Unit.SObjectNotFound names the same inherited text as
/// __Global.SObjectNotFound.
/// </summary>
public class Unit : __Global {
}
