/*
 * Supplies the stream buffering and the character codecs used by the XML layer.
 * TElXMLBufferingStream sits over another seekable stream and keeps one 64 KiB buffer, which holds
 * either cached read data or pending writes. It tracks its own logical position and sets the inner
 * stream's position before each inner read or write. Each codec class sets a charset name and has
 * a nested MetaClass singleton, returned by GetMetaClass, whose @new builds an instance.
 * TElXMLStringCodec reads characters from an in-memory array instead of a stream.
 */
using System;
using System.IO;

using SBConstants;
using SBXMLDefs;
using SBXMLDOMCore;

#pragma warning disable CS1591
namespace SBXMLCharsets
{

	/// <summary>
	///  A helper stream class for XML support
	/// </summary>
	public class TElXMLBufferingStream :
		System.IO.Stream
	{
		/// <summary>
		/// fPosition is the position callers see, and fBufferOffset is the inner-stream position of
		/// fBuffer[0]. fReadLen counts bytes cached by the last refill, and fWriteLen counts bytes
		/// not yet written. Write clears fReadLen and Read flushes first, so at most one of the two
		/// is non-zero. Only the first 65536 buffer bytes are used.
		/// </summary>
		protected internal Stream fStream;
		protected internal long fPosition;
		protected byte[] fBuffer;
		protected long fBufferOffset;
		protected long fReadLen, fWriteLen;

		
		protected bool GetEOF()
		{
			return ((fPosition >= (fBufferOffset + fReadLen)) && (fPosition >= Length));
		}

		protected override void Dispose(bool Disposing)
		{
			Destroy();
			base.Dispose(Disposing);
		}
		
		public TElXMLBufferingStream() : base()
		{
			SBUtils.Unit.SetLength(ref fBuffer, 65537);
			fStream = null;
			fPosition = 0;
			fBufferOffset = 0;
			fReadLen = 0;
			fWriteLen = 0;
		}

		/// <summary>
		/// Writes out pending bytes, then drops the buffer and the reference to the inner stream
		/// without closing that stream. Dispose calls this method.
		/// </summary>
		public virtual void Destroy()
		{
			Flush();
			SBUtils.Unit.ReleaseArray(ref fBuffer);
			fStream = null;
		}

		/// <summary>
		/// Writes the pending bytes back at fBufferOffset, where they were buffered, rather than at
		/// the inner stream's current position.
		/// </summary>
		public override void Flush()
		{
			if (fWriteLen <= 0 || fStream == null)
				return;
			fStream.Position = fBufferOffset;
			fStream.Write(fBuffer, 0, (int)fWriteLen);
			fWriteLen = 0;
		}

		public override void Close()
		{
			Flush();
		}

		public override bool CanRead
		{
			get
			{
				return fStream != null;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return fStream != null && fStream.CanSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return fStream != null;
			}
		}

		public override long Length
		{
			get
			{
				if (fStream != null)
				{
					Flush();
					return fStream.Length;
				}
				else
				{
					return 0;
				}
			}
		}

		public override long Position
		{
			get
			{
				return fPosition;
			}
			set
			{
				Seek(value, System.IO.SeekOrigin.Begin);
			}
		}

		public override void SetLength(System.Int64 Value)
		{
			if (fStream == null)
				return;
			if (fStream.Position > Value)
				fStream.Position = Value;
			fStream.SetLength(Value);
		}

		/// <summary>
		/// Cached read data is dropped first because the buffer is reused for writing. A write that
		/// continues the pending run is appended to it. A write larger than 65536 bytes goes
		/// straight to the inner stream at fPosition.
		/// </summary>
		public override void Write(byte[] buffer, int Offset, int Count)
		{
			if (fStream == null)
				return;
			fReadLen = 0;
			// Pending bytes are flushed when the buffer is full or when fPosition no longer equals
			// the end of the pending run, as after a Seek, because the buffer holds only one
			// contiguous run.
			if (fWriteLen > 0 && (fWriteLen == 65536 || fPosition < fBufferOffset || fPosition != (fBufferOffset + fWriteLen)))
				Flush();

			int i = 0;
			if (fWriteLen > 0)
			{
				if (fWriteLen + Count <= 65536)
				{
					if (Count > 1)
						SBUtils.Unit.SBMove(buffer, Offset, fBuffer, (int) (fWriteLen), Count);
					else
						fBuffer[(int)fWriteLen] = buffer[Offset];
					fWriteLen = fWriteLen + Count;
					fPosition = fPosition + Count;
					return;
				}
				// Fills the buffer to exactly 65536 bytes and flushes it. Example: with 65000
				// bytes pending and Count 1000, i is 536, and the remaining 464 bytes, taken from
				// Offset + 536, start a new run at fPosition.
				i = (int) (65536 - fWriteLen);
				SBUtils.Unit.SBMove(buffer, Offset, fBuffer, (int) (fWriteLen), i);
				fWriteLen = fWriteLen + i;
				fPosition = fPosition + i;
				Count = Count - i;
				Flush();
			}
			if (Count > 65536)
			{
				fStream.Position = fPosition;
				fStream.Write(buffer, Offset + i, Count);
				fPosition = fStream.Position;
			}
			else
			{
				fBufferOffset = fPosition;
				SBUtils.Unit.SBMove(buffer, Offset + i, fBuffer, (int) fWriteLen, Count);
				fWriteLen = Count;
				fPosition = fPosition + Count;
			}

		}

		/// <summary>
		/// Pending writes are flushed first, so reads see them. Bytes inside the cached window are
		/// copied from fBuffer. A remaining shortfall of 65536 or more is read directly into
		/// buffer; a smaller one refills the cache from fPosition. The result can be less than
		/// Count when the inner stream returns fewer bytes.
		/// </summary>
		public override int Read(byte[] buffer, int Offset, int Count)
		{
			int result = 0;
			if (fStream == null || Count <= 0)
			{
				result = 0;
				return result;
			}
			if (fWriteLen > 0)
				Flush();
			long i = fPosition - fBufferOffset;
			int j = 0;
			if ((i >= 0) && (i < fReadLen))
			{
				if ((fReadLen - i) >= Count)
				{
					if (Count > 1)
						SBUtils.Unit.SBMove(fBuffer, (int)i, buffer, Offset, Count);
					else
						buffer[Offset] = fBuffer[(int)i];
					fPosition = fPosition + Count;
					result = Count;
					return result;
				}
				// Example: with bytes 0..65535 cached, fPosition 65000 and Count 1000, j is 536
				// from the cache, and a refill at 65536 supplies the other 464 if the inner stream
				// has them.
				j = (int)(fReadLen - i);
				SBUtils.Unit.SBMove(fBuffer, (int) i, buffer, Offset, j);
				fPosition = fPosition + j;
				result = j;
				Count = Count - j;
			}
			else
			{
				j = 0;
				result = 0;
			}
			if (Count >= 65536)
			{
				fStream.Position = fPosition;
				result = result + fStream.Read(buffer, Offset + j, Count);
				fPosition = fStream.Position;
			}
			else
			{
				fBufferOffset = fPosition;
				fStream.Position = fPosition;
				fReadLen = fStream.Read(fBuffer, 0, 65536);
				if (fReadLen >= Count)
					i = Count;
				else
					i = fReadLen;
				SBUtils.Unit.SBMove(fBuffer, 0, buffer, Offset + j, (int) i);
				fPosition = fPosition + i;
				result = result + (int)i;
			}
			return result;

		}

		/// <summary>
		/// Begin and Current only move fPosition and touch neither the inner stream nor the buffer;
		/// the window checks in Read and Write pick up the move. End flushes and asks the inner
		/// stream, since only it knows the length.
		/// </summary>
		public override long Seek(System.Int64 Offset, System.IO.SeekOrigin Origin)
		{
			long result = 0;
			if (fStream == null)
			{
				result = 0;
				return result;
			}

			if (Origin == System.IO.SeekOrigin.Current && Offset == 0)
			{
				result = fPosition;
				return result;
			}

			if (Origin == System.IO.SeekOrigin.Begin)
			{
				fPosition = Offset;
				result = Offset;
			}
			else if (Origin == System.IO.SeekOrigin.Current)
			{
				fPosition = fPosition + Offset;
				result = fPosition;
			}
			else
			{
				Flush();
				result = fStream.Seek(Offset, Origin);
				fPosition = result;
			}
			return result;
			
		}

		/// <summary>
		/// A stream to read/write data from/into.
		/// </summary>
		public Stream Stream
		{
			get
			{
				return fStream;
			}
			// Replacing the stream neither flushes nor resets the buffer state, so bytes still
			// pending are later written to the new stream.
			set
			{
				fStream = value;
			}
		}

		/// <summary>
		/// EOF indicator.
		/// </summary>
		public bool EndOfFile
		{
			get
			{
				return GetEOF();
			}
		}

		}

