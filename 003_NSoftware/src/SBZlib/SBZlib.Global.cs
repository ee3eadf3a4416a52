// SBZlib unit globals (zlib compress/decompress over the SBZ* units).
// Taken from the namespace SBZlib block of SBAppleCommon/SBAppleCommon.cs, where they
// named their context under SBZlibTypes, a namespace that holds no such type; here they take
// SBZlib.TZlibContext and SBZlib.TSBZLibOutputFunc as every caller does. The block stands,
// left out of the build, in SBAppleCommon/SBAppleCommon.Repeat.cs.
using System;
using SBZCommonUnit;
using SBZCompressUnit;
using SBZUncompressUnit;
namespace SBZlib
{
  #region begin unit Unit

  public class Unit : __Global
  {
  }

  #endregion end unit Unit
  #region begin unit __Global!!INTF

  public class __Global
  {

    internal const string SCompressionFailed = "Compression failed, deflate returned {0}";

    internal const string SDecompressionFailed = "Decompression failed, inflate returned {0}";

    internal const string SOutputBufferTooSmall = "Output buffer too small";

    /// <summary>
    /// A level outside 1..9 (including 0 and negative values) is replaced by 6; the stream record
    /// is created only when the context has none.
    /// </summary>
    public static void InitializeCompression(ref TZlibContext Context, int CompressionLevel)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      if ((CompressionLevel < 1) || (CompressionLevel > 9))
      {
        CompressionLevel = 6;
      }
      SBZCompressUnit.__Global.deflateInit_(ref Context.strm, CompressionLevel, SBZCommonUnit.__Global.zlibVersion());
    }

