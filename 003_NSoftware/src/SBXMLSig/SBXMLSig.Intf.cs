/*
 * Declares the remote-sign and reference-resolution callbacks for XML signatures.
 */
namespace SBXMLSig
{
using SBXMLSec;
using SBXMLSigBase;
using SBAlgorithmIdentifier;
using SBXMLCore;
using SBHashFunction;
using SBDigSigConstants;
using SBPublicKeyCrypto;
using SBUtils;
using SBConverter;
using SBXMLDefs;
using SBXMLConsts;
using SBMD;
using SBSHA;
using SBRSA;
using SBSymmetricCrypto;
using SBSimpleSymmetricCrypto;
using SB3DES;
using SBDSA;
using SBECDSA;
using SBECDH;
using SBDH;
using SBHMAC;
using SBPEM;
using SBPKIConsts;
using SBASN1Tree;
using SBASN1;
using SBCrypto;
using SBPublicKeyCert;
using SBX509;
using SBRDN;
using SBBDTSubjectKeyIdentifier;
using SBXMLSigConsts;
using SBXMLSigVal;
using SBBlowfish;
using SBChainBuilder;
using SBVerifier;
using SBChainVerifier;
using SBDSIGTransforms;
using SBXMLEnc;
using SBStringList;
using SBConstants;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// Takes Hash in and returns the result through ref SignedHash rather than a return value.
/// </summary>
public delegate void TSBXMLRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);
/// <summary>
/// Returns nothing. A handler works through the TElXMLReference object it is given along with the
/// URI.
/// </summary>
public delegate void TSBXMLResolveReferenceEvent(object Sender, string URI, TElXMLReference Reference);
#pragma warning restore
}
