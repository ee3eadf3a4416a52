/*
 * Delegate reporting an HTTP timestamping error with its integer response code.
 */
using System;

namespace SBHTTPTSPClient
{
    public delegate void TSBHTTPTSPErrorEvent(object Sender, System.Int32 ResponseCode);
}
