/*
 * Supplies the GBK data charset as a TPlTableCharset subclass; its nested metaclass is a single
 * shared object that answers with the concrete type and builds new instances.
 */
using System;
using SBChSConvBase;
using csGBK;

namespace csGBK
{
public class TPlGBKData : TPlTableCharset
{
	public override string GetClassNameStr()
	{
		string result = "TPlGBKData";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlGBKData.MetaClass.Instance;
	}

	public class MetaClass : TPlTableCharset.MetaClass
	{
		public static readonly TPlGBKData.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlGBKData.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlGBKData);
		}

		public override object @new()
		{
			return new TPlGBKData();
		}
	}
}
}
