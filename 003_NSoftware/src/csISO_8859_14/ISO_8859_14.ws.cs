/*
 * Once-only registration of the ISO-8859-14 charset: Initialize passes TPlISO_8859_14's metaclass
 * to SBChSConvBase and sets bIsInit, while InternalFinalize unregisters it.
 */
#region Initialization class

namespace csISO_8859_14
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

	#region SISO_8859_14 string declaration

	/// <summary>
	/// Same text that TPlISO_8859_14.GetDescription returns.
	/// </summary>
	internal const string SISO_8859_14 = "Celtic (ISO-8859-14)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_14.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_14.MetaClass.Instance);
	}
}
}
#endregion
