using System;

using SBArrayBuilder;
using SBASN1;
using SBASN1Tree;
using SBBinaryTreeUtils;
using SBConstants;
using SBCustomCertStorage;
using SBDateTime;
using SBEncoding;
using SBHTTPClient;
using SBHTTPServer;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBJSON;
using SBSimpleSSHClient;
using SBSimpleSSHCommon;
using SBSimpleSSHConstants;
using SBSimpleSSHKeyStorage;
using SBSimpleSSHServer;
using SBSimpleSSHUtils;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBStreams;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBUtils_SingleThreaded_Dummy;
using SBWinCertStorage;
using SBWinCertStorage_SingleThreaded;
using SBXMLDefs;
using SBXMLEnc;

namespace SBKeyVault
{
	///<summary>
	///<p>Constants of SBKeyVault.</p>
	///</summary>
	public class __Global
	{
		///<summary>
		///<p>Azure Cloud (default environment).</p>
		///</summary>
		public const TSBKeyVaultEnvironment vaultCloud = TSBKeyVaultEnvironment.vaultCloud;
		///<summary>
		///<p>China Cloud.</p>
		///</summary>
		public const TSBKeyVaultEnvironment vaultChinaCloud = TSBKeyVaultEnvironment.vaultChinaCloud;
		///<summary>
		///<p>US Government.</p>
		///</summary>
		public const TSBKeyVaultEnvironment vaultUSGoverment = TSBKeyVaultEnvironment.vaultUSGoverment;
		///<summary>
		///<p>German Cloud.</p>
		///</summary>
		public const TSBKeyVaultEnvironment vaultGermanCloud = TSBKeyVaultEnvironment.vaultGermanCloud;
		///<summary>
		///<p>Unknown key type. Used when returned key type is not supported by SBKeyVault.</p>
		///</summary>
		public const TSBKeyVaultKeyType vaultKeyUnknown = TSBKeyVaultKeyType.vaultKeyUnknown;
		///<summary>
		///<p>RSA key type.</p>
		///</summary>
		public const TSBKeyVaultKeyType vaultKeyRSA = TSBKeyVaultKeyType.vaultKeyRSA;
		///<summary>
		///<p>Elliptic curve key type.</p>
		///</summary>
		public const TSBKeyVaultKeyType vaultKeyEC = TSBKeyVaultKeyType.vaultKeyEC;
		///<summary>
		///<p>RSASSA–PKCS1–v1.5 using SHA-256.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultRS256 = TSBKeyVaultSignatureAlgorithm.vaultRS256;
		///<summary>
		///<p>RSASSA–PKCS1–v1.5 using SHA-384.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultRS384 = TSBKeyVaultSignatureAlgorithm.vaultRS384;
		///<summary>
		///<p>RSASSA–PKCS1–v1.5 using SHA-512.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultRS512 = TSBKeyVaultSignatureAlgorithm.vaultRS512;
		///<summary>
		///<p>RSASSA-PSS using SHA-256.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultPS256 = TSBKeyVaultSignatureAlgorithm.vaultPS256;
		///<summary>
		///<p>RSASSA-PSS using SHA-384.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultPS384 = TSBKeyVaultSignatureAlgorithm.vaultPS384;
		///<summary>
		///<p>RSASSA-PSS using SHA-512.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultPS512 = TSBKeyVaultSignatureAlgorithm.vaultPS512;
		///<summary>
		///<p>ECDSA using P-256 and SHA-256.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultES256 = TSBKeyVaultSignatureAlgorithm.vaultES256;
		///<summary>
		///<p>ECDSA using P-256K and SHA-256.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultES256K = TSBKeyVaultSignatureAlgorithm.vaultES256K;
		///<summary>
		///<p>ECDSA using P-384 and SHA-384.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultES384 = TSBKeyVaultSignatureAlgorithm.vaultES384;
		///<summary>
		///<p>ECDSA using P-521 and SHA-512.</p>
		///</summary>
		public const TSBKeyVaultSignatureAlgorithm vaultES512 = TSBKeyVaultSignatureAlgorithm.vaultES512;
		///<summary>
		///<p>RSAES-PKCS1-v1.5.</p>
		///</summary>
		public const TSBKeyVaultEncryptionAlgorithm vaultRSA1_5 = TSBKeyVaultEncryptionAlgorithm.vaultRSA1_5;
		///<summary>
		///<p>RSAES-OAEP using default SHA-1 and MGF-1 parameters.</p>
		///</summary>
		public const TSBKeyVaultEncryptionAlgorithm vaultRSA_OAEP = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP;
		///<summary>
		///<p>RSAES-OAEP using SHA-256 and MGF-1 with SHA-256 parameters.</p>
		///</summary>
		public const TSBKeyVaultEncryptionAlgorithm vaultRSA_OAEP_256 = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP_256;
		///<summary>
		///<p>Encrypt operation is allowed.</p>
		///</summary>
		public const int vaultEncrypt = 1;
		///<summary>
		///<p>Decrypt operation is allowed.</p>
		///</summary>
		public const int vaultDecrypt = 2;
		///<summary>
		///<p>Sign operation is allowed.</p>
		///</summary>
		public const int vaultSign = 4;
		///<summary>
		///<p>Verify operation is allowed.</p>
		///</summary>
		public const int vaultVerify = 8;
		///<summary>
		///<p>WrapKey operation is allowed.</p>
		///</summary>
		public const int vaultWrapKey = 16;
		///<summary>
		///<p>UnwrapKey operation is allowed.</p>
		///</summary>
		public const int vaultUnwrapKey = 32;
		///<summary>
		///<p>CRLSign operation is allowed.</p>
		///</summary>
		public const int vaultCRLSign = 1;
		///<summary>
		///<p>DataEncipherment operation is allowed.</p>
		///</summary>
		public const int vaultDataEncipherment = 2;
		///<summary>
		///<p>DecipherOnly is only usage allowed.</p>
		///</summary>
		public const int vaultDecipherOnly = 4;
		///<summary>
		///<p>DigitalSignature operation is allowed.</p>
		///</summary>
		public const int vaultDigitalSignature = 8;
		///<summary>
		///<p>EncipherOnly is only usage allowed.</p>
		///</summary>
		public const int vaultEncipherOnly = 16;
		///<summary>
		///<p>KeyAgreement operation is allowed.</p>
		///</summary>
		public const int vaultKeyAgreement = 32;
		///<summary>
		///<p>KeyCertSign is allowed operation.</p>
		///</summary>
		public const int vaultKeyCertSign = 64;
		///<summary>
		///<p>KeyEncipherment operation is allowed.</p>
		///</summary>
		public const int vaultKeyEncipherment = 128;
		///<summary>
		///<p>NonRepudiation operation is allowed.</p>
		///</summary>
		public const int vaultNonRepudiation = 256;
		///<summary>
		///<p>Base value for exceptions thrown by the SBKeyVault package.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_BASE = 28672;
		///<summary>
		///<p>Invalid parameter is passed to a method or property or specified in exception constructor.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_INVALID_PARAMETER = 28673;
		///<summary>
		///<p>Invalid state of the component.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_INVALID_STATE = 28674;
		///<summary>
		///<p>Authorization failed.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_AUTHORIZATION_FAILED = 28675;
		///<summary>
		///<p>Invalid response from the server.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_INVALID_RESPONSE = 28676;
		///<summary>
		///<p>Server error.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_SERVER_ERROR = 28677;
		///<summary>
		///<p>Generic error.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_OPERATION_FAILED = 28678;
		///<summary>
		///<p>Object is managed by Key Vault and cannot be changed.</p>
		///</summary>
		public const int SB_KEY_VAULT_ERROR_MANAGED = 28679;
		/// <summary>
		/// Placeholder text used when an error reply has no code.
		/// </summary>
		internal const string SServerErrorNoCode = "<no code>";
		///<summary>
		///<p>No error description specified in response.</p>
		///</summary>
		internal const string SServerErrorNoDesc = "<no description>";
		///<summary>
		///<p>SEmptyServerResponse = 'Empty server response received';.</p>
		///</summary>
		internal const string SEmptyServerResponse = "Empty server response received";
		///<summary>
		///<p>SInvalidDataFormat = 'Invalid received data format or JSON type';.</p>
		///</summary>
		internal const string SInvalidDataFormat = "Invalid received data format or JSON type";
		///<summary>
		///<p>SInvalidJsonStructure = 'JSON packet does not contains required fields';.</p>
		///</summary>
		internal const string SInvalidJsonStructure = "JSON packet does not contains required fields";
		///<summary>
		///<p>The object name cannot be empty.</p>
		///</summary>
		internal const string SObjectNameEmpty = "Object name cannot be empty";
		///<summary>
		///<p>The object name contains invalid character(s).</p>
		///</summary>
		internal const string SObjectNameInvalid = "Object name can contain only alphanumerics and dashes";
		///<summary>
		///<p>The vault is not connected.</p>
		///</summary>
		internal const string SVaultNotOpen = "Azure Key Vault is not connected";
		/// <summary>
		/// Message used when a connection is requested while the vault is already connected.
		/// </summary>
		internal const string SVaultAlreadyOpen = "Azure Key Vault already connected";
		/// <summary>
		/// Message used when authorization fails without any more specific cause.
		/// </summary>
		internal const string SVaultAuthorizationFailed = "Authorization failed due to an unknown error";
		///<summary>
		///<p>No transport component attached.</p>
		///</summary>
		internal const string SVaultNoTransport = "No transport component attached";
		///<summary>
		///<p>No ClientID is set.</p>
		///</summary>
		internal const string SVaultNoClientID = "ClientID is required";
		///<summary>
		///<p>SVaultNoClientSecret = 'ClientSecret is required';.</p>
		///</summary>
		internal const string SVaultNoClientSecret = "ClientSecret is required";
		///<summary>
		///<p>No vault name specified.</p>
		///</summary>
		internal const string SVaultNoName = "VaultName is required";
		///<summary>
		///<p>SVaultOperationFailed = 'Failed to perform operation due to unknown reason';.</p>
		///</summary>
		internal const string SVaultOperationFailed = "Failed to perform operation due to unknown reason";
		///<summary>
		///<p>SVaultUnsupportedEncryptionAlgorithm = 'Unsupported encryption algorithm';.</p>
		///</summary>
		internal const string SVaultUnsupportedEncryptionAlgorithm = "Unsupported encryption algorithm";
		///<summary>
		///<p>SVaultUnsupportedEnvironment = 'Unsupported environment specified';.</p>
		///</summary>
		internal const string SVaultUnsupportedEnvironment = "Unsupported environment specified";
		///<summary>
		///<p>SVaultUnsupportedKeyType = 'Unsupported key type';.</p>
		///</summary>
		internal const string SVaultUnsupportedKeyType = "Unsupported key type";
		///<summary>
		///<p>SVaultUnsupportedSignatureAlgorithm = 'Unsupported signature algorithm';.</p>
		///</summary>
		internal const string SVaultUnsupportedSignatureAlgorithm = "Unsupported signature algorithm";
		///<summary>
		///<p>SServerHttpErrorTemplate = 'Azure Key Vault server reports the following error: %d "%s"';.</p>
		///</summary>
		internal const string SServerHttpErrorTemplate = "Azure Key Vault server reports the following error: {0} \"{1}\"";
		///<summary>
		///<p>SServerErrorTemplate = 'Azure Key Vault server reports the following error: %d "%s"'#13#10'Code: %s'#13#10'Description: %s';.</p>
		///</summary>
		internal const string SServerErrorTemplate = "Azure Key Vault server reports the following error: {0} \"{1}\"\r\nCode: {2}\r\nDescription: {3}";
		///<summary>
		///<p>SInvalidContentType = 'Invalid content type received: %s; expected: "%s" or similar';.</p>
		///</summary>
		internal const string SInvalidContentType = "Invalid content type received: {0}; expected: \"{1}\" or similar";
		///<summary>
		///<p>SInvalidID = 'Invalid object ID "%s" - cannot extract its name';.</p>
		///</summary>
		internal const string SInvalidID = "Invalid object ID \"{0}\" - cannot extract its name";
		///<summary>
		///<p>SCannotUpdateUpdated = 'Cannot update the object "%s" already updated on the server; please refresh local data first';.</p>
		///</summary>
		internal const string SCannotUpdateUpdated = "Cannot update the object \"{0}\" already updated on the server; please refresh local data first";
		///<summary>
		///<p>SObjectManaged = 'Object "%s" is managed by Key Vault and no changes are allowed to the object';.</p>
		///</summary>
		internal const string SObjectManaged = "Object \"{0}\" is managed by Key Vault and no changes are allowed to the object";
		///<summary>
		///<p>SSecretAlreadyExists = 'Secret with name "%s" already exists';.</p>
		///</summary>
		internal const string SSecretAlreadyExists = "Secret with name \"{0}\" already exists";
		///<summary>
		///<p>SObjectNotExists = 'Object with name "%s" does not exist';.</p>
		///</summary>
		internal const string SObjectNotExists = "Object with name \"{0}\" does not exist";
		///<summary>
		///<p>SUnsupportedKeySize = 'Unsupported key size: %d bits. Supported key sizes are 2048, 3072 and 4096 bits';.</p>
		///</summary>
		internal const string SUnsupportedKeySize = "Unsupported key size: {0} bits. Supported key sizes are 2048, 3072 and 4096 bits";
		///<summary>
		///<p>SUnsupportedCurveName = 'Unsupported EC curve name: %s. Supported curves are P-256, P-256K, P-384 and P-521';.</p>
		///</summary>
		internal const string SUnsupportedCurveName = "Unsupported EC curve name: {0}. Supported curves are P-256, P-256K, P-384 and P-521";
		/// <summary>
		/// JSON field names used in request and response bodies. The names are case-sensitive and
		/// have to match the server's spelling exactly.
		/// </summary>
		internal const string CAlg = "alg";
		///<summary>
		///<p>CApplicationJson = 'application/json';.</p>
		///</summary>
		internal const string CApplicationJson = "application/json";
		///<summary>
		///<p>CApplicationPkcs12 = 'application/x-pkcs12';.</p>
		///</summary>
		internal const string CApplicationPkcs12 = "application/x-pkcs12";
		///<summary>
		///<p>CApplicationWwwFormUrlEncoded = 'application/x-www-form-urlencoded';.</p>
		///</summary>
		internal const string CApplicationWwwFormUrlEncoded = "application/x-www-form-urlencoded";
		internal const string CAttributes = "attributes";
		///<summary>
		///<p>CAuthorization = 'authorization';.</p>
		///</summary>
		internal const string CAuthorization = "authorization";
		/// <summary>
		/// The value of "kty" for elliptic-curve keys, as returned by KeyTypeToStr.
		/// </summary>
		internal const string CEc = "EC";
		internal const string CCer = "cer";
		internal const string CCertificateNotFound = "CertificateNotFound";
		internal const string CCode = "code";
		///<summary>
		///<p>CCommandPatch = 'PATCH';.</p>
		///</summary>
		internal const string CCommandPatch = "PATCH";
		internal const string CContentType = "contentType";
		internal const string CCreated = "created";
		internal const string CCrv = "crv";
		/// <summary>
		/// Single-letter key component names are declared as char, not string.
		/// </summary>
		internal const char CD = 'd';
		///<summary>
		///<p>CDigest = 'digest';.</p>
		///</summary>
		internal const string CDigest = "digest";
		internal const string CDp = "dp";
		///<summary>
		///<p>CDq = 'dq';.</p>
		///</summary>
		internal const string CDq = "dq";
		///<summary>
		///<p>CE = 'e';.</p>
		///</summary>
		internal const char CE = 'e';
		internal const string CEnabled = "enabled";
		///<summary>
		///<p>CError = 'error';.</p>
		///</summary>
		internal const string CError = "error";
		///<summary>
		///<p>; Used in SignatureAlgorithmToStr for ES256 algorithm.</p>
		///</summary>
		internal const string CEs256 = "ES256";
		///<summary>
		///<p>; Used in SignatureAlgorithmToStr for ES256K algorithm.</p>
		///</summary>
		internal const string CEs256K = "ES256K";
		///<summary>
		///<p>; Used in SignatureAlgorithmToStr for ES384 algorithm.</p>
		///</summary>
		internal const string CEs384 = "ES384";
		///<summary>
		///<p>; Used in SignatureAlgorithmToStr for ES512 algorithm.</p>
		///</summary>
		internal const string CEs512 = "ES512";
		/// <summary>
		/// The expiry attribute is sent as "exp", not "expires".
		/// </summary>
		internal const string CExpires = "exp";
		internal const string CExportable = "exportable";
		///<summary>
		///<p>; Used to search for Content-Type in the HTTP header.</p>
		///</summary>
		internal const string CHeaderContentType = "Content-Type";
		/// <summary>
		/// "id" holds the full object URL, which SplitRawId splits into name and version.
		/// </summary>
		internal const string CId = "id";
		internal const string CInnerError = "innererror";
		internal const string CKey = "key";
		///<summary>
		///<p>CKeyNotFound = 'KeyNotFound';.</p>
		///</summary>
		internal const string CKeyNotFound = "KeyNotFound";
		/// <summary>
		/// "key_ops" holds the array built by FormatOperations.
		/// </summary>
		internal const string CKeyOps = "key_ops";
		///<summary>
		///<p>CKeyProps = 'key_props';.</p>
		///</summary>
		internal const string CKeyProps = "key_props";
		internal const string CKeySize = "key_size";
		internal const string CKeyUsage = "key_usage";
		internal const string CKid = "kid";
		internal const string CKty = "kty";
		internal const string CManaged = "managed";
		internal const string CMessage = "message";
		///<summary>
		///<p>CN = 'n';.</p>
		///</summary>
		internal const char CN = 'n';
		internal const string CNextLink = "nextLink";
		/// <summary>
		/// The not-before attribute is sent as "nbf".
		/// </summary>
		internal const string CNotBefore = "nbf";
		///<summary>
		///<p>COpDecrypt = 'decrypt';.</p>
		///</summary>
		internal const string COpDecrypt = "decrypt";
		///<summary>
		///<p>COpEncrypt = 'encrypt';.</p>
		///</summary>
		internal const string COpEncrypt = "encrypt";
		///<summary>
		///<p>COpSign = 'sign';.</p>
		///</summary>
		internal const string COpSign = "sign";
		///<summary>
		///<p>COpUnwrapKey = 'unwrapKey';.</p>
		///</summary>
		internal const string COpUnwrapKey = "unwrapKey";
		///<summary>
		///<p>COpVerify = 'verify';.</p>
		///</summary>
		internal const string COpVerify = "verify";
		///<summary>
		///<p>COpWrapKey = 'wrapKey';.</p>
		///</summary>
		internal const string COpWrapKey = "wrapKey";
		///<summary>
		///<p>CP = 'p';.</p>
		///</summary>
		internal const char CP = 'p';
		/// <summary>
		/// Curve names allowed by the server. SUnsupportedCurveName lists the same four.
		/// </summary>
		internal const string CP256 = "P-256";
		///<summary>
		///<p>CP256K = 'P-256K';.</p>
		///</summary>
		internal const string CP256K = "P-256K";
		///<summary>
		///<p>CP384 = 'P-384';.</p>
		///</summary>
		internal const string CP384 = "P-384";
		///<summary>
		///<p>CP521 = 'P-521';.</p>
		///</summary>
		internal const string CP521 = "P-521";
		/// <summary>
		/// Name of the certificate policy field.
		/// </summary>
		internal const string CPolicy = "policy";
		internal const string CPs256 = "PS256";
		internal const string CPs384 = "PS384";
		internal const string CPs512 = "PS512";
		internal const string CPwd = "pwd";
		///<summary>
		///<p>CQ = 'q';.</p>
		///</summary>
		internal const char CQ = 'q';
		///<summary>
		///<p>CQi = 'qi';.</p>
		///</summary>
		internal const string CQi = "qi";
		internal const string CResource = "resource";
		internal const string CReuseKey = "reuse_key";
		///<summary>
		///<p>CRs256 = 'RS256';.</p>
		///</summary>
		internal const string CRs256 = "RS256";
		///<summary>
		///<p>CRs384 = 'RS384';.</p>
		///</summary>
		internal const string CRs384 = "RS384";
		///<summary>
		///<p>CRs512 = 'RS512';.</p>
		///</summary>
		internal const string CRs512 = "RS512";
		internal const string CRsa = "RSA";
		///<summary>
		///<p>CRsa1_5 = 'RSA1_5';.</p>
		///</summary>
		internal const string CRsa1_5 = "RSA1_5";
		///<summary>
		///<p>CRsaOaep = 'RSA-OAEP';.</p>
		///</summary>
		internal const string CRsaOaep = "RSA-OAEP";
		///<summary>
		///<p>CRsaOaep256 = 'RSA-OAEP-256';.</p>
		///</summary>
		internal const string CRsaOaep256 = "RSA-OAEP-256";
		///<summary>
		///<p>CSecretNotFound = 'SecretNotFound';.</p>
		///</summary>
		internal const string CSecretNotFound = "SecretNotFound";
		internal const string CSecretProps = "secret_props";
		internal const string CUpdated = "updated";
		/// <summary>
		/// Key usage names carry bit values 1 to 256 in the same alphabetical order, for example
		/// cRLSign is 1 and nonRepudiation is 256. These bits overlap with the operation bits, so a
		/// usage mask and an operation mask must never be mixed.
		/// </summary>
		internal const string CUsageCRLSign = "cRLSign";
		internal const string CUsageDataEncipherment = "dataEncipherment";
		internal const string CUsageDecipherOnly = "decipherOnly";
		internal const string CUsageDigitalSignature = "digitalSignature";
		internal const string CUsageEncipherOnly = "encipherOnly";
		internal const string CUsageKeyAgreement = "keyAgreement";
		internal const string CUsageKeyCertSign = "keyCertSign";
		internal const string CUsageKeyEncipherment = "keyEncipherment";
		internal const string CUsageNonRepudiation = "nonRepudiation";
		internal const string CValue = "value";
		/// <summary>
		/// Header that carries the bearer challenge read by GetBearerParam.
		/// </summary>
		internal const string CWwwAuthenticate = "WWW-Authenticate";
		internal const char CX = 'x';
		internal const string CX509Props = "x509_props";
		internal const string CX5t = "x5t";
		///<summary>
		///<p>CY = 'y';.</p>
		///</summary>
		internal const char CY = 'y';
		/// <summary>
		/// Vault URLs are always formed with https.
		/// </summary>
		internal const string CKeyVaultProtocol = "https://";
		/// <summary>
		/// The API version is repeated in the two query strings below, so a change here has to be
		/// made in all three places.
		/// </summary>
		internal const string CKeyVaultApiVersion = "7.1";
		internal const string CKeyVaultApiVersionParam = "?api-version=7.1";
		internal const string CKeyVaultCertificatesUrlPath = "/certificates";
		internal const string CKeyVaultCreateUrlPath = "/create";
		internal const string CKeyVaultDecryptUrlPath = "/decrypt";
		internal const string CKeyVaultEncryptUrlPath = "/encrypt";
		///<summary>
		///<p>CKeyVaultImportUrlPath = '/import';.</p>
		///</summary>
		internal const string CKeyVaultImportUrlPath = "/import";
		///<summary>
		///<p>CKeyVaultKeysUrlPath = '/keys';.</p>
		///</summary>
		internal const string CKeyVaultKeysUrlPath = "/keys";
		///<summary>
		///<p>CKeyVaultSecretsUrlPath = '/secrets';.</p>
		///</summary>
		internal const string CKeyVaultSecretsUrlPath = "/secrets";
		///<summary>
		///<p>CKeyVaultSignUrlPath = '/sign';.</p>
		///</summary>
		internal const string CKeyVaultSignUrlPath = "/sign";
		///<summary>
		///<p>CKeyVaultVerifyUrlPath = '/verify';.</p>
		///</summary>
		internal const string CKeyVaultVerifyUrlPath = "/verify";
		/// <summary>
		/// A one-item key list request, used only to trigger the authorization challenge.
		/// </summary>
		internal const string CKeyVaultAuthUrlPathAndParams = "/keys?api-version=7.1&maxresults=1";
		/// <summary>
		/// {0} is replaced by the vault name, which IsNameValid limits to ASCII letters, digits and
		/// dashes.
		/// </summary>
		internal const string CKeyVaultCloudDomain = "{0}.vault.azure.net";
		internal const string CKeyVaultChinaCloudDomain = "{0}.vault.azure.cn";
		internal const string CKeyVaultUSGovermentDomain = "{0}.vault.usgovcloudapi.net";
		internal const string CKeyVaultGermanCloudDomain = "{0}.vault.microsoftazure.de";
		/// <summary>
		/// {0} is replaced by the authority taken from the bearer challenge.
		/// </summary>
		internal const string CKeyVaultAuthUrlTemplate = "{0}/oauth2/token";
	}

	/// <summary>
	/// Alias that exposes every constant in __Global under the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}

}
