namespace SBGoogleDriveDataStorage
{
	public enum TSBGoogleDriveRoot { gdrDrive, gdrAppFolder };

	public enum TSBGoogleDriveMetadataLocation { gdmlColocatedObjects, gdmlMetadataSubdir, gdmlMetadataDir };

	public enum TSBGoogleDrivePropertyVisibility { gdpvPrivate, gdpvPublic };

	public enum TSBGoogleDriveUserRole { gdurReader, gdurWriter, gdurOwner, gdurOrganizer, gdurCommenter };

	public enum TSBGoogleDrivePermissionScope { gdpsUser, gdpsGroup, gdpsDomain, gdpsAnyone };

	public enum TSBGoogleDriveCommentStatus { gdcsOpen, gdcsResolved };

	public enum TSBGoogleDriveReplyAction { gdraNoAction, gdraResolve, gdraReopen };
}
