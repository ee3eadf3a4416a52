/*
 * Holds BLAKE2s hashing state in a struct whose arrays stay null until Initialize gives it a
 * 64-byte buffer, eight 32-bit H words and two T words.
 */
using System;
using SBUtils;

namespace SBBLAKE2
{
    public struct TBlake2SContext
    {
        public Byte []Buffer;
        public UInt32[] H;
        public UInt32[] T;
        public Int32 HashLength;
        public Int32 BlockLen;
        public Int32 BufSize;
        public void Initialize() {
            SBUtils.__Global.SetLength(ref Buffer, 64);
            H = new UInt32[8];
            T = new UInt32[2];
        }

    };
}
