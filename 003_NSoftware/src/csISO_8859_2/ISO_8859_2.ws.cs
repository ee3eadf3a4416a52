/*
 * Registers the ISO-8859-2 charset's metaclass with SBChSConvBase the first time Initialize runs,
 * skipping repeats through bIsInit, and unregisters it in InternalFinalize.
 */
#region Initialization class

namespace csISO_8859_2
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

	#region SISO_8859_2 string declaration

	/// <summary>
	/// Matches the description string of TPlISO_8859_2.
	/// </summary>
	internal const string SISO_8859_2 = "Central European (ISO-8859-2)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_2.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_2.MetaClass.Instance);
	}
}
}
#endregion
