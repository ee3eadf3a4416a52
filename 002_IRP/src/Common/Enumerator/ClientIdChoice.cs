/*
 * Offers the client identifier in two spellings, Client_Id and ClientID.
 */
namespace IRP.Common.Enumerator
{
    public enum ClientIdChoice
    {
        Client_Id,
        ClientID,
    }
}
