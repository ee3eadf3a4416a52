using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models
{
    /// <summary>
    /// The Description is the label of the PEM BEGIN and END lines.
    /// </summary>
    public enum PemHeader
    {
        [Description("CERTIFICATE")] Certificate,
        [Description("CERTIFICATE REQUEST")] CertificateRequest
    }
}
