/*
 * Builds DER-style ASN.1 encodings as byte arrays: the writers emit one identifier byte, then
 * length octets from WriteSize, then the content. Most writers hand their content to
 * WritePrimitive. WritePrimitiveListSeq and WritePrimitiveArraySeq join already-encoded children
 * under a constructed tag such as 0x30, 0x31 or 0xA0, so nested structures are built inside out,
 * children first. The file also holds tag, tag-class and error constants and a process-wide parser
 * pool. ASN1ParserFactory creates the pool lazily under a global lock, and each parser taken with
 * GetASN1Parser must go back through ReleaseASN1Parser to be reset and freed for reuse.
 */
using System;
using SBBaseClasses;
using SBDateTime;
using SBLists;
using SBStrUtils;
using SBUtils;
using SysUtils = SBUtils.__Global;
using SrtUtils = SBStrUtils.__Global;

namespace SBASN1 {
    public partial class __Global
    {
    /// <summary>
    /// Universal tag numbers. The writers put a tag value straight into the single identifier byte,
    /// so constructed forms add 0x20 themselves, as WriteListSequence does to turn 0x10 into 0x30.
    /// </summary>
    public const int asn1Boolean = 0x01;
    public const int asn1Integer = 0x02;
    public const int asn1BitStr = 0x03;
    public const int asn1OctetStr = 0x04;
    public const int asn1NULL = 0x05;
    public const int asn1Object = 0x06;
    public const int asn1Real = 0x09;
    public const int asn1Enumerated = 0x0A;
    public const int asn1UTF8String = 0x0C;
    public const int asn1Sequence = 0x10;
    public const int asn1Set = 0x11;
    public const int asn1NumericStr= 0x12;
    public const int asn1PrintableStr = 0x13;
    public const int asn1T61String = 0x14;
    /// <summary>
    /// Same number as asn1T61String, so both names yield identifier 0x14.
    /// </summary>
    public const int asn1TeletexStr = 0x14;
    public const int asn1IA5String = 0x16;
    public const int asn1UTCTime = 0x17;
    public const int asn1GeneralizedTime = 0x18;
    public const int asn1VisibleStr = 0x1A;
    public const int asn1GeneralStr = 0x1B;
    /// <summary>
    /// Numbers 0 through 8, matching the low bits of identifiers A0 to A8; the writers in this file
    /// use the literal 0xA0 instead of these.
    /// </summary>
    public const int asn1A0 = 0x00;
    public const int asn1A1 = 0x01;
    public const int asn1A2 = 0x02;
    public const int asn1A3 = 0x03;
    public const int asn1A4 = 0x04;
    public const int asn1A5 = 0x05;
    public const int asn1A6 = 0x06;
    public const int asn1A7 = 0x07;
    public const int asn1A8 = 0x08;

    /// <summary>
    /// Tag-class codes, not identifier bits: 0 to 3 follow the order universal, application,
    /// context-specific, private, and 4 marks end-of-contents.
    /// </summary>
    public const int asn1tUniversal = 0;
    public const int asn1tApplication = 1;
    public const int asn1tSpecific = 2;
    public const int asn1tPrivate = 3;
    public const int asn1tEOC = 4;

    public const int SB_MAX_ASN1_DEPTH = 1000;
    public const int SB_DEF_ASN1_DATA_BLOCK_SIZE = 65536;

