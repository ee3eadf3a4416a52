/*
 * Registers TPlISO_8859_13's metaclass with SBChSConvBase once through Initialize, using bIsInit
 * to skip repeats, and unregisters it from InternalFinalize.
 */
#region Initialization class

namespace csISO_8859_13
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

	#region SISO_8859_13 string declaration

	/// <summary>
	/// Identical to the text TPlISO_8859_13.GetDescription returns.
	/// </summary>
	internal const string SISO_8859_13 = "Baltic (ISO-8859-13)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_13.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_13.MetaClass.Instance);
	}
}
}
#endregion
