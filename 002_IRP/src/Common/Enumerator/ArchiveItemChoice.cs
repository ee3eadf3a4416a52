/*
 * Lists two archive items, each in two spellings: Pkcs12 or PKCS12, and Key_Archive or KeyArchive.
 */
namespace IRP.Common.Enumerator
{
    public enum ArchiveItemChoice
    {
        Pkcs12,
        Key_Archive,

        PKCS12,
        KeyArchive,
    }
}
