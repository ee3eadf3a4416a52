/*
 * Presents code page 856 to SBChSConvBase by subclassing TPlASCII and overriding its alias,
 * category, description and class-name strings plus GetMetaClass. The nested MetaClass singleton
 * reports the concrete type, creates instances, and is what the static constructor and __Global
 * pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP856
{
	public class TPlCP856 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP856()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP856.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Four aliases in one comma-separated string, without spaces.
		result = "ibm856,ibm-856,cp856,856";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		result = "Hebrew";
		return result;
		}

		public override string GetDescription()
		{
		string result;
		result = __Global.SCP856;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP856";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP856.TPlCP856.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP856.TPlCP856.MetaClass Instance = new csCP856.TPlCP856.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP856);
			return result;
			}

			public override object @new()
			{
			csCP856.TPlCP856 result;
			result = new TPlCP856();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP856 = "Hebrew (IBM-856)";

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
			SBChSConvBase.__Global.RegisterCharset(csCP856.TPlCP856.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP856.TPlCP856.MetaClass.Instance);
		}
	}
}
