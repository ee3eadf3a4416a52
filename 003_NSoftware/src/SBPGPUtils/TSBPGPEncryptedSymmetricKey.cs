/*
 * Two-part byte containers for an encrypted symmetric key and for signature material.
 */
namespace SBPGPUtils
{
    public struct TSBPGPEncryptedSymmetricKey { public byte[] Value0, Value1; }
    public struct TSBPGPSignatureMaterial { public byte[] Value0, Value1; }
}
