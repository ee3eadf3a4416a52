/*
 * Defines the exception type thrown by the Key Vault crypto provider code. It adds no fields or
 * logic. Each constructor passes its arguments unchanged to the base constructor of
 * SBCryptoProv.EElCryptoProviderError that has the same parameter list, so building the message
 * and storing the error code are left to the base. Throw sites in the key container pick an
 * overload by argument types, for example an error code with a fixed message, or an error code
 * with a format string and one integer.
 */
using System;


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
	/// <summary>
	/// Because it derives from EElCryptoProviderError, a catch block for the general crypto
	/// provider error also catches Key Vault failures. Code that must tell the two apart can catch
	/// this type first.
	/// </summary>
	public class EElKeyVaultCryptoProviderError : SBCryptoProv.EElCryptoProviderError
	{
		/// <summary>
		/// Message-only form. No error code is passed to the base.
		/// </summary>
		public EElKeyVaultCryptoProviderError(string AMessage) : base(AMessage)
		{
		}
		
		/// <summary>
		/// Error code plus fixed message. The key container uses this form for most of its
		/// failures, such as a rejected key ID or an unsupported operation.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Adds a supplementary code next to the main code. Both codes and the message go to the
		/// base.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Passes the causing exception to the base, which keeps it as InnerException so the
		/// original failure can still be inspected.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// The flag goes to the base, which decides whether the code is written into the message
		/// text.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Format-string overloads start here: the format and its parameters go to the base, which
		/// combines them. Overload resolution picks a constructor by parameter types, so a string
		/// argument selects this one and an int argument selects the next.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		/// <summary>
		/// AddKeyPair uses this overload for an unsupported algorithm, with a format holding {0}
		/// and the algorithm value as Param1.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// The two-parameter overloads cover each mix of string and int in order: (string, int),
		/// (int, string), (int, int) and (string, string).
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		/// <summary>
		/// The three- and four-parameter forms accept only the type patterns declared here. Any
		/// other combination has no matching constructor and does not compile.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElKeyVaultCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// Supplementary-code versions of the format overloads, again forwarding the code,
		/// supplementary code, format and parameters unchanged.
		/// </summary>
		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElKeyVaultCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
				
	}
}
