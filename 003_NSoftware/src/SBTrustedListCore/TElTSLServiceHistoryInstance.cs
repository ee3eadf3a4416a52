/*
 * Models one entry of a trust service's history as a tree node: a type identifier, localized
 * names, a list of digital identities, a status string, a status start time and an extension list.
 * LoadFromXML lets the base class clear the node and check the element, then reads each child
 * element that is present. SaveToXML lets the base create the outer element, then appends the
 * children in a fixed order. Assign and Clear walk the same fields, and the MetaClass singleton
 * lets generic code build instances by type.
 */
using System;

using SBXMLCore;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;

namespace SBTrustedListCore
{
    public class TElTSLServiceHistoryInstance : TElTSLNode
    {
        /// <summary>
        /// The three child objects are created in the constructor and owned by this node: Assign
        /// and Clear work on them in place, and Destroy frees them.
        /// </summary>
        protected internal string FServiceTypeIdentifier;
        protected internal TElTSLInternationalNames FServiceName;
        protected internal TElTSLDigitalIdentityList FServiceDigitalIdentity;
        protected internal string FServiceStatus;
        protected internal DateTime FStatusStartingTime;
        protected internal TElTSLExtensionList FServiceInformationExtensions;

        /// <summary>
        /// Uses the default element name ServiceHistoryInstance; the other constructor lets a
        /// caller load or write the same content under another element name.
        /// </summary>
        public TElTSLServiceHistoryInstance()
            : this("ServiceHistoryInstance")
        {

        }

        public TElTSLServiceHistoryInstance(string AXMLName)
            : base(AXMLName)
        {
            FServiceTypeIdentifier = SBStrUtils.__Global.EmptyString;
            FServiceName = new TElTSLInternationalNames("ServiceName");
            FServiceDigitalIdentity = new TElTSLDigitalIdentityList();
            FServiceStatus = SBStrUtils.__Global.EmptyString;
            // Clear restores this empty date, and an element without StatusStartingTime leaves it
            // in place.
            FStatusStartingTime = SBUtils.__Global.EmptyDateTime();
            FServiceInformationExtensions = new TElTSLExtensionList("ServiceInformationExtensions");
        }

        public override void Destroy()
        {
            object obj;

            obj = FServiceName;
            SBUtils.__Global.FreeAndNil(ref obj);
            FServiceName = (TElTSLInternationalNames)obj;

            obj = FServiceDigitalIdentity;
            SBUtils.__Global.FreeAndNil(ref obj);
            FServiceDigitalIdentity = (TElTSLDigitalIdentityList)obj;

            obj = FServiceInformationExtensions;
            SBUtils.__Global.FreeAndNil(ref obj);
            FServiceInformationExtensions = (TElTSLExtensionList)obj;

            SBUtils.__Global.ReleaseString(ref FServiceTypeIdentifier);
            SBUtils.__Global.ReleaseString(ref FServiceStatus);
            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            // Rejects any source that is not this type before anything is copied, so a failed call
            // leaves this node unchanged.
            if (!(Source is TElTSLServiceHistoryInstance))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            // The strings and the date are copied as values, while the child objects are filled
            // through their own Assign, so the two nodes keep separate child instances.
            base.Assign(Source);
            var asHistItem = Source as TElTSLServiceHistoryInstance;
            FServiceTypeIdentifier = asHistItem.FServiceTypeIdentifier;
            FServiceName.Assign(asHistItem.FServiceName);
            FServiceDigitalIdentity.Assign(asHistItem.FServiceDigitalIdentity);
            FServiceStatus = asHistItem.FServiceStatus;
            FStatusStartingTime = asHistItem.FStatusStartingTime;
            FServiceInformationExtensions.Assign(asHistItem.FServiceInformationExtensions);
        }

        public override void Clear()
        {
            base.Clear();

            SBUtils.__Global.ReleaseString(ref FServiceTypeIdentifier);
            FServiceName.Clear();
            FServiceDigitalIdentity.Clear();
            SBUtils.__Global.ReleaseString(ref FServiceStatus);
            FStatusStartingTime = SBUtils.__Global.EmptyDateTime();
            FServiceInformationExtensions.Clear();
        }

        /// <summary>
        /// The status start time is not checked, so a node whose only value is a date still reports
        /// itself as empty.
        /// </summary>
        public override bool IsEmpty()
        {
            bool empty =
                string.IsNullOrEmpty(FServiceTypeIdentifier)
                && FServiceName.IsEmpty()
                && FServiceDigitalIdentity.IsEmpty()
                && string.IsNullOrEmpty(FServiceStatus)
                && FServiceInformationExtensions.IsEmpty();
            return empty;
        }

        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            // The base call clears this node first and throws if the element has the wrong local
            // name or namespace, so nothing below runs on a mismatched element.
            base.LoadFromXML(Element, ATSLVersion);

