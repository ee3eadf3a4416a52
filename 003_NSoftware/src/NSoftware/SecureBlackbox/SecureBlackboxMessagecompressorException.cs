/*
 * Gives Messagecompressor one exception type for callers; the internal constructor wraps an
 * sbx200n raised through its inner object.
 */
using System;
namespace nsoftware.SecureBlackbox {
[Serializable()]
public class SecureBlackboxMessagecompressorException : SecureBlackboxException
{
    public SecureBlackboxMessagecompressorException() : base() {}
    public SecureBlackboxMessagecompressorException(String msg) : base(msg) {}
    public SecureBlackboxMessagecompressorException(String msg, Exception e) : base(msg, e) {}
    internal SecureBlackboxMessagecompressorException(sbx200n e) : base(e) {}
}
}
