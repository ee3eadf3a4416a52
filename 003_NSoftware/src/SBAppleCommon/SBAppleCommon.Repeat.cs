using System;
using System.Security;

// The SBBzip2 and SBZlib unit blocks that stood at the end of SBAppleCommon/SBAppleCommon.cs (moved here unchanged).
// Repeat: both units are built from SBBzip2/SBBzip2.Global.cs and SBZlib/SBZlib.Global.cs.
namespace SBBzip2
{
  #region begin unit Unit

  public class Unit : __Global
  {
  }

  #endregion end unit Unit
  #region begin unit __Global!!INTF

  public class __Global
  {

    internal const string SBzip2InitializationFailed = "Bzip2 initialization failed";

    internal const string SCompressionFailed = "Compression failed, error {0}";

    internal const string SDecompressionFailed = "Decompression failed, error {0}";

    /// <summary>
    /// Sets up a fresh bz_stream on the context; a nonzero status from the init call raises
    /// EElBzip2Error. Verbosity and WorkFactor are passed through as ints.
    /// </summary>
    public static void InitializeCompression(ref SBBzip2Types.TBzip2Context Context, int CompressionLevel, uint Verbosity = 0, uint WorkFactor = 30)
    {
      Context.strm = new SBBzip2Types.bz_stream();
      int err = SBBzlib.__Global.BZ2_bzCompressInit(Context.strm, CompressionLevel, (int)(Verbosity), (int)(WorkFactor));
      if (err != SBBzlib.__Global.BZ_OK)
      {
        throw new EElBzip2Error(SBzip2InitializationFailed);
      }
    }

    /// <summary>
    /// The status returned by the decompress init call is not checked here.
    /// </summary>
    public static void InitializeDecompression(ref SBBzip2Types.TBzip2Context Context, uint Verbosity = 0, bool Small = false)
    {
      Context.strm = new SBBzip2Types.bz_stream();
      SBBzlib.__Global.BZ2_bzDecompressInit(Context.strm, (int)(Verbosity), Small);
    }

    public static void Compress(ref SBBzip2Types.TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, SBBzip2Types.TSBBzip2OutputFunc OutputFunc, object Param)
    {
      SBBzip2Utils.TSBByteArray source = null;
      SBBzip2Utils.TSBByteArray dest = null;
      SBBzip2Utils.TSBByteArrayPointer pSource = null;
      SBBzip2Utils.TSBByteArrayPointer pDest = null;
      byte[] buf = null;
      int err;
      int i;
      int CompressBufferSize;
      source = new SBBzip2Utils.TSBByteArray((int)(InSize));
      // The output buffer is sized to the input, so an empty input gives a zero-length buffer;
      // with InSize 1000 each round yields at most 1000 compressed bytes.
      CompressBufferSize = (int)(InSize);
      dest = new SBBzip2Utils.TSBByteArray(CompressBufferSize);
      pSource = new SBBzip2Utils.TSBByteArrayPointer(source, "source");
      pDest = new SBBzip2Utils.TSBByteArrayPointer(dest, "dest");
      try
      {
        {
          // InSize is unsigned, so with InSize 0 the subtraction wraps before the cast to int and
          // lastIndex comes out as -1, so the copy loop runs zero times.
          int lastIndex = (int)(InSize - 1);
          for (i = 0; i <= lastIndex; i++)
          {
            // Input is copied byte by byte into the library's own array type because the stream
            // reads through a TSBByteArrayPointer rather than a plain byte array.
            source.SetData(InBuffer[i + InStartIndex], i);
          }
        }
        Context.strm.next_in = pSource;
        Context.strm.avail_in = (int)(InSize);
        // Loops until a call leaves output space unused; a call that fills the whole buffer may
        // have more pending, so another round with a fresh buffer follows.
        do
        {
          // The output cursor is reset to the start of dest on every round, so each round's bytes
          // overwrite the previous ones and must be handed to OutputFunc before the next call.
          Context.strm.next_out = pDest;
          Context.strm.next_out.Offset = 0;
          Context.strm.avail_out = CompressBufferSize;
          // BZ_RUN only feeds data; the end-of-stream trailer is written later by
          // FinalizeCompression, so output here can be incomplete on its own.
          err = SBBzlib.__Global.BZ2_bzCompress(Context.strm, SBBzlib.__Global.BZ_RUN);
          if (err == SBBzlib.__Global.BZ_RUN_OK)
          {
            if (CompressBufferSize - Context.strm.avail_out > 0)
            {
              SBUtils.__Global.SetLength(ref buf, CompressBufferSize - Context.strm.avail_out);
              int lastIndex = CompressBufferSize - Context.strm.avail_out - 1;
              for (i = 0; i <= lastIndex; i++)
              {
                buf[i] = dest.GetData(i);
              }
              // A false return from OutputFunc stops compressing early; input still pending in the
              // stream stays unconsumed and no error is raised.
              if (!OutputFunc(buf, 0, CompressBufferSize - Context.strm.avail_out, Param))
              {
                break;
              }
            }
          }
          else
          {
            // Any status other than BZ_RUN_OK is treated as a failure, and the error code is put
            // into the message.
            throw new Exception(string.Format(SCompressionFailed, err.ToString()));
          }
        }
        while (!(Context.strm.avail_out != 0));
      }
      finally
      {
        // Pointers are freed before the arrays they point into; each FreeAndNil goes through an
        // object local because the ref parameter is typed object.
        object sourcePointerObj = pSource;
        SBUtils.__Global.FreeAndNil(ref sourcePointerObj);
        pSource = (SBBzip2Utils.TSBByteArrayPointer)sourcePointerObj;
        object destPointerObj = pDest;
        SBUtils.__Global.FreeAndNil(ref destPointerObj);
        pDest = (SBBzip2Utils.TSBByteArrayPointer)destPointerObj;
        object sourceObj = source;
        SBUtils.__Global.FreeAndNil(ref sourceObj);
        source = (SBBzip2Utils.TSBByteArray)sourceObj;
        object destObj = dest;
        SBUtils.__Global.FreeAndNil(ref destObj);
        dest = (SBBzip2Utils.TSBByteArray)destObj;
      }
    }

