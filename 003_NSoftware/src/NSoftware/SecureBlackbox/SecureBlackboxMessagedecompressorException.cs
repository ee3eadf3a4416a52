/*
 * Same shape as the compressor exception: three public constructors for callers and an internal
 * one that wraps an sbx200n.
 */
using System;
namespace nsoftware.SecureBlackbox {
[Serializable()]
public class SecureBlackboxMessagedecompressorException : SecureBlackboxException
{
    public SecureBlackboxMessagedecompressorException() : base() {}
    public SecureBlackboxMessagedecompressorException(String msg) : base(msg) {}
    public SecureBlackboxMessagedecompressorException(String msg, Exception e) : base(msg, e) {}
    internal SecureBlackboxMessagedecompressorException(sbx200n e) : base(e) {}
}
}