    /// <summary>
    /// Error codes for this unit sit just above the facility base 512; ReleaseASN1Parser throws 520
    /// together with SObjectNotFoundInPool.
    /// </summary>
    public const int ERROR_FACILITY_ASN1 = 512;
	public const int ERROR_ASN1_INVALID_STRUCTURE = 513;
	public const int ERROR_ASN1_INVALID_LENGTH_VALUE = 514;
	public const int ERROR_ASN1_TAG_DEPTH_OVER_LIMIT = 515;
	public const int ERROR_ASN1_INVALID_STREAM_DATA = 516;
	public const int ERROR_ASN1_UNEXPECTED_STREAM_END = 517;
	public const int ERROR_ASN1_BUFFER_LENGTH_OVER_LIMIT = 518;
	public const int ERROR_ASN1_INTERNAL_ERROR = 519;
	public const int ERROR_ASN1_OBJECT_NOT_FOUND_IN_POOL = 520;
	public const int ERROR_ASN1_STACK_EMPTY = 521;
	public const int ERROR_ASN1_UNKNOWN_PATH = 522;
	public const int ERROR_ASN1_TERMINATED = 523;
	public const int ERROR_ASN1_UNSUPPORTED_PATH_FORMAT = 524;
    public const int ERROR_ASN1_TAG_READONLY = 525;
    public const string SMaxDepthExceeded = "Maximal ASN.1 tag depth exceeded";
    public const string SObjectNotFoundInPool = "Object not found in the pool";

    /// <summary>
    /// Byte-sink delegate called by WriteRevertBytes. It stays null until something assigns it, and
    /// invoking it while null throws NullReferenceException.
    /// </summary>
    public static asn1tWriteFunc asn1WriteFunc;

    /// <summary>
    /// Pool instance created on the first call to ASN1ParserFactory and read afterwards without
    /// taking the lock.
    /// </summary>
    internal static TElASN1ParserFactory G_ASN1ParserFactory = null;

    internal const int asn1MaxTagSize = 100;
    public static bool asn1RevertTagBytes = true;
    public static bool asn1RevertReadInts = true;

    /// <summary>
    /// Returns true only when both tag classes and both sizes match and bytes 1 through TagSize1
    /// agree. Index 0 is never compared, so each tag array needs at least TagSize1+1 entries. Two
    /// size-0 tags of one class compare equal with no bytes read.
    /// </summary>
    internal static bool CompareTypes(short TagType1, byte[] Tag1, int TagSize1, short TagType2, byte[] Tag2, int TagSize2) {
        bool Result = false;
        if ((TagType1 != TagType2) || (TagSize1 != TagSize2))
            return Result;
        int i;
        for (i = 1; i <= TagSize1; i++) {
            if (Tag1[i] != Tag2[i])
                return Result;
        }
        Result = true;

        return Result;
    } // CompareTypes


    /// <summary>
    /// True only for a universal-class tag whose value fits in one byte and equals Uni. Size is 1
    /// exactly when Tag is at most 0xFF, so a tag above 0xFF fails regardless of Uni.
    /// </summary>
    internal static bool IsUniType(short TagType, uint Tag, byte Uni) {
        byte Size;
        bool Cond;
        if (Tag <= 0xFF)
            Size = 1;
        else if (Tag <= 0xFFFF)
            Size = 2;
        else if (Tag <= 0xFFFFFF)
            Size = 3;
        else
            Size = 4;

        Cond = (Size == 1) && (Tag == Uni) && (TagType == asn1tUniversal);

        return Cond;
    } // IsUniType


    /// <summary>
    /// Counts significant bits by shifting right until nothing is left. For example, 5 (binary 101)
    /// gives 3 and 256 gives 9, while 0 or any negative input gives 0 because the loop never runs.
    /// </summary>
    internal static int noOfBits(int Bits) {
        int Result = 0;
        while (Bits > 0) {
            Bits >>= 1;
            Result += 1;
        }
        return Result;
    } // noOfBits


    /// <summary>
    /// Sends Data one byte per call through asn1WriteFunc with offsets Size-1 down to 0, so the
    /// bytes go out last first. For Size 3 the offsets are 2, 1 and 0.
    /// </summary>
    internal static void WriteRevertBytes(byte[] Stream, byte[] Data, int Size) {
        for (; Size > 0; Size--) {
            asn1WriteFunc(Stream, Data, 1, Size - 1);
        }
    } // WriteRevertBytes

    public static void asn1ParseStream(byte[] Stream, asn1tCallBackFunc CallBack) {
    } // asn1ParseStream


