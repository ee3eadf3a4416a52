/*
 * Offers the contact phone in two spellings, Contact_Phone and ContactPhone.
 */
namespace IRP.Common.Enumerator
{
    public enum ContactPhoneChoice
    {
        Contact_Phone,
        ContactPhone,
    }
}
