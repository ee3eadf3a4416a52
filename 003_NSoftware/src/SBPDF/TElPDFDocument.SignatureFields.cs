/*
 * Finds, removes and writes PDF signature fields and signature dictionaries for a document.
 * Reading turns a signature's Reference array into TElPDFSigRefEntry items. Finding and removing
 * walk the AcroForm field tree recursively and share a Processed list in the context, which lets
 * them skip dictionaries they have already visited. Removal strips fields and appearances for
 * pending FRemovedSignatures entries and collects freed references in Ctx.Removed, which
 * RemoveReferencesToRemoved then strips from arrays. Writing fills a new signature dictionary with
 * placeholder Contents and ByteRange values plus MDP references, and smaller helpers map widget
 * flags, permission levels, dates and non-ASCII characters.
 */
using System;

using SBConstants;
using SBUtils;
using SBStrUtils;
using SBTypxplctd;
using SBLists;
using SBX509;
using SBCustomCertStorage;
using SBCert;
using SBPDFCore;
using System.Collections.Generic;
using SBAttrCert;
using SBRTKey;
using SBCRLStorage;

using System.Linq;
namespace SBPDF
{
    public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Turns each element of a signature's Reference array into a TElPDFSigRefEntry on Entry.
        /// Indirect elements are resolved first. An element that is not a dictionary after that
        /// aborts with error 721186, and entries added before it stay on Entry. An empty array adds
        /// nothing, because stop1 is then -1 and the do-while body never runs.
        /// </summary>
        private static void ReadSignatureReferences(ref TElPDFDocument.adz Ctx, SBPDFCore.TElPDFArray References, TElPDFSignature Entry)
        {
            SBPDFCore.TElPDFObject Obj;
            TElPDFSigRefEntry SigRef;
            int I;

            {
                int stop1 = (int)(References.Count - 1L);
                I = 0;
                if (I <= stop1)
                    do
                    {
                        Obj = References[I];
                        if (Obj is SBPDFCore.TElPDFRef && (Obj as SBPDFCore.TElPDFRef).Obj != null)
                            Obj = (Obj as SBPDFCore.TElPDFRef).Obj.Obj;

                        if (Obj is SBPDFCore.TElPDFDictionary)
                        {
                            SigRef = Entry.AddEntry();
                            SigRef.LoadFromDictionary(Obj as SBPDFCore.TElPDFDictionary);
                            // FMDPHashAlgorithm is overwritten for every entry, so with several
                            // references the last entry's digest method is the one kept.
                            Entry.FMDPHashAlgorithm = SigRef.DigestMethod;
                            // Only entries with TransformMethod 1 set AllowedChanges, translating
                            // their FP value through MapPermissionLevel. If there are several such
                            // entries, the last one wins.
                            if (SigRef.TransformMethod == 1)
                            {
                                Entry.AllowedChanges = MapPermissionLevel(ref Ctx, SigRef.FP);
                            }
                        }
                        else
                        {
                            throw new EElPDFDocumentError(721186, "Invalid signature information");
                        }

                        I++;
                    } while (I <= stop1);
            }
        }

        /// <summary>
        /// Searches one field and its descendants for the field whose V value is the very
        /// dictionary held in Ctx.Dictionary. The match is by reference, not by content.
        /// </summary>
        private static SBPDFCore.TElPDFDictionary FindSignatureField(ref TElPDFDocument.adz Ctx, SBPDFCore.TElPDFObject FieldRef, SBPDFCore.TElPDFArray FieldArray)
        {
            SBPDFCore.TElPDFObject FieldV, Field, Kids;
            int I;

            SBPDFCore.TElPDFDictionary result = null;
            // An indirect reference whose target is not loaded yields null, which the dictionary
            // test below rejects.
            if (FieldRef is SBPDFCore.TElPDFRef)
            {
                if ((FieldRef as SBPDFCore.TElPDFRef).Obj != null)
                    Field = (FieldRef as SBPDFCore.TElPDFRef).Obj.Obj;
                else
                    Field = null;
            }
            else
            {
                Field = FieldRef;
            }

            // Ctx.Processed records every visited field dictionary. A field seen before returns
            // null at once, which ends the recursion when Kids arrays lead back to a field already
            // on the path.
            if (!(Field is SBPDFCore.TElPDFDictionary) || (Ctx.Processed.IndexOf(Field) >= 0))
                return result;

            Ctx.Processed.Add(Field);

            Kids = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
            if (Kids is SBPDFCore.TElPDFRef && (Kids as SBPDFCore.TElPDFRef).Obj != null)
                Kids = (Kids as SBPDFCore.TElPDFRef).Obj.Obj;

            // Children are searched before the field's own V, from the last kid to the first. The
            // first hit returns straight up through every recursion level.
            if (Kids is SBPDFCore.TElPDFArray)
            {
                {
                    int stop1 = 0;
                    I = (int)((Kids as SBPDFCore.TElPDFArray).Count - 1L);
                    if (I >= stop1)
                        do
                        {
                            result = FindSignatureField(ref Ctx, (Kids as SBPDFCore.TElPDFArray)[I], Kids as SBPDFCore.TElPDFArray);
                            if (result != null)
                                return result;

                            I--;
                        } while (I >= stop1);
                }
            }

            FieldV = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("V");
            if (FieldV is SBPDFCore.TElPDFRef && (FieldV as SBPDFCore.TElPDFRef).Obj != null)
                FieldV = (FieldV as SBPDFCore.TElPDFRef).Obj.Obj;

            // Identity comparison: a different dictionary with equal contents does not match.
            if (FieldV is SBPDFCore.TElPDFDictionary && FieldV == Ctx.Dictionary)
                result = Field as SBPDFCore.TElPDFDictionary;

            return result;
        }

