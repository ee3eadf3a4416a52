/*
 * Reads ZIP archives: opening runs a TElZipProcessor over the work stream, and its callbacks build
 * the entry tree from local and central headers, decode names, load signing certificates and hash
 * the central directory. A compressed or encrypted central directory is pushed through a chain of
 * processing units. That chain's output is spooled in FCentralDirectorySpool and handed back to
 * the processor on request. Extraction walks the tree recursively: for each file it seeks to the
 * data, builds a decrypting, decompressing and hashing unit chain, feeds it 64 KiB blocks and
 * compares the resulting CRC with the stored one. Output goes to a file under the extraction root,
 * to a caller stream or nowhere, and events supply streams and passwords and decide on conflicts
 * and errors.
 */
using System;
using System.IO;
using System.Text;

using SBUtils;
using SBConstants;
using SBTypes;

using SBBaseClasses;
using SBCustomCertStorage;
using SBStrUtils;
using SBHashFunction;
using SBCryptoProv;
using SBBlockCipher;
using SBAlgorithmIdentifier;
using SBSymmetricKeyCrypto;
using SBMDAlgorithms;
using SBRandom;
using SBPublicKeyCrypto;
using SBSHA2;
using SBPKCS12;
using SBX509;
using SBASN1Tree;
using SBLists;
using SBArcBase;
using SBZipUtils;
using SBZipConst;
using SBZipEntities;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBChSConv;
using SBAES;

