/*
 * Models WebDAV properties whose reads, writes and removals are handed to event handlers, and
 * parses WebDAV REPORT request bodies into objects. TElWebDAVProperty holds a property's
 * namespace, name and flags, and turns Read, Write and Remove into handler calls whose Handled
 * flag becomes the result. TElWebDAVExtendedRequest.LoadFromXML takes the report name from the
 * root element and gathers DAV:href values for multiget reports. The address-book and calendar
 * subclasses call it first, then parse their CardDAV or CalDAV filter and the requested property
 * set. TElWebDAVComp builds a tree of requested calendar components whose parent links yield
 * slash-separated paths.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBDumper;
using SBLists;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBVCard;
using SBWebDAVCommon;
using SBXMLCore;
using SBXMLUtils;


namespace SBWebDAVServer
{

	/// <summary>
	/// Handler for reading a property value: it fills Value and sets Handled to true when it
	/// produced the value, because Read returns Handled as its result.
	/// </summary>
	public delegate void TSBWebDAVPropertyReadValueEvent(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Node, ref bool Handled);

	/// <summary>
	/// Same as the plain read handler but also receives the Param given to Read; Read calls it only
	/// when no plain read handler is attached.
	/// </summary>
	public delegate void TSBWebDAVPropertyReadExValueEvent(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Node, object Param, ref bool Handled);

	/// <summary>
	/// Runs after a successful or unsuccessful read, only for live properties, and may rewrite
	/// Value before Read returns it.
	/// </summary>
	public delegate void TSBWebDAVPropertyAfterReadValueEvent(object Sender, string URL, string NS, string Name, ref string Value, SBXMLCore.TElXMLDOMElement Node);

	/// <summary>
	/// Runs before a write, only for live properties; it may change the value to be stored, or set
	/// Handled to false so the write handler is skipped.
	/// </summary>
	public delegate void TSBWebDAVPropertyBeforeWriteValueEvent(object Sender, string URL, string NS, string Name, ref string Value, ref bool Handled);

	/// <summary>
	/// Stores the value; Handled as left by this handler is what Write returns.
	/// </summary>
	public delegate void TSBWebDAVPropertyWriteValueEvent(object Sender, string URL, string NS, string Name, string Value, ref bool Handled);

	/// <summary>
	/// Deletes the property for the URL; Handled as left by this handler is what Remove returns.
	/// </summary>
	public delegate void TSBWebDAVPropertyRemoveEvent(object Sender, string URL, string NS, string Name, ref bool Handled);

	/// <summary>
	/// One property definition, identified by namespace plus name, with flags describing how it is
	/// treated and a set of events to which every access is delegated.
	/// </summary>
	public class TElWebDAVProperty : TSBDisposableBase
	{

		protected internal string FNamespace;

		protected internal string FName;

		protected internal bool FLive;

		protected internal bool FProtect;

		protected internal bool FAsXML;

		protected internal bool FPrincipalMatch;

		protected internal bool FPrincipal;

		protected internal bool FAddressBook;

		protected internal bool FCalendar;

		protected internal bool FCopy;

		protected internal bool FSearch;

		protected internal string FDescription;

		protected internal string FDescLang;

		protected internal TSBWebDAVPropertyReadValueEvent FOnReadValue;

		protected internal TSBWebDAVPropertyReadExValueEvent FOnReadExValue;

		protected internal TSBWebDAVPropertyAfterReadValueEvent FOnAfterReadValue;

		protected internal TSBWebDAVPropertyBeforeWriteValueEvent FOnBeforeWriteValue;

		protected internal TSBWebDAVPropertyWriteValueEvent FOnWriteValue;

		protected internal TSBWebDAVPropertyRemoveEvent FOnRemove;

		/// <summary>
		/// When Server is given, its DoReadProperty, DoWriteProperty and DoRemoveProperty are
		/// subscribed as handlers. With a null Server the caller must attach handlers, otherwise
		/// Read, Write and Remove throw. Search is not a constructor argument and starts false; the
		/// description language starts as "en".
		/// </summary>
		public TElWebDAVProperty(TElWebDAVServer Server, string NS, string Name, bool Live, bool 
			Protect, bool AsXML, bool PrincipalMatch, bool Principal, bool AddressBook, bool 
			Calendar, bool Copy) : base()
		{
			FNamespace = NS;
			FName = Name;
			FLive = Live;
			FProtect = Protect;
			FPrincipalMatch = PrincipalMatch;
			FPrincipal = Principal;
			FAddressBook = AddressBook;
			FCalendar = Calendar;
			FAsXML = AsXML;
			FCopy = Copy;
			FDescription = SBStrUtils.__Global.EmptyString;
			FDescLang = "en";
			if (Server != null)
			{
				OnReadValue += Server.DoReadProperty;
				OnWriteValue += Server.DoWriteProperty;
				OnRemove += Server.DoRemoveProperty;
			}
		}

		/// <summary>
		/// Releases the string fields; the attached handlers are left in place.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FNamespace);
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FDescription);
			SBUtils.__Global.ReleaseString(ref FDescLang);
			base.Destroy();
		}

		/// <summary>
		/// Writes Value for URL through the handlers and returns whether it was handled. Example:
		/// for a live property whose before-write handler sets Handled to false, the write handler
		/// is not called, no exception is raised even if none is attached, and the result is false.
		/// </summary>
		public bool Write(string URL, string Value)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Write", "URL: " + URL);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Write", "Value: " + Value
					);
			}
			bool result = false;
			string v = default(string);
			// Starts as true so that, when there is no before-write step, the write handler is
			// always called.
			bool Handled = true;
			// Works on a copy so a before-write handler can replace the value without touching the
			// caller's argument.
			v = Value;
			// The before-write hook applies only to live properties; dead properties go straight
			// to the write handler.
			if ((FLive && (FOnBeforeWriteValue != null)))
			{
				FOnBeforeWriteValue(this, URL, FNamespace, FName, ref v, ref Handled);
			}
			if (Handled)
			{
				if (FOnWriteValue != null)
				{
					FOnWriteValue(this, URL, FNamespace, FName, v, ref Handled);
				}
				else
				{
					// Reached only when a write is due, so a missing write handler is reported
					// even though the before-write handler may exist.
					throw new SBWebDAVCommon.EElWebDAVServerError("Not all WebDAV property handlers set");
				}
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Write", "Result: " + SBUtils.__Global.SBBoolToStr(Handled));
			}
			result = Handled;
			return result;
		}

		/// <summary>
		/// Read with no XML element and no extra parameter.
		/// </summary>
		public bool Read(string URL, ref string Value) 
		{
            return Read(URL, ref Value, (SBXMLCore.TElXMLDOMElement)null, (object)null);
		}

		/// <summary>
		/// Reads the property for URL into Value, which is both input and output. Handled starts
		/// false, so a handler that never sets it makes Read return false. The plain read handler
		/// wins over the Ex handler; with neither attached an exception names the property as
		/// namespace:name. Element is passed through to the handlers so they can fill the response
		/// node directly.
		/// </summary>
		public bool Read(string URL, ref string Value, SBXMLCore.TElXMLDOMElement Element, object Param) 
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Read", "URL: " + URL);
			}
			bool result = false;
			bool Handled = default(bool);
			if (FOnReadValue != null)
			{
				FOnReadValue(this, URL, FNamespace, FName, ref Value, Element, ref Handled);
			}
			else if (FOnReadExValue != null)
			{
				FOnReadExValue(this, URL, FNamespace, FName, ref Value, Element, Param, ref Handled
					);
			}
			else
			{
				throw new SBWebDAVCommon.EElWebDAVServerError("Not all WebDAV property handlers set [" + FNamespace + ":" + FName + "]");
			}
			// The after-read hook runs for live properties whatever Handled is, so it can adjust
			// even an unhandled value.
			if ((FLive && (FOnAfterReadValue != null)))
			{
				FOnAfterReadValue(this, URL, FNamespace, FName, ref Value, Element);
			}
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Read", "Result: " + SBUtils.__Global.SBBoolToStr(Handled));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Read", "Value: " + Value
					);
				// The XML element is traced only when present, since the single-argument Read
				// passes null.
				if (Element != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "",
						"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Read", "Element: " + Element.InnerXML
						);
				}
			}
			result = Handled;
			return result;
		}

		/// <summary>
		/// Removes the property for URL and returns Handled, which starts false, so a handler must
		/// set it to report success; without a remove handler an exception is thrown.
		/// </summary>
		public bool Remove(string URL)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "",
					"DAVServer", "SBWebDAVServer", "TElWebDAVProperty", "Remove", "URL: " + URL);
			}
			bool result = false;
			bool Handled = default(bool);
			if (FOnRemove != null)
			{
				FOnRemove(this, URL, FNamespace, FName, ref Handled);
			}
			else
			{
				throw new SBWebDAVCommon.EElWebDAVServerError("Not all WebDAV property handlers set");
			}
			result = Handled;
			return result;
		}

		public string NS
		{
			get
			{
				return FNamespace;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		public bool Live
		{
			get
			{
				return FLive;
			}
		}

		public bool Protect
		{
			get
			{
				return FProtect;
			}
		}

		public bool AsXML
		{
			get
			{
				return FAsXML;
			}
		}

		public bool PrincipalMatch
		{
			get
			{
				return FPrincipalMatch;
			}
		}

		public bool Principal
		{
			get
			{
				return FPrincipal;
			}
		}

		public bool AddressBook
		{
			get
			{
				return FAddressBook;
			}
		}

		public bool Calendar
		{
			get
			{
				return FCalendar;
			}
		}

		public bool Copy
		{
			get
			{
				return FCopy;
			}
		}

		/// <summary>
		/// The only flag that can be changed after construction.
		/// </summary>
		public bool Search
		{
			get
			{
				return FSearch;
			}
			set
			{
				FSearch = value;
			}
		}

		public string Description
		{
			get
			{
				return FDescription;
			}
			set
			{
				FDescription = value;
			}
		}

		public string DescLang
		{
			get
			{
				return FDescLang;
			}
			set
			{
				FDescLang = value;
			}
		}

		/// <summary>
		/// Handlers are combined, so several may be attached; the ref parameters are shared along
		/// the invocation list, so each handler sees the previous one's Value and Handled and the
		/// last one's settings win.
		/// </summary>
		public event TSBWebDAVPropertyReadValueEvent OnReadValue { add => FOnReadValue = Delegate.Combine(FOnReadValue, value) as TSBWebDAVPropertyReadValueEvent; remove => FOnReadValue = Delegate.Remove(FOnReadValue, value) as TSBWebDAVPropertyReadValueEvent; }

		public event TSBWebDAVPropertyReadExValueEvent OnReadExValue { add => FOnReadExValue = Delegate.Combine(FOnReadExValue, value) as TSBWebDAVPropertyReadExValueEvent; remove => FOnReadExValue = Delegate.Remove(FOnReadExValue, value) as TSBWebDAVPropertyReadExValueEvent; }

		public event TSBWebDAVPropertyWriteValueEvent OnWriteValue { add => FOnWriteValue = Delegate.Combine(FOnWriteValue, value) as TSBWebDAVPropertyWriteValueEvent; remove => FOnWriteValue = Delegate.Remove(FOnWriteValue, value) as TSBWebDAVPropertyWriteValueEvent; }

		public event TSBWebDAVPropertyAfterReadValueEvent OnAfterReadValue { add => FOnAfterReadValue = Delegate.Combine(FOnAfterReadValue, value) as TSBWebDAVPropertyAfterReadValueEvent; remove => FOnAfterReadValue = Delegate.Remove(FOnAfterReadValue, value) as TSBWebDAVPropertyAfterReadValueEvent; }

		public event TSBWebDAVPropertyBeforeWriteValueEvent OnBeforeWriteValue { add => FOnBeforeWriteValue = Delegate.Combine(FOnBeforeWriteValue, value) as TSBWebDAVPropertyBeforeWriteValueEvent; remove => FOnBeforeWriteValue = Delegate.Remove(FOnBeforeWriteValue, value) as TSBWebDAVPropertyBeforeWriteValueEvent; }

		public event TSBWebDAVPropertyRemoveEvent OnRemove { add => FOnRemove = Delegate.Combine(FOnRemove, value) as TSBWebDAVPropertyRemoveEvent; remove => FOnRemove = Delegate.Remove(FOnRemove, value) as TSBWebDAVPropertyRemoveEvent; }
	}

	/// <summary>
	/// Parsed CardDAV report request: for addressbook-query it holds the prop-filter list, the
	/// match mode and the result limit, and for any report the requested address-data property
	/// names.
	/// </summary>
	public class TElWebDAVAddressBookRequest : TElWebDAVExtendedRequest
	{

		/// <summary>
		/// Starts as any-of and is replaced only by an explicit test attribute.
		/// </summary>
		private TSBWebDAVFilterTest FTest;

		/// <summary>
		/// Owns the TElCardDavPropFilter objects it holds; Destroy frees each one.
		/// </summary>
		private SBLists.ArrayList FFilters;

		/// <summary>
		/// -1 means no limit was requested; otherwise it holds the nresults number.
		/// </summary>
		private int FLimit;

		/// <summary>
		/// Names from the name attribute of each CardDAV prop element inside address-data.
		/// </summary>
		private SBStringList.TElStringList FNames;

		public TElWebDAVAddressBookRequest() : base()
		{
			FTest = TSBWebDAVFilterTest.wdftAnyOf;
			FFilters = new SBLists.ArrayList();
			FLimit = -1;
			FNames = new SBStringList.TElStringList();
			FEvaluationResult = false;
		}

		/// <summary>
		/// The list does not free its items, so each filter is freed before the list itself.
		/// </summary>
		public override void Destroy()
		{
			int i;
			int stop;
			
			stop = FFilters.Count - 1;
			for (i = 0; i <= stop; ++i)
			{
				((TElCardDavPropFilter)FFilters[i]).Free();
			}
			{
				object __tempObject0 = FFilters;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				FFilters = (SBLists.ArrayList)__tempObject0;
			}
			{
				object __tempObject1 = FNames;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FNames = (SBStringList.TElStringList)__tempObject1;
			}
			base.Destroy();
		}

		/// <summary>
		/// Runs the base parse first, then, only for addressbook-query, requires a CardDAV filter,
		/// reads an optional limit and the test attribute, and loads each prop-filter in order. It
		/// then requires DAV:allprop, DAV:prop or DAV:propname. It returns false on the first
		/// missing or invalid part; any filters and names added before that point stay in the
		/// lists.
		/// </summary>
		public override bool LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLNodeSet nodes = default(SBXMLCore.TElXMLNodeSet);
			SBXMLCore.TElXMLDOMElement addressdataElement;
			SBXMLCore.TElXMLDOMElement propElement;
			SBXMLCore.TElXMLDOMElement filterElement;
			SBXMLCore.TElXMLDOMElement limitElement;
			SBXMLCore.TElXMLDOMElement limitValueElement;
			SBXMLCore.TElXMLDOMAttr attr;
			SBXMLCore.TElXMLNamespaceMap nsmap;
			SBWebDAVCommon.TElCardDavPropFilter filter;
			int i;
			bool result = base.LoadFromXML(Element);
			if (!result)
			{
				return result;
			}
			result = false;
			if (SBStrUtils.__Global.StringEquals(FReportName, "addressbook-query"))
			{
				limitElement = SBXMLUtils.__Global.FindChildElement(Element, "limit", "urn:ietf:params:xml:ns:carddav", 
					SBStrUtils.__Global.EmptyString);
				filterElement = SBXMLUtils.__Global.FindChildElement(Element, "filter", "urn:ietf:params:xml:ns:carddav", 
					SBStrUtils.__Global.EmptyString);
				// An addressbook-query without a filter element is rejected before the limit is
				// read.
				if (filterElement == null)
				{
					return result;
				}
				if (limitElement != null)
				{
					limitValueElement = SBXMLUtils.__Global.FindChildElement(limitElement, "nresults"
						, "urn:ietf:params:xml:ns:carddav", SBStrUtils.__Global.EmptyString);
					// A limit element must contain nresults, otherwise the whole request fails.
					if (limitValueElement == null)
					{
						return result;
					}
					{
						FLimit = SBStrUtils.__Global.StrToInt(limitValueElement.TextContent);
					}
				}
				// Example: test="allof" selects all-of, test="anyof" any-of, any other value fails
				// the parse, and a missing attribute keeps the any-of default.
				attr = filterElement.GetAttributeNode("test");
				if (attr != null)
				{
					if (SBStrUtils.__Global.StringEquals(attr.Value, "anyof"))
					{
						FTest = TSBWebDAVFilterTest.wdftAnyOf;
					}
					else if (SBStrUtils.__Global.StringEquals(attr.Value, "allof"))
					{
						FTest = TSBWebDAVFilterTest.wdftAllOf;
					}
					else
					{
						return result;
					}
				}
				// The namespace map binds prefix C to the CardDAV namespace so the XPath-style
				// query matches prop-filter children in that namespace.
				nsmap = new SBXMLCore.TElXMLNamespaceMap();
				try
				{
					nsmap.AddNamespace("C", "urn:ietf:params:xml:ns:carddav");
					nodes = filterElement.SelectNodes("C:prop-filter", nsmap);
					if (nodes != null)
					{
						for (i = 0; i <= nodes.Count - 1; ++i)
						{
							filter = new TElCardDavPropFilter(null);
							// A single invalid prop-filter fails the whole request.
							if (!filter.LoadFromXML(nodes.get_NodeDefault(i) as TElXMLDOMElement))
							{
								return result;
							}
							FFilters.Add(filter);
						}
					}
				}
				finally
				{
					object __tempObject0 = nodes;
					SBUtils.__Global.FreeAndNil(ref __tempObject0);
					nodes = (SBXMLCore.TElXMLNodeSet)__tempObject0;
					object __tempObject1 = nsmap;
					SBUtils.__Global.FreeAndNil(ref __tempObject1);
					nsmap = (SBXMLCore.TElXMLNamespaceMap)__tempObject1;
				}
			}
			// Reports other than addressbook-query, such as multiget, skip the filter part and
			// start here.
			propElement = SBXMLUtils.__Global.FindChildElement(Element, "allprop", "DAV:"
				, SBStrUtils.__Global.EmptyString);
			// allprop ends parsing with success, so any address-data selection is not examined.
			if (propElement != null)
			{
				result = true;
				return result;
			}
			propElement = SBXMLUtils.__Global.FindChildElement(Element, "prop", "DAV:"
				, SBStrUtils.__Global.EmptyString);
			if (propElement == null)
			{
				// propname is accepted in place of prop and is searched for address-data the same
				// way.
				propElement = SBXMLUtils.__Global.FindChildElement(Element, "propname", "DAV:", SBStrUtils.__Global.EmptyString);
				if (propElement == null)
				{
					return result;
				}
			}
			addressdataElement = SBXMLUtils.__Global.FindChildElement(propElement, "address-data", "urn:ietf:params:xml:ns:carddav", 
				SBStrUtils.__Global.EmptyString);
			if (addressdataElement != null)
			{
				// Overwrites the flag set by the base with whether address-data asks for all vCard
				// properties; when it does, individual prop names are not collected.
				FAllProp = !(SBXMLUtils.__Global.FindChildElement(addressdataElement, "allprop", "urn:ietf:params:xml:ns:carddav", SBStrUtils.__Global.EmptyString) == null);
				if (!FAllProp)
				{
					nsmap = new SBXMLCore.TElXMLNamespaceMap();
					try
					{
						nsmap.AddNamespace("C", "urn:ietf:params:xml:ns:carddav");
						nodes = addressdataElement.SelectNodes("C:prop", nsmap);
						if (nodes != null)
						{
							for (i = 0; i <= nodes.Count - 1; ++i)
							{
								attr = (nodes.get_NodeDefault(i) as TElXMLDOMElement).GetAttributeNode("name"
									);
								// Every requested property must carry a name attribute, otherwise
								// the request fails.
								if (attr == null)
								{
									return result;
								}
								FNames.Add(attr.Value);
							}
						}
					}
					finally
					{
						object __tempObject2 = nodes;
						SBUtils.__Global.FreeAndNil(ref __tempObject2);
						nodes = (SBXMLCore.TElXMLNodeSet)__tempObject2;
						object __tempObject3 = nsmap;
						SBUtils.__Global.FreeAndNil(ref __tempObject3);
						nsmap = (SBXMLCore.TElXMLNamespaceMap)__tempObject3;
					}
				}
			}
			result = true;
			return result;
		}

		public TSBWebDAVFilterTest Test
		{
			get
			{
				return FTest;
			}
			set
			{
				FTest = value;
			}
		}

		public SBLists.ArrayList Filters
		{
			get
			{
				return FFilters;
			}
		}

		public int Limit
		{
			get
			{
				return FLimit;
			}
			set
			{
				FLimit = value;
			}
		}

		public SBStringList.TElStringList Names
		{
			get
			{
				return FNames;
			}
		}
	}

	/// <summary>
	/// Base for parsed REPORT request bodies: stores the report name, the list of hrefs for
	/// multiget reports and flags shared by the address-book and calendar subclasses.
	/// </summary>
	public class TElWebDAVExtendedRequest : TSBDisposableBase
	{
		protected internal string FReportName;

		protected internal SBStringList.TElStringList FHrefs;

		/// <summary>
		/// Set by subclasses from their allprop elements; starts false.
		/// </summary>
		protected internal bool FAllProp;

		/// <summary>
		/// Not read or set by the parsing code; it is a slot exposed through EvaluationResult.
		/// </summary>
		protected internal bool FEvaluationResult;

		public TElWebDAVExtendedRequest() : base()
		{
			FReportName = SBStrUtils.__Global.EmptyString;
			FHrefs = new SBStringList.TElStringList();
			FAllProp = false;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FReportName);
			{
				object __tempObject0 = FHrefs;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				FHrefs = (SBStringList.TElStringList)__tempObject0;
			}
			base.Destroy();
		}

		/// <summary>
		/// Returns false only for a null element; any other element succeeds. The report name is
		/// the element's local name, so the namespace is not checked. When the name ends with
		/// "-multiget", for example "calendar-multiget", the text of each DAV:href child is
		/// appended to Hrefs in document order; repeated calls keep appending.
		/// </summary>
		public virtual bool LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff) && (Element != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID
					, "DAVServer", "SBWebDAVServer", "TElWebDAVExtendedRequest", "LoadFromXML"
					, "Element: " + Element.InnerXML);
			}
			SBXMLCore.TElXMLNamespaceMap nsmap;
			SBXMLCore.TElXMLNodeSet nodes = default(SBXMLCore.TElXMLNodeSet);
			SBXMLCore.TElXMLDOMElement child;
			int i;
			if (Element == null)
			{
				return false;
			}
			FReportName = Element.LocalName;
			if (SBStrUtils.__Global.StringEndsWith(FReportName, "-multiget"))
			{
				nsmap = new SBXMLCore.TElXMLNamespaceMap();
				try
				{
					// Binds prefix D to the DAV: namespace so only DAV:href children are selected.
					nsmap.AddNamespace("D", "DAV:");
					nodes = Element.SelectNodes("D:href", nsmap);
					if (nodes != null)
					{
						for (i = 0; i <= nodes.Count - 1; ++i)
						{
							child = nodes.get_NodeDefault(i) as TElXMLDOMElement;
							FHrefs.Add(child.TextContent);
						}
					}
				}
				finally
				{
					// The node set and namespace map are freed on every exit from the block.
					object __tempObject0 = nodes;
					SBUtils.__Global.FreeAndNil(ref __tempObject0);
					nodes = (SBXMLCore.TElXMLNodeSet)__tempObject0;
					object __tempObject1 = nsmap;
					SBUtils.__Global.FreeAndNil(ref __tempObject1);
					nsmap = (SBXMLCore.TElXMLNamespaceMap)__tempObject1;
				}
			}
			return true;
		}

		public string ReportName
		{
			get
			{
				return FReportName;
			}
			set
			{
				FReportName = value;
			}
		}

		public SBStringList.TElStringList Hrefs
		{
			get
			{
				return FHrefs;
			}
		}

		public bool AllProp
		{
			get
			{
				return FAllProp;
			}
			set
			{
				FAllProp = value;
			}
		}

		public bool EvaluationResult
		{
			get
			{
				return FEvaluationResult;
			}
			set
			{
				FEvaluationResult = value;
			}
		}
	}

	/// <summary>
	/// Parsed CalDAV report request: for calendar-query it holds the component filter and optional
	/// time zone, and for any report the calendar-data selection (component tree, expand or
	/// recurrence limit, and free-busy limit).
	/// </summary>
	public class TElWebDAVCalendarRequest : TElWebDAVExtendedRequest
	{

		private TElCalDAVCompFilter FCompFilter;

		private SBVCard.TElVCalendar FTimezone;

		private TElWebDAVComp FComp;

		private TElWebDAVExpand FExpand;

		private TElWebDAVLimitRecurrenceSet FLimitRecurrenceSet;

		private TElWebDAVLimitFreeBusySet FLimitFreebusySet;

		public TElWebDAVCalendarRequest() : base()
		{
			FAllProp = false;
		}

		/// <summary>
		/// Frees the component filter and the parsed time zone before the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			{
				object __tempObject0 = FCompFilter;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				FCompFilter = (TElCalDAVCompFilter)__tempObject0;
			}
			{
				object __tempObject1 = FTimezone;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FTimezone = (SBVCard.TElVCalendar)__tempObject1;
			}
			base.Destroy();
		}

		/// <summary>
		/// After the base parse, a calendar-query must have a CalDAV filter containing a
		/// comp-filter that loads, and may have a timezone whose text is parsed as a calendar. Then
		/// DAV:allprop ends with success; otherwise prop or propname is required, and its
		/// calendar-data may hold comp, then expand or limit-recurrence-set, then
		/// limit-freebusy-set. The method returns false at the first part that is missing or fails
		/// to load.
		/// </summary>
		public override bool LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			SBXMLCore.TElXMLDOMElement filterElement;
			SBXMLCore.TElXMLDOMElement compElement;
			SBXMLCore.TElXMLDOMElement timezoneElement;
			SBXMLCore.TElXMLDOMElement propElement;
			SBXMLCore.TElXMLDOMElement calendardataElement;
			SBXMLCore.TElXMLDOMElement dataElement;
			MemoryStream stream;
			byte[] utf8;
			bool result = base.LoadFromXML(Element);
			if (!result)
			{
				return result;
			}
			result = false;
			if (SBStrUtils.__Global.StringEquals(FReportName, "calendar-query"))
			{
				filterElement = SBXMLUtils.__Global.FindChildElement(Element, "filter", "urn:ietf:params:xml:ns:caldav", 
					SBStrUtils.__Global.EmptyString);
				if (filterElement == null)
				{
					return result;
				}
				compElement = SBXMLUtils.__Global.FindChildElement(filterElement, "comp-filter", 
					"urn:ietf:params:xml:ns:caldav", SBStrUtils.__Global.EmptyString);
				if (compElement == null)
				{
					return result;
				}
				// Assigned before loading, so a filter that fails to load is still held and freed
				// by Destroy.
				FCompFilter = new TElCalDAVCompFilter(null);
				if (!FCompFilter.LoadFromXML(compElement))
				{
					return result;
				}
				timezoneElement = SBXMLUtils.__Global.FindChildElement(Element, "timezone", "urn:ietf:params:xml:ns:caldav"
					, SBStrUtils.__Global.EmptyString);
				if (timezoneElement != null)
				{
					FTimezone = new SBVCard.TElVCalendar();
					stream = new System.IO.MemoryStream();
					try
					{
						// The time zone arrives as text inside the XML, so it is encoded to UTF-8
						// bytes and fed through a memory stream to the calendar parser.
						utf8 = SBStrUtils.__Global.StrToUTF8(timezoneElement.TextContent);
						stream.Write(utf8, 0, (utf8 != null) ? utf8.Length : 0);
						// Rewinds after writing so the parser reads from the first byte instead of
						// the end.
						stream.Position = 0;
						try
						{
							FTimezone.LoadFromStream(stream);
						}
						catch (Exception E)
						{
							if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff))
							{
								SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug
									, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVCalendarRequest"
									, "LoadFromXML", E);
							}
							{
								// Cleared after a failed parse so Timezone returns null instead of
								// a half-loaded calendar.
								object __tempObject0 = FTimezone;
								SBUtils.__Global.FreeAndNil(ref __tempObject0);
								FTimezone = (SBVCard.TElVCalendar)__tempObject0;
							}
							return result;
						}
					}
					finally
					{
						{
							// The stream is freed on success, on a parse failure and on any other
							// exception.
							object __tempObject1 = stream;
							SBUtils.__Global.FreeAndNil(ref __tempObject1);
							stream = (System.IO.MemoryStream)__tempObject1;
						}
					}
				}
			}
			propElement = SBXMLUtils.__Global.FindChildElement(Element, "allprop", "DAV:"
				, SBStrUtils.__Global.EmptyString);
			if (propElement != null)
			{
				result = true;
				return result;
			}
			propElement = SBXMLUtils.__Global.FindChildElement(Element, "prop", "DAV:"
				, SBStrUtils.__Global.EmptyString);
			if (propElement == null)
			{
				propElement = SBXMLUtils.__Global.FindChildElement(Element, "propname", "DAV:", SBStrUtils.__Global.EmptyString);
				if (propElement == null)
				{
					return result;
				}
			}
			// calendar-data is optional; without it parsing succeeds with no component, expand or
			// limit settings.
			calendardataElement = SBXMLUtils.__Global.FindChildElement(propElement, "calendar-data", "urn:ietf:params:xml:ns:caldav"
				, SBStrUtils.__Global.EmptyString);
			if (calendardataElement != null)
			{
				dataElement = SBXMLUtils.__Global.FindChildElement(calendardataElement, "comp", "urn:ietf:params:xml:ns:caldav"
					, SBStrUtils.__Global.EmptyString);
				if (dataElement != null)
				{
					FComp = new TElWebDAVComp(null);
					if (!FComp.LoadFromXML(dataElement))
					{
						return result;
					}
				}
				// expand and limit-recurrence-set are treated as alternatives:
				// limit-recurrence-set is looked for only when there is no expand element.
				dataElement = SBXMLUtils.__Global.FindChildElement(calendardataElement, "expand", 
					"urn:ietf:params:xml:ns:caldav", SBStrUtils.__Global.EmptyString);
				if (dataElement != null)
				{
					FExpand = new TElWebDAVExpand();
					if (!FExpand.LoadFromXML(dataElement))
					{
						return result;
					}
				}
				else
				{
					dataElement = SBXMLUtils.__Global.FindChildElement(calendardataElement, "limit-recurrence-set"
						, "urn:ietf:params:xml:ns:caldav", SBStrUtils.__Global.EmptyString);
					if (dataElement != null)
					{
						FLimitRecurrenceSet = new TElWebDAVLimitRecurrenceSet();
						if (!FLimitRecurrenceSet.LoadFromXML(dataElement))
						{
							return result;
						}
					}
				}
				// limit-freebusy-set is checked independently of the two elements above.
				dataElement = SBXMLUtils.__Global.FindChildElement(calendardataElement, "limit-freebusy-set"
					, "urn:ietf:params:xml:ns:caldav", SBStrUtils.__Global.EmptyString);
				if (dataElement != null)
				{
					FLimitFreebusySet = new TElWebDAVLimitFreeBusySet();
					if (!FLimitFreebusySet.LoadFromXML(dataElement))
					{
						return result;
					}
				}
			}
			result = true;
			return result;
		}

		public TElCalDAVCompFilter CompFilter
		{
			get
			{
				return FCompFilter;
			}
		}

		public SBVCard.TElVCalendar Timezone
		{
			get
			{
				return FTimezone;
			}
		}

		public TElWebDAVComp Comp
		{
			get
			{
				return FComp;
			}
		}

		public TElWebDAVExpand Expand
		{
			get
			{
				return FExpand;
			}
		}

		public TElWebDAVLimitRecurrenceSet LimitRecurrenceSet
		{
			get
			{
				return FLimitRecurrenceSet;
			}
		}

		public TElWebDAVLimitFreeBusySet LimitFreebusySet
		{
			get
			{
				return FLimitFreebusySet;
			}
		}
	}

	/// <summary>
	/// Node of the requested-component tree from CalDAV calendar-data: a component name, its
	/// requested property names or all properties, and its child components or all components.
	/// </summary>
	public class TElWebDAVComp : TSBDisposableBase
	{

		private TElWebDAVComp FParent;

		private string FName;

		private bool FAllProp;

		private bool FAllComp;

		private SBStringList.TElStringList FProps;

		/// <summary>
		/// Owns its child components; Destroy frees each one, which recursively frees the whole
		/// subtree.
		/// </summary>
		private SBLists.ArrayList FComps;

		/// <summary>
		/// Walks from this node up through the parents and prepends "/" plus each non-empty name.
		/// Example: a VEVENT node whose parent is VCALENDAR gives "/VCALENDAR/VEVENT"; nameless
		/// nodes add nothing, so a chain with no names gives the empty string.
		/// </summary>
		private string GetFullPath()
		{
			string result = default(string);
			result = SBStrUtils.__Global.EmptyString;
			TElWebDAVComp current = default(TElWebDAVComp);
			for (current = this; current != null; current = current.Parent)
			{
				if (!string.IsNullOrEmpty(current.Name))
				{
					result = "/" + current.Name + result;
				}
			}
			return result;
		}

		/// <summary>
		/// The parent link is stored but the parent's Comps list is not updated; LoadFromXML adds
		/// children it creates itself.
		/// </summary>
		public TElWebDAVComp(TElWebDAVComp Parent) : base()
		{
			FParent = Parent;
			FName = SBStrUtils.__Global.EmptyString;
			FAllProp = false;
			FAllComp = false;
			FProps = new SBStringList.TElStringList();
			FComps = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			int i;
			int stop;
			
			stop = FComps.Count - 1;
			for (i = 0; i <= stop; ++i)
			{
				((TElWebDAVComp)FComps[i]).Free();
			}
			{
				object __tempObject0 = FProps;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				FProps = (SBStringList.TElStringList)__tempObject0;
			}
			{
				object __tempObject1 = FComps;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FComps = (SBLists.ArrayList)__tempObject1;
			}
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		/// <summary>
		/// Requires a name attribute. Either an allprop child or the name attribute of every CalDAV
		/// prop child fills the properties, and either an allcomp child or a recursive load of
		/// every CalDAV comp child fills the children. Any missing name or failed child makes the
		/// result false, and props and children already added are kept.
		/// </summary>
		public bool LoadFromXML(SBXMLCore.TElXMLDOMElement Element) 
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 
SBDumper.TSBDumperDetailLevel.ddlOff) && (Element != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID
					, "DAVServer", "SBWebDAVServer", "TElWebDAVComp", "LoadFromXML", "Element: "
					 + Element.InnerXML);
			}
			SBXMLCore.TElXMLDOMAttr attr;
			SBXMLCore.TElXMLNamespaceMap nsmap;
			SBXMLCore.TElXMLNodeSet nodes = default(SBXMLCore.TElXMLNodeSet);
			TElWebDAVComp comp;
			int i;
			bool result = false;
			attr = Element.GetAttributeNode("name");
			if (attr != null)
			{
				FName = attr.Value;
			}
			else
			{
				return result;
			}
			// allprop makes individual prop elements irrelevant, so they are not read.
			FAllProp = !(SBXMLUtils.__Global.FindChildElement(Element, "allprop", "urn:ietf:params:xml:ns:caldav"
				, SBStrUtils.__Global.EmptyString) == null);
			if (!FAllProp)
			{
				nsmap = new SBXMLCore.TElXMLNamespaceMap();
				try
				{
					nsmap.AddNamespace("C", "urn:ietf:params:xml:ns:caldav");
					nodes = Element.SelectNodes("C:prop", nsmap);
					if (nodes != null)
					{
						for (i = 0; i <= nodes.Count - 1; ++i)
						{
							attr = (nodes.get_NodeDefault(i) as TElXMLDOMElement).GetAttributeNode("name");
							if (attr == null)
							{
								return result;
							}
							FProps.Add(attr.Value);
						}
					}
				}
				finally
				{
					object __tempObject0 = nodes;
					SBUtils.__Global.FreeAndNil(ref __tempObject0);
					nodes = (SBXMLCore.TElXMLNodeSet)__tempObject0;
					object __tempObject1 = nsmap;
					SBUtils.__Global.FreeAndNil(ref __tempObject1);
					nsmap = (SBXMLCore.TElXMLNamespaceMap)__tempObject1;
				}
			}
			// allcomp likewise suppresses loading of nested comp elements.
			FAllComp = !(SBXMLUtils.__Global.FindChildElement(Element, "allcomp", "urn:ietf:params:xml:ns:caldav"
				, SBStrUtils.__Global.EmptyString) == null);
			if (!FAllComp)
			{
				nsmap = new SBXMLCore.TElXMLNamespaceMap();
				try
				{
					nsmap.AddNamespace("C", "urn:ietf:params:xml:ns:caldav");
					nodes = Element.SelectNodes("C:comp", nsmap);
					if (nodes != null)
					{
						for (i = 0; i <= nodes.Count - 1; ++i)
						{
							// The new child gets this node as its parent so its FullPath includes
							// this node's name.
							comp = new TElWebDAVComp(this);
							try
							{
								if (!comp.LoadFromXML(nodes.get_NodeDefault(i) as TElXMLDOMElement))
								{
									return result;
								}
								FComps.Add(comp);
							}
							catch (Exception E)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
								{
									SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug
										, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVComp", "LoadFromXML"
										, E);
								}
								{
									object __tempObject2 = comp;
									SBUtils.__Global.FreeAndNil(ref __tempObject2);
									comp = (SBWebDAVServer.TElWebDAVComp)__tempObject2;
								}
								return result;
							}
						}
					}
				}
				finally
				{
					object __tempObject3 = nodes;
					SBUtils.__Global.FreeAndNil(ref __tempObject3);
					nodes = (SBXMLCore.TElXMLNodeSet)__tempObject3;
					object __tempObject4 = nsmap;
					SBUtils.__Global.FreeAndNil(ref __tempObject4);
					nsmap = (SBXMLCore.TElXMLNamespaceMap)__tempObject4;
				}
			}
			result = true;
			return result;
		}

		public TElWebDAVComp Parent
		{
			get
			{
				return FParent;
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}

		public bool AllProp
		{
			get
			{
				return FAllProp;
			}
			set
			{
				FAllProp = value;
			}
		}

		public bool AllComp
		{
			get
			{
				return FAllComp;
			}
			set
			{
				FAllComp = value;
			}
		}

		public SBStringList.TElStringList Props
		{
			get
			{
				return FProps;
			}
		}

		/// <summary>
		/// Holds TElWebDAVComp objects owned by this node.
		/// </summary>
		public SBLists.ArrayList Comps
		{
			get
			{
				return FComps;
			}
		}

		/// <summary>
		/// Slash-separated path of component names from the root of the tree down to this node,
		/// built by GetFullPath.
		/// </summary>
		public string FullPath
		{
			get
			{
				TElWebDAVComp __self = this;
				return __self.GetFullPath();
			}
		}
	}
}
