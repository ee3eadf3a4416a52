/*
 * Shared POP3 client definitions: a message-ID record, constant aliases for CAPA modes, log
 * directions and session states, numeric error codes with their message texts, authorization flag
 * bits, and low-level helpers. Each error code is a facility value plus a protocol flag plus an
 * ordinal. The format strings carry %s or %d slots, which the EElPOP3Error overloads that take
 * parameters fill in. CRLFPos scans a byte buffer for the CR LF pair that ends a line.
 * CompareSASLLists calls CompareSASLValues to rank the client's name=value mechanism entries by
 * value, and keeps only the ones the server list also contains, in that order.
 */
using System;
using SBPOP3Client;

namespace SBPOP3Client
{
	/// <summary>
	/// Pairs a message Index with its ID string. Dispose hands ID by ref to ReleaseString, and
	/// because this is a struct, that acts only on the copy Dispose is called on.
	/// </summary>
	public struct TSBPOP3MessageID : IDisposable
	{
		public int Index;
		public string ID;

		public void Dispose()
		{
			SBUtils.__Global.ReleaseString(ref ID);
		}
	}

	public class __Global
	{

		/// <summary>
		/// These are constant aliases of the enum members, so the plain names can be used through
		/// __Global or through Unit.
		/// </summary>
		public const TSBPOP3AutoCAPAMode capaNone = TSBPOP3AutoCAPAMode.capaNone;

		public const TSBPOP3AutoCAPAMode capaOnConnect = TSBPOP3AutoCAPAMode.capaOnConnect;

		public const TSBPOP3AutoCAPAMode capaOnLogin = TSBPOP3AutoCAPAMode.capaOnLogin;

		public const TSBPOP3AutoCAPAMode capaBoth = TSBPOP3AutoCAPAMode.capaBoth;

		public const TSBPOP3LogDirection popSent = TSBPOP3LogDirection.popSent;

		public const TSBPOP3LogDirection popReceived = TSBPOP3LogDirection.popReceived;

		public const TSBPOP3State popAuthorization = TSBPOP3State.popAuthorization;

		public const TSBPOP3State popTransaction = TSBPOP3State.popTransaction;

		public const TSBPOP3State popUpdate = TSBPOP3State.popUpdate;

		/// <summary>
		/// Each SB_POP3_ERROR_* code below is this facility plus ERROR_POP3_PROTOCOL_ERROR_FLAG
		/// plus an ordinal from 1 to 21. For example, SB_POP3_ERROR_NOT_CONNECTED is 0x1a000 +
		/// 0x800 + 1 = 0x1a801, and SB_POP3_ERROR_LIST_INFO_FAILED is 0x1a815. A new code needs the
		/// next unused ordinal to stay distinct.
		/// </summary>
		public const int ERROR_FACILITY_POP3 = 0x1a000;

		public const int ERROR_POP3_PROTOCOL_ERROR_FLAG = 0x800;

		public const int SB_POP3_ERROR_NOT_CONNECTED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 1;

		public const int SB_POP3_ERROR_ALREADY_CONNECTED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 2;

		public const int SB_POP3_ERROR_INVALID_STATE = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 3;

		public const int SB_POP3_ERROR_INVALID_LENGTH = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 4;

		public const int SB_POP3_ERROR_SMALL_LENGTH = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 5;

		public const int SB_POP3_ERROR_NO_ADDRESS = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 6;

		public const int SB_POP3_ERROR_EMPTY_REPLY = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 7;

		public const int SB_POP3_ERROR_INVALID_REPLY = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 8;

		public const int SB_POP3_ERROR_INSUFFICIENT_BUFFER = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 9;

		public const int SB_POP3_ERROR_TOO_LONG_LINE = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 10;

		public const int SB_POP3_ERROR_AUTHORIZATION_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 11;

		public const int SB_POP3_ERROR_MESSAGE_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 12;

		public const int SB_POP3_ERROR_DELETE_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 13;

		public const int SB_POP3_ERROR_MAILBOX_INFO_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 14;

		public const int SB_POP3_ERROR_CAPABILITIES_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 15;

		public const int SB_POP3_ERROR_SSL_SESSION_FAILURE = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 16;

		public const int SB_POP3_ERROR_ID_INFO_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 17;

		public const int SB_POP3_ERROR_ALLID_INFO_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 18;

		public const int SB_POP3_ERROR_TOP_INFO_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 19;

		public const int SB_POP3_ERROR_SIZE_INFO_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 20;

		public const int SB_POP3_ERROR_LIST_INFO_FAILED = ERROR_FACILITY_POP3 + ERROR_POP3_PROTOCOL_ERROR_FLAG + 21;

		/// <summary>
		/// The authorization values are separate bits (1, 2, 4), so several can be OR-ed into one
		/// short. For example, popUser | popSASL = 5, and value &amp; popAPOP tests a single one.
		/// </summary>
		public const short popUser = 1;

		public const short popAPOP = 2;

		public const short popSASL = 4;

