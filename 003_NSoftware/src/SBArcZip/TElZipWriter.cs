/*
 * Writes ZIP archives: it queues entries from files, directories, streams or byte arrays, then
 * writes them to a new stream or back into the archive already open for reading. A run starts in
 * InternalBeginCompression, which fixes where the output begins and, for an existing archive,
 * first copies the entries already written. InternalCompressEntry then writes each queued entry.
 * It writes a local header, pushes the data through a chain of processing units (a compressor,
 * optionally feeding an encryptor), and rewrites the header with the final CRC and sizes.
 * WriteCentralDirectory finishes the run, adding Zip64 records when counts, sizes or offsets
 * overflow or when the directory itself is compressed or encrypted. Compress does all of this in
 * one call, while BeginCompression, UpdateCompression and EndCompression split it so entries can
 * be added between steps; FCompressing enforces that order.
 */
namespace SBArcZip
{

using System;
using SBArcBase;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBLists;
using SBZipEntities;
using SBZipUtils;

/// <summary>
///      Implements the general ZIP writing functionality.
/// </summary>
/// <remarks>
///  <para> <c>TElZipWriter</c> is a direct descendant of <see cref="TElZipReader">TElZipReader</see>, providing the same archive observing capabilities, plus a number of archive modification and compression facilities. </para>
/// </remarks>
/// <seealso cref="TElZipReader">TElZipReader</seealso>
/// <seealso cref="TElZipArchiveDirectoryEntry">TElZipArchiveDirectoryEntry</seealso>
[SBTypes.PopulateAsyncMethods(true)]
public class TElZipWriter : TElZipReader
{
    #region Internal Definitions

    /// <summary>
    /// Set for the whole of a compression run; Compress and BeginCompression refuse to start while
    /// it is set, and UpdateCompression and EndCompression refuse to run unless it is set.
    /// </summary>
    protected internal bool FCompressing;
    protected internal bool FNewArchive;
    /// <summary>
    /// True when the output is the work stream of the opened archive, so the run seeks it to offset
    /// 0 and the closing code leaves the stream open.
    /// </summary>
    protected internal bool FSameArchive;
    protected internal System.IO.Stream FOutputStream;
    /// <summary>
    /// Set only when this writer opened the output itself from a file name, so EndCompression knows
    /// it may close it.
    /// </summary>
    protected internal bool FOwnOutputStream;
    /// <summary>
    /// Absolute output position where the archive starts; stored header and central directory
    /// offsets are made relative to it, so with a start at 100 a header written at 612 is recorded
    /// as 512.
    /// </summary>
    protected internal ulong FOutputStreamBeginOffset;
    /// <summary>
    /// Input of the entry being compressed; FOwnCompressionStream says whether
    /// InternalFinishCompression must close it.
    /// </summary>
    protected internal System.IO.Stream FCompressionStream;
    protected internal bool FOwnCompressionStream;
    protected internal uint FCompressionAlgorithm;
    protected internal uint FCompressionLevel;
    protected internal bool FEncrypt;
    protected internal bool FStrongEncryption;
    protected internal TElZipStrongEncryptionInfo FStrongEncryptionInfo;
    protected internal TSBZipCompressionStreamNeededEvent FOnCompressionStreamNeeded;
    protected internal TSBZipCompressionStartEvent FOnCompressionStart;
    protected internal TSBZipCompressionFinishedEvent FOnCompressionFinished;
    protected internal bool FWinZipEncryption;
    protected internal uint FWinZipAesKeySize;
    /// <summary>
    /// Supplies the hexadecimal replacement names given to local headers when the central directory
    /// is strongly encrypted; it is reset to 0 at the start of each run.
    /// </summary>
    protected internal uint FEntryCounter;
    /// <summary>
    /// Byte count of the central directory before compression or encryption, collected by
    /// CentralDirectoryWrite for the Zip64 record.
    /// </summary>
    protected internal long FCentralDirUncompressedSize;
    protected internal TSBArcReplaceMode FReplaceMode;
    protected internal bool FUseUTF8Filenames;
    #endregion
    #region Auxiliary Functions

    /// <summary>
    /// Sums FileSize over non-directory entries, walking the list from the end; an empty list
    /// yields 0 because the loop body is skipped.
    /// </summary>
    protected internal ulong CalculateTotalCompressionSize()
    {
        int count;
        ulong result = 0;
        count = FArchiveEntries.Count - 1;
        if (0 <= count)  do 
        {
            if (!(FArchiveEntries[count] as TElZipArchiveDirectoryEntry).IsDirectory)
                result += (FArchiveEntries[count] as TElZipArchiveDirectoryEntry).FileSize;
            count--;
        }
        while (count != -1);
        return result;
    }


    /// <summary>
    /// Computes the CRC-32 of everything from the current position to the end in 64 KB chunks,
    /// optionally restoring the position afterwards.
    /// </summary>
    protected internal uint CalculateStreamCRC32(System.IO.Stream Stream, bool SeekBack)
    {
        byte[] Reserved_Buffer = null;
        ulong resPos = (ulong)Stream.Position;
        ulong rest = (ulong)(Stream.Length - Stream.Position);
        SBUtils.__Global.SetLength(ref Reserved_Buffer, 65536);
        int Reserved_TmpCount;
        // The variable holds the raw CRC register starting at all ones, so the inversion around
        // each call lets the register carry across chunks, and the single xor after the loop
        // yields the finished value.
        uint result = 0xFFFFFFFF;
        // The loop is driven by the bytes left when the method started, not by Read returning 0.
        while (rest > 0)
        {
            Reserved_TmpCount = Stream.Read(Reserved_Buffer, 0, 65536);
            rest -= (ulong)Reserved_TmpCount;
            result = ~SBCRC.__Global.CRC32(Reserved_Buffer, 0, Reserved_TmpCount, ~result); // raw table update: SBCRC.CRC32 inverts in and out
        }
        SBUtils.__Global.ReleaseArray(ref Reserved_Buffer);
        result ^= 0xFFFFFFFF;
        // With SeekBack the stream is returned to where reading began, so later consumers still
        // see the full input.
        if (SeekBack)
            Stream.Seek((long)resPos, System.IO.SeekOrigin.Begin);
        return result;
    }


