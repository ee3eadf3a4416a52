// SHA/SHA-1/160 unit

using SBUtils;
using System;


namespace SBSHA
{
    /// <summary>
    /// SHA-1 running state: a 64-byte buffer for a partial block (BufSize bytes used), five
    /// chaining words, and an 80-word LChunk array.
    /// </summary>
    public struct TSHA1Context
    {
        public long Size;
        public byte[] Buffer;
        public uint[] LChunk;
        public uint BufSize;
        public uint A;
        public uint B;
        public uint C;
        public uint D;
        public uint E;

        public void Initialize()
        {
            Buffer = new byte[64];
            LChunk = new uint[80];
        }
    }

    public partial class __Global
{
        /// <summary>
        /// Resets the context to empty and loads the standard SHA-1 initial chaining values. LChunk
        /// is left null here, unlike with Initialize.
        /// </summary>
        public static void InitializeSHA1(out TSHA1Context Context)
        {
            Context = default(TSHA1Context);
            Context.Size = 0;
            Context.Buffer = new byte[64];
            
            Context.BufSize = 0;
            Context.A = 1732584193;
            Context.B = 4023233417;
            Context.C = 2562383102;
            Context.D = 271733878;
            Context.E = 3285377520;
        }

        /// <summary>
        /// Streaming update over Chunk[Index .. Index+Size). A pending partial block is topped up
        /// first; if it still isn't full, the bytes are stored and the method returns. Otherwise
        /// the buffered block is processed, whole 64-byte blocks are processed straight from Chunk,
        /// and the tail is buffered. Example: BufSize 60 and Size 100 give Delta 4, one buffered
        /// block, one direct block, and 32 bytes left in the buffer.
        /// </summary>
        public static void HashSHA1(ref TSHA1Context Context, byte[] Chunk, uint Index, uint Size
            )
        {
            uint Delta;
            uint I;
            
            // An empty update returns before touching Size, so the running total stays unchanged.
            if (Size == 0)
                return ;
            Context.Size = Context.Size + Size;
            if (Context.BufSize > 0)
            {
                Delta = 64 - Context.BufSize;
                // Strictly greater: when Delta equals Size the buffer becomes exactly full and is
                // processed now, leaving BufSize at 0 instead of 64.
                if (Delta > Size)
                {
                    SBUtils.__Global.SBMove(Chunk, (int) Index, Context.Buffer, (int) Context.BufSize
                        , (int) Size);
                    Context.BufSize = Context.BufSize + Size;
                    return ;
                }
                else
                {
                    SBUtils.__Global.SBMove(Chunk, (int) Index, Context.Buffer, (int) Context.BufSize
                        , (int) Delta);
                    Index = Index + Delta;
                    Size = Size - Delta;
                    ProcessBlockSHA1(Context.Buffer, 0, ref Context);
                    Context.BufSize = 0;
                }
            }
            I = 0;
            while (Size >= 64)
            {
                ProcessBlockSHA1(Chunk, (int) (Index + I), ref Context);
                I = I + 64;
                Size = Size - 64;
            }
            if (Size > 0)
            {
                SBUtils.__Global.SBMove(Chunk, (int) (Index + I), Context.Buffer, 0, (int) Size);
                Context.BufSize = Size;
            }
        }

        /// <summary>
        /// Convenience overloads that hash from index 0, or the whole array, with null treated as
        /// zero bytes.
        /// </summary>
        public static void HashSHA1(ref TSHA1Context Context, byte[] Chunk, uint Size)
{
    HashSHA1(ref Context, Chunk, 0, Size);
}

public static void HashSHA1(ref TSHA1Context Context, byte[] Chunk)
{
    HashSHA1(ref Context, Chunk, (uint) ((Chunk != null) ? Chunk.Length : 0));
}

/// <summary>
/// One-shot digest: initialize, absorb Size bytes from index 0, finalize.
/// </summary>
public static SBTypes.TMessageDigest160 HashSHA1(byte[] Buffer, uint Size)
{
    SBTypes.TMessageDigest160 Result;
    TSHA1Context Context;
    
    InitializeSHA1(out Context);
    HashSHA1(ref Context, Buffer, Size);
    Result = FinalizeSHA1(ref Context);
    return Result;
}

public static SBTypes.TMessageDigest160 HashSHA1(byte[] Buffer)
{
    return HashSHA1(Buffer, (uint) ((Buffer != null) ? Buffer.Length : 0));
}
}

    public class Unit : __Global
    {
    }
}
