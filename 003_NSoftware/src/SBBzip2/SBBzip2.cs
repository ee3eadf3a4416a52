/*
 * Declares the bzip2 output callback type and a context wrapping one bz_stream.
 */
using System;
using SBBzip2;
using SBBzip2Types;


namespace SBBzip2
{
	public delegate bool TSBBzip2OutputFunc(byte[] Buffer, int StartIndex, int Size, object Param);

    public struct TBzip2Context {
      public bz_stream strm;
    }
}
