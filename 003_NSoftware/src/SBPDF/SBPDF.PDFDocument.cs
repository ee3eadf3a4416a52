/*
 * Closes a PDF document and, when saving, writes all pending changes to the caller's stream. Close
 * chooses whether the file is rebuilt or has changes appended. It then re-encrypts decrypted
 * content and signs each pending signature in order, saving once per signature. Finally it copies
 * FTempStream into FRealStream. Most of the editing methods (signatures, empty signature fields,
 * attachments, encryption) throw once FSignatureUpdatePerformed is set, and removals are queued in
 * FRemovedSignatures or FRemovedAttachedFiles for Close to act on. Asynchronous signing is split
 * in two: the InitiateAsyncOperation overloads start it, and CompleteAsyncOperation later patches
 * the finished signature into the saved stream.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBUtils;
using SBLists;
using SBPDFCore;
using SBRDN;
using SBDC;
using SBDCSec;

namespace SBPDF
{
    public partial class TElPDFDocument : TSBControlBase
	{
        /// <summary>
        /// Returns at once unless the document is open, so a second call does nothing. With Save
        /// false, it only releases the temporary stream (when owned) and detaches the streams. With
        /// Save true and no earlier signature update, it picks the assembly type, re-encrypts as
        /// needed and signs every uncalculated signature. It then copies the temporary output into
        /// FRealStream from position zero.
        /// </summary>
        public void Close(bool Save)
        {
            int I = 0, K = 0;
            bool SignatureUpdate = false;
            bool SignatureFound = false;
            bool DocUpdated;
            bool AttachmentsChanged;
            bool FirstSignatureCalculated;
            TElPDFObject LObj;
            SBLists.ArrayList TheList = null;
            SBLists.ArrayList TheUpdatedSignatures = null;
            int TmpInt;
            object tmpObject;
            if (!FOpened)
            {
                return;
            }
            // The license check runs before any save work, so an unlicensed call fails while the
            // document is still open and untouched.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(5)))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            // Seeds the library's random generator, passing an empty array, before any signing or
            // encryption below draws on it.
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            if (Save)
            {
                // Only bit value 4 of AssemblyOptions is tested here. Other bits have no effect in
                // this method.
                if ((4 & AssemblyOptions) == 4)
                {
                    FPDFFile.SplitHybridReferenceSection = true;
                }
                // After a signature update has already been performed, the whole selection,
                // encryption and signing path is skipped. Only RefreshUpdatedSignatures runs, in
                // the else branch.
                if (!FSignatureUpdatePerformed)
                {
                    FPDFFile.OnProgress += new TSBPDFProgressEvent(HandlePDFFileProgress);
                    #region Update mode selection
                    SignatureFound = false;
                    // If any signature entry is already calculated, changes are appended, so the
                    // bytes covered by that existing signature stay as they were. Otherwise the
                    // file is reassembled. Removed signatures alone also enter this branch.
                    if (((FSignatureEntries.Count > 0) || (FRemovedSignatures.Count > 0)))
                    {
                        SignatureUpdate = false;
                        TmpInt = FSignatureEntries.Count - 1;
                        I = 0;
                        if (I <= TmpInt)
                        {
                            TmpInt += 1;
                            do
                            {
                                if ((FSignatureEntries[I] as TElPDFSignature).FCalculated)
                                {
                                    SignatureUpdate = true;
                                    break;
                                }
                                I++;
                            } while (I != TmpInt);
                        }
                        if (SignatureUpdate)
                        {
                            PDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
                        }
                        else
                        {
                            PDFFile.AssembleType = TPDFAssembleType.atReassemble;
                        }
                        // SignatureFound becomes true when at least one entry is still
                        // uncalculated, meaning there is something new to sign.
                        TmpInt = FSignatureEntries.Count - 1;
                        I = 0;
                        if (I <= TmpInt)
                        {
                            TmpInt += 1;
                            do
                            {
                                if (!(FSignatureEntries[I] as TElPDFSignature).FCalculated)
                                {
                                    SignatureFound = true;
                                    break;
                                }
                                I++;
                            } while (I != TmpInt);
                        }
                        // FSignatureEntries[0] is safe here because SignatureFound implies at
                        // least one entry. A DocMDP first signature requires a document that
                        // passes DocumentSupportsMDP, and the document is normalized before
                        // signing.
                        if (SignatureFound && ((FSignatureEntries[0] as TElPDFSignature).SignatureType == SBPDFCore.TPDFSignatureType.pstDocMDPSignatureType))
                        {
                            if (!DocumentSupportsMDP())
                            {
                                throw new EElPDFDocumentError(720968, "Unsupported document format");
                            }
                            NormalizeDocumentForMDP();
                        }
                        if ((!FSignAndEncrypt) && (FSignatureEntries.Count > 0))
                        {
                            PDFFile.AssembleType = TPDFAssembleType.atAppendChanges;
                        }
                    }
                    else
                    {
                        // With no signatures and nothing removed, the whole file is rebuilt.
                        PDFFile.AssembleType = TPDFAssembleType.atReassemble;
                        SignatureUpdate = false;
                    }
                    #endregion

                    #region Updating
                    // The returned flag records whether attachments changed. It is checked below
                    // to decide whether gwk must run in append mode.
                    AttachmentsChanged = RefreshAttachedFiles();
                    // A reassembled file has no earlier cross-reference section to chain to, so
                    // any Prev entry in the trailer is dropped. With no signatures and no
                    // removals, this Save is the only one, because the signing loop saves once per
                    // pending signature.
                    if (FPDFFile.AssembleType == TPDFAssembleType.atReassemble)
                    {
                        LObj = PDFFile.Trailer.GetItemByName("Prev");
                        if (LObj != null)
                        {
                            PDFFile.Trailer.Remove(LObj);
                        }
                        if ((FSignatureEntries.Count == 0) && (FRemovedSignatures.Count == 0))
                        {
                            PDFFile.Save();
                        }
                    }
                    DocUpdated = false;
                    if (FDecrypted)
                    {
                        TmpInt = FSignatureEntries.Count - 1;
                        I = 0;
                        if (I <= TmpInt)
                        {
                            TmpInt += 1;
                            do
                            {
                                if (!(FSignatureEntries[I] as TElPDFSignature).FCalculated)
                                {
                                    DocUpdated = true;
                                    break;
                                }
                                I++;
                            } while (I != TmpInt);
                        }
                        if ((!DocUpdated) && (FDecryptionMode == 2))
                        {
                            DocUpdated = true;
                        }
                    }
                    if (DocUpdated)
                    {
                        if (FDecryptionMode != 2)
                        {
                            throw new EElPDFDocumentError(721173, "Invalid decryption mode");
                        }
                        // Content is re-encrypted in two EnumerateStringsAndStreams passes with
                        // different flag sets. The second pass receives FDecryptedObjectsCount.
                        EnumerateStringsAndStreams(new TSBPDFCallbackFunc(EncryptCallback), true, false, 0, false, null, false);
                        EnumerateStringsAndStreams(new TSBPDFCallbackFunc(EncryptCallback), false, true, FDecryptedObjectsCount, true, null, false);
                    }
                    // The two conditions are tested independently. If attachments changed and the
                    // security handler also changed the document, gwk(true, DocUpdated) runs
                    // twice.
                    if ((FPDFFile.AssembleType == TPDFAssembleType.atAppendChanges) && AttachmentsChanged)
                    {
                        gwk(true, DocUpdated);
                    }
                    if ((FPDFFile.AssembleType == TPDFAssembleType.atAppendChanges) && FDocChangedBySecHandler)
                    {
                        gwk(true, DocUpdated);
                    }
                    FirstSignatureCalculated = (FSignatureEntries.Count > 0) && (FSignatureEntries[0] as TElPDFSignature).FCalculated;
                    if (((((FSignAndEncrypt || FDecrypted) && !DocUpdated)) || (PDFFile.PromptReassemble && !FirstSignatureCalculated)) &&
                        (PDFFile.AssembleType == TPDFAssembleType.atAppendChanges))
                    {
                        // DocUpdated can only be true here through the PromptReassemble branch. In
                        // that case DecryptCallback is detached from OnDecryptStream before
                        // reassembly.
                        if (DocUpdated)
                        {
                            PDFFile.OnDecryptStream -= new SBPDFCore.TSBPDFCallbackFunc(DecryptCallback);
                        }
                        PDFFile.AssembleType = SBPDFCore.TPDFAssembleType.atReassemble;
                        LObj = PDFFile.Trailer.GetItemByName("Prev");
                        if (LObj != null)
                        {
                            PDFFile.Trailer.Remove(LObj);
                        }
                        gwk(true, DocUpdated);
                    }
                    #endregion

                    #region Signing
                    // Deleted signatures are removed before pending ones are collected, so the
                    // loop below only sees surviving entries.
                    this.RemoveDeletedSignatures();
                    TheList = null;
                    TheUpdatedSignatures = new SBLists.ArrayList();
                    try
                    {
                        // Pending signatures are collected in their list order. They are signed in
                        // that order, each one on top of the file saved for the one before.
                        TmpInt = FSignatureEntries.Count - 1;
                        I = 0;
                        if (I <= TmpInt)
                        {
                            TmpInt += 1;
                            do
                            {
                                if (!(FSignatureEntries[I] as TElPDFSignature).FCalculated)
                                {
                                    TheUpdatedSignatures.Add(FSignatureEntries[I]);
                                }
                                I++;
                            } while (I != TmpInt);
                        }
                        TmpInt = TheUpdatedSignatures.Count - 1;
                        I = 0;
                        if (I <= TmpInt)
                        {
                            TmpInt += 1;
                            do
                            {
                                if (SignatureFound)
                                {
                                    // K holds DocumentRoot.Count before PreCalculateSignatures
                                    // runs. The same value is passed to both the decrypt and the
                                    // encrypt enumeration for this signature.
                                    K = DocumentRoot.Count;
                                    if (FSignAndEncrypt || DocUpdated)
                                    {
                                        LObj = PDFFile.Trailer.GetItemByName("Root");
                                        if (LObj != null)
                                        {
                                            // TheList is built only while it is null. It holds the
                                            // catalog, an AcroForm dictionary reached through a
                                            // reference, and a Fields array reached through a
                                            // reference. It is freed after each signature, so each
                                            // pending signature rebuilds it from the current
                                            // trailer Root.
                                            if (TheList == null)
                                            {
                                                TheList = new SBLists.ArrayList();
                                                if (((LObj is TElPDFRef) && ((LObj as TElPDFRef).Obj != null)))
                                                {
                                                    LObj = ((LObj as TElPDFRef).Obj).Obj;
                                                }
                                                TheList.Add(LObj);
                                                if (LObj is TElPDFDictionary)
                                                {
                                                    LObj = (LObj as TElPDFDictionary).GetItemByName("AcroForm");
                                                    if ((LObj is TElPDFRef) && ((LObj as TElPDFRef).Obj != null) && ((LObj as TElPDFRef).Obj).Obj is TElPDFDictionary)
                                                    {
                                                        LObj = ((LObj as TElPDFRef).Obj).Obj;
                                                        TheList.Add(LObj);
                                                    }
                                                    // A direct (unreferenced) AcroForm dictionary is
                                                    // still searched for Fields, but it is not added to
                                                    // TheList itself.
                                                    if ((LObj is TElPDFDictionary))
                                                    {
                                                        LObj = (LObj as TElPDFDictionary).GetItemByName("Fields");
                                                        if ((LObj is TElPDFRef) && (LObj as TElPDFRef).Obj != null && ((LObj as TElPDFRef).Obj.Obj is TElPDFArray))
                                                        {
                                                            TheList.Add(((LObj as TElPDFRef).Obj).Obj);
                                                        }
                                                    }
                                                }
                                            }
                                            this.EnumerateStringsAndStreams(new TSBPDFCallbackFunc(DecryptCallback), true, true, K, false, TheList, false);
                                        }
                                    }
                                    this.PreCalculateSignatures(SignatureUpdate);
                                    if (FOnBeforeSign != null)
                                    {
                                        // The event fires once per pending signature, after
                                        // precalculation and before the save that produces the
                                        // signed bytes.
                                        FOnBeforeSign(this, (TheUpdatedSignatures[I] as TElPDFSignature));
                                    }
                                    if ((FSignAndEncrypt || DocUpdated))
                                    {
                                        EnumerateStringsAndStreams(new TSBPDFCallbackFunc(EncryptCallback), true, true, K, DocUpdated, TheList, false);
                                        tmpObject = TheList;
                                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                                        TheList = (SBLists.ArrayList)tmpObject;
                                    }
                                }

                                // Each pending signature gets its own save.
                                // InsertActualSignatureInformation then writes into the file
                                // produced by that save.
                                PDFFile.Save();

                                if (SignatureFound)//Needs ThePDFFile.Save(), otherwise, ThePDFFile.ByteRange does not exist
                                {
                                    this.InsertActualSignatureInformation(SignatureUpdate);
                                }
                                (TheUpdatedSignatures[I] as TElPDFSignature).FCalculated = true;
                                // gwk(false, false) runs between consecutive signatures only. It
                                // is skipped after the last one, so a single signature never
                                // triggers it.
                                if (I < (TheUpdatedSignatures.Count - 1))
                                {
                                    gwk(false, false);
                                }
                                I++;
                            } while (I != TmpInt);
                        }

                    }
                    finally
                    {
                        // Both lists are freed even when signing throws part way through.
                        // Signatures already marked calculated keep that state.
                        tmpObject = TheList;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        TheList = (SBLists.ArrayList)tmpObject;
                        tmpObject = TheUpdatedSignatures;
                        SBUtils.__Global.FreeAndNil(ref tmpObject);
                        TheUpdatedSignatures = (SBLists.ArrayList)tmpObject;
                    }
                    #endregion
                }
                else
                {
                    // After a signature update, only the updated signatures are refreshed. The
                    // temporary stream is still copied out below.
                    this.RefreshUpdatedSignatures();
                }
                FTempStream.Position = 0;
                // Truncating first ensures that no bytes from longer earlier content remain after
                // the copy.
                FRealStream.SetLength(0);
                FRealStream.Position = 0;
                SBStreams.__Global.CopyStream(FTempStream, FRealStream, 0);
            }
            // The temporary stream is freed only when FDestroyTempStream says the document owns
            // it. Otherwise the reference is kept.
            if (FDestroyTempStream)
            {
                tmpObject = FTempStream;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                FTempStream = (Stream)tmpObject;
            }
            FRealStream = null;
            PDFFile.FOnProgress = null;
            FStream = null;
            FOpened = false;
        }

    #region Properties

    /// <summary>
    /// Exposes page information under the indexer name PageInfos. Access goes through GetPageInfo,
    /// so index checking is left to that method.
    /// </summary>
    [IndexerName("PageInfos")]
    public TElPDFPageInfo this[int Index]
    {
        get
        {
            return GetPageInfo(Index);
        }
    }

    public SBPDFCore.TElPDFArray DocumentID
    {
        get {
            return GetDocumentID();
        }
    }

    /// <summary>
    /// Reads and writes go through GetDocumentVersion and SetDocumentVersion rather than a plain
    /// field.
    /// </summary>
    public int DocumentVersion
    {
        get {
            return GetDocumentVersion();
        }
        set {
            SetDocumentVersion(value);
        }
    }

    public int EmptySignatureFieldCount
    {
        get {
            return GetEmptySignatureFieldCount();
        }
    }

    public bool Decrypted
    {
        get {
            return FDecrypted;
        }
    }

    public TElPDFSecurityHandler EncryptionHandler
    {
        get {
            return FHandler;
        }
        set {
            SetHandler(value);
        }
    }


    public bool Opened
    {
        get {
            return FOpened;
        }
    }

    public int DocumentRequirementCount
    {
        get {
            return GetDocumentRequirementCount();
        }
    }

    public int PageInfoCount
    {
        get {
            return GetPageInfoCount();
        }
    }

    public int SignatureCount
    {
        get {
            return GetSignatureEntryCount();
        }
    }

    public bool Signed
    {
        get {
            return GetSigned();
        }
    }

    public int AttachedFileCount
    {
        get {
            return GetAttachedFileCount();
        }
    }

    /// <summary>
    /// Close reads bit value 4 of this value to set SplitHybridReferenceSection on the file object.
    /// </summary>
    public int AssemblyOptions
    {
        get {
            return FAssemblyOptions;
        }
        set {
            FAssemblyOptions = value;
        }
    }

    public SBPDFCore.TElPDFArray DocumentRoot
    {
        get {
            return GetDocumentRoot();
        }
    }

    public SBPDFCore.TElPDFDictionary DocumentCatalog
    {
        get {
            return GetDocumentCatalog();
        }
    }

    public SBPDFCore.TElPDFDictionary DocumentInfoDictionary
    {
        get {
            return GetDocumentInfoDictionary();
        }
    }

    public SBPDFCore.TElPDFFile PDFFile
    {
        get {
            return FPDFFile;
        }
    }

    /// <summary>
    /// Setting goes through SetDecryptionMode. Close and the AddSignature/InsertSignature methods
    /// only allow signing a decrypted document when this value is 2.
    /// </summary>
    public short DecryptionMode
    {
        get {
            return FDecryptionMode;
        }
        set {
            SetDecryptionMode(value);
        }
    }

    public bool Adobe8Compatibility
    {
        get {
            return FAdobe8Compatibility;
        }
        set {
            FAdobe8Compatibility = value;
        }
    }

    public bool ExtractSignaturesFromPages
    {
        get
        {
            return FExtractSignaturesFromPages;
        }
        set
        {
            FExtractSignaturesFromPages = value;
        }
    }

    public string SignatureCustomDataName
    {
        get
        {
            return FSignatureCustomDataName;
        }
        set
        {
            FSignatureCustomDataName = value;
        }
    }

    public TElPDFLegalContentAttestation LegalContentAttestation
    {
        get {
            return FLegalContentAttestation;
        }
    }

    public TElPDFPublicKeyRevocationInfo DSSRevocationInfo
    {
        get {
            return FDSSRevocationInfo;
        }
    }

    public byte[] XMPMetadataContent
    {
        get {
            return GetXMPMetadataContent();
        }
        set {
            SetXMPMetadataContent(value);
        }
    }

    public bool ActivateSecurityHandlers
    {
        get {
            return FActivateSecurityHandlers;
        }
        set {
            FActivateSecurityHandlers = value;
        }
    }

    public bool OwnActivatedSecurityHandlers
    {
        get {
            return FOwnActivatedSecurityHandlers;
        }
        set {
            FOwnActivatedSecurityHandlers = value;
        }
    }

    public bool Compress
    {
        get {
            return FCompress;
        }
        set {
            FCompress = value;
        }
    }
    

    #endregion
    #region Events

    /// <summary>
    /// The event accessors combine and remove delegates on the backing fields, so several handlers
    /// can be chained. For example, FOnBeforeSign is invoked once per pending signature in Close.
    /// </summary>
    public event TSBPDFProgressEvent OnProgress
    {
        add {
            FOnProgress = (TSBPDFProgressEvent)Delegate.Combine(FOnProgress, value);
        }
        remove {
            FOnProgress = (TSBPDFProgressEvent)Delegate.Remove(FOnProgress, value);
        }
    }

    public event TSBPDFCreateTemporaryStreamEvent OnCreateTemporaryStream
    {
        add {
            FOnCreateTemporaryStream = (TSBPDFCreateTemporaryStreamEvent)Delegate.Combine(FOnCreateTemporaryStream, value);
        }
        remove {
            FOnCreateTemporaryStream = (TSBPDFCreateTemporaryStreamEvent)Delegate.Remove(FOnCreateTemporaryStream, value);
        }
    }

    public event TSBPDFDecryptionInfoNeededEvent OnDecryptionInfoNeeded
    {
        add {
            FOnDecryptionInfoNeeded = (TSBPDFDecryptionInfoNeededEvent)Delegate.Combine(FOnDecryptionInfoNeeded, value);
        }
        remove {
            FOnDecryptionInfoNeeded = (TSBPDFDecryptionInfoNeededEvent)Delegate.Remove(FOnDecryptionInfoNeeded, value);
        }
    }

    public event TSBPDFBeforeSignEvent OnBeforeSign
    {
        add {
            FOnBeforeSign = (TSBPDFBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);
        }
        remove {
            FOnBeforeSign = (TSBPDFBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);
        }
    }

    public event TSBPDFPrepareSignatureWidgetEvent OnPrepareSignatureWidget
    {
        add
        {
            FOnPrepareSignatureWidget = (TSBPDFPrepareSignatureWidgetEvent)Delegate.Combine(FOnPrepareSignatureWidget, value);
        }
        remove
        {
            FOnPrepareSignatureWidget = (TSBPDFPrepareSignatureWidgetEvent)Delegate.Remove(FOnPrepareSignatureWidget, value);
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Refuses to encrypt a document for which Signed is true, or one that already had a signature
    /// update.
    /// </summary>
    public void Encrypt()
    {
        if (Signed)
        {
            throw new EElPDFDocumentError(721167, "Cannot encrypt signed document");
        }
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        InternalEncrypt();
    }

    /// <summary>
    /// Allows at most one signature entry, and only if it is not yet calculated. FSignAndEncrypt
    /// makes Close keep reassemble mode and re-encrypt the catalog objects around each signature.
    /// Zero entries passes these checks.
    /// </summary>
    public void SignAndEncrypt()
    {
        int I = 0;
        int TmpInt;
        TmpInt = FSignatureEntries.Count - 1;
        I = 0;
        if (I <= TmpInt)
        {
            TmpInt += 1;
            do
            {
                if ((FSignatureEntries[I] as TElPDFSignature).FCalculated)
                {
                    throw new EElPDFDocumentError(721167, "Cannot encrypt signed document");
                }
                I++;
            } while (I != TmpInt);
        }
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        if (FSignatureEntries.Count > 1)
        {
            throw new EElPDFDocumentError(721172, "Cannot sign and encrypt document with more than one signature.");
        }
        FSignAndEncrypt = true;
        InternalEncrypt();
    }

    /// <summary>
    /// After decryption, signature and attachment information is extracted again from the decrypted
    /// content.
    /// </summary>
    public void Decrypt()
    {
        InternalDecrypt();
        ExtractFileSignatureInformation();
        ExtractAttachedFilesInformation();
    }

    /// <summary>
    /// Appends a new signature stamped with the current UTC time. It returns its index in
    /// FSignatureEntries, and Close signs it on the next saving Close.
    /// </summary>
    public int AddSignature()
    {
        if (Encrypted)
        {
            throw new EElPDFDocumentError(721169, "Cannot sign encrypted document");
        }
        if ((FDecrypted && FDecryptionMode != 2))
        {
            throw new EElPDFDocumentError(721174, "Cannot sign encrypted document. Invalid decryption mode.");
        }
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        int result;
        TElPDFSignature sig = new TElPDFSignature(this);
        sig.SigningTime = SBUtils.__Global.DateTimeUtcNow();
        result = FSignatureEntries.Add(sig);
        return result;
    }

    /// <summary>
    /// Binds a new signature to an existing empty signature field. It throws if any uncalculated
    /// signature is already queued. For an out-of-range field index it returns -1 and adds nothing.
    /// For example, with two empty fields, index 2 yields -1.
    /// </summary>
    public int AddSignature(int EmptySignatureField)
    {
        TElPDFSignature sig;
        TElPDFSignatureInfo Field;
        int I= 0;
        sig = null;
        int result = -1;
        if (Encrypted)
        {
            throw new EElPDFDocumentError(721169, "Cannot sign encrypted document");
        }
        if ((FDecrypted && FDecryptionMode != 2))
        {
            throw new EElPDFDocumentError(721174, "Cannot sign encrypted document. Invalid decryption mode.");
        }
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        {
            int TmpInt, tmpSet;
            TmpInt = FSignatureEntries.Count - 1;
            I = 0;
            if (I <= TmpInt)
            {
                tmpSet = (TmpInt + 1);
                do
                {
                    if (!((FSignatureEntries[I] as TElPDFSignature).FCalculated))
                    {
                        throw new EElPDFDocumentError(721185, "Cannot add more than one signature");
                    }
                    I++;
                } while (I != tmpSet);
            }
            // The field's annotation object, name, page and required lock settings are copied.
            // FPreserveFieldInfo is set, and the signature is made visible.
            if ((EmptySignatureField >= 0 && EmptySignatureField < EmptySignatureFieldCount))
            {
                Field = get_EmptySignatureFields(EmptySignatureField);
                sig = new TElPDFSignature(this);
                sig.SigningTime = SBUtils.__Global.DateTimeUtcNow();
                result = FSignatureEntries.Add(sig);
                sig.FObject = Field.FAnnotObject;
                sig.FPreserveFieldInfo = true;
                sig.Invisible = false;
                sig.FSignatureName = Field.FFieldName;
                sig.Page = Field.Page;
                sig.LockAction = Field.RequiredLockAction;
                sig.LockFields.Text = Field.RequiredLockFields.Text;
                sig.LockAllowedChanges = Field.RequiredAllowedChanges;
            }
            return result;
        }
    }

    /// <summary>
    /// Unlike AddSignature, no SigningTime is set here, and the new object is returned instead of
    /// its index.
    /// </summary>
    public TElPDFSignature InsertSignature(int Index)
    {
        TElPDFSignature result;
        if (Encrypted)
        {
            throw new EElPDFDocumentError(721169, "Cannot sign encrypted document");
        }
        if ((FDecrypted && FDecryptionMode != 2))
        {
            throw new EElPDFDocumentError(721174, "Cannot sign encrypted document. Invalid decryption mode.");
        }
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        result = new TElPDFSignature(this);
        FSignatureEntries.Insert(Index, result);
        return result;
    }

    /// <summary>
    /// Every entry is freed and its slot nulled before the list is cleared. Nothing is recorded in
    /// FRemovedSignatures, so Close does not count these as removed signatures.
    /// </summary>
    public void ClearSignatures()
    {
        TElPDFSignature LElement;
        int I= 0;
        {
            int TmpInt, tmpSet;
            TmpInt = FSignatureEntries.Count - 1;
            I = 0;
            if (I <= TmpInt)
            {
                tmpSet = (TmpInt + 1);
                do
                {
                    LElement = FSignatureEntries[I] as TElPDFSignature;
                    LElement.Free();
                    FSignatureEntries[I] = null;
                    I++;
                } while (I != tmpSet);
            }
            FSignatureEntries.Clear();
        }
    }

    public void RemoveSignature(int Index)
    {
        RemoveSignature(Index, 0);
    }

    /// <summary>
    /// The removed signature is queued together with its option in FRemovedSignatures. In Close, a
    /// non-empty queue makes the file go through signature mode selection and
    /// RemoveDeletedSignatures. An index outside 0..Count-1 throws.
    /// </summary>
    public void RemoveSignature(int Index, System.Int16 SigRemoveOption)
    {
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        if ((Index >= 0 && Index < FSignatureEntries.Count))
        {
            FRemovedSignatures.Add(new TElPDFRemovedSignatureInfo(FSignatureEntries[Index] as TElPDFSignature, SigRemoveOption));
            FSignatureEntries.RemoveAt(Index);
        }
        else
        {
            throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
        }
    }

    public void RemoveEmptySignatureField(int Index)
    {
        RemoveEmptySignatureField(Index, 0);
    }

    /// <summary>
    /// Mirrors RemoveSignature for empty signature fields, which are queued in the same
    /// FRemovedSignatures list.
    /// </summary>
    public void RemoveEmptySignatureField(int Index, System.Int16 SigRemoveOption)
    {
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        if ((Index >= 0 && Index < FEmptySigFields.Count))
        {
            FRemovedSignatures.Add(new TElPDFRemovedSignatureInfo(FEmptySigFields[Index] as TElPDFSignatureInfo, SigRemoveOption));
            FEmptySigFields.RemoveAt(Index);
        }
        else
        {
            throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
        }
    }

    /// <summary>
    /// Returns the index of a new blank attachment. RefreshAttachedFiles in Close picks up the
    /// change.
    /// </summary>
    public int AddAttachedFile()
    {
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        int result = FAttachedFiles.Add(new TElPDFFileAttachment());
        return result;
    }

    /// <summary>
    /// The attachment is moved to FRemovedAttachedFiles rather than discarded, so it can still be
    /// processed when attachments are refreshed.
    /// </summary>
    public void RemoveAttachedFile(int Index)
    {
        if (FSignatureUpdatePerformed)
        {
            throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
        }
        FRemovedAttachedFiles.Add(FAttachedFiles[Index]);
        FAttachedFiles.RemoveAt(Index);
    }
    
    public TElPDFSignature get_Signatures(int Index)
    {
        return GetSignatureEntry(Index);
    }
    
    public TElPDFFileAttachment get_AttachedFiles(int Index)
    {
        return GetAttachedFile(Index);
    }
    
    public TElPDFSignatureInfo get_EmptySignatureFields(int Index)
    {
        return GetEmptySignatureField(Index);
    }

    public TElPDFRequirement get_DocumentRequirements(int Index)
    {
        return GetDocumentRequirement(Index);
    }

    /// <summary>
    /// All InitiateAsyncOperation overloads call InternalInitiateAsyncOperation. The defaults are
    /// asmPKCS1, null parameters and an empty user-data array.
    /// </summary>
    public SBDC.TElDCAsyncState InitiateAsyncOperation()
    {
        SBDC.TElDCAsyncState result = InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, null, SBUtils.__Global.EmptyArray());
        return result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod AsyncSignMethod)
    {
        SBDC.TElDCAsyncState result = InternalInitiateAsyncOperation(AsyncSignMethod, null, SBUtils.__Global.EmptyArray());
        return result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDCSec.TElDCParameters Pars)
    {
        SBDC.TElDCAsyncState result = InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, Pars, SBUtils.__Global.EmptyArray());
        return result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncOperation(byte[] UserData)
    {
        SBDC.TElDCAsyncState result = InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, null, UserData);
        return result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod AsyncSignMethod, byte[] UserData)
    {
        SBDC.TElDCAsyncState result = InternalInitiateAsyncOperation(AsyncSignMethod, null, UserData);
        return result;
    }

    public SBDC.TElDCAsyncState InitiateAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] UserData)
    {
        SBDC.TElDCAsyncState result = InternalInitiateAsyncOperation(SBDC.TSBDCAsyncSignMethod.asmPKCS1, Pars, UserData);
        return result;
    }

    /// <summary>
    /// Finishes an asynchronous signature directly in an already saved stream. The placeholder
    /// offset and length are read from the handler's async data, which is stored as OID/value
    /// pairs. The placeholder's hex content is decoded and passed to the handler, and the completed
    /// signature is written back in place.
    /// </summary>
    public void CompleteAsyncOperation(Stream Stream, SBDC.TElDCAsyncState AsyncState, TElPDFSecurityHandler Handler)
    {
        if (Handler == null)
        {
            throw new EElPDFError(721154, "Security handler not found");
        }
        {
            byte[] AsyncData = Handler.ExtractAsyncData(AsyncState);
            byte[] RawSig = null;
            byte[] Sig = null;
            string SigAsStr = "";
            long SigIndex = 0;
            int SignatureSize = 0;
            int i;
            TElRelativeDistinguishedName UserData = new TElRelativeDistinguishedName();
            try
            {
                if (((AsyncData != null) ? AsyncData.Length : 0) > 0)
                {
                    UserData.LoadFromBuffer(AsyncData, 0, ((AsyncData != null) ? AsyncData.Length : 0), false);
                }
                try
                {
                    SigIndex = -1;
                    SignatureSize = -1;
                    // All pairs are scanned. If an OID appears twice, the last value wins.
                    i = (UserData.Count - 1);
                    {
                        int TmpInt2;
                        TmpInt2 = i;
                        for (i = 0; i <= TmpInt2; i += 1)
                        {
                            if (SBUtils.__Global.CompareContent(UserData.get_OIDs(i), __Global.SB_OID_DC_PDF_SIGNATURE_OFFSET))
                            {
                                SigIndex = SBStrUtils.__Global.StrToInt64(SBUtils.__Global.StringOfBytes(UserData[i]));
                            }
                            else
                            {
                                if (SBUtils.__Global.CompareContent(UserData.get_OIDs(i), __Global.SB_OID_DC_PDF_SIGNATURE_LENGTH))
                                {
                                    SignatureSize = SBStrUtils.__Global.StrToInt(SBUtils.__Global.StringOfBytes(UserData[i]));
                                }
                            }
                        }
                    }
                    // The offset and length must both be found, and their sum must fit within the
                    // stream.
                    if ((SigIndex < 0) || (SignatureSize < 0) || (SigIndex + SignatureSize > Stream.Length))
                    {
                        throw new EElPDFError(721211, "Bad asynchronous operation state");
                    }
                    // Reading starts one byte after the stored offset. For example, an offset of
                    // 1000 and a length of 8192 read bytes 1001 through 9192 and Base16-decode
                    // them into RawSig.
                    Stream.Position = SigIndex + 1;
                    SBUtils.__Global.SetLength(ref AsyncData, SignatureSize);
                    Stream.Read(AsyncData, 0, ((AsyncData != null) ? AsyncData.Length : 0));
                    RawSig = SBEncoding.__Global.Base16DecodeString(SBUtils.__Global.StringOfBytes(AsyncData));
                }
                catch (System.Exception E)
                {
                    // Exceptions that DefaultExceptionHandler claims are rethrown unchanged. Any
                    // other failure during parsing or reading is reported as a bad asynchronous
                    // state.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                    {
                        throw;
                    }
                    throw new EElPDFError(721211, "Bad asynchronous operation state");
                }
                Sig = Handler.CompleteAsyncSign(RawSig, AsyncState);
                SigAsStr = SBUtils.__Global.BinaryToString(Sig);
                // The result may be shorter than the placeholder; it is padded with zeros so
                // that it fills the whole placeholder.
                if (((SigAsStr != null) ? SigAsStr.Length : 0) > SignatureSize)
                {
                    throw new EElPDFError(721176, "No enough space for signature");
                }
                // With a length of 8192 and a 6000-character result, 2192 '0' characters are
                // appended. The write then covers exactly the placeholder, starting at the same
                // position as the read.
                SigAsStr = (SigAsStr ?? "").PadRight(SignatureSize, '0');
                Sig = SBUtils.__Global.BytesOfString(SigAsStr);
                Stream.Position = SigIndex + 1;
                Stream.Write(Sig, 0, ((Sig != null) ? Sig.Length : 0));
            }
            finally
            {
                // The RDN object and all buffers are released whether or not completion succeeded.
                object tmpObject;
                tmpObject = UserData;
                SBUtils.__Global.FreeAndNil(ref tmpObject);
                UserData = (TElRelativeDistinguishedName)tmpObject;
                SBUtils.__Global.ReleaseArray(ref AsyncData);
                SBUtils.__Global.ReleaseArray(ref RawSig);
                SBUtils.__Global.ReleaseArray(ref Sig);
                SBUtils.__Global.ReleaseString(ref SigAsStr);
            }
        }
    }

    /// <summary>
    /// The revocation info is reloaded into the existing FDSSRevocationInfo object, the same
    /// instance the DSSRevocationInfo property returns.
    /// </summary>
    public void ReloadRevocationInfoFromDSS()
    {
        ExtractRevocationInfoFromDSS(FDSSRevocationInfo);
    }
    #endregion

    /// <summary>
    /// Compares FObject by reference against each signature entry. It returns false when there are
    /// no entries.
    /// </summary>
    public bool SignatureObjectExists(TElPDFObject SigObj)
    {
        bool result = false;
        int I = 0;
        {
            int TmpInt;
            TmpInt = FSignatureEntries.Count - 1;
            I = 0;
            if (I <= TmpInt)
            {
                TmpInt += 1;
                do
                {
                    if (((FSignatureEntries[I] as TElPDFSignature).FObject == SigObj))
                    {
                        result = true;
                        break;
                    }
                    I++;
                } while (I != TmpInt);
            }
            return result;
        }
    }

    /// <summary>
    /// Builds a dotted field name by walking Parent links upward and prepending each ancestor's
    /// non-empty T value. ADict's own T is not read, and ALocalName stands in for it. For example,
    /// local name Sig1 under a parent titled Form gives Form.Sig1. A null dictionary returns
    /// ALocalName unchanged.
    /// </summary>
    public string GetFullFieldName(TElPDFDictionary ADict, string ALocalName)
    {
        TElPDFDictionary prntDct, CurrName;
        TElPDFObject res;
        string OName;
        string result = ALocalName;
        prntDct = ADict;
        // The visited set stops the walk when a Parent chain loops back to a dictionary already
        // seen.
        System.Collections.Generic.HashSet<TElPDFDictionary> visited = new System.Collections.Generic.HashSet<TElPDFDictionary>();
        if (prntDct != null)
        {
            visited.Add(prntDct);
        }
        while (prntDct != null)
        {
            // Parent may be an indirect reference or a direct dictionary. Anything else ends the
            // walk.
            res = prntDct.GetItemByName("Parent");
            if (((res is TElPDFRef) && ((res as TElPDFRef).Obj != null) && ((res as TElPDFRef).Obj.Obj is TElPDFDictionary)))
            {
                CurrName = (res as TElPDFRef).Obj.Obj as TElPDFDictionary;
            }
            else
            {
                if (res is TElPDFDictionary)
                {
                    CurrName = res as TElPDFDictionary;
                }
                else
                {
                    CurrName = null;
                }
            }
            if ((prntDct == CurrName) || ((CurrName != null) && !visited.Add(CurrName)))
            {
                prntDct = null;
            }
            else
            {
                prntDct = CurrName;
            }
            if (prntDct != null)
            {
                OName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(prntDct, "T", false));
                if (((OName != null) ? OName.Length : 0) > 0)
                {
                    result = OName + "." + result;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Maps P of 3 to 3 and P of 2 to 1. Every other value, such as 1 or 0, maps to 0.
    /// </summary>
    private static System.Int16 MapPermissionLevel(ref TElPDFDocument.adz Context, int P)
    {
        System.Int16 result = 0;
        if (P == 3)
        {
            result = 3;
        }
        else
        {
            if (P == 2)
            {
                result = 1;
            }
        }
        return result;
    }
}
}