    /// <summary>
    /// Builds the processing chain for one entry. Unit 0 compresses (or stores), and when the entry
    /// is encrypted, unit 1 encrypts and receives unit 0's output instead of the stream. Every unit
    /// is then initialised in list order.
    /// </summary>
    protected internal virtual void CreateCompressionProcessingUnits(TElZipArchiveDirectoryEntry Entry)
    {
        ClearProcessingUnits();
        // Method 0 stores data unchanged through a stored unit that writes directly to the output.
        if (Entry.CompressionMethod == 0)
        {
            FProcessingUnits.Add(null);
            FProcessingUnits[0] = new TElZipStoredProcessingUnit();
            (FProcessingUnits[0] as TElZipStoredProcessingUnit).OutputStream = FOutputStream;
            (FProcessingUnits[0] as TElZipStoredProcessingUnit).ProcessingEntry = Entry;
        }
        else
        if (Entry.CompressionMethod == 8 || 
            Entry.CompressionMethod == 9)
        {
            // Method 9 is accepted by the outer test but rejected here, so a deflate unit is built
            // only for method 8.
            if (Entry.CompressionMethod == 9)
                throw new EElZipError(124933, "Compression algorithm is not supported");
            FProcessingUnits.Add(null);
            FProcessingUnits[0] = new TElZipDeflateCompressingUnit();
            (FProcessingUnits[0] as TElZipDeflateCompressingUnit).OutputStream = FOutputStream;
            (FProcessingUnits[0] as TElZipDeflateCompressingUnit).ProcessingEntry = Entry;
            (FProcessingUnits[0] as TElZipDeflateCompressingUnit).CompressionLevel = FCompressionLevel;
            (FProcessingUnits[0] as TElZipDeflateCompressingUnit).Deflate64 = Entry.CompressionMethod == 9;
        }
        else
        if (Entry.CompressionMethod == 12)
        {
            // BZip2 and LZMA units accept levels 1 to 9 only; level 0 or 10 throws before any unit
            // is added.
            if (FCompressionLevel < 1 || FCompressionLevel > 9)
                throw new EElZipError(124944, "Invalid compression level");
            FProcessingUnits.Add(null);
            FProcessingUnits[0] = new TElZipBZip2CompressingUnit();
            (FProcessingUnits[0] as TElZipBZip2CompressingUnit).OutputStream = FOutputStream;
            (FProcessingUnits[0] as TElZipBZip2CompressingUnit).ProcessingEntry = Entry;
            (FProcessingUnits[0] as TElZipBZip2CompressingUnit).CompressionLevel = FCompressionLevel;
        }
        else
        if (Entry.CompressionMethod == 14)
        {
            if (FCompressionLevel < 1 || FCompressionLevel > 9)
                throw new EElZipError(124944, "Invalid compression level");
            FProcessingUnits.Add(null);
            // The LZMA unit is the only one given the input stream and the progress callback
            // directly, besides receiving blocks through ProcessBlock.
            FProcessingUnits[0] = new TElZipLzmaCompressingUnit();
            (FProcessingUnits[0] as TElZipLzmaCompressingUnit).DoProgress = DoProgress;
            (FProcessingUnits[0] as TElZipLzmaCompressingUnit).InputStream = FCompressionStream;
            (FProcessingUnits[0] as TElZipLzmaCompressingUnit).OutputStream = FOutputStream;
            (FProcessingUnits[0] as TElZipLzmaCompressingUnit).ProcessingEntry = Entry;
            (FProcessingUnits[0] as TElZipLzmaCompressingUnit).CompressionLevel = FCompressionLevel;
        }
        else
            throw new EElZipError(124933, "Compression algorithm is not supported");
        // The encryption unit type is chosen by entry flags in this order: the WinZipEncryption
        // flag first, then StrongEncryption, and otherwise the old-style unit.
        if (Entry.Encrypted)
        {
            if (Entry.WinZipEncryption)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[1] = new TElZipWinZipAesEncryptingUnit();
                (FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).OutputStream = FOutputStream;
                (FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).ProcessingEntry = Entry;
                (FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).Password = FPassword;
                (FProcessingUnits[1] as TElZipWinZipAesEncryptingUnit).OnPasswordNeeded = new TSBZipPasswordNeededEvent(ProcessingUnitPasswordNeeded);
            }
            else
            if (Entry.StrongEncryption)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[1] = new TElZipStrongEncryptionEncryptingUnit();
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).OutputStream = FOutputStream;
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).ProcessingEntry = Entry;
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).Password = FPassword;
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).EncryptionAlgorithm = Entry.StrongEncryptionInfo.EncryptionAlgorithm;
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).EncryptionKeySize = Entry.StrongEncryptionInfo.KeyLength;
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).UseTripleDES = Entry.StrongEncryptionInfo.Use3DES;
                (FProcessingUnits[1] as TElZipStrongEncryptionEncryptingUnit).OnPasswordNeeded = new TSBZipPasswordNeededEvent(ProcessingUnitPasswordNeeded);
            }
            else
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[1] = new TElZipOldStyleEncryptingUnit();
                (FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).OutputStream = FOutputStream;
                (FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).ProcessingEntry = Entry;
                // The old-style unit takes Entry.CRC32 before any data flows, so the CRC is
                // computed here by reading the input to its end and seeking back to where it was.
                Entry.CRC32 = CalculateStreamCRC32(FCompressionStream, true);
                (FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).Password = FPassword;
                (FProcessingUnits[1] as TElZipOldStyleEncryptingUnit).OnPasswordNeeded = new TSBZipPasswordNeededEvent(ProcessingUnitPasswordNeeded);
            }
            (FProcessingUnits[0] as TElZipProcessingUnit).OutputStream = null;
            (FProcessingUnits[0] as TElZipProcessingUnit).OutputProcessingUnit = FProcessingUnits[1] as TElZipProcessingUnit;
        }
        int i;
        int lastIndex = FProcessingUnits.Count - 1;
        // Each unit receives the shared crypto provider manager before InitializeProcessing, and
        // units are initialised in chain order.
        for (i = 0; i <= lastIndex; i++)
        {
            (FProcessingUnits[i] as TElZipProcessingUnit).CryptoProviderManager = FCryptoProviderManager;
            (FProcessingUnits[i] as TElZipProcessingUnit).InitializeProcessing();
        }
    }


    /// <summary>
    /// Builds the chain used while writing the central directory. It has an optional compressor
    /// from CompressionAlgorithm and an optional strong encryptor, with no entry attached to either
    /// unit.
    /// </summary>
    protected internal void CreateCentralDirectoryCompressingUnits()
    {
        ClearProcessingUnits();
        if (DirectoryCompressed)
        {
            if (CompressionAlgorithm == 8 ||
                CompressionAlgorithm == 9)
            {
                if (CompressionAlgorithm == 9)
                    throw new EElZipError(124933, "Compression algorithm is not supported");
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateCompressingUnit();
                (FProcessingUnits[0] as TElZipDeflateCompressingUnit).OutputStream = FOutputStream;
                (FProcessingUnits[0] as TElZipDeflateCompressingUnit).ProcessingEntry = null;
                (FProcessingUnits[0] as TElZipDeflateCompressingUnit).CompressionLevel = FCompressionLevel;
                (FProcessingUnits[0] as TElZipDeflateCompressingUnit).Deflate64 = CompressionAlgorithm == 9;
            }
            else
            if (CompressionAlgorithm == 12)
            {
                if (FCompressionLevel < 1 || FCompressionLevel > 9)
                    throw new EElZipError(124944, "Invalid compression level");
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2CompressingUnit();
                (FProcessingUnits[0] as TElZipBZip2CompressingUnit).OutputStream = FOutputStream;
                (FProcessingUnits[0] as TElZipBZip2CompressingUnit).ProcessingEntry = null;
                (FProcessingUnits[0] as TElZipBZip2CompressingUnit).CompressionLevel = FCompressionLevel;
            }
            else
            if (CompressionAlgorithm == 14)
            {
                // This path checks only the upper bound of the LZMA level, so level 0 is passed to
                // the unit here, unlike in CreateCompressionProcessingUnits.
                if (FCompressionLevel > 9)
                    throw new EElZipError(124944, "Invalid compression level");
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaCompressingUnit();
                (FProcessingUnits[0] as TElZipLzmaCompressingUnit).InputStream = FCompressionStream;
                (FProcessingUnits[0] as TElZipLzmaCompressingUnit).OutputStream = FOutputStream;
                (FProcessingUnits[0] as TElZipLzmaCompressingUnit).ProcessingEntry = null;
                (FProcessingUnits[0] as TElZipLzmaCompressingUnit).CompressionLevel = FCompressionLevel;
            }
            else
                throw new EElZipError(124933, "Compression algorithm is not supported");
        }
        int _index = 0;
        // The encryptor's index is whatever Add returns: 0 when the directory is not compressed, 1
        // when a compressor precedes it.
        if (StrongEncryption && DirectoryEncrypted)
        {
            _index = FProcessingUnits.Add(null);
            FProcessingUnits[_index] = new TElZipStrongEncryptionEncryptingUnit();
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).OutputStream = FOutputStream;
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).ProcessingEntry = null;
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).Password = FPassword;
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).EncryptionAlgorithm = StrongEncryptionInfo.EncryptionAlgorithm;
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).EncryptionKeySize = StrongEncryptionInfo.KeyLength;
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).UseTripleDES = StrongEncryptionInfo.Use3DES;
            (FProcessingUnits[_index] as TElZipStrongEncryptionEncryptingUnit).OnPasswordNeeded = new TSBZipPasswordNeededEvent(this.ProcessingUnitPasswordNeeded);
            // The compressor is linked to the encryptor only when one exists in front of it.
            if (_index > 0)
            {
                (FProcessingUnits[_index - 1] as TElZipProcessingUnit).OutputStream = null;
                (FProcessingUnits[_index - 1] as TElZipProcessingUnit).OutputProcessingUnit = FProcessingUnits[_index] as TElZipProcessingUnit;
            }
        }
        int i;
        int lastIndex = FProcessingUnits.Count - 1;
        for (i = 0; i <= lastIndex; i++)
        {
            (FProcessingUnits[i] as TElZipProcessingUnit).CryptoProviderManager = FCryptoProviderManager;
            (FProcessingUnits[i] as TElZipProcessingUnit).InitializeProcessing();
        }
    }


    /// <summary>
    /// Saves one entry's central header through CentralDirectoryWrite. It skips entries whose
    /// Process flag, or whose direct parent's flag, is cleared, and it skips directories with an
    /// empty or null name, matching what InternalCompressEntry wrote.
    /// </summary>
    protected internal void InternalWriteEntryToCentralDir(TElZipArchiveDirectoryEntry Entry)
    {
        if (!Entry.Process)
            return;
        if (Entry.Parent != null && !Entry.Parent.Process)
            return;
        if (Entry.IsDirectory)
        {
            int localLen;
            localLen = Entry.FileName != null ? Entry.FileName.Length : 0;
            if (localLen > 0)
            {
                Entry.FCentralFileHeader.OnWrite = new TSBZipWriteEvent(CentralDirectoryWrite);
                Entry.FCentralFileHeader.Save(null);
            }
        }
        else
        {
            Entry.FCentralFileHeader.OnWrite = new TSBZipWriteEvent(CentralDirectoryWrite);
            Entry.FCentralFileHeader.Save(null);
        }
    }


    protected internal void CentralDirectoryWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
    {
        // if directory is encrypted or compressed, write it through
        // the processing unit, otherwise write it as is
        FCentralDirUncompressedSize += Size;
        // The processing path is taken only if units were actually built; with the flags set but
        // no units, the bytes go straight to the output stream.
        if ((DirectoryEncrypted || DirectoryCompressed) && FProcessingUnits.Count > 0)
            (FProcessingUnits[0] as TElZipProcessingUnit).ProcessBlock(Buffer, Index, ref Size);
        else
            FOutputStream.Write(Buffer, Index, Size);
    }


    /// <summary>
    /// Copies the writer's current compression and encryption defaults into a freshly added entry,
    /// so later changes to the writer do not affect entries already queued.
    /// </summary>
    protected internal void SetupAddedFileEntry(TElZipArchiveDirectoryEntry Entry)
    {
        Entry.CompressionMethod = FCompressionAlgorithm;
        Entry.CompressionLevel = FCompressionLevel;
        Entry.Encrypted = Encrypt;
        Entry.StrongEncryption = StrongEncryption;
        Entry.WinZipEncryption = WinZipEncryption;
        // setup entry strong encryption settings
        if (Encrypt && StrongEncryption)
        {
            Entry.StrongEncryptionInfoLoaded = true;
            // encrypt using password only
            StrongEncryptionInfo.UsePassword = true;
            // These flags are set on the writer's own settings object before Assign copies it into
            // the entry, so strong encryption here always uses the password and no certificates.
            StrongEncryptionInfo.UseCertificates = false;
            Entry.StrongEncryptionInfo.Assign(FStrongEncryptionInfo);
        }
        if (WinZipEncryption)
        {
            // Version 2 is what InternalFinishCompression checks to write a CRC of 0 for these
            // entries.
            Entry.WinZipEncryptionVersion = 2;
            Entry.WinZipAesKeySize = WinZipAesKeySize;
        }
        Entry.UpdateInternalFileData();
    }


    /// <summary>
    /// When the central directory is strongly encrypted, hides the local header's identity. It sets
    /// a flag bit, drops every header extension except type 1, and replaces the stored name with a
    /// running hexadecimal counter.
    /// </summary>
    protected internal void AdjustEntryBeforeCompression(TElZipArchiveDirectoryEntry Entry)
    {
        int i;
        int j;
        byte[] counterName = null;
        byte[] hexDigits = { 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 65
                        , 66, 67, 68, 69, 70 };
        if (StrongEncryption && DirectoryEncrypted)
        {
            // set encrypt directory flag
            Entry.FLocalFileHeader.GeneralBitFlag = Entry.FLocalFileHeader.GeneralBitFlag | 8192u;
            // remove extensions
            i = 0;
            // The index advances only when an extension is kept, because RemoveExtension shifts
            // the following extensions down into the current slot.
            while (i < Entry.FLocalFileHeader.Extensions.ExtensionCount)
            {
                if (Entry.FLocalFileHeader.Extensions[i].ExtensionType == 1u)
                    i++;
                else
                    Entry.FLocalFileHeader.Extensions.RemoveExtension(i);
            }
            // Digits are collected lowest nibble first: a counter of 300 gives nibble indices 12,
            // 2, 1, and the buffer is then reversed so the name reads from the highest digit. A
            // counter of 0 still yields one digit because the loop runs at least once.
            i = (int)FEntryCounter;
            j = 0;
            do{
                SBUtils.__Global.SetLength(ref counterName, j + 1);
                counterName[j] = hexDigits[i & 15];
                j++;
                i >>= 4;
            }
            while(i != 0);
            Entry.FLocalFileHeader.FileName = SBZipUtils.__Global.ReverseBuffer(counterName);
            SBUtils.__Global.ReleaseArray(ref counterName);
            FEntryCounter++;
        }
    }


    /// <summary>
    /// Marks the entry as written. Under strong directory encryption it also clears the CRC, time,
    /// date and 32-bit sizes in the local header before that header is rewritten.
    /// </summary>
    protected internal void AdjustEntryAfterCompression(TElZipArchiveDirectoryEntry Entry)
    {
        Entry.FAlreadyCompressed = true;
        if (StrongEncryption && DirectoryEncrypted)
        {
            Entry.FLocalFileHeader.CRC32 = 0;
            Entry.FLocalFileHeader.LastModFileTime = 0;
            Entry.FLocalFileHeader.LastModFileDate = 0;
            // A size equal to uint.MaxValue is left alone, since that value marks a size stored in
            // the Zip64 extension that AdjustEntryBeforeCompression kept.
            if (Entry.FLocalFileHeader.CompressedSize < uint.MaxValue)
                Entry.FLocalFileHeader.CompressedSize = 0;
            if (Entry.FLocalFileHeader.OriginalSize < uint.MaxValue)
                Entry.FLocalFileHeader.OriginalSize = 0;
        }
    }


    /// <summary>
    /// Opens the entry's input, sets FileSize to the bytes actually available, and builds the
    /// processing chain for it.
    /// </summary>
    protected internal void InternalBeginCompression(TElZipArchiveDirectoryEntry Entry)
    {
        DoCompressionStreamNeeded(Entry, ref FCompressionStream);
        if (FCompressionStream == null)
            throw new EElZipError(124935, "No input for compression");
        ulong len;
        len = (ulong)(FCompressionStream.Length - FCompressionStream.Position);
        // The estimate recorded when the entry was added is swapped for the real length: with a
        // total of 5000, an entry estimated at 1000 and an input of 1200 remaining, the total
        // becomes 5200.
        FOverallTotal = FOverallTotal - Entry.FileSize + len;
        Entry.FileSize = len;
        Entry.CompressedSize = 0;
        // An encrypted entry with no data is downgraded to stored and unencrypted, and
        // UpdateInternalFileData refreshes its header fields before the chain is built from them.
        if (Entry.Encrypted && Entry.FileSize == 0)
        {
            Entry.CompressionMethod = 0;
            Entry.Encrypted = false;
            Entry.StrongEncryption = false;
            Entry.WinZipEncryption = false;
            Entry.StrongEncryptionInfoLoaded = false;
            Entry.UpdateInternalFileData();
        }
        // The chain must be built after the entry fields are final, because the units read the
        // method and encryption flags from the entry.
        CreateCompressionProcessingUnits(Entry);
        FProcessed = 0;
    }


    /// <summary>
    /// Prepares a whole run. It validates the default algorithm, resets counters and progress
    /// totals, allocates the shared 64 KB buffer and fixes where the archive starts in the output.
    /// </summary>
    protected internal void InternalBeginCompression()
    {
        // 1. check the compression algorithm and setup the entry counter
        if (FCompressionAlgorithm != 8 &&
            FCompressionAlgorithm != 9 &&
            FCompressionAlgorithm != 0 &&
            FCompressionAlgorithm != 12 &&
            FCompressionAlgorithm != 14)
            throw new EElZipError(124944, "Unsupported compression algorithm");
        FEntryCounter = 0;
        FOverallTotal = CalculateTotalCompressionSize();
        FOverallProcessed = 0;
        // 1a. allocate compression buffer
        SBUtils.__Global.SetLength(ref FBuffer, 65536);
        // 2. location of output stream
        if (FSameArchive)
        {
            // Writing in place starts the archive at offset 0 of the work stream; otherwise it
            // starts wherever the destination stream currently stands.
            FOutputStreamBeginOffset = 0;
            FOutputStream.Seek(0, System.IO.SeekOrigin.Begin);
        }
        else
        {
            FOutputStreamBeginOffset = (ulong)FOutputStream.Position;
        }
        // For an archive that was opened rather than created, entries already written are copied
        // to the output before any queued entry is compressed.
        if (!NewArchive)
            CopyCompressedEntries();
    }


    /// <summary>
    /// Moves one block of at most 64 KB from the input into the first processing unit and reports
    /// progress.
    /// </summary>
    protected internal void InternalUpdateCompression(TElZipArchiveDirectoryEntry Entry)
    {
        int n;
        bool cancel = false;
        n = 65536;
        // The read is capped at what the entry still needs: with FileSize 150000 and 131072
        // already processed, only 18928 bytes are requested.
        if (n > (long)(Entry.FileSize - FProcessed))
            n = (int)(Entry.FileSize - FProcessed);
        n = FCompressionStream.Read(FBuffer, 0, n);
        (FProcessingUnits[0] as TElZipProcessingUnit).ProcessBlock(FBuffer, 0, ref n);
        // The count is added after ProcessBlock, which takes it by reference and may change it.
        FProcessed += (ulong)n;
        DoProgress(FProcessed, Entry.FileSize, ref cancel);
        // A progress handler that sets cancel aborts the whole synchronous run with an exception.
        if (cancel)
        {
            throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled");
        }
    }


    protected internal void InternalUpdateCompression()
    {
        CompressEntries();
    }


    /// <summary>
    /// Flushes every unit in chain order, so the compressor's tail reaches the encryptor before the
    /// encryptor itself finishes. It then takes the CRC and the compressed size, clears the chain
    /// and closes an input this writer opened.
    /// </summary>
    protected internal virtual void InternalFinishCompression(TElZipArchiveDirectoryEntry Entry)
    {
        int i;
        int idx;
        idx = FProcessingUnits.Count;
        for (i = 0; i < idx; i++)
            (FProcessingUnits[i] as TElZipProcessingUnit).FinalizeProcessing();
        // The CRC comes from unit 0, which sees the plain data, except for entries with the
        // WinZipEncryption flag at version 2 or above, which store 0.
        if (Entry.WinZipEncryption && Entry.WinZipEncryptionVersion > 1)
            Entry.CRC32 = 0;
        else
            Entry.CRC32 = (FProcessingUnits[0] as TElZipProcessingUnit).CRC32;
        // The compressed size is what the last unit wrote, so it includes encryption overhead when
        // an encryptor is present.
        Entry.CompressedSize = (FProcessingUnits[idx - 1] as TElZipProcessingUnit).WrittenData;
        ClearProcessingUnits();
        // Only streams opened here from a path or built from InputData are closed; caller-supplied
        // streams are left open.
        if (FOwnCompressionStream && FCompressionStream != null)
        {
            FCompressionStream.Close();
            object TempObj = FCompressionStream;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FCompressionStream = (System.IO.Stream)TempObj;
        }
    }


    protected internal void InternalFinishCompression()
    {
        // The central directory is written right after the last entry. The SetLength call that
        // follows then cuts off anything the output held past that point, such as leftover bytes
        // of earlier content when writing in place.
        WriteCentralDirectory();
        // truncate the output at the current position
        FOutputStream.SetLength(FOutputStream.Position);
    }


    /// <summary>
    /// Reorders the entry list so entries already written come first, sorted by
    /// TElZipArchiveDirectoryEntryComparer, followed by queued ones. It then copies each written
    /// entry, header and data, from the work stream to the output and records its new offset.
    /// </summary>
    protected internal void CopyCompressedEntries()
    {
        int Reserved_i;
        int lastIndex;
        TElZipArchiveDirectoryEntry entry;
        TElZipLocalFileHeader hdr;
        long oldOfs;
        long newOfs;
        long rest;
        bool cancel = false;
        bool doCompress = false;
        hdr = new TElZipLocalFileHeader();
        ArrayList local = new ArrayList();
        ArrayList compr = new ArrayList();

        try
        {
            lastIndex = FArchiveEntries.Count - 1;
            // Entries are split by FAlreadyCompressed; the relative order of queued entries is
            // preserved.
            for (Reserved_i = 0; Reserved_i <= lastIndex; Reserved_i++)
            {
                if ((FArchiveEntries[Reserved_i] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
                    compr.Add(FArchiveEntries[Reserved_i]);
                else
                    local.Add(FArchiveEntries[Reserved_i]);
            }
            TElZipArchiveDirectoryEntryComparer abstractComparer = new TElZipArchiveDirectoryEntryComparer();

            try
            {
                compr.Sort(abstractComparer);
            }
            finally
            {
                object TempComparer = abstractComparer;
                SBUtils.__Global.FreeAndNil(ref TempComparer);
                abstractComparer = (TElZipArchiveDirectoryEntryComparer)TempComparer;
            }

            // CompressEntries relies on this order, which leaves all unwritten entries as a
            // trailing run of the list.
            FArchiveEntries.Clear();
            lastIndex = compr.Count - 1;
            for (Reserved_i = 0; Reserved_i <= lastIndex; Reserved_i++)
                FArchiveEntries.Add(compr[Reserved_i]);
            lastIndex = local.Count - 1;
            for (Reserved_i = 0; Reserved_i <= lastIndex; Reserved_i++)
                FArchiveEntries.Add(local[Reserved_i]);
        }
        finally
        {
            object TempObj = local;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            local = (ArrayList)TempObj;
            TempObj = compr;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            compr = (ArrayList)TempObj;
        }
        try
        {
            lastIndex = FArchiveEntries.Count - 1;
            for (Reserved_i = 0; Reserved_i <= lastIndex; Reserved_i++)
            {
                if ((FArchiveEntries[Reserved_i] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
                {
                    entry = FArchiveEntries[Reserved_i] as TElZipArchiveDirectoryEntry;
                    // Entries with Process cleared are neither copied nor counted.
                    if (!entry.Process)
                        continue;
                    DoCompressionStart(entry, ref doCompress);
                    if (!doCompress)
                    {
                        // When OnCompressionStart declines, the entry is marked not to process, so
                        // InternalWriteEntryToCentralDir leaves it out of the central directory
                        // and the archive drops it.
                        entry.Process = false;
                        FOverallProcessed += entry.FileSize;
                    }
                    else
                    {
                        // Raw copying is only valid while the stored header and data still match
                        // the entry, so a changed header or a needed recompression stops the run.
                        if (entry.LocalHeaderChanged() || entry.NeedsRecompression())
                        {
                            throw new EElZipError(124929, "Internal error");
                        }
                        oldOfs = (long)entry.LocalHeaderOffset;
                        newOfs = FOutputStream.Position;
                        FWorkStream.Seek(oldOfs, System.IO.SeekOrigin.Begin);
                        if (!FZipProcessor.ProcessLocalHeader(FWorkStream, ref hdr))
                        {
                            throw new EElZipError(124934, "Invalid local file header");
                        }
                        // The copy length is the entry's compressed size plus the BodySize read
                        // back from its local header at the old offset.
                        rest = (long)(entry.CompressedSize + hdr.BodySize);
                        SBZipUtils.__Global.CopyStreamPart(FWorkStream, oldOfs, FOutputStream, newOfs, rest);
                        if (!entry.IsDirectory)
                        {
                            DoProgress(entry.FileSize, entry.FileSize, ref cancel);
                            if (cancel)
                            {
                                throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled");
                            }
                            FOverallProcessed += entry.FileSize;
                        }
                        // The stored offset is the absolute output position of the copy.
                        entry.LocalHeaderOffset = (ulong)newOfs;
                        // The output is positioned after the copied bytes explicitly, so the next
                        // entry follows regardless of where CopyStreamPart left the stream.
                        FOutputStream.Seek(newOfs + rest, System.IO.SeekOrigin.Begin);
                        DoCompressionFinished(entry);
                    }
                }
            }
        }
        finally
        {
            object TempObj = hdr;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            hdr = (TElZipLocalFileHeader)TempObj;
        }
    }


    /// <summary>
    /// Compresses only the trailing run of entries not yet written. During a run it scans back from
    /// the end to the last written entry, so entries [written, written, queued, queued] start at
    /// index 2.
    /// </summary>
    protected internal void CompressEntries()
    {
        int i;
        int StartIndex;
        if (FCompressing)
        {
            StartIndex = FArchiveEntries.Count;
            while (StartIndex > 0 && 
                !(FArchiveEntries[StartIndex - 1] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
                StartIndex--;
        }
        else
            StartIndex = 0;
        int lastIndex = FArchiveEntries.Count - 1;
        for (i = StartIndex; i <= lastIndex; i++)
        {
            if (!(FArchiveEntries[i] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
                InternalCompressEntry(FArchiveEntries[i] as TElZipArchiveDirectoryEntry);
        }
    }


    /// <summary>
    /// Writes the central directory and its end records. It streams every entry's central header,
    /// optionally through a compressor and encryptor chain, then writes Zip64 end-of-directory and
    /// locator records when needed, and always ends with the classic end record.
    /// </summary>
    protected internal void WriteCentralDirectory()
    {
        ulong outpos;
        ulong cdsz;
        ulong cdofs;
        int i;
        ulong count;
        TElZipEndOfCentralDirectory hdr;
        TElZip64EndOfCentralDirectoryLocator zip64l;
        TElZip64EndOfCentralDirectory zip64;
        bool need64;
        // The absolute start of the directory is captured before any header is written; the size
        // is measured against it afterwards.
        outpos = (ulong)FOutputStream.Position;
        FCentralDirUncompressedSize = 0;
        // Units are built only when the directory is compressed or encrypted, before any header is
        // written, so every byte passes through them.
        if (DirectoryEncrypted || DirectoryCompressed)
        {
            CreateCentralDirectoryCompressingUnits();
        }
        {
            int lastIndex = FArchiveEntries.Count - 1;
            for (i = 0;  i <= lastIndex; i++)
            {
                InternalWriteEntryToCentralDir(FArchiveEntries[i] as TElZipArchiveDirectoryEntry);
            }
        }
        // The chain is flushed so the compressed or encrypted tail is on the stream before its
        // size is measured.
        if (DirectoryEncrypted || DirectoryCompressed)
        {
            int lastUnit = FProcessingUnits.Count - 1;
            for (i = 0; i <= lastUnit; i++)
                (FProcessingUnits[i] as TElZipProcessingUnit).FinalizeProcessing();
            ClearProcessingUnits();
        }
        hdr = new TElZipEndOfCentralDirectory();
        try
        {
            count = CalculateEntries(Directory);
            // The size is the byte count actually written, which is the processed size when the
            // directory is compressed or encrypted.
            cdsz = (ulong)(FOutputStream.Position - (long)outpos);
            // The offset is made relative to the archive start: a directory at position 5100 with
            // a start of 100 is recorded as 5000.
            outpos -= FOutputStreamBeginOffset;
            need64 = false;
            hdr.DiskNumber = 0;
            hdr.CentralDirStartDisk = 0;
            // A processed directory always needs the Zip64 record, because the record carries its
            // compression and encryption details.
            if (DirectoryEncrypted || DirectoryCompressed)
            {
                need64 = true;
            }
            // 65535 and uint.MaxValue are written as markers, and any overflow forces the Zip64
            // record that holds the real 64-bit values.
            if (count >= 65535)
            {
                hdr.EntriesOnDiskCount = 65535;
                hdr.EntriesCount = 65535;
                need64 = true;
            }
            else
            {
                hdr.EntriesOnDiskCount = (uint)count;
                hdr.EntriesCount = (uint)count;
            }
            if (cdsz >= uint.MaxValue)
            {
                hdr.CentralDirSize = uint.MaxValue;
                need64 = true;
            }
            else
                hdr.CentralDirSize = (uint)cdsz;
            if (outpos >= uint.MaxValue)
            {
                hdr.CentralDirOffset = uint.MaxValue;
                need64 = true;
            }
            else
                hdr.CentralDirOffset = (uint)outpos;
            // For a processed directory the classic record's counts are overwritten with fixed
            // values, which replaces whatever the overflow test set.
            if (DirectoryEncrypted || DirectoryCompressed)
            {
                hdr.EntriesCount = 65535;
                hdr.EntriesOnDiskCount = 0;
            }
            // The archive comment is stored in the classic end record only.
            hdr.Comment = SBUtils.__Global.BytesOfString(FArchiveComment);
            if (need64)
            {
                // The Zip64 record starts right where the directory ended, and the locator points
                // to that relative position.
                cdofs = (ulong)(FOutputStream.Position - (long)FOutputStreamBeginOffset);
                zip64 = new TElZip64EndOfCentralDirectory();
                zip64l = new TElZip64EndOfCentralDirectoryLocator();

                try
                {
                    // Structure version 2 adds the directory's compression method, both sizes and
                    // the strong encryption parameters; version 1 omits them.
                    if (DirectoryCompressed || DirectoryEncrypted)
                    {
                        zip64.StructureVersion = 2;
                        zip64.VersionMadeBy = 62;
                        zip64.VersionToExtract = 62;
                        zip64.CompressionMethod = CompressionAlgorithm;
                        zip64.CompressedSize = cdsz;
                        zip64.OriginalSize = (ulong)FCentralDirUncompressedSize;
                        zip64.EncryptionAlgorithm = StrongEncryptionInfo.EncryptionAlgorithm;
                        zip64.KeyLength = StrongEncryptionInfo.KeyLength;
                        if (StrongEncryptionInfo.Use3DES)
                            zip64.EncryptionFlags = 0x4001;
                        else
                            zip64.EncryptionFlags = 1;
                        zip64.HashAlgortihm = 0;
                    }
                    else
                    {
                        zip64.StructureVersion = 1;
                        zip64.VersionMadeBy = 45;
                        zip64.VersionToExtract = 45;
                    }
                    zip64.DiskNumber = 0;
                    zip64.CentralDirStartDisk = 0;
                    zip64.EntriesCount = count;
                    zip64.EntriesOnDiskCount = count;
                    zip64.CentralDirOffset = outpos;
                    zip64.CentralDirSize = cdsz;
                    zip64l.DiskNumber = 0;
                    zip64l.Offset = cdofs;
                    zip64l.TotalDiskCount = 1;
                    // The Zip64 record, then its locator, then the classic end record are written
                    // back to back, so the classic record ends the stream before truncation.
                    zip64.SaveToStream(FOutputStream, null);
                    zip64l.SaveToStream(FOutputStream, null);
                }
                finally
                {
                    object TempObj = zip64;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    zip64 = (TElZip64EndOfCentralDirectory)TempObj;
                    TempObj = zip64l;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    zip64l = (TElZip64EndOfCentralDirectoryLocator)TempObj;
                }
            }
            hdr.SaveToStream(FOutputStream, null);
        }
        finally
        {
            object TempObj = hdr;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            hdr = (TElZipEndOfCentralDirectory)TempObj;
        }
    }


    /// <summary>
    ///  Compresses all queued files into the given stream, or into the opened archive if no stream is given.
    /// </summary>
    public virtual void Compress(System.IO.Stream Destination)
    {
        if (1 - SBUtils.__Global.GetTimeLen() != 0)
            SBArcBase.__Global.TickCounter();
        // A run already in progress, whether from BeginCompression or a nested call, is refused.
        if (FCompressing)
        {
            throw new EElZipError(124955, "Invalid method sequence");
        }
        // A null destination, or the work stream itself, selects in-place writing, which requires
        // an opened archive.
        if (Destination == null || FWorkStream == Destination)
        {
            if (!FOpened)
            {
                throw new EElZipFatalError(124952, "Archive is not opened");
            }
            FSameArchive = true;
            FOutputStream = FWorkStream;
        }
        else
        {
            FSameArchive = false;
            FOutputStream = Destination;
            FOwnOutputStream = false;
        }

        // The flag and output reference are reset even on failure; a caller-supplied stream is
        // never closed here.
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
    /// Runs the three phases of a full compression in order: set up and copy existing entries,
    /// compress queued ones, then write the central directory and truncate.
    /// </summary>
    protected internal virtual void InternalCompress()
    {
        if (1 - SBUtils.__Global.GetTimeLen() != 0)
            ArchiveComment = "Generator: SecureBlackbox. This is a TIME-LIMITED version that will" +
                " expire in " + SBUtils.__Global.GetRemainingDays() + " days.";
        InternalBeginCompression();
        InternalUpdateCompression();
        InternalFinishCompression();
    }
    #endregion
    #region CompressEntries


    /// <summary>
    /// Writes one queued entry. Directories get a single header with zero sizes. A file gets a
    /// placeholder header, its data through the processing chain, and then the same header
    /// rewritten in place with the final CRC and sizes.
    /// </summary>
    protected internal virtual void InternalCompressEntry(TElZipArchiveDirectoryEntry Entry)
    {
        ulong compPos;
        ulong resPos;
        bool doCompress = false;
        if (!Entry.Process)
            return;
        // A child of an unprocessed parent is dropped too, and its size still counts as processed
        // so overall progress reaches the total.
        if (Entry.Parent != null && !Entry.Parent.Process)
        {
            Entry.Process = false;
            if (!Entry.IsDirectory)
                FOverallProcessed += Entry.FileSize;
            return;
        }
        if (Entry.IsDirectory)
        {
            int localLen;
            localLen = Entry.FileName != null ? Entry.FileName.Length : 0;
            // Skip directories with blank names
            if (localLen > 0)
            {
                Entry.UpdateInternalFileData();
                DoCompressionStart(Entry, ref doCompress);
                if (!doCompress)
                {
                    Entry.Process = false;
                    return;
                }
                // Directory entries are always stored with zero sizes and CRC, and their header is
                // written once because nothing follows it.
                Entry.CompressionMethod = 0;
                AdjustEntryBeforeCompression(Entry);
                Entry.CompressedSize = 0;
                Entry.FileSize = 0;
                Entry.CRC32 = 0;
                AdjustEntryAfterCompression(Entry);
                // The recorded offset is relative to the archive start, unlike the absolute
                // offsets set when copying existing entries.
                Entry.LocalHeaderOffset = (ulong)(FOutputStream.Position - (long)FOutputStreamBeginOffset);
                Entry.FLocalFileHeader.SaveToStream(FOutputStream, null);
                DoCompressionFinished(Entry);
            }
        }
        else
        {
            Entry.UpdateInternalFileData();
            DoCompressionStart(Entry, ref doCompress);
            if (!doCompress)
            {
                Entry.Process = false;
                FOverallProcessed += Entry.FileSize;
                return;
            }

            try
            {
                // The input is opened and the chain built before AdjustEntryBeforeCompression,
                // since that step may downgrade an empty encrypted entry and the header must
                // reflect the final flags.
                InternalBeginCompression(Entry);
                AdjustEntryBeforeCompression(Entry);
                // The first header save reserves space. The rewrite below overwrites it in place,
                // so the header's byte length must not change between the two saves.
                compPos = (ulong)FOutputStream.Position;
                Entry.LocalHeaderOffset = compPos - FOutputStreamBeginOffset;
                Entry.FLocalFileHeader.SaveToStream(FOutputStream, null);
                try
                {
                    while (FProcessed < Entry.FileSize)
                    {
                        InternalUpdateCompression(Entry);
                    }
                }
                finally
                {
                    // The chain is finalised even when compression throws, so units are cleared
                    // and an owned input is closed.
                    InternalFinishCompression(Entry);
                }
                AdjustEntryAfterCompression(Entry);
                resPos = (ulong)FOutputStream.Position;
                // After the rewrite the stream returns to the end of the data, so the next entry
                // is appended there.
                FOutputStream.Seek((long)compPos, System.IO.SeekOrigin.Begin);
                Entry.FLocalFileHeader.SaveToStream(FOutputStream, null);
                FOutputStream.Seek((long)resPos, System.IO.SeekOrigin.Begin);
                FOverallProcessed += Entry.FileSize;
                DoCompressionFinished(Entry);
            }
            finally
            {

                // An input stream the entry owns is freed whether or not compression succeeded.
                if (Entry.FreeInputStream && Entry.InputStream != null)
                {
                    object TempObj = Entry.FInputStream;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Entry.FInputStream = (System.IO.Stream)TempObj;
                }
            }
        }
    }
    #endregion
    #region OnCompression routines



    /// <summary>
    /// Finds the input for an entry, trying in order its InputStream, then InputPath, then
    /// non-empty InputData, and finally OnCompressionStreamNeeded. It records whether the writer
    /// owns the result; if nothing supplies a stream, it returns null and InternalBeginCompression
    /// throws.
    /// </summary>
    protected internal void DoCompressionStreamNeeded(TElZipArchiveDirectoryEntry Entry, ref System.IO.Stream Stream)
    {
        int err;
        TElCustomFileSystemAdapter cFSAdapter = CurrentFSAdapter();

        Stream = null;
        if (Entry.InputStream != null)
        {
            FOwnCompressionStream = false;
            Stream = Entry.InputStream;
        }
        else if (Entry.InputPath != null && Entry.InputPath.Length > 0)
        {
            // A file-system failure is raised through the adapter's error helper rather than
            // returned.
            err = cFSAdapter.GetFileStream(Entry.InputPath, 1u, TSBFileShareMode.ssmDenyWrite, ref Stream);
            if (err != 0)
                SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(cFSAdapter, err, Entry.InputPath);
            FOwnCompressionStream = true;
        }
        else if (Entry.InputData != null && Entry.InputData.Length > 0)
        {
            // The data is wrapped in a new memory stream rewound to 0, so the whole array counts
            // as remaining input.
            Stream = new System.IO.MemoryStream();
            Stream.Write(Entry.InputData, 0, (Entry.InputData != null ? (Entry.InputData).Length : 0));
            Stream.Position = 0;
            FOwnCompressionStream = true;
        }
        else if (FOnCompressionStreamNeeded != null)
        {
            // A stream supplied by the handler stays the handler's to close.
            FOwnCompressionStream = false;
            FOnCompressionStreamNeeded(this, Entry, ref Stream);
        }
    }


    /// <summary>
    /// Compression proceeds by default; a handler can set the flag to false to skip the entry.
    /// </summary>
    protected internal void DoCompressionStart(TElZipArchiveDirectoryEntry Entry, ref bool DoCompress)
    {
        DoCompress = true;
        if (FOnCompressionStart != null)
            FOnCompressionStart(this, Entry, ref DoCompress);
    }


    protected internal void DoCompressionFinished(TElZipArchiveDirectoryEntry Entry)
    {
        if (FOnCompressionFinished != null)
            FOnCompressionFinished(this, Entry);
    }
    #endregion
    #region Event Handling routines


    protected internal override void DoEntryAdded(TElZipArchiveDirectoryEntry Entry)
    {
        base.DoEntryAdded(Entry);
    }


    protected internal override void DoEntryRemoved(TElZipArchiveDirectoryEntry Entry)
    {
        base.DoEntryRemoved(Entry);
    }

    #endregion
    #region GetSetProps routines

    protected internal virtual uint GetCompressionAlgorithm()
    {
        uint result = FCompressionAlgorithm;

        return result;
    }


    /// <summary>
    /// The value is stored unchecked; InternalBeginCompression and the unit builders reject
    /// unsupported methods later.
    /// </summary>
    protected internal virtual void SetCompressionAlgorithm(uint Value)
    {
        FCompressionAlgorithm = Value;
    }


    protected internal virtual uint GetCompressionLevel()
    {
        uint result = FCompressionLevel;

        return result;
    }


    /// <summary>
    /// Levels are validated only when a BZip2 or LZMA unit is built.
    /// </summary>
    protected internal virtual void SetCompressionLevel(uint Value)
    {
        FCompressionLevel = Value;
    }


    protected internal virtual bool GetEncrypt()
    {
        bool result = FEncrypt;

        return result;
    }


    protected internal virtual void SetEncrypt(bool Value)
    {
        FEncrypt = Value;
    }


    protected internal virtual bool GetStrongEncryption()
    {
        bool result = FStrongEncryption;

        return result;
    }


    protected internal virtual void SetStrongEncryption(bool Value)
    {
        FStrongEncryption = Value;
    }


    protected internal virtual bool GetWinZipEncryption()
    {
        bool result = FWinZipEncryption;

        return result;
    }


    protected internal virtual void SetWinZipEncryption(bool Value)
    {
        FWinZipEncryption = Value;
    }


    /// <summary>
    /// Only stored here; WriteCentralDirectory reads it to decide whether the directory goes
    /// through processing units and Zip64.
    /// </summary>
    protected internal override void SetDirectoryCompressed(bool Value)
    {
        FDirectoryCompressed = Value;
    }


    protected internal override void SetDirectoryEncrypted(bool Value)
    {
        FDirectoryEncrypted = Value;
    }


    /// <summary>
    /// Stores the mime type, and for a newly created open archive also keeps the stored "mimetype"
    /// entry in step. An existing entry gets the new UTF-8 data; otherwise one is added only while
    /// the directory is still empty, and it throws if entries already exist.
    /// </summary>
    protected internal void SetMimeType(string Value)
    {
        TElZipArchiveDirectoryEntry entry;
        FMimeType = Value;
        if (FNewArchive && FOpened)
        {
            entry = Directory.EntryWithName("mimetype");
            if (entry != null)
            {
                entry.InputData = SBStrUtils.__Global.StrToUTF8(FMimeType);
            }
            else
            {
                if (Directory.EntriesCount > 0)
                {
                    throw new EElZipError(124958, "Cannot add mimetype entry : it should be the first item in archive");
                }
                entry = Directory.AddNewEntry("mimetype");
                entry.IsDirectory = false;
                entry.CompressionMethod = 0;
                entry.InputData = SBStrUtils.__Global.StrToUTF8(FMimeType);
            }
        }
    }

    #endregion
    #region Constructors / destructors

    /// <summary>
    ///  Component constructor.
    /// </summary>
    /// <param name="AOwner">
    ///  The owner object.
    /// </param>
    public TElZipWriter(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
    {
        // Defaults are method 8 at level 6, no encryption, a key size of 128 for the
        // WinZipEncryption option, and a replace mode that keeps existing entries.
        FNewArchive = false;
        FCompressing = false;
        FOutputStream = null;
        FOwnOutputStream = false;
        FCompressionStream = null;
        FOwnCompressionStream = false;
        FCompressionAlgorithm = 8;
        FCompressionLevel = 6;
        FEncrypt = false;
        FStrongEncryption = false;
        FStrongEncryptionInfo = new TElZipStrongEncryptionInfo();
        FOnCompressionStreamNeeded = null;
        FOnCompressionStart = null;
        FOnCompressionFinished = null;
        FWinZipEncryption = false;
        FWinZipAesKeySize = 128;
        FEntryCounter = 0;
        FReplaceMode = TSBArcReplaceMode.armNever;
        FUseUTF8Filenames = false;
    }


    /// <summary>
    ///  Component constructor.
    /// </summary>
    public TElZipWriter() : this((SBBaseClasses.TSBComponentBase)null)
    {
    }


    /// <summary>
    ///  Component destructor.
    /// </summary>
    public override void Destroy()
    {
        // A run still in progress is finished first, so its central directory is written before
        // the writer is freed.
        if (FCompressing)
            EndCompression();
        object TempObj = FStrongEncryptionInfo;
        SBUtils.__Global.FreeAndNil(ref TempObj);
        FStrongEncryptionInfo = (TElZipStrongEncryptionInfo)TempObj;
        FOutputStream = null;
        FCompressionStream = null;
        base.Destroy();
    }
    #endregion
    #region Public methods

    /// <summary>
    ///  Prepares a new archive to fill it with files (compress).
    /// </summary>
    public virtual void CreateArchive()
    {
        // Before anything else, it checks the license key and throws a license error when a key is
        // set but lacks the package this check asks for.
        SBUtils.__Global.CheckLicenseKey();
        if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
        {
            throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
        }
        if (1 - SBUtils.__Global.GetTimeLen() != 0)
            SBArcBase.__Global.TickCounter();
        if (FCompressing)
            EndCompression();
        // Creating an archive ends any run in progress, clears both entry lists and drops the
        // output, so the next Compress call must name a destination.
        FNewArchive = true;
        FOpened = true;
        Directory.Clear();
        FArchiveEntries.Clear();
        FOwnOutputStream = false;
        FOutputStream = null;
        // The "mimetype" entry is added before any other entry, stored without compression.
        if (FMimeType != null && FMimeType.Length > 0)
        {
            TElZipArchiveDirectoryEntry entry = Directory.AddNewEntry("mimetype");
            entry.IsDirectory = false;
            entry.CompressionMethod = 0;
            entry.InputData = SBStrUtils.__Global.StrToUTF8(FMimeType);
        }
    }


    /// <summary>
    /// Discards the add result code.
    /// </summary>
    public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, string Path)
    {
        short res;
        TElZipArchiveDirectoryEntry result = Add(Parent, Path, out res);
        return result;
    }


    /// <summary>
    /// Adds a file, or a directory tree recursively, from the file system under Parent and returns
    /// the entry. AddResult is 0 when a new entry is created, 1 when an existing one is replaced by
    /// the replace mode or by the user, 2 when replaced because the file is newer, and 3 when
    /// nothing is added or the existing entry is kept.
    /// </summary>
    public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, string Path, out short AddResult)
    {
        string m;
        string entryName = null;
        bool useMask;
        bool ok;
        int action;
        TElZipArchiveDirectoryEntry resEntry;
        TElVFSEntryInformation inf;
        TElVFSEntryInformationList info;
        TElCustomFileSystemAdapter cFSAdapter = CurrentFSAdapter();

        resEntry = null;
        // The result starts as "not added", so early returns that skip a path report 3.
        AddResult = 3;

        if (Parent == null)
            Parent = Directory;
        if (!Parent.IsDirectory)
            throw new EElZipFatalError(124954, "Parent is not a directory");
        // A path with a mask splits into a name mask and a directory mask kept in fields.
        // Recursive calls see these fields, and only this outer call clears them, in the finally
        // block.
        if (SBStrUtils.__Global.IsFileMask(Path))
        {
            FFileMask = SBStrUtils.__Global.SBExtractFileName(Path);
            FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Path);
            m = SBStrUtils.__Global.ExtractPathFromMask(Path);
            if (m == null || m.Length == 0)
                m = ".";
            useMask = true;
        }
        else
        {
            m = SBStrUtils.__Global.PathTrim(Path);
            useMask = false;
        }

        try
        {
            // if this is a directory, add its contents recursively
            // (if needed)
            if (cFSAdapter.DirectoryExists(m))
            {
                // Without a mask, the directory itself becomes an entry; with a mask, its contents
                // go straight into Parent.
                if (!useMask)
                {
                    if (FDirectoryMask != null && FDirectoryMask.Length > 0 && 
                        !cFSAdapter.NameMatchesMask(m, FDirectoryMask))
                    {
                        return resEntry;
                    }
                    entryName = SBStrUtils.__Global.PathLastComponent(m);
                    // check whether entry with this name is in the target
                    // directory listing
                    resEntry = Parent.EntryWithName(entryName);
                    // Existing entries with the same name are resolved by ReplaceMode before a new
                    // entry is made.
                    if (resEntry != null)
                    {
                        // invoke appropriate action handler given by
                        // ReplaceMode property
                        if (FReplaceMode == TSBArcReplaceMode.armAlways)
                        {
                            // remove and add entry (replace)
                            Parent.RemoveEntry(resEntry);
                            AddResult = 1;
                        }
                        else
                        if (FReplaceMode == TSBArcReplaceMode.armNever)
                        {
                            AddResult = 3;
                            return resEntry;
                        }
                        else
                        if (FReplaceMode == TSBArcReplaceMode.armOnlyNewer)
                        {
                            // With ReplaceMode set to armOnlyNewer, an archive entry with a time
                            // of 10:00 blocks a file modified at 10:00 or earlier, and is replaced
                            // (result 2) only by a file modified later.
                            inf = new TElVFSEntryInformation();
                            try
                            {
                                // get info on file system entry
                                if (cFSAdapter.GetEntryInformation(m, inf) != 0)
                                {
                                    throw new EElZipError(124936, "Invalid path");
                                }
                                // if the time is the same or newer, don't replace
                                if (resEntry.Attributes.ModTime >= inf.DateModified)
                                {
                                    AddResult = 3;
                                    return resEntry;
                                }
                            }
                            finally
                            {
                                object TempObj = inf;
                                SBUtils.__Global.FreeAndNil(ref TempObj);
                                inf = (TElVFSEntryInformation)TempObj;
                            }
                            // else replace
                            AddResult = 2;
                            Parent.RemoveEntry(resEntry);
                        }
                        else
                        {
                            // The handler starts with action 4097, which keeps the existing entry.
                            // 4098 throws, 4099 replaces it, and any other value throws.
                            action = 4097;
                            DoUserActionNeeded(4103,
                                "File is already in archive", resEntry, ref action);
                            // handle abort, skip or replace
                            if (action == 4098)
                                throw new EElZipFatalError(124953, "File is already in archive");
                            else
                            if (action == 4097)
                            {
                                AddResult = 3;
                                return resEntry;
                            }
                            else
                            if (action == 4099)
                            {
                                AddResult = 1;
                                Parent.RemoveEntry(resEntry);
                            }
                            else
                                throw new EElZipFatalError(124945, "Invalid action requested");
                        }
                    }
                    else
                        AddResult = 0;
                    // The new directory entry takes its modification time and the low byte of the
                    // file-system attributes, and is stored with method 0.
                    inf = new TElVFSEntryInformation();
                    try
                    {
                        // get info on file system entry
                        if (cFSAdapter.GetEntryInformation(m, inf) != 0)
                        {
                            throw new EElZipError(124936, "Invalid path");
                        }
                        resEntry = Parent.AddNewEntry(SBStrUtils.__Global.PathLastComponent(m));
                        resEntry.IsDirectory = true;
                        resEntry.CompressionMethod = 0;
                        resEntry.FileAttributesCompatibility = 0;
                        resEntry.Attributes.RawAttributes = (byte)(inf.Attributes & 0xFF);
                        resEntry.Attributes.Directory = true;
                        resEntry.Attributes.ModTime = inf.DateModified;
                    }
                    finally
                    {
                        object TempObj2 = inf;
                        SBUtils.__Global.FreeAndNil(ref TempObj2);
                        inf = (TElVFSEntryInformation)TempObj2;
                    }
                }
                else
                {
                    // go one level deeper
                    resEntry = Parent;
                }
                // Records whether any child was added, so a masked walk that matches nothing can
                // undo its directory entry.
                ok = false;
                // enum files of this level
                
                if (cFSAdapter.EnumDirectoryEntries(m, "*", false, out info) != 0)
                {
                    throw new EElZipError(124936, "Invalid path");
                }
                try
                {
                    int lastIndex = info.Count - 1;
                    for (int i = 0;  i <= lastIndex; i++)
                    {
                        // The name mask filters files only; subdirectories are always descended
                        // into.
                        if ((FFileMask != null && FFileMask.Length > 0)
                            && (info[i].FileType == TSBFileType.sftFile)
                            && !cFSAdapter.NameMatchesMask(info[i].Name, FFileMask))
                            continue;
                        // Each child goes back through Add, so subdirectories recurse and files
                        // get their entries with the shared masks still in force.
                        if (Add(resEntry, SBStrUtils.__Global.PathConcatenate(m, info[i].Name)) != null)
                            ok = true;
                    }
                }
                finally
                {
                    object TempObj3 = info;
                    SBUtils.__Global.FreeAndNil(ref TempObj3);
                    info = (TElVFSEntryInformationList)TempObj3;
                }
                // in case file mask wasn't null and no entries were
                // added, delete the entry
                if (FFileMask != null && FFileMask.Length > 0)
                {
                    // With a name mask and no matches, the directory entry is removed and the call
                    // reports that nothing was added.
                    if (!ok)
                    {
                        Parent.RemoveEntry(resEntry);
                        AddResult = 3;
                        resEntry = null;
                    }
                    else
                        AddResult = 0;
                }
            }
            else
            if (cFSAdapter.FileExists(m))
            {
                // skip file if it doesn't match the file mask
                if (FFileMask != null && FFileMask.Length > 0 && !cFSAdapter.NameMatchesMask(m, FFileMask))
                {
                    return resEntry;
                }
                // skip file if directory part doesn't match masks
                if (FDirectoryMask != null && FDirectoryMask.Length > 0 &&
                    !cFSAdapter.NameMatchesMask(SBStrUtils.__Global.SBExtractFilePath(m),FDirectoryMask))
                {
                    return resEntry;
                }

                // The file passed both mask checks, so the entry name is the last path component,
                // matched against Parent's existing entries for replacement.
                entryName = SBStrUtils.__Global.PathLastComponent(m);

                // check whether entry with this name is in the target
                // directory listing
                resEntry = Parent.EntryWithName(entryName);
                if (resEntry != null)
                {
                    // invoke appropriate action handler given by
                    // ReplaceMode property
                    if (FReplaceMode == TSBArcReplaceMode.armAlways)
                    {
                        // remove and add entry (replace)
                        AddResult = 1;
                        Parent.RemoveEntry(resEntry);
                    }
                    else
                    if (FReplaceMode == TSBArcReplaceMode.armNever)
                    {
                        AddResult = 3;
                        return resEntry;
                    }
                    else
                    if (FReplaceMode == TSBArcReplaceMode.armOnlyNewer)
                    {
                        inf = new TElVFSEntryInformation();

                        try
                        {
                            // get info on file system entry
                            if (cFSAdapter.GetEntryInformation(m, inf) != 0)
                            {
                                throw new EElZipError(124936, "Invalid path");
                            }
                            // if the time is the same or newer, don't replace
                            if (resEntry.Attributes.ModTime >= inf.DateModified)
                            {
                                AddResult = 3;
                                return resEntry;
                            }
                        }
                        finally
                        {
                            object TempObj4 = inf;
                            SBUtils.__Global.FreeAndNil(ref TempObj4);
                            inf = (TElVFSEntryInformation)TempObj4;
                        }
                        // else replace
                        AddResult = 2;
                        Parent.RemoveEntry(resEntry);
                    }
                    else
                    {
                        action = 4097;
                        DoUserActionNeeded(4103,
                            "File is already in archive", resEntry, ref action);
                        if (action == 4098)
                            throw new EElZipFatalError(124953, "File is already in archive");
                        else
                        if (action == 4097)
                        {
                            AddResult = 3;
                            return resEntry;
                        }
                        else
                        if (action == 4099)
                        {
                            AddResult = 1;
                            Parent.RemoveEntry(resEntry);
                        }
                        else
                            throw new EElZipFatalError(124945, "Invalid action requested");
                    }
                }
                else
                    AddResult = 0;
                inf = new TElVFSEntryInformation();
                try
                {
                    // get info on file system entry
                    if (cFSAdapter.GetEntryInformation(m, inf) != 0)
                    {
                        throw new EElZipError(124936, "Invalid path");
                    }
                    resEntry = Parent.AddNewEntry(entryName);
                    resEntry.IsDirectory = false;
                    resEntry.FileAttributesCompatibility = 0;
                    resEntry.Attributes.RawAttributes = (byte)(inf.Attributes & 0xFF);
                    resEntry.Attributes.Directory = false;
                    resEntry.Attributes.ModTime = inf.DateModified;
                    // The size comes from the file system at add time; InternalBeginCompression
                    // replaces it with the bytes actually readable at compression time.
                    resEntry.FileSize = (ulong)inf.Size;
                }
                finally
                {
                    object TempObj5 = inf;
                    SBUtils.__Global.FreeAndNil(ref TempObj5);
                    inf = (TElVFSEntryInformation)TempObj5;
                }
                // Only the path is kept; the file is opened when its entry is compressed.
                resEntry.InputPath = m;
                SetupAddedFileEntry(resEntry);
            }
            else
            {
                throw new EElZipError(124936, "Invalid path");
            }
        }
        finally
        {
            // Masks are cleared only by the call that set them, so nested calls do not erase them
            // mid-walk.
            if (useMask)
            {
                FFileMask = "";
                FDirectoryMask = "";
            }
            SBUtils.__Global.ReleaseString(ref m);
            SBUtils.__Global.ReleaseString(ref entryName);
        }
        return resEntry;
    }


    public TElZipArchiveDirectoryEntry Add(string Path, out short AddResult)
    {
        TElZipArchiveDirectoryEntry result = Add(Directory, Path, out AddResult);
        return result;
    }


    public TElZipArchiveDirectoryEntry Add(string Path)
    {
        TElZipArchiveDirectoryEntry result = Add(Directory, Path);
        return result;
    }


    /// <summary>
    ///  Adds a file represented by <c>TStream</c> class instance to a Zip archive.
    /// </summary>
    /// <param name="Stream">
    ///  Stream that holds the real input data.
    /// </param>
    /// <param name="Parent">
    ///  Archive entry that shall hold the direct parent directory of the added entry.
    /// </param>
    /// <returns>
    ///  The newly added file's descriptor, which may be adjusted (play with file attributes, compression mode, etc.).
    /// </returns>
    public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, System.IO.Stream Stream)
    {
        TElZipArchiveDirectoryEntry result = Add(Parent, Stream, "");
        return result;
    }


    public TElZipArchiveDirectoryEntry Add(System.IO.Stream Stream)
    {
        TElZipArchiveDirectoryEntry result = Add(Directory, Stream, "");
        return result;
    }


    /// <summary>
    /// Queues a stream as a file entry timestamped now, in local time or UTC as the global setting
    /// selects. The stream is not read until compression.
    /// </summary>
    public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, System.IO.Stream Stream, string FileName)
    {
        
        TElZipArchiveDirectoryEntry resEntry;

        resEntry = Parent.AddNewEntry("entry");
        // Without a name, the entry is named from Parent's count after the add, so the first entry
        // in an empty directory becomes "entry1".
        if (SBStrUtils.__Global.StringIsEmpty(FileName))
            resEntry.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
        else
            resEntry.FileName = FileName;
        resEntry.IsDirectory = false;

        resEntry.CompressionMethod = CompressionAlgorithm;
        resEntry.FileAttributesCompatibility = 0;
        resEntry.Attributes.RawAttributes = 0;

        if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            resEntry.Attributes.ModTime = SBUtils.__Global.DateTimeNow();
        else
            resEntry.Attributes.ModTime = SBUtils.__Global.DateTimeUtcNow();
        // FileSize is the whole stream length, while compression reads from the current position;
        // InternalBeginCompression corrects the size and progress total.
        resEntry.FileSize = (ulong)Stream.Length;
        resEntry.InputStream = Stream;
        SetupAddedFileEntry(resEntry);

        return resEntry;
    }


    public TElZipArchiveDirectoryEntry Add(System.IO.Stream Stream, string FileName)
    {
        TElZipArchiveDirectoryEntry result = Add(Directory, Stream, FileName);
        return result;
    }


    /// <summary>
    ///  Adds an arbitrary chunk of data to a Zip archive.
    /// </summary>
    /// <param name="Buf">
    ///  The buffer that holds the input data to add.
    /// </param>
    /// <param name="StartIndex">
    ///  The start of the data chunk to add.
    /// </param>
    /// <param name="Count">
    ///  The length of the data chunk to add.
    /// </param>
    /// <param name="Parent">
    ///  The archive entry that should hold the parent directory of the added entry.
    /// </param>
    /// <param name="FileName">
    ///  The name to be given to the file.
    /// </param>
    /// <returns>
    ///  The newly added file's descriptor, which may be adjusted (play with file attributes, compression mode, etc.).
    /// </returns>
    public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Parent, System.Byte[] Buf, int StartIndex, int Count, string FileName)
    {
        byte[] lbuf;

        // The entry data is the array CloneArray returns for the given range, and FileSize is
        // taken from that array's length rather than from Count.
        lbuf = SBUtils.__Global.CloneArray(Buf, StartIndex, Count);

        TElZipArchiveDirectoryEntry resEntry;

        resEntry = Parent.AddNewEntry("entry");
        if (SBStrUtils.__Global.StringIsEmpty(FileName))
            resEntry.FileName = "entry" + SBStrUtils.__Global.IntToStr(Parent.EntriesCount);
        else
            resEntry.FileName = FileName;
        resEntry.IsDirectory = false;

        resEntry.CompressionMethod = CompressionAlgorithm;
        resEntry.FileAttributesCompatibility = 0;
        resEntry.Attributes.RawAttributes = 0;

        if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            resEntry.Attributes.ModTime = SBUtils.__Global.DateTimeNow();
        else
            resEntry.Attributes.ModTime = SBUtils.__Global.DateTimeUtcNow();
        resEntry.FileSize = (ulong)(lbuf !=null ? (lbuf).Length : 0);
        resEntry.InputData = lbuf;

        SetupAddedFileEntry(resEntry);

        return resEntry;
    }


    public TElZipArchiveDirectoryEntry Add(byte[] Buf, int StartIndex, int Count, string FileName)
    {
        TElZipArchiveDirectoryEntry result = Add(Directory, Buf, StartIndex, Count, FileName);
        return result;
    }


    public void AddDirContents(string Path)
    {
        AddDirContents(Directory, Path, "*.*");
    }


    public void AddDirContents(TElZipArchiveDirectoryEntry Parent, string Path)
    {
        AddDirContents(Parent, Path, "*.*");
    }


    public void AddDirContents(string Path, string Mask)
    {
        AddDirContents(Directory, Path, Mask);
    }


    /// <summary>
    ///  Enumerates a directory and adds all files found there to a Zip archive.
    /// </summary>
    /// <param name="Path">
    ///  The path to the directory to enumerate.
    /// </param>
    /// <param name="Mask">
    ///  The file mask to specify the files to process (should be in form "a*b?.txt").
    /// </param>
    /// <param name="Parent">
    ///  The parent directory to have all files added (the archive root, if the Parent is <b>nil</b> or was not specified).
    /// </param>
    public void AddDirContents(TElZipArchiveDirectoryEntry Parent, string Path, string Mask)
    {
        int i;
        string newPath;
        TElVFSEntryInformationList info;
        TElCustomFileSystemAdapter cFSAdapter = CurrentFSAdapter();

        // The directory must exist, and each name the adapter enumerates with Mask is added
        // through Add, so directories among them are added recursively.
        newPath = SBStrUtils.__Global.PathTrim(Path);

        try
        {
            if (!cFSAdapter.DirectoryExists(newPath))
                throw new EElZipError(124936, "Invalid path");
            if (Parent == null)
                Parent = Directory;
            if (cFSAdapter.EnumDirectoryEntries(newPath, Mask, false, out info) != 0)
            {
                throw new EElZipError(124936, "Invalid path");
            }
            try
            {
                int lastIndex = info.Count - 1;
                for (i = 0;  i <= lastIndex; i++)
                    Add(Parent, SBStrUtils.__Global.PathConcatenate(newPath, info[i].FullName));
            }
            finally
            {
                object TempObj = info;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                info = (TElVFSEntryInformationList)TempObj;
            }
        }
        finally
        {
            SBUtils.__Global.ReleaseString(ref newPath);
        }
    }


    public TElZipArchiveDirectoryEntry MakeDir(string Path)
    {
        TElZipArchiveDirectoryEntry result = MakeDir(Directory, Path);
        return result;
    }


    /// <summary>
    ///  Adds a directory with a path to a Zip archive.
    /// </summary>
    /// <param name="Path">
    ///  The path to add.
    /// </param>
    /// <param name="Parent">
    ///  The parent directory to have the added directories as a subordinate.
    /// </param>
    /// <returns>
    ///  The last directory entry that was added or matches the <c>Path</c> parameter.
    /// </returns>
    public TElZipArchiveDirectoryEntry MakeDir(TElZipArchiveDirectoryEntry Parent, string Path)
    {
        // Adds the trimmed path with a trailing backslash through AddEntry and stamps the result
        // with the current time.
        if (Parent == null)
            Parent = Directory;
        TElZipArchiveDirectoryEntry result = Parent.AddEntry(SBStrUtils.__Global.PathTrim(Path) + @"\");
        if (!SBArcBase.__Global.GetUseUTCTimeInNewEntries())
            result.Attributes.ModTime = SBUtils.__Global.DateTimeNow();
        else
            result.Attributes.ModTime = SBUtils.__Global.DateTimeUtcNow();
        return result;
    }


    /// <summary>
    ///  Removes the entries matching a file mask from the Directory.
    /// </summary>
    /// <param name="Mask">
    ///  The file name mask.
    /// </param>
    public void Remove(string Mask)
    {
        TElZipArchiveDirectoryEntry entry;
        int i = 0;
        // The index advances only when nothing is removed, so this loop relies on RemoveEntry
        // taking the entry out of FArchiveEntries.
        while (i < FArchiveEntries.Count)
        {
            entry = FArchiveEntries[i] as TElZipArchiveDirectoryEntry;
            if (SBStrUtils.__Global.PathMatchesMask(entry.Path, Mask, FCaseSensitiveFilenames))
                entry.Parent.RemoveEntry(entry);
            else
                i++;
        }
    }


    public void BeginCompression(System.IO.Stream Destination)
    {
        // Starts a run that stays open: it writes existing and queued entries at once and leaves
        // FCompressing set for UpdateCompression and EndCompression. Only null selects the work
        // stream here.
        if (FCompressing)
            throw new EElZipError(124955, "Invalid method sequence");

        if (Destination == null)
        {
            if (!FOpened)
                throw new EElZipFatalError(124952, "Archive is not opened");
            FSameArchive = true;
            FOutputStream = FWorkStream;
        }
        else
        {
            FSameArchive = false;
            FOutputStream = Destination;
            FOwnOutputStream = false;
        }
        FCompressing = true;
        InternalBeginCompression();
        InternalUpdateCompression();
    }


    /// <summary>
    ///  Prepares adding all queued entries to an archive.
    /// </summary>
    public void BeginCompression(string Destination)
    {
        // An empty name writes into the opened archive. Otherwise an existing file is overwritten
        // only if the user action stays 4097; 4098 and any other value throw.
        int action = 0;

        if (FCompressing)
            throw new EElZipError(124955, "Invalid method sequence");

        int localLen;
        TElCustomFileSystemAdapter cFSAdapter = CurrentFSAdapter();
        localLen = Destination != null ? Destination.Length : 0;
        if (localLen == 0)
            BeginCompression((System.IO.Stream)null);
        else
        {
            FSameArchive = false;
            if (cFSAdapter.FileExists(Destination))
            {
                DoUserActionNeeded(4100,
                    "File already exists", null, ref action);
                if (action == 4098)
                    throw new EElZipFatalError(124946, "File already exists");
                else
                if (action != 4097)
                    throw new EElZipFatalError(124945, "Invalid action requested");
            }
            int err;
            
            // The output opened here belongs to the writer and is closed by EndCompression.
            err = cFSAdapter.GetFileStream(Destination, 4u, FFileShareMode, ref FOutputStream);
            if (err != 0)
                SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(cFSAdapter, err, Destination);
            FOwnOutputStream = true;
            FCompressing = true;
            InternalBeginCompression();
            InternalUpdateCompression();
        }
    }


    /// <summary>
    ///  Compresses the queued entries in an opened archive.
    /// </summary>
    public void UpdateCompression()
    {
        // Compresses entries added since the last step of an open run.
        int i;

        if (!FCompressing)
            throw new EElZipError(124955, "Invalid method sequence");

        // The newly added trailing entries are counted into the progress total first; after a
        // total of 4000 and two new files of 300 and 700, it becomes 5000.
        i = FArchiveEntries.Count - 1;
        if (0 <= i)
            do 
            {
                if ((FArchiveEntries[i] as TElZipArchiveDirectoryEntry).FAlreadyCompressed)
                    break;
                if (!(FArchiveEntries[i] as TElZipArchiveDirectoryEntry).IsDirectory)
                    FOverallTotal += (FArchiveEntries[i] as TElZipArchiveDirectoryEntry).FileSize;
                i--;
            }
            while (i != -1);
        InternalUpdateCompression();
    }


    /// <summary>
    ///  Finalizes compression process.
    /// </summary>
    public void EndCompression()
    {
        // Writes any entries still queued, then the central directory, and closes the output only
        // if the writer opened it from a file name.
        if (!FCompressing)
            throw new EElZipError(124955, "Invalid method sequence");

        InternalUpdateCompression();
        InternalFinishCompression();

        if (FOwnOutputStream && !FSameArchive)
        {
            FOutputStream.Close();
            object TempObj = FOutputStream;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FOutputStream = (System.IO.Stream)TempObj;
        }
        FOutputStream = null;
        FCompressing = false;
    }


    /// <summary>
    ///  Compresses all queued files into the given file, or into the opened archive if no file name is given.
    /// </summary>
    public virtual void Compress(string Destination)
    {
        // Same sequence as the stream overload, but a non-empty name opens a writer-owned file
        // after resolving an existing file through the user action.
        int action = 0;

        if (1 - SBUtils.__Global.GetTimeLen() != 0)
            SBArcBase.__Global.TickCounter();

        int localLen;
        TElCustomFileSystemAdapter cFSAdapter = CurrentFSAdapter();
        if (FCompressing)
        {
            throw new EElZipError(124955, "Invalid method sequence");
        }
        localLen = Destination != null ? Destination.Length : 0;
        if (localLen == 0)
        {
            if (!FOpened)
            {
                throw new EElZipFatalError(124952, "Archive is not opened");
            }
            FSameArchive = true;
            FOutputStream = FWorkStream;
        }
        else
        {
            FSameArchive = false;
            if (cFSAdapter.FileExists(Destination))
            {
                DoUserActionNeeded(4100,
                    "File already exists", null, ref action);
                if (action == 4098)
                    throw new EElZipFatalError(124946, "File already exists");
                else
                if (action != 4097)
                    throw new EElZipFatalError(124945, "Invalid action requested");
            }
            int err;
            
            err = cFSAdapter.GetFileStream(Destination, 4u, FFileShareMode, ref FOutputStream);
            if (err != 0)
                SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(cFSAdapter, err, Destination);
            FOwnOutputStream = true;
        }
        FCompressing = true;
        try
        {
            InternalCompress();
        }
        finally
        {
            FCompressing = false;
            // Whenever output is not the work stream, it was opened here, so it is closed even if
            // compression failed.
            if (!FSameArchive)
            {
                FOutputStream.Close();
                object TempObj = FOutputStream;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FOutputStream = (System.IO.Stream)TempObj;
            }
        }
    }


    #region override/hide parent compression methods

    /// <summary>
    /// Writes into the opened archive.
    /// </summary>
    public virtual void Compress()
    {
        Compress((System.IO.Stream)null);
    }
    #endregion
    #endregion
    #region Close method

    /// <summary>
    ///  Closes an opened archive.
    /// </summary>
    public override void Close()
    {
        // The base close runs first, then any open run is finished; for a created archive the
        // entry lists and remembered passwords are cleared.
        base.Close();
        if (FCompressing)
            EndCompression();
        if (FNewArchive)
        {
            Directory.Clear();
            FArchiveEntries.Clear();
            FNewArchive = false;
            FLastSucceededPassword = "";
            FLastTriedPassword = "";
        }
    }

    #endregion
    #region Properties

    public TSBArcReplaceMode ReplaceMode
    {
        get { return FReplaceMode; }
        set { FReplaceMode = value; }
    }


    /// <summary>
    ///  Set to <b>True</b> if the working archive is an archive created with <see cref="CreateArchive">CreateArchive</see>.
    /// </summary>
    public bool NewArchive
    {
        get { return FNewArchive; }
    }


    /// <summary>
    ///  The default compression method for newly added entries.
    /// </summary>
    public uint CompressionAlgorithm
    {
        get { return GetCompressionAlgorithm(); }
        set { SetCompressionAlgorithm(value); }
    }


    /// <summary>
    ///  The compression level passed to the underlying compression algorithm.
    /// </summary>
    public uint CompressionLevel
    {
        get { return GetCompressionLevel(); }
        set { SetCompressionLevel(value); }
    }


    /// <summary>
    ///  Determines whether the newly added entries will be encrypted by default.
    /// </summary>
    public bool Encrypt
    {
        get { return GetEncrypt(); }
        set { SetEncrypt(value); }
    }


    /// <summary>
    ///  Determines whether the newly added entries will receive strong encryption by default.
    /// </summary>
    public bool StrongEncryption
    {
        get { return GetStrongEncryption(); }
        set { SetStrongEncryption(value); }
    }


    /// <summary>
    ///  Determines whether the newly added entries will receive WinZip AES encryption by default.
    /// </summary>
    public bool WinZipEncryption
    {
        get { return GetWinZipEncryption(); }
        set { SetWinZipEncryption(value); }
    }


    /// <summary>
    ///  Controls the key size for encrypting using WinZip AES.
    /// </summary>
    public uint WinZipAesKeySize
    {
        get { return FWinZipAesKeySize; }
        set { FWinZipAesKeySize = value; }
    }


    /// <summary>
    ///  Specifies the strong encryption settings of the archive writer.
    /// </summary>
    public TElZipStrongEncryptionInfo StrongEncryptionInfo
    {
        // Read-only reference; SetupAddedFileEntry copies its contents into each strongly
        // encrypted entry when it is added.
        get { return FStrongEncryptionInfo; }
    }


    /// <summary>
    ///  Whether all created entries should use the UTF-8 encoding for filenames and comments.
    /// </summary>
    public bool UseUTF8Filenames
    {
        get { return FUseUTF8Filenames; }
        set { FUseUTF8Filenames = value; }
    }


    /// <summary>
    ///  Specifies the mime type of an archive being created.
    /// </summary>
    /// <remarks>
    ///  The mime type is stored in an uncompressed 'mimetype' entry, which must be the first entry in the archive.
    /// </remarks>
    public string MimeType
    {
        get
        {
            return GetMimeType();
        }
        set { SetMimeType(value); }
    }

    #endregion
    #region Events


    /// <summary>
    ///  This event fires when input for a file to compress is required.
    /// </summary>
    public event TSBZipCompressionStreamNeededEvent OnCompressionStreamNeeded
    {
        add
        {
            // Handlers are combined, so several may be attached; for the stream event, the last
            // stream assigned through the ref parameter is used.
            FOnCompressionStreamNeeded = Delegate.Combine(FOnCompressionStreamNeeded, value) as TSBZipCompressionStreamNeededEvent;
        }
        remove
        {
            FOnCompressionStreamNeeded = Delegate.Remove(FOnCompressionStreamNeeded, value) as TSBZipCompressionStreamNeededEvent;
        }
    }


    /// <summary>
    ///  This event fires when compression of a file in the archive is starting.
    /// </summary>
    public event TSBZipCompressionStartEvent OnCompressionStart
    {
        add
        {
            FOnCompressionStart = Delegate.Combine(FOnCompressionStart, value) as TSBZipCompressionStartEvent;
        }
        remove
        {
            FOnCompressionStart = Delegate.Remove(FOnCompressionStart, value) as TSBZipCompressionStartEvent;
        }
    }


    /// <summary>
    ///  This event fires upon completion of compression of a file in the archive.
    /// </summary>
    public event TSBZipCompressionFinishedEvent OnCompressionFinished
    {
        add
        {
            FOnCompressionFinished = Delegate.Combine(FOnCompressionFinished, value) as TSBZipCompressionFinishedEvent;
        }
        remove
        {
            FOnCompressionFinished = Delegate.Remove(FOnCompressionFinished, value) as TSBZipCompressionFinishedEvent;
        }
    }

    #endregion

    /// <summary>
    ///  Meta Class for TBuilder
    /// </summary>
    public new class MetaClass : TElZipReader.MetaClass
    {
        /// <summary>
        /// Single shared instance returned by GetMetaClass.
        /// </summary>
        public new readonly static MetaClass Instance = new MetaClass();
        protected MetaClass() : base()
        {
        }


        static MetaClass()
        {
        }


        public override Type ActualType()
        {
            return typeof(TElZipWriter);
        }


        /// <summary>
        /// Factory used by the metaclass to create a writer with an owner.
        /// </summary>
        public override System.Object @new(SBBaseClasses.TSBComponentBase AOwner)
        {
            return new TElZipWriter(AOwner);
        }


        public object @new()
        {
            return new TElZipWriter();
        }
    
    }

    /// <summary>
    /// Returns the shared metaclass, so generic archive code can create writers without naming the
    /// type.
    /// </summary>
    public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass()
    {
        return TElZipWriter.MetaClass.Instance;
    }
}
}
