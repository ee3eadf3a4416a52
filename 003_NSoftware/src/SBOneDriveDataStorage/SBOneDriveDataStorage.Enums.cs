/*
 * Enums for OneDrive storage: drive type, which drives to use, and quota state, each with 0 as its
 * unknown or none value.
 */
namespace SBOneDriveDataStorage
{
    public enum TSBOneDriveDriveType: int
    {
        odtUnknown = 0,
        odtPersonal = 1,
        odtBusiness = 2,
        odtDocumentLibrary = 3,
    }
    public enum TSBOneDriveDrivesUsage: int
    {
        oduNone = 0,
        oduDefault = 1,
        oduAll = 2,
    }
    public enum TSBOneDriveQuotaState: int
    {
        odqUnknown = 0,
        odqNormal = 1,
        odqNearing = 2,
        odqCritical = 3,
        odqExceeded = 4,
    }
}
