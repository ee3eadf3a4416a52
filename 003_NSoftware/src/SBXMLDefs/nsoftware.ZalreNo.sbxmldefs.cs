/*
 * Gathers the shared constants of an XML signature, encryption and SOAP security layer into one
 * static holder: canonicalization and text-type selector codes, DOM node-type codes, numeric error
 * codes grouped under base values, namespace URIs with their usual prefixes, algorithm and
 * transform identifier URIs, message strings, and version-aware URI objects. Callers read
 * everything through __Global without creating an instance. The const members are compile-time
 * values that the compiler copies into every calling assembly, so changing one means recompiling
 * its users. The arrays and TElVersionURI objects are static fields set up in textual order when
 * the type initializes, so that order must be kept.
 */
using System;

using nsoftware.SecureBlackbox;

namespace SBXMLDefs
{
	/// <summary>
	/// Static holder only: it has no instance members, and every value is either a const or a
	/// public static field. Mutable static fields here (the string arrays, EmptyXMLString and the
	/// TElVersionURI objects) are not readonly, so any code holding a reference to __Global can
	/// reassign them for the whole process.
	/// </summary>
	public class __Global
	{

		/// <summary>
		/// Canonicalization-method selector codes stored as short, numbered without gaps from
		/// xcmNone at 0 to xcmCanonComment_v1_1 at 7. Each value is distinct, so they can serve as
		/// switch labels. Code that stores or compares them as short must not widen them to a
		/// different enum or range without keeping these exact numbers.
		/// </summary>
		public const short xcmNone = 0;
		public const short xcmCanon = 1;
		public const short xcmCanonComment = 2;
		public const short xcmExclCanon = 3;
		public const short xcmExclCanonComment = 4;
		public const short xcmMinCanon = 5;
		/// <summary>
		/// The two v1_1 codes come after xcmMinCanon, so the numbers follow declaration order
		/// rather than grouping each variant with its base method; xcmCanon is 1 and xcmCanon_v1_1
		/// is 6.
		/// </summary>
		public const short xcmCanon_v1_1 = 6;
		public const short xcmCanonComment_v1_1 = 7;

		/// <summary>
		/// DOM node-type codes, as TElXMLDOMNode.NodeType returns them (SBXMLCore.__Global).
		/// </summary>
		public const int ELEMENT_NODE = 1;
		/// <summary>
		/// TEXT_NODE and ntText both hold 3, so a node-type value that matches one matches the
		/// other; the two names are interchangeable in comparisons.
		/// </summary>
		public const int TEXT_NODE = 3;
		public const int CDATA_SECTION_NODE = 4;
		public const int ntText = 3;
		/// <summary>
		/// ntProcessingInstruction and ntComment sit beside ntText with values 7 and 8; no
		/// ELEMENT_NODE-style alias is declared for them here.
		/// </summary>
		public const int ntProcessingInstruction = 7;
		public const int ntComment = 8;

		/// <summary>
		/// Text-type selector as a short: ttNormal is 0 and ttBase64 is 1, the only two values
		/// declared for this family.
		/// </summary>
		public const short ttNormal = 0;
		public const short ttBase64 = 1;

		/// <summary>
		/// Root of the XML error-code space. Each group below has its own base, spaced 256 apart:
		/// utilities at +256, transforms at +512, security at +768, encryption at +1024 and XAdES
		/// at +1280 from this value. Each listed code is a literal, not an expression over its
		/// base, so changing a base here does not move any code.
		/// </summary>
		public const int SB_XML_ERROR_BASE = 724992;
		/// <summary>
		/// 725248 minus 724992 is 256, so utility codes fall between this value plus 1 and this
		/// value plus 255.
		/// </summary>
		public const int SB_XML_ERROR_UTILS_BASE = 725248;
		/// <summary>
		/// Transform base, 512 above the XML base; its codes are declared later, after the
		/// encryption group, even though they come before the security base in numeric order.
		/// </summary>
		public const int SB_XML_ERROR_TRANSFORM_BASE = 725504;
		public const int SB_XML_ERROR_SECURITY_BASE = 725760;
		/// <summary>
		/// Encryption base, 1024 above the XML base. To find a code's group, subtract bases: 726029
		/// minus 726016 is 13, which is below 256, so that code belongs here.
		/// </summary>
		public const int SB_XML_ERROR_ENCRYPTION_BASE = 726016;
		public const int SB_XML_ERROR_XADES_BASE = 726272;
		/// <summary>
		/// SOAP error space, 4096 above the XML base (729088 minus 724992), with its own sub-bases
		/// 256 apart: WSS at +256, security at +512 and client at +768.
		/// </summary>
		public const int SB_SOAP_ERROR_BASE = 729088;
		/// <summary>
		/// WSS codes run from this base plus 1 up to plus 15 in the declarations below.
		/// </summary>
		public const int SB_SOAP_ERROR_WSS_BASE = 729344;
		public const int SB_SOAP_ERROR_SECURITY_BASE = 729600;
		public const int SB_SOAP_ERROR_CLIENT_BASE = 729856;