	public class TElXMLUnicodeCodec : TElXMLCodec
	{
		protected bool fBE;
		
		/// <summary>
		/// Changes the charset name between utf-16be and utf-16 only when the flag actually
		/// changes. New instances start with fBE false and utf-16.
		/// </summary>
		protected void SetBE(bool Value)
		{
			if (fBE == Value)
				return;
			fBE = Value;
			if (fBE)
				SetCharsetName("utf-16be");
			else
				SetCharsetName("utf-16");
		}
		

		public TElXMLUnicodeCodec() : this((Stream)(null))
		{
		}

		public TElXMLUnicodeCodec(Stream aStream) : base(aStream)
		{
			fBE = false;
			SetCharsetName("utf-16");
		}

		public bool BigEndian 
		{
			get {
				return fBE;
			}
			set {
				SetBE(value);
			}
		}

		public class MetaClass: TElXMLCodec.MetaClass
		{
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLUnicodeCodec);
			}
			
			public object @new()
			{
				return @new(null);
			}

			public override object @new(System.IO.Stream aStream)
			{
				return new TElXMLUnicodeCodec(aStream);
			}

		}

		public override TElXMLCodec.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

	}


	public partial class TElXML8BitCodec : TElXMLCodec
	{

		public TElXML8BitCodec(Stream aStream) : base(aStream)
		{
			SetCharsetName(SBChSConv.Unit.GetSystemDefaultCharsetName());
		}

		public string Charset
		{
			get
			{
				return GetCharsetName();
			}
			set
			{
				SetCharsetName(value);
			}
		}

		new public class MetaClass: TElXMLCodec.MetaClass
		{
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXML8BitCodec);
			}

			public object @new()
			{
				return new TElXML8BitCodec();
			}

			public object @new(System.String aEncoding)
			{
				return new TElXML8BitCodec(aEncoding);
			}

			public override object @new(System.IO.Stream aStream)
			{
				return new TElXML8BitCodec(aStream);
			}

		}

		public override TElXMLCodec.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		

	}

	/// <summary>
	/// Use this codec to construct or parse XML docs in string format.
	/// </summary>
	public partial class TElXMLStringCodec : TElXMLCodec
	{
		/// <summary>
		/// fBuffer holds the characters, fSize the count treated as valid, and fPosition the index
		/// of the next character NextChar returns. SetSSize can make fSize differ from the array
		/// length. Positions and sizes are cast to int.
		/// </summary>
		protected char[] fBuffer;
		protected int fSize, fPosition;

		protected void SetData(string Value)
		{
			fSize = (Value == null ? 0 : Value.Length);
			fBuffer = (Value == null ? new char[0] : Value.ToCharArray());
		}

		/// <summary>
		/// Returns null, not an empty string, when fSize is zero; otherwise it returns the first
		/// fSize characters.
		/// </summary>
		protected string GetData()
		{
			string result = null;
			if (fSize > 0)
			{
				result = new string(fBuffer, 0, fSize);
			}
			return result;
		}

		protected override string GetCharsetName()
		{
			return (FCustomName != null && FCustomName.Length > 0 ? 
				FCustomName : "UTF-16");
		}

		protected override bool GetSEOF()
		{
			return fPosition >= fSize;
		}

		protected override long GetSPos()
		{
			return fPosition;
		}

		protected override void SetSPos(System.Int64 aPos)
		{
			fPosition = (int)aPos;
		}

		protected override long GetSSize()
		{
			return fSize;
		}

		protected override void SetSSize(System.Int64 Value)
		{
			fSize = (int)Value;
		}

		public TElXMLStringCodec() : this((Stream)(null))
		{
		}

		/// <summary>
		/// Returns an instance of the class.
		/// </summary>
		public TElXMLStringCodec(Stream aStream) : base(aStream)
		{
			fPosition = 0;
			fSize = 0;
			SBUtils.Unit.SetLength(ref fBuffer, 0);
			SetCharsetName("utf-16");
		}

		public override void Destroy()
		{
			SBUtils.Unit.ReleaseArray(ref fBuffer);
			base.Destroy();
		}
		
		/// <summary>
		/// Throws error 725023 at the end of the data instead of returning a sentinel character.
		/// </summary>
		public override char NextChar()
		{
			if (fPosition >= fSize)
				throw new EElXMLEncodingError(725023, "TElXMLStringCodec: unexpected end of file");
			
			char result = fBuffer[fPosition];
			fPosition++;
			return result;
		}

		public override void WriteStartup()
		{

		}

		/// <summary>
		/// Holds the string data to parse or to write into, if this codec is used on it.
		/// </summary>
		public System.String Data
		{
			get
			{
				return GetData();
			}
			set
			{
				SetData(value);
			}
		}

		new public class MetaClass: TElXMLCodec.MetaClass
		{
			public static readonly MetaClass Instance;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLStringCodec);
			}
			
			public object @new()
			{
				return @new(null);
			}

			public override object @new(System.IO.Stream aStream)
			{
				return new TElXMLStringCodec(aStream);
			}

		}

		public override TElXMLCodec.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

	}

}
#pragma warning restore CS1591