    public static void InitializeDecompression(ref TZlibContext Context)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      // The read and write indexes and the deflate64 flag are cleared, so a reused stream record
      // does not carry offsets from an earlier run.
      Context.strm.next_in_index = 0;
      Context.strm.next_out_index = 0;
      Context.strm.deflate64 = false;
      SBZUncompressUnit.__Global.inflateInit_(ref Context.strm, SBZCommonUnit.__Global.zlibVersion());
    }

    /// <summary>
    /// deflate64 is set after the plain init, so the stream is reset again to make the flag take
    /// effect.
    /// </summary>
    public static void InitializeDecompression64(ref TZlibContext Context)
    {
      InitializeDecompression(ref Context);
      Context.strm.deflate64 = true;
      SBZUncompressUnit.__Global.inflateReset(ref Context.strm);
    }

    public static void InitializeCompressionEx(ref TZlibContext Context, int Level = 9)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      // A negative window-bits value asks for raw deflate data with no zlib header or trailer;
      // here the window is 2^12 = 4096 bytes.
      SBZCompressUnit.__Global.deflateInit2_(ref Context.strm, Level, SBZCompressUnit.__Global.Z_DEFLATED, -(12), SBZCompressUnit.__Global.DEF_MEM_LEVEL, SBZCompressUnit.__Global.Z_DEFAULT_STRATEGY, SBZCommonUnit.__Global.zlibVersion());
    }

    public static void InitializeCompressionEx(ref TZlibContext Context, int Level, int WindowBits)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      // WindowBits is negated before the call, so callers pass a positive size and always get raw
      // deflate output.
      SBZCompressUnit.__Global.deflateInit2_(ref Context.strm, Level, SBZCompressUnit.__Global.Z_DEFLATED, -(WindowBits), SBZCompressUnit.__Global.DEF_MEM_LEVEL, SBZCompressUnit.__Global.Z_DEFAULT_STRATEGY, SBZCommonUnit.__Global.zlibVersion());
    }

    public static void InitializeDecompressionEx(ref TZlibContext Context, bool UseZLib = false)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      Context.strm.next_in_index = 0;
      Context.strm.next_out_index = 0;
      Context.strm.deflate64 = false;
      if (UseZLib)
      {
        // With UseZLib the window parameter is positive and the zlib header is expected; otherwise
        // the negative value asks for raw deflate input.
        SBZUncompressUnit.__Global.inflateInit2_(ref Context.strm, 16, SBZCommonUnit.__Global.zlibVersion());
      }
      else
      {
        SBZUncompressUnit.__Global.inflateInit2_(ref Context.strm, -(16), SBZCommonUnit.__Global.zlibVersion());
      }
    }

    public static void InitializeDecompressionEx64(ref TZlibContext Context, bool UseZLib = false)
    {
      InitializeDecompressionEx(ref Context, UseZLib);
      Context.strm.deflate64 = true;
      SBZUncompressUnit.__Global.inflateReset(ref Context.strm);
    }

    /// <summary>
    /// OutBuffer must already have room for all trailing bytes; its length is not checked before
    /// copying. OutSize receives the number of bytes written.
    /// </summary>
    public static void FinalizeCompressionEx(ref TZlibContext Context, ref byte[] OutBuffer, ref uint OutSize)
    {
      byte[] buf = null;
      int err;
      int p;
      SBUtils.__Global.SetLength(ref buf, 4096);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in_index = 0;
        Context.strm.next_in = null;
        Context.strm.avail_in = 0;
        p = 0;
        do
        {
          // Each round reuses the same 4096-byte buffer, so its contents are copied out before the
          // next deflate call.
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          err = SBZCompressUnit.__Global.deflate(ref Context.strm, SBZCompressUnit.__Global.Z_FINISH);
          // Only Z_STREAM_END is accepted, so any other status, including Z_OK when more output is
          // still pending, throws.
          if (err == SBZCompressUnit.__Global.Z_STREAM_END)
          {
            SBUtils.__Global.SBMove(buf, 0, OutBuffer, p, ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out);
          }
          else
          {
            throw new Exception(string.Format(SCompressionFailed, err.ToString()));
          }
          p += ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out;
        }
        while (!(Context.strm.avail_out != 0));
        OutSize = (uint)(p);
        SBZCompressUnit.__Global.deflateEnd(ref Context.strm);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }

    public static void FinalizeDecompressionEx(ref TZlibContext Context)
    {
      SBZUncompressUnit.__Global.inflateEnd(ref Context.strm);
    }

    /// <summary>
    /// Output is appended to OutBuffer from index 0 with no bounds check, so the caller must size
    /// it for the whole result; OutSize is set to the bytes written.
    /// </summary>
    public static void Compress(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
    {
      byte[] buf = null;
      int err;
      int p;
      SBUtils.__Global.SetLength(ref buf, 65536);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in_index = 0;
        Context.strm.next_in = InBuffer;
        Context.strm.avail_in = (int)(InSize);
        p = 0;
        do
        {
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          // Flush mode 1 is passed by number rather than through a named constant, so all
          // compressed data so far can be copied out after each call.
          err = SBZCompressUnit.__Global.deflate(ref Context.strm, 1);
          if (err == SBZCompressUnit.__Global.Z_OK)
          {
            SBUtils.__Global.SBMove(buf, 0, OutBuffer, p, ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out);
          }
          else
          {
            throw new Exception(string.Format(SCompressionFailed, err.ToString()));
          }
          // For example, if a round leaves avail_out at 65000, then 536 bytes were produced and p
          // moves on by 536.
          p += ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out;
        }
        while (!(Context.strm.avail_out != 0));
        OutSize = (uint)(p);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }

    public static void Compress(ref TZlibContext Context, byte[] InBuffer, int InStartIndex, uint InSize, ref byte[] OutBuffer, int OutStartIndex, ref uint OutSize)
    {
      byte[] buf = null;
      int err;
      int p;
      SBUtils.__Global.SetLength(ref buf, 65536);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in_index = (uint)(InStartIndex);
        Context.strm.next_in = InBuffer;
        Context.strm.avail_in = (int)(InSize);
        // p starts at OutStartIndex, so OutSize ends as OutStartIndex plus the bytes written, not
        // the byte count alone.
        p = OutStartIndex;
        do
        {
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          err = SBZCompressUnit.__Global.deflate(ref Context.strm, 1);
          if (err == SBZCompressUnit.__Global.Z_OK)
          {
            SBUtils.__Global.SBMove(buf, 0, OutBuffer, p, ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out);
          }
          else
          {
            throw new Exception(string.Format(SCompressionFailed, err.ToString()));
          }
          p += ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out;
        }
        while (!(Context.strm.avail_out != 0));
        OutSize = (uint)(p);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }

    /// <summary>
    /// On entry OutSize is the room available in OutBuffer; on exit it is the number of bytes
    /// written.
    /// </summary>
    public static void Decompress(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
    {
      byte[] buf = null;
      int err;
      int p;
      int TotalOutput;
      SBUtils.__Global.SetLength(ref buf, 65536);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in = InBuffer;
        Context.strm.avail_in = (int)(InSize);
        Context.strm.next_in_index = 0;
        p = 0;
        // Stops when input is used up; if data is still pending in the stream after the input is
        // gone, it stays there until a later call.
        while (Context.strm.avail_in != 0)
        {
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          err = SBZUncompressUnit.__Global.inflate(ref Context.strm, 1);
          if ((err == SBZUncompressUnit.__Global.Z_OK) || (err == SBZUncompressUnit.__Global.Z_STREAM_END))
          {
            TotalOutput = ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out;
            // With OutSize 1000, p 900 and a round of 200 bytes, 1100 exceeds 1000, so this throws
            // before copying anything.
            if (p + TotalOutput > (int)(OutSize))
            {
              throw new Exception(SOutputBufferTooSmall);
            }
            SBUtils.__Global.SBMove(buf, 0, OutBuffer, p, TotalOutput);
            p += TotalOutput;
            if (err == SBZUncompressUnit.__Global.Z_STREAM_END)
            {
              break;
            }
          }
          else
          {
            // Status -5 is passed through without a named constant and ends the loop quietly
            // rather than throwing.
            if (err == -5)
            {
              break;
            }
            else
            {
              throw new Exception(string.Format(SDecompressionFailed, err.ToString()));
            }
          }
        }
        OutSize = (uint)(p);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }

    /// <summary>
    /// Finish picks Z_FINISH instead of flush mode 1; both Z_OK and Z_STREAM_END count as success.
    /// </summary>
    public static void CompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize, bool Finish = false)
    {
      byte[] buf = null;
      int err;
      int p;
      SBUtils.__Global.SetLength(ref buf, 65536);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in_index = 0;
        Context.strm.next_in = InBuffer;
        Context.strm.avail_in = (int)(InSize);
        p = 0;
        do
        {
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          if (Finish)
          {
            err = SBZCompressUnit.__Global.deflate(ref Context.strm, SBZCompressUnit.__Global.Z_FINISH);
          }
          else
          {
            err = SBZCompressUnit.__Global.deflate(ref Context.strm, 1);
          }
          if ((err == SBZCompressUnit.__Global.Z_OK) || (err == SBZCompressUnit.__Global.Z_STREAM_END))
          {
            SBUtils.__Global.SBMove(buf, 0, OutBuffer, p, ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out);
          }
          else
          {
            throw new Exception(string.Format(SCompressionFailed, err.ToString()));
          }
          p += ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out;
        }
        while (!(Context.strm.avail_out != 0));
        OutSize = (uint)(p);
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }

    public static void DecompressEx(ref TZlibContext Context, byte[] InBuffer, uint InSize, TSBZLibOutputFunc OutputFunc, object Param)
    {
      byte[] buf = null;
      int err;
      // A 70000-byte scratch buffer is used; OutputFunc gets the buffer and the count of bytes it
      // holds, and is called even when that count is zero.
      SBUtils.__Global.SetLength(ref buf, 70000);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in = InBuffer;
        Context.strm.avail_in = (int)(InSize);
        Context.strm.next_in_index = 0;
        while (Context.strm.avail_in != 0)
        {
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          // Flush mode 3 is passed by number rather than through a named constant.
          err = SBZUncompressUnit.__Global.inflate(ref Context.strm, 3);
          if ((err == SBZUncompressUnit.__Global.Z_OK) || (err == SBZUncompressUnit.__Global.Z_STREAM_END))
          {
            OutputFunc(buf, ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out, Param);
            if (err == SBZUncompressUnit.__Global.Z_STREAM_END)
            {
              break;
            }
          }
          else
          {
            if (err == -5)
            {
              break;
            }
            else
            {
              throw new Exception(string.Format(SDecompressionFailed, err.ToString()));
            }
          }
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }

    public static void DecompressEx(ref TZlibContext Context, byte[] InBuffer, int InStartIndex, uint InSize, TSBZLibOutputFunc OutputFunc, object Param)
    {
      byte[] buf = null;
      int err;
      SBUtils.__Global.SetLength(ref buf, 70000);
      try
      {
        if (Context.strm.@internal == null)
        {
          Context.strm.@internal = new SBZCommonUnit.internal_state_s();
        }
        Context.strm.next_in = InBuffer;
        Context.strm.avail_in = (int)(InSize);
        // Reading starts at InStartIndex in InBuffer, and InSize counts bytes from that point on.
        Context.strm.next_in_index = (uint)(InStartIndex);
        while (Context.strm.avail_in != 0)
        {
          Context.strm.next_out = buf;
          Context.strm.next_out_index = 0;
          Context.strm.avail_out = (buf == null)? 0 : ((buf.Length));
          err = SBZUncompressUnit.__Global.inflate(ref Context.strm, 3);
          if ((err == SBZUncompressUnit.__Global.Z_OK) || (err == SBZUncompressUnit.__Global.Z_STREAM_END))
          {
            OutputFunc(buf, ((buf == null)? 0 : (buf.Length)) - Context.strm.avail_out, Param);
            if (err == SBZUncompressUnit.__Global.Z_STREAM_END)
            {
              break;
            }
          }
          else
          {
            if (err == -5)
            {
              break;
            }
            else
            {
              throw new Exception(string.Format(SDecompressionFailed, err.ToString()));
            }
          }
        }
      }
      finally
      {
        SBUtils.__Global.ReleaseArray(ref buf);
      }
    }
  }

  #endregion end unit __Global
}
