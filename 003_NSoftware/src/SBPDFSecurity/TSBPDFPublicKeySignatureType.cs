/*
 * Public-key PDF signature kinds, told apart by container type and SHA-1 hashing.
 */
namespace SBPDFSecurity
{
    public enum TSBPDFPublicKeySignatureType { pstX509RSASHA1, pstPKCS7SHA1 }
}
