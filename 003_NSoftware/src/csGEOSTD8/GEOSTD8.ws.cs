/*
 * Registers the GEOSTD8 charset's metaclass singleton with SBChSConvBase on the first Initialize
 * call; bIsInit turns later calls into no-ops, and InternalFinalize unregisters the same object.
 */
#region Initialization class

namespace csGEOSTD8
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

	#region SGEOSTD8 string declaration

	internal const string SGEOSTD8 = "Georgian (GEOSTD8)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlGEOSTD8.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlGEOSTD8.MetaClass.Instance);
	}
}
}
#endregion
