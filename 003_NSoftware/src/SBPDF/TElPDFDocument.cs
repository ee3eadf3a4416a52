/*
 * Loads security and structural details from a parsed PDF file into this document's state.
 * ExtractSecurityInformation reads the trailer's Encrypt entry and marks the document encrypted.
 * It passes the encryption dictionary to ExtractEncryptionInformation, which reads the filter
 * names, version and key length, then finds or creates a security handler and configures it.
 * Signature extraction runs only when the document is not encrypted. ExtractFileInformation
 * detects linearization, works out the highest object number, and then extracts pages,
 * requirements and, for unencrypted files, attachments. The methods share FPDFFile, FHandler,
 * FActivatedSecurityHandlers and FEncrypted.
 */
using System;
namespace SBPDF
{
    #region TElPDFDocument class
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Parsed file whose Trailer and Root are read by every extraction method here, so it must
        /// be assigned before any of them runs.
        /// </summary>
        protected internal SBPDFCore.TElPDFFile FPDFFile;
        /// <summary>
        /// Security handler for document. 
        /// </summary>
        protected internal TElPDFSecurityHandler FHandler;
        protected internal SBLists.ArrayList FSignatureEntries;
        protected internal SBLists.ArrayList FRemovedSignatures;
        /// <summary>
        /// Stream containing the document. 
        /// </summary>
        protected internal System.IO.Stream FStream;
        /// <summary>
        /// Highest object number known for the file: the trailer Size minus one or the file's own
        /// last object number, whichever is larger.
        /// </summary>
        protected internal int FLastObjectNum;
        protected internal SBStringList.TElStringList FUsedSignatureNames;
        /// <summary>
        /// Set true only when the first non-comment object is a dictionary whose Linearized value
        /// rounds to 1 and whose L, O, E, N, T, P and H entries pass validation.
        /// </summary>
        protected internal bool FLinearized;
        /// <summary>
        /// When true and no handler is supplied, ExtractEncryptionInformation creates a handler
        /// from the filter names and records it in FActivatedSecurityHandlers.
        /// </summary>
        protected internal bool FActivateSecurityHandlers;
        protected internal bool FOwnActivatedSecurityHandlers;
        /// <summary>
        /// List of all activated security handlers. 
        /// </summary>
        protected internal SBLists.ArrayList FActivatedSecurityHandlers;
        protected internal SBPDFCore.TSBPDFProgressEvent FOnProgress;
        /// <summary>
        /// Event handler for the stream creation. 
        /// </summary>
        protected internal SBPDFCore.TSBPDFCreateTemporaryStreamEvent FOnCreateTemporaryStream;
        protected internal SBPDFCore.TSBPDFDecryptionInfoNeededEvent FOnDecryptionInfoNeeded;
        protected internal TSBPDFBeforeSignEvent FOnBeforeSign;
        protected internal TSBPDFPrepareSignatureWidgetEvent FOnPrepareSignatureWidget;
        /// <summary>
        /// Set true by ExtractSecurityInformation when the trailer holds an Encrypt dictionary or a
        /// resolved reference to one.
        /// </summary>
        protected internal bool FEncrypted;
        protected internal bool FDecrypted;
        protected internal bool FOpened;
        protected internal int FDecryptedObjectsCount;
        protected internal System.IO.Stream FTempStream;
        protected internal bool FDestroyTempStream;
        protected internal System.IO.Stream FRealStream;
        protected internal SBLists.ArrayList FDocumentRequirements;
        protected internal SBLists.ArrayList FPageInfos;
        protected internal SBLists.ArrayList FEmptySigFields;
        protected internal bool FCompress;
        protected internal bool FSignAndEncrypt;
        /// <summary>
        /// List of document attachments. 
        /// </summary>
        protected internal SBLists.ArrayList FAttachedFiles;
        /// <summary>
        /// List of removed attachments. 
        /// </summary>
        protected internal SBLists.ArrayList FRemovedAttachedFiles;
        protected internal int FAssemblyOptions;
        protected internal bool FSignatureUpdatePerformed;
        protected internal bool FDocChangedBySecHandler;
        protected internal bool FAsyncMode;
        protected internal bool FAdobe8Compatibility;
        protected internal bool FExtractSignaturesFromPages;
        protected internal TElPDFLegalContentAttestation FLegalContentAttestation;
        protected internal SBDC.TSBDCAsyncSignMethod FAsyncSignMethod;
        protected internal SBDCSec.TElDCParameters FAsyncPars;
        protected internal SBDC.TElDCAsyncState FAsyncState;
        protected internal byte[] FAsyncUserData;
        protected internal short FDecryptionMode;
        protected internal string FSignatureCustomDataName;
        protected internal TElPDFPublicKeyRevocationInfo FDSSRevocationInfo;

