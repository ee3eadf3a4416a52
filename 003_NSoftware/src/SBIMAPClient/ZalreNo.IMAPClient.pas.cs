/*
 * Supplies the shared pieces of an IMAP client: enum aliases, bit-flag and error-code constants,
 * message templates, byte and string helpers, the EElIMAPError exception, and two worker threads
 * that drive the idle cycle. The helpers are static on __Global, which Unit inherits, so derived
 * code can call them unqualified. TElIMAPIdleThread and TElIMAPTimeoutThread each work with their
 * owner through a pair of manual-reset events: the owner sets Start to begin a round, and the
 * thread either signals Stop or waits on it to end that round. The idle thread reads server
 * responses through its TElIMAPClient and reports them via DoOnIdle. The timeout thread calls the
 * client's TryIdle once FIdleTimeout seconds pass without a Stop.
 */
using System;
using System.Threading;

namespace SBIMAPClient
{
	/// <summary>
	/// Static holder for constants and helper routines; it has no instance members, so all state
	/// here is process-wide.
	/// </summary>
	public class __Global 
	{
			/// <summary>
			/// Each of these repeats an enum member under its own name, so code inheriting from
			/// __Global, such as Unit, can use it without the enum prefix.
			/// </summary>
			public const TSBIMAPLogDirection imapSent = TSBIMAPLogDirection.imapSent;
public const TSBIMAPLogDirection imapReceived = TSBIMAPLogDirection.imapReceived;
public const TSBIMAPAutoCAPAMode capaNone = TSBIMAPAutoCAPAMode.capaNone;
public const TSBIMAPAutoCAPAMode capaOnConnect = TSBIMAPAutoCAPAMode.capaOnConnect;
public const TSBIMAPAutoCAPAMode capaOnLogin = TSBIMAPAutoCAPAMode.capaOnLogin;
public const TSBIMAPAutoCAPAMode capaBoth = TSBIMAPAutoCAPAMode.capaBoth;
public const TSBIMAPState imapNotAuthenticated = TSBIMAPState.imapNotAuthenticated;
public const TSBIMAPState imapAuthenticated = TSBIMAPState.imapAuthenticated;
public const TSBIMAPState imapSelected = TSBIMAPState.imapSelected;
public const TSBIMAPToken imapUnknownToken = TSBIMAPToken.imapUnknownToken;
public const TSBIMAPToken imapOkToken = TSBIMAPToken.imapOkToken;
public const TSBIMAPToken imapOkFinalToken = TSBIMAPToken.imapOkFinalToken;
public const TSBIMAPToken imapBadToken = TSBIMAPToken.imapBadToken;
public const TSBIMAPToken imapBadFinalToken = TSBIMAPToken.imapBadFinalToken;
public const TSBIMAPToken imapNoToken = TSBIMAPToken.imapNoToken;
public const TSBIMAPToken imapNoFinalToken = TSBIMAPToken.imapNoFinalToken;
public const TSBIMAPToken imapPreAuthToken = TSBIMAPToken.imapPreAuthToken;
public const TSBIMAPToken imapByeToken = TSBIMAPToken.imapByeToken;
public const TSBIMAPToken imapContinueToken = TSBIMAPToken.imapContinueToken;
public const TSBIMAPToken imapCapabilityToken = TSBIMAPToken.imapCapabilityToken;
public const TSBIMAPToken imapListToken = TSBIMAPToken.imapListToken;
public const TSBIMAPToken imapLSubToken = TSBIMAPToken.imapLSubToken;
public const TSBIMAPToken imapStatusToken = TSBIMAPToken.imapStatusToken;
public const TSBIMAPToken imapSearchToken = TSBIMAPToken.imapSearchToken;
public const TSBIMAPToken imapFlagsToken = TSBIMAPToken.imapFlagsToken;
public const TSBIMAPToken imapExistsToken = TSBIMAPToken.imapExistsToken;
public const TSBIMAPToken imapRecentToken = TSBIMAPToken.imapRecentToken;
public const TSBIMAPToken imapExpungeToken = TSBIMAPToken.imapExpungeToken;
public const TSBIMAPToken imapFetchToken = TSBIMAPToken.imapFetchToken;
public const TSBIMAPToken imapUidNextToken = TSBIMAPToken.imapUidNextToken;
public const TSBIMAPToken imapUidNotSticky = TSBIMAPToken.imapUidNotSticky;
public const TSBIMAPToken imapUidValidToken = TSBIMAPToken.imapUidValidToken;
public const TSBIMAPToken imapUnseenToken = TSBIMAPToken.imapUnseenToken;
public const TSBIMAPToken imapReadOnlyToken = TSBIMAPToken.imapReadOnlyToken;
public const TSBIMAPToken imapReadWriteToken = TSBIMAPToken.imapReadWriteToken;
public const TSBIMAPToken imapPermanentFlagsToken = TSBIMAPToken.imapPermanentFlagsToken;
public const TSBIMAPToken imapTrycreateToken = TSBIMAPToken.imapTrycreateToken;
public const TSBIMAPToken imapAppendUidToken = TSBIMAPToken.imapAppendUidToken;
public const TSBIMAPToken imapCopyUidToken = TSBIMAPToken.imapCopyUidToken;
public const TSBIMAPToken imapAlertToken = TSBIMAPToken.imapAlertToken;
public const TSBIMAPToken imapBadcharsetToken = TSBIMAPToken.imapBadcharsetToken;
public const TSBIMAPToken imapParseToken = TSBIMAPToken.imapParseToken;
public const TElIMAPFetchResponseItemType imapFetchUunknown = TElIMAPFetchResponseItemType.imapFetchUunknown;
public const TElIMAPFetchResponseItemType imapFetchUid = TElIMAPFetchResponseItemType.imapFetchUid;
public const TElIMAPFetchResponseItemType imapFetchEnvelope = TElIMAPFetchResponseItemType.imapFetchEnvelope;
public const TElIMAPFetchResponseItemType imapFetchFlags = TElIMAPFetchResponseItemType.imapFetchFlags;
public const TElIMAPFetchResponseItemType imapFetchInternaldate = TElIMAPFetchResponseItemType.imapFetchInternaldate;
public const TElIMAPFetchResponseItemType imapFetchRfc822 = TElIMAPFetchResponseItemType.imapFetchRfc822;
public const TElIMAPFetchResponseItemType imapFetchRfc822Header = TElIMAPFetchResponseItemType.imapFetchRfc822Header;
public const TElIMAPFetchResponseItemType imapFetchRfc822Size = TElIMAPFetchResponseItemType.imapFetchRfc822Size;
public const TElIMAPFetchResponseItemType imapFetchRfc822Text = TElIMAPFetchResponseItemType.imapFetchRfc822Text;
public const TSBIMAPStoreFlagsOperation imapReplaceFlags = TSBIMAPStoreFlagsOperation.imapReplaceFlags;
public const TSBIMAPStoreFlagsOperation imapAddFlags = TSBIMAPStoreFlagsOperation.imapAddFlags;
public const TSBIMAPStoreFlagsOperation imapRemoveFlags = TSBIMAPStoreFlagsOperation.imapRemoveFlags;
/// <summary>
/// Each SB_IMAP_ERROR code below is ERROR_FACILITY_IMAP plus ERROR_IMAP_PROTOCOL_ERROR_FLAG plus an
/// index: 90112 + 2048 = 92160, so SB_IMAP_ERROR_NOT_CONNECTED is 92160 + 1 and
/// SB_IMAP_ERROR_AUTHORIZATION_FAILED is 92160 + 14.
/// </summary>
public const int ERROR_FACILITY_IMAP = 90112;
public const int ERROR_IMAP_PROTOCOL_ERROR_FLAG = 2048;
public const int SB_IMAP_ERROR_NOT_CONNECTED = 92161;
public const int SB_IMAP_ERROR_ALREADY_CONNECTED = 92162;
public const int SB_IMAP_ERROR_NO_ADDRESS = 92163;
public const int SB_IMAP_ERROR_FAILURE = 92164;
public const int SB_IMAP_ERROR_PROTOCOL = 92165;
public const int SB_IMAP_ERROR_NO_REPLY = 92166;
public const int SB_IMAP_ERROR_BAD_REPLY = 92167;
public const int SB_IMAP_ERROR_INVALID_LENGTH = 92168;
public const int SB_IMAP_ERROR_SMALL_LENGTH = 92169;
public const int SB_IMAP_ERROR_TOO_LONG_LINE = 92170;
public const int SB_IMAP_ERROR_TLSNOTSUPPORTED = 92171;
public const int SB_IMAP_ERROR_INVALID_STATE = 92172;
public const int SB_IMAP_ERROR_NO_SALS_MECHANISM = 92173;
public const int SB_IMAP_ERROR_AUTHORIZATION_FAILED = 92174;
/// <summary>
/// The two values 1 and 2 are distinct bits, so they can be tested alone or OR-ed into one short.
/// </summary>
public const short imapLOGIN = 1;
public const short imapSASL = 2;
/// <summary>
/// Mailbox attribute bits: each is a separate power of two, so a set of them is built with | and
/// one is tested with &amp; against a short value.
/// </summary>
public const short imapNoSelect = 1;
public const short imapNoInferiors = 2;
public const short imapMarked = 4;
public const short imapUnmarked = 8;
public const short imapHasChildren = 16;
public const short imapHasNoChildren = 32;
/// <summary>
/// Message flag bits; imapUnknownFlag is 0, so it sets no bit and an &amp; test against it always
/// yields zero.
/// </summary>
public const short imapUnknownFlag = 0;
public const short imapAnsweredFlag = 1;
public const short imapFlaggedFlag = 2;
public const short imapDeletedFlag = 4;
public const short imapSeenFlag = 8;
public const short imapDraftFlag = 16;
public const short imapSpecialFlag = 32;
public const short imapRecentFlag = 64;
/// <summary>
/// Status item bits read by FormatStatusItems, which turns each set bit into the matching item
/// name.
/// </summary>
public const short imapStatusMessages = 1;
public const short imapStatusUnseen = 2;
public const short imapStatusRecent = 4;
public const short imapStatusUidNext = 8;
public const short imapStatusUidValidity = 16;
/// <summary>
/// Equal to int.MaxValue, the largest value an int can hold.
/// </summary>
public const int imapLastMessage = 2147483647;
/// <summary>
/// 65536 bytes, that is 64 KiB.
/// </summary>
public const int imapSendBufferSize = 65536;
/// <summary>
/// Message templates for EElIMAPError; the %s and %d markers line up with the extra string or int
/// arguments of its format constructors, as RaiseInvalidStateError does with its state name.
/// </summary>
internal  const string SIMAPErrorNotConnected = "Cannot perform this operation on closed connection";
internal  const string SIMAPErrorAlreadyConnected = "Cannot perform this operation on open connection";
internal  const string SIMAPErrorInvalidLength = "Line length cannot be lesst then 1000 octets";
internal  const string SIMAPErrorSmallLength = "Buffer of the specified size cannot hold the already received data";
internal  const string SIMAPErrorNoServerAddress = "No IMAP server address specified";
internal  const string SIMAPErrorEmptyReply = "Server reply cannot be empty";
internal  const string SIMAPErrorInsufficientBuffer = "Insufficient buffer space";
internal  const string SIMAPErrorTooLongLine = "Server response contains too long line";
internal  const string SIMAPErrorNoApplicableSaslMechanisms = "No SASL mechanisms supported by both the client and the server";
internal  const string SIMAPErrorMailAssemblyFailed = "Mail message assembly failed";
internal  const string SIMAPErrorInvalidState = "This operation is not allowed in the current state: %s";
internal  const string SIMAPErrorInvalidReply = "Invalid format of server reply: %s";
internal  const string SIMAPErrorAuthorizationFailed = "Authorization failed. %sServer says: %s";
internal  const string SIMAPErrorAuthorizationProtocolError = "Protocol %s error: %s. ";
internal  const string SIMAPErrorMessageFailed = "Failed to retrive the message #%d. Server says: %s";
internal  const string SIMAPErrorDeleteFailed = "Failed to delete the message #%d. Server says: %s";
internal  const string SIMAPErrorMailboxInfoFailed = "Failed to get mailbox information. Server says: %s";
internal  const string SIMAPErrorCapabilitiesFailed = "Failed to get capabilities. Server says: %s";
internal  const string SIMAPErrorSSLSessionFailure = "Failed to establish SSL session. Server says: %s";
internal  const string SIMAPServerError = "Server has reported the error: %s";
internal  const string SIMAPServerOperationalError = "Server has reported operational error: %s";
internal  const int EXPIRE_NEVER = -1;
/// <summary>
/// Process-wide counter shared by every client; TickCounter is the only code shown that changes it.
/// </summary>
internal  static long G_TickCounter = 0;
/// <summary>
/// Adds one per call; being a long, the counter does not wrap at the int limit.
/// </summary>
internal  static void  TickCounter()
{
	G_TickCounter++;
}

/// <summary>
/// Returns the index of the CR in the first CR LF pair whose two bytes both lie in
/// Buffer[StartIndex .. StartIndex+Count-1], or -1 if there is none. A null or empty buffer, a
/// StartIndex outside the array and a Count below 2 all give -1 at once. Example: for the bytes
/// 'A','B',13,10 with StartIndex 0, Count 4 gives 2, but Count 3 gives -1 because the LF at index 3
/// falls outside the window.
/// </summary>
internal  static int CRLFPos (byte [] Buffer, int StartIndex, int Count)
{
	int P, L, Result;
	Result = -1;
	int tmp8966 = 0;
	if (Buffer != null)
		tmp8966 = ((System.Array)Buffer).Length; else
		tmp8966 = 0;
	L = tmp8966;
	if (StartIndex < 0 || StartIndex >= L || Count < 2)
		return Result;
	// An end past the buffer, or one that overflowed int and turned negative, is clamped to the
	// buffer length.
	P = StartIndex + Count;
	if (P > L || P < 0)
		P = L;
	// The last start checked is end-2, so Buffer[i+1] never reads past the window or the array.
	P -= 2;
	int stop8962 = P;
	for (int i8962 = StartIndex; i8962 <= stop8962; i8962++)
	{
		if (Buffer[i8962] == (System.Byte) (13) && Buffer[i8962 + 1] == (System.Byte) (10))
		{
			Result = i8962;
			return Result;
		}
	}
	Result = -1;
	return Result;
}

/// <summary>
/// Scans from StartIndex to the end of the buffer; a negative StartIndex still returns -1 through
/// the range check in the three-argument overload.
/// </summary>
internal  static int CRLFPos (byte [] Buffer, int StartIndex)
{
	int tmp8967 = 0;
	if (Buffer != null)
		tmp8967 = ((System.Array)Buffer).Length; else
		tmp8967 = 0;
	int Result = CRLFPos(Buffer, StartIndex, tmp8967 - StartIndex);
	return Result;
}

/// <summary>
/// Scans the whole buffer from index 0.
/// </summary>
internal  static int CRLFPos (byte [] Buffer)
{
	int tmp8968 = 0;
	if (Buffer != null)
		tmp8968 = ((System.Array)Buffer).Length; else
		tmp8968 = 0;
	int Result = CRLFPos(Buffer, 0, tmp8968);
	return Result;
}

/// <summary>
/// Always throws. The state text is taken from the array by State's integer value, so a value
/// outside 0 to 2 raises IndexOutOfRangeException instead of EElIMAPError.
/// </summary>
internal  static void  RaiseInvalidStateError (TSBIMAPState State)
{
	string[] StateStr = new string[]{"Not Authenticated", "Authenticated", "Selected"};
	throw new EElIMAPError(SB_IMAP_ERROR_INVALID_STATE, SIMAPErrorInvalidState, StateStr[(int) State]);
}

/// <summary>
/// Returns true for null or empty input; otherwise it returns false at the first character with
/// code 127 or more, so 127 itself counts as outside the accepted range.
/// </summary>
internal  static bool StringIsASCII (string Str)
{
	int i, stop8969;
	bool Result;
	Result = true;
	int tmp8969 = 0;
	if (Str != null)
		tmp8969 = Str.Length; else
		tmp8969 = 0;
	stop8969 = tmp8969 - 1;
	for (i = 0; i <= stop8969; i++)
	{
		if (Str[i] >= (System.Char) (127))
		{
			Result = false;
			break;
		}
	}
	return Result;
}

/// <summary>
/// Replaces the characters at positions 2 and 6 with CharTo when the string is longer than 10
/// characters and both positions hold CharFrom; otherwise Value comes back unchanged, null
/// included. Example with '-' to ' ': "ab-cde-fghij" becomes "ab cde fghij", rebuilt from the text
/// before index 2, the text at indexes 3 to 5, and the text from index 7 on.
/// </summary>
internal  static string ChangeTimeString (string Value, char CharFrom, char CharTo)
{
	string Result;
	int tmp8970 = 0;
	if (Value != null)
		tmp8970 = Value.Length; else
		tmp8970 = 0;
	if (tmp8970 > 10 && Value[2] == CharFrom && Value[6] == CharFrom)
		Result = SBStrUtils.__Global.StringSubstring(Value, 0, 2) + new string(CharTo, 1) + SBStrUtils.__Global.StringSubstring(Value, 3, 3) + new string(CharTo, 1) + SBStrUtils.__Global.StringSubstring(Value, 7); else
		Result = Value;
	return Result;
}

/// <summary>
/// Builds the item list for a STATUS request from the bits in Items, in a fixed order, each name
/// with a leading space; bits with no matching constant are ignored. Example: imapStatusMessages |
/// imapStatusUidNext is 9 and gives " MESSAGES UIDNEXT", while 0 gives the empty string.
/// </summary>
internal  static string FormatStatusItems (short Items)
{
	string Result;
	System.Text.StringBuilder SB;
	Result = SBStrUtils.__Global.EmptyString;
	if (Items == 0)
		return Result;
	SB = new System.Text.StringBuilder ();
	if ((Items & imapStatusMessages) != 0)
		SB.Append(" MESSAGES");
	if ((Items & imapStatusUnseen) != 0)
		SB.Append(" UNSEEN");
	if ((Items & imapStatusRecent) != 0)
		SB.Append(" RECENT");
	if ((Items & imapStatusUidNext) != 0)
		SB.Append(" UIDNEXT");
	if ((Items & imapStatusUidValidity) != 0)
		SB.Append(" UIDVALIDITY");
	Result = SB.ToString();
	return Result;
}
		}
		
