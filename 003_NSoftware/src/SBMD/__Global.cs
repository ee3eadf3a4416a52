using System;

namespace SBMD
{
    /// <summary>
    /// MD2 (RFC 1319) and MD5 (RFC 1321). Digest words are little-endian, as MD5 defines them.
    /// </summary>
    public class __Global
    {
        static readonly byte[] MD2S = new byte[256];
        static readonly uint[] MD5K = new uint[64];
        static readonly int[] MD5R = {
            7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
            5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
            4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
            6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21 };

        static __Global()
        {
            for (int i = 0; i < 64; i++)
                MD5K[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
            // The MD2 permutation is built from the digits of pi, as RFC 1319 describes.
            string hex = "29 2E 43 C9 A2 D8 7C 01 3D 36 54 A1 EC F0 06 13 62 A7 05 F3 C0 C7 73 8C 98 93 2B D9 BC 4C 82 CA " +
                "1E 9B 57 3C FD D4 E0 16 67 42 6F 18 8A 17 E5 12 BE 4E C4 D6 DA 9E DE 49 A0 FB F5 8E BB 2F EE 7A " +
                "A9 68 79 91 15 B2 07 3F 94 C2 10 89 0B 22 5F 21 80 7F 5D 9A 5A 90 32 27 35 3E CC E7 BF F7 97 03 " +
                "FF 19 30 B3 48 A5 B5 D1 D7 5E 92 2A AC 56 AA C6 4F B8 38 D2 96 A4 7D B6 76 FC 6B E2 9C 74 04 F1 " +
                "45 9D 70 59 64 71 87 20 86 5B CF 65 E6 2D A8 02 1B 60 25 AD AE B0 B9 F6 1C 46 61 69 34 40 7E 0F " +
                "55 47 A3 23 DD 51 AF 3A C3 5C F9 CE BA C5 EA 26 2C 53 0D 6E 85 28 84 09 D3 DF CD F4 41 81 4D 52 " +
                "6A DC 37 C8 6C C1 AB FA 24 E1 7B 08 0C BD B1 4A 78 88 95 8B E3 63 E8 6D E9 CB D5 FE 3B 00 1D 39 " +
                "F2 EF B7 0E 66 58 D0 E4 A6 77 72 F8 EB 75 4B 0A 31 44 50 B4 8F ED 1F 1A DB 99 8D 33 9F 11 83 14";
            string[] parts = hex.Split(' ');
            for (int i = 0; i < 256; i++)
                MD2S[i] = Convert.ToByte(parts[i], 16);
        }

        public static void InitializeMD2(ref TMD2Context Context)
        {
            Context.Initialize();
            Context.Size = 0;
            Context.BufSize = 0;
        }

        static void MD2Block(ref TMD2Context Context, byte[] Block, int Index)
        {
            byte[] x = new byte[48];
            Array.Copy(Context.State, 0, x, 0, 16);
            for (int i = 0; i < 16; i++)
            {
                x[16 + i] = Block[Index + i];
                x[32 + i] = (byte)(x[16 + i] ^ x[i]);
            }
            int t = 0;
            for (int j = 0; j < 18; j++)
            {
                for (int k = 0; k < 48; k++)
                    t = x[k] ^= MD2S[t];
                t = (t + j) & 0xFF;
            }
            Array.Copy(x, 0, Context.State, 0, 16);
            int l = Context.Checksum[15];
            for (int i = 0; i < 16; i++)
                l = Context.Checksum[i] ^= MD2S[Block[Index + i] ^ l];
        }

        public static void HashMD2(ref TMD2Context Context, byte[] Chunk, int Index, int Size)
        {
            Context.Size += Size;
            for (int i = 0; i < Size; i++)
            {
                Context.Buffer[Context.BufSize++] = Chunk[Index + i];
                if (Context.BufSize == 16)
                {
                    MD2Block(ref Context, Context.Buffer, 0);
                    Context.BufSize = 0;
                }
            }
        }

        public static SBTypes.TMessageDigest128 FinalizeMD2(ref TMD2Context Context)
        {
            int pad = 16 - Context.BufSize;
            for (int i = Context.BufSize; i < 16; i++)
                Context.Buffer[i] = (byte)pad;
            MD2Block(ref Context, Context.Buffer, 0);
            byte[] cs = (byte[])Context.Checksum.Clone();
            MD2Block(ref Context, cs, 0);
            SBTypes.TMessageDigest128 result;
            result.A = BitConverter.ToUInt32(Context.State, 0);
            result.B = BitConverter.ToUInt32(Context.State, 4);
            result.C = BitConverter.ToUInt32(Context.State, 8);
            result.D = BitConverter.ToUInt32(Context.State, 12);
            return result;
        }

        public static void InitializeMD5(ref TMD5Context Context)
        {
            Context.Initialize();
            Context.Size = 0;
            Context.BufSize = 0;
            Context.A = 0x67452301;
            Context.B = 0xEFCDAB89;
            Context.C = 0x98BADCFE;
            Context.D = 0x10325476;
        }

        static void MD5Block(ref TMD5Context Context, byte[] Block, int Index)
        {
            uint[] m = new uint[16];
            for (int i = 0; i < 16; i++)
                m[i] = (uint)(Block[Index + 4 * i] | (Block[Index + 4 * i + 1] << 8) | (Block[Index + 4 * i + 2] << 16) | (Block[Index + 4 * i + 3] << 24));
            InternalMD5(m, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
        }

        /// <summary>
        /// The MD5 compression of one block given as 16 little-endian words.
        /// </summary>
        public static void InternalMD5(uint[] Block, ref uint A, ref uint B, ref uint C, ref uint D)
        {
            uint a = A, b = B, c = C, d = D;
            for (int i = 0; i < 64; i++)
            {
                uint f;
                int g;
                if (i < 16) { f = (b & c) | (~b & d); g = i; }
                else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) % 16; }
                else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) % 16; }
                else { f = c ^ (b | ~d); g = (7 * i) % 16; }
                uint t = d;
                d = c;
                c = b;
                uint x = a + f + MD5K[i] + Block[g];
                b = b + ((x << MD5R[i]) | (x >> (32 - MD5R[i])));
                a = t;
            }
            A += a; B += b; C += c; D += d;
        }

        public static void HashMD5(ref TMD5Context Context, byte[] Chunk, uint Size)
        {
            Context.Size += Size;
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
                    MD5Block(ref Context, Context.Buffer, 0);
                    Context.BufSize = 0;
                }
            }
        }

        public static SBTypes.TMessageDigest128 FinalizeMD5(ref TMD5Context Context)
        {
            long bits = Context.Size * 8;
            byte[] tail = new byte[Context.BufSize < 56 ? 64 : 128];
            Array.Copy(Context.Buffer, 0, tail, 0, (int)Context.BufSize);
            tail[Context.BufSize] = 0x80;
            for (int i = 0; i < 8; i++)
                tail[tail.Length - 8 + i] = (byte)(bits >> (8 * i));
            for (int off = 0; off < tail.Length; off += 64)
                MD5Block(ref Context, tail, off);
            SBTypes.TMessageDigest128 result;
            result.A = Context.A;
            result.B = Context.B;
            result.C = Context.C;
            result.D = Context.D;
            return result;
        }

        public static SBTypes.TMessageDigest128 HashMD5(byte[] Buffer, uint Size)
        {
            TMD5Context ctx = new TMD5Context();
            InitializeMD5(ref ctx);
            HashMD5(ref ctx, Buffer, Size);
            return FinalizeMD5(ref ctx);
        }

        public static SBTypes.TMessageDigest128 HashMD5(byte[] Buffer)
        {
            return HashMD5(Buffer, (uint)(Buffer != null ? Buffer.Length : 0));
        }
    }
}
