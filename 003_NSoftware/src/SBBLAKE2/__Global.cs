using System;

namespace SBBLAKE2
{
    /// <summary>
    /// BLAKE2s and BLAKE2b (RFC 7693), keyed or not. A full buffered block is compressed only when
    /// more input follows, so the last block can carry the final flag.
    /// </summary>
    public class __Global
    {
        static readonly uint[] IV32 = { 0x6A09E667, 0xBB67AE85, 0x3C6EF372, 0xA54FF53A, 0x510E527F, 0x9B05688C, 0x1F83D9AB, 0x5BE0CD19 };
        static readonly ulong[] IV64 = { 0x6A09E667F3BCC908, 0xBB67AE8584CAA73B, 0x3C6EF372FE94F82B, 0xA54FF53A5F1D36F1,
            0x510E527FADE682D1, 0x9B05688C2B3E6C1F, 0x1F83D9ABFB41BD6B, 0x5BE0CD19137E2179 };
        static readonly byte[,] Sigma = {
            { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }, { 14, 10, 4, 8, 9, 15, 13, 6, 1, 12, 0, 2, 11, 7, 5, 3 },
            { 11, 8, 12, 0, 5, 2, 15, 13, 10, 14, 3, 6, 7, 1, 9, 4 }, { 7, 9, 3, 1, 13, 12, 11, 14, 2, 6, 5, 10, 4, 0, 15, 8 },
            { 9, 0, 5, 7, 2, 4, 10, 15, 14, 1, 11, 12, 6, 8, 3, 13 }, { 2, 12, 6, 10, 0, 11, 8, 3, 4, 13, 7, 5, 15, 14, 1, 9 },
            { 12, 5, 1, 15, 14, 13, 4, 10, 0, 7, 6, 3, 9, 2, 8, 11 }, { 13, 11, 7, 14, 12, 1, 3, 9, 5, 0, 15, 4, 8, 6, 2, 10 },
            { 6, 15, 14, 9, 11, 3, 0, 8, 12, 2, 13, 7, 1, 4, 10, 5 }, { 10, 2, 8, 4, 7, 6, 1, 5, 15, 11, 9, 14, 3, 12, 13, 0 } };

        static uint Ror(uint X, int N) { return (X >> N) | (X << (32 - N)); }
        static ulong Ror(ulong X, int N) { return (X >> N) | (X << (64 - N)); }

        static void CompressS(ref TBlake2SContext Ctx, bool Last)
        {
            uint[] m = new uint[16];
            for (int i = 0; i < 16; i++)
                m[i] = BitConverter.ToUInt32(Ctx.Buffer, 4 * i);
            uint[] v = new uint[16];
            Array.Copy(Ctx.H, v, 8);
            Array.Copy(IV32, 0, v, 8, 8);
            v[12] ^= Ctx.T[0];
            v[13] ^= Ctx.T[1];
            if (Last) v[14] = ~v[14];
            for (int r = 0; r < 10; r++)
            {
                for (int i = 0; i < 8; i++)
                {
                    int a, b, c, d;
                    if (i < 4) { a = i; b = i + 4; c = i + 8; d = i + 12; }
                    else { a = i - 4; b = 4 + (i - 3) % 4; c = 8 + (i - 2) % 4; d = 12 + (i - 1) % 4; }
                    uint x = m[Sigma[r, 2 * i]], y = m[Sigma[r, 2 * i + 1]];
                    v[a] = v[a] + v[b] + x; v[d] = Ror(v[d] ^ v[a], 16);
                    v[c] = v[c] + v[d]; v[b] = Ror(v[b] ^ v[c], 12);
                    v[a] = v[a] + v[b] + y; v[d] = Ror(v[d] ^ v[a], 8);
                    v[c] = v[c] + v[d]; v[b] = Ror(v[b] ^ v[c], 7);
                }
            }
            for (int i = 0; i < 8; i++)
                Ctx.H[i] ^= v[i] ^ v[i + 8];
        }

