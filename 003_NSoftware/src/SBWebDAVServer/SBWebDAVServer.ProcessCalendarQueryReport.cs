/*
 * Routes CalDAV calendar reports. A free-busy-query body is answered by ProcessFreeBusyReport, and
 * every other report goes to the PROPFIND processing with Base and a true flag. The free-busy path
 * first checks that a free-busy handler is set, that the URL is a directory and that the user
 * holds privilege bit 256. It then parses the time range from the body and writes the calendar the
 * handler returns as text/calendar with status 200.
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
		protected internal void ProcessCalendarQueryReport(SBWebDAVCommon.TSBWebDAVDepth Depth, SBXMLCore.TElXMLDOMElement Base)
		{
			TElWebDAVServer Server = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlDontDump) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessCalendarQueryReport", "Depth: " + SBStrUtils.__Global.IntToStr((int)Depth));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessCalendarQueryReport", "Base LocalName: " + Base.LocalName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessCalendarQueryReport", "Base: " + Base.InnerXML);
			}
			// The choice rests only on Base's local name, so its namespace is not checked here.
			if (SBStrUtils.__Global.StringEquals(Base.LocalName, "free-busy-query")) {
				Server.ProcessFreeBusyReport(Base);
			} else {
				Server.ProcessPropfindReq(Base, true);
			}
		}
		protected internal void ProcessFreeBusyReport(SBXMLCore.TElXMLDOMElement Base)
		{
			TElWebDAVServer Server = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlDontDump) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessFreeBusyReport", "Base LocalName: " + Base.LocalName);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessFreeBusyReport", "Base: " + Base.InnerXML);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessFreeBusyReport", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			// Without an FOnCalculateFreeBusy handler the reply is 403, before any other check
			// runs.
			if (Server.CalDAVOptions.FOnCalculateFreeBusy == null) {
				Server.DoStatusCode(403);
				return;
			}
			// Only a directory URL is accepted. A file or a resource of any other type also gets
			// 403.
			SBCustomFSAdapter.TSBFileType FileType = Server.ResourceType(FCurrentRequest.URL);
			if (FileType != SBCustomFSAdapter.TSBFileType.sftDirectory) {
				Server.DoStatusCode(403);
				return;
			}
			// Privs starts at -1, with all bits set. The mask test applies only when
			// DoGetUserPrivileges returns true; when it returns false, the request goes on without
			// a privilege test.
			int Privs = -1;
			if (Server.DoGetUserPrivileges(FCurrentRequest.URL, ref Privs)) {
				// Bit 256 must be set in Privs. For example, Privs = 3 gives 3 & 256 = 0, so the
				// request ends through ReportNeedPrivileges instead of a plain status code.
				if ((Privs & 256) != 256) {
					Server.ReportNeedPrivileges(FCurrentRequest.URL, 256);
					return;
				}
			}
			TElWebDAVFreeBusyRequest FBRequest = new TElWebDAVFreeBusyRequest();
			try
			{
				// A body that TElWebDAVFreeBusyRequest cannot load ends with 400, and the finally
				// block still frees FBRequest.
				if (!FBRequest.LoadFromXML(Base)) {
					Server.DoStatusCode(400);
					return;
				}
				// The handler receives the request URL and the start and end of the parsed time
				// range. A null result is answered with 500.
				SBVCard.TElVCalendar Result = Server.CalDAVOptions.FOnCalculateFreeBusy(this, FCurrentRequest.URL, FBRequest.TimeRange.Start, FBRequest.TimeRange.End_);
				if (Result == null) {
					Server.DoStatusCode(500);
					return;
				}
				try
				{
					// This method owns the returned calendar. It is written to FResponse, the
					// content type becomes text/calendar, and the finally block frees it even if
					// saving throws.
					Result.SaveToStream(FResponse);
					FCurrentResponse.ContentType = "text/calendar";
					Server.DoStatusCode(200);
				}
				finally
				{
					object TempObj = Result; SBUtils.__Global.FreeAndNil(ref TempObj); Result = (SBVCard.TElVCalendar)TempObj;
				}
			}
			finally
			{
				object TempObj2 = FBRequest; SBUtils.__Global.FreeAndNil(ref TempObj2); FBRequest = (TElWebDAVFreeBusyRequest)TempObj2;
			}
		}
	}
}
