/*
 * Scans a loaded PDF for signatures and signature fields and fills the document's collections with
 * what it finds. Revocation data is loaded first. Next, a usage-rights signature is read from the
 * catalog's Perms dictionary. Candidate field dictionaries are then gathered from the AcroForm
 * Fields array and, when FExtractSignaturesFromPages is set, from page annotations. Each field of
 * type Sig whose V refers to a dictionary becomes a TElPDFSignature in FSignatureEntries, and each
 * one with no V becomes a TElPDFSignatureInfo in FEmptySigFields carrying its seed-value, lock and
 * placement constraints. Field names go to FUsedSignatureNames; the collections are appended to
 * here, not cleared, and FSignatureEntries is sorted last.
 */
using System;


namespace SBPDF
{

public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
{
    /// <summary>
    /// Reads every signature the document carries into this object's collections, in fixed stages:
    /// DSS revocation data, the UR3 signature, field collection, classification of each Sig field,
    /// then sorting. Each signature is parsed by ExtractSignatureInformation inside its own try
    /// block. A signature that fails to parse is freed and skipped unless DefaultExceptionHandler
    /// asks for the exception to be rethrown.
    /// </summary>
    protected internal void ExtractFileSignatureInformation()
    {
        int i, p, k, j, innerLast, len;
        int x1, y1, x2, y2;
        SBPDFCore.TElPDFObject pdfRoot, ur3Sig;
        SBPDFCore.TElPDFDictionary catalogDict, pagesDict;
        SBPDFCore.TElPDFArray arr;
        TElPDFSignature entry;
        System.Object tmpTObject;
        string s1 = null;
        string fieldType = null;
        string sigName = null;
        SBLists.ArrayList sigRefsList, docPagesList;
        SBPDFCore.TElPDFObject sigRefItem;
        SBPDFCore.TElPDFObject sigV;
        TElPDFSignatureInfo sigInfo;
        SBPDFCore.TElPDFDictionary dict, sigAnnot, seedValue;
        int flags;
        SBPDFCore.TElPDFArray reasons, filters;
        SBPDFCore.TElPDFObject reason, filter;
        string tempStr;
        int digestAlgorithm;
        SBPDFCore.TElPDFObject dss;
        SBPDFCore.TElPDFDictionary dssDict, permsDict;

        // Revocation data is read into FDSSRevocationInfo first and unconditionally, even when the
        // catalog check below fails.
        ExtractRevocationInfoFromDSS(FDSSRevocationInfo);

        // dss is reused as a cursor over PDF objects: here the trailer's Root, later AcroForm,
        // Fields, Pages, Kids and Annots values. Each hop follows the same pattern: an indirect
        // reference with a loaded target is replaced by that target, and the result is type-tested
        // before use.
        dss = FPDFFile.Trailer.GetItemByName("Root");
        // The catalog must be an indirect reference whose loaded target is a dictionary. If it is
        // not, both the UR3 scan and the field scan are skipped and only the final sort runs.
        if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null) && ((dss as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
        {
            dssDict = ((dss as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary);
            pdfRoot = dssDict.GetItemByName("Perms");
            if ((pdfRoot is SBPDFCore.TElPDFRef) && ((pdfRoot as SBPDFCore.TElPDFRef).Obj != null))
                pdfRoot = (pdfRoot as SBPDFCore.TElPDFRef).Obj.Obj;
            if ((pdfRoot != null) && (pdfRoot is SBPDFCore.TElPDFDictionary))
            {
                permsDict = (pdfRoot as SBPDFCore.TElPDFDictionary);
                // UR3 may be stored directly or by reference. A reference with no loaded target
                // stays a TElPDFRef, fails the dictionary test, and produces no entry.
                ur3Sig = permsDict.GetItemByName("UR3");
                if ((ur3Sig is SBPDFCore.TElPDFRef) && ((ur3Sig as SBPDFCore.TElPDFRef).Obj != null))
                    ur3Sig = (ur3Sig as SBPDFCore.TElPDFRef).Obj.Obj;
                if (ur3Sig is SBPDFCore.TElPDFDictionary)
                {
                    entry = new TElPDFSignature(this);
                    try
                    {
                        // The UR3 dictionary is parsed with a null field dictionary, since it is
                        // reached through Perms and not through a form field.
                        ExtractSignatureInformation(ur3Sig as SBPDFCore.TElPDFDictionary, null, entry);

                        // The entry is marked calculated and given its source object only after
                        // parsing succeeds, so a half-filled entry never reaches
                        // FSignatureEntries.
                        entry.FCalculated = true;
                        entry.FObject = ur3Sig;
                        // This signature has no field name, so one is built from a fixed prefix
                        // and a random integer generated with a bound of 1000000000, for example
                        // UsageRightsSignature-48213. Two loads of the same file can therefore
                        // give different names.
                        entry.FSignatureName = ("UsageRightsSignature-" + SBStrUtils.__Global.IntToStr(((long)(SBRandom.__Global.SBRndGenerate(1000000000u)))));
                        FSignatureEntries.Add(entry);
                    }
                    catch (System.Exception ex)
                    {
                        // When DefaultExceptionHandler returns true, the exception propagates out
                        // of the method. Otherwise it is swallowed, the entry is freed so nothing
                        // partial is kept, and the scan continues.
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID)) {
                            throw;
                        }

                        // FreeAndNil takes an object variable by reference, so the entry passes
                        // through tmpTObject and is copied back, leaving entry null.
                        tmpTObject = entry;
                        SBUtils.__Global.FreeAndNil(ref tmpTObject);
                        entry = (TElPDFSignature)tmpTObject;
                    }
                }
            }

            // sigRefsList collects candidate field dictionaries from every source, and the finally
            // block below frees it whatever happens in between.
            sigRefsList = new SBLists.ArrayList();
            try
            {
                // dict is the same catalog dictionary resolved earlier, because dss still holds
                // the Root reference at this point.
                dict = (((dss as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary));
                dss = dict.GetItemByName("AcroForm");
                if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null))
                    dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                if ((dss != null) && (dss is SBPDFCore.TElPDFDictionary))
                {
                    // Only the direct entries of the Fields array are read in this loop; child
                    // fields under Kids are not walked here.
                    dss = (dss as SBPDFCore.TElPDFDictionary).GetItemByName("Fields");
                    if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null))
                        dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                    if (dss is SBPDFCore.TElPDFArray)
                    {
                        arr = (dss as SBPDFCore.TElPDFArray);
                        // The loop idiom used throughout sets p to Count-1 and skips the loop when
                        // p is negative, which is the empty case. It then bumps p to Count so the
                        // do-while visits indices 0 to Count-1 exactly once. With 3 fields, p
                        // becomes 2 and then 3, and i takes 0, 1 and 2.
                        p = ((int)((arr.Count - 1)));
                        i = 0;
                        if (i <= p)
                        {
                            p++;
                            do
                            {
                                // A reference with no loaded target becomes null and a value that
                                // is not a dictionary is ignored, so only dictionary fields enter
                                // the list.
                                if (arr[i] is SBPDFCore.TElPDFRef)
                                {
                                    if ((arr[i] as SBPDFCore.TElPDFRef).Obj != null)
                                        dss = (arr[i] as SBPDFCore.TElPDFRef).Obj.Obj;
                                    else
                                        dss = null;
                                }
                                else
                                    dss = arr[i];
                                if (dss is SBPDFCore.TElPDFDictionary)
                                    sigRefsList.Add(dss);
                                i++;
                            } while (i != p);
                        }
                    }
                }

                // Page annotations are scanned only when FExtractSignaturesFromPages is set. This
                // can add signature widgets that are reachable from pages, some of which may also
                // appear in Fields.
                if (FExtractSignaturesFromPages)
                {
                    // The page tree root is taken from GetDocumentCatalog rather than from dict.
                    catalogDict = GetDocumentCatalog();
                    if (catalogDict != null)
                        dss = catalogDict.GetItemByName("Pages");
                    if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null))
                        dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                    if (dss is SBPDFCore.TElPDFDictionary)
                    {
                        docPagesList = new SBLists.ArrayList();
                        try
                        {
                            // When page information has already been built, its page objects are
                            // used directly and the tree walk below is skipped.
                            if (FPageInfos.Count > 0)
                            {
                                p = (FPageInfos.Count - 1);
                                i = 0;
                                if (i <= p)
                                {
                                    p++;
                                    do
                                    {
                                        docPagesList.Add((FPageInfos[i] as TElPDFPageInfo).PageObject);
                                        i++;
                                    } while (i != p);
                                }
                            }
                            else
                            {
                                // Otherwise the page tree is flattened in place, starting from the
                                // root Pages node placed at index 0.
                                docPagesList.Add(dss);

                                i = 0;
                                try
                                {
                                    // i advances only past leaf nodes. A node whose Type is Pages,
                                    // or that has no Type at all because the lookup default is
                                    // Pages, has its dictionary kids inserted right after it and
                                    // is then removed. Index i then points at its first kid.
                                    // Example: a root with Kids [A, P3], where A has Kids [P1,
                                    // P2], goes from [root] to [A, P3] to [P1, P2, P3], keeping
                                    // document order.
                                    while (i < docPagesList.Count)
                                    {
                                        pagesDict = (docPagesList[i] as SBPDFCore.TElPDFDictionary);
                                        fieldType = SBPDFCore.__Global.GetNameObjectFromDictionary(pagesDict, "Type", "Pages", false);
                                        if (SBUtils.__Global.CompareStr(fieldType, "Pages") == 0)
                                        {
                                            // Kids may be stored by reference. If Kids is missing
                                            // or is not an array, the node is removed with nothing
                                            // inserted in its place.
                                            dss = SBPDFCore.__Global.GetArrayObjectFromDictionary(pagesDict, "Kids", false);
                                            if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null))
                                                dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                                            if (dss is SBPDFCore.TElPDFArray)
                                            {
                                                // k tracks the insertion point so that kids keep
                                                // their original order directly after their parent.
                                                k = (i + 1);
                                                p = ((int)(((dss as SBPDFCore.TElPDFArray).Count - 1)));
                                                j = 0;
                                                if (j <= p)
                                                {
                                                    p++;
                                                    do
                                                    {
                                                        sigRefItem = (dss as SBPDFCore.TElPDFArray)[j];
                                                        if ((sigRefItem is SBPDFCore.TElPDFRef) && ((sigRefItem as SBPDFCore.TElPDFRef).Obj != null))
                                                            sigRefItem = (sigRefItem as SBPDFCore.TElPDFRef).Obj.Obj;
                                                        if (sigRefItem is SBPDFCore.TElPDFDictionary)
                                                        {
                                                            // Only dictionary kids are inserted; any other kid
                                                            // value is dropped from the walk.
                                                            docPagesList.Insert(k, sigRefItem);
                                                            k++;
                                                        }
                                                        j++;
                                                    } while (j != p);
                                                }
                                            }

                                            // Removing the parent after the insertion shifts its
                                            // first kid into position i, which is why i is not
                                            // incremented in this branch.
                                            docPagesList.RemoveAt((int)i);
                                        }
                                        else
                                            i++;
                                    }
                                }
                                finally
                                {
                                    // fieldType is released whether the walk completes or throws.
                                    SBUtils.__Global.ReleaseString(ref fieldType);
                                }
                            }

