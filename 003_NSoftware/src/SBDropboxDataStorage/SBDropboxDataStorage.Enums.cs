/*
 * Declares the enums used by the Dropbox data storage for accounts, sharing, groups, documents,
 * search, images and metadata placement, and contains no logic.
 */
using SBCustomFSAdapter;
using SBMemoryStream;

namespace SBDropboxDataStorage
{
	/// <summary>
	/// Most of these enums list an Unknown member first, so that member is what default(T) or an
	/// unset field yields. TSBDropboxDataStorageIdentifierType, TSBDropboxMetadataLocation,
	/// TSBDropboxMetadataType and TSBDropboxSearchMatchType instead default to their first listed
	/// member.
	/// </summary>
	public enum TSBDropboxACLUpdatePolicy
	{
		aupUnknown,
		aupOwner,
		aupEditors,
	}

	public enum TSBDropboxAccountType
	{
		datUnknown,
		datBasic,
		datPro,
		datBusiness,
	}

	public enum TSBDropboxDataStorageIdentifierType
	{
		/// <summary>
		/// There is no Unknown member here, so default(TSBDropboxDataStorageIdentifierType) is
		/// ditPath.
		/// </summary>
		ditPath,
		ditID,
		ditRevision,
	}

	public enum TSBDropboxDataStorageWriteMode
	{
		wmUnknown,
		wmAdd,
		wmOverwrite,
		wmUpdate,
	}

	public enum TSBDropboxDocumentFilter
	{
		dfUnknown,
		dfAccessed,
		dfCreated,
	}

	public enum TSBDropboxDocumentSortMode
	{
		smUnknown,
		smAccessed,
		smModified,
		smCreated,
	}

	public enum TSBDropboxDocumentSortOrder
	{
		soUnknown,
		soAscending,
		soDescending,
	}

	public enum TSBDropboxGroupManagementType
	{
		gmtUnknown,
		gmtUserManaged,
		gmtCompanyManaged,
		gmtSystemManaged,
	}

	public enum TSBDropboxGroupType
	{
		gtUnknown,
		gtTeam,
		gtUserManaged,
	}

	public enum TSBDropboxImageSize
	{
		disUnknown,
		/// <summary>
		/// disDefault (1) is a separate value from disUnknown (0).
		/// </summary>
		disDefault,
		disXS,
		disS,
		disM,
		disL,
		disXL,
	}

	public enum TSBDropboxMetadataLocation
	{
		/// <summary>
		/// default(TSBDropboxMetadataLocation) is dmlColocatedObjects.
		/// </summary>
		dmlColocatedObjects,
		dmlMetadataSubdir,
		dmlMetadataDir,
	}

	public enum TSBDropboxMetadataType
	{
		dmtNotAvailable,
		dmtPhoto,
		dmtVideo,
	}

	public enum TSBDropboxObjectAccessLevel
	{
		alUnknown,
		alOwner,
		alEditor,
		alViewer,
		alViewerNoComment,
	}


	public enum TSBDropboxObjectUserPolicy
	{
		oupUnknown,
		oupTeam,
		oupAnyone,
	}

	public enum TSBDropboxPermissionDeniedReason
	{
		pdrUnknown,
		pdrUserNotSameTeamAsOwner,
		pdrUserNotAllowedByOwner,
		pdrTargetIsIndirectMember,
		pdrTargetIsOwner,
		pdrTargetIsSelf,
		pdrTargetNotActive,
		pdrFolderIsLimitedTeamFolder,
	}

	public enum TSBDropboxSearchMatchType
	{
		/// <summary>
		/// dsmtUnspecified takes the unset role here in place of an Unknown member.
		/// </summary>
		dsmtUnspecified,
		dsmtFilename,
		dsmtContent,
		dsmtFilenameAndContent,
	}

	public enum TSBDropboxSearchMode
	{
		dsmUnknown,
		dsmFilename,
		dsmFilenameAndContent,
		dsmDeletedFilename,
	}

	public enum TSBDropboxSharedFileAction
	{
		sfaUnknown,
		sfaEditContents,
		sfaInviteViewer,
		sfaInviteViewerNoComment,
		sfaUnshare,
		sfaRelinquishMembership,
		sfaCreateLink,
	}
}
