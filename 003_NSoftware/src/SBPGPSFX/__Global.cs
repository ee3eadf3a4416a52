/*
 * Public numeric error codes for the self-extractor maker, each paired with an English message.
 * The messages name the same conditions as the codes, and several carry a format placeholder for
 * the offending header value.
 */
namespace SBPGPSFX {
	using System;
	public static partial class __Global
	{
		public const int SB_PGPSFX_ERROR_BASE = 13312;
		/// <summary>
		/// The maker codes start 240 above the general base; the codes that follow run one apart,
		/// from 13553 up to 13562.
		/// </summary>
		public const int SB_PGPSFX_MAKER_ERROR_BASE = 13552;
		public const int SB_PGPSFX_NO_STUB = 13553;
		public const int SB_PGPSFX_INVALID_DOS_SIGNATURE = 13554;
		public const int SB_PGPSFX_INVALID_PE_SIGNATURE = 13555;
		public const int SB_PGPSFX_INVALID_MACHINE_SPECIFIER = 13556;
		public const int SB_PGPSFX_INVALID_CHARACTERISTICS = 13557;
		public const int SB_PGPSFX_INVALID_OPTIONAL_SIGNATURE = 13558;
		public const int SB_PGPSFX_INVALID_SUBSYSTEM = 13559;
		public const int SB_PGPSFX_NO_SECTIONS = 13560;
		public const int SB_PGPSFX_TITLE_TOO_LONG = 13561;
		public const int SB_PGPSFX_COPYRIGHT_TOO_LONG = 13562;

		public const string SErrNoStubStreamSpecified = "No stub stream specified";
		/// <summary>
		/// {0:X4} prints a 16-bit header field as four hex digits. The PE signature message uses X8
		/// because that signature is a 32-bit value.
		/// </summary>
		public const string SErrInvalidDOSSignature = "Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)";
		public const string SErrInvalidPESignature = "Invalid PE signature value: 0x{0:X8} (expected 'PE\\0\\0' - $00004550)";
		public const string SErrInvalidMachineSpecifier = "Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)";
		public const string SErrInvalidCharacteristics = "Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)";
		public const string SErrInvalidOptionalSignature = "Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)";
		public const string SErrInvalidSubsystem = "Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)";
		public const string SErrNoSections = "There must be at least one section defined";
		/// <summary>
		/// The 255-character limit is stated only in this text and the error code, so any check
		/// must be kept in step with it.
		/// </summary>
		public const string SErrTitleTooLong = "Title could not be more than 255 characters length";
		public const string SErrCopyrightTooLong = "Copyright could not be more than 255 characters length";
	}
}