                            // Each collected page is searched for annotations. This loop uses k
                            // for pages and i and j for the annotation array, overwriting their
                            // values from the tree walk.
                            p = (docPagesList.Count - 1);
                            k = 0;
                            if (k <= p)
                            {
                                p++;
                                do
                                {
                                    pagesDict = (docPagesList[k] as SBPDFCore.TElPDFDictionary);
                                    dss = pagesDict.GetItemByName("Annots");
                                    if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null))
                                        dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                                    if (dss is SBPDFCore.TElPDFArray)
                                    {
                                        arr = (dss as SBPDFCore.TElPDFArray);
                                        j = ((int)((arr.Count - 1)));
                                        i = 0;
                                        if (i <= j)
                                        {
                                            j++;
                                            do
                                            {
                                                // Annotation entries are resolved the same way as
                                                // Fields entries: a reference with no loaded target
                                                // becomes null and is skipped.
                                                dss = arr[i];
                                                if ((dss is SBPDFCore.TElPDFRef))
                                                {
                                                    if ((dss as SBPDFCore.TElPDFRef).Obj != null)
                                                        dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                                                    else
                                                        dss = null;
                                                }

                                                // An annotation that has a Kids entry is added
                                                // whatever its FT. One without Kids is added only
                                                // when FT names Sig, compared after
                                                // ToLowerInvariant, so SIG and sig also match.
                                                if (dss is SBPDFCore.TElPDFDictionary)
                                                {
                                                    pdfRoot = (dss as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
                                                    if (pdfRoot != null)
                                                        sigRefsList.Add(dss);
                                                    else
                                                    {
                                                        pdfRoot = (dss as SBPDFCore.TElPDFDictionary).GetItemByName("FT");
                                                        if ((pdfRoot is SBPDFCore.TElPDFName) && ((pdfRoot as SBPDFCore.TElPDFName).Name.ToLowerInvariant() == "sig"))
                                                        {
                                                            sigRefsList.Add(dss);
                                                        }
                                                    }
                                                }

                                                i++;
                                            } while (i != j);
                                        }
                                    }
                                    k++;
                                } while (k != p);
                            }
                        }
                        finally
                        {
                            // The flattened page list is freed through the same FreeAndNil pattern
                            // even if the annotation scan throws.
                            tmpTObject = docPagesList;
                            SBUtils.__Global.FreeAndNil(ref tmpTObject);
                            docPagesList = (SBLists.ArrayList)tmpTObject;
                        }
                    }
                }

                // The combined list can hold the same field from both Fields and a page's Annots,
                // and it is passed to ExpandFields before classification. The loop below re-checks
                // FT on every item, so dictionaries that are not signature fields are ignored.
                ExpandFields(sigRefsList);

                p = (sigRefsList.Count - 1);
                i = 0;
                if (i <= p)
                {
                    p++;
                    do
                    {
                        // Items are resolved again here, in case the list holds references.
                        sigRefItem = sigRefsList[i] as SBPDFCore.TElPDFObject;
                        if ((sigRefItem is SBPDFCore.TElPDFRef) && ((sigRefItem as SBPDFCore.TElPDFRef).Obj != null))
                            sigRefItem = (sigRefItem as SBPDFCore.TElPDFRef).Obj.Obj;
                        if (sigRefItem is SBPDFCore.TElPDFDictionary)
                        {
                            pdfRoot = (sigRefItem as SBPDFCore.TElPDFDictionary).GetItemByName("FT");
                            if ((pdfRoot is SBPDFCore.TElPDFName) && ((pdfRoot as SBPDFCore.TElPDFName).Name.ToLowerInvariant() == "sig"))
                            {

                                // T is the field's partial name, decoded as a PDF text string and
                                // released in the finally block after use. A null or empty name is
                                // not recorded in FUsedSignatureNames.
                                s1 = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary((sigRefItem as SBPDFCore.TElPDFDictionary), "T", false));
                                try
                                {
                                    if (((s1) != null ? s1.Length : 0) > 0)
                                        FUsedSignatureNames.Add(s1);
                                    // V decides the class of the field. A reference to a
                                    // dictionary means a signed field, and a missing V means an
                                    // empty field. Any other V, such as a direct dictionary or a
                                    // reference with no loaded target, produces neither.
                                    sigV = (sigRefItem as SBPDFCore.TElPDFDictionary).GetItemByName("V");
                                    if ((sigV is SBPDFCore.TElPDFRef) && ((sigV as SBPDFCore.TElPDFRef).Obj != null) && ((sigV as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
                                    {
                                        dss = (sigV as SBPDFCore.TElPDFRef).Obj.Obj;
                                        // When FindSignatureEntryByReference returns true for the
                                        // value dictionary, no new entry is created for it.
                                        if (!FindSignatureEntryByReference(dss))
                                        {
                                            entry = new TElPDFSignature(this);
                                            try
                                            {
                                                // Here both the value dictionary and the field
                                                // dictionary are passed, unlike the UR3 case.
                                                ExtractSignatureInformation(dss as SBPDFCore.TElPDFDictionary, sigRefItem as SBPDFCore.TElPDFDictionary, entry);

                                                entry.FCalculated = true;
                                                entry.FObject = dss;
                                                entry.FSignatureName = s1;
                                                // The full name comes from GetFullSignatureName,
                                                // given the field dictionary and its partial name.
                                                entry.FFullSignatureName = GetFullSignatureName(sigRefItem as SBPDFCore.TElPDFDictionary, s1);
                                                FSignatureEntries.Add(entry);
                                            }
                                            catch (System.Exception ex)
                                            {
                                                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID)) {
                                                    throw;
                                                }

                                                tmpTObject = entry;
                                                SBUtils.__Global.FreeAndNil(ref tmpTObject);
                                                entry = (TElPDFSignature)tmpTObject;
                                            }
                                        }
                                    }
                                    else if (sigV == null)
                                    {
                                        // For an empty field, a TElPDFSignatureInfo is filled from
                                        // the field, its seed value, its lock dictionary and its
                                        // widget annotation, then appended to FEmptySigFields.
                                        sigInfo = new TElPDFSignatureInfo();

                                        sigInfo.FFieldName = s1;
                                        sigInfo.FFullFieldName = GetFullSignatureName(sigRefItem as SBPDFCore.TElPDFDictionary, s1);
                                        sigInfo.FMappingName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary((sigRefItem as SBPDFCore.TElPDFDictionary), "TM", false));
                                        sigInfo.FAlternateName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary((sigRefItem as SBPDFCore.TElPDFDictionary), "TU", false));
                                        sigInfo.FAnnotObject = sigRefItem;
                                        sigInfo.FFieldFlags = 0;
                                        // Only the lowest three bits of Ff are kept, so the three
                                        // tests amount to flags & 7. Example: an Ff of 13, binary
                                        // 1101, gives FFieldFlags 5. A missing Ff defaults to 0.
                                        flags = SBPDFCore.__Global.GetIntObjectFromDictionary((sigRefItem as SBPDFCore.TElPDFDictionary), "Ff", 0, false);
                                        if ((flags & 1) == 1)
                                        {
                                            sigInfo.FFieldFlags = (sigInfo.FFieldFlags | 1);
                                        }

                                        if ((flags & 2) == 2)
                                        {
                                            sigInfo.FFieldFlags = (sigInfo.FFieldFlags | 2);
                                        }

                                        if ((flags & 4) == 4)
                                        {
                                            sigInfo.FFieldFlags = (sigInfo.FFieldFlags | 4);
                                        }

                                        // Constraints default to 0. When SV is absent, the other
                                        // seed-value fields keep their initial values.
                                        sigInfo.FRequiredConstraints = 0;
                                        seedValue = SBPDFCore.__Global.GetDictionaryObjectFromDictionary((sigRefItem as SBPDFCore.TElPDFDictionary), "SV", false);
                                        if (seedValue != null)
                                        {
                                            // The nine tests copy the bits for 1 through 256 of
                                            // the seed value's Ff, which amounts to flags & 511.
                                            // Example: an Ff of 1030, which is 1024 + 4 + 2, gives
                                            // 6.
                                            flags = SBPDFCore.__Global.GetIntObjectFromDictionary(seedValue, "Ff", 0, false);
                                            if ((flags & 1) == 1)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 1);
                                            }

                                            if ((flags & 2) == 2)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 2);
                                            }

                                            if ((flags & 4) == 4)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 4);
                                            }

                                            if ((flags & 8) == 8)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 8);
                                            }

                                            if ((flags & 16) == 16)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 16);
                                            }

                                            if ((flags & 32) == 32)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 32);
                                            }

                                            if ((flags & 64) == 64)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 64);
                                            }

                                            if ((flags & 128) == 128)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 128);
                                            }

                                            if ((flags & 256) == 256)
                                            {
                                                sigInfo.FRequiredConstraints = (sigInfo.FRequiredConstraints | 256);
                                            }

                                            // Filter is read as a name and defaults to an empty
                                            // string.
                                            sigInfo.FRequiredFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(seedValue, "Filter", "", false);
                                            // Only name entries of SubFilter are kept. References
                                            // are resolved first, and other types are skipped.
                                            filters = SBPDFCore.__Global.GetArrayObjectFromDictionary(seedValue, "SubFilter", false);
                                            if (filters != null)
                                            {
                                                innerLast = (int)(filters.Count - 1);
                                                k = 0;
                                                if (k <= innerLast)
                                                {
                                                    innerLast++;
                                                    do
                                                    {
                                                        filter = filters[k];
                                                        if ((filter is SBPDFCore.TElPDFRef) && ((filter as SBPDFCore.TElPDFRef).Obj != null))
                                                            filter = (filter as SBPDFCore.TElPDFRef).Obj.Obj;
                                                        if (filter is SBPDFCore.TElPDFName)
                                                            sigInfo.FRequiredSubfilters.Add(((SBPDFCore.TElPDFName)(filter)).Name);
                                                        k++;
                                                    } while (k != innerLast);
                                                }
                                            }

                                            // DigestMethod names are matched exactly and
                                            // case-sensitively against five strings. Each match
                                            // appends its constant to FRequiredDigestAlgorithms,
                                            // and any other name maps to 32767 and is dropped.
                                            filters = SBPDFCore.__Global.GetArrayObjectFromDictionary(seedValue, "DigestMethod", false);
                                            if (filters != null)
                                            {
                                                innerLast = (int)(filters.Count - 1);
                                                k = 0;
                                                if (k <= innerLast)
                                                {
                                                    innerLast++;
                                                    do
                                                    {
                                                        filter = filters[k];
                                                        if ((filter is SBPDFCore.TElPDFRef) && ((filter as SBPDFCore.TElPDFRef).Obj != null))
                                                            filter = (filter as SBPDFCore.TElPDFRef).Obj.Obj;
                                                        if (filter is SBPDFCore.TElPDFName)
                                                        {
                                                            tempStr = ((SBPDFCore.TElPDFName)(filter)).Name;
                                                            try
                                                            {
                                                                if (tempStr == "SHA1")
                                                                    digestAlgorithm = 28929;
                                                                else if (tempStr == "SHA256")
                                                                    digestAlgorithm = 28932;
                                                                else if (tempStr == "SHA384")
                                                                    digestAlgorithm = 28933;
                                                                else if (tempStr == "SHA512")
                                                                    digestAlgorithm = 28934;
                                                                else if (tempStr == "RIPEMD160")
                                                                    digestAlgorithm = 28937;
                                                                else
                                                                    digestAlgorithm = 32767;
                                                            }
                                                            finally
                                                            {
                                                                SBUtils.__Global.ReleaseString(ref tempStr);
                                                            }

                                                            if (digestAlgorithm != 32767)
                                                            {
                                                                // The array may still be null, so its length is read
                                                                // null-safely and grown by one for each match.
                                                                // Example: [SHA256, MD5, SHA1] gives the two-element
                                                                // array 28932, 28929, in that order.
                                                                len = ( sigInfo.FRequiredDigestAlgorithms != null ? ((int)(sigInfo.FRequiredDigestAlgorithms.Length)) : 0);
                                                                SBUtils.__Global.SetLength(ref sigInfo.FRequiredDigestAlgorithms, len + 1);
                                                                sigInfo.FRequiredDigestAlgorithms[len] = (int)(digestAlgorithm);
                                                            }
                                                        }

                                                        k++;
                                                    } while (k != innerLast);
                                                }
                                            }

                                            // Reasons keeps string entries only, taking Str as-is
                                            // without the DecodeTextString step applied to T.
                                            reasons = SBPDFCore.__Global.GetArrayObjectFromDictionary(seedValue, "Reasons", false);
                                            if (reasons != null)
                                            {
                                                innerLast = (int)(reasons.Count - 1);
                                                k = 0;
                                                if (k <= innerLast)
                                                {
                                                    innerLast++;
                                                    do
                                                    {
                                                        reason = reasons[k];
                                                        if ((reason is SBPDFCore.TElPDFRef) && ((reason as SBPDFCore.TElPDFRef).Obj != null))
                                                            reason = (reason as SBPDFCore.TElPDFRef).Obj.Obj;
                                                        if (reason is SBPDFCore.TElPDFString)
                                                            sigInfo.FRequiredReasons.Add(((SBPDFCore.TElPDFString)(reason)).Str);
                                                        k++;
                                                    } while (k != innerLast);
                                                }
                                            }

                                            // The TimeStamp URL bytes are converted with
                                            // StringOfBytes. FTimestampRequired is true only when
                                            // Ff equals exactly 1, so a value such as 3 gives
                                            // false.
                                            dict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(seedValue, "TimeStamp", false);
                                            if (dict != null)
                                            {
                                                sigInfo.FTSPURL = SBUtils.__Global.StringOfBytes(SBPDFCore.__Global.GetStringObjectFromDictionary(dict, "URL", false));
                                                sigInfo.FTimestampRequired = (SBPDFCore.__Global.GetIntObjectFromDictionary(dict, "Ff", 0, false) == 1);
                                            }
                                            else
                                            {
                                                // Without a TimeStamp dictionary, both fields are
                                                // reset explicitly.
                                                sigInfo.FTSPURL = SBStrUtils.__Global.EmptyString;
                                                sigInfo.FTimestampRequired = false;
                                            }

                                            // LegalAttestation keeps name entries only, in their
                                            // original order.
                                            filters = SBPDFCore.__Global.GetArrayObjectFromDictionary(seedValue, "LegalAttestation", false);
                                            if (filters != null)
                                            {
                                                innerLast = (int)(filters.Count - 1);
                                                k = 0;
                                                if (k <= innerLast)
                                                {
                                                    innerLast++;
                                                    do
                                                    {
                                                        filter = filters[k];
                                                        if ((filter is SBPDFCore.TElPDFRef) && ((filter as SBPDFCore.TElPDFRef).Obj != null))
                                                            filter = (filter as SBPDFCore.TElPDFRef).Obj.Obj;
                                                        if (filter is SBPDFCore.TElPDFName)
                                                            sigInfo.FLegalAttestations.Add(((SBPDFCore.TElPDFName)(filter)).Name);
                                                        k++;
                                                    } while (k != innerLast);
                                                }
                                            }

                                            // AddRevInfo defaults to false when it is missing.
                                            sigInfo.FAddRevInfo = SBPDFCore.__Global.GetBooleanObjectFromDictionary(seedValue, "AddRevInfo", false, false);
                                        }

                                        // 255 is the value kept when Lock is missing, when Action
                                        // is absent, or when Action is not one of All, Include or
                                        // Exclude.
                                        sigInfo.FRequiredLockAction = 255;
                                        dict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary((sigRefItem as SBPDFCore.TElPDFDictionary), "Lock", false);
                                        if (dict != null)
                                        {
                                            // P maps 3 to 3, 2 to 1, and anything else to 0,
                                            // including a missing P read as -1.
                                            // FRequiredAllowedChanges is set only when a Lock
                                            // dictionary exists.
                                            k = SBPDFCore.__Global.GetIntObjectFromDictionary(dict, "P", -1, false);
                                            if (k == 3)
                                                sigInfo.FRequiredAllowedChanges = 3;
                                            else if (k == 2)
                                                sigInfo.FRequiredAllowedChanges = 1;
                                            else
                                                sigInfo.FRequiredAllowedChanges = 0;
                                            // Action defaults to an empty string. The Fields list
                                            // is read whenever Action is non-empty, even when the
                                            // name was not one of the three recognised values.
                                            sigName = SBPDFCore.__Global.GetNameObjectFromDictionary(dict, "Action", "", false);
                                            if (((sigName) != null ? sigName.Length : 0) > 0)
                                            {
                                                if (sigName == "All")
                                                    sigInfo.FRequiredLockAction = 1;
                                                else if (sigName == "Include")
                                                    sigInfo.FRequiredLockAction = 2;
                                                else if (sigName == "Exclude")
                                                    sigInfo.FRequiredLockAction = 3;
                                                // Lock Fields keeps string entries only, as raw Str
                                                // values.
                                                filters = SBPDFCore.__Global.GetArrayObjectFromDictionary(dict, "Fields", false);
                                                if (filters != null)
                                                {
                                                    innerLast = (int)(filters.Count - 1);
                                                    k = 0;
                                                    if (k <= innerLast)
                                                    {
                                                        innerLast++;
                                                        do
                                                        {
                                                            filter = filters[k];
                                                            if ((filter is SBPDFCore.TElPDFRef) && ((filter as SBPDFCore.TElPDFRef).Obj != null))
                                                                filter = (filter as SBPDFCore.TElPDFRef).Obj.Obj;
                                                            if (filter is SBPDFCore.TElPDFString)
                                                                sigInfo.FRequiredLockFields.Add(((SBPDFCore.TElPDFString)(filter)).Str);
                                                            k++;
                                                        } while (k != innerLast);
                                                    }
                                                }
                                            }
                                        }

                                        // The widget annotation supplies visibility, page and
                                        // position. A field dictionary whose Type is Annot serves
                                        // as its own widget. Otherwise, including when Type is
                                        // missing, sigAnnot is cleared and the first Kids entry
                                        // whose Type is Annot is used, or none is found.
                                        sigAnnot = sigRefItem as SBPDFCore.TElPDFDictionary;
                                        if ((sigAnnot != null) && (SBPDFCore.__Global.GetNameObjectFromDictionary(sigAnnot, "Type", "", false) != "Annot"))
                                        {
                                            dss = SBPDFCore.__Global.GetArrayObjectFromDictionary(sigAnnot, "Kids", false);
                                            sigAnnot = null;
                                            if ((dss is SBPDFCore.TElPDFRef) && ((dss as SBPDFCore.TElPDFRef).Obj != null))
                                                dss = (dss as SBPDFCore.TElPDFRef).Obj.Obj;
                                            if (dss is SBPDFCore.TElPDFArray)
                                            {
                                                innerLast = (int)(((dss as SBPDFCore.TElPDFArray).Count - 1));
                                                j = 0;
                                                if (j <= innerLast)
                                                {
                                                    innerLast++;
                                                    do
                                                    {
                                                        // Reusing sigRefItem as a cursor here does no harm:
                                                        // nothing after this point reads it, and the outer
                                                        // loop reloads it from sigRefsList on each
                                                        // iteration.
                                                        sigRefItem = (dss as SBPDFCore.TElPDFArray)[j];

                                                        if ((sigRefItem is SBPDFCore.TElPDFRef) && ((sigRefItem as SBPDFCore.TElPDFRef).Obj != null))
                                                            sigRefItem = (sigRefItem as SBPDFCore.TElPDFRef).Obj.Obj;
                                                        if ((sigRefItem is SBPDFCore.TElPDFDictionary) && (SBPDFCore.__Global.GetNameObjectFromDictionary(sigRefItem as SBPDFCore.TElPDFDictionary, "Type", "", false) == "Annot"))
                                                        {
                                                            sigAnnot = (sigRefItem as SBPDFCore.TElPDFDictionary);
                                                            break;
                                                        }

                                                        j++;
                                                    } while (j != innerLast);
                                                }
                                            }
                                        }

                                        if (sigAnnot != null)
                                        {
                                            dict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(sigAnnot, "AP", false);
                                            // A widget without an AP dictionary is marked
                                            // invisible.
                                            sigInfo.FInvisible = (dict == null);
                                            // The widget's P dictionary is matched by reference
                                            // against each page's FPageObj. FPage gets the
                                            // zero-based index of the first match and stays
                                            // unchanged when nothing matches, including when
                                            // FPageInfos is empty.
                                            dict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(sigAnnot, "P", false);
                                            innerLast = FPageInfos.Count - 1;
                                            k = 0;
                                            if (k <= innerLast)
                                            {
                                                innerLast++;
                                                do
                                                {
                                                    if (((FPageInfos[k] as TElPDFPageInfo).FPageObj) == dict)
                                                    {
                                                        sigInfo.FPage = k;
                                                        break;
                                                    }

                                                    k++;
                                                } while (k != innerLast);
                                            }

                                            arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(sigAnnot, "Rect", false);
                                            // Position is set only when Rect has exactly four
                                            // entries and all of them are TElPDFReal. The corners
                                            // are truncated with IntValue and normalised, so
                                            // either corner order works. Example: Rect [300, 250,
                                            // 100, 200] gives offset (100, 200), width 200 and
                                            // height 50.
                                            if (((arr != null) && (arr.Count == 4)) && (((arr[0] is SBPDFCore.TElPDFReal) && (arr[1] is SBPDFCore.TElPDFReal)) && (arr[2] is SBPDFCore.TElPDFReal)) && (arr[3] is SBPDFCore.TElPDFReal))
                                            {
                                                x1 = (int)((arr[0] as SBPDFCore.TElPDFReal).IntValue);
                                                y1 = (int)((arr[1] as SBPDFCore.TElPDFReal).IntValue);
                                                x2 = (int)((arr[2] as SBPDFCore.TElPDFReal).IntValue);
                                                y2 = (int)((arr[3] as SBPDFCore.TElPDFReal).IntValue);
                                                sigInfo.FOffsetX = (int)(Math.Min(x1, x2));
                                                sigInfo.FOffsetY = (int)(Math.Min(y1, y2));
                                                sigInfo.FWidth = (int)(Math.Max(x1, x2) - sigInfo.OffsetX);
                                                sigInfo.FHeight = (int)(Math.Max(y1, y2) - sigInfo.OffsetY);
                                                // A zero width or height forces FInvisible to true,
                                                // even when an AP dictionary exists.
                                                if ((sigInfo.Width == 0) || (sigInfo.Height == 0))
                                                    sigInfo.FInvisible = true;
                                            }
                                        }

                                        // The info is added even when no widget was found. In that
                                        // case FInvisible, FPage and the offsets keep their
                                        // initial values.
                                        FEmptySigFields.Add(sigInfo);
                                    }
                                }
                                finally
                                {
                                    // Both strings are released once per Sig field, whichever
                                    // branch ran.
                                    SBUtils.__Global.ReleaseString(ref s1);
                                    SBUtils.__Global.ReleaseString(ref sigName);
                                }
                            }
                        }

                        i++;
                    } while (i != p);
                }
            }
            finally
            {
                tmpTObject = sigRefsList;
                SBUtils.__Global.FreeAndNil(ref tmpTObject);
                sigRefsList = (SBLists.ArrayList)tmpTObject;
            }
        }

        // TSignatureSortFunc sorts only when there are at least two entries. The sort covers the
        // whole list, including entries that were present before this call.
        if (FSignatureEntries.Count > 1)
        {
            TSignatureSortFunc f = new TSignatureSortFunc();
            FSignatureEntries.Sort(f);
        }
    }
};
}
