/*
 * Wraps ZIP, TAR (plain, gzip or bzip2 compressed), single-file gzip and bzip2 readers behind one
 * component. It opens an archive from a path, stream or byte array, lists the entries into files,
 * and extracts them to disk, to a caller stream or to an in-memory buffer. Open must come first:
 * it builds the reader and wires its callbacks. Extract and ExtractAll then drive the reader,
 * whose start and finish callbacks look entries up in files, resolve output paths, consult the
 * owner's hooks and route data. Close releases the reader so Open can run again.
 */
using System;
using System.IO;

/// <summary>
/// Reader component. The fields below hold settings made through public properties and also
/// per-extraction state that the reader callbacks share, so one instance handles one open archive
/// at a time.
/// </summary>
[sbx200jc("ArchiveReader", 8707, "")]
public class sbx200q : sbx200kg {
    /// <summary>
    /// Archive type codes accepted by the Open overloads and stored in archiveKind. The three TAR
    /// codes share one reader class and differ only in its CompressionMethod.
    /// </summary>
    private const int ArchiveZip = 1;
    private const int ArchiveGZip = 2;
    private const int ArchiveBZip2 = 3;
    private const int ArchiveTar = 4;
    private const int ArchiveTarGZip = 5;
    private const int ArchiveTarBZip2 = 6;

    /// <summary>
    /// Output targets chosen per file. BeforeExtractFile can change the mode through its
    /// by-reference argument, and any value other than Stream or Buffer falls to the default
    /// branch, which writes to a path.
    /// </summary>
    private const int OutputFile = 0;
    private const int OutputStream = 1;
    private const int OutputBuffer = 2;

    protected sbx200j9 beforeExtractFileHandler;
    protected sbx200ka afterExtractFileHandler;
    protected sbx200kb progressHandler;
    protected sbx200kc recipientFoundHandler;
    protected sbx200kd decryptionPasswordNeededHandler;
    protected sbx200ke signatureFoundHandler;
    /// <summary>
    /// Set only when the constructor's component is an sbx200o. Every hook call below is skipped
    /// when it is null; in that case all listed files are extracted to the computed default paths.
    /// </summary>
    protected sbx200o owner;
    protected SBArcBase.TElBaseArchive archive;
    protected int archiveKind;
    /// <summary>
    /// Holds the stream built in OpenBytes so Close can release it. Path and stream opens leave it
    /// null.
    /// </summary>
    protected Stream openedBytesStream;
    /// <summary>
    /// Temporary MemoryStream created at extraction start in Buffer mode and drained into fileData
    /// at extraction finish.
    /// </summary>
    protected Stream bufferStream;
    protected int outputMode;
    protected sbx200v files;
    protected Stream fileStream;
    /// <summary>
    /// Receives the bytes of the most recently extracted file in Buffer mode. Each buffered
    /// extraction replaces the previous content.
    /// </summary>
    protected byte[] fileData;
    protected string tempPath;
    protected bool overwriteExisting;
    /// <summary>
    /// Extraction layout set by Extract and ExtractAll and read by the start callbacks.
    /// outputDirectory is the root, baseEntryPath is a directory whose prefix is stripped, and
    /// preserveFullPaths keeps whole entry paths.
    /// </summary>
    protected string outputDirectory;
    protected string baseEntryPath;
    protected bool preserveFullPaths;
    protected string decryptionPassword;
    /// <summary>
    /// Each certificate collection has a Ref twin that the public getter returns. The Ref either
    /// points at the owned collection or is null after null was assigned.
    /// </summary>
    protected sbx200u decryptionCertificates;
    protected sbx200u decryptionCertificatesRef;
    protected sbx200u knownCertificates;
    protected sbx200u knownCertificatesRef;
    /// <summary>
    /// Results of the last signature processed by the ZIP finish callback. They are overwritten for
    /// every signature of every signed entry.
    /// </summary>
    protected sbx200w signingCertificate;
    protected string hashAlgorithm;
    protected int signatureValidationResult;

