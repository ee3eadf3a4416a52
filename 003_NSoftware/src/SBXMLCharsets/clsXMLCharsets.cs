/*
 * Converts XML text between a byte stream and UTF-16 chars in a chosen character set. Each codec
 * wraps the caller's stream in a TElXMLBufferingStream. Reading decodes 4096-byte blocks into a
 * 65537-entry window indexed by byte offset, and NextChar walks it through each entry's stored
 * next offset. Writing turns a char or string into a code point, encodes it through the charset
 * into a shared conversion buffer and flushes that to the stream. Detect and GetCodec choose a
 * concrete codec from a stream's leading bytes or from an encoding name.
 */
using System;
using System.IO;
using SBArrayUtils;
using SBBaseClasses;
using SBChSConv;
using SBChSConvBase;
using SBStrUtils;
using SBUtils;
using SBXMLDefs;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

using SBXMLCharsets;

namespace SBXMLCharsets
{

	public abstract class TElXMLCodec : TSBDisposableBase
	{
		protected IPlCharset fCharset;
		protected TPlUTF16 fWideCharsetObj;
		protected IPlCharset fWideCharset;
		protected IPlConvBuffer fConvBuffer;
		protected IPlConvBuffer fWideConvBuffer;
		protected TPlWideStringStream fWideStream;
		protected char[] fCharBuffer;
		/// <summary>
		/// For each window index holding a char, the byte offset where the next char starts; -1
		/// marks an index not decoded yet.
		/// </summary>
		protected long[] fBufferPositions;
		/// <summary>
		/// Byte offset of window index 0, so an index is a byte offset minus this value.
		/// </summary>
		protected long fBufferOffset;
		/// <summary>
		/// Byte offset of the next char to read, kept apart from the stream's own Position.
		/// </summary>
		protected long fCachedPosition;
		protected long fCachedSize;
		protected System.IO.Stream fStream;
		/// <summary>
		/// True when Destroy frees the inner stream.
		/// </summary>
		protected bool fMyStream;

