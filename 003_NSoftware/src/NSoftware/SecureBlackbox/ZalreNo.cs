using System;
using System.Collections.Generic;
using sbhelpers = nsoftware.SecureBlackbox.SBHelpers;

namespace nsoftware.SecureBlackbox  {
using SBLists;
using System.Collections;

public enum TspserverErrorOrigins { eoLocal, eoRemote }
public enum TspserverErrorSeverities { esInfo, esWarning, esFatal }
public enum WebdavclientLockDepths { cwddZero, cwddOne, cwddInfinity }
public enum WebdavclientLockScopes { cwlsExclusive, cwlsShared }
public enum WebdavserverErrorOrigins { eoLocal, eoRemote }
public enum WebdavserverErrorSeverities { esInfo, esWarning, esFatal }
public enum WebsocketserverErrorOrigins { eoLocal, eoRemote }
public enum WebsocketserverErrorSeverities { esInfo, esWarning, esFatal }
public enum XMLCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XadessignerCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XadessignerChainValidationResults { cvtValid, cvtValidButUntrusted, cvtInvalid, cvtCantBeEstablished }
public enum XadessignerRevocationChecks { crcNone, crcAuto, crcAllCRL, crcAllOCSP, crcAllCRLAndOCSP, crcAnyCRL, crcAnyOCSP, crcAnyCRLOrOCSP, crcAnyOCSPOrCRL }
/// <summary>
/// Values are powers of two, so they are distinct bits and can be combined as flags.
/// </summary>
public enum XadessignerSignatureTypes { cxstDetached = 1, cxstEnveloping = 2, cxstEnveloped = 4 }
public enum XadessignerXAdESForms { xafUnknown, xafBasic, xafBES, xafEPES, xafT, xafC, xafX, xafXL, xafA, xafExtendedBES, xafExtendedEPES, xafExtendedT, xafExtendedC, xafExtendedX, xafExtendedXLong, xafExtendedXL, xafExtendedA }
public enum XadessignerXAdESVersions { xavUnknown, xav111, xav122, xav132, xav141 }
public enum XadesverifierCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XadesverifierChainValidationResults { cvtValid, cvtValidButUntrusted, cvtInvalid, cvtCantBeEstablished }
public enum XadesverifierQualifieds { sqsUnknown, sqsNone, sqsGranted, sqsWithdrawn, sqsSetByNationalLaw, sqsDeprecatedByNationalLaw, sqsRecognizedAtNationalLevel, sqsDeprecatedAtNationalLevel, sqsUnderSupervision, sqsSupervisionInCessation, sqsSupervisionCeased, sqsSupervisionRevoked, sqsAccredited, sqsAccreditationCeased, sqsAccreditationRevoked, sqsInAccordance, sqsExpired, sqsSuspended, sqsRevoked, sqsNotInAccordance }
public enum XadesverifierRevocationChecks { crcNone, crcAuto, crcAllCRL, crcAllOCSP, crcAllCRLAndOCSP, crcAnyCRL, crcAnyOCSP, crcAnyCRLOrOCSP, crcAnyOCSPOrCRL }
public enum XadesverifierSignatureValidationResults { xsvValid, xsvUnknown, xsvCorrupted, xsvSignerNotFound, xsvFailure, xsvReferenceCorrupted }
public enum XadesverifierXAdESForms { xafUnknown, xafBasic, xafBES, xafEPES, xafT, xafC, xafX, xafXL, xafA, xafExtendedBES, xafExtendedEPES, xafExtendedT, xafExtendedC, xafExtendedX, xafExtendedXLong, xafExtendedXL, xafExtendedA }
public enum XadesverifierXAdESVersions { xavUnknown, xav111, xav122, xav132, xav141 }
public enum XmldecryptorEncryptedDataTypes { cxedtElement, cxedtContent, cxedtExternal }
public enum XmldecryptorKeyEncryptionTypes { cxetKeyTransport, cxetKeyWrap }
public enum XmldecryptorKeyTransportMethods { cxktRSA15, cxktRSAOAEP }
public enum XmlencryptorEncryptedDataTypes { cxedtElement, cxedtContent, cxedtExternal }
public enum XmlencryptorKeyEncryptionTypes { cxetKeyTransport, cxetKeyWrap }
public enum XmlencryptorKeyTransportMethods { cxktRSA15, cxktRSAOAEP }
public enum XmlsignerCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
/// <summary>
/// Powers of two, as in XadessignerSignatureTypes, so values can be tested bitwise.
/// </summary>
public enum XmlsignerSignatureTypes { cxstDetached = 1, cxstEnveloping = 2, cxstEnveloped = 4 }
public enum XmlverifierCanonicalizationMethods { cxcmNone, cxcmCanon, cxcmCanonComment, cxcmExclCanon, cxcmExclCanonComment, cxcmMinCanon, cxcmCanon_v1_1, cxcmCanonComment_v1_1 }
public enum XmlverifierSignatureValidationResults { xsvValid, xsvUnknown, xsvCorrupted, xsvSignerNotFound, xsvFailure, xsvReferenceCorrupted }
}

