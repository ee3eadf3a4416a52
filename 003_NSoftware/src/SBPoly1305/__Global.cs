using System;
using System.Numerics;

namespace SBPoly1305
{
    /// <summary>
    /// Poly1305 one-time authenticator (RFC 8439): a 32-byte key (r, s) and a message give a
    /// 16-byte tag.
    /// </summary>
    public class __Global
    {
        static readonly BigInteger P = (BigInteger.One << 130) - 5;

        public static byte[] GeneratePoly1305(byte[] Key, byte[] Data)
        {
            byte[] rb = new byte[16];
            Array.Copy(Key, 0, rb, 0, 16);
            rb[3] &= 15; rb[7] &= 15; rb[11] &= 15; rb[15] &= 15;
            rb[4] &= 252; rb[8] &= 252; rb[12] &= 252;
            BigInteger r = new BigInteger(rb, true, false);
            BigInteger s = new BigInteger(new ReadOnlySpan<byte>(Key, 16, 16), true, false);
            BigInteger acc = BigInteger.Zero;
            int len = Data != null ? Data.Length : 0;
            for (int i = 0; i < len; i += 16)
            {
                int n = Math.Min(16, len - i);
                byte[] block = new byte[n + 1];
                Array.Copy(Data, i, block, 0, n);
                block[n] = 1;
                acc = ((acc + new BigInteger(block, true, false)) * r) % P;
            }
            acc = (acc + s) & ((BigInteger.One << 128) - 1);
            byte[] tag = new byte[16];
            byte[] a = acc.ToByteArray(true, false);
            Array.Copy(a, tag, Math.Min(16, a.Length));
            return tag;
        }
    }
}
