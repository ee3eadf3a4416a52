using System;
using SBChSConvBase;

// Code tables the CJK charsets combine and no file defines; table charsets like csCNS_11643_1 and csGB_2312, whose
// conversion tables come from the library's charset resources.

namespace csKS_X_1001
{
	public class TPlKS_X_1001 : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			return "ks_c_5601-1987,KS_X_1001,ks_c_5601-1989,ksc_5601,korean,csKSC56011987";
		}

		public override string GetCategory()
		{
			return "Korean";
		}

		public override string GetDescription()
		{
			return "Korean (KS X 1001)";
		}

		public override string GetClassNameStr()
		{
			return "TPlKS_X_1001";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlKS_X_1001.MetaClass.Instance;
		}

		public new class MetaClass : TPlTableCharset.MetaClass
		{
			public static new readonly TPlKS_X_1001.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlKS_X_1001.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlKS_X_1001);
			}

			public override object @new()
			{
				return new TPlKS_X_1001();
			}
		}
	}
}

namespace csJIS_0201
{
	public class TPlJIS_0201 : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			return "JIS_X0201,X0201,csHalfWidthKatakana";
		}

		public override string GetCategory()
		{
			return "Japanese";
		}

		public override string GetDescription()
		{
			return "Japanese (JIS X 0201)";
		}

		public override string GetClassNameStr()
		{
			return "TPlJIS_0201";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlJIS_0201.MetaClass.Instance;
		}

		public new class MetaClass : TPlTableCharset.MetaClass
		{
			public static new readonly TPlJIS_0201.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlJIS_0201.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlJIS_0201);
			}

			public override object @new()
			{
				return new TPlJIS_0201();
			}
		}
	}
}

namespace csJIS_0208
{
	public class TPlJIS_0208 : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			return "JIS_C6226-1983,iso-ir-87,x0208,JIS_X0208-1983,csISO87JISX0208";
		}

		public override string GetCategory()
		{
			return "Japanese";
		}

		public override string GetDescription()
		{
			return "Japanese (JIS X 0208)";
		}

		public override string GetClassNameStr()
		{
			return "TPlJIS_0208";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlJIS_0208.MetaClass.Instance;
		}

		public new class MetaClass : TPlTableCharset.MetaClass
		{
			public static new readonly TPlJIS_0208.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlJIS_0208.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlJIS_0208);
			}

			public override object @new()
			{
				return new TPlJIS_0208();
			}
		}
	}
}

namespace csJIS_0212
{
	public class TPlJIS_0212 : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			return "JIS_X0212-1990,x0212,iso-ir-159,csISO159JISX02121990";
		}

		public override string GetCategory()
		{
			return "Japanese";
		}

		public override string GetDescription()
		{
			return "Japanese (JIS X 0212)";
		}

		public override string GetClassNameStr()
		{
			return "TPlJIS_0212";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlJIS_0212.MetaClass.Instance;
		}

		public new class MetaClass : TPlTableCharset.MetaClass
		{
			public static new readonly TPlJIS_0212.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlJIS_0212.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlJIS_0212);
			}

			public override object @new()
			{
				return new TPlJIS_0212();
			}
		}
	}
}

namespace csCNS_11643_7
{
	public class TPlCNS_11643 : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			return "CNS11643,x-cns11643";
		}

		public override string GetCategory()
		{
			return "Chinese Traditional";
		}

		public override string GetDescription()
		{
			return "Chinese Traditional (CNS 11643 planes 2-7)";
		}

		public override string GetClassNameStr()
		{
			return "TPlCNS_11643";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCNS_11643.MetaClass.Instance;
		}

		public new class MetaClass : TPlTableCharset.MetaClass
		{
			public static new readonly TPlCNS_11643.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlCNS_11643.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlCNS_11643);
			}

			public override object @new()
			{
				return new TPlCNS_11643();
			}
		}
	}
}

