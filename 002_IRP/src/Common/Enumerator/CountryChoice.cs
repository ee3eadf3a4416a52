/*
 * Offers the country in two spellings, Country_Code and CountryCode.
 */
namespace IRP.Common.Enumerator
{
    public enum CountryChoice
    {
        Country_Code,
        CountryCode,
    }
}
