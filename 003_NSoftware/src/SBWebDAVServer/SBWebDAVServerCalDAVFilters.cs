/*
 * Parses CalDAV prop-filter, param-filter and time-range XML elements into filter objects that a
 * calendar query can walk. TElCalDavPropFilter reads a required name attribute, then reads either
 * an is-not-defined marker, or one time-range or text-match condition plus any param-filter
 * children. Each param-filter is parsed by a TElCalDavParamFilter that has the prop filter as its
 * parent. Time ranges are parsed by the shared TElWebDAVTimeRangeBase. Text matches use
 * TElCalDavTextMatchFilter, which presets ASCII collation and the CalDAV namespace. Each filter
 * owns the objects it creates and frees them in Destroy.
 */
using System;
using SBLists;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBSharedResource;
using SBBaseClasses;
using SBDumper;

using SBWebDAVMessages;
using SBWebDAVAPI;
using SBWebDAVCommon;
using SBWebDAVServer;

using SBCustomCertStorage;
using SBHTTPCommon;
using SBHTTPServer;
using SBStringList;

using SBXMLCore;
using SBXMLUtils;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDumper.__Global;
using static SBXMLUtils.__Global;
using static SBWebDAVCommon.__Global;

namespace SBWebDAVServer
{
	public class TElCalDavPropFilter : TElWebDAVFilter
	{
		/// <summary>
		/// Owns the parsed TElCalDavParamFilter children; Destroy frees each one before freeing the
		/// list.
		/// </summary>
		private ArrayList FSubFilters;
		private bool FIsNotDefined;
		private TElWebDAVTimeRange FTimeRange;
		private TElCalDavTextMatchFilter FTextMatch;

		protected internal override bool IsEmpty()
		{
			// Empty means no condition at all: no is-not-defined flag, no param filters, no time
			// range and no text match, so a prop-filter that carries only a name counts as empty.
			bool ret = !FIsNotDefined && FSubFilters.Count == 0 && FTimeRange == null && FTextMatch == null;
			return ret;
		}

		public TElCalDavPropFilter(TElWebDAVFilter Parent) : base(Parent)
		{
			FSubFilters = new ArrayList();
			FIsNotDefined = false;
		}

        /// <summary>
        /// Frees the param filters first, then the time range and text match, then the list itself,
        /// and only then the base object.
        /// </summary>
        public override void Destroy()
        {
            int I;
            
            for (I = 0; I <= FSubFilters.Count - 1; I++)
            {
                (FSubFilters[I] as TElWebDAVFilter).Free();
            }
            
            if (FTimeRange != null)
            {
                // FreeAndNil takes an object by ref, so the field is copied to a temporary, freed
                // and nulled there, and the null is written back into the field.
                object tmpObj = FTimeRange;
                FreeAndNil(ref tmpObj);
                FTimeRange = (TElWebDAVTimeRange)tmpObj;
            }
            if (FTextMatch != null)
            {
                object tmpObj = FTextMatch;
                FreeAndNil(ref tmpObj);
                FTextMatch = (TElCalDavTextMatchFilter)tmpObj;
            }
            object tmpObj2 = FSubFilters;
            FreeAndNil(ref tmpObj2);
            FSubFilters = (ArrayList)tmpObj2;
            
            base.Destroy();
        }

        /// <summary>
        /// Returns false as soon as the element is not a CalDAV prop-filter, has no name attribute,
        /// or has a child that is unexpected or fails to load. Objects created before such a
        /// failure stay attached and are freed by Destroy.
        /// </summary>
        public override bool LoadFromXML(TElXMLDOMElement Element)
		{
			bool ret = false;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElCalDavPropFilter", "LoadFromXML", "Element: " + Element.InnerXML);
			}
            if (!StringEquals(Element.LocalName, "prop-filter") || !StringEquals(Element.NamespaceURI, "urn:ietf:params:xml:ns:caldav"))
				return ret;
            
			TElXMLDOMAttr Attr;
			Attr = Element.GetAttributeNode("name");
			if (Attr != null)
				FName = Attr.Value;
			else
				return ret;

            // is-not-defined takes precedence over everything: the method returns true at once, so
            // no time-range, text-match or param-filter children are read.
            if (FindChildElement(Element, "is-not-defined", "urn:ietf:params:xml:ns:caldav", "") != null)
			{
				this.FIsNotDefined = true;
				return true;
			}
			else
			{
                // Only one value condition is kept. A time-range is looked for first, and
                // text-match is searched for only when no time-range exists, so when both are
                // present the text-match is ignored.
                TElXMLDOMNode node = FindChildElement(Element, "time-range", "urn:ietf:params:xml:ns:caldav", "");
				if (node != null)
				{
					FTimeRange = new TElWebDAVTimeRange();
					if (!FTimeRange.LoadFromXML(node as TElXMLDOMElement))
					{
						return ret;
					}
				}
				else
				{
					node = FindChildElement(Element, "text-match", "urn:ietf:params:xml:ns:caldav", "");
					if (node != null)
					{
						FTextMatch = new TElCalDavTextMatchFilter(this);
						if (!FTextMatch.LoadFromXML(node as TElXMLDOMElement))
						{
							return ret;
						}
					}
				}
				// Second pass over the direct children. Non-element nodes such as whitespace are
				// skipped and param-filters are parsed in document order. The time-range and
				// text-match handled above are passed over, and any other element, including one
				// in another namespace, makes the whole load fail.
				node = Element.FirstChild;
				while (node != null)
				{
					if (node is TElXMLDOMElement)
					{
						if (StringEquals(node.NamespaceURI, "urn:ietf:params:xml:ns:caldav") && StringEquals(node.LocalName, "param-filter"))
						{
							TElCalDavParamFilter filter;
							filter = new TElCalDavParamFilter(this);
							if (!filter.LoadFromXML(node as TElXMLDOMElement))
								return ret;

							FSubFilters.Add(filter);
						}
						else if (StringEquals(node.NamespaceURI, "urn:ietf:params:xml:ns:caldav") && (StringEquals(node.LocalName, "time-range") || StringEquals(node.LocalName, "text-match")))
						{
							// processed before the loop
						}
						else
								return ret;
					}
					node = node.NextSibling;
				}
				ret = true;
				return ret;
			}
		}