		/// <summary>
		/// Core XML codes start at base plus 1; no listed code equals a base value itself, so a
		/// value equal to a base never matches one of these constants.
		/// </summary>
		public const int SB_XML_ERROR_INTERNAL_ERROR = 724993;
		public const int SB_XML_ERROR_NOT_IMPLEMENTED = 724994;
		public const int SB_XML_ERROR_INDEX_OUT_OF_BOUNDS = 724995;
		/// <summary>
		/// The name is used as it stands by any caller; renaming it breaks code that refers to it,
		/// while its value is the base plus 4.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_PARAMATER = 724996;
		/// <summary>
		/// Core codes are not consecutive: after base plus 4 this one is base plus 10, and later
		/// gaps follow, so code must not assume the next error is the previous value plus one.
		/// </summary>
		public const int SB_XML_ERROR_NO_DOCUMENT_PARAMETER = 725002;
		public const int SB_XML_ERROR_NO_ELEMENT_PARAMETER = 725003;
		public const int SB_XML_ERROR_NO_NODE_PARAMETER = 725004;
		public const int SB_XML_ERROR_NO_NODE_LIST_PARAMETER = 725005;
		public const int SB_XML_ERROR_NO_ELEMENT = 725006;
		public const int SB_XML_ERROR_NO_NODE = 725007;
		public const int SB_XML_ERROR_INVALID_NODE = 725008;
		public const int SB_XML_ERROR_INVALID_ELEMENT = 725009;
		public const int SB_XML_ERROR_ELEMENT_NOT_FOUND = 725010;
		public const int SB_XML_ERROR_NODE_NOT_FOUND = 725011;
		public const int SB_XML_ERROR_UNEXPECTED_ELEMENT = 725012;
		/// <summary>
		/// Parser-related codes continue at base plus 30 and upward, still well inside the first
		/// 256 values of the XML range.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_CHARACTER_AT_POSITION = 725022;
		public const int SB_XML_ERROR_UNEXPECTED_END_OF_FILE = 725023;
		public const int SB_XML_ERROR_NO_ENCODING = 725024;
		public const int SB_XML_ERROR_MALFORMED_SEQUENCE = 725025;
		public const int SB_XML_ERROR_INVALID_SEQUENCE = 725026;
		public const int SB_XML_ERROR_INVALID_CHAR = 725027;
		/// <summary>
		/// Position-carrying parse failure at base plus 50; the following empty-name and
		/// node-structure codes run consecutively from base plus 51 to plus 66.
		/// </summary>
		public const int SB_XML_ERROR_PARSE_FAILED_AT_POSITION = 725042;
		public const int SB_XML_ERROR_DOCUMENT_ELEMENT_EMPTY_NAME = 725043;
		public const int SB_XML_ERROR_ELEMENT_EMPTY_NAME = 725044;
		public const int SB_XML_ERROR_NODE_EMPTY_NAME = 725045;
		public const int SB_XML_ERROR_NODE_DATA_RELOAD_FAILED = 725046;
		public const int SB_XML_ERROR_RAW_DATA_LOAD_FAILED = 725047;
		public const int SB_XML_ERROR_NODE_NO_CHILD_NODES = 725048;
		public const int SB_XML_ERROR_NODE_WRONG_DOCUMENT = 725049;
		public const int SB_XML_ERROR_NODE_INVALID_NODE_TYPE = 725050;
		public const int SB_XML_ERROR_NODE_HAS_PARENT = 725051;
		public const int SB_XML_ERROR_NODE_PARENT_EQUAL_SELF = 725052;
		public const int SB_XML_ERROR_NODE_INVALID_QUOTE = 725053;
		public const int SB_XML_ERROR_INVALID_PARAMETER_OFFSET = 725054;
		public const int SB_XML_ERROR_INVALID_ENCODING = 725055;
		public const int SB_XML_ERROR_DEFAULT_PREFIX_OVERRIDE = 725056;
		public const int SB_XML_ERROR_INVALID_C14N_METHOD = 725057;
		public const int SB_XML_ERROR_NO_C14N_METHOD = 725058;
		/// <summary>
		/// Highest core code is base plus 91 (the XPath variable-value error), leaving the rest of
		/// the first 256 values unused.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_XPATH_NODE_TYPE = 725082;
		public const int SB_XML_ERROR_INVALID_XPATH_VARIABLE_VALUE = 725083;
		/// <summary>
		/// Utility group: base-64, ID extraction and date-time codes occupy utility base plus 1
		/// through plus 5.
		/// </summary>
		public const int SB_XML_ERROR_BASE64_ENCODING_FAILED = 725249;
		public const int SB_XML_ERROR_BASE64_DECODING_FAILED = 725250;
		public const int SB_XML_ERROR_ID_EXTRACT_FAILED = 725251;
		public const int SB_XML_ERROR_DATETIME_PARSE_FAILED = 725252;
		public const int SB_XML_ERROR_UNSUPPORTED_DATETIME_FORMAT = 725253;
		/// <summary>
		/// Security group, counted from the security base: plus 1 through plus 6 cover key and
		/// algorithm support, then a jump to plus 10 starts the missing-key-data codes, ending at
		/// plus 31.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_PUBLIC_KEY = 725761;
		public const int SB_XML_ERROR_NO_SIGNING_CERTIFICATE = 725762;
		public const int SB_XML_ERROR_UNSUPPORTED_DIGEST_ALGORITHM = 725763;
		public const int SB_XML_ERROR_UNSUPPORTED_EC_FIELD_TYPE = 725764;
		public const int SB_XML_ERROR_UNSUPPORTED_MASK_GENERATION_FUNCTION = 725765;
		public const int SB_XML_ERROR_UNSUPPORTED_EC_PRIME_NUMBER_TYPE = 725766;
		/// <summary>
		/// The per-algorithm missing-key codes (generic, HMAC, DSA, RSA, ECDSA and two GOST kinds)
		/// are consecutive, base plus 10 through plus 16, followed by invalid key data at plus 17.
		/// </summary>
		public const int SB_XML_ERROR_NO_KEY_DATA = 725770;
		public const int SB_XML_ERROR_NO_HMAC_KEY_DATA = 725771;
		public const int SB_XML_ERROR_NO_DSA_KEY_DATA = 725772;
		public const int SB_XML_ERROR_NO_RSA_KEY_DATA = 725773;
		public const int SB_XML_ERROR_NO_ECDSA_KEY_DATA = 725774;
		public const int SB_XML_ERROR_NO_GOST94_KEY_DATA = 725775;
		public const int SB_XML_ERROR_NO_GOST2001_KEY_DATA = 725776;
		public const int SB_XML_ERROR_INVALID_KEY_DATA = 725777;
		public const int SB_XML_ERROR_UNSUPPORTED_HMAC_METHOD = 725778;
		public const int SB_XML_ERROR_UNSUPPORTED_SIGNATURE_METHOD = 725779;
		public const int SB_XML_ERROR_UNSUPPORTED_SIGNATURE_ALGORITHM = 725780;
		/// <summary>
		/// Asynchronous-signing codes sit together at security base plus 21 through plus 23, with
		/// the related certificate-load failure separated at plus 30.
		/// </summary>
		public const int SB_XML_ERROR_BAD_ASYNC_STATE = 725781;
		public const int SB_XML_ERROR_NO_ASYNC_SIGNATURE = 725782;
		public const int SB_XML_ERROR_ASYNC_MODE_NOT_SUPPORTED = 725783;
		public const int SB_XML_ERROR_TIMESTAMP_FAILED = 725784;
		public const int SB_XML_ERROR_SIGNATURE_NOT_LOADED = 725785;
		public const int SB_XML_ERROR_NO_RSA_PSS_PARAMETERS = 725786;
		public const int SB_XML_ERROR_TOO_MANY_QUALIFYING_PROPERTIES = 725787;
		public const int SB_XML_ERROR_TOO_MANY_SIGNATURE_PROPERTIES = 725788;
		public const int SB_XML_ERROR_NO_SIGNATURE_PROPERTIES = 725789;
		public const int SB_XML_ERROR_ASYNC_STATE_CERTIFICATE_LOAD_FAILED = 725790;
		public const int SB_XML_ERROR_UNSUPPORTED_CERTIFICATE_PUBLIC_KEY_ALGORITHM = 725791;
		/// <summary>
		/// Encryption group, from encryption base plus 1 (AES key length) through plus 26 (key
		/// derivation), with no gaps in between.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_AES_KEY_LENGTH = 726017;
		public const int SB_XML_ERROR_INVALID_CAMELLIA_KEY_LENGTH = 726018;
		public const int SB_XML_ERROR_INVALID_AES_WRAPPED_KEY_LENGTH = 726019;
		public const int SB_XML_ERROR_INVALID_EXTERNAL_MODE_FOR_NODE_ENCRYPTION = 726020;
		public const int SB_XML_ERROR_INVALID_EXTERNAL_MODE_FOR_NODE_LIST_ENCRYPTION = 726021;
		public const int SB_XML_ERROR_INVALID_ELEMENT_MODE_FOR_NODE_LIST_ENCRYPTION = 726022;
		public const int SB_XML_ERROR_INVALID_ELEMENT_MODE_FOR_BINARY_ENCRYPTION = 726023;
		public const int SB_XML_ERROR_INVALID_CONTENT_MODE_FOR_BINARY_ENCRYPTION = 726024;
		public const int SB_XML_ERROR_ENCRYPTED_DATA_NOT_LOADED = 726025;
		public const int SB_XML_ERROR_NO_KEY_ENCRYPTION_KEY_DATA = 726026;
		public const int SB_XML_ERROR_INVALID_KEY_ENCRYPTION_KEY_DATA = 726027;
		public const int SB_XML_ERROR_INVALID_KEY_WRAP_METHOD = 726028;
		public const int SB_XML_ERROR_UNSUPPORTED_ENCRYPTION_METHOD = 726029;
		public const int SB_XML_ERROR_UNSUPPORTED_ENCRYPTION_ALGORITHM = 726030;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_ENCRYPTION_KEY_METHOD = 726031;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_ENCRYPTION_TYPE = 726032;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_WRAP_METHOD = 726033;
		public const int SB_XML_ERROR_UNSUPPORTED_KEY_TRANSPORT_METHOD = 726034;
		public const int SB_XML_ERROR_INVALID_TRIPLE_DES_WRAPPED_KEY_LENGTH = 726035;
		public const int SB_XML_ERROR_INVALID_AES_ENCRYPTED_WRAPPED_KEY_LENGTH = 726036;
		public const int SB_XML_ERROR_INVALID_ENCRYPTED_WRAPPED_KEY = 726037;
		public const int SB_XML_ERROR_INVALID_ENCRYPTED_DATA = 726038;
		public const int SB_XML_ERROR_INVALID_TRIPLE_DES_ENCRYPTED_WRAPPED_KEY_LENGTH = 726039;
		public const int SB_XML_ERROR_CANT_ENCRYPT_ATTRIBUTE_NODE = 726040;
		public const int SB_XML_ERROR_NO_CIPHER_VALUE = 726041;
		public const int SB_XML_ERROR_KEY_DERIVATION_METHOD_NOT_SUPPORTED = 726042;
		/// <summary>
		/// Transform group, declared after the encryption codes but numbered from transform base
		/// plus 1 through plus 13.
		/// </summary>
		public const int SB_XML_ERROR_REFERENCE_NO_CONTEXT = 725505;
		public const int SB_XML_ERROR_TRANSFORM_CHAIN_NO_DATA = 725506;
		public const int SB_XML_ERROR_UNSUPPORTED_TRANSFORM = 725507;
		public const int SB_XML_ERROR_UNSUPPORTED_TRANSFORM_ALGORITHM = 725508;
		public const int SB_XML_ERROR_TRANSFORM_ALREADY_REGISTERED = 725509;
		public const int SB_XML_ERROR_INVALID_TRANSFORM_ORDER = 725510;
		public const int SB_XML_ERROR_BASE64_TRANSFORM_FAILED = 725511;
		public const int SB_XML_ERROR_XPATH_TRANSFORM_NO_CONTEXT = 725512;
		public const int SB_XML_ERROR_XPATH_FILTER2_TRANSFORM_NO_CONTEXT = 725513;
		public const int SB_XML_ERROR_BINARY_DATA_TRANSFORM_FAILED = 725514;
		public const int SB_XML_ERROR_DECRYPTION_TRANSFORM_FAILED = 725515;
		public const int SB_XML_ERROR_BINARY_DECRYPTION_TRANSFORM_FAILED = 725516;
		public const int SB_XML_ERROR_INVALID_DECRYPTION_TRANSFORM_RESULT = 725517;
		/// <summary>
		/// XAdES group from XAdES base plus 1 to plus 23, consecutive.
		/// </summary>
		public const int SB_XML_ERROR_INVALID_XADES_VERSION = 726273;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_VERSION = 726274;
		public const int SB_XML_ERROR_INVALID_OBJECT_TYPE_PARAMETER = 726275;
		public const int SB_XML_ERROR_UNSUPPORTED_QUALIFIER_TYPE = 726276;
		public const int SB_XML_ERROR_UNSUPPORTED_PKI_DATA_ENCODING_METHOD = 726277;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_V111_PROPERTY = 726278;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_V111_V122_PROPERTY = 726279;
		public const int SB_XML_ERROR_UNSUPPORTED_XADES_FORM = 726280;
		/// <summary>
		/// This identifier is spelled as it stands; its neighbour below uses a different spelling,
		/// so callers must use each name exactly.
		/// </summary>
		public const int SB_XML_ERROR_INCLUCE_NO_CONTEXT = 726281;
		public const int SB_XML_ERROR_INCLUDE_INVALID_CONTEXT = 726282;
		public const int SB_XML_ERROR_NO_TSP_CLIENT = 726283;
		public const int SB_XML_ERROR_SIGNING_CERTIFICATE_NOT_FOUND = 726284;
		public const int SB_XML_ERROR_QUALIFYING_PROPERTIES_NOT_FOUND = 726285;
		public const int SB_XML_ERROR_VALIDATION_INFORMATION_INCOMPLETE = 726286;
		public const int SB_XML_ERROR_SIGNER_PROCESSOR_EXPECTED = 726287;
		public const int SB_XML_ERROR_RETRIEVED_CERTIFICATE_NOT_MATCH = 726288;
		public const int SB_XML_ERROR_RETRIEVED_CRL_NOT_MATCH = 726289;
		public const int SB_XML_ERROR_RETRIEVED_OCSP_RESPONSE_NOT_MATCH = 726290;
		public const int SB_XML_ERROR_UNSIGNED_SIGNATURE_PROPERTY_ADD_FAILED = 726291;
		public const int SB_XML_ERROR_UNSIGNED_SIGNATURE_PROPERTY_ALREADY_EXISTS = 726292;
		public const int SB_XML_ERROR_DOCUMENT_SIGNED_CANT_ADD_ALL_DATA_OBJECTS_TIMESTAMP = 726293;
		public const int SB_XML_ERROR_CANT_ADD_ARCHIVE_TIMESTAMP = 726294;
		public const int SB_XML_ERROR_VERIFIER_PROCESSOR_EXPECTED = 726295;
		/// <summary>
		/// SOAP envelope codes: base plus 1, plus 2, plus 5, then plus 11 through plus 17, so the
		/// numbers skip several values.
		/// </summary>
		public const int SB_SOAP_ERROR_INTERNAL_ERROR = 729089;
		public const int SB_SOAP_ERROR_NOT_IMPLEMENTED = 729090;
		public const int SB_SOAP_ERROR_UNSUPPORTED_OPERATION = 729093;
		public const int SB_SOAP_ERROR_DOCUMENT_ELEMENT_EXISTS = 729099;
		public const int SB_SOAP_ERROR_ENVELOPE_BODY_ELEMENT_EXISTS = 729100;
		public const int SB_SOAP_ERROR_ENVELOPE_HEADER_ELEMENT_EXISTS = 729101;
		public const int SB_SOAP_ERROR_BODY_ELEMENT_NOT_LOADED = 729102;
		public const int SB_SOAP_ERROR_HEADER_ELEMENT_NOT_LOADED = 729103;
		public const int SB_SOAP_ERROR_HEADER_BLOCK_NOT_LOADED = 729104;
		public const int SB_SOAP_ERROR_MESSAGE_NOT_LOADED = 729105;
		/// <summary>
		/// WSS codes are consecutive from WSS base plus 1 to plus 15, covering security-header
		/// tokens and timestamp elements.
		/// </summary>
		public const int SB_SOAP_ERROR_WSSE_NO_HEADER_BLOCK = 729345;
		public const int SB_SOAP_ERROR_WSSE_TOKEN_NOT_LOADED = 729346;
		public const int SB_SOAP_ERROR_WSSE_ELEMENT_NOT_LOADED = 729347;
		public const int SB_SOAP_ERROR_WSSE_BINARY_SECURITY_TOKEN_NOT_LOADED = 729348;
		public const int SB_SOAP_ERROR_WSSE_PASSWORD_NOT_LOADED = 729349;
		public const int SB_SOAP_ERROR_WSSE_NONCE_NOT_LOADED = 729350;
		public const int SB_SOAP_ERROR_WSSE_ADD_TOKEN_FAILED = 729351;
		public const int SB_SOAP_ERROR_WSSE_INVALID_BINARY_SECURITY_TOKEN_VALUE_TYPE = 729352;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_NONCE_ELEMENT_EXISTS = 729353;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_PASSWORD_ELEMENT_EXISTS = 729354;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_USERNAME_ELEMENT_EXISTS = 729355;
		public const int SB_SOAP_ERROR_WSU_DATETIME_NOT_LOADED = 729356;
		public const int SB_SOAP_ERROR_WSU_TIMESTAMP_CREATED_ELEMENT_EXISTS = 729357;
		public const int SB_SOAP_ERROR_WSU_TIMESTAMP_EXPIRES_ELEMENT_EXISTS = 729358;
		public const int SB_SOAP_ERROR_WSSE_USERNAME_TOKEN_CREATED_ELEMENT_EXISTS = 729359;
		/// <summary>
		/// SOAP security codes run from plus 1 to plus 13 of their base, except plus 10, which no
		/// constant uses.
		/// </summary>
		public const int SB_SOAP_ERROR_SECURITY_HANDLER_ALREADY_REGISTERED = 729601;
		public const int SB_SOAP_ERROR_SIGNATURE_HANDLER_NOT_ATTACHED = 729602;
		public const int SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_SIGN = 729603;
		public const int SB_SOAP_ERROR_SIGNATURE_NOT_CALCULATED_CANT_VALIDATE = 729604;
		public const int SB_SOAP_ERROR_NO_SIGNATURE_CANT_COMPLETE_ASYNC_SIGN = 729605;
		public const int SB_SOAP_ERROR_TARGET_ELEMENT_HAS_NO_ID = 729606;
		public const int SB_SOAP_ERROR_NOTHING_TO_SIGN = 729607;
		public const int SB_SOAP_ERROR_NO_CERTIFICATE = 729608;
		public const int SB_SOAP_ERROR_NO_KEY_DATA = 729609;
		public const int SB_SOAP_ERROR_SIGNATURE_ELEMENT_MODIFICATION_FAILED = 729611;
		public const int SB_SOAP_ERROR_INVALID_PARAMETERS_COMBINATION = 729612;
		public const int SB_SOAP_ERROR_SIGNATURE_CALCULATED_CANT_CHANGE_SECURITY_HEADER_BLOCK = 729613;
		/// <summary>
		/// Client codes run from client base plus 1 to plus 8 and are the highest numbers in this
		/// holder.
		/// </summary>
		public const int SB_SOAP_ERROR_UNEXPECTED_HTTP_STATUS_CODE = 729857;
		public const int SB_SOAP_ERROR_NO_HTTP_CLIENT = 729858;
		public const int SB_SOAP_ERROR_INVALID_PARTS_LIST_PARAMETER = 729859;
		public const int SB_SOAP_ERROR_INVALID_BOOLEAN_VALUE = 729860;
		public const int SB_SOAP_ERROR_INVALID_NUMBER_VALUE = 729861;
		public const int SB_SOAP_ERROR_INVALID_DATETIME_VALUE = 729862;
		public const int SB_SOAP_ERROR_INVALID_BASE64_VALUE = 729863;
		public const int SB_SOAP_ERROR_INVALID_PARAMETER_NAME = 729864;

