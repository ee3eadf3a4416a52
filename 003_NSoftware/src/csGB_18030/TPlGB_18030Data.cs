/*
 * Declares the GB 18030 data charset over TPlTableCharset, overriding only the class-name string
 * and the metaclass lookup.
 */
using System;
using SBChSConvBase;
using csGB_18030;

namespace csGB_18030
{
public class TPlGB_18030Data : TPlTableCharset
{
	public override string GetClassNameStr()
	{
		string result = "TPlGB_18030Data";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlGB_18030Data.MetaClass.Instance;
	}

	public class MetaClass : TPlTableCharset.MetaClass
	{
		/// <summary>
		/// Created once by the static constructor; the protected constructor keeps unrelated
		/// classes from making more of them.
		/// </summary>
		public static readonly TPlGB_18030Data.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlGB_18030Data.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlGB_18030Data);
		}

		public override object @new()
		{
			return new TPlGB_18030Data();
		}
	}
}
}
