/*
 * Provides helpers for copying bytes, strings and text lines between .NET streams, plus a growable
 * in-memory stream that stores bytes in a resizable array. The helpers copy in chunks of
 * cMemoryDelta (8192) bytes, and most report what they wrote by measuring how far the
 * destination's position moved. TElCustomMemoryMIMEStream keeps three linked values: fMemory,
 * whose length is the capacity; fSize, the count of bytes in use; and fPosition, the cursor. Its
 * subclasses add views of the same buffer as byte strings (TAnsiStringMIMEStream) or as 16-bit
 * wide strings (TWideStringMIMEStream). Each class has a MetaClass singleton that reports the type
 * and constructs new instances.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
#pragma warning disable 1591

namespace SBMIMEStream
{
    public class __Global
    {
        /// <summary>
        /// Seek-origin aliases re-exported so callers can write soBeginning, soCurrent and soEnd
        /// without qualifying TSeekOrigin.
        /// </summary>
        public const TSeekOrigin soBeginning = TSeekOrigin.soBeginning;

        public const TSeekOrigin soCurrent = TSeekOrigin.soCurrent;

        public const TSeekOrigin soEnd = TSeekOrigin.soEnd;

        public const string rsStreamReadError = "Stream read error";

        /// <summary>
        /// Message templates with a %s placeholder for the file name.
        /// </summary>
        public const string rsCannotOpenFile = "Cannot open file \"%s\"";

        internal const string rsCannotCreateFile = "Cannot create file \"%s\"";

        internal const string rsStreamWriteError = "Stream write error";

        /// <summary>
        /// Chunk size shared by the copy loops and the line reader, and the default growth step for
        /// memory streams; SetMemoryDelta falls back to it for values below 1.
        /// </summary>
        internal const int cMemoryDelta = 8192;

        /// <summary>
        /// Writes Count bytes of S starting at zero-based LPos; a negative Count means "to the end
        /// of S", and a Count that runs past the end is clamped, so with Len 10, LPos 3 and Count
        /// 20 it writes 7 bytes. Returns 0 for an empty S, negative LPos, zero Count or null
        /// stream.
        /// </summary>
        public static long WriteStringToStream(byte[] S, Stream Stream, long LPos, long Count)
        {
            long result = 0;
            long Len = (S != null ? S.Length : 0);
            if ((Len == 0) || (LPos < 0) || (Count == 0) || (Stream == null))
                return result;
            if (Count < 0)
                Count = Len - LPos + 0;
            else if (((LPos + Count) - 0) > Len)
                Count = Len - LPos + 0;
            byte[] Buf = null;
            Buf = SBStrUtils.__Global.BytesOfEx(S, LPos, Count);
            // Len is reused to hold the stream position before the write, so the result is the
            // distance the position moved rather than Count.
            Len = Stream.Position;
            Stream.Write(Buf, 0, (int)Count);
            SBUtils.__Global.ReleaseArray(ref Buf);
            result = Stream.Position - Len;
            return result;
        }

        /// <summary>
        /// Writes all bytes of S to the stream and returns the position change; an empty or null
        /// string, or a null stream, writes nothing and returns 0.
        /// </summary>
        public static long WriteWideStringToStream(string S, Stream Stream)
        {
            long result = 0;
            if (((S != null ? S.Length : 0) == 0) || (Stream == null))
                return result;
            byte[] Buf = SBUtils.__Global.BytesOf(S);
            result = Stream.Position;
            Stream.Write(Buf, 0, (Buf != null ? Buf.Length : 0));
            result = Stream.Position - result;
            return result;
        }

        /// <summary>
        /// Copies from Source's current position to Dest in chunks of at most 8192 bytes until
        /// Count bytes are copied, a read returns nothing, or a read comes back short. A negative
        /// Count means no limit. For example, Count 20000 yields chunks of 8192, 8192 and 3616.
        /// </summary>
        public static long WriteStreamToStream(Stream Source, Stream Dest, long Count = -1)
        {
            byte[] Buf = null;
            long Len, P, Written;
            long result = 0;
            if ((Source == null) || (Dest == null))
                return result;
            Len = Source.Length;
            // Nothing is copied when Source is empty or its cursor already sits at the end.
            if ((Len == 0) || (Len - Source.Position) == 0)
                return result;
            if (Count < 0)
                Count = long.MaxValue;
            SBUtils.__Global.SetLength(ref Buf, cMemoryDelta);
            while (result < Count)
            {
                // Len now holds the size of the next chunk: whatever is left of Count, capped at
                // the buffer size.
                Len = Count - result;
                if (Len > cMemoryDelta)
                    Len = cMemoryDelta;
                P = Source.Read(Buf, 0, (int)Len);
                if (P == 0)
                    break;
                Written = Dest.Position;
                Dest.Write(Buf, 0, (int)P);
                // Bytes written are measured by Dest's position change, so the total reflects what
                // Dest accepted.
                Written = Dest.Position - Written;
                result += Written;
                // A short read is taken as end of data, which avoids one more Read call that would
                // return 0.
                if (P < Len)
                    break;
            }
            SBUtils.__Global.ReleaseArray(ref Buf);
            return result;
        }

        /// <summary>
        /// Reads one line from Source's current position, optionally copies its bytes without the
        /// terminator into smDest, and leaves Source just past the terminator. Only CR ends a line,
        /// and an LF is consumed only when it directly follows that CR. Returns false, with
        /// iLineLength -1, when Source is null, already at its end, or holds a line longer than
        /// MaxLineLength while bReadLongLine is false.
        /// </summary>
        public static bool ReadLineFromStream(Stream Source, Stream smDest, ref int iLineLength, int MaxLineLength = -1, bool bReadLongLine = false, bool bSeekLongToEOL = false)
        {
            int Step, EOLLen, j, i;
            int TotalRead = 0;
            long StartPos, Pos, EndPos;
            byte[] Line = null;
            byte[] Line1 = new byte[1];
            bool bBreakFlag, bSkipLF;
            bool result = false;
            iLineLength = -1;
            if (Source == null)
                return result;
            // A MaxLineLength of 0 skips one line with no limit and copies nothing. The skipped
            // length goes into a local variable, so iLineLength stays -1.
            if (MaxLineLength == 0)
            {
                result = ReadLineFromStream(Source, null, ref TotalRead);
                return result;
            }
            if (MaxLineLength < 0)
                MaxLineLength = int.MaxValue;
            StartPos = Source.Position;
            // SeekStreamToEnd moves the cursor, so the start position is put back right after the
            // end is measured.
            EndPos = SeekStreamToEnd(Source);
            Source.Position = StartPos;
            if (StartPos == EndPos)
                return result;
            Pos = StartPos;
            // The chunk size is the smallest of 8192, MaxLineLength and the bytes left in the
            // stream. For example, 6 bytes left and no limit give a 6-byte buffer.
            Step = cMemoryDelta;
            if (Step > MaxLineLength)
                Step = MaxLineLength;
            i = (int)(EndPos - StartPos);
            if (Step > i)
                Step = i;
            SBUtils.__Global.SetLength(ref Line, Step);
            bBreakFlag = false;
            EOLLen = 0;
            TotalRead = 0;
            bSkipLF = false;
            // Each pass reads a chunk and looks for CR. Pos tracks the absolute offset of the
            // scan, and TotalRead counts the line bytes accepted so far.
            while ((!(bBreakFlag)) && (Pos < EndPos))
            {
                i = (int)(EndPos - Pos);
                if (i > Step)
                    i = Step;
                Source.Read(Line, 0, i);
                j = System.Array.IndexOf(Line, (byte)'\r', 0, i);
                bBreakFlag = j >= 0;
                if (bBreakFlag)
                    Pos += j;
                else
                {
                    Pos += i;
                    // No CR was found in this chunk, so the whole chunk is counted in TotalRead.
                    j = i;
                }
        // Once the line would exceed MaxLineLength, bReadLongLine decides the outcome: it either
        // truncates the line to exactly MaxLineLength bytes and stops, or gives up with a false
        // result.
        if ((TotalRead + j) > MaxLineLength)
        {
            if (bReadLongLine)
            {
                j = MaxLineLength - TotalRead;
                bBreakFlag = true;
                Pos -= i;
                Pos += j;
                // With bSeekLongToEOL, the remainder of the overlong line is skipped after the
                // loop instead of repositioning just past the truncated part.
                if (bSeekLongToEOL)
                    bSkipLF = true;
            }
            else
            {
                return result;
            }
        } else if (bBreakFlag) {
                    // A CR was found. If the next byte is inside the chunk it is checked there; if
                    // the CR was the chunk's last byte, one more byte is read from the stream.
                    // Either way, a following LF makes the terminator 2 bytes long.
                    EOLLen = 1;
                    if (((j + 1) + 1) <= i)
                    {
                        if (Line[(j + 1) + 0] == '\n')
                            EOLLen = 2;
                    }
                    else
                    {
                        i = (int)Source.Position;
                        Source.Read(Line1, 0, 1);
                        i = (int)(Source.Position - i);
                        if ((i == 1) && (Line1[0] == '\n'))
                            EOLLen = 2;
                    }
                }
                // Trace for "ab\r\ncd" at offset 0: the CR is at j = 2, Line[3] is LF, so EOLLen
                // is 2, TotalRead is 2, "ab" is copied and the cursor ends at 4.
                TotalRead += j;
            }
            SBUtils.__Global.ReleaseString(ref Line);
            result = true;
            if (smDest != null)
            {
                // The line is copied in a second pass from the saved start, because the scan
                // buffer is reused for every chunk and holds only the last one.
                Source.Position = StartPos;
                WriteStreamToStream(Source, smDest, TotalRead);
            }
            iLineLength = TotalRead;
            if (bSkipLF)
            {
                // The recursive call with no destination and no limit skips the rest of the
                // overlong line together with its terminator.
                ReadLineFromStream(Source, null, ref TotalRead);
            }
            else
            {
                Source.Position = Pos + EOLLen;
            }
            return result;
        }

        /// <summary>
        /// Byte-array variant: reads the line into a temporary TAnsiStringMIMEStream and returns
        /// its content, or an empty array when no line was read.
        /// </summary>
        public static bool ReadLineFromStream(Stream Source, ref byte[] sDest, int MaxLineLength = -1, bool bReadLongLine = false, bool bSeekLongToEOL = false)
        {
            int LineLength = 0;
            TAnsiStringMIMEStream Str;
            bool result = false;
            Str = new TAnsiStringMIMEStream();
            try
            {
                result = ReadLineFromStream(Source, Str, ref LineLength, MaxLineLength, bReadLongLine, bSeekLongToEOL);
                if (result)
                    sDest = Str.AnsiData;
                else
                    sDest = SBUtils.__Global.EmptyAnsiString();
            }
            finally
            {
                object TempObj;
                TempObj = Str;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Str = (TAnsiStringMIMEStream)TempObj;
            }
            return result;
        }

        /// <summary>
        /// Moves the cursor to the end and returns the resulting offset, which is the stream
        /// length; a null stream gives -1.
        /// </summary>
        public static long SeekStreamToEnd(Stream Stream)
        {
            long result;
            if (Stream == null)
            {
                result = -1;
                return result;
            }
            result = Stream.Seek(0, SeekOrigin.End);
            return result;
        }

        /// <summary>
        /// Requires exactly Count bytes from one Read call and throws ElStreamException on a short
        /// read.
        /// </summary>
        public static void ReadBuffer(Stream Stream, byte[] Buffer, int Count)
        {
            if (Stream.Read(Buffer, 0, Count) != Count)
            {
                throw new ElStreamException(rsStreamReadError);
            }
        }

        /// <summary>
        /// Same check at an offset into Buffer, but a Count of zero or less does nothing instead of
        /// throwing.
        /// </summary>
        public static void ReadBuffer(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            if ((Count > 0) && (Stream.Read(Buffer, Offset, Count) != Count))
            {
                throw new ElStreamException(rsStreamReadError);
            }
        }

        /// <summary>
        /// Returns the bytes actually read, or 0 for a null buffer or a non-positive Count, without
        /// treating a short read as an error.
        /// </summary>
        public static int ReadAnsi(Stream Stream, byte[] Buffer, int Count)
        {
            int result;
            if ((Count > 0) && (!(Buffer == null)))
                result = Stream.Read(Buffer, 0, Count);
            else
                result = 0;
            return result;
        }

        /// <summary>
        /// Throws ElStreamException unless the stream position advanced by exactly Count. A Count
        /// of zero or less also ends in the throw, because the early return is reached only after a
        /// full write.
        /// </summary>
        public static void WriteBuffer(Stream Stream, byte[] Buffer, int Offset, int Count)
        {
            long P;
            if (Count > 0)
            {
                P = Stream.Position;
                Stream.Write(Buffer, Offset, Count);
                P = Stream.Position - P;
                if (P == Count)
                {
                    return;
                }
            }
            throw new ElStreamException(rsStreamWriteError);
        }

        public static void WriteBuffer(Stream Stream, byte[] Buffer, int Count)
        {
            WriteBuffer(Stream, Buffer, 0, Count);
        }
    }

    public partial class TWideStringMIMEStream : TElCustomMemoryMIMEStream
    {
        /// <summary>
        /// Length in 16-bit units, rounded up, so a 5-byte buffer reports 3.
        /// </summary>
        protected internal long GetWLength()
        {
            long result = (fSize + 2 - 1) / 2;
            return result;
        }

        /// <summary>
        /// Resizes the buffer to Value * 2 bytes; negative values are ignored.
        /// </summary>
        protected internal void SetWLength(long Value)
        {
            if (Value >= 0)
            {
                Size = Value * 2;
            }
        }

        public TWideStringMIMEStream() : base()
        {
        }

        /// <summary>
        /// A null or empty string leaves the stream empty, with no capacity allocated.
        /// </summary>
        public TWideStringMIMEStream(string wsValue) : base()
        {
            if ((wsValue != null ? wsValue.Length : 0) > 0)
            {
                SetWideString(wsValue);
            }
        }

        public TWideStringMIMEStream(long ACapacity) : base(ACapacity)
        {
        }

        /// <summary>
        /// Encodes one character with WideBytesOf and writes it at the current position, advancing
        /// the cursor.
        /// </summary>
        public void WriteWChar(char ch)
        {
            byte[] arr = SBUtils.__Global.WideBytesOf(new string(ch, 1));
            WriteEx(arr, 0, (arr != null ? arr.Length : 0));
            SBUtils.__Global.ReleaseArray(ref arr);
        }

        /// <summary>
        /// Delegates to WriteWideStringToStream, which encodes with BytesOf, unlike WriteWChar, and
        /// returns the bytes written.
        /// </summary>
        public long WriteWString(string S)
        {
            long result = __Global.WriteWideStringToStream(S, this);
            return result;
        }

        public int CurrentWord
        {
            get
            {
                int result = GetCurrentWord();
                return result;
            }
        }

        public override string WideData
        {
            get
            {
                string result = GetWideString();
                return result;
            }

            set
            {
                SetWideString(value);
            }
        }

        public long WideLength
        {
            get
            {
                long result = GetWLength();
                return result;
            }

            set
            {
                SetWLength(value);
            }
        }

        /// <summary>
        /// This indexer hides the inherited Bytes indexer, so indexing a TWideStringMIMEStream
        /// yields 16-bit words from GetWords.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Words")]
        public new ushort this[long Index]
        {
            get
            {
                ushort result = GetWords(Index);
                return result;
            }

            set
            {
                SetWords(Index, value);
            }
        }

        public override char get_WChars(long Index)
        {
            char result = GetWChars(Index);
            return result;
        }

        public override void set_WChars(long Index, char value)
        {
            SetWChars(Index, value);
        }

        public class MetaClass : TElCustomMemoryMIMEStream.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TWideStringMIMEStream);
            }

            public override object @new()
            {
                return new TWideStringMIMEStream();
            }

            public object @new(string wsValue)
            {
                return new TWideStringMIMEStream(wsValue);
            }

            public override object @new(long ACapacity)
            {
                return new TWideStringMIMEStream(ACapacity);
            }
        }

        public override TElCustomMIMEStream.MetaClass GetMetaClass()
        {
            return TWideStringMIMEStream.MetaClass.Instance;
        }
    }

    public partial class TElCustomMemoryMIMEStream : TElCustomMIMEStream
    {
        /// <summary>
        /// Bytes in use. WriteEx and internalSetSize keep it no greater than fMemory's length.
        /// </summary>
        protected internal long fSize;

        /// <summary>
        /// Cursor for Read and WriteEx. internalSeek keeps it between 0 and fSize.
        /// </summary>
        protected internal long fPosition;

        /// <summary>
        /// Backing buffer whose length is the capacity. Only the first fSize bytes hold data.
        /// </summary>
        protected internal byte[] fMemory;

        /// <summary>
        /// Stored growth step. None of the code here reads it besides the MemoryDelta getter.
        /// </summary>
        protected internal int fMemoryDelta;

        /// <summary>
        /// Computes a target from the origin and clamps it to 0..fSize, so seeking never extends
        /// the stream. For soEnd, Offset is subtracted from the size: Seek(3, soEnd) on 10 bytes
        /// gives 7, and a target of -2 would give 0.
        /// </summary>
        protected internal long internalSeek(long Offset, TSeekOrigin Origin)
        {
            long result;
            switch (Origin)
            {
                case TSeekOrigin.soBeginning:
                    result = Offset;
                    break;
                case TSeekOrigin.soCurrent:
                    result = fPosition + Offset;
                    break;
                default:
                    result = fSize - Offset;
                    break;
            }
            if (result > fSize)
            {
                result = fSize;
            }
            else if (result < 0)
            {
                result = 0;
            }
            if (result != fPosition)
            {
                fPosition = result;
            }
            result = fPosition;
            return result;
        }

        /// <summary>
        /// Adopts the array as the buffer, so size equals its full length, and resets the cursor.
        /// </summary>
        protected internal void _SetMemory(byte[] Value)
        {
            fMemory = Value;
            fSize = (fMemory != null ? fMemory.Length : 0);
            fPosition = 0;
        }

        protected internal void SetMemoryDelta(int Value)
        {
            if (Value < 1)
            {
                Value = __Global.cMemoryDelta;
            }
            fMemoryDelta = Value;
        }

        /// <summary>
        /// Index is 1-based: Index 1 reads fMemory[0]. Any index outside 1..fSize returns 0 rather
        /// than throwing.
        /// </summary>
        public byte GetBytes(long Index)
        {
            byte result;
            if ((Index > 0) && (Index <= fSize))
                result = fMemory[(int)(Index - 1)];
            else
                result = 0;
            return result;
        }

        /// <summary>
        /// Writes with 1-based indexing; out-of-range indices are silently ignored.
        /// </summary>
        public void SetBytes(long Index, byte Value)
        {
            if ((Index > 0) && (Index <= fSize))
                fMemory[(int)(Index - 1)] = Value;
        }

        public byte GetChars(long Index)
        {
            byte result;
            if ((Index > 0) && (Index <= fSize))
                result = fMemory[(int)(Index - 1)];
            else
                result = 0;
            return result;
        }

        public void SetChars(long Index, byte Value)
        {
            if ((Index > 0) && (Index <= fSize))
                fMemory[(int)(Index - 1)] = Value;
        }

        /// <summary>
        /// Reinterprets the 16-bit word at Index as a char through a short cast.
        /// </summary>
        public char GetWChars(long Index)
        {
            char result = (char)(short)GetWords(Index);
            return result;
        }

        public void SetWChars(long Index, char Value)
        {
            SetWords(Index, Value);
        }

        protected internal override long GetCapacity()
        {
            long result = (fMemory != null ? fMemory.Length : 0);
            return result;
        }

        /// <summary>
        /// Resizes the buffer to NewCapacity, ignoring negative values and no-op requests. When the
        /// new capacity falls below the size, Size is lowered to match so fSize never exceeds the
        /// buffer.
        /// </summary>
        protected internal override void SetCapacity(long NewCapacity)
        {
            if ((NewCapacity >= 0) && (NewCapacity != (long)(fMemory != null ? fMemory.Length : 0)))
            {
                SBUtils.__Global.SetLength(ref fMemory, (int)NewCapacity);
                if (fSize > NewCapacity)
                {
                    Size = NewCapacity;
                }
            }
        }

        /// <summary>
        /// Negative sizes become 0, and the buffer is resized to exactly NewSize, so capacity
        /// equals size afterward. The cursor is cleared on an empty stream, or else pulled back to
        /// the last byte (fSize - 1) when it lies beyond it.
        /// </summary>
        protected internal void internalSetSize(long NewSize)
        {
            if (NewSize < 0)
                NewSize = 0;
            SBUtils.__Global.SetLength(ref fMemory, (int)NewSize);
            fSize = NewSize;
            if (fSize == 0)
            {
                fPosition = 0;
            }
            else if (fPosition > (fSize - 1))
            {
                fPosition = (fSize - 1);
            }
        }

        protected internal override void SetSize(long NewSize)
        {
            internalSetSize(NewSize);
        }

        /// <summary>
        /// Replaces all content with the bytes of sValue and leaves the cursor at 0, because Clear
        /// resets it.
        /// </summary>
        protected void SetAnsiString(byte[] sValue)
        {
            Clear();
            if ((sValue != null ? sValue.Length : 0) != 0)
            {
                fMemory = SBUtils.__Global.BytesOf(sValue);
                Size = (fMemory != null ? fMemory.Length : 0);
            }
        }

        /// <summary>
        /// Replaces all content with the WideBytesOf encoding of wsValue, cursor at 0.
        /// </summary>
        protected void SetWideString(string wsValue)
        {
            Clear();
            if ((wsValue != null ? wsValue.Length : 0) != 0)
            {
                fMemory = SBUtils.__Global.WideBytesOf(wsValue);
                Size = (fMemory != null ? fMemory.Length : 0);
            }
        }

        /// <summary>
        /// Returns a fresh empty array for an empty stream; otherwise it converts the used range
        /// 0..fSize-1.
        /// </summary>
        protected byte[] GetAnsiString()
        {
            byte[] result = null;
            if (fSize == 0)
            {
                SBUtils.__Global.SetLength(ref result, 0);
                return result;
            }
            result = SBStrUtils.__Global.StringOfEx(fMemory, 0, fSize - 1);
            return result;
        }

        /// <summary>
        /// A buffer shorter than 2 bytes yields an empty string. Otherwise the used range
        /// 0..fSize-1 is decoded.
        /// </summary>
        protected string GetWideString()
        {
            int L = (int)(fSize / 2);
            string result;
            if (L == 0)
            {
                result = "";
                return result;
            }
            result = SBStrUtils.__Global.WideStringOfEx(fMemory, 0, fSize - 1);
            return result;
        }

        public virtual byte[] AnsiData
        {
            get
            {
                byte[] result = GetAnsiString();
                return result;
            }

            set
            {
                SetAnsiString(value);
            }
        }

        public virtual string WideData
        {
            get
            {
                string result = GetWideString();
                return result;
            }

            set
            {
                SetWideString(value);
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Bytes")]
        public virtual byte this[long Index]
        {
            get
            {
                byte result = GetBytes(Index);
                return result;
            }

            set
            {
                SetBytes(Index, value);
            }
        }

        public virtual ushort get_Words(long Index)
        {
            ushort result = GetWords(Index);
            return result;
        }

        public virtual void set_Words(long Index, ushort value)
        {
            SetWords(Index, value);
        }

        public virtual byte get_Chars(long Index)
        {
            byte result = GetChars(Index);
            return result;
        }

        public virtual void set_Chars(long Index, byte value)
        {
            SetChars(Index, value);
        }

        public virtual char get_WChars(long Index)
        {
            char result = GetWChars(Index);
            return result;
        }

        public virtual void set_WChars(long Index, char value)
        {
            SetWChars(Index, value);
        }

        public TElCustomMemoryMIMEStream() : base()
        {
            SBUtils.__Global.SetLength(ref fMemory, 0);
            fSize = 0;
            fPosition = 0;
            fMemoryDelta = __Global.cMemoryDelta;
        }

        /// <summary>
        /// Pre-allocates ACapacity bytes while size and cursor stay 0; zero or negative values
        /// allocate nothing.
        /// </summary>
        public TElCustomMemoryMIMEStream(long ACapacity) : this()
        {
            if (ACapacity > 0)
            {
                SBUtils.__Global.SetLength(ref fMemory, (int)ACapacity);
            }
        }

        public override void Destroy()
        {
            Clear();
            base.Destroy();
        }

        /// <summary>
        /// Adopts Value as the buffer by reference with the cursor at 0. An ASize of zero or less,
        /// or one larger than the array, means the whole array: a 100-byte array with ASize 0 gets
        /// size 100.
        /// </summary>
        public void SetMemory(byte[] Value, long ASize)
        {
            fMemory = Value;
            long TempCap;
            TempCap = (fMemory != null ? fMemory.Length : 0);
            if (ASize <= 0 || ASize > TempCap)
                ASize = TempCap;
            fSize = ASize;
            fPosition = 0;
        }

        /// <summary>
        /// Writes from the cursor up to the end, or at most Count bytes when Count is non-negative,
        /// through _CopyTo. The cursor is restored in all cases, even when the copy throws. Returns
        /// 0 when the stream is empty, the cursor is at the end, or the target is null.
        /// </summary>
        public long SaveToStream(Stream Stream, long Count = -1)
        {
            long P, L;
            long result = 0;
            result = 0;
            if ((fSize != 0) && (fPosition < fSize) && (Stream != null))
            {
                P = fPosition;
                try
                {
                    L = fSize - fPosition;
                    if (Count >= 0 && Count < L)
                        L = Count;
                    result = _CopyTo(Stream, L);
                }
                finally
                {
                    fPosition = P;
                }
            }
            return result;
        }

        public long SaveToFileEx(string FileName, long Count = -1)
        {
            // FileMode.Create truncates an existing file; FileShare.Read lets other readers open
            // the file while it is being written.
            FileStream FS = new FileStream(FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            try
            {
                return SaveToStream(FS, Count);
            }
            finally
            {
                object TempObj;
                TempObj = FS;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FS = (FileStream)TempObj;
            }
        }

        /// <summary>
        /// Saves the whole content regardless of the cursor by temporarily moving the cursor to 0.
        /// Throws ElStreamException if fewer than fSize bytes were written, and restores the cursor
        /// either way.
        /// </summary>
        public void SaveToFile(string FileName)
        {
            long P;
            P = fPosition;
            try
            {
                fPosition = 0;
                if (SaveToFileEx(FileName, fSize) != fSize)
                {
                    throw new ElStreamException(__Global.rsStreamWriteError);
                }
            }
            finally
            {
                fPosition = P;
            }
        }

        /// <summary>
        /// Data is appended at the current position, and the position is put back afterwards. The
        /// capacity is first raised to hold the source length, or Count, past the position, to avoid regrowth.
        /// </summary>
        public long LoadFromStream(Stream Stream, long Count = -1)
        {
            long result = 0;
            if ((Stream == null) || (Count == 0))
                return result;
            // The limit comes from the source's total Length and not from what remains after its
            // cursor; WriteStreamToStream then stops at the source's end.
            result = Stream.Length;
            if ((result <= 0) || (Stream.Position >= result))
                return 0;
            // A positive Count below the source length limits the copy; for Length 1000 and Count
            // 300, capacity is raised to at least fPosition + 300.
            if ((Count > 0) && (Count < result))
            {
                result = Count;
            }
            if (Capacity < fPosition + result)
                Capacity = fPosition + result;
            {
                long tempP = fPosition;
                try
                {
                    // The copy goes through this stream's own Write path, which advances
                    // fPosition; the finally block puts the cursor back where loading began.
                    result = __Global.WriteStreamToStream(Stream, this, result);
                }
                finally
                {
                    fPosition = tempP;
                }
            }
            return result;
        }

        public long LoadFromFileEx(string FileName, long Count = -1)
        {
            // Opens an existing file for reading only; a missing file throws from the FileStream
            // constructor.
            FileStream FS = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                return LoadFromStream(FS, Count);
            }
            finally
            {
                object TempObj;
                TempObj = FS;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FS = (FileStream)TempObj;
            }
        }

        /// <summary>
        /// Loads the whole file starting at offset 0, trims capacity to size with Squeeze, and
        /// rewinds. On any failure the stream is cleared before the exception is rethrown.
        /// </summary>
        public void LoadFromFile(string FileName)
        {
            fPosition = 0;
            try
            {
                LoadFromFileEx(FileName);
                Squeeze();
                fPosition = 0;
            }
            catch (Exception)
            {
                Clear();
                throw;
            }
        }

        protected internal override long GetSize()
        {
            long result = fSize;
            return result;
        }

        /// <summary>
        /// Copies at most Count bytes from the cursor into Buffer at Offset and advances the
        /// cursor. Returns 0 at the end of data or for a negative Count.
        /// </summary>
        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            int result;
            if ((fPosition >= 0) && (Count >= 0))
            {
                result = (int)(fSize - fPosition);
                if (result > 0)
                {
                    if (result > Count)
                    {
                        result = Count;
                    }
                    System.Array.Copy(fMemory, fPosition, Buffer, Offset, result);
                    fPosition += result;
                    return result;
                }
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Writes Count bytes at the cursor. When the end passes the capacity, the buffer grows to
        /// exactly the new end; when it passes the size, fSize grows to it. For example, cursor 10,
        /// size 12 and Count 5 give size 15 and cursor 15. Returns 0 and writes nothing if Count is
        /// not positive or Offset is not inside Buffer.
        /// </summary>
        public override int WriteEx(byte[] Buffer, int Offset, int Count)
        {
            int result;
            if ((fPosition >= 0) && (Count > 0) && (((Buffer != null ? Buffer.Length : 0) - Offset) > 0))
            {
                long NewPos;
                NewPos = fPosition + Count;
                if (NewPos > 0)
                {
                    if (NewPos > fSize)
                    {
                        if (NewPos > Capacity)
                        {
                            internalSetCapacity(NewPos);
                        }
                        fSize = NewPos;
                    }
                    System.Array.Copy(Buffer, Offset, Memory, fPosition, Count);
                    fPosition = NewPos;
                    result = Count;
                    return result;
                }
            }
            result = 0;
            return result;
        }

        public override long Position
        {
            get
            {
                long result = fPosition;
                return result;
            }

            // Routed through internalSeek, so an assigned position is clamped to 0..fSize.
            set
            {
                internalSeek(value, TSeekOrigin.soBeginning);
            }
        }

        public override long Length
        {
            get
            {
                long result = fSize;
                return result;
            }
        }

        /// <summary>
        /// Truncates or extends the content via internalSetSize, which also pulls the cursor back
        /// inside the data.
        /// </summary>
        public override void SetLength(long Value)
        {
            internalSetSize(Value);
        }

        public override long Seek(long Offset, TSeekOrigin Origin)
        {
            long result = internalSeek(Offset, Origin);
            return result;
        }

        /// <summary>
        /// Empties the stream. The buffer is reallocated only when NewCapacity differs from its
        /// current length, so the default 0 releases all capacity while a positive value keeps or
        /// creates that much space.
        /// </summary>
        public void Clear(long NewCapacity = 0)
        {
            if (NewCapacity < 0)
                NewCapacity = 0;
            if (NewCapacity != (long)(Memory != null ? Memory.Length : 0))
            {
                SBUtils.__Global.SetLength(ref fMemory, (int)NewCapacity);
            }
            fSize = 0;
            fPosition = 0;
        }

        /// <summary>
        /// Shrinks or grows the buffer so capacity equals the bytes in use.
        /// </summary>
        public override void Squeeze()
        {
            if (Capacity != fSize)
            {
                Capacity = fSize;
            }
        }

        /// <summary>
        /// Ensures at least Count free bytes beyond fSize. With capacity 100, size 90 and Count 25,
        /// only 10 bytes are free, so capacity becomes 115. An empty buffer simply gets Count
        /// bytes.
        /// </summary>
        public override void Reserve(int Count)
        {
            long Delta;
            if (Count <= 0)
            {
                return;
            }
            long Capacity = this.Capacity;
            if (Capacity == 0)
            {
                this.Capacity = Count;
            }
            else
            {
                Delta = Capacity - fSize;
                if (Delta < Count)
                {
                    this.Capacity = Capacity + (Count - Delta);
                }
            }
        }

        /// <summary>
        /// Number of bytes left between the cursor and the end of data.
        /// </summary>
        public long SizePos()
        {
            long result = fSize - fPosition;
            return result;
        }

        /// <summary>
        /// Exposes the backing array itself, which may be longer than Length. Assigning goes
        /// through _SetMemory, so the whole new array counts as data.
        /// </summary>
        public byte[] Memory
        {
            get
            {
                return fMemory;
            }

            set
            {
                _SetMemory(value);
            }
        }

        public int MemoryDelta
        {
            get
            {
                return fMemoryDelta;
            }

            set
            {
                SetMemoryDelta(value);
            }
        }

        public class MetaClass : TElCustomMIMEStream.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElCustomMemoryMIMEStream);
            }

            public override object @new()
            {
                return new TElCustomMemoryMIMEStream();
            }

            public virtual object @new(long ACapacity)
            {
                return new TElCustomMemoryMIMEStream(ACapacity);
            }
        }

        public override TElCustomMIMEStream.MetaClass GetMetaClass()
        {
            return TElCustomMemoryMIMEStream.MetaClass.Instance;
        }
    }

    /// <summary>
    /// Byte-string view of the memory stream, adding single-byte and whole-array writes plus an
    /// AnsiLength alias for the size.
    /// </summary>
    public class TAnsiStringMIMEStream : TElCustomMemoryMIMEStream
    {
        public static TAnsiStringMIMEStream GetAnsiStringMIMEStream()
        {
            return CreateFromMetaClass(TAnsiStringMIMEStream.MetaClass.Instance);
        }

        public TAnsiStringMIMEStream() : base()
        {
        }

        /// <summary>
        /// A null or empty array leaves the stream empty; otherwise the bytes are loaded and the
        /// cursor is at 0.
        /// </summary>
        public TAnsiStringMIMEStream(byte[] sValue) : base()
        {
            if ((sValue != null ? sValue.Length : 0) > 0)
            {
                SetAnsiString(sValue);
            }
        }

        public TAnsiStringMIMEStream(long ACapacity) : base(ACapacity)
        {
        }

        /// <summary>
        /// Writes one byte at the cursor, extending the stream if the cursor is at the end.
        /// </summary>
        public void WriteChar(byte ch)
        {
            byte[] arr= new byte[1];
            arr[0] = ch;
            WriteEx(arr, 0, 1);
        }

        /// <summary>
        /// Writes the whole array at the cursor, using LPos 0 and Count -1 for "everything";
        /// returns 0 for a null or empty array.
        /// </summary>
        public long WriteString(byte[] S)
        {
            long result = __Global.WriteStringToStream(S, this, 0, -1);
            return result;
        }

        public long AnsiLength
        {
            get
            {
                return fSize;
            }

            // Setting the length truncates or zero-extends the content through internalSetSize,
            // which also resizes the buffer to exactly that length.
            set
            {
                internalSetSize(value);
            }
        }

        public override byte[] AnsiData
        {
            get
            {
                byte[] result = GetAnsiString();
                return result;
            }

            set
            {
                SetAnsiString(value);
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Bytes")]
        public override byte this[long Index]
        {
            get
            {
                byte result = GetBytes(Index);
                return result;
            }

            set
            {
                SetBytes(Index, value);
            }
        }

        public override byte get_Chars(long Index)
        {
            byte result = GetChars(Index);
            return result;
        }

        public override void set_Chars(long Index, byte value)
        {
            SetChars(Index, value);
        }

        public class MetaClass : TElCustomMemoryMIMEStream.MetaClass
        {
            public static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TAnsiStringMIMEStream);
            }

            public virtual TAnsiStringMIMEStream GetAnsiStringMIMEStream()
            {
                TAnsiStringMIMEStream result = TAnsiStringMIMEStream.CreateFromMetaClass(this);
                return result;
            }

            public override object @new()
            {
                return new TAnsiStringMIMEStream();
            }

            public object @new(byte[] sValue)
            {
                return new TAnsiStringMIMEStream(sValue);
            }

            public override object @new(long ACapacity)
            {
                return new TAnsiStringMIMEStream(ACapacity);
            }
        }

        public override TElCustomMIMEStream.MetaClass GetMetaClass()
        {
            return TAnsiStringMIMEStream.MetaClass.Instance;
        }

        /// <summary>
        /// Builds a new empty instance with zero capacity through the capacity constructor.
        /// </summary>
        public static TAnsiStringMIMEStream CreateFromMetaClass(TAnsiStringMIMEStream.MetaClass AMetaClass)
        {
            TAnsiStringMIMEStream result = new TAnsiStringMIMEStream(0L);
            return result;
        }
    }
}
