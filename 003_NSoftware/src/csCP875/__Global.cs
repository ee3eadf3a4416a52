/*
 * Registers the CP875 charset's metaclass with SBChSConvBase once, through Initialize, and
 * InternalFinalize unregisters the same singleton.
 */
#region Initialization class

namespace csCP875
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

		/// <summary>
		/// Set only after InternalInitialize returns, so if registration throws, the flag stays
		/// false and a later Initialize tries again.
		/// </summary>
		internal static bool bIsInit = false;

		#region SCP875 string declaration

		internal const string SCP875 = "Greek (IBM-875)";

		#endregion

		internal static void InternalInitialize()
		{
            SBChSConvBase.__Global.RegisterCharset(TPlCP875.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlCP875.MetaClass.Instance);
		}
	}
}
#endregion
