/*
 * Holds constants for building a self-extracting archive from a stub executable. They cover the
 * Portable Executable header values the stub is checked against, the error codes and the matching
 * message format strings.
 */
namespace SBZIPSFXMaker
{
using SBConstants;
using SBUtils;
using System;
#pragma warning disable CpNonPortableTypes
public static class __Global
{
    /// <summary>
    /// Reading the bytes M and Z as a little-endian 16-bit number gives 0x5A4D, as
    /// SErrInvalidDOSSignature states. IMAGE_NT_SIGNATURE is likewise P, E and two zero bytes read
    /// as 32 bits.
    /// </summary>
    public const int IMAGE_DOS_SIGNATURE = 0x5A4D;
    public const int IMAGE_NT_SIGNATURE = 0x4550;
    public const int IMAGE_FILE_MACHINE_I386 = 0x014c;
    /// <summary>
    /// Per SErrInvalidCharacteristics, the stub needs IMAGE_FILE_EXECUTABLE_IMAGE set and neither
    /// IMAGE_FILE_DLL nor IMAGE_FILE_SYSTEM. For example, 0x0102 passes, while 0x2102 fails on the
    /// DLL bit.
    /// </summary>
    public const int IMAGE_FILE_EXECUTABLE_IMAGE = 0x0002;
    public const int IMAGE_FILE_SYSTEM = 0x1000;
    public const int IMAGE_FILE_DLL = 0x2000;
    public const int IMAGE_NT_OPTIONAL_HDR32_MAGIC = 0x010b;
    public const int IMAGE_SUBSYSTEM_WINDOWS_GUI = 0x0002;
    public const int IMAGE_SUBSYSTEM_WINDOWS_CUI = 0x0003;
    public const int IMAGE_SCN_MEM_NOT_CACHED = 0x04000000;
    public const int IMAGE_SCN_MEM_NOT_PAGED = 0x08000000;
    public const int IMAGE_SCN_MEM_READ = 0x40000000;
    public const int SB_ZIPSFX_ERROR_BASE = 13312;
    public const int SB_ZIPSFX_MAKER_ERROR_BASE = 13552;
    public const int SB_ZIPSFX_NO_STUB = 13553;
    public const int SB_ZIPSFX_INVALID_DOS_SIGNATURE = 13554;
    public const int SB_ZIPSFX_INVALID_PE_SIGNATURE = 13555;
    public const int SB_ZIPSFX_INVALID_MACHINE_SPECIFIER = 13556;
    public const int SB_ZIPSFX_INVALID_CHARACTERISTICS = 13557;
    public const int SB_ZIPSFX_INVALID_OPTIONAL_SIGNATURE = 13558;
    public const int SB_ZIPSFX_INVALID_SUBSYSTEM = 13559;
    public const int SB_ZIPSFX_NO_SECTIONS = 13560;
    public const int SB_ZIPSFX_TITLE_TOO_LONG = 13561;
    public const int SB_ZIPSFX_COPYRIGHT_TOO_LONG = 13562;
    public const string SErrNoStubStreamSpecified = "No stub stream specified";
    /// <summary>
    /// {0:X4} and {0:X8} print the value as 4 or 8 upper-case hex digits, so 0x4D becomes 0x004D in
    /// the message.
    /// </summary>
    public const string SErrInvalidDOSSignature = "Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)";
    public const string SErrInvalidPESignature = "Invalid PE signature value: 0x{0:X8} (expected 'PE\\0\\0' - $00004550)";
    public const string SErrInvalidMachineSpecifier = "Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)";
    public const string SErrInvalidCharacteristics = "Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)";
    public const string SErrInvalidOptionalSignature = "Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)";
    public const string SErrInvalidSubsystem = "Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)";
    public const string SErrNoSections = "There must be at least one section defined";
    public const string SErrTitleTooLong = "Title could not be more than 255 characters length";
    public const string SErrCopyrightTooLong = "Copyright could not be more than 255 characters length";
}
#pragma warning restore
}
