/*
 * Declares Unit, an empty subclass of this namespace's __Global, so the SSL server unit's global
 * members can also be reached through the name Unit.
 */
using SBSharedResource;
using SBASN1Tree;
using SBASN1;
using SBASN1OBjectID;
using SBParamObjects;
using SBSymmetricCrypto;
using SBUtils;
using SBConstants;
using SBBlowfish;
using SBCustomCertStorage;
using System.Security.Cryptography.X509Certificates;
using SBTripleDES;
using SBStrUtils;
using SBCertValidation;
using SBRDN;
using SBCertStorage;
using SBGeneralName;
using SBPrivateKeyInfo;
using SBRSA;
using SBX509Ext;
using SBRijndael;
using SBECC;
using SBRandom;
using SBEncoding;
using SBCrypto;
using SBX509;
using SBSSLConstants;
using SBCertChainValidator;
using SBPublicKeyCrypto;
using SBCRL;
using SBSSLCommon;
using SBGOSTCommon;
using SBGOST;
using SBX509Format;
using SBSM2;
using SBSM3;
using SBECCUtils;
using SBSM4;
using SBSM9;
using SBDSTU4145;
using SBIdentifiers;
using SBHashFunction;
using System.Security.Cryptography;
using System.IO.Compression;
using SBSSLSimple;


namespace SBSSLServer
{
	/// <summary>
	/// Adds no members; every static member reached through it comes from __Global.
	/// </summary>
	public class Unit : __Global
	/* Unit declaration */
	{
	}
}