		internal const string SPOP3ErrorNotConnected = "Cannot perform this operation on closed connection";

		internal const string SPOP3ErrorAlreadyConnected = "Cannot perform this operation on open connection";

		internal const string SPOP3ErrorInvalidLength = "Line length cannot be lesst then 1000 octets";

		internal const string SPOP3ErrorSmallLength = "Buffer of the specified size cannot hold the already received data";

		internal const string SPOP3ErrorNoServerAddress = "No POP3 server address specified";

		internal const string SPOP3ErrorEmptyReply = "Server reply cannot be empty";

		internal const string SPOP3ErrorInsufficientBuffer = "Insufficient buffer space";

		internal const string SPOP3ErrorTooLongLine = "Server response contains too long line";

		internal const string SPOP3ErrorNoApplicableSaslMechanisms = "No SASL mechanisms supported by both the client and the server";

		internal const string SPOP3ErrorNoAuthEnabled = "No authorization method allowed. At least one authorization method required";

		/// <summary>
		/// From here on the texts are format strings with %s and %d slots. They go to EElPOP3Error
		/// as AMessageFormat with matching Param arguments, as RaiseInvalidStateError does with a
		/// state name. SPOP3ErrorMessageFailed, with %d before %s, fits the overload that takes an
		/// int Param1 and a string Param2.
		/// </summary>
		internal const string SPOP3ErrorMailboxInfoFailed = "Failed to get mailbox information. Server says: %s";

		internal const string SPOP3ErrorInvalidState = "This operation is not allowed in the current state: %s";

		internal const string SPOP3ErrorInvalidReply = "Invalid format of server reply: %s";

		internal const string SPOP3ErrorAuthorizationFailed = "Authorization failed. Server says: %s";

		internal const string SPOP3ErrorMessageFailed = "Failed to retrive the message #%d. Server says: %s";

		internal const string SPOP3ErrorDeleteFailed = "Failed to delete the message #%d. Server says: %s";

		internal const string SPOP3ErrorCapabilitiesFailed = "Failed to get capabilities. Server says: %s";

		internal const string SPOP3ErrorSSLSessionFailure = "Failed to establish SSL session. Server says: %s";

		internal const string SPOP3ErrorIdInfoFailed = "Failed to get ID of message #%d. Server says: %s";

		internal const string SPOP3ErrorAllIdInfoFailed = "Failed to get all IDs. Server says: %s";

		internal const string SPOP3ErrorTOPInfoFailed = "Failed to get header of message #%d. Server says: %s";

		internal const string SPOP3ErrorLISTInfoFailed = "Failed to get size list. Server says: %s";

		internal const int EXPIRE_NEVER = -1;

		/// <summary>
		/// A static counter shared by the whole process; TickCounter adds one to it per call with a
		/// plain increment.
		/// </summary>
		internal static long G_TickCounter = 0L;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}
		//  <summary>
		//  Searches for a CR LF sequence in the buffer, starting with the specified position.
		//  </summary>
		internal static int CRLFPos(byte[] Buffer, int StartIndex, int Count)
		{
			int a, b;
			int result = -1;
			// A null buffer counts as length 0, so it fails the StartIndex test below and yields
			// -1.
			a = (Buffer != null ? Buffer.Length : 0);
			// A start outside the buffer, or fewer than two bytes to scan, cannot hold a CR LF
			// pair.
			if (StartIndex < 0 || StartIndex >= a || Count < 2)
			{
				return result;
			}
			b = StartIndex + Count;
			// An end past the buffer is clamped to the buffer length. So is a negative end, which
			// comes from int overflow of StartIndex + Count.
			if (b > a || b < 0)
			{
				b = a;
			}
			// Pulling the end back by two makes LastIndex the last position whose next byte still
			// lies in the window. For example, a 10-byte buffer scanned from 0 gives b = 10 then
			// 8, so positions 0 to 8 are tested and Buffer[9] is the last byte read.
			b -= 2;
			int LastIndex = b;
			result = StartIndex;
			if (result <= LastIndex)
			{
				// This turns LastIndex into an exclusive bound for the do-while, so the position
				// equal to the original LastIndex is still tested.
				LastIndex++;
				do
				{
					// Returns the position of the CR (13) whose next byte is LF (10); a lone CR or
					// LF is passed over.
					if (Buffer[result] == 13 && Buffer[result + 1] == 10)
					{
						return result;
					}
					result++;
				} while (!(result == LastIndex));
			}
			result = -1;
			return result;
		}
		//  <summary>
		//  Searches for a CR LF sequence in the buffer, starting with the specified position.
		//  </summary>
		internal static int CRLFPos(byte[] Buffer, int StartIndex)
		{
			int a;
			// Scans from StartIndex to the end of the buffer. For a null buffer the count comes
			// out negative, and the main overload rejects that as well.
			a = CRLFPos(Buffer, StartIndex, (Buffer != null ? Buffer.Length : 0) - StartIndex);
			return a;
		}
		//  <summary>
		//  Searches for a CR LF sequence in the buffer.
		//  </summary>
		internal static int CRLFPos(byte[] Buffer)
		{
			int a;
			a = CRLFPos(Buffer, 0, Buffer != null ? Buffer.Length : 0);
			return a;
		}