    /// <summary>
    /// Wraps already-encoded elements in a SEQUENCE: 0x10 with the constructed bit 0x20 gives
    /// identifier 0x30.
    /// </summary>
    public static byte[] WriteListSequence(TElByteArrayList Strings) {
        byte[] Result = WritePrimitiveListSeq(asn1Sequence | 0x20, Strings);
        return Result;
    } // WriteListSequence

    public static byte[] WriteArraySequence(byte[][] Values) {
        byte[] Result = WritePrimitiveArraySeq(asn1Sequence | 0x20, Values);
        return Result;
    } // WriteArraySequence

    /// <summary>
    /// Concatenates the children under one tag with a length covering their total. With children of
    /// 3 and 4 bytes and tag 0x30, the result is 30 07 followed by the seven child bytes. Null
    /// entries count as empty, and a null list throws on Strings.Count.
    /// </summary>
    public static byte[] WritePrimitiveListSeq(byte Tag, TElByteArrayList Strings) {
        int i;
        int TotalLength = 0;
        int ptr;
        byte[] Result = null, Temp = null;

        for (i = 0; i <= Strings.Count - 1; i++) {
            TotalLength += (((Strings[i] == null) ? 0 : ((byte[])Strings[i]).Length));
        }

        // The buffer is sized once from the summed length, so the list entries must not change
        // between the summing loop and the copy loop.
        try {
            Temp = WriteSize((uint)TotalLength);
            SBUtils.__Global.SetLength(ref Result, 1 + (((Temp == null) ? 0 : Temp.Length)) + TotalLength);
            Result[0] = Tag;
            SBUtils.__Global.SBMove(Temp, 0, Result, 1, (((Temp == null) ? 0 : Temp.Length)));
            ptr = 1 + (((Temp == null) ? 0 : Temp.Length));
        }
        finally {
            // Only the length octets are released here; the copy loop below runs after this block.
            SBUtils.__Global.ReleaseArray(ref Temp);
        }

        for (i = 0; i <= Strings.Count - 1; i++) {
            Temp = (byte[])Strings[i];
            SBUtils.__Global.SBMove(Temp, 0, Result, ptr, (((Temp == null) ? 0 : Temp.Length)));
            ptr += (((Temp == null) ? 0 : Temp.Length));
        }

        return Result;
    } // WritePrimitiveListSeq

    /// <summary>
    /// Array form of WritePrimitiveListSeq. A null array gives just the tag and a zero length, for
    /// example 30 00 through WriteArraySequence.
    /// </summary>
    public static byte[] WritePrimitiveArraySeq(byte Tag, byte[][] Strings) {
        int i;
        int TotalLength = 0;
        byte[] Result = null, Temp = null;

        if (Strings != null) {
            for (i = 0; i < Strings.Length; i++) {
                TotalLength += (((Strings[i] == null) ? 0 : ((byte[])Strings[i]).Length));
            }
        }

        try {
            Temp = WriteSize((uint)TotalLength);
            SBUtils.__Global.SetLength(ref Result, 1 + (((Temp == null) ? 0 : Temp.Length)) + TotalLength);
            Result[0] = Tag;
            SBUtils.__Global.SBMove(Temp, 0, Result, 1, (((Temp == null) ? 0 : Temp.Length)));

            int ptr = 1 + (((Temp == null) ? 0 : Temp.Length));
            if (Strings != null) {
                for (i = 0; i < Strings.Length; i++) {
                    Temp = Strings[i];
                    SBUtils.__Global.SBMove(Temp, 0, Result, ptr, (((Temp == null) ? 0 : Temp.Length)));
                    ptr += (((Temp == null) ? 0 : Temp.Length));
                }
            }
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref Temp);
        }

        return Result;
    } // WritePrimitiveArraySeq

    /// <summary>
    /// SET variant: 0x11 with the constructed bit gives 0x31. Children are kept in the given order,
    /// not sorted.
    /// </summary>
    public static byte[] WriteSet(TElByteArrayList Strings) {
        byte[] Result = WritePrimitiveListSeq(asn1Set | 0x20, Strings);
        return Result;
    } // WriteSet

