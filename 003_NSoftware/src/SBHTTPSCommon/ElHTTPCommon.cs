/*
 * Holds the shared pieces of an HTTP(S) layer. A multipart part holder stores the headers, field
 * values and optional stream for one part of a multipart body. An abstract encoding processor
 * defines an Initialize/EncodeData/DecodeData contract with two implementations: a gzip/deflate
 * compressor built on a zlib context, and a chunked transfer-coding encoder and decoder. The two
 * processors keep state between calls, so Initialize must run before data flows. Both the
 * compressor and the chunked decoder expect to be fed consecutive slices of one stream. A plain
 * parameter object carries request and redirection state into the abstract SAML adapter hooks.
 */
using System;
using System.Text;
using System.IO;

using SBBaseClasses;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBDumper;

namespace SBHTTPSCommon
{
    /// <summary>
    /// Describes one part of a multipart body: content and disposition headers, a form field
    /// name/value or filename, extra headers, and an optional stream supplying the body.
    /// </summary>
    public class TElHTTPMultipartWriterPart : TSBDisposableBase
    {
        protected internal string FContentType;
        protected internal string FContentTransferEncoding;
        /// <summary>
        /// Created in the constructor and freed in Destroy; the CustomHeaders property exposes this
        /// instance read-only, so callers add to it rather than replace it.
        /// </summary>
        protected internal SBStringList.TElStringList FCustomHeaders;
        protected internal Stream FStream;
        /// <summary>
        /// Stored and exposed here only; Destroy does not consult it.
        /// </summary>
        protected internal bool FCloseStream;
        protected internal string FFieldName;
        protected internal string FFieldValue;
        protected internal string FFilename;
        protected internal string FContentID;
        protected internal string FContentDescription;
        protected internal string FContentDisposition;

        /// <summary>
        /// Every string starts as the library's empty string, so no getter returns null before a
        /// setter runs.
        /// </summary>
        public TElHTTPMultipartWriterPart()
        {
            FCustomHeaders = new SBStringList.TElStringList();
            FContentType = SBStrUtils.__Global.EmptyString;
            FContentTransferEncoding = SBStrUtils.__Global.EmptyString;
            FStream = null;
            FCloseStream = false;
            FFieldName = SBStrUtils.__Global.EmptyString;
            FFieldValue = SBStrUtils.__Global.EmptyString;
            FFilename = SBStrUtils.__Global.EmptyString;
            FContentID = SBStrUtils.__Global.EmptyString;
            FContentDescription = SBStrUtils.__Global.EmptyString;
            FContentDisposition = SBStrUtils.__Global.EmptyString;
        }

        /// <summary>
        /// Frees the custom header list and releases the strings; the stream reference is dropped
        /// without closing or disposing it, whatever CloseStream holds.
        /// </summary>
        public override void Destroy()
        {
            // FreeAndNil takes an object by ref, so the list goes through a temporary and is cast
            // back, which leaves FCustomHeaders null afterwards.
            object tempObj; tempObj = FCustomHeaders; SBUtils.__Global.FreeAndNil(ref tempObj); FCustomHeaders = (SBStringList.TElStringList)tempObj
            ;
            FStream = null;
            SBUtils.__Global.ReleaseString(ref FContentType);
            SBUtils.__Global.ReleaseString(ref FContentTransferEncoding);

            SBUtils.__Global.ReleaseString(ref FFieldName);
            SBUtils.__Global.ReleaseString(ref FFieldValue);
            SBUtils.__Global.ReleaseString(ref FFilename);
            SBUtils.__Global.ReleaseString(ref FContentID);
            SBUtils.__Global.ReleaseString(ref FContentDescription);
            SBUtils.__Global.ReleaseString(ref FContentDisposition);
            base.Destroy();
        }

        public string ContentType
        {
          
                get { return FContentType; } 
          
                set { FContentType = value; } 
          
        }

        public string ContentTransferEncoding
        {
          
                get { return FContentTransferEncoding; } 
          
                set { FContentTransferEncoding = value; } 
          
        }

        public SBStringList.TElStringList CustomHeaders
        {
          
                get { return FCustomHeaders; } 
          
        }

        public Stream Stream
        {
          
                get { return FStream; } 
          
                set { FStream = value; } 
          
        }

        public bool CloseStream
        {
          
                get { return FCloseStream; } 
          
                set { FCloseStream = value; } 
          
        }

