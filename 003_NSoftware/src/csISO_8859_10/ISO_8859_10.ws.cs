/*
 * Registers the ISO-8859-10 charset's metaclass with SBChSConvBase through a once-only Initialize
 * guarded by bIsInit, and unregisters it in InternalFinalize.
 */
#region Initialization class

namespace csISO_8859_10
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

	#region SISO_8859_10 string declaration

	/// <summary>
	/// Matches the text TPlISO_8859_10.GetDescription returns.
	/// </summary>
	internal const string SISO_8859_10 = "Nordic (ISO-8859-10)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_10.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_10.MetaClass.Instance);
	}
}
}
#endregion
