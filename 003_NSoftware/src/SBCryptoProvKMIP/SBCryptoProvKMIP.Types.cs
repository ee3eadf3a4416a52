/*
 * Declares the KMIP crypto provider's types: a filter delegate for listing key container objects
 * by handle, the operation and kind a crypto context performs, the message encoding (TTLV, XML or
 * JSON), the managed object kinds and the transport.
 */
using System;
using List = System.Collections.Generic.List<object>;
using System.Security.Cryptography;
using SBUtils;
using SBASN1;
using SBConstants;
using SBX509;
using SBStringList;
using SBCryptoProv;
using SBCryptoProvKMIP;
using SBMemoryStream;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBSettings;
using SBHTTPSCommon;
using SBHTTPSClient;

namespace SBCryptoProvKMIP
{
    internal delegate bool TSBKMIPConditionalListFunc(System.Object Sender, TElKMIPCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, string AssociatedWithHandle, System.Object Data, SBCryptoProv.TElCPParameters Pars);

	public enum TSBKMIPCryptoContextOperation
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

	public enum TSBKMIPCryptoContextType
	{ 
		cctUndefined,                
		cctSymCrypto,                
		cctPKICrypto,                
		cctHash,                     
		cctHMAC                      
	}
	public enum TSBKMIPCryptoEncoderType
	{ 
		kcetTTLV,                    
		kcetXML,                     
		kcetJSON                     
	}
	/// <summary>
	/// cotUnknown comes last here, at 5, so the default value 0 is cotSymKey rather than unknown.
	/// </summary>
	public enum TSBKMIPCryptoObjectType
	{ 
		cotSymKey,                   
		cotPrivKey,                  
		cotPubKey,                   
		cotCert,                     
		cotData,                     
		cotUnknown                   
	}
	/// <summary>
	/// HTTP is the only transport, value 0.
	/// </summary>
	public enum TSBKMIPCryptoTransportType
	{ 
		kcttHTTP                     
	}
}
