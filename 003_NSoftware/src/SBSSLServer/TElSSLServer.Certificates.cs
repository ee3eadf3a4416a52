/*
 * Picks the configured server certificate or raw key that suits a negotiated key exchange and
 * signature algorithm, optionally limited to the client's SNI host names, and runs the server-side
 * RSA private-key operations with it. The Check* methods record their choice in FCertificateIndex
 * and copy matching key parameters into FDHParams, FDSSParams or FECParams. GetCertificateChain
 * then reads FCertificateIndex to build the chain from FCertStorage. SaveCertificateChain or
 * SaveCertificate store what was chosen in FLastChain. DecryptRSA and SignRSA compare
 * FCertificateIndex with FRemoteSigningParams.CertificateIndex to choose between a local key
 * operation and the FOnRemoteSign path.
 */
namespace SBSSLServer
{
	using SBAlgorithmIdentifier;
	using SBLists;
	using SBBaseClasses;
	using SBConstants;
	using SBCryptoProv;
	using SBCustomCertStorage;
	using SBCustomCrypto;
	using SBPublicKeyCrypto;
	using SBSSLCommon;
	using SBStrUtils;
	using SBUtils;
	using SBX509;
	using SBX509Ext;
	using System;
	using static SBStrUtils.__Global;
	using static SBUtils.__Global;
	using static SBBaseClasses.__Global;
	using static SBConstants.__Global;
	using static SBPunycode.__Global;
	
	public partial class TElSSLServer : TElSSLClass
	{
		/// <summary>
		/// Returns true as soon as any host-name entry of the SNI extension matches the
		/// certificate. Non-host-name entries and entries that are empty after trimming are
		/// skipped. If no entry qualifies, the result stays false.
		/// </summary>
		protected internal bool CertMatchesServerName(TElX509Certificate Cert, TElServerNameSSLExtension ServerName)
		{
			int i, j;
			bool bRes;
			string s;
			string sCertName;
			string sHostName;
			string sSANHostName;
			TElAlternativeNameExtension Ext;
			
			bRes = false;
			
			for (i = 0; i <= ServerName.Count - 1; i++)
			{
				if (ServerName[i].NameType != TSBSSLServerNameType.ntHostName) continue;
				if (string.IsNullOrEmpty(StringTrim(ServerName[i].Name))) continue;

				// Each name is tried in two forms: the ToASCII conversion of the trimmed name (not
				// lowercased), and the trimmed, lowercased name. For example, " Host.Test " is
				// tried as the ToASCII result and as "host.test".
				sHostName = ToASCII(StringTrim(ServerName[i].Name));
				s = StringTrim(ServerName[i].Name);
				sCertName = StringToLower(s);
				
				// Subject alternative names are searched only when bit 64 of Extensions.Included
				// is set. Otherwise the method goes straight to the common-name fallback.
				if ((Cert.Extensions.Included & 64) == 64)
				{
					Ext = Cert.Extensions.SubjectAlternativeName;
					if (Ext.Content.Count > 0)
					{
						j = 0;
						do
						{
							// FindNameByType searches from index j and returns the index of the
							// next DNS-name entry, or -1 when none remains. After a miss, j++
							// makes the next search start past the entry just tested, so the loop
							// ends when -1 comes back.
							j = Ext.Content.FindNameByType(TSBGeneralName.gnDNSName, j);
							if (j != - 1)
							{
								s = (Ext.Content[j].DNSName);
								sSANHostName = StringToLower(StringTrim(s));
								if (DomainNameMatchesCertSN(sCertName, sSANHostName, null) || DomainNameMatchesCertSN(sHostName, sSANHostName, null))
								{
									bRes = true;
									// This break leaves only the SAN do-while loop. With bRes set,
									// the common-name check is skipped and the outer loop stops at
									// the check below.
									break;
								}
								else
								    j++;
							}
						} while (!(j == - 1));
					}
				}
				
				// The subject common name is consulted only when no SAN DNS name matched this SNI
				// entry, including when the certificate has no SAN extension.
				if (!bRes)
				{
					s = Cert.SubjectName.CommonName;
					sSANHostName = StringToLower(StringTrim(s));
					
					bRes = DomainNameMatchesCertSN(sCertName, sSANHostName, null) || DomainNameMatchesCertSN(sHostName, sSANHostName, null);
				}

				if (bRes)
					break;
			}
			
			return bRes;
		}
		
