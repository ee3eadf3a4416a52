/*
 * Holds the settings for XML Encryption processing and turns them into working objects: symmetric
 * ciphers and RSA key material. GetSymmetricCrypto maps a method code and key size to a cipher
 * built through the shared crypto provider manager. UpdateRSAKeyMaterial derives RSA material from
 * whichever key info is set (RSA, X.509 or PGP). It records in FOwnRSAKeyMaterial whether this
 * object must free that material. The EncryptedData object is created lazily, owned by the
 * processor and freed in Destroy.
 */
using SBUtils;
using SBBaseClasses;
using SBConstants;
using SBAEAD;
using SBBlockCiphers;
using SBCustomCertStorage;
using SBRSACommon;
using SBSharedResource;
using SBRandom;
using SBDLDBSSR;
using SBASN1Tree;
using SBASN1;
using SBHMAC;
using SBHashFunction;
using SBSCEP;
using SBSSLCommon;
using SBX509;
using SBKeyStorage;
using SBXMLCore;
using SBXMLDefs;
using SBBlowfish;
using SBPKCS8;
using SBCrypto;
using SBXMLSec;
using SBCMS;
using SBCAST128;
using SBCipher;
using SBStrUtils;
using SBAlgorithmIdentifier;
using SBCryptoProv;
using SBCustomCrypto;
using SBHMACAS;
using SBTwofish;
using SBXMLUtils;

/* Processor for XML Encryption standard */

namespace SBXMLEnc
{
	public class TElXMLEncProcessor : SBXMLSec.TElXMLProcessor
	{
		// Protected 
		protected string FMIMEType;
		/// <summary>
		/// Key-encryption key source read by UpdateRSAKeyMaterial; it is only referenced, and
		/// Destroy just drops the reference without freeing it.
		/// </summary>
		protected SBXMLSec.TElXMLKeyInfoData FKCKeyData;
		protected short FEncryptedDataType;
		protected short FEncryptionMethod;
		protected bool FEncryptKey;
		protected short FKeyEncryptionType;
		protected short FKeyTransportMethod;
		protected short FKeyWrapMethod;
		protected TElXMLEncryptedData FEncryptedData;

