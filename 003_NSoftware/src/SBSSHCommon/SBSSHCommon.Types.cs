/*
 * Shared SSH types: the contract for holding auth handlers, parameter records for each key
 * exchange and for RSA, and the auth order setting. Curve-based records keep values as byte
 * arrays, while the DH and RSA records use TLInt.
 */
namespace SBSSHCommon
{
    using SBMath;

    /// <summary>
    /// Handlers are added, removed and fetched by index through this contract.
    /// </summary>
    public interface IElSSHAuthHandlerContainer
    {
        TElSSHClass GetControl();
        void AddAuthHandler(TElSSHAuthHandler Handler);
        void RemoveAuthHandler(TElSSHAuthHandler Handler);
        TElSSHAuthHandler GetAuthHandler(int index);
    }

    public struct TC25519Params { public byte[] PrivateKey, PublicKey, K; };
    public struct TC448Params { public byte[] PrivateKey, PublicKey, K; };
    public struct TDHParams { public TLInt P, G, Q, X, E, K; };
    public struct TECDHParams { public int CurveID; public byte[] D, QX, QY, Q, K; };
    public struct THandshakeParams { public byte[] ClientVersionString, ServerVersionString, ClientKexInit, ServerKexInit, PubHostKey, Min, Max, N, P, G, E, F; };
    public struct TRSAParams { public TLInt Modulus, PublicExponent, PrivateExponent; };
    public enum TSBSSHAuthOrder { aoDefault, aoKbdIntLast, aoCustom }
}
