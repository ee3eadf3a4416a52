/*
 * Stores an Office package in a ZIP archive and serves its parts as streams. TElOfficeZipPackage
 * opens a ZIP reader on a caller's stream and takes its compression level from the content-types
 * entry. It builds the part list by walking the archive directory, treating a directory of
 * numbered pieces as a single part. Part streams are extracted on demand into temporary streams
 * and tracked as TElOfficeZipStreamInfo records, alongside a list of deleted paths. Read-only
 * streams can be released early; written ones stay until Flush copies the new package over the
 * source and reopens the reader, or until Close discards them.
 */
namespace SBOfficePackage
{
    using System;
    using System.Runtime.CompilerServices;
    using System.IO;
    using SBOfficeCommon;
    using SBArcZip;
    using SBStringList;
    using SBLists;
    using SBUtils;
    using SBStrUtils;
    using SBStreams;
    using SBOfficeXMLCore;
    using SBBaseClasses;
    using static SBUtils.__Global;
    using static SBStrUtils.__Global;
    using static SBStreams.__Global;
    using static SBOfficeXMLCore.__Global;

    /// <summary>
    /// One open part stream: its path, the archive entry it came from (null for a newly created
    /// part), whether it is read-only, and whether the temporary stream is freed when closed.
    /// </summary>
    internal class TElOfficeZipStreamInfo : TSBDisposableBase
    {
        private Stream FStream;
        private TElZipArchiveDirectoryEntry FArchiveEntry;
        private string FPath;
        private bool FFreeOnClose;
        private bool FIsReadOnly;
        private bool FCustomData;

        public TElOfficeZipStreamInfo() : base()
        {
            FPath = EmptyString;
            FStream = null;
            FArchiveEntry = null;
            FFreeOnClose = false;
            FIsReadOnly = false;
            FCustomData = false;
        }
        /// <summary>
        /// Drops the stream reference without freeing it; the package releases the stream itself
        /// through DoCloseTemporaryStream with FreeOnClose.
        /// </summary>
        public override void Destroy()
        {
            ReleaseString(ref FPath);
            FStream = null;
            FArchiveEntry = null;
            base.Destroy();
        }



        public bool FreeOnClose { get => FFreeOnClose; set => FFreeOnClose = value; }
        public Stream Stream { get => FStream; set => FStream = value; }
        public TElZipArchiveDirectoryEntry ArchiveEntry { get => FArchiveEntry; set => FArchiveEntry = value; }
        public string Path { get => FPath; set => FPath = value; }
        public bool IsReadOnly { get => FIsReadOnly; set => FIsReadOnly = value; }
        public bool CustomData { get => FCustomData; set => FCustomData = value; }
    }

    /// <summary>
    /// Path, stream and read-only flag for a part. Unlike the zip record, it frees its stream on
    /// destroy.
    /// </summary>
    internal class TElOfficeDirectoryStreamInfo : TSBDisposableBase
    {

        private Stream FStream;
        private string FPath;
        private bool FIsReadOnly;

        public TElOfficeDirectoryStreamInfo() : base()
        {
            FPath = EmptyString;
            FStream = null;
            FIsReadOnly = false;
        }

        public override void Destroy()
        {
            object Obj = FStream;
            FreeAndNil(ref Obj);
            FStream = (Stream)Obj;
            ReleaseString(ref FPath);
            base.Destroy();
        }

