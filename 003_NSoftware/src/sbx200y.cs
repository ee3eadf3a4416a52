/*
 * Edits or creates an archive through one of the SBArc writer components (ZIP, TAR with no, GZip
 * or BZip2 compression, or a single-file GZip or BZip2 stream), while keeping its own list of
 * entries in files, each tagged with a data source and a pending action. The open and create
 * methods build the writer and fill that list from the writer's directory. The add, update and
 * remove methods only edit the list, and Save, SaveStream or SaveBytes then apply it to the writer
 * in ProcessFiles and compress. During compression the writer calls back into the Handle methods,
 * which supply content from FileStream or FileData and forward progress, password and certificate
 * requests to the owner's Fire methods. An instance holds one archive at a time: the open methods
 * require archive to be null, and Close clears the list and releases the writer.
 */
using System;
using System.IO;

/// <summary>
/// State lives in protected fields, so the public properties, the paired getter and setter methods,
/// the string-named accessors cb and cc, and the writer callbacks all read and write the same
/// values.
/// </summary>
[sbx200jc("ArchiveWriter", 8706, "")]
public class sbx200y : sbx200kg
{
    /// <summary>
    /// Backing delegates for the On... events; each one is combined and removed only in that
    /// event's add and remove accessors.
    /// </summary>
    protected sbx200j6 onPrepareFile;
    protected sbx200j7d onBeforeCompressFile;
    protected sbx200j8 onAfterCompressFile;
    protected sbx200kb onProgress;
    protected sbx200kc onRecipientFound;
    protected sbx200kd onDecryptionPasswordNeeded;
    /// <summary>
    /// Set only when the constructor's owner argument is an sbx200x. Every Fire call is guarded by
    /// a null check, so with no owner no notifications are raised and the prepare step in
    /// ProcessFiles leaves each entry unchanged.
    /// </summary>
    protected sbx200x owner;
    /// <summary>
    /// The single writer object; null means no archive is open, which the open methods require and
    /// the editing methods reject.
    /// </summary>
    protected SBArcBase.TElBaseArchive archive;
    /// <summary>
    /// Kind chosen in CreateArchiveObject: 1 ZIP, 2 GZip, 3 BZip2, and 4, 5 and 6 TAR with no, GZip
    /// or BZip2 compression. Kinds 2 and 3 hold at most one file and no folders.
    /// </summary>
    protected int archiveType;
    /// <summary>
    /// Copied into each writer only when CreateArchiveObject builds it, so a change made after
    /// opening reaches the next writer, not the current one.
    /// </summary>
    protected uint compressionLevel;
    /// <summary>
    /// Validated to 0 through 4 by its setter and applied only to ZIP writers, in
    /// ApplyEncryptionSettings.
    /// </summary>
    protected int encryptionType;
    protected string encryptionAlgorithm;
    protected uint encryptionKeyLength;
    protected string encryptionPassword;
    protected sbx200w encryptionCertificate;
    /// <summary>
    /// Path the archive was opened from; empty after CreateNew, OpenStream and OpenBytes. Save
    /// compares it case-insensitively with the target to choose in-place compression, and
    /// LoadFileList uses it to name the single BZip2 entry.
    /// </summary>
    protected string archiveFileName;
    /// <summary>
    /// Content for entries whose DataSource is 1 (AddVirtual, UpdateVirtual); it is read during
    /// saving, not when the entry is added, so it must be set before Save.
    /// </summary>
    protected Stream fileStream;
    /// <summary>
    /// Content for entries whose DataSource is 2; starts as an empty array and is read during
    /// saving.
    /// </summary>
    protected byte[] fileData;
    protected sbx200w signingCertificate;
    /// <summary>
    /// signingChainStorage and decryptionCertificatesStorage are lists created in the constructor.
    /// signingChain and decryptionCertificates either point at them or are null, and the setters
    /// copy a caller's list into the storage instead of keeping the caller's object.
    /// </summary>
    protected sbx200u signingChainStorage;
    protected sbx200u signingChain;
    protected string decryptionPassword;
    protected sbx200u decryptionCertificatesStorage;
    protected sbx200u decryptionCertificates;
    /// <summary>
    /// Stream built from the bytes given to OpenBytes; kept in a field so it outlives the Open
    /// call, and released in Close.
    /// </summary>
    protected Stream bytesStream;
    /// <summary>
    /// Entry list edited by the public methods and replayed onto the writer at save time; every
    /// lookup in it is a linear scan by Path.
    /// </summary>
    protected sbx200v files;
    /// <summary>
    /// Copied into TAR writers when they are created; both default to true in the constructor.
    /// </summary>
    protected bool usePax;
    protected bool useUStar;
    protected string tempPath;

    /// <summary>
    /// A ref parameter of type object cannot bind a field of another type, so the value is boxed
    /// into a local object, passed to sbx200jo.a, and whatever is left in that local is cast back
    /// into the caller's variable; the cast also accepts null.
    /// </summary>
    private static void ReleaseObject<T>(ref T obj) where T : class
    {
        object temp = obj;
        sbx200jo.a(ref temp);
        obj = (T)temp;
    }

    /// <summary>
    /// Builds the writer for a type code, copies the compression settings into it and hooks its
    /// callbacks to the Handle methods of this class. It runs before Open, CreateArchive or the
    /// first entry edit, because those all cast archive to the writer class chosen here.
    /// </summary>
    protected void CreateArchiveObject(int type)
    {
        // Reset first, so a call that does not reach the final assignment leaves the type at 0
        // instead of the previous value.
        archiveType = 0;

        switch (type)
        {
            case 1:
                // The ZIP writer starts with DecryptionPassword as its Password;
                // ApplyEncryptionSettings replaces it with EncryptionPassword only for encryption
                // types 2 to 4. Only the ZIP writer also gets the password and private key
                // callbacks.
                archive = new SBArcZip.TElZipWriter((SBBaseClasses.TSBComponentBase)null);
                ((SBArcZip.TElZipWriter)(archive)).CompressionLevel = compressionLevel;
                ((SBArcZip.TElZipWriter)(archive)).Password = decryptionPassword;
                ((SBArcZip.TElZipWriter)(archive)).OnCompressionStart += new SBArcZip.TSBZipCompressionStartEvent(this.HandleZipCompressionStart);
                ((SBArcZip.TElZipWriter)(archive)).OnCompressionFinished += new SBArcZip.TSBZipCompressionFinishedEvent(this.HandleZipCompressionFinished);
                ((SBArcZip.TElZipWriter)(archive)).OnProgress += new SBArcZip.TSBZipProgressEvent(this.HandleZipProgress);
                ((SBArcZip.TElZipWriter)(archive)).OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(this.HandleZipPasswordNeeded);
                ((SBArcZip.TElZipWriter)(archive)).OnPrivateKeyNeeded += new SBArcZip.TSBZipPrivateKeyNeededEvent(this.HandleZipPrivateKeyNeeded);
                break;
            // Types 4, 5 and 6 build the same TAR writer with the same settings and callbacks and
            // differ only in CompressionMethod: none, GZip or BZip2.
            case 4:
                archive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                ((SBArcTar.TElTarWriter)(archive)).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
                ((SBArcTar.TElTarWriter)(archive)).CompressionLevel = compressionLevel;
                ((SBArcTar.TElTarWriter)(archive)).UsePax = usePax;
                ((SBArcTar.TElTarWriter)(archive)).UseUStar = useUStar;
                ((SBArcTar.TElTarWriter)(archive)).OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(this.HandleTarCompressionStart);
                ((SBArcTar.TElTarWriter)(archive)).OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(this.HandleTarCompressionFinished);
                ((SBArcTar.TElTarWriter)(archive)).OnProgress += new SBArcTar.TSBTarProgressEvent(this.HandleTarProgress);
                break;
            case 5:
                archive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                ((SBArcTar.TElTarWriter)(archive)).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
                ((SBArcTar.TElTarWriter)(archive)).CompressionLevel = compressionLevel;
                ((SBArcTar.TElTarWriter)(archive)).UsePax = usePax;
                ((SBArcTar.TElTarWriter)(archive)).UseUStar = useUStar;
                ((SBArcTar.TElTarWriter)(archive)).OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(this.HandleTarCompressionStart);
                ((SBArcTar.TElTarWriter)(archive)).OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(this.HandleTarCompressionFinished);
                ((SBArcTar.TElTarWriter)(archive)).OnProgress += new SBArcTar.TSBTarProgressEvent(this.HandleTarProgress);
                break;
            case 6:
                archive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                ((SBArcTar.TElTarWriter)(archive)).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
                ((SBArcTar.TElTarWriter)(archive)).CompressionLevel = compressionLevel;
                ((SBArcTar.TElTarWriter)(archive)).UsePax = usePax;
                ((SBArcTar.TElTarWriter)(archive)).UseUStar = useUStar;
                ((SBArcTar.TElTarWriter)(archive)).OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(this.HandleTarCompressionStart);
                ((SBArcTar.TElTarWriter)(archive)).OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(this.HandleTarCompressionFinished);
                ((SBArcTar.TElTarWriter)(archive)).OnProgress += new SBArcTar.TSBTarProgressEvent(this.HandleTarProgress);
                break;
            case 2:
                // The single-file writers get only a progress callback; their content is supplied
                // directly in ProcessFiles, not through compression-start callbacks.
                archive = new SBArcGZip.TElGZipWriter((SBBaseClasses.TSBComponentBase)null);
                ((SBArcGZip.TElGZipWriter)(archive)).CompressionLevel = compressionLevel;
                ((SBArcGZip.TElGZipWriter)(archive)).OnProgress += new SBArcGZip.TSBGZipProgressEvent(this.HandleGZipProgress);
                break;
            case 3:
                archive = new SBArcBZip2.TElBZip2Writer((SBBaseClasses.TSBComponentBase)null);
                ((SBArcBZip2.TElBZip2Writer)(archive)).CompressionLevel = compressionLevel;
                ((SBArcBZip2.TElBZip2Writer)(archive)).OnProgress += new SBArcBZip2.TSBBzip2ProgressEvent(this.HandleBZip2Progress);
                break;
            default:
                // Any other type code is passed to sbx200jo.b together with an error code and
                // message.
                sbx200jo.b(40894467, "Unsupported archive type");
                break;
        }
        archiveType = type;
    }

