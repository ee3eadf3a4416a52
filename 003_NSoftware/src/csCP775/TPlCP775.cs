/*
 * Presents code page 775 to SBChSConvBase by subclassing TPlASCII and overriding its alias,
 * category, description and class-name strings plus GetMetaClass. The nested MetaClass singleton
 * reports the concrete type, creates instances, and is what the static constructor and __Global
 * pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP775
{
	public class TPlCP775 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP775()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP775.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Five aliases in one comma-separated string, without spaces.
		result = "ibm775,ibm-775,cp775,csPC775Baltic,775";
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
		result = __Global.SCP775;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP775";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP775.TPlCP775.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP775.TPlCP775.MetaClass Instance = new csCP775.TPlCP775.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP775);
			return result;
			}

			public override object @new()
			{
			csCP775.TPlCP775 result;
			result = new TPlCP775();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP775 = "Baltic (IBM-775)";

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
			SBChSConvBase.__Global.RegisterCharset(csCP775.TPlCP775.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP775.TPlCP775.MetaClass.Instance);
		}
	}
}
