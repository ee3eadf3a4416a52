/*
 * Writes a single-member gzip archive. Add copies a file or stream into an in-memory input stream
 * and fills the header attributes, and Compress then picks a destination: a given stream, a newly
 * created file, or the reader's own work stream rewritten from offset zero. InternalCompress
 * writes the header, then feeds the input through one compressing unit in blocks of up to 65536
 * bytes while reporting progress, then writes the CRC32 and size trailer. When nothing was added,
 * the input comes from the OnCompressionStreamNeeded handler instead. FInputStream, FFileSize,
 * FAttributes and FProcessed are shared across these steps, so Add or the handler must supply
 * input before Compress runs.
 */
using System;
using System.Security.Cryptography;

using SBTypes;
using SBUtils;
using SBBaseClasses;
using SBArchiveCommon;
using SBBTypeDefs;
using SBGZipCommon;
using SBArcBase;
using SBArcUtils;
using SBGZipConst;
using SBCustomFSAdapter;

namespace SBArcGZip
{
	[PopulateAsyncMethods(true)]
	public class TElGZipWriter : TElGZipReader
	{
		/// <summary>
		/// Action codes exchanged with DoUserActionNeeded: Add and Compress compare the handler's
		/// reply against these three values and reject anything else.
		/// </summary>
		private const int ActionIgnore = 4097;
		private const int ActionCancel = 4098;
		private const int ActionRetry = 4099;
		private const int StageUnknown = 4101;
		private const int StageFileExists = 4098;
		/// <summary>
		/// Values written into the gzip header's operating-system byte, chosen in Add from the file
		/// system string of the source path.
		/// </summary>
		private const byte FileSystemFAT = 0;
		private const byte FileSystemNTFS = 11;
		private const byte FileSystemUnknown = 255;
		/// <summary>
		/// Mode values passed to the file system adapter: read for the source in Add, create for
		/// the destination file in Compress.
		/// </summary>
		private const uint FileModeRead = 1;
		private const uint FileModeCreate = 4;
		private const int FileSystemOK = 0;

