/*
 * Reads a gzip archive as one member. Opening parses the header from the work stream, records
 * where the compressed body starts, and reads the CRC32 and size from the last eight bytes.
 * Extraction rewinds to the body and feeds it in chunks of at most 65536 bytes through one
 * decompressing unit. The output goes to a stream passed in, a file created from a path, or a
 * stream supplied by an event handler. The unit's CRC32 is then compared with the trailer.
 * Problems go to the user-action event, whose answer picks retry, ignore/skip or abort.
 * CheckArchive runs the same extraction with output discarded and records failures in a flag.
 */
using System;
using System.IO;
using System.Text;
using SBArcBase;
using SBBaseClasses;
using SBChSConv;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBLists;
using SBTypes;

namespace SBArcGZip
{
	
	// TSBGZipFileSystem is declared once, in SBASN1/SBASN1.Types.cs.
	
	public class __Global
	{
		
		/// <summary>
		/// Aliases of the file-system codes; InternalOpen stores the matching header byte as
		/// FileSystemCode.
		/// </summary>
		public const TSBGZipFileSystem fsFAT = TSBGZipFileSystem.fsFAT;
		
		public const TSBGZipFileSystem fsAmiga = TSBGZipFileSystem.fsAmiga;
		
		public const TSBGZipFileSystem fsVMS = TSBGZipFileSystem.fsVMS;
		
		public const TSBGZipFileSystem fsUnix = TSBGZipFileSystem.fsUnix;
		
		public const TSBGZipFileSystem fmVMCMS = TSBGZipFileSystem.fmVMCMS;
		
		public const TSBGZipFileSystem fsAtariTOS = TSBGZipFileSystem.fsAtariTOS;
		
		public const TSBGZipFileSystem fsHPFS = TSBGZipFileSystem.fsHPFS;
		
		public const TSBGZipFileSystem fsMacintosh = TSBGZipFileSystem.fsMacintosh;
		
		public const TSBGZipFileSystem fdZSystem = TSBGZipFileSystem.fdZSystem;
		
		public const TSBGZipFileSystem fsCPM = TSBGZipFileSystem.fsCPM;
		
		public const TSBGZipFileSystem fsTOPS20 = TSBGZipFileSystem.fsTOPS20;
		
		public const TSBGZipFileSystem fsNTFS = TSBGZipFileSystem.fsNTFS;
		
		public const TSBGZipFileSystem fsQDOS = TSBGZipFileSystem.fsQDOS;
		
		public const TSBGZipFileSystem fsAcornRISCOS = TSBGZipFileSystem.fsAcornRISCOS;
		
		public const TSBGZipFileSystem fsUnknown = TSBGZipFileSystem.fsUnknown;
		
		/// <summary>
		/// Chunk size in bytes; the reader uses the same value, 65536, as a literal for its read
		/// buffer and chunk cap.
		/// </summary>
		public const int GZIP_BUFFER_SIZE = 65536;
		
		/// <summary>
		/// Event codes passed to the user-action event: the reader raises 4097 on extraction
		/// exceptions, 4098 when the target file exists, 4099 when it cannot be created and 4102 on
		/// a CRC mismatch.
		/// </summary>
		public const int GZIP_EVENT_EXTRACTION_FAILED = 4097;
		
		public const int GZIP_EVENT_FILE_ALREADY_EXISTS = 4098;
		
		public const int GZIP_EVENT_CANNOT_CREATE_FILE = 4099;
		
		public const int GZIP_EVENT_DIR_ALREADY_EXISTS = 4100;
		
		public const int GZIP_EVENT_FILE_ALREADY_ADDED = 4101;
		
		public const int GZIP_EVENT_CRC_MISMATCH = 4102;
		
		/// <summary>
		/// Answers a handler writes back. DoUserActionNeeded starts every prompt at 4098 (abort).
		/// These values overlap the event codes in number but form a separate set.
		/// </summary>
		public const int GZIP_ACTION_IGNORE = 4097;
		
		public const int GZIP_ACTION_ABORT = 4098;
		
		public const int GZIP_ACTION_RETRY = 4099;
		
		public const int GZIP_ACTION_SKIP = 4100;
		
		/// <summary>
		/// Message texts; the reader repeats these strings as literals in its exceptions and
		/// prompts.
		/// </summary>
		public const string SErrorCorrupted = "Corrupted data";
		
		public const string SInvalidPath = "Invalid path";
		
		public const string SInvalidHeader = "Invalid gzip header";
		
		public const string SFileAlreadyExists = "File already exists";
		
		public const string SCannotCreateFile = "Cannot create file";
		
		public const string SCRCMismatch = "CRC mismatch";
		
		public const string SNotExtractNewArchive = "Can't extract from new archive";
		
		public const string SInvalidActionRequested = "Invalid action requested";
		
		public const string SInvalidOutputFile = "Not correctly set output file";
		
		public const string SNoOutputStream = "No output stream";
		
		public const string SInvalidCompressionLevel = "Invalid compression level";
		
		public const string SInvalidWorkFactor = "Invalid work factor";
		