		/// <summary>
		/// Namespace URIs, compared as exact strings; a trailing character such as a fragment
		/// marker is part of the value, so two URIs that differ only there do not match.
		/// </summary>
		public const string xmlNamespace = "http://www.w3.org/XML/1998/namespace";
		public const string xmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";
		public const string xmlSchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";
		public const string xmlEncryptionNamespace = "http://www.w3.org/2001/04/xmlenc#";
		public const string xmlEncryptionNamespace_v1_1 = "http://www.w3.org/2009/xmlenc11#";
		public const string xmlSignatureNamespace = "http://www.w3.org/2000/09/xmldsig#";
		public const string xmlSignatureNamespaceMore = "http://www.w3.org/2001/04/xmldsig-more#";
		public const string xmlSignatureNamespace_v1_1 = "http://www.w3.org/2009/xmldsig11#";
		public const string xmlSignatureNamespace_v2 = "http://www.w3.org/2010/xmldsig2#";
		public const string xmlSignatureNamespacePSS = "http://www.w3.org/2007/05/xmldsig-more#";
		public const string xmlDecryptionNamespace = "http://www.w3.org/2002/07/decrypt#";
		/// <summary>
		/// XAdES namespaces, one per supported version; the SignedProperties reference types
		/// further down are built from the first two of these followed by a fragment name.
		/// </summary>
		public const string xmlXAdESNamespace_v1_1_1 = "http://uri.etsi.org/01903/v1.1.1#";
		public const string xmlXAdESNamespace_v1_2_2 = "http://uri.etsi.org/01903/v1.2.2#";
		public const string xmlXAdESNamespace_v1_3_2 = "http://uri.etsi.org/01903/v1.3.2#";
		public const string xmlXAdESNamespace_v1_4_1 = "http://uri.etsi.org/01903/v1.4.1#";
		/// <summary>
		/// Holds the same string as xmlCanonicalizationExcl_200110_Def, so either constant can be
		/// compared against the exclusive canonicalization identifier.
		/// </summary>
		public const string xmlExclCanonicalizationNamespace = "http://www.w3.org/2001/10/xml-exc-c14n#";
		public const string xmlXKMSNamespace = "http://www.w3.org/2002/03/xkms#";
		/// <summary>
		/// Holds the same text as xmlXPathFilter2_200206, and the line below matches
		/// xmlXPathFilter2_200204; both are entries in xmlXPathFilter2Vers.
		/// </summary>
		public const string xmlXPathFilter2Namespace = "http://www.w3.org/2002/06/xmldsig-filter2";
		public const string xmlXPathFilter2Namespace04 = "http://www.w3.org/2002/04/xmldsig-filter2";
		public const string xmlEBICSNamespaceH3 = "http://www.ebics.org/H003";
		/// <summary>
		/// xmlEBICSNamespaceH4 and xmlEBICSNamespaceH5 both begin with this text, so a prefix test
		/// against it accepts either; xmlEBICSNamespaceH3 does not begin with it.
		/// </summary>
		public const string xmlEBICSNamespaceBaseURN = "urn:org:ebics:";
		public const string xmlEBICSNamespaceH4 = "urn:org:ebics:H004";
		public const string xmlEBICSNamespaceH5 = "urn:org:ebics:H005";
		public const string xmlCPXMLSpecNamespace = "urn:ietf:params:xml:ns:cpxmlsec";
		/// <summary>
		/// The SOAP 1.1 envelope namespace is a single constant, while SOAP 1.2 is handled by the
		/// TElVersionURI declared at the end.
		/// </summary>
		public const string xmlSOAPEnvelopeNamespace_v1_1 = "http://schemas.xmlsoap.org/soap/envelope/";
		public const string xmlSOAPSecurityNamespace = "http://schemas.xmlsoap.org/soap/security/2000-12";
		/// <summary>
		/// The two WSSE namespaces differ in path and version, so code accepting both must compare
		/// against each; xmlWSSEPrefix is the one prefix declared for them.
		/// </summary>
		public const string xmlWSSENamespace_v1_0 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		public const string xmlWSSENamespace_v1_1 = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
		public const string xmlWSUNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		/// <summary>
		/// Customary prefixes for the namespaces above, pairing by name rather than by any link in
		/// code; nothing here binds a prefix to its namespace.
		/// </summary>
		public const string xmlPrefix = "xml";
		public const string xmlSchemaPrefix = "xs";
		public const string xmlSchemaInstancePrefix = "xsi";
		public const string xmlEncryptionPrefix = "xenc";
		public const string xmlEncryptionPrefix_v1_1 = "xenc11";
		/// <summary>
		/// Two different signature prefixes are declared, ds and dsig, and they are not
		/// interchangeable strings; the versioned dsig11 and dsig2 forms extend the second one.
		/// </summary>
		public const string xmlSignaturePrefix = "ds";
		public const string xmlDSIGPrefix = "dsig";
		public const string xmlDSIGPrefix_v1_1 = "dsig11";
		public const string xmlDSIGPrefix_v2 = "dsig2";
		public const string xmlXAdESPrefix = "xades";
		public const string xmlXAdESPrefix_v1_4_1 = "xadesv141";
		public const string xmlDecryptionPrefix = "dcrpt";
		public const string xmlExclCanonicalizationPrefix = "ec";
		public const string xmlXKMSPrefix = "xkms";
		public const string xmlXPathFilter2Prefix = "xf";
		public const string xmlCPXMLSpecPrefix = "cpxmlsec";
		/// <summary>
		/// SOAP 1.1 and 1.2 use different prefixes here, SOAP-ENV and env, while SOAP-SEC belongs
		/// to the SOAP security namespace.
		/// </summary>
		public const string xmlSOAPEnvelopePrefix_v1_1 = "SOAP-ENV";
		public const string xmlSOAPEnvelopePrefix_v1_2 = "env";
		public const string xmlSOAPSecurityPrefix = "SOAP-SEC";
		public const string xmlWSSEPrefix = "wsse";
		public const string xmlWSUPrefix = "wsu";
		public const string xmlECDSAPrefix = "ecdsa";
		public const string xmlPSSPrefix = "pss";

