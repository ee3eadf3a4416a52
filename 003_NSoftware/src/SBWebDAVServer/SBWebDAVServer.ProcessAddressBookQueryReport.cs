/*
 * Handles the CardDAV address book query report by passing the request straight to the server's
 * general PROPFIND processing.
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
		/// <summary>
		/// Depth and Base are only part of the signature. Neither is passed on, so the content of
		/// the report body has no effect in this method.
		/// </summary>
		protected internal void ProcessAddressBookQueryReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
		{
			// Server is simply this instance, kept as a local alias in the same way as in the
			// other report handlers.
			TElWebDAVServer Server = this;
			// The parameterless ProcessPropfindReq overload is used here. The calendar query path
			// instead passes Base and a true flag to another overload.
			Server.ProcessPropfindReq();
		}
	}
}
