/*
 * Defines a flat table of public constant names for encoding tags, each a fixed English phrase
 * such as "Activation Date", so other code can refer to one shared spelling instead of repeating
 * literals. No method, mutable state or call order exists here, because every member is a
 * compile-time const whose value is copied into each referencing caller when that caller is
 * compiled. Most members are strings, but the seven single-letter names D, G, J, P, Q, X and Y are
 * declared as char, which changes how they compare and concatenate. The first long run is close to
 * alphabetical, and later members follow in small related groups separated by blank lines.
 */
using System;
using System.Diagnostics;
using System.Text;
using SBCrypto;
using SBUtils;

namespace SBKMIPEncodingCommon
{
	public partial class __Global
	{
/* Tag names */
		public const string SB_KMIP_TAGNAME_ACTIVATION_DATE = "Activation Date";
		/// <summary>
		/// Values keep their spaces and capitals exactly as written. An ordinal string comparison
		/// treats "Application Data" and "application data" as different names, so editing a
		/// value's spelling or case changes which text it matches.
		/// </summary>
		public const string SB_KMIP_TAGNAME_APPLICATION_DATA = "Application Data";
		public const string SB_KMIP_TAGNAME_APPLICATION_NAMESPACE = "Application Namespace";
		public const string SB_KMIP_TAGNAME_APPLICATION_SPECIFIC_INFORMATION = "Application Specific Information";
		public const string SB_KMIP_TAGNAME_ARCHIVE_DATE = "Archive Date";
		public const string SB_KMIP_TAGNAME_ASYNCHRONOUS_CORRELATION_VALUE = "Asynchronous Correlation Value";
		public const string SB_KMIP_TAGNAME_ASYNCHRONOUS_INDICATOR = "Asynchronous Indicator";
		/// <summary>
		/// "Attribute" is a prefix of the three names that follow it. Only a whole-string
		/// comparison keeps these four apart; a StartsWith or Contains test on "Attribute" would
		/// match all of them.
		/// </summary>
		public const string SB_KMIP_TAGNAME_ATTRIBUTE = "Attribute";
		public const string SB_KMIP_TAGNAME_ATTRIBUTE_INDEX = "Attribute Index";
		public const string SB_KMIP_TAGNAME_ATTRIBUTE_NAME = "Attribute Name";
		public const string SB_KMIP_TAGNAME_ATTRIBUTE_VALUE = "Attribute Value";
		public const string SB_KMIP_TAGNAME_AUTHENTICATION = "Authentication";
		public const string SB_KMIP_TAGNAME_BATCH_COUNT = "Batch Count";
		public const string SB_KMIP_TAGNAME_BATCH_ERROR_CONTINUATION_OPTION = "Batch Error Continuation Option";
		public const string SB_KMIP_TAGNAME_BATCH_ITEM = "Batch Item";
		public const string SB_KMIP_TAGNAME_BATCH_ORDER_OPTION = "Batch Order Option";
		public const string SB_KMIP_TAGNAME_BLOCK_CIPHER_MODE = "Block Cipher Mode";
		public const string SB_KMIP_TAGNAME_CANCELLATION_RESULT = "Cancellation Result";
		public const string SB_KMIP_TAGNAME_CERTIFICATE = "Certificate";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_IDENTIFIER = "Certificate Identifier";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_ISSUER = "Certificate Issuer";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_ISSUER_ALTERNATIVE_NAME = "Certificate Issuer Alternative Name";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_ISSUER_DISTINGUISHED_NAME = "Certificate Issuer Distinguished Name";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_REQUEST = "Certificate Request";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_REQUEST_TYPE = "Certificate Request Type";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT = "Certificate Subject";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT_ALTERNATIVE_NAME = "Certificate Subject Alternative Name";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_SUBJECT_DISTINGUISHED_NAME = "Certificate Subject Distinguished Name";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_TYPE = "Certificate Type";
		public const string SB_KMIP_TAGNAME_CERTIFICATE_VALUE = "Certificate Value";
		public const string SB_KMIP_TAGNAME_COMMON_TEMPLATE_ATTRIBUTE = "Common Template Attribute";
		public const string SB_KMIP_TAGNAME_COMPROMISE_DATE = "Compromise Date";
		public const string SB_KMIP_TAGNAME_COMPROMISE_OCCURRENCE_DATE = "Compromise Occurrence Date";
		public const string SB_KMIP_TAGNAME_CONTACT_INFORMATION = "Contact Information";
		public const string SB_KMIP_TAGNAME_CREDENTIAL = "Credential";
		public const string SB_KMIP_TAGNAME_CREDENTIAL_TYPE = "Credential Type";
		public const string SB_KMIP_TAGNAME_CREDENTIAL_VALUE = "Credential Value";
		public const string SB_KMIP_TAGNAME_CRITICALITY_INDICATOR = "Criticality Indicator";
		/// <summary>
		/// The acronym stays in capitals inside the value, so the exact text is "CRT Coefficient"
		/// with one space.
		/// </summary>
		public const string SB_KMIP_TAGNAME_CRT_COEFFICIENT = "CRT Coefficient";
		public const string SB_KMIP_TAGNAME_CRYPTOGRAPHIC_ALGORITHM = "Cryptographic Algorithm";
		public const string SB_KMIP_TAGNAME_CRYPTOGRAPHIC_DOMAIN_PARAMETERS = "Cryptographic Domain Parameters";
		public const string SB_KMIP_TAGNAME_CRYPTOGRAPHIC_LENGTH = "Cryptographic Length";
		public const string SB_KMIP_TAGNAME_CRYPTOGRAPHIC_PARAMETERS = "Cryptographic Parameters";
		public const string SB_KMIP_TAGNAME_CRYPTOGRAPHIC_USAGE_MASK = "Cryptographic Usage Mask";
		public const string SB_KMIP_TAGNAME_CUSTOM_ATTRIBUTE = "Custom Attribute";
		/// <summary>
		/// Declared as char, not string. Writing `name == SB_KMIP_TAGNAME_D` with a string name
		/// does not compile. Passing it to string.Equals(object) boxes the char and returns false.
		/// Calling ToString() yields the one-letter string "D", and string + char appends the
		/// letter. Turning it into a string changes the member's type, so every caller must be
		/// recompiled.
		/// </summary>
		public const char SB_KMIP_TAGNAME_D = 'D';
		public const string SB_KMIP_TAGNAME_DEACTIVATION_DATE = "Deactivation Date";
		public const string SB_KMIP_TAGNAME_DERIVATION_DATA = "Derivation Data";
		public const string SB_KMIP_TAGNAME_DERIVATION_METHOD = "Derivation Method";
		public const string SB_KMIP_TAGNAME_DERIVATION_PARAMETERS = "Derivation Parameters";
		public const string SB_KMIP_TAGNAME_DESTROY_DATE = "Destroy Date";
		public const string SB_KMIP_TAGNAME_DIGEST = "Digest";
		public const string SB_KMIP_TAGNAME_DIGEST_VALUE = "Digest Value";
		public const string SB_KMIP_TAGNAME_ENCRYPTION_KEY_INFORMATION = "Encryption Key Information";
		/// <summary>
		/// Like D, this is a char constant, so it needs ToString() before it can take part in
		/// string comparisons.
		/// </summary>
		public const char SB_KMIP_TAGNAME_G = 'G';
		public const string SB_KMIP_TAGNAME_HASHING_ALGORITHM = "Hashing Algorithm";
		public const string SB_KMIP_TAGNAME_INITIAL_DATE = "Initial Date";
		public const string SB_KMIP_TAGNAME_INITIALIZATION_VECTOR = "Initialization Vector";
		public const string SB_KMIP_TAGNAME_ISSUER = "Issuer";
		public const string SB_KMIP_TAGNAME_ITERATION_COUNT = "Iteration Count";
		/// <summary>
		/// The slashes are literal characters of a single name. "IV/Counter/Nonce" is one string,
		/// and splitting it on '/' would produce three texts that match no member here.
		/// </summary>
		public const string SB_KMIP_TAGNAME_IVCOUNTERNONCE = "IV/Counter/Nonce";
		/// <summary>
		/// Another char constant, with the same comparison rules as D.
		/// </summary>
		public const char SB_KMIP_TAGNAME_J = 'J';
		public const string SB_KMIP_TAGNAME_KEY = "Key";
		public const string SB_KMIP_TAGNAME_KEY_BLOCK = "Key Block";
		public const string SB_KMIP_TAGNAME_KEY_COMPRESSION_TYPE = "Key Compression Type";
		public const string SB_KMIP_TAGNAME_KEY_FORMAT_TYPE = "Key Format Type";
		public const string SB_KMIP_TAGNAME_KEY_MATERIAL = "Key Material";
		public const string SB_KMIP_TAGNAME_KEY_PART_IDENTIFIER = "Key Part Identifier";
		public const string SB_KMIP_TAGNAME_KEY_VALUE = "Key Value";
		public const string SB_KMIP_TAGNAME_KEY_WRAPPING_DATA = "Key Wrapping Data";
		public const string SB_KMIP_TAGNAME_KEY_WRAPPING_SPECIFICATION = "Key Wrapping Specification";
		public const string SB_KMIP_TAGNAME_LAST_CHANGE_DATE = "Last Change Date";
		public const string SB_KMIP_TAGNAME_LEASE_TIME = "Lease Time";
		public const string SB_KMIP_TAGNAME_LINK = "Link";
		public const string SB_KMIP_TAGNAME_LINK_TYPE = "Link Type";
		public const string SB_KMIP_TAGNAME_LINKED_OBJECT_IDENTIFIER = "Linked Object Identifier";
		/// <summary>
		/// As with IV/Counter/Nonce, "MAC/Signature" is one name that contains a slash.
		/// "MAC/Signature Key Information" extends it, so only an exact match tells the two apart.
		/// </summary>
		public const string SB_KMIP_TAGNAME_MACSIGNATURE = "MAC/Signature";
		public const string SB_KMIP_TAGNAME_MACSIGNATURE_KEY_INFORMATION = "MAC/Signature Key Information";
		public const string SB_KMIP_TAGNAME_MAXIMUM_ITEMS = "Maximum Items";
		public const string SB_KMIP_TAGNAME_MAXIMUM_RESPONSE_SIZE = "Maximum Response Size";
		public const string SB_KMIP_TAGNAME_MESSAGE_EXTENSION = "Message Extension";
		public const string SB_KMIP_TAGNAME_MODULUS = "Modulus";
		public const string SB_KMIP_TAGNAME_NAME = "Name";
		public const string SB_KMIP_TAGNAME_NAME_TYPE = "Name Type";
		public const string SB_KMIP_TAGNAME_NAME_VALUE = "Name Value";
		public const string SB_KMIP_TAGNAME_OBJECT_GROUP = "Object Group";
		public const string SB_KMIP_TAGNAME_OBJECT_TYPE = "Object Type";
		public const string SB_KMIP_TAGNAME_OFFSET = "Offset";
		public const string SB_KMIP_TAGNAME_OPAQUE_DATA_TYPE = "Opaque Data Type";
		public const string SB_KMIP_TAGNAME_OPAQUE_DATA_VALUE = "Opaque Data Value";
		public const string SB_KMIP_TAGNAME_OPAQUE_OBJECT = "Opaque Object";
		public const string SB_KMIP_TAGNAME_OPERATION = "Operation";
		public const string SB_KMIP_TAGNAME_OPERATION_POLICY_NAME = "Operation Policy Name";
		/// <summary>
		/// Another char constant. The nearby string members "Prime Exponent P" and similar names
		/// end in the same letter but are unrelated strings.
		/// </summary>
		public const char SB_KMIP_TAGNAME_P = 'P';
		public const string SB_KMIP_TAGNAME_PADDING_METHOD = "Padding Method";
		public const string SB_KMIP_TAGNAME_PRIME_EXPONENT_P = "Prime Exponent P";
		public const string SB_KMIP_TAGNAME_PRIME_EXPONENT_Q = "Prime Exponent Q";
		public const string SB_KMIP_TAGNAME_PRIME_FIELD_SIZE = "Prime Field Size";
		public const string SB_KMIP_TAGNAME_PRIVATE_EXPONENT = "Private Exponent";
		public const string SB_KMIP_TAGNAME_PRIVATE_KEY = "Private Key";
		public const string SB_KMIP_TAGNAME_PRIVATE_KEY_TEMPLATE_ATTRIBUTE = "Private Key Template Attribute";
		public const string SB_KMIP_TAGNAME_PRIVATE_KEY_UNIQUE_IDENTIFIER = "Private Key Unique Identifier";
		public const string SB_KMIP_TAGNAME_PROCESS_START_DATE = "Process Start Date";
		public const string SB_KMIP_TAGNAME_PROTECT_STOP_DATE = "Protect Stop Date";
		public const string SB_KMIP_TAGNAME_PROTOCOL_VERSION = "Protocol Version";
		public const string SB_KMIP_TAGNAME_PROTOCOL_VERSION_MAJOR = "Protocol Version Major";
		public const string SB_KMIP_TAGNAME_PROTOCOL_VERSION_MINOR = "Protocol Version Minor";
		public const string SB_KMIP_TAGNAME_PUBLIC_EXPONENT = "Public Exponent";
		public const string SB_KMIP_TAGNAME_PUBLIC_KEY = "Public Key";
		public const string SB_KMIP_TAGNAME_PUBLIC_KEY_TEMPLATE_ATTRIBUTE = "Public Key Template Attribute";
		public const string SB_KMIP_TAGNAME_PUBLIC_KEY_UNIQUE_IDENTIFIER = "Public Key Unique Identifier";
		public const string SB_KMIP_TAGNAME_PUT_FUNCTION = "Put Function";
		/// <summary>
		/// The char 'Q' and the string "Q" are different types. This member sits next to the string
		/// members "Q String" and "Qlength", which are full names of their own.
		/// </summary>
		public const char SB_KMIP_TAGNAME_Q = 'Q';
		public const string SB_KMIP_TAGNAME_Q_STRING = "Q String";
		/// <summary>
		/// Written as one word with a lowercase l, unlike the spaced "Q String" above. An exact
		/// match depends on keeping this spelling as it stands.
		/// </summary>
		public const string SB_KMIP_TAGNAME_QLENGTH = "Qlength";
		public const string SB_KMIP_TAGNAME_QUERY_FUNCTION = "Query Function";
		public const string SB_KMIP_TAGNAME_RECOMMENDED_CURVE = "Recommended Curve";
		public const string SB_KMIP_TAGNAME_REPLACED_UNIQUE_IDENTIFIER = "Replaced Unique Identifier";
		public const string SB_KMIP_TAGNAME_REQUEST_HEADER = "Request Header";
		public const string SB_KMIP_TAGNAME_REQUEST_MESSAGE = "Request Message";
		public const string SB_KMIP_TAGNAME_REQUEST_PAYLOAD = "Request Payload";
		public const string SB_KMIP_TAGNAME_RESPONSE_HEADER = "Response Header";
		public const string SB_KMIP_TAGNAME_RESPONSE_MESSAGE = "Response Message";
		public const string SB_KMIP_TAGNAME_RESPONSE_PAYLOAD = "Response Payload";
		public const string SB_KMIP_TAGNAME_RESULT_MESSAGE = "Result Message";
		public const string SB_KMIP_TAGNAME_RESULT_REASON = "Result Reason";
		public const string SB_KMIP_TAGNAME_RESULT_STATUS = "Result Status";
		public const string SB_KMIP_TAGNAME_REVOCATION_MESSAGE = "Revocation Message";
		public const string SB_KMIP_TAGNAME_REVOCATION_REASON = "Revocation Reason";
		public const string SB_KMIP_TAGNAME_REVOCATION_REASON_CODE = "Revocation Reason Code";
		/// <summary>
		/// The value begins with K but is placed among the R names, so the list is not sorted
		/// strictly by value. Finding a name takes a search, not a lookup that depends on order.
		/// </summary>
		public const string SB_KMIP_TAGNAME_KEY_ROLE_TYPE = "Key Role Type";
		public const string SB_KMIP_TAGNAME_SALT = "Salt";
		public const string SB_KMIP_TAGNAME_SECRET_DATA = "Secret Data";
		public const string SB_KMIP_TAGNAME_SECRET_DATA_TYPE = "Secret Data Type";
		public const string SB_KMIP_TAGNAME_SERIAL_NUMBER = "Serial Number";
		public const string SB_KMIP_TAGNAME_SERVER_INFORMATION = "Server Information";
		public const string SB_KMIP_TAGNAME_SPLIT_KEY = "Split Key";
		public const string SB_KMIP_TAGNAME_SPLIT_KEY_METHOD = "Split Key Method";
		public const string SB_KMIP_TAGNAME_SPLIT_KEY_PARTS = "Split Key Parts";
		public const string SB_KMIP_TAGNAME_SPLIT_KEY_THRESHOLD = "Split Key Threshold";
		public const string SB_KMIP_TAGNAME_STATE = "State";
		public const string SB_KMIP_TAGNAME_STORAGE_STATUS_MASK = "Storage Status Mask";
		public const string SB_KMIP_TAGNAME_SYMMETRIC_KEY = "Symmetric Key";
		public const string SB_KMIP_TAGNAME_TEMPLATE = "Template";
		public const string SB_KMIP_TAGNAME_TEMPLATE_ATTRIBUTE = "Template Attribute";
		public const string SB_KMIP_TAGNAME_TIME_STAMP = "Time Stamp";
		public const string SB_KMIP_TAGNAME_UNIQUE_BATCH_ITEM_ID = "Unique Batch Item ID";
		public const string SB_KMIP_TAGNAME_UNIQUE_IDENTIFIER = "Unique Identifier";
		public const string SB_KMIP_TAGNAME_USAGE_LIMITS = "Usage Limits";
		public const string SB_KMIP_TAGNAME_USAGE_LIMITS_COUNT = "Usage Limits Count";
		public const string SB_KMIP_TAGNAME_USAGE_LIMITS_TOTAL = "Usage Limits Total";
		public const string SB_KMIP_TAGNAME_USAGE_LIMITS_UNIT = "Usage Limits Unit";
		public const string SB_KMIP_TAGNAME_USERNAME = "Username";
		public const string SB_KMIP_TAGNAME_VALIDITY_DATE = "Validity Date";
		public const string SB_KMIP_TAGNAME_VALIDITY_INDICATOR = "Validity Indicator";
		public const string SB_KMIP_TAGNAME_VENDOR_EXTENSION = "Vendor Extension";
		public const string SB_KMIP_TAGNAME_VENDOR_IDENTIFICATION = "Vendor Identification";
		public const string SB_KMIP_TAGNAME_WRAPPING_METHOD = "Wrapping Method";
		/// <summary>
		/// X and Y are the last char constants in the table, and the same conversion rules as for D
		/// apply to them.
		/// </summary>
		public const char SB_KMIP_TAGNAME_X = 'X';
		public const char SB_KMIP_TAGNAME_Y = 'Y';
		/// <summary>
		/// From here on, members are grouped by topic rather than by alphabetical order.
		/// </summary>
		public const string SB_KMIP_TAGNAME_PASSWORD = "Password";

