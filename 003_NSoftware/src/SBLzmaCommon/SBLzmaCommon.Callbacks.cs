/*
 * Delegate types and a seek-origin enum for an LZMA port. They cover allocation and release,
 * match-finder operations over byte buffers and hash and head arrays, and stream-style read,
 * write, seek and progress callbacks that take an opaque object first.
 */
using System;
using SBLzmaDec;

namespace SBLzmaCommon
{
    public delegate object TAlloc(Type p, uint size);
    public delegate void TFree(Array address);
    public delegate uint THREAD_FUNC_TYPE(object p);
    public delegate void TMf_GetHeads_Func(byte[] bufBase, int p, uint pos, uint[] hash, uint hashPos, uint hashMask, uint[] heads, int headsPos, uint numHeads, uint[] crc);
    public delegate uint TMf_GetMatches_Func(object obj, uint[] distances);
    public delegate uint TMf_GetNumAvailableBytes_Func(object obj);
    public delegate int TMf_GetPointerToCurrentPos_Func(object obj);
    public delegate void TMf_Init_Func(object obj);
    public delegate int TMf_Mix_Matches_Func(object p, uint matchMinPos, uint[] distances);
    public delegate void TMf_Skip_Func(object obj, uint distances);
    public delegate int TProgress(object p, ulong inSize, ulong outSize);
    public delegate int TRead(object p, byte[] buf, uint bufPos, ref uint size);
    public enum TSBSzSeek : int
    {
        SZ_SEEK_SET = 0,
        SZ_SEEK_CUR = 1,
        SZ_SEEK_END = 2,
    }
    /// <summary>
    /// pos is passed by ref, so the callee can write the resulting position back into the caller's
    /// variable. origin selects one of the three TSBSzSeek values, 0 to 2.
    /// </summary>
    public delegate int TSeek(object p, ref uint pos, TSBSzSeek origin);
    public delegate uint TWrite(object p, byte[] buf, uint size);
}
