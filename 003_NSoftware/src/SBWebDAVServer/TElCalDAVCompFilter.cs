/*
 * Parses a CalDAV comp-filter element into a tree of filters. A comp-filter carries a name and
 * either an is-not-defined flag, or an optional time range plus nested prop-filter and comp-filter
 * children. Each child is loaded recursively with this filter as its parent and is owned by
 * FSubFilters. Parsing stops with false at the first unexpected or failing child.
 */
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

namespace SBWebDAVServer
{
	public class TElCalDAVCompFilter : TElWebDAVFilter
	{
		private ArrayList FSubFilters;
		private bool FIsNotDefined;
		private TElWebDAVTimeRange FTimeRange;

		protected internal override bool IsEmpty()
		{
			// Empty when there is no is-not-defined flag, no child filter and no time range.
			bool ret = !FIsNotDefined && FSubFilters.Count == 0 && FTimeRange == null;
			return ret;
		}

		public TElCalDAVCompFilter(TElWebDAVFilter Parent) : base(Parent)
		{
			FSubFilters = new ArrayList();
			FIsNotDefined = false;
            
		
		}

        public override void Destroy()
		{
			int I;
            
			for (I = 0; I <= FSubFilters.Count - 1; I++)
			{
				(FSubFilters[I] as TElWebDAVFilter).Free();
			}
			object tmpObj = FSubFilters;
            FreeAndNil(ref tmpObj);
            FSubFilters = (ArrayList)tmpObj;
            base.Destroy();
		}

        /// <summary>
        /// Only the local name is checked here, so a comp-filter in any namespace is accepted,
        /// while its children must be in the CalDAV namespace.
        /// </summary>
        public override bool LoadFromXML(TElXMLDOMElement Element)
		{
			bool ret = false;
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElCalDAVCompFilter", "LoadFromXML", "Element: " + Element.InnerXML);
			}
            if (!StringEquals(Element.LocalName, "comp-filter"))
				return ret;

			TElXMLDOMAttr Attr;
			Attr = Element.GetAttributeNode("name");
			if (Attr != null)
				FName = Attr.Value;
			else
				return ret;

            // Unlike the prop filter, this does not return early. The else branch is still
            // skipped, so with is-not-defined present no time-range or child filters are read and
            // the result is true.
            if (FindChildElement(Element, "is-not-defined", "urn:ietf:params:xml:ns:caldav", "") != null)
			{
				this.FIsNotDefined = true;
			}
			else
			{
                TElXMLDOMNode node = FindChildElement(Element, "time-range", "urn:ietf:params:xml:ns:caldav", "");
				if (node != null)
				{
					FTimeRange = new TElWebDAVTimeRange();
					if (!FTimeRange.LoadFromXML(node as TElXMLDOMElement))
					{
						return ret;
					}
				}
				// Children are walked in order: non-element nodes are skipped, and the time-range
				// parsed above is passed over.
				node = Element.FirstChild;
				while (node != null)
				{
					if (node is TElXMLDOMElement)
					{
						TElWebDAVFilter filter;
						if (!StringEquals(node.NamespaceURI, "urn:ietf:params:xml:ns:caldav"))
							return ret;

						if (StringEquals(node.LocalName, "prop-filter"))
						{
							filter = new TElCalDavPropFilter(this);
						}
						else if (StringEquals(node.LocalName, "comp-filter"))
						{
							filter = new TElCalDAVCompFilter(this);
						}
						else if (StringEquals(node.LocalName, "time-range"))
						{
							// ignore
							node = node.NextSibling;
							// The sibling step just above is needed because continue skips the
							// NextSibling step at the bottom of the loop, and without it the loop
							// would stay on this node.
							continue;
						}
						else
							return ret;
						// A child that fails to load is not added to FSubFilters.
						if (!filter.LoadFromXML(node as TElXMLDOMElement))
							return ret;

						FSubFilters.Add(filter);
					}
					node = node.NextSibling;
				}
			}
			ret = true;
			return ret;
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
	} // class TElCalDAVCompFilter
}
