/*
 * Derives keys with scrypt: PBKDF2-HMAC-SHA256 fills p blocks, scryptROMix mixes each block, and a
 * second PBKDF2 uses the mixed blocks as its salt. scryptROMix builds a table V of N successive
 * scryptBlockMix results, then makes N data-dependent lookups into that table. scryptBlockMix
 * chains salsa20_word_specification over the 2r sub-blocks of 16 words in a block. scrypt
 * allocates the V, X and T buffers once and reuses them for every block.
 */
using SBStrUtils;
using SBUtils;

namespace SBScrypt
{
    public static class __Global
    {
        // Apply the salsa20/8 core to the provided block.
        internal static void salsa20_word_specification(ref uint[] A, ref uint[] B)
        {
            int i;
            // A is copied first and read again only in the final addition, so callers may pass one
            // array as both A and B.
            uint[] X = new uint[16];

            for (i = 0; i <= 15; i++)
                X[i] = A[i];

            // Four passes of a column round plus a row round make the eight rounds; inl rotates
            // the wrapped sum left.
            for (i = 8; i > 0; i -= 2)
            {
                X[4] ^= inl(X[0] + X[12], 7);
                X[8] ^= inl(X[4] + X[0], 9);
                X[12] ^= inl(X[8] + X[4], 13);
                X[0] ^= inl(X[12] + X[8], 18);
                X[9] ^= inl(X[5] + X[1], 7);
                X[13] ^= inl(X[9] + X[5], 9);
                X[1] ^= inl(X[13] + X[9], 13);
                X[5] ^= inl(X[1] + X[13], 18);
                X[14] ^= inl(X[10] + X[6], 7);
                X[2] ^= inl(X[14] + X[10], 9);
                X[6] ^= inl(X[2] + X[14], 13);
                X[10] ^= inl(X[6] + X[2], 18);
                X[3] ^= inl(X[15] + X[11], 7);
                X[7] ^= inl(X[3] + X[15], 9);
                X[11] ^= inl(X[7] + X[3], 13);
                X[15] ^= inl(X[11] + X[7], 18);
                X[1] ^= inl(X[0] + X[3], 7);
                X[2] ^= inl(X[1] + X[0], 9);
                X[3] ^= inl(X[2] + X[1], 13);
                X[0] ^= inl(X[3] + X[2], 18);
                X[6] ^= inl(X[5] + X[4], 7);
                X[7] ^= inl(X[6] + X[5], 9);
                X[4] ^= inl(X[7] + X[6], 13);
                X[5] ^= inl(X[4] + X[7], 18);
                X[11] ^= inl(X[10] + X[9], 7);
                X[8] ^= inl(X[11] + X[10], 9);
                X[9] ^= inl(X[8] + X[11], 13);
                X[10] ^= inl(X[9] + X[8], 18);
                X[12] ^= inl(X[15] + X[14], 7);
                X[13] ^= inl(X[12] + X[15], 9);
                X[14] ^= inl(X[13] + X[12], 13);
                X[15] ^= inl(X[14] + X[13], 18);
            }

            for (i = 0; i <= 15; i++)
                B[i] = X[i] + A[i];
        }

        /// <summary>
        /// A and B must be separate arrays of r*32 words, because each result lands at a different
        /// position from the sub-block it was computed from.
        /// </summary>
        internal static void scryptBlockMix(ref uint[] A, uint r, ref uint[] B)
        {
            uint i, j;
            uint[] X = new uint[16];

            j = (r * 2 - 1) * 16;
            for (i = 0; i <= 15; i++)
            {
                X[i] = A[j];
                j++;
            }

            for (i = 0; i <= r * 2 - 1; i++)
            {
                for (j = 0; j <= 15; j++)
                {
                    X[j] ^= A[i * 16 + j];
                }
                salsa20_word_specification(ref X, ref X);
                for (j = 0; j <= 15; j++)
                {
                    // Even-numbered results fill the first half of B and odd-numbered ones fill
                    // the second half: for r = 2, outputs 0, 1, 2 and 3 go to words 0, 32, 16 and
                    // 48.
                    B[((int)(i / 2) + ((int)i & 1) * (int)r) * 16 + (int)j] = X[j];
                }
            }
        } // scryptBlockMix

