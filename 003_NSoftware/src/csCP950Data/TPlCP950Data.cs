/*
 * A table-driven charset type that adds only its class name and a metaclass singleton, through
 * which code holding the metaclass can get the Type or create new instances.
 */
using System;
using SBChSConvBase;
using csCP950Data;

namespace csCP950Data
{
public class TPlCP950Data : TPlTableCharset
{
	public override string GetClassNameStr()
	{
		string result = "TPlCP950Data";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlCP950Data.MetaClass.Instance;
	}

	public class MetaClass : TPlTableCharset.MetaClass
	{
		public static readonly TPlCP950Data.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlCP950Data.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlCP950Data);
		}

		public override object @new()
		{
			return new TPlCP950Data();
		}
	}
}
}
