/*
 * Holds the constants for the BZip2 archive code: a 64 KiB buffer size, numeric codes for events
 * and for the actions chosen in reply, and fixed English error-message strings.
 */
using System.IO;

using SBBzip2;
using SBArcBase;
using SBBaseClasses;
using SBUtils;
using SBArcCommon;

namespace SBArcBZip2
{
/// <summary>
/// Holds only constants, so it is used through its type name, or through Unit, which inherits them
/// all.
/// </summary>
public class __Global
{
  // Constants

  public const int BZIP2_BUFFER_SIZE = 65536;
  /// <summary>
  /// Event codes run upward from 4097, one per problem that can come up while adding or extracting
  /// entries.
  /// </summary>
  public const int BZIP_EVENT_EXTRACTION_FAILED = 4097;
  public const int BZIP_EVENT_FILE_ALREADY_EXISTS = 4098;
  public const int BZIP_EVENT_CANNOT_CREATE_FILE = 4099;
  public const int BZIP_EVENT_DIR_ALREADY_EXISTS = 4100;
  public const int BZIP_EVENT_FILE_ALREADY_ADDED = 4101;
  public const int BZIP_EVENT_CRC_MISMATCH = 4102;
  /// <summary>
  /// Action codes reuse the same numbers as the event codes (4097 is both EXTRACTION_FAILED and
  /// IGNORE), so a value tells which kind it is only by where it is used.
  /// </summary>
  public const int BZIP_ACTION_IGNORE = 4097;
  public const int BZIP_ACTION_ABORT = 4098;
  public const int BZIP_ACTION_RETRY = 4099;
  public const int BZIP_ACTION_SKIP = 4100;
  public const string SFileAlreadyExists = "File already exists";
  public const string SInvalidPath = "Invalid path";
  public const string SNotExtractNewArchive = "Can't extract from new archive";
  public const string SCannotCreateFile = "Cannot create file";
  public const string SInvalidActionRequested = "Invalid action requested";
  public const string SInvalidOutputFile = "Not correctly set output file";
  public const string SNoOutputStream = "No output stream";
  public const string SInvalidCompressionLevel = "Invalid compression level";
  public const string SInvalidWorkFactor = "Invalid work factor";
  public const string SArchiveAlreadyHaveFile = "Archive already contain a file";
  public const string SNoInputForCompression = "No input for compression";
  public const string SArchiveNotOpened = "Archive is not opened";
  public const string SArchiveNotAssign = "For the new archive must be specified file or stream";
}

/// <summary>
/// Adds nothing of its own and exposes every constant of __Global under the name Unit.
/// </summary>
public class Unit : __Global
{
}
}
