/*
 * Listing targets for OneDrive storage, starting at sdlwID 0.
 */
namespace SBOneDriveDataStorageV1
{
    public enum TSBOneDriveListWhere: int
    {
        sdlwID = 0,
        sdlwOwn = 1,
        sdlwShared = 2,
        sdlwRecent = 3,
        sdlwFriendly = 4,
    }
}
