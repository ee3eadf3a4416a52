/*
 * Models several XAdES unsigned-property elements as objects that read from and write to an XML
 * DOM: an OCSP identifier, a list of OCSP references, a generic other-reference, the
 * CompleteRevocationRefs container, the CertificateValues container and an encapsulated CRL value.
 * Each element class fills its fields from a DOM element in LoadFromXML and rebuilds a DOM element
 * in SaveToXML through a formatter, whose Push and Pop calls come in pairs. The XAdES version
 * given at construction (FVersion) chooses between element layouts, and children created while
 * loading get the parent's version. TElXMLOCSPRefs owns its entries and frees them on Delete,
 * Clear and Destroy. Each element class exposes a singleton MetaClass that creates instances from
 * a version and an element name.
 */
using System;
using System.Collections;

using SBConstants;
using SBRDN;
using SBRelativeDN;
using SBStrUtils;
using SBUtils;
using SBXMLAdES;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEnc;
using SBXMLSec;
using SBXMLTransforms;
using SBXMLUtils;
using SBTypes;
using SBBaseClasses;
using SBLists;

namespace SBXMLAdES
{
    // 
    //  This component encapsulates OCSP identifier element. 
    // 
    public class TElXMLOCSPIdentifier : TElXMLAdESElement
    {
        //  ResponderID element value. 
        protected string FResponderID ;
        
        //  ProducedAt element value. Time in the ISO format. 
        protected string FProducedAt ;
        
        //  URI attribute value. 
        protected string FURI ;
        
        //  Type for ResponderID content. 
        protected short FResponderIDType ;

        /// <summary>
        /// Returns a new, empty identifier of this same class, built with the given version and the
        /// default "OCSPIdentifier" name; no field values are carried over.
        /// </summary>
        protected override TElXMLAdESElement CreateInstance(short AVersion) 
        {
            TElXMLAdESElement Result = new TElXMLOCSPIdentifier(AVersion);
            return Result;
        }

        /// <summary>
        /// Parses the stored ProducedAt text on every call with no caching, so the result always
        /// follows the string last loaded or assigned.
        /// </summary>
        protected System.DateTime GetProducedAtUTC()
        {
            System.DateTime Result = default(System.DateTime);
            Result = SBXMLUtils.__Global.XMLStringToDateTime(FProducedAt);
            return Result;
        }

        /// <summary>
        /// Keeps the time only in its XML text form, so ProducedAt and ProducedAtUTC always
        /// describe one stored value.
        /// </summary>
        protected void SetProducedAtUTC(System.DateTime Value)
        {
            FProducedAt = SBXMLUtils.__Global.DateTimeToXMLString(Value);
        }

        protected void SetResponderIDType(short Value)
        {
            // Versions 1 and 2 write ResponderID as bare text with no ByName or ByKey child, so a
            // type has nowhere to go; setting one there throws error 726279 and leaves the field
            // unchanged.
            if (FVersion == 1 || FVersion == 2)
            {
                throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
            } 
        
            // There is no range check: SaveToXML writes ByKey for 2 and ByName for any other
            // value, so 0 and 3 both come out as ByName.
            FResponderIDType = Value;
        }

        /// <summary>
        /// Uses the element name "OCSPIdentifier" and passes SupportedV141 as false.
        /// </summary>
        public TElXMLOCSPIdentifier(short AVersion) : this(AVersion, "OCSPIdentifier", false)
        {
        }

        public TElXMLOCSPIdentifier(short AVersion, string AName) : this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// Starts with empty strings and type 1, which LoadFromXML and SaveToXML treat as ByName.
        /// </summary>
        public TElXMLOCSPIdentifier(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FResponderID = SBXMLDefs.__Global.EmptyXMLString;
            FProducedAt = SBXMLDefs.__Global.EmptyXMLString;
            FURI = SBXMLDefs.__Global.EmptyXMLString;
            FResponderIDType = 1;
        }

        /// <summary>
        /// Releases the three strings before the base cleanup; FResponderIDType is a plain value
        /// and needs no release.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FResponderID);
            SBUtils.__Global.ReleaseString(ref FProducedAt);
            SBUtils.__Global.ReleaseString(ref FURI);
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }

