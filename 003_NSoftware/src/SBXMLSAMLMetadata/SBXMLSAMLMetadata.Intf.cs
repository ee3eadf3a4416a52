/*
 * Declares SAML metadata enums for contact type, key use and root element shape, and an event for
 * walking entity descriptors.
 */
namespace SBXMLSAMLMetadata
{
using SBDemoAppSettings;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBConverter;
using SBPublicKeyCrypto;
using SBCrypto;
using SBDigSigConstants;
using SBCustomCertStorage;
using SBCertValidator;
using SBCertValidatorBase;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSig;
using SBXMLSigVal;
using SBXMLConsts;
using SBHashFunction;
using SBSHA;
using SBXMLSAML;
using SBSAMLCore;
using SBXMLSecurity;
using SBRSA;
using SBXMLEnc;
using SBTrust;
using SBClientAuthVendors;
using SBHTTPCommon;
using SBStringList;
using SBXMLUtils;
using SBCertChain;
using SBUtils;
using SBXMLSetting;
using SBAlgorithmIdentifier;
using SBConstants;
using SBDSA;
using SBMD;
using SBXMLSAMLMetadataValidator;
using SBSimpleHTTPServer;
using SBHTTPServer;
using SBHTTPSClient;
using SBSocket;
using SBSocketBase;
using SBHTTPConnector;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// Stop is ref, so a handler's assignment to it reaches the raiser.
/// </summary>
public delegate void TSBSAMLChooseMetadataDescriptorEvent(object Sender, TElSAMLEntityDescriptorElement Descriptor, ref bool Stop);
public enum TSBSAMLContactType : int
{
	sctTechnical,
	sctSupport,
	sctAdministrative,
	sctBilling,
	sctOther
}
/// <summary>
/// kuBoth aliases skuNone at 0, so a zeroed value carries both names and Enum.ToString may print
/// either. kuEncryption and kuSigning alias 1 and 2.
/// </summary>
public enum TSBSAMLKeyUse : int
{
	skuNone,
	skuEncryption,
	skuSigning,
	// other names the callers use
	kuBoth = skuNone,
	kuEncryption = skuEncryption,
	kuSigning = skuSigning
}
public enum TSBSAMLMetaRootElementType : int
{
	mretUnknown,
	mretSingleEntity,
	mretMultipleEntities
}
#pragma warning restore
}
