/*
 * Builds a table of 247 public static readonly tag constants, one per KMIP item name. Each
 * constant comes from a three-character string literal that is converted implicitly to
 * SBConstants.TByteArrayConst. Every literal starts with 'B' (U+0042) and then U+0000. Its third
 * character goes up by exactly one per field, from U+0001 to U+00F7, in the order the fields are
 * written. No methods or shared mutable state are involved: the type initializer sets each field
 * once, and after that the fields are only read.
 */
namespace SBKMIPEncodingCommon {
	public partial class __Global {
		/// <summary>
		/// The literal holds three UTF-16 characters: 'B' (U+0042), NUL written as \0, and U+0001.
		/// A string can be assigned here only through an implicit conversion that
		/// SBConstants.TByteArrayConst declares. That type is not a built-in constant type, so the
		/// field is static readonly rather than const. Its value is therefore created when __Global
		/// is initialized and read at run time, not copied into calling code at compile time.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ACTIVATION_DATE = "B\0\u0001";





		/// <summary>
		/// The third character steps from U+0001 to U+0002. This one-per-field step holds for every
		/// later field, so a constant's value can be checked by counting its position in the table.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_APPLICATION_DATA = "B\0\u0002";





		/// <summary>
		/// Readonly only stops the field from being pointed at another object. Whether the
		/// TByteArrayConst object behind it can itself be changed depends on that type, not on this
		/// declaration.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_APPLICATION_NAMESPACE = "B\0\u0003";





		/// <summary>
		/// No initializer reads another field of the class, so the textual order in which the type
		/// initializer runs them cannot change any value.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_APPLICATION_SPECIFIC_INFORMATION = "B\0\u0004";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ARCHIVE_DATE = "B\0\u0005";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE = "B\0\u0006";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR = "B\0\u0007";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTRIBUTE = "B\0\u0008";





		/// <summary>
		/// \t is one character, U+0009, so this literal is still three characters long: 'B', NUL,
		/// tab.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTRIBUTE_INDEX = "B\0\t";




		/// <summary>
		/// \n gives U+000A. The newline is part of the value, so a tool that rewrites line endings
		/// inside string literals would change this constant.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTRIBUTE_NAME = "B\0\n";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTRIBUTE_VALUE = "B\0\u000B";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_AUTHENTICATION = "B\0\u000C";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_BATCH_COUNT = "B\0\r";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION = "B\0\u000E";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_BATCH_ITEM = "B\0\u000F";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_BATCH_ORDER_OPTION = "B\0\u0010";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_BLOCK_CIPHER_MODE = "B\0\u0011";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CANCELLATION_RESULT = "B\0\u0012";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE = "B\0\u0013";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_IDENTIFIER = "B\0\u0014";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_ISSUER = "B\0\u0015";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_ISSUER_ALTERNATIVE_NAME = "B\0\u0016";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_ISSUER_DISTINGUISHED_NAME = "B\0\u0017";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_REQUEST = "B\0\u0018";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE = "B\0\u0019";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_SUBJECT = "B\0\u001A";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_SUBJECT_ALTERNATIVE_NAME = "B\0\u001B";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_SUBJECT_DISTINGUISHED_NAME = "B\0\u001C";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_TYPE = "B\0\u001D";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_VALUE = "B\0\u001E";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE = "B\0\u001F";





		/// <summary>
		/// The third character is a plain space, U+0020. It is easy to lose when trailing
		/// whitespace is trimmed; without it the literal shrinks to two characters and breaks the
		/// three-character pattern.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_COMPROMISE_DATE = "B\0 ";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE = "B\0!";



		/// <summary>
		/// \" is one escaped double quote, U+0022. The backslash is only string syntax and adds
		/// nothing to the value.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CONTACT_INFORMATION = "B\0\"";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CREDENTIAL = "B\0#";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CREDENTIAL_TYPE = "B\0$";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CREDENTIAL_VALUE = "B\0%";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRITICALITY_INDICATOR = "B\0&";




		/// <summary>
		/// An apostrophe, U+0027, needs no escape inside a double-quoted string, so the literal is
		/// written with the bare character.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRT_COEFFICIENT = "B\0'";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM = "B\0(";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRYPTOGRAPHIC_DOMAIN_PARAMETERS = "B\0)";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH = "B\0*";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS = "B\0+";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK = "B\0,";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CUSTOM_ATTRIBUTE = "B\0-";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_D = "B\0.";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DEACTIVATION_DATE = "B\0/";