		protected bool FWriteBOM;	
		protected string FCustomName;
	
static TElXMLCodec()
{
	SBChSConvCharsets.__Global.Initialize();
}

public TElXMLCodec() : this(null)
{
}

/// <summary>
/// fMyStream is set before SetStream, so a codec given a stream here owns it, and SetStream clears
/// the flag when the stream is null.
/// </summary>
public TElXMLCodec(System.IO.Stream aStream)
{
	fCharset = null;
	fConvBuffer = new TPlConvBuffer();
	fWideCharsetObj = new TPlUTF16();
	fWideCharset = fWideCharsetObj;
	fWideConvBuffer = new TPlConvBuffer();
	fWideStream = new TPlWideStringStream();
	fWideCharset.SetBuffer(fWideConvBuffer);
	fStream = new TElXMLBufferingStream();
	fMyStream = true;
	FWriteBOM = true;
	FCustomName = "";
	SetStream(aStream);
	SetLength(ref fCharBuffer, 0);
	SetLength(ref fBufferPositions, 0);
}

public override void Destroy()
{
	// Flushes pending output first, frees the inner stream only when owned, and always frees the
	// wrapper.
	if (fStream != null)
	{
		((TElXMLBufferingStream)fStream).Flush();
		if (fMyStream)
		{
			object tempRefParam = ((TElXMLBufferingStream)fStream).fStream;
			FreeAndNil(ref tempRefParam);
			((TElXMLBufferingStream)fStream).fStream = (System.IO.Stream)tempRefParam;
		}
		object tempRefParam2 = fStream;
		FreeAndNil(ref tempRefParam2);
		fStream = (System.IO.Stream)tempRefParam2;
	}
	object tempRefParam3 = fWideStream;
	FreeAndNil(ref tempRefParam3);
	fWideStream = (TPlWideStringStream)tempRefParam3;
	fWideCharsetObj = null;
	fWideCharset = null;
	fWideConvBuffer = null;
	fCharset = null;
	fConvBuffer = null;
	ReleaseArray(ref fCharBuffer);
	ReleaseArray(ref fBufferPositions);
	base.Destroy();
}

/// <summary>
/// Moves this codec's inner stream and read position into Codec. Codec's own stream is freed if it
/// owned it, the ownership flag moves across and this codec keeps neither. Codec's cached position
/// is taken only while it is still 0.
/// </summary>
public void MigrateTo(TElXMLCodec Codec)
{
	if (Codec.fMyStream)
	{
		object tempRefParam = ((TElXMLBufferingStream)Codec.fStream).fStream;
		FreeAndNil(ref tempRefParam);
		((TElXMLBufferingStream)Codec.fStream).fStream = (System.IO.Stream)tempRefParam;
	}
	((TElXMLBufferingStream)Codec.fStream).fStream = ((TElXMLBufferingStream)fStream).fStream;
	((TElXMLBufferingStream)Codec.fStream).fPosition = ((TElXMLBufferingStream)fStream).fPosition;
	((TElXMLBufferingStream)fStream).fStream = null;
	Codec.fMyStream = fMyStream;
	fMyStream = false;
	if (Codec.fCachedPosition == 0)
		Codec.fCachedPosition = fCachedPosition;
	Codec.fCachedSize = fCachedSize;
}

public void Flush()
{
	if (fStream != null)
		((TElXMLBufferingStream)fStream).Flush();
}

/// <summary>
/// Decodes up to 4096 bytes from fCachedPosition into the window. A multi-byte char fills only the
/// index of its first byte, and that index stores the offset of the byte after it.
/// </summary>
protected void NextBlock()
{
	int num2;
	int k;
	uint l;
	byte[] buf = null;
	long CurPos = fCachedPosition;
	int BufPos = (int)(CurPos - fBufferOffset);
	// Slides the window when a block could run past index 0xffff, or restarts it when the position
	// lies before the window or well past it.
	if (BufPos < 0 || BufPos + 4096 >= 0x10000)
	{
		// Keeps the last 8192 entries. With offset 0 and position 62000, the offset becomes 57344,
		// the position lands at index 4656, and entries from 8192 upward are cleared.
		if ((BufPos + 4096) >= 0x10000 && BufPos < 0x10000)
		{
			fBufferOffset = fBufferOffset + 0x10000 - 8192;
			SBMove(fCharBuffer, 0x1c000, fCharBuffer, 0, 0x4000);
			SBMove(fBufferPositions, 0x70000, fBufferPositions, 0, 0x8000 * 2);
			BufPos = 8192;
		}
		else if ((BufPos >= 0x10000) && (BufPos < 0x11000))
		{
			// Position just past the window: keeps the last 4096 entries and shifts the offset by
			// 61440.
			fBufferOffset = fBufferOffset + 0x10000 - 4096;
			SBMove(fCharBuffer, 0x1e000, fCharBuffer, 0, 0x2000);
			SBMove(fBufferPositions, 0x78000, fBufferPositions, 0, 0x4000 * 2);
			BufPos = 4096;
		}
		else
		{
			fBufferOffset = CurPos;
			BufPos = 0;
		}
		for (num2 = BufPos; num2 <= 0xffff; num2++)
			fBufferPositions[num2] = -1L;
	}
	fStream.Position = fCachedPosition;
	SetLength(ref buf, 0x1000);
	try
	{
		int num = fStream.Read(buf, 0, 0x1000);
		if (num <= 0)
			return;
		bool eof = ((TElXMLBufferingStream)fStream).EndOfFile;
		int StartPos = 0;
		while (num > 0)
		{
			BufPos = fCharset.ConvertBufferToUCS(buf, StartPos, num, eof, out l);
			// Throws only when the first char of the block fails to decode and the stream has
			// ended or more than 16 bytes were read. Any later failure just ends the block.
			if ((BufPos == 0) && (l == 0xfffd) && (CurPos == fCachedPosition) && (eof || (num > 16)))
				throw new EElXMLEncodingError(0xb101e, (int)(StartPos + fCachedPosition), "Invalid character at position: {0}", (int)(StartPos + fCachedPosition));
			if (BufPos <= 0)
				break;
			k = (int)(CurPos - fBufferOffset);
			CurPos += BufPos;
			StartPos += BufPos;
			num -= BufPos;
			// When l is uint.MaxValue, the bytes are consumed but no char is stored.
			if (l != uint.MaxValue)
			{
				// Code points above U+10FFFF become '?'.
				if (l > 0x10ffff)
					l = 0x3f;
				// Stops while two slots remain, so a surrogate pair always fits.
				if (k > 0xfffe)
					break;
				// The high half points to the next index, so NextChar returns the low half before
				// moving on. For U+1F600, l becomes 0xF600, which gives 0xD83D and 0xDE00.
				if (l > 0xffff)
				{
					l -= 0x10000;
					fCharBuffer[k] = (char)((l >> 10) & 0x3ff | 0xd800);
					fCharBuffer[k + 1] = (char)(l & 0x3ff | 0xdc00);
					fBufferPositions[k] = k + fBufferOffset + 1;
					fBufferPositions[k + 1] = CurPos;
				}
				else
				{
					fCharBuffer[k] = (char)l;
					fBufferPositions[k] = CurPos;
				}
			}
		}
		// Byte after the last decoded char, which GetSEOF compares against.
		fCachedSize = CurPos;
		if (num > 0 && eof)
			fStream.Position = CurPos;
	}
	finally
	{
		ReleaseArray(ref buf);
	}
}

protected virtual string GetCharsetName()
{
	// A non-empty CustomName wins, and with no charset set, the possibly empty CustomName is
	// returned.
	string result = ((FCustomName == null ? 0 : FCustomName.Length) > 0 || fCharset == null) ? FCustomName : fCharset.GetName();
	return result;
}

protected void SetCharsetName(string Value)
{
	IPlCharset charset = SBChSConv.__Global.CreateCharset(Value);
	// Binding to fConvBuffer puts the charset's output where WriteChar and WriteTextElement flush
	// it to the stream.
	charset.SetBuffer(fConvBuffer);
	fCharset = charset;
}

protected virtual bool GetSEOF()
{
	// End of input needs every decoded byte consumed and the wrapper at end of file.
	bool result = fCachedPosition >= fCachedSize && ((TElXMLBufferingStream)fStream).EndOfFile;
	return result;
}

protected virtual long GetSPos()
{
	long result = fCachedPosition;
	return result;
}

protected virtual void SetSPos(long aPos)
{
	fCachedPosition = aPos;
}

protected virtual long GetSSize()
{
	long result = fStream.Length;
	return result;
}

protected virtual void SetSSize(long Value)
{
	// Pulls the position back first, so it never lies past the new end.
	if (fStream.Position > Value)
		fStream.Position = Value;
	fStream.SetLength(Value);
}

protected System.IO.Stream GetStream()
{
	System.IO.Stream result = ((TElXMLBufferingStream)fStream).fStream;
	return result;
}

/// <summary>
/// Resets the read state to the new stream's position; a null stream clears ownership.
/// </summary>
protected virtual void SetStream(System.IO.Stream aStream)
{
	((TElXMLBufferingStream)fStream).fStream = aStream;
	if (aStream != null)
	{
		((TElXMLBufferingStream)fStream).fPosition = aStream.Position;
		fCachedPosition = aStream.Position;
		fCachedSize = 0;
	}
	if (((TElXMLBufferingStream)fStream).fStream == null)
		fMyStream = false;
}

public virtual char NextChar()
{
	char result = '\0';
	// Allocates the window on first use with every position unset.
	if ((fCharBuffer == null ? 0 : fCharBuffer.Length) == 0)
	{
		SetLength(ref fCharBuffer, 0x10001);
		SetLength(ref fBufferPositions, 0x10001);
		for (int k = 0; k <= 0xffff; k++)
			fBufferPositions[k] = -1;
	}
	int BufPos = (int)(fCachedPosition - fBufferOffset);
	// Decodes a new block when the index is outside the window or not yet filled, and throws if it
	// still is not filled.
	if (BufPos < 0 || BufPos >= 0x10000 || fBufferPositions[BufPos] < 0)
	{
		NextBlock();
		BufPos = (int)(fCachedPosition - fBufferOffset);
		if (BufPos < 0 || BufPos >= 0x10000 || fBufferPositions[BufPos] < 0)
			throw new EElXMLEncodingError(0xb101f, "TElXMLCodec: unexpected end of file or invalid stream position");
	}
	result = fCharBuffer[BufPos];
	fCachedPosition = fBufferPositions[BufPos];
	return result;
}

public virtual void WriteChar(char c)
{
	uint utf16;
	int cnt = fWideCharsetObj.ConvertWideCharToUCS(c, out utf16);
	// Any count but 2 writes the charset's default char, and a value of 0xffff writes nothing.
	cnt = (cnt != 2) ? -1 : ((utf16 == 0xffff) ? 0 : fCharset.ConvertFromUCS(utf16));
	if (cnt < 0)
		fCharset.WriteDefaultChar();
	fConvBuffer.Flush(fStream);
}

/// <summary>
/// Resets the charset before the optional byte order mark, so this must run before the first write.
/// </summary>
public virtual void WriteStartup()
{
	fCharset.Reset();
	if (FWriteBOM)
		fCharset.WriteFileHeader();
	fCharset.WriteLineBegin();
}

public virtual void WriteTextElement(string s)
{
	uint utf32;
	fWideStream.Data = s;
	// One call yields a single code point. It is encoded only when the call consumed all of s (two
	// bytes per UTF-16 unit), and otherwise the default char is written.
	int cnt = fWideCharset.ConvertToUCS(fWideStream, out utf32);
	cnt = (cnt != ((s == null) ? 0 : s.Length * 2)) ? -1 : ((utf32 == 0xffff) ? 0 : fCharset.ConvertFromUCS(utf32));
	if (cnt < 0)
		fCharset.WriteDefaultChar();
	fWideConvBuffer.Clear(false);
	fConvBuffer.Flush(fStream);
	fWideStream.Clear();
}

public TElXMLCodec Detect(string DefaultEncoding = "")
{
	// Passes the buffering wrapper, not the inner stream, to the static Detect.
	TElXMLCodec codec = TElXMLCodec.MetaClass.Instance.Detect(fStream, DefaultEncoding);
	return codec;
}

