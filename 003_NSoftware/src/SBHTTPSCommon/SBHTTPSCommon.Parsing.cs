using System;

namespace SBHTTPSCommon
{
	public partial class TElHTTPCompressedProcessor
	{
		/// <summary>
		/// Walks the gzip member header (RFC 1952 2.3) held at the start of Buffer from state
		/// State on: magic, method, flags, mtime/xfl/os, then the optional extra field, file
		/// name, comment and header CRC the flags announce. Only whole fields are consumed;
		/// Consumed tells how many bytes of Buffer they took, and the state reached is returned
		/// (gzData once the header is over). SkipBytes is left at 0, as every field is read
		/// from Buffer.
		/// </summary>
		protected TGZHeaderSkipped SkipGZHeader(byte[] Buffer, ref int Consumed, ref int SkipBytes, TGZHeaderSkipped State)
		{
			int len = Buffer == null ? 0 : Buffer.Length;
			int p = 0;
			SkipBytes = 0;
			while (State != TGZHeaderSkipped.gzData)
			{
				switch (State)
				{
					case TGZHeaderSkipped.gzNone:
						if (len - p < 2)
							goto done;
						if (Buffer[p] != 31 || Buffer[p + 1] != 139)
							throw new EElHTTPSError(100362, "Invalid gzip header");
						p += 2;
						State = TGZHeaderSkipped.gzMagic;
						break;
					case TGZHeaderSkipped.gzMagic:
						if (len - p < 1)
							goto done;
						if (Buffer[p] != 8)
							throw new EElHTTPSError(100362, "Unsupported gzip compression method");
						p++;
						State = TGZHeaderSkipped.gzMethod;
						break;
					case TGZHeaderSkipped.gzMethod:
						if (len - p < 1)
							goto done;
						FGZipFlags = Buffer[p];
						p++;
						State = TGZHeaderSkipped.gzFlags;
						break;
					case TGZHeaderSkipped.gzFlags:
						if (len - p < 6)
							goto done;
						p += 6;
						State = TGZHeaderSkipped.gzTimeXFlagsOSCode;
						break;
					case TGZHeaderSkipped.gzTimeXFlagsOSCode:
						if ((FGZipFlags & 4) != 0)
						{
							if (len - p < 2)
								goto done;
							int xlen = Buffer[p] | (Buffer[p + 1] << 8);
							if (len - p < 2 + xlen)
								goto done;
							p += 2 + xlen;
						}
						State = TGZHeaderSkipped.gzExtra;
						break;
					case TGZHeaderSkipped.gzExtra:
					case TGZHeaderSkipped.gzFileName:
						int flag = State == TGZHeaderSkipped.gzExtra ? 8 : 16;
						if ((FGZipFlags & flag) != 0)
						{
							int z = Array.IndexOf(Buffer, (byte)0, p, len - p);
							if (z < 0)
								goto done;
							p = z + 1;
						}
						State = State == TGZHeaderSkipped.gzExtra ? TGZHeaderSkipped.gzFileName : TGZHeaderSkipped.gzFileComment;
						break;
					case TGZHeaderSkipped.gzFileComment:
						if ((FGZipFlags & 2) != 0)
						{
							if (len - p < 2)
								goto done;
							p += 2;
						}
						State = TGZHeaderSkipped.gzCRC;
						break;
					default:
						State = TGZHeaderSkipped.gzData;
						break;
				}
			}
		done:
			Consumed = p;
			return State;
		}

		/// <summary>
		/// Inflates the next piece of a gzip or deflate body. With gzip the member header is
		/// taken off first (held back until it is whole). A "deflate" body may come zlib-wrapped
		/// (RFC 1950 header) or raw; the first bytes tell which. All input is consumed; EndReached
		/// is set once the compressed stream has ended (a gzip trailer after it is not data).
		/// </summary>
		public override byte[] DecodeData(byte[] Buffer, int Position, int Size, ref int Processed, ref bool EndReached)
		{
			byte[] Result = SBUtils.__Global.EmptyArray();
			Processed = Size;
			EndReached = false;
			if (!FInitialized || FIsEncoder || FFinalized || Size <= 0)
			{
				EndReached = FFinalized;
				return Result;
			}
			byte[] Data = SBStrUtils.__Global.SBCopy(Buffer, Position, Size);
			if (FGZipped && !SkipHeader(ref Data))
				return Result;
			int DataLen = Data == null ? 0 : Data.Length;
			if (DataLen == 0)
				return Result;
			if (FFirstCall)
			{
				FFirstCall = false;
				if (!FGZipped && DataLen >= 2 && (Data[0] & 15) == 8 && ((Data[0] << 8) | Data[1]) % 31 == 0)
				{
					SBZUncompressUnit.__Global.inflateEnd(ref FZLibStream);
					FZLibStream = new SBZCommonUnit.TZStreamRec();
					ReinitializeDecompression();
				}
			}
			byte[] Chunk = new byte[65536];
			System.IO.MemoryStream Output = new System.IO.MemoryStream();
			FZLibStream.next_in = Data;
			FZLibStream.next_in_index = 0;
			FZLibStream.avail_in = DataLen;
			while (true)
			{
				FZLibStream.next_out = Chunk;
				FZLibStream.next_out_index = 0;
				FZLibStream.avail_out = Chunk.Length;
				int err = SBZUncompressUnit.__Global.inflate(ref FZLibStream, 0);
				int produced = Chunk.Length - FZLibStream.avail_out;
				Output.Write(Chunk, 0, produced);
				if (err == SBZUncompressUnit.__Global.Z_STREAM_END)
				{
					SBZUncompressUnit.__Global.inflateEnd(ref FZLibStream);
					FFinalized = true;
					EndReached = true;
					break;
				}
				if (err != SBZUncompressUnit.__Global.Z_OK)
				{
					if (produced == 0 && FZLibStream.avail_in == 0)
						break;
					throw new EElHTTPSError(100362, "Error while decompressing data");
				}
				if (FZLibStream.avail_in == 0 && produced < Chunk.Length)
					break;
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			Result = Output.ToArray();
			return Result;
		}
	}
}

namespace SBHTTPSCommon
{
	public partial class TElHTTPRanges
	{
		// FContainer holds start/end pairs: range i starts at [2i] and ends at [2i + 1].
		protected internal long GetRangeStart(int Index)
		{
			return FContainer[Index * 2];
		}

