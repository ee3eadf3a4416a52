/*
 * These members build the values of WebDAV access-control and related properties by appending
 * child elements to a caller-supplied XML element, inside that element's own owner document. Most
 * readers share one pattern: they log the inputs when the global dumper is not silent, fetch data
 * from an ACLOptions callback or from ACLOptions.PrincipalBackend, turn each item into DAV:
 * elements named through AppendPrefix, and report the result through the ref Success flag. They
 * read per-request server state (FPrincipal, FUsername, FCurrentRequest) rather than taking it as
 * arguments. Temporary lists are created locally and released in finally blocks, so they are freed
 * even on early returns or exceptions.
 */
using System.Collections;

using SBXMLCore;
using SBXMLDefs;
using SBTimeUtils;
using SBStringUtils;
using SBStrUtils;
using SBFileStream;
using SBUtils;
using SBAlgorithmIdentifier;
using SBPEM;
using SBInetUtil;
using SBAttrCertificate;
using SBCertificate;
using SBStringList;
using SBConstants;
using SBUtilsCore;
using SBServer;
using SBWebDAVCommon;
using SBX509;
using SBX509Ext;
using SBHTTPCommon;
using SBAVLTrees;
using SBMathUtils;
using SBDigitalSignature;
using SBRDN;
using SBMD5;
using SBX509Extensions;
using SBWinCertStorage;
using SBPublicKeyCertStorage;
using SBThreadUtil;
using SBTracker;
using SBStreamingTokenTable;
using SBSimpleServer;
using SBPDFStamp;
using SBPDFAnnotations;
using SBPDFConst;
using SBPDFCore;
using SBPDFOfflineTimestampsCache;

using SBHTTPServer;

using SBCustomFSAdapter;
using SBWebDAVServerConfig;
using SBWebDAVServerConsts;
using SBHTTPSCommon;
using SBHTTPSClientAuth;
using SBHTTPSClient;
using SBHTTPSServer;
using System.Linq.Expressions;

#pragma warning disable 1591

namespace SBWebDAVServer
{
public partial class TElWebDAVServer : SBBaseClasses.TElTransportControlBase
{

