using System;
using System.IO;

namespace SBChSConvBase
{
	/// <summary>
	/// Decoding side of the table charsets: the reverse of ConvertFromUCS. A byte b stands for
	/// table index b - fShift; an index up to MaxDirectMapped is that code point, any other is
	/// looked up in the pages, starting at page 0. An index whose prefix bit is set leads to the
	/// page whose prior page and prior char are the current page and that index, and the next byte
	/// is read there.
	/// </summary>
	public partial class TPlTableCharset
	{
		/// <summary>
		/// Decodes one character from the bytes NextByte hands out (-1 when there is none).
		/// Returns the bytes consumed, or -1 when the bytes ended inside a sequence; an
		/// unmappable sequence is consumed and decodes to UCSCharIllegal.
		/// </summary>
		private int DecodeTableChar(Func<int> NextByte, out uint Char)
		{
			Char = (uint)__Global.UCSCharIllegal;
			int count = 0;
			int page = 0;
			while (true)
			{
				int b = NextByte();
				if (b < 0)
					return (count == 0 ? 0 : -1);
				count++;
				int v = b - fShift;
				if (page == 0 && v >= 0 && v <= fTable.MaxDirectMapped)
				{
					Char = (uint)v;
					return count;
				}
				if (fTable.Pages == null || page >= fTable.Pages.Length || v < 0 || v > 255)
					return count;
				TPlConversionPage pg = fTable.Pages[page];
				if (pg.Prefixes != null && v < pg.Prefixes.Length && pg.Prefixes[v])
				{
					int next = -1;
					for (int i = 0; i < fTable.Pages.Length; i++)
					{
						if (i != page && fTable.Pages[i].PriorPageIndex == page && fTable.Pages[i].PriorPageChar == v)
						{
							next = i;
							break;
						}
					}
					if (next < 0)
						return count;
					page = next;
					continue;
				}
				if (pg.Chars != null && v >= pg.CharsLoIndex && v <= pg.CharsHiIndex)
				{
					ushort c = pg.Chars[v - pg.CharsLoIndex];
					if (c != 0)
						Char = c;
				}
				return count;
			}
		}

		public override int ConvertToUCS(Stream Stream, out uint Char)
		{
			int got = 0;
			int result = DecodeTableChar(() =>
			{
				bool exists = false;
				byte b = Buffer.GetByte(Stream, ref exists);
				if (!exists)
					return -1;
				got++;
				return b;
			}, out Char);
			if (result < 0)
			{
				// The stream ended inside a sequence: the bytes go back and nothing is decoded.
				Buffer.ReturnBytes(got);
				Char = (uint)__Global.UCSCharIllegal;
				result = 0;
			}
			return result;
		}

		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int pos = 0;
			int result = DecodeTableChar(() => (pos < Count ? Buffer[Offset + pos++] : -1), out Char);
			if (result < 0)
			{
				// An incomplete sequence waits for the next chunk; in the last chunk its bytes
				// are consumed as one illegal char.
				Char = (uint)__Global.UCSCharIllegal;
				result = (IsLastChunk ? Count : 0);
			}
			return result;
		}
	}

	/// <summary>
	/// US-ASCII maps bytes 0-127 to the same code points, so its table is direct-mapped through
	/// 127 and needs no pages.
	/// </summary>
	public partial class TPlASCII
	{
		protected internal override TPlConversionTable GetConversionTable()
		{
			return new TPlConversionTable(0x7F, 0, null, 0, new byte[0]);
		}
	}

	/// <summary>
	/// ISO-8859-1 maps bytes 0-255 to U+0000-U+00FF: direct-mapped through 255.
	/// </summary>
	public partial class TPlISO_8859_1
	{
		protected internal override TPlConversionTable GetConversionTable()
		{
			return new TPlConversionTable(0xFF, 0, null, 0, new byte[0]);
		}
	}
}