		/// <summary>
		/// Several of these names end in "Identifier", like other members above. Each one is a
		/// distinct whole string.
		/// </summary>
		public const string SB_KMIP_TAGNAME_DEVICE_IDENTIFIER = "Device Identifier";
		public const string SB_KMIP_TAGNAME_ENCODING_OPTION = "Encoding Option";
		public const string SB_KMIP_TAGNAME_EXTENSION_INFORMATION = "Extension Information";
		public const string SB_KMIP_TAGNAME_EXTENSION_NAME = "Extension Name";
		public const string SB_KMIP_TAGNAME_EXTENSION_TAG = "Extension Tag";
		public const string SB_KMIP_TAGNAME_EXTENSION_TYPE = "Extension Type";
		public const string SB_KMIP_TAGNAME_FRESH = "Fresh";
		public const string SB_KMIP_TAGNAME_MACHINE_IDENTIFIER = "Machine Identifier";
		public const string SB_KMIP_TAGNAME_MEDIA_IDENTIFIER = "Media Identifier";
		public const string SB_KMIP_TAGNAME_NETWORK_IDENTIFIER = "Network Identifier";
		public const string SB_KMIP_TAGNAME_OBJECT_GROUP_MEMBER = "Object Group Member";

		/// <summary>
		/// "Certificate Length" is separate from the generic length names further down, and from
		/// "Certificate Value" and "Certificate Type" above.
		/// </summary>
		public const string SB_KMIP_TAGNAME_CERTIFICATE_LENGTH = "Certificate Length";
		public const string SB_KMIP_TAGNAME_DIGITAL_SIGNATURE_ALGORITHM = "Digital Signature Algorithm";

