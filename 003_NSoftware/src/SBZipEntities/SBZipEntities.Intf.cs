/*
 * Declares the ZIP archive events for errors, loaded headers, file data and caller-supplied
 * reading and writing of archive bytes.
 */
namespace SBZipEntities
{
using SBConstants;
using SBZipCommon;
using SBZlib;
#pragma warning disable CpNonPortableTypes
public delegate void TSBZipArchiveErrorEvent(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue);
public delegate void TSBZipCentralDirectoryProcessEvent(object Sender, byte[] Buffer, int Index, int Size, ref byte[] ProcessedData, int ProcessedIndex, ref int ProcessedSize);
public delegate void TSBZipCentralFileHeaderLoadedEvent(object Sender, TElZipCentralFileHeader Header);
public delegate void TSBZipDataDescriptorLoadedEvent(object Sender, TElZipLocalFileHeader Header);
public delegate void TSBZipFileDataEvent(object Sender, TElZipLocalFileHeader Header);
public delegate void TSBZipLocalFileHeaderLoadedEvent(object Sender, TElZipLocalFileHeader Header);
/// <summary>
/// The read event returns data through ref Buffer, Written and Last. The write event below only
/// receives Buffer, Index and Size.
/// </summary>
public delegate void TSBZipReadEvent(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize, ref int Written, ref bool Last);
public delegate void TSBZipWriteEvent(object Sender, object UserData, byte[] Buffer, int Index, int Size);
#pragma warning restore
}
