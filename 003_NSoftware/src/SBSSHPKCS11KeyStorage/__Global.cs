/*
 * Holds three internal message strings; as internal constants they are fixed when built and
 * reachable only inside this assembly.
 */
using System.Net.Sockets;

using SBStringList;
using SBUtils;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBPublicKeyCrypto;

namespace SBSSHPKCS11KeyStorage
{
	/// <exclude/>
	public static class __Global
	{
        #region Internal
		internal const string SIncompatibleKeyType = "Incompatible key object type";
		internal const string SComponentDoesNotSupportSerialization = "Component does not support serialization";
        internal const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";
		#endregion
    }
}
