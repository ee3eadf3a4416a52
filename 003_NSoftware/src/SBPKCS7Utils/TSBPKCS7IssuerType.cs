/*
 * Signer certificate identification: issuer and serial, or subject key identifier.
 */
namespace SBPKCS7Utils
{
    public enum TSBPKCS7IssuerType { itIssuerAndSerialNumber, itSubjectKeyIdentifier }
}