namespace SBArcZip
{
	/// <summary>
	/// Archive reader built on TElBaseArchive. Parsing state from one Open lives in FZipProcessor,
	/// the Directory tree and FArchiveEntries until Close. Per-extraction state sits in the fields
	/// below and is shared by every extraction call on this instance.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElZipReader : TElBaseArchive 
	{

		/// <summary>
		/// File part of the extraction mask. Extract(Mask) sets it and clears it when that call
		/// ends. An empty value turns off file-name filtering in CalculateTotalExtractionSize,
		/// InternalExtract and SubentriesMatchingExtractionMask.
		/// </summary>
		protected internal string FFileMask;
		/// <summary>
		/// Directory part of the same mask. PathConcatenate joins it with FFileMask to match files,
		/// and it is used alone to match directories.
		/// </summary>
		protected internal string FDirectoryMask;
		/// <summary>
		/// Created anew by InternalOpen and freed by Close or by a failed open. Its callbacks fill
		/// Directory. Its parsed records supply the central directory's compression, encryption,
		/// hash and signature data.
		/// </summary>
		protected internal TElZipProcessor FZipProcessor;
		/// <summary>
		/// Set by the first central header callback, so certificates and the directory signature
		/// are read once per Open. The Open overloads reset it; InternalOpen does not.
		/// </summary>
		protected internal bool FFirstCentralHeaderLoaded;
		/// <summary>
		/// Copied from the processor when the central directory is found. While this flag or the
		/// encrypted one is set, directory bytes go through the chain built by
		/// CreateCentralDirectoryProcessingUnits.
		/// </summary>
		protected internal bool FDirectoryCompressed;
		protected internal bool FDirectoryEncrypted;

        // Extract variables
        protected internal byte[] FBuffer;
        /// <summary>
        /// Root directory for file extraction. IsInsideExtractionPath resolves it to a full path to
        /// bound every computed target path.
        /// </summary>
        protected internal string FExtractionPath;
        protected internal string FExtractionMask;
        /// <summary>
        /// True when the current Extract call received a non-empty output path. It selects file
        /// creation, directory creation and attribute restoring over the stream and directory
        /// events.
        /// </summary>
        protected internal bool FExtractingToPath;
        /// <summary>
        /// Output stream of the current file entry. It is the ref target of
        /// DoExtractionStreamNeeded and the OutputStream of the chain's tail unit.
        /// </summary>
        protected internal Stream FExtractionStream;
        /// <summary>
        /// CRC read from the chain by InternalFinishExtraction and compared by InternalExtract with
        /// the entry's stored CRC32.
        /// </summary>
        protected internal uint FExtractionCRC;

        /// <summary>
        /// Compressed bytes of the current entry fed to the chain so far. The update loop runs
        /// until this value reaches CompressedSize.
        /// </summary>
        protected internal UInt64 FProcessed;
        /// <summary>
        /// Compressed bytes of entries that finished successfully in the current call. DoProgress
        /// adds FProcessed to it to get the overall figure.
        /// </summary>
        protected internal UInt64 FOverallProcessed;
        /// <summary>
        /// Expected compressed total, computed before extraction starts. It is reduced whenever an
        /// entry or subtree is declined or skipped, so the overall figure stays consistent with
        /// what is actually read.
        /// </summary>
        protected internal UInt64 FOverallTotal;
        /// <summary>
        /// True when the reader created FExtractionStream itself for file extraction. Only then
        /// does InternalExtract close and free that stream after the entry.
        /// </summary>
        protected internal bool FOwnExtractionStream;

        /// <summary>
        /// Handed to old-style decrypting units. When set, a failure while processing an encrypted
        /// entry's blocks is turned into a fatal invalid-password error in
        /// InternalUpdateExtraction.
        /// </summary>
        protected internal bool FIgnorePasswordCheck;
        /// <summary>
        /// Fallback answer of ZipArchiveError when no OnArchiveError handler is attached. It
        /// defaults to true in the constructor.
        /// </summary>
        protected internal bool FIgnoreArchiveErrors;
        protected internal bool FTryAltPasswordEncoding;

        /// <summary>
        /// Set when the stream, file or directory step decides to skip the current entry.
        /// InternalExtract clears it at the start of each entry and tests it after each of those
        /// steps.
        /// </summary>
        protected internal bool FSkipCurrentEntry;
        /// <summary>
        /// When set, timestamps and attributes are written back to extracted files and created
        /// directories, but only when extracting to a path.
        /// </summary>
        protected internal bool FRestoreAttributes;

        // Options
        protected internal string FPassword;
        /// <summary>
        /// Taken from the end-of-central-directory record once the processor finds the central
        /// directory.
        /// </summary>
        protected internal string FArchiveComment;
        /// <summary>
        /// Last password handed out by DoPasswordNeeded. It is cleared at the start of every entry,
        /// so each entry begins a fresh round of candidates.
        /// </summary>
        protected internal string FLastTriedPassword;
        /// <summary>
        /// Password that last produced a CRC-verified encrypted entry or a decrypted central
        /// directory. DoPasswordNeeded offers it first.
        /// </summary>
        protected internal string FLastSucceededPassword;
        /// <summary>
        /// Filled from certificate-store extensions while central headers load. ValidateSignature
        /// and GetSigningCertificateByHash search it.
        /// </summary>
        protected internal TElCustomCertStorage FSigningCertificates;
        protected internal TElCustomCertStorage FEncryptingCertificates;
        /// <summary>
        /// Running hash over the central directory headers. It exists only after a directory
        /// signature was found, and ZipCentralDirectoryProcessed finishes and frees it.
        /// </summary>
        protected internal TElHashFunction FCentralDirHashFunction;
        /// <summary>
        /// Set once the central-directory chain has been finalized. After that, only bytes still in
        /// the spool remain to be handed out.
        /// </summary>
        protected internal bool FCentralDirectoryProcessed;
        /// <summary>
        /// Plain central-directory bytes produced by the chain but not yet taken by the processor.
        /// ZipCentralDirectoryOutput appends at the end, and ZipProcessCentralDirectory drains from
        /// the front.
        /// </summary>
        protected internal byte[] FCentralDirectorySpool;
        /// <summary>
        /// Flat list of entries, kept in step with the tree through DoEntryAdded and DoEntryRemoved
        /// and cleared together with Directory.
        /// </summary>
        protected internal ArrayList FArchiveEntries;
        /// <summary>
        /// Charset name shared by both filename converters. Empty values are ignored by
        /// SetFilenamesCharset.
        /// </summary>
        protected internal string FFilenamesCharset;
        protected internal TPlConverter FFilenameToArchiveConverter;
        protected internal TPlConverter FFilenameFromArchiveConverter;
        /// <summary>
        /// Passed to every PathMatchesMask call for both masks.
        /// </summary>
        protected internal bool FCaseSensitiveFilenames;
        /// <summary>
        /// When set, no output stream is requested and the chain's tail unit gets no stream.
        /// CheckEntry turns it on for its duration.
        /// </summary>
        protected internal bool FDiscardOutput;
        /// <summary>
        /// Set by a CRC mismatch while FCheckingArchive is on. From then on, InternalExtract
        /// returns at once for all remaining entries of the check.
        /// </summary>
        protected internal bool FArchiveCheckFailed;
        protected internal bool FCheckingArchive;
        /// <summary>
        /// Cache behind MimeType, filled lazily from the entry named mimetype.
        /// </summary>
        protected internal string FMimeType;
        /// <summary>
        /// Chooses where a name comes from when header flag bit 2048 is clear: the raw header
        /// bytes, the UTF-8 name extension, or the extension with fallback to raw bytes.
        /// </summary>
        protected internal TSBZipFilenameOriginPreference FFilenameOriginPreference;

        // File system adapter support
        protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
        /// <summary>
        /// Caller-supplied adapter. When it is null, CurrentFSAdapter falls back to the disk
        /// adapter created in the constructor.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FFileSystemAdapter;

        // Crypto provider manager support
        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

        // Events
        protected internal TSBZipExtractionStreamNeededEvent FOnExtractionStreamNeeded;
        protected internal TSBZipProgressEvent FOnProgress;
        protected internal TSBZipExtractionStartEvent FOnExtractionStart;
        protected internal TSBZipExtractionFinishedEvent FOnExtractionFinished;
        protected internal TSBZipExtractionMakeDirectoryEvent FOnExtractionMakeDirectory;
        /// <summary>
        /// Asked for an action code on conflicts and errors. Without a handler, DoUserActionNeeded
        /// answers 4098.
        /// </summary>
        protected internal TSBZipUserActionNeededEvent FOnUserActionNeeded;
        protected internal TSBZipPasswordNeededEvent FOnPasswordNeeded;
        protected internal TSBZipPrivateKeyNeededEvent FOnPrivateKeyNeeded;
        protected internal TSBZipArchiveErrorEvent FOnArchiveError;

        // Support routines
        protected internal void SetFilenamesCharset(string Value)
        {
            // A null or empty name is ignored, so the previous charset stays in effect. The two
            // converters are set as mirror images: unicode to charset for writing names, and
            // charset to unicode for reading them.
            if ((Value != null? Value.Length : 0) > 0)
            {
                FFilenamesCharset = Value;
                FFilenameToArchiveConverter.SrcCharsetName = "unicode";
                FFilenameToArchiveConverter.DstCharsetName = Value;
                FFilenameFromArchiveConverter.SrcCharsetName = Value;
                FFilenameFromArchiveConverter.DstCharsetName = "unicode";
            }
        }

        /// <summary>
        /// Encodes a name as UTF-16 with Encoding.Unicode, runs it through the unicode-to-charset
        /// converter and returns the converted bytes. A null or empty name returns an empty array
        /// without touching the converter.
        /// </summary>
        protected internal byte[] FilenameToBytes(string Filename)
        {
            if ((Filename != null? Filename.Length : 0) == 0)
            {
                return SBUtils.__Global.EmptyArray();
            }
            byte[] filenameData = Encoding.Unicode.GetBytes(Filename);
            byte[] dstdata;
            this.FFilenameToArchiveConverter.Convert(filenameData, out dstdata, 0);
            byte[] result = SBUtils.__Global.BytesOfAnsiString(dstdata);
            SBUtils.__Global.ReleaseString(ref dstdata);
            SBUtils.__Global.ReleaseString(ref filenameData);
            

            return result;
        }

        /// <summary>
        /// Reverse of FilenameToBytes: raw header bytes go through the charset-to-unicode
        /// converter, and the result is decoded with Encoding.Unicode. Null or empty input returns
        /// an empty string.
        /// </summary>
        protected internal string FilenameFromBytes(byte[] Filename)
        {
            byte[] utfdata = null;
            byte[] dstdata;

            if ((Filename != null? Filename.Length : 0) == 0)
            {
                return "";
            }

            this.FFilenameFromArchiveConverter.Convert(SBUtils.__Global.AnsiStringOfBytes(Filename), out dstdata, 0);
            // The converter output is decoded as UTF-16 over its whole length. For example, 6
            // output bytes give a 3-character name when there are no surrogate pairs.
            string result = Encoding.Unicode.GetString(SBUtils.__Global.BytesOfAnsiString(dstdata), 0, dstdata != null? dstdata.Length : 0);
            SBUtils.__Global.ReleaseString(ref dstdata);
            SBUtils.__Global.ReleaseString(ref utfdata);
            
            return result;
        }

        // Routines of an archive abstract class
        protected internal void InternalOpen()
        {
            // Clears everything tied to a previous archive before parsing starts: the tree, the
            // flat list, directory flags, remembered passwords and the central-directory state.
            this.Directory.Clear();
            FArchiveEntries.Clear();
            FDirectoryCompressed = false;
            FDirectoryEncrypted = false;
            FLastSucceededPassword = "";
            FLastTriedPassword = "";
            FCentralDirectoryProcessed = false;
            // A fresh processor is made for each open. Its events feed the Zip* handlers below,
            // which build Directory while Process and DataAvailable run.
            FZipProcessor = new TElZipProcessor();
            FZipProcessor.OnLocalFileHeaderLoaded += ZipLocalFileHeaderLoaded;
            FZipProcessor.OnCentralFileHeaderLoaded += ZipCentralFileHeaderLoaded;
            FZipProcessor.OnDataDescriptorLoaded += ZipDataDescriptorLoaded;
            FZipProcessor.OnFileData += ZipFileData;
            FZipProcessor.OnFileHeadersLoaded += ZipFileHeadersLoaded;
            FZipProcessor.OnCentralDirectoryFound += ZipCentralDirectoryFound;
            FZipProcessor.OnProcessCentralDirectory += ZipProcessCentralDirectory;
            FZipProcessor.OnCentralDirectoryProcessed += ZipCentralDirectoryProcessed;
            FZipProcessor.OnArchiveError += ZipArchiveError;
            // The central directory is used, and SeekToEntryData can still locate data for entries
            // known only from a central header.
            FZipProcessor.UseCentralDirectory = true;

            try
            {
                SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
                // Process starts reading the work stream, and DataAvailable is pumped until the
                // processor reports Processed. FOpened is set only if that loop finishes without
                // an exception.
                FZipProcessor.Process(FWorkStream);
                while (!FZipProcessor.Processed)
                {
                    FZipProcessor.DataAvailable();
                }
                FOpened = true;
            }
            catch (Exception)
            {
                // On failure, the partly built processor and entry tree are discarded before
                // rethrowing, so a failed open leaves no entries behind. The file-based Open then
                // closes its own stream.
                object FZipProcessor1 = FZipProcessor;
                SBUtils.__Global.FreeAndNil(ref FZipProcessor1);
                FZipProcessor = (TElZipProcessor)FZipProcessor1;
                this.Directory.Clear();
                FArchiveEntries.Clear();
                throw;
            }
        }

        // Extraction-related routines
        protected internal ulong CalculateTotalExtractionSize(TElZipArchiveDirectoryEntry Entry)
        {
            // Sums compressed sizes, because FProcessed and the progress figures count compressed
            // bytes read. Directories add only their children. A file counts when no mask is
            // active or when its path matches the joined masks. For example, a folder holding
            // files of 300 and 200 compressed bytes, only the first matching, gives 300.
            if (Entry.IsDirectory)
            {
                UInt64 result = 0;
                int bound = Entry.EntriesCount - 1;
                int i = 0;
                if (i <= bound)
                {
                    bound++;
                    do
                    {
                        result += CalculateTotalExtractionSize(Entry[i]);
                        i++;
                    } while (i != bound);
                }
                return result;
            }
            else
            if ((FFileMask != null? FFileMask.Length : 0) > 0 || (FDirectoryMask != null? FDirectoryMask.Length : 0) > 0)
            {
                if (SBStrUtils.__Global.PathMatchesMask(Entry.Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames))
                {
                    return Entry.CompressedSize;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return Entry.CompressedSize;
            }
        }

        protected internal ulong CalculateEntries(TElZipArchiveDirectoryEntry Entry)
        {
            // An entry with Process cleared is pruned together with its whole subtree. A named
            // directory counts itself, while the root, whose FileName is empty, does not. For
            // example, root, then directory a, then two flagged files gives 0 + 1 + 2 = 3.
            if (!Entry.Process)
            {
                return 0;
            }

            if (Entry.IsDirectory)
            {
                ulong result;
                if ((Entry.FileName != null? Entry.FileName.Length : 0) > 0)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
                int bound = Entry.EntriesCount - 1;
                int i = 0;
                if (i <= bound)
                {
                    bound++;
                    do
                    {
                        result += CalculateEntries(Entry[i]);
                        i++;
                    } while (i != bound);
                }
                return result;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Builds the unit chain for one file entry in FProcessingUnits, where index 0 is the unit
        /// InternalUpdateExtraction feeds. The decompressor is chosen by CompressionMethod and
        /// writes to FExtractionStream. Encrypted entries push it to index 1 behind a decryptor.
        /// Signed entries append a hasher that takes over the stream. For example, an encrypted,
        /// signed method-9 entry yields decryptor, deflate unit with Deflate64, hasher. Each unit
        /// then gets the crypto provider manager and is initialized.
        /// </summary>
        protected internal virtual void CreateExtractionProcessingUnits(TElZipArchiveDirectoryEntry Entry)
        {
            ClearProcessingUnits();

            // Method 0 passes data through unchanged, 8 and 9 share the deflate unit, and 12 and
            // 14 use the BZip2 and LZMA units. Any other method throws before any unit is
            // initialized.
            if (Entry.CompressionMethod == 0)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipStoredProcessingUnit();
                ((TElZipStoredProcessingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipStoredProcessingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
            }
            else
            if ((Entry.CompressionMethod == 8) || (Entry.CompressionMethod == 9))
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateDecompressingUnit();
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).Deflate64 = Entry.CompressionMethod == 9;
            }
            else
            if (Entry.CompressionMethod == 12)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2DecompressingUnit();
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
            }
            else
            if (Entry.CompressionMethod == 14)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaDecompressingUnit();
                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
            }
            else
            {
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            }

            if (Entry.Encrypted)
            {
                // Add grows the list to two slots. The decompressor shifts to index 1, and the
                // decryptor placed at index 0 sends its output to that unit instead of to a
                // stream.
                FProcessingUnits.Add(null);
                FProcessingUnits[1] = (TElZipProcessingUnit)FProcessingUnits[0];
                // WinZip AES is tested before strong encryption, so an entry flagged for both gets
                // the WinZip unit.
                if (Entry.WinZipEncryption)
                {
                    FProcessingUnits[0] = new TElZipWinZipAesDecryptingUnit();
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit = (TElZipProcessingUnit)FProcessingUnits[1];
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                }
                else
                {
                    // Strong-encryption units also receive the stored CRC32 and uncompressed size,
                    // and can ask for a private key as well as a password.
                    if (Entry.StrongEncryption)
                    {
                        FProcessingUnits[0] = new TElZipStrongEncryptionDecryptingUnit();
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit = (TElZipProcessingUnit)FProcessingUnits[1];
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).FileCRC32 = Entry.CRC32;
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).FileSize = (long)Entry.FileSize;
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                        ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPrivateKeyNeeded = ProcessingUnitPrivateKeyNeeded;
                    }
                    else
                    {
                        // Old-style units are the only ones given IgnorePasswordCheck and
                        // TryAltPasswordEncoding.
                        FProcessingUnits[0] = new TElZipOldStyleDecryptingUnit();
                        ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit = (TElZipProcessingUnit)FProcessingUnits[1];
                        ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                        ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                        ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).IgnorePasswordCheck = FIgnorePasswordCheck;
                        ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).TryAltPasswordEncoding = FTryAltPasswordEncoding;
                        ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                    }
                }
            }

            int hashIndex;
            if (Entry.Signed)
            {
                // The hasher goes after the current tail, which is the decompressor in either
                // case. That unit stops writing to the stream and forwards to the hasher, so the
                // hasher sees decompressed data and writes it on to FExtractionStream.
                hashIndex = FProcessingUnits.Add(new TElZipStrongEncryptionHashingUnit());
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[hashIndex]).ProcessingEntry = Entry;

                ((TElZipProcessingUnit)FProcessingUnits[hashIndex - 1]).OutputStream = null;
                ((TElZipProcessingUnit)FProcessingUnits[hashIndex - 1]).OutputProcessingUnit = (TElZipProcessingUnit)FProcessingUnits[hashIndex];
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[hashIndex]).OutputStream = FExtractionStream;
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[hashIndex]).HashAlgorithm = 0;
            }

            // Initialization runs only after the chain is fully linked, in index order.
            int bound = FProcessingUnits.Count - 1;
            int i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    ((TElZipProcessingUnit)FProcessingUnits[i]).CryptoProviderManager = FCryptoProviderManager;
                    ((TElZipProcessingUnit)FProcessingUnits[i]).InitializeProcessing();
                    i++;
                } while (i != bound);
            }
        }

        /// <summary>
        /// Builds the chain that turns the stored central directory back into plain headers, using
        /// the zip64 end record's compression, encryption and hash fields. The last unit reports
        /// through ZipCentralDirectoryOutput instead of a stream. ProcessingEntry is null because
        /// no entry owns this data. ZipCentralDirectoryFound calls this only when the directory is
        /// compressed or encrypted.
        /// </summary>
        protected internal void CreateCentralDirectoryProcessingUnits()
        {
            ClearProcessingUnits();

            int hashIndex;

            // The central directory chain is built from the zip64 end record. Stored (0) adds no
            // unit here, and any other unknown value is rejected.
            ulong compressionMethod = FZipProcessor.Zip64EndOfCentralDir.CompressionMethod;
            if ((compressionMethod == 8) || (compressionMethod == 9))
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateDecompressingUnit();
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = null;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).Deflate64 = compressionMethod == 9;
            }
            else
            if (compressionMethod == 12)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2DecompressingUnit();
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).ProcessingEntry = null;
            }
            else
            if (compressionMethod == 14)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaDecompressingUnit();
                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = null;
            }
            else
            if (compressionMethod != 0)
            {
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            }

            

            // Add returns the index of the new slot. With a decompressor present it is 1: the
            // decompressor moves there and the decryptor at 0 feeds it. With none it is 0, and the
            // decryptor emits plain bytes to ZipCentralDirectoryOutput itself.
            if (FZipProcessor.Zip64EndOfCentralDir.EncryptionAlgorithm != 0)
            {
                hashIndex = FProcessingUnits.Add(null);
                if (hashIndex > 0)
                {
                    FProcessingUnits[hashIndex] = FProcessingUnits[hashIndex - 1];
                }

                FProcessingUnits[0] = new TElZipStrongEncryptionDecryptingUnit();
                if (hashIndex > 0)
                {
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit = (TElZipProcessingUnit)FProcessingUnits[hashIndex];
                }
                else
                {
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                }
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = null;
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPrivateKeyNeeded = ProcessingUnitPrivateKeyNeeded;
            }

            // As with entries, the hasher is appended last. The previous tail stops emitting to
            // the event and forwards to the hasher, which takes over ZipCentralDirectoryOutput.
            if (FZipProcessor.Zip64EndOfCentralDir.HashAlgortihm != 0)
            {
                hashIndex = FProcessingUnits.Add(new TElZipStrongEncryptionHashingUnit());
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[hashIndex]).ProcessingEntry = null;

                ((TElZipProcessingUnit)FProcessingUnits[hashIndex - 1]).OutputEvent = null;
                ((TElZipProcessingUnit)FProcessingUnits[hashIndex - 1]).OutputProcessingUnit = (TElZipProcessingUnit)FProcessingUnits[hashIndex];
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[hashIndex]).OutputEvent = ZipCentralDirectoryOutput;
            }

            int bound = FProcessingUnits.Count - 1;
            int i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    ((TElZipProcessingUnit)FProcessingUnits[i]).CryptoProviderManager = FCryptoProviderManager;
                    ((TElZipProcessingUnit)FProcessingUnits[i]).InitializeProcessing();
                    i++;
                } while (i != bound);
            }
        }

        /// <summary>
        /// Empties the chain. InternalExtract calls this in a finally block and
        /// ZipProcessCentralDirectory calls it after finalizing, so no unit carries over between
        /// entries or into extraction.
        /// </summary>
        protected internal void ClearProcessingUnits()
        {
            FProcessingUnits.Clear();
        }

        /// <summary>
        /// Positions the work stream at an entry's compressed data. Entries loaded from a local
        /// header already know DataOffset. Entries known only from a central header first have
        /// their local header parsed at LocalHeaderOffset, which fills DataOffset. An entry with
        /// neither is an internal error. An offset at or past the stream's end is rejected: with a
        /// 1000-byte stream, DataOffset 1000 raises.
        /// </summary>
        protected internal void SeekToEntryData(TElZipArchiveDirectoryEntry Entry)
        {
            ulong dataPos;
            if (Entry.LocalHeaderLoaded)
            {
                dataPos = Entry.DataOffset;
            }
            else
            if (Entry.CentralHeaderLoaded)
            {
                this.FWorkStream.Seek((long)Entry.LocalHeaderOffset, SeekOrigin.Begin);
                TElZipLocalFileHeader lHeader = new TElZipLocalFileHeader();
                try
                {
                    if (!FZipProcessor.ProcessLocalHeader(this.FWorkStream, ref lHeader))
                    {
                        throw new EElZipFatalError(124934, "Invalid local file header");
                    }
                    Entry.LoadFromLocalFileHeader(lHeader);
                }
                finally
                {
                    object lHeader1 = lHeader;
                    SBUtils.__Global.FreeAndNil(ref lHeader1);
                    lHeader = (TElZipLocalFileHeader)lHeader1;
                }
                dataPos = Entry.DataOffset;
            }
            else
            {
                throw new EElZipFatalError(124929, "Internal error");
            }

            if (dataPos >= (ulong)this.FWorkStream.Length)
            {
                throw new EElZipFatalError(124934, "Invalid file data offset");
            }

            this.FWorkStream.Seek((long)dataPos, SeekOrigin.Begin);
        }

        /// <summary>
        /// Opens the output file for an entry, asking OnUserActionNeeded about conflicts. If the
        /// file exists, 4100 skips the entry by returning null with FSkipCurrentEntry set, and 4097
        /// goes on to open the path. Any other code throws, including the default 4098 used when no
        /// handler is attached.
        /// </summary>
        protected internal Stream CreateExtractionFile(TElZipArchiveDirectoryEntry Entry, string Path)
        {
            int action = 0;
            bool aborted = false;
            TElCustomFileSystemAdapter fsAdapter = this.CurrentFSAdapter();

            // Ask what to do if the file already exists
            if (fsAdapter.FileExists(Path))
            {
                this.DoUserActionNeeded(4100, "File already exists", Entry, ref action);

                if (action == 4098)
                {
                    throw new EElZipFatalError(124946, "File already exists");
                }

                if (action == 4100)
                {
                    FSkipCurrentEntry = true;
                    return null;
                }
                if (action != 4097)
                {
                    throw new EElZipFatalError(124945, "Invalid action requested");
                }
            }

            Stream outStm = null;
            // Retry loop for opening the stream. After a failure, 4099 tries again and 4100 skips.
            // 4098 ends the loop, so the null check below raises "Cannot create file". Other codes
            // throw. Exceptions that DefaultExceptionHandler claims are rethrown without asking.
            do
            {
                try
                {
					int fsResult = fsAdapter.GetFileStream(Path, 4u, FFileShareMode, ref outStm);
					if (fsResult != 0)
                    {
                        SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(fsAdapter, fsResult, Path);
                    }
                }
                catch (Exception E)
                {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) throw;

                    this.DoUserActionNeeded(4101, "Cannot create file", Entry, ref action);

                    if (action == 4098)
                    {
                        aborted = true;
                    }
                    else
                    {
                        if (action == 4100)
                        {
                            FSkipCurrentEntry = true;
                            outStm = null;
                            return null;
                        }
                        if (action != 4099)
                        {
                            throw new EElZipFatalError(124945, "Invalid action requested");
                        }
                    }
                }
            }
            while (!(outStm != null) && !aborted);

            if (outStm == null)
            {
                throw new EElZipFatalError(124947, "Cannot create file");
            }
            return outStm;
        }

        /// <summary>
        /// Linear search for the first signing certificate whose ZIP certificate identifier equals
        /// Hash byte for byte. It returns null when nothing matches or the storage is empty.
        /// </summary>
        protected internal TElX509Certificate GetSigningCertificateByHash(byte[] Hash)
        {
            int i;
            byte[] controlHash = SBUtils.__Global.EmptyArray();
            TElX509Certificate result = null;

            int bound = FSigningCertificates.Count - 1;
            i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    controlHash = FSigningCertificates[i].GetZIPCertIdentifier();
                    if (SBUtils.__Global.CompareMem(Hash, controlHash))
                    {
                        result = FSigningCertificates[i];
                        return result;
                    }
                    i++;
                } while (i != bound);
            }

            return result;
        }

        /// <summary>
        /// Same search as GetSigningCertificateByHash, over the encrypting certificates.
        /// </summary>
        protected internal TElX509Certificate GetEncryptingCertificateByHash(byte[] Hash)
        {
            int i;
            byte[] controlHash = SBUtils.__Global.EmptyArray();
            TElX509Certificate result = null;

            int bound = FEncryptingCertificates.Count - 1;
            i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    controlHash = FEncryptingCertificates[i].GetZIPCertIdentifier();
                    if (SBUtils.__Global.CompareMem(Hash, controlHash))
                    {
                        result = FEncryptingCertificates[i];
                        return result;
                    }
                    i++;
                } while (i != bound);
            }

            return result;
        }

        /// <summary>
        /// Prepares one entry for block-wise reading. It clears the tried password so
        /// DoPasswordNeeded starts a new round, gets the output stream unless discarding, seeks to
        /// the data, builds the chain and sizes the read buffer. If the stream step sets
        /// FSkipCurrentEntry, it returns before any seek or chain, and the caller tests the flag.
        /// </summary>
        protected internal void InternalBeginExtraction(TElZipArchiveDirectoryEntry Entry, bool Discard)
        {
            FLastTriedPassword = "";
			if (!Discard)
            {
                DoExtractionStreamNeeded((TElZipArchiveDirectoryEntry)Entry, ref FExtractionStream);
                if (FSkipCurrentEntry)
                {
                    return;
                }
                if (FExtractionStream == null)
                {
                    throw new EElZipError(124935, "No output stream");
                }
            }

            SeekToEntryData(Entry);
            CreateExtractionProcessingUnits(Entry);
            // In discard mode, the tail unit's OutputStream is cleared so decoded bytes are not
            // written. Every block still passes through the chain, and InternalFinishExtraction
            // still reads the CRC from it.
            if (Discard)
            {
                ((TElZipProcessingUnit)FProcessingUnits[FProcessingUnits.Count - 1]).OutputStream = null;
            }

            this.FProcessed = 0;
            // FBuffer holds one read, and InternalUpdateExtraction never asks for more than these
            // 65536 bytes at a time.
            SBUtils.__Global.SetLength(ref FBuffer, 65536);
        }

        /// <summary>
        /// Reads the next block of compressed data, at most 65536 bytes or the remainder of
        /// CompressedSize, and pushes it into unit 0. For example, a 150000-byte entry is read as
        /// 65536, 65536 and 18928 bytes over three calls. A read that returns nothing before the
        /// size is reached raises an invalid-offset error. A progress handler that sets Cancel
        /// aborts with EElZipOperationCancelledError.
        /// </summary>
        protected internal void InternalUpdateExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            int toRead, read;
            bool cancel = false;

            toRead = 65536;
            if ((long)toRead > (long)(Entry.CompressedSize - this.FProcessed))
            {
                toRead = (int)(Entry.CompressedSize - this.FProcessed);
            }
            
            read = this.FWorkStream.Read(FBuffer, 0, toRead);
            if (read <= 0)
            {
                throw new EElZipFatalError(124934, "Invalid file data offset");
            }

            try
            {
                int blockSize = read;
                ((TElZipProcessingUnit)FProcessingUnits[0]).ProcessBlock(FBuffer, 0, ref blockSize);
            }
            catch (Exception e)
            {
				// Exceptions claimed by DefaultExceptionHandler are rethrown unchanged. Otherwise,
				// an encrypted entry processed with IgnorePasswordCheck set reports the failure as
				// a fatal invalid-password error, and every other failure propagates as it is.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID)) 
					throw;

                if (Entry.Encrypted && FIgnorePasswordCheck)
                {
                    throw new EElZipFatalError(124937, "Invalid password");
                }
                throw;
            }
            // The count advances by the bytes actually read. If the stream returns 0 before
            // CompressedSize is reached, an error is raised above.
            this.FProcessed += (uint)read;
            // Progress carries per-entry compressed bytes; DoProgress adds FOverallProcessed to
            // get the overall figure.
            this.DoProgress(this.FProcessed, Entry.CompressedSize, ref cancel);
            if (cancel)
            {
				throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled");
            }
        }

        /// <summary>
        /// Finalizes each unit in index order, then takes FExtractionCRC from the tail unit, or
        /// from the one before it when the tail is the hasher. In every chain
        /// CreateExtractionProcessingUnits builds, that unit is the decompressor.
        /// </summary>
        protected internal virtual void InternalFinishExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            int i, ind;
            int bound = FProcessingUnits.Count - 1;
            i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    ((TElZipProcessingUnit)FProcessingUnits[i]).FinalizeProcessing();
                    i++;
                } while (i != bound);
            }
            ind = FProcessingUnits.Count - 1;
            if (((object)((TElZipProcessingUnit)FProcessingUnits[ind]) is TElZipStrongEncryptionHashingUnit))
            {
                ind--;
            }
            this.FExtractionCRC = ((TElZipProcessingUnit)this.FProcessingUnits[ind]).CRC32;
        }

        /// <summary>
        /// Extracts one entry and, for a directory, its subtree recursively. A file runs begin,
        /// update and finish inside a retry loop driven by OnUserActionNeeded. In this file branch,
        /// cancellation and EElZipFatalError propagate directly. Every declined or skipped entry
        /// has its compressed size taken off FOverallTotal.
        /// </summary>
        protected internal virtual void InternalExtract(TElZipArchiveDirectoryEntry Entry)
        {
            int action = 0;
            int i;
            bool doExtract = false;
            FSkipCurrentEntry = false;
            // During CheckEntry, the first CRC failure ends the walk, because every later call
            // returns here.
            if (FCheckingArchive && FArchiveCheckFailed)
            {
                return;
            }
            if (Entry.IsDirectory)
            {
                // Only named directories get start, make-directory and finished events; the root
                // has an empty name and goes straight to its children.
                if ((Entry.FileName != null? Entry.FileName.Length : 0) > 0)
                {
                    do
                    {
                        try
                        {
                            this.DoExtractionStart(Entry, ref doExtract);
                            if (!doExtract)
                            {
                                // A declined directory removes its subtree's compressed size from
                                // the overall total, and its children are not visited.
                                FOverallTotal -= CalculateTotalExtractionSize(Entry);
                                return;
                            }
                            // The directory is made when no mask is active, when it matches the
                            // directory mask itself, or when some descendant matches. Otherwise
                            // the method returns without visiting its children.
                            if (((FDirectoryMask != null? FDirectoryMask.Length : 0) == 0 && (FFileMask != null? FFileMask.Length : 0) == 0) || ((FDirectoryMask != null? FDirectoryMask.Length : 0) > 0 && SBStrUtils.__Global.PathMatchesMask(Entry.Path, FDirectoryMask, FCaseSensitiveFilenames)) || SubentriesMatchingExtractionMask(Entry))
                            {
                                this.DoExtractionMakeDirectory(Entry);
                                if (FSkipCurrentEntry)
                                {
                                    FOverallTotal -= CalculateTotalExtractionSize(Entry);
                                    return;
                                }
                                this.DoExtractionFinished(Entry);
                                // doExtract doubles as the retry flag; clearing it ends the loop
                                // after success.
                                doExtract = false;
                            }
                            else
                            {
                                return;
                            }
                        }
                        catch (EElZipOperationCancelledError)
                        {
                            throw;
                        }
                        catch (Exception E)
                        {
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) 
								throw;

                            // Errors in the directory step ask the user with event code 4097. 4099
                            // retries, 4097 continues on to the children, and other answers
                            // rethrow.
                            this.DoUserActionNeeded(4097, E.Message, Entry, ref action);

                            if (action == 4099)
                            {
                                doExtract = true;
                            }
                            else
                            if (action == 4097)
                            {
                                doExtract = false;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    while (doExtract);
                }

                int bound = Entry.EntriesCount - 1;
                i = 0;
                if (i <= bound)
                {
                    bound++;
                    do
                    {
                        // Each child's path is the parent's ExtractionPath plus the child's
                        // FileName, so the output mirrors the archive's nesting under the root.
                        if (FExtractingToPath)
                        {
                            Entry[i].ExtractionPath = SBStrUtils.__Global.PathConcatenate(Entry.ExtractionPath, Entry[i].FileName);
                        }

                        // Directories are recursed into unconditionally so their own mask test can
                        // run inside the call. Files are filtered here against the joined masks.
                        if (Entry[i].IsDirectory || (FFileMask != null? FFileMask.Length : 0) == 0 || ((FFileMask != null? FFileMask.Length : 0) > 0 && SBStrUtils.__Global.PathMatchesMask(Entry[i].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames)))
                        {
                            InternalExtract(Entry[i]);
                        }
                        i++;
                    } while (i != bound);
                }
            }
            else
            {
				do
				{
					try
					{
                        // A declined file comes off the overall total so the overall figures stay
                        // consistent.
                        this.DoExtractionStart(Entry, ref doExtract);
                        if (!doExtract)
                        {
                            FOverallTotal -= Entry.CompressedSize;
                            break;
                        }

                        try
                        {
                            InternalBeginExtraction(Entry, FDiscardOutput);
                            if (FSkipCurrentEntry)
                            {
                                FOverallTotal -= Entry.CompressedSize;
                                break;
                            }
                            // The loop stops when FProcessed reaches CompressedSize. An entry with
                            // CompressedSize 0 goes straight to finishing.
                            while (this.FProcessed < Entry.CompressedSize)
                            {
                                InternalUpdateExtraction(Entry);
                            }
                            InternalFinishExtraction(Entry);
                        }
                        finally
                        {
                            // Runs even on failure: the units are dropped, and a file stream the
                            // reader created is closed and freed. Caller-supplied streams are left
                            // open.
                            ClearProcessingUnits();
                            if (FOwnExtractionStream)
                            { // stream hasn't been given by user
                                if (FExtractionStream != null)
                                {
                                    FExtractionStream.Close();
                                    object FExtractionStream1 = FExtractionStream;
                                    SBUtils.__Global.FreeAndNil(ref FExtractionStream1);
                                    FExtractionStream = (Stream)FExtractionStream1;
                                }
                            }
                        }
                        // Attributes are set only after the finally block above has closed the
                        // file stream.
                        if (!FDiscardOutput && FExtractingToPath && FRestoreAttributes)
                        {
                            DoSetEntryAttributes(Entry);
                        }

						doExtract = false;

                        // Now checking CRC
                        bool tryToCheckCRC = true;

                        // Entries whose WinZipEncryptionVersion is above 1 skip the CRC comparison
                        // entirely.
                        if ((Entry.WinZipEncryption) && (Entry.WinZipEncryptionVersion > 1))
                        {
                            tryToCheckCRC = false;
                        }

                        if (tryToCheckCRC && (FExtractionCRC != Entry.CRC32))
                        {
                            // In check mode, a mismatch only marks the check as failed. No event
                            // is raised and no finished event fires.
                            if (FCheckingArchive)
                            {
                                FArchiveCheckFailed = true;
                                break;
                            }

                            // Otherwise the user decides. 4099 extracts the entry again, and 4097
                            // keeps it as it is without a finished event or progress credit. Any
                            // other answer raises a fatal CRC error.
                            this.DoUserActionNeeded(4098, "CRC mismatch", Entry, ref action);

                            if (action == 4099)
                            {
                                doExtract = true;
                            }
                            else if (action != 4097)
                            {
                                throw new EElZipFatalError(124934, "CRC mismatch");
                            }
                        }
                        else
                        {
                            // This success branch is the only place FOverallProcessed grows, and
                            // the only point where an entry's password becomes the remembered
                            // successful one.
                            DoExtractionFinished(Entry);
                            FOverallProcessed += Entry.CompressedSize;
                            if (Entry.Encrypted)
                            {
                                FLastSucceededPassword = FLastTriedPassword;
                            }
                        }
					}
					catch (EElZipOperationCancelledError)
					{
						throw;
					}
                    catch (EElZipFatalError)
                    {
                        throw;
                    }
					catch (Exception E)
					{
						// Other failures go to the user with event code 4097. 4099 retries, 4097
						// skips and takes the entry off the total, and anything else rethrows.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) throw;

                        this.DoUserActionNeeded(4097, E.Message, Entry, ref action);

                        if (action == 4099)
                        {
                            doExtract = true;
                        }
                        else if (action == 4097)
                        {
                            FOverallTotal -= Entry.CompressedSize;
                            doExtract = false;
                        }
                        else
                        {
                            throw;
                        }
					}
				}
				while (doExtract);
            }
        }

        /// <summary>
        /// Adds one entry per local header the processor reports, after decoding its name. With
        /// header flag bit 2048 set, the name is read as UTF-8. Otherwise FilenameOriginPreference
        /// chooses one of three sources. The first is raw bytes through the charset converter. The
        /// second is the UTF-8 name extension, which raises an error when it is missing or its CRC
        /// check fails. The third is that extension with fallback to raw bytes.
        /// </summary>
        protected internal void ZipLocalFileHeaderLoaded(object Sender, TElZipLocalFileHeader Header)
        {
            TElZipArchiveDirectoryEntry entry = null;
            string filename = null;
            if ((Header.GeneralBitFlag & 2048) != 0)
            {
                filename = SBStrUtils.__Global.UTF8ToStr(Header.FileName);
            }
            else
            {
                switch (this.FilenameOriginPreference)
                {
                    case TSBZipFilenameOriginPreference.fopHeader:
                        filename = this.FilenameFromBytes(Header.FileName);
                        break;
                    case TSBZipFilenameOriginPreference.fopExtension:
                    {
                        TElZipEntityExtension ext = Header.Extensions.ExtensionByType(28789, 0);
                        if (ext != null && ((TElZipEntityUTF8FileNameExtension)ext).CRC32Valid)
                        {
                            filename = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension)ext).FileName);
                        }
                        else
                        {
                            throw new EElZipFatalError(124934, "Invalid local file header");
                        }
                    }
                    break;
                    case TSBZipFilenameOriginPreference.fopAuto:
                    {
                        TElZipEntityExtension ext = Header.Extensions.ExtensionByType(28789, 0);
                        if (ext != null && ((TElZipEntityUTF8FileNameExtension)ext).CRC32Valid)
                        {
                            filename = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension)ext).FileName);
                        }
                        else
                        {
                            filename = FilenameFromBytes(Header.FileName);
                        }
                    }
                     break;
                }
            }

            entry = this.Directory.AddNewEntry(filename);
            if (entry != null)
            {
                entry.LoadFromLocalFileHeader(Header);
            }
            else
            {
                throw new EElZipFatalError(124929, "Internal error");
            }
            entry.FAlreadyCompressed = true;
        }

        protected internal void ZipDataDescriptorLoaded(object Sender, TElZipLocalFileHeader Header)
        {
        }

        /// <summary>
        /// Merges a central header into the tree, decoding its name the same way as for local
        /// headers. On the first call after Open, it loads signing certificates and the
        /// central-directory signature. Whenever a directory hash exists, it feeds the header into
        /// that hash.
        /// </summary>
        protected internal void ZipCentralFileHeaderLoaded(object Sender, TElZipCentralFileHeader Header)
        {
            TElZipArchiveDirectoryEntry entry = null;
            TElZipStrongEncryptionSignatureInfo ssInfo = null;
            byte[] certData = null;
            int result;
            string filename = null;
            if ((Header.GeneralBitFlag & 2048) != 0)
            {
                filename = SBStrUtils.__Global.UTF8ToStr(Header.FileName);
            }
            else
            {   
                switch (this.FilenameOriginPreference)
                {
                    case TSBZipFilenameOriginPreference.fopHeader:
                        filename = this.FilenameFromBytes(Header.FileName);
                        break;
                    case TSBZipFilenameOriginPreference.fopExtension:
                    {
                        TElZipEntityExtension ext = Header.Extensions.ExtensionByType(28789, 0);
                        if (ext != null && ((TElZipEntityUTF8FileNameExtension)ext).CRC32Valid)
                        {
                            filename = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension)ext).FileName);
                        }
                        else
                        {
                            throw new EElZipFatalError(124934, "Invalid local file header");
                        }
                    }
                    break;
                    case TSBZipFilenameOriginPreference.fopAuto:
                    {
                        TElZipEntityExtension ext = Header.Extensions.ExtensionByType(28789, 0);
                        if (ext != null && ((TElZipEntityUTF8FileNameExtension)ext).CRC32Valid)
                        {
                            filename = SBStrUtils.__Global.UTF8ToStr(((TElZipEntityUTF8FileNameExtension)ext).FileName);
                        }
                        else
                        {
                            filename = FilenameFromBytes(Header.FileName);
                        }
                    }
                     break;
                }
            }

            entry = this.Directory.EntryWithPath(filename);
            // A new entry is added when no entry with this path exists, or when the existing one
            // already took a central header. This keeps duplicate names in the archive as separate
            // entries instead of merging them.
            if ((entry == null) || entry.CentralHeaderLoaded)
            {
                entry = this.Directory.AddNewEntry(filename);
            }

            if (entry != null)
            {
                entry.LoadFromCentralFileHeader(Header);
            }
            else
            {
                throw new EElZipFatalError(124929, "Internal error");
            }
            entry.FAlreadyCompressed = true;

            // Loading certificates and signature from extra data
            if (!FFirstCentralHeaderLoaded)
            {
                FFirstCentralHeaderLoaded = true;

                // Loading certificates from the main central directory
                if (Header.Extensions.CertificateStore != null)
                {
                    certData = Header.Extensions.CertificateStore.StoreData;
                    result = FSigningCertificates.LoadFromBufferPKCS7(certData);
                    if (result != 0)
                    {
                        throw new EElZipError(124944, "Invalid certificate storage");
                    }
                }

                // Loading central directory's signature

                if (Header.Extensions.CentralDirectorySignature != null)
                {
                    // The signature joins Directory's signatures, and a hash function for its
                    // algorithm replaces any previous one, so hashing starts with this very header
                    // below.
                    ssInfo = new TElZipStrongEncryptionSignatureInfo();
                    ssInfo.FSignatureExtension.Assign((TElZipEntityExtension)Header.Extensions.CentralDirectorySignature);
                    ssInfo.LoadFromExtension();
                    this.Directory.FSignatures.Add(ssInfo);

                    if (FCentralDirHashFunction != null)
                    {
                        object FCentralDirHashFunction1 = FCentralDirHashFunction;
                        SBUtils.__Global.FreeAndNil(ref FCentralDirHashFunction1);
                        FCentralDirHashFunction = (TElHashFunction)FCentralDirHashFunction1;
                    }
                    FCentralDirHashFunction = new TElHashFunction(SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)ssInfo.HashAlgorithm), (TElCustomCryptoProvider)null);
                }

                // Loading central directory signature from the 'zip64' central directory, if it's available
                if ((FZipProcessor.CentralDirectoryCompressed || FZipProcessor.CentralDirectoryEncrypted) && FZipProcessor.ArchiveExtraData != null)
                {
                    if (FZipProcessor.ArchiveExtraData.Extensions.CentralDirectorySignature != null)
                    {
                        ssInfo = new TElZipStrongEncryptionSignatureInfo();
                        ssInfo.FSignatureExtension.Assign((TElZipEntityExtension)FZipProcessor.ArchiveExtraData.Extensions.CentralDirectorySignature);
                        ssInfo.LoadFromExtension();
                        Directory.FSignatures.Add(ssInfo);

                        if (FCentralDirHashFunction != null)
                        {
                            object FCentralDirHashFunction1 = FCentralDirHashFunction;
                            SBUtils.__Global.FreeAndNil(ref FCentralDirHashFunction1);
                            FCentralDirHashFunction = (TElHashFunction)FCentralDirHashFunction1;
                        }
                        FCentralDirHashFunction = new TElHashFunction(SBZipUtils.__Global.ZipHashAlgorithmToSBB((int)ssInfo.HashAlgorithm), (TElCustomCryptoProvider)null);

                        SBUtils.__Global.SetLength(ref certData, 4);
                        SBZipUtils.__Global.UINT32ToBuffer(ref certData, 0, 0x08064B50u);
                        FCentralDirHashFunction.Update(certData, 0, 4);
                        FCentralDirHashFunction.Update(FZipProcessor.ArchiveExtraData.Body, 0, FZipProcessor.ArchiveExtraData.Body != null? FZipProcessor.ArchiveExtraData.Body.Length : 0);
                        SBUtils.__Global.ReleaseArray(ref certData);
                    }

                    // Loading certificates from the 'zip64' central directory
                    if (FZipProcessor.ArchiveExtraData.Extensions.CertificateStore != null)
                    {
                        certData = FZipProcessor.ArchiveExtraData.Extensions.CertificateStore.StoreData;
                        result = FSigningCertificates.LoadFromBufferPKCS7(certData);
                        if (result != 0)
                        {
                            throw new EElZipError(124944, "Invalid certificate storage");
                        }
                    }
                }
            }
            // Each header is hashed as a four-byte value written by UINT32ToBuffer followed by
            // Header.Body, in arrival order. ZipCentralDirectoryProcessed finishes the hash.
            if (FCentralDirHashFunction != null)
            {
                SBUtils.__Global.SetLength(ref certData, 4);
                SBZipUtils.__Global.UINT32ToBuffer(ref certData, 0, 0x02014B50u);
                FCentralDirHashFunction.Update(certData, 0, 4);
                FCentralDirHashFunction.Update(Header.Body, 0, Header.Body != null? Header.Body.Length : 0);
                SBUtils.__Global.ReleaseArray(ref certData);
            }
        }

        /// <summary>
        /// Skips an entry's compressed data while the archive is scanned by moving the work stream
        /// CompressedSize bytes ahead. For example, 4096 compressed bytes move the position 4096
        /// forward. The data itself is read later, after SeekToEntryData.
        /// </summary>
        protected internal void ZipFileData(object Sender, TElZipLocalFileHeader Header)
        {
            this.FWorkStream.Seek((long)Header.CompressedSize, SeekOrigin.Current);
        }

        protected internal void ZipFileHeadersLoaded(object Sender)
        {
        }

        /// <summary>
        /// Runs when the processor locates the central directory. It stores the comment and copies
        /// the compressed and encrypted flags. If either flag is set, it empties the spool and
        /// builds the chain that ZipProcessCentralDirectory will drive.
        /// </summary>
        protected internal void ZipCentralDirectoryFound(object Sender)
        {
            FArchiveComment = SBUtils.__Global.StringOfBytes(FZipProcessor.EndOfCentralDir.Comment);
            this.DirectoryCompressed = FZipProcessor.CentralDirectoryCompressed;
            this.DirectoryEncrypted = FZipProcessor.CentralDirectoryEncrypted;
            if (this.DirectoryCompressed || this.DirectoryEncrypted)
            {
                this.FCentralDirectoryProcessed = false;
                SBUtils.__Global.SetLength(ref FCentralDirectorySpool, 0);
                CreateCentralDirectoryProcessingUnits();
            }
        }

        /// <summary>
        /// Pull-style exchange with the processor. Each call pushes stored directory bytes into the
        /// chain, whose output lands in FCentralDirectorySpool, and returns up to ProcessedSize
        /// plain bytes from the spool's front. When Size is 0 after ProcessBlock, every unit is
        /// finalized, the chain is cleared and the directory is marked processed. Later calls only
        /// drain the spool and report 0 once it is empty.
        /// </summary>
        protected internal void ZipProcessCentralDirectory(object Sender, byte[] Buffer, int Index, int Size, ref byte[] ProcessedData, int ProcessedIndex, ref int ProcessedSize)
        {
            if (!FCentralDirectoryProcessed || (FCentralDirectorySpool != null? FCentralDirectorySpool.Length : 0) > 0)
            {
                if (!FCentralDirectoryProcessed)
                {
                    ((TElZipProcessingUnit)FProcessingUnits[0]).ProcessBlock(Buffer, 0, ref Size);
                }

                if (Size == 0)
                {
                    int i;
                    int bound = FProcessingUnits.Count - 1;
                    i = 0;
                    if (i <= bound)
                    {
                        bound++;
                        do
                        {
                            ((TElZipProcessingUnit)FProcessingUnits[i]).FinalizeProcessing();
                            i++;
                        } while (i != bound);
                    }

                    ClearProcessingUnits();
                    FCentralDirectoryProcessed = true;
                }

                // For example, with 1000 bytes spooled and room for 512, 512 are copied out, the
                // remaining 488 shift to the start and the spool shrinks to 488. ProcessedSize
                // tells the processor how many bytes were copied.
                int moveSize = (int)SBUtils.__Global.Min((long)ProcessedSize, (long)(FCentralDirectorySpool != null? FCentralDirectorySpool.Length : 0));
                ProcessedSize = moveSize;
                if (moveSize > 0)
                {
                    SBUtils.__Global.SBMove(FCentralDirectorySpool, 0, ProcessedData, ProcessedIndex, moveSize);
                    SBUtils.__Global.SBMove(FCentralDirectorySpool, moveSize, FCentralDirectorySpool, 0, (FCentralDirectorySpool != null? FCentralDirectorySpool.Length : 0) - moveSize);
                    SBUtils.__Global.SetLength(ref FCentralDirectorySpool, (FCentralDirectorySpool != null? FCentralDirectorySpool.Length : 0) - moveSize);
                }
            }
            else
            {
                ProcessedSize = 0;
            }
        }

        /// <summary>
        /// Sink of the central-directory chain: each non-empty output block is appended to the
        /// spool. For example, a 50-byte block on a 100-byte spool grows it to 150.
        /// </summary>
        protected internal void ZipCentralDirectoryOutput(object Sender, byte[] Buffer, int Index, int Size)
        {
            if (Size > 0)
            {
                int currentSize = FCentralDirectorySpool != null? FCentralDirectorySpool.Length : 0;
                SBUtils.__Global.SetLength(ref FCentralDirectorySpool, currentSize + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FCentralDirectorySpool, currentSize, Size);
            }
        }

        /// <summary>
        /// Completes the directory signature once all headers are in. If a hash exists and
        /// Directory is signed, the finished hash becomes the first signature's ContentHash and the
        /// hash function is freed. The processor's signature bytes are stored reversed as
        /// SignatureData. For an encrypted directory, the password just tried is kept as the last
        /// successful one.
        /// </summary>
        protected internal void ZipCentralDirectoryProcessed(object Sender)
        {
            if ((FCentralDirHashFunction != null) && Directory.Signed)
            {
                Directory.get_Signatures(0).ContentHash = FCentralDirHashFunction.Finish();
                object FCentralDirHashFunction1 = FCentralDirHashFunction;
                SBUtils.__Global.FreeAndNil(ref FCentralDirHashFunction1);
                FCentralDirHashFunction = (TElHashFunction)FCentralDirHashFunction1;
            }

            if (Directory.Signed && (FZipProcessor.CentralDirectorySignature != null))
            {
                Directory.get_Signatures(0).FSignatureData = SBZipUtils.__Global.ReverseBuffer(FZipProcessor.CentralDirectorySignature.CentralSignature);
            }

            if (FZipProcessor.CentralDirectoryEncrypted)
            {
                this.FLastSucceededPassword = this.FLastTriedPassword;
            }
        }

        /// <summary>
        /// Lets OnArchiveError decide whether the processor continues after a structural error.
        /// Without a handler, IgnoreArchiveErrors answers instead, which defaults to true.
        /// </summary>
        protected internal void ZipArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
        {
            if (FOnArchiveError != null)
            {
                FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
            }
            else
            {
                TryContinue = FIgnoreArchiveErrors;
            }
        }

        // Support routines
        protected internal string GetExtractionPathForEntry(TElZipArchiveDirectoryEntry Entry)
        {
            // Target path for an entry, made by joining the extraction root with the entry's
            // archive path. DoExtractionStreamNeeded checks the result with IsInsideExtractionPath
            // before creating the file.
            string result = SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.Path);
            return result;
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which collapses "." and ".." segments, and
        /// accepts the target only if it equals the root or lies below it. Trailing separators are
        /// trimmed and one separator is appended before the prefix test. With root C:\out,
        /// C:\out\a.txt passes, C:\out\..\x.txt resolves to C:\x.txt and fails, and C:\outside
        /// fails as well. The comparison is ordinal, so it is case-sensitive.
        /// </summary>
        private bool IsInsideExtractionPath(string TargetPath)
        {
            string basePath = Path.GetFullPath(FExtractionPath);
            string fullPath = Path.GetFullPath(TargetPath);
            string trimmedBase = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), trimmedBase, StringComparison.Ordinal))
            {
                return true;
            }
            return fullPath.StartsWith(trimmedBase + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }

        /// <summary>
        /// Depth-first search for any descendant the current masks select. Subdirectories match on
        /// the directory mask or, failing that, through their own descendants. Files match on the
        /// joined masks. The search returns on the first hit, and a file passed as Parent gives
        /// false.
        /// </summary>
        protected internal bool SubentriesMatchingExtractionMask(TElZipArchiveDirectoryEntry Parent)
        {
            int i;
            bool result = false;


            if (Parent.IsDirectory)
            {

                int bound = Parent.EntriesCount - 1;
                i = 0;
                if (i <= bound)
                {
                    bound++;
                    do
                    {
                        if (Parent[i].IsDirectory)
                        {
                            result = result || SBStrUtils.__Global.PathMatchesMask(Parent[i].Path, FDirectoryMask, FCaseSensitiveFilenames);
                            if (!result)
                            {
                                result = result || SubentriesMatchingExtractionMask(Parent[i]);
                            }
                        }
                        else
                        {
                            result = result || SBStrUtils.__Global.PathMatchesMask(Parent[i].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames);
                        }
                        if (result)
                        {
                            return result;
                        }
                        i++;
                    } while (i != bound);
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        // Events
        protected internal virtual void DoEntryAdded(TElZipArchiveDirectoryEntry Entry)
        {
            // Adds each new tree entry to FArchiveEntries; DoEntryRemoved mirrors this for removed
            // entries.
            FArchiveEntries.Add(Entry);
        }

        protected internal virtual void DoEntryRemoved(TElZipArchiveDirectoryEntry Entry)
        {
            FArchiveEntries.Remove(Entry);
        }

        /// <summary>
        /// Chooses the output for a file entry, in this order: nothing when discarding; the entry's
        /// own ExtractionStream, not owned; a file at the entry's ExtractionPath; a file at the
        /// root joined with the entry path; or a stream from OnExtractionStreamNeeded. If none
        /// applies, the stream stays null and InternalBeginExtraction reports "No output stream".
        /// The only caller passes FExtractionStream by reference, so assigning that field here also
        /// sets Stream.
        /// </summary>
        protected internal void DoExtractionStreamNeeded(TElZipArchiveDirectoryEntry Entry, ref Stream Stream)
        {
            Stream = null;
            if (FDiscardOutput)
            {
                return;
            }

            if (Entry.ExtractionStream != null)
            { // usermode stream; just return
                FOwnExtractionStream = false;
                Stream = Entry.ExtractionStream;
            }
            else
            { // determine what stream to use
                if ((Entry.ExtractionPath != null? Entry.ExtractionPath.Length : 0) > 0)
                { // per-file path; force
                    // An explicit per-entry path is checked against the root only when extracting
                    // to a path. Otherwise the path is used as it is.
                    if (FExtractingToPath && !IsInsideExtractionPath(Entry.ExtractionPath))
                    {
                        throw new EElZipError(124934, "Invalid file name");
                    }
                    FExtractionStream = CreateExtractionFile(Entry, Entry.ExtractionPath);
                    if (FSkipCurrentEntry)
                    {
                        return;
                    }
                    FOwnExtractionStream = true;
                }
                else if (FExtractingToPath)
                { // create by extracting path and name
                    string entryPath = GetExtractionPathForEntry(Entry);
                    if (!IsInsideExtractionPath(entryPath))
                    {
                        throw new EElZipError(124934, "Invalid file name");
                    }
                    FExtractionStream = CreateExtractionFile(Entry, entryPath);
                    if (FSkipCurrentEntry)
                    {
                        return;
                    }
                    FOwnExtractionStream = true;
                }
                else if (FOnExtractionStreamNeeded != null)
                {
                    FOwnExtractionStream = false;
                    FOnExtractionStreamNeeded(this, Entry, ref Stream);
                    // Storing the handler's stream on the entry means a retry of the same entry
                    // reuses it instead of raising the event again.
                    Entry.ExtractionStream = Stream;
                }
            }
        }

        /// <summary>
        /// For a named directory, creates the folder when extracting to a path, after checking that
        /// it stays under the root. If the folder already exists, the user is asked: 4100 skips the
        /// entry, 4097 proceeds without touching attributes, and other codes throw. Without a path,
        /// OnExtractionMakeDirectory is raised instead. In discard mode nothing happens.
        /// </summary>
        protected internal void DoExtractionMakeDirectory(TElZipArchiveDirectoryEntry Entry)
        {
            int action = 0;

            if (FDiscardOutput)
            {
                return;
            }

            if (FExtractingToPath)
            {
                string dirNameForEntry = Entry.ExtractionPath;
                if (!IsInsideExtractionPath(dirNameForEntry))
                {
                    throw new EElZipError(124934, "Invalid file name");
                }
                if (this.CurrentFSAdapter().DirectoryExists(dirNameForEntry))
                {
                    this.DoUserActionNeeded(4102, "Directory already exists", Entry, ref action);
                    if (action == 4100)
                    {
                        FSkipCurrentEntry = true;
                        return;
                    }
                    if (action != 4097)
                    {
                        throw new EElZipFatalError(124951, "Directory already exists");
                    }
                }
                else
                {
                    this.CurrentFSAdapter().DirectoryMake(dirNameForEntry);
                    if (FRestoreAttributes)
                    {
                        DoSetEntryAttributes(Entry);
                    }
                }
            }
            else
            if (FOnExtractionMakeDirectory != null)
            {
                FOnExtractionMakeDirectory(this, Entry);
            }
        }

        /// <summary>
        /// Writes attributes and timestamps back to the extracted path, converting local times to
        /// UTC. Compatibility 0 sets the raw attributes and uses the modification time for all
        /// three dates. Compatibility 3 also takes UnixAttributes' times where available, and each
        /// missing one falls back to the modification time. Any other value sets only the dates and
        /// clears the lowest bit of the mask.
        /// </summary>
        protected internal void DoSetEntryAttributes(TElZipArchiveDirectoryEntry Entry)
        {
            if (FExtractingToPath)
            {
                TElVFSEntryInformation vfsinfo;
                int removeMask = 15;

                if (Entry.FileAttributesCompatibility == 0)
                {
                    vfsinfo = new TElVFSEntryInformation();
                    try
                    {
                        vfsinfo.Attributes = Entry.Attributes.RawAttributes;
                        vfsinfo.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        vfsinfo.DateAccessed = vfsinfo.DateModified;
                        vfsinfo.DateCreated = vfsinfo.DateModified;
                        this.CurrentFSAdapter().SetEntryInformation(Entry.ExtractionPath, vfsinfo, removeMask);
                    }
                    finally
                    {
                        object vfsinfo1 = vfsinfo;
                        SBUtils.__Global.FreeAndNil(ref vfsinfo1);
                        vfsinfo = (TElVFSEntryInformation)vfsinfo1;
                    }

                }
                else if (Entry.FileAttributesCompatibility == 3)
                {
                    vfsinfo = new TElVFSEntryInformation();
                    try
                    {
                        vfsinfo.Attributes = Entry.Attributes.RawAttributes;
                        vfsinfo.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.Attributes.ModTime);

                        if (Entry.UnixAttributes.ModifyTimeAvailable)
                        {
                            vfsinfo.DateModified = (SBUtils.__Global.LocalTimeToUTCTime(Entry.UnixAttributes.ModifyTime));
                        }

                        if (Entry.UnixAttributes.AccessTimeAvailable)
                        {
                            vfsinfo.DateAccessed = (SBUtils.__Global.LocalTimeToUTCTime(Entry.UnixAttributes.AccessTime));
                        }
                        else
                        {
                            vfsinfo.DateAccessed = vfsinfo.DateModified;
                        }

                        if (Entry.UnixAttributes.CreateTimeAvailable)
                        {
                            vfsinfo.DateCreated = (SBUtils.__Global.LocalTimeToUTCTime(Entry.UnixAttributes.CreateTime));
                        }
                        else
                        {
                            vfsinfo.DateCreated = vfsinfo.DateModified;
                        }
                        this.CurrentFSAdapter().SetEntryInformation(Entry.ExtractionPath, vfsinfo, removeMask);
                    }
                    finally
                    {
                        object vfsinfo1 = vfsinfo;
                        SBUtils.__Global.FreeAndNil(ref vfsinfo1);
                        vfsinfo = (TElVFSEntryInformation)vfsinfo1;
                    }

                }
                else
                {
                    vfsinfo = new TElVFSEntryInformation();
                    try
                    {
                        vfsinfo.DateModified = SBUtils.__Global.LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        vfsinfo.DateAccessed = vfsinfo.DateModified;
                        vfsinfo.DateCreated = vfsinfo.DateModified;
                        this.CurrentFSAdapter().SetEntryInformation(Entry.ExtractionPath, vfsinfo, (removeMask & ~1));
                    }
                    finally
                    {
                        object vfsinfo1 = vfsinfo;
                        SBUtils.__Global.FreeAndNil(ref vfsinfo1);
                        vfsinfo = (TElVFSEntryInformation)vfsinfo1;
                    }
                }
            }
        }

        /// <summary>
        /// Reports entry progress and overall progress. The overall figure adds the current entry's
        /// count to the finished entries: 1000 bytes from earlier entries plus 300 of this one
        /// reports 1300 of FOverallTotal. Cancel starts false, so only a handler can stop the work.
        /// </summary>
        protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
            {
                FOnProgress(this, (long)Processed, (long)Total, (long)(FOverallProcessed + Processed), (long)FOverallTotal, ref Cancel);
            }
        }

        protected internal void DoExtractionStart(TElZipArchiveDirectoryEntry Entry, ref bool DoExtract)
        {
            // DoExtract defaults to true, so without a handler every entry is extracted.
            DoExtract = true;
            if (FOnExtractionStart != null)
            {
                FOnExtractionStart(this, Entry, ref DoExtract);
            }
        }

        protected internal void DoExtractionFinished(TElZipArchiveDirectoryEntry Entry)
        {
            if (FOnExtractionFinished != null)
            {
                FOnExtractionFinished(this, Entry);
            }
        }

        protected internal void DoUserActionNeeded(int ForEvent, string Description, TElZipArchiveDirectoryEntry Param, ref int UserAction)
        {
            // Without a handler the answer is 4098. No caller treats 4098 as continue, retry or
            // skip, so without a handler conflicts and errors end in an exception.
            UserAction = 4098;
            if (FOnUserActionNeeded != null)
            {
				FOnUserActionNeeded(this, ForEvent, Description, Param, ref UserAction);
            }
        }

        /// <summary>
        /// Supplies passwords to decrypting units in rounds. The order is: the last successful
        /// password unless it was just tried, then Password unless it was just tried, then
        /// OnPasswordNeeded; otherwise the request is cancelled with an empty passphrase. With
        /// Password "a" and no earlier success, the first request returns "a". If "a" fails, the
        /// next request goes to the handler. Since every entry starts with the tried password
        /// cleared, each entry starts again with the last working password.
        /// </summary>
        protected internal void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
        {
            if (FLastSucceededPassword?.Length > 0 && (SBUtils.__Global.CompareStr(FLastSucceededPassword, FLastTriedPassword) != 0))
            {
                Passphrase = this.FLastSucceededPassword;
                // Recording it as tried keeps it from being offered twice in a row for the same
                // entry.
                FLastTriedPassword = this.FLastSucceededPassword;
                Cancel = false;
            }
            else
            if (FPassword?.Length > 0 && SBUtils.__Global.CompareStr(FPassword, FLastTriedPassword) != 0)
            {
                Passphrase = this.FPassword;
                FLastTriedPassword = this.FPassword;
                Cancel = false;
            }
            else
            if (FOnPasswordNeeded != null)
            {
                FOnPasswordNeeded(this, (object)Param, ref Passphrase, ref Cancel);
                // The handler's answer becomes the tried password. If the entry then passes its
                // CRC check, InternalExtract copies it to the last successful one.
                FLastTriedPassword = Passphrase;
            }
            else
            {
                Passphrase = "";
                Cancel = true;
            }
        }

        protected internal void DoPrivateKeyNeeded(object Param, TElByteArrayList RecipientHashes, TElX509Certificate Certificate)
        {
            if (FOnPrivateKeyNeeded != null)
            {
                FOnPrivateKeyNeeded(this, Param, RecipientHashes, Certificate);
            }
        }

        /// <summary>
        /// Adapts a unit's request by passing the unit's ProcessingEntry as the parameter; for
        /// central-directory units that is null.
        /// </summary>
        protected internal void ProcessingUnitPasswordNeeded(Object Sender, Object Param, ref string Passphrase, ref bool Cancel)
        {
            DoPasswordNeeded(((TElZipProcessingUnit)Sender).ProcessingEntry, ref Passphrase, ref Cancel);
        }

        /// <summary>
        /// Forwards the unit's own Param unchanged, unlike the password adapter.
        /// </summary>
        protected internal void ProcessingUnitPrivateKeyNeeded(Object Sender, Object Param, TElByteArrayList RecipientHashes, TElX509Certificate Certificate)
        {
            DoPrivateKeyNeeded(Param, RecipientHashes, Certificate);
        }

        /// <summary>
        /// Returns the caller-set adapter if there is one, otherwise the disk adapter made in the
        /// constructor. File opening, existence checks, directory creation and attribute setting in
        /// this class all go through it.
        /// </summary>
        protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            TElCustomFileSystemAdapter result;
            if (FFileSystemAdapter == null)
            {
                result = FDefaultFSAdapter;
            }
            else
            {
                result = FFileSystemAdapter;
            }
            return result;
        }

        // Property access routines
        protected internal TElZipArchiveDirectoryEntry GetDirectory()
        {
			// FDirectory is created as a TElZipArchiveDirectoryEntry in the constructor, so this
			// cast yields the tree until Destroy frees it.
			var result = FDirectory as TElZipArchiveDirectoryEntry;
			return result;
        }

        protected internal virtual bool GetDirectoryCompressed()
        {
            bool result = FDirectoryCompressed;
            return result;
        }

        protected internal virtual void SetDirectoryCompressed(bool Value)
        {
            FDirectoryCompressed = Value;
        }

        protected internal virtual bool GetDirectoryEncrypted()
        {
            bool result = FDirectoryEncrypted;
            return result;
        }

        protected internal virtual void SetDirectoryEncrypted(bool Value)
        {
            FDirectoryEncrypted = Value;
        }

        /// <summary>
        /// Only stores the adapter; CurrentFSAdapter returns it from the next file operation on.
        /// </summary>
        protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
        {
            FFileSystemAdapter = Value;
        }

        /// <summary>
        /// The manager is handed to each unit when a chain is built, so a change applies from the
        /// next entry or directory chain.
        /// </summary>
        protected internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }

        /// <summary>
        /// Reads the entry named mimetype as UTF-8 and caches the result. The cache counts as empty
        /// while the string is empty, so an archive without that entry is searched again on every
        /// read. Reading it goes through ExtractContents, with all of that call's effects on the
        /// extraction fields.
        /// </summary>
        protected internal string GetMimeType()
        {
            if ((FMimeType != null? FMimeType.Length : 0) == 0)
            {
                TElZipArchiveDirectoryEntry mimetypeEntry = this.Directory.EntryWithPath("mimetype");
                if (mimetypeEntry != null)
                {
                    FMimeType = SBStrUtils.__Global.UTF8ToStr(this.ExtractContents(mimetypeEntry));
                }
            }
            string result = FMimeType;
            return result;
        }

		// Constructors and destructor
		public TElZipReader(TSBComponentBase AOwner) : base(AOwner)
        {
            FFileSystemAdapter = null;
            FWorkStream = null;
            FOpened = false;
            FIsReadOnly = false;

            FDirectory = new TElZipArchiveDirectoryEntry(this);
            FDirectory.FileName = "";
            FDirectory.IsDirectory = true;

            FOwnStream = false;
            FExtractionPath = "";
            FExtractingToPath = false;
            FExtractionStream = null;
            FOnExtractionStreamNeeded = null;
            FOnProgress = null;
            FOnUserActionNeeded = null;
            FOnExtractionFinished = null;
            FOnPasswordNeeded = null;
            FPassword = "";
            FProcessingUnits = new TSBDisposableObjectList();
            FFirstCentralHeaderLoaded = false;
            FDirectoryCompressed = false;
            FDirectoryEncrypted = false;
            FLastTriedPassword = "";
            FLastSucceededPassword = "";
            FFileMask = "";
            FDirectoryMask = "";
            FMimeType = "";

            FIgnorePasswordCheck = false;
            FTryAltPasswordEncoding = false;
            FOnPrivateKeyNeeded = null;
            FSigningCertificates = new TElMemoryCertStorage();
            FEncryptingCertificates = new TElMemoryCertStorage();
            FCentralDirectoryProcessed = false;
            FCentralDirHashFunction = null;
            FArchiveEntries = new ArrayList();
            FDefaultFSAdapter = new TElDiskFileSystemAdapter();
            FCryptoProviderManager = null;
            FFilenameToArchiveConverter = new TPlConverter();
            FFilenameFromArchiveConverter = new TPlConverter();
            // Setting the property rather than the field configures both filename converters.
            this.FilenamesCharset = SBZipUtils.__Global.OEMEncodingName();

            // Defaults: attributes are restored, archive errors are tolerated, masks compare
            // case-insensitively, and names come from header bytes.
            FRestoreAttributes = true;
            FIgnoreArchiveErrors = true;
            FCaseSensitiveFilenames = false;

            FDiscardOutput = false;
            FCheckingArchive = false;
            FArchiveCheckFailed = false;

            FFilenameOriginPreference = TSBZipFilenameOriginPreference.fopHeader;
        }

        public TElZipReader() : this((TSBComponentBase)null)
        {
			FFilenameOriginPreference = TSBZipFilenameOriginPreference.fopHeader;
        }

        /// <summary>
        /// Closes an open archive first, then frees the objects the reader holds and releases its
        /// strings and buffers before the base class runs.
        /// </summary>
        public override void Destroy()
        {
            if (Opened)
            {
                Close();
            }
            object FDirectory1 = FDirectory;
            SBUtils.__Global.FreeAndNil(ref FDirectory1);
            FDirectory = (TElArchiveDirectoryEntry)FDirectory1;

            object FProcessingUnits1 = FProcessingUnits;
            SBUtils.__Global.FreeAndNil(ref FProcessingUnits1);
            FProcessingUnits = (TSBDisposableObjectList)FProcessingUnits1;

            object FEncryptingCertificates1 = FEncryptingCertificates;
            SBUtils.__Global.FreeAndNil(ref FEncryptingCertificates1);
            FEncryptingCertificates = (TElCustomCertStorage)FEncryptingCertificates1;

            object FSigningCertificates1 = FSigningCertificates;
            SBUtils.__Global.FreeAndNil(ref FSigningCertificates1);
            FSigningCertificates = (TElCustomCertStorage)FSigningCertificates1;

            if (FCentralDirHashFunction != null)
            {
                object FCentralDirHashFunction1 = FCentralDirHashFunction;
                SBUtils.__Global.FreeAndNil(ref FCentralDirHashFunction1);
                FCentralDirHashFunction = (TElHashFunction)FCentralDirHashFunction1;
            }
            object FDefaultFSAdapter1 = FDefaultFSAdapter;

            SBUtils.__Global.FreeAndNil(ref FDefaultFSAdapter1);
            FDefaultFSAdapter = (TElCustomFileSystemAdapter)FDefaultFSAdapter1;

            object FArchiveEntries1 = FArchiveEntries;
            SBUtils.__Global.FreeAndNil(ref FArchiveEntries1);
            FArchiveEntries = (ArrayList)FArchiveEntries1;

            object FFilenameToArchiveConverter1 = FFilenameToArchiveConverter;
            SBUtils.__Global.FreeAndNil(ref FFilenameToArchiveConverter1);
            FFilenameToArchiveConverter = (TPlConverter)FFilenameToArchiveConverter1;

            object FFilenameFromArchiveConverter1 = FFilenameFromArchiveConverter;
            SBUtils.__Global.FreeAndNil(ref FFilenameFromArchiveConverter1);
            FFilenameFromArchiveConverter = (TPlConverter)FFilenameFromArchiveConverter1;

            SBUtils.__Global.ReleaseString(ref FFileMask);
            SBUtils.__Global.ReleaseString(ref FDirectoryMask);

            SBUtils.__Global.ReleaseString(ref FExtractionPath);
            SBUtils.__Global.ReleaseString(ref FExtractionMask);
            SBUtils.__Global.ReleaseString(ref FPassword, true);
            SBUtils.__Global.ReleaseString(ref FArchiveComment);
            SBUtils.__Global.ReleaseString(ref FLastTriedPassword, true);
            SBUtils.__Global.ReleaseString(ref FLastSucceededPassword, true);
            SBUtils.__Global.ReleaseString(ref FFilenamesCharset);

            SBUtils.__Global.ReleaseArray(ref FBuffer);
            SBUtils.__Global.ReleaseArray(ref FCentralDirectorySpool);

            FExtractionStream = null;
            FSigningCertificates = null;
            FEncryptingCertificates = null;
            FCentralDirHashFunction = null;
            FCryptoProviderManager = null;
            object FFileSystemAdapter1 = FFileSystemAdapter;
            SBUtils.__Global.FreeAndNil(ref FFileSystemAdapter1);
            FFileSystemAdapter = (TElCustomFileSystemAdapter)FFileSystemAdapter1;

            base.Destroy();
        }
        
        /// <summary>
        /// Opens a file through the current adapter and parses it. The reader owns this stream:
        /// Close closes it, and so does a failed parse.
        /// </summary>
        public override void Open(string FileName, bool ReadOnly)
        {
            SBUtils.__Global.CheckLicenseKey();

            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. " +
                "Please check if you have a license for the components that you are trying to use.");
            }

            if (SBUtils.__Global.GetTimeLen() != 1u)
            {
                SBArcBase.__Global.TickCounter();
            }

            int fsResult;
            TElCustomFileSystemAdapter fsAdapter = this.CurrentFSAdapter();
            // A read-only open denies other writers. Otherwise the configured FFileShareMode
            // applies.
            if (ReadOnly)
            {
				fsResult = fsAdapter.GetFileStream(FileName, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
                if (fsResult != 0)
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(fsAdapter, fsResult, FileName);
                }
            }
            else
            {
				fsResult = fsAdapter.GetFileStream(FileName, 3u, FFileShareMode, ref FWorkStream);
                if (fsResult != 0)
                {
                    SBCustomFSAdapter.__Global.RaiseVFSAdapterErrorEx(fsAdapter, fsResult, FileName);
                }
            }

            FIsReadOnly = ReadOnly;
            // FOwnStream tells Close to close this stream later.
            FOwnStream = true;
            FFirstCentralHeaderLoaded = false;

            try
            {
                InternalOpen();
            }
            catch (Exception)
            {
                // On a parse failure, the owned stream is closed and freed before the error
                // propagates.
                FWorkStream.Close();
                object FWorkStream1 = FWorkStream;
                SBUtils.__Global.FreeAndNil(ref FWorkStream1);
                FWorkStream = (Stream)FWorkStream1;
                throw;
            }
        }

        /// <summary>
        /// Parses a caller stream that the reader does not own, so neither Close nor a parse
        /// failure closes it.
        /// </summary>
        public override void Open(Stream Stream)
        {
            SBUtils.__Global.CheckLicenseKey();

            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. " +
                "Please check if you have a license for the components that you are trying to use.");
            }

            if (SBUtils.__Global.GetTimeLen() != 1u)
            {
                SBArcBase.__Global.TickCounter();
            }
            
            FWorkStream = Stream;
            FIsReadOnly = false;
            FOwnStream = false;
            FFirstCentralHeaderLoaded = false;
            InternalOpen();
        }

        /// <summary>
        /// Does nothing unless an open has completed. Otherwise it frees the processor, closes the
        /// work stream only when owned, and clears the tree and remembered passwords. It then asks
        /// the adapter to close all files it still has open.
        /// </summary>
        public override void Close()
        {
            if (!FOpened)
            {
                return;
            }

            if (SBUtils.__Global.GetTimeLen() != 1u)
            {
                SBArcBase.__Global.TickCounter();
            }
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            TElCustomFileSystemAdapter vfsAdapter;
            object FZipProcessor1 = FZipProcessor;
            
            SBUtils.__Global.FreeAndNil(ref FZipProcessor1);
            FZipProcessor = (TElZipProcessor)FZipProcessor1;

            if (FOwnStream)
            {
                FWorkStream.Close();
                FWorkStream = null;
                FOwnStream = false;
            }

            this.Directory.Clear();
            FArchiveEntries.Clear();
            FOpened = false;

            FLastSucceededPassword = "";
            FLastTriedPassword = "";

            vfsAdapter = this.CurrentFSAdapter();
            if (vfsAdapter != null)
            {
                vfsAdapter.CloseAllFiles();
            }
        }

        /// <summary>
        /// Extracts one entry or subtree, either to a root path or, with an empty path, to streams.
        /// The entry's ExtractionPath becomes the root plus its FileName, and children derive
        /// theirs inside InternalExtract. The work stream's position is put back afterwards.
        /// </summary>
        public void Extract(TElZipArchiveDirectoryEntry Entry, string OutputPath = "")
        {
            long savedPos = 0;
            if (FWorkStream != null)
                savedPos = this.FWorkStream.Position;

            if ((OutputPath != null? OutputPath.Length : 0) > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
                Entry.ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.FileName);
            }
            else
            {
                FExtractingToPath = false;
            }
            FOverallProcessed = 0;
            FOverallTotal = this.CalculateTotalExtractionSize(Entry);
            this.InternalExtract(Entry);
            if (this.FWorkStream != null)
                this.FWorkStream.Seek(savedPos, SeekOrigin.Begin);
        }

        /// <summary>
        /// Totals every listed entry first, so overall progress spans the whole list, then extracts
        /// each entry in order with its path set directly under the root.
        /// </summary>
        public void Extract(ArrayList Entries, string OutputPath = "")
        {
            if ((OutputPath != null? OutputPath.Length : 0) > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
            }
            else
            {
                FExtractingToPath = false;
            }
            FOverallProcessed = 0;
            FOverallTotal = 0;

            int i;
            int bound = Entries.Count - 1;
            i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    FOverallTotal += CalculateTotalExtractionSize((TElZipArchiveDirectoryEntry)Entries[i]);
                    i++;
                } while (i != bound);
            }

            bound = Entries.Count - 1;
            i = 0;
            if (i <= bound)
            {
                bound++;
                do
                {
                    if (FExtractingToPath)
                    {
                        ((TElZipArchiveDirectoryEntry)Entries[i]).ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, ((TElZipArchiveDirectoryEntry)Entries[i]).FileName);
                    }
                    InternalExtract(((TElZipArchiveDirectoryEntry)Entries[i]));
                    i++;
                } while (i != bound);
            }
        }

        /// <summary>
        /// Extracts from the whole tree, with Mask split into a directory part and a file part. The
        /// root's ExtractionPath is the output path itself, so children land at that path plus
        /// their names. The masks are cleared in finally so later calls are unfiltered.
        /// </summary>
        public void Extract(string Mask, string OutputPath = "")
        {
            if ((OutputPath != null? OutputPath.Length : 0) > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
                this.Directory.ExtractionPath = FExtractionPath;
            }
            else
            {
                FExtractingToPath = false;
            }

            FFileMask = SBStrUtils.__Global.SBExtractFileName(Mask);
            FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Mask);
            FOverallProcessed = 0;
            FOverallTotal = this.CalculateTotalExtractionSize(this.Directory);
            try
            {
                InternalExtract(this.Directory);
            }
            finally
            {
                FFileMask = "";
                FDirectoryMask = "";
            }

        }

        /// <summary>
        /// Extracts one file into memory by setting the entry's ExtractionStream.
        /// DoExtractionStreamNeeded prefers that stream and does not take ownership. The bytes are
        /// read back from position 0, and the stream is detached and freed in finally. Directories
        /// are rejected.
        /// </summary>
        public byte[] ExtractContents(TElZipArchiveDirectoryEntry Entry)
        {
            if (Entry.IsDirectory)
            {
                throw new EElZipError(124957, "Invalid parameter");
            }

            // This call never extracts to a path, whatever the previous call used.
            FExtractingToPath = false;
            FOverallProcessed = 0;
            FOverallTotal = this.CalculateTotalExtractionSize(Entry);
            MemoryStream Result = new MemoryStream();
            Entry.ExtractionStream = Result;
            byte[] resBytes = default;
            try
            {
                InternalExtract(Entry);
                Result.Position = 0;
                SBUtils.__Global.SetLength(ref resBytes, (int)Result.Length);
                Result.Read(resBytes, 0, resBytes != null? resBytes.Length : 0);
            }
            finally
            {
                Entry.ExtractionStream = null;
                object Result1 = Result;
                SBUtils.__Global.FreeAndNil(ref Result1);
                Result = (MemoryStream)Result1;
            }

            return resBytes;
        }

        /// <summary>
        /// Verifies an RSA signature over an entry's content hash or, for Directory, over the
        /// central directory hash. When no signer is attached yet, it is looked up by issuer and
        /// serial number. An entry whose hash is still empty is first run through its chain with
        /// output discarded, and if the hash is still empty after that, the result is false.
        /// </summary>
        public bool ValidateSignature(TElZipArchiveDirectoryEntry Entry, int SignatureIndex)
        {
            int i, hashAlg;
            TElZipStrongEncryptionSignatureInfo ssInfo;
            TElRSAPublicKeyCrypto crypto;
            bool result = false;
            if ((SignatureIndex < 0) || (SignatureIndex >= Entry.SignatureCount))
            {
                throw new  EElZipError(124950, "Invalid index");
            }

            ssInfo = Entry.get_Signatures(SignatureIndex);
            if (ssInfo.SigningCertificate == null)
            {
                int bound = FSigningCertificates.Count - 1;
                i = 0;
                if (i <= bound)
                {
                    bound++;
                    do
                    {
                        // A certificate matches when its issuer RDN contains the signature's
                        // issuer and its serial number has the same content.
                        if (FSigningCertificates[i].IssuerRDN.Contains(ssInfo.Issuer, false) && SBUtils.__Global.CompareContent(FSigningCertificates[i].SerialNumber, ssInfo.SerialNumber))
                        {
                            ssInfo.SigningCertificate = FSigningCertificates[i];
                            break;
                        }
                        i++;
                    } while (i != bound);
                }
            }
            
            if (ssInfo.SigningCertificate == null)
            {
                throw new EElZipError(124949, "Signer certificate not found");
            }
            if (!(ssInfo.SigningCertificate.PublicKeyAlgorithmIdentifier is TElRSAAlgorithmIdentifier))
            {
                throw new EElZipError(124944, "Invalid certificate algorithm");
            }

            // Delayed hash calculation
            if (((ssInfo.ContentHash?.Length ?? 0) == 0) && (Entry != Directory))
            {
                // Only entries get this delayed pass; the directory's hash is computed while the
                // archive opens. The overall total is set to this entry's size for the progress
                // events.
                FOverallTotal = Entry.CompressedSize;
                InternalBeginExtraction(Entry, true);
                while (FProcessed < Entry.CompressedSize)
                {
                    this.InternalUpdateExtraction(Entry);
                }
                InternalFinishExtraction(Entry);
            }

            if ((ssInfo.ContentHash?.Length ?? 0) == 0)
            {
                return result;
            }

            // Maps the ZIP hash id to the library's numeric hash constant expected by
            // TElRSAPublicKeyCrypto. Unknown ids raise an error.
            if (ssInfo.HashAlgorithm == 0x8004)
            {
                hashAlg = 3;
            }
            else
            if (ssInfo.HashAlgorithm == 0x8003)
            {
                hashAlg = 2;
            }
            else
            if (ssInfo.HashAlgorithm == 0x800C)
            {
                hashAlg = 8;
            }
            else
            if (ssInfo.HashAlgorithm == 0x800D)
            {
                hashAlg = 9;
            }
            else
            if (ssInfo.HashAlgorithm == 0x800E)
            {
                hashAlg = 10;
            }
            else
            {
				throw new EElZipError(124944, "Invalid hash algorithm");
            }

            crypto = new TElRSAPublicKeyCrypto(hashAlg, FCryptoProviderManager, (TElCustomCryptoProvider)null);
            try
            {
                crypto.KeyMaterial = ssInfo.SigningCertificate.KeyMaterial;
                // With InputIsHash set, ContentHash is treated as a finished digest. The result is
                // true only when VerifyDetached returns 0.
                crypto.InputIsHash = true;
                result = crypto.VerifyDetached(ssInfo.ContentHash, 0, ssInfo.ContentHash?.Length ?? 0, ssInfo.SignatureData, 0,
                  ssInfo.SignatureData?.Length ?? 0) == 0;
            }
            finally
            {
                object crypto1 = crypto;
                SBUtils.__Global.FreeAndNil(ref crypto1);
                crypto = (TElRSAPublicKeyCrypto)crypto1;
            }

            return result;
        }

        public bool ValidateDirectorySignature()
        {
            bool result = false;
            // False when there is no directory signature or its hash is empty; otherwise signature
            // 0 of Directory is validated.
            if ((Directory.SignatureCount > 0) && ((Directory.get_Signatures(0).ContentHash?.Length ?? 0) > 0))
            {
                result = ValidateSignature(Directory, 0);
            }
            return result;
        }

        /// <summary>
        /// Verifies an entry or subtree by extracting it with output discarded and check mode on,
        /// so a CRC mismatch sets FArchiveCheckFailed instead of asking the user. Exceptions not
        /// claimed by DefaultExceptionHandler make the result false. The previous discard setting
        /// is put back afterwards.
        /// </summary>
        public bool CheckEntry(TElZipArchiveDirectoryEntry Entry)
        {
            bool result;
            FCheckingArchive = true;
            FArchiveCheckFailed = false;
            bool prevOutputDiscarding = FDiscardOutput;
            FDiscardOutput = true;
            try
            {
                this.Extract(Entry, "");
                result = !FArchiveCheckFailed;
            }
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID)) 
					throw;

				result = false;
			}
            FDiscardOutput = prevOutputDiscarding;
            FCheckingArchive = false;
            return result;
        }

        public bool CheckArchive()
        {
            // Checks the whole tree, starting from the root entry.
            bool result = CheckEntry(Directory);
            return result;
        }
            
        /// <summary>
        /// ZipCentralDirectoryFound sets this from the processor; the setter only stores the flag.
        /// </summary>
        public bool DirectoryCompressed
        {
			get => GetDirectoryCompressed();
			set => SetDirectoryCompressed(value);
		}

        public bool DirectoryEncrypted
        {
			get => GetDirectoryEncrypted();
			set => SetDirectoryEncrypted(value);
		}

        public TElZipArchiveDirectoryEntry Directory => GetDirectory();

		/// <summary>
		/// Offered by DoPasswordNeeded after the last successful password and before
		/// OnPasswordNeeded, and also handed directly to each decrypting unit.
		/// </summary>
		public string Password
        {
			get => FPassword;
			set => FPassword = value;
		}

		public string ArchiveComment
        {
			get => FArchiveComment;
			set => FArchiveComment = value;
		}

		/// <summary>
		/// Certificates found in the archive, searched when a signature has no signer attached.
		/// </summary>
		public TElCustomCertStorage SigningCertificates => FSigningCertificates;

        public TElCustomCertStorage EncryptingCertificates => FEncryptingCertificates;

        /// <summary>
        /// Takes effect for old-style encrypted entries only.
        /// </summary>
        public bool IgnorePasswordCheck
        {
			get => FIgnorePasswordCheck;
			set => FIgnorePasswordCheck = value;
		}

        public bool TryAltPasswordEncoding
        {
			get => FTryAltPasswordEncoding;
			set => FTryAltPasswordEncoding = value;
		}

        public bool RestoreAttributes
        {
			get => FRestoreAttributes;
			set => FRestoreAttributes = value;
		}

		/// <summary>
		/// Setting an empty name is ignored, and the previous converters stay in place.
		/// </summary>
		public string FilenamesCharset
		{
			get => FFilenamesCharset;
			set => SetFilenamesCharset(value);
		}

        public bool IgnoreArchiveErrors 
        {
			get => FIgnoreArchiveErrors;
			set => FIgnoreArchiveErrors = value;
		}

        public bool CaseSensitiveFilenames
		{
			get => FCaseSensitiveFilenames;
			set => FCaseSensitiveFilenames = value;
		}

		/// <summary>
		/// Lazily extracted and cached; see GetMimeType.
		/// </summary>
		public string MimeType => GetMimeType();

        public TSBZipFilenameOriginPreference FilenameOriginPreference
        {
			get => FFilenameOriginPreference;
			set => FFilenameOriginPreference = value;
		}

        /// <summary>
        /// Null selects the built-in disk adapter.
        /// </summary>
        public TElCustomFileSystemAdapter FileSystemAdapter
        {
			get => FFileSystemAdapter;
			set => SetFileSystemAdapter(value);
		}

        public TElCustomCryptoProviderManager CryptoProviderManager
        {
			get => FCryptoProviderManager;
			set => SetCryptoProviderManager(value);
		}

        // Events
        public event TSBZipExtractionStreamNeededEvent OnExtractionStreamNeeded
        {
            // Each event holds a multicast delegate. With several handlers, a ref parameter passes
            // through them in turn, so the last handler's value wins.
            add
            {
                FOnExtractionStreamNeeded = Delegate.Combine(FOnExtractionStreamNeeded, value) as TSBZipExtractionStreamNeededEvent;
            }
            remove
            {
                FOnExtractionStreamNeeded = Delegate.Remove(FOnExtractionStreamNeeded, value) as TSBZipExtractionStreamNeededEvent;
            }
        }

        public event TSBZipExtractionMakeDirectoryEvent OnExtractionMakeDirectory
        {
            add
            {
                FOnExtractionMakeDirectory = Delegate.Combine(FOnExtractionMakeDirectory, value) as TSBZipExtractionMakeDirectoryEvent;
            }
            remove
            {
                FOnExtractionMakeDirectory = Delegate.Remove(FOnExtractionMakeDirectory, value) as TSBZipExtractionMakeDirectoryEvent;
            }
        }

        public event TSBZipProgressEvent OnProgress
        {
            add
            {
                FOnProgress = Delegate.Combine(FOnProgress, value) as TSBZipProgressEvent;
            }
            remove
            {
                FOnProgress = Delegate.Remove(FOnProgress, value) as TSBZipProgressEvent;
            }
        }

        public event TSBZipExtractionStartEvent OnExtractionStart
        {
            add
            {
                FOnExtractionStart = Delegate.Combine(FOnExtractionStart, value) as TSBZipExtractionStartEvent;
            }
            remove
            {
                FOnExtractionStart = Delegate.Remove(FOnExtractionStart, value) as TSBZipExtractionStartEvent;
            }
        }

        public event TSBZipExtractionFinishedEvent OnExtractionFinished
        {
            add
            {
                FOnExtractionFinished = Delegate.Combine(FOnExtractionFinished, value) as TSBZipExtractionFinishedEvent;
            }
            remove
            {
                FOnExtractionFinished = Delegate.Remove(FOnExtractionFinished, value) as TSBZipExtractionFinishedEvent;
            }
        }

        public event TSBZipUserActionNeededEvent OnUserActionNeeded
        {
            add
            {
                FOnUserActionNeeded = Delegate.Combine(FOnUserActionNeeded, value) as TSBZipUserActionNeededEvent;
            }
            remove
            {
                FOnUserActionNeeded = Delegate.Remove(FOnUserActionNeeded, value) as TSBZipUserActionNeededEvent;
            }
        }

        public event TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            add
            {
                FOnPasswordNeeded = Delegate.Combine(FOnPasswordNeeded, value) as TSBZipPasswordNeededEvent;
            }
            remove
            {
                FOnPasswordNeeded = Delegate.Remove(FOnPasswordNeeded, value) as TSBZipPasswordNeededEvent;
            }
        }

        public event TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded
        {
            add
            {
                FOnPrivateKeyNeeded = Delegate.Combine(FOnPrivateKeyNeeded, value) as TSBZipPrivateKeyNeededEvent;
            }
            remove
            {
                FOnPrivateKeyNeeded = Delegate.Remove(FOnPrivateKeyNeeded, value) as TSBZipPrivateKeyNeededEvent;
            }
        }

        public event TSBZipArchiveErrorEvent OnArchiveError
        {
            add
            {
                FOnArchiveError = Delegate.Combine(FOnArchiveError, value) as TSBZipArchiveErrorEvent;
            }
            remove
            {
                FOnArchiveError = Delegate.Remove(FOnArchiveError, value) as TSBZipArchiveErrorEvent;
            }
        }

		public override TElBaseArchive.MetaClass GetMetaClass()
		{
			return TElZipReader.MetaClass.Instance;
		}

        public class MetaClass : TElBaseArchive.MetaClass
        {
			protected MetaClass() : base() {}

            /// <summary>
            /// Single shared instance, created by the static constructor.
            /// </summary>
            public static readonly TElZipReader.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElZipReader.MetaClass();
			}

            public override Type ActualType()
            {
                return typeof(TElZipReader);
            }

            public override Object @new(TSBComponentBase AOwner)
            {
                return new TElZipReader(AOwner);
            }

			public Object @new()
			{
				return new TElZipReader();
			}
        }

		/// <summary>
		/// Searches the subtree for the smallest LocalHeaderOffset among entries that have a
		/// central header, starting from CurVal. It stops early at 0, the lowest possible offset.
		/// For example, CurVal 500 with children at 300 and 120 returns 120.
		/// </summary>
		private UInt64 FindMinLocalHeaderOffset(TElZipArchiveDirectoryEntry Entry, UInt64 CurVal)
		{
			UInt64 result = default;
			if (Entry.EntriesCount > 0)
			{
				result = CurVal;
				int bound = Entry.EntriesCount - 1;
				int i = 0;
				if (i <= bound)
				{
					bound++;
					do
					{
						if (Entry[i].CentralHeaderLoaded && (result > Entry[i].LocalHeaderOffset))
						{
							result = Entry[i].LocalHeaderOffset;
						}

						if (result == 0)
						{
							return result;
						}

						if (Entry[i].IsDirectory)
						{
							result = FindMinLocalHeaderOffset(Entry[i], result);
						}

						if (result == 0)
						{
							return result;
						}

						i++;
					} while (i != bound);
				}
			}
			return result;
		}

    }
}
