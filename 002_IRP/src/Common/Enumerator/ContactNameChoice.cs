/*
 * Offers the contact name in two spellings, Contact_Name and ContactName.
 */
namespace IRP.Common.Enumerator
{
    public enum ContactNameChoice
    {
        Contact_Name,
        ContactName,
    }
}