    /// <summary>
    /// Rebuilds files from what the writer now holds. It runs after every successful open and after
    /// every save, so actions set before a save do not survive into the next one.
    /// </summary>
    protected void LoadFileList()
    {
        // akq is set around Clear and reset in a finally block, so it returns to false even if
        // Clear throws; the same bracket appears in Close, CreateNew and UpdateFiles.
        files.akq = true;
        try
        {
            files.Clear();
        }
        finally
        {
            files.akq = false;
        }
        switch (archiveType)
        {
            case 1:
                AddZipEntries(((SBArcZip.TElZipWriter)(archive)).Directory);
                break;
            case 4:
            case 5:
            case 6:
                // The three TAR variants share one writer class, so one walk serves all of them.
                AddTarEntries(((SBArcTar.TElTarWriter)(archive)).Directory);
                break;
            case 2:
                AddGZipEntry((SBArcGZip.TElGZipWriter)(archive));
                break;
            case 3:
                // The BZip2 entry takes its name from the last component of the archive file name,
                // so after OpenStream or OpenBytes that name is derived from an empty string.
                AddBZip2Entry((SBArcBZip2.TElBZip2Writer)(archive), archiveFileName);
                break;
        }
    }

    /// <summary>
    /// Adds folder entries for path and each of its ancestors that the list does not hold yet.
    /// Example: for "docs/img" with nothing present it adds "docs/img", then climbs to "docs", adds
    /// it, then reaches an empty path and stops.
    /// </summary>
    protected void AddParentFolders(string path)
    {
        // An empty path ends the recursion, so a root-level item gets no folder entry.
        if (!SBStrUtils.__Global.StringIsEmpty(path))
        {
            int m;
            bool found = false;
            for (m = 0; m <= files.Count - 1; m++)
            {
                // Matching is case-insensitive. Once an existing entry is found the climb stops,
                // relying on that entry's own parents having been added with it.
                if (SBStrUtils.__Global.StringEquals(files.a(m).Path, path, true))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                sbx200hq en = new sbx200hq();
                try
                {
                    // The new folder entry mirrors the one AddEmptyDir builds: DataSource 0,
                    // Action 0 and ebn set.
                    en.ebj = path;
                    en.DataSource = 0;
                    en.Action = 0;
                    en.ebn = true;
                    en.ebw = true;
                    files.Add(en);
                }
                finally
                {
                    // Runs after Add whether or not Add succeeded.
                    ReleaseObject(ref en);
                }
                // Climbs one level with PathCutLastComponent.
                AddParentFolders(SBStrUtils.__Global.PathCutLastComponent(path));
            }
        }
    }