            TElXMLDOMElement el;
            // Children are looked up in the namespace of the requested version. A child absent
            // from the input keeps its cleared value; for example, a missing StatusStartingTime
            // leaves the empty date.
            string loc = __Global.GetTSLNamespaceURI(ATSLVersion);

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceTypeIdentifier", loc);
            if (el != null)
            {
                FServiceTypeIdentifier = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el));
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceName", loc);
            if (el != null)
            {
                FServiceName.LoadFromXML(el, ATSLVersion);
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceDigitalIdentity", loc);
            if (el != null)
            {
                FServiceDigitalIdentity.LoadFromXML(el, ATSLVersion);
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceStatus", loc);
            if (el != null)
            {
                FServiceStatus = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el));
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "StatusStartingTime", loc);
            if (el != null)
            {
                FStatusStartingTime = SBXMLUtils.__Global.XMLStringToDateTime(SBXMLUtils.__Global.GetStrictTextFromXMLElement(el));
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceInformationExtensions", loc);
            if (el != null)
            {
                FServiceInformationExtensions.LoadFromXML(el, ATSLVersion);
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement el;
            string[] path;
            string s;

            var result = base.SaveToXML(Document, Formatter);

            // Every created child uses the namespace for this node's version, which the base call
            // also used for the outer element.
            path = new string[] { __Global.GetTSLNamespaceURI(FTSLVersion) };

            // The type identifier, status and start time are written even when empty, so an empty
            // node still produces those three elements with empty text.
            el = Document.CreateElementNS(path[ 0 ], "ServiceTypeIdentifier");
            s = SBXMLUtils.__Global.StringToXMLString(FServiceTypeIdentifier);
            TElXMLCustomFormatter.AppendElementWithText(Formatter, result, el, s, 0);

            // Each child node is given this node's version first, so it builds its element in the
            // same namespace as this node.
            FServiceName.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, FServiceName, Document);

            FServiceDigitalIdentity.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, FServiceDigitalIdentity, Document);

            el = Document.CreateElementNS(path[0], "ServiceStatus");
            s = SBXMLUtils.__Global.StringToXMLString(FServiceStatus);
            TElXMLCustomFormatter.AppendElementWithText(Formatter, result, el, s, 0);

            el = Document.CreateElementNS(path[0], "StatusStartingTime");
            // The start time is written as a date and time that includes seconds.
            s = SBXMLUtils.__Global.DateTimeToXMLString(FStatusStartingTime, TSBXMLDateTimeFormat.xdfDateTimeWithSeconds);
            TElXMLCustomFormatter.AppendElementWithText(Formatter, result, el, s, 0);

            // The extensions are the only part left out of the output when empty.
            if (!FServiceInformationExtensions.IsEmpty())
            {
                FServiceInformationExtensions.FTSLVersion = FTSLVersion;
                TElXMLCustomFormatter.AppendElement(Formatter, result, FServiceInformationExtensions, Document);
            }

            return result;
        }

        public string ServiceTypeIdentifier
        {
            get
            {
                return FServiceTypeIdentifier;
            }
            set
            {
                FServiceTypeIdentifier = value;
            }
        }
        public TElTSLInternationalNames ServiceName
        {
            get
            {
                return FServiceName;
            }
        }
        public TElTSLDigitalIdentityList ServiceDigitalIdentity
        {
            get
            {
                return FServiceDigitalIdentity;
            }
        }
        public string ServiceStatus
        {
            get
            {
                return FServiceStatus;
            }
            set
            {
                FServiceStatus = value;
            }
        }
        public DateTime StatusStartingTime
        {
            get
            {
                return FStatusStartingTime;
            }
            set
            {
                FStatusStartingTime = value;
            }
        }
        public TElTSLExtensionList ServiceInformationExtensions
        {
            get
            {
                return FServiceInformationExtensions;
            }
        }

		/// <summary>
		/// Returns the shared MetaClass singleton, so generic code can ask for the actual type or
		/// create an instance without naming the class.
		/// </summary>
		public override TElTSLNode.MetaClass GetMetaClass() => TElTSLServiceHistoryInstance.MetaClass.Instance;
        new public class MetaClass : TElTSLNode.MetaClass
        {
            public static readonly TElTSLServiceHistoryInstance.MetaClass Instance = new MetaClass();

            protected MetaClass() : base() { }

            public override System.Type ActualType() => typeof(TElTSLServiceHistoryInstance);
            public new object @new() => new TElTSLServiceHistoryInstance();
            public override object @new(string AXMLName) => new TElTSLServiceHistoryInstance(AXMLName);
        }
    }
}