        static void CompressB(ref TBlake2BContext Ctx, bool Last)
        {
            ulong[] m = new ulong[16];
            for (int i = 0; i < 16; i++)
                m[i] = BitConverter.ToUInt64(Ctx.Buffer, 8 * i);
            ulong[] v = new ulong[16];
            Array.Copy(Ctx.H, v, 8);
            Array.Copy(IV64, 0, v, 8, 8);
            v[12] ^= Ctx.T[0];
            v[13] ^= Ctx.T[1];
            if (Last) v[14] = ~v[14];
            for (int r = 0; r < 12; r++)
            {
                for (int i = 0; i < 8; i++)
                {
                    int a, b, c, d;
                    if (i < 4) { a = i; b = i + 4; c = i + 8; d = i + 12; }
                    else { a = i - 4; b = 4 + (i - 3) % 4; c = 8 + (i - 2) % 4; d = 12 + (i - 1) % 4; }
                    ulong x = m[Sigma[r % 10, 2 * i]], y = m[Sigma[r % 10, 2 * i + 1]];
                    v[a] = v[a] + v[b] + x; v[d] = Ror(v[d] ^ v[a], 32);
                    v[c] = v[c] + v[d]; v[b] = Ror(v[b] ^ v[c], 24);
                    v[a] = v[a] + v[b] + y; v[d] = Ror(v[d] ^ v[a], 16);
                    v[c] = v[c] + v[d]; v[b] = Ror(v[b] ^ v[c], 63);
                }
            }
            for (int i = 0; i < 8; i++)
                Ctx.H[i] ^= v[i] ^ v[i + 8];
        }

        public static void InitializeBlake2S(ref TBlake2SContext Context, int HashLength, byte[] Key)
        {
            Context.Initialize();
            int keyLen = Key != null ? Key.Length : 0;
            Context.HashLength = HashLength;
            Context.BlockLen = 64;
            Array.Copy(IV32, Context.H, 8);
            Context.H[0] ^= 0x01010000u ^ ((uint)keyLen << 8) ^ (uint)HashLength;
            Context.BufSize = 0;
            if (keyLen > 0)
            {
                Array.Clear(Context.Buffer, 0, 64);
                Array.Copy(Key, Context.Buffer, keyLen);
                Context.BufSize = 64;
            }
        }

        public static void HashBlake2S(ref TBlake2SContext Context, byte[] Buffer, int StartIndex, uint Count)
        {
            while (Count > 0)
            {
                if (Context.BufSize == 64)
                {
                    Context.T[0] += 64;
                    if (Context.T[0] < 64) Context.T[1]++;
                    CompressS(ref Context, false);
                    Context.BufSize = 0;
                }
                int take = (int)Math.Min((uint)(64 - Context.BufSize), Count);
                Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, take);
                Context.BufSize += take;
                StartIndex += take;
                Count -= (uint)take;
            }
        }

        public static byte[] FinalizeBlake2S(ref TBlake2SContext Context)
        {
            Context.T[0] += (uint)Context.BufSize;
            if (Context.T[0] < (uint)Context.BufSize) Context.T[1]++;
            Array.Clear(Context.Buffer, Context.BufSize, 64 - Context.BufSize);
            CompressS(ref Context, true);
            byte[] all = new byte[32];
            for (int i = 0; i < 8; i++)
                BitConverter.GetBytes(Context.H[i]).CopyTo(all, 4 * i);
            byte[] result = new byte[Context.HashLength];
            Array.Copy(all, result, Context.HashLength);
            return result;
        }

        public static void InitializeBlake2B(ref TBlake2BContext Context, int HashLength, byte[] Key)
        {
            Context.Initialize();
            int keyLen = Key != null ? Key.Length : 0;
            Context.HashLength = HashLength;
            Context.BlockLen = 128;
            Array.Copy(IV64, Context.H, 8);
            Context.H[0] ^= 0x01010000ul ^ ((ulong)keyLen << 8) ^ (ulong)HashLength;
            Context.BufSize = 0;
            if (keyLen > 0)
            {
                Array.Clear(Context.Buffer, 0, 128);
                Array.Copy(Key, Context.Buffer, keyLen);
                Context.BufSize = 128;
            }
        }

        public static void HashBlake2B(ref TBlake2BContext Context, byte[] Buffer, int StartIndex, ulong Count)
        {
            while (Count > 0)
            {
                if (Context.BufSize == 128)
                {
                    Context.T[0] += 128;
                    if (Context.T[0] < 128) Context.T[1]++;
                    CompressB(ref Context, false);
                    Context.BufSize = 0;
                }
                int take = (int)Math.Min((ulong)(128 - Context.BufSize), Count);
                Array.Copy(Buffer, StartIndex, Context.Buffer, Context.BufSize, take);
                Context.BufSize += take;
                StartIndex += take;
                Count -= (ulong)take;
            }
        }

        public static byte[] FinalizeBlake2B(ref TBlake2BContext Context)
        {
            Context.T[0] += (ulong)Context.BufSize;
            if (Context.T[0] < (ulong)Context.BufSize) Context.T[1]++;
            Array.Clear(Context.Buffer, Context.BufSize, 128 - Context.BufSize);
            CompressB(ref Context, true);
            byte[] all = new byte[64];
            for (int i = 0; i < 8; i++)
                BitConverter.GetBytes(Context.H[i]).CopyTo(all, 8 * i);
            byte[] result = new byte[Context.HashLength];
            Array.Copy(all, result, Context.HashLength);
            return result;
        }
    }
}
