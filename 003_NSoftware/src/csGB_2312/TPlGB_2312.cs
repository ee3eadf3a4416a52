/*
 * Defines the GB 2312 table charset and its metaclass, whose single Instance returns
 * typeof(TPlGB_2312) from ActualType and a fresh TPlGB_2312 from @new on each call.
 */
using System;
using SBChSConvBase;
using csGB_2312;

namespace csGB_2312
{
public class TPlGB_2312 : TPlTableCharset
{
	public override string GetClassNameStr()
	{
		string result = "TPlGB_2312";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlGB_2312.MetaClass.Instance;
	}

	public class MetaClass : TPlTableCharset.MetaClass
	{
		public static readonly TPlGB_2312.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlGB_2312.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlGB_2312);
		}

		public override object @new()
		{
			return new TPlGB_2312();
		}
	}
}
}
