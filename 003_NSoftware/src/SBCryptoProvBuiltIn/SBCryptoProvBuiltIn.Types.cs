/*
 * Declares the callback types and enumerations of the built-in crypto provider: a filter delegate
 * for listing key container objects, the operation and kind a crypto context performs, password
 * hooks for protecting and unprotecting stored objects and key storage file elements, and the
 * hardware-use policy.
 */
using System;
using System.Collections.Generic;
using List = System.Collections.Generic.List<object>;
using SBSharedResource;
using SBUtils;
using SBHashFunction;
using SBBlockCipher;
using SBStrUtils;
using SBASN1;
using SBCertValidation;
using SBPBKDF2;
using SBBinaryTools;
using SBPKCS5;
using SBPKCS12;
using SBPKCS8;
using SBPEM;
using SBDSA;
using SBECC;
using SBRSA;
using SBCryptoProv;
using SBConstants;
using SBCustomCrypto;
using SBCryptoProvBuiltIn;
using SBSettings;
using SBRandom;
using SBOSRandom;
using SBMarvin32Random;
using SBCryptoProvPKCS11;
using SBCryptoProvAPI;
using SBCryptoProvKMIP;
using SBCryptoProvBuiltInPKI;
using SBCryptoProvBuiltInSym;

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// Returns a bool verdict per object context; ObjType is a raw byte array rather than an enum,
	/// and AssociatedWithObjCtx, Data and Pars are passed alongside.
	/// </summary>
	public delegate bool TSBBuiltInConditionalListFunc(System.Object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, System.Object Data, TElCPParameters Pars);

	public enum TSBBuiltInCryptoContextOperation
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
	/// The ccx names are aliases: ccxSymmetric equals cctSymCrypto (1), ccxAsymmetric cctPKICrypto
	/// (2) and ccxHash cctHash (3).
	/// </summary>
	public enum TSBBuiltInCryptoContextType
	{ 
		cctUndefined,                
		cctSymCrypto,                
		cctPKICrypto,                
		cctHash,                     
		ccxSymmetric = cctSymCrypto,
		ccxAsymmetric = cctPKICrypto,
		ccxHash = cctHash
	}

	/// <summary>
	/// Protection hooks return both a password and a hint by ref; DoContinue returns whether to go
	/// on.
	/// </summary>
	public delegate void TSBBuiltInCryptoProvProtectionPasswordNeededEvent(System.Object Sender, TElBuiltInProtectedObjectInfo Info, ref string Password, ref string PasswordHint, ref bool DoContinue);

	/// <summary>
	/// TryAgain lets the handler ask for another attempt after a wrong password.
	/// </summary>
	public delegate void TSBBuiltInCryptoProvUnprotectionPasswordInvalidEvent(System.Object Sender, TElBuiltInProtectedObjectInfo Info, ref bool TryAgain);

	/// <summary>
	/// Unprotection hooks receive the stored hint as input and return only the password.
	/// </summary>
	public delegate void TSBBuiltInCryptoProvUnprotectionPasswordNeededEvent(System.Object Sender, TElBuiltInProtectedObjectInfo Info, string PasswordHint, ref string Password, ref bool DoContinue);

	/// <summary>
	/// Same shape as the provider-level hooks, but scoped to one key storage file element and its
	/// protection info.
	/// </summary>
	public delegate void TSBCKSFProtectionPasswordNeededEvent(System.Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref string Password, ref string PasswordHint, ref bool DoContinue);

	public delegate void TSBCKSFUnprotectionPasswordInvalidEvent(System.Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref bool TryAgain);

	public delegate void TSBCKSFUnprotectionPasswordNeededEvent(System.Object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, string PasswordHint, ref string Password, ref bool DoContinue);
	/// <summary>
	/// hcupAuto at 0 is what an unset field holds; hcupEnable is 1 and hcupDisable 2.
	/// </summary>
	public enum TSBHardwareCryptoUsePolicy
	{ 
		hcupAuto,                    
		hcupEnable,                  
		hcupDisable                  
	}
}
