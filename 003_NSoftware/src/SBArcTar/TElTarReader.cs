/*
 * Reads tar archives, optionally wrapped in gzip or bzip2, and extracts their entries to disk, to
 * caller streams or to byte arrays. Open gets an input stream, and InternalOpen either uses it
 * directly or first decompresses all of it into a MemoryStream. A TElTarProcessor then walks the
 * headers, and TarFileHeaderLoaded builds the Directory tree from them. The Extract overloads set
 * the output path, masks and progress totals, then InternalExtract walks the tree recursively: it
 * asks for an output stream per file and copies the data in 10240-byte blocks through one
 * processing unit. User events decide whether to decompress, extract, retry, skip or ignore, and
 * the user-action callback defaults to abort; Open must succeed before any extraction, and Close
 * releases the processor, owned streams and tree.
 */
using System;
using System.IO;
using SBTarSignature;
using SBTarUtils;
using SBUtils;
using SBArcBase;
using SBCustomFSAdapter;
using SBLists;
using SBTarEntities;
using SBConstants;
using SBStrUtils;
using SBTypes;
using SBArcBZip2;
using SBArcGZip;
using SBStreamUtils;
using SBChSConv;
using SBChSUtils;
using SBBaseClasses;
using SBDiskFSAdapter;
using SBError;

namespace SBArcTar
{
	#pragma warning disable CS0109

	[SBTypes.PopulateAsyncMethods(true)]
	public class TElTarReader : TElBaseArchive
	{
		/// <summary>
		/// Stream the archive is read from; for gzip and bzip2 it holds the compressed bytes and
		/// the tar data is read from FWorkStream instead.
		/// </summary>
		protected internal System.IO.Stream FInputStream;
		
		protected internal string FFileMask;
		
		protected internal string FDirectoryMask;
		
		protected internal SBTarEntities.TElTarProcessor FTarProcessor;
		
		/// <summary>
		/// Bytes of the current file entry handed to the processing unit so far; reset by
		/// InternalBeginExtraction and compared against Entry.FileSize to end the read loop.
		/// </summary>
		protected internal ulong FProcessed;
		
		/// <summary>
		/// Bytes of fully extracted files in the current Extract call; DoProgress adds FProcessed
		/// to it to report overall progress.
		/// </summary>
		protected internal ulong FOverallProcessed;
		
		/// <summary>
		/// Expected bytes for the current Extract call, precomputed with
		/// CalculateTotalExtractionSize and lowered whenever a file or directory is skipped, so
		/// overall progress can still reach the total.
		/// </summary>
		protected internal ulong FOverallTotal;
		
		/// <summary>
		/// True only when this class created FExtractionStream from a path; InternalExtract then
		/// closes and frees it after each file, while entry or handler streams are left open.
		/// </summary>
		protected internal bool FOwnExtractionStream;
		
		/// <summary>
		/// Flat list of entries kept beside the Directory tree through DoEntryAdded and
		/// DoEntryRemoved; cleared together with the tree on open, on a failed open and on close.
		/// </summary>
		protected internal SBLists.ArrayList FArchiveEntries;
		
		/// <summary>
		/// Answer given to archive errors when no OnArchiveError handler is attached; the
		/// constructor sets it to true.
		/// </summary>
		protected internal bool FIgnoreArchiveErrors;
		
		/// <summary>
		/// Set when the output for the current entry is declined by the user;
		/// InternalBeginExtraction and InternalExtract check it to leave the entry without reading
		/// data, and InternalExtract clears it at the start of each entry.
		/// </summary>
		protected internal bool FSkipCurrentEntry;
		
		/// <summary>
		/// Read buffer sized to 10240 bytes in InternalBeginExtraction, matching the block size
		/// InternalUpdateExtraction reads.
		/// </summary>
		protected internal byte[] FBuffer;
		
		/// <summary>
		/// Root folder for extraction to disk; each created file or folder path is checked to
		/// resolve inside it.
		/// </summary>
		protected internal string FExtractionPath;
		
		protected internal string FExtractionMask;
		
		/// <summary>
		/// True when an Extract overload got a non-empty output path; switches
		/// DoExtractionStreamNeeded and DoExtractionMakeDirectory to creating files and folders
		/// through the file system adapter.
		/// </summary>
		protected internal bool FExtractingToPath;
		
		protected internal System.IO.Stream FExtractionStream;
		
		protected internal bool FCaseSensitiveFilenames;
		
		/// <summary>
		/// When true, file data is read and processed but no output stream is requested and no
		/// folders are made.
		/// </summary>
		protected internal bool FDiscardOutput;
		
		/// <summary>
		/// When FCheckingArchive and this flag are both true, InternalExtract returns at once for
		/// every entry.
		/// </summary>
		protected internal bool FArchiveCheckFailed;
		
		protected internal bool FCheckingArchive;
		
		protected internal string FFilenamesCharset;
		
		/// <summary>
		/// The two converters translate file names between UTF-16 and FFilenamesCharset in opposite
		/// directions; SetFilenamesCharset configures both together.
		/// </summary>
		protected internal SBChSConv.TPlConverter FFilenameToArchiveConverter;
		
		protected internal SBChSConv.TPlConverter FFilenameFromArchiveConverter;
		
		protected internal TSBTarCompressMethod FCompressionMethod;
		
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		
		/// <summary>
		/// Adapter set by the caller; when null, CurrentFSAdapter uses FDefaultFSAdapter, the disk
		/// adapter built in the constructor.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		
		protected internal TSBTarProgressEvent FOnProgress;
		
		protected internal TSBTarExtractionStreamNeededEvent FOnExtractionStreamNeeded;
		
		protected internal TSBTarExtractionStartEvent FOnExtractionStart;
		
		protected internal TSBTarExtractionFinishedEvent FOnExtractionFinished;
		
		protected internal TSBTarExtractionMakeDirectoryEvent FOnExtractionMakeDirectory;
		
		protected internal TSBTarUserActionNeededEvent FOnUserActionNeeded;
		
		protected internal SBTarEntities.TSBTarArchiveErrorEvent FOnArchiveError;
		
		protected internal TSBTarUnCompressionTarFromGZipStartEvent FOnUnCompressionTarFromGZipStart;
		
		protected internal TSBTarUnCompressionTarFromGZipFinishedEvent FOnUnCompressionTarFromGZipFinished;
		
		protected internal TSBTarUnCompressionTarFromBZip2StartEvent FOnUnCompressionTarFromBZip2Start;
		
		protected internal TSBTarUnCompressionTarFromBZip2FinishedEvent FOnUnCompressionTarFromBZip2Finished;
		
		public class MetaClass : SBArcBase.TElBaseArchive.MetaClass
		{
			
			#pragma warning disable CS8618
			protected MetaClass(){}
			#pragma warning restore CS8618
			
			public static readonly TElTarReader.MetaClass Instance;
			
			static MetaClass()
			{
				MetaClass.Instance = new TElTarReader.MetaClass();
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElTarReader);
			}
			
			public override object @new(TSBComponentBase AOwner)
			{
				return new TElTarReader(AOwner);
			}
			
			public object @new()
			{
				return new TElTarReader();
			}
			
		}
		
