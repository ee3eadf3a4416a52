/*
 * Enumerations for Google Drive storage: comment status, where metadata is kept, permission scope,
 * property visibility, reply actions, root selection and user roles.
 */
namespace SBGoogleDriveDataStorage
{
    public enum TSBGoogleDriveCommentStatus
    {
        gdcsOpen = 0,
        gdcsResolved = 1,
    }

    public enum TSBGoogleDriveMetadataLocation
    {
        gdmlColocatedObjects = 0,
        gdmlMetadataSubdir = 1,
        gdmlMetadataDir = 2,
    }

    public enum TSBGoogleDrivePermissionScope
    {
        gdpsUser = 0,
        gdpsGroup = 1,
        gdpsDomain = 2,
        gdpsAnyone = 3,
    }

    public enum TSBGoogleDrivePropertyVisibility
    {
        gdpvPrivate = 0,
        gdpvPublic = 1,
    }

    public enum TSBGoogleDriveReplyAction
    {
        gdraNoAction = 0,
        gdraResolve = 1,
        gdraReopen = 2,
    }

    public enum TSBGoogleDriveRoot
    {
        gdrDrive = 0,
        gdrAppFolder = 1,
    }

    /// <summary>
    /// gdurReader is 0, so a default-initialized role is reader.
    /// </summary>
    public enum TSBGoogleDriveUserRole
    {
        gdurReader = 0,
        gdurWriter = 1,
        gdurOwner = 2,
        gdurOrganizer = 3,
        gdurCommenter = 4
    }
}
