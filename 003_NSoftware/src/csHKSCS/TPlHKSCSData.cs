/*
 * HKSCS data charset as a TPlTableCharset subclass that only names itself and returns its
 * metaclass, a singleton able to report the type and make new instances.
 */
using System;
using SBChSConvBase;
using csHKSCS;

namespace csHKSCS
{
public class TPlHKSCSData : TPlTableCharset
{
	public override string GetClassNameStr()
	{
		string result = "TPlHKSCSData";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlHKSCSData.MetaClass.Instance;
	}

	public class MetaClass : TPlTableCharset.MetaClass
	{
		public static readonly TPlHKSCSData.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlHKSCSData.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlHKSCSData);
		}

		public override object @new()
		{
			return new TPlHKSCSData();
		}
	}
}
}
