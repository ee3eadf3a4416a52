/*
 * Holds an ordered collection of KMIP attribute objects in an ArrayList, addressed by position,
 * and writes them out as child nodes. Add stores a factory-made copy of its argument, so the
 * caller keeps what it passed in. The typed Add* helpers build a new attribute from plain values
 * and store that instance directly. Both kinds of method return the new position. Lookups by name,
 * or by name plus the attribute's own Index, scan from the front and return the first match or -1.
 * Assign rebuilds the list by copying another list item by item, and SaveToParentNode writes the
 * items in list order.
 */
using System;
using System.Runtime.CompilerServices;
using SBSimpleMulticast;
using SBKMIPAttributes;
using SBX509;
using SBPublicKeyCrypto;
using SBKMIPConstants;
using SBLists;
using SBSharedResource;
using SBBaseClasses;
using SBConstants;
using SBDumper;
using SBKMIPEncodingCommon;

namespace SBKMIPAttributes
{
    /// <summary>
    /// The list owns what it stores: Remove frees the item it drops, and Destroy clears the list
    /// and frees the backing ArrayList before the base teardown.
    /// </summary>
    public class TElKMIPAttributesList : TSBDisposableBase
    {
        /// <summary>
        /// Backing store of TElKMIPAttribute instances in insertion order; the int returned by the
        /// Add methods is a position in this list, apart from Add's -1 for a null argument.
        /// </summary>
        protected internal ArrayList FAttributes;
        /// <summary>
        /// Returns the item at Index, or null when Index is at or past the end, so the indexer can
        /// probe beyond Count without an exception. A negative Index still reaches ArrayList's
        /// indexer, which throws ArgumentOutOfRangeException. The as cast also yields null for an
        /// entry that is not a TElKMIPAttribute.
        /// </summary>
        protected internal TElKMIPAttribute GetItems(int Index)
        {
            TElKMIPAttribute result;
            if (Index < FAttributes.Count)
            {
                result = FAttributes[Index] as TElKMIPAttribute;
            }
            else
            {
                result = null;
            }
            
            return result;
        }
        
        protected internal int GetCount()
        {
            int result;
            result = FAttributes.Count;
            return result;
        }
        
        public TElKMIPAttributesList() : base()
        {
            FAttributes = new ArrayList();
        }
        
        /// <summary>
        /// Clear runs only when there are items. The ArrayList is then released through FreeAndNil,
        /// which takes an object by reference; hence the temporary and the cast back, which leave
        /// FAttributes null. base.Destroy runs last.
        /// </summary>
        public override void Destroy()
        {
            TElKMIPAttributesList _ = this; object _temp_FAttributes_0; 
            if (FAttributes.Count > 0)
            {
                _.Clear();
            }
            
            _temp_FAttributes_0 = FAttributes;
            SBUtils.__Global.FreeAndNil(ref _temp_FAttributes_0);
            FAttributes = (ArrayList) _temp_FAttributes_0;
            base.Destroy();
        }
        
        /// <summary>
        /// True once at least one attribute is held; TElKMIPPutRequest.SaveToNode checks it so that
        /// an empty list writes nothing.
        /// </summary>
        public bool IsSet()
        {
            bool result;
            result = FAttributes.Count > 0;
            return result;
        }
        
        /// <summary>
        /// Appends one empty child to AParentNode per attribute, in list order, and has the
        /// attribute write itself into that child. AddChildNode(null) returns the new child's
        /// position, and the node indexer turns that position into the child. An empty list adds
        /// nothing.
        /// </summary>
        public void SaveToParentNode(TElKMIPNode AParentNode)
        {
            TElKMIPAttributesList _ = this;
            int i;
            // The count is read once before the loop. The do-while, with its bound raised by one,
            // runs i from 0 to Count-1 and is skipped entirely when the list is empty. The other
            // loops below use the same pattern.
            int _t_i = FAttributes.Count - 1;
            i = 0;
            if (i <= _t_i)
            {
                _t_i++;
                do
                {
                    _.GetItems(i).SaveToNode(AParentNode[AParentNode.AddChildNode(null)], true);
                    i++;
                }
                while (!(i == _t_i));
            }
        }
        