		public const string SArchiveAlreadyHaveFile = "Archive already contain a file";
		
		public const string SNoInputForCompression = "No input for compression";
		
		public const string SArchiveNotOpened = "Archive is not opened";
		
		public const string SArchiveNotAssign = "For the new archive must be specified file or stream";
		
		public __Global()
		{
		}
		
		/// <summary>
		/// Returns a copy of B without its trailing zero bytes: {0x10,0,0,0} gives {0x10}, and a
		/// null or all-zero array gives an empty one. Values here are little-endian, so the dropped
		/// zeros are high-order and BytesToDec returns the same number.
		/// </summary>
		internal static byte[] TruncArray(byte[] B)
		{
			int I = ((B != null) ? B.Length : 0) - 1;
			while ((I >= 0) && B[I] == 0)
				I--;
			byte[] RV = null;
			SBUtils.Unit.SetLength(ref RV, I + 1);
			SBUtils.Unit.SBMove(B, 0, RV, 0, I + 1);
			return RV;
		}
		
		/// <summary>
		/// Reads B as a little-endian unsigned integer: {0x34,0x12} gives 0x1234 = 4660. Null or
		/// empty input gives 0.
		/// </summary>
		internal static long BytesToDec(byte[] B)
		{
			int i;
			long Mul;
			long Res = 0;
			Mul = 1;
			if (B != null)
				for (i = 0; i < B.Length; i++)
				{
					Res += (long)(System.Convert.ToUInt64(B[i])) * Mul;
					Mul *= 0x100;
				}
			return Res;
		}
		
		/// <summary>
		/// Inverse of BytesToDec. Divisor starts at 256^(Size-1), and bytes are filled from the
		/// highest index down. Example: Value 4660 with Size 2 gives Divisor 256, so Res[1] = 18
		/// with remainder 52, then Res[0] = 52. A value too large for Size bytes is cut by the byte
		/// cast in the top byte.
		/// </summary>
		internal static byte[] DecToBytes(long Value, int Size)
		{
			int i;
			long v = Value;
			long Divisor;
			byte[] Res = null;
			SBUtils.Unit.SetLength(ref Res, Size);
			Divisor = 1;
			for (i = 2; i <= Size; i++)
				Divisor *= 0x100;
			for (i = Size - 1; i >= 0; i--)
			{
				Res[i] = (byte)(v / Divisor);
				v %= Divisor;
				Divisor /= 0x100;
			}
			return Res;
		}
	}
	
	public class Unit : __Global
	{
		
		public Unit()
		{
		}
	}
	
