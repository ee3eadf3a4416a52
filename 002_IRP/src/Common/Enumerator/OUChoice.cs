/*
 * Offers the organization unit in two spellings, Organization_Unit and OrganizationUnit.
 */
namespace IRP.Common.Enumerator
{
    public enum OUChoice
    {
        Organization_Unit,
        OrganizationUnit,
    }
}