    public static byte[] WriteSet(byte[][] Strings) {
        byte[] Result = WritePrimitiveArraySeq(asn1Set | 0x20, Strings);
        return Result;
    } // WriteSet

    /// <summary>
    /// Context-specific constructed tag [0] with the children concatenated; WriteExplicit gives the
    /// same identifier around a single encoded value.
    /// </summary>
    public static byte[] WriteA0(TElByteArrayList Strings) {
        byte[] Result = WritePrimitiveListSeq(0xA0, Strings);
        return Result;
    } // WriteA0

    public static byte[] WriteA0(byte[][] Strings) {
        byte[] Result = WritePrimitiveArraySeq(0xA0, Strings);
        return Result;
    } // WriteA0

    public static byte[] WriteExplicit(byte[] Data) {
        byte[] Result = WritePrimitive(0xA0, Data);
        return Result;
    } // WriteExplicit

    /// <summary>
    /// Encodes Data as an unsigned big-endian magnitude in INTEGER form, or under TagID. Leading
    /// zero bytes are dropped, and an empty or all-zero input becomes the single byte 00. A 00 is
    /// put back in front when the first kept byte has its top bit set, so the value stays positive.
    /// For 00 00 80 01 the scan stops at i=2 and the result is 02 03 00 80 01.
    /// </summary>
    public static byte[] WriteInteger(byte[] Data, byte TagID = asn1Integer) {
        byte[] array;
        int Size, i;

        array = null;
        i = 0;
        Size = ((Data == null) ? 0 : Data.Length);
        while ((i < Size) && Data[i] == 0) {
            i += 1;
        }
        if (i >= Size) {
            SBUtils.__Global.SetLength(ref array, 1);
            array[0] = 0;
        }
        else if (Data[i] >= 0x80) {
            SBUtils.__Global.SetLength(ref array, Size - i + 1);
            array[0] = 0;
            SBUtils.__Global.SBMove(Data, i, array, 1, Size - i);
        }
        else {
            SBUtils.__Global.SetLength(ref array, Size - i);
            SBUtils.__Global.SBMove(Data, i, array, 0, Size - i);
        }

        byte[] Result = WritePrimitive(TagID, array);
        SBUtils.__Global.ReleaseArray(ref array);

        return Result;
    } // WriteInteger

    /// <summary>
    /// Writes the value into a 4-byte big-endian buffer and passes only the used tail to the
    /// byte-array overload. For 0x1234 the buffer is {00,00,12,34}, the loop stops with i=1, and
    /// bytes 2..3 are cloned. A negative value's tail is its two's complement and is written as is.
    /// </summary>
    public static byte[] WriteInteger(int Number, byte TagID = asn1Integer) {
        byte[] array, temp;
        int i;

        array = null;
        if (Number == 0) {
            array = WriteInteger(SBUtils.__Global.GetBytes8(0), TagID);
        }
        else {
            SBUtils.__Global.SetLength(ref array, 4);
            SBUtils.__Global.FillChar(array, (((array)==null)?0:array.Length), 0, 0);
            i = (((array) == null) ? 0 : array.Length) - 1;
            // A negative value stops once only sign bits remain and the last byte written carries the sign.
            while (Number != 0 && !(Number == -1 && i < array.Length - 1 && array[i + 1] >= 0x80)) {
                array[i] = (byte)(Number & 0xFF);
                Number >>= 8;
                i--;
            }

            // Keeps only the bytes the loop filled, from index i+1 to the end.
            temp = SBUtils.__Global.CloneArray(array, i + 1, (((array) == null) ? 0 : array.Length) - i - 1);
            
            // Number is still -1 here only for a negative input, whose bytes are already two's
            // complement and go out unchanged; -129 leaves FF 7F and gives 02 02 FF 7F. A positive
            // tail goes through the byte overload, which adds the 00 guard, so 0x80 becomes 02 02
            // 00 80.
            array = (Number < 0) ? WritePrimitive(TagID, temp) : WriteInteger(temp, TagID);
            SBUtils.__Global.ReleaseArray(ref temp);
        }

        byte[] Result = array;
        return Result;
    } // WriteInteger

