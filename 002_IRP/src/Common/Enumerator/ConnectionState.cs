/*
 * Lists five connection states; CLOSED comes first, so it is the default value.
 */
namespace IRP.Common.Enumerator
{
    public enum ConnectionState
    {
        CLOSED,
        CONNECTED,
        SECURED,
        AUTHENTICATED,
        STRONG_AUTHENTICATED,
    }
}
