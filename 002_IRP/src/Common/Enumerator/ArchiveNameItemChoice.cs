/*
 * Lists archive name items, with the PKCS12 name in two spellings.
 */
namespace IRP.Common.Enumerator
{
    public enum ArchiveNameItemChoice
    {
        Pkcs12_Name,
        Archive_Name,

        PKCS12_Name,
    }
}
