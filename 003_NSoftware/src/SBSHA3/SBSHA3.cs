// SHA-3 unit

using SBRandom;
using SBUtils;
using System;


namespace SBSHA3
{
    /// <summary>
    /// Keccak state: A is the 25-lane state, B scratch space for rotation and permutation, C and D
    /// column values for mixing, and BlockLen the rate in bytes. Initialize sizes Buffer at 144
    /// (200 − 2 × 28); InitializeSHA3 resizes it anyway.
    /// </summary>
    public struct TSHA3Context
{
public long Size;
public int HashLength;
public int BlockLen;
public byte[] Buffer;
public uint BufSize;
public long[] A;
public long[] B;
public long[] C;
public long[] D;

public void Initialize()
{
    SBUtils.__Global.SetLength(ref Buffer, 144);
    A = new long[25];
    B = new long[25];
    C = new long[5];
    D = new long[5];
}
}

    public class __Global
    {
        /// <summary>
        /// HashLength is in bytes and sets the rate: 200 − 2 × HashLength, so 32 gives 136 and 64
        /// gives 72. Arrays are allocated when missing or the wrong size, so a default struct
        /// works, and all lanes are zeroed. This must run before any absorb.
        /// </summary>
        public static void InitializeSHA3(ref TSHA3Context Context, int HashLength)
        {
            int i;
            
            Context.Size = 0;
            Context.HashLength = HashLength;
            Context.BlockLen = 200 - 2 * HashLength;
            SBUtils.__Global.SetLength(ref Context.Buffer, Context.BlockLen);
            Context.BufSize = 0;
            if ((Context.A == null) || ((Context.A.Length) != 25))
                Context.A = new long[25];
            if ((Context.B == null) || ((Context.B.Length) != 25))
                Context.B = new long[25];
            if ((Context.C == null) || ((Context.C.Length) != 5))
                
                Context.C = new long[5];
            if ((Context.D == null) || ((Context.D.Length) != 5))
                
                Context.D = new long[5];
            for (i = 0; i <= 24; i++)
            {
                Context.A[i] = 0;
                Context.B[i] = 0;
            }
            for (i = 0; i <= 4; i++)
            {
                Context.C[i] = 0;
                Context.D[i] = 0;
            }
        }

        /// <summary>
        /// Absorbs input in rate-sized pieces and runs the permutation whenever the buffer fills.
        /// StartIndex only needs to advance after a full block, because a copy that leaves the
        /// buffer short has used up all remaining input. Example: BlockLen 136, BufSize 100, Size
        /// 200 gives 36 bytes and one block, then 136 bytes and one block, then 28 bytes left
        /// buffered.
        /// </summary>
        public static void HashSHA3(ref TSHA3Context Context, byte[] Chunk, int StartIndex, 
            uint Size)
        {
            if (Size == 0)
            
                return ;
            Context.Size = Context.Size + Size;
            while (Size > 0)
            {
                uint sz = (uint) SBUtils.__Global.Min((Context.BlockLen - Context
                    .BufSize), Size);
                SBUtils.__Global.SBMove(Chunk, StartIndex, Context.Buffer, (int) Context.BufSize
                    , (int) sz);
                Context.BufSize = Context.BufSize + sz;
                Size = Size - sz;
                if (Context.BufSize == Context.BlockLen)
                {
                    BlockSHA3(ref Context);
                    Context.BufSize = 0;
                    StartIndex = StartIndex + (int) sz;
                }
            }
        }

        /// <summary>
        /// One-shot SHA-3 digest of HashLength bytes over Buffer[StartIndex .. StartIndex+Size).
        /// </summary>
        public static byte[] HashSHA3(byte[] Buffer, int StartIndex, uint Size, int HashLength
            )
        {
            byte[] Result;
            TSHA3Context SHA3Context = default(TSHA3Context);
            
            InitializeSHA3(ref SHA3Context, HashLength);
            HashSHA3(ref SHA3Context, Buffer, StartIndex, Size);
            Result = FinalizeSHA3(ref SHA3Context);
            return Result;
        }

        /// <summary>
        /// A HashLength of 16 gives a 168-byte rate, and 32 (in SHAKE256 below) gives 136. Output
        /// length comes from OutSize, not HashLength.
        /// </summary>
        public static byte[] SHAKE128(byte[] Buffer, int StartIndex, int Count, int OutSize
            )
        {
            byte[] Result;
            TSHA3Context SHA3Context = default(TSHA3Context);
            
            InitializeSHA3(ref SHA3Context, 16);
            HashSHA3(ref SHA3Context, Buffer, StartIndex, (uint) Count);
            Result = FinalizeSHAKE(ref SHA3Context, OutSize);
            return Result;
        }

