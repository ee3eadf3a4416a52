/*
 * Reads and writes a revocation-reference structure as an ASN.1 SEQUENCE of up to three optional,
 * context-tagged parts: [0] a list of CRL identifiers, [1] a list of OCSP response identifiers,
 * and [2] an "other" reference made of an OID plus encoded references. LoadFromTag walks an
 * already parsed tag tree and appends one ID object per SEQUENCE item, leaving the item parsing to
 * the ID classes' own LoadFromTag. SaveToTag builds the same tree back, with the write mode and
 * the empty-record flag deciding which parts appear. The Import methods fill the two lists from
 * CRL and OCSP response objects instead of from ASN.1.
 */
namespace SBCMS;

using System;
using SBASN1Tree;
using SBBaseClasses;
using SBCRL;
using SBCRLStorage;
using SBLists;
using SBOCSPClient;

/// <summary>
/// Owns every TElCMSCRLValidatedID and TElCMSOCSPResponsesID in its two lists: RemoveCRLID,
/// RemoveOCSPID, ClearCRLIDs, ClearOCSPIDs and Destroy free the items as well as dropping them.
/// </summary>
public class TElCMSRevocationRef : TSBDisposableBase
{
    /// <summary>
    /// ASN.1 identifier octets: 48 is a constructed universal SEQUENCE, 6 an OBJECT IDENTIFIER, and
    /// 160, 161 and 162 are the constructed context-specific tags [0], [1] and [2].
    /// </summary>
    private const byte SB_ASN1_SEQUENCE = 48;
    private const byte SB_ASN1_OBJECT_IDENTIFIER = 6;
    private const byte SB_ASN1_A0 = 160;
    private const byte SB_ASN1_A1 = 161;
    private const byte SB_ASN1_A2 = 162;
    private const int SB_CMS_ERROR_INVALID_REVOCATION_REFS = 9218;
    private const string SInvalidRevocationRefs = "Invalid revocation references";
    /// <summary>
    /// Hash algorithm identifier that Import and Import2 pass to each ID's Import. Import3 takes it
    /// from the caller instead.
    /// </summary>
    private const int SB_ALGORITHM_DGST_SHA1 = 28929;

    /// <summary>
    /// Content bytes of the other-reference OID, without its tag and length. A null or empty value
    /// makes SaveToTag leave out [2].
    /// </summary>
    protected internal byte[] FOtherRevType;
    /// <summary>
    /// Encoded second element of the [2] sequence, tag and length included, which is why SaveToTag
    /// writes it with no header of its own.
    /// </summary>
    protected internal byte[] FOtherRevRefs;
    protected internal ArrayList FCRLIDs;
    protected internal ArrayList FOCSPIDs;

