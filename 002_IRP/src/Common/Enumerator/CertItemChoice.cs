/*
 * Offers two certificate item choices, a Certificate or a PKCS7.
 */
namespace IRP.Common.Enumerator
{
    public enum CertItemChoice
    {
        Certificate,
        PKCS7,
    }
}
