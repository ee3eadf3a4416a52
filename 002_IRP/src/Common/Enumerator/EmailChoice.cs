/*
 * Offers the email in two spellings, Email_Address and EmailAddress.
 */
namespace IRP.Common.Enumerator
{
    public enum EmailChoice
    {
        Email_Address,
        EmailAddress
    }
}
