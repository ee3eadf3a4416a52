/*
 * Options and callbacks for public-key crypto: key formats, encoding, operation and verification
 * results, remote signature types, and events for async completion and raw key validation.
 */
namespace SBPublicKeyCrypto
{
    using SBCustomCertStorage;

    public delegate void TSBAsyncOperationFinishedEvent(object Sender, bool Success);
    public enum TSBDHKeyFormat { dhRaw, dhX509 }
    public enum TSBDHPublicKeyCryptoType { dhpktPKCS1, dhpktRaw }
    public enum TSBDSAKeyFormat { dsaFIPS, dsaX509 }
    public enum TSBKeyStoreFormat { ksfRaw, ksfPKCS8 }
    public enum TSBPublicKeyCryptoEncoding { pkeBinary, pkeBase64 }
    /// <summary>
    /// The kpo names equal the pko members with the same suffix, values 0 to 5; pkoDecryptKey (6)
    /// has no kpo alias.
    /// </summary>
    public enum TSBPublicKeyOperation { pkoEncrypt, pkoDecrypt, pkoSign, pkoSignDetached, pkoVerify, pkoVerifyDetached, pkoDecryptKey,
        kpoEncrypt = pkoEncrypt, kpoDecrypt = pkoDecrypt, kpoSign = pkoSign, kpoSignDetached = pkoSignDetached, kpoVerify = pkoVerify, kpoVerifyDetached = pkoVerifyDetached }
    public enum TSBPublicKeyVerificationResult { pkvrSuccess, pkvrInvalidSignature, pkvrKeyNotFound, pkvrFailure }
    public enum TSBRSAKeyFormat { rsaPKCS1, rsaOAEP, rsaPSS, rsaX509 }
    public enum TSBRSAPublicKeyCryptoType { rsapktPKCS1, rsapktOAEP, rsapktPSS, rsapktSSL3 }
    /// <summary>
    /// The handler sets Validate through ref to report its decision on the key.
    /// </summary>
    public delegate void TSBRawPublicKeyValidateEvent(object Sender, TElPublicKeyMaterial PublicKey, ref bool Validate);
    public enum TSBRemoteSignatureType { rstPKCS1, rstCMS, smtExternalHash }
}
