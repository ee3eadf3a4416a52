/*
 * Lists entity capability features; UNKNOWN holds 0, so an unset value reads as UNKNOWN.
 */
namespace IRP.Common.Enumerator
{
    public enum EntityCapabilities
    {
        UNKNOWN,
        SECUREEMAIL,
        ESCROW,
        PUBLISHERMDM,
        HARDWARETOKEN,
        SECUREFILE,
        RETROCRYPT,
        SECUREAUTHENTICATION,
        DEVICE
    }
}