	/// <summary>
	/// Fills Element with one DAV:ace child per entry that the FOnGetACL handler returns for URL
	/// and the current principal FPrincipal. Each ace holds its principal (optionally wrapped in
	/// DAV:invert), optional DAV:inherited and DAV:protected markers, and then DAV:grant and
	/// DAV:deny blocks listing non-abstract privileges.
	/// </summary>
	protected internal void DoAclReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		// The alias points at the same instance as this; members are reached through it only for
		// readability.
		TElWebDAVServer server = this;
		// The handler decides who owns the ACE objects; this flag is set to false before the call
		// so that, by default, the ACE objects are not freed here.
		bool freeEntries = false;
		// Logging is skipped when no dumper is installed or its level is silent; this check
		// repeats in each method before any string is built.
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoAclReadValue", "URL: " + URL
			);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoAclReadValue", "NS: " + NS
			);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoAclReadValue", "Name: " + Name
			);
		}

		// Without an ACL handler there is nothing to report, so the property read fails rather
		// than producing an empty DAV:acl.
		if (server.ACLOptions.FOnGetACL == null)
		{
			Success = false;
			return;
		}

		SBXMLCore.TElXMLDOMDocument document;
		SBXMLCore.TElXMLDOMElement aceElement;
		SBXMLCore.TElXMLDOMElement principalElement;
		SBXMLCore.TElXMLDOMElement item = null;

		SBXMLCore.TElXMLDOMElement subItem;
		SBXMLCore.TElXMLDOMElement privilegeItem;
		// Created before the try so the finally block can release it on every path, including when
		// the handler throws.
		SBLists.ArrayList aces = new SBLists.ArrayList();
		SBWebDAVCommon.TElWebDAVACE ace;
		short[] grantPrivileges = null;
		short[] denyPrivileges = null;

		int index, privIndex, last;

		try
		{
			freeEntries = false;
			// The handler fills aces with TElWebDAVACE objects and may set freeEntries to true to
			// hand their ownership to this method.
			server.ACLOptions.FOnGetACL(this, URL, FPrincipal, aces, ref freeEntries);

			// The trace line prints the whole owner document, and the OwnerDocument null check
			// keeps the string concatenation from dereferencing a missing document.
			if (SBDumper.__Global.Dumper != null && 
				SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent &&
				Element.OwnerDocument != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
					server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
					"DoAclReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML
				);
			}

			// New nodes must be created by the document that owns Element, or AppendChild would
			// receive nodes from another document.
			document = Element.OwnerDocument;

			// The loop runs for indices 0 through Count-1 and is skipped when the list is empty.
			// For example, with Count = 3, last becomes 2, is raised to 3, and the body runs for
			// index 0, 1 and 2.
			last = aces.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					// The as cast gives null for any list entry that is not a TElWebDAVACE, and
					// the next member access on ace would then throw.
					ace = aces[index] as SBWebDAVCommon.TElWebDAVACE;

					// The ace element is attached before it is filled, so later children appear
					// under it in the order they are created.
					aceElement = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "ace"));
					Element.AppendChild(aceElement);

					// An ACE whose PrincipalType is the enum default has no principal to emit and
					// is treated as an internal error. That exception leaves the partly built XML
					// in place, and the finally block still runs.
					if (ace.PrincipalType != default(SBWebDAVCommon.TSBPrincipalType))
					{
						// With Invert set, the DAV:principal element is wrapped in DAV:invert.
						// principalElement always holds the DAV:principal element, so the
						// branches below nest correctly in both cases.
						if (ace.Invert)
						{
							item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "invert"));
							aceElement.AppendChild(item);
							principalElement = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "principal"));
							item.AppendChild(principalElement);
						}
						else
						{
							principalElement = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "principal"));
							aceElement.AppendChild(principalElement);
						}
					}
					else
					{
						// Because this throws inside the try, Success keeps whatever value the
						// caller passed in.
						throw new SBWebDAVCommon.EElWebDAVServerError("Internal error");
					}

					// Exactly one principal child is chosen from the type. Any other type that is
					// not the default leaves DAV:principal empty.
					if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptAll)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "all"));
						principalElement.AppendChild(item);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptAuthenticated)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "authenticated"));
						principalElement.AppendChild(item);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptPropertyOwner)
					{
						// Owner and group principals are expressed as DAV:property wrapping an
						// empty DAV:owner or DAV:group element.
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "property"));
						principalElement.AppendChild(item);
						subItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "owner"));
						item.AppendChild(subItem);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptPropertyGroup)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "property"));
						principalElement.AppendChild(item);
						subItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "group"));
						item.AppendChild(subItem);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptSelf)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "self"));
						principalElement.AppendChild(item);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptUnauthenticated)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "unauthenticated"));
						principalElement.AppendChild(item);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptHref)
					{
						// ace.Value carries the principal URL as text content for href principals.
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
						item.TextContent = ace.Value;
						principalElement.AppendChild(item);
					}
					else if (ace.PrincipalType == SBWebDAVCommon.TSBPrincipalType.wptProperty)
					{
						// For a generic property principal, ace.Value is used as the local name of
						// an empty DAV: element nested in DAV:property.
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "property"));
						principalElement.AppendChild(item);
						subItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", ace.Value));
						item.AppendChild(subItem);
					}

					// The _Inherited and _Protected flags become empty marker elements directly
					// under DAV:ace, placed after the principal.
					if (ace._Inherited)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "inherited"));
						aceElement.AppendChild(item);
					}

					if (ace._Protected)
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "protected"));
						aceElement.AppendChild(item);
					}

					// The three true arguments are passed unchanged to PrivilegesArray; the result
					// is the list of privilege codes to emit for ace.Grant.
					grantPrivileges = __Global.PrivilegesArray(ace.Grant, true, true, true);
					if ((grantPrivileges != null) && (grantPrivileges.Length > 0))
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "grant"));
						aceElement.AppendChild(item);
					}

					// The privilege loop relies on item having just been set to the DAV:grant
					// element. When the array is empty the loop body does not run, so the older
					// value of item is never touched.
					if (grantPrivileges != null)
					{
						for (privIndex = 0; privIndex <= (grantPrivileges.Length - 1); privIndex++)
						{
							// Abstract privileges are skipped, so a DAV:grant element can end up
							// with no DAV:privilege children if every listed privilege is
							// abstract.
							if (!server.IsPrivilegeAbstract(grantPrivileges[privIndex]))
							{
								subItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "privilege"));
								item.AppendChild(subItem);
								privilegeItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", __Global.PrivilegeToStr(grantPrivileges[privIndex])));
								subItem.AppendChild(privilegeItem);
							}
						}
					}

					// Deny privileges are handled like grants: a DAV:deny block appears only when
					// the array is non-empty, and only non-abstract privileges are written, each
					// wrapped in DAV:privilege.
					denyPrivileges = __Global.PrivilegesArray(ace.Deny, true, true, true);
					if ((denyPrivileges != null) && (denyPrivileges.Length > 0))
					{
						item = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "deny"));
						aceElement.AppendChild(item);
					}

					if (denyPrivileges != null)
					{
						for (privIndex = 0; privIndex <= (denyPrivileges.Length - 1); privIndex++)
						{
							if (!server.IsPrivilegeAbstract(denyPrivileges[privIndex]))
							{
								subItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "privilege"));
								item.AppendChild(subItem);
								privilegeItem = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", __Global.PrivilegeToStr(denyPrivileges[privIndex])));
								subItem.AppendChild(privilegeItem);
							}
						}
					}

					// The loop ends when index equals Count, which is the value last was raised to
					// before the loop.
					index = index + 1;
				}
				while (index != last);
			}

			// Success is set only after every ACE has been written, so an exception part-way
			// through leaves it unchanged.
			Success = true;
		}
		finally
		{
			// ACE objects are freed only when the handler gave up ownership through freeEntries;
			// otherwise they stay alive for the handler to manage.
			if (freeEntries)
			{
				last = aces.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						(aces[index] as SBWebDAVCommon.TElWebDAVACE).Free();
						index = index + 1;
					} while (index != last);
				}
			}

            { object obj = aces; SBUtils.__Global.FreeAndNil(ref obj); aces = (SBLists.ArrayList)obj; };
		}
	}

	/// <summary>
	/// Writes to this property are accepted and do nothing; Success is reported as true whatever
	/// URL, name or value is given.
	/// </summary>
	protected internal void DoAclWriteValue(object Sender, string URL, string NS,
		string Name, string Value, ref bool Success)
	{
		Success = true;
	}

	/// <summary>
	/// Lists the URLs returned by the FOnGetInheritedACLSet handler for URL and FPrincipal, each as
	/// a DAV:href child of Element, in list order.
	/// </summary>
	protected internal void DoInheritedAclSetReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoInheritedAclSetReadValue", "URL: " + URL
			);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoInheritedAclSetReadValue", "NS: " + NS
			);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoInheritedAclSetReadValue", "Name: " + Name
			);
		}

		// Without a handler the property is reported as unavailable rather than empty.
		if (server.ACLOptions.FOnGetInheritedACLSet == null)
		{
			Success = false;
			return;
		}

		SBXMLCore.TElXMLDOMDocument document;
		SBXMLCore.TElXMLDOMElement href;
		// The string list is owned by this method and released in finally, whether the handler
		// succeeds or throws.
		SBStringList.TElStringList list = new SBStringList.TElStringList();
		int index;

		try
		{
			// The handler only fills list; there is no return value, so any list it fills, even an
			// empty one, counts as success.
			server.ACLOptions.FOnGetInheritedACLSet(this, URL, FPrincipal, list);

			if (SBDumper.__Global.Dumper != null && 
				SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent &&
				Element.OwnerDocument != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
					server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
					"DoInheritedAclSetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML
				);
			}

			document = Element.OwnerDocument;

			// Same inclusive index loop as in the ACL reader: Count = 0 appends nothing, and Count
			// = 2 appends two hrefs.
			int last = list.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					href = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
					href.TextContent = list[index];
					Element.AppendChild(href);

					index = index + 1;
				} while (index != last);
			}

			Success = true;
		}
		finally
		{
            { object obj = list; SBUtils.__Global.FreeAndNil(ref obj); list = (SBStringList.TElStringList)obj; };
		}
	}

	/// <summary>
	/// Writes one DAV:href per collection URL that the principal backend reports for URL. No
	/// handler check applies, so the backend must be set.
	/// </summary>
	protected internal void DoPrincipalCollectionSetReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoPrincipalCollectionSetReadValue", "URL: " + URL
			);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoPrincipalCollectionSetReadValue", "NS: " + NS
			);
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoPrincipalCollectionSetReadValue", "Name: " + Name
			);
		}

		SBXMLCore.TElXMLDOMDocument document;
		SBXMLCore.TElXMLDOMElement href;
		SBStringList.TElStringList list = new SBStringList.TElStringList();
		int index;

		try
		{
			// GetPrincipalCollectionSet fills list; any boolean it might return is not checked
			// here.
			server.ACLOptions.PrincipalBackend.GetPrincipalCollectionSet(URL, list);

			if (SBDumper.__Global.Dumper != null && 
				SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent &&
				Element.OwnerDocument != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
					server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
					"DoPrincipalCollectionSetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML
				);
			}

			document = Element.OwnerDocument;

			int last = list.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					href = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
					href.TextContent = list[index];
					Element.AppendChild(href);

					index = index + 1;
				} while (index != last);
			}
		}
		finally
		{
            { object obj = list; SBUtils.__Global.FreeAndNil(ref obj); list = (SBStringList.TElStringList)obj; };
		}

		// Success is set after the finally, so it is reached only when no exception escaped the
		// try.
		Success = true;
	}

	/// <summary>
	/// Advertises the report names this server handles by appending one empty element per report to
	/// Element, taking the CardDAV and CalDAV options into account. It always succeeds.
	/// </summary>
	protected internal void DoSupportedReportSetReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)) && (Element.OwnerDocument != null))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoSupportedReportSetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML
			);
		}

		SBXMLCore.TElXMLDOMDocument document = Element.OwnerDocument;

		// The four DAV: access-control reports are listed whatever the configuration.
		SBXMLCore.TElXMLDOMElement report = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "acl-principal-prop-set"));
		Element.AppendChild(report);
		report = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "principal-match"));
		Element.AppendChild(report);
		report = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "principal-property-search"));
		Element.AppendChild(report);
		report = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "principal-search-property-set"));
		Element.AppendChild(report);

		// The two CardDAV report names go in the CardDAV namespace and appear only when CardDAV
		// support is switched on.
		if (server.CardDAVOptions.UseCardDAV)
		{
			report = document.CreateElementNS("urn:ietf:params:xml:ns:carddav", server.AppendPrefix
				("urn:ietf:params:xml:ns:carddav", "addressbook-query"));
			Element.AppendChild(report);
			report = document.CreateElementNS("urn:ietf:params:xml:ns:carddav",
				server.AppendPrefix("urn:ietf:params:xml:ns:carddav", "addressbook-multiget"));
			Element.AppendChild(report);
		}

		// The three CalDAV reports appear only with CalDAV enabled, so with both protocols on the
		// element holds 4 + 2 + 3 = 9 children.
		if (server.CalDAVOptions.UseCalDAV)
		{
			report = document.CreateElementNS("urn:ietf:params:xml:ns:caldav",
				server.AppendPrefix("urn:ietf:params:xml:ns:caldav", "calendar-query"));
			Element.AppendChild(report);
			report = document.CreateElementNS("urn:ietf:params:xml:ns:caldav",
				server.AppendPrefix("urn:ietf:params:xml:ns:caldav", "calendar-multiget"));
			Element.AppendChild(report);
			report = document.CreateElementNS("urn:ietf:params:xml:ns:caldav",
				server.AppendPrefix("urn:ietf:params:xml:ns:caldav", "free-busy-query"));
			Element.AppendChild(report);
		}

		Success = true;
	}

	/// <summary>
	/// Reports who is making the request: the authenticated principal's URL as DAV:href, or
	/// DAV:unauthenticated when no principal is set.
	/// </summary>
	protected internal void DoCurrentUserPrincipalReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)) && (Element.OwnerDocument != null))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoCurrentUserPrincipalReadValue", "Element OwnerDocument: " + 
				Element.OwnerDocument.InnerXML
			);
		}

		SBXMLCore.TElXMLDOMDocument document = Element.OwnerDocument;

		SBXMLCore.TElXMLDOMElement child;
		// FPrincipal is per-request state set elsewhere on the server; null here means the request
		// has no principal attached.
		if (FPrincipal != null)
		{
			child = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
			child.TextContent = FPrincipal.URL;
		}
		else
		{
			// The unauthenticated element is empty and carries no URL.
			child = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "unauthenticated"));
		}

		Element.AppendChild(child);

		Success = true;
	}

	/// <summary>
	/// Lists the alternate URIs of the principal found by FUsername, one DAV:href each. The URL
	/// argument is not used, so the value depends only on who is logged in.
	/// </summary>
	protected internal void DoAltURISetReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoAltURISetReadValue", "FUsername: " + FUsername
			);
		}

		// An unknown user or a group yields failure, because only individual principals carry this
		// property here.
		TElWebDAVPrincipal principal = server.ACLOptions.PrincipalBackend.FindPrincipalByName(FUsername);
		if ((principal == null) || principal.IsGroup)
		{
			Success = false;
			return;
		}

		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)) && (Element.OwnerDocument != null))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoAltURISetReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML
			);
		}

		SBXMLCore.TElXMLDOMDocument document = Element.OwnerDocument;

		SBXMLCore.TElXMLDOMElement href;
		int index;
		// Inclusive index loop over AlternateURISet; an empty set succeeds with no children.
		int last = principal.AlternateURISet.Count - 1;
		index = 0;
		if (index <= last)
		{
			last++;
			do
			{
				href = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
				href.TextContent = principal.AlternateURISet[index];
				Element.AppendChild(href);

				index = index + 1;
			} while (index != last);
		}

		Success = true;
	}

	/// <summary>
	/// Gives the URL of the principal matched by FUsername, either as a DAV:href child of Element
	/// or, when no element is passed, as the plain string in Value.
	/// </summary>
	protected internal void DoPrincipalURLReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoPrincipalURLReadValue", "FUsername: " + FUsername
			);
		}

		TElWebDAVPrincipal principal = server.ACLOptions.PrincipalBackend.FindPrincipalByName(FUsername);
		if ((principal == null) || principal.IsGroup)
		{
			Success = false;
			return;
		}

		// A null Element selects string output, which lets callers obtain the URL without building
		// XML.
		if (Element != null)
		{
			SBXMLCore.TElXMLDOMElement href = Element.OwnerDocument.CreateElementNS("DAV:", server.AppendPrefix
				("DAV:", "href"));
			href.TextContent = principal.URL;
			Element.AppendChild(href);
		}
		else
		{
			// Value is assigned only in this branch; when Element is set, the logged Value below
			// is whatever the caller passed in.
			Value = principal.URL;
		}

		Success = true;

		// This log runs after Success is set and reports the string form of the value.
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoPrincipalURLReadValue", "Value: " + Value
			);
		}
	}

	/// <summary>
	/// Lists the members of the group at the current request URL as DAV:href children. It uses
	/// FCurrentRequest.URL rather than the URL parameter.
	/// </summary>
	protected internal void DoGroupMemberSetReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoGroupMemberSetReadValue", "FCurrentRequest URL: " + FCurrentRequest.URL
			);
		}

		SBStringList.TElStringList list = new SBStringList.TElStringList();
		int index;

		try
		{
			// A false result from the backend, for example when the URL is not a group it knows,
			// fails the read. The return runs the finally, so list is still freed.
			if (!server.ACLOptions.PrincipalBackend.GetGroupMemberSet(FCurrentRequest.URL, list))
			{
				// Success is set before returning, so the closing assignment after the finally is
				// not reached on this path.
				Success = false;
				return;
			}

			if (SBDumper.__Global.Dumper != null && 
				SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent &&
				Element.OwnerDocument != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
					server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
					"DoGroupMemberSetReadValue", "Element OwnerDocument: " + 
					Element.OwnerDocument.InnerXML
				);
			}

			SBXMLCore.TElXMLDOMDocument document = Element.OwnerDocument;

			SBXMLCore.TElXMLDOMElement href;
			int last = list.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					href = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
					href.TextContent = list[index];
					Element.AppendChild(href);

					index = index + 1;
				} while (index != last);
			}
		}
		finally
		{
            { object obj = list; SBUtils.__Global.FreeAndNil(ref obj); list = (SBStringList.TElStringList)obj; };
		}

		Success = true;
	}

	/// <summary>
	/// Lists the groups that the principal at FCurrentRequest.URL belongs to, as DAV:href children,
	/// and fails when the backend returns false.
	/// </summary>
	protected internal void DoGroupMembershipReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoGroupMembershipReadValue", "FCurrentRequest URL: " + FCurrentRequest.URL
			);
		}

		SBXMLCore.TElXMLDOMDocument document;
		SBXMLCore.TElXMLDOMElement href;
		SBStringList.TElStringList list = new SBStringList.TElStringList();

		try
		{
			// Like GetGroupMemberSet above, a false result ends the read with Success false; only
			// a true result leads to the href loop and the final Success = true.
			if (!server.ACLOptions.PrincipalBackend.GetGroupMembership(FCurrentRequest.URL, list))
			{
				Success = false;
				return;
			}

			if (SBDumper.__Global.Dumper != null && 
				SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent &&
				Element.OwnerDocument != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
					server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
					"DoGroupMembershipReadValue", "Element OwnerDocument: " + 
					Element.OwnerDocument.InnerXML
				);
			}

			document = Element.OwnerDocument;

			int index;
			int last = list.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					href = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "href"));
					href.TextContent = list[index];
					Element.AppendChild(href);

					index = index + 1;
				} while (index != last);
			}
		}
		finally
		{
            { object obj = list; SBUtils.__Global.FreeAndNil(ref obj); list = (SBStringList.TElStringList)obj; };
		}

		Success = true;
	}

	/// <summary>
	/// Publishes a fixed lock capability list of two DAV:lockentry elements, exclusive write and
	/// shared write, whatever the URL is.
	/// </summary>
	protected internal void DoSupportedlockReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)) && (Element.OwnerDocument != null))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoSupportedlockReadValue", "Element OwnerDocument: " + Element.OwnerDocument.InnerXML
			);
		}

		SBXMLCore.TElXMLDOMDocument document = Element.OwnerDocument;

		// Each lockentry pairs a DAV:lockscope with a DAV:locktype; the lockProperty and lockValue
		// variables are reused for each pair, so they must be reassigned before each AppendChild.
		SBXMLCore.TElXMLDOMElement lockEntry = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "lockentry"));
		Element.AppendChild(lockEntry);

		SBXMLCore.TElXMLDOMElement lockProperty = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "lockscope"));
		lockEntry.AppendChild(lockProperty);
		SBXMLCore.TElXMLDOMElement lockValue = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "exclusive"));
		lockProperty.AppendChild(lockValue);

		lockProperty = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "locktype"));
		lockEntry.AppendChild(lockProperty);
		lockValue = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "write"));
		lockProperty.AppendChild(lockValue);


		// The second entry repeats the first with DAV:shared instead of DAV:exclusive.
		lockEntry = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "lockentry"));
		Element.AppendChild(lockEntry);

		lockProperty = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "lockscope"));
		lockEntry.AppendChild(lockProperty);
		lockValue = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "shared"));
		lockProperty.AppendChild(lockValue);

		lockProperty = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "locktype"));
		lockEntry.AppendChild(lockProperty);
		lockValue = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "write"));
		lockProperty.AppendChild(lockValue);


		Success = true;
	}

	/// <summary>
	/// Describes what kind of resource URL is by filling Element from ResourceType: collections,
	/// optionally marked as CardDAV address books or CalDAV calendars, and DAV:principal for
	/// non-collection principals.
	/// </summary>
	protected internal void DoResourceTypeReadValue(object Sender, string URL, string NS,
		string Name, ref string Value, SBXMLCore.TElXMLDOMElement Element,
		ref bool Success)
	{
		TElWebDAVServer server = this;
		SBXMLCore.TElXMLDOMDocument document;
		SBXMLCore.TElXMLDOMElement child;
		SBCustomFSAdapter.TSBFileType fileType;
		bool isPrincipal = false, isAddressBook = false, isCalendar = false;

		if (((SBDumper.__Global.Dumper != null) && (
			SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)))
		{
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug,
				server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
				"DoResourceTypeReadValue", "URL: " + URL);

			if (Element.OwnerDocument != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
					server.InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVServer",
					"DoResourceTypeReadValue", "Element OwnerDocument: " + 
					Element.OwnerDocument.InnerXML
				);
			}
		}

		// ResourceType returns the file type and sets the three flags through ref; they start
		// false, so any flag it leaves alone counts as not set.
		fileType = server.ResourceType(URL, ref isPrincipal, ref isAddressBook, ref isCalendar);

		document = Element.OwnerDocument;

		// Only directories can be collections; address book and calendar markers are added next to
		// DAV:collection, never alone.
		if (fileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
		{
			child = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "collection"));
			Element.AppendChild(child);

			// If both flags were set, only the address book marker is written because the calendar
			// check is in an else branch.
			if (isAddressBook)
			{
				child = document.CreateElementNS("urn:ietf:params:xml:ns:carddav", server.AppendPrefix
					("urn:ietf:params:xml:ns:carddav", "addressbook"));
				Element.AppendChild(child);
			}
			else if (isCalendar)
			{
				child = document.CreateElementNS("urn:ietf:params:xml:ns:caldav", server.AppendPrefix
					("urn:ietf:params:xml:ns:caldav", "calendar"));
				Element.AppendChild(child);
			}
		}
		else if (isPrincipal)
		{
			// isPrincipal is checked only for non-directory resources; a directory flagged as a
			// principal gets no DAV:principal element.
			child = document.CreateElementNS("DAV:", server.AppendPrefix("DAV:", "principal"));
			Element.AppendChild(child);
		}

		// An ordinary file leaves Element empty, and this still counts as success.
		Success = true;
	}
}
}
