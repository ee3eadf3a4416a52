/*
 * Describes ISO-2022-JP to the shared ISO-2022 base as four tables, each in its own group and
 * selected by an escape sequence, plus aliases and display names. The nested MetaClass singleton
 * builds instances through @new. The static constructor registers that singleton when the charset
 * type is first used.
 */
using System;
using SBConstants;
using csJIS_0201;

namespace SBChSCJK
{
	public class TPlISO_2022_JP :TPlCustomISO_2022Charset
	{
		static TPlISO_2022_JP()
		{
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_JP.MetaClass.Instance);
		}
		
		public class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			public static readonly MetaClass Instance;
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(SBChSCJK.TPlISO_2022_JP);
			}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlISO_2022_JP();
			}
		}
		protected internal override SBChSConvBase.TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			// JIS 0208 appears twice so that both of its designating escapes, ESC $ B and ESC $ @,
			// lead to it; indexes 2 and 3 use the same table.
			SBChSConvBase.TPlCharset.MetaClass[] a = new SBChSConvBase.TPlCharset.MetaClass[]{SBChSConvBase.TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance};
			SBChSConvBase.TPlCharset.MetaClass result = a[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result = 4;
			return result;
		}
		
		protected internal override int GetCharsetGroup(int Index)
		{
			// Identity mapping: charset i sits in group i, so with four groups charset 2 is
			// selected by the escape at index 2, ESC $ B.
			int result = Index;
			return result;
		}
		
		protected internal override int GetGroupsCount()
		{
			int result = 4;
			return result;
		}
		
		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			// Escapes in group order are ESC ( B for ASCII, ESC ( J for JIS 0201, and ESC $ B and
			// ESC $ @ for JIS 0208. A GroupIndex outside 0..3 throws IndexOutOfRangeException.
			SBConstants.TByteArrayConst[] a = new SBConstants.TByteArrayConst[]{(SBConstants.TByteArrayConst)"\u001B(B", (SBConstants.TByteArrayConst)"\u001B(J", (SBConstants.TByteArrayConst)"\u001B$B", (SBConstants.TByteArrayConst)"\u001B$@"};
			byte[] result = (byte[])a[GroupIndex];
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result = "iso-2022-jp,csISO2022JP,_iso-2022-jp$SIO,_iso-2022-jp$ESC,50221,50222,50220";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Japanese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Japanese (ISO-2022-JP)";
			return result;
		}
		
		public override string GetClassNameStr()
		{
			string result = "TPlISO_2022_JP";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