	/// <summary>
	/// Exception type for the IMAP code; every constructor only forwards its arguments to the
	/// matching ESecureBlackboxError constructor, so error codes and message formatting follow that
	/// base class.
	/// </summary>
	public class EElIMAPError : SBBaseClasses.ESecureBlackboxError
	{
		
		public EElIMAPError(string AMessage) : base(AMessage)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
/// <summary>
/// Adds nothing; through inheritance it exposes every constant and static helper of __Global.
/// </summary>
public class Unit : __Global
	{
	}
	
/// <summary>
/// Holds one line of text together with a flag saying whether that line is a literal; both are
/// plain read-write properties.
/// </summary>
public class TElIMAPLiteralContext : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FLine;
		protected internal bool FIsLiteral;
		
		public TElIMAPLiteralContext (string Line) : base()
		{
			FLine = Line;
		}
		
		/// <summary>
		/// Releases the line string before the base cleanup runs.
		/// </summary>
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FLine);
			base.Destroy();
		}
		
		public string Line
		{
			get
			{
				return FLine;
			}
			set
			{
				FLine = value;
			}
		}
		
		public bool IsLiteral
		{
			get
			{
				return FIsLiteral;
			}
			set
			{
				FIsLiteral = value;
			}
		}
	}
	
/// <summary>
/// Background reader for the idle cycle. The owner calls Start to begin a round and WaitStop to
/// block until that round ends; during the round the thread reads responses and raises DoOnIdle for
/// each one that neither continues nor ends the round.
/// </summary>
public class TElIMAPIdleThread : SBThreading.TElThread
	{
		
		/// <summary>
		/// Manual-reset events: FStart opens a round and FStop marks its end; each waiter resets
		/// its event after waking, so one Set serves one round.
		/// </summary>
		protected internal System.Threading.ManualResetEvent FStart;
		protected internal System.Threading.ManualResetEvent FStop;
		protected internal TElIMAPClient FClient;
		/// <summary>
		/// Passed to every ReceiveResponse call, handed to DoOnIdle and cleared in TryCallEvents,
		/// and freed when the thread exits.
		/// </summary>
		protected internal TElIMAPIdleUpdate FUpdate;
		
		protected override void Execute()
		{
			TElIMAPIdleThread ThisObj = this;
			TSBIMAPToken Token;
			
			while (!ThisObj.Terminated)
			{
				// Blocks until Start or Destroy sets FStart; resetting it right away keeps the
				// next pass waiting for a fresh Start.
				FStart.WaitOne();
				FStart.Reset();
				
				try
				{
					while (!ThisObj.Terminated)
					{
						// FUpdate goes to ReceiveResponse, and the returned token decides below
						// whether the round goes on.
						Token = FClient.ReceiveResponse(FUpdate);
						
						if (Token == TSBIMAPToken.imapContinueToken)
							continue;
						
						// An unknown token, a final OK, NO or BAD, or BYE ends the round; any
						// other token is reported to the client below.
						if ((Token == TSBIMAPToken.imapUnknownToken) || (Token == TSBIMAPToken.imapOkFinalToken) || (Token == TSBIMAPToken.imapNoFinalToken) || (Token == TSBIMAPToken.imapBadFinalToken) || (Token == TSBIMAPToken.imapByeToken))
							break;
						
						// The client's mailbox state is copied into the update before DoOnIdle
						// runs, so the handler gets that state as it stands after ReceiveResponse
						// returns.
						FUpdate.MailBoxState.CopyFrom(FClient.MailBoxState);
						ThisObj.TryCallEvents();
					}
				}
				finally
				{
					// Set in finally, so WaitStop returns even when ReceiveResponse throws.
					FStop.Set();
				}
			}
			
			// On exit both events are set, releasing any caller still blocked on them, before the
			// events and FUpdate are freed.
			FStop.Set();
			FStart.Set();
			
			{
				object __ObjectToRelease = FStop;
				SBUtils.__Global.FreeAndNil(ref __ObjectToRelease);
				FStop = (System.Threading.ManualResetEvent) __ObjectToRelease;
			}
			
			{
				object __ObjectToRelease = FStart;
				SBUtils.__Global.FreeAndNil(ref __ObjectToRelease);
				FStart = (System.Threading.ManualResetEvent) __ObjectToRelease;
			}
			
			{
				object __ObjectToRelease = FUpdate;
				SBUtils.__Global.FreeAndNil(ref __ObjectToRelease);
				FUpdate = (TElIMAPIdleUpdate) __ObjectToRelease;
			}
		}
		
		/// <summary>
		/// The fields are assigned before Resume, so Execute starts with its events and update
		/// object in place; the thread then waits for the first Start.
		/// </summary>
		public TElIMAPIdleThread (TElIMAPClient Client) : base(true)
		{
			TElIMAPIdleThread ThisObj = this;
			FStart = new System.Threading.ManualResetEvent(false);
			FStop = new System.Threading.ManualResetEvent(false);
			FUpdate = new TElIMAPIdleUpdate();
			FClient = Client;
			
			ThisObj.Resume();
		}
		
		/// <summary>
		/// Marks the thread terminated, then sets FStart so a thread blocked at the top of Execute
		/// wakes, skips the inner loop, sets FStop and leaves.
		/// </summary>
		public void  Destroy()
		{
			TElIMAPIdleThread ThisObj = this;
			ThisObj.Terminate();
			ThisObj.Start();
		}
		
		public void  Start()
		{
			if (FStart != null)
			{
				FStart.Set();
			}
		}
		
		/// <summary>
		/// Blocks until the current round ends, then resets FStop so the next call waits for the
		/// following round; without an earlier Start it blocks until a round begins and ends, or
		/// the thread exits.
		/// </summary>
		public void  WaitStop()
		{
			if (FStop != null)
			{
				FStop.WaitOne();
				FStop.Reset();
			}
		}
		
		/// <summary>
		/// Hands FUpdate to the client's DoOnIdle and then clears it, so each event carries only
		/// what arrived since the previous one.
		/// </summary>
		public void  TryCallEvents()
		{
			FClient.DoOnIdle(FUpdate);
			FUpdate.Clear();
		}
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElIMAPIdleThread.MetaClass.Instance;
		}
		public new class MetaClass : SBThreading.TElThread.MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElIMAPIdleThread);
			}
			public Object @new(TElIMAPClient Client)
			{
				return new TElIMAPIdleThread(Client);
			}
		}
	}
	
