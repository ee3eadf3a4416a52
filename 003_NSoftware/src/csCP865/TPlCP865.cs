/*
 * Presents code page 865 to SBChSConvBase by subclassing TPlASCII and overriding its alias,
 * category, description and class-name strings plus GetMetaClass. The nested MetaClass singleton
 * reports the concrete type, creates instances, and is what the static constructor and __Global
 * pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP865
{
	public class TPlCP865 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP865()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP865.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Five aliases in one comma-separated string, without spaces.
		result = "dos-865,ibm865,csIBM865,cp865,865";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		// Category and description both come from __Global constants through a temporary, so
		// changing either text means editing those constants.
		string temp_0 = __Global.SCP865Category;
		result = temp_0;
		return result;
		}

		public override string GetDescription()
		{
		string result;
		string temp_1 = __Global.SCP865;
		result = temp_1;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP865";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP865.TPlCP865.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP865.TPlCP865.MetaClass Instance = new csCP865.TPlCP865.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP865);
			return result;
			}

			public override object @new()
			{
			csCP865.TPlCP865 result;
			result = new TPlCP865();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP865Category = "North European";
		internal const string SCP865 = "DOS Nordic (IBM-865)";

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
			SBChSConvBase.__Global.RegisterCharset(csCP865.TPlCP865.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP865.TPlCP865.MetaClass.Instance);
		}
	}
}