namespace csGB_18030
{
	public class TPlGB_18030Code : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			return "x-gb18030-code";
		}

		public override string GetCategory()
		{
			return "Chinese Simplified";
		}

		public override string GetDescription()
		{
			return "Chinese Simplified (GB 18030 four-byte codes)";
		}

		public override string GetClassNameStr()
		{
			return "TPlGB_18030Code";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlGB_18030Code.MetaClass.Instance;
		}

		public new class MetaClass : TPlTableCharset.MetaClass
		{
			public static new readonly TPlGB_18030Code.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlGB_18030Code.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlGB_18030Code);
			}

			public override object @new()
			{
				return new TPlGB_18030Code();
			}
		}
	}
}

namespace SBChSCJK
{
	/// <summary>EUC encodings: ASCII plus code tables lifted into the high half by their shifts (a mixed charset).</summary>
	public class TPlCustomEUCCharset : TPlMixedCharset
	{
		public override string GetClassNameStr()
		{
			return "TPlCustomEUCCharset";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCustomEUCCharset.MetaClass.Instance;
		}

		public new class MetaClass : TPlMixedCharset.MetaClass
		{
			public static new readonly TPlCustomEUCCharset.MetaClass Instance;
			protected MetaClass() { }
			static MetaClass() { Instance = new TPlCustomEUCCharset.MetaClass(); }
			public override Type ActualType() { return typeof(TPlCustomEUCCharset); }
			public override object @new() { return new TPlCustomEUCCharset(); }
		}
	}

	/// <summary>
	/// ISO 2022 encodings: member tables are grouped; a table is made the one of its group by its designation string,
	/// a group becomes current by its shift string (SO/SI or an escape sequence), and a single-shift string takes one
	/// character from its group. Encoding writes the designation, shift or single shift a character needs; decoding
	/// follows the ones it meets and reads with the designated (or first) table of the group in use. Group 0 is
	/// current after Reset.
	/// </summary>
	public class TPlCustomISO_2022Charset : TPlMixedCharset
	{
		protected internal int fCurrentGroup;
		protected internal int[] fDesignated = new int[16];

		protected internal virtual int GetCharsetGroup(int Index)
		{
			return 0;
		}

		protected internal virtual int GetGroupsCount()
		{
			return 1;
		}

		protected internal virtual byte[] GetGroupShiftString(int GroupIndex)
		{
			return new byte[0];
		}

		protected internal virtual byte[] GetGroupSingleShiftString(int GroupIndex)
		{
			return new byte[0];
		}

		protected internal virtual byte[] GetCharsetDesignationString(int Index)
		{
			return new byte[0];
		}

		protected internal override void Reset()
		{
			base.Reset();
			fCurrentGroup = 0;
			for (int i = 0; i < fDesignated.Length; i++) fDesignated[i] = -1;
		}

		public override void InitOnCreate(int Source)
		{
			base.InitOnCreate(Source);
			fCurrentGroup = 0;
			for (int i = 0; i < fDesignated.Length; i++) fDesignated[i] = -1;
		}

		static bool Empty(byte[] B)
		{
			return B == null || B.Length == 0;
		}

