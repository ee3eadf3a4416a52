/*
 * Callback given a URL plus request and reply streams, which reports success through a ref bool.
 */
using System.IO;

namespace SBOCSPClient
{
    public delegate void TSBOCSPValidationNeededEvent(object Sender, string URL, Stream RequestStream,
        Stream ReplyStream, ref bool Succeeded);
}