		/// <summary>
		/// These names overlap in wording with earlier members. For example, "Serial Number" and
		/// "Certificate Serial Number" both exist, and so do "Subject Alternative Name" and
		/// "Certificate Subject Alternative Name". Each string is its own name.
		/// </summary>
		public const string SB_KMIP_TAGNAME_CERTIFICATE_SERIAL_NUMBER = "Certificate Serial Number";
		public const string SB_KMIP_TAGNAME_DEVICE_SERIAL_NUMBER = "Device Serial Number";
		public const string SB_KMIP_TAGNAME_ISSUER_ALTERNATIVE_NAME = "Issuer Alternative Name";
		public const string SB_KMIP_TAGNAME_ISSUER_DISTINGUISHED_NAME = "Issuer Distinguished Name";
		public const string SB_KMIP_TAGNAME_SUBJECT_ALTERNATIVE_NAME = "Subject Alternative Name";
		public const string SB_KMIP_TAGNAME_SUBJECT_DISTINGUISHED_NAME = "Subject Distinguished Name";
		/// <summary>
		/// The dot in "X.509" is part of the value. These three names differ from the earlier
		/// "Certificate Identifier", "Certificate Issuer" and "Certificate Subject" only by this
		/// prefix.
		/// </summary>
		public const string SB_KMIP_TAGNAME_X509_CERTIFICATE_IDENTIFIER = "X.509 Certificate Identifier";
		public const string SB_KMIP_TAGNAME_X509_CERTIFICATE_ISSUER = "X.509 Certificate Issuer";
		public const string SB_KMIP_TAGNAME_X509_CERTIFICATE_SUBJECT = "X.509 Certificate Subject";