        public Stream Stream { get => FStream; set => FStream = value; }
        public string Path { get => FPath; set => FPath = value; }
        public bool IsReadOnly { get => FIsReadOnly; set => FIsReadOnly = value; }
    }

    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElOfficeZipPackage : TElOfficePackage
    {
        protected internal Stream FStream;
        protected internal long FStreamOffset;
        protected internal bool FOwnStream;
        protected internal TElZipReader FZipReader;
        /// <summary>
        /// Holds TElOfficeZipStreamInfo records, at most one per path, because CreateStream rejects
        /// duplicates and GetStream reuses an existing record.
        /// </summary>
        protected internal ArrayList FStreamList;
        /// <summary>
        /// Paths of archive entries removed since the last Flush. GetStream returns null for them
        /// even though the reader still lists them.
        /// </summary>
        protected internal TElStringList FDeletedPathes;
        protected internal Stream FZipPackageStream;
        protected internal int FCompressionLevel;
        protected internal bool FOwnZipPackageStream;

        /// <summary>
        /// Supplies an entry's input stream on request by opening the part under the entry's path
        /// and rewinding it, so compression reads the whole content.
        /// </summary>
        private void HandleCompressionStreamNeeded(object Sender, TElZipArchiveDirectoryEntry Entry, ref Stream Stream)
        {
            Stream = GetStream(Entry.Path);
            if (Stream != null)
                Stream.Position = 0;

            Entry.InputStream = Stream;
        }
        /// <summary>
        /// Pairs with the handler above: closes the stream it supplied and clears the entry's
        /// reference. A writable stream stays cached because CloseStream ignores non-read-only
        /// records.
        /// </summary>
        private void HandleCompressionFinished(object Sender, TElZipArchiveDirectoryEntry Entry)
        {
            if (Entry.InputStream != null)
            {
                CloseStream(Entry.InputStream);
                Entry.InputStream = null;
            }
        }

        /// <summary>
        /// Registers a new writable temporary stream for a part. Any earlier deletion of the same
        /// path is undone, so a deleted part can be recreated.
        /// </summary>
        protected internal override Stream CreateStream(string Path, long ExpectedStreamSize)
        {
            Stream Result = null;
            TElOfficeZipStreamInfo StreamInfo;
            bool FreeOnClose;
            int I;

            FreeOnClose = false;

            if (FIsReadOnly)
            {
                throw new EElOfficePackageError(733700, "Failed to create part stream (package is read-only)");
            }

            I = FDeletedPathes.IndexOf(Path);
            if (I >= 0)
            {
                FDeletedPathes.RemoveAt(I);
            }

            // Only streams opened since the last Flush are checked here, not archive entries.
            // Creating a path that exists in the archive but is not yet open is therefore allowed.
            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
                {
                    throw new EElOfficePackageError(733707, "The stream already exists ({0})", Path);
                }
            }

            DoCreateTemporaryStream(ExpectedStreamSize, ref Result, ref FreeOnClose);

            // If no temporary stream was supplied, nothing is registered and null goes back to the
            // caller.
            if (Result == null)
            {
                return Result;
            }

            StreamInfo = new TElOfficeZipStreamInfo();
            StreamInfo.Stream = Result;
            StreamInfo.FreeOnClose = FreeOnClose;
            StreamInfo.CustomData = false;
            StreamInfo.ArchiveEntry = null;
            StreamInfo.Path = Path;
            // Marked writable so CloseStream keeps it; its content must survive until Flush or
            // Close.
            StreamInfo.IsReadOnly = false;

            FStreamList.Add(StreamInfo);

            return Result;
        }

        /// <summary>
        /// Returns a cached or freshly extracted copy of a part, rewound to position 0. It returns
        /// null when the path is deleted, absent from the archive, an incomplete piece set, or when
        /// no temporary stream could be made.
        /// </summary>
        protected internal override Stream GetStream(string Path, bool ReadOnly)
        {
            TElZipArchiveDirectoryEntry FirstPart;
            TElZipArchiveDirectoryEntry NextPart;
            TElOfficeZipStreamInfo streamInfo;
            long TotalPartsSize;

            int I;
            bool FreeOnClose;

            FreeOnClose = false;

            if ((FIsReadOnly == true) && (ReadOnly == false))
            {
                throw new EElOfficePackageError(733706, "Failed to open part stream for writing");
            }

            Stream Result = null;
            if (FDeletedPathes.IndexOf(Path) >= 0)
            {
                return Result;
            }
            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
                {

                    Result = (FStreamList[I] as TElOfficeZipStreamInfo).Stream;
                    Result.Position = 0;
                    // A write request upgrades a cached read-only record to writable, and it then
                    // stays until Flush or Close. A read request never downgrades it.
                    if ((ReadOnly == false) && ((FStreamList[I] as TElOfficeZipStreamInfo).IsReadOnly == true))
                    {
                        (FStreamList[I] as TElOfficeZipStreamInfo).IsReadOnly = false;
                    }
                    return Result;
                }
            }

