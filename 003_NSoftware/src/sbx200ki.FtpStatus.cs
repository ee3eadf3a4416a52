using SBCustomFSAdapter;

/// <summary>
/// The FTP server core's operation results both ways: the library's file-system result codes (SB_VFS_ERROR_*) and
/// the component's operation status values (ostOk 1, ostNoSuchFile 2, ostAccessDenied 3, ostWriteProtect 4,
/// ostUnsupported 5, ostInvalidParameter 6). A value with no counterpart passes unchanged (the two ranges don't meet:
/// the library's failures are 102400 and up), so a status the host leaves alone goes back as it came.
/// </summary>
public static partial class sbx200ki
{
	/// <summary>Library result code -> component operation status.</summary>
	public static int b(int A_0)
	{
		switch (A_0)
		{
			case __Global.SB_VFS_ERROR_NO_ERROR: return 1;
			case __Global.SB_VFS_ERROR_FILE_NOT_FOUND: return 2;
			case __Global.SB_VFS_ERROR_PATH_NOT_FOUND: return 2;
			case __Global.SB_VFS_ERROR_ACCESS_DENIED: return 3;
			case __Global.SB_VFS_ERROR_WRITE_PROTECT: return 4;
			case __Global.SB_VFS_ERROR_NOT_SUPPORTED: return 5;
			case __Global.SB_VFS_ERROR_INVALID_PARAMETER: return 6;
			default: return A_0;
		}
	}

	/// <summary>Component operation status -> library result code.</summary>
	public static int a(int A_0)
	{
		switch (A_0)
		{
			case 1: return __Global.SB_VFS_ERROR_NO_ERROR;
			case 2: return __Global.SB_VFS_ERROR_FILE_NOT_FOUND;
			case 3: return __Global.SB_VFS_ERROR_ACCESS_DENIED;
			case 4: return __Global.SB_VFS_ERROR_WRITE_PROTECT;
			case 5: return __Global.SB_VFS_ERROR_NOT_SUPPORTED;
			case 6: return __Global.SB_VFS_ERROR_INVALID_PARAMETER;
			default: return A_0;
		}
	}
}
