using SBBaseClasses;
using SBCustomCertStorage;
using SBExtendedBaseClasses;
using SBHTTPClient;
using SBJSON;
using SBKeyVault;
using SBStringList;
using SBUtils;
using SBWinCertStorage;

namespace SBKeyVault
{
	/// <summary>
	///<p> Defines value used to identify the key vault environment.</p>
	///</summary>
	public enum TSBKeyVaultEnvironment
	{
		/// <summary>
		/// These values select the host template used to build the vault address, one of the
		/// CKeyVault...Domain constants.
		/// </summary>
		vaultCloud = 0,
		vaultChinaCloud = 1,
		vaultUSGoverment = 2,
		vaultGermanCloud = 3
	}
	/// <summary>
	///<p> Defines value used to identify the key type.</p>
	///</summary>
	public enum TSBKeyVaultKeyType
	{
		/// <summary>
		/// vaultKeyUnknown stands for a key type that is not supported, and KeyTypeToStr rejects
		/// it.
		/// </summary>
		vaultKeyUnknown = 0,
		vaultKeyRSA = 1,
		vaultKeyEC = 2
	}
	/// <summary>
	///<p> Defines value used to identify the signature algorithm.</p>
	///</summary>
	public enum TSBKeyVaultSignatureAlgorithm
	{
		/// <summary>
		/// The member order here does not match the switch order in SignatureAlgorithmToStr.
		/// Lookups go by member, so this difference has no effect.
		/// </summary>
		vaultRS256 = 0,
		vaultRS384 = 1,
		vaultRS512 = 2,
		vaultPS256 = 3,
		vaultPS384 = 4,
		vaultPS512 = 5,
		vaultES256 = 6,
		vaultES256K = 7,
		vaultES384 = 8,
		vaultES512 = 9
	}
	/// <summary>
	///<p> Defines value used to identify the encryption algorithm.</p>
	///</summary>
	public enum TSBKeyVaultEncryptionAlgorithm
	{
		vaultRSA1_5 = 0,
		vaultRSA_OAEP = 1,
		vaultRSA_OAEP_256 = 2
	}
	/// <summary>
	/// These four types are plain int holders. The operation and usage values themselves are the
	/// int bit constants in __Global.
	/// </summary>
	internal static class TSBKeyVaultOperation
	{
		public static int Value;
	}
	internal static class TSBKeyVaultOperations
	{
		public static int Value;
	}
	internal static class TSBKeyVaultUsageItem
	{
		public static int Value;
	}
	internal static class TSBKeyVaultUsage
	{
		public static int Value;
	}
}
