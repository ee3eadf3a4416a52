/*
 * Types for the KMIP server transport: an error callback taking a message, a request-received
 * callback taking a connection id, a request stream and a response holder, and two compression
 * constants.
 */
using System.IO;

namespace SBKMIPServerTransports
{
    public delegate void TSBKMIPErrorEvent(string Mes);

    public delegate void TSBRequestReceived(long ConnectionId, Stream Request, TKMIPResponseData Response);

    public static class __Global
    {
        public const short hcaGZip = 0;
        public const short hcaDeflate = 1;
    }
}
