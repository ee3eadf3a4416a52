using SBUtils;

/*
 * SecureBlackbox WebSocket common constants
 */

namespace SBWebSocketCommon
{
	// Prepared message types.
	public enum TSBMsgType
	{
		/// <summary>
		/// wmtNone is the zero value, so a default-initialized TSBMsgType means no prepared type.
		/// </summary>
		wmtNone,
		wmtBinary,
		wmtText
	}

	/// <summary>
	/// The constants mirror the enum members so they can be used without qualifying TSBMsgType. The
	/// flag constants FIN_FLAG and MASK_FLAG share the value 128 because they apply to different
	/// header bytes: the first byte and the second byte.
	/// </summary>
	public class __Global
	{
		public const TSBMsgType wmtNone = TSBMsgType.wmtNone;
		public const TSBMsgType wmtBinary = TSBMsgType.wmtBinary;
		public const TSBMsgType wmtText = TSBMsgType.wmtText;
		// WebSocket version.
		public const int WS_VERSION = 13;
		// WebSocket version as string.
		public const string WS_VERSION_STR = "13";
		// Default frame len.
		public const int DEFAULT_FRAME_LEN = 1024;
		// The role of component is client.
		public const int WS_MODE_CLIENT = 0;
		// The role of component is server.
		public const int WS_MODE_SERVER = 1;
		// The close message that is sent when the connection has been closed
		// without any problem.
		public const int WS_NO_CLOSE_DESC = (-1);
		// The message was successfully sent/received.
		public const int WS_STATUS_OK = 1000;
		// Endpoint is going away.
		public const int WS_STATUS_GOING_AWAY = 1001;
		// Protocol error happened during the connection.
		public const int WS_STATUS_PROTOCOL_ERROR = 1002;
		// The data cannot be accepted.
		public const int WS_STATUS_CANT_ACCEPT_DATA = 1003;
		// Reserved.
		public const int WS_STATUS_RESERVED = 1004;
		// No status code was sent.
		public const int WS_STATUS_NO_STATUS_CODE = 1005;
		// TCP connection was closed abnormally.
		public const int WS_STATUS_CONN_CLOSED_ABNORMALLY = 1006;
		// Data is inconsistent.
		public const int WS_STATUS_NOT_CONSISTENT_DATA = 1007;
		// An attempt to violate WebSocket policy had been detected.
		public const int WS_STATUS_POLICY_VIOLATION = 1008;
		// Data was too huge to be send.
		public const int WS_STATUS_TOO_BIG_MESSAGE = 1009;
		// Unnegotiated client extensions.
		public const int WS_STATUS_CLIENT_EXTENSIONS_EXPECTED = 1010;
		// The server tried to perform an unexpected operation.
		public const int WS_STATUS_UNEXPECTED = 1011;
		// TLS handshake failure.
		public const int WS_STATUS_TLS_HANDSHAKE_FAILURE = 1015;
		// Continuation frame.
		public const int WS_OP_CONTINUATION = 0;
		// Text frame.
		public const int WS_OP_TEXT = 1;
		// Binary frame.
		public const int WS_OP_BINARY = 2;
		// Close frame.
		public const int WS_OP_CLOSE = 8;
		// Ping frame.
		public const int WS_OP_PING = 9;
		// Pong frame.
		public const int WS_OP_PONG = 10;
		// Internal resource string
		internal const string SClosing = "The connection is being closed";
		internal const string SNotActive = "Connection is already closed";
		// Internal, do not use.
		internal const int FIN_FLAG = 128;
		// Internal, do not use.
		internal const int RSV1_FLAG = 64;
		// Internal, do not use.
		internal const int RSV2_FLAG = 32;
		// Internal, do not use.
		internal const int RSV3_FLAG = 16;
		// Internal, do not use.
		internal const int MASK_FLAG = 128;
	}

	/// <summary>
	/// Derives from __Global, so every constant here is also reachable through Unit.
	/// </summary>
	public class Unit : __Global
	{
	}
}
