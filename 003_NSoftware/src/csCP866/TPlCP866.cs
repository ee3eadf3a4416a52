/*
 * Presents code page 866 to SBChSConvBase by subclassing TPlASCII and overriding its alias,
 * category, description and class-name strings plus GetMetaClass. The nested MetaClass singleton
 * reports the concrete type, creates instances, and is what the static constructor and __Global
 * pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP866
{
	public class TPlCP866 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP866()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP866.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Five aliases in one comma-separated string, without spaces.
		result = "dos-866,ibm866,csIBM866,cp866,866";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		result = "Cyrillic";
		return result;
		}

		public override string GetDescription()
		{
		string result;
		result = __Global.SCP866;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP866";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP866.TPlCP866.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP866.TPlCP866.MetaClass Instance = new csCP866.TPlCP866.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP866);
			return result;
			}

			public override object @new()
			{
			csCP866.TPlCP866 result;
			result = new TPlCP866();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP866 = "Cyrillic/Russian (IBM-866)";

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
			SBChSConvBase.__Global.RegisterCharset(csCP866.TPlCP866.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP866.TPlCP866.MetaClass.Instance);
		}
	}
}
