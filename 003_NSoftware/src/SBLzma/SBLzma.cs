/*
 * Callback delegates for feeding input to an LZMA coder, taking its output and reporting progress,
 * plus TLzmaContext, a struct that bundles streams, decoder state, encoder properties, header
 * bytes and size fields. The progress delegate passes Cancel by ref, so the caller sees the
 * handler's assignment.
 */
using System;
using SBLzmaDec;
using SBLzmaCommon;
using SBLzmaEnc;

namespace SBLzma
{
    public delegate int TSBLzmaInputFunc(byte[] Buffer, int index, int Size);
    public delegate void TSBLzmaOutputFunc(byte[] Buffer, int index, int Size);
    public delegate void TSBLzmaProgressFunc(ulong Processed, ulong Total, ref bool Cancel);

    public struct TLzmaContext
    {
        public TElFileOutStream outStream;
        public TElFileSeqInStream inStream;
        public TElFileCompressProgress progress;
        public TElLzmaDec state;
        public ulong unpackedSize;
        public bool thereIsSize;
        public byte[] OutBuffer;
        public ISzAlloc alloc;
        public object enc;
        public bool decodeInitialized;
        public int level;
        public TElLzmaEncProps props;
        public UInt32 headerSize;
        public byte[] header;
    }
}