	/// <summary>
	/// Peeks up to four bytes and rewinds. A UTF-16 or UTF-8 byte order mark is skipped, a zero
	/// byte beside '&lt;' selects UTF-16 without a mark, and one fixed four-byte pattern selects
	/// utf-7. Otherwise DefaultEncoding is used, or an 8-bit codec built on the stream.
	/// </summary>
	public static TElXMLCodec Detect(System.IO.Stream aStream, string DefaultEncoding = "")
	{
		TElXMLCodec result;
		byte[] buf = null;
		string s;
		int BOMLen, BOMPos;
		TElXMLCodec codec;
		SetLength(ref buf, 4);
		try
		{
			int pos = (int)(aStream.Position);
			BOMLen = aStream.Read(buf, 0, buf == null ? 0 : buf.Length);
			aStream.Position = pos;
			// A UTF-16 mark followed by two zero bytes does not select UTF-16 here.
			if ((BOMLen == 4) && (buf[0] == 0xfe) && (buf[1] == 0xff) && 
				!((buf[2] == 0) && (buf[3] == 0)))
			{
				codec = new TElXMLUnicodeCodec(aStream);
				((TElXMLUnicodeCodec)codec).BigEndian = true;
				aStream.Position = pos + 2;
			}
			else
				if ((BOMLen == 4) && (buf[0] == 0xff) && (buf[1] == 0xfe) && 
					!((buf[2] == 0) && (buf[3] == 0)))
			{
				codec = new TElXMLUnicodeCodec(aStream);
				aStream.Position = pos + 2;
			}
			else
				if ((BOMLen >= 3) && (buf[0] == 0xef) && (buf[1] == 0xbb) &&
					(buf[2] == 0xbf))
			{
				codec = new TElXMLUTF8Codec(aStream);
				aStream.Position = pos + 3;
			}
			else
				if ((BOMLen >= 2) && (buf[0] == 0) && (buf[1] == 0x3c))
			{
				codec = new TElXMLUnicodeCodec(aStream);
				((TElXMLUnicodeCodec)codec).BigEndian = true;
			}
			else
				if ((BOMLen >= 2) && (buf[0] == 0x3c) && (buf[1] == 0))
			{
				codec = new TElXMLUnicodeCodec(aStream);
			}
			else
				if (((BOMLen == 4)) && (buf[0] == 0x2b) && (buf[1] == 0x41) &&
					(buf[2] == 0x44) && (buf[3] == 0x77))
			{
				codec = new TElXML8BitCodec("utf-7");
				codec.fMyStream = true;
				codec.SetStream(aStream);
			}
			else
			{
				// This branch sets fMyStream before SetStream, so the returned codec owns aStream.
				if ((DefaultEncoding == null ? 0 : DefaultEncoding.Length) > 0)
				{
					s = StringToLowerInvariant(DefaultEncoding);
					if (s == "utf-8" || s == "utf8")
					  codec = new TElXMLUTF8Codec(null);
					else
					  codec = new TElXML8BitCodec(s);
					codec.fMyStream = true;
					codec.SetStream(aStream);
				}
				else
					codec = new TElXML8BitCodec(aStream);
			}
			// Reading starts after any skipped mark.
			codec.fCachedPosition = aStream.Position;
			result = codec;
		}
		finally
		{
			ReleaseArray(ref buf);
		}
		return result;
	}
	

