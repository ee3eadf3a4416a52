/*
 * Registers the TPlCP037 charset's MetaClass with the SBChSConvBase registry on the first
 * Initialize call, and unregisters it in InternalFinalize.
 */
using System;
using SBChSConvBase;

//** CP037 **/

namespace csCP037
{
	public static class __Global
	{
		internal const String SCP037 = "IBM US/Canada (IBM-037)";

		public static void Initialize()
		{
			// Once bIsInit is set, repeat calls do nothing.
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}
		
		internal static bool bIsInit = false;
		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlCP037.MetaClass.Instance);
		}
		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP037.MetaClass.Instance);
		}
	}
}
