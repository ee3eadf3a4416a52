		
/*
 * Declares Unit, a class with only a public parameterless constructor that inherits everything
 * else from the namespace's __Global class. Its members are exactly what __Global provides.
 */
using SBBaseClasses;
using SBCRLCommon;
using SBCRLStorage;
using SBCertValidation;
using SBSimpleBase;
using SBPKCS12;
using SBCustomCertStorage;
using SBMessageDigest;
using SBCrypto;
using SBASN1;
using SBHashFunction;
using SBConstants;
using SBRSA;
using SBXMLParser;
using SBCompatibility;
using SBRDN;
using SBMerkleTree;
using SBOCSPCommon;
using SBX509;
using SBStrUtils;
using SBBinaryTreeUtils;
using SBCertStorageType;
using SBDSA;
using SBPGPKeys;
using SBCRLStorageCommon;
using SBCryptoProv;
using SBSHA2;
using SBMath;
using SBPGPDefs;
using SBDateTime;
using SBPrivateKeyInfo;
using SBUtils;
using SBAlgorithmIdentifier;
using SBURIUtils;
using SBCRL;
using SBCert;
using SBSHA3;
using SBPGPUtils;
using SBKeyedHashFunction;
using TLongWordArray = SBSHA2.TLongWordArray;
using SBOCSPClient;
using SBTSPClient;
using SBASN1Tree;
using SBPublicKeyInfo;
using TSHA2_32bitWords = SBSHA2.TSHA2_32bitWords;
using TSHA2_64bitWords = SBSHA2.TSHA2_64bitWords;
using TSHA3_64bitWords = SBSHA3.TSHA3_64bitWords;
using SBStringList;
using SBLists;
using SBTSPCommon;
using SBXMLCore;
namespace SBXMLAdES
{
	/// <summary>
	/// Adds no members of its own, so any behaviour comes from __Global.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