        public static byte[] SHAKE256(byte[] Buffer, int StartIndex, int Count, int OutSize
            )
        {
            byte[] Result;
            TSHA3Context SHA3Context = default(TSHA3Context);
            
            InitializeSHA3(ref SHA3Context, 32);
            HashSHA3(ref SHA3Context, Buffer, StartIndex, (uint) Count);
            Result = FinalizeSHAKE(ref SHA3Context, OutSize);
            return Result;
        }

        /// <summary>
        /// Pads with the SHA-3 domain suffix 0x06 and a final 0x80 bit. When exactly one byte is
        /// free, both share that byte as 0x86.
        /// </summary>
        public static byte[] FinalizeSHA3(ref TSHA3Context Context)
        {
            int i;
            byte[] Result = null;
            
            if (Context.BufSize == Context.BlockLen - 1)
                Context.Buffer[(int) Context.BufSize] = 0x86;
            else
            {
                Context.Buffer[(int) Context.BufSize] = 0x06;
                for (i = (int) (Context.BufSize + 1); i <= Context.BlockLen - 2
                    ; i++)
                    Context.Buffer[i] = 0;
                Context.Buffer[Context.BlockLen - 1] = 0x80;
            }
            BlockSHA3(ref Context);
            // Each pass serializes one 8-byte lane while i ≤ HashLength − 1, so ceil(HashLength /
            // 8) lanes are written; for example 28 gives 4 lanes or 32 bytes into this oversized
            // array.
            SBUtils.__Global.SetLength(ref Result, Context.HashLength * 8);
            for (i = 0; i <= Context.HashLength - 1; i += 8)
                SBUtils.__Global.GetByteArrayFromInt64LE(Context.A[i >> 3], Result, i);
            // The state is wiped after output, so the context needs InitializeSHA3 again before a
            // new hash.
            for (i = 0; i <= 24; i++)
                Context.A[i] = 0;
            Context.BufSize = 0;
            // The result is trimmed to exactly HashLength bytes.
            byte[] Buffer = default;
            SBUtils.__Global.SetLength(ref Buffer, Context.HashLength);
            SBUtils.__Global.SBMove(Result, 0, Buffer, 0, Context.HashLength);
            return Buffer;
        }

        /// <summary>
        /// Pads with the SHAKE domain suffix 0x1F and a final 0x80 (combined as 0x9F when one byte
        /// is free), then squeezes. Each pass serializes the full rate of state and copies
        /// min(remaining, BlockLen) bytes, and the permutation runs again only if more output is
        /// needed. Example: SHAKE128 with OutSize 200 copies 168 bytes, permutes, then copies 32.
        /// </summary>
        public static byte[] FinalizeSHAKE(ref TSHA3Context Context, int OutSize)
        {
            int i, Pos, XSize;
            byte[] BlockWidth = null;
            
            if (Context.BufSize == Context.BlockLen - 1)
                Context.Buffer[(int) Context.BufSize] = 0x9f;
            else
            {
                Context.Buffer[(int) Context.BufSize] = 0x1f;
                for (i = (int) (Context.BufSize + 1); i <= Context.BlockLen - 2
                    ; i++)
                    Context.Buffer[i] = 0;
                Context.Buffer[Context.BlockLen - 1] = 0x80;
            }
            BlockSHA3(ref Context);
            // Clearing the buffer matters because BlockSHA3 XORs it into the state first; with
            // zeros, each later squeeze call just permutes.
            SBUtils.__Global.ZeroMemory(Context.Buffer);
            SBUtils.__Global.SetLength(ref BlockWidth, Context.BlockLen);
            byte[] Result = default;
            SBUtils.__Global.SetLength(ref Result, OutSize);
            Pos = 0;
            for (;;)
            {
                for (i = 0; i <= Context.BlockLen - 1; i += 8)
                    SBUtils.__Global.GetByteArrayFromInt64LE(Context.A[i >> 3], BlockWidth,
                         i);
                XSize = (int) SBUtils.__Global.Min((long) OutSize, Context
                    .BlockLen);
                SBUtils.__Global.SBMove(BlockWidth, 0, Result, Pos, XSize);
                OutSize = OutSize - XSize;
                Pos = Pos + XSize;
                if (OutSize <= 0)
                    break;
                BlockSHA3(ref Context);
            }
            for (i = 0; i <= 24; i++)
                Context.A[i] = 0;
            Context.BufSize = 0;
            return Result;
        }