		/// <summary>
		/// One parent name and its two parts. "Key Value" above is a prefix of all three of these
		/// names and of "Key Value Present" below, so matching must use whole strings.
		/// </summary>
		public const string SB_KMIP_TAGNAME_KEY_VALUE_LOCATION = "Key Value Location";
		public const string SB_KMIP_TAGNAME_KEY_VALUE_LOCATION_VALUE = "Key Value Location Value";
		public const string SB_KMIP_TAGNAME_KEY_VALUE_LOCATION_TYPE = "Key Value Location Type";

		/// <summary>
		/// Two unrelated names placed in one group. "Original Creation Date" ends with "Date" like
		/// the earlier date names.
		/// </summary>
		public const string SB_KMIP_TAGNAME_KEY_VALUE_PRESENT = "Key Value Present";
		public const string SB_KMIP_TAGNAME_ORIGINAL_CREATION_DATE = "Original Creation Date";

		/// <summary>
		/// The version name extends the key name by one word, so the two are told apart only by
		/// exact comparison.
		/// </summary>
		public const string SB_KMIP_TAGNAME_PGP_KEY = "PGP Key";
		public const string SB_KMIP_TAGNAME_PGP_KEY_VERSION = "PGP Key Version";

		/// <summary>
		/// A parent name followed by its value and type parts. The earlier names that end in
		/// "Alternative Name" are different strings that contain this one.
		/// </summary>
		public const string SB_KMIP_TAGNAME_ALTERNATIVE_NAME = "Alternative Name";
		public const string SB_KMIP_TAGNAME_ALTERNATIVE_NAME_VALUE = "Alternative Name Value";
		public const string SB_KMIP_TAGNAME_ALTERNATIVE_NAME_TYPE = "Alternative Name Type";

