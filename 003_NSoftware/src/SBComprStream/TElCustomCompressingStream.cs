using System;
using System.IO;

namespace SBComprStream
{
	/// <summary>
	/// Read-only stream that reads its source (Count bytes from the current position, or the
	/// rest of the source when Count is 0), passes each block through CompressNextChunk and gives
	/// the result out through Read; after the last source byte, FinalizeCompression adds the
	/// trailing output. The base hooks copy the data through unchanged. The counterpart of
	/// TElCustomDecompressingStream.
	/// </summary>
	public class TElCustomCompressingStream : Stream
	{
		private Stream FSourceStream;
		private long FCount;
		private long FRead;
		private long FWritten;
		private byte[] FSpool;
		private int FSpoolStart;
		private bool FInitialized;
		private bool FFinalized;
		private bool FReleaseSourceStream;

		protected virtual void InitializeCompression()
		{
		}

		protected virtual byte[] CompressNextChunk(byte[] Buffer, int StartIndex, int Size)
		{
			return SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
		}

		protected virtual byte[] FinalizeCompression()
		{
			return SBUtils.__Global.EmptyArray();
		}

		public TElCustomCompressingStream(Stream SourceStream, long Count = 0, bool ReleaseSourceStream = false)
		{
			FSourceStream = SourceStream;
			if (Count == 0 && SourceStream != null && SourceStream.CanSeek)
				FCount = SourceStream.Length - SourceStream.Position;
			else
				FCount = Count;
			FRead = 0;
			FWritten = 0;
			FSpool = SBUtils.__Global.EmptyArray();
			FSpoolStart = 0;
			FInitialized = false;
			FFinalized = false;
			FReleaseSourceStream = ReleaseSourceStream;
		}

		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
				Destroy();
			base.Dispose(Disposing);
		}

		public virtual void Destroy()
		{
			if (FReleaseSourceStream && FSourceStream != null)
			{
				FSourceStream.Dispose();
				FSourceStream = null;
			}
			FSpool = null;
		}

		private bool FillSpool()
		{
			if (FFinalized)
				return false;
			if (!FInitialized)
			{
				InitializeCompression();
				FInitialized = true;
			}
			byte[] Chunk;
			byte[] Buf = new byte[65536];
			int ToRead = (int)Math.Min(Buf.Length, FCount - FRead);
			int N = ToRead > 0 ? FSourceStream.Read(Buf, 0, ToRead) : 0;
			if (N > 0)
			{
				FRead += N;
				Chunk = CompressNextChunk(Buf, 0, N);
			}
			else
			{
				Chunk = FinalizeCompression();
				FFinalized = true;
			}
			FSpool = Chunk ?? SBUtils.__Global.EmptyArray();
			FSpoolStart = 0;
			return true;
		}

		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int Result = 0;
			while (Result < Count)
			{
				if (FSpool == null || FSpoolStart >= FSpool.Length)
				{
					if (!FillSpool())
						break;
					continue;
				}
				int N = Math.Min(Count - Result, FSpool.Length - FSpoolStart);
				System.Buffer.BlockCopy(FSpool, FSpoolStart, Buffer, Offset + Result, N);
				FSpoolStart += N;
				Result += N;
			}
			FWritten += Result;
			return Result;
		}

		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			throw new NotSupportedException("Stream does not support writing");
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { return FWritten; } }
		public override long Position { get { return FWritten; } set { } }
		public override void Flush() { }
		public override long Seek(long Offset, SeekOrigin Origin) { return FWritten; }
		public override void SetLength(long Value) { }

		public Stream SourceStream
		{
			get
			{
				return FSourceStream;
			}
		}
	}
}
