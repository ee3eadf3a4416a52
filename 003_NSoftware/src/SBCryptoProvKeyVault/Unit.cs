/*
 * Holds the constants shared by the Key Vault provider code and the static field that stores the
 * single provider instance. The curve names are what GetECKeyCurve returns and what AddTempKey
 * records for EC keys. The remaining strings are content types, a message format and the vault
 * domain names of several clouds.
 */
using SBBase64;
using SBCrypto;
using SBConstants;
using SBASN1Tree;
using SBJWT;
using SBJSON;
using SBZStream;
using SBRSA;
using SBDSA;
using SBECC;
using SBPEM;
using SBPKCS8;
using SBPKCS11;
using SBPKCS12;
using SBPublicKeyCrt;
using SBPrivateKeyCrt;
using SBKDF;
using SBKDFIntf;
using SBECNamedCurves;
using SBAzureAD;
using SBHTTPSConnection;
using SBHTTPSConnectionIntf;
using SBHTTPSClient;
using SBSSH2KeyStorage;
using SBSSHTransport;
using SBSSHKeyStorageIntf;
using SBkrb5keytab;
using SBCustomCertStorage;
using SBStringList;
using SBCryptoProvUtils;
using SBStrUtils;
using SBUtils;
using SBKeyVaultUtils;
using SBRSAKeyXmlFormatUpgrade;
using SBDSAKeyXmlFormatUpgrade;
using SBECCKeyXmlFormatUpgrade;
using SBEd25519Ed448KeyXmlFormatUpgrade;
using SBSHA;
using SBMD;
using SBMath;
using SBHMAC;
using SBPasswordProcessing;
using SBAES;
using SBRandom;
using SBBlowfish;
using SBTDES;
using SBPBKDF2Base;
using SBPBKDF1;
using SBPBKDF2;
using SBOAEP;
using SBPSS;
using SBAsymmetricCrypto;
using SBKeyNoteSignatures;
using SBKeyNoteVerifier;
using SBKeyNoteManager;
using SBPGPUtils;
using SBPGPConsts;
using SBTripleDES;
using SBPKCS8BaseInfo;
using SBPFX;
using SBPKCS8Utils;
using SBCryptoProv;
using SBStringUtils;
using SBFieldArithmetics;
using SBDHKeyXmlFormatUpgrade;
using SBDSAUtils;
using SBECCConstants;
using SBECCrypto;
using SBPGPAntispam;
using SBFile;
using SBMIME;
using SBAlgorithmIdentifier;
using SBASN1;
using SBConstantHeap;
using SBConstants;
using SBDH;
using SBDHKeyCertAdapters;
using SBDynArray;
using SBECKeyXmlFormatUpgrade;
using SBEd25519Ed448KeyCertAdapters;
using SBError;
using SBKeyNote;
using SBPSSParams;
using SBPSSParamsProxy;
using SBPKIXAttrCertProxy;
using SBPGPCertStorage;
using SBPGPKeyStorage;
using SBPGPKR;
using SBPGPKRCommon;
using SBPGPKRCore;
using SBPGPKRFile;
using SBPGPSubprocess;
using SBPGPKeyring;
using SBPGPKeyringPGPKR;
using SBSHA3;
using SBSHAKE;
using SBPKIXAttrCert;
using SBCustomCertStorageProxy;
using SBWinCertStorage;
using SBPGPKey;
using SBPGPKeyringClasses;
using SBPGPMessageProcessing;
using SBPGPMessages;
using SBPGPMessagesCommon;
using SBPGPParserClasses;
using SBPGPSignatureInfo;
using SBX509;
using SBX509KeyStore;
using SBPGPKeyringIntf;
using SBTCPCustomClient;
using SBBlockCipher;
using SBBlockCipherIntf;
using SBAES128KeyWrap;
using SBCMSAAD;
using SBRDN;
using SBTSPIntf;
using SBX509Ext;
using SBX509ExtIntf;
using SBCRL;
using SBCustomCertStorageIntf;
using SBX509Common;
using SBSymmetricCrypto;
using SBCMSRecipientInfo;
using SBCMSCore;
using SBCMSCMSCore;
using SBCMSAttributes;
using SBCMSAuthDataMessage;
using SBStreams;
using SBODBCCertStorage;
using SBLDAPCertStorage;
using SBMSCertStorage;
using TTimer = System.Threading.Timer;

namespace SBCryptoProvKeyVault
{
	public partial class __Global
	{
		/// <summary>
		/// GetECKeyCurve returns one of these four names or an empty string, and AddObject later
		/// passes the name stored with a temp key to InternalImport.
		/// </summary>
		internal const string CP256 = "P-256";

		internal const string CP256K = "P-256K";

		internal const string CP384 = "P-384";

		internal const string CP521 = "P-521";

		/// <summary>
		/// Content-type strings for PEM and PKCS#12 data.
		/// </summary>
		internal const string CApplicationXPemFile = "application/x-pem-file";

		internal const string CApplicationXPkcs12 = "application/x-pkcs12";

		/// <summary>
		/// Message format whose {0} placeholder takes a method name.
		/// </summary>
		internal const string SMethodNotImplemented = "Method not implemented: {0}";

		/// <summary>
		/// Domain names of Key Vault endpoints in different clouds.
		/// </summary>
		internal const string CKeyVaultCloudDomain = "vault.azure.net";

		internal const string CKeyVaultChinaCloudDomain = "vault.azure.cn";

		internal const string CKeyVaultUSGovermentDomain = "vault.usgovcloudapi.net";

		internal const string CKeyVaultGermanCloudDomain = "vault.microsoftazure.de";

		/// <summary>
		/// Written only inside KeyVaultCryptoProvider while the global lock is held. That method
		/// reads it once without the lock and again under the lock.
		/// </summary>
		internal static TElKeyVaultCryptoProvider G_KeyVaultCryptoProv ;
	}

	/// <summary>
	/// Inherits __Global, so its static members can also be reached through the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}
}
