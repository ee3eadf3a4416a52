/*
 * Declares two Japanese ISO-2022 converters that fill in the ISO-2022 base class with fixed
 * per-index tables. The tables give the subcharset at each index, its shift and its group, plus
 * the escape sequence that selects each group. Each subcharset is its own group here, so every
 * index doubles as a group index. The second class repeats the first class's six entries and
 * appends two more. As with the Chinese charsets, the static constructor registers the singleton
 * MetaClass, whose @new creates instances.
 */
using System;
using SBChSConvBase;
using SBConstants;
using csJIS_0201;
using csJIS_0208;

namespace SBChSCJK
{
	/// <summary>
	/// JIS X 0201 and JIS X 0208 are each listed twice, which gives the same table two indexes and
	/// so two distinct escape sequences.
	/// </summary>
	public class TPlISO_2022_JP_1 : TPlCustomISO_2022Charset
	{    
		static TPlISO_2022_JP_1() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_JP_1.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlJIS_0201.MetaClass.Instance, TPlJIS_0201.MetaClass.Instance, TPlJIS_0208.MetaClass.Instance, TPlJIS_0208.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// Index 1, the JIS X 0201 entry reached by ESC ( I, gets -128. Index 2, the same table
			// reached by ESC ( J, gets 0, so the shift is the only difference between those two
			// entries besides the escape.
			int[] Temp0 = new int[] {0, -128, 0, 0, 0, 0};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 6;
			return Result;
		}
		
		protected internal override int GetCharsetGroup(int Index) 
		{
			// Subcharset index equals group index. GetGroupsCount must therefore equal
			// GetCharsetsCount (6 here), and the shift-string array needs one entry per
			// subcharset.
			int Result;
			Result = Index;
			return Result;
		}
		
		protected internal override int GetGroupsCount() 
		{
			int Result;
			Result = 6;
			return Result;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex) 
		{
			// Every group has a non-empty escape, including ASCII's ESC ( B, and this class does
			// not override GetGroupSingleShiftString.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)"\u001B(B", (TByteArrayConst)"\u001B(I", (TByteArrayConst)"\u001B(J", (TByteArrayConst)"\u001B$B", (TByteArrayConst)"\u001B$@", (TByteArrayConst)"\u001B$(D"};
			byte[] Result = (byte[])Temp0[GroupIndex];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			Result = "iso-2022-jp-1,csISO2022JP_1";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Japanese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Japanese (ISO-2022-JP-1)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlISO_2022_JP_1";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlISO_2022_JP_1.MetaClass.Instance;
		}
		public class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			public static readonly TPlISO_2022_JP_1.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlISO_2022_JP_1.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlISO_2022_JP_1);
			}
			
			public override System.Object @new() 
			{
				return new TPlISO_2022_JP_1();
			}
		}
	}
	
	/// <summary>
	/// Repeats the ISO-2022-JP-1 tables and appends GB 2312 at index 6 and KS X 1001 at index 7.
	/// </summary>
	public class TPlISO_2022_JP_2 : TPlCustomISO_2022Charset
	{    
		static TPlISO_2022_JP_2() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_JP_2.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlJIS_0201.MetaClass.Instance, TPlJIS_0201.MetaClass.Instance, TPlJIS_0208.MetaClass.Instance, TPlJIS_0208.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance, csGB_2312.TPlGB_2312.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// As in JP-1, only index 1 is nonzero; the new entries 6 and 7 get 0.
			int[] Temp0 = new int[] {0, -128, 0, 0, 0, 0, 0, 0};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 8;
			return Result;
		}
		
		protected internal override int GetCharsetGroup(int Index) 
		{
			// The identity mapping again means 8 subcharsets need 8 groups and 8 shift strings.
			int Result;
			Result = Index;
			return Result;
		}
		
		protected internal override int GetGroupsCount() 
		{
			int Result;
			Result = 8;
			return Result;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex) 
		{
			// Entries 6 and 7 add ESC $ A for GB 2312 and ESC $ ( C for KS X 1001, matched to
			// GetCharsetClass by position.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)"\u001B(B", (TByteArrayConst)"\u001B(I", (TByteArrayConst)"\u001B(J", (TByteArrayConst)"\u001B$B", (TByteArrayConst)"\u001B$@", (TByteArrayConst)"\u001B$(D", (TByteArrayConst)"\u001B$A", (TByteArrayConst)"\u001B$(C"};
			byte[] Result = (byte[])Temp0[GroupIndex];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			Result = "iso-2022-jp-2,csISO2022JP_2";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Japanese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Japanese (ISO-2022-JP-2)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlISO_2022_JP_2";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlISO_2022_JP_2.MetaClass.Instance;
		}
		public class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			public static readonly TPlISO_2022_JP_2.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlISO_2022_JP_2.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlISO_2022_JP_2);
			}
			
			public override System.Object @new() 
			{
				return new TPlISO_2022_JP_2();
			}
		}
	}
	
}
