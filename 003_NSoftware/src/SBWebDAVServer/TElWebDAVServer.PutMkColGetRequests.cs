/*
 * Handles the WebDAV PUT setup, MKCOL, GET, HEAD and OPTIONS methods of the server, each working
 * on the shared FCurrentRequest and FCurrentResponse and reporting its outcome through
 * DoStatusCode. InitProcessPutReq only validates the upload and prepares for it: it leaves the
 * target opened in FCurrentFile, a lock in FCurrentLock and a byte limit in FUploadLimit, and
 * returns true so the body can be written afterwards. MKCOL, GET and HEAD read and write resource
 * metadata through the property objects returned by GetProperty. The file-system adapter
 * FFSAdapter does all storage access. Unlike the other handlers, ProcessGetReq sends the headers
 * and streams the body itself through FHTTPSServer.
 */
using System;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBLists;
using SBStringList;
using SBWebDAVCommon;
using SBXMLCharsets;
using SBXMLCore;


namespace SBWebDAVServer
{
	public partial class TElWebDAVServer : TElTransportControlBase
	{
		/// <summary>
		/// Runs the PUT checks in a fixed order, and the first one that fails sets a status code
		/// and returns false. It returns true only after the target file is open, positioned for
		/// ranged writes, and has its content type, language and display name properties written.
		/// </summary>
		protected internal bool InitProcessPutReq()
		{
			bool _result = false;
			TElWebDAVServer _self = this;
			ArrayList ifLocks = null;
			TElWebDAVProperty getNameProp;
			string parentURL;
			string ifHeader = null;
			string putContentType;
			int protHead = 0;
			bool itemExists;
			bool isPersonal = false;
			int userPrivileges = 0;
			string quotaLockToken = null;
			long quotaAvail = 0;
			long quotaUsed = 0;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "FCurrentRequest IfNoneMatch: " + FCurrentRequest.IfNoneMatch);
			// This is set before any check, so it stays true even when the method returns false.
			FPutStarted = true;
			itemExists = true;
			FPutURL = FCurrentRequest.URL;
			// The handler can rewrite FPutURL or veto the upload by clearing itemExists; the flag
			// is then recomputed from the real resource.
			if (FOnBeforeUpload != null)
				FOnBeforeUpload(this, ref FPutURL, ref itemExists);
			if (!itemExists)
			{
				_self.DoStatusCode(403);
				return _result;
			}
			itemExists = _self.ResourceExists(FPutURL, ref isPersonal);
			if (itemExists && isPersonal)
			{
				_self.DoStatusCode(403);
				return _result;
			}
			if ((itemExists && _self.ResourceType(FPutURL) == TSBFileType.sftDirectory))
			{
				_self.DoStatusCode(405);
				return _result;
			}
			// If-None-Match "*" allows only creation, so an existing target gets 412.
			if ((itemExists && SBStrUtils.__Global.StringEquals(FCurrentRequest.IfNoneMatch, "*")))
			{
				_self.DoStatusCode(412);
				return _result;
			}
			// The quota is checked only when a handler is set and a body length is declared. For
			// example, used 900, available 1000 and length 200 give 1100 > 1000, which yields 507
			// with an XML error body in FRespXML.
			if (FOnQueryQuota != null && FCurrentRequest.ContentLength > 0)
			{
				FOnQueryQuota(this, ref quotaAvail, ref quotaUsed);
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "OnQueryQuota Available: " + SBStrUtils.__Global.IntToStr(quotaAvail));
				if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "InitProcessPutReq", "OnQueryQuota Used: " + SBStrUtils.__Global.IntToStr(quotaUsed));
				if (quotaUsed + FCurrentRequest.ContentLength > quotaAvail)
				{
					_self.DoStatusCode(507);
					FRespXML = "<?xml version=\"1.0\"?><error xmlns=\"DAV:\"><quota-not-exceeded/></error>";
					return _result;
				}
			}
			// The privileges are checked only when DoGetUserPrivileges returns true, using the
			// request URL rather than FPutURL. Overwriting needs bit 2, creating needs bit 8, and
			// ReportNeedPrivileges builds the refusal.
			if (_self.DoGetUserPrivileges(FCurrentRequest.URL, ref userPrivileges))
			{
				if (itemExists && ((userPrivileges & 2) != 2))
				{
					_self.ReportNeedPrivileges(FCurrentRequest.URL, 2);
					return _result;
				}
				else if ((!itemExists) && ((userPrivileges & 8) != 8))
				{
					_self.ReportNeedPrivileges(FCurrentRequest.URL, 8);
					return _result;
				}
			}
			// The lock checks run only when locking is enabled, between Enter and Done. ifLocks is
			// freed in the finally block, so early returns do not skip it.
			if (FGlobalLockList != null)
			{
				ifHeader = TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
				FGlobalLockList.Enter(false);
				try
				{
					// UnlockURL matches the If header against the locks on FPutURL; on failure it
					// supplies the status code in protHead and possibly an XML body in FRespXML.
					if (!_self.UnlockURL(FPutURL, ifHeader, ref ifLocks, ref FCurrentLock, ref protHead, ref FRespXML))
					{
						_self.DoStatusCode(protHead);
						return _result;
					}
					// If BeginUse refuses the matched lock, the request gets 423.
					if (FCurrentLock != null && !FCurrentLock.BeginUse())
					{
						_self.DoStatusCode(423);
						return _result;
					}
				}
				finally
				{
					FGlobalLockList.Done();
					object locksObj = ifLocks;
					SBUtils.__Global.FreeAndNil(ref locksObj);
				}
			}
			// The upload counts as a vCard when the parent URL is in AddressBookURLs or when the
			// check handler says the parent is an address book.
			if (_self.CardDAVOptions.UseCardDAV)
			{
				parentURL = SBWebDAVCommon.__Global.URLExtractParent(FPutURL);
				FPutVCard = _self.CardDAVOptions.AddressBookURLs.IndexOf(parentURL) >= 0;
				if (!FPutVCard && _self.CardDAVOptions.FOnCheckIfAddressBook != null)
				{
					_self.CardDAVOptions.FOnCheckIfAddressBook(this, parentURL, ref FPutVCard);
				}
				SBUtils.__Global.ReleaseString(ref parentURL);
			}
			// Only the handler can mark the upload as calendar data; FPutCal is reset on every
			// request.
			if (_self.CalDAVOptions.UseCalDAV)
			{
				parentURL = SBWebDAVCommon.__Global.URLExtractParent(FPutURL);
				FPutCal = false;
				if (_self.CalDAVOptions.FOnCheckIfCalendar != null)
				{
					_self.CalDAVOptions.FOnCheckIfCalendar(this, parentURL, ref FPutCal);
				}
				SBUtils.__Global.ReleaseString(ref parentURL);
			}
			// Address book and calendar uploads must be whole, so a Content-Range gets 400.
			if ((FPutVCard || FPutCal) && __Global.ContentRangePresent(FCurrentRequest))
			{
				_self.DoStatusCode(400);
				return _result;
			}
			// The MIME map keyed by the URL extension takes priority; the Content-Type header is
			// used only when the map gives nothing.
			putContentType = FMIMETypesMap.Value(SBWebDAVCommon.__Global.URLExtractExtension(FPutURL));
			if (string.IsNullOrEmpty(putContentType))
				putContentType = TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Type");
			// The type is enforced only when one is known: an empty type passes, while a vCard
			// upload must be text/vcard and a calendar upload must be text/calendar, or the
			// request gets 415.
			if (!string.IsNullOrEmpty(putContentType) && ((FPutVCard && !SBStrUtils.__Global.StringEquals(putContentType, "text/vcard")) || (FPutCal && !SBStrUtils.__Global.StringEquals(putContentType, "text/calendar"))))
			{
				_self.DoStatusCode(415);
				return _result;
			}
			// Ranged uploads and If-Match uploads open the file with mode 2. Otherwise an existing
			// file is deleted first and mode 4 is used.
			uint fsaFileCreateMode;
			if (__Global.ContentRangePresent(FCurrentRequest))
			{
				fsaFileCreateMode = 2;
			}
			else
			{
				// If-Match needs an existing item whose stored getetag (read into quotaLockToken)
				// equals the header value; any missing piece gives 412.
				if (!string.IsNullOrEmpty(FCurrentRequest.IfMatch))
				{
					if (!itemExists)
					{
						_self.DoStatusCode(412);
						return _result;
					}
					getNameProp = _self.GetProperty("DAV:", "getetag");
					if ((getNameProp == null || !getNameProp.Read(FPutURL, ref quotaLockToken)))
					{
						_self.DoStatusCode(412);
						return _result;
					}
					// A header value that starts with a double quote is cut down with
					// StringSubstring before the comparison.
					if (FCurrentRequest.IfMatch[0] == '\"')
						FCurrentRequest.IfMatch = SBStrUtils.__Global.StringSubstring(FCurrentRequest.IfMatch, 1, FCurrentRequest.IfMatch.Length - 2);
					if (!SBStrUtils.__Global.StringEquals(FCurrentRequest.IfMatch, quotaLockToken))
					{
						_self.DoStatusCode(412);
						return _result;
					}
					fsaFileCreateMode = 2;
				}
				else
				{
					if (FFSAdapter.FileExists(FPutURL) && FFSAdapter.FileDelete(FPutURL) != 0)
					{
						_self.DoStatusCode(500);
						return _result;
					}
					fsaFileCreateMode = 4;
				}
			}
			// The file is opened with deny-write sharing and kept in FCurrentFile for the body
			// data.
			if (FFSAdapter.FileOpen(FPutURL, fsaFileCreateMode, TSBFileShareMode.ssmDenyWrite, ref FCurrentFile) != 0)
			{
				_self.DoStatusCode(500);
				return _result;
			}
			// For ranged uploads the response echoes the requested range with full size -1,
			// validates it, and seeks to the start. FUploadLimit caps the body, so a range of
			// 100–199 gives 100 bytes.
			if (__Global.ContentRangePresent(FCurrentRequest))
			{
				FCurrentResponse.ContentRangeStart = FCurrentRequest.ContentRangeStart;
				FCurrentResponse.ContentRangeEnd = FCurrentRequest.ContentRangeEnd;
				FCurrentResponse.ContentRangeFullSize = -1;
				if (!__Global.CheckContentRange(FCurrentRequest))
				{
					_self.DoStatusCode(416);
					return _result;
				}
				if (FFSAdapter.FileSeek(FCurrentFile, FCurrentRequest.ContentRangeStart, TSBFileSeekOrigin.sfsoBegin) < 0)
				{
					_self.DoStatusCode(416);
					return _result;
				}
				FUploadLimit = FCurrentResponse.ContentRangeEnd - FCurrentResponse.ContentRangeStart + 1;
			}
			// These properties are written only after the file opened successfully; the display
			// name is the last segment of the URL.
			getNameProp = _self.GetProperty("DAV:", "getcontenttype");
			getNameProp.Write(FPutURL, putContentType);
			getNameProp = _self.GetProperty("DAV:", "getcontentlanguage");
			getNameProp.Write(FPutURL, TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));
			getNameProp = _self.GetProperty("DAV:", "displayname");
			getNameProp.Write(FPutURL, SBWebDAVCommon.__Global.URLExtractResourceName(FPutURL));
			SBUtils.__Global.ReleaseString(ref ifHeader);
			SBUtils.__Global.ReleaseString(ref putContentType);
			_result = true;
			return _result;
		}

		/// <summary>
		/// Creates a collection. A request body is accepted only for a CardDAV extended MKCOL that
		/// creates an address book; the body path adds the address book checks, the property list
		/// and an XML response.
		/// </summary>
		protected internal void ProcessMkColReq()
		{
			TElWebDAVServer _self = this;
			TElWebDAVProperty propObj;
			int lastSlash;
			bool parentExists = false;
			bool parentIsPersonal = false;
			string parentURL;
			int userPrivileges = 0;
			bool reqHasData;
			bool mkColSucceded = false;
			TElXMLDOMDocument doc;
			TElXMLDOMDocument respDoc;
			TElXMLCodec utf8Codec;
			TElXMLDOMNode addingNode;
			TElXMLDOMNode setNode, propNode, resourceTypeNode;
			ArrayList setProps;
			TElStringList setXMLBuffers;
			string[] pathComponents;
			string fullPath;
			TSBFileType pathType;
			bool pathCompIsPersonal = false;
			bool itemIsAddressbook = false;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessMkColReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			reqHasData = (FData.Length > 0);
			// RFC says: MKCOL must not have a request body if server doesn't understand the body, return 415
			// Assume that we don't understand the body and return 400 if it is present and bail out
			if (!_self.CardDAVOptions.UseCardDAV && reqHasData)
			{
				_self.DoStatusCode(400);
				return;
			}
			// If we are a CardDAV server and the option to allow extended MKCOL is not set, bail out if we are related to address book resource.
			// The case when a client attempts to create an address book is handled below
			if ((_self.CardDAVOptions.UseCardDAV && reqHasData) && !_self.CardDAVOptions.AllowExtendedMkCol)
			{
				_self.DoStatusCode(403);
				return;
			}
			// An existing target gets 405.
			if (_self.ResourceExists(FCurrentRequest.URL, ref parentIsPersonal))
			{
				_self.DoStatusCode(405);
				return;
			}

			// Creating a collection needs bit 8 on the parent; parentURL is released in the
			// finally block even on the early return.
			parentURL = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
			try
			{
				if ((_self.DoGetUserPrivileges(parentURL, ref userPrivileges)) && ((userPrivileges & 8) != 8))
				{
					_self.ReportNeedPrivileges(parentURL, 8);
					return;
				}
			}
			finally {
				SBUtils.__Global.ReleaseString(ref parentURL);
			}

			// With a body, each leading part of the path is built by CurrentPath from the first
			// i+1 components, so /a/b/c checks /a, /a/b and /a/b/c. Any personal directory among
			// them gives 403.
			if (reqHasData)
			{
				pathComponents = SBStrUtils.__Global.StringSplit(FCurrentRequest.URL, '/', true);
				if (pathComponents != null)
				{
					for (int i = 0; i < pathComponents.Length; i++)
					{
						fullPath = _self.CurrentPath(pathComponents, i + 1);
						pathType = _self.ResourceType(fullPath, ref parentExists, ref pathCompIsPersonal);
						if (pathType == TSBFileType.sftDirectory && pathCompIsPersonal)
						{
							_self.DoStatusCode(403);
							return;
						}
						SBUtils.__Global.ReleaseString(ref fullPath);
					}
				}
			} 
			// DirectoryMake returns 0 on success; 103427 maps to 409, and every other nonzero
			// result maps to 500.
			lastSlash = FFSAdapter.DirectoryMake(FCurrentRequest.URL);
			if (lastSlash != 0)
			{
				if (lastSlash == 103427)
					_self.DoStatusCode(409);
				else
					_self.DoStatusCode(500);
				return;
			}
			// Once this flag is true, the finally block below removes the new directory. Without a
			// body the method returns before that try block, so the directory stays. With a body,
			// every early exit leaves the flag true, and only the full success path clears it.
			mkColSucceded = true;
			propObj = _self.GetProperty("DAV:", "getcontenttype");
			propObj.Write(FCurrentRequest.URL, "httpd/unix-directory");
			propObj = _self.GetProperty("DAV:", "getcontentlanguage");
			propObj.Write(FCurrentRequest.URL, TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Content-Language"));
			propObj = _self.GetProperty("DAV:", "getetag");
			// A new collection gets a random 20-character etag.
			propObj.Write(FCurrentRequest.URL, SBWebDAVCommon.__Global.GenerateRandomStr(20));
			propObj = _self.GetProperty("DAV:", "displayname");
			propObj.Write(FCurrentRequest.URL, SBWebDAVCommon.__Global.URLExtractResourceName(FCurrentRequest.URL));
			_self.DoStatusCode(201);
			if (!reqHasData)
				return;
			doc = null;
			respDoc = null;
			utf8Codec = null;
			setProps = null;
			setXMLBuffers = null;
			try
			{
				doc = new TElXMLDOMDocument();
				respDoc = new TElXMLDOMDocument();
				utf8Codec = new TElXMLUTF8Codec();
				// We don't use BOM since neither CardDAV nor CalDAV use it so we don't want to deal with it.
				utf8Codec.WriteBOM = false;
				setProps = new ArrayList();
				setXMLBuffers = new TElStringList();
				try
				{
					// DefaultExceptionHandler decides whether the parse error is rethrown;
					// otherwise the request gets 400.
					doc.LoadFromStream(FData);
				}
				catch (Exception e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, _self.InternalObjectID))
						throw;
					_self.DoStatusCode(400);
					return;
				}
				setNode = doc.DocumentElement;
				// The root element must be mkcol in the DAV: namespace.
				if ((setNode == null || setNode.LocalName != "mkcol" || setNode.NamespaceURI != "DAV:"))
				{
					_self.DoStatusCode(400);
					return;
				}
				// propNode keeps the mkcol-response root so the propstat result can be attached to
				// it later.
				respDoc.AppendChild(propNode = respDoc.CreateElementNS("DAV:", _self.AppendPrefix("DAV:", "mkcol-response")));
				// Address book creation detected.
				setNode = SBXMLUtils.__Global.FindChildElementByLocalName(setNode as TElXMLDOMElement, "set");
				if (setNode == null)
				{
					_self.DoStatusCode(400);
					return;
				}
				if (setNode != null)
				{
					// The set element must contain prop/resourcetype, and resourcetype must list
					// both DAV: collection and CardDAV addressbook, or the request gets 400.
					setNode = SBXMLUtils.__Global.FindChildElementByLocalName(setNode as TElXMLDOMElement, "prop");
					resourceTypeNode = SBXMLUtils.__Global.FindChildElementByLocalName(setNode as TElXMLDOMElement, "resourcetype");
					if (resourceTypeNode == null)
					{
						_self.DoStatusCode(400);
						return;
					}
					if (SBXMLUtils.__Global.FindChildElement(resourceTypeNode as TElXMLDOMElement, "collection", "DAV:", "D") == null || SBXMLUtils.__Global.FindChildElement(resourceTypeNode as TElXMLDOMElement, "addressbook", "urn:ietf:params:xml:ns:carddav", "C") == null)
					{
						_self.DoStatusCode(400);
						return;
					}
					// The loop walks the prop children and skips non-elements. It also skips
					// protected DAV: properties and those already written above. Each remaining
					// element, including one whose GetProperty result is null, adds the property
					// object and its inner XML at the same index of the two lists.
					setNode = setNode.FirstChild;
					while (setNode != null)
					{
						if (!(setNode is TElXMLDOMElement))
						{
							setNode = setNode.NextSibling;
							continue;
						}
						propObj = _self.GetProperty(setNode.NamespaceURI, setNode.LocalName);
						if ((propObj != null && SBStrUtils.__Global.StringEquals(propObj.NS, "DAV:")) && (propObj.Protect || SBStrUtils.__Global.StringEquals(propObj.Name, "getcontentlanguage") || SBStrUtils.__Global.StringEquals(propObj.Name, "getetag") || SBStrUtils.__Global.StringEquals(propObj.Name, "displayname")))
						{
							setNode = setNode.NextSibling;
							continue;
						}
						setProps.Add(propObj);
						setXMLBuffers.Add((setNode as TElXMLDOMElement).InnerXML);
						setNode = setNode.NextSibling;
					}	
				}
				// The address book handler gets the URL with a trailing slash and the principal;
				// without confirmation the request gets 500, and the finally block removes the
				// directory.
				if (_self.CardDAVOptions.FOnSetAsAddressBook != null)
				{
					_self.CardDAVOptions.FOnSetAsAddressBook(this, SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL), FPrincipal, ref itemIsAddressbook);
					if (!itemIsAddressbook)
					{
						_self.DoStatusCode(500);
						return;
					}
				}
				// The two index-matched lists become the response entry, which is saved as UTF-8
				// into FResponse.
				addingNode = buildMultiStatusResponse(
						respDoc,
						FCurrentRequest.URL,
						setProps,
						setXMLBuffers);
				propNode.AppendChild(addingNode);
				respDoc.SaveToStream(FResponse, 0, utf8Codec);
				_self.DoStatusCode(201);
				// Clearing the flag keeps the created collection when the finally block runs.
				mkColSucceded = false;
			}
			finally
			{
				if (mkColSucceded)
					FFSAdapter.DirectoryRemove(FCurrentRequest.URL);
				object freeObj = doc;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				freeObj = respDoc;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				freeObj = utf8Codec;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				freeObj = setProps;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				freeObj = setXMLBuffers;
				SBUtils.__Global.FreeAndNil(ref freeObj);
			}
		}

		/// <summary>
		/// Serves a file body. Every refusal after the privilege check still sends headers, and the
		/// finally block always completes the response and closes the connection when the client
		/// sent Connection: CLOSE.
		/// </summary>
		protected internal void ProcessGetReq()
		{
			TElWebDAVServer _self = this;
			Object fsaFile;
			TElWebDAVProperty propObj;
			byte[] buf = null;
			long rcCount;
			string propString = null;
			int bytesRead;
			int err = 0;
			int userPrivileges = 0;
			string getReqDestURL;
			bool itemExists;
			bool itemIsPersonal = false;
			DateTime modTime;
			long startByte = 0;
			long endByte;
			// SetResponseHeaders can change this flag through its ref parameter before the finally
			// block reads it.
			bool forceClose = SBStrUtils.__Global.StringEquals(FCurrentRequest.Connection, "CLOSE");
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessGetReq", "FCurrentRequest Connection: " + FCurrentRequest.Connection);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessGetReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			// This check runs before the try block, so a refusal here skips ResponseComplete and
			// the connection close.
			if (_self.DoGetUserPrivileges(FCurrentRequest.URL, ref userPrivileges) && (userPrivileges & __Global.wdpRead) != __Global.wdpRead)
			{
				_self.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
				return;
			}
			fsaFile = null;
			try
			{
				itemExists = true;
				getReqDestURL = FCurrentRequest.URL;
				// The handler may redirect the download to another URL or veto it by clearing
				// itemExists, which gives 403.
				if (FOnBeforeDownload != null)
					FOnBeforeDownload(this, ref getReqDestURL, ref itemExists);
				if (!itemExists)
				{
					_self.DoStatusCode(403);
					_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					return;
				}

				if (!_self.ResourceExists(getReqDestURL, ref itemIsPersonal))
				{
					_self.DoStatusCode(404);
					_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					return;
				}
				// Anything that is not a file, such as a collection, gets 204 with no body.
				if (_self.ResourceType(getReqDestURL) != TSBFileType.sftFile)
				{
					_self.DoStatusCode(204);
					_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					return;
				}
				if (!SBUtils.__Global.IsEmptyDateTime(FCurrentRequest.IfModifiedSince))
				{
					propObj = _self.GetProperty("DAV:", "getlastmodified");
					if (propObj == null || !propObj.Read(getReqDestURL, ref propString))
					{
						_self.DoStatusCode(500);
						_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
						return;
					}
					modTime = TElHTTPUtils.HTTPTimeToDateTime(propString);
					// 304 is used only when the stored time compares earlier than the header date;
					// an equal time still returns the body.
					if (SBUtils.__Global.DateTimeCompare(modTime, FCurrentRequest.IfModifiedSince) < 0)
					{
						_self.DoStatusCode(304);
						_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
						return;
					}
				}
				propObj = _self.GetProperty("DAV:", "getcontenttype");
				if (propObj != null && propObj.Read(getReqDestURL, ref propString))
				{
					FCurrentResponse.ContentType = propString;
				}
				else
				{
					FCurrentResponse.ContentType = "text/plain";
				}
				// The size comes from the getcontentlength property, not from the open file;
				// without it the request gets 500.
				propObj = _self.GetProperty("DAV:", "getcontentlength");
				if (propObj == null || !propObj.Read(getReqDestURL, ref propString))
				{
					_self.DoStatusCode(500);
					_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					return;
				}

				rcCount = SBStrUtils.__Global.StrToInt64(propString);
				SBUtils.__Global.ReleaseString(ref propString);
				// Only the first range is used. A start of -2 marks a suffix range: with 1000
				// bytes and an end of 100, the range becomes 900–999. An end of -2 runs to byte
				// 999.
				if (__Global.RangePresent(FCurrentRequest))
				{
					startByte = FCurrentRequest.AcceptRanges.get_RangeStart(0);
					endByte = FCurrentRequest.AcceptRanges[0];
					if (startByte == -2)
					{
						startByte = rcCount - endByte;
						endByte = rcCount - 1;
					}
					else if (endByte == -2)
					{
						endByte = rcCount - 1;
					}
					FCurrentResponse.ContentRangeStart = startByte;
					FCurrentResponse.ContentRangeEnd = endByte;
					FCurrentResponse.ContentRangeFullSize = -1;
					// CheckRange validates the request against the full size. On success, rcCount
					// becomes the number of bytes to send (900–999 gives 100), and the full size
					// goes into the Content-Range.
					if (!__Global.CheckRange(FCurrentRequest, rcCount))
					{
						_self.DoStatusCode(416);
						_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
						return;
					}
					FCurrentResponse.ContentRangeFullSize = rcCount;
					rcCount = endByte - startByte + 1;
					_self.DoStatusCode(206);
				}
				else
				{
					_self.DoStatusCode(200);
				}
				// The file is opened with mode 1; a failure gets 404.
				if (FFSAdapter.FileOpen(getReqDestURL, 1, TSBFileShareMode.ssmDenyWrite, ref fsaFile) != 0)
				{
					_self.DoStatusCode(404);
					_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					return;
				}
				if (__Global.RangePresent(FCurrentRequest) && FFSAdapter.FileSeek(fsaFile, startByte, TSBFileSeekOrigin.sfsoBegin) < 0)
				{
					FCurrentResponse.ContentRangeFullSize = -1;
					_self.DoStatusCode(416);
					_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					return;
				}

				_self.SetResponseHeaders(ref forceClose);

				FCurrentResponse.ContentLength = rcCount;
				_self.SendResponseHeaders(FCurrentRequest, FCurrentResponse);

				// The buffer holds min(remaining, FSendBufferSize) bytes and shrinks as data is
				// sent. For example, 10000 bytes with a 4096-byte buffer go out as 4096, 4096 and
				// 1808, and then the buffer length reaches zero. The loop stops when a read
				// returns 0.
				SBUtils.__Global.SetLength(ref buf, (int)SBUtils.__Global.Min(rcCount, (long)FSendBufferSize));
				do
				{
					bytesRead = FFSAdapter.FileRead(fsaFile, buf, 0, buf != null ? buf.Length : 0, ref err);
					// Headers are already sent at this point, so a read error only changes the
					// status before the finally block completes the response.
					if (err != 0)
					{
						_self.DoStatusCode(500);
						return;
					}
					if (bytesRead > 0)
					{
						FHTTPSServer.SendResponseData(buf, 0, bytesRead);
						rcCount -= bytesRead;
						SBUtils.__Global.SetLength(ref buf, (int)SBUtils.__Global.Min(rcCount, (long)FSendBufferSize));
					}
				}
				while (bytesRead != 0);
				// The finish event fires only after the copy loop ends without a read error.
				if (FOnTransferFinished != null)
					FOnTransferFinished(this);
			}
			finally
			{
				if (fsaFile != null)
					FFSAdapter.FileClose(fsaFile);
				FHTTPSServer.ResponseComplete();
				SBUtils.__Global.ReleaseArray(ref buf);
				if (forceClose)
					FHTTPSServer.Close(false);
			}
		}

		/// <summary>
		/// Answers with the status and metadata headers without a body. Unlike GET, it checks
		/// existence before privileges, and it sets 200 before reading the metadata.
		/// </summary>
		protected internal void ProcessHeadReq()
		{
			TElWebDAVServer _self = this;
			TElWebDAVProperty propObj;
			string propString = null;
			bool itemIsPersonal = false;
			int userPrivileges = 0;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessHeadReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			if (!_self.ResourceExists(FCurrentRequest.URL, ref itemIsPersonal))
			{
				_self.DoStatusCode(404);
				return;
			}
			if (_self.DoGetUserPrivileges(FCurrentRequest.URL, ref userPrivileges) && (userPrivileges & __Global.wdpRead) != __Global.wdpRead)
			{
				_self.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
				return;
			}
			_self.DoStatusCode(200);
			if (_self.ResourceType(FCurrentRequest.URL) == TSBFileType.sftDirectory)
			{
				// Collections report this fixed type and no content length.
				FCurrentResponse.ContentType = "httpd/unix-directory";
				return;
			}
			propObj = _self.GetProperty("DAV:", "getcontentlength");
			// Content-Length is set only when the property can be read.
			if (propObj.Read(FCurrentRequest.URL, ref propString))
			{
				FCurrentResponse.ContentLength = SBStrUtils.__Global.StrToInt64(propString);
			}
			propObj = _self.GetProperty("DAV:", "getcontenttype");
			if (propObj.Read(FCurrentRequest.URL, ref propString))
			{
				FCurrentResponse.ContentType = propString;
			}
			else
			{
				FCurrentResponse.ContentType = "text/plain";
			}
			SBUtils.__Global.ReleaseString(ref propString);
		}

		/// <summary>
		/// Advertises the supported methods and DAV compliance classes after the same existence and
		/// read checks as HEAD. Each header is added to CustomHeaders as a complete "Name: value"
		/// string.
		/// </summary>
		protected internal void ProcessOptionsReq()
		{
			TElWebDAVServer _self = this;
			bool itemIsPersonal = false;
			int userPrivileges = 0;
			string otherOptionsStr;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _self.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessOptionsReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			if (!_self.ResourceExists(FCurrentRequest.URL, ref itemIsPersonal))
			{
				_self.DoStatusCode(404);
				return;
			}
			if (_self.DoGetUserPrivileges(FCurrentRequest.URL, ref userPrivileges) && (userPrivileges & __Global.wdpRead) != __Global.wdpRead)
			{
				_self.ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
				return;
			}
			if (FMSCompatible)
			{
				FCurrentResponse.CustomHeaders.Add("MS-Author-Via: DAV");
			}
			otherOptionsStr = "Allow: OPTIONS,PUT,POST,GET,HEAD,DELETE,PROPFIND,PROPPATCH,COPY,MOVE,LOCK,UNLOCK";
			// REPORT and ACL are listed only when ACL is enabled and a principal backend is set.
			if (_self.ACLOptions.UseACL && _self.ACLOptions.PrincipalBackend != null)
			{
				otherOptionsStr += ",REPORT,ACL";
			}
			if (_self.CalDAVOptions.UseCalDAV)
			{
				otherOptionsStr += ",MKCALENDAR";
			}
			FCurrentResponse.CustomHeaders.Add(otherOptionsStr);
			SBUtils.__Global.ReleaseString(ref otherOptionsStr);
			// Class 2 is advertised only when a lock list exists. For example, locking with only
			// CardDAV enabled gives "DAV: 1,2,3,addressbook", plus a separate "DAV:
			// extended-mkcol" header.
			if (FGlobalLockList != null)
			{
				otherOptionsStr = "DAV: 1,2,3";
			}
			else
			{
				otherOptionsStr = "DAV: 1,3";
			}
			if (_self.ACLOptions.UseACL && _self.ACLOptions.PrincipalBackend != null)
			{
				otherOptionsStr += ",access-control";
			}
			if (_self.CalDAVOptions.UseCalDAV)
			{
				otherOptionsStr += ",calendar-access";
			}
			if (_self.CardDAVOptions.UseCardDAV)
			{
				FCurrentResponse.CustomHeaders.Add("DAV: extended-mkcol");
				otherOptionsStr += ",addressbook";
			}
			FCurrentResponse.CustomHeaders.Add(otherOptionsStr);
			SBUtils.__Global.ReleaseString(ref otherOptionsStr);
			_self.DoStatusCode(200);
		}
	}
}