		/// <summary>
		/// Declared static rather than const, so it is read at run time, cannot appear in a const
		/// expression or switch label, and can be reassigned by any code.
		/// </summary>
		public static string EmptyXMLString = string.Empty;

		/// <summary>
		/// Both values are xmlEncryptionNamespace with a fragment name appended after its trailing
		/// hash.
		/// </summary>
		public const string xmlEncryptedDataTypeElement = "http://www.w3.org/2001/04/xmlenc#Element";
		public const string xmlEncryptedDataTypeContent = "http://www.w3.org/2001/04/xmlenc#Content";

		/// <summary>
		/// Each versioned value is the matching XAdES namespace constant followed by
		/// SignedProperties; the unversioned form below has no version segment and so matches
		/// neither.
		/// </summary>
		public const string xmlRefTypeSignedProperties_v1_1_1 = "http://uri.etsi.org/01903/v1.1.1#SignedProperties";
		public const string xmlRefTypeSignedProperties_v1_2_2 = "http://uri.etsi.org/01903/v1.2.2#SignedProperties";
		public const string xmlRefTypeSignedProperties = "http://uri.etsi.org/01903#SignedProperties";

		/// <summary>
		/// Reference type for a countersigned signature, sharing the unversioned base used by
		/// xmlRefTypeSignedProperties.
		/// </summary>
		public const string xmlRefTypeCountersignedSignature = "http://uri.etsi.org/01903#CountersignedSignature";

		/// <summary>
		/// xmlEncryptionNamespace followed by the EncryptedKey fragment, the same pattern as the
		/// Element and Content types above.
		/// </summary>
		public const string xmlEncryptedKeyType = "http://www.w3.org/2001/04/xmlenc#EncryptedKey";

		/// <summary>
		/// Plain MIME type string, not a URI.
		/// </summary>
		public const string xmlMimeTypeXML = "text/xml";

