/*
 * Enums for a Key Vault client: RSA encryption padding schemes, the cloud environment to target,
 * the key type, and signature algorithm names in the RS, PS and ES groups. Key type 0 is
 * vaultKeyUnknown, so an unset value reads as unknown.
 */
namespace SBKeyVault
{
    public enum TSBKeyVaultEncryptionAlgorithm : int
    {
        vaultRSA1_5 = 0,
        vaultRSA_OAEP = 1,
        vaultRSA_OAEP_256 = 2,
    }
    public enum TSBKeyVaultEnvironment : int
    {
        vaultCloud = 0,
        vaultChinaCloud = 1,
        vaultUSGoverment = 2,
        vaultGermanCloud = 3,
    }
    public enum TSBKeyVaultKeyType : int
    {
        vaultKeyUnknown = 0,
        vaultKeyRSA = 1,
        vaultKeyEC = 2,
    }
    public enum TSBKeyVaultSignatureAlgorithm : int
    {
        vaultRS256 = 0,
        vaultRS384 = 1,
        vaultRS512 = 2,
        vaultPS256 = 3,
        vaultPS384 = 4,
        vaultPS512 = 5,
        vaultES256 = 6,
        vaultES256K = 7,
        vaultES384 = 8,
        vaultES512 = 9,
    }
}
