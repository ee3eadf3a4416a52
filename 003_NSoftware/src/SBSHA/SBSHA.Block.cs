namespace SBSHA
{
    public partial class __Global
    {
        static uint Rol(uint X, int N)
        {
            return (X << N) | (X >> (32 - N));
        }

        /// <summary>
        /// Compresses one 64-byte block at Index into the context registers.
        /// </summary>
        public static void ProcessBlockSHA1(byte[] Chunk, int Index, ref TSHA1Context Context)
        {
            uint[] W = Context.LChunk;
            if (W == null || W.Length < 80)
                W = Context.LChunk = new uint[80];
            for (int i = 0; i < 16; i++)
                W[i] = ((uint)Chunk[Index + 4 * i] << 24) | ((uint)Chunk[Index + 4 * i + 1] << 16) | ((uint)Chunk[Index + 4 * i + 2] << 8) | Chunk[Index + 4 * i + 3];
            for (int i = 16; i < 80; i++)
                W[i] = Rol(W[i - 3] ^ W[i - 8] ^ W[i - 14] ^ W[i - 16], 1);
            uint a = Context.A, b = Context.B, c = Context.C, d = Context.D, e = Context.E;
            for (int i = 0; i < 80; i++)
            {
                uint f, k;
                if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
                else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
                else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
                else { f = b ^ c ^ d; k = 0xCA62C1D6; }
                uint t = Rol(a, 5) + f + e + k + W[i];
                e = d; d = c; c = Rol(b, 30); b = a; a = t;
            }
            Context.A += a; Context.B += b; Context.C += c; Context.D += d; Context.E += e;
        }

        static uint Swap(uint X)
        {
            return (X >> 24) | ((X >> 8) & 0xFF00) | ((X << 8) & 0xFF0000) | (X << 24);
        }

        /// <summary>
        /// Pads, compresses the last block(s) and returns the digest; the words are stored so that
        /// their little-endian bytes give the SHA-1 value in order.
        /// </summary>
        public static SBTypes.TMessageDigest160 FinalizeSHA1(ref TSHA1Context Context)
        {
            long bits = Context.Size * 8;
            byte[] tail = new byte[Context.BufSize < 56 ? 64 : 128];
            System.Array.Copy(Context.Buffer, 0, tail, 0, (int)Context.BufSize);
            tail[Context.BufSize] = 0x80;
            for (int i = 0; i < 8; i++)
                tail[tail.Length - 1 - i] = (byte)(bits >> (8 * i));
            for (int off = 0; off < tail.Length; off += 64)
                ProcessBlockSHA1(tail, off, ref Context);
            SBTypes.TMessageDigest160 result;
            result.A = Swap(Context.A);
            result.B = Swap(Context.B);
            result.C = Swap(Context.C);
            result.D = Swap(Context.D);
            result.E = Swap(Context.E);
            return result;
        }
    }
}
