using System;
using System.IO;
using System.Text;

namespace SBStreams
{
	/// <summary>Stream helpers of the unit, as the library's files call them.</summary>
	public class __Global
	{
		public static long StreamSize(Stream S)
		{
			return S == null ? 0 : S.Length;
		}

		public static long StreamPosition(Stream S)
		{
			return S.Position;
		}

		public static void SetStreamPosition(Stream S, long Position)
		{
			S.Position = Position;
		}

		public static void StreamSetPosition(Stream S, long Position)
		{
			S.Position = Position;
		}

		public static void StreamRewind(Stream S)
		{
			S.Position = 0;
		}

		/// <summary>Empties the stream (length 0).</summary>
		public static void StreamClear(Stream S)
		{
			S.SetLength(0);
		}

		/// <summary>All of the stream from its start; the position is left at the end.</summary>
		public static byte[] StreamReadAll(Stream S)
		{
			S.Position = 0;
			return StreamReadAllFromCurrentPosition(S);
		}

		public static byte[] StreamReadAllFromCurrentPosition(Stream S)
		{
			MemoryStream m = new MemoryStream();
			S.CopyTo(m);
			return m.ToArray();
		}

		/// <summary>Reads up to Count bytes into Buffer at Offset (growing Buffer when it is too short),
		/// repeating Read until Count bytes arrive or the stream ends; returns the number read.</summary>
		public static int StreamRead(Stream S, ref byte[] Buffer, int Offset, int Count)
		{
			if (Buffer == null || Buffer.Length < Offset + Count)
				SBUtils.__Global.SetLength(ref Buffer, Offset + Count);
			int done = 0;
			while (done < Count)
			{
				int r = S.Read(Buffer, Offset + done, Count - done);
				if (r <= 0) break;
				done += r;
			}
			return done;
		}

		public static void StreamWrite(Stream S, byte[] Buffer)
		{
			if (Buffer != null && Buffer.Length > 0) S.Write(Buffer, 0, Buffer.Length);
		}

		public static void StreamWrite(Stream S, byte[] Buffer, int Offset, int Count)
		{
			if (Buffer != null && Count > 0) S.Write(Buffer, Offset, Count);
		}

		/// <summary>Writes the UTF-8 text and CRLF.</summary>
		public static void StreamWriteLn(Stream S, string Line)
		{
			StreamWrite(S, Encoding.UTF8.GetBytes((Line ?? "") + "\r\n"));
		}

		public static void CopyStream(Stream Source, Stream Dest, long Offset)
		{
			CopyStream(Source, Dest, Offset, Source.Length - Offset, false);
		}

		/// <summary>
		/// Copies Count bytes of Source from Offset to Dest's current position. With PreservePosition the source
		/// position is put back afterwards.
		/// </summary>
		public static void CopyStream(Stream Source, Stream Dest, long Offset, long Count, bool PreservePosition)
		{
			long old = Source.CanSeek ? Source.Position : 0;
			if (Source.CanSeek) Source.Position = Offset;
			byte[] buf = new byte[65536];
			while (Count > 0)
			{
				int r = Source.Read(buf, 0, (int)Math.Min(buf.Length, Count));
				if (r <= 0) break;
				Dest.Write(buf, 0, r);
				Count -= r;
			}
			if (PreservePosition && Source.CanSeek) Source.Position = old;
		}

		/// <summary>Copies Count bytes from Source's current position, for streams that cannot seek.</summary>
		public static void CopyStreamNoSeek(Stream Source, Stream Dest, long Count)
		{
			byte[] buf = new byte[65536];
			while (Count > 0)
			{
				int r = Source.Read(buf, 0, (int)Math.Min(buf.Length, Count));
				if (r <= 0) break;
				Dest.Write(buf, 0, r);
				Count -= r;
			}
		}
	}

	public class Unit : __Global
	{
	}

	/// <summary>A stream queued for sending: from Start on; FreeOnSent disposes it once sent.</summary>
	public class TElDataStream
	{
		public Stream Stream;
		public bool FreeOnSent;
		public long Start;

		public TElDataStream(Stream Stream) : this(Stream, false)
		{
		}

		/// <summary>A stream over a copy-free view of Data (empty when null), owned and closed once sent.</summary>
		public TElDataStream(byte[] Data) : this(new MemoryStream(Data ?? new byte[0], false), true)
		{
		}

		public TElDataStream(Stream Stream, bool FreeOnSent)
		{
			this.Stream = Stream;
			this.FreeOnSent = FreeOnSent;
			this.Start = Stream != null && Stream.CanSeek ? Stream.Position : 0;
		}
	}

	/// <summary>Reads the underlying Stream through a buffer.</summary>
	public class TElReadCachingStream
	{
		public Stream Stream;
		byte[] FCache = new byte[16384];
		int FCachePos, FCacheLen;

		public int Read(byte[] Buffer, int Offset, int Count)
		{
			int done = 0;
			while (done < Count)
			{
				if (FCachePos >= FCacheLen)
				{
					FCacheLen = Stream.Read(FCache, 0, FCache.Length);
					FCachePos = 0;
					if (FCacheLen <= 0) { FCacheLen = 0; break; }
				}
				int n = Math.Min(Count - done, FCacheLen - FCachePos);
				System.Buffer.BlockCopy(FCache, FCachePos, Buffer, Offset + done, n);
				FCachePos += n;
				done += n;
			}
			return done;
		}
	}

	/// <summary>Writes to the underlying Stream through a buffer; Flush passes on what is held.</summary>
	public class TElWriteCachingStream
	{
		public Stream Stream;
		MemoryStream FCache = new MemoryStream();

		public void Write(byte[] Buffer, int Offset, int Count)
		{
			FCache.Write(Buffer, Offset, Count);
			if (FCache.Length >= 16384) Flush();
		}

		public void Flush()
		{
			if (FCache.Length > 0)
			{
				Stream.Write(FCache.GetBuffer(), 0, (int)FCache.Length);
				FCache.SetLength(0);
			}
			Stream.Flush();
		}
	}
}
