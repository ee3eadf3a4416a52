namespace Secure.Auth.Suite.Mac.Models
{
    /// <summary>
    /// Status of a capability licence, parsed by name from the licence token.
    /// </summary>
    public enum LicenseStatus
    {
        VALID,
        INVALID,
        AVAILABLE,
        EXPIRED
    }
}