		/// <summary>
		/// "Data" is contained in many other values, such as "Application Data", "Secret Data",
		/// "Signature Data" and "MAC Data". Any substring search for it would hit all of them.
		/// </summary>
		public const string SB_KMIP_TAGNAME_DATA = "Data";
		public const string SB_KMIP_TAGNAME_SIGNATURE_DATA = "Signature Data";
		public const string SB_KMIP_TAGNAME_DATA_LENGTH = "Data Length";
		public const string SB_KMIP_TAGNAME_RANDOM_IV = "Random IV";
		public const string SB_KMIP_TAGNAME_MAC_DATA = "MAC Data";

		/// <summary>
		/// "Nonce" also appears inside "IV/Counter/Nonce" and is a prefix of "Nonce ID" and "Nonce
		/// Value". Only equality of the whole value separates these names.
		/// </summary>
		public const string SB_KMIP_TAGNAME_ATTESTATION_TYPE = "Attestation Type";
		public const string SB_KMIP_TAGNAME_NONCE = "Nonce";
		public const string SB_KMIP_TAGNAME_NONCE_ID = "Nonce ID";
		public const string SB_KMIP_TAGNAME_NONCE_VALUE = "Nonce Value";
		public const string SB_KMIP_TAGNAME_ATTESTATION_MEASUREMENT = "Attestation Measurement";
		public const string SB_KMIP_TAGNAME_ATTESTATION_ASSERTION = "Attestation Assertion";

