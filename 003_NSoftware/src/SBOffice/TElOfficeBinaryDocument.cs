/*
 * Opens a compound-file Office document, works out whether it holds a Word document, a workbook or
 * a presentation, and reads its encryption and signature data so the document can be decrypted,
 * encrypted or signed. Open calls ExtractDocumentInfo, which sets the document type and then fills
 * FEncrypted, FEncryptionHandler, FDocumentFormat, the PowerPoint current-edit offset, the Word
 * table header size and the signature handler lists; DecryptTo, EncryptTo and the signing methods
 * depend on that state. For binary documents both directions go through ProcessStorage.
 * ProcessStorage copies the storage tree into a new compound file and sends each encrypted stream
 * to a per-format routine, packing some entries into a separate encryption stream whose descriptor
 * table is written last. Signature changes only mark the _signatures stream as stale, and Flush or
 * Close rebuilds it from the handlers and the intermediate certificates.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBCompoundFile;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBLists;
using SBCustomCertStorage;
using SBX509;
using SBDC;
using static SBUtils.__Global;

namespace SBOffice
{
	/// <summary>
	/// Holds one open container at a time. Open first calls Close, so every field below describes
	/// the file most recently opened, and the constructor's objects are reused across opens.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOfficeBinaryDocument : TSBDisposableBase
	{
	    /// <summary>
	    /// Created once in the constructor and reopened by each Open. Every reader and writer in
	    /// this class works through its RootEntry.
	    /// </summary>
	    private TElCompoundFileStorage FStorage;
	    /// <summary>
	    /// Filled by ReadDataSpaces from the DataSpaceMap stream. Only its single-entry form marks
	    /// the file as an encrypted package.
	    /// </summary>
	    private TElOfficeDataSpaceMap FDataSpaceMap;
	    /// <summary>
	    /// Transform list read from the DataSpaceInfo stream. ReadDataSpaces accepts it only when
	    /// it holds exactly one transform reference.
	    /// </summary>
	    private TElOfficeDataSpaceDefinition FDataSpaceDefinition;
	    /// <summary>
	    /// Every signature handler in index order, whether loaded from the file or added by the
	    /// caller. The indexer, SignatureHandlerCount, RemoveSignature and UpdateSignatureStream
	    /// all read this list.
	    /// </summary>
	    private ArrayList FSignatureHandlers;
	    /// <summary>
	    /// Subset of FSignatureHandlers that Close and RemoveSignature free. Handlers loaded from
	    /// the file are always added here, and caller handlers only when AddSignature receives
	    /// OwnHandler true.
	    /// </summary>
	    private ArrayList FOwnSignatureHandlers;
	    /// <summary>
	    /// Intermediate certificates shared by reference with every handler. It is filled from the
	    /// _signatures stream on open and written back by UpdateSignatureStream.
	    /// </summary>
	    private TElMemoryCertStorage FIntermediateCertificatesStorage;
	    /// <summary>
	    /// Handler found in the file or assigned by the caller. The binary routines cast it to
	    /// TElOfficeBinaryCustomEncryptionHandler and the package path to
	    /// TElOfficeOpenXMLCustomEncryptionHandler, so a handler of the wrong kind is rejected by
	    /// DecryptTo and EncryptTo.
	    /// </summary>
	    private TElOfficeCustomEncryptionHandler FEncryptionHandler;
	    /// <summary>
	    /// When true, Close frees FEncryptionHandler; otherwise Close only drops the reference.
	    /// Every Extract routine sets it whenever it creates a handler.
	    /// </summary>
	    private bool FOwnEncryptionHandler;
	    /// <summary>
	    /// Set by any Extract routine that finds an encryption marker, even when no handler could
	    /// be built for it. It blocks SetEncryptionHandler and EncryptTo and is required by
	    /// DecryptTo.
	    /// </summary>
	    private bool FEncrypted;
	    /// <summary>
	    /// Binary once Open succeeds, switched to OpenXML when the container only wraps an
	    /// encrypted package, and Unknown while closed.
	    /// </summary>
	    private
	        TSBOfficeDocumentFormat FDocumentFormat;
	    /// <summary>
	    /// Chosen from the main stream found in the root. It steers every per-format branch in the
	    /// Extract routines and in ProcessStorage, and it is passed to each handler call.
	    /// </summary>
	    private TSBOfficeBinaryDocumentType
	        FDocumentType;
	    /// <summary>
	    /// Current-edit offset read from bytes 16 to 19 of the Current User stream at open. It is
	    /// stored even for unencrypted presentations because both PowerPoint routines start their
	    /// walk from it.
	    /// </summary>
	    private uint FPPTOffsetToCurrentEdit;
	    /// <summary>
	    /// Offset of the UserEditAtom written by the last EncryptPowerPointDocument or
	    /// DecryptPowerPointDocument call. UpdatePowerPointCurrentUserStream stores this value into
	    /// the output's Current User stream.
	    /// </summary>
	    private uint FPPTNewOffsetToCurrentEdit;
	    /// <summary>
	    /// Length of the encryption header at the start of the Word table stream. It is measured at
	    /// open for decryption and set by EncryptTableStream during encryption, and the FIB offsets
	    /// and Key in WordDocument are shifted by it.
	    /// </summary>
	    private int FEncryptionHeaderSize;
	    /// <summary>
	    /// Marks the _signatures stream for a rebuild. AddSignature, RemoveSignature and
	    /// CompleteAsyncSign set it, and UpdateSignatureStream clears it after a successful write.
	    /// </summary>
	    private bool FUpdateSignatureStream;

	    /// <summary>
	    /// Typed wrapper over the untyped global FreeAndNil, so that fields and locals of any class
	    /// type can be passed by ref. Whatever the global call leaves in the reference is written
	    /// back into the caller's variable.
	    /// </summary>
	    private static void FreeAndNil<T>(ref T Value) where T : class
	    {
	        object Obj = Value;
	        SBUtils.__Global.FreeAndNil(ref Obj);
	        Value = (T)Obj;
	    }

	    void ExtractDocumentInfo()
	    {
	        // The type comes from the first of the three main streams found, in this order. A root
	        // holding both WordDocument and Workbook therefore counts as a Word document, and
	        // ExtractWordDocumentEncryptionInfo or ReadDataSpaces may change the type later.
	        if (FStorage.RootEntry.StreamExists("WordDocument"))
	        {
	            FDocumentType = TSBOfficeBinaryDocumentType.Document;
	        }
	        else if (FStorage.RootEntry.StreamExists("Workbook"))
	        {
	            FDocumentType = TSBOfficeBinaryDocumentType.Spreadsheet;
	        }
	        else if (FStorage.RootEntry.StreamExists("PowerPoint Document"))
	        {
	            FDocumentType = TSBOfficeBinaryDocumentType.Presentation;
	        }
	        else
	        {
	            FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
	        }

	        // Runs after the type is set because every branch inside dispatches on FDocumentType.
	        // Signature info is read for every type, including Unknown.
	        ExtractEncryptionInfo();
	        ExtractSignatureInfo();
	    }

	    void ExtractEncryptionInfo()
	    {
	        // The storage name starts with the control character 0x06 and is built by
	        // concatenation. In C#, "\x6DataSpaces" would parse \x6Da as one escape, giving a
	        // different character.
	        if (FStorage.RootEntry.SubStorageExists("\x6" + "DataSpaces"))
	        {
	            ReadDataSpaces();
	            // When the map does not describe an encrypted package, the method falls through to
	            // the binary checks below. A Word file that carries some other DataSpaces storage
	            // is still examined for its own encryption marker.
	            if (FDocumentFormat == TSBOfficeDocumentFormat.OpenXML)
	            {
	                return;
	            }
	        }
	        else if ((FDocumentType == TSBOfficeBinaryDocumentType.Unknown) &&
	            FStorage.RootEntry.StreamExists("EncryptionInfo") && FStorage.RootEntry.StreamExists("EncryptedPackage"))
	        {
	            // An unrecognised main stream together with both of these streams means an
	            // encrypted package stored without a DataSpaces storage. The handler is then read
	            // from EncryptionInfo, and the binary checks are skipped.
	            FDocumentFormat = TSBOfficeDocumentFormat.OpenXML;
	            FEncrypted = true;
	            ReadEncryptionInfo();
	            return;
	        }

	        // Each format keeps its encryption marker in a different place, so the branch follows
	        // the detected type. An Unknown type reads nothing and stays unencrypted.
	        if (FDocumentType == TSBOfficeBinaryDocumentType.Document)
	        {
	            ExtractWordDocumentEncryptionInfo();
	        }
	        else if (FDocumentType == TSBOfficeBinaryDocumentType.Spreadsheet)
	        {
	            ExtractWorkbookEncryptionInfo();
	        }
	        else if (FDocumentType == TSBOfficeBinaryDocumentType.Presentation)
	        {
	            ExtractPowerPointEncryptionInfo();
	        }
	    }

	    void ExtractPowerPointEncryptionInfo()
	    {
	        TElCompoundFileStreamEntry Entry;
	        TElCompoundFileVirtualStream Stream = null;
	        TElOfficePowerPointRecordHeader RecordHeader = null;
	        TElOfficePowerPointUserEditAtom UserEditAtom = null;
	        TElOfficePowerPointPersistDirectoryAtom PersistDirectoryAtom = null;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        TElOfficeEncryptionInfo EncryptionInfo = null;
	        byte[] Buffer = null;

	        // Without a Current User stream the presentation is treated as unencrypted, and
	        // FPPTOffsetToCurrentEdit keeps its previous value.
	        Entry = FStorage.RootEntry.GetStream("Current User");
	        if (Entry == null)
	        {
	            return;
	        }
	        try
	        {
	            Stream = Entry.Stream;
	            try
	            {
	                // At least 20 bytes are needed because the eight bytes read below end at
	                // offset 20.
	                if (Stream.Size < 20)
	                {
	                    return;
	                }

	                SetLength(ref Buffer, 8);
	                // Bytes 12 to 15 hold the encryption marker and bytes 16 to 19 hold the
	                // current-edit offset, the same positions UpdatePowerPointCurrentUserStream
	                // writes.
	                Stream.Position = 12;
	                Stream.Read(Buffer, 0, Buffer.Length);
	                FPPTOffsetToCurrentEdit = SBZipUtils.__Global.BufferToUINT32(Buffer, 4);
	                // 0xF3D1C4DF is the value UpdatePowerPointCurrentUserStream writes when
	                // encrypting, so finding it here means the presentation is encrypted.
	                if (SBZipUtils.__Global.BufferToUINT32(Buffer, 0) == 0xF3D1C4DF)
	                {
	                    FEncrypted = true;
	                }
	            }
	            finally
	            {
	                // The Current User stream is released here so that the Stream variable can be
	                // reused for the document stream below.
	                FreeAndNil(ref Stream);
	            }

	            if (!FEncrypted)
	            {
	                return;
	            }

	            // FEncrypted stays true even if the document stream or any of the records below is
	            // missing. In that case no handler is created, and DecryptTo later rejects the
	            // null handler as invalid.
	            Entry = FStorage.RootEntry.GetStream("PowerPoint Document");
	            if (Entry == null)
	            {
	                return;
	            }

	            Stream = Entry.Stream;
	            RecordHeader = new TElOfficePowerPointRecordHeader();
	            UserEditAtom = new TElOfficePowerPointUserEditAtom();
	            PersistDirectoryAtom = new TElOfficePowerPointPersistDirectoryAtom();
	            try
	            {
	                // The walk reads the UserEditAtom at the current-edit offset, then its persist
	                // directory, and then the record that the encryption-session persist id points
	                // to.
	                Stream.Position = FPPTOffsetToCurrentEdit;
	                RecordHeader.LoadFromStream(Stream);
	                // 0xFF5 is the UserEditAtom type the PowerPoint routines check and write.
	                // EncryptPowerPointDocument writes length 32 with the session id, and
	                // DecryptPowerPointDocument writes 28 without it, so a shorter atom is treated
	                // as unencrypted here.
	                if ((RecordHeader.RecordType == 0xFF5) && (RecordHeader.RecordLength >= 32))
	                {
	                    UserEditAtom.LoadFromStream(Stream, RecordHeader.RecordLength);

	                    Stream.Position = UserEditAtom.OffsetPersistDirectory;
	                    RecordHeader.LoadFromStream(Stream);
	                    // 0x1772 is the PersistDirectoryAtom type, the same value the PowerPoint
	                    // routines check and write.
	                    if (RecordHeader.RecordType == 0x1772)
	                    {
	                        PersistDirectoryAtom.LoadFromStream(Stream, RecordHeader.RecordLength);

	                        UInt32 Offset = PersistDirectoryAtom.GetOffsetById(UserEditAtom.EncryptSessionPersistIdRef);
	                        // The session record must lie in the span written by the current edit,
	                        // between the previous edit's atom and this edit's directory. An
	                        // offset outside that span, including the 0xFFFFFFFF that
	                        // GetOffsetById returns for an unknown id, is ignored.
	                        if ((Offset >= UserEditAtom.OffsetLastEdit) && (Offset < UserEditAtom.OffsetPersistDirectory))
	                        {
	                            Stream.Position = Offset;
	                            RecordHeader.LoadFromStream(Stream);
	                            // 0x2F14 is the type of the session record written by
	                            // EncryptPowerPointDocument: EncryptionInfo followed by the
	                            // handler's own data, both read from here.
	                            if (RecordHeader.RecordType == 0x2F14)
	                            {
	                                EncryptionInfo = new TElOfficeEncryptionInfo();
	                                try
	                                {
	                                    EncryptionInfo.LoadFromStream(Stream);

	                                    // The handler class is chosen from the version stored in
	                                    // EncryptionInfo. An unknown version leaves
	                                    // FEncryptionHandler null while FEncrypted is already
	                                    // true.
	                                    EncryptionHandler = __Global.GetBinaryEncryptionHandler(EncryptionInfo.EncryptionVersionInfo);
	                                    FEncryptionHandler = EncryptionHandler;
	                                    if (FEncryptionHandler != null)
	                                    {
	                                        FOwnEncryptionHandler = true;
	                                        // Reads the handler-specific data that follows
	                                        // EncryptionInfo inside the same session record.
	                                        EncryptionHandler.LoadFromStream(Stream, FDocumentType);
	                                    }
	                                }
	                                finally
	                                {
	                                    FreeAndNil(ref EncryptionInfo);
	                                }
	                            }
	                        }
	                    }
	                }
	            }
	            finally
	            {
	                FreeAndNil(ref PersistDirectoryAtom);
	                FreeAndNil(ref UserEditAtom);
	                FreeAndNil(ref RecordHeader);
	                Stream.Close();
	            }
	        }
	        finally
	        {
	            ReleaseArray(ref Buffer);
	        }
	    }

	    void ExtractWordDocumentEncryptionInfo()
	    {
	        TElCompoundFileStreamEntry Entry;
	        TElCompoundFileVirtualStream Stream, InfoStream;
	        TElOfficeWordFIBBase FIBBase = null;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        TElOfficeEncryptionInfo EncryptionInfo;
	        string StreamName = null;
	        TSBOfficeVersion Version;

	        // WordDocument must exist, because its FIB base decides both whether the file is
	        // encrypted and where the encryption header lives.
	        Entry = FStorage.RootEntry.GetStream("WordDocument");
	        if (Entry == null)
	        {
	            return;
	        }

	        Stream = Entry.Stream;
	        FIBBase = new TElOfficeWordFIBBase();
	        try
	        {
	            Stream.Position = 0;
	            FIBBase.LoadFromStream(Stream);

	            // A FIB whose Ident is not 0xA5EC is not treated as a Word document. The type
	            // drops to Unknown and no encryption data is read.
	            if (FIBBase.Ident != 0xA5EC)
	            {
	                FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
	                return;
	            }

	            // Flag bit 0x0100 marks encryption. EncryptWordDocumentStream sets this bit and
	            // DecryptWordDocumentStream clears it.
	            if ((FIBBase.Flags & 0x0100) > 0)
	            {
	                FEncrypted = true;
	                // With bit 0x8000 also set, a version 0.0 handler is made and no table header
	                // is read. EncryptWordDocumentStream sets this bit when the handler's major
	                // version is 0.
	                if ((FIBBase.Flags & 0x8000) > 0)
	                {
	                    Version.Major = 0; Version.Minor = 0;
	                    FEncryptionHandler = __Global.GetBinaryEncryptionHandler(Version);
	                    if (FEncryptionHandler != null)
	                    {
	                        FOwnEncryptionHandler = true;
	                    }
	                }
	                else
	                {
	                    // With encryption flagged, a zero Key leaves FEncrypted true but creates
	                    // no handler. For this scheme Key carries the table header size, which
	                    // EncryptWordDocumentStream stores there.
	                    if (FIBBase.Key == 0)
	                    {
	                        return;
	                    }
	                    // Bit 0x0200 picks which of the two table streams carries the encryption
	                    // header. The same two names are matched by path in ProcessStorage.
	                    if ((FIBBase.Flags & 0x0200) > 0)
	                    {
	                        StreamName = "1Table";
	                    }
	                    else
	                    {
	                        StreamName = "0Table";
	                    }

	                    Entry = FStorage.RootEntry.GetStream(StreamName);
	                    if (Entry == null)
	                    {
	                        return;
	                    }

	                    InfoStream = Entry.Stream;
	                    EncryptionInfo = new TElOfficeEncryptionInfo();
	                    try
	                    {
	                        InfoStream.Position = 0;
	                        EncryptionInfo.LoadFromStream(InfoStream);
	                        EncryptionHandler = __Global.GetBinaryEncryptionHandler(EncryptionInfo.EncryptionVersionInfo);
	                        FEncryptionHandler = EncryptionHandler;
	                        if (FEncryptionHandler != null)
	                        {
	                            FOwnEncryptionHandler = true;
	                            EncryptionHandler.LoadFromStream(InfoStream, FDocumentType);
	                            // The position after EncryptionInfo and the handler data gives the
	                            // header length. DecryptTableStream skips this many bytes, and
	                            // DecryptWordDocumentStream subtracts it from the FIB offsets.
	                            FEncryptionHeaderSize = (Int32)InfoStream.Position;
	                        }
	                    }
	                    finally
	                    {
	                        FreeAndNil(ref EncryptionInfo);
	                        InfoStream.Close();
	                    }
	                }
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref FIBBase);
	            Stream.Close();
	            ReleaseString(ref StreamName);
	        }
	    }

	    void ExtractWorkbookEncryptionInfo()
	    {
	        TElCompoundFileStreamEntry Entry;
	        TElCompoundFileVirtualStream Stream;
	        TElOfficeWorkbookRecordInfo RecordInfo = null;
	        TElOfficeWorkbookFilePass FilePass;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        TElOfficeEncryptionInfo EncryptionInfo;
	        TSBOfficeVersion Version;

	        // Scans the Workbook record sequence for a FilePass record, type 47. The scan stops
	        // after the first record of type 10, when the stream runs out, or when a FilePass
	        // record is found.
	        Entry = FStorage.RootEntry.GetStream("Workbook");
	        if (Entry == null)
	        {
	            return;
	        }

	        Stream = Entry.Stream;
	        RecordInfo = new TElOfficeWorkbookRecordInfo();
	        try
	        {
	            Stream.Position = 0;
	            RecordInfo.LoadFromStream(Stream);

	            // Only a stream whose first record is 0x809 is scanned, the same record that
	            // DecryptWorkbookStream requires at the start.
	            if (RecordInfo.RecordType == 0x809)
	            {
	                // Each record is a 4-byte header with type and size, followed by RecordSize
	                // bytes. After each header read, the position therefore advances by
	                // RecordSize.
	                Stream.Position += RecordInfo.RecordSize;
	                // The type test sees the record read in the previous pass. The type 10 record
	                // itself is therefore read and skipped before the loop ends, and a header cut
	                // short by the stream end is not read.
	                while ((Stream.Position + 4 <= Stream.Size) && (RecordInfo.RecordType != 10))
	                {
	                    RecordInfo.LoadFromStream(Stream);
	                    if (RecordInfo.RecordType == 47)
	                    {
	                        // Any FilePass record marks the workbook encrypted, whatever its
	                        // encryption type. An EncryptionType other than 0 or 1 leaves the
	                        // handler null.
	                        FEncrypted = true;

	                        FilePass = new TElOfficeWorkbookFilePass();
	                        EncryptionInfo = new TElOfficeEncryptionInfo();
	                        try
	                        {
	                            FilePass.LoadFromStream(Stream);
	                            // EncryptionType 1 means EncryptionInfo comes first and the
	                            // handler data follows it. Type 0 means the handler data follows
	                            // directly and a version 0.0 handler reads it, and
	                            // EncryptWorkbookStream writes the same two layouts.
	                            if (FilePass.EncryptionType == 0x0001)
	                            {
	                                EncryptionInfo.LoadFromStream(Stream);
	                                EncryptionHandler = __Global.GetBinaryEncryptionHandler(EncryptionInfo.EncryptionVersionInfo);
	                                FEncryptionHandler = EncryptionHandler;
	                                if (FEncryptionHandler != null)
	                                {
	                                    FOwnEncryptionHandler = true;
	                                    EncryptionHandler.LoadFromStream(Stream, FDocumentType);
	                                }
	                            }
	                            else if (FilePass.EncryptionType == 0x0000)
	                            {
	                                Version.Major = 0; Version.Minor = 0;
	                                EncryptionHandler = __Global.GetBinaryEncryptionHandler(Version);
	                                FEncryptionHandler = EncryptionHandler;
	                                if (FEncryptionHandler != null)
	                                {
	                                    FOwnEncryptionHandler = true;
	                                    EncryptionHandler.LoadFromStream(Stream, FDocumentType);
	                                }
	                            }
	                        }
	                        finally
	                        {
	                            FreeAndNil(ref EncryptionInfo);
	                            FreeAndNil(ref FilePass);
	                        }
	                        // Only the first FilePass record is used.
	                        break;
	                    }
	                    Stream.Position += RecordInfo.RecordSize;
	                }
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref RecordInfo);
	            Stream.Close();
	        }
	    }

	    void ExtractSignatureInfo()
	    {
	        TElCompoundFileStreamEntry StreamEntry;
	        TElCompoundFileStorageEntry StorageEntry;
	        TElCompoundFileCustomEntry CustomEntry;
	        TElOfficeBinaryCustomSignatureHandler SignatureHandler;
	        TElOfficeCryptoAPIDigitalSignature DigitalSignature;
	        TElCompoundFileVirtualStream Stream;
	        TElX509Certificate IntermediateCertificate;
	        byte[] Buffer = null;

	        try
	        {
	            // A single _signatures stream can hold several certificate entries, and each entry
	            // gets its own handler sharing this stream entry. An entry that fails to load
	            // becomes an invalid-signature handler carrying the error text, and an entry with
	            // no registered handler class becomes an unsupported handler, so the list still
	            // has one handler per entry.
	            StreamEntry = FStorage.RootEntry.GetStream("_signatures");
	            if (StreamEntry != null)
	            {
	                try
	                {
	                    DigitalSignature = new TElOfficeCryptoAPIDigitalSignature();
	                    Stream = StreamEntry.Stream;
	                    try
	                    {
	                        Stream.Position = 0;
	                        DigitalSignature.LoadFromStream(Stream);

	                        // Intermediate certificates are parsed one at a time. A certificate
	                        // that fails to parse is skipped unless DefaultExceptionHandler
	                        // returns true, in which case the exception propagates.
	                        for (int Index = 0; Index <= DigitalSignature.IntermediateCertificatesStore.Count - 1; Index++)
	                        {
	                            Buffer = DigitalSignature.IntermediateCertificatesStore[Index].CertificateData;
	                            IntermediateCertificate = new TElX509Certificate(null);
	                            try
	                            {
	                                IntermediateCertificate.LoadFromBuffer(Buffer, 0, Buffer.Length);
	                                FIntermediateCertificatesStorage.Add(IntermediateCertificate, true);
	                            }
	                            catch (System.Exception E)
	                            {
	                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
	                                    throw;
	                            }
	                            finally
	                            {
	                                FreeAndNil(ref IntermediateCertificate);
	                            }
	                        }

	                        for (int Index = 0; Index <= DigitalSignature.CertificateInfoCount - 1; Index++)
	                        {
	                            // The factory is called once per entry, so each entry gets a
	                            // separate handler object.
	                            SignatureHandler = __Global.GetBinarySignatureHandler("urn:schemas-mivazo-com:signatures");
	                            if (SignatureHandler != null)
	                            {
	                                try
	                                {
	                                    SignatureHandler.LoadFromCertificateInfo(DigitalSignature[Index], StreamEntry);
	                                    // Each handler is pointed at this document's shared
	                                    // certificate store instead of a store of its own.
	                                    SignatureHandler.FIntermediateCertificatesStorage = FIntermediateCertificatesStorage;
	                                }
	                                catch (System.Exception E)
	                                {
	                                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
	                                        throw;

	                                    FreeAndNil(ref SignatureHandler);

	                                    SignatureHandler = new TElOfficeBinaryInvalidSignatureHandler(null);
	                                    SignatureHandler.LoadFromStream(null, StreamEntry);
	                                    (SignatureHandler as TElOfficeBinaryInvalidSignatureHandler).FErrorMessage = E.Message;
	                                }
	                            }
	                            else
	                            {
	                                SignatureHandler = new TElOfficeBinaryUnsupportedSignatureHandler(null);
	                                SignatureHandler.LoadFromStream(null, StreamEntry);
	                            }
	                            // Every handler made in this loop goes into both lists, so Close
	                            // frees it.
	                            FSignatureHandlers.Add(SignatureHandler);
	                            FOwnSignatureHandlers.Add(SignatureHandler);
	                        }
	                    }
	                    finally
	                    {
	                        Stream.Close();
	                        FreeAndNil(ref DigitalSignature);
	                    }
	                }
	                catch (System.Exception E)
	                {
	                    // Reached when parsing the stream, or a step above, throws. Handlers added
	                    // before the failure stay in the lists, and one more invalid-signature
	                    // handler records the error message.
	                    if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
	                        throw;

	                    SignatureHandler = new TElOfficeBinaryInvalidSignatureHandler(null);
	                    SignatureHandler.LoadFromStream(null, StreamEntry);
	                    (SignatureHandler as TElOfficeBinaryInvalidSignatureHandler).FErrorMessage = E.Message;
	                    FSignatureHandlers.Add(SignatureHandler);
	                    FOwnSignatureHandlers.Add(SignatureHandler);
	                }
	            }

	            // Each direct stream child of _xmlsignatures becomes one handler with the same
	            // invalid and unsupported fallbacks. Child storages are passed over.
	            StorageEntry = FStorage.RootEntry.GetSubStorage("_xmlsignatures");
	            if (StorageEntry != null)
	            {
	                CustomEntry = StorageEntry.GetFirstChild();
	                while (CustomEntry != null)
	                {
	                    if (CustomEntry is TElCompoundFileStreamEntry)
	                    {
	                        StreamEntry = CustomEntry as TElCompoundFileStreamEntry;

	                        SignatureHandler = __Global.GetBinarySignatureHandler("urn:schemas-mivazo-com:xmlsignatures");
	                        if (SignatureHandler != null)
	                        {
	                            try
	                            {
	                                Stream = StreamEntry.Stream;
	                                try
	                                {
	                                    Stream.Position = 0;
	                                    SignatureHandler.LoadFromStream(Stream, StreamEntry);
	                                }
	                                finally
	                                {
	                                    Stream.Close();
	                                }
	                            }
	                            catch (System.Exception E)
	                            {
	                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
	                                    throw;

	                                FreeAndNil(ref SignatureHandler);

	                                SignatureHandler = new TElOfficeBinaryInvalidSignatureHandler(null);
	                                SignatureHandler.LoadFromStream(null, StreamEntry);
	                                (SignatureHandler as TElOfficeBinaryInvalidSignatureHandler).FErrorMessage = E.Message;
	                            }
	                        }
	                        else
	                        {
	                            SignatureHandler = new TElOfficeBinaryUnsupportedSignatureHandler(null);
	                            SignatureHandler.LoadFromStream(null, StreamEntry);
	                        }
	                        FSignatureHandlers.Add(SignatureHandler);
	                        FOwnSignatureHandlers.Add(SignatureHandler);
	                    }
	                    CustomEntry = StorageEntry.GetNextEntry(CustomEntry);
	                }
	            }
	        }
	        finally
	        {
	            ReleaseArray(ref Buffer);
	        }
	    }

	    void ReadDataSpaces()
	    {
	        TElCompoundFileStorageEntry StorageEntry, InfoStorage;
	        TElCompoundFileStreamEntry StreamEntry;
	        TElCompoundFileVirtualStream Stream;
	        var VersionInfo = new TElOfficeDataSpaceVersionInfo();
	        TElOfficeTransformInfoHeader TransformHeader = null;
	        TElOfficeEncryptionTransformInfo TransformInfo = null;

	        StorageEntry = FStorage.RootEntry.GetSubStorage("\x6" + "DataSpaces");
	        if (StorageEntry == null)
	        {
	            return;
	        }

	        // Once the DataSpaces storage exists, its Version and DataSpaceMap streams are
	        // required, and a missing one throws.
	        StreamEntry = StorageEntry.GetStream("Version");
	        if (StreamEntry == null)
	        {
	            throw new EElOfficeSecurityError(733219, "DataSpaces\\Version stream entry not found");
	        }

	        Stream = StreamEntry.Stream;
	        try
	        {
	            Stream.Position = 0;
	            VersionInfo.LoadFromStream(Stream);
	        }
	        finally
	        {
	            // The version info is parsed only to validate the stream. It is freed at once and
	            // none of its fields are kept.
	            FreeAndNil(ref VersionInfo);
	            Stream.Close();
	        }

	        StreamEntry = StorageEntry.GetStream("DataSpaceMap");
	        if (StreamEntry == null)
	        {
	            throw new EElOfficeSecurityError(733220, "DataSpaceMap stream entry not found");
	        }
	        Stream = StreamEntry.Stream;
	        try
	        {
	            Stream.Position = 0;
	            FDataSpaceMap.LoadFromStream(Stream);
	        }
	        finally
	        {
	            Stream.Close();
	        }

	        // Only this exact shape counts: one data space named StrongEncryptionDataSpace with
	        // one component reference of type 0 naming EncryptedPackage. Any other map leaves the
	        // format Binary, and ExtractEncryptionInfo moves on to the binary checks.
	        if ((FDataSpaceMap.Count == 1) && (FDataSpaceMap[0].DataSpaceName == "StrongEncryptionDataSpace") &&
	            (FDataSpaceMap[0].Count == 1) && (FDataSpaceMap[0][0].ReferenceComponentType == 0x00000000) &&
	            (FDataSpaceMap[0][0].ReferenceComponent == "EncryptedPackage"))
	        {
	            FDocumentFormat = TSBOfficeDocumentFormat.OpenXML;
	            FEncrypted = true;

	            // From here on, a missing part or a mismatch throws instead of falling back,
	            // because the map has already marked the file as an encrypted package.
	            InfoStorage = StorageEntry.GetSubStorage("DataSpaceInfo");
	            if (InfoStorage == null)
	            {
	                throw new EElOfficeSecurityError(733221, "DataSpaceInfo storage entry not found");
	            }

	            StreamEntry = InfoStorage.GetStream("StrongEncryptionDataSpace");
	            if (StreamEntry == null)
	            {
	                throw new EElOfficeSecurityError(733223, "StrongEncryptionDataSpace stream entry not found");
	            }

	            Stream = StreamEntry.Stream;
	            try
	            {
	                Stream.Position = 0;
	                FDataSpaceDefinition.LoadFromStream(Stream);

	                // The definition must list exactly one transform, StrongEncryptionTransform,
	                // which is the storage name looked up below.
	                if ((FDataSpaceDefinition.Count != 1) || (FDataSpaceDefinition[0] != "StrongEncryptionTransform"))
	                {
	                    throw new EElOfficeSecurityError(733226, "Invalid DataSpaceDefinition TransformReference entry");
	                }
	            }
	            finally
	            {
	                Stream.Close();
	            }

	            InfoStorage = StorageEntry.GetSubStorage("TransformInfo");
	            if (InfoStorage == null)
	            {
	                throw new EElOfficeSecurityError(733222, "DataSpaces\\TransformInfo storage entry not found");
	            }

	            InfoStorage = InfoStorage.GetSubStorage("StrongEncryptionTransform");
	            if (InfoStorage == null)
	            {
	                throw new EElOfficeSecurityError(733224, "DataSpaces\\TransformInfo\\StrongEncryptionTransform storage entry not found");
	            }

	            StreamEntry = InfoStorage.GetStream("\x6" + "Primary");
	            if (StreamEntry == null)
	            {
	                throw new EElOfficeSecurityError(733225, "DataSpaces\\TransformInfo\\StrongEncryptionTransform\\Primary stream entry not found");
	            }

	            Stream = StreamEntry.Stream;
	            TransformHeader = new TElOfficeTransformInfoHeader();
	            TransformInfo = new TElOfficeEncryptionTransformInfo();
	            try
	            {
	                Stream.Position = 0;
	                TransformHeader.LoadFromStream(Stream);

	                // The primary stream's header must match the fixed transform id and name,
	                // transform type 1 and reader major version 1. The transform info that follows
	                // is parsed and then discarded.
	                if ((TransformHeader.TransformID != "{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}") ||
	                    (TransformHeader.TransformName != "Microsoft.Container.EncryptionTransform") ||
	                    (TransformHeader.TransformType != 0x00000001) || (TransformHeader.ReaderVersion.Major != 1))
	                {
	                    throw new EElOfficeSecurityError(733227, "Invalid TransformInfoHeader");
	                }

	                TransformInfo.LoadFromStream(Stream);
	            }
	            finally
	            {
	                FreeAndNil(ref TransformInfo);
	                FreeAndNil(ref TransformHeader);
	                Stream.Close();
	            }

	            // The actual handler comes from the root's EncryptionInfo stream, read the same
	            // way as for a package stored without DataSpaces.
	            ReadEncryptionInfo();

	            // A WordDocument substorage in the root sets the type to Document. Otherwise the
	            // type found from the root streams is kept.
	            if (FStorage.RootEntry.SubStorageExists("WordDocument"))
	            {
	                FDocumentType = TSBOfficeBinaryDocumentType.Document;
	            }
	        }
	    }

	    void ReadEncryptionInfo()
	    {
	        // Shared by both package paths. A missing EncryptionInfo stream throws, while an
	        // unknown version only leaves FEncryptionHandler null with FEncrypted already true.
	        var FEntry = FStorage.RootEntry.GetStream("EncryptionInfo");
	        if (FEntry == null)
	        {
	            throw new EElOfficeSecurityError(733228, "EncryptionInfo stream entry not found");
	        }

	        var FStream = FEntry.Stream;
	        var EI = new TElOfficeEncryptionInfo();
	        try
	        {
	            FStream.Position = 0;
	            EI.LoadFromStream(FStream);

	            var EncryptionHandler = __Global.GetOpenXMLEncryptionHandler(EI.EncryptionVersionInfo);
	            FEncryptionHandler = EncryptionHandler;
	            if (FEncryptionHandler != null)
	            {
	                FOwnEncryptionHandler = true;

	                // The handler-specific data follows EncryptionInfo in the same stream.
	                EncryptionHandler.LoadFromStream(FStream);
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref EI);
	            FStream.Close();
	        }
	    }

	    void UpdateSignatureStream()
	    {
	        TElCompoundFileStreamEntry entry;
	        TElOfficeBinaryCustomSignatureHandler handler;
	        byte[] buffer = null;
	        TElOfficeCryptoAPIDigitalSignature storage = null;
	        TElCompoundFileVirtualStream stream;

	        try
	        {
	            // Rebuilds the whole _signatures stream from the current state instead of patching
	            // it. The stream gets every intermediate certificate, then one certificate info
	            // for each handler that supports the binary signature type, in list order.
	            storage = new TElOfficeCryptoAPIDigitalSignature();
	            for (int Index = 0; Index <= FIntermediateCertificatesStorage.Count - 1; Index++)
	            {
	                buffer = FIntermediateCertificatesStorage[Index].CertificateBinary;
	                storage.IntermediateCertificatesStore.AddCertificate(buffer);
	            }
	            for (int Index = 0; Index <= FSignatureHandlers.Count - 1; Index++)
	            {
	                handler = FSignatureHandlers[Index] as TElOfficeBinaryCustomSignatureHandler;
	                // Handlers of any other signature type are left out of this stream.
	                if (handler.IsSignatureTypeSupported("urn:schemas-mivazo-com:signatures",
	                    TSBOfficeDocumentFormat.Binary))
	                {
	                    storage.AddCertificateInfo(handler.CreateCertificateInfo());
	                }
	            }

	            entry = FStorage.RootEntry.GetStream("_signatures");
	            if (entry == null)
	            {
	                // Created when the first binary signature is added to a document that had no
	                // _signatures stream.
	                entry = FStorage.RootEntry.CreateStream("_signatures");
	            }
	            stream = entry.Stream;
	            try
	            {
	                stream.Position = 0;
	                storage.SaveToStream(stream);
	                // Truncates the stream to what was just written, so a shorter rebuild, for
	                // example after RemoveSignature, leaves no bytes from the old content.
	                stream.Size = stream.Position;
	            }
	            finally
	            {
	                stream.Close();
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref storage);
	            ReleaseArray(ref buffer);
	        }
	        // Cleared only after the write completes. An exception leaves the flag set, so the
	        // next Flush or Close tries again.
	        FUpdateSignatureStream = false;
	    }

	    void AddStreamEntryToEncryptionStream(TElCompoundFileStreamEntry StreamEntry, System.IO.Stream EncStream, ArrayList Descriptors)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        TElOfficeEncryptedStreamDescriptor Descriptor;
	        TElCompoundFileVirtualStream DocumentStream;

	        // Appends the encrypted copy of one stream at the end of the encryption stream and
	        // records where it went, for DecryptEncryptionStream to find.
	        EncStream.Position = EncStream.Length;
	        Descriptor = new TElOfficeEncryptedStreamDescriptor();
	        // The block number is the descriptor's position in the shared list. With two
	        // descriptors already listed, this entry gets block 2, and the handler is reset to
	        // block 2 before the stream is encrypted.
	        Descriptor.Block = (ushort)Descriptors.Count;
	        Descriptors.Add(Descriptor);
	        // Flag 1 marks a plain stream that DecryptEncryptionStream recreates with
	        // CreateStream. Flag 0 marks an embedded compound file holding a storage.
	        Descriptor.Flags = 0x0001;
	        Descriptor.StreamName = StreamEntry.Name;
	        // The offset is read after seeking to the end, so it equals the stream length before
	        // this append, stored as UInt32.
	        Descriptor.StreamOffset = (UInt32)EncStream.Position;

	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, Descriptor.Block, false);

	        DocumentStream = StreamEntry.Stream;
	        try
	        {
	            DocumentStream.Position = 0;
	            EncryptionHandler.EncryptBlock(DocumentStream, EncStream, DocumentStream.Length, false);
	        }
	        finally
	        {
	            DocumentStream.Close();
	        }
	        // The size is how much the encryption stream grew. For example, an offset of 8 and a
	        // length of 1032 after the append give a size of 1024.
	        Descriptor.StreamSize = (UInt32)(EncStream.Length - Descriptor.StreamOffset);
	    }

	    void AddStorageEntryToEncryptionStream(TElCompoundFileStorageEntry StorageEntry, 
	        System.IO.Stream EncStream, ArrayList Descriptors)
	    {
	        System.IO.Stream MemoryStream;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        TElCompoundFileStorage Storage;
	        TElOfficeEncryptedStreamDescriptor Descriptor;

	        EncStream.Position = EncStream.Length;
	        // A storage entry is not encrypted item by item. Its subtree is first copied into a
	        // new compound file in memory, and that file's bytes are then encrypted as one block.
	        MemoryStream = new System.IO.MemoryStream();
	        try
	        {
	            Storage = new TElCompoundFileStorage();
	            try
	            {
	                Storage.CreateNew(MemoryStream, 3);
	                SBCompoundFile.__Global.CopyStorage(StorageEntry, Storage.RootEntry);
	            }
	            finally
	            {
	                // The temporary storage object is freed before its bytes are read back from
	                // MemoryStream below.
	                FreeAndNil(ref Storage);
	            }

	            Descriptor = new TElOfficeEncryptedStreamDescriptor();
	            Descriptor.Block = (ushort)Descriptors.Count;
	            Descriptors.Add(Descriptor);
	            Descriptor.Flags = 0x0000; //it's a storage entry
	            Descriptor.StreamName = StorageEntry.Name;
	            Descriptor.StreamOffset = (UInt32)EncStream.Position;

	            // Rewinds so that the whole in-memory compound file is encrypted from its first
	            // byte.
	            MemoryStream.Position = 0;
	            EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	            EncryptionHandler.ResetBlock(FDocumentType, Descriptor.Block, false);
	            EncryptionHandler.EncryptBlock(MemoryStream, EncStream, MemoryStream.Length, false);
	            Descriptor.StreamSize = (UInt32)(EncStream.Length - Descriptor.StreamOffset);
	        }
	        finally
	        {
	            FreeAndNil(ref MemoryStream);
	        }
	    }

	    void DecryptEncryptionStream(System.IO.Stream EncStream, TElCompoundFileStorageEntry StorageEntry)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        System.IO.Stream InfoStream, DestStream;
	        TElOfficeEncryptedStreamDescriptor Descriptor = null;
	        TElCompoundFileVirtualStream DocumentStream;
	        TElCompoundFileStorage Storage;
	        byte[] Buffer = null;

	        // Restores the entries kept in the encryption stream. As FinalizeEncryptionStream
	        // writes it, the stream holds an encrypted 8-byte header at offset 0 giving the offset
	        // and length of an encrypted descriptor table at the end, with the data blocks in
	        // between.
	        EncStream.Position = 0;
	        try
	        {
	            //must be at least 8
	            if (EncStream.Length < 8)
	            {
	                // A stream too short for the header is ignored; nothing is restored and no
	                // error is raised.
	                return;
	            }

	            SetLength(ref Buffer, 8);
	            EncStream.Read(Buffer, 0, 8);
	            // If the amount of data is 8 bytes and the first 4 bytes are 0x00000000 
	            // and the last 4 bytes are 0x00000000, then the encryption stream can be ignored.
	            if ((SBOfficeBinaryCore.__Global.BufferToInt32(Buffer, 0) == 0) && (SBOfficeBinaryCore.__Global.BufferToInt32(Buffer, 4) == 0))
	            {
	                return;
	            }

	            EncStream.Position = 0;
	            // The header and the descriptor table both start at block 0, matching the two
	            // ResetBlock calls with block 0 in FinalizeEncryptionStream.
	            EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	            EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	            InfoStream = new System.IO.MemoryStream();
	            try
	            {
	                EncryptionHandler.DecryptBlock(EncStream, InfoStream, 8, false);

	                SetLength(ref Buffer, 8);
	                InfoStream.Position = 0;
	                InfoStream.Read(Buffer, 0, 8);
	                // The table must end exactly at the end of the stream. For example, a 124-byte
	                // table written after 2000 bytes gives offset 2000 and count 124, and the
	                // stream must then be 2124 bytes long.
	                EncStream.Position = SBOfficeBinaryCore.__Global.BufferToInt32(Buffer, 0);
	                Int32 Count = SBOfficeBinaryCore.__Global.BufferToInt32(Buffer, 4);
	                if (EncStream.Position + Count != EncStream.Length)
	                {
	                    throw new EElOfficeSecurityError(733209, "Invalid encryption stream");
	                }

	                // InfoStream is emptied and reused for the decrypted table; the 8 decrypted
	                // header bytes are no longer needed.
	                InfoStream.SetLength(0);
	                InfoStream.Position = 0;

	                EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                EncryptionHandler.DecryptBlock(EncStream, InfoStream, Count, false);
	                InfoStream.Position = 0;
	                InfoStream.Read(Buffer, 0, 4);
	                // The table starts with a 4-byte descriptor count, and a count of zero or less
	                // restores nothing.
	                Count = SBOfficeBinaryCore.__Global.BufferToInt32(Buffer, 0);
	                for (int Index = 0; Index <= Count - 1; Index++)
	                {
	                    Descriptor = new TElOfficeEncryptedStreamDescriptor();
	                    try
	                    {
	                        Descriptor.LoadFromStream(InfoStream);
	                        // Each entry must lie inside the stream before anything is decrypted
	                        // for it. A single bad entry throws, leaving earlier entries already
	                        // restored.
	                        if (Descriptor.StreamOffset + Descriptor.StreamSize > (UInt64)EncStream.Length)
	                        {
	                            throw new EElOfficeSecurityError(733209, "Invalid encryption stream");
	                        }

	                        // Flag 1 recreates a stream in StorageEntry under its recorded name,
	                        // decrypted starting at its own block number.
	                        if (Descriptor.Flags == 0x0001)
	                        {
	                            DocumentStream = StorageEntry.CreateStream(Descriptor.StreamName).Stream;
	                            try
	                            {
	                                EncryptionHandler.ResetBlock(FDocumentType, Descriptor.Block, false);
	                                EncStream.Position = Descriptor.StreamOffset;
	                                EncryptionHandler.DecryptBlock(EncStream, DocumentStream, Descriptor.StreamSize, false);
	                            }
	                            finally
	                            {
	                                DocumentStream.Close();
	                            }
	                        }
	                        else
	                        {
	                            // Any other flag is read as an embedded compound file, and its
	                            // root contents are copied into StorageEntry.
	                            DestStream = new System.IO.MemoryStream();
	                            try
	                            {
	                                EncryptionHandler.ResetBlock(FDocumentType, Descriptor.Block, false);
	                                EncStream.Position = Descriptor.StreamOffset;
	                                EncryptionHandler.DecryptBlock(EncStream, DestStream, Descriptor.StreamSize, false);
	                                DestStream.Position = 0;
	                                Storage = new TElCompoundFileStorage();
	                                try
	                                {
	                                    Storage.Open(DestStream, false, true);
	                                    SBCompoundFile.__Global.CopyStorage(Storage.RootEntry, StorageEntry);
	                                }
	                                finally
	                                {
	                                    FreeAndNil(ref Storage);
	                                }
	                            }
	                            finally
	                            {
	                                FreeAndNil(ref DestStream);
	                            }
	                        }
	                    }
	                    finally
	                    {
	                        FreeAndNil(ref Descriptor);
	                    }
	                }
	            }
	            finally
	            {
	                FreeAndNil(ref InfoStream);
	            }
	        }
	        finally
	        {
	            ReleaseArray(ref Buffer);
	        }
	    }

	    string GetEncryptionStreamName()
	    {
	        // Presentations keep packed entries in EncryptedSummary, and the other types in a
	        // stream named encryption. ProcessStorage and DecryptTo look this name up only in the
	        // root.
	        if (FDocumentType == TSBOfficeBinaryDocumentType.Presentation)
	        {
	            return "EncryptedSummary";
	        }
	        return "encryption";
	    }

	    void FinalizeEncryptionStream(System.IO.Stream EncStream, ArrayList Descriptors)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        System.IO.Stream InfoStream;
	        byte[] Buffer = null;

	        // Completes an encryption stream filled by the Add methods. The descriptor table is
	        // encrypted and appended, then the 8 placeholder bytes that ProcessStorage reserved at
	        // offset 0 are overwritten with the encrypted offset and length of that table.
	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        InfoStream = new System.IO.MemoryStream();
	        try
	        {
	            SetLength(ref Buffer, 8);
	            // The table is a 4-byte count followed by each descriptor in block order, the same
	            // layout DecryptEncryptionStream reads back.
	            SBOfficeBinaryCore.__Global.Int32ToBuffer(ref Buffer, 0, Descriptors.Count);
	            InfoStream.Write(Buffer, 0, 4);
	            for (int Index = 0; Index <= Descriptors.Count - 1; Index++)
	            {
	                ((TElOfficeEncryptedStreamDescriptor)Descriptors[Index]).SaveToStream(InfoStream);
	            }

	            // The length is taken before the table is appended, so it is where the table will
	            // start. With 2000 bytes already present and a 124-byte table, the header holds
	            // 2000 and 124.
	            SBOfficeBinaryCore.__Global.Int32ToBuffer(ref Buffer, 0, (int)EncStream.Length);
	            SBOfficeBinaryCore.__Global.Int32ToBuffer(ref Buffer, 4, (Int32)InfoStream.Length);

	            InfoStream.Position = 0;
	            EncStream.Position = EncStream.Length;
	            EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	            EncryptionHandler.EncryptBlock(InfoStream, EncStream, InfoStream.Length, false);

	            InfoStream.SetLength(0);
	            InfoStream.Position = 0;
	            InfoStream.Write(Buffer, 0, 8);

	            InfoStream.Position = 0;
	            // Writing at position 0 replaces the placeholder in place, so the stream length
	            // does not change.
	            EncStream.Position = 0;
	            EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	            EncryptionHandler.EncryptBlock(InfoStream, EncStream, InfoStream.Length, false);
	        }
	        finally
	        {
	            FreeAndNil(ref InfoStream);
	            ReleaseArray(ref Buffer);
	        }
	    }

	    void DecryptPowerPointDocument(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        TElOfficePowerPointRecordHeader RecordHeader = new TElOfficePowerPointRecordHeader();
	        TElOfficePowerPointUserEditAtom UserEditAtom = new TElOfficePowerPointUserEditAtom();
	        TElOfficePowerPointPersistDirectoryAtom DirectoryAtom = new TElOfficePowerPointPersistDirectoryAtom();
	        TElOfficePowerPointPersistDirectoryAtom NewDirectoryAtom = new TElOfficePowerPointPersistDirectoryAtom();

	        try
	        {
	            // Decryption accepts only a presentation with a single edit. Each persisted record
	            // is decrypted and relocated into a new directory, then a new UserEditAtom is
	            // appended, and its offset is kept in FPPTNewOffsetToCurrentEdit.
	            Source.Position = FPPTOffsetToCurrentEdit;
	            RecordHeader.LoadFromStream(Source);
	            if ((RecordHeader.RecordType != 0xFF5) || (RecordHeader.RecordLength < 32))
	            {
	                throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
	            }
	            UserEditAtom.LoadFromStream(Source, RecordHeader.RecordLength);
	            // EncryptPowerPointDocument sets OffsetLastEdit to 0, so the files it produces
	            // pass this check. A file that still has an edit chain is rejected.
	            if (UserEditAtom.OffsetLastEdit > 0)
	            {
	                throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
	            }

	            Source.Position = UserEditAtom.OffsetPersistDirectory;
	            RecordHeader.LoadFromStream(Source);
	            if (RecordHeader.RecordType != 0x00001772)
	            {
	                throw new EElOfficeDocumentError(733211, "Invalid PersistDirectoryAtom");
	            }
	            DirectoryAtom.LoadFromStream(Source, RecordHeader.RecordLength);

	            Int64 Offset;
	            UInt32 Id, EncryptSessionId = UserEditAtom.EncryptSessionPersistIdRef;
	            Int32 Dir, PI;
	            // Each directory entry holds a start id and a run of offsets, so the id of offset
	            // PI is PersistId + PI. For example, a run starting at id 5 with three offsets
	            // covers ids 5, 6 and 7.
	            for (Dir = 0; Dir <= DirectoryAtom.Count - 1; Dir++)
	            {
	                for (PI = 0; PI <= DirectoryAtom[Dir].PersistOffsets.Length - 1; PI++)
	                {
	                    Id = DirectoryAtom[Dir].PersistId + (UInt32)PI;
	                    // The encryption-session record is left out of both the output and the new
	                    // directory.
	                    if (Id == EncryptSessionId)
	                    {
	                        continue;
	                    }

	                    // Each record is decrypted with the block number set to its persist id,
	                    // the same number EncryptPowerPointDocument used.
	                    EncryptionHandler.ResetBlock(FDocumentType, Id, false);
	                    Source.Position = DirectoryAtom[Dir].PersistOffsets[PI];

	                    Offset = Dest.Position;
	                    // The 8-byte header is decrypted first and read back from Dest, because
	                    // its length is readable only in plain form. A body of that length then
	                    // follows it.
	                    EncryptionHandler.DecryptBlock(Source, Dest, 8, false);
	                    Dest.Position = Offset;
	                    RecordHeader.LoadFromStream(Dest);
	                    EncryptionHandler.DecryptBlock(Source, Dest, RecordHeader.RecordLength, false);
	                    // Records are written back to back from the start of Dest, so each new
	                    // offset is where that record's header was written.
	                    NewDirectoryAtom.AddPersistId(Id, (UInt32)Offset);
	                }
	            }

	            // The header is written with length 0, the directory follows, and the header is
	            // then patched. A 20-byte directory written at offset 5000 leaves Dest at 5028, so
	            // the length becomes 20.
	            Offset = Dest.Position;
	            RecordHeader.RecordVersion = 0;
	            RecordHeader.RecordInstance = 0;
	            RecordHeader.RecordType = 0x00001772;
	            RecordHeader.RecordLength = 0x00000000;
	            RecordHeader.SaveToStream(Dest);
	            NewDirectoryAtom.SaveToStream(Dest);
	            RecordHeader.RecordLength = (UInt32)(Dest.Position - Offset - 8);
	            Dest.Position = Offset;
	            RecordHeader.SaveToStream(Dest);
	            // Moves back to the end of the directory so that the UserEditAtom follows it.
	            Dest.Position = Offset + RecordHeader.RecordLength + 8;

	            // The new atom's position is what UpdatePowerPointCurrentUserStream later writes
	            // into Current User.
	            FPPTNewOffsetToCurrentEdit = (UInt32)Dest.Position;
	            RecordHeader.RecordType = 0x00000FF5;
	            // Length 28 with SaveToStream(false) writes the atom without the session id. The
	            // encrypting side writes length 32 with true.
	            RecordHeader.RecordLength = 28;
	            RecordHeader.SaveToStream(Dest);
	            UserEditAtom.OffsetPersistDirectory = (UInt32)Offset;
	            UserEditAtom.SaveToStream(Dest, false);
	        }
	        finally
	        {
	            FreeAndNil(ref NewDirectoryAtom);
	            FreeAndNil(ref DirectoryAtom);
	            FreeAndNil(ref UserEditAtom);
	            FreeAndNil(ref RecordHeader);
	        }
	    }

	    void EncryptPowerPointDocument(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        TElOfficePowerPointRecordHeader RecordHeader = new TElOfficePowerPointRecordHeader();
	        TElOfficePowerPointUserEditAtom UserEditAtom = new TElOfficePowerPointUserEditAtom();
	        TElOfficePowerPointUserEditAtom RestEditAtom = new TElOfficePowerPointUserEditAtom();
	        TElOfficePowerPointPersistDirectoryAtom DirectoryAtom = new TElOfficePowerPointPersistDirectoryAtom();
	        TElOfficePowerPointPersistDirectoryAtom NewDirectoryAtom = new TElOfficePowerPointPersistDirectoryAtom();

	        UInt32 RestOffset, PersistId, LastPersist;
	        Int64 Offset;
	        Int32 DirIndex, PersistIndex;

	        try
	        {
	            // first update user edit atom
	            Source.Position = FPPTOffsetToCurrentEdit;
	            // Encryption walks the whole edit chain, newest first, and flattens it. Each
	            // persist id is copied once, from the newest edit that lists it, and the output
	            // has one edit with OffsetLastEdit 0, the shape DecryptPowerPointDocument accepts.
	            RecordHeader.LoadFromStream(Source);
	            if (RecordHeader.RecordType != 0x00000FF5)
	            {
	                throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
	            }
	            UserEditAtom.LoadFromStream(Source, RecordHeader.RecordLength);

	            // read rest edit atoms and directory atoms and fill new offsets
	            Source.Position = UserEditAtom.OffsetPersistDirectory;
	            // RestOffset follows the chain of earlier UserEditAtoms, and a value of 0 ends the
	            // walk after the current directory.
	            RestOffset = UserEditAtom.OffsetLastEdit;
	            LastPersist = 0;
	            for (;;)
	            {
	                RecordHeader.LoadFromStream(Source);
	                if (RecordHeader.RecordType != 0x00001772)
	                {
	                    throw new EElOfficeDocumentError(733211, "Invalid PersistDirectoryAtom");
	                }
	                DirectoryAtom.LoadFromStream(Source, RecordHeader.RecordLength);

	                for (DirIndex = 0; DirIndex <= DirectoryAtom.Count - 1; DirIndex++)
	                {
	                    for (PersistIndex = 0; PersistIndex <= DirectoryAtom[DirIndex].PersistOffsets.Length - 1; PersistIndex++)
	                    {
	                        // Every listed record must start no later than the current edit's
	                        // atom; a later offset is treated as a corrupt directory.
	                        if (DirectoryAtom[DirIndex].PersistOffsets[PersistIndex] > FPPTOffsetToCurrentEdit)
	                        {
	                            throw new EElOfficeDocumentError(733211, "Invalid PersistDirectoryAtom");
	                        }

	                        PersistId = DirectoryAtom[DirIndex].PersistId + (UInt32)PersistIndex;
	                        // An id that is already placed came from a newer edit, so its older
	                        // copies are skipped. GetOffsetById returns 0xFFFFFFFF for an id not
	                        // yet added.
	                        if (NewDirectoryAtom.GetOffsetById(PersistId) != 0xFFFFFFFF)
	                        {
	                            continue;
	                        }

	                        // The block number is the persist id, which the decrypting side
	                        // reuses.
	                        EncryptionHandler.ResetBlock(FDocumentType, PersistId, false);
	                        Source.Position = DirectoryAtom[DirIndex].PersistOffsets[PersistIndex];

	                        RecordHeader.LoadFromStream(Source);
	                        // The header is read only to learn the length. The position is then
	                        // rewound so that header and body are encrypted together as 8 +
	                        // RecordLength bytes.
	                        Source.Position = DirectoryAtom[DirIndex].PersistOffsets[PersistIndex];

	                        NewDirectoryAtom.AddPersistId(PersistId, (UInt32)Dest.Position);
	                        EncryptionHandler.EncryptBlock(Source, Dest, (int)(8 + RecordHeader.RecordLength), false);
	                        // Tracks the largest id so that the session record can take the next
	                        // one.
	                        if (PersistId > LastPersist)
	                        {
	                            LastPersist = PersistId;
	                        }
	                    }
	                }

	                if (RestOffset == 0)
	                {
	                    break;
	                }

	                Source.Position = RestOffset;
	                RecordHeader.LoadFromStream(Source);
	                if (RecordHeader.RecordType != 0x00000FF5)
	                {
	                    throw new EElOfficeDocumentError(733210, "Invalid UserEditAtom");
	                }
	                RestEditAtom.LoadFromStream(Source, RecordHeader.RecordLength);

	                Source.Position = RestEditAtom.OffsetPersistDirectory;
	                RestOffset = RestEditAtom.OffsetLastEdit;
	            }

	            // For example, a directory listing ids 1 to 12 gives the session record id 13.
	            LastPersist++;
	            UserEditAtom.EncryptSessionPersistIdRef = LastPersist;
	            NewDirectoryAtom.AddPersistId(LastPersist, (UInt32)Dest.Position);

	            // The session record is written without encryption: header 0x2F14, then
	            // EncryptionInfo, then the handler data, the layout
	            // ExtractPowerPointEncryptionInfo reads.
	            Offset = Dest.Position;
	            RecordHeader.RecordVersion = 0;
	            RecordHeader.RecordInstance = 0;
	            RecordHeader.RecordType = 0x2F14;
	            RecordHeader.RecordLength = 0x00000000;
	            RecordHeader.SaveToStream(Dest);
	            TElOfficeEncryptionInfo EncryptionInfo = new TElOfficeEncryptionInfo();
	            try
	            {
	                EncryptionInfo.EncryptionVersionInfo = EncryptionHandler.GetEncryptionVersionInfo();
	                EncryptionInfo.SaveToStream(Dest);

	                EncryptionHandler.SaveToStream(Dest, FDocumentType);
	            }
	            finally
	            {
	                FreeAndNil(ref EncryptionInfo);
	            }
	            // Back-patches the header: the length counts everything written after the 8-byte
	            // header.
	            RecordHeader.RecordLength = (UInt32)(Dest.Position - Offset - 8);
	            Dest.Position = Offset;
	            RecordHeader.SaveToStream(Dest);
	            Dest.Position = Offset + RecordHeader.RecordLength + 8;

	            Offset = Dest.Position;
	            RecordHeader.RecordVersion = 0;
	            RecordHeader.RecordInstance = 0;
	            RecordHeader.RecordType = 0x00001772;
	            RecordHeader.RecordLength = 0x00000000;
	            RecordHeader.SaveToStream(Dest);
	            NewDirectoryAtom.SaveToStream(Dest);
	            RecordHeader.RecordLength = (UInt32)(Dest.Position - Offset - 8);
	            Dest.Position = Offset;
	            RecordHeader.SaveToStream(Dest);
	            Dest.Position = Offset + RecordHeader.RecordLength + 8;

	            // The new UserEditAtom starts here; UpdatePowerPointCurrentUserStream copies this
	            // offset into Current User.
	            FPPTNewOffsetToCurrentEdit = (UInt32)Dest.Position;
	            RecordHeader.RecordType = 0x00000FF5;
	            // Length 32 with SaveToStream(true) includes the encryption-session id set above.
	            RecordHeader.RecordLength = 32;
	            RecordHeader.SaveToStream(Dest);
	            UserEditAtom.OffsetPersistDirectory = (UInt32)Offset;
	            // No earlier edit remains after flattening, so the chain ends at this atom.
	            UserEditAtom.OffsetLastEdit = 0;
	            UserEditAtom.SaveToStream(Dest, true);
	        }
	        finally
	        {
	            FreeAndNil(ref NewDirectoryAtom);
	            FreeAndNil(ref DirectoryAtom);
	            FreeAndNil(ref RestEditAtom);
	            FreeAndNil(ref UserEditAtom);
	            FreeAndNil(ref RecordHeader);
	        }
	    }

	    void DecryptTableStream(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;

	        // The table stream is the encryption header followed by ciphertext. Reading starts
	        // after the header size measured at open, the handler is given that header length with
	        // the flag true, and the rest is decrypted into Dest without the header.
	        Source.Position = FEncryptionHeaderSize;
	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        EncryptionHandler.DecryptBlock(Source, Dest, Source.Position, true);
	        EncryptionHandler.DecryptBlock(Source, Dest, Source.Length - Source.Position, false);
	    }

	    void EncryptTableStream(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;

	        // Writes EncryptionInfo and the handler data first and records their length in
	        // FEncryptionHeaderSize for EncryptWordDocumentStream. The whole source table is then
	        // encrypted after the header.
	        Source.Position = 0;

	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        var EI = new TElOfficeEncryptionInfo();
	        try
	        {
	            EI.EncryptionVersionInfo = EncryptionHandler.GetEncryptionVersionInfo();
	            EI.SaveToStream(Dest);
	            EncryptionHandler.SaveToStream(Dest, FDocumentType);

	            FEncryptionHeaderSize = (Int32)Dest.Position;
	        }
	        finally
	        {
	            FreeAndNil(ref EI);
	        }
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        // Dest.Position equals the header length just written, the same span that
	        // DecryptTableStream passes with the flag true.
	        EncryptionHandler.EncryptBlock(Source, Dest, Dest.Position, true);
	        EncryptionHandler.EncryptBlock(Source, Dest, Source.Length - Source.Position, false);
	    }

	    void DecryptWordDocumentStream(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        // The first 68 bytes of WordDocument are copied without encryption, with the handler
	        // given their length under the flag true; everything after them is decrypted. The FIB
	        // is then patched in Dest.
	        Source.Position = 0;

	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        EncryptionHandler.DecryptBlock(Source, Dest, 68, true);
	        SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 68, false);
	        EncryptionHandler.DecryptBlock(Source, Dest, Source.Length - Source.Position, false);

	        Dest.Position = 0;
	        TElOfficeWordFIB WordFIB = new TElOfficeWordFIB();
	        try
	        {
	            WordFIB.LoadFromStream(Dest);
	            // 0x7EFF clears bits 0x0100 and 0x8000, the two markers that
	            // EncryptWordDocumentStream may set.
	            WordFIB.FIBBase.Flags &= 0x7EFF;

	            WordFIB.FIBBase.Key = 0;
	            // The decrypted table no longer starts with the encryption header, so the offsets
	            // held in FIBRgFcLcb are shifted by the negative header length.
	            WordFIB.FIBRgFcLcb.ChangeOffsets(-(int)FEncryptionHeaderSize);

	            //now update
	            Dest.Position = 0;
	            // The patched FIB is saved over the FIB at the start of Dest.
	            WordFIB.SaveToStream(Dest);
	        }
	        finally
	        {
	            FreeAndNil(ref WordFIB);
	        }
	    }

	    void EncryptWordDocumentStream(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        // Reads the FIB from the plain stream, marks it encrypted and stores the table header
	        // size in Key, then encrypts the patched FIB followed by the rest of the stream. It
	        // depends on FEncryptionHeaderSize already holding the value that EncryptTableStream
	        // set.
	        Source.Position = 0;

	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        System.IO.Stream HeaderStream;

	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        HeaderStream = new System.IO.MemoryStream();
	        TElOfficeWordFIB WordFIB = new TElOfficeWordFIB();
	        try
	        {
	            WordFIB.LoadFromStream(Source);
	            WordFIB.FIBBase.Flags |= 0x0100;
	            // A major version of 0 also sets bit 0x8000, which
	            // ExtractWordDocumentEncryptionInfo reads to choose the version 0.0 handler
	            // without reading a table header.
	            if (EncryptionHandler.GetEncryptionVersionInfo().Major == 0)
	            {
	                WordFIB.FIBBase.Flags |= 0x8000; //xor encryption
	            }
	            WordFIB.FIBBase.Key = (UInt32)FEncryptionHeaderSize;
	            // The encrypted table stream gains the header in front, so FIB offsets into it
	            // move forward by the header length.
	            WordFIB.FIBRgFcLcb.ChangeOffsets((int)FEncryptionHeaderSize);

	            WordFIB.SaveToStream(HeaderStream);

	            HeaderStream.Position = 0;
	            // As in decryption, the first 68 FIB bytes go out without encryption, and only the
	            // rest of the header stream is encrypted.
	            EncryptionHandler.EncryptBlock(HeaderStream, Dest, 68, true);
	            SBStreams.__Global.CopyStream(HeaderStream, Dest, 0, 68, false);
	            EncryptionHandler.EncryptBlock(HeaderStream, Dest, HeaderStream.Length - HeaderStream.Position, false);
	        }
	        finally
	        {
	            FreeAndNil(ref WordFIB);
	            FreeAndNil(ref HeaderStream);
	        }
	        // Source is just past the FIB read at the start, so this call encrypts the remainder
	        // of the stream.
	        EncryptionHandler.EncryptBlock(Source, Dest, Source.Length - Source.Position, false);
	    }

	    void DecryptWorkbookStream(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        // Decrypts the Workbook stream record by record and leaves out the first FilePass
	        // record. A second pass then adjusts stored stream offsets, because everything after
	        // FilePass has moved back by its length.
	        DecryptFilePassInfo FilePassInfo = new DecryptFilePassInfo {FilePassOfs = 0};
	        Int32 FileSharingOfs = 0;
	        TElOfficeWorkbookRecordInfo RecordInfo = null;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;

	        Source.Position = 0;

	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        RecordInfo = new TElOfficeWorkbookRecordInfo();
	        try
	        {
	            // FindBOF means the next record must be 0x809. FindEOF stays true only until the
	            // first such record, and a mismatch then is an error instead of the end of the
	            // record area.
	            bool FindBOF = true;
	            bool FindEOF = true;
	            while (Source.Position + 4 <= Source.Length)
	            {
	                RecordInfo.LoadFromStream(Source);
	                if (FindBOF)
	                {
	                    if (RecordInfo.RecordType != 0x00000809)
	                    {
	                        if (FindEOF)
	                        {
	                            throw new EElOfficeDocumentError(733214, "Workbook BOF record not found");
	                        }
	                        // After a type 10 record the next record must start a new section. If
	                        // it does not, the header is unread and the rest of the stream is
	                        // decrypted in one block below.
	                        Source.Position -= 4;
	                        break;
	                    }
	                    FindBOF = false;
	                    FindEOF = false;
	                }
	                // The first FilePass record is not written to Dest. FileSharingOfs keeps its
	                // whole length including the header, so a 54-byte body gives 58.
	                if ((RecordInfo.RecordType == 47) && (FileSharingOfs == 0))
	                {
	                    FilePassInfo.FilePassOfs = (Int32)(Source.Position - 4);
	                    FileSharingOfs = 4 + RecordInfo.RecordSize;
	                    EncryptionHandler.DecryptBlock(Source, Dest, 4 + RecordInfo.RecordSize, true);
	                    // Only the body remains to skip, because LoadFromStream has already
	                    // consumed the header.
	                    Source.Position += RecordInfo.RecordSize;
	                }
	                else
	                {
	                    // For every record other than the dropped FilePass, the header is written
	                    // back without encryption.
	                    RecordInfo.SaveToStream(Dest);
	                    // These record types keep their body unencrypted. The handler is given the
	                    // header plus body length with the flag true, and the body is copied as it
	                    // is.
	                    if ((RecordInfo.RecordType == 0x809) || (RecordInfo.RecordType == 0x00000194) || (RecordInfo.RecordType == 0x00000195) ||
	                        (RecordInfo.RecordType == 0x00E1) || (RecordInfo.RecordType == 0x00000138) || (RecordInfo.RecordType == 0x000001A6))
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, 4 + RecordInfo.RecordSize, true);
	                        SBStreams.__Global.CopyStream(Source, Dest, Source.Position, RecordInfo.RecordSize, false);
	                    }
	                    else if (RecordInfo.RecordType == 0x85)
	                    {
	                        // 0x85 records keep their first 4 body bytes unencrypted. That field
	                        // is treated as a stream offset and is adjusted by the second pass.
	                        SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 4, false);
	                        EncryptionHandler.DecryptBlock(Source, Dest, 8, true);
	                        EncryptionHandler.DecryptBlock(Source, Dest, RecordInfo.RecordSize - 4, false);
	                    }
	                    else
	                    {
	                        if (RecordInfo.RecordType == 10)
	                        {
	                            FindBOF = true;
	                        }
	                        // All other records have a plain header, passed to the handler with
	                        // the flag true, and an encrypted body.
	                        EncryptionHandler.DecryptBlock(Source, Dest, 4, true);
	                        EncryptionHandler.DecryptBlock(Source, Dest, RecordInfo.RecordSize, false);
	                    }
	                }
	            }
	            // Whatever follows the record area is decrypted as one block.
	            EncryptionHandler.DecryptBlock(Source, Dest, Source.Length - Source.Position, false);

	            // The second pass runs only when a FilePass record was removed. It walks the
	            // decrypted records and reduces each stored offset that pointed past the removed
	            // record.
	            if (FilePassInfo.FilePassOfs > 0)
	            {
	                Dest.Position = 0;
	                FindEOF = true;
	                while (Dest.Position + 4 <= Dest.Length)
	                {
	                    RecordInfo.LoadFromStream(Dest);
	                    if (FindEOF)
	                    {
	                        if (RecordInfo.RecordType != 0x00000809)
	                        {
	                            break;
	                        }
	                        FindEOF = false;
	                    }
	                    // FPOffset is the start of the next record, and every branch returns
	                    // there, so reading part of a record cannot misalign the scan.
	                    var FPOffset = Dest.Position + RecordInfo.RecordSize;
	                    if (RecordInfo.RecordType == 0x00000203)
	                    {
	                        // In 0x203 records, after 12 bytes the rest of the body is a run of
	                        // 4-byte offsets. For example, a 32-byte body holds (32 - 12) / 4 = 5
	                        // offsets.
	                        Dest.Position += 12;
	                        ShiftDecryptedOffsets(ref FilePassInfo, Dest, (Int32)(FPOffset - Dest.Position) >> 2, -FileSharingOfs);
	                    }
	                    else if (RecordInfo.RecordType == 0x85)
	                    {
	                        // 0x85 records hold one offset in their first 4 body bytes.
	                        ShiftDecryptedOffsets(ref FilePassInfo, Dest, 1, -FileSharingOfs);
	                    }
	                    else if (RecordInfo.RecordType == 0x000000FF)
	                    {
	                        // 0xFF records have 2 bytes followed by 8-byte entries whose first 4
	                        // bytes are an offset. For example, a 42-byte body gives (42 - 2) / 8
	                        // = 5 entries.
	                        Dest.Position += 2;
	                        Int32 Count = (Int32)(FPOffset - Dest.Position) >> 3;
	                        for (Int32 Index = 0; Index <= Count - 1; Index++)
	                        {
	                            ShiftDecryptedOffsets(ref FilePassInfo, Dest, 1, -FileSharingOfs);
	                            Dest.Position += 4;
	                        }
	                    }
	                    else if (RecordInfo.RecordType == 10)
	                    {
	                        FindEOF = true;
	                    }
	                    Dest.Position = FPOffset;
	                }
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref RecordInfo);
	        }
	    }

	    void EncryptWorkbookStream(System.IO.Stream Source, System.IO.Stream Dest)
	    {
	        // Mirrors DecryptWorkbookStream. It copies records out in the same pattern but inserts
	        // a new FilePass record straight after the first record, and it grows later offsets by
	        // that record's length while copying.
	        EncryptFilePassInfo FilePassInfo = new EncryptFilePassInfo {FilePassOfs = 0};
	        Int32 FileSharingOfs = 0;
	        TElOfficeWorkbookRecordInfo RecordInfo;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        System.IO.Stream MemoryStream;

	        Source.Position = 0;

	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        RecordInfo = new TElOfficeWorkbookRecordInfo();
	        MemoryStream = new System.IO.MemoryStream();
	        try
	        {
	            bool FindBOF = true;
	            bool FindEOF = true;
	            while (Source.Position + 4 <= Source.Length)
	            {
	                RecordInfo.LoadFromStream(Source);
	                if (FindBOF)
	                {
	                    if (RecordInfo.RecordType != 0x00000809)
	                    {
	                        if (FindEOF)
	                        {
	                            throw new EElOfficeDocumentError(733214, "Workbook BOF record not found");
	                        }
	                        Source.Position -= 4;
	                        break;
	                    }
	                    FindBOF = false;
	                }
	                RecordInfo.SaveToStream(Dest);
	                // This list also covers type 47, which DecryptWorkbookStream handles
	                // separately as the record to drop.
	                if ((RecordInfo.RecordType == 0x809) || (RecordInfo.RecordType == 0x000002F) || (RecordInfo.RecordType == 0x00000194) ||
	                    (RecordInfo.RecordType == 0x00000195) || (RecordInfo.RecordType == 0x00000E1) || (RecordInfo.RecordType == 0x00000138) ||
	                    (RecordInfo.RecordType == 0x000001A6))
	                {
	                    EncryptionHandler.EncryptBlock(Source, Dest, 4 + RecordInfo.RecordSize, true);
	                    SBStreams.__Global.CopyStream(Source, Dest, Source.Position, RecordInfo.RecordSize, false);
	                }
	                else if (RecordInfo.RecordType == 0x85)
	                {
	                    SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 4, false);
	                    Dest.Position -= 4;
	                    // The 4 offset bytes are copied and then rewritten in place in Dest, so
	                    // they carry the shifted value. FileSharingOfs is still 0 before FilePass
	                    // is inserted.
	                    ShiftEncryptedOffsets(ref FilePassInfo, Dest, 1, FileSharingOfs);
	                    EncryptionHandler.EncryptBlock(Source, Dest, 8, true);
	                    EncryptionHandler.EncryptBlock(Source, Dest, RecordInfo.RecordSize - 4, false);
	                }
	                else if (RecordInfo.RecordType == 0x00000203)
	                {
	                    // The body is copied into memory so that its offsets can be adjusted
	                    // before it is encrypted.
	                    MemoryStream.SetLength(0);
	                    MemoryStream.Position = 0;
	                    SBStreams.__Global.CopyStream(Source, MemoryStream, Source.Position, RecordInfo.RecordSize, false);
	                    MemoryStream.Position = 12;
	                    ShiftEncryptedOffsets(ref FilePassInfo, MemoryStream, (Int32)(MemoryStream.Length - MemoryStream.Position) >> 2, FileSharingOfs);
	                    MemoryStream.Position = 0;
	                    // The header span is passed with the flag true, and the adjusted body is
	                    // then encrypted from MemoryStream instead of Source.
	                    EncryptionHandler.EncryptBlock(Source, Dest, 4, true);
	                    EncryptionHandler.EncryptBlock(MemoryStream, Dest, RecordInfo.RecordSize, false);
	                }
	                else if (RecordInfo.RecordType == 0x000000FF)
	                {
	                    MemoryStream.SetLength(0);
	                    MemoryStream.Position = 0;
	                    SBStreams.__Global.CopyStream(Source, MemoryStream, Source.Position, RecordInfo.RecordSize, false);
	                    MemoryStream.Position = 2;
	                    Int32 Count = (Int32)(MemoryStream.Length - MemoryStream.Position) >> 3;
	                    for (Int32 Index = 0; Index <= Count - 1; Index++)
	                    {
	                        ShiftEncryptedOffsets(ref FilePassInfo, MemoryStream, 1, FileSharingOfs);
	                        MemoryStream.Position += 4;
	                    }
	                    MemoryStream.Position = 0;
	                    EncryptionHandler.EncryptBlock(Source, Dest, 4, true);
	                    EncryptionHandler.EncryptBlock(MemoryStream, Dest, RecordInfo.RecordSize, false);
	                }
	                else
	                {
	                    if (RecordInfo.RecordType == 10)
	                    {
	                        FindBOF = true;
	                    }
	                    EncryptionHandler.EncryptBlock(Source, Dest, 4, true);
	                    EncryptionHandler.EncryptBlock(Source, Dest, RecordInfo.RecordSize, false);
	                }

	                // FindEOF is true only while the first record is handled, and the BOF check
	                // forces that record to be 0x809, so FilePass is inserted right after it.
	                if (FindEOF)
	                {
	                    FindEOF = false;
	                    // The header is written first with size 0, and the size is patched once
	                    // the body length is known.
	                    FilePassInfo.FilePassOfs = (Int32)Dest.Position;
	                    RecordInfo.RecordType = 47;
	                    RecordInfo.RecordSize = 0;
	                    RecordInfo.SaveToStream(Dest);

	                    var EI = new TElOfficeEncryptionInfo();
	                    var FilePass = new TElOfficeWorkbookFilePass();
	                    try
	                    {
	                        EI.EncryptionVersionInfo = EncryptionHandler.GetEncryptionVersionInfo();

	                        var Version = EI.EncryptionVersionInfo;
	                        // A major version above 0 writes type 1 with EncryptionInfo, and
	                        // version 0 writes type 0 with only the handler data; these are the
	                        // two layouts ExtractWorkbookEncryptionInfo reads.
	                        if (Version.Major > 0)
	                        {
	                            FilePass.EncryptionType = 0x0001;
	                        }
	                        else
	                        {
	                            FilePass.EncryptionType = 0x0000;
	                        }
	                        FilePass.SaveToStream(Dest);
	                        if (FilePass.EncryptionType == 0x0001)
	                        {
	                            EI.SaveToStream(Dest);
	                        }

	                        EncryptionHandler.SaveToStream(Dest, FDocumentType);
	                    }
	                    finally
	                    {
	                        FreeAndNil(ref FilePass);
	                        FreeAndNil(ref EI);
	                    }

	                    var FPOffset = Dest.Position;
	                    // Whole record length: with FilePass at offset 20 and Dest at 78
	                    // afterwards, FileSharingOfs is 58 and the stored size becomes 54, held as
	                    // UInt16.
	                    FileSharingOfs = (Int32)(FPOffset - FilePassInfo.FilePassOfs);
	                    Dest.Position = FilePassInfo.FilePassOfs;
	                    RecordInfo.RecordSize = (UInt16)(FileSharingOfs - 4);
	                    RecordInfo.SaveToStream(Dest);
	                    Dest.Position = FPOffset;

	                    // The inserted record is passed to the handler with the flag true,
	                    // matching the call DecryptWorkbookStream makes when it drops FilePass.
	                    EncryptionHandler.EncryptBlock(Source, Dest, FileSharingOfs, true);
	                }
	            }
	            EncryptionHandler.EncryptBlock(Source, Dest, Source.Length - Source.Position, false);
	        }
	        finally
	        {
	            FreeAndNil(ref MemoryStream);
	            FreeAndNil(ref RecordInfo);
	        }
	    }

	    void ProcessDocumentStream(System.IO.Stream Source, System.IO.Stream Dest, bool Encrypt)
	    {
	        // Any other encrypted stream of a Word document is processed as a single block from
	        // its start, after one reset in the flagged mode.
	        Source.Position = 0;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        if (Encrypt)
	        {
	            EncryptionHandler.EncryptBlock(Source, Dest, Source.Length - Source.Position, false);
	        }
	        else
	        {
	            EncryptionHandler.DecryptBlock(Source, Dest, Source.Length - Source.Position, false);
	        }
	    }

	    void ProcessPicturesStream(System.IO.Stream Source, System.IO.Stream Dest, bool Encrypt)
	    {

	        // Each length in this table is a separate segment with the handler reset to block 0.
	        // The lengths add up to 36 bytes.
	        Int32[] DebugInfo =
	        {
	            1, 1, 16, 2, 4, 4, 4, 1, 1, 1, 1
	        };

	        // Each record is split into segments, and the handler is reset to block 0 before every
	        // segment: the 8-byte header, then the leading fields that depend on the type, then
	        // the rest of the body.
	        Source.Position = 0;
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        TElOfficePowerPointRecordHeader RecordHeader = new TElOfficePowerPointRecordHeader();
	        byte[] Size1 = null;
	        try
	        {
	            while (Source.Position + 8 <= Source.Length)
	            {
	                EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                Int64 Offset;
	                // When encrypting, the header is read from the plain Source. When decrypting,
	                // it is decrypted first and read back from Dest.
	                if (Encrypt)
	                {
	                    Offset = Source.Position;
	                    RecordHeader.LoadFromStream(Source);
	                    Source.Position = Offset;
	                    EncryptionHandler.EncryptBlock(Source, Dest, 8, false);
	                }
	                else
	                {
	                    Offset = Dest.Position;
	                    EncryptionHandler.DecryptBlock(Source, Dest, 8, false);
	                    Dest.Position = Offset;
	                    RecordHeader.LoadFromStream(Dest);
	                }

	                // Only 0xF007 and the types 0xF018 to 0xF117 are accepted, and the body must
	                // fit in what remains of Source.
	                if ((RecordHeader.RecordType != 0xF007) && ((RecordHeader.RecordType < 0xF018) || (RecordHeader.RecordType > 0xF117)))
	                {
	                    throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                }
	                if (Source.Position + RecordHeader.RecordLength > Source.Length)
	                {
	                    throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                }
	                Int64 RecSize = RecordHeader.RecordLength;

	                // Types 0xF01A to 0xF020 take this branch and start with a 16-byte segment.
	                if (((RecordHeader.RecordType >= 0xF01A) && (RecordHeader.RecordType <= 0xF020)) || ((RecordHeader.RecordType == 0xF01A) &&
	                    (RecordHeader.RecordInstance == 0x3D1)) || ((RecordHeader.RecordType == 0xF01B) && (RecordHeader.RecordInstance == 0x217)) ||
	                    ((RecordHeader.RecordType == 0xF01C) && (RecordHeader.RecordInstance == 0x543)) || ((RecordHeader.RecordType == 0xF01D) &&
	                    ((RecordHeader.RecordInstance == 0x46B) || (RecordHeader.RecordInstance == 0x6E3))) || ((RecordHeader.RecordType == 0xF01E) &&
	                    (RecordHeader.RecordInstance == 0x6E1)) || ((RecordHeader.RecordType == 0xF01F) && (RecordHeader.RecordInstance == 0x7A9)) ||
	                    ((RecordHeader.RecordType == 0xF020) && (RecordHeader.RecordInstance == 0x6E5)))
	                {
	                    if (RecSize < 16)
	                    {
	                        throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                    }

	                    EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                    if (Encrypt)
	                    {
	                        EncryptionHandler.EncryptBlock(Source, Dest, 16, false);
	                    }
	                    else
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, 16, false);
	                    }

	                    RecSize -= 16;
	                    // A second 16-byte segment follows for the listed type and instance pairs.
	                    if (((RecordHeader.RecordType == 0xF01A) && (RecordHeader.RecordInstance == 0x3D5)) ||
	                        ((RecordHeader.RecordType == 0xF01B) && (RecordHeader.RecordInstance == 0x217)) ||
	                        ((RecordHeader.RecordType == 0xF01C) && (RecordHeader.RecordInstance == 0x543)) ||
	                        ((RecordHeader.RecordType == 0xF01D) && ((RecordHeader.RecordInstance == 0x46B) || (RecordHeader.RecordInstance == 0x6E3))) ||
	                        ((RecordHeader.RecordType == 0xF01E) && (RecordHeader.RecordInstance == 0x6E1)) ||
	                        ((RecordHeader.RecordType == 0xF01F) && (RecordHeader.RecordInstance == 0x7A9)) ||
	                        ((RecordHeader.RecordType == 0xF020) && (RecordHeader.RecordInstance == 0x6E5)))
	                    {
	                        if (RecSize < 16)
	                        {
	                            throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                        }

	                        EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                        if (Encrypt)
	                        {
	                            EncryptionHandler.EncryptBlock(Source, Dest, 16, false);
	                        }
	                        else
	                        {
	                            EncryptionHandler.DecryptBlock(Source, Dest, 16, false);
	                        }

	                        RecSize -= 16;
	                    }

	                    // Types 0xF01A to 0xF01C then have a 34-byte segment and the others a
	                    // 1-byte one. Each size is checked against what is left of the record, and
	                    // the remainder forms the last segment.
	                    if (((RecordHeader.RecordType >= 0xF01A) && (RecordHeader.RecordType <= 0xF01C)) || ((RecordHeader.RecordType == 0xF01A) &&
	                        (RecordHeader.RecordInstance == 0x3D5)) || ((RecordHeader.RecordType == 0xF01B) && (RecordHeader.RecordInstance == 0x21B)) ||
	                        ((RecordHeader.RecordType == 0xF01C) && (RecordHeader.RecordInstance == 0x547)))
	                    {
	                        if (RecSize < 34)
	                        {
	                            throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                        }

	                        EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                        if (Encrypt)
	                        {
	                            EncryptionHandler.EncryptBlock(Source, Dest, 34, false);
	                        }
	                        else
	                        {
	                            EncryptionHandler.DecryptBlock(Source, Dest, 34, false);
	                        }

	                        RecSize -= 34;
	                    }
	                    else
	                    {
	                        if (RecSize < 1)
	                        {
	                            throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                        }

	                        EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                        if (Encrypt)
	                        {
	                            EncryptionHandler.EncryptBlock(Source, Dest, 1, false);
	                        }
	                        else
	                        {
	                            EncryptionHandler.DecryptBlock(Source, Dest, 1, false);
	                        }

	                        RecSize -= 1;
	                    }
	                    EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                    if (Encrypt)
	                    {
	                        EncryptionHandler.EncryptBlock(Source, Dest, RecSize, false);
	                    }
	                    else
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, RecSize, false);
	                    }
	                }
	                else if (RecordHeader.RecordType == 0xF007)
	                {
	                    if (DebugInfo != null)
	                    {
	                        // The 0xF007 body starts with the eleven fixed-size segments from
	                        // DebugInfo, each checked against what is left of the record.
	                        for (int DebugIndex = 0; DebugIndex < DebugInfo.Length; DebugIndex++)
	                        {
	                            if (RecSize < DebugInfo[DebugIndex])
	                            {
	                                throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                            }

	                            EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                            if (Encrypt)
	                            {
	                                EncryptionHandler.EncryptBlock(Source, Dest, DebugInfo[DebugIndex], false);
	                            }
	                            else
	                            {
	                                EncryptionHandler.DecryptBlock(Source, Dest, DebugInfo[DebugIndex], false);
	                            }

	                            RecSize -= DebugInfo[DebugIndex];
	                        }
	                    }

	                    // After the 36 fixed bytes, the byte 3 positions back is at body offset
	                    // 33, the ninth fixed field. It is read from the side that holds plain
	                    // data: Source when encrypting, Dest when decrypting.
	                    SetLength(ref Size1, 1);
	                    if (Encrypt)
	                    {
	                        Offset = Source.Position;
	                        Source.Position -= 3;
	                        Source.Read(Size1, 0, 1);
	                        Source.Position = Offset;
	                    }
	                    else
	                    {
	                        Offset = Dest.Position;
	                        Dest.Position -= 3;
	                        Dest.Read(Size1, 0, 1);
	                        Dest.Position = Offset;
	                    }

	                    // A non-zero value there gives the length of one more segment. For
	                    // example, 12 makes the next 12 bytes a block of their own before the
	                    // remainder.
	                    if (Size1[0] > 0)
	                    {
	                        if (RecSize < Size1[0])
	                        {
	                            throw new EElOfficeDocumentError(733217, "Invalid OfficeArtBStoreContainerFileBlock");
	                        }

	                        EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                        if (Encrypt)
	                        {
	                            EncryptionHandler.EncryptBlock(Source, Dest, Size1[0], false);
	                        }
	                        else
	                        {
	                            EncryptionHandler.DecryptBlock(Source, Dest, Size1[0], false);
	                        }

	                        RecSize -= Size1[0];
	                    }

	                    EncryptionHandler.ResetBlock(FDocumentType, 0, false);
	                    if (Encrypt)
	                    {
	                        EncryptionHandler.EncryptBlock(Source, Dest, RecSize, false);
	                    }
	                    else
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, RecSize, false);
	                    }
	                }
	                else
	                {
	                    // Types 0xF018, 0xF019 and 0xF021 to 0xF117 pass the range check, but this
	                    // method handles no layout for them.
	                    throw new EElOfficeDocumentError(733218, "Unsupported OfficeArtBStoreContainerFileBlock");
	                }
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref RecordHeader);
	            ReleaseArray(ref Size1);
	        }
	    }

	    void ProcessSpreadsheetStream(System.IO.Stream Source, System.IO.Stream Dest, bool Encrypt)
	    {
	        // Uses the same record walk as the workbook routines, for the other encrypted
	        // spreadsheet streams and without any FilePass handling. A stream whose first record
	        // is not 0x809 is processed as one block.
	        Source.Position = 0;

	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        EncryptionHandler.ResetBlock(FDocumentType, 0, true);
	        TElOfficeWorkbookRecordInfo RecordInfo = new TElOfficeWorkbookRecordInfo();
	        try
	        {
	            bool FindBOF = true;
	            while (Source.Position + 4 <= Source.Length)
	            {
	                RecordInfo.LoadFromStream(Source);
	                if (FindBOF)
	                {
	                    if (RecordInfo.RecordType == 0x00000809)
	                    {
	                        FindBOF = false;
	                    }
	                    else
	                    {
	                        Source.Position -= 4;
	                        break;
	                    }
	                }
	                RecordInfo.SaveToStream(Dest);
	                // The header has just been written as it is. These types keep their body
	                // unencrypted, the same list EncryptWorkbookStream uses.
	                if ((RecordInfo.RecordType == 0x809) || (RecordInfo.RecordType == 0x000002F) || (RecordInfo.RecordType == 0x00000194) ||
	                    (RecordInfo.RecordType == 0x00000195) || (RecordInfo.RecordType == 0x00000E1) || (RecordInfo.RecordType == 0x00000138) ||
	                    (RecordInfo.RecordType == 0x000001A6))

	                {
	                    if (Encrypt)
	                    {
	                        EncryptionHandler.EncryptBlock(Source, Dest, 4 + RecordInfo.RecordSize, true);
	                    }
	                    else
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, 4 + RecordInfo.RecordSize, true);
	                    }
	                    SBStreams.__Global.CopyStream(Source, Dest, Source.Position, RecordInfo.RecordSize, false);
	                }
	                else if (RecordInfo.RecordType == 0x85)
	                {
	                    SBStreams.__Global.CopyStream(Source, Dest, Source.Position, 4, false);
	                    if (Encrypt)
	                    {
	                        EncryptionHandler.EncryptBlock(Source, Dest, 8, true);
	                        EncryptionHandler.EncryptBlock(Source, Dest, RecordInfo.RecordSize - 4, false);
	                    }
	                    else
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, 8, true);
	                        EncryptionHandler.DecryptBlock(Source, Dest, RecordInfo.RecordSize - 4, false);
	                    }
	                }
	                else
	                {
	                    if (RecordInfo.RecordType == 10)
	                    {
	                        FindBOF = true;
	                    }
	                    if (Encrypt)
	                    {
	                        EncryptionHandler.EncryptBlock(Source, Dest, 4, true);
	                        EncryptionHandler.EncryptBlock(Source, Dest, RecordInfo.RecordSize, false);
	                    }
	                    else
	                    {
	                        EncryptionHandler.DecryptBlock(Source, Dest, 4, true);
	                        EncryptionHandler.DecryptBlock(Source, Dest, RecordInfo.RecordSize, false);
	                    }
	                }
	            }
	            if (Encrypt)
	            {
	                EncryptionHandler.EncryptBlock(Source, Dest, Source.Length - Source.Position, false);
	            }
	            else
	            {
	                EncryptionHandler.DecryptBlock(Source, Dest, Source.Length - Source.Position, false);
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref RecordInfo);
	        }
	    }

	    void ProcessStorage(TElCompoundFileStorageEntry SourceStorage, TElCompoundFileStorageEntry DestStorage,
	        ArrayList EncDescriptors, string Path, bool Encrypt)
	    {
	        TElOfficeBinaryCustomEncryptionHandler EncryptionHandler;
	        TElCompoundFileCustomEntry SourceEntry;
	        TElCompoundFileStreamEntry SourceStreamEntry, DestStreamEntry;
	        TElCompoundFileVirtualStream SourceStream, DestStream, EncryptionStream = null;
	        string FilePath = null;
	        byte[] Buffer = null;

	        // Recursively copies one storage level into DestStorage, with Path holding the
	        // slash-separated location, "/" at the root. For each entry, the handler decides by
	        // path whether it goes into the encryption stream, is handled by a format routine, or
	        // is copied unchanged.
	        EncryptionHandler = FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler;
	        SourceEntry = SourceStorage.GetFirstChild();
	        try
	        {
	            while (SourceEntry != null)
	            {
	                if (SourceEntry is TElCompoundFileStorageEntry)
	                {
	                    // Storages that the handler assigns to the encryption stream are packed
	                    // into it when encrypting and skipped when decrypting; DecryptTo restores
	                    // them afterwards from that stream.
	                    if (EncryptionHandler.IsStorageEncryptedInEncryptionStream(Path + SourceEntry.Name, FDocumentType))
	                    {
	                        if (Encrypt)
	                        {
	                            // Each recursion level opens the encryption stream itself in the
	                            // destination root. The 8 placeholder bytes are written only while
	                            // the stream is empty, so only the first opener reserves the
	                            // header space.
	                            if (EncryptionStream == null)
	                            {
	                                DestStreamEntry = DestStorage.Storage.RootEntry.GetStream(GetEncryptionStreamName());
	                                if (DestStreamEntry == null)
	                                {
	                                    DestStreamEntry = DestStorage.Storage.RootEntry.CreateStream(GetEncryptionStreamName());
	                                }
	                                EncryptionStream = DestStreamEntry.Stream;
	                                if (EncryptionStream.Size == 0)
	                                {
	                                    SetLength(ref Buffer, 8);
	                                    EncryptionStream.Write(Buffer, 0, Buffer.Length);
	                                }
	                            }
	                            AddStorageEntryToEncryptionStream(SourceEntry as TElCompoundFileStorageEntry, EncryptionStream, EncDescriptors);
	                        }
	                    }
	                    else
	                    {
	                        // Other storages are recreated and walked with Path extended; for
	                        // example, a storage named Data gives "/Data/".
	                        ProcessStorage(SourceEntry as TElCompoundFileStorageEntry, DestStorage.CreateSubStorage(SourceEntry.Name),
	                            EncDescriptors, Path + SourceEntry.Name + "/", Encrypt);
	                    }
	                }
	                else
	                {
	                    if (EncryptionHandler.IsStreamEncryptedInEncryptionStream(Path + SourceEntry.Name, FDocumentType))
	                    {
	                        if (Encrypt)
	                        {
	                            if (EncryptionStream == null)
	                            {
	                                DestStreamEntry = DestStorage.Storage.RootEntry.GetStream(GetEncryptionStreamName());
	                                if (DestStreamEntry == null)
	                                {
	                                    DestStreamEntry = DestStorage.Storage.RootEntry.CreateStream(GetEncryptionStreamName());
	                                }
	                                EncryptionStream = DestStreamEntry.Stream;
	                                if (EncryptionStream.Size == 0)
	                                {
	                                    SetLength(ref Buffer, 8);
	                                    EncryptionStream.Write(Buffer, 0, Buffer.Length);
	                                }
	                            }
	                            AddStreamEntryToEncryptionStream(SourceEntry as TElCompoundFileStreamEntry, EncryptionStream, EncDescriptors);
	                        }
	                    }
	                    else
	                    {
	                        // The existing encryption stream in the root is not copied. On
	                        // decryption its content is unpacked by DecryptTo, and on encryption a
	                        // new one is built.
	                        if ((Path == "/") && (SourceEntry.Name == GetEncryptionStreamName()))
	                        {
	                            SourceEntry = SourceStorage.GetNextEntry(SourceEntry);
	                            continue;
	                        }

	                        SourceStreamEntry = SourceEntry as TElCompoundFileStreamEntry;
	                        DestStreamEntry = DestStorage.CreateStream(SourceStreamEntry.Name);
	                        SourceStream = SourceStreamEntry.Stream;
	                        try
	                        {
	                            SourceStream.Position = 0;
	                            DestStream = DestStreamEntry.Stream;
	                            try
	                            {
	                                DestStream.Position = 0;
	                                FilePath = Path + SourceStreamEntry.Name;

	                                // Streams that the handler does not report as encrypted are
	                                // copied byte for byte.
	                                if (EncryptionHandler.IsStreamEncrypted(FilePath, FDocumentType))
	                                {
	                                    // Dispatches by type and full path. Each format has
	                                    // special streams whose headers or records stay partly
	                                    // unencrypted, and the remaining Word streams go through
	                                    // ProcessDocumentStream.
	                                    if (FDocumentType == TSBOfficeBinaryDocumentType.Spreadsheet)
	                                    {
	                                        if (FilePath == "/Workbook")
	                                        {
	                                            if (Encrypt)
	                                            {
	                                                EncryptWorkbookStream(SourceStream, DestStream);
	                                            }
	                                            else
	                                            {
	                                                DecryptWorkbookStream(SourceStream, DestStream);
	                                            }
	                                        }
	                                        else
	                                        {
	                                            ProcessSpreadsheetStream(SourceStream, DestStream, Encrypt);
	                                        }
	                                    }
	                                    else if (FDocumentType == TSBOfficeBinaryDocumentType.Document)
	                                    {
	                                        if ((FilePath == "/0Table") || (FilePath == "/1Table"))
	                                        {
	                                            if (Encrypt)
	                                            {
	                                                EncryptTableStream(SourceStream, DestStream);
	                                            }
	                                            else
	                                            {
	                                                DecryptTableStream(SourceStream, DestStream);
	                                            }
	                                        }
	                                        else if (FilePath == "/WordDocument")
	                                        {
	                                            if (Encrypt)
	                                            {
	                                                EncryptWordDocumentStream(SourceStream, DestStream);
	                                            }
	                                            else
	                                            {
	                                                DecryptWordDocumentStream(SourceStream, DestStream);
	                                            }
	                                        }
	                                        else
	                                        {
	                                            ProcessDocumentStream(SourceStream, DestStream, Encrypt);
	                                        }
	                                    }
	                                    else if (FDocumentType == TSBOfficeBinaryDocumentType.Presentation)
	                                    {
	                                        if (FilePath == "/PowerPoint Document")
	                                        {
	                                            if (Encrypt)
	                                            {
	                                                EncryptPowerPointDocument(SourceStream, DestStream);
	                                            }
	                                            else
	                                            {
	                                                DecryptPowerPointDocument(SourceStream, DestStream);
	                                            }
	                                        }
	                                        else if (FilePath == "/Pictures")
	                                        {
	                                            ProcessPicturesStream(SourceStream, DestStream, Encrypt);
	                                        }
	                                    }
	                                    else
	                                    {
	                                        throw new EElOfficeDocumentError(733200, "Invalid document type");
	                                    }
	                                }
	                                else
	                                {
	                                    SBStreams.__Global.CopyStream(SourceStream, DestStream, 0, SourceStream.Size, true);
	                                }
	                            }
	                            finally
	                            {
	                                DestStream.Close();
	                            }
	                        }
	                        finally
	                        {
	                            SourceStream.Close();
	                        }
	                    }
	                }
	                SourceEntry = SourceStorage.GetNextEntry(SourceEntry);
	            }

	            // After the whole root is written, a presentation's Current User stream gets the
	            // new marker and the offset stored by the PowerPoint routine that ran during this
	            // walk.
	            if ((Path == "/") && (FDocumentType == TSBOfficeBinaryDocumentType.Presentation))
	            {
	                DestStreamEntry = DestStorage.GetStream("Current User");
	                if (DestStreamEntry != null)
	                {
	                    DestStream = DestStreamEntry.Stream;
	                    try
	                    {
	                        UpdatePowerPointCurrentUserStream(DestStream, Encrypt);
	                    }
	                    finally
	                    {
	                        DestStream.Close();
	                    }
	                }
	            }
	        }
	        finally
	        {
	            if (EncryptionStream != null)
	            {
	                EncryptionStream.Close();
	            }
	            ReleaseArray(ref Buffer);
	            ReleaseString(ref FilePath);
	        }
	    }

	    void UpdatePowerPointCurrentUserStream(System.IO.Stream Stream, bool Encrypt)
	    {
	        byte[] Buffer = null;

	        // At least 20 bytes are needed so that offsets 12 to 19 can be overwritten. Bytes 12
	        // to 15 take 0xF3D1C4DF when encrypting or 0xE391C05F when decrypting, and bytes 16 to
	        // 19 take the new current-edit offset.
	        if (Stream.Length < 20)
	        {
	            throw new EElOfficeDocumentError(733229, "Invalid Current User stream size");
	        }

	        try
	        {
	            SetLength(ref Buffer, 8);
	            if (Encrypt)
	            {
	                SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref Buffer, 0, 0xF3D1C4DF);
	            }
	            else
	            {
	                SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref Buffer, 0, 0xE391C05F);
	            }
	            SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref Buffer, 4, FPPTNewOffsetToCurrentEdit);
	            Stream.Position = 12;
	            Stream.Write(Buffer, 0, Buffer.Length);
	        }
	        finally
	        {
	            ReleaseArray(ref Buffer);
	        }
	    }

	    /// <summary>
	    /// Determines whether this document is encryptable
	    /// </summary>

	    bool GetEncryptable()
	    {
	        // A document that is already encrypted, or that has any signature handler, even an
	        // invalid or unsupported one, is not encryptable.
	        return !FEncrypted && !IsSigned;
	    }

	    /// <summary>
	    /// Determines whether this document is signed
	    /// </summary>

	    bool GetIsSigned()
	    {
	        // Counts every handler in the list, including the invalid and unsupported ones made
	        // while loading.
	        return SignatureHandlerCount > 0;
	    }

	    /// <summary>
	    /// Determines whether this document is signable
	    /// </summary>

	    bool GetSignable()
	    {
	        // Refuses non-binary formats and shared workbooks, matching the checks that
	        // AddSignature applies.
	        return (FDocumentFormat == TSBOfficeDocumentFormat.Binary) &&
	            ((FDocumentType != TSBOfficeBinaryDocumentType.Spreadsheet) || (!__Global.IsSharedWorkbook(FStorage)));
	    }

	    int GetSignatureHandlerCount()
	    {
	        return FSignatureHandlers.Count;
	    }

	    void SetEncryptionHandler(TElOfficeCustomEncryptionHandler Value)
	    {
	        // Once the file is encrypted, its handler came from the file and cannot be swapped.
	        // Ownership is set separately through OwnEncryptionHandler.
	        if (FEncrypted)
	        {
	            throw new EElOfficeDocumentError(733203, "Cannot change encryption handler");
	        }
	        FEncryptionHandler = Value;
	    }

	    TElOfficeBinaryCustomSignatureHandler GetSignatureHandler(int Index)
	    {
	        TElOfficeBinaryCustomSignatureHandler ret = null;

	        // Check loop indexer bounds:
	        if ((Index >= 0) && (Index < FSignatureHandlers.Count))
	        {
	            ret = FSignatureHandlers[Index] as TElOfficeBinaryCustomSignatureHandler;
	        }
	        else
	        {
	            throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
	        }

	        return ret;
	    }

	    public TElOfficeBinaryDocument()
	    {
	        // The containers are allocated once; Close empties them and Destroy frees them.
	        FStorage = new TElCompoundFileStorage();
	        FDataSpaceMap = new TElOfficeDataSpaceMap();
	        FDataSpaceDefinition = new TElOfficeDataSpaceDefinition();

	        FSignatureHandlers = new ArrayList();
	        FOwnSignatureHandlers = new ArrayList();
	        FIntermediateCertificatesStorage = new TElMemoryCertStorage(null);

	        FOwnEncryptionHandler = false;

	        FDocumentFormat = TSBOfficeDocumentFormat.Unknown;
	        FDocumentType = TSBOfficeBinaryDocumentType.Unknown;
	    }

	    public override void Destroy()
	    {
	        // Close runs first so that a pending _signatures rebuild is written and owned handlers
	        // are freed before the lists themselves are freed.
	        Close();
	        FreeAndNil(ref FSignatureHandlers);
	        FreeAndNil(ref FOwnSignatureHandlers);
	        FreeAndNil(ref FIntermediateCertificatesStorage);
	        FreeAndNil(ref FDataSpaceMap);
	        FreeAndNil(ref FDataSpaceDefinition);
	        FreeAndNil(ref FStorage);

	        base.Destroy();
	    }

	    public void Open(System.IO.Stream Stream)
	    {
	        Open(Stream, false, false);
	    }

	    public void Open(System.IO.Stream Stream, bool OwnStream)
	    {
	        Open(Stream, OwnStream, false);
	    }

	    public void Open(System.IO.Stream Stream, bool OwnStream, bool ReadOnly)
	    {
	        // Releases the previous document, including writing any pending signature stream into
	        // it.
	        Close();

	        FStorage.Open(Stream, OwnStream, ReadOnly);
	        // Binary is the default, and ExtractDocumentInfo switches it to OpenXML when the
	        // container holds an encrypted package.
	        FDocumentFormat = TSBOfficeDocumentFormat.Binary;

	        ExtractDocumentInfo();
	    }

	    public void Close()
	    {
	        // Pending signature changes are saved before any handler is freed, because the rebuild
	        // reads the handlers.
	        if (FUpdateSignatureStream)
	        {
	            UpdateSignatureStream();
	        }

	        // Each owned handler is freed once. Handlers that were not owned are only removed from
	        // FSignatureHandlers.
	        for (int Index = 0; Index <= FOwnSignatureHandlers.Count - 1; Index++)
	        {
	            (FOwnSignatureHandlers[Index] as TElOfficeBinaryCustomSignatureHandler).Free();
	            FOwnSignatureHandlers[Index] = null;
	        }

	        FOwnSignatureHandlers.Clear();
	        FSignatureHandlers.Clear();

	        FIntermediateCertificatesStorage.Clear();

	        if (FOwnEncryptionHandler)
	        {
	            FreeAndNil(ref FEncryptionHandler);
	        }
	        else
	        {
	            FEncryptionHandler = null;
	        }
	        FOwnEncryptionHandler = false;

	        FDocumentFormat = TSBOfficeDocumentFormat.Unknown;
	        FDocumentType = TSBOfficeBinaryDocumentType.Unknown;

	        FEncrypted = false;

	        // The storage is closed last, after the signature stream write above.
	        FStorage.Close();
	    }

	    public void Flush()
	    {
	        // Writes the same signature stream as Close, but the document stays open.
	        if (FUpdateSignatureStream)
	        {
	            UpdateSignatureStream();
	        }

	        FStorage.Flush();
	    }

	    public void DecryptTo(System.IO.Stream NewStream)
	    {
	        // License check; a package that is not enabled raises EElLicenseError before any
	        // document state is read.
	        SBUtils.__Global.CheckLicenseKey();
	        if (!SwSLicenseKeySet() || (SwSLicenseKeySet() && SwSPackageIncluded(21)))
	        {
	            if (1 != GetTimeLen()) __Global.TickCounter();
	        }
	        else
	            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");


	        TElCompoundFileStorage FileStorage;
	        TElCompoundFileStreamEntry Entry;
	        TElCompoundFileVirtualStream Stream;

	        if (!FEncrypted)
	        {
	            throw new EElOfficeDocumentError(733196, "Document is not encrypted");
	        }

	        // For an encrypted package, the decrypted package bytes go straight into NewStream,
	        // and no compound file is built.
	        if (FDocumentFormat == TSBOfficeDocumentFormat.OpenXML)
	        {
	            if (!(FEncryptionHandler is TElOfficeOpenXMLCustomEncryptionHandler))
	            {
	                throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
	            }

	            Entry = FStorage.RootEntry.GetStream("EncryptedPackage");
	            if (Entry == null)
	            {
	                throw new EElOfficeDocumentError(733212, "EncryptedPackage stream entry not found");
	            }

	            Stream = Entry.Stream;
	            try
	            {
	                Stream.Position = 0;
	                (FEncryptionHandler as TElOfficeOpenXMLCustomEncryptionHandler).DecryptStream(Stream, NewStream);
	            }
	            finally
	            {
	                Stream.Close();
	            }
	        }
	        else
	        {
	            if (!(FEncryptionHandler is TElOfficeBinaryCustomEncryptionHandler))
	            {
	                throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
	            }

	            // Decryption also requires the handler to report CanEncrypt for this document
	            // type.
	            if (!(FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler).CanEncrypt(FDocumentType))
	            {
	                throw new EElOfficeDocumentError(733213, "Cannot encrypt document using this encryption handler");
	            }

	            FileStorage = new TElCompoundFileStorage();
	            try
	            {
	                FileStorage.CreateNew(NewStream, 3);

	                // Descriptors are null here because the decrypt path of ProcessStorage never
	                // adds entries to them.
	                ProcessStorage(FStorage.RootEntry, FileStorage.RootEntry, null, "/", false);

	                // Entries kept inside the source encryption stream are restored into the new
	                // root after the main copy.
	                Entry = FStorage.RootEntry.GetStream(GetEncryptionStreamName());
	                if (Entry != null)
	                {
	                    Stream = Entry.Stream;
	                    try
	                    {
	                        DecryptEncryptionStream(Stream, FileStorage.RootEntry);
	                    }
	                    finally
	                    {
	                        Stream.Close();
	                    }
	                }
	            }
	            finally
	            {
	                FreeAndNil(ref FileStorage);
	            }
	        }
	    }

	    public void EncryptTo(System.IO.Stream NewStream)
	    {
	        SBUtils.__Global.CheckLicenseKey();
	        if (!SwSLicenseKeySet() || (SwSLicenseKeySet() && SwSPackageIncluded(21)))
	        {
	            if (1 != GetTimeLen()) __Global.TickCounter();
	        }
	        else
	            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");


	        // Encryption is refused for encrypted, signed or package-wrapped documents and for
	        // handlers that cannot encrypt this type. A handler must have been assigned through
	        // EncryptionHandler first.
	        if (IsEncrypted)
	        {
	            throw new EElOfficeDocumentError(733215, "Cannot encrypt encrypted document");
	        }
	        if (SignatureHandlerCount > 0)
	        {
	            throw new EElOfficeDocumentError(733216, "Cannot encrypt signed document");
	        }
	        if (FDocumentFormat != TSBOfficeDocumentFormat.Binary)
	        {
	            throw new EElOfficeDocumentError(733199, "Invalid document format");
	        }
	        if (!(FEncryptionHandler is TElOfficeBinaryCustomEncryptionHandler))
	        {
	            throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
	        }
	        if (!(FEncryptionHandler as TElOfficeBinaryCustomEncryptionHandler).CanEncrypt(FDocumentType))
	        {
	            throw new EElOfficeDocumentError(733213, "Cannot encrypt document using this encryption handler");
	        }

	        TElCompoundFileStorage FileStorage = new TElCompoundFileStorage();
	        try
	        {
	            FileStorage.CreateNew(NewStream, 3);

	            ArrayList EncDescriptors = new ArrayList();
	            try
	            {
	                // Entries meant for the encryption stream are appended during the walk, and
	                // their descriptors are collected in EncDescriptors.
	                ProcessStorage(FStorage.RootEntry, FileStorage.RootEntry, EncDescriptors, "/", true);

	                // The stream exists only if some entry was packed into it, and its table is
	                // then written.
	                var Entry = FileStorage.RootEntry.GetStream(GetEncryptionStreamName());
	                if (Entry != null)
	                {
	                    var EncStream = Entry.Stream;
	                    try
	                    {
	                        FinalizeEncryptionStream(EncStream, EncDescriptors);
	                    }
	                    finally
	                    {
	                        EncStream.Close();
	                    }
	                }
	            }
	            finally
	            {
	                // Descriptors are freed here whether or not the final step succeeded.
	                for (int Index = 0; Index <= EncDescriptors.Count - 1; Index++)
	                {
	                    (EncDescriptors[Index] as TElOfficeEncryptedStreamDescriptor).Free();
	                    EncDescriptors[Index] = null;
	                }
	                FreeAndNil(ref EncDescriptors);
	            }
	        }
	        finally
	        {
	            FreeAndNil(ref FileStorage);
	        }
	    }

	    /// <summary>
	    /// Adds a signature/timestamp handler to document
	    /// </summary>
	    /// <param name="Handler">Signature/timestamp handler</param>
	    /// <returns>The handler index</returns>

	    public int AddSignature(TElOfficeBinaryCustomSignatureHandler Handler)
	    {
	        return AddSignature(Handler, false);
	    }

	    /// <summary>
	    /// Adds a signature/timestamp handler, specifying whether the document should free it on/destroy
	    /// </summary>
	    /// <param name="Handler">Signature/timestamp handler</param>
	    /// <param name="OwnHandler">Whether the document will destroy the handler on/destroy</param>
	    /// <returns>The handler index</returns>

	    public int AddSignature(TElOfficeBinaryCustomSignatureHandler Handler, bool OwnHandler)
	    {
	        SBUtils.__Global.CheckLicenseKey();
	        if (!SwSLicenseKeySet() || (SwSLicenseKeySet() && SwSPackageIncluded(21)))
	        {
	            if (1 != GetTimeLen()) __Global.TickCounter();
	        }
	        else
	            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");


	        int Result;

	        if (FDocumentFormat != TSBOfficeDocumentFormat.Binary)
	        {
	            throw new EElOfficeDocumentError(733197, "Operation is not supported for this document format");
	        }
	        if ((FDocumentType == TSBOfficeBinaryDocumentType.Spreadsheet) && __Global.IsSharedWorkbook(FStorage))
	        {
	            throw new EElOfficeDocumentError(733208, "Cannot sign shared workbook");
	        }
	        // Reset clears the handler's earlier state before it is tied to this document's
	        // storage and certificate store.
	        Handler.Reset();
	        Handler.FStorage = this.Storage;

	        Handler.FIntermediateCertificatesStorage = FIntermediateCertificatesStorage;
	        // Only handlers of the binary signature type are written to _signatures, so only they
	        // mark the stream for a rebuild.
	        if (Handler.IsSignatureTypeSupported("urn:schemas-mivazo-com:signatures",
	            TSBOfficeDocumentFormat.Binary))
	        {
	            FUpdateSignatureStream = true;
	        }
	        // The returned index is the handler's position in the list, valid for the indexer and
	        // RemoveSignature until an earlier handler is removed.
	        Result = FSignatureHandlers.Add(Handler);
	        if (OwnHandler)
	        {
	            FOwnSignatureHandlers.Add(Handler);
	        }
	        return Result;
	    }

	    /// <summary>
	    /// Removes signature/timestamp handler, specified by its index
	    /// </summary>
	    /// <param name="Index">The handler index</param>

	    public void RemoveSignature(int Index)
	    {
	        SBUtils.__Global.CheckLicenseKey();
	        if (!SwSLicenseKeySet() || (SwSLicenseKeySet() && SwSPackageIncluded(21)))
	        {
	            if (1 != GetTimeLen()) __Global.TickCounter();
	        }
	        else
	            throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
	        int FOwnIndex;
	        // Goes through the indexer, so an out-of-range index throws before anything is
	        // removed.
	        var Handler = this[Index];

	        FSignatureHandlers.RemoveAt(Index);

	        // Handlers loaded from _signatures share one stream entry. If another remaining
	        // handler uses an entry of the same name, Delete becomes true, and the stream is kept
	        // and marked for a rebuild without this handler; otherwise the stream is deleted from
	        // its parent.
	        if (Handler.SignatureStreamEntry != null)
	        {
	            var Delete = false;

	            for (int HIndex = 0; HIndex <= FSignatureHandlers.Count - 1; HIndex++)
	            {
	                if (FSignatureHandlers[HIndex] is TElOfficeBinaryCustomSignatureHandler)
	                {
	                    var OwnHandler = FSignatureHandlers[HIndex] as TElOfficeBinaryCustomSignatureHandler;

	                    if ((OwnHandler.SignatureStreamEntry != null) && (OwnHandler.SignatureStreamEntry.Name == Handler.SignatureStreamEntry.Name))
	                    {
	                        Delete = true;
	                        break;
	                    }
	                }
	            }

	            if (!Delete)
	            {
	                Handler.SignatureStreamEntry.Parent.DeleteStream(Handler.SignatureStreamEntry.Name);
	            }
	            else
	            {
	                FUpdateSignatureStream = true;
	            }

	            Handler.Reset();
	        }

	        // The handler is freed only if the document owns it; a handler owned by the caller is
	        // just detached.
	        FOwnIndex = FOwnSignatureHandlers.IndexOf(Handler);
	        if (FOwnIndex >= 0)
	        {
	            FOwnSignatureHandlers.RemoveAt(FOwnIndex);
	            FreeAndNil(ref Handler);
	        }
	    }

	    public void CompleteAsyncSign(TElOfficeBinaryCustomSignatureHandler Handler, TElDCAsyncState State)
	    {
	        // Marks _signatures for a rebuild before delegating, so the finished signature is
	        // written on the next Flush or Close.
	        if (FDocumentFormat != TSBOfficeDocumentFormat.Binary)
	        {
	            throw new EElOfficeDocumentError(733197, "Operation is not supported for this document format");
	        }

	        if (Handler.IsSignatureTypeSupported("urn:schemas-mivazo-com:signatures",
	            TSBOfficeDocumentFormat.Binary))
	        {
	            FUpdateSignatureStream = true;
	        }

	        Handler.CompleteAsyncSign(State);
	    }

	    #region Indexer support for SignatureHandlers

	    /// <summary>
	    /// Determines whether this document is encryptable
	    /// </summary>

	    public bool Encryptable
	    {
	        get
	        {
	            return GetEncryptable();
	        }
	    }

	    /// <summary>
	    /// Determines whether this document is signable
	    /// </summary>

	    public bool Signable
	    {
	        get
	        {
	            return GetSignable();
	        }
	    }

	    /// <summary>
	    /// Determines whether this document is encrypted
	    /// </summary>

	    public bool IsEncrypted
	    {
	        get
	        {
	            return FEncrypted;
	        }
	    }

	    /// <summary>
	    /// Determines whether this document is signed
	    /// </summary>

	    public bool IsSigned
	    {
	        get
	        {
	            return GetIsSigned();
	        }
	    }

	    public TSBOfficeDocumentFormat DocumentFormat
	    {
	        get
	        {
	            return FDocumentFormat;
	        }
	    }

	    public TSBOfficeBinaryDocumentType DocumentType
	    {
	        get
	        {
	            return FDocumentType;
	        }
	    }

	    public TElOfficeCustomEncryptionHandler EncryptionHandler
	    {
	        get
	        {
	            return FEncryptionHandler;
	        }
	        set
	        {
	            SetEncryptionHandler(value);
	        }
	    }

	    public bool OwnEncryptionHandler
	    {
	        get
	        {
	            // Decides whether Close frees the handler; the caller sets it after assigning a
	            // handler of its own.
	            return FOwnEncryptionHandler;
	        }
	        set
	        {
	            FOwnEncryptionHandler = value;
	        }
	    }

	    /// <summary>
	    /// The number of signature/timestamp handlers in the document
	    /// </summary>

	    public int SignatureHandlerCount
	    {
	        get
	        {
	            return GetSignatureHandlerCount();
	        }
	    }

	    /// <summary>
	    /// Indexed access to the document signature/time stamp handlers
	    /// </summary>
	    /// <param name="Index">Handler index</param>
	    /// <returns>The signature/timestamp handler</returns>
	    [System.Runtime.CompilerServices.IndexerName("SignatureHandlers")]
	    public TElOfficeBinaryCustomSignatureHandler this[int Index]
	    {
	        get
	        {
	            return GetSignatureHandler(Index);
	        }
	    }

	    #endregion

	    public TElCompoundFileStorage Storage
	    {
	        get
	        {
	            // Exposes the open container itself, the same object that AddSignature gives to
	            // each handler.
	            return FStorage;
	        }
	    }

	    #region TypeAlias

	    /// <summary>
	    /// Where the FilePass record started in the encrypted source before it was dropped. Only
	    /// stored offsets greater than this value are shifted.
	    /// </summary>
	    private struct DecryptFilePassInfo
	    {
	        public int FilePassOfs;
	    }

	    /// <summary>
	    /// Where the inserted FilePass record starts in the encrypted output. Only source offsets
	    /// greater than this value are shifted.
	    /// </summary>
	    private struct EncryptFilePassInfo
	    {
	        public int FilePassOfs;
	    }

	    #endregion

	    #region Auxiliary types and methods

	    private static void ShiftDecryptedOffsets(ref DecryptFilePassInfo Info, System.IO.Stream Stream,
	        int Count, Int32 Shift)
	    {
	        byte[] d0 = null;

	        try
	        {
	            SetLength(ref d0, 4);

	            // Reads up to Count 4-byte values from the current position, adds Shift to each
	            // value greater than FilePassOfs and writes it back in place, stopping early on a
	            // short read. For example, FilePassOfs 20 and Shift -58 turn 500 into 442 and
	            // leave 16 unchanged.
	            while (Count > 0)
	            {
	                if (Stream.Read(d0, 0, 4) != 4)
	                    break;

	                int Offset = SBOfficeBinaryCore.__Global.BufferToInt32(d0, 0);

	                if (Offset > Info.FilePassOfs)
	                {
	                    Offset += Shift;
	                    Stream.Position -= 4;
	                    SBOfficeBinaryCore.__Global.Int32ToBuffer(ref d0, 0, Offset);
	                    Stream.Write(d0, 0, 4);
	                }
	                Count--;
	            }
	        }
	        finally
	        {
	            ReleaseArray(ref d0);
	        }
	    }

	    private static void ShiftEncryptedOffsets(ref EncryptFilePassInfo Info, System.IO.Stream Stream,
	        int Count, Int32 Shift)
	    {
	        byte[] d0 = null;

	        try
	        {
	            SetLength(ref d0, 4);

	            // Same steps as ShiftDecryptedOffsets for the encrypting side. For example,
	            // FilePassOfs 20 and Shift 58 turn a source offset of 442 into 500.
	            while (Count > 0)
	            {
	                if (Stream.Read(d0, 0, 4) != 4)
	                    break;

	                int Offset = SBOfficeBinaryCore.__Global.BufferToInt32(d0, 0);

	                if (Offset > Info.FilePassOfs)
	                {
	                    Offset += Shift;
	                    Stream.Position -= 4;
	                    SBOfficeBinaryCore.__Global.Int32ToBuffer(ref d0, 0, Offset);
	                    Stream.Write(d0, 0, 4);
	                }
	                Count--;
	            }
	        }
	        finally
	        {
	            ReleaseArray(ref d0);
	        }
	    }

	    #endregion
	}
}