        public string FieldName
        {
          
                get { return FFieldName; } 
          
                set { FFieldName = value; } 
          
        }

        public string FieldValue
        {
          
                get { return FFieldValue; } 
          
                set { FFieldValue = value; } 
          
        }

        public string Filename
        {
          
                get { return FFilename; } 
          
                set { FFilename = value; } 
          
        }

        public string ContentID
        {
          
                get { return FContentID; } 
          
                set { FContentID = value; } 
          
        }

        public string ContentDescription
        {
          
                get { return FContentDescription; } 
          
                set { FContentDescription = value; } 
          
        }

        public string ContentDisposition
        {
          
                get { return FContentDisposition; } 
          
                set { FContentDisposition = value; } 
          
        }

    } // class TElHTTPMultipartWriterPart

    /// <summary>
    /// Common contract for transfer and content codings: Initialize picks the direction, then
    /// callers push successive slices of one stream through EncodeData or DecodeData.
    /// </summary>
    public abstract class TElHTTPEncodingProcessor : TSBDisposableBase
    {
        /// <summary>
        /// Running count of payload bytes passed to EncodeData; in the code shown, only the chunked
        /// processor adds to it.
        /// </summary>
        protected internal long FBytesEncoded;
        protected internal bool FIsEncoder;

        public abstract void Initialize(bool AsEncoder);

        /// <summary>
        /// Decodes Size bytes starting at Position, reports in Processed how many input bytes were
        /// consumed and sets EndReached when the coded stream ends; unconsumed bytes must be
        /// presented again on the next call.
        /// </summary>
        public abstract byte[] DecodeData(byte[] Buffer, int Position, int Size, ref int Processed, ref bool EndReached);

        public abstract byte[] EncodeData(byte[] Buffer, int Position, int Size);

        public  long BytesEncoded { get { return FBytesEncoded; } }
    } // class TElHTTPEncodingProcessor

    /// <summary>
    /// Hooks that the client calls at points in an exchange (document end, exchange, redirection,
    /// incoming data), with Reset clearing adapter state between uses.
    /// </summary>
    public abstract class TElCustomSAMLAdapter : TSBDisposableBase
    {
        public abstract void HandleDocumentEnd(TElHTTPSClientParams Param);

        public abstract void HandlePerformExchange(TElHTTPSClientParams Param);

        public abstract void HandleRedirection(TElHTTPSClientParams Param);

        public abstract void HandleReadyData(byte[] Buf);

        public abstract void Reset();

    }

    public partial class TElHTTPCompressedProcessor : TElHTTPEncodingProcessor
    {
        /// <summary>
        /// Inflate state, created by Initialize for decoding and closed by Reset through
        /// inflateEnd.
        /// </summary>
        protected SBZCommonUnit.TZStreamRec FZLibStream;
        protected byte[] FZLibBuffer;
        protected byte FGZipFlags;
        /// <summary>
        /// Progress through the gzip header; gzData means the header is fully consumed and the
        /// bytes that follow are deflate data.
        /// </summary>
        protected TGZHeaderSkipped FGZHeaderSkipped;
        /// <summary>
        /// Header bytes still to be discarded straight from incoming buffers without being
        /// collected in FGZBuffer.
        /// </summary>
        protected int FGZSkipBytes;
        /// <summary>
        /// Collects header bytes that arrive split across calls until SkipGZHeader can parse them.
        /// </summary>
        protected byte[] FGZBuffer;
        protected bool FGZipped;
        protected bool FDeflated;
        protected int FCompLevel;
        protected bool FInitialized;
        /// <summary>
        /// True once the encoder's context or the inflate stream has been closed, so Reset and
        /// Destroy do not close it a second time.
        /// </summary>
        protected bool FFinalized;
        /// <summary>
        /// True until the first output is produced; the encoder uses it to emit the gzip header
        /// exactly once and to know whether a trailer is due.
        /// </summary>
        protected bool FFirstCall;
        /// <summary>
        /// CRC32 kept in pre-inverted form: it starts at all ones and is XORed with all ones when
        /// the trailer is written, the usual CRC-32 convention.
        /// </summary>
        protected uint FCRC32Res;
        protected uint FSize;
        /// <summary>
        /// Compression context opened by InitializeCompressionEx and closed by
        /// FinalizeCompressionEx.
        /// </summary>
        protected SBZlib.TZlibContext FCtx;
        protected byte[] FHeader;

