/*
 * Offers a transport protocol choice of TCP, which holds 0 and is the default, or UDP.
 */
namespace IRP.Common.Enumerator
{
    public enum Protocol
    {
        TCP,
        UDP
    }
}
