namespace SBLzmaTypes
{
	/// <summary>
	/// LZMA result codes and the size of the coder properties, under the unit name the LZMA
	/// wrapper uses; the values are those of SBLzmaCommon and SBLzmaDec. A progress callback that
	/// asks to stop ends the coder with the progress error, which the wrapper calls
	/// SZ_ERROR_CANCEL.
	/// </summary>
	public class __Global
	{
		public const int SZ_OK = SBLzmaCommon.__Global.SZ_OK;
		public const int SZ_ERROR_DATA = SBLzmaCommon.__Global.SZ_ERROR_DATA;
		public const int SZ_ERROR_MEM = SBLzmaCommon.__Global.SZ_ERROR_MEM;
		public const int SZ_ERROR_READ = SBLzmaCommon.__Global.SZ_ERROR_READ;
		public const int SZ_ERROR_WRITE = SBLzmaCommon.__Global.SZ_ERROR_WRITE;
		public const int SZ_ERROR_CANCEL = SBLzmaCommon.__Global.SZ_ERROR_PROGRESS;
		public const int LZMA_PROPS_SIZE = SBLzmaDec.__Global.LZMA_PROPS_SIZE;
	}
}
