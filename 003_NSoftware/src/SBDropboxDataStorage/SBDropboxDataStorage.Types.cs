/*
 * Enumerations for the Dropbox storage component: shared-folder actions, join and member policies,
 * link creation and link policies, access-failure reasons, object visibility and per-user actions.
 * Every enumeration here starts with an Unknown member at 0, so a default-initialized field of any
 * of these types holds that Unknown value.
 */
namespace SBDropboxDataStorage
{
    /// <summary>
    /// Values run contiguously from 0 to 10; a cast from int does no range check, so an integer
    /// such as 11 becomes an unnamed member without error.
    /// </summary>
    public enum TSBDropboxSharedFolderAction
    {
        sdaUnknown = 0,
        sdaChangeOptions = 1,
        sdaEditContents = 2,
        sdaInviteEditor = 3,
        sdaInviteViewer = 4,
        sdaInviteViewerNoComment = 5,
        sdaRelinquishMembership = 6,
        sdaUnmount = 7,
        sdaUnshare = 8,
        sdaLeaveACopy = 9,
        sdaCreateLink = 10,
    }

    public enum TSBDropboxSharedFolderJoinPolicy
    {
        djpUnknown = 0,
        djpFromTeamOnly = 1,
        djpFromAnyone = 2,
    }

    public enum TSBDropboxSharedFolderMemberPolicy
    {
        dmpUnknown = 0,
        dmpTeam = 1,
        dmpAnyone = 2,
    }

    public enum TSBDropboxSharedLinkCreatePolicy
    {
        dcpUnknown = 0,
        dcpDefaultPublic = 1,
        dcpDefaultTeampOnly = 2,
        dcpTeamOnly = 3,
    }

    public enum TSBDropboxSharedLinkPolicy
    {
        slpUnknown = 0,
        slpAnyone = 1,
        slpUsers = 2,
    }

    public enum TSBDropboxSharedObjectAccessFailureReason
    {
        afrUnknown = 0,
        afrLoginRequired = 1,
        afrEmailVerifyRequired = 2,
        afrPasswordRequired = 3,
        afrTeamOnly = 4,
        afrOwnerOnly = 5,
    }

    /// <summary>
    /// Beyond Unknown there are five named states, two of which combine restrictions (team plus
    /// password).
    /// </summary>
    public enum TSBDropboxSharedObjectVisibility
    {
        sovUnknown = 0,
        sovPublic = 1,
        sovTeamOnly = 2,
        sovPassword = 3,
        sovTeamAndPassword = 4,
        sovSharedFolderOnly = 5,
    }

    public enum TSBDropboxUserAction
    {
        uaUnknown = 0,
        uaLeaveACopy = 1,
        uaMakeEditor = 2,
        uaMakeOwner = 3,
        uaMakeViewer = 4,
        uaMakeViewerNoComment = 5,
        uaRemove = 6,
    }
}
