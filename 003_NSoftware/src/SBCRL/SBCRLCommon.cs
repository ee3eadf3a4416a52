/*
 * Holds the extensions of a certificate revocation list and of a single revoked-certificate entry,
 * and converts them to and from ASN.1 tag trees. TElCRLExtensions keeps one dedicated object for
 * each of five well-known extensions and an FIncluded bit mask saying which are present, plus a
 * list of any other extensions. LoadFromTag walks the encoded extension sequences and hands each
 * OID, critical flag and value to AddExtension, which routes it by OID. SaveToTag writes the
 * flagged known extensions first and then the others, and Assign copies by saving to a tag and
 * reloading it. TElRevocationItem parses one revoked entry and builds its extensions only on first
 * access, reading them from the owning CRL's stored bytes when that owner uses delayed loading.
 */
using System;

using SBConstants;
using SBCustomCertStorage;
using SBMath;
using SBX509Ext;
using SBUtils;
using SBEncoding;
using SBASN1Tree;
using SBX509;
using SBHTTPSConnection;
using System.ComponentModel;
using SBASN1;
using SBStreams;
using SBHTTPCommon;
using SBDNSUtils;
using SBLDAP;
using SBRandom;
using SBTypes;
using SBSocket;
using SBCryptoProv;
using SBAlgorithm;
using SBStrUtils;
using SBProgress;
using SBSocketCommon;
using SBFTPClient;
using SBBaseClasses;
using SBTransport;
using SBSharedResource;
using SBLists;
using static SBUtils.__Global;
using static SBASN1Tree.__Global;
using static SBCRL.__Global;


namespace SBCRL
{
    /// <summary>
    /// Owns the five known-extension objects and every item in FOtherExtensions, and frees them all
    /// in Destroy.
    /// </summary>
    public class TElCRLExtensions : TSBDisposableBase
    {
        private const int SB_CERT_ERROR_INVALID_CRL = 8705;
        private const int SB_CRL_EXTENSION_AUTHORITYKEYIDENTIFIER = 1;
        private const int SB_CRL_EXTENSION_ALTERNATIVENAME = 2;
        private const int SB_CRL_EXTENSION_CRLNUMBER = 4;
        private const int SB_CRL_EXTENSION_DELTACRLINDICATOR = 8;
        private const int SB_CRL_EXTENSION_ISSUINGDISTRIBUTIONPOINT = 16;

        internal TElAuthorityKeyIdentifierCRLExtension FAuthorityKeyIdentifier;
        internal TElAlternativeNameExtension FIssuerAlternativeName;
        internal TElCRLNumberCRLExtension FCRLNumber;
        internal TElDeltaCRLIndicatorCRLExtension FDeltaCRLIndicator;
        internal TElIssuingDistributionPointCRLExtension FDistributionPoint;
        internal ArrayList FOtherExtensions;
        /// <summary>
        /// Bit mask built from the SB_CRL_EXTENSION_* flags. Only extensions whose bit is set are
        /// written by SaveToTag. For example, 4 | 16 = 20 writes only the CRL number and the
        /// issuing distribution point, even though all five objects always exist.
        /// </summary>
        internal int FIncluded;
        /// <summary>
        /// Copied into every extension just before it is saved, so changing it affects the next
        /// SaveToTag and not extensions already written.
        /// </summary>
        internal bool FSaveDefaultASN1Tags;
        /// <summary>
        /// Frees each custom extension before emptying the list, because the list owns them. The
        /// five known-extension objects are left untouched.
        /// </summary>
        internal void ClearList()
        {
            int Index;
            int I;
            
            Index = FOtherExtensions.Count - 1;
            
            {
                for (I = 0; I <= Index; I++)
                {
                    (FOtherExtensions[I] as TElCustomExtension).Free();
                }
            }
            FOtherExtensions.Clear();
        }
        