    public static byte[] WriteOID(byte[] Data) {
        byte[] Result = WritePrimitive(asn1Object, Data);
        return Result;
    } // WriteOID

    public static byte[] WritePrintableString(string Data) {
        byte[] Result = WriteStringPrimitive(asn1PrintableStr, Data);
        return Result;
    } // WritePrintableString

    public static byte[] WritePrintableString(byte[] Data) {
        byte[] Result = WritePrimitive(asn1PrintableStr, Data);
        return Result;
    } // WritePrintableString

    public static byte[] WriteUTF8String(string Data) {
        byte[] tmp;

        tmp = SrtUtils.StrToUTF8(Data);
        byte[] Result = WriteStringPrimitive(asn1UTF8String, tmp);
        SBUtils.__Global.ReleaseArray(ref tmp);

        return Result;
    } // WriteUTF8String

    public static byte[] WriteUTF8String(byte[] Data) {
        byte[] Result = WritePrimitive(asn1UTF8String, Data);
        return Result;
    } // WriteUTF8String

    public static byte[] WriteIA5String(string Data) {
        byte[] Result = WriteStringPrimitive(asn1IA5String, Data);
        return Result;
    } // WriteIA5String

    public static byte[] WriteIA5String(byte[] Data) {
        byte[] Result = WriteStringPrimitive(asn1IA5String, Data);
        return Result;
    } // WriteIA5String

    public static byte[] WriteUTCTime(string Data) {
        byte[] Result = WriteStringPrimitive(asn1UTCTime, Data);
        return Result;
    } // WriteUTCTime

    /// <summary>
    /// Formats the tens and units digits of Value. For example, 7 gives 07, and any hundreds are
    /// dropped, so 123 gives 23.
    /// </summary>
    static string TwoDigits(ushort Value) {
        string Result;

        Result = ((Value/0x0A) % 0x0A).ToString() + (Value % 0x0A).ToString();

        return Result;
    } // TwoDigits

