/*
 * Routes each HTTP request to a handler by method, creates CalDAV calendar collections for
 * MKCALENDAR, and writes the finished response back to the client. ProcessRequest either sets one
 * of the FRedirectToAddressBook/FRedirectToCalendar flags for well-known URLs or calls a handler.
 * Handlers record a status through DoStatusCode and leave body content in FResponse or FRespXML.
 * SendResponse later reads those flags and buffers and builds either a redirect or the buffered
 * body. It runs SetResponseHeaders, sends headers and data through FHTTPSServer, and closes the
 * connection when the client asked for it.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBCustomFSAdapter;
using SBDumper;
using SBDynArrays;
using SBExternalRef;
using SBHTTPHelpers;
using SBHTTPSCommon;
using SBHTTPSConnection;
using SBHTTPSServer;
using SBLists;
using SBMessages;
using SBNames;
using SBRBTree;
using SBSharedResource;
using SBStringList;
using SBStrUtils;
using SBTimer;
using SBUtils;
using SBWebDAVCommon;
using SBWebDAVURIConst;
using SBWebDAVXMLConst;
using SBX509;
using SBXMLCharsets;
using SBXMLCore;
using SBXMLDefs;
using SBXMLUtils;
using SBConditionConst;
using SBACL;
using SBAlgorithm;
using SBKernelCryptoUtils;
using SBKernelJSONBase;
using SBHT;
using SBShellUtils;
using SBKernelX509;
using SBWebDAVOPChecker;

namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Creates the directory first, then writes default DAV properties, parses the body and
		/// answers with the requested properties; the failed flag ties the directory's survival to
		/// reaching the end of the main try block.
		/// </summary>
		protected internal void ProcessMkCalendarReq()
		{
			SBWebDAVServer.TElWebDAVProperty property = null;
			int errorCode = 0;
			bool isCollection = false;
			string parentURL = "";
			int privileges = 0;
			bool setAsCalendar = false;
			if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessMkCalendarReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			// CalDAV must be enabled and the request must carry a body; either missing gives 400
			// before anything is created.
			if ((!CalDAVOptions.UseCalDAV) || (FData.Length == 0L))
			{
				DoStatusCode(400);
				return;
			}
			// An existing resource at the target URL is refused with 423, and the error XML placed
			// in FRespXML is written out later by SendResponse.
			if (ResourceExists(FCurrentRequest.URL, ref isCollection))
			{
				FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:resource-must-be-null/></D:error>";
				DoStatusCode(423);
				return;
			}
			parentURL = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
			try
			{
				// Bit 8 must be set in the parent's privileges; for example privileges 6 gives 6 &
				// 8 = 0 and the missing privilege is reported. If DoGetUserPrivileges returns
				// false, the check is skipped and creation goes ahead.
				if (DoGetUserPrivileges(parentURL, ref privileges) && ((privileges & 8) != 8))
				{
					ReportNeedPrivileges(parentURL, (short)(8));
					return;
				}
			}
			finally
			{
				// Runs on the early return above as well, so parentURL is released on both paths.
				SBUtils.__Global.ReleaseString(ref parentURL);
			}
			// A nonzero result from DirectoryMake stops the request; the code 103427 becomes 409
			// and any other nonzero code becomes 500.
			errorCode = FFSAdapter.DirectoryMake(FCurrentRequest.URL);
			if (errorCode != 0)
			{
				if (errorCode == 103427)
				{
					DoStatusCode(409);
				}
				else
				{
					DoStatusCode(500);
				}
				return;
			}
			SBXMLCore.TElXMLDOMDocument requestDoc = null;
			SBXMLCore.TElXMLDOMDocument responseDoc = null;
			SBXMLCharsets.TElXMLCodec codec = null;
			SBXMLCore.TElXMLDOMNode rootNode = null;
			SBXMLCore.TElXMLDOMNode node = null;
			SBXMLCore.TElXMLDOMNode responseNode = null;
			SBXMLCore.TElXMLDOMNode propStatNode = null;
			SBLists.ArrayList properties = null;
			SBStringList.TElStringList values = null;
			// Stays true until the end of the try block, so every early return (bad XML, wrong
			// root, missing set or prop, handler refusal) and any exception removes the directory
			// just made.
			bool failed = true;
			// These defaults are written before the body is parsed, and 201 is set now; it is
			// replaced by 207 only if a properties response is built below.
			property = GetProperty("DAV:", "getcontenttype");
			property.Write(FCurrentRequest.URL, "httpd/unix-directory");
			property = GetProperty("DAV:", "getcontentlanguage");
			property.Write(FCurrentRequest.URL, SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));
			property = GetProperty("DAV:", "getetag");
			// The entity tag is a random 20-character string generated once at creation.
			property.Write(FCurrentRequest.URL, SBWebDAVCommon.__Global.GenerateRandomStr(20));
			property = GetProperty("DAV:", "displayname");
			property.Write(FCurrentRequest.URL, SBWebDAVCommon.__Global.URLExtractResourceName(FCurrentRequest.URL));
			DoStatusCode(201);
			requestDoc = new SBXMLCore.TElXMLDOMDocument();
			responseDoc = new SBXMLCore.TElXMLDOMDocument();
			codec = new SBXMLCharsets.TElXMLUTF8Codec();
			((SBXMLCharsets.TElXMLUTF8Codec)(codec)).WriteBOM = false;
			properties = new SBLists.ArrayList();
			values = new SBStringList.TElStringList();
			try
			{
				try
				{
					requestDoc.LoadFromStream(FData);
				}
				catch (System.Exception ex)
				{
					// When DefaultExceptionHandler returns true the exception propagates;
					// otherwise the unparsable body is answered with 400. Both paths still pass
					// through the finally block.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
					DoStatusCode(400);
					return;
				}
				rootNode = requestDoc.DocumentElement;
				// Only a root element named mkcalendar in the CalDAV namespace is accepted.
				if ((rootNode == null || rootNode.LocalName != "mkcalendar") || rootNode.NamespaceURI != "urn:ietf:params:xml:ns:caldav")
				{
					DoStatusCode(400);
					return;
				}
				responseNode = responseDoc.CreateElementNS("urn:ietf:params:xml:ns:caldav", AppendPrefix("urn:ietf:params:xml:ns:caldav", "mkcalendar-response"));
				responseDoc.AppendChild(responseNode);
				node = SBXMLUtils.__Global.FindChildElementByLocalName(rootNode as SBXMLCore.TElXMLDOMElement, "set");
				if (node == null)
				{
					DoStatusCode(400);
					return;
				}
				if (node != null)
				{
					node = SBXMLUtils.__Global.FindChildElementByLocalName(node as SBXMLCore.TElXMLDOMElement, "prop");
					// A set without a prop element is answered with 400.
					if (node == null)
					{
						DoStatusCode(400);
						return;
					}
					node = node.FirstChild;
					// Only DAV: getcontentlanguage, getetag, displayname and resourcetype are
					// collected; any other child of prop is ignored. properties and values grow
					// together, so values[i] always holds the inner XML for properties[i].
					for (; node != null; node = node.NextSibling)
					{
						property = GetProperty(node.NamespaceURI, node.LocalName);
						if (((property != null) && SBStrUtils.__Global.StringEquals(property.NS, "DAV:")) && (SBStrUtils.__Global.StringEquals(property.Name, "getcontentlanguage") || SBStrUtils.__Global.StringEquals(property.Name, "getetag") || SBStrUtils.__Global.StringEquals(property.Name, "displayname") || SBStrUtils.__Global.StringEquals(property.Name, "resourcetype")))
						{
							properties.Add(property);
							values.Add((node as SBXMLCore.TElXMLDOMElement).InnerXML);
						}
					}
				}
				// When a handler is assigned it must set setAsCalendar to true, otherwise the
				// request ends with 500 and the directory is removed; with no handler, creation
				// proceeds.
				if (CalDAVOptions.FOnSetAsCalendar != null)
				{
					CalDAVOptions.FOnSetAsCalendar(this, FCurrentRequest.URL, FPrincipal, ref setAsCalendar);
					if (!setAsCalendar)
					{
						DoStatusCode(500);
						return;
					}
				}
				// A null result leaves the earlier 201 status in place with no XML body.
				propStatNode = BuildPropertiesResponse(responseDoc, FCurrentRequest.URL, properties, values);
				if (propStatNode != null)
				{
					responseNode.AppendChild(propStatNode);
					responseDoc.SaveToStream(FResponse, 0, codec);
					DoStatusCode(207);
				}
				// Reaching this line is the only way the new directory is kept.
				failed = false;
			}
			finally
			{
				if (failed)
				{
					FFSAdapter.DirectoryRemove(FCurrentRequest.URL);
				}
				// Each object is passed through an object variable because FreeAndNil takes its
				// argument by reference as object.
				object obj = requestDoc;
				SBUtils.__Global.FreeAndNil(ref obj);
				requestDoc = (SBXMLCore.TElXMLDOMDocument)(obj);
				obj = responseDoc;
				SBUtils.__Global.FreeAndNil(ref obj);
				responseDoc = (SBXMLCore.TElXMLDOMDocument)(obj);
				obj = codec;
				SBUtils.__Global.FreeAndNil(ref obj);
				codec = (SBXMLCharsets.TElXMLCodec)(obj);
				obj = properties;
				SBUtils.__Global.FreeAndNil(ref obj);
				properties = (SBLists.ArrayList)(obj);
				obj = values;
				SBUtils.__Global.FreeAndNil(ref obj);
				values = (SBStringList.TElStringList)(obj);
			}
		}

		protected internal void ProcessUnknownReq()
		{
			DoStatusCode(501);
		}

		/// <summary>
		/// Fills in the Server name and a default content type, lets FOnResponse see the response
		/// and its body stream, then decides whether the connection closes.
		/// </summary>
		protected internal void SetResponseHeaders(ref bool DoClose)
		{
			string serverName = FServerName;
			int serverNameLength = ((serverName != null) ? serverName.Length : 0);
			if (serverNameLength > 0)
			{
				FCurrentResponse.Server = FServerName;
			}
			string contentType = FCurrentResponse.ContentType;
			int contentTypeLength = ((contentType != null) ? contentType.Length : 0);
			if (contentTypeLength == 0)
			{
				FCurrentResponse.ContentType = FResponseContentType;
			}
			if (FOnResponse != null)
			{
				FOnResponse(this, FCurrentResponse, FResponse);
			}
			if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetResponseHeaders", "FCurrentRequest Connection: " + FCurrentRequest.Connection);
			}
			// DoClose is true only for a Connection value of CLOSE; keep-alive is turned off for
			// that value or an empty header. For example, keep-alive gives DoClose false and
			// UseKeepAlive true, while a missing header gives both false.
			DoClose = SBStrUtils.__Global.StringEquals(FCurrentRequest.Connection, "CLOSE");
			string connection = FCurrentRequest.Connection;
			int connectionLength = ((connection != null) ? connection.Length : 0);
			bool noKeepAlive = ((DoClose) ? true : (connectionLength == 0));
			if (noKeepAlive)
			{
				FCurrentResponse.UseKeepAlive = false;
			}
			else
			{
				FCurrentResponse.UseKeepAlive = true;
			}
			if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SetResponseHeaders", "DoClose: " + SBUtils.__Global.SBBoolToStr(DoClose));
			}
		}

		protected internal void SendResponse()
		{
			bool doClose = false;
			if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", "FCurrentRequest Method: " + SBStrUtils.__Global.IntToStr((int)(FCurrentRequest.Method)));
			}
			// GET requests return here without sending anything.
			if (FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmGet)
			{
				return;
			}
			byte[] buffer = null;
			// For a redirect the first home-set entry becomes the 303 Location; an empty home set
			// gives 404. Content length is 0 in both cases, so nothing buffered in FResponse is
			// sent.
			if (FRedirectToAddressBook || FRedirectToCalendar)
			{
				SBStringList.TElStringList homeSet = new SBStringList.TElStringList();
				try
				{
					if (FRedirectToAddressBook)
					{
						ACLOptions.PrincipalBackend.GetPrincipalAddressBookHomeSet(FPrincipal.URL, homeSet);
					}
					else if (FRedirectToCalendar)
					{
						ACLOptions.PrincipalBackend.GetPrincipalCalendarHomeSet(FPrincipal.URL, homeSet);
					}
					if (homeSet.Count > 0)
					{
						FCurrentResponse.StatusCode = 303;
						FCurrentResponse.ReasonPhrase = SBHTTPSServer.__Global.GetDefaultReasonPhrase(303);
						FCurrentResponse.Location = homeSet[0];
					}
					else
					{
						FCurrentResponse.StatusCode = 404;
						FCurrentResponse.ReasonPhrase = SBHTTPSServer.__Global.GetDefaultReasonPhrase(404);
					}
					FCurrentResponse.ContentLength = 0L;
				}
				finally
				{
					object obj = homeSet;
					SBUtils.__Global.FreeAndNil(ref obj);
					homeSet = (SBStringList.TElStringList)(obj);
				}
			}
			else
			{
				// FRespXML is appended after whatever the handler already wrote to FResponse, then
				// cleared so a later response does not repeat it.
				string respXML = FRespXML;
				int respXMLLength = ((respXML != null) ? respXML.Length : 0);
				if (respXMLLength > 0)
				{
					buffer = SBUtils.__Global.BytesOfString(FRespXML);
					int count = ((buffer != null) ? buffer.Length : 0);
					FResponse.Write(buffer, 0, count);
					SBUtils.__Global.ReleaseArray(ref buffer);
					FRespXML = "";
				}
				// Rewinding lets SendResponseData read the body from the start, and ContentLength
				// covers the whole stream.
				FResponse.Position = 0L;
				FCurrentResponse.ContentLength = FResponse.Length;
			}
			// Headers are set after ContentLength is known, so FOnResponse sees the final length.
			SetResponseHeaders(ref doClose);
			SendResponseHeaders(FCurrentRequest, FCurrentResponse);
			if (FCurrentResponse.ContentLength > 0L)
			{
				if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", "FResponse:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "SendResponse", FResponse);
				}
				FHTTPSServer.SendResponseData(FResponse);
			}
			FHTTPSServer.ResponseComplete();
			// The connection is closed only after ResponseComplete.
			if (doClose)
			{
				FHTTPSServer.Close(false);
			}
		}

		protected internal void ProcessRequest()
		{
			string method;
			bool isAddressBook = false;
			bool isCalendar = false;
			// Well-known URLs are handled only when FUseWellKnownURIs and ACL are both on. Such a
			// request then returns without running any handler, even if the matching CardDAV or
			// CalDAV option is off and no redirect flag gets set.
			if (IsWellKnownURL(ref isAddressBook, ref isCalendar) && FUseWellKnownURIs && ACLOptions.UseACL)
			{
				if (CardDAVOptions.UseCardDAV && isAddressBook)
				{
					FRedirectToAddressBook = true;
				}
				else if (CalDAVOptions.UseCalDAV && isCalendar)
				{
					FRedirectToCalendar = true;
				}
				return;
			}
			if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessRequest", "FCurrentRequest Method: " + SBStrUtils.__Global.IntToStr((int)(FCurrentRequest.Method)));
			}
			switch (FCurrentRequest.Method)
			{
				case SBHTTPSCommon.TSBHTTPMethod.hmGet:
				{
					ProcessGetReq();
					break;
				}
				case SBHTTPSCommon.TSBHTTPMethod.hmHead:
				{
					ProcessHeadReq();
					break;
				}
				case SBHTTPSCommon.TSBHTTPMethod.hmOptions:
				{
					ProcessOptionsReq();
					break;
				}
				case SBHTTPSCommon.TSBHTTPMethod.hmDelete:
				{
					ProcessDeleteReq();
					break;
				}
				// PUT and POST share one handler.
				case SBHTTPSCommon.TSBHTTPMethod.hmPut:
				case SBHTTPSCommon.TSBHTTPMethod.hmPost:
				{
					ProcessPutReq();
					break;
				}
				case SBHTTPSCommon.TSBHTTPMethod.hmCustom:
				{
					// Upper-casing makes the method match regardless of case, so propfind and
					// PROPFIND both reach ProcessPropfindReq.
					method = SBStrUtils.__Global.StringToUpperInvariant(FCurrentRequest.CustomMethod);
					if ((SBDumper.__Global.Dumper != null) && ((int)(SBDumper.__Global.Dumper.Level) != 0))
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessRequest", "FCurrentRequest CustomMethod: " + method);
					}
					if (method == "LOCK")
					{
						// A LOCK with a body creates a lock; an empty body refreshes an existing
						// one.
						if (FData.Length > 0L)
						{
							ProcessLockReq();
						}
						else
						{
							ProcessRefreshLockReq();
						}
					}
					else if (method == "MKCOL")
					{
						ProcessMkColReq();
					}
					else if (method == "MOVE")
					{
						// MOVE and COPY share one handler, which receives true for a move.
						ProcessCopyReq(true);
					}
					else if (method == "COPY")
					{
						ProcessCopyReq(false);
					}
					else if (method == "UNLOCK")
					{
						ProcessUnlockReq();
					}
					else if (method == "PROPFIND")
					{
						ProcessPropfindReq();
					}
					else if (method == "PROPPATCH")
					{
						ProcessProppatchReq();
					}
					else if (method == "ACL")
					{
						ProcessACLReq();
					}
					else if (method == "REPORT")
					{
						ProcessReportReq();
					}
					else if (method == "MKCALENDAR")
					{
						ProcessMkCalendarReq();
					}
					else
					{
						ProcessUnknownReq();
					}
					break;
				}
				default:
				{
					ProcessUnknownReq();
					break;
				}
			}
		}
	}
}