	/// <summary>
	/// Gzip reading component. Open must succeed before Extract or CheckArchive, since both depend
	/// on FAttributes and FBodyPos set by InternalOpen.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElGZipReader : TElBaseArchive
	{
		
		protected internal bool FNewArchive;
		protected internal long FBodyPos;
		/// <summary>
		/// Byte count of the compressed body: stream length minus header end minus the 8-byte
		/// trailer. For a truncated file it can be negative, and then the extraction loop reads no
		/// chunks.
		/// </summary>
		protected internal long FCompressedSize;
		protected internal TElGZipFileAttributes FAttributes;
		protected internal byte[] FBuffer;
		/// <summary>
		/// Compressed bytes consumed in the current extraction; reset in InternalBeginExtraction
		/// and compared with FCompressedSize to end the loop.
		/// </summary>
		protected internal ulong FProcessed;
		/// <summary>
		/// When set, no output stream is resolved and the unit writes nowhere; CheckArchive uses
		/// this to verify only the CRC.
		/// </summary>
		protected internal bool FDiscardOutput;
		protected internal bool FIgnoreArchiveErrors;
		/// <summary>
		/// True only when this reader created FExtractionStream from FExtractionPath and so must
		/// close it after extraction; false for caller or handler streams.
		/// </summary>
		protected internal bool FOwnExtractionStream;
		protected internal string FExtractionPath;
		protected internal Stream FExtractionStream;
		protected internal uint FExtractionCRC;
		/// <summary>
		/// Set when the user answers skip or ignore while the output file is being prepared;
		/// extraction then stops before decompressing.
		/// </summary>
		protected internal bool FEndExtract;
		/// <summary>
		/// Set by a CRC mismatch during CheckArchive instead of prompting. While checking, it makes
		/// further InternalExtract calls return at once.
		/// </summary>
		protected internal bool FArchiveCheckFailed;
		protected internal bool FCheckingArchive;
		protected internal string FFilenamesCharset;
		protected internal TPlConverter FFilenameToArchiveConverter;
		protected internal TPlConverter FFilenameFromArchiveConverter;
		protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;
		protected internal TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal TSBGZipProgressEvent FOnProgress;
		protected internal TSBGZipExtractionStreamNeededEvent FOnExtractionStreamNeeded;
		protected internal TSBGZipUserActionNeededEvent FOnUserActionNeeded;
		protected internal TSBGZipArchiveErrorEvent FOnArchiveError;
		
		/// <summary>
		/// Null or empty values are ignored, so the previous charset and converters stay in place.
		/// Otherwise one converter is set for Unicode to charset (writing names) and the other for
		/// charset to Unicode (reading them).
		/// </summary>
		protected internal void SetFilenamesCharset(string Value)
		{
			if ((Value != null ? Value.Length : 0) > 0)
			{
				FFilenamesCharset = Value;
				FFilenameToArchiveConverter.SrcCharsetName = "unicode";
				FFilenameToArchiveConverter.DstCharsetName = Value;
				FFilenameFromArchiveConverter.SrcCharsetName = Value;
				FFilenameFromArchiveConverter.DstCharsetName = "unicode";
			}
		}
		
		/// <summary>
		/// Encodes Filename as UTF-16 bytes, converts them to the archive charset and returns the
		/// result. Empty input returns an empty array without touching the converter.
		/// </summary>
		protected internal byte[] FilenameToBytes(string Filename)
		{
			byte[] Result = null;
			if ((Filename != null ? Filename.Length : 0) == 0)
				return Result = SBUtils.Unit.EmptyArray();
			byte[] Unic = Encoding.Unicode.GetBytes(Filename);
			FFilenameToArchiveConverter.Convert(Unic, out byte[] Conv, 0);
			Result = SBUtils.Unit.BytesOfAnsiString(Conv);
			SBUtils.Unit.ReleaseString(ref Conv);
			SBUtils.Unit.ReleaseString(ref Unic);
			return Result;
		}
		
		/// <summary>
		/// Reverse of FilenameToBytes: converts archive-charset bytes to UTF-16 and decodes them.
		/// InternalOpen uses it for both the stored name and the comment.
		/// </summary>
		protected internal string FilenameFromBytes(byte[] Filename)
		{
			string Result = null;
			byte[] Unic = null;
			byte[] Conv = null;
			if ((Filename != null ? Filename.Length : 0) == 0)
				return Result = "";
			FFilenameFromArchiveConverter.Convert(SBUtils.Unit.AnsiStringOfBytes(Filename), out Conv, 0);
			Result = Encoding.Unicode.GetString(SBUtils.Unit.BytesOfAnsiString(Conv), 0, (Conv != null ? Conv.Length : 0));
			SBUtils.Unit.ReleaseString(ref Conv);
			SBUtils.Unit.ReleaseString(ref Unic);
			return Result;
		}
		
		/// <summary>
		/// An OnArchiveError handler, if attached, decides TryContinue. Otherwise the answer is
		/// IgnoreArchiveErrors, which the constructor sets to true.
		/// </summary>
		protected internal void GZipArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
		{
			if (FOnArchiveError != null)
				FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
			else
				TryContinue = FIgnoreArchiveErrors;
		}
		
		/// <summary>
		/// Reads header fields in gzip order: magic, method and flags (4 bytes), modification time
		/// (4), extra flags and OS code (2), then the optional parts whose flag bits are set.
		/// </summary>
		protected internal void InternalOpen()
		{
			byte[] Buf = null;
			FWorkStream.Position = 0;
			SBUtils.Unit.SetLength(ref Buf, 4);
			FWorkStream.Read(Buf, 0, 4);
			// The first two bytes must be 31 and 139; the flag byte is the fourth.
			if (Buf[0] != 31 || Buf[1] != 139)
				throw new EElGZipFatalError("Invalid gzip header");
			FAttributes = new TElGZipFileAttributes();
			FAttributes.Flag = Buf[3];
			FWorkStream.Read(Buf, 0, 4);
			// Four little-endian bytes of Unix time, converted to a DateTime.
			FAttributes.ModifyTime = SBUtils.Unit.UnixTimeToDateTime(__Global.BytesToDec(__Global.TruncArray(Buf)));
			SBUtils.Unit.SetLength(ref Buf, 2);
			FWorkStream.Read(Buf, 0, 2);
			FAttributes.ExtraFlag = Buf[0];
			FAttributes.FileSystemCode = Buf[1];
			if (FAttributes.HasExtra)
			{
				SBUtils.Unit.SetLength(ref Buf, 2);
				FWorkStream.Read(Buf, 0, 2);
				// Extra field: a two-byte little-endian length, then that many bytes, which are
				// kept as a copy.
				long L = __Global.BytesToDec(__Global.TruncArray(Buf));
				SBUtils.Unit.SetLength(ref Buf, (int)L);
				FWorkStream.Read(Buf, 0, (int)L);
				FAttributes.ExtraField = SBUtils.Unit.CloneArray(Buf);
			}
			if (FAttributes.HasName)
			{
				// Zero-terminated field: Buf grows by one byte per read until a zero arrives, and
				// TruncArray then strips the terminator before decoding.
				SBUtils.Unit.SetLength(ref Buf, 0);
				do
				{
					SBUtils.Unit.SetLength(ref Buf, ((Buf != null) ? Buf.Length : 0) + 1);
					FWorkStream.Read(Buf, ((Buf != null) ? Buf.Length : 0) - 1, 1);
				}
				while (!(Buf[((Buf != null) ? Buf.Length : 0) - 1] == 0));
				FAttributes.FileName = this.FilenameFromBytes(__Global.TruncArray(Buf));
			}
			if (FAttributes.HasComment)
			{
				// Same zero-terminated read as for the name, decoded through the same charset
				// converter.
				SBUtils.Unit.SetLength(ref Buf, 0);
				do
				{
					SBUtils.Unit.SetLength(ref Buf, ((Buf != null) ? Buf.Length : 0) + 1);
					FWorkStream.Read(Buf, ((Buf != null) ? Buf.Length : 0) - 1, 1);
				}
				while (!(Buf[((Buf != null) ? Buf.Length : 0) - 1] == 0));
				FAttributes.Comment = this.FilenameFromBytes(__Global.TruncArray(Buf));
			}
			if (FAttributes.HasCRC)
			{
				SBUtils.Unit.SetLength(ref Buf, 2);
				FWorkStream.Read(Buf, 0, 2);
				FAttributes.CRC16 = (uint)(__Global.BytesToDec(__Global.TruncArray(Buf)));
			}
			// The body starts right after the header. Example: a 100-byte file whose header ends
			// at offset 20 has FCompressedSize 100 - 20 - 8 = 72.
			FBodyPos = FWorkStream.Position;
			FCompressedSize = FWorkStream.Length - FWorkStream.Position - 8;
			// The last 8 bytes hold the CRC32, then the uncompressed size, both little-endian.
			FWorkStream.Seek(-8, SeekOrigin.End);
			SBUtils.Unit.SetLength(ref Buf, 4);
			FWorkStream.Read(Buf, 0, 4);
			FAttributes.CRC32 = (uint)(__Global.BytesToDec(__Global.TruncArray(Buf)));
			FWorkStream.Read(Buf, 0, 4);
			FAttributes.FileSize = __Global.BytesToDec(__Global.TruncArray(Buf));
			// Rewinds to the start; extraction seeks to FBodyPos itself.
			FWorkStream.Position = 0;
		}
		
		protected internal void ClearProcessingUnits()
		{
			FProcessingUnits.Clear();
		}
		
		/// <summary>
		/// Builds a one-unit pipeline: a decompressing unit that writes to FExtractionStream and is
		/// initialized before any block is fed to it.
		/// </summary>
		protected internal void CreateExtractionProcessingUnits()
		{
			this.ClearProcessingUnits();
			FProcessingUnits.Add(null);
			FProcessingUnits[0] = new TElGZipDecompressingUnit();
			(FProcessingUnits[0] as TElGZipDecompressingUnit).OutputStream = FExtractionStream;
			for (int I = 0, stop_1 = FProcessingUnits.Count - 1; I <= stop_1; I++)
				(FProcessingUnits[I] as TElGZipDecompressingUnit).InitializeProcessing();
		}
		
		/// <summary>
		/// Resolves the output stream unless discarding, moves the work stream to the body, builds
		/// the unit and allocates the read buffer. If resolving the stream set FEndExtract, it
		/// returns before touching the work stream or the units.
		/// </summary>
		protected internal void InternalBeginExtraction(bool Discard)
		{
			if (!Discard)
			{
				DoExtractionStreamNeeded(ref FExtractionStream);
				if (FEndExtract)
					return;
				if (FExtractionStream == null)
					throw new EElGZipError("No output stream");
			}
			FWorkStream.Position = FBodyPos;
			this.CreateExtractionProcessingUnits();
			if (Discard)
				(FProcessingUnits[FProcessingUnits.Count - 1] as TElGZipDecompressingUnit).OutputStream = null;
			FProcessed = 0;
			SBUtils.Unit.SetLength(ref FBuffer, 65536);
		}
		
		/// <summary>
		/// Reads one chunk of up to 65536 bytes, capped at the body bytes still unread so the
		/// trailer never reaches the decompressor. Example: with a 100000-byte body, FProcessed is
		/// 65536 after the first chunk and the second read asks for 34464. It reports progress in
		/// compressed bytes and throws a cancellation error if a handler sets Cancel.
		/// </summary>
		protected internal void InternalUpdateExtraction()
		{
			int I;
			bool Cancel = false;
			I = 65536;
			if (I > FCompressedSize - (long)(FProcessed))
				I = (int)(FCompressedSize - (long)(FProcessed));
			I = FWorkStream.Read(FBuffer, 0, I);
			try
			{
				(FProcessingUnits[0] as TElGZipDecompressingUnit).ProcessBlock(FBuffer, 0, ref I);
			}
			catch (Exception)
			{
				throw;
			}
			FProcessed += (ulong)I;
			DoProgress(FProcessed, (ulong)(FCompressedSize), ref Cancel);
			if (Cancel)
				throw new EElGZipOperationCancelledError("Synchronous operation has been cancelled");
		}
		
		/// <summary>
		/// Finalizes the units, then takes the last unit's CRC32 for InternalExtract to compare
		/// with the trailer value.
		/// </summary>
		protected internal void InternalFinishExtraction()
		{
			for (int I = 0, stop_1 = FProcessingUnits.Count - 1; I <= stop_1; I++)
				(FProcessingUnits[I] as TElGZipDecompressingUnit).FinalizeProcessing();
			int Last = FProcessingUnits.Count - 1;
			FExtractionCRC = (FProcessingUnits[Last] as TElGZipDecompressingUnit).CRC32;
		}
		
		/// <summary>
		/// Runs begin, the chunk loop and finish, then checks the CRC. The finally always clears
		/// the units and closes an owned output stream. The do-while repeats the whole extraction
		/// only while Passed is true, which happens on a retry answer (4099). Cancellation and
		/// fatal errors pass straight through.
		/// </summary>
		protected internal void InternalExtract()
		{
			int Action = 0;
			FEndExtract = false;
			if (FCheckingArchive && FArchiveCheckFailed)
				return;
			bool Passed;
			do
			{
				try
				{
					Passed = true;
					try
					{
						this.InternalBeginExtraction(FDiscardOutput);
						// Skip or ignore during output-file creation ends extraction without
						// decompressing or a CRC check; the finally still runs.
						if (FEndExtract)
							break;
						while (FCompressedSize >= 0 && FProcessed < (ulong)FCompressedSize)
							this.InternalUpdateExtraction();
						this.InternalFinishExtraction();
					}
					finally
					{
						this.ClearProcessingUnits();
						if (FOwnExtractionStream && FExtractionStream != null)
						{
							FExtractionStream.Close();
							object TempObject = FExtractionStream;
							SBUtils.Unit.FreeAndNil(ref TempObject);
							FExtractionStream = (Stream)(TempObject);
						}
					}
					// Reset so that only an explicit retry answer repeats the loop.
					Passed = false;
					if (FExtractionCRC != FAttributes.CRC32)
					{
						// While checking, a mismatch is recorded rather than reported, and the
						// loop ends.
						if (FCheckingArchive)
						{
							FArchiveCheckFailed = true;
							break;
						}
						// Retry extracts again from the body start. Ignore accepts the output.
						// Abort, the default without a handler, or any other answer throws a fatal
						// error.
						DoUserActionNeeded(4102, "CRC mismatch", ref Action);
						if (Action == 4099)
							Passed = true;
						else if (Action != 4097)
							throw new EElGZipFatalError("CRC mismatch");
					}
				}
				catch (EElGZipOperationCancelledError)
				{
					throw;
				}
				catch (EElGZipFatalError)
				{
					throw;
				}
				catch (Exception E)
				{
					// Other exceptions go to the shared handler first. If it does not claim them,
					// the user chooses: retry repeats, ignore ends quietly, and anything else
					// rethrows.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;
					else
					{
						DoUserActionNeeded(4097, E.Message, ref Action);
						if (Action == 4099)
							Passed = true;
						else if (Action == 4097)
							Passed = false;
						else
							throw;
					}
				}
			}
			while (Passed);
		}
		
		/// <summary>
		/// Opens Path for writing through the current adapter. If the file exists, the user
		/// chooses: abort throws a cancellation error, ignore or skip set FEndExtract and return
		/// null, and retry goes on to overwrite. Open failures offer the same choices and are
		/// retried until a stream is returned. An abort ends in a fatal error.
		/// </summary>
		protected internal Stream CreateExtractionFile(string Path)
		{
			int Action = 0;
			bool Aborted;
			int ErrorCode;
			Stream Result = null;
			TElCustomFileSystemAdapter a = this.CurrentFSAdapter();
			if (a.FileExists(Path))
			{
				DoUserActionNeeded(4098, "File already exists", ref Action);
				if (Action == 4098)
					throw new EElGZipOperationCancelledError("File already exists");
				else if (Action == 4097 || Action == 4100)
				{
					FEndExtract = true;
					return null;
				}
				else if (Action != 4099)
					throw new EElGZipFatalError("Invalid action requested");
			}
			Result = null;
			Aborted = false;
			do
			{
				try
				{
					ErrorCode = a.GetFileStream(Path, 4u, TSBFileShareMode.ssmExclusive, ref Result);
					if (ErrorCode != 0)
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ErrorCode, Path);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
						throw;
					else
					{
						DoUserActionNeeded(4099, "Cannot create file", ref Action);
						if (Action == 4098)
							Aborted = true;
						else if (Action == 4097 || Action == 4100)
						{
							FEndExtract = true;
							return null;
						}
						else if (Action != 4099)
							throw new EElGZipFatalError("Invalid action requested");
					}
				}
			}
			while (Result == null && !Aborted);
			if (Result == null)
				throw new EElGZipFatalError("Cannot create file");
			return Result;
		}
		