    /// <summary>
    /// Appends to the current lists and does not clear them first, so loading into a populated
    /// object merges the results. Parts whose inner shape doesn't match are skipped silently. Only
    /// a wrong outer tag or more than three children raises an error.
    /// </summary>
    protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
    {

        TElASN1ConstrainedTag SubTag;
        TElASN1ConstrainedTag ReferencesTag;
        int i;
        int I;
        int ItemIndex = default;

        // A SEQUENCE with zero children passes and loads nothing, because the first bounds check
        // returns at once.
        if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count > 3))
        {
            throw new EElCMSError(SB_CMS_ERROR_INVALID_REVOCATION_REFS, SInvalidRevocationRefs);
        }

        i = 0;

        if (i >= Tag.Count)
        {
            return;
        }

        // Parts are tried in fixed order [0], [1], [2], and i advances only past a part that
        // matched. If the first child is [1], the [0] test fails with i still 0, and the [1] test
        // then reads that same child.
        if (Tag.GetField(i).CheckType(SB_ASN1_A0, true) == true)
        {
            SubTag = Tag.GetField(i) as TElASN1ConstrainedTag;
            // Expected shape is [0] holding one SEQUENCE, which holds one SEQUENCE whose children
            // are the CRL ID sequences. Any other shape leaves the list unchanged, but i still
            // advances below.
            if ((SubTag.Count == 1) && (SubTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) == true))
            {
                SubTag = SubTag.GetField(0) as TElASN1ConstrainedTag;
                if ((SubTag.Count == 1) && (SubTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) == true))
                {
                    SubTag = SubTag.GetField(0) as TElASN1ConstrainedTag;
                    for (I = 0; I < SubTag.Count; I++)
                    {
                        // Children that are not SEQUENCEs are skipped without adding an entry.
                        if (SubTag.GetField(I).CheckType(SB_ASN1_SEQUENCE, true))
                        {
                            ItemIndex = AddCRLID();
                            try
                            {
                                this[ItemIndex].LoadFromTag(SubTag.GetField(I) as TElASN1ConstrainedTag);
                            }
                            catch (Exception E)
                            {
                                // The exception propagates only when the default handler returns
                                // true. Otherwise the half-loaded entry, always the last one
                                // added, is freed and removed so the list holds only parsed IDs.
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                {
                                    throw;
                                }
                                RemoveCRLID(ItemIndex);
                            }
                        }
                    }
                }
            }

            i++;
        }

        if (i >= Tag.Count)
        {
            return;
        }

        if (Tag.GetField(i).CheckType(SB_ASN1_A1, true) == true)
        {
            SubTag = Tag.GetField(i) as TElASN1ConstrainedTag;
            if ((SubTag.Count == 1) && (SubTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) == true))
            {
                SubTag = SubTag.GetField(0) as TElASN1ConstrainedTag;
                if ((SubTag.Count == 1) && (SubTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) == true))
                {
                    SubTag = SubTag.GetField(0) as TElASN1ConstrainedTag;
                    // Same three-level shape as the CRL part: [1], then a SEQUENCE, then a
                    // SEQUENCE of OCSP ID sequences.
                    for (I = 0; I < SubTag.Count; I++)
                    {
                        if (SubTag.GetField(I).CheckType(SB_ASN1_SEQUENCE, true))
                        {
                            ItemIndex = AddOCSPID();
                            try
                            {
                                this.get_OCSPIDs(ItemIndex).LoadFromTag(SubTag.GetField(I) as TElASN1ConstrainedTag);
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                {
                                    throw;
                                }
                                RemoveOCSPID(ItemIndex);
                            }
                        }
                    }
                }
            }

            i++;
        }

        if (i >= Tag.Count)
        {
            return;
        }

        if (Tag.GetField(i).CheckType(SB_ASN1_A2, true) == true)
        {
            SubTag = Tag.GetField(i) as TElASN1ConstrainedTag;
            if ((SubTag.Count == 1) && (SubTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) == true))
            {
                ReferencesTag = SubTag.GetField(0) as TElASN1ConstrainedTag;
                // The second argument false asks for a primitive tag, as an OID is. The second
                // element may have any type.
                if ((ReferencesTag.Count == 2) && (ReferencesTag.GetField(0).CheckType(SB_ASN1_OBJECT_IDENTIFIER, false) == true))
                {
                    // FOtherRevRefs is only assigned inside this branch, so when [2] is missing or
                    // malformed both fields keep their earlier values.
                    FOtherRevType = (ReferencesTag.GetField(0) as TElASN1SimpleTag).Content;
                    I = 0;
                    ReferencesTag.GetField(1).SaveToBuffer(ref FOtherRevRefs, ref I);
                    SBUtils.__Global.SetLength(ref FOtherRevRefs, I);
                    ReferencesTag.GetField(1).SaveToBuffer(ref FOtherRevRefs, ref I);
                    SBUtils.__Global.SetLength(ref FOtherRevRefs, I);
                }
            }
        }
    }

    /// <summary>
    /// Sets Tag to a SEQUENCE and adds [0], [1] and [2] children in that order.
    /// AddASN1ExplicitTagsForEmptyRecords forces [0] and [1] to be written, even with no items
    /// inside.
    /// </summary>
    protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag, bool AddASN1ExplicitTagsForEmptyRecords, TSBCMSRevocationRefsWriteMode WriteMode)
    {

        TElASN1ConstrainedTag SubTag;
        TElASN1ConstrainedTag ReferencesTag;
        TElASN1ConstrainedTag TR;
        TElASN1SimpleTag S;
        int I;
        bool B, D;


        Tag.TagId = SB_ASN1_SEQUENCE;

        // B allows CRL items and D allows OCSP items. In rrwmWriteCRLIfPresent mode with 2 CRL IDs
        // and 1 OCSP ID, B is true and D is false because CRLIDCount is not 0, so only [0] gets
        // items. In rrwmWriteOCSPIfPresent mode with no OCSP IDs, B is true, so the CRLs are still
        // written.
        B = (WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteAll) || (WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteCRLIfPresent) || ((this.OCSPIDCount == 0));
        D = (WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteAll) || (WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent) || ((this.CRLIDCount == 0));

        // && binds tighter than ||, so the flag alone is enough to write [0]. With the flag set
        // and B false, [0] holds only the two empty nested SEQUENCEs.
        if (B && (this.CRLIDCount > 0) || AddASN1ExplicitTagsForEmptyRecords)
        {
            SubTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
            SubTag.TagId = SB_ASN1_A0;
            TR = SubTag.GetField(SubTag.AddField(true)) as TElASN1ConstrainedTag;
            TR.TagId = SB_ASN1_SEQUENCE;
            TR = TR.GetField(TR.AddField(true)) as TElASN1ConstrainedTag;
            TR.TagId = SB_ASN1_SEQUENCE;
            // Items are added to the inner SEQUENCE, matching the three-level nesting LoadFromTag
            // expects.
            if (B)
            {
                for (I = 0; I < this.CRLIDCount; I++)
                {
                    ReferencesTag = TR.GetField(TR.AddField(true)) as TElASN1ConstrainedTag;
                    this[I].SaveToTag(ReferencesTag);
                }
            }
        }

        // Same rule as for [0], using D and the OCSP count.
        if (D && (this.OCSPIDCount > 0) || AddASN1ExplicitTagsForEmptyRecords)
        {
            SubTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
            SubTag.TagId = SB_ASN1_A1;
            TR = SubTag.GetField(SubTag.AddField(true)) as TElASN1ConstrainedTag;
            TR.TagId = SB_ASN1_SEQUENCE;
            TR = TR.GetField(TR.AddField(true)) as TElASN1ConstrainedTag;
            TR.TagId = SB_ASN1_SEQUENCE;
            if (D)
            {
                for (I = 0; I < this.OCSPIDCount; I++)
                {
                    ReferencesTag = TR.GetField(TR.AddField(true)) as TElASN1ConstrainedTag;
                    this.get_OCSPIDs(I).SaveToTag(ReferencesTag);
                }
            }
        }

        // The other reference is written only in rrwmWriteAll mode and only when a type is set. A null
        // or empty type omits [2] even if references are stored.
        if ((WriteMode == TSBCMSRevocationRefsWriteMode.rrwmWriteAll) && ((FOtherRevType != null ? FOtherRevType.Length : 0) > 0))
        {
            SubTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
            SubTag.TagId = SB_ASN1_A2;
            ReferencesTag = SubTag.GetField(SubTag.AddField(true)) as TElASN1ConstrainedTag;
            ReferencesTag.TagId = SB_ASN1_SEQUENCE;
            // AddField(false) creates a primitive child, cast here to TElASN1SimpleTag so its
            // content can be set directly.
            S = ReferencesTag.GetField(ReferencesTag.AddField(false)) as TElASN1SimpleTag;
            S.TagId = SB_ASN1_OBJECT_IDENTIFIER;
            S.Content = FOtherRevType;
            S = ReferencesTag.GetField(ReferencesTag.AddField(false)) as TElASN1SimpleTag;
            // Turning the header off emits FOtherRevRefs exactly as stored. The bytes already
            // carry their own tag and length from LoadFromTag or the setter.
            S.WriteHeader = false;
            S.Content = FOtherRevRefs;
        }
    }

    protected internal int GetCRLIDCount()
    {
        int result;
        result = FCRLIDs.Count;
        return result;
    }

    protected internal int GetOCSPIDCount()
    {
        int result;
        result = FOCSPIDs.Count;
        return result;
    }

    /// <summary>
    /// Both setters store what CloneArray returns for the passed array. The OtherRevType and
    /// OtherRevRefs getters return the field itself.
    /// </summary>
    protected internal void SetOtherRevType(byte[] V)
    {
        FOtherRevType = SBUtils.__Global.CloneArray(V);
    }

    protected internal void SetOtherRevRefs(byte[] V)
    {
        FOtherRevRefs = SBUtils.__Global.CloneArray(V);
    }

    /// <summary>
    /// Index is passed straight to ArrayList, so an out-of-range value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public TElCMSCRLValidatedID GetCRLID(int Index)
    {
        TElCMSCRLValidatedID result;
        result = FCRLIDs[Index] as TElCMSCRLValidatedID;
        return result;
    }

    public TElCMSOCSPResponsesID GetOCSPID(int Index)
    {
        TElCMSOCSPResponsesID result;
        result = FOCSPIDs[Index] as TElCMSOCSPResponsesID;
        return result;
    }

    public TElCMSRevocationRef() : base()
    {
        FOCSPIDs = new ArrayList();
        FCRLIDs = new ArrayList();
    }

    /// <summary>
    /// Items are freed through the Clear methods before the lists themselves are freed, then both
    /// byte arrays are released, and base.Destroy runs last.
    /// </summary>
    public override void Destroy()
    {
        ClearOCSPIDs();
        ClearCRLIDs();
        object List = FOCSPIDs;
        SBUtils.__Global.FreeAndNil(ref List);
        FOCSPIDs = (ArrayList)List;
        List = FCRLIDs;
        SBUtils.__Global.FreeAndNil(ref List);
        FCRLIDs = (ArrayList)List;
        SBUtils.__Global.ReleaseArrays(ref FOtherRevType, ref FOtherRevRefs);
        base.Destroy();
    }

    public int AddCRLID()
    {
        int result;
        // Returns the new entry's index, which is always the previous count, so callers can fill
        // the entry through the indexer.
        result = FCRLIDs.Add(new TElCMSCRLValidatedID());
        return result;
    }

    public int AddOCSPID()
    {
        int result;
        result = FOCSPIDs.Add(new TElCMSOCSPResponsesID());
        return result;
    }

    /// <summary>
    /// Frees the entry before removing it. Every later entry moves down one index, so stored
    /// indices past Index no longer point to the same item.
    /// </summary>
    public void RemoveCRLID(int Index)
    {
        (FCRLIDs[Index] as TElCMSCRLValidatedID).Free();
        FCRLIDs.RemoveAt(Index);
    }

    public void RemoveOCSPID(int Index)
    {
        (FOCSPIDs[Index] as TElCMSOCSPResponsesID).Free();
        FOCSPIDs.RemoveAt(Index);
    }

    public void ClearCRLIDs()
    {
        int I;

        // With an empty list Last is -1, the loop does not run, and Clear leaves an empty list.
        int Last = FCRLIDs.Count - 1;
        for (I = 0; I <= Last; I++)
        {
            (FCRLIDs[I] as TElCMSCRLValidatedID).Free();
        }
        FCRLIDs.Clear();
    }

    public void ClearOCSPIDs()
    {
        int I;

        int Last = FOCSPIDs.Count - 1;
        for (I = 0; I <= Last; I++)
        {
            (FOCSPIDs[I] as TElCMSOCSPResponsesID).Free();
        }
        FOCSPIDs.Clear();
    }

    /// <summary>
    /// Appends one CRL ID and then one OCSP ID per list element, hashing with the fixed constant,
    /// and keeps existing entries. A null list throws NullReferenceException at Count, and the CRL
    /// entries added before that point remain.
    /// </summary>
    public void Import(ArrayList CRLList, ArrayList OCSPList)
    {

        ArrayList LCRLList;
        ArrayList LOCSPList;
        TElAbstractCRL CRL;
        TElOCSPResponse OCSPResponse;
        int O, R;

        LCRLList = CRLList;

        int LastCRL = LCRLList.Count - 1;
        for (O = 0; O <= LastCRL; O++)
        {
            CRL = LCRLList[O] as TElAbstractCRL;
            R = AddCRLID();
            this[R].Import(CRL, SB_ALGORITHM_DGST_SHA1);
        }

        LOCSPList = OCSPList;

        int LastOCSP = LOCSPList.Count - 1;
        for (O = 0; O <= LastOCSP; O++)
        {
            OCSPResponse = LOCSPList[O] as TElOCSPResponse;
            R = AddOCSPID();
            this.get_OCSPIDs(R).Import(OCSPResponse, SB_ALGORITHM_DGST_SHA1);
        }
    }

    /// <summary>
    /// Same as Import, but the CRLs come from a TElMemoryCRLStorage indexed directly, so no cast is
    /// needed.
    /// </summary>
    public void Import2(SBCRLStorage.TElMemoryCRLStorage CRLs, ArrayList OCSPList)
    {

        TElMemoryCRLStorage LCRLList;
        ArrayList LOCSPList;
        TElAbstractCRL CRL;
        TElOCSPResponse OCSPResponse;
        int O, R;

        LCRLList = CRLs;
        int LastCRL = LCRLList.Count - 1;
        for (O = 0; O <= LastCRL; O++)
        {
            CRL = LCRLList[O];
            R = AddCRLID();
            this[R].Import(CRL, SB_ALGORITHM_DGST_SHA1);
        }
        LOCSPList = OCSPList;
        int LastOCSP = LOCSPList.Count - 1;
        for (O = 0; O <= LastOCSP; O++)
        {
            OCSPResponse = LOCSPList[O] as TElOCSPResponse;
            R = AddOCSPID();
            this.get_OCSPIDs(R).Import(OCSPResponse, SB_ALGORITHM_DGST_SHA1);
        }
    }

    /// <summary>
    /// Same as Import2, except that every imported ID uses the caller's HashAlgorithm instead of
    /// the fixed constant.
    /// </summary>
    public void Import3(SBCRLStorage.TElMemoryCRLStorage CRLs, ArrayList OCSPList, int HashAlgorithm)
    {
        
        TElMemoryCRLStorage LCRLList;
        ArrayList LOCSPList;
        TElAbstractCRL CRL;
        TElOCSPResponse OCSPResponse;
        int O, R;

        LCRLList = CRLs;
        int LastCRL = LCRLList.Count - 1;
        for (O = 0; O <= LastCRL; O++)
        {
            CRL = LCRLList[O];
            R = AddCRLID();
            this[R].Import(CRL, HashAlgorithm);
        }
        LOCSPList = OCSPList;
        int LastOCSP = LOCSPList.Count - 1;
        for (O = 0; O <= LastOCSP; O++)
        {
            OCSPResponse = LOCSPList[O] as TElOCSPResponse;
            R = AddOCSPID();
            this.get_OCSPIDs(R).Import(OCSPResponse, HashAlgorithm);
        }
    }

    /// <summary>
    /// The C# indexer returns CRL IDs and is published under the name CRLIDs for other .NET
    /// languages.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CRLIDs")]
    public TElCMSCRLValidatedID this[int Index]
    {
        get
        {
            return GetCRLID(Index);
        }
    }

    /// <summary>
    /// A second int indexer cannot be declared in C#, so OCSP IDs are reached through this
    /// accessor-style method.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public TElCMSOCSPResponsesID get_OCSPIDs(int Index)
    {
        return GetOCSPID(Index);
    }

    public int CRLIDCount
    {
        get
        {
            return GetCRLIDCount();
        }
    }

    public int OCSPIDCount
    {
        get
        {
            return GetOCSPIDCount();
        }
    }

    public byte[] OtherRevType
    {
        get
        {
            return FOtherRevType;
        }
        set
        {
            SetOtherRevType(value);
        }
    }

    public byte[] OtherRevRefs
    {
        get
        {
            return FOtherRevRefs;
        }
        set
        {
            SetOtherRevRefs(value);
        }
    }
}