    /// <summary>
    /// Builds a GeneralizedTime as YYYYMMDDHHMMSSZ with whole seconds only. T is used as given with
    /// no time-zone conversion, and Z is appended regardless.
    /// </summary>
    public static byte[] WriteGeneralizedTime(DateTime T) {
        System.Text.StringBuilder S;
        byte[] Temp = null;

        try {
            S = new System.Text.StringBuilder();

            // Years below 1000 are zero-padded to four digits, so year 5 becomes 0005.
            if (T.Year < 1000) {
                S.Append(string.Format("{0:D4}", T.Year));
            }
            else {
                S.Append(T.Year.ToString());
            }
            S.Append(TwoDigits((ushort)(T.Month)));
            S.Append(TwoDigits((ushort)(T.Day)));
            S.Append(TwoDigits((ushort)(T.Hour)));
            S.Append(TwoDigits((ushort)(T.Minute)));
            S.Append(TwoDigits((ushort)(T.Second)));
            S.Append('Z');

            // The digits and Z are ASCII, so UTF-8 gives one byte per character.
            Temp = System.Text.Encoding.UTF8.GetBytes(S.ToString());
            byte[] Result = WritePrimitive(asn1GeneralizedTime, Temp);

            return Result;
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref Temp);
            S = null;
        }
    } // WriteGeneralizedTime

    /// <summary>
    /// DER length octets. Values below 0x80 use the short form of one byte. Values up to 0xFF use
    /// 0x81 followed by one byte, and anything larger uses 0x80 plus the count of big-endian bytes
    /// that follow (two, three or four).
    /// For example, 300 gives 82 01 2C.
    /// </summary>
    public static byte[] WriteSize(uint Size) {
        byte[] Result = null;
        if (Size < 0x80) {
            SBUtils.__Global.SetLength(ref Result, 1);
            Result[0] = (byte)Size;
        }
        else if (Size >= 0x80 && Size < 0x100) {
            SBUtils.__Global.SetLength(ref Result, 2);
            Result[0] = 0x81;
            Result[1] = (byte)Size;
        }
        else {
            int n = (Size < 0x10000) ? 2 : ((Size < 0x1000000) ? 3 : 4);
            SBUtils.__Global.SetLength(ref Result, n + 1);
            Result[0] = (byte)(0x80 + n);
            // Writes the most significant byte first: for n=3 the shifts are 16, 8 and 0.
            for (int k = 1; k <= n; k++)
                Result[k] = (byte)((Size >> (8 * (n - k))) & 0xFF);
        }

        return Result;
    } // WriteSize

    /// <summary>
    /// The content is a leading unused-bits byte followed by Data, so the length is Data.Length+1.
    /// That byte is set to 0, meaning every bit of the last byte is used. Two data bytes give 03 03
    /// 00 followed by the two bytes.
    /// </summary>
    public static byte[] WriteBitString(byte[] Data) {
        byte[] Size = WriteSize((uint)(((Data == null) ? 0 : Data.Length) + 1));
        byte[] Result = null;
        SBUtils.__Global.SetLength(ref Result, 1 + ((Size == null) ? 0 : Size.Length) + 1 + ((Data == null) ? 0 : Data.Length));
        Result[0] = asn1BitStr;
        SBUtils.__Global.SBMove(Size, 0, Result, 1, ((Size == null) ? 0 : Size.Length));
        SBUtils.__Global.SBMove(Data, 0, Result, 1 + ((Size == null) ? 0 : Size.Length) + 1, ((Data == null) ? 0 : Data.Length));
        Result[1 + ((Size == null) ? 0 : Size.Length)] = 0x00;
        SBUtils.__Global.ReleaseArray(ref Size);

        return Result;
    } // WriteBitString

    /// <summary>
    /// The length octets use the character count of Data, and exactly that many bytes of
    /// BytesOfString's result are copied. A null string yields length 0.
    /// </summary>
    public static byte[] WriteOctetString(string Data) {
        byte[] Size;
        byte[] Temp = SBUtils.__Global.EmptyArray();

        Size = WriteSize((uint)(((Data==null)?0:Data.Length)));
        byte[] Result = new byte[1 + ((Size == null) ? 0 : Size.Length) + ((Data == null) ? 0 : Data.Length)];
        Result[0] = asn1OctetStr;
        SBUtils.__Global.SBMove(Size, 0, Result, 1, ((Size == null) ? 0 : Size.Length));
        Temp = SBUtils.__Global.BytesOfString(Data);
        SBUtils.__Global.SBMove(Temp, 0, Result, 1 + ((Size == null) ? 0 : Size.Length), ((Data == null) ? 0 : Data.Length));
        SBUtils.__Global.ReleaseArray(ref Size);
        SBUtils.__Global.ReleaseArray(ref Temp);

        return Result;
    } // WriteOctetString

    public static byte[] WriteOctetString(byte[] Data) {
            byte[] Size = WriteSize((uint)(((Data==null)?0:Data.Length)));
            byte[] Result = new byte[1 + ((Size == null) ? 0 : Size.Length) + ((Data == null) ? 0 : Data.Length)];
            Result[0] = asn1OctetStr;
            SBUtils.__Global.SBMove(Size, 0, Result, 1, ((Size == null) ? 0 : Size.Length));
            SBUtils.__Global.SBMove(Data, 0, Result, 1 + ((Size == null) ? 0 : Size.Length), ((Data == null) ? 0 : Data.Length));
            SBUtils.__Global.ReleaseArray(ref Size);

        return Result;
    } // WriteOctetString

    /// <summary>
    /// Same layout as the string form of WriteOctetString, but under tag 0x1A; the buffers are
    /// released in finally even if a copy throws.
    /// </summary>
    public static byte[] WriteVisibleString(string Data) {
        byte[] Result = null, Temp = null, Size = null;
        try {
            Size = WriteSize((uint)(((Data==null)?0:Data.Length)));
            SBUtils.__Global.SetLength(ref Result, 1 + ((Size == null) ? 0 : Size.Length) + ((Data == null) ? 0 : Data.Length));
            Result[0] = asn1VisibleStr;
            SBUtils.__Global.SBMove(Size, 0, Result, 1, ((Size == null) ? 0 : Size.Length));
            Temp = SBUtils.__Global.BytesOfString(Data);
            SBUtils.__Global.SBMove(Temp, 0, Result, 1 + ((Size == null) ? 0 : Size.Length), ((Data == null) ? 0 : Data.Length));
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref Size);
            SBUtils.__Global.ReleaseArray(ref Temp);
        }

        return Result;
    } // WriteVisibleString

    /// <summary>
    /// Fixed three bytes: 01 01 FF for true and 01 01 00 for false, the DER values.
    /// </summary>
    public static byte[] WriteBoolean(bool Data) {
        byte[] Result = null;
        SBUtils.__Global.SetLength(ref Result, 3);
        Result[0] = asn1Boolean;
        Result[1] = 1;
        if (Data)
            Result[2] = 0xFF;
        else
            Result[2] = 0x00;

        return Result;
    } // WriteBoolean

    /// <summary>
    /// Always the two bytes 05 00.
    /// </summary>
    public static byte[] WriteNULL() {
        byte[] Result = null;
        SBUtils.__Global.SetLength(ref Result, 2);
        Result[0] = asn1NULL;
        Result[1] = 0;

        return Result;
    } // WriteNULL

    /// <summary>
    /// Base writer for a single element: the tag byte, the WriteSize length, then Data. Three data
    /// bytes under tag 04 give 04 03 followed by the data, 200 bytes give 04 81 C8, and null Data
    /// counts as length 0.
    /// </summary>
    public static byte[] WritePrimitive(byte Tag, byte[] Data) {
        byte[] Size = WriteSize((uint)(((Data == null) ? 0 : Data.Length)));
        byte[] Result = new byte[1 + ((Size == null) ? 0 : Size.Length) + ((Data == null) ? 0 : Data.Length)];
        Result[0] = Tag;
        SBUtils.__Global.SBMove(Size, 0, Result, 1, ((Size == null) ? 0 : Size.Length));
        SBUtils.__Global.SBMove(Data, 0, Result, 1 + ((Size == null) ? 0 : Size.Length), ((Data == null) ? 0 : Data.Length));
        SBUtils.__Global.ReleaseArray(ref Size);

        return Result;
    } // WritePrimitive

    /// <summary>
    /// String input is turned into bytes by BytesOfString before encoding; the byte[] overload
    /// passes data straight to WritePrimitive.
    /// </summary>
    public static byte[] WriteStringPrimitive(byte Tag, string Data) {
        byte[] Temp = SBUtils.__Global.BytesOfString(Data);
        byte[] Result = WritePrimitive(Tag, Temp);
        SBUtils.__Global.ReleaseArray(ref Temp);
        return Result;
    } // WriteStringPrimitive

    public static byte[] WriteStringPrimitive(byte Tag, byte[] Data) {
        byte[] Result = WritePrimitive(Tag, Data);
        return Result;
    } // WriteStringPrimitive

    /// <summary>
    /// Returns the shared parser pool, creating it on first use.
    /// </summary>
    public static TElASN1ParserFactory ASN1ParserFactory() {
        if (G_ASN1ParserFactory == null)
        {
            SBUtils.__Global.AcquireGlobalLock();
            try
            {
                // Checked again under the lock so that two threads passing the outer test at once
                // create only one factory.
                if (G_ASN1ParserFactory == null)
                {
                    G_ASN1ParserFactory = new TElASN1ParserFactory();
                    SBUtils.__Global.RegisterGlobalObject(G_ASN1ParserFactory, 120, null);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseGlobalLock();
            }
        }
        return G_ASN1ParserFactory;
    }
    } // __Global

    public class Unit : __Global
    {
        public Unit()
        {
        }
    }

    /// <summary>
    /// Pool of reusable parsers. FList holds every parser made, FBusy marks the ones lent out, and
    /// the methods that change the list or flags do so under FCS. The pool only grows, and parsers
    /// leave it through Clear.
    /// </summary>
    public class TElASN1ParserFactory : TSBDisposableBase {
        protected ArrayList FList;
        protected SBSharedResource.TElSharedResource FCS;

        public TElASN1ParserFactory() : base()
        {
            FCS = new SBSharedResource.TElSharedResource();
            FList = new ArrayList();
        }

        /// <summary>
        /// Clear runs first because it takes FCS, which is freed right after. Busy parsers are
        /// dropped from the list without being disposed.
        /// </summary>
        public override void Destroy() {
            object tmp;

            Clear(false);
            tmp = FCS;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCS = (SBSharedResource.TElSharedResource)tmp;
            tmp = FList;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FList = (ArrayList)tmp;
            base.Destroy();
        } // Destroy

        /// <summary>
        /// Hands out the first idle parser, marking it busy under the write lock. When every parser
        /// is in use or the pool is empty, it creates a new one, marks it busy and adds it.
        /// </summary>
        public TElASN1Parser GetASN1Parser() {
            int i;
            TElASN1Parser Result = null;
            FCS.WaitToWrite();
            try {
                for (i = 0; i <= FList.Count - 1; i++) {
                    if (!((TElASN1Parser)(FList[i])).FBusy) {
                        Result = ((TElASN1Parser)(FList[i]));
                        Result.FBusy = true;
                        break;
                    }
                }

                if (Result == null) {
                    Result = new TElASN1Parser();
                    Result.FBusy = true;
                    FList.Add(Result);
                }
            }
            finally {
                FCS.Done();
            }

            return Result;
        } // GetASN1Parser

        /// <summary>
        /// Returns a parser to the pool: it is found by reference, reset and marked idle, and the
        /// caller's variable is set to null. A null or already idle parser returns quietly. A busy
        /// parser not in the list, such as one held across Clear, throws
        /// ERROR_ASN1_OBJECT_NOT_FOUND_IN_POOL and keeps the caller's reference.
        /// </summary>
        public void ReleaseASN1Parser(ref TElASN1Parser Parser) {
            if (Parser == null)
                return;
            if (!Parser.FBusy)
                return;

            int i;
            bool Found = false;
            FCS.WaitToWrite();
            try {
                for (i = 0; i <= FList.Count - 1; i++) {
                    if (FList[i] == (object)Parser) {
                        Parser.Reset();
                        Parser.FBusy = false;
                        Found = true;
                        break;
                    }
                }
            }
            finally {
                FCS.Done();
            }

            if (!Found)
                throw new EElASN1Error(__Global.ERROR_ASN1_OBJECT_NOT_FOUND_IN_POOL, __Global.SObjectNotFoundInPool);

            Parser = null;
        } // ReleaseASN1Parser

        /// <summary>
        /// Disposes idle parsers, and busy ones too when ForceDestruction is set. The list is then
        /// emptied in finally, even if a Dispose throws. Busy parsers skipped here stay undisposed
        /// and out of the pool, so a later ReleaseASN1Parser on one of them throws.
        /// </summary>
        public void Clear(bool ForceDestruction = false) {
            FCS.WaitToWrite();
            try {
                try {
                    int i;
                    for (i = 0; i <= FList.Count - 1; i++) {
                        if ((((TElASN1Parser)(FList[i])).FBusy) && (!ForceDestruction)) {
                            continue;
                        }
                        ((TElASN1Parser)(FList[i])).Dispose();
                    }
                }
                finally {
                    FList.Clear();
                }
            }
            finally {
                FCS.Done();
            }
        } // Clear
    } // SBASN1.TElASN1ParserFactory

    /// <summary>
    /// Read-error exception whose constructors each pass their arguments unchanged to the matching
    /// ESecureBlackboxError constructor.
    /// </summary>
    public class EElASN1ReadError : ESecureBlackboxError {
        public EElASN1ReadError(string AMessage) : base(AMessage)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElASN1ReadError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElASN1ReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElASN1ReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElASN1ReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElASN1ReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElASN1ReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElASN1ReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } // EElASN1ReadError
} // namespace SBASN1