namespace SBLists {
    using System.Collections;

    public partial class TSBDisposableObjectList: ArrayList, IDisposable {
        /// <summary>
        /// Read on every removal, not when an item is added, so changing it later affects items
        /// already in the list. Defaults to true in every constructor.
        /// </summary>
        public bool OwnsObjects {
            get {
                return FOwnsObjects;
            }
            set {
                FOwnsObjects = value;
            }
        }
        
        /// <summary>
        /// When owning, disposes each IDisposable item before emptying the list; items of other
        /// types are simply dropped. An empty list skips the loop, since stop is -1.
        /// </summary>
        public override void Clear() {
            {
                TSBDisposableObjectList list = this;
                if (list.OwnsObjects) {
                    int i = 0;
                    int stop = list.Count - 1;
                    if (i <= stop) {
                        do {
                            object obj = (object) list[i];
                            if (obj is IDisposable) ((IDisposable)obj).Dispose();
                            
                            i++;
                        } while (i != stop + 1);
                    }
                }
            }
            // Runs after disposal so the items are still reachable through the indexer.
            base.Clear();
        }
        
        /// <summary>
        /// Removes the first occurrence of Item without disposing it, handing ownership back to the
        /// caller. Returns null when Item is not found, so a null result cannot tell "absent" from
        /// a stored null.
        /// </summary>
        public object Extract(object Item) {
            object Result = null;
            
            int Index = this.IndexOf(Item);
            
            if (Index >= 0) {
                Result = Item;
                // Calls base.RemoveAt so the override that disposes owned items is skipped.
                base.RemoveAt(Index);
            }
            
            return Result;
        }
        
        /// <summary>
        /// When owning, the item is disposed before it leaves the list; an out-of-range Index
        /// throws from the indexer before anything is disposed or removed.
        /// </summary>
        public override void RemoveAt(int Index) {
            {
                TSBDisposableObjectList list = this;
                if (list.OwnsObjects) {
                    object obj = (object) list[Index];
                    if (obj is IDisposable) ((IDisposable)obj).Dispose();
                    
                }
            }
            
            base.RemoveAt(Index);
        }
        
        /// <summary>
        /// When owning, disposes every item in [Index, Index + aCount) before removal; an aCount of
        /// zero disposes nothing. Bounds are not checked first, so an out-of-range span can dispose
        /// some items before the indexer throws, leaving them disposed but still in the list.
        /// </summary>
        public override void RemoveRange(int Index, int aCount) {
            {
                TSBDisposableObjectList list = this;
                if (list.OwnsObjects) {
                    int i = Index;
                    int stop = Index + aCount - 1;
                    if (i <= stop) {
                        do {
                            object obj = (object) list[i];
                            if (obj is IDisposable) ((IDisposable)obj).Dispose();
                            
                            i++;
                        } while (i != stop + 1);
                    }
                }
            }
            base.RemoveRange(Index, aCount);
        }
        
        /// <summary>
        /// All constructors start in owning mode, so an instance built from Source will dispose the
        /// caller's objects on removal unless OwnsObjects is cleared.
        /// </summary>
        public TSBDisposableObjectList(): base() {
            FOwnsObjects = true;
        }
        
        public TSBDisposableObjectList(ICollection Source): base(Source) {
            FOwnsObjects = true;
        }
        
        public TSBDisposableObjectList(int Capacity): base(Capacity) {
            FOwnsObjects = true;
        }
    }
    
}
