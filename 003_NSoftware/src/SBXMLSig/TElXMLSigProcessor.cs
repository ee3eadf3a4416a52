/*
 * Shared state and helpers for XML signature processing: signing options, references, a lazily
 * created signature object and the key material used to sign or verify. UpdateKeyMaterial chooses
 * key data (the KeyData property first, otherwise a suitable item in the signature's KeyInfo),
 * turns it into FKeyMaterial and, for RSA-PSS methods, copies the method's PSS settings onto the
 * RSA key. CalculateHMAC covers the MAC path, and HandleReferenceProcessData lets a handler
 * resolve reference URIs. Ownership flags record which objects this processor must free, and
 * Destroy and ClearSignatureMethodParameters honour them.
 */
namespace SBXMLSig
{
	using SBXMLSec;
	using SBXMLDefs;
	using SBHashFunction;
	using SBBaseClasses;
	using SBCryptoProv;
	using System;
	using SBPublicKeyCrypto;
	using SBX509;
	using SBPGPKeys;
	
	public class TElXMLSigProcessor : TElXMLProcessor
	{
		protected short FCanonicalizationMethod;
		protected short FSignatureCompliance;
		protected short FMACMethod;
		protected short FSignatureMethod;
		protected short FSignatureMethodType;
		protected TElXMLAlgorithmParameters FSignatureMethodParameters;
		protected TElXMLReferenceList FReferences;
		protected string FInclNSPrefixList;
		protected TElXMLSignature FSignature;
		/// <summary>
		/// Starts as an empty array and is released in Destroy.
		/// </summary>
		protected byte[] FSignedInfo;
		protected TElPublicKeyMaterial FKeyMaterial;
		/// <summary>
		/// Always a clone made by UpdateKeyMaterial, so this processor owns it and frees it on
		/// every rebuild and in Destroy.
		/// </summary>
		protected TElX509Certificate FSignerCertificate;
		/// <summary>
		/// The key info item that FKeyMaterial came from; only a reference, never freed here.
		/// </summary>
		protected TElXMLKeyInfoData FSignerKeyData;
		/// <summary>
		/// True only when FKeyMaterial was exported from a PGP key and therefore belongs to this
		/// object; when false the material is borrowed from key data or a certificate and must not
		/// be freed.
		/// </summary>
		protected bool FOwnKeyMaterial;
		/// <summary>
		/// Only Destroy reads this flag in the code here; it decides whether FReferences is freed
		/// or just dropped.
		/// </summary>
		protected bool FOwnReferences;
		/// <summary>
		/// True only for a PSS parameters object created inside UpdateKeyMaterial; values set
		/// through the property are always borrowed.
		/// </summary>
		protected bool FOwnSignatureMethodParameters;
		protected TSBXMLResolveReferenceEvent FOnResolveReference;
		
