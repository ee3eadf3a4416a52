using System;
using SBUtils;

namespace SBConstants
{
	/// <summary>
	/// Object identifiers (DER contents, standard values; the few pseudo-algorithms no standard assigns sit under
	/// the UUID arc 2.25.7947894283884485943209728504012186961, X.667), algorithm numbers and byte-string
	/// constants of the unit, and the mappings between them.
	/// </summary>
	public partial class __Global
	{
		public const int SB_ERROR_SUCCESS = 0;

		#region byte strings
		public static readonly TByteArrayConst CRByteArray = "\r";
		public static readonly TByteArrayConst LFByteArray = "\n";
		public static readonly TByteArrayConst CRLFByteArray = "\r\n";
		public static readonly TByteArrayConst LFLFByteArray = "\n\n";
		public static readonly TByteArrayConst CRLFCRLFByteArray = "\r\n\r\n";
		public static readonly TByteArrayConst CRCRLFCRCRLFByteArray = "\r\r\n\r\r\n";
		public static readonly TByteArrayConst CRLFSPACEByteArray = "\r\n ";
		public static readonly TByteArrayConst CRLFTABByteArray = "\r\n\t";
		public static readonly TByteArrayConst SpaceByteArray = " ";
		public static readonly TByteArrayConst CommaByteArray = ",";
		public static readonly TByteArrayConst ColonByteArray = ":";
		public static readonly TByteArrayConst EqualCharByteArray = "=";
		public static readonly TByteArrayConst DashByteArray = "-";
		public static readonly TByteArrayConst TwoDashesByteArray = "--";
		public static readonly TByteArrayConst FiveDashesByteArray = "-----";
		// PEM armour lines (RFC 7468): "-----BEGIN label-----" and, after a line end, "-----END label-----".
		public static readonly TByteArrayConst BeginLineByteArray = "-----BEGIN ";
		public static readonly TByteArrayConst LFEndLineByteArray = "\n-----END ";
		public static readonly TByteArrayConst CREndLineByteArray = "\r-----END ";

		public static readonly string HexChars = "0123456789ABCDEF";
		public static readonly string[] BooleanStrings = { "false", "true" };
		/// <summary>[0] case-sensitive, [1] case-insensitive comparison of option strings.</summary>
		public static readonly StringComparison[] BoolStringCompareOption = { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase };
		#endregion