		/// <summary>
		/// Uncompressed data registered by Add, always an in-memory copy; null means the data must
		/// come from OnCompressionStreamNeeded.
		/// </summary>
		protected internal System.IO.Stream FInputStream;
		/// <summary>
		/// True when output goes back into the work stream of the opened archive, which is then
		/// rewritten from offset zero and not closed afterwards.
		/// </summary>
		protected internal bool FSameArchive;
		protected internal System.IO.Stream FOutputStream;
		protected internal bool FOwnOutputStream;
		/// <summary>
		/// Output position at which this run began: zero when rewriting the same archive, otherwise
		/// the destination's position at the start.
		/// </summary>
		protected internal ulong FOutputStreamBeginOffset;
		protected internal uint FCompressionLevel;
		protected internal System.IO.Stream FCompressionStream;
		protected internal bool FOwnCompressionStream;
		protected internal uint FWorkFactor;
		/// <summary>
		/// Number of uncompressed bytes to read; the update loop stops once FProcessed reaches it.
		/// </summary>
		protected internal long FFileSize;
		protected internal TSBGZipCompressionStreamNeededEvent FOnCompressionStreamNeeded;
		/// <summary>
		/// Rebuilds the unit list with exactly one compressing unit bound to FOutputStream. The
		/// level must be 1 to 9, so the default 6 passes and 0 or 10 throws before any unit is
		/// created. Each unit is initialized in list order before any block is processed.
		/// </summary>
		protected internal void CreateCompressionProcessingUnits()
		{
			TElGZipWriter Self = this;
			Self.ClearProcessingUnits();
			if (FCompressionLevel < 1 || FCompressionLevel > 9)
			{
				throw new EElGZipError("Invalid compression level");
			}
			if (FWorkFactor < 0 || FWorkFactor > 250)
			{
				throw new EElGZipError("Invalid work factor");
			}
			this.FProcessingUnits.Add(null);
			this.FProcessingUnits[0] = new TElGZipCompressingUnit();
			((TElGZipCompressingUnit)(this.FProcessingUnits[0])).OutputStream = FOutputStream;
			((TElGZipCompressingUnit)(this.FProcessingUnits[0])).CompressionLevel = FCompressionLevel;
			int i = 0;
			int stop1 = this.FProcessingUnits.Count - 1;
			if (0 <= stop1)
				do
				{
					((TElGZipCompressingUnit)(this.FProcessingUnits[i])).InitializeProcessing();
				} while (i++ != stop1);
		}
		/// <summary>
		/// Resolves the input stream, sizes the job, creates the compressing unit, then writes the
		/// whole header in one Write call before any compressed data. The header is the 10 fixed
		/// bytes followed by the optional sections in the order the flags test them: extra field
		/// with a 2-byte length, zero-terminated name, zero-terminated comment, 2-byte header CRC.
		/// For example, an extra field of 4 bytes plus a name that FilenameToBytes turns into 5
		/// bytes gives 10 + 2 + 4 + 5 + 1 = 22 bytes.
		/// </summary>
		protected internal void InternalBeginCompression()
		{
			TElGZipWriter Self = this;
			byte[] Buf = null;
			byte[] Part = null;
			Self.DoCompressionStreamNeeded(ref FCompressionStream);
			if (FCompressionStream == null)
			{
				throw new EElGZipError("No input for compression");
			}
			// A stream from the handler is read from its current position, so only its remaining
			// bytes are counted; a stream from Add was rewound to zero and its size was already
			// set by Add.
			if (FInputStream == null)
			{
				FFileSize = FCompressionStream.Length - FCompressionStream.Position;
				FAttributes.FileSize = FFileSize;
			}
			Self.CreateCompressionProcessingUnits();
			// Process header.
			try
			{
				SBUtils.__Global.SetLength(ref Buf, 10);
				// gzip magic bytes followed by the deflate method code.
				Buf[0] = 0x1F;
				Buf[1] = 0x8B;
				Buf[2] = 0x08;
				Buf[3] = FAttributes.Flag;
				// Modification time as Unix seconds in a 4-byte field.
				Part = __Global.DecToBytes(SBUtils.__Global.DateTimeToUnixTime(FAttributes.ModifyTime), 4);
				SBUtils.__Global.SBMove(Part, 0, Buf, 4, 4);
				Buf[8] = FAttributes.ExtraFlag;
				Buf[9] = FAttributes.FileSystemCode;
				if (FAttributes.HasExtra)
				{
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + 2);
					Part = __Global.DecToBytes((FAttributes.ExtraField != null ? FAttributes.ExtraField.Length : 0), 2);
					Buf[(Buf != null ? Buf.Length : 0) - 2] = Part[0];
					Buf[(Buf != null ? Buf.Length : 0) - 1] = Part[1];
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + (FAttributes.ExtraField != null ? FAttributes.ExtraField.Length : 0));
					SBUtils.__Global.SBMove(FAttributes.ExtraField, 0, Buf, (Buf != null ? Buf.Length : 0) - (FAttributes.ExtraField != null ? FAttributes.ExtraField.Length : 0), (FAttributes.ExtraField != null ? FAttributes.ExtraField.Length : 0));
				}
				if (FAttributes.HasName)
				{
					Part = Self.FilenameToBytes(FAttributes.FileName);
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + (Part != null ? Part.Length : 0));
					SBUtils.__Global.SBMove(Part, 0, Buf, (Buf != null ? Buf.Length : 0) - (Part != null ? Part.Length : 0), (Part != null ? Part.Length : 0));
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + 1);
					Buf[(Buf != null ? Buf.Length : 0) - 1] = 0;
				}
				if (FAttributes.HasComment)
				{
					Part = Self.FilenameToBytes(FAttributes.Comment);
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + (Part != null ? Part.Length : 0));
					SBUtils.__Global.SBMove(Part, 0, Buf, (Buf != null ? Buf.Length : 0) - (Part != null ? Part.Length : 0), (Part != null ? Part.Length : 0));
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + 1);
					Buf[(Buf != null ? Buf.Length : 0) - 1] = 0;
				}
				if (FAttributes.HasCRC)
				{
					SBUtils.__Global.SetLength(ref Buf, (Buf != null ? Buf.Length : 0) + 2);
					Part = __Global.DecToBytes((long)(ulong)FAttributes.CRC16, 2);
					SBUtils.__Global.SBMove(Part, 0, Buf, (Buf != null ? Buf.Length : 0) - 2, 2);
				}
				FOutputStream.Write(Buf, 0, (Buf != null ? Buf.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref Part);
			}
			// Progress restarts at zero for the data phase, which InternalUpdateCompression
			// drives.
			FProcessed = 0;
		}
		/// <summary>
		/// Reads one block of at most 65536 bytes, or fewer near the end, and passes it to the
		/// single compressing unit. For example, with FFileSize 100000 and FProcessed 65536 the
		/// read is capped at 34464 bytes. ReadCount goes to ProcessBlock by reference, and the
		/// value it holds afterwards is what advances FProcessed.
		/// </summary>
		protected internal void InternalUpdateCompression()
		{
			TElGZipWriter Self = this;
			int ReadCount;
			bool Cancel = false;
			ReadCount = 65536;
			if (ReadCount > FFileSize - (long)(FProcessed))
			{
				ReadCount = (int)(FFileSize - (long)(FProcessed));
			}
			ReadCount = FCompressionStream.Read(FBuffer, 0, ReadCount);
			((TElGZipCompressingUnit)(FProcessingUnits[0])).ProcessBlock(FBuffer, 0, ref ReadCount);
			FProcessed = FProcessed + (ulong)(long)(ReadCount);
			// A handler that sets Cancel stops the job by exception. InternalCompress still runs
			// the finishing step in its finally block.
			Self.DoProgress(FProcessed, (ulong)(FFileSize), ref Cancel);
			if (Cancel)
			{
				throw new EElGZipOperationCancelledError("Synchronous operation has been cancelled");
			}
		}
		/// <summary>
		/// Finalizes every unit, takes the compressed size from the last unit and the CRC32 from
		/// the first, and then writes the trailer. With one unit both are the same object. The
		/// trailer is the CRC32 followed by the uncompressed size, each as a 4-byte value.
		/// </summary>
		protected internal void InternalFinishCompression()
		{
			TElGZipWriter Self = this;
			int i = 0;
			int Count = FProcessingUnits.Count;
			byte[] Buf = null;
			int stop2 = Count - 1;
			if (0 <= stop2)
				do
				{
					((TElGZipCompressingUnit)(FProcessingUnits[i])).FinalizeProcessing();
				} while (i++ != stop2);
			FCompressedSize = (long)(((TElGZipCompressingUnit)(FProcessingUnits[Count - 1])).WrittenData);
			FAttributes.CRC32 = ((TElGZipCompressingUnit)(FProcessingUnits[0])).CRC32;
			try
			{
				Buf = __Global.DecToBytes((long)(ulong)FAttributes.CRC32, 4);
				FOutputStream.Write(Buf, 0, (Buf != null ? Buf.Length : 0));
				Buf = __Global.DecToBytes(FAttributes.FileSize, 4);
				FOutputStream.Write(Buf, 0, (Buf != null ? Buf.Length : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			// The units are cleared after the trailer, so a following run starts with no stale
			// unit.
			Self.ClearProcessingUnits();
			// Only a stream this writer owns is closed. Both input paths in
			// DoCompressionStreamNeeded clear the flag, so an added or handler-supplied stream is
			// left open.
			if ((FOwnCompressionStream) && FCompressionStream != null)
			{
				FCompressionStream.Close();
				object Obj = FCompressionStream;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FCompressionStream = (System.IO.Stream)Obj;
			}
		}
		/// <summary>
		/// Runs the begin, update and finish steps against FOutputStream, which the Compress
		/// overloads must set first. It allocates the shared 64 KB read buffer that
		/// InternalUpdateCompression fills.
		/// </summary>
		protected internal void InternalCompress()
		{
			TElGZipWriter Self = this;
			SBUtils.__Global.SetLength(ref FBuffer, 65536);
			if (FSameArchive)
			{
				FOutputStreamBeginOffset = 0;
				FOutputStream.Seek(0, System.IO.SeekOrigin.Begin);
			}
			else
			{
				FOutputStreamBeginOffset = (ulong)(FOutputStream.Position);
			}
			Self.InternalBeginCompression();
			try
			{
				// An empty input (FFileSize 0) skips the loop, leaving a header followed directly
				// by the finishing output.
				while (FFileSize >= 0 && FProcessed < (ulong)FFileSize)
				{
					Self.InternalUpdateCompression();
				}
			}
			finally
			{
				Self.InternalFinishCompression();
			}
			// Truncating at the final position drops any old bytes past the new end, which matters
			// when a longer archive is rewritten in place.
			FOutputStream.SetLength(FOutputStream.Position);
		}
		/// <summary>
		/// Supplies the compression input: the stream added by Add, rewound to zero, or otherwise
		/// whatever the OnCompressionStreamNeeded handler returns. Stream is reset to null first,
		/// so no handler or no assignment yields null, and InternalBeginCompression then throws "No
		/// input for compression".
		/// </summary>
		protected internal void DoCompressionStreamNeeded(ref System.IO.Stream Stream)
		{
			TElGZipWriter Self = this;
			TElCustomFileSystemAdapter Adapter = Self.CurrentFSAdapter();
			Stream = null;
			if (FInputStream != null)
			{
				FOwnCompressionStream = false;
				Stream = FInputStream;
				Stream.Position = 0;
			}
			else
			{
				if (FOnCompressionStreamNeeded != null)
				{
					FOwnCompressionStream = false;
					FOnCompressionStreamNeeded(this, ref Stream);
				}
			}
		}
		/// <summary>
		/// Starts with no input or output stream, compression level 6 and work factor 30.
		/// </summary>
		public TElGZipWriter(TSBComponentBase AOwner) : base(AOwner)
		{
			// component fields
			FNewArchive = false;
			FInputStream = null;
			FOutputStream = null;
			FOwnOutputStream = false;
			FCompressionStream = null;
			FOwnCompressionStream = false;
			FOnCompressionStreamNeeded = null;
			FFileSize = 0;
			FCompressionLevel = 6;
			FWorkFactor = 30;
		}
		
		public TElGZipWriter() : this((TSBComponentBase)null)
		{
		}
		
		/// <summary>
		/// Drops the stream references without closing them. Owned output streams are already
		/// released by Compress(string).
		/// </summary>
		public override void Destroy()
		{
			FOutputStream = null;
			FCompressionStream = null;
			base.Destroy();
		}

		/// <summary>
		/// Creates new archive.
		/// </summary>
		public void CreateArchive()
		{
			// License checks run before any state changes, so a failure leaves the writer
			// untouched.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(6))
			{
				throw new EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			// Marks the writer opened as a new archive with fresh attributes and no streams.
			// Compress then needs an explicit destination, because there is no work stream to
			// rewrite.
			FNewArchive = true;
			FOpened = true;
			FOwnOutputStream = false;
			FInputStream = null;
			FOutputStream = null;
			FAttributes = new TElGZipFileAttributes();
		}
		
		/// <summary>
		/// Opens archive file for reading and modifying.
		/// </summary>
		/// <param name="FileName">Name of archive to open.</param>
		/// <param name="ReadOnly">If <c>True</c> archive will be opened in read-only mode.</param>
		public override void Open(string FileName, bool ReadOnly)
		{
			// Clears any input left from an earlier Add, so the opened archive counts as having no
			// file waiting to be compressed.
			base.Open(FileName, ReadOnly);
			FInputStream = null;
		}
		/// <summary>
		/// Opens archive in the given stream for reading and modifying.
		/// </summary>
		/// <param name="Stream">A stream containing an archive to open.</param>
		public override void Open(System.IO.Stream Stream)
		{
			base.Open(Stream);
			FInputStream = null;
		}
		/// <summary>
		/// Adds a files to archive.
		/// </summary>
		/// <param name="FileName">Name of the file to add.</param>
		public bool Add(string FileName)
		{
			TElGZipWriter Self = this;
			int Action;
			int Result;
			TElCustomFileSystemAdapter Adapter;
			TElVFSEntryInformation Info = null;
			System.IO.Stream FStream = null;
			object Obj;
			string disk;
			bool result = false;
			if (FInputStream != null || FWorkStream != null)
			{
				Action = ActionIgnore;
				Self.DoUserActionNeeded(StageUnknown, "Archive already contain a file", ref Action);
				if (Action == ActionCancel)
				{
					throw new EElGZipError("Archive already contain a file");
				}
				else
				{
					if (Action == ActionIgnore)
					{
						return result;
					}
					else
					{
						if (Action != ActionRetry)
						{
							throw new EElGZipError("Invalid action requested");
						}
					}
				}
			}
			Adapter = Self.CurrentFSAdapter();
			if (Adapter.FileExists(FileName))
			{
				// Placeholder passed by reference to GetFileStream, which receives the opened file
				// stream in its place.
				FStream = new System.IO.MemoryStream();
				try
				{
					Result = Adapter.GetFileStream(FileName, FileModeRead, TSBFileShareMode.ssmDenyWrite, ref FStream);
					if (Result != FileSystemOK)
					{
						SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Result, FileName);
					}
					System.IO.Stream Copy = new System.IO.MemoryStream();
					SBStreams.__Global.CopyStream(FStream, Copy, 0, FStream.Length, true);
					Copy.Position = 0;
					FInputStream = Copy;
				}
				finally
				{
					Obj = FStream;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FStream = (System.IO.Stream)Obj;
				}
				// The result has already been checked before the copy.
				if (Result != FileSystemOK)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Result, FileName);
				}
				Info = new TElVFSEntryInformation();
				try
				{
					if (Adapter.GetEntryInformation(FileName, Info) != FileSystemOK)
					{
						throw new EElGZipError("Invalid path");
					}
					FAttributes.ModifyTime = Info.DateModified;
				}
				finally
				{
					Obj = Info;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Info = (TElVFSEntryInformation)Obj;
				}
				// The name flag is set only when the path has a final component. A path ending in
				// a separator therefore writes no name section.
				if (SBStrUtils.__Global.PathLastComponent(FileName) != "")
				{
					FAttributes.FileName = SBStrUtils.__Global.PathLastComponent(FileName);
					FAttributes.HasName = true;
				}
				FAttributes.FileSize = FInputStream.Length;
				// The operating-system byte follows the file system string for the path's first
				// component: FAT or FAT32 map to the FAT code, NTFS to the NTFS code, anything
				// else to unknown.
				disk = GetDiskFileSystem(SBStrUtils.__Global.ZipPathFirstComponent(FileName));
				if (disk == "FAT" || disk == "FAT32")
				{
					FAttributes.FileSystemCode = FileSystemFAT;
				}
				else
				{
					if (disk == "NTFS")
					{
						FAttributes.FileSystemCode = FileSystemNTFS;
					}
					else
					{
						FAttributes.FileSystemCode = FileSystemUnknown;
					}
				}
				FFileSize = FInputStream.Length;
			}
			else
			{
				throw new EElGZipError("Invalid path");
			}
			result = true;
			return result;
		}
		/// <summary>
		/// Adds a files to archive.
		/// </summary>
		public bool Add(System.IO.Stream Stream, string FileName = "")
		{
			TElGZipWriter Self = this;
			int Action;
			bool result = false;
			if (FInputStream != null || FWorkStream != null)
			{
				Action = ActionIgnore;
				Self.DoUserActionNeeded(StageUnknown, "Archive already contain a file", ref Action);
				if (Action == ActionCancel)
				{
					throw new EElGZipError("Archive already contain a file");
				}
				else
				{
					if (Action == ActionIgnore)
					{
						return result;
					}
					else
					{
						if (Action != ActionRetry)
						{
							throw new EElGZipError("Invalid action requested");
						}
					}
				}
			}
			FInputStream = new System.IO.MemoryStream();
			SBStreams.__Global.CopyStream(Stream, FInputStream, 0, Stream.Length, true);
			FInputStream.Position = 0;
			if (SBStrUtils.__Global.PathLastComponent(FileName) != "")
			{
				FAttributes.FileName = SBStrUtils.__Global.PathLastComponent(FileName);
				FAttributes.HasName = true;
			}
			FAttributes.FileSize = FInputStream.Length;
			FAttributes.FileSystemCode = FileSystemNTFS;
			FFileSize = FInputStream.Length;
			result = true;
			return result;
		}
		/// <summary>
		/// Compresses an added file(s).
		/// </summary>
		/// <param name="Destination">A stream to write compressed data into.</param>
		public virtual void Compress(System.IO.Stream Destination)
		{
			TElGZipWriter Self = this;
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			if (Destination == null || FWorkStream == Destination)
			{
				if (!FOpened)
				{
					throw new EElGZipFatalError("Archive is not opened");
				}
				else
				{
					if (Self.NewArchive)
					{
						throw new EElGZipFatalError("For the new archive must be specified file or stream");
					}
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
			try
			{
				Self.InternalCompress();
			}
			finally
			{
				FOutputStream = null;
			}
		}
		/// <summary>
		/// Compresses an added file(s).
		/// </summary>
		/// <param name="Destination">A name of the archive to write results to.</param>
		public virtual void Compress(string Destination)
		{
			TElGZipWriter Self = this;
			int Action = 0;
			if (1 - SBUtils.__Global.GetTimeLen() != 0)
			{
				SBArcBase.__Global.TickCounter();
			}
			int Result;
			TElCustomFileSystemAdapter Adapter = Self.CurrentFSAdapter();
			if ((Destination != null ? Destination.Length : 0) == 0)
			{
				if (!FOpened)
				{
					throw new EElGZipFatalError("Archive is not opened");
				}
				else
				{
					if (Self.NewArchive)
					{
						throw new EElGZipFatalError("For the new archive must be specified file or stream");
					}
				}
				FSameArchive = true;
				FOutputStream = FWorkStream;
			}
			else
			{
				FSameArchive = false;
				if (Adapter.FileExists(Destination))
				{
					// Action starts at 0, so to overwrite an existing file the handler must reply
					// Ignore. Retry and an unchanged reply are both rejected as invalid.
					Self.DoUserActionNeeded(StageFileExists, "File already exists", ref Action);
					if (Action == ActionCancel)
					{
						throw new EElGZipFatalError("File already exists");
					}
					else
					{
						if (Action != ActionIgnore)
						{
							throw new EElGZipFatalError("Invalid action requested");
						}
					}
				}
				Result = Adapter.GetFileStream(Destination, FileModeCreate, TSBFileShareMode.ssmExclusive, ref FOutputStream);
				if (Result != FileSystemOK)
				{
					SBCustomFSAdapter.__Global.RaiseVFSAdapterError(Result, Destination);
				}
				FOwnOutputStream = true;
			}
			try
			{
				Self.InternalCompress();
			}
			finally
			{
				if (!FSameArchive)
				{
					FOutputStream.Close();
					object Obj = FOutputStream;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FOutputStream = (System.IO.Stream)Obj;
				}
			}
		}
		/// <summary>
		/// Compresses an added file(s).
		/// </summary>
		public virtual void Compress()
		{
			// Same as passing a null stream: the opened archive is recompressed into its own work
			// stream.
			Compress((System.IO.Stream)null);
		}
		/// <summary>
		/// Closes opened archive.
		/// </summary>
		public override void Close()
		{
			// Frees the in-memory input left by Add after the base class closes the archive, so a
			// later Add starts without the "already contain a file" prompt.
			base.Close();
			FNewArchive = false;
			if (FInputStream != null)
			{
				object Obj = FInputStream;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FInputStream = (System.IO.Stream)Obj;
			}
		}
		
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
		
		/// <summary>
		/// Handlers are combined, so several may be attached, and each receives the same stream
		/// reference in turn.
		/// </summary>
		public event TSBGZipCompressionStreamNeededEvent OnCompressionStreamNeeded
		{
			add
			{
				FOnCompressionStreamNeeded = Delegate.Combine(FOnCompressionStreamNeeded, value) as TSBGZipCompressionStreamNeededEvent;
			}
			remove
			{
				FOnCompressionStreamNeeded = Delegate.Remove(FOnCompressionStreamNeeded, value) as TSBGZipCompressionStreamNeededEvent;
			}
		}
		
		/// <summary>
		/// Factory singleton that reports TElGZipWriter as the actual type and builds new
		/// instances, with or without an owner; GetMetaClass returns it.
		/// </summary>
		public class MetaClass : TElGZipReader.MetaClass
		{
			public static readonly MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			protected MetaClass()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElGZipWriter);
			}
			
			public override object @new(TSBComponentBase AOwner)
			{
				return new TElGZipWriter(AOwner);
			}
			
			public object @new()
			{
				return new TElGZipWriter();
			}
		}
		
		public override TElBaseArchive.MetaClass GetMetaClass()
		{
			return TElGZipWriter.MetaClass.Instance;
		}
		
		/// <summary>
		/// Always reports "NTFS" whatever the argument, so Add always gets the NTFS
		/// operating-system code.
		/// </summary>
		private static string GetDiskFileSystem(string ADisk)
		{
			string result = "";
			result = "NTFS";

			return result;
		}
	}
}