		/// <summary>
		/// C# has no octal escapes, so \0 followed by 0 is NUL and then the digit '0' (U+0030), not
		/// one longer escape. Rewriting it with \x would change it: \x reads up to four hex digits,
		/// so "B\x000" is 'B' plus a single U+0000, and the '0' is lost.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DERIVATION_DATA = "B\00";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DERIVATION_METHOD = "B\01";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DERIVATION_PARAMETERS = "B\02";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DESTROY_DATE = "B\03";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DIGEST = "B\04";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DIGEST_VALUE = "B\05";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION = "B\06";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_G = "B\07";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_HASHING_ALGORITHM = "B\08";



		/// <summary>
		/// '9' is U+0039, the end of the digit run that starts at DERIVATION_DATA. The next field
		/// continues with ':' at U+003A.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_INITIAL_DATE = "B\09";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_INITIALIZATION_VECTOR = "B\0:";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ISSUER = "B\0;";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ITERATION_COUNT = "B\0<";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_IVCOUNTERNONCE = "B\0=";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_J = "B\0>";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY = "B\0?";



		/// <summary>
		/// '@' is U+0040. From the next field, 'A' at U+0041, through 'Z' at U+005A, the third
		/// character is an uppercase ASCII letter.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_BLOCK = "B\0@";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_COMPRESSION_TYPE = "B\0A";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_FORMAT_TYPE = "B\0B";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_MATERIAL = "B\0C";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_PART_IDENTIFIER = "B\0D";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_VALUE = "B\0E";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_WRAPPING_DATA = "B\0F";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION = "B\0G";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_LAST_CHANGE_DATE = "B\0H";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_LEASE_TIME = "B\0I";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_LINK = "B\0J";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_LINK_TYPE = "B\0K";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER = "B\0L";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MACSIGNATURE = "B\0M";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION = "B\0N";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MAXIMUM_ITEMS = "B\0O";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE = "B\0P";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MESSAGE_EXTENSION = "B\0Q";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MODULUS = "B\0R";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NAME = "B\0S";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NAME_TYPE = "B\0T";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NAME_VALUE = "B\0U";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OBJECT_GROUP = "B\0V";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OBJECT_TYPE = "B\0W";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OFFSET = "B\0X";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OPAQUE_DATA_TYPE = "B\0Y";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OPAQUE_DATA_VALUE = "B\0Z";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OPAQUE_OBJECT = "B\0[";



		/// <summary>
		/// \\ is a single backslash, U+005C. The doubled form is required only by string syntax, so
		/// the literal is still three characters: 'B', NUL, backslash.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OPERATION = "B\0\\";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OPERATION_POLICY_NAME = "B\0]";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_P = "B\0^";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PADDING_METHOD = "B\0_";



		/// <summary>
		/// The backtick is U+0060. The lowercase letters U+0061 to U+007A follow, running up to the
		/// '{' of RESPONSE_MESSAGE.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIME_EXPONENT_P = "B\0`";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIME_EXPONENT_Q = "B\0a";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIME_FIELD_SIZE = "B\0b";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIVATE_EXPONENT = "B\0c";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIVATE_KEY = "B\0d";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE = "B\0e";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER = "B\0f";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROCESS_START_DATE = "B\0g";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROTECT_STOP_DATE = "B\0h";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROTOCOL_VERSION = "B\0i";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROTOCOL_VERSION_MAJOR = "B\0j";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROTOCOL_VERSION_MINOR = "B\0k";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PUBLIC_EXPONENT = "B\0l";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PUBLIC_KEY = "B\0m";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE = "B\0n";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER = "B\0o";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PUT_FUNCTION = "B\0p";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_Q = "B\0q";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_Q_STRING = "B\0r";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_QLENGTH = "B\0s";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_QUERY_FUNCTION = "B\0t";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RECOMMENDED_CURVE = "B\0u";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER = "B\0v";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REQUEST_HEADER = "B\0w";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REQUEST_MESSAGE = "B\0x";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REQUEST_PAYLOAD = "B\0y";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RESPONSE_HEADER = "B\0z";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RESPONSE_MESSAGE = "B\0{";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RESPONSE_PAYLOAD = "B\0|";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RESULT_MESSAGE = "B\0}";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RESULT_REASON = "B\0~";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RESULT_STATUS = "B\0\u007F";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REVOCATION_MESSAGE = "B\0\u0080";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REVOCATION_REASON = "B\0\u0081";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_REVOCATION_REASON_CODE = "B\0\u0082";