        /// <summary>
        /// B holds 128*r bytes on entry and the mixed result on return; V needs N rows of r*32
        /// words, and X and T need r*32 words each.
        /// </summary>
        internal static void scryptROMix(ref byte[] B, uint r, uint N, ref uint[][] V, ref uint[] X, ref uint[] T)
        {
            uint i, j, k;
            i = 0;

            j = 0;
            while (true)
            {
                V[0][i] = SBUtils.__Global.GetDWordLEFromByteArray(B, (int)j);
                j += 4;
                i++;

                if (i == r * 32)
                    break;
            }

            i = 0;
            while (true)
            {
                // After this loop V[i] is the input mixed i times, and the next call leaves X
                // mixed N times.
                scryptBlockMix(ref V[i], r, ref V[i + 1]);
                i++;
                if (i == N - 1)
                    break;
            }

            scryptBlockMix(ref V[N - 1], r, ref X);
            i = 0;
            while (true)
            {
                // Uses the first word of X's last sub-block; masking with N - 1 acts as a modulo
                // only when N is a power of two. With N = 1024, a word of 5000 gives index 904.
                j = X[(r * 2 - 1) * 16] & (N - 1);
                for (k = 0; k <= r * 32 - 1; k++)
                {
                    T[k] = X[k] ^ V[j][k];
                }
                scryptBlockMix(ref T, r, ref X);
                i++;
                if (i == N)
                    break;
            }

            j = 0;
            i = 0;
            while (true)
            {
                SBUtils.__Global.GetByteArrayFromDWordLE(X[i], B, (int)j);
                j += 4;
                i++;

                if (i == r * 32)
                    break;
            }
        } // scryptROMix

        /// <summary>
        /// scrypt (RFC 7914): PBKDF2-HMAC-SHA256 spreads the password over p blocks of 128*r bytes,
        /// each block goes through ROMix with cost N, and a second PBKDF2 over the blocks gives
        /// DkLen bytes.
        /// </summary>
        public static byte[] scrypt(string Password, byte[] Salt, ulong N, uint r, uint p, uint DkLen)
        {
            byte[] pass = System.Text.Encoding.UTF8.GetBytes(Password ?? "");
            uint blockLen = 128 * r;
            byte[] B = System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(pass, Salt ?? new byte[0], 1, System.Security.Cryptography.HashAlgorithmName.SHA256, (int)(p * blockLen));
            // The table takes N * 128 * r bytes, so N = 16384 and r = 8 need 16 MiB.
            uint[][] V = new uint[N][];
            for (ulong i = 0; i < N; i++)
                V[i] = new uint[r * 32];
            // scryptROMix rewrites all of V before reading it, so reusing these buffers carries
            // nothing from one block to the next.
            uint[] X = new uint[r * 32], T = new uint[r * 32];
            byte[] block = new byte[blockLen];
            for (uint i = 0; i < p; i++)
            {
                System.Array.Copy(B, i * blockLen, block, 0, blockLen);
                scryptROMix(ref block, r, (uint)N, ref V, ref X, ref T);
                System.Array.Copy(block, 0, B, i * blockLen, blockLen);
            }
            // The mixed blocks become the salt of the second PBKDF2, which yields DkLen bytes.
            return System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(pass, B, 1, System.Security.Cryptography.HashAlgorithmName.SHA256, (int)DkLen);
        }

        private static uint inl(uint a, uint b)
        {
            uint res;
            res = (a << (int)b) | (a >> (32 - (int)b));
            return res;
        }

    } // class __Global

} // namespace SBScrypt
