/*
 * Collects the socket layer's shared constants and a few static helpers. Besides aliases for
 * shutdown directions and IP preferences, it holds socket state and type codes, proxy and
 * authentication selectors, error codes built from a facility base, HAProxy header definitions and
 * message texts. DNSHostsFileManager lazily creates one process-wide TElDNSHostsFileManager under
 * the global lock. Clp2 rounds an int up to a power of two, and ResolveHostName turns a host name
 * or literal into one IPAddress, preferring IPv6 when allowed. GetSocketExceptionErrorCode reduces
 * a SocketException to its Winsock number for comparison with the WSAE constants.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

using SBUtils;
using SBConstants;
using SBStrUtils;
using SBConversion;
using SBSocketConstants;

namespace SBSocket
{
	using TStringList = List<string>;
	using TObjectList = List<object>;
	using THandle = IntPtr;
	using TypeNames = System.Collections.Generic.Dictionary<System.Type, string>;

	public class __Global
    {
        /// <summary>
        /// These aliases let callers write sdSend and the other names without qualifying the enum
        /// type.
        /// </summary>
        public const TElShutdownDirection 
            sdReceive = TElShutdownDirection.sdReceive,
            sdSend = TElShutdownDirection.sdSend,
            sdSendAndReceive = TElShutdownDirection.sdSendAndReceive;

        public const TElIPAddressVersionPreference
            avpNoPreference = TElIPAddressVersionPreference.avpNoPreference,
            avpIPv4 = TElIPAddressVersionPreference.avpIPv4,
            avpIPv6 = TElIPAddressVersionPreference.avpIPv6;
        //==============================================================================
        internal const int DEF_BUFFER_SIZE = 16384;
        internal const int DEF_TIMEOUT = 60000;

        //==============================================================================
        internal const int SD_RECEIVE = 0;
        internal const int SD_SEND = 1;
        internal const int SD_BOTH = 2;

        internal const int IP_MULTICAST_IF = 9;
        internal const int IP_MULTICAST_TTL = 10;
        internal const int IP_MULTICAST_LOOP = 11;
        internal const int IP_ADD_MEMBERSHIP = 12;
        internal const int IP_DROP_MEMBERSHIP = 13;
        /// <summary>
        /// As a static bool it starts false until some code sets it.
        /// </summary>
        internal static bool SocketsIPv6Enabled;

        //==============================================================================
        internal const string sDefaultUserAgent = "User-agent: SecureBlackbox";
        internal const string sWinsockInitFailed = "Winsock initialization failed";
        internal const string sNotASocket = "Not a socket";
        internal const string sInvalidAddress = "Invalid address";
        internal const string sAcceptFailed = "Accept failed";
        internal const string sAddressFamilyMismatch = "Socket handle is IPv6 and could not be used with IPv4 address";
        /// <summary>
        /// This message uses a %d placeholder, while sWrongSocketState and sInvalidSocketType use
        /// {0} and {1}. Each must therefore go to a formatter that understands its own style.
        /// </summary>
        internal const string sSocksNegotiationFailed = "Socks negotiation failed with error %d";
        internal const string sSocketNotConnected = "Socket not connected";
        internal const string sTimeout = "Timeout";
        internal const string sOperationFailed = "Operation failed";
        internal const string sInternalError = "Internal error";

        internal const string sCantReceiveProxyHeader = "Could not receive expected proxy header";
        internal const string sInvalidProxyHeader = "Expected proxy header not valid";

        internal const string sNoDNSServers = "No DNS servers specified and no system servers obtained";
        internal const string sCannotResolveHostname = "Cannot resolve address";
        internal const string sWrongSocketState = "Wrong socket state {0} in {1}";
        internal const string sInvalidSocketType = "Invalid socket type {0} in {1}";

        /// <summary>
        /// Socket states are plain ints from 0 to 6 rather than enum members.
        /// </summary>
        public const int
            issNotASocket = 0,
            issInitializing = 1,
            issInitialized = 2,
            issBound = 3,
            issConnected = 4,
            issListening = 5,
            issConnecting = 6;

        public const int
            istStream = 0,
            istDatagram = 1;

        public const int
            elSocks4 = 0,
            elSocks5 = 1;

        public const int
            saNoAuthentication = 0,
            saUsercode = 1;

        /// <summary>
        /// wtaFirst and wtaLast bound the authentication kinds to 0..3. wtaFirst shares the value 0
        /// with wtaNoAuthentication, so a loop from wtaFirst to wtaLast visits all four kinds.
        /// </summary>
        public const int
            wtaFirst = 0,
            wtaNoAuthentication = 0,
            wtaBasic = 1,
            wtaDigest = 2,
            wtaNTLM = 3,
            wtaLast = 3;

        public const int
            bpFlexible = 0,
            bpStrict = 1;

        /// <summary>
        /// Each code is the 0x17000 facility base plus an offset, and all but
        /// SB_SOCKET_ERROR_CONN_CLOSED_BY_USER also add the 0x0800 protocol flag. For example,
        /// SB_SOCKET_ERROR_TIMEOUT is 0x17000 + 0x0800 + 0x0E = 0x1780E, while the user-close code
        /// is 0x17001.
        /// </summary>
        public const int
            ERROR_FACILITY_SOCKET = 0x17000,
            ERROR_SOCKET_PROTOCOL_ERROR_FLAG = 0x0800,
            SB_SOCKET_ERROR_CONN_CLOSED_BY_USER = ERROR_FACILITY_SOCKET + 1,
            SB_SOCKET_ERROR_WINSOCK_INIT_FAILED = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x01,	  // $17801
            SB_SOCKET_ERROR_WRONG_SOCKET_STATE = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x02,	  // $17802
            SB_SOCKET_ERROR_NOT_A_SOCKET = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x03,	  // $17803
            SB_SOCKET_ERROR_INVALID_ADDRESS = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x04,	  // $17804
            SB_SOCKET_ERROR_ACCEPT_FAILED = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x05,	  // $17805
            SB_SOCKET_ERROR_ADDRESS_FAMILY_MISMATCH = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x06,	  // $17806
            SB_SOCKET_ERROR_INVALID_SOCKET_TYPE = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x07,	  // $17807
            SB_SOCKET_ERROR_SOCKS_NEGOTIATION_FAILED = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x08,	  // $17808
            SB_SOCKET_ERROR_SOCKS_AUTH_FAILED = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x09,	  // $17809
            SB_SOCKET_ERROR_SOCKS_FAILED_TO_RESOLVE_DESTINATION_ADDRESS = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x0A,	// $1780A
            SB_SOCKET_ERROR_DNS_SECURITY_FAILURE = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x0B,	  // $1780B
            SB_SOCKET_ERROR_DNS_TIMEOUT = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x0C,	  // $1780C
            SB_SOCKET_ERROR_WEBTUNNEL_NEGOTIATION_FAILED = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x0D,	  // $1780D
            SB_SOCKET_ERROR_TIMEOUT = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x0E,     // $1780E
            SB_SOCKET_ERROR_NO_PROXY_HEADER = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x0F,     // $1780F
            SB_SOCKET_ERROR_WRONG_PROXY_HEADER = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x10,     // $17810
            SB_SOCKET_ERROR_PRELIMINARY_DISCONNECTION = ERROR_FACILITY_SOCKET + ERROR_SOCKET_PROTOCOL_ERROR_FLAG + 0x11;     // $17811

        /// <summary>
        /// Address families run from 0 to 3. Below, the TCP and STREAM names share 1 and the UDP
        /// and DGRAM names share 2, so either name yields the same value.
        /// </summary>
        public const int // Address Family definitions:
            SB_HAPROXY_AF_UNSPEC = 0,   // Unspecified.                 
            SB_HAPROXY_AF_INET = 1,   // Internetwork: UDP, TCP, etc. 
            SB_HAPROXY_AF_INET6 = 2,   // Internetwork Version 6       
            SB_HAPROXY_AF_UNIX = 3;   // Local end-point; Unix socket 
                                      // Protocol definitions:                     
        public const int
            SB_HAPROXY_PROT_UNSPEC = 0,   // Unspecified trans. protocol
            SB_HAPROXY_PROT_TCP = 1,   // Transmission Control Protocol
            SB_HAPROXY_PROT_STREAM = 1,   // Transmission Control Protocol
            SB_HAPROXY_PROT_UDP = 2,   // User Datagram Protocol
            SB_HAPROXY_PROT_DGRAM = 2,   // User Datagram Protocol

                                         // Command envelope definitions:
            SB_HAPROXY_CMD_LOCAL = 0x0,
            SB_HAPROXY_CMD_PROXY = 0x1;
        public const int SB_MAX_PROXY_HEADER_SIZE = 536;

        /// <summary>
        /// The version-1 markers are text. The trailing space in "PROXY " is part of the marker,
        /// and a family token such as "TCP4" follows it.
        /// </summary>
        internal static readonly TByteArrayConst HAPROXY_HEADER_V1 = "PROXY ";
        internal static readonly TByteArrayConst HAPROXY_PROTOCOL_TCP4 = "TCP4";
        internal static readonly TByteArrayConst HAPROXY_PROTOCOL_TCP6 = "TCP6";
        internal static readonly TByteArrayConst HAPROXY_PROTOCOL_UNKNOWN = "UNKNOWN";

        internal static readonly TByteArrayConst HAPROXY_HEADER_V2 = new byte[12] { 0x0D, 0x0A, 0x0D, 0x0A, 0x00, 0x0D, 0x0A, 0x51, 0x55, 0x49, 0x54, 0x0A };

        /// <summary>
        /// Public and static, so any caller can switch it for the whole process; it starts true.
        /// </summary>
        public static bool G_UseOwnDNSResolver = true;

        public const string cLocalHostName = "localhost";
        public const string cLocalHostAddrV4 = "127.0.0.1";
        public const string cLocalHostAddrV6 = "::1";

        /// <summary>
        /// SOCKET_ERROR follows the Winsock convention of -1 as the return value of a failed call.
        /// </summary>
        public const int SOCKET_ERROR = -1;

        /// <summary>
        /// These WSAE values and the SB_SOCKET_ERROR_CODE_ names below share the same numbers; for
        /// example, WSAETIMEDOUT and SB_SOCKET_ERROR_CODE_TIMEDOUT are both 10060. Either set can
        /// be compared with the result of GetSocketExceptionErrorCode.
        /// </summary>
        public const int WSAETIMEDOUT = 10060;
        public const int WSAEWOULDBLOCK = 10035;
        public const int WSAECONNRESET = 10054;
        public const int WSAEISCONN = 10056;
        public const int WSAEADDRINUSE = 10048;
        public const int WSAEINPROGRESS = 10036;
        public const int WSAESHUTDOWN = 10058;

        public const int
            SB_SOCKET_ERROR_CODE_TIMEDOUT = 10060,
            SB_SOCKET_ERROR_CODE_WOULDBLOCK = 10035,
            SB_SOCKET_ERROR_CODE_CONNRESET = 10054,
            SB_SOCKET_ERROR_CODE_ADDRINUSE = 10048,
            SB_SOCKET_ERROR_CODE_ISCONN = 10056,
            SB_SOCKET_ERROR_CODE_INPROGRESS = 10036,
            SB_SOCKET_ERROR_CODE_SHUTDOWN = 10058;

        /// <summary>
        /// Stays null until DNSHostsFileManager first runs, so read it through that method rather
        /// than directly.
        /// </summary>
        static internal TElDNSHostsFileManager G_DNSHostsFileManager = null;

        /// <summary>
        /// A null Socket represents an invalid socket, so comparing a handle with this result is a
        /// null check.
        /// </summary>
        public static Socket INVALID_SOCKET()
        {
            Socket INVALID_SOCKET = null;
            return INVALID_SOCKET;
        }	// function INVALID_SOCKET 

        public static TElDNSHostsFileManager DNSHostsFileManager()
        {
            // The unlocked check skips the lock once the instance exists. The second check, under
            // the lock, stops two threads that both saw null from each creating and registering an
            // instance.
            if (G_DNSHostsFileManager == null)
            {
                SBUtils.__Global.AcquireGlobalLock();
                try
                {
                    if (G_DNSHostsFileManager == null)
                    {
                        G_DNSHostsFileManager = new TElDNSHostsFileManager();
                        // Registration happens once, for the single instance that gets created.
                        SBUtils.__Global.RegisterGlobalObject(G_DNSHostsFileManager);
                    }
                }
                finally
                {
                    // Released in finally so that a failing constructor or registration still
                    // frees the global lock.
                    SBUtils.__Global.ReleaseGlobalLock();
                }
            }

            TElDNSHostsFileManager result = G_DNSHostsFileManager;
            return result;
        }    // function DNSHostsFileManager()

        /// <summary>
        /// Rounds x up to the next power of two by spreading the highest set bit of x - 1 into
        /// every lower bit and adding one. For x = 5, 4 becomes 7 after the shifts and 7 + 1 = 8,
        /// while an exact power such as 8 comes back as 8. x = 0 gives 0, and the valid range is 1
        /// to 2^30. Larger values leave 0x7FFFFFFF before the final add, which wraps to
        /// int.MinValue in an unchecked context.
        /// </summary>
        internal static int Clp2(int x)
        {
            x = x - 1;
            x = x | (x >> 1);
            x = x | (x >> 2);
            x = x | (x >> 4);
            x = x | (x >> 8);
            x = x | (x >> 16);
            int Clp2 = x + 1;
            return Clp2;
        }	// function Clp2 

        /// <summary>
        /// Returns a literal address directly when it is acceptable. Otherwise it asks DNS and
        /// picks the first IPv6 entry when IPv6 is wanted and the OS supports it, else the first
        /// IPv4 entry, else null.
        /// </summary>
        internal static IPAddress ResolveHostName(string HostName, bool UseIPv6)
        {
            IPAddress ipAddress;

            if (!IPAddress.TryParse(HostName, out ipAddress))
                ipAddress = null;

            if (ipAddress != null)
            {
                // An IPv6 literal with UseIPv6 false is dropped, and the code falls through to a
                // DNS query on the same string.
                if ((ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) && (!UseIPv6))
                    ipAddress = null;
                else
                    return ipAddress;
            }


            // The lookup is waited on synchronously, so the calling thread blocks until it ends; a
            // failed lookup surfaces from Wait as an AggregateException.
            var ipHostEntryTask = System.Net.Dns.GetHostEntryAsync(HostName);
            ipHostEntryTask.Wait();

            IPHostEntry entry = ipHostEntryTask.Result;

            // Suppose DNS lists an IPv4 address and then an IPv6 one. UseIPv6 true on an
            // IPv6-capable OS returns the IPv6 address, while UseIPv6 false returns the IPv4
            // address.
            if ((Socket.OSSupportsIPv6) && (UseIPv6))
            {
                int lastIndexV6 = entry.AddressList.Length - 1;
                for (int i = 0; i <= lastIndexV6; i++)
                {
                    if (entry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    {
                        ipAddress = entry.AddressList[i];
                        return ipAddress;
                    }
                }
            }

            // Also reached when no IPv6 entry exists, so IPv4 is the fallback.
            var lastIndexV4 = entry.AddressList.Length - 1;
            for (int i = 0; i <= lastIndexV4; i++)
            {
                if (entry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    ipAddress = entry.AddressList[i];
                    return ipAddress;
                }
            }

            // Reached only when no acceptable address was found, and ipAddress is null on every
            // path that gets here.
            return ipAddress;
        }

        internal static int GetSocketExceptionErrorCode(SocketException E)
        {

            // SocketError values equal the Winsock numbers, so the result can be compared with the
            // WSAE and SB_SOCKET_ERROR_CODE constants; for example, SocketError.TimedOut gives
            // 10060.
            int result = (int)E.SocketErrorCode;
            return result;
        }	// function GetSocketExceptionErrorCode 
    }
}
