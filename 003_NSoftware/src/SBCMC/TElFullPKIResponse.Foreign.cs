namespace SBDCPKIConstants
{
	
	using SBCMC;
	using SBX509;
	using SBUtils;
	using SBStrUtils;
	using SBConstants;
	using SBBindingUtils;
	
	/// <summary>
	/// Identifier strings for remote-signing options, used as byte-array constants rather than
	/// numeric object identifiers.
	/// </summary>
	public class __Global
	{
		public static readonly TByteArrayConst SB_OID_DC_CERTIFICATE = (TByteArrayConst) "certificate@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_SIGNING_CERTIFICATE = (TByteArrayConst) "signing-certificate@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_SIGNING_CERT_INFO = (TByteArrayConst) "signing-cert-info@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_REQUESTED_CERTIFICATES = (TByteArrayConst) "requested-certificates@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_SIGNING_TIME = (TByteArrayConst) "dcp7signingtime@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_CONTENT_TYPE = (TByteArrayConst) "dcp7contenttype@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_CERTIFICATES = (TByteArrayConst) "dcp7includecerts@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_CHAIN = (TByteArrayConst) "dcp7includechain@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_TIMESTAMP = (TByteArrayConst) "dcp7timestamp@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT = (TByteArrayConst) "dcp7usegentimeformat@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_UNDEF_SIZE = (TByteArrayConst) "dcp7useundefsize@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_PSS = (TByteArrayConst) "dcp7usepss@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_SIGNED_ATTRIBUTES = (TByteArrayConst) "dcp7signedattrs@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_UNSIGNED_ATTRIBUTES = (TByteArrayConst) "dcp7unsignedattrs@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS = (TByteArrayConst) "dcp7insertmd@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_CONTENT_TYPE = (TByteArrayConst) "dcp7insertct@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR = (TByteArrayConst) "dcp7insertsigningcert@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_FORCE_SIGNINGCERT_V2 = (TByteArrayConst) "dcp7forcesigningcertv2@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_CRLS = (TByteArrayConst) "dcp7includecrls@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS = (TByteArrayConst) "dcp7includerevinfotoattrs@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE = (TByteArrayConst) "dcp7ignoretsfailure@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_NO_OUTER_CONTENT_INFO = (TByteArrayConst) "dcp7noouterci@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_INSERT_SIGNING_TIME = (TByteArrayConst) "dcp7insertsigningtime@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_USE_IMPLICIT_CONTENT = (TByteArrayConst) "dcp7useimplcontent@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_TIMESTAMP_SERVICE_ID = (TByteArrayConst) "dcp7tssid@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM = (TByteArrayConst) "dcp7tshashalg@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_P7_SGNDATA_VERSION = (TByteArrayConst) "dcp7sgndataversion@secureblackbox.com";
		/// <summary>
		/// This value ends with a hyphen, so it is used as a prefix to which a suffix is appended.
		/// </summary>
		public static readonly TByteArrayConst SB_OID_DC_P7_CUSTOMOP_PFX = (TByteArrayConst) "dcp7customop@secureblackbox.com-";
		public static readonly TByteArrayConst SB_OID_DC_X509_USE_PSS = (TByteArrayConst) "dcx509usepss@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_X509_FIXED_PSS_PARAMS = (TByteArrayConst) "dcx509fixedpssparams@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_X509_PSS_SALT_SIZE = (TByteArrayConst) "dcx509psssaltsize@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_X509_PSS_TRAILER_FIELD = (TByteArrayConst) "dcx509psstrailerfield@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_X509_PSS_MGF_ALGORITHM = (TByteArrayConst) "dcx509pssmgfalgorithm@secureblackbox.com";
		public static readonly TByteArrayConst SB_OID_DC_REQ_DATA = (TByteArrayConst) "dcrd@secureblackbox.com";
	}
	

	public class Unit : SBDCPKIConstants.__Global
	{
		
	}
}
