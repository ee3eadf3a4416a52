/*
 * Declares the instruction-code values a CRL entry can carry and how a CRL object factory chooses
 * between raw and standard objects.
 */
using List = System.Collections.Generic.List<object>;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security;
using SBASN1;
using SBBitConverter;
using SBUtils;
using SBDN;
using SBRDN;
using SBX509;
using SBX509Ext;
using SBCRL;
using SBX509Tables;
using SBConstants;
using SBRSA;
using SBStrUtils;
using SBSignatureFactory;
using SBSettings;
using SBBinaryTools;
using SBPublicKeyCrypto;
using SBInstructionCode;
using SBSharedResource;
using SBDSA;
using SBECC;
using SBCRLObjectFactory;
using SBCRLStorageCommon;


namespace SBCRL
{
	/// <summary>
	/// Mirrors the X.509 hold instruction codes none, call issuer and reject, numbered 0, 1 and 2
	/// in listed order.
	/// </summary>
	public enum TElInstructionCode
	{ 
		icNone,                      
		icCallIssuer,                
		icReject                     
	}

	/// <summary>
	/// cofmDefault at 0 is the default; cofmPreferRaw is 1 and cofmPreferStandard 2.
	/// </summary>
	public enum TSBCRLObjectFactoryMode
	{ 
		cofmDefault,                 
		cofmPreferRaw,               
		cofmPreferStandard           
	} 
}
