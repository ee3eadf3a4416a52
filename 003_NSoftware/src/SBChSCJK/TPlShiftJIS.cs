/*
 * Describes Shift-JIS to the mixed-charset base as three tables, TPlShiftJISData, TPlShiftJISCode
 * and ISO-8859-1, plus aliases that include cp932 and display names. The nested MetaClass
 * singleton builds instances through @new. The static constructor registers that singleton when
 * the charset type is first used.
 */
using System;
using SBChSConvBase;

namespace SBChSCJK
{
	public class TPlShiftJIS :TPlMixedCharset
	{
		static TPlShiftJIS()
		{
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlShiftJIS.MetaClass.Instance);
		}
		
		public class MetaClass : SBChSConvBase.TPlMixedCharset.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(SBChSCJK.TPlShiftJIS);
			}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlShiftJIS();
			}
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			// Index must be 0..2 to match GetCharsetsCount; other values throw
			// IndexOutOfRangeException.
			SBChSConvBase.TPlCharset.MetaClass[] a = new SBChSConvBase.TPlCharset.MetaClass[]{csShiftJIS.TPlShiftJISData.MetaClass.Instance, SBChSCJK.TPlShiftJISCode.MetaClass.Instance, SBChSConvBase.TPlISO_8859_1.MetaClass.Instance};
			SBChSConvBase.TPlCharset.MetaClass result = a[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result = 3;
			return result;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			// Every table uses shift 0, and Index is not checked, so even an out-of-range index
			// returns 0.
			int result = 0;
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result = "shift_jis,csShiftJIS,csWindows31J,ms_Kanji,shift-jis,x-ms-cp932,x-sjis,cp932,932";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Japanese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Japanese (Shift-JIS)";
			return result;
		}
		
		public override string GetClassNameStr()
		{
			string result = "TPlShiftJIS";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
