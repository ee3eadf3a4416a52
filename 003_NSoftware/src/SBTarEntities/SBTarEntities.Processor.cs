namespace SBTarUtils
{
	public partial class __Global
	{
		/// <summary>
		/// The reverse of Dec2Oct: "0010" gives 8. Leading and trailing spaces and NULs, as TAR
		/// header fields carry them, are skipped; reading stops at the first other non-octal
		/// character. An empty field gives 0.
		/// </summary>
		public static long Oct2Dec(string Oct)
		{
			long Result = 0;
			if (Oct == null)
				return Result;
			int I = 0;
			while (I < Oct.Length && (Oct[I] == ' ' || Oct[I] == '\0'))
				I++;
			while (I < Oct.Length && Oct[I] >= '0' && Oct[I] <= '7')
			{
				Result = (Result << 3) + (Oct[I] - '0');
				I++;
			}
			return Result;
		}
	}
}

namespace SBArcTar
{
	/// <summary>
	/// Answers to the user-action event; the same codes the other archivers use
	/// (4097 go on, 4098 abort, 4099 retry, 4100 skip).
	/// </summary>
	public static class TSBExtractUserOption
	{
		public const int euoIgnore = 4097;
		public const int euoAbort = 4098;
		public const int euoRetry = 4099;
		public const int euoSkip = 4100;
	}

	/// <summary>
	/// The events that ask the user: an extraction error, an existing file, a file that cannot
	/// be created.
	/// </summary>
	public static class TSBUserActionEventType
	{
		public const int uaeExtractError = 4097;
		public const int uaeWriteConflict = 4100;
		public const int uaeOpenError = 4101;
	}

	/// <summary>
	/// Open-mode bits of the file system adapters' GetFileStream.
	/// </summary>
	public static class TSBFileAccessModes
	{
		public const uint famRead = 0x00000001;
		public const uint famWrite = 0x00000002;
		public const uint famCreateAlways = 0x00000004;
	}
}

namespace SBTarEntities
{
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Reads the headers of a TAR stream one entry per step: Process takes the stream, each
	/// DataAvailable call reads the next header and raises OnTarFileHeaderLoaded with it (the
	/// header's offset and size tell where the entry data starts), then skips the data.
	/// PAX extended headers ('x', their "path" record) and GNU long names ('L') give the name
	/// of the entry that follows; global PAX headers ('g') and GNU long link names ('K') are
	/// skipped. Two zero blocks or the
	/// end of the stream end the archive (Processed). A bad header checksum or a truncated
	/// header goes to OnArchiveError; without TryContinue it raises EElTarError.
	/// </summary>
	public class TElTarProcessor : SBBaseClasses.TSBDisposableBase
	{
		protected Stream FStream;
		protected bool FProcessed;
		protected string FPendingName;
		protected TSBTarFileHeaderLoadedEvent FOnTarFileHeaderLoaded;
		protected TSBTarArchiveErrorEvent FOnArchiveError;

		public const int TAR_ERROR_BAD_CHECKSUM = 1;
		public const int TAR_ERROR_TRUNCATED = 2;

		public TElTarProcessor() : base()
		{
			FStream = null;
			FProcessed = true;
			FPendingName = "";
		}

		public override void Destroy()
		{
			FStream = null;
			base.Destroy();
		}

		public void Process(Stream Stream)
		{
			FStream = Stream;
			FProcessed = FStream == null;
			FPendingName = "";
			if (!FProcessed && FStream.CanSeek)
				FStream.Position = 0;
		}

		private int ReadFull(byte[] Buffer, int Count)
		{
			int Total = 0;
			while (Total < Count)
			{
				int N = FStream.Read(Buffer, Total, Count - Total);
				if (N <= 0)
					break;
				Total += N;
			}
			return Total;
		}

		private void Skip(long Count)
		{
			if (Count <= 0)
				return;
			if (FStream.CanSeek)
				FStream.Seek(Count, SeekOrigin.Current);
			else
			{
				byte[] Buf = new byte[Math.Min(Count, 65536)];
				while (Count > 0)
				{
					int N = FStream.Read(Buf, 0, (int)Math.Min(Count, Buf.Length));
					if (N <= 0)
						break;
					Count -= N;
				}
			}
		}

		private void Error(int Code, string Message)
		{
			bool TryContinue = false;
			if (FOnArchiveError != null)
				FOnArchiveError(this, Code, Message, ref TryContinue);
			FProcessed = true;
			if (!TryContinue)
				throw new SBTarUtils.EElTarError(Message);
		}

		private static bool IsZeroBlock(byte[] Block)
		{
			for (int I = 0; I < Block.Length; I++)
				if (Block[I] != 0)
					return false;
			return true;
		}

		private static string PaxPath(byte[] Data)
		{
			// records are "<length> <key>=<value>\n"
			string Result = null;
			int P = 0;
			while (P < Data.Length)
			{
				int Sp = Array.IndexOf(Data, (byte)' ', P);
				if (Sp < 0)
					break;
				int Len;
				if (!int.TryParse(Encoding.ASCII.GetString(Data, P, Sp - P), out Len) || Len <= 0 || P + Len > Data.Length)
					break;
				string Rec = Encoding.UTF8.GetString(Data, Sp + 1, P + Len - Sp - 1).TrimEnd('\n');
				int Eq = Rec.IndexOf('=');
				if (Eq > 0 && Rec.Substring(0, Eq) == "path")
					Result = Rec.Substring(Eq + 1);
				P += Len;
			}
			return Result;
		}

