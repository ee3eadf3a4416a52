/*
 * Holds BLAKE2b hashing state in a struct whose arrays stay null until Initialize gives it a
 * 128-byte buffer, eight 64-bit H words and two T words.
 */
using System;
using SBUtils;

namespace SBBLAKE2
{
    public struct TBlake2BContext
    {
        public Byte[] Buffer;
        public UInt64[] H;
        public UInt64[] T;
        public Int32 HashLength;
        public Int32 BlockLen;
        public Int32 BufSize;
        public void Initialize() {
            SBUtils.__Global.SetLength(ref Buffer, 128);
            H = new UInt64[8];
            T = new UInt64[2];
        }
    };
}
