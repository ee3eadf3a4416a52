/*
 * Declares a value-type context of three 32-bit unsigned words for ZIP encryption.
 */
namespace SBZipUtils
{
using SBZipCommon;
#pragma warning disable CpNonPortableTypes
public struct TSBZIPEncryptionContext
{
    public uint K0;
    public uint K1;
    public uint K2;
}
#pragma warning restore
}
