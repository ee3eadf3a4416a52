using System;
using System.IO;
using System.Runtime.CompilerServices;
using ICSharpCode.SharpZipLib.BZip2;
using SBBzip2Types;

namespace SBBzlib
{
	/// <summary>
	/// The bzip2 stream interface (init, compress or decompress step, end) over a bz_stream whose
	/// buffers are TSBByteArrayPointer. The block coding is SharpZipLib's BZip2 streams. Input is
	/// taken whole on each call; output that does not fit avail_out is kept for the next calls.
	/// The decoder reads whole blocks, so it decodes again from the start of what it was given
	/// each time new input arrives and hands out only the bytes it has not given before.
	/// </summary>
	public class __Global
	{
		public const int BZ_RUN = 0;
		public const int BZ_FLUSH = 1;
		public const int BZ_FINISH = 2;
		public const int BZ_OK = 0;
		public const int BZ_RUN_OK = 1;
		public const int BZ_FLUSH_OK = 2;
		public const int BZ_FINISH_OK = 3;
		public const int BZ_STREAM_END = 4;
		public const int BZ_SEQUENCE_ERROR = -1;
		public const int BZ_PARAM_ERROR = -2;
		public const int BZ_MEM_ERROR = -3;
		public const int BZ_DATA_ERROR = -4;
		public const int BZ_DATA_ERROR_MAGIC = -5;
		public const int BZ_IO_ERROR = -6;
		public const int BZ_UNEXPECTED_EOF = -7;
		public const int BZ_OUTBUFF_FULL = -8;
		public const int BZ_CONFIG_ERROR = -9;

		private class TBzState
		{
			public bool Compressing;
			public MemoryStream Sink;
			public BZip2OutputStream Encoder;
			public bool Finished;
			public MemoryStream Input;
			public long Decoded;
			public bool EndSeen;
			public byte[] Pending = new byte[0];
			public int PendingStart;
			public int PendingCount;

			public void Append(byte[] buf, int index, int count)
			{
				if (count <= 0) return;
				if (PendingStart + PendingCount + count > Pending.Length)
				{
					byte[] n = new byte[Math.Max(Pending.Length * 2, PendingCount + count + 4096)];
					Buffer.BlockCopy(Pending, PendingStart, n, 0, PendingCount);
					Pending = n;
					PendingStart = 0;
				}
				Buffer.BlockCopy(buf, index, Pending, PendingStart + PendingCount, count);
				PendingCount += count;
			}
		}

		private static readonly ConditionalWeakTable<bz_stream, TBzState> States = new ConditionalWeakTable<bz_stream, TBzState>();

		private static TBzState GetState(bz_stream strm)
		{
			TBzState s;
			if (strm == null || !States.TryGetValue(strm, out s))
				return null;
			return s;
		}

		private static byte[] TakeInput(bz_stream strm)
		{
			byte[] input = new byte[Math.Max(0, strm.avail_in)];
			for (int i = 0; i < input.Length; i++)
				input[i] = strm.next_in.GetData(i);
			if (input.Length > 0)
			{
				strm.next_in.IncOffset(input.Length);
				AddTotal(ref strm.total_in_lo32, ref strm.total_in_hi32, input.Length);
			}
			strm.avail_in = 0;
			return input;
		}

		private static void AddTotal(ref int lo, ref int hi, int count)
		{
			ulong t = ((ulong)(uint)hi << 32) | (uint)lo;
			t += (ulong)count;
			lo = (int)(uint)t;
			hi = (int)(uint)(t >> 32);
		}

		private static void GiveOutput(bz_stream strm, TBzState s)
		{
			int count = Math.Min(strm.avail_out, s.PendingCount);
			for (int i = 0; i < count; i++)
				strm.next_out.SetData(s.Pending[s.PendingStart + i], i);
			strm.next_out.IncOffset(count);
			s.PendingStart += count;
			s.PendingCount -= count;
			if (s.PendingCount == 0)
				s.PendingStart = 0;
			strm.avail_out -= count;
			AddTotal(ref strm.total_out_lo32, ref strm.total_out_hi32, count);
		}

		private static void DrainSink(TBzState s)
		{
			if (s.Sink.Length > 0)
			{
				s.Append(s.Sink.GetBuffer(), 0, (int)s.Sink.Length);
				s.Sink.SetLength(0);
			}
		}

