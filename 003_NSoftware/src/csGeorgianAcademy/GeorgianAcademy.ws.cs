/*
 * Once-only registration of the Georgian Academy charset: Initialize passes TPlGeorgianAcademy's
 * metaclass to SBChSConvBase's RegisterCharset and sets bIsInit, while InternalFinalize removes
 * the same metaclass.
 */
#region Initialization class

namespace csGeorgianAcademy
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

	#region SGeorgianAcademy string declaration

	internal const string SGeorgianAcademy = "Georgian (Academy)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlGeorgianAcademy.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlGeorgianAcademy.MetaClass.Instance);
	}
}
}
#endregion
