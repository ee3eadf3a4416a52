/*
 * PGP TLS key lookup and validation callbacks, answered through ref parameters.
 */
namespace SBPGPTLS
{
    using SBPGPKeys;
    using SBPGPStreams;

    public delegate void TElPGPSSLKeyFindEvent(object Sender, byte[] KeyFP, ref TElPGPPublicKey Key);
    public delegate void TElPGPSSLKeyValidateEvent(object Sender, TElPGPPublicKey Key, ref TSBPGPSignatureValidity Validity);
}
