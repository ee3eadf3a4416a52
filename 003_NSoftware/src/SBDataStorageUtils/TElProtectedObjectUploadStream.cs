/*
 * Presents a source stream as one framed object that is produced by reading. The object consists
 * of a 38-byte header from GenerateObjectHeader, a prefix area, the source bytes, filler up to
 * FDocWindowLen, and a postfix area. The constructor sizes every section and builds the header and
 * prefix, so Length is known before any Read. Read serves the sections in that order and tracks
 * its place in FWritten. It fires OnObjectWriteBegin when it enters the source data and
 * OnObjectWriteEnd when it first reaches the postfix, where metadata or a trailer from a handler
 * is written into FPostfix. Position and Seek only report where reading stands.
 */
#pragma warning disable 1591

using System;
using System.IO;

using SBUtils;
using SBTypes;
using SBStrUtils;
using SBASN1Tree;

namespace SBDataStorageUtils
{
    public class TElProtectedObjectUploadStream : System.IO.Stream
    {
        protected System.IO.Stream FSourceStream;
        protected bool FReleaseSourceStream;
        protected byte[] FPrefix;
        protected byte[] FPostfix;
        /// <summary>
        /// The number of source bytes copied out. FDocWindowLen is the space reserved for them and
        /// is never smaller; the gap is filled by Read.
        /// </summary>
        protected long FDocLen;
        /// <summary>
        /// The whole output size: the header and prefix area, plus the window, plus the postfix
        /// area. Length returns it.
        /// </summary>
        protected long FTotalOut;
        /// <summary>
        /// The read position in the output, which Position also returns. Read compares it with the
        /// section boundaries.
        /// </summary>
        protected long FWritten;
        protected long FDocWindowLen;
        protected TSBProtectedObjectMetadataLocation FMetadataLocation;

        protected TNotifyEvent FOnObjectWriteBegin;
        protected TNotifyEvent FOnObjectWriteEnd;
        protected TSBProtectedObjectWriteEvent FOnObjectWrite;
        protected TSBProtectedObjectMetadataNeededEvent FOnMetadataNeeded;
        protected TSBProtectedObjectMetadataNeededEvent FOnTrailerNeeded;

        /// <summary>
        /// Each event fires at most once. The flags are set in finally blocks, so a handler that
        /// throws is not called again.
        /// </summary>
        protected bool FWriteBeginFired;
        protected bool FWriteEndFired;
        protected object FTag;

        /// <summary>
        /// Builds the 38-byte header: five fixed bytes, then a location code at index 5 (255 for
        /// any location not listed). Four 8-byte values follow at offsets 6, 14, 22 and 30: the
        /// prefix area size, the window size, the postfix area size and the object length.
        /// </summary>
        protected byte[] GenerateObjectHeader(TSBProtectedObjectMetadataLocation MetadataLocation, long ObjectSize, long WinASize, long WinObjSize, long WinBSize)
        {
            byte[] result = default(byte[]);
            SBUtils.__Global.SetLength(ref result, 38);
            result[0] = 253;
            result[1] = 32;
            result[2] = 110;
            result[3] = 98;
            result[4] = 1;
            switch (MetadataLocation)
            {
                case TSBProtectedObjectMetadataLocation.omlNoMetadata:
                    result[5] = 0;
                    break;
                case TSBProtectedObjectMetadataLocation.omlExternal:
                    result[5] = 1;
                    break;
                case TSBProtectedObjectMetadataLocation.omlExternalObject:
                    result[5] = 2;
                    break;
                case TSBProtectedObjectMetadataLocation.omlBeginning:
                    result[5] = 3;
                    break;
                case TSBProtectedObjectMetadataLocation.omlEnd:
                    result[5] = 4;
                    break;
                default:
                    result[5] = 255;
                    break;
            }
            SBUtils.__Global.GetBytes64(WinASize, ref result, 6);
            SBUtils.__Global.GetBytes64(WinObjSize, ref result, 14);
            SBUtils.__Global.GetBytes64(WinBSize, ref result, 22);
            SBUtils.__Global.GetBytes64(ObjectSize, ref result, 30);
            return result;
        }