		protected internal void SetRangeStart(int Index, long Value)
		{
			FContainer[Index * 2] = Value;
		}

		protected internal long GetRangeEnd(int Index)
		{
			return FContainer[Index * 2 + 1];
		}

		protected internal void SetRangeEnd(int Index, long Value)
		{
			FContainer[Index * 2 + 1] = Value;
		}

		protected internal void SetRangeCount(int Value)
		{
			SBUtils.__Global.SetLength(ref FContainer, Value * 2);
		}
	}
}

namespace SBHTTPSCommon
{
	public partial class TElHTTPMultipartReaderPart
	{
		/// <summary>
		/// Reads one part from Buffer[Index, Index + Size): its header lines up to the blank
		/// line, then the content, less the line break that comes before the next boundary.
		/// </summary>
		public void Parse(byte[] Buffer, int Index, int Size)
		{
			int end = Index + Size;
			byte[] Delimiter = null, Hdrs = null;
			int DlmLen = 0;
			int ContentStart;
			if (Size >= 2 && Buffer[Index] == 13 && Buffer[Index + 1] == 10)
			{
				Delimiter = new byte[] { 13, 10 };
				Hdrs = SBUtils.__Global.EmptyArray();
				ContentStart = Index + 2;
			}
			else if (Size >= 1 && Buffer[Index] == 10)
			{
				Delimiter = new byte[] { 10 };
				Hdrs = SBUtils.__Global.EmptyArray();
				ContentStart = Index + 1;
			}
			else
			{
				if (!__Global.HTTPHeaderGetDelimiter(Buffer, Index, end, ref Delimiter, ref Hdrs, ref DlmLen))
					throw new EElHTTPSContentError("Error parsing multipart content.");
				ContentStart = Index + Hdrs.Length + 2 * Delimiter.Length;
			}
			FHeaderDelimLen = Delimiter.Length;
			if (Hdrs.Length > 0)
				SplitHeaders(Hdrs, Delimiter);
			else
				FHeaders.Clear();
			ProcessHeader();
			int ContentEnd = end;
			if (ContentEnd - ContentStart >= Delimiter.Length
				&& __Global.IndexOfBytes(Buffer, ContentEnd - Delimiter.Length, ContentEnd, Delimiter) == ContentEnd - Delimiter.Length)
				ContentEnd -= Delimiter.Length;
			FContentStartPos = ContentStart;
			FContentSize = Math.Max(0, ContentEnd - ContentStart);
			FContent = SBStrUtils.__Global.SBCopy(Buffer, ContentStart, (int)FContentSize);
			FStream = null;
		}

		/// <summary>
		/// Absolute position of the next occurrence of Boundary in Stream from its current
		/// position on (the stream size when there is none). The position is left as it was.
		/// </summary>
		protected internal long FindNextBoundary(System.IO.Stream Stream, string Boundary)
		{
			byte[] B = SBUtils.__Global.BytesOfString(Boundary);
			long Start = Stream.Position;
			long Result = Stream.Length;
			if (B == null || B.Length == 0)
				return Start;
			byte[] Buf = new byte[65536 + B.Length];
			int Kept = 0;
			long BufPos = Start;
			try
			{
				while (true)
				{
					int Read = Stream.Read(Buf, Kept, Buf.Length - Kept);
					int Len = Kept + Read;
					int P = __Global.IndexOfBytes(Buf, 0, Len, B);
					if (P >= 0)
					{
						Result = BufPos + P;
						break;
					}
					if (Read == 0)
						break;
					// Keep the last bytes so a boundary split over two reads is still found.
					Kept = Math.Min(B.Length - 1, Len);
					Array.Copy(Buf, Len - Kept, Buf, 0, Kept);
					BufPos += Len - Kept;
				}
			}
			finally
			{
				Stream.Position = Start;
			}
			return Result;
		}
	}
}
