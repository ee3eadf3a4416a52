using System;
using System.IO;

namespace SBDiskFSAdapter
{
	public partial class __Global
	{
		// CreateFile access, share, creation and attribute values (Windows API), used on the UNC fallback path.
		internal const uint GENERIC_READ = 0x80000000;
		internal const uint GENERIC_WRITE = 0x40000000;
		internal const uint FILE_SHARE_READ = 0x00000001;
		internal const uint FILE_SHARE_WRITE = 0x00000002;
		internal const int CREATE_ALWAYS = 2;
		internal const int OPEN_EXISTING = 3;
		internal const int OPEN_ALWAYS = 4;
		internal const int TRUNCATE_EXISTING = 5;
		internal const int FILE_ATTRIBUTE_NORMAL = 0x00000080;
		internal static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
	}

	/// <summary>
	/// File stream the disk adapter hands out as a file handle; it remembers the adapter that opened it.
	/// </summary>
	public class TElDiskFileStream : FileStream
	{
		internal TElDiskFileSystemAdapter FAdapter;

		public TElDiskFileStream(string Path, FileMode Mode, FileAccess Access, FileShare Share)
			: base(Path, Mode, Access, Share)
		{
		}

		public TElDiskFileStream(Microsoft.Win32.SafeHandles.SafeFileHandle Handle, FileAccess Access)
			: base(Handle, Access)
		{
		}
	}
}
