/*
 * Maps a KMIP tag, given as a byte array, to a display name. It tests the tag for equal content
 * against a fixed sequence of tag constants and returns the name paired with the first one that
 * matches. The work is done by one static method on a partial class. It runs a long if/else-if
 * chain first, then a second chain that is reached through a StringIsEmpty test on the result.
 * Content comparison goes through SBUtils.__Global.CompareContent. Most names come from the
 * matching SB_KMIP_TAGNAME constant, and a few are written as one-letter literals. A tag that
 * matches none of the listed constants comes back as the empty string the result started with.
 */
using SBBase64;
using SBBigIntegers;
using SBCustomCertStorage;
using SBCryptoProv;
using SBCryptoProvider;
using SBASN1;
using SBConstants;
using SBSPComponents;
using SBX509;
using SBTypes;
using SBKMIPConstants;
using SBUtils;

namespace SBKMIPEncodingCommon
{
	public partial class __Global
	{
	/// <summary>
	/// Takes the raw tag bytes and returns the paired name. The method has no throw of its own and
	/// no separate "not found" signal, so a caller that must tell a known tag from an unknown one
	/// has to test the returned string. The tests compare Value with each constant by content
	/// through CompareContent, not by reference. The path taken therefore depends on the bytes
	/// held, not on which array instance is passed in.
	/// </summary>
	public static string TagNameByValue(byte[] Value)
	{
		// ret starts as the empty string. That value is both the result for an unrecognised tag
		// and the state the StringIsEmpty guard after the first chain inspects. Changing this
		// initial value would change what an unknown tag returns and what that guard sees, so both
		// would have to be kept in step.
		string ret = "";
		// Tests run top to bottom and stop at the first constant with equal content. The position
		// of a branch changes the result only if two constants hold the same bytes, and then the
		// earlier one wins. Example: a Value with the bytes of SB_KMIP_TAG_BATCH_COUNT fails the
		// twelve tests above that one, matches on the thirteenth, takes its name and skips every
		// later test in this chain.
		if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ACTIVATION_DATE))
		{
			// Each branch body only assigns ret and nothing returns early. Whichever branch runs,
			// control falls through to the guard after this chain and then to the single return at
			// the end.
			ret = SB_KMIP_TAGNAME_ACTIVATION_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_APPLICATION_DATA))
		{
			// To support another tag, add an else-if pair that compares Value with the new
			// constant and assigns its name, in either chain. Placing it ahead of an existing
			// constant with identical content would hide that existing entry, because the first
			// match ends the search.
			ret = SB_KMIP_TAGNAME_APPLICATION_DATA;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_APPLICATION_NAMESPACE))
		{
			ret = SB_KMIP_TAGNAME_APPLICATION_NAMESPACE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_APPLICATION_SPECIFIC_INFORMATION))
		{
			ret = SB_KMIP_TAGNAME_APPLICATION_SPECIFIC_INFORMATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ARCHIVE_DATE))
		{
			ret = SB_KMIP_TAGNAME_ARCHIVE_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
		{
			ret = SB_KMIP_TAGNAME_ASYNCHRONOUS_CORRELATION_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR))
		{
			ret = SB_KMIP_TAGNAME_ASYNCHRONOUS_INDICATOR;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTRIBUTE))
		{
			// ATTRIBUTE, ATTRIBUTE_INDEX, ATTRIBUTE_NAME and ATTRIBUTE_VALUE are matched only by
			// comparing Value with each constant's bytes. Their shared name prefix plays no part,
			// and a match on one does not block the others unless their contents are equal.
			ret = SB_KMIP_TAGNAME_ATTRIBUTE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTRIBUTE_INDEX))
		{
			ret = SB_KMIP_TAGNAME_ATTRIBUTE_INDEX;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTRIBUTE_NAME))
		{
			ret = SB_KMIP_TAGNAME_ATTRIBUTE_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTRIBUTE_VALUE))
		{
			ret = SB_KMIP_TAGNAME_ATTRIBUTE_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_AUTHENTICATION))
		{
			ret = SB_KMIP_TAGNAME_AUTHENTICATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_BATCH_COUNT))
		{
			ret = SB_KMIP_TAGNAME_BATCH_COUNT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION))
		{
			ret = SB_KMIP_TAGNAME_BATCH_ERROR_CONTINUATION_OPTION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_BATCH_ITEM))
		{
			ret = SB_KMIP_TAGNAME_BATCH_ITEM;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_BATCH_ORDER_OPTION))
		{
			ret = SB_KMIP_TAGNAME_BATCH_ORDER_OPTION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_BLOCK_CIPHER_MODE))
		{
			ret = SB_KMIP_TAGNAME_BLOCK_CIPHER_MODE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CANCELLATION_RESULT))
		{
			ret = SB_KMIP_TAGNAME_CANCELLATION_RESULT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE))
		{
			// The certificate entries here each have their own constant and name. The X509_ and
			// ISSUER_/SUBJECT_ entries much further down are also separate tests. A lookup for one
			// of those later tags still passes through every comparison in this block before
			// reaching its own.
			ret = SB_KMIP_TAGNAME_CERTIFICATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_ISSUER))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_ISSUER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_ISSUER_ALTERNATIVE_NAME))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_ISSUER_ALTERNATIVE_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_ISSUER_DISTINGUISHED_NAME))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_ISSUER_DISTINGUISHED_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_REQUEST))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_REQUEST;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_REQUEST_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_SUBJECT))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_SUBJECT_ALTERNATIVE_NAME))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT_ALTERNATIVE_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_SUBJECT_DISTINGUISHED_NAME))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT_DISTINGUISHED_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_TYPE))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_VALUE))
		{
			// Lookup cost grows with position. A tag placed late in either chain pays for every
			// earlier CompareContent call, while a tag near the top is resolved in a few
			// comparisons. Moving an entry between distinct constants changes only speed, not
			// results.
			ret = SB_KMIP_TAGNAME_CERTIFICATE_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE))
		{
			ret = SB_KMIP_TAGNAME_COMMON_TEMPLATE_ATTRIBUTE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_COMPROMISE_DATE))
		{
			ret = SB_KMIP_TAGNAME_COMPROMISE_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE))
		{
			ret = SB_KMIP_TAGNAME_COMPROMISE_OCCURRENCE_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CONTACT_INFORMATION))
		{
			ret = SB_KMIP_TAGNAME_CONTACT_INFORMATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CREDENTIAL))
		{
			ret = SB_KMIP_TAGNAME_CREDENTIAL;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CREDENTIAL_TYPE))
		{
			ret = SB_KMIP_TAGNAME_CREDENTIAL_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CREDENTIAL_VALUE))
		{
			ret = SB_KMIP_TAGNAME_CREDENTIAL_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRITICALITY_INDICATOR))
		{
			ret = SB_KMIP_TAGNAME_CRITICALITY_INDICATOR;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRT_COEFFICIENT))
		{
			ret = SB_KMIP_TAGNAME_CRT_COEFFICIENT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
		{
			ret = SB_KMIP_TAGNAME_CRYPTOGRAPHIC_ALGORITHM;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRYPTOGRAPHIC_DOMAIN_PARAMETERS))
		{
			ret = SB_KMIP_TAGNAME_CRYPTOGRAPHIC_DOMAIN_PARAMETERS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH))
		{
			ret = SB_KMIP_TAGNAME_CRYPTOGRAPHIC_LENGTH;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
		{
			ret = SB_KMIP_TAGNAME_CRYPTOGRAPHIC_PARAMETERS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK))
		{
			ret = SB_KMIP_TAGNAME_CRYPTOGRAPHIC_USAGE_MASK;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CUSTOM_ATTRIBUTE))
		{
			ret = SB_KMIP_TAGNAME_CUSTOM_ATTRIBUTE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_D))
		{
			// The name here is the literal "D" rather than a SB_KMIP_TAGNAME constant. Changing
			// how this tag is displayed means editing this line, and no TAGNAME constant affects
			// the output for it.
			ret = "D";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DEACTIVATION_DATE))
		{
			ret = SB_KMIP_TAGNAME_DEACTIVATION_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DERIVATION_DATA))
		{
			ret = SB_KMIP_TAGNAME_DERIVATION_DATA;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DERIVATION_METHOD))
		{
			ret = SB_KMIP_TAGNAME_DERIVATION_METHOD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DERIVATION_PARAMETERS))
		{
			ret = SB_KMIP_TAGNAME_DERIVATION_PARAMETERS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DESTROY_DATE))
		{
			ret = SB_KMIP_TAGNAME_DESTROY_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DIGEST))
		{
			ret = SB_KMIP_TAGNAME_DIGEST;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DIGEST_VALUE))
		{
			ret = SB_KMIP_TAGNAME_DIGEST_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION))
		{
			ret = SB_KMIP_TAGNAME_ENCRYPTION_KEY_INFORMATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_G))
		{
			// This name is also written as a literal, "G", so the output for this tag comes from
			// this line alone. The same holds for the other one-letter names assigned further
			// down.
			ret = "G";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_HASHING_ALGORITHM))
		{
			ret = SB_KMIP_TAGNAME_HASHING_ALGORITHM;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_INITIAL_DATE))
		{
			ret = SB_KMIP_TAGNAME_INITIAL_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_INITIALIZATION_VECTOR))
		{
			ret = SB_KMIP_TAGNAME_INITIALIZATION_VECTOR;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ISSUER))
		{
			ret = SB_KMIP_TAGNAME_ISSUER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ITERATION_COUNT))
		{
			ret = SB_KMIP_TAGNAME_ITERATION_COUNT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_IVCOUNTERNONCE))
		{
			ret = SB_KMIP_TAGNAME_IVCOUNTERNONCE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_J))
		{
			// "J" is assigned directly. If these literals were ever switched to constants, the
			// returned text would follow whatever those constants hold.
			ret = "J";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY))
		{
			ret = SB_KMIP_TAGNAME_KEY;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_BLOCK))
		{
			ret = SB_KMIP_TAGNAME_KEY_BLOCK;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_COMPRESSION_TYPE))
		{
			ret = SB_KMIP_TAGNAME_KEY_COMPRESSION_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_FORMAT_TYPE))
		{
			ret = SB_KMIP_TAGNAME_KEY_FORMAT_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_MATERIAL))
		{
			ret = SB_KMIP_TAGNAME_KEY_MATERIAL;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_PART_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_KEY_PART_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_VALUE))
		{
			// KEY_VALUE is a separate test from KEY_VALUE_LOCATION, KEY_VALUE_LOCATION_VALUE,
			// KEY_VALUE_LOCATION_TYPE and KEY_VALUE_PRESENT lower in this chain. A Value equal to
			// one of those later constants fails here and continues down the chain.
			ret = SB_KMIP_TAGNAME_KEY_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_WRAPPING_DATA))
		{
			ret = SB_KMIP_TAGNAME_KEY_WRAPPING_DATA;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION))
		{
			ret = SB_KMIP_TAGNAME_KEY_WRAPPING_SPECIFICATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_LAST_CHANGE_DATE))
		{
			ret = SB_KMIP_TAGNAME_LAST_CHANGE_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_LEASE_TIME))
		{
			ret = SB_KMIP_TAGNAME_LEASE_TIME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_LINK))
		{
			ret = SB_KMIP_TAGNAME_LINK;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_LINK_TYPE))
		{
			ret = SB_KMIP_TAGNAME_LINK_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_LINKED_OBJECT_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MACSIGNATURE))
		{
			// MACSIGNATURE and MACSIGNATURE_KEY_INFORMATION are tested here, while MAC_DATA sits
			// in the second chain. A MAC_DATA tag therefore goes through the whole first chain and
			// the guard before it is named.
			ret = SB_KMIP_TAGNAME_MACSIGNATURE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION))
		{
			ret = SB_KMIP_TAGNAME_MACSIGNATURE_KEY_INFORMATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MAXIMUM_ITEMS))
		{
			ret = SB_KMIP_TAGNAME_MAXIMUM_ITEMS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE))
		{
			ret = SB_KMIP_TAGNAME_MAXIMUM_RESPONSE_SIZE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MESSAGE_EXTENSION))
		{
			ret = SB_KMIP_TAGNAME_MESSAGE_EXTENSION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MODULUS))
		{
			ret = SB_KMIP_TAGNAME_MODULUS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NAME))
		{
			// NAME, NAME_TYPE and NAME_VALUE are separate constants. ALTERNATIVE_NAME and its
			// VALUE and TYPE entries are tested much later, so neither group is found through the
			// other.
			ret = SB_KMIP_TAGNAME_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NAME_TYPE))
		{
			ret = SB_KMIP_TAGNAME_NAME_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NAME_VALUE))
		{
			ret = SB_KMIP_TAGNAME_NAME_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OBJECT_GROUP))
		{
			ret = SB_KMIP_TAGNAME_OBJECT_GROUP;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OBJECT_TYPE))
		{
			ret = SB_KMIP_TAGNAME_OBJECT_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OFFSET))
		{
			ret = SB_KMIP_TAGNAME_OFFSET;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OPAQUE_DATA_TYPE))
		{
			ret = SB_KMIP_TAGNAME_OPAQUE_DATA_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OPAQUE_DATA_VALUE))
		{
			ret = SB_KMIP_TAGNAME_OPAQUE_DATA_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OPAQUE_OBJECT))
		{
			ret = SB_KMIP_TAGNAME_OPAQUE_OBJECT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OPERATION))
		{
			ret = SB_KMIP_TAGNAME_OPERATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OPERATION_POLICY_NAME))
		{
			ret = SB_KMIP_TAGNAME_OPERATION_POLICY_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_P))
		{
			// "P" is a literal, like the other one-letter names. The PRIME_EXPONENT_P entry a few
			// branches down has its own constant and name and is reached only by its own test.
			ret = "P";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PADDING_METHOD))
		{
			ret = SB_KMIP_TAGNAME_PADDING_METHOD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIME_EXPONENT_P))
		{
			ret = SB_KMIP_TAGNAME_PRIME_EXPONENT_P;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIME_EXPONENT_Q))
		{
			ret = SB_KMIP_TAGNAME_PRIME_EXPONENT_Q;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIME_FIELD_SIZE))
		{
			ret = SB_KMIP_TAGNAME_PRIME_FIELD_SIZE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIVATE_EXPONENT))
		{
			ret = SB_KMIP_TAGNAME_PRIVATE_EXPONENT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIVATE_KEY))
		{
			ret = SB_KMIP_TAGNAME_PRIVATE_KEY;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
		{
			ret = SB_KMIP_TAGNAME_PRIVATE_KEY_TEMPLATE_ATTRIBUTE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_PRIVATE_KEY_UNIQUE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROCESS_START_DATE))
		{
			ret = SB_KMIP_TAGNAME_PROCESS_START_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROTECT_STOP_DATE))
		{
			ret = SB_KMIP_TAGNAME_PROTECT_STOP_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROTOCOL_VERSION))
		{
			// PROTOCOL_VERSION, PROTOCOL_VERSION_MAJOR and PROTOCOL_VERSION_MINOR are tested one
			// after another, each against its own constant. A Value matching the major or minor
			// constant passes the PROTOCOL_VERSION test without effect and is named by its own
			// branch.
			ret = SB_KMIP_TAGNAME_PROTOCOL_VERSION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR))
		{
			ret = SB_KMIP_TAGNAME_PROTOCOL_VERSION_MAJOR;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROTOCOL_VERSION_MINOR))
		{
			ret = SB_KMIP_TAGNAME_PROTOCOL_VERSION_MINOR;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PUBLIC_EXPONENT))
		{
			ret = SB_KMIP_TAGNAME_PUBLIC_EXPONENT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PUBLIC_KEY))
		{
			ret = SB_KMIP_TAGNAME_PUBLIC_KEY;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
		{
			ret = SB_KMIP_TAGNAME_PUBLIC_KEY_TEMPLATE_ATTRIBUTE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_PUBLIC_KEY_UNIQUE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PUT_FUNCTION))
		{
			ret = SB_KMIP_TAGNAME_PUT_FUNCTION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_Q))
		{
			// The literal "Q" is assigned for SB_KMIP_TAG_Q. Q_STRING and QLENGTH follow as
			// separate tests with TAGNAME constants, and they are reached only when Value differs
			// in content from SB_KMIP_TAG_Q.
			ret = "Q";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_Q_STRING))
		{
			ret = SB_KMIP_TAGNAME_Q_STRING;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_QLENGTH))
		{
			ret = SB_KMIP_TAGNAME_QLENGTH;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_QUERY_FUNCTION))
		{
			ret = SB_KMIP_TAGNAME_QUERY_FUNCTION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RECOMMENDED_CURVE))
		{
			ret = SB_KMIP_TAGNAME_RECOMMENDED_CURVE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_REPLACED_UNIQUE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REQUEST_HEADER))
		{
			ret = SB_KMIP_TAGNAME_REQUEST_HEADER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REQUEST_MESSAGE))
		{
			// REQUEST_HEADER, REQUEST_MESSAGE and REQUEST_PAYLOAD sit next to the matching
			// RESPONSE_ entries. Each is resolved by its own comparison, and one call names
			// exactly one tag.
			ret = SB_KMIP_TAGNAME_REQUEST_MESSAGE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REQUEST_PAYLOAD))
		{
			ret = SB_KMIP_TAGNAME_REQUEST_PAYLOAD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RESPONSE_HEADER))
		{
			ret = SB_KMIP_TAGNAME_RESPONSE_HEADER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RESPONSE_MESSAGE))
		{
			ret = SB_KMIP_TAGNAME_RESPONSE_MESSAGE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RESPONSE_PAYLOAD))
		{
			ret = SB_KMIP_TAGNAME_RESPONSE_PAYLOAD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RESULT_MESSAGE))
		{
			ret = SB_KMIP_TAGNAME_RESULT_MESSAGE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RESULT_REASON))
		{
			ret = SB_KMIP_TAGNAME_RESULT_REASON;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RESULT_STATUS))
		{
			ret = SB_KMIP_TAGNAME_RESULT_STATUS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REVOCATION_MESSAGE))
		{
			ret = SB_KMIP_TAGNAME_REVOCATION_MESSAGE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REVOCATION_REASON))
		{
			ret = SB_KMIP_TAGNAME_REVOCATION_REASON;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_REVOCATION_REASON_CODE))
		{
			ret = SB_KMIP_TAGNAME_REVOCATION_REASON_CODE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_ROLE_TYPE))
		{
			// KEY_ROLE_TYPE sits between the REVOCATION_ and SALT entries rather than beside the
			// other KEY_ names. Because it has its own constant, its position affects only how
			// many comparisons a lookup for it costs.
			ret = SB_KMIP_TAGNAME_KEY_ROLE_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SALT))
		{
			ret = SB_KMIP_TAGNAME_SALT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SECRET_DATA))
		{
			ret = SB_KMIP_TAGNAME_SECRET_DATA;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SECRET_DATA_TYPE))
		{
			ret = SB_KMIP_TAGNAME_SECRET_DATA_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SERIAL_NUMBER))
		{
			ret = SB_KMIP_TAGNAME_SERIAL_NUMBER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SERVER_INFORMATION))
		{
			ret = SB_KMIP_TAGNAME_SERVER_INFORMATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SPLIT_KEY))
		{
			ret = SB_KMIP_TAGNAME_SPLIT_KEY;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SPLIT_KEY_METHOD))
		{
			ret = SB_KMIP_TAGNAME_SPLIT_KEY_METHOD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SPLIT_KEY_PARTS))
		{
			ret = SB_KMIP_TAGNAME_SPLIT_KEY_PARTS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SPLIT_KEY_THRESHOLD))
		{
			ret = SB_KMIP_TAGNAME_SPLIT_KEY_THRESHOLD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_STATE))
		{
			ret = SB_KMIP_TAGNAME_STATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_STORAGE_STATUS_MASK))
		{
			ret = SB_KMIP_TAGNAME_STORAGE_STATUS_MASK;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SYMMETRIC_KEY))
		{
			ret = SB_KMIP_TAGNAME_SYMMETRIC_KEY;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_TEMPLATE))
		{
			ret = SB_KMIP_TAGNAME_TEMPLATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
		{
			ret = SB_KMIP_TAGNAME_TEMPLATE_ATTRIBUTE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_TIME_STAMP))
		{
			ret = SB_KMIP_TAGNAME_TIME_STAMP;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID))
		{
			ret = SB_KMIP_TAGNAME_UNIQUE_BATCH_ITEM_ID;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
		{
			// UNIQUE_IDENTIFIER is a different constant from PRIVATE_KEY_UNIQUE_IDENTIFIER,
			// PUBLIC_KEY_UNIQUE_IDENTIFIER and REPLACED_UNIQUE_IDENTIFIER above. Each of those
			// tags is named by its own branch, and the generic one here applies only to its own
			// bytes.
			ret = SB_KMIP_TAGNAME_UNIQUE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_USAGE_LIMITS))
		{
			ret = SB_KMIP_TAGNAME_USAGE_LIMITS;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_USAGE_LIMITS_COUNT))
		{
			ret = SB_KMIP_TAGNAME_USAGE_LIMITS_COUNT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_USAGE_LIMITS_TOTAL))
		{
			ret = SB_KMIP_TAGNAME_USAGE_LIMITS_TOTAL;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_USAGE_LIMITS_UNIT))
		{
			ret = SB_KMIP_TAGNAME_USAGE_LIMITS_UNIT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_USERNAME))
		{
			ret = SB_KMIP_TAGNAME_USERNAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDITY_DATE))
		{
			ret = SB_KMIP_TAGNAME_VALIDITY_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDITY_INDICATOR))
		{
			ret = SB_KMIP_TAGNAME_VALIDITY_INDICATOR;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VENDOR_EXTENSION))
		{
			ret = SB_KMIP_TAGNAME_VENDOR_EXTENSION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VENDOR_IDENTIFICATION))
		{
			ret = SB_KMIP_TAGNAME_VENDOR_IDENTIFICATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_WRAPPING_METHOD))
		{
			ret = SB_KMIP_TAGNAME_WRAPPING_METHOD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_X))
		{
			// "X", and "Y" in the next branch, are literals. After them the chain continues with
			// entries that no longer follow the roughly alphabetical order of the names above.
			// Searching for a tag by eye means scanning the rest of this chain and the second
			// chain too.
			ret = "X";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_Y))
		{
			ret = "Y";
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PASSWORD))
		{
			// Everything from here to the end of the first chain is tested only after all the
			// entries above have failed. As a result these tags cost the most comparisons within
			// this chain.
			ret = SB_KMIP_TAGNAME_PASSWORD;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DEVICE_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_DEVICE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ENCODING_OPTION))
		{
			ret = SB_KMIP_TAGNAME_ENCODING_OPTION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_EXTENSION_INFORMATION))
		{
			ret = SB_KMIP_TAGNAME_EXTENSION_INFORMATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_EXTENSION_NAME))
		{
			ret = SB_KMIP_TAGNAME_EXTENSION_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_EXTENSION_TAG))
		{
			ret = SB_KMIP_TAGNAME_EXTENSION_TAG;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_EXTENSION_TYPE))
		{
			ret = SB_KMIP_TAGNAME_EXTENSION_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_FRESH))
		{
			ret = SB_KMIP_TAGNAME_FRESH;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MACHINE_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_MACHINE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MEDIA_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_MEDIA_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NETWORK_IDENTIFIER))
		{
			ret = SB_KMIP_TAGNAME_NETWORK_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OBJECT_GROUP_MEMBER))
		{
			ret = SB_KMIP_TAGNAME_OBJECT_GROUP_MEMBER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_LENGTH))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_LENGTH;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM))
		{
			ret = SB_KMIP_TAGNAME_DIGITAL_SIGNATURE_ALGORITHM;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER))
		{
			ret = SB_KMIP_TAGNAME_CERTIFICATE_SERIAL_NUMBER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DEVICE_SERIAL_NUMBER))
		{
			ret = SB_KMIP_TAGNAME_DEVICE_SERIAL_NUMBER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME))
		{
			ret = SB_KMIP_TAGNAME_ISSUER_ALTERNATIVE_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME))
		{
			ret = SB_KMIP_TAGNAME_ISSUER_DISTINGUISHED_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME))
		{
			ret = SB_KMIP_TAGNAME_SUBJECT_ALTERNATIVE_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME))
		{
			ret = SB_KMIP_TAGNAME_SUBJECT_DISTINGUISHED_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_X509_CERTIFICATE_IDENTIFIER))
		{
			// The X509_CERTIFICATE_ entries are separate from the CERTIFICATE_IDENTIFIER,
			// CERTIFICATE_ISSUER and CERTIFICATE_SUBJECT entries near the top. Each constant maps
			// only to its own name.
			ret = SB_KMIP_TAGNAME_X509_CERTIFICATE_IDENTIFIER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_X509_CERTIFICATE_ISSUER))
		{
			ret = SB_KMIP_TAGNAME_X509_CERTIFICATE_ISSUER;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_X509_CERTIFICATE_SUBJECT))
		{
			ret = SB_KMIP_TAGNAME_X509_CERTIFICATE_SUBJECT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_VALUE_LOCATION))
		{
			ret = SB_KMIP_TAGNAME_KEY_VALUE_LOCATION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE))
		{
			ret = SB_KMIP_TAGNAME_KEY_VALUE_LOCATION_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE))
		{
			ret = SB_KMIP_TAGNAME_KEY_VALUE_LOCATION_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_KEY_VALUE_PRESENT))
		{
			ret = SB_KMIP_TAGNAME_KEY_VALUE_PRESENT;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ORIGINAL_CREATION_DATE))
		{
			ret = SB_KMIP_TAGNAME_ORIGINAL_CREATION_DATE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PGP_KEY))
		{
			ret = SB_KMIP_TAGNAME_PGP_KEY;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PGP_KEY_VERSION))
		{
			ret = SB_KMIP_TAGNAME_PGP_KEY_VERSION;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ALTERNATIVE_NAME))
		{
			ret = SB_KMIP_TAGNAME_ALTERNATIVE_NAME;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE))
		{
			ret = SB_KMIP_TAGNAME_ALTERNATIVE_NAME_VALUE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE))
		{
			ret = SB_KMIP_TAGNAME_ALTERNATIVE_NAME_TYPE;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DATA))
		{
			ret = SB_KMIP_TAGNAME_DATA;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SIGNATURE_DATA))
		{
			ret = SB_KMIP_TAGNAME_SIGNATURE_DATA;
		}
		else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DATA_LENGTH))
		{
			// This is the last test of the first chain. If Value matched nothing so far, ret still
			// holds the empty string from its initialisation when control reaches the guard below.
			ret = SB_KMIP_TAGNAME_DATA_LENGTH;
		}
		// The second chain is reached only through this StringIsEmpty test on ret. With ret still
		// empty from the first chain, the remaining tags get their turn here. A name already set
		// above decides whether these further comparisons run at all.
		if (SBStrUtils.__Global.StringIsEmpty(ret))
		{
			// The same first-match rule applies inside this chain, and any tag found here has
			// already failed every test of the first chain. A constant here with the same bytes as
			// one in the first chain could never supply its name, because the first chain would
			// have set ret before the guard.
			if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RANDOM_IV))
			{
				ret = SB_KMIP_TAGNAME_RANDOM_IV;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_MAC_DATA))
			{
				ret = SB_KMIP_TAGNAME_MAC_DATA;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTESTATION_TYPE))
			{
				ret = SB_KMIP_TAGNAME_ATTESTATION_TYPE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NONCE))
			{
				// NONCE, NONCE_ID and NONCE_VALUE are tested in sequence against separate
				// constants. A Value equal to NONCE_ID fails the first of the three and is named
				// by the next branch.
				ret = SB_KMIP_TAGNAME_NONCE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NONCE_ID))
			{
				ret = SB_KMIP_TAGNAME_NONCE_ID;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_NONCE_VALUE))
			{
				ret = SB_KMIP_TAGNAME_NONCE_VALUE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTESTATION_MEASUREMENT))
			{
				ret = SB_KMIP_TAGNAME_ATTESTATION_MEASUREMENT;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTESTATION_ASSERTION))
			{
				ret = SB_KMIP_TAGNAME_ATTESTATION_ASSERTION;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_IV_LENGTH))
			{
				ret = SB_KMIP_TAGNAME_IV_LENGTH;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_TAG_LENGTH))
			{
				ret = SB_KMIP_TAGNAME_TAG_LENGTH;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_FIXED_FIELD_LENGTH))
			{
				ret = SB_KMIP_TAGNAME_FIXED_FIELD_LENGTH;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_COUNTER_LENGTH))
			{
				ret = SB_KMIP_TAGNAME_COUNTER_LENGTH;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_INITIAL_COUNTER_VALUE))
			{
				// INITIAL_COUNTER_VALUE sits among the length entries (IV_LENGTH, TAG_LENGTH,
				// FIXED_FIELD_LENGTH, COUNTER_LENGTH, INVOCATION_FIELD_LENGTH). These are all
				// independent tests, and their grouping has no effect on which name a Value
				// receives.
				ret = SB_KMIP_TAGNAME_INITIAL_COUNTER_VALUE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_INVOCATION_FIELD_LENGTH))
			{
				ret = SB_KMIP_TAGNAME_INVOCATION_FIELD_LENGTH;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR))
			{
				ret = SB_KMIP_TAGNAME_ATTESTATION_CAPABLE_INDICATOR;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_OFFSET_ITEMS))
			{
				ret = SB_KMIP_TAGNAME_OFFSET_ITEMS;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_LOCATED_ITEMS))
			{
				ret = SB_KMIP_TAGNAME_LOCATED_ITEMS;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CORRELATION_VALUE))
			{
				ret = SB_KMIP_TAGNAME_CORRELATION_VALUE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_INIT_INDICATOR))
			{
				ret = SB_KMIP_TAGNAME_INIT_INDICATOR;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_FINAL_INDICATOR))
			{
				ret = SB_KMIP_TAGNAME_FINAL_INDICATOR;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RNG_PARAMETERS))
			{
				ret = SB_KMIP_TAGNAME_RNG_PARAMETERS;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RNG_ALGORITHM))
			{
				ret = SB_KMIP_TAGNAME_RNG_ALGORITHM;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DRBG_ALGORITHM))
			{
				ret = SB_KMIP_TAGNAME_DRBG_ALGORITHM;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_FIPS186_VARIATION))
			{
				ret = SB_KMIP_TAGNAME_FIPS186_VARIATION;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PREDICTION_RESISTANCE))
			{
				ret = SB_KMIP_TAGNAME_PREDICTION_RESISTANCE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RANDOM_NUMBER_GENERATOR))
			{
				// RNG_PARAMETERS, RNG_ALGORITHM, DRBG_ALGORITHM, FIPS186_VARIATION,
				// PREDICTION_RESISTANCE and RANDOM_NUMBER_GENERATOR each map one constant to one
				// name. RNG_MODE is tested separately near the end of this chain.
				ret = SB_KMIP_TAGNAME_RANDOM_NUMBER_GENERATOR;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_INFORMATION))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_INFORMATION;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_TYPE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_COUNTRY;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_AUTHORITY_URI))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_URI;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_VERSION_MAJOR))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_VERSION_MAJOR;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_VERSION_MINOR))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_VERSION_MINOR;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_TYPE))
			{
				// The VALIDATION_ entries run together here. A lookup for VALIDATION_PROFILE, the
				// last of them, goes through the whole first chain, the guard and every earlier
				// test in this chain before it matches.
				ret = SB_KMIP_TAGNAME_VALIDATION_TYPE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_LEVEL))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_LEVEL;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_CERTIFICATE_IDENTIFIER;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_CERTIFICATE_URI;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_VENDOR_URI))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_VENDOR_URI;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_VALIDATION_PROFILE))
			{
				ret = SB_KMIP_TAGNAME_VALIDATION_PROFILE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROFILE_INFORMATION))
			{
				ret = SB_KMIP_TAGNAME_PROFILE_INFORMATION;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_PROFILE_NAME))
			{
				ret = SB_KMIP_TAGNAME_PROFILE_NAME;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SERVER_URI))
			{
				ret = SB_KMIP_TAGNAME_SERVER_URI;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SERVER_PORT))
			{
				ret = SB_KMIP_TAGNAME_SERVER_PORT;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_STREAMING_CAPABILITY))
			{
				ret = SB_KMIP_TAGNAME_STREAMING_CAPABILITY;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY))
			{
				ret = SB_KMIP_TAGNAME_ASYNCHRONOUS_CAPABILITY;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_ATTESTATION_CAPABILITY))
			{
				ret = SB_KMIP_TAGNAME_ATTESTATION_CAPABILITY;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_UNWRAP_MODE))
			{
				ret = SB_KMIP_TAGNAME_UNWRAP_MODE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_DESTROY_ACTION))
			{
				ret = SB_KMIP_TAGNAME_DESTROY_ACTION;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_SHREDDING_ALGORITHM))
			{
				ret = SB_KMIP_TAGNAME_SHREDDING_ALGORITHM;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_RNG_MODE))
			{
				ret = SB_KMIP_TAGNAME_RNG_MODE;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CLIENT_REGISTRATION_METHOD))
			{
				ret = SB_KMIP_TAGNAME_CLIENT_REGISTRATION_METHOD;
			}
			else if (SBUtils.__Global.CompareContent(Value, SB_KMIP_TAG_CAPABILITY_INFORMATION))
			{
				// This is the final test. If Value matches none of the constants in either chain,
				// no branch assigns ret, and it keeps the initial empty string.
				ret = SB_KMIP_TAGNAME_CAPABILITY_INFORMATION;
			}
		}
		// This is the single exit. The result is the name from the first matching constant across
		// both chains, or the empty string when none matched.
		return ret;
	}

}
}