    public static void Decompress(ref SBBzip2Types.TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, SBBzip2Types.TSBBzip2OutputFunc OutputFunc, object Param)
    {
      SBBzip2Utils.TSBByteArray source = null;
      SBBzip2Utils.TSBByteArray dest = null;
      SBBzip2Utils.TSBByteArrayPointer pSource = null;
      SBBzip2Utils.TSBByteArrayPointer pDest = null;
      int err;
      int CompressBufferSize;
      int i;
      byte[] buf = null;
      source = new SBBzip2Utils.TSBByteArray((int)(InSize));
      CompressBufferSize = (int)(InSize);
      dest = new SBBzip2Utils.TSBByteArray(CompressBufferSize);
      pSource = new SBBzip2Utils.TSBByteArrayPointer(source, "source");
      pDest = new SBBzip2Utils.TSBByteArrayPointer(dest, "dest");
      try
      {
        {
          int lastIndex = (int)(InSize - 1);
          for (i = 0; i <= lastIndex; i++)
          {
            source.SetData(InBuffer[i + InStartIndex], i);
          }
        }
        Context.strm.next_in = pSource;
        Context.strm.avail_in = (int)(InSize);
        // Stops when a round leaves output space unused or the library reports the end of the
        // stream; OK and RUN_OK both count as progress.
        do
        {
          Context.strm.next_out = pDest;
          Context.strm.next_out.Offset = 0;
          Context.strm.avail_out = CompressBufferSize;
          // The output buffer is only InSize bytes, while decompressed data is usually larger, so
          // one call often fills it and the loop runs several rounds.
          err = SBBzlib.__Global.BZ2_bzDecompress(Context.strm);
          if ((err == SBBzlib.__Global.BZ_RUN_OK) || (err == SBBzlib.__Global.BZ_STREAM_END) || (err == SBBzlib.__Global.BZ_OK))
          {
            if (CompressBufferSize - Context.strm.avail_out > 0)
            {
              SBUtils.__Global.SetLength(ref buf, CompressBufferSize - Context.strm.avail_out);
              int lastIndex = CompressBufferSize - Context.strm.avail_out - 1;
              for (i = 0; i <= lastIndex; i++)
              {
                buf[i] = dest.GetData(i);
              }
              // The result of OutputFunc is ignored here, so decompression cannot be cut short by
              // the callback the way compression can.
              OutputFunc(buf, 0, CompressBufferSize - Context.strm.avail_out, Param);
            }
          }
          else
          {
            throw new Exception(string.Format(SDecompressionFailed, err.ToString()));
          }
          // The end of the stream ends the loop even when the buffer was filled exactly, which
          // would otherwise start another round.
          if (err == SBBzlib.__Global.BZ_STREAM_END)
          {
            break;
          }
        }
        while (!(Context.strm.avail_out != 0));
      }
      finally
      {
        object sourcePointerObj = pSource;
        SBUtils.__Global.FreeAndNil(ref sourcePointerObj);
        pSource = (SBBzip2Utils.TSBByteArrayPointer)sourcePointerObj;
        object destPointerObj = pDest;
        SBUtils.__Global.FreeAndNil(ref destPointerObj);
        pDest = (SBBzip2Utils.TSBByteArrayPointer)destPointerObj;
        object sourceObj = source;
        SBUtils.__Global.FreeAndNil(ref sourceObj);
        source = (SBBzip2Utils.TSBByteArray)sourceObj;
        object destObj = dest;
        SBUtils.__Global.FreeAndNil(ref destObj);
        dest = (SBBzip2Utils.TSBByteArray)destObj;
      }
    }

