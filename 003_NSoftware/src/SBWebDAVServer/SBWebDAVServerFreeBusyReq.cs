/*
 * Parses a CalDAV free-busy-query request body into a time range and supplies two comparers that
 * order URL strings. TElWebDAVFreeBusyRequest keeps its TElWebDAVTimeRange only when parsing
 * succeeds, so TimeRange is null after any failure. Both comparers first separate collection URLs
 * from other URLs with CollectionURL and then rank by SlashCount. The delete order puts
 * non-collections and higher counts first, while the copy order puts collections and lower counts
 * first.
 */
using System;
using System.Collections;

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
using static SBWebDAVServer.__Global;

namespace SBWebDAVServer
{
	public class TElWebDAVFreeBusyRequest : TSBDisposableBase
	{
		protected internal TElWebDAVTimeRange FTimeRange;

        public override void Destroy()
		{
			object tmpObj = FTimeRange;
            FreeAndNil(ref tmpObj);
            FTimeRange = (TElWebDAVTimeRange)tmpObj;
            base.Destroy();
		}

		
		
		/// <summary>
		/// Returns false if the element is not a CalDAV free-busy-query or has no time-range child.
		/// If the time-range parse returns false or throws, the new object is freed and FTimeRange
		/// is reset to null. An exception is logged, not rethrown, and the method then returns
		/// false.
		/// </summary>
		public virtual bool LoadFromXML(TElXMLDOMElement Element)
		{
			if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone && Element != null)
			{
				Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVFreeBusyRequest", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			TElXMLDOMElement TimeRange;
			if (!StringEquals(Element.LocalName, "free-busy-query") || !StringEquals(Element.NamespaceURI, "urn:ietf:params:xml:ns:caldav"))
				return false;

            TimeRange = FindChildElement(Element, "time-range", "urn:ietf:params:xml:ns:caldav", "");
			if (TimeRange == null)
				return false;

			FTimeRange = new TElWebDAVTimeRange();
            try
			{
				bool ret = FTimeRange.LoadFromXML(TimeRange);
				if (!ret)
				{
					object tmpObj = FTimeRange;
                    FreeAndNil(ref tmpObj);
                    FTimeRange = (TElWebDAVTimeRange)tmpObj;
				}
				return ret;
			}
			catch (Exception E)
			{
				if (Dumper != null && Dumper.Level != TSBDumperDetailLevel.ddlNone)
				{
					Dumper.WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DAVServer", "SBWebDAVServer", "TElWebDAVFreeBusyRequest", "LoadFromXML", E);
				}
				object tmpObj = FTimeRange;
                FreeAndNil(ref tmpObj);
                FTimeRange = (TElWebDAVTimeRange)tmpObj;
			}
			return false;
		}

		public TElWebDAVTimeRange TimeRange
		{
			get { return FTimeRange; }
		}
	}

	internal class TURLDeleteCompare : IComparer
	{
        /// <summary>
        /// Any non-string operand throws. Example: if X is a collection and Y is not, the result is
        /// 1, so Y sorts first. If both are of the same kind and X has a SlashCount of 3 against
        /// Y's 2, the result is -1, so X sorts first.
        /// </summary>
        public int Compare(object X, object Y)
		{
			if (!(X is string) || !(Y is string))
			{
				throw new Exception("Operands are not strings");
			}
			string XS = X as string;
			string YS = Y as string;
			if (CollectionURL(XS) && !CollectionURL(YS))
			{
				return 1;
			}
            if (CollectionURL(YS) && !CollectionURL(XS))
            {
                return -1;
            }
            int XC, YC;
			XC = SlashCount(XS);
			YC = SlashCount(YS);
			if (XC > YC)
			{
				return -1;
			}
			else if (XC < YC)
			{
				return 1;
			}
			return 0;
		}
	} // TURLDeleteCompare

	internal class TURLCopyCompare : IComparer
	{
		
        /// <summary>
        /// Mirror image of the delete order: collections sort ahead of non-collections, and within
        /// one kind a SlashCount of 2 comes before 3. Equal counts return 0, which leaves their
        /// relative order to the sort.
        /// </summary>
        public int Compare(object X, object Y)
        {
            if (!(X is string) || !(Y is string))
            {
                throw new Exception("Operands are not strings");
            }
            string XS = X as string;
            string YS = Y as string;
            if (CollectionURL(XS) && !CollectionURL(YS))
            {
                return -1;
            }
            if (CollectionURL(YS) && !CollectionURL(XS))
            {
                return 1;
            }
            int XC, YC;
			XC = SlashCount(XS);
			YC = SlashCount(YS);
			if (XC > YC)
			{
				return 1;
			}
			else if (XC < YC)
			{
				return -1;
			}
			return 0;
		}
	} // TURLCopyCompare
}
