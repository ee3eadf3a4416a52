/*
 * Builds tar archives, optionally wrapped in GZip or BZip2, from a tree of entries inherited from
 * the tar reader. Add, AddDirContents and MakeDir fill that tree; file, stream and byte contents
 * are copied into in-memory InputStreams when they are added, and the replace rules decide what
 * happens to duplicate names. Compress does the whole job in one call, while BeginCompression,
 * UpdateCompression and EndCompression split it so that entries added in between are appended,
 * with FCompressing enforcing that order. Each run builds the uncompressed tar in a memory stream,
 * first copying entries already held by an opened archive and then writing the new ones through a
 * processing unit. Only at the end is that buffer compressed and copied to the destination at its
 * starting offset, and events let handlers supply entry streams, skip entries or skip the final
 * GZip or BZip2 pass.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBArcBase;
using System.IO;
using SBTarUtils;
using SBTarEntities;
using SBArcGZip;
using SBArcBZip2;
using SBStreams;
using SBCustomFSAdapter;
using SBTypes;
using SBBaseClasses;
using SBLists;
namespace SBArcTar
{
    [PopulateAsyncMethods(true)]
    public partial class TElTarWriter : TElTarReader
    {

        /// <summary>
        /// Asked for an entry's data stream when the entry has no InputStream of its own; if it
        /// leaves the stream null, compression of that entry fails with "No input for compression".
        /// </summary>
        protected internal TSBTarCompressionStreamNeededEvent FOnCompressionStreamNeeded;
        /// <summary>
        /// Raised for each existing archive entry before it is copied into the new tar; the handler
        /// can clear DoCompress to leave the entry out.
        /// </summary>
        protected internal TSBTarCompressionStartEvent FOnCompressionStart;
        protected internal TSBTarCompressionFinishedEvent FOnCompressionFinished;

        /// <summary>
        /// Raised once before the finished tar is GZip-compressed; clearing DoCompress makes the
        /// raw tar get written instead.
        /// </summary>
        protected internal TSBTarCompressionTarToGZipStartEvent FOnCompressionTarToGZipStart;
        protected internal TSBTarCompressionTarToGZipFinishedEvent FOnCompressionTarToGZipFinished;

        /// <summary>
        /// Raised once before the finished tar is BZip2-compressed; clearing DoCompress makes the
        /// raw tar get written instead.
        /// </summary>
        protected internal TSBTarCompressionTarToBZip2StartEvent FOnCompressionTarToBZip2Start;
        protected internal TSBTarCompressionTarToBZip2FinishedEvent FOnCompressionTarToBZip2Finished;

        /// <summary>
        /// True from BeginCompression to EndCompression and for the whole of a Compress call; every
        /// entry point checks it to reject calls made out of order.
        /// </summary>
        protected internal bool FCompressing;
        /// <summary>
        /// Set by CreateArchive; an archive in this state has no source stream, so compressing it
        /// in place (with a null destination) is refused.
        /// </summary>
        protected internal bool FNewArchive;
        /// <summary>
        /// True when the output is the archive's own input stream, so the tar is rewritten from
        /// offset 0 instead of being written at the destination's current position.
        /// </summary>
        protected internal bool FSameArchive;
        protected internal TSBArcReplaceMode FReplaceMode;
        /// <summary>
        /// Destination of the final (possibly compressed) bytes; it is cleared at the end of each
        /// run.
        /// </summary>
        protected internal Stream FOutputStream;
        /// <summary>
        /// Memory stream that holds the uncompressed tar while it is being built; it is created in
        /// InternalBeginCompression and freed in InternalFinishCompression.
        /// </summary>
        protected internal Stream FOutputTempStream;
        /// <summary>
        /// True only when the output stream was opened here from a path, which is the only case in
        /// which EndCompression closes it.
        /// </summary>
        protected internal bool FOwnOutputStream;
        /// <summary>
        /// Output position at which the tar (or its compressed form) is written: 0 for an in-place
        /// rewrite, otherwise the destination's position when compression began.
        /// </summary>
        protected internal ulong FOutputStreamBeginOffset;
        /// <summary>
        /// Source of the entry currently being written; it is filled by DoCompressionStreamNeeded
        /// and read in 10240-byte chunks by the per-entry update.
        /// </summary>
        protected internal Stream FCompressionStream;
        /// <summary>
        /// Decides whether the per-entry finish closes and frees FCompressionStream; both branches
        /// of DoCompressionStreamNeeded set it to false.
        /// </summary>
        protected internal bool FOwnCompressionStream;
        protected internal uint FEntryCounter;
        /// <summary>
        /// Owner and group IDs stamped on new entries; 0 leaves the entry's own values in place,
        /// because Add only assigns them when they are nonzero.
        /// </summary>
        protected internal int FTarUID;
        protected internal int FTarGID;
        /// <summary>
        /// Level passed to the GZip and BZip2 writers; it defaults to 6 and is only checked against
        /// 1–9 when compression starts with a method other than none.
        /// </summary>
        protected internal uint FCompressionLevel;
        protected internal bool FUsePax;
        protected internal bool FUseUStar;

        /// <summary>
        /// Lets the untyped global FreeAndNil be used on typed variables: ref T cannot bind to ref
        /// object, so the value goes through an object local and whatever the helper leaves there
        /// is written back.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = (T)Temp;
        }

        /// <summary>
        /// Forwards progress from the GZip or BZip2 writer to the reader's OnProgress, passing 0
        /// for the two per-entry arguments; Cancel is reset to false first, so only the handler can
        /// set it.
        /// </summary>
        protected internal void DoCompressProgress(object Sender, long Processed, long Total, ref bool Cancel)
        {
            if (FOnProgress != null)
            {
                Cancel = false;
                FOnProgress(this, Processed, Total, 0, 0, ref Cancel);
            }
        }

        /// <summary>
        /// Compresses the finished tar in FOutputTempStream into Stream with GZip. If the start
        /// handler declines, Stream is pointed at FOutputTempStream itself, so the caller copies
        /// the uncompressed tar as it is.
        /// </summary>
        protected internal void CompressGZip(ref Stream Stream)
        {
            TElGZipWriter Writer = null;

            bool DoCompress = false;
            DoCompressionTarToGZipStart(ref DoCompress);
            if (!DoCompress)
            {
                Stream = FOutputTempStream;
                return;
            }

            Writer = new TElGZipWriter();
            try
            {
                Writer.OnProgress += new TSBGZipProgressEvent(DoCompressProgress);
                // The tar buffer is added as a single unnamed item, so the GZip output wraps the
                // whole archive rather than individual files.
                Writer.CreateArchive();
                Writer.Add(FOutputTempStream, "");
                Writer.CompressionLevel = FCompressionLevel;
                Writer.Compress(Stream);
                Writer.Close();
            }
            finally
            {
                FreeAndNil(ref Writer);
            }

            // The finished event fires only when compression really ran; the early return above
            // skips it.
            DoCompressionTarToGZipFinished();
        }

        /// <summary>
        /// BZip2 counterpart of CompressGZip: if the start handler declines, Stream is swapped for
        /// FOutputTempStream and the finished event is skipped.
        /// </summary>
        protected internal void CompressBZip2(ref Stream Stream)
        {
            TElBZip2Writer Writer = null;

            bool DoCompress = false;
            DoCompressionTarToBZip2Start(ref DoCompress);
            if (!DoCompress)
            {
                Stream = FOutputTempStream;
                return;
            }

            Writer = new TElBZip2Writer();
            try
            {
                Writer.CreateArchive();
                Writer.Add(FOutputTempStream);
                Writer.OnProgress += new TSBBzip2ProgressEvent(DoCompressProgress);
                Writer.CompressionLevel = FCompressionLevel;
                Writer.Compress(Stream);
                Writer.Close();
            }
            finally
            {
                FreeAndNil(ref Writer);
            }

            DoCompressionTarToBZip2Finished();
        }

        /// <summary>
        /// Sums FileSize over non-directory entries to form FOverallTotal for progress; directory
        /// entries add nothing. Each entry is cast to TElTarArchiveDirectoryEntry, so the list is
        /// expected to hold only that type.
        /// </summary>
        protected internal ulong CalculateTotalCompressionSize()
        {
            ulong Result = 0;
            for (int I = 0; I <= FArchiveEntries.Count - 1; I++)
            {
                if (!((FArchiveEntries[I]) as TElTarArchiveDirectoryEntry).IsDirectory)
                {
                    Result += (FArchiveEntries[I] as TElTarArchiveDirectoryEntry).FileSize;
                }
            }
            return Result;
        }

        /// <summary>
        /// Sets up the one processing unit used per entry: it writes into the in-memory tar and is
        /// bound to Entry. Virtual so that a subclass can build a different chain; the per-entry
        /// finish reads WrittenData from the last unit in the list.
        /// </summary>
        protected internal virtual void CreateCompressionProcessingUnits(TElTarArchiveDirectoryEntry Entry)
        {
            ClearProcessingUnits();

            // Adds a null slot first so that index 0 exists before it is assigned.
            FProcessingUnits.Add(null);
            FProcessingUnits[0] = new TElTarProcessingUnit();
            (FProcessingUnits[0] as TElTarProcessingUnit).OutputStream = FOutputTempStream;
            (FProcessingUnits[0] as TElTarProcessingUnit).ProcessingEntry = Entry;

            for (int I = 0; I < FProcessingUnits.Count; I++)
            {
                (FProcessingUnits[I] as TElTarProcessingUnit).InitializeProcessing();
            }

        }

        /// <summary>
        /// One-shot run used by Compress: set up, write every pending entry, then compress and copy
        /// to the output. BeginCompression and EndCompression call these same three steps
        /// separately.
        /// </summary>
        protected internal virtual void InternalCompress()
        {
            InternalBeginCompression();
            InternalUpdateCompression();
            InternalFinishCompression();
        }

        /// <summary>
        /// Prepares a run: validates the level, makes a fresh in-memory tar, resets the counters
        /// and decides where output starts. For an archive that was opened rather than created,
        /// entries already present are copied first so that new entries follow them.
        /// </summary>
        protected internal void InternalBeginCompression()
        {

            if ((FCompressionMethod != TSBTarCompressMethod.cmNone) && ((CompressionLevel < 1) || (CompressionLevel > 9)))
            {
                throw new EElTarError("Invalid compression level");
            }

            FOutputTempStream = new System.IO.MemoryStream();
            FEntryCounter = 0;
            FOverallTotal = CalculateTotalCompressionSize();
            FOverallProcessed = 0;

            // A 10 KiB buffer matches the 10240-byte chunk that the per-entry update reads each
            // time.
            SBUtils.__Global.SetLength(ref FBuffer, 10 * 1024);

            if (FSameArchive)
            {
                // An in-place rewrite replaces the whole archive, so output starts at the
                // beginning of the stream.
                FOutputStreamBeginOffset = 0;
                FOutputStream.Seek(0, System.IO.SeekOrigin.Begin);
            }
            else
            {
                // Otherwise output is written at wherever the caller's stream currently stands,
                // and that position is kept for the final copy.
                FOutputStreamBeginOffset = (ulong)FOutputStream.Position;
            }

            if (!NewArchive)
            {
                CopyCompressedEntries();
            }

        }

        /// <summary>
        /// Per-entry setup: gets the entry's source stream, resets FileSize to the bytes left in
        /// that stream and adjusts the overall total to match. Example: an entry recorded as 1000
        /// bytes whose stream has 1200 bytes left raises FOverallTotal by 200.
        /// </summary>
        protected internal void InternalBeginCompression(TElTarArchiveDirectoryEntry Entry)
        {
            DoCompressionStreamNeeded(Entry, ref FCompressionStream);
            if (FCompressionStream == null)
            {
                throw new EElTarError("No input for compression");
            }

            // The length is measured from the current position, so a stream supplied by a handler
            // that is not at 0 contributes only its remaining bytes.
            ulong Length = (ulong)(FCompressionStream.Length - FCompressionStream.Position);
            FOverallTotal = FOverallTotal - Entry.FileSize + Length;
            Entry.FileSize = Length;
            // CompressedSize is filled in later by the per-entry finish, from the data the
            // processing unit wrote.
            Entry.CompressedSize = 0;

            CreateCompressionProcessingUnits(Entry);

            FProcessed = 0;
        }

        /// <summary>
        /// Writes every entry not yet marked as compressed; it is called at the start of a run, by
        /// UpdateCompression and again by EndCompression.
        /// </summary>
        protected internal void InternalUpdateCompression()
        {
            CompressEntries();
        }

        /// <summary>
        /// Moves one chunk of the current entry into the processing unit and reports progress. Each
        /// call reads at most 10240 bytes, fewer near the end: with FileSize 25000 and 20480
        /// already processed, Count becomes 4520.
        /// </summary>
        protected internal void InternalUpdateCompression(TElTarArchiveDirectoryEntry Entry)
        {

            int Count = 10240;
            if (Count > (long)(Entry.FileSize - FProcessed))
            {
                Count = (int)(Entry.FileSize - FProcessed);
            }

            // Read may return fewer bytes than asked for; Count is overwritten so that only the
            // bytes actually read are processed and counted.
            Count = FCompressionStream.Read(FBuffer, 0, Count);
            (FProcessingUnits[0] as TElTarProcessingUnit).ProcessBlock(FBuffer, 0, ref Count);
            // ProcessBlock takes Count by ref, so FProcessed advances by whatever value the unit
            // leaves there.
            FProcessed += (ulong)Count;

            bool cancel = false;
            DoProgress(FProcessed, Entry.FileSize, ref cancel);

            // Cancelling from the progress handler aborts the whole run with an exception, not
            // just this entry.
            if (cancel)
            {
                throw new EElTarOperationCancelledError("Synchronous operation has been cancelled");
            }
        }

        /// <summary>
        /// Writes the finished tar to the output at FOutputStreamBeginOffset, either raw or after a
        /// GZip or BZip2 pass through a temporary memory buffer.
        /// </summary>
        protected internal void InternalFinishCompression()
        {

            if (FCompressionMethod == TSBTarCompressMethod.cmNone)
            {
                __Global.CopyStreamPart(FOutputTempStream, 0, FOutputStream, (long)FOutputStreamBeginOffset,
                        FOutputTempStream.Length);
            }
            else
            {
                Stream Buf = new System.IO.MemoryStream();
                try
                {
                    // Any method other than none or GZip takes the BZip2 branch.
                    if (FCompressionMethod == TSBTarCompressMethod.cmGZip)
                    {
                        CompressGZip(ref Buf);
                    }
                    else
                    {
                        CompressBZip2(ref Buf);
                    }
                    // Buf holds either the compressed bytes or, when the handler declined, the raw
                    // tar stream itself.
                    __Global.CopyStreamPart(Buf, 0, FOutputStream, (long)FOutputStreamBeginOffset, Buf.Length);
                }
                finally
                {
                    FreeAndNil(ref Buf);
                }
            }

            // For an in-place rewrite the uncompressed tar is also copied into FWorkStream, and
            // that stream is truncated after the copied bytes.
            if (FSameArchive)
            {
                __Global.CopyStreamPart(FOutputTempStream, 0, FWorkStream, 0, FOutputTempStream.Length);
                FWorkStream.SetLength(FWorkStream.Position);
            }
            FreeAndNil(ref FOutputTempStream);

            // Truncating at the current position drops any bytes past it, such as the tail of a
            // longer archive that was there before.
            FOutputStream.SetLength(FOutputStream.Position);
        }

        /// <summary>
        /// Per-entry finish: finalizes every processing unit, records CompressedSize from the last
        /// unit's WrittenData and releases the entry's source stream only if it is owned here.
        /// </summary>
        protected internal virtual void InternalFinishCompression(TElTarArchiveDirectoryEntry Entry)
        {
            int I = FProcessingUnits.Count;
            for (int j = 0; j < I; j++)
            {
                (FProcessingUnits[j] as TElTarProcessingUnit).FinalizeProcessing();
            }
            // Taking the size from the last unit lets a subclass that chains several units report
            // the size of the final output.
            Entry.CompressedSize = (FProcessingUnits[I - 1] as TElTarProcessingUnit).WrittenData;

            ClearProcessingUnits();

            if (FOwnCompressionStream && FCompressionStream != null)
            {
                FCompressionStream.Close();
                FreeAndNil(ref FCompressionStream);
            }
        }

        protected internal void CompressEntries()
        {
            int I;
            if (FCompressing)
            {
                I = FArchiveEntries.Count;
                while (I > 0 && ((FArchiveEntries[I - 1]) as TElTarArchiveDirectoryEntry).FAlreadyCompressed == false)
                {
                    I--;
                }
            }
            else
            {
                I = 0;
            }
            while (I < FArchiveEntries.Count)
            {
                // The check is repeated inside the loop, so a compressed entry placed after the
                // starting point is still skipped.
                if (!((FArchiveEntries[I]) as TElTarArchiveDirectoryEntry).FAlreadyCompressed)
                {
                    InternalCompressEntry(FArchiveEntries[I] as TElTarArchiveDirectoryEntry);
                }
                I++;
            }
        }

        /// <summary>
        /// Brings entries that came from the opened archive into the new tar. It reorders
        /// FArchiveEntries so those entries, sorted by TElTarArchiveDirectoryEntryComparer, come
        /// first and the new entries follow in their original order. It then copies each chosen
        /// entry's header and data byte for byte from FWorkStream.
        /// </summary>
        protected internal void CopyCompressedEntries()
        {
            int I;
            TElTarArchiveDirectoryEntry E;
            long FromOffset;
            long ToOffset;
            long Length;
            bool cancel = false;
            bool DoCompress = false;

            ArrayList List1 = new ArrayList();
            ArrayList List2 = new ArrayList();
            try
            {
                for (I = 0; I <= FArchiveEntries.Count - 1; I++)
                {
                    if ((FArchiveEntries[I] as TElTarArchiveDirectoryEntry).FAlreadyCompressed)
                    {
                        List2.Add(FArchiveEntries[I]);
                    }
                    else
                    {
                        List1.Add(FArchiveEntries[I]);
                    }
                }

                TElTarArchiveDirectoryEntryComparer t = new TElTarArchiveDirectoryEntryComparer();
                try
                {
                    List2.Sort(t);
                }
                finally
                {
                    // Sorting happens before the comparer is freed; the finally frees it even if
                    // Sort throws.
                    FreeAndNil(ref t);
                }

                // The list is rebuilt from the two partitions, so the order it had before this
                // call is lost.
                FArchiveEntries.Clear();

                for (I = 0; I <= List2.Count - 1; I++)
                {
                    FArchiveEntries.Add(List2[I]);
                }
                for (I = 0; I <= List1.Count - 1; I++)
                {
                    FArchiveEntries.Add(List1[I]);
                }
            }
            finally
            {
                FreeAndNil(ref List1);
                FreeAndNil(ref List2);
            }

            for (I = 0; I <= FArchiveEntries.Count - 1; I++)
            {
                if ((FArchiveEntries[I] as TElTarArchiveDirectoryEntry).FAlreadyCompressed)
                {
                    E = FArchiveEntries[I] as TElTarArchiveDirectoryEntry;
                    // Entries whose Process flag is already cleared are neither copied nor counted
                    // toward progress.
                    if (E.Process)
                    {

                        DoCompressionStart(E, ref DoCompress);
                        if (!DoCompress)
                        {
                            // A declined entry is marked unprocessed and its size still counts as
                            // done, so overall progress can reach FOverallTotal.
                            E.Process = false;
                            FOverallProcessed += E.FileSize;
                        }
                        else
                        {
                            FromOffset = E.LocalHeaderOffset;
                            ToOffset = FOutputTempStream.Position;
                            FWorkStream.Seek(FromOffset, System.IO.SeekOrigin.Begin);

                            // Tar data is padded to 512-byte blocks, so the copy covers the header
                            // plus the data rounded up. Example: FileSize 1000 gives (1000 + 511)
                            // / 512 = 2 blocks, i.e. 1024 bytes after the header.
                            Length = E.LocalHeaderSize + (long)(((E.FileSize + 512 - 1) / 512) * 512);
                            __Global.CopyStreamPart(FWorkStream, FromOffset, FOutputTempStream, ToOffset, Length);

                            if (!E.IsDirectory)
                            {

                                // Copied entries report their whole size at once because their
                                // data is copied rather than compressed chunk by chunk.
                                DoProgress(E.FileSize, E.FileSize, ref cancel);
                                if (cancel)
                                {
                                    throw new EElTarOperationCancelledError("Synchronous operation has been cancelled");
                                }
                                FOverallProcessed += E.FileSize;
                            }

                            // The header offset is moved to the entry's place in the new tar, so
                            // later reads of this entry use the new layout.
                            E.LocalHeaderOffset = ToOffset;

                            DoCompressionFinished(E);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses where an entry's data comes from: the entry's own InputStream, rewound to 0,
        /// takes precedence; otherwise the handler is asked. If neither supplies a stream, Stream
        /// stays null and the caller throws.
        /// </summary>
        protected internal void DoCompressionStreamNeeded(TElTarArchiveDirectoryEntry Entry, ref Stream Stream)
        {
            TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();

            Stream = null;
            if (Entry.InputStream != null)
            {
                FOwnCompressionStream = false;
                Stream = Entry.InputStream;
                Stream.Position = 0;
            }
            else if (FOnCompressionStreamNeeded != null)
            {
                FOwnCompressionStream = false;
                FOnCompressionStreamNeeded(this, Entry, ref Stream);
            }
        }

        protected internal void DoCompressionStart(TElTarArchiveDirectoryEntry Entry, ref bool DoCompress)
        {
            // Defaults to true, so without a handler every entry is copied.
            DoCompress = true;
            if (FOnCompressionStart != null)
            {
                FOnCompressionStart(this, Entry, ref DoCompress);
            }
        }

        protected internal void DoCompressionFinished(TElTarArchiveDirectoryEntry Entry)
        {
            if (FOnCompressionFinished != null)
            {
                FOnCompressionFinished(this, Entry);
            }
        }

        protected internal void DoCompressionTarToGZipStart(ref bool DoCompress)
        {
            // Defaults to true, so without a handler the GZip pass always runs.
            DoCompress = true;
            if (FOnCompressionTarToGZipStart != null)
            {
                FOnCompressionTarToGZipStart(this, ref DoCompress);
            }
        }

        protected internal void DoCompressionTarToGZipFinished()
        {
            if (FOnCompressionTarToGZipFinished != null)
            {
                FOnCompressionTarToGZipFinished(this);
            }
        }

        protected internal void DoCompressionTarToBZip2Start(ref bool DoCompress)
        {
            // Defaults to true, so without a handler the BZip2 pass always runs.
            DoCompress = true;
            if (FOnCompressionTarToBZip2Start != null)
            {
                FOnCompressionTarToBZip2Start(this, ref DoCompress);
            }
        }

        protected internal void DoCompressionTarToBZip2Finished()
        {
            if (FOnCompressionTarToBZip2Finished != null)
            {
                FOnCompressionTarToBZip2Finished(this);
            }
        }

        protected internal override void DoEntryAdded(TElTarArchiveDirectoryEntry Entry)
        {
            base.DoEntryAdded(Entry);
        }

        protected internal override void DoEntryRemoved(TElTarArchiveDirectoryEntry Entry)
        {
            base.DoEntryRemoved(Entry);
        }

        /// <summary>
        /// Starts with no output, no open compression, replace mode armNever, UID and GID 0
        /// (meaning not applied), level 6, and both the Pax and UStar flags on.
        /// </summary>
        public TElTarWriter(TSBComponentBase AOwner) : base(AOwner)
        {
            FNewArchive = false;
            FCompressing = false;
            FOutputStream = null;
            FOutputTempStream = null;
            FOwnOutputStream = false;
            FCompressionStream = null;
            FOwnCompressionStream = false;

            FOnCompressionStreamNeeded = null;
            FOnCompressionStart = null;
            FOnCompressionFinished = null;
            FOnCompressionTarToGZipStart = null;
            FOnCompressionTarToGZipFinished = null;
            FOnCompressionTarToBZip2Start = null;
            FOnCompressionTarToBZip2Finished = null;

            FEntryCounter = 0;
            FReplaceMode = TSBArcReplaceMode.armNever;
            FTarUID = 0;
            FTarGID = 0;

            FCompressionLevel = 6;
            FUsePax = true;
            FUseUStar = true;
        }

        public TElTarWriter() : this((TSBComponentBase)null)
        {
        }

        /// <summary>
        /// Finishes any compression still open so that pending entries are written before the
        /// stream references are dropped; the references are set to null without being closed.
        /// </summary>
        public override void Destroy()
        {
            if (FCompressing)
            {
                EndCompression();
            }

            FOutputStream = null;
            FOutputTempStream = null;
            FCompressionStream = null;
            base.Destroy();
        }

        /// <summary>
        /// Starts an empty archive in memory. It checks the license and throws EElLicenseError when
        /// a key is set but does not enable the required package, ends any open compression, then
        /// clears the tree and entry list and forgets any output stream.
        /// </summary>
        public virtual void CreateArchive()
        {
            SBUtils.__Global.CheckLicenseKey();
            if ((SBUtils.__Global.SwSLicenseKeySet()) && (!(SBUtils.__Global.SwSPackageIncluded(6))))
            {
                throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            if (SBUtils.__Global.GetTimeLen() != 1)
            {
                SBArcBase.__Global.TickCounter();
            }
            if (FCompressing)
            {
                EndCompression();
            }

            FNewArchive = true;
            // Marked as opened so that later Add and Compress calls accept it, while FNewArchive
            // still rules out an in-place rewrite.
            FOpened = true;
            Directory.Clear();
            FArchiveEntries.Clear();
            FOwnOutputStream = false;
            FOutputStream = null;
            FOutputTempStream = null;
        }

        /// <summary>
        /// Adds a file or a directory tree from the current file-system adapter under Parent and
        /// returns the new entry, or null when a mask or replace rule skips it. A path that
        /// contains a mask stores the file and directory masks in fields for the recursive calls
        /// and adds the matching children straight under Parent.
        /// </summary>
        public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Parent, string Path, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            string Name = null;
            TElTarArchiveDirectoryEntry Result = null;
            bool Mask;
            int Ret;
            int Action;
            int I;
            uint Mode2;
            TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
            TElVFSEntryInformation Info;
            TElVFSEntryInformationList LE;
            Mask = false;

            if (!Parent.IsDirectory)
            {
                throw new EElTarFatalError("Parent is not a directory");
            }
            // Only the call that set the masks clears them (see the finally), so the recursive
            // calls for subdirectories keep filtering with the same masks.
            if (SBStrUtils.__Global.IsFileMask(Path))
            {
                FFileMask = SBStrUtils.__Global.SBExtractFileName(Path);
                FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Path);
                Path = SBStrUtils.__Global.ExtractPathFromMask(Path);
                if ((Path?.Length ?? 0) == 0)
                {
                    Path = ".";
                }
                Mask = true;
            }
            else
            {
                Path = SBStrUtils.__Global.ZipPathTrim(Path);
            }
            try
            {
                if (FSAdapter.DirectoryExists(Path))
                {
                    if (!Mask)
                    {
                        // A directory mask set by an outer call filters out whole subdirectories
                        // whose path does not match.
                        if (((FDirectoryMask?.Length) ?? 0) > 0 && !FSAdapter.NameMatchesMask(Path, FDirectoryMask))
                        {
                            Result = null;
                            return Result;
                        }
                        Name = SBStrUtils.__Global.PathLastComponent(Path);
                        Result = Parent.EntryWithName(Name);
                        if (Result != null)
                        {
                            // Replace rules for a name that already exists: armAlways replaces,
                            // armIgnore skips, and armIfNewer replaces only if the file on disk is
                            // strictly newer than the archived entry.
                            if (FReplaceMode == TSBArcReplaceMode.armAlways)
                            {
                                Parent.RemoveEntry(Result);
                            }
                            else if (FReplaceMode == TSBArcReplaceMode.armIgnore)
                            {
                                Result = null;
                                return Result;
                            }
                            else if (FReplaceMode == TSBArcReplaceMode.armIfNewer)
                            {
                                Info = new TElVFSEntryInformation();
                                try
                                {
                                    if (FSAdapter.GetEntryInformation(Path, Info) != 0)
                                    {
                                        throw new EElTarError("Invalid path");
                                    }
                                    if (Result.Attributes.ModifyTime >= Info.DateModified)
                                    {
                                        Result = null;
                                        return Result;
                                    }
                                }
                                finally
                                {
                                    FreeAndNil(ref Info);
                                }

                                Parent.RemoveEntry(Result);
                            }
                            else
                            {
                                // Any other mode asks the user, with 4097 preset: 4097 skips, 4098
                                // throws, 4099 replaces and any other value throws.
                                Action = 4097;
                                DoUserActionNeeded(4097 | 4, "File is already in archive", Result, ref Action);
                                if (Action == 4098)
                                {
                                    throw new EElTarFatalError("File is already in archive");
                                }
                                else if (Action == 4097)
                                {
                                    Result = null;
                                    return Result;
                                }
                                else if (Action == 4099)
                                {
                                    Parent.RemoveEntry(Result);
                                }
                                else
                                {
                                    throw new EElTarFatalError("Invalid action requested");
                                }
                            }
                        }

                        Info = new TElVFSEntryInformation();
                        try
                        {
                            if (FSAdapter.GetEntryInformation(Path, Info) != 0)
                            {
                                throw new EElTarError("Invalid path");
                            }

                            Result = Parent.AddNewEntry(SBStrUtils.__Global.PathLastComponent(Path));
                            Result.IsDirectory = true;
                            if (FTarUID != 0)
                            {
                                Result.Attributes.UID = (uint)FTarUID;
                            }
                            if (FTarGID != 0)
                            {
                                Result.Attributes.GID = (uint)FTarGID;
                            }
                            Result.Attributes.Mode = (uint)Mode;
                            Result.Attributes.ModifyTime = Info.DateModified;
                            if (USTAR != null)
                            {
                                Result.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.UName))));
                                Result.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.GName))));
                                Result.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMajor))));
                                Result.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMinor))));
                                Result.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.Prefix))));
                            }
                        }
                        finally
                        {
                            FreeAndNil(ref Info);
                        }
                    }
                    else
                    {
                        // A masked call adds no entry of its own for the base directory; the
                        // matching children go straight under Parent.
                        Result = Parent;
                    }
                    Action = 0;
                    if ((Ret = FSAdapter.EnumDirectoryEntries(Path, "*", false, out LE)) != 0)
                    {
                        throw new EElTarError("Invalid path");
                    }
                    try
                    {
                        for (I = 0; I <= LE.Count - 1; I++)
                        {
                            // The file mask filters only plain files; subdirectories are always
                            // entered so that matches deeper down are found.
                            if (((FFileMask?.Length) ?? 0) > 0 && LE[I].FileType == TSBFileType.sftFile && !FSAdapter.NameMatchesMask(LE[I].Name, FFileMask))
                            {
                                continue;
                            }
                            // Recursion uses the full child path and the same Mode and USTAR data;
                            // Action records whether any child was added.
                            if (Add(Result, SBStrUtils.__Global.PathConcatenate(Path, LE[I].Name), Mode, USTAR) != null)
                            {
                                Action = 1;
                            }
                        }
                    }
                    finally
                    {
                        FreeAndNil(ref LE);
                    }

                    // With a file mask active, a directory that ends up with no added children is
                    // removed so that it does not appear empty in the archive.
                    if (((FFileMask?.Length) ?? 0) > 0 && Action == 0)
                    {
                        Parent.RemoveEntry(Result);
                        Result = null;
                    }
                }
                else if (FSAdapter.FileExists(Path))
                {
                    // Plain-file branch: the file name must match the file mask and its folder the
                    // directory mask, or nothing is added.
                    if (((FFileMask?.Length) ?? 0) > 0 && !FSAdapter.NameMatchesMask(Path, FFileMask))
                    {
                        Result = null;
                        return Result;
                    }
                    if (((FDirectoryMask?.Length) ?? 0) > 0 && !FSAdapter.NameMatchesMask(SBStrUtils.__Global.SBExtractFilePath(Path), FDirectoryMask))
                    {
                        Result = null;
                        return Result;
                    }
                    Name = SBStrUtils.__Global.PathLastComponent(Path);
                    Result = Parent.EntryWithName(Name);
                    if (Result != null)
                    {
                        if (FReplaceMode == TSBArcReplaceMode.armAlways)
                        {
                            Parent.RemoveEntry(Result);
                        }
                        else if (FReplaceMode == TSBArcReplaceMode.armIgnore)
                        {
                            Result = null;
                            return Result;
                        }
                        else if (FReplaceMode == TSBArcReplaceMode.armIfNewer)
                        {
                            Info = new TElVFSEntryInformation();
                            try
                            {
                                if (FSAdapter.GetEntryInformation(Path, Info) != 0)
                                {
                                    throw new EElTarError("Invalid path");
                                }
                                if (Result.Attributes.ModifyTime >= Info.DateModified)
                                {
                                    Result = null;
                                    return Result;
                                }
                            }
                            finally
                            {
                                FreeAndNil(ref Info);
                            }

                            Parent.RemoveEntry(Result);
                        }
                        else
                        {
                            Action = 4097;
                            DoUserActionNeeded(4097 | 4, "File is already in archive", Result, ref Action);
                            if (Action == 4098)
                            {
                                throw new EElTarFatalError("File is already in archive");
                            }
                            else if (Action == 4097)
                            {
                                Result = null;
                                return Result;
                            }
                            else if (Action == 4099)
                            {
                                Parent.RemoveEntry(Result);
                            }
                            else
                            {
                                throw new EElTarFatalError("Invalid action requested");
                            }
                        }
                    }

                    Info = new TElVFSEntryInformation();
                    try
                    {
                        if (FSAdapter.GetEntryInformation(Path, Info) != 0)
                        {
                            throw new EElTarError("Invalid path");
                        }
                        Result = Parent.AddNewEntry(Name);
                        Result.IsDirectory = false;
                        if (FTarUID != 0)
                        {
                            Result.Attributes.UID = (uint)FTarUID;
                        }
                        if (FTarGID != 0)
                        {
                            Result.Attributes.GID = (uint)FTarGID;
                        }
                        Result.Attributes.Mode = (uint)Mode;
                        Result.Attributes.ModifyTime = Info.DateModified;
                        // FileSize is taken from the adapter's information here; the per-entry
                        // setup later resets it to the length of the stream actually read.
                        Result.FileSize = (ulong)Info.Size;
                        if (USTAR != null)
                        {
                            Result.Attributes.HasUStar = true;
                            Result.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.UName))));
                            Result.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.GName))));
                            Result.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMajor))));
                            Result.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMinor))));
                            Result.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.Prefix))));
                        }
                    }
                    finally
                    {
                        FreeAndNil(ref Info);
                    }

                    // The file's content is copied into a memory stream owned by the entry, so the
                    // file is read at Add time and later changes on disk are not picked up by
                    // compression.
                    System.IO.Stream S = new System.IO.MemoryStream();
                    try
                    {
                        Mode2 = 1;
                        Ret = FSAdapter.GetFileStream(
                            Path,
                            Mode2,
                            TSBFileShareMode.ssmDenyWrite,
                            ref S);
                        Result.InputStream = new System.IO.MemoryStream();
                        SBStreams.__Global.CopyStream(S, Result.InputStream, 0, S.Length, true);
                        Result.InputStream.Position = 0;
                    }
                    finally
                    {
                        FreeAndNil(ref S);
                    }

                    // The adapter's error code is checked only after the copy attempt, and a
                    // nonzero code is raised as an adapter error for this path.
                    if (Ret != 0)
                    {
                        SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Ret, Path);
                    }
                }
                else
                {
                    throw new EElTarError("Invalid path");
                }
            }
            finally
            {
                // Only a masked call clears the mask fields, so nested calls do not wipe them
                // while the outer enumeration is still running.
                if (Mask)
                {
                    FFileMask = "";
                    FDirectoryMask = "";
                }
                SBUtils.__Global.ReleaseString(ref Path);
                SBUtils.__Global.ReleaseString(ref Name);
            }
            return Result;
        }

        /// <summary>
        /// Adds a file or directory tree under the archive root.
        /// </summary>
        public TElTarArchiveDirectoryEntry Add(string Path, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            TElTarArchiveDirectoryEntry Result = Add(Directory, Path, Mode, USTAR);
            return Result;
        }

        /// <summary>
        /// Adds a new entry whose data is copied from Stream into the entry's own memory stream, so
        /// the caller may dispose Stream afterwards. An empty FileName becomes "entry" followed by
        /// Parent.EntriesCount, read after the entry has been added.
        /// </summary>
        public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Parent, System.IO.Stream Stream, string FileName, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            TElTarArchiveDirectoryEntry Result = Parent.AddNewEntry("entry");
            if (SBStrUtils.__Global.StringIsEmpty(FileName))
            {
                Result.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
            }
            else
            {
                Result.FileName = FileName;
            }
            Result.IsDirectory = false;
            if (FTarUID != 0)
            {
                Result.Attributes.UID = (uint)FTarUID;
            }
            if (FTarGID != 0)
            {
                Result.Attributes.GID = (uint)FTarGID;
            }
            Result.Attributes.Mode = (uint)Mode;
            // The modification time is the current time, local or UTC depending on the global
            // setting for new entries.
            if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            {
                Result.Attributes.ModifyTime = SBUtils.__Global.DateTimeNow();
            }
            else
            {
                Result.Attributes.ModifyTime = SBUtils.__Global.DateTimeUtcNow();
            }
            // FileSize is the full length of Stream, and CopyStream starts from offset 0, whatever
            // Stream's position is.
            Result.FileSize = (ulong)Stream.Length;
            if (USTAR != null)
            {
                Result.Attributes.HasUStar = true;
                Result.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.UName))));
                Result.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.GName))));
                Result.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMajor))));
                Result.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMinor))));
                Result.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.Prefix))));
            }
            Result.InputStream = new System.IO.MemoryStream();
            SBStreams.__Global.CopyStream(Stream, Result.InputStream, 0, Stream.Length, true);
            Result.InputStream.Position = 0;
            return Result;
        }

        public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Parent, System.IO.Stream Stream, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            TElTarArchiveDirectoryEntry Result = Add(Parent, Stream, "", Mode, USTAR);
            return Result;
        }

        public TElTarArchiveDirectoryEntry Add(System.IO.Stream Stream, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            TElTarArchiveDirectoryEntry Result = Add(Directory, Stream, "", Mode, USTAR);
            return Result;
        }

        public TElTarArchiveDirectoryEntry Add(System.IO.Stream Stream, string FileName, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            TElTarArchiveDirectoryEntry Result = Add(Directory, Stream, FileName, Mode, USTAR);
            return Result;
        }

        /// <summary>
        /// Adds an entry holding a copy of Count bytes of Buf starting at StartIndex; because the
        /// slice is cloned first, later changes to Buf do not affect the entry. An empty FileName
        /// is numbered the same way as in the stream overload.
        /// </summary>
        public TElTarArchiveDirectoryEntry Add(TElTarArchiveDirectoryEntry Parent, byte[] Buf, int StartIndex, int Count, string FileName, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            byte[] Buffer = SBUtils.__Global.CloneArray(Buf, StartIndex, Count);
            TElTarArchiveDirectoryEntry Result = Parent.AddNewEntry("entry");
            if (SBStrUtils.__Global.StringIsEmpty(FileName))
            {
                Result.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
            }
            else
            {
                Result.FileName = FileName;
            }
            Result.IsDirectory = false;
            if (FTarUID != 0)
            {
                Result.Attributes.UID = (uint)FTarUID;
            }
            if (FTarGID != 0)
            {
                Result.Attributes.GID = (uint)FTarGID;
            }
            Result.Attributes.Mode = (uint)Mode;
            if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            {
                Result.Attributes.ModifyTime = SBUtils.__Global.DateTimeNow();
            }
            else
            {
                Result.Attributes.ModifyTime = SBUtils.__Global.DateTimeUtcNow();
            }
            // A null clone gives a size of 0 and an empty entry instead of an exception here.
            Result.FileSize = (ulong)((Buffer)?.Length ?? 0);
            if (USTAR != null)
            {
                Result.Attributes.HasUStar = true;
                Result.Attributes.UName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.UName))));
                Result.Attributes.GName = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.GName))));
                Result.Attributes.DevMajor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMajor))));
                Result.Attributes.DevMinor = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.DevMinor))));
                Result.Attributes.Prefix = SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(SBTarUtils.__Global.TruncArray((USTAR.Prefix))));
            }
            Result.InputStream = new System.IO.MemoryStream();
            Result.InputStream.Position = 0;
            Result.InputStream.Write(Buffer, 0, (Buffer?.Length ?? 0));
            Result.InputStream.Position = 0;
            return Result;
        }

        public TElTarArchiveDirectoryEntry Add(byte[] Buf, int StartIndex, int Count, string FileName, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            TElTarArchiveDirectoryEntry Result = Add(Directory, Buf, StartIndex, Count, FileName, Mode, USTAR);
            return Result;
        }

        /// <summary>
        /// Adds every item directly inside Path under Parent using the mask "*.*"; subdirectories
        /// are taken in whole through Add's recursion.
        /// </summary>
        public void AddDirContents(TElTarArchiveDirectoryEntry Parent, string Path, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            AddDirContents(Parent, Path, "*.*", Mode, USTAR);
        }

        public void AddDirContents(string Path, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            AddDirContents(Directory, Path, "*.*", Mode, USTAR);
        }

        /// <summary>
        /// Enumerates the entries directly inside Path that match Mask and passes each one to Add,
        /// which recurses into subdirectories with "*". A null Parent means the archive root, and a
        /// missing directory or a failed enumeration throws "Invalid path".
        /// </summary>
        public void AddDirContents(TElTarArchiveDirectoryEntry Parent, string Path, string Mask, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            int I;
            string Path2;
            TElVFSEntryInformationList L;
            TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();

            Path2 = SBStrUtils.__Global.ZipPathTrim(Path);
            try
            {
                if (!FSAdapter.DirectoryExists(Path2))
                {
                    throw new EElTarError("Invalid path");
                }
                if (Parent == null)
                {
                    Parent = Directory;
                }
                if (FSAdapter.EnumDirectoryEntries(Path2, Mask, false, out L) != 0)
                {
                    throw new EElTarError("Invalid path");
                }
                try
                {
                    for (I = 0; I <= L.Count - 1; I++)
                    {
                        Add(Parent, SBStrUtils.__Global.PathConcatenate(Path2, L[I].Name), Mode, USTAR);
                    }
                }
                finally
                {
                    FreeAndNil(ref L);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref Path2);
            }
        }

        public void AddDirContents(string Path, string Mask, int Mode = 0, TElUStarTarHeader USTAR = null)
        {
            AddDirContents(Directory, Path, Mask, Mode, USTAR);
        }

        /// <summary>
        /// Adds a directory entry under the archive root.
        /// </summary>
        public TElTarArchiveDirectoryEntry MakeDir(string Path)
        {
            TElTarArchiveDirectoryEntry Result = MakeDir(Directory, Path);
            return Result;
        }

        /// <summary>
        /// A null Parent means the root. The trimmed path gets a trailing backslash before AddEntry
        /// is called.
        /// </summary>
        public TElTarArchiveDirectoryEntry MakeDir(TElTarArchiveDirectoryEntry Parent, string Path)
        {
            if (Parent == null)
            {
                Parent = Directory;
            }
            TElTarArchiveDirectoryEntry Result = Parent.AddEntry(SBStrUtils.__Global.ZipPathTrim(Path) + "\\");
            return Result;
        }

        /// <summary>
        /// Removes every entry whose path matches Mask, using the case-sensitivity setting. The
        /// index advances only when an entry does not match, which relies on RemoveEntry taking E
        /// out of FArchiveEntries; otherwise the loop would not move on.
        /// </summary>
        public void Remove(string Mask)
        {
            int I = 0;
            while (I < FArchiveEntries.Count)
            {
                TElTarArchiveDirectoryEntry E = FArchiveEntries[I] as TElTarArchiveDirectoryEntry;
                if (SBStrUtils.__Global.PathMatchesMask(E.Path, Mask, FCaseSensitiveFilenames))
                {
                    E.Parent.RemoveEntry(E);
                }
                else
                {
                    I++;
                }
            }
        }

        /// <summary>
        /// Starts incremental compression to Destination, or in place into the opened archive when
        /// Destination is null, and at once writes the entries added so far. More entries can then
        /// be added and written with UpdateCompression until EndCompression finishes the output.
        /// </summary>
        public void BeginCompression(System.IO.Stream Destination)
        {

            if (FCompressing)
            {
                throw new EElTarError("Invalid method sequence");
            }

            if (Destination == null)
            {
                if (!FOpened)
                {
                    throw new EElTarFatalError("Archive is not opened");
                }
                // A created archive has no input stream to rewrite, so a null destination is
                // refused.
                if (NewArchive)
                {
                    throw new EElTarFatalError("For the new archive must be specified file or stream");
                }
                FSameArchive = true;
                FOutputStream = FInputStream;
            }
            else
            {
                FSameArchive = false;
                FOutputStream = Destination;
                FOwnOutputStream = false;
            }
            try
            {
                FCompressing = true;
                InternalBeginCompression();
                InternalUpdateCompression();
            }
            finally
            {
            }

        }

        /// <summary>
        /// Opens Destination through the file-system adapter and starts incremental compression
        /// into it; an empty or blank path means an in-place rewrite. If the file exists, the user
        /// is asked: 4097 goes on, 4098 throws and any other value throws.
        /// </summary>
        public void BeginCompression(string Destination)
        {
            int Ret;
            int UAction = 0;

            if (FCompressing)
            {
                throw new EElTarError("Invalid method sequence");
            }

            TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
            if ((SBStrUtils.__Global.StringTrim(Destination)?.Length ?? 0) == 0)
            {
                BeginCompression((System.IO.Stream)null);
            }
            else
            {
                FSameArchive = false;
                if (FSAdapter.FileExists(Destination))
                {
                    DoUserActionNeeded(4098, "File already exists", null, ref UAction);
                    if (UAction == 4098)
                    {
                        throw new EElTarFatalError("File already exists");
                    }
                    else if (UAction != 4097)
                    {
                        throw new EElTarFatalError("Invalid action requested");
                    }
                }
                Ret = FSAdapter.GetFileStream(
                    Destination,
                    4,
                    TSBFileShareMode.ssmExclusive,
                    ref FOutputStream);
                if (Ret != 0)
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Ret, Destination);
                }
                // The stream opened here is owned, so EndCompression closes it.
                FOwnOutputStream = true;
                FCompressing = true;
                try
                {
                    InternalBeginCompression();
                    InternalUpdateCompression();
                }
                catch
                {
                    FCompressing = false;
                    FOutputStream.Close();
                    FreeAndNil(ref FOutputStream);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes entries added since the last call. It first adds their sizes to FOverallTotal,
        /// walking back from the end until it reaches an entry already compressed, the same tail
        /// that CompressEntries then processes.
        /// </summary>
        public void UpdateCompression()
        {
            if (!FCompressing)
            {
                throw new EElTarError("Invalid method sequence");
            }
            int I = FArchiveEntries.Count - 1;
            while (I >= 0)
            {
                if ((FArchiveEntries[I] as TElTarArchiveDirectoryEntry).FAlreadyCompressed)
                {
                    break;
                }
                if (!(FArchiveEntries[I] as TElTarArchiveDirectoryEntry).IsDirectory)
                {
                    FOverallTotal += (FArchiveEntries[I] as TElTarArchiveDirectoryEntry).FileSize;
                }
                I--;
            }

            InternalUpdateCompression();
        }


        /// <summary>
        /// Writes any entries still pending, compresses and copies the tar to the output, then
        /// closes the output if it was opened from a path and was not the archive's own stream.
        /// </summary>
        public void EndCompression()
        {
            if (!FCompressing)
            {
                throw new EElTarError("Invalid method sequence");
            }

            InternalUpdateCompression();
            InternalFinishCompression();
            if (FOwnOutputStream && !FSameArchive)
            {
                FOutputStream.Close();
                FreeAndNil(ref FOutputStream);
            }
            FOutputStream = null;
            FCompressing = false;
        }

        /// <summary>
        /// Compresses in one call. A null Destination, or the archive's own input stream, means an
        /// in-place rewrite, which needs an opened archive that was not created with CreateArchive.
        /// </summary>
        public virtual void Compress(System.IO.Stream Destination)
        {
            if (SBUtils.__Global.GetTimeLen() != 1)
            {
                SBArcBase.__Global.TickCounter();
            }

            if (FCompressing)
            {
                throw new EElTarError("Invalid method sequence");
            }

            if ((Destination == null) || (FInputStream == Destination))
            {
                if (!FOpened)
                {
                    throw new EElTarFatalError("Archive is not opened");
                }
                if (NewArchive)
                {
                    throw new EElTarFatalError("For the new archive must be specified file or stream");
                }
                FSameArchive = true;
                FOutputStream = FInputStream;
            }
            else
            {
                FSameArchive = false;
                FOutputStream = Destination;
                FOwnOutputStream = false;
            }
            FCompressing = true;
            try
            {
                InternalCompress();
            }
            finally
            {
                FCompressing = false;
                FOutputStream = null;
            }

        }

        /// <summary>
        /// Opens Destination through the adapter and compresses into it in one call; an empty path
        /// falls back to an in-place rewrite. An existing file triggers the same 4097/4098 user
        /// prompt as BeginCompression, and the opened stream is always closed afterwards.
        /// </summary>
        public virtual void Compress(string Destination)
        {
            int Ret;
            int UAction = 0;
            if (SBUtils.__Global.GetTimeLen() != 1)
            {
                SBArcBase.__Global.TickCounter();
            }
            TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
            if (FCompressing)
            {
                throw new EElTarError("Invalid method sequence");
            }
            string StringTemp1 = Destination;
            if ((StringTemp1?.Length ?? 0) == 0)
            {
                Compress((System.IO.Stream)null);
            }
            else
            {
                FSameArchive = false;
                if (FSAdapter.FileExists(Destination))
                {
                    DoUserActionNeeded(4098, "File already exists", null, ref UAction);
                    if (UAction == 4098)
                    {
                        throw new EElTarFatalError("File already exists");
                    }
                    else if (UAction != 4097)
                    {
                        throw new EElTarFatalError("Invalid action requested");
                    }
                }
                Ret = FSAdapter.GetFileStream(
                    Destination,
                    4,
                    TSBFileShareMode.ssmExclusive,
                    ref FOutputStream);
                if (Ret != 0)
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Ret, Destination);
                }
                FOwnOutputStream = true;
                FCompressing = true;
                try
                {
                    InternalCompress();
                }
                finally
                {
                    FCompressing = false;
                    FOutputStream.Close();
                    FreeAndNil(ref FOutputStream);
                }
            }
        }

        /// <summary>
        /// Rewrites the opened archive in place.
        /// </summary>
        public virtual void Compress()
        {
            Compress((System.IO.Stream)null);
        }

        /// <summary>
        /// Ends any open compression so that pending entries are written, then for a created
        /// archive clears the tree and entries and drops the new-archive state.
        /// </summary>
        public override void Close()
        {
            base.Close();
            if (FCompressing)
            {
                EndCompression();
            }

            // An archive that was opened rather than created keeps its entry lists here.
            if (!FNewArchive)
            {
                return;
            }

            Directory.Clear();
            FArchiveEntries.Clear();
            FNewArchive = false;
        }

        /// <summary>
        /// Owner ID stamped on new entries; 0 means the entry's own value is kept.
        /// </summary>
        public int UID
        {
            get
            {
                return FTarUID;
            }
            set
            {
                FTarUID = value;
            }
        }

        /// <summary>
        /// Group ID stamped on new entries; 0 means the entry's own value is kept.
        /// </summary>
        public int GID
        {
            get
            {
                return FTarGID;
            }
            set
            {
                FTarGID = value;
            }
        }

        /// <summary>
        /// Decides what Add does when an entry with the same name already exists under the parent.
        /// </summary>
        public TSBArcReplaceMode ReplaceMode
        {
            get
            {
                return FReplaceMode;
            }
            set
            {
                FReplaceMode = value;
            }
        }

        public bool NewArchive
        {
            get
            {
                return FNewArchive;
            }
        }

        /// <summary>
        /// Level for the GZip or BZip2 pass; a value outside 1–9 only fails when compression starts
        /// with a method other than none.
        /// </summary>
        public uint CompressionLevel
        {
            get
            {
                return FCompressionLevel;
            }
            set
            {
                FCompressionLevel = value;
            }
        }

        public bool UsePax
        {
            get
            {
                return FUsePax;
            }
            set
            {
                FUsePax = value;
            }
        }

        public bool UseUStar
        {
            get
            {
                return FUseUStar;
            }
            set
            {
                FUseUStar = value;
            }
        }

        /// <summary>
        /// Handlers are combined into a multicast delegate, so every subscriber is called in turn
        /// on the same ref stream.
        /// </summary>
        public event TSBTarCompressionStreamNeededEvent OnCompressionStreamNeeded
        {
            add
            {
                FOnCompressionStreamNeeded = (TSBTarCompressionStreamNeededEvent)Delegate.Combine(FOnCompressionStreamNeeded, value);
            }
            remove
            {
                FOnCompressionStreamNeeded = (TSBTarCompressionStreamNeededEvent)Delegate.Remove(FOnCompressionStreamNeeded, value);
            }
        }

        /// <summary>
        /// All subscribers share the same ref DoCompress, so the value left by the last handler
        /// decides.
        /// </summary>
        public event TSBTarCompressionStartEvent OnCompressionStart
        {
            add
            {
                FOnCompressionStart = (TSBTarCompressionStartEvent)Delegate.Combine(FOnCompressionStart, value);
            }
            remove
            {
                FOnCompressionStart = (TSBTarCompressionStartEvent)Delegate.Remove(FOnCompressionStart, value);
            }
        }

        public event TSBTarCompressionFinishedEvent OnCompressionFinished
        {
            add
            {
                FOnCompressionFinished = (TSBTarCompressionFinishedEvent)Delegate.Combine(FOnCompressionFinished, value);
            }
            remove
            {
                FOnCompressionFinished = (TSBTarCompressionFinishedEvent)Delegate.Remove(FOnCompressionFinished, value);
            }
        }

        public event TSBTarCompressionTarToGZipStartEvent OnCompressionTarToGZipStart
        {
            add
            {
                FOnCompressionTarToGZipStart = (TSBTarCompressionTarToGZipStartEvent)Delegate.Combine(FOnCompressionTarToGZipStart, value);
            }
            remove
            {
                FOnCompressionTarToGZipStart = (TSBTarCompressionTarToGZipStartEvent)Delegate.Remove(FOnCompressionTarToGZipStart, value);
            }
        }

        public event TSBTarCompressionTarToGZipFinishedEvent OnCompressionTarToGZipFinished
        {
            add
            {
                FOnCompressionTarToGZipFinished = (TSBTarCompressionTarToGZipFinishedEvent)Delegate.Combine(FOnCompressionTarToGZipFinished, value);
            }
            remove
            {
                FOnCompressionTarToGZipFinished = (TSBTarCompressionTarToGZipFinishedEvent)Delegate.Remove(FOnCompressionTarToGZipFinished, value);
            }
        }

        public event TSBTarCompressionTarToBZip2StartEvent OnCompressionTarToBZip2Start
        {
            add
            {
                FOnCompressionTarToBZip2Start = (TSBTarCompressionTarToBZip2StartEvent)Delegate.Combine(FOnCompressionTarToBZip2Start, value);
            }
            remove
            {
                FOnCompressionTarToBZip2Start = (TSBTarCompressionTarToBZip2StartEvent)Delegate.Remove(FOnCompressionTarToBZip2Start, value);
            }
        }

        public event TSBTarCompressionTarToBZip2FinishedEvent OnCompressionTarToBZip2Finished
        {
            add
            {
                FOnCompressionTarToBZip2Finished = (TSBTarCompressionTarToBZip2FinishedEvent)Delegate.Combine(FOnCompressionTarToBZip2Finished, value);
            }
            remove
            {
                FOnCompressionTarToBZip2Finished = (TSBTarCompressionTarToBZip2FinishedEvent)Delegate.Remove(FOnCompressionTarToBZip2Finished, value);
            }
        }


        /// <summary>
        /// Factory for creating TElTarWriter through the archive base class: a single Instance is
        /// built in the static constructor and each new call constructs a writer.
        /// </summary>
        public new class MetaClass : TElTarReader.MetaClass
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
                return typeof(TElTarWriter);
            }

            public override object @new(TSBComponentBase AOwner)
            {
                return new TElTarWriter(AOwner);
            }

            public object @new()
            {
                return new TElTarWriter();
            }
        }

        /// <summary>
        /// Returns the writer's factory, so code that holds only a base archive reference creates
        /// writers rather than readers.
        /// </summary>
        public override TElBaseArchive.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
    }
}
