/*
 * Constants for reading a 32-bit Windows PE executable: header signatures, the machine,
 * characteristic, subsystem and section flag values to test against, and the byte marks that name
 * and tag a data section.
 */
namespace SBPGPSFX {
	using System;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using SBUtils;

	public static partial class __Global {
		internal const Int32 IMAGE_DOS_SIGNATURE = 0x5A4D; // "MZ"
		internal const Int32 IMAGE_NT_SIGNATURE = 0x00004550; // "PE\0\0"
		internal const Int32 IMAGE_FILE_MACHINE_I386 = 0x014C; // x86
		/// <summary>
		/// Bit flags within the 16-bit file-characteristics field; they are meant to be tested with
		/// a bitwise AND, not compared for equality.
		/// </summary>
		internal const Int32 IMAGE_FILE_EXECUTABLE_IMAGE = 0x0002;
		internal const Int32 IMAGE_FILE_SYSTEM = 0x1000;
		internal const Int32 IMAGE_FILE_DLL = 0x2000;
		internal const Int32 IMAGE_NT_OPTIONAL_HDR32_MAGIC = 0x010B;
		internal const Int32 IMAGE_SUBSYSTEM_WINDOWS_GUI = 2;
		internal const Int32 IMAGE_SUBSYSTEM_WINDOWS_CUI = 3;
		internal const Int32 IMAGE_SCN_MEM_NOT_CACHED = 0x04000000;
		internal const Int32 IMAGE_SCN_MEM_NOT_PAGED = 0x08000000;
		internal const Int32 IMAGE_SCN_MEM_READ = 0x40000000;
		/// <summary>
		/// Both arrays are eight bytes long, the fixed width of a PE section-name field.
		/// </summary>
		internal static readonly byte[] SectionName = { 0x2E, 0x70, 0x67, 0x70, 0x64, 0x61, 0x74, 0x61 }; // ".pgpdata"
		internal static readonly byte[] SectionMagic = { 0x53, 0x42, 0x50, 0x47, 0x50, 0x53, 0x46, 0x58 }; // "SBPGPSFX"
	}
}
