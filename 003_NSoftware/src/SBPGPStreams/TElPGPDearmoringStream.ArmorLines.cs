/*
 * Parses the text lines that frame an ASCII-armored block. SearchForHeaderLine works on the shared
 * FBuffer: it finds the first blank line and reads everything before it as the dash-delimited
 * begin line plus header lines. It fills FHeader and FHeaders, drops those bytes from FBuffer and
 * advances FProcessedLength. SearchForTailLine checks whether a buffer already holds a complete
 * dash-delimited end line, and asks for more bytes through FBytesNeeded when it doesn't.
 * CopyPastTail returns how many bytes that end line takes, so the caller can keep what follows it.
 */
using System;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBPGPConstants;
using SBPGPUtils;
using SBPGPStreams;
using SBPGPExceptions;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBPGPUtils.__Global;
using static SBConstants.__Global;
using static SBPGPConstants.__Global;

namespace SBPGPStreams
{
    public partial class TElPGPDearmoringStream : TElPGPStream
    {
        /// <summary>
        /// Returns true only once a complete header block is buffered. A false result with no
        /// exception means more data must arrive, and a later call starts over on the grown
        /// FBuffer.
        /// </summary>
        public bool SearchForHeaderLine()
        {
            Boolean result = false;
            Boolean found = false;
            Int32 Index;
            Int32 Size, Size1 = 0, LineStart;
            Boolean white;
			Boolean header;
            Byte[] s = null;
            Byte[] s1 = null;
            try
            {
                white = false;
                header = false;

				// Finding index of the first character that is not a whitespace.
                Index = 0;
                // Tab, LF, CR and space count as whitespace here and in every scan below.
                while ((Index < ((FBuffer == null) ? 0 : FBuffer.Length)) && ((FBuffer[Index] == '\x9') || (FBuffer[Index] == '\xA') || (FBuffer[Index] == '\xD') || (FBuffer[Index] == '\x20')))
                    Index++;

				// Removing leading whitespace, we don't need it, and it just makes things complicated;
                if (Index > 0)
                {
                    SBMove(FBuffer, Index, FBuffer, 0, ((FBuffer == null) ? 0 : FBuffer.Length) - Index);
                    SetLength(ref FBuffer, ((FBuffer == null) ? 0 : FBuffer.Length) - Index);

					// Whitespace is ASCII, so each stripped byte stands for FASCIICharSize bytes
					// of the original input.
					FProcessedLength = FProcessedLength + Index * FASCIICharSize;
                }

                Size = ((FBuffer == null) ? 0 : FBuffer.Length);
                // Too short to hold even the five leading dashes, so wait for more data.
                if (Size < 5)
                    return result;

                // looking for an empty line made of CR CR LF line breaks
                white = false;
                // white stays true while only whitespace has followed the last break, and a second
                // break in that state marks a blank line. Size1 keeps the offset of the break that
                // ended the previous non-blank line. The loop stops at Size - 2 so the three-byte
                // look-ahead stays in range.
                for (Index = 0; Index < Size - 2; Index++)
                {
                    if (!((FBuffer[Index] == '\x9') || (FBuffer[Index] == '\xA') || (FBuffer[Index] == '\xD') || (FBuffer[Index] == '\x20')))
						white = false;
					if ((FBuffer[Index] == '\xD') && (FBuffer[Index + 1] == '\xD') && (FBuffer[Index + 2] == '\xA'))
                    {
                        if (white)
                        {
                            found = true;
                            break;
                        }
                        // Once any CR CR LF has been seen, the single-character pass below is
                        // skipped.
                        header = true;
                        white = true;
                        Size1 = Index;
                        // Together with the loop increment, this steps over the whole three-byte
                        // break.
                        Index += 2;
                    }
                }

				// looking for an empty line made of two-character line breaks
                if (!found)
                {
                    white = false;
                    for (Index = 0; Index < Size - 1; Index++)
                    {
                        if (!((FBuffer[Index] == '\x9') || (FBuffer[Index] == '\xA') || (FBuffer[Index] == '\xD') || (FBuffer[Index] == '\x20')))
                            white = false;
                        // Matches CR LF or LF CR but not CR CR or LF LF, which the last pass
                        // handles.
                        if (((FBuffer[Index] == '\xD') || (FBuffer[Index] == '\xA')) && ((FBuffer[Index + 1] == '\xD') || (FBuffer[Index + 1] == '\xA')) && (FBuffer[Index] != FBuffer[Index + 1]))
                        {
                            if (white)
                            {
                                found = true;
                                break;
                            }
                            white = true;
                            Size1 = Index;
                            Index++;
                        }
                    }
                }

				if (!found && !header)
				{
					// Checking sequences of newline characters with whitespace between them
					Index = 0;
					white = false;
					for (; Index < Size; ++Index)
					{
						if (!((FBuffer[Index] == '\x9') || (FBuffer[Index] == '\xA') || (FBuffer[Index] == '\xD') || (FBuffer[Index] == '\x20')))
							white = false;
						if ((FBuffer[Index] == '\xD') || (FBuffer[Index] == '\xA'))
						{
							// Only a repeat of the same character as the previous break counts, so
							// a lone CR LF pair is not read as a blank line.
							if (white && (FBuffer[Size1] == FBuffer[Index]))
							{
								found = true;
								break;
							}
							white = true;
							Size1 = Index;
						}
					}
				}

				if (!found)
				{
					// No blank line yet. Fail at once if more than 5 bytes are present and they
					// don't start with five dashes, or if more than 4096 bytes have piled up;
					// otherwise keep waiting.
					if ((Size > 5 && !CompareMem(FBuffer, 0, FiveDashesByteArray, 0, 5)) || Size > 4096)
						throw new EElPGPDearmoringStreamException("Invalid header line");
					return result;
				}

				// Example: for '-----BEGIN X-----' CR LF 'Version: 1' CR LF CR LF, Size1 is the
				// offset of the CR after 'Version: 1', so s holds the begin line and the one
				// header line.
				SetLength(ref s, Size1);
				SBMove(FBuffer, 0, s, 0, Size1);

				// 5 dashes in front, leaving only the actual header
				SBMove(s, 5, s, 0, ((s == null) ? 0 : s.Length) - 5);
				SetLength(ref s, ((s == null) ? 0 : s.Length) - 5);

                // The text before the closing dashes is the armor label; if there are no closing
                // dashes, an error is raised.
                Index = SBPos(FiveDashesByteArray, s, 0);
                if (Index < 0)
                    throw new EElPGPDearmoringStreamException("Invalid header line");
                // Setting header
                FHeader = StringOfBytes(SBCopy(s, 0, Index));
                // Deleting the header from the line
                s = SBCopy(s, Index + 5, ((s == null) ? 0 : s.Length));
                // Making sure the header has a proper beginning
                if (!StringStartsWith(FHeader, StringOfBytes(BEGIN_LINE)))
                    throw new EElPGPDearmoringStreamException("Invalid header line");
                // Leaving only the characteristic part of the header
                FHeader = StringSubstring(FHeader, ConstLength(BEGIN_LINE));

                // Parsing other header lines
                Index = 0;
                Size = ((s == null) ? 0 : s.Length);
                // Splits the rest into lines, skipping runs of CR and LF, and adds each line to
                // FHeaders decoded as UTF-8. In the example, the rest is CR LF 'Version: 1', which
                // yields the single entry 'Version: 1'.
                do
                {
                    while ((Size > 0) && ((s[Index] == '\xD') || (s[Index] == '\xA')))
                    {
                        Index++;
                        Size--;
                    }
                    LineStart = Index;
                    while ((Size > 0) && !((s[Index] == '\xD') || (s[Index] == '\xA')))
                    {
                        Index++;
                        Size--;
                    }
                    // adding another header
                    s1 = SBCopy(s, LineStart, Index - LineStart);
                    FHeaders.Add(UTF8ToStr(s1));
                } while (Size > 0);

				// The header may hold non-ASCII text, so its size is measured in the input
				// encoding. Only Size1 bytes are removed, which leaves the blank line's breaks at
				// the front of FBuffer.
				FProcessedLength += SizeOfMessageInEncoding(FInputEncoding, FBuffer, 0, Size1);

				SBMove(FBuffer, Size1, FBuffer, 0, ((FBuffer == null) ? 0 : FBuffer.Length) - Size1);
				SetLength(ref FBuffer, ((FBuffer == null) ? 0 : FBuffer.Length) - Size1);

				// OnInfo fires after FHeader and FHeaders are filled, so handlers can read
				// Boundary and Headers.
				if (FOnInfo != null)
					FOnInfo(this);

				result = true;
			}
			finally
			{
                ReleaseArray(ref s);
                ReleaseArray(ref s1);
            }
			return result;
        }

