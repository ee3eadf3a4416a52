/*
 * Defines three trusted-list nodes that read and write XML fragments: a digital identity and two
 * lists that own their items, one of TSP services and one of service history instances. Each class
 * follows the node protocol inherited from TElTSLNode. Assign deep-copies from a node of the same
 * type. Clear resets a node so it can be used again, and Destroy frees everything it owns.
 * LoadFromXML fills fields from child elements, and SaveToXML builds an element using the
 * namespace of FTSLVersion. The identity keeps raw certificate bytes next to a parsed certificate,
 * which it re-parses lazily whenever the bytes change.
 */
using System;

using SBUtils;

using SBStrUtils;

namespace SBTrustedListCore
{
    /// <summary>
    /// Holds one digital identity: certificate bytes, subject name, key value, subject key
    /// identifier and an Other extension. Each part is saved only when it is non-empty.
    /// </summary>
    public class TElTSLDigitalIdentity : TElTSLNode
    {
        /// <summary>
        /// Raw certificate bytes. They are written out as base64, and FX509Certificate is parsed
        /// from them.
        /// </summary>
        protected internal byte[] FX509CertificateData;

        /// <summary>
        /// Parsed form of FX509CertificateData, created on first read. It is out of date while
        /// FX509CertificateDataUpdated is true.
        /// </summary>
        protected internal SBX509.TElX509Certificate FX509Certificate;

        protected internal string FX509SubjectName;

        /// <summary>
        /// Key value read from or written as a KeyValue element found with the signature-namespace
        /// helper. This node frees it only while FOwnKeyValue is true.
        /// </summary>
        protected internal SBXMLSec.TElXMLKeyInfoData FKeyValue;

        /// <summary>
        /// Subject key identifier bytes, saved base64-encoded in an X509SKI element.
        /// </summary>
        protected internal byte[] FX509SKI;

        /// <summary>
        /// Created in the constructor and kept until Destroy, so the other methods use it without a
        /// null check.
        /// </summary>
        protected internal TElTSLAnyType FOther;

        /// <summary>
        /// True when the bytes changed after FX509Certificate was last loaded, so the next read of
        /// X509Certificate parses them again.
        /// </summary>
        protected internal bool FX509CertificateDataUpdated;

        /// <summary>
        /// Set by LoadFromXML when it creates the key value. Assign and SetKeyValue leave the key
        /// value unowned, so the source or the caller keeps responsibility for freeing it.
        /// </summary>
        protected internal bool FOwnKeyValue;

        /// <summary>
        /// Returns null whenever no bytes are held, even if a parsed object is still cached.
        /// Otherwise it creates the cache on first use and reloads it when the flag is set. So
        /// assigning X509CertificateData and then reading X509Certificate gives the new
        /// certificate.
        /// </summary>
        protected internal SBX509.TElX509Certificate GetX509Certificate()
        {
            SBX509.TElX509Certificate result;
            if (SBUtils.__Global.GetLength( FX509CertificateData) == 0)
            {
                result = null;
                return result;
            }

            if (FX509Certificate == null)
            {
                FX509Certificate = new SBX509.TElX509Certificate(null);
                // A new cache object has never been loaded, so this forces the load below.
                FX509CertificateDataUpdated = true;
            }
            
            if (FX509CertificateDataUpdated)
            {
                FX509Certificate.LoadFromBuffer(
                    FX509CertificateData,
                    0,
                    SBUtils.__Global.GetLength( FX509CertificateData));

                // The flag is cleared only after LoadFromBuffer returns. If parsing throws, the
                // flag stays set and the next read tries again.
                FX509CertificateDataUpdated = false;
            }

            result = FX509Certificate;

            return result;
        }

        /// <summary>
        /// Keeps the cached object and the byte field in step, so no re-parse is needed after a
        /// non-null assignment.
        /// </summary>
        protected internal void SetX509Certificate(SBX509.TElX509Certificate Value)
        {
            if (Value == null)
            {
                object tmpObj = FX509Certificate;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FX509Certificate = (SBX509.TElX509Certificate) tmpObj;
                return;
            }

            if (FX509Certificate == null)
                FX509Certificate = new SBX509.TElX509Certificate(null);
            
            // Clones into this node's own object, so the caller keeps ownership of Value.
            Value.Clone(FX509Certificate, false);

            // Copies CertificateSize bytes of the certificate's binary into a buffer sized to
            // match.
            SBUtils.__Global.SetLength(ref FX509CertificateData, Value.CertificateSize);
            SBUtils.__Global.SBMove(Value.CertificateBinary, 0, FX509CertificateData, 0, Value.CertificateSize);

            FX509CertificateDataUpdated = false;
        }

