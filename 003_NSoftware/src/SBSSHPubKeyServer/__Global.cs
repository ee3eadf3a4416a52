/*
 * Keeps four internal error message strings for the server code, reachable only inside this
 * assembly as constants.
 */
using System.Net.Sockets;

using SBStringList;
using SBLists;
using SBUtils;

using SBSSHCommon;
using SBSSHPubKeyCommon;
using SBSSHKeyStorage;

namespace SBSSHPubKeyServer
{
	/// <exclude/>
	public static class __Global
	{
		#region Static
        internal const string SErrorUnsupportedVersion = "Unsupported version";
        internal const string SUnsupportedFeature = "Unsupported feature";
        internal const string SKeyParseError = "Key parse error";
        internal const string SInvalidObjectType = "Invalid object type";
		#endregion
	}
}