        /// <summary>
        /// Buf must start with the end line's five leading dashes. Returns true once five more
        /// bytes from the next dash onward are present. Otherwise it sets FBytesNeeded to the
        /// number still missing and returns false.
        /// </summary>
        public Boolean SearchForTailLine(Byte[] Buf)
        {
            Int32 Size;
            Int32 i;
            Int32 Size1 = ((Buf == null) ? 0 : Buf.Length);
            Size = Size1;
            Boolean result = false;
            if (Size1 < 5)
            {
                FBytesNeeded = 5 - (UInt32) Size1;
                return result;
            }
            if (!CompareMem(Buf, 0, FiveDashesByteArray, 0, 5))
                throw new EElPGPDearmoringStreamException("Unexpected character");

            i = 0;
            i = i + 5;
            Size1 = Size1 - 5;
            // 45 is '-'. This finds the first dash after the leading five, where the closing
            // dashes begin.
            while ((Size1 > 0) && !(Buf[i] == 45))
            {
                i++;
                Size1--;
            }
            if (Size1 == 0)
            {
                // No dash has arrived after the label yet, so ask for five more bytes.
                FBytesNeeded = 5;
                return result;
            }
            if (Size1 >= 5)
            {
                if (!CompareMem(Buf, 0, FiveDashesByteArray, 0, 5))
                    throw new EElPGPDearmoringStreamException("Unexpected character");
                result = true;
                // Size - Size1 is the offset of the closing dashes. For '-----END X-----' (15
                // bytes) it is 10, so 15 bytes are counted as processed.
                FProcessedLength = FProcessedLength + (Size - Size1 + 5) * FASCIICharSize;
            }
            else
                FBytesNeeded = 5 - (UInt32) Size1;

            return result;
        }