		/// <summary>
		/// Digest-method identifiers. Names of hash families are spread across several namespaces,
		/// so the namespace part of each value must be kept exactly as written.
		/// </summary>
		public const string xmlDigestMethodSHA1 = "http://www.w3.org/2000/09/xmldsig#sha1";
		public const string xmlDigestMethodMD5 = "http://www.w3.org/2001/04/xmldsig-more#md5";
		public const string xmlDigestMethodSHA224 = "http://www.w3.org/2001/04/xmldsig-more#sha224";
		/// <summary>
		/// Two different SHA-256 digest identifiers exist, one under the encryption namespace and
		/// one under the signature namespace; a plain string comparison against one never matches
		/// the other.
		/// </summary>
		public const string xmlDigestMethodSHA256 = "http://www.w3.org/2001/04/xmlenc#sha256";
		public const string xmlDigestMethodSHA256_DSig = "http://www.w3.org/2000/09/xmldsig#sha256";
		public const string xmlDigestMethodSHA384 = "http://www.w3.org/2001/04/xmldsig-more#sha384";
		public const string xmlDigestMethodSHA512 = "http://www.w3.org/2001/04/xmlenc#sha512";
		public const string xmlDigestMethodRIPEMD160 = "http://www.w3.org/2001/04/xmlenc#ripemd160";
		public const string xmlDigestMethodWhirlpool = "http://www.w3.org/2007/05/xmldsig-more#whirlpool";
		public const string xmlDigestMethodSHA3_224 = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
		public const string xmlDigestMethodSHA3_256 = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
		public const string xmlDigestMethodSHA3_384 = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
		public const string xmlDigestMethodSHA3_512 = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
		/// <summary>
		/// The four GOST R 34.11 digest forms below are gathered into
		/// xmlDigestMethodGOSTR3411_Vers, and xmlDigestMethodGOSTR3411 uses the URN form as both of
		/// its first two arguments.
		/// </summary>
		public const string xmlDigestMethodGOSTR3411_Draft0 = "http://www.w3.org/2001/04/xmldsig-more#gostr3411";
		public const string xmlDigestMethodGOSTR3411_Draft1 = "http://www.w3.org/2006/10/xmldsig-gost#gostr3411";
		public const string xmlDigestMethodGOSTR3411_Draft2 = "urn:ietf:params:xml:ns:xmlsec-gost:algorithms:gostr3411";
		public const string xmlDigestMethodGOSTR3411_URN = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr3411";

		/// <summary>
		/// Block-cipher encryption methods in CBC mode, spread across the encryption,
		/// signature-more and later namespaces; the GCM entries further down use the xmlenc11
		/// namespace instead.
		/// </summary>
		public const string xmlEncryptionMethod3DES = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
		public const string xmlEncryptionMethodAES128 = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
		public const string xmlEncryptionMethodAES192 = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
		public const string xmlEncryptionMethodAES256 = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
		public const string xmlEncryptionMethodDES = "http://www.w3.org/2001/04/xmlenc#des-cbc";
		public const string xmlEncryptionMethodCamellia128 = "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc";
		public const string xmlEncryptionMethodCamellia192 = "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc";
		public const string xmlEncryptionMethodCamellia256 = "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc";
		public const string xmlEncryptionMethodRC4 = "http://www.w3.org/2001/04/xmldsig-more#arcfour";
		public const string xmlEncryptionMethodSEED = "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc";
		/// <summary>
		/// AES-GCM methods live under xmlEncryptionNamespace_v1_1, so they do not share the
		/// namespace prefix of the CBC forms above.
		/// </summary>
		public const string xmlEncryptionMethodAES128_GCM = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
		public const string xmlEncryptionMethodAES192_GCM = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
		public const string xmlEncryptionMethodAES256_GCM = "http://www.w3.org/2009/xmlenc11#aes256-gcm";

		/// <summary>
		/// Symmetric key-wrap methods, one per cipher and key size, matching the block ciphers
		/// listed for encryption.
		/// </summary>
		public const string xmlKeyWrapMethod3DES = "http://www.w3.org/2001/04/xmlenc#kw-tripledes";
		public const string xmlKeyWrapMethodAES128 = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
		public const string xmlKeyWrapMethodAES192 = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
		public const string xmlKeyWrapMethodAES256 = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
		public const string xmlKeyWrapMethodCamellia128 = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia128";
		public const string xmlKeyWrapMethodCamellia192 = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia192";
		public const string xmlKeyWrapMethodCamellia256 = "http://www.w3.org/2001/04/xmldsig-more#kw-camellia256";
		public const string xmlKeyWrapMethodSEED = "http://www.w3.org/2007/05/xmldsig-more#kw-seed128";

		/// <summary>
		/// Key-transport methods for wrapping a content key with an RSA public key, in the PKCS#1
		/// v1.5 and OAEP forms.
		/// </summary>
		public const string xmlKeyTransportMethodRSA15 = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
		public const string xmlKeyTransportMethodRSAOAEP = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";

		/// <summary>
		/// Transform identifiers used in signature reference chains; the decrypt entries share
		/// xmlDecryptionNamespace as their base.
		/// </summary>
		public const string xmlTransformBase64 = "http://www.w3.org/2000/09/xmldsig#base64";
		public const string xmlTransformEnvelopedSignature = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
		public const string xmlTransformNull = "http://www.w3.org/2000/09/xmldsig#null";
		public const string xmlTransformDecryptBinary = "http://www.w3.org/2002/07/decrypt#Binary";
		public const string xmlTransformDecryptXML = "http://www.w3.org/2002/07/decrypt#XML";

		/// <summary>
		/// Minimal canonicalization identifier, kept separate from the versioned canonicalization
		/// objects below.
		/// </summary>
		public const string xmlCanonicalizationMinimal = "http://www.w3.org/2000/09/xmldsig#minimal";

		/// <summary>
		/// DSA signature methods with SHA-1 and SHA-256, under different namespaces.
		/// </summary>
		public const string xmlSignatureAlgorithmDSASHA1 = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
		public const string xmlSignatureAlgorithmDSASHA256 = "http://www.w3.org/2009/xmldsig11#dsa-sha256";

		/// <summary>
		/// RSA PKCS#1 v1.5 signature methods with each supported hash.
		/// </summary>
		public const string xmlSignatureAlgorithmRSASHA1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
		public const string xmlSignatureAlgorithmRSAMD5 = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
		public const string xmlSignatureAlgorithmRSASHA224 = "http://www.w3.org/2007/05/xmldsig-more#rsa-sha224";
		public const string xmlSignatureAlgorithmRSASHA256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
		public const string xmlSignatureAlgorithmRSASHA384 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
		public const string xmlSignatureAlgorithmRSASHA512 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
		public const string xmlSignatureAlgorithmRSARIPEMD160 = "http://www.w3.org/2001/04/xmldsig-more#rsa-ripemd160";
		/// <summary>
		/// Differs from xmlSignatureAlgorithmRSARIPEMD160 only by the separator before
		/// rsa-ripemd160, so code that has to accept both spellings must compare against each
		/// constant.
		/// </summary>
		public const string xmlSignatureAlgorithmRSARIPEMD160Typo = "http://www.w3.org/2001/04/xmldsig-more/rsa-ripemd160";
		public const string xmlSignatureAlgorithmRSAWhirlpool = "http://www.w3.org/2007/05/xmldsig-more#rsa-whirlpool";

		/// <summary>
		/// ECDSA signature methods with each supported hash; the RIPEMD-160 and Whirlpool forms use
		/// a different namespace year than the SHA forms.
		/// </summary>
		public const string xmlSignatureAlgorithmECDSASHA1 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha1";
		public const string xmlSignatureAlgorithmECDSASHA224 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha224";
		public const string xmlSignatureAlgorithmECDSASHA256 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
		public const string xmlSignatureAlgorithmECDSASHA384 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha384";
		public const string xmlSignatureAlgorithmECDSASHA512 = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha512";
		public const string xmlSignatureAlgorithmECDSARIPEMD160 = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-ripemd160";
		public const string xmlSignatureAlgorithmECDSAWhirlpool = "http://www.w3.org/2007/05/xmldsig-more#ecdsa-whirlpool";

		/// <summary>
		/// GOST signature identifiers in several forms; the R 34.10-94 pair and the R 34.10-2001
		/// set are gathered into their own arrays near the end.
		/// </summary>
		public const string xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft0 = "http://www.w3.org/2001/04/xmldsig-more#gostr341094-gostr3411";
		public const string xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft1 = "http://www.w3.org/2001/04/xmldsig-gost#gostr341094-gostr3411";
		public const string xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft0 = "http://www.w3.org/2001/04/xmldsig-more#gostr34102001-gostr3411";
		public const string xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft1 = "http://www.w3.org/2006/10/xmldsig-gost#gostr34102001-gostr3411";
		public const string xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft2 = "urn:ietf:params:xml:ns:xmlsec-gost:algorithms:gostr34102001-gostr3411";
		public const string xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_URN = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:gostr34102001-gostr3411";

		/// <summary>
		/// Generic RSA-PSS identifier, alongside hash-specific forms whose names carry both the
		/// hash and MGF1.
		/// </summary>
		public const string xmlSignatureAlgorithmRSAPSS = "http://www.w3.org/2007/05/xmldsig-more#rsa-pss";
		public const string xmlSignatureAlgorithmRSAPSS_MD5_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#md5-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_SHA1_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha1-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_SHA224_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha224-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_SHA256_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha256-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_SHA384_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha384-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_SHA512_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#sha512-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_RIPEMD160_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#ripemd160-rsa-MGF1";
		public const string xmlSignatureAlgorithmRSAPSS_Whirlpool_MGF1 = "http://www.w3.org/2007/05/xmldsig-more#whirlpool-rsa-MGF1";

