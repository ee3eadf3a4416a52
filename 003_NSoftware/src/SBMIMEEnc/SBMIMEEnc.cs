/*
 * Encodes and decodes MIME content in two ways: static helpers that turn bytes into
 * quoted-printable or base64 text and unpack header encoded words of the form =?charset?X?text?=,
 * and forward-only stream wrappers that translate data as it passes to or from an inner stream.
 * For headers, DecodeHeader picks a decoder from the encoding type, ParseHeader splits out the
 * charset and payload, and a body decoder converts the payload. The stream base class holds the
 * inner stream, an optional read limit, a line length for soft breaks, an error flag and the
 * current line's byte count. ReInit sets all of this and is reached from the stream-taking
 * constructor or the Stream setter. Each stream class has a singleton MetaClass that supplies its
 * factory, encoding name and default line length.
 */
using System;
using System.IO;
namespace SBMIMEEnc {
public partial class __Global {
public const TElEncodingType etNotEncoded = TElEncodingType.etNotEncoded;
public const TElEncodingType etQuotedPrintable = TElEncodingType.etQuotedPrintable;
public const TElEncodingType etBase64 = TElEncodingType.etBase64;
public const int cSplitOutLenDef = 70;
/// <summary>
/// Default line lengths by index: TElMimeEncodingStream's default reads entry 0 and
/// quoted-printable reads entry 1.
/// </summary>
public static int[] cSplitOutLenDefByEnc = new int[]{70, 70, 76};
public const int cMinusOne = -1;
internal const int Base64ReadBufSize = 2048000;
internal const int Base64WriteSize = 2048000;
/// <summary>
/// Only quoted-printable and base64 are decoded; for any other Encoding, Charset stays empty and
/// Decoded stays null. The Q or B letter inside the encoded word is never checked, so the caller's
/// Encoding alone picks the decoder.
/// </summary>
public static void DecodeHeader(byte[] Encoded, TElEncodingType Encoding, out string Charset, out byte[] Decoded) {
    Charset = SBStrUtils.__Global.EmptyString;
    Decoded = null;
    if (Encoding == TElEncodingType.etQuotedPrintable) {
        DecodeQuotedPrintableHeader(Encoded, out Charset, out Decoded);
    } else
    if (Encoding == TElEncodingType.etBase64) {
        DecodeBase64Header(Encoded, out Charset, out Decoded);
    }

}

/// <summary>
/// Encodes Source from Offset onward as a header Q payload, appending to Dest rather than replacing
/// it, and leaves Offset just past the last consumed byte so the caller can continue with the next
/// chunk. Example with Max 6 and Source "a?b": 'a' makes len 1, '?' becomes an =XX triple for len
/// 4, then 4 + 3 &gt; 6 stops the loop, so Dest gains four bytes and Offset is 2.
/// </summary>
public static void EncodeQuotedPrintableBodyForHeader(byte[] Source, ref int Offset, int Max, ref byte[] Dest) {
    int SourceLen = (Source != null) ? Source.Length : 0;
    byte ch;
    int i=SourceLen;
    int len=0;
    while (Offset <= i - 1) {
        ch = Source[Offset];
        // Copied as is: printable ASCII from '!' to '~' except '?', '_' and '=', which the
        // decoders below read as end of word, space and start of escape. Space, control bytes and
        // bytes above 126 are escaped.
        if ((ch != 63) && (ch != 95) && (ch != 61) && (ch > 32 && ch < 61 || ch > 61 && ch < 127)) {
            SBUtils.__Global.SetLength(ref Dest, ((Dest != null) ? Dest.Length : 0) + 1);
            Dest[Dest.Length - 1] = ch;
            len++;
        }
        else {
            byte[] hex = ToHex2A(ch);
            int Dest_Len=(Dest != null) ? Dest.Length : 0;
            SBUtils.__Global.SetLength(ref Dest, Dest_Len + 3);
            Dest[0+Dest_Len] = 61;
            Dest[0+Dest_Len+1] = hex[0];
            Dest[0+Dest_Len+2] = hex[1];
            len += 3;
        }
        Offset++;
        // len counts output bytes, so an "=XX" triple adds three to it. The loop stops once one
        // more escaped byte could push the output past Max.
        if (len + 3 > Max)
            break;
    }
}
/// <summary>
/// Same rules as the byte overload, but Dest is overwritten with only this call's output instead of
/// appended to, and each char is escaped through its byte value.
/// </summary>
public static void EncodeQuotedPrintableBodyForHeader(string Source, ref int Offset, int Max, ref string Dest) {
    int SourceLen = (Source != null) ? Source.Length : 0;
    char ch;
    int i=SourceLen;
    int len=0;
    string hex;
    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
    while (Offset <= i - 1) {
        ch = Source[Offset];
        if ((ch != '?') && (ch != '_') && (ch != '=') && (ch > 32 && ch < '=' || ch > '=' && ch < 127)) {
            stringBuilder.Append(ch);
            len++;
        }
        else {
            hex = ToHex2S((byte) ch);
            stringBuilder.Append('=');
            stringBuilder.Append(hex);
            len += 3;
        }
        Offset++;
        if (len + 3 > Max)
            break;
    }
    Dest = stringBuilder.ToString();
}
/// <summary>
/// Encodes one group starting at index 0, sized by InpLen mod 3: remainder 0 takes three bytes, 1
/// takes one, 2 takes two, so InpLen 4 encodes only InpCh[0]. OutCh is filled by the per-group
/// overloads; InpLen 0 or less leaves it untouched.
/// </summary>
public static void ToBase64(ref byte[] InpCh, int InpLen, ref byte[] OutCh) {
    if (InpLen > 0) {
        int j = InpLen % 3;
        if (j == 0) {
            ToBase64(InpCh[0], InpCh[1], InpCh[2], ref OutCh);
        }
        else
        if (j == 1) {
            ToBase64(InpCh[0], ref OutCh);
        }
        else
        if (j == 2) {
            ToBase64(InpCh[0], InpCh[1], ref OutCh);
        }

    }

}
/// <summary>
/// Same as the previous overload, but the group starts at StartIdx.
/// </summary>
public static void ToBase64(ref byte[] InpCh, int StartIdx, int InpLen, ref byte[] OutCh) {
    if (InpLen > 0) {
        int j = InpLen % 3;
        if (j == 0) {
            ToBase64(InpCh[StartIdx], InpCh[StartIdx + 1], InpCh[StartIdx + 2], ref OutCh);
        }
        else
        if (j == 1) {
            ToBase64(InpCh[StartIdx], ref OutCh);
        }
        else
        if (j == 2) {
            ToBase64(InpCh[StartIdx], InpCh[StartIdx + 1], ref OutCh);
        }

    }

}
/// <summary>
/// Encodes the whole input, then breaks the text into lines of SplitOnLen characters, each followed
/// by CRLF. Example: 57 input bytes make 19 groups, 76 characters; with SplitOnLen 70 the result is
/// 70 characters, CRLF, then 6 characters. SplitOnLen 0 or less yields one unbroken line, and empty
/// input returns an empty array.
/// </summary>
public static byte[] ToBase64(byte[] InpStr, int SplitOnLen) {
    int InpLen, cnt, rest, ind;
    byte[] OutCh = null;
    byte[] OutStr = null;
    byte[] Dest, Temp, RetVal = SBUtils.__Global.EmptyAnsiString();
    // Each three-byte group, or the final short group, encodes to four characters.
    SBUtils.__Global.SetLength(ref OutCh, 4);
    InpLen = (InpStr != null) ? InpStr.Length : 0;
    if (InpLen == 0)
        return RetVal;

    cnt = (int)(InpLen / 3);
    rest = (int)(InpLen % 3);
    SBUtils.__Global.SetLength(ref OutStr, 0);
    for (int stop = (int)cnt - 1, a = 0; a <= stop; a++) {
        ind = a * 3;
        ToBase64(InpStr[ind], InpStr[ind + 1], InpStr[ind + 2], ref OutCh);
        AppendCharArrayToAnsiString(ref OutStr, OutCh);
    }

    // A leftover one or two bytes goes through the short-group overloads, which produce the final
    // four-character group.
    switch (rest) {
        case 1 : {
            ToBase64(InpStr[InpLen - 1], ref OutCh);
            AppendCharArrayToAnsiString(ref OutStr, OutCh);
        }
        break;
        case 2 : {
            ToBase64(InpStr[InpLen - 1 - 1], InpStr[InpLen - 1], ref OutCh);
            AppendCharArrayToAnsiString(ref OutStr, OutCh);
        }
        break;
    }

    OutCh = null;
    InpLen = (OutStr != null) ? OutStr.Length : 0;
    if (SplitOnLen > 0) {
        cnt = (int)(InpLen / SplitOnLen);
        rest = (int)(InpLen % SplitOnLen);
    }
    else {
        // Without splitting, the whole text is treated as the remainder and copied after the line
        // loop, which runs zero times.
        cnt = 0;
        rest = InpLen;
        SplitOnLen = InpLen;
    }

    SBUtils.__Global.SetLength(ref RetVal, 0);
    for (int stop_0 = (int)cnt, b = 1; b <= stop_0; b++) {
        Dest = RetVal;
        Temp = SBStrUtils.__Global.Copy(OutStr, (b - 1) * SplitOnLen, SplitOnLen);
        RetVal = SBStrUtils.__Global.SBConcatAnsiStrings(new byte[][]{Dest, Temp, SBConstants.__Global.CRLFByteArray});
        SBUtils.__Global.ReleaseString(ref Dest);
        SBUtils.__Global.ReleaseString(ref Temp);
    }

    // Only a trailing partial line lacks CRLF; when the text length is an exact multiple of
    // SplitOnLen, the result ends with CRLF.
    if (rest > 0) {
        Dest = RetVal;
        Temp = SBStrUtils.__Global.Copy(OutStr, cnt * SplitOnLen, rest);
        RetVal = SBStrUtils.__Global.SBConcatAnsiStrings(Dest, Temp);
        SBUtils.__Global.ReleaseString(ref Dest);
        SBUtils.__Global.ReleaseString(ref Temp);
    }

    return RetVal;
}
/// <summary>
/// Decodes one group of up to four characters held in InpCh, which needs room for four bytes
/// because padding is written into it in place. Two or three characters are padded with '=' to
/// four. A single character holds only six bits, so it is rejected with false and OutCh and OutLen
/// are left as they were. OutLen comes from Base64ToBytes.
/// </summary>
public static bool FromBase64(ref byte[] InpCh, int InpLen, ref byte[] OutCh, ref int OutLen) {
    bool Result;
    switch (InpLen % 4) {
        case 1:
            return false;
        case 2:
            InpCh[2] = 61;
            InpCh[3] = 61;
            break;
        case 3 :
            InpCh[3] = 61;
            break;
    }

    Base64ToBytes(ref InpCh, 4, ref OutCh, ref OutLen);
    Result = true;
    return Result;
}
/// <summary>
/// Decodes base64 text into sOutData, gathering alphabet characters four at a time and appending
/// each decoded group. Bad input does not stop decoding: stray characters are skipped and only make
/// the result false. Null or empty input returns true with empty output.
/// </summary>
public static bool FromBase64(byte[] sBase64, ref byte[] sOutData) {
    byte[] InBuf = null;
    byte[] OutBuf = null;
    bool Result = true, NewLineStatus = false;
    int InBufLen = 0, OutBufLen = 0, OutLen, InLen, I;
    byte Bch;
    SBUtils.__Global.SetLength(ref sOutData, 0);
    SBUtils.__Global.SetLength(ref InBuf, 4);
    InBufLen = 0;
    SBUtils.__Global.SetLength(ref OutBuf, 3);
    I = -1;
    InLen = (sBase64 != null) ? sBase64.Length : 0;
    while (I < InLen - 1) {
        I = I + 1;
        Bch = sBase64[I];
        // A CR counts only as part of CRLF, which also clears the whitespace flag; a lone CR makes
        // the result false.
        if (Bch == 13) {
            if (((I + 1) <= InLen - 1) && (sBase64[I + 1] == 10)) {
                I = I + 1;
                NewLineStatus = false;
            }
            else {
                Result = false;
            }

            continue;
        }

        switch (Bch) {
            // Tab or space is allowed only before a line break: NewLineStatus stays set until the
            // next CRLF, and any alphabet character seen while it is set makes the result false.
            case 9 : case 32 : {
                NewLineStatus = true;
            }
            continue;
        }

        // The first '=' ends the data; everything after it is ignored.
        if (Bch == 61)
            break;

        if ((((Bch >= 65) && (Bch <= 90)) || ((Bch >= 97) && (Bch <= 122)) || ((Bch >= 48) && (Bch <= 57)) || (Bch == 43) || (Bch == 47))) {
            if (NewLineStatus == true)
                Result = false;

            InBuf[InBufLen] = Bch;
            InBufLen = InBufLen + 1;
            if (InBufLen == 4) {
                InBufLen = 0;
                FromBase64(ref InBuf, 4, ref OutBuf, ref OutBufLen);
                if (OutBufLen > 0) {
                    OutLen = (sOutData != null) ? sOutData.Length : 0;
                    SBUtils.__Global.SetLength(ref sOutData, OutLen + OutBufLen);
                    sOutData[OutLen + 0 + 0] = OutBuf[0];
                    if (OutBufLen > 1)
                        sOutData[OutLen + 1 + 0] = OutBuf[1];

                    if (OutBufLen > 2)
                        sOutData[OutLen + 2 + 0] = OutBuf[2];

                }

            }

        }
        else {
            Result = false;
        }

    }

    // A leftover partial group is padded and decoded here. Example: "QQ==" stops at '=' with two
    // characters buffered, which decode into one byte. NewLineStatus is reused to hold the group
    // call's return value, so a single leftover character turns the result false.
    if (InBufLen > 0) {
        NewLineStatus = FromBase64(ref InBuf, InBufLen, ref OutBuf, ref OutBufLen);
        if (OutBufLen > 0) {
            OutLen = (sOutData != null) ? sOutData.Length : 0;
            SBUtils.__Global.SetLength(ref sOutData, OutLen + OutBufLen);
            sOutData[OutLen + 0] = OutBuf[0];
            if (OutBufLen > 1)
                sOutData[OutLen + 1 + 0] = OutBuf[1];

            if (OutBufLen > 2)
                sOutData[OutLen + 2 + 0] = OutBuf[2];

        }

        if (Result == true)
            Result = NewLineStatus;

    }

    return Result;
}
/// <summary>
/// Splits an encoded word by its '?' marks, starting after the two leading bytes. Example
/// "=?utf-8?Q?a_b?=": the '?' at 7 makes Charset bytes 2 to 6, "utf-8"; the '?' at 9 sets Start to
/// 10; the '?' at 13, followed by '=', returns Parsed as bytes 10 to 12, "a_b". A '?' in the
/// payload that is not followed by '=' stays in the copied payload.
/// </summary>
internal static void ParseHeader(byte[] Encoded, out string Charset, out byte[] Parsed) {
    int Ind = 2;
    int Size = (Encoded != null) ? Encoded.Length : 0, Start, CurrInd = Size - 1;
    Charset = SBStrUtils.__Global.EmptyString;
    Parsed = SBUtils.__Global.EmptyAnsiString();
    bool CharsetDone = false;
    bool CharacterSetEncodingDone = false;
    Start = Ind;
    // Stopping one byte before the end keeps the Encoded[Ind + 1] lookahead in range.
    while (Ind < CurrInd) {
        if (Encoded[Ind] == 63) {
            if (!CharsetDone) {
                CharsetDone = true;
                Parsed = SBStrUtils.__Global.SBCopy(Encoded, Start, Ind - Start);
                Charset = SBUtils.__Global.StringOfAnsiString(Parsed);
                SBUtils.__Global.ReleaseString(ref Parsed);
            }
            else if (!CharacterSetEncodingDone) {
                CharacterSetEncodingDone = true;
                Start = Ind + 1;
            }
            else if (Encoded[Ind + 1] == 61) {
                Parsed = SBStrUtils.__Global.SBCopy(Encoded, Start, Ind - Start);
                return;
            }

        }

        Ind = Ind + 1;
    }

}
/// <summary>
/// Returns a hex digit's value, upper or lower case, or -1 for any other byte; for '0' to '9',
/// masking with 15 works because those codes are 0x30 to 0x39.
/// </summary>
internal static int ToHexDigit(byte ch) {
    int Result;
    if (ch >= 48 && ch <= 57) {
        Result = ch & 15;
    }
    else
    if (ch >= 65 && ch <= 70) {
        Result = ch - 65 + 10;
    }
    else
    if (ch >= 97 && ch <= 102) {
        Result = ch - 97 + 10;
    }
    else {
        Result = -1;
    }

    return Result;
}
/// <summary>
/// Decodes a Q payload: '=' and the next two bytes become one byte through StrToByte, '_' becomes a
/// space, a CR and a following LF are dropped, and other bytes are copied. DecodedStr is cleared
/// first and then grown by one concatenation per output byte.
/// </summary>
internal static void DecodeQuotedPrintableBodyForHeader(byte[] EncodedStr, ref byte[] DecodedStr) {
    int Ind;
    byte[] str = null;
    SBUtils.__Global.SetLength(ref DecodedStr, 0);
    SBUtils.__Global.SetLength(ref str, 2);
    Ind = 0;
    while (Ind <= ((EncodedStr != null) ? EncodedStr.Length : 0) - 1) {
        if (EncodedStr[Ind] == 13) {
            Ind = Ind + 1;
            if ((Ind <= ((EncodedStr != null) ? EncodedStr.Length : 0) - 1) && (EncodedStr[Ind] == 10)) {
                Ind = Ind + 1;
            }

        }
        else
        if (EncodedStr[Ind] == 61) {
            // Two bytes must follow the '='; otherwise the '=' is kept as a literal byte. Example
            // "a=3": at index 1 only one byte follows, so the output is "a=3" unchanged.
            if (Ind <= ((EncodedStr != null) ? EncodedStr.Length : 0) - 2 - 1) {
                str[0] = EncodedStr[Ind + 1];
                str[1] = EncodedStr[Ind + 2];
                DecodedStr = SBStrUtils.__Global.SBConcatAnsiStrings(DecodedStr, StrToByte(str));
                Ind = Ind + 3;
            }
            else {
                DecodedStr = SBStrUtils.__Global.SBConcatAnsiStrings(DecodedStr, SBUtils.__Global.AnsiStringOfString("="));
                Ind = Ind + 1;
            }

        }
        else
        if (EncodedStr[Ind] == 95) {
            DecodedStr = SBStrUtils.__Global.SBConcatAnsiStrings(DecodedStr, SBUtils.__Global.AnsiStringOfString(" "));
            Ind = Ind + 1;
        }
        else {
            DecodedStr = SBStrUtils.__Global.SBConcatAnsiStrings(DecodedStr, EncodedStr[Ind]);
            Ind = Ind + 1;
        }

    }

}
internal static void DecodeQuotedPrintableHeader(byte[] Encoded, out string Charset, out byte[] Decoded) {
    byte[] Parsed;
    Decoded = null;
    ParseHeader(Encoded, out Charset, out Parsed);
    DecodeQuotedPrintableBodyForHeader(Parsed, ref Decoded);
    SBUtils.__Global.ReleaseString(ref Parsed);
}
/// <summary>
/// Same flow as the quoted-printable variant; the boolean from FromBase64 is not passed on, so
/// malformed base64 still yields whatever bytes were decoded.
/// </summary>
internal static void DecodeBase64Header(byte[] Encoded, out string Charset, out byte[] Decoded) {
    byte[] Parsed;
    Decoded = null;
    ParseHeader(Encoded, out Charset, out Parsed);
    FromBase64(Parsed, ref Decoded);
    SBUtils.__Global.ReleaseString(ref Parsed);
}
/// <summary>
/// Formats a byte as two uppercase hex digits, padding values up to 15 with a leading zero, so 10
/// gives "0A" and 63 gives "3F".
/// </summary>
internal static string ToHex2S(byte B) {
    string Result = SBStrUtils.__Global.EmptyString;
    char[] HexCh = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
    SBUtils.__Global.SetLength(ref Result, 2);
    if (B > 15)
        Result = (new string(HexCh[B >> 4], 1)) + (new string(HexCh[B & 15], 1));
    else
        Result = "0" + (new string(HexCh[B], 1));

    return Result;
}
/// <summary>
/// Appends by replacing S with the concatenation result, so callers must keep using the updated
/// reference.
/// </summary>
internal static void AppendCharArrayToAnsiString(ref byte[] S, byte[] AnsiCharArray) {
    S = SBUtils.__Global.SBConcatArrays(S, AnsiCharArray);
}
/// <summary>
/// Maps a 6-bit value to the base64 alphabet: 0 to 25 give 'A' to 'Z', 26 to 51 give 'a' to 'z', 52
/// to 61 give '0' to '9', 62 gives '+', and any larger value gives '/'. Example: 52 gives 48 + 0,
/// the digit '0'.
/// </summary>
internal static byte Base64Digit(byte B) {
    byte Result = new byte();
    if (B < 26) {
        Result = (byte) (65 + B);
    }
    else
    if (B < 52) {
        Result = (byte) (97 + (B - 26));
    }
    else
    if (B < 62) {
        Result = (byte) (48 + (B - 52));
    }
    else if (B == 62) {
        Result = 43;
    }
    else {
        Result = 47;
    }

    return Result;
}
}

public class TElQuotedPrintableStream : TElMimeEncodingStream {
/// <summary>
/// Writes Count bytes as one unit, emitting a soft break "=" CRLF first when they would push the
/// current line past fSplitOnLen, so an =XX escape is never split. Example with length 70: at 69
/// bytes a three-byte escape would make 72, so the break comes first and the count restarts at 3.
/// The break's '=' is not counted, so a line holds fSplitOnLen bytes plus that '='.
/// </summary>
protected internal void AddToInnerStream(byte[] Buf, int Count) {
    byte[] crlf = new byte[]{61, 13, 10};
    if (fCharInLineCount + Count > fSplitOnLen) {
        fStream.Write(crlf, 0, 3);
        fCharInLineCount = 0;
    }

    fStream.Write(Buf, 0, Count);
    fCharInLineCount = fCharInLineCount + Count;
}
protected internal new static int GetSplitOutLenDefault() {
    return GetQuotedPrintableSplitOutLen(TElQuotedPrintableStream.MetaClass.Instance);
}
/// <summary>
/// Decodes into Buffer until Count bytes are produced or the inner stream ends. Malformed input
/// sets fErrorOccured, but decoding goes on with the raw bytes. Soft-break state lives in locals,
/// so it does not carry over between calls, and an escape is always read whole within one call.
/// </summary>
public override int Read(byte[] Buffer, int Offset, int Count) {
    TElQuotedPrintableStream me = this;
    int ReadIndex;
    byte ch = 0;
    bool SoftBreakOccured;
    byte[] Temp = null;
    try {
        {
            ReadIndex = 0;
            SoftBreakOccured = false;
            SBUtils.__Global.SetLength(ref Temp, 2);
            while (ReadIndex < Count && me.ReadFromInnerStream(ref ch) != 0) {
                switch (ch) {
                    // Line breaks in the encoded data are hard breaks and pass through unchanged.
                    case 13 : case 10 : {
                        Buffer[Offset + ReadIndex] = ch;
                        ReadIndex = ReadIndex + 1;
                    }
                    break;
                    case 61 : {
                        if (SoftBreakOccured)
                            fErrorOccured = true;

                        // Reads the two bytes after '='. Only uppercase hex digits are accepted
                        // without complaint; a lowercase digit or other byte sets the error flag
                        // but is still stored in Temp. A tab or space marks trailing whitespace,
                        // and CR LF marks a soft line break that produces no output.
                        for (int stop = 1, i = 0; i <= stop; i++) {
                            if (me.ReadFromInnerStream(ref ch) == 0) {
                                fErrorOccured = true;
                                return ReadIndex;
                            }

                            if ((ch >= 48 & ch <= 57 || ch >= 65 & ch <= 70)) {
                                Temp[i] = ch;
                            }
                            else
                            if (ch != 9 && ch != 32) {
                                // '=' CR LF is a soft line break; a CR without a following LF sets
                                // the error flag.
                                if (ch == 13) {
                                    if (me.ReadFromInnerStream(ref ch) != 0 && ch == 10) {
                                        SoftBreakOccured = false;
                                        break;
                                    }
                                    else {
                                        fErrorOccured = true;
                                    }

                                }
                                else {
                                    fErrorOccured = true;
                                    Temp[i] = ch;
                                }

                            }
                            else {
                                SoftBreakOccured = true;
                                break;
                            }

                        }

                        // ch still holds the last byte read: after a soft break ending in LF, or
                        // after whitespace, there is nothing to emit. Otherwise the two digits in
                        // Temp become one output byte.
                        if (ch == 32 || ch == 9 || ch == 10) {
                            continue;
                        }

                        ch = __Global.StrToAnsiChar(Temp);
                        Buffer[Offset + ReadIndex] = ch;
                        ReadIndex = ReadIndex + 1;
                    }
                    break;
                    // Tabs and spaces are copied unless an '=' followed by whitespace was seen
                    // earlier in this call, after which they are dropped. Only '=' CR LF clears
                    // that state, and a further '=' while it is set is an error.
                    case 9 : case 32 : {
                        if (SoftBreakOccured)
                            break;

                        Buffer[Offset + ReadIndex] = ch;
                        ReadIndex = ReadIndex + 1;
                    }
                    break;
                    // Bytes outside printable ASCII, and a bare '=' never reaches here, are
                    // flagged as errors but still copied.
                    default : {
                        if (!(ch >= 33 && ch <= 60 || ch >= 62 && ch <= 126)) {
                            fErrorOccured = true;
                        }

                        Buffer[Offset + ReadIndex] = ch;
                        ReadIndex = ReadIndex + 1;
                    }
                    break;
                }
            }

        }
    }
    finally {
        Temp = null;
    }

    return ReadIndex;
}
/// <summary>
/// Encodes Count bytes: tab, LF, CR and printable ASCII other than '=' are written as is, and
/// everything else becomes '=' plus the two hex bytes from ToHex2A. Each unit goes through
/// AddToInnerStream for line splitting. Returns Count.
/// </summary>
public override int WriteEx(byte[] Buffer, int Offset, int Count) {
    TElQuotedPrintableStream me = this;
    byte[] Temp = null;
    byte[] hex;
    int CurrInd = 0;
    SBUtils.__Global.SetLength(ref Temp, 3);
    while (CurrInd < Count) {
        Temp[0] = Buffer[Offset + CurrInd];
        if (Temp[0] != 61 && (Temp[0] == 9 || Temp[0] == 10 || Temp[0] == 13 || Temp[0] >= 32 && Temp[0] <= 126)) {
            me.AddToInnerStream(Temp, 1);
            // A CR starts a new line, so the count resets after it; a following LF then counts as
            // the first byte of that line.
            if (Temp[0] == 13) {
                fCharInLineCount = 0;
            }

        }
        else {
            hex = __Global.ToHex2A(Temp[0]);
            Temp[0] = 61;
            Temp[1] = hex[0];
            Temp[2] = hex[1];
            SBUtils.__Global.ReleaseArray(ref hex);
            me.AddToInnerStream(Temp, 3);
        }

        CurrInd = CurrInd + 1;
    }

    Temp = null;
    return CurrInd;
}
public new static string GetEncodingName() {
    return GetQuotedPrintableEncodingName(TElQuotedPrintableStream.MetaClass.Instance);
}
/// <summary>
/// Singleton class object that lets code holding a MetaClass reference create quoted-printable
/// streams and read this type's encoding name and default line length through virtual calls.
/// </summary>
public new class MetaClass : TElMimeEncodingStream.MetaClass {
    public readonly new static TElQuotedPrintableStream.MetaClass Instance;

    protected MetaClass() : base() {}

    static MetaClass() {
        Instance = new TElQuotedPrintableStream.MetaClass();
    }

    public override Type ActualType() {
        return typeof(TElQuotedPrintableStream);
    }

    protected internal override int GetSplitOutLenDefault() {
        return TElQuotedPrintableStream.GetQuotedPrintableSplitOutLen(this);
    }

    public override string GetEncodingName() {
        return TElQuotedPrintableStream.GetQuotedPrintableEncodingName(this);
    }

    public override object @new() {
        return new TElQuotedPrintableStream();
    }

    public override object @new(System.IO.Stream Stream, int StreamLen, int SplitOnLen) {
        return new TElQuotedPrintableStream(Stream, StreamLen, SplitOnLen);
    }

}
public override SBMIMEStream.TElCustomMIMEStream.MetaClass GetMetaClass() {
    return TElQuotedPrintableStream.MetaClass.Instance;
}
public TElQuotedPrintableStream() : base() {}
public TElQuotedPrintableStream(System.IO.Stream Stream, int StreamLen = -1, int SplitOnLen = 0) : base(Stream, StreamLen, SplitOnLen) {}
/// <summary>
/// The meta-class argument is ignored; the value is entry 1 of cSplitOutLenDefByEnc.
/// </summary>
protected internal static int GetQuotedPrintableSplitOutLen(TElMimeEncodingStream.MetaClass AMetaClass) {
    return __Global.cSplitOutLenDefByEnc[1];
}
public static string GetQuotedPrintableEncodingName(TElMimeEncodingStream.MetaClass AMetaClass) {
    return "quoted-printable";
}
}
/// <summary>
/// Base for encoding streams: keeps the inner stream and per-stream state and reads from it with an
/// optional byte limit. Length, Position, Seek and SetLength do nothing or report 0, so the stream
/// can only be used front to back.
/// </summary>
public abstract class TElMimeEncodingStream : SBMIMEStream.TElCustomMIMEStream {
/// <summary>
/// Maximum bytes per encoded output line before a soft break; a value of 0 passed to ReInit is
/// replaced by the default.
/// </summary>
protected internal int fSplitOnLen;
protected internal System.IO.Stream fStream;
/// <summary>
/// Bytes still allowed to be read from fStream, or -1 for no limit; both read helpers decrement it.
/// </summary>
protected internal int fStreamLen;
/// <summary>
/// Set on malformed input while decoding and cleared only by ReInit; exposed as IsErrorOccured.
/// </summary>
protected internal bool fErrorOccured;
/// <summary>
/// Bytes written to the current output line, compared with fSplitOnLen.
/// </summary>
protected internal int fCharInLineCount;
/// <summary>
/// Reads up to Count bytes, clamped to the remaining limit when fStreamLen is not -1. Example: with
/// fStreamLen 5 and Count 10, at most 5 bytes are read and the limit drops by the bytes actually
/// read. A negative limit other than -1 reads nothing.
/// </summary>
protected internal int ReadFromInnerStream(ref byte[] Buffer, int Offset, int Count) {
    int Result;
    if (fStreamLen == -1) {
        Result = fStream.Read(Buffer, Offset, Count);
    }
    else {
        if (fStreamLen < Count) {
            Count = fStreamLen;
        }

        if (Count < 0) {
            Result = 0;
        }
        else {
            Result = fStream.Read(Buffer, Offset, Count);
        }

        fStreamLen = fStreamLen - Result;
    }

    return Result;
}
/// <summary>
/// Returns 1 after reading a byte, or 0 at end of stream or when the limit is used up; Buffer is
/// left unchanged when nothing is read.
/// </summary>
protected internal int ReadFromInnerStream(ref byte Buffer) {
    int Result;
    byte[] local = new byte[1];
    if (fStreamLen == -1) {
        Result = fStream.Read(local, 0, 1);
        if (Result == 1)
            Buffer = local[0];

    }
    else
    if (fStreamLen >= 1) {
        Result = fStream.Read(local, 0, 1);
        if (Result == 1)
            Buffer = local[0];

        fStreamLen = fStreamLen - Result;
    }
    else {
        Result = 0;
    }

    return Result;
}
protected internal override void SetSize(long NewSize) {}
/// <summary>
/// Static and hidden in subclasses with new, so the version called depends on the compile-time
/// type; ReInit, compiled in this class, always reaches this one and gets entry 0 of
/// cSplitOutLenDefByEnc.
/// </summary>
protected internal static int GetSplitOutLenDefault() {
    return GetDefaultSplitOutLen(TElMimeEncodingStream.MetaClass.Instance);
}
/// <summary>
/// Replacing the stream goes through ReInit with no read limit and the default line length, so a
/// SplitOnLen set earlier is not kept.
/// </summary>
protected internal virtual void SetStream(System.IO.Stream AStream) {
    ReInit(AStream, -1, 0);
}
public new class MetaClass : SBMIMEStream.TElCustomMIMEStream.MetaClass {
    public readonly new static TElMimeEncodingStream.MetaClass Instance;

    protected MetaClass() : base() {}

    static MetaClass() {
        Instance = new TElMimeEncodingStream.MetaClass();
    }

    public override Type ActualType() {
        return typeof(TElMimeEncodingStream);
    }

    protected internal virtual int GetSplitOutLenDefault() {
        return TElMimeEncodingStream.GetDefaultSplitOutLen(this);
    }

    /// <summary>
    /// The base class is abstract, so its factories throw; concrete subclasses override them.
    /// </summary>
    public override object @new() {
        throw new Exception("abstract method");
    }

    public virtual object @new(System.IO.Stream Stream, int StreamLen, int SplitOnLen) {
        throw new Exception("abstract method");
    }

    public virtual string GetEncodingName() {
        return TElMimeEncodingStream.GetDefaultEncodingName(this);
    }

}
public override SBMIMEStream.TElCustomMIMEStream.MetaClass GetMetaClass() {
    return TElMimeEncodingStream.MetaClass.Instance;
}
public TElMimeEncodingStream() : base() {}
/// <summary>
/// The parameterless constructor leaves fStream null; this one sets all state through ReInit.
/// </summary>
public TElMimeEncodingStream(System.IO.Stream Stream, int StreamLen = -1, int SplitOnLen = 0) {
    ReInit(Stream, StreamLen, SplitOnLen);
}
public override void Close() {
    Flush();
    base.Close();
}
/// <summary>
/// Flush runs before the fields change, so it still works against the previous inner stream.
/// Resetting fErrorOccured and fCharInLineCount makes a reused object start like a new one.
/// </summary>
public virtual void ReInit(System.IO.Stream Stream, int StreamLen = -1, int SplitOnLen = 0) {
    Flush();
    fStream = Stream;
    fStreamLen = StreamLen;
    fSplitOnLen = SplitOnLen;
    if (fSplitOnLen == 0) {
        fSplitOnLen = GetSplitOutLenDefault();
    }

    fErrorOccured = false;
    fCharInLineCount = 0;
}
public bool IsErrorOccured {
    get {
        return fErrorOccured;
    }
}
/// <summary>
/// Copies decoded data from Read into DestStream, up to Count bytes written; Count 0 means
/// everything and a negative Count copies nothing. Bytes written are measured from
/// DestStream.Position before and after each Write, so DestStream must report Position, and a write
/// that does not advance it ends the copy. Returns the bytes written.
/// </summary>
public override long _CopyTo(System.IO.Stream DestStream, long Count = 0L) {
    long R, W, AWriteBuffer;
    long Result;
    byte[] Buffer = null;
    long CopyFrom, CopyTo;
    try {
        if (Count < 0) {
            Result = 0;
            return Result;
        }

        if (Count == 0) {
            Count = long.MaxValue;
            // Position has an empty setter in this class, so this rewind has no effect here.
            Position = 0;
        }

        CopyFrom = 0;
        // Example: with a limit of 1000 encoded bytes the buffer is 1000 bytes; with no limit or a
        // limit of 32768 or more it is 32768.
        if ((fStreamLen > 0 && fStreamLen < 32768))
            AWriteBuffer = fStreamLen;
        else
            AWriteBuffer = 32768;

        SBUtils.__Global.SetLength(ref Buffer, (int)AWriteBuffer);
        while (CopyFrom < Count) {
            R = Count - CopyFrom;
            if (R > AWriteBuffer)
                R = AWriteBuffer;

            R = Read(Buffer, 0, (int)R);
            if (R > 0) {
                CopyTo = 0;
                W = 0;
                while (CopyTo < R) {
                    W = DestStream.Position;
                    DestStream.Write(Buffer, (int)CopyTo, (int)(R - CopyTo));
                    W = DestStream.Position - W;
                    if (W > 0) {
                        CopyTo += W;
                        CopyFrom += W;
                    }
                    else {
                        break;
                    }

                }

                if (W == 0)
                    break;

            }
            else {
                break;
            }

        }

    }
    finally {
        Buffer = null;
    }

    Result = CopyFrom;
    return Result;
}
/// <summary>
/// Size, Position, Length and Seek all report 0, so callers cannot seek or learn a size from these
/// streams.
/// </summary>
protected internal override long GetSize() {
    long Result;
    Result = 0;
    return Result;
}
public override long Position {
    get {
        long Result = 0L;
        return Result;
    }
    set {}
}
public override long Length {
    get {
        long Result = 0L;
        return Result;
    }
}
public override void SetLength(long Value) {}
public override long Seek(long Offset, SBMIMEStream.TSeekOrigin Origin) {
    long Result = 0L;
    return Result;
}
public static string GetEncodingName() {
    return GetDefaultEncodingName(TElMimeEncodingStream.MetaClass.Instance);
}
/// <summary>
/// The base sizing assumes one output byte per input byte; zero or negative sizes give 0.
/// </summary>
public virtual int GetEncodedSize(int SourceSize) {
    int Result;
    if (SourceSize > 0) {
        Result = SourceSize;
    }
    else
    {
        Result = 0;
    }
    return Result;
}
public virtual int GetDecodedSize(int SourceSize) {
    int Result;
    if (SourceSize > 0) {
        Result = SourceSize;
    }
    else
    {
        Result = 0;
    }
    return Result;
}
public System.IO.Stream Stream {
    get {
        return fStream;
    }
    set {
        SetStream(value);
    }
}
/// <summary>
/// Unlike ReInit, this setter does not replace 0 with the default; at 0, AddToInnerStream emits a
/// soft break before every write.
/// </summary>
public int SplitOnLen {
    get {
        return fSplitOnLen;
    }
    set {
        fSplitOnLen = value;
    }
}
protected internal static int GetDefaultSplitOutLen(MetaClass AMetaClass) {
    return __Global.cSplitOutLenDefByEnc[0];
}
/// <summary>
/// The base class has no encoding name, so it returns an empty string.
/// </summary>
public static string GetDefaultEncodingName(MetaClass AMetaClass) {
    return SBStrUtils.__Global.EmptyString;
}
}
}