        /// <summary>
        /// Runs the same scan as SearchForTailLine, but the buffer must already hold the whole end
        /// line, so any shortfall throws. The result is the offset just past the closing dashes: 15
        /// for '-----END X-----'.
        /// </summary>
        public Int32 CopyPastTail(Byte[] Buf)
        {
            Int32 i;
            Int32 Size;
            Int32 result = 0;
            Size = ((Buf == null) ? 0 : Buf.Length);
            if (Size < 5)
                throw new EElPGPDearmoringStreamException("Unexpected character");
            if (!CompareMem(Buf, 0, FiveDashesByteArray, 0, 5))
                throw new EElPGPDearmoringStreamException("Unexpected character");

            i = 0;
            i = i + 5;
            Size = Size - 5;
            result = result + 5;
            while ((Size > 0) && !(Buf[i] == 45))
            {
                i++;
                Size--;
                result++;
            }
            if (Size == 0)
                throw new EElPGPDearmoringStreamException("Unexpected character");
            if (Size >= 5)
            {
                if (!CompareMem(Buf, 0, FiveDashesByteArray, 0, 5))
                    throw new EElPGPDearmoringStreamException("Unexpected character");
                result = result + 5;
            }
            else
                throw new EElPGPDearmoringStreamException("Unexpected character");

            return result;
        }
    }
}