            FirstPart = FZipReader.Directory.EntryWithPath(Path);

            if (FirstPart == null)
            {
                return Result;
            }

            if (FirstPart.IsDirectory == false)
            {
                // The temporary stream is sized from the entry's FileSize. It is registered before
                // extraction so later calls reuse it.
                DoCreateTemporaryStream((long)FirstPart.FileSize, ref Result, ref FreeOnClose);

                if (Result == null)
                {
                    return Result;
                }

                streamInfo = new TElOfficeZipStreamInfo();
                streamInfo.Stream = Result;
                streamInfo.FreeOnClose = FreeOnClose;
                streamInfo.CustomData = false;
                streamInfo.ArchiveEntry = FirstPart;
                streamInfo.Path = Path;
                streamInfo.IsReadOnly = ReadOnly;

                FStreamList.Add(streamInfo);

                // We need to stream extract, otherwise we will create memory explosion overflow on large object extraction
                FirstPart.ExtractionStream = Result;
                try
                {
                    FZipReader.Extract(FirstPart, EmptyString);
                }
                finally
                {
                    // Cleared in finally so the entry does not keep pointing at the temporary
                    // stream if extraction throws.
                    FirstPart.ExtractionStream = null;
                }
                
            }
            else
            {
                // A directory entry is a part split into numbered pieces: ordinary pieces 0, 1, …
                // followed by a final piece. The first pass only sums their sizes to size the
                // temporary stream.
                TotalPartsSize = 0;
                I = 0;

                NextPart = FirstPart.EntryWithPath(FormatLogicalItemSuffixName(I, false, true));

                while ((NextPart != null) && (NextPart.IsDirectory == false))
                {
                    TotalPartsSize = TotalPartsSize + (long)NextPart.FileSize;
                    I = I + 1;

                    NextPart = FirstPart.EntryWithPath(FormatLogicalItemSuffixName(I, false, true));
                }

                NextPart = FirstPart.EntryWithPath(FormatLogicalItemSuffixName(I, true, true));
                if ((NextPart == null) || (NextPart.IsDirectory == true))
                {
                    // Without a final piece the set is incomplete, so null is returned before
                    // anything is registered.
                    return Result;
                }

                TotalPartsSize = TotalPartsSize + (long)NextPart.FileSize;

                DoCreateTemporaryStream(TotalPartsSize, ref Result, ref FreeOnClose);

                if (Result == null)
                {
                    return Result;
                }

                streamInfo = new TElOfficeZipStreamInfo();
                streamInfo.Stream = Result;
                streamInfo.FreeOnClose = FreeOnClose;
                streamInfo.CustomData = false;
                streamInfo.ArchiveEntry = FirstPart;
                streamInfo.Path = Path;
                streamInfo.IsReadOnly = ReadOnly;

                FStreamList.Add(streamInfo);

                // The second pass extracts the pieces in order into the same stream, so their
                // contents are appended one after another.
                I = 0;
                NextPart = FirstPart.EntryWithPath(FormatLogicalItemSuffixName(I, false, true));

                while ((NextPart != null) && (NextPart.IsDirectory == false))
                {
                    NextPart.ExtractionStream = Result;
                    try
                    {
                        FZipReader.Extract(NextPart, EmptyString);
                    }
                    finally
                    {
                        NextPart.ExtractionStream = null;
                    }
                    I = I + 1;
                    NextPart = FirstPart.EntryWithPath(FormatLogicalItemSuffixName(I, false, true));
                }

                NextPart = FirstPart.EntryWithPath(FormatLogicalItemSuffixName(I, true, true));
                if ((NextPart != null) && (NextPart.IsDirectory == false))
                {
                    NextPart.ExtractionStream = Result;
                    try
                    {
                        FZipReader.Extract(NextPart, EmptyString);
                    }
                    finally
                    {
                        NextPart.ExtractionStream = null;
                    }

                }

            }
            // Rewinds after extraction has moved the position to the end.
            Result.Position = 0;

