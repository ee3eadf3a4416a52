/*
 * Lists the same failure kinds as ResponseStatus, but without XmlEnum, so XmlSerializer writes the
 * member names.
 */
namespace IRP.Common.Enumerator
{
    public enum MessageStatus
    {
        Success,
        Fatal_Failure,
        Service_Failure,
        Request_Failure,
        Access_Failure,
        Application_Failure,
        Internal_Failure,
        Recoverable_Failure
    }
}
