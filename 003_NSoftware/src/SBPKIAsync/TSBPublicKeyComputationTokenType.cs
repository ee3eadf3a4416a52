/*
 * Kinds of asynchronous public-key computations: signing, encryption and generation.
 */
namespace SBPKIAsync
{
    using SBPublicKeyCrypto;

    public enum TSBPublicKeyComputationTokenType { ttElgamalEncrypt, ttElgamalSign, ttDSASign, ttPrimeGeneration, ttDSAGeneration, ttRSAGeneration, ttElgamalGeneration }
}
