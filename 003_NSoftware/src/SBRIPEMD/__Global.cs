using System;

namespace SBRIPEMD
{
    /// <summary>
    /// Running RIPEMD-160 state; BufSize stays below 64 between calls.
    /// </summary>
    public struct TRMD160Context
    {
        public byte[] Buffer;
        public uint BufSize;
        public uint MessageSizeLo;
        public uint MessageSizeHi;
        public uint h1;
        public uint h2;
        public uint h3;
        public uint h4;
        public uint h5;
    }

    /// <summary>
    /// RIPEMD-160. Digest words are little-endian, as the algorithm defines them.
    /// </summary>
    public class __Global
    {
        static readonly int[] RL = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 7, 4, 13, 1, 10, 6, 15, 3, 12, 0, 9, 5, 2, 14, 11, 8,
            3, 10, 14, 4, 9, 15, 8, 1, 2, 7, 0, 6, 13, 11, 5, 12, 1, 9, 11, 10, 0, 8, 12, 4, 13, 3, 7, 15, 14, 5, 6, 2, 4, 0, 5, 9, 7, 12, 2, 10, 14, 1, 3, 8, 11, 6, 15, 13 };
        static readonly int[] RR = { 5, 14, 7, 0, 9, 2, 11, 4, 13, 6, 15, 8, 1, 10, 3, 12, 6, 11, 3, 7, 0, 13, 5, 10, 14, 15, 8, 12, 4, 9, 1, 2,
            15, 5, 1, 3, 7, 14, 6, 9, 11, 8, 12, 2, 10, 0, 4, 13, 8, 6, 4, 1, 3, 11, 15, 0, 5, 12, 2, 13, 9, 7, 10, 14, 12, 15, 10, 4, 1, 5, 8, 7, 6, 2, 13, 14, 0, 3, 9, 11 };
        static readonly int[] SL = { 11, 14, 15, 12, 5, 8, 7, 9, 11, 13, 14, 15, 6, 7, 9, 8, 7, 6, 8, 13, 11, 9, 7, 15, 7, 12, 15, 9, 11, 7, 13, 12,
            11, 13, 6, 7, 14, 9, 13, 15, 14, 8, 13, 6, 5, 12, 7, 5, 11, 12, 14, 15, 14, 15, 9, 8, 9, 14, 5, 6, 8, 6, 5, 12, 9, 15, 5, 11, 6, 8, 13, 12, 5, 12, 13, 14, 11, 8, 5, 6 };
        static readonly int[] SR = { 8, 9, 9, 11, 13, 15, 15, 5, 7, 7, 8, 11, 14, 14, 12, 6, 9, 13, 15, 7, 12, 8, 9, 11, 7, 7, 12, 7, 6, 15, 13, 11,
            9, 7, 15, 11, 8, 6, 6, 14, 12, 13, 5, 14, 13, 13, 7, 5, 15, 5, 8, 11, 14, 14, 6, 14, 6, 9, 12, 9, 12, 5, 15, 8, 8, 5, 12, 9, 12, 5, 14, 6, 8, 13, 6, 5, 15, 13, 11, 11 };
        static readonly uint[] KL = { 0x00000000, 0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xA953FD4E };
        static readonly uint[] KR = { 0x50A28BE6, 0x5C4DD124, 0x6D703EF3, 0x7A6D76E9, 0x00000000 };

        static uint Rol(uint X, int N)
        {
            return (X << N) | (X >> (32 - N));
        }

        static uint F(int J, uint X, uint Y, uint Z)
        {
            switch (J / 16)
            {
                case 0: return X ^ Y ^ Z;
                case 1: return (X & Y) | (~X & Z);
                case 2: return (X | ~Y) ^ Z;
                case 3: return (X & Z) | (Y & ~Z);
                default: return X ^ (Y | ~Z);
            }
        }

        static void Block(ref TRMD160Context Context, byte[] Chunk, int Index)
        {
            uint[] x = new uint[16];
            for (int i = 0; i < 16; i++)
                x[i] = BitConverter.ToUInt32(Chunk, Index + 4 * i);
            uint al = Context.h1, bl = Context.h2, cl = Context.h3, dl = Context.h4, el = Context.h5;
            uint ar = al, br = bl, cr = cl, dr = dl, er = el;
            for (int j = 0; j < 80; j++)
            {
                uint t = Rol(al + F(j, bl, cl, dl) + x[RL[j]] + KL[j / 16], SL[j]) + el;
                al = el; el = dl; dl = Rol(cl, 10); cl = bl; bl = t;
                t = Rol(ar + F(79 - j, br, cr, dr) + x[RR[j]] + KR[j / 16], SR[j]) + er;
                ar = er; er = dr; dr = Rol(cr, 10); cr = br; br = t;
            }
            uint tt = Context.h2 + cl + dr;
            Context.h2 = Context.h3 + dl + er;
            Context.h3 = Context.h4 + el + ar;
            Context.h4 = Context.h5 + al + br;
            Context.h5 = Context.h1 + bl + cr;
            Context.h1 = tt;
        }

        public static void InitializeRMD160(ref TRMD160Context Context)
        {
            Context.MessageSizeLo = 0;
            Context.MessageSizeHi = 0;
            Context.Buffer = new byte[64];
            Context.BufSize = 0;
            Context.h1 = 0x67452301;
            Context.h2 = 0xEFCDAB89;
            Context.h3 = 0x98BADCFE;
            Context.h4 = 0x10325476;
            Context.h5 = 0xC3D2E1F0;
        }

        public static void HashRMD160(ref TRMD160Context Context, byte[] Chunk, uint Size)
        {
            ulong total = ((ulong)Context.MessageSizeHi << 32 | Context.MessageSizeLo) + Size;
            Context.MessageSizeLo = (uint)total;
            Context.MessageSizeHi = (uint)(total >> 32);
            int pos = 0;
            while (Size > 0)
            {
                uint take = Math.Min(64 - Context.BufSize, Size);
                Array.Copy(Chunk, pos, Context.Buffer, (int)Context.BufSize, (int)take);
                Context.BufSize += take;
                pos += (int)take;
                Size -= take;
                if (Context.BufSize == 64)
                {
                    Block(ref Context, Context.Buffer, 0);
                    Context.BufSize = 0;
                }
            }
        }

        public static SBTypes.TMessageDigest160 FinalizeRMD160(ref TRMD160Context Context)
        {
            ulong bits = ((ulong)Context.MessageSizeHi << 32 | Context.MessageSizeLo) * 8;
            byte[] tail = new byte[Context.BufSize < 56 ? 64 : 128];
            Array.Copy(Context.Buffer, 0, tail, 0, (int)Context.BufSize);
            tail[Context.BufSize] = 0x80;
            for (int i = 0; i < 8; i++)
                tail[tail.Length - 8 + i] = (byte)(bits >> (8 * i));
            for (int off = 0; off < tail.Length; off += 64)
                Block(ref Context, tail, off);
            SBTypes.TMessageDigest160 result;
            result.A = Context.h1;
            result.B = Context.h2;
            result.C = Context.h3;
            result.D = Context.h4;
            result.E = Context.h5;
            return result;
        }

        public static SBTypes.TMessageDigest160 HashRMD160(byte[] Buffer, uint Size)
        {
            TRMD160Context ctx = new TRMD160Context();
            InitializeRMD160(ref ctx);
            HashRMD160(ref ctx, Buffer, Size);
            return FinalizeRMD160(ref ctx);
        }
    }

    public class Unit : __Global
    {
    }
}
