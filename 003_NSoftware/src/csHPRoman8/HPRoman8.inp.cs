/*
 * Registers TPlHPRoman8's metaclass with SBChSConvBase on the first Initialize call and
 * unregisters it in InternalFinalize, with bIsInit keeping repeated Initialize calls from
 * registering again.
 */
#region Initialization class

namespace csHPRoman8
{
public static class __Global 
{
	public static void Initialize()
	{
		if (!bIsInit)
		{
			InternalInitialize();
			bIsInit = true;
		}
	}

	internal static bool bIsInit = false;

	#region SHPRoman8 string declaration

	internal const string SHPRoman8 = "HP Roman-8";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlHPRoman8.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlHPRoman8.MetaClass.Instance);
	}
}
}
#endregion
