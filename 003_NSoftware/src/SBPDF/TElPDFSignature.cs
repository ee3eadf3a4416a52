/*
 * Represents one signature of a PDF document: its descriptive fields, the byte ranges it covers,
 * its signature reference entries and the security handler that does the cryptography. Validation
 * hashes each byte range through the handler, compares the result with the stored signature and,
 * for signature type 2, can also check each reference entry's digest. Coverage checks require
 * exactly two byte ranges that sit directly around the contents string. Update and Timestamp ask
 * the handler for a new signature value, check that it fits into the existing contents space, and
 * set a flag on the owner document that blocks any later update or timestamp on that document. The
 * handler must be assigned and the owner opened before these operations run.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

using SBUtils;
using SBConstants;
using SBTypes;
using SBStrUtils;

namespace SBPDF
{
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElPDFSignature : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Document this signature belongs to; coverage and update checks need it to be non-null
        /// and opened.
        /// </summary>
        protected internal TElPDFDocument FOwner;
        protected internal string FAuthorName;
        protected internal SBCustomCertStorage.TElMemoryCertStorage FCertStorage;
        protected internal string FContactInfo;
        protected internal string FLocation;
        protected internal string FReason;
        protected internal string FSignatureName;
        protected internal string FFullSignatureName;
        protected internal short FSignatureType;
        protected internal DateTime FSigningTime;
        /// <summary>
        /// Owned list of TElPDFSigRefEntry objects; the entries are freed when removed, cleared or
        /// destroyed.
        /// </summary>
        protected internal SBLists.ArrayList FSigRefEntries;
        protected internal bool FValid;
        /// <summary>
        /// Security handler that hashes and checks the signature; assigning it through SetHandler
        /// also points the handler's document at FOwner.
        /// </summary>
        protected internal TElPDFSecurityHandler FHandler;
        /// <summary>
        /// Owned list of TElPDFByteRange objects giving the file regions that are hashed; the
        /// coverage checks expect exactly two.
        /// </summary>
        protected internal SBLists.ArrayList FByteRanges;
        protected internal bool FCalculated;
        protected internal SBPDFCore.TElPDFObject FObject;
        /// <summary>
        /// Created in the constructor and freed in Destroy; its FPagesToPlaceOn flags back the Page
        /// property.
        /// </summary>
        protected internal TElPDFSignatureWidgetProps FWidgetProps;
        /// <summary>
        /// Signature contents string; its OrigOffset and Size mark the gap between the two byte
        /// ranges, and its BinaryValue length caps the size of a new signature value.
        /// </summary>
        protected internal SBPDFCore.TElPDFString FContentsObj;
        protected internal SBPDFCore.TElPDFArray FByteRangeObj;
        protected internal bool FInvisible;
        protected internal short FAllowedChanges;
        protected internal bool FPreserveFieldInfo;
        protected internal bool FUseHexEncoding;
        protected internal bool FDisableDocMDPTransformDigestValue;
        protected internal bool FDisableFieldMDPTransformDigestValue;
        protected internal short FMDPHashAlgorithm;
        /// <summary>
        /// New signature value stored by Update or Timestamp; it stays empty until one of them
        /// succeeds.
        /// </summary>
        protected internal byte[] FUpdatedSigValue;
        protected internal int FExtraSpace;
        protected internal bool FEmptyField;
        protected internal bool FExplicitElementSignature;
        protected internal SBPDFCore.TElPDFObject FExplicitElement;
        protected internal byte[] FCustomData;
        protected internal SBPDFCore.TPDFStringEncoding FCustomDataEncoding;
        protected internal int FOptions;
        protected internal short FLockAction;
        protected internal SBStringList.TElStringList FLockFields;
        protected internal short FLockAllowedChanges;
        protected internal TElPDFBuildProperties FBuildProperties;
        /// <summary>
        /// Returns the index of the first page flagged in the widget's FPagesToPlaceOn, or -1 when
        /// no page is flagged or the array is null. For example, flags [false, true, true] give 1.
        /// </summary>
        protected internal int GetPage()
        {
            int result;
            bool[] dataWithBounds = FWidgetProps.FPagesToPlaceOn;
            int upperBound0 = dataWithBounds != null ? dataWithBounds.Length : 0;
            int high = upperBound0 - 1;
            int i = 0;
            if (i <= high)
            {
                high++;
                do
                {
                    if (FWidgetProps.FPagesToPlaceOn[i])
                    {
                        result = i;
                        return result;
                    }
                    i = i + 1;
                } while (i != high);
            }

            result = -1;
            return result;
        }

        /// <summary>
        /// Range-checked read of a reference entry; any index outside 0..Count-1 raises EElPDFError
        /// instead of failing inside the list.
        /// </summary>
        protected internal TElPDFSigRefEntry GetSigRefEntries(int Index)
        {
            TElPDFSigRefEntry result;
            if (Index >= 0 && Index < FSigRefEntries.Count)
                result = FSigRefEntries[Index] as TElPDFSigRefEntry;
            else
                throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);

            return result;
        }

        protected internal int GetSigRefEntryCount()
        {
            int result;
            result = FSigRefEntries.Count;
            return result;
        }

        /// <summary>
        /// Range-checked read of a byte range, raising EElPDFError for an index outside 0..Count-1.
        /// </summary>
        protected internal TElPDFByteRange GetByteRanges(int Index)
        {
            TElPDFByteRange result;
            if (Index >= 0 && Index < FByteRanges.Count)
                result = FByteRanges[Index] as TElPDFByteRange;
            else
                throw new SBPDFCore.EElPDFError(720899, "Index out of bounds ({0})", Index);

            return result;
        }

        protected internal int GetByteRangeCount()
        {
            int result;
            result = FByteRanges.Count;
            return result;
        }

        /// <summary>
        /// Creates a range owned by this signature and returns its list index. No check is made on
        /// the offset or count.
        /// </summary>
        protected internal int AddByteRange(int StartOffset, int Count)
        {
            int result;
            TElPDFByteRange BR = new TElPDFByteRange();
            BR.StartOffset = StartOffset;
            BR.Count = Count;
            result = FByteRanges.Add(BR);
            return result;
        }

        /// <summary>
        /// Frees the range object before removing it, so a caller must not hold on to it. The index
        /// is checked only by the list itself.
        /// </summary>
        protected internal void RemoveByteRange(int Index)
        {
            (FByteRanges[Index] as TElPDFByteRange).Free();
            FByteRanges.RemoveAt(Index);
        }

        /// <summary>
        /// Frees every range before emptying the list; the list object itself stays usable.
        /// </summary>
        protected internal void ClearByteRanges()
        {
            int i;
            int high = FByteRanges.Count - 1;
            i = 0;
            if (i <= high)
            {
                high++;
                do
                {
                    (FByteRanges[i] as TElPDFByteRange).Free();
                    FByteRanges[i] = null;
                    i = i + 1;
                } while (i != high);
            }

            FByteRanges.Clear();
        }

        /// <summary>
        /// Read-only indexer exposed under the name ByteRanges; it uses the same bounds check as
        /// GetByteRanges.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("ByteRanges")]
        protected internal TElPDFByteRange this[int Index]
        {
            get
            {
                TElPDFSignature _ = this;
                return _.GetByteRanges(Index);
            }

        }

        protected internal int ByteRangeCount
        {
            get
            {
                TElPDFSignature _ = this;
                return _.GetByteRangeCount();
            }

        }


        /// <summary>
        /// Moves the placement to page Value by clearing the first flagged page and flagging the
        /// new one. Only the first flagged page is cleared, so other flags stay set. A negative
        /// Value just clears, so a later GetPage gives -1 unless another flag is set. Example:
        /// flags [false, true, false] with Value 2 give [false, false, true].
        /// </summary>
        protected internal void SetPage(int Value)
        {
            TElPDFSignature _ = this;
            int Page = _.GetPage();
            if (Value != Page)
            {
                if (Page >= 0)
                    FWidgetProps[Page] = false;
                if (Value >= 0)
                    FWidgetProps[Value] = true;
            }

        }

        /// <summary>
        /// Binds the handler to the owner document so that hashing and EOF searches read the
        /// owner's stream.
        /// </summary>
        protected internal void SetHandler(TElPDFSecurityHandler Value)
        {
            FHandler = Value;
            if (Value != null)
                Value.FDocument = FOwner;
        }

        /// <summary>
        /// Returns the number of bytes the signature covers from the start of the file: the first
        /// range's count, plus the contents size, plus the second range's count. Example: a first
        /// range of 0 and 1000, contents at 1000 with size 8194, and a second range starting at
        /// 9194 with count 500 give 9694.
        /// </summary>
        protected internal long GetCoverageEndsAt()
        {
            if (FOwner == null)
                throw new EElPDFSignatureError(720966, "Document not found");
            else if (!FOwner.Opened)
                throw new EElPDFSignatureError(720967, "Document is not opened");
            else if (FHandler == null)
                throw new EElPDFSignatureError(721156, "No security handler available");
            else if (FContentsObj == null)
                throw new EElPDFSignatureError(721163, "Invalid signature contents");
            else if (FByteRanges.Count != 2)
                throw new EElPDFSignatureError(721164, "Invalid signature byte range");
            TElPDFByteRange sigRange;
            long sigOffset = FContentsObj.OrigOffset;
            sigRange = FByteRanges[0] as TElPDFByteRange;
            // The first range must start at offset 0 and end exactly where the contents string
            // begins.
            if (sigRange.StartOffset != 0 || sigRange.StartOffset + sigRange.Count != sigOffset)
                throw new EElPDFSignatureError(721165, "Byte range does not cover the entire document");
            sigRange = FByteRanges[1] as TElPDFByteRange;
            // The second range must start right after the contents string. A second range that
            // ends before the end of the stream is accepted only if the EOF offset found from its
            // end falls inside it.
            if (sigRange.StartOffset != sigOffset + FContentsObj.Size)
                throw new EElPDFSignatureError(721165, "Byte range does not cover the entire document");
            else if (sigRange.StartOffset + sigRange.Count < FOwner.PDFFile.Stream.Length)
            {
                // The EOF search moves the shared document stream, so the position is restored in
                // the finally block even if the search throws.
                long savedPosition = FHandler.Document.FStream.Position;
                try
                {
                    sigOffset = FHandler.Document.PDFFile.SearchForEOFOffset(FHandler.Document.FStream, sigRange.StartOffset + sigRange.Count, 0);
                }
                finally
                {
                    FHandler.Document.FStream.Position = savedPosition;
                }
                if (sigOffset < sigRange.StartOffset || sigOffset > sigRange.StartOffset + sigRange.Count)
                    throw new EElPDFSignatureError(721165, "Byte range does not cover the entire document");
            }

            long ret = (FByteRanges[0] as TElPDFByteRange).Count + FContentsObj.Size + (FByteRanges[1] as TElPDFByteRange).Count;
            return ret;
        }

        /// <summary>
        /// Creates an empty reference entry, appends it and returns it; the signature keeps
        /// ownership.
        /// </summary>
        protected internal TElPDFSigRefEntry AddEntry()
        {
            TElPDFSigRefEntry result;
            result = new TElPDFSigRefEntry();
            FSigRefEntries.Add(result);
            return result;
        }

        /// <summary>
        /// Removes and frees the entry. The caller's reference is not set to null, because only the
        /// local parameter is reset.
        /// </summary>
        protected internal void DeleteEntry(TElPDFSigRefEntry Value)
        {
            FSigRefEntries.Remove(Value);
            object tmpSendDeleteTo0 = Value;
            SBUtils.__Global.FreeAndNil(ref tmpSendDeleteTo0);
            Value = (TElPDFSigRefEntry)tmpSendDeleteTo0;
        }

        /// <summary>
        /// Frees each reference entry, then empties the list.
        /// </summary>
        protected internal void ClearSigRefEntries()
        {
            int i;
            int high = FSigRefEntries.Count - 1;
            i = 0;
            if (i <= high)
            {
                high++;
                do
                {
                    (FSigRefEntries[i] as TElPDFSigRefEntry).Free();
                    FSigRefEntries[i] = null;
                    i = i + 1;
                } while (i != high);
            }

            FSigRefEntries.Clear();
        }

        /// <summary>
        /// Accessor for SigRefEntries that delegates to the range-checked GetSigRefEntries.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected internal TElPDFSigRefEntry get_SigRefEntries(int Index)
        {
            TElPDFSigRefEntry result;
            TElPDFSignature _ = this;
            result = _.GetSigRefEntries(Index);
            return result;
        }

        protected internal int SigRefEntryCount
        {
            get
            {
                TElPDFSignature _ = this;
                return _.GetSigRefEntryCount();
            }

        }

        /// <summary>
        /// Sets defaults: empty strings, signature type 1, MDP hash algorithm 1, lock allowed
        /// changes 3 and lock action 255. It creates empty owned lists, the widget properties and
        /// the build properties, and flags page 0 for placement when the widget has any page slots.
        /// </summary>
        public TElPDFSignature(TElPDFDocument Owner) : base()
        {
            FOwner = Owner;
            FAuthorName = SBStrUtils.__Global.EmptyString;
            FContactInfo = SBStrUtils.__Global.EmptyString;
            FLocation = SBStrUtils.__Global.EmptyString;
            FReason = SBStrUtils.__Global.EmptyString;
            FSignatureName = SBStrUtils.__Global.EmptyString;
            FHandler = null;
            FCertStorage = null;
            FSignatureType = 1;
            FSigningTime = SBUtils.__Global.EmptyDateTime();
            FSigRefEntries = new SBLists.ArrayList();
            FByteRanges = new SBLists.ArrayList();
            FValid = false;
            FCalculated = false;
            FObject = null;
            FWidgetProps = new TElPDFSignatureWidgetProps(this);
            bool[] dataWithBounds0 = FWidgetProps.FPagesToPlaceOn;
            int upperBound0 = dataWithBounds0 != null ? dataWithBounds0.Length : 0;
                if (upperBound0 > 0)
                FWidgetProps.FPagesToPlaceOn[0] = true;
            FContentsObj = null;
            FByteRangeObj = null;
            FInvisible = false;
            FPreserveFieldInfo = false;
            FUseHexEncoding = false;
            FMDPHashAlgorithm = 1;
            FDisableDocMDPTransformDigestValue = false;
            FDisableFieldMDPTransformDigestValue = false;
            FExtraSpace = 0;
            FEmptyField = false;
            FExplicitElementSignature = false;
            FExplicitElement = null;
            SBUtils.__Global.SetLength(ref FUpdatedSigValue, 0);
            SBUtils.__Global.SetLength(ref FCustomData, 0);
            FAllowedChanges = 0;
            FLockAllowedChanges = 3;
            FOptions = 0;
            FLockAction = 255;
            FLockFields = new SBStringList.TElStringList();
            FBuildProperties = new TElPDFBuildProperties();
            FCustomDataEncoding = SBPDFCore.TPDFStringEncoding.seHexadecimal;
        }

        /// <summary>
        /// Clears the owned lists, which frees their items, before freeing the lists. It then
        /// releases the strings and arrays and drops the references to the document, handler and
        /// PDF objects before the base destruction.
        /// </summary>
        public override void Destroy()
        {
            TElPDFSignature _ = this;
            _.ClearSigRefEntries();
            object tmpSend0 = FSigRefEntries;
            SBUtils.__Global.FreeAndNil(ref tmpSend0);
            FSigRefEntries = (SBLists.ArrayList)tmpSend0;
            _.ClearByteRanges();
            tmpSend0 = FByteRanges;
            SBUtils.__Global.FreeAndNil(ref tmpSend0);
            FByteRanges = (SBLists.ArrayList)tmpSend0;
            tmpSend0 = FWidgetProps;
            SBUtils.__Global.FreeAndNil(ref tmpSend0);
            FWidgetProps = (TElPDFSignatureWidgetProps)tmpSend0;
            tmpSend0 = FLockFields;
            SBUtils.__Global.FreeAndNil(ref tmpSend0);
            FLockFields = (SBStringList.TElStringList)tmpSend0;
            tmpSend0 = FBuildProperties;
            SBUtils.__Global.FreeAndNil(ref tmpSend0);
            FBuildProperties = (TElPDFBuildProperties)tmpSend0;
            SBUtils.__Global.ReleaseString(ref FAuthorName);
            SBUtils.__Global.ReleaseString(ref FContactInfo);
            SBUtils.__Global.ReleaseString(ref FLocation);
            SBUtils.__Global.ReleaseString(ref FReason);
            SBUtils.__Global.ReleaseString(ref FSignatureName);
            SBUtils.__Global.ReleaseArray(ref FUpdatedSigValue);
            SBUtils.__Global.ReleaseArray(ref FCustomData);
            FHandler = null;
            FOwner = null;
            FContentsObj = null;
            FByteRangeObj = null;
            FExplicitElement = null;
            base.Destroy();
        }

        /// <summary>
        /// Validates in MDP liberal mode, which skips the per-entry digest comparison for type 2
        /// signatures.
        /// </summary>
        public bool Validate()
        {
            bool result;
            TElPDFSignature _ = this;
            result = _.Validate(true);
            return result;
        }

        /// <summary>
        /// Returns false without hashing for any signature type other than 1, 2 or 3, and throws
        /// when no handler is set. Otherwise it hashes every byte range in list order through the
        /// handler and lets the handler check the hash. A type 2 signature that passes must have at
        /// least one reference entry and a document that supports MDP. When MDPLiberalMode is
        /// false, each entry's digest is also recomputed and compared.
        /// </summary>
        public bool Validate(bool MDPLiberalMode)
        {
            TElPDFSignature _ = this;
            byte[] ValueOut = SBUtils.__Global.EmptyArray();
            long Pos;
            int DigestSize;
            int upperBound0;
            int I;
            bool result = false;
            try
            {
                if (FHandler != null)
                {
                    if (((_.SignatureType == 1) || (_.SignatureType == 2) || (_.SignatureType == 3)))
                    {
                        if ((FHandler.FDocument == null) || (FHandler.FDocument.FStream == null))
                            throw new EElPDFSignatureError(720966, "Document not available");
                        // Hashing moves the shared document stream; the saved position is restored
                        // in the finally block.
                        Pos = FHandler.FDocument.FStream.Position;
                        try
                        {
                            FHandler.InitializeVerifying(FOwner.FPDFFile);
                            FHandler.BeginHashCalculation();
                            upperBound0 = _.ByteRangeCount - 1;
                            I = 0;
                            if (I <= upperBound0)
                            {
                                upperBound0++;
                                do
                                {
                                    // Hashes this range's bytes through the handler; the order of
                                    // the ranges decides the order in which the bytes reach the
                                    // digest.
                                    guy(FHandler.FDocument.FStream, _[I].StartOffset, _[I].Count);
                                    I = I + 1;
                                } while (I != upperBound0);
                            }

                            ValueOut = FHandler.EndHashCalculation();
                        }
                        finally
                        {
                            FHandler.FDocument.FStream.Position = Pos;
                        }

                        result = FHandler.ValidateHash(ValueOut, 0, ValueOut != null ? ValueOut.Length : 0);
                        if (_.SignatureType == 2 && result)
                        {
                            if (_.SigRefEntryCount == 0)
                                throw new EElPDFSignatureError(721161, "Invalid signature reference");
                            else if (!FHandler.FDocument.DocumentSupportsMDP())
                                throw new EElPDFDocumentError(720968, "Unsupported document format");
                            if (!MDPLiberalMode)
                            {
                                upperBound0 = _.SigRefEntryCount - 1;
                                I = 0;
                                if (I <= upperBound0)
                                {
                                    upperBound0++;
                                    do
                                    {
                                        // Recomputes the referenced object's hash. The stored
                                        // digest must be 16 bytes for method 1 or 20 bytes for
                                        // method 2; any other method, or a missing or wrong-length
                                        // digest, throws.
                                        ValueOut = FHandler.CalculateObjectHash(this, _.get_SigRefEntries(I));
                                        if (_.get_SigRefEntries(I).DigestMethod == 1)
                                            DigestSize = 16;
                                        else if (_.get_SigRefEntries(I).DigestMethod == 2)
                                            DigestSize = 20;
                                        else
                                            throw new EElPDFSignatureError(721158, "Unsupported digest algorithm");
                                        if (_.get_SigRefEntries(I).FDigestValue == null || _.get_SigRefEntries(I).FDigestValue.Length != DigestSize)
                                            throw new EElPDFSignatureError(721160, "Invalid digest");
                                        // Combined with AND, so a single mismatch makes the whole
                                        // result false while the loop still checks the remaining
                                        // entries.
                                        result = result && SBUtils.__Global.CompareMem(ValueOut, _.get_SigRefEntries(I).FDigestValue);
                                        I = I + 1;
                                    } while (I != upperBound0);
                                }
                            }
                        }

                    }

                }
                else
                {
                    throw new EElPDFSignatureError(721156, "No security handler available");
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref ValueOut);
            }

            return result;
        }

        /// <summary>
        /// Checks the coverage first, so a signature that does not cover the file throws before
        /// anything is written. It then copies the covered part of the owner's stream into Stream,
        /// starting at the first range's offset, which the check requires to be 0.
        /// </summary>
        public void GetSignedVersion(Stream Stream)
        {
            TElPDFSignature _ = this;
            long EndsAt = _.GetCoverageEndsAt();
            SBStreams.__Global.CopyStream(FOwner.FStream, Stream, (FByteRanges[0] as TElPDFByteRange).StartOffset, EndsAt, true);
        }

        /// <summary>
        /// Gives the same kind of coverage answer as GetCoverageEndsAt but returns false instead of
        /// throwing when the ranges do not fit. It throws only when the document is missing or not
        /// opened.
        /// </summary>
        public bool IsDocumentSigned()
        {
            TElPDFSignature _ = this;
            TElPDFByteRange R;
            long Pos;
            long SavedPos;
            bool result = false;
            if (FOwner == null)
                throw new EElPDFSignatureError(720966, "Document not found");
            else if (!FOwner.Opened)
                throw new EElPDFSignatureError(720967, "Document is not opened");
            else if (FContentsObj == null || FByteRanges.Count != 2)
            {
                return result;
            }

            R = FByteRanges[0] as TElPDFByteRange;
            if (R.StartOffset != 0)
            {
                return result;
            }

            // For types 1 and 2 the ranges must enclose the contents string exactly. Other types
            // only need the first range to end before the second range starts.
            if (_.SignatureType == 1 || _.SignatureType == 2)
            {
                Pos = FContentsObj.OrigOffset;
                if (R.StartOffset + R.Count != Pos)
                    return result;
                R = FByteRanges[1] as TElPDFByteRange;
                if (R.StartOffset != Pos + FContentsObj.Size)
                    return result;
            }
            else
            {
                if (R.StartOffset + R.Count >= (FByteRanges[1] as TElPDFByteRange).StartOffset)
                    return result;
                R = FByteRanges[1] as TElPDFByteRange;
            }

            // When the second range stops short of the end of the stream, the EOF offset found
            // from its end must fall inside the range; otherwise later data is treated as
            // unsigned. The stream position is saved and restored around the search.
            if (R.StartOffset + R.Count < FOwner.PDFFile.Stream.Length)
            {
                SavedPos = FHandler.Document.FStream.Position;
                try
                {
                    Pos = FHandler.Document.PDFFile.SearchForEOFOffset(FHandler.Document.FStream, R.StartOffset + R.Count, 0);
                }
                finally
                {
                    FHandler.Document.FStream.Position = SavedPos;
                }

                if (Pos < R.StartOffset || Pos > R.StartOffset + R.Count)
                    return result;
            }

            result = true;
            return result;
        }

        /// <summary>
        /// Asks the handler for a new signature value and stores it only when the handler reports
        /// that it found the size. The new value must not be longer than the current contents
        /// binary value. Example: with 8192 bytes of contents, a 9000-byte value throws and nothing
        /// is stored. The owner's document-changed flag is set from the handler in every case that
        /// does not throw.
        /// </summary>
        public void Update()
        {
            if (FOwner == null)
                throw new EElPDFSignatureError(720966, "Document not found");
            else if (!FOwner.Opened)
                throw new EElPDFSignatureError(720967, "Document is not opened");
            else if (FContentsObj == null)
                throw new EElPDFSignatureError(721163, "Invalid signature contents");
            else if (FByteRanges.Count != 2)
                throw new EElPDFSignatureError(721164, "Invalid signature byte range");
            else if (FHandler == null)
                throw new EElPDFSignatureError(721156, "No security handler available");
            else if (FOwner.Encrypted && FOwner.Signed)
                throw new EElPDFSignatureError(721171, "Cannot update signature in encrypted document");
            else if (FOwner.FSignatureUpdatePerformed)
                throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
            byte[] UpdateVal;
            int SigLen;
            bool SizeDetected = false;
            bool DocumentChanged = false;
            UpdateVal = FHandler.UpdateSignature(ref SizeDetected, ref DocumentChanged);
            try
            {
                if (SizeDetected)
                {
                    SigLen = FContentsObj.BinaryValue != null ? FContentsObj.BinaryValue.Length : 0;
                    // Update Signature Value.
                    if ((UpdateVal != null ? UpdateVal.Length : 0) > SigLen)
                        throw new EElPDFSignatureError(721177, "No enough space to place the timestamp");
                    FUpdatedSigValue = SBUtils.__Global.CloneArray(UpdateVal);
                    // Set only after a value fits, so a failed size check leaves the document open
                    // to another attempt.
                    FOwner.FSignatureUpdatePerformed = true;
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref UpdateVal);
            }

            FOwner.FDocChangedBySecHandler = DocumentChanged;
        }

        /// <summary>
        /// Asks the handler for a timestamped signature value, which must fit within the existing
        /// contents length. The value is stored and the owner is marked as updated, so a later
        /// Update or Timestamp on this document throws.
        /// </summary>
        public void Timestamp()
        {
            if (FOwner == null)
                throw new EElPDFSignatureError(720966, "Document not found");
            else if (!FOwner.Opened)
                throw new EElPDFSignatureError(720967, "Document is not opened");
            else if (FContentsObj == null)
                throw new EElPDFSignatureError(721163, "Invalid signature contents");
            else if (FByteRanges.Count != 2)
                throw new EElPDFSignatureError(721164, "Invalid signature byte range");
            else if (FHandler == null)
                throw new EElPDFSignatureError(721156, "No security handler available");
            else if (FOwner.Encrypted && FOwner.Signed)
                throw new EElPDFSignatureError(721170, "Cannot timestamp encrypted document");
            else if (FOwner.FSignatureUpdatePerformed)
                throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
            byte[] UpdateVal;
            int SigLen;
            UpdateVal = FHandler.AddSignatureTimestamp();
            try
            {
                // Update Signature Value.
                SigLen = FContentsObj.BinaryValue != null ? FContentsObj.BinaryValue.Length : 0;
                if ((UpdateVal != null ? UpdateVal.Length : 0) > SigLen)
                    throw new EElPDFSignatureError(721178, "No enough space to place the timestamp");
                FUpdatedSigValue = SBUtils.__Global.CloneArray(UpdateVal);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref UpdateVal);
            }

            // Reached only when the size check passed; a thrown size error leaves the flag
            // unchanged.
            FOwner.FSignatureUpdatePerformed = true;
        }

        /// <summary>
        /// Raw setter with no range check; Validate and IsDocumentSigned branch on the values 1, 2
        /// and 3.
        /// </summary>
        public short SignatureType
        {
            get
            {
                return FSignatureType;
            }

            set
            {
                FSignatureType = value;
            }
        }

        public short AllowedChanges
        {
            get
            {
                return FAllowedChanges;
            }

            set
            {
                FAllowedChanges = value;
            }
        }

        /// <summary>
        /// The setter goes through SetHandler so that the handler's document is also bound to this
        /// signature's owner.
        /// </summary>
        public TElPDFSecurityHandler Handler
        {
            get
            {
                return FHandler;
            }

            set
            {
                TElPDFSignature _ = this;
                _.SetHandler(value);
            }
        }

        public string SignatureName
        {
            get
            {
                return FSignatureName;
            }

            set
            {
                FSignatureName = value;
            }
        }

        public string FullSignatureName
        {
            get
            {
                return FFullSignatureName;
            }

            set
            {
                FFullSignatureName = value;
            }
        }

        public string AuthorName
        {
            get
            {
                return FAuthorName;
            }

            set
            {
                FAuthorName = value;
            }
        }

        public string ContactInfo
        {
            get
            {
                return FContactInfo;
            }

            set
            {
                FContactInfo = value;
            }
        }

        public string Location
        {
            get
            {
                return FLocation;
            }

            set
            {
                FLocation = value;
            }
        }

        public string Reason
        {
            get
            {
                return FReason;
            }

            set
            {
                FReason = value;
            }
        }

        public DateTime SigningTime
        {
            get
            {
                return FSigningTime;
            }

            set
            {
                FSigningTime = value;
            }
        }

        /// <summary>
        /// Read-only; the signature owns and frees this object.
        /// </summary>
        public TElPDFSignatureWidgetProps WidgetProps
        {
            get
            {
                return FWidgetProps;
            }

        }

        public bool Invisible
        {
            get
            {
                return FInvisible;
            }

            set
            {
                FInvisible = value;
            }
        }

        /// <summary>
        /// Maps to the first flagged page in the widget properties; setting it moves a single flag
        /// as SetPage describes.
        /// </summary>
        public int Page
        {
            get
            {
                TElPDFSignature _ = this;
                return _.GetPage();
            }

            set
            {
                TElPDFSignature _ = this;
                _.SetPage(value);
            }
        }

        public bool UseHexEncoding
        {
            get
            {
                return FUseHexEncoding;
            }

            set
            {
                FUseHexEncoding = value;
            }
        }

        public short MDPHashAlgorithm
        {
            get
            {
                return FMDPHashAlgorithm;
            }

            set
            {
                FMDPHashAlgorithm = value;
            }
        }

        public bool DisableDocMDPTransformDigestValue
        {
            get
            {
                return FDisableDocMDPTransformDigestValue;
            }

            set
            {
                FDisableDocMDPTransformDigestValue = value;
            }
        }

        public bool DisableFieldMDPTransformDigestValue
        {
            get
            {
                return FDisableFieldMDPTransformDigestValue;
            }

            set
            {
                FDisableFieldMDPTransformDigestValue = value;
            }
        }

        public int ExtraSpace
        {
            get
            {
                return FExtraSpace;
            }

            set
            {
                FExtraSpace = value;
            }
        }

        public bool EmptyField
        {
            get
            {
                return FEmptyField;
            }

            set
            {
                FEmptyField = value;
            }
        }

        public bool ExplicitElementSignature
        {
            get
            {
                return FExplicitElementSignature;
            }

            set
            {
                FExplicitElementSignature = value;
            }
        }

        public SBPDFCore.TElPDFObject ExplicitElement
        {
            get
            {
                return FExplicitElement;
            }

            set
            {
                FExplicitElement = value;
            }
        }

        public byte[] CustomData
        {
            get
            {
                return FCustomData;
            }

            set
            {
                FCustomData = value;
            }
        }

        public SBPDFCore.TPDFStringEncoding CustomDataEncoding
        {
            get
            {
                return FCustomDataEncoding;
            }

            set
            {
                FCustomDataEncoding = value;
            }
        }

        public int Options
        {
            get
            {
                return FOptions;
            }

            set
            {
                FOptions = value;
            }
        }

        /// <summary>
        /// Read-only here; the shown code leaves it null after construction.
        /// </summary>
        public SBPDFCore.TElPDFObject PDFObject
        {
            get
            {
                return FObject;
            }

        }

        public short LockAction
        {
            get
            {
                return FLockAction;
            }

            set
            {
                FLockAction = value;
            }
        }

        /// <summary>
        /// Owned list returned for editing in place; it is freed in Destroy.
        /// </summary>
        public SBStringList.TElStringList LockFields
        {
            get
            {
                return FLockFields;
            }

        }

        public short LockAllowedChanges
        {
            get
            {
                return FLockAllowedChanges;
            }

            set
            {
                FLockAllowedChanges = value;
            }
        }

        public TElPDFBuildProperties BuildProperties
        {
            get
            {
                return FBuildProperties;
            }

        }

        /// <summary>
        /// Calls GetCoverageEndsAt on every read, so reading it throws whenever the coverage checks
        /// fail.
        /// </summary>
        public long CoverageEndsAt
        {
            get
            {
                TElPDFSignature _ = this;
                return _.GetCoverageEndsAt();
            }

        }

        /// <summary>
        /// Feeds Count bytes starting at StartOffset into the handler's running hash, reading 8192
        /// bytes at a time. Example: a count of 20000 is read as 8192, 8192 and 3616 bytes. The
        /// stream position is left after the last byte read.
        /// </summary>
        public void guy(Stream Stream, int StartOffset, int Count)
        {
            byte[] Buffer = null;
            int Read;
            int Cnt;
            SBUtils.__Global.SetLength(ref Buffer, 8192);
            try
            {
                Stream.Position = StartOffset;
                while (Count > 0)
                {
                    Cnt = (int)SBUtils.__Global.Min((long)Count, (long)(Buffer != null ? Buffer.Length : 0));
                    Read = Stream.Read(Buffer, 0, Cnt);
                    FHandler.HashBlock(Buffer, 0, Read);
                    Count = Count - Read;
                    // A zero-byte read means the stream ended early; the loop stops so it cannot
                    // spin, leaving the hash over fewer bytes than requested.
                    if (Read == 0)
                        break;
                }

            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Buffer);
            }

        }

    }

}