		/// <summary>
		/// MGF1 mask generation function identifier;
		/// SB_XML_ERROR_UNSUPPORTED_MASK_GENERATION_FUNCTION is the error code declared for mask
		/// generation functions.
		/// </summary>
		public const string xmlMaskGenerationFunctionMGF1 = "http://www.w3.org/2007/05/xmldsig-more#MGF1";

		/// <summary>
		/// HMAC signature methods; only the SHA-1 form sits under the base signature namespace, the
		/// rest under the signature-more namespace.
		/// </summary>
		public const string xmlSignatureHMACSHA1 = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
		public const string xmlSignatureHMACMD5 = "http://www.w3.org/2001/04/xmldsig-more#hmac-md5";
		public const string xmlSignatureHMACSHA224 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha224";
		public const string xmlSignatureHMACSHA256 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
		public const string xmlSignatureHMACSHA384 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384";
		public const string xmlSignatureHMACSHA512 = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512";
		public const string xmlSignatureHMACRIPEMD160 = "http://www.w3.org/2001/04/xmldsig-more#hmac-ripemd160";

		/// <summary>
		/// KeyInfo and key-value type identifiers; the GOST entry has both a signature-namespace
		/// form and a URN form.
		/// </summary>
		public const string xmlKeyInfoDSA = "http://www.w3.org/2000/09/xmldsig#DSAKeyValue";
		public const string xmlKeyInfoRSA = "http://www.w3.org/2000/09/xmldsig#RSAKeyValue";
		public const string xmlKeyInfoGOST = "http://www.w3.org/2000/09/xmldsig#KeyValue/GostKeyValue";
		public const string xmlKeyInfoGOST_URN = "urn:ietf:params:xml:ns:cpxmlsec:GOSTKeyValue";
		public const string xmlKeyInfoX509Data = "http://www.w3.org/2000/09/xmldsig#X509Data";
		public const string xmlKeyInfoPGPData = "http://www.w3.org/2000/09/xmldsig#PGPData";
		public const string xmlKeyInfoSPKIData = "http://www.w3.org/2000/09/xmldsig#SPKIData";
		public const string xmlKeyInfoMgmtData = "http://www.w3.org/2000/09/xmldsig#MgmtData";
		public const string xmlKeyInfoRawX509Certificate = "http://www.w3.org/2000/09/xmldsig#rawX509Certificate";
		public const string xmlKeyInfoPKCS7signedData = "http://www.w3.org/2001/04/xmldsig-more#PKCS7signedData";
		public const string xmlKeyInfoRawPKCS7signedData = "http://www.w3.org/2001/04/xmldsig-more#rawPKCS7signedData";
		/// <summary>
		/// Key-derivation method identifiers placed among the KeyInfo constants;
		/// SXMLKeyDerivationMethodNotSupported and SB_XML_ERROR_KEY_DERIVATION_METHOD_NOT_SUPPORTED
		/// are the message and code declared for key derivation.
		/// </summary>
		public const string xmlDeriveMethodConcatKDF = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		public const string xmlDeriveMethodPBKDF2 = "http://www.w3.org/2009/xmlenc11#pbkdf2";
		public const string xmlKeyInfoECKeyValue = "http://www.w3.org/2009/xmldsig11#ECKeyValue";
		public const string xmlKeyInfoDEREncodedKeyValue = "http://www.w3.org/2009/xmldsig11#DEREncodedKeyValue";

		/// <summary>
		/// Reference type identifiers for signature objects, manifests and signature properties.
		/// </summary>
		public const string xmlReferenceObject = "http://www.w3.org/2000/09/xmldsig#Object";
		public const string xmlReferenceManifest = "http://www.w3.org/2000/09/xmldsig#Manifest";
		public const string xmlReferenceSignatureProperties = "http://www.w3.org/2000/09/xmldsig#SignatureProperties";
		public const string xmlReferenceSignatureProperty = "http://www.w3.org/2000/02/xmldsig#SignatureProperty";

		/// <summary>
		/// WS-Security identifiers: the Base64 encoding type, the STR transform and the binary
		/// security token value types.
		/// </summary>
		public const string xmlWSSEncodingBase64Binary = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		public const string xmlWSSTransformSTR = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#STR-Transform";
		public const string xmlWSSBinaryTokenPKCS7 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7";
		public const string xmlWSSBinaryTokenX509v3 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
		public const string xmlWSSBinaryTokenX509v1 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v1";
		public const string xmlWSSBinaryTokenX509PKIPathv1 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
		public const string xmlWSSBinaryTokenX509SubjectKeyIdentifier = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier";

		/// <summary>
		/// Fixed messages with no placeholders, safe to pass straight through without
		/// string.Format.
		/// </summary>
		public const string SXMLNoNodeAvailable = "No XML node available.";
public const string SXMLNoDocumentAvailable = "No XML document available.";
public const string SXMLNoElementAvailable = "No XML element available.";
public const string SXMLNoNodeListAvailable = "No XML node list available.";
public const string SXMLNoKeyDataAvailable = "No key data available.";
public const string SXMLInvalidNode = "Invalid XML node.";
public const string SXMLInvalidElement = "Invalid XML element.";
public const string SXMLNoInclusiveNamespacesPrefixList = "Canonicalization method doesn't support InclusiveNamespaces PrefixList.";
/// <summary>
/// Messages whose names start with SF contain {0} and, for two of them, {1} placeholders; passing
/// them to string.Format with fewer arguments than placeholders throws FormatException.
/// </summary>
public const string SFXMLElementNotFound = "XML element '{0}' not found.";
public const string SFXMLIndexOutOfBounds = "Index out of bounds ({0}).";
/// <summary>
/// Takes two format arguments, written with a colon between them, for example a prefix and a local
/// name.
/// </summary>
public const string SFXMLInvalidElementExpectedElementNS = "Invalid XML element: expected {0}:{1} element";
public const string SFXMLInvalidElementNS = "Invalid XML element: {0}:{1}";
public const string SFXMLUnexpectedElement = "Unexpected XML element: {0}";
/// <summary>
/// Takes one argument, the detail of the certificate load failure, placed after the colon.
/// </summary>
public const string SFXMLCertificateLoadFailedFromAsyncState = "Failed to load certificate from async state: {0}";

		/// <summary>
		/// Plain message without placeholders, declared apart from the others.
		/// </summary>
		public const string SXMLKeyDerivationMethodNotSupported = "Specified key derivation method is not supported";

		/// <summary>
		/// Specification URIs for XML Encryption: a _Latest form plus dated forms, the dated ones
		/// listed in xmlEncryptionVers.
		/// </summary>
		public const string xmlEncryption_Latest = "http://www.w3.org/TR/xmlenc-core/";
		public const string xmlEncryption_20021210 = "http://www.w3.org/TR/2002/REC-xmlenc-core-20021210/";
		public const string xmlEncryption_20021003 = "http://www.w3.org/TR/2002/PR-xmlenc-core-20021003/";

		/// <summary>
		/// Signature specification URIs; the dated and RFC forms all go into xmlSignatureVers,
		/// while the _Latest form is passed separately to the TElVersionURI.
		/// </summary>
		public const string xmlSignature_Latest = "http://www.w3.org/TR/xmldsig-core/";
		public const string xmlSignature_20020212 = "http://www.w3.org/TR/2002/REC-xmldsig-core-20020212/";
		public const string xmlSignature_RFC3275 = "http://www.ietf.org/rfc/rfc3275.txt";
		public const string xmlSignature_20010820 = "http://www.w3.org/TR/2001/PR-xmldsig-core-20010820/";
		public const string xmlSignature_20010419 = "http://www.w3.org/TR/2001/CR-xmldsig-core-20010419/";
		public const string xmlSignature_RFC3075 = "http://www.ietf.org/rfc/rfc3075.txt";

		/// <summary>
		/// XSLT specification URIs, gathered into xmlXSLTVers except for the _Latest form.
		/// </summary>
		public const string xmlXSLT_Latest = "http://www.w3.org/TR/xslt";
		public const string xmlXSLT_19991116 = "http://www.w3.org/TR/1999/REC-xslt-19991116";
		public const string xmlXSLT_19991008 = "http://www.w3.org/TR/1999/PR-xslt-19991008";
		public const string xmlXSLT_19990813 = "http://www.w3.org/1999/08/WD-xslt-19990813";
		public const string xmlXSLT_19990709 = "http://www.w3.org/1999/07/WD-xslt-19990709";
		public const string xmlXSLT_19990421 = "http://www.w3.org/TR/1999/WD-xslt-19990421";
		public const string xmlXSLT_19981216 = "http://www.w3.org/TR/1998/WD-xsl-19981216";
		public const string xmlXSLT_19980818 = "http://www.w3.org/TR/1998/WD-xsl-19980818";

