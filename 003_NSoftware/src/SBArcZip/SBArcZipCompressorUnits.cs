/*
 * Implements the per-method ZIP data stages. Stored data passes straight through. The Deflate or
 * Deflate64, BZip2 and LZMA units feed each block into a library decompression context, whose
 * output callback adds the bytes to the CRC and forwards them with DoOutputData. Each unit creates
 * its context in InitializeProcessing, after the base has reset the CRC and counters. It tears the
 * context down in FinalizeProcessing before the base finalizes the CRC, so the CRC covers every
 * decompressed byte.
 */
using SBZlib;
using SBBzip2;
using System;
namespace SBArcZip
{
    internal class TElZipStoredProcessingUnit : TElZipProcessingUnit
    {
        public TElZipStoredProcessingUnit() : base()
        {
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            // The CRC is taken over the bytes as emitted, the same way the decompressing units
            // take it over their output.
            UpdateCRC32(Buffer, Index, Size);
            DoOutputData(Buffer, Index, Size);
        }

        public override void FinalizeProcessing()
        {
            base.FinalizeProcessing();
        }
    }

    internal class TElZipDeflateDecompressingUnit : TElZipProcessingUnit
    {
        protected TZlibContext FZLibCtx;
        protected bool FDeflate64;

        /// <summary>
        /// The zlib output callback gives no start offset, so the data is read from index 0; the
        /// method always returns true.
        /// </summary>
        protected bool DecomprOutput(byte[] Buffer, int Size, object Param)
        {
            bool result = default;
            UpdateCRC32(Buffer, 0, Size);
            DoOutputData(Buffer, 0, Size);
            result = true;
            return result;
        }

        public TElZipDeflateDecompressingUnit() : base()
        {
            FDeflate64 = false;
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // Deflate64 must be set before this call; the context keeps the variant chosen here
            // for the whole run.
            if (FDeflate64)
                SBZlib.__Global.InitializeDecompressionEx64(ref FZLibCtx, false);
            else
                SBZlib.__Global.InitializeDecompressionEx(ref FZLibCtx, false);
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            byte[] TempBuf;
            // An empty block is skipped without touching the context.
            if (Size > 0)
            {
                // DecompressEx takes no start offset, so a block that does not begin at 0 is
                // copied out first. For Index 10 and Size 100, the copy holds Buffer[10..109], and
                // it is released once decompression returns.
                if (Index > 0)
                {
                    TempBuf = SBStrUtils.__Global.Copy(Buffer, Index, Size);
                    SBZlib.__Global.DecompressEx(ref FZLibCtx, TempBuf, (uint)Size, new TSBZLibOutputFunc(DecomprOutput), null);
                    SBUtils.__Global.ReleaseArray(ref TempBuf);
                }
                else
                    SBZlib.__Global.DecompressEx(ref FZLibCtx, Buffer, (uint)Size, new TSBZLibOutputFunc(DecomprOutput), null);
            }
        }

        public override void FinalizeProcessing()
        {
            SBZlib.__Global.FinalizeDecompressionEx(ref FZLibCtx);
            base.FinalizeProcessing();
        }

        public bool Deflate64
        {
            get
            {
                return FDeflate64;
            }

            set
            {
                FDeflate64 = value;
            }
        }
    }

    internal class TElZipBZip2DecompressingUnit : TElZipProcessingUnit
    {
        protected TBzip2Context FBZip2Ctx;
        protected uint FCompressionLevel;

        protected bool DecomprOutput(byte[] Buffer, int StartIndex, int Size, object Param)
        {
            bool result = default;
            UpdateCRC32(Buffer, StartIndex, Size);
            DoOutputData(Buffer, StartIndex, Size);
            result = true;
            return result;
        }

        public TElZipBZip2DecompressingUnit() : base()
        {
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            SBBzip2.__Global.InitializeDecompression(ref FBZip2Ctx, 0U, false);
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            // The BZip2 call accepts the start index, so no copy is needed here.
            if (Size > 0)
                SBBzip2.__Global.Decompress(ref FBZip2Ctx, Buffer, Index, (uint)Size, new TSBBzip2OutputFunc(DecomprOutput), null);
        }

        public override void FinalizeProcessing()
        {
            // The output callback is passed at finalization too, so any output reported at this
            // step still goes through the CRC and on to the output.
            SBBzip2.__Global.FinalizeDecompression(ref FBZip2Ctx, new TSBBzip2OutputFunc(DecomprOutput), null);
            base.FinalizeProcessing();
        }
    }

    internal class TElZipLzmaDecompressingUnit : TElZipProcessingUnit
    {
        protected SBLzma.TLzmaContext FLzmaCtx;

        protected void DecomprOutput(byte[] Buffer, int index, int Size)
        {
            UpdateCRC32(Buffer, 0, Size);
            DoOutputData(Buffer, 0, Size);
        }

        public TElZipLzmaDecompressingUnit() : base()
        {
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // The LZMA context is sized from the entry's file size, so ProcessingEntry must be set
            // before InitializeProcessing.
            SBLzma.__Global.InitializeDecompression(ref FLzmaCtx, ProcessingEntry.GetFileSize());
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            if (Size > 0)
            {
                // Same copy-out as the Deflate unit, since this Decompress call has no start
                // offset.
                if (Index > 0)
                {
                    byte[] TempBuf = SBStrUtils.__Global.Copy(Buffer, Index, Size);
                    SBLzma.__Global.Decompress(ref FLzmaCtx, TempBuf, (uint)Size, new SBLzma.TSBLzmaOutputFunc(DecomprOutput));
                    SBUtils.__Global.ReleaseArray(ref TempBuf);
                }
                else
                    SBLzma.__Global.Decompress(ref FLzmaCtx, Buffer, (uint)Size, new SBLzma.TSBLzmaOutputFunc(DecomprOutput));
            }
        }

        public override void FinalizeProcessing()
        {
            SBLzma.__Global.FinalizeDecompression(ref FLzmaCtx);
            base.FinalizeProcessing();
        }
    }
}