		#region object identifiers
		/// <summary>1.3.6.1.5.5.7.1.1</summary>
		public static readonly TByteArrayConst SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x01, 0x01 });
		/// <summary>2.5.29.35</summary>
		public static readonly TByteArrayConst SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x23 });
		/// <summary>2.5.29.19</summary>
		public static readonly TByteArrayConst SB_CERT_OID_BASIC_CONSTRAINTS = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x13 });
		/// <summary>2.5.29.32</summary>
		public static readonly TByteArrayConst SB_CERT_OID_CERTIFICATE_POLICIES = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x20 });
		/// <summary>2.5.4.3</summary>
		public static readonly TByteArrayConst SB_CERT_OID_COMMON_NAME = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x03 });
		/// <summary>2.5.4.6</summary>
		public static readonly TByteArrayConst SB_CERT_OID_COUNTRY = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x06 });
		/// <summary>2.5.29.31</summary>
		public static readonly TByteArrayConst SB_CERT_OID_CRL_DISTRIBUTION_POINTS = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x1F });
		/// <summary>0.9.2342.19200300.100.1.25</summary>
		public static readonly TByteArrayConst SB_CERT_OID_DOMAIN_COMPONENT = new TByteArrayConst(new byte[] { 0x09, 0x92, 0x26, 0x89, 0x93, 0xF2, 0x2C, 0x64, 0x01, 0x19 });
		/// <summary>1.2.840.113549.1.9.1</summary>
		public static readonly TByteArrayConst SB_CERT_OID_EMAIL = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x01 });
		/// <summary>2.5.29.37</summary>
		public static readonly TByteArrayConst SB_CERT_OID_EXTENDED_KEY_USAGE = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x25 });
		/// <summary>2.5.4.42</summary>
		public static readonly TByteArrayConst SB_CERT_OID_GIVEN_NAME = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x2A });
		/// <summary>2.5.4.43</summary>
		public static readonly TByteArrayConst SB_CERT_OID_INITIALS = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x2B });
		/// <summary>2.5.29.18</summary>
		public static readonly TByteArrayConst SB_CERT_OID_ISSUER_ALTERNATIVE_NAME = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x12 });
		/// <summary>2.5.29.15</summary>
		public static readonly TByteArrayConst SB_CERT_OID_KEY_USAGE = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x0F });
		/// <summary>2.5.4.7</summary>
		public static readonly TByteArrayConst SB_CERT_OID_LOCALITY = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x07 });
		/// <summary>2.5.4.41</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NAME = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x29 });
		/// <summary>2.5.29.30</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NAME_CONSTRAINTS = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x1E });
		/// <summary>2.16.840.1.113730.1.2</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_BASE_URL = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x02 });
		/// <summary>2.16.840.1.113730.1.8</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_CA_POLICY = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x08 });
		/// <summary>2.16.840.1.113730.1.4</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_CA_REVOKE_URL = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x04 });
		/// <summary>2.16.840.1.113730.1.13</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_COMMENT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x0D });
		/// <summary>2.16.840.1.113730.1.7</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_RENEWAL_URL = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x07 });
		/// <summary>2.16.840.1.113730.1.3</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_REVOKE_URL = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x03 });
		/// <summary>2.16.840.1.113730.1.12</summary>
		public static readonly TByteArrayConst SB_CERT_OID_NETSCAPE_SERVER_NAME = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x86, 0xF8, 0x42, 0x01, 0x0C });
		/// <summary>1.3.6.1.5.5.7.48.1.5</summary>
		public static readonly TByteArrayConst SB_CERT_OID_OCSP_NO_CHECK = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x05 });
		/// <summary>2.5.4.10</summary>
		public static readonly TByteArrayConst SB_CERT_OID_ORGANIZATION = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x0A });
		/// <summary>2.5.4.11</summary>
		public static readonly TByteArrayConst SB_CERT_OID_ORGANIZATION_UNIT = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x0B });
		/// <summary>1.3.6.1.5.5.7.8.3</summary>
		public static readonly TByteArrayConst SB_CERT_OID_PERMANENT_IDENTIFIER = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x08, 0x03 });
		/// <summary>2.5.29.36</summary>
		public static readonly TByteArrayConst SB_CERT_OID_POLICY_CONSTRAINTS = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x24 });
		/// <summary>2.5.29.33</summary>
		public static readonly TByteArrayConst SB_CERT_OID_POLICY_MAPPINGS = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x21 });
		/// <summary>2.5.4.17</summary>
		public static readonly TByteArrayConst SB_CERT_OID_POSTAL_CODE = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x11 });
		/// <summary>2.5.29.16</summary>
		public static readonly TByteArrayConst SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x10 });
		/// <summary>0.4.0.1862.1.1</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_COMPLIANCE = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x01 });
		/// <summary>0.4.0.1862.1.7</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_LEGISLATION = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x07 });
		/// <summary>0.4.0.1862.1.2</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_LIMITVALUE = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x02 });
		/// <summary>0.4.0.1862.1.5</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_PDS = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x05 });
		/// <summary>0.4.0.1862.1.3</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_RETENTIONPERIOD = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x03 });
		/// <summary>0.4.0.1862.1.4</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_SSCD = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x04 });
		/// <summary>2.25.7947894283884485943209728504012186961.1.1</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_TR_CONFORMITY = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x01, 0x01 });
		/// <summary>0.4.0.1862.1.6</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QS_TYPE = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8E, 0x46, 0x01, 0x06 });
		/// <summary>1.3.6.1.5.5.7.1.3</summary>
		public static readonly TByteArrayConst SB_CERT_OID_QUALIFIED_STATEMENTS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x01, 0x03 });
		/// <summary>2.5.4.5</summary>
		public static readonly TByteArrayConst SB_CERT_OID_SERIAL_NUMBER = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x05 });
		/// <summary>2.5.4.8</summary>
		public static readonly TByteArrayConst SB_CERT_OID_STATE_OR_PROVINCE = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x08 });
		/// <summary>2.5.4.9</summary>
		public static readonly TByteArrayConst SB_CERT_OID_STREET_ADDRESS = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x09 });
		/// <summary>2.5.29.17</summary>
		public static readonly TByteArrayConst SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x11 });
		/// <summary>2.5.29.9</summary>
		public static readonly TByteArrayConst SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x09 });
		/// <summary>2.5.29.14</summary>
		public static readonly TByteArrayConst SB_CERT_OID_SUBJECT_KEY_IDENTIFIER = new TByteArrayConst(new byte[] { 0x55, 0x1D, 0x0E });
		/// <summary>2.5.4.4</summary>
		public static readonly TByteArrayConst SB_CERT_OID_SURNAME = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x04 });
		/// <summary>2.5.4.12</summary>
		public static readonly TByteArrayConst SB_CERT_OID_TITLE = new TByteArrayConst(new byte[] { 0x55, 0x04, 0x0C });
		/// <summary>0.9.2342.19200300.100.1.1</summary>
		public static readonly TByteArrayConst SB_CERT_OID_USER_ID = new TByteArrayConst(new byte[] { 0x09, 0x92, 0x26, 0x89, 0x93, 0xF2, 0x2C, 0x64, 0x01, 0x01 });
		/// <summary>1.3.6.1.5.5.7.7.8</summary>
		public static readonly TByteArrayConst SB_CMC_OID_ADD_EXTENSIONS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x08 });
		/// <summary>1.3.6.1.5.5.7.7.27</summary>
		public static readonly TByteArrayConst SB_CMC_OID_AUTH_DATA = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x1B });
		/// <summary>1.3.6.1.5.5.7.7.28</summary>
		public static readonly TByteArrayConst SB_CMC_OID_BATCH_REQUESTS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x1C });
		/// <summary>1.3.6.1.5.5.7.7.29</summary>
		public static readonly TByteArrayConst SB_CMC_OID_BATCH_RESPONSES = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x1D });
		/// <summary>1.3.6.1.5.5.7.7.24</summary>
		public static readonly TByteArrayConst SB_CMC_OID_CONFIRM_CERT_ACCEPTANCE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x18 });
		/// <summary>1.3.6.1.5.5.7.7.32</summary>
		public static readonly TByteArrayConst SB_CMC_OID_CONTROL_PROCESSED = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x20 });
		/// <summary>1.3.6.1.5.5.7.7.4</summary>
		public static readonly TByteArrayConst SB_CMC_OID_DATA_RETURN = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x04 });
		/// <summary>1.3.6.1.5.5.7.7.10</summary>
		public static readonly TByteArrayConst SB_CMC_OID_DECRYPTED_POP = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x0A });
		/// <summary>1.3.6.1.5.5.7.7.9</summary>
		public static readonly TByteArrayConst SB_CMC_OID_ENCRYPTED_POP = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x09 });
		/// <summary>1.3.6.1.5.5.7.7.15</summary>
		public static readonly TByteArrayConst SB_CMC_OID_GET_CERT = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x0F });
		/// <summary>1.3.6.1.5.5.7.7.16</summary>
		public static readonly TByteArrayConst SB_CMC_OID_GET_CRL = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x10 });
		/// <summary>1.3.6.1.5.5.7.7.2</summary>
		public static readonly TByteArrayConst SB_CMC_OID_IDENTIFICATION = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x02 });
		/// <summary>1.3.6.1.5.5.7.7.3</summary>
		public static readonly TByteArrayConst SB_CMC_OID_IDENTITY_PROOF = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x03 });
		/// <summary>1.3.6.1.5.5.7.7.34</summary>
		public static readonly TByteArrayConst SB_CMC_OID_IDENTITY_PROOF_V2 = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x22 });
		/// <summary>1.3.6.1.5.5.7.7.11</summary>
		public static readonly TByteArrayConst SB_CMC_OID_LRA_POP_WITNESS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x0B });
		/// <summary>1.3.6.1.5.5.7.7.31</summary>
		public static readonly TByteArrayConst SB_CMC_OID_MOD_CERT_TEMPLATE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x1F });
		/// <summary>1.3.6.1.5.5.7.12.3</summary>
		public static readonly TByteArrayConst SB_CMC_OID_PKI_RESPONSE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x0C, 0x03 });
		/// <summary>1.3.6.1.5.5.7.7.22</summary>
		public static readonly TByteArrayConst SB_CMC_OID_POP_LINK_RANDOM = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x16 });
		/// <summary>1.3.6.1.5.5.7.7.23</summary>
		public static readonly TByteArrayConst SB_CMC_OID_POP_LINK_WITNESS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x17 });
		/// <summary>1.3.6.1.5.5.7.7.33</summary>
		public static readonly TByteArrayConst SB_CMC_OID_POP_LINK_WITNESS_V2 = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x21 });
		/// <summary>1.3.6.1.5.5.7.7.30</summary>
		public static readonly TByteArrayConst SB_CMC_OID_PUBLISH_CERT = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x1E });
		/// <summary>1.3.6.1.5.5.7.7.21</summary>
		public static readonly TByteArrayConst SB_CMC_OID_QUERY_PENDING = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x15 });
		/// <summary>1.3.6.1.5.5.7.7.7</summary>
		public static readonly TByteArrayConst SB_CMC_OID_RECIPIENT_NONCE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x07 });
		/// <summary>1.3.6.1.5.5.7.7.18</summary>
		public static readonly TByteArrayConst SB_CMC_OID_REG_INFO = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x12 });
		/// <summary>1.3.6.1.5.5.7.7.19</summary>
		public static readonly TByteArrayConst SB_CMC_OID_RESPONSE_INFO = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x13 });
		/// <summary>1.3.6.1.5.5.7.7.17</summary>
		public static readonly TByteArrayConst SB_CMC_OID_REVOKE_REQUEST = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x11 });
		/// <summary>1.3.6.1.5.5.7.7.6</summary>
		public static readonly TByteArrayConst SB_CMC_OID_SENDER_NONCE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x06 });
		/// <summary>1.3.6.1.5.5.7.7.1</summary>
		public static readonly TByteArrayConst SB_CMC_OID_STATUS_INFO = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x01 });
		/// <summary>1.3.6.1.5.5.7.7.25</summary>
		public static readonly TByteArrayConst SB_CMC_OID_STATUS_INFO_V2 = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x19 });
		/// <summary>1.3.6.1.5.5.7.7.5</summary>
		public static readonly TByteArrayConst SB_CMC_OID_TRANSACTION_ID = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x05 });
		/// <summary>1.3.6.1.5.5.7.7.26</summary>
		public static readonly TByteArrayConst SB_CMC_OID_TRUSTED_ANCHORS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x07, 0x1A });
		/// <summary>1.3.6.1.5.5.7.48.2</summary>
		public static readonly TByteArrayConst SB_OID_ACCESS_METHOD_CAISSUER = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x02 });
		/// <summary>1.3.6.1.5.5.7.48.1</summary>
		public static readonly TByteArrayConst SB_OID_ACCESS_METHOD_OCSP = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01 });
		/// <summary>2.16.840.1.101.3.4.1.2</summary>
		public static readonly TByteArrayConst SB_OID_AES128_CBC = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x02 });
		/// <summary>2.16.840.1.101.3.4.1.6</summary>
		public static readonly TByteArrayConst SB_OID_AES128_GCM = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x06 });
		/// <summary>2.16.840.1.101.3.4.1.22</summary>
		public static readonly TByteArrayConst SB_OID_AES192_CBC = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x16 });
		/// <summary>2.16.840.1.101.3.4.1.26</summary>
		public static readonly TByteArrayConst SB_OID_AES192_GCM = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x1A });
		/// <summary>2.16.840.1.101.3.4.1.42</summary>
		public static readonly TByteArrayConst SB_OID_AES256_CBC = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x2A });
		/// <summary>2.16.840.1.101.3.4.1.46</summary>
		public static readonly TByteArrayConst SB_OID_AES256_GCM = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x2E });
		/// <summary>1.2.840.113549.1.9.16.2.27</summary>
		public static readonly TByteArrayConst SB_OID_ARCHIVETIMESTAMP = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x1B });
		/// <summary>1.2.840.113549.1.9.16.2.48</summary>
		public static readonly TByteArrayConst SB_OID_ARCHIVETIMESTAMP2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x30 });
		/// <summary>0.4.0.1733.2.4</summary>
		public static readonly TByteArrayConst SB_OID_ARCHIVETIMESTAMP3 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8D, 0x45, 0x02, 0x04 });
		/// <summary>0.4.0.1733.2.5</summary>
		public static readonly TByteArrayConst SB_OID_ATSHASHINDEX = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8D, 0x45, 0x02, 0x05 });
		/// <summary>0.4.0.19122.1.5</summary>
		public static readonly TByteArrayConst SB_OID_ATSHASHINDEXV2 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x05 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.5</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2B_160_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x05 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.6</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2B_256_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x06 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.7</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2B_384_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x07 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.8</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2B_512_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x08 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.1</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2S_128_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x01 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.2</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2S_160_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x02 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.3</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2S_224_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x03 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.4</summary>
		public static readonly TByteArrayConst SB_OID_BLAKE2S_256_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x04 });
		/// <summary>1.3.6.1.4.1.3029.1.2</summary>
		public static readonly TByteArrayConst SB_OID_BLOWFISH_CBC = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x97, 0x55, 0x01, 0x02 });
		/// <summary>1.2.392.200011.61.1.1.1.2</summary>
		public static readonly TByteArrayConst SB_OID_CAMELLIA128_CBC = new TByteArrayConst(new byte[] { 0x2A, 0x83, 0x08, 0x8C, 0x9A, 0x4B, 0x3D, 0x01, 0x01, 0x01, 0x02 });
		/// <summary>1.2.392.200011.61.1.1.1.3</summary>
		public static readonly TByteArrayConst SB_OID_CAMELLIA192_CBC = new TByteArrayConst(new byte[] { 0x2A, 0x83, 0x08, 0x8C, 0x9A, 0x4B, 0x3D, 0x01, 0x01, 0x01, 0x03 });
		/// <summary>1.2.392.200011.61.1.1.1.4</summary>
		public static readonly TByteArrayConst SB_OID_CAMELLIA256_CBC = new TByteArrayConst(new byte[] { 0x2A, 0x83, 0x08, 0x8C, 0x9A, 0x4B, 0x3D, 0x01, 0x01, 0x01, 0x04 });
		/// <summary>1.2.840.113533.7.66.10</summary>
		public static readonly TByteArrayConst SB_OID_CAST5_CBC = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF6, 0x7D, 0x07, 0x42, 0x0A });
		/// <summary>1.2.840.113549.1.9.16.2.26</summary>
		public static readonly TByteArrayConst SB_OID_CERTCRLTIMESTAMP = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x1A });
		/// <summary>1.2.840.113549.1.9.16.2.21</summary>
		public static readonly TByteArrayConst SB_OID_CERTIFICATE_REFS = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x15 });
		/// <summary>1.2.840.113549.1.9.16.2.23</summary>
		public static readonly TByteArrayConst SB_OID_CERTIFICATE_VALUES = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x17 });
		/// <summary>1.2.840.113549.1.9.14</summary>
		public static readonly TByteArrayConst SB_OID_CERT_EXTENSIONS = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x0E });
		/// <summary>1.3.6.1.4.1.311.2.1.14</summary>
		public static readonly TByteArrayConst SB_OID_CERT_EXTENSIONS_MS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x0E });
		/// <summary>1.3.6.1.4.1.311.10.11.20</summary>
		public static readonly TByteArrayConst SB_OID_CERT_KEY_IDENTIFIER_PROP_ID = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x0A, 0x0B, 0x14 });
		/// <summary>1.3.6.1.4.1.311.10.11.29</summary>
		public static readonly TByteArrayConst SB_OID_CERT_SUBJECT_NAME_MD5_HASH_PROP_ID = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x0A, 0x0B, 0x1D });
		/// <summary>2.25.7947894283884485943209728504012186961.3.12</summary>
		public static readonly TByteArrayConst SB_OID_CHACHA20_MIVAZO = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x0C });
		/// <summary>1.3.6.1.5.5.7.3.2</summary>
		public static readonly TByteArrayConst SB_OID_CLIENT_AUTH = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x02 });
		/// <summary>1.3.6.1.5.5.7.3.3</summary>
		public static readonly TByteArrayConst SB_OID_CODE_SIGNING = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x03 });
		/// <summary>1.2.840.113549.1.9.16.2.16</summary>
		public static readonly TByteArrayConst SB_OID_COMMITMENT_TYPE = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x10 });
		/// <summary>1.2.840.113549.1.9.16.2.4</summary>
		public static readonly TByteArrayConst SB_OID_CONTENT_HINTS = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x04 });
		/// <summary>1.2.840.113549.1.9.16.2.7</summary>
		public static readonly TByteArrayConst SB_OID_CONTENT_IDENTIFIER = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x07 });
		/// <summary>1.2.840.113549.1.9.16.2.10</summary>
		public static readonly TByteArrayConst SB_OID_CONTENT_REFERENCE = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x0A });
		/// <summary>1.2.840.113549.1.9.16.2.20</summary>
		public static readonly TByteArrayConst SB_OID_CONTENT_TIMESTAMP = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x14 });
		/// <summary>1.2.840.113549.1.9.3</summary>
		public static readonly TByteArrayConst SB_OID_CONTENT_TYPE = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x03 });
		/// <summary>1.2.840.113549.1.9.6</summary>
		public static readonly TByteArrayConst SB_OID_COUNTER_SIGNATURE = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x06 });
		/// <summary>1.2.840.113549.1.7.1</summary>
		public static readonly TByteArrayConst SB_OID_DATA = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 });
		/// <summary>1.3.14.3.2.7</summary>
		public static readonly TByteArrayConst SB_OID_DES_CBC = new TByteArrayConst(new byte[] { 0x2B, 0x0E, 0x03, 0x02, 0x07 });
		/// <summary>1.2.840.113549.3.7</summary>
		public static readonly TByteArrayConst SB_OID_DES_EDE3_CBC = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x07 });
		/// <summary>1.2.840.10046.2.1</summary>
		public static readonly TByteArrayConst SB_OID_DH = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3E, 0x02, 0x01 });
		/// <summary>1.2.840.10040.4.1</summary>
		public static readonly TByteArrayConst SB_OID_DSA = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x38, 0x04, 0x01 });
		/// <summary>1.3.14.3.2.12</summary>
		public static readonly TByteArrayConst SB_OID_DSA_ALT = new TByteArrayConst(new byte[] { 0x2B, 0x0E, 0x03, 0x02, 0x0C });
		/// <summary>2.25.7947894283884485943209728504012186961.2.9</summary>
		public static readonly TByteArrayConst SB_OID_DSA_BLAKE2S_224_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x09 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.10</summary>
		public static readonly TByteArrayConst SB_OID_DSA_BLAKE2S_256_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x0A });
		/// <summary>1.2.840.10040.4.3</summary>
		public static readonly TByteArrayConst SB_OID_DSA_SHA1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x38, 0x04, 0x03 });
		/// <summary>1.3.14.3.2.27</summary>
		public static readonly TByteArrayConst SB_OID_DSA_SHA1_ALT = new TByteArrayConst(new byte[] { 0x2B, 0x0E, 0x03, 0x02, 0x1B });
		/// <summary>2.16.840.1.101.3.4.3.1</summary>
		public static readonly TByteArrayConst SB_OID_DSA_SHA224 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x01 });
		/// <summary>2.16.840.1.101.3.4.3.2</summary>
		public static readonly TByteArrayConst SB_OID_DSA_SHA256 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x02 });
		/// <summary>2.16.840.1.101.3.4.3.5</summary>
		public static readonly TByteArrayConst SB_OID_DSA_SHA3_224_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x05 });
		/// <summary>2.16.840.1.101.3.4.3.6</summary>
		public static readonly TByteArrayConst SB_OID_DSA_SHA3_256_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x06 });
		/// <summary>2.5.8.1.1</summary>
		public static readonly TByteArrayConst SB_OID_EA_RSA = new TByteArrayConst(new byte[] { 0x55, 0x08, 0x01, 0x01 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.15</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2B_160_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x0F });
		/// <summary>2.25.7947894283884485943209728504012186961.2.16</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2B_256_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x10 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.17</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2B_384_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x11 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.18</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2B_512_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x12 });
		/// <summary>2.25.7947894283884485943209728504012186961.2.11</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2S_128_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x0B });
		/// <summary>2.25.7947894283884485943209728504012186961.2.12</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2S_160_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x0C });
		/// <summary>2.25.7947894283884485943209728504012186961.2.13</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2S_224_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x0D });
		/// <summary>2.25.7947894283884485943209728504012186961.2.14</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_BLAKE2S_256_INT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x02, 0x0E });
		/// <summary>0.4.0.127.0.7.1.1.4.1.6</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_PLAIN_RIPEMD160 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x06 });
		/// <summary>0.4.0.127.0.7.1.1.4.1.1</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_PLAIN_SHA1 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x01 });
		/// <summary>0.4.0.127.0.7.1.1.4.1.2</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_PLAIN_SHA224 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x02 });
		/// <summary>0.4.0.127.0.7.1.1.4.1.3</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_PLAIN_SHA256 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x03 });
		/// <summary>0.4.0.127.0.7.1.1.4.1.4</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_PLAIN_SHA384 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x04 });
		/// <summary>0.4.0.127.0.7.1.1.4.1.5</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_PLAIN_SHA512 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x05 });
		/// <summary>1.2.840.10045.4.2</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_RECOMMENDED = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x02 });
		/// <summary>1.2.840.10045.4.1</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x01 });
		/// <summary>1.2.840.10045.4.3.1</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA224 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x01 });
		/// <summary>1.2.840.10045.4.3.2</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA256 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x02 });
		/// <summary>1.2.840.10045.4.3.3</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA384 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x03 });
		/// <summary>2.16.840.1.101.3.4.3.9</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA3_224_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x09 });
		/// <summary>2.16.840.1.101.3.4.3.10</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA3_256_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x0A });
		/// <summary>2.16.840.1.101.3.4.3.11</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA3_384_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x0B });
		/// <summary>2.16.840.1.101.3.4.3.12</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA3_512_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x0C });
		/// <summary>1.2.840.10045.4.3.4</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SHA512 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x04 });
		/// <summary>1.2.840.10045.4.3</summary>
		public static readonly TByteArrayConst SB_OID_ECDSA_SPECIFIED = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03 });
		/// <summary>1.3.36.3.3.2.8.1.1.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP160R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x01 });
		/// <summary>1.3.36.3.3.2.8.1.1.2</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP160T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x02 });
		/// <summary>1.3.36.3.3.2.8.1.1.3</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP192R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x03 });
		/// <summary>1.3.36.3.3.2.8.1.1.4</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP192T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x04 });
		/// <summary>1.3.36.3.3.2.8.1.1.5</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP224R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x05 });
		/// <summary>1.3.36.3.3.2.8.1.1.6</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP224T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x06 });
		/// <summary>1.3.36.3.3.2.8.1.1.7</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP256R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 });
		/// <summary>1.3.36.3.3.2.8.1.1.8</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP256T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x08 });
		/// <summary>1.3.36.3.3.2.8.1.1.9</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP320R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x09 });
		/// <summary>1.3.36.3.3.2.8.1.1.10</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP320T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0A });
		/// <summary>1.3.36.3.3.2.8.1.1.11</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP384R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0B });
		/// <summary>1.3.36.3.3.2.8.1.1.12</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP384T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0C });
		/// <summary>1.3.36.3.3.2.8.1.1.13</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP512R1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0D });
		/// <summary>1.3.36.3.3.2.8.1.1.14</summary>
		public static readonly TByteArrayConst SB_OID_EC_BRAINPOOLP512T1 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0E });
		/// <summary>1.2.840.10045.3.0.8</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2ONB191V4 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x08 });
		/// <summary>1.2.840.10045.3.0.9</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2ONB191V5 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x09 });
		/// <summary>1.2.840.10045.3.0.14</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2ONB239V4 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0E });
		/// <summary>1.2.840.10045.3.0.15</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2ONB239V5 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0F });
		/// <summary>1.2.840.10045.3.0.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB163V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x01 });
		/// <summary>1.2.840.10045.3.0.2</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB163V2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x02 });
		/// <summary>1.2.840.10045.3.0.3</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB163V3 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x03 });
		/// <summary>1.2.840.10045.3.0.4</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB176W1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x04 });
		/// <summary>1.2.840.10045.3.0.10</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB208W1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0A });
		/// <summary>1.2.840.10045.3.0.16</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB272W1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x10 });
		/// <summary>1.2.840.10045.3.0.17</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB304W1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x11 });
		/// <summary>1.2.840.10045.3.0.19</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2PNB368W1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x13 });
		/// <summary>1.2.840.10045.3.0.5</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB191V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x05 });
		/// <summary>1.2.840.10045.3.0.6</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB191V2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x06 });
		/// <summary>1.2.840.10045.3.0.7</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB191V3 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x07 });
		/// <summary>1.2.840.10045.3.0.11</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB239V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0B });
		/// <summary>1.2.840.10045.3.0.12</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB239V2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0C });
		/// <summary>1.2.840.10045.3.0.13</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB239V3 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0D });
		/// <summary>1.2.840.10045.3.0.18</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB359V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x12 });
		/// <summary>1.2.840.10045.3.0.20</summary>
		public static readonly TByteArrayConst SB_OID_EC_C2TNB431R1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x14 });
		/// <summary>1.3.101.110</summary>
		public static readonly TByteArrayConst SB_OID_EC_CURVE25519 = new TByteArrayConst(new byte[] { 0x2B, 0x65, 0x6E });
		/// <summary>1.3.6.1.4.1.3029.1.5.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_CURVE25519_PGP = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x97, 0x55, 0x01, 0x05, 0x01 });
		/// <summary>1.3.101.111</summary>
		public static readonly TByteArrayConst SB_OID_EC_CURVE448 = new TByteArrayConst(new byte[] { 0x2B, 0x65, 0x6F });
		/// <summary>1.2.643.2.2.35.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_GOST_CP_A = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x01 });
		/// <summary>1.2.643.2.2.35.2</summary>
		public static readonly TByteArrayConst SB_OID_EC_GOST_CP_B = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x02 });
		/// <summary>1.2.643.2.2.35.3</summary>
		public static readonly TByteArrayConst SB_OID_EC_GOST_CP_C = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x03 });
		/// <summary>1.2.643.2.2.35.0</summary>
		public static readonly TByteArrayConst SB_OID_EC_GOST_CP_TEST = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x00 });
		/// <summary>1.2.643.2.2.36.0</summary>
		public static readonly TByteArrayConst SB_OID_EC_GOST_CP_XCHA = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x24, 0x00 });
		/// <summary>1.2.643.2.2.36.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_GOST_CP_XCHB = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x24, 0x01 });
		/// <summary>1.2.840.10045.2.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_KEY = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x02, 0x01 });
		/// <summary>1.2.840.10045.3.1.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME192V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x01 });
		/// <summary>1.2.840.10045.3.1.2</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME192V2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x02 });
		/// <summary>1.2.840.10045.3.1.3</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME192V3 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x03 });
		/// <summary>1.2.840.10045.3.1.4</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME239V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x04 });
		/// <summary>1.2.840.10045.3.1.5</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME239V2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x05 });
		/// <summary>1.2.840.10045.3.1.6</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME239V3 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x06 });
		/// <summary>1.2.840.10045.3.1.7</summary>
		public static readonly TByteArrayConst SB_OID_EC_PRIME256V1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 });
		/// <summary>1.3.132.0.6</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP112R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x06 });
		/// <summary>1.3.132.0.7</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP112R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x07 });
		/// <summary>1.3.132.0.28</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP128R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1C });
		/// <summary>1.3.132.0.29</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP128R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1D });
		/// <summary>1.3.132.0.9</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP160K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x09 });
		/// <summary>1.3.132.0.8</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP160R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x08 });
		/// <summary>1.3.132.0.30</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP160R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1E });
		/// <summary>1.3.132.0.31</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP192K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1F });
		/// <summary>1.2.840.10045.3.1.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP192R1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x01 });
		/// <summary>1.3.132.0.32</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP224K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x20 });
		/// <summary>1.3.132.0.33</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP224R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x21 });
		/// <summary>1.3.132.0.10</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP256K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x0A });
		/// <summary>1.2.840.10045.3.1.7</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP256R1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 });
		/// <summary>1.3.132.0.34</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP384R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x22 });
		/// <summary>1.3.132.0.35</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECP521R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x23 });
		/// <summary>1.3.132.0.4</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT113R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x04 });
		/// <summary>1.3.132.0.5</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT113R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x05 });
		/// <summary>1.3.132.0.22</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT131R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x16 });
		/// <summary>1.3.132.0.23</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT131R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x17 });
		/// <summary>1.3.132.0.1</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT163K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x01 });
		/// <summary>1.3.132.0.2</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT163R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x02 });
		/// <summary>1.3.132.0.15</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT163R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x0F });
		/// <summary>1.3.132.0.24</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT193R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x18 });
		/// <summary>1.3.132.0.25</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT193R2 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x19 });
		/// <summary>1.3.132.0.26</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT233K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1A });
		/// <summary>1.3.132.0.27</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT233R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1B });
		/// <summary>1.3.132.0.3</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT239K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x03 });
		/// <summary>1.3.132.0.16</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT283K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x10 });
		/// <summary>1.3.132.0.17</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT283R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x11 });
		/// <summary>1.3.132.0.36</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT409K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x24 });
		/// <summary>1.3.132.0.37</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT409R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x25 });
		/// <summary>1.3.132.0.38</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT571K1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x26 });
		/// <summary>1.3.132.0.39</summary>
		public static readonly TByteArrayConst SB_OID_EC_SECT571R1 = new TByteArrayConst(new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x27 });
		/// <summary>1.3.101.112</summary>
		public static readonly TByteArrayConst SB_OID_EDDSA_ED25519 = new TByteArrayConst(new byte[] { 0x2B, 0x65, 0x70 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.5</summary>
		public static readonly TByteArrayConst SB_OID_EDDSA_ED25519_PH = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x05 });
		/// <summary>1.3.101.113</summary>
		public static readonly TByteArrayConst SB_OID_EDDSA_ED448 = new TByteArrayConst(new byte[] { 0x2B, 0x65, 0x71 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.6</summary>
		public static readonly TByteArrayConst SB_OID_EDDSA_ED448_PH = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x06 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.3</summary>
		public static readonly TByteArrayConst SB_OID_EDDSA_PUBLIC_KEY = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x03 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.4</summary>
		public static readonly TByteArrayConst SB_OID_EDDSA_SIGNATURE = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x04 });
		/// <summary>1.3.6.1.5.5.7.3.4</summary>
		public static readonly TByteArrayConst SB_OID_EMAIL_PROT = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x04 });
		/// <summary>1.2.840.113549.1.9.16.2.25</summary>
		public static readonly TByteArrayConst SB_OID_ESCTIMESTAMP = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x19 });
		/// <summary>1.2.840.10045.1.2.3.1</summary>
		public static readonly TByteArrayConst SB_OID_FLD_BASIS_N = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02, 0x03, 0x01 });
		/// <summary>1.2.840.10045.1.2.3.3</summary>
		public static readonly TByteArrayConst SB_OID_FLD_BASIS_P = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02, 0x03, 0x03 });
		/// <summary>1.2.840.10045.1.2.3.2</summary>
		public static readonly TByteArrayConst SB_OID_FLD_BASIS_T = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02, 0x03, 0x02 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.7</summary>
		public static readonly TByteArrayConst SB_OID_FLD_CUSTOM = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x07 });
		/// <summary>1.2.840.10045.1.2</summary>
		public static readonly TByteArrayConst SB_OID_FLD_TYPE_F2M = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02 });
		/// <summary>1.2.840.10045.1.1</summary>
		public static readonly TByteArrayConst SB_OID_FLD_TYPE_FP = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x01 });
		/// <summary>1.2.643.2.2.21</summary>
		public static readonly TByteArrayConst SB_OID_GOST_28147_1989 = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x15 });
		/// <summary>1.2.643.2.2.31.1</summary>
		public static readonly TByteArrayConst SB_OID_GOST_28147_1989_PARAM_CP_A = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x01 });
		/// <summary>1.2.643.2.2.31.2</summary>
		public static readonly TByteArrayConst SB_OID_GOST_28147_1989_PARAM_CP_B = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x02 });
		/// <summary>1.2.643.2.2.31.3</summary>
		public static readonly TByteArrayConst SB_OID_GOST_28147_1989_PARAM_CP_C = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x03 });
		/// <summary>1.2.643.2.2.31.4</summary>
		public static readonly TByteArrayConst SB_OID_GOST_28147_1989_PARAM_CP_D = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x04 });
		/// <summary>1.2.643.2.2.31.0</summary>
		public static readonly TByteArrayConst SB_OID_GOST_28147_1989_PARAM_CP_TEST = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x00 });
		/// <summary>1.2.643.2.2.20</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994 = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x14 });
		/// <summary>1.2.643.2.2.32.2</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_A = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x02 });
		/// <summary>1.2.643.2.2.32.3</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_B = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x03 });
		/// <summary>1.2.643.2.2.32.4</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_C = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x04 });
		/// <summary>1.2.643.2.2.32.5</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_D = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x05 });
		/// <summary>1.2.643.2.2.32.0</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_TEST = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x00 });
		/// <summary>1.2.643.2.2.33.1</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_XCHA = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x21, 0x01 });
		/// <summary>1.2.643.2.2.33.2</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_XCHB = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x21, 0x02 });
		/// <summary>1.2.643.2.2.33.3</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_1994_PARAM_CP_XCHC = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x21, 0x03 });
		/// <summary>1.2.643.2.2.19</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3410_2001 = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x13 });
		/// <summary>1.2.643.2.2.9</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3411_1994 = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x09 });
		/// <summary>1.2.643.2.2.30.1</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3411_1994_PARAM_CP = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1E, 0x01 });
		/// <summary>1.2.643.2.2.30.0</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3411_1994_PARAM_CP_TEST = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1E, 0x00 });
		/// <summary>1.2.643.2.2.4</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994 = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x04 });
		/// <summary>1.2.643.2.2.3</summary>
		public static readonly TByteArrayConst SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001 = new TByteArrayConst(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x03 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.2</summary>
		public static readonly TByteArrayConst SB_OID_IDENTITY = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x02 });
		/// <summary>1.3.6.1.5.5.7.2.1</summary>
		public static readonly TByteArrayConst SB_OID_ID_QT_CPS = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x02, 0x01 });
		/// <summary>1.3.6.1.5.5.7.2.2</summary>
		public static readonly TByteArrayConst SB_OID_ID_QT_UNOTICE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x02, 0x02 });
		/// <summary>1.3.6.1.5.2.3.4</summary>
		public static readonly TByteArrayConst SB_OID_KEY_PURPOSE_CLIENT_AUTH = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x02, 0x03, 0x04 });
		/// <summary>1.3.6.1.5.2.3.5</summary>
		public static readonly TByteArrayConst SB_OID_KEY_PURPOSE_KDC = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x02, 0x03, 0x05 });
		/// <summary>1.2.840.113549.2.2</summary>
		public static readonly TByteArrayConst SB_OID_MD2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x02 });
		/// <summary>1.2.840.113549.1.1.2</summary>
		public static readonly TByteArrayConst SB_OID_MD2_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x02 });
		/// <summary>1.2.840.113549.2.5</summary>
		public static readonly TByteArrayConst SB_OID_MD5 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x05 });
		/// <summary>1.2.840.113549.1.1.4</summary>
		public static readonly TByteArrayConst SB_OID_MD5_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x04 });
		/// <summary>1.2.840.113549.1.9.4</summary>
		public static readonly TByteArrayConst SB_OID_MESSAGE_DIGEST = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x04 });
		/// <summary>1.2.840.113549.1.1.8</summary>
		public static readonly TByteArrayConst SB_OID_MGF1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x08 });
		/// <summary>0.4.0.1733.2.1</summary>
		public static readonly TByteArrayConst SB_OID_MIME_TYPE = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x8D, 0x45, 0x02, 0x01 });
		/// <summary>1.2.840.113549.1.1.9</summary>
		public static readonly TByteArrayConst SB_OID_OAEP_SRC_SPECIFIED = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x09 });
		/// <summary>1.3.6.1.5.5.7.3.9</summary>
		public static readonly TByteArrayConst SB_OID_OCSP_SIGNING = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x09 });
		/// <summary>1.2.840.113549.1.5.12</summary>
		public static readonly TByteArrayConst SB_OID_PBKDF2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0C });
		/// <summary>1.2.840.113549.1.15.3.1</summary>
		public static readonly TByteArrayConst SB_OID_PKCS15 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0F, 0x03, 0x01 });
		/// <summary>1.2.840.113549.1.7.1</summary>
		public static readonly TByteArrayConst SB_OID_PKCS7_DATA = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 });
		/// <summary>1.2.840.113549.1.9.16.3.9</summary>
		public static readonly TByteArrayConst SB_OID_PWRI_KEK = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x03, 0x09 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.11</summary>
		public static readonly TByteArrayConst SB_OID_RABBIT = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x0B });
		/// <summary>1.2.840.113549.3.2</summary>
		public static readonly TByteArrayConst SB_OID_RC2_CBC = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x02 });
		/// <summary>1.2.840.113549.3.4</summary>
		public static readonly TByteArrayConst SB_OID_RC4 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x04 });
		/// <summary>1.2.840.113549.1.9.16.2.22</summary>
		public static readonly TByteArrayConst SB_OID_REVOCATION_REFS = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x16 });
		/// <summary>1.2.840.113549.1.9.16.2.24</summary>
		public static readonly TByteArrayConst SB_OID_REVOCATION_VALUES = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x18 });
		/// <summary>1.3.36.3.2.1</summary>
		public static readonly TByteArrayConst SB_OID_RIPEMD160 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x02, 0x01 });
		/// <summary>1.3.6.1.4.1.311.10.3.9</summary>
		public static readonly TByteArrayConst SB_OID_ROOT_LIST_SIGNER = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x0A, 0x03, 0x09 });
		/// <summary>1.2.840.113549.1.1.1</summary>
		public static readonly TByteArrayConst SB_OID_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 });
		/// <summary>1.2.840.113549.1.1.7</summary>
		public static readonly TByteArrayConst SB_OID_RSAOAEP = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x07 });
		/// <summary>1.2.840.113549.1.1.10</summary>
		public static readonly TByteArrayConst SB_OID_RSAPSS = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0A });
		/// <summary>1.3.36.3.3.1.2</summary>
		public static readonly TByteArrayConst SB_OID_RSASIGNATURE_RIPEMD160 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x01, 0x02 });
		/// <summary>1.3.36.3.4.3.2.2</summary>
		public static readonly TByteArrayConst SB_OID_RSASIGNATURE_RIPEMD160_ISO9796 = new TByteArrayConst(new byte[] { 0x2B, 0x24, 0x03, 0x04, 0x03, 0x02, 0x02 });
		/// <summary>1.2.840.113549.2.7</summary>
		public static readonly TByteArrayConst SB_OID_RSA_HMACSHA1 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x07 });
		/// <summary>1.2.410.200004.1.4</summary>
		public static readonly TByteArrayConst SB_OID_SEED = new TByteArrayConst(new byte[] { 0x2A, 0x83, 0x1A, 0x8C, 0x9A, 0x44, 0x01, 0x04 });
		/// <summary>1.3.6.1.5.5.7.3.1</summary>
		public static readonly TByteArrayConst SB_OID_SERVER_AUTH = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x01 });
		/// <summary>1.3.14.3.2.26</summary>
		public static readonly TByteArrayConst SB_OID_SHA1 = new TByteArrayConst(new byte[] { 0x2B, 0x0E, 0x03, 0x02, 0x1A });
		/// <summary>1.3.14.3.2.15</summary>
		public static readonly TByteArrayConst SB_OID_SHA1_RSA = new TByteArrayConst(new byte[] { 0x2B, 0x0E, 0x03, 0x02, 0x0F });
		/// <summary>1.2.840.113549.1.1.5</summary>
		public static readonly TByteArrayConst SB_OID_SHA1_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x05 });
		/// <summary>1.3.14.3.2.29</summary>
		public static readonly TByteArrayConst SB_OID_SHA1_RSAENCRYPTION2 = new TByteArrayConst(new byte[] { 0x2B, 0x0E, 0x03, 0x02, 0x1D });
		/// <summary>2.16.840.1.101.3.4.2.4</summary>
		public static readonly TByteArrayConst SB_OID_SHA224 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x04 });
		/// <summary>1.2.840.113549.1.1.14</summary>
		public static readonly TByteArrayConst SB_OID_SHA224_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0E });
		/// <summary>2.16.840.1.101.3.4.2.1</summary>
		public static readonly TByteArrayConst SB_OID_SHA256 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01 });
		/// <summary>1.2.840.113549.1.1.11</summary>
		public static readonly TByteArrayConst SB_OID_SHA256_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B });
		/// <summary>2.16.840.1.101.3.4.2.2</summary>
		public static readonly TByteArrayConst SB_OID_SHA384 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02 });
		/// <summary>1.2.840.113549.1.1.12</summary>
		public static readonly TByteArrayConst SB_OID_SHA384_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0C });
		/// <summary>2.16.840.1.101.3.4.2.7</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_224 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x07 });
		/// <summary>2.16.840.1.101.3.4.3.13</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_224_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x0D });
		/// <summary>2.16.840.1.101.3.4.2.8</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_256 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x08 });
		/// <summary>2.16.840.1.101.3.4.3.14</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_256_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x0E });
		/// <summary>2.16.840.1.101.3.4.2.9</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_384 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x09 });
		/// <summary>2.16.840.1.101.3.4.3.15</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_384_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x0F });
		/// <summary>2.16.840.1.101.3.4.2.10</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_512 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x0A });
		/// <summary>2.16.840.1.101.3.4.3.16</summary>
		public static readonly TByteArrayConst SB_OID_SHA3_512_RSAENCRYPTION_INT = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x03, 0x10 });
		/// <summary>2.16.840.1.101.3.4.2.3</summary>
		public static readonly TByteArrayConst SB_OID_SHA512 = new TByteArrayConst(new byte[] { 0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03 });
		/// <summary>1.2.840.113549.1.1.13</summary>
		public static readonly TByteArrayConst SB_OID_SHA512_RSAENCRYPTION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0D });
		/// <summary>1.2.840.113549.1.9.16.2.15</summary>
		public static readonly TByteArrayConst SB_OID_SIGNATURE_POLICY = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x0F });
		/// <summary>0.4.0.19122.1.3</summary>
		public static readonly TByteArrayConst SB_OID_SIGNATURE_POLICY_STORE = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x03 });
		/// <summary>1.2.840.113549.1.9.16.2.18</summary>
		public static readonly TByteArrayConst SB_OID_SIGNER_ATTRIBUTES = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x12 });
		/// <summary>0.4.0.19122.1.1</summary>
		public static readonly TByteArrayConst SB_OID_SIGNER_ATTRIBUTESV2 = new TByteArrayConst(new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x01 });
		/// <summary>1.2.840.113549.1.9.16.2.17</summary>
		public static readonly TByteArrayConst SB_OID_SIGNER_LOCATION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x11 });
		/// <summary>1.2.840.113549.1.9.16.2.12</summary>
		public static readonly TByteArrayConst SB_OID_SIGNING_CERTIFICATE = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x0C });
		/// <summary>1.2.840.113549.1.9.16.2.47</summary>
		public static readonly TByteArrayConst SB_OID_SIGNING_CERTIFICATEV2 = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x2F });
		/// <summary>1.2.840.113549.1.9.5</summary>
		public static readonly TByteArrayConst SB_OID_SIGNING_TIME = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x05 });
		/// <summary>1.3.6.1.4.1.311.20.2.2</summary>
		public static readonly TByteArrayConst SB_OID_SMART_CARD_LOGON = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x14, 0x02, 0x02 });
		/// <summary>1.2.840.113549.1.9.15</summary>
		public static readonly TByteArrayConst SB_OID_SMIME_CAPABILITIES = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x0F });
		/// <summary>1.3.6.1.4.1.311.2.1.22</summary>
		public static readonly TByteArrayConst SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x16 });
		/// <summary>1.3.6.1.4.1.311.2.1.4</summary>
		public static readonly TByteArrayConst SB_OID_SPC_INDIRECT_DATA = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x04 });
		/// <summary>1.3.6.1.4.1.311.2.1.21</summary>
		public static readonly TByteArrayConst SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x15 });
		/// <summary>1.3.6.1.4.1.311.2.4.1</summary>
		public static readonly TByteArrayConst SB_OID_SPC_NESTED_SIGNATURE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x04, 0x01 });
		/// <summary>1.3.6.1.4.1.311.2.1.15</summary>
		public static readonly TByteArrayConst SB_OID_SPC_PE_IMAGE_DATA = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x0F });
		/// <summary>1.3.6.1.4.1.311.3.3.1</summary>
		public static readonly TByteArrayConst SB_OID_SPC_RFC3161_TIMESTAMP = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x03, 0x03, 0x01 });
		/// <summary>1.3.6.1.4.1.311.2.1.12</summary>
		public static readonly TByteArrayConst SB_OID_SPC_SP_OPUS_INFO = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x0C });
		/// <summary>1.3.6.1.4.1.311.2.1.11</summary>
		public static readonly TByteArrayConst SB_OID_SPC_STATEMENT_TYPE = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x0B });
		/// <summary>1.3.6.1.4.1.311.3.2.1</summary>
		public static readonly TByteArrayConst SB_OID_SPC_TIMESTAMP_REQUEST = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x03, 0x02, 0x01 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.1</summary>
		public static readonly TByteArrayConst SB_OID_SSL3 = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x01 });
		/// <summary>1.2.840.113549.1.9.16.2.14</summary>
		public static readonly TByteArrayConst SB_OID_TIMESTAMP_TOKEN = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x0E });
		/// <summary>1.3.6.1.5.5.7.3.8</summary>
		public static readonly TByteArrayConst SB_OID_TIME_STAMPING = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x08 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.8</summary>
		public static readonly TByteArrayConst SB_OID_TWOFISH128_MIVAZO = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x08 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.9</summary>
		public static readonly TByteArrayConst SB_OID_TWOFISH192_MIVAZO = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x09 });
		/// <summary>2.25.7947894283884485943209728504012186961.3.10</summary>
		public static readonly TByteArrayConst SB_OID_TWOFISH256_MIVAZO = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x03, 0x0A });
		// Written for the encapsulated-key container (the OID it writes for an algorithm that has none): number 0 under the arc of the other MIVAZO algorithm OIDs; the number is not confirmed by any caller.
		public static readonly TByteArrayConst SB_OID_MIVAZO_ALGS_NULL = new TByteArrayConst(new byte[] { 0x69, 0x8B, 0xFA, 0xDA, 0xDC, 0xA8, 0xD2, 0xD2, 0x9A, 0xF9, 0xA1, 0x82, 0xEC, 0xBF, 0x8D, 0xFB, 0x9E, 0xCA, 0x51, 0x00 });
		#endregion
	}
}