    /// <summary>
    /// Flushes the remaining compressed data with BZ_FINISH, then ends the stream and frees it; the
    /// context cannot be used again until re-initialized.
    /// </summary>
    public static void FinalizeCompression(ref SBBzip2Types.TBzip2Context Context, SBBzip2Types.TSBBzip2OutputFunc OutputFunc, object Param)
    {
      SBBzip2Utils.TSBByteArray dest = null;
      SBBzip2Utils.TSBByteArrayPointer pDest = null;
      int err;
      int i;
      byte[] buf = null;
      // A fixed 65536-byte scratch buffer; the trailer may span several rounds, each handing at
      // most 65536 bytes to OutputFunc.
      dest = new SBBzip2Utils.TSBByteArray(65536);
      pDest = new SBBzip2Utils.TSBByteArrayPointer(dest, "dest");
      try
      {
        // No new input is given; BZ_FINISH only drains what earlier Compress calls left in the
        // stream.
        Context.strm.next_in = null;
        Context.strm.avail_in = 0;
        do
        {
          Context.strm.next_out = pDest;
          Context.strm.next_out.Offset = 0;
          Context.strm.avail_out = 65536;
          err = SBBzlib.__Global.BZ2_bzCompress(Context.strm, SBBzlib.__Global.BZ_FINISH);
          if ((err == SBBzlib.__Global.BZ_FINISH_OK) || (err == SBBzlib.__Global.BZ_STREAM_END))
          {
            if (65536 - Context.strm.avail_out > 0)
            {
              SBUtils.__Global.SetLength(ref buf, 65536 - Context.strm.avail_out);
              int lastIndex = 65536 - Context.strm.avail_out - 1;
              for (i = 0; i <= lastIndex; i++)
              {
                buf[i] = dest.GetData(i);
              }
              // If OutputFunc returns false, the loop stops, yet the stream is still ended and
              // freed below, so the rest of the output is lost.
              if (!OutputFunc(buf, 0, 65536 - Context.strm.avail_out, Param))
              {
                break;
              }
            }
          }
          else
          {
            throw new Exception(string.Format(SCompressionFailed, err.ToString()));
          }
        }
        while (!(Context.strm.avail_out != 0));
        // Reached only when the loop ends without an exception; after a failure status the stream
        // is left allocated.
        SBBzlib.__Global.BZ2_bzCompressEnd(Context.strm);
        object streamObj = Context.strm;
        SBUtils.__Global.FreeAndNil(ref streamObj);
        Context.strm = (SBBzip2Types.bz_stream)streamObj;
      }
      finally
      {
        object destPointerObj = pDest;
        SBUtils.__Global.FreeAndNil(ref destPointerObj);
        pDest = (SBBzip2Utils.TSBByteArrayPointer)destPointerObj;
        object destObj = dest;
        SBUtils.__Global.FreeAndNil(ref destObj);
        dest = (SBBzip2Utils.TSBByteArray)destObj;
      }
    }

    /// <summary>
    /// OutputFunc and Param are not used; this only ends and frees the stream.
    /// </summary>
    public static void FinalizeDecompression(ref SBBzip2Types.TBzip2Context Context, SBBzip2Types.TSBBzip2OutputFunc OutputFunc, object Param)
    {
      SBBzlib.__Global.BZ2_bzDecompressEnd(Context.strm);
      object streamObj = Context.strm;
      SBUtils.__Global.FreeAndNil(ref streamObj);
      Context.strm = (SBBzip2Types.bz_stream)streamObj;
    }
  }

