namespace SBDropboxDataStorage
{
	public partial class TElDropboxDataStorage
	{
		/// <summary>
		/// Specifies whether errors during the operation should be ignored.
		/// </summary>
		bool liberalMode = false;
		/// <summary>
		/// When true, list operations skip entries that fail to load instead of aborting. It has no
		/// effect on SharingTransferFolder, which parses no entries.
		/// </summary>
		public bool LiberalMode
		{
			get
			{
				return liberalMode;
			}
			set
			{
				liberalMode = value;
			}
		}
	}
}
