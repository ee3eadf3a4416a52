/*
 * Names the two modes a subsystem handler can run in, plus a callback whose ref flag lets a
 * listener request termination.
 */
using System;
using SBSSHCommon;
using SBUtils;

#pragma warning disable IDE1006
#pragma warning disable SA1123
#pragma warning disable SA1401
#pragma warning disable SA1649

namespace SBSSHHandlers
{
    public enum TSBSSHSubsystemHandlerType
    {
        shtSynchronous,
        shtAsynchronous
    }

    public delegate void TSBSSHSubsystemHandlerTerminateRequest(Object Sender, ref bool Terminate);
}