        /// <summary>
        /// Indicates whether a document is encrypted. 
        /// </summary>
        public bool Encrypted
        {
            get
            {
                return FEncrypted;
            }
            //no setter
        }

        /// <summary>
        /// Does nothing without a handler; otherwise removes the handler's first occurrence from
        /// the activated list, so the list does not keep a freed object, then frees it.
        /// </summary>
        protected internal void ClearSecurityInformation()
        {
            if (FHandler == null)
            {
                return;
            }

            int index;
            index = FActivatedSecurityHandlers.IndexOf(FHandler);
            if(index >= 0)
            {
                FActivatedSecurityHandlers.RemoveAt(index);
            }
            // FreeAndNil takes an object by reference, so the field goes through a local and is
            // cast back, leaving FHandler null.
            object FHandlerTmp = FHandler;
            SBUtils.__Global.FreeAndNil(ref FHandlerTmp);
            FHandler = (TElPDFSecurityHandler)(FHandlerTmp);
        }

        /// <summary>
        /// With Clear false the current FHandler is kept and passed to
        /// ExtractEncryptionInformation, so it is reconfigured rather than replaced.
        /// </summary>
        protected internal void ExtractSecurityInformation(bool Clear = true)
        {
            TElPDFDocument __self = this;
            if (Clear)
            {
                __self.ClearSecurityInformation();
            }

            SBPDFCore.TElPDFDictionary Dictionary;
            SBPDFCore.TElPDFObject Obj;
            Dictionary = FPDFFile.Trailer;
            // A reference whose target is not loaded is ignored, and the document is then treated
            // as unencrypted.
            Obj = Dictionary.GetItemByName("Encrypt");
            if(Obj != null && (((Obj is SBPDFCore.TElPDFRef) && 
                ((Obj as SBPDFCore.TElPDFRef).Obj != null)) || 
                (Obj is SBPDFCore.TElPDFDictionary)))
            {
                FEncrypted = true;
                if ((Obj is SBPDFCore.TElPDFRef) && ((Obj as SBPDFCore.TElPDFRef).Obj != null))
                {
                    // Follows the reference to the indirect object's body; if that body is not a
                    // dictionary, FEncrypted stays true but no handler is configured.
                    Obj = (Obj as SBPDFCore.TElPDFRef).Obj.Obj;
                }

                if (Obj != null && (Obj is SBPDFCore.TElPDFDictionary))
                {
                    SBPDFCore.TElPDFDictionary EncryptionDictionary;
                    EncryptionDictionary = Obj as SBPDFCore.TElPDFDictionary;
                    __self.ExtractEncryptionInformation(EncryptionDictionary, FHandler);
                }
            }

            // Signature information is extracted here only for unencrypted documents.
            if (!FEncrypted)
            {
                __self.ExtractFileSignatureInformation();
            }
        }