		/// <summary>
		/// Picks the output in this order: a stream already set by Extract(Stream), not owned; then
		/// a file created at FExtractionPath, owned; then the OnExtractionStreamNeeded handler's
		/// stream, not owned. If none applies, FExtractionStream stays null and
		/// InternalBeginExtraction throws.
		/// </summary>
		protected internal void DoExtractionStreamNeeded(ref Stream Stream)
		{
			if (FDiscardOutput)
				return;
			if (FExtractionStream != null)
				FOwnExtractionStream = false;
			else
			{
				Stream = null;
				if ((FExtractionPath != null ? FExtractionPath.Length : 0) > 0)
				{
					FExtractionStream = this.CreateExtractionFile(FExtractionPath);
					if (FEndExtract)
						return;
					FOwnExtractionStream = true;
				}
				else if (FOnExtractionStreamNeeded != null)
				{
					FOwnExtractionStream = false;
					FOnExtractionStreamNeeded(this, ref Stream);
					FExtractionStream = Stream;
				}
			}
		}
		
		/// <summary>
		/// Cancel is reset to false on every call, so only a handler can request cancellation.
		/// </summary>
		protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
		{
			Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, (long)Processed, (long)Total, ref Cancel);
		}
		
		/// <summary>
		/// Without a handler every prompt is answered 4098, abort.
		/// </summary>
		protected internal void DoUserActionNeeded(int ForEvent, string Description, ref int UserAction)
		{
			UserAction = 4098;
			if (FOnUserActionNeeded != null)
				FOnUserActionNeeded(this, ForEvent, Description, ref UserAction);
		}
		
		/// <summary>
		/// An assigned adapter takes priority; otherwise the disk adapter created in the
		/// constructor is used.
		/// </summary>
		protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			TElCustomFileSystemAdapter Result = null;
			if (FFileSystemAdapter == null)
				Result = FDefaultFSAdapter;
			else
				Result = FFileSystemAdapter;
			return Result;
		}
		
		protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		/// <summary>
		/// Sets defaults: archive errors ignored, the disk adapter as fallback, no output stream,
		/// and Windows-1251 for stored names. The charset is set through the property so both
		/// converters are configured.
		/// </summary>
		public TElGZipReader(TSBComponentBase AOwner) : base(AOwner)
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
			FAttributes = null;
			FCompressedSize = 0;
			FIgnoreArchiveErrors = true;
			FExtractionPath = "";
			FExtractionStream = null;
			FOnExtractionStreamNeeded = null;
			FOnUserActionNeeded = null;
			FCheckingArchive = false;
			FArchiveCheckFailed = false;
			FFilenameToArchiveConverter = new TPlConverter();
			FFilenameFromArchiveConverter = new TPlConverter();
			FilenamesCharset = "Windows-1251";
		}
		
		public TElGZipReader() : this(null)
		{
		}
		
		/// <summary>
		/// Closes an open archive first so an owned work stream is released. It then frees the unit
		/// list, the default adapter, the converters and the assigned FileSystemAdapter. The
		/// extraction stream is only dropped, not closed.
		/// </summary>
		public override void Destroy()
		{
			if (Opened)
				Close();
			object TempObject = FProcessingUnits;
			SBUtils.Unit.FreeAndNil(ref TempObject);
			FProcessingUnits = (TSBDisposableObjectList)(TempObject);
			TempObject = FDefaultFSAdapter;
			SBUtils.Unit.FreeAndNil(ref TempObject);
			FDefaultFSAdapter = (TElCustomFileSystemAdapter)(TempObject);
			TempObject = FFilenameToArchiveConverter;
			SBUtils.Unit.FreeAndNil(ref TempObject);
			FFilenameToArchiveConverter = (TPlConverter)(TempObject);
			TempObject = FFilenameFromArchiveConverter;
			SBUtils.Unit.FreeAndNil(ref TempObject);
			FFilenameFromArchiveConverter = (TPlConverter)(TempObject);
			SBUtils.Unit.ReleaseString(ref FFilenamesCharset);
			SBUtils.Unit.ReleaseArray(ref FBuffer);
			SBUtils.Unit.ReleaseString(ref FExtractionPath);
			TempObject = FFileSystemAdapter;
			SBUtils.Unit.FreeAndNil(ref TempObject);
			FFileSystemAdapter = (TElCustomFileSystemAdapter)(TempObject);
			FExtractionStream = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Opens the file through the current adapter, either read-only with deny-write sharing or
		/// read-write with exclusive sharing, and takes ownership of the stream. If header parsing
		/// fails, the stream is closed and freed before the exception propagates, and FOpened stays
		/// false.
		/// </summary>
		public override void Open(string FileName, bool ReadOnly)
		{
			SBUtils.Unit.CheckLicenseKey();
			if (SBUtils.Unit.SwSLicenseKeySet() && !SBUtils.Unit.SwSPackageIncluded(6))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1u - SBUtils.Unit.GetTimeLen() != 0u)
				SBArcBase.Unit.TickCounter();
			int ErrorCode;
			TElCustomFileSystemAdapter v = this.CurrentFSAdapter();
			if (ReadOnly)
			{
				ErrorCode = v.GetFileStream(FileName, 1u, TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
				if (ErrorCode != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ErrorCode, FileName);
			}
			else
			{
				ErrorCode = v.GetFileStream(FileName, 3u, TSBFileShareMode.ssmExclusive, ref FWorkStream);
				if (ErrorCode != 0)
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(ErrorCode, FileName);
			}
			FIsReadOnly = ReadOnly;
			FOwnStream = true;
			try
			{
				this.InternalOpen();
				FOpened = true;
			}
			catch (Exception)
			{
				FWorkStream.Close();
				object TempObject = FWorkStream;
				SBUtils.Unit.FreeAndNil(ref TempObject);
				FWorkStream = (Stream)(TempObject);
				throw;
			}
		}
		
		/// <summary>
		/// Uses the caller's stream without taking ownership, so Close leaves it open. The stream
		/// must support seeking to its end, as InternalOpen reads the trailer there.
		/// </summary>
		public override void Open(Stream Stream)
		{
			SBUtils.Unit.CheckLicenseKey();
			if (SBUtils.Unit.SwSLicenseKeySet() && !SBUtils.Unit.SwSPackageIncluded(6))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (1u - SBUtils.Unit.GetTimeLen() != 0u)
				SBArcBase.Unit.TickCounter();
			FWorkStream = Stream;
			FIsReadOnly = false;
			FOwnStream = false;
			this.InternalOpen();
			FOpened = true;
		}
		
		/// <summary>
		/// Does nothing unless opened. Closes the work stream only if owned, frees the attributes
		/// and asks the current adapter to close its files.
		/// </summary>
		public override void Close()
		{
			if (!FOpened)
				return;
			if (FOwnStream)
			{
				FWorkStream.Close();
				FWorkStream = null;
				FOwnStream = false;
			}
			object TempObject = FAttributes;
			SBUtils.Unit.FreeAndNil(ref TempObject);
			FAttributes = (TElGZipFileAttributes)(TempObject);
			FOpened = false;
			this.CurrentFSAdapter().CloseAllFiles();
		}
		
		/// <summary>
		/// Sets FExtractionPath from the arguments: folder plus explicit file, folder plus the
		/// stored name, file alone, or neither. With neither, output must come from
		/// OnExtractionStreamNeeded. Clearing FExtractionStream keeps a stream from an earlier
		/// Extract(Stream) from being reused. A path that names a directory is rejected.
		/// </summary>
		public void Extract(string OutputPath = "", string OutputFile = "")
		{
			if (FNewArchive)
				throw new EElGZipError("Can't extract from new archive");
			FExtractionStream = null;
			if ((OutputPath != null ? OutputPath.Length : 0) > 0)
			{
				if ((OutputFile != null ? OutputFile.Length : 0) > 0)
					FExtractionPath = SBStrUtils.Unit.PathConcatenate(OutputPath, OutputFile);
				else
				{
					// The stored name comes from the archive, so the joined path must resolve
					// inside OutputPath; a stored name such as "../x" fails here.
					FExtractionPath = SBStrUtils.Unit.PathConcatenate(OutputPath, FAttributes.FileName);
					if (!IsPathInsideFolder(OutputPath, FExtractionPath))
						throw new EElGZipFatalError("Invalid path");
				}
				if (SBStrUtils.Unit.PathIsDirectory(FExtractionPath))
					throw new EElGZipFatalError("Not correctly set output file");
			}
			else if ((OutputFile != null ? OutputFile.Length : 0) > 0)
			{
				FExtractionPath = OutputFile;
				if (SBStrUtils.Unit.PathIsDirectory(FExtractionPath))
					throw new EElGZipFatalError("Not correctly set output file");
			}
			else
				FExtractionPath = "";
			this.InternalExtract();
		}
		
		/// <summary>
		/// Compares full paths ordinally after giving the folder a trailing separator, so
		/// "/data/out" does not match "/data/output/f". The second test accepts a target equal to
		/// the folder itself.
		/// </summary>
		private static bool IsPathInsideFolder(string Folder, string FilePath)
		{
			string BaseFull = System.IO.Path.GetFullPath(Folder);
			string TargetFull = System.IO.Path.GetFullPath(FilePath);
			char Last = BaseFull[BaseFull.Length - 1];
			if (Last != System.IO.Path.DirectorySeparatorChar && Last != System.IO.Path.AltDirectorySeparatorChar)
				BaseFull += System.IO.Path.DirectorySeparatorChar;
			return TargetFull.StartsWith(BaseFull, StringComparison.Ordinal)
				|| string.Equals(TargetFull + System.IO.Path.DirectorySeparatorChar, BaseFull, StringComparison.Ordinal);
		}
		
		/// <summary>
		/// Writes into the caller's stream. DoExtractionStreamNeeded marks it as not owned, so it
		/// is not closed afterwards.
		/// </summary>
		public void Extract(Stream Stream)
		{
			if (FNewArchive)
				throw new EElGZipError("Can't extract from new archive");
			FExtractionStream = Stream;
			FExtractionPath = "";
			this.InternalExtract();
		}
		
		/// <summary>
		/// Runs a full extraction with output discarded and CRC mismatches recorded instead of
		/// prompted. Returns true only if no mismatch was seen and no exception got this far.
		/// Exceptions the shared handler claims are rethrown. The previous discard setting is
		/// restored in every case.
		/// </summary>
		public bool CheckArchive()
		{
			bool Result = false;
			FCheckingArchive = true;
			FArchiveCheckFailed = false;
			bool OldDiscard = FDiscardOutput;
			FDiscardOutput = true;
			try
			{
				this.Extract("", "");
				Result = !FArchiveCheckFailed;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
					throw;
				else
					Result = false;
			}
			finally
			{
				FDiscardOutput = OldDiscard;
				FCheckingArchive = false;
			}
			return Result;
		}
		
		/// <summary>
		/// Class-reference object for creating readers by type; Instance is the single shared
		/// object built in the static constructor.
		/// </summary>
		public class MetaClass : TElBaseArchive.MetaClass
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
				return typeof(TElGZipReader);
			}
			
			public override object @new(TSBComponentBase AOwner)
			{
				return new TElGZipReader(AOwner);
			}
			
			public object @new()
			{
				return new TElGZipReader();
			}
		}
		/// <summary>
		/// Body size computed by InternalOpen; set only after a successful Open.
		/// </summary>
		public long CompressedSize
		{
			get
			{
				return FCompressedSize;
			}
		}
		
		public TElGZipFileAttributes Attributes
		{
			get
			{
				return FAttributes;
			}
		}
		
		/// <summary>
		/// Used by GZipArchiveError only when no OnArchiveError handler is attached.
		/// </summary>
		public bool IgnoreArchiveErrors
		{
			get
			{
				bool Result = false;
				Result = FIgnoreArchiveErrors;
				return Result;
			}
			set
			{
				FIgnoreArchiveErrors = value;
			}
		}
		
		/// <summary>
		/// An empty value is ignored by SetFilenamesCharset.
		/// </summary>
		public string FilenamesCharset
		{
			get
			{
				string Result = null;
				Result = FFilenamesCharset;
				return Result;
			}
			set
			{
				this.SetFilenamesCharset(value);
			}
		}
		
		/// <summary>
		/// Null means CurrentFSAdapter falls back to the default disk adapter.
		/// </summary>
		public TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				TElCustomFileSystemAdapter Result = default(TElCustomFileSystemAdapter);
				Result = FFileSystemAdapter;
				return Result;
			}
			set
			{
				this.SetFileSystemAdapter(value);
			}
		}
		
		/// <summary>
		/// Asked for an output stream when Extract gets neither a path nor a stream; the reader
		/// does not close the stream it returns.
		/// </summary>
		public event TSBGZipExtractionStreamNeededEvent OnExtractionStreamNeeded
		{
			add
			{
				Delegate TempDelegate = Delegate.Combine(FOnExtractionStreamNeeded, value);
				FOnExtractionStreamNeeded = (TSBGZipExtractionStreamNeededEvent)TempDelegate;
			}
			remove
			{
				Delegate TempDelegate = Delegate.Remove(FOnExtractionStreamNeeded, value);
				FOnExtractionStreamNeeded = (TSBGZipExtractionStreamNeededEvent)TempDelegate;
			}
		}
		
		/// <summary>
		/// Raised once per chunk with the compressed bytes done and the body total; setting Cancel
		/// aborts with a cancellation error.
		/// </summary>
		public event TSBGZipProgressEvent OnProgress
		{
			add
			{
				Delegate TempDelegate = Delegate.Combine(FOnProgress, value);
				FOnProgress = (TSBGZipProgressEvent)TempDelegate;
			}
			remove
			{
				Delegate TempDelegate = Delegate.Remove(FOnProgress, value);
				FOnProgress = (TSBGZipProgressEvent)TempDelegate;
			}
		}
		
		/// <summary>
		/// Handlers receive an event code and set one of the GZIP_ACTION values; without a handler
		/// the answer is abort.
		/// </summary>
		public event TSBGZipUserActionNeededEvent OnUserActionNeeded
		{
			add
			{
				Delegate TempDelegate = Delegate.Combine(FOnUserActionNeeded, value);
				FOnUserActionNeeded = (TSBGZipUserActionNeededEvent)TempDelegate;
			}
			remove
			{
				Delegate TempDelegate = Delegate.Remove(FOnUserActionNeeded, value);
				FOnUserActionNeeded = (TSBGZipUserActionNeededEvent)TempDelegate;
			}
		}
		
		/// <summary>
		/// Lets a handler decide whether to continue after an archive error, replacing the
		/// IgnoreArchiveErrors default.
		/// </summary>
		public event TSBGZipArchiveErrorEvent OnArchiveError
		{
			add
			{
				Delegate TempDelegate = Delegate.Combine(FOnArchiveError, value);
				FOnArchiveError = (TSBGZipArchiveErrorEvent)TempDelegate;
			}
			remove
			{
				Delegate TempDelegate = Delegate.Remove(FOnArchiveError, value);
				FOnArchiveError = (TSBGZipArchiveErrorEvent)TempDelegate;
			}
		}
		
		public override TElBaseArchive.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