	public static TElXMLCodec GetCodec(string aEnc)
	{
		TElXMLCodec result;
		// utf-8 and the utf-16 spellings get dedicated codecs, little-endian unless the name ends
		// in be, and any other name goes to the 8-bit codec.
		aEnc = StringToLowerInvariant(aEnc);
		if (aEnc == "utf-8" || aEnc == "utf8")
			result = new TElXMLUTF8Codec(null);
		else
			if (aEnc == "utf-16" || aEnc == "utf-16le"|| aEnc == "utf16" || aEnc == "utf16le")
		{
			result = new TElXMLUnicodeCodec(null);
		}
		else
		{
			if (aEnc == "utf-16be" || aEnc == "utf16be")
			{
				result = new TElXMLUnicodeCodec(null);
				((TElXMLUnicodeCodec)result).BigEndian = true;
			}
			else
				result = new TElXML8BitCodec(aEnc);
		}
		return result;
	}
	
	
	public System.IO.Stream Stream { get {
		TElXMLCodec codec = this;
		return codec.GetStream();
	} set {
		SetStream(value);
	} }
	
	public bool sEOF { get {
		return GetSEOF();
	} }
	public long sPos { get {
		return GetSPos();
	} set {
		SetSPos(value);
	} }
	
	public long sSize { get {
		return GetSSize();
	} set {
		SetSSize(value);
	} }
	