        /// <summary>
        /// Replaces the contents with copies of Source's items. The list is cleared first, so a
        /// null Source leaves it empty; Source itself is not changed.
        /// </summary>
        public void Assign(TElKMIPAttributesList Source)
        {
            TElKMIPAttributesList _ = this;
            int i = default(int);
            _.Clear();
            if (Source != null)
            {
                int index;
                TElKMIPAttributeFactory attrFactory = new TElKMIPAttributeFactory();
                try
                {
                    int _t_i = Source.Count - 1;
                    i = 0;
                    if (i <= _t_i)
                    {
                        _t_i++;
                        do
                        {
                            // The factory builds an instance of the matching attribute class from
                            // Source[i]. Add stores its own copy of that instance and returns the
                            // position, and the Assign on the next line then fills the stored item
                            // from Source[i].
                            index = _.Add(attrFactory.CreateInstance(Source[i]));
                            _.GetItems(index).Assign(Source[i]);
                            i++;
                        }
                        while (!(i == _t_i));
                    }
                }
                catch (Exception E)
                {
                    // If a dumper is set and its level is not ddlNoDump, the message and the
                    // failing source attribute are written to it before the exception is rethrown.
                    // Items copied before the failure stay in the list.
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, _.InternalObjectID, "KMIPCommon" , "SBKMIPAttributes" , "TElKMIPAttributesList" , "Assign" , E.Message);
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, _.InternalObjectID, "KMIPCommon" , "SBKMIPAttributes" , "TElKMIPAttributesList" , "Assign" , "Attribute with an error:");
                        __Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlError, _.InternalObjectID, "KMIPCommon" , "SBKMIPAttributes" , "TElKMIPAttributesList" , "Assign" , Source[i]);
                    }
                    
