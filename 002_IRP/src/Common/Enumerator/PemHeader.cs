/*
 * Keeps PEM header labels in Description attributes, and that text, not the member name, is the
 * label. GetDescription returns it, and GetValueFromDescription matches it back to a member.
 */
using System.ComponentModel;

namespace IRP.Common.Enumerator
{
    internal enum PemHeader
    {

        [Description("CERTIFICATE REQUEST")] CERTIFICATE_REQUEST,
        [Description("CERTIFICATE")] CERTIFICATE,
        [Description("PRIVATE KEY")] PRIVATE_KEY,
        [Description("RSA PRIVATE KEY")] RSA_PRIVATE_KEY,
        [Description("RSA PUBLIC KEY")] PSA_PUBLIC_KEY,
        [Description("EC PRIVATE KEY")] EC_PRIVATE_KEY
    }
}
