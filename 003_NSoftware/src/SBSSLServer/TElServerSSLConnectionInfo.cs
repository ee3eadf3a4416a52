/*
 * Describes a server connection once its protocol version and cipher suite are known. Initialize
 * looks the suite up in that version's table and fills in the algorithms, key sizes, and the AEAD
 * and forward-secrecy flags. GetKexBits supplies the key-exchange strength from the owning
 * TElSSLServer's parameters. Initialize2 adds the named EC curve, and Initialize3 then overwrites
 * key-exchange and signature details with values supplied by the caller; each variant calls the
 * earlier one first.
 */
using System;
using SBUtils;
using SBSSLCommon;
using SBSSLConstants;
using SBCustomCertStorage;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBConstants;
using SBX509;

namespace SBSSLServer
{
	public class TElServerSSLConnectionInfo : TElSSLConnectionInfo
	{
		
		/// <summary>
		/// Returns 0 for NULL and plain PSK, GetPubKeyBits for RSA and RSA-PSK, and the server's
		/// DH, EC or SRP parameter size for those families. Those last three count only when the
		/// owner is a TElSSLServer; with any other owner, or an algorithm not listed here, the
		/// result is 0.
		/// </summary>
		protected int GetKexBits()
		{
			
			TSBKeyExchangeAlgorithm kxalg = FKeyExchangeAlgorithm;
			int  Result;
			if ((kxalg == TSBKeyExchangeAlgorithm.kaNULL) || (kxalg == TSBKeyExchangeAlgorithm.kaPSK))
			{
				Result = 0;
			}
			else
			{
				kxalg = FKeyExchangeAlgorithm;

				if ((kxalg == TSBKeyExchangeAlgorithm.kaRSA) || (kxalg == TSBKeyExchangeAlgorithm.kaRSAPSK))
				{
					Result = GetPubKeyBits();
				}
				else
				{
					kxalg = FKeyExchangeAlgorithm;
					if
						(
						((kxalg == TSBKeyExchangeAlgorithm.kaDH) || (kxalg == TSBKeyExchangeAlgorithm.kaDHE) || (kxalg == TSBKeyExchangeAlgorithm.kaDHanon) || (kxalg == TSBKeyExchangeAlgorithm.kaDHEPSK))
						&& (FOwner is TElSSLServer)
						)
					{
						Result = ((TElSSLServer)FOwner).FDHParams.Bits;
					}
					else
					{
						kxalg = FKeyExchangeAlgorithm;
						if
							(
							((kxalg == TSBKeyExchangeAlgorithm.kaECDH_ECDSA) || (kxalg == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA) || (kxalg == TSBKeyExchangeAlgorithm.kaECDH_RSA) || (kxalg == TSBKeyExchangeAlgorithm.kaECDHE_RSA) || (kxalg == TSBKeyExchangeAlgorithm.kaECDH_anon) || (kxalg == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
							&& (FOwner is TElSSLServer)
							)
						{
							Result = ((TElSSLServer)FOwner).FECParams.Bits;
						}
						else
						{
							if
								(
								(FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaSRP) && (FOwner is TElSSLServer)
								)
							{
								Result = ((TElSSLServer)FOwner).FSRPParams.Bits;
							}
							else
							{
								Result = 0;
							}
						}
					}
				}
			}

			return Result;
		}
		
		public override void Initialize(short Version, short Ciphersuite, TElCustomCertStorage ServerChain, TElCustomCertStorage ClientChain, byte[] SessionID, bool ResumedSession)
		{
			
			int i  ;
			base.Initialize(Version, Ciphersuite, ServerChain, ClientChain, SessionID, ResumedSession);
			// Version 1 uses the SSL2 tables, version 2 the SSL3 tables, and 4, 8, 16 or 32 the
			// TLS1 tables. Any other version, or a suite missing from its table, leaves the fields
			// as base.Initialize set them.
			if (FVersion == 1)
			{
				if (__Global.SSL2Suites != null)
				{
					for (i = 0; i < __Global.SSL2Suites.Length; i++)
					{
						if (__Global.SSL2Suites[i] == FCiphersuite)
						{
							FEncryptionAlgorithm = __Global.SSL2SuitesEncryptions[i];
							// The SSL2 tables have no exchange, signature or digest columns, so
							// RSA, RSA and MD5 are fixed here and the key-exchange size equals the
							// public-key size.
							FKeyExchangeAlgorithm = TSBKeyExchangeAlgorithm.kaRSA;
							FSignatureAlgorithm = TSBSignatureAlgorithm.saRSA;
							FDigestAlgorithm = TSBDigestAlgorithm.daMD5;
							FExportable = __Global.SSL2SuitesExportables[i];
							FSymmetricKeyBits = GetSymKeyBitsByAlg(FEncryptionAlgorithm, FExportable);
							FPublicKeyBits = GetPubKeyBits();
							FKeyExchangeKeyBits = FPublicKeyBits;
							FSymmetricBlockSize = GetSymKeyBlockSizeByAlg(FEncryptionAlgorithm);
							FAEADCipher = false;
							FPFSCipher = false;
							break;
						} /* if */
					} /* for */
				} /* if */

			} /* if */
			else if (FVersion == 2)
			{
				if (__Global.SSL3Suites != null)
				{
					for (i = 0; i < __Global.SSL3Suites.Length; i++)
					{
						if (__Global.SSL3Suites[i] == FCiphersuite)
						{
							FEncryptionAlgorithm = __Global.SSL3SuitesEncryptions[i];
							FKeyExchangeAlgorithm = __Global.SSL3SuitesExchanges[i];
							FSignatureAlgorithm = __Global.SSL3SuitesSignatures[i];
							FDigestAlgorithm = __Global.SSL3SuitesDigests[i];
							FExportable = __Global.SSL3SuitesExportables[i];
							FSymmetricKeyBits = GetSymKeyBitsByAlg(FEncryptionAlgorithm, FExportable);
							FPublicKeyBits = GetPubKeyBits();
							// Must come after FKeyExchangeAlgorithm is read from the table,
							// because GetKexBits branches on it; calling it earlier would size the
							// previous algorithm.
							FKeyExchangeKeyBits = GetKexBits();
							FSymmetricBlockSize = GetSymKeyBlockSizeByAlg(FEncryptionAlgorithm);
							FAEADCipher = false;
							// Forward secrecy is flagged only for DHE, DHE-PSK and the three ECDHE
							// kinds; static DH and ECDH, anonymous exchanges and RSA are not
							// flagged.
							if ((FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHEPSK) || 
								(FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_RSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
								FPFSCipher = true;
							else
								FPFSCipher = false;
							break;
						} /* if */
					} /* for */
				} /* if */

			} /* if */
			else
			{
				if (((FVersion == 4) || (FVersion == 8) ||
					(FVersion == 16) || (FVersion == 32)) && (__Global.TLS1Suites != null))
				{
					for (i = 0; i < __Global.TLS1Suites.Length; i++)
					{
						if (__Global.TLS1Suites[i] == FCiphersuite)
						{
							FEncryptionAlgorithm = __Global.TLS1SuitesEncryptions[i];
							FKeyExchangeAlgorithm = __Global.TLS1SuitesExchanges[i];
							FSignatureAlgorithm = __Global.TLS1SuitesSignatures[i];
							FDigestAlgorithm = __Global.TLS1SuitesDigests[i];
							FExportable = __Global.TLS1SuitesExportables[i];
							FSymmetricKeyBits = GetSymKeyBitsByAlg(FEncryptionAlgorithm, FExportable);
							FPublicKeyBits = GetPubKeyBits();
							FKeyExchangeKeyBits = GetKexBits();
							FSymmetricBlockSize = GetSymKeyBlockSizeByAlg(FEncryptionAlgorithm);
							// Here AEAD comes from IsAEADCipher, whereas the SSL3 branch always
							// sets it to false.
							FAEADCipher = IsAEADCipher(FEncryptionAlgorithm);
							if ((FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHEPSK) ||
								(FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_RSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_PSK))
								FPFSCipher = true;
							else
								FPFSCipher = false;
							break;
						} /* if */
					} /* for */
				} /* if */
			} /* if */
		}
								
		public void Initialize2
		(
			short Version, 
			short Ciphersuite, 
			TElCustomCertStorage ServerChain, 
			TElCustomCertStorage ClientChain,
			byte[] SessionID, 
			bool ResumedSession, 
			int ECCurve
		)
		{
			
			Initialize(Version, Ciphersuite, ServerChain, ClientChain, SessionID, ResumedSession);
			// The curve is recorded only for EC key exchanges, and an ECCurve of 25088 leaves
			// FNamedECCurve untouched.
			if
				(
				(ECCurve != 25088) && 
				(
				(FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDH_ECDSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDH_RSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_RSA) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDH_anon) || (FKeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaECDHE_PSK)
				)
				)
			{
				FNamedECCurve = SBSSLCommon.__Global.GetTlsCurveByCurve(ECCurve);
			}
		}
		
		public void Initialize3
		(
			short Version, 
			short Ciphersuite, 
			TElCustomCertStorage ServerChain, 
			TElCustomCertStorage ClientChain,
			byte[] SessionID, 
			bool ResumedSession, 
			int ECCurve, 
			TSBKeyExchangeAlgorithm KexAlgorithm, 
			int KeyExchangeBits, 
			TSBSignatureAlgorithm SigAlgorithm, 
			int PubKeyBits
		)
		{
			
			Initialize2(Version, Ciphersuite, ServerChain, ClientChain, SessionID, ResumedSession, ECCurve);
			// The supplied values replace the table's key exchange, key-exchange bits, signature
			// algorithm and public-key size. FPFSCipher and FAEADCipher keep the values the table
			// lookup set.
			FKeyExchangeAlgorithm = KexAlgorithm;
			FKeyExchangeKeyBits = KeyExchangeBits;
			FSignatureAlgorithm = SigAlgorithm;
			FPublicKeyBits = PubKeyBits;
			// Applied again without the EC key-exchange test, so any ECCurve other than 25088 sets
			// the curve even when the supplied KexAlgorithm is not EC-based.
			if (ECCurve != 25088)
				FNamedECCurve = SBSSLCommon.__Global.GetTlsCurveByCurve(ECCurve);
		}
		
		public override void Reset()
		{
			
			base.Reset();
		}
		
		public TElServerSSLConnectionInfo(TElSSLClass Owner) : base(Owner)
		{
			
		}
	}
}