        public TElProtectedObjectUploadStream(System.IO.Stream SourceStream, TSBProtectedObjectMetadataLocation MetadataLocation, int MaxPrefixSize, long MaxObjectSize, int MaxPostfixSize, byte[] Metadata, string ExternalMetadataObjectName, long Count = 0L, bool ReleaseSourceStream = false)
        {
            long F, E;
            byte[] D = null;
            byte[] C = null;
            byte[] G;
            G = SBUtils.__Global.EmptyArray();
            // Only omlUnknown is refused; every other location gets a header code.
            if (MetadataLocation == TSBProtectedObjectMetadataLocation.omlUnknown)
            {
                throw new EElProtectedObjectUploadStreamError("Unsupported metadata location");
            }
            FSourceStream = SourceStream;
            FReleaseSourceStream = ReleaseSourceStream;
            // A Count of 0 takes everything from the current position to the end. A nonzero Count
            // is clamped to what remains; for example, Count 500 with 300 bytes left gives 300.
            if (Count == 0)
            {
                FDocLen = FSourceStream.Length - FSourceStream.Position;
            }
            else
            {
                FDocLen = SBUtils.__Global.Min(Count, FSourceStream.Length - FSourceStream.Position);
            }
            // The window is at least MaxObjectSize, so a short source is padded. A source longer
            // than MaxObjectSize widens the window to its own length.
            FDocWindowLen = SBUtils.__Global.Max(FDocLen, MaxObjectSize);

            // Each area must hold a 4-byte length plus its payload. Example: 50 bytes of metadata
            // at the beginning with MaxPrefixSize 32 make F = 54.
            F = MaxPrefixSize;
            E = MaxPostfixSize;
            if (MetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject)
            {
                G = SBASN1Tree.__Global.FormatAttributeValue(12, SBStrUtils.__Global.StrToUTF8(ExternalMetadataObjectName));
                F = SBUtils.__Global.Max(F, (long)(SBUtils.__Global.GetLength(G) + 4));
            }
            else if (MetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning)
            {
                F = SBUtils.__Global.Max(F, (long)(SBUtils.__Global.GetLength(Metadata) + 4));
            }
            else if (MetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd)
            {
                E = SBUtils.__Global.Max(E, (long)(SBUtils.__Global.GetLength(Metadata) + 4));
            }
            FMetadataLocation = MetadataLocation;

            // The header records the final area sizes, so they must be settled before this call.
            FPrefix = GenerateObjectHeader(MetadataLocation, FDocLen, F, FDocWindowLen, E);
            // C becomes the prefix area of F bytes. When there is a payload, it starts with a
            // 4-byte length followed by the payload.
            SBUtils.__Global.SetLength(ref C, (int)F);
            SBUtils.__Global.FillChar(C, 0, (byte)F, 0);
            long CombinedCopyLength;
            if ((MetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning) && (SBUtils.__Global.GetLength(Metadata) > 0))
            {
                CombinedCopyLength = SBUtils.__Global.GetLength(Metadata);
                SBUtils.__Global.GetBytes32((uint)CombinedCopyLength, ref C, 0);
                SBUtils.__Global.SBMove(Metadata, 0, C, 4, (int)CombinedCopyLength);
            }
            else if (MetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject)
            {
                CombinedCopyLength = SBUtils.__Global.GetLength(G);
                SBUtils.__Global.GetBytes32((uint)CombinedCopyLength, ref C, 0);
                SBUtils.__Global.SBMove(G, 0, C, 4, SBUtils.__Global.GetLength(G));
            }
            // FPrefix is now the header plus the area, 38 + F bytes. Read uses its length as the
            // start offset of the source data.
            FPrefix = SBUtils.__Global.SBConcatArrays(FPrefix, C);
            // D is the postfix area of E bytes. For omlEnd it stores the metadata known now, and
            // Read rewrites the area when it reaches it.
            SBUtils.__Global.SetLength(ref D, (int)E);
            SBUtils.__Global.FillChar(D, 0, (byte)E, 0);
            if ((MetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd) && (SBUtils.__Global.GetLength(Metadata) > 0))
            {
                CombinedCopyLength = SBUtils.__Global.GetLength(Metadata);
                SBUtils.__Global.GetBytes32((uint)CombinedCopyLength, ref D, 0);
                SBUtils.__Global.SBMove(Metadata, 0, D, 4, SBUtils.__Global.GetLength(Metadata));
            }
            FPostfix = D;
            // Example: F 54, E 4, a 1000-byte source and MaxObjectSize 4096 give 92 + 4 + 4096 =
            // 4192 bytes in total.
            FTotalOut = SBUtils.__Global.GetLength(FPrefix) + SBUtils.__Global.GetLength(FPostfix) + FDocWindowLen;
            FWritten = 0;
            FWriteBeginFired = false;
            FWriteEndFired = false;
        }

