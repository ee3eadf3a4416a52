/*
 * Declares seven Chinese charset converters that plug into a shared conversion framework by
 * answering index-based queries from fixed arrays, with no per-instance state. They fill in three
 * kinds of base class. The mixed charsets (GBK, GB 18030, Big5 HKSCS, CP950) give an ordered list
 * of subcharsets and a shift for each. The ISO-2022 charsets also give a designation escape, a
 * group for each subcharset, and locking and single-shift strings for each group. EUC-TW gives
 * subcharsets with shifts. Each class registers its singleton MetaClass from its static
 * constructor, and that MetaClass reports the concrete type and creates instances through @new.
 */
using System;
using SBChSConvBase;
using SBConstants;
using csGBK;
using csGB_2312;
using csGB_18030;
using csCNS_11643_1;
using csCNS_11643_2;
using csCNS_11643_3;
using csCNS_11643_4;
using csCNS_11643_5;
using csCNS_11643_6;
using csCNS_11643_7;
using csBigFive;
using csCP950Data;
using csHKSCS;

namespace SBChSCJK
{
	/// <summary>
	/// Combines ASCII, a GBK table and GB 2312 through the mixed-charset base, and every per-index
	/// method below must agree on that order.
	/// </summary>
	public class TPlGBK : SBChSConvBase.TPlMixedCharset
	{    
		/// <summary>
		/// A static constructor runs once, just before the first TPlGBK is created or a static
		/// member of TPlGBK itself is used. Reading TPlGBK.MetaClass.Instance alone runs only the
		/// nested class's initializer, so registration waits until TPlGBK is touched.
		/// </summary>
		static TPlGBK() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlGBK.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			// The array position is the subcharset index shared by every per-index method.
			// Reordering this list without reordering GetCharsetShift's array would pair shifts
			// with the wrong table.
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlGBKData.MetaClass.Instance, TPlGB_2312.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			// Must equal the length of the arrays in GetCharsetClass and GetCharsetShift; an index
			// of 3 or more raises IndexOutOfRangeException there.
			int Result;
			Result = 3;
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// Lines up with GetCharsetClass by position: Index 2 (GB 2312) yields 128, while ASCII
			// at 0 and the GBK table at 1 yield 0.
			int[] Temp0 = new int[] {0, 0, 128};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			// Entries are separated by commas with no spaces, and GB 2312 and code page 936
			// spellings sit alongside gbk in the same list.
			Result = "gbk,gb2312,chinese,cn-gb,csgb2312,csgb231280,csiso58,gb231280,gb_2312-80,gb2312-80," + 
            "iso-ir-58,csISO58GB231280,CP936,936,MS936,windows-936";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Simplified (GBK/GB2312)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			// The class name is a fixed literal, so renaming the class means updating this string
			// by hand.
			Result = "TPlGBK";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			// Lets code that holds only a charset object reach the singleton type descriptor.
			return TPlGBK.MetaClass.Instance;
		}
		/// <summary>
		/// Serves as factory and type descriptor; its single Instance is the object the outer
		/// static constructor registers.
		/// </summary>
		public class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			public static readonly TPlGBK.MetaClass Instance;
			
