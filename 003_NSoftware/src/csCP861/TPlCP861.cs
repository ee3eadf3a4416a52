/*
 * Presents code page 861 to SBChSConvBase by subclassing TPlASCII and overriding its alias,
 * category, description and class-name strings plus GetMetaClass. The nested MetaClass singleton
 * reports the concrete type, creates instances, and is what the static constructor and __Global
 * pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP861
{
	public class TPlCP861 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP861()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP861.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Six aliases in one comma-separated string, without spaces.
		result = "ibm861,cp-is,ibm-861,cp861,861,csIBM861";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		result = "Central European";
		return result;
		}

		public override string GetDescription()
		{
		string result;
		result = __Global.SCP861;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP861";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP861.TPlCP861.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP861.TPlCP861.MetaClass Instance = new csCP861.TPlCP861.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP861);
			return result;
			}

			public override object @new()
			{
			csCP861.TPlCP861 result;
			result = new TPlCP861();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP861 = "Icelandic (IBM-861)";

		public static void Initialize()
		{
			// bIsInit is set only after InternalInitialize returns, so a throw leaves it false and
			// a later call retries; InternalFinalize leaves it set.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}


		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(csCP861.TPlCP861.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP861.TPlCP861.MetaClass.Instance);
		}
	}
}
