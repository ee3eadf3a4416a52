// SBBzip2 unit globals (bzip2 compress/decompress over the SBBzlib units).
// Taken from the namespace SBBzip2 block of SBAppleCommon/SBAppleCommon.cs, where they
// named their context under SBBzip2Types, which holds no such type; here they take
// SBBzip2.TBzip2Context and SBBzip2.TSBBzip2OutputFunc as every caller does. That block
// now stands, left out of the build, in SBAppleCommon/SBAppleCommon.Repeat.cs.
using System;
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
    public static void InitializeCompression(ref TBzip2Context Context, int CompressionLevel, uint Verbosity = 0, uint WorkFactor = 30)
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
    public static void InitializeDecompression(ref TBzip2Context Context, uint Verbosity = 0, bool Small = false)
    {
      Context.strm = new SBBzip2Types.bz_stream();
      SBBzlib.__Global.BZ2_bzDecompressInit(Context.strm, (int)(Verbosity), Small);
    }

    public static void Compress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, TSBBzip2OutputFunc OutputFunc, object Param)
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

    public static void Decompress(ref TBzip2Context Context, byte[] InBuffer, int InStartIndex, uint InSize, TSBBzip2OutputFunc OutputFunc, object Param)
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
    public static void FinalizeCompression(ref TBzip2Context Context, TSBBzip2OutputFunc OutputFunc, object Param)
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
    public static void FinalizeDecompression(ref TBzip2Context Context, TSBBzip2OutputFunc OutputFunc, object Param)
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