	public string Name { get {
		return GetCharsetName();
	} }
	
	public bool WriteBOM { get {
		return FWriteBOM;
	} set {
		FWriteBOM = value;
	} }
	
	public string CustomName { get {
		return FCustomName;
	} set {
		FCustomName = value;
	} }
	
	public class MetaClass
	{
		public static readonly MetaClass Instance = new MetaClass();
	
	protected MetaClass()
	{
	}
	
	public virtual System.Type ActualType()
	{
		return typeof(TElXMLCodec);
	}
	
	/// <summary>
	/// This overload is not virtual, so through a TElXMLCodec.MetaClass reference this body runs
	/// even for a subclass metaclass.
	/// </summary>
	public object @new()
	{
		throw(new System.Exception("abstract method"));
	}

	
	public virtual object @new(System.IO.Stream aStream)
	{
		throw(new System.Exception("abstract method"));
	}

	
	public virtual TElXMLCodec Detect(System.IO.Stream aStream, string DefaultEncoding = "")
	{
		TElXMLCodec result = TElXMLCodec.Detect(aStream, DefaultEncoding);
		return result;
	}

	public virtual TElXMLCodec GetCodec(string aEnc)
	{
		TElXMLCodec result = TElXMLCodec.GetCodec(aEnc);
		return result;
	}

	}
	public virtual TElXMLCodec.MetaClass GetMetaClass()
	{
		return TElXMLCodec.MetaClass.Instance;
	}
}

/// <summary>
/// The constructor only selects the utf-8 charset, and all decoding and encoding run through the
/// base class.
/// </summary>
public class TElXMLUTF8Codec : TElXMLCodec
{
	
	public TElXMLUTF8Codec() : this(null)
	{
	}
	
	public TElXMLUTF8Codec(System.IO.Stream aStream) : base(aStream)
	{
		TElXMLUTF8Codec codec = this;
		codec.SetCharsetName("utf-8");
	}

	public new class MetaClass : TElXMLCodec.MetaClass
	{
		public new static readonly MetaClass Instance = new MetaClass();
	
	protected MetaClass()
	{
	}
	
	public override System.Type ActualType()
	{
		return typeof(TElXMLUTF8Codec);
	}

	/// <summary>
	/// Hides the base overload, so it answers only through a TElXMLUTF8Codec.MetaClass reference.
	/// </summary>
	public new object @new()
	{
		return new TElXMLUTF8Codec();
	}

	
	public override object @new(System.IO.Stream aStream)
	{
		return new TElXMLUTF8Codec(aStream);
	}

	}
	public override TElXMLCodec.MetaClass GetMetaClass()
	{
		return TElXMLUTF8Codec.MetaClass.Instance;
	}
}

}
