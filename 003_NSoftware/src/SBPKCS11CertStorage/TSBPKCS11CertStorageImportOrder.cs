/*
 * Import order choices for PKCS#11 certificate storage and the kinds of storage context.
 */
namespace SBPKCS11CertStorage
{
    public enum TSBPKCS11CertStorageImportOrder { csioAuto, csioCertificateFirst, csioKeyFirst, csioPublicKeyFirst }
    public enum TSBPKCS11StgCtxType { sctCertificate, sctKey }
}