        /// <summary>
        /// Frees the source stream only when the constructor was told to release it; otherwise the
        /// caller still owns it.
        /// </summary>
        public void Destroy()
        {
            if (FReleaseSourceStream)
            {
                object t = FSourceStream;
                SBUtils.__Global.FreeAndNil(ref t);
                FSourceStream = (System.IO.Stream)t;
            }
        }

        public override bool CanRead
        {
            get
            {
                bool result = true;
                return result;
            }
        }

        public override bool CanSeek
        {
            get
            {
                bool result = true;
                return result;
            }
        }

        public override bool CanWrite
        {
            get
            {
                bool result = true;
                return result;
            }
        }

        public override long Length
        {
            get
            {
                long result = FTotalOut;
                return result;
            }
        }

        public override long Position
        {
            get
            {
                long result = FWritten;
                return result;
            }
            set
            {
            }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Answers only the zero-offset queries for the total length or the current place. Nothing
        /// moves, and any other request returns 0.
        /// </summary>
        public override long Seek(long Offset, System.IO.SeekOrigin Origin)
        {
            long result = 0;
            if ((Origin == System.IO.SeekOrigin.End) && (Offset == 0))
            {
                result = FTotalOut;
            }
            else if ((Origin == System.IO.SeekOrigin.Current) && (Offset == 0))
            {
                result = FWritten;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        public override void SetLength(long Value)
        {
        }

        /// <summary>
        /// Copies up to Count bytes from the four sections in order. Each step takes what it can
        /// and passes the rest of Count on, so one call may span several sections. Returns 0 once
        /// FWritten reaches FTotalOut.
        /// </summary>
        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            int O, P, K, B;
            byte[] E = null, A = null;
            int result = 0;
            O = Offset;
            int F;
            K = SBUtils.__Global.GetLength(FPrefix);
            B = SBUtils.__Global.GetLength(FPostfix);
            if (Count > 0)
            {
                if (FWritten < K)
                {
                    // K is 38 plus the prefix area, so prefix bytes are taken from FPrefix at
                    // offset FWritten.
                    P = (int)SBUtils.__Global.Min(K - FWritten, Count);
                    SBUtils.__Global.SBMove(FPrefix, (int)FWritten, Buffer, O, P);
                    result = result + P;
                    O = O + P;
                    FWritten = FWritten + P;
                    Count = Count - P;
                }
            }
            if (Count > 0)
            {
                if (FWritten < K + FDocLen)
                {
                    if (!FWriteBeginFired)
                    {
                        try
                        {
                            if (FOnObjectWriteBegin != null)
                            {
                                FOnObjectWriteBegin(this);
                            }
                        }
                        finally
                        {
                            FWriteBeginFired = true;
                        }
                    }
                    P = (int)SBUtils.__Global.Min((K + FDocLen) - FWritten, Count);
                    // The source may return fewer bytes than asked. The count actually read is
                    // what advances FWritten and what OnObjectWrite receives.
                    P = SBStreams.__Global.StreamRead(FSourceStream, ref Buffer, O, P);
                    if ((P > 0) && (FOnObjectWrite != null))
                    {
                        FOnObjectWrite(this, Buffer, O, P);
                    }
                    result = result + P;
                    O = O + P;
                    FWritten = FWritten + P;
                    Count = Count - P;
                }
            }
            if (Count > 0)
            {
                if (FWritten < (K + FDocWindowLen))
                {
                    // Filler between the source data and the window end is generated here, for
                    // example 3096 bytes for a 1000-byte source in a 4096-byte window.
                    P = (int)SBUtils.__Global.Min((K + FDocWindowLen) - FWritten, Count);
                    SBUtils.__Global.SetLength(ref A, P);
                    SBUtils.__Global.FillChar(A, 0, (byte)SBUtils.__Global.GetLength(A), 0);
                    SBUtils.__Global.SBMove(A, 0, Buffer, O, SBUtils.__Global.GetLength(A));
                    result = result + P;
                    O = O + P;
                    FWritten = FWritten + P;
                    Count = Count - P;
                }
            }
            if (Count > 0)
            {
                if (FWritten < (K + FDocWindowLen + B))
                {
                    if (!FWriteEndFired)
                    {
                        try
                        {
                            if (FOnObjectWriteEnd != null)
                            {
                                FOnObjectWriteEnd(this);
                            }
                            // For omlEnd the payload comes from OnMetadataNeeded, and for
                            // omlBeginning a trailer comes from OnTrailerNeeded; any other case
                            // writes an empty payload. The handler runs only after every source
                            // and filler byte has been read.
                            if ((FMetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd) && (FOnMetadataNeeded != null))
                            {
                                FOnMetadataNeeded(this, ref E);
                            }
                            else if ((FMetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning) && (FOnTrailerNeeded != null))
                            {
                                FOnTrailerNeeded(this, ref E);
                            }
                            else
                            {
                                E = SBUtils.__Global.EmptyArray();
                            }
                            F = SBUtils.__Global.GetLength(E);
                            // The payload plus its 4-byte length must fit in the postfix area
                            // fixed at construction. With B = 4, only an empty payload fits.
                            if (F + 4 > B)
                            {
                                throw new EElProtectedObjectUploadStreamError("Metadata is too large to fit in allocated window");
                            }
                            SBUtils.__Global.GetBytes32((uint)F, ref FPostfix, 0);
                            SBUtils.__Global.SBMove(E, 0, FPostfix, 4, SBUtils.__Global.GetLength(E));
                        }
                        finally
                        {
                            FWriteEndFired = true;
                        }
                    }
                    P = (int)(SBUtils.__Global.Min((K + FDocWindowLen + B) - FWritten, Count));
                    // The postfix is copied from the offset already reached inside it, so the area
                    // can be read over several calls.
                    SBUtils.__Global.SBMove(FPostfix, (int)(FWritten - K - FDocWindowLen), Buffer, O, P);
                    result = result + P;
                    FWritten = FWritten + P;
                }
            }
            return result;
        }

        public override void Write(byte[] Buffer, int Offset, int Count)
        {
        }

        public object Tag
        {
            get
            {
                return FTag;
            }
            set
            {
                FTag = value;
            }
        }

        public event TNotifyEvent OnObjectWriteBegin
        {
            add
            {
                FOnObjectWriteBegin = (TNotifyEvent)System.Delegate.Combine(FOnObjectWriteBegin, value);
            }
            remove
            {
                FOnObjectWriteBegin = (TNotifyEvent)System.Delegate.Remove(FOnObjectWriteBegin, value);
            }
        }

        public event TNotifyEvent OnObjectWriteEnd
        {
            add
            {
                FOnObjectWriteEnd = (TNotifyEvent)System.Delegate.Combine(FOnObjectWriteEnd, value);
            }
            remove
            {
                FOnObjectWriteEnd = (TNotifyEvent)System.Delegate.Remove(FOnObjectWriteEnd, value);
            }
        }

        public event TSBProtectedObjectWriteEvent OnObjectWrite
        {
            add
            {
                FOnObjectWrite = (TSBProtectedObjectWriteEvent)System.Delegate.Combine(FOnObjectWrite, value);
            }
            remove
            {
                FOnObjectWrite = (TSBProtectedObjectWriteEvent)System.Delegate.Remove(FOnObjectWrite, value);
            }
        }

        /// <summary>
        /// Multicast event: for a ref payload, the array used afterwards is the one left by the
        /// last handler to run.
        /// </summary>
        public event TSBProtectedObjectMetadataNeededEvent OnMetadataNeeded
        {
            add
            {
                FOnMetadataNeeded = (TSBProtectedObjectMetadataNeededEvent)System.Delegate.Combine(FOnMetadataNeeded, value);
            }
            remove
            {
                FOnMetadataNeeded = (TSBProtectedObjectMetadataNeededEvent)System.Delegate.Remove(FOnMetadataNeeded, value);
            }
        }

        public event TSBProtectedObjectMetadataNeededEvent OnTrailerNeeded
        {
            add
            {
                FOnTrailerNeeded = (TSBProtectedObjectMetadataNeededEvent)System.Delegate.Combine(FOnTrailerNeeded, value);
            }
            remove
            {
                FOnTrailerNeeded = (TSBProtectedObjectMetadataNeededEvent)System.Delegate.Remove(FOnTrailerNeeded, value);
            }
        }

    } // class TElProtectedObjectUploadStream

} // namespace SBDataStorageUtils
