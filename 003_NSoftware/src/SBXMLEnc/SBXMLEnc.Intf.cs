/*
 * Declares the callback used to supply key data for an encrypted XML element.
 */
namespace SBXMLEnc
{
using SBTSPClient;
using SBTSPCommon;
using SBX509;
using SBASN1;
using SBAlgorithmIdentifier;
using SBPublicKeyCertStorage;
using SBCustomCertStorage;
using SBRDN;
using SBCertChain;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSigVal;
using SBConstants;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBXMLSec;
using SBXMLCanon;
using SBXMLUtils;
using SBLists;
using SBWinCertStorage;
using SBKeyStorage;
using SBHashFunction;
using SBBlowfish;
using SB3DES;
using SBNamedPipes;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// Returns a bool and takes KeyData by ref, so a handler can both report an outcome and hand back a
/// key-info object. PrevResult only passes an int in.
/// </summary>
public delegate bool TSBXMLDecryptKeyDataEvent(object Sender, TElXMLDOMElement EncryptedData, TElXMLDecryptor Decryptor, int PrevResult, ref TElXMLKeyInfoData KeyData);
#pragma warning restore
}
