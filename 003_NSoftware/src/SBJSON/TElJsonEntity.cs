/*
 * Base for JSON values that are parsed from strings or bytes and written back as compact or
 * indented text. Every static Read funnels into the string parser, which accepts only an object or
 * an array at the root and hands the rest to the subclass's Read with a cursor and an inclusive
 * last index. Byte input is screened for UTF-16 and UTF-32 by zero-byte patterns, then decoded as
 * UTF-8. Each public Write builds text through the protected Write; buffer and stream forms encode
 * it as UTF-8 and return the byte count.
 */
using System;
using System.IO;
using System.Security;

using SBUtils;
using EElSecureBlackboxError = SBSecureBlackbox.EElSecureBlackboxError;
using SBStrUtils;

using SBBaseClasses;
using SBX509;

namespace SBJSON
{
public abstract class TElJsonEntity : TSBDisposableBase
{

	/// <summary>
	/// Subclasses parse from Index onward and advance it past what they consumed; LastIndex is
	/// inclusive.
	/// </summary>
	protected abstract internal void Read(string Text, ref int Index, int LastIndex);

	protected abstract internal string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel);

	public static TElJsonEntity Read(string Text)
	{
		int Index;
		int LastIndex = (Text == null ? 0 : Text.Length);
		// Null or empty text is rejected before any indexing.
		if (LastIndex == 0)
			throw new EElJsonError("Invalid JSON text format"); 
		Index = 0;
		// Converts the length to an inclusive last index, e.g. "{}" gives LastIndex 1.
		LastIndex -= 1;
		__Global.SkipWhitespaces(Text, ref Index, LastIndex);
		// A root needs at least two characters, such as "{}", so text whose first non-space
		// character is the last one fails, e.g. "  {" gives Index 2 = LastIndex 2.
		if (Index == LastIndex)
			throw new EElJsonError("Invalid JSON text format"); 

		TElJsonEntity result = null;
		if (Text[Index] == '{')
			result = new TElJsonObject();
		else if (Text[Index] == '[')
			result = new TElJsonArray();
		else
			throw new EElJsonError(string.Format("Invalid character \"{0}\" at position {1}", Text[Index], Index));

		try 
		{
			result.Read(Text, ref Index, LastIndex);
		}
		catch (Exception)
		{
			// The partly built entity is freed before the exception is rethrown.
			object tempObject = result;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			result = (TElJsonEntity)(tempObject);
			throw;
		}
		return result;
	}

	public static TElJsonEntity Read(Byte[] Buffer)
	{
		Byte[] tempVar = Buffer;
		TElJsonEntity result = TElJsonEntity.Read(tempVar, 0, (Buffer == null ? 0 : Buffer.Length));
		return result;
	}

	public static TElJsonEntity Read(Byte[] Buffer, int StartIndex, int Length)
	{
		Byte LastByte;
		Byte CurrByte;
		Byte[] Buf = null;
		// Length is clipped to the end of the buffer.
		if (StartIndex + Length > Buffer.Length)
			Length = Buffer.Length - StartIndex;
		if (Length < 2)
			throw new EElJsonError("Invalid JSON text format"); 

		// JSON starts with an ASCII character, so zero bytes reveal wider encodings: 00 00 is
		// UTF-32BE, 00 xx is UTF-16BE, and after xx 00 the next pair tells them apart, e.g. "{" as
		// 7B 00 00 00 is UTF-32LE and 7B 00 22 00 is UTF-16LE.
		LastByte = Buffer[StartIndex];
		CurrByte = Buffer[StartIndex + 1];
		if (LastByte == 0 && CurrByte == 0)
			throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-32BE")); 
		if (LastByte == 0 && CurrByte != 0)
			throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-16BE")); 
		//Assume little-endian ordering of bytes
		if (LastByte != 0 && CurrByte == 0)
		{
			if (Length < 4)
				throw new EElJsonError("Invalid JSON text format"); 
			LastByte = Buffer[StartIndex + 2];
			CurrByte = Buffer[StartIndex + 3];
			if (LastByte == 0 && CurrByte == 0)
				throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-32LE")); 
			if (LastByte != 0 && CurrByte == 0)
				throw new EElJsonError(string.Format("Unsupported encoding detected {0}", "UTF-16LE")); 
			else
				throw new EElJsonError("Unknown encoding detected"); 
		}
		SBUtils.__Global.SetLength(ref Buf, Length);
		SBUtils.__Global.SBMove(Buffer, StartIndex, Buf, 0, Length);
		string str = SBStrUtils.__Global.UTF8ToStr(Buf);
		SBUtils.__Global.ReleaseArray(ref Buf);
		TElJsonEntity result = TElJsonEntity.Read(str);
		return result;
	}

