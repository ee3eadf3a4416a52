/*
 * Delegate that hands a handler the raising object and a response stream.
 */
using System.IO;

namespace SBKMIPTransports
{
    public delegate void TSBKMIPGetResponseEvent(object Sender, Stream Response);
}
