/*
 * Internal message constant for a failure to read a license key.
 */
namespace SBLicenseManager
{
    public static class __Global
    {
        internal const string SFailedToReadLicenseKey = "Failed to read license key";
    }
}