	public string Write()
	{
		// Only objects and arrays may be roots.
		if (!(this is TElJsonObject) && !(this is TElJsonArray))
			throw new EElJsonError(string.Format("Invalid class of JSON root element ({0})", GetType().FullName)); 
		// Compact output: line wrapping is off, so the indent arguments are zero.
		string result = Write(false, (char)(0), 0, 0);
		return result;
	}

	public string Write(char IndentChar, int CharsPerIndentLevel)
	{
		if (!(this is TElJsonObject) && !(this is TElJsonArray))
			throw new EElJsonError(string.Format("Invalid class of JSON root element ({0})", GetType().FullName)); 
		// CharsPerIndentLevel is cast to byte, so 260 becomes 4.
		string result = Write(true, IndentChar, (byte)(CharsPerIndentLevel), 0);
		return result;
	}

	public int Write(ref Byte[] Buffer, int StartIndex)
	{
		string temp1 = Write();
		Byte[] SourceBuf = SBStrUtils.__Global.StrToUTF8(temp1);
		int SourceBufLen;
		SourceBufLen = (SourceBuf == null ? 0 : SourceBuf.Length);
		// The buffer grows only when the space after StartIndex is too small, e.g. a 10-byte
		// buffer, StartIndex 8 and 5 output bytes give a 13-byte buffer; the return value is the
		// number of bytes written.
		if (SourceBufLen > (Buffer == null ? 0 : Buffer.Length) - StartIndex)
			SBUtils.__Global.SetLength(ref Buffer, StartIndex + SourceBufLen);
		SBUtils.__Global.SBMove(SourceBuf, 0, Buffer, StartIndex, SourceBufLen);
		SBUtils.__Global.ReleaseArray(ref SourceBuf);
		return SourceBufLen;
	}

	public int Write(char IndentChar, int CharsPerIndentLevel, ref Byte[] Buffer, int StartIndex)
	{
		string temp2 = Write(IndentChar, CharsPerIndentLevel);
		Byte[] SourceBuf = SBStrUtils.__Global.StrToUTF8(temp2);
		int SourceBufLen;
		SourceBufLen = (SourceBuf == null ? 0 : SourceBuf.Length);
		// Same growth rule as the compact form; the count of UTF-8 bytes written is returned.
		if (SourceBufLen > (Buffer == null ? 0 : Buffer.Length) - StartIndex)
			SBUtils.__Global.SetLength(ref Buffer, StartIndex + SourceBufLen);
		SBUtils.__Global.SBMove(SourceBuf, 0, Buffer, StartIndex, SourceBufLen);
		SBUtils.__Global.ReleaseArray(ref SourceBuf);
		return SourceBufLen;
	}

	public int Write(Stream Stream)
	{
		string temp3 = Write();
		Byte[] SourceBuf = SBStrUtils.__Global.StrToUTF8(temp3);
		int SourceBufLen;
		SourceBufLen = (SourceBuf == null ? 0 : SourceBuf.Length);
		// Writes at the stream's current position and returns the number of UTF-8 bytes written.
		Stream.Write(SourceBuf, 0, SourceBufLen);
		SBUtils.__Global.ReleaseArray(ref SourceBuf);
		return SourceBufLen;
	}

	public int Write(char IndentChar, int CharsPerIndentLevel, Stream Stream)
	{
		string temp4 = Write(IndentChar, CharsPerIndentLevel);
		Byte[] SourceBuf = SBStrUtils.__Global.StrToUTF8(temp4);
		int SourceBufLen;
		SourceBufLen = (SourceBuf == null ? 0 : SourceBuf.Length);
		Stream.Write(SourceBuf, 0, SourceBufLen);
		SBUtils.__Global.ReleaseArray(ref SourceBuf);
		return SourceBufLen;
	}


	public abstract void Assign(TElJsonEntity Source);

	public abstract TElJsonEntity Clone();
	}
}