        /// <summary>
        /// Strips a gzip header from the front of the incoming bytes, returning true once the
        /// header is fully consumed; Buffer is replaced by whatever data follows the header, or by
        /// an empty array if the header is still incomplete.
        /// </summary>
        protected bool SkipHeader(ref byte[] Buffer)
        {
            int Result = 0;
            int BufPos;
            // CopySize tracks how many bytes of Buffer, starting at BufPos, are still unconsumed.
            int CopySize = Buffer == null ? 0 : Buffer.Length;
            BufPos = 0;
            do
            {
                if (FGZHeaderSkipped == TGZHeaderSkipped.gzData)
                    break;
                // Bytes SkipGZHeader asked to skip are dropped from Buffer first; if Buffer is
                // shorter, it is consumed entirely and the remainder carries over to the next
                // call.
                if (FGZSkipBytes > 0)
                {
                    if (CopySize >= FGZSkipBytes)
                    {
                        BufPos += FGZSkipBytes;
                        CopySize -= FGZSkipBytes;
                        FGZSkipBytes = 0;
                    }
                    else
                    {
                        FGZSkipBytes -= CopySize;
                        BufPos = 0;
                        CopySize = 0;
                    }
                }
                if (FGZSkipBytes == 0)
                {
                    // New input is appended to FGZBuffer only on the first pass; later passes
                    // re-parse what is already buffered after a previous pass removed a prefix.
                    if (Result == 0)
                    {
                        int FGZBufferOldSize = FGZBuffer == null ? 0 : FGZBuffer.Length;
                        SBUtils.__Global.SetLength(ref FGZBuffer, FGZBufferOldSize + CopySize);
                        SBUtils.__Global.SBMove(Buffer, BufPos, FGZBuffer, FGZBufferOldSize, CopySize);
                    }
                    int GZLen = FGZBuffer == null ? 0 : FGZBuffer.Length;
                    // SkipGZHeader advances the header state and reports in Result a count of
                    // bytes that this method drops from the front of FGZBuffer.
                    if (GZLen > 0)
                        FGZHeaderSkipped = SkipGZHeader(FGZBuffer, ref Result, ref FGZSkipBytes, FGZHeaderSkipped);
                    else
                        Result = 0;
                    // With no progress and the header unfinished, all remaining input is treated
                    // as kept in FGZBuffer, so nothing of Buffer survives this call.
                    if ((Result == 0) && (FGZHeaderSkipped != TGZHeaderSkipped.gzData))
                    {
                        BufPos = 0;
                        CopySize = 0;
                    }
                    else
                    {
                        GZLen = FGZBuffer == null ? 0 : FGZBuffer.Length;
                        // I1 is how many of the dropped bytes came from this call's Buffer rather
                        // than from earlier calls. Example: 4 bytes buffered earlier plus 20 new
                        // gives GZLen 24; if Result is 10, I1 = 10 - (24 - 20) = 6, so Buffer
                        // advances 6 bytes.
                        int I1 = Result - (GZLen - CopySize);
                        SBUtils.__Global.SBMove(FGZBuffer, Result, FGZBuffer, 0, GZLen - Result);
                        SBUtils.__Global.SetLength(ref FGZBuffer, GZLen - Result);
                        if (I1 > 0)
                        {
                            CopySize -= I1;
                            BufPos += I1;
                        }
                    }
                }
            } while (Result != 0);
            // After the loop the unconsumed tail of Buffer is shifted to its start and the array
            // truncated, so the caller sees only post-header bytes.
            bool headerSkipped = FGZHeaderSkipped == TGZHeaderSkipped.gzData;

            int BufLen = Buffer == null ? 0 : Buffer.Length;
            SBUtils.__Global.SBMove(Buffer, BufLen - CopySize, Buffer, 0, CopySize);
            SBUtils.__Global.SetLength(ref Buffer, CopySize);
            return headerSkipped;
        }

        /// <summary>
        /// Restarts inflate with window bits 15, which in zlib means a zlib-wrapped stream;
        /// Initialize uses -15, which means raw deflate.
        /// </summary>
        protected void ReinitializeDecompression()
        {
            SBZUncompressUnit.__Global.inflateInit2_(ref FZLibStream,  15, SBZCommonUnit.__Global.zlibVersion());
        }

        /// <summary>
        /// FFinalized starts true so that Reset on a never-initialized processor does not try to
        /// close a context.
        /// </summary>
        public TElHTTPCompressedProcessor()
        {
            FInitialized = false;
            FFinalized = true;
        }

