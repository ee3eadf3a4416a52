/*
 * Offers the common name in two spellings, Common_Name and CommonName.
 */
namespace IRP.Common.Enumerator
{
    public enum CommonNameChoice
    {
        Common_Name,
        CommonName,
    }
}
