namespace SBArcBase
{
	/// <summary>
	/// Archive constants the ZIP entries name through the base unit: compression methods and
	/// extra-field signatures (the same values as the SBZipUtils constants).
	/// </summary>
	public static class BaseConstants
	{
		public const int zcStored = SBZipUtils.__Global.ZIP_COMPRESSION_STORED;
		public const int zcDeflated = SBZipUtils.__Global.ZIP_COMPRESSION_DEFLATE;
		public const int zcDeflated64 = SBZipUtils.__Global.ZIP_COMPRESSION_DEFLATE64;
		public const int zcWinZipAES = SBZipUtils.__Global.ZIP_COMPRESSION_WINZIP_AES;
		public const int SIGNATURE_ZE_NTFS = SBZipUtils.__Global.ZIP_EXTENSION_NTFS;
		public const int SIGNATURE_ZE_STRONGENCHDR = SBZipUtils.__Global.ZIP_EXTENSION_STRONG_ENCRYPTION;
		public const int SIGNATURE_ZE_EXTTIMESTAMP = SBZipUtils.__Global.ZIP_EXTENSION_EXTENDED_TIMESTAMP;
		public const int SIGNATURE_ZE_UIDGID = SBZipUtils.__Global.ZIP_EXTENSION_UID_GID;
		public const int SIGNATURE_ZE_WINZIP = SBZipUtils.__Global.ZIP_EXTENSION_WINZIP_AES;
		public const int SIGNATURE_ZE_UTF8FILENAME = SBZipUtils.__Global.ZIP_EXTENSION_UTF8_FILE_NAME;
		public const int NTFS_TAG_TIMES = SBZipUtils.__Global.ZIP_NTFS_TAG1;
	}
}
