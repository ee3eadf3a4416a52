/*
 * Offers the contact email in two spellings, Contact_Email and ContactEmail.
 */
namespace IRP.Common.Enumerator
{
    public enum ContactEmailChoice
    {
        Contact_Email,
        ContactEmail,
    }
}
