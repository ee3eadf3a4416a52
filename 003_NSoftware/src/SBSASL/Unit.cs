/*
 * Declares an empty class Unit in the SBSASL namespace that derives from SBUtils.__Global and adds
 * no members of its own.
 */
using SBSASLCommon;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBRndGen;
using SBUITypes;
using SBPEM;
using SBASN1Tree;
using SBSymmetricCrypto;
using SBRandom;
using SBMath;
using SBRSA;
using SBRSAUtils;
using SBTimeValidation;
using SBTSPCommon;
using SBSP800_38BConst;
using SBSP800_38B;
using SBAES;
using SBCMAC;
using SBHash;
using SBECCUtils;
using SBECC;
using SBECCConst;
using SBPKIConst;
using SBPublicKeyCrypto;
using SBHTTPSConstants;
using SBUTF;
using SBLog;
using SBLists;
using SBBaseClasses;
using SBStringList;
using SBLDAPConstants;
using SBGOST28147Constants;
using SBCryptoProv;
using SBHashFunction;
using SBPasswordBasedEncryption;
using SBMessageDigestEncryption;
using SBDigestInfoCrypto;
using SBPEMUtils;
using SBSockets;
using SBHTTPS;
using SBDumper;
using SBTCPCustom;
using SBTypeNetworkDiscovery;
using SBX509Extensions;
using SBX509;
using SBPFXCommon;
using SBPFX;
using SBPFXUtils;
using SBPKCS12;
using SBPKCS12Utils;
using SBNCrypto;
using SBNCryptoUtils;
using SBAppRes;
using SBX509Utils;
using SBDataCoding;
using SBExprParser;
using SBJSONUI;
using SBJSON;
using SBPListSets;
using SBCsr;
using SBCertValidation;
using SBGeneralizedTime;
using SBOCSP;
using SBCustomCertStorage;
using SBAudit;
using SBWinCertStorage;
using SBEncryption;
using SBBinaryReader;
using SBUniProvider;
using SBSharedResource;
using SBKAZTS;
using SBASN1;
using SBASN1Utils;

namespace SBSASL
{
	/// <summary>
	/// C# lets inherited static members be reached through a derived class name, so any static
	/// member of SBUtils.__Global can also be written as Unit.Member inside SBSASL. An instance can
	/// be created only if the base type has an accessible constructor.
	/// </summary>
	public class Unit : SBUtils.__Global
	{

	}
}
