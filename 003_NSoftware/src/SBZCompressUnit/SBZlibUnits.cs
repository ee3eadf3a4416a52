using System;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace SBZCommonUnit
{
	/// <summary>
	/// A tree node of the deflate coder: frequency or code, and parent or length.
	/// </summary>
	public struct ct_data_s
	{
		public ushort fc;
		public ushort dl;
	}

	/// <summary>
	/// Per-stream state kept in TZStreamRec.@internal between calls: the coder set up by the
	/// init functions, and (for compression) output that did not fit the caller's buffer yet.
	/// A state created without an init call holds no coder, and the stream functions refuse it.
	/// </summary>
	public class internal_state_s
	{
		internal Deflater deflater;
		internal Inflater inflater;
		internal bool raw;
		internal byte[] pending = new byte[0];
		internal int pendingStart;
		internal int pendingCount;
		internal bool finishing;

		internal void AppendPending(byte[] buf, int count)
		{
			if (count <= 0) return;
			if (pendingStart + pendingCount + count > pending.Length)
			{
				byte[] n = new byte[Math.Max(pending.Length * 2, pendingCount + count + 4096)];
				Buffer.BlockCopy(pending, pendingStart, n, 0, pendingCount);
				pending = n;
				pendingStart = 0;
			}
			Buffer.BlockCopy(buf, 0, pending, pendingStart + pendingCount, count);
			pendingCount += count;
		}
	}

	public class __Global
	{
		public const int Z_OK = 0;
		public const int Z_STREAM_END = 1;
		public const int Z_NEED_DICT = 2;
		public const int Z_ERRNO = -1;
		public const int Z_STREAM_ERROR = -2;
		public const int Z_DATA_ERROR = -3;
		public const int Z_MEM_ERROR = -4;
		public const int Z_BUF_ERROR = -5;
		public const int Z_VERSION_ERROR = -6;
		public const int Z_NO_FLUSH = 0;
		public const int Z_PARTIAL_FLUSH = 1;
		public const int Z_SYNC_FLUSH = 2;
		public const int Z_FULL_FLUSH = 3;
		public const int Z_FINISH = 4;
		public const int Z_DEFLATED = 8;
		public const int DEF_MEM_LEVEL = 8;
		public const int Z_DEFAULT_STRATEGY = 0;
		public const int Z_DEFAULT_COMPRESSION = -1;
		public const int MAX_WBITS = 15;

		internal const string ZLIB_VERSION = "1.2.3";

		public static string zlibVersion()
		{
			return ZLIB_VERSION;
		}

		internal static bool VersionOK(string version)
		{
			return !string.IsNullOrEmpty(version) && version[0] == ZLIB_VERSION[0];
		}
	}
}

namespace SBZCompressUnit
{
	using SBZCommonUnit;

	/// <summary>
	/// The deflate side of the zlib interface. The coding itself is SharpZipLib's Deflater; a
	/// negative window size asks for raw deflate data, a positive one for the zlib header and
	/// Adler-32 trailer. Input is always taken whole; output that does not fit is kept and given
	/// out by the next calls.
	/// </summary>
	public class __Global
	{
		public const int Z_OK = SBZCommonUnit.__Global.Z_OK;
		public const int Z_STREAM_END = SBZCommonUnit.__Global.Z_STREAM_END;
		public const int Z_STREAM_ERROR = SBZCommonUnit.__Global.Z_STREAM_ERROR;
		public const int Z_BUF_ERROR = SBZCommonUnit.__Global.Z_BUF_ERROR;
		public const int Z_VERSION_ERROR = SBZCommonUnit.__Global.Z_VERSION_ERROR;
		public const int Z_NO_FLUSH = SBZCommonUnit.__Global.Z_NO_FLUSH;
		public const int Z_PARTIAL_FLUSH = SBZCommonUnit.__Global.Z_PARTIAL_FLUSH;
		public const int Z_SYNC_FLUSH = SBZCommonUnit.__Global.Z_SYNC_FLUSH;
		public const int Z_FULL_FLUSH = SBZCommonUnit.__Global.Z_FULL_FLUSH;
		public const int Z_FINISH = SBZCommonUnit.__Global.Z_FINISH;
		public const int Z_DEFLATED = SBZCommonUnit.__Global.Z_DEFLATED;
		public const int DEF_MEM_LEVEL = SBZCommonUnit.__Global.DEF_MEM_LEVEL;
		public const int Z_DEFAULT_STRATEGY = SBZCommonUnit.__Global.Z_DEFAULT_STRATEGY;
		public const int Z_DEFAULT_COMPRESSION = SBZCommonUnit.__Global.Z_DEFAULT_COMPRESSION;

