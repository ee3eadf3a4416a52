/*
 * Reads, builds and signs ASiC containers on top of the ZIP writer it derives from, in the
 * single-document form (ASiC-S) or the manifest-based form (ASiC-E). Opening an archive settles
 * the signature form from the file extension, the mimetype entry, the archive comment or the
 * number of non-service entries. It then loads the signature and manifest files from META-INF and
 * parses them, registering each (entry, hash algorithm) pair that a later check needs in FHashes.
 * Hashes are filled by hashing units spliced into the extraction or compression pipeline of an
 * entry, or by re-extracting the entry when a hash is still empty. On compression,
 * InternalAddSignatureEntries first adds the META-INF entries and hash pairs, and
 * InternalCompressEntry then signs or builds each signature and manifest just before its own entry
 * is written.
 */
using System;
using System.IO;
using SBUtils;
using SBTSPClient;
using SBArcZip;
using SBArcBase;
using SBConstants;
using SBStrUtils;
using SBLists;
using SBBaseClasses;
using SBXMLAdESIntf;
using SBXMLCore;
using SBXMLConsts;
using SBXMLSec;
using SBXMLSig;
using SBXMLTransform;
using SBXMLUtils;
using SBCustomCertStorage;
using SBHashFunction;
using SBPKICommon;
using SBX509;

namespace SBASiCContainer
{

    public class TElASiCContainer : TElZipWriter
    {
        /// <summary>
        /// Chooses between the ASiC-S paths (one signed document, fixed META-INF names) and the
        /// ASiC-E paths (manifests, numbered names) in nearly every method; it stays asfUnknown
        /// until Open or the SignatureForm setter assigns it.
        /// </summary>
        protected internal TSBASiCSignatureForm FSignatureForm;

        /// <summary>
        /// Holds TElASiCManifest objects that the container owns: ClearManifests frees them. Only
        /// AddManifest in the extended form and loading in the extended form put items here.
        /// </summary>
        protected internal ArrayList FManifests;

        /// <summary>
        /// Timestamps, CAdES signatures and XAdES signatures are kept in three owned lists;
        /// GetASiCSignatures presents them as one list in the order CAdES, XAdES, timestamps.
        /// </summary>
        protected internal ArrayList FTimestamps;

        protected internal ArrayList FCAdESSignatures;

        protected internal ArrayList FXAdESSignatures;

        /// <summary>
        /// TElASiCEntryHashInfo items, at most one per (entry, hash algorithm) pair because
        /// AddHashInfo reuses a matching item. InternalCompress frees and clears them after each
        /// compression, so hashes do not carry over into the next one.
        /// </summary>
        protected internal ArrayList FHashes;

        /// <summary>
        /// Defaults to true in the constructor. It decides whether CreateArchive adds a META-INF
        /// directory and whether signature and manifest files are added with AddEntry or
        /// AddUnparsedEntry.
        /// </summary>
        protected internal bool FGenerateMetaInfEntry;
        
        /// <summary>
        /// Handlers for the XAdES signing steps; InternalXAdESSign raises them in the order
        /// prepare, before-sign, after-sign for each new signature entry.
        /// </summary>
        protected internal TSBASiCXAdESPrepareSignatureEvent FOnPrepareXAdESSignature;

        protected internal TSBASiCXAdESBeforeSignEvent FOnBeforeXAdESSign;

        protected internal TSBASiCXAdESAfterSignEvent FOnAfterXAdESSign;

        /// <summary>
        /// When set, InternalXAdESSign skips GenerateSignature and SaveEnveloped and hands the
        /// signer and the XAdESSignatures root to this handler instead.
        /// </summary>
        protected internal TSBASiCXAdESExternalSignEvent FOnExternalXAdESSign;

        /// <summary>
        /// When set, InternalCAdESSign calls this handler in place of both local Sign and
        /// SignRemote for every signer it processes.
        /// </summary>
        protected internal TSBASiCCAdESExternalSignEvent FOnExternalCAdESSign;

        protected internal TSBASiCBeforeManifestPreparedEvent FOnBeforeManifestPrepared;

        protected internal TSBASiCManifestPreparedEvent FOnManifestPrepared;

        /// <summary>
        /// Bit flags read with masks: bit value 1 makes ASiC-E CAdES signature files use the p7m
        /// extension, and bit value 2 passes reference and manifest URIs through ConvertIRIToURI.
        /// Starts at 0.
        /// </summary>
        protected internal int FASiCOptions;

        /// <summary>
        /// Boxes the reference into an object so the library FreeAndNil can take it by ref, then
        /// writes back whatever that call left in Temp, cast to T.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = Temp as T;
        }

        /// <summary>
        /// Raised for each new XAdES signature entry after its references are added and its
        /// qualifying properties are generated, but before the signature value is computed.
        /// </summary>
        protected internal void DoPrepareXAdESSignature(TElXMLSigner Signer, TElXAdESSigner XAdESSigner)
        {
        if (FOnPrepareXAdESSignature != null)
            FOnPrepareXAdESSignature(this, Signer, XAdESSigner);
        }

        /// <summary>
        /// Raised after GenerateSignature (which runs only when no external handler is set) and
        /// before the signature is placed under the document root.
        /// </summary>
        protected internal void DoBeforeXAdESSign(TElXMLSigner Signer, TElXAdESSigner XAdESSigner)
        {
        if (FOnBeforeXAdESSign != null)
            FOnBeforeXAdESSign(this, Signer, XAdESSigner);
        }

        /// <summary>
        /// Raised after the signature has been saved into the XAdESSignatures document, whether by
        /// SaveEnveloped or by the external handler.
        /// </summary>
        protected internal void DoAfterXAdESSign(TElXMLSigner Signer, TElXAdESSigner XAdESSigner)
        {
        if (FOnAfterXAdESSign != null)
            FOnAfterXAdESSign(this, Signer, XAdESSigner);
        }

        /// <summary>
        /// Raised only for manifests of XAdES signatures, with the ODF-style manifest already
        /// holding the root and all data entries but before it is turned into XML.
        /// </summary>
        protected internal void DoBeforeManifestPrepared(TElOpenDocumentXMLManifest Manifest)
        {
        if (FOnBeforeManifestPrepared != null)
            FOnBeforeManifestPrepared(this, Manifest);
        }

        /// <summary>
        /// Raised for both manifest kinds with the finished DOM, before it is serialized into the
        /// manifest's Contents, so changes made here end up in the written file.
        /// </summary>
        protected internal void DoManifestPrepared(TElXMLDOMDocument Manifest)
        {
        if (FOnManifestPrepared != null)
            FOnManifestPrepared(this, Manifest);
        }

        protected internal int GetTimestampCount()
        {
            int result = FTimestamps.Count;
            return result;
        }

        /// <summary>
        /// An index outside 0..Count-1 yields null instead of an exception; the CAdES, XAdES and
        /// manifest getters below follow the same rule.
        /// </summary>
        protected internal TElASiCTimestamp GetTimestamps(int Index)
        {
            TElASiCTimestamp result;
            if ((Index >= 0) && (Index < FTimestamps.Count))
                result = FTimestamps[Index] as TElASiCTimestamp;
            else
                result = null;
            return result;
        }

        protected internal int GetCAdESSignatureCount()
        {
            int result = FCAdESSignatures.Count;
            return result;
        }

        protected internal TElASiCCAdESSignature GetCAdESSignatures(int Index)
        {
            TElASiCCAdESSignature result;
            if ((Index >= 0) && (Index < FCAdESSignatures.Count))
                result = FCAdESSignatures[Index] as TElASiCCAdESSignature;
            else
                result = null;
            return result;
        }

        protected internal int GetXAdESSignatureCount()
        {
            int result = FXAdESSignatures.Count;
            return result;
        }

        protected internal TElASiCXAdESSignature GetXAdESSignatures(int Index)
        {
            TElASiCXAdESSignature result;
            if ((Index >= 0) && (Index < FXAdESSignatures.Count))
                result = FXAdESSignatures[Index] as TElASiCXAdESSignature;
            else
                result = null;
            return result;
        }

        /// <summary>
        /// Total of all three signature lists; manifests are not counted.
        /// </summary>
        protected internal int GetASiCSignatureCount()
        {
            int result = FCAdESSignatures.Count + FXAdESSignatures.Count + FTimestamps.Count;
            return result;
        }

        /// <summary>
        /// Maps one flat index onto the three lists in turn by subtracting each list's count.
        /// Example with 2 CAdES, 1 XAdES and 3 timestamps: index 4 gives 4-2=2, then 2-1=1, so
        /// timestamp 1 is returned; index 6 ends at 3, which is past the timestamps, so null.
        /// </summary>
        protected internal TElASiCSignature GetASiCSignatures(int Index)
        {
            TElASiCSignature result;
            if (Index < 0) { result = null; return result; }
            if (Index < FCAdESSignatures.Count)
            {
                result = FCAdESSignatures[Index] as TElASiCSignature;
            	return result;
            }
            Index -= FCAdESSignatures.Count;
            if (Index < FXAdESSignatures.Count)
            {
                result = FXAdESSignatures[Index] as TElASiCSignature;
            	return result;
            }
            Index -= FXAdESSignatures.Count;
            if (Index < FTimestamps.Count)
                result = FTimestamps[Index] as TElASiCSignature;
            else
                result = null;
            return result;
        }

        protected internal int GetManifestCount()
        {
            int result = FManifests.Count;
            return result;
        }

        protected internal TElASiCManifest GetManifests(int Index)
        {
            TElASiCManifest result;
            if ((Index >= 0) && (Index < FManifests.Count))
                result = FManifests[Index] as TElASiCManifest;
            else
                result = null;
            return result;
        }

        
        /// <summary>
        /// Frees every signature object before clearing each list, so references held elsewhere to
        /// these objects must not be used afterwards; this[i] is the Timestamps indexer.
        /// </summary>
        protected internal void ClearASiCSignatures()
        {
        int i, k;
        k = TimestampCount - 1;
        for (i = 0; i <= k; i++)
            this[i].Free();
            
        FTimestamps.Clear();

        k = CAdESSignatureCount - 1;
        for (i = 0; i <= k; i++)
            get_CAdESSignatures(i).Free();

        FCAdESSignatures.Clear();

        k = XAdESSignatureCount - 1;
        for (i = 0; i <= k; i++)
            get_XAdESSignatures(i).Free();

        FXAdESSignatures.Clear();
        }

        /// <summary>
        /// Frees each manifest object and empties the list; called from Close and Destroy.
        /// </summary>
        protected internal void ClearManifests()
        {
        int I, K;
        K = FManifests.Count - 1;
        for (I = 0; I <= K; I++)
            (FManifests[I] as TElASiCManifest).Free();

        FManifests.Clear();
        }

        /// <summary>
        /// Frees each hash info and empties the list.
        /// </summary>
        protected internal void ClearHashes()
        {
        int I, K;
        K = FHashes.Count - 1;
        for (I = 0; I <= K; I++)
            (FHashes[I] as TElASiCEntryHashInfo).Free();

        FHashes.Clear();
        }

