using System;
using SBBaseClasses;

namespace SBDataStorageUtils
{
	public class EElProtectedObjectReaderError : ESecureBlackboxError
	{
		public EElProtectedObjectReaderError(string AMessage) : base(AMessage) { }
	}

	public class EElProtectedObjectUploadStreamError : ESecureBlackboxError
	{
		public EElProtectedObjectUploadStreamError(string AMessage) : base(AMessage) { }
	}

	/// <summary>
	/// The sections of the protected-object layout TElProtectedObjectUploadStream writes: a
	/// 38-byte header (bytes FD 20 6E 62 01, the location code, then big-endian 64-bit prefix
	/// size, body window, postfix size and object size), a prefix (4-byte big-endian length, then
	/// the metadata, or the external metadata object's name as an ASN.1 UTF8String), the body
	/// window and a postfix (4-byte length, then the metadata for omlEnd, else the trailer).
	/// </summary>
	public partial class TElProtectedObjectReader
	{
		private static readonly byte[] ObjectHeaderMagic = new byte[] { 253, 32, 110, 98, 1 };

		private static long ReadInt64BE(byte[] Buffer, int Index)
		{
			long v = 0;
			for (int i = 0; i < 8; i++)
				v = (v << 8) | Buffer[Index + i];
			return v;
		}

		/// <summary>
		/// Bytes of a length-prefixed field of a prefix or postfix; a length beyond the section is
		/// a broken object.
		/// </summary>
		private static byte[] ReadSectionField(byte[] Buffer, int StartIndex, int Size)
		{
			if (Size < 4)
				throw new EElProtectedObjectReaderError("Invalid object layout");
			uint len = ((uint)Buffer[StartIndex] << 24) | ((uint)Buffer[StartIndex + 1] << 16) | ((uint)Buffer[StartIndex + 2] << 8) | Buffer[StartIndex + 3];
			if (len > (uint)(Size - 4))
				throw new EElProtectedObjectReaderError("Invalid object layout");
			byte[] r = new byte[len];
			System.Buffer.BlockCopy(Buffer, StartIndex + 4, r, 0, (int)len);
			return r;
		}

		/// <summary>
		/// Reads the 38-byte header. Bytes that do not start with the header mark leave FHeader
		/// empty: the data is an unprotected object and passes through as it is.
		/// </summary>
		protected void ProcessHeader(byte[] Buffer, int StartIndex, int Size)
		{
			if (Size < 38)
				return;
			for (int i = 0; i < ObjectHeaderMagic.Length; i++)
				if (Buffer[StartIndex + i] != ObjectHeaderMagic[i])
					return;
			TSBProtectedObjectMetadataLocation loc;
			switch (Buffer[StartIndex + 5])
			{
				case 0: loc = TSBProtectedObjectMetadataLocation.omlNoMetadata; break;
				case 1: loc = TSBProtectedObjectMetadataLocation.omlExternal; break;
				case 2: loc = TSBProtectedObjectMetadataLocation.omlExternalObject; break;
				case 3: loc = TSBProtectedObjectMetadataLocation.omlBeginning; break;
				case 4: loc = TSBProtectedObjectMetadataLocation.omlEnd; break;
				default: loc = TSBProtectedObjectMetadataLocation.omlUnknown; break;
			}
			long prefix = ReadInt64BE(Buffer, StartIndex + 6);
			long window = ReadInt64BE(Buffer, StartIndex + 14);
			long postfix = ReadInt64BE(Buffer, StartIndex + 22);
			long size = ReadInt64BE(Buffer, StartIndex + 30);
			if (prefix < 0 || prefix > int.MaxValue || postfix < 0 || postfix > int.MaxValue || size < 0 || window < size)
				throw new EElProtectedObjectReaderError("Invalid object header");
			FHeader = SBUtils.__Global.CloneArray(Buffer, StartIndex, 38);
			AdjustProps(loc, SBUtils.__Global.EmptyArray(), (int)prefix, window, size, (int)postfix, "");
			FHeaderProcessed = true;
			if (FOnHeaderProcessed != null)
				FOnHeaderProcessed(this);
		}

