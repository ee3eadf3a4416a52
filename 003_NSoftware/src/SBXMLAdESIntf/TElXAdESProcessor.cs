/*
 * Extends an existing XAdES signature after it has been signed. It adds timestamps, certificate
 * and revocation references, certificate and revocation values, timestamp validation data and
 * counter-signatures as unsigned signature properties in the XML. Each adder checks the current
 * form, calls EnsureUnsignedSignatureProperties to create missing container elements, and writes
 * through Append, InsertBefore or ReplaceUnsignedSignatureProperty using a formatter re-seeded by
 * ReInitFormatter. It then calls ReloadUnsignedSignatureProperties, which re-reads the XML and
 * recomputes FXAdESForm and FXAdESVersion. Validation data comes from
 * ValidateCertificateAndCollectRevocationInfo, which feeds a certificate validator from a PKI
 * cache that LoadPKICache fills once from the Extract* methods. The retrieve callbacks look in
 * that cache first, then raise user events and add whatever they return to the cache.
 */
using System;

using SBBaseClasses;
using SBLists;
using SBXMLUtils;
using SBXMLDefs;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;
using SBXMLAdES;
using SBCRL;
using SBOCSPClient;
using SBDC;
using SBDCSec;
using SBX509;
using SBTSPClient;
using SBUtils;
using SBStrUtils;
using SBCustomCertStorage;
using SBCertValidator;
using SBOCSPStorage;
using SBCRLStorage;
using SBCryptoProv;

namespace SBXMLAdESIntf
{
    
    /// <summary>
    /// Abstract base shared by XAdES processors: derived classes supply the four timestamp adders,
    /// and GetSignerCertificate also recognises the TElXAdESVerifier derivative and reads its
    /// FVerifier. The fields below are the live state that every adder reads and rewrites, so the
    /// XML element fields, the parsed property objects and FXAdESForm/FXAdESVersion must describe
    /// the same signature at all times.
    /// </summary>
    public abstract class TElXAdESProcessor : TSBComponentBase
    {
        
        
        protected internal int
        FIncluded;
        
        /// <summary>
        /// Option bit mask; this class only tests bit 1, whose state is passed as the boolean
        /// argument when non-V2 complete or attribute certificate references are added.
        /// </summary>
        protected internal int
        FXAdESOptions;
        
        protected internal TElXMLSignaturePolicyId
        FPolicyId;

        protected internal TElXMLSignatureProductionPlace
        FProductionPlace;

        /// <summary>
        /// ReloadUnsignedSignatureProperties calls IsEmpty on this and on FSignerRoleV2 whenever
        /// the signed signature properties are non-empty and SigningCertificateV2 is empty, so both
        /// must be assigned before a reload in that case.
        /// </summary>
        protected internal TElXMLSignatureProductionPlaceV2
        FProductionPlaceV2;

        /// <summary>
        /// Its CertifiedRoles certificates are validated and referenced as attribute certificates
        /// by AddValidationDataRefs and AddValidationDataValues, and are copied into the result by
        /// ExtractAllCertificates; a null or empty role skips all of that.
        /// </summary>
        protected internal TElXMLSignerRole
        FSignerRole;

        protected internal TElXMLSignerRoleV2
        FSignerRoleV2;

        protected internal DateTime
        FSigningTime;

        /// <summary>
        /// Certificates configured for signing; GetSignerCertificate prefers the certificate at the
        /// index of its first chain, and ExtractAllCertificates copies every entry into the
        /// caller's storage.
        /// </summary>
        protected internal TElCustomCertStorage
        FSigningCertificates;

        /// <summary>
        /// When true, Destroy frees FSigningCertificates; otherwise Destroy only drops the
        /// reference.
        /// </summary>
        protected internal bool
        FOwnSigningCertificates;

        /// <summary>
        /// Parsed qualifying properties; almost every public adder dereferences it, and
        /// EnsureUnsignedSignatureProperties throws when it or its XMLElement is null.
        /// </summary>
        protected internal TElXMLQualifyingProperties
        FQualifyingProperties;

        protected internal TElXMLQualifyingPropertiesReferenceList
        FQualifyingPropertiesReferences;

        /// <summary>
        /// Ownership flag for FQualifyingProperties, honoured by Destroy the same way as
        /// FOwnSigningCertificates.
        /// </summary>
        protected internal bool
        FOwnQualifyingProperties;

        /// <summary>
        /// Current XAdES form, recomputed from the unsigned properties by
        /// ReloadUnsignedSignatureProperties; the adders compare it with values such as 3, 5, 7, 8
        /// and 16 to refuse adding a property to a signature whose form already goes beyond it.
        /// </summary>
        protected internal Int16
        FXAdESForm;

        /// <summary>
        /// Selects the timestamp and property layout: 1, 2 and 3/4 take different branches in
        /// AddUnsignedPropertiesTimestamp. V2 timestamps and timestamp validation data raise it to
        /// 4, and any value outside 1 to 4 makes the timestamp switch do nothing.
        /// </summary>
        protected internal Int16
        FXAdESVersion;

        /// <summary>
        /// The ds:SignedInfo element; archive timestamps cover it first, and its parent node is
        /// where ReInitFormatter stops climbing.
        /// </summary>
        protected internal TElXMLDOMElement
        FSignedInfoElement;

        /// <summary>
        /// The ds:SignatureValue element; signature-level timestamps put it first in their covered
        /// data, and counter-signature reference resolution searches for ids within its parent.
        /// </summary>
        protected internal TElXMLDOMElement
        FSignatureValueElement;

        /// <summary>
        /// Signature KeyInfo; archive timestamps cover its element, ExtractAllCertificates and
        /// GetSignerCertificate draw certificates from it, and AddValidationDataValues skips
        /// certificates already present in it.
        /// </summary>
        protected internal TElXMLKeyInfo
        FKeyInfo;

        /// <summary>
        /// References of the signature; archive timestamps add their data, and ds:Object elements
        /// pointed at by one of them are left out of the archive input because the reference
        /// already covers them.
        /// </summary>
        protected internal TElXMLReferenceList
        FReferences;

        /// <summary>
        /// Held as Object but cast to TElXMLObjectList when archive timestamp data is gathered, so
        /// it must hold that type whenever an archive timestamp is added for a version other than
        /// 1.
        /// </summary>
        protected internal Object
        FObjects;


        /// <summary>
        /// Delay in seconds applied by AllowGracePeriod; 0 means no delay.
        /// </summary>
        protected internal int
        FGracePeriod;

        /// <summary>
        /// Copied to the OfflineMode of a validator this class creates; it has no effect on an
        /// assigned FCertificateValidator.
        /// </summary>
        protected internal bool
            FOfflineMode;

        /// <summary>
        /// Canonicalization method passed to version 2, 3 and 4 timestamp objects; the constructor
        /// sets 1.
        /// </summary>
        protected internal Int16
            FTimestampCanonicalizationMethod;

        /// <summary>
        /// Optional extra trust anchors added to every validator run, whether the validator was
        /// created here or supplied.
        /// </summary>
        protected internal TElCustomCertStorage
            FTrustedCertificates;

        /// <summary>
        /// Result memo for GetSignerCertificate, set only when the certificate was found in
        /// FCachedCertificates; ClearPKICache resets it.
        /// </summary>
        protected internal TElX509Certificate
            FCachedSignerCertificate;

        /// <summary>
        /// PKI cache of certificates drawn from the signature and from callbacks; it is filled once
        /// per load cycle, guarded by FCacheLoaded.
        /// </summary>
        protected internal TElMemoryCertStorage
            FCachedCertificates;

        protected internal TElMemoryCRLStorage
            FCachedCRLs;

        /// <summary>
        /// Cached OCSP responses as TElOCSPResponse objects that this class creates and frees
        /// itself in ClearPKICache.
        /// </summary>
        protected internal ArrayList
            FCachedOCSPResponses;

        /// <summary>
        /// Set before the cache is filled so that retrieval callbacks calling LoadPKICache during
        /// extraction return at once instead of recursing.
        /// </summary>
        protected internal bool
            FCacheLoaded;

        /// <summary>
        /// Moment for chain validation; DateTime.MinValue, the constructor default, means the
        /// current UTC time at each validation.
        /// </summary>
        protected internal DateTime
            FValidationMoment;

        protected internal bool
            FForceCompleteChainValidation;

        /// <summary>
        /// When true, the validator this class creates is relaxed, and the adders carry on past an
        /// invalid or valid chain result instead of returning early.
        /// </summary>
        protected internal bool
            FIgnoreChainValidationErrors;
        
        /// <summary>
        /// Optional externally supplied validator; when set, it is used as configured, and only the
        /// cache and trusted certificates are added to it.
        /// </summary>
        protected internal TElX509CertificateValidator
            FCertificateValidator;

        /// <summary>
        /// Validity and reason bits of the most recent chain check; the multi-certificate adders
        /// merge results across several certificates into these two fields.
        /// </summary>
        protected internal TSBCertificateValidity
            FLastCertificateValidity;

        protected internal int
            FLastCertificateValidityReason;
        
        protected internal TSBXAdESBeforeSaveUnsignedPropertyEvent
            FOnBeforeSaveUnsignedProperty;
    
        protected internal TSBXAdESBeforeCertificateValidateEvent
            FOnBeforeCertificateValidate;
                
        protected internal TSBXAdESAfterCertificateValidateEvent
            FOnAfterCertificateValidate;
        
        protected internal TSBXAdESCertificateNeededEvent
            FOnCertificateNeeded;
        
        protected internal TSBXAdESStoreCertificateEvent
            FOnStoreCertificate;
        
        protected internal TSBXAdESStoreCRLEvent
            FOnStoreCRL;
            
        protected internal TSBXAdESStoreOCSPResponseEvent
            FOnStoreOCSPResponse;
        
        /// <summary>
        /// The retrieve events return an object and a mustFree flag; the Do* handlers add the
        /// object to the cache and free the returned instance when mustFree is set.
        /// </summary>
        protected internal TSBXAdESRetrieveCertificateEvent
            FOnRetrieveCertificate;
            
        protected internal TSBXAdESRetrieveCertificateV2Event
            FOnRetrieveCertificateV2;
    
        protected internal TSBXAdESRetrieveCRLEvent
            FOnRetrieveCRL;
            
        protected internal TSBXAdESRetrieveOCSPResponseEvent
            FOnRetrieveOCSPResponse;
    
        /// <summary>
        /// Crypto provider manager handed to every timestamp object created here.
        /// </summary>
        protected internal TElCustomCryptoProviderManager
            FCryptoProviderManager;

        /// <summary>
        /// Derived classes implement the four timestamp kinds; the single-argument overloads
        /// further down forward a null formatter.
        /// </summary>
        public abstract int AddSignatureTimestamp (TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);
        public abstract int AddRefsOnlyTimestamp (TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);
        public abstract int AddSigAndRefsTimestamp (TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);
        public abstract int AddArchiveTimestamp (TElCustomTSPClient ATSPClient, TElXMLCustomFormatter Formatter);

        /// <summary>
        /// Adapter for the object-typed FreeAndNil helper: the reference is passed through an
        /// object local and the result, normally null, is written back, so fields and locals of any
        /// class type can be released in place.
        /// </summary>
        private static void FreeAndNil<T> (ref T Obj) where T : class
        {
            object tmp = Obj;
            SBUtils.__Global.FreeAndNil(ref tmp);
            Obj = (T) tmp;
        }

        /// <summary>
        /// Collects the unsigned properties a timestamp must cover, in document order, plus the
        /// signature parts for archive and signature-level stamps. TimestampID is a bit set: 0x1
        /// with a value above 1 adds earlier SignatureTimeStamps, 0x2 the complete and attribute
        /// refs, 0x40 their V2 forms, 0x4 counter-signatures, other timestamps and values, and 0x20
        /// validation data. When Timestamp is given, only elements lying before it are taken. The
        /// caller owns and frees the returned node set.
        /// </summary>
        protected internal TElXMLNodeSet GetUnsignedObjectsForTimestamping (TElXMLUnsignedSignatureProperties UnsignedSigProp,
            TElXMLGenericTimestamp Timestamp, int TimestampID)
        {
            TElXMLNodeSet result = default(TElXMLNodeSet);
            int index = 0;
            int Index1 = 0;
            int Index2 = 0;
            int tsIndex = 0;
            TElXMLDOMElement temp = null;
            ArrayList unpropList = null;
            // RelativeIndex of the given timestamp element is the cut-off, so an existing
            // timestamp is checked only against the properties that precede it.
            if (Timestamp != null && Timestamp.XMLElement != null)
            {
                tsIndex = Timestamp.XMLElement.RelativeIndex;
            }
            else
            {
                // With no timestamp, as when adding a new one, every existing property passes the
                // "RelativeIndex < tsIndex" test.
                tsIndex = int.MaxValue;
            }

            unpropList = new ArrayList();
            // An odd ID above 1 also covers earlier timestamps. IDs 3, 0x7, 0x27 and 0x41 all
            // take the SignatureTimeStamps.
            if (((TimestampID & 0x1) > 0) && (TimestampID > 1))
            {
                int stop = (int) (UnsignedSigProp.SignatureTimestamps.Count - 1);
                for (index = 0; index <= stop; index++)
                {
                    temp = UnsignedSigProp.SignatureTimestamps[index].XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }
            }

            // Bit 0x2 takes the non-V2 reference properties. For example, ID 3 collects the
            // SignatureTimeStamps via bit 1 and these refs; ID 1 collects nothing here and ends up
            // as the SignatureValue alone.
            if ((TimestampID & 0x2) > 0)
            {
                temp = UnsignedSigProp.CompleteCertificateRefs.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                temp = UnsignedSigProp.CompleteRevocationRefs.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                // Attribute certificate and revocation refs are collected only for versions other
                // than 1.
                if (FXAdESVersion != 1)
                {
                    temp = UnsignedSigProp.AttributeCertificateRefs.XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                    temp = UnsignedSigProp.AttributeRevocationRefs.XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }

            }

            // Bit 0x40 takes the V2 reference properties used by the extended forms; IDs 0x40 and
            // 0x41 reach this branch.
            if ((TimestampID & 0x40) > 0)
            {
                temp = UnsignedSigProp.CompleteCertificateRefsV2.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                temp = UnsignedSigProp.CompleteRevocationRefs.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                temp = UnsignedSigProp.AttributeCertificateRefsV2.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                temp = UnsignedSigProp.AttributeRevocationRefs.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

            }

            // Bit 0x4 is set only by archive IDs (7 and 0x27), which cover every other unsigned
            // property found before the cut-off.
            if ((TimestampID & 0x4) > 0)
            {
                for (Index1 = 0; Index1 <= UnsignedSigProp.CounterSignatures.Count - 1; Index1++)
                {
                    temp = UnsignedSigProp.CounterSignatures[Index1].XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }
                for (Index1 = 0; Index1 <= UnsignedSigProp.SigAndRefsTimestamps.Count - 1; Index1++)
                {
                    temp = UnsignedSigProp.SigAndRefsTimestamps[Index1].XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }
                for (Index1 = 0; Index1 <= UnsignedSigProp.RefsOnlyTimestamps.Count - 1; Index1++)
                {
                    temp = UnsignedSigProp.RefsOnlyTimestamps[Index1].XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }
                // V2 SigAndRefs and RefsOnly timestamps are gathered only when the version is 4.
                if (FXAdESVersion == 4)
                {
                    for (Index1 = 0; Index1 <= UnsignedSigProp.SigAndRefsTimestampsV2.Count - 1; Index1++)
                    {
                        temp = UnsignedSigProp.SigAndRefsTimestampsV2[Index1].XMLElement;
                        if ((temp != null) && (temp.RelativeIndex < tsIndex))
                        {
                            unpropList.Add(temp);
                        }

                    }
                    for (Index1 = 0; Index1 <= UnsignedSigProp.RefsOnlyTimestampsV2.Count - 1; Index1++)
                    {
                        temp = UnsignedSigProp.RefsOnlyTimestampsV2[Index1].XMLElement;
                        if ((temp != null) && (temp.RelativeIndex < tsIndex))
                        {
                            unpropList.Add(temp);
                        }

                    }
                } // if

                temp = UnsignedSigProp.CertificateValues.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                temp = UnsignedSigProp.RevocationValues.XMLElement;
                if ((temp != null) && (temp.RelativeIndex < tsIndex))
                {
                    unpropList.Add(temp);
                }

                // Attribute authority certificate values and attribute revocation values are
                // gathered for versions 3 and 4 only.
                if ((FXAdESVersion == 3) || (FXAdESVersion == 4))
                {
                    temp = UnsignedSigProp.AttrAuthoritiesCertValues.XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                    temp = UnsignedSigProp.AttributeRevocationValues.XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }

                for (Index1 = 0; Index1 <= UnsignedSigProp.ArchiveTimestamps.Count - 1; Index1++)
                {
                    temp = UnsignedSigProp.ArchiveTimestamps[Index1].XMLElement;
                    if ((temp != null) && (temp.RelativeIndex < tsIndex))
                    {
                        unpropList.Add(temp);
                    }

                }
                // Bit 0x20 (ID 0x27) at version 4 also covers the TimeStampValidationData entries
                // and the v1.4.1 archive timestamps.
                if ((FXAdESVersion == 4) && ((TimestampID & 0x20) > 0))
                {
                    for (Index1 = 0; Index1 <= UnsignedSigProp.TimeStampValidationDataList.Count - 1; Index1++)
                    {
                        temp = UnsignedSigProp.TimeStampValidationDataList[Index1].XMLElement;
                        if ((temp != null) && (temp.RelativeIndex < tsIndex))
                        {
                            unpropList.Add(temp);
                        }

                    }
                    for (Index1 = 0; Index1 <= UnsignedSigProp.ArchiveTimestampsV141.Count - 1; Index1++)
                    {
                        temp = UnsignedSigProp.ArchiveTimestampsV141[Index1].XMLElement;
                        if ((temp != null) && (temp.RelativeIndex < tsIndex))
                        {
                            unpropList.Add(temp);
                        }

                    }
                }
    
  
            }

            // The lists are filled property type by property type, so sorting by RelativeIndex
            // restores the order of the elements in the XML before hashing.
            unpropList.Sort(new TXMLElementSortByRelativeIndex());
            result = new TElXMLNodeSet(false);
            for (Index2 = 0; Index2 <= unpropList.Count - 1; Index2++)
            {
                result.Add(unpropList[Index2] as TElXMLDOMElement);
            }

            // Only the temporary list is released; the elements now referenced by the result stay
            // in the document.
            FreeAndNil(ref unpropList);
            // i.e. add signature processing
            if ((TimestampID & 0x7) == 0x7)
            {
                // Archive input starts with SignedInfo. For version 1, the inserts at index 1
                // below run in reverse, leaving SignedInfo, SignedSignatureProperties,
                // SignedDataObjectProperties, SignatureValue, then the sorted unsigned elements.
                result.Insert(0, FSignedInfoElement);
                if (FXAdESVersion == 1)
                {
                    result.Insert(1, FSignatureValueElement);
                    if (FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement != null)
                    {
                        result.Insert(1, FQualifyingProperties.SignedProperties.SignedDataObjectProperties.XMLElement);
                    }

                    if (FQualifyingProperties.SignedProperties.SignedSignatureProperties.XMLElement != null)
                    {
                        result.Insert(1, FQualifyingProperties.SignedProperties.SignedSignatureProperties.XMLElement);
                    }

                }
                else
                {
                    // For later versions the prefix is SignedInfo, SignatureValue and then KeyInfo
                    // when present, followed by the sorted unsigned elements and then the
                    // ds:Object elements appended below.
                    result.Insert(1, FSignatureValueElement);
                    if ((FKeyInfo != null) && (FKeyInfo.XMLElement != null))
                    {
                        result.Insert(2, FKeyInfo.XMLElement);
                    }

                    TElXMLObjectList objList = null;
                    objList = FObjects as TElXMLObjectList;
                    // Walks the ds:Object list to append objects that are not already hashed
                    // through a reference.
                    for (index = 0; index <= objList.Count - 1; index++)
                    {
                        // The object that holds the QualifyingProperties is never appended.
                        if (FQualifyingProperties.XMLElement.ParentNode == objList.get_ObjectsDefault(index).XMLElement)
                        {
                            continue;
                        }

                        // A version 4 document-level archive timestamp (bit 0x20) takes every
                        // remaining object, referenced or not.
                        if ((FXAdESVersion == 4) && ((TimestampID & 0x20) > 0)) // add all the objects to the document-level timestamp.
                        {
                            result.Add(objList.get_ObjectsDefault(index).XMLElement);
                            continue;
                        }

                        // check whether an object's there due to a reference
                        bool refFound = false;
                        // An object counts as referenced when a reference's resolved node is the
                        // object's element, or when the object has a non-empty ID and a reference
                        // URI equals "#" plus that ID.
                        for (Index1 = 0; Index1 <= FReferences.Count - 1; Index1++)
                        {
                            if ((FReferences.get_ReferenceDefault(Index1).URINode == objList.get_ObjectsDefault(index).XMLElement) || (!string.IsNullOrEmpty(objList.get_ObjectsDefault(index).ID) && (FReferences.get_ReferenceDefault(Index1).URI == ("#" + objList.get_ObjectsDefault(index).ID))))
                            {
                                refFound = true;
                                break;
                            }

                        }
                        if (!refFound)
                        {
                            result.Add(objList.get_ObjectsDefault(index).XMLElement);
                        }

                    }
                } // else

            }
            else if ((TimestampID & 0x1) > 0)
            {
                // Signature-level stamps (IDs 1, 3 and 0x41) place the SignatureValue first,
                // before the collected properties.
                result.Insert(0, FSignatureValueElement);
            }

            return result;
        }

