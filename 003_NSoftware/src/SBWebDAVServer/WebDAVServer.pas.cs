/*
 * Handles three kinds of WebDAV request on the server component: DELETE, PUT with vCard or
 * iCalendar checks, and PROPFIND together with CardDAV and CalDAV query and multiget reports. Each
 * handler reads the current request from FCurrentRequest and, for PUT and PROPFIND, the body
 * already buffered in FData. It reaches storage through FFSAdapter and reports its outcome through
 * DoStatusCode. Error and multistatus XML is built as text in FRespXML, while PROPFIND writes a
 * DOM document to FResponse. Lock bookkeeping in FGlobalLockList is only touched between
 * Enter(false) and Done(), and a finally block always pairs the two.
 */
using System;
using System.Net.Sockets;
using SBRDN;
using SBBaseClasses;
using SBCompression;
using SBCustomFSAdapter;
using SBHashFunction;
using SBHMAC;
using SBDEK;
using SBPEM;
using SBPGP;
using SBPublicKeyedCrypto;
using SBPublicKeyedFormat;
using SBSecretKey;
using SBCryptoProvider;
using SBPKCS12;
using SBPKCS10;
using SBSignedAttributes;
using SBSystemPKI;
using SBPFX;
using SBCryptoFactoryBase;
using SBCMS;
using SBSOAP;
using SBSPNEGO;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHPrivateKeyStorage;
using SBSSHCertStorage;
using SBSFTPCommon;
using SBTSPClient;
using SBTSPCommon;
using SBTSPServer;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBHTTPSClient;
using SBWebDAVCommon;
using System.Collections.Generic;
using SBDumper;
using SBSHA;
using SBStringList;
using SBLists;
using SBUtils;
using SBVCard;
using SBXMLCore;
using SBXMLCharsets;
using SBXMLUtils;
using SBStrUtils;