		protected SBPublicKeyCrypto.TElRSAKeyMaterial FRSAKeyMaterial;
		/// <summary>
		/// True when FRSAKeyMaterial must be freed by this object; set on the PGP path, false when
		/// the material belongs to RSA key info or a certificate.
		/// </summary>
		protected bool FOwnRSAKeyMaterial;
		/// <summary>
		/// Maps a method code and a key size in bytes to a cipher built by a temporary factory
		/// bound to FCryptoProviderManager; the factory is freed in the finally block, so the
		/// caller owns the returned cipher. Codes 1, 2 and 6 choose by key size 16, 24 or 32; for
		/// example code 1 with KeySize 24 takes the middle branch, while KeySize 20 throws 726017.
		/// Codes 0, 3, 4 and 5 ignore KeySize.
		/// </summary>
		protected SBSymmetricCrypto.TElSymmetricCrypto GetSymmetricCrypto(short AMethod, int KeySize)
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory;
			SBSymmetricCrypto.TElSymmetricCrypto result = null;
			factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try
			{
				factory.CryptoProviderManager = FCryptoProviderManager;
				switch (AMethod)
				{
					case 0:
						result = factory.CreateInstance(28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						break;
					case 1:
						if (KeySize == 16)
							result = factory.CreateInstance(28677, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						else
						{
							if (KeySize == 24)
								result = factory.CreateInstance(28678, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							else
							{
								if (KeySize == 32)
									result = factory.CreateInstance(28679, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
								else
									throw new SBXMLDefs.EElXMLEncryptionError(726017, "The length of AES key is either 128, 192 or 256 bits.");
							}
						}
						break;
					// Same three key sizes as code 1 but in GCM mode, with a fixed 16-byte tag
					// and, below, no padding; a bad size throws before TagSize is set, so result
					// is not null there.
					case 6:
						if (KeySize == 16)
							result = factory.CreateInstance(28677, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
						else
						{
							if (KeySize == 24)
								result = factory.CreateInstance(28678, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
							else
							{
								if (KeySize == 32)
									result = factory.CreateInstance(28679, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM);
								else
									throw new SBXMLDefs.EElXMLEncryptionError(726017, "The length of AES key is either 128, 192 or 256 bits.");
							}
						}
						result.TagSize = 16;
						break;
					case 2:
						if (KeySize == 16)
							result = factory.CreateInstance(28697, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						else
						{
							if (KeySize == 24)
								result = factory.CreateInstance(28698, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
							else
							{
								if (KeySize == 32)
									result = factory.CreateInstance(28699, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
								else
									throw new SBXMLDefs.EElXMLEncryptionError(726018, "The length of Camellia key is either 128, 192 or 256 bits.");
							}
						}
						break;
					case 3:
						result = factory.CreateInstance(28674, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
						break;
					case 4:
						result = factory.CreateInstance(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
						break;
					case 5:
						result = factory.CreateInstance(28704, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
						break;
				}
				// A code the switch does not list, for example 7, leaves result null and ends here
				// with 726029.
				if (result == null)
					throw new SBXMLDefs.EElXMLEncryptionError(726029, "The encryption method is incorrect.");
				// Only GCM (code 6) runs without padding; every other mode, including the
				// cmDefault ones, gets PKCS5 padding.
				if (AMethod != 6)
					result.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				else
					result.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			}
			finally
			{
				object tempobj = factory;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tempobj;
			}
			return result;
		}

		/// <summary>
		/// Rebuilds FRSAKeyMaterial from FKCKeyData: previous material is freed if owned, so the
		/// field stays null unless a source below yields RSA material, including when FKCKeyData is
		/// null. SecretKey asks for material that includes a private key.
		/// </summary>
		protected void UpdateRSAKeyMaterial(bool SecretKey)
		{
			SBX509.TElX509Certificate Cert;
			int I;
			SBPGPKeys.TElPGPCustomPublicKey PGPPublicKey;
			SBPGPKeys.TElPGPCustomSecretKey PGPSecretKey;
			SBPublicKeyCrypto.TElPublicKeyMaterial Key;
			object tempobj;
			if (FOwnRSAKeyMaterial)
			{
				tempobj = FRSAKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				FRSAKeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)tempobj;
			}
			else
			{
				FOwnRSAKeyMaterial = false;
				FRSAKeyMaterial = null;
			}
			// Now import key material from KeyData
			if (FKCKeyData == null)
				return;
			if (FKCKeyData is SBXMLSec.TElXMLKeyInfoRSAData)
			{
				FOwnRSAKeyMaterial = false;
				FRSAKeyMaterial = (FKCKeyData as SBXMLSec.TElXMLKeyInfoRSAData).RSAKeyMaterial;
			}
			else
			{
				if (FKCKeyData is SBXMLSec.TElXMLKeyInfoX509Data)
				{
					Cert = null;
					if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).Certificate != null)
						Cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).Certificate;
					else
					{
						// Without a single certificate, the head of the first chain is preferred,
						// else the first stored certificate.
						if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage != null && (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.Count > 0)
						{
							if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.ChainCount > 0)
								Cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[(FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.get_Chains(0)];
							else
								Cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[0];
							// When a private key is needed and the chosen certificate lacks one,
							// the storage is scanned and the first certificate with a private key
							// wins; if none has one, Cert ends null.
							if (Cert != null && SecretKey && !Cert.PrivateKeyExists)
							{
								Cert = null;
								for (I = 0; I < (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage.Count; I++)
								{
									if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[I].PrivateKeyExists)
									{
										Cert = (FKCKeyData as SBXMLSec.TElXMLKeyInfoX509Data).CertStorage[I];
										break;
									}
								}
							}
						}
					}
					// The certificate must carry RSA material and, if SecretKey is set, a private
					// key; the material stays owned by the certificate.
					if (Cert != null && Cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial && (SecretKey ? Cert.PrivateKeyExists : true))
					{
						FOwnRSAKeyMaterial = false;
						FRSAKeyMaterial = Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
					}
				}
				else
				{
					if (FKCKeyData is SBXMLSec.TElXMLKeyInfoPGPData)
					{
						// Material exported on this path is treated as owned: it is kept if RSA
						// and freed below otherwise.
						FOwnRSAKeyMaterial = true;
						Key = null;
						// For public-key work the public key is tried first, either the stored one
						// or the one linked to a stored secret key or subkey.
						if (!SecretKey)
						{
							if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey != null)
								PGPPublicKey = (FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey;
							else
							{
								if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey != null)
								{
									if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey is SBPGPKeys.TElPGPSecretKey)
										PGPPublicKey = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
									else
									{
										if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey is SBPGPKeys.TElPGPSecretSubkey)
											PGPPublicKey = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey as SBPGPKeys.TElPGPSecretSubkey).PublicKey;
										else
											PGPPublicKey = null;
									}
								}
								else
									PGPPublicKey = null;
							}
							if (PGPPublicKey != null)
								Key = PGPPublicKey.ExportKeyMaterial();
						}
						// Reached when SecretKey is set or no public key was found; the secret key
						// is taken directly or through a stored public key or subkey.
						if (Key == null)
						{
							if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey != null)
								PGPSecretKey = (FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).SecretKey;
							else
							{
								if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey != null)
								{
									if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey is SBPGPKeys.TElPGPPublicKey)
										PGPSecretKey = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey as SBPGPKeys.TElPGPPublicKey).SecretKey;
									else
									{
										if ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey is SBPGPKeys.TElPGPPublicSubkey)
											PGPSecretKey = ((FKCKeyData as SBXMLSec.TElXMLKeyInfoPGPData).PublicKey as SBPGPKeys.TElPGPPublicSubkey).SecretKey;
										else
											PGPSecretKey = null;
									}
								}
								else
									PGPSecretKey = null;
							}
							if (PGPSecretKey != null)
								Key = PGPSecretKey.ExportKeyMaterial();
						}
						if (Key is SBPublicKeyCrypto.TElRSAKeyMaterial)
							FRSAKeyMaterial = Key as SBPublicKeyCrypto.TElRSAKeyMaterial;
						else
						{
							tempobj = Key;
							SBUtils.__Global.FreeAndNil(ref tempobj);
							Key = (SBPublicKeyCrypto.TElPublicKeyMaterial)tempobj;
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates the encrypted data object on first use with the provider manager current at that
		/// moment; a later change to FCryptoProviderManager does not reach an existing instance.
		/// </summary>
		protected TElXMLEncryptedData GetEncryptedData()
		{
			if (FEncryptedData == null)
			{
				FEncryptedData = new TElXMLEncryptedData();
				FEncryptedData.CryptoProviderManager = FCryptoProviderManager;
			}
			TElXMLEncryptedData result = FEncryptedData;
			return result;
		}

		// Public 

		// constructor and destructor
		public TElXMLEncProcessor(SBBaseClasses.Component AOwner) : base(AOwner)
		{
			FMIMEType = SBXMLDefs.__Global.EmptyXMLString;
			FKCKeyData = null;
			FEncryptedDataType = 0;
			FEncryptionMethod = 0;
			FEncryptKey = false;
			FKeyEncryptionType = 0;
			FKeyTransportMethod = 0;
			FKeyWrapMethod = 0;
			FEncryptedData = null;
			FRSAKeyMaterial = null;
			FOwnRSAKeyMaterial = false;
		}
		public TElXMLEncProcessor() : this(null)
		{
		}
		/// <summary>
		/// Frees whatever encrypted data object is held, including one assigned through the setter,
		/// and frees RSA material only when owned.
		/// </summary>
		public override void Destroy()
		{
			object tempobj;
			tempobj = FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref tempobj);
			FEncryptedData = (TElXMLEncryptedData)tempobj;
			if (FOwnRSAKeyMaterial)
			{
				tempobj = FRSAKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempobj);
				FRSAKeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)tempobj;
			}
			else
				FRSAKeyMaterial = null;
			FKCKeyData = null;
			SBUtils.__Global.ReleaseString(ref FMIMEType);
			base.Destroy();
		}
		public SBXMLSec.TElXMLKeyInfoData KeyEncryptionKeyData
		{
			get
			{
				return FKCKeyData;
			}
			set
			{
				FKCKeyData = value;
			}
		}
		public TElXMLEncryptedData EncryptedData
		{
			get
			{
				TElXMLEncProcessor _this = this;
				return _this.GetEncryptedData();
			}
			set
			{
				FEncryptedData = value;
			}
		}
	}


}
