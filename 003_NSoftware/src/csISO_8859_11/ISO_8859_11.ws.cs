/*
 * Registers the ISO-8859-11 charset's metaclass with SBChSConvBase on the first Initialize call,
 * unregisters it in InternalFinalize, and holds category and description text.
 */
#region Initialization class

namespace csISO_8859_11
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

	#region SISO_8859_11 string declarations

	/// <summary>
	/// Same strings that TPlISO_8859_11 returns from GetCategory and GetDescription.
	/// </summary>
	internal const string SISO_8859_11Category = "South-West Asian";
	internal const string SISO_8859_11 = "Thai (ISO-8859-11/TIS-620)";

	#endregion

	internal static void InternalInitialize()
	{
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_11.MetaClass.Instance);
	}

	internal static void InternalFinalize()
	{
        SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_11.MetaClass.Instance);
	}
}
}
#endregion