		/// <summary>
		/// Default is to decompress; a handler may set DoUnCompress to false, and UnCompressGZip
		/// then leaves FWorkStream null and skips decompression.
		/// </summary>
		protected internal void DoUnCompressionTarFromGZipStart(ref bool DoUnCompress)
		{
			DoUnCompress = true;
			if (FOnUnCompressionTarFromGZipStart != null)
				FOnUnCompressionTarFromGZipStart(this, ref DoUnCompress);
		}
		
		protected internal void DoUnCompressionTarFromGZipFinished()
		{
			if (FOnUnCompressionTarFromGZipFinished != null)
				FOnUnCompressionTarFromGZipFinished(this);
		}
		
		/// <summary>
		/// Same contract as the gzip start hook: true unless a handler clears it, which makes
		/// UnCompressBZip2 leave FWorkStream null.
		/// </summary>
		protected internal void DoUnCompressionTarFromBZip2Start(ref bool DoUnCompress)
		{
			DoUnCompress = true;
			if (FOnUnCompressionTarFromBZip2Start != null)
				FOnUnCompressionTarFromBZip2Start(this, ref DoUnCompress);
		}
		
		protected internal void DoUnCompressionTarFromBZip2Finished()
		{
			if (FOnUnCompressionTarFromBZip2Finished != null)
				FOnUnCompressionTarFromBZip2Finished(this);
		}
		
		/// <summary>
		/// Forwards decompression progress to OnProgress with both overall values as 0, since no
		/// entry sizes are known before the archive is parsed. Cancel is reset only when a handler
		/// exists, so without one the decompressor's own value stands.
		/// </summary>
		protected internal void DoUnCompressProgress(object Sender, long Processed, long Total, ref bool Cancel)
		{
			if (FOnProgress != null)
			{
				Cancel = false;
				FOnProgress(this, Processed, Total, 0, 0, ref Cancel);
			}
		}
		
		/// <summary>
		/// Decompresses the whole gzip input into a new MemoryStream that becomes FWorkStream,
		/// giving the tar parser and SeekToEntryData a seekable stream with a known Length. The
		/// finished event fires from the finally block, so it is raised after failures too, but not
		/// when the start handler declined. On failure FWorkStream is set back to null before the
		/// exception propagates.
		/// </summary>
		protected internal void UnCompressGZip()
		{
			bool DoUnCompress = false;
			DoUnCompressionTarFromGZipStart(ref DoUnCompress);
			if (!DoUnCompress)
			{
				FWorkStream = null;
				return;
			}
			
			TElGZipReader GZipReader = new TElGZipReader(null);
			try
			{
				// The reader's progress is routed through DoUnCompressProgress to OnProgress.
				GZipReader.OnProgress += new TSBGZipProgressEvent(DoUnCompressProgress);
				try
				{
					GZipReader.Open(FInputStream);						
					FWorkStream = new System.IO.MemoryStream();
					GZipReader.Extract(FWorkStream);						
					GZipReader.Close();
				}
				catch(Exception)
				{
					FWorkStream = null;
					throw;
				}
			}
			finally
			{
				// The reader is freed before the finished event, so handlers of that event cannot
				// use it.
				object o = GZipReader;
				SBUtils.__Global.FreeAndNil(ref o);
				GZipReader = (TElGZipReader) o;
				
				DoUnCompressionTarFromGZipFinished();
			}
		}
		
		/// <summary>
		/// Same flow as UnCompressGZip with the bzip2 reader: full decompression into memory, a
		/// null FWorkStream on veto or failure, and the finished event on every path after the veto
		/// check.
		/// </summary>
		protected internal void UnCompressBZip2()
		{
			bool DoUnCompress = false;
			DoUnCompressionTarFromBZip2Start(ref DoUnCompress);
			if (!DoUnCompress)
			{
				FWorkStream = null;
				return;
			}					
			
			TElBZip2Reader BZip2Reader = new TElBZip2Reader(null);
			try
			{
				BZip2Reader.OnProgress += new TSBBzip2ProgressEvent(DoUnCompressProgress);
				try
				{
					BZip2Reader.Open(FInputStream);
					FWorkStream = new System.IO.MemoryStream();
					BZip2Reader.Extract(FWorkStream);
					BZip2Reader.Close();
				}
				catch(Exception)
				{
					FWorkStream = null;
					throw;
				}
			}
			finally
			{
				object o = BZip2Reader;
				SBUtils.__Global.FreeAndNil(ref o);
				BZip2Reader = (TElBZip2Reader) o;
				
				DoUnCompressionTarFromBZip2Finished();
			}
		}
		
		/// <summary>
		/// An empty name is ignored and the earlier charset stays in force. Otherwise the
		/// to-archive converter goes from unicode to Value and the from-archive converter back, so
		/// the two stay mirror images.
		/// </summary>
		protected internal void SetFilenamesCharset(string Value)
		{
			if (SBStrUtils.__Global.Length(Value) > 0)
			{
				FFilenamesCharset = Value;
				FFilenameToArchiveConverter.SrcCharsetName = "unicode";
				FFilenameToArchiveConverter.DstCharsetName = Value;
				FFilenameFromArchiveConverter.SrcCharsetName = Value;
				FFilenameFromArchiveConverter.DstCharsetName = "unicode";
			}
		}
		
		/// <summary>
		/// Encodes the name as UTF-16 because the to-archive converter takes unicode as its source,
		/// then converts it to bytes in the archive charset. An empty name yields an empty array
		/// without touching the converter.
		/// </summary>
		protected internal byte[] FilenameToBytes(string Filename)
		{
			if (SBStrUtils.__Global.Length(Filename) == 0)
				return SBUtils.__Global.EmptyArray();
			
			byte[] Buffer = System.Text.Encoding.Unicode.GetBytes(Filename);				
			byte[] FilenameConverted;						
			FFilenameToArchiveConverter.Convert(Buffer, out FilenameConverted, 0);
			byte[] FilenameConvertedBytes = SBUtils.__Global.BytesOfAnsiString(FilenameConverted);
			
			SBUtils.__Global.ReleaseString(ref FilenameConverted);
			SBUtils.__Global.ReleaseString(ref Buffer);

			return FilenameConvertedBytes;
		}
		
		/// <summary>
		/// Inverse of FilenameToBytes: the archive bytes are converted to unicode and decoded with
		/// Encoding.Unicode, which must match the converter's unicode destination. Empty input
		/// gives an empty string.
		/// </summary>
		protected internal string FilenameFromBytes(byte[] Filename)
		{
			byte[] Pad = null;			
			if (SBUtils.__Global.Length(Filename) == 0)
				return "";
			
			byte[] FilenameConverted;			
			FFilenameFromArchiveConverter.Convert(SBUtils.__Global.AnsiStringOfBytes(Filename), out FilenameConverted, 0);
			
			string FilenameStr = System.Text.Encoding.Unicode.GetString(SBUtils.__Global.BytesOfAnsiString(FilenameConverted), 0, SBUtils.__Global.Length(FilenameConverted));
			
			SBUtils.__Global.ReleaseString(ref FilenameConverted);
			SBUtils.__Global.ReleaseString(ref Pad);
			
			return FilenameStr;	
		}
		
