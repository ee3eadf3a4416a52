namespace SBCustomFSAdapter
{
	public partial class __Global
	{
		/// <summary>The result code of a file-system adapter call that succeeded (the adapters return 0).</summary>
		public const int FS_ERROR_SUCCESS = 0;
	}
}
