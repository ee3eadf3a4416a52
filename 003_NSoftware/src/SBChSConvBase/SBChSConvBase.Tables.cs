using System;
using System.Collections;
using System.IO;

namespace SBChSConvBase
{
	public partial class TPlCharset
	{
		/// <summary>A 32-bit little-endian integer at Offset of B.</summary>
		protected internal static int hjv(TPlCharset.MetaClass a, byte[] B, int Offset)
		{
			return B[Offset] | (B[Offset + 1] << 8) | (B[Offset + 2] << 16) | (B[Offset + 3] << 24);
		}
	}

	public partial class TPlTableCharset
	{
		/// <summary>
		/// Reads a conversion table stored in the field order of TPlConversionTable: MaxDirectMapped and PagesCount
		/// (32-bit little-endian); per page its low and high byte index, prior page index and prior page byte (one
		/// byte each), the characters of its byte range (16-bit little-endian) and a 32-byte bitmap of the bytes that
		/// lead to another page; then BackItemsCount and the length-prefixed reverse map.
		/// </summary>
		protected internal static TPlConversionTable hjr(TPlTableCharset.MetaClass a, Stream Stream)
		{
			byte[] all = new byte[Stream.Length - Stream.Position];
			int got = 0;
			while (got < all.Length)
			{
				int r = Stream.Read(all, got, all.Length - got);
				if (r <= 0) break;
				got += r;
			}
			int p = 0;
			TPlConversionTable t = new TPlConversionTable();
			t.MaxDirectMapped = IntegerFromBytes(all, p); p += 4;
			t.PagesCount = IntegerFromBytes(all, p); p += 4;
			t.Pages = new TPlConversionPage[t.PagesCount];
			for (int i = 0; i < t.PagesCount; i++)
			{
				TPlConversionPage pg = new TPlConversionPage();
				pg.CharsLoIndex = all[p++];
				pg.CharsHiIndex = all[p++];
				pg.PriorPageIndex = all[p++];
				pg.PriorPageChar = all[p++];
				int n = pg.CharsHiIndex - pg.CharsLoIndex + 1;
				pg.Chars = new ushort[Math.Max(0, n)];
				for (int k = 0; k < n; k++, p += 2) pg.Chars[k] = (ushort)(all[p] | (all[p + 1] << 8));
				byte[] bits = new byte[32];
				Array.Copy(all, p, bits, 0, 32); p += 32;
				pg.Prefixes = new BitArray(bits);
				pg.HiBytes = new byte[0];
				t.Pages[i] = pg;
			}
			t.BackItemsCount = (uint)IntegerFromBytes(all, p); p += 4;
			int len = IntegerFromBytes(all, p); p += 4;
			t.ToSingleByte = new byte[len];
			Array.Copy(all, p, t.ToSingleByte, 0, len);
			return t;
		}

		/// <summary>
		/// Builds the reverse map (code point to byte, or to page and byte with several pages) from the pages, for a
		/// table stored without one; ConvertFromUCS reads it back, adding the charset's shift.
		/// </summary>
		protected internal void GenerateBackTable()
		{
			TPlConversionTable t = fTable;
			int max = -1;
			foreach (TPlConversionPage pg in t.Pages)
				if (pg.Chars != null)
					foreach (ushort c in pg.Chars) max = Math.Max(max, c);
			if (max < 0) return;
			int width = t.PagesCount < 2 ? 1 : 2;
			byte[] back = new byte[(max + 1) * width];
			for (int page = 0; page < t.Pages.Length; page++)
			{
				TPlConversionPage pg = t.Pages[page];
				if (pg.Chars == null) continue;
				for (int b = pg.CharsLoIndex; b <= pg.CharsHiIndex; b++)
				{
					if (pg.Prefixes != null && b < pg.Prefixes.Length && pg.Prefixes[b]) continue;
					int c = pg.Chars[b - pg.CharsLoIndex];
					if (c == 0 || c <= t.MaxDirectMapped) continue;
					if (width == 1)
					{
						if (back[c] == 0) back[c] = (byte)(b - fShift);
					}
					else if (back[c * 2] == 0 && back[c * 2 + 1] == 0)
					{
						back[c * 2] = (byte)page;
						back[c * 2 + 1] = (byte)(b - fShift);
					}
				}
			}
			t.ToSingleByte = back;
			t.BackItemsCount = (uint)(max + 1);
			fTable = t;
		}
	}
}
