/*
 * Lazily creates one TElBuiltInExtendedCryptoProvider for the whole process and hands it out to
 * callers.
 */
using System.Runtime.CompilerServices;

namespace SBCryptoProvBuiltInEx
{
	using SBCryptoProv;
	using SBUtils;
	using SBCryptoProvBuiltIn;
	
	
	public static class __Global
	{
		internal static TElCustomCryptoProvider G_BuiltInCryptoProvEx;
		
		
		/// <summary>
		/// Provides access to a global crypto provider instance (of <see cref="TElBuiltInExtendedCryptoProvider"/> type).
		/// </summary>
		public static TElCustomCryptoProvider BuiltInCryptoProviderEx()
		{
			// An unlocked check gives a fast path once the provider exists. The second check under
			// the global lock makes sure that threads racing on the first call create only one
			// instance.
			if (G_BuiltInCryptoProvEx == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_BuiltInCryptoProvEx == null)
					{
						G_BuiltInCryptoProvEx = new TElBuiltInExtendedCryptoProvider();
						// The new instance is registered with the shared global-object registry,
						// together with its numeric argument.
						SBUtils.__Global.RegisterGlobalObject(G_BuiltInCryptoProvEx, 110, null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElCustomCryptoProvider result = G_BuiltInCryptoProvEx;
			return result;
		}
	}
}