		public override int ConvertFromUCS(uint Char)
		{
			for (int i = 0; i < FCount; i++)
			{
				if (!FCharsets[i].CanConvert(Char)) continue;
				if (Char > 127 && FCharsets[i].GetType() == typeof(TPlASCII)) continue;
				int written = 0;
				int g = GetCharsetGroup(i);
				byte[] des = GetCharsetDesignationString(i);
				if (!Empty(des) && fDesignated[g] != i)
				{
					Buffer.Put(des, 0, des.Length);
					written += des.Length;
					fDesignated[g] = i;
				}
				byte[] single = GetGroupSingleShiftString(g);
				if (!Empty(single))
				{
					Buffer.Put(single, 0, single.Length);
					written += single.Length;
				}
				else if (g != fCurrentGroup)
				{
					byte[] shift = GetGroupShiftString(g);
					if (!Empty(shift))
					{
						Buffer.Put(shift, 0, shift.Length);
						written += shift.Length;
					}
					fCurrentGroup = g;
				}
				int r = FCharsets[i].ConvertFromUCS(Char);
				return r < 0 ? r : written + r;
			}
			return 0;
		}

		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
			Char = 0xFFFD;
			int consumed = 0;
			int group = -1;
			bool matched = true;
			while (matched)
			{
				matched = false;
				for (int i = 0; i < FCount && !matched; i++)
				{
					byte[] des = GetCharsetDesignationString(i);
					if (!Empty(des) && Buffer.CheckString(Stream, des))
					{
						fDesignated[GetCharsetGroup(i)] = i;
						consumed += des.Length;
						matched = true;
					}
				}
				for (int g = 0; g < GetGroupsCount() && !matched; g++)
				{
					byte[] single = GetGroupSingleShiftString(g);
					if (!Empty(single) && Buffer.CheckString(Stream, single))
					{
						group = g;
						consumed += single.Length;
						matched = true;
						break;
					}
					byte[] shift = GetGroupShiftString(g);
					if (!Empty(shift) && Buffer.CheckString(Stream, shift))
					{
						fCurrentGroup = g;
						consumed += shift.Length;
						matched = true;
					}
				}
				if (group >= 0) break;
			}
			if (group < 0) group = fCurrentGroup;
			int d = fDesignated[group];
			if (d >= 0 && d < FCount)
			{
				int r = FCharsets[d].ConvertToUCS(Stream, out Char);
				if (r > 0 && Char != 0xFFFD) return consumed + r;
			}
			for (int i = 0; i < FCount; i++)
			{
				if (GetCharsetGroup(i) != group || i == d) continue;
				int r = FCharsets[i].ConvertToUCS(Stream, out Char);
				if (r > 0 && Char != 0xFFFD)
					return consumed + r;
			}
			return consumed;
		}

		public override string GetClassNameStr()
		{
			return "TPlCustomISO_2022Charset";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCustomISO_2022Charset.MetaClass.Instance;
		}

		public new class MetaClass : TPlMixedCharset.MetaClass
		{
			public static new readonly TPlCustomISO_2022Charset.MetaClass Instance;
			protected MetaClass() { }
			static MetaClass() { Instance = new TPlCustomISO_2022Charset.MetaClass(); }
			public override Type ActualType() { return typeof(TPlCustomISO_2022Charset); }
			public override object @new() { return new TPlCustomISO_2022Charset(); }
		}
	}

	/// <summary>HZ (RFC 1843): ASCII after "~}", GB 2312 in 7-bit form after "~{".</summary>
	public class TPlHZ_GB_2312 : TPlCustomISO_2022Charset
	{
		static TPlHZ_GB_2312()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlHZ_GB_2312.MetaClass.Instance);
		}

		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass[] a = { TPlASCII.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance };
			return a[Index];
		}

		protected internal override int GetCharsetsCount()
		{
			return 2;
		}

		protected internal override int GetCharsetGroup(int Index)
		{
			return Index;
		}

		protected internal override int GetGroupsCount()
		{
			return 2;
		}

		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			return GroupIndex == 0 ? new byte[] { (byte)'~', (byte)'}' } : new byte[] { (byte)'~', (byte)'{' };
		}

		protected internal override string GetAliases()
		{
			return "hz-gb-2312,HZ-GB-2312,hz,52936";
		}

		public override string GetCategory()
		{
			return "Chinese Simplified";
		}

		public override string GetDescription()
		{
			return "Chinese Simplified (HZ)";
		}

		public override string GetClassNameStr()
		{
			return "TPlHZ_GB_2312";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlHZ_GB_2312.MetaClass.Instance;
		}

		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			public static new readonly TPlHZ_GB_2312.MetaClass Instance;
			protected MetaClass() { }
			static MetaClass() { Instance = new TPlHZ_GB_2312.MetaClass(); }
			public override Type ActualType() { return typeof(TPlHZ_GB_2312); }
			public override object @new() { return new TPlHZ_GB_2312(); }
		}
	}
}
