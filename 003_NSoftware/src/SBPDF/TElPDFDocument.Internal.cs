/*
 * Internal helpers of TElPDFDocument that prepare form resources, separate shared annotation
 * arrays and locate form fields, passing their state through the aec struct by ref. They also
 * write and hash byte ranges of a stream. After the file is saved, they reload it and rebind
 * signature entries. gwk drives the reload: it optionally saves, clears and reloads FPDFFile, and
 * switches it to append-changes assembly. It then calls gwj to re-extract document information and
 * point each signature entry at the matching freshly loaded object. With SignEncrypted set,
 * decryption runs before gwj and re-encryption after it.
 */
using System.IO;
using SBPDFCore;
using SBBaseClasses;

namespace SBPDF {

    /// <summary>
    /// Defines an interface for working with PDF files.
    /// </summary>
    public partial class TElPDFDocument : TSBControlBase {

        #region Internal methods

        private partial struct aec {
            /// <summary>
            /// The document whose file, page list and object numbering the helpers taking aec use.
            /// </summary>
            public TElPDFDocument gwo;
            public int EncodingCount;
            public uint[] EncodingDiff;
            public int FirstChar;
            public int WidgetHeight;
            public int WidgetWidth;
            /// <summary>
            /// Target of the DR resources built by gwe; it is cast to TElPDFDictionary there, so it
            /// must hold a dictionary.
            /// </summary>
            public TElPDFObject AcroForm;
            /// <summary>
            /// gwf compares each page object's parent with this value and leaves a match untouched.
            /// </summary>
            public TElPDFObject Page;
        }