  #endregion end unit __Global

  public class EElBzip2Error : Exception
  {
    public EElBzip2Error(string message, Exception innerException) : base(message, innerException)
    {
    }

    public EElBzip2Error(string message) : base(message)
    {
    }

    public EElBzip2Error(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public EElBzip2Error()
    {
    }
  }
}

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
    public static void InitializeCompression(ref SBZlibTypes.TZlibContext Context, int CompressionLevel)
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

    public static void InitializeDecompression(ref SBZlibTypes.TZlibContext Context)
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
    public static void InitializeDecompression64(ref SBZlibTypes.TZlibContext Context)
    {
      InitializeDecompression(ref Context);
      Context.strm.deflate64 = true;
      SBZUncompressUnit.__Global.inflateReset(ref Context.strm);
    }

    public static void InitializeCompressionEx(ref SBZlibTypes.TZlibContext Context, int Level = 9)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      // A negative window-bits value asks for raw deflate data with no zlib header or trailer;
      // here the window is 2^12 = 4096 bytes.
      SBZCompressUnit.__Global.deflateInit2_(ref Context.strm, Level, SBZCompressUnit.__Global.Z_DEFLATED, -(12), SBZCompressUnit.__Global.DEF_MEM_LEVEL, SBZCompressUnit.__Global.Z_DEFAULT_STRATEGY, SBZCommonUnit.__Global.zlibVersion());
    }

    public static void InitializeCompressionEx(ref SBZlibTypes.TZlibContext Context, int Level, int WindowBits)
    {
      if (Context.strm == null)
      {
        Context.strm = new SBZCommonUnit.TZStreamRec();
      }
      // WindowBits is negated before the call, so callers pass a positive size and always get raw
      // deflate output.
      SBZCompressUnit.__Global.deflateInit2_(ref Context.strm, Level, SBZCompressUnit.__Global.Z_DEFLATED, -(WindowBits), SBZCompressUnit.__Global.DEF_MEM_LEVEL, SBZCompressUnit.__Global.Z_DEFAULT_STRATEGY, SBZCommonUnit.__Global.zlibVersion());
    }

    public static void InitializeDecompressionEx(ref SBZlibTypes.TZlibContext Context, bool UseZLib = false)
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

    public static void InitializeDecompressionEx64(ref SBZlibTypes.TZlibContext Context, bool UseZLib = false)
    {
      InitializeDecompressionEx(ref Context, UseZLib);
      Context.strm.deflate64 = true;
      SBZUncompressUnit.__Global.inflateReset(ref Context.strm);
    }

    /// <summary>
    /// OutBuffer must already have room for all trailing bytes; its length is not checked before
    /// copying. OutSize receives the number of bytes written.
    /// </summary>
    public static void FinalizeCompressionEx(ref SBZlibTypes.TZlibContext Context, ref byte[] OutBuffer, ref uint OutSize)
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

    public static void FinalizeDecompressionEx(ref SBZlibTypes.TZlibContext Context)
    {
      SBZUncompressUnit.__Global.inflateEnd(ref Context.strm);
    }

    /// <summary>
    /// Output is appended to OutBuffer from index 0 with no bounds check, so the caller must size
    /// it for the whole result; OutSize is set to the bytes written.
    /// </summary>
    public static void Compress(ref SBZlibTypes.TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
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

    public static void Compress(ref SBZlibTypes.TZlibContext Context, byte[] InBuffer, int InStartIndex, uint InSize, ref byte[] OutBuffer, int OutStartIndex, ref uint OutSize)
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
    public static void Decompress(ref SBZlibTypes.TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize)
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
    public static void CompressEx(ref SBZlibTypes.TZlibContext Context, byte[] InBuffer, uint InSize, ref byte[] OutBuffer, ref uint OutSize, bool Finish = false)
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

    public static void DecompressEx(ref SBZlibTypes.TZlibContext Context, byte[] InBuffer, uint InSize, SBZCommonUnit.TSBZLibOutputFunc OutputFunc, object Param)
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

    public static void DecompressEx(ref SBZlibTypes.TZlibContext Context, byte[] InBuffer, int InStartIndex, uint InSize, SBZCommonUnit.TSBZLibOutputFunc OutputFunc, object Param)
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
