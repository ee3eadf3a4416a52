/*
 * Implements a POP3 mail client on top of an SSL-capable socket client. It connects and reads the
 * greeting, optionally upgrades to TLS with STLS, logs in with USER/PASS, APOP or SASL, and then
 * lists, retrieves, deletes and inspects messages. All server input flows through one byte buffer,
 * FBuffer, whose pending bytes lie between FBufferFirst and FBufferLast; ReceiveBinary finds the
 * next CRLF-terminated line there, and ReceiveLine or a CopyBinary overload consumes it. Commands
 * go out through SendCommand, which sends one line, reads one reply and classifies it with
 * ParseReply; multi-line replies are then read line by line up to a lone dot. FState gates the
 * calls: login needs the authorization state and moves to the transaction state, which every
 * mailbox operation except Reset and Undelete requires, and Close returns to authorization.
 */
using System;
using System.IO;
using System.Text;
using SBUtils;
using SBSASL;
using SBSSLCommon;
using SBTypes;

namespace SBPOP3Client {
	
	using TSBPOP3AuthorizationInt = System.Int16;
	using SBStrUtils = SBStrUtils.__Global;
	using SBUtils = SBUtils.__Global;
	using SBEncoding = SBEncoding.__Global;

	/// <summary>
	/// Members used here but not declared, such as Active, SendText, ReceiveData, StartTLS,
	/// FClient, FAddress and FPort, come from the simple SSL client base class; this class adds the
	/// POP3 dialogue and the line buffer on top of it.
	/// </summary>
	[SBTypes.PopulateAsyncMethodsAttribute(true)]
	public class TElPOP3Client : SBSimpleSSL.TElCustomSimpleSSLClient {
		/// <summary>
		/// Open sends CAPA when this is capaOnConnect or capaBoth, Login when it is capaOnLogin or
		/// capaBoth; any other value turns the automatic query off.
		/// </summary>
		protected internal TSBPOP3AutoCAPAMode FAutoCAPA;
		/// <summary>
		/// Receive buffer of MaxLineLength + 1 bytes; a complete line with its CRLF must fit inside
		/// it, or ReceiveBinary raises.
		/// </summary>
		protected internal byte[] FBuffer;
		/// <summary>
		/// FBufferFirst is the first unconsumed byte and FBufferLast is one past the last received
		/// byte, so FBufferLast - FBufferFirst bytes are pending. Consumers reset both to 0
		/// whenever they meet, giving the next read the whole buffer.
		/// </summary>
		protected internal int FBufferFirst;
		protected internal int FBufferLast;
		/// <summary>
		/// Capability flags rebuilt by InternalGetCapabilities. UIDL and USER start true from the
		/// constructor and from Close, the rest stay false until CAPA lists them, and APOP is set
		/// by Open from the greeting instead of by CAPA.
		/// </summary>
		protected internal bool FExtUIDLSupported;
		protected internal bool FExtUSERSupported;
		protected internal bool FExtAPOPSupported;
		protected internal bool FExtTOPSupported;
		protected internal bool FExtRESP_CODESSupported;
		protected internal bool FExtLOGIN_DELAYSupported;
		protected internal bool FExtEXPIRESupported;
		protected internal bool FExtIMPLEMENTATIONSupported;
		protected internal bool FExtSASLSupported;
		/// <summary>
		/// Client-side SASL selection kept as Name=priority entries; the SASLMechanism indexer adds
		/// and removes names, and LoginSASL matches them against FExtSASLMechanisms.
		/// </summary>
		protected internal SBStringList.TElStringList FSASLMechanismsList;
		/// <summary>
		/// Mechanism names from the server's CAPA SASL line, without the SASL keyword itself.
		/// </summary>
		protected internal string[] FExtSASLMechanisms;
		protected internal TSBSASLSecurityLevel FSASLSecurityLevel;
		/// <summary>
		/// Bit mask of allowed login methods: 1 runs LoginUSER, 2 LoginAPOP and 4 LoginSASL, as the
		/// switch in Login shows.
		/// </summary>
		protected internal TSBPOP3AuthorizationInt FAuthorizations;
		/// <summary>
		/// Per-method priorities; Login lets a usable method with a strictly higher number replace
		/// its first choice.
		/// </summary>
		protected internal int FAuthUserPriority;
		protected internal int FAuthApopPriority;
		protected internal int FAuthSaslPriority;
		protected internal string FPassword;
		protected internal string FUsername;
		/// <summary>
		/// -1 means no expiry count (NEVER, or no value that parsed); otherwise the non-negative
		/// count from the EXPIRE capability.
		/// </summary>
		protected internal int FExpire;
		protected internal bool FExpireUserChangeable;
		protected internal int FLoginDelay;
		protected internal string FImplementation;
		protected internal TSBSSLMode FSSLMode;
		protected internal TSBPOP3State FState;
		/// <summary>
		/// Angle-bracketed token taken from the greeting, brackets included, and hashed by
		/// LoginAPOP; null when the greeting had none, which GetExtAPOPSupported reports as no
		/// APOP.
		/// </summary>
		protected internal byte[] FTimestamp;
		protected internal bool FUseSSL;
		protected internal TSBPOP3TextLineEvent FOnCapability;
		protected internal TSBPOP3LogEvent FOnLog;
		protected internal TSBPOP3TextLineEvent FOnMessageLine;
		protected internal TSBPOP3MessageIdEvent FOnMessageID;
		protected internal TSBPOP3MessageSizeEvent FOnMessageSize;
		protected internal TSBProgressEvent FOnProgress;
		/// <summary>
		/// Each Do* helper first writes its arguments to the global dumper, only when one is
		/// installed with a non-zero level, and then raises its event if a handler is attached;
		/// with no handler nothing else happens.
		/// </summary>
		protected internal virtual void DoCapability(string Info) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoCapability", "Info: " + Info);
			}
			if (FOnCapability != null) {
				FOnCapability(this, Info);
			}
		}

		/// <summary>
		/// The event is guarded by LogNeeded instead of a null check, so a subclass overriding
		/// LogNeeded decides whether OnLog fires; an override must not return true while FOnLog is
		/// null, or the call fails.
		/// </summary>
		protected internal virtual void DoLog(TSBPOP3LogDirection Direction, string Info) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoLog", "Direction: " + SBStrUtils.IntToStr((int)Direction));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoLog", "Info: " + Info);
			}
			if (LogNeeded()) {
				FOnLog(this, Direction, Info);
			}
		}

		protected internal virtual void DoMessageLine(string Line) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageLine", "Line: " + Line);
			}
			if (FOnMessageLine != null) {
				FOnMessageLine(this, Line);
			}
		}

		protected internal void DoMessageID(int Index, string ID) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageID", "Index: " + SBStrUtils.IntToStr(Index));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageID", "ID: " + ID);
			}
			if (FOnMessageID != null) {
				FOnMessageID(this, Index, ID);
			}
		}

		protected internal void DoMessageSize(int Index, long Size) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageSize", "Index: " + SBStrUtils.IntToStr(Index));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageSize", "Size: " + SBStrUtils.IntToStr(Size));
			}
			if (FOnMessageSize != null) {
				FOnMessageSize(this, Index, Size);
			}
		}

		/// <summary>
		/// Returns the Cancel flag set by the OnProgress handler, and false when no handler is
		/// attached. The handler gets Total before Current; Total is -1 when the message size could
		/// not be learned.
		/// </summary>
		protected internal bool DoProgressCancel(long Current, long Total) {
			bool Result = false;
			if (FOnProgress != null) {
				bool Cancel;
				Cancel = false;
				FOnProgress(this, Total, Current, ref Cancel);
				Result = Cancel;
			}
			return Result;
		}

		/// <summary>
		/// Moves up to Count bytes of the current line from FBuffer into Target at StartIndex and
		/// marks them consumed.
		/// </summary>
		protected internal void CopyBinary(byte[] Target, int StartIndex, int Count) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", "Target:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", Target, 0, Target == null ? 0 : Target.Length);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", "StartIndex: " + SBStrUtils.IntToStr(StartIndex));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", "Count: " + SBStrUtils.IntToStr(Count));
			}
			if (Count == 0) {
				return;
			}
			// Count is clipped to what is buffered: with FBufferFirst 10, FBufferLast 15 and Count
			// 8, only 5 bytes are copied.
			if (Count > FBufferLast - FBufferFirst) {
				Count = FBufferLast - FBufferFirst;
			}
			// A copy that would run past the end of Target raises instead of writing part of the
			// line.
			if (StartIndex + Count > (Target == null ? 0 : Target.Length)) {
				throw new EElPOP3Error(108553, "Insufficient buffer space");
			}
			// The caller has already dropped a stuffing dot, so all Count bytes are copied.
			SBUtils.SBMove(FBuffer, FBufferFirst, Target, StartIndex, Count);
			if (LogNeeded()) {
				// The logged text leaves out the last two bytes, the line's CRLF.
				DoLog(TSBPOP3LogDirection.popReceived, SBUtils.StringOfBytes(FBuffer, FBufferFirst, Count - 2));
			}
			// Advancing FBufferFirst consumes the bytes; once nothing is pending both indices go
			// back to 0 so ReceiveBinary can refill from the start.
			FBufferFirst += Count;
			if (FBufferFirst == FBufferLast) {
				FBufferFirst = 0;
				FBufferLast = 0;
			}
		}

		/// <summary>
		/// Stream variant used by the stream retrieval paths, which pass the whole line including
		/// any stuffing dot; this method removes that dot itself.
		/// </summary>
		protected internal void CopyBinary(Stream Target, int Count) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				if (Target != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", "Target:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", Target);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary", "Count: " + SBStrUtils.IntToStr(Count));
			}
			if (Count == 0) {
				return;
			}
			if (Count > FBufferLast - FBufferFirst) {
				Count = FBufferLast - FBufferFirst;
			}
			// A line starting with '.' (byte 46) is dot-stuffed, so its first byte is skipped:
			// '..x' plus CRLF reaches the stream as '.x' plus CRLF. FBufferFirst still advances by
			// the full Count, dot included.
			if (FBuffer[FBufferFirst] == 46) {
				Target.Write(FBuffer, FBufferFirst + 1, Count - 1);
			}
			else {
				Target.Write(FBuffer, FBufferFirst, Count);
			}
			if (LogNeeded()) {
				DoLog(TSBPOP3LogDirection.popReceived, SBUtils.StringOfBytes(FBuffer, FBufferFirst, Count - 2));
			}
			FBufferFirst += Count;
			if (FBufferFirst == FBufferLast) {
				FBufferFirst = 0;
				FBufferLast = 0;
			}
		}

		/// <summary>
		/// Sends CAPA and, on +OK, rebuilds the capability flags from the listed lines up to the
		/// lone dot. With RaiseOnFailure false a -ERR reply only returns false and leaves the
		/// earlier flags as they were; with true it raises with the server's text.
		/// </summary>
		protected internal bool InternalGetCapabilities(bool RaiseOnFailure) {
			bool Result = true;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "InternalGetCapabilities", "RaiseOnFailure: " + SBUtils.SBBoolToStr(RaiseOnFailure));
			}
			string Reason;
			int i;
			string[] Tokens;
			Result = SendCommand("CAPA", out Reason);

			if (!Result) {
				if (!RaiseOnFailure) {
					return Result;
				}
				throw new EElPOP3Error(108559, "Failed to get capabilities. Server says: %s", Reason);
			}
			// Flags are cleared only after a successful CAPA, so any capability missing from this
			// reply reads as unsupported afterwards. APOP is left alone because it comes from the
			// greeting.
			FExtUIDLSupported = false;
			FExtUSERSupported = false;
			FExtTOPSupported = false;
			FExtRESP_CODESSupported = false;
			FExtLOGIN_DELAYSupported = false;
			FExtEXPIRESupported = false;
			FExpire = -1;
			FExpireUserChangeable = false;
			FExtIMPLEMENTATIONSupported = false;
			FExtSASLSupported = false;
			while (true) {
				Reason = ReceiveLine();
				if (Reason == ".") {
					break;
				}
				// Every listed line reaches OnCapability before it is matched; a line matching no
				// known keyword changes no flag.
				DoCapability(Reason);
				if (SBStrUtils.StringEquals(Reason, "USER", true)) {
					FExtUSERSupported = true;
				}
				else if (SBStrUtils.StringEquals(Reason, "UIDL", true)) {
					FExtUIDLSupported = true;
				}
				else if (SBStrUtils.StringEquals(Reason, "TOP", true)) {
					FExtTOPSupported = true;
				}
				else if (SBStrUtils.StringEquals(Reason, "RESP-CODES", true)) {
					FExtRESP_CODESSupported = true;
				}
				else if (SBStrUtils.StringStartsWith(Reason, "LOGIN-DELAY ", true)) {
					FExtLOGIN_DELAYSupported = true;
					// Index 11 is the space after the 11-character keyword, which the trim
					// removes: 'LOGIN-DELAY 900' yields 900. A value that does not parse becomes
					// 0.
					FLoginDelay = SBStrUtils.StrToIntDef(SBStrUtils.StringTrim(SBStrUtils.StringSubstring(Reason, 11)), 0);
				}
				else if (SBStrUtils.StringStartsWith(Reason, "EXPIRE ", true)) {
					// With two tokens, 'EXPIRE NEVER' keeps FExpire at -1 and 'EXPIRE 60' stores
					// 60. With three or more, 'EXPIRE 30 USER' stores 30 and sets the
					// user-changeable flag.
					Tokens = SBStrUtils.StringSplit(Reason, ' ', true);
					if ((Tokens == null ? 0 : Tokens.Length) == 2) {
						if (SBStrUtils.StringEquals(Tokens[1], "NEVER", true)) {
							FExpire = -1;
						}
						else if (SBStrUtils.TryStrToInt(Tokens[1], out i) && i >= 0) {
							FExpire = i;
						}
						// For 'EXPIRE NEVER', FExpire is -1 and the FExpire == -1 test marks the
						// capability supported.
						FExtEXPIRESupported = FExpire < 0 ? FExpire == -1 : true;
					}
					else if ((Tokens == null ? 0 : Tokens.Length) >= 3) {
						if (SBStrUtils.TryStrToInt(Tokens[1], out i) && i >= 0) {
							FExpire = i;
						}
						if (SBStrUtils.StringEquals(Tokens[2], "USER", true)) {
							FExpireUserChangeable = true;
						}
						// When the count did not parse, the capability counts as supported only if
						// USER was given.
						FExtEXPIRESupported = FExpire < 0 ? FExpireUserChangeable == true : true;
					}
					SBUtils.ReleaseArray(ref Tokens);
				}
				else if (SBStrUtils.StringStartsWith(Reason, "IMPLEMENTATION ", true)) {
					FExtIMPLEMENTATIONSupported = true;
					// 'IMPLEMENTATION ' has 15 characters; index 14 is its space, which the trim
					// strips together with any trailing blanks.
					FImplementation = SBStrUtils.StringTrim(SBStrUtils.StringSubstring(Reason, 14));
				}
				else if (SBStrUtils.StringStartsWith(Reason, "SASL ", true)) {
					FExtSASLSupported = true;
					Tokens = SBStrUtils.StringSplit(Reason, ' ', true);
					// One slot fewer than the tokens, because token 0 is the SASL keyword: 'SASL
					// PLAIN LOGIN' stores PLAIN and LOGIN. A later SASL line replaces the earlier
					// list.
					SBUtils.SetLength(ref FExtSASLMechanisms, (Tokens == null ? 0 : Tokens.Length) - 1);
					for (i = 0; i <= (FExtSASLMechanisms == null ? 0 : FExtSASLMechanisms.Length) - 1; i++) {
						FExtSASLMechanisms[i] = Tokens[i + 1];
					}
					SBUtils.ReleaseArray(ref Tokens);
				}
				SBUtils.ReleaseString(ref Reason);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "InternalGetCapabilities", "Result: " + SBUtils.SBBoolToStr(Result));
			}
			return Result;
		}

		/// <summary>
		/// APOP login: the digest is MD5 over the greeting timestamp followed by the password
		/// bytes, converted to text by DigestToStr128 and sent with the user name. An empty
		/// timestamp or password adds no bytes to the hash.
		/// </summary>
		protected internal void LoginAPOP() {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "LoginAPOP", "FState: " + SBStrUtils.IntToStr((int)FState));
			}
			// Login methods run only in the authorization state.
			if (FState != TSBPOP3State.popAuthorization) {
				__Global.RaiseInvalidStateError(FState);
			}
			SBMD.TMD5Context MD5;
			byte[] Passwd;
			SBTypes.TMessageDigest128 Digest;
			string DigestStr;
			string Reason = null;
			MD5 = new SBMD.TMD5Context();
			SBMD.__Global.InitializeMD5(ref MD5);
			if (FTimestamp != null && FTimestamp.Length > 0) {
				SBMD.__Global.HashMD5(ref MD5, FTimestamp, (uint)(FTimestamp == null ? 0 : FTimestamp.Length));
			}
			Passwd = SBUtils.BytesOfString(Password);
			if (Passwd != null && Passwd.Length > 0) {
				SBMD.__Global.HashMD5(ref MD5, Passwd, (uint)(Passwd == null ? 0 : Passwd.Length));
				// The password byte copy is released right after hashing.
				SBUtils.ReleaseArray(ref Passwd, true);
			}
			Digest = SBMD.__Global.FinalizeMD5(ref MD5);
			DigestStr = SBUtils.DigestToStr128(Digest, true);
			try {
				if (!SendCommand("APOP " + Username + " " + DigestStr, out Reason)) {
					throw new EElPOP3Error(108555, "Authorization failed. Server says: %s", Reason);
				}
			}
			finally {
				SBUtils.ReleaseString(ref DigestStr);
				SBUtils.ReleaseString(ref Reason);
			}
			// The state changes to transaction only after the server accepted the command; a
			// failure above leaves it in authorization.
			FState = TSBPOP3State.popTransaction;
		}

		/// <summary>
		/// USER/PASS login. PASS is sent only after USER was accepted, and SendCommand masks the
		/// password in the log.
		/// </summary>
		protected internal void LoginUSER() {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "LoginUSER", "FState: " + SBStrUtils.IntToStr((int)FState));
			}
			if (FState != TSBPOP3State.popAuthorization) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason = null;
			try {
				if (!SendCommand("USER " + Username, out Reason)) {
					throw new EElPOP3Error(108555, "Authorization failed. Server says: %s", Reason);
				}
				SBUtils.ReleaseString(ref Reason);
				if (!SendCommand("PASS " + Password, out Reason)) {
					throw new EElPOP3Error(108555, "Authorization failed. Server says: %s", Reason);
				}
			}
			finally {
				SBUtils.ReleaseString(ref Reason);
			}
			FState = TSBPOP3State.popTransaction;
		}

		/// <summary>
		/// SASL login. It matches mechanisms, creates a SASL client for the match, sends AUTH with
		/// an optional initial response, and then answers '+ ' challenges until the client reports
		/// completion. The final +OK or -ERR decides success.
		/// </summary>
		protected internal void LoginSASL() {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "LoginSASL", "FState: " + SBStrUtils.IntToStr((int)FState));
			}
			int i;
			string[] List;
			TElSASLClient SASLClient;
			SBStringList.TElStringList AvailableSASLs;
			byte[] ServerMessage;
			byte[] ClientMessage;
			string Command;
			string Line;
			string Reason;
			object Obj;
			ServerMessage = null;
			ClientMessage = null;
			AvailableSASLs = new SBStringList.TElStringList();
			try {
				for (i = 0; i <= (FExtSASLMechanisms == null ? 0 : FExtSASLMechanisms.Length) - 1; i++) {
					AvailableSASLs.Add(FExtSASLMechanisms[i]);
				}
				// The configured list is matched against the server's advertised names through
				// CompareSASLLists; an empty match raises just below.
				List = __Global.CompareSASLLists(FSASLMechanismsList, AvailableSASLs);
			}
			finally {
				Obj = AvailableSASLs;
				SBUtils.FreeAndNil(ref Obj);
				AvailableSASLs = (SBStringList.TElStringList)Obj;
			}
			if ((List == null ? 0 : List.Length) == 0) {
				throw new EElPOP3Error(108555, "No SASL mechanisms supported by both the client and the server");
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "LoginSASL", "List:");
				if (List != null) for (i = 0; i < List.Length; i++) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "LoginSASL", List[i]);
				}
			}
			// CreateSASLClient picks the mechanism from the matched list. The same credentials are
			// offered under each property name, and the password also serves as the access token.
			SASLClient = SBSASL.__Global.CreateSASLClient(List);
			try {
				SASLClient["UserName"] = Username;
				SASLClient["Password"] = Password;
				SASLClient["AuthID"] = Username;
				SASLClient["AccessToken"] = Password;
				FSASLSecurityLevel = SASLClient.SecurityLevel;
				SBUtils.SetLength(ref ServerMessage, 0);
				SBUtils.SetLength(ref ClientMessage, 0);
				// The first ProcessChallenge runs with an empty server message to get an optional
				// initial response. Three cases follow: with no initial response a bare AUTH is
				// sent; for any mechanism other than NTLM the response goes base64-encoded on the
				// AUTH line; NTLM sends bare AUTH NTLM, waits for a '+ ' continuation and only
				// then sends its first message.
				SASLClient.ProcessChallenge(ServerMessage, out ClientMessage);
				if ((ClientMessage == null ? 0 : ClientMessage.Length) == 0) {
					Command = "AUTH " + SASLClient.MechanismName;
					SendText(Command + "\r\n");
					DoLog(TSBPOP3LogDirection.popSent, Command);
					SBUtils.ReleaseString(ref Command);			
				}
				else if (!SBStrUtils.StringEquals(SASLClient.MechanismName, "NTLM", true)) {
					Command = "AUTH " + SASLClient.MechanismName + " " + SBEncoding.Base64EncodeArray(ClientMessage, false);
					SBUtils.ReleaseArray(ref ClientMessage);
					SendText(Command + "\r\n");
					DoLog(TSBPOP3LogDirection.popSent, Command);
					SBUtils.ReleaseString(ref Command);			
				}
				else {
					Command = "AUTH NTLM";
					SendText(Command + "\r\n");
					DoLog(TSBPOP3LogDirection.popSent, Command);
					SBUtils.ReleaseString(ref Command);			
					Line = ReceiveLine();
					if (!SBStrUtils.StringStartsWith(Line, "+ ")) {
						throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Line);
					}
					Command = SBEncoding.Base64EncodeArray(ClientMessage, false);
					SendText(Command + "\r\n");
					DoLog(TSBPOP3LogDirection.popSent, Command);
					SBUtils.ReleaseString(ref Command);			
				}
				// Each continuation line starts with '+ ' and carries a base64 challenge from
				// index 2; the answer is sent base64-encoded on its own line. After the loop, the
				// last line read must be the server's +OK or -ERR.
				Line = ReceiveLine();		
				while (!SASLClient.Complete) {		
					if (!SBStrUtils.StringStartsWith(Line, "+ ")) {
						throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Line);
					}
					ServerMessage = SBEncoding.Base64DecodeArray(SBStrUtils.StringSubstring(Line, 2));
					SBUtils.ReleaseString(ref Line);
					SASLClient.ProcessChallenge(ServerMessage, out ClientMessage);
					SBUtils.ReleaseArray(ref ServerMessage);
					Command = SBEncoding.Base64EncodeArray(ClientMessage, false);
					SBUtils.ReleaseArray(ref ClientMessage);
					SendText(Command + "\r\n");
					DoLog(TSBPOP3LogDirection.popSent, Command);
					SBUtils.ReleaseString(ref Command);			
					Line = ReceiveLine();	
				}
				if (!ParseReply(Line, out Reason)) {			
					throw new EElPOP3Error(108555, "Authorization failed. Server says: %s", Reason);
				}
				FState = TSBPOP3State.popTransaction;		
				SBUtils.ReleaseString(ref Line);
				SBUtils.ReleaseString(ref Reason);
			}
			finally {
				// The SASL client is freed on every path, including failed authentication.
				Obj = SASLClient;
				SBUtils.FreeAndNil(ref Obj);
				SASLClient = (TElSASLClient)Obj;
			}
		}

		/// <summary>
		/// True when an OnLog handler is attached; callers use it to skip building log text.
		/// </summary>
		protected internal virtual bool LogNeeded() {
			bool Result = FOnLog != null;
			return Result;
		}

		/// <summary>
		/// Splits a reply into status and text: '+OK 2 320' returns true with Reason '2 320', '-ERR
		/// no such message' returns false with 'no such message', and a bare '+OK' or '-ERR'
		/// returns with an empty Reason. An empty reply, or one with neither prefix, raises.
		/// </summary>
		protected internal bool ParseReply(string Reply, out string Reason) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "ParseReply", "Reply: " + Reply);
			}
			if (SBStrUtils.StringIsEmpty(Reply)) {
				throw new EElPOP3Error(108551, "Server reply cannot be empty");
			}
			Reason = SBStrUtils.EmptyString;
			bool Result;
			if (SBStrUtils.StringStartsWith(Reply, "+OK")) {
				Result = true;
				if ((Reply == null ? 0 : Reply.Length) == 3) {
					return Result;
				}
				Reason = SBStrUtils.StringTrim(SBStrUtils.StringSubstring(Reply, 3));
			}
			else if (SBStrUtils.StringStartsWith(Reply, "-ERR")) {
				Result = false;
				if ((Reply == null ? 0 : Reply.Length) == 4) {
					return Result;
				}
				Reason = SBStrUtils.StringTrim(SBStrUtils.StringSubstring(Reply, 4));
			}
			else {
				throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reply);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "ParseReply", "Reason: " + Reason);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "ParseReply", "Result: " + SBUtils.SBBoolToStr(Result));
			}
			return Result;
		}

		/// <summary>
		/// Returns the length, CRLF included, of the next complete line at FBufferFirst, reading
		/// from the connection until one is buffered. It consumes nothing: the caller must advance
		/// FBufferFirst by the returned count, as ReceiveLine and CopyBinary do, or the same line
		/// is found again.
		/// </summary>
		protected internal int ReceiveBinary() {
			while (true) {
				int Pos;
				if (FBufferLast - FBufferFirst >= 2) {
					Pos = __Global.CRLFPos(FBuffer, FBufferFirst, FBufferLast - FBufferFirst);
					if (Pos >= 0) {
						// CRLFPos gives an absolute index into FBuffer: for 'abc' plus CRLF
						// starting at FBufferFirst 4, Pos is 7 and the result is 7 - 4 + 2 = 5.
						int Result = Pos - FBufferFirst + 2;
						return Result;
					}
				}
				// A buffer filled from index 0 with no CRLF holds a line longer than MaxLineLength
				// allows, and reading more could not complete it.
				if (FBufferLast == (FBuffer == null ? 0 : FBuffer.Length) && FBufferFirst == 0) {
					throw new EElPOP3Error(108554, "Server response contains too long line");
				}
				// With fewer than 10 free bytes at the end and consumed bytes at the front,
				// pending data slides to index 0. For a 10001-byte buffer with FBufferFirst 9995
				// and FBufferLast 10001, six bytes move to the front and up to 9995 bytes can then
				// be read.
				if ((FBuffer == null ? 0 : FBuffer.Length) - FBufferLast < 10 && FBufferFirst > 0) {
					SBUtils.SBMove(FBuffer, FBufferFirst, FBuffer, 0, FBufferLast - FBufferFirst);
					FBufferLast -= FBufferFirst;
					FBufferFirst = 0;
				}
				// The read asks for all the free space after FBufferLast, and the byte count it
				// returns extends FBufferLast.
				Pos = (FBuffer == null ? 0 : FBuffer.Length) - FBufferLast;
				Pos = ReceiveData(FBuffer, FBufferLast, Pos, false);
				FBufferLast += Pos;
			}
		}

		/// <summary>
		/// Returns the next line without its CRLF and consumes it from the buffer, CRLF included;
		/// every line read this way is passed to DoLog.
		/// </summary>
		protected internal string ReceiveLine() {
			int Count = ReceiveBinary();
			string Result = SBUtils.StringOfBytes(FBuffer, FBufferFirst, Count - 2);
			DoLog(TSBPOP3LogDirection.popReceived, Result);
			FBufferFirst += Count;
			if (FBufferFirst == FBufferLast) {
				FBufferFirst = 0;
				FBufferLast = 0;
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "ReceiveLine", "Result: " + Result);
			}
			return Result;
		}

		/// <summary>
		/// Sends one command line and reads exactly one reply line; data following a multi-line +OK
		/// stays buffered for the caller. Returns ParseReply's status, so -ERR gives false while a
		/// malformed reply raises.
		/// </summary>
		protected internal bool SendCommand(string Command, out string Reason) {
			string LogCommand = Command;
			// Any command starting with 'PASS ' is logged and dumped in masked form, while the
			// real text is still sent.
			if (SBStrUtils.StringStartsWith(Command, "PASS ", true)) {
				LogCommand = "PASS ********";
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "SendCommand", "Command: " + LogCommand);
			}
			// Needs an open connection; nothing is sent otherwise.
			if (!Active) {
				throw new EElPOP3Error(108545, "Cannot perform this operation on closed connection");
			}
			SendText(Command + "\r\n");
			DoLog(TSBPOP3LogDirection.popSent, LogCommand);
			string Line;
			Line = ReceiveLine();
			bool Result = ParseReply(Line, out Reason);
			SBUtils.ReleaseString(ref Line);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "SendCommand", "Reason: " + Reason);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "SendCommand", "Result: " + SBUtils.SBBoolToStr(Result));
			}
			return Result;
		}

		/// <summary>
		/// Upgrades the plain connection with STLS, valid only before login. After StartTLS the
		/// capabilities are queried again without raising, so the flags reflect what the server
		/// reports over the upgraded channel.
		/// </summary>
		protected internal void EstablishSSLSession() {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,"Mail", "SBPOP3Client", "TElPOP3Client", "EstablishSSLSession", "FState: " + SBStrUtils.IntToStr((int)FState));
			}
			if (FState != TSBPOP3State.popAuthorization) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("STLS", out Reason)) {
				throw new EElPOP3Error(108560, "Failed to establish SSL session. Server says: %s", Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			StartTLS();
			InternalGetCapabilities(false);
		}

		/// <summary>
		/// The buffer holds NewValue + 1 bytes: MaxLineLength 10000 allocates 10001 bytes and
		/// GetMaxLineLength reports 10000 back. After the increment, anything below 1000 raises, so
		/// values under 999 are refused.
		/// </summary>
		protected internal void SetMaxLineLength(int NewValue) {
			int OldValue;
			byte[] NewBuffer = null;
			OldValue = (FBuffer == null ? 0 : FBuffer.Length);
			NewValue++;
			if (OldValue != NewValue) {
				if (NewValue < 1000) {
					throw new EElPOP3Error(108548, "Line length cannot be lesst then 1000 octets");
				}
				// With nothing pending the buffer is simply resized and both indices reset.
				if (FBufferFirst == FBufferLast) {
					SBUtils.SetLength(ref FBuffer, NewValue);
					FBufferFirst = 0;
					FBufferLast = 0;
				}
				else {
					// Pending bytes survive a resize by moving to the front of the new buffer; a
					// buffer too small for them raises and leaves the old one in place.
					if (FBufferLast - FBufferFirst > NewValue) {
						throw new EElPOP3Error(108549, "Buffer of the specified size cannot hold the already received data");
					}
					SBUtils.SetLength(ref NewBuffer, NewValue);
					SBUtils.SBMove(FBuffer, FBufferFirst, NewBuffer, 0, FBufferLast - FBufferFirst);
					FBuffer = NewBuffer;
					NewBuffer = null;
					FBufferLast -= FBufferFirst;
					FBufferFirst = 0;
				}
			}
		}

		/// <summary>
		/// Only allowed while closed. Leaving implicit mode changes port 995 to 110, and leaving
		/// explicit mode changes port 110 to 995; any other port is kept. FClient is enabled only
		/// in implicit mode, so TLS starts with the connection there, while explicit mode starts
		/// plain and upgrades through STLS in Login.
		/// </summary>
		protected internal void SetSSLMode(TSBSSLMode Value) {
			if (Active) {
				throw new EElPOP3Error(108546, "Cannot perform this operation on open connection");
			}
			if (FSSLMode != Value) {
				if (FSSLMode == TSBSSLMode.smImplicit && Port == 995) {
					Port = 110;
				}
				else if (FSSLMode == TSBSSLMode.smExplicit && Port == 110) {
					Port = 995;
				}
				FSSLMode = Value;
				FClient.Enabled = FSSLMode == TSBSSLMode.smImplicit;
			}
		}

		/// <summary>
		/// Reports APOP from the greeting timestamp, not from FExtAPOPSupported, and raises while
		/// closed.
		/// </summary>
		protected internal bool GetExtAPOPSupported() {
			if (!Active) {
				throw new EElPOP3Error(108545, "Cannot perform this operation on closed connection");
			}
			bool Result = FTimestamp != null;
			return Result;
		}

		protected internal int GetMaxLineLength() {
			int Result = (FBuffer == null ? 0 : FBuffer.Length) - 1;
			return Result;
		}

		protected internal bool GetSSLActive() {
			bool Result = FClient.Active;
			return Result;
		}

		/// <summary>
		/// A mechanism counts as enabled when the list holds an entry with that name, whatever its
		/// priority.
		/// </summary>
		protected internal bool GetSASLMechanism(string Name) {
			int Index;
			bool Result;
			Index = FSASLMechanismsList.IndexOfName(Name);
			Result = Index != -1;
			return Result;
		}

		/// <summary>
		/// Enabling adds 'Name=0', priority 0. Enabling a name already present or disabling a
		/// missing one does nothing.
		/// </summary>
		protected internal void SetSASLMechanism(string Name, bool Value) {
			int Index;
			Index = FSASLMechanismsList.IndexOfName(Name);
			if (Index == -1 && Value) {
				FSASLMechanismsList.Add(Name + "=0");
			}
			if (Index >= 0 && !Value) {
				FSASLMechanismsList.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Reads the value after '=' and gives 0 when the name is missing or its value is not a
		/// number.
		/// </summary>
		protected internal int GetSASLMechanismPriority(string Name) {
			int Result = SBStrUtils.StrToIntDef(FSASLMechanismsList.Value(Name), 0);
			return Result;
		}

		/// <summary>
		/// Only updates names that are already enabled; the entry is removed and re-added, which
		/// moves it to the end of the list. For a missing name the value is dropped.
		/// </summary>
		protected internal void SetSASLMechanismPriority(string Name, int Value) {
			int i;
			i = FSASLMechanismsList.IndexOfName(Name);
			if (i >= 0) {
				FSASLMechanismsList.RemoveAt(i);
				FSASLMechanismsList.Add(Name + "=" + SBStrUtils.IntToStr(Value));
			}
		}

		/// <summary>
		/// Maps a single method bit to its priority; combined or unknown masks give 0.
		/// </summary>
		protected internal int GetAuthPriority(TSBPOP3AuthorizationInt Auth) {
			int Result;
			switch (Auth) {
				case 1:
					Result = FAuthUserPriority;
					break;
				case 2:
					Result = FAuthApopPriority;
					break;
				case 4:
					Result = FAuthSaslPriority;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Combined or unknown masks are ignored.
		/// </summary>
		protected internal void SetAuthPriority(TSBPOP3AuthorizationInt Auth, int Value) {
			switch (Auth) {
				case 1:
					FAuthUserPriority = Value;
					break;
				case 2:
					FAuthApopPriority = Value;
					break;
				case 4:
					FAuthSaslPriority = Value;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// True only when every bit of Auth is allowed: with only USER allowed (1), asking for 3
		/// gives 1 &amp; 3 = 1, not 3, so false. A mask of 0 always gives true.
		/// </summary>
		protected internal bool GetAuthorization(TSBPOP3AuthorizationInt Auth) {
			bool Result;
			Result = (Auth & FAuthorizations) == Auth;
			return Result;
		}

		/// <summary>
		/// Setting ORs the bits in, and clearing masks them out, leaving other bits unchanged.
		/// </summary>
		protected internal void SetAuthorization(TSBPOP3AuthorizationInt Auth, bool Value) {
			if (Value) {
				FAuthorizations |= Auth;
			}
			else {
				FAuthorizations = (TSBPOP3AuthorizationInt)(FAuthorizations & ~(TSBPOP3AuthorizationInt)Auth);
			}
		}

		/// <summary>
		/// Defaults: only USER allowed (mask 1), with priorities USER 1, APOP 2 and SASL 3, port
		/// 110 and explicit SSL mode. Assigning MaxLineLength allocates the 10001-byte receive
		/// buffer that every receive path and Close rely on.
		/// </summary>
		public TElPOP3Client() : base() {
			FAutoCAPA = TSBPOP3AutoCAPAMode.capaBoth;
			FBufferFirst = 0;
			FBufferLast = 0;
			FExtUIDLSupported = true;
			FExtUSERSupported = true;
			FTimestamp = null;
			MaxLineLength = 10000;
			FPort = 110;
			FPassword = SBStrUtils.EmptyString;
			FUsername = SBStrUtils.EmptyString;
			FImplementation = SBStrUtils.EmptyString;
			SSLMode = TSBSSLMode.smExplicit;
			FSASLMechanismsList = new SBStringList.TElStringList();
			FAuthorizations = 1;
			SetAuthPriority(1,1);
			SetAuthPriority(2,2);
			SetAuthPriority(4,3);
		}

		/// <summary>
		/// Frees the mechanism list and releases the buffers and strings, the password through the
		/// same release variant with the extra flag used for the APOP password bytes, before the
		/// base class is destroyed.
		/// </summary>
		public override void Destroy() {
			object Obj = FSASLMechanismsList;
			SBUtils.FreeAndNil(ref Obj);
			FSASLMechanismsList = (SBStringList.TElStringList)Obj;
			SBUtils.ReleaseArray(ref FBuffer);
			SBUtils.ReleaseArray(ref FTimestamp);
			SBUtils.ReleaseString(ref FPassword, true);
			SBUtils.ReleaseString(ref FUsername);
			SBUtils.ReleaseString(ref FImplementation);
			base.Destroy();
		}

		/// <summary>
		/// Unless Silent or FClient is inactive, QUIT is sent first. If QUIT throws and
		/// DefaultExceptionHandler does not ask for a rethrow, the close goes on with Silent set,
		/// as if a silent close had been requested.
		/// </summary>
		public override void Close(bool Silent = false) {
			string Reason = null;
			try {
				if (!Silent && FClient.Active) {
					try {
						SendCommand("QUIT", out Reason);
					}
					catch (Exception E) {
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;

						Silent = true;
					}
					SBUtils.ReleaseString(ref Reason);
				}
				base.Close(Silent);
			}
			finally {
				// The cleanup always runs, so a failed close still leaves the client in
				// authorization state with an empty buffer. The user's SASL mechanism selection is
				// kept for the next connection.
				FClient.Enabled = FSSLMode == TSBSSLMode.smImplicit;
				FExtUIDLSupported = true;
				FExtUSERSupported = true;
				FTimestamp = null;
				FBufferFirst = 0;
				FBufferLast = 0;
				FState = TSBPOP3State.popAuthorization;
				// Zeroes the bytes left from the session; FBuffer must already exist, as the
				// constructor ensures.
				System.Array.Clear(FBuffer, 0, FBuffer.Length);
			}
		}

		/// <summary>
		/// Marks a message for deletion with DELE; -ERR raises with the server's text. Reset can
		/// clear the marks within the same session.
		/// </summary>
		public void DeleteMessage(int Index) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("DELE " + Index.ToString(), out Reason)) {
				throw new EElPOP3Error(108557, "Failed to delete the message #%d. Server says: %s", Index, Reason);
			}
		}

		/// <summary>
		/// Public CAPA query that raises on -ERR, unlike the automatic queries in Open, Login and
		/// EstablishSSLSession; it does not check the state.
		/// </summary>
		public void GetCapabilities() {
			InternalGetCapabilities(true);
		}

		/// <summary>
		/// Parses the STAT reply text: '2 320' gives 2 messages and 320 bytes. A reply without a
		/// space, or with parts that are not numbers, raises.
		/// </summary>
		public void GetMailboxInfo(ref int Messages, ref long TotalSize) {
			string Reason = null;
			int i;
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			try {
				if (!SendCommand("STAT", out Reason)) {
					throw new EElPOP3Error(108558, "Failed to get mailbox information. Server says: %s", Reason);
				}
				i = SBStrUtils.StringIndexOf(Reason, ' ');
				if (i < 0) {
					throw new EElPOP3Error(108558, "Failed to get mailbox information. Server says: %s", Reason);
				}
				// TrimStart with an empty char array strips leading white space.
				if (!SBStrUtils.TryStrToInt(Reason.Substring(0, i - 0).TrimStart(new char[]{}), out Messages)) {
					throw new EElPOP3Error(108558, "Failed to get mailbox information. Server says: %s", Reason);
				}
				if (!SBStrUtils.TryStrToInt64(Reason.Substring(i + 1).Trim(), out TotalSize)) {
					throw new EElPOP3Error(108558, "Failed to get mailbox information. Server says: %s", Reason);
				}
			}
			finally {
				SBUtils.ReleaseString(ref Reason);
			}
		}

		/// <summary>
		/// Runs a full STAT and keeps only the size; GetMessageCount does the same for the count.
		/// </summary>
		public long GetMailboxSize() {
			int Messages = 0;
			long Result = 0;
			GetMailboxInfo(ref Messages, ref Result);
			return Result;
		}

		public int GetMessageCount() {
			long Total = 0;
			int Result = 0;
			GetMailboxInfo(ref Result, ref Total);
			return Result;
		}

		/// <summary>
		/// Sends UIDL n and expects 'n id': '+OK 1 abc' yields 'abc'. The number before the first
		/// space must equal Index; a missing number, a non-number or another index raises.
		/// </summary>
		public string GetMessageID(int Index) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("UIDL " + Index.ToString(), out Reason)) {
				throw new EElPOP3Error(108561, "Failed to get ID of message #%d. Server says: %s", Index, Reason);
			}
			Reason = SBStrUtils.StringTrim(Reason);
			int i;
			int SpacePos = SBStrUtils.StringIndexOf(Reason, ' ');
			string Result;
			if (SpacePos > 0 && SBStrUtils.TryStrToInt(SBStrUtils.StringSubstring(Reason, 0, SpacePos - 0), out i) && i == Index) {
				Result = SBStrUtils.StringTrimStart(SBStrUtils.StringSubstring(Reason, SpacePos + 1));
			}
			else {
				throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			return Result;
		}

		/// <summary>
		/// Fills the ref parameter from the overload that returns the array.
		/// </summary>
		public void GetMessageIDList(ref TSBPOP3MessageID[] List) {
			List = GetMessageIDList();
		}

		/// <summary>
		/// Reads the multi-line UIDL listing, one 'index id' pair per line, until the lone dot,
		/// keeping the server's order; i counts lines only for the error text.
		/// </summary>
		public TSBPOP3MessageID[] GetMessageIDList() {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("UIDL", out Reason)) {
				throw new EElPOP3Error(108562, "Failed to get all IDs. Server says: %s", Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			int i;
			int Index;
			int Pos;
			TSBPOP3MessageID Item;
			TSBPOP3MessageID[] Result = new TSBPOP3MessageID[0];
			object Obj;
			SBLists.ArrayList ResultList = new SBLists.ArrayList();
			try {
				i = 1;
				while (true) {
					Reason = ReceiveLine();
					if (SBStrUtils.StringEquals(Reason, ".")) {
						break;
					}
					Reason = SBStrUtils.StringTrim(Reason);
					Pos = SBStrUtils.StringIndexOf(Reason, ' ');
					// A line without a space has no id and raises.
					if (Pos <= 0) {
						throw new EElPOP3Error(108561, "Failed to get ID of message #%d. Server says: %s", i, Reason);
					}
					if (!SBStrUtils.TryStrToInt(SBStrUtils.StringSubstring(Reason, 0, Pos - 0), out Index)) {
						throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
					}
					Item = new TSBPOP3MessageID();
					Item.Index = Index;
					Item.ID = Reason.Substring(Pos + 1).TrimStart(new char[]{});
					ResultList.Add(Item);
					SBUtils.ReleaseString(ref Reason);
					i++;
				}
				Result = new TSBPOP3MessageID[ResultList.Count];
				for (Pos = 0; Pos <= ResultList.Count - 1; Pos++) {
					Result[Pos] = (TSBPOP3MessageID)(ResultList[Pos]);
				}
			}
			finally {
				for (Pos = 0; Pos < ResultList.Count; Pos++) {
					((TSBPOP3MessageID)ResultList[Pos]).Dispose();
				}
				Obj = ResultList;
				SBUtils.FreeAndNil(ref Obj);
				ResultList = (SBLists.ArrayList)Obj;
			}
			return Result;
		}

		public void GetMessageList(ref TSBPOP3MessageSize[] List) {
			List = GetMessageList();
		}

		/// <summary>
		/// Same loop as GetMessageIDList over LIST, with each line parsed as index and 64-bit size:
		/// '2 200' gives message 2 of 200 bytes.
		/// </summary>
		public TSBPOP3MessageSize[] GetMessageList() {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("LIST", out Reason)) {
				throw new EElPOP3Error(108562, "Failed to get all IDs. Server says: %s", Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			int i;
			int Index;
			long Size;
			int Pos;
			TSBPOP3MessageSize Item;
			TSBPOP3MessageSize[] Result = null;
			object Obj;
			SBLists.ArrayList ResultList = new SBLists.ArrayList();
			try {
				i = 1;
				while (true) {
					Reason = ReceiveLine();
					if (SBStrUtils.StringEquals(Reason, ".")) {
						break;
					}
					Reason = SBStrUtils.StringTrim(Reason);
					Pos = SBStrUtils.StringIndexOf(Reason, ' ');
					if (Pos <= 0) {
						throw new EElPOP3Error(108561, "Failed to get ID of message #%d. Server says: %s", i, Reason);
					}
					if (!SBStrUtils.TryStrToInt(SBStrUtils.StringSubstring(Reason, 0, Pos - 0), out Index)) {
						throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
					}
					if (!SBStrUtils.TryStrToInt64(SBStrUtils.StringTrimStart(SBStrUtils.StringSubstring(Reason, Pos + 1)), out Size)) {
						throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
					}
					Item = new TSBPOP3MessageSize();
					Item.Index = Index;
					Item.Size = Size;
					ResultList.Add(Item);
					i++;
				}
				Result = new TSBPOP3MessageSize[ResultList.Count];
				for (Pos = 0; Pos <= ResultList.Count - 1; Pos++) {
					Result[Pos] = (TSBPOP3MessageSize)(ResultList[Pos]);
				}
			}
			finally {
				Obj = ResultList;
				SBUtils.FreeAndNil(ref Obj);
				ResultList = (SBLists.ArrayList)Obj;
			}
			return Result;
		}

		/// <summary>
		/// Sends LIST n and accepts only 'n size' with the same n: '+OK 2 200' returns 200.
		/// Anything else raises.
		/// </summary>
		public long GetMessageSize(int Index) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("LIST " + SBStrUtils.IntToStr(Index), out Reason)) {
				throw new EElPOP3Error(108561, "Failed to get ID of message #%d. Server says: %s", Index, Reason);
			}
			int Pos, i;
			long Result;
			Pos = SBStrUtils.StringIndexOf(Reason, ' ');
			if (Pos >= 0 && SBStrUtils.TryStrToInt(SBStrUtils.StringSubstring(Reason, 0, Pos - 0), out i) && i == Index && SBStrUtils.TryStrToInt64(SBStrUtils.StringSubstring(Reason, Pos + 1), out Result)) {
				SBUtils.ReleaseString(ref Reason);
				return Result;
			}
			throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
		}

		/// <summary>
		/// Runs STLS first when UseSSL is set in explicit mode, then picks one login method and
		/// runs it. SASL is a candidate only when CAPA listed SASL and APOP only when the greeting
		/// carried a timestamp; USER needs just its bit.
		/// </summary>
		public void Login() {
			if (FUseSSL && FSSLMode == TSBSSLMode.smExplicit) {
				EstablishSSLSession();
			}
			if (FAuthorizations == 0) {
				throw new EElPOP3Error(108555, "No authorization method allowed. At least one authorization method required");
			}
			int Best, Curr;
			TSBPOP3AuthorizationInt Choice;
			// The first usable method in the order SASL, APOP, USER is chosen, and APOP and then
			// USER replace it only with a strictly higher priority. With all three allowed, SASL
			// advertised and defaults 3, 2, 1, SASL stays; raising USER to 5 makes USER win, and
			// equal priorities keep the earlier choice.
			if (FExtSASLSupported && get_Authorization(4)) {
				Choice = 4;
			}
			else if (FExtAPOPSupported && get_Authorization(2)) {
				Choice = 2;
			}
			else if (get_Authorization(1)) {
				Choice = 1;
			}
			else {
				throw new EElPOP3Error(108555, "No authorization method allowed. At least one authorization method required");
			}
			Best = get_AuthorizationPriorities(Choice);
			if (Choice != 2 && FExtAPOPSupported && get_Authorization(2)) {
				Curr = get_AuthorizationPriorities(2);
				if (Curr > Best) {
					Choice = 2;
					Best = Curr;
				}
			}
			if (Choice != 1 && get_Authorization(1)) {
				Curr = get_AuthorizationPriorities(1);
				if (Curr > Best) {
					Choice = 1;
				}
			}
			switch (Choice) {
				case 1:
					LoginUSER();
					break;
				case 2:
					LoginAPOP();
					break;
				case 4:
					LoginSASL();
					break;
				default:
					break;
			}
			// CAPA is sent again after login when AutoCAPA asks for it; a failure is ignored.
			if (FAutoCAPA == TSBPOP3AutoCAPAMode.capaOnLogin || FAutoCAPA == TSBPOP3AutoCAPAMode.capaBoth) {
				InternalGetCapabilities(false);
			}
		}

		/// <summary>
		/// Checks the license and the address, connects through the base class and reads the
		/// greeting, which is searched for an angle-bracketed timestamp for APOP.
		/// </summary>
		public override void Open() {
			SBUtils.CheckLicenseKey();
			if (SBUtils.SwSLicenseKeySet() && !SBUtils.SwSPackageIncluded(19)) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.GetTimeLen() != 1) {
				__Global.TickCounter();
			}
			if (SBStrUtils.StringIsEmpty(Address)) {
				throw new EElPOP3Error(108550, "No POP3 server address specified");
			}
			base.Open();
			string Reason;
			Reason = ReceiveLine();
			int PosFirst, PosLast;
			PosFirst = SBStrUtils.StringIndexOf(Reason, '<');
			PosLast = SBStrUtils.StringIndexOf(Reason, '>');
			// '+OK ready <abc>' gives PosFirst 10 and PosLast 14, so the five characters '<abc>',
			// brackets included, become FTimestamp. The first '<' and first '>' are used, and a
			// '>' before the '<' yields no timestamp.
			if (PosFirst >= 0 && PosLast >= 0 && PosLast > PosFirst) {
				FTimestamp = SBUtils.BytesOfString(SBStrUtils.StringSubstring(Reason, PosFirst, PosLast - PosFirst + 1));
				FExtAPOPSupported = true;
			}
			SBUtils.ReleaseString(ref Reason);
			// Optional CAPA on connect; a failure is ignored.
			if (FAutoCAPA == TSBPOP3AutoCAPAMode.capaOnConnect || FAutoCAPA == TSBPOP3AutoCAPAMode.capaBoth) {
				InternalGetCapabilities(false);
			}
		}

		/// <summary>
		/// Sends NOOP in the transaction state; the reply, even -ERR, is not checked.
		/// </summary>
		public void Noop() {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			SendCommand("NOOP", out Reason);
			SBUtils.ReleaseString(ref Reason);
		}

		public void Ping() {
			Noop();
		}

		/// <summary>
		/// Delivers a message line by line through OnMessageLine, without CRLF and with
		/// dot-stuffing undone: '..x' arrives as '.x'. The lone dot ends the message and is not
		/// delivered.
		/// </summary>
		public void ReceiveMessage(int Index) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("RETR " + SBStrUtils.IntToStr(Index), out Reason)) {
				throw new EElPOP3Error(108556, "Failed to retrive the message #%d. Server says: %s", Index, Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			while (true) {
				Reason = ReceiveLine();
				if (SBStrUtils.StringEquals(Reason, ".")) {
					break;
				}
				if ((Reason == null ? 0 : Reason.Length) > 0 && Reason[0] == '.') {
					Reason = SBStrUtils.StringSubstring(Reason, 1);
				}
				DoMessageLine(Reason);
				SBUtils.ReleaseString(ref Reason);
			}
		}

		/// <summary>
		/// Copies the raw message, CRLFs included, into Buffer from Offset and returns the number
		/// of bytes written. With OnProgress attached, the size is fetched with LIST first so
		/// progress has a total, and a size above Count raises before RETR is sent.
		/// </summary>
		public int ReceiveMessage(int Index, byte[] Buffer, int Offset, int Count) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			int i;
			long ToExpect;
			ToExpect = -1;
			if (FOnProgress != null) {
				try {
					ToExpect = GetMessageSize(Index);
				}
				catch (Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
			if (ToExpect >= 0 && ToExpect > Count) {
				throw new EElPOP3Error(108553, "Insufficient buffer space");
			}
			if (!SendCommand("RETR " + SBStrUtils.IntToStr(Index), out Reason)) {
				throw new EElPOP3Error(108556, "Failed to retrive the message #%d. Server says: %s", Index, Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			int Result = 0;
			while (true) {
				// Progress is reported before each line; a cancel closes silently, without QUIT,
				// and returns the bytes copied so far.
				if (DoProgressCancel(Result, ToExpect)) {
					Close(true);
					return Result;
				}
				i = ReceiveBinary();
				// A 3-byte line starting with '.' is the terminator '.' plus CRLF; it is consumed
				// but not copied.
				if (i == 3 && FBuffer[FBufferFirst] == 46) {
					DoLog(TSBPOP3LogDirection.popReceived, ".");
					FBufferFirst += 3;
					break;
				}
				// The stuffing dot is consumed here, so CopyBinary copies the rest of the line as is.
				if (FBuffer[FBufferFirst] == 46) {
					FBufferFirst++;
					i--;
				}
				// Each line must fit both the remaining Count and Buffer; a line that does not fit
				// raises instead of being split, so once Count is used up any further line raises.
				if (Count == 0 || i > Count || Offset + i > (Buffer == null ? 0 : Buffer.Length)) {
					throw new EElPOP3Error(108553, "Insufficient buffer space");
				}
				CopyBinary(Buffer, Offset, i);
				Offset += i;
				Count -= i;
				Result += i;
			}
			return Result;
		}

		public void ReceiveMessage(int Index, Stream Stream) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			int i;
			long Total = -1;
			long ToExpect;
			if (FOnProgress != null) {
				try {
					Total = GetMessageSize(Index);
				}
				catch (Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
			if (!SendCommand("RETR " + SBStrUtils.IntToStr(Index), out Reason)) {
				throw new EElPOP3Error(108556, "Failed to retrive the message #%d. Server says: %s", Index, Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			ToExpect = 0;
			while (true) {
				// ToExpect here counts bytes received, stuffing dots and CRLFs included, while
				// Total is the size from LIST.
				if (DoProgressCancel(ToExpect, Total)) {
					Close(true);
					return;
				}
				i = ReceiveBinary();
				if (i == 3 && FBuffer[FBufferFirst] == 46) {
					DoLog(TSBPOP3LogDirection.popReceived, ".");
					FBufferFirst += 3;
					break;
				}
				// The whole line goes to CopyBinary, which removes a stuffing dot and consumes the
				// line.
				CopyBinary(Stream, i);
				ToExpect += i;
			}
		}

		/// <summary>
		/// Retrieves the whole message into a memory stream, rewinds it and parses it into a new
		/// TElMessage, returning ParseMessage's result. Bit 2 is OR-ed into Options before parsing.
		/// If parsing throws, the new message is freed before the exception propagates; the stream
		/// is freed on every path.
		/// </summary>
		public int ReceiveMessage(int Index, string HeaderCharset, string BodyCharset, short Options, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool ActivatePartHandlers, out SBMIME.TElMessage Message) {
			int Result = 8;
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			Stream ReceptionStream;
			object Obj;
			ReceptionStream = new MemoryStream();
			try {
				ReceiveMessage(Index, ReceptionStream);
				Message = new SBMIME.TElMessage(SBStrUtils.EmptyString);
				try {
					ReceptionStream.Position = 0;
					{
						Options |= 2;
					}
					Result = Message.ParseMessage(ReceptionStream, HeaderCharset, BodyCharset, Options, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, ActivatePartHandlers);
				}
				catch (Exception) {
					Obj = Message;
					SBUtils.FreeAndNil(ref Obj);
					Message = (SBMIME.TElMessage)Obj;
					throw;
				}
			}
			finally {
				Obj = ReceptionStream;
				SBUtils.FreeAndNil(ref Obj);
				ReceptionStream = (Stream)Obj;
			}
			return Result;
		}

		/// <summary>
		/// Sends TOP n 0 and rebuilds the returned header lines with CRLF after each one before
		/// parsing them; lines are kept as received, without removing stuffing dots. The header
		/// object is freed again if parsing throws.
		/// </summary>
		public int ReceiveMessageHeader(int Index, ref string Charset, bool IgnoreNativeCharset, out SBMIME.TElMessageHeader Header) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("TOP " + SBStrUtils.IntToStr(Index) + " 0", out Reason)) {
				throw new EElPOP3Error(108563, "Failed to get header of message #%d. Server says: %s", Index, Reason);
			}
			string HeaderStr = SBStrUtils.EmptyString;
			StringBuilder LStringBuilder;
			object Obj;
			LStringBuilder = new StringBuilder();
			try {
				while (true) {
					Reason = ReceiveLine();
					if (SBStrUtils.StringEquals(Reason, ".")) {
						break;
					}
					LStringBuilder.Append(Reason);
					LStringBuilder.Append("\r\n");
					SBUtils.ReleaseString(ref Reason);
				}		
				HeaderStr = LStringBuilder.ToString();
			}
			finally {
				Obj = LStringBuilder;
				SBUtils.FreeAndNil(ref Obj);
				LStringBuilder = (StringBuilder)Obj;
			}
			Header = new SBMIME.TElMessageHeader();
			int Result;
			try {
				Result = Header.Parse(SBUtils.AnsiStringOfString(HeaderStr), ref Charset, IgnoreNativeCharset);
				SBUtils.ReleaseString(ref HeaderStr);
			}
			catch (Exception) {
				SBUtils.ReleaseString(ref HeaderStr);
				Obj = Header;
				SBUtils.FreeAndNil(ref Obj);
				Header = (SBMIME.TElMessageHeader)Obj;
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Event form of GetMessageIDList: each 'index id' line fires OnMessageID instead of being
		/// collected. The index in the error text is the last one parsed, or 0 before any.
		/// </summary>
		public void ReceiveMessageIDList() {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("UIDL", out Reason)) {
				throw new EElPOP3Error(108562, "Failed to get all IDs. Server says: %s", Reason);
			}
			string ID;
			int Pos = 0, Index = 0;
			while (true) {
				Reason = ReceiveLine();
				if (SBStrUtils.StringEquals(Reason, ".")) {
					break;
				}
				Reason = SBStrUtils.StringTrim(Reason);
				Pos = SBStrUtils.StringIndexOf(Reason, ' ');
				if (Pos >= 0 && SBStrUtils.TryStrToInt(SBStrUtils.StringSubstring(Reason, 0, Pos - 0), out Index)) {
					ID = SBStrUtils.StringTrimStart(SBStrUtils.StringSubstring(Reason, Pos + 1));
					SBUtils.ReleaseString(ref Reason);
					DoMessageID(Index, ID);
					SBUtils.ReleaseString(ref ID);
				}
				else {
					throw new EElPOP3Error(108561, "Failed to get ID of message #%d. Server says: %s", Index, Reason);
				}
			}
		}

		/// <summary>
		/// TOP n k counterpart of the line-event ReceiveMessage: the headers plus the first
		/// LineCount body lines, passed to OnMessageLine with dot-stuffing undone.
		/// </summary>
		public void ReceiveMessageLines(int Index, int LineCount) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("TOP " + SBStrUtils.IntToStr(Index) + " " + SBStrUtils.IntToStr(LineCount), out Reason)) {
				throw new EElPOP3Error(108556, "Failed to retrive the message #%d. Server says: %s", Index, Reason);
			}
			while (true) {
				Reason = ReceiveLine();
				if (SBStrUtils.StringEquals(Reason, ".")) {
					break;
				}
				if ((Reason == null ? 0 : Reason.Length) > 0 && Reason[0] == '.') {
					Reason = SBStrUtils.StringSubstring(Reason, 1);
				}
				DoMessageLine(Reason);
			}
		}

		/// <summary>
		/// Buffer form of TOP with the same terminator, dot removal and fit checks as the buffer
		/// form of ReceiveMessage, but with no size query and no progress.
		/// </summary>
		public int ReceiveMessageLines(int Index, int LineCount, byte[] Buffer, int Offset, int Count) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("TOP " + SBStrUtils.IntToStr(Index) + " " + SBStrUtils.IntToStr(LineCount), out Reason)) {
				throw new EElPOP3Error(108556, "Failed to retrive the message #%d. Server says: %s", Index, Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			int i;
			int Result = 0;
			while (true) {
				i = ReceiveBinary();
				if (i == 3 && FBuffer[FBufferFirst] == 46) {
					DoLog(TSBPOP3LogDirection.popReceived, ".");
					FBufferFirst += 3;
					break;
				}
				if (FBuffer[FBufferFirst] == 46) {
					FBufferFirst++;
					i--;
				}
				if (Count == 0 || i > Count || Offset + i > (Buffer == null ? 0 : Buffer.Length)) {
					throw new EElPOP3Error(108553, "Insufficient buffer space");
				}
				CopyBinary(Buffer, Offset, i);
				Offset += i;
				Count -= i;
				Result += i;
			}
			return Result;
		}

		/// <summary>
		/// Stream form of TOP; CopyBinary removes the stuffing dots.
		/// </summary>
		public void ReceiveMessageLines(int Index, int LineCount, Stream Stream) {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("TOP " + SBStrUtils.IntToStr(Index) + " " + SBStrUtils.IntToStr(LineCount), out Reason)) {
				throw new EElPOP3Error(108556, "Failed to retrive the message #%d. Server says: %s", Index, Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			int i;
			while (true) {
				i = ReceiveBinary();
				if (i == 3 && FBuffer[FBufferFirst] == 46) {
					DoLog(TSBPOP3LogDirection.popReceived, ".");
					FBufferFirst += 3;
					break;
				}
				CopyBinary(Stream, i);
			}
		}

		/// <summary>
		/// Event form of GetMessageList: each 'index size' line fires OnMessageSize, with the size
		/// parsed as a 32-bit number here.
		/// </summary>
		public void ReceiveMessageList() {
			if (FState != TSBPOP3State.popTransaction) {
				__Global.RaiseInvalidStateError(FState);
			}
			string Reason;
			if (!SendCommand("LIST", out Reason)) {
				throw new EElPOP3Error(108565, "Failed to get size list. Server says: %s", Reason);
			}
			SBUtils.ReleaseString(ref Reason);
			int Pos = 0, Size, Index;
			while (true) {
				Reason = ReceiveLine();
				if (SBStrUtils.StringEquals(Reason, ".")) {
					break;
				}
				Reason = SBStrUtils.StringTrim(Reason);
				Pos = SBStrUtils.StringIndexOf(Reason, ' ');
				if (Pos > 0 && SBStrUtils.TryStrToInt(SBStrUtils.StringSubstring(Reason, 0, Pos - 0), out Index)) {
					if (!SBStrUtils.TryStrToInt(SBStrUtils.StringTrimStart(SBStrUtils.StringSubstring(Reason, Pos + 1)), out Size)) {
						throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
					}
					SBUtils.ReleaseString(ref Reason);
					DoMessageSize(Index, Size);
				}
				else {
					throw new EElPOP3Error(108552, "Invalid format of server reply: %s", Reason);
				}
			}
		}

		/// <summary>
		/// Sends RSET, which in POP3 unmarks messages marked by DELE; neither the reply nor the
		/// state is checked.
		/// </summary>
		public void Reset() {
			string Reason;
			SendCommand("RSET", out Reason);
		}

		public void Undelete() {
			Reset();
		}

		/// <summary>
		/// Disables every client mechanism, so LoginSASL fails until some are enabled again.
		/// </summary>
		public void ClearSASLMechanisms() {
			FSASLMechanismsList.Clear();
		}

		/// <summary>
		/// SASLMechanism[Name] is true while the mechanism is enabled; setting it adds or removes
		/// the entry.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SASLMechanism")]
		public bool this[string Name] {
			get {
				return GetSASLMechanism(Name);
			}
			set {
				SetSASLMechanism(Name, value);
			}
		}

		/// <summary>
		/// Priorities apply only to enabled mechanisms; see SetSASLMechanismPriority.
		/// </summary>
		public int get_SASLMechanismPriorities(string Name) {
			return GetSASLMechanismPriority(Name);
		}

		public void set_SASLMechanismPriorities(string Name, int value) {
			SetSASLMechanismPriority(Name, value);
		}

		public int get_AuthorizationPriorities(TSBPOP3AuthorizationInt Auth) {
			return GetAuthPriority(Auth);
		}

		public void set_AuthorizationPriorities(TSBPOP3AuthorizationInt Auth, int value) {
			SetAuthPriority(Auth, value);
		}

		public bool get_Authorization(TSBPOP3AuthorizationInt Auth) {
			return GetAuthorization(Auth);
		}

		public void set_Authorization(TSBPOP3AuthorizationInt Auth, bool value) {
			SetAuthorization(Auth, value);
		}

		/// <summary>
		/// Raises while closed; see GetExtAPOPSupported.
		/// </summary>
		public bool ExtAPOPSupported {
			get {
				return GetExtAPOPSupported();
			}
		}

		public bool ExtUIDLSupported {
			get {
				return FExtUIDLSupported;
			}
		}

		public bool ExtUSERSupported {
			get {
				return FExtUSERSupported;
			}
		}

		public bool ExtTOPSupported {
			get {
				return FExtTOPSupported;
			}
		}

		public bool ExtRESP_CODESSupported {
			get {
				return FExtRESP_CODESSupported;
			}
		}

		public bool ExtLOGIN_DELAYSupported {
			get {
				return FExtLOGIN_DELAYSupported;
			}
		}

		public bool ExtEXPIRESupported {
			get {
				return FExtEXPIRESupported;
			}
		}

		public bool ExtIMPLEMENTATIONSupported {
			get {
				return FExtIMPLEMENTATIONSupported;
			}
		}

		public bool ExtSASLSupported {
			get {
				return FExtSASLSupported;
			}
		}

		public string[] ExtSASLMechanisms {
			get {
				return FExtSASLMechanisms;
			}
		}

		/// <summary>
		/// -1 when the server sent NEVER or no usable count.
		/// </summary>
		public int ExtExpire {
			get {
				return FExpire;
			}
		}

		public bool ExtExpireUserChangeable {
			get {
				return FExpireUserChangeable;
			}
		}

		public int ExtLoginDelay {
			get {
				return FLoginDelay;
			}
		}

		public string ExtImplementation {
			get {
				return FImplementation;
			}
		}

		public bool SSLActive {
			get {
				return GetSSLActive();
			}
		}

		public override string Address {
			get {
				return FAddress;
			}
			set {
				SetAddress(value);
			}
		}

		public TSBPOP3AutoCAPAMode AutoCAPA {
			get {
				return FAutoCAPA;
			}
			set {
				FAutoCAPA = value;
			}
		}

		/// <summary>
		/// Backed by the receive buffer, which is one byte larger than this value.
		/// </summary>
		public int MaxLineLength {
			get {
				return GetMaxLineLength();
			}
			set {
				SetMaxLineLength(value);
			}
		}

		public override int Port {
			get {
				return FPort;
			}
			set {
				SetPortValue(value);
			}
		}

		public TSBSSLMode SSLMode {
			get {
				return FSSLMode;
			}
			set {
				SetSSLMode(value);
			}
		}

		/// <summary>
		/// Consulted only by Login in explicit mode; implicit mode gets TLS from the start through
		/// FClient.
		/// </summary>
		public bool UseSSL {
			get {
				return FUseSSL;
			}
			set {
				FUseSSL = value;
			}
		}

		public string Username {
			get {
				return FUsername;
			}
			set {
				FUsername = value;
			}
		}

		/// <summary>
		/// Used as is by USER/PASS, APOP and SASL login.
		/// </summary>
		public string Password {
			get {
				return FPassword;
			}
			set {
				FPassword = value;
			}
		}

		/// <summary>
		/// Event accessors combine and remove delegates on the backing fields that the Do* helpers
		/// invoke.
		/// </summary>
		public event TSBPOP3TextLineEvent OnCapability {
			add {
				FOnCapability = (TSBPOP3TextLineEvent)System.Delegate.Combine(FOnCapability, value);
			}
			remove {
				FOnCapability = (TSBPOP3TextLineEvent)System.Delegate.Remove(FOnCapability, value);
			}
		}

		public event TSBPOP3LogEvent OnLog {
			add {
				FOnLog = (TSBPOP3LogEvent)System.Delegate.Combine(FOnLog, value);
			}
			remove {
				FOnLog = (TSBPOP3LogEvent)System.Delegate.Remove(FOnLog, value);
			}
		}

		public event TSBPOP3TextLineEvent OnMessageLine {
			add {
				FOnMessageLine = (TSBPOP3TextLineEvent)System.Delegate.Combine(FOnMessageLine, value);
			}
			remove {
				FOnMessageLine = (TSBPOP3TextLineEvent)System.Delegate.Remove(FOnMessageLine, value);
			}
		}

		public event TSBPOP3MessageIdEvent OnMessageID {
			add {
				FOnMessageID = (TSBPOP3MessageIdEvent)System.Delegate.Combine(FOnMessageID, value);
			}
			remove {
				FOnMessageID = (TSBPOP3MessageIdEvent)System.Delegate.Remove(FOnMessageID, value);
			}
		}

		public event TSBPOP3MessageSizeEvent OnMessageSize {
			add {
				FOnMessageSize = (TSBPOP3MessageSizeEvent)System.Delegate.Combine(FOnMessageSize, value);
			}
			remove {
				FOnMessageSize = (TSBPOP3MessageSizeEvent)System.Delegate.Remove(FOnMessageSize, value);
			}
		}

		public event TSBProgressEvent OnProgress {
			add {
				FOnProgress = (TSBProgressEvent)System.Delegate.Combine(FOnProgress, value);
			}
			remove {
				FOnProgress = (TSBProgressEvent)System.Delegate.Remove(FOnProgress, value);
			}
		}
	}
}