		/// <summary>
		/// Always throws an EElPOP3Error with the invalid-state code, naming the given state; it
		/// never returns normally.
		/// </summary>
		internal static void RaiseInvalidStateError(TSBPOP3State State)
		{
			// The name is picked by the integer value of State, so names match only while the
			// enum's values are 0, 1 and 2 in this order. Any other value fails the array lookup
			// with IndexOutOfRangeException before the POP3 error is built.
			string[] StateNames = new[] {
				"AUTHORIZATION",
				"TRANSACTION",
				"UPDATE"
			};
			throw new EElPOP3Error(SB_POP3_ERROR_INVALID_STATE, SPOP3ErrorInvalidState, StateNames[(int)State]);
		}

		internal static bool CompareSASLValues(SBStringList.TElStringList CompareList, int I, int K)
		{
			int Value1, Value2, Pos1, Pos2;
			string S1, S2;
			bool result = false;
			S1 = CompareList[I];
			S2 = CompareList[K];
			Pos1 = SBStrUtils.__Global.StringIndexOf(S1, '=');
			Pos2 = SBStrUtils.__Global.StringIndexOf(S2, '=');
			S1 = SBStrUtils.__Global.StringSubstring(S1, Pos1 + 1);
			S2 = SBStrUtils.__Global.StringSubstring(S2, Pos2 + 1);
			// StrToIntDef yields -1 for text that is not a number. So an entry with no numeric
			// value, or with an explicit -1, never compares greater and is never beaten.
			Value1 = SBStrUtils.__Global.StrToIntDef(S1, -1);
			Value2 = SBStrUtils.__Global.StrToIntDef(S2, -1);
			if (Value1 != -1 && Value2 != -1)
			{
				if (Value1 > Value2)
				{
					result = true;
				}
			}
			SBUtils.__Global.ReleaseString(ref S1);
			SBUtils.__Global.ReleaseString(ref S2);
			return result;
		}

		/// <summary>
		/// Returns the names of the client's mechanisms that also occur in ServerList, ordered from
		/// highest value to lowest. The result stays null when none match.
		/// </summary>
		internal static string[] CompareSASLLists(SBStringList.TElStringList ClientList, SBStringList.TElStringList ServerList)
		{
			int i, J, K;
			string S;
			string[] result = default;
			// Works on a copy so that the RemoveAt calls below do not empty the caller's
			// ClientList.
			SBStringList.TElStringList TempList = new SBStringList.TElStringList();
			try
			{
				TempList.Assign(ClientList);
				K = 1;
				// Each pass removes exactly one entry, so the loop runs once per client entry and
				// then stops.
				while (TempList.Count > 0)
				{
					// A linear scan finds the highest-valued entry; ties keep the earliest index
					// because the comparison is strict. For example, client ["PLAIN=1",
					// "CRAM-MD5=5", "LOGIN=3"] with server [PLAIN, CRAM-MD5] picks CRAM-MD5, then
					// LOGIN (dropped), then PLAIN, giving [CRAM-MD5, PLAIN]. An entry without a
					// number that stands at index 0 is picked in that pass.
					J = 0;
					int LastIndex = TempList.Count - 1;
					i = 0;
					if (i <= LastIndex)
					{
						LastIndex++;
						do
						{
							if (CompareSASLValues(TempList, i, J))
							{
								J = i;
							}
							i++;
						} while (!(i == LastIndex));
					}
					// The chosen entry's name, not the whole name=value text, is what ServerList
					// is searched for.
					S = TempList.Name(J);
					if (ServerList.IndexOf(S) >= 0)
					{
						// K is the next result length, so the array grows by one slot per match
						// and the new name goes in the last slot.
						SBUtils.__Global.SetLength(ref result, K);
						result[K - 1] = S;
						K++;
					}
					SBUtils.__Global.ReleaseString(ref S);
					// The chosen entry is removed whether or not the server listed it.
					TempList.RemoveAt(J);
				}
			}
			finally
			{
				// FreeAndNil takes an object by ref, so the list goes through an object-typed
				// temporary and the cleared reference is cast back.
				object TempListTemp = TempList;
				SBUtils.__Global.FreeAndNil(ref TempListTemp);
				TempList = (SBStringList.TElStringList)TempListTemp;
			}
			return result;
		}
	}



	/// <summary>
	/// Exception type for POP3 errors. Each constructor passes its arguments unchanged to the
	/// matching ESecureBlackboxError constructor, including the format overloads that take up to
	/// four parameters.
	/// </summary>
	public class EElPOP3Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPOP3Error(string AMessage) : base(AMessage)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPOP3Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPOP3Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPOP3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPOP3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPOP3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPOP3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPOP3Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Adds no members; through inheritance, the same constants and helpers can be reached under
	/// the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}
}