namespace SBWebDAVServer
{
	///////////////////////////////////////////////////////
	//
	// TElWebDAVServer - A WebDAV server component.
	//
	///////////////////////////////////////////////////////
	public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
	{
		/// <summary>
		/// Deletes the resource at the request URL, and for a directory every entry below it.
		/// Failures on single URLs are collected into a 207 multistatus body; if there are none,
		/// the method answers 204.
		/// </summary>
		protected internal void ProcessDeleteReq()
		{
			SBWebDAVCommon.TElWebDAVLock foundLock = null;
			SBWebDAVCommon.TSBWebDAVDepth depth;
			SBLists.ArrayList locks = null;
			SBStringList.TElStringList urls;
			SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
			string parentURL = null;
			string ifHeader = null;
			int status = 0;
			bool restricted = false;
			int privileges = 0;
			object tmp;
			// Debug output is written only when a dumper exists and its level is not the default
			// one.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessDeleteReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			urls = new SBStringList.TElStringList();
			try
			{
				// A missing resource gives 404. A resource that exists but is restricted gives 403
				// before any privilege or lock check runs.
				if (!ResourceExists(FCurrentRequest.URL, ref restricted))
				{
					DoStatusCode(404);
					return;
				}
				if (restricted)
				{
					DoStatusCode(403);
					return;
				}
				// Privileges are checked on the parent URL, because deleting changes the parent's
				// contents. If DoGetUserPrivileges returns false, the check is skipped and the
				// delete goes ahead.
				parentURL = SBWebDAVCommon.__Global.URLExtractParent(FCurrentRequest.URL);
				if (DoGetUserPrivileges(parentURL, ref privileges) && (privileges & 16) != 16)
				{
					ReportNeedPrivileges(parentURL, 16);
					return;
				}
				if (ResourceType(FCurrentRequest.URL) == SBCustomFSAdapter.TSBFileType.sftDirectory)
				{
					try
					{
						// A Depth header that is missing or cannot be parsed lands in the catch
						// block and becomes infinity. Any explicit value other than infinity is
						// rejected with 400.
						depth = SBWebDAVCommon.__Global.StrToDepth(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Depth"));
					}
					catch (Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
					}
					if (depth != SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
					{
						DoStatusCode(400);
						return;
					}
					// The directory itself goes in with a trailing slash, so it matches the
					// directory-style URLs built for its entries.
					urls.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL));
					try
					{
						// The true argument asks for a recursive listing, so nested entries are
						// included. Each FullName is joined to the request URL. For example, /a
						// holding file x and folder s gives /a/, /a/x and /a/s/.
						if (FFSAdapter.EnumDirectoryEntries(FCurrentRequest.URL, "*", true, out entries) != 0)
						{
							DoStatusCode(500);
							return;
						}
						if (entries != null)
						{
							for (int i = 0; i < entries.Count; i++)
							{
								if (entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
								{
									urls.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes(entries[i].FullName) + "/");
								}
								else
								{
									urls.Add(SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes(entries[i].FullName));
								}
							}
						}
					}
					finally
					{
						// The entry list is freed in finally, so it is released on the 500 early
						// return as well.
						tmp = entries;
						SBUtils.__Global.FreeAndNil(ref tmp);
						entries = null;
					}
					// Deletion then follows the order that TURLDeleteCompare gives the collected
					// URLs.
					urls.Sort(new TURLDeleteCompare());
				}
				else
				{
					urls.Add(FCurrentRequest.URL);
				}
				if (FGlobalLockList != null)
				{
					ifHeader = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "If");
					FGlobalLockList.Enter(false);
					try
					{
						// UnlockURL checks the If header against the locks and receives FRespXML
						// by ref, so it can add to the body itself. On failure its status code is
						// sent as is. On success, only locks recorded on exactly the request URL
						// are removed from the global list.
						if (UnlockURL(FCurrentRequest.URL, ifHeader, ref locks, ref foundLock, ref status, ref FRespXML))
						{
							for (int i = 0; i < locks.Count; i++)
							{
								if ((locks[i] as SBWebDAVCommon.TElWebDAVLock).URL == FCurrentRequest.URL)
								{
									FGlobalLockList.Remove(locks[i] as SBWebDAVCommon.TElWebDAVLock);
								}
							}
						}
						else
						{
							DoStatusCode(status);
							return;
						}
					}
					finally
					{
						// Done() pairs the Enter(false) above even on the early return, and the
						// locks list returned by UnlockURL is freed here.
						FGlobalLockList.Done();
						tmp = locks;
						SBUtils.__Global.FreeAndNil(ref tmp);
						locks = null;
					}
				}
				for (int i = 0; i < urls.Count; i++)
				{
					foundLock = URLLocked(urls[i]);
					// A URL that is still locked is skipped with a 423 entry, unless
					// URLChild(foundLock.URL, request URL) holds. A failed ResourceDelete adds a
					// 500 entry, and the loop moves on to the remaining URLs in both cases.
					if (foundLock != null && !SBWebDAVCommon.__Global.URLChild(foundLock.URL, FCurrentRequest.URL))
					{
						FRespXML = FRespXML + "<d:response><d:href>" + XmlEscapeText(foundLock.URL) + "</d:href><d:status>HTTP/1.1 423 Locked</d:status><d:error><d:lock-token-submitted/></d:error></d:response>";
					}
					else if (ResourceDelete(urls[i]) != 0)
					{
						FRespXML = FRespXML + "<d:response><d:href>" + XmlEscapeText(urls[i]) + "</d:href><d:status>HTTP/1.1 500 Internal Server Error</d:status></d:response>";
					}
				}
				// Any collected response, including text added by UnlockURL, turns the reply into
				// a 207 multistatus. An empty FRespXML means every delete succeeded.
				if (!string.IsNullOrEmpty(FRespXML))
				{
					FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><d:multistatus xmlns:d=\"DAV:\">" + FRespXML + "</d:multistatus>";
					DoStatusCode(207);
					return;
				}
				DoStatusCode(204);
			}
			finally
			{
				tmp = urls;
				SBUtils.__Global.FreeAndNil(ref tmp);
				urls = null;
				SBUtils.__Global.ReleaseString(ref ifHeader);
				SBUtils.__Global.ReleaseString(ref parentURL);
			}
		}