/// <summary>
/// Timer for the idle cycle: after each Start it waits up to FIdleTimeout seconds for Stop and, if
/// none comes, calls the client's TryIdle.
/// </summary>
public class TElIMAPTimeoutThread : SBThreading.TElThread
	{
		
		protected internal System.Threading.ManualResetEvent FStart;
		protected internal System.Threading.ManualResetEvent FStop;
		protected internal TElIMAPClient FClient;
		
		protected override void Execute()
		{
			TElIMAPTimeoutThread ThisObj = this;
			bool SignalOccured;
			
			while (!ThisObj.Terminated)
			{
				
				FStart.WaitOne();
				
				FStart.Reset();
				
				// Destroy sets FStart after Terminate, so this check lets the thread leave without
				// starting a timed wait.
				if (ThisObj.Terminated)
				{
					break;
				}
				
				// The client's timeout is in seconds and is turned into milliseconds here, e.g. 30
				// gives 30000; WaitOne returns true only if Stop was set in time.
				SignalOccured = FStop.WaitOne(FClient.FIdleTimeout * 1000);
				
				// Reset so a Stop consumed here does not cut the next wait short. A Stop issued
				// while the thread waits for Start stays set, and the next timed wait then returns
				// at once without TryIdle.
				FStop.Reset();
				
				if (ThisObj.Terminated)
				{
					break;
				}
				
				// Only an elapsed timeout leads to TryIdle. Start is then set again in finally, so a
				// new round begins even if TryIdle throws. When Stop is signalled, the thread
				// returns to waiting for Start.
				if (!SignalOccured)
				{
					try
					{
						FClient.TryIdle(true, true, false);
					}
					finally
					{
						ThisObj.Start();
					}
				}
			}
			{
				object __ObjectToRelease = FStart;
				SBUtils.__Global.FreeAndNil(ref __ObjectToRelease);
				FStart = (System.Threading.ManualResetEvent) __ObjectToRelease;
			}
			
			{
				object __ObjectToRelease = FStop;
				SBUtils.__Global.FreeAndNil(ref __ObjectToRelease);
				FStop = (System.Threading.ManualResetEvent) __ObjectToRelease;
			}
		}
		
		/// <summary>
		/// Fields are set before Resume, so Execute never waits on an unassigned event.
		/// </summary>
		public TElIMAPTimeoutThread (TElIMAPClient Client) : base(true)
		{
			TElIMAPTimeoutThread ThisObj = this;
			FStart = new System.Threading.ManualResetEvent(false);
			FStop = new System.Threading.ManualResetEvent(false);
			FClient = Client;
			
			ThisObj.Resume();
		}
		
		/// <summary>
		/// Terminates, then sets Start to wake the first wait and Stop to wake the timed one, so
		/// the thread reaches a Terminated check from either point.
		/// </summary>
		public void  Destroy()
		{
			TElIMAPTimeoutThread ThisObj = this;
			ThisObj.Terminate();
			ThisObj.Start();
			ThisObj.Stop();
		}
		
		public void  Start()
		{
			if (FStart != null)
			{
				FStart.Set();
			}
		}
		
		/// <summary>
		/// Ends a pending timed wait before it elapses, so TryIdle is skipped for that round.
		/// </summary>
		public void  Stop()
		{
			if (FStop != null)
			{
				FStop.Set();
			}
		}
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return TElIMAPTimeoutThread.MetaClass.Instance;
		}
		public new class MetaClass : SBThreading.TElThread.MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			protected MetaClass()
			{
			}
			public override Type ActualType()
			{
				return typeof(TElIMAPTimeoutThread);
			}
			public Object @new(TElIMAPClient Client)
			{
				return new TElIMAPTimeoutThread(Client);
			}
		}
	}
	