		public void DataAvailable(string FileName, int Size)
		{
			if (FProcessed)
				return;
			byte[] Block = new byte[512];
			long Offset = FStream.CanSeek ? FStream.Position : 0;
			int Read = ReadFull(Block, 512);
			if (Read == 0 || (Read == 512 && IsZeroBlock(Block)))
			{
				FProcessed = true;
				return;
			}
			if (Read < 512)
			{
				Error(TAR_ERROR_TRUNCATED, "Unexpected end of archive");
				return;
			}
			TElTarFileHeader Header = new TElTarFileHeader();
			try
			{
				Header.Base.LoadFromBuffer(Block);
				if (Block[257] == (byte)'u' && Block[258] == (byte)'s' && Block[259] == (byte)'t' && Block[260] == (byte)'a' && Block[261] == (byte)'r')
				{
					byte[] UStarPart = new byte[255];
					System.Buffer.BlockCopy(Block, 257, UStarPart, 0, 255);
					Header.UStar = new TElUStarTarHeader();
					Header.UStar.LoadFromBuffer(UStarPart);
					Header.HasUStar = true;
				}
				long Stored = SBTarUtils.__Global.Oct2Dec(Encoding.ASCII.GetString(Block, 148, 8));
				long Sum = 0, SignedSum = 0;
				for (int I = 0; I < 512; I++)
				{
					byte B = (I >= 148 && I < 156) ? (byte)' ' : Block[I];
					Sum += B;
					SignedSum += (sbyte)B;
				}
				if (Stored != Sum && Stored != SignedSum)
				{
					Error(TAR_ERROR_BAD_CHECKSUM, "Invalid TAR header checksum");
					return;
				}
				long DataSize = SBTarUtils.__Global.Oct2Dec(Encoding.ASCII.GetString(Block, 124, 12));
				long Padded = (DataSize + 511) / 512 * 512;
				char TypeFlag = (char)Block[156];
				if (TypeFlag == 'x' || TypeFlag == 'L' || TypeFlag == 'K' || TypeFlag == 'g')
				{
					byte[] Data = new byte[DataSize];
					if (ReadFull(Data, (int)DataSize) < DataSize)
					{
						Error(TAR_ERROR_TRUNCATED, "Unexpected end of archive");
						return;
					}
					Skip(Padded - DataSize);
					if (TypeFlag == 'x')
					{
						string Path = PaxPath(Data);
						if (Path != null)
							FPendingName = Path;
					}
					else if (TypeFlag == 'L')
						FPendingName = Encoding.UTF8.GetString(Data).TrimEnd('\0');
					return;
				}
				Header.LocalHeaderOffset = Offset;
				Header.LocalHeaderSize = 512;
				Header.FileSize = DataSize;
				string Name = FPendingName;
				FPendingName = "";
				if (FOnTarFileHeaderLoaded != null)
					FOnTarFileHeaderLoaded(this, Header, Name);
				// directories, links and devices carry no data
				if (TypeFlag != '1' && TypeFlag != '2' && TypeFlag != '3' && TypeFlag != '4' && TypeFlag != '5' && TypeFlag != '6')
					Skip(Padded);
			}
			finally
			{
				Header.Free();
			}
		}

		public bool Processed
		{
			get
			{
				return FProcessed;
			}
		}

		public event TSBTarFileHeaderLoadedEvent OnTarFileHeaderLoaded
		{
			add { FOnTarFileHeaderLoaded = (TSBTarFileHeaderLoadedEvent)Delegate.Combine(FOnTarFileHeaderLoaded, value); }
			remove { FOnTarFileHeaderLoaded = (TSBTarFileHeaderLoadedEvent)Delegate.Remove(FOnTarFileHeaderLoaded, value); }
		}

		public event TSBTarArchiveErrorEvent OnArchiveError
		{
			add { FOnArchiveError = (TSBTarArchiveErrorEvent)Delegate.Combine(FOnArchiveError, value); }
			remove { FOnArchiveError = (TSBTarArchiveErrorEvent)Delegate.Remove(FOnArchiveError, value); }
		}
	}
}

namespace SBArcTar
{
	public partial class TElTarWriter
	{
		/// <summary>
		/// Writes one new entry into the temporary tar: its header (with a PAX or UStar name as
		/// the writer is set), then, for files, the data from its compression stream padded to
		/// whole 512-byte blocks. The entry then counts as written, at the offset of its header.
		/// </summary>
		protected internal void InternalCompressEntry(TElTarArchiveDirectoryEntry Entry)
		{
			bool DoCompress = false;
			if (!Entry.Process)
				return;
			DoCompressionStart(Entry, ref DoCompress);
			if (!DoCompress)
			{
				Entry.Process = false;
				if (!Entry.IsDirectory)
					FOverallProcessed += Entry.FileSize;
				return;
			}
			if (!Entry.IsDirectory)
				InternalBeginCompression(Entry);
			if (!Entry.SaveHeaderToStream(FOutputTempStream, FUsePax, FUseUStar))
				throw new SBTarUtils.EElTarError("Cannot write the entry header");
			Entry.LocalHeaderOffset = FOutputTempStream.Position - 512;
			Entry.LocalHeaderSize = 512;
			if (!Entry.IsDirectory)
			{
				while (FProcessed < Entry.FileSize)
				{
					ulong Before = FProcessed;
					InternalUpdateCompression(Entry);
					if (FProcessed == Before)
						throw new SBTarUtils.EElTarError("Unexpected end of the entry data");
				}
				InternalFinishCompression(Entry);
				int Pad = (int)((512 - (long)(FProcessed % 512)) % 512);
				if (Pad > 0)
					FOutputTempStream.Write(new byte[Pad], 0, Pad);
				FOverallProcessed += Entry.FileSize;
			}
			Entry.FAlreadyCompressed = true;
			FEntryCounter++;
			DoCompressionFinished(Entry);
		}
	}
}
