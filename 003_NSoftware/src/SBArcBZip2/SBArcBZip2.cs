/*
 * Reads and writes a single bzip2 stream held in a work stream, moving data through a 64 KiB
 * buffer and one processing unit per run. Extraction rewinds the work stream and asks for an
 * output stream. That stream comes from a preset stream, a file path or the
 * OnExtractionStreamNeeded handler. Chunks then go through a decompressing unit until the
 * compressed length is used up. Compression takes input buffered by Add or supplied by
 * OnCompressionStreamNeeded and writes it through a compressing unit to a destination or back over
 * the opened archive. Both directions share the same progress and user-action events, error
 * handling and stream-ownership flags.
 */
using System;
using SBUtils;
using SBArcCommon;
using SBArcBase;
using SBSRA;
using SBConstants;
using SBCustomFSAdapter;
using SBLists;
using SBDiskFSAdapter;
using SBBaseClasses;
using SBBitConverter;
using SBStreams;
using SBStrUtils;
using SBArcBZip2;

namespace SBArcBZip2
{
	#pragma warning disable 1591

	/// <summary>
	/// Holds one opened bzip2 stream and extracts it, with retry and overwrite choices routed
	/// through OnUserActionNeeded.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElBZip2Reader : TElBaseArchive
	{
		protected internal bool FNewArchive;
		/// <summary>
		/// Length of the whole work stream, taken at Open; after compression it holds the number of
		/// compressed bytes written.
		/// </summary>
		protected internal long FCompressedSize;
		/// <summary>
		/// Shared 64 KiB transfer buffer, sized when extraction or compression begins.
		/// </summary>
		protected internal byte[] FBuffer;
		/// <summary>
		/// Input bytes consumed so far in the current run; the extract and compress loops stop when
		/// it reaches the total size.
		/// </summary>
		protected internal ulong FProcessed;
		protected internal bool FDiscardOutput;
		protected internal bool FIgnoreArchiveErrors;
		/// <summary>
		/// True only when the extraction stream was created from FExtractionPath; InternalExtract
		/// then closes and frees it afterwards.
		/// </summary>
		protected internal bool FOwnExtractionStream;
		protected internal string FExtractionPath;
		protected internal System.IO.Stream FExtractionStream;
		protected internal bool FEndExtract;
		protected internal bool FArchiveCheckFailed;
		protected internal bool FCheckingArchive;
		protected internal uint FVerbosity;
		protected internal bool FSmall;
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal TSBBzip2ProgressEvent FOnProgress;
		protected internal TSBBZip2ExtractionStreamNeededEvent FOnExtractionStreamNeeded;
		protected internal TSBBzip2UserActionNeededEvent FOnUserActionNeeded;
		protected internal TSBBZip2ArchiveErrorEvent FOnArchiveError;

		/// <summary>
		/// With a handler attached, the handler alone decides TryContinue; otherwise it follows
		/// IgnoreArchiveErrors, which the constructor sets to true.
		/// </summary>
		protected internal void Bzip2ArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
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

		protected internal void ClearProcessingUnits()
		{
			FProcessingUnits.Clear();
		}

		/// <summary>
		/// Builds a single decompressing unit wired to the current extraction stream, Verbosity and
		/// Small, then initializes it; the output stream must already be chosen.
		/// </summary>
		protected internal void CreateExtractionProcessingUnits()
		{
			ClearProcessingUnits();
			FProcessingUnits.Add(null);
			FProcessingUnits[0] = new TElBZip2DecompressingUnit();
			(FProcessingUnits[0] as TElBZip2DecompressingUnit).OutputStream = FExtractionStream;
			(FProcessingUnits[0] as TElBZip2DecompressingUnit).Verbosity = FVerbosity;
			(FProcessingUnits[0] as TElBZip2DecompressingUnit).Small = FSmall;
			int i;
			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
				(FProcessingUnits[i] as TElBZip2DecompressingUnit).InitializeProcessing();
		}

		protected internal void InternalBeginExtraction(bool Discard)
		{
			if (!Discard)
			{
				DoExtractionStreamNeeded(ref FExtractionStream);
				
				if (FEndExtract)
					return;

				// A null stream here means there was no path and no preset stream, and the handler
				// supplied none.
				if (FExtractionStream == null)
				{
					throw new EElBZip2Error("No output stream");
				}
			}

			// Rewinding here makes every attempt, including a user-requested retry, decode from
			// the first byte of the archive.
			FWorkStream.Position = 0;
			CreateExtractionProcessingUnits();
			// In discard mode the unit has no output stream, so data is decoded but written
			// nowhere.
			if (Discard)
			{
				(FProcessingUnits[FProcessingUnits.Count - 1] as TElBZip2DecompressingUnit).OutputStream = null;
			}
			FProcessed = 0;
			SBUtils.__Global.SetLength(ref FBuffer, 0x010000);
		}

		protected internal void InternalUpdateExtraction()
		{
			int ReadBytes;
			bool Cancel = false;
			// Reads at most 64 KiB, capped by what remains; for a 150000-byte archive the chunks
			// are 65536, 65536 and 18928.
			ReadBytes = 0x010000;
			if (ReadBytes > FCompressedSize - (long)FProcessed)
				ReadBytes = (int)(FCompressedSize - (long)FProcessed);
			ReadBytes = FWorkStream.Read(FBuffer, 0, ReadBytes);
			try
			{
				(FProcessingUnits[0] as TElBZip2DecompressingUnit).ProcessBlock(FBuffer, 0, ref ReadBytes);
			}
			catch (Exception)
			{
				throw;
			}
			// ProcessBlock takes ReadBytes by reference, so FProcessed advances by whatever count
			// it leaves there; progress is reported after each chunk.
			FProcessed += (ulong)ReadBytes;
			DoProgress(FProcessed, (ulong)FCompressedSize, ref Cancel);
			// A progress handler that sets Cancel stops the run with an exception that
			// InternalExtract passes straight through.
			if (Cancel)
			{
				throw new EElBZip2OperationCancelledError("Synchronous operation has been cancelled");
			}
		}

		protected internal void InternalFinishExtraction()
		{
			int i;
			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
				(FProcessingUnits[i] as TElBZip2DecompressingUnit).FinalizeProcessing();
		}

		/// <summary>
		/// Drives a whole extraction and may repeat it from the start when the user asks.
		/// </summary>
		protected internal void InternalExtract()
		{
			int UserChoice = 0;
			FEndExtract = false;
			if (FCheckingArchive && FArchiveCheckFailed)
			{
				return;
			}
			bool RepeatFlag = false;
			do
			{
				try
				{
					RepeatFlag = true;
					try
					{
						InternalBeginExtraction(FDiscardOutput);
						
						// FEndExtract is set when the user chose to skip rather than overwrite;
						// the break leaves the loop and the finally block still runs.
						if (FEndExtract)
							break;

						while (FProcessed < (ulong)FCompressedSize)
						{
							InternalUpdateExtraction();
						}
						InternalFinishExtraction();
					}
					finally
					{
						// Runs on success and failure alike, so an owned output file is always
						// closed and a retry creates it anew.
						ClearProcessingUnits();
						if (FOwnExtractionStream && (FExtractionStream != null))
						{
							{
								FExtractionStream.Close();
								object o = FExtractionStream;
								SBUtils.__Global.FreeAndNil(ref o);
								FExtractionStream = (System.IO.Stream)o;
							}
						}
					}
					RepeatFlag = false;
				}
				catch (EElBZip2OperationCancelledError)
				{
					// Cancellation and fatal errors skip the user prompt.
					throw;
				}
				catch (EElBZip2FatalError)
				{
					throw;
				}
				catch (Exception E)
				{
					// For other errors, a true result from DefaultExceptionHandler rethrows at
					// once. Otherwise the user is asked: 4099 repeats the whole extraction, 4097
					// ends it without error, and any other choice, including the default 4098,
					// rethrows.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoUserActionNeeded(4097, E.Message, ref UserChoice);
					if (UserChoice == 4099)
					{
						RepeatFlag = true;
					}
					else
						if (UserChoice == 4097)
					{
						RepeatFlag = false;
					}
					else
					{
						throw;
					}
				}
			}
			while (RepeatFlag);
		}

		/// <summary>
		/// Creates the output file for path-based extraction; returns null with FEndExtract set
		/// when the user chooses to skip.
		/// </summary>
		protected internal System.IO.Stream CreateExtractionFile(string Path)
		{
			int UserChoice = 0;
			bool RepeatFlag;
			int I1;
			System.IO.Stream Result;
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			// For an existing file, choice 4098 (the default) throws a cancellation, 4097 or 4100
			// skips extraction, 4099 goes on to overwrite, and anything else is fatal.
			if (FSAdapter.FileExists(Path))
			// File already exists
			{
				DoUserActionNeeded(4098, "File already exists", ref UserChoice);
				if (UserChoice == 4098)
				{
					throw new EElBZip2OperationCancelledError("File already exists");
				}
				else
					if (UserChoice == 4097 || UserChoice == 4100)
				{
					Result = null;
					FEndExtract = true;
					return Result;
				}
				else
					if (UserChoice != 4099)
				{
					throw new EElBZip2FatalError("Invalid action requested");
				}
			}
			Result = null;
			RepeatFlag = false;
			do
			{
				try
				{
					// After an open failure, choice 4099 leaves Result null and RepeatFlag false,
					// so the loop tries to open the file again; 4097 or 4100 end extraction
					// quietly.
					I1 = FSAdapter.GetFileStream(Path, 4u, TSBFileShareMode.ssmExclusive, ref Result);
					if (I1 != 0)
					{
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(I1, Path);
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					DoUserActionNeeded(4099, "Cannot create file", ref UserChoice);
					if (UserChoice == 4098)
					{
						RepeatFlag = true;
					}
					else
						if (UserChoice == 4097 || UserChoice == 4100)
					{
						Result = null;
						FEndExtract = true;
						return Result;
					}
					else
						if (UserChoice != 4099)
					{
						throw new EElBZip2FatalError("Invalid action requested");
					}
				}
			}
			while (Result == null && !RepeatFlag);
			// Leaving the loop with no stream, as after choice 4098, is fatal.
			if (Result == null)
				throw new EElBZip2FatalError("Cannot create file");
			return Result;
		}

		/// <summary>
		/// Called with ref FExtractionStream, so writes to Stream also change the field. A preset
		/// stream is used first, then FExtractionPath, then the handler.
		/// </summary>
		protected internal void DoExtractionStreamNeeded(ref System.IO.Stream Stream)
		{
			if (FDiscardOutput)
			{
				return;
			}
			// A stream supplied through Extract(Stream) belongs to the caller and is never closed
			// here.
			if (FExtractionStream != null)
			{
				FOwnExtractionStream = false;
			}
			else
			{
				Stream = null;
				var TempVal = FExtractionPath;
				int SBTmp = TempVal != null ? TempVal.Length : 0;
				if (SBTmp > 0)
				{
					FExtractionStream = CreateExtractionFile(FExtractionPath);
					// Returns before taking ownership, because the user declined to overwrite and
					// no stream was created.
					if (FEndExtract)
						return;
					FOwnExtractionStream = true;
				}
				else
					if (FOnExtractionStreamNeeded != null)
				{
					FOwnExtractionStream = false;
					FOnExtractionStreamNeeded(this, ref Stream);
					FExtractionStream = Stream;
				}
			}
		}

		/// <summary>
		/// Cancel is cleared first, so without a handler a run never cancels.
		/// </summary>
		protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, (long)Processed, (long)Total, ref Cancel);
			}
		}

		protected internal void DoUserActionNeeded(int ForEvent, string Description, ref int UserAction)
		{
			// Every caller treats 4098 as refusal. So with no handler attached, each prompt ends
			// in an exception: an existing file, a failed open, a failed extraction, or a second
			// Add.
			UserAction = 4098;
			if (FOnUserActionNeeded != null)
			{
				FOnUserActionNeeded(this, ForEvent, Description, ref UserAction);
			}
		}

		/// <summary>
		/// A null FileSystemAdapter falls back to the disk adapter made in the constructor.
		/// </summary>
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			TElCustomFileSystemAdapter Result;
			if (FFileSystemAdapter == null)
			{
				Result = FDefaultFSAdapter;
			}
			else
			{
				Result = FFileSystemAdapter;
			}
			return Result;
		}

		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}

		/// <summary>
		/// Errors are ignored by default, and file access goes through a private disk adapter until
		/// FileSystemAdapter is set.
		/// </summary>
		public TElBZip2Reader(TSBComponentBase AOwner) : base(AOwner)
		{ 
			FFileSystemAdapter = null;
			FWorkStream = null;
			FDiscardOutput = false;
			FOwnStream = false;
			FOpened = false;
			FIsReadOnly = false;
			FOnProgress = null;
			FProcessingUnits = new TSBDisposableObjectList();
			FDefaultFSAdapter = new TElDiskFileSystemAdapter();
			FCompressedSize = 0;
			FVerbosity = 0;
			FSmall = false;
			FIgnoreArchiveErrors = true;
			FExtractionPath = "";
			FExtractionStream = null;
			FOnExtractionStreamNeeded = null;
			FOnUserActionNeeded = null;
			FCheckingArchive = false;
			FArchiveCheckFailed = false;
		}

		public TElBZip2Reader() : this(null)
		{ 
		}

		/// <summary>
		/// Closes an open archive first. It also frees the adapter assigned through
		/// FileSystemAdapter, not only the default one.
		/// </summary>
		public override void Destroy()
		{
			if (Opened)
			{
				Close();
			}
			{
				object o = FProcessingUnits;
				SBUtils.__Global.FreeAndNil(ref o);
				FProcessingUnits = (TSBDisposableObjectList)o;
			}
			{
				object o = FDefaultFSAdapter;
				SBUtils.__Global.FreeAndNil(ref o);
				FDefaultFSAdapter = (TElCustomFileSystemAdapter)o;
			}
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			SBUtils.__Global.ReleaseString(ref FExtractionPath);
			{
				object o = FFileSystemAdapter;
				SBUtils.__Global.FreeAndNil(ref o);
				FFileSystemAdapter = (TElCustomFileSystemAdapter)o;
			}
			FExtractionStream = null;
			base.Destroy();
		}

		/// <summary>
		/// Opens the archive through the current adapter. Read-only opens deny others write access,
		/// and read-write opens are exclusive. The reader owns the stream and closes it in Close.
		/// </summary>
		public override void Open(string FileName, bool ReadOnly)
		{
			TElCustomFileSystemAdapter FSAdapter;
			int I1;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
				throw new EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			FSAdapter = CurrentFSAdapter();
			if (ReadOnly)
			{
				I1 = FSAdapter.GetFileStream(FileName, 1u, TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
				if (I1 != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(I1, FileName);
				}
			}
			else
			{
				I1 = FSAdapter.GetFileStream(FileName, 3u, TSBFileShareMode.ssmExclusive, ref FWorkStream);
				if (I1 != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(I1, FileName);
				}
			}
			// The whole file length is taken as the compressed size.
			FCompressedSize = FWorkStream.Length;
			FIsReadOnly = ReadOnly;
			FOwnStream = true;
			FOpened = true;
		}

		/// <summary>
		/// The caller keeps ownership of Stream: Close will not close it. Its full length is used
		/// as the size, and extraction rewinds it to position 0.
		/// </summary>
		public override void Open(System.IO.Stream Stream)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
				throw new EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			FWorkStream = Stream;
			FCompressedSize = FWorkStream.Length;
			FIsReadOnly = false;
			FOwnStream = false;
			FOpened = true;
		}

		/// <summary>
		/// Closes the work stream only when Open created it, then asks the current adapter to close
		/// all its files.
		/// </summary>
		public override void Close()
		{
			if (!FOpened)
			{
				return;
			}
			if (FOwnStream)
			{
				FWorkStream.Close();
				FWorkStream = null;
				FOwnStream = false;
			}
			FOpened = false;
			CurrentFSAdapter().CloseAllFiles();
		}

		/// <summary>
		/// A non-empty OutputFile names the file to create. An empty one leaves the output to
		/// OnExtractionStreamNeeded. A directory path is rejected before anything is read.
		/// </summary>
		public void Extract(string OutputFile = "")
		{
			if (FNewArchive)
			{
				throw new EElBZip2Error("Can't extract from new archive");
			}
			// Clearing the preset stream makes DoExtractionStreamNeeded take the path or handler
			// route.
			FExtractionStream = null;
			var TempVal = OutputFile;
			int SBTmp = TempVal != null ? TempVal.Length : 0;
			if (SBTmp > 0)
			{
				FExtractionPath = OutputFile;
				if (SBStrUtils.__Global.PathIsDirectory(FExtractionPath))
					throw new EElBZip2FatalError("Not correctly set output file");
			}
			else
			{
				FExtractionPath = "";
			}
			InternalExtract();
		}

		/// <summary>
		/// A non-null Stream is used as given and left open; a null one falls back to the handler,
		/// since the path is cleared.
		/// </summary>
		public void Extract(System.IO.Stream Stream)
		{
			if (FNewArchive)
			{
				throw new EElBZip2Error("Can't extract from new archive");
			}
			FExtractionStream = Stream;
			FExtractionPath = "";
			InternalExtract();
		}

		public override TElBaseArchive.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Singleton factory that reports and creates TElBZip2Reader; the static constructor builds
		/// its only instance.
		/// </summary>
		public new class MetaClass : TElBaseArchive.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBZip2Reader);
			}

			public override object @new(TSBComponentBase AOwner)
			{
				return new TElBZip2Reader(AOwner);
			}

			public object @new()
			{
				return new TElBZip2Reader();
			}
		}

		public long CompressedSize
		{
			get
			{
				return FCompressedSize;
			}
		}

		public bool Small
		{
			get
			{
				return FSmall;
			}
			set
			{
				FSmall = value;
			}
		}

		public bool IgnoreArchiveErrors
		{
			get
			{
				return FIgnoreArchiveErrors;
			}
			set
			{
				FIgnoreArchiveErrors = value;
			}
		}

		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			set
			{
				SetFileSystemAdapter(value);
			}
		}

		public event TSBBZip2ExtractionStreamNeededEvent OnExtractionStreamNeeded
		{
			add
			{
				FOnExtractionStreamNeeded = (TSBBZip2ExtractionStreamNeededEvent)System.Delegate.Combine(FOnExtractionStreamNeeded, value);
			}
			remove
			{
				FOnExtractionStreamNeeded = (TSBBZip2ExtractionStreamNeededEvent)System.Delegate.Remove(FOnExtractionStreamNeeded, value);
			}
		}

		public event TSBBzip2ProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (TSBBzip2ProgressEvent)System.Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (TSBBzip2ProgressEvent)System.Delegate.Remove(FOnProgress, value);
			}
		}

		public event TSBBzip2UserActionNeededEvent OnUserActionNeeded
		{
			add
			{
				FOnUserActionNeeded = (TSBBzip2UserActionNeededEvent)System.Delegate.Combine(FOnUserActionNeeded, value);
			}
			remove
			{
				FOnUserActionNeeded = (TSBBzip2UserActionNeededEvent)System.Delegate.Remove(FOnUserActionNeeded, value);
			}
		}

		public event TSBBZip2ArchiveErrorEvent OnArchiveError
		{
			add
			{
				FOnArchiveError = (TSBBZip2ArchiveErrorEvent)System.Delegate.Combine(FOnArchiveError, value);
			}
			remove
			{
				FOnArchiveError = (TSBBZip2ArchiveErrorEvent)System.Delegate.Remove(FOnArchiveError, value);
			}
		}
	}
	/// <summary>
	/// Adds compression on top of the reader. Add buffers one input into memory, and Compress
	/// writes it as bzip2 to a new destination or over the opened archive.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElBZip2Writer : TElBZip2Reader
	{
		/// <summary>
		/// Number of input bytes to compress. Add sets it to the buffered length; when the handler
		/// supplies the stream, it is the bytes left after its position.
		/// </summary>
		protected internal long FFileSize;
		/// <summary>
		/// True when output goes back into the opened work stream rather than to a separate
		/// destination.
		/// </summary>
		protected internal bool FSameArchive;
		protected internal System.IO.Stream FinputStream;
		protected internal System.IO.Stream FOutputStream;
		protected internal bool FOwnOutputStream;
		protected internal ulong FOutputStreamBeginOffset;
		protected internal uint FCompressionLevel;
		protected internal System.IO.Stream FCompressionStream;
		protected internal bool FOwnCompressionStream;
		protected internal uint FWorkFactor;
		protected internal TSBBZip2CompressionStreamNeededEvent FOnCompressionStreamNeeded;

		/// <summary>
		/// Checks CompressionLevel (1 to 9) and WorkFactor (up to 250) before building the single
		/// compressing unit on FOutputStream.
		/// </summary>
		protected internal void CreateCompressionProcessingUnits()
		{
			ClearProcessingUnits();
			if (FCompressionLevel < 1 || FCompressionLevel > 9)
			{
				throw new EElBZip2Error("Invalid compression level");
			}
			if (FWorkFactor < 0 || FWorkFactor > 250)
			{
				throw new EElBZip2Error("Invalid work factor");
			}
			FProcessingUnits.Add(null);
			FProcessingUnits[0] = new TElBZip2CompressingUnit();
			(FProcessingUnits[0] as TElBZip2CompressingUnit).OutputStream = FOutputStream;
			(FProcessingUnits[0] as TElBZip2CompressingUnit).CompressionLevel = FCompressionLevel;
			(FProcessingUnits[0] as TElBZip2CompressingUnit).Verbosity = FVerbosity;
			(FProcessingUnits[0] as TElBZip2CompressingUnit).WorkFactor = FWorkFactor;
			int i;
			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
				(FProcessingUnits[i] as TElBZip2CompressingUnit).InitializeProcessing();
		}

		protected internal void InternalBeginCompression()
		{
			// FCompressionStream is passed by reference, so the field receives the chosen input or
			// null.
			DoCompressionStreamNeeded(ref FCompressionStream);
			if (FCompressionStream == null)
			{
				throw new EElBZip2Error("No input for compression");
			}
			CreateCompressionProcessingUnits();
			FProcessed = 0;
		}

		/// <summary>
		/// Same chunking as extraction, bounded by FFileSize. For a 100000-byte input the chunks
		/// are 65536 and 34464.
		/// </summary>
		protected internal void InternalUpdateCompression()
		{
			int ReadBytes;
			bool Cancel = false;
			ReadBytes = 0x010000;
			if (ReadBytes > FFileSize - (long)FProcessed)
				ReadBytes = (int)(FFileSize - (long)FProcessed);
			ReadBytes = FCompressionStream.Read(FBuffer, 0, ReadBytes);
			(FProcessingUnits[0] as TElBZip2CompressingUnit).ProcessBlock(FBuffer, 0, ref ReadBytes);
			FProcessed += (ulong)ReadBytes;
			DoProgress(FProcessed, (ulong)FFileSize, ref Cancel);
			if (Cancel)
			{
				throw new EElBZip2OperationCancelledError("Synchronous operation has been cancelled");
			}
		}

		/// <summary>
		/// Cnt is taken before the units are cleared, because the written byte count is read from
		/// the last unit after finalization.
		/// </summary>
		protected internal void InternalFinishCompression()
		{
			int Cnt = FProcessingUnits.Count;
			int i;
			for (i = 0; i <= FProcessingUnits.Count - 1; i++)
				(FProcessingUnits[i] as TElBZip2CompressingUnit).FinalizeProcessing();
			FCompressedSize = (long)(FProcessingUnits[Cnt - 1] as TElBZip2CompressingUnit).WrittenData;
			ClearProcessingUnits();
			// The input is freed only when owned; both routes in DoCompressionStreamNeeded leave
			// it unowned.
			if (FOwnCompressionStream && (FCompressionStream != null))
			{
				{
					FCompressionStream.Close();
					object o = FCompressionStream;
					SBUtils.__Global.FreeAndNil(ref o);
					FCompressionStream = (System.IO.Stream)o;
				}
			}
		}

		/// <summary>
		/// Sizes the buffer and picks where output starts, then runs the begin, update and finish
		/// steps. Finishing runs even when a chunk fails.
		/// </summary>
		protected internal void InternalCompress()
		{
			SBUtils.__Global.SetLength(ref FBuffer, 0x010000);
			if (FSameArchive)
			{
				// In same-archive mode the old contents are overwritten from offset 0.
				FOutputStreamBeginOffset = 0;
				FOutputStream.Seek(0, System.IO.SeekOrigin.Begin);
			}
			else
			{
				FOutputStreamBeginOffset = (ulong)FOutputStream.Position;
			}
			InternalBeginCompression();
			try
			{
				while (FProcessed < (ulong)FFileSize)
				{
					InternalUpdateCompression();
				}
			}
			finally
			{
				InternalFinishCompression();
			}
			// Truncates at the final write position. For example, a 1000-byte old archive
			// rewritten to 600 bytes ends at 600 with no old bytes left.
			FOutputStream.SetLength(FOutputStream.Position);
		}

		/// <summary>
		/// Input from Add takes priority and is rewound to 0; otherwise the handler supplies it.
		/// With neither, the stream stays null and compression fails.
		/// </summary>
		protected internal void DoCompressionStreamNeeded(ref System.IO.Stream Stream)
		{
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			Stream = null;
			if (FinputStream != null)
			{
				FOwnCompressionStream = false;
				Stream = FinputStream;
				Stream.Position = 0;
			}
			else if (FOnCompressionStreamNeeded != null)
			{
				FOwnCompressionStream = false;
				FOnCompressionStreamNeeded(this, ref Stream);
				if (Stream != null)
				{
					FFileSize = Stream.Length - Stream.Position;
				}
			}
		}

		/// <summary>
		/// Defaults are compression level 6 and work factor 30.
		/// </summary>
		public TElBZip2Writer(TSBComponentBase AOwner) : base(AOwner)
		{ 
			FNewArchive = false;
			FinputStream = null;
			FOutputStream = null;
			FOwnOutputStream = false;
			FCompressionStream = null;
			FOwnCompressionStream = false;
			FOnCompressionStreamNeeded = null;
			FFileSize = 0;
			FCompressionLevel = 6;
			FWorkFactor = 30;
		}

		public TElBZip2Writer() : this(null)
		{ 
		}

		/// <summary>
		/// Drops the output and input references without closing them; base.Destroy then closes the
		/// archive if it is open.
		/// </summary>
		public override void Destroy()
		{
			FOutputStream = null;
			FCompressionStream = null;
			base.Destroy();
		}

		/// <summary>
		/// Marks an empty new archive as opened with no work stream; it can only be compressed to
		/// an explicit file or stream.
		/// </summary>
		public void CreateArchive()
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
				throw new EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			FNewArchive = true;
			FOpened = true;
			FOwnOutputStream = false;
			FOutputStream = null;
			FinputStream = null;
		}

		public override void Open(string FileName, bool ReadOnly)
		{
			base.Open(FileName, ReadOnly);
			FinputStream = null;
		}

		public override void Open(System.IO.Stream Stream)
		{
			base.Open(Stream);
			FinputStream = null;
		}

		/// <summary>
		/// Reads the whole file into memory as the single input. An opened archive or an earlier
		/// Add counts as already holding a file.
		/// </summary>
		public bool Add(string FileName)
		{
			int UserChoice;
			bool Result = false;
			if ((FinputStream != null) || (FWorkStream != null))
			{
				// DoUserActionNeeded resets the choice to 4098 before calling the handler, so this
				// preset never reaches the checks. 4099 replaces the held input, 4097 returns
				// false, and 4098 throws.
				UserChoice = 4097;
				DoUserActionNeeded(4101, "Archive already contain a file", ref UserChoice);
				if (UserChoice == 4098)
				{
					throw new EElBZip2Error("Archive already contain a file");
				}
				else if (UserChoice == 4097)
				{
					return Result;
				}
				else if (UserChoice != 4099)
				{
					throw new EElBZip2Error("Invalid action requested");
				}
			}
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			if (FSAdapter.FileExists(FileName))
			{
				System.IO.Stream InputFileStream = new System.IO.MemoryStream();
				int SBTmp;
				try
				{
					// InputFileStream is passed by reference; whatever stream the variable holds
					// afterwards is freed in the finally block.
					SBTmp = FSAdapter.GetFileStream(FileName, 1u, TSBFileShareMode.ssmDenyWrite, ref InputFileStream);
					// The adapter error is raised before the copy; the finally block below still
					// releases the temporary stream.
					if (SBTmp != 0)
					{
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(SBTmp, FileName);
					}
					System.IO.Stream Copy = new System.IO.MemoryStream();
					SBStreams.__Global.CopyStream(InputFileStream, Copy, 0, InputFileStream.Length, true);
					Copy.Position = 0;
					FinputStream = Copy;
				}
				finally
				{
					object o = InputFileStream;
					SBUtils.__Global.FreeAndNil(ref o);
					InputFileStream = (System.IO.Stream)o;
				}
				// The buffered length becomes the number of bytes to compress.
				FFileSize = FinputStream.Length;
			}
			else
			{
				throw new EElBZip2Error("Invalid path");
			}
			Result = true;
			return Result;
		}

		/// <summary>
		/// Copies the caller's stream into a memory stream the writer owns and frees on Close; the
		/// user prompt works as in Add(string).
		/// </summary>
		public bool Add(System.IO.Stream Stream)
		{
			int UserChoice;
			bool Result = false;
			if ((FinputStream != null) || (FWorkStream != null))
			{
				UserChoice = 4097;
				DoUserActionNeeded(4101, "Archive already contain a file", ref UserChoice);
				if (UserChoice == 4098)
				{
					throw new EElBZip2Error("Archive already contain a file");
				}
				else if (UserChoice == 4097)
				{
					return Result;
				}
				else if (UserChoice != 4099)
				{
					throw new EElBZip2Error("Invalid action requested");
				}
			}
			FinputStream = new System.IO.MemoryStream();
			SBStreams.__Global.CopyStream(Stream, FinputStream, 0, Stream.Length, true);
			FinputStream.Position = 0;
			FFileSize = FinputStream.Length;
			Result = true;
			return Result;
		}

		/// <summary>
		/// A null destination, or the work stream itself, means rewriting the opened archive in
		/// place. This needs an opened, non-new archive.
		/// </summary>
		public virtual void Compress(System.IO.Stream Destination)
		{
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			if ((Destination == null) || ((FWorkStream != null) && (FWorkStream == Destination)))
			{
				if (!FOpened)
				{
					throw new EElBZip2FatalError("Archive is not opened");
				}
				if (NewArchive)
				{
					throw new EElBZip2FatalError("For the new archive must be specified file or stream");
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				FOutputStream = Destination;
				// Any other destination belongs to the caller and is not closed.
				FOwnOutputStream = false;
			}
			try
			{
				InternalCompress();
			}
			finally
			{
				// Only the reference is cleared; the destination stays open.
				FOutputStream = null;
			}
		}

		/// <summary>
		/// An empty path rewrites the opened archive. Otherwise a new file is created through the
		/// adapter and owned until the end of the call.
		/// </summary>
		public virtual void Compress(string Destination)
		{
			int UserChoice = 0;
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			int I1;
			TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
			var TempVal = Destination;
			int SBTmp = TempVal != null ? TempVal.Length : 0;
			if (SBTmp == 0)
			{
				if (!FOpened)
				{
					throw new EElBZip2FatalError("Archive is not opened");
				}
				if (NewArchive)
				{
					throw new EElBZip2FatalError("For the new archive must be specified file or stream");
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				if (FSAdapter.FileExists(Destination))
				{
					// For an existing destination, only choice 4097 proceeds to overwrite; the
					// default 4098 throws.
					DoUserActionNeeded(4098, "File already exists", ref UserChoice);
					if (UserChoice == 4098)
					{
						throw new EElBZip2FatalError("File already exists");
					}
					else if (UserChoice != 4097)
					{
						throw new EElBZip2FatalError("Invalid action requested");
					}
				}
				I1 = FSAdapter.GetFileStream(Destination, 4u, TSBFileShareMode.ssmExclusive, ref FOutputStream);
				if (I1 != 0)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(I1, Destination);
				}
				FOwnOutputStream = true;
			}
			try
			{
				InternalCompress();
			}
			finally
			{
				// Only a file created here is closed; the work stream stays open for the archive.
				if (!FSameArchive)
				{
					{
						FOutputStream.Close();
						object o = FOutputStream;
						SBUtils.__Global.FreeAndNil(ref o);
						FOutputStream = (System.IO.Stream)o;
					}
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
		/// Also frees the buffered input and clears the new-archive flag, so a later Open or
		/// CreateArchive starts clean.
		/// </summary>
		public override void Close()
		{
			base.Close();
			FNewArchive = false;
			if (FinputStream != null)
			{
				{
					object o = FinputStream;
					SBUtils.__Global.FreeAndNil(ref o);
					FinputStream = (System.IO.Stream)o;
				}
			}
		}

		/// <summary>
		/// Singleton factory that reports and creates TElBZip2Writer.
		/// </summary>
		public new class MetaClass : TElBZip2Reader.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBZip2Writer);
			}

			public override object @new(TSBComponentBase AOwner)
			{
				return new TElBZip2Writer(AOwner);
			}

			public new object @new()
			{
				return new TElBZip2Writer();
			}
		}

		public override TElBaseArchive.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// True between CreateArchive and Close; Extract refuses to run while it is set.
		/// </summary>
		public bool NewArchive
		{
			get
			{
				return FNewArchive;
			}
		}

		public long FileSize
		{
			get
			{
				return FFileSize;
			}
		}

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

		public uint WorkFactor
		{
			get
			{
				return FWorkFactor;
			}
			set
			{
				FWorkFactor = value;
			}
		}

		public event TSBBZip2CompressionStreamNeededEvent OnCompressionStreamNeeded
		{
			add
			{
				FOnCompressionStreamNeeded = (TSBBZip2CompressionStreamNeededEvent)System.Delegate.Combine(FOnCompressionStreamNeeded, value);
			}
			remove
			{
				FOnCompressionStreamNeeded = (TSBBZip2CompressionStreamNeededEvent)System.Delegate.Remove(FOnCompressionStreamNeeded, value);
			}
		}
	}

	#pragma warning restore 1591
}
