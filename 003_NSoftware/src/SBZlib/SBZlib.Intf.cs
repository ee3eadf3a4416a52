/*
 * Declares an output callback for compression and a context struct wrapping one stream record.
 */
namespace SBZlib
{
using SBZStreams;
using SBConstants;
using System;
using SBZCommonUnit;
using SBZInfblock;
using SBZTrees;
using SBZUncompressUnit;
using SBZCompressUnit;
using SBZFileIO;
using SBZDeflate;
using SBZInflate;
#pragma warning disable CpNonPortableTypes
/// <summary>
/// Returns a bool and receives the bytes, a Size count and an opaque Param.
/// </summary>
public delegate bool TSBZLibOutputFunc(byte[] Buffer, int Size, object Param);
public struct TZlibContext
{
    public SBZCommonUnit.TZStreamRec strm;
}
#pragma warning restore
}
