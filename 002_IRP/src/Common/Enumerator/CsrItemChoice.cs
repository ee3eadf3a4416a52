/*
 * Offers the CSR item in two casings, Csr and CSR.
 */
namespace IRP.Common.Enumerator
{
    public enum CsrItemChoice
    {
        Csr,
        CSR,
    }
}