		/// <summary>
		/// Order matters: the work stream must be ready before parsing, and the tree and entry list
		/// are cleared before the new processor starts raising header events that add entries.
		/// </summary>
		protected internal void InternalOpen()
		{
			// Uncompressed archives are parsed straight from the input stream, so FWorkStream and
			// FInputStream are the same object, which is why Close closes FWorkStream only for
			// compressed methods.
			if (FCompressionMethod == TSBTarCompressMethod.cmNone)
				FWorkStream = FInputStream;
			else if (FCompressionMethod == TSBTarCompressMethod.cmGZip)
				UnCompressGZip();
			else
				UnCompressBZip2();
				
			Directory.Clear();
			FArchiveEntries.Clear();
			FTarProcessor = new SBTarEntities.TElTarProcessor();
			FTarProcessor.OnTarFileHeaderLoaded += new SBTarEntities.TSBTarFileHeaderLoadedEvent(this.TarFileHeaderLoaded);
			FTarProcessor.OnArchiveError += new SBTarEntities.TSBTarArchiveErrorEvent(this.TarArchiveError);
			
			try
			{
				// The loop keeps feeding the processor until it reports Processed, and each header
				// found on the way reaches TarFileHeaderLoaded; FOpened is set only after this, so
				// a failed parse never leaves the reader marked open.
				FTarProcessor.Process(FWorkStream);
				while (!FTarProcessor.Processed)
					FTarProcessor.DataAvailable("", -1);
				FOpened = true;	
			}
			catch (Exception)
			{
				// On failure the processor is freed and any entries already added are dropped,
				// leaving no partial tree; Open(string) then also frees the input stream.
				object o = FTarProcessor;
				SBUtils.__Global.FreeAndNil(ref o);
				FTarProcessor = (SBTarEntities.TElTarProcessor) o;
				
				Directory.Clear();
				FArchiveEntries.Clear();
				throw;
			}	
		}
		
		protected internal void ClearProcessingUnits()
		{
			FProcessingUnits.Clear();
		}
		
		/// <summary>
		/// A non-empty FileName from the processor takes precedence over the header's name fields.
		/// Otherwise the name field is decoded through the archive charset and, for UStar headers,
		/// a non-empty prefix field is joined in front of it with PathConcatenate.
		/// </summary>
		protected internal void TarFileHeaderLoaded(object Sender, SBTarEntities.TElTarFileHeader Header, string FileName)
		{
			string HeaderFileName;
			if (SBStrUtils.__Global.StringIsEmpty(FileName))
			{
				HeaderFileName = FilenameFromBytes(SBTarUtils.__Global.TruncArray(Header.Base.Name));
				string UStarPrefix;
				if (Header.HasUStar)
					UStarPrefix = FilenameFromBytes(SBTarUtils.__Global.TruncArray(Header.UStar.Prefix));
				else
					UStarPrefix = "";
				
				if (!SBStrUtils.__Global.StringIsEmpty(UStarPrefix))
					HeaderFileName = SBStrUtils.__Global.PathConcatenate(UStarPrefix, HeaderFileName);
			}
			else
				HeaderFileName = FileName;

			// AddNewEntry places the entry in the Directory tree under HeaderFileName; a null
			// result is treated as fatal.
			TElTarArchiveDirectoryEntry Entry = Directory.AddNewEntry(HeaderFileName);
			if (Entry != null)
				Entry.LoadFromTarFileHeader(Header);
			else
				throw new SBTarUtils.EElTarFatalError("Internal error");
				
			// Marks the entry's data as living in FWorkStream after its header, which is how
			// SeekToEntryData tells archive entries from ones backed by their own InputStream.
			Entry.FAlreadyCompressed = true;
		}
		
		/// <summary>
		/// A handler, when present, decides whether parsing continues; otherwise the
		/// IgnoreArchiveErrors setting decides.
		/// </summary>
		protected internal void TarArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
		{
			if (FOnArchiveError != null)
				FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
			else
				TryContinue = FIgnoreArchiveErrors;
		}
		
		protected internal virtual void DoEntryAdded(TElTarArchiveDirectoryEntry Entry)
		{
			FArchiveEntries.Add(Entry);
		}
		
		protected internal virtual void DoEntryRemoved(TElTarArchiveDirectoryEntry Entry)
		{
			FArchiveEntries.Remove(Entry);
		}
		
		/// <summary>
		/// Positions the data source for the current entry. For archive entries the data starts
		/// right after the local header, e.g. a header at offset 1024 of size 512 puts the data at
		/// 1536, which must lie within [0, Length) of FWorkStream. Other entries must carry an
		/// InputStream, which is rewound to 0.
		/// </summary>
		protected internal void SeekToEntryData(TElTarArchiveDirectoryEntry Entry)
		{
			if (Entry.FAlreadyCompressed)
			{
				long NewPosition = Entry.LocalHeaderOffset + Entry.LocalHeaderSize;
				if (NewPosition < 0 || NewPosition >= FWorkStream.Length)
					throw new SBTarUtils.EElTarFatalError("Invalid file data position");
					
				long SeekPos = FWorkStream.Seek(NewPosition, System.IO.SeekOrigin.Begin);
				if (SeekPos != NewPosition)
					throw new SBTarUtils.EElTarFatalError("Invalid gzip header");
			}
			else
			{
				if (Entry.InputStream == null)
					throw new SBTarUtils.EElTarFatalError("Invalid file data");
					
				Entry.InputStream.Position = 0;
			}
		}
		