		/// <summary>
		/// XPath specification URIs, gathered into xmlXPathVers except for the _Latest form.
		/// </summary>
		public const string xmlXPath_Latest = "http://www.w3.org/TR/xpath";
		public const string xmlXPath_19991116 = "http://www.w3.org/TR/1999/REC-xpath-19991116";
		public const string xmlXPath_19991008 = "http://www.w3.org/TR/1999/PR-xpath-19991008";
		public const string xmlXPath_19990813 = "http://www.w3.org/1999/08/WD-xpath-19990813";
		public const string xmlXPath_19990709 = "http://www.w3.org/1999/07/WD-xpath-19990709";
		public const string xmlXPath_19990421 = "http://www.w3.org/TR/1999/WD-xslt-19990421";

		/// <summary>
		/// XPath Filter 2 specification URIs; the last two entries match the two filter namespace
		/// constants declared earlier.
		/// </summary>
		public const string xmlXPathFilter2_Latest = "http://www.w3.org/TR/xmldsig-filter2";
		public const string xmlXPathFilter2_20021108 = "http://www.w3.org/TR/2002/REC-xmldsig-filter2-20021108";
		public const string xmlXPathFilter2_20020827 = "http://www.w3.org/TR/2002/PR-xmldsig-filter2-20020827";
		public const string xmlXPathFilter2_20020718 = "http://www.w3.org/TR/2002/CR-xmldsig-filter2-20020718";
		public const string xmlXPathFilter2_20020620 = "http://www.w3.org/TR/2002/WD-xmldsig-filter2-20020620";
		public const string xmlXPathFilter2_20020425 = "http://www.w3.org/TR/2002/WD-xmldsig-filter2-20020425";
		public const string xmlXPathFilter2_200206 = "http://www.w3.org/2002/06/xmldsig-filter2";
		public const string xmlXPathFilter2_200204 = "http://www.w3.org/2002/04/xmldsig-filter2";

		/// <summary>
		/// Canonicalization specification URIs; every dated entry goes into
		/// xmlCanonicalizationVers.
		/// </summary>
		public const string xmlCanonicalization_Latest = "http://www.w3.org/TR/xml-c14n";
		/// <summary>
		/// The three WithComments anchors hold the same text; the WithComments TElVersionURI
		/// objects below pass a literal of that text rather than these constants, so changing an
		/// anchor constant does not change them.
		/// </summary>
		public const string xmlCanonicalizationWithComments_Anchor = "#WithComments";
		public const string xmlCanonicalization_20010315 = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
		public const string xmlCanonicalization_20010119 = "http://www.w3.org/TR/2001/PR-xml-c14n-20010119";
		public const string xmlCanonicalization_20001212 = "http://www.w3.org/TR/2000/CR-xml-c14n-20001212";
		public const string xmlCanonicalization_20001026 = "http://www.w3.org/TR/2000/CR-xml-c14n-20001026";
		public const string xmlCanonicalization_20001011 = "http://www.w3.org/TR/2000/WD-xml-c14n-20001011";
		public const string xmlCanonicalization_20000907 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000907";
		public const string xmlCanonicalization_20000710 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000710";
		public const string xmlCanonicalization_20000613 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000613";
		public const string xmlCanonicalization_20000601 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000601";
		public const string xmlCanonicalization_20000119 = "http://www.w3.org/TR/2000/WD-xml-c14n-20000119";
		public const string xmlCanonicalization_19991115 = "http://www.w3.org/TR/1999/WD-xml-c14n-19991115";
		public const string xmlCanonicalization_19991109 = "http://www.w3.org/TR/1999/WD-xml-c14n-19991109";
		public const string xmlCanonicalization_19990729 = "http://www.w3.org/1999/07/WD-xml-c14n-19990729";

		/// <summary>
		/// Exclusive canonicalization specification URIs; the _Def entry, which ends in a hash, is
		/// also the first argument of xmlCanonicalizationExcl.
		/// </summary>
		public const string xmlCanonicalizationExcl_Latest = "http://www.w3.org/TR/xml-exc-c14n/";
		public const string xmlCanonicalizationExclWithComments_Anchor = "#WithComments";
		public const string xmlCanonicalizationExcl_20020718 = "http://www.w3.org/TR/2002/REC-xml-exc-c14n-20020718/";
		public const string xmlCanonicalizationExcl_20020524 = "http://www.w3.org/TR/2002/PR-xml-exc-c14n-20020524/";
		public const string xmlCanonicalizationExcl_20020212 = "http://www.w3.org/TR/2002/CR-xml-exc-c14n-20020212";
		public const string xmlCanonicalizationExcl_20011120 = "http://www.w3.org/TR/2001/WD-xml-exc-c14n-20011120";
		public const string xmlCanonicalizationExcl_200110 = "http://www.w3.org/2001/10/xml-exc-c14n";
		public const string xmlCanonicalizationExcl_200110_Def = "http://www.w3.org/2001/10/xml-exc-c14n#";

		/// <summary>
		/// Canonicalization 1.1 URIs, including a URN form listed in the version array and a _Def
		/// form that is not in that array.
		/// </summary>
		public const string xmlCanonicalization_v1_1_Latest = "http://www.w3.org/TR/xml-c14n11";
		public const string xmlCanonicalizationWithComments_v1_1_Anchor = "#WithComments";
		public const string xmlCanonicalization_v1_1_20080502 = "http://www.w3.org/TR/2008/REC-xml-c14n11-20080502";
		public const string xmlCanonicalization_v1_1_20080129 = "http://www.w3.org/TR/2008/PR-xml-c14n11-20080129";
		public const string xmlCanonicalization_v1_1_20070621 = "http://www.w3.org/TR/2007/CR-xml-c14n11-20070621";
		public const string xmlCanonicalization_v1_1_20061220 = "http://www.w3.org/TR/2006/WD-xml-c14n11-20061220";
		public const string xmlCanonicalization_v1_1_20060915 = "http://www.w3.org/TR/2006/WD-xml-c14n11-20060915";
		public const string xmlCanonicalization_v1_1_URN = "urn:xml-dsig:transformation:v1.1";
		public const string xmlCanonicalization_v1_1_Def = "http://www.w3.org/2006/12/xml-c14n11";

		/// <summary>
		/// Canonicalization 2.0 URIs; its TElVersionURI uses the _Latest form for both of its first
		/// two arguments.
		/// </summary>
		public const string xmlCanonicalization_v2_Latest = "http://www.w3.org/TR/xml-c14n2";
		public const string xmlCanonicalization_v2_20100831 = "http://www.w3.org/TR/2010/WD-xml-c14n2-20100831";
		public const string xmlCanonicalization_v2_20100304 = "http://www.w3.org/TR/2010/WD-xml-c14n2-20100304";
		public const string xmlCanonicalization_v2_20091022 = "http://www.w3.org/TR/2009/WD-xml-c14n2-20091022";

		/// <summary>
		/// SOAP 1.2 envelope namespaces; the _Latest constant holds the same text as the first
		/// dated constant, and only the dated ones go into the array.
		/// </summary>
		public const string xmlSOAPEnvelopeNamespace_v1_2_Latest = "http://www.w3.org/2003/05/soap-envelope";
		public const string xmlSOAPEnvelopeNamespace_v1_2_200305 = "http://www.w3.org/2003/05/soap-envelope";
		public const string xmlSOAPEnvelopeNamespace_v1_2_200212 = "http://www.w3.org/2002/12/soap-envelope";
		public const string xmlSOAPEnvelopeNamespace_v1_2_200205 = "http://www.w3.org/2002/06/soap-envelope";
		public const string xmlSOAPEnvelopeNamespace_v1_2_200112 = "http://www.w3.org/2001/12/soap-envelope";
		public const string xmlSOAPEnvelopeNamespace_v1_2_200109 = "http://www.w3.org/2001/09/soap-envelope";
		public const string xmlSOAPEnvelopeNamespace_v1_2_200106 = "http://www.w3.org/2001/06/soap-envelope";

