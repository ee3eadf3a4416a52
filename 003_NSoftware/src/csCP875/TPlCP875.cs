/*
 * Presents code page 875 to SBChSConvBase by subclassing TPlTableCharset and overriding its alias,
 * category, description and class-name strings, all literals, plus GetMetaClass. The nested
 * MetaClass singleton reports the concrete type and creates instances; the static constructor
 * passes it to RegisterCharset.
 */
using System;

namespace csCP875
{
	public class TPlCP875 : SBChSConvBase.TPlTableCharset
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP875()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP875.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Four aliases in one comma-separated string, without spaces.
		result = "ibm875,ibm-875,cp875,875";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		result = "South European";
		return result;
		}

		public override string GetDescription()
		{
		string result;
		result = "Greek (IBM-875)";
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP875";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP875.TPlCP875.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			public static readonly csCP875.TPlCP875.MetaClass Instance = new csCP875.TPlCP875.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP875);
			return result;
			}

			public override object @new()
			{
			csCP875.TPlCP875 result;
			result = new TPlCP875();
			return result;
			}
		}

	}
}