		public static int deflateInit_(ref TZStreamRec strm, int level, string version)
		{
			return deflateInit2_(ref strm, level, Z_DEFLATED, SBZCommonUnit.__Global.MAX_WBITS, DEF_MEM_LEVEL, Z_DEFAULT_STRATEGY, version);
		}

		public static int deflateInit2_(ref TZStreamRec strm, int level, int method, int windowBits, int memLevel, int strategy, string version)
		{
			if (!SBZCommonUnit.__Global.VersionOK(version))
				return Z_VERSION_ERROR;
			if (strm == null || method != Z_DEFLATED)
				return Z_STREAM_ERROR;
			if (level == Z_DEFAULT_COMPRESSION)
				level = 6;
			if (level < 0 || level > 9)
				return Z_STREAM_ERROR;
			internal_state_s s = new internal_state_s();
			s.raw = windowBits < 0;
			s.deflater = new Deflater(level, s.raw);
			strm.@internal = s;
			strm.total_in = 0;
			strm.total_out = 0;
			strm.msg = null;
			strm.adler = 1;
			return Z_OK;
		}

		public static int deflate(ref TZStreamRec strm, int flush)
		{
			internal_state_s s = strm == null ? null : strm.@internal as internal_state_s;
			if (s == null || s.deflater == null || flush < 0 || flush > Z_FINISH)
				return Z_STREAM_ERROR;
			if (strm.avail_out <= 0 || (strm.next_in == null && strm.avail_in != 0))
				return Z_BUF_ERROR;
			byte[] tmp = new byte[65536];
			int n;
			if (strm.avail_in > 0 && !s.finishing)
			{
				byte[] input = new byte[strm.avail_in];
				Buffer.BlockCopy(strm.next_in, (int)strm.next_in_index, input, 0, strm.avail_in);
				s.deflater.SetInput(input, 0, input.Length);
				while (!s.deflater.IsNeedingInput)
				{
					n = s.deflater.Deflate(tmp, 0, tmp.Length);
					s.AppendPending(tmp, n);
				}
				strm.next_in_index += (uint)strm.avail_in;
				strm.total_in += strm.avail_in;
				strm.avail_in = 0;
			}
			if (flush == Z_FINISH && !s.finishing)
			{
				s.finishing = true;
				s.deflater.Finish();
			}
			else if (flush != Z_NO_FLUSH && !s.finishing)
				s.deflater.Flush();
			if (flush != Z_NO_FLUSH || s.finishing)
			{
				do
				{
					n = s.deflater.Deflate(tmp, 0, tmp.Length);
					s.AppendPending(tmp, n);
				}
				while (n > 0);
			}
			strm.adler = (uint)s.deflater.Adler;
			int count = Math.Min(strm.avail_out, s.pendingCount);
			Buffer.BlockCopy(s.pending, s.pendingStart, strm.next_out, (int)strm.next_out_index, count);
			s.pendingStart += count;
			s.pendingCount -= count;
			if (s.pendingCount == 0)
				s.pendingStart = 0;
			strm.next_out_index += (uint)count;
			strm.avail_out -= count;
			strm.total_out += count;
			if (s.finishing && s.deflater.IsFinished && s.pendingCount == 0)
				return Z_STREAM_END;
			return Z_OK;
		}

		public static int deflateReset(ref TZStreamRec strm)
		{
			internal_state_s s = strm == null ? null : strm.@internal as internal_state_s;
			if (s == null || s.deflater == null)
				return Z_STREAM_ERROR;
			s.deflater.Reset();
			s.pendingStart = 0;
			s.pendingCount = 0;
			s.finishing = false;
			strm.total_in = 0;
			strm.total_out = 0;
			return Z_OK;
		}

		public static int deflateEnd(ref TZStreamRec strm)
		{
			internal_state_s s = strm == null ? null : strm.@internal as internal_state_s;
			if (s == null || s.deflater == null)
				return Z_STREAM_ERROR;
			strm.@internal = null;
			return Z_OK;
		}
	}
}

namespace SBZUncompressUnit
{
	using SBZCommonUnit;

