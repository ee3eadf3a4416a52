/*
 * Declares socket callbacks for secondary sockets and SOCKS negotiation, plus enums for IP version
 * preference and shutdown direction.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SBUtils;

namespace SBSocket
{
	/// <summary>
	/// State is passed as a plain integer, and setting AbortConnect stops the connect.
	/// </summary>
	public delegate void TElSocketSecondaryEvent(System.Object Sender, TElSocket Socket, Int32 State, ref Boolean AbortConnect);
	/// <summary>
	/// The handler chooses one of the offered AuthMethods or sets Cancel.
	/// </summary>
	public delegate void TSBSocksAuthMethodChooseEvent(System.Object Sender, Int32[] AuthMethods, ref Int32 AuthMethod, ref Boolean Cancel);
	public delegate void TSBSocksAuthPasswordEvent(System.Object Sender, String Username, String Password, ref Boolean Accept);
	public delegate void TSBSocksConnectEvent(System.Object Sender, String DestHost, Int32 DestPort, ref Boolean Allow);
	
	public enum TElIPAddressVersionPreference
	{
		avpNoPreference,
		avpIPv4,
		avpIPv6
	}

	public enum TElShutdownDirection
	{
		sdReceive,
		sdSend,
		sdSendAndReceive
	}
}
