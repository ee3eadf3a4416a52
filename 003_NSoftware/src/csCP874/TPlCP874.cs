/*
 * Presents a Thai code page 874 charset to SBChSConvBase by subclassing TPlASCII and overriding
 * its alias, category, description and class-name strings plus GetMetaClass. The nested MetaClass
 * singleton reports the concrete type, creates instances, and is what the static constructor and
 * __Global pass to RegisterCharset and UnregisterCharset.
 */
using System;

namespace csCP874
{
	public class TPlCP874 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance is created, so building one through MetaClass.@new
		/// triggers this registration.
		/// </summary>
		static TPlCP874()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP874.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
		string result;
		// Six aliases in one comma-separated string, without spaces.
		result = "windows-874,cp874,dos-874,ibm874,tis-620,874";
		return result;
		}

		public override string GetCategory()
		{
		string result;
		// Category and description both come from __Global constants through a temporary, so
		// changing either text means editing those constants.
		string temp_0 = __Global.SCP874Category;
		result = temp_0;
		return result;
		}

		public override string GetDescription()
		{
		string result;
		string temp_1 = __Global.SCP874;
		result = temp_1;
		return result;
		}

		public override string GetClassNameStr()
		{
		string result;
		result = "TPlCP874";
		return result;
		}

		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
		SBChSConvBase.TPlCharset.MetaClass result;
		result = csCP874.TPlCP874.MetaClass.Instance;
		return result;
		}

		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			public static readonly csCP874.TPlCP874.MetaClass Instance = new csCP874.TPlCP874.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
			Type result;
			result = typeof(TPlCP874);
			return result;
			}

			public override object @new()
			{
			csCP874.TPlCP874 result;
			result = new TPlCP874();
			return result;
			}
		}

	}
	public static class __Global
	{
		internal const string SCP874Category = "South-West Asian";
		internal const string SCP874 = "Thai (ISO-8859-11/TIS-620/Windows-874)";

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
			SBChSConvBase.__Global.RegisterCharset(csCP874.TPlCP874.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(csCP874.TPlCP874.MetaClass.Instance);
		}
	}
}
