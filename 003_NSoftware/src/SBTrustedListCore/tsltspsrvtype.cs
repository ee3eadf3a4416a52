/*
 * Defines the common base for trust list XML nodes, plus the node for one trust service. The base
 * keeps the element name and the list version. Its LoadFromXML and SaveToXML do shared work that
 * each subclass runs before handling its own children: clearing the node, checking the element's
 * name and namespace, and creating the outer element in the version's namespace. A service node
 * pairs service information with an optional history. Each class exposes a MetaClass singleton
 * used to learn its type and to construct instances by element name.
 */
using System;

using SBXMLCore;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;

namespace SBTrustedListCore
{
    public abstract class TElTSLNode : TElXMLCustomElement
    {
        /// <summary>
        /// The local name the element must have on load and is given on save.
        /// </summary>
        protected internal string FXMLName;
        /// <summary>
        /// The version that selects the namespace. It defaults to 5 and is replaced by the version
        /// passed to LoadFromXML or to the three-argument SaveToXML; parent nodes copy theirs into
        /// their children before saving them.
        /// </summary>
        protected internal short FTSLVersion;

        public abstract bool IsEmpty();

        public TElTSLNode() : this("")
        {
        }

        public TElTSLNode(string AXMLName)
        {
            FXMLName = AXMLName;
            FTSLVersion = 5;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FXMLName);
            base.Destroy();
        }

        public virtual void Assign(TElTSLNode Source)
        {
            FXMLName = Source.FXMLName;
            FTSLVersion = Source.FTSLVersion;
        }
        /// <summary>
        /// The single-argument load assumes version 5.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            LoadFromXML(Element, (short)5);
        }
        public virtual void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            // Clear runs before the checks, so a call that throws still leaves the node emptied.
            Clear();

            if (Element == null)
            {
                throw new EElTSLXMLError(741643, "No XML element available.");
            }
            // Both the name and the namespace must match. For example, an element with the right
            // name but another version's namespace is rejected.
            if (Element.LocalName != FXMLName ||
                Element.NamespaceURI  != __Global.GetTSLNamespaceURI(ATSLVersion))
            {
                throw new EElTSLXMLError(741645, "Invalid XML element: expected {0}:{1} element",
                    __Global.GetTSLVersionedPrefix(ATSLVersion), FXMLName);
            }

            // The loaded element and version are stored only after both checks pass.
            FXMLElement = Element;
            FTSLVersion = ATSLVersion;
        }
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement result;

            if (Document == null)
            {
                throw new EElTSLXMLError(741644, "No XML document available.");
            }

            // This only creates the element; the subclass overrides append children to it, and
            // attaching it to a parent is left to the caller.
            result = Document.CreateElementNS(__Global.GetTSLNamespaceURI(FTSLVersion), FXMLName);
            FXMLElement = result;

            return result;
        }
        public TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter, short ATSLVersion)
        {
            TElXMLDOMElement result;

            // The version is set before the virtual call, so the subclass override, and every
            // child it versions, use the namespace of ATSLVersion.
            FTSLVersion = ATSLVersion;
            result = SaveToXML(Document, Formatter);

            return result;
        }

        public short TSLVersion
        {
            get
            {
                return FTSLVersion;
            }
        }
		public virtual TElTSLNode.MetaClass GetMetaClass() => TElTSLNode.MetaClass.Instance;
        public class MetaClass
        {
            public static readonly TElTSLNode.MetaClass Instance = new MetaClass();

            protected MetaClass() : base() { }

            public virtual System.Type ActualType() => typeof(TElTSLNode);
            public object @new() { throw new Exception("abstract method"); }
            public virtual object @new(string AXMLName) { throw new Exception("abstract method"); }
        }
    }

    public class TElTSLTSPService : TElTSLNode
    {
        protected internal TElTSLTSPServiceInformation FServiceInformation;
        protected internal TElTSLServiceHistory FServiceHistory;

        public TElTSLTSPService()
            : this("TSPService")
        {
        }

        public TElTSLTSPService(string AXMLName)
            : base(AXMLName)
        {
            FServiceInformation = new TElTSLTSPServiceInformation();
            FServiceHistory = new TElTSLServiceHistory();
        }

        public override void Destroy()
        {
            object obj;

            obj = FServiceInformation;
            SBUtils.__Global.FreeAndNil(ref obj);
            FServiceInformation = (TElTSLTSPServiceInformation)obj;

            obj = FServiceHistory;
            SBUtils.__Global.FreeAndNil(ref obj);
            FServiceHistory = (TElTSLServiceHistory)obj;

            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            if (!(Source is TElTSLTSPService))
            {
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);

            FServiceInformation.Assign((Source as TElTSLTSPService).FServiceInformation);
            FServiceHistory.Assign((Source as TElTSLTSPService).FServiceHistory);
        }

        public override void Clear()
        {
            base.Clear();

            FServiceInformation.Clear();
            FServiceHistory.Clear();
        }

        public override bool IsEmpty()
        {
            bool empty = FServiceInformation.IsEmpty() && FServiceHistory.IsEmpty();
            return empty;
        }

        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            // A missing ServiceInformation or ServiceHistory child leaves that part as the base
            // call cleared it.
            base.LoadFromXML(Element, ATSLVersion);

            TElXMLDOMElement el;
            string loc = __Global.GetTSLNamespaceURI(ATSLVersion);

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceInformation", loc);
            if (el != null)
            {
                FServiceInformation.LoadFromXML(el, ATSLVersion);
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "ServiceHistory", loc);
            if (el != null)
            {
                FServiceHistory.LoadFromXML(el, ATSLVersion);
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            var result = base.SaveToXML(Document, Formatter);

            FServiceInformation.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, FServiceInformation, Document);
            // Service information is always written, but the history only when it holds something,
            // so a service without history produces no ServiceHistory element.
            if (!FServiceHistory.IsEmpty())
            {
                FServiceHistory.FTSLVersion = FTSLVersion;
                TElXMLCustomFormatter.AppendElement(Formatter, result, FServiceHistory, Document);
            }

            return result;
        }

        public TElTSLTSPServiceInformation ServiceInformation
        {
            get
            {
                return FServiceInformation;
            }
        }
        public TElTSLServiceHistory ServiceHistory
        {
            get
            {
                return FServiceHistory;
            }
        }

		public override TElTSLNode.MetaClass GetMetaClass() => TElTSLTSPService.MetaClass.Instance;
        new public class MetaClass : TElTSLNode.MetaClass
        {
            public static readonly TElTSLTSPService.MetaClass Instance = new MetaClass();

            protected MetaClass() : base() { }

            public override System.Type ActualType() => typeof(TElTSLTSPService);
            public new object @new() => new TElTSLTSPService();
            public override object @new(string AXMLName) => new TElTSLTSPService(AXMLName);
        }
    }
}