		/// <summary>The prefix: metadata (omlBeginning) or the external metadata object's name (omlExternalObject).</summary>
		protected void ProcessPrefix(byte[] Buffer, int StartIndex, int Size)
		{
			if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning)
			{
				FMetadata = ReadSectionField(Buffer, StartIndex, Size);
				FMetadataProcessed = true;
				if (FOnMetadataReceived != null)
					FOnMetadataReceived(this);
			}
			else if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject)
			{
				int tag;
				byte[] name = SBASN1Tree.__Global.UnformatAttributeValue(ReadSectionField(Buffer, StartIndex, Size), out tag);
				FExternalMetadataObjectName = SBStrUtils.__Global.UTF8ToStr(name);
				if (FOnMetadataObjectNameReceived != null)
					FOnMetadataObjectNameReceived(this);
			}
		}

		/// <summary>The postfix: metadata (omlEnd), otherwise the trailer when one was written.</summary>
		protected void ProcessPostfix(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] field = ReadSectionField(Buffer, StartIndex, Size);
			if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd)
			{
				FMetadata = field;
				FMetadataProcessed = true;
				if (FOnMetadataReceived != null)
					FOnMetadataReceived(this);
			}
			else if (field.Length > 0)
			{
				FTrailer = field;
				if (FOnTrailerReceived != null)
					FOnTrailerReceived(this);
			}
		}

		/// <summary>
		/// Block mode: reads the header and the section holding the metadata (the prefix for
		/// omlBeginning/omlExternalObject, the postfix for omlEnd) through OnReadBlock. With
		/// orsMinimizeBlockReads one ObjectInfoBlockSize read serves the header and, when it
		/// reaches far enough, the prefix; orsMinimizeTraffic reads the header, the 4-byte length and
		/// then only the field. A field longer than MetadataLengthThreshold is refused. Data
		/// without the header mark is an unprotected object.
		/// </summary>
		public void ReadObjectInfo(TSBProtectedObjectReadStrategy Strategy)
		{
			Reset();
			bool fewReads = Strategy == TSBProtectedObjectReadStrategy.orsMinimizeBlockReads;
			int first = fewReads ? Math.Max(FObjectInfoBlockSize, 38) : 38;
			byte[] block = new byte[first];
			int got = ReadBlock(0, ref block, 0, first, true);
			if (got >= 38)
				ProcessHeader(block, 0, 38);
			if (SBUtils.__Global.GetLength(FHeader) == 0)
				return;
			long at;
			int size;
			bool inPrefix = FMetadataLocation == TSBProtectedObjectMetadataLocation.omlBeginning || FMetadataLocation == TSBProtectedObjectMetadataLocation.omlExternalObject;
			if (inPrefix)
			{
				at = 38;
				size = FPrefixSize;
			}
			else if (FMetadataLocation == TSBProtectedObjectMetadataLocation.omlEnd)
			{
				at = 38 + (long)FPrefixSize + FMaxObjectSize;
				size = FPostfixSize;
			}
			else
				return;
			if (size < 4)
				throw new EElProtectedObjectReaderError("Invalid object layout");
			byte[] section;
			if (inPrefix && got >= 38 + 4 && fewReads)
			{
				// the first block may already hold the length and the field
				uint len0 = ((uint)block[38] << 24) | ((uint)block[39] << 16) | ((uint)block[40] << 8) | block[41];
				CheckFieldLength(len0, size);
				if (got >= 42 + (long)len0)
					section = SBUtils.__Global.CloneArray(block, 38, 4 + (int)len0);
				else
					section = ReadSection(at, 4 + (int)len0);
			}
			else
			{
				byte[] lenBuf = ReadSection(at, 4);
				uint len = ((uint)lenBuf[0] << 24) | ((uint)lenBuf[1] << 16) | ((uint)lenBuf[2] << 8) | lenBuf[3];
				CheckFieldLength(len, size);
				section = SBUtils.__Global.SBConcatArrays(lenBuf, ReadSection(at + 4, (int)len));
			}
			if (inPrefix)
				ProcessPrefix(section, 0, section.Length);
			else
				ProcessPostfix(section, 0, section.Length);
		}

		private void CheckFieldLength(uint Len, int SectionSize)
		{
			if (Len > (uint)(SectionSize - 4) || Len > (uint)FMetadataLengthThreshold)
				throw new EElProtectedObjectReaderError("Invalid object layout");
		}

		private byte[] ReadSection(long Offset, int Size)
		{
			byte[] r = new byte[Size];
			if (Size > 0 && ReadBlock(Offset, ref r, 0, Size, true) != Size)
				throw new EElProtectedObjectReaderError("Unexpected end of object");
			return r;
		}
	}
}