        protected internal void SetX509CertificateData(byte[] Value)
        {
            FX509CertificateData = SBUtils.__Global.CloneArray( Value);
            FX509CertificateDataUpdated = true;
        }

        /// <summary>
        /// Assigning the same reference returns early, which avoids freeing the object that is
        /// being set. A previously owned value is freed. The new value is always left unowned.
        /// </summary>
        protected internal void SetKeyValue(SBXMLSec.TElXMLKeyInfoData Value)
        {
            if (FKeyValue == Value)
                return;

            if (FOwnKeyValue)
            {
                object tmpObj = FKeyValue;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FKeyValue = (SBXMLSec.TElXMLKeyInfoData) tmpObj;
                FOwnKeyValue = false;
            }

            FKeyValue = Value;
        }

        public TElTSLDigitalIdentity() :
            this("DigitalId")
        {
        }

        /// <summary>
        /// All data fields start empty and FKeyValue starts null. Other is created under the
        /// element name "Other".
        /// </summary>
        public TElTSLDigitalIdentity(string AXMLName) :
            base( AXMLName)
        {
            FX509CertificateData = SBUtils.__Global.EmptyArray( );
            FX509Certificate = null;
            FX509CertificateDataUpdated = false;
            FX509SubjectName = SBStrUtils.__Global.EmptyString;
            FKeyValue = null;
            FOwnKeyValue = false;
            FX509SKI = SBUtils.__Global.EmptyArray( );
            FOther = new TElTSLAnyType("Other");
        }

        /// <summary>
        /// Frees the cached certificate and the Other node. The key value is freed only if owned;
        /// otherwise the reference is just dropped.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FX509CertificateData);
            object tmpObj = FX509Certificate;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FX509Certificate = (SBX509.TElX509Certificate) tmpObj;
            SBUtils.__Global.ReleaseArray(ref FX509SKI);
            SBUtils.__Global.ReleaseString(ref FX509SubjectName);
            if (FOwnKeyValue)
            {
                tmpObj = FKeyValue;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FKeyValue = (SBXMLSec.TElXMLKeyInfoData) tmpObj;
            }
            else
                FKeyValue = null;

            tmpObj = FOther;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FOther = (TElTSLAnyType) tmpObj;
            base.Destroy();
        }

        /// <summary>
        /// Throws EElTSLError for any other node type. The bytes are copied and marked updated, so
        /// this node parses its own certificate when first read instead of sharing the source's
        /// object. The key value reference is shared and marked unowned, so the source still frees
        /// it.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            if (!(Source is TElTSLDigitalIdentity))
                throw new EElTSLError(741381,"Invalid type cast");
            
            base.Assign(Source);
            
            FX509CertificateData = SBUtils.__Global.CloneArray( ((TElTSLDigitalIdentity) (Source)).FX509CertificateData);
            FX509CertificateDataUpdated = true;
            
            FX509SubjectName = ((TElTSLDigitalIdentity) (Source)).FX509SubjectName;
            
            FKeyValue = ((TElTSLDigitalIdentity) (Source)).FKeyValue;
            FOwnKeyValue = false;
            
