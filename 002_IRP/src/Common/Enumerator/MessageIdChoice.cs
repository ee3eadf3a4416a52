/*
 * Offers the message identifier in two casings, Message_Id and Message_ID.
 */
namespace IRP.Common.Enumerator
{
    public enum MessageIdChoice
    {
        Message_Id,
        Message_ID,
    }
}