        protected internal void ExtractFileInformation()
        {
            TElPDFDocument __self = this;
            FLinearized = false;
            int i;
            SBPDFCore.TElPDFDictionary LinearizationDictionary;
            SBPDFCore.TElPDFObject Obj, Obj1;
            double f;
            i = 0;
            // Skips leading comment objects but stops at Count - 1, so i never passes the last
            // element; with an empty Root, i stays 0 and the check below fails on i < Count.
            while ((i < FPDFFile.Root.Count - 1) && (FPDFFile.Root[i] is SBPDFCore.TElPDFComment)) 
                i++;

            //EXTRACT LINEARIZED INFORMATION, IF POSSIBLE
            if ((i < FPDFFile.Root.Count) && (FPDFFile.Root[i] is SBPDFCore.TElPDFRef) && ((FPDFFile.Root[i] as SBPDFCore.TElPDFRef).Obj is SBPDFCore.TElPDFIndirect) && ((FPDFFile.Root[i] as SBPDFCore.TElPDFRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
            {
                LinearizationDictionary = ((FPDFFile.Root[i] as SBPDFCore.TElPDFRef).Obj.Obj as SBPDFCore.TElPDFDictionary);
                // Read as a real with a default of 0 and then rounded, so a missing entry gives 0,
                // while 1, 1.0 or 1.4 all count as linearized.
                f = SBPDFCore.__Global.GetRealObjectFromDictionary(LinearizationDictionary, "Linearized", 0, false);
                if ((int)(System.Math.Round(f)) == 1)
                {
                    try
                    {
                        // The returned values are discarded, so these calls only validate the
                        // entries; a non-array H raises a silent error, and every failure ends in
                        // the catch below.
                        SBPDFCore.__Global.GetIntObjectFromDictionary(LinearizationDictionary, "L", 0, true);
                        SBPDFCore.__Global.GetIntObjectFromDictionary(LinearizationDictionary, "O", 0, true);
                        SBPDFCore.__Global.GetIntObjectFromDictionary(LinearizationDictionary, "E", 0, true);
                        SBPDFCore.__Global.GetIntObjectFromDictionary(LinearizationDictionary, "N", 0, true);
                        SBPDFCore.__Global.GetIntObjectFromDictionary(LinearizationDictionary, "T", 0, true);
                        SBPDFCore.__Global.GetIntObjectFromDictionary(LinearizationDictionary, "P", 0, false);
                        Obj1 = LinearizationDictionary.GetItemByName("H");
                        if(! (Obj1 is SBPDFCore.TElPDFArray))
                        {
                            throw new SBPDFCore.EElPDFSilentError(720902, "");
                        }

                        FLinearized = true;
                    }
                    catch(System.Exception E)
                    {
                        // Either rethrows the original exception or replaces it with a document
                        // error; in both cases a malformed linearization dictionary aborts the
                        // extraction instead of just leaving FLinearized false.
                        if(SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
                        {
                            throw;
                        }
                        
                        throw new EElPDFDocumentError(720971, "Invalid linearization dictionary");
                    }
                }
                else
                { 
                    FLinearized = false;
                }
            }

            // Size counts one more than the highest object number: Size 120 gives 119, and a
            // missing or non-numeric Size gives 0.
            Obj = FPDFFile.Trailer.GetItemByName("Size");
            if((Obj == null) || (! (Obj is SBPDFCore.TElPDFReal)))
            {
                FLastObjectNum = 0;
            }
            else
            {
                FLastObjectNum = (int)((Obj as SBPDFCore.TElPDFReal).IntValue - 1);
            }

            // The file's own count wins when larger: if Size gives 119 but the file holds object
            // 125, FLastObjectNum becomes 125.
            i = FPDFFile.GetLastObjectNum();
            if(i > FLastObjectNum)
            {
                FLastObjectNum = i;
            }

            //EXCTRACT PAGES
            __self.ExtractPagesInformation();
            //EXTRACT REQUIREMENTS
            __self.ExtractRequirementsInformation();
            //Extract attached files names tree
            if(!FPDFFile.Encrypted)
            {
                __self.ExtractAttachedFilesInformation();
            }
        }

        /// <summary>
        /// Builds or reuses a security handler from an encryption dictionary and stores it in
        /// FHandler, or stores null when no handler is available.
        /// </summary>
        protected internal void ExtractEncryptionInformation(SBPDFCore.TElPDFDictionary Dictionary, TElPDFSecurityHandler Handler)
        {
            TElPDFDocument __self = this;
            string Filter = null, SubFilter = null, StreamFilter = null, StringFilter = null;
            int Version, Length;
            System.Exception E;
            SBPDFCore.TElPDFDictionary FiltersDescriptionDictionary;
            SBPDFCore.TElPDFObject Obj;
          
            try
            {
                try
                {
                    // Only Filter is read with the true flag; the other entries fall back to
                    // defaults: Identity for StmF and StrF, 0 for V and 40 for Length.
                    Filter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dictionary, "Filter", "", true);
                    SubFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dictionary, "SubFilter", "", false);
                    StreamFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dictionary, "StmF", "Identity", false);
                    StringFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dictionary, "StrF", "Identity", false);
                    Version = SBPDFCore.__Global.GetIntObjectFromDictionary(Dictionary, "V", 0, false);
                    Length = SBPDFCore.__Global.GetIntObjectFromDictionary(Dictionary, "Length", 40, false);
                    // CF may be inline or a reference; anything other than a dictionary leaves the
                    // filter description null, which selects the fallback cipher settings below.
                    Obj = Dictionary.GetItemByName("CF");
                    if ((Obj is SBPDFCore.TElPDFRef) && ((Obj as SBPDFCore.TElPDFRef).Obj != null))
                    {
                        Obj = (Obj as SBPDFCore.TElPDFRef).Obj.Obj;
                    }

                    if ((Obj is SBPDFCore.TElPDFDictionary))
                    {
                        FiltersDescriptionDictionary = (Obj as SBPDFCore.TElPDFDictionary);
                    }
                    else
                    {
                        FiltersDescriptionDictionary = null;
                    }
                }
                catch(System.Exception E__1)
                {
                    E = E__1;
                    // If reading fails and the exception is not rethrown, the method returns
                    // without touching FHandler, so the previous handler, or null after clearing,
                    // stays in place.
                    if(SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
                    {
                        throw;
                    }

                    return;
                }

                //if no security handler is provided create the new one
                if (Handler == null && (FActivateSecurityHandlers))
                {
                    try
                    {
                        Handler = __Global.GetEncryptionSecurityHandler(Filter, SubFilter);
                        if(Handler != null)
                        {
                            FActivatedSecurityHandlers.Add(Handler);
                        }
                    }
                    catch(System.Exception E__2)
                    {
                        E = E__2;
                        throw;
                    }
                    
                }

                if(Handler != null)
                {
                    // The handler is bound to this document before any of its load methods run.
                    Handler.FDocument = this;
                    Handler.LoadBaseEncryptionProps(Dictionary);
                    Handler.LoadCustomEncryptionProps(Dictionary);

                    //initialize handler here
                    try
                    {
                        // Object-stream loading is switched off while the handler reads document
                        // info, and the finally block restores it even if loading throws.
                        FPDFFile.SkipObjLoadingFromObjStream = true;
                        Handler.LoadBaseDocumentInfo(FPDFFile);
                        Handler.LoadCustomDocumentInfo(FPDFFile);
                    }
                    finally
                    {
                        FPDFFile.SkipObjLoadingFromObjStream = false;
                    }

                    if(FiltersDescriptionDictionary != null)
                    {
                        Handler.LoadBaseCipherInfo(FiltersDescriptionDictionary, StreamFilter, StringFilter);
                        Handler.LoadCustomCipherInfo(FiltersDescriptionDictionary, StreamFilter, StringFilter);
                    }
                    else
                    {
                        // Without a CF dictionary, streams and strings get the same algorithm code
                        // and key size. V 1 forces 40 bits; otherwise Length is used, so V 2 with
                        // Length 128 gives 128, and V 2 with no Length gives 40.
                        Handler.FStreamEncryptionAlgorithm = 28673;
                        Handler.FStringEncryptionAlgorithm = 28673;
                        if (Version == 1)
                        {
                            Handler.FStreamEncryptionKeyBits = 40;
                        }
                        else
                        {
                            Handler.FStreamEncryptionKeyBits = Length;
                        }

                        Handler.FStringEncryptionKeyBits = Handler.FStreamEncryptionKeyBits;
                    }

                    // When the caller passed the existing FHandler (Clear false), this assigns the
                    // same object back.
                    FHandler = Handler;
                }
                else
                {
                    FHandler = null;
                }
            }
            finally
            {
                // Runs on every exit path, including the early return after a read failure.
                SBUtils.__Global.ReleaseString(ref Filter);
                SBUtils.__Global.ReleaseString(ref SubFilter);
                SBUtils.__Global.ReleaseString(ref StreamFilter);
                SBUtils.__Global.ReleaseString(ref StringFilter);
            }
        }
    }
    #endregion
}