        /// <summary>
        /// Reset runs first; exceptions from closing the zlib state go to the default handler,
        /// which decides whether they are rethrown, and the buffers are released in either case.
        /// </summary>
        public override void Destroy()
        {
            uint CompLen;

            byte[] CompBuf = null;

            Reset();

            try
            {
                if (FInitialized)
                {
                    FInitialized = false;
                    if (!FFinalized)
                    {
                        if (FIsEncoder)
                        {
                            CompLen = 65535;
                            SBUtils.__Global.SetLength(ref CompBuf, (int)CompLen);
                            SBZlib.__Global.FinalizeCompressionEx(ref FCtx, ref CompBuf, ref CompLen);
                        } else
                        {
                            SBZUncompressUnit.__Global.inflateEnd(ref FZLibStream);
                        }
                    }
                }
            }
            catch (Exception __exception)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, ""))
                    throw ;
            }
            SBUtils.__Global.ReleaseArray(ref FGZBuffer);
            SBUtils.__Global.ReleaseArray(ref FZLibBuffer);
            base.Destroy();
        }

        /// <summary>
        /// Calling Initialize again first resets the processor, which closes any open context; the
        /// encoder starts a fresh CRC and size count, while the decoder opens a new raw inflate
        /// stream.
        /// </summary>
        public override void Initialize(bool AsEncoder)
        {
            if (FInitialized)
                Reset();
            FIsEncoder = AsEncoder;
            FGZHeaderSkipped = TGZHeaderSkipped.gzNone;
            SBUtils.__Global.SetLength(ref FZLibBuffer, 0);
            SBUtils.__Global.SetLength(ref FGZBuffer, 0);
            if (FIsEncoder)
            {
                // The window bits of 15 and the level taken from CompressionLevel configure the
                // deflate context; set CompressionLevel before Initialize, because it is read only
                // here.
                SBZlib.__Global.InitializeCompressionEx(ref FCtx, FCompLevel, 15);
                FCRC32Res = 4294967295;
                FSize = 0;
            }
            else
            {
                FZLibStream = new SBZCommonUnit.TZStreamRec();
                SBZUncompressUnit.__Global.inflateInit2_(ref FZLibStream,  - 15, SBZCommonUnit.__Global.zlibVersion());
            }
            FInitialized = true;
            FFinalized = false;
            FFirstCall = true;
        }

        /// <summary>
        /// Clears all buffers and gzip progress. If a context is still open, an encoder is flushed
        /// into a scratch buffer that is then discarded, and a decoder's inflate stream is ended;
        /// FInitialized becomes false, so Initialize is needed before further use.
        /// </summary>
        public void Reset()
        {
            uint CompLen;

            byte[] CompBuf = null;
            SBUtils.__Global.SetLength(ref FGZBuffer, 0);
            SBUtils.__Global.SetLength(ref FZLibBuffer, 0);
            SBUtils.__Global.SetLength(ref FHeader, 0);
            FGZipped = false;
            FDeflated = false;
            FGZHeaderSkipped = TGZHeaderSkipped.gzNone;
            FGZSkipBytes = 0;
            FFirstCall = true;
            FCRC32Res = 4294967295;
            FSize = 0;
            if (FInitialized)
            {
                FInitialized = false;
                if (!FFinalized)
                {
                    if (FIsEncoder)
                    {
                        CompLen = 65535;
                        SBUtils.__Global.SetLength(ref CompBuf, (int)CompLen);
                        SBZlib.__Global.FinalizeCompressionEx(ref FCtx, ref CompBuf, ref CompLen);
                    } else
                    {
                        SBZUncompressUnit.__Global.inflateEnd(ref FZLibStream);
                    }
                    FFinalized = true;
                }
            }
        }

        /// <summary>
        /// Compresses one slice of input and returns the bytes to send; a call with Size 0 marks
        /// the end of input and returns the final deflate block plus, when Gzipped, the 8-byte
        /// trailer.
        /// </summary>
        public override byte[] EncodeData(byte[] Buffer, int Position, int Size)
        {
            byte[] CompBuf = null;
            byte[] Result = null;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPCompressedProcessor", "EncodeData", "Buffer:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPCompressedProcessor", "EncodeData", Buffer, Position, Size);
            }

            byte[] CurData = SBUtils.__Global.EmptyArray();

            uint Pos, TempLos;

            // Size 0 finishes the stream. If no data was ever compressed, the gzip case emits only
            // the header here, and a later Size 0 call then produces the trailer.
            if (Size == 0)
            {
                if (!FFirstCall)
                {
                    TempLos = 65535;
                    SBUtils.__Global.SetLength(ref Result, (int)TempLos);
                    // Flush output is assumed to fit in 65535 bytes; TempLos comes back as the
                    // number of bytes actually written, and Result is trimmed to that.
                    SBZlib.__Global.FinalizeCompressionEx(ref FCtx, ref Result, ref TempLos);
                    FFinalized = true;
                    SBUtils.__Global.SetLength(ref Result, (int)TempLos);
                    if (FGZipped)
                    {
                        // Gzip trailer: the final CRC32 followed by the input length modulo 2^32,
                        // each 4 bytes written in BitConverter's byte order.
                        SBUtils.__Global.SetLength(ref Result, (int)(TempLos + 8));
                        FCRC32Res = FCRC32Res ^ 4294967295;
                        SBUtils.__Global.SBMove(BitConverter.GetBytes(FCRC32Res), 0, Result, (int)TempLos, 4);
                        SBUtils.__Global.SBMove(BitConverter.GetBytes(FSize), 0, Result, (int)(TempLos + 4), 4);
                    }
                } else
                {
                    if (FGZipped)
                    {
                        // The fixed 10-byte gzip header: magic bytes 31 and 139, compression
                        // method 8 (deflate), no flags, zero modification time, no extra flags,
                        // and operating system 255 (unknown).
                        SBUtils.__Global.SetLength(ref Result, 10);
                        Result[0] = 31;
                        Result[1] = 139;
                        Result[2] = 8;
                        Result[3] = 0;
                        Result[4] = 0;
                        Result[5] = 0;
                        Result[6] = 0;
                        Result[7] = 0;
                        Result[8] = 0;
                        Result[9] = 255;
                        FFirstCall = false;
                    }
                }
            }
            else
            {
                // Only the requested slice is copied, so Position and Size select a window of the
                // caller's array.
                CurData = SBStrUtils.__Global.SBCopy(Buffer, Position, Size);
                int DataLen = CurData == null ? 0 : CurData.Length;
                if (DataLen == 0)
                    return Result;
                SBUtils.__Global.SetLength(ref Result, 0);
                if (FGZipped)
                {
                    // CRC and length are taken over the uncompressed bytes, as the gzip trailer
                    // requires, and they accumulate across calls.
                    FCRC32Res = SBCRC.__Global.CRC32(CurData, 0, DataLen, FCRC32Res);
                    FSize = FSize + (uint)DataLen;
                    // On the first data call the header is placed ahead of the compressed bytes in
                    // the same result.
                    if (FFirstCall)
                    {
                        SBUtils.__Global.SetLength(ref Result, 10);
                        Result[0] = 31;
                        Result[1] = 139;
                        Result[2] = 8;
                        Result[3] = 0;
                        Result[4] = 0;
                        Result[5] = 0;
                        Result[6] = 0;
                        Result[7] = 0;
                        Result[8] = 0;
                        Result[9] = 255;
                        FFirstCall = false;
                    }
                }
                // The output buffer is sized by gol's worst-case bound; Compress reports in
                // TempLos how many bytes it actually produced, and only those are appended.
                TempLos = (uint)gol(DataLen);
                SBUtils.__Global.SetLength(ref CompBuf, (int)TempLos);
                SBZlib.__Global.Compress(ref FCtx, CurData, (uint)DataLen, ref CompBuf, ref TempLos);
                Pos = Result == null ? 0 : (uint)Result.Length;
                SBUtils.__Global.SetLength(ref Result, (int)(Pos + TempLos));
                SBUtils.__Global.SBMove(CompBuf, 0, Result, (int)Pos, (int)TempLos);
                // Cleared for deflate as well as gzip, so a later Size 0 call finalizes the
                // context.
                FFirstCall = false;
            }
            SBUtils.__Global.ReleaseArrays(ref CurData, ref CompBuf);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPCompressedProcessor", "EncodeData", "Result:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPCompressedProcessor", "EncodeData", Result, 0, Result == null ? 0 : Result.Length);
            }
            return Result;
        }

        public bool Deflated
        {
          
                get { return FDeflated; } 
          
                set { FDeflated = value; } 
          
        }

        /// <summary>
        /// Selects gzip framing (header, CRC and length trailer) around the deflate data; set it
        /// before the first EncodeData call, because the header is written only on the first call.
        /// </summary>
        public bool Gzipped
        {
          
                get { return FGZipped; } 
          
                set { FGZipped = value; } 
          
        }

        public int CompressionLevel
        {
          
                get { return FCompLevel; } 
          
                set { FCompLevel = value; } 
          
        }

        /// <summary>
        /// Upper bound on compressed output for Sz input bytes: input plus about 1/4096 and 1/16384
        /// of it plus 11 bytes. Example: Sz 16384 gives 16384 + 4 + 1 + 11 = 16400.
        /// </summary>
        private static int gol(int Sz)
        {
            int Result;
            Result = (Sz + (Sz >> 12)) + (Sz >> 14) + 11;
            return Result;
        }
    } // class TElHTTPCompressedProcessor

    /// <summary>
    /// Implements HTTP chunked transfer coding: encoding wraps each slice as one chunk, and
    /// decoding walks the size line, data and line-ending states across calls.
    /// </summary>
    public class TElHTTPChunkedProcessor : TElHTTPEncodingProcessor
    {
        /// <summary>
        /// Size of the current chunk as parsed from its hex size line, or -1 when no chunk is in
        /// progress.
        /// </summary>
        protected int FChunkLength;
        /// <summary>
        /// Bytes of the current chunk already copied out; together with FChunkLength this lets a
        /// chunk span several DecodeData calls.
        /// </summary>
        protected int FChunkRead;
        protected byte[] FChunkBuffer;
        protected TSBHTTPChunkState FChunkState;

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FChunkBuffer);
            base.Destroy();
        }

        /// <summary>
        /// Resets the decoder to expect a size line; FBytesEncoded is not cleared here.
        /// </summary>
        public override void Initialize(bool AsEncoder)
        {
            FChunkLength = -1;
            FChunkRead = 0;
            FChunkState = TSBHTTPChunkState.chSize;
            SBUtils.__Global.SetLength(ref FChunkBuffer, 0);
            FIsEncoder = AsEncoder;
        }

        /// <summary>
        /// Runs the chunk state machine over the input and returns the concatenated chunk payloads.
        /// It stops early when a size line or line ending is not yet complete; Processed then tells
        /// the caller how many leading bytes were consumed, and the rest must be offered again
        /// together with more data.
        /// </summary>
        public override byte[] DecodeData(byte[] Buffer, int Position, int Size, ref int Processed, ref bool EndReached)
        {
            byte[] Result = null;

            int Pos;
            byte[] Chunk;
            int Sz, CopySz;
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "DecodeData", "Buffer:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "DecodeData", Buffer, Position, Size);
            }

            EndReached = false;
            Processed = 0;

            Chunk = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref Result, 0);
            // Example: "5\r\nhello\r\n0\r\n\r\n" (15 bytes) takes chSize (3), chData (5), chHeader
            // (2), chSize (3, EndReached true) and chHeader (2), giving "hello" with Processed 15.
            while (Processed < Size)
            {
                switch (FChunkState)
                {
                    case TSBHTTPChunkState.chSize:
                        // Three bytes is the shortest possible size line, one hex digit plus CRLF,
                        // so fewer cannot be parsed yet.
                        if (Size - Processed < 3)
                            return Result;
                        FChunkLength = -1;
                        FChunkRead = 0;
                        // SBPos returns an index into the whole Buffer, not relative to Position,
                        // which is why the line length is Pos - Position.
                        Pos = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, Buffer, Position);
                        if (Pos == -1)
                            return Result;
                        Chunk = SBStrUtils.__Global.SBCopy(Buffer, Position, Pos - Position);
                        try
                        {
                            // The trimmed size line is parsed as hex; any text besides hex digits
                            // makes int.Parse throw.
                            FChunkLength = int.Parse(SBStrUtils.__Global.StringTrim(SBUtils.__Global.StringOfBytes(Chunk)), System.Globalization.NumberStyles.AllowHexSpecifier);
                        }
                        catch (Exception __exception)
                        {
                            // If the handler does not rethrow, the length becomes -1, which the
                            // code below treats like the zero-size last chunk.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, InternalObjectID))
                                throw ;
                            FChunkLength = -1;
                        }
                        SBUtils.__Global.ReleaseArray(ref Chunk);
                        // The size line and its CRLF are consumed together; Position and Processed
                        // advance in step throughout the loop.
                        Processed = Processed + (Pos - Position + 2);
                        Position = Pos + 2;
                        // A zero or invalid length ends the body, and the state moves to chHeader
                        // to consume the trailer section or the final empty line.
                        EndReached = FChunkLength <= 0;
                        if (!EndReached)
                            FChunkState = TSBHTTPChunkState.chData;
                        else
                            FChunkState = TSBHTTPChunkState.chHeader;
                        break;
                    case TSBHTTPChunkState.chData:
                        // Copies whichever is smaller, the rest of the chunk or the rest of the
                        // input, so a chunk larger than the buffer continues on the next call.
                        if (((FChunkLength) - (FChunkRead)) < (Size - Processed))
                            Sz = FChunkLength - FChunkRead;
                        else
                            Sz = Size - Processed;
                        byte[] ResultTemp = Result;
                        if (ResultTemp != null)
                            CopySz = ResultTemp.Length;
                        else
                            CopySz = 0;
                        byte[] ResultTemp1 = Result;
                        if (ResultTemp1 != null)
                            Pos = ResultTemp1.Length;
                        else
                            Pos = 0;
                        SBUtils.__Global.SetLength(ref Result, Pos + Sz);
                        SBUtils.__Global.SBMove(Buffer, Position, Result, CopySz, Sz);
                        Position += Sz;
                        Processed = Processed + Sz;
                        FChunkRead += Sz;
                        // The CRLF that follows chunk data is not consumed here; chHeader handles
                        // it.
                        if (FChunkRead == FChunkLength)
                        {
                            FChunkState = TSBHTTPChunkState.chHeader;
                            FChunkRead = 0;
                            FChunkLength = -1;
                        }
                        break;
                    // Consumes the line ending after chunk data or, after the last chunk, trailer
                    // lines: a bare CRLF is 2 bytes, otherwise everything up to and including the
                    // next CRLFCRLF is skipped.
                    case TSBHTTPChunkState.chHeader:
                        if (Size - Processed < 2)
                            return Result;
                        // Two bytes are guaranteed by the check above, so Position + 1 is within
                        // the input slice.
                        if ((Buffer[Position] == 13) && (Buffer[Position + 1] == 10))
                            Sz = 2;
                        else
                        {
                            Sz = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, Buffer, Position);
                            if (Sz == -1)
                                return Result;
                            // Converts the absolute index of CRLFCRLF into a byte count that
                            // includes the 4 terminator bytes.
                            Sz = Sz - Position + 4;
                        }
                        Processed = Processed + Sz;
                        Position += Sz;
                        FChunkState = TSBHTTPChunkState.chSize;
                        FChunkRead = 0;
                        FChunkLength = -1;
                        break;
                }
            }
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "DecodeData", "Processed: " + SBStrUtils.__Global.IntToStr(Processed));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "DecodeData", "EndReached: " + SBUtils.__Global.SBBoolToStr(EndReached));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "DecodeData", "Result:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "DecodeData", Result, 0, Result == null ? 0 : Result.Length);
            }
            return Result;
        }

        /// <summary>
        /// Frames the slice as one chunk: hex length, CRLF, data, CRLF. Example: Size 26 gives a
        /// two-digit hex length and 2 + 2 + 26 + 2 = 32 bytes; Size 0 gives "0\r\n\r\n", the 5-byte
        /// last chunk with an empty trailer.
        /// </summary>
        public override byte[] EncodeData(byte[] Buffer, int Position, int Size)
        {
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "EncodeData", "Buffer:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "EncodeData", Buffer, Position, Size);
            }

            int Pos;
            byte[] Result = null;

            // IntToHex with 0 minimum digits yields the shortest hex form, with no padding.
            byte[] LenStr = SBUtils.__Global.BytesOfString(SBUtils.__Global.IntToHex(Size, 0));

            byte[] LenStrTemp = LenStr;
            if (LenStrTemp != null)
                SBUtils.__Global.SetLength(ref Result, LenStrTemp.Length + 2 + Size + 2);
            else
                SBUtils.__Global.SetLength(ref Result, 0 + 2 + Size + 2);
            byte[] LenStrTemp1 = LenStr;
            if (LenStrTemp1 != null)
                SBUtils.__Global.SBMove(LenStr, 0, Result, 0, LenStrTemp1.Length);
            byte[] LenStrTemp2 = LenStr;
            if (LenStrTemp2 != null)
                Pos = LenStrTemp2.Length;
            else
                Pos = 0;
            Result[Pos] = 13;
            Result[Pos + 1] = 10;
            // Data starts right after the length and its CRLF.
            SBUtils.__Global.SBMove(Buffer, Position, Result, ((LenStr) == null?0:LenStr.Length) + 2, Size);
            byte[] LenStrTemp3 = LenStr;
            if (LenStrTemp3 != null)
                Pos = LenStrTemp3.Length + 2 + Size;
            else
                Pos = 0 + 2 + Size;
            Result[Pos] = 13;
            Result[Pos + 1] = 10;
            // Counts payload bytes only, not framing, so the 26-byte example adds 26.
            FBytesEncoded = FBytesEncoded + Size;
            SBUtils.__Global.ReleaseArray(ref LenStr);
            if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "EncodeData", "Result:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "HTTPCommon", "SBHTTPSCommon", "TElHTTPChunkedProcessor", "EncodeData", Result, 0, Result == null ? 0 : Result.Length);
            }
            return Result;
        }

        /// <summary>
        /// Encodes the slice as a chunk and appends the terminating zero-length chunk, so the
        /// result ends the chunked body.
        /// </summary>
        public byte[] EncodeLastData(byte[] Buffer, int Position, int Size)
        {
            byte[] Another;
            byte[] Result = EncodeData(Buffer, Position, Size);
            Another = EncodeData(Buffer, 0, 0);
            Size = Result == null ? 0 : Result.Length;
            int S;
            if (Another != null)
                S = Another.Length;
            else
                S = 0;
            SBUtils.__Global.SetLength(ref Result, Size + S);
            Size = Result == null ? 0 : Result.Length;
            if (Another != null)
                S = Another.Length;
            else
                S = 0;
            // CopySize is the old Result length, so the terminator is copied directly after the
            // data chunk.
            int CopySize = Size - S;
            if (Another != null)
                S = Another.Length;
            else
                S = 0;
            SBUtils.__Global.SBMove(Another, 0, Result, CopySize, S);
            return Result;
        }

    } // class TElHTTPChunkedProcessor

    /// <summary>
    /// Plain state object passed to the SAML adapter hooks: request method, URL and redirect
    /// targets, content details, the server status code and stream lists, plus flags the handlers
    /// can set such as DoReconnect and AllowRedirection.
    /// </summary>
    public class TElHTTPSClientParams
    {
        protected bool FDoReconnect;

        protected bool FIntoDataRedirection;

        protected string FRelocationURL;

        protected int FRequestMethod;

        protected long FContentLength;

        protected string FContentType;

        /// <summary>
        /// The stream lists are references set by the caller; this class neither creates nor frees
        /// them.
        /// </summary>
        protected SBLists.TSBObjectList FSentStreams;

        protected SBLists.TSBObjectList FDataStreams;

        protected int FServerStatusCode;

        protected string FURL;

        protected string FNewURL;

        protected bool FAllowRedirection;

        public bool DoReconnect
        {
            get { return FDoReconnect; }
            set { FDoReconnect = value; }
        }

        public bool IntoDataRedirection
        {
            get { return FIntoDataRedirection; }
            set { FIntoDataRedirection = value; }
        }

        public string RelocationURL
        {
            get { return FRelocationURL; }
            set { FRelocationURL = value; }
        }

        public int RequestMethod
        {
            get { return FRequestMethod; }
            set { FRequestMethod = value; }
        }

        public long ContentLength
        {
            get { return FContentLength; }
            set { FContentLength = value; }
        }

        public string ContentType
        {
            get { return FContentType; }
            set { FContentType = value; }
        }

        public SBLists.TSBObjectList SentStreams
        {
            get { return FSentStreams; }
            set { FSentStreams = value; }
        }

        public SBLists.TSBObjectList DataStreams
        {
            get { return FDataStreams; }
            set { FDataStreams = value; }
        }

        public bool AllowRedirection
        {
            get { return FAllowRedirection; }
            set { FAllowRedirection = value; }
        }

        public string NewURL
        {
            get { return FNewURL; }
            set { FNewURL = value; }
        }

        public int ServerStatusCode
        {
            get { return FServerStatusCode; }
            set { FServerStatusCode = value; }
        }

        public string URL
        {
          get { return FURL; }
          set { FURL = value; }
        }

    } // class TElHTTPSClientParams
}