        /// <summary>
        /// Adds one timestamp of the kind encoded by TimestampID. It refuses lower-form properties
        /// on forms 8 and 16, and on extended forms maps IDs to their V2 variants. It gathers the
        /// covered elements, picks the insert position, builds the version-specific timestamp, asks
        /// the TSP client for it and stores it. A nonzero TSP result is returned before the reload,
        /// but by then the unsigned container and a raised FXAdESVersion may already be in place.
        /// </summary>
        protected internal int AddUnsignedPropertiesTimestamp (TElCustomTSPClient ATSPClient, int TimestampID, TElXMLCustomFormatter Formatter)
        {
            int result = 0;
            TElXMLTimestamp_v1_2_2 timestampv122 = null;
            TElXMLTimestamp timestampGen = null;
            TElXMLGenericTimestamp genericTimestamp = null;
            TElXMLHashDataInfo hi = null;
            TElXMLInclude idata = null;
            TElXMLNodeSet elemList = null;
            TElXMLDOMElement tempElem = null;
            TElXMLDOMNode tempNode = null;
            string elemName;
            string timestampName = null;
            int Index = 0;
            TElXAdESProcessor self = this;

            #region self-check
            // A SignatureTimeStamp cannot be added to form 8 or 16 once a SigAndRefs timestamp of
            // either kind exists.
            if ((TimestampID == 0x1) && ((FXAdESForm == 8) || (FXAdESForm == 16)) && (((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0))))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            // Refs-only and sig-and-refs timestamps, plain or V2, are refused outright on forms 8
            // and 16.
            if ((((TimestampID == 0x2) || (TimestampID == 0x40)) || (TimestampID == 0x3) || (TimestampID == 0x41)) && ((FXAdESForm == 8) || (FXAdESForm == 16)))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            #endregion
            // The container must exist before the insert-position scan and before the data
            // collection, which reads its children.
            self.EnsureUnsignedSignatureProperties(Formatter);
            // On an extended form, an archive request (7) becomes 0x27 unless the version is
            // already 4, and 2 and 3 become their V2 IDs 0x40 and 0x41.
            if ((TimestampID == 0x7) && ((FXAdESVersion != 4) && (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))))
            {
                TimestampID = 0x27;
            }
            else if ((SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm)) && (TimestampID == 0x2))
            {
                TimestampID = 0x40;
            }
            else if ((SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm)) && (TimestampID == 0x3))
            {
                TimestampID = 0x41;
            }

            // Each of the three IDs produced above forces version 4 before elements are collected,
            // since the collection and the timestamp class depend on the version.
            if (((TimestampID == 0x27) || (TimestampID == 0x40)) || (TimestampID == 0x41))
            {
                FXAdESVersion = (Int16) 4;
            }

            elemList = self.GetUnsignedObjectsForTimestamping(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, null, TimestampID);
            // Element name for the new timestamp. IDs 7 and 0x27 share "ArchiveTimeStamp"; an ID
            // outside these cases leaves the name null.
            switch (TimestampID)
            {
                case 0x1:
                    timestampName = "SignatureTimeStamp";
                    break;
                case 0x2:
                    timestampName = "RefsOnlyTimeStamp";
                    break;
                case 0x3:
                    timestampName = "SigAndRefsTimeStamp";
                    break;
                case 0x7:
                case 0x27:
                    timestampName = "ArchiveTimeStamp";
                    break;
                case 0x40:
                    timestampName = "RefsOnlyTimeStampV2";
                    break;
                case 0x41:
                    timestampName = "SigAndRefsTimeStampV2";
                    break;
            } // case

            #region obtain insert position
            // Finds the first child element that should follow the new timestamp; when none is
            // found (tempElem stays null), the timestamp is appended at the end of the container.
            tempElem = null;
            switch (TimestampID)
            {
                // A SignatureTimeStamp goes after any leading CounterSignature,
                // SignaturePolicyStore, SignatureTimeStamp and TimeStampValidationData elements.
                case 0x1:
                    tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
                    if (tempNode != null)
                    {
                        tempNode = tempNode.FirstChild;
                        for (; tempNode != null; tempNode = tempNode.NextSibling)
                        {
                            if (tempNode.NodeType == 1)
                            {
                                elemName = tempNode.LocalName;
                                if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "SignatureTimeStamp") && (elemName != "TimeStampValidationData"))
                                {
                                    tempElem = tempNode as TElXMLDOMElement;
                                    break;
                                }

                            }

                        }

                    } // if
                    break;
                // Refs-only and sig-and-refs timestamps also go after existing timestamps of those
                // kinds and after the non-V2 reference properties.
                case 0x2:
                case 0x3:
                    tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
                    if (tempNode != null)
                    {
                        tempNode = tempNode.FirstChild;
                        for (; tempNode != null; tempNode = tempNode.NextSibling)
                        {
                            if (tempNode.NodeType == 1)
                            {
                                elemName = tempNode.LocalName;
                                if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "RefsOnlyTimeStamp") && (elemName != "SigAndRefsTimeStamp") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteRevocationRefs") && (elemName != "AttributeCertificateRefs") && (elemName != "AttributeRevocationRefs"))
                                {
                                    tempElem = tempNode as TElXMLDOMElement;
                                    break;
                                }

                            }

                        }

                    } // if
                    break;
                // The V2 variants additionally go after the V2 timestamps and the V2 reference
                // properties. Archive IDs fall through with no match and are therefore appended
                // last.
                case 0x40:
                case 0x41:
                    tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
                    if (tempNode != null)
                    {
                        tempNode = tempNode.FirstChild;
                        for (; tempNode != null; tempNode = tempNode.NextSibling)
                        {
                            if (tempNode.NodeType == 1)
                            {
                                elemName = tempNode.LocalName;
                                if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "RefsOnlyTimeStamp") && (elemName != "SigAndRefsTimeStamp") && (elemName != "RefsOnlyTimeStampV2") && (elemName != "SigAndRefsTimeStampV2") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteCertificateRefsV2") && (elemName != "CompleteRevocationRefs") && (elemName != "AttributeCertificateRefs") && (elemName != "AttributeCertificateRefsV2") && (elemName != "AttributeRevocationRefs"))
                                {
                                    tempElem = tempNode as TElXMLDOMElement;
                                    break;
                                }

                            }

                        }

                    } // if
                    break;
            } // case
            #endregion

            try
            {
                #region now do the job:
                // The version picks the timestamp class. A version outside 1 to 4 matches no case,
                // and the method returns 0 without adding anything.
                switch (FXAdESVersion)
                {
                    case 1:
                        #region legacy XAdES timestamp
                        timestampGen = new TElXMLTimestamp(FXAdESVersion, timestampName);
                        try
                        {
                            // insert all signature elements to the hashdatainfo list:
                            if (TimestampID == 0x7)
                            {
                                // For an exact archive ID 7, each signature reference is added as
                                // a hash data entry with a cloned transform chain and the same
                                // URI, data and resolved node.
                                for (Index = 0; Index <= FReferences.Count - 1; Index++)
                                {
                                    hi = new TElXMLHashDataInfo(FXAdESVersion);
                                    // The entry's own chain is freed before being replaced, so the
                                    // new entry holds only the cloned chain.
                                    hi.TransformChain.Free();
                                    hi.TransformChain = FReferences.get_ReferenceDefault(Index).TransformChain.CloneTransforms(SBXMLAdES.__Global.GetXAdESNamespaceURI(FXAdESVersion));
                                    hi.URI = FReferences.get_ReferenceDefault(Index).URI;
                                    hi.URIData = FReferences.get_ReferenceDefault(Index).URIData;
                                    hi.URINode = FReferences.get_ReferenceDefault(Index).URINode;
                                    timestampGen.HashDataInfos.Add(hi);
                                }

                            }

                            // and all the unsigned objects
                            for (Index = 0; Index <= elemList.Count - 1; Index++)
                            {
                                hi = new TElXMLHashDataInfo(FXAdESVersion);
                                var element = elemList[Index] as TElXMLDOMElement;
                                // Every covered element must be addressable as "#Id"; an element
                                // without an Id gets a random decimal number as its Id, which
                                // changes the document.
                                if (string.IsNullOrEmpty(element["Id"]))
                                {
                                    element["Id"] = SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647u));
                                }

                                hi.URI = "#" + element["Id"];
                                hi.URINode = element;
                                timestampGen.HashDataInfos.Add(hi);
                            }

                            // Nonzero means the timestamp could not be obtained; the finally
                            // blocks still free the objects, but nothing is inserted.
                            result = timestampGen.Timestamp(ATSPClient, FCryptoProviderManager, null);
                            if (result != 0)
                            {
                                return result;
                            }

                            // The property is inserted at the position found earlier, or appended
                            // when no later sibling exists.
                            if (tempElem != null)
                            {
                                self.InsertBeforeUnsignedSignatureProperty(timestampGen, tempElem, Formatter);
                            }
                            else
                            {
                                self.AppendUnsignedSignatureProperty(timestampGen, Formatter);
                            }

                        } // try
                        finally {
                            FreeAndNil(ref timestampGen);
                        } // finally
                        #endregion
                        break;
                    case 2:
                        #region XAdES v.1.2.2-style timestamp
                        timestampv122 = new TElXMLTimestamp_v1_2_2(FXAdESVersion, timestampName);
                        try
                        {
                            // Version 2 timestamps work with include entries rather than hash data
                            // entries, and take the configured canonicalization method.
                            timestampv122.CanonicalizationMethod = FTimestampCanonicalizationMethod;
                            // insert all signature elements with URIs to the includes list:
                            if (TimestampID == 0x7)
                            {
                                for (Index = 0; Index <= FReferences.Count - 1; Index++)
                                {
                                    idata = new TElXMLInclude(FXAdESVersion);
                                    idata.ReferencedData = true;
                                    // References are included through "#" plus the reference ID,
                                    // together with the reference object itself.
                                    idata.URI = "#" + FReferences.get_ReferenceDefault(Index).ID;
                                    idata.URIReference = FReferences.get_ReferenceDefault(Index);
                                    timestampv122.Includes.Add(idata);
                                }

                            }

                            // and all the unsigned objects
                            for (Index = 0; Index <= elemList.Count - 1; Index++)
                            {
                                idata = new TElXMLInclude(FXAdESVersion);
                                var element = (elemList[Index]) as TElXMLDOMElement;
                                if (string.IsNullOrEmpty(element["Id"]))
                                {
                                    element["Id"] = SBStrUtils.__Global.IntToStr(SBRandom.__Global.SBRndGenerate(2147483647u));
                                }

                                idata.URI = "#" + element["Id"];
                                idata.URINode = element;
                                timestampv122.Includes.Add(idata);
                            }

                            result = timestampv122.Timestamp(ATSPClient, FCryptoProviderManager, null);
                            if (result != 0)
                            {
                                return result;
                            }

                            if (tempElem != null)
                            {
                                self.InsertBeforeUnsignedSignatureProperty(timestampv122, tempElem, Formatter);
                            }
                            else
                            {
                                self.AppendUnsignedSignatureProperty(timestampv122, Formatter);
                            }

                        } // try
                        finally {
                            FreeAndNil(ref timestampv122);
                        } // finally
                        #endregion
                        break;
                    case 3:
                    case 4:
                        #region XAdES v.1.3.2-style timestamp
                        // At version 4, V2 refs-only and sig-and-refs timestamps are built with
                        // version 3 and the extra true argument; every other case uses the current
                        // version.
                        if ((FXAdESVersion == 4) && (((TimestampID & 0x7) != 0x7) && ((TimestampID == 0x40) || (TimestampID == 0x41))))
                        {
                            genericTimestamp = new TElXMLGenericTimestamp(3, timestampName, true);
                        }
                        else
                        {
                            genericTimestamp = new TElXMLGenericTimestamp(FXAdESVersion, timestampName);
                        }

                        try
                        {
                            // The generic timestamp talks to the TSP client itself, so the client
                            // and crypto provider are attached before Timestamp() is called.
                            genericTimestamp.CryptoProviderManager = FCryptoProviderManager;
                            genericTimestamp.TSPClients.Add(ATSPClient);
                            genericTimestamp.CanonicalizationMethod = FTimestampCanonicalizationMethod;
                            // insert all signature elements with URIs to the includes list:
                            if ((TimestampID & 0x7) == 0x7)
                            {
                                // Archive IDs (7 and 0x27) feed every signature reference first,
                                // then the collected elements, in the order
                                // GetUnsignedObjectsForTimestamping produced.
                                if (FReferences.Count > 0)
                                {
                                    for (Index = 0; Index <= FReferences.Count - 1; Index++)
                                    {
                                        genericTimestamp.AddTimestampData(FReferences.get_ReferenceDefault(Index));
                                    }

                                }

                            }

                            // and all the unsigned objects
                            for (Index = 0; Index <= elemList.Count - 1; Index++)
                            {
                                genericTimestamp.AddTimestampData(elemList[Index] as TElXMLDOMElement);
                            }

                            // The parameterless Timestamp() uses the clients attached above; a
                            // nonzero value is passed back to the caller as the result.
                            result = genericTimestamp.Timestamp();
                            if (result != 0)
                            {
                                return result;
                            }

                            if (tempElem != null)
                            {
                                self.InsertBeforeUnsignedSignatureProperty(genericTimestamp, tempElem, Formatter);
                            }
                            else
                            {
                                self.AppendUnsignedSignatureProperty(genericTimestamp, Formatter);
                            }

                        } // try
                        finally {
                            FreeAndNil(ref genericTimestamp);
                        } // finally
                        #endregion
                        break;
                } // case
                #endregion
            } // try
            finally {
                // The node set is freed on every path, including the early returns inside the
                // switch.
                FreeAndNil(ref elemList);
                SBUtils.__Global.ReleaseString(ref timestampName);
            } // finally
            // Re-reads the container so that the new timestamp appears in the parsed lists and
            // FXAdESForm reflects it.
            ReloadUnsignedSignatureProperties();

            return result;
        }

        /// <summary>
        /// Fills the PKI cache once from the values, references and validation data in the
        /// signature; call ClearPKICache to force a reload.
        /// </summary>
        protected internal virtual void LoadPKICache ()
        {
            if (FCacheLoaded)
            {
                return;
            }

            // The flag is set before extraction because the reference extractors call DoRetrieve*,
            // which calls LoadPKICache again; the early return stops that recursion.
            FCacheLoaded = true;
            ExtractAllCertificates(FCachedCertificates);
            ExtractAllCRLs(FCachedCRLs);
            ExtractAllOCSPResponses(FCachedOCSPResponses);
        }

        /// <summary>
        /// Convenience form: include certificates, CRLs and OCSP responses, and allow no
        /// duplicates.
        /// </summary>
        protected internal TSBXAdESValidity AddTimestampValidationData (ArrayList TSPInfos, String URI, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result;
            TElXAdESProcessor self = this;
            result = self.AddTimestampValidationData(TSPInfos, URI, true, true, true, false, false, false, Formatter);
            return result;
        }

        /// <summary>
        /// Validates each TSA signer certificate from the given timestamp infos. It collects the
        /// certificates, CRLs and OCSP responses used, drops those already present in the signature
        /// unless duplicates are allowed, and writes them into one TimeStampValidationData element
        /// with the given URI. It returns Invalid at the first invalid chain and Valid as soon as
        /// one chain validates, unless IgnoreChainValidationErrors is set; otherwise it returns
        /// Incomplete.
        /// </summary>
        protected internal TSBXAdESValidity AddTimestampValidationData (ArrayList TSPInfos, String URI, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TSBXAdESValidity result = default(TSBXAdESValidity);
            TElClientTSPInfo TSPInfo = null;
            // The Last* fields are reset here and then accumulated across all TSA certificates in
            // the loop.
            self.FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            self.FLastCertificateValidityReason = 0;
            // A null list is Invalid rather than an error, and no XML is changed.
            if (TSPInfos == null)
            {
                result = TSBXAdESValidity.xsvInvalid;
                return result;
            }

            #region self-check
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            #endregion
            // Incomplete is the running state; only an Invalid chain (or a Valid one that skips
            // the ignore check) changes what the method returns.
            result = TSBXAdESValidity.xsvIncomplete;
            LoadPKICache();

            // Always created, even when certificates are not to be written, because it also
            // supplies the timestamp certificates to the validator as known certificates.
            TElMemoryCertStorage tmpCertStorage = new TElMemoryCertStorage(null);
            TElCustomCertStorage omitDuplicatesCertPool = null;
            TElCustomCRLStorage omitDuplicatesCRLPool = null;
            ArrayList omitDuplicatesOCSPPool = null;
            // A null pool means that kind of data is neither collected nor written.
            if (IncludeCerts)
            {
                omitDuplicatesCertPool = tmpCertStorage;
            }

            if (IncludeCRLs)
            {
                omitDuplicatesCRLPool = new TElMemoryCRLStorage();
            }

            if (IncludeOCSPResponses)
            {
                omitDuplicatesOCSPPool = new ArrayList();
            }

            try
            {
                // Each TSP info must be a TElClientTSPInfo; its embedded certificates are added
                // once each to the working storage before its signer is validated.
                for (int tspInfo = 0; tspInfo <= TSPInfos.Count - 1; tspInfo++)
                {
                    TSPInfo = TSPInfos[tspInfo] as TElClientTSPInfo;
                    for (int cert = 0; cert <= TSPInfo.Certificates.Count - 1; cert++)
                    {
                        if (tmpCertStorage.IndexOf(TSPInfo.Certificates[cert]) < 0)
                        {
                            tmpCertStorage.Add(TSPInfo.Certificates[cert], true);
                        }

                    }

                    // The previous merged state is saved because the validation call below
                    // overwrites the Last* fields with this certificate's result alone.
                    int reason = self.FLastCertificateValidityReason;
                    TSBCertificateValidity validity = self.FLastCertificateValidity;
                    // Validation appends the certificates, CRLs and OCSP responses it used to the
                    // pools, so the pools grow across all TSA certificates.
                    TSBXAdESValidity revStatus = self.ValidateCertificateAndCollectRevocationInfo(TSPInfo.GetSignerCertificate(), tmpCertStorage, omitDuplicatesCRLPool, omitDuplicatesOCSPPool);
                    if ((revStatus == TSBXAdESValidity.xsvValid) && (result == TSBXAdESValidity.xsvIncomplete))
                    {
                        result = TSBXAdESValidity.xsvIncomplete;
                    }
                    else if (revStatus == TSBXAdESValidity.xsvInvalid)
                    {
                        result = TSBXAdESValidity.xsvInvalid;
                    }

                    // Stops at the first result other than Incomplete unless chain errors are
                    // ignored, which lets later TSA certificates still be processed.
                    if ((result != TSBXAdESValidity.xsvIncomplete) && ((FIgnoreChainValidationErrors == false)))
                    {
                        return result;
                    }

                    // Merges the saved state with this certificate's result; reason bits are ORed,
                    // so earlier masks 2 and 4 give 6.
                    self.FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(self.FLastCertificateValidity, validity);
                    self.FLastCertificateValidityReason |= reason;
                    // The TSA's own signing certificate is removed so that it is not written into
                    // the validation data.
                    int tsaCertIndex = tmpCertStorage.IndexOf(TSPInfo.GetSignerCertificate());
                    if (tsaCertIndex >= 0)
                    {
                        tmpCertStorage.Remove(tsaCertIndex);
                    }

                } // for
                // Duplicate pruning compares the pool with everything already extracted from the
                // signature, not just with the PKI cache.
                if (((AllowCertsDuplication == false) && omitDuplicatesCertPool != null) && (omitDuplicatesCertPool.Count > 0))
                {
                    var existingCerts = new TElMemoryCertStorage(null);
                    try
                    {
                        ExtractAllCertificates(existingCerts);
                        // Walks backwards so that removing an entry never shifts an index still to
                        // be visited.
                        for (int cert = omitDuplicatesCertPool.Count - 1; cert >= 0; cert--)
                        {
                            if (existingCerts.IsPresent(omitDuplicatesCertPool[cert]))
                            {
                                omitDuplicatesCertPool.Remove(cert);
                            }

                        }
                    } // try
                    finally {
                        FreeAndNil(ref existingCerts);
                    } // finally
                } // if

                if (((AllowCRLsDuplication == false) && omitDuplicatesCRLPool != null) && (omitDuplicatesCRLPool.Count > 0))
                {
                    var existingCRLs = new TElMemoryCRLStorage();
                    try
                    {
                        self.ExtractAllCRLs(existingCRLs);
                        for (int crl = omitDuplicatesCRLPool.Count - 1; crl >= 0; crl--)
                        {
                            if (existingCRLs.IndexOf(omitDuplicatesCRLPool[crl]) >= 0)
                            {
                                omitDuplicatesCRLPool.Remove(crl);
                            }

                        }
                    } // try
                    finally {
                        FreeAndNil(ref existingCRLs);
                    } // finally
                } // if

                if (((AllowOCSPResponsesDuplication == false) && omitDuplicatesOCSPPool != null) && (omitDuplicatesOCSPPool.Count > 0))
                {
                    var existingResponses = new TElOCSPResponseStorage();
                    try
                    {
                        self.ExtractAllOCSPResponses(existingResponses);
                        for (int ocsp = omitDuplicatesOCSPPool.Count - 1; ocsp >= 0; ocsp--)
                        {
                            // Pool entries are objects this class created during validation, so a
                            // pruned response is freed before its slot is removed.
                            if (existingResponses.IndexOf(omitDuplicatesOCSPPool[ocsp] as TElOCSPResponse) >= 0)
                            {
                                (omitDuplicatesOCSPPool[ocsp] as TElOCSPResponse).Free();
                                omitDuplicatesOCSPPool[ocsp] = null;
                                omitDuplicatesOCSPPool.RemoveAt(ocsp);
                            }

                        }
                    } // try
                    finally {
                        FreeAndNil(ref existingResponses);
                    } // finally
                } // if

                // Writes the surviving data; that overload returns without touching the XML when
                // all three pools are null or empty.
                self.AddTimestampValidationData(omitDuplicatesCertPool, omitDuplicatesCRLPool, omitDuplicatesOCSPPool, URI, Formatter);
            } // try
            finally {
                // Frees the remaining OCSP objects and the pools on every path, including early
                // returns; the certificate pool is the same object as tmpCertStorage, so it is
                // freed only once.
                if (omitDuplicatesOCSPPool != null)
                {
                    for (int ocsp = 0; ocsp <= omitDuplicatesOCSPPool.Count - 1; ocsp++)
                    {
                        (omitDuplicatesOCSPPool[ocsp] as TElOCSPResponse).Free();
                        omitDuplicatesOCSPPool[ocsp] = null;
                    }

                    omitDuplicatesOCSPPool.Clear();
                }

                FreeAndNil(ref omitDuplicatesOCSPPool);
                FreeAndNil(ref omitDuplicatesCRLPool);
                FreeAndNil(ref tmpCertStorage);
            } // finally
            return result;
        }

        /// <summary>
        /// Uses defaults: include all three kinds, allow no duplication, no formatter.
        /// </summary>
        public TSBXAdESValidity AddTimestampValidationData ()
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            result = this.AddTimestampValidationData(true, true, true, false, false, false, null);
            return result;
        }

        public TSBXAdESValidity AddTimestampValidationData (TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            result = this.AddTimestampValidationData(true, true, true, false, false, false, Formatter);
            return result;
        }

        /// <summary>
        /// Details is a bit mask: 1 certificates, 2 CRLs, 4 OCSP, 8, 16 and 32 allow duplicates of
        /// each kind. For example, 7 includes all three kinds and prunes duplicates, and 15 also
        /// keeps duplicate certificates.
        /// </summary>
        public TSBXAdESValidity AddTimestampValidationData (Int16 Details, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            result = this.AddTimestampValidationData(((1 & Details) > 0), ((2 & Details) > 0), ((4 & Details) > 0), ((8 & Details) > 0), ((16 & Details) > 0), ((32 & Details) > 0), Formatter);
            return result;
        }

        /// <summary>
        /// Gathers the TSP infos of every timestamp on the signature, both signed data-object
        /// timestamps and unsigned timestamps of all kinds. It validates their TSAs through the
        /// list overload with an empty URI and frees the infos afterwards. When none of the include
        /// flags is set, it returns Incomplete without changes.
        /// </summary>
        public virtual TSBXAdESValidity AddTimestampValidationData (bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication, bool AllowOCSPResponsesDuplication, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
            self.FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            self.FLastCertificateValidityReason = 0;
            if ((IncludeCerts == false) && ((IncludeCRLs == false)) && ((IncludeOCSPResponses == false)))
            {
                return result;
            }

            // The signed data-object properties hold the IndividualDataObjects and AllDataObjects
            // timestamps loaded below.
            var SignedSigProp = FQualifyingProperties.SignedProperties.SignedDataObjectProperties;
            var UnsignedSigProp = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;

            ArrayList tspInfos = new ArrayList();
            try
            {
                // Infos are appended in this fixed order, so TSA results and merged validity
                // reasons follow it.
                self.LoadTimestampInfos(tspInfos, SignedSigProp.IndividualDataObjectsTimestamps);
                self.LoadTimestampInfos(tspInfos, SignedSigProp.AllDataObjectsTimestamps);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.SignatureTimestamps);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.RefsOnlyTimestamps);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.RefsOnlyTimestampsV2);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.SigAndRefsTimestamps);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.SigAndRefsTimestampsV2);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.ArchiveTimestamps);
                self.LoadTimestampInfos(tspInfos, UnsignedSigProp.ArchiveTimestampsV141);

                // The empty URI means the TimeStampValidationData element gets no URI attribute.
                result = self.AddTimestampValidationData(tspInfos, "", IncludeCerts, IncludeCRLs, IncludeOCSPResponses, AllowCertsDuplication, AllowCRLsDuplication, AllowOCSPResponsesDuplication, Formatter);
            } // try
            finally {
                // The infos were produced by LoadTimestampInfos for this call, so each one is
                // freed here.
                for (int tiIndex = 0; tiIndex <= tspInfos.Count - 1; tiIndex++)
                {
                    (tspInfos[tiIndex] as TElClientTSPInfo).Free();
                    tspInfos[tiIndex] = null;
                }

                FreeAndNil(ref tspInfos);
            } // finally
            return result;
        }

        /// <summary>
        /// Wraps one TSP info in a temporary list; only the list is released, and the caller keeps
        /// responsibility for TSPInfo.
        /// </summary>
        public TSBXAdESValidity AddTimestampValidationData (TElClientTSPInfo TSPInfo, String URI, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            ArrayList tspInfos = new ArrayList();
            try
            {
                tspInfos.Add(TSPInfo);
                return self.AddTimestampValidationData(tspInfos, URI, Formatter);
            } // try
            finally {
                FreeAndNil(ref tspInfos);
            } // finally
        }

        public void AddTimestampValidationData (TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            self.AddTimestampValidationData(Certs, CRLs, OCSPResponses, "", Formatter);
        }

        /// <summary>
        /// Writes one TimeStampValidationData property holding the given certificates, CRLs and
        /// OCSP responses (a list of TElOCSPResponse), with an optional URI. Versions 1 and 2 are
        /// rejected and version 3 is raised to 4. Nothing happens when all three inputs are null or
        /// empty.
        /// </summary>
        public void AddTimestampValidationData (TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses, String URI, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            if (((Certs == null || Certs.Count == 0)) && ((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            // This property exists only from version 3 on; lower versions raise an error before
            // anything is created.
            if (FXAdESVersion < 3)
            {
                throw new EElXMLAdESError(726273, "Invalid XAdES version");
            }

            if (FXAdESVersion == 3)
            {
                FXAdESVersion = (Int16) 4;
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var validationData = new TElXMLTimeStampValidationData(FXAdESVersion);
            // The object joins the parsed list before it is written; the reload at the end
            // re-parses the list from XML anyway.
            FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.TimeStampValidationDataList.Add(validationData);
            if (URI != null && URI.Length > 0)
            {
                validationData.URI = URI;
            }

            // Certificate values are filled only when a storage was given; revocation values are
            // filled from whichever of the two lists is non-null.
            TElXMLCertificateValues certValues = default(TElXMLCertificateValues);
            if (Certs != null)
            {
                certValues = validationData.CertificateValues;
                for (int index = 0; index <= Certs.Count - 1; index++)
                {
                    certValues.EncapsulatedX509Certificates.AddCertificate(Certs[index], FXAdESVersion);
                }

            }

            TElXMLRevocationValues revValues = validationData.RevocationValues;
            if (CRLs != null)
            {
                for (int index = 0; index <= CRLs.Count - 1; index++)
                {
                    revValues.CRLValues.AddCRL(CRLs[index], FXAdESVersion);
                }

            }

            if (OCSPResponses != null)
            {
                TElOCSPResponse response = default(TElOCSPResponse);
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    response = (TElOCSPResponse) OCSPResponses[index];
                    revValues.OCSPValues.AddOCSPResponse(response, FXAdESVersion);
                }

            }

            // Validation data always goes at the end of the container, after every existing
            // unsigned property.
            self.AppendUnsignedSignatureProperty(validationData, Formatter);
            ReloadUnsignedSignatureProperties();
        }

        /// <summary>
        /// Same as the overload above, but takes OCSP responses from a TElOCSPResponseStorage,
        /// which needs no per-item cast.
        /// </summary>
        public void AddTimestampValidationData (TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, String URI, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            if (((Certs == null || Certs.Count == 0)) && ((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if (FXAdESVersion < 3)
            {
                throw new EElXMLAdESError(726273, "Invalid XAdES version");
            }

            if (FXAdESVersion == 3)
            {
                FXAdESVersion = (Int16) 4;
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var validationData = new TElXMLTimeStampValidationData(FXAdESVersion);
            FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.TimeStampValidationDataList.Add(validationData);
            if (URI != null && URI.Length > 0)
            {
                validationData.URI = URI;
            }

            TElXMLCertificateValues certValues = default(TElXMLCertificateValues);
            if (Certs != null)
            {
                certValues = validationData.CertificateValues;
                for (int index = 0; index <= Certs.Count - 1; index++)
                {
                    certValues.EncapsulatedX509Certificates.AddCertificate(Certs[index], FXAdESVersion);
                }

            }

            TElXMLRevocationValues revValues = validationData.RevocationValues;
            if (CRLs != null)
            {
                for (int index = 0; index <= CRLs.Count - 1; index++)
                {
                    revValues.CRLValues.AddCRL(CRLs[index], FXAdESVersion);
                }

            }

            if (OCSPResponses != null)
            {
                TElOCSPResponse response = default(TElOCSPResponse);
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    response = OCSPResponses[index];
                    revValues.OCSPValues.AddOCSPResponse(response, FXAdESVersion);
                }

            }

            self.AppendUnsignedSignatureProperty(validationData, Formatter);
            ReloadUnsignedSignatureProperties();
        }

        /// <summary>
        /// Appends to TSPInfos every non-null timestamp info from a timestamp list. Generic
        /// timestamps may carry several infos each, other timestamps one. A null list adds nothing.
        /// The caller owns and frees the collected infos.
        /// </summary>
        protected internal void LoadTimestampInfos (ArrayList TSPInfos, TElXMLCustomTimestampList Timestamps)
        {
            if (Timestamps == null)
            {
                return;
            }

            TElXMLGenericTimestampList genTimestamps = null;
            TElClientTSPInfo info = null;
            for (int index1 = 0; index1 <= Timestamps.Count - 1; index1++)
            {
                // The type test is repeated for each item; generic lists are read through their
                // per-timestamp info count.
                if (Timestamps is TElXMLGenericTimestampList)
                {
                    genTimestamps = Timestamps as TElXMLGenericTimestampList;
                    for (int index2 = 0; index2 <= genTimestamps[index1].TimestampInfoCount - 1; index2++)
                    {
                        info = genTimestamps[index1].GetTimestampInfo(index2);
                        if (info != null)
                        {
                            TSPInfos.Add(info);
                        }

                    }

                }
                else
                {
                    info = Timestamps[index1].GetTimestampInfo();
                    if (info != null)
                    {
                        TSPInfos.Add(info);
                    }

                } // else
            } // for
        }

        /// <summary>
        /// Rebuilds the formatter's element stack to match Element's ancestors, so that indentation
        /// of newly inserted nodes matches their depth. The stack is cleared, a null base entry is
        /// pushed, and then the ancestors are pushed from the outermost down. A null formatter
        /// makes this a no-op.
        /// </summary>
        protected internal void ReInitFormatter (TElXMLCustomFormatter Formatter, TElXMLDOMElement Element)
        {
            #region ReInitFormatter.PushAncestors (local routine)
            // Recurses up first and pushes on the way back, so outer elements land on the stack
            // before inner ones.
            void PushAncestors (TElXMLDOMNode Node)
            {
                // Climbing stops at the parent of SignedInfo (the signature element) or at a node
                // without a parent, whichever comes first.
                if ((Node.ParentNode != null) && ((Node != FSignedInfoElement.ParentNode)))
                {
                    PushAncestors(Node.ParentNode);
                }

                // Only element nodes (DOM type 1) are pushed; the document node reached at the top
                // is skipped.
                if (Node.NodeType == 1)
                {
                    TElXMLCustomFormatter.Push(Formatter, Node as TElXMLDOMElement);
                }

            }
            #endregion


            if (Formatter == null)
            {
                return;
            }

            TElXMLCustomFormatter.Clear(Formatter);
            TElXMLCustomFormatter.Push(Formatter, null);
            // With no element, or a detached element when no SignedInfo is known, the stack keeps
            // only the null base entry.
            if ((Element == null) || ((Element.ParentNode == null) && (FSignedInfoElement == null)))
            {
                return;
            }

            // Starts from the parent because the stack must describe the container the new node is
            // inserted into, not the node itself.
            PushAncestors(Element.ParentNode);
        }

        /// <summary>
        /// Creates the UnsignedProperties and UnsignedSignatureProperties elements when they are
        /// missing, so later inserts have a parent. It throws when the qualifying properties are
        /// absent or not yet in XML. It does nothing when the unsigned signature properties element
        /// already exists.
        /// </summary>
        protected internal void EnsureUnsignedSignatureProperties (TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            // The inner element is tested first; when it exists, the outer one does too, and
            // nothing is done.
            if (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement == null)
            {
                var document = FQualifyingProperties.XMLElement.OwnerDocument;
                if (FQualifyingProperties.UnsignedProperties.XMLElement == null)
                {
                    // The formatter is re-seeded for the QualifyingProperties level before
                    // UnsignedProperties is written under it.
                    self.ReInitFormatter(Formatter, FQualifyingProperties.XMLElement);
                    TElXMLDOMNode lastNode = FQualifyingProperties.XMLElement.LastChild;
                    // When the last child is a whitespace-only text node (DOM type 3), the new
                    // element goes before it, so the closing tag keeps its indentation.
                    if ((lastNode != null && lastNode.NodeType == 3) && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(lastNode.NodeValue)))
                    {
                        TElXMLCustomFormatter.InsertBefore(Formatter, FQualifyingProperties.XMLElement, lastNode, FQualifyingProperties.UnsignedProperties, document);
                    }
                    else
                    {
                        TElXMLCustomFormatter.AppendElement(Formatter, FQualifyingProperties.XMLElement, FQualifyingProperties.UnsignedProperties, document);
                    }

                }

                // Checked again because UnsignedProperties may have existed already while its
                // child did not.
                if (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement == null)
                {
                    self.ReInitFormatter(Formatter, FQualifyingProperties.UnsignedProperties.XMLElement);
                    var unsignedPropsElement = FQualifyingProperties.UnsignedProperties.XMLElement;
                    TElXMLDOMNode lastNode = unsignedPropsElement.LastChild;
                    if ((lastNode != null && lastNode.NodeType == 3) && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(lastNode.NodeValue)))
                    {
                        TElXMLCustomFormatter.InsertBefore(Formatter, unsignedPropsElement, lastNode, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, document);
                    }
                    else
                    {
                        TElXMLCustomFormatter.AppendElement(Formatter, unsignedPropsElement, FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, document);
                    }

                }

            }

        }

        /// <summary>
        /// Re-parses the unsigned signature properties from XML and derives FXAdESForm and
        /// FXAdESVersion from what is present. Every adder calls it last, so the parsed lists
        /// always match the document after a change.
        /// </summary>
        protected internal virtual void ReloadUnsignedSignatureProperties ()
        {
            FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.LoadFromXML(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement);
            TElXMLSignedSignatureProperties ssp = FQualifyingProperties.SignedProperties.SignedSignatureProperties;
            TElXMLUnsignedSignatureProperties usp = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            // Starts from the form implied by the unsigned properties alone.
            FXAdESForm = usp.XAdESForm;
            // Any V2 signed item (signing certificate, production place or signer role) switches
            // the form to its extended counterpart.
            if ((ssp.IsEmpty() == false) && (ssp.SigningCertificateV2.IsEmpty() == false || FProductionPlaceV2.IsEmpty() == false || FSignerRoleV2.IsEmpty() == false))
            {
                FXAdESForm = SBXMLAdES.__Global.XAdESFormToExtendedForm(FXAdESForm);
                // Extended form 15 is lowered to 14 when there are no V2 sig-and-refs or refs-only
                // timestamps.
                if ((FXAdESForm == 15) && (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count == 0) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count == 0)))
                {
                    FXAdESForm = (Int16) 14;
                }

            }

            // The version comes from the qualifying properties and is raised from 3 to 4 when any
            // item used only at version 4 is found: validation data, V2 timestamps, v1.4.1 archive
            // timestamps or V2 certificate refs.
            FXAdESVersion = FQualifyingProperties.XAdESVersion;
            if (FXAdESVersion == 3 && ((usp.TimeStampValidationDataList != null && usp.TimeStampValidationDataList.Count > 0) || (usp.RefsOnlyTimestampsV2 != null && usp.RefsOnlyTimestampsV2.Count > 0) || (usp.SigAndRefsTimestampsV2 != null && usp.SigAndRefsTimestampsV2.Count > 0) || (usp.ArchiveTimestampsV141 != null && usp.ArchiveTimestampsV141.Count > 0) || !(usp.CompleteCertificateRefsV2.IsEmpty()) || !(usp.AttributeCertificateRefsV2.IsEmpty())))
            {
                FXAdESVersion = (Int16) 4;
            }

        }

        /// <summary>
        /// Adds a counter-signature produced by another TElXMLSigner. It creates an empty
        /// CounterSignature container at the right position and lets the signer save into it, or
        /// start an asynchronous signing there. Unresolved references that target elements of this
        /// signature are resolved first. If signing throws, the empty container is removed again.
        /// It returns the async state, or null in synchronous mode.
        /// </summary>
        protected internal TElDCAsyncState InternalAddCounterSignature (TElXMLProcessor Signer, TElXMLCustomFormatter Formatter, bool AsyncMode, TElDCParameters AsyncParams, byte[] AdditionalData)
        {
            TElXAdESProcessor self = this;
            TElXMLCounterSignature tempSig = null;
            TElXMLDOMNode tempNode = null;
            TElXMLDOMElement temp = null;
            TElXMLReference reference = null;
            string elemName;
            string id = null;
            TElDCAsyncState result = null;
            if (!(Signer is TElXMLSigner))
            {
                throw new EElXMLAdESError(726287, "Signer processor expected");
            }

            // Refused on forms above 7.
            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var signer = (Signer) as TElXMLSigner;
            // A signer bound to this same processor would sign into itself, so it is rejected.
            if (signer.XAdESProcessor == this)
            {
                throw new EElXMLAdESError(724996, "Invalid signer processor argument");
            }

            for (int index = 0; index <= signer.References.Count - 1; index++)
            {
                reference = signer.References.get_ReferenceDefault(index);
                // Only references that are unresolved and have no digest yet are resolved here;
                // others are left as the signer prepared them.
                if ((reference.IsURIResolved() == false) && ((reference.DigestValue == null || reference.DigestValue.Length == 0)))
                {
                    // A same-document fragment URI is looked up by id within the element that
                    // holds SignatureValue, typically the ds:Signature being counter-signed.
                    if (SBXMLUtils.__Global.ExtractIdFromLocalURI(reference.URI, out id) && !string.IsNullOrEmpty(id) && FSignatureValueElement != null && FSignatureValueElement.ParentNode is TElXMLDOMElement)
                    {
                        tempNode = SBXMLUtils.__Global.FindElementById(FSignatureValueElement.ParentNode as TElXMLDOMElement, id);
                    }
                    else
                    {
                        tempNode = null;
                    }

                    // A found node becomes the reference target and its digest is computed now; an
                    // id that cannot be found leaves the reference untouched.
                    if (tempNode != null)
                    {
                        reference.URINode = tempNode;
                        reference.UpdateDigestValue();
                    }

                } // if

                SBUtils.__Global.ReleaseString(ref id);
            } // for

            // The counter-signature goes after any leading CounterSignature, SignaturePolicyStore,
            // validation data, SignatureTimeStamp and reference properties; otherwise it is
            // appended.
            tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
            temp = null;
            if (tempNode != null)
            {
                tempNode = tempNode.FirstChild;
                for (; tempNode != null; tempNode = tempNode.NextSibling)
                {
                    if (tempNode.NodeType == 1)
                    {
                        elemName = tempNode.LocalName;
                        if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteCertificateRefsV2") && (elemName != "CompleteRevocationRefs") && (elemName != "AttributeCertificateRefs") && (elemName != "AttributeRevocationRefs") && (elemName != "SigAndRefsTimestamp") && (elemName != "SigAndRefsTimestampV2") && (elemName != "RefsOnlyTimestamp") && (elemName != "RefsOnlyTimestampV2"))
                        {
                            temp = tempNode as TElXMLDOMElement;
                            break;
                        }

                    }

                }

            } // if

            tempSig = new TElXMLCounterSignature(FXAdESVersion);
            try
            {
                if (temp != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(tempSig, temp, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(tempSig, Formatter);
                }

                // The new container element becomes the parent the signer saves its signature
                // into.
                tempNode = tempSig.XMLElement;
                try
                {
                    signer.SignatureType = (byte) SBXMLDefs.TElXMLSignatureType.stCounterSignature;
                    // When no canonicalization method is set, the signer generates its signature
                    // structure first, in the same sync or async mode.
                    if (signer.Signature.SignedInfo.CanonicalizationMethod == null || signer.Signature.SignedInfo.CanonicalizationMethod.Length == 0)
                    {
                        if (AsyncMode)
                        {
                            signer.GenerateSignatureAsync();
                        }
                        else
                        {
                            signer.GenerateSignature();
                        }

                    } // if

                    // Async mode returns state for CounterSignatureCompleteAsyncSign; sync mode
                    // writes the finished signature into tempNode.
                    if (AsyncMode)
                    {
                        result = signer.InitiateAsyncSign(AsyncParams, ref tempNode, AdditionalData);
                    }
                    else
                    {
                        signer.Save(ref tempNode);
                    }

                } // try
                catch (Exception) {
                    // Any failure removes the half-built container from the XML before the
                    // exception propagates, and the reload below is skipped.
                    FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement.RemoveChild(tempNode);
                    throw;
                } // catch
            } // try
            finally {
                FreeAndNil(ref tempSig);
            } // finally
            // Runs only after success, so the new counter-signature is parsed into the property
            // lists.
            ReloadUnsignedSignatureProperties();
            return result;
        }

        /// <summary>
        /// Validates one certificate without collecting revocation data into caller pools; the PKI
        /// cache is still updated.
        /// </summary>
        protected internal TSBXAdESValidity ValidateCertificate (TElX509Certificate Cert)
        {
            TSBXAdESValidity result;
            TElXAdESProcessor self = this;
            result = self.ValidateCertificateAndCollectRevocationInfo(Cert, null, null, null);
            return result;
        }

        /// <summary>
        /// Validates Cert at FValidationMoment, or now, with a validator fed from the PKI cache. It
        /// maps cvOk to Valid, cvInvalid to Invalid and anything else to Incomplete. Every
        /// certificate, CRL and OCSP response the validator used is added, without duplicates, to
        /// the non-null caller pools and to the cache. A null certificate is Invalid.
        /// </summary>
        protected internal TSBXAdESValidity ValidateCertificateAndCollectRevocationInfo (TElX509Certificate Cert, TElCustomCertStorage Certs, TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            TElXAdESProcessor self = this;
            TElX509CertificateValidator validator = null;
            TElOCSPResponse OCSPResponse = null;
            TSBCertificateValidity validity = default(TSBCertificateValidity);
            int reason = 0;
            DateTime moment = default(DateTime);
            bool found = false;
            if (Cert == null)
            {
                result = TSBXAdESValidity.xsvInvalid;
                self.FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
                self.FLastCertificateValidityReason = 0;
                return result;
            }

            // Incomplete is kept unless the validator reports cvOk or cvInvalid, or an ignored
            // exception leaves validity at cvChainUnvalidated.
            result = TSBXAdESValidity.xsvIncomplete;
            validity = TSBCertificateValidity.cvChainUnvalidated;
            reason = 0;
            // Must run before the validator is fed, or the known certificates and revocation data
            // below would be empty.
            LoadPKICache();

            if (FCertificateValidator != null)
            {
                validator = FCertificateValidator;
            }
            else
            {
                validator = new TElX509CertificateValidator();
            }

            try
            {
                // Only a validator created here is configured: it uses system storages without
                // system trust, checks CRL and OCSP, and takes the caller pools as known data.
                if (FCertificateValidator == null)
                {
                    #region prepare certificate validator
                    validator.UseSystemStorages = true;
                    validator.IgnoreSystemTrust = true;
                    validator.CheckCRL = true;
                    validator.CheckOCSP = true;
                    validator.OfflineMode = FOfflineMode;
                    // Ignoring chain errors relaxes revocation and validity-period requirements
                    // and trusts self-signed certificates, so a chain without revocation data can
                    // still come out cvOk.
                    if (FIgnoreChainValidationErrors)
                    {
                        validator.MandatoryCRLCheck = false;
                        validator.MandatoryOCSPCheck = false;
                        validator.MandatoryRevocationCheck = false;
                        validator.CheckValidityPeriodForTrusted = false;
                        validator.IgnoreCAKeyUsage = true;
                        validator.ValidateInvalidCertificates = true;
                        validator.ForceCompleteChainValidationForTrusted = false;
                        validator.ImplicitlyTrustSelfSignedCertificates = true;
                    }

                    if (Certs != null && Certs.Count > 0)
                    {
                        validator.AddKnownCertificates(Certs);
                    }

                    if (CRLs != null && CRLs.Count > 0)
                    {
                        validator.AddKnownCRLs(CRLs);
                    }

                    if (OCSPResponses != null)
                    {
                        for (int I = 0; I <= OCSPResponses.Count - 1; I++)
                        {
                            validator.AddKnownOCSPResponses((TElOCSPResponse) OCSPResponses[I]);
                        }

                    }

                    // Missing CA certificates are requested through DoCertificateNeeded, which
                    // searches the cache and then OnCertificateNeeded.
                    validator.OnCACertificateNeeded += HandleCACertificateNeeded;
                    #endregion
                } // FCertificateValidator == nil

                // The cache and trusted certificates are added even to a supplied validator.
                validator.AddKnownCertificates(FCachedCertificates);
                validator.AddKnownCRLs(FCachedCRLs);
                for (int ocsp = 0; ocsp <= FCachedOCSPResponses.Count - 1; ocsp++)
                {
                    validator.AddKnownOCSPResponses((TElOCSPResponse) FCachedOCSPResponses[ocsp]);
                }

                if (FTrustedCertificates != null)
                {
                    validator.AddTrustedCertificates(FTrustedCertificates);
                }

                // The before event may reconfigure the validator after every default above has
                // been applied.
                self.DoBeforeCertificateValidate(Cert, validator);
                try
                {
                    // Caching of results is turned off so that each call reports the used
                    // certificates and revocation data afresh.
                    validator.CacheValidationResults = false;
                    if (FValidationMoment != DateTime.MinValue)
                    {
                        moment = FValidationMoment;
                    }
                    else
                    {
                        moment = SBUtils.__Global.UTCNow();
                    }

                    validator.Validate(Cert, null, FForceCompleteChainValidation, moment, ref validity, ref reason);
                } // try
                catch (Exception exception) {
                    // The exception is rethrown, after the after event and the Last* fields record
                    // cvInvalid with reason 1, unless the default handler returns true and chain
                    // errors are ignored; in that case it is swallowed and the result stays
                    // Incomplete.
                    if ((SBBaseClasses.__Global.DefaultExceptionHandler(exception, self.InternalObjectID) == false) || ((FIgnoreChainValidationErrors == false)))
                    {
                        self.DoAfterCertificateValidate(Cert, validator, TSBCertificateValidity.cvInvalid, 1);
                        self.FLastCertificateValidity = TSBCertificateValidity.cvInvalid;
                        self.FLastCertificateValidityReason = 1;
                        throw;
                    }

                } // catch

                self.DoAfterCertificateValidate(Cert, validator, validity, reason);
                self.FLastCertificateValidity = validity;
                self.FLastCertificateValidityReason = reason;
                if (validity == TSBCertificateValidity.cvOk)
                {
                    result = TSBXAdESValidity.xsvValid;
                }
                else if (validity == TSBCertificateValidity.cvInvalid)
                {
                    result = TSBXAdESValidity.xsvInvalid;
                } // if
                // Used certificates are appended to the caller's storage and to the cache, each
                // once by IndexOf.
                for (int index1 = 0; index1 <= validator.UsedCertificates.Count - 1; index1++)
                {
                    if (Certs != null && Certs.IndexOf(validator.UsedCertificates[index1]) < 0)
                    {
                        Certs.Add(validator.UsedCertificates[index1], true);
                    }

                    if (FCachedCertificates.IndexOf(validator.UsedCertificates[index1]) < 0)
                    {
                        FCachedCertificates.Add(validator.UsedCertificates[index1], true);
                    }

                }

                // CRLs count as the same when SameCRL matches; only unmatched ones are added to
                // each target.
                for (int index1 = 0; index1 <= validator.UsedCRLs.Count - 1; index1++)
                {
                    if (CRLs != null)
                    {
                        found = false;
                        for (int index2 = 0; index2 <= CRLs.Count - 1; index2++)
                        {
                            if (CRLs[index2].SameCRL(validator.UsedCRLs[index1], true))
                            {
                                found = true;
                                break;
                            }

                        }

                        if (!found)
                        {
                            CRLs.Add(validator.UsedCRLs[index1]);
                        }

                    }

                    found = false;
                    for (int index2 = 0; index2 <= FCachedCRLs.Count - 1; index2++)
                    {
                        if (FCachedCRLs[index2].SameCRL(validator.UsedCRLs[index1], true))
                        {
                            found = true;
                            break;
                        }

                    }

                    if (!found)
                    {
                        FCachedCRLs.Add(validator.UsedCRLs[index1]);
                    }

                }

                // For OCSP, a fresh TElOCSPResponse is filled by Assign for each target list. The
                // pools and the cache then hold their own objects, which their owners free, while
                // the validator may be freed in the finally.
                for (int index1 = 0; index1 <= validator.UsedOCSPResponses.Count - 1; index1++)
                {
                    if (OCSPResponses != null)
                    {
                        found = false;
                        for (int index2 = 0; index2 <= OCSPResponses.Count - 1; index2++)
                        {
                            if ((validator.UsedOCSPResponses[index1] as TElOCSPResponse).EqualsTo((TElOCSPResponse) OCSPResponses[index2]))
                            {
                                found = true;
                                break;
                            }

                        }

                        if (!found)
                        {
                            OCSPResponse = new TElOCSPResponse();
                            OCSPResponses.Add(OCSPResponse);
                            OCSPResponse.Assign(validator.UsedOCSPResponses[index1] as TElOCSPResponse);
                        }

                    }

                    found = false;
                    for (int index2 = 0; index2 <= FCachedOCSPResponses.Count - 1; index2++)
                    {
                        if ((validator.UsedOCSPResponses[index1] as TElOCSPResponse).EqualsTo((TElOCSPResponse) FCachedOCSPResponses[index2]))
                        {
                            found = true;
                            break;
                        }

                    }

                    if (!found)
                    {
                        OCSPResponse = new TElOCSPResponse();
                        FCachedOCSPResponses.Add(OCSPResponse);
                        OCSPResponse.Assign(validator.UsedOCSPResponses[index1] as TElOCSPResponse);
                    }

                }

            } // try
            finally {
                // Only a validator created in this call is freed; a supplied one is left to its
                // owner.
                if (FCertificateValidator == null)
                {
                    FreeAndNil(ref validator);
                } // if
            } // finally
            return result;
        }

        /// <summary>
        /// Blocks the calling thread for GracePeriod seconds; for example, 5 sleeps 5000 ms.
        /// </summary>
        protected internal void AllowGracePeriod ()
        {
            if (FGracePeriod != 0)
            {
                SBThreading.__Global.Sleep(FGracePeriod * 1000);
            }
        }

        /// <summary>
        /// Raised with the validator before validation so handlers can adjust it.
        /// </summary>
        protected internal void DoBeforeCertificateValidate (TElX509Certificate Cert, TElX509CertificateValidator CertValidator)
        {
            if (FOnBeforeCertificateValidate != null)
            {
                FOnBeforeCertificateValidate(this, Cert, CertValidator);
            }

        }

        /// <summary>
        /// Raised with the final validity and reason, including the cvInvalid/1 outcome on a
        /// rethrown exception.
        /// </summary>
        protected internal void DoAfterCertificateValidate (TElX509Certificate Cert, TElX509CertificateValidator CertValidator, TSBCertificateValidity Validity, int Reason)
        {
            if (FOnAfterCertificateValidate != null)
            {
                FOnAfterCertificateValidate(this, Cert, CertValidator, Validity, Reason);
            }

        }

        /// <summary>
        /// Raised by every insert and replace helper before the element is written.
        /// </summary>
        protected internal void DoBeforeSaveUnsignedProperty (TElXMLAdESElement Element)
        {
            if (FOnBeforeSaveUnsignedProperty != null)
            {
                FOnBeforeSaveUnsignedProperty(this, Element);
            }

        }

        /// <summary>
        /// Resolves a certificate by lookup: the cache first, then OnCertificateNeeded. A
        /// certificate supplied by the handler is added to the cache when absent, and the cached
        /// instance at that index is returned. Cert stays null when neither source finds one.
        /// </summary>
        protected internal void DoCertificateNeeded (TElCertificateLookup Lookup, ref TElX509Certificate Cert)
        {
            Cert = null;
            LoadPKICache();
            int index = 0;
            if (Lookup != null)
            {
                index = FCachedCertificates.FindFirst(Lookup);
                if (index >= 0)
                {
                    Cert = FCachedCertificates[index];
                    return;
                }

            }

            if (FOnCertificateNeeded != null)
            {
                FOnCertificateNeeded(this, Lookup, ref Cert);
                if (Cert != null)
                {
                    index = FCachedCertificates.IndexOf(Cert);
                    if (index < 0)
                    {
                        index = FCachedCertificates.Count;
                        FCachedCertificates.Add(Cert, true);
                    }

                    Cert = FCachedCertificates[index];
                }

            }

        }

        /// <summary>
        /// Validator callback for a missing CA certificate. It searches by the child's issuer name
        /// as the subject. When the first extension bit is set, it also adds 128 to the criteria
        /// and matches SubjectKeyIdentifier against the child's authority key identifier. The
        /// lookup is released afterwards.
        /// </summary>
        protected internal void HandleCACertificateNeeded (object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate)
        {
            TElXAdESProcessor self = this;
            var lookup = new TElCertificateLookup(null);
            try
            {
                lookup.Criteria = 2;
                lookup.Options = 3;
                lookup.SubjectRDN.Assign(Certificate.IssuerRDN);
                if ((1 & Certificate.Extensions.Included) == 1)
                {
                    lookup.Criteria = lookup.Criteria + 128;
                    lookup.SubjectKeyIdentifier = Certificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
                }

                self.DoCertificateNeeded(lookup, ref CACertificate);
            } // try
            finally {
                FreeAndNil(ref lookup);
            } // finally
        }

        /// <summary>
        /// URI starts as the empty XML string; a handler may set where the certificate is stored,
        /// and that value is written as the reference URI.
        /// </summary>
        protected internal void DoStoreCertificate (TElX509Certificate Cert, ref string URI)
        {
            URI = SBXMLDefs.__Global.EmptyXMLString;
            if (FOnStoreCertificate != null)
            {
                FOnStoreCertificate(this, Cert, ref URI);
            }

        }

        /// <summary>
        /// Same contract as DoStoreCertificate, for a CRL.
        /// </summary>
        protected internal void DoStoreCRL (TElAbstractCRL CRL, ref string URI)
        {
            URI = SBXMLDefs.__Global.EmptyXMLString;
            if (FOnStoreCRL != null)
            {
                FOnStoreCRL(this, CRL, ref URI);
            }

        }

        /// <summary>
        /// Same contract as DoStoreCertificate, for an OCSP response.
        /// </summary>
        protected internal void DoStoreOCSPResponse (TElOCSPResponse OCSPResponse, ref string URI)
        {
            URI = SBXMLDefs.__Global.EmptyXMLString;
            if (FOnStoreOCSPResponse != null)
            {
                FOnStoreOCSPResponse(this, OCSPResponse, ref URI);
            }

        }

        /// <summary>
        /// Finds the certificate named by a non-V2 CertID. It tries the cache by digest, issuer and
        /// serial, then OnRetrieveCertificate, which must return a matching certificate. Finally it
        /// runs DoCertificateNeeded with the same lookup, which resets Cert and searches the cache
        /// again, where a retrieved certificate has been added, before asking OnCertificateNeeded.
        /// </summary>
        protected internal void DoRetrieveCertificate (String URI, TElXMLCertID CertID, ref TElX509Certificate Cert)
        {
            TElXAdESProcessor self = this;
            Cert = null;
            LoadPKICache();
            var lookup = new TElCertificateLookup(null);
            try
            {
                // The lookup uses the digest value and algorithm from CertDigest together with
                // issuer name and serial number.
                lookup.Criteria = 5121;
                lookup.Options = 7;
                lookup.CertificateHash = CertID.CertDigest.DigestValue;
                lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(CertID.CertDigest.DigestMethod));
                lookup.IssuerRDN.Assign(CertID.IssuerSerial.IssuerRDN);
                lookup.SerialNumber = CertID.IssuerSerial.SerialNumber;
                int index = FCachedCertificates.FindFirst(lookup);
                if (index >= 0)
                {
                    Cert = FCachedCertificates[index];
                    return;
                }

                if (FOnRetrieveCertificate != null)
                {
                    TElX509Certificate retrievedCert = null;
                    bool mustFree = false;
                    // mustFree is set by the handler when the returned instance is handed over to
                    // be freed here.
                    FOnRetrieveCertificate(this, URI, CertID, ref retrievedCert, ref mustFree);
                    if (retrievedCert != null)
                    {
                        // A handler result that does not match the CertID is an error, not a miss.
                        if (CertID.IsMatch(retrievedCert) == false)
                        {
                            throw new EElXMLAdESError(726288, "Retrieved certificate does not match specified CertID.");
                        }

                        index = FCachedCertificates.IndexOf(retrievedCert);
                        if (index < 0)
                        {
                            index = FCachedCertificates.Count;
                            FCachedCertificates.Add(retrievedCert, true);
                        }

                        Cert = FCachedCertificates[index];
                        if (mustFree)
                        {
                            FreeAndNil(ref retrievedCert);
                        } // if
                    } // if
                } // if

                // Runs on every path that did not return from the cache, including after a
                // successful retrieve.
                self.DoCertificateNeeded(lookup, ref Cert);
            } // try
            finally {
                FreeAndNil(ref lookup);
            } // finally
        }

        /// <summary>
        /// V2 counterpart of DoRetrieveCertificate: the lookup uses only the certificate digest,
        /// and a successful retrieve returns immediately without the final DoCertificateNeeded
        /// pass.
        /// </summary>
        protected internal void DoRetrieveCertificateV2 (String URI, TElXMLCertIDV2 CertID, ref TElX509Certificate Cert)
        {
            TElXAdESProcessor self = this;
            Cert = null;
            LoadPKICache();
            var lookup = new TElCertificateLookup(null);
            try
            {
                lookup.Criteria = 4096;
                lookup.Options = 7;
                lookup.CertificateHash = CertID.CertDigest.DigestValue;
                lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(CertID.CertDigest.DigestMethod));
                int index = FCachedCertificates.FindFirst(lookup);
                if (index >= 0)
                {
                    Cert = FCachedCertificates[index];
                    return;
                }

                if (FOnRetrieveCertificateV2 != null)
                {
                    TElX509Certificate retrievedCert = null;
                    bool mustFree = false;
                    FOnRetrieveCertificateV2(this, URI, CertID, ref retrievedCert, ref mustFree);
                    if (retrievedCert != null)
                    {
                        if (CertID.IsMatch(retrievedCert) == false)
                        {
                            throw new EElXMLAdESError(726288, "Retrieved certificate does not match specified CertID.");
                        }

                        index = FCachedCertificates.IndexOf(retrievedCert);
                        if (index < 0)
                        {
                            index = FCachedCertificates.Count;
                            FCachedCertificates.Add(retrievedCert, true);
                        }

                        Cert = FCachedCertificates[index];
                        if (mustFree)
                        {
                            FreeAndNil(ref retrievedCert);
                        } // if

                        // The V2 path stops here, so DoCertificateNeeded runs only when the event
                        // is missing or returns nothing.
                        return;

                    } // if
                } // if

                self.DoCertificateNeeded(lookup, ref Cert);
            } // try
            finally {
                FreeAndNil(ref lookup);
            } // finally
        }

        /// <summary>
        /// Finds the CRL named by a CRLRef: the first cached CRL that matches, otherwise
        /// OnRetrieveCRL. A returned CRL must match, is added to the cache unless SameCRL finds it
        /// there, and the cached entry is returned. CRL stays null when neither source has it.
        /// </summary>
        protected internal void DoRetrieveCRL (String URI, TElXMLCRLRef CRLRef, ref TElAbstractCRL CRL)
        {
            CRL = null;
            LoadPKICache();

            for (int index = 0; index <= FCachedCRLs.Count - 1; index++)
            {
                if (CRLRef.IsMatch(FCachedCRLs[index]))
                {
                    CRL = FCachedCRLs[index];
                    return;
                }

            }

            if (FOnRetrieveCRL != null)
            {
                TElAbstractCRL retrievedCRL = null;
                bool mustFree = false;
                FOnRetrieveCRL(this, URI, CRLRef, ref retrievedCRL, ref mustFree);
                if (retrievedCRL != null)
                {
                    if (CRLRef.IsMatch(retrievedCRL) == false)
                    {
                        throw new EElXMLAdESError(726289, "Retrieved CRL does not match specified CRLRef.");
                    }

                    int index = -1;
                    // The duplicate test uses SameCRL rather than identity, so an equal CRL
                    // already cached is returned in place of the new one.
                    for (int I = 0; I <= FCachedCRLs.Count - 1; I++)
                    {
                        if (FCachedCRLs[I].SameCRL(retrievedCRL, true))
                        {
                            index = I;
                            break;
                        }

                    }

                    if (index < 0)
                    {
                        index = FCachedCRLs.Count;
                        FCachedCRLs.Add(retrievedCRL);
                    }

                    CRL = FCachedCRLs[index];
                    if (mustFree)
                    {
                        FreeAndNil(ref retrievedCRL);
                    } // if
                } // if
            } // if
        }

        /// <summary>
        /// OCSP counterpart of DoRetrieveCRL: cache first, then OnRetrieveOCSPResponse. A matching
        /// response unknown to the cache is stored as a new object filled by Assign. The returned
        /// object always belongs to the cache, never to the handler.
        /// </summary>
        protected internal void DoRetrieveOCSPResponse (String URI, TElXMLOCSPRef OCSPRef, ref TElOCSPResponse OCSPResponse)
        {
            OCSPResponse = null;
            LoadPKICache();

            for (int index = 0; index <= FCachedOCSPResponses.Count - 1; index++)
            {
                if (OCSPRef.IsMatch((TElOCSPResponse) FCachedOCSPResponses[index]))
                {
                    OCSPResponse = (TElOCSPResponse) FCachedOCSPResponses[index];
                    return;
                }

            }

            if (FOnRetrieveOCSPResponse != null)
            {
                TElOCSPResponse retrievedOCSPResponse = null;
                bool mustFree = false;
                FOnRetrieveOCSPResponse(this, URI, OCSPRef, ref retrievedOCSPResponse, ref mustFree);
                if (retrievedOCSPResponse != null)
                {
                    if (OCSPRef.IsMatch(retrievedOCSPResponse) == false)
                    {
                        throw new EElXMLAdESError(726290, "Retrieved OCSP response does not match specified OCSPRef.");
                    }

                    int index = -1;
                    for (int I = 0; I <= FCachedOCSPResponses.Count - 1; I++)
                    {
                        if (retrievedOCSPResponse.EqualsTo((TElOCSPResponse) FCachedOCSPResponses[I]))
                        {
                            index = I;
                            break;
                        }

                    }

                    // EqualsTo found no equal response, so a cache-owned object is created;
                    // ClearPKICache frees it later.
                    if (index < 0)
                    {
                        OCSPResponse = new TElOCSPResponse();
                        FCachedOCSPResponses.Add(OCSPResponse);
                        OCSPResponse.Assign(retrievedOCSPResponse);
                    }
                    else
                    {
                        OCSPResponse = (TElOCSPResponse) FCachedOCSPResponses[index];
                    }

                    if (mustFree)
                    {
                        FreeAndNil(ref retrievedOCSPResponse);
                    } // if
                } // if
            } // if
        }

        /// <summary>
        /// Returns null when there are no qualifying properties; the Extract* methods call it only
        /// after that check.
        /// </summary>
        protected internal TElXMLTimeStampValidationDataList GetTimeStampValidationDataList ()
        {
            TElXMLTimeStampValidationDataList result = default(TElXMLTimeStampValidationDataList);
            if (FQualifyingProperties != null)
            {
                result = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.TimeStampValidationDataList;
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Stores the reference only; the validator is not owned or freed by this class.
        /// </summary>
        protected internal void SetCertificateValidator (TElX509CertificateValidator Value)
        {
            FCertificateValidator = Value;
        }
        
        protected internal void SetCryptoProviderManager (TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }

        protected internal void SetTrustedCertificates (TElCustomCertStorage Value)
        {
            FTrustedCertificates = Value;
        }
        
        /// <summary>
        /// Sets defaults: empty caches, validation at the current time, complete chain validation
        /// on, strict chain errors, canonicalization 1, version 1, form 1, and nothing owned.
        /// </summary>
        public TElXAdESProcessor (Component AOwner)
        {
            FTrustedCertificates = null;
            FCachedSignerCertificate = null;
            FCachedCertificates = new TElMemoryCertStorage(null);
            FCachedCRLs = new TElMemoryCRLStorage();
            FCachedOCSPResponses = new ArrayList();
            FCacheLoaded = false;
            FValidationMoment = DateTime.MinValue;
            FForceCompleteChainValidation = true;
            FIgnoreChainValidationErrors = false;
            FOfflineMode = false;
            FGracePeriod = 0;
            FTimestampCanonicalizationMethod = 1;
            FIncluded = 0;
            FXAdESOptions = 0;
            FSigningTime = DateTime.MinValue;
            FXAdESVersion = 1;
            FXAdESForm = 1;
            FCertificateValidator = null;
            FPolicyId = null;
            FProductionPlace = null;
            FProductionPlaceV2 = null;
            FSignerRole = null;
            FSignerRoleV2 = null;
            FSigningCertificates = null;
            FOwnSigningCertificates = false;
            FQualifyingProperties = null;
            FOwnQualifyingProperties = false;
            FQualifyingPropertiesReferences = null;
            FSignedInfoElement = null;
            FSignatureValueElement = null;
            FKeyInfo = null;
            FReferences = null;
            FObjects = null;
            FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            FLastCertificateValidityReason = 0;
        }

        public TElXAdESProcessor () : this (null)
        {
        }

        /// <summary>
        /// Frees the cached OCSP objects and the three cache containers, then the signing
        /// certificates and qualifying properties only when owned.
        /// </summary>
        public override void Destroy ()
        {
            TElXAdESProcessor self = this;
            // Must run before the caches are freed, because it frees each cached OCSP response
            // individually.
            self.ClearPKICache();
            FreeAndNil(ref FCachedOCSPResponses);
            FreeAndNil(ref FCachedCRLs);
            FreeAndNil(ref FCachedCertificates);
            if (FOwnSigningCertificates)
            {
                FreeAndNil(ref FSigningCertificates);
            }
            else
            {
                FSigningCertificates = null;
            }

            if (FOwnQualifyingProperties)
            {
                FreeAndNil(ref FQualifyingProperties);
            }
            else
            {
                FQualifyingProperties = null;
            }

            base.Destroy();
        }

        public void AddCounterSignature (TElXMLProcessor Signer)
        {
            AddCounterSignature(Signer, null);
        }

        /// <summary>
        /// Synchronous counter-signing with an empty additional data array; the return value is
        /// ignored.
        /// </summary>
        public virtual void AddCounterSignature (TElXMLProcessor Signer, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            self.InternalAddCounterSignature(Signer, Formatter, false, null, SBUtils.__Global.EmptyArray());
        }

        public TElDCAsyncState AddCounterSignatureAsync (TElXMLProcessor Signer, TElDCParameters AsyncParams, byte[] AdditionalData)
        {
            TElDCAsyncState result = default(TElDCAsyncState);
            result = this.AddCounterSignatureAsync(Signer, null, AsyncParams, AdditionalData);
            return result;
        }

        /// <summary>
        /// Starts an asynchronous counter-signature; finish it with
        /// CounterSignatureCompleteAsyncSign, using the same signer and the returned state.
        /// </summary>
        public TElDCAsyncState AddCounterSignatureAsync (TElXMLProcessor Signer, TElXMLCustomFormatter Formatter, TElDCParameters AsyncParams, byte[] AdditionalData)
        {
            TElXAdESProcessor self = this;
            TElDCAsyncState result = default(TElDCAsyncState);
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            result = self.InternalAddCounterSignature(Signer, Formatter, true, AsyncParams, AdditionalData);
            return result;
        }

        /// <summary>
        /// Completes an asynchronous counter-signature in the document that owns the qualifying
        /// properties. Nothing is reloaded here, so the parsed property lists do not yet include
        /// the completed counter-signature.
        /// </summary>
        public void CounterSignatureCompleteAsyncSign (TElXMLProcessor Signer, TElDCAsyncState State)
        {
            if (!(Signer is TElXMLSigner))
            {
                throw new EElXMLAdESError(726287, "Signer processor expected");
            }

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            var signer = (Signer) as TElXMLSigner;
            signer.CompleteAsyncSign(FQualifyingProperties.XMLElement.OwnerDocument, State);
        }

        /// <summary>
        /// Appends an empty CounterSignature container at the end of the unsigned properties and
        /// returns its element so that the caller can fill it. Refused on forms above 3.
        /// </summary>
        public TElXMLDOMElement AddCounterSignatureContainer (TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement result = default(TElXMLDOMElement);
            TElXAdESProcessor self = this;
            TElXMLCounterSignature tempSig = null;
            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 3))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            tempSig = new TElXMLCounterSignature(FXAdESVersion);
            try
            {
                self.AppendUnsignedSignatureProperty(tempSig, Formatter);
                // The element is read before the wrapper object is freed; the element stays in the
                // document.
                result = tempSig.XMLElement;
            } // try
            finally {
                FreeAndNil(ref tempSig);
            } // finally
            ReloadUnsignedSignatureProperties();
            return result;
        }

        public int AddSignatureTimestamp (TElCustomTSPClient ATSPClient)
        {
            int result = 0;
            result = this.AddSignatureTimestamp(ATSPClient, null);
            return result;
        }

        public int AddRefsOnlyTimestamp (TElCustomTSPClient ATSPClient)
        {
            int result = 0;
            result = this.AddRefsOnlyTimestamp(ATSPClient, null);
            return result;
        }

        public int AddSigAndRefsTimestamp (TElCustomTSPClient ATSPClient)
        {
            int result = 0;
            result = this.AddSigAndRefsTimestamp(ATSPClient, null);
            return result;
        }

        public int AddArchiveTimestamp (TElCustomTSPClient ATSPClient)
        {
            int result = 0;
            result = this.AddArchiveTimestamp(ATSPClient, null);
            return result;
        }

        public void AddAttributeCertificateRefs (TElCustomCertStorage Certs)
        {
            TElXAdESProcessor self = this;
            self.AddAttributeCertificateRefs(Certs, (short) 1, null);
        }

        /// <summary>
        /// Writes attribute certificate references for Certs: the V2 list on extended forms, the
        /// plain list otherwise. The property is replaced in place when it exists, or else inserted
        /// before the first later property. Empty input is a no-op. Forms 8 and 16 are refused, and
        /// so are forms above 5 once any refs-only or sig-and-refs timestamp exists.
        /// </summary>
        public void AddAttributeCertificateRefs (TElCustomCertStorage Certs, Int16 DigestMethod, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLCompleteCertificateRefs certRefs = null;
            TElXMLCertIDListV2 certRefsV2 = null;
            TElXMLDOMElement tempElem = null;
            TElXMLDOMNode tempNode = null;
            string elemName;
            string cstURI = null;
            int certID = 0;
            if ((Certs == null || Certs.Count == 0))
            {
                return;
            }

            if ((FXAdESForm == 8) || (FXAdESForm == 16))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            // Once a timestamp covers the references, changing them is refused on forms above 5.
            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
            {
                certRefs = null;
                certRefsV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefsV2;
            }
            else
            {
                certRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefs;
                certRefsV2 = null;
            }


            // Each certificate is offered to OnStoreCertificate first; the URI it returns, or
            // empty, is stored on the new reference.
            for (int Count = 0; Count <= Certs.Count - 1; Count++)
            {
                cstURI = "";
                self.DoStoreCertificate(Certs[Count], ref cstURI);
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
                {
                    certID = certRefsV2.AddCertificate(Certs[Count], DigestMethod, FXAdESVersion);
                    certRefsV2[certID].URI = cstURI;
                }
                else
                {
                    // XAdESOptions bit 1 decides the boolean argument for non-V2 references.
                    certID = certRefs.CertRefs.AddCertificate(Certs[Count], DigestMethod, (1 & FXAdESOptions) == 1, FXAdESVersion);
                    certRefs.CertRefs[certID].URI = cstURI;
                }

            }

            SBUtils.__Global.ReleaseString(ref cstURI);
            tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
            tempElem = null;
            if (tempNode != null)
            {
                tempNode = tempNode.FirstChild;
                for (; tempNode != null; tempNode = tempNode.NextSibling)
                {
                    if (tempNode.NodeType == 1)
                    {
                        elemName = tempNode.LocalName;
                        // Attribute certificate refs go after counter-signatures, the policy
                        // store, validation data, SignatureTimeStamp and the complete references.
                        if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteCertificateRefsV2") && (elemName != "CompleteRevocationRefs"))
                        {
                            tempElem = tempNode as TElXMLDOMElement;
                            break;
                        }

                    }

                }

            } // if

            // An existing element is rewritten at its current position, which keeps the order and
            // any timestamps around it.
            if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
            {
                if (certRefsV2.XMLElement != null)
                {
                    self.ReplaceUnsignedSignatureProperty(certRefsV2, Formatter);
                }
                else if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(certRefsV2, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(certRefsV2, Formatter);
                }

            }
            else
            {
                if (certRefs.XMLElement != null)
                {
                    self.ReplaceUnsignedSignatureProperty(certRefs, Formatter);
                }
                else if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(certRefs, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(certRefs, Formatter);
                } // else

            } // else

            ReloadUnsignedSignatureProperties();
        }

        public void AddCompleteCertificateRefs (TElCustomCertStorage Certs)
        {
            TElXAdESProcessor self = this;
            self.AddCompleteCertificateRefs(Certs, (short) 1, null);
        }

        /// <summary>
        /// Same flow as AddAttributeCertificateRefs, for CompleteCertificateRefs or its V2 form. At
        /// version 1 the URI returned by OnStoreCertificate is not stored on the reference.
        /// </summary>
        public void AddCompleteCertificateRefs (TElCustomCertStorage Certs, Int16 DigestMethod, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLCompleteCertificateRefs certRefs = null;
            TElXMLCertIDListV2 certRefsV2 = null;
            TElXMLDOMElement tempElem = null;
            TElXMLDOMNode tempNode = null;
            string elemName;
            string cstURI = null;
            int certID = 0;
            if ((Certs == null || Certs.Count == 0))
            {
                return;
            }

            if ((FXAdESForm == 8) || (FXAdESForm == 16))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
            {
                certRefs = null;
                certRefsV2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefsV2;
            }
            else
            {
                certRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefs;
                certRefsV2 = null;
            }


            for (int Count = 0; Count <= Certs.Count - 1; Count++)
            {
                cstURI = "";
                self.DoStoreCertificate(Certs[Count], ref cstURI);
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
                {
                    certID = certRefsV2.AddCertificate(Certs[Count], DigestMethod, FXAdESVersion);
                    if (FXAdESVersion != 1)
                    {
                        certRefsV2[certID].URI = cstURI;
                    }

                }
                else
                {
                    certID = certRefs.CertRefs.AddCertificate(Certs[Count], DigestMethod, (1 & FXAdESOptions) == 1, FXAdESVersion);
                    if (FXAdESVersion != 1)
                    {
                        certRefs.CertRefs[certID].URI = cstURI;
                    }

                }

            }

            SBUtils.__Global.ReleaseString(ref cstURI);
            tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
            tempElem = null;
            if (tempNode != null)
            {
                tempNode = tempNode.FirstChild;
                for (; tempNode != null; tempNode = tempNode.NextSibling)
                {
                    if (tempNode.NodeType == 1)
                    {
                        elemName = tempNode.LocalName;
                        // Complete certificate refs go right after counter-signatures, the policy
                        // store, validation data and SignatureTimeStamp.
                        if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp"))
                        {
                            tempElem = tempNode as TElXMLDOMElement;
                            break;
                        }

                    }

                }

            } // if

            if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
            {
                if (certRefsV2.XMLElement != null)
                {
                    self.ReplaceUnsignedSignatureProperty(certRefsV2, Formatter);
                }
                else if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(certRefsV2, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(certRefsV2, Formatter);
                }

            }
            else
            {
                if (certRefs.XMLElement != null)
                {
                    self.ReplaceUnsignedSignatureProperty(certRefs, Formatter);
                }
                else if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(certRefs, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(certRefs, Formatter);
                } // else

            } // else

            ReloadUnsignedSignatureProperties();
        }

        public void AddAttributeRevocationRefs (TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
        {
            TElXAdESProcessor self = this;
            self.AddAttributeRevocationRefs(CRLs, OCSPResponses, (short) 1, true, null);
        }

        /// <summary>
        /// Writes attribute revocation references from CRLs and OCSP responses, each passed through
        /// the matching store event for its URI. An existing element is replaced in place;
        /// otherwise the new one is inserted before the first property that follows it. The guards
        /// match those of the certificate reference adders.
        /// </summary>
        public void AddAttributeRevocationRefs (TElCustomCRLStorage CRLs, ArrayList OCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLCompleteRevocationRefs revRefs = null;
            TElOCSPResponse OCSPResponse = null;
            TElXMLDOMElement tempElem = null;
            TElXMLDOMNode tempNode = null;
            string elemName;
            string cstURI = null;
            int revID = 0;
            if (((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if ((FXAdESForm == 8) || (FXAdESForm == 16))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            revRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs;
            if (CRLs != null)
            {
                for (int Count = 0; Count <= CRLs.Count - 1; Count++)
                {
                    cstURI = "";
                    self.DoStoreCRL(CRLs[Count], ref cstURI);
                    revID = revRefs.CRLRefs.AddCRL(CRLs[Count], DigestMethod, FXAdESVersion);
                    revRefs.CRLRefs[revID].CRLIdentifier.URI = cstURI;
                }

            }

            if (OCSPResponses != null)
            {
                for (int Count = 0; Count <= OCSPResponses.Count - 1; Count++)
                {
                    cstURI = "";
                    OCSPResponse = (TElOCSPResponse) OCSPResponses[Count];
                    self.DoStoreOCSPResponse(OCSPResponse, ref cstURI);
                    revID = revRefs.OCSPRefs.AddOCSP(OCSPResponse, ResponderIdByKey, DigestMethod, FXAdESVersion);
                    revRefs.OCSPRefs[revID].OCSPIdentifier.URI = cstURI;
                }

            }

            SBUtils.__Global.ReleaseString(ref cstURI);
            // The flag only chooses the insert path below when the element does not exist yet.
            bool tmp = false;
            if (revRefs.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(revRefs, Formatter);
            }
            else
            {
                tmp = true;
            }

            if (tmp == true)
            {
                #region insert marker element which is position of new element
                tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
                tempElem = null;
                if (tempNode != null)
                {
                    tempNode = tempNode.FirstChild;
                    for (; tempNode != null; tempNode = tempNode.NextSibling)
                    {
                        if (tempNode.NodeType == 1)
                        {
                            elemName = tempNode.LocalName;
                            // Goes after the complete refs and after AttributeCertificateRefs.
                            if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteCertificateRefsV2") && (elemName != "CompleteRevocationRefs") && (elemName != "AttributeCertificateRefs"))
                            {
                                tempElem = tempNode as TElXMLDOMElement;
                                break;
                            }

                        }

                    }

                } // if

                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(revRefs, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(revRefs, Formatter);
                }

                #endregion
            } // if

            ReloadUnsignedSignatureProperties();
        }

        public void AddCompleteRevocationRefs (TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
        {
            TElXAdESProcessor self = this;
            self.AddCompleteRevocationRefs(CRLs, OCSPResponses, (short) 1, true, null);
        }

        /// <summary>
        /// Writes complete revocation references with the same flow as AddAttributeRevocationRefs,
        /// placed after the complete certificate refs of either kind.
        /// </summary>
        public void AddCompleteRevocationRefs (TElCustomCRLStorage CRLs, ArrayList OCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLCompleteRevocationRefs revRefs = null;
            TElOCSPResponse OCSPResponse = null;
            TElXMLDOMElement tempElem = null;
            TElXMLDOMNode tempNode = null;
            string elemName;
            string cstURI = null;
            int revID = 0;
            if (((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if ((FXAdESForm == 8) || (FXAdESForm == 16))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            revRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs;
            if (CRLs != null)
            {
                for (int Count = 0; Count <= CRLs.Count - 1; Count++)
                {
                    cstURI = "";
                    self.DoStoreCRL(CRLs[Count], ref cstURI);
                    revID = revRefs.CRLRefs.AddCRL(CRLs[Count], DigestMethod, FXAdESVersion);
                    revRefs.CRLRefs[revID].CRLIdentifier.URI = cstURI;
                }

            }

            if (OCSPResponses != null)
            {
                for (int Count = 0; Count <= OCSPResponses.Count - 1; Count++)
                {
                    cstURI = "";
                    OCSPResponse = (TElOCSPResponse) OCSPResponses[Count];
                    self.DoStoreOCSPResponse(OCSPResponse, ref cstURI);
                    revID = revRefs.OCSPRefs.AddOCSP(OCSPResponse, ResponderIdByKey, DigestMethod, FXAdESVersion);
                    revRefs.OCSPRefs[revID].OCSPIdentifier.URI = cstURI;
                }

            }

            SBUtils.__Global.ReleaseString(ref cstURI);
            if (revRefs.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(revRefs, Formatter);
            }
            else
            {
                tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
                tempElem = null;
                if (tempNode != null)
                {
                    tempNode = tempNode.FirstChild;
                    for (; tempNode != null; tempNode = tempNode.NextSibling)
                    {
                        if (tempNode.NodeType == 1)
                        {
                            elemName = tempNode.LocalName;
                            if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteCertificateRefsV2"))
                            {
                                tempElem = tempNode as TElXMLDOMElement;
                                break;
                            }

                        }

                    }

                } // if

                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(revRefs, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(revRefs, Formatter);
                }

            } // else

            ReloadUnsignedSignatureProperties();
        }

        /// <summary>
        /// Same as the ArrayList overload, taking OCSP responses from a TElOCSPResponseStorage.
        /// </summary>
        public void AddCompleteRevocationRefs (TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLCompleteRevocationRefs revRefs = null;
            TElOCSPResponse OCSPResponse = null;
            TElXMLDOMElement tempElem = null;
            TElXMLDOMNode tempNode = null;
            string elemName;
            string cstURI = null;
            int revID = 0;
            if (((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if ((FXAdESForm == 8) || (FXAdESForm == 16))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5) && ((FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps.Count > 0) || (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count > 0)))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            revRefs = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs;
            if (CRLs != null)
            {
                for (int Count = 0; Count <= CRLs.Count - 1; Count++)
                {
                    cstURI = "";
                    self.DoStoreCRL(CRLs[Count], ref cstURI);
                    revID = revRefs.CRLRefs.AddCRL(CRLs[Count], DigestMethod, FXAdESVersion);
                    revRefs.CRLRefs[revID].CRLIdentifier.URI = cstURI;
                }

            }

            if (OCSPResponses != null)
            {
                for (int Count = 0; Count <= OCSPResponses.Count - 1; Count++)
                {
                    cstURI = "";
                    OCSPResponse = OCSPResponses[Count];
                    self.DoStoreOCSPResponse(OCSPResponse, ref cstURI);
                    revID = revRefs.OCSPRefs.AddOCSP(OCSPResponse, ResponderIdByKey, DigestMethod, FXAdESVersion);
                    revRefs.OCSPRefs[revID].OCSPIdentifier.URI = cstURI;
                }

            }

            SBUtils.__Global.ReleaseString(ref cstURI);
            if (revRefs.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(revRefs, Formatter);
            }
            else
            {
                tempNode = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XMLElement;
                tempElem = null;
                if (tempNode != null)
                {
                    tempNode = tempNode.FirstChild;
                    for (; tempNode != null; tempNode = tempNode.NextSibling)
                    {
                        if (tempNode.NodeType == 1)
                        {
                            elemName = tempNode.LocalName;
                            if ((elemName != "CounterSignature") && (elemName != "SignaturePolicyStore") && (elemName != "TimeStampValidationData") && (elemName != "SignatureTimeStamp") && (elemName != "CompleteCertificateRefs") && (elemName != "CompleteCertificateRefsV2"))
                            {
                                tempElem = tempNode as TElXMLDOMElement;
                                break;
                            }

                        }

                    }

                } // if

                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(revRefs, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(revRefs, Formatter);
                }

            } // else

            ReloadUnsignedSignatureProperties();
        }

        public TSBXAdESValidity AddValidationDataRefs ()
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            TElXAdESProcessor self = this;
            // Defaults: signer certificate found by GetSignerCertificate, every kind included,
            // digest method 1, responder identified by key.
            result = self.AddValidationDataRefs(null, true, true, true, true, true, true, (short) 1, true, null);
            return result;
        }

        public TSBXAdESValidity AddValidationDataRefs (TElX509Certificate SigningCertificate, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            result = this.AddValidationDataRefs(SigningCertificate, true, true, true, true, true, true, DigestMethod, ResponderIdByKey, Formatter);
            return result;
        }

        public TSBXAdESValidity AddValidationDataRefs (TElX509Certificate SigningCertificate, Int16 RefsDetails, Int16 DigestMethod, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            // RefsDetails bits 1, 2 and 4 include certificates, CRLs and OCSP; 8, 16 and 32 the
            // attribute counterparts; a set bit 64 turns ResponderIdByKey off. For example, 63
            // includes everything by key, and 127 the same by name.
            result = this.AddValidationDataRefs(SigningCertificate, ((1 & RefsDetails) > 0), ((2 & RefsDetails) > 0), ((4 & RefsDetails) > 0), ((8 & RefsDetails) > 0), ((16 & RefsDetails) > 0), ((32 & RefsDetails) > 0), DigestMethod, ((64 & RefsDetails) == 0), Formatter);
            return result;
        }

        public TSBXAdESValidity AddValidationDataRefs (TElX509Certificate SigningCertificate, bool IncludeCRLs, bool IncludeOCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            // The attribute flags mirror the main CRL and OCSP flags, and certificate refs are
            // always included.
            result = this.AddValidationDataRefs(SigningCertificate, true, IncludeCRLs, IncludeOCSPResponses, true, IncludeCRLs, IncludeOCSPResponses, DigestMethod, ResponderIdByKey, Formatter);
            return result;
        }

        /// <summary>
        /// Validates the signing certificate, writes complete certificate and revocation references
        /// for the data used, and does the same with attribute references for each certified role
        /// certificate. The validity follows the same Incomplete/Valid/Invalid rules as the
        /// timestamp validation data. Refused on forms above 5, and a no-op when none of the three
        /// main include flags is set.
        /// </summary>
        public TSBXAdESValidity AddValidationDataRefs (TElX509Certificate SigningCertificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool IncludeAttrCerts, bool IncludeAttrCRLs, bool IncludeAttrOCSPResponses, Int16 DigestMethod, bool ResponderIdByKey, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElMemoryCertStorage certPool = null;
            TElMemoryCRLStorage crlPool = null;
            ArrayList ocspPool = null;
            int index = 0;
            int existsIndex = 0;
            TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
            TSBXAdESValidity tmpResult = default(TSBXAdESValidity);
            TSBCertificateValidity validity = default(TSBCertificateValidity);
            int reason = 0;
            self.FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            self.FLastCertificateValidityReason = 0;
            if ((IncludeCerts == false) && ((IncludeCRLs == false)) && ((IncludeOCSPResponses == false)))
            {
                return result;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 5))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            LoadPKICache();

            // With no certificate given, GetSignerCertificate must find one, or an error is
            // raised.
            if (SigningCertificate == null)
            {
                SigningCertificate = self.GetSignerCertificate();
                if (SigningCertificate == null)
                {
                    throw new EElXMLAdESError(726284, "Signing certificate not found");
                }

            }

            // The certificate pool is always created, since validation collects into it; CRL and
            // OCSP pools exist only when requested.
            certPool = new TElMemoryCertStorage(null);
            crlPool = null;
            ocspPool = null;
            if (IncludeCRLs)
            {
                crlPool = new TElMemoryCRLStorage();
            }

            if (IncludeOCSPResponses)
            {
                ocspPool = new ArrayList();
            }

            try
            {
                result = self.ValidateCertificateAndCollectRevocationInfo(SigningCertificate, certPool, crlPool, ocspPool);
                if ((result != TSBXAdESValidity.xsvIncomplete) && ((FIgnoreChainValidationErrors == false)))
                {
                    return result;
                }

                // The signer's own certificate is removed before writing, so only the chain and
                // helper certificates are referenced.
                existsIndex = certPool.IndexOf(SigningCertificate);
                if (existsIndex >= 0)
                {
                    certPool.Remove(existsIndex);
                }

                if (IncludeCerts)
                {
                    self.AddCompleteCertificateRefs(certPool, DigestMethod, Formatter);
                }

                // Always called; it returns at once when both pools are null or empty.
                self.AddCompleteRevocationRefs(crlPool, ocspPool, DigestMethod, ResponderIdByKey, Formatter);
                // Attribute references are added only for versions other than 1 and only when the
                // signer role lists certified roles.
                if ((FXAdESVersion != 1) && (FSignerRole != null && !FSignerRole.IsEmpty()) && FSignerRole.CertifiedRoles.Count > 0)
                {
                    // Returns Incomplete even when the signer chain validated, because the
                    // attribute data is left out on purpose.
                    if (((IncludeAttrCerts == false) && ((IncludeAttrCRLs == false)) && ((IncludeAttrOCSPResponses == false))))
                    {
                        return TSBXAdESValidity.xsvIncomplete;
                    }

                    // Pools are emptied so that attribute references list only data used for the
                    // role certificates.
                    certPool.Clear();
                    if (crlPool != null)
                    {
                        crlPool.Clear();
                    }

                    if (IncludeAttrCRLs)
                    {
                        if (crlPool == null)
                        {
                            crlPool = new TElMemoryCRLStorage();
                        }

                    }
                    else
                    {
                        FreeAndNil(ref crlPool);
                    }

                    // The OCSP entries are objects created during validation, so each is freed
                    // before the list is cleared.
                    if (ocspPool != null)
                    {
                        for (index = 0; index <= ocspPool.Count - 1; index++)
                        {
                            (ocspPool[index] as TElOCSPResponse).Free();
                            ocspPool[index] = null;
                        }

                        ocspPool.Clear();
                    }

                    if (IncludeAttrOCSPResponses)
                    {
                        if (ocspPool == null)
                        {
                            ocspPool = new ArrayList();
                        }

                    }
                    else
                    {
                        FreeAndNil(ref ocspPool);
                    }

                    for (index = 0; index <= FSignerRole.CertifiedRoles.Count - 1; index++)
                    {
                        // Same save, validate and merge pattern as the TSA loop: the Last* fields
                        // end up holding the worst validity and the ORed reasons.
                        validity = self.FLastCertificateValidity;
                        reason = self.FLastCertificateValidityReason;
                        tmpResult = self.ValidateCertificateAndCollectRevocationInfo(FSignerRole.CertifiedRoles[index], certPool, crlPool, ocspPool);
                        if ((tmpResult == TSBXAdESValidity.xsvValid) && (result == TSBXAdESValidity.xsvIncomplete))
                        {
                            result = TSBXAdESValidity.xsvIncomplete;
                        }
                        else if (tmpResult == TSBXAdESValidity.xsvInvalid)
                        {
                            result = TSBXAdESValidity.xsvInvalid;
                        } // if
                        if ((result != TSBXAdESValidity.xsvIncomplete) && ((FIgnoreChainValidationErrors == false)))
                        {
                            return result;
                        }

                        // incomplete validity is an acceptable case
                        self.FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(self.FLastCertificateValidity, validity);
                        self.FLastCertificateValidityReason |= reason;


                        // The role certificate itself is removed so that only its issuers are
                        // referenced.
                        existsIndex = certPool.IndexOf(FSignerRole.CertifiedRoles[index]);
                        if (existsIndex >= 0)
                        {
                            certPool.Remove(existsIndex);
                        }

                    } // for
                    if (IncludeAttrCerts)
                    {
                        self.AddAttributeCertificateRefs(certPool, DigestMethod, Formatter);
                    }

                    self.AddAttributeRevocationRefs(crlPool, ocspPool, DigestMethod, ResponderIdByKey, Formatter);
                } // if
            } // try
            finally {
                // Frees every OCSP object still pooled, then the pools, on all paths including
                // early returns.
                if (ocspPool != null)
                {
                    for (index = 0; index <= ocspPool.Count - 1; index++)
                    {
                        (ocspPool[index] as TElOCSPResponse).Free();
                        ocspPool[index] = null;
                    }

                    ocspPool.Clear();
                }

                FreeAndNil(ref ocspPool);
                FreeAndNil(ref crlPool);
                FreeAndNil(ref certPool);
            } // finally
            return result;
        }

        public void AddAttrAuthoritiesCertValues (TElCustomCertStorage Certs)
        {
            TElXAdESProcessor self = this;
            self.AddAttrAuthoritiesCertValues(Certs, null);
        }

        /// <summary>
        /// Adds certificate values to the AttrAuthoritiesCertValues property, replacing an existing
        /// element in place, or else inserting before AttributeRevocationValues or appending. Empty
        /// input is a no-op; forms above 7 are refused.
        /// </summary>
        public void AddAttrAuthoritiesCertValues (TElCustomCertStorage Certs, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLDOMElement tempElem = null;
            if ((Certs == null || Certs.Count == 0))
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var certValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues;
            for (int index = 0; index <= Certs.Count - 1; index++)
            {
                certValues.EncapsulatedX509Certificates.AddCertificate(Certs[index], FXAdESVersion);
            }

            if (certValues.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(certValues, Formatter);
            }
            else
            {
                tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(certValues, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(certValues, Formatter);
                } // else

            } // else

            ReloadUnsignedSignatureProperties();
        }

        public void AddCertificateValues (TElCustomCertStorage Certs)
        {
            TElXAdESProcessor self = this;
            self.AddCertificateValues(Certs, null);
        }

        /// <summary>
        /// Adds certificate values to CertificateValues. A new element goes before
        /// RevocationValues; at version 3 or later, failing that, before AttrAuthoritiesCertValues
        /// or AttributeRevocationValues; otherwise it is appended.
        /// </summary>
        public void AddCertificateValues (TElCustomCertStorage Certs, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLDOMElement tempElem = null;
            if ((Certs == null || Certs.Count == 0))
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var certValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CertificateValues;
            for (int index = 0; index <= Certs.Count - 1; index++)
            {
                certValues.EncapsulatedX509Certificates.AddCertificate(Certs[index], FXAdESVersion);
            }

            if (certValues.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(certValues, Formatter);
            }
            else
            {
                tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues.XMLElement;
                if (tempElem == null && (FXAdESVersion >= 3))
                {
                    tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues.XMLElement;
                }

                if (tempElem == null && (FXAdESVersion >= 3))
                {
                    tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
                }

                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(certValues, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(certValues, Formatter);
                }

            } // else

            ReloadUnsignedSignatureProperties();
        }

        public void AddAttributeRevocationValues (TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
        {
            TElXAdESProcessor self = this;
            self.AddAttributeRevocationValues(CRLs, OCSPResponses, null);
        }

        /// <summary>
        /// Adds CRLs and OCSP responses to AttributeRevocationValues, replaced in place or appended
        /// last. Forms above 7 are refused.
        /// </summary>
        public void AddAttributeRevocationValues (TElCustomCRLStorage CRLs, ArrayList OCSPResponses, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            if (((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var revValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues;
            if (CRLs != null)
            {
                for (int index = 0; index <= CRLs.Count - 1; index++)
                {
                    revValues.CRLValues.AddCRL(CRLs[index], FXAdESVersion);
                }

            }

            if (OCSPResponses != null)
            {
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    TElOCSPResponse OCSPResponse = (TElOCSPResponse) OCSPResponses[index];
                    revValues.OCSPValues.AddOCSPResponse(OCSPResponse, FXAdESVersion);
                }

            }

            if (revValues.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(revValues, Formatter);
            }
            else
            {
                self.AppendUnsignedSignatureProperty(revValues, Formatter);
            }

            ReloadUnsignedSignatureProperties();
        }

        public void AddRevocationValues (TElCustomCRLStorage CRLs, ArrayList OCSPResponses)
        {
            TElXAdESProcessor self = this;
            self.AddRevocationValues(CRLs, OCSPResponses, null);
        }

        /// <summary>
        /// Adds CRLs and OCSP responses to RevocationValues. A new element goes before the
        /// attribute values at version 3 or later; otherwise it is appended.
        /// </summary>
        public void AddRevocationValues (TElCustomCRLStorage CRLs, ArrayList OCSPResponses, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            if (((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var revValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues;
            if (CRLs != null)
            {
                for (int index = 0; index <= CRLs.Count - 1; index++)
                {
                    revValues.CRLValues.AddCRL(CRLs[index], FXAdESVersion);
                }

            }

            if (OCSPResponses != null)
            {
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    TElOCSPResponse OCSPResponse = (TElOCSPResponse) OCSPResponses[index];
                    revValues.OCSPValues.AddOCSPResponse(OCSPResponse, FXAdESVersion);
                }

            }

            if (revValues.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(revValues, Formatter);
            }
            else
            {
                TElXMLDOMElement tempElem = null;
                if (FXAdESVersion >= 3)
                {
                    tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues.XMLElement;
                    if (tempElem == null)
                    {
                        tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
                    }

                }
                else
                {
                    tempElem = null;
                }

                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(revValues, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(revValues, Formatter);
                }

            } // else

            ReloadUnsignedSignatureProperties();
        }

        /// <summary>
        /// Same as the ArrayList overload of AddRevocationValues, reading OCSP responses from a
        /// TElOCSPResponseStorage.
        /// </summary>
        public void AddRevocationValues (TElCustomCRLStorage CRLs, TElOCSPResponseStorage OCSPResponses, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            if (((CRLs == null || CRLs.Count == 0)) && ((OCSPResponses == null || OCSPResponses.Count == 0)))
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            self.EnsureUnsignedSignatureProperties(Formatter);
            var revValues = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues;
            if (CRLs != null)
            {
                for (int index = 0; index <= CRLs.Count - 1; index++)
                {
                    revValues.CRLValues.AddCRL(CRLs[index], FXAdESVersion);
                }

            }

            if (OCSPResponses != null)
            {
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    TElOCSPResponse OCSPResponse = OCSPResponses[index];
                    revValues.OCSPValues.AddOCSPResponse(OCSPResponse, FXAdESVersion);
                }

            }

            if (revValues.XMLElement != null)
            {
                self.ReplaceUnsignedSignatureProperty(revValues, Formatter);
            }
            else
            {
                TElXMLDOMElement tempElem = null;
                if (FXAdESVersion >= 3)
                {
                    tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues.XMLElement;
                    if (tempElem == null)
                    {
                        tempElem = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues.XMLElement;
                    }

                }
                else
                {
                    tempElem = null;
                }

                if (tempElem != null)
                {
                    self.InsertBeforeUnsignedSignatureProperty(revValues, tempElem, Formatter);
                }
                else
                {
                    self.AppendUnsignedSignatureProperty(revValues, Formatter);
                }

            } // else

            ReloadUnsignedSignatureProperties();
        }

        public TSBXAdESValidity AddValidationDataValues ()
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            // Defaults: everything included, certificate duplicates allowed, no formatter.
            result = this.AddValidationDataValues(null, true, true, true, true, true, true, true, null);
            return result;
        }

        public TSBXAdESValidity AddValidationDataValues (TElX509Certificate SigningCertificate, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            result = this.AddValidationDataValues(SigningCertificate, true, true, true, true, true, true, true, Formatter);
            return result;
        }

        public TSBXAdESValidity AddValidationDataValues (TElX509Certificate SigningCertificate, bool IncludeCRLs, bool IncludeOCSPResponses, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            result = this.AddValidationDataValues(SigningCertificate, true, IncludeCRLs, IncludeOCSPResponses, true, IncludeCRLs, IncludeOCSPResponses, true, Formatter);
            return result;
        }

        public TSBXAdESValidity AddValidationDataValues (TElX509Certificate SigningCertificate, Int16 ValuesDetails, TElXMLCustomFormatter Formatter)
        {
            TSBXAdESValidity result = default(TSBXAdESValidity);
            // ValuesDetails bits 1 to 32 match RefsDetails, and bit 64 allows certificates already
            // in KeyInfo to be written again. For example, 127 writes everything, and 63 skips
            // certificates that KeyInfo already carries.
            result = this.AddValidationDataValues(SigningCertificate, ((1 & ValuesDetails) > 0), ((2 & ValuesDetails) > 0), ((4 & ValuesDetails) > 0), ((8 & ValuesDetails) > 0), ((16 & ValuesDetails) > 0), ((32 & ValuesDetails) > 0), ((64 & ValuesDetails) > 0), Formatter);
            return result;
        }

        /// <summary>
        /// Value counterpart of AddValidationDataRefs. It validates the signer and the certified
        /// role certificates and embeds the used certificates, CRLs and OCSP responses as
        /// CertificateValues/RevocationValues and their attribute counterparts, with the same
        /// result rules. Refused on forms above 7, and a no-op when no main include flag is set.
        /// </summary>
        public TSBXAdESValidity AddValidationDataValues (TElX509Certificate SigningCertificate, bool IncludeCerts, bool IncludeCRLs, bool IncludeOCSPResponses, bool IncludeAttrCerts, bool IncludeAttrCRLs, bool IncludeAttrOCSPResponses, bool AllowCertsDuplication, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElMemoryCertStorage certPool = null;
            TElMemoryCRLStorage crlPool = null;
            ArrayList ocspPool = null;
            int index = 0;
            int existsIndex = 0;
            TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
            TSBXAdESValidity tmpResult = default(TSBXAdESValidity);
            TSBCertificateValidity validity = default(TSBCertificateValidity);
            int reason = 0;
            self.FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
            self.FLastCertificateValidityReason = 0;
            if ((IncludeCerts == false) && ((IncludeCRLs == false)) && ((IncludeOCSPResponses == false)))
            {
                return result;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterThan(FXAdESForm, 7))
            {
                throw new EElXMLAdESError(726291, "Failed to add unsigned signature property from a lower XAdES form to existent signature with a higher XAdES form.");
            }

            if ((FQualifyingProperties == null) || (FQualifyingProperties.XMLElement == null))
            {
                throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");
            }

            LoadPKICache();

            if (SigningCertificate == null)
            {
                SigningCertificate = self.GetSignerCertificate();
                if (SigningCertificate == null)
                {
                    throw new EElXMLAdESError(726284, "Signing certificate not found");
                }

            }

            certPool = new TElMemoryCertStorage(null);
            crlPool = null;
            ocspPool = null;
            if (IncludeCRLs)
            {
                crlPool = new TElMemoryCRLStorage();
            }

            if (IncludeOCSPResponses)
            {
                ocspPool = new ArrayList();
            }

            try
            {
                result = self.ValidateCertificateAndCollectRevocationInfo(SigningCertificate, certPool, crlPool, ocspPool);
                if ((result != TSBXAdESValidity.xsvIncomplete) && ((FIgnoreChainValidationErrors == false)))
                {
                    return result;
                }

                // Unlike the refs variant, the signer certificate is not removed from the pool
                // here; only KeyInfo duplicates are pruned when duplication is not allowed.
                if (IncludeCerts)
                {
                    if ((AllowCertsDuplication == false) && FKeyInfo != null)
                    {
                        for (index = certPool.Count - 1; index >= 0; index--)
                        {
                            if (FKeyInfo.IsCertificatePresent(certPool[index]))
                            {
                                certPool.Remove(index);
                            }

                        }

                    }

                    self.AddCertificateValues(certPool, Formatter);
                }

                self.AddRevocationValues(crlPool, ocspPool, Formatter);
                // Attribute values require version 3 or later and a signer role with certified
                // role certificates.
                if ((FXAdESVersion >= 3) && (FSignerRole != null && !FSignerRole.IsEmpty()) && FSignerRole.CertifiedRoles.Count > 0)
                {
                    if (((IncludeAttrCerts == false) && ((IncludeAttrCRLs == false)) && ((IncludeAttrOCSPResponses == false))))
                    {
                        return TSBXAdESValidity.xsvIncomplete;
                    }

                    certPool.Clear();
                    if (crlPool != null)
                    {
                        crlPool.Clear();
                    }

                    if (IncludeAttrCRLs)
                    {
                        if (crlPool == null)
                        {
                            crlPool = new TElMemoryCRLStorage();
                        }

                    }
                    else
                    {
                        FreeAndNil(ref crlPool);
                    }

                    if (ocspPool != null)
                    {
                        for (index = 0; index <= ocspPool.Count - 1; index++)
                        {
                            (ocspPool[index] as TElOCSPResponse).Free();
                            ocspPool[index] = null;
                        }

                        ocspPool.Clear();
                    }

                    if (IncludeAttrOCSPResponses)
                    {
                        if (ocspPool == null)
                        {
                            ocspPool = new ArrayList();
                        }

                    }
                    else
                    {
                        FreeAndNil(ref ocspPool);
                    }

                    for (index = 0; index <= FSignerRole.CertifiedRoles.Count - 1; index++)
                    {
                        validity = self.FLastCertificateValidity;
                        reason = self.FLastCertificateValidityReason;
                        tmpResult = self.ValidateCertificateAndCollectRevocationInfo(FSignerRole.CertifiedRoles[index], certPool, crlPool, ocspPool);
                        if ((tmpResult == TSBXAdESValidity.xsvValid) && (result == TSBXAdESValidity.xsvIncomplete))
                        {
                            result = TSBXAdESValidity.xsvIncomplete;
                        }
                        else if (tmpResult == TSBXAdESValidity.xsvInvalid)
                        {
                            result = TSBXAdESValidity.xsvInvalid;
                        } // if
                        if ((result != TSBXAdESValidity.xsvIncomplete) && ((FIgnoreChainValidationErrors == false)))
                        {
                            return result;
                        }

                        // incomplete validity is an acceptable case
                        self.FLastCertificateValidity = __Global.ChooseWorstCertificateValidity(self.FLastCertificateValidity, validity);
                        self.FLastCertificateValidityReason |= reason;


                        existsIndex = certPool.IndexOf(FSignerRole.CertifiedRoles[index]);
                        if (existsIndex >= 0)
                        {
                            certPool.Remove(existsIndex);
                        }

                    } // for

                    if (IncludeAttrCerts)
                    {
                        self.AddAttrAuthoritiesCertValues(certPool, Formatter);
                    }

                    self.AddAttributeRevocationValues(crlPool, ocspPool, Formatter);
                } // if
            } // try
            finally {
                if (ocspPool != null)
                {
                    for (index = 0; index <= ocspPool.Count - 1; index++)
                    {
                        (ocspPool[index] as TElOCSPResponse).Free();
                        ocspPool[index] = null;
                    }

                    ocspPool.Clear();
                }

                FreeAndNil(ref ocspPool);
                FreeAndNil(ref crlPool);
                FreeAndNil(ref certPool);
            } // finally
            return result;
        }

        /// <summary>
        /// Returns the signing certificate in this order: the memo, the first chain of
        /// FSigningCertificates, certificates resolved from the SigningCertificate references, and,
        /// when there are no references, the verifier's signer certificate and the KeyInfo
        /// certificates. The head of the first chain is returned, and memoised, only when it is
        /// found in FCachedCertificates by SHA-1; otherwise the result is null.
        /// </summary>
        public TElX509Certificate GetSignerCertificate ()
        {
            TElX509Certificate result = default(TElX509Certificate);
            TElXAdESProcessor self = this;
            TElMemoryCertStorage tempStorage = null;
            TElCertificateLookup lookup = null;
            TElX509Certificate cert = null;
            TElXMLVerifier verifier = null;
            int index = 0;
            int existingIndex = 0;
            result = null;
            cert = null;
            if (FCachedSignerCertificate != null)
            {
                result = FCachedSignerCertificate;
                return result;
            }

            // Configured signing certificates take priority over anything read from the document
            // and are not memoised.
            if ((FSigningCertificates != null && FSigningCertificates.Count > 0) && FSigningCertificates.ChainCount > 0)
            {
                result = FSigningCertificates[FSigningCertificates.get_Chains(0)];
                return result;
            }

            if (FQualifyingProperties == null)
            {
                return result;
            }

            TElXMLCertIDList signingCertificate = FQualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificate;
            TElXMLCertIDListV2 signingCertificateV2 = FQualifyingProperties.SignedProperties.SignedSignatureProperties.SigningCertificateV2;
            tempStorage = new TElMemoryCertStorage(null);
            try
            {
                // Each reference is resolved with its own lookup, and a certificate found is added
                // to the temporary storage.
                for (index = 0; index <= signingCertificate.Count - 1; index++)
                {
                    try
                    {
                        lookup = new TElCertificateLookup(null);
                        try
                        {
                            lookup.Criteria = 5121;
                            lookup.Options = 7;
                            lookup.CertificateHash = signingCertificate[index].CertDigest.DigestValue;
                            lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(signingCertificate[index].CertDigest.DigestMethod));
                            lookup.IssuerRDN.Assign(signingCertificate[index].IssuerSerial.IssuerRDN);
                            lookup.SerialNumber = signingCertificate[index].IssuerSerial.SerialNumber;
                            self.DoCertificateNeeded(lookup, ref cert);
                            // DoCertificateNeeded resets cert, so a miss on digest plus issuer and
                            // serial is retried with criteria 4096, the value the V2 lookups use.
                            if (cert == null)
                            {
                                lookup.Criteria = 4096;
                                self.DoCertificateNeeded(lookup, ref cert);
                            }

                            if (cert != null)
                            {
                                tempStorage.Add(cert, true);
                            } // if
                        } // try
                        finally {
                            FreeAndNil(ref lookup);
                        } // finally
                    } // try
                    catch (Exception E)
                    {
                        // Here an exception is rethrown only when the default handler returns
                        // true; otherwise this reference is skipped and the loop continues.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
                        {
                            throw;
                        }

                    } // catch
                } // for
                for (index = 0; index <= signingCertificateV2.Count - 1; index++)
                {
                    try
                    {
                        lookup = new TElCertificateLookup(null);
                        try
                        {
                            lookup.Criteria = 4096;
                            lookup.Options = 7;
                            lookup.CertificateHash = signingCertificateV2[index].CertDigest.DigestValue;
                            lookup.CertificateHashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(signingCertificateV2[index].CertDigest.DigestMethod));
                            self.DoCertificateNeeded(lookup, ref cert);
                            if (cert != null)
                            {
                                tempStorage.Add(cert, true);
                            } // if
                        } // try
                        finally {
                            FreeAndNil(ref lookup);
                        } // finally
                    } // try
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
                        {
                            throw;
                        }

                    } // catch
                } // for
                // The fallback sources are used only when the document names no signing
                // certificate at all and nothing usable was resolved.
                if ((signingCertificate.Count == 0 && signingCertificateV2.Count == 0) && ((tempStorage.Count == 0 || tempStorage.ChainCount == 0)))
                {
                    tempStorage.Clear();
                    if ((this is TElXAdESVerifier && (this as TElXAdESVerifier).FVerifier != null) && (this as TElXAdESVerifier).FVerifier is TElXMLVerifier)
                    {
                        verifier = (this as TElXAdESVerifier).FVerifier as TElXMLVerifier;
                        if (verifier.SignerCertificate != null && !(FCachedCertificates.Contains(verifier.SignerCertificate)))
                        {
                            tempStorage.Add(verifier.SignerCertificate, true);
                        }

                    } // if
                    if (FKeyInfo != null)
                    {
                        FKeyInfo.ExtractAllCertificates(tempStorage);
                    } // if
                } // if
                // Chains are built over the temporary storage, and the head of chain 0 is looked
                // up in the cache so that a cache-owned instance is returned.
                if ((tempStorage.Count > 0 && tempStorage.ChainCount > 0))
                {
                    cert = tempStorage[tempStorage.get_Chains(0)];
                    existingIndex = FCachedCertificates.FindByHashSHA1(cert.GetHashSHA1());
                    if (existingIndex >= 0)
                    {
                        result = FCachedCertificates[existingIndex];
                        FCachedSignerCertificate = result;
                        return result;
                    }

                }

            } // try
            finally {
                FreeAndNil(ref tempStorage);
            } // finally
            return result;
        }

        /// <summary>
        /// Fires the before-save event, makes sure the container exists and appends Element as the
        /// last property, before any trailing whitespace text node so the closing tag's indentation
        /// survives.
        /// </summary>
        public void AppendUnsignedSignatureProperty (TElXMLAdESElement Element, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            self.DoBeforeSaveUnsignedProperty(Element);
            self.EnsureUnsignedSignatureProperties(Formatter);
            var unsignedSigProps = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            self.ReInitFormatter(Formatter, unsignedSigProps.XMLElement);
            var document = FQualifyingProperties.XMLElement.OwnerDocument;
            TElXMLDOMNode lastNode = unsignedSigProps.XMLElement.LastChild;
            if ((lastNode != null && lastNode.NodeType == 3) && SBStrUtils.__Global.StringIsEmpty(SBStrUtils.__Global.StringTrim(lastNode.NodeValue)))
            {
                TElXMLCustomFormatter.InsertBefore(Formatter, unsignedSigProps.XMLElement, lastNode, Element, document);
            }
            else
            {
                TElXMLCustomFormatter.AppendElement(Formatter, unsignedSigProps.XMLElement, Element, document);
            }

        }

        /// <summary>
        /// Inserts Element before ChildRef, which must be a child of the unsigned signature
        /// properties element; the event and the container setup come first, as in the append
        /// helper.
        /// </summary>
        public void InsertBeforeUnsignedSignatureProperty (TElXMLAdESElement Element, TElXMLDOMNode ChildRef, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            self.DoBeforeSaveUnsignedProperty(Element);
            self.EnsureUnsignedSignatureProperties(Formatter);
            var unsignedSigProps = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            self.ReInitFormatter(Formatter, unsignedSigProps.XMLElement);
            var document = FQualifyingProperties.XMLElement.OwnerDocument;
            TElXMLCustomFormatter.InsertBefore(Formatter, unsignedSigProps.XMLElement, ChildRef, Element, document);
        }

        /// <summary>
        /// Rewrites an element already in the container at its current position: it notes the next
        /// sibling, removes the old element and inserts Element's fresh serialization there,
        /// appending when it was last. It throws when either element is missing.
        /// </summary>
        public void ReplaceUnsignedSignatureProperty (TElXMLAdESElement Element, TElXMLCustomFormatter Formatter)
        {
            TElXAdESProcessor self = this;
            TElXMLDOMNode RefNode = default(TElXMLDOMNode);
            var unsignedSigProps = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
            if ((Element.XMLElement == null) || (unsignedSigProps.XMLElement == null))
            {
                throw new EElXMLAdESError(725006, "No XML element available.");
            }

            self.DoBeforeSaveUnsignedProperty(Element);
            self.ReInitFormatter(Formatter, unsignedSigProps.XMLElement);
            var document = FQualifyingProperties.XMLElement.OwnerDocument;
            // The sibling must be taken before removal, since afterwards the old element has no
            // place in the tree.
            RefNode = Element.XMLElement.NextSibling;
            unsignedSigProps.XMLElement.RemoveChild(Element.XMLElement);
            if (RefNode != null)
            {
                TElXMLCustomFormatter.InsertBefore(Formatter, unsignedSigProps.XMLElement, RefNode, Element, document);
            }
            else
            {
                TElXMLCustomFormatter.AppendElement(Formatter, unsignedSigProps.XMLElement, Element, document);
            }

        }
        
        /// <summary>
        /// Frees the cached OCSP objects, empties all three caches and clears the signer memo and
        /// the loaded flag, so the next LoadPKICache reads the document again.
        /// </summary>
        public void ClearPKICache ()
        {
            if (FCachedOCSPResponses != null)
            {
                for (int Index = 0; Index <= FCachedOCSPResponses.Count - 1; Index++)
                {
                    (FCachedOCSPResponses[Index] as TElOCSPResponse).Free();
                    FCachedOCSPResponses[Index] = null;
                }

            } // if

            FCachedOCSPResponses.Clear();
            FCachedCRLs.Clear();
            FCachedCertificates.Clear();
            FCachedSignerCertificate = null;
            FCacheLoaded = false;
        }
        
        /// <summary>
        /// Adds to Certs, once each, every certificate the signature carries or points to: KeyInfo,
        /// signing certificates, certified roles, certificate values from form 7, certificates
        /// resolved from references from form 5, and version 4 validation data. Reference
        /// resolution goes through DoRetrieveCertificate, which may raise retrieve events.
        /// </summary>
        public virtual void ExtractAllCertificates (TElCustomCertStorage Certs)
        {
            TElXAdESProcessor self = this;
            TElX509Certificate tmpCert = null;

            #region ExtractAllCertificates.ExtractCreds (local routine)
            // tmpCert is shared with the enclosing method and the other local routines; each
            // routine sets it before use.
            void ExtractCreds (TElXMLCertificateValues CertValues)
            {
                if (CertValues.IsEmpty() == false)
                {
                    for (int index = 0; index <= CertValues.EncapsulatedX509Certificates.Count - 1; index++)
                    {
                        tmpCert = CertValues.EncapsulatedX509Certificates[index];
                        if (Certs.IndexOf(tmpCert) < 0)
                        {
                            Certs.Add(tmpCert, true);
                        }

                    }

                }

            }
            #endregion

            #region ExtractAllCertificates.ExtractCertRefs (local routine)
            void ExtractCertRefs (TElXMLCompleteCertificateRefs CertRefs)
            {
                TElXMLCertID inCertRef = null;

                if (CertRefs.IsEmpty() == false)
                {
                    for (int index = 0; index <= CertRefs.CertRefs.Count - 1; index++)
                    {
                        inCertRef = CertRefs.CertRefs[index];
                        // DoRetrieveCertificate may leave tmpCert null, in which case the
                        // reference is skipped.
                        self.DoRetrieveCertificate(inCertRef.URI, inCertRef, ref tmpCert);
                        if (tmpCert != null && Certs.IndexOf(tmpCert) < 0)
                        {
                            Certs.Add(tmpCert, true);
                        }

                    }

                }

            }
            #endregion

            #region ExtractAllCertificates.ExtractCertRefsV2 (local routine)
            void ExtractCertRefsV2 (TElXMLCertIDListV2 CertRefs)
            {
                TElXMLCertIDV2 inCertRef = null;

                if (CertRefs.IsEmpty() == false)
                {
                    for (int index = 0; index <= CertRefs.Count - 1; index++)
                    {
                        inCertRef = CertRefs[index];
                        self.DoRetrieveCertificateV2(inCertRef.URI, inCertRef, ref tmpCert);
                        if (tmpCert != null && Certs.IndexOf(tmpCert) < 0)
                        {
                            Certs.Add(tmpCert, true);
                        }

                    }

                }

            }
            #endregion


            if (FKeyInfo != null)
            {
                FKeyInfo.ExtractAllCertificates(Certs);
            }

            if (FSigningCertificates != null)
            {
                for (int index = 0; index <= FSigningCertificates.Count - 1; index++)
                {
                    tmpCert = FSigningCertificates[index];
                    if (Certs.IndexOf(tmpCert) < 0)
                    {
                        Certs.Add(tmpCert, true);
                    }

                }

            }

            // Failures while reading certified roles go through the default handler and are
            // rethrown only when it returns true.
            if (FSignerRole != null && !FSignerRole.IsEmpty())
            {
                try
                {
                    for (int index = 0; index <= FSignerRole.CertifiedRoles.Count - 1; index++)
                    {
                        tmpCert = FSignerRole.CertifiedRoles[index];
                        if (Certs.IndexOf(tmpCert) < 0)
                        {
                            Certs.Add(tmpCert, true);
                        }

                    }

                } // try
                catch (Exception E) {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, self.InternalObjectID))
                    {
                        throw;
                    }

                } // catch
            } // if

            if (FQualifyingProperties == null)
            {
                return;
            }

            // The form tests nest: a form of 7 or more also passes the form-5 test, so such
            // signatures contribute both embedded values and resolved references.
            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
            {
                ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CertificateValues);
                if (FXAdESVersion >= 3)
                {
                    ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttrAuthoritiesCertValues);
                }

            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
            {
                if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
                {
                    ExtractCertRefsV2(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefsV2);
                }
                else
                {
                    ExtractCertRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteCertificateRefs);
                }

                if (FXAdESVersion != 1)
                {
                    if (SBXMLAdES.__Global.IsExtendedXAdESForm(FXAdESForm))
                    {
                        ExtractCertRefsV2(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefsV2);
                    }
                    else
                    {
                        ExtractCertRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeCertificateRefs);
                    } // else

                }

            }

            // Validation data certificates are read only at version 4 or later, where that
            // property can exist.
            if (FXAdESVersion >= 4)
            {
                TElXMLTimeStampValidationDataList tsapList = self.GetTimeStampValidationDataList();
                for (int index = 0; index <= tsapList.Count - 1; index++)
                {
                    ExtractCreds(tsapList[index].CertificateValues);
                } // for
            } // if
        }
        
        /// <summary>
        /// Adds to CRLs, once each by SameCRL, the CRLs embedded as revocation values (form 7 or
        /// more), those resolved from revocation references (form 5 or more) and those in version 4
        /// validation data.
        /// </summary>
        public void ExtractAllCRLs (TElCustomCRLStorage CRLs)
        {
            TElXAdESProcessor self = this;
            TElAbstractCRL tmpCRL = null;

            #region ExtractAllCRLs.CRLExists (local routine)
            // Linear SameCRL scan over the target storage; it is used for both embedded and
            // resolved CRLs.
            bool CRLExists (TElAbstractCRL CRL)
            {
                bool result = default(bool);
                result = false;
                for (int index = 0; index <= CRLs.Count - 1; index++)
                {
                    if (CRLs[index].SameCRL(CRL, true))
                    {
                        result = true;
                        break;
                    }

                }

                return result;
            }
            #endregion

            #region ExtractAllCRLs.ExtractCRLRefs (local routine)
            void ExtractCRLRefs (TElXMLCompleteRevocationRefs RevRefs)
            {
                TElXMLCRLRef inRevRef = null;

                if (RevRefs.IsEmpty() == false)
                {
                    for (int index = 0; index <= RevRefs.CRLRefs.Count - 1; index++)
                    {
                        inRevRef = RevRefs.CRLRefs[index];
                        self.DoRetrieveCRL(inRevRef.CRLIdentifier.URI, inRevRef, ref tmpCRL);
                        if (tmpCRL != null && CRLExists(tmpCRL) == false)
                        {
                            CRLs.Add(tmpCRL);
                        }

                    }

                }

            }
            #endregion

            #region ExtractAllCRLs.ExtractCreds (local routine)
            void ExtractCreds (TElXMLRevocationValues RevValues)
            {
                if (RevValues.IsEmpty() == false)
                {
                    for (int index = 0; index <= RevValues.CRLValues.Count - 1; index++)
                    {
                        tmpCRL = RevValues.CRLValues[index];
                        if (CRLExists(tmpCRL) == false)
                        {
                            CRLs.Add(tmpCRL);
                        }

                    }

                }

            }
            #endregion


            TElXMLTimeStampValidationDataList tsvList = null;
            if (FQualifyingProperties == null)
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
            {
                ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues);
                if (FXAdESVersion >= 3)
                {
                    ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues);
                }

            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
            {
                ExtractCRLRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs);
                if (FXAdESVersion != 1)
                {
                    ExtractCRLRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs);
                }

            }

            if (FXAdESVersion >= 4)
            {
                tsvList = self.GetTimeStampValidationDataList();
                for (int index = 0; index <= tsvList.Count - 1; index++)
                {
                    ExtractCreds(tsvList[index].RevocationValues);
                } // for
            } // if
        }
        
        /// <summary>
        /// Fills an ArrayList with the OCSP responses found the same way as ExtractAllCRLs. Every
        /// added item is a new TElOCSPResponse filled by Assign, so the caller must free each
        /// entry, as ClearPKICache does for the cache.
        /// </summary>
        public void ExtractAllOCSPResponses (ArrayList OCSPResponses)
        {
            TElXAdESProcessor self = this;

            #region ExtractAllOCSPResponses.OCSPExists (local routine)
            bool OCSPExists (TElOCSPResponse OCSPResponse)
            {
                bool result = default(bool);
                result = false;
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    if (OCSPResponse.EqualsTo((TElOCSPResponse) OCSPResponses[index]))
                    {
                        result = true;
                        break;
                    }

                }

                return result;
            }
            #endregion

            #region ExtractAllOCSPResponses.ExtractOCSPRefs (local routine)
            // Responses resolved through references are looked up with DoRetrieveOCSPResponse,
            // tested with EqualsTo, and added as new objects.
            void ExtractOCSPRefs (TElXMLCompleteRevocationRefs RevRefs)
            {
                TElXMLOCSPRef inRevRef = null;
                TElOCSPResponse tmpOCSPResponse = null;
                TElOCSPResponse newOCSPResponse = null;

                if (RevRefs.IsEmpty() == false)
                {
                    for (int index = 0; index <= RevRefs.OCSPRefs.Count - 1; index++)
                    {
                        inRevRef = RevRefs.OCSPRefs[index];
                        self.DoRetrieveOCSPResponse(inRevRef.OCSPIdentifier.URI, inRevRef, ref tmpOCSPResponse);
                        if (tmpOCSPResponse != null && OCSPExists(tmpOCSPResponse) == false)
                        {
                            newOCSPResponse = new TElOCSPResponse();
                            OCSPResponses.Add(newOCSPResponse);
                            newOCSPResponse.Assign(tmpOCSPResponse);
                        }

                    }

                }

            }
            #endregion

            #region ExtractAllOCSPResponses.ExtractCreds (local routine)
            // Embedded values are added as new objects too, so no entry is shared with the
            // property objects.
            void ExtractCreds (TElXMLRevocationValues RevValues)
            {
                TElOCSPResponse tmpOCSPResponse = null;

                if (RevValues.IsEmpty() == false)
                {
                    for (int index = 0; index <= RevValues.OCSPValues.Count - 1; index++)
                    {
                        if (OCSPExists(RevValues.OCSPValues[index]) == false)
                        {
                            tmpOCSPResponse = new TElOCSPResponse();
                            OCSPResponses.Add(tmpOCSPResponse);
                            tmpOCSPResponse.Assign(RevValues.OCSPValues[index]);
                        }

                    }

                }

            }
            #endregion


            TElXMLTimeStampValidationDataList tsvList = null;
            if (FQualifyingProperties == null)
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
            {
                ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues);
                if (FXAdESVersion >= 3)
                {
                    ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues);
                }

            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
            {
                ExtractOCSPRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs);
                if (FXAdESVersion != 1)
                {
                    ExtractOCSPRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs);
                }

            }

            if (FXAdESVersion >= 4)
            {
                tsvList = self.GetTimeStampValidationDataList();
                for (int index = 0; index <= tsvList.Count - 1; index++)
                {
                    ExtractCreds(tsvList[index].RevocationValues);
                } // for
            } // if
        }
        
        /// <summary>
        /// Storage variant: responses resolved through references are added as the cache instances,
        /// tested by IndexOf, while embedded values are added as new objects filled by Assign and
        /// tested by EqualsTo.
        /// </summary>
        public void ExtractAllOCSPResponses (TElOCSPResponseStorage OCSPResponses)
        {
            TElXAdESProcessor self = this;

            #region ExtractAllOCSPResponses.OCSPExists (local routine)
            bool OCSPExists (TElOCSPResponse OCSPResponse)
            {
                bool result = default(bool);
                result = false;
                for (int index = 0; index <= OCSPResponses.Count - 1; index++)
                {
                    if (OCSPResponse.EqualsTo(OCSPResponses[index]))
                    {
                        result = true;
                        break;
                    }

                }

                return result;
            }
            #endregion

            #region ExtractAllOCSPResponses.ExtractOCSPRefs (local routine)
            void ExtractOCSPRefs (TElXMLCompleteRevocationRefs RevRefs)
            {
                TElXMLOCSPRef inRevRef = null;
                TElOCSPResponse tmpOCSPResponse = null;

                if (RevRefs.IsEmpty() == false)
                {
                    for (int index = 0; index <= RevRefs.OCSPRefs.Count - 1; index++)
                    {
                        inRevRef = RevRefs.OCSPRefs[index];
                        self.DoRetrieveOCSPResponse(inRevRef.OCSPIdentifier.URI, inRevRef, ref tmpOCSPResponse);
                        // Uses IndexOf instead of the EqualsTo scan, so an equal response held as
                        // a different object is added again.
                        if (tmpOCSPResponse != null && OCSPResponses.IndexOf(tmpOCSPResponse) < 0)
                        {
                            OCSPResponses.Add(tmpOCSPResponse);
                        }

                    }

                }

            }
            #endregion

            #region ExtractAllOCSPResponses.ExtractCreds (local routine)
            void ExtractCreds (TElXMLRevocationValues RevValues)
            {
                TElOCSPResponse tmpOCSPResponse = null;

                if (RevValues.IsEmpty() == false)
                {
                    for (int index = 0; index <= RevValues.OCSPValues.Count - 1; index++)
                    {
                        if (OCSPExists(RevValues.OCSPValues[index]) == false)
                        {
                            tmpOCSPResponse = new TElOCSPResponse();
                            OCSPResponses.Add(tmpOCSPResponse);
                            tmpOCSPResponse.Assign(RevValues.OCSPValues[index]);
                        }

                    }

                }

            }
            #endregion


            TElXMLTimeStampValidationDataList tsvList = null;
            if (FQualifyingProperties == null)
            {
                return;
            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 7))
            {
                ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RevocationValues);
                if (FXAdESVersion >= 3)
                {
                    ExtractCreds(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationValues);
                }

            }

            if (SBXMLAdES.__Global.XAdESFormGreaterOrEqual(FXAdESForm, 5))
            {
                ExtractOCSPRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CompleteRevocationRefs);
                if (FXAdESVersion != 1)
                {
                    ExtractOCSPRefs(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.AttributeRevocationRefs);
                }

            }

            if (FXAdESVersion >= 4)
            {
                tsvList = self.GetTimeStampValidationDataList();
                for (int index = 0; index <= tsvList.Count - 1; index++)
                {
                    ExtractCreds(tsvList[index].RevocationValues);
                } // for
            } // if
        }

        /// <summary>
        /// Worst validity seen by the last validating call; cvChainUnvalidated until one runs.
        /// </summary>
        public TSBCertificateValidity LastCertificateValidity
        {
            get
            {
                return FLastCertificateValidity;
            }
        }
        
        /// <summary>
        /// OR of the reason bits gathered by the last validating call.
        /// </summary>
        public int LastCertificateValidityReason
        {
            get
            {
                return FLastCertificateValidityReason;
            }
        }
        
        /// <summary>
        /// Seconds to wait in AllowGracePeriod; 0 disables the wait.
        /// </summary>
        public int GracePeriod
        {
            get
            {
                return FGracePeriod;
            }
            set
            {
                FGracePeriod = value;
            }
        }

        public bool OfflineMode
        {
            get
            {
                return FOfflineMode;
            }
            set
            {
                FOfflineMode = value;
            }
        }

        public Int16 TimestampCanonicalizationMethod
        {
            get
            {
                return FTimestampCanonicalizationMethod;
            }
            set
            {
                FTimestampCanonicalizationMethod = value;
            }
        }
        
        public int XAdESOptions
        {
            get
            {
                return FXAdESOptions;
            }
            set
            {
                FXAdESOptions = value;
            }
        }
        
        /// <summary>
        /// DateTime.MinValue means validation uses the current UTC time.
        /// </summary>
        public DateTime ValidationMoment
        {
            get
            {
                return FValidationMoment;
            }
            set
            {
                FValidationMoment = value;
            }
        }
        
        public bool ForceCompleteChainValidation
        {
            get
            {
                return FForceCompleteChainValidation;
            }
            set
            {
                FForceCompleteChainValidation = value;
            }
        }

        /// <summary>
        /// Relaxes a validator created here and lets the adders continue past chain results; a
        /// supplied validator keeps its own settings.
        /// </summary>
        public bool IgnoreChainValidationErrors
        {
            get
            {
                return FIgnoreChainValidationErrors;
            }
            set
            {
                FIgnoreChainValidationErrors = value;
            }
        }

        public TElCustomCertStorage TrustedCertificates
        {
            get
            {
                return FTrustedCertificates;
            }
            set
            {
                TElXAdESProcessor self = this;
                self.SetTrustedCertificates(value);
            }
        }

        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
                TElXAdESProcessor self = this;
                self.SetCryptoProviderManager(value);
            }
        }

        /// <summary>
        /// Setting null makes each validation create and configure its own validator.
        /// </summary>
        public TElX509CertificateValidator CertificateValidator
        {
            get
            {
                return FCertificateValidator;
            }
            set
            {
                TElXAdESProcessor self = this;
                self.SetCertificateValidator(value);
            }
        }

        #region Event adapters

        /// <summary>
        /// Explicit add and remove keep the handler in the field, so that the Do* methods can test
        /// it for null and invoke it directly.
        /// </summary>
        public event TSBXAdESBeforeSaveUnsignedPropertyEvent OnBeforeSaveUnsignedProperty
        {
            add
            {
                FOnBeforeSaveUnsignedProperty = Delegate.Combine(FOnBeforeSaveUnsignedProperty, value) as TSBXAdESBeforeSaveUnsignedPropertyEvent;
            }
            remove
            {
                FOnBeforeSaveUnsignedProperty = Delegate.Remove(FOnBeforeSaveUnsignedProperty, value) as TSBXAdESBeforeSaveUnsignedPropertyEvent;
            }
        }

        public event TSBXAdESBeforeCertificateValidateEvent OnBeforeCertificateValidate
        {
            add
            {
                FOnBeforeCertificateValidate = Delegate.Combine(FOnBeforeCertificateValidate, value) as TSBXAdESBeforeCertificateValidateEvent;
            }
            remove
            {
                FOnBeforeCertificateValidate = Delegate.Remove(FOnBeforeCertificateValidate, value) as TSBXAdESBeforeCertificateValidateEvent;
            }
        }

        public event TSBXAdESAfterCertificateValidateEvent OnAfterCertificateValidate
        {
            add
            {
                FOnAfterCertificateValidate = Delegate.Combine(FOnAfterCertificateValidate, value) as TSBXAdESAfterCertificateValidateEvent;
            }
            remove
            {
                FOnAfterCertificateValidate = Delegate.Remove(FOnAfterCertificateValidate, value) as TSBXAdESAfterCertificateValidateEvent;
            }
        }

        public event TSBXAdESCertificateNeededEvent OnCertificateNeeded
        {
            add
            {
                FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBXAdESCertificateNeededEvent;
            }
            remove
            {
                FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBXAdESCertificateNeededEvent;
            }
        }
        
        public event TSBXAdESStoreCertificateEvent OnStoreCertificate
        {
            add
            {
                FOnStoreCertificate = Delegate.Combine(FOnStoreCertificate, value) as TSBXAdESStoreCertificateEvent;
            }
            remove
            {
                FOnStoreCertificate = Delegate.Remove(FOnStoreCertificate, value) as TSBXAdESStoreCertificateEvent;
            }
        }
        
        public event TSBXAdESStoreCRLEvent OnStoreCRL
        {
            add
            {
                FOnStoreCRL = Delegate.Combine(FOnStoreCRL, value) as TSBXAdESStoreCRLEvent;
            }
            remove
            {
                FOnStoreCRL = Delegate.Remove(FOnStoreCRL, value) as TSBXAdESStoreCRLEvent;
            }
        }
        
        public event TSBXAdESStoreOCSPResponseEvent OnStoreOCSPResponse
        {
            add
            {
                FOnStoreOCSPResponse = Delegate.Combine(FOnStoreOCSPResponse, value) as TSBXAdESStoreOCSPResponseEvent;
            }
            remove
            {
                FOnStoreOCSPResponse = Delegate.Remove(FOnStoreOCSPResponse, value) as TSBXAdESStoreOCSPResponseEvent;
            }
        }

        #endregion
    } // TElXAdESProcessor
}
