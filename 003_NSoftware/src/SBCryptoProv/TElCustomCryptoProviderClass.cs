/*
 * Holds one static, assembly-wide slot for a TElCustomCryptoProvider metaclass reference.
 */
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
	using SBUtils;
	using SBStrUtils;
	using SBLists;
	using SBCryptBigNums;
	using SBConstants;
	
	/// <summary>
	/// Metaclass reference for TElCustomCryptoProvider.
	/// </summary>
	internal static class TElCustomCryptoProviderClass
	{
		public static TElCustomCryptoProvider.MetaClass MetaClassRef;
	}
}