		/// <summary>
		/// Each of these names ends in "Length", like "Data Length" and "Certificate Length", yet
		/// each is a separate name. A suffix test would group them together.
		/// </summary>
		public const string SB_KMIP_TAGNAME_IV_LENGTH = "IV Length";
		public const string SB_KMIP_TAGNAME_TAG_LENGTH = "Tag Length";
		public const string SB_KMIP_TAGNAME_FIXED_FIELD_LENGTH = "Fixed Field Length";
		public const string SB_KMIP_TAGNAME_COUNTER_LENGTH = "Counter Length";

		/// <summary>
		/// These two names continue the length and counter group above.
		/// </summary>
		public const string SB_KMIP_TAGNAME_INITIAL_COUNTER_VALUE = "Initial Counter Value";
		public const string SB_KMIP_TAGNAME_INVOCATION_FIELD_LENGTH = "Invocation Field Length";

		/// <summary>
		/// "Capable" here differs from "Capability" in the names near the end of the table. The two
		/// words are not interchangeable in a comparison.
		/// </summary>
		public const string SB_KMIP_TAGNAME_ATTESTATION_CAPABLE_INDICATOR = "Attestation Capable Indicator";

		/// <summary>
		/// "Offset Items" is a different name from the earlier "Offset".
		/// </summary>
		public const string SB_KMIP_TAGNAME_OFFSET_ITEMS = "Offset Items";
		public const string SB_KMIP_TAGNAME_LOCATED_ITEMS = "Located Items";