		public static int BZ2_bzCompressInit(bz_stream strm, int blockSize100k, int verbosity, int workFactor)
		{
			if (strm == null || blockSize100k < 1 || blockSize100k > 9 || workFactor < 0 || workFactor > 250)
				return BZ_PARAM_ERROR;
			TBzState s = new TBzState();
			s.Compressing = true;
			s.Sink = new MemoryStream();
			s.Encoder = new BZip2OutputStream(s.Sink, blockSize100k);
			s.Encoder.IsStreamOwner = false;
			States.AddOrUpdate(strm, s);
			strm.total_in_lo32 = strm.total_in_hi32 = 0;
			strm.total_out_lo32 = strm.total_out_hi32 = 0;
			return BZ_OK;
		}

		public static int BZ2_bzCompress(bz_stream strm, int action)
		{
			TBzState s = GetState(strm);
			if (s == null || !s.Compressing)
				return BZ_PARAM_ERROR;
			if (action != BZ_RUN && action != BZ_FLUSH && action != BZ_FINISH)
				return BZ_PARAM_ERROR;
			if (s.Finished)
			{
				if (action != BZ_FINISH || strm.avail_in != 0)
					return BZ_SEQUENCE_ERROR;
			}
			else if (strm.avail_in > 0)
			{
				byte[] input = TakeInput(strm);
				s.Encoder.Write(input, 0, input.Length);
			}
			if (action == BZ_FINISH && !s.Finished)
			{
				s.Encoder.Dispose();
				s.Finished = true;
			}
			DrainSink(s);
			GiveOutput(strm, s);
			if (action == BZ_RUN)
				return BZ_RUN_OK;
			if (action == BZ_FLUSH)
				return BZ_FLUSH_OK;
			return s.PendingCount == 0 ? BZ_STREAM_END : BZ_FINISH_OK;
		}

		public static int BZ2_bzCompressEnd(bz_stream strm)
		{
			TBzState s = GetState(strm);
			if (s == null || !s.Compressing)
				return BZ_PARAM_ERROR;
			if (!s.Finished)
				s.Encoder.Dispose();
			States.Remove(strm);
			return BZ_OK;
		}

		public static int BZ2_bzDecompressInit(bz_stream strm, int verbosity, bool small)
		{
			if (strm == null || verbosity < 0 || verbosity > 4)
				return BZ_PARAM_ERROR;
			TBzState s = new TBzState();
			s.Input = new MemoryStream();
			States.AddOrUpdate(strm, s);
			strm.total_in_lo32 = strm.total_in_hi32 = 0;
			strm.total_out_lo32 = strm.total_out_hi32 = 0;
			return BZ_OK;
		}

		public static int BZ2_bzDecompress(bz_stream strm)
		{
			TBzState s = GetState(strm);
			if (s == null || s.Compressing)
				return BZ_PARAM_ERROR;
			if (strm.avail_in > 0 && !s.EndSeen)
			{
				byte[] input = TakeInput(strm);
				s.Input.Write(input, 0, input.Length);
				byte[] all = s.Input.GetBuffer();
				int len = (int)s.Input.Length;
				if (len >= 4 && (all[0] != (byte)'B' || all[1] != (byte)'Z' || all[2] != (byte)'h' || all[3] < (byte)'1' || all[3] > (byte)'9'))
					return BZ_DATA_ERROR_MAGIC;
				long total = 0;
				byte[] buf = new byte[65536];
				try
				{
					using (BZip2InputStream dec = new BZip2InputStream(new MemoryStream(all, 0, len, false)))
					{
						int n;
						while ((n = dec.Read(buf, 0, buf.Length)) > 0)
						{
							long skip = Math.Max(0, Math.Min(n, s.Decoded - total));
							total += n;
							if (n > skip)
							{
								s.Append(buf, (int)skip, (int)(n - skip));
								s.Decoded = total;
							}
						}
					}
					s.EndSeen = true;
				}
				catch (EndOfStreamException)
				{
					// the rest of the stream has not arrived yet
				}
				catch (Exception)
				{
					return BZ_DATA_ERROR;
				}
			}
			GiveOutput(strm, s);
			if (s.EndSeen && s.PendingCount == 0)
				return BZ_STREAM_END;
			return BZ_OK;
		}

		public static int BZ2_bzDecompressEnd(bz_stream strm)
		{
			TBzState s = GetState(strm);
			if (s == null || s.Compressing)
				return BZ_PARAM_ERROR;
			States.Remove(strm);
			return BZ_OK;
		}
	}
}