        /// <summary>
        /// Expects a 0xA0 wrapper holding exactly one SEQUENCE of extensions. Each extension must
        /// itself be a SEQUENCE of OID, optional BOOLEAN and OCTET STRING. Returns 0 on success, or
        /// SB_CERT_ERROR_INVALID_CRL at the first malformed element. Extensions accepted before
        /// that error stay added, and existing entries are never cleared here.
        /// </summary>
        internal int LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            int result = 0;
            byte[] OID;
            bool Critical;
            int minIndexAfter = 0;
            TElASN1ConstrainedTag ExtTag = default(TElASN1ConstrainedTag);
            int I;
            if (Tag.TagId != 0xA0)
            {
                result = SB_CERT_ERROR_INVALID_CRL;
                return result;
            }
            if (Tag.Count != 1)
            {
                result = SB_CERT_ERROR_INVALID_CRL;
                return result;
            }
            // From here on, Tag refers to the inner sequence whose children are the individual
            // extensions.
            Tag = Tag.GetField(0) as TElASN1ConstrainedTag;
            
            {
                var stop = Tag.Count - 1;
                for (I = 0; I <= stop; I++)
                {
                    if ((!Tag.GetField(I).IsConstrained) || (Tag.GetField(I).TagId != SB_ASN1_SEQUENCE))
                    {
                        result = SB_CERT_ERROR_INVALID_CRL;
                        return result;
                    }
                    ExtTag = Tag.GetField(I) as TElASN1ConstrainedTag;
                    
                    {
                        if (ExtTag.Count < 2)
                        {
                            result = SB_CERT_ERROR_INVALID_CRL;
                            return result;
                        }
                        if ((ExtTag.GetField(0).IsConstrained) || (ExtTag.GetField(0).TagId != SB_ASN1_OBJECT))
                        {
                            result = SB_CERT_ERROR_INVALID_CRL;
                            return result;
                        }
                        OID = (ExtTag.GetField(0) as TElASN1SimpleTag).Content;
                        // A count of 3 means the critical flag is present. With 2 fields the value
                        // sits at index 1. With 3 fields the boolean sits at index 1 and the value
                        // at index 2. Any other count of 2 or more takes the no-flag path, so the
                        // value is still looked for at index 1.
                        if (ExtTag.Count == 3)
                        {
                            if ((ExtTag.GetField(1).IsConstrained) || (ExtTag.GetField(1).TagId != SB_ASN1_BOOLEAN))
                            {
                                result = SB_CERT_ERROR_INVALID_CRL;
                                return result;
                            }
                            var content = (ExtTag.GetField(1) as TElASN1SimpleTag).Content;
                            // An empty boolean content is read as false instead of failing. Any
                            // non-zero first byte counts as true.
                            Critical = (content != null ? content.Length : 0) != 0 && ((ExtTag.GetField(1) as TElASN1SimpleTag).Content[0] != 0);
                            minIndexAfter = 2;
                        }
                        else
                        {
                            Critical = false;
                            minIndexAfter = 1;
                        }
                        if ((ExtTag.GetField(minIndexAfter).IsConstrained) || (ExtTag.GetField(minIndexAfter).TagId != SB_ASN1_OCTETSTRING))
                        {
                            result = SB_CERT_ERROR_INVALID_CRL;
                            return result;
                        }
                        // The result of AddExtension is ignored, since it only ever returns 0.
                        AddExtension(OID, Critical, (ExtTag.GetField(minIndexAfter) as TElASN1SimpleTag).Content);
                    }
                }
            }
            result = 0;
            return result;
        }
        
        /// <summary>
        /// Turns the passed tag into a SEQUENCE and appends one child per extension. The order is
        /// fixed: authority key identifier, issuer alternative name, CRL number, delta CRL
        /// indicator, issuing distribution point, then the others in list order.
        /// </summary>
        internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            int I;
            TElASN1ConstrainedTag ExtTag;
            