            return Result;
        }

        /// <summary>
        /// Releases the stream only if its record is read-only; writable streams are kept for
        /// Flush. An unknown stream is ignored, and the loop stops at the first match.
        /// </summary>
        protected internal override void CloseStream(Stream Stream)
        {
            TElOfficeZipStreamInfo streamInfo;
            int I;

            if (Stream == null)
            {
                return;
            }

            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                if ((FStreamList[I] as TElOfficeZipStreamInfo).Stream == Stream)
                {
                    streamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
                    if (streamInfo.IsReadOnly == true)
                    {
                        streamInfo.Stream = null;
                        DoCloseTemporaryStream(Stream, streamInfo.FreeOnClose);

                        FStreamList.RemoveAt(I);
                        object Obj = streamInfo;
                        FreeAndNil(ref Obj);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same rule as the stream overload, but the record is matched by path.
        /// </summary>
        protected internal override void CloseStream(string Path)
        {
            TElOfficeZipStreamInfo streamInfo;
            int I;

            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
                {
                    streamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
                    if (streamInfo.IsReadOnly == true)
                    {
                        DoCloseTemporaryStream(streamInfo.Stream, streamInfo.FreeOnClose);
                        streamInfo.Stream = null;

                        FStreamList.RemoveAt(I);
                        object Obj = streamInfo;
                        FreeAndNil(ref Obj);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Discards any open stream for the path, writable or not. The path is recorded as deleted
        /// only when the archive has an entry for it; a part that was only created needs no record.
        /// </summary>
        protected internal override void DeleteStream(string Path)
        {
            TElOfficeZipStreamInfo streamInfo;
            int I;
            TElZipArchiveDirectoryEntry FirstPart;

            if (FIsReadOnly == true)
            {
                throw new EElOfficePackageError(733701, "Failed to delete part stream (package is read-only)");
            }

            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                if ((FStreamList[I] as TElOfficeZipStreamInfo).Path == Path)
                {
                    streamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
                    DoCloseTemporaryStream(streamInfo.Stream, streamInfo.FreeOnClose);
                    streamInfo.Stream = null;

                    FStreamList.RemoveAt(I);
                    object Obj = streamInfo;
                    FreeAndNil(ref Obj);

                    break;
                }
            }

            // Prevents adding the same path twice to the deleted list.
            if (FDeletedPathes.IndexOf(Path) >= 0)
            {
                return;
            }

            FirstPart = FZipReader.Directory.EntryWithPath(Path);

            if (FirstPart == null)
            {
                return;
            }

            FDeletedPathes.Add(Path);
        }



        /// <summary>
        /// Turns a part URI into an archive path by normalizing slashes and removing one leading
        /// slash or backslash. A normalized "/a/b.xml" becomes "a/b.xml".
        /// </summary>
        protected internal override string GetPathFromURI(string URI)
        {
            string buf = PathNormalizeSlashes(URI);

            if ((buf != null) && (buf.Length > 0) && ((buf[0] == '\\') || (buf[0] == '/')))
            {
                buf = (buf).Substring(1);
            }

            return buf;
        }

        /// <summary>
        /// Places the relationships file in a "_rels" folder beside the part, named after the part
        /// plus ".rels". For "word/document.xml" that is "document.xml.rels" inside "word/_rels".
        /// An empty last component, as for the package root, gives ".rels" in "_rels".
        /// </summary>
        protected internal override string GetRelationshipsPath(string PartPath)
        {
            string BaseName;
            string Result;

            BaseName = PathLastComponent(PartPath);

            if (string.IsNullOrEmpty(BaseName))
            {
                Result = PathConcatenate("_rels", ".rels");
            }
            else
            {
                Result = PathConcatenate(PathConcatenate(PathCutLastComponent(PartPath), "_rels"), BaseName + ".rels");
            }

            return Result;
        }

        public TElOfficeZipPackage() : base()
        {
            FZipReader = new TElZipReader(null);
            FStreamList = new ArrayList();
            FDeletedPathes = new TElStringList();

            FStream = null;
            FStreamOffset = 0;
            FOwnStream = false;
            // 6 is also the fallback used by ExtractPackageInfo and restored by Close.
            FCompressionLevel = 6;
            FZipPackageStream = null;
            FOwnZipPackageStream = false;
        }

        public override TElOfficePackage.MetaClass GetMetaClass()
        {
            return SBOfficePackage.TElOfficeZipPackage.MetaClass.Instance;
        }

        public class MetaClass : TElOfficePackage.MetaClass
        {
            public static readonly TElOfficeZipPackage.MetaClass Instance;
            static MetaClass()
            {
                Instance = new SBOfficePackage.TElOfficeZipPackage.MetaClass();
            }
            protected MetaClass()
            {
            }
            public override System.Type ActualType()
            {
                return typeof(TElOfficeZipPackage);
            }
            public override object @new()
            {
                return new TElOfficeZipPackage();
            }
        }


        /// <summary>
        /// Close runs first because it still uses the stream list and the zip reader, which are
        /// freed afterwards.
        /// </summary>
        public override void Destroy()
        {
            if (FOpened)
            {
                Close();
            }

            object Obj = FDeletedPathes;
            FreeAndNil(ref Obj);
            FDeletedPathes = (TElStringList)Obj;
            Obj = FStreamList;
            FreeAndNil(ref Obj);
            FStreamList = (ArrayList)Obj;
            Obj = FZipReader;
            FreeAndNil(ref Obj);
            FZipReader = (TElZipReader)Obj;

            base.Destroy();
        }







        /// <summary>
        /// Copies the compression level of "[Content_Types].xml" so rewritten parts can use the
        /// same level as the source. Without that entry it falls back to 6.
        /// </summary>
        protected internal override void ExtractPackageInfo()
        {
            TElZipArchiveDirectoryEntry ContentOfTypesEntry;
            base.ExtractPackageInfo();

            ContentOfTypesEntry = FZipReader.Directory.EntryWithName("[Content_Types].xml");
            if (ContentOfTypesEntry != null)
                FCompressionLevel = (int)ContentOfTypesEntry.CompressionLevel;
            else
                FCompressionLevel = 6;

        }




        protected internal override void ReadParts()
        {
            // Starts the recursive part scan at the archive root.
            ReadPartsFromDirectoryEntry(FZipReader.Directory);
        }

        public void Open(Stream Stream)
        {
            Open(Stream, false, false);
        }

        public void Open(Stream Stream, bool OwnStream)
        {
            Open(Stream, OwnStream, false);
        }

        /// <summary>
        /// Close comes first so a package that is already open releases its streams and reader. The
        /// current position is kept as the start offset, so the archive may begin partway into the
        /// stream.
        /// </summary>
        public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
        {
            Close();

            FStream = Stream;
            FStreamOffset = Stream.Position;
            FOwnStream = OwnStream;
            FIsReadOnly = ReadOnly;

            // Set before the reader opens, because Close returns early when FOpened is false. The
            // Close in the catch block would otherwise skip cleanup.
            FOpened = true;
            try
            {
                FZipReader.Open(FStream);

                ExtractPackageInfo();
            }
            catch (System.Exception)
            {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Uses a caller-supplied reader instead of opening one. The package's own reader is freed
        /// first, and the given reader then becomes FZipReader, which Destroy frees.
        /// </summary>
        public void Open(Stream Stream, long StreamOffset, bool OwnStream, bool ReadOnly, TElZipReader ZipReader)
        {
            Close();

            object Obj = FZipReader;
            FreeAndNil(ref Obj);
            FZipReader = (TElZipReader)Obj;
            FZipReader = ZipReader;

            FStream = Stream;
            FStreamOffset = StreamOffset;
            FOwnStream = OwnStream;
            FIsReadOnly = ReadOnly;

            FOpened = true;
            try
            {
                ExtractPackageInfo();
            }
            catch (System.Exception)
            {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Writes pending changes back to the source stream. It does nothing when the package is
        /// read-only or when GetZipPackageStream returns the source stream itself.
        /// </summary>
        public override void Flush()
        {
            TElOfficeZipStreamInfo streamInfo;
            int I;
            Stream ZipperStream;

            if (IsReadOnly)
            {
                return;
            }

            ZipperStream = GetZipPackageStream();

            if (ZipperStream == FStream)
            {
                return;
            }

            // The reader is closed before the source stream is overwritten, because its view of
            // the old archive becomes invalid.
            FZipReader.Close();

            try
            {
                FStream.Position = FStreamOffset;
                // The output is copied in at the original offset, and the stream is then cut at
                // the end of the copy. A shorter package therefore leaves no trailing bytes of the
                // old one.
                CopyStream(ZipperStream, FStream, 0, ZipperStream.Length, true);
                FStream.SetLength(FStream.Position);
            }
            finally
            {
                CloseZipPackageStream();
            }

            // Every cached stream, including writable ones, is released. Their content is now in
            // the new archive, and they refer to entries of the old one.
            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                streamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
                DoCloseTemporaryStream(streamInfo.Stream, streamInfo.FreeOnClose);
                streamInfo.Stream = null;
                object Obj = streamInfo;
                FreeAndNil(ref Obj);
            }
            FStreamList.Clear();
            FDeletedPathes.Clear();

            // Reopens the reader on the rewritten stream at the original offset, so GetStream and
            // later reads see the new content.
            FStream.Position = FStreamOffset;
            FZipReader.Open(FStream);
        }

        /// <summary>
        /// Discards unsaved part streams and deleted-path records without writing anything. The
        /// source stream is freed only when the package owns it.
        /// </summary>
        public override void Close()
        {
            TElOfficeZipStreamInfo streamInfo;
            int I;

            if (FOpened == false)
            {
                return;
            }

            base.Close();

            for (I = 0; I <= FStreamList.Count - 1; I++)
            {
                streamInfo = FStreamList[I] as TElOfficeZipStreamInfo;
                FStreamList[I] = null;
                DoCloseTemporaryStream(streamInfo.Stream, streamInfo.FreeOnClose);
                streamInfo.Stream = null;
            }
            FStreamList.Clear();
            FDeletedPathes.Clear();

            CloseZipPackageStream();
            FZipReader.Close();

            if (FOwnStream == true)
            {
                object Obj = FStream;
                FreeAndNil(ref Obj);
                FStream = (Stream)Obj;
            }
            else
            {
                FStream = null;
            }
            FStreamOffset = 0;
            FOwnStream = false;
            FCompressionLevel = 6;
        }

        /// <summary>
        /// Frees the package stream only when FOwnZipPackageStream is set. The field is cleared
        /// even if closing throws, so it is never closed twice.
        /// </summary>
        public override void CloseZipPackageStream()
        {
            if (FZipPackageStream == null)
            {
                return;
            }

            try
            {
                DoCloseTemporaryStream(FZipPackageStream, FOwnZipPackageStream);
            }
            finally
            {
                FZipPackageStream = null;
            }
        }

        public int CompressionLevel { get => FCompressionLevel; set => FCompressionLevel = value; }
        public TElZipReader ZipReader => FZipReader;



        /// <summary>
        /// Recursively adds a part for each entry with a content type. Names starting with '[',
        /// such as "[Content_Types].xml", are skipped, and relationship parts are left out.
        /// Directories without a content type are searched further.
        /// </summary>
        public void ReadPartsFromDirectoryEntry(TElZipArchiveDirectoryEntry DirEntry)
        {
            TElZipArchiveDirectoryEntry ChildEntry;
            TElZipArchiveDirectoryEntry FirstPart;
            TElOfficePackagePart Part;
            string FileName = null;
            string URI = null;
            string ContentType = null;

            try
            {
                bool HasContentType = false;
                int I;
                int J;

                for (I = 0; I <= DirEntry.EntriesCount - 1; I++)
                {
                    ChildEntry = DirEntry[I];

                    FileName = PathLastComponent(ChildEntry.Path);
                    if ((FileName != null) && (FileName.Length > 0) && (FileName[0] == '['))
                    {
                        continue;
                    }

                    URI = NormalizePartURI(ConvertPartIRIToURI(ChildEntry.Path));

                    // GetContentType reports through HasContentType whether a type was found for
                    // this URI. Entries without one are not parts.
                    ContentType = GetContentType(URI, ref HasContentType);
                    if (HasContentType == true)
                    {
                        J = 0;

                        // A directory with a content type is a single part only when its pieces
                        // end with a final piece. Otherwise it is scanned as an ordinary folder.
                        if (ChildEntry.IsDirectory == true)
                        {
                            FirstPart = ChildEntry.EntryWithPath(FormatLogicalItemSuffixName(J, false, true));

                            while ((FirstPart != null) && (FirstPart.IsDirectory == false))
                            {
                                J = J + 1;

                                FirstPart = ChildEntry.EntryWithPath(FormatLogicalItemSuffixName(J, false, true));
                            }

                            FirstPart = ChildEntry.EntryWithPath(FormatLogicalItemSuffixName(J, true, true));
                            if ((FirstPart == null) || (FirstPart.IsDirectory == true))
                            {
                                ReadPartsFromDirectoryEntry(ChildEntry);
                                continue;
                            }
                        }

                        if (ContentType == "application/vnd.openxmlformats-package.relationships+xml")
                        {
                            continue;
                        }

                        // Two entries mapping to the same normalized URI raise an error instead of
                        // silently replacing a part.
                        if (GetPart(URI) != null)
                        {
                            throw new EElOfficePackageError(733708, "Duplicate part ({0})", URI);
                        }

                        // J is the number of ordinary pieces: 0 for a plain file, or, for example,
                        // 2 for a piece set with two ordinary pieces and a final one.
                        Part = new TElOfficePackagePart(this, ChildEntry.Path, URI, ContentType, J);
                        FParts.Add(Part);
                    }
                    else if (ChildEntry.IsDirectory == true)
                    {
                        ReadPartsFromDirectoryEntry(ChildEntry);
                    }
                }
            }
            finally
            {
                // Runs even if a duplicate part error escapes, so the working strings are always
                // released.
                ReleaseString(ref FileName);
                ReleaseString(ref URI);
                ReleaseString(ref ContentType);
            }

        }

        /// <summary>
        /// Sets compression method 8 on the entry and applies the level taken from the source
        /// package, or the level set through CompressionLevel.
        /// </summary>
        public void AdjustPartCompressionLevel(TElZipArchiveDirectoryEntry ZipEntry)
        {
            ZipEntry.CompressionMethod = 8;
            ZipEntry.CompressionLevel = (uint)FCompressionLevel;
        }
    }
}
