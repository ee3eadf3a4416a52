/*
 * Declares ArchiveProfile with no members, so it carries no data.
 */
namespace IRP.Message.Response
{
    public class ArchiveProfile
    {
    }
}