		/// <summary>
		/// Chooses a certificate from FCertStorage for the suite described by KA and SA. It returns
		/// true and sets FCertificateIndex when one fits. Suites that need no certificate return
		/// true with FCertificateIndex set to -1.
		/// </summary>
		protected internal bool CheckForCertificatePresense(TSBKeyExchangeAlgorithm KA, TSBSignatureAlgorithm SA, TElServerNameSSLExtension NameExt)
		{
			int i;
			TElX509Certificate X509;
			int SavedIndex;
			
			bool result = true;
			// Anonymous and PSK key exchanges cannot carry client authentication, so they are
			// refused outright when FClientAuthentication is set.
			if (KA == TSBKeyExchangeAlgorithm.kaDHanon || KA == TSBKeyExchangeAlgorithm.kaPSK
				|| KA == TSBKeyExchangeAlgorithm.kaDHEPSK || KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK)
			{
				if (FClientAuthentication)
				{
					result = false;
					return result;
				}
			}
			// These exchanges need no server certificate. SRP counts as certificate-less only when
			// it is unsigned (saNull).
			if (KA == TSBKeyExchangeAlgorithm.kaDHanon || KA == TSBKeyExchangeAlgorithm.kaNULL
				|| KA == TSBKeyExchangeAlgorithm.kaPSK || KA == TSBKeyExchangeAlgorithm.kaECDH_anon
				|| KA == TSBKeyExchangeAlgorithm.kaDHEPSK || KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK ||
			    (KA == TSBKeyExchangeAlgorithm.kaSRP && SA == TSBSignatureAlgorithm.saNull))
			{
				result = true;
				FCertificateIndex = - 1;
				return result;
			}
			
			// With no storage, any suite that needs a certificate fails.
			if (FCertStorage == null)
			{
				result = false;
				return result;
			}
			result = false;
			SavedIndex = - 1;
			for (i = 0; i <= FCertStorage.Count - 1; i++)
			{
				X509 = FCertStorage[i];
				
				// A certificate without a private key is still usable if it is the one served by
				// remote signing (FRemoteSigningParams.CertificateIndex).
				if (!X509.PrivateKeyExists && FRemoteSigningParams.CertificateIndex != i)
				    continue;

				// Compatibility table keyed on CertAlgorithmId. Id 0 pairs with the RSA, RSAPSK,
				// DHE/ECDHE_RSA/SRP-with-saRSA and ECDHE_RSA exchanges, id 4 with saDSA (except
				// kaDH), and id 6 with kaDH. Id 21 pairs with the ECDSA exchanges when gil accepts
				// the certificate, and with kaECDH_RSA when gik does.
				result = (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 0 && (KA == TSBKeyExchangeAlgorithm.kaRSA || KA == TSBKeyExchangeAlgorithm.kaRSAPSK || (SA == TSBSignatureAlgorithm.saRSA && (KA == TSBKeyExchangeAlgorithm.kaDHE || KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA || KA == TSBKeyExchangeAlgorithm.kaSRP)))) ||
				    (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 4 && (SA == TSBSignatureAlgorithm.saDSA && !(KA == TSBKeyExchangeAlgorithm.kaDH))) ||
				    (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 6 && KA == TSBKeyExchangeAlgorithm.kaDH) ||
				    (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 21 &&
						(KA == TSBKeyExchangeAlgorithm.kaECDH_ECDSA || KA == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA) &&
						gil(X509)) || (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 21 &&
   					 (KA == TSBKeyExchangeAlgorithm.kaECDH_RSA)
   					 && gik(X509)) || (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 0 && KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA
							 && gik(X509));

				if (!result && SavedIndex != i)
				    continue;
				// When an SNI extension is given, an algorithm match is not enough: the
				// certificate must also match a requested host name.
				if (NameExt != null && !CertMatchesServerName(X509, NameExt))
				    continue;
				// FCertificateIndex is updated for every accepted certificate. The method returns
				// as soon as the certificate falls into one of the parameter branches below.
				// Otherwise the scan continues, and later candidates may overwrite the index.
				if (result || SavedIndex == i)
				{
					FCertificateIndex = i;
					if (KA == TSBKeyExchangeAlgorithm.kaDH && SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 6)
					{
						// Static DH, DSA and EC certificates need their key parameters for the key
						// exchange, so the certificate's key material is copied into the matching
						// parameter holder before returning.
						FDHParams.Assign(((TElKeyMaterial)X509.KeyMaterial));
						if (result)
						    return result;
					}
					else if (SA == TSBSignatureAlgorithm.saDSA && SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 4)
					{
						FDSSParams.Assign(((TElKeyMaterial)X509.KeyMaterial));
						if (result)
						    return result;
					}
					else if (SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 21 && (KA == TSBKeyExchangeAlgorithm.kaECDH_ECDSA || KA == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA || KA == TSBKeyExchangeAlgorithm.kaECDH_RSA || KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA || KA == TSBKeyExchangeAlgorithm.kaECDH_anon))
					{
						FECParams.Assign(((TElKeyMaterial)X509.KeyMaterial));
						if (result)
						    return result;
					}
					else if ((KA == TSBKeyExchangeAlgorithm.kaRSA || KA == TSBKeyExchangeAlgorithm.kaRSAPSK || KA == TSBKeyExchangeAlgorithm.kaSRP || KA == TSBKeyExchangeAlgorithm.kaDHE || KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA) && !(SA == TSBSignatureAlgorithm.saDSA))
					{
						if (result)
						    return result;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Does the same kind of selection as CheckForCertificatePresense, but over the keys of a
		/// certificate type handler, walking them through TH.KeyIndex. Unlike the X.509 variant,
		/// every SRP exchange is treated as certificate-less here.
		/// </summary>
		protected internal bool CheckForHandlerCertificatePresense(TElSSLCertificateTypeHandler TH, TSBKeyExchangeAlgorithm KA, TSBSignatureAlgorithm SA)
		{
			int i, index;
			bool result = false;
			
			if (KA == TSBKeyExchangeAlgorithm.kaDHanon || KA == TSBKeyExchangeAlgorithm.kaPSK
				|| KA == TSBKeyExchangeAlgorithm.kaDHEPSK || KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK)
			{
				if (FClientAuthentication)
				{
					result = false;
					return result;
				}
			}
			if (KA == TSBKeyExchangeAlgorithm.kaDHanon || KA == TSBKeyExchangeAlgorithm.kaNULL
				|| KA == TSBKeyExchangeAlgorithm.kaPSK || KA == TSBKeyExchangeAlgorithm.kaSRP
				|| KA == TSBKeyExchangeAlgorithm.kaDHEPSK || KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK)
			{
				result = true;
				FCertificateIndex = - 1;
				return result;
			}
			
			if (TH == null)
			{
				result = false;
				return result;
			}
			
			// TH.KeyIndex works as a cursor for GetPublicKeyAlgorithm and GetKeyMaterial. The
			// caller's value is saved here and restored on every path that leaves the loop.
			index = TH.KeyIndex;
			for (i = 0; i <= TH.KeyCount - 1; i++)
			{
				TH.KeyIndex = i;
			
				// Only algorithm ids 0, 4 and 6 are considered. There is no EC branch and no SNI
				// check in this variant.
				result = (TH.GetPublicKeyAlgorithm() == 0 && (KA == TSBKeyExchangeAlgorithm.kaRSA || KA == TSBKeyExchangeAlgorithm.kaRSAPSK || SA == TSBSignatureAlgorithm.saRSA)) || 
					(TH.GetPublicKeyAlgorithm() == 4 && SA == TSBSignatureAlgorithm.saDSA) || (TH.GetPublicKeyAlgorithm() == 6 && KA == TSBKeyExchangeAlgorithm.kaDH);
				if (!result)
					continue;
				
				if (result)
				{
					// For handler keys, FCertificateIndex holds the handler key index, not an
					// FCertStorage position.
					FCertificateIndex = i;
					if (KA == TSBKeyExchangeAlgorithm.kaDH && TH.GetPublicKeyAlgorithm() == 6)
					{
						FDHParams.Assign(TH.GetKeyMaterial());
							
						TH.KeyIndex = index;
						return result;
					}
					else if (SA == TSBSignatureAlgorithm.saDSA && TH.GetPublicKeyAlgorithm() == 4)
					{
						FDSSParams.Assign(TH.GetKeyMaterial());
							
						TH.KeyIndex = index;
						return result;
					}
					else if ((KA == TSBKeyExchangeAlgorithm.kaRSA || KA == TSBKeyExchangeAlgorithm.kaRSAPSK || KA == TSBKeyExchangeAlgorithm.kaSRP || KA == TSBKeyExchangeAlgorithm.kaDHE) && !(SA == TSBSignatureAlgorithm.saDSA))
					{
						TH.KeyIndex = index;
						return result;
					}
				}
			}
			TH.KeyIndex = index;
			
			return result;
		}
		
		/// <summary>
		/// Does the same kind of selection over raw public keys in FKeyStorage, with no
		/// certificates and no SNI check. On success, FCertificateIndex is the FKeyStorage
		/// position.
		/// </summary>
		protected internal bool CheckForRawKeyCertificatePresense(TSBKeyExchangeAlgorithm KA, TSBSignatureAlgorithm SA)
		{
			int i;
			TElKeyMaterial KeyMaterial;
			bool result = true;
			if (KA == TSBKeyExchangeAlgorithm.kaDHanon || KA == TSBKeyExchangeAlgorithm.kaPSK
				|| KA == TSBKeyExchangeAlgorithm.kaDHEPSK || KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK)
			{
				if (FClientAuthentication)
				{
					result = false;
					return result;
				}
			}
			if (KA == TSBKeyExchangeAlgorithm.kaDHanon || KA == TSBKeyExchangeAlgorithm.kaNULL
				|| KA == TSBKeyExchangeAlgorithm.kaPSK || KA == TSBKeyExchangeAlgorithm.kaECDH_anon
				|| KA == TSBKeyExchangeAlgorithm.kaDHEPSK || KA == TSBKeyExchangeAlgorithm.kaECDHE_PSK
				|| (KA == TSBKeyExchangeAlgorithm.kaSRP && SA == TSBSignatureAlgorithm.saNull))
			{
				result = true;
				FCertificateIndex = - 1;
				return result;
			}
			
			if (FKeyStorage == null)
			{
				result = false;
				return result;
			}
			result = false;
			for (i = 0; i <= FKeyStorage.Count - 1; i++)
			{
				KeyMaterial = FKeyStorage[i];
			
				// Only RSA, DSA and EC key material is considered, and only when its PublicKey
				// flag is set. Any other entry is skipped.
				if (!((KeyMaterial is TElRSAKeyMaterial) || (KeyMaterial is TElDSAKeyMaterial) ||
						(KeyMaterial is TElECKeyMaterial)) || !(KeyMaterial as TElPublicKeyMaterial).PublicKey)
					continue;
				
				// Compatibility is decided from KeyMaterial.Algorithm and KA/SA. Algorithm 29697
				// pairs with the RSA exchanges or saRSA, 29698 with saDSA, and 29701 or 29702 with
				// the ECDSA exchanges.
				result = (KeyMaterial.Algorithm == 29697 && (KA == TSBKeyExchangeAlgorithm.kaRSA || KA == TSBKeyExchangeAlgorithm.kaRSAPSK ||
				    SA == TSBSignatureAlgorithm.saRSA)) 
				    || (KeyMaterial.Algorithm == 29698 && SA == TSBSignatureAlgorithm.saDSA) || ((KeyMaterial.Algorithm == 29701 || KeyMaterial.Algorithm == 29702) && (KA == TSBKeyExchangeAlgorithm.kaECDH_ECDSA || KA == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA));
				
				if (result)
				{
					// Unlike the certificate scan, the first compatible key always ends the
					// search. Any parameter copy is done before returning true.
					FCertificateIndex = i;
					if (KA == TSBKeyExchangeAlgorithm.kaDH && KeyMaterial.Algorithm == 29703)
						FDHParams.Assign((TElPublicKeyMaterial) KeyMaterial);
					else if (SA == TSBSignatureAlgorithm.saDSA && KeyMaterial.Algorithm == 29698)
						FDSSParams.Assign((TElPublicKeyMaterial) KeyMaterial);
					else if ((KeyMaterial.Algorithm == 29701 || KeyMaterial.Algorithm == 29702) && (KA == TSBKeyExchangeAlgorithm.kaECDH_ECDSA || KA == TSBKeyExchangeAlgorithm.kaECDHE_ECDSA || KA == TSBKeyExchangeAlgorithm.kaECDH_RSA || KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA || KA == TSBKeyExchangeAlgorithm.kaECDH_anon))
						FECParams.Assign((TElPublicKeyMaterial) KeyMaterial);
					else if ((KA == TSBKeyExchangeAlgorithm.kaRSA || KA == TSBKeyExchangeAlgorithm.kaRSAPSK || KA == TSBKeyExchangeAlgorithm.kaSRP || KA == TSBKeyExchangeAlgorithm.kaDHE || KA == TSBKeyExchangeAlgorithm.kaECDHE_RSA) && !(SA == TSBSignatureAlgorithm.saDSA))
					{
						if (result)
						    return result;
					}
					return result;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Picks, for a TLS 1.3 signature scheme code, the first certificate whose key type (and,
		/// for EC keys, curve) fits and whose names match the SNI extension when one is given.
		/// </summary>
		protected internal bool CheckForCertificatePresence13(TElServerNameSSLExtension NameExt, int TLS13SigAlgorithm)
		{
			int i;
			TElX509Certificate X509;
		
			bool result = false;
			// A null storage returns false without touching FCertificateIndex.
			if (FCertStorage == null)
			    return result;

			for (i = 0; i <= FCertStorage.Count - 1; i++)
			{
				X509 = FCertStorage[i];

				if (!X509.PrivateKeyExists && FRemoteSigningParams.CertificateIndex != i)
				    continue;

				// A scheme is accepted for an EC certificate only when the curve agrees: 0x0403
				// requires SECP256R1, 0x0503 SECP384R1 and 0x0603 SECP521R1. A P-384 certificate
				// offered 0x0403 is therefore skipped.
				if(!(
					(SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 0 && 
						(TLS13SigAlgorithm == 0x0201 || TLS13SigAlgorithm == 0x0401 
						|| TLS13SigAlgorithm == 0x0501 || TLS13SigAlgorithm == 0x0601 
						|| TLS13SigAlgorithm == 0x0804 || TLS13SigAlgorithm == 0x0805 
						|| TLS13SigAlgorithm == 0x0806)
					) || 
					(SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 11 && (TLS13SigAlgorithm == 0x0809 || 
					                                   TLS13SigAlgorithm == 0x080a ||
					                                   TLS13SigAlgorithm == 0x080b)
					) ||
					(X509.PublicKeyAlgorithmIdentifier is TElECAlgorithmIdentifier && 
						((TLS13SigAlgorithm == 0x0403 && CompareContent((X509.PublicKeyAlgorithmIdentifier as TElECAlgorithmIdentifier).Curve, SB_OID_EC_SECP256R1)) || 
						(TLS13SigAlgorithm == 0x0503 && CompareContent((X509.PublicKeyAlgorithmIdentifier as TElECAlgorithmIdentifier).Curve, SB_OID_EC_SECP384R1)) || 
						(TLS13SigAlgorithm == 0x0603 && CompareContent((X509.PublicKeyAlgorithmIdentifier as TElECAlgorithmIdentifier).Curve, SB_OID_EC_SECP521R1))) 
					) || 
					(X509.PublicKeyAlgorithmIdentifier is TElEdDSAAlgorithmIdentifier && 
						((TLS13SigAlgorithm == 0x0807 && SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 88) || 
						(TLS13SigAlgorithm == 0x0808 && SBX509.__Global.CertAlgorithmId(X509.PublicKeyAlgorithm) == 89))
					)
				   ))
					continue;
				
				if (NameExt != null && !CertMatchesServerName(X509, NameExt))
				    continue;
				FCertificateIndex = i;
				break;
			}

			// The result comes from FCertificateIndex itself. Any non-negative value present after
			// the scan yields true, not only one assigned by this call.
			if (FCertificateIndex >= 0)
			{
				result = true;
			}

			return result;
		}
		
		/// <summary>
		/// Fills List with the certificate at FCertificateIndex followed by its issuers, in order
		/// up the chain, and loads its DH or DSS parameters where they apply. FCertStorage must be
		/// set and FCertificateIndex must be a valid index, since it is read at the first line.
		/// </summary>
		protected internal bool GetCertificateChain(ArrayList List)
		{
			bool result;
			ArrayList IssuerChainAL;
			int i, mi, ci, ih, ix;
			TElX509Certificate Cert;
			
			int PublicKeyAlgorithm = FCertStorage[FCertificateIndex].PublicKeyAlgorithm;
			
			IssuerChainAL = new ArrayList();
			
			// Builds a table parallel to FCertStorage in which entry k holds the issuer
			// certificate of storage entry k, or null when none is found in storage.
			for (i = 0; i <= FCertStorage.Count - 1; i++)
			{
				ix = FCertStorage.GetIssuerCertificate(FCertStorage[i]);
				if (ix >= 0)
					IssuerChainAL.Add(FCertStorage[ix]);
				else
					IssuerChainAL.Add(null);
			}
			
			ci = 0;
			mi = ih = FCertificateIndex;
			if (mi == -1 || ci == 1)
			{
				result = false;
			}
			else
			{
				ci = ih;
				List.Clear();
				List.Add(FCertStorage[ci]);
				
				// Walks the issuer table from the selected certificate. For example, with storage
				// [root, leaf, intermediate] and index 1, List becomes leaf, intermediate, root,
				// and the walk stops when the root's table entry is null.
				do
				{
					Cert = IssuerChainAL[ci] as TElX509Certificate;
					if (Cert != null)
					{
						List.Add(Cert);
					    ci = FCertStorage.IndexOf(Cert);
					}
					else
					    ci = -1;
				} while (!(Cert == null));
				
				FCertificateIndex = ih;
				
				// Every case yields true. Algorithm 6 copies the key material into FCertDHParams,
				// and algorithms 4 and 5 copy it into FDSSParams.
				switch (FCertStorage[FCertificateIndex].PublicKeyAlgorithm)
				{
					case 0:
						result = true;
						break;
					case 6:
						TElX509Certificate tmpCert0 = FCertStorage[FCertificateIndex];
						FCertDHParams.Assign((TElKeyMaterial)tmpCert0.KeyMaterial);
						result = true;
						break;
					case 4:
					case 5:
						TElX509Certificate tmpCert1 = FCertStorage[FCertificateIndex];
						
						FDSSParams.Assign((TElKeyMaterial)tmpCert1.KeyMaterial);
						result = true;
						break;
					default:
						result = true;
						break;
				}
			}
			
			return result;
		}
		
		protected internal void SaveCertificateChain(ArrayList List)
		{
			int i;
			
			// FLastChain is rebuilt from scratch. Only the first entry of List is added with the
			// second argument set to true.
			FLastChain.Clear();
			
			for (i = 0; i <= List.Count - 1; i++)
			    FLastChain.Add(List[i] as TElX509Certificate, i == 0);
		}
		
		protected internal void SaveCertificate(TElX509Certificate Cert)
		{
			FLastChain.Clear();
			FLastChain.Add(Cert, true);
		}
		
		/// <summary>
		/// Decrypts Buffer[StartIndex..StartIndex+Size) with the certificate's RSA key into
		/// OutBuffer at OutStartIndex. OutSize is passed in as the available room and returns the
		/// written length. A null certificate gives false with OutSize set to 0.
		/// </summary>
		protected internal bool DecryptRSA(TElX509Certificate Certificate, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			bool result;
			
			TElRSAPublicKeyCrypto OurCrypto;
			TElRSAKeyMaterial OurKey;
			
			if (Certificate == null)
			{
				OutSize = 0;
				result = false;
				return result;
			}
			try
			{
				OurKey = new TElRSAKeyMaterial((TElCustomCryptoProvider)null);
				try
				{
					OurKey.Assign((TElKeyMaterial)Certificate.KeyMaterial);
					OurCrypto = new TElRSAPublicKeyCrypto((TElCustomCryptoProvider)null);
					try
					{
						OurCrypto.KeyMaterial = OurKey;
						// The local key is used unless remote signing is configured for the
						// selected certificate and FOnRemoteSign is assigned. In that case
						// DecryptRemote receives a copy of the input range.
						if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
						{
							OurCrypto.Decrypt(Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
							result = true;
						}
						else
						{
							byte[] TempBuffer = DecryptRemote(OurKey, OurCrypto, CloneArray(Buffer, StartIndex, Size));
							// A remote result is accepted only if it is non-empty and fits the
							// room given in OutSize. For example, with OutSize 48, a 48-byte
							// result is copied and a 49-byte one makes the call return false.
							if (TempBuffer != null && TempBuffer.Length > 0 && TempBuffer.Length <= OutSize)
							{
								OutSize = TempBuffer.Length;
								SBMove(TempBuffer, 0, OutBuffer, OutStartIndex, OutSize);
								result = true;
							}
							else
							    result = false;
						}
					}
					finally
					{
						// The crypto object is freed before the key it uses, in reverse order of
						// creation, and both are freed whether or not the operation throws.
						Object tempVar0 = OurCrypto;
						FreeAndNil(ref tempVar0);
						OurCrypto = (TElRSAPublicKeyCrypto)tempVar0;
					}
				}
				finally
				{
					Object tempVar1 = OurKey;
					FreeAndNil(ref tempVar1);
					OurKey = (TElRSAKeyMaterial)tempVar1;
				}
			}
			catch (Exception E)
			{
				// DefaultExceptionHandler decides whether the exception propagates. If it does
				// not, the failure is reported as false.
				if (DefaultExceptionHandler(E, InternalObjectID))
				    throw;

				result = false;
			}
			
			return result;
		}
		
		/// <summary>
		/// Same local RSA decryption as DecryptRSA, but from bare key material and with no remote
		/// path. A null key gives false with OutSize set to 0.
		/// </summary>
		protected internal bool DecryptRSAKey(TElKeyMaterial CertKeyMaterial, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			bool result;
			
			TElRSAPublicKeyCrypto OurCrypto;
			TElRSAKeyMaterial OurKey;
			
			if (CertKeyMaterial == null)
			{
				OutSize = 0;
				result = false;
				return result;
			}
			try
			{
				OurKey = new TElRSAKeyMaterial((TElCustomCryptoProvider)null);
				try
				{
					OurKey.Assign(CertKeyMaterial);
					OurCrypto = new TElRSAPublicKeyCrypto((TElCustomCryptoProvider)null);
					try
					{
						OurCrypto.KeyMaterial = OurKey;
						OurCrypto.Decrypt(Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
						result = true;
					}
					finally
					{
						Object tempVar0 = OurCrypto;
						FreeAndNil(ref tempVar0);
						OurCrypto = (TElRSAPublicKeyCrypto)tempVar0;
					}
				}
				finally
				{
					Object tempVar1 = OurKey;
					FreeAndNil(ref tempVar1);
					OurKey = (TElRSAKeyMaterial)tempVar1;
				}
			}
			catch (Exception E)
			{
				if (DefaultExceptionHandler(E, InternalObjectID))
				    throw;

				result = false;
			}
			
			return result;
		}
		
		/// <summary>
		/// Signs the digest in Buffer[StartIndex..StartIndex+Size) with the certificate's RSA key.
		/// Certificate is dereferenced without a null check, so an exception from that goes through
		/// the handler below.
		/// </summary>
		protected internal bool SignRSA(TElX509Certificate Certificate, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			bool result;

			TElRSAPublicKeyCrypto OurCrypto;
			TElRSAKeyMaterial OurKey;
			byte[] TempBuffer;

			try
			{
				OurKey = new TElRSAKeyMaterial((TElCustomCryptoProvider)null);
				try
				{
					OurKey.Assign((TElKeyMaterial)Certificate.KeyMaterial);
					OurCrypto = new TElRSAPublicKeyCrypto((TElCustomCryptoProvider)null);
					try
					{
						OurCrypto.KeyMaterial = OurKey;
						// Buffer is treated as an already computed hash, so the crypto object
						// signs it without hashing again.
						OurCrypto.InputIsHash = true;
						// When FVersion is 16, the signature uses PKCS#1 with an algorithm prefix
						// and FCertHashAlgorithm. For any other version it uses the SSL3 form
						// without a prefix.
						if (FVersion != 16)
						{
							OurCrypto.UseAlgorithmPrefix = false;
							OurCrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktSSL3;
						}
						else
						{
							OurCrypto.UseAlgorithmPrefix = true;
							OurCrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
							OurCrypto.HashAlgorithm = FCertHashAlgorithm;
						}
					    
						// Remote signing is chosen only when the remote certificate index equals
						// FCertificateIndex, as in DecryptRSA.
						if (FRemoteSigningParams.CertificateIndex != FCertificateIndex || FOnRemoteSign == null)
						{
							OurCrypto.SignDetached(Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
							result = true;
						}
						else
						{
							TempBuffer = SignRemote(OurKey, OurCrypto, CloneArray(Buffer, StartIndex, Size));
							// The remote signature is accepted only when it is non-empty and no
							// longer than the room given in OutSize. Otherwise false is returned
							// and OutSize is left unchanged.
							result = TempBuffer != null && TempBuffer.Length != 0 && TempBuffer.Length <= OutSize;
							if (result)
							{
								OutSize = TempBuffer.Length;
								SBMove(TempBuffer, 0, OutBuffer, OutStartIndex, OutSize);
							}
						}
					}
					finally
					{
						Object tempVar0 = OurCrypto;
						FreeAndNil(ref tempVar0);
						OurCrypto = (TElRSAPublicKeyCrypto)tempVar0;
					}
				}
				finally
				{
					Object tempVar1 = OurKey;
					FreeAndNil(ref tempVar1);
					OurKey = (TElRSAKeyMaterial)tempVar1;
				}
			}
			catch(Exception E)
			{
				if (DefaultExceptionHandler(E, InternalObjectID))
				    throw;

				result = false;
			}
			
			return result;
		}
	}
}
