/*
 * Presents code page 863 to SBChSConvBase by subclassing TPlASCII and overriding its alias,
 * category, description and class-name strings plus GetMetaClass. The nested MetaClass singleton
 * reports the concrete type, creates instances, and is what the static constructor and __Global
 * pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP863
{
	public class TPlCP863 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP863()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP863.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Five aliases in one comma-separated string, without spaces.
		result = "dos-863,ibm863,csIBM863,cp863,863";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		result = "United States";
		return result;
		}

		public override string GetDescription()
		{
		string result;
		result = __Global.SCP863;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP863";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP863.TPlCP863.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP863.TPlCP863.MetaClass Instance = new csCP863.TPlCP863.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP863);
			return result;
			}

			public override object @new()
			{
			csCP863.TPlCP863 result;
			result = new TPlCP863();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP863 = "DOS Canada F (IBM-863)";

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
			SBChSConvBase.__Global.RegisterCharset(csCP863.TPlCP863.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP863.TPlCP863.MetaClass.Instance);
		}
	}
}