        /// <summary>
        /// Returns the first name of the form BaseName.Extension, BaseName1.Extension,
        /// BaseName2.Extension and so on that matches no entry under META-INF, no signature
        /// FileName and no manifest FileName. Example: if META-INF/signature.p7s exists and a
        /// pending signature is named signature1.p7s, the result is signature2.p7s. The counter
        /// only grows, so a name already rejected is not tried again.
        /// </summary>
        protected internal string NextAvailableFilename(string BaseName, string Extension)
        {
            string result = BaseName + "." + Extension;
            int i, j = 1;
            while (true)
            {
                // A clash with an existing archive entry bumps the number and goes round the loop
                // again, so the new name is checked against the directory first.
                if (Directory.EntryWithPath("META-INF/" + result) != null)
                {
                    result = BaseName + SBStrUtils.__Global.IntToStr(j) + "." + Extension;
                    j++;
                }
                else
                {
                    // Signatures and manifests are each scanned in a pass. A bumped name is
                    // rechecked from the start against all entries, signatures and manifests.
                    bool bumped = false;
                    int k = ASiCSignatureCount - 1;
                    for (i = 0; i <= k; i++)
                        if (get_ASiCSignatures(i).FileName == result)
                        {
                            result = BaseName + SBStrUtils.__Global.IntToStr(j) + "." + Extension;
                            j++;
                            bumped = true;
                        }

                    k = ManifestCount - 1;
                    for (i = 0; i <= k; i++)
                        if (get_Manifests(i).FileName == result)
                        {
                            result = BaseName + SBStrUtils.__Global.IntToStr(j) + "." + Extension;
                            j++;
                            bumped = true;
                        }
                    // The loop ends only after a pass in which neither signatures nor manifests
                    // forced a new name, so the result is free in all three places.
                    if (!bumped)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only stores the value; no entry, list or mimetype is changed, and the new form takes
        /// effect on the next operation that reads it.
        /// </summary>
        protected internal void SetSignatureForm(TSBASiCSignatureForm Value)
        {
            FSignatureForm = Value;
        }
        /// <summary>
        /// Registers a pair whose hash is computed over the raw entry data.
        /// </summary>
        protected internal int AddHashInfo(TElZipArchiveDirectoryEntry Entry, int HashAlgorithm)
        {
            int result = AddHashInfo(Entry, HashAlgorithm, null);
            return result;
        }

        /// <summary>
        /// Returns the index of an existing item with the same entry reference and algorithm, or
        /// adds a new one. An existing pair keeps the transform chain it was created with, so a
        /// later call with a different chain does not change how that entry is hashed.
        /// </summary>
        protected internal int AddHashInfo(TElZipArchiveDirectoryEntry Entry, int HashAlgorithm, TElXMLTransformChain TransformChain)
        {
            int i;
            int result;
            TElASiCEntryHashInfo HashInfo;

            int k = FHashes.Count - 1;
            for (i = 0; i <= k; i++)
            {
                HashInfo = FHashes[i] as TElASiCEntryHashInfo;
                if ((HashInfo.Entry == Entry) && (HashInfo.HashAlgorithm == HashAlgorithm))
                {
                    result = i;
                    return result;
                }
            }
            HashInfo = new TElASiCEntryHashInfo();
            HashInfo.Entry = Entry;
            HashInfo.HashAlgorithm = HashAlgorithm;
            // A null or empty chain leaves the new item without transforms; a non-empty chain is
            // cloned so the hash info owns a copy independent of the caller's reference object.
            if ((TransformChain != null) && (TransformChain.Count > 0))
            {
                HashInfo.FTransformChain = TransformChain.CloneTransforms(TransformChain.XMLElement.NamespaceURI);
            }

            result = FHashes.Add(HashInfo);
            return result;
        }
        /// <summary>
        /// Registers a hash pair for each data object a timestamp or CAdES manifest lists. A null
        /// manifest, an XAdES manifest and references whose entry did not resolve are skipped,
        /// because only ASiCManifest files carry digests to compare.
        /// </summary>
        protected internal void AddHashInfosForManifest(TElASiCManifest Manifest)
        {
        if ((Manifest == null) || (Manifest.Signature.SignatureType == TSBASiCSignatureType.astXAdES))
            return;

        int i;
        TElASiCDataObjectReference Ref;

        int k = Manifest.ReferenceCount - 1;
        for (i = 0; i <= k; i++)
        {
            Ref = Manifest[i];
            if (Ref.Entry != null)
                AddHashInfo(Ref.Entry, Ref.HashAlgorithm);
        }
        }

        /// <summary>
        /// Looks up the registered pair and computes its hash on demand if it is still empty. A
        /// pair that was never registered returns an empty array, which every caller treats as a
        /// failure, so AddHashInfo must come first.
        /// </summary>
        protected internal byte[] HashOfEntry(TElZipArchiveDirectoryEntry Entry, int HashAlgorithm)
        {
            int I;
            byte[] result;
            TElASiCEntryHashInfo HashInfo;

            int k = FHashes.Count - 1;
            for (I = 0; I <= k; I++)
            {
                HashInfo = FHashes[I] as TElASiCEntryHashInfo;
                if ((HashInfo.Entry == Entry) && (HashInfo.HashAlgorithm == HashAlgorithm))
                {
                    if (HashInfo.Hash == null || HashInfo.Hash.Length == 0)
                        RecalculateEntryHash(HashInfo);

                    result = HashInfo.Hash;
                    return result;
                }
            }
            result = SBUtils.__Global.EmptyArray();
            return result;
        }

        /// <summary>
        /// Extracts the whole entry into memory, runs the reference transform chain over the bytes
        /// and hashes the result, storing it in the hash info. Output discarding is turned off so
        /// the extracted data really reaches TempStream; the entry's extraction stream and the
        /// discard flag are both put back in finally blocks even if extraction fails.
        /// </summary>
        protected internal void RecalculateTransformedEntryHash(TElASiCEntryHashInfo HashInfo)
        {
        bool PrevDiscardOutput;
        Stream OldStream;
        MemoryStream TempStream;
        byte[] Buf = null;

        PrevDiscardOutput = FDiscardOutput;
        try
        {
            FDiscardOutput = false;

            OldStream = HashInfo.Entry.ExtractionStream;
            try
            {
                TempStream = new MemoryStream();
                try
                {
                    HashInfo.Entry.ExtractionStream = TempStream;
                    InternalExtract(HashInfo.Entry);

                    // The buffer is sized from the stream length cast to int, so the full entry
                    // must fit in one array.
                    SBUtils.__Global.SetLength(ref Buf, (int)TempStream.Length);

                    TempStream.Position = 0;
                    TempStream.Read(Buf, 0, Buf == null ? 0 : Buf.Length);

                    Buf = HashInfo.FTransformChain.TransformData(Buf, 1);
                    HashInfo.FHash = TElHashFunction.Hash(HashInfo.FHashAlgorithm, Buf, 0, Buf == null ? 0 : Buf.Length);
                }
                finally
                {
                    FreeAndNil(ref TempStream);
                }
            }
            finally
            {
                HashInfo.Entry.ExtractionStream = OldStream;
            }
        }
        finally
        {
            FDiscardOutput = PrevDiscardOutput;
        }
        }

        /// <summary>
        /// Transformed entries need the decoded bytes, so they take the in-memory path. For all
        /// other entries the extraction runs with output discarded: the hash comes from the hashing
        /// unit that CreateExtractionProcessingUnits splices in while this info's hash is still
        /// empty.
        /// </summary>
        protected internal void RecalculateEntryHash(TElASiCEntryHashInfo HashInfo)
        {
        if (HashInfo.EntryTransformed)
            RecalculateTransformedEntryHash(HashInfo);
        else
        {
            bool PrevDiscardOutput;

            PrevDiscardOutput = FDiscardOutput;
            try
            {
                FDiscardOutput = true;
                InternalExtract(HashInfo.Entry);
            }
            finally
            {
                FDiscardOutput = PrevDiscardOutput;
            }
        }
        }

        /// <summary>
        /// In ASiC-S the timestamp covers the single signed document; in ASiC-E it covers the
        /// manifest file entry, so that manifest must already be hashed. The TSP client's hash
        /// algorithm selects the registered pair, and a client result of 0 is the only one that
        /// stores the token as Contents.
        /// </summary>
        protected internal void InternalCalculateTimestamp(TElASiCTimestamp Timestamp)
        {
        int result;
        byte[] HashedData;
        byte[] TimestampToken = null;
        TElZipArchiveDirectoryEntry Entry;
        int Accuracy = 0, OrderedAccuracy = 0;

        if (Timestamp.TSPClient == null)
            throw new EElASiCError("Cannot calculate timestamp : no timestamp client");

        // HashedData starts as an empty array so ReleaseArray below has a value to release even if
        // the hash is not found.
        HashedData = SBUtils.__Global.EmptyArray();
        if (SignatureForm == TSBASiCSignatureForm.asfSimple)
            Entry = ASiCSSignedEntry();
        else
        {
            if (Timestamp.Manifest == null)
                throw new EElASiCError("Cannot calculate ASiC-E signature or timestamp without manifest");
                    
            Entry = Timestamp.Manifest.FileEntry;
        }

        HashedData = HashOfEntry(Entry, Timestamp.TSPClient.HashAlgorithm);
        if (HashedData == null || HashedData.Length == 0)
            throw new EElASiCError("Signing failed : hash is not calculated");

        result = Timestamp.TSPClient.Timestamp(HashedData,
                                                ref Accuracy, ref OrderedAccuracy, ref TimestampToken);
        // The hash is released before the result is checked, so it is freed on both the success
        // and the failure path.
        SBUtils.__Global.ReleaseArray(ref HashedData);
            
        if (result == 0) 
            Timestamp.Contents = TimestampToken;
        else
            throw new EElASiCError("Timestamping failed");
        }

        /// <summary>
        /// Produces a detached CMS signature over the ASiC-S document or the ASiC-E manifest entry.
        /// For each signer whose signature content is still empty, the precomputed hash is handed
        /// to the CMS content with AddKnownHash, so the signer never reads the archive data.
        /// Signers that already carry content are left untouched, which keeps loaded signatures
        /// intact when new signers are added. The whole CMS message is then saved into Contents.
        /// </summary>
        protected internal void InternalCAdESSign(TElASiCCAdESSignature Signature)
        {
        int i;
        byte[] HashOfFile;
        MemoryStream MemStream;
        byte[] SignatureContent = null;
        TElASiCCAdESSignatureEntry SignatureEntry;
        TElZipArchiveDirectoryEntry Entry;
            
        HashOfFile = SBUtils.__Global.EmptyArray();
        try
        {
            if (SignatureForm == TSBASiCSignatureForm.asfSimple)
                Entry = ASiCSSignedEntry();
            else
            {
                if (Signature.Manifest == null)
                    throw new EElASiCError("Cannot calculate ASiC-E signature or timestamp without manifest");

                Entry = Signature.Manifest.FileEntry;
            }

            // Detached with ContentIsHash off: the CMS carries no copy of the data and relies on
            // the known hashes added per signer below.
            Signature.CMSMessage.Detached = true;
            Signature.CMSMessage.Content.ContentIsHash = false;

            int k = Signature.SignatureEntryCount - 1;
            for (i = 0; i <= k; i++)
            {
                SignatureEntry = Signature[i];
                // Non-empty content marks a signer already signed or loaded; re-signing it would
                // replace its existing value.
                if (SignatureEntry.Signature.Content != null && SignatureEntry.Signature.Content.Length > 0)
                    continue;
                        
                HashOfFile = HashOfEntry(Entry, SignatureEntry.Signature.DigestAlgorithm);
                if (HashOfFile == null || HashOfFile.Length == 0)
                    throw new EElASiCError("Signing failed : hash is not calculated");

                // Empty data plus the digest lets the CMS signer use this hash for the given
                // algorithm without the original bytes.
                Signature.CMSMessage.Content.AddKnownHash(SignatureEntry.Signature.DigestAlgorithm, SBUtils.__Global.EmptyArray(), HashOfFile);
                SignatureEntry.Signature.SigningTime = SBUtils.__Global.DateTimeUtcNow();
                // Chooses one of three ways to sign: the external handler if assigned, otherwise
                // local signing or the remote callback depending on RemoteSign.
                if (FOnExternalCAdESSign != null)
                    FOnExternalCAdESSign(this, SignatureEntry.Signature, SignatureEntry.SigningCertificate, SignatureEntry.SigningCertificateChain);
                else
                    if (!SignatureEntry.RemoteSign)
                        SignatureEntry.Signature.Sign(SignatureEntry.SigningCertificate, SignatureEntry.SigningCertificateChain);
                    else
                        SignatureEntry.Signature.SignRemote(SignatureEntry.SigningCertificate, SignatureEntry.RemoteSignCallback, SignatureEntry.RemoteSignParam, SignatureEntry.SigningCertificateChain);

                // Set straight after signing without running a verification.
                SignatureEntry.FValidity = TSBASiCSignatureValidity.asvValidSignatureAndHash;
            }

        }
        finally
        {
            // Only the last hash held in HashOfFile is released here; each loop pass overwrites
            // the variable.
            SBUtils.__Global.ReleaseArray(ref HashOfFile);
        }

        // The CMS message is serialized to memory and copied into a byte array so it can become
        // the entry's input data in InternalCompressEntry.
        MemStream = new MemoryStream();
        try
        {
            Signature.CMSMessage.Save(MemStream);

            MemStream.Position = 0;
            SBUtils.__Global.SetLength(ref SignatureContent, (int)MemStream.Length);
            MemStream.Read(SignatureContent, 0, (int)MemStream.Length);
        }
        finally
        {
            FreeAndNil(ref MemStream);
        }

        Signature.Contents = SignatureContent;
        }

        /// <summary>
        /// Adds one enveloped XML signature per new signature entry to a shared XAdESSignatures
        /// document and serializes that document into Contents. Each signature gets its own
        /// certificate storage, key info and signer, built in that order because the key info
        /// points at the storage and the signer at the key info. References carry digests taken
        /// from FHashes, so the data entries must have been hashed before this runs.
        /// </summary>
        protected internal void InternalXAdESSign(TElASiCXAdESSignature Signature)
        {
            int i;
            TElASiCXAdESSignatureEntry SignatureEntry;
            TElXMLDOMDocument document;
            TElXMLSigner signer;
            TElXAdESSigner XAdESSigner;
            TElXMLKeyInfoX509Data keyInfoData;
            TElMemoryCertStorage certStorage;
            TElXMLReference reference;
            MemoryStream MemStream;
            byte[] SignatureContent = null;

            // A document left by parsing is reused, so signatures already in the file stay and new
            // ones are appended after them under the same root.
            if (Signature.XMLDocument != null)
                document = Signature.XMLDocument;
            else
            {
                // A fresh document gets the XAdESSignatures root in the ETSI ASiC namespace and
                // explicit prefix declarations for asic, ds, xsi and xades.
                Signature.FXMLDocument = new TElXMLDOMDocument();
                document = Signature.XMLDocument;
                document.AppendChild(document.CreateElementNS("http://uri.etsi.org/02918/v1.2.1#", "XAdESSignatures"));
                document.DocumentElement.SetAttributeNS("", "xmlns:asic", "http://uri.etsi.org/02918/v1.2.1#");
                document.DocumentElement.SetAttributeNS("", "xmlns:ds", "http://www.w3.org/2000/09/xmldsig#");
                document.DocumentElement.SetAttributeNS("", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                document.DocumentElement.SetAttributeNS("", "xmlns:xades", "http://uri.etsi.org/01903/v1.3.2#");
            }

            int k = Signature.SignatureEntryCount - 1;
            for (i = 0; i <= k; i++)
            {
                SignatureEntry = Signature[i];
                // An entry with a verifier came from parsing an existing file and is already
                // signed, so only entries without one are processed.
                if (SignatureEntry.Verifier != null)
                    continue;

                // The storage gets the signing certificate and every chain certificate so the key
                // info can include them; it is freed in the outer finally after the signer and key
                // data.
                certStorage = new TElMemoryCertStorage(null);
                try
                {
                    if (SignatureEntry.SigningCertificate != null)
                        certStorage.Add(SignatureEntry.SigningCertificate, true);

                    if (SignatureEntry.SigningCertificateChain != null)
                    {
                        int t = SignatureEntry.SigningCertificateChain.Count - 1;
                        for (int u = 0; u <= t; u++)
                            certStorage.Add(SignatureEntry.SigningCertificateChain[u], true);
                    }

                        
                    keyInfoData = new TElXMLKeyInfoX509Data(false);
                    keyInfoData.Certificate = SignatureEntry.SigningCertificate;
                    keyInfoData.CertStorage = certStorage;
                    keyInfoData.IncludeKeyValue = false;

                    signer = new TElXMLSigner(null);
                    try
                    {
                        signer.CryptoProviderManager = CryptoProviderManager;
                        signer.CanonicalizationMethod = 1;
                        signer.SignatureMethod = SignatureEntry.SignatureMethod;
                        signer.KeyData = keyInfoData;
                        signer.IncludeKey = true;

                        int s = SignatureEntry.ReferenceCount - 1;
                        for (int j = 0; j <= s; j++)
                        {
                            // The digest comes from the hash infos that
                            // InternalAddSignatureEntries registered for each reference, and an
                            // empty one aborts the whole signing.
                            SignatureEntry[j].Hash = HashOfEntry(SignatureEntry[j].Entry, SignatureEntry[j].HashAlgorithm);
                            if (SignatureEntry[j].Hash == null || SignatureEntry[j].Hash.Length == 0)
                                throw new EElASiCError("Signing failed : hash is not calculated");

                            reference = new TElXMLReference();
                            // The reference URI is the entry path with forward slashes, escaped
                            // for XML; with option bit value 2 it is also converted from IRI to
                            // URI form.
                            reference.URI = SBXMLUtils.__Global.StringToXMLString(SBStrUtils.__Global.PathEnforceForwardSlashes(SignatureEntry[j].Entry.Path));

                            if ((FASiCOptions & 2) == 2)
                                reference.URI = SBXMLUtils.__Global.ConvertIRIToURI(reference.URI);

                            reference.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(SignatureEntry[j].HashAlgorithm);
                            reference.DigestValue = SignatureEntry[j].Hash;

                            // Lets the signer obtain an entry's bytes from the archive if it needs
                            // to hash the referenced data itself.
                            reference.OnProcessData += HandleReferenceProcessData;

                            signer.References.Add(reference);
                        }

                        // The entry's processor must be a TElXAdESSigner; qualifying properties
                        // are generated only if none exist yet, so properties set up beforehand
                        // are kept.
                        XAdESSigner = SignatureEntry.XAdESProcessor as TElXAdESSigner;
                        signer.XAdESProcessor = XAdESSigner;
                        if (XAdESSigner.QualifyingProperties == null)
                            XAdESSigner.Generate();

                        DoPrepareXAdESSignature(signer, XAdESSigner);

                        // With an external handler the signature value is not computed here; the
                        // handler receives the signer and the root element and must produce and
                        // place it.
                        if (FOnExternalXAdESSign == null)
                            signer.GenerateSignature();

                        DoBeforeXAdESSign(signer, XAdESSigner);
                        if (FOnExternalXAdESSign != null)
                            FOnExternalXAdESSign(this, signer, XAdESSigner, document.DocumentElement);
                        else
                            signer.SaveEnveloped(document.DocumentElement);

                        DoAfterXAdESSign(signer, XAdESSigner);

                    }
                    finally
                    {
                        // Signer and key info data are freed per entry; the certificate storage
                        // they refer to is freed after them in the enclosing finally.
                        FreeAndNil(ref signer);
                        FreeAndNil(ref keyInfoData);
                    }
                }
                finally
                {
                    FreeAndNil(ref certStorage);
                }
            }

            // The whole document, including signatures not touched in this call, is serialized as
            // the new contents of the signature file.
            MemStream = new MemoryStream();
            try
            {
                document.SaveToStream(MemStream);

                SBUtils.__Global.SetLength(ref SignatureContent, (int)MemStream.Length);
                MemStream.Position = 0;
                MemStream.Read(SignatureContent, 0, SignatureContent == null ? 0 : SignatureContent.Length);
            }
            finally
            {
                FreeAndNil(ref MemStream);
            }

            Signature.Contents = SignatureContent;
        }

        /// <summary>
        /// Parses what InternalLoadASiCSignatures collected, in a fixed order. Manifests come
        /// first, because an ASiCManifest's SigReference is what creates the timestamp or CAdES
        /// object in the extended form. Then timestamps, CAdES messages and XAdES documents are
        /// parsed, each registering the hash pairs that Validate will need later. XAdES entries
        /// that fail to load are kept and marked invalid rather than aborting the parse.
        /// </summary>
        protected internal void InternalParseASiCSignatures()
        {
        int i, j, k, K;
        TElASiCManifest Manifest;
        String EntryPath, MimeType, s;
        TElZipArchiveDirectoryEntry Entry;
        TElASiCTimestamp Timestamp;
        TElASiCCAdESSignature CadesSignature;
        TElASiCCAdESSignatureEntry CAdESEntry;
        TElASiCXAdESSignature XAdESSignature;
        TElASiCXAdESSignatureEntry XAdESEntry;
        TElASiCDataObjectReference DataObjRef;
        MemoryStream temp;
        TElXMLDOMDocument OldXMLDocument;
        TElXMLVerifier Verifier;
        TElXAdESVerifier XAdESVerifier;
        TElXMLReference XMLRef;
        TElXMLDOMNode node;

        TElXMLDOMElement DigestMethodElement, DigestValueElement;

        int Err;

        int t = ManifestCount - 1;
        for (i = 0; i <= t; i++)
        {
            Manifest = get_Manifests(i);

            // first of all, parse manifest, and then compare to signatures

            OldXMLDocument = new TElXMLDOMDocument();
            try
            {
                // The stored manifest bytes are parsed into a temporary DOM that is freed at the
                // end of this pass; nothing keeps a reference to it.
                temp = __Global.CreateMemoryStream(Manifest.Contents);
                try
                {
                    OldXMLDocument.LoadFromStream(temp);
                }
                finally
                {
                    FreeAndNil(ref temp);
                }

                if (SBStrUtils.__Global.StringEquals(OldXMLDocument.DocumentElement.LocalName, "ASiCManifest"))
                {
                    // for ASiC-S

                    node = OldXMLDocument.DocumentElement.FirstChild;
                    while (node != null)
                    {
                        // Only child nodes of type 1 in the ETSI ASiC namespace are read; anything
                        // else under the root is skipped.
                        if (node.NodeType == 1 && SBStrUtils.__Global.StringEquals(node.NamespaceURI, "http://uri.etsi.org/02918/v1.2.1#"))
                        {
                            if (SBStrUtils.__Global.StringEquals(node.LocalName, "SigReference"))
                            {
                                // A manifest may name at most one signature; a second SigReference
                                // throws.
                                if (Manifest.Signature != null)
                                    throw new EElASiCError("Too many signature references in manifest");

                                // The URI attribute is turned back into a path by IRI conversion,
                                // XML unescaping and slash normalization, the reverse of what
                                // InternalBuildManifest writes.
                                EntryPath = SBXMLUtils.__Global.ConvertURIToIRI((node as TElXMLDOMElement)["URI"]);
                                MimeType = (node as TElXMLDOMElement)["MimeType"];

                                Entry = Directory.EntryWithPath(SBStrUtils.__Global.PathNormalizeSlashes(SBXMLUtils.__Global.XMLStringToString(EntryPath)));
                                if (Entry == null)
                                    throw new EElASiCError("Invalid signature reference in manifest");
                                        
                                // The MimeType decides the object created: the timestamp-token
                                // type gives a timestamp, either PKCS#7 spelling gives a CAdES
                                // signature, and any other value throws.
                                if (SBStrUtils.__Global.StringEquals(MimeType, "application/vnd.etsi.timestamp-token"))
                                {
                                    Timestamp = new TElASiCTimestamp();
                                    Timestamp.Contents = ExtractContents(Entry);
                                    Timestamp.FileName = Entry.FileName;
                                    Timestamp.FileEntry = Entry;
                                    Manifest.Signature = Timestamp;
                                    FTimestamps.Add(Timestamp);
                                }
                                else if ((SBStrUtils.__Global.StringEquals(MimeType, "application/x-pkcs7-signature"))
                                    || (SBStrUtils.__Global.StringEquals(MimeType, "application/pkcs7-signature")))
                                {
                                    CadesSignature = new TElASiCCAdESSignature();
                                    CadesSignature.Contents = ExtractContents(Entry);
                                    CadesSignature.FileName = Entry.FileName;
                                    CadesSignature.FileEntry = Entry;
                                    Manifest.Signature = CadesSignature;
                                    FCAdESSignatures.Add(CadesSignature);
                                }
                                else
                                    throw new EElASiCError("Unknown signature mime type in manifest");
                            }
                            else if (SBStrUtils.__Global.StringEquals(node.LocalName, "DataObjectReference"))
                            {
                                EntryPath = SBXMLUtils.__Global.ConvertURIToIRI((node as TElXMLDOMElement)["URI"]);
                                DigestMethodElement = node as TElXMLDOMElement;
                                DigestMethodElement = SBXMLSec.__Global.FindChildElementSig(DigestMethodElement, "DigestMethod");

                                DigestValueElement = node as TElXMLDOMElement;
                                DigestValueElement = SBXMLSec.__Global.FindChildElementSig(DigestValueElement, "DigestValue");

                                Entry = Directory.EntryWithPath(SBStrUtils.__Global.PathNormalizeSlashes(SBXMLUtils.__Global.XMLStringToString(EntryPath)));
                                // A DataObjectReference needs both ds:DigestMethod and
                                // ds:DigestValue children and a URI that resolves to an archive
                                // entry; otherwise the manifest is rejected.
                                if (!((DigestMethodElement != null) && (DigestValueElement != null) && (Entry != null)))
                                    throw new EElASiCError("Invalid data object reference");

                                DataObjRef = new TElASiCDataObjectReference();
                                DataObjRef.Entry = Entry;
                                s = DigestMethodElement["Algorithm"];
                                // The algorithm URI is mapped to a digest method and then to the
                                // hash algorithm used to look up the recomputed digest.
                                DataObjRef.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(s));
                                s = SBXMLUtils.__Global.GetTextFromXMLElement(DigestValueElement);
                                // The base64 digest is kept as the expected value that
                                // InternalValidateManifestHashes compares against.
                                DataObjRef.Hash = SBXMLUtils.__Global.ConvertFromBase64String(s);

                                Manifest.FReferences.Add(DataObjRef);
                            }
                        }
                        node = node.NextSibling;
                    }
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(OldXMLDocument.DocumentElement.LocalName, "manifest"))
                    {
                        // for ASiC-E:
                        TElOpenDocumentXMLManifest OdfXml = new TElOpenDocumentXMLManifest();
                        try
                        {
                            // The ODF manifest is loaded from the root element and freed at once;
                            // nothing read from it is kept.
                            OdfXml.LoadFromXML(OldXMLDocument.DocumentElement);
                        }
                        finally
                        {
                            FreeAndNil(ref OdfXml);
                        }

                        // first, associate known entries (XAdES only) with the manifest
                        if (SignatureForm == TSBASiCSignatureForm.asfExtended)
                        {
                            Entry = Directory.EntryWithName("META-INF");
                            if (Entry == null)
                                return;

                            if (!Entry.IsDirectory)
                                throw new EElASiCError("Invalid META-INF directory (or not a directory)");

                            K = Entry.EntriesCount - 1;
                            for (j = 0; j <= K; j++)
                            {
                                TElZipArchiveDirectoryEntry childEntry = Entry[j];

                                int l = XAdESSignatureCount - 1;
                                for (k = 0; k <= l; k++)
                                {
                                    XAdESSignature = get_XAdESSignatures(k);
                                    if (XAdESSignature.FileEntry == childEntry)
                                    {
                                        Manifest.Signature = XAdESSignature;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                        throw new EElASiCError("Invalid ASiC manifest root element");
                }
            }
            finally
            {
                FreeAndNil(ref OldXMLDocument);
            }
        }
                
        int h;
        // parse timestamps
        k = TimestampCount - 1;
        for (i = 0; i <= k; i++)
        {
            // this[i] is the Timestamps indexer.
            Timestamp = this[i];
            Timestamp.TSPInfo = new TElClientTSPInfo();
            // A non-zero result marks the timestamp invalid and registers no hash pairs; Validate
            // then reports it invalid without hashing anything.
            Err = Timestamp.TSPInfo.ParseCMS(Timestamp.Contents);
            if (Err == 0)
            {
                Timestamp.Validity = TSBASiCSignatureValidity.asvValidSignature;
                if (SignatureForm == TSBASiCSignatureForm.asfSimple)
                    AddHashInfo(ASiCSSignedEntry(), Timestamp.TSPInfo.HashAlgorithm);
                else
                {
                    // In ASiC-E the timestamp covers the manifest file, and the manifest's data
                    // objects get their own pairs so their digests can be checked too.
                    AddHashInfo(Timestamp.Manifest.FileEntry, Timestamp.TSPInfo.HashAlgorithm);
                    AddHashInfosForManifest(Timestamp.Manifest);
                }
            }
            else
                Timestamp.Validity = TSBASiCSignatureValidity.asvInvalidSignature;
        }

        // parse CAdES signatures
        k = CAdESSignatureCount - 1;
        for (i = 0; i <= k; i++)
        {
            CadesSignature = get_CAdESSignatures(i);
            temp = __Global.CreateMemoryStream(CadesSignature.Contents);
            try
            {
                // Detached is set before Open so the message is read without embedded content.
                CadesSignature.CMSMessage.Detached = true;
                CadesSignature.CMSMessage.Open(temp, null, 0, 0);
            }
            finally
            {
                FreeAndNil(ref temp);
            }

            // One signature entry per CMS signer, each remembering its signer index in the
            // message.
            h = CadesSignature.CMSMessage.SignatureCount - 1;
            for (j = 0; j <= h; j++)
            {
                CAdESEntry = new TElASiCCAdESSignatureEntry();
                CAdESEntry.Signature = CadesSignature.CMSMessage[j];
                CAdESEntry.FSignatureIdx = j;
                CadesSignature.FSignatureEntries.Add(CAdESEntry);
            }

            // One hash pair per signer digest algorithm; signers that share an algorithm collapse
            // into one pair in AddHashInfo.
            if (SignatureForm == TSBASiCSignatureForm.asfSimple)
            {
                h = CadesSignature.CMSMessage.SignatureCount - 1;
                for (j = 0; j <= h; j++)
                    AddHashInfo(ASiCSSignedEntry(), CadesSignature.CMSMessage[j].DigestAlgorithm);
            }
            else
            {
                h = CadesSignature.CMSMessage.SignatureCount - 1;
                for (j = 0; j <= h; j++)
                    AddHashInfo(CadesSignature.Manifest.FileEntry, CadesSignature.CMSMessage[j].DigestAlgorithm);

                AddHashInfosForManifest(CadesSignature.Manifest);
            }

            // Left unknown until Validate runs with hash checking.
            CadesSignature.Validity = TSBASiCSignatureValidity.asvUnknown;
        }

        // parse XAdES signatures
        k = XAdESSignatureCount - 1;
        for (i = 0; i <= k; i++)
        {
            XAdESSignature = get_XAdESSignatures(i);
            OldXMLDocument = new TElXMLDOMDocument();
            try
            {
                temp = __Global.CreateMemoryStream(XAdESSignature.Contents);
                try
                {
                    OldXMLDocument.LoadFromStream(temp);
                }
                finally
                {
                    FreeAndNil(ref temp);
                }

                // The root of a signature file must be XAdESSignatures; otherwise the outer
                // handler frees the document and rethrows.
                if (!SBStrUtils.__Global.StringEquals(OldXMLDocument.DocumentElement.LocalName, "XAdESSignatures"))
                    throw new EElASiCError("Invalid signature root element");
                        
                node = OldXMLDocument.DocumentElement.FirstChild;
                while (node != null)
                {
                    // Only ds:Signature children of the root become signature entries; other nodes
                    // are skipped.
                    if ((node.NodeType == 1) && (SBStrUtils.__Global.StringEquals(node.LocalName, "Signature"))
                        && SBStrUtils.__Global.StringEquals(node.NamespaceURI, "http://www.w3.org/2000/09/xmldsig#"))
                    {
                        XAdESEntry = new TElASiCXAdESSignatureEntry();
                        // The entry is added before loading, so a signature that fails to load
                        // still appears in the list, marked invalid.
                        XAdESSignature.FSignatureEntries.Add(XAdESEntry);

                        Verifier = new TElXMLVerifier(null);
                        XAdESVerifier = new TElXAdESVerifier(null);
                        try
                        {
                            Verifier.XAdESProcessor = XAdESVerifier;
                            Verifier.Load(node as TElXMLDOMElement);

                            // Any signature method type other than sgnRSA is rejected; the
                            // exception is caught below and only this entry is marked invalid.
                            if (Verifier.SignatureMethodType != SBXMLConsts.TSBXMLSignatureMethod.sgnRSA)
                                throw new EElASiCError("Invalid XAdES signature method");

                            // The entry's hash algorithm is the digest part of its signature
                            // method.
                            XAdESEntry.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(Verifier.SignatureMethod));

                            t = Verifier.References.Count - 1;
                            for (j = 0; j <= t; j++)
                            {
                                XMLRef = Verifier.References[j];
                                DataObjRef = new TElASiCDataObjectReference();

                                // Routes digest computation for references that point into the
                                // archive through HandleReferenceProcessData.
                                XMLRef.OnProcessData += HandleReferenceProcessData;
                                DataObjRef.HashAlgorithm = SBXMLSec.__Global.DigestMethodToHashAlgorithm(XMLRef.DigestMethod);
                                
                                DataObjRef.Entry = Directory.EntryWithPath(SBStrUtils.__Global.PathNormalizeSlashes(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.ConvertURIToIRI(XMLRef.URI))));
                                DataObjRef.Hash = XMLRef.DigestValue;

                                // A reference that does not resolve to an archive entry is
                                // validated now by the verifier, and the result is kept in
                                // FHashValid for Validate to read.
                                if (DataObjRef.Entry == null) {
                                  DataObjRef.FHashValid = Verifier.ValidateReference(XMLRef);
                                }

                                XAdESEntry.FReferences.Add(DataObjRef);

                                // use transform before hash
                                if (DataObjRef.Entry != null)
                                  AddHashInfo(DataObjRef.Entry, DataObjRef.HashAlgorithm, XMLRef.TransformChain);
                            }

                            // The entry takes ownership of the verifier and XAdES processor; they
                            // are freed only on the failure path below.
                            XAdESEntry.FVerifier = Verifier;
                            XAdESEntry.FXAdESProcessor = XAdESVerifier;
                        }
                        catch (Exception E)
                        {
                            // The exception is written to the global dumper only when one exists
                            // and its level is not ddlNone; parsing then continues with the next
                            // node.
                            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
                                SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "ASiC", "SBASiCContainer", "TElASiCContainer", "InternalParseASiCSignatures", E);

                            XAdESEntry.Validity = TSBASiCSignatureValidity.asvInvalidSignature;
                            FreeAndNil(ref Verifier);
                            FreeAndNil(ref XAdESVerifier);
                        }
                    }

                    node = node.NextSibling;
                }

                // The parsed document stays with the signature so InternalXAdESSign can later
                // append new signatures to it.
                XAdESSignature.FXMLDocument = OldXMLDocument;
            }
            catch (Exception)
            {
                // On any other failure the document is freed and the exception rethrown; the
                // signature object stays in the list without a document.
                FreeAndNil(ref OldXMLDocument);
                throw;
            }
        }
        }

        /// <summary>
        /// Settles the signature form, collects the signature and manifest files from META-INF,
        /// then hands them to InternalParseASiCSignatures. The mimetype entry is read first and the
        /// archive comment second. A mimetype that matches neither ASiC type leaves the form as
        /// Open set it from the file extension.
        /// </summary>
        protected internal void InternalLoadASiCSignatures()
        {
            int i, j, k;
            TElZipArchiveDirectoryEntry ArchiveEntry, Entry;
            TElASiCManifest Manifest;
            string FileContents = "";

            ArchiveEntry = Directory.EntryWithPath("mimetype");
            if (ArchiveEntry != null)
                FileContents = SBStrUtils.__Global.UTF8ToStr(ExtractContents(ArchiveEntry));
            else
                if (ArchiveComment != null && ArchiveComment.Length > 0 && SBStrUtils.__Global.StringStartsWith(ArchiveComment, "mimetype=", true))
                    FileContents = SBStrUtils.__Global.StringSubstring(ArchiveComment, 9);

            if (FileContents != null && FileContents.Length > 0)
            {
                if (SBStrUtils.__Global.StringEquals(FileContents, "application/vnd.etsi.asic-s+zip"))
                    FSignatureForm = TSBASiCSignatureForm.asfSimple;
                else if (SBStrUtils.__Global.StringEquals(FileContents, "application/vnd.etsi.asic-e+zip"))
                    FSignatureForm = TSBASiCSignatureForm.asfExtended;
                
                SBUtils.__Global.ReleaseString(ref FileContents);
            }

            // If the form is still unknown it is guessed from the data: exactly one non-service
            // entry means ASiC-S, while zero or two or more mean ASiC-E. Example: mimetype,
            // META-INF and doc.pdf give one non-service entry, so ASiC-S.
            if (FSignatureForm == TSBASiCSignatureForm.asfUnknown)
            {
                j = 0;

                k = Directory.EntriesCount - 1;
                for (i = 0; i <= k; i++)
                    if (!IsServiceEntry(Directory[i]))
                        j++;

                if (j == 1)
                    FSignatureForm = TSBASiCSignatureForm.asfSimple;
                else
                    FSignatureForm = TSBASiCSignatureForm.asfExtended;
            }
            
            Entry = Directory.EntryWithName("META-INF");
            // Without META-INF there is nothing to load, and parsing is skipped as well.
            if (Entry == null)
                return;

            if (!Entry.IsDirectory)
                throw new EElASiCError("Invalid META-INF directory (or not a directory)");
                    
            // ASiC-S uses fixed names: each non-directory child called timestamp.tst,
            // signature.p7s or signatures.xml becomes the matching signature object.
            if (SignatureForm == TSBASiCSignatureForm.asfSimple)
            {
                TElASiCSignature AASiCSignature;
                k = Entry.EntriesCount - 1;
                for (i = 0; i <= k; i++)
                {
                    TElZipArchiveDirectoryEntry childEntry = Entry[i];
                    if (!childEntry.IsDirectory && SBStrUtils.__Global.StringEquals(childEntry.FileName, "timestamp.tst"))
                    {
                        AASiCSignature = new TElASiCTimestamp();
                        AASiCSignature.Contents = ExtractContents(childEntry);
                        AASiCSignature.FileName = childEntry.FileName;
                        AASiCSignature.FileEntry = childEntry;
                        FTimestamps.Add(AASiCSignature);   
                    }
                    if (!childEntry.IsDirectory && SBStrUtils.__Global.StringEquals(childEntry.FileName, "signature.p7s"))
                    {
                        AASiCSignature = new TElASiCCAdESSignature();
                        AASiCSignature.Contents = ExtractContents(childEntry);
                        AASiCSignature.FileName = childEntry.FileName;
                        AASiCSignature.FileEntry = childEntry;
                        FCAdESSignatures.Add(AASiCSignature);    
                    }
                    if (!childEntry.IsDirectory && SBStrUtils.__Global.StringEquals(childEntry.FileName, "signatures.xml"))
                    {
                        AASiCSignature = new TElASiCXAdESSignature();
                        AASiCSignature.Contents = ExtractContents(childEntry);
                        AASiCSignature.FileName = childEntry.FileName;
                        AASiCSignature.FileEntry = childEntry;
                        FXAdESSignatures.Add(AASiCSignature);
                    }
                }
            }
            else
            {
                // In ASiC-E only manifests and XAdES files are picked up here; timestamps and
                // CAdES signatures are created later from each ASiCManifest's SigReference. The
                // masks are tried in order, so a name matching several goes to the first branch.
                k = Entry.EntriesCount - 1;
                for (i = 0; i <= k; i++)
                {
                    TElZipArchiveDirectoryEntry childEntry = Entry[i];

                    if (SBStrUtils.__Global.FilenameMatchesMask(childEntry.FileName, "ASiCManifest*.xml", false))
                    {
                        Manifest = new TElASiCManifest();
                        Manifest.Contents = ExtractContents(childEntry);
                        Manifest.FileName = childEntry.FileName;
                        Manifest.FileEntry = childEntry;
                        FManifests.Add(Manifest);
                    } else if (SBStrUtils.__Global.FilenameMatchesMask(childEntry.FileName, "manifest*.xml", false))
                    {
                        Manifest = new TElASiCManifest();
                        Manifest.Contents = ExtractContents(childEntry);
                        Manifest.FileName = childEntry.FileName;
                        Manifest.FileEntry = childEntry;
                        FManifests.Add(Manifest);
                    }
                    else if (SBStrUtils.__Global.FilenameMatchesMask(childEntry.FileName, "*signatures*.xml", false))
                    {
                        TElASiCXAdESSignature AASiCSignature = new TElASiCXAdESSignature();
                        AASiCSignature.Contents = ExtractContents(childEntry);
                        AASiCSignature.FileName = childEntry.FileName;
                        AASiCSignature.FileEntry = childEntry;
                        FXAdESSignatures.Add(AASiCSignature);
                    }
                }
            }

            // Runs after every file is collected, because linking an ODF manifest to its XAdES
            // signature needs the XAdES list complete.
            InternalParseASiCSignatures();
        }

        /// <summary>
        /// Prepares the archive before data is written: adds entries for signatures and manifests
        /// that still need their content, and registers every hash pair that signing will need. The
        /// pairs must exist before the data entries are compressed so
        /// CreateCompressionProcessingUnits can hash them on the way through.
        /// </summary>
        protected internal void InternalAddSignatureEntries()
        {
        int i, j, h, k;
        TElASiCTimestamp Timestamp;
        TElASiCCAdESSignature CAdESSignature;
        TElASiCXAdESSignature XAdESSignature;
        TElASiCXAdESSignatureEntry SignatureEntry;
        TElASiCManifest Manifest;

        TElZipArchiveDirectoryEntry META_INF_dir = Directory.EntryWithPath("META-INF");
        // An existing META-INF must be a directory; a missing one is created only when
        // GenerateMetaInfEntry is set.
        if (META_INF_dir != null && !META_INF_dir.IsDirectory)
            throw new EElASiCError("Invalid META-INF directory (or not a directory)");

        if ((META_INF_dir == null) && (FGenerateMetaInfEntry))
        {
            META_INF_dir = Directory.AddEntry("META-INF");
            META_INF_dir.IsDirectory = true;
        }

        if (SignatureForm == TSBASiCSignatureForm.asfSimple)
        {
            // In ASiC-S only the first object of each list is considered, and one that already has
            // its content is skipped so its existing entry is kept.
            if (TimestampCount > 0 && !this[0].IsCalculated)
            {
                // add hash for this timestamp's file and create file on disk
                Timestamp = this[0];
                // The pair uses the TSP client's algorithm, which matches the lookup in
                // InternalCalculateTimestamp.
                AddHashInfo(ASiCSSignedEntry(), Timestamp.TSPClient.HashAlgorithm);

                Timestamp.FileEntry = Directory.AddEntry("META-INF/" + Timestamp.FileName);
                Timestamp.FileEntry.CompressionMethod = CompressionAlgorithm;
                Timestamp.FileEntry.CompressionLevel = CompressionLevel;
            }

            if (CAdESSignatureCount > 0 && !get_CAdESSignatures(0).IsCalculated)
            {
                // add hash for this signature's file and create file on disk
                // this also means that we have to add hash info for each
                // CMS signature!
                CAdESSignature = get_CAdESSignatures(0);
                if (CAdESSignature.SignatureEntryCount == 0)
                    throw new EElASiCError("No signers for CAdES signature specified");

                // The variable now holds the single signed document entry, not the META-INF
                // directory.
                META_INF_dir = ASiCSSignedEntry();
                int t = CAdESSignature.SignatureEntryCount - 1;
                for (i = 0; i <= t; i++)
                    AddHashInfo(META_INF_dir, CAdESSignature[i].Signature.DigestAlgorithm);

                CAdESSignature.FileEntry = Directory.AddEntry("META-INF/" + CAdESSignature.FileName);
                CAdESSignature.FileEntry.CompressionMethod = CompressionAlgorithm;
                CAdESSignature.FileEntry.CompressionLevel = CompressionLevel;
            }

            if (XAdESSignatureCount > 0 && !get_XAdESSignatures(0).IsCalculated)
            {
                XAdESSignature = get_XAdESSignatures(0);
                if (XAdESSignature.SignatureEntryCount == 0)
                    throw new EElASiCError("No signature entries for XAdES signature specified");

                k = XAdESSignature.SignatureEntryCount - 1;
                for (i = 0; i <= k; i++)
                {
                    SignatureEntry = XAdESSignature[i];
                    int t = SignatureEntry.ReferenceCount - 1;
                    for (j = 0; j <= t; j++)
                    {
                        if (SignatureEntry[j].Entry != null)
                            AddHashInfo(SignatureEntry[j].Entry, SignatureEntry[j].HashAlgorithm);
                    }
                }


                // Entries for signature and manifest files are added with AddEntry or
                // AddUnparsedEntry depending on GenerateMetaInfEntry; the same choice repeats for
                // every such entry below.
                if (FGenerateMetaInfEntry)
                    XAdESSignature.FileEntry = Directory.AddEntry("META-INF/" + XAdESSignature.FileName);
                else
                    XAdESSignature.FileEntry = Directory.AddUnparsedEntry("META-INF/" + XAdESSignature.FileName);

                XAdESSignature.FileEntry.CompressionMethod = CompressionAlgorithm;
                XAdESSignature.FileEntry.CompressionLevel = CompressionLevel;
            }

        }
        else
        {
            // Every manifest gets a new entry and a pair per data object, and its signature gets
            // its own entry; the manifest file is then registered as the data its signature
            // covers.
            k = ManifestCount - 1;
            for (i = 0; i <= k; i++)
            {
                Manifest = get_Manifests(i);

                // create file entry and add hash for every data object
                if (FGenerateMetaInfEntry)
                    Manifest.FileEntry = Directory.AddEntry("META-INF/" + Manifest.FileName);
                else
                    Manifest.FileEntry = Directory.AddUnparsedEntry("META-INF/" + Manifest.FileName);

                Manifest.FileEntry.CompressionMethod = CompressionAlgorithm;
                Manifest.FileEntry.CompressionLevel = CompressionLevel;

                // Checked after the manifest entry is added, so a manifest without a signature
                // stops compression with that entry already in the directory.
                if (Manifest.Signature == null)
                    throw new EElASiCError("Manifest without signature reference is not allowed");


                int t = Manifest.ReferenceCount - 1;
                for (j = 0; j <= t; j++)
                    AddHashInfo(Manifest[j].Entry, Manifest[j].HashAlgorithm);


                // create file entry and calculate hash of the embedded signature
                if (FGenerateMetaInfEntry)
                    Manifest.Signature.FileEntry = Directory.AddEntry("META-INF/" + Manifest.Signature.FileName);
                else
                    Manifest.Signature.FileEntry = Directory.AddUnparsedEntry("META-INF/" + Manifest.Signature.FileName);

                Manifest.Signature.FileEntry.CompressionMethod = CompressionAlgorithm;
                Manifest.Signature.FileEntry.CompressionLevel = CompressionLevel;

                // The manifest entry is registered with the algorithm the timestamp will use: the
                // TSP client's if one is set, otherwise the one parsed from an existing token.
                if (Manifest.Signature.SignatureType == TSBASiCSignatureType.astTimestamp)
                {
                    // calculate hash for timestamp
                    if (((Manifest.Signature as TElASiCTimestamp).TSPClient) != null)
                        AddHashInfo(Manifest.FileEntry, ((Manifest.Signature as TElASiCTimestamp).TSPClient.HashAlgorithm));
                    else
                        AddHashInfo(Manifest.FileEntry, ((Manifest.Signature as TElASiCTimestamp).TSPInfo.HashAlgorithm));
                } 
                else if (Manifest.Signature.SignatureType == TSBASiCSignatureType.astCAdES)
                {
                    // calculate hash(es) for CAdES signature
                    CAdESSignature = Manifest.Signature as TElASiCCAdESSignature;
                    if (CAdESSignature.SignatureEntryCount == 0)
                        throw new EElASiCError("No signers for CAdES signature specified");

                    t = CAdESSignature.SignatureEntryCount - 1;
                    // One pair per CAdES signer digest algorithm on the manifest entry, matching
                    // what InternalCAdESSign looks up.
                    for (j = 0; j <= t; j++)
                        AddHashInfo(Manifest.FileEntry, CAdESSignature[j].Signature.DigestAlgorithm);
                }
                else
                {
                    // calculate hashes for XAdES signature
                    XAdESSignature = Manifest.Signature as TElASiCXAdESSignature;
                    if (XAdESSignature.SignatureEntryCount == 0)
                        throw new EElASiCError("No signers for CAdES signature specified");

                    // there's no applicable hash value in the signature itself, as it is embedded
                    // into XML, so a fixed hash algorithm is used
                    t = XAdESSignature.SignatureEntryCount - 1;
                    // The same pair is added once per entry, and AddHashInfo collapses the repeats
                    // into one item.
                    for (j = 0; j <= t; j++)
                        AddHashInfo(Manifest.FileEntry, 28929);
                }
            }

            // add keys for XAdES signatures
            k = XAdESSignatureCount - 1;
            for (j = 0; j <= k; j++)
            {
                XAdESSignature = get_XAdESSignatures(j);
                if (XAdESSignature.SignatureEntryCount == 0)
                    throw new EElASiCError("No signature entries for XAdES signature specified");

                int t1 = XAdESSignature.SignatureEntryCount - 1;
                for (i = 0; i <= t1; i++)
                {
                    SignatureEntry = XAdESSignature[i];
                    int t = SignatureEntry.ReferenceCount - 1;
                    for (h = 0; h <= t; h++)
                    {
                        if (SignatureEntry[h].Entry != null)
                            AddHashInfo(SignatureEntry[h].Entry, SignatureEntry[h].HashAlgorithm);
                    }
                }


                if (FGenerateMetaInfEntry)
                    XAdESSignature.FileEntry = Directory.AddEntry("META-INF/" + XAdESSignature.FileName);
                else
                    XAdESSignature.FileEntry = Directory.AddUnparsedEntry("META-INF/" + XAdESSignature.FileName);

                XAdESSignature.FileEntry.CompressionMethod = CompressionAlgorithm;
                XAdESSignature.FileEntry.CompressionLevel = CompressionLevel;
            }
        }
        }

        /// <summary>
        /// Builds the manifest file content. For timestamp and CAdES signatures it is an ETSI
        /// ASiCManifest with one SigReference and one DataObjectReference per data object, each
        /// carrying the digest from HashOfEntry. For XAdES signatures it is an ODF-style manifest
        /// listing the container root and the data paths, with no digests. The signature's file
        /// entry must already exist, since its path becomes the SigReference URI.
        /// </summary>
        protected internal void InternalBuildManifest(TElASiCManifest Manifest)
        {
        int i;
        TElXMLDOMDocument document;
        TElXMLDOMElement element;
        MemoryStream MemStream;
        TElOpenDocumentXMLManifest OdfManifest;
        string s;

        byte[] SignatureContent = null;

        document = new TElXMLDOMDocument();
        try
        {
            if (Manifest.Signature.SignatureType != TSBASiCSignatureType.astXAdES)
            {
                document.AppendChild(document.CreateElementNS("http://uri.etsi.org/02918/v1.2.1#", "ASiCManifest"));
                document.DocumentElement.SetAttributeNS("", "xmlns:asic", "http://uri.etsi.org/02918/v1.2.1#");
                document.DocumentElement.SetAttributeNS("", "xmlns:ds", "http://www.w3.org/2000/09/xmldsig#");
                document.DocumentElement.SetAttributeNS("", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                        
                element = document.CreateElementNS("http://uri.etsi.org/02918/v1.2.1#", "SigReference");
                document.DocumentElement.AppendChild(element);
                s = SBXMLUtils.__Global.StringToXMLString(SBStrUtils.__Global.PathEnforceForwardSlashes(Manifest.Signature.FileEntry.Path));
                if ((FASiCOptions & 2) == 2)
                    s = SBXMLUtils.__Global.ConvertIRIToURI(s);
                element["URI"] = s;
                // The MimeType follows the signature type; these are the values
                // InternalParseASiCSignatures recognises for timestamps and CAdES.
                if (Manifest.Signature.SignatureType == TSBASiCSignatureType.astTimestamp)
                    element["MimeType"] = "application/vnd.etsi.timestamp-token";
                else if (Manifest.Signature.SignatureType == TSBASiCSignatureType.astCAdES)
                    element["MimeType"] = "application/x-pkcs7-signature";
                else
                    element["MimeType"] = "text/xml";

                int t = Manifest.ReferenceCount - 1;
                for (i = 0; i <= t; i++)
                {
                    element = document.CreateElementNS("http://uri.etsi.org/02918/v1.2.1#", "DataObjectReference");
                    document.DocumentElement.AppendChild(element);

                    s = SBXMLUtils.__Global.StringToXMLString(SBStrUtils.__Global.PathEnforceForwardSlashes(Manifest[i].Entry.Path));
                    if ((FASiCOptions & 2) == 2)
                        s = SBXMLUtils.__Global.ConvertIRIToURI(s);
                    element["URI"] = s;
                    // The MimeType attribute is written only when the reference has a non-empty
                    // media type.
                    if (!SBStrUtils.__Global.StringIsEmpty(Manifest[i].MediaType))
                        element["MimeType"] = Manifest[i].MediaType;

                    TElXMLDOMElement subElement = document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
                    subElement["Algorithm"] = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(Manifest[i].HashAlgorithm));
                    element.AppendChild(subElement);
                    subElement = document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestValue");

                    // The digest comes from FHashes, filled while the data entries were compressed
                    // or by re-extraction, and is also stored on the reference.
                    Manifest[i].Hash = HashOfEntry(Manifest[i].Entry, Manifest[i].HashAlgorithm);
                    SBXMLUtils.__Global.AddTextToXMLElement(SBXMLUtils.__Global.ConvertToBase64String(Manifest[i].Hash), subElement);
                    element.AppendChild(subElement);
                }

            }
            else
            {
                OdfManifest = new TElOpenDocumentXMLManifest();
                try
                {
                    // The ODF manifest starts with the root path "/" mapped to the ASiC-E
                    // container type, then one line per data entry.
                    OdfManifest.Add("/", "application/vnd.etsi.asic-e+zip");
                    int t = Manifest.ReferenceCount - 1;
                    for (i = 0; i <= t; i++)
                        OdfManifest.Add(SBStrUtils.__Global.PathEnforceForwardSlashes(Manifest[i].Entry.Path), Manifest[i].MediaType);

                    DoBeforeManifestPrepared(OdfManifest);
                    document.AppendChild(OdfManifest.SaveToXML(document));
                }
                finally
                {
                    FreeAndNil(ref OdfManifest);
                }
            }

            DoManifestPrepared(document);
            MemStream = new MemoryStream();
            try
            {
                document.SaveToStream(MemStream);

                SBUtils.__Global.SetLength(ref SignatureContent, (int)MemStream.Length);
                MemStream.Position = 0;
                MemStream.Read(SignatureContent, 0, SignatureContent == null ? 0 : SignatureContent.Length);
            }
            finally
            {
                FreeAndNil(ref MemStream);
            }

            // The serialized bytes become Contents, which InternalCompressEntry then sets as the
            // manifest entry's input data.
            Manifest.Contents = SignatureContent;
        }
        finally
        {
            FreeAndNil(ref document);
        }
        }

        /// <summary>
        /// Returns true for a null manifest or one whose signature is XAdES, since only
        /// ASiCManifest files hold digests. Otherwise every reference must resolve to an entry and
        /// its recomputed hash must equal the stored one. The loop does not stop at the first
        /// failure, so FHashValid is set on every reference.
        /// </summary>
        protected internal bool InternalValidateManifestHashes(TElASiCManifest Manifest)
        {
        int I;
        TElASiCDataObjectReference Ref;
        byte[] Buf;
        bool result = true;

        // it's OK for ASiC-S or XAdES
        if (Manifest == null || Manifest.Signature.SignatureType == TSBASiCSignatureType.astXAdES)
            return result;
            
        int k = Manifest.ReferenceCount - 1;
        for (I = 0; I <= k; I++)
        {
            Ref = Manifest[I];
            if (Ref.Entry != null)
            {
                Buf = HashOfEntry(Ref.Entry, Ref.HashAlgorithm);
                // An empty recomputed hash, for example from a pair never registered, counts as a
                // mismatch.
                if (Buf == null || Buf.Length == 0 || !SBUtils.__Global.CompareMem(Buf, Ref.Hash))
                {
                    Ref.FHashValid = false;
                    result = false;
                }
                else
                    Ref.FHashValid = true;
            }
            else
            {
                Ref.FHashValid = false;
                result = false;
            }
        }
        return result;
        }

        /// <summary>
        /// Before writing a new archive the mimetype entry gets its data: a mime type chosen by
        /// form if none is set, and an archive comment "mimetype=&lt;type&gt;" if the comment is
        /// empty. Signature entries and hash pairs are then added, and the base class writes all
        /// entries, calling InternalCompressEntry for each.
        /// </summary>
        protected internal override void InternalCompress()
        {
            if (NewArchive)
            {
                TElZipArchiveDirectoryEntry MimeTypeEntry = Directory.EntryWithName("mimetype");
                if (MimeTypeEntry != null)
                {
                    if (FMimeType == null || FMimeType.Length == 0)
                    {
                        if (FSignatureForm == TSBASiCSignatureForm.asfExtended)
                            FMimeType = "application/vnd.etsi.asic-e+zip";
                        else
                            FMimeType = "application/vnd.etsi.asic-s+zip";
                    }

                    if (ArchiveComment == null || ArchiveComment.Length == 0)
                        ArchiveComment = "mimetype=" + FMimeType;

                    MimeTypeEntry.InputData = SBStrUtils.__Global.StrToUTF8(FMimeType);
                }
            }

            // Must run before base compression so the hash pairs exist when the data entries pass
            // through their processing units.
            InternalAddSignatureEntries();

            try
            {
                base.InternalCompress();
            }
            finally
            {
                // Hash infos are freed whether compression succeeds or fails, so each compression
                // starts with no stale hashes.
                int I;
                int k = FHashes.Count - 1;
                for (I = 0; I <= k; I++)
                    (FHashes[I] as TElASiCEntryHashInfo).Free();
                FHashes.Clear();
            }
        }

        /// <summary>
        /// Runs just before an entry is written. If it is the file of a signature without content,
        /// the missing hashes are computed, the signature is produced and its bytes become the
        /// entry's input. A manifest without contents is built first. Entries written earlier have
        /// already been hashed by their hashing units, so signature files placed after the data
        /// need no extra extraction.
        /// </summary>
        protected internal override void InternalCompressEntry(TElZipArchiveDirectoryEntry Entry)
        {
            TElASiCSignature Signature;
            TElASiCManifest Manifest;
            int i;

            int k = ASiCSignatureCount - 1;
            for (i = 0; i <= k; i++)
            {
                Signature = get_ASiCSignatures(i);
                if ((Signature.IsCalculated == false) && (Signature.FileEntry == Entry))
                {
                    // Fills any hashes still empty for this signature's data by extracting those
                    // entries before signing.
                    CalculateMissingHashes(Signature);
                    if (Signature.SignatureType == TSBASiCSignatureType.astTimestamp)
                        InternalCalculateTimestamp(Signature as TElASiCTimestamp);
                    else
                        if (Signature.SignatureType == TSBASiCSignatureType.astCAdES)
                            InternalCAdESSign(Signature as TElASiCCAdESSignature);
                        else
                            if (Signature.SignatureType == TSBASiCSignatureType.astXAdES)
                                InternalXAdESSign(Signature as TElASiCXAdESSignature);
                    Signature.FileEntry.InputData = Signature.Contents;
                }

            }

            k = ManifestCount - 1;
            for (i = 0; i <= k; i++)
            {
                Manifest = get_Manifests(i);
                if (Manifest.FileEntry == Entry)
                {
                    if (Manifest.Contents == null || Manifest.Contents.Length == 0)
                        InternalBuildManifest(Manifest);
                    Manifest.FileEntry.InputData = Manifest.Contents;
                }
            }

            base.InternalCompressEntry(Entry);
        }

        /// <summary>
        /// Hashing units sit at the front of the unit list during compression; each is finalized,
        /// which completes its hash, and freed before the base class finishes the entry.
        /// </summary>
        protected internal override void InternalFinishCompression(TElZipArchiveDirectoryEntry Entry)
        {
            while ((FProcessingUnits.Count > 0) && (FProcessingUnits[0] as TElZipProcessingUnit) is TElASiCHashingUnit)
            {
                (FProcessingUnits[0] as TElASiCHashingUnit).FinalizeProcessing();
                (FProcessingUnits[0] as TElASiCHashingUnit).Free();
                FProcessingUnits.RemoveAt(0);
            }

            base.InternalFinishCompression(Entry);
        }

        /// <summary>
        /// After the base chain is built, one hashing unit per registered pair for this entry is
        /// inserted at index 0, each outputting to the previous head. Data thus passes through
        /// every hashing unit before the base units. Two algorithms for one entry give two units in
        /// a row.
        /// </summary>
        protected internal override void CreateCompressionProcessingUnits(TElZipArchiveDirectoryEntry Entry)
        {
            int i;
            TElASiCEntryHashInfo Info;
            TElASiCHashingUnit HashingUnit;

            base.CreateCompressionProcessingUnits(Entry);

            int k = FHashes.Count - 1;
            for (i = 0; i <= k; i++)
            {
                Info = FHashes[i] as TElASiCEntryHashInfo;
                if (Info.Entry == Entry)
                {
                    HashingUnit = new TElASiCHashingUnit();
                    HashingUnit.ProcessingEntry = Entry;
                    HashingUnit.HashInfo = Info;
                    HashingUnit.OutputProcessingUnit = FProcessingUnits[0] as TElZipProcessingUnit;
                    HashingUnit.CryptoProviderManager = CryptoProviderManager;
                    HashingUnit.InitializeProcessing();
                    FProcessingUnits.Insert(0, HashingUnit);
                }
            }
        }

        protected internal override void InternalExtract(TElZipArchiveDirectoryEntry Entry)
        {
            base.InternalExtract(Entry);
        }

        /// <summary>
        /// Hashing units are appended at the tail during extraction. Each is unwound from the end:
        /// the unit before it takes back its output stream and loses its output unit, then the
        /// hashing unit is finalized and freed. The loop stops at the first non-hashing unit and
        /// leaves at least one unit.
        /// </summary>
        protected internal override void InternalFinishExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            while (FProcessingUnits.Count >= 2)
            {
                TElZipProcessingUnit ProcessingUnit = FProcessingUnits[FProcessingUnits.Count - 1] as TElZipProcessingUnit;
                if (ProcessingUnit is TElASiCHashingUnit)
                {
                    TElZipProcessingUnit NextProcessingUnit = FProcessingUnits[FProcessingUnits.Count - 2] as TElZipProcessingUnit;
                    NextProcessingUnit.OutputStream = ProcessingUnit.OutputStream;
                    NextProcessingUnit.OutputProcessingUnit = null;
                    ProcessingUnit.FinalizeProcessing();
                    ProcessingUnit.Free();
                    FProcessingUnits.RemoveAt(FProcessingUnits.Count - 1);
                }
                else
                    break;
            }

            base.InternalFinishExtraction(Entry);
        }

        /// <summary>
        /// A hashing unit is added only for this entry's pairs that have no hash yet and no
        /// transforms; transformed pairs are hashed in RecalculateTransformedEntryHash. Each new
        /// unit takes the previous tail's output stream and becomes that tail's output unit, so
        /// data is hashed and still reaches the original destination.
        /// </summary>
        protected internal override void CreateExtractionProcessingUnits(TElZipArchiveDirectoryEntry Entry)
        {
            int i;
            TElASiCEntryHashInfo Info;
            TElASiCHashingUnit HashingUnit;
            TElZipProcessingUnit ProcessingUnit;

            base.CreateExtractionProcessingUnits(Entry);

            int k = FHashes.Count - 1;
            for (i = 0; i <= k; i++)
            {
                Info = FHashes[i] as TElASiCEntryHashInfo;
                if (((Info.Hash == null) || (Info.Hash.Length == 0)) && (Info.Entry == Entry) && !Info.EntryTransformed)
                {
                    HashingUnit = new TElASiCHashingUnit();
                    HashingUnit.ProcessingEntry = Entry;
                    HashingUnit.HashInfo = Info;
                    HashingUnit.CryptoProviderManager = CryptoProviderManager;

                    FProcessingUnits.Add(HashingUnit);
                    ProcessingUnit = FProcessingUnits[FProcessingUnits.Count - 2] as TElZipProcessingUnit;
                    HashingUnit.OutputStream = ProcessingUnit.OutputStream;
                    ProcessingUnit.OutputProcessingUnit = HashingUnit;

                    ProcessingUnit.OutputStream = null;
                    HashingUnit.InitializeProcessing();
                }
            }
        }

        /// <summary>
        /// Extracts, with output discarded, every entry that has a pair with an empty hash and that
        /// the given signature depends on; a null signature means all such entries. The hashing
        /// units spliced in during extraction fill the hashes. Pairs with transforms are not filled
        /// here; HashOfEntry fills them later on demand. An entry with several empty pairs is
        /// listed once per pair.
        /// </summary>
        protected internal void CalculateMissingHashes(TElASiCSignature Signature)
        {
        int i, j, k, h;
        long Pos;
        ArrayList iter = new ArrayList();
        
        TElASiCEntryHashInfo HashInfo;
        TElASiCXAdESSignature XAdESSignature;

        bool save = FDiscardOutput, found;

        FDiscardOutput = true;
        /* loop through hash infos */
        try
        {
        k = FHashes.Count - 1;
        for (i = 0; i <= k; i++)
        {
            HashInfo = FHashes[i] as TElASiCEntryHashInfo;
            if (HashInfo.Hash == null || HashInfo.Hash.Length == 0)
            {
                if (Signature != null)
                {
                    if (Signature.SignatureType == TSBASiCSignatureType.astTimestamp || Signature.SignatureType == TSBASiCSignatureType.astCAdES)
                    {
                        /* if - for signature for THIS entry, only - then this entry should be extracted */
                        if ((FSignatureForm == TSBASiCSignatureForm.asfSimple) && (HashInfo.Entry == ASiCSSignedEntry()))
                            iter.Add(HashInfo.Entry);
                        else
                            if ((FSignatureForm == TSBASiCSignatureForm.asfExtended) && (Signature.Manifest != null))
                            {
                                if (Signature.Manifest.FileEntry == HashInfo.Entry)
                                    iter.Add(HashInfo.Entry);
                                int t = Signature.Manifest.ReferenceCount - 1;
                                for (j = 0; j <= t; j++)
                                {
                                    if (Signature.Manifest[j].Entry == HashInfo.Entry)
                                    {
                                        iter.Add(HashInfo.Entry);
                                        break;
                                    }
                                }
                            }
                    }
                    else
                    {
                        /* signature is XAdES - we should extract every entry used by this signature */
                        found = false;
                        XAdESSignature = Signature as TElASiCXAdESSignature;
                        int s = XAdESSignature.SignatureEntryCount - 1;
                        for (h = 0; h <= s; h++)
                        {
                            int t = XAdESSignature[h].ReferenceCount - 1;
                            for (j = 0; j <= t; j++)
                            {
                                if (XAdESSignature[h][j].Entry == HashInfo.Entry)
                                {
                                    iter.Add(HashInfo.Entry);
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                break;
                        }
                    }
                }
                else
                    iter.Add(HashInfo.Entry);
            }
        }

        k = iter.Count - 1;
        for (i = 0; i <= k; i++)
        {
            // When compressing within the same archive, extraction moves the shared work stream,
            // so its position is saved and restored around each extract.
            if (FSameArchive && FCompressing)
            {
                Pos = FWorkStream.Position;
                Extract(iter[i] as TElZipArchiveDirectoryEntry, "");
                FWorkStream.Position = Pos;
            }
            else
                Extract(iter[i] as TElZipArchiveDirectoryEntry, "");
        }
        }
        finally
        {
        FDiscardOutput = save;
        FreeAndNil(ref iter);
        }
        }

        /// <summary>
        /// Supplies the bytes of an archive entry to an XML reference's hash function. It acts only
        /// for references without transforms whose URI resolves to an entry, and leaves all others,
        /// and data already processed, to the default handling. It reads first from the compression
        /// stream the container is asked for, otherwise extracts the entry into memory, and sets
        /// DataProcessed so the default handling is skipped.
        /// </summary>
        protected internal void HandleReferenceProcessData(object Sender, TElHashFunction HashFunc, short CanonicalizationMethod, ref bool DataProcessed)
        {
        TElZipArchiveDirectoryEntry Entry;
                    
        if (DataProcessed)
            return;

        DataProcessed = false;
        if (!(Sender is TElXMLReference)) return;

        var xmlRef = Sender as TElXMLReference;
        if (xmlRef.TransformChain.Count != 0)
          return;

        Entry = Directory.EntryWithPath(SBStrUtils.__Global.PathNormalizeSlashes(SBXMLUtils.__Global.XMLStringToString(SBXMLUtils.__Global.ConvertURIToIRI(xmlRef.URI))));
        if (Entry == null) return;

        // Gives handlers the chance to supply the entry's source data during compression; the
        // stream is rewound to 0 before hashing.
        DoCompressionStreamNeeded(Entry, ref FCompressionStream);

        if (FCompressionStream != null)
        {
            try
            {
                FCompressionStream.Position = 0;
                HashFunc.UpdateStream(FCompressionStream, 0);

                DataProcessed = true;
            }
            finally
            {
                if (FCompressionStream != null)
                {
                    // A stream the container owns is closed and freed; a borrowed one is only
                    // detached.
                    if (FOwnCompressionStream)
                    {
                        FCompressionStream.Close();
                        FreeAndNil(ref FCompressionStream);
                    }
                    else
                        FCompressionStream = null;
                }
            }
        }
        else
        {
            Stream workStream = new MemoryStream();
            try
            {
                // The entry's extraction stream is pointed at a memory buffer and set back to null
                // afterwards, not to any earlier value.
                Entry.ExtractionStream = workStream;
                Extract(Entry, "");

                workStream.Position = 0;
                HashFunc.UpdateStream(workStream, 0);

                DataProcessed = true;
            }
            finally
            {
                Entry.ExtractionStream = null;
                
                workStream.Close();
                FreeAndNil(ref workStream);
            }
        }
        }

        /* constructor/destructor */
        public TElASiCContainer(TSBComponentBase AOwner) : base(AOwner)
        {
            // All five lists start empty, the form is unknown until Open or the setter, META-INF
            // generation is on, UTF-8 file names are enabled and no option bits are set.
            FTimestamps = new ArrayList();
            FCAdESSignatures = new ArrayList();

            FXAdESSignatures = new ArrayList();

            FManifests = new ArrayList();

            FHashes = new ArrayList();

            FSignatureForm = TSBASiCSignatureForm.asfUnknown;
            FGenerateMetaInfEntry = true;
            FUseUTF8Filenames = true;
            FASiCOptions = 0;
        }

        public TElASiCContainer() : this(null)
        {
        }

        /// <summary>
        /// Closes an open archive first, then frees all signature, hash and manifest objects before
        /// the lists themselves.
        /// </summary>
        public override void Destroy()
        {
            if (this.Opened)
                Close();

            ClearASiCSignatures();
            ClearHashes();
            ClearManifests();

            FreeAndNil(ref FTimestamps);
            FreeAndNil(ref FCAdESSignatures);
            FreeAndNil(ref FXAdESSignatures);
            FreeAndNil(ref FManifests);
            FreeAndNil(ref FHashes);

            base.Destroy();
        }
        
        /// <summary>
        /// The mimetype entry is added first and with compression method 0; META-INF is added as a
        /// directory only when GenerateMetaInfEntry is set.
        /// </summary>
        public override void CreateArchive()
        {
        base.CreateArchive();

        TElZipArchiveDirectoryEntry MimeTypeEntry = Directory.AddNewEntry("mimetype");
        MimeTypeEntry.IsDirectory = false;
        MimeTypeEntry.CompressionMethod = 0;

        if (FGenerateMetaInfEntry)
        {
            MimeTypeEntry = Directory.AddNewEntry("META-INF");
            MimeTypeEntry.IsDirectory = true;
        }
        }

        public void CreateContainer()
        {
            CreateArchive();
        }

        /// <summary>
        /// The extension presets the form: asics or scs give ASiC-S, asice or sce give ASiC-E,
        /// anything else unknown. A recognised mimetype found while loading overrides it.
        /// </summary>
        public override void Open(string FileName, bool ReadOnly)
        {
            string s = SBStrUtils.__Global.SBExtractFileExt(FileName, false);
            if (SBStrUtils.__Global.StringEquals(s, "asics") || SBStrUtils.__Global.StringEquals(s, "scs"))
                FSignatureForm = TSBASiCSignatureForm.asfSimple;
            else if (SBStrUtils.__Global.StringEquals(s, "asice") || SBStrUtils.__Global.StringEquals(s, "sce"))
                FSignatureForm = TSBASiCSignatureForm.asfExtended;
            else
                FSignatureForm = TSBASiCSignatureForm.asfUnknown;
                    
            SBUtils.__Global.ReleaseString(ref s);
            
            base.Open(FileName, ReadOnly);

            InternalLoadASiCSignatures();
        }

        /// <summary>
        /// The form is not reset here, so loading starts from whatever value the container already
        /// holds.
        /// </summary>
        public override void Open(Stream Stream)
        {
            base.Open(Stream);

            InternalLoadASiCSignatures();
        }

        /// <summary>
        /// The base archive is closed before the signature, hash and manifest objects are freed.
        /// </summary>
        public override void Close()
        {
            base.Close();
            ClearASiCSignatures();
            ClearHashes();
            ClearManifests();
        }

        /// <summary>
        /// An entry counts as a service entry if its path is "mimetype", "META-INF", or has
        /// META-INF as its first path component. Example: "META-INF/signature.p7s" is a service
        /// entry, "docs/a.txt" is not.
        /// </summary>
        public bool IsServiceEntry(TElZipArchiveDirectoryEntry Entry)
        {
            bool result;
            if (SBStrUtils.__Global.StringEquals(Entry.Path, "mimetype"))
                result = true;
            else
            {
                if (SBStrUtils.__Global.StringEquals(Entry.Path, "META-INF"))
                    result = true;
                else
                {
                    if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.ZipPathFirstComponent(Entry.Path), "META-INF"))
                        result = true;
                    else
                        result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Only valid in ASiC-S; returns the first non-service entry in directory order, or null if
        /// there is none.
        /// </summary>
        public TElZipArchiveDirectoryEntry ASiCSSignedEntry()
        {
            int i;
            TElZipArchiveDirectoryEntry result = null;

            if (FSignatureForm != TSBASiCSignatureForm.asfSimple)
                throw new EElASiCError("Operation is applicable only to ASiC-S signature form");

            int k = Directory.EntriesCount - 1;
            for (i = 0; i <= k; i++)
            {
                if (!IsServiceEntry(Directory[i]))
                {
                    result = Directory[i];
                    return result;
                }
            }

            return result;
        }

        public TSBASiCSignatureValidity Validate(TElASiCSignature Signature)
        {
            TSBASiCSignatureValidity result = Validate(Signature, true);
            return result;
        }

        /// <summary>
        /// Checks one signature and stores the outcome on it. Without CheckHashes, timestamp and
        /// CAdES signatures only report their stored validity, while XAdES signatures still have
        /// their signature values verified. With CheckHashes, missing hashes are computed first and
        /// then compared with the values recorded in the signature or manifest.
        /// </summary>
        public TSBASiCSignatureValidity Validate(TElASiCSignature Signature, bool CheckHashes)
        {
        int i, j;
        TElASiCTimestamp Timestamp;
        TElASiCCAdESSignature CAdESSignature;
        TElASiCCAdESSignatureEntry CAdESEntry;
        TElASiCXAdESSignature XAdESSignature;
        TElASiCXAdESSignatureEntry XAdESEntry;
        TElASiCDataObjectReference DataObjRef;
        byte[] Buf;

        TSBCMSSignatureValidity CAdESVerificationValidity;
        bool Continue, AllVerified;
        TSBASiCSignatureValidity result = TSBASiCSignatureValidity.asvUnknown;

        Buf = SBUtils.__Global.EmptyArray();
        if (CheckHashes)
            CalculateMissingHashes(Signature);
        try
        {
            /* 3 cases: */
            if (Signature.SignatureType == TSBASiCSignatureType.astTimestamp)
            {
                /* 1) Timestamp - just recalculate hash and compare values */
                if (CheckHashes)
                {
                    Timestamp = Signature as TElASiCTimestamp;
                    if (Timestamp.Validity != TSBASiCSignatureValidity.asvInvalidSignature)
                    {
                        // A TSP info with hash algorithm 0 cannot be matched to any pair, so the
                        // timestamp is reported as an invalid hash.
                        if (Timestamp.TSPInfo.HashAlgorithm == 0)
                        {
                            result = TSBASiCSignatureValidity.asvInvalidHash;
                        }
                        else
                        {
                            if (SignatureForm == TSBASiCSignatureForm.asfSimple)
                                Buf = HashOfEntry(ASiCSSignedEntry(), Timestamp.TSPInfo.HashAlgorithm);
                            else
                            {
                                // In ASiC-E the manifest's own data digests must all match before
                                // the manifest hash is compared with the token; any mismatch
                                // empties Buf and gives asvInvalidHash.
                                if (InternalValidateManifestHashes(Timestamp.Manifest))
                                    Buf = HashOfEntry(Timestamp.Manifest.FileEntry, Timestamp.TSPInfo.HashAlgorithm);
                                else
                                    Buf = SBUtils.__Global.EmptyArray();
                            }

                            if (Buf != null && Buf.Length > 0 && SBUtils.__Global.CompareMem(Buf, Timestamp.TSPInfo.HashedData))
                                result = TSBASiCSignatureValidity.asvValidSignatureAndHash;
                            else
                                result = TSBASiCSignatureValidity.asvInvalidHash;
                        }
                    }
                    else
                        /* if signature was invalid, then hashes don't matter */
                        result = TSBASiCSignatureValidity.asvInvalidSignature;

                    Signature.Validity = result;
                }
                else
                    result = Signature.Validity;
            }
            else if (Signature.SignatureType == TSBASiCSignatureType.astCAdES)
            {
                /* 2) CAdES signature */
                CAdESSignature = Signature as TElASiCCAdESSignature;

                // Continue records signature failures and AllVerified records hash failures; both
                // start false when there are no signers, which gives asvInvalidSignature.
                Continue = CAdESSignature.SignatureEntryCount > 0;
                AllVerified = Continue;
                if (CheckHashes)
                {
                    if (!InternalValidateManifestHashes(CAdESSignature.Manifest))
                        AllVerified = false;
                    
                    int k = CAdESSignature.SignatureEntryCount - 1;
                    for (i = 0; i <= k; i++)
                    {
                        CAdESEntry = CAdESSignature[i];
                        if (SignatureForm == TSBASiCSignatureForm.asfSimple)
                            Buf = HashOfEntry(ASiCSSignedEntry(), CAdESEntry.Signature.DigestAlgorithm);
                        else
                            Buf = HashOfEntry(CAdESSignature.Manifest.FileEntry, CAdESEntry.Signature.DigestAlgorithm);

                        // A missing hash marks the signer as a hash failure but also clears
                        // Continue, so the whole signature ends up asvInvalidSignature.
                        if (Buf == null || Buf.Length == 0)
                        {
                            CAdESEntry.FValidity = TSBASiCSignatureValidity.asvInvalidHash;
                            AllVerified = false;
                            Continue = false;
                            continue;
                        }

                        // The recomputed hash is handed to the CMS content so the detached
                        // signature can be verified without the data bytes.
                        CAdESSignature.CMSMessage.Content.AddKnownHash(CAdESEntry.Signature.DigestAlgorithm, SBUtils.__Global.EmptyArray(), Buf);

                        CAdESVerificationValidity = CAdESEntry.Signature.Validate();
                        if (CAdESVerificationValidity == TSBCMSSignatureValidity.csvValid)
                            CAdESEntry.FValidity = TSBASiCSignatureValidity.asvValidSignatureAndHash;
                        else
                        {
                            CAdESEntry.FValidity = TSBASiCSignatureValidity.asvInvalidSignature;
                            Continue = false;
                        }

                    } 

                    // Mapping: any signature failure gives asvInvalidSignature; otherwise a
                    // manifest or hash failure gives asvInvalidHash. Example: two signers verify
                    // but one manifest digest differs, so asvInvalidHash.
                    if (Continue)
                    {
                        if (!AllVerified)
                            CAdESSignature.Validity = TSBASiCSignatureValidity.asvInvalidHash;
                        else
                            CAdESSignature.Validity = TSBASiCSignatureValidity.asvValidSignatureAndHash;
                    }
                    else
                        CAdESSignature.Validity = TSBASiCSignatureValidity.asvInvalidSignature;

                    result = CAdESSignature.Validity;
                }
                else
                    result = CAdESSignature.Validity;
            }
            else if (Signature.SignatureType == TSBASiCSignatureType.astXAdES)
            {
                /* 3) XAdES signature */
                XAdESSignature = Signature as TElASiCXAdESSignature;

                Continue = XAdESSignature.SignatureEntryCount > 0;
                AllVerified = Continue;
                // A signature already marked asvInvalidSignature is not checked again and stays
                // invalid.
                if (XAdESSignature.Validity != TSBASiCSignatureValidity.asvInvalidSignature)
                {
                    int k = XAdESSignature.SignatureEntryCount - 1;
                    for (i = 0; i <= k; i++)
                    {
                        XAdESEntry = XAdESSignature[i];
                        // An entry without a verifier (one that failed to load, or one not yet
                        // signed) counts as a signature failure.
                        if (XAdESEntry.Verifier == null)
                        {
                            Continue = false;
                            continue;
                        }

                        // The XML signature value is checked before any data hash; a failing entry
                        // is marked invalid and its references are not examined.
                        if (!XAdESEntry.Verifier.ValidateSignature())
                        {
                            XAdESEntry.Validity = TSBASiCSignatureValidity.asvInvalidSignature;
                            Continue = false;
                            continue;
                        }

                        if (CheckHashes)
                        {
                            int t = XAdESEntry.ReferenceCount - 1;
                            for (j = 0; j <= t; j++)
                            {
                                DataObjRef = XAdESEntry[j];
                                if (DataObjRef.Entry != null)
                                {
                                    Buf = HashOfEntry(DataObjRef.Entry, DataObjRef.HashAlgorithm);
                                    if (Buf == null || Buf.Length == 0 || !SBUtils.__Global.CompareMem(Buf, DataObjRef.Hash))
                                    {
                                      DataObjRef.FHashValid = false;
                                      AllVerified = false;
                                    }
                                    else
                                      DataObjRef.FHashValid = true;
                                } else if (!DataObjRef.FHashValid)
                                {
                                  AllVerified = false;
                                }
                            }

                            if (AllVerified)
                                XAdESEntry.Validity = TSBASiCSignatureValidity.asvValidSignatureAndHash;
                            else
                                XAdESEntry.Validity = TSBASiCSignatureValidity.asvInvalidHash;
                        }
                        else
                            XAdESEntry.Validity = TSBASiCSignatureValidity.asvValidSignature;
                    }
                }
                else
                    Continue = false;

                if (Continue)
                {
                    if (CheckHashes)
                    {
                        if (!AllVerified)
                            XAdESSignature.Validity = TSBASiCSignatureValidity.asvInvalidHash;
                        else
                            XAdESSignature.Validity = TSBASiCSignatureValidity.asvValidSignatureAndHash;
                    }
                    else
                        XAdESSignature.Validity = TSBASiCSignatureValidity.asvValidSignature;
                }
                else
                    XAdESSignature.Validity = TSBASiCSignatureValidity.asvInvalidSignature;

                result = XAdESSignature.Validity;
            }
        }
        finally {
           SBUtils.__Global.ReleaseArray(ref Buf);
        }
        return result;
        }

        /// <summary>
        /// Results are only stored on each signature object; nothing is returned.
        /// </summary>
        public void ValidateAllSignatures(bool CheckHashes)
        {
            int i;

            int k = ASiCSignatureCount - 1;
            for (i = 0; i <= k; i++)
                Validate(get_ASiCSignatures(i), CheckHashes);
        }

        /// <summary>
        /// In ASiC-S the archive may hold one to three directory entries, at most one of them
        /// outside the service entries, and only one timestamp under the fixed name. In ASiC-E a
        /// free numbered name is chosen. No archive entry is created here;
        /// InternalAddSignatureEntries adds it at compression time.
        /// </summary>
        public TElASiCTimestamp AddTimestamp(TElCustomTSPClient TSPClient)
        {
            string FileName;
            int I, J;

            if (TSPClient == null)
                throw new EElASiCError("Invalid parameter");

            if (FSignatureForm == TSBASiCSignatureForm.asfSimple)
            {
                FileName = "timestamp.tst";
                J = Directory.EntriesCount;
                // with at most 3 entries there is exactly one file (+ 2 service entries)
                if (J <= 3 && J >= 1)
                {
                    J = 0;
                    int t1 = Directory.EntriesCount - 1;
                    for (I = 0; I <= t1; I++)
                        if (!IsServiceEntry(Directory[I]))
                        {
                            if (J > 0)
                                throw new EElASiCError("ASiC-S can be used only with single document in archive");
                            else
                                J++;
                        }
                }
                else
                    throw new EElASiCError("ASiC-S can be used only with single document in archive");

                if (TimestampCount > 0)
                    throw new EElASiCError("Only one timestamp is allowed in ASiC");

                if (Directory.EntryWithPath("META-INF/" + FileName) != null)
                    throw new EElASiCError("Archive already contains entry with ASiC-S timestamp path");
            }
            else
                FileName = NextAvailableFilename("timestamp", "tst");

            TElASiCTimestamp result = new TElASiCTimestamp(TSPClient);
            result.FileName = FileName;
            FTimestamps.Add(result);

            return result;
        }

        /// <summary>
        /// Same ASiC-S checks as AddTimestamp, with signature.p7s as the fixed name. In ASiC-E the
        /// extension is p7m when option bit value 1 is set, otherwise p7s. The CMS message starts
        /// empty, and signers must be added before compression, which rejects a CAdES signature
        /// without them.
        /// </summary>
        public TElASiCCAdESSignature AddCAdESSignature()
        {
            string FileName, Ext;
            int I, J;

            if (FSignatureForm == TSBASiCSignatureForm.asfSimple)
            {
                FileName = "signature.p7s";
                J = Directory.EntriesCount;
                // with at most 3 entries there is exactly one file (+ 2 service entries)
                if (J <= 3 && J >= 1)
                {
                    J = 0;
                    int t1 = Directory.EntriesCount - 1;
                    for (I = 0; I <= t1; I++)
                        if (!IsServiceEntry(Directory[I]))
                        {
                            if (J > 0)
                                throw new EElASiCError("ASiC-S can be used only with single document in archive");
                            else
                                J++;
                        }
                }
                else
                    throw new EElASiCError("ASiC-S can be used only with single document in archive");

                if (CAdESSignatureCount > 0)
                    throw new EElASiCError("Only one CAdES signature is allowed in ASiC-S");

                if (Directory.EntryWithPath("META-INF/" + FileName) != null)
                    throw new EElASiCError("Archive already contains entry with ASiC-S CAdES signature path");
            }
            else
            {
                if ((FASiCOptions & 1) == 1)
                    Ext = "p7m";
                else
                    Ext = "p7s";

                FileName = NextAvailableFilename("signature", Ext);
            }

            TElASiCCAdESSignature result = new TElASiCCAdESSignature();
            result.CMSMessage.CreateNew(SBUtils.__Global.EmptyArray(), 0, 0);
            result.FileName = FileName;
            FCAdESSignatures.Add(result);

            return result;
        }

        /// <summary>
        /// The signature method is picked from the certificate by ChooseSignatureMethod, and the
        /// hash algorithm is derived from that method's digest.
        /// </summary>
        public TElASiCXAdESSignature AddXAdESSignature(TElX509Certificate Certificate, TElCustomCertStorage Chain = null)
        {
            short SignatureMethod;

            SignatureMethod = __Global.ChooseSignatureMethod(Certificate, 28929);
            TElASiCXAdESSignature result = AddXAdESSignature(Certificate, Chain, SignatureMethod, SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(SignatureMethod)));
            return result;
        }

        /// <summary>
        /// Creates the signature with one signature entry for the given certificate. In ASiC-S that
        /// entry gets a reference to the single signed document automatically; in ASiC-E references
        /// must be added by the caller.
        /// </summary>
        public TElASiCXAdESSignature AddXAdESSignature(TElX509Certificate Certificate, TElCustomCertStorage Chain, 
            short SignatureMethod, int HashAlgorithm)
        {
            string FileName;
            int I, J;

            if (FSignatureForm == TSBASiCSignatureForm.asfSimple)
            {
                FileName = "signatures.xml";
                J = Directory.EntriesCount;
                // with at most 3 entries there is exactly one file (+ 2 service entries)
                if (J <= 3 && J >= 1)
                {
                    J = 0;
                    int t1 = Directory.EntriesCount - 1;
                    for (I = 0; I <= t1; I++)
                        if (!IsServiceEntry(Directory[I]))
                        {
                            if (J > 0)
                                throw new EElASiCError("ASiC-S can be used only with single document in archive");
                            else
                                J++;
                        }
                }
                else
                    throw new EElASiCError("ASiC-S can be used only with single document in archive");

                if (XAdESSignatureCount > 0)
                    throw new EElASiCError("Only one XAdES signature is allowed in ASiC-S");

                if (Directory.EntryWithPath("META-INF/" + FileName) != null)
                    throw new EElASiCError("Archive already contains entry with ASiC-S XAdES signature path");
            }
            else
                FileName = NextAvailableFilename("signatures", "xml");


            TElASiCXAdESSignature result = new TElASiCXAdESSignature();
            result.FileName = FileName;
            FXAdESSignatures.Add(result);

            J = result.AddSignatureEntry(Certificate, Chain, SignatureMethod, HashAlgorithm);

            if (FSignatureForm == TSBASiCSignatureForm.asfSimple)
                result[J].AddReference(ASiCSSignedEntry());

            return result;
        }

        /// <summary>
        /// Only for ASiC-E; the file name is the next free ASiCManifest name, the form that loading
        /// reads as an ETSI manifest.
        /// </summary>
        public TElASiCManifest AddManifest()
        {
            if (FSignatureForm != TSBASiCSignatureForm.asfExtended)
                throw new EElASiCError("Operation is applicable only to ASiC-E signature form");

            TElASiCManifest result = new TElASiCManifest();
            result.FileName = NextAvailableFilename("ASiCManifest", "xml");
            FManifests.Add(result);

            return result;
        }

        /// <summary>
        /// CAdES manifests get ASiCManifest names and all other types get manifest names; loading
        /// classifies manifest files by these name masks.
        /// </summary>
        public TElASiCManifest AddManifest(TSBASiCSignatureType SignatureType)
        {
            if (FSignatureForm != TSBASiCSignatureForm.asfExtended)
                throw new EElASiCError("Operation is applicable only to ASiC-E signature form");

            TElASiCManifest result = new TElASiCManifest();

            if (SignatureType == TSBASiCSignatureType.astCAdES)
                result.FileName = NextAvailableFilename("ASiCManifest", "xml");
            else
                result.FileName = NextAvailableFilename("manifest", "xml");

            FManifests.Add(result);

            return result;
        }

        /// <summary>
        /// Unlinks the signature from its manifest, removes it from its list by type, and removes
        /// its archive entry from the parent directory. The object itself is not freed here.
        /// </summary>
        public void DeleteSignature(TElASiCSignature Signature)
        {
            int I;
            TElZipArchiveDirectoryEntry Entry;

            if (Signature.Manifest != null)
                Signature.Manifest.Signature = null;

            Entry = Signature.FileEntry;

            if (Signature.SignatureType == TSBASiCSignatureType.astTimestamp)
            {
                I = FTimestamps.IndexOf(Signature);
                if (I >= 0)
                    FTimestamps.RemoveAt(I);
            }
            else if (Signature.SignatureType == TSBASiCSignatureType.astCAdES)
            {
                I = FCAdESSignatures.IndexOf(Signature);
                if (I >= 0)
                    FCAdESSignatures.RemoveAt(I);
            }
            else if (Signature.SignatureType == TSBASiCSignatureType.astXAdES)
            {
                I = FXAdESSignatures.IndexOf(Signature);
                if (I >= 0)
                    FXAdESSignatures.RemoveAt(I);
            }

            if (Entry != null)
                Entry.Parent.RemoveEntry(Entry);
        }

        /// <summary>
        /// The manifest's signature is either deleted with it or only unlinked, then the manifest
        /// leaves the list and its entry is removed from the archive; the manifest object is not
        /// freed.
        /// </summary>
        public void DeleteManifest(TElASiCManifest Manifest, bool DeleteSignature)
        {
            int I;
            TElZipArchiveDirectoryEntry Entry;

            if (Manifest.Signature != null)
            {
                if (DeleteSignature)
                    this.DeleteSignature(Manifest.Signature);
                else
                    Manifest.Signature.Manifest = null;
            }

            Entry = Manifest.FileEntry;

            I = FManifests.IndexOf(Manifest);
            if (I >= 0)
                FManifests.RemoveAt(I);

            if (Entry != null)
                Entry.Parent.RemoveEntry(Entry);
        }

        /// <summary>
        /// Manifests are deleted first, from the last one back, taking their signatures with them;
        /// signatures without a manifest are then deleted from the last one back.
        /// </summary>
        public void DeleteAllSignatures()
        {
            while (ManifestCount > 0)
                DeleteManifest(get_Manifests(ManifestCount - 1), true);

            while (ASiCSignatureCount > 0)
                DeleteSignature(get_ASiCSignatures(ASiCSignatureCount - 1));
        }

        public TSBASiCSignatureForm SignatureForm
        {
            get
            { return FSignatureForm; }
            set
            { SetSignatureForm(value); }
        }

        public int TimestampCount
        {
            get
            { return GetTimestampCount(); }
        }

        /// <summary>
        /// The indexer is exposed under the name Timestamps and returns null for an index out of
        /// range.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Timestamps")]
        public TElASiCTimestamp this[int Index]
        {
            get { return GetTimestamps(Index); }
        }

        public int CAdESSignatureCount
        {
            get
            { return GetCAdESSignatureCount(); }
        }

        public TElASiCCAdESSignature get_CAdESSignatures(int Index)
        {
            return GetCAdESSignatures(Index);
        }

        public int XAdESSignatureCount
        {
            get
            { return GetXAdESSignatureCount(); }
        }

        public TElASiCXAdESSignature get_XAdESSignatures(int Index)
        {
            return GetXAdESSignatures(Index);
        }

        public TElASiCSignature get_ASiCSignatures(int Index)
        {
            return GetASiCSignatures(Index);
        }

        public int ASiCSignatureCount
        {
            get { return GetASiCSignatureCount(); }
        }

        public TElASiCManifest get_Manifests(int Index)
        {
            return GetManifests(Index);
        }
        public int ManifestCount
        {
            get
            { return GetManifestCount(); }
        }

        public bool GenerateMetaInfEntry
        {
            get
            { return FGenerateMetaInfEntry; }
            set
            { FGenerateMetaInfEntry = value; }
        }

        public int ASiCOptions
        {
            get
            { return FASiCOptions; }
            set
            { FASiCOptions = value; }
        }

        public event TSBASiCXAdESPrepareSignatureEvent OnPrepareXAdESSignature
        {
            add { FOnPrepareXAdESSignature += value; }
            remove { FOnPrepareXAdESSignature -= value; }
        }

        public event TSBASiCXAdESBeforeSignEvent OnBeforeXAdESSign
        {
            add { FOnBeforeXAdESSign += value; }
            remove { FOnBeforeXAdESSign -= value; }
        }

        public event TSBASiCXAdESAfterSignEvent OnAfterXAdESSign
        {
            add { FOnAfterXAdESSign += value; }
            remove { FOnAfterXAdESSign -= value; }
        }

        public event TSBASiCXAdESExternalSignEvent OnExternalXAdESSign
        {
            add { FOnExternalXAdESSign += value; }
            remove { FOnExternalXAdESSign -= value; }
        }

        public event TSBASiCCAdESExternalSignEvent OnExternalCAdESSign
        {
            add { FOnExternalCAdESSign += value; }
            remove { FOnExternalCAdESSign -= value; }
        }

        public event TSBASiCBeforeManifestPreparedEvent OnBeforeManifestPrepared
        {
            add { FOnBeforeManifestPrepared += value; }
            remove { FOnBeforeManifestPrepared -= value; }
        }

        public event TSBASiCManifestPreparedEvent OnManifestPrepared
        {    
            add { FOnManifestPrepared += value; }
            remove { FOnManifestPrepared -= value; }
        }

        /// <summary>
        /// Class reference for the container: the static Instance reports TElASiCContainer as the
        /// actual type and creates new containers with or without an owner.
        /// </summary>
        public new class MetaClass : SBArcZip.TElZipWriter.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElASiCContainer);
            }

            public override object @new(TSBComponentBase AOwner)
            {
                return new TElASiCContainer(AOwner);
            }

            public new object @new()
            {
                return new TElASiCContainer();
            }
        }

        /// <summary>
        /// Returns the shared MetaClass instance so code working with the base archive type can
        /// create this container type.
        /// </summary>
        public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

    }
}
