/*
 * Declares CMC support types: whether Full PKI data is binary or Base64, a per-signature callback
 * whose ref Continue carries the handler's choice back, and the kinds of tagged certificate
 * request.
 */
using System;
using System.Collections.Generic;
using List = System.Collections.Generic.List<object>;
using SBSymmetricCrypto;
using SBDSTU;
using SBStrUtils;
using SBX509;
using SBX509Ext;
using SBUtils;
using SBPublicKeyCrypto;
using SBCMS;
using SBConstants;
using SBRDN;
using SBASN1;
using SBSHA256;
using SBRSA;
using SBPKCS12;
using SBPEM;
using SBPKCS10;
using SBPKCS8;
using SBCertGen;
using SBCMC;
using SBHashFunction;


namespace SBCMC
{
	public enum TSBFullPKIFormat
	{ 
		fpfBinary,                   
		fpfBase64                    
	}

    public delegate void TSBFullPKISignatureEvent(System.Object Sender, TElCMSSignature Signature, ref bool Continue);

	/// <summary>
	/// trtUnknown at 0 is the default; trtExternal is 3.
	/// </summary>
	public enum TSBTaggedRequestType
	{ 
		trtUnknown,                  
		trtPKCS10,                   
		trtCRMF,                     
		trtExternal                  
	}
}
