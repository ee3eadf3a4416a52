/*
 * Re-exports the storage, access and provider enum members as constants on __Global, and holds the
 * English texts for this storage's error messages. Each constant equals the enum member of the
 * same name, so callers can write stSystem rather than TSBStorageType.stSystem, and a change to
 * the enum carries through here.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SBWinCertStorage;

using SBUtils;
using SBStringList;
using SBConstants;





namespace SBWinCertStorage
{
	public static partial class __Global
	{
		/// <summary>
		/// Storage kinds from TSBStorageType: system, registry, LDAP and memory.
		/// </summary>
		public const TSBStorageType stSystem = TSBStorageType.stSystem;
		public const TSBStorageType stRegistry = TSBStorageType.stRegistry;
		public const TSBStorageType stLDAP = TSBStorageType.stLDAP;
		public const TSBStorageType stMemory = TSBStorageType.stMemory;
		/// <summary>
		/// Access scopes from TSBStorageAccessType, covering the current user, the local machine,
		/// services, users and their group-policy or enterprise variants.
		/// </summary>
		public const TSBStorageAccessType atCurrentService = TSBStorageAccessType.atCurrentService;
		public const TSBStorageAccessType atCurrentUser = TSBStorageAccessType.atCurrentUser;
		public const TSBStorageAccessType atCurrentUserGroupPolicy = TSBStorageAccessType.atCurrentUserGroupPolicy;
		public const TSBStorageAccessType atLocalMachine = TSBStorageAccessType.atLocalMachine;
		public const TSBStorageAccessType atLocalMachineEnterprise = TSBStorageAccessType.atLocalMachineEnterprise;
		public const TSBStorageAccessType atLocalMachineGroupPolicy = TSBStorageAccessType.atLocalMachineGroupPolicy;
		public const TSBStorageAccessType atServices = TSBStorageAccessType.atServices;
		public const TSBStorageAccessType atUsers = TSBStorageAccessType.atUsers;
		/// <summary>
		/// Provider kinds from TSBStorageProviderType, starting with ptDefault and including the
		/// RSA, DSS, smart-card and GOST entries that follow.
		/// </summary>
		public const TSBStorageProviderType ptDefault = TSBStorageProviderType.ptDefault;
		public const TSBStorageProviderType ptBaseDSSDH = TSBStorageProviderType.ptBaseDSSDH;
		public const TSBStorageProviderType ptBaseDSS = TSBStorageProviderType.ptBaseDSS;
		public const TSBStorageProviderType ptBase = TSBStorageProviderType.ptBase;
		public const TSBStorageProviderType ptRSASchannel = TSBStorageProviderType.ptRSASchannel;
		public const TSBStorageProviderType ptRSASignature = TSBStorageProviderType.ptRSASignature;
		public const TSBStorageProviderType ptEnhancedDSSDH = TSBStorageProviderType.ptEnhancedDSSDH;
		public const TSBStorageProviderType ptEnhancedRSAAES = TSBStorageProviderType.ptEnhancedRSAAES;
		public const TSBStorageProviderType ptEnhanced = TSBStorageProviderType.ptEnhanced;
		public const TSBStorageProviderType ptBaseSmartCard = TSBStorageProviderType.ptBaseSmartCard;
		public const TSBStorageProviderType ptStrong = TSBStorageProviderType.ptStrong;
		public const TSBStorageProviderType ptCryptoProGOST94 = TSBStorageProviderType.ptCryptoProGOST94;
		public const TSBStorageProviderType ptCryptoProGOST2001 = TSBStorageProviderType.ptCryptoProGOST2001;
		/// <summary>
		/// Internal error texts, kept as plain English strings. All of them except
		/// SFailedToAddCertificate are used as they stand, with nothing to substitute.
		/// </summary>
		internal const string SCertificateAlreadyExists = @"Certificate already exists";
		internal const string SFailedToGetPrivateKey = @"Failed to retrieve certificate private key";
		internal const string SWin32Error = @"Win32 error";
		internal const string SInvalidPrivateKey = @"Invalid private key";
		/// <summary>
		/// Carries a C-style %d placeholder for the error code rather than a .NET {0} one. It needs
		/// a formatter that reads %d, because string.Format would leave the placeholder unchanged.
		/// </summary>
		internal const string SFailedToAddCertificate = @"Failed to add certificate to Windows storage due to error %d";
		internal const string SIndexOutOfBounds = @"Index out of bounds";
		internal const string SUnableToDeleteCertificate = @"Unable to delete certificate";
		internal const string SFailedToOpenStore = @"Failed to open storage";
		/// <summary>
		/// The text names the SystemStores property, so renaming that property should also update
		/// this message.
		/// </summary>
		internal const string SNoStoresSpecified = @"No system store names specified in SystemStores property";
		internal const string SUnsupportedAlgorithm = @"Unsupported algorithm";
		internal const string SMatchingPrivKeyNotFound = @"Matching private key not found";
		internal const string SComponentRequiresElevatedPermissions = @"The component requires elevated permissions";
	}
}
