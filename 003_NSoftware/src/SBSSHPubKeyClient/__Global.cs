/*
 * Gathers the client's error message texts as internal string constants, readable only within this
 * assembly.
 */
using System;
using System.Net.Sockets;

using SBStringList;
using SBUtils;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHPubKeyCommon;

namespace SBSSHPubKeyClient
{
	/// <summary>
	/// Collection of messages.
	/// </summary>
	public static class __Global
	{
        internal const string SErrorUnsupportedVersion = "Unsupported Protocol Version";    
        internal const string SErrorInvalidPacket = "Invalid Packet";    
        internal const string SErrorTunnelError = "Tunnel Error";    
        /// <summary>
        /// Text used when the transport beneath the protocol ends the connection.
        /// </summary>
        internal const string SErrorConnectionClosed = "Connection closed by lower level protocol";    
        internal const string SInvalidPublicKey = "Invalid public key";    
        internal const string SComponentBusy = "Component is busy";    
        /// <summary>
        /// Message for a request that the current protocol version does not offer.
        /// </summary>
        internal const string SUnsupportedByVersion = "Unsupported by protocol version";    
	}
}
