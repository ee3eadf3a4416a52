/*
 * Registers TPlISO_8859_16's metaclass with SBChSConvBase through a once-only Initialize guarded
 * by bIsInit, and InternalFinalize unregisters the same singleton.
 */
#region Initialization class

namespace csISO_8859_16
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

	#region SISO_8859_16 string declaration

	/// <summary>
	/// Same text that TPlISO_8859_16.GetDescription returns.
	/// </summary>
	internal const string SISO_8859_16 = "Romanian (ISO-8859-16)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_16.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_16.MetaClass.Instance);
	}
}
}
#endregion