		/// <summary>
		/// Builds a keyed hash from Key and the algorithm chosen by aMethod, feeds the whole buffer
		/// in one Update call and returns the Finish output as the MAC.
		/// </summary>
		protected byte[] CalculateHMAC(byte[] Buf, TElHMACKeyMaterial Key, short aMethod)
		{
			byte[] result = default(byte[]);
			TElHashFunction aHash = default(TElHashFunction);
			int SaveLength;
			short HashAlgorithm;
			
			SBUtils.__Global.SetLength(ref result, 0);
			// A null buffer counts as zero bytes, so the result is then the MAC of empty input
			// rather than an error.
			SaveLength = (Buf != null) ? SBUtils.__Global.Length(Buf) : 0;
			// Method codes 0 to 6 each select one fixed hash algorithm identifier; any other code
			// throws before a hash object is created.
			switch (aMethod)
			{
				case 0: 
					HashAlgorithm = 29446;
					break;
				
				case 1: 
					HashAlgorithm = 29441;
					break;
				
				case 2: 
					HashAlgorithm = 29442;
					break;
				
				case 3: 
					HashAlgorithm = 29443;
					break;
				
				case 4: 
					HashAlgorithm = 29444;
					break;
				
				case 5: 
					HashAlgorithm = 29445;
					break;
				
				case 6: 
					HashAlgorithm = 29447;
					break;
				
				default: 
					throw new EElXMLSecurityError(725778, "HMAC method not supported.");
			}
			
			// The hash object gets the processor's provider manager and no fixed provider.
			aHash = new TElHashFunction(HashAlgorithm, Key, FCryptoProviderManager, (TElCustomCryptoProvider) null);
			try
			{
				aHash.Update(Buf, 0, SaveLength);
				result = aHash.Finish();
			}
			finally
			{
				object temp_aHash = aHash;
				SBUtils.__Global.FreeAndNil(ref temp_aHash);
				aHash = (TElHashFunction) temp_aHash;
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds FKeyMaterial, FSignerCertificate and FSignerKeyData from scratch on every call.
		/// SecretKey true asks for signing material and so needs a private key, while false accepts
		/// public material for verification. ARemoteSigningParams only affects which certificate is
		/// taken from a certificate storage. If nothing usable is found, the method returns quietly
		/// with FKeyMaterial null.
		/// </summary>
		protected void UpdateKeyMaterial(bool SecretKey, TElRemoteSigningParams ARemoteSigningParams = null)
		{
			TElXMLSigProcessor ThisHack = this;
			TElXMLKeyInfoData KeyData;
			TElXMLKeyInfoItem KeyInfoItem;
			TElPGPCustomPublicKey PublicKey;
			TElPGPCustomSecretKey SecretKeyA;
			TElPublicKeyMaterial KeyMaterial;
			TElX509Certificate Certificate;
			int tmp;
			int i;
			object temp_FKeyMaterial;
			
			// Old material is freed only if this object created it; borrowed material is just
			// dropped, so the key data or certificate that lent it stays intact.
			if (FOwnKeyMaterial)
			{
				temp_FKeyMaterial = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref temp_FKeyMaterial);
				FKeyMaterial = (TElPublicKeyMaterial) temp_FKeyMaterial;
			}
			else
			{
				FKeyMaterial = null;
			}
			FOwnKeyMaterial = false;
			// The signer certificate is always a clone owned here, so it is freed unconditionally.
			temp_FKeyMaterial = FSignerCertificate;
			SBUtils.__Global.FreeAndNil(ref temp_FKeyMaterial);
			FSignerCertificate = (TElX509Certificate) temp_FKeyMaterial;
			FSignerKeyData = null;
			// An explicit KeyData property always wins over anything in the signature's KeyInfo.
			KeyData = FKeyData;
			if (KeyData == null)
			{
				// When signing with no explicit key data there is nothing to search; the
				// signature's KeyInfo is only consulted for verification.
				if (SecretKey)
				{
					return ;
				}
				// First pass: the first X.509 item that holds a certificate or a storage, or the
				// first PGP item that holds a public or secret key.
				if (ThisHack.Signature.FKeyInfo != null)
				{
					for (tmp = ThisHack.Signature.KeyInfo.Count - 1, i = 0; i <= tmp; i++)
					{
						KeyInfoItem = ThisHack.Signature.KeyInfo[i];
						if (((KeyInfoItem is TElXMLKeyInfoX509Data) && (((KeyInfoItem as TElXMLKeyInfoX509Data).Certificate != null) || ((KeyInfoItem as TElXMLKeyInfoX509Data).CertStorage != null))) || ((KeyInfoItem is TElXMLKeyInfoPGPData) && (((KeyInfoItem as TElXMLKeyInfoPGPData).PublicKey != null) || ((KeyInfoItem as TElXMLKeyInfoPGPData).SecretKey != null))))
						{
							KeyData = KeyInfoItem as TElXMLKeyInfoData;
							break;
						}
					}
				}
				// Second pass, only when the first found nothing: the first RSA, GOST 2001, EC or
				// DSA item whose key material reports a public key.
				if (KeyData == null)
				{
					if (ThisHack.Signature.FKeyInfo != null)
					{
						for (tmp = ThisHack.Signature.KeyInfo.Count - 1, i = 0; i <= tmp; i++)
						{
							KeyInfoItem = ThisHack.Signature.KeyInfo[i];
							if (((KeyInfoItem is TElXMLKeyInfoRSAData) && (KeyInfoItem as TElXMLKeyInfoRSAData).RSAKeyMaterial.PublicKey) || ((KeyInfoItem is TElXMLKeyInfoGOST2001Data) && (KeyInfoItem as TElXMLKeyInfoGOST2001Data).GOST2001KeyMaterial.PublicKey) || ((KeyInfoItem is TElXMLKeyInfoECData) && (KeyInfoItem as TElXMLKeyInfoECData).ECKeyMaterial.PublicKey) || ((KeyInfoItem is TElXMLKeyInfoDSAData) && (KeyInfoItem as TElXMLKeyInfoDSAData).DSAKeyMaterial.PublicKey))
							{
								KeyData = KeyInfoItem as TElXMLKeyInfoData;
								break;
							}
						}
					}
				}
				if (KeyData == null)
				{
					return ;
				}
			}
			FSignerKeyData = KeyData;
			// Raw key value items lend their own key material, so FOwnKeyMaterial stays false for
			// these four types.
			if (KeyData is TElXMLKeyInfoDSAData)
			{
				FOwnKeyMaterial = false;
				FKeyMaterial = (KeyData as TElXMLKeyInfoDSAData).DSAKeyMaterial;
			}
			else
			{
				if (KeyData is TElXMLKeyInfoRSAData)
				{
					FOwnKeyMaterial = false;
					FKeyMaterial = (KeyData as TElXMLKeyInfoRSAData).RSAKeyMaterial;
				}
				else
				{
					if (KeyData is TElXMLKeyInfoGOST2001Data)
					{
						FOwnKeyMaterial = false;
						FKeyMaterial = (KeyData as TElXMLKeyInfoGOST2001Data).GOST2001KeyMaterial;
					}
					else
					{
						if (KeyData is TElXMLKeyInfoECData)
						{
							FOwnKeyMaterial = false;
							FKeyMaterial = (KeyData as TElXMLKeyInfoECData).ECKeyMaterial;
						}
						else
						{
							if (KeyData is TElXMLKeyInfoX509Data)
							{
								Certificate = null;
								// A directly attached certificate is used as is; the storage is
								// consulted only when there is none.
								if ((KeyData as TElXMLKeyInfoX509Data).Certificate != null)
								{
									Certificate = (KeyData as TElXMLKeyInfoX509Data).Certificate;
								}
								else
								{
									if (((KeyData as TElXMLKeyInfoX509Data).CertStorage != null) && ((KeyData as TElXMLKeyInfoX509Data).CertStorage.Count > 0))
									{
										// A positive CertificateIndex selects that storage entry;
										// index 0 or no params falls through to the default, which
										// is the first certificate of the first chain when chains
										// exist, else storage entry 0.
										if ((ARemoteSigningParams != null) && (ARemoteSigningParams.CertificateIndex > 0))
										{
											Certificate = (KeyData as TElXMLKeyInfoX509Data).CertStorage[ARemoteSigningParams.CertificateIndex];
										}
										else
										{
											if ((KeyData as TElXMLKeyInfoX509Data).CertStorage.ChainCount > 0)
											{
												Certificate = (KeyData as TElXMLKeyInfoX509Data).CertStorage[(KeyData as TElXMLKeyInfoX509Data).CertStorage.get_Chains(0)];
											}
											else
											{
												Certificate = (KeyData as TElXMLKeyInfoX509Data).CertStorage[0];
											}
										}
										// When signing and the chosen certificate has no private
										// key, the first certificate in storage that has one
										// replaces it; if none has one, Certificate ends up null
										// and no material is set.
										if (((Certificate != null) && SecretKey) && !Certificate.PrivateKeyExists)
										{
											Certificate = null;
											for (tmp = (KeyData as TElXMLKeyInfoX509Data).CertStorage.Count - 1, i = 0; i <= tmp; i++)
											{
												if ((KeyData as TElXMLKeyInfoX509Data).CertStorage[i].PrivateKeyExists)
												{
													Certificate = (KeyData as TElXMLKeyInfoX509Data).CertStorage[i];
													break;
												}
											}
										}
									}
								}
								// For verification any found certificate qualifies, for signing
								// only one with a private key. It must also have one of the listed
								// public key algorithm codes; its key material is borrowed, and
								// the clone kept as FSignerCertificate is owned.
								if ((Certificate != null) && (SecretKey ? Certificate.PrivateKeyExists : true))
								{
									if ((Certificate.PublicKeyAlgorithm == 0) || (Certificate.PublicKeyAlgorithm == 12) || (Certificate.PublicKeyAlgorithm == 11) || (Certificate.PublicKeyAlgorithm == 4) || (Certificate.PublicKeyAlgorithm == 23) || (Certificate.PublicKeyAlgorithm == 25) || (Certificate.PublicKeyAlgorithm == 24) || (Certificate.PublicKeyAlgorithm == 26) || (Certificate.PublicKeyAlgorithm == 21))
									{
										FOwnKeyMaterial = false;
										FKeyMaterial = Certificate.KeyMaterial;
										FSignerCertificate = new TElX509Certificate((TSBComponentBase) null);
										Certificate.Clone(FSignerCertificate, true);
									}
								}
							}
							else
							{
								if (KeyData is TElXMLKeyInfoPGPData)
								{
									// PGP material is exported into a new object, so it is owned
									// even if it ends up discarded.
									FOwnKeyMaterial = true;
									KeyMaterial = null;
									// For verification the public key is tried first, taken
									// directly or as the public part of a secret key or secret
									// subkey.
									if (!SecretKey)
									{
										if ((KeyData as TElXMLKeyInfoPGPData).PublicKey != null)
										{
											PublicKey = (KeyData as TElXMLKeyInfoPGPData).PublicKey;
										}
										else
										{
											if ((KeyData as TElXMLKeyInfoPGPData).SecretKey != null)
											{
												if ((KeyData as TElXMLKeyInfoPGPData).SecretKey is TElPGPSecretKey)
												{
													PublicKey = ((KeyData as TElXMLKeyInfoPGPData).SecretKey as TElPGPSecretKey).PublicKey;
												}
												else
												{
													if ((KeyData as TElXMLKeyInfoPGPData).SecretKey is TElPGPSecretSubkey)
													{
														PublicKey = ((KeyData as TElXMLKeyInfoPGPData).SecretKey as TElPGPSecretSubkey).PublicKey;
													}
													else
													{
														PublicKey = null;
													}
												}
											}
											else
											{
												PublicKey = null;
											}
										}
										if (PublicKey != null)
										{
											KeyMaterial = PublicKey.ExportKeyMaterial();
										}
									}
									// When signing, or when no public material could be exported,
									// the secret key is used, taken directly or through the public
									// key's or public subkey's secret key.
									if (KeyMaterial == null)
									{
										if ((KeyData as TElXMLKeyInfoPGPData).SecretKey != null)
										{
											SecretKeyA = (KeyData as TElXMLKeyInfoPGPData).SecretKey;
										}
										else
										{
											if ((KeyData as TElXMLKeyInfoPGPData).PublicKey != null)
											{
												if ((KeyData as TElXMLKeyInfoPGPData).PublicKey is TElPGPPublicKey)
												{
													SecretKeyA = ((KeyData as TElXMLKeyInfoPGPData).PublicKey as TElPGPPublicKey).SecretKey;
												}
												else
												{
													if ((KeyData as TElXMLKeyInfoPGPData).PublicKey is TElPGPPublicSubkey)
													{
														SecretKeyA = ((KeyData as TElXMLKeyInfoPGPData).PublicKey as TElPGPPublicSubkey).SecretKey;
													}
													else
													{
														SecretKeyA = null;
													}
												}
											}
											else
											{
												SecretKeyA = null;
											}
										}
										if (SecretKeyA != null)
										{
											KeyMaterial = SecretKeyA.ExportKeyMaterial(false);
										}
									}
									// Only RSA and DSA material is kept; anything else is freed,
									// leaving FKeyMaterial null.
									if ((KeyMaterial is TElRSAKeyMaterial) || (KeyMaterial is TElDSAKeyMaterial))
									{
										FKeyMaterial = KeyMaterial;
									}
									else
									{
										temp_FKeyMaterial = KeyMaterial;
										SBUtils.__Global.FreeAndNil(ref temp_FKeyMaterial);
										KeyMaterial = (TElPublicKeyMaterial) temp_FKeyMaterial;
									}
								}
							}
						}
					}
				}
			}
			
			// For an RSA key under an RSA-PSS signature method, the key's mask generation, hash,
			// salt size and trailer are overwritten to match the method before it is used.
			if ((FKeyMaterial is TElRSAKeyMaterial) && SBXMLSec.__Global.IsRSAPSSSignatureMethod(FSignatureMethod))
			{
				switch (FSignatureMethod)
				{
					
					// Method 19 takes its settings from FSignatureMethodParameters when given,
					// which must then be RSA-PSS parameters; with none it applies fixed defaults
					// such as salt size 32.
					case 19: 
						if (FSignatureMethodParameters == null)
						{
							(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
							(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28932;
							(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 32;
							(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
							if (SecretKey && ((((FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm != 28932) || ((FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm != 513)) || ((FKeyMaterial as TElRSAKeyMaterial).SaltSize != 32) || ((FKeyMaterial as TElRSAKeyMaterial).TrailerField != 1)))
							{
								FSignatureMethodParameters = new TElXMLRSAPSSParameters();
								FOwnSignatureMethodParameters = true;
								(FSignatureMethodParameters as TElXMLRSAPSSParameters).MaskGenerationFunction = (FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm;
								(FSignatureMethodParameters as TElXMLRSAPSSParameters).DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod((FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm);
								(FSignatureMethodParameters as TElXMLRSAPSSParameters).SaltLength = (FKeyMaterial as TElRSAKeyMaterial).SaltSize;
								(FSignatureMethodParameters as TElXMLRSAPSSParameters).TrailerField = (FKeyMaterial as TElRSAKeyMaterial).TrailerField;
							}
						}
						else
						{
							// Any other parameter type is rejected with an exception, and the key
							// keeps its previous PSS settings.
							if (!(FSignatureMethodParameters is TElXMLRSAPSSParameters))
							{
								throw new EElXMLSecurityError(725786, "RSA-PSS parameters expected");
							}
							(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = (FSignatureMethodParameters as TElXMLRSAPSSParameters).MaskGenerationFunction;
							(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm((FSignatureMethodParameters as TElXMLRSAPSSParameters).DigestMethod);
							(FKeyMaterial as TElRSAKeyMaterial).SaltSize = (FSignatureMethodParameters as TElXMLRSAPSSParameters).SaltLength;
							(FKeyMaterial as TElRSAKeyMaterial).TrailerField = (FSignatureMethodParameters as TElXMLRSAPSSParameters).TrailerField;
						}
						break;
					
					// Methods 20 to 27 fix every PSS setting themselves, so any explicit
					// parameters are cleared first; only hash and salt size differ between them,
					// e.g. method 20 uses salt 16 and method 25 uses salt 64.
					case 20: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28930;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 16;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 21: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28929;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 20;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 22: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28935;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 28;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 23: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28932;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 32;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 24: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28933;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 48;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 25: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28934;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 64;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 26: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28937;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 20;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
					
					case 27: 
						ThisHack.ClearSignatureMethodParameters();
						(FKeyMaterial as TElRSAKeyMaterial).MGFAlgorithm = 513;
						(FKeyMaterial as TElRSAKeyMaterial).HashAlgorithm = 28941;
						(FKeyMaterial as TElRSAKeyMaterial).SaltSize = 64;
						(FKeyMaterial as TElRSAKeyMaterial).TrailerField = 1;
						break;
				}
				
			}
		}
		
		/// <summary>
		/// Reference processing hook: unless the data was already handled, a reference sender whose
		/// URI is not yet resolved is passed to OnResolveReference so a handler can resolve it.
		/// DataProcessed is then reset to false, so the caller still processes the reference data
		/// itself.
		/// </summary>
		protected void HandleReferenceProcessData(object Sender, TElHashFunction HashFunc, short CanonicalizationMethod, ref bool DataProcessed)
		{
			if (DataProcessed)
			{
				return ;
			}
			if ((FOnResolveReference != null) && (Sender is TElXMLReference))
			{
				if (!((Sender as TElXMLReference).IsURIResolved()))
				{
					FOnResolveReference(this, (Sender as TElXMLReference).URI, (Sender as TElXMLReference));
				}
			}
			DataProcessed = false;
		}
		
		/// <summary>
		/// Created on first access and given the current provider manager; later manager changes
		/// are not passed to an existing signature.
		/// </summary>
		protected TElXMLSignature GetSignature()
		{
			if (FSignature == null)
			{
				FSignature = new TElXMLSignature();
				FSignature.CryptoProviderManager = FCryptoProviderManager;
			}
			return FSignature;
		}
		
		/// <summary>
		/// Assigning the object already held does nothing, which keeps an owned object from being
		/// freed while it is still assigned. Any new value is borrowed, never owned.
		/// </summary>
		protected void SetSignatureMethodParameters(TElXMLAlgorithmParameters Value)
		{
			if ((Value == FSignatureMethodParameters))
			{
				return ;
			}
			if (FOwnSignatureMethodParameters)
			{
				object temp_FSignatureMethodParameters = FSignatureMethodParameters;
				SBUtils.__Global.FreeAndNil(ref temp_FSignatureMethodParameters);
				FSignatureMethodParameters = (TElXMLAlgorithmParameters) temp_FSignatureMethodParameters;
			}
			FSignatureMethodParameters = Value;
			FOwnSignatureMethodParameters = false;
		}
		
		/// <summary>
		/// Nothing is owned at start; the ownership flags only become true inside
		/// UpdateKeyMaterial.
		/// </summary>
		public TElXMLSigProcessor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			FCanonicalizationMethod = 1;
			FInclNSPrefixList = SBXMLDefs.__Global.EmptyXMLString;
			FSignatureCompliance = 0;
			FMACMethod = 1;
			FSignatureMethod = 2;
			FSignatureMethodType = 0;
			FReferences = null;
			FOwnReferences = false;
			FSignature = null;
			SBUtils.__Global.SetLength(ref FSignedInfo, 0);
			FKeyMaterial = null;
			FOwnKeyMaterial = false;
			FSignatureMethodParameters = null;
			FOwnSignatureMethodParameters = false;
			FSignerCertificate = null;
			FSignerKeyData = null;
		}
		
		public TElXMLSigProcessor() : this((SBBaseClasses.Component) null)
		{
		}
		
		/// <summary>
		/// Frees references, key material and method parameters only where the flags mark them as
		/// owned. The signature object and signer certificate are always freed. The caller's
		/// KeyData is only dropped.
		/// </summary>
		public override void Destroy()
		{
			TElXMLSigProcessor ThisHack = this;
			object temp_FReferences;
			object temp_FKeyMaterial;
			
			if (FOwnReferences)
			{
				temp_FReferences = FReferences;
				SBUtils.__Global.FreeAndNil(ref temp_FReferences);
				FReferences = (TElXMLReferenceList) temp_FReferences;
			}
			else
			{
				FReferences = null;
			}
			if (FOwnKeyMaterial)
			{
				temp_FKeyMaterial = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref temp_FKeyMaterial);
				FKeyMaterial = (TElPublicKeyMaterial) temp_FKeyMaterial;
			}
			else
			{
				FKeyMaterial = null;
			}
			ThisHack.ClearSignatureMethodParameters();
			temp_FReferences = FSignature;
			SBUtils.__Global.FreeAndNil(ref temp_FReferences);
			FSignature = (TElXMLSignature) temp_FReferences;
			SBUtils.__Global.ReleaseArray(ref FSignedInfo);
			SBUtils.__Global.ReleaseString(ref FInclNSPrefixList);
			temp_FReferences = FSignerCertificate;
			SBUtils.__Global.FreeAndNil(ref temp_FReferences);
			FSignerCertificate = (TElX509Certificate) temp_FReferences;
			FSignerKeyData = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Stored by reference and read by UpdateKeyMaterial; setting it does not rebuild key
		/// material until that method runs again.
		/// </summary>
		public TElXMLKeyInfoData KeyData
		{
			get
			{
				return FKeyData;
			}
			
			set
			{
				FKeyData = value;
			}
			
		}
		
		/// <summary>
		/// Reading this property creates the signature object if needed, so even a read has a side
		/// effect.
		/// </summary>
		public TElXMLSignature Signature
		{
			get
			{
				TElXMLSigProcessor ThisAccess = this;
				return ThisAccess.GetSignature();
			}
			
		}
		
		public TElXMLAlgorithmParameters SignatureMethodParameters
		{
			get
			{
				return FSignatureMethodParameters;
			}
			
			set
			{
				TElXMLSigProcessor ThisAccess = this;
				ThisAccess.SetSignatureMethodParameters(value);
			}
			
		}
		
		/// <summary>
		/// Handlers are multicast; each receives the processor, the reference URI and the reference
		/// itself.
		/// </summary>
		public event TSBXMLResolveReferenceEvent OnResolveReference
		{
			add
			{
				FOnResolveReference = Delegate.Combine(FOnResolveReference, value) as TSBXMLResolveReferenceEvent;
			}
			
			remove
			{
				FOnResolveReference = Delegate.Remove(FOnResolveReference, value) as TSBXMLResolveReferenceEvent;
			}
			
		}
		
		/// <summary>
		/// Frees the parameters only if this object created them, then forgets them either way,
		/// leaving the processor with no method parameters.
		/// </summary>
		public void ClearSignatureMethodParameters()
		{
			if (FOwnSignatureMethodParameters)
			{
				object temp_FSignatureMethodParameters = FSignatureMethodParameters;
				SBUtils.__Global.FreeAndNil(ref temp_FSignatureMethodParameters);
				FSignatureMethodParameters = (TElXMLAlgorithmParameters) temp_FSignatureMethodParameters;
			}
			else
			{
				FSignatureMethodParameters = null;
			}
			FOwnSignatureMethodParameters = false;
		}
	}
}