		/// <summary>
		/// Finishes a PUT whose body is already in FData. CardDAV and CalDAV bodies are checked and
		/// stored here, and on success the ETag is written both as the getetag property and as a
		/// header.
		/// </summary>
		protected internal void ProcessPutReq()
		{
			TElWebDAVProperty etagProperty;
			byte[] hash;
			string etag;
			string limitName = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPutReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			// The status is set to 201 first. Each rejection below replaces it with 423 and
			// returns early, which skips the ETag block through the finally.
			DoStatusCode(201);
			try
			{
			// When FSkipData is set, only the cleanup in finally runs. A body that is neither
			// vCard nor calendar is not stored here, and only the ETag step runs for it.
			if (!FSkipData)
			{
				TElDirInfoPropertiesList uid;
				bool unique;
				int count;
				object tmp;
				if (FPutVCard)
				{
					// The size check runs only when MaxResourceSize is positive. With a limit of
					// 1000, a 1500-byte body is rejected before it is parsed.
					if (CardDAVOptions.MaxResourceSize > 0 && FData.Length > CardDAVOptions.MaxResourceSize)
					{
						FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:max-resource-size/></D:error>";
						DoStatusCode(423);
						return;
					}
					// The stream is rewound before the whole body is hashed and again before
					// parsing, because UpdateStream leaves the position at the end.
					FData.Position = 0L;
					FCurrentHash.UpdateStream(FData, 0L);
					FData.Position = 0L;
					TElVCard card = new TElVCard();
					try
					{
						try
						{
							card.LoadFromStream(FData);
						}
						catch (EElVCardCalError ex)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
							{
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPutReq", ex);
							}
							// Error code 1 from the parser is reported as unsupported address
							// data. Every other parse error is reported as invalid address data.
							if (ex.ErrorCode == 1)
							{
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:supported-address-data/></D:error>";
							}
							else
							{
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:valid-address-data/></D:error>";
							}
							DoStatusCode(423);
							return;
						}
						uid = card["UID"];
						// The uniqueness handler runs only when the card has a UID and a handler
						// is assigned. Because unique starts as false, a handler that leaves it
						// unchanged rejects the card.
						if (uid != null && CardDAVOptions.FOnCheckUIDUniqueness != null)
						{
							unique = false;
							CardDAVOptions.FOnCheckUIDUniqueness.Invoke(this, FPutURL, FPrincipal, uid, ref unique);
							if (!unique)
							{
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:carddav\"><C:no-uid-conflict/></D:error>";
								DoStatusCode(423);
								return;
							}
						}
						FData.Position = 0L;
						// The stream is rewound once more, since parsing consumed it, before the
						// body is handed to StoreResourceData.
						StoreResourceData(FData);
					}
					finally
					{
						tmp = card;
						SBUtils.__Global.FreeAndNil(ref tmp);
						card = null;
					}
				}
				else if (FPutCal)
				{
					// The calendar branch follows the same size, hash, parse and UID steps as the
					// vCard branch, but uses the CalDAV namespace and CalDAVOptions.
					if (CalDAVOptions.MaxResourceSize > 0 && FData.Length > CalDAVOptions.MaxResourceSize)
					{
						FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:max-resource-size/></D:error>";
						DoStatusCode(423);
						return;
					}
					FData.Position = 0L;
					FCurrentHash.UpdateStream(FData, 0L);
					FData.Position = 0L;
					TElVCalendar calendar = new TElVCalendar();
					try
					{
						try
						{
							calendar.LoadFromStream(FData);
						}
						catch (EElVCardCalError ex)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
							{
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPutReq", ex);
							}
							if (ex.ErrorCode == 1)
							{
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:supported-calendar-data/></D:error>";
							}
							else
							{
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:valid-calendar-data/></D:error>";
							}
							DoStatusCode(423);
							return;
						}
						uid = calendar["UID"];
						if (uid != null && CalDAVOptions.FOnCheckUIDUniqueness != null)
						{
							unique = false;
							CalDAVOptions.FOnCheckUIDUniqueness.Invoke(this, FPutURL, FPrincipal, uid, ref unique);
							if (!unique)
							{
								FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:no-uid-conflict/></D:error>";
								DoStatusCode(423);
								return;
							}
						}
						// The sign of the result picks the reported limit. A negative value means
						// min-date-time was crossed, a positive one means max-date-time, and zero
						// passes.
						count = CheckDateTimeLimits(calendar);
						if (count < 0)
						{
							limitName = "min-date-time";
						}
						else if (count > 0)
						{
							limitName = "max-date-time";
						}
						if (count != 0)
						{
							FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:" + limitName + "/></D:error>";
							DoStatusCode(423);
							return;
						}
						count = 0;
						// GetAttendeeCount accumulates into count by ref, so count is reset to
						// zero first. The total is then compared with MaxAttendeesPerInstance.
						GetAttendeeCount(calendar, ref count);
						if (count > CalDAVOptions.MaxAttendeesPerInstance)
						{
							FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><C:max-attendees-per-instance/></D:error>";
							DoStatusCode(423);
							return;
						}
						FData.Position = 0L;
						StoreResourceData(FData);
					}
					finally
					{
						tmp = calendar;
						SBUtils.__Global.FreeAndNil(ref tmp);
						calendar = null;
					}
				}
				if (FCurrentResponse.StatusCode == 201)
				{
					// Finish produces the digest of the hashed body, and its string form becomes
					// the ETag. That ETag is written to the getetag property of FPutURL before the
					// transfer-finished event fires.
					hash = FCurrentHash.Finish();
					etagProperty = GetProperty("DAV:", "getetag");
					etag = SBUtils.__Global.BinaryToString(hash);
					etagProperty.Write(FPutURL, etag);
					if (FOnTransferFinished != null)
					{
						FOnTransferFinished.Invoke(this);
					}
					// The header value is wrapped in double quotes, so a digest string d is sent
					// as ETag: "d".
					FCurrentResponse.CustomHeaders.Add("ETag: \"" + etag + "\"");
					SBUtils.__Global.ReleaseString(ref etag);
					SBUtils.__Global.ReleaseArray(ref hash);
				}
			}
			}
			finally
			{
			// Runs on every path. The open file is closed through the adapter, and the lock in use
			// is released under the global lock list.
			if (FCurrentFile != null)
			{
				FFSAdapter.FileClose(FCurrentFile);
				FCurrentFile = null;
			}
			if (FGlobalLockList != null && FCurrentLock != null)
			{
				FGlobalLockList.Enter(false);
				try
				{
					FCurrentLock.EndUse();
				}
				finally
				{
					FGlobalLockList.Done();
				}
			}
			}
		}

		/// <summary>
		/// Overload for a plain PROPFIND. It parses the body itself and treats a missing Depth
		/// header as infinity.
		/// </summary>
		protected internal void ProcessPropfindReq()
		{
			ProcessPropfindReq(null, false);
		}

		/// <summary>
		/// A null value is returned unchanged. Otherwise &lt;, &gt;, &amp;, " and ' become XML
		/// entities, so a URL can be placed inside the hand-built XML text.
		/// </summary>
		private static string XmlEscapeText(string value)
		{
			return value == null ? value : System.Security.SecurityElement.Escape(value);
		}

		/// <summary>
		/// Answers PROPFIND, or a CardDAV or CalDAV report, with a 207 multistatus. First it picks
		/// the URLs to describe, then the properties to list for each, then builds one response
		/// element per URL.
		/// </summary>
		protected internal void ProcessPropfindReq(TElXMLDOMElement Root, bool DefaultZeroDepth)
		{
			SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
			TElXMLDOMDocument requestDoc, responseDoc;
			TElXMLCodec codec;
			TElXMLDOMNode rootNode, node, multistatus, response;
			TSBWebDAVPropfindMode mode;
			SBStringList.TElStringList urls;
			SBLists.ArrayList props;
			SBLists.TSBDisposableObjectList unknownProps;
			TElWebDAVProperty prop;
			SBWebDAVCommon.TElWebDAVPropertyInfo propInfo;
			SBWebDAVCommon.TSBWebDAVDepth depth;
			SBCustomFSAdapter.TSBFileType fileType;
			bool restricted = false;
			int privileges;
			bool isReport, isCardDAV, isCalDAV;
			TElWebDAVExtendedRequest request = null;
			string reportNS = null;
			object tmp;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
			{
				if (Root != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", "Root: " + Root.InnerXML);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", "DefaultZeroDepth: " + SBUtils.__Global.SBBoolToStr(DefaultZeroDepth));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			isReport = false;
			isCardDAV = false;
			isCalDAV = false;
			if (!ResourceExists(FCurrentRequest.URL, ref restricted))
			{
				DoStatusCode(404);
				return;
			}
			// Privileges start at -1, so every bit is set. If DoGetUserPrivileges returns false,
			// the read check passes and -1 is handed on to CreatePropFindResponse.
			privileges = -1;
			if (DoGetUserPrivileges(FCurrentRequest.URL, ref privileges) && (privileges & __Global.wdpRead) != __Global.wdpRead)
			{
				ReportNeedPrivileges(FCurrentRequest.URL, __Global.wdpRead);
				return;
			}
			try
			{
				depth = SBWebDAVCommon.__Global.StrToDepth(SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(FCurrentRequest.CustomHeaders, "Depth"));
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
				// An unparsable or missing Depth becomes zero or infinity depending on
				// DefaultZeroDepth.
				if (DefaultZeroDepth)
				{
					depth = SBWebDAVCommon.TSBWebDAVDepth.wddZero;
				}
				else
				{
					depth = SBWebDAVCommon.TSBWebDAVDepth.wddInfinity;
				}
			}
			// Infinite depth is refused with a propfind-finite-depth error when the resource is
			// restricted, or when it is a directory and FAllowInfinity is off.
			if (restricted && depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
			{
				FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:propfind-finite-depth><D:href>" + XmlEscapeText(FCurrentRequest.URL) + "</D:href></D:propfind-finite-depth></D:error>";
				DoStatusCode(403);
				return;
			}
			fileType = ResourceType(FCurrentRequest.URL);
			if (!FAllowInfinity && fileType == SBCustomFSAdapter.TSBFileType.sftDirectory && depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity)
			{
				FRespXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:error xmlns:D=\"DAV:\"><D:propfind-finite-depth><D:href>" + XmlEscapeText(FCurrentRequest.URL) + "</D:href></D:propfind-finite-depth></D:error>";
				DoStatusCode(403);
				return;
			}
			// A caller-supplied Root brings its own document, which is not freed here. Otherwise a
			// new document is created, loaded from FData and freed in finally.
			if (Root != null)
			{
				requestDoc = Root.OwnerDocument;
			}
			else
			{
				requestDoc = new TElXMLDOMDocument();
			}
			responseDoc = new TElXMLDOMDocument();
			urls = new SBStringList.TElStringList();
			// The response is encoded as UTF-8 with no byte order mark.
			codec = new TElXMLUTF8Codec();
			codec.WriteBOM = false;
			try
			{
				// A body that cannot be parsed, or that has no document element, gives 400.
				if (FData.Length > 0L)
				{
					if (Root == null)
					{
						try
						{
							FData.Position = 0L;
							requestDoc.LoadFromStream(FData);
						}
						catch (Exception ex)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
							{
								throw;
							}
							DoStatusCode(400);
							return;
						}
					}
					rootNode = requestDoc.DocumentElement;
					if (rootNode == null)
					{
						DoStatusCode(400);
						return;
					}
					// The root element decides the request kind. CardDAV addressbook-query or
					// multiget and CalDAV calendar-query or multiget are reports. Any other root
					// must be DAV:propfind, or the request gets 400.
					if ((rootNode.LocalName == "addressbook-query" || rootNode.LocalName == "addressbook-multiget") && rootNode.NamespaceURI == "urn:ietf:params:xml:ns:carddav")
					{
						isCardDAV = true;
					}
					else if ((rootNode.LocalName == "calendar-query" || rootNode.LocalName == "calendar-multiget") && rootNode.NamespaceURI == "urn:ietf:params:xml:ns:caldav")
					{
						isCalDAV = true;
					}
					else if (rootNode.LocalName != "propfind" || rootNode.NamespaceURI != "DAV:")
					{
						DoStatusCode(400);
						return;
					}
					isReport = isCardDAV || isCalDAV;
					if (isCardDAV)
					{
						request = new TElWebDAVAddressBookRequest();
					}
					else if (isCalDAV)
					{
						request = new TElWebDAVCalendarRequest();
					}
					else
					{
						request = null;
					}
					if (isReport)
					{
						try
						{
							// A report body that LoadFromXML rejects, or that throws while
							// loading, gives 400.
							if (!request.LoadFromXML(rootNode as TElXMLDOMElement))
							{
								DoStatusCode(400);
								return;
							}
						}
						catch (Exception ex)
						{
							if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != default(SBDumper.TSBDumperDetailLevel))
							{
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer", "ProcessPropfindReq", ex);
							}
							DoStatusCode(400);
							return;
						}
					}
					// An empty root means allprop. Otherwise allprop wins over propname, which
					// wins over prop, and a root with none of these gives 400.
					if (rootNode.FirstChild == null)
					{
						mode = TSBWebDAVPropfindMode.pfmAllprop;
					}
					else if (SBXMLUtils.__Global.FindChildElementByLocalName(rootNode as TElXMLDOMElement, "allprop") != null)
					{
						mode = TSBWebDAVPropfindMode.pfmAllprop;
					}
					else if (SBXMLUtils.__Global.FindChildElementByLocalName(rootNode as TElXMLDOMElement, "propname") != null)
					{
						mode = TSBWebDAVPropfindMode.pfmPropname;
					}
					else if (SBXMLUtils.__Global.FindChildElementByLocalName(rootNode as TElXMLDOMElement, "prop") != null)
					{
						mode = TSBWebDAVPropfindMode.pfmProp;
					}
					else
					{
						DoStatusCode(400);
						return;
					}
				}
				else
				{
					// An empty body is treated as allprop for the request URL.
					rootNode = null;
					mode = TSBWebDAVPropfindMode.pfmAllprop;
				}
				// A CardDAV report needs a directory and a depth other than zero.
				if (isCardDAV && (fileType != SBCustomFSAdapter.TSBFileType.sftDirectory || depth == SBWebDAVCommon.TSBWebDAVDepth.wddZero))
				{
					DoStatusCode(400);
					return;
				}
				// A plain PROPFIND always describes the request URL itself first. Reports never
				// add it.
				if (!isReport)
				{
					urls.Add(FCurrentRequest.URL);
				}
				// PROPFIND and -query reports list directory entries, recursively only at infinite
				// depth. Multiget reports use the hrefs from the request body.
				if (!isReport || SBStrUtils.__Global.StringEndsWith(request.ReportName, "-query"))
				{
					if (!restricted && fileType == SBCustomFSAdapter.TSBFileType.sftDirectory && depth != SBWebDAVCommon.TSBWebDAVDepth.wddZero)
					{
						try
						{
							if (FFSAdapter.EnumDirectoryEntries(FCurrentRequest.URL, "*", depth == SBWebDAVCommon.TSBWebDAVDepth.wddInfinity, out entries) != 0)
							{
								DoStatusCode(500);
								return;
							}
							if (entries != null)
							{
								for (int i = 0; i < entries.Count; i++)
								{
									string entryURL;
									// At either depth the entry's FullName is joined to the
									// request URL. For example, request /a and FullName b give
									// /a/b, or /a/b/ for a subdirectory.
									entryURL = SBWebDAVCommon.__Global.URLAddPostfixSlash(FCurrentRequest.URL) + SBWebDAVCommon.__Global.URLFixSlashes(entries[i].FullName);
									if (entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
									{
										entryURL += "/";
									}
									urls.Add(entryURL);
									SBUtils.__Global.ReleaseString(ref entryURL);
								}
							}
						}
						finally
						{
							tmp = entries;
							SBUtils.__Global.FreeAndNil(ref tmp);
							entries = null;
						}
					}
				}
				else
				{
					for (int i = 0; i < request.Hrefs.Count; i++)
					{
						urls.Add(request.Hrefs[i]);
					}
				}
				multistatus = responseDoc.CreateElementNS("DAV:", AppendPrefix("DAV:", "multistatus"));
				responseDoc.AppendChild(multistatus);
				for (int i = 0; i < urls.Count; i++)
				{
					// For addressbook-query with a positive Limit, the loop stops at index Limit
					// and appends a limit-exceeded response. With Limit 2 and URLs a, b and c,
					// responses are built for a and b, then the limit response.
					if (isReport && SBStrUtils.__Global.StringEquals(request.ReportName, "addressbook-query") && (request as TElWebDAVAddressBookRequest).Limit > 0 && i == (request as TElWebDAVAddressBookRequest).Limit)
					{
						response = CreateLimitExceededResponse(responseDoc, FCurrentRequest.URL);
						multistatus.AppendChild(response);
						break;
					}
					switch (mode)
					{
						case TSBWebDAVPropfindMode.pfmAllprop:
							props = new SBLists.ArrayList();
							try
							{
								// Allprop starts with the first ten standard DAV properties; if
								// any one is missing, the request gets 500.
								for (int s = 0; s < 10; s++)
								{
									prop = GetProperty("DAV:", SBWebDAVCommon.__Global.WebDAVStandardProperties[s]);
									if (prop == null)
									{
										DoStatusCode(500);
										return;
									}
									props.Add(prop);
								}
								// Next come all dead (non-Live) properties. Reports also add every
								// property in the report's own namespace.
								for (int s = 0; s < PropertiesCount; s++)
								{
									prop = GetPropertyByIndex(s);
									if (!prop.Live)
									{
										props.Add(prop);
									}
								}
								if (isCardDAV)
								{
									reportNS = "urn:ietf:params:xml:ns:carddav";
								}
								else if (isCalDAV)
								{
									reportNS = "urn:ietf:params:xml:ns:caldav";
								}
								if (isReport)
								{
									for (int s = 0; s < PropertiesCount; s++)
									{
										prop = GetPropertyByIndex(s);
										if (SBStrUtils.__Global.StringEquals(prop.NS, reportNS))
										{
											props.Add(prop);
										}
									}
								}
								// Properties named inside an include element are added when known
								// and not already listed.
								if (rootNode != null && rootNode.FirstChild != null)
								{
									node = SBXMLUtils.__Global.FindChildElementByLocalName(rootNode as TElXMLDOMElement, "include");
									if (node != null)
									{
										for (node = node.FirstChild; node != null; node = node.NextSibling)
										{
											// Node type 1 is an element node, so text and comment
											// nodes under the element are skipped.
											if (node.NodeType == 1)
											{
												prop = GetProperty(node.NamespaceURI, node.LocalName);
												if (prop != null && props.IndexOf(prop) < 0)
												{
													props.Add(prop);
												}
											}
										}
									}
								}
								response = CreatePropFindResponse(responseDoc, urls[i], privileges, props, null, true, false, request);
								if (response != null)
								{
									multistatus.AppendChild(response);
								}
							}
							finally
							{
								tmp = props;
								SBUtils.__Global.FreeAndNil(ref tmp);
								props = null;
							}
							break;
						case TSBWebDAVPropfindMode.pfmPropname:
							props = new SBLists.ArrayList();
							try
							{
								BuildPropnameList(urls[i], props);
								response = CreatePropFindResponse(responseDoc, urls[i], privileges, props, null, false, request != null && SBStrUtils.__Global.StringEndsWith(request.ReportName, "-multiget"), request);
								if (response != null)
								{
									multistatus.AppendChild(response);
								}
							}
							finally
							{
								tmp = props;
								SBUtils.__Global.FreeAndNil(ref tmp);
								props = null;
							}
							break;
						case TSBWebDAVPropfindMode.pfmProp:
							props = new SBLists.ArrayList();
							unknownProps = new SBLists.TSBDisposableObjectList();
							try
							{
								// In prop mode, each requested element is looked up by namespace
								// and local name.
								node = SBXMLUtils.__Global.FindChildElementByLocalName(rootNode as TElXMLDOMElement, "prop");
								for (node = node.FirstChild; node != null; node = node.NextSibling)
								{
									if (node.NodeType == 1)
									{
										prop = GetProperty(node.NamespaceURI, node.LocalName);
										if (prop != null)
										{
											props.Add(prop);
										}
										else
										{
											// An unknown property is kept as a property info with
											// an empty value and passed separately from the known
											// ones.
											propInfo = new SBWebDAVCommon.TElWebDAVPropertyInfo(node.NamespaceURI, node.LocalName, "");
											unknownProps.Add(propInfo);
										}
									}
								}
								response = CreatePropFindResponse(responseDoc, urls[i], privileges, props, unknownProps, true, request != null && SBStrUtils.__Global.StringEndsWith(request.ReportName, "-multiget"), request);
								if (response != null)
								{
									multistatus.AppendChild(response);
								}
							}
							finally
							{
								tmp = props;
								SBUtils.__Global.FreeAndNil(ref tmp);
								props = null;
								tmp = unknownProps;
								SBUtils.__Global.FreeAndNil(ref tmp);
								unknownProps = null;
							}
							break;
					}
				}
				// The whole multistatus document is written to FResponse before the 207 status is
				// set.
				responseDoc.SaveToStream(FResponse, 0, codec);
				DoStatusCode(207);
			}
			finally
			{
				// The request object, urls, responseDoc and codec are always freed. requestDoc is
				// freed only when it was created here, not when it came from Root.
				if (request != null)
				{
					tmp = request;
					SBUtils.__Global.FreeAndNil(ref tmp);
					request = null;
				}
				if (Root == null)
				{
					tmp = requestDoc;
					SBUtils.__Global.FreeAndNil(ref tmp);
					requestDoc = null;
				}
				tmp = urls;
				SBUtils.__Global.FreeAndNil(ref tmp);
				urls = null;
				tmp = responseDoc;
				SBUtils.__Global.FreeAndNil(ref tmp);
				responseDoc = null;
				tmp = codec;
				SBUtils.__Global.FreeAndNil(ref tmp);
				codec = null;
			}
		}
	}
}
