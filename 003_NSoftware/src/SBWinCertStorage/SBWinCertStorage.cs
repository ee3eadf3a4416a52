/*
 * Enums selecting a Windows certificate store location, provider type and storage kind; each
 * defaults to its first member.
 */
namespace SBWinCertStorage
{
  public enum TSBStorageAccessType : int
  {
    atCurrentService,
    atCurrentUser,
    atCurrentUserGroupPolicy,
    atLocalMachine,
    atLocalMachineEnterprise,
    atLocalMachineGroupPolicy,
    atServices,
    atUsers
  }

  /// <summary>
  /// Members run from ptDefault = 0 to ptCryptoProGOST2001 = 12 by position, so inserting a member
  /// shifts every later value.
  /// </summary>
  public enum TSBStorageProviderType : int
  {
    ptDefault,
    ptBaseDSSDH,
    ptBaseDSS,
    ptBase,
    ptRSASchannel,
    ptRSASignature,
    ptEnhancedDSSDH,
    ptEnhancedRSAAES,
    ptEnhanced,
    ptBaseSmartCard,
    ptStrong,
    ptCryptoProGOST94,
    ptCryptoProGOST2001
  }

  public enum TSBStorageType : int
  {
    stSystem,
    stRegistry,
    stLDAP,
    stMemory
  }
}
