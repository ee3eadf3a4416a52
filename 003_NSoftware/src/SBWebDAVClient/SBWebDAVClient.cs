/*
 * Turns WebDAV and CardDAV XML replies into client-side objects. Multistatus and
 * principal-search-property-set documents are parsed into a DOM, and their top-level entries are
 * indexed. Principals are then read from single response nodes, while privilege sets, error bodies
 * and address-book descriptions are read from their own elements. Static helpers in __Global
 * supply URL decoding of href text, slash appending, HTTP status range checks and the error codes
 * the parsers throw. List-style containers free the objects they hold in Destroy, and response
 * wrappers hold plain references to nodes inside their own document.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBUtils;
using SBBaseClasses;
using SBStrUtils;
using SBLists;
using SBStringList;
using SBEncoding;
using SBXMLCore;
using SBXMLUtils;
using SBWebDAVCommon;

namespace SBWebDAVClient
{
	using TSBDumperDetailLevelEnum = SBDumper.TSBDumperDetailLevel;

	public class __Global
	{
		/// <summary>
		/// Message texts and status or error codes shared by the classes below;
		/// SHTTPSWebDAVClientPrecondFailed carries two %s placeholders for a formatter to fill.
		/// </summary>
		public const String SHTTPSWebDAVClientNotSet = "You must set HTTPSWebDAVClient property first";
		public const String SHTTPSWebDAVClientPrecondFailed = "Precondition failed: %s: %s";
		public const String SHTTPSWebDAVClientProtectedOrInheritedACE = "Protected and inherited ACEs can't be used in ACL change request";
		/// <summary>
		/// HTTP 207 Multi-Status and HTTP 204 No Content, as used by WebDAV replies.
		/// </summary>
		public const int SB_WEBDAV_MULTI_STATUS_RESPONSE = 207;
		public const int SB_WEBDAV_NO_CONTENT_RESPONSE = 204;
		/// <summary>
		/// The three values are distinct powers of two, so they can be OR-ed together into one mask
		/// and tested separately.
		/// </summary>
		public const int wdcOne = 1;
		public const int wdcTwo = 2;
		public const int wdcThree = 4;
		/// <summary>
		/// Every structural check in this file throws with SB_WEBDAV_ERROR_BAD_XML_STRUCTURE;
		/// SB_WEBDAV_ERROR_HTTPS_STATUS is the code Unauthorized looks for.
		/// </summary>
		internal const int SB_WEBDAV_ERROR_BAD_XML_STRUCTURE = 178177;
		internal const int SB_WEBDAV_ERROR_HTTPS_STATUS = 178441;
		internal const String SInvalidXMLStructure = "Invalid XML structure";
		/// <summary>
		/// Process-wide counter shared by every caller of TickCounter.
		/// </summary>
		internal static long G_TickCounter = 0;

		public __Global()
		{
		}

		internal static void TickCounter()
		{
			// Plain increment on a static field, with no locking around it.
			G_TickCounter++;
		}

		/// <summary>
		/// Turns percent-encoded href text from a reply into a plain string by passing it to
		/// URLDecode with false as its second argument.
		/// </summary>
		internal static string DecodeXMLURL(string URL)
		{
			string Result;
			Result = SBEncoding.__Global.URLDecode(URL, false);

			return Result;
		}

		/// <summary>
		/// Appends the text of each direct child D:href of Elem to List, URL-decoded when Decode is
		/// true; List is not cleared first, so repeated calls accumulate entries.
		/// </summary>
		internal static void HrefsToList(TElXMLDOMElement Elem, TElStringList List, bool Decode)
		{
			TElXMLNamespaceMap NS = default;
			TElXMLNodeSet Nodes = default;
			int i = 0;
			try 
			{
				// The prefix D is bound to the DAV: namespace so that the XPath-style query
				// matches href elements by namespace rather than by literal prefix.
				NS = new TElXMLNamespaceMap();
				NS.AddNamespace("D", "DAV:");
				Nodes = Elem.SelectNodes("D:href", NS);
				for (i = 0; i <= Nodes.Count - 1; i++)
				{
					if (Decode)
					{
						List.Add(DecodeXMLURL(((TElXMLDOMElement)(Nodes.get_NodeDefault(i) as TElXMLDOMElement)).TextContent));
					}
					else
					{
						List.Add(((TElXMLDOMElement)(Nodes.get_NodeDefault(i) as TElXMLDOMElement)).TextContent);
					}
				}
			}
			finally
			{
				// Runs even when Add or decoding throws, so the node set and namespace map are
				// freed on every path; Nodes is freed before NS.
				Object tempObject = Nodes;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Nodes = (TElXMLNodeSet)tempObject;
				Object tempObject2 = NS;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				NS = (TElXMLNamespaceMap)tempObject2;
			}
		}

		/// <summary>
		/// Appends a trailing slash only when one is missing: "a/b" becomes "a/b/", "a/" stays as
		/// it is, and an empty or null string comes back unchanged, since len is then 0.
		/// </summary>
		public static string AddSlash(string s)
		{
			string Result;
			int len = 0;
			Result = s;
			len = (s != null ? s.Length : 0);
			if (len > 0)
			{
				if (s[len - 1] != '/')
				{
					Result += "/";
				}
			}

			return Result;
		}

		/// <summary>
		/// Treats every status in the 2xx range as success, inclusive at both ends: 200, 204 and
		/// 207 give true, while 199 and 300 give false.
		/// </summary>
		public static bool HTTPSuccess(int Res)
		{
			bool Result;
			Result = (Res >= 200) && (Res <= 299);

			return Result;
		}

		/// <summary>
		/// True only for an HTTP status error whose supplementary code is 401.
		/// </summary>
		public static bool Unauthorized(SBBaseClasses.ESecureBlackboxError Err)
		{
			bool Result;
			Result = (Err.ErrorCode == SB_WEBDAV_ERROR_HTTPS_STATUS) && (Err.SupplErrorCode == 401);

			return Result;
		}
	}


	/// <summary>
	/// Adds no members of its own, so it exposes the same static helpers and constants as __Global.
	/// </summary>
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}


	/// <summary>
	/// One principal taken from a single multistatus response; callers can only read it, since the
	/// fields are filled by ReadFromXML or copied by Clone.
	/// </summary>
	public class TElWebDAVPrincipal : TSBDisposableBase
	{
		protected internal string FDisplayName;
		protected internal string FURL;
		protected internal string FPrincipalURL;
		protected internal TElStringList FAlternateURISet;
		protected internal TElStringList FGroupMemberSet;
		protected internal TElStringList FGroupMembership;
		protected internal TElStringList FAddressbookHomeSet;
		protected internal string FAddressURL;
		protected internal bool FIsGroup;

		/// <summary>
		/// Strings are shared by reference, while the four lists are fresh instances made by the
		/// constructor and filled through Assign, so the copy and the original do not share list
		/// objects.
		/// </summary>
		protected internal TElWebDAVPrincipal Clone()
		{
			TElWebDAVPrincipal Result;
			Result = new TElWebDAVPrincipal();
			Result.FDisplayName = FDisplayName;
			Result.FURL = FURL;
			Result.FAddressURL = FAddressURL;
			Result.FPrincipalURL = FPrincipalURL;
			Result.FIsGroup = FIsGroup;
			Result.FAlternateURISet.Assign(FAlternateURISet);
			Result.FGroupMemberSet.Assign(FGroupMemberSet);
			Result.FGroupMembership.Assign(FGroupMembership);
			Result.FAddressbookHomeSet.Assign(FAddressbookHomeSet);

			return Result;
		}

		/// <summary>
		/// The lists are created here because Clone and ReadFromXML write into them without
		/// checking for null.
		/// </summary>
		public TElWebDAVPrincipal() : base()
		{
			FAlternateURISet = new TElStringList();
			FGroupMemberSet = new TElStringList();
			FGroupMembership = new TElStringList();
			FAddressbookHomeSet = new TElStringList();
			FDisplayName = SBStrUtils.__Global.EmptyString;
			FAddressURL = SBStrUtils.__Global.EmptyString;
			FURL = SBStrUtils.__Global.EmptyString;
			FIsGroup = false;
		}

		/// <summary>
		/// Frees the four owned lists; any list obtained from the properties must not be used after
		/// this.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FDisplayName);
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FAddressURL);
			Object tempObject = FAlternateURISet;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAlternateURISet = (TElStringList)tempObject;
			Object tempObject2 = FGroupMemberSet;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			FGroupMemberSet = (TElStringList)tempObject2;
			Object tempObject3 = FGroupMembership;
			SBUtils.__Global.FreeAndNil(ref tempObject3);
			FGroupMembership = (TElStringList)tempObject3;
			Object tempObject4 = FAddressbookHomeSet;
			SBUtils.__Global.FreeAndNil(ref tempObject4);
			FAddressbookHomeSet = (TElStringList)tempObject4;
			base.Destroy();
		}

		/// <summary>
		/// Reads one response element: the href gives URL, and then the first propstat whose status
		/// begins with "HTTP/1.1 200" supplies the properties. It returns false when no such
		/// propstat exists, and throws a bad-structure error when href, propstat, prop or
		/// displayname is missing.
		/// </summary>
		public virtual bool ReadFromXML(TElXMLDOMNode Node)
		{
			bool Result = false;
			TElXMLDOMNode ElemPropStat = default;
			TElXMLDOMNode ElemProp = default;
			TElXMLDOMNode ElemStatus = default;
			TElXMLDOMNode ElemResType = default;
			TElXMLDOMNode ElemAddress = default;
			TElXMLDOMNode ElemURL = default;
			// Tracing happens only when a dumper is installed and its level is non-zero.
			if ((SBDumper.__Global.Dumper != null) && (!(SBDumper.__Global.Dumper.Level == 0)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevelEnum.ddlTrace, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVPrincipal", "ReadFromXML", "Node: " + Node.OuterXML);
			}

			Result = true;
			ElemPropStat = SBXMLUtils.__Global.FindChildElementByLocalName(Node as TElXMLDOMElement, "href");
			if (ElemPropStat == null)
			{
				throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}

			// URL is set before the status search, so it keeps this value even when the method
			// later returns false.
			FURL = __Global.DecodeXMLURL(((TElXMLDOMElement)(ElemPropStat as TElXMLDOMElement)).TextContent);
			ElemPropStat = SBXMLUtils.__Global.FindChildElementByLocalName(Node as TElXMLDOMElement, "propstat");
			if (ElemPropStat == null)
			{
				throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}

			// Walks the first propstat and every sibling after it, whatever their names, and stops
			// at the first one holding a status child that starts with "HTTP/1.1 200". The text is
			// upper-cased first, so a status such as "http/1.1 200 ok" also matches.
			while (ElemPropStat != null)
			{
				ElemStatus = SBXMLUtils.__Global.FindChildElementByLocalName(ElemPropStat as TElXMLDOMElement, "status");
				if ((ElemStatus != null) && (SBStrUtils.__Global.StringStartsWith(SBStrUtils.__Global.StringToUpper(((TElXMLDOMElement)(ElemStatus as TElXMLDOMElement)).TextContent), "HTTP/1.1 200") == true))
				{
					break;
				}
				ElemPropStat = ((TElXMLDOMNode)(ElemPropStat.NextSibling as TElXMLDOMNode));
			}
			if (ElemPropStat == null)
			{
				// No successful propstat exists: only URL has been updated, and the other fields
				// keep their earlier values.
				Result = false;
				return Result;
			}

			ElemPropStat = SBXMLUtils.__Global.FindChildElementByLocalName(ElemPropStat as TElXMLDOMElement, "prop");
			if (ElemPropStat == null)
			{
				throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			// Unlike the optional properties below, a missing displayname aborts the whole read
			// with an exception.
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "displayname", "DAV:", "");
			if (ElemProp != null)
			{
				FDisplayName = ((TElXMLDOMElement)(ElemProp as TElXMLDOMElement)).TextContent;
			}
			else
			{
				throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			ElemResType = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "resourcetype", "DAV:", "");
			// True only when resourcetype is present and contains a DAV:collection child; a
			// missing resourcetype gives false.
			FIsGroup = (ElemResType != null) && (SBXMLUtils.__Global.FindChildElement(ElemResType as TElXMLDOMElement, "collection", "DAV:", "") != null);
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "principal-address", "urn:ietf:params:xml:ns:carddav", "");
			if (ElemProp != null)
			{
				// The address may be wrapped in an href, which is URL-decoded, or given as bare
				// text, which is stored as it is.
				ElemAddress = SBXMLUtils.__Global.FindChildElement(ElemProp as TElXMLDOMElement, "href", "DAV:", "");
				if (ElemAddress == null)
				{
					FAddressURL = ((TElXMLDOMElement)(ElemProp as TElXMLDOMElement)).TextContent;
				}
				else
				{
					FAddressURL = __Global.DecodeXMLURL(((TElXMLDOMElement)(ElemAddress as TElXMLDOMElement)).TextContent);
				}
			}
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "principal-URL", "DAV:", "");
			if (ElemProp != null)
			{
				// Same two forms as principal-address: a nested href is decoded, and bare text is
				// taken verbatim.
				ElemURL = SBXMLUtils.__Global.FindChildElement(ElemProp as TElXMLDOMElement, "href", "DAV:", "");
				if (ElemURL == null)
				{
					FPrincipalURL = ((TElXMLDOMElement)(ElemProp as TElXMLDOMElement)).TextContent;
				}
				else
				{
					FPrincipalURL = __Global.DecodeXMLURL(((TElXMLDOMElement)(ElemURL as TElXMLDOMElement)).TextContent);
				}
			}
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "alternate-URI-set", "DAV:", "");
			if (ElemProp != null)
			{
				// Alternate URIs are stored exactly as sent, without decoding, unlike the three
				// href lists below.
				__Global.HrefsToList(ElemProp as TElXMLDOMElement, FAlternateURISet, false);
			}
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "group-member-set", "DAV:", "");
			if (ElemProp != null)
			{
				// The lists are appended to, so reading a second response into the same object
				// adds to the entries already there.
				__Global.HrefsToList(ElemProp as TElXMLDOMElement, FGroupMemberSet, true);
			}
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "group-membership", "DAV:", "");
			if (ElemProp != null)
			{
				__Global.HrefsToList(ElemProp as TElXMLDOMElement, FGroupMembership, true);
			}
			ElemProp = SBXMLUtils.__Global.FindChildElement(ElemPropStat as TElXMLDOMElement, "addressbook-home-set", "urn:ietf:params:xml:ns:carddav", "");
			if (ElemProp != null)
			{
				__Global.HrefsToList(ElemProp as TElXMLDOMElement, FAddressbookHomeSet, true);
			}

			return Result;
		}

		public string DisplayName
		{
			get
			{
				return FDisplayName;
			}
		}

		public string URL
		{
			get
			{
				return FURL;
			}
		}

		public string PrincipalURL
		{
			get
			{
				return FPrincipalURL;
			}
		}

		public TElStringList AlternateURISet
		{
			get
			{
				return FAlternateURISet;
			}
		}

		public TElStringList GroupMemberSet
		{
			get
			{
				return FGroupMemberSet;
			}
		}

		public TElStringList GroupMembership
		{
			get
			{
				return FGroupMembership;
			}
		}

		public TElStringList AddressbookHomeSet
		{
			get
			{
				return FAddressbookHomeSet;
			}
		}

		public string AddressURL
		{
			get
			{
				return FAddressURL;
			}
		}

		public bool IsGroup
		{
			get
			{
				return FIsGroup;
			}
		}
	}


	/// <summary>
	/// Owns the principals it holds: Clear and Destroy free each one, so callers must not free
	/// principals taken from the indexer.
	/// </summary>
	public class TElWebDAVPrincipalList : TSBDisposableBase
	{
		protected internal ArrayList FList;

		/// <summary>
		/// Takes ownership of O; the same object must not be added twice, because Clear would then
		/// free it twice.
		/// </summary>
		protected internal void Add(TElWebDAVPrincipal O)
		{
			FList.Add(O);
		}

		protected internal TElWebDAVPrincipal GetObject(int Index)
		{
			TElWebDAVPrincipal Result;
			// ArrayList indexing throws ArgumentOutOfRangeException when Index is outside
			// 0..Count-1.
			Result = ((TElWebDAVPrincipal)(FList[Index] as TElWebDAVPrincipal));

			return Result;
		}

		protected internal int GetCount()
		{
			int Result;
			Result = FList.Count;

			return Result;
		}

		public TElWebDAVPrincipalList() : base()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			TElWebDAVPrincipalList __self = this;
			// Clear must run before the list itself is freed, so that the principals are still
			// reachable and get released.
			__self.Clear();
			Object tempObject = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FList = (ArrayList)tempObject;
			base.Destroy();
		}

		public void Clear()
		{
			int i = 0;
			TElWebDAVPrincipal Prin = null;
			// Each principal is freed first, and then all slots are emptied at once by
			// FList.Clear.
			for (i = 0; i <= FList.Count - 1; i++)
			{
				Prin = ((TElWebDAVPrincipal)(FList[i] as TElWebDAVPrincipal));
				Object tempObject = Prin;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Prin = (TElWebDAVPrincipal)tempObject;
			}
			FList.Clear();
		}

		[IndexerName("Principals")]
		public TElWebDAVPrincipal this[int Index]
		{
			get
			{
				TElWebDAVPrincipalList __self = this;
				return __self.GetObject(Index);
			}
		}

		public int Count
		{
			get
			{
				TElWebDAVPrincipalList __self = this;
				return __self.GetCount();
			}
		}
	}


	/// <summary>
	/// Holds the parsed multistatus document together with references to its response children; the
	/// entries are nodes of FDoc and are not separate copies.
	/// </summary>
	public class TElWebDAVMultistatusResponse : TSBDisposableBase
	{
		protected internal TElXMLDOMDocument FDoc;
		protected internal ArrayList FResponseList;

		protected internal TElXMLDOMNode GetResponse(int Idx)
		{
			TElXMLDOMNode Result;
			Result = ((TElXMLDOMNode)(FResponseList[Idx] as TElXMLDOMNode));

			return Result;
		}

		protected internal int GetCount()
		{
			int Result;
			Result = FResponseList.Count;

			return Result;
		}

		public TElWebDAVMultistatusResponse() : base()
		{
			FResponseList = new ArrayList();
			FDoc = new TElXMLDOMDocument();
		}

		public override void Destroy()
		{
			Object tempObject = FResponseList;
			// Only the list object is freed here; the response nodes are not freed one by one,
			// because they sit inside FDoc, which is freed next.
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FResponseList = (ArrayList)tempObject;
			Object tempObject2 = FDoc;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			FDoc = (TElXMLDOMDocument)tempObject2;
			base.Destroy();
		}

		/// <summary>
		/// Parses Strm into FDoc, checks that the root's local name is exactly "multistatus" (the
		/// namespace is not checked), and appends each direct child whose local name is "response"
		/// in any letter case. Nodes are added to whatever FResponseList already holds.
		/// </summary>
		public void LoadFromStream(Stream Strm)
		{
			TElXMLDOMNode Node = default;
			try
			{
				FDoc.LoadFromStream(Strm);
				if (FDoc.DocumentElement.LocalName != "multistatus")
				{
					throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
				}
				Node = FDoc.DocumentElement.FirstChild;
				while (Node != null)
				{
					if (SBStrUtils.__Global.LowerCase(Node.LocalName) == "response")
					{
						FResponseList.Add(Node);
					}
					Node = Node.NextSibling;
				}
			}
			catch (Exception E)
			{
				// Any failure, including the root-name check above, passes through here: the
				// original exception is re-thrown when DefaultExceptionHandler returns true, and
				// is otherwise replaced by a generic bad-structure error.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
		}

		[IndexerName("Responses")]
		public TElXMLDOMNode this[int Index]
		{
			get
			{
				TElWebDAVMultistatusResponse __self = this;
				return __self.GetResponse(Index);
			}
		}

		public int Count
		{
			get
			{
				TElWebDAVMultistatusResponse __self = this;
				return __self.GetCount();
			}
		}
	}


	/// <summary>
	/// Internal holder with public fields and no behaviour; Resp starts out null.
	/// </summary>
	internal class TElCardDavReportContext
	{
		public TElWebDAVMultistatusResponse Resp = null;
		public int P = 0;
	}


	/// <summary>
	/// Same pattern as TElWebDAVMultistatusResponse, but for a principal-search-property-set root
	/// and its principal-search-property children.
	/// </summary>
	public class TElWebDAVPrincipalSearchPropertySetResponse : TSBDisposableBase
	{
		protected internal TElXMLDOMDocument FDoc;
		protected internal ArrayList FResponseList;

		protected internal TElXMLDOMNode GetResponse(int Idx)
		{
			TElXMLDOMNode Result;
			Result = ((TElXMLDOMNode)(FResponseList[Idx] as TElXMLDOMNode));

			return Result;
		}

		protected internal int GetCount()
		{
			int Result;
			Result = FResponseList.Count;

			return Result;
		}

		public TElWebDAVPrincipalSearchPropertySetResponse() : base()
		{
			FResponseList = new ArrayList();
			FDoc = new TElXMLDOMDocument();
		}

		public override void Destroy()
		{
			Object tempObject = FResponseList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FResponseList = (ArrayList)tempObject;
			Object tempObject2 = FDoc;
			SBUtils.__Global.FreeAndNil(ref tempObject2);
			FDoc = (TElXMLDOMDocument)tempObject2;
			base.Destroy();
		}

		public void LoadFromStream(Stream Strm)
		{
			TElXMLDOMNode Node = default;
			if ((SBDumper.__Global.Dumper != null) && (!(SBDumper.__Global.Dumper.Level == 0)))
			{
				// At trace level the stream is written to the dumper before FDoc.LoadFromStream
				// reads the same stream.
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevelEnum.ddlTrace, "", "DAVClient", "SBWebDAVClient", "TElWebDAVPrincipalSearchPropertySetResponse", "LoadFromStream", "Strm:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevelEnum.ddlTrace, "", "DAVClient", "SBWebDAVClient", "TElWebDAVPrincipalSearchPropertySetResponse", "LoadFromStream", Strm);
			}

			try
			{
				FDoc.LoadFromStream(Strm);
				// The root's local name must match exactly, while child names below are compared
				// after lower-casing.
				if (FDoc.DocumentElement.LocalName != "principal-search-property-set")
				{
					throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
				}
				Node = FDoc.DocumentElement.FirstChild;
				while (Node != null)
				{
					if (SBStrUtils.__Global.LowerCase(Node.LocalName) == "principal-search-property")
					{
						FResponseList.Add(Node);
					}
					Node = Node.NextSibling;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				throw new EElWebDAVClientError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
		}

		[IndexerName("Responses")]
		public TElXMLDOMNode this[int Index]
		{
			get
			{
				TElWebDAVPrincipalSearchPropertySetResponse __self = this;
				return __self.GetResponse(Index);
			}
		}

		public int Count
		{
			get
			{
				TElWebDAVPrincipalSearchPropertySetResponse __self = this;
				return __self.GetCount();
			}
		}
	}


	/// <summary>
	/// Owns a set of supported-privilege trees read from a supported-privilege-set element; each
	/// top-level entry may itself hold nested aggregated privileges.
	/// </summary>
	public class TElWebDAVSupportedPrivilegeSet : TSBDisposableBase
	{
		private ArrayList FList;

		private TElWebDAVSupportedPrivilege GetAggregatedPrivilege(int Index)
		{
			TElWebDAVSupportedPrivilege Result;
			Result = ((TElWebDAVSupportedPrivilege)(FList[Index] as TElWebDAVSupportedPrivilege));

			return Result;
		}

		private int GetAggregatedPrivilegeCount()
		{
			int Result;
			Result = FList.Count;

			return Result;
		}

		public TElWebDAVSupportedPrivilegeSet() : base()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			int i = 0;
			// The privileges are freed before the list that references them.
			for (i = 0; i <= FList.Count - 1; i++)
			{
				(((TElWebDAVSupportedPrivilege)(FList[i] as TElWebDAVSupportedPrivilege))).Free();
			}
			Object tempObject = FList;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FList = (ArrayList)tempObject;
			base.Destroy();
		}

		/// <summary>
		/// Requires an element with local name supported-privilege-set, then loads one
		/// TElWebDAVSupportedPrivilege for each direct DAV:supported-privilege child. Entries are
		/// appended, so a second call adds to the set.
		/// </summary>
		public void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLNamespaceMap NS = default;
			TElXMLNodeSet Nodes = default;
			TElWebDAVSupportedPrivilege Node = null;
			int i = 0;
			if ((SBDumper.__Global.Dumper != null) && (!(SBDumper.__Global.Dumper.Level == 0)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevelEnum.ddlTrace, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVSupportedPrivilegeSet", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			if (!SBStrUtils.__Global.StringEquals(Element.LocalName, "supported-privilege-set"))
			{
				throw new EElWebDAVError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			try 
			{
				NS = new TElXMLNamespaceMap();
				NS.AddNamespace("D", "DAV:");
				Nodes = Element.SelectNodes("D:supported-privilege", NS);
				for (i = 0; i <= Nodes.Count - 1; i++)
				{
					Node = new TElWebDAVSupportedPrivilege();
					// If a child fails to load, the partly built object is freed and the error
					// re-thrown; privileges already added by earlier iterations stay in the list.
					try
					{
						Node.LoadFromXML(Nodes.get_NodeDefault(i) as TElXMLDOMElement);
					}
					catch (Exception)
					{
						Object tempObject = Node;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						Node = (TElWebDAVSupportedPrivilege)tempObject;
						throw;
					}
					FList.Add(Node);
				}
			}
			finally
			{
				Object tempObject2 = Nodes;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				Nodes = (TElXMLNodeSet)tempObject2;
				Object tempObject3 = NS;
				SBUtils.__Global.FreeAndNil(ref tempObject3);
				NS = (TElXMLNamespaceMap)tempObject3;
			}
		}

		/// <summary>
		/// True when any privilege in any tree, at any depth, has exactly this Value and is marked
		/// abstract; the comparison is equality, so a mask of several bits matches only a privilege
		/// whose value is that whole mask.
		/// </summary>
		public bool IsAbstract(int Privilege)
		{
			int i = 0;
			bool Result = false;
			for (i = 0; i <= FList.Count - 1; i++)
			{
				if (HasAbstractPrivilege((TElWebDAVSupportedPrivilege)(FList[i] as TElWebDAVSupportedPrivilege), Privilege))
				{
					Result = true;
					return Result;
				}
			}

			return Result;
		}

		[IndexerName("AggregatedPrivileges")]
		public TElWebDAVSupportedPrivilege this[int Index]
		{
			get
			{
				TElWebDAVSupportedPrivilegeSet __self = this;
				return __self.GetAggregatedPrivilege(Index);
			}
		}

		public int AggregatedPrivilegeCount
		{
			get
			{
				TElWebDAVSupportedPrivilegeSet __self = this;
				return __self.GetAggregatedPrivilegeCount();
			}
		}

		/// <summary>
		/// Depth-first search: the node itself is checked first, then each aggregated child is
		/// searched recursively, stopping at the first match.
		/// </summary>
		private bool HasAbstractPrivilege(TElWebDAVSupportedPrivilege Priv, int Value)
		{
			int i = 0;
			bool Result = false;
			Result = (Priv.Value == Value) && Priv._Abstract;
			if (Result)
			{
				return Result;
			}

			for (i = 0; i <= Priv.AggregatedPrivilegeCount - 1; i++)
			{
				if (HasAbstractPrivilege(Priv[i], Value))
				{
					Result = true;
					return Result;
				}
			}

			return Result;
		}
	}


	/// <summary>
	/// Accumulates a bit mask of the privileges listed in a current-user-privilege-set element.
	/// </summary>
	public class TElWebDAVPrivilegeSet : TSBDisposableBase
	{
		/// <summary>
		/// DOM node type 1 means an element node; text and comment children are skipped by this
		/// test.
		/// </summary>
		private const int XMLElementNodeType = 1;
		private int FValue;

		public TElWebDAVPrivilegeSet() : base()
		{
			FValue = 0;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement ElementPriv = default;
			TElXMLDOMNode Node = default;
			if ((SBDumper.__Global.Dumper != null) && (!(SBDumper.__Global.Dumper.Level == 0)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevelEnum.ddlTrace, InternalObjectID, "DAVClient", "SBWebDAVClient", "TElWebDAVPrivilegeSet", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			// The root must be current-user-privilege-set, and SingleChildElement must return a
			// non-null element named privilege; anything else throws a bad-structure error.
			if (!SBStrUtils.__Global.StringEquals(Element.LocalName, "current-user-privilege-set"))
			{
				throw new EElWebDAVError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			ElementPriv = SBWebDAVCommon.__Global.SingleChildElement(Element);
			if ((ElementPriv == null) || (!SBStrUtils.__Global.StringEquals(ElementPriv.LocalName, "privilege")))
			{
				throw new EElWebDAVError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			// Every element child of privilege is mapped from its namespace and local name to a
			// value and OR-ed in. For example, if StrToPrivilege gave 1 for one child and 4 for
			// another, FValue would become 5.
			Node = (TElXMLDOMNode)ElementPriv.FirstChild;
			while (Node != null)
			{
				if (Node.NodeType == XMLElementNodeType)
				{
					// FValue is not reset before the loop, so bits from an earlier load or from
					// the Value setter are kept.
					FValue = FValue | SBWebDAVCommon.__Global.StrToPrivilege(Node.NamespaceURI, Node.LocalName);
				}
				Node = Node.NextSibling;
			}
		}

		public int Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
	}


	/// <summary>
	/// Holds the namespace and local name of the single condition element inside a DAV:error body.
	/// </summary>
	public class TElWebDAVError : TSBDisposableBase
	{
		private string FNS;
		private string FValue;

		public TElWebDAVError() : base()
		{
			FNS = SBStrUtils.__Global.EmptyString;
			FValue = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FNS);
			SBUtils.__Global.ReleaseString(ref FValue);
			base.Destroy();
		}

		/// <summary>
		/// Accepts only an element named error in the DAV: namespace. The child chosen by
		/// SingleChildElement must be non-null, and its namespace and local name become NS and
		/// Value; failures throw EElWebDAVError.
		/// </summary>
		public void LoadFromXML(TElXMLDOMElement Element)
		{
			TElXMLDOMElement Node = default;
			if ((SBStrUtils.__Global.StringEquals(Element.NamespaceURI, "DAV:") == false) || (!SBStrUtils.__Global.StringEquals(Element.LocalName, "error")))
			{
				throw new EElWebDAVError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			Node = SBWebDAVCommon.__Global.SingleChildElement(Element);
			if (Node == null)
			{
				throw new EElWebDAVError(__Global.SB_WEBDAV_ERROR_BAD_XML_STRUCTURE, __Global.SInvalidXMLStructure);
			}
			FNS = Node.NamespaceURI;
			FValue = Node.LocalName;
		}

		public string NS
		{
			get
			{
				return FNS;
			}
			set
			{
				FNS = value;
			}
		}

		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}
	}


	/// <summary>
	/// Describes an address book: its description, maximum resource size and the address-data
	/// formats it supports. It owns the TElCardDavSupportedAddressData entries and frees them in
	/// Destroy.
	/// </summary>
	public class TElCardDavAddressBookInfo : TSBDisposableBase
	{
		protected internal string FDescription;
		protected internal ArrayList FSupportedAddressData;
		protected internal int FMaxResourceSize;

		protected internal int GetSupportedAddressDataCount()
		{
			int Result;
			Result = FSupportedAddressData.Count;

			return Result;
		}

		protected internal TElCardDavSupportedAddressData GetSupportedAddressData(int Index)
		{
			TElCardDavSupportedAddressData Result;
			Result = ((TElCardDavSupportedAddressData)(FSupportedAddressData[Index] as TElCardDavSupportedAddressData));

			return Result;
		}

		public TElCardDavAddressBookInfo() : base()
		{
			FDescription = SBStrUtils.__Global.EmptyString;
			// MaxResourceSize starts at zero, which is the value callers see until the field is
			// set.
			FMaxResourceSize = 0;
			FSupportedAddressData = new ArrayList();
		}

		public override void Destroy()
		{
			int i = 0;
			// Each entry is freed before the list holding it, and the description string is
			// released after that.
			for (i = 0; i <= FSupportedAddressData.Count - 1; i++)
			{
				(((TElCardDavSupportedAddressData)(FSupportedAddressData[i] as TElCardDavSupportedAddressData))).Free();
			}
			Object tempObject = FSupportedAddressData;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FSupportedAddressData = (ArrayList)tempObject;
			SBUtils.__Global.ReleaseString(ref FDescription);
			base.Destroy();
		}

		public string Description
		{
			get
			{
				return FDescription;
			}
		}

		public int SupportedAddressDataCount
		{
			get
			{
				TElCardDavAddressBookInfo __self = this;
				return __self.GetSupportedAddressDataCount();
			}
		}

		[IndexerName("SupportedAddressData")]
		public TElCardDavSupportedAddressData this[int Index]
		{
			get
			{
				TElCardDavAddressBookInfo __self = this;
				return __self.GetSupportedAddressData(Index);
			}
		}

		public int MaxResourceSize
		{
			get
			{
				return FMaxResourceSize;
			}
		}
	}


	/// <summary>
	/// Pairs a content type with a version string; both start empty and are read-only through the
	/// properties.
	/// </summary>
	public class TElCardDavSupportedAddressData : TSBDisposableBase
	{
		protected internal string FContentType;
		protected internal string FVersion;

		public TElCardDavSupportedAddressData() : base()
		{
			FContentType = SBStrUtils.__Global.EmptyString;
			FVersion = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FContentType);
			SBUtils.__Global.ReleaseString(ref FVersion);
			base.Destroy();
		}

		public string ContentType
		{
			get
			{
				return FContentType;
			}
		}

		public string Version
		{
			get
			{
				return FVersion;
			}
		}
	}
}