        /// <summary>
        /// Round constants, one per round, XORed into lane 0 at the end of round i in BlockSHA3.
        /// </summary>
        internal static readonly ulong[] RC = new ulong[24]{0x0000000000000001, 0x0000000000008082, 0x800000000000808a,
             0x8000000080008000, 0x000000000000808b, 0x0000000080000001, 0x8000000080008081,
             0x8000000000008009, 0x000000000000008a, 0x0000000000000088, 0x0000000080008009,
             0x000000008000000a, 0x000000008000808b, 0x800000000000008b, 0x8000000000008089,
             0x8000000000008003, 0x8000000000008002, 0x8000000000000080, 0x000000000000800a,
             0x800000008000000a, 0x8000000080008081, 0x8000000000008080, 0x0000000080000001,
             0x8000000080008008};

        /// <summary>
        /// Rotation amounts indexed by lane position x + 5y, used in the rotate-and-move step.
        /// </summary>
        internal static readonly int[] RO = new int[25]{0, 1, 62, 28, 27, 36, 44, 6, 55, 20,
             3, 10, 43, 25, 39, 41, 45, 15, 21, 8, 18, 2, 61, 56, 14};

        /// <summary>
        /// Reduces x into 0..4. Negative inputs are shifted up by 5 first because C# % keeps the
        /// sign of the dividend; for example −1 gives 4.
        /// </summary>
        private static int tmul(int x)
        {
            int Result;
            if (x < 0)
            {
                Result = tmul(x + 5);
                return Result;
            }
            Result = x % 5;
            return Result;
        }

        /// <summary>
        /// Lane index x + 5y with both coordinates wrapped into 0..4; for example tadd(6, −1) = 1 +
        /// 5 × 4 = 21.
        /// </summary>
        private static int tadd(int x, int y)
        {
            int Result = tmul(x) + 5 * tmul(y);
            return Result;
        }

        /// <summary>
        /// 64-bit rotate left. The right shift is done unsigned so the sign bit isn't copied. N = 0
        /// also works, since C# masks the shift count of a long to 6 bits, making the right shift
        /// by 64 a shift by 0.
        /// </summary>
        internal static long LRol(long Value, int N)
        {
            long Result;
            long T1, T2;
            
            T1 = Value << N;
            T2 = (long) ((ulong) Value >> (64 - N));
            Result = T1 | T2;
            return Result;
        }

        /// <summary>
        /// XORs the BlockLen buffered bytes, read little-endian, into the first BlockLen / 8 lanes,
        /// then runs 24 rounds. Each round computes column parities into C and D, rotates and moves
        /// lanes into B, applies the nonlinear row step back into A, and XORs the round constant
        /// into lane 0.
        /// </summary>
        internal static void BlockSHA3(ref TSHA3Context Context)
        {
            int i, j, i1;
            
            for (i = 0; i <= Context.BlockLen - 1; i += 8)
                Context.A[i >> 3] = Context.A[i >> 3] ^ SBUtils.__Global.GetInt64LEFromByteArray(Context
                    .Buffer, i);
            for (i = 0; i <= 23; i++)
            {
                for (j = 0; j <= 4; j++)
                    Context.C[j] = Context.A[tadd(j, 0)] ^ Context.A[tadd(j, 1)] ^ 
                        Context.A[tadd(j, 2)] ^ Context.A[tadd(j, 3)] ^ Context.A[tadd(j, 4)];
                for (j = 0; j <= 4; j++)
                {
                    // Each column is mixed with the parity of the column to its left and the
                    // one-bit rotated parity of the column to its right; tmul wraps j − 1 = −1 to
                    // column 4.
                    Context.D[j] = Context.C[tmul(j - 1)] ^ LRol(Context.C[tmul(j + 1)]
                        , 1);
                    for (i1 = 0; i1 <= 4; i1++)
                        Context.A[tadd(j, i1)] = Context.A[tadd(j, i1)] ^ Context.D[j];
                }
                // Lane (x, y) is rotated by its RO offset and moved to position (y, 2x + 3y) in B.
                for (j = 0; j <= 4; j++)
                {
                    for (i1 = 0; i1 <= 4; i1++)
                    
                        Context.B[tadd(i1, j * 2 + 3 * i1)] = LRol(Context.A[tadd(j, i1)]
                            , RO[tadd(j, i1)]);
                }
                // C# precedence applies ~ first, then &, then ^, so each lane becomes b0 ^ ((~b1)
                // & b2) along its row.
                for (j = 0; j <= 4; j++)
                {
                    for (i1 = 0; i1 <= 4; i1++)
                    
                        Context.A[tadd(j, i1)] = Context.B[tadd(j, i1)] ^ ~Context
                            .B[tadd(j + 1, i1)] & Context.B[tadd(j + 2, i1)];
                }
                Context.A[0] = Context.A[0] ^ (long) RC[i];
            }
            // Marks the buffer as consumed so the next absorb starts a fresh block.
            Context.BufSize = 0;
        }
    }

    public class Unit : __Global
    {
    }

}
