/*
 * Declares public-key operation names and the RSA key format and crypto type choices.
 */
using System.Collections.Generic;
using List = System.Collections.Generic.List<object>;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// okWrap is 6 and okUnwrap 7, after pkoVerifyDetached at 5; the remaining ok and kok names are
	/// aliases, e.g. kokDecrypt equals pkoDecrypt, 1.
	/// </summary>
	public enum TSBBuiltInPublicKeyOperation
	{ 
		pkoEncrypt,                  
		pkoDecrypt,                  
		pkoSign,                     
		pkoSignDetached,             
		pkoVerify,                   
		pkoVerifyDetached,           
		okWrap,
		okUnwrap,
		okDecrypt = pkoDecrypt,
		okSign = pkoSign,
		okVerify = pkoVerify,
		kokEncrypt = pkoEncrypt,
		kokDecrypt = pkoDecrypt,
		kokSign = pkoSign,
		kokVerify = pkoVerify
	}

	public enum TSBBuiltInRSACryptoKeyFormat
	{ 
		rsaPKCS1,                    
		rsaOAEP,                     
		rsaPSS                       
	}
	public enum TSBBuiltInRSAPublicKeyCryptoType
	{ 
		rsapktPKCS1,                 
		rsapktOAEP,                  
		rsapktPSS,                   
		rsapktSSL3                   
	}
}
