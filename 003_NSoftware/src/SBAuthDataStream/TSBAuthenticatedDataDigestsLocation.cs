/*
 * Names where authenticated-data digests are placed; the four dl members are aliases sharing the
 * addl values 0 to 3.
 */
using SBAuthDataStream;

namespace SBAuthDataStream
{
    public enum TSBAuthenticatedDataDigestsLocation 
    {
        addlNoDigests,
        addlExternal,
        addlEmbedded,
        addlAppended,
        dlNone = addlNoDigests,
        dlUseExternal = addlExternal,
        dlFollowData = addlEmbedded,
        dlSegregateMAChain = addlAppended
    }
}
