/*
 * Enumerates Win32 crypto context operations and context types. cctSymCrypt and cctPKICrypt are
 * aliases that share the values of cctSymCrypto and cctPKICrypto.
 */
namespace SBCryptoProvWin32
{
	public enum TSBWin32CryptoContextOperation
	{
		ccoUndefined,
		ccoEncrypt,
		ccoDecrypt,
		ccoSign,
		ccoVerify,
		ccoSignDetached,
		ccoVerifyDetached,
		ccoHash
	}

	public enum TSBWin32CryptoContextType
	{
		cctUndefined,
		cctSymCrypto,
		cctPKICrypto,
		cctHash,
		cctSymCrypt = cctSymCrypto,
		cctPKICrypt = cctPKICrypto
	}
}
