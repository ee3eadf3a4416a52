/*
 * Supplies the process-wide Key Vault crypto provider, creating it the first time it is asked for,
 * and a helper that widens an EC field value to a fixed byte length by right-aligning it in a
 * larger buffer. The provider is stored in the static G_KeyVaultCryptoProv field of the shared
 * __Global class, and that field is written only while the global lock is held.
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
		/// Double-checked creation of the single provider. The first test skips the lock once the
		/// instance exists, so later calls only read the field.
		/// </summary>
		public static TElKeyVaultCryptoProvider KeyVaultCryptoProvider()
		{
			if (G_KeyVaultCryptoProv == null)
			{
				SBUtils.Unit.AcquireGlobalLock();
				try
				{
				// Checked again under the lock, so two threads that both saw null do not each
				// create and register a provider.
				if (G_KeyVaultCryptoProv == null)
				{
					G_KeyVaultCryptoProv = new TElKeyVaultCryptoProvider();
					// The new instance is registered as a global object before the lock is
					// released.
					SBUtils.Unit.RegisterGlobalObject(G_KeyVaultCryptoProv, 110, null);
				}
				}
				finally
				{
					// The lock is released even if the constructor or the registration throws.
					SBUtils.Unit.ReleaseGlobalLock();
				}
			}

			return G_KeyVaultCryptoProv;
		}

		/// <summary>
		/// Returns a copy of Value when it already has Size bytes or more; a longer value is not
		/// truncated. Otherwise it allocates Size bytes and copies Value to the end of the buffer.
		/// Example: 30 bytes with Size 32 are copied to offset 2, and the first two bytes stay as
		/// SetLength left them.
		/// </summary>
		internal static byte[] ExtendECField(byte[] Value, int Size)
		{
			byte[] result;
			if (((Value) != null ? ((Value).Length) : 0) >= Size)
			{
				result = SBUtils.Unit.CloneArray(Value);
			}
			else
			{
				result = new byte[0];
				SBUtils.Unit.SetLength(ref result, Size);
				// A null Value counts as length 0, so nothing is copied and the offset equals
				// Size.
				SBUtils.Unit.SBMove(Value, 0, result, Size - ((Value) != null ? ((Value).Length) : 0), (Value) != null ? ((Value).Length) : 0);
			}
			return result;
		}
	}
}
