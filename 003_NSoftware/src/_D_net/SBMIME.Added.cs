using System;

namespace SBMIME
{
	public partial class __Global
	{
		/// <summary>True when S has the addr-spec shape local@domain (something on both sides of one '@').</summary>
		public static bool IsEmail(string S)
		{
			if (string.IsNullOrEmpty(S))
				return false;
			int at = S.LastIndexOf('@');
			return at > 0 && at < S.Length - 1;
		}

		/// <summary>S put in double quotes (with '"' and '\' escaped) when it holds characters a header atom cannot carry; otherwise S itself.</summary>
		public static string Enquote(string S)
		{
			string Result = S;
			SetInQuotationMarks(ref Result);
			return Result;
		}
	}

	/// <summary>Field index values for TElMessageHeader.GetField: hfkCustom picks the first field of the name.</summary>
	public static class TElHeaderFieldKind
	{
		public const int hfkCustom = 0;
	}

	/// <summary>Result codes of the message-part handlers.</summary>
	public static class CONST_SBMIMEERR
	{
		public const int SBMIMEERR_OK = __Global.EL_OK;
	}
}

namespace SBBeansUtils
{
	public class __Global
	{
		/// <summary>True for the characters an unquoted local part may hold: RFC 5322 atext and the '.' between atoms.</summary>
		public static bool IsValidForAtom(char C)
		{
			return (C >= 'a' && C <= 'z') || (C >= 'A' && C <= 'Z') || (C >= '0' && C <= '9')
				|| "!#$%&'*+-/=?^_`{|}~.".IndexOf(C) >= 0;
		}
	}
}

namespace SBSocket
{
	/// <summary>TElSocket.State values (an int): 0 closed, 1 connecting, 2 created, 3 bound, 4 connected, 5 listening.</summary>
	public static class TSBSocketState
	{
		public const int ssUnconnected = 0;
		public const int ssConnecting = 1;
		public const int ssCreated = 2;
		public const int ssBound = 3;
		public const int ssConnected = 4;
		public const int ssListen = 5;
		public const int Connected = ssConnected;
	}

	/// <summary>TElSocket.SocketType values (an int): 0 stream (TCP), 1 datagram (UDP).</summary>
	public static class TSBSocketType
	{
		public const int stTCP = 0;
		public const int Stream = stTCP;
		public const int stDatagram = 1;
	}

	/// <summary>
	/// Socket states as the redirect receiver reads them: its listening socket is "closed" to a
	/// client until Accept turns it into the connected one ("active").
	/// </summary>
	public static class SocketState
	{
		public const int seClosed = TSBSocketState.ssListen;
		public const int seActive = TSBSocketState.ssConnected;
	}
}
