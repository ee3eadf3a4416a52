/*
 * Holds buffer sizes and message texts for the XML character codec as constants.
 */
namespace SBXMLCharsets
{
using SBJoint;
using SBUtils;
#pragma warning disable CpNonPortableTypes
public static class __Global
{
    /// <summary>
    /// BUFFER_SIZE is 65536, sixteen 4096-byte blocks. As a public const it is copied into
    /// referencing assemblies at compile time, so changing it needs them rebuilt.
    /// </summary>
    public const int BUFFER_SIZE = (65536);
    internal const string SFXMLInvalidCharacterAtPosition = "Invalid character at position: {0}";
    internal const string SXMLUnexpectedEOF = "TElXMLCodec: unexpected end of file or invalid stream position";
    internal const int BLOCK_SIZE = (4096);
    internal const int BLOCK_SIZE2 = (8192);
}
#pragma warning restore
}