            FX509SKI = SBUtils.__Global.CloneArray( ((TElTSLDigitalIdentity) (Source)).FX509SKI);
            FOther.Assign(((TElTSLDigitalIdentity) (Source)).FOther);
        }

        /// <summary>
        /// Like Destroy, but the node stays usable: Other is cleared rather than freed, and the
        /// ownership flag is reset.
        /// </summary>
        public override void Clear()
        {
            SBUtils.__Global.ReleaseArray(ref FX509CertificateData);
            object tmpObj = FX509Certificate;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FX509Certificate = (SBX509.TElX509Certificate) tmpObj;
            // With no bytes there is nothing to reload.
            FX509CertificateDataUpdated = false;
            SBUtils.__Global.ReleaseArray(ref FX509SKI);
            SBUtils.__Global.ReleaseString(ref FX509SubjectName);
            if (FOwnKeyValue)
            {
                tmpObj = FKeyValue;
                SBUtils.__Global.FreeAndNil(ref tmpObj);
                FKeyValue = (SBXMLSec.TElXMLKeyInfoData) tmpObj;
                FOwnKeyValue = false;
            }
            else
                FKeyValue = null;

            FOther.Clear();
        }

        /// <summary>
        /// True only when all five saved parts are empty. The parsed cache is not checked, because
        /// it is derived from the bytes.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = (SBUtils.__Global.GetLength( FX509CertificateData) == 0) && 
                (SBUtils.__Global.GetLength( FX509SKI) == 0) && 
                (SBStrUtils.__Global.GetLength( FX509SubjectName) == 0) && 
                (FKeyValue == null) && 
                 FOther.IsEmpty();
            return result;
        }

        /// <summary>
        /// Each child is looked up by name in the namespace for ATSLVersion, except KeyValue, which
        /// goes through the signature-namespace helper. A missing child leaves its field unchanged,
        /// so loading into a node that was not cleared merges the two.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
        {
            base.LoadFromXML(Element, ATSLVersion);
            SBXMLCore.TElXMLDOMElement p;
            
            string namespaceURI = SBTrustedListCore.__Global.GetTSLNamespaceURI( ATSLVersion);
            p = SBXMLUtils.__Global.FindChildElement(Element, "X509Certificate", namespaceURI);
            if (p != null)
            {
                FX509CertificateData = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(p));
                // The new bytes invalidate any parsed certificate.
                FX509CertificateDataUpdated = true;
            }
            
            p = SBXMLUtils.__Global.FindChildElement(Element, "X509SubjectName", namespaceURI);
            if (p != null)
                FX509SubjectName = SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.GetStrictTextFromXMLElement(p));
            
            p = SBXMLSec.__Global.FindChildElementSig(Element, "KeyValue");
            if (p != null)
            {
                FKeyValue = SBXMLSec.__Global.LoadKeyValueFromXML(p);
                // Ownership is taken only when the loader returned an object.
                if (FKeyValue != null)
                    FOwnKeyValue = true;
            }
            
            p = SBXMLUtils.__Global.FindChildElement(Element, "X509SKI", namespaceURI);
            if (p != null)
                FX509SKI = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(p));
            
            p = SBXMLUtils.__Global.FindChildElement(Element, "Other", namespaceURI);
            if (p != null)
                FOther.LoadFromXML(p, ATSLVersion);
        }

        /// <summary>
        /// Appends children in a fixed order: X509Certificate, X509SubjectName, KeyValue, X509SKI,
        /// Other. Each is written only when non-empty. Binary fields are written as base64 in CDATA
        /// and the subject name as text. The namespace comes from FTSLVersion, which the list
        /// classes in this file set on their items before saving them.
        /// </summary>
        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            string tmpData = "";
            SBXMLCore.TElXMLDOMElement Child;
            SBXMLCore.TElXMLDOMNode ChildBase;
            string tmpString;
            SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);

            tmpString = SBTrustedListCore.__Global.GetTSLNamespaceURI( FTSLVersion);
            if (SBUtils.__Global.GetLength( FX509CertificateData) > 0)
            {
                Child = Document.CreateElementNS(tmpString, "X509Certificate");
                tmpData = SBXMLUtils.__Global.ConvertToBase64String(FX509CertificateData);
                SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(
                    Formatter, result, Child, tmpData, SBXMLCore.__Global.fetCData);
            }
            
            if (SBStrUtils.__Global.GetLength( FX509SubjectName) > 0)
            {
                Child = Document.CreateElementNS(tmpString, "X509SubjectName");
                tmpData = SBXMLUtils.__Global.StringToXMLString(FX509SubjectName);
                SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(
                    Formatter, result, Child, tmpData, SBXMLCore.__Global.fetText);
            }
            
            if (FKeyValue != null)
            {
                // The formatter is given result as context for the helper call and is restored
                // afterwards by Pop.
                SBXMLCore.TElXMLCustomFormatter.Push(Formatter, result);
                ChildBase = SBXMLSec.__Global.SaveKeyItemToXML(FKeyValue, Document, Formatter);
                SBXMLCore.TElXMLCustomFormatter.Pop(Formatter);
                if (ChildBase != null)
                {
                    // The formatter appends the node only when a formatter exists and the node is
                    // an element. Otherwise, for example with no formatter, the node is attached
                    // with plain AppendChild.
                    if ((Formatter != null) && (ChildBase is SBXMLCore.TElXMLDOMElement))
                        SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, result, (SBXMLCore.TElXMLDOMElement)ChildBase);
                    else
                        result.AppendChild(ChildBase);
                }
            }
            
            if (SBUtils.__Global.GetLength( FX509SKI) > 0)
            {
                Child = Document.CreateElementNS(tmpString, "X509SKI");
                tmpData = SBXMLUtils.__Global.ConvertToBase64String(FX509SKI);
                SBXMLCore.TElXMLCustomFormatter.AppendElementWithText(
                    Formatter, result, Child, tmpData, SBXMLCore.__Global.fetCData);
            }
            
            if (!FOther.IsEmpty())
            {
                // Copies the version down so Other is written in the same namespace as its parent.
                FOther.FTSLVersion = FTSLVersion;
                SBXMLCore.TElXMLCustomFormatter.AppendElement(
                    Formatter, result, FOther, Document);
            }

            return result;
        }

        /// <summary>
        /// Returns false when no bytes are held. Otherwise it reads the property, which may parse
        /// the bytes, and compares with Equals. Any exception, including a parse failure, also
        /// gives false.
        /// </summary>
        public bool IsMatch(SBX509.TElX509Certificate Cert)
        {
            bool result;

            if (SBUtils.__Global.GetLength( FX509CertificateData) > 0)
            {
                try
                {
                    SBX509.TElX509Certificate tmpCert = this.X509Certificate;
                    if ( (tmpCert != null) && tmpCert.Equals(Cert) )
					{
						result = true;
						return result;
					}
                }
                catch (Exception)
                {
                }
            }
            result = false;
            return result;
        }

        /// <summary>
        /// True only when this identity's certificate is judged the issuer of SubjectCert and
        /// SubjectCert validates against it. Because of short-circuit evaluation, ValidateWithCA
        /// runs only after the issuer check passes. Exceptions give false.
        /// </summary>
        public bool IsIssued(SBX509.TElX509Certificate SubjectCert)
        {
            bool result;

            if (SBUtils.__Global.GetLength( FX509CertificateData) > 0)
            {
                try
                {
                    SBX509.TElX509Certificate tmpCert = this.X509Certificate;
                    if ( (tmpCert != null) &&
                        SBCustomCertStorage.__Global.IsIssuerCertificate(SubjectCert, tmpCert, true) &&
                        SubjectCert.ValidateWithCA(tmpCert) )
					{
						result = true;
						return result;
					}
                }
                catch (Exception)
                {
                }
            }
            result = false;
            return result;
        }
        /// <summary>
        /// The getter returns the stored array itself, while the setter stores a copy and marks it
        /// for re-parsing.
        /// </summary>
        public byte[] X509CertificateData
        {
            get
            {
                return FX509CertificateData;
            }
            set
            {
                SetX509CertificateData(value);
            }
        }
        public SBX509.TElX509Certificate X509Certificate
        {
            get
            {
                return GetX509Certificate();
            }
            set
            {
                SetX509Certificate(value);
            }
        }
        public string X509SubjectName
        {
            get
            {
                return FX509SubjectName;
            }
            set
            {
                FX509SubjectName = value;
            }
        }
        public SBXMLSec.TElXMLKeyInfoData KeyValue
        {
            get
            {
                return FKeyValue;
            }
            set
            {
                SetKeyValue(value);
            }
        }
        /// <summary>
        /// Setting this to true hands the current key value to this node, so Clear, Destroy and
        /// SetKeyValue will free it.
        /// </summary>
        public bool OwnKeyValue
        {
            get
            {
                return FOwnKeyValue;
            }
            set
            {
                FOwnKeyValue = value;
            }
        }
        /// <summary>
        /// Unlike X509CertificateData, the setter stores the caller's array reference without
        /// copying it.
        /// </summary>
        public byte[] X509SKI
        {
            get
            {
                return FX509SKI;
            }
            set
            {
                FX509SKI = value;
            }
        }
        /// <summary>
        /// Read-only: the Other node lives and dies with this node.
        /// </summary>
        public TElTSLAnyType Other
        {
            get
            {
                return FOther;
            }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Singleton: the protected constructor leaves Instance as the only object.
        /// </summary>
        new public class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance = new MetaClass();
        
            protected MetaClass() {}

            public override System.Type ActualType() {
                return typeof(TElTSLDigitalIdentity);
            }

            /// <summary>
            /// Declared with new rather than override, so this version runs only when called
            /// through this MetaClass type. A call through a TElTSLNode.MetaClass reference runs
            /// the base version.
            /// </summary>
            new public object @new() {
                return new TElTSLDigitalIdentity();
            }

            public override object @new(string AXMLName) {
                return new TElTSLDigitalIdentity(AXMLName);
            }

        }
    }
    
    /// <summary>
    /// A list of TElTSLTSPService items, each loaded from and saved as a TSPService child element.
    /// The list frees its items on Delete, Clear, Assign and Destroy.
    /// </summary>
    public class TElTSLTSPServices : TElTSLNode
    {
        protected internal SBLists.ArrayList FServices;

        /// <summary>
        /// Frees every item and nulls its slot before emptying the list.
        /// </summary>
        protected internal void ClearServices()
        {
            for (int i = 0; i <= (FServices.Count - 1); i++)
            {
                ((TElTSLTSPService)FServices[i]).Free();
                FServices[i] = null;
            }

            FServices.Clear();
        }

        protected internal int GetCount()
        {
            int result = FServices.Count;
            return result;
        }

        /// <summary>
        /// Valid indexes are 0 to Count-1. For example, with Count 3, index 3 throws EElTSLError
        /// with the index in the message.
        /// </summary>
        protected internal TElTSLTSPService GetTSPService(int Index)
        {
            TElTSLTSPService result;
            if ((Index >= 0) && (Index < Count))
            {
                result = (TElTSLTSPService)FServices[Index];
            }
            else
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            
            return result;
        }

        public TElTSLTSPServices()
            :
            this("TSPServices")
        {
        }

        public TElTSLTSPServices(string AXMLName)
            :
            base(AXMLName)
        {
            FServices = new SBLists.ArrayList();
        }

        /// <summary>
        /// Items are freed before the list that holds them.
        /// </summary>
        public override void Destroy()
        {
            ClearServices();
            object tmpObj = FServices;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FServices = (SBLists.ArrayList) tmpObj;
            base.Destroy();
        }

        /// <summary>
        /// Runs base.Assign first, then frees this node's items and adds a new copy of each source
        /// item, so the two lists share no objects.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            TElTSLTSPService NewService;
            if (!(Source is TElTSLTSPServices))
                throw new EElTSLError(741381,"Invalid type cast");
            
            base.Assign(Source);
            ClearServices();

            TElTSLTSPServices tmpSource = ((TElTSLTSPServices) (Source));
            for (int i = 0; i <= (tmpSource.Count - 1); i++)
            {
                NewService = new TElTSLTSPService();
                NewService.Assign(tmpSource[i]);
                FServices.Add(NewService);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearServices();
        }

        /// <summary>
        /// Looks only at the item count, not at any state held by the base class.
        /// </summary>
        public override bool IsEmpty()
        {
            bool result = FServices.Count == 0;
            return result;
        }

        /// <summary>
        /// Appends a new default service and returns its index, which the caller can use with the
        /// indexer to fill it in.
        /// </summary>
        public int Add()
        {
            int result = FServices.Add(new TElTSLTSPService());
            return result;
        }
    
        /// <summary>
        /// A null service returns -1 and adds nothing. Otherwise the item is renamed TSPService so
        /// it saves under that element. The list then owns it, and it is freed by Delete or Clear.
        /// </summary>
        public int Add(TElTSLTSPService Service)
        {
            int result;
            if (Service == null)
            {
                result = -1;
                return result;
            }
    
            Service.FXMLName = "TSPService";
            result = FServices.Add(Service);

            return result;
        }
    
        /// <summary>
        /// Unlike Add, this keeps the item's existing XML name.
        /// </summary>
        public void Insert(int Index, TElTSLTSPService Service)
        {
            FServices.Insert(Index, Service);
        }

        /// <summary>
        /// Frees the item and removes it, so later items move down one index. An index outside 0 to
        /// Count-1 throws EElTSLError.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                ((TElTSLTSPService)FServices[Index]).Free();
                FServices.RemoveAt(Index);
            }
            else
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// Appends rather than replaces. One service is created for each element child whose local
        /// name is TSPService, in document order, and the namespace is not checked. If an item
        /// fails to load, that item is freed and the exception is rethrown, leaving the earlier
        /// items in the list.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
        {
            SBXMLCore.TElXMLDOMNode Child;
            TElTSLTSPService NewService;
            base.LoadFromXML(Element, ATSLVersion);
            for (Child = Element.FirstChild; Child != null; Child = Child.NextSibling)
            {
                if ((Child.NodeType == SBXMLCore.__Global.ntElement) && (Child.LocalName == "TSPService"))
                {
                    NewService = new TElTSLTSPService();

                    try
                    {
                        NewService.LoadFromXML((SBXMLCore.TElXMLDOMElement)Child, ATSLVersion);
                        FServices.Add(NewService);
                    }
                    catch (Exception)
                    {
                        object tmpObj = NewService;
                        SBUtils.__Global.FreeAndNil(ref tmpObj);

                        throw;
                    }
                }
            }
        }

        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            TElTSLTSPService Service;
            SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
            for (int i = 0; i <= (FServices.Count - 1); i++)
            {
                Service = (TElTSLTSPService)FServices[i];
                // Each item gets this node's version before it is saved, so all items use the same
                // namespace.
                Service.FTSLVersion = FTSLVersion;

                SBXMLCore.TElXMLCustomFormatter.AppendElement(
                    Formatter, result, Service, Document);
            }

            return result;
        }

        public int Count
        {
            get
            {
                return GetCount( );
            }
        }

        /// <summary>
        /// Read-only indexer, exposed under the name TSPServices to languages that use named
        /// indexers.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("TSPServices")]
        public TElTSLTSPService this[int Index]
        {
            get
            {
                return GetTSPService(Index);
            }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        new public class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance = new MetaClass();
        
            protected MetaClass() {}

            public override System.Type ActualType() {
                return typeof(TElTSLTSPServices);
            }

            new public object @new() {
                return new TElTSLTSPServices();
            }

            public override object @new(string AXMLName) {
                return new TElTSLTSPServices(AXMLName);
            }

        }
    }
    
    /// <summary>
    /// A list of TElTSLServiceHistoryInstance items, each loaded from and saved as a
    /// ServiceHistoryInstance child element. It follows the same ownership and error rules as
    /// TElTSLTSPServices.
    /// </summary>
    public class TElTSLServiceHistory : TElTSLNode
    {
        protected internal SBLists.ArrayList FInstances; // Of list of TElTSLServiceHistoryInstance

        /// <summary>
        /// Frees every instance and nulls its slot before emptying the list.
        /// </summary>
        protected internal void ClearInstances()
        {
            for (int i = 0; i <= (FInstances.Count - 1); i++)
            {
                ((TElTSLServiceHistoryInstance)FInstances[i]).Free();
                FInstances[i] = null;
            }

            FInstances.Clear();
        }

        protected internal int GetCount()
        {
            int result = FInstances.Count;
            return result;
        }

        /// <summary>
        /// Index must be 0 to Count-1; otherwise EElTSLError is thrown with the index.
        /// </summary>
        protected internal TElTSLServiceHistoryInstance GetServiceHistoryInstance(int Index)
        {
            TElTSLServiceHistoryInstance result;
            if ((Index >= 0) && (Index < Count))
            {
                result = (TElTSLServiceHistoryInstance)FInstances[Index];
            }
            else
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
            
            return result;
        }

        public TElTSLServiceHistory()
            :
            this("ServiceHistory")
        {
        }

        public TElTSLServiceHistory(string AXMLName)
            :
            base(AXMLName)
        {
            FInstances = new SBLists.ArrayList();
        }

        public override void Destroy()
        {
            ClearInstances();
            object tmpObj = FInstances;
            SBUtils.__Global.FreeAndNil(ref tmpObj);
            FInstances = (SBLists.ArrayList) tmpObj;
            base.Destroy();
        }

        /// <summary>
        /// Runs base.Assign first, then frees this node's instances and adds a new copy of each
        /// source instance.
        /// </summary>
        public override void Assign(TElTSLNode Source)
        {
            TElTSLServiceHistoryInstance SCInstance;
            if (!(Source is TElTSLServiceHistory))
                throw new EElTSLError(741381,"Invalid type cast");
            
            base.Assign(Source);
            ClearInstances();

            TElTSLServiceHistory tmpSource = ((TElTSLServiceHistory) (Source));
            for (int i = 0; i <= (tmpSource.Count - 1); i++)
            {
                SCInstance = new TElTSLServiceHistoryInstance();
                SCInstance.Assign(tmpSource[i]);
                FInstances.Add(SCInstance);
            }
        }

        public override void Clear()
        {
            base.Clear();
            ClearInstances();
        }

        public override bool IsEmpty()
        {
            bool result = FInstances.Count == 0;
            return result;
        }

        /// <summary>
        /// Appends a new default instance and returns its index.
        /// </summary>
        public int Add()
        {
            int result = FInstances.Add(new TElTSLServiceHistoryInstance());
            return result;
        }
    
        /// <summary>
        /// A null instance returns -1 and adds nothing. Otherwise the instance is renamed
        /// ServiceHistoryInstance and is owned by the list from then on.
        /// </summary>
        public int Add(TElTSLServiceHistoryInstance HistoryInst)
        {
            int result;

            if (HistoryInst == null)
            {
                result = -1;
                return result;
            }
    
            HistoryInst.FXMLName = "ServiceHistoryInstance";
            result = FInstances.Add(HistoryInst);

            return result;
        }
    
        /// <summary>
        /// Unlike TElTSLTSPServices.Insert, this also renames the instance so it saves under the
        /// expected element.
        /// </summary>
        public void Insert(int Index, TElTSLServiceHistoryInstance HistoryInst)
        {
            HistoryInst.FXMLName = "ServiceHistoryInstance";
            FInstances.Insert(Index,  HistoryInst);
        }

        /// <summary>
        /// Frees and removes the instance, so later instances move down one index.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index >= 0) && (Index < Count))
            {
                ((TElTSLServiceHistoryInstance)FInstances[Index]).Free();
                FInstances.RemoveAt(Index);
            }
            else
                throw new EElTSLError(741379, "Index out of bounds ({0}).", Index);
        }

        /// <summary>
        /// Appends one instance for each element child whose local name is ServiceHistoryInstance.
        /// If one fails to load, it is freed and the exception is rethrown, and the instances
        /// loaded before it stay in the list.
        /// </summary>
        public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
        {
            SBXMLCore.TElXMLDOMNode Child;
            TElTSLServiceHistoryInstance SCInst;
            base.LoadFromXML(Element, ATSLVersion);
            for (Child = Element.FirstChild; Child != null; Child = Child.NextSibling)
            {
                if ((Child.NodeType == SBXMLCore.__Global.ntElement) && (Child.LocalName == "ServiceHistoryInstance"))
                {
                    SCInst = new TElTSLServiceHistoryInstance();

                    try
                    {
                        SCInst.LoadFromXML((SBXMLCore.TElXMLDOMElement)Child, ATSLVersion);
                        FInstances.Add(SCInst);
                    }
                    catch (Exception)
                    {
                        object tmpObj = SCInst;
                        SBUtils.__Global.FreeAndNil(ref tmpObj);

                        throw;
                    }
                }
            }
        }

        public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
        {
            TElTSLServiceHistoryInstance SCInst;
            SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
            for (int i = 0; i <= (FInstances.Count - 1); i++)
            {
                SCInst = (TElTSLServiceHistoryInstance)FInstances[i];
                // Copies the version down so every instance is written in this node's namespace.
                SCInst.FTSLVersion = FTSLVersion;

                SBXMLCore.TElXMLCustomFormatter.AppendElement(
                    Formatter, result, SCInst, Document);
            }

            return result;
        }

        public int Count
        {
            get
            {
                return GetCount( );
            }
        }

        /// <summary>
        /// Read-only indexer, exposed under the name ServiceHistoryInstances.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("ServiceHistoryInstances")]
        public TElTSLServiceHistoryInstance this[int Index]
        {
            get
            {
                return GetServiceHistoryInstance(Index);
            }
        }

        public override TElTSLNode.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        new public class MetaClass : TElTSLNode.MetaClass
        {
            public readonly static MetaClass Instance = new MetaClass();
        
            protected MetaClass() {}

            public override System.Type ActualType() {
                return typeof(TElTSLServiceHistory);
            }

            new public object @new() {
                return new TElTSLServiceHistory();
            }

            public override object @new(string AXMLName) {
                return new TElTSLServiceHistory(AXMLName);
            }

        }
    }
}
