/*
 * Lists three entity capability statuses; VALID comes first, so it is the default value.
 */
namespace IRP.Common.Enumerator
{
    public enum EntityCapStatus
    {
        VALID,
        INVALID,
        AVAILABLE
    }
}