		/// <summary>
		/// Opens the output file through the current adapter, consulting OnUserActionNeeded on
		/// conflicts and failures. A null result with FSkipCurrentEntry set means the entry is
		/// skipped; a non-null stream is then marked as owned by DoExtractionStreamNeeded.
		/// </summary>
		protected internal System.IO.Stream CreateExtractionFile(TElTarArchiveDirectoryEntry Entry, string Path)
		{			
			int UserOption = 0;
			// For an existing file the default answer (no handler) is abort, which throws;
			// euoIgnore falls through and the file is recreated with famCreateAlways, overwriting
			// it.
			if (CurrentFSAdapter().FileExists(Path))
			{
				DoUserActionNeeded(TSBUserActionEventType.uaeWriteConflict, "File already exists", Entry, ref UserOption);
				if (UserOption == TSBExtractUserOption.euoAbort)
					throw new SBTarUtils.EElTarOperationCancelledError("File already exists");
				else if (UserOption == TSBExtractUserOption.euoSkip)
				{
					System.IO.Stream extractionStream = null;
					FSkipCurrentEntry = true;
					return extractionStream;
				}
				else if (UserOption != TSBExtractUserOption.euoIgnore)
					throw new SBTarUtils.EElTarFatalError("Invalid action requested");
			}
			System.IO.Stream ExtractionStream = null;
			bool ExtractionStreamOpened = false;
			// Retries opening while the user answers euoRetry. euoAbort ends the loop with a null
			// stream, which the check after the loop turns into a fatal error; skip and ignore
			// both skip the entry.
			while (ExtractionStream == null && !ExtractionStreamOpened)
			{
				try
				{					
					int res = CurrentFSAdapter().GetFileStream(Path, TSBFileAccessModes.famCreateAlways, TSBFileShareMode.ssmExclusive, ref ExtractionStream);
					if (res != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(res, Path);
				}
				catch (Exception E)
				{
					// Exceptions the shared default handler claims are rethrown without asking the
					// user.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
										
					DoUserActionNeeded(TSBUserActionEventType.uaeOpenError, "Cannot create file", Entry, ref UserOption);
					if (UserOption == TSBExtractUserOption.euoAbort)
						ExtractionStreamOpened = true;
					else if (UserOption == TSBExtractUserOption.euoSkip || UserOption == TSBExtractUserOption.euoIgnore)
					{		
						ExtractionStream = null;
						FSkipCurrentEntry = true;
						
						return ExtractionStream;
					}
					else if (UserOption != TSBExtractUserOption.euoRetry)
						throw new SBTarUtils.EElTarFatalError("Invalid action requested");
				}
			}
			
			if (ExtractionStream == null)
				throw new SBTarUtils.EElTarFatalError("Cannot create file");

			return ExtractionStream;
		}
		
		/// <summary>
		/// Builds one processing unit at index 0 that writes to FExtractionStream for this entry;
		/// InternalUpdateExtraction addresses it as index 0 and InternalBeginExtraction as Count -
		/// 1, which is the same slot.
		/// </summary>
		protected internal virtual void CreateExtractionProcessingUnits(TElTarArchiveDirectoryEntry Entry)
		{
			ClearProcessingUnits();
			
			// Add(null) creates the slot that the next line fills.
			FProcessingUnits.Add(null);
			FProcessingUnits[0] = new TElTarProcessingUnit();						
			
			(FProcessingUnits[0] as TElTarProcessingUnit).OutputStream = FExtractionStream;
			(FProcessingUnits[0] as TElTarProcessingUnit).ProcessingEntry = Entry;
			
			for (int i = 0; i <= FProcessingUnits.Count - 1; i++)		
				(FProcessingUnits[i] as TElTarProcessingUnit).InitializeProcessing();
		}
		
		/// <summary>
		/// Gets the output stream (unless discarding), positions the input at the entry's data and
		/// builds the processing unit. When the stream request marks the entry as skipped it
		/// returns before seeking, so the caller must check FSkipCurrentEntry.
		/// </summary>
		protected internal void InternalBeginExtraction(TElTarArchiveDirectoryEntry Entry, bool Discard)
		{
			if (!Discard)
			{
				DoExtractionStreamNeeded(Entry, ref FExtractionStream);
				if (FSkipCurrentEntry)
					return;
					
				if (FExtractionStream == null)
					throw new SBTarUtils.EElTarError("No output stream");
			}

			SeekToEntryData(Entry);			
			CreateExtractionProcessingUnits(Entry);			
			// In discard mode the unit gets a null output, so data is read and processed but not
			// written.
			if (Discard)
				(FProcessingUnits[FProcessingUnits.Count - 1] as TElTarProcessingUnit).OutputStream = null;
					
			FProcessed = 0;	
			
			SBUtils.__Global.SetLength(ref FBuffer, 10240);
			
		}
		
		/// <summary>
		/// Reads one block of at most 10240 bytes, capped by what remains of the entry: a
		/// 25000-byte file is read as 10240, 10240 and 4520. The block comes from FWorkStream for
		/// archive entries or from the entry's own InputStream otherwise, passes through the
		/// processing unit and is then reported to DoProgress.
		/// </summary>
		protected internal void InternalUpdateExtraction(TElTarArchiveDirectoryEntry Entry)
        {
            int readBytes;
            bool Cancel = false;
			
			readBytes = 10240;
			if (readBytes > (long) (Entry.FileSize - FProcessed))
				readBytes = (int) (Entry.FileSize - FProcessed);
				
            if (Entry.FAlreadyCompressed)
				readBytes = FWorkStream.Read(FBuffer, 0, readBytes);					
			else
				readBytes = Entry.FInputStream.Read(FBuffer, 0, readBytes);
			// A zero-byte read before FileSize is reached means the data ended early; raising here
			// keeps the caller's loop from repeating forever with no progress.
			if (readBytes == 0)
				throw new SBTarUtils.EElTarError("Unexpected end of file data");

            try
            {
                (FProcessingUnits[0] as TElTarProcessingUnit).ProcessBlock(FBuffer, 0, ref readBytes);
			}
			catch (Exception)
			{
				throw;
			}
			
            // readBytes is passed by ref to ProcessBlock, so the value counted here is the one the
            // unit leaves in it.
            FProcessed += (ulong) readBytes;
            DoProgress(FProcessed, Entry.FileSize, ref Cancel);

            // A handler that sets Cancel stops the whole extraction; InternalExtract rethrows this
            // exception type without asking the user.
            if (Cancel)
                throw new SBTarUtils.EElTarOperationCancelledError("Synchronous operation has been cancelled");
        }
        
        /// <summary>
        /// Lets each unit complete its output after the last block has been processed.
        /// </summary>
        protected internal virtual void InternalFinishExtraction(TElTarArchiveDirectoryEntry Entry)
        {
			for (int i = 0; i <= FProcessingUnits.Count - 1; i++)
				(FProcessingUnits[i] as TElTarProcessingUnit).FinalizeProcessing();
        }
		
		/// <summary>
		/// Recursive worker for all Extract overloads: directories are created (subject to masks)
		/// and then their children extracted, files are streamed block by block. AbortExtraction
		/// first holds the OnExtractionStart answer (true means extract) and is then reused as the
		/// retry flag, so the do-while repeats only after euoRetry.
		/// </summary>
		protected internal virtual void InternalExtract(TElTarArchiveDirectoryEntry Entry)
		{			
			int UserOption = 0;
			bool AbortExtraction = false;
						
			FSkipCurrentEntry = false;
			
			// Once a check run has failed, remaining entries are passed over.
			if (FCheckingArchive && FArchiveCheckFailed)
				return;
				
			if (Entry.IsDirectory)
			{
				// The root entry has an empty name, so it gets no start event or folder of its own
				// and goes straight to its children.
				if (SBUtils.__Global.Length(Entry.FileName) > 0)
				{
					do
					{
						try
						{
							DoExtractionStart(Entry, ref AbortExtraction);
							
							if (!AbortExtraction)
							{
								// Declining a directory drops the bytes of its whole subtree from
								// the overall total, and its children are not visited.
								FOverallTotal -= CalculateTotalExtractionSize(Entry);
								return;
							}

							// A directory is made when no masks are set, when it matches the
							// directory mask, or when anything below it matches; otherwise
							// InternalExtract returns without visiting its children.
							if ((SBUtils.__Global.Length(FDirectoryMask) == 0 && SBUtils.__Global.Length(FFileMask) == 0) 
								|| (SBUtils.__Global.Length(FDirectoryMask) > 0 && SBStrUtils.__Global.PathMatchesMask(Entry.Path, FDirectoryMask, FCaseSensitiveFilenames)) 
								|| SubentriesMatchingExtractionMask(Entry))
							{
								// A successful make sets AbortExtraction false so the loop ends
								// and the children are processed below.
								DoExtractionMakeDirectory(Entry);							
								DoExtractionFinished(Entry);
								AbortExtraction = false;
							}
							else
								return;
						}
						catch (SBTarUtils.EElTarOperationCancelledError)
						{
							throw;
						}
						catch (Exception E)
						{
							// A make failure, such as an existing folder, asks the user: euoRetry
							// repeats the attempt, euoIgnore goes on to the children, euoSkip
							// drops the subtree from the total and returns, and any other answer,
							// including the default abort, rethrows.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								throw;
								
							DoUserActionNeeded(TSBUserActionEventType.uaeExtractError, E.Message, Entry, ref UserOption);
							if (UserOption == TSBExtractUserOption.euoRetry)
								AbortExtraction = true;
							else if (UserOption == TSBExtractUserOption.euoIgnore)
								AbortExtraction = false;
							else if (UserOption == TSBExtractUserOption.euoSkip)
							{
								FOverallTotal -= CalculateTotalExtractionSize(Entry);
								return;
							}
							else
								throw;
						}
					}
					while (AbortExtraction);
				}
				

				// Children inherit their disk path from this entry when extracting to a path.
				// Subdirectories are always visited and decide for themselves; files are visited
				// only when no file mask is set or their path matches the directory mask joined
				// with the file mask.
				for (int i = 0; i <= Entry.EntriesCount - 1; i++)
				{
					if (FExtractingToPath) 
						Entry[i].ExtractionPath = SBStrUtils.__Global.PathConcatenate(Entry.ExtractionPath, Entry[i].FileName);
						
					if ((Entry[i].IsDirectory || SBUtils.__Global.Length(FFileMask) == 0) || (SBUtils.__Global.Length(FFileMask) > 0 && SBStrUtils.__Global.PathMatchesMask(Entry[i].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames)))
						InternalExtract(Entry[i]);			
				}
			}
			else
			{
				do
				{					
					try
					{		
						// Declining a file removes its size from the overall total so overall
						// progress can still reach the total.
						DoExtractionStart(Entry, ref AbortExtraction);
							
						if (!AbortExtraction)
						{
							FOverallTotal -= Entry.FileSize;
							break;
						}
					
						try
						{
							// FDiscardOutput decides whether an output stream is requested at all.
							InternalBeginExtraction(Entry, FDiscardOutput);
							
							// The output request was declined, so no data is read.
							if (FSkipCurrentEntry)
							{
								FOverallTotal -= Entry.FileSize;
								break;
							}
							
							// Reading stops once FileSize bytes have been counted. A read that
							// returns 0 bytes raises an error in InternalUpdateExtraction.
							while (FProcessed < Entry.FileSize)
								InternalUpdateExtraction(Entry);
								
							InternalFinishExtraction(Entry);
						}
						finally
						{
							// Runs even when reading fails, so a retry starts with no units and an
							// owned output file is closed and freed; entry and handler streams
							// stay open.
							ClearProcessingUnits();	
							if (FOwnExtractionStream && FExtractionStream != null)
							{
								FExtractionStream.Close();
								object o = FExtractionStream;
								SBUtils.__Global.FreeAndNil(ref o);
								FExtractionStream = (System.IO.Stream) o;
							}
						}
						// The overall count grows only after the finished event, by the full
						// FileSize of the file.
						DoExtractionFinished(Entry);
						FOverallProcessed += (ulong) Entry.FileSize;
						AbortExtraction = false;
					}
					catch (SBTarUtils.EElTarOperationCancelledError)
					{						
						// Cancellation and fatal tar errors propagate straight to the caller
						// without a user prompt.
						throw;
					}
					catch (SBTarUtils.EElTarFatalError)
					{	
						throw;
					}
					catch (Exception E)
					{
						// Other failures ask the user: euoRetry repeats the file, euoIgnore drops
						// its size and moves on, and every other answer, including euoSkip and the
						// default abort, rethrows.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
							
						DoUserActionNeeded(TSBUserActionEventType.uaeExtractError, E.Message, Entry, ref UserOption);
						if (UserOption == TSBExtractUserOption.euoRetry)
							AbortExtraction = true;
						else if (UserOption == TSBExtractUserOption.euoIgnore)
						{
							FOverallTotal -= Entry.FileSize;
							AbortExtraction = false;
						}
						else
							throw;
					}
				}
				while (AbortExtraction);
			}
		}
		
		/// <summary>
		/// Sums the bytes an extraction would write below Entry. Directories contribute only
		/// through their files, and each file counts when no mask is set or its path matches the
		/// directory mask joined with the file mask; e.g. a folder with files of 100 and 250 bytes
		/// where only the second matches gives 250.
		/// </summary>
		protected internal ulong CalculateTotalExtractionSize(TElTarArchiveDirectoryEntry Entry)
		{
			ulong Result;
			if (Entry.IsDirectory)
			{
				Result = 0;
				for (int i = 0; i <= Entry.EntriesCount - 1; i++)
					Result += CalculateTotalExtractionSize(Entry[i]);
			}
			else
			{
				if (SBUtils.__Global.Length(FFileMask) > 0 || SBUtils.__Global.Length(FDirectoryMask) > 0)
				{
					if (SBStrUtils.__Global.PathMatchesMask(Entry.Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames))
						Result = Entry.FileSize;
					else
						Result = 0;
				}
				else
					Result = Entry.FileSize;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Counts entries flagged by Process under Entry, itself included: a named directory counts
		/// 1 plus its children, the unnamed root counts only its children, and an entry with
		/// Process false contributes nothing, its subtree included.
		/// </summary>
		protected internal ulong CalculateEntries(TElTarArchiveDirectoryEntry Entry)
		{
			ulong Result;
			
			if (!Entry.Process)
			{
				Result = 0;
				return Result;
			}	
			
			if (Entry.IsDirectory)
			{
				if (SBUtils.__Global.Length(Entry.FileName) > 0)
					Result = 1;
				else
					Result = 0;

				for (int i = 0; i <= Entry.EntriesCount - 1; i++)
					Result += CalculateEntries(Entry[i]);
			}
			else
				Result = 1;
					
			return Result;		
		}
		
		/// <summary>
		/// Joins the extraction root with the entry's path inside the archive.
		/// </summary>
		protected internal string GetExtractionPathForEntry(TElTarArchiveDirectoryEntry Entry)
		{
			string Result = SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.Path);			

			return Result;
		}
		
		/// <summary>
		/// Resolves both paths with Path.GetFullPath so that segments such as .. are applied before
		/// comparing. The target must equal the root or start with the root plus a separator; e.g.
		/// root /out accepts /out/a.txt but rejects /out/../etc/a and /outside/a. The comparison is
		/// ordinal, hence case-sensitive.
		/// </summary>
		private void CheckPathInsideExtractionFolder(string FullName)
		{
			string BaseFull = System.IO.Path.GetFullPath(FExtractionPath).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
			string TargetFull = System.IO.Path.GetFullPath(FullName);
			if (!(string.Equals(TargetFull.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar), BaseFull, StringComparison.Ordinal)
				|| TargetFull.StartsWith(BaseFull + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal)
				|| TargetFull.StartsWith(BaseFull + System.IO.Path.AltDirectorySeparatorChar, StringComparison.Ordinal)))
				throw new SBTarUtils.EElTarError("Invalid file name");
		}
		
		/// <summary>
		/// Depth-first search that stops at the first match: a subdirectory matches through the
		/// directory mask or anything below it, a file through the directory mask joined with the
		/// file mask. A non-directory parent gives false.
		/// </summary>
		protected internal bool SubentriesMatchingExtractionMask(TElTarArchiveDirectoryEntry Parent)
		{
			bool Result;
			bool Matching = false;
			if (Parent.IsDirectory)
			{
				for (int i = 0; i <= Parent.EntriesCount - 1; i++)
				{
					if (Parent[i].IsDirectory)
					{
						Matching = Matching || SBStrUtils.__Global.PathMatchesMask(Parent[i].Path, FDirectoryMask, FCaseSensitiveFilenames);
						Matching = Matching || SubentriesMatchingExtractionMask(Parent[i]);
					}
					else
						Matching = Matching || SBStrUtils.__Global.PathMatchesMask(Parent[i].Path, SBStrUtils.__Global.PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames);

					if (Matching)
						return Matching;
				}
			}
			else
				Matching = false;
			
			Result = Matching;
			
			return Result;
		}
		
		/// <summary>
		/// InternalBeginExtraction passes FExtractionStream itself as Stream, so assigning either
		/// writes the same field, and the initial null clears the previous entry's stream. Sources
		/// are tried in order: the entry's own stream, the entry's ExtractionPath, a path under
		/// FExtractionPath, then OnExtractionStreamNeeded. Only the two path cases create a stream
		/// the reader owns; if none applies, Stream stays null and InternalBeginExtraction reports
		/// no output stream.
		/// </summary>
		protected internal void DoExtractionStreamNeeded(TElTarArchiveDirectoryEntry Entry, ref System.IO.Stream Stream)
		{
			Stream = null;
			if (FDiscardOutput)
				return;
				
			if (Entry.ExtractionStream != null)
			{
				FOwnExtractionStream = false;
				Stream = Entry.ExtractionStream;
			}
			else if (SBUtils.__Global.Length(Entry.ExtractionPath) > 0)
			{
				// The path check runs only when extracting to a folder; an ExtractionPath set
				// otherwise is opened as given.
				if (FExtractingToPath)
					CheckPathInsideExtractionFolder(Entry.ExtractionPath);
				FExtractionStream = CreateExtractionFile(Entry, Entry.ExtractionPath);
				if (FSkipCurrentEntry)
					return;
					
				FOwnExtractionStream = true;
			}
			
			else if (FExtractingToPath)
			{
				string EntryPath = GetExtractionPathForEntry(Entry);
				CheckPathInsideExtractionFolder(EntryPath);
				FExtractionStream = CreateExtractionFile(Entry, EntryPath);
				if (FSkipCurrentEntry)
					return;

				FOwnExtractionStream = true;
			}
			else if (FOnExtractionStreamNeeded != null)
			{
				FOwnExtractionStream = false;
				FOnExtractionStreamNeeded(this, Entry, ref Stream);
				// The handler's stream is stored on the entry, so a retry of the same entry takes
				// the first branch and reuses it.
				Entry.ExtractionStream = Stream;
			}
		}
		
		/// <summary>
		/// Folders are created only when extracting to a path, after the path check; an existing
		/// folder raises an exception that InternalExtract turns into a user prompt. Without a path
		/// the OnExtractionMakeDirectory handler, if any, does the work.
		/// </summary>
		protected internal void DoExtractionMakeDirectory(TElTarArchiveDirectoryEntry Entry)
		{
			if (FDiscardOutput)
				return;
				
			if (FExtractingToPath)
			{				
				string Path = Entry.ExtractionPath;
				CheckPathInsideExtractionFolder(Path);
				if (CurrentFSAdapter().DirectoryExists(Path))
					throw new System.Exception("Directory already exists");
					
				CurrentFSAdapter().DirectoryMake(Path);
			}
			else if (FOnExtractionMakeDirectory != null)
				FOnExtractionMakeDirectory(this, Entry);
		}
		
		/// <summary>
		/// The third value is overall progress: with files of 1000 and 3000 bytes, reaching 500
		/// bytes of the second reports 1500 of 4000.
		/// </summary>
		protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)						
				FOnProgress(this, (long) Processed, (long) Total, (long) (FOverallProcessed + Processed), (long) FOverallTotal, ref Cancel);
		}
		
		protected internal void DoExtractionStart(TElTarArchiveDirectoryEntry Entry, ref bool DoExtract)
		{
			DoExtract = true;
			if (FOnExtractionStart != null)
				FOnExtractionStart(this, Entry, ref DoExtract);
		}

		protected internal void DoExtractionFinished(TElTarArchiveDirectoryEntry Entry)
		{
			if (FOnExtractionFinished != null)
				FOnExtractionFinished(this, Entry);
		}
		
		/// <summary>
		/// Without a handler the answer is euoAbort, which makes the callers throw or stop.
		/// </summary>
		protected internal void DoUserActionNeeded(int ForEvent, string Description, object Param, ref int UserAction)
		{
			UserAction = TSBExtractUserOption.euoAbort;
			if (FOnUserActionNeeded != null)
				FOnUserActionNeeded(this, ForEvent, Description, Param, ref UserAction);
		}
		
		/// <summary>
		/// The caller's adapter wins when set; otherwise the disk adapter made in the constructor
		/// is used.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter Result;
			if (FFileSystemAdapter == null)
				Result = FDefaultFSAdapter;
			else
				Result = FFileSystemAdapter;
				
			return Result;
		}
		
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		/// <summary>
		/// FDirectory is created in the constructor as a TElTarArchiveDirectoryEntry, so the cast
		/// succeeds until Destroy frees it.
		/// </summary>
		protected internal TElTarArchiveDirectoryEntry GetDirectory()
		{
			TElTarArchiveDirectoryEntry Result = FDirectory as TElTarArchiveDirectoryEntry;
			return Result;
		}
		
		/// <summary>
		/// Builds the unnamed root directory entry, the default disk adapter and both name
		/// converters; setting FilenamesCharset through the property configures both converters at
		/// once.
		/// </summary>
		public TElTarReader(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			FFileSystemAdapter = null;
			FInputStream = null;
			FWorkStream = null;
			FOwnStream = false;
			FOpened = false;
			FIsReadOnly = false;
			FOnProgress = null;
			
			FProcessingUnits = new SBLists.TSBDisposableObjectList();
			
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			
			FDirectory = new TElTarArchiveDirectoryEntry(this);
			FDirectory.FileName = "";
			FDirectory.IsDirectory = true;
			
			FIgnoreArchiveErrors = true;
			
			FFileMask = "";
			FDirectoryMask = "";
			FExtractionPath = "";
			FExtractingToPath = false;

			FExtractionStream = null;
			FOnExtractionStreamNeeded = null;
			FOnExtractionStart = null;
			FOnExtractionFinished = null;
			FOnUserActionNeeded = null;
			FCaseSensitiveFilenames = false;
			FDiscardOutput = false;
			
			FCheckingArchive = false;
			FArchiveCheckFailed = false;
			
			FArchiveEntries = new SBLists.ArrayList();
			
			FFilenameToArchiveConverter = new SBChSConv.TPlConverter();
			FFilenameFromArchiveConverter = new SBChSConv.TPlConverter();
			FilenamesCharset = "Windows-1251";
			
			FCompressionMethod = TSBTarCompressMethod.cmNone;
		}
		
		public TElTarReader()
			: this(null)
		{
		}
		
		/// <summary>
		/// Closes an open archive first, then frees the helpers. The adapter assigned through
		/// FileSystemAdapter is freed here as well, so the reader owns it after assignment.
		/// </summary>
		public override void Destroy()
		{
			if (Opened)
				Close();
				
			object o = FProcessingUnits;
			SBUtils.__Global.FreeAndNil(ref o);
			FProcessingUnits = (SBLists.TSBDisposableObjectList) o;
			
			o = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref o);
			FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter) o;
			
			o = FFilenameToArchiveConverter;
			SBUtils.__Global.FreeAndNil(ref o);
			FFilenameToArchiveConverter = (SBChSConv.TPlConverter) o;
			
			o = FFilenameFromArchiveConverter;
			SBUtils.__Global.FreeAndNil(ref o);
			FFilenameFromArchiveConverter = (SBChSConv.TPlConverter) o;
			
			o = FDirectory;
			SBUtils.__Global.FreeAndNil(ref o);
			FDirectory = (SBArcBase.TElArchiveDirectoryEntry) o;
			
			o = FArchiveEntries;
			SBUtils.__Global.FreeAndNil(ref o);
			FArchiveEntries = (SBLists.ArrayList) o;
			
			SBUtils.__Global.ReleaseString(ref FFileMask);
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			SBUtils.__Global.ReleaseString(ref FDirectoryMask);
			SBUtils.__Global.ReleaseString(ref FExtractionPath);
			SBUtils.__Global.ReleaseString(ref FExtractionMask);
			SBUtils.__Global.ReleaseString(ref FFilenamesCharset);
			
			o = FFileSystemAdapter;
			SBUtils.__Global.FreeAndNil(ref o);
			FFileSystemAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter) o;
			
			FExtractionStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Read-only opens deny other writers; otherwise the file is opened read/write and
		/// exclusive. The reader owns this stream, and if parsing fails it closes and frees it
		/// before rethrowing.
		/// </summary>
		public override void Open(string FileName, bool ReadOnly)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				SBArcBase.__Global.TickCounter();
			int Res;
			
			if (ReadOnly)
			{
				Res = CurrentFSAdapter().GetFileStream(FileName, TSBFileAccessModes.famRead, TSBFileShareMode.ssmDenyWrite, ref FInputStream);
				if (Res != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Res, FileName);
			}
			else
			{
				Res = CurrentFSAdapter().GetFileStream(FileName, TSBFileAccessModes.famRead | TSBFileAccessModes.famWrite, TSBFileShareMode.ssmExclusive, ref FInputStream);		
				if (Res != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Res, FileName);
			}
			FIsReadOnly = ReadOnly;
			
			FOwnStream = true;
			do 
			{
				try
				{
					InternalOpen();					
				}
				catch (Exception)
				{
					FInputStream.Close();
					object o = FInputStream;
					SBUtils.__Global.FreeAndNil(ref o);
					FInputStream = (System.IO.Stream) o;
					
					throw;					
				}
			}
			while (false);
		}
		
		/// <summary>
		/// The caller keeps ownership of Stream: FOwnStream is false, so Close leaves it open, and
		/// unlike the file overload a parse failure does not close it.
		/// </summary>
		public override void Open(System.IO.Stream Stream)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				SBArcBase.__Global.TickCounter();
				
			FInputStream = Stream;
			FIsReadOnly = false;
			FOwnStream = false;
			InternalOpen();
		}
		
		/// <summary>
		/// Calling Close on a reader that is not open does nothing. The work stream is closed only
		/// for compressed archives, because otherwise it is the input stream itself and is governed
		/// by the FOwnStream check.
		/// </summary>
		public override void Close()
		{
			if (!FOpened)
				return;
			
			object o = FTarProcessor;
			SBUtils.__Global.FreeAndNil(ref o);
			FTarProcessor = (SBTarEntities.TElTarProcessor) o;
				
			if (FOwnStream)
			{				
				if (FInputStream != null) 
					FInputStream.Close();
					
				FInputStream = null;
				FOwnStream = false;
			}
			
			if (FCompressionMethod != TSBTarCompressMethod.cmNone)
			{
				if (FWorkStream != null)
					FWorkStream.Close();
					
				FWorkStream = null;				
			}
				
			FOpened = false;
			Directory.Clear();
			FArchiveEntries.Clear();
			CurrentFSAdapter().CloseAllFiles();
		}		
		
		/// <summary>
		/// Extracts one entry and, for directories, everything under it. With an output path the
		/// entry lands at OutputPath joined with its FileName and children follow from it; without
		/// one, streams come from the entry or from OnExtractionStreamNeeded.
		/// </summary>
		public void Extract(TElTarArchiveDirectoryEntry Entry, string OutputPath = "")
		{			
			if (SBUtils.__Global.Length(OutputPath) > 0)
			{
				FExtractingToPath = true;
				FExtractionPath = OutputPath;
				Entry.ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, Entry.FileName);
			}
			else
				FExtractingToPath = false;
			FOverallProcessed = 0;
			FOverallTotal = CalculateTotalExtractionSize(Entry);
			InternalExtract(Entry);
		}

		/// <summary>
		/// The overall total is summed over all entries before any extraction starts, so progress
		/// is reported against the combined size; each entry gets its own path under OutputPath.
		/// </summary>
		public void Extract(SBLists.ArrayList Entries, string OutputPath = "")
		{
			if (SBUtils.__Global.Length(OutputPath) > 0)
			{
				FExtractingToPath = true;
				FExtractionPath = OutputPath;
			}
			else
				FExtractingToPath = false;
			FOverallProcessed = 0;
			FOverallTotal = 0;
			for (int i = 0; i <= Entries.Count - 1; i++)
				FOverallTotal += CalculateTotalExtractionSize((TElTarArchiveDirectoryEntry) Entries[i]);
				
			for (int i = 0; i <= Entries.Count - 1; i++)
			{	
				if (FExtractingToPath)
					((TElTarArchiveDirectoryEntry) Entries[i]).ExtractionPath = SBStrUtils.__Global.PathConcatenate(FExtractionPath, ((TElTarArchiveDirectoryEntry) Entries[i]).FileName);
					
				InternalExtract((TElTarArchiveDirectoryEntry) Entries[i]);
			}
		}
		
		/// <summary>
		/// Splits Mask into a file-name part and a path part that filter the whole tree, starting
		/// from the root. The masks are cleared in the finally block so later Extract calls run
		/// unfiltered even after a failure.
		/// </summary>
		public void Extract(string Mask, string OutputPath = "")
		{
			if (SBUtils.__Global.Length(OutputPath) > 0)
			{
				FExtractingToPath = true;
				FExtractionPath = OutputPath;
				// The root's ExtractionPath is the output folder itself, since the unnamed root
				// adds no segment.
				Directory.ExtractionPath = FExtractionPath;
			}
			else
				FExtractingToPath = false;

			FFileMask = SBStrUtils.__Global.SBExtractFileName(Mask);
			FDirectoryMask = SBStrUtils.__Global.SBExtractFilePath(Mask);
			
			FOverallProcessed = 0;
			FOverallTotal = CalculateTotalExtractionSize(Directory);
			try
			{
				InternalExtract(Directory);
			}
			finally
			{
				FFileMask = "";
				FDirectoryMask = "";
			}
		}
				
		/// <summary>
		/// Extracts one file into memory: a temporary MemoryStream is attached as the entry's
		/// ExtractionStream so DoExtractionStreamNeeded picks it without taking ownership. It is
		/// read back into the result, then detached and freed in finally; a directory raises an
		/// error.
		/// </summary>
		public byte[] ExtractContents(TElTarArchiveDirectoryEntry Entry)
		{			
			if (Entry.IsDirectory)
				throw new SBTarUtils.EElTarError("Invalid parameter");
				
			FExtractingToPath = false;
			FOverallProcessed = 0;
			FOverallTotal = CalculateTotalExtractionSize(Entry);
			
			System.IO.MemoryStream S = new System.IO.MemoryStream();
			Entry.ExtractionStream = S;
			byte[] Result = null;
			try
			{
				InternalExtract(Entry);					
				// Rewinds before reading, since extraction left the position at the end.
				S.Position = 0;
				SBUtils.__Global.SetLength(ref Result, (int) S.Length);
				S.Read(Result, 0, SBUtils.__Global.Length(Result));
			}
			finally
            {
                Entry.ExtractionStream = null;
                object o = S;
                SBUtils.__Global.FreeAndNil(ref o);
                S = (System.IO.MemoryStream) o;
            }

			return Result;
		}
		
		public TElTarArchiveDirectoryEntry Directory { get { return GetDirectory(); } }  
		
		public bool IgnoreArchiveErrors { get { return FIgnoreArchiveErrors; } set { FIgnoreArchiveErrors = value; } }  
		
		public bool CaseSensitiveFilenames { get { return FCaseSensitiveFilenames; } set { FCaseSensitiveFilenames = value; } }  
		
		public string FilenamesCharset { get { return FFilenamesCharset; } set { SetFilenamesCharset(value); } }  
		
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter { get { return FFileSystemAdapter; } set { SetFileSystemAdapter(value); } }  
		
		public TSBTarCompressMethod CompressionMethod { get { return FCompressionMethod; } set { FCompressionMethod = value; } }  
		
		/// <summary>
		/// Each event accessor chains handlers with Delegate.Combine and Delegate.Remove; for
		/// events with ref parameters every handler sees the value left by the previous one and the
		/// last handler's value is the one used.
		/// </summary>
		public event TSBTarExtractionStreamNeededEvent OnExtractionStreamNeeded
		{
			add	
			{
				FOnExtractionStreamNeeded = (TSBTarExtractionStreamNeededEvent) System.Delegate.Combine(FOnExtractionStreamNeeded, value);
			}
			remove
			{
				FOnExtractionStreamNeeded = (TSBTarExtractionStreamNeededEvent) System.Delegate.Remove(FOnExtractionStreamNeeded, value);
			}
		}
		
		public event TSBTarExtractionMakeDirectoryEvent OnExtractionMakeDirectory
		{
			add	
			{
				FOnExtractionMakeDirectory = (TSBTarExtractionMakeDirectoryEvent) System.Delegate.Combine(FOnExtractionMakeDirectory, value);
			}
			remove
			{
				FOnExtractionMakeDirectory = (TSBTarExtractionMakeDirectoryEvent) System.Delegate.Remove(FOnExtractionMakeDirectory, value);
			}
		}

		public event TSBTarProgressEvent OnProgress
		{
			add	
			{
				FOnProgress = (TSBTarProgressEvent) System.Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (TSBTarProgressEvent) System.Delegate.Remove(FOnProgress, value);
			}
		}
		
		/// <summary>
		/// OnExtractionStart handlers set their ref flag to false to skip an entry; the reader then
		/// subtracts its size from the overall total.
		/// </summary>
		public event TSBTarExtractionStartEvent OnExtractionStart
		{
			add	
			{
				FOnExtractionStart = (TSBTarExtractionStartEvent) System.Delegate.Combine(FOnExtractionStart, value);
			}
			remove
			{
				FOnExtractionStart = (TSBTarExtractionStartEvent) System.Delegate.Remove(FOnExtractionStart, value);
			}
		}
		
		public event TSBTarExtractionFinishedEvent OnExtractionFinished
		{
			add	
			{
				FOnExtractionFinished = (TSBTarExtractionFinishedEvent) System.Delegate.Combine(FOnExtractionFinished, value);
			}
			remove
			{
				FOnExtractionFinished = (TSBTarExtractionFinishedEvent) System.Delegate.Remove(FOnExtractionFinished, value);
			}
		}
		
		/// <summary>
		/// OnUserActionNeeded answers conflicts and errors with an euo option; with no handler the
		/// reader assumes euoAbort.
		/// </summary>
		public event TSBTarUserActionNeededEvent OnUserActionNeeded
		{
			add	
			{
				FOnUserActionNeeded = (TSBTarUserActionNeededEvent) System.Delegate.Combine(FOnUserActionNeeded, value);
			}
			remove
			{
				FOnUserActionNeeded = (TSBTarUserActionNeededEvent) System.Delegate.Remove(FOnUserActionNeeded, value);
			}
		}
		
		/// <summary>
		/// OnArchiveError decides through TryContinue whether parsing goes on; without a handler
		/// IgnoreArchiveErrors is used.
		/// </summary>
		public event SBTarEntities.TSBTarArchiveErrorEvent OnArchiveError
		{
			add	
			{
				FOnArchiveError = (SBTarEntities.TSBTarArchiveErrorEvent) System.Delegate.Combine(FOnArchiveError, value);
			}
			remove
			{
				FOnArchiveError = (SBTarEntities.TSBTarArchiveErrorEvent) System.Delegate.Remove(FOnArchiveError, value);
			}
		}
		
		/// <summary>
		/// Setting the ref flag to false in this handler skips gzip decompression and leaves no
		/// work stream.
		/// </summary>
		public event TSBTarUnCompressionTarFromGZipStartEvent OnUnCompressionTarFromGZipStart
		{
			add	
			{
				FOnUnCompressionTarFromGZipStart = (TSBTarUnCompressionTarFromGZipStartEvent) System.Delegate.Combine(FOnUnCompressionTarFromGZipStart, value);
			}
			remove
			{
				FOnUnCompressionTarFromGZipStart = (TSBTarUnCompressionTarFromGZipStartEvent) System.Delegate.Remove(FOnUnCompressionTarFromGZipStart, value);
			}
		}
		
		public event TSBTarUnCompressionTarFromGZipFinishedEvent OnUnCompressionTarFromGZipFinished
		{
			add	
			{
				FOnUnCompressionTarFromGZipFinished = (TSBTarUnCompressionTarFromGZipFinishedEvent) System.Delegate.Combine(FOnUnCompressionTarFromGZipFinished, value);
			}
			remove
			{
				FOnUnCompressionTarFromGZipFinished = (TSBTarUnCompressionTarFromGZipFinishedEvent) System.Delegate.Remove(FOnUnCompressionTarFromGZipFinished, value);
			}
		}
		
		
		public event TSBTarUnCompressionTarFromBZip2StartEvent OnUnCompressionTarFromBZip2Start
		{
			add	
			{
				FOnUnCompressionTarFromBZip2Start = (TSBTarUnCompressionTarFromBZip2StartEvent) System.Delegate.Combine(FOnUnCompressionTarFromBZip2Start, value);
			}
			remove
			{
				FOnUnCompressionTarFromBZip2Start = (TSBTarUnCompressionTarFromBZip2StartEvent) System.Delegate.Remove(FOnUnCompressionTarFromBZip2Start, value);
			}
		}
		
		public event TSBTarUnCompressionTarFromBZip2FinishedEvent OnUnCompressionTarFromBZip2Finished
		{
			add	
			{
				FOnUnCompressionTarFromBZip2Finished = (TSBTarUnCompressionTarFromBZip2FinishedEvent) System.Delegate.Combine(FOnUnCompressionTarFromBZip2Finished, value);
			}
			remove
			{
				FOnUnCompressionTarFromBZip2Finished = (TSBTarUnCompressionTarFromBZip2FinishedEvent) System.Delegate.Remove(FOnUnCompressionTarFromBZip2Finished, value);
			}
		}
		
		/// <summary>
		/// Returns the shared class reference for this type.
		/// </summary>
		public override SBArcBase.TElBaseArchive.MetaClass GetMetaClass()
		{
			return TElTarReader.MetaClass.Instance;
		}
	}
}
