namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage
	{
		/// <summary>
		/// Called after each page of received shared files. The storage keeps no map of shared-object
		/// IDs: no member of the class holds one and none reads one (the listed entries carry their
		/// own ID and ParentSharedFolderID), so there is nothing to bring up to date.
		/// </summary>
		protected internal void SharingUpdateIdMap()
		{
		}
	}
}