            Tag.TagId = SB_ASN1_SEQUENCE;
            if ((SB_CRL_EXTENSION_AUTHORITYKEYIDENTIFIER & FIncluded) == SB_CRL_EXTENSION_AUTHORITYKEYIDENTIFIER)
            {
                ExtTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                FAuthorityKeyIdentifier.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FAuthorityKeyIdentifier.SaveToTag(ExtTag);
            }
            if ((SB_CRL_EXTENSION_ALTERNATIVENAME & FIncluded) == SB_CRL_EXTENSION_ALTERNATIVENAME)
            {
                ExtTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                // The OID is set just before saving because the alternative-name class is a
                // general one. This makes sure the issuer-alternative-name OID is written.
                FIssuerAlternativeName.OID = SB_OID_EXT_ISSUERALTERNATIVENAME;
                FIssuerAlternativeName.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FIssuerAlternativeName.SaveToTag(ExtTag);
            }
            if ((SB_CRL_EXTENSION_CRLNUMBER & FIncluded) == SB_CRL_EXTENSION_CRLNUMBER)
            {
                ExtTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                FCRLNumber.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FCRLNumber.SaveToTag(ExtTag);
            }
            if ((SB_CRL_EXTENSION_DELTACRLINDICATOR & FIncluded) == SB_CRL_EXTENSION_DELTACRLINDICATOR)
            {
                ExtTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                FDeltaCRLIndicator.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FDeltaCRLIndicator.SaveToTag(ExtTag);
            }
            if ((SB_CRL_EXTENSION_ISSUINGDISTRIBUTIONPOINT & FIncluded) == SB_CRL_EXTENSION_ISSUINGDISTRIBUTIONPOINT)
            {
                ExtTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                FDistributionPoint.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                FDistributionPoint.SaveToTag(ExtTag);
            }
            