		/// <summary>
		/// This value is the tail of "Asynchronous Correlation Value" above. Equality, not a suffix
		/// test, keeps the two names distinct.
		/// </summary>
		public const string SB_KMIP_TAGNAME_CORRELATION_VALUE = "Correlation Value";
		public const string SB_KMIP_TAGNAME_INIT_INDICATOR = "Init Indicator";
		public const string SB_KMIP_TAGNAME_FINAL_INDICATOR = "Final Indicator";

		/// <summary>
		/// "FIPS186 Variation" has no space between the letters and the digits. "RNG" is kept as an
		/// acronym in three of these names.
		/// </summary>
		public const string SB_KMIP_TAGNAME_RNG_PARAMETERS = "RNG Parameters";
		public const string SB_KMIP_TAGNAME_RNG_ALGORITHM = "RNG Algorithm";
		public const string SB_KMIP_TAGNAME_DRBG_ALGORITHM = "DRBG Algorithm";
		public const string SB_KMIP_TAGNAME_FIPS186_VARIATION = "FIPS186 Variation";
		public const string SB_KMIP_TAGNAME_PREDICTION_RESISTANCE = "Prediction Resistance";

		/// <summary>
		/// The spelled-out "Random Number Generator" and the acronym forms such as "RNG Parameters"
		/// exist side by side as separate names.
		/// </summary>
		public const string SB_KMIP_TAGNAME_RANDOM_NUMBER_GENERATOR = "Random Number Generator";

