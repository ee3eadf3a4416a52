/*
 * Declares the Win32 CreateFile import and a UNC path test for the disk adapter, plus an empty
 * Unit type derived from __Global and an exception type for Win32 disk errors.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using SBUtils;
using SBTypes;
using SBSharedResource;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBCustomFSAdapter;

using TObject = System.Object;
using TElIntPtr = System.Int32;
using TElPointer = System.Int32;


namespace SBDiskFSAdapter
{
    public partial class __Global 
    {

		#region Native methods
		/// <summary>
		/// SetLastError = true keeps the Win32 error code available through
		/// Marshal.GetLastWin32Error after the call.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateFile(
		  string FileName,

		  [MarshalAs(UnmanagedType.U4)] uint DesiredAccess,
		  [MarshalAs(UnmanagedType.U4)] uint ShareMode,

		  IntPtr SecurityAttributes,

		  [MarshalAs(UnmanagedType.U4)] uint CreationDisposition,
		  [MarshalAs(UnmanagedType.U4)] uint FlagsAndAttributes,
		  IntPtr TemplateFile
		);
        #endregion

        #region Common subroutines

		/// <summary>
		/// Accepts a path that starts with two backslashes or two slashes and is followed by a
		/// server name character. "\\\\server\\share" passes, while "\\\\.\\pipe", "\\\\?\\C:\\x"
		/// and a bare "\\\\" fail.
		/// </summary>
		internal static bool IsUncPath(string Path)
		{
			bool result;
			result = (SBStrUtils.__Global.StringStartsWith(Path, @"\\") || SBStrUtils.__Global.StringStartsWith(Path, @"//"));
			if (!result)
				return result;
			result = ((Path.Length > 2) && (Path[2] != '.') && (Path[2] != '/') && (Path[2] != '?') && (Path[2] != '\\'));
			return result;
		}
        #endregion

    }
    
    public class Unit : __Global
    {
    }
	
	#region Exceptions
	/// <summary>
	/// Offers the standard exception constructors, including the serialization one.
	/// </summary>
	internal class DiskWin32Exception : Exception
	{
		public DiskWin32Exception()
		{
		}

		public DiskWin32Exception(string message) : base(message)
		{

		}

		public DiskWin32Exception(string message, Exception innerException) : base(message, innerException)
		{

		}

		public DiskWin32Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{

		}
	}
	#endregion
}
