/*
 * Registers the ISO-8859-15 charset's metaclass with SBChSConvBase on the first Initialize call
 * and unregisters it in InternalFinalize; bIsInit makes further Initialize calls do nothing.
 */
#region Initialization class

namespace csISO_8859_15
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

	#region SISO_8859_15 string declaration

	/// <summary>
	/// Same text that TPlISO_8859_15.GetDescription returns.
	/// </summary>
	internal const string SISO_8859_15 = "Western European (ISO-8859-15)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_15.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_15.MetaClass.Instance);
	}
}
}
#endregion