			static MetaClass() 
			{
				// Runs once, the first time the nested type is used; the protected constructor
				// below stops outside code from making more instances.
				Instance = new TPlGBK.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlGBK);
			}
			
			public override System.Object @new() 
			{
				// Builds a fresh converter on each call; the first call also triggers TPlGBK's
				// static constructor and therefore the registration.
				return new TPlGBK();
			}
		}
	}
	
	/// <summary>
	/// Layers five subcharsets in a fixed order: ASCII, a GB 18030 table, the GBK table, GB 2312
	/// and a GB 18030 code component.
	/// </summary>
	public class TPlGB_18030 : SBChSConvBase.TPlMixedCharset
	{    
		static TPlGB_18030() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlGB_18030.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			// Index 4, TPlGB_18030Code, is last, so any entry added before it shifts its index in
			// both this array and the shift array.
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlGB_18030Data.MetaClass.Instance, TPlGBKData.MetaClass.Instance, TPlGB_2312.MetaClass.Instance, TPlGB_18030Code.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			// Five entries, matching both per-index arrays; a larger count would index past them.
			Result = 5;
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// Index 3 (GB 2312) gets 128, as it does in TPlGBK, and index 4 (TPlGB_18030Code) gets
			// 0 like the rest.
			int[] Temp0 = new int[] {0, 0, 0, 128, 0};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			// This class lists only one alias, so only the name gb18030 selects it.
			Result = "gb18030";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Simplified (GB-18030)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlGB_18030";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlGB_18030.MetaClass.Instance;
		}
		public class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			public static readonly TPlGB_18030.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlGB_18030.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlGB_18030);
			}
			
			public override System.Object @new() 
			{
				return new TPlGB_18030();
			}
		}
	}
	
	/// <summary>
	/// Pairs each subcharset with an escape designation and assigns it to a group; each group
	/// carries the locking-shift or single-shift bytes that switch to it.
	/// </summary>
	public class TPlISO_2022_CN : TPlCustomISO_2022Charset
	{    
		static TPlISO_2022_CN() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_CN.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			// Holds four subcharsets: ASCII at 0, GB 2312 at 1, and CNS 11643 planes 1 and 2 at 2
			// and 3. The same index picks the designation string and the group below.
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlGB_2312.MetaClass.Instance, TPlCNS_11643_1.MetaClass.Instance, TPlCNS_11643_2.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 4;
			return Result;
		}
		
		protected internal override byte[] GetCharsetDesignationString(int Index) 
		{
			// Indexed like GetCharsetClass. ASCII's entry is empty, and the others begin with the
			// ESC byte 0x1B, such as ESC $ ) A for GB 2312 at index 1.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)"", (TByteArrayConst)"\u001B$)A", (TByteArrayConst)"\u001B$)G", (TByteArrayConst)"\u001B$*H"};
			byte[] Result = (byte[])Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetGroup(int Index) 
		{
			// ASCII is group 0, GB 2312 and CNS plane 1 share group 1, and CNS plane 2 is group 2.
			// Every value must stay below GetGroupsCount's 3.
			int[] Temp0 = new int[] {0, 1, 1, 2};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetGroupsCount() 
		{
			int Result;
			Result = 3;
			return Result;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex) 
		{
			// Indexed by group, not subcharset: group 0 gets the single byte 0x0F and group 1 gets
			// 0x0E. Group 2's entry is empty, while its single-shift entry below is not.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)'\u000F', (TByteArrayConst)'\u000E', (TByteArrayConst)""};
			byte[] Result = (byte[])Temp0[GroupIndex];
			return Result;
		}
		
		protected internal override byte[] GetGroupSingleShiftString(int GroupIndex) 
		{
			// Only group 2 (CNS plane 2) has a single-shift string, ESC N.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)"", (TByteArrayConst)"", (TByteArrayConst)"\u001BN"};
			byte[] Result = (byte[])Temp0[GroupIndex];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			Result = "iso-2022-cn";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Simplified (ISO-2022-CN)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlISO_2022_CN";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlISO_2022_CN.MetaClass.Instance;
		}
		public class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			public static readonly TPlISO_2022_CN.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlISO_2022_CN.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlISO_2022_CN);
			}
			
			public override System.Object @new() 
			{
				return new TPlISO_2022_CN();
			}
		}
	}
	
	/// <summary>
	/// Keeps the ISO-2022-CN layout and adds CNS 11643 planes 3 to 7 as indexes 4 to 8, all in a
	/// fourth group.
	/// </summary>
	public class TPlISO_2022_CN_EXT : TPlCustomISO_2022Charset
	{    
		static TPlISO_2022_CN_EXT() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_CN_EXT.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			// Indexes 0 to 3 match TPlISO_2022_CN, so the first four entries of each per-index
			// array here mirror that class.
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlGB_2312.MetaClass.Instance, TPlCNS_11643_1.MetaClass.Instance, TPlCNS_11643_2.MetaClass.Instance, csCNS_11643_3.TPlCNS_11643_3.MetaClass.Instance, csCNS_11643_4.TPlCNS_11643_4.MetaClass.Instance, csCNS_11643_5.TPlCNS_11643_5.MetaClass.Instance, csCNS_11643_6.TPlCNS_11643_6.MetaClass.Instance, csCNS_11643_7.TPlCNS_11643_7.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 9;
			return Result;
		}
		
		protected internal override byte[] GetCharsetDesignationString(int Index) 
		{
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)"", (TByteArrayConst)"\u001B$)A", (TByteArrayConst)"\u001B$)G", (TByteArrayConst)"\u001B$*H", (TByteArrayConst)"\u001B$+I", (TByteArrayConst)"\u001B$+J", (TByteArrayConst)"\u001B$+K", (TByteArrayConst)"\u001B$+L", (TByteArrayConst)"\u001B$+M"};
			byte[] Result = (byte[])Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetGroup(int Index) 
		{
			// Group 3 holds five subcharsets (indexes 4 to 8), which is why GetGroupsCount returns
			// 4, covering groups 0 to 3.
			int[] Temp0 = new int[] {0, 1, 1, 2, 3, 3, 3, 3, 3};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetGroupsCount() 
		{
			int Result;
			Result = 4;
			return Result;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex) 
		{
			// Groups 2 and 3 both have empty locking-shift entries.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)'\u000F', (TByteArrayConst)'\u000E', (TByteArrayConst)"", (TByteArrayConst)""};
			byte[] Result = (byte[])Temp0[GroupIndex];
			return Result;
		}
		
		protected internal override byte[] GetGroupSingleShiftString(int GroupIndex) 
		{
			// Group 3 gets its own single shift, ESC O, distinct from group 2's ESC N.
			TByteArrayConst[] Temp0 = new TByteArrayConst[] {(TByteArrayConst)"", (TByteArrayConst)"", (TByteArrayConst)"\u001BN", (TByteArrayConst)"\u001BO"};
			byte[] Result = (byte[])Temp0[GroupIndex];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			Result = "iso-2022-cn-ext";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Simplified (ISO-2022-CN-EXT)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlISO_2022_CN_EXT";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlISO_2022_CN_EXT.MetaClass.Instance;
		}
		public class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			public static readonly TPlISO_2022_CN_EXT.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlISO_2022_CN_EXT.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlISO_2022_CN_EXT);
			}
			
			public override System.Object @new() 
			{
				return new TPlISO_2022_CN_EXT();
			}
		}
	}
	
	/// <summary>
	/// Combines the Big5 table with the HKSCS table; unlike the GB classes, its own list has no
	/// ASCII entry.
	/// </summary>
	public class TPlBigFiveHKSCS : SBChSConvBase.TPlMixedCharset
	{    
		static TPlBigFiveHKSCS() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlBigFiveHKSCS.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			// Index 0 is Big5 and index 1 is the HKSCS data.
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {TPlBigFive.MetaClass.Instance, csHKSCS.TPlHKSCSData.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 2;
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// Returns 0 for any index without a table, so out-of-range indexes return 0 here
			// instead of throwing as GetCharsetClass does.
			int Result;
			Result = 0;
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			// Three spellings of the same name, differing only in the separator.
			Result = "Big5-HKSCS,Big5HKSCS,Big5_HKSCS";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Traditional (Big5 HKSCS)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlBigFiveHKSCS";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlBigFiveHKSCS.MetaClass.Instance;
		}
		public class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			public static readonly TPlBigFiveHKSCS.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlBigFiveHKSCS.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlBigFiveHKSCS);
			}
			
			public override System.Object @new() 
			{
				return new TPlBigFiveHKSCS();
			}
		}
	}
	
	/// <summary>
	/// Puts the CP950 table first and Big5 second, the reverse of the Big5 HKSCS order above.
	/// </summary>
	public class TPlCP950 : SBChSConvBase.TPlMixedCharset
	{    
		static TPlCP950() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP950.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {TPlCP950Data.MetaClass.Instance, TPlBigFive.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 2;
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// The shift is 0 for both subcharsets and for any other index.
			int Result;
			Result = 0;
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			Result = "cp950,windows-950,950";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Traditional (Windows-950)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlCP950";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlCP950.MetaClass.Instance;
		}
		public class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			public static readonly TPlCP950.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlCP950.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlCP950);
			}
			
			public override System.Object @new() 
			{
				return new TPlCP950();
			}
		}
	}
	
	/// <summary>
	/// Built on the EUC base class from ASCII, CNS 11643 plane 1 and a general CNS 11643 table.
	/// </summary>
	public class TPlEUC_TW : TPlCustomEUCCharset
	{    	
		static TPlEUC_TW() 
		{
			SBChSConvBase.__Global.RegisterCharset(TPlEUC_TW.MetaClass.Instance);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index) 
		{
			// Index 2 is TPlCNS_11643 itself rather than a numbered plane class.
			TPlCharset.MetaClass[] Temp0 = new TPlCharset.MetaClass[] {SBChSConvBase.TPlASCII.MetaClass.Instance, TPlCNS_11643_1.MetaClass.Instance, TPlCNS_11643.MetaClass.Instance};
			TPlCharset.MetaClass Result = Temp0[Index];
			return Result;
		}
		
		protected internal override int GetCharsetsCount() 
		{
			int Result;
			Result = 3;
			return Result;
		}
		
		protected internal override int GetCharsetShift(int Index) 
		{
			// Only index 1 (CNS plane 1) has a nonzero shift, 128.
			int[] Temp0 = new int[] {0, 128, 0};
			int Result = Temp0[Index];
			return Result;
		}
		
		protected internal override string GetAliases() 
		{
			string Result;
			// Four spellings of the same name, including a csEUCTW form.
			Result = "euc-tw,euc_tw,euctw,csEUCTW";
			return Result;
		}
		
		public override string GetCategory() 
		{
			string Result;
			Result = "Chinese";
			return Result;
		}
		
		public override string GetDescription() 
		{
			string Result;
			Result = "Chinese Traditional (EUC-TW)";
			return Result;
		}
		
		public override string GetClassNameStr() 
		{
			string Result;
			Result = "TPlEUC_TW";
			return Result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass() 
		{
			return TPlEUC_TW.MetaClass.Instance;
		}
		public class MetaClass : TPlCustomEUCCharset.MetaClass
		{
			public static readonly TPlEUC_TW.MetaClass Instance;
			
			static MetaClass() 
			{
				Instance = new TPlEUC_TW.MetaClass();
			}
			
			protected MetaClass() 
			{
			}
			
			public override System.Type ActualType() 
			{
				return typeof(TPlEUC_TW);
			}
			
			public override System.Object @new() 
			{
				return new TPlEUC_TW();
			}
		}
	}
}
