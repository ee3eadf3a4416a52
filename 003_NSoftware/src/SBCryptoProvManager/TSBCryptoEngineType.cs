/*
 * Names the crypto engine a provider manager can use: default, FIPS or custom, where FIPS refers
 * to the US standard for validated cryptographic modules; cetDefault at 0 is what an unset field
 * holds.
 */
using List = System.Collections.Generic.List<object>;
using System.Security.Cryptography;
using List1 = System.Collections.Generic.List<SBSettings.TSBCryptoProviderInfo>;
using SBUtils;
using SBASN1;
using SBStrUtils;
using SBCRL;
using SBStringList;
using SBPublicKeyCrypto;
using SBSHA1;
using SBAsymmetricKeyUtils;
using SBBase64;
using SBECC;
using SBX509;
using SBDSA;
using SBConstants;
using SBRSA;
using SBSignatureFactory;
using SBPKCS12;
using SBSettings;
using SBHashFunction;
using SBCryptoProv;
using SBCryptoProvManager;
using SBCryptoProvBuiltIn;
using SBCryptoProvAPI;
using SBRDN;

namespace SBCryptoProvManager
{
	public enum TSBCryptoEngineType
	{ 
		cetDefault,                  
		cetFIPS,                     
		cetCustom                    
	}
}