    /// <summary>
    /// Builds the reader for the given type code and subscribes this object's handlers to its
    /// events. The ZIP reader also receives the current decryptionPassword at creation. archiveKind
    /// is zeroed first and set to type only after the switch.
    /// </summary>
    protected void CreateArchive(int type) {
        archiveKind = 0;
        switch (type) {
        case ArchiveZip: {
            SBArcZip.TElZipReader zipReader = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
            archive = zipReader;
            zipReader.Password = decryptionPassword;
            zipReader.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(HandleZipExtractionStart);
            zipReader.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(HandleZipExtractionFinished);
            zipReader.OnProgress += new SBArcZip.TSBZipProgressEvent(HandleZipProgress);
            zipReader.OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(HandleZipPasswordNeeded);
            zipReader.OnPrivateKeyNeeded += new SBArcZip.TSBZipPrivateKeyNeededEvent(HandleZipPrivateKeyNeeded);
            break;
        }
        case ArchiveTar: {
            SBArcTar.TElTarReader tarReader = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
            archive = tarReader;
            // The TAR variants differ only here. cmNone, cmGZip or cmBZip2 tells the TAR reader
            // how the outer stream is compressed.
            tarReader.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
            tarReader.OnExtractionStart += new SBArcTar.TSBTarExtractionStartEvent(HandleTarExtractionStart);
            tarReader.OnExtractionFinished += new SBArcTar.TSBTarExtractionFinishedEvent(HandleTarExtractionFinished);
            tarReader.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
            break;
        }
        case ArchiveTarGZip: {
            SBArcTar.TElTarReader tarReader = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
            archive = tarReader;
            tarReader.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
            tarReader.OnExtractionStart += new SBArcTar.TSBTarExtractionStartEvent(HandleTarExtractionStart);
            tarReader.OnExtractionFinished += new SBArcTar.TSBTarExtractionFinishedEvent(HandleTarExtractionFinished);
            tarReader.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
            break;
        }
        case ArchiveTarBZip2: {
            SBArcTar.TElTarReader tarReader = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
            archive = tarReader;
            tarReader.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
            tarReader.OnExtractionStart += new SBArcTar.TSBTarExtractionStartEvent(HandleTarExtractionStart);
            tarReader.OnExtractionFinished += new SBArcTar.TSBTarExtractionFinishedEvent(HandleTarExtractionFinished);
            tarReader.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
            break;
        }
        // The single-stream gzip and bzip2 readers get only a progress handler. Output routing for
        // them happens in ExtractGZipFile and ExtractBZip2File rather than in callbacks.
        case ArchiveGZip: {
            SBArcGZip.TElGZipReader gzipReader = new SBArcGZip.TElGZipReader((SBBaseClasses.TSBComponentBase)null);
            archive = gzipReader;
            gzipReader.OnProgress += new SBArcGZip.TSBGZipProgressEvent(HandleGZipProgress);
            break;
        }
        case ArchiveBZip2: {
            SBArcBZip2.TElBZip2Reader bzip2Reader = new SBArcBZip2.TElBZip2Reader((SBBaseClasses.TSBComponentBase)null);
            archive = bzip2Reader;
            bzip2Reader.OnProgress += new SBArcBZip2.TSBBzip2ProgressEvent(HandleBZip2Progress);
            break;
        }
        default:
            // Any code outside 1 to 6 reaches sbx200jo.b with this code and message, and no reader
            // is created on this path.
            sbx200jo.b(40894467, "Unsupported archive type");
            break;
        }
        archiveKind = type;
        // akq is true only while Clear runs. The finally block restores false even if Clear
        // throws.
        files.akq = true;
        try {
            files.Clear();
        } finally {
            files.akq = false;
        }
    }
    /// <summary>
    /// Tests whether path resolves under directory by comparing absolute paths with a prefix match.
    /// An empty or null directory means the current directory. Both inputs go through
    /// Path.GetFullPath, so '..' segments are resolved first: with directory out, the path out/../x
    /// resolves beside out and yields false.
    /// </summary>
    private static bool IsInsideDirectory(string directory, string path) {
        string basePath = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
        // A trailing separator is appended so the prefix test covers whole components. For
        // /data/out the base becomes /data/out/, so /data/outside/a does not match even though its
        // text starts with /data/out.
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
            basePath += Path.DirectorySeparatorChar;
        }
        string fullPath = Path.GetFullPath(path);
        // The ordinal comparison is case-sensitive, so two spellings that differ only in letter
        // case count as different locations.
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }
    /// <summary>
    /// Walks a ZIP directory entry and adds one sbx200hq per child to files. It descends into each
    /// child directory right after adding that directory, so files ends up in depth-first order
    /// with each directory listed before its contents. The BeforeExtractFile skip flag later starts
    /// false only for Action 4, which every listed item receives here.
    /// </summary>
    protected void ListZipEntries(SBArcZip.TElZipArchiveDirectoryEntry directory) {
        int count = directory.EntriesCount;
        for (int index = 0; index < count; index++) {
            sbx200hq file = new sbx200hq();
            try {
                file.a(directory[index]);
                file.Action = 4;
                file.ebw = true;
                files.Add(file);
            } finally {
                // The local reference goes to sbx200jo.a in finally, whether or not Add succeeded.
                object disposed = file;
                sbx200jo.a(ref disposed);
            }
            if (directory[index].IsDirectory) {
                ListZipEntries(directory[index]);
            }
        }
    }
    /// <summary>
    /// TAR counterpart of ListZipEntries, with the same order and field settings.
    /// </summary>
    protected void ListTarEntries(SBArcTar.TElTarArchiveDirectoryEntry directory) {
        int count = directory.EntriesCount;
        for (int index = 0; index < count; index++) {
            sbx200hq file = new sbx200hq();
            try {
                file.a(directory[index]);
                file.Action = 4;
                file.ebw = true;
                files.Add(file);
            } finally {
                object disposed = file;
                sbx200jo.a(ref disposed);
            }
            if (directory[index].IsDirectory) {
                ListTarEntries(directory[index]);
            }
        }
    }
    /// <summary>
    /// A gzip stream holds one file, so files gets a single item built from the reader's header
    /// attributes. When Attributes is null, the error path with the invalid-archive message is
    /// taken and nothing is added.
    /// </summary>
    protected void ListGZipFile(SBArcGZip.TElGZipReader reader) {
        if (reader.Attributes != null) {
            sbx200hq file = new sbx200hq();
            try {
                file.a(reader.Attributes);
                file.Action = 4;
                file.ebw = true;
                files.Add(file);
            } finally {
                object disposed = file;
                sbx200jo.a(ref disposed);
            }
        } else {
            sbx200jo.b(40894477, "Invalid archive");
        }
    }
    /// <summary>
    /// Lists the single bzip2 payload, named by the last component of archivePath. The stream and
    /// byte Open overloads pass an empty path here.
    /// </summary>
    protected void ListBZip2File(SBArcBZip2.TElBZip2Reader reader, string archivePath) {
        sbx200hq file = new sbx200hq();
        try {
            file.a(reader, SBStrUtils.__Global.PathLastComponent(archivePath));
            file.Action = 4;
            file.ebw = true;
            files.Add(file);
        } finally {
            object disposed = file;
            sbx200jo.a(ref disposed);
        }
    }
    /// <summary>
    /// Extracts the single gzip payload for file. A non-empty LocalPath on the item overrides
    /// defaultPath. The owner's BeforeExtractFile may then change the mode, the path and the skip
    /// decision, after which the reader writes to the caller stream, a temporary buffer or a file.
    /// </summary>
    protected void ExtractGZipFile(sbx200hq file, string defaultPath) {
        string outputPath;
        if (SBStrUtils.__Global.StringIsEmpty(file.LocalPath)) {
            outputPath = defaultPath;
        } else {
            outputPath = file.LocalPath;
        }
        bool extract;
        if (owner != null) {
            bool[] skipFlag;
            // The skip flag starts false only for Action 4. The owner may flip it, and extraction
            // proceeds only if it ends false.
            if (file.Action == 4) {
                skipFlag = sbx200jo.b(false);
            } else {
                skipFlag = sbx200jo.b(true);
            }
            // Mode and path travel as one-element arrays so the owner can replace them. The
            // returned mode is kept in outputMode, which also feeds AfterExtractFile.
            int[] modeRef = sbx200jo.c(file.DataSource);
            string[] pathRef = sbx200jo.p(outputPath);
            owner.FireBeforeExtractFile(file.Path, file.Size, modeRef, pathRef, skipFlag);
            outputMode = sbx200jo.a(modeRef);
            outputPath = sbx200jo.a(pathRef);
            extract = !sbx200jo.a(skipFlag);
        } else {
            // Without an owner, outputMode keeps the value left by the previous extraction, or the
            // constructor's OutputFile.
            extract = true;
        }
        if (extract) {
            SBArcGZip.TElGZipReader gzipReader = archive as SBArcGZip.TElGZipReader;
            switch (outputMode) {
            case OutputStream:
                if (fileStream == null) {
                    // Stream mode needs FileStream to be set beforehand. When it is null, this
                    // error path is taken before Extract is called.
                    sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
                }
                gzipReader.Extract(fileStream);
                break;
            case OutputBuffer: {
                // Buffer mode extracts into a temporary MemoryStream, copies the result into
                // fileData and releases the stream in finally.
                Stream buffer = new MemoryStream();
                try {
                    gzipReader.Extract(buffer);
                    fileData = SBStreams.__Global.StreamReadAll(buffer);
                } finally {
                    object disposed = buffer;
                    sbx200jo.a(ref disposed);
                }
                break;
            }
            default:
                // File mode splits outputPath into directory and file name because the gzip reader
                // takes them separately: out/data.txt becomes directory out and name data.txt.
                gzipReader.Extract(SBStrUtils.__Global.PathCutLastComponent(outputPath), SBStrUtils.__Global.PathLastComponent(outputPath));
                break;
            }
            // AfterExtractFile fires only when the file was not skipped.
            if (owner != null) {
                owner.FireAfterExtractFile(file.Path, file.Size, outputMode);
            }
        }
    }
    /// <summary>
    /// Same sequence as ExtractGZipFile for a bzip2 payload. In File mode the bzip2 reader takes
    /// the whole output path rather than a directory and a name.
    /// </summary>
    protected void ExtractBZip2File(sbx200hq file, string defaultPath) {
        string outputPath;
        if (SBStrUtils.__Global.StringIsEmpty(file.LocalPath)) {
            outputPath = defaultPath;
        } else {
            outputPath = file.LocalPath;
        }
        bool extract;
        if (owner != null) {
            bool[] skipFlag;
            if (file.Action == 4) {
                skipFlag = sbx200jo.b(false);
            } else {
                skipFlag = sbx200jo.b(true);
            }
            int[] modeRef = sbx200jo.c(file.DataSource);
            string[] pathRef = sbx200jo.p(outputPath);
            owner.FireBeforeExtractFile(file.Path, file.Size, modeRef, pathRef, skipFlag);
            outputMode = sbx200jo.a(modeRef);
            outputPath = sbx200jo.a(pathRef);
            extract = !sbx200jo.a(skipFlag);
        } else {
            extract = true;
        }
        if (extract) {
            SBArcBZip2.TElBZip2Reader bzip2Reader = archive as SBArcBZip2.TElBZip2Reader;
            switch (outputMode) {
            case OutputStream:
                if (fileStream == null) {
                    sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
                }
                bzip2Reader.Extract(fileStream);
                break;
            case OutputBuffer: {
                Stream buffer = new MemoryStream();
                try {
                    bzip2Reader.Extract(buffer);
                    fileData = SBStreams.__Global.StreamReadAll(buffer);
                } finally {
                    object disposed = buffer;
                    sbx200jo.a(ref disposed);
                }
                break;
            }
            default:
                bzip2Reader.Extract(outputPath);
                break;
            }
            if (owner != null) {
                owner.FireAfterExtractFile(file.Path, file.Size, outputMode);
            }
        }
    }
    /// <summary>
    /// Called by the ZIP reader before each entry to decide whether and where to extract it.
    /// Directories always return with extract true. A file entry is extracted only if an item with
    /// the same path is in files. Its target is then the item's LocalPath if set; otherwise a path
    /// is built from the layout fields and rejected if it resolves outside outputDirectory.
    /// </summary>
    protected void HandleZipExtractionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract) {
        extract = true;
        if (entry.IsDirectory) {
            return;
        }
        sbx200hq file = null;
        int count = files.Count;
        for (int index = 0; index < count; index++) {
            // Linear search where the first match wins, so with duplicate paths in files the
            // earlier item supplies the settings.
            if (SBStrUtils.__Global.StringEquals(files.a(index).Path, entry.Path, true)) {
                file = files.a(index);
                break;
            }
        }
        if (file == null) {
            extract = false;
            return;
        }
        string outputPath;
        if (SBStrUtils.__Global.StringIsEmpty(file.LocalPath)) {
            // Three layouts are possible: the full entry path under outputDirectory; only the file
            // name when no base entry is set; or the entry path with the base directory's prefix
            // removed.
            if (preserveFullPaths) {
                outputPath = SBStrUtils.__Global.PathConcatenate(outputDirectory, entry.Path);
            } else if (SBStrUtils.__Global.StringIsEmpty(baseEntryPath)) {
                outputPath = SBStrUtils.__Global.PathConcatenate(outputDirectory, SBStrUtils.__Global.ZipPathLastComponent(entry.Path));
            } else {
                // The prefix is baseEntryPath with its last component cut, and that many leading
                // characters are removed from entry.Path; a null cut result removes nothing. For
                // example, a 5-character prefix turns a 14-character entry path into its last 9
                // characters, which are then joined to outputDirectory.
                string basePath = SBStrUtils.__Global.ZipPathCutLastComponent(baseEntryPath);
                int baseLength;
                if (basePath != null) {
                    baseLength = basePath.Length;
                } else {
                    baseLength = 0;
                }
                outputPath = SBStrUtils.__Global.PathConcatenate(outputDirectory, SBStrUtils.__Global.StringRemove(entry.Path, 0, baseLength));
            }
            // The containment test applies to paths built from entry names. The LocalPath branch
            // and any path returned by the owner are used as given.
            if (!IsInsideDirectory(outputDirectory, outputPath)) {
                extract = false;
                return;
            }
        } else {
            outputPath = file.LocalPath;
        }
        if (owner != null) {
            bool[] skipFlag;
            if (file.Action == 4) {
                skipFlag = sbx200jo.b(false);
            } else {
                skipFlag = sbx200jo.b(true);
            }
            int[] modeRef = sbx200jo.c(file.DataSource);
            string[] pathRef = sbx200jo.p(outputPath);
            // The owner sees the computed path and may replace it, switch the output mode or skip
            // the entry. extract takes the final skip value.
            owner.FireBeforeExtractFile(file.Path, file.Size, modeRef, pathRef, skipFlag);
            outputMode = sbx200jo.a(modeRef);
            outputPath = sbx200jo.a(pathRef);
            extract = !sbx200jo.a(skipFlag);
        }
        if (extract) {
            // In File mode an existing target is deleted when overwriteExisting is set; otherwise
            // the entry is skipped. The parent directory is then created if it is missing.
            if (outputMode == OutputFile) {
                if (File.Exists(outputPath)) {
                    if (overwriteExisting) {
                        File.Delete(outputPath);
                    } else {
                        extract = false;
                        return;
                    }
                }
                SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystem = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
                try {
                    if (!fileSystem.DirectoryExists(SBStrUtils.__Global.PathCutLastComponent(outputPath))) {
                        fileSystem.DirectoryMake(SBStrUtils.__Global.PathCutLastComponent(outputPath));
                    }
                } finally {
                    object disposed = fileSystem;
                    sbx200jo.a(ref disposed);
                }
            }
            // Clearing both targets first ensures no path or stream left from a previous entry is
            // reused. The switch then sets exactly one of them.
            entry.ExtractionPath = "";
            entry.ExtractionStream = null;
            switch (outputMode) {
            case OutputStream:
                if (fileStream == null) {
                    sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
                }
                entry.ExtractionStream = fileStream;
                break;
            case OutputBuffer:
                // A fresh buffer is made per entry and HandleZipExtractionFinished drains and
                // releases it, so start and finish calls must pair up for each entry.
                bufferStream = new MemoryStream();
                entry.ExtractionStream = bufferStream;
                break;
            default:
                entry.ExtractionPath = outputPath;
                break;
            }
        }
    }
    /// <summary>
    /// Runs after the ZIP reader has processed an entry. It moves buffered data into fileData,
    /// validates any signatures, then reports AfterExtractFile using outputMode as the matching
    /// start call left it.
    /// </summary>
    protected void HandleZipExtractionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry) {
        if (entry.IsDirectory) {
            return;
        }
        object disposed;
        // bufferStream is non-null only after a Buffer-mode start. Nulling it afterwards stops a
        // later File or Stream entry from overwriting fileData with stale data.
        if (bufferStream != null) {
            fileData = SBStreams.__Global.StreamReadAll(bufferStream);
            disposed = bufferStream;
            sbx200jo.a(ref disposed);
            bufferStream = null;
        }
        if (entry.Signed) {
            SBArcZip.TElZipReader zipReader = archive as SBArcZip.TElZipReader;
            int signatureCount = entry.SignatureCount;
            // Each signature resets the result to 1 and drops the previous signing certificate, so
            // after the loop the public properties describe the last signature only.
            for (int index = 0; index < signatureCount; index++) {
                signatureValidationResult = 1;
                disposed = signingCertificate;
                sbx200jo.a(ref disposed);
                signingCertificate = (sbx200w)disposed;
                SBArcZip.TElZipStrongEncryptionSignatureInfo signature = entry.get_Signatures(index);
                hashAlgorithm = sbx200kj.d((int)signature.HashAlgorithm);
                bool validate = true;
                if (owner != null) {
                    // Validation defaults to on. The owner receives the issuer DN, the serial
                    // number and whether a signing certificate is present, and it can clear the
                    // first flag to skip validation, which leaves the result at 1.
                    bool[] validateFlag = sbx200jo.b(true);
                    bool[] secondFlag = sbx200jo.b(true);
                    owner.FireSignatureFound(signature.Issuer.SaveToDNString(), signature.SerialNumber, sbx200jo.h(), signature.SigningCertificate != null, validateFlag, secondFlag);
                    validate = sbx200jo.a(validateFlag);
                }
                sbx200kk.a(knownCertificates, zipReader.SigningCertificates, true);
                if (validate) {
                    try {
                        // Outcome codes: 0 when ValidateSignature returns true, 2 when it returns
                        // false, and 4 when it throws. The exception is absorbed, so later
                        // signatures and AfterExtractFile still run.
                        if (zipReader.ValidateSignature(entry, index)) {
                            signatureValidationResult = 0;
                        } else {
                            signatureValidationResult = 2;
                        }
                        // The signer's certificate is cloned into the native certificate of a new
                        // sbx200w, which SigningCertificate then exposes.
                        if (signature.SigningCertificate != null) {
                            signingCertificate = new sbx200w();
                            signature.SigningCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, false);
                        }
                    } catch (Exception) {
                        signatureValidationResult = 4;
                    }
                }
            }
        }
        if (owner != null) {
            // The size comes from the first files item whose path matches the entry. If none
            // matches, AfterExtractFile is not fired.
            int count = files.Count;
            for (int index = 0; index < count; index++) {
                if (SBStrUtils.__Global.StringEquals(files.a(index).Path, entry.Path, true)) {
                    owner.FireAfterExtractFile(entry.Path, files.a(index).Size, outputMode);
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Forwards reader progress to the owner. The cancel value is passed in and read back, so the
    /// owner can stop the extraction.
    /// </summary>
    protected void HandleZipProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel) {
        if (owner != null) {
            bool[] cancelFlag = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
            cancel = sbx200jo.a(cancelFlag);
        }
    }
    /// <summary>
    /// Asks the owner for a password for the entry; the path is empty when the sender passes
    /// something other than a directory entry. The password is read from decryptionPassword after
    /// the event, so a handler supplies it through DecryptionPassword. The returned flag is the
    /// negation of the flag the owner leaves. Without an owner, both ref arguments stay as
    /// received.
    /// </summary>
    protected void HandleZipPasswordNeeded(object sender, object entry, ref string password, ref bool passwordFlag) {
        if (owner != null) {
            string entryPath;
            if (entry is SBArcZip.TElZipArchiveDirectoryEntry) {
                entryPath = (entry as SBArcZip.TElZipArchiveDirectoryEntry).Path;
            } else {
                entryPath = "";
            }
            bool[] flag = sbx200jo.b(passwordFlag);
            owner.FireDecryptionPasswordNeeded(entryPath, flag);
            password = decryptionPassword;
            passwordFlag = !sbx200jo.a(flag);
        }
    }
    /// <summary>
    /// For each recipient id in order, reports to the owner whether any decryption certificate's
    /// ZIP identifier matches it. It then clones the first matching certificate into the supplied
    /// certificate and returns, so recipients after the first match are never reported. Because the
    /// search repeats after the event, certificates the handler adds are found. With no match at
    /// all, the certificate is left untouched.
    /// </summary>
    protected void HandleZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList recipientIds, SBX509.TElX509Certificate certificate) {
        if (owner != null) {
            int recipientCount = recipientIds.Count;
            for (int recipient = 0; recipient < recipientCount; recipient++) {
                bool certificateFound = false;
                int certificateCount = decryptionCertificates.Count;
                for (int index = 0; index < certificateCount; index++) {
                    if (SBUtils.__Global.CompareMem(decryptionCertificates.a(index).NativeCertificate.GetZIPCertIdentifier(), recipientIds[recipient])) {
                        certificateFound = true;
                        break;
                    }
                }
                owner.FireRecipientFound(recipientIds[recipient], certificateFound);
                certificateCount = decryptionCertificates.Count;
                for (int index = 0; index < certificateCount; index++) {
                    if (SBUtils.__Global.CompareMem(decryptionCertificates.a(index).NativeCertificate.GetZIPCertIdentifier(), recipientIds[recipient])) {
                        decryptionCertificates.a(index).NativeCertificate.Clone(certificate, true);
                        return;
                    }
                }
            }
        }
    }
    /// <summary>
    /// TAR counterpart of HandleZipExtractionStart, with the same lookup, layout, containment check
    /// and owner hook.
    /// </summary>
    protected void HandleTarExtractionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool extract) {
        extract = true;
        if (entry.IsDirectory) {
            return;
        }
        sbx200hq file = null;
        int count = files.Count;
        for (int index = 0; index < count; index++) {
            if (SBStrUtils.__Global.StringEquals(files.a(index).Path, entry.Path, true)) {
                file = files.a(index);
                break;
            }
        }
        if (file == null) {
            extract = false;
            return;
        }
        string outputPath;
        if (SBStrUtils.__Global.StringIsEmpty(file.LocalPath)) {
            if (preserveFullPaths) {
                outputPath = SBStrUtils.__Global.PathConcatenate(outputDirectory, entry.Path);
            } else if (SBStrUtils.__Global.StringIsEmpty(baseEntryPath)) {
                outputPath = SBStrUtils.__Global.PathConcatenate(outputDirectory, SBStrUtils.__Global.ZipPathLastComponent(entry.Path));
            } else {
                string basePath = SBStrUtils.__Global.ZipPathCutLastComponent(baseEntryPath);
                int baseLength;
                if (basePath != null) {
                    baseLength = basePath.Length;
                } else {
                    baseLength = 0;
                }
                outputPath = SBStrUtils.__Global.PathConcatenate(outputDirectory, SBStrUtils.__Global.StringRemove(entry.Path, 0, baseLength));
            }
            if (!IsInsideDirectory(outputDirectory, outputPath)) {
                extract = false;
                return;
            }
        } else {
            outputPath = file.LocalPath;
        }
        if (owner != null) {
            bool[] skipFlag;
            if (file.Action == 4) {
                skipFlag = sbx200jo.b(false);
            } else {
                skipFlag = sbx200jo.b(true);
            }
            int[] modeRef = sbx200jo.c(file.DataSource);
            string[] pathRef = sbx200jo.p(outputPath);
            owner.FireBeforeExtractFile(file.Path, file.Size, modeRef, pathRef, skipFlag);
            outputMode = sbx200jo.a(modeRef);
            outputPath = sbx200jo.a(pathRef);
            extract = !sbx200jo.a(skipFlag);
        }
        if (extract) {
            if (outputMode == OutputFile) {
                // When overwriteExisting is true, an existing file is not deleted before
                // extraction. When it is false, the entry is skipped.
                if (File.Exists(outputPath) && !overwriteExisting) {
                    extract = false;
                    return;
                }
                SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystem = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
                try {
                    if (!fileSystem.DirectoryExists(SBStrUtils.__Global.PathCutLastComponent(outputPath))) {
                        fileSystem.DirectoryMake(SBStrUtils.__Global.PathCutLastComponent(outputPath));
                    }
                } finally {
                    object disposed = fileSystem;
                    sbx200jo.a(ref disposed);
                }
            }
            entry.ExtractionPath = "";
            entry.ExtractionStream = null;
            switch (outputMode) {
            case OutputStream:
                if (fileStream == null) {
                    sbx200jo.b(1048578, "Neither output filename nor output stream have been provided");
                }
                entry.ExtractionStream = fileStream;
                break;
            case OutputBuffer:
                bufferStream = new MemoryStream();
                entry.ExtractionStream = bufferStream;
                break;
            default:
                entry.ExtractionPath = outputPath;
                break;
            }
        }
    }
    /// <summary>
    /// TAR counterpart of HandleZipExtractionFinished, without signature handling.
    /// </summary>
    protected void HandleTarExtractionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry) {
        if (entry.IsDirectory) {
            return;
        }
        if (bufferStream != null) {
            fileData = SBStreams.__Global.StreamReadAll(bufferStream);
            object disposed = bufferStream;
            sbx200jo.a(ref disposed);
            bufferStream = null;
        }
        if (owner != null) {
            int count = files.Count;
            for (int index = 0; index < count; index++) {
                if (SBStrUtils.__Global.StringEquals(files.a(index).Path, entry.Path, true)) {
                    owner.FireAfterExtractFile(entry.Path, files.a(index).Size, outputMode);
                    break;
                }
            }
        }
    }
    protected void HandleTarProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel) {
        if (owner != null) {
            bool[] cancelFlag = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
            cancel = sbx200jo.a(cancelFlag);
        }
    }
    /// <summary>
    /// gzip has one stream, so the per-file counters are also reported as the overall counters. For
    /// example, 300 of 1000 bytes appears as 300/1000 in both pairs.
    /// </summary>
    protected void HandleGZipProgress(object sender, long processed, long total, ref bool cancel) {
        if (owner != null) {
            bool[] cancelFlag = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, processed, total, cancelFlag);
            cancel = sbx200jo.a(cancelFlag);
        }
    }
    /// <summary>
    /// Same single-stream mapping as HandleGZipProgress.
    /// </summary>
    protected void HandleBZip2Progress(object sender, long processed, long total, ref bool cancel) {
        if (owner != null) {
            bool[] cancelFlag = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, processed, total, cancelFlag);
            cancel = sbx200jo.a(cancelFlag);
        }
    }
    /// <summary>
    /// Returns the code set by the last CreateArchive. The constructor presets ArchiveZip, and
    /// Close does not reset it.
    /// </summary>
    public int f() {
        return archiveKind;
    }
    /// <summary>
    /// Asks the concrete reader for its Opened state. With no reader, or a reader of another class,
    /// it reports false.
    /// </summary>
    public bool g() {
        bool opened = false;
        if (archive != null) {
            if (archive is SBArcZip.TElZipReader) {
                opened = (archive as SBArcZip.TElZipReader).Opened;
            } else if (archive is SBArcTar.TElTarReader) {
                opened = (archive as SBArcTar.TElTarReader).Opened;
            } else if (archive is SBArcBZip2.TElBZip2Reader) {
                opened = (archive as SBArcBZip2.TElBZip2Reader).Opened;
            } else if (archive is SBArcGZip.TElGZipReader) {
                opened = (archive as SBArcGZip.TElGZipReader).Opened;
            }
        }
        return opened;
    }
    public sbx200v h() {
        return files;
    }
    public Stream j() {
        return fileStream;
    }
    /// <summary>
    /// Stores the caller's stream. Stream mode writes extracted data into it, and neither Close nor
    /// cj releases it.
    /// </summary>
    public void a(Stream value) {
        fileStream = value;
    }
    public byte[] k() {
        return fileData;
    }
    public void a(byte[] value) {
        fileData = SBUtils.__Global.CloneArray(value);
    }
    public string m() {
        return decryptionPassword;
    }
    public void a(string value) {
        decryptionPassword = value;
    }
    public sbx200u n() {
        return decryptionCertificatesRef;
    }
    /// <summary>
    /// Assigning the internal collection or the current Ref does nothing. A non-null value is
    /// passed to decryptionCertificates.c and the Ref points back at the internal collection. Null
    /// clears the internal collection and makes the getter return null.
    /// </summary>
    public void a(sbx200u value) {
        if (!ReferenceEquals(value, decryptionCertificatesRef) && !ReferenceEquals(value, decryptionCertificates)) {
            if (value != null) {
                decryptionCertificates.c((sbx200jp)value);
                decryptionCertificatesRef = decryptionCertificates;
            } else {
                decryptionCertificates.Clear();
                decryptionCertificatesRef = null;
            }
        }
    }
    public sbx200u o() {
        return knownCertificatesRef;
    }
    /// <summary>
    /// Same rule as the decryption setter, except that only the Ref is compared, so assigning the
    /// internal collection while the Ref is null still goes through c.
    /// </summary>
    public void b(sbx200u value) {
        if (!ReferenceEquals(value, knownCertificatesRef)) {
            if (value != null) {
                knownCertificates.c((sbx200jp)value);
                knownCertificatesRef = knownCertificates;
            } else {
                knownCertificates.Clear();
                knownCertificatesRef = null;
            }
        }
    }
    public sbx200w p() {
        return signingCertificate;
    }
    public string r() {
        return hashAlgorithm;
    }
    public int s() {
        return signatureValidationResult;
    }
    public string t() {
        return tempPath;
    }
    public void b(string value) {
        tempPath = value;
    }
    public bool u() {
        return overwriteExisting;
    }
    public void a(bool value) {
        overwriteExisting = value;
    }
    /// <summary>
    /// Property lookup by name. TempPath and OverwriteExisting are turned into text through the
    /// class metadata; any other name goes to the base class.
    /// </summary>
    protected override string cb(string name) {
        string result;
        if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
            result = ((sbx200t.lj)sbx200q.lh.a).a(TempPath);
        } else if (SBStrUtils.__Global.StringEquals(name, "OverwriteExisting", true)) {
            result = ((sbx200t.lj)sbx200q.lh.a).a(OverwriteExisting);
        } else {
            result = base.cb(name);
        }
        return result;
    }
    /// <summary>
    /// Reverse of cb. The current OverwriteExisting is passed along with the text, and names other
    /// than these two go to the base class.
    /// </summary>
    protected override void cc(string name, string value) {
        if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
            TempPath = sbx200q.lh.a.b(value);
        } else if (SBStrUtils.__Global.StringEquals(name, "OverwriteExisting", true)) {
            OverwriteExisting = ((sbx200t.lj)sbx200q.lh.a).a(value, OverwriteExisting);
        } else {
            base.cc(name, value);
        }
    }
    [sbx200ji]
    protected string TempPath {
        get {
            return t();
        }
        set {
            b(value);
        }
    }
    [sbx200ji]
    protected bool OverwriteExisting {
        get {
            return u();
        }
        set {
            a(value);
        }
    }
    /// <summary>
    /// Installs the defaults: ZIP type, File output, an empty password, empty fileData, validation
    /// result 1, and both certificate Refs pointing at their internal collections.
    /// </summary>
    public sbx200q(object component, object context) : base(component, context) {
        if (component is sbx200o) {
            owner = (sbx200o)component;
        }
        archive = null;
        archiveKind = ArchiveZip;
        openedBytesStream = null;
        bufferStream = null;
        outputMode = OutputFile;
        files = new sbx200v();
        files.akp = true;
        fileStream = null;
        fileData = SBUtils.__Global.EmptyArray();
        decryptionPassword = "";
        decryptionCertificates = new sbx200u();
        decryptionCertificatesRef = decryptionCertificates;
        knownCertificates = new sbx200u();
        knownCertificatesRef = knownCertificates;
        signingCertificate = null;
        hashAlgorithm = "";
        signatureValidationResult = 1;
        tempPath = "";
        overwriteExisting = false;
    }
    /// <summary>
    /// Closes a still-open archive first, because x() needs a reader. It then releases the owned
    /// collections and the signing certificate before running the base cleanup.
    /// </summary>
    public override void cj() {
        if (archive != null) {
            x();
        }
        object disposed = files;
        sbx200jo.a(ref disposed);
        files = (sbx200v)disposed;
        disposed = decryptionCertificates;
        sbx200jo.a(ref disposed);
        decryptionCertificates = (sbx200u)disposed;
        disposed = knownCertificates;
        sbx200jo.a(ref disposed);
        knownCertificates = (sbx200u)disposed;
        disposed = signingCertificate;
        sbx200jo.a(ref disposed);
        signingCertificate = (sbx200w)disposed;
        base.cj();
    }
    /// <summary>
    /// Both static helpers forward the shared lh instance to the static b and a methods below.
    /// </summary>
    public static void e() {
        b((sbx200t.lj)sbx200q.lh.a);
    }
    public static void c() {
        a((sbx200t.lj)sbx200q.lh.a);
    }
    /// <summary>
    /// Opens an archive file. It stops with an error if a reader already exists or the file is
    /// missing, then builds the reader, opens the path and lists the entries into files. Errors
    /// raised by opening or listing are passed to sbx200ki.a with a failure message.
    /// </summary>
    [sbx200jg("Open")]
    public void a(int type, string archivePath) {
        if (archive != null) {
            sbx200jo.b(1048579, "The archive is already open");
        }
        if (!File.Exists(archivePath)) {
            sbx200jo.b(40894465, "The archive file does not exist");
        }
        CreateArchive(type);
        try {
            // Listing must follow Open, because the entry tree exists only after the reader has
            // parsed the archive.
            archive.Open(archivePath, true);
            switch (archiveKind) {
            case ArchiveZip:
                ListZipEntries((archive as SBArcZip.TElZipReader).Directory);
                break;
            case ArchiveTar:
            case ArchiveTarGZip:
            case ArchiveTarBZip2:
                ListTarEntries((archive as SBArcTar.TElTarReader).Directory);
                break;
            case ArchiveGZip:
                ListGZipFile(archive as SBArcGZip.TElGZipReader);
                break;
            case ArchiveBZip2:
                ListBZip2File(archive as SBArcBZip2.TElBZip2Reader, archivePath);
                break;
            }
        } catch (Exception error) {
            sbx200ki.a(error, "Failed to open the archive");
        }
    }
    /// <summary>
    /// Same as the path overload but reads from a caller stream. The bzip2 item gets an empty name
    /// because no archive path is known.
    /// </summary>
    [sbx200jg("OpenStream")]
    public void a(int type, Stream stream) {
        if (archive != null) {
            sbx200jo.b(1048579, "The archive is already open");
        }
        CreateArchive(type);
        try {
            archive.Open(stream);
            switch (archiveKind) {
            case ArchiveZip:
                ListZipEntries((archive as SBArcZip.TElZipReader).Directory);
                break;
            case ArchiveTar:
            case ArchiveTarGZip:
            case ArchiveTarBZip2:
                ListTarEntries((archive as SBArcTar.TElTarReader).Directory);
                break;
            case ArchiveGZip:
                ListGZipFile(archive as SBArcGZip.TElGZipReader);
                break;
            case ArchiveBZip2:
                ListBZip2File(archive as SBArcBZip2.TElBZip2Reader, "");
                break;
            }
        } catch (Exception error) {
            sbx200ki.a(error, "Failed to open the archive");
        }
    }
    /// <summary>
    /// Same as the stream overload, but the stream is built from data through sbx200ki.b and kept
    /// in openedBytesStream so Close can release it.
    /// </summary>
    [sbx200jg("OpenBytes")]
    public void a(int type, byte[] data) {
        if (archive != null) {
            sbx200jo.b(1048579, "The archive is already open");
        }
        CreateArchive(type);
        openedBytesStream = sbx200ki.b(data);
        try {
            archive.Open(openedBytesStream);
            switch (archiveKind) {
            case ArchiveZip:
                ListZipEntries((archive as SBArcZip.TElZipReader).Directory);
                break;
            case ArchiveTar:
            case ArchiveTarGZip:
            case ArchiveTarBZip2:
                ListTarEntries((archive as SBArcTar.TElTarReader).Directory);
                break;
            case ArchiveGZip:
                ListGZipFile(archive as SBArcGZip.TElGZipReader);
                break;
            case ArchiveBZip2:
                ListBZip2File(archive as SBArcBZip2.TElBZip2Reader, "");
                break;
            }
        } catch (Exception error) {
            sbx200ki.a(error, "Failed to open the archive");
        }
    }
    /// <summary>
    /// Extracts one entry, chosen by its archive path, into outputPath. For ZIP and TAR a directory
    /// entry sets baseEntryPath, so with preservePaths false its children land relative to that
    /// directory instead of flattened. For gzip and bzip2 the single listed item goes to outputPath
    /// joined with path, and preservePaths has no effect.
    /// </summary>
    [sbx200jg("Extract")]
    public void a(string path, string outputPath, bool preservePaths) {
        if (archive == null) {
            sbx200jo.b(1048579, "The archive is not opened");
        }
        outputDirectory = outputPath;
        baseEntryPath = "";
        preserveFullPaths = preservePaths;
        switch (archiveKind) {
        case ArchiveZip: {
            SBArcZip.TElZipReader zipReader = archive as SBArcZip.TElZipReader;
            SBArcZip.TElZipArchiveDirectoryEntry zipEntry = zipReader.Directory.EntryWithPath(path);
            // An unknown path takes the error path before any entry is touched.
            if (zipEntry == null) {
                sbx200jo.b(1048579, "Invalid path");
            }
            if (zipEntry.IsDirectory) {
                baseEntryPath = zipEntry.Path;
            }
            // Empty targets on the chosen entry leave the per-file choice to
            // HandleZipExtractionStart, which the reader calls for each entry.
            zipEntry.ExtractionPath = "";
            zipEntry.ExtractionStream = null;
            zipReader.Extract(zipEntry, "");
            break;
        }
        case ArchiveTar:
        case ArchiveTarGZip:
        case ArchiveTarBZip2: {
            SBArcTar.TElTarReader tarReader = archive as SBArcTar.TElTarReader;
            SBArcTar.TElTarArchiveDirectoryEntry tarEntry = tarReader.Directory.EntryWithPath(path);
            if (tarEntry == null) {
                sbx200jo.b(1048579, "Invalid path");
            }
            if (tarEntry.IsDirectory) {
                baseEntryPath = tarEntry.Path;
            }
            tarEntry.ExtractionPath = "";
            tarEntry.ExtractionStream = null;
            tarReader.Extract(tarEntry, "");
            break;
        }
        case ArchiveGZip:
            ExtractGZipFile(files.a(0), SBStrUtils.__Global.PathConcatenate(outputPath, path));
            break;
        case ArchiveBZip2:
            ExtractBZip2File(files.a(0), SBStrUtils.__Global.PathConcatenate(outputPath, path));
            break;
        }
    }
    /// <summary>
    /// Extracts everything from the root with full paths kept. For ZIP and TAR the start handlers
    /// still skip entries that are absent from files or resolve outside outputPath.
    /// </summary>
    [sbx200jg("ExtractAll")]
    public void d(string outputPath) {
        if (archive == null) {
            sbx200jo.b(1048579, "The archive is not opened");
        }
        outputDirectory = outputPath;
        baseEntryPath = "";
        preserveFullPaths = true;
        switch (archiveKind) {
        case ArchiveZip: {
            SBArcZip.TElZipReader zipReader = archive as SBArcZip.TElZipReader;
            zipReader.Directory.ExtractionPath = "";
            zipReader.Directory.ExtractionStream = null;
            zipReader.Extract(zipReader.Directory, "");
            break;
        }
        case ArchiveTar:
        case ArchiveTarGZip:
        case ArchiveTarBZip2: {
            SBArcTar.TElTarReader tarReader = archive as SBArcTar.TElTarReader;
            tarReader.Directory.ExtractionPath = "";
            tarReader.Directory.ExtractionStream = null;
            tarReader.Extract(tarReader.Directory, "");
            break;
        }
        case ArchiveGZip: {
            // The gzip target is outputPath joined with the name from the header. It is used only
            // when the item has its own LocalPath or the joined path stays inside outputPath.
            string gzipOutputPath = SBStrUtils.__Global.PathConcatenate(outputPath, files.a(0).Path);
            if (!SBStrUtils.__Global.StringIsEmpty(files.a(0).LocalPath) || IsInsideDirectory(outputPath, gzipOutputPath)) {
                ExtractGZipFile(files.a(0), gzipOutputPath);
            }
            break;
        }
        case ArchiveBZip2:
            // The bzip2 item name comes from the archive file name, or is empty after a stream or
            // byte open.
            ExtractBZip2File(files.a(0), SBStrUtils.__Global.PathConcatenate(outputPath, files.a(0).Path));
            break;
        }
    }
    /// <summary>
    /// Clears files, releases the byte-array stream and any pending buffer, then closes and
    /// releases the reader and nulls archive so Open can run again. It needs an open reader, since
    /// archive.Close is called directly. archiveKind and the output settings keep their values.
    /// </summary>
    [sbx200jg("Close")]
    public void x() {
        files.akq = true;
        try {
            files.Clear();
        } finally {
            files.akq = false;
        }
        object disposed;
        if (openedBytesStream != null) {
            disposed = openedBytesStream;
            sbx200jo.a(ref disposed);
            openedBytesStream = null;
        }
        if (bufferStream != null) {
            disposed = bufferStream;
            sbx200jo.a(ref disposed);
            bufferStream = null;
        }
        archive.Close();
        disposed = archive;
        sbx200jo.a(ref disposed);
        archive = null;
    }
    [sbx200jl("ArchiveTypeEnum")]
    public int ArchiveType {
        get {
            return f();
        }
    }
    public bool Opened {
        get {
            return g();
        }
    }
    public sbx200v Files {
        get {
            return h();
        }
    }
    public Stream FileStream {
        get {
            return j();
        }
        set {
            a(value);
        }
    }
    public byte[] FileData {
        get {
            return k();
        }
        set {
            a(value);
        }
    }
    public string DecryptionPassword {
        get {
            return m();
        }
        set {
            a(value);
        }
    }
    /// <summary>
    /// Returns the Ref, which is null after null was assigned.
    /// </summary>
    public sbx200u DecryptionCertificates {
        get {
            return n();
        }
        set {
            a(value);
        }
    }
    public sbx200u KnownCertificates {
        get {
            return o();
        }
        set {
            b(value);
        }
    }
    public sbx200w SigningCertificate {
        get {
            return p();
        }
    }
    public string HashAlgorithm {
        get {
            return r();
        }
    }
    [sbx200jl("SignatureValidity")]
    public int SignatureValidationResult {
        get {
            return s();
        }
    }
    /// <summary>
    /// Each event accessor combines or removes delegates on its stored field. Removing the last
    /// handler leaves the field null.
    /// </summary>
    [sbx200jj("BeforeExtractFile")]
    public event sbx200j9 OnBeforeExtractFile {
        add {
            beforeExtractFileHandler = Delegate.Combine(beforeExtractFileHandler, value) as sbx200j9;
        }
        remove {
            beforeExtractFileHandler = Delegate.Remove(beforeExtractFileHandler, value) as sbx200j9;
        }
    }
    [sbx200jj("AfterExtractFile")]
    public event sbx200ka OnAfterExtractFile {
        add {
            afterExtractFileHandler = Delegate.Combine(afterExtractFileHandler, value) as sbx200ka;
        }
        remove {
            afterExtractFileHandler = Delegate.Remove(afterExtractFileHandler, value) as sbx200ka;
        }
    }
    [sbx200jj("Progress")]
    public event sbx200kb OnProgress {
        add {
            progressHandler = Delegate.Combine(progressHandler, value) as sbx200kb;
        }
        remove {
            progressHandler = Delegate.Remove(progressHandler, value) as sbx200kb;
        }
    }
    [sbx200jj("RecipientFound")]
    public event sbx200kc OnRecipientFound {
        add {
            recipientFoundHandler = Delegate.Combine(recipientFoundHandler, value) as sbx200kc;
        }
        remove {
            recipientFoundHandler = Delegate.Remove(recipientFoundHandler, value) as sbx200kc;
        }
    }
    [sbx200jj("DecryptionPasswordNeeded")]
    public event sbx200kd OnDecryptionPasswordNeeded {
        add {
            decryptionPasswordNeededHandler = Delegate.Combine(decryptionPasswordNeededHandler, value) as sbx200kd;
        }
        remove {
            decryptionPasswordNeededHandler = Delegate.Remove(decryptionPasswordNeededHandler, value) as sbx200kd;
        }
    }
    [sbx200jj("SignatureFound")]
    public event sbx200ke OnSignatureFound {
        add {
            signatureFoundHandler = Delegate.Combine(signatureFoundHandler, value) as sbx200ke;
        }
        remove {
            signatureFoundHandler = Delegate.Remove(signatureFoundHandler, value) as sbx200ke;
        }
    }
    /// <summary>
    /// Returns the shared metadata instance for this class.
    /// </summary>
    public override sbx200t.lj cd() {
        return sbx200q.lh.a;
    }
    public static void b(sbx200t.lj info) {
        sbx200t.b(info);
    }
    public static void a(sbx200t.lj info) {
        sbx200t.a(info);
    }
    /// <summary>
    /// Per-class metadata with one static instance created in the static constructor. It reports
    /// the sbx200q type and creates new instances through cf.
    /// </summary>
    public class lh : sbx200kg.li {
        public static readonly sbx200q.lh a;
        protected lh() {
        }
        static lh() {
            a = new sbx200q.lh();
        }
        public override Type ce() {
            return typeof(sbx200q);
        }
        public override object cf(object component, object context) {
            return new sbx200q(component, context);
        }
        public override void cg() {
            sbx200q.b((sbx200t.lj)this);
        }
        public override void ch() {
            sbx200q.a((sbx200t.lj)this);
        }
    }
}