	/// <summary>
	/// The inflate side of the zlib interface over SharpZipLib's Inflater. avail_in is left at
	/// the input the inflater has not read yet, so callers loop until it reaches zero.
	/// Deflate64 data (the stream's deflate64 flag) is not decoded: such a stream reports
	/// Z_DATA_ERROR with a message.
	/// </summary>
	public class __Global
	{
		public const int Z_OK = SBZCommonUnit.__Global.Z_OK;
		public const int Z_STREAM_END = SBZCommonUnit.__Global.Z_STREAM_END;
		public const int Z_NEED_DICT = SBZCommonUnit.__Global.Z_NEED_DICT;
		public const int Z_STREAM_ERROR = SBZCommonUnit.__Global.Z_STREAM_ERROR;
		public const int Z_DATA_ERROR = SBZCommonUnit.__Global.Z_DATA_ERROR;
		public const int Z_BUF_ERROR = SBZCommonUnit.__Global.Z_BUF_ERROR;
		public const int Z_VERSION_ERROR = SBZCommonUnit.__Global.Z_VERSION_ERROR;
		public const int Z_NO_FLUSH = SBZCommonUnit.__Global.Z_NO_FLUSH;
		public const int Z_FINISH = SBZCommonUnit.__Global.Z_FINISH;

		public static int inflateInit_(ref TZStreamRec strm, string version)
		{
			return inflateInit2_(ref strm, SBZCommonUnit.__Global.MAX_WBITS, version);
		}

		public static int inflateInit2_(ref TZStreamRec strm, int windowBits, string version)
		{
			if (!SBZCommonUnit.__Global.VersionOK(version))
				return Z_VERSION_ERROR;
			if (strm == null)
				return Z_STREAM_ERROR;
			internal_state_s s = new internal_state_s();
			s.raw = windowBits < 0;
			s.inflater = new Inflater(s.raw);
			strm.@internal = s;
			strm.total_in = 0;
			strm.total_out = 0;
			strm.msg = null;
			strm.adler = 1;
			return Z_OK;
		}

		public static int inflateReset(ref TZStreamRec strm)
		{
			internal_state_s s = strm == null ? null : strm.@internal as internal_state_s;
			if (s == null || s.inflater == null)
				return Z_STREAM_ERROR;
			s.inflater.Reset();
			strm.total_in = 0;
			strm.total_out = 0;
			strm.msg = null;
			return Z_OK;
		}

		public static int inflate(ref TZStreamRec strm, int flush)
		{
			internal_state_s s = strm == null ? null : strm.@internal as internal_state_s;
			if (s == null || s.inflater == null)
				return Z_STREAM_ERROR;
			if (strm.deflate64)
			{
				strm.msg = "Deflate64 data is not supported";
				return Z_DATA_ERROR;
			}
			if (strm.next_out == null || strm.avail_out <= 0 || (strm.next_in == null && strm.avail_in != 0))
				return Z_BUF_ERROR;
			int given = strm.avail_in;
			try
			{
				if (s.inflater.IsNeedingInput && strm.avail_in > 0)
				{
					byte[] input = new byte[strm.avail_in];
					Buffer.BlockCopy(strm.next_in, (int)strm.next_in_index, input, 0, strm.avail_in);
					s.inflater.SetInput(input, 0, input.Length);
				}
				int produced = 0;
				while (produced < strm.avail_out)
				{
					int n = s.inflater.Inflate(strm.next_out, (int)strm.next_out_index + produced, strm.avail_out - produced);
					if (n <= 0)
						break;
					produced += n;
				}
				int remaining = s.inflater.IsNeedingInput ? 0 : Math.Min(given, s.inflater.RemainingInput);
				if (s.inflater.IsFinished)
					remaining = Math.Min(given, s.inflater.RemainingInput);
				int consumed = given - remaining;
				strm.next_in_index += (uint)consumed;
				strm.avail_in = remaining;
				strm.total_in += consumed;
				strm.next_out_index += (uint)produced;
				strm.avail_out -= produced;
				strm.total_out += produced;
				strm.adler = (uint)s.inflater.Adler;
				if (s.inflater.IsFinished)
					return Z_STREAM_END;
				if (s.inflater.IsNeedingDictionary)
					return Z_NEED_DICT;
				if (produced == 0 && consumed == 0)
					return Z_BUF_ERROR;
				return Z_OK;
			}
			catch (Exception E)
			{
				strm.msg = E.Message;
				return Z_DATA_ERROR;
			}
		}

		public static int inflateEnd(ref TZStreamRec strm)
		{
			internal_state_s s = strm == null ? null : strm.@internal as internal_state_s;
			if (s == null || s.inflater == null)
				return Z_STREAM_ERROR;
			strm.@internal = null;
			return Z_OK;
		}
	}
}
