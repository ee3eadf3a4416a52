/*
 * Represents a trust service provider node made of two children: provider information and the
 * provider's services. Loading, saving, copying and clearing each run the base node's step first
 * and then handle both children in the same order. A loaded node holds whichever of the two child
 * elements were found, while a saved node always writes both.
 */
using System;

using SBXMLCore;
using SBUtils;
using SBXMLDefs;
using SBXMLUtils;

namespace SBTrustedListCore
{
    public class TElTSLTSPType : TElTSLNode
    {
        /// <summary>
        /// Both children are created by the constructor and freed by Destroy.
        /// </summary>
        protected internal TElTSLTSPInformation FTSPInformation;
        protected internal TElTSLTSPServices FTSPServices;

        public TElTSLTSPType()
            : this("TrustServiceProvider")
        {
        }

        public TElTSLTSPType(string AXMLName)
            : base(AXMLName)
        {
            FTSPInformation = new TElTSLTSPInformation();
            FTSPServices = new TElTSLTSPServices();
        }

        public override void Destroy()
        {
            object obj;

            obj = FTSPInformation;
            SBUtils.__Global.FreeAndNil(ref obj);
            FTSPInformation = (TElTSLTSPInformation)obj;

            obj = FTSPServices;
            SBUtils.__Global.FreeAndNil(ref obj);
            FTSPServices = (TElTSLTSPServices)obj;

            base.Destroy();
        }

        public override void Assign(TElTSLNode Source)
        {
            if (!(Source is TElTSLTSPType))
            {
                // The type is checked before the base copy, so a wrong source throws with nothing
                // changed.
                throw new EElTSLError(741381, "Invalid type cast");
            }

            base.Assign(Source);

            // Both children are filled in place through their own Assign rather than by sharing
            // the source's objects.
            FTSPInformation.Assign((Source as TElTSLTSPType).FTSPInformation);
            FTSPServices.Assign((Source as TElTSLTSPType).FTSPServices);
        }

        public override void Clear()
        {
            base.Clear();

            FTSPInformation.Clear();
            FTSPServices.Clear();
        }

        public override bool IsEmpty()
        {
            bool empty = FTSPInformation.IsEmpty() && FTSPServices.IsEmpty();
            return empty;
        }

        public override void LoadFromXML(TElXMLDOMElement Element, short ATSLVersion)
        {
            // The base call clears both children and validates the element, so a missing
            // TSPInformation or TSPServices element leaves that child cleared.
            base.LoadFromXML(Element, ATSLVersion);

            TElXMLDOMElement el;
            string loc = __Global.GetTSLNamespaceURI(ATSLVersion);

            el = SBXMLUtils.__Global.FindChildElement(Element, "TSPInformation", loc);
            if (el != null)
            {
                FTSPInformation.LoadFromXML(el, ATSLVersion);
            }

            el = SBXMLUtils.__Global.FindChildElement(Element, "TSPServices", loc);
            if (el != null)
            {
                FTSPServices.LoadFromXML(el, ATSLVersion);
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            var result = base.SaveToXML(Document, Formatter);

            // Both children are written even when empty, and each is first given this node's
            // version so that its element shares the namespace.
            FTSPInformation.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, FTSPInformation, Document);

            FTSPServices.FTSLVersion = FTSLVersion;
            TElXMLCustomFormatter.AppendElement(Formatter, result, FTSPServices, Document);

            return result;
        }

        public TElTSLTSPInformation TSPInformation
        {
            get
            {
                return FTSPInformation;
            }

            // Replaces the held information object. Destroy frees whatever object is held at that
            // time, so an object set here becomes owned by this node.
            set
            {
                FTSPInformation = value;
            }
        }
        public TElTSLTSPServices TSPServices
        {
            get
            {
                return FTSPServices;
            }
        }

		public override TElTSLNode.MetaClass GetMetaClass() => TElTSLTSPType.MetaClass.Instance;
        new public class MetaClass : TElTSLNode.MetaClass
        {
            public static readonly TElTSLTSPType.MetaClass Instance = new MetaClass();

            protected MetaClass() : base() { }

            public override System.Type ActualType() => typeof(TElTSLTSPType);
            public new object @new() => new TElTSLTSPType();
            public override object @new(string AXMLName) => new TElTSLTSPType(AXMLName);
        }
    }
}
