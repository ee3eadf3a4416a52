/*
 * SRP prime length choices and the SRP context structure.
 */
namespace SBSRP
{
    using SBMath;

    public enum TSBSRPCredentialPrimeLen { srppl1024, srpp1536, srpp2048, srpp3072, srpp4096, srpp6144, srpp8192 }
    public enum TSSRPPrimeLen { sr1024, sr1536, sr2048, sr3072, sr4096, sr6144, sr8192 }

    /// <summary>
    /// A default struct has Initialized false and null fields.
    /// </summary>
    public struct TSRPContext { public byte[] Salt; public TLInt A, A_Small, B, B_Small, V, U, N, K, G, X, S; public bool Initialized; };
}
