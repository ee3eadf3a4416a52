/*
 * Holds one internal message string, used when no server object has been assigned.
 */
using SBSSHCommon;
using SBSSHPubKeyCommon;
using SBSSHKeyStorage;
using SBUtils;

namespace SBSSHPubKeyHandler
{
    /// <exclude/>
    public static class __Global
    {
        #region Internal
        internal const string sServerNotAssigned = "Server was not assigned";
        #endregion
    }
}
