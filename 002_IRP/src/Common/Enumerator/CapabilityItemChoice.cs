/*
 * Offers two capability item choices, Capability and UserCapability.
 */
namespace IRP.Common.Enumerator
{
    public enum CapabilityItemChoice
    {
        Capability,
        UserCapability,
    }
}