		public ArrayList SubFilters
		{
			get { return FSubFilters; }
		}

		public bool IsNotDefined
		{
			get { return FIsNotDefined; }
		}

		public TElWebDAVTimeRange TimeRange
		{
			get { return FTimeRange; }
		}

		public TElCalDavTextMatchFilter TextMatch
		{
			get { return FTextMatch; }
		}
	}

    /// <summary>
    /// Adds nothing to its base; it is the time-range type used by the filters and by free-busy
    /// requests.
    /// </summary>
    public class TElWebDAVTimeRange : TElWebDAVTimeRangeBase
    {
    }

    /// <summary>
    /// Holds a start/end pair parsed from the start and end attributes of a CalDAV time element;
    /// FNS carries the CalDAV namespace string.
    /// </summary>
    public class TElWebDAVTimeRangeBase : TSBDisposableBase
    {
        protected internal string FNS;
        protected internal DateTime FStart;
        protected internal DateTime FEnd;

        public TElWebDAVTimeRangeBase() : base()
        {
            FNS = "urn:ietf:params:xml:ns:caldav";
        }

        public override void Destroy()
        {
            ReleaseString(ref FNS);
            
            base.Destroy();
        }
        /// <summary>
        /// Missing attributes become open bounds: no start gives EmptyDateTime() and no end gives
        /// MaxDateTime(). The result is false only when both resolved bounds equal EmptyDateTime().
        /// The element's own name is not checked, so the caller must pass the right element.
        /// </summary>
        public bool LoadFromXML(TElXMLDOMElement Element)
        {
            if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVTimeRangeBase", "LoadFromXML", "Element: " + Element.InnerXML);
            }
            TElXMLDOMAttr Attr;
            Attr = Element.GetAttributeNode("start");
            if (Attr != null)
                FStart = CalDAVTimeToDateTime(Attr.Value);
            else
                FStart = EmptyDateTime();
            
            Attr = Element.GetAttributeNode("end");
            if (Attr != null)
                FEnd = CalDAVTimeToDateTime(Attr.Value);
            else
                FEnd = MaxDateTime();
            return !DateTimeEquals(EmptyDateTime(), FStart) || ! DateTimeEquals(EmptyDateTime(), FEnd);
        }

        public DateTime Start
        {
            get
            {
                return FStart;
            }
        }
        /// <summary>
        /// Returns FEnd, which is MaxDateTime() when the end attribute was absent.
        /// </summary>
        public DateTime End_
        {
            get
            {
                return FEnd;
            }
        }
    }

    // CalDAVParamFilter
    public class TElCalDavParamFilter : TElWebDAVFilter
    {
        private bool FIsNotDefined;
        private TElCalDavTextMatchFilter FTextMatch;

        protected internal override bool IsEmpty()
        {
            // Empty when neither is-not-defined nor a text-match was loaded.
            bool ret = !FIsNotDefined && FTextMatch == null;
            return ret;
        }

        public TElCalDavParamFilter(TElWebDAVFilter Parent) : base(Parent)
        {
            FIsNotDefined = false;
        }

        public override void Destroy()
        {
            if (FTextMatch != null)
            {
                object tmpObj = FTextMatch;
                FreeAndNil(ref tmpObj);
                FTextMatch = (TElCalDavTextMatchFilter)tmpObj;
            }
            base.Destroy();
        }
        
        /// <summary>
        /// Unlike the prop filter, this does not check the element's name or namespace, and it
        /// neither validates nor rejects children other than is-not-defined and text-match. Only a
        /// missing name attribute or a failing text-match returns false. is-not-defined takes
        /// precedence, and when it is present any text-match is not read.
        /// </summary>
        public override bool LoadFromXML(TElXMLDOMElement Element)
        {
            if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
            {
                Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElCalDavParamFilter", "LoadFromXML", "Element: " + Element.InnerXML);
            }
            TElXMLDOMAttr Attr;
            TElXMLDOMElement DOMElement;
            Attr = Element.GetAttributeNode("name");
            if (Attr != null)
                FName = Attr.Value;
            else
                return false;
            DOMElement = FindChildElement(Element, "is-not-defined", "urn:ietf:params:xml:ns:caldav", "");
            if (DOMElement != null)
            {
                this.FIsNotDefined = true;
            }
            else
            {
                DOMElement = FindChildElement(Element, "text-match", "urn:ietf:params:xml:ns:caldav", "");
                if (DOMElement != null)
                {
                    FTextMatch = new TElCalDavTextMatchFilter(this);
                    if (!FTextMatch.LoadFromXML(DOMElement))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool IsNotDefined
        {
            get { return FIsNotDefined; }
        }

        public TElCalDavTextMatchFilter TextMatch
        {
            get { return FTextMatch; }
        }

    }

    public class TElCalDavTextMatchFilter : TElWebDAVTextMatchFilter
    {
        public TElCalDavTextMatchFilter(TElWebDAVFilter Parent)
            : base(Parent)
        {
            // These values are set before any LoadFromXML call, so a text-match filter starts with
            // ASCII collation and is tied to the CalDAV namespace.
            FCollation = TSBWebDAVFilterTextMatchCollation.wdfcAscii;
            FNS = "urn:ietf:params:xml:ns:caldav";
        }
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