    /// <summary>
    /// Unlike the other path lookups in this class, the comparison here is case-sensitive, so
    /// UpdateFile and UpdateFiles must use the stored spelling. The first match wins; null means
    /// not found.
    /// </summary>
    protected sbx200hq FindFile(string path)
    {
        sbx200hq result = null;
        int m;

        for (m = 0; m <= files.Count - 1; m++)
        {
            if (SBStrUtils.__Global.StringEquals(files.a(m).Path, path))
            {
                result = files.a(m);
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Walks the ZIP directory tree depth first, adding each entry before its children, so a folder
    /// always comes before its contents in files. Every loaded entry gets Action 1.
    /// </summary>
    protected void AddZipEntries(SBArcZip.TElZipArchiveDirectoryEntry directory)
    {
        int m;
        sbx200hq st;

        for (m = 0; m <= directory.EntriesCount - 1; m++)
        {
            st = new sbx200hq();
            try
            {
                st.a(directory[m]);
                st.Action = 1;
                st.ebw = true;
                files.Add(st);
            }
            finally
            {
                ReleaseObject(ref st);
            }

            // Recursion handles nested folders to any depth.
            if (directory[m].IsDirectory)
            {
                AddZipEntries(directory[m]);
            }
        }
    }

    /// <summary>
    /// Same depth-first walk as AddZipEntries, over a TAR directory.
    /// </summary>
    protected void AddTarEntries(SBArcTar.TElTarArchiveDirectoryEntry directory)
    {
        int m;
        sbx200hq st;

        for (m = 0; m <= directory.EntriesCount - 1; m++)
        {
            st = new sbx200hq();
            try
            {
                st.a(directory[m]);
                st.Action = 1;
                st.ebw = true;
                files.Add(st);
            }
            finally
            {
                ReleaseObject(ref st);
            }

            if (directory[m].IsDirectory)
            {
                AddTarEntries(directory[m]);
            }
        }
    }

    /// <summary>
    /// The one GZip entry is built from the writer's Attributes. When Attributes is null, no entry
    /// is added and an invalid-archive code is passed to sbx200jo.b.
    /// </summary>
    protected void AddGZipEntry(SBArcGZip.TElGZipWriter writer)
    {
        if (writer.Attributes != null)
        {
            sbx200hq st = new sbx200hq();
            try
            {
                st.a(writer.Attributes);
                st.Action = 1;
                st.ebw = true;
                files.Add(st);
            }
            finally
            {
                ReleaseObject(ref st);
            }
        }
        else
        {
            sbx200jo.b(40894477, "Invalid archive");
        }
    }

    protected void AddBZip2Entry(SBArcBZip2.TElBZip2Writer writer, string fileName)
    {
        sbx200hq st = new sbx200hq();
        try
        {
            // The writer is cast to TElBZip2Reader so that the reader overload of st.a receives it
            // together with the entry name.
            st.a((SBArcBZip2.TElBZip2Reader)writer, SBStrUtils.__Global.PathLastComponent(fileName));
            st.Action = 1;
            st.ebw = true;
            files.Add(st);
        }
        finally
        {
            ReleaseObject(ref st);
        }
    }

    /// <summary>
    /// Copies the encryption settings into the ZIP writer just before a save; other archive kinds
    /// are left alone, and Save and SaveStream reject encryption types other than 0 and 1 for them.
    /// </summary>
    protected void ApplyEncryptionSettings()
    {
        if (archiveType == 1)
        {
            switch (encryptionType)
            {
                // Types 0 and 1 both switch encryption off and leave Password as it was.
                case 0:
                case 1:
                    ((SBArcZip.TElZipWriter)(archive)).Encrypt = false;
                    break;
                // Encryption with neither the WinZip nor the strong flag set.
                case 2:
                    ((SBArcZip.TElZipWriter)(archive)).Encrypt = true;
                    ((SBArcZip.TElZipWriter)(archive)).WinZipEncryption = false;
                    ((SBArcZip.TElZipWriter)(archive)).StrongEncryption = false;
                    ((SBArcZip.TElZipWriter)(archive)).Password = encryptionPassword;
                    break;
                case 3:
                    ((SBArcZip.TElZipWriter)(archive)).Encrypt = true;
                    ((SBArcZip.TElZipWriter)(archive)).WinZipEncryption = true;
                    ((SBArcZip.TElZipWriter)(archive)).StrongEncryption = false;
                    // A positive EncryptionKeyLength such as 256 is used as the AES key size
                    // directly. At 0 the size is derived by passing EncryptionAlgorithm through
                    // sbx200kf.a twice.
                    if (encryptionKeyLength > 0)
                    {
                        ((SBArcZip.TElZipWriter)(archive)).WinZipAesKeySize = encryptionKeyLength;
                    }
                    else
                    {
                        ((SBArcZip.TElZipWriter)(archive)).WinZipAesKeySize = sbx200kf.a(sbx200kf.a(encryptionAlgorithm));
                    }
                    ((SBArcZip.TElZipWriter)(archive)).Password = encryptionPassword;
                    break;
                case 4:
                    ((SBArcZip.TElZipWriter)(archive)).Encrypt = true;
                    ((SBArcZip.TElZipWriter)(archive)).WinZipEncryption = false;
                    ((SBArcZip.TElZipWriter)(archive)).StrongEncryption = true;
                    ((SBArcZip.TElZipWriter)(archive)).StrongEncryptionInfo.EncryptionAlgorithm = sbx200kf.a(encryptionAlgorithm);
                    // The algorithm always comes from EncryptionAlgorithm. KeyLength is written
                    // only when EncryptionKeyLength is positive; otherwise the writer keeps its
                    // own value.
                    if (encryptionKeyLength > 0)
                    {
                        ((SBArcZip.TElZipWriter)(archive)).StrongEncryptionInfo.KeyLength = encryptionKeyLength;
                    }
                    ((SBArcZip.TElZipWriter)(archive)).Password = encryptionPassword;
                    break;
            }
        }
    }

    /// <summary>
    /// Replays the pending actions in files onto the writer. ZIP and TAR content is only attached
    /// here and compressed later by the caller, while GZip and BZip2 content is compressed inside
    /// this method to fileName or, when fileName is empty, to stream.
    /// </summary>
    protected void ProcessFiles(string fileName, Stream stream)
    {
        // Both guards pass their codes to sbx200jo.b; an open archive with an empty list counts as
        // nothing to save.
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (files.Count == 0)
        {
            sbx200jo.b(40894472, "Not set files for archive");
        }
        int g;
        SBLists.ArrayList ls = new SBLists.ArrayList();
        try
        {
            // Entries are copied into a separate list and sorted there with sbx200kh, so the order
            // of files itself is not changed.
            for (g = 0; g <= files.Count - 1; g++)
            {
                ls.Add(files.a(g));
            }
            ls.Sort(new sbx200kh());

            for (g = 0; g <= ls.Count - 1; g++)
            {
                sbx200hq en = (sbx200hq)(ls[g]);
                // DataSource, LocalPath and Action are handed to FirePrepareFile as single-element
                // arrays, and whatever the handler leaves in those arrays is written back into the
                // entry before the entry is acted on.
                if (owner != null)
                {
                    int[] dataSource = sbx200jo.c(en.DataSource);
                    string[] localPath = sbx200jo.p(en.LocalPath);
                    int[] action = sbx200jo.c(en.Action);
                    owner.FirePrepareFile(en.Path, en.Size, dataSource, localPath, action);
                    en.DataSource = sbx200jo.a(dataSource);
                    en.LocalPath = sbx200jo.a(localPath);
                    en.Action = sbx200jo.a(action);
                }
                // Entries with ebx set are handled only for Action 3 (remove) and Action 2
                // (replace); any other action leaves them as the writer already holds them.
                if (en.ebx)
                {
                    if (en.Action == 3)
                    {
                        switch (archiveType)
                        {
                            case 1:
                                // A folder is removed only when the writer has it and it has no
                                // children. Example: a folder still holding one file has
                                // EntriesCount 1 and stays, while its file entries are each
                                // removed on their own.
                                if (en.Directory)
                                {
                                    SBArcZip.TElZipArchiveDirectoryEntry zipEntry = ((SBArcZip.TElZipWriter)(archive)).Directory.EntryWithPath(en.Path);
                                    if ((zipEntry != null) && (zipEntry.EntriesCount == 0))
                                    {
                                        ((SBArcZip.TElZipWriter)(archive)).Remove(en.Path);
                                    }
                                }
                                else
                                {
                                    ((SBArcZip.TElZipWriter)(archive)).Remove(en.Path);
                                }
                                break;
                            case 4:
                            case 5:
                            case 6:
                                if (en.Directory)
                                {
                                    SBArcTar.TElTarArchiveDirectoryEntry tarEntry = ((SBArcTar.TElTarWriter)(archive)).Directory.EntryWithPath(en.Path);
                                    if ((tarEntry != null) && (tarEntry.EntriesCount == 0))
                                    {
                                        ((SBArcTar.TElTarWriter)(archive)).Remove(en.Path);
                                    }
                                }
                                else
                                {
                                    ((SBArcTar.TElTarWriter)(archive)).Remove(en.Path);
                                }
                                break;
                        }
                    }
                    else if (en.Action == 2)
                    {
                        // Replacement applies only to files for which en.c() returns true; folders
                        // are never replaced.
                        if ((!en.Directory) && (en.c()))
                        {
                            switch (archiveType)
                            {
                                // The old entry is removed first, so the re-added entry takes the
                                // same path without a second copy.
                                case 1:
                                    {
                                        ((SBArcZip.TElZipWriter)(archive)).Remove(en.Path);
                                        SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
                                        // An empty Folder means the archive root; otherwise
                                        // MakeDir supplies the folder entry to add into.
                                        if (SBStrUtils.__Global.StringIsEmpty(en.Folder))
                                        {
                                            zipEntry = ((SBArcZip.TElZipWriter)(archive)).Directory;
                                        }
                                        else
                                        {
                                            zipEntry = ((SBArcZip.TElZipWriter)(archive)).MakeDir(en.Folder);
                                        }
                                        switch (en.DataSource)
                                        {
                                            // DataSource 1 adds an empty MemoryStream as a
                                            // placeholder. Because the entry then has no
                                            // InputPath, HandleZipCompressionStart finds it in
                                            // files and swaps in fileStream.
                                            case 1:
                                                {
                                                    Stream ms;
                                                    ms = new MemoryStream();
                                                    try
                                                    {
                                                        ((SBArcZip.TElZipWriter)(archive)).Add(zipEntry, ms, en.FileName);
                                                    }
                                                    finally
                                                    {
                                                        ReleaseObject(ref ms);
                                                    }
                                                    break;
                                                }
                                            // DataSource 2 adds an empty array;
                                            // HandleZipCompressionStart later sets InputData to
                                            // fileData and FileSize to its length.
                                            case 2:
                                                ((SBArcZip.TElZipWriter)(archive)).Add(zipEntry, SBUtils.__Global.EmptyArray(), 0, 0, en.FileName);
                                                break;
                                            default:
                                                zipEntry = ((SBArcZip.TElZipWriter)(archive)).Add(zipEntry, en.LocalPath);
                                                // A file added from disk is renamed to the last
                                                // component of the archive path, so the stored name
                                                // follows Path instead of the local file name.
                                                zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(en.Path);
                                                break;
                                        }
                                        break;
                                    }
                                case 4:
                                case 5:
                                case 6:
                                    {
                                        ((SBArcTar.TElTarWriter)(archive)).Remove(en.Path);
                                        SBArcTar.TElTarArchiveDirectoryEntry tarEntry;
                                        if (SBStrUtils.__Global.StringIsEmpty(en.Folder))
                                        {
                                            tarEntry = ((SBArcTar.TElTarWriter)(archive)).Directory;
                                        }
                                        else
                                        {
                                            tarEntry = ((SBArcTar.TElTarWriter)(archive)).MakeDir(en.Folder);
                                        }
                                        switch (en.DataSource)
                                        {
                                            // The placeholder stream gets its content in
                                            // HandleTarCompressionStart, which copies fileStream
                                            // into a fresh MemoryStream for the entry.
                                            case 1:
                                                {
                                                    Stream ms;
                                                    ms = new MemoryStream();
                                                    try
                                                    {
                                                        ((SBArcTar.TElTarWriter)(archive)).Add(tarEntry, ms, en.FileName, 0, null);
                                                    }
                                                    finally
                                                    {
                                                        ReleaseObject(ref ms);
                                                    }
                                                    break;
                                                }
                                            case 2:
                                                ((SBArcTar.TElTarWriter)(archive)).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, en.FileName, 0, null);
                                                break;
                                            default:
                                                ((SBArcTar.TElTarWriter)(archive)).Add(tarEntry, en.LocalPath, 0, null);
                                                break;
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
                else if ((en.Action != 5) && (en.Action != 3))
                {
                    // Folders are created with their full path; MakeDir also serves to fetch
                    // existing folders in the file branches below.
                    if (en.Directory)
                    {
                        switch (archiveType)
                        {
                            case 1:
                                ((SBArcZip.TElZipWriter)(archive)).MakeDir(en.Path);
                                break;
                            case 4:
                            case 5:
                            case 6:
                                ((SBArcTar.TElTarWriter)(archive)).MakeDir(en.Path);
                                break;
                        }
                    }
                    else
                    {
                        switch (archiveType)
                        {
                            case 1:
                                {
                                    SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
                                    if (SBStrUtils.__Global.StringIsEmpty(en.Folder))
                                    {
                                        zipEntry = ((SBArcZip.TElZipWriter)(archive)).Directory;
                                    }
                                    else
                                    {
                                        zipEntry = ((SBArcZip.TElZipWriter)(archive)).MakeDir(en.Folder);
                                    }
                                    switch (en.DataSource)
                                    {
                                        case 1:
                                            {
                                                Stream ms;
                                                ms = new MemoryStream();
                                                try
                                                {
                                                    zipEntry = ((SBArcZip.TElZipWriter)(archive)).Add(zipEntry, ms, en.FileName);
                                                }
                                                finally
                                                {
                                                    ReleaseObject(ref ms);
                                                }
                                                break;
                                            }
                                        case 2:
                                            zipEntry = ((SBArcZip.TElZipWriter)(archive)).Add(zipEntry, SBUtils.__Global.EmptyArray(), 0, 0, en.FileName);
                                            break;
                                        default:
                                            zipEntry = ((SBArcZip.TElZipWriter)(archive)).Add(zipEntry, en.LocalPath);
                                            break;
                                    }
                                    // The modification time is copied from ebk only when MTime is
                                    // non-empty; otherwise the writer keeps the time it set on its
                                    // own.
                                    if (!SBStrUtils.__Global.StringIsEmpty(en.MTime))
                                    {
                                        zipEntry.FileDateModified = en.ebk;
                                    }
                                    break;
                                }
                            case 4:
                            case 5:
                            case 6:
                                {
                                    SBArcTar.TElTarArchiveDirectoryEntry tarEntry;
                                    if (SBStrUtils.__Global.StringIsEmpty(en.Folder))
                                    {
                                        tarEntry = ((SBArcTar.TElTarWriter)(archive)).Directory;
                                    }
                                    else
                                    {
                                        tarEntry = ((SBArcTar.TElTarWriter)(archive)).MakeDir(en.Folder);
                                    }
                                    switch (en.DataSource)
                                    {
                                        case 1:
                                            {
                                                Stream ms;
                                                ms = new MemoryStream();
                                                try
                                                {
                                                    tarEntry = ((SBArcTar.TElTarWriter)(archive)).Add(tarEntry, ms, en.FileName, 0, null);
                                                }
                                                finally
                                                {
                                                    ReleaseObject(ref ms);
                                                }
                                                break;
                                            }
                                        case 2:
                                            tarEntry = ((SBArcTar.TElTarWriter)(archive)).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, en.FileName, 0, null);
                                            break;
                                        default:
                                            tarEntry = ((SBArcTar.TElTarWriter)(archive)).Add(tarEntry, en.LocalPath, 0, null);
                                            break;
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(en.MTime))
                                    {
                                        tarEntry.FileDateModified = en.ebk;
                                    }
                                    break;
                                }
                            // For GZip the whole cycle runs here: the before-event, adding the
                            // content, compressing and the after-event, since the single-file
                            // writers have no compression-start callback.
                            case 2:
                                {
                                    if (owner != null)
                                    {
                                        owner.FireBeforeCompressFile(en.Path, en.Size, en.DataSource);
                                    }
                                    switch (en.DataSource)
                                    {
                                        // DataSource 1 needs FileStream to be set; when it is
                                        // null, the code is passed to sbx200jo.b before Add is
                                        // reached.
                                        case 1:
                                            if (fileStream == null)
                                            {
                                                sbx200jo.b(0x100001, "No file stream provided");
                                            }
                                            ((SBArcGZip.TElGZipWriter)(archive)).Add(fileStream, en.Path);
                                            break;
                                        case 2:
                                            {
                                                Stream ms;
                                                ms = new MemoryStream();
                                                try
                                                {
                                                    // fileData is written into a new stream and rewound
                                                    // to position 0; without the rewind the writer would
                                                    // start reading at the end and find no data.
                                                    SBStreams.__Global.StreamWrite(ms, fileData);
                                                    SBStreams.__Global.SetStreamPosition(ms, 0);
                                                    ((SBArcGZip.TElGZipWriter)(archive)).Add(ms, en.Path);
                                                }
                                                finally
                                                {
                                                    ReleaseObject(ref ms);
                                                }
                                                break;
                                            }
                                        default:
                                            ((SBArcGZip.TElGZipWriter)(archive)).Add(en.LocalPath);
                                            break;
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(en.MTime))
                                    {
                                        ((SBArcGZip.TElGZipWriter)(archive)).Attributes.ModifyTime = en.ebk;
                                    }
                                    // Output choice: when fileName equals archiveFileName,
                                    // ignoring case, the writer compresses onto its own file; any
                                    // other non-empty name is a new file; an empty name means
                                    // stream. SaveStream passes "", so it always lands in stream.
                                    if (!SBStrUtils.__Global.StringIsEmpty(fileName))
                                    {
                                        if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true))
                                        {
                                            ((SBArcGZip.TElGZipWriter)(archive)).Compress();
                                        }
                                        else
                                        {
                                            ((SBArcGZip.TElGZipWriter)(archive)).Compress(fileName);
                                        }
                                    }
                                    else
                                    {
                                        ((SBArcGZip.TElGZipWriter)(archive)).Compress(stream);
                                    }
                                    // The after-event reports en.Size and DataSource from the list
                                    // entry, as the before-event did.
                                    if (owner != null)
                                    {
                                        owner.FireAfterCompressFile(en.Path, en.Size, en.DataSource);
                                    }
                                    break;
                                }
                            // Same cycle as GZip, except that Add takes no entry name and no
                            // modification time is set.
                            case 3:
                                {
                                    if (owner != null)
                                    {
                                        owner.FireBeforeCompressFile(en.Path, en.Size, en.DataSource);
                                    }
                                    switch (en.DataSource)
                                    {
                                        case 1:
                                            if (fileStream == null)
                                            {
                                                sbx200jo.b(0x100001, "No file stream provided");
                                            }
                                            ((SBArcBZip2.TElBZip2Writer)(archive)).Add(fileStream);
                                            break;
                                        case 2:
                                            {
                                                Stream ms;
                                                ms = new MemoryStream();
                                                try
                                                {
                                                    SBStreams.__Global.StreamWrite(ms, fileData);
                                                    SBStreams.__Global.SetStreamPosition(ms, 0);
                                                    ((SBArcBZip2.TElBZip2Writer)(archive)).Add(ms);
                                                }
                                                finally
                                                {
                                                    ReleaseObject(ref ms);
                                                }
                                                break;
                                            }
                                        default:
                                            ((SBArcBZip2.TElBZip2Writer)(archive)).Add(en.LocalPath);
                                            break;
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(fileName))
                                    {
                                        if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true))
                                        {
                                            ((SBArcBZip2.TElBZip2Writer)(archive)).Compress();
                                        }
                                        else
                                        {
                                            ((SBArcBZip2.TElBZip2Writer)(archive)).Compress(fileName);
                                        }
                                    }
                                    else
                                    {
                                        ((SBArcBZip2.TElBZip2Writer)(archive)).Compress(stream);
                                    }
                                    if (owner != null)
                                    {
                                        owner.FireAfterCompressFile(en.Path, en.Size, en.DataSource);
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }
        finally
        {
            // The sorted copy is released in every case; the entries themselves stay in files.
            ReleaseObject(ref ls);
        }
    }

    /// <summary>
    /// Called by the ZIP writer before it compresses an entry; it chooses the content source,
    /// raises the before-event and fills InputStream or InputData. Folders are skipped without an
    /// event.
    /// </summary>
    protected void HandleZipCompressionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool process)
    {
        if (entry.IsDirectory)
        {
            return;
        }
        int dataSource;
        // An empty InputPath means the entry was added from a stream or array, so its DataSource
        // is looked up in files by a case-insensitive path match.
        if (SBStrUtils.__Global.StringIsEmpty(entry.InputPath))
        {
            sbx200hq file = null;
            for (int m = 0; m <= files.Count - 1; m++)
            {
                if (SBStrUtils.__Global.StringEquals(files.a(m).Path, entry.Path, true))
                {
                    file = files.a(m);
                    break;
                }
            }

            if (file == null)
            {
                // An entry that has no counterpart in files is skipped by setting process to
                // false.
                process = false;
                return;
            }
            dataSource = file.DataSource;
        }
        else
        {
            // An entry with an InputPath reads from disk, which is DataSource 0; the writer
            // already knows where to read.
            dataSource = 0;
        }
        if (owner != null)
        {
            owner.FireBeforeCompressFile(entry.Path, (long)(entry.FileSize), dataSource);
        }
        switch (dataSource)
        {
            // Every DataSource 1 entry is given the same fileStream object, and FileSize is taken
            // from its Length, so the stream must report a length.
            case 1:
                if (fileStream == null)
                {
                    sbx200jo.b(0x100002, "Neither output filename nor output stream have been provided");
                }
                entry.InputStream = fileStream;
                entry.FileSize = (ulong)(entry.InputStream.Length);
                break;
            case 2:
                entry.InputData = fileData;
                // A null fileData gives FileSize 0; a 1024-byte array gives 1024.
                entry.FileSize = (ulong)(fileData != null ? fileData.Length : 0);
                break;
        }
    }

    /// <summary>
    /// Raises the after-event for a ZIP file entry, inferring the data source from the entry
    /// itself: an InputPath gives 0, otherwise a non-null InputStream gives 1, otherwise 2.
    /// </summary>
    protected void HandleZipCompressionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
    {
        if (entry.IsDirectory)
        {
            return;
        }
        if (owner != null)
        {
            int dataSource;
            if (!SBStrUtils.__Global.StringIsEmpty(entry.InputPath))
            {
                dataSource = 0;
            }
            else
            {
                if (entry.InputStream != null)
                {
                    dataSource = 1;
                }
                else
                {
                    dataSource = 2;
                }
            }
            owner.FireAfterCompressFile(entry.Path, (long)(entry.FileSize), dataSource);
        }
    }

    /// <summary>
    /// Passes writer progress to the owner; cancel is wrapped in an array so the handler can change
    /// it, and the value it leaves is written back to the writer.
    /// </summary>
    protected void HandleZipProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] an = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, overallProcessed,
                overallTotal, an);
            cancel = sbx200jo.a(an);
        }
    }

    /// <summary>
    /// Answers the ZIP writer's password request. The path is the entry's Path when the entry is a
    /// ZIP directory entry, and empty otherwise.
    /// </summary>
    protected void HandleZipPasswordNeeded(object sender, object entry, ref string password, ref bool success)
    {
        if (owner != null)
        {
            string path;
            if (entry is SBArcZip.TElZipArchiveDirectoryEntry)
            {
                path = (((SBArcZip.TElZipArchiveDirectoryEntry)(entry)).Path);
            }
            else
            {
                path = "";
            }
            bool[] an = sbx200jo.b(success);
            owner.FireDecryptionPasswordNeeded(path, an);
            // The password is taken from decryptionPassword after the event has run, so whatever
            // that field holds at that moment is what the writer receives.
            password = decryptionPassword;
            // success is set to the negation of the flag read back from the array.
            success = !sbx200jo.a(an);
        }
    }

    /// <summary>
    /// Finds a decryption certificate for the ZIP writer. Identifiers are tried in order, each is
    /// reported through FireRecipientFound, and the first one with a match in
    /// decryptionCertificatesStorage is cloned into certificate, which ends the search. Example:
    /// for identifiers A and B with only B stored, the owner sees (A, false) and then (B, true),
    /// and B's certificate is cloned.
    /// </summary>
    protected void HandleZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList certIdentifiers, SBX509.TElX509Certificate certificate)
    {
        if (owner != null)
        {
            for (int m = 0; m <= certIdentifiers.Count - 1; m++)
            {
                bool found = false;
                // The search uses the storage list even when decryptionCertificates is null;
                // setting it to null clears that storage, so nothing matches then.
                for (int n = 0; n <= decryptionCertificatesStorage.Count - 1; n++)
                {
                    if (SBUtils.__Global.CompareMem(decryptionCertificatesStorage.a(n).NativeCertificate.GetZIPCertIdentifier(), certIdentifiers[m]))
                    {
                        found = true;
                        break;
                    }
                }

                owner.FireRecipientFound(certIdentifiers[m], found);

                // A second pass over the same storage finds the match again to clone it; when no
                // identifier matches, certificate is left untouched.
                for (int n = 0; n <= decryptionCertificatesStorage.Count - 1; n++)
                {
                    if (SBUtils.__Global.CompareMem(decryptionCertificatesStorage.a(n).NativeCertificate.GetZIPCertIdentifier(), certIdentifiers[m]))
                    {
                        decryptionCertificatesStorage.a(n).NativeCertificate.Clone(certificate, true);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// TAR counterpart of HandleZipCompressionStart. It always looks the entry up in files, so any
    /// file entry not in the list, including one added from disk, is skipped with process set to
    /// false.
    /// </summary>
    protected void HandleTarCompressionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool process)
    {
        if (entry.IsDirectory)
        {
            return;
        }
        sbx200hq file = null;
        int m;

        for (m = 0; m <= files.Count - 1; m++)
        {
            if (SBStrUtils.__Global.StringEquals(files.a(m).Path, entry.Path, true))
            {
                file = files.a(m);
                break;
            }
        }

        if (file == null)
        {
            process = false;
            return;
        }
        if (owner != null)
        {
            owner.FireBeforeCompressFile(entry.Path, (long)(entry.FileSize), file.DataSource);
        }
        switch (file.DataSource)
        {
            case 1:
                if (fileStream == null)
                {
                    sbx200jo.b(0x100002, "Neither output filename nor output stream have been provided");
                }
                // Each DataSource 1 entry gets its own MemoryStream copy of fileStream from offset
                // 0 to its Length, rewound to position 0 so the writer reads it from the start.
                entry.InputStream = new MemoryStream();
                SBStreams.__Global.CopyStream(fileStream, entry.InputStream, 0, fileStream.Length, true);
                entry.InputStream.Position = 0;
                entry.FileSize = (ulong)(entry.InputStream.Length);
                break;
            case 2:
                // fileData is written into the entry's existing InputStream; a null array counts
                // as length 0 and FileSize is set to that length.
                int length = fileData != null ? fileData.Length : 0;
                entry.InputStream.Write(fileData, 0, length);
                entry.FileSize = (ulong)length;
                break;
        }
    }

    /// <summary>
    /// Reports the size and data source kept in files rather than in the writer entry; an entry
    /// with no match in files raises no after-event.
    /// </summary>
    protected void HandleTarCompressionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry)
    {
        if (entry.IsDirectory)
        {
            return;
        }
        if (owner != null)
        {
            for (int m = 0; m <= files.Count - 1; m++)
            {
                if (SBStrUtils.__Global.StringEquals(files.a(m).Path, entry.Path, true))
                {
                    owner.FireAfterCompressFile(entry.Path, files.a(m).Size, files.a(m).DataSource);

                    break;
                }
            }
        }
    }

    protected void HandleTarProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] an = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, overallProcessed,
                overallTotal, an);
            cancel = sbx200jo.a(an);
        }
    }

    /// <summary>
    /// A single-file archive has one item, so its processed and total counts are passed as both the
    /// per-file and the overall figures.
    /// </summary>
    protected void HandleGZipProgress(object sender, long processed, long total, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] an = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, processed, total,
                an);
            cancel = sbx200jo.a(an);
        }
    }

    protected void HandleBZip2Progress(object sender, long processed, long total, ref bool cancel)
    {
        if (owner != null)
        {
            bool[] an = sbx200jo.b(cancel);
            owner.FireProgress(processed, total, processed, total,
                an);
            cancel = sbx200jo.a(an);
        }
    }

    public int h()
    {
        int result = archiveType;
        return result;
    }

    public int j()
    {
        int result = (int)compressionLevel;
        return result;
    }

    /// <summary>
    /// The level is stored as uint, so a negative value wraps: -1 becomes 4294967295, and j() casts
    /// it back to -1.
    /// </summary>
    public void b(int level)
    {
        compressionLevel = (uint)level;
    }

    public int k()
    {
        int result = encryptionType;
        return result;
    }

    /// <summary>
    /// Codes 0 to 4 are accepted; any other code is passed to sbx200jo.b before the assignment is
    /// made.
    /// </summary>
    public void c([sbx200jl("ArchiveEncryptionType")]
    int type)
    {
        switch (type)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                break;
            default:
                sbx200jo.b(40894479, "Unsupported encryption type");
                break;
        }
        encryptionType = type;
    }

    public string m()
    {
        string result = encryptionAlgorithm;
        return result;
    }

    public void c(string algorithm)
    {
        encryptionAlgorithm = algorithm;
    }

    public string n()
    {
        string result = encryptionPassword;
        return result;
    }

    public void d(string password)
    {
        encryptionPassword = password;
    }

    public sbx200w o()
    {
        sbx200w result = encryptionCertificate;
        return result;
    }

    public void a(sbx200w certificate)
    {
    }

    public Stream p()
    {
        Stream result = fileStream;
        return result;
    }

    public void a(Stream stream)
    {
        fileStream = stream;
    }

    public byte[] r()
    {
        byte[] result = fileData;
        return result;
    }

    public void a(byte[] data)
    {
        fileData = SBUtils.__Global.CloneArray(data);
    }

    public sbx200w s()
    {
        sbx200w result = signingCertificate;
        return result;
    }

    /// <summary>
    /// The previous signing certificate is released first. A non-null argument is cloned into a new
    /// sbx200w, so later changes to the caller's certificate do not reach it.
    /// </summary>
    public void b(sbx200w certificate)
    {
        ReleaseObject(ref signingCertificate);
        if (certificate != null)
        {
            signingCertificate = new sbx200w();
            certificate.NativeCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.NativeCertificate, true);
        }
    }

    public sbx200u t()
    {
        sbx200u result = signingChain;
        return result;
    }

    /// <summary>
    /// A non-null chain is copied into signingChainStorage, and signingChain then points at that
    /// storage; null clears the storage and sets signingChain to null. Assigning the value t()
    /// already returns is skipped by the identity check.
    /// </summary>
    public void a(sbx200u chain)
    {
        if (chain != signingChain)
        {
            if (chain != null)
            {
                signingChainStorage.c(chain);
                signingChain = signingChainStorage;
            }
            else
            {
                signingChainStorage.Clear();
                signingChain = null;
            }
        }
    }

    public string u()
    {
        string result = decryptionPassword;
        return result;
    }

    public void e(string password)
    {
        decryptionPassword = password;
    }

    public sbx200u v()
    {
        sbx200u result = decryptionCertificates;
        return result;
    }

    /// <summary>
    /// Same storage scheme as the signing chain. The extra comparison with
    /// decryptionCertificatesStorage keeps the storage from being copied onto itself when a caller
    /// assigns the storage list after v() returned null.
    /// </summary>
    public void b(sbx200u certificates)
    {
        if ((certificates != decryptionCertificates) && (certificates != decryptionCertificatesStorage))
        {
            if (certificates != null)
            {
                decryptionCertificatesStorage.c(certificates);
                decryptionCertificates = decryptionCertificatesStorage;
            }
            else
            {
                decryptionCertificatesStorage.Clear();
                decryptionCertificates = null;
            }
        }
    }

    /// <summary>
    /// Asks the writer for its NewArchive flag by testing its concrete class; with no archive open
    /// the result is false.
    /// </summary>
    public bool w()
    {
        bool result = false;
        if (archive != null)
        {
            if (archive is SBArcZip.TElZipWriter)
            {
                result = ((SBArcZip.TElZipWriter)(archive)).NewArchive;
            }
            else if (archive is SBArcTar.TElTarWriter)
            {
                result = ((SBArcTar.TElTarWriter)(archive)).NewArchive;
            }
            else if (archive is SBArcBZip2.TElBZip2Writer)
            {
                result = ((SBArcBZip2.TElBZip2Writer)(archive)).NewArchive;
            }
            else if (archive is SBArcGZip.TElGZipWriter)
            {
                result = ((SBArcGZip.TElGZipWriter)(archive)).NewArchive;
            }
        }
        return result;
    }

    /// <summary>
    /// Same class test as w(), reading Opened; false when archive is null.
    /// </summary>
    public bool x()
    {
        bool result = false;
        if (archive != null)
        {
            if (archive is SBArcZip.TElZipWriter)
            {
                result = ((SBArcZip.TElZipWriter)(archive)).Opened;
            }
            else if (archive is SBArcTar.TElTarWriter)
            {
                result = ((SBArcTar.TElTarWriter)(archive)).Opened;
            }
            else if (archive is SBArcBZip2.TElBZip2Writer)
            {
                result = ((SBArcBZip2.TElBZip2Writer)(archive)).Opened;
            }
            else if (archive is SBArcGZip.TElGZipWriter)
            {
                result = ((SBArcGZip.TElGZipWriter)(archive)).Opened;
            }
        }
        return result;
    }

    public sbx200v y()
    {
        sbx200v result = files;
        return result;
    }

    public int z()
    {
        int result = (int)encryptionKeyLength;
        return result;
    }

    /// <summary>
    /// Stored as uint, so a negative length wraps the same way as the compression level; zero means
    /// the length is derived in ApplyEncryptionSettings.
    /// </summary>
    public void d(int length)
    {
        encryptionKeyLength = (uint)length;
    }

    public bool aa()
    {
        bool result = usePax;
        return result;
    }

    public void a(bool value)
    {
        usePax = value;
    }

    public bool ab()
    {
        bool result = useUStar;
        return result;
    }

    public void b(bool value)
    {
        useUStar = value;
    }

    public string ac()
    {
        string result = tempPath;
        return result;
    }

    public void f(string path)
    {
        tempPath = path;
    }

    /// <summary>
    /// Returns one of the four protected properties as a string, matching the name
    /// case-insensitively and converting through the converter from lk.a; any other name goes to
    /// the base class.
    /// </summary>
    protected override string cb(string name)
    {
        if (SBStrUtils.__Global.StringEquals(name, "EncryptionKeyLength", true))
        {
            return ((sbx200kg.li)sbx200y.lk.a).a((long)(EncryptionKeyLength));
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UsePax", true))
        {
            return ((sbx200kg.li)sbx200y.lk.a).a(UsePax);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseUStar", true))
        {
            return ((sbx200kg.li)sbx200y.lk.a).a(UseUStar);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        {
            return ((sbx200kg.li)sbx200y.lk.a).a(TempPath);
        }
        else
        {
            return base.cb(name);
        }
    }

    /// <summary>
    /// Parses value into the named property through the same converter, passing the current value
    /// along as well; TempPath goes through lk.a.b. Unknown names go to the base class.
    /// </summary>
    protected override void cc(string name, string value)
    {
        if (SBStrUtils.__Global.StringEquals(name, "EncryptionKeyLength", true))
        {
            EncryptionKeyLength = ((sbx200kg.li)sbx200y.lk.a).a(value, EncryptionKeyLength);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UsePax", true))
        {
            UsePax = ((sbx200kg.li)sbx200y.lk.a).a(value, UsePax);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "UseUStar", true))
        {
            UseUStar = ((sbx200kg.li)sbx200y.lk.a).a(value, UseUStar);
        }
        else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        {
            TempPath = sbx200y.lk.a.b(value);
        }
        else
        {
            base.cc(name, value);
        }
    }

    /// <summary>
    /// These sbx200ji-marked protected properties forward to the getter and setter methods, so
    /// values set by name through cc take the same path as direct calls.
    /// </summary>
    [sbx200ji]
    protected int EncryptionKeyLength
    {
        get
        {
            return z();
        }
        set
        {
            d(value);
        }
    }

    [sbx200ji]
    protected bool UsePax
    {
        get
        {
            return aa();
        }
        set
        {
            a(value);
        }
    }

    [sbx200ji]
    protected bool UseUStar
    {
        get
        {
            return ab();
        }
        set
        {
            b(value);
        }
    }

    [sbx200ji]
    protected string TempPath
    {
        get
        {
            return ac();
        }
        set
        {
            f(value);
        }
    }

    /// <summary>
    /// Sets every default before any archive exists: no writer, type 0, compression level 6, no
    /// encryption, PAX and UStar on, and the chain and certificate views pointing at their storage
    /// lists.
    /// </summary>
    public sbx200y(object owner, object parent) : base(owner, parent)
    {
        if (owner is sbx200x)
        {
            this.owner = (sbx200x)owner;
        }
        archive = null;
        archiveType = 0;
        compressionLevel = 6;
        archiveFileName = "";
        bytesStream = null;
        files = new sbx200v();
        files.akp = false;
        encryptionType = 0;
        encryptionAlgorithm = "";
        encryptionKeyLength = 0;
        encryptionPassword = "";
        encryptionCertificate = null;
        fileStream = null;
        fileData = SBUtils.__Global.EmptyArray();
        signingCertificate = null;
        signingChainStorage = new sbx200u();
        signingChain = signingChainStorage;
        decryptionPassword = "";
        decryptionCertificatesStorage = new sbx200u();
        decryptionCertificates = decryptionCertificatesStorage;
        usePax = true;
        useUStar = true;
        tempPath = "";
    }

    /// <summary>
    /// Closes an open archive before releasing the owned lists and certificates, because Close
    /// still clears files; base.cj runs last.
    /// </summary>
    public override void cj()
    {
        if (archive != null)
        {
            ai();
        }
        ReleaseObject(ref signingCertificate);
        ReleaseObject(ref signingChainStorage);
        ReleaseObject(ref decryptionCertificatesStorage);
        ReleaseObject(ref encryptionCertificate);
        ReleaseObject(ref files);
        base.cj();
    }

    /// <summary>
    /// e and c forward lk.a to the static b and a, which pass it on to sbx200t.
    /// </summary>
    public static void e()
    {
        sbx200y.b(sbx200y.lk.a);
    }

    public static void c()
    {
        sbx200y.a(sbx200y.lk.a);
    }

    /// <summary>
    /// Starts an empty archive of the given type. Failure after the writer is built closes it again
    /// and passes the exception with a message to sbx200ki.a, so the instance returns to having no
    /// archive.
    /// </summary>
    [sbx200jg("CreateNew")]
    public void f(int type)
    {
        if (archive != null)
        {
            sbx200jo.b(0x100003, "The archive is already open");
        }
        CreateArchiveObject(type);
        files.akq = true;
        try
        {
            files.Clear();
        }
        finally
        {
            files.akq = false;
        }
        try
        {
            switch (archiveType)
            {
                case 1:
                    ((SBArcZip.TElZipWriter)(archive)).CreateArchive();
                    break;
                case 4:
                case 5:
                case 6:
                    ((SBArcTar.TElTarWriter)(archive)).CreateArchive();
                    break;
                case 2:
                    ((SBArcGZip.TElGZipWriter)(archive)).CreateArchive();
                    break;
                case 3:
                    ((SBArcBZip2.TElBZip2Writer)(archive)).CreateArchive();
                    break;
            }
            // An empty name makes Save treat any target as a new file, so an existing file at the
            // target is refused.
            archiveFileName = "";
        }
        catch (Exception e)
        {
            ai();
            sbx200ki.a(e, "Failed to create the archive");
        }
    }

    /// <summary>
    /// Opens an existing archive file for editing. Only ZIP and the three TAR kinds can be edited;
    /// type 2 or 3 is passed to sbx200jo.b before any writer is created.
    /// </summary>
    [sbx200jg("Open")]
    public void a(int type, string fileName)
    {
        if (archive != null)
        {
            sbx200jo.b(0x100003, "The archive is already open");
        }
        switch (type)
        {
            case 2:
            case 3:
                sbx200jo.b(40894473, "This type of archive is not modifying");
                break;
        }
        if (sbx200jo.y(fileName))
        {
            sbx200jo.b(0x100001, "The filename is not set");
        }
        // The existence check runs before CreateArchiveObject, so a missing file leaves no writer
        // behind.
        if (!File.Exists(fileName))
        {
            sbx200jo.b(40894465, "The archive file does not exist");
        }
        CreateArchiveObject(type);
        try
        {
            archive.Open(fileName, false);
            // The name is recorded only after Open succeeds, and LoadFileList then fills files
            // from the opened writer.
            archiveFileName = fileName;
            LoadFileList();
        }
        catch (Exception e)
        {
            ai();
            sbx200ki.a(e, "Failed to open the archive");
        }
    }

    /// <summary>
    /// Stream counterpart of Open; archiveFileName stays empty, so Save cannot write back in place.
    /// </summary>
    [sbx200jg("OpenStream")]
    public void a(int type, Stream stream)
    {
        if (archive != null)
        {
            sbx200jo.b(0x100003, "The archive is already open");
        }
        switch (type)
        {
            case 2:
            case 3:
                sbx200jo.b(40894473, "This type of archive is not modifying");
                break;
        }
        if (stream == null)
        {
            sbx200jo.b(0x100001, "No input stream provided");
        }
        CreateArchiveObject(type);
        try
        {
            archive.Open(stream);
            archiveFileName = "";
            LoadFileList();
        }
        catch (Exception e)
        {
            ai();
            sbx200ki.a(e, "Failed to open the archive");
        }
    }

    /// <summary>
    /// A null or empty byte array is refused before any writer is created.
    /// </summary>
    [sbx200jg("OpenBytes")]
    public void a(int type, byte[] bytes)
    {
        if (archive != null)
        {
            sbx200jo.b(0x100003, "The archive is already open");
        }
        switch (type)
        {
            case 2:
            case 3:
                sbx200jo.b(40894473, "This type of archive is not modifying");
                break;
        }
        if ((bytes == null) || (bytes.Length == 0))
        {
            sbx200jo.b(0x100001, "No input stream provided");
        }
        CreateArchiveObject(type);
        // The stream built from the bytes is kept in bytesStream rather than a local, so it stays
        // alive until Close releases it.
        bytesStream = sbx200ki.b(bytes);
        try
        {
            archive.Open(bytesStream);
            archiveFileName = "";
            LoadFileList();
        }
        catch (Exception e)
        {
            ai();
            sbx200ki.a(e, "Failed to open the archive");
        }
    }

    /// <summary>
    /// Queues a file from disk under an archive path; nothing is read until Save. For ZIP and TAR
    /// the missing parent folders are queued first, so they precede the file in files.
    /// </summary>
    [sbx200jg("AddFile")]
    public int a(string path, string localPath)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (!File.Exists(localPath))
        {
            sbx200jo.b(40894465, "The source file does not exist");
        }
        // A GZip or BZip2 archive already holding an entry is refused, since those formats take a
        // single file.
        if ((archiveType == 2 || archiveType == 3) && (files.Count > 0))
        {
            sbx200jo.b(40894474, "This type of archive can contain only one file");
        }
        if (!(archiveType == 2 || archiveType == 3))
        {
            AddParentFolders(SBStrUtils.__Global.ZipPathCutLastComponent(path));
        }
        sbx200hq En = new sbx200hq();
        try
        {
            // Slashes in the archive path are normalized before storing, so later lookups must use
            // the normalized form.
            En.ebj = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
            En.LocalPath = localPath;
            En.DataSource = 0;
            En.Action = 0;
            En.ebw = true;
        }
        catch (Exception)
        {
            ReleaseObject(ref En);
            throw;
        }
        // Returns whatever files.d gives back for the added entry.
        int result = files.d(En);
        return result;
    }

    /// <summary>
    /// Queues an entry whose content is FileStream at save time (DataSource 1); unlike AddFile, no
    /// local file is checked.
    /// </summary>
    [sbx200jg("AddVirtual")]
    public int h(string path)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (sbx200jo.y(path))
        {
            sbx200jo.b(0x100002, "The source filename is empty");
        }
        if ((archiveType == 2 || archiveType == 3) && (files.Count > 0))
        {
            sbx200jo.b(40894474, "This type of archive can contain only one file");
        }
        if (!(archiveType == 2 || archiveType == 3))
        {
            AddParentFolders(SBStrUtils.__Global.ZipPathCutLastComponent(path));
        }
        sbx200hq En = new sbx200hq();
        try
        {
            En.ebj = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
            En.DataSource = 1;
            En.Action = 0;
            En.ebw = true;
        }
        catch (Exception)
        {
            ReleaseObject(ref En);
            throw;
        }
        int result = files.d(En);
        return result;
    }

    /// <summary>
    /// Queues files from a local folder or wildcard pattern under an archive path. For GZip and
    /// BZip2 it stops after the first file, and folders are never added for them.
    /// </summary>
    [sbx200jg("AddFiles")]
    public void a(string path, string localPath, bool recursive)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if ((archiveType == 2 || archiveType == 3) && (files.Count > 0))
        {
            sbx200jo.b(40894474, "This type of archive can contain only one file");
        }
        string basePath = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
        SBDiskFSAdapter.TElDiskFileSystemAdapter fs = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
        SBCustomFSAdapter.TElVFSEntryInformationList list = null;
        try
        {
            string mask;
            string mainDir = null;
            // Only a backslash counts as a separator in localPath.
            int pos = SBStrUtils.__Global.StringLastIndexOf(localPath, '\\');
            // A wildcard splits localPath at the last backslash. Example: "C:\data\*.txt" gives
            // mainDir "C:\data\" and mask "*.txt"; "*.txt" with no backslash gives an empty
            // mainDir and the whole string as mask.
            if ((SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0))
            {
                if (pos >= 0)
                {
                    mainDir = SBStrUtils.__Global.StringSubstring(localPath, 0, pos + 1);
                    mask = SBStrUtils.__Global.StringSubstring(localPath, pos + 1);
                }
                else
                {
                    mainDir = "";
                    mask = localPath;
                }
            }
            else
            {
                // Without wildcards, an existing folder is added as a folder entry itself, and
                // basePath becomes path joined with the folder's last name, so "C:\src" under
                // "backup" yields entries under "backup" joined with "src".
                if (!(archiveType == 2 || archiveType == 3) && fs.DirectoryExists(localPath))
                {
                    sbx200hq ent = new sbx200hq();
                    try
                    {
                        basePath = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path),
                            SBStrUtils.__Global.PathLastComponent(localPath));
                        ent.ebj = basePath;
                        ent.LocalPath = mainDir;
                        ent.DataSource = 0;
                        ent.Action = 0;
                        ent.ebn = true;
                        ent.ebw = true;
                        files.Add(ent);
                    }
                    finally
                    {
                        ReleaseObject(ref ent);
                    }
                }
                // Without wildcards, localPath is enumerated as a folder with mask "*".
                mainDir = localPath;
                mask = "*";
            }
            int status;
            // A non-zero status from the enumeration is passed on to sbx200jo.b with its own value
            // as the code.
            status = fs.EnumDirectoryEntries(mainDir, mask, recursive, out list);
            if (status != 0)
            {
                sbx200jo.b(status, "Failed to enumerate directory");
            }
            int m;
            for (m = 0; m <= list.Count - 1; m++)
            {
                // Files are always taken; folders only for ZIP and TAR, and only when recursive,
                // since the next check drops folders otherwise.
                if ((list[m].FileType == SBCustomFSAdapter.TSBFileType.sftFile) ||
                    ((list[m].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) && !(archiveType == 2 || archiveType == 3)))
                {
                    if ((!recursive) && (list[m].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory))
                    {
                        continue;
                    }
                    // With a narrowing mask, parent folders of each match are added explicitly;
                    // with "*" or "*.*" this step is skipped.
                    if (!(mask == "*") && (!(mask == "*.*")) && !(archiveType == 2 || archiveType == 3))
                    {
                        AddParentFolders(SBStrUtils.__Global.ZipPathConcatenate(basePath,
                            SBStrUtils.__Global.PathCutLastComponent(list[m].FullName)));
                    }
                    sbx200hq ent = new sbx200hq();
                    try
                    {
                        // The archive path is basePath joined with the entry's relative FullName,
                        // and the local path is mainDir joined with the same FullName, so the
                        // folder layout is kept.
                        ent.ebj = SBStrUtils.__Global.ZipPathConcatenate(basePath, list[m].FullName);
                        ent.LocalPath = SBStrUtils.__Global.PathConcatenate(mainDir, list[m].FullName);
                        ent.DataSource = 0;
                        ent.Action = 0;
                        ent.ebw = true;
                        if (list[m].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)
                        {
                            ent.ebn = true;
                        }
                        files.Add(ent);
                        if (archiveType == 2 || archiveType == 3)
                        {
                            // The return still runs the finally blocks, releasing the entry, the
                            // list and the file system adapter.
                            return;
                        }
                    }
                    finally
                    {
                        ReleaseObject(ref ent);
                    }
                }
            }
        }
        finally
        {
            ReleaseObject(ref list);
            ReleaseObject(ref fs);
        }
    }

    /// <summary>
    /// Queues an empty folder with ebn set; GZip and BZip2 archives are refused because they cannot
    /// hold folders.
    /// </summary>
    [sbx200jg("AddEmptyDir")]
    public int i(string path)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (sbx200jo.y(path))
        {
            sbx200jo.b(0x100002, "The source folder name is empty");
        }
        if (archiveType == 2 || archiveType == 3)
        {
            sbx200jo.b(40894480, "This type of archive cannot contain folders");
        }
        if (!(archiveType == 2 || archiveType == 3))
        {
            AddParentFolders(SBStrUtils.__Global.ZipPathCutLastComponent(path));
        }
        sbx200hq En = new sbx200hq();
        try
        {
            En.ebj = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
            En.DataSource = 0;
            En.Action = 0;
            En.ebn = true;
            En.ebw = true;
        }
        catch (Exception)
        {
            ReleaseObject(ref En);
            throw;
        }
        int result = files.d(En);
        return result;
    }

    /// <summary>
    /// Marks an existing archive entry to be replaced from a local file at the next save (Action 2,
    /// DataSource 0). The entry must have ebx set; one that has only been queued by an add method
    /// is refused.
    /// </summary>
    [sbx200jg("UpdateFile")]
    public void b(string path, string localPath)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (!File.Exists(localPath))
        {
            sbx200jo.b(40894465, "The source file does not exist");
        }
        if (archiveType == 2 || archiveType == 3)
        {
            sbx200jo.b(40894473, "This type of archive is not modifying");
        }
        // The lookup uses the normalized path and is case-sensitive, so the path must match the
        // stored spelling.
        sbx200hq entry = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
        if (entry != null)
        {
            if (!(entry.ebx))
            {
                sbx200jo.b(40894476, "Cannot update new file in archive");
            }
            entry.LocalPath = localPath;
            entry.DataSource = 0;
            entry.Action = 2;
        }
        else
        {
            sbx200jo.b(40894475, "The specified file was not found in archive");
        }
    }

    /// <summary>
    /// Like UpdateFile, but the new content comes from FileStream at save time (DataSource 1), and
    /// no local file is checked.
    /// </summary>
    [sbx200jg("UpdateVirtual")]
    public void j(string path)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (archiveType == 2 || archiveType == 3)
        {
            sbx200jo.b(40894473, "This type of archive is not modifying");
        }
        sbx200hq entry = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
        if (entry != null)
        {
            if (!(entry.ebx))
            {
                sbx200jo.b(40894476, "Cannot update new file in archive");
            }
            entry.DataSource = 1;
            entry.Action = 2;
        }
        else
        {
            sbx200jo.b(40894475, "The specified file was not found in archive");
        }
    }

    /// <summary>
    /// Synchronises an archive folder with a local folder or pattern: matched archive entries are
    /// marked for replacement, unmatched local files are optionally queued as new, and archive
    /// entries with no local match are optionally marked for removal.
    /// </summary>
    [sbx200jg("UpdateFiles")]
    public void a(string path, string localPath, bool addMissing, bool removeMissing, bool recursive)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (archiveType == 2 || archiveType == 3)
        {
            sbx200jo.b(40894473, "This type of archive is not modifying");
        }
        string basePath = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
        string mask;
        SBDiskFSAdapter.TElDiskFileSystemAdapter fs = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
        SBCustomFSAdapter.TElVFSEntryInformationList list = null;
        try
        {
            string mainDir;
            int pos = SBStrUtils.__Global.StringLastIndexOf(localPath, '\\');
            if ((SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0))
            {
                if (pos >= 0)
                {
                    mainDir = SBStrUtils.__Global.StringSubstring(localPath, 0, pos + 1);
                    mask = SBStrUtils.__Global.StringSubstring(localPath, pos + 1);
                }
                else
                {
                    mainDir = "";
                    mask = localPath;
                }
            }
            else
            {
                // Unlike AddFiles, a source folder only extends basePath here; no entry for the
                // folder itself is created.
                if (!(archiveType == 2 || archiveType == 3) && fs.DirectoryExists(localPath))
                {
                    basePath = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path),
                                SBStrUtils.__Global.PathLastComponent(localPath));
                }
                mainDir = localPath;
                mask = "*";
            }
            int status;
            status = fs.EnumDirectoryEntries(mainDir, mask, recursive, out list);
            if (status != 0)
            {
                sbx200jo.b(status, "Failed to enumerate directory");
            }
            int m;
            for (m = 0; m <= list.Count - 1; m++)
            {
                if (!((list[m].FileType == SBCustomFSAdapter.TSBFileType.sftFile) ||
                ((list[m].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory))))
                {
                    continue;
                }
                if ((!recursive) && (list[m].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory))
                {
                    continue;
                }
                // Case-sensitive lookup through FindFile, so a local file whose name differs only
                // in case counts as missing.
                sbx200hq ent = FindFile(SBStrUtils.__Global.ZipPathConcatenate(basePath, list[m].FullName));
                if (ent != null)
                {
                    // Only entries with ebx set are updated; an entry already queued as new is
                    // left as it is.
                    if (ent.ebx)
                    {
                        ent.LocalPath = SBStrUtils.__Global.PathConcatenate(mainDir, list[m].FullName);
                        ent.DataSource = 0;
                        ent.Action = 2;
                        // The local file's modification time is copied into ebt.
                        ent.ebt = list[m].DateModified;
                    }
                }
                else
                {
                    // Missing files are queued as new only when addMissing is set, with parent
                    // folders added for narrowing masks as in AddFiles.
                    if (addMissing)
                    {
                        if (!(mask == "*") && (!(mask == "*.*")))
                        {
                            AddParentFolders(SBStrUtils.__Global.ZipPathConcatenate(basePath,
                                SBStrUtils.__Global.PathCutLastComponent(list[m].FullName)));
                        }
                        ent = new sbx200hq();
                        try
                        {
                            ent.ebj = SBStrUtils.__Global.ZipPathConcatenate(basePath, list[m].FullName);
                            ent.LocalPath = SBStrUtils.__Global.PathConcatenate(mainDir, list[m].FullName);
                            ent.DataSource = 0;
                            ent.Action = 0;
                            ent.ebw = true;
                            files.Add(ent);
                        }
                        finally
                        {
                            ReleaseObject(ref ent);
                        }
                    }
                }
            }
        }
        finally
        {
            ReleaseObject(ref list);
            ReleaseObject(ref fs);
        }
        // After the pass, entries that still have Action 1 were not matched (matched ones became
        // Action 2), so those within the synced scope are marked for removal.
        if (removeMissing)
        {
            files.akq = true;
            try
            {
                for (int m = 0; m <= files.Count - 1; m++)
                {
                    if (files.a(m).Action == 1)
                    {
                        if (files.a(m).Directory)
                        {
                            // Folders: without recursion only the folder equal to basePath,
                            // ignoring case; with recursion every folder whose path starts with
                            // basePath plus a separator.
                            if (
                                ((!recursive) && SBStrUtils.__Global.StringEquals(files.a(m).Path, basePath, true)) ||
                                (recursive && SBStrUtils.__Global.StringStartsWith(files.a(m).Path, SBStrUtils.__Global.ZipPathNormalizeSlashes(basePath + "\\"), true))
                                )
                            {
                                files.a(m).Action = 3;
                            }
                        }
                        else
                        {
                            // Files: the containing folder must equal basePath, or start with it
                            // when recursive, and the file name must match the mask. Example: with
                            // basePath "docs" and mask "*.txt", "docs/a.txt" is marked but
                            // "docs/a.md" is kept.
                            string folder = SBStrUtils.__Global.ZipPathCutLastComponent(files.a(m).Path);
                            if (
                                (((!recursive) && SBStrUtils.__Global.StringEquals(folder, basePath, false)) ||
                                (recursive && SBStrUtils.__Global.StringStartsWith(folder, SBStrUtils.__Global.ZipPathNormalizeSlashes(basePath + "\\"), false))) &&
                                SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(files.a(m).Path), mask, false)
                                )
                            {
                                files.a(m).Action = 3;
                            }
                        }
                    }
                }
            }
            finally
            {
                files.akq = false;
            }
        }
    }

    /// <summary>
    /// Drops queued new entries that match the mask and marks matching existing entries with Action
    /// 3; the removal takes effect at the next save.
    /// </summary>
    [sbx200jg("Remove")]
    public void k(string mask)
    {
        if (archive == null)
        {
            sbx200jo.b(0x100003, "The archive is not opened");
        }
        if (sbx200jo.y(mask))
        {
            sbx200jo.b(0x100002, "The source filename is empty");
        }
        int m = 0;
        while (m < files.Count)
        {
            if (SBStrUtils.__Global.PathMatchesMask(files.a(m).Path, mask, false))
            {
                // RemoveAt shifts the next entry into index m, so m advances only when the current
                // entry stays in the list.
                if (files.a(m).NewFile)
                {
                    files.RemoveAt(m);
                }
                else
                {
                    files.a(m).Action = 3;
                    m++;
                }
            }
            else
            {
                m++;
            }
        }
    }

    /// <summary>
    /// Writes the archive to fileName, in place when fileName equals the opened file's name,
    /// ignoring case.
    /// </summary>
    [sbx200jg("Save")]
    public void l(string fileName)
    {
        if (signingCertificate != null)
        {
            throw new sbx200n("Archive signing not yet implemented");
        }
        if (sbx200jo.y(fileName))
        {
            sbx200jo.b(0x100001, "The filename is not set");
        }
        // Any other existing file is refused instead of being overwritten.
        if (!SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true) && File.Exists(fileName))
        {
            sbx200jo.b(40894478, "The output file with this name already exists");
        }
        // Encryption types 2 to 4 are accepted only for ZIP.
        if ((archiveType != 1) && (encryptionType != 0) && (encryptionType != 1))
        {
            sbx200jo.b(0x100001, "Unsupported encryption type");
        }

        // Encryption is applied before ProcessFiles, and both before Compress, so the writer sees
        // the final settings and entries when it compresses. GZip and BZip2 are already written
        // inside ProcessFiles, which is why the switches below have no case for them.
        ApplyEncryptionSettings();
        ProcessFiles(fileName, (Stream)null);
        if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true))
        {
            switch (archiveType)
            {
                case 4:
                case 5:
                case 6:
                    ((SBArcTar.TElTarWriter)(archive)).Compress();
                    break;
                case 1:
                    ((SBArcZip.TElZipWriter)(archive)).Compress();
                    break;
            }
        }
        else
        {
            switch (archiveType)
            {
                case 4:
                case 5:
                case 6:
                    ((SBArcTar.TElTarWriter)(archive)).Compress(fileName);
                    break;
                case 1:
                    ((SBArcZip.TElZipWriter)(archive)).Compress(fileName);
                    break;
            }
        }
        // The list is rebuilt from the writer after saving, dropping the pending actions that have
        // just been applied.
        LoadFileList();
    }

    /// <summary>
    /// Stream counterpart of Save; the same encryption rule applies, but there is no file-name or
    /// existence check.
    /// </summary>
    [sbx200jg("SaveStream")]
    public void b(Stream stream)
    {
        if (signingCertificate != null)
        {
            throw new sbx200n("Archive signing not yet implemented");
        }
        if ((archiveType != 1) && (encryptionType != 0) && (encryptionType != 1))
        {
            sbx200jo.b(0x100001, "Unsupported encryption type");
        }
        ApplyEncryptionSettings();
        // Passing an empty file name makes the single-file kinds compress into stream inside
        // ProcessFiles.
        ProcessFiles("", stream);
        switch (archiveType)
        {
            case 4:
            case 5:
            case 6:
                ((SBArcTar.TElTarWriter)(archive)).Compress(stream);
                break;
            case 1:
                ((SBArcZip.TElZipWriter)(archive)).Compress(stream);
                break;
        }
        LoadFileList();
    }

    /// <summary>
    /// Saves through SaveStream into a MemoryStream and returns its content obtained from
    /// sbx200ki.a; the stream is released even if saving fails.
    /// </summary>
    [sbx200jg("SaveBytes")]
    public byte[] ah()
    {
        MemoryStream ms = new MemoryStream();
        try
        {
            b((Stream)ms);
            return sbx200ki.a((Stream)ms);
        }
        finally
        {
            ReleaseObject(ref ms);
        }
    }

    /// <summary>
    /// Empties the entry list, releases the stream kept by OpenBytes and closes and releases the
    /// writer, leaving archive null so a new open is allowed.
    /// </summary>
    [sbx200jg("Close")]
    public void ai()
    {
        files.akq = true;
        try
        {
            files.Clear();
        }
        finally
        {
            files.akq = false;
        }
        if (bytesStream != null)
        {
            ReleaseObject(ref bytesStream);
            bytesStream = null;
        }
        // archive is used without a null check, so Close needs an open archive; cj and the failure
        // paths of the open methods call it only after a writer has been created.
        archive.Close();
        ReleaseObject(ref archive);
        archive = null;
    }

    /// <summary>
    /// Read-only; the type changes only through the create and open methods.
    /// </summary>
    [sbx200jl("ArchiveTypeEnum")]
    public int ArchiveType
    {
        get
        {
            return h();
        }
    }

    /// <summary>
    /// Takes effect for the next writer created, since the level is copied only in
    /// CreateArchiveObject.
    /// </summary>
    public int CompressionLevel
    {
        get
        {
            return j();
        }
        set
        {
            b(value);
        }
    }

    [sbx200jl("ArchiveEncryptionType")]
    public int EncryptionType
    {
        get
        {
            return k();
        }
        set
        {
            c(value);
        }
    }

    public string EncryptionAlgorithm
    {
        get
        {
            return m();
        }
        set
        {
            c(value);
        }
    }

    public string EncryptionPassword
    {
        get
        {
            return n();
        }
        set
        {
            d(value);
        }
    }

    public sbx200w EncryptionCertificate
    {
        get
        {
            return o();
        }
        set
        {
            a(value);
        }
    }

    public Stream FileStream
    {
        get
        {
            return p();
        }
        set
        {
            a(value);
        }
    }

    /// <summary>
    /// Stored through a(byte[]), which keeps the result of CloneArray for the given array.
    /// </summary>
    public byte[] FileData
    {
        get
        {
            return r();
        }
        set
        {
            a(value);
        }
    }

    public sbx200w SigningCertificate
    {
        get
        {
            return s();
        }
        set
        {
            b(value);
        }
    }

    /// <summary>
    /// The getter returns the internal storage list or null, not the list that was assigned.
    /// </summary>
    public sbx200u SigningChain
    {
        get
        {
            return t();
        }
        set
        {
            a(value);
        }
    }

    public string DecryptionPassword
    {
        get
        {
            return u();
        }
        set
        {
            e(value);
        }
    }

    /// <summary>
    /// Same as SigningChain: the getter returns the internal storage list or null.
    /// </summary>
    public sbx200u DecryptionCertificates
    {
        get
        {
            return v();
        }
        set
        {
            b(value);
        }
    }

    public bool NewArchive
    {
        get
        {
            return w();
        }
    }

    public bool Opened
    {
        get
        {
            return x();
        }
    }

    public sbx200v Files
    {
        get
        {
            return y();
        }
    }

    /// <summary>
    /// Each event's add and remove accessors combine and remove handlers on its protected delegate
    /// field; removing the last handler leaves the field null.
    /// </summary>
    [sbx200jj("PrepareFile")]
    public event sbx200j6 OnPrepareFile
    {
        add
        {
            onPrepareFile = (sbx200j6)System.Delegate.Combine(onPrepareFile, (System.Delegate)value);
        }
        remove
        {
            onPrepareFile = (sbx200j6)System.Delegate.Remove(onPrepareFile, (System.Delegate)value);
        }
    }

    [sbx200jj("BeforeCompressFile")]
    public event sbx200j7d OnBeforeCompressFile
    {
        add
        {
            onBeforeCompressFile = (sbx200j7d)System.Delegate.Combine(onBeforeCompressFile, (System.Delegate)value);
        }
        remove
        {
            onBeforeCompressFile = (sbx200j7d)System.Delegate.Remove(onBeforeCompressFile, (System.Delegate)value);
        }
    }

    [sbx200jj("AfterCompressFile")]
    public event sbx200j8 OnAfterCompressFile
    {
        add
        {
            onAfterCompressFile = (sbx200j8)System.Delegate.Combine(onAfterCompressFile, (System.Delegate)value);
        }
        remove
        {
            onAfterCompressFile = (sbx200j8)System.Delegate.Remove(onAfterCompressFile, (System.Delegate)value);
        }
    }

    [sbx200jj("Progress")]
    public event sbx200kb OnProgress
    {
        add
        {
            onProgress = (sbx200kb)System.Delegate.Combine(onProgress, (System.Delegate)value);
        }
        remove
        {
            onProgress = (sbx200kb)System.Delegate.Remove(onProgress, (System.Delegate)value);
        }
    }

    [sbx200jj("RecipientFound")]
    public event sbx200kc OnRecipientFound
    {
        add
        {
            onRecipientFound = (sbx200kc)System.Delegate.Combine(onRecipientFound, (System.Delegate)value);
        }
        remove
        {
            onRecipientFound = (sbx200kc)System.Delegate.Remove(onRecipientFound, (System.Delegate)value);
        }
    }

    [sbx200jj("DecryptionPasswordNeeded")]
    public event sbx200kd OnDecryptionPasswordNeeded
    {
        add
        {
            onDecryptionPasswordNeeded = (sbx200kd)System.Delegate.Combine(onDecryptionPasswordNeeded, (System.Delegate)value);
        }
        remove
        {
            onDecryptionPasswordNeeded = (sbx200kd)System.Delegate.Remove(onDecryptionPasswordNeeded, (System.Delegate)value);
        }
    }

    /// <summary>
    /// Returns the shared lk instance for this type.
    /// </summary>
    public override sbx200t.lj cd()
    {
        return sbx200y.lk.a;
    }

    public static void b(sbx200t.lj info)
    {
        sbx200t.b(info);
    }

    public static void a(sbx200t.lj info)
    {
        sbx200t.a(info);
    }

    /// <summary>
    /// Per-type helper with a single shared instance: ce reports the sbx200y type, cf builds a new
    /// instance from its two arguments, and cg and ch forward this instance to the static b and a.
    /// </summary>
    public class lk : sbx200kg.li
    {
        /// <summary>
        /// Created once in the static constructor; the protected constructor keeps outside code
        /// from making more.
        /// </summary>
        public static readonly sbx200y.lk a;

        protected lk()
        {
        }

        static lk()
        {
            a = new sbx200y.lk();
        }

        public override System.Type ce()
        {
            return typeof(sbx200y);
        }

        /// <summary>
        /// Passes both arguments to the sbx200y constructor, which keeps the first one as owner
        /// only when it is an sbx200x.
        /// </summary>
        public override object cf(object A_0, object A_1)
        {
            return new sbx200y(A_0, A_1);
        }

        public override void cg()
        {
            sbx200y.b(this);
        }

        public override void ch()
        {
            sbx200y.a(this);
        }
    }
}