            {
                // Every custom extension is always written. The FIncluded mask only governs the
                // five known ones.
                var stop = OtherCount - 1;
                for (I = 0; I <= stop; I++)
                {
                    ExtTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                    this[I].SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                    this[I].SaveToTag(ExtTag);
                }
            }
        }
        
        /// <summary>
        /// Routes the OID to the matching known-extension field or, failing that, appends a new
        /// custom extension. A known OID frees the stored object and creates a fresh one, so a
        /// reference obtained earlier through a property no longer points to the held instance. A
        /// repeated known OID keeps only the last value, while a repeated unknown OID adds another
        /// list entry. Value and OID are cloned, so the caller's arrays are not shared.
        /// </summary>
        internal int AddExtension(byte[] OID, bool Critical, byte[] Value)
        {
            int result = 0;
            TElCustomExtension Ext;
            
            if (CompareContent(OID, SB_OID_EXT_AUTHORITYKEYIDENTIFIER))
            {
                // FreeAndNil works on an object reference, so each field goes through a temporary
                // and is read back as null before being replaced.
                object TempObj = FAuthorityKeyIdentifier;
                FreeAndNil(ref TempObj);
                FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierCRLExtension) TempObj;
                FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
                FIncluded |= SB_CRL_EXTENSION_AUTHORITYKEYIDENTIFIER;
                Ext = FAuthorityKeyIdentifier;
            }
            else if (CompareContent(OID, SB_OID_EXT_ISSUERALTERNATIVENAME))
            {
                object TempObj1 = FIssuerAlternativeName;
                FreeAndNil(ref TempObj1);
                FIssuerAlternativeName = (TElAlternativeNameExtension) TempObj1;
                FIssuerAlternativeName = new TElAlternativeNameExtension(true);
                FIncluded |= SB_CRL_EXTENSION_ALTERNATIVENAME;
                Ext = FIssuerAlternativeName;
            }
            else if (CompareContent(OID, SB_OID_EXT_CRLNUMBER))
            {
                object TempObj2 = FCRLNumber;
                FreeAndNil(ref TempObj2);
                FCRLNumber = (TElCRLNumberCRLExtension) TempObj2;
                FCRLNumber = new TElCRLNumberCRLExtension();
                FIncluded |= SB_CRL_EXTENSION_CRLNUMBER;
                Ext = FCRLNumber;
            }
            else if (CompareContent(OID, SB_OID_EXT_DELTACRLINDICATOR))
            {
                object TempObj3 = FDeltaCRLIndicator;
                FreeAndNil(ref TempObj3);
                FDeltaCRLIndicator = (TElDeltaCRLIndicatorCRLExtension) TempObj3;
                FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
                FIncluded |= SB_CRL_EXTENSION_DELTACRLINDICATOR;
                Ext = FDeltaCRLIndicator;
            }
            else if (CompareContent(OID, SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT))
            {
                object TempObj4 = FDistributionPoint;
                FreeAndNil(ref TempObj4);
                FDistributionPoint = (TElIssuingDistributionPointCRLExtension) TempObj4;
                FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
                FIncluded |= SB_CRL_EXTENSION_ISSUINGDISTRIBUTIONPOINT;
                Ext = FDistributionPoint;
            }
            else
            {
                Ext = new TElCustomExtension();
                FOtherExtensions.Add(Ext);
            }
            Ext.Critical = Critical;
            // Setting Value makes each extension class parse its own content. For the authority
            // key identifier, a malformed value raises an error from its SetValue.
            Ext.Value = CloneArray(Value);
            // For the known extension classes the OID setter can ignore the assignment; the
            // authority key identifier class, for example, always reports its fixed OID.
            Ext.OID = CloneArray(OID);
            return result;
        }
        
        internal int GetOtherCount()
        {
            int result;
            result = FOtherExtensions.Count;
            return result;
        }
        
        /// <summary>
        /// Grows the list with empty custom extensions or shrinks it from the end. For example,
        /// going from 5 to 2 frees items 2 to 4 and then removes 3 entries starting at index 2. A
        /// value equal to the current count changes nothing.
        /// </summary>
        internal void SetOtherCount(int Value)
        {
            int I;
            while (FOtherExtensions.Count < Value)
            {
                FOtherExtensions.Add(new TElCustomExtension());
            }
            if (FOtherExtensions.Count > Value)
            {
                var stop = FOtherExtensions.Count - 1;
                for (I = Value; I <= stop; I++)
                {
                    (FOtherExtensions[I] as TElCustomExtension).Free();
                }
                FOtherExtensions.RemoveRange(Value, FOtherExtensions.Count - Value);
            }
        }

        /// <summary>
        /// Throws on an index outside 0 to OtherCount - 1. The returned object stays owned by this
        /// collection.
        /// </summary>
        public TElCustomExtension GetOther(int Index)
        {
            TElCustomExtension result;
            result = FOtherExtensions[Index] as TElCustomExtension;
            return result;
        }
        
        /// <summary>
        /// All five known-extension objects exist from construction onward, so the properties never
        /// return null before Destroy. FIncluded starts at 0, so nothing is written until flags are
        /// set or extensions are loaded.
        /// </summary>
        public TElCRLExtensions()
        {
            FOtherExtensions = new ArrayList();
            FIssuerAlternativeName = new TElAlternativeNameExtension(true);
            FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierCRLExtension();
            FCRLNumber = new TElCRLNumberCRLExtension();
            FDeltaCRLIndicator = new TElDeltaCRLIndicatorCRLExtension();
            FDistributionPoint = new TElIssuingDistributionPointCRLExtension();
            FSaveDefaultASN1Tags = false;
        }
        
        public override void Destroy()
        {
            // The custom extensions are freed before the list holding them is itself freed further
            // down.
            ClearList();
            object TempObj = FIssuerAlternativeName;
            FreeAndNil(ref TempObj);
            FIssuerAlternativeName = (TElAlternativeNameExtension) TempObj;
            TempObj = FAuthorityKeyIdentifier;
            FreeAndNil(ref TempObj);
            FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierCRLExtension) TempObj;
            TempObj = FCRLNumber;
            FreeAndNil(ref TempObj);
            FCRLNumber = (TElCRLNumberCRLExtension) TempObj;
            TempObj = FDistributionPoint;
            FreeAndNil(ref TempObj);
            FDistributionPoint = (TElIssuingDistributionPointCRLExtension) TempObj;
            TempObj = FDeltaCRLIndicator;
            FreeAndNil(ref TempObj);
            FDeltaCRLIndicator = (TElDeltaCRLIndicatorCRLExtension) TempObj;
            TempObj = FOtherExtensions;
            FreeAndNil(ref TempObj);
            FOtherExtensions = (ArrayList) TempObj;
            base.Destroy();
        }
        
        /// <summary>
        /// Copies by round trip: the source is saved inside a 0xA0 wrapper, the shape LoadFromTag
        /// requires. The custom list and the flag mask are reset first, so only the extensions the
        /// source would actually write are copied. Known-extension objects not present in the
        /// source are kept but left unflagged. A null source leaves this object unchanged, and the
        /// load result is not checked.
        /// </summary>
        public void Assign(TElCRLExtensions Source)
        {
            if (Source != null)
            {
                object TempObj = new TElASN1ConstrainedTag();
                try
                {
                    var Wrapper = TempObj as TElASN1ConstrainedTag;
                    Wrapper.TagId = 0xA0;
                    Source.SaveToTag(Wrapper.GetField(Wrapper.AddField(true)) as TElASN1ConstrainedTag);
                    ClearList();
                    FIncluded = 0;
                    LoadFromTag(Wrapper);
                } finally
                {
                    // The temporary wrapper and the tree saved into it are freed even if saving or
                    // loading throws.
                    FreeAndNil(ref TempObj);
                }
            }
        }
        
        public TElAuthorityKeyIdentifierCRLExtension AuthorityKeyIdentifier
        {
            get
            {
                return FAuthorityKeyIdentifier;
            }
        }
        
        public TElAlternativeNameExtension IssuerAlternativeName
        {
            get
            {
                return FIssuerAlternativeName;
            }
        }
        
        public TElCRLNumberCRLExtension CRLNumber
        {
            get
            {
                return FCRLNumber;
            }
        }
        
        public TElDeltaCRLIndicatorCRLExtension DeltaCRLIndicator
        {
            get
            {
                return FDeltaCRLIndicator;
            }
        }
        
        public TElIssuingDistributionPointCRLExtension IssuingDistributionPoint
        {
            get
            {
                return FDistributionPoint;
            }
        }
        
        /// <summary>
        /// Indexes the custom extensions only. The five known ones are reached through their own
        /// properties.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
        public TElCustomExtension this[int Index]
        {
            get
            {
                return GetOther(Index);
            }
        }
        
        public int OtherCount
        {
            get
            {
                return GetOtherCount();
            }
            set
            {
                SetOtherCount(value);
            }
        }
        
        /// <summary>
        /// Set directly to choose which known extensions SaveToTag writes. No flag is checked
        /// against the object's content.
        /// </summary>
        public int Included
        {
            get
            {
                return FIncluded;
            }
            set
            {
                FIncluded = value;
            }
        }
        
        public bool SaveDefaultASN1Tags
        {
            get
            {
                return FSaveDefaultASN1Tags;
            }
            set
            {
                FSaveDefaultASN1Tags = value;
            }
        }
    }
    
    /// <summary>
    /// Encodes the value as a SEQUENCE of optional tagged fields: key identifier under 0x80, issuer
    /// names under 0xA1, serial under 0x82, in that order.
    /// </summary>
    public class TElAuthorityKeyIdentifierCRLExtension : TElCustomExtension
    {
        private byte[] FKeyIdentifier;
        private TElGeneralNames FAuthorityCertIssuer;
        private byte[] FAuthorityCertSerial;
        /// <summary>
        /// Backs IssuerSet. Only when this is true does GetValue write the issuer names, even if
        /// the name list is non-empty.
        /// </summary>
        private bool FSaveIssuer;
        /// <summary>
        /// Empties the identifier, serial and issuer names, and switches issuer output off.
        /// </summary>
        protected internal override void Clear()
        {
            SetLength(ref FKeyIdentifier, 0);
            SetLength(ref FAuthorityCertSerial, 0);
            FAuthorityCertIssuer.Clear();
            IssuerSet = false;
        }
        
        protected internal override byte[] GetOID()
        {
            byte[] result;
            result = SB_OID_EXT_AUTHORITYKEYIDENTIFIER;
            return result;
        }
        
        /// <summary>
        /// Left empty, so the OID always comes from GetOID and any assigned OID is dropped.
        /// </summary>
        protected internal override void SetOID(byte[] Value)
        {
            
        }
        
        /// <summary>
        /// Stores the raw bytes through the base class first and then decodes the fields. Each
        /// optional field is taken only when the next child matches its tag, so fields must appear
        /// in order. For example, a sequence holding only 0x82 skips the first two checks and fills
        /// the serial. The existing key identifier, serial and issuer names are not cleared first.
        /// A buffer that fails to parse, or a root that is not exactly one SEQUENCE, raises the
        /// invalid-extension error after the finally block frees the tree.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            int I;
            base.SetValue(Value);
            TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (Root.LoadFromBuffer(Value))
                {
                    if ((Root.Count == 1) && Root.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                    {
                        var Container = Root.GetField(0) as TElASN1ConstrainedTag;
                        I = 0;
                        if ((I < Container.Count) && Container.GetField(I).CheckType(0x80, false))
                        {
                            FKeyIdentifier = (Container.GetField(I) as TElASN1SimpleTag).Content;
                            I++;
                        }
                        if ((I < Container.Count) && Container.GetField(I).CheckType(0xA1, true))
                        {
                            // Issuer names are loaded, but IssuerSet is not changed here.
                            FAuthorityCertIssuer.LoadFromTag(Container.GetField(I) as TElASN1ConstrainedTag, true);
                            I++;
                        }
                        if ((I < Container.Count) && Container.GetField(I).CheckType(0x82, false))
                        {
                            FAuthorityCertSerial = (Container.GetField(I) as TElASN1SimpleTag).Content;
                        }
                    }
                    else
                    {
                        RaiseInvalidExtensionError();
                        return;
                    }
                }
                else
                {
                    RaiseInvalidExtensionError();
                    return;
                }
            } finally
            {
                object TempObj = Root;
                FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag) TempObj;
            }
        }
        
        /// <summary>
        /// Rebuilds the encoding from the current fields instead of returning stored bytes. Empty
        /// or null key identifier and serial arrays are left out entirely.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            byte[] result;
            int i = 0;
            TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
            Root.TagId = SB_ASN1_SEQUENCE;
            TElASN1ConstrainedTag Container;
            TElASN1SimpleTag Element;
            if ((FKeyIdentifier != null ? FKeyIdentifier.Length : 0) > 0)
            {
                Element = Root.GetField(Root.AddField(false)) as TElASN1SimpleTag;
                Element.TagId = 0x80;
                Element.Content = CloneArray(FKeyIdentifier);
            }
            if (FSaveIssuer)
            {
                Container = Root.GetField(Root.AddField(true)) as TElASN1ConstrainedTag;
                FAuthorityCertIssuer.SaveToTag(Container);
                // The tag id is overwritten after saving, so the names written by SaveToTag end up
                // under 0xA1.
                Container.TagId = 0xA1;
            }
            if ((FAuthorityCertSerial != null ? FAuthorityCertSerial.Length : 0) > 0)
            {
                Element = Root.GetField(Root.AddField(false)) as TElASN1SimpleTag;
                Element.TagId = 0x82;
                Element.Content = CloneArray(FAuthorityCertSerial);
            }
            // Saving twice is a sizing pattern: the first call, into an empty buffer, reports the
            // needed length in i. The buffer is then resized and the second call writes the bytes,
            // and the final resize trims it to the length actually written.
            i = 0;
            var buff1 = new byte[] {};
            SetLength(ref buff1, 0);
            Root.SaveToBuffer(ref buff1, ref i);
            SetLength(ref buff1, i);
            Root.SaveToBuffer(ref buff1, ref i);
            SetLength(ref buff1, i);
            result = buff1;
            object TempObj = Root;
            FreeAndNil(ref TempObj);
            Root = (TElASN1ConstrainedTag) TempObj;
            return result;
        }
        
        /// <summary>
        /// Both setters clone the array, so later changes to the caller's array do not affect the
        /// encoding.
        /// </summary>
        protected internal void SetKeyIdentifier(byte[] V)
        {
            FKeyIdentifier = CloneArray(V);
        }
        
        protected internal void SetAuthorityCertSerial(byte[] V)
        {
            FAuthorityCertSerial = CloneArray(V);
        }
        
        
        public TElAuthorityKeyIdentifierCRLExtension() : base()
        {
            FAuthorityCertIssuer = new TElGeneralNames();
            IssuerSet = false;
        }
        
        public override void Destroy()
        {
            object TempObj = FAuthorityCertIssuer;
            FreeAndNil(ref TempObj);
            FAuthorityCertIssuer = (TElGeneralNames) TempObj;
            base.Destroy();
        }
        
        public byte[]KeyIdentifier
        {
            get
            {
                return FKeyIdentifier;
            }
            set
            {
                SetKeyIdentifier(value);
            }
        }
        
        public 
        TElGeneralNames
        AuthorityCertIssuer
        {
            get
            {
                return FAuthorityCertIssuer;
            }
        }
        
        public byte[]AuthorityCertSerial
        {
            get
            {
                return FAuthorityCertSerial;
            }
            set
            {
                SetAuthorityCertSerial(value);
            }
        }
        
        public bool IssuerSet
        {
            get
            {
                return FSaveIssuer;
            }
            set
            {
                FSaveIssuer = value;
            }
        }
    }
    
    /// <summary>
    /// Represents one revoked certificate within a CRL: its serial number, revocation date and
    /// entry extensions.
    /// </summary>
    public class TElRevocationItem : TSBDisposableBase
    {
        private const int SB_CERT_ERROR_INVALID_CRL = 8705;

        /// <summary>
        /// The owning CRL, used for its delayed-load flags and its stored binary. It must not be
        /// null when Extensions is first read.
        /// </summary>
        protected internal TElAbstractCRL FOwner;
        protected internal byte[] FSerialNumber;
        protected internal System.DateTime FRevocationDate;
        /// <summary>
        /// Offset and length of this entry's extension bytes inside the owner's FCRLBinary. They
        /// are read only by the delayed-load path in GetExtensions and default to 0.
        /// </summary>
        protected internal long FExtensionsOffset;
        protected internal int FExtensionsLength;
        protected internal TElCRLEntryExtensions FExtensions;
        protected internal void SetSerialNumber(byte[] V)
        {
            FSerialNumber = CloneArray(V);
        }
        
        /// <summary>
        /// Creates the extensions object on first access. In delayed, non-legacy load mode it also
        /// parses the bytes recorded by the offset and length fields. If those bytes do not form a
        /// single SEQUENCE, the result is silently left empty. Later calls return the same object
        /// without reparsing.
        /// </summary>
        protected internal TElCRLEntryExtensions GetExtensions()
        {
            TElCRLEntryExtensions result;
            TElASN1ConstrainedTag Root;
            if (FExtensions == null)
            {
                FExtensions = new TElCRLEntryExtensions();
                if (FOwner.FUseDelayedLoad && (!FOwner.FUseLegacyLoadMode))
                {
                    Root = new TElASN1ConstrainedTag();
                    try
                    {
                        if (Root.LoadFromBuffer(FOwner.FCRLBinary, (int)(FExtensionsOffset), FExtensionsLength))
                        {
                            if ((Root.Count == 1) && Root.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                            {
                                FExtensions.LoadFromTag(Root.GetField(0) as TElASN1ConstrainedTag);
                            }
                        }
                    } finally
                    {
                        object TempObj = Root;
                        FreeAndNil(ref TempObj);
                        Root = (TElASN1ConstrainedTag) TempObj;
                    }
                }
            }
            result = FExtensions;
            return result;
        }
        
        /// <summary>
        /// Starts with an empty date and no extension position. The serial number stays null until
        /// set or loaded.
        /// </summary>
        public TElRevocationItem(TElAbstractCRL Owner) : base()
        {
            FOwner = Owner;
            FRevocationDate = EmptyDateTime();
            FExtensionsOffset = 0;
            FExtensionsLength = 0;
        }
        
        public override void Destroy()
        {
            object TempObj = FExtensions;
            FreeAndNil(ref TempObj);
            FExtensions = (TElCRLEntryExtensions) TempObj;
            base.Destroy();
        }
        
        /// <summary>
        /// Copies the serial and date, then the extensions through TElCRLEntryExtensions.Assign.
        /// Reading Source.Extensions may trigger the source's lazy load. The owner and the offset
        /// fields are not copied.
        /// </summary>
        public void Assign(TElRevocationItem Source)
        {
            if (Source == null)
                return;
            FSerialNumber = CloneArray(Source.FSerialNumber);
            FRevocationDate = Source.FRevocationDate;
            if (FExtensions == null)
                FExtensions = new TElCRLEntryExtensions();
            FExtensions.Assign(Source.Extensions);
        }
        
        /// <summary>
        /// Parses one DER entry: SEQUENCE of INTEGER serial, a UTCTime or GeneralizedTime date, and
        /// optional extensions as the third element. Malformed structure throws EElCRLError. A
        /// sequence with fewer than two fields returns without changing anything. More than three
        /// fields are accepted, but the extensions are read only when there are exactly three.
        /// </summary>
        public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
        {
            var Root = new TElASN1ConstrainedTag();
            try
            {
                if (Root.LoadFromBuffer(Buffer, StartIndex, Count))
                {
                    if ((Root.Count != 1) || (!Root.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)))
                    {
                        throw new EElCRLError(SB_CERT_ERROR_INVALID_CRL, "Invalid CRL entry");
                    }
                    var Container = Root.GetField(0) as TElASN1ConstrainedTag;
                    if (Container.Count < 2)
                        return;
                    if ((Container.GetField(0).IsConstrained) || (Container.GetField(0).TagId != SB_ASN1_INTEGER))
                    {
                        throw new EElCRLError(SB_CERT_ERROR_INVALID_CRL, "Invalid CRL entry");
                    }
                    FSerialNumber = (Container.GetField(0) as TElASN1SimpleTag).Content;
                    if ((!Container.GetField(1).IsConstrained) && (Container.GetField(1).TagId == SB_ASN1_UTCTIME))
                    {
                        // The UTCTime and GeneralizedTime branches parse the tag's content bytes,
                        // turned into a string, with different converters.
                        FRevocationDate = UTCTimeToDateTime(StringOfBytes((Container.GetField(1) as TElASN1SimpleTag).Content), false);
                    }
                    else if ((!Container.GetField(1).IsConstrained) && (Container.GetField(1).TagId == SB_ASN1_GENERALIZEDTIME))
                    {
                        FRevocationDate = GeneralizedTimeToDateTime(StringOfBytes((Container.GetField(1) as TElASN1SimpleTag).Content));
                    }
                    else
                    {
                        throw new EElCRLError(SB_CERT_ERROR_INVALID_CRL, "Invalid CRL entry");
                    }
                    if (Container.Count == 3)
                    {
                        // Goes through the Extensions property, so the object is created on
                        // demand. With delayed loading it may first be filled from the owner's
                        // binary before this tag is loaded into it.
                        Extensions.LoadFromTag(Container.GetField(2) as TElASN1ConstrainedTag);
                    }
                }
                else
                {
                    throw new EElCRLError(SB_CERT_ERROR_INVALID_CRL, "Invalid CRL entry");
                }
            } finally
            {
                object TempObj = Root;
                FreeAndNil(ref TempObj);
                Root = (TElASN1ConstrainedTag) TempObj;
            }
        }
        
        public byte[]SerialNumber
        {
            get
            {
                return FSerialNumber;
            }
            set
            {
                SetSerialNumber(value);
            }
        }
        
        public System.DateTime RevocationDate
        {
            get
            {
                return FRevocationDate;
            }
            set
            {
                FRevocationDate = value;
            }
        }
        
        /// <summary>
        /// Read-only, but the returned object is live and owned by this item. It is freed in
        /// Destroy.
        /// </summary>
        public 
        TElCRLEntryExtensions
        Extensions
        {
            get
            {
                return GetExtensions();
            }
        }

    }
}