		/// <summary>
		/// The names here break the rough alphabetical run before them: this field sits between
		/// REVOCATION_REASON_CODE and SALT because the fields are ordered by the value of the third
		/// character, U+0083 here. A new constant belongs at the position its value gives, not
		/// where its name would sort.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_ROLE_TYPE = "B\0\u0083";







		/// <summary>
		/// The order returns to roughly alphabetical names from here until U+00A0. Each third
		/// character is still one higher than the one before.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SALT = "B\0\u0084";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SECRET_DATA = "B\0\u0085";







		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SECRET_DATA_TYPE = "B\0\u0086";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SERIAL_NUMBER = "B\0\u0087";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SERVER_INFORMATION = "B\0\u0088";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SPLIT_KEY = "B\0\u0089";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SPLIT_KEY_METHOD = "B\0\u008A";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SPLIT_KEY_PARTS = "B\0\u008B";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SPLIT_KEY_THRESHOLD = "B\0\u008C";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_STATE = "B\0\u008D";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_STORAGE_STATUS_MASK = "B\0\u008E";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SYMMETRIC_KEY = "B\0\u008F";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_TEMPLATE = "B\0\u0090";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_TEMPLATE_ATTRIBUTE = "B\0\u0091";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_TIME_STAMP = "B\0\u0092";







		/// <summary>
		/// No two fields share a third character, so a byte value maps back to exactly one name.
		/// Copying a line to add a constant without changing its literal would create a duplicate,
		/// and the compiler does not flag that.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID = "B\0\u0093";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_UNIQUE_IDENTIFIER = "B\0\u0094";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_USAGE_LIMITS = "B\0\u0095";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_USAGE_LIMITS_COUNT = "B\0\u0096";







		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_USAGE_LIMITS_TOTAL = "B\0\u0097";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_USAGE_LIMITS_UNIT = "B\0\u0098";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_USERNAME = "B\0\u0099";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDITY_DATE = "B\0\u009A";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDITY_INDICATOR = "B\0\u009B";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VENDOR_EXTENSION = "B\0\u009C";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VENDOR_IDENTIFICATION = "B\0\u009D";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_WRAPPING_METHOD = "B\0\u009E";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_X = "B\0\u009F";





		/// <summary>
		/// U+00A0 is a non-breaking space. It is written as an escape so it cannot be mistaken for,
		/// or quietly replaced by, an ordinary space.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_Y = "B\0\u00A0";



		/// <summary>
		/// From here on, each third character above U+00A0 is typed as a Latin-1 character instead
		/// of an escape. These values depend on the compiler reading the source file in the
		/// encoding it was saved in. Re-saving it in another encoding can change them without any
		/// compile error. The names in this part do not follow alphabetical order.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PASSWORD = "B\0¡";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DEVICE_IDENTIFIER = "B\0¢";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ENCODING_OPTION = "B\0£";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_EXTENSION_INFORMATION = "B\0¤";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_EXTENSION_NAME = "B\0¥";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_EXTENSION_TAG = "B\0¦";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_EXTENSION_TYPE = "B\0§";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_FRESH = "B\0¨";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MACHINE_IDENTIFIER = "B\0©";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MEDIA_IDENTIFIER = "B\0ª";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NETWORK_IDENTIFIER = "B\0«";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OBJECT_GROUP_MEMBER = "B\0¬";