/// <summary>
/// Each of these holder classes exposes one static Value field, shared by all code and threads in
/// the process; the short-typed ones have the same type as the bit constants in __Global.
/// </summary>
internal static class TElIMAPMailBoxInfos
{
	public static TElIMAPMailBoxInfo[] Value;
}
	
    // TSBIMAPMailBoxAttributes    
    internal static class TSBIMAPMailBoxAttributes
    {
        public static short Value;
    }

    // TSBIMAPMessageFlags    
    internal static class TSBIMAPMessageFlags
    {
        public static short Value;
    }

    // TSBIMAPStatusItems    
    internal static class TSBIMAPStatusItems
    {
        public static short Value;
    }

    // TElIMAPFetchResponseLines    
    internal static class TElIMAPFetchResponseLines
    {
        public static TElIMAPFetchResponseLine[] Value;
    }

    // TElIMAPFetchResponseItems    
    internal static class TElIMAPFetchResponseItems
    {
        public static TElIMAPFetchResponseItem[] Value;
    }

    // TSBIMAPMailBoxAttribute    
    internal static class TSBIMAPMailBoxAttribute
    {
        public static short Value;
    }

    // TSBIMAPMessageFlag    
    internal static class TSBIMAPMessageFlag
    {
        public static short Value;
    }

    // TSBIMAPStatusItem    
    internal static class TSBIMAPStatusItem
    {
        public static short Value;
    }
}