        /// <summary>
        /// Follows the trailer's Root, then AcroForm, then Fields, and searches each top-level
        /// field from the last to the first. Root must be an indirect reference to a dictionary,
        /// while AcroForm and Fields may be direct or indirect. Any missing or mistyped link
        /// returns null.
        /// </summary>
        private static SBPDFCore.TElPDFDictionary FindSignatureFieldInForm(ref TElPDFDocument.adz Ctx)
        {
            SBPDFCore.TElPDFObject RootRef, AcroFormRef, FieldsRef;
            int I;

            SBPDFCore.TElPDFDictionary result = null;
            RootRef = Ctx.gwl.FPDFFile.Trailer.GetItemByName("Root");
            if (RootRef != null && RootRef is SBPDFCore.TElPDFRef && (RootRef as SBPDFCore.TElPDFRef).Obj != null && (RootRef as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)
            {
                RootRef = (RootRef as SBPDFCore.TElPDFRef).Obj.Obj;
                AcroFormRef = (RootRef as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm");
                if (AcroFormRef is SBPDFCore.TElPDFRef && (AcroFormRef as SBPDFCore.TElPDFRef).Obj != null && (AcroFormRef as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary)
                {
                    AcroFormRef = (AcroFormRef as SBPDFCore.TElPDFRef).Obj.Obj;
                }
                else if (!(AcroFormRef is SBPDFCore.TElPDFDictionary))
                {
                    return result;
                }

                FieldsRef = (AcroFormRef as SBPDFCore.TElPDFDictionary).GetItemByName("Fields");
                if (FieldsRef is SBPDFCore.TElPDFRef && (FieldsRef as SBPDFCore.TElPDFRef).Obj != null && (FieldsRef as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFArray)
                {
                    FieldsRef = (FieldsRef as SBPDFCore.TElPDFRef).Obj.Obj;
                }
                else if (!(FieldsRef is SBPDFCore.TElPDFArray))
                {
                    return result;
                }

                // A fresh visited list is created for each search and released in the finally
                // block even when the recursion throws. This way FindSignatureField's cycle guard
                // never carries entries over from an earlier call.
                Ctx.Processed = new SBLists.ArrayList();
                try
                {
                    int stop1 = 0;
                    I = (int)((FieldsRef as SBPDFCore.TElPDFArray).Count - 1L);
                    if (I >= stop1)
                        do
                        {
                            // The loop stops at the first top-level field, counting from the end,
                            // whose subtree holds the match.
                            result = FindSignatureField(ref Ctx, (FieldsRef as SBPDFCore.TElPDFArray)[I], FieldsRef as SBPDFCore.TElPDFArray);
                            if (result != null)
                                break;

                            I--;
                        } while (I >= stop1);
                }
                finally
                {
                    {
                        object ProcessedObj = Ctx.Processed; SBUtils.__Global.FreeAndNil(ref ProcessedObj); Ctx.Processed = (SBLists.ArrayList)ProcessedObj;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Breadth-first walk that uses ComplexList as a growing work queue. Every stream
        /// dictionary, dictionary and array met has its items appended to the end, and Index moves
        /// forward until it reaches Count. Objects of other types are passed over. Strings and
        /// streams found on the way go into OpaqueList once each, when Ctx.IncludeStrings or
        /// Ctx.IncludeStreams allows it.
        /// </summary>
        private static void CollectOpaqueObjects(ref TElPDFDocument.aea Ctx, SBLists.ArrayList ComplexList, SBLists.ArrayList OpaqueList)
        {
            SBPDFCore.TElPDFObject Obj;
            SBPDFCore.TElPDFDictionary AComplexNode;
            int I;
            int prevPercentDone = 0;

            int PercentDone;

            int Index = 0;
            while (ComplexList.Count > Index)
            {
                Obj = ComplexList[Index] as SBPDFCore.TElPDFObject;
                // A string met while IncludeStrings is false falls through to the later type tests
                // and is skipped.
                if ((Obj is TElPDFString && Ctx.IncludeStrings) && OpaqueList.IndexOf(Obj) < 0)
                    OpaqueList.Add(Obj);
                else if (Obj is SBPDFCore.TElPDFStream)
                {
                    if (Ctx.IncludeStreams && OpaqueList.IndexOf(Obj) < 0)
                        OpaqueList.Add(Obj);

                    // A stream's dictionary entries are queued whether or not the stream itself is
                    // collected.
                    AComplexNode = (Obj as SBPDFCore.TElPDFStream).Dict;
                    {
                        int stop1 = (int)(AComplexNode.Count - 1L);
                        I = 0;
                        if (I <= stop1)
                            do
                            {
                                ComplexList.Add(AComplexNode[I]);
                                I++;
                            } while (I <= stop1);
                    }
                }
                else if (Obj is SBPDFCore.TElPDFDictionary)
                {
                    AComplexNode = Obj as SBPDFCore.TElPDFDictionary;
                    {
                        int stop2 = (int)(AComplexNode.Count - 1L);
                        I = 0;
                        if (I <= stop2)
                            do
                            {
                                ComplexList.Add(AComplexNode[I]);
                                I++;
                            } while (I <= stop2);
                    }
                }
                else if (Obj is SBPDFCore.TElPDFArray)
                {
                    {
                        int stop3 = (int)((Obj as SBPDFCore.TElPDFArray).Count - 1L);
                        I = 0;
                        if (I <= stop3)
                            do
                            {
                                ComplexList.Add((Obj as SBPDFCore.TElPDFArray)[I]);
                                I++;
                            } while (I <= stop3);
                    }
                }

                Index++;

                // Count grows as items are queued, so the raw percentage can drop. At Index 10 of
                // 20 it is 50, and if the list has grown to 40 by Index 11 it is 27. The clamp
                // keeps it at 50.
                PercentDone = (int)((Index * 100L) / ComplexList.Count);
                if (PercentDone < prevPercentDone)
                    PercentDone = prevPercentDone;

                prevPercentDone = PercentDone;
                // The walk reports in the 45 to 84 band of overall progress: 0 percent maps to 45
                // and 100 maps to 45 + 39 = 84. A false return from DoProgress aborts with error
                // 720901.
                if (!Ctx.gwm.DoProgress(45 + ((PercentDone * 39) / 100)))
                    throw new EElPDFDocumentError(720901, "Operation was interrupted by user");

            }
        }

        /// <summary>
        /// Removes Obj and, recursively, every object nested in it from List, descending through
        /// the same stream, dictionary and array types as CollectOpaqueObjects. Only the first
        /// occurrence of each object in List is removed.
        /// </summary>
        private static void RemoveObjectTree(ref TElPDFDocument.aea Ctx, SBLists.ArrayList List, SBPDFCore.TElPDFObject Obj)
        {
            SBPDFCore.TElPDFDictionary ADict;
            int I;
            int IndexOf;

            IndexOf = List.IndexOf(Obj);
            if (IndexOf >= 0)
                List.RemoveAt(IndexOf);

            if (Obj is SBPDFCore.TElPDFStream)
            {
                ADict = (Obj as SBPDFCore.TElPDFStream).Dict;
                {
                    int stop1 = (int)(ADict.Count - 1L);
                    I = 0;
                    if (I <= stop1)
                        do
                        {
                            RemoveObjectTree(ref Ctx, List, ADict[I]);
                            I++;
                        } while (I <= stop1);
                }
            }
            else if (Obj is SBPDFCore.TElPDFDictionary)
            {
                ADict = Obj as SBPDFCore.TElPDFDictionary;
                {
                    int stop2 = (int)(ADict.Count - 1L);
                    I = 0;
                    if (I <= stop2)
                        do
                        {
                            RemoveObjectTree(ref Ctx, List, ADict[I]);
                            I++;
                        } while (I <= stop2);
                }
            }
            else if (Obj is SBPDFCore.TElPDFArray)
            {
                {
                    int stop3 = (int)((Obj as SBPDFCore.TElPDFArray).Count - 1L);
                    I = 0;
                    if (I <= stop3)
                        do
                        {
                            RemoveObjectTree(ref Ctx, List, (Obj as SBPDFCore.TElPDFArray)[I]);
                            I++;
                        } while (I <= stop3);
                }
            }
        }

        /// <summary>
        /// Walks one field and its kids and removes the field that matches a pending entry in
        /// Ctx.gwn.FRemovedSignatures. Returns true only when the change still has to be reflected
        /// in the caller's container. When the change is recorded on an indirect object here, the
        /// result is reset to false.
        /// </summary>
        private static bool RemoveSignatureField(ref TElPDFDocument.aeb Ctx, SBPDFCore.TElPDFObject FieldRef, SBPDFCore.TElPDFArray FieldArray)
        {
            SBPDFCore.TElPDFObject FieldV, Field, Kids, Contents;
            int I;
            short RemoveOption;

            bool result = false;
            if (FieldRef is SBPDFCore.TElPDFRef && (FieldRef as SBPDFCore.TElPDFRef).Obj != null)
            {
                Field = (FieldRef as SBPDFCore.TElPDFRef).Obj.Obj;
            }
            else
            {
                Field = FieldRef;
            }

            // Uses the same visited-set guard as FindSignatureField, with the Processed list of
            // this context.
            if (!(Field is SBPDFCore.TElPDFDictionary) || (Ctx.Processed.IndexOf(Field) >= 0))
                return result;

            Ctx.Processed.Add(Field);

            Kids = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
            if (Kids is SBPDFCore.TElPDFRef && (Kids as SBPDFCore.TElPDFRef).Obj != null)
                Kids = (Kids as SBPDFCore.TElPDFRef).Obj.Obj;

            // Kids are visited from last to first, so removing a kid from this array does not
            // shift the indices still to be visited. Because of the || short-circuit, the earlier
            // kids are not visited once one kid reports true.
            if (Kids is SBPDFCore.TElPDFArray)
            {
                {
                    int stop1 = 0;
                    I = (int)((Kids as SBPDFCore.TElPDFArray).Count - 1L);
                    if (I >= stop1)
                        do
                        {
                            result = result || RemoveSignatureField(ref Ctx, (Kids as SBPDFCore.TElPDFArray)[I], Kids as SBPDFCore.TElPDFArray);
                            I--;
                        } while (I >= stop1);
                }
                // A removed kid changed the Kids array. If that array is indirect, its object gets
                // XrefAdd and the change stops there. Otherwise the field is flagged to render,
                // and then either its own indirect object gets XrefAdd, or for a direct field the
                // parent array is flagged and true passes upward.
                if (result)
                {
                    Kids = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("Kids");
                    if (Kids is SBPDFCore.TElPDFRef && (Kids as SBPDFCore.TElPDFRef).Obj != null)
                    {
                        (Kids as SBPDFCore.TElPDFRef).Obj.XrefAdd();
                        result = false;
                    }
                    else
                    {
                        (Field as SBPDFCore.TElPDFDictionary).Render = true;
                        if (FieldRef is SBPDFCore.TElPDFRef && (FieldRef as SBPDFCore.TElPDFRef).Obj != null)
                        {
                            (FieldRef as SBPDFCore.TElPDFRef).Obj.XrefAdd();
                            result = false;
                        }
                        else
                        {
                            FieldArray.Render = true;
                        }
                    }
                }
            }

            FieldV = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("V");
            if (FieldV is SBPDFCore.TElPDFRef && (FieldV as SBPDFCore.TElPDFRef).Obj != null)
                FieldV = (FieldV as SBPDFCore.TElPDFRef).Obj.Obj;

            {
                // A pending removal matches in one of two ways. It matches by its Signature,
                // meaning the same V dictionary or equal Contents bytes. When there is no
                // Signature or V is not a dictionary, it matches when its SignatureInfo annotation
                // is this field. Only the first match is acted on, because of the break at the
                // end.
                int stop2 = Ctx.gwn.FRemovedSignatures.Count - 1;
                for (I = 0; I <= stop2; I++)
                {
                    if (FieldV is SBPDFCore.TElPDFDictionary && (Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).Signature != null)
                    {
                        Kids = ((Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).Signature.FObject as SBPDFCore.TElPDFDictionary).GetItemByName("Contents");
                        Contents = (FieldV as SBPDFCore.TElPDFDictionary).GetItemByName("Contents");
                        // Comparing Contents bytes lets a signature object that is not this V
                        // dictionary still match the field. On a match, V's object is freed with
                        // XrefFree if V is indirect.
                        if ((Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).Signature.FObject == FieldV || (Kids != null && Contents != null && SBUtils.__Global.CompareMem(Kids.Data, Contents.Data)))
                        {
                            FieldV = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("V");
                            if (FieldV is SBPDFCore.TElPDFRef && (FieldV as SBPDFCore.TElPDFRef).Obj != null)
                                (FieldV as SBPDFCore.TElPDFRef).Obj.XrefFree();

                        }
                        else
                            continue;

                    }
                    else if ((Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).SignatureInfo == null || (Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).SignatureInfo.FAnnotObject != Field)
                        continue;

                    // RemoveOption 0 and 1 both drop the appearance: the AP dictionary and its N
                    // entry are freed when indirect, and AP is removed from the field. Option 0
                    // also frees the field's own object and records FieldRef in Ctx.Removed, so
                    // RemoveReferencesToRemoved can strip references to it. Any other option
                    // leaves AP and the field object in place.
                    RemoveOption = (Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).RemoveOption;
                    if (RemoveOption == 0 || RemoveOption == 1)
                    {
                        Kids = (Field as SBPDFCore.TElPDFDictionary).GetItemByName("AP");
                        if (Kids != null)
                        {
                            if (Kids is SBPDFCore.TElPDFRef && (Kids as SBPDFCore.TElPDFRef).Obj != null)
                            {
                                (Kids as SBPDFCore.TElPDFRef).Obj.XrefFree();
                                Kids = (Kids as SBPDFCore.TElPDFRef).Obj.Obj;
                            }

                            if (Kids is SBPDFCore.TElPDFDictionary)
                            {
                                Contents = (Kids as SBPDFCore.TElPDFDictionary).GetItemByName("N");
                                if (Contents is SBPDFCore.TElPDFRef && (Contents as SBPDFCore.TElPDFRef).Obj != null)
                                    (Contents as SBPDFCore.TElPDFRef).Obj.XrefFree();

                            }

                            (Field as SBPDFCore.TElPDFDictionary).RemoveItemByName("AP");
                        }
                    }

                    if (RemoveOption == 0)
                    {
                        if (FieldRef is SBPDFCore.TElPDFRef && (FieldRef as SBPDFCore.TElPDFRef).Obj != null)
                        {
                            (FieldRef as SBPDFCore.TElPDFRef).Obj.XrefFree();
                            Ctx.Removed.Add(FieldRef);
                        }
                    }

                    // Whatever the option, the field is taken out of the array that listed it, and
                    // the entry is freed and removed from FRemovedSignatures. Breaking right after
                    // keeps the precomputed stop2 from running past the shortened list.
                    FieldArray.Render = true;
                    FieldArray.Remove(FieldRef);
                    (Ctx.gwn.FRemovedSignatures[I] as TElPDFRemovedSignatureInfo).Free();
                    Ctx.gwn.FRemovedSignatures.RemoveAt(I);
                    Ctx.Changed = true;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Recursively strips from arrays every indirect reference whose object and generation
        /// numbers equal those of an entry in Ctx.Removed. References are compared by number, not
        /// by object identity. Streams are handled through their dictionaries. The result is true
        /// only when the change must be carried up to the caller, because an indirect container
        /// takes XrefAdd and absorbs the change.
        /// </summary>
        private static bool RemoveReferencesToRemoved(ref TElPDFDocument.aeb Ctx, SBPDFCore.TElPDFObject Ref)
        {
            SBPDFCore.TElPDFObject Obj, Item;
            int I, J;
            bool DoRemove;

            bool result = false;
            if (Ref is SBPDFCore.TElPDFRef)
            {
                if ((Ref as SBPDFCore.TElPDFRef).Obj != null)
                    Obj = (Ref as SBPDFCore.TElPDFRef).Obj.Obj;
                else
                    Obj = null;
            }
            else
            {
                Obj = Ref;
            }

            // Obj is recorded before descending so that cycles through references end. The visited
            // check is made at the recursive call site below, not on entry.
            Ctx.Processed.Add(Obj);
            if (Obj is SBPDFCore.TElPDFArray)
            {
                {
                    int stop1 = 0;
                    I = (int)((Obj as SBPDFCore.TElPDFArray).Count - 1L);
                    // Items are scanned from the end, so removing the current item leaves the
                    // indices still to be scanned valid.
                    if (I >= stop1)
                        do
                        {
                            Item = (Obj as SBPDFCore.TElPDFArray)[I];
                            DoRemove = false;
                            if (Item is SBPDFCore.TElPDFRef)
                            {
                                int stop2 = Ctx.Removed.Count - 1;
                                J = 0;
                                if (J <= stop2)
                                    do
                                    {
                                        if ((Item as SBPDFCore.TElPDFRef).ObjNumber == (Ctx.Removed[J] as SBPDFCore.TElPDFRef).ObjNumber && (Item as SBPDFCore.TElPDFRef).GenNumber == (Ctx.Removed[J] as SBPDFCore.TElPDFRef).GenNumber)
                                        {
                                            DoRemove = true;
                                            break;
                                        }

                                        J++;
                                    } while (J <= stop2);
                            }

                            if (DoRemove)
                            {
                                // When the container has Type OBJR and refers to a removed object,
                                // the whole container is cleared and dropped. It is removed from
                                // its parent array if it has one; otherwise its own reference is
                                // added to Ctx.Removed so that references to it are stripped in
                                // turn. Scanning of this container then stops.
                                if (Obj is SBPDFCore.TElPDFDictionary && SBUtils.__Global.CompareStr(SBPDFCore.__Global.GetNameObjectFromDictionary(Obj as SBPDFCore.TElPDFDictionary, "Type", "", false), "OBJR") == 0)
                                {
                                    (Obj as SBPDFCore.TElPDFArray).Clear();

                                    if (Obj.Parent != null && Obj.Parent is SBPDFCore.TElPDFArray)
                                        (Obj.Parent as SBPDFCore.TElPDFArray).Remove(Obj);
                                    else if (Ref is SBPDFCore.TElPDFRef)
                                        Ctx.Removed.Add(Ref);

                                    result = true;
                                    break;
                                }
                                else
                                {
                                    (Obj as SBPDFCore.TElPDFArray).Remove(Item);
                                    result = true;
                                }
                            }
                            else
                            {
                                try
                                {
                                    // Recursion happens only into objects not yet in Processed,
                                    // and for references the loaded target is checked. Once result
                                    // is true, later items are no longer recursed into.
                                    if ((Item is SBPDFCore.TElPDFRef && (Item as SBPDFCore.TElPDFRef).Obj != null && Ctx.Processed.IndexOf((Item as SBPDFCore.TElPDFRef).Obj.Obj) < 0) || (!(Item is SBPDFCore.TElPDFRef) && (Ctx.Processed.IndexOf(Item) < 0)))
                                    {
                                        result = !result ? RemoveReferencesToRemoved(ref Ctx, Item) : true;
                                    }
                                }
                                catch (System.Exception E)
                                {
                                    // Exceptions from the recursion go to DefaultExceptionHandler
                                    // and are rethrown only when it returns true. Otherwise the
                                    // item is skipped and scanning continues.
                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Ctx.gwn.InternalObjectID))
                                        throw;
                                }

                            }

                            I--;
                        } while (I >= stop1);
                }
                if (result)
                {
                    (Obj as SBPDFCore.TElPDFArray).Render = true;
                }
            }
            else if (Obj is SBPDFCore.TElPDFStream)
            {
                result = RemoveReferencesToRemoved(ref Ctx, (Obj as SBPDFCore.TElPDFStream).Dict);
            }

            // An indirect container absorbs the change with XrefAdd, so callers higher up see
            // false.
            if (result && Ref is SBPDFCore.TElPDFRef)
            {
                (Ref as SBPDFCore.TElPDFRef).Obj.XrefAdd();
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Packs the widget options into an annotation flags value using the PDF annotation flag
        /// bits: Print 4, NoZoom 8, NoRotate 16, NoView 32, ReadOnly 64, Locked 128, ToggleNoView
        /// 256 and LockedContents 512. For example, Print with ReadOnly gives 4 | 64 = 68.
        /// </summary>
        private static uint WidgetPropsToFlags(ref TElPDFDocument.aec Ctx, TElPDFSignatureWidgetProps P)
        {
            uint result = 0;
            if (P.Print)
                result = result | 4U;

            if (P.NoZoom)
                result = result | 8U;

            if (P.NoRotate)
                result = result | 16U;

            if (P.NoView)
                result = result | 32U;

            if (P.ReadOnly)
                result = result | 64U;

            if (P.Locked)
                result = result | 128U;

            if (P.LockedContents)
                result = result | 512U;

            if (P.ToggleNoView)
                result = result | 256U;

            return result;
        }

        /// <summary>
        /// Maps the AllowedChanges bits to a permission level from 1 to 3, and the 2 bit takes
        /// precedence. AllowedChanges 3 gives 3, 2 gives 3, 1 gives 2 and 0 gives 1.
        /// </summary>
        private static int AllowedChangesToPermission(ref TElPDFDocument.aec Ctx, short AllowedChanges)
        {
            int result;
            if ((2 & AllowedChanges) == 2)
                result = 3;
            else if ((1 & AllowedChanges) == 1)
                result = 2;
            else
                result = 1;

            return result;
        }

        /// <summary>
        /// Builds the Reference array for a document-level MDP signature. Each entry is registered
        /// on Sig through AddEntry before its dictionary is created with CreateDict.
        /// </summary>
        private static void WriteDocMDPReferences(ref TElPDFDocument.aec Ctx, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
        {
            SBPDFCore.TElPDFArray References = new SBPDFCore.TElPDFArray(Ctx.gwo.FPDFFile);
            TElPDFSigRefEntry Entry;
            // Without an explicit element, two entries are written. One has TransformMethod 1 and
            // carries the permission level from AllowedChanges. The other has TransformMethod 3
            // and describes which fields are locked.
            if (!Sig.FExplicitElementSignature)
            {
                Entry = Sig.AddEntry();
                Entry.FTransformMethod = 1;
                Entry.FDigestMethod = Sig.FMDPHashAlgorithm;
                Entry.FP = AllowedChangesToPermission(ref Ctx, Sig.AllowedChanges);
                References.Add(Entry.CreateDict(Ctx.gwo));
                Entry = Sig.AddEntry();
                Entry.FTransformMethod = 3;
                Entry.FDigestMethod = Sig.FMDPHashAlgorithm;
                // With LockAction 255 the second entry uses action 2, listing only this
                // signature's own field name.
                if (Sig.LockAction == 255)
                {
                    Entry.FAction = 2;
                    Entry.FFields.Add(Sig.FSignatureName);
                }
                else
                {
                    Entry.FAction = Sig.LockAction;
                    Entry.FFields.Text = Sig.LockFields.Text;
                }

                References.Add(Entry.CreateDict(Ctx.gwo));
            }
            else
            {
                // With an explicit element, a single TransformMethod 3 entry with action 1 is
                // written, carrying FExplicitElement as its data.
                Entry = Sig.AddEntry();
                Entry.FTransformMethod = 3;
                Entry.FDigestMethod = Sig.FMDPHashAlgorithm;
                Entry.FAction = 1;
                Entry.FData = Sig.FExplicitElement;
                References.Add(Entry.CreateDict(Ctx.gwo));
            }

            References.Render = true;
            V.Add(SBUtils.__Global.BytesOfString("Reference"), References);
        }

        /// <summary>
        /// Writes a single-entry Reference array only when LockAction is not 255; with 255, V gets
        /// no Reference key. The permission level comes from LockAllowedChanges, not
        /// AllowedChanges.
        /// </summary>
        private static void WriteFieldMDPReferences(ref TElPDFDocument.aec Ctx, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
        {
            if (Sig.LockAction != 255)
            {
                SBPDFCore.TElPDFArray References = new SBPDFCore.TElPDFArray(Ctx.gwo.FPDFFile);
                TElPDFSigRefEntry Entry = Sig.AddEntry();
                Entry.FTransformMethod = 3;
                Entry.FDigestMethod = Sig.FMDPHashAlgorithm;
                Entry.FData = Sig.FExplicitElement;
                Entry.FAction = Sig.LockAction;
                Entry.FFields.Text = Sig.LockFields.Text;
                Entry.FP = AllowedChangesToPermission(ref Ctx, Sig.LockAllowedChanges);
                References.Add(Entry.CreateDict(Ctx.gwo));
                References.Render = true;
                V.Add(SBUtils.__Global.BytesOfString("Reference"), References);
            }
        }

        /// <summary>
        /// Fills a new signature dictionary V in order: handler properties, placeholder Contents
        /// and ByteRange, the descriptive text entries, the MDP references chosen by SignatureType,
        /// build properties and optional custom data. The Contents and ByteRange objects stay
        /// reachable from Sig through FContentsObj and FByteRangeObj.
        /// </summary>
        private static void FillSignatureDictionary(ref TElPDFDocument.aec Ctx, TElPDFSignature Sig, SBPDFCore.TElPDFDictionary V)
        {
            SBPDFCore.TElPDFString S;
            int I, L;
            byte[] Buf = null;
            string Stub = default;
            try
            {
                // A signing time left empty is set to the current UTC time, so the M entry below
                // always has a value and Sig keeps it.
                if (SBUtils.__Global.IsEmptyDateTime(Sig.SigningTime))
                    Sig.SigningTime = SBUtils.__Global.DateTimeUtcNow();

                // Custom properties are saved before base properties. Type is added only if
                // neither of them set it.
                Sig.Handler.SaveCustomSignatureProps(V);
                Sig.Handler.SaveBaseSignatureProps(V);
                if (V.GetItemByName("Type") == null)
                    SBPDFCore.__Global.AddNameObjectToDictionary(V, "Type", "Sig");

                // The Contents placeholder is the handler's size estimate for the current async
                // mode plus FExtraSpace, zero-filled and hex encoded. For example, an estimate of
                // 8000 with FExtraSpace 192 reserves 8192 bytes.
                L = Sig.Handler.GetEstimatedSignatureSize(Ctx.gwo.FAsyncMode);
                L = L + Sig.FExtraSpace;
                SBUtils.__Global.SetLength(ref Buf, L);
                SBUtils.__Global.FillChar(Buf, L, (byte)(0), 0);
                S = SBPDFCore.__Global.AddStringObjectToDictionary(V, "Contents", Buf, SBPDFCore.TPDFStringEncoding.seHexadecimal);
                Sig.FContentsObj = S;
                // ByteRange starts as four zeros. Each number is followed by ten spaces and the
                // array by CRLF, and Render is set so the array is written with that padding.
                Sig.FByteRangeObj = SBPDFCore.__Global.AddRectangleObjectToDictionary(V, "ByteRange", 0, 0, 0, 0);
                Sig.FByteRangeObj.Before = SBUtils.__Global.EmptyArray();
                Sig.FByteRangeObj.After = SBConstants.__Global.CRLFByteArray;
                {
                    int stop1 = (int)(Sig.FByteRangeObj.Count - 1L);
                    I = 0;
                    if (I <= stop1)
                        do
                        {
                            Sig.FByteRangeObj[I].After = SBUtils.__Global.BytesOfString("          ");
                            I++;
                        } while (I <= stop1);
                }
                Sig.FByteRangeObj.Render = true;
                SBPDFCore.TPDFStringEncoding SEncoding;
                if (Sig.FUseHexEncoding)
                    SEncoding = SBPDFCore.TPDFStringEncoding.seHexadecimal;
                else
                    SEncoding = SBPDFCore.TPDFStringEncoding.seBinary;

                // Name comes from AuthorName. If that is empty, bit 1 of Options leaves the stub
                // empty so no Name entry is written; otherwise the text Not specified is written.
                if ((Sig.AuthorName ?? "").Length > 0)
                    Stub = Sig.AuthorName;
                else if ((1 & Sig.Options) == 1)
                    Stub = SBStrUtils.__Global.EmptyString;
                else
                    Stub = "Not specified";

                if ((Stub ?? "").Length > 0)
                    SBPDFCore.__Global.AddStringObjectToDictionary(V, "Name", SBPDFCore.__Global.EncodeTextString(Stub), SEncoding);

                // M is always written, in binary encoding. Bit 2 of FAssemblyOptions is passed as
                // EncodePDFDate's second argument.
                SBPDFCore.__Global.AddStringObjectToDictionary(V, "M", SBUtils.__Global.BytesOfString(SBPDFCore.__Global.EncodePDFDate(Sig.SigningTime, (2 & Ctx.gwo.FAssemblyOptions) == 2)), SBPDFCore.TPDFStringEncoding.seBinary);

                if ((Sig.Location ?? "").Length > 0)
                    SBPDFCore.__Global.AddStringObjectToDictionary(V, "Location", SBPDFCore.__Global.EncodeTextString(Sig.Location), SEncoding);

                // When GetTimeLen is not 1, any caller-supplied Reason is replaced with a fixed
                // notice containing the remaining day count, and Sig.Reason keeps that text.
                if (SBUtils.__Global.GetTimeLen() != 1)
                    Sig.Reason = $"This signature was generated with a TIME-LIMITED version of SecureBlackbox that will expire in {SBUtils.__Global.GetRemainingDays()} days.";

                if ((Sig.Reason ?? "").Length > 0)
                    SBPDFCore.__Global.AddStringObjectToDictionary(V, "Reason", SBPDFCore.__Global.EncodeTextString(Sig.Reason), SEncoding);

                if ((Sig.ContactInfo ?? "").Length > 0)
                    SBPDFCore.__Global.AddStringObjectToDictionary(V, "ContactInfo", SBPDFCore.__Global.EncodeTextString(Sig.ContactInfo), SEncoding);

                // SignatureType 2 writes the WriteDocMDPReferences array and 1 writes the
                // WriteFieldMDPReferences array. Any other value writes no Reference entry.
                if (Sig.SignatureType == 2)
                {
                    WriteDocMDPReferences(ref Ctx, Sig, V);
                }
                else if (Sig.SignatureType == 1)
                {
                    WriteFieldMDPReferences(ref Ctx, Sig, V);
                }

                if (!Sig.BuildProperties.IsEmpty())
                    V.Add("Prop_Build", Sig.BuildProperties.CreateDict(Ctx.gwo));

                // CustomData is stored under the key named by FSignatureCustomDataName, using its
                // own encoding. Null or empty data adds nothing.
                if ((Sig.CustomData ?? Array.Empty<byte>()).Length > 0)
                    SBPDFCore.__Global.AddStringObjectToDictionary(V, Ctx.gwo.FSignatureCustomDataName, Sig.CustomData, Sig.CustomDataEncoding);
            }
            finally
            {
                // This release runs on every path, including exceptions thrown by the handler or
                // the encoders.
                SBUtils.__Global.ReleaseArray(ref Buf);
                SBUtils.__Global.ReleaseString(ref Stub);
            }
        }

        /// <summary>
        /// Formats D as YYYY.MM.DD HH:MM:SS, left-padding each part with zeros: year 7 gives 0007
        /// and month 3 gives 03. Padding only adds digits, so a longer value is kept whole.
        /// Fractions of a second are dropped.
        /// </summary>
        private static string FormatSignatureDate(ref TElPDFDocument.aec Ctx, System.DateTime D)
        {
            string Stub = default;

            string result = SBStrUtils.__Global.EmptyString;
            try
            {
                ushort Year = (ushort)D.Year;
                ushort Month = (ushort)D.Month;
                ushort Day = (ushort)D.Day;
                ushort Hour = (ushort)D.Hour;
                ushort Minute = (ushort)D.Minute;
                ushort Second = (ushort)D.Second;
                Stub = SBStrUtils.__Global.IntToStr(Year);
                while (Stub.Length < 4)
                {
                    Stub = "0" + Stub;
                }

                result = Stub + ".";
                Stub = SBStrUtils.__Global.IntToStr(Month);
                while (Stub.Length < 2)
                {
                    Stub = "0" + Stub;
                }

                result = result + Stub + ".";
                Stub = SBStrUtils.__Global.IntToStr(Day);
                while (Stub.Length < 2)
                {
                    Stub = "0" + Stub;
                }

                result = result + Stub + " ";
                Stub = SBStrUtils.__Global.IntToStr(Hour);
                while (Stub.Length < 2)
                {
                    Stub = "0" + Stub;
                }

                result = result + Stub + ":";
                Stub = SBStrUtils.__Global.IntToStr(Minute);
                while (Stub.Length < 2)
                {
                    Stub = "0" + Stub;
                }

                result = result + Stub + ":";
                Stub = SBStrUtils.__Global.IntToStr(Second);
                while (Stub.Length < 2)
                {
                    Stub = "0" + Stub;
                }

                result = result + Stub;
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref Stub);
            }

            return result;
        }

        /// <summary>
        /// Adds each distinct code point of Str at or above 128 to Ctx.EncodingDiff, appending at
        /// Ctx.EncodingCount. Code points below 128, and 0xFFFF, only lower Ctx.FirstChar when they
        /// are smaller. Collection stops once EncodingDiff is full, and a null EncodingDiff counts
        /// as capacity 0, so nothing is added.
        /// </summary>
        private static void CollectEncodingChars(ref TElPDFDocument.aec Ctx, string Str)
        {
            uint Chr;
            int I;
            string SourceStr = default;
            try
            {
                SourceStr = Str;
                int CodeUnitIndex = 0;
                while (CodeUnitIndex <= (SourceStr ?? "").Length - 1 && Ctx.EncodingCount < (Ctx.EncodingDiff != null ? Ctx.EncodingDiff.Length : 0))
                {
                    // UTF16ToUCS advances CodeUnitIndex by reference, and the loop moves forward
                    // only through that call.
                    Chr = __Global.UTF16ToUCS(SourceStr, ref CodeUnitIndex);
                    if (Chr < 128 || Chr == 0xFFFF)
                    {
                        if (Ctx.FirstChar > Chr)
                            Ctx.FirstChar = (int)Chr;
                    }
                    else
                    {
                        bool _found = false;
                        // A linear search over the code points collected so far keeps EncodingDiff
                        // free of duplicates. For example, a string with the same non-ASCII
                        // character twice adds it once.
                        for (I = 0; I <= Ctx.EncodingCount - 1; I++)
                        {
                            if (Ctx.EncodingDiff[I] == Chr)
                            {
                                _found = true;
                                break;
                            }
                        }

                        if (!_found)
                        {
                            Ctx.EncodingDiff[Ctx.EncodingCount] = Chr;
                            Ctx.EncodingCount++;
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref SourceStr);
            }
        }
    }
}