		/// <summary>
		/// U+00AD, the soft hyphen, is the only value above U+00A0 kept as an escape. It usually
		/// renders as nothing and would be invisible in the source.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_LENGTH = "B\0\u00AD";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM = "B\0®";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER = "B\0¯";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DEVICE_SERIAL_NUMBER = "B\0°";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME = "B\0±";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME = "B\0²";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME = "B\0³";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME = "B\0´";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_X509_CERTIFICATE_IDENTIFIER = "B\0µ";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_X509_CERTIFICATE_ISSUER = "B\0¶";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_X509_CERTIFICATE_SUBJECT = "B\0·";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_VALUE_LOCATION = "B\0¸";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE = "B\0¹";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE = "B\0º";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_KEY_VALUE_PRESENT = "B\0»";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ORIGINAL_CREATION_DATE = "B\0¼";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PGP_KEY = "B\0½";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PGP_KEY_VERSION = "B\0¾";





		/// <summary>
		/// '¿' is U+00BF. The next field crosses into U+00C0, which starts the run of Latin-1
		/// characters up to U+00DF.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ALTERNATIVE_NAME = "B\0¿";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE = "B\0À";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE = "B\0Á";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DATA = "B\0Â";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SIGNATURE_DATA = "B\0Ã";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DATA_LENGTH = "B\0Ä";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RANDOM_IV = "B\0Å";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_MAC_DATA = "B\0Æ";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTESTATION_TYPE = "B\0Ç";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NONCE = "B\0È";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NONCE_ID = "B\0É";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_NONCE_VALUE = "B\0Ê";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTESTATION_MEASUREMENT = "B\0Ë";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTESTATION_ASSERTION = "B\0Ì";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_IV_LENGTH = "B\0Í";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_TAG_LENGTH = "B\0Î";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_FIXED_FIELD_LENGTH = "B\0Ï";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_COUNTER_LENGTH = "B\0Ð";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_INITIAL_COUNTER_VALUE = "B\0Ñ";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_INVOCATION_FIELD_LENGTH = "B\0Ò";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR = "B\0Ó";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_OFFSET_ITEMS = "B\0Ô";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_LOCATED_ITEMS = "B\0Õ";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CORRELATION_VALUE = "B\0Ö";




		/// <summary>
		/// '×' (U+00D7) is the multiplication sign, not a letter. It sits among the accented
		/// capitals only because it is the next code point in sequence.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_INIT_INDICATOR = "B\0×";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_FINAL_INDICATOR = "B\0Ø";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RNG_PARAMETERS = "B\0Ù";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RNG_ALGORITHM = "B\0Ú";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DRBG_ALGORITHM = "B\0Û";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_FIPS186_VARIATION = "B\0Ü";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PREDICTION_RESISTANCE = "B\0Ý";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RANDOM_NUMBER_GENERATOR = "B\0Þ";






		/// <summary>
		/// 'ß' is U+00DF, the end of the U+00C0 run. The next field moves on to 'à', U+00E0.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_INFORMATION = "B\0ß";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_AUTHORITY_TYPE = "B\0à";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_AUTHORITY_COUNTRY = "B\0á";







		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_AUTHORITY_URI = "B\0â";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_VERSION_MAJOR = "B\0ã";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_VERSION_MINOR = "B\0ä";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_TYPE = "B\0å";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_LEVEL = "B\0æ";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_CERTIFICATE_IDENTIFIER = "B\0ç";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_CERTIFICATE_URI = "B\0è";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_VENDOR_URI = "B\0é";







		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_VALIDATION_PROFILE = "B\0ê";







		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROFILE_INFORMATION = "B\0ë";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_PROFILE_NAME = "B\0ì";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SERVER_URI = "B\0í";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SERVER_PORT = "B\0î";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_STREAMING_CAPABILITY = "B\0ï";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY = "B\0ð";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_ATTESTATION_CAPABILITY = "B\0ñ";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_UNWRAP_MODE = "B\0ò";




		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_DESTROY_ACTION = "B\0ó";





		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_SHREDDING_ALGORITHM = "B\0ô";



		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_RNG_MODE = "B\0õ";






		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CLIENT_REGISTRATION_METHOD = "B\0ö";





		/// <summary>
		/// This is the last field. '÷' is U+00F7, so the third characters cover U+0001 through
		/// U+00F7 with no gaps or repeats: 0xF7 minus 0x01 plus one gives 247 fields. The next
		/// value in sequence would be U+00F8.
		/// </summary>
		public static readonly SBConstants.TByteArrayConst SB_KMIP_TAG_CAPABILITY_INFORMATION = "B\0÷";
	}
}