        /// <summary>
        /// Lets the base class reset its own state first, then returns the fields to the values the
        /// constructor sets, including type 1.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FResponderID = SBXMLDefs.__Global.EmptyXMLString;
            FProducedAt = SBXMLDefs.__Global.EmptyXMLString;
            FURI = SBXMLDefs.__Global.EmptyXMLString;
            FResponderIDType = 1;
        }

        /// <summary>
        /// ResponderIDType is not consulted, so an identifier holding only type 2 still counts as
        /// empty; a null string counts the same as a zero-length one.
        /// </summary>
        public override bool IsEmpty()
        {
            bool Result = default(bool);
            Result = false;
            if (FResponderID == null || FResponderID.Length == 0)
            {
                if (FProducedAt == null || FProducedAt.Length == 0)
                {
                    if (FURI == null || FURI.Length == 0)
                    {
                        Result = true;
                    } 
                } 
            } 
        
            return Result;
        }

        /// <summary>
        /// Fields are filled without clearing them first. URI is always replaced by whatever the
        /// attribute indexer yields. ResponderID and ProducedAt keep their earlier values when
        /// their child elements are missing, so call Clear first for a fresh load.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            FURI = Element["URI"];
        
            TElXMLDOMElement OCSPResponderID = SBXMLSec.__Global.FindChildElementXAdES(Element, "ResponderID", FNamespaceURI);
            if (OCSPResponderID != null)
            {
                // In versions 1 and 2 the text of ResponderID itself is the value; later versions
                // nest it in a ByName or ByKey child.
                if (FVersion == 1 || FVersion == 2)
                {
                    FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(OCSPResponderID));
                }
                else
                {
                    TElXMLDOMElement OCSPResponderIDContent = SBXMLSec.__Global.FindChildElementXAdES(OCSPResponderID, "ByName", FNamespaceURI);
                    // The type is reset to 1 before the search, so a ByKey from an earlier load
                    // does not linger when this element holds ByName or neither child.
                    FResponderIDType = 1;
                    if (OCSPResponderIDContent != null)
                    {
                        FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(OCSPResponderIDContent));
                    }
                    else
                    {
                        // ByName wins when both children are present, because ByKey is searched
                        // only when ByName is absent.
                        OCSPResponderIDContent = SBXMLSec.__Global.FindChildElementXAdES(OCSPResponderID, "ByKey", FNamespaceURI);
                        if (OCSPResponderIDContent != null)
                        {
                            FResponderIDType = 2;
                            FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(OCSPResponderIDContent));
                        }
                        else
                        {
                            // When neither child is found, the whole ResponderID text is taken
                            // with the non-strict reader and the type stays 1, so SaveToXML later
                            // writes this value back under ByName.
                            FResponderID = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetTextFromXMLElement(OCSPResponderID));
                        }
                    }
                }
            }
        
        
            // The OCSPResponderID variable is reused here to hold the ProducedAt child.
            OCSPResponderID = SBXMLSec.__Global.FindChildElementXAdES(Element, "ProducedAt", FNamespaceURI);
        
            if (OCSPResponderID != null)
            {
                // The text is trimmed and stored unparsed; ProducedAtUTC converts it when read.
                FProducedAt = SBStrUtils.__Global.StringTrim(SBXMLUtils.__Global.GetStrictTextFromXMLElement(OCSPResponderID));
            } 
        }

        /// <summary>
        /// Builds on the base element and adds the URI attribute only when it is non-empty.
        /// ResponderID and ProducedAt are always emitted, even when their text is empty.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result = default(TElXMLDOMElement);
            TElXMLDOMElement E = default(TElXMLDOMElement);
            TElXMLDOMElement E2 = default(TElXMLDOMElement);
            Result = base.SaveToXML(Document, Formatter);
            if (FURI != null && FURI.Length > 0)
            {
                Result["URI"] = FURI;
            } 
        
            // Uses the same version split as LoadFromXML, so an identifier saved and reloaded
            // under one version keeps its layout.
            if (FVersion == 1 || FVersion == 2)
            {
                E = Document.CreateElementNS(FNamespaceURI, "ResponderID");
                TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, E, FResponderID, 0);
            }
            else
            {
                E = Document.CreateElementNS(FNamespaceURI, "ResponderID");
                // Push(Result) and the Pop below enclose the nested append of the ByName or ByKey
                // child into E, and E itself is appended to Result only after Pop; keep the two
                // calls paired.
                TElXMLCustomFormatter.Push(Formatter, Result);
                // For example, type 2 with ResponderID "abc=" yields ResponderID containing ByKey
                // with text "abc=", while type 1 yields ResponderID containing ByName.
                if (FResponderIDType == 2)
                {
                    E2 = Document.CreateElementNS(FNamespaceURI, "ByKey");
                }
                else
                {
                    E2 = Document.CreateElementNS(FNamespaceURI, "ByName");
                } 
        
                TElXMLCustomFormatter.AppendElementWithText(Formatter, E, E2, FResponderID, 0);
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            }
        
        
            E = Document.CreateElementNS(FNamespaceURI, "ProducedAt");
            TElXMLCustomFormatter.AppendElementWithText(Formatter, Result, E, FProducedAt, 0);
            return Result;
        }

        // 
        //  Contains ResponderID element value. 
        // 
        public string ResponderID
        {
            get
            {
                return FResponderID;
            }
            
            set
            {
                // Stored as given with no check against version or type; after version 2 the text
                // goes under ByName or ByKey as ResponderIDType says.
                FResponderID = value;
            }
        }

        // 
        //  Contains ProducedAt element value. Time in the ISO format. 
        // 
        public string ProducedAt
        {
            get
            {
                return FProducedAt;
            }
            
            set
            {
                // Not validated here; the text is parsed only when ProducedAtUTC is read.
                FProducedAt = value;
            }
        }

        // 
        //  Contains ProducedAt element value in UTC format. 
        // 
        public System.DateTime ProducedAtUTC
        {
            get
            {
                return GetProducedAtUTC();
            }
            
            set
            {
                SetProducedAtUTC(value);
            }
        }

        // 
        //  Contains URI attribute value. 
        // 
        public string URI
        {
            get
            {
                return FURI;
            }
            
            set
            {
                // SaveToXML writes this as the URI attribute only when it is non-empty.
                FURI = value;
            }
        }

        // 
        //  Contains type for ResponderID content. 
        // 
        public short ResponderIDType
        {
            get
            {
                return FResponderIDType;
            }
            
            set
            {
                // Goes through SetResponderIDType, which throws for versions 1 and 2.
                SetResponderIDType(value);
            }
        }

        /// <summary>
        /// Returns the shared MetaClass singleton, through which callers can create further
        /// instances of this exact class.
        /// </summary>
        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElXMLOCSPIdentifier);
            }
            
            /// <summary>
            /// The new modifier hides a base member of the same signature instead of overriding it,
            /// so this version runs only through a reference typed as this MetaClass; the
            /// three-argument overload is the overriding one.
            /// </summary>
            public new object @new(short AVersion)
            {
                return new TElXMLOCSPIdentifier(AVersion);
            }
            
            public object @new(short AVersion, string AName)
            {
                return new TElXMLOCSPIdentifier(AVersion, AName);
            }
            
            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLOCSPIdentifier(AVersion, AName, SupportedV141);
            }
        }

    }


    // 
    //  This component contains a collection of <see cref="SBXMLAdES.TElXMLOCSPRef"></see> objects. 
    // 
    public class TElXMLOCSPRefs : SBBaseClasses.TSBDisposableBase
    {
        // 
        //  Internal list of OCSPRef objects. 
        // 
        protected SBLists.ArrayList FOCSPRefs ;

        // 
        //  Contains the number of OCSPRefs in the collection. 
        // 
        protected int GetCount()
        {
            int Result = default(int);
            Result = FOCSPRefs.Count;
            return Result;
        }

        // 
        //  Returns the OCSP Ref with the specified number from the collection. 
        // 
        protected TElXMLOCSPRef GetOCSPRef(int Index)
        {
            TElXMLOCSPRef Result = default(TElXMLOCSPRef);
            // Valid indexes run from 0 to Count-1; anything else throws error 724995 with the
            // index in the message, for example index 3 in a list of 3 entries.
            if (Index >= 0 && Index < Count)
            {
                // The as cast yields null, not an exception, for a slot holding another object
                // type.
                Result = FOCSPRefs[Index] as TElXMLOCSPRef;
            }
            else
            {
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            } 
        
            return Result;
        }

        public TElXMLOCSPRefs() 
        {
            FOCSPRefs = new SBLists.ArrayList();
        
        }


        /// <summary>
        /// Clear runs first so every entry is freed before the list itself. FreeAndNil takes an
        /// object by ref, which is why a temporary is used and the cast writes the nulled value
        /// back into the typed field.
        /// </summary>
        public override void Destroy()
        {
            object iFOCSPRefs;
            Clear();
            iFOCSPRefs = FOCSPRefs;
            SBUtils.__Global.FreeAndNil(ref iFOCSPRefs);
            FOCSPRefs = (SBLists.ArrayList)iFOCSPRefs;
            base.Destroy();
        }

        // 
        //  Add OCSP reference with specified parameters. 
        // 
        //  
        //  OCSPResponse - the OCSP response received (as the TElOCSPResponse object)
        //  ByKey - a Boolean flag. If this parameter is set to true 
        //  the key hash from the OCSP response encapsulated in the object will be used instead of the subject DN. 
        //  AXAdESVersion - the version of XAdES to compile with. 
        //  
        //  New OCSP Ref object index in the collection. 
        public int AddOCSP(SBOCSPClient.TElOCSPResponse OCSPResponse, bool ByKey, short AXAdESVersion)
        {
            int Result = default(int);
            // Delegates with the fixed digest method code 1.
            Result = AddOCSP(OCSPResponse, ByKey, (short)1, AXAdESVersion);
            return Result;
        }

        // 
        //  Add OCSP reference with specified parameters. 
        // 
        //  
        //  OCSPResponse - the OCSP response received (as the TElOCSPResponse object).
        //  ByKey - a Boolean flag. If this parameter is set to true 
        //  the key hash from the OCSP response encapsulated in the object will be used instead of the subject DN. 
        //  DigestMethod - the identifier of the hashing algorithm being used to hash the OCSP response. 
        //  AXAdESVersion - the version of XAdES to compile with. 
        //  
        //  New OCSP Ref object index in the collection. 
        public int AddOCSP(SBOCSPClient.TElOCSPResponse OCSPResponse, bool ByKey, short DigestMethod, short AXAdESVersion)
        {
            int Result = default(int);
            byte[] Buf = default(byte[]);
            int Length = default(int);
            TElXMLOCSPRef OCSPRef = default(TElXMLOCSPRef);
            // A null response gives the result -1, and nothing is added.
            Result = -1;
            if (OCSPResponse == null)
            {
                return Result;
            } 
        
            try
            {
                Length = 0;
                // The first Save, made with Length 0, supplies the size in Length. The buffer is
                // sized to it, the second Save fills it, and the array is then cut to the final
                // Length.
                OCSPResponse.Save(ref Buf, 0, ref Length);
                SBUtils.__Global.SetLength(ref Buf, Length);
            
                OCSPResponse.Save(ref Buf, 0, ref Length);
                SBUtils.__Global.SetLength(ref Buf, Length);
            
                OCSPRef = new TElXMLOCSPRef(AXAdESVersion);
            
                // The algorithm URI and the digest value both come from the same DigestMethod
                // code, so they always name the same algorithm.
                OCSPRef.DigestAlgAndValue.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
            
                // The digest covers all of the saved response bytes held in Buf.
                OCSPRef.DigestAlgAndValue.DigestValue = SBXMLSec.__Global.CalculateDigest(Buf, DigestMethod);
            
                // The response time is stored through ProducedAtUTC, which keeps it in XML text
                // form.
                OCSPRef.OCSPIdentifier.ProducedAtUTC = OCSPResponse.ProducedAt;
            
                // A null key hash is treated as length 0 in both tests below.
                byte[] KeyHash = OCSPResponse.ResponderID.SHA1KeyHash;
                int KeyHashLength = KeyHash != null ? KeyHash.Length : 0;
                // The name is used when it is present, unless ByKey asks for the key and a key
                // hash exists. For example, with ByKey true, a 20-byte key hash and a non-empty
                // name, this test fails and the key branch runs; with ByKey true and no key hash,
                // the name is used.
                if (OCSPResponse.ResponderID.Name.Count > 0 && (!ByKey || (KeyHashLength == 0)))
                {
                    OCSPRef.OCSPIdentifier.ResponderID = SBXMLSec.__Global.FormatRDN(OCSPResponse.ResponderID.Name);
                    // ResponderIDType is set only for versions other than 1 and 2, because its
                    // setter throws for those.
                    if (AXAdESVersion != 1 && AXAdESVersion != 2)
                    {
                        OCSPRef.OCSPIdentifier.ResponderIDType = 1;
                    } 
                }
                else if (KeyHashLength > 0 && 
                    (ByKey || OCSPResponse.ResponderID.Name.Count == 0))
                {
                    // The key hash is written as Base64 text. When both the name and the key hash
                    // are empty, neither branch runs and the reference is still added with an
                    // empty ResponderID.
                    OCSPRef.OCSPIdentifier.ResponderID = SBXMLUtils.__Global.ConvertToBase64String(OCSPResponse.ResponderID.SHA1KeyHash);
                    if (AXAdESVersion != 1 && AXAdESVersion != 2)
                    {
                        OCSPRef.OCSPIdentifier.ResponderIDType = 2;
                    } 
                } 
        
                // The index of the new entry, taken from Add.
                Result = Add(OCSPRef);
            }
            finally
            {
                // Runs whether or not saving or hashing throws, so the serialized bytes are
                // released on every path.
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        
            return Result;
        }

        // 
        //  Add OCSP Ref. 
        // 
        //  OCSPRef - an OCSP reference to be added. 
        //  New OCSP Ref object index in the collection, -1 if OCSPRef is nil. 
        public int Add(TElXMLOCSPRef AOCSPRef)
        {
            // A null entry is rejected with -1 and not stored. Otherwise the list index is
            // returned, and the collection now owns the entry, which Delete, Clear and Destroy
            // free.
            int Result = default(int);
            if (AOCSPRef != null)
            {
                Result = FOCSPRefs.Add(AOCSPRef);
            }
            else
            {
                Result = -1;
            } 
        
            return Result;
        }

        // 
        //  Inserts an <see cref="SBXMLAdES.TElXMLOCSPRef"></see> object at the given position in the collection. 
        // 
        //  
        //  Index - the index at which to insert the item. 
        //  AOCSPRef - an <see cref="SBXMLAdES.TElXMLOCSPRef"></see> object to be inserted to the collection. 
        //  
        public void Insert(int Index, TElXMLOCSPRef AOCSPRef)
        {
            // No range or null check is made here; index bounds are left to the list.
            FOCSPRefs.Insert(Index, AOCSPRef);
        }

        // 
        //  Removes an OCSP Ref with the specified number from the collection. 
        // 
        public void Delete(int Index)
        {
            // The entry is freed before it is removed, so callers must not keep using a reference
            // obtained from the indexer. Out-of-range indexes throw error 724995, as the indexer
            // does.
            if (Index >= 0 && Index < Count)
            {
                (FOCSPRefs[Index] as TElXMLOCSPRef).Free();
                FOCSPRefs.RemoveAt(Index);
            }
            else
            {
                throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
            } 
        }

        // 
        //  Clears the collection. 
        // 
        public void Clear()
        {
            // Each entry is freed and its slot nulled before the list is emptied. When Count is 0,
            // stop is -1 and the guard skips the loop.
            int i = 0;
            
            {
                int stop = FOCSPRefs.Count - 1;
                if (stop >= i)
                    do
                    {
                        (FOCSPRefs[i] as TElXMLOCSPRef).Free();
                        FOCSPRefs[i] = null;
                        i++;
                    }
                    while (i != stop + 1);
            }            
            FOCSPRefs.Clear();
        }

        // 
        //  Contains the number of OCSPRefs in the collection. 
        // 
        public int Count
        {
            get
            {
                return GetCount();
            }
        }

        // 
        //  Returns the OCSP Ref with the specified number from the collection. 
        // 
        [System.Runtime.CompilerServices.IndexerName("OCSPRef")]
        public TElXMLOCSPRef this[int Index]
        {
            get
            {
                return GetOCSPRef(Index);
            }
        }
    }


    // 
    //  This component contains an abstract wrapper for a reference to some information. 
    // 
    public class TElXMLOtherRef : TElXMLAnyType
    {
        /// <summary>
        /// Builds a fresh OtherRef of the same version; all content handling comes from
        /// TElXMLAnyType.
        /// </summary>
        protected override TElXMLAdESElement CreateInstance(short AVersion) 
        {
            TElXMLAdESElement Result = new TElXMLOtherRef(AVersion);
            return Result;
        }

        /// <summary>
        /// The default element name is "OtherRef" and SupportedV141 is false.
        /// </summary>
        public TElXMLOtherRef(short AVersion) : this(AVersion, "OtherRef", false)
        {
        }

        public TElXMLOtherRef(short AVersion, string AName) : this(AVersion, AName, false)
        {
        }

        public TElXMLOtherRef(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
        }

        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Same factory pattern as the other MetaClass types here, bound to TElXMLOtherRef.
        /// </summary>
        public new class MetaClass : TElXMLAnyType.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElXMLOtherRef);
            }
            
            public new object @new(short AVersion)
            {
                return new TElXMLOtherRef(AVersion);
            }
            
            public object @new(short AVersion, string AName)
            {
                return new TElXMLOtherRef(AVersion, AName);
            }
            
            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLOtherRef(AVersion, AName, SupportedV141);
            }
        }
    }


    // 
    //  This class encapsulates a CompleteRevocationRefs element. 
    // 
    public class TElXMLCompleteRevocationRefs : TElXMLAdESElement
    {
        // 
        //  Id attribute value. 
        // 
        protected string FID ;
        
        //  CRLRefs element. 
        protected TElXMLCRLRefs FCRLRefs ;
        
        //  OCSPRefs element. 
        protected TElXMLOCSPRefs FOCSPRefs ;
        
        //  OtherRefs element. 
        protected TElXMLAnyTypeList FOtherRefs ;

        protected override TElXMLAdESElement CreateInstance(short AVersion) 
        {
            TElXMLAdESElement Result = new TElXMLCompleteRevocationRefs(AVersion);
            return Result;
        }

        public TElXMLCompleteRevocationRefs(short AVersion) : this(AVersion, "CompleteRevocationRefs", false)
        {
        }

        public TElXMLCompleteRevocationRefs(short AVersion, string AName) : this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// The three lists are created here and owned by this object. The getters hand out these
        /// same objects until Destroy frees them.
        /// </summary>
        public TElXMLCompleteRevocationRefs(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FCRLRefs = new TElXMLCRLRefs();
            FOCSPRefs = new TElXMLOCSPRefs();
            FOtherRefs = new TElXMLAnyTypeList();
            FID = SBXMLDefs.__Global.EmptyXMLString;
        }

        /// <summary>
        /// Frees each owned list through an object temporary because FreeAndNil takes an object by
        /// ref; the cast writes the nulled reference back into the typed field.
        /// </summary>
        public override void Destroy()
        {
            object iFCRLRefs;
            object iFOCSPRefs;
            object iFOtherRefs;
            iFCRLRefs = FCRLRefs;
            SBUtils.__Global.FreeAndNil(ref iFCRLRefs);
            FCRLRefs = (TElXMLCRLRefs)iFCRLRefs;
            iFOCSPRefs = FOCSPRefs;
            SBUtils.__Global.FreeAndNil(ref iFOCSPRefs);
            FOCSPRefs = (TElXMLOCSPRefs)iFOCSPRefs;
            iFOtherRefs = FOtherRefs;
            SBUtils.__Global.FreeAndNil(ref iFOtherRefs);
            FOtherRefs = (TElXMLAnyTypeList)iFOtherRefs;
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }

        /// <summary>
        /// Empties the three lists in place instead of replacing them, so list references obtained
        /// earlier through the getters stay valid.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FCRLRefs.Clear();
            FOCSPRefs.Clear();
            FOtherRefs.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
        }

        public override bool IsEmpty()
        {
            bool Result = default(bool);
            // Empty only when the Id is missing and all three lists have no entries.
            Result = (FID == null || FID.Length == 0) && FCRLRefs.Count == 0 && FOCSPRefs.Count == 0 && FOtherRefs.Count == 0;
            return Result;
        }

        /// <summary>
        /// Entries are appended to the current lists without clearing them, so call Clear first to
        /// replace rather than add. Each group is read only from its wrapper element (CRLRefs,
        /// OCSPRefs, OtherRefs), and child names are compared case-insensitively.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            FID = Element["Id"];
            TElXMLDOMElement E = SBXMLSec.__Global.FindChildElementXAdES(Element, "CRLRefs", FNamespaceURI);
            TElXMLDOMNode CRLRef = default(TElXMLDOMNode);
            TElXMLCRLRef crlref = default(TElXMLCRLRef);
            TElXMLOCSPRef ocspref = default(TElXMLOCSPRef);
            TElXMLOtherRef otherref = default(TElXMLOtherRef);
            if (E != null)
            {
                CRLRef = E.FirstChild;
                while (CRLRef != null)
                {
                    // NodeType 1 is an element node in the DOM numbering, so text and comment
                    // children are skipped. Element children with other names are ignored without
                    // error.
                    if (CRLRef.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(CRLRef.LocalName) == "crlref")
                    {
                        // Each child is built with this object's version, so its own
                        // version-dependent parsing matches the parent.
                        crlref = new TElXMLCRLRef(FVersion);
                        try
                        {
                            crlref.LoadFromXML(CRLRef as TElXMLDOMElement);
                            FCRLRefs.Add(crlref);
                        }
                        catch (System.Exception )
                        {
                            // A child that fails to load is freed before the exception is
                            // rethrown, so it never enters the list; entries loaded before it stay
                            // in place.
                            object iCRLRef = crlref;
                            SBUtils.__Global.FreeAndNil(ref iCRLRef);
                            crlref = (TElXMLCRLRef)iCRLRef;
                            throw;
                        }
                    } 
        
                    CRLRef = CRLRef.NextSibling;
                }
            } 
        
        
            // The same node variable CRLRef walks the OCSPRef children here and the OtherRef
            // children below.
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "OCSPRefs", FNamespaceURI);
            if (E != null)
            {
                CRLRef = E.FirstChild;
                while (CRLRef != null)
                {
                    if (CRLRef.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(CRLRef.LocalName) == "ocspref")
                    {
                        ocspref = new TElXMLOCSPRef(FVersion);
                        try
                        {
                            ocspref.LoadFromXML(CRLRef as TElXMLDOMElement);
                            FOCSPRefs.Add(ocspref);
                        }
                        catch (System.Exception )
                        {
                            object iOCSPRef = ocspref;
                            SBUtils.__Global.FreeAndNil(ref iOCSPRef);
                            ocspref = (TElXMLOCSPRef)iOCSPRef;
                            throw;
                        }
                    } 
        
                    CRLRef = CRLRef.NextSibling;
                }
            } 
        
        
            E = SBXMLSec.__Global.FindChildElementXAdES(Element, "OtherRefs", FNamespaceURI);
            if (E != null)
            {
                CRLRef = E.FirstChild;
                while (CRLRef != null)
                {
                    if (CRLRef.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(CRLRef.LocalName) == "otherref")
                    {
                        otherref = new TElXMLOtherRef(FVersion);
                        try
                        {
                            otherref.LoadFromXML(CRLRef as TElXMLDOMElement);
                            FOtherRefs.Add(otherref);
                        }
                        catch (System.Exception )
                        {
                            object iOtherRef = otherref;
                            SBUtils.__Global.FreeAndNil(ref iOtherRef);
                            otherref = (TElXMLOtherRef)iOtherRef;
                            throw;
                        }
                    } 
        
                    CRLRef = CRLRef.NextSibling;
                }
            } 
        }

        /// <summary>
        /// The wrapper elements CRLRefs, OCSPRefs and OtherRefs are written only when their list
        /// has entries, in that fixed order and after the optional Id attribute.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result = default(TElXMLDOMElement);
            TElXMLDOMElement E = default(TElXMLDOMElement);
            int I = 0;
            Result = base.SaveToXML(Document, Formatter);
            if (FID != null && FID.Length > 0)
            {
                Result["Id"] = FID;
            } 
        
            if (FCRLRefs.Count > 0)
            {
                E = Document.CreateElementNS(FNamespaceURI, "CRLRefs");
                // Push before filling E and Pop before appending E to Result enclose each group;
                // keep each pair balanced.
                TElXMLCustomFormatter.Push(Formatter, Result);
                I = 0;
                {
                    int stop = FCRLRefs.Count - 1;
                    // For an empty list stop would be -1, but the Count check above already skips
                    // the whole group.
                    if (I <= stop)
                        do
                        {
                            TElXMLCustomFormatter.AppendElement(Formatter, E, FCRLRefs[I], Document);
                            I++;
                        }
                        while (I != stop + 1);
                }                
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            } 
        
            if (FOCSPRefs.Count > 0)
            {
                E = Document.CreateElementNS(FNamespaceURI, "OCSPRefs");
                TElXMLCustomFormatter.Push(Formatter, Result);
                I = 0;
                {
                    int stop = FOCSPRefs.Count - 1;
                    if (I <= stop)
                        do
                        {
                            TElXMLCustomFormatter.AppendElement(Formatter, E, FOCSPRefs[I], Document);
                            I++;
                        }
                        while (I != stop + 1);
                }                
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            } 
        
            if (FOtherRefs.Count > 0)
            {
                E = Document.CreateElementNS(FNamespaceURI, "OtherRefs");
                TElXMLCustomFormatter.Push(Formatter, Result);
                I = 0;
                {
                    int stop = FOtherRefs.Count - 1;
                    if (I <= stop)
                        do
                        {
                            // Each item's element name is forced to "OtherRef" before writing, so
                            // items created under another name are still written as OtherRef. This
                            // changes the stored item itself, not a copy.
                            FOtherRefs[I].FName = "OtherRef";
                            TElXMLCustomFormatter.AppendElement(Formatter, E, FOtherRefs[I], Document);
                            I++;
                        }
                        while (I != stop + 1);
                }                
                TElXMLCustomFormatter.Pop(Formatter);
                TElXMLCustomFormatter.AppendElement(Formatter, Result, E);
            } 
        
            return Result;
        }

        // 
        //  Contains Id attribute value. 
        // 
        public string ID
        {
            get
            {
                return FID;
            }
            
            set
            {
                // Not checked; SaveToXML writes the attribute only when the value is non-empty.
                FID = value;
            }
        }

        // 
        //  Contains CRLRefs element. 
        // 
        public TElXMLCRLRefs CRLRefs
        {
            get
            {
                // The owned list itself is returned, so changes made through it show up in IsEmpty
                // and SaveToXML.
                return FCRLRefs;
            }
        }

        // 
        //  Contains OCSPRefs element. 
        // 
        public TElXMLOCSPRefs OCSPRefs
        {
            get
            {
                return FOCSPRefs;
            }
        }

        // 
        //  Contains OtherRefs element. 
        // 
        public TElXMLAnyTypeList OtherRefs
        {
            get
            {
                return FOtherRefs;
            }
        }

        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Same factory pattern as the other MetaClass types here, bound to
        /// TElXMLCompleteRevocationRefs.
        /// </summary>
        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElXMLCompleteRevocationRefs);
            }
            
            public new object @new(short AVersion)
            {
                return new TElXMLCompleteRevocationRefs(AVersion);
            }
            
            public object @new(short AVersion, string AName)
            {
                return new TElXMLCompleteRevocationRefs(AVersion, AName);
            }
            
            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLCompleteRevocationRefs(AVersion, AName, SupportedV141);
            }
        }

    }


    // 
    //  This class encapsulates a CertificateValues element. 
    // 
    public class TElXMLCertificateValues : TElXMLAdESElement
    {
        //  Id attribute value. 
        protected string FID ;
        
        //  EncapsulatedX509Certificates elements list. 
        protected TElXMLEncapsulatedX509Certificates FEncapsulatedX509Certificates ;
        
        //  OtherCertificates elements list. 
        protected TElXMLAnyTypeList FOtherCertificates ;

        protected override TElXMLAdESElement CreateInstance(short AVersion) 
        {
            TElXMLAdESElement Result = new TElXMLCertificateValues(AVersion);
            return Result;
        }

        public TElXMLCertificateValues(short AVersion) : this(AVersion, "CertificateValues", false)
        {
        }

        public TElXMLCertificateValues(short AVersion, string AName) : this(AVersion, AName, false)
        {
        }

        /// <summary>
        /// Both lists are created here, owned by this object, and freed in Destroy.
        /// </summary>
        public TElXMLCertificateValues(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
            FEncapsulatedX509Certificates = new TElXMLEncapsulatedX509Certificates();
            FOtherCertificates = new TElXMLAnyTypeList();
            FID = SBXMLDefs.__Global.EmptyXMLString;
        }

        public override void Destroy()
        {
            object iFEncapsulatedX509Certificates;
            object iFOtherCertificates;
            iFEncapsulatedX509Certificates = FEncapsulatedX509Certificates;
            SBUtils.__Global.FreeAndNil(ref iFEncapsulatedX509Certificates);
            FEncapsulatedX509Certificates = (TElXMLEncapsulatedX509Certificates)iFEncapsulatedX509Certificates;
            iFOtherCertificates = FOtherCertificates;
            SBUtils.__Global.FreeAndNil(ref iFOtherCertificates);
            FOtherCertificates = (TElXMLAnyTypeList)iFOtherCertificates;
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }

        public override void Assign(TElXMLAdESElement Source)
        {
            throw new EElXMLAdESError("Not implemented");
        }

        /// <summary>
        /// The lists are emptied in place, so references obtained earlier through the getters stay
        /// valid.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FID = SBXMLDefs.__Global.EmptyXMLString;
            FEncapsulatedX509Certificates.Clear();
            FOtherCertificates.Clear();
        }

        public override bool IsEmpty()
        {
            bool Result = default(bool);
            // Empty only when the Id is missing and both lists have no entries.
            Result = (FID == null || FID.Length == 0) && FEncapsulatedX509Certificates.Count == 0 && FOtherCertificates.Count == 0;
            return Result;
        }

        /// <summary>
        /// Unlike CompleteRevocationRefs, the children sit directly under this element with no
        /// wrapper. Any element child other than EncapsulatedX509Certificate or OtherCertificate
        /// stops the load with error 725012, while non-element nodes such as whitespace text are
        /// skipped. Entries are appended to the current lists.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            TElXMLDOMNode ChildNode = default(TElXMLDOMNode);
            TElXMLEncapsulatedPKIData encapsulatedx509certificate = default(TElXMLEncapsulatedPKIData);
            TElXMLAnyType othercertificate = default(TElXMLAnyType);
            base.LoadFromXML(Element);
            FID = Element["Id"];
            ChildNode = Element.FirstChild;
            while (ChildNode != null)
            {
                if (ChildNode.NodeType == 1)
                {
                    if (SBStrUtils.__Global.StringToLowerInvariant(ChildNode.LocalName) == "encapsulatedx509certificate")
                    {
                        // Created as a plain TElXMLEncapsulatedPKIData named
                        // EncapsulatedX509Certificate, with this object's version.
                        encapsulatedx509certificate = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedX509Certificate");
                        try
                        {
                            encapsulatedx509certificate.LoadFromXML(ChildNode as TElXMLDOMElement);
                            FEncapsulatedX509Certificates.Add(encapsulatedx509certificate);
                        }
                        catch (System.Exception )
                        {
                            // A failed entry is freed and the exception rethrown, so it never
                            // enters the list; entries read before it stay.
                            object iEncapsulatedX509Certificate = encapsulatedx509certificate;
                            SBUtils.__Global.FreeAndNil(ref iEncapsulatedX509Certificate);
                            encapsulatedx509certificate = (TElXMLEncapsulatedPKIData)iEncapsulatedX509Certificate;
                            throw;
                        }
                    }
                    else if (SBStrUtils.__Global.StringToLowerInvariant(ChildNode.LocalName) == "othercertificate")
                    {
                        othercertificate = new TElXMLAnyType(FVersion, "OtherCertificate");
                        try
                        {
                            othercertificate.LoadFromXML(ChildNode as TElXMLDOMElement);
                            FOtherCertificates.Add(othercertificate);
                        }
                        catch (System.Exception )
                        {
                            object iOtherCertificate = othercertificate;
                            SBUtils.__Global.FreeAndNil(ref iOtherCertificate);
                            othercertificate = (TElXMLAnyType)iOtherCertificate;
                            throw;
                        }
                    }
                    else
                    {
                        // For example, a child named Foo throws with its NodeName in the message,
                        // and the entries read before it remain in the lists.
                        throw new EElXMLAdESError(725012, "Unexpected XML element: {0}", ChildNode.NodeName);
                    } 
                } 
        
                ChildNode = ChildNode.NextSibling;
            }
        
        }

        /// <summary>
        /// Writes all encapsulated certificates first, then all other certificates, directly under
        /// Result with no wrapper element and no Push or Pop. Names are forced so that LoadFromXML
        /// accepts the output.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result = default(TElXMLDOMElement);
            int I = 0;
            Result = base.SaveToXML(Document, Formatter);
            if (FID != null && FID.Length > 0)
            {
                Result["Id"] = FID;
            } 
        
            {
                int stop = FEncapsulatedX509Certificates.Count - 1;
                if (I <= stop)
                    do
                    {
                        ((TElXMLEncapsulatedPKIDataList)FEncapsulatedX509Certificates)[I].FName = "EncapsulatedX509Certificate";
                        TElXMLCustomFormatter.AppendElement(Formatter, Result, ((TElXMLEncapsulatedPKIDataList)FEncapsulatedX509Certificates)[I], Document);
                        I++;
                    }
                    while (I != stop + 1);
            }
            I = 0;
            {
                int stop = FOtherCertificates.Count - 1;
                if (I <= stop)
                    do
                    {
                        // The name is forced to OtherCertificate, matching what LoadFromXML
                        // accepts, and the stored item itself is changed.
                        FOtherCertificates[I].FName = "OtherCertificate";
                        TElXMLCustomFormatter.AppendElement(Formatter, Result, FOtherCertificates[I], Document);
                        I++;
                    }
                    while (I != stop + 1);
            }
            return Result;
        }

        // 
        //  Contains Id attribute value. 
        // 
        public string ID
        {
            get
            {
                return FID;
            }
            
            set
            {
                FID = value;
            }
        }

        // 
        //  Contains EncapsulatedX509Certificates elements list. 
        // 
        public TElXMLEncapsulatedX509Certificates EncapsulatedX509Certificates
        {
            get
            {
                return FEncapsulatedX509Certificates;
            }
        }

        // 
        //  Contains OtherCertificates elements list. 
        // 
        public TElXMLAnyTypeList OtherCertificates
        {
            get
            {
                return FOtherCertificates;
            }
        }

        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public new class MetaClass : TElXMLAdESElement.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElXMLCertificateValues);
            }
            
            public new object @new(short AVersion)
            {
                return new TElXMLCertificateValues(AVersion);
            }
            
            public object @new(short AVersion, string AName)
            {
                return new TElXMLCertificateValues(AVersion, AName);
            }
            
            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLCertificateValues(AVersion, AName, SupportedV141);
            }
        }

    }


    // 
    //  This component encapsulates a value of CRL. 
    // 
    public class TElXMLEncapsulatedCRLValue : TElXMLEncapsulatedPKIData
    {
        /// <summary>
        /// Adds no fields or parsing to TElXMLEncapsulatedPKIData. It only fixes the default name
        /// "EncapsulatedCRLValue" and supplies its own CreateInstance and MetaClass.
        /// </summary>
        protected override TElXMLAdESElement CreateInstance(short AVersion) 
        {
            TElXMLAdESElement Result = new TElXMLEncapsulatedCRLValue(AVersion);
            return Result;
        }

        public TElXMLEncapsulatedCRLValue(short AVersion) : this(AVersion, "EncapsulatedCRLValue", false)
        {
        }

        public TElXMLEncapsulatedCRLValue(short AVersion, string AName) : this(AVersion, AName, false)
        {
        }

        public TElXMLEncapsulatedCRLValue(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
        {
        }

        public override TElXMLAdESElement.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Same factory pattern as the other MetaClass types here, bound to
        /// TElXMLEncapsulatedCRLValue.
        /// </summary>
        public new class MetaClass : TElXMLEncapsulatedPKIData.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() {}

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElXMLEncapsulatedCRLValue);
            }
            
            public new object @new(short AVersion)
            {
                return new TElXMLEncapsulatedCRLValue(AVersion);
            }
            
            public object @new(short AVersion, string AName)
            {
                return new TElXMLEncapsulatedCRLValue(AVersion, AName);
            }
            
            public override object @new(short AVersion, string AName, bool SupportedV141)
            {
                return new TElXMLEncapsulatedCRLValue(AVersion, AName, SupportedV141);
            }
        }

    }
}
