/*
 * Offers the CSR name item in two casings, Csr_Name and CSR_Name.
 */
namespace IRP.Common.Enumerator
{
    public enum CsrNameItemChoice
    {
        Csr_Name,
        CSR_Name,
    }
}
