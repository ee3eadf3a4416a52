/*
 * Declares the certificate-embedding choices for WS-Security signing.
 */
namespace SBXMLSOAPSecurity
{
using SBX509;
using System.Security.Cryptography.X509Certificates;
using SBXMLSec;
using SBXMLSig;
using SBBinaryTreeBase;
using SBCert2Mapper;
using SBCertValidity;
using SBCustomCertStorage;
using SBSAMLCore;
using SBTrust;
using SBTokenStorage;
using SBUserTokenStorage;
using SBXMLCore;
using SBXMLSOAP;
using SBSearchTrees;
using SBPublicKeyCrypto;
using SBCertValidatorBase;
using SBCAPI;
using SBSHA;
using SBHashFunction;
using SBChainVerifier;
using SBUtils;
using SBArrayList;
using SBXMLDefs;
using SBCryptoProv;
using SBWinCertStorage;
using SBKeyStorage;
using SBCertValidator;
using SBConstants;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// None is 4, not 0, so a zeroed value is InSignature. Reference and Other are pinned to 5 and 6,
/// the next numbers after None.
/// </summary>
public enum TSBXMLWSSEmbedCertificate : int
{
	InSignature,
	InBinarySecurityToken,
	InSignedBinarySecurityToken,
	InBinarySecurityTokenAndSignature,
	None,
	// other names the callers use
	Reference = 5,
	Other = 6
}
#pragma warning restore
}