        /// <summary>
        /// Gives an AcroForm a default appearance and default resources when they are missing;
        /// existing DA and DR entries are left as they are.
        /// </summary>
        private static void gwe(ref aec Self, TElPDFDictionary FormDict) {
            TElPDFDictionary EncodingDict, ItemDict;
            TElPDFArray Diff;
            int NewObjNum = 0; int NewGenNum = 0; int NewObjNum2 = 0;
            int NewGenNum2 = 0; int NewObjNum3 = 0; int NewGenNum3 = 0;
            // A missing or empty DA string is replaced with a default that selects the Helv font
            // at size 0 and a black fill.
            if (SBUtils.__Global.Length(SBPDFCore.__Global.GetStringObjectFromDictionary(FormDict, "DA", false)) == 0) {
                SBPDFCore.__Global.AddStringObjectToDictionary(FormDict, "DA", SBUtils.__Global.BytesOfString("/Helv 0 Tf 0 g "), TPDFStringEncoding.seBinary);
            }

            // Builds, in order, an encoding object, Helvetica and ZapfDingbats font objects, and
            // the DR dictionary that references them. The obj/gen pairs go encoding = (NewObjNum,
            // NewGenNum3), Helv = (NewObjNum2, NewGenNum), ZaDb = (NewObjNum3, NewGenNum2). Every
            // later CreateReference must reuse the same pairing.
            if (SBPDFCore.__Global.GetDictionaryObjectFromDictionary(FormDict, "DR", false) == null) {
                EncodingDict = new TElPDFDictionary(Self.gwo.FPDFFile);
                SBPDFCore.__Global.AddNameObjectToDictionary(EncodingDict, "Type", "Encoding");
                Diff = new TElPDFArray(Self.gwo.FPDFFile);
                Diff.Render = true;
                EncodingDict.Add(SBUtils.__Global.BytesOfString("Differences"), Diff);
                EncodingDict.Render = true;
                Self.gwo.CreateIndirectObject(EncodingDict, ref NewObjNum, ref NewGenNum3);

                ItemDict = new TElPDFDictionary(Self.gwo.FPDFFile);
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "Subtype", "Type1");
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "Name", "Helv");
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "BaseFont", "Helvetica");
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "Type", "Font");
                ItemDict.Add(SBUtils.__Global.BytesOfString("Encoding"), Self.gwo.CreateReference(NewObjNum, NewGenNum3));
                ItemDict.Render = true;
                Self.gwo.CreateIndirectObject(ItemDict, ref NewObjNum2, ref NewGenNum);

                ItemDict = new TElPDFDictionary(Self.gwo.FPDFFile);
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "Subtype", "Type1");
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "Name", "ZaDb");
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "BaseFont", "ZapfDingbats");
                SBPDFCore.__Global.AddNameObjectToDictionary(ItemDict, "Type", "Font");
                ItemDict.Render = true;
                Self.gwo.CreateIndirectObject(ItemDict, ref NewObjNum3, ref NewGenNum2);

                // EncodingDict is reused here as the DR dictionary itself, holding a Font
                // subdictionary and an Encoding subdictionary.
                EncodingDict = new TElPDFDictionary(Self.gwo.FPDFFile);
                ItemDict = new TElPDFDictionary(Self.gwo.FPDFFile);
                SBPDFCore.__Global.AddReferenceToDictionary(ItemDict, "Helv", Self.gwo.CreateReference(NewObjNum2, NewGenNum));
                SBPDFCore.__Global.AddReferenceToDictionary(ItemDict, "ZaDb", Self.gwo.CreateReference(NewObjNum3, NewGenNum2));
                ItemDict.Render = true;
                EncodingDict.Add(SBUtils.__Global.BytesOfString("Font"), ItemDict);
                ItemDict = new TElPDFDictionary(Self.gwo.FPDFFile);
                SBPDFCore.__Global.AddReferenceToDictionary(ItemDict, "PDFDocEncoding", Self.gwo.CreateReference(NewObjNum, NewGenNum3));
                ItemDict.Render = true;
                EncodingDict.Add(SBUtils.__Global.BytesOfString("Encoding"), ItemDict);
                EncodingDict.Render = true;
                (Self.AcroForm as TElPDFDictionary).Add(SBUtils.__Global.BytesOfString("DR"), EncodingDict);
            }
        }

        /// <summary>
        /// For a page whose Annots entry references an indirect array, gives every other page that
        /// references the same array its own copy. Later changes to that array then no longer reach
        /// those pages. It returns without changes if P is not indirect, has no Annots, or Annots
        /// is not a reference to an array.
        /// </summary>
        private static void gwf(ref aec Self, TElPDFObject P) {
            TElPDFObject Pg, AnnA, v1, v2;
            TElPDFArray Av;
            int NewObjNum = 0;
            int NewGenNum = 0;
            if (!(P is TElPDFIndirect)) {
                return;
            }

            v1 = ((P as TElPDFIndirect).Obj as TElPDFDictionary).GetItemByName("Annots");
            if (v1 == null) {
                return;
            }

            if (!(v1 is TElPDFRef)) {
                return;
            }

            v1 = (v1 as TElPDFRef).Obj;
            if (v1 != null && (v1 as TElPDFIndirect).Obj is TElPDFArray) {
                Av = ((v1 as TElPDFIndirect).Obj as TElPDFArray);
            } else {
                return;
            }

            int i;
            // The bound-then-increment do/while visits indexes 0 to Count-1 and skips the body
            // when the count is zero; the inner loop over Av works the same way.
            int PageBound = Self.gwo.PageInfoCount - 1;
            i = 0;
            if (i <= PageBound) {
                PageBound++;
                do {
                    Pg = Self.gwo[i].FPageObj;
                    Pg = Pg.Parent;
                    // The page equal to Self.Page keeps the original shared array.
                    if (Pg == Self.Page) {
                    } else if (Pg is TElPDFIndirect) {
                        v2 = ((Pg as TElPDFIndirect).Obj as TElPDFDictionary).GetItemByName("Annots");
                        if (v2 != null && v2 is TElPDFRef && (v2 as TElPDFRef).Obj == v1) {
                            AnnA = new TElPDFArray(Self.gwo.FPDFFile);
                            int AnnotBound = (int)(Av.Count - 1L);
                            int j;
                            j = 0;
                            if (j <= AnnotBound) {
                                AnnotBound++;
                                do {
                                    // Only reference entries are copied, as new references with
                                    // the same obj/gen numbers; direct objects in the shared array
                                    // do not appear in the copy.
                                    if (Av[j] is TElPDFRef) {
                                        (AnnA as TElPDFArray).Add(Self.gwo.CreateReference((Av[j] as TElPDFRef).ObjNumber, (Av[j] as TElPDFRef).GenNumber));
                                    }
                                    j++;
                                } while (j != AnnotBound);
                            }
                            (AnnA as TElPDFArray).Render = true;
                            // The copy becomes an indirect object, and XrefAdd marks the modified
                            // page, so both can be written in an incremental save.
                            Self.gwo.CreateIndirectObject(AnnA, ref NewObjNum, ref NewGenNum);
                            ((Pg as TElPDFIndirect).Obj as TElPDFDictionary).SetItemByName("Annots", Self.gwo.CreateReference(NewObjNum, NewGenNum));
                            (Pg as TElPDFIndirect).XrefAdd();
                        }
                    }
                    i++;
                } while (i != PageBound);
            }
        }

        /// <summary>
        /// Returns true when FieldObj appears among the entries of FieldsObj, with references
        /// resolved to their objects. If no entry matches directly, the dictionaries found are
        /// passed to ExpandFields and the resulting list is searched as well. A non-array FieldsObj
        /// gives false. An unresolvable reference becomes null, so a null FieldObj matches it.
        /// </summary>
        private static bool gwg(ref aec Self, TElPDFObject FieldsObj, TElPDFObject FieldObj) {
            SBLists.ArrayList dummy;
            TElPDFArray Fields;
            TElPDFObject O;
            int i;
            bool result = false;
            if (!(FieldsObj is TElPDFArray)) {
                return result; 
            }
            dummy = new SBLists.ArrayList();
            try {
                Fields = (FieldsObj as TElPDFArray);

                int dummy2 = (int)(Fields.Count - 1L);
                i = 0;
                if (i <= dummy2) {
                    dummy2++;
                    do {
                        O = Fields[i];
                        if (O is TElPDFRef) {
                            if ((O as TElPDFRef).Obj != null) {
                                O = (O as TElPDFRef).Obj.Obj;
                            } else {
                                O = null;
                            }
                        }
                        if (O == FieldObj) {
                            result = true;
                            return result;
                        }
                        if (O is TElPDFDictionary) {
                            dummy.Add(O);
                        }
                        i++;
                    } while (i != dummy2);
                }

                Self.gwo.ExpandFields(dummy);
                dummy2 = dummy.Count - 1;
                i = 0;
                if (i <= dummy2) {
                    dummy2++;
                    do {
                        O = dummy[i] as TElPDFObject;
                        if (O == FieldObj) {
                            result = true;
                            return result;
                        }
                        i++;
                    } while (i != dummy2);
                }
            } finally {
                // Runs on early returns too, so the temporary list is always freed.
                object dummy3 = dummy;
                SBUtils.__Global.FreeAndNil(ref dummy3);
                dummy = (SBLists.ArrayList)dummy3;
            }
            return result; 
        }

        private struct adz {
            public TElPDFDocument gwl;
            public SBLists.ArrayList Processed;
            public TElPDFDictionary Dictionary;
        }

        private struct aea {
            public TElPDFDocument gwm;
            public bool IncludeStrings;
            public bool IncludeStreams;
        }

        private struct aeb {
            public TElPDFDocument gwn;
            public SBLists.ArrayList Removed;
            public SBLists.ArrayList Processed;
            public bool Changed;
        }

        /// <summary>
        /// Writes a specific segment in the stream.
        /// </summary>
        /// <param name="Stream">The stream to write the segment into.</param>
        /// <param name="Offset">Offset from the beginning of the stream to write the segment from.</param>
        /// <param name="Buffer">The segment data.</param>
        /// <param name="StartIndex">Start offset of the segment data in the buffer.</param>
        /// <param name="Size">Length of the segment.</param>
        public void gwh(Stream Stream, long Offset, byte[] Buffer, int StartIndex, int Size) {
            // The original position is restored after the write, so a caller writing sequentially
            // continues where it was. The stream must support seeking.
            long p;
            p = Stream.Position;
            Stream.Position = Offset;
            Stream.Write(Buffer, StartIndex, Size);
            Stream.Position = p;
        }

        /// <summary>
        /// Hashes Count bytes starting from the StartOffset of input stream and updates a Handler with the hashed information.
        /// </summary>
        /// <param name="Handler">Security Handler to be updated with hashing operation.</param>
        /// <param name="StartOffset">Start offset to read data for hashing.</param>
        /// <param name="Count">Total number of bytes to hash.</param>
        public void gwi(TElPDFSecurityHandler Handler, int StartOffset, int Count) {
            // Reads FStream in chunks of at most 8 KB and passes each to HashBlock. For example,
            // Count = 20000 gives reads of 8192, 8192 and 3616 bytes. If the stream ends early, a
            // zero-length block is hashed and the loop stops with the remaining bytes unhashed.
            byte[] Buffer = null;
            SBUtils.__Global.SetLength(ref Buffer, 8 * 1024);
            try {
                FStream.Position = StartOffset;
                while (Count > 0) {
                    int ToRead = (int)SBUtils.__Global.Min(Count, SBUtils.__Global.Length(Buffer));
                    int ReadCount = FStream.Read(Buffer, 0, ToRead);
                    Handler.HashBlock(Buffer, 0, ReadCount);
                    Count -= ReadCount;
                    if (ReadCount == 0) break;
                }
            } finally {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }
        }

        /// <summary>
        /// Re-reads document information after a reload and rebinds each signature entry to the
        /// object with the same obj/gen numbers in the reloaded file.
        /// </summary>
        public void gwj() {
            TElPDFDocument Self = this;
            TElPDFObject O;
            TElPDFRef Ref;
            // The used signature names are kept across ExtractFileInformation and restored after
            // it, so names recorded before the reload stay in place. The restore is skipped if
            // extraction throws.
            string backup_UsedSignatureNames = FUsedSignatureNames.Text;
            try {
                ExtractFileInformation();
                FUsedSignatureNames.Text = backup_UsedSignatureNames;
            } finally {
                SBUtils.__Global.ReleaseString(ref backup_UsedSignatureNames);
            }

            int i;
            int Bound = FSignatureEntries.Count - 1;
            i = 0;
            if (i <= Bound) {
                Bound++;
                do {
                    // Entries with no object, or whose object's parent is not indirect, keep their
                    // current object.
                    if ((FSignatureEntries[i] as TElPDFSignature).FObject != null) {
                        O = (FSignatureEntries[i] as TElPDFSignature).FObject;
                        if (O.Parent is TElPDFIndirect) {
                            Ref = Self.PDFFile.FindObj((O.Parent as TElPDFIndirect).ObjNumber, (O.Parent as TElPDFIndirect).GenNumber);
                            // A signature object whose numbers are no longer found in the reloaded
                            // file aborts the rebinding with an error.
                            if (Ref == null) {
                                throw new EElPDFSignatureError(721179, "Failed to reload a signature");
                            }
                            (FSignatureEntries[i] as TElPDFSignature).FObject = Ref.Obj.Obj;
                        }
                    }
                    i++;
                } while (i != Bound);
            }
        }

        /// <summary>
        /// FTempStream is rewound first, then FPDFFile is optionally saved, cleared and loaded
        /// again. Append-changes assembly makes later saves add to the loaded content instead of
        /// rewriting it.
        /// </summary>
        public void gwk(bool SavePDFFile = true, bool SignEncrypted = false) {
            FTempStream.Position = 0;
            if (SavePDFFile) {
                FPDFFile.Save();
            }
            FPDFFile.Clear(false);
            FPDFFile.Load();
            FPDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
            // For an encrypted file, gwj runs only in the SignEncrypted branch, after the strings
            // and streams have been decrypted. Without SignEncrypted it does not run at all.
            if (!FPDFFile.Encrypted) {
                gwj();
            }

            // Decrypts all strings and streams and records the root object count. It then rebinds
            // the signatures and enumerates again with EncryptCallback, so the content is
            // encrypted when it is next written.
            if (SignEncrypted) {
                ExtractSecurityInformation(false);
                FPDFFile.OnDecryptStream += new TSBPDFCallbackFunc(DecryptCallback);
                EnumerateStringsAndStreams(new TSBPDFCallbackFunc(DecryptCallback), true, false, 0, false, null, true);
                FPDFFile.OnDecryptStream += new TSBPDFCallbackFunc(DecryptCallback);
                FDecryptedObjectsCount = (int)DocumentRoot.Count;
                gwj();
                EnumerateStringsAndStreams(new TSBPDFCallbackFunc(EncryptCallback), true, false, 0, false, null, false);
            }
        }

        #endregion
    }
}