namespace SBDataStorageUtils
{
	/// <summary>
	/// A write-only stream for downloading a stored object: the raw stored bytes are written into
	/// it and pass through a stream-mode TElProtectedObjectReader, whose events it hands on (header,
	/// metadata and trailer found, body begin/blocks/end, output stream needed). The body goes to
	/// the stream the output-stream event supplies (Reader.DestStream) or to DestStream.
	/// </summary>
	public class TElProtectedObjectDownloadStream : System.IO.Stream
	{
		protected TElProtectedObjectReader FReader;
		protected System.IO.Stream FDestStream;
		protected bool FReleaseDestStream;
		protected object FTag;
		protected long FWritten;
		protected SBTypes.TNotifyEvent FOnHeaderProcessed;
		protected SBTypes.TNotifyEvent FOnObjectReadBegin;
		protected SBTypes.TNotifyEvent FOnObjectReadEnd;
		protected TSBProtectedObjectReadEvent FOnObjectRead;
		protected TSBProtectedObjectMetadataReceivedEvent FOnMetadataReceived;
		protected TSBProtectedObjectMetadataReceivedEvent FOnTrailerReceived;
		protected TSBProtectedObjectOutputStreamNeededEvent FOnOutputStreamNeeded;

		public TElProtectedObjectDownloadStream(System.IO.Stream DestStream, bool ReleaseDestStream)
		{
			FDestStream = DestStream;
			FReleaseDestStream = ReleaseDestStream;
			FReader = new TElProtectedObjectReader(DestStream);
			FReader.OnHeaderProcessed += s => { if (FOnHeaderProcessed != null) FOnHeaderProcessed(this); };
			FReader.OnMetadataReceived += s => { if (FOnMetadataReceived != null) FOnMetadataReceived(this, FReader.Metadata); };
			FReader.OnTrailerReceived += s => { if (FOnTrailerReceived != null) FOnTrailerReceived(this, FReader.Trailer); };
			FReader.OnObjectBodyBegin += s => { if (FOnObjectReadBegin != null) FOnObjectReadBegin(this); };
			FReader.OnObjectBodyEnd += s => { if (FOnObjectReadEnd != null) FOnObjectReadEnd(this); };
			FReader.OnObjectBodyBlock += (s, b, i, n) => { if (FOnObjectRead != null) FOnObjectRead(this, b, i, n); };
			FReader.OnOutputStreamNeeded += (object s, ref System.IO.Stream st) => { if (FOnOutputStreamNeeded != null) FOnOutputStreamNeeded(this, ref st); };
		}

		public void Destroy()
		{
			if (FReleaseDestStream && FDestStream != null)
			{
				object o = FDestStream;
				SBUtils.__Global.FreeAndNil(ref o);
				FDestStream = null;
			}
		}

		/// <summary>Releases bytes the reader still holds (fewer than a header's worth) as plain data.</summary>
		public void FlushCachedData()
		{
			FReader.FlushCachedData();
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return FWritten; } }

		public override long Position
		{
			get { return FWritten; }
			set { throw new NotSupportedException(); }
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			throw new NotSupportedException();
		}

		public override long Seek(long Offset, System.IO.SeekOrigin Origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long Value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			FReader.Write(Buffer, Offset, Count);
			FWritten += Count;
		}

		public TElProtectedObjectReader Reader { get { return FReader; } }
		public System.IO.Stream DestStream { get { return FDestStream; } }

		public object Tag
		{
			get { return FTag; }
			set { FTag = value; }
		}

		public event SBTypes.TNotifyEvent OnHeaderProcessed { add { FOnHeaderProcessed += value; } remove { FOnHeaderProcessed -= value; } }
		public event SBTypes.TNotifyEvent OnObjectReadBegin { add { FOnObjectReadBegin += value; } remove { FOnObjectReadBegin -= value; } }
		public event SBTypes.TNotifyEvent OnObjectReadEnd { add { FOnObjectReadEnd += value; } remove { FOnObjectReadEnd -= value; } }
		public event TSBProtectedObjectReadEvent OnObjectRead { add { FOnObjectRead += value; } remove { FOnObjectRead -= value; } }
		public event TSBProtectedObjectMetadataReceivedEvent OnMetadataReceived { add { FOnMetadataReceived += value; } remove { FOnMetadataReceived -= value; } }
		public event TSBProtectedObjectMetadataReceivedEvent OnTrailerReceived { add { FOnTrailerReceived += value; } remove { FOnTrailerReceived -= value; } }
		public event TSBProtectedObjectOutputStreamNeededEvent OnOutputStreamNeeded { add { FOnOutputStreamNeeded += value; } remove { FOnOutputStreamNeeded -= value; } }
	}
}