		/// <summary>
		/// Version arrays, each listing the dated entries from newest to oldest, with URN or
		/// suffix-only forms after them where present; no array contains a _Latest constant. These
		/// must stay above the TElVersionURI fields, because static initializers run in textual
		/// order and a field read before its initializer is still null.
		/// </summary>
		public static string[] xmlEncryptionVers = new string[]{xmlEncryption_20021210, xmlEncryption_20021003};
		public static string[] xmlSignatureVers = new string[]{xmlSignature_20020212, xmlSignature_RFC3275, xmlSignature_20010820, xmlSignature_20010419, xmlSignature_RFC3075};
		public static string[] xmlXSLTVers = new string[]{xmlXSLT_19991116, xmlXSLT_19991008, xmlXSLT_19990813, xmlXSLT_19990709, xmlXSLT_19990421, xmlXSLT_19981216, xmlXSLT_19980818};
		public static string[] xmlXPathVers = new string[]{xmlXPath_19991116, xmlXPath_19991008, xmlXPath_19990813, xmlXPath_19990709, xmlXPath_19990421};
		public static string[] xmlXPathFilter2Vers = new string[]{xmlXPathFilter2_20021108, xmlXPathFilter2_20020827, xmlXPathFilter2_20020718, xmlXPathFilter2_20020620, xmlXPathFilter2_20020425, xmlXPathFilter2_200206, xmlXPathFilter2_200204};
		/// <summary>
		/// The largest array here, thirteen canonicalization entries; it is passed whole to
		/// xmlCanonicalization.
		/// </summary>
		public static string[] xmlCanonicalizationVers = new string[]{xmlCanonicalization_20010315, xmlCanonicalization_20010119, xmlCanonicalization_20001212, xmlCanonicalization_20001026, xmlCanonicalization_20001011, xmlCanonicalization_20000907, xmlCanonicalization_20000710, xmlCanonicalization_20000613, xmlCanonicalization_20000601, xmlCanonicalization_20000119, xmlCanonicalization_19991115, xmlCanonicalization_19991109, xmlCanonicalization_19990729};
		public static string[] xmlCanonicalizationExclVers = new string[]{xmlCanonicalizationExcl_20020718, xmlCanonicalizationExcl_20020524, xmlCanonicalizationExcl_20020212, xmlCanonicalizationExcl_20011120, xmlCanonicalizationExcl_200110, xmlCanonicalizationExcl_200110_Def};
		/// <summary>
		/// Holds the five dated 1.1 entries followed by the URN form; xmlCanonicalization_v1_1_Def
		/// is not in it.
		/// </summary>
		public static string[] xmlCanonicalization_v1_1_Vers = new string[]{xmlCanonicalization_v1_1_20080502, xmlCanonicalization_v1_1_20080129, xmlCanonicalization_v1_1_20070621, xmlCanonicalization_v1_1_20061220, xmlCanonicalization_v1_1_20060915, xmlCanonicalization_v1_1_URN};
		public static string[] xmlCanonicalization_v2_Vers = new string[]{xmlCanonicalization_v2_20100831, xmlCanonicalization_v2_20100304, xmlCanonicalization_v2_20091022};
		/// <summary>
		/// GOST arrays: the digest array has four forms, the R 34.10-94 signature array two, and
		/// the R 34.10-2001 array four, each ordered from the draft forms to the URN form.
		/// </summary>
		public static string[] xmlDigestMethodGOSTR3411_Vers = new string[]{xmlDigestMethodGOSTR3411_Draft0, xmlDigestMethodGOSTR3411_Draft1, xmlDigestMethodGOSTR3411_Draft2, xmlDigestMethodGOSTR3411_URN};
		public static string[] xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Vers = new string[]{xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft0, xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft1};
		public static string[] xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Vers = new string[]{xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft0, xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft1, xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Draft2, xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_URN};
		public static string[] xmlSOAPEnvelopeNamespace_v1_2_Vers = new string[]{xmlSOAPEnvelopeNamespace_v1_2_200305, xmlSOAPEnvelopeNamespace_v1_2_200212, xmlSOAPEnvelopeNamespace_v1_2_200205, xmlSOAPEnvelopeNamespace_v1_2_200112, xmlSOAPEnvelopeNamespace_v1_2_200109, xmlSOAPEnvelopeNamespace_v1_2_200106};

		/// <summary>
		/// Each three-argument object takes a default URI, a _Latest URI and a version array. Here
		/// the default is the newest dated entry, which is also the array's first element.
		/// </summary>
		public static TElVersionURI xmlEncryption = new TElVersionURI(xmlEncryption_20021210, xmlEncryption_Latest, xmlEncryptionVers);
		public static TElVersionURI xmlSignature = new TElVersionURI(xmlSignature_20020212, xmlSignature_Latest, xmlSignatureVers);
		public static TElVersionURI xmlXSLT = new TElVersionURI(xmlXSLT_19991116, xmlXSLT_Latest, xmlXSLTVers);
		public static TElVersionURI xmlXPath = new TElVersionURI(xmlXPath_19991116, xmlXPath_Latest, xmlXPathVers);
		/// <summary>
		/// The first argument here is the sixth array element, not the first, so the default
		/// differs from the newest dated filter entry.
		/// </summary>
		public static TElVersionURI xmlXPathFilter2 = new TElVersionURI(xmlXPathFilter2_200206, xmlXPathFilter2_Latest, xmlXPathFilter2Vers);
		public static TElVersionURI xmlCanonicalization = new TElVersionURI(xmlCanonicalization_20010315, xmlCanonicalization_Latest, xmlCanonicalizationVers);
		/// <summary>
		/// Built from the xmlCanonicalization object declared on the line above, so it must stay
		/// below it; moved earlier, it would receive null because that field is not yet
		/// initialized.
		/// </summary>
		public static TElVersionURI xmlCanonicalizationWithComments = new TElVersionURI(xmlCanonicalization, "#WithComments");
		/// <summary>
		/// The first argument is the _Def form, which is the array's last element.
		/// </summary>
		public static TElVersionURI xmlCanonicalizationExcl = new TElVersionURI(xmlCanonicalizationExcl_200110_Def, xmlCanonicalizationExcl_Latest, xmlCanonicalizationExclVers);
		/// <summary>
		/// Depends on xmlCanonicalizationExcl just above, with the same ordering requirement as the
		/// plain WithComments object.
		/// </summary>
		public static TElVersionURI xmlCanonicalizationExclWithComments = new TElVersionURI(xmlCanonicalizationExcl, "#WithComments");
		/// <summary>
		/// The first argument, the _Def form, is not among the array's entries.
		/// </summary>
		public static TElVersionURI xmlCanonicalization_v1_1 = new TElVersionURI(xmlCanonicalization_v1_1_Def, xmlCanonicalization_v1_1_Latest, xmlCanonicalization_v1_1_Vers);
		/// <summary>
		/// Wraps xmlCanonicalization_v1_1 and must therefore follow it.
		/// </summary>
		public static TElVersionURI xmlCanonicalizationWithComments_v1_1 = new TElVersionURI(xmlCanonicalization_v1_1, "#WithComments");
		/// <summary>
		/// Passes the _Latest form as both the first and second argument; neither occurrence is in
		/// the array.
		/// </summary>
		public static TElVersionURI xmlCanonicalization_v2 = new TElVersionURI(xmlCanonicalization_v2_Latest, xmlCanonicalization_v2_Latest, xmlCanonicalization_v2_Vers);
		/// <summary>
		/// The GOST objects pass the same URI twice: the URN form for the digest and the R
		/// 34.10-2001 signature, and the later draft form for the R 34.10-94 signature; in each
		/// case that URI is also in the array.
		/// </summary>
		public static TElVersionURI xmlDigestMethodGOSTR3411 = new TElVersionURI(xmlDigestMethodGOSTR3411_URN, xmlDigestMethodGOSTR3411_URN, xmlDigestMethodGOSTR3411_Vers);
		public static TElVersionURI xmlSignatureAlgorithmGOSTR341094_GOSTR3411 = new TElVersionURI(xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft1, xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Draft1, xmlSignatureAlgorithmGOSTR341094_GOSTR3411_Vers);
		public static TElVersionURI xmlSignatureAlgorithmGOSTR34102001_GOSTR3411 = new TElVersionURI(xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_URN, xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_URN, xmlSignatureAlgorithmGOSTR34102001_GOSTR3411_Vers);
		/// <summary>
		/// Passes the first dated SOAP 1.2 namespace twice rather than the _Latest constant,
		/// although both hold the same text; it is the last static field, so it has no ordering
		/// dependants.
		/// </summary>
		public static TElVersionURI xmlSOAPEnvelopeNamespace_v1_2 = new TElVersionURI(xmlSOAPEnvelopeNamespace_v1_2_200305, xmlSOAPEnvelopeNamespace_v1_2_200305, xmlSOAPEnvelopeNamespace_v1_2_Vers);

    }

}