                    throw;
                }
                finally
                {
                    // The factory is freed whether or not copying succeeded.
                    object _temp_attrFactory_0 = attrFactory;
                    SBUtils.__Global.FreeAndNil(ref _temp_attrFactory_0);
                    attrFactory = (TElKMIPAttributeFactory) _temp_attrFactory_0;
                }
            }
        }
        
        /// <summary>
        /// Frees the attribute at Index, then removes its slot, so later items shift down by one.
        /// Positions returned earlier for items after Index no longer point at the same attributes.
        /// </summary>
        public void Remove(int Index)
        {
            (FAttributes[Index] as TElKMIPAttribute).Free();
            FAttributes.RemoveAt(Index);
        }
        
        /// <summary>
        /// Stores a copy rather than Attribute itself: the factory creates an instance of the
        /// matching attribute class, that instance is appended, and the stored item is filled
        /// through Assign. Returns the new position, or -1 with nothing added when Attribute is
        /// null.
        /// </summary>
        public int Add(TElKMIPAttribute Attribute)
        {
            TElKMIPAttributesList _ = this;
            TElKMIPAttributeFactory attrFactory; int result;
            result = -1;
            if (Attribute != null)
            {
                attrFactory = new TElKMIPAttributeFactory();
                try
                {
                    result = FAttributes.Add(attrFactory.CreateInstance(Attribute));
                    _.GetItems(result).Assign(Attribute);
                }
                catch (Exception E)
                {
                    // When dumping is active, the failure is logged together with the offending
                    // attribute and then rethrown unchanged; the finally block still frees the
                    // factory.
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNoDump)
                    {
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, _.InternalObjectID, "KMIPCommon" , "SBKMIPAttributes" , "TElKMIPAttributesList" , "Add" , E.Message);
                        SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlError, _.InternalObjectID, "KMIPCommon" , "SBKMIPAttributes" , "TElKMIPAttributesList" , "Add" , "Attribute with an error:");
                        __Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlError, _.InternalObjectID, "KMIPCommon" , "SBKMIPAttributes" , "TElKMIPAttributesList" , "Add" , Attribute);
                    }
                    
                    throw;
                }
                finally
                {
                    object _temp_attrFactory_0 = attrFactory;
                    SBUtils.__Global.FreeAndNil(ref _temp_attrFactory_0);
                    attrFactory = (TElKMIPAttributeFactory) _temp_attrFactory_0;
                }
            }
            
            return result;
        }
        
        #region Attributes getting
        
        /// <summary>
        /// The typed helpers from here on construct the attribute from their arguments and append
        /// that new instance without copying, returning its position. Repeated calls add further
        /// entries rather than replacing an existing one.
        /// </summary>
        public int AddCommonAttribute(string Name, string Value)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCommonAttribute(Name, Value));
            return result;
        }
        
        public int AddUniqueIdentifier(string UniqueIdentifier)
        {
            int result;
            result = FAttributes.Add(new TElKMIPUniqueIdentifierAttribute(UniqueIdentifier));
            return result;
        }
        
        /// <summary>
        /// Index is handed to the attribute constructor. GetItemIndexByNameIndex compares an
        /// attribute's Index property, so different values let attributes of the same name be
        /// looked up separately.
        /// </summary>
        public int AddName(string NameValue, int NameType, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPNameAttribute(NameValue, NameType, Index));
            return result;
        }
        
        public int AddObjectType(int ObjectType)
        {
            int result;
            result = FAttributes.Add(new TElKMIPObjectTypeAttribute(ObjectType));
            return result;
        }
        
        public int AddCryptographicAlgorithm(int CryptographicAlgorithm)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCryptographicAlgorithmAttribute(CryptographicAlgorithm));
            return result;
        }
        
        public int AddCryptographicLength(int CryptographicLength)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCryptographicLengthAttribute(CryptographicLength));
            return result;
        }
        
        /// <summary>
        /// Unlike the other helpers, this one creates the attribute empty and sets its two fields
        /// afterwards on the stored item, found again through the position Add returned.
        /// </summary>
        public int AddCryptographicDomainParameters(int QLength, int RecommendedCurve)
        {
            TElKMIPAttributesList _ = this;
            int index; int result;
            index = FAttributes.Add(new TElKMIPCryptographicDomainParametersAttribute());
            (_.GetItems(index) as TElKMIPCryptographicDomainParametersAttribute).QLength = QLength;
            (_.GetItems(index) as TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve = RecommendedCurve;
            result = index;
            return result;
        }
        
        public int AddCertificateType(int CertificateType)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCertificateTypeAttribute(CertificateType));
            return result;
        }
        
        public int AddCertificateLength(int CertificateLength)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCertificateLengthAttribute(CertificateLength));
            return result;
        }
        
        public int AddX509CertificateIdentifier(byte [] IssuerDistinguishedName, byte [] CertificateSerialNumber)
        {
            int result;
            result = FAttributes.Add(new TElKMIPX509CertificateIdentifierAttribute(IssuerDistinguishedName, CertificateSerialNumber));
            return result;
        }
        
        public int AddX509CertificateSubject(byte [] SubjectDistinguishedName, byte [][] SubjectAlternativeName)
        {
            int result;
            result = FAttributes.Add(new TElKMIPX509CertificateSubjectAttribute(SubjectDistinguishedName, SubjectAlternativeName));
            return result;
        }
        
        public int AddX509CertificateIssuer(byte [] IssuerDistinguishedName, byte [][] IssuerAlternativeName)
        {
            int result;
            result = FAttributes.Add(new TElKMIPX509CertificateIssuerAttribute(IssuerDistinguishedName, IssuerAlternativeName));
            return result;
        }
        
        public int AddDigitalSignatureAlgorithm(int DigitalSignatureAlgorithm, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPDigitalSignatureAlgorithmAttribute(DigitalSignatureAlgorithm, Index));
            return result;
        }
        
        public int AddDigest(int HashingAlgorithm, byte [] Value, int KeyFormatType, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPDigestAttribute(HashingAlgorithm, Value, KeyFormatType, Index));
            return result;
        }
        
        public int AddCryptographicUsageMask(int CryptographicUsageMask)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCryptographicUsageMaskAttribute(CryptographicUsageMask));
            return result;
        }
        
        public int AddLeaseTime(int LeaseTime)
        {
            int result;
            result = FAttributes.Add(new TElKMIPLeaseTimeAttribute(LeaseTime));
            return result;
        }
        
        public int AddUsageLimits(long ULTotal, long ULCount, int ULUnit)
        {
            int result;
            result = FAttributes.Add(new TElKMIPUsageLimitsAttribute(ULTotal, ULCount, ULUnit));
            return result;
        }
        
        public int AddState(int State)
        {
            int result;
            result = FAttributes.Add(new TElKMIPStateAttribute(State));
            return result;
        }
        
        public int AddInitialDate(DateTime InitialDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPInitialDateAttribute(InitialDate));
            return result;
        }
        
        public int AddActivationDate(DateTime ActivationDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPActivationDateAttribute(ActivationDate));
            return result;
        }
        
        public int AddProcessStartDate(DateTime ProcessStartDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPProcessStartDateAttribute(ProcessStartDate));
            return result;
        }
        
        public int AddProtectStopDate(DateTime ProtectStopDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPProtectStopDateAttribute(ProtectStopDate));
            return result;
        }
        
        public int AddDeactivationDate(DateTime DeactivationDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPDeactivationDateAttribute(DeactivationDate));
            return result;
        }
        
        public int AddDestroyDate(DateTime DestroyDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPDestroyDateAttribute(DestroyDate));
            return result;
        }
        
        public int AddCompromiseOccurrenceDate(DateTime CompromiseOccurrenceDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCompromiseOccurrenceDateAttribute(CompromiseOccurrenceDate));
            return result;
        }
        
        public int AddCompromiseDate(DateTime CompromiseDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPCompromiseDateAttribute(CompromiseDate));
            return result;
        }
        
        public int AddRevocationReason(int ReasonCode, string Message = "")
        {
            int result;
            result = FAttributes.Add(new TElKMIPRevocationReasonAttribute(ReasonCode, Message));
            return result;
        }
        
        public int AddArchiveDate(DateTime ArchiveDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPArchiveDateAttribute(ArchiveDate));
            return result;
        }
        
        public int AddObjectGroup(string ObjectGroup, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPObjectGroupAttribute(ObjectGroup, Index));
            return result;
        }
        
        public int AddFresh(bool Fresh)
        {
            int result;
            result = FAttributes.Add(new TElKMIPFreshAttribute(Fresh));
            return result;
        }
        
        public int AddLink(int LinkType, string ObjectIdentifier, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPLinkAttribute(LinkType, ObjectIdentifier, Index));
            return result;
        }
        
        public int AddApplicationSpecificInformation(string ApplicationNamespace, string ApplicationData, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPApplicationSpecificInformationAttribute(ApplicationNamespace, ApplicationData, Index));
            return result;
        }
        
        public int AddContactInformation(string ContactInformation)
        {
            int result;
            result = FAttributes.Add(new TElKMIPContactInformationAttribute(ContactInformation));
            return result;
        }
        
        public int AddLastChangeDate(DateTime LastChangeDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPLastChangeDateAttribute(LastChangeDate));
            return result;
        }
        
        public int AddAlternativeName(string NameValue, int NameType, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPAlternativeNameAttribute(NameValue, NameType, Index));
            return result;
        }
        
        public int AddKeyValuePresent(bool KeyValuePresent)
        {
            int result;
            result = FAttributes.Add(new TElKMIPKeyValuePresentAttribute(KeyValuePresent));
            return result;
        }
        
        public int AddKeyValueLocation(string LocationValue, int LocationType, int Index = 0)
        {
            int result;
            result = FAttributes.Add(new TElKMIPKeyValueLocationAttribute(LocationValue, LocationType, Index));
            return result;
        }
        
        public int AddOriginalCreationDate(DateTime OriginalCreationDate)
        {
            int result;
            result = FAttributes.Add(new TElKMIPOriginalCreationDateAttribute(OriginalCreationDate));
            return result;
        }
        
        public int AddRNGParameters(int RNGAlgorithm)
        {
            int result;
            result = FAttributes.Add(new TElKMIPRNGParametersAttribute(RNGAlgorithm));
            return result;
        }
        
        /// <summary>
        /// Removes every reference from the list and leaves Count at 0; unlike Remove, it does not
        /// pass the items to Free.
        /// </summary>
        public void Clear()
        {
            FAttributes.Clear();
        }
        
        /// <summary>
        /// Read-only indexer exposed under the name Items; like GetItems, it returns null for
        /// positions at or past Count.
        /// </summary>
        [IndexerNameAttribute("Items")]
        public TElKMIPAttribute this[int Index]
        {
            get {
                TElKMIPAttributesList _ = this;
                return _.GetItems(Index);
            }
        }
        
        /// <summary>
        /// Searches from StartPos for the first attribute whose Name equals Name, using string
        /// equality, and returns its position or -1. A StartPos at or past Count returns -1 without
        /// checking any item. To walk all matches, call again with the last result plus one. For
        /// names A, B, A, a search for A from 0 gives 0, from 1 gives 2 and from 3 gives -1.
        /// </summary>
        public int GetItemIndexByName(string Name, int StartPos = 0)
        {
            TElKMIPAttributesList _ = this; int i; int result;
            result = -1;
            int _t_i = FAttributes.Count - 1;
            i = StartPos;
            if (i <= _t_i)
            {
                _t_i++;
                do
                {
                    if (_.GetItems(i).Name == Name)
                    {
                        result = i;
                        break;
                    }
                    
                    i++;
                }
                while (!(i == _t_i));
            }
            
            return result;
        }
        
        /// <summary>
        /// Same search as GetItemIndexByName, returning the attribute itself, or null when nothing
        /// matches from StartPos on.
        /// </summary>
        public TElKMIPAttribute GetItemByName(string Name, int StartPos = 0)
        {
            TElKMIPAttributesList _ = this; int i; TElKMIPAttribute result;
            i = _.GetItemIndexByName(Name, StartPos);
            if (i > -1)
            {
                result = _.GetItems(i);
            }
            else
            {
                result = null;
            }
            
            return result;
        }
        
        /// <summary>
        /// Scans the whole list from position 0 for the first attribute whose Name and Index both
        /// match. For names A, A with Index values 0 and 1, a search for A with Index 1 returns 1,
        /// and with Index 2 returns -1.
        /// </summary>
        public int GetItemIndexByNameIndex(string Name, int Index)
        {
            TElKMIPAttributesList _ = this; int i; int result;
            result = -1;
            int _t_i = FAttributes.Count - 1;
            i = 0;
            if (i <= _t_i)
            {
                _t_i++;
                do
                {
                    if (_.GetItems(i).Name == Name && _.GetItems(i).Index == Index)
                    {
                        result = i;
                        break;
                    }
                    
                    i++;
                }
                while (!(i == _t_i));
            }
            
            return result;
        }
        
        /// <summary>
        /// Item form of GetItemIndexByNameIndex; null when no attribute matches both Name and
        /// Index.
        /// </summary>
        public TElKMIPAttribute GetItemByNameIndex(string Name, int Index)
        {
            TElKMIPAttributesList _ = this; int i; TElKMIPAttribute result;
            i = _.GetItemIndexByNameIndex(Name, Index);
            if (i > -1)
            {
                result = _.GetItems(i);
            }
            else
            {
                result = null;
            }
            
            return result;
        }
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// Number of stored attributes, read from the backing ArrayList through GetCount.
        /// </summary>
        public int Count
        {
            get {
                TElKMIPAttributesList _ = this;
                return _.GetCount();
            }
        }
        #endregion
    }
}
