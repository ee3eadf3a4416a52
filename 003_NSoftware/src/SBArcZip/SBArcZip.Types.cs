/*
 * Declares the callback signatures and enumerations a zip archive component uses to ask its host
 * for output streams, passwords and private keys, to report progress, and to describe Unix file
 * types and where an entry's filename comes from.
 */
using System.IO;
using System.IO.Compression;
using SBArcZip;


namespace SBArcZip
{
    /// <summary>
    /// Because Stream is passed by ref, a handler can assign the stream that this entry's extracted
    /// data is written to.
    /// </summary>
    public delegate void TSBZipExtractionStreamNeededEvent(object Sender, TElZipArchiveDirectoryEntry Entry, ref System.IO.Stream Stream);
    public enum TSBZipFilenameOriginPreference
    { 
        fopHeader,
        fopExtension,
        fopAuto
    }

    public delegate void TSBZipPasswordNeededEvent(object Sender, object Param, ref string Password, ref bool Cancel);

    public delegate void TSBZipPrivateKeyNeededEvent(object Sender, object Param, SBLists.TElByteArrayList RecipientHashes, SBX509.TElX509Certificate Certificate);

    public delegate void TSBZipProgressEvent(object Sender, long Processed, long Total, long OverallProcessed, long OverallTotal, ref bool Cancel);
    public enum TSBZipUnixFileType
    { 
        uftNamedPipe,
        uftCharacterSpecial,
        uftDirectory,
        uftBlockSpecial,
        uftRegularFile,
        uftSymbolicLink,
        uftSocket
    }

    public delegate void TSBZipUserActionNeededEvent(object Sender, int ForEvent, string Description, TElZipArchiveDirectoryEntry Param, ref int UserAction);
}
