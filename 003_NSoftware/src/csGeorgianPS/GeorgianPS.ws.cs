/*
 * Adds the Georgian PS charset's metaclass to the SBChSConvBase registry the first time Initialize
 * runs; bIsInit blocks repeats, and InternalFinalize takes the same metaclass out again.
 */
#region Initialization class

namespace csGeorgianPS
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

	#region SGeorgianPS string declaration

	internal const string SGeorgianPS = "Georgian (PS)";

	#endregion

	internal static void InternalInitialize()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlGeorgianPS.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlGeorgianPS.MetaClass.Instance);
	}
}
}
#endregion
