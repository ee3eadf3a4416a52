using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models.Data
{
    /// <summary>
    /// Stored as its integer (devices.product_id). The numbers are those of the IRP certificate
    /// type each product's certificate profile carries, so a profile's CertificateType compares
    /// with a product by number.
    /// </summary>
    public enum Product
    {
        UNKNOWN = 0,
        PASSWORDLESS_WORKSTATION_LOGON = 1,
        SMARTCARD_LOGON = 6,
        STRONG_DEVICE_AUTHENTICATION = 9,
        // The device-authentication profile serves the strong device product.
        STRONG_DEVICE_MONITORING = STRONG_DEVICE_AUTHENTICATION
    }

    public enum DeviceStatus
    {
        NONE = 0,
        INACTIVE = 1,
        PENDING = 2,
        APPROVED = 3,
        ACTIVE = 4,
        EXPIRING = 5,
        EXPIRED = 6,
        BLOCKED = 7,
        REJECTED = 8,
        UNAVAILABLE = 9
    }

    /// <summary>
    /// CertViewStatus is cast from this enum, so both keep the same numbers.
    /// </summary>
    public enum CertificateStatus
    {
        VALID = 0,
        EXPIRING = 1,
        INVALID = 2,
        EXPIRED = 3,
        REVOKED = 4
    }

    public enum CertViewStatus
    {
        [Description("Valid")] VALID = CertificateStatus.VALID,
        [Description("Expiring")] EXPIRING = CertificateStatus.EXPIRING,
        [Description("Invalid")] INVALID = CertificateStatus.INVALID,
        [Description("Expired")] EXPIRED = CertificateStatus.EXPIRED,
        [Description("Revoked")] REVOKED = CertificateStatus.REVOKED
    }

    /// <summary>
    /// Kind of a trusted authority certificate: the root ends the issuer walk.
    /// </summary>
    public enum CertType
    {
        kUnknown = 0,
        kCARoot = 1,
        kCAIntermediate = 2
    }

    public enum AccountStatus
    {
        INACTIVE = 0,
        ACTIVE = 1
    }

    public enum AuthType
    {
        PASSWORD = 0,
        CERTIFICATE = 1,
        OIDC = 2
    }
}
