/*
 * Offers the entity capability content as either a Capability_Token or plain Data.
 */
namespace IRP.Common.Enumerator
{
    public enum EntityCapabilityChoice
    {
        Capability_Token,
        Data,
    }
}
