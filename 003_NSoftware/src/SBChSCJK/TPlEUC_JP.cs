/*
 * Describes EUC-JP to the shared EUC base as four index-aligned tables (ASCII, two-byte JIS 0208,
 * JIS 0201 and JIS 0212), each with a shift value, plus its aliases and display names. The nested
 * MetaClass singleton builds instances through @new. The static constructor registers that
 * singleton the first time the charset type itself is used.
 */
using System;
using SBConstants;
using csJIS_0201;

namespace SBChSCJK
{
	public class TPlEUC_JP :TPlCustomEUCCharset
	{
		/// <summary>
		/// Reading MetaClass.Instance here runs the nested class's static constructor first, so the
		/// value passed to RegisterCharset is never null.
		/// </summary>
		static TPlEUC_JP()
		{
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlEUC_JP.MetaClass.Instance);
		}
		
		public class MetaClass : TPlCustomEUCCharset.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(SBChSCJK.TPlEUC_JP);
			}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlEUC_JP();
			}
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			// ASCII comes first, as in the other EUC charsets, so bytes 0xA1-0xDF are not taken as
			// JIS 0201 katakana ahead of the two-byte JIS 0208 table at index 1.
			SBChSConvBase.TPlCharset.MetaClass[] a = new SBChSConvBase.TPlCharset.MetaClass[]{SBChSConvBase.TPlASCII.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance};
			// Index must lie in 0..3 to match GetCharsetsCount; any other value throws
			// IndexOutOfRangeException.
			SBChSConvBase.TPlCharset.MetaClass result = a[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result = 4;
			return result;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			// Aligned by index with GetCharsetClass: the JIS 0208 and JIS 0212 tables get 128, and
			// ASCII and JIS 0201 get 0.
			int[] a = new int[]{0, 128, 0, 128};
			int result = a[Index];
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result = "euc-jp,csEUCPkdFmtJapanese,Extended_UNIX_Code_Packed_Format_for_Japanese,x-euc,x-euc-jp,51932";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Japanese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Japanese (EUC)";
			return result;
		}
		
		public override string GetClassNameStr()
		{
			string result = "TPlEUC_JP";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
