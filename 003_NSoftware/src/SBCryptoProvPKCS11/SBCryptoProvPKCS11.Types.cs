/*
 * Declares the PKCS#11 crypto provider's types: a filter delegate over token objects, context
 * operations and kinds, the operations that create token objects, and an event raised with the
 * public and private attribute sets prepared for such an operation.
 */
using List = System.Collections.Generic.List<object>;
using SBUtils;
using SBASN1;
using SBSharedResource;
using SBConstants;
using SBPublicKeyCrypto;
using SBStringList;
using SBPKCS11Consts;
using SBPKCS11;
using SBCryptoProv;
using SBCryptoProvPKCS11;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvPKCS11
{
    internal delegate bool TSBPKCS11ConditionalListFunc(object Sender, SBPKCS11Base.TElPKCS11Object Obj, byte[] ObjType, SBPKCS11Base.TElPKCS11Object AssociatedWithObj, object Data, SBCryptoProv.TElCPParameters Pars);

	public enum TSBPKCS11CryptoContextOperation
	{ 
		ccoUndefined,                
		ccoEncrypt,                  
		ccoDecrypt,                  
		ccoSign,                     
		ccoVerify,                   
		ccoSignDetached,             
		ccoVerifyDetached,           
		ccoHash                      
	}

	/// <summary>
	/// cctSymmetric, cctPublicKey and cctMAC are aliases of values 1, 2 and 4.
	/// </summary>
	public enum TSBPKCS11CryptoContextType
	{ 
		cctUndefined,                
		cctSymCrypto,                
		cctPKICrypto,                
		cctHash,                     
		cctHMAC,                     
		cctSymmetric = cctSymCrypto,
		cctPublicKey = cctPKICrypto,
		cctMAC = cctHMAC
	}

	public enum TSBPKCS11CryptoObjectOperation
	{ 
		pcooGenerateKeyPair,         
		pcooGenerateKey,             
		pcooCreatePublicKey,         
		pcooCreatePrivateKey,        
		pcooCreateDomainParams,      
		pcooCreateSecretKey,         
		pcooCreateCertificate,       
		pcooCreateData               
	}

    /// <summary>
    /// Operation says which of the eight pcoo kinds is in progress, e.g. pcooGenerateKeyPair;
    /// PubSet and PrivSet carry the public and private attribute lists for it.
    /// </summary>
    public delegate void TSBPKCS11CryptoProviderAttributesPreparedEvent(object Sender, SBCryptoProv.TElCustomCryptoKey CryptoKey, TSBPKCS11CryptoObjectOperation Operation, SBPKCS11Base.TElPKCS11AttributeList PubSet, SBPKCS11Base.TElPKCS11AttributeList PrivSet);
}