		/// <summary>
		/// The twelve Validation names all share the "Validation" prefix, and "URI" stays in
		/// capitals in three of them.
		/// </summary>
		public const string SB_KMIP_TAGNAME_VALIDATION_INFORMATION = "Validation Information";
		public const string SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_TYPE = "Validation Authority Type";
		public const string SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_COUNTRY = "Validation Authority Country";
		public const string SB_KMIP_TAGNAME_VALIDATION_AUTHORITY_URI = "Validation Authority URI";
		public const string SB_KMIP_TAGNAME_VALIDATION_VERSION_MAJOR = "Validation Version Major";
		public const string SB_KMIP_TAGNAME_VALIDATION_VERSION_MINOR = "Validation Version Minor";
		public const string SB_KMIP_TAGNAME_VALIDATION_TYPE = "Validation Type";
		public const string SB_KMIP_TAGNAME_VALIDATION_LEVEL = "Validation Level";
		public const string SB_KMIP_TAGNAME_VALIDATION_CERTIFICATE_IDENTIFIER = "Validation Certificate Identifier";
		public const string SB_KMIP_TAGNAME_VALIDATION_CERTIFICATE_URI = "Validation Certificate URI";
		public const string SB_KMIP_TAGNAME_VALIDATION_VENDOR_URI = "Validation Vendor URI";
		public const string SB_KMIP_TAGNAME_VALIDATION_PROFILE = "Validation Profile";

		/// <summary>
		/// "Server URI" and "Server Port" are distinct from the earlier "Server Information",
		/// although all three begin with "Server".
		/// </summary>
		public const string SB_KMIP_TAGNAME_PROFILE_INFORMATION = "Profile Information";
		public const string SB_KMIP_TAGNAME_PROFILE_NAME = "Profile Name";
		public const string SB_KMIP_TAGNAME_SERVER_URI = "Server URI";
		public const string SB_KMIP_TAGNAME_SERVER_PORT = "Server Port";

		/// <summary>
		/// These three capability names differ from "Attestation Capable Indicator" above by the
		/// word used.
		/// </summary>
		public const string SB_KMIP_TAGNAME_STREAMING_CAPABILITY = "Streaming Capability";
		public const string SB_KMIP_TAGNAME_ASYNCHRONOUS_CAPABILITY = "Asynchronous Capability";
		public const string SB_KMIP_TAGNAME_ATTESTATION_CAPABILITY = "Attestation Capability";

		/// <summary>
		/// This name stands alone in its group.
		/// </summary>
		public const string SB_KMIP_TAGNAME_UNWRAP_MODE = "Unwrap Mode";

		/// <summary>
		/// Two destroy-related names. The earlier "Destroy Date" is a separate string.
		/// </summary>
		public const string SB_KMIP_TAGNAME_DESTROY_ACTION = "Destroy Action";
		public const string SB_KMIP_TAGNAME_SHREDDING_ALGORITHM = "Shredding Algorithm";

		/// <summary>
		/// "RNG Mode" joins the other RNG names but sits apart from their group.
		/// </summary>
		public const string SB_KMIP_TAGNAME_RNG_MODE = "RNG Mode";

		/// <summary>
		/// This name stands alone in its group.
		/// </summary>
		public const string SB_KMIP_TAGNAME_CLIENT_REGISTRATION_METHOD = "Client Registration Method";

		/// <summary>
		/// The last member of the table. Like "Server Information" and "Profile Information", it
		/// ends in "Information" but must be matched as a whole string.
		/// </summary>
		public const string SB_KMIP_TAGNAME_CAPABILITY_INFORMATION = "Capability Information";
	} /* class __Global */
} /* namespace SBKMIPEncodingCommon */
