/*
 * Answers a principal-search-property-set report by listing every registered property marked as
 * searchable. Each such property gets a principal-search-property element that holds a description
 * with an xml:lang attribute and a prop element containing an empty element named after the
 * property. The document is then sent with status 200.
 */
using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLUtils;

using SBHTTPCommon;
using SBHTTPSConsts;
using SBHTTPSCommon;
using SBHTTPSClasses;
using SBHTTPSServer;

using SBInetUtil;
using SBDigitalSignature;
using SBCustomCertStorage;
using SBVCard;
using SBX509;
using SBPKCS12;
using SBNameValuePair;
using SBHashtable;
using SBCustomCrypto;
using SBTypes;
using SBConstants;
using SBCharset;
using SBSystem;

using System.ComponentModel;
using System.Runtime;
using SBWebDAVConsts;
using SBWebDAVCommon;
using SBWebDAVDefs;
using SBCustomFSAdapter;
using SBBaseClasses;
using SBSimpleSymmetricCrypto;
using SBWebDAVPropertyBackend;
using SBWebDAVACLDefs;
using SBWebDAVACLUtils;
using SBWebDAVPrincipalBackend;
using SBLists;
using SBHTTPServer;
using SBMIME;
using SBASN1Tree;
using SBLogger;
using SBPDF;
using SBRASN1Tree;
using SBPGPKeys;
using SBPGPCommon;
using SBMD5;
using SBWebDAVClasses;
using SBWebDAVSecurityUtil;
using SBGZip;
using SBCal;
using SBVCardCommon;
using SBMessage;
using SBCalDefs;
using SBPKCS10;
using SBPKCS7;
using SBWebDAVMessageStorage;
using SBCalDAVClasses;
using SBCardDAVClasses;
using SBWebDAVSchedulingMessageStorage;
using SBCro;
using SBHashFunction;
using SBCalDAVUriResolver;
using SBCardDAVUriResolver;
using SBCrc32;
using SBCardDAVUtils;
using SBUTF8String;
using SBCalDAVUtils;
using SBMIMEUtility;
using SBDKIM;
using SBJSON;
using SBShortMessages;
using SBSMTPCommon;
using SBSMTPClient;
using SBRandom;
using SBSASLCommon;
using SBUTF16String;
using SBOValue;
using SBWebDAVServer;
using SBJWT;
using SBWebDAVHTTPHandler;
using SBPDFCore;
using SBPDFAcroForms;
using SBHTTPServer2000;
using SBSOAP;
using SBCalDAVCommon;
using SBCardDAVCommon;
using SBWebDAVSchedulingCommon;
using SBCalSched;
using SBBlackbox;
using SBMessageStorage;
using SBSynchroRecord;
using SBVSSWriter;
using SBMessageValidator;
using SBSharedResource;
using SBCalDAVQueryStore;
using SBMCUtils;
using SBMimeCommon;
using SBCardDAVQueryStore;
using SBPasswordVault;
using SBWebDAVPlasticFS;
using SBPasswordUtils;
using SBSettings;
using SBCMSUtils;
using SBCertValidation;
using SBSecureString;
using SBKDF;
using SBCertValidator;
using SBIdentifierConsts;
using SBWebDAVFSAdapter;
namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : TElTransportControlBase
	{
		protected internal void ProcessPrincipalSearchPropertySetReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
		{
			TElWebDAVServer Server = this;
			// Only Depth zero is accepted. Base is not read, so the report body does not change
			// the answer.
			if (Depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero) {
				Server.DoStatusCode(400);
				return;
			}
			SBXMLCore.TElXMLDOMDocument Document = new SBXMLCore.TElXMLDOMDocument();
			SBXMLCharsets.TElXMLCodec Codec = new SBXMLCharsets.TElXMLUTF8Codec();
			Codec.WriteBOM = false;
			try
			{
				SBXMLCore.TElXMLDOMElement SpsElem = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "principal-search-property-set"));
				Document.AppendChild(SpsElem);
				SBXMLCore.TElXMLDOMElement pspElem, descElem, propElem;
				TElWebDAVProperty Prop;
				int i;
				// The loop takes its upper bound from FPropList and fetches each property through
				// GetPropertyByIndex with the same index.
				int stopCount5 = FPropList.Count - 1;
				for (i = 0; i <= stopCount5; i++) {
					Prop = Server.GetPropertyByIndex(i);
					if (Prop.Search) {
						pspElem = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "principal-search-property"));
						SpsElem.AppendChild(pspElem);
						descElem = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "description"));
						descElem.TextContent = Prop.Description;
						// The lang attribute is placed in the XML namespace, which gives xml:lang
						// with the value of DescLang.
						descElem.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "lang", Prop.DescLang);
						pspElem.AppendChild(descElem);
						// descElem is reused for the DAV: prop wrapper, which holds one empty
						// element in the property's own namespace and with its own name.
						descElem = Document.CreateElementNS("DAV:", Server.AppendPrefix("DAV:", "prop"));
						pspElem.AppendChild(descElem);
						propElem = Document.CreateElementNS(Prop.NS, Server.AppendPrefix(Prop.NS, Prop.Name));
						descElem.AppendChild(propElem);
					}
				}
				Document.SaveToStream(FResponse, 0, Codec);
				// This report answers with 200 and a single document, not a 207 multistatus. With
				// no searchable properties the root element stays empty.
				Server.DoStatusCode(200);
			}
			finally
			{
				object TempObj = Codec; SBUtils.__Global.FreeAndNil(ref TempObj); Codec = (SBXMLCharsets.TElXMLCodec)TempObj;
				object TempObj2 = Document; SBUtils.__Global.FreeAndNil(ref TempObj2); Document = (SBXMLCore.TElXMLDOMDocument)TempObj2;
			}
		}
	}
}
