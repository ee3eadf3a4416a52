/*
 * Implements an IMAP4 client on top of a socket client that can run TLS. Commands are sent as
 * numbered tagged lines. Server lines are read through a fixed-size receive buffer, tokenized by a
 * shared parser, and classified by ParseResponse and ParseSection. Untagged data is routed into
 * whatever holder the running command has installed in a shared field: FCommandBoxState,
 * FFetchResponse, FCurrBoxesList, FLiteralStream or FIdleUpdate. Most commands go through
 * ExecuteQueryLog, which pauses IDLE, sends the command, reads until the tagged completion and
 * then resumes IDLE. A session runs in this order: Open reads the greeting and may fetch
 * capabilities, Login may issue STARTTLS and then tries SASL or LOGIN by priority, and SelectBox
 * or ExamineBox must come before the message commands that check for the selected state.
 */
using System;
using SBIMAPUtils;
using SBSASL;
using SBStringList;
using SBTypes;
using SBUtils;
using SBSSLCommon;
using SBThreading;
using SBStreams;
using SBMIME;
using SBStrUtils;
using SBEncoding;
using SBSimpleSSL;
using SBChSConv;
using SBDumper;
using SBSimpleMIME;

namespace SBIMAPClient {
	/// <summary>
	/// Holds one IMAP session. FState records how far the session has progressed, and the receive
	/// buffer, capability lists and SASL lists live alongside it. The result holders are per
	/// command: the parse methods fill them only while their command is in flight, and each command
	/// method points them at its own object and resets them afterwards.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElIMAPClient : SBSimpleSSL.TElCustomSimpleSSLClient {
		/// <summary>
		/// Becomes true as soon as any AUTH= capability is parsed. While it is false, Login sets
		/// the SASL priority to 0, so only plain LOGIN is tried.
		/// </summary>
		protected internal bool FSASLSupported;
		/// <summary>
		/// Set when the capability list contains SASL-IR. LoginSASL then appends the base64 initial
		/// response to the AUTHENTICATE line instead of waiting for a continuation.
		/// </summary>
		protected internal bool FSASL_IR;
		/// <summary>
		/// Mechanism names taken from AUTH= capabilities with the five-character prefix removed,
		/// kept in the order the server listed them.
		/// </summary>
		protected internal SBStringList.TElStringList FSASLMechanisms;
		/// <summary>
		/// Entries of the form "Name=priority", kept sorted by ascending priority by
		/// SetSASLMechanismPriority. LoginSASL walks the list from the end, and a priority of 0 or
		/// less disables a mechanism.
		/// </summary>
		protected internal SBStringList.TElStringList FSASLPriorities;
		/// <summary>
		/// Priority of the plain LOGIN command, weighed against FSASLLogin inside Login. The higher
		/// value is tried first, and 0 means the method is never tried.
		/// </summary>
		protected internal int FPlainLogin;
		protected internal int FSASLLogin;
		/// <summary>
		/// While true, ReceiveResponse returns continuation, NO, BAD and BYE tokens to the caller
		/// instead of throwing. This lets the login methods decide for themselves how to report
		/// failure.
		/// </summary>
		protected internal bool FAuthInProgress;
		protected internal bool FLoginDisabled;
		protected internal string FUsername;
		protected internal string FPassword;
		protected internal bool FUseSSL;
		protected internal SBSSLCommon.TSBSSLMode FSSLMode;
		protected internal TSBIMAPState FState;
		/// <summary>
		/// Receive buffer. The unread bytes are FBuffer[FBufferFirst..FBufferLast). Its length is
		/// MaxLineLength + 1, which caps both a single line and any literal that is not streamed.
		/// </summary>
		protected internal byte[] FBuffer;
		protected internal int FBufferFirst;
		protected internal int FBufferLast;
		protected internal TElIMAPTimeoutThread FTimeoutThread;
		/// <summary>
		/// Held for the whole of the ReceiveResponse overload that does the work, so only one
		/// caller at a time parses replies and writes to the shared result fields.
		/// </summary>
		protected internal SBThreading.TElCriticalSection FReceiveLock;
		/// <summary>
		/// Non-null only during the stream overload of FetchMessage. While set, ProcessLiteral
		/// writes literal bytes here instead of splicing them into the response line.
		/// </summary>
		protected internal System.IO.Stream FLiteralStream;
		/// <summary>
		/// Number used for the next tag. Open and Close reset it to 1, and SendCommand increments
		/// it once per tagged command.
		/// </summary>
		protected internal int FTagCounter;
		/// <summary>
		/// Tag of the latest tagged command. ParseResponse marks a status line as final only when
		/// its tag matches this value, or, for untagged status lines, while this is empty.
		/// </summary>
		protected internal string FLastTag;
		/// <summary>
		/// Shared tokenizer that is loaded with each response line. LoginSASL reads the server
		/// challenge from it right after a continuation, so nothing may reload it between the two
		/// steps.
		/// </summary>
		protected internal SBIMAPUtils.TElIMAPParser FParser;
		protected internal TSBIMAPToken FLastToken;
		/// <summary>
		/// Text that followed the status word of the last OK, NO, BAD or BYE line. The error
		/// messages quote it.
		/// </summary>
		protected internal string FServerResponse;
		protected internal TSBIMAPAutoCAPAMode FAutoCAPA;
		/// <summary>
		/// Case-insensitive sorted list, so IndexOf("IDLE") also matches a capability the server
		/// sent in lower case.
		/// </summary>
		protected internal SBStringList.TElStringList FCapabilities;
		/// <summary>
		/// Converters between UTF-16 and the imap4-utf-7 charset. Mailbox names go through them
		/// when they are sent in commands and when they are read from LIST and LSUB replies.
		/// </summary>
		protected internal SBChSConv.TPlConverter FFromUTF7;
		protected internal SBChSConv.TPlConverter FToUTF7;
		/// <summary>
		/// Collects every LIST and LSUB entry ParseListItem sees. FCurrBoxesList is the caller's
		/// list during List or LSub and null at other times.
		/// </summary>
		protected internal TElIMAPMailBoxesList FMailBoxesList;
		protected internal TElIMAPMailBoxesList FCurrBoxesList;
		protected internal string FMailBox;
		/// <summary>
		/// FMailBoxState describes the selected mailbox. FCommandBoxState is where parsed mailbox
		/// data is written: it normally equals FMailBoxState, and InternalBoxState points it at a
		/// fresh object for STATUS.
		/// </summary>
		protected internal TElIMAPMailBoxState FMailBoxState;
		protected internal TElIMAPMailBoxState FCommandBoxState;
		/// <summary>
		/// Set only while Fetch, Store, Search or Expunge runs. ParseFetch and ParseSearch add
		/// lines to it, and when it is null that data is dropped unless an IDLE update is being
		/// received.
		/// </summary>
		protected internal TElIMAPFetchResponse FFetchResponse;
		/// <summary>
		/// Filled by the APPENDUID and COPYUID response codes inside ParseSection. InternalAppend
		/// and InternalCopy then copy them into the caller's result object.
		/// </summary>
		protected internal TElIMAPAppendResult FAppendResult;
		protected internal TElIMAPCopyResult FCopyResult;
		protected internal bool FIdleSupported;
		protected internal bool FIdleActive;
		protected internal bool FIdleAuto;
		/// <summary>
		/// The constructor sets this to 29 * 60, which is 1740. The setter restarts IDLE so the new
		/// value takes effect.
		/// </summary>
		protected internal int FIdleTimeout;
		protected internal TElIMAPIdleThread FIdleThread;
		protected internal SBThreading.TElCriticalSection FIdleLock;
		/// <summary>
		/// Non-null only while ReceiveResponse runs with an update object. ParseFetch puts FETCH
		/// and EXPUNGE data here when FFetchResponse is not set.
		/// </summary>
		protected internal TElIMAPIdleUpdate FIdleUpdate;
		protected internal TSBIMAPLogEvent FOnLog;
		protected internal TSBIMAPTextLineEvent FOnCapability;
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		protected internal TSBIMAPIdleEvent FOnIdle;

		/// <summary>
		/// Returns whether an OnLog handler is attached. DoLog uses it to decide whether to raise
		/// the event.
		/// </summary>
		protected internal virtual bool LogNeeded() {
			bool result = FOnLog != null;
			return result;
		}

		/// <summary>
		/// Writes to the global dumper when its level is not none, then raises OnLog. Received
		/// lines arrive here without their CRLF, and sent commands arrive in their LogCommand form.
		/// </summary>
		protected internal virtual void DoLog(TSBIMAPLogDirection Direction, string Info) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "DoLog", "Direction: " + SBStrUtils.__Global.IntToStr((int) Direction));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "DoLog", "Info: " + Info);
			}

			if (LogNeeded()) {
				FOnLog(this, Direction, Info);
			}
		}

		/// <summary>
		/// Cancel is passed by reference. A handler that sets it makes SendStream or ReceiveStream
		/// stop early and close the connection silently.
		/// </summary>
		protected internal void DoProgress(long Total, long Current, ref bool Cancel) {
			if (FOnProgress != null) {
				FOnProgress(this, Total, Current, ref Cancel);
			}
		}

		/// <summary>
		/// Returns the buffer length minus one, so a 10001-byte buffer reports 10000. With no
		/// buffer it returns -1.
		/// </summary>
		protected internal int GetMaxLineLength() {
			int result;
			result = ((FBuffer != null) ? ((System.Array) FBuffer).Length : 0) - 1;
			return result;
		}

		/// <summary>
		/// Resizes the receive buffer and keeps any bytes that have been received but not yet
		/// consumed. Setting the current value again does nothing.
		/// </summary>
		protected internal void SetMaxLineLength(int NewValue) {
			int curLen;
			byte[] tmpBuf = null;
			curLen = ((FBuffer != null) ? ((System.Array) FBuffer).Length : 0);
			// The buffer is one byte longer than the line limit, so a request for 10000 allocates
			// 10001 bytes.
			NewValue++;
			if (curLen != NewValue) {
				// The check runs on the incremented size, which makes 999 the smallest accepted
				// value: 998 becomes 999 and throws.
				if (NewValue < 1000) {
					throw new EElIMAPError(92168, "Line length cannot be lesst then 1000 octets");
				}

				// With no unread bytes, the array is simply resized and both indices go back to 0.
				if (FBufferFirst == FBufferLast) {
					SBUtils.__Global.SetLength(ref FBuffer, NewValue);
					FBufferFirst = 0;
					FBufferLast = 0;
				}
				else {
					// Unread bytes are moved to the start of a new array. For example, with First
					// 200 and Last 500, 300 bytes are copied to index 0 and Last becomes 300,
					// provided the new size can hold them.
					if (FBufferLast - FBufferFirst > NewValue) {
						throw new EElIMAPError(92169, "Buffer of the specified size cannot hold the already received data");
					}

					SBUtils.__Global.SetLength(ref tmpBuf, NewValue);
					SBUtils.__Global.SBMove(FBuffer, FBufferFirst, tmpBuf, 0, FBufferLast - FBufferFirst);
					FBuffer = tmpBuf;
					tmpBuf = null;
					FBufferLast = FBufferLast - FBufferFirst;
					FBufferFirst = 0;
				}
			}
		}

		/// <summary>
		/// Allowed only while the connection is closed. Enabled is set true only for implicit mode,
		/// the same rule Close applies again after each disconnect.
		/// </summary>
		protected internal void SetSSLMode(SBSSLCommon.TSBSSLMode Value) {
			if (Active) {
				throw new EElIMAPError(92162, "Cannot perform this operation on open connection");
			}

			if (FSSLMode != Value) {
				// The port changes only when it still holds the number tied to the old mode:
				// leaving implicit mode with 993 gives 143, and leaving explicit mode with 143
				// gives 993, whatever the new mode is.
				if (FSSLMode == SBSSLCommon.TSBSSLMode.smImplicit && Port == 993) {
					Port = 143;
				}
				else if (FSSLMode == SBSSLCommon.TSBSSLMode.smExplicit && Port == 143) {
					Port = 993;
				} 
				FSSLMode = Value;
				Enabled = FSSLMode == SBSSLCommon.TSBSSLMode.smImplicit;
			}
		}

		/// <summary>
		/// Throws through RaiseInvalidStateError when FState comes earlier in the enum order than
		/// the required state. A state ordered after the requirement passes the check.
		/// </summary>
		protected internal void CheckState(TSBIMAPState State) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "CheckState", "State: " + SBStrUtils.__Global.IntToStr((int) State));
			}

			if (FState < State) {
				__Global.RaiseInvalidStateError(FState);
			}
		}

		/// <summary>
		/// Converts a mailbox name received from the server out of imap4-utf-7 into a .NET string.
		/// </summary>
		protected internal string FromUTF7(string Value) {
			string result;
			FFromUTF7.ConvertToUnicode(SBUtils.__Global.AnsiStringOfString(Value), out result, 0);
			return result;
		}

		/// <summary>
		/// Encodes a .NET string as imap4-utf-7 bytes and returns them as a byte-per-char string,
		/// ready to be quoted into a command.
		/// </summary>
		protected internal string ToUTF7(string Value) {
			byte[] TempBuffer;
			FToUTF7.ConvertFromUnicode(Value, out TempBuffer, 32);
			string result = SBUtils.__Global.StringOfAnsiString(TempBuffer);
			return result;
		}

		/// <summary>
		/// Writes one command line ending in CRLF. Tagged commands get a new tag first, and OnLog
		/// receives LogCommand so secrets can be masked.
		/// </summary>
		protected internal void SendCommand(string Command, string LogCommand, bool Tagged) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendCommand", "Command: " + LogCommand);
				// Both dump entries print LogCommand, so the raw Command text is never written to
				// the dumper.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendCommand", "LogCommand: " + LogCommand);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendCommand", "Tagged: " + SBUtils.__Global.SBBoolToStr(Tagged));
			}

			if (!Active) {
				throw new EElIMAPError(92161, "Cannot perform this operation on closed connection");
			}

			if (Tagged) {
				// Tags are the counter zero-padded to four digits. For example, with FTagCounter
				// at 7, "NOOP" is sent as "0007 NOOP" and FLastTag becomes "0007".
				FLastTag = SBStrUtils.__Global.IntToStrPadLeft(FTagCounter, 4, '0');
				FTagCounter++;
				SendText(FLastTag + " " + Command + "\r\n");
				DoLog(TSBIMAPLogDirection.imapSent, FLastTag + " " + LogCommand);
			}
			else {
				SendText(Command + "\r\n");
				DoLog(TSBIMAPLogDirection.imapSent, LogCommand);
			}
		}

		/// <summary>
		/// Copies Size bytes from Stream to the connection in chunks and reports progress after
		/// each chunk. It is used for the APPEND literal, whose size has already been announced.
		/// </summary>
		protected internal void SendStream(System.IO.Stream Stream, int Size) {
			byte[] Buffer = null;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				if (Stream != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendStream", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendStream", Stream);
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendStream", "Size: " + SBStrUtils.__Global.IntToStr(Size));
			}

			if (Size > 0) {
				int SentLen = 0;
				int ReadLen;
				bool Canceled = false;
				DoProgress(Size, 0, ref Canceled);
				// The chunk is at most 65536 bytes. A 1000-byte message therefore uses a single
				// 1000-byte buffer.
				int BufLen = 65536;
				if (BufLen > Size) {
					BufLen = Size;
				}

				SBUtils.__Global.SetLength(ref Buffer, BufLen);
				try {
					while (SentLen < Size && !Canceled) {
						ReadLen = Stream.Read(Buffer, 0, ((Buffer != null) ? ((System.Array) Buffer).Length : 0));
						SendData(Buffer, 0, ReadLen);
						SentLen += ReadLen;
						DoProgress(Size, SentLen, ref Canceled);
					}
				} finally {
					SBUtils.__Global.ReleaseArray(ref Buffer);
				}

				// The closing progress call reports completion even after a cancel. On cancel the
				// server is still owed the rest of the announced bytes, so the connection is
				// closed with Close(true), which sends no LOGOUT.
				DoProgress(Size, Size, ref Canceled);
				if (Canceled) {
					Close(true);
				}
			}
		}

		/// <summary>
		/// Makes the buffer hold enough bytes and returns how many the caller should take from
		/// FBufferFirst; it never advances FBufferFirst itself. A BufferSize of 0 asks for one line
		/// including its CRLF, and a positive value asks for exactly that many bytes.
		/// </summary>
		protected internal int ReceiveBinary(int BufferSize) {
			TElIMAPClient Self = this;
			while (true) {
				int i;
				int Result;
				if (BufferSize == 0) {
					if (FBufferLast - FBufferFirst >= 2) {
						// CRLFPos returns the buffer index of the CR. For example, with
						// FBufferFirst 5 and the CR at 12, the result is 12 - 5 + 2 = 9 bytes,
						// covering the CRLF.
						i = __Global.CRLFPos(FBuffer, FBufferFirst, FBufferLast - FBufferFirst);
						if (i >= 0) {
							Result = i - FBufferFirst + 2;
							return Result;
						}
					}
				}
				else if (FBufferLast - FBufferFirst >= BufferSize) {
					Result = BufferSize;
					return Result;
				}

				// The buffer is full with nothing consumed, so no more bytes fit. A line, or a
				// literal, longer than the buffer always ends here.
				if (FBufferLast >= ((FBuffer != null) ? ((System.Array) FBuffer).Length : 0) && FBufferFirst == 0) {
					throw new EElIMAPError(92170, "Server response contains too long line");
				}

				// When fewer than 10 free bytes remain at the tail, the unread bytes are slid to
				// the front to make room before the next read.
				if (((FBuffer != null) ? ((System.Array) FBuffer).Length : 0) - FBufferLast < 10 && FBufferFirst > 0) {
					SBUtils.__Global.SBMove(FBuffer, FBufferFirst, FBuffer, 0, FBufferLast - FBufferFirst);
					FBufferLast = FBufferLast - FBufferFirst;
					FBufferFirst = 0;
				}

				// Reads as much as fits into the free tail and loops until the requested line or
				// count is complete.
				i = ((FBuffer != null) ? ((System.Array) FBuffer).Length : 0) - FBufferLast;
				i = Self.ReceiveData(FBuffer, FBufferLast, i, false);
				FBufferLast += i;
			}
		}

		/// <summary>
		/// Returns exactly BufferSize bytes as a string, logs them and consumes them.
		/// ProcessLiteral uses it for inline literals, so such a literal cannot exceed the buffer
		/// length.
		/// </summary>
		protected internal string ReceiveBuffer(int BufferSize) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveBuffer", "BufferSize: " + SBStrUtils.__Global.IntToStr(BufferSize));
			}

			int Len;
			string LastLine = null;
			Len = Self.ReceiveBinary(BufferSize);
			LastLine = SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, Len);
			DoLog(TSBIMAPLogDirection.imapReceived, LastLine);
			FBufferFirst += Len;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveBuffer", "Result: " + LastLine);
			}

			return LastLine;
		}

		/// <summary>
		/// Moves Size bytes into Stream. Bytes already buffered are drained first, then the rest is
		/// read in pieces, and progress and cancel are handled the way SendStream handles them.
		/// </summary>
		protected internal void ReceiveStream(System.IO.Stream Stream, int Size) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				if (Stream != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveStream", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveStream", Stream);
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveStream", "Size: " + SBStrUtils.__Global.IntToStr(Size));
			}

			if (Size > 0) {
				int i, SrcSize;
				bool Canceled = false;
				SrcSize = Size;
				Self.DoProgress(SrcSize, 0, ref Canceled);
				while (Size > 0 && !Canceled) {
					// Part of the literal may already sit in the buffer, read along with the line
					// that announced it.
					i = FBufferLast - FBufferFirst;
					if (i > 0) {
						if (i > Size) {
							i = Size;
						}

						SBStreams.__Global.StreamWrite(Stream, FBuffer, FBufferFirst, i);
						FBufferFirst += i;
						// When the buffer empties, the indices reset so the next read can use the
						// whole array.
						if (FBufferFirst >= FBufferLast) {
							FBufferLast = 0;
							FBufferFirst = 0;
						}

						Size -= i;
					}

					if (Size <= 0) {
						break;
					}

					// Each read is capped at the bytes still owed, so it does not ask for data
					// past the end of the literal.
					i = ((FBuffer != null) ? ((System.Array) FBuffer).Length : 0) - FBufferLast;
					if (i > Size) {
						i = Size;
					}

					i = Self.ReceiveData(FBuffer, FBufferLast, i, false);
					FBufferLast += i;
					// The reported position counts bytes already written to Stream, so it trails
					// by the bytes just read; the next pass writes those.
					Self.DoProgress(SrcSize, SrcSize - Size, ref Canceled);
				}

				Self.DoProgress(SrcSize, SrcSize, ref Canceled);
				if (Canceled) {
					Close(true);
				}
			}
		}

		/// <summary>
		/// Returns the next line without its CRLF and consumes it. For example, "0001 OK done" plus
		/// CRLF takes 14 buffer bytes and returns 12 characters.
		/// </summary>
		protected internal string ReceiveLine() {
			TElIMAPClient Self = this;
			int i;
			string Line = null;
			i = Self.ReceiveBinary(0);
			Line = SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, i - 2);
			DoLog(TSBIMAPLogDirection.imapReceived, Line);
			FBufferFirst += i;
			// Resetting when everything is consumed keeps later reads at the start of the buffer.
			if (FBufferFirst == FBufferLast) {
				FBufferFirst = 0;
				FBufferLast = 0;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveLine", "Result: " + Line);
			}

			return Line;
		}

		/// <summary>
		/// These three overloads forward to the full version with no IDLE update and/or no early
		/// return on a continuation.
		/// </summary>
		protected internal TSBIMAPToken ReceiveResponse() {
			TElIMAPClient Self = this;
			TSBIMAPToken result = Self.ReceiveResponse(null, false);
			return result;
		}

		protected internal TSBIMAPToken ReceiveResponse(bool ReturnContinue) {
			TElIMAPClient Self = this;
			TSBIMAPToken result = Self.ReceiveResponse(null, ReturnContinue);
			return result;
		}

		protected internal TSBIMAPToken ReceiveResponse(TElIMAPIdleUpdate Update) {
			TElIMAPClient Self = this;
			TSBIMAPToken result = Self.ReceiveResponse(Update, false);
			return result;
		}

		/// <summary>
		/// Reads lines until one ends the current exchange and returns its token. NO, BAD and BYE
		/// throw EElIMAPError unless authentication is in progress. Each line is parsed by
		/// ParseResponse, whose helpers update state as a side effect.
		/// </summary>
		protected internal TSBIMAPToken ReceiveResponse(TElIMAPIdleUpdate Update, bool ReturnContinue) {
			TElIMAPClient Self = this;
			string Line = null;
			TElIMAPLiteralContext Literal = null;
			TSBIMAPToken Result = TSBIMAPToken.imapUnknownToken;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				if (Update != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveResponse", "Update: NOT NULL");
				}
				else {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveResponse", "Update: NULL");
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveResponse", "ReturnContinue: " + SBUtils.__Global.SBBoolToStr(ReturnContinue));
			}

			// FIdleUpdate is published only while the lock is held and is cleared in the finally
			// block. Outside this method ParseFetch therefore never sees an update object.
			FReceiveLock.Acquire();
			FIdleUpdate = Update;
			try {
				do {
					Line = Self.ReceiveLine();
					// Rejects an empty line and any line whose first space is missing or at index
					// 0. "* OK" passes, while "OK" and " OK" throw.
					if ((!string.IsNullOrEmpty(Line) ? Line.IndexOf(' ') <= 0 : true)) {
						throw new EElIMAPError(92167, "Invalid format of server reply: %s", Line);
					}

					Literal = null;
					// A trailing '}' marks a literal. The context keeps the growing line, and
					// after each literal the next physical line is appended and its last token
					// checked again. The loop ends through the break once the joined line no
					// longer ends with a literal token.
					while (Line[((Line != null) ? Line.Length : 0) - 1] == '}') {
						if (Literal == null) {
							Literal = new TElIMAPLiteralContext(Line);
						}

						Self.ProcessLiteral(Literal);
						// A literal was consumed, so the text that follows it on the wire is read
						// and joined on.
						if (Literal.IsLiteral) {
							Literal.Line = Literal.Line + Self.ReceiveLine();
						}
						else {
							Line = Literal.Line;
							object LiteralObj = Literal;
							SBUtils.__Global.FreeAndNil(ref LiteralObj);
							
							Literal = ((TElIMAPLiteralContext)(LiteralObj));
							break;
						}
					}
					FParser.Source = Line;
					FLastToken = Self.ParseResponse();
					// The tagged completion of the current command ends the loop normally.
					if (FLastToken == TSBIMAPToken.imapOkFinalToken) {
						Result = FLastToken;
						break;
					}

					// During login these tokens go back to LoginPlain or LoginSASL, which need
					// continuations for the challenge loop and decide themselves whether failure
					// is an error.
					if (FAuthInProgress && (FLastToken == TSBIMAPToken.imapContinueToken || FLastToken == TSBIMAPToken.imapNoFinalToken || FLastToken == TSBIMAPToken.imapBadFinalToken || FLastToken == TSBIMAPToken.imapByeToken)) {
						Result = FLastToken;
						break;
					}

					// With an IDLE update, the loop returns on each change, so the caller can
					// report changes one at a time.
					if (Update != null && (FLastToken == TSBIMAPToken.imapContinueToken || FLastToken == TSBIMAPToken.imapFetchToken || FLastToken == TSBIMAPToken.imapExistsToken || FLastToken == TSBIMAPToken.imapExpungeToken)) {
						Result = FLastToken;
						break;
					}

					// APPEND needs the continuation before it may send the message body.
					if (ReturnContinue && FLastToken == TSBIMAPToken.imapContinueToken) {
						Result = FLastToken;
						break;
					}

					// Only final NO lines throw. An untagged NO falls through, and the loop goes
					// on reading.
					if (FLastToken == TSBIMAPToken.imapNoFinalToken) {
						throw new EElIMAPError(92166, "Server has reported operational error: %s", FServerResponse);
					}

					// BYE throws whether or not it is tagged, so an untagged BYE ends any wait
					// with an error.
					if (FLastToken == TSBIMAPToken.imapBadFinalToken || FLastToken == TSBIMAPToken.imapByeToken) {
						throw new EElIMAPError(92167, "Server has reported the error: %s", FServerResponse);
					}
				} while (true);
			} finally {
				FIdleUpdate = null;
				FReceiveLock.Release();
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveLine", "ReceiveResponse: " + SBStrUtils.__Global.IntToStr((int) Result));
			}

			return Result;
		}

		/// <summary>
		/// Reads the literal announced by the last token of Literal.Line. IsLiteral tells the
		/// caller whether one was found. With no FLiteralStream the data is spliced into the line
		/// in quoted form; otherwise it goes to the stream.
		/// </summary>
		protected internal void ProcessLiteral(TElIMAPLiteralContext Literal) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				if (Literal != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ProcessLiteral", "Literal Line: " + Literal.Line);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ProcessLiteral", "Literal IsLiteral: " + SBUtils.__Global.SBBoolToStr(Literal.IsLiteral));
				}
				else {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ProcessLiteral", "Literal: NULL");
				}
			}

			SBIMAPUtils.TElIMAPParser Parser;
			bool NoStream;

			string Token, S;
			int TokenPos, Len;
			S = Literal.Line;
			Literal.IsLiteral = false;
			Parser = new SBIMAPUtils.TElIMAPParser(S);
			try {
				Token = "";
				TokenPos = 0;
				// Walks the whole line to find the last token and where it starts, because a
				// literal marker can only come last.
				while (Parser.HasMoreTokens()) {
					TokenPos = Parser.CurrentPosition;
					Token = Parser.NextToken();
				}

				if (!string.IsNullOrEmpty(Token)) {
					// A positive return is the byte count of a {n} token. Any other token leaves
					// IsLiteral false and the line unchanged.
					Len = SBIMAPUtils.__Global.IsLiteralToken(Token);
					if (Len > 0) {
						Literal.IsLiteral = true;
						NoStream = FLiteralStream == null;
						if (NoStream) {
							// The {n} token is removed and the n bytes just read are appended as a
							// quoted string, so later parsing sees an ordinary quoted value.
							var Data = Self.ReceiveBuffer(Len);
							S = SBStrUtils.__Global.StringRemove(S, TokenPos, ((Token != null) ? Token.Length : 0));
							S = S + SBIMAPUtils.__Global.QuoteString(Data, '\"');
						}
						else {
							// The bytes go to the stream and the {n} token stays in the line, so
							// fetch parsing sees the token instead of the data.
							Self.ReceiveStream(FLiteralStream, Len);
						}
					}
				}

				Literal.Line = S;
			} finally {
				object ParserObj = Parser;
				SBUtils.__Global.FreeAndNil(ref ParserObj);
				
				Parser = ((SBIMAPUtils.TElIMAPParser)(ParserObj));
			}
		}

		/// <summary>
		/// Classifies the line loaded into FParser. It returns a final token only for the status of
		/// the pending command, and mailbox, fetch and capability data are stored on the way.
		/// </summary>
		protected internal TSBIMAPToken ParseResponse() {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseResponse", "FParser Source: " + FParser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseResponse", "FParser CurrentPosition: " + SBStrUtils.__Global.IntToStr(FParser.CurrentPosition));
			}

			string Token;
			int Number;
			bool CheckSection = false;
			TSBIMAPToken Result = TSBIMAPToken.imapUnknownToken;
			Token = Self.FParser.NextToken();
			Number = SBStrUtils.__Global.StrToIntDef(Token, -1);
			// "*" marks an untagged line. A number after it means a message-data line, such as "*
			// 12 EXISTS".
			if (SBStrUtils.__Global.StringEquals(Token, "*")) {
				Token = Self.FParser.NextToken();
				Number = SBStrUtils.__Global.StrToIntDef(Token, -1);
				if (Number != -1) {
					Token = Self.FParser.NextToken();
					if (SBStrUtils.__Global.StringEquals(Token, "RECENT", true)) {
						Result = TSBIMAPToken.imapRecentToken;
						// Counts go into FCommandBoxState, so during STATUS they land in the
						// STATUS result and not in the selected mailbox.
						FCommandBoxState.RecentMessages = Number;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "EXISTS", true)) {
						Result = TSBIMAPToken.imapExistsToken;
						FCommandBoxState.TotalMessages = Number;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "FETCH", true)) {
						Result = TSBIMAPToken.imapFetchToken;
						// FETCH and EXPUNGE both use ParseFetch. The token tells it which IDLE
						// list to use when no fetch response is installed.
						Self.ParseFetch(Number, FParser, Result);
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "EXPUNGE", true)) {
						Result = TSBIMAPToken.imapExpungeToken;
						Self.ParseFetch(Number, FParser, Result);
					}
				}
				else {
					// An untagged status or data word. It counts as final only while no tagged
					// command has been sent, that is, while FLastTag is empty.
					Result = Self.ParseSection(FParser);
					CheckSection = string.IsNullOrEmpty(FLastTag);
				}
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "+")) {
				Result = TSBIMAPToken.imapContinueToken;
			}
			else if (Number != -1) {
				// Advances to the status word, because ParseSection reads the parser's current
				// token.
				FParser.NextToken();
				Result = Self.ParseSection(FParser);
				// A tagged line counts as final only when the tag text equals FLastTag exactly. A
				// line tagged for any other command is not final.
				CheckSection = SBStrUtils.__Global.StringEquals(Token, FLastTag);
			} 
			if (CheckSection) {
				if (Result == TSBIMAPToken.imapOkToken) {
					Result = TSBIMAPToken.imapOkFinalToken;
				}
				else if (Result == TSBIMAPToken.imapNoToken) {
					Result = TSBIMAPToken.imapNoFinalToken;
				}
				else if (Result == TSBIMAPToken.imapBadToken) {
					Result = TSBIMAPToken.imapBadFinalToken;
				} 
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseResponse", "Result: " + SBStrUtils.__Global.IntToStr((int) Result));
			}

			return Result;
		}

		/// <summary>
		/// Maps the parser's current word to a token and applies its side effects, such as box
		/// counters, capabilities, list entries or UID results. It is also called on bracketed
		/// response codes through a nested parser.
		/// </summary>
		protected internal TSBIMAPToken ParseSection(SBIMAPUtils.TElIMAPParser Parser) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSection", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSection", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
			}

			SBIMAPUtils.TElIMAPParser P;
			string Token;
			TSBIMAPToken Result = TSBIMAPToken.imapUnknownToken;
			// The caller has already advanced onto the word, so this method reads CurrentToken
			// instead of calling NextToken.
			Token = Parser.CurrentToken;
			if (SBStrUtils.__Global.StringEquals(Token, "OK", true)) {
				Result = TSBIMAPToken.imapOkToken;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "NO", true)) {
				Result = TSBIMAPToken.imapNoToken;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "BAD", true)) {
				Result = TSBIMAPToken.imapBadToken;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "BYE", true)) {
				Result = TSBIMAPToken.imapByeToken;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "PREAUTH", true)) {
				// PREAUTH moves the session straight to the authenticated state.
				Result = TSBIMAPToken.imapPreAuthToken;
				FState = TSBIMAPState.imapAuthenticated;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "CAPABILITY", true)) {
				Result = TSBIMAPToken.imapCapabilityToken;
				Self.ParseCapabilities(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "LIST", true)) {
				Result = TSBIMAPToken.imapListToken;
				Self.ParseListItem(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "LSUB", true)) {
				Result = TSBIMAPToken.imapLSubToken;
				Self.ParseListItem(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "FLAGS", true)) {
				Result = TSBIMAPToken.imapFlagsToken;
				FCommandBoxState.Flags = Self.ParseFlags(Parser, true);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "PERMANENTFLAGS", true)) {
				Result = TSBIMAPToken.imapPermanentFlagsToken;
				FCommandBoxState.PermanentFlags = Self.ParseFlags(Parser, true);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "UIDNEXT", true)) {
				Result = TSBIMAPToken.imapUidNextToken;
				FCommandBoxState.NextUID = Self.ParseNumber(Parser, 0);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "UIDNOTSTICKY", true)) {
				Result = TSBIMAPToken.imapUidNotSticky;
				FCommandBoxState.UIDNotSticky = true;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "UIDVALIDITY", true)) {
				Result = TSBIMAPToken.imapUidValidToken;
				FCommandBoxState.UIDValidity = Self.ParseNumber(Parser, 0);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "UNSEEN", true)) {
				Result = TSBIMAPToken.imapUnseenToken;
				FCommandBoxState.UnseenMessages = Self.ParseNumber(Parser, 0);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "READ-WRITE", true)) {
				Result = TSBIMAPToken.imapReadWriteToken;
				FCommandBoxState.ReadWrite = true;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "READ-ONLY", true)) {
				Result = TSBIMAPToken.imapReadOnlyToken;
				FCommandBoxState.ReadWrite = false;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "STATUS", true)) {
				Result = TSBIMAPToken.imapStatusToken;
				Self.ParseStatus(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "SEARCH", true)) {
				Result = TSBIMAPToken.imapSearchToken;
				Self.ParseSearch(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "TRYCREATE", true)) {
				Result = TSBIMAPToken.imapTrycreateToken;
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "APPENDUID", true)) {
				Result = TSBIMAPToken.imapAppendUidToken;
				Self.ParseAppendUID(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "COPYUID", true)) {
				Result = TSBIMAPToken.imapCopyUidToken;
				Self.ParseCopyUID(Parser);
			}
			else if (SBStrUtils.__Global.StringEquals(Token, "ALERT", true)) {
				Result = TSBIMAPToken.imapAlertToken;
			} 
			// For status words, the next token may be a bracketed response code. Its remainder
			// becomes FServerResponse, which later error messages quote.
			if (Result == TSBIMAPToken.imapOkToken || Result == TSBIMAPToken.imapNoToken || Result == TSBIMAPToken.imapBadToken || Result == TSBIMAPToken.imapByeToken) {
				Token = Parser.NextToken();
				// A bracketed code such as UIDVALIDITY, READ-WRITE or COPYUID is parsed
				// recursively on its own parser, so the code updates state. The code text is then
				// released before FServerResponse is built.
				if (Parser.IsSection) {
					P = new SBIMAPUtils.TElIMAPParser(Token);
					try {
						P.NextToken();
						if (Self.ParseSection(P) == TSBIMAPToken.imapUnknownToken) {
							Token = Parser.GetRemainderString();
						}
					} finally {
						object ParserObj = P;
						SBUtils.__Global.FreeAndNil(ref ParserObj);
						
						P = ((SBIMAPUtils.TElIMAPParser)(ParserObj));
						SBUtils.__Global.ReleaseString(ref Token);
					}
				}

				SBUtils.__Global.ReleaseString(ref FServerResponse);
				if (SBStrUtils.__Global.StringIsEmpty(Token)) {
					FServerResponse = Parser.GetRemainderString();
				}
				else {
					FServerResponse = Token + " " + Parser.GetRemainderString();
				}
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSection", "Result: " + SBStrUtils.__Global.IntToStr((int) Result));
			}

			return Result;
		}

		/// <summary>
		/// Sends CAPABILITY through ExecuteQuery. The untagged reply reaches ParseCapabilities
		/// through ParseSection.
		/// </summary>
		protected internal void InternalGetCapabilities() {
			TElIMAPClient Self = this;
			Self.ExecuteQuery("CAPABILITY");
		}

		/// <summary>
		/// Empties both the capability list and the mechanism list. The priorities in
		/// FSASLPriorities are kept.
		/// </summary>
		protected internal void ClearCapabilities() {
			FCapabilities.Clear();
			FSASLMechanisms.Clear();
		}

		/// <summary>
		/// Raises OnCapability for one entry and stores it. For example, "AUTH=PLAIN" also adds
		/// "PLAIN" to the mechanism list and sets FSASLSupported.
		/// </summary>
		protected internal void DoCapability(string Info) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "DoCapability", "Info: " + Info);
			}

			if (FOnCapability != null) {
				FOnCapability(this, Info);
			}

			FCapabilities.Add(Info);
			if (SBStrUtils.__Global.StringStartsWith(Info, "AUTH=", true)) {
				FSASLMechanisms.Add(SBStrUtils.__Global.StringSubstring(Info, 5));
				FSASLSupported = true;
			}
		}

		/// <summary>
		/// True only when SASL is supported, the server listed the mechanism, and its stored
		/// priority is above 0.
		/// </summary>
		protected internal bool GetSASLMechanism(string Name) {
			bool result = FSASLSupported && FSASLMechanisms.IndexOf(Name) >= 0 && SBStrUtils.__Global.StrToIntDef(FSASLPriorities.Value(Name), 0) > 0;
			return result;
		}

		/// <summary>
		/// Returns the stored priority, or 0 when the name has no entry.
		/// </summary>
		protected internal int GetSASLMechanismPriority(string Name) {
			int result = SBStrUtils.__Global.StrToIntDef(FSASLPriorities.Value(Name), 0);
			return result;
		}

		/// <summary>
		/// Enabling stores priority 1 and disabling stores 0, so a mechanism enabled this way ranks
		/// below any higher number that is already set.
		/// </summary>
		protected internal void SetSASLMechanism(string Name, bool Value) {
			TElIMAPClient Self = this;
			if (Value) {
				Self.SetSASLMechanismPriority(Name, 1);
			}
			else {
				Self.SetSASLMechanismPriority(Name, 0);
			}
		}

		/// <summary>
		/// Replaces any entry for Name, then inserts it before the first entry with a higher
		/// priority. For example, [A=1, B=3] with C=2 becomes [A=1, C=2, B=3], and equal priorities
		/// go after the existing ones.
		/// </summary>
		protected internal void SetSASLMechanismPriority(string Name, int Value) {
			int i, j;
			i = FSASLPriorities.IndexOfName(Name);
			if (i >= 0) {
				((System.Collections.ArrayList) FSASLPriorities).RemoveAt(i);
			}

			i = 0;
			while (i < FSASLPriorities.Count) {
				j = SBStrUtils.__Global.StrToIntDef(FSASLPriorities.Value(i), 0);
				if (j > Value) {
					break;
				}

				i++;
			}

			FSASLPriorities.Insert(i, Name + "=" + SBStrUtils.__Global.IntToStr(Value));
		}

		/// <summary>
		/// Gives each listed mechanism that has no entry a priority based on its place in the
		/// server's list. With three mechanisms the first gets 3, the next 2 and the last 1.
		/// Existing entries, including 0s, are not changed.
		/// </summary>
		protected internal void UpdateSASLPriorities() {
			TElIMAPClient Self = this;
			int i;
			if (FSASLSupported) {
				for (i = 0; i < FSASLMechanisms.Count; i++) {
					if (FSASLPriorities.IndexOfName(FSASLMechanisms[i]) < 0) {
						Self.SetSASLMechanismPriority(FSASLMechanisms[i], FSASLMechanisms.Count - i);
					}
				}
			}
		}

		/// <summary>
		/// Reads the next token as an integer and returns DefValue when it is missing or not
		/// numeric.
		/// </summary>
		protected internal int ParseNumber(SBIMAPUtils.TElIMAPParser Parser, int DefValue) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "DefValue: " + SBStrUtils.__Global.IntToStr(DefValue));
			}

			string Token;
			int Result;
			Token = Parser.NextToken();
			Result = SBStrUtils.__Global.StrToIntDef(Token, DefValue);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "Result: " + SBStrUtils.__Global.IntToStr(Result));
			}

			return Result;
		}

		/// <summary>
		/// Rebuilds the capability and mechanism lists from one CAPABILITY line, then sets the
		/// IDLE, LOGINDISABLED and SASL-IR flags and adds default SASL priorities.
		/// </summary>
		protected internal void ParseCapabilities(SBIMAPUtils.TElIMAPParser Parser) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilities", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilities", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
			}

			string Info;
			Self.ClearCapabilities();
			while (Parser.HasMoreTokens()) {
				Info = Parser.NextToken();
				Self.DoCapability(Info);
			}

			FIdleSupported = FCapabilities.IndexOf("IDLE") >= 0;
			FLoginDisabled = FCapabilities.IndexOf("LOGINDISABLED") >= 0;
			FSASL_IR = FCapabilities.IndexOf("SASL-IR") >= 0;
			Self.UpdateSASLPriorities();
		}

		/// <summary>
		/// Parses one LIST or LSUB entry in the form (attributes) separator name. The attributes
		/// become bits, and the separator and name are decoded from imap4-utf-7.
		/// </summary>
		protected internal void ParseListItem(SBIMAPUtils.TElIMAPParser Parser) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseListItem", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseListItem", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
			}

			SBIMAPUtils.TElIMAPParser P;
			string Token, Name, Sep;
			short Flags;
			Flags = 0;
			Token = Parser.NextToken();
			// Bits 1, 2, 4, 8, 16 and 32 stand for NoSelect, NoInferiors, Marked, UnMarked,
			// HasChildren and HasNoChildren. Unknown attributes are skipped.
			if (!string.IsNullOrEmpty(Token) && Parser.IsParenthesized) {
				P = new SBIMAPUtils.TElIMAPParser(Token);
				try {
					while (P.HasMoreTokens()) {
						Token = P.NextToken();
						if (SBStrUtils.__Global.StringEquals(Token, "\\NoSelect", true)) {
							Flags |= 1;
						}
						else if (SBStrUtils.__Global.StringEquals(Token, "\\NoInferiors", true)) {
							Flags |= 2;
						}
						else if (SBStrUtils.__Global.StringEquals(Token, "\\Marked", true)) {
							Flags |= 4;
						}
						else if (SBStrUtils.__Global.StringEquals(Token, "\\UnMarked", true)) {
							Flags |= 8;
						}
						else if (SBStrUtils.__Global.StringEquals(Token, "\\HasChildren", true)) {
							Flags |= 16;
						}
						else if (SBStrUtils.__Global.StringEquals(Token, "\\HasNoChildren", true)) {
							Flags |= 32;
						} 
					}
				} finally {
					object ParserObj = P;
					SBUtils.__Global.FreeAndNil(ref ParserObj);
					
					P = ((SBIMAPUtils.TElIMAPParser)(ParserObj));
				}
			}

			Token = Parser.NextToken();
			FFromUTF7.ConvertToUnicode(SBUtils.__Global.AnsiStringOfString(Token), out Sep, 0);
			Token = Parser.NextToken();
			FFromUTF7.ConvertToUnicode(SBUtils.__Global.AnsiStringOfString(Token), out Name, 0);
			// The entry goes to the caller's list during List or LSub, and also to FMailBoxesList
			// when that is a different list. Outside those calls FCurrBoxesList is null, so the
			// entry reaches only FMailBoxesList.
			if (FCurrBoxesList != null) {
				FCurrBoxesList.Add(new TElIMAPMailBoxInfo(Flags, Sep, Name));
			}

			if (FCurrBoxesList != FMailBoxesList) {
				FMailBoxesList.Add(new TElIMAPMailBoxInfo(Flags, Sep, Name));
			}
		}

		/// <summary>
		/// Reads one token and converts it with StringToMessageFlags. When Parenthesized is false
		/// the token must have come in parentheses; otherwise the result is 0.
		/// </summary>
		protected internal short ParseFlags(SBIMAPUtils.TElIMAPParser Parser, bool Parenthesized) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parenthesized: " + SBUtils.__Global.SBBoolToStr(Parenthesized));
			}

			string Token;
			short Result = 0;
			Token = Parser.NextToken();
			if (!string.IsNullOrEmpty(Token) && (!Parenthesized ? Parser.IsParenthesized : true)) {
				Result = StringToMessageFlags(Token);
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Result: " + MessageFlagsToString(Result));
			}

			return Result;
		}

		/// <summary>
		/// Reads the mailbox name and the item list of a STATUS reply into FCommandBoxState. It
		/// returns quietly when either part is missing.
		/// </summary>
		protected internal void ParseStatus(SBIMAPUtils.TElIMAPParser Parser) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseStatus", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseStatus", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseStatus", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
			}

			string Token;
			SBIMAPUtils.TElIMAPParser Line;
			Token = Parser.NextToken();
			if (string.IsNullOrEmpty(Token)) {
				return;
			}

			// The item list must be parenthesized. Its contents are read as name-number pairs, and
			// unknown names are skipped without consuming their value.
			Token = Parser.NextToken();
			if (!string.IsNullOrEmpty(Token) ? !(Parser.IsParenthesized) : true) {
				return;
			}

			Line = new SBIMAPUtils.TElIMAPParser(Token);
			try {
				while (Line.HasMoreTokens()) {
					Token = Line.NextToken();
					if (SBStrUtils.__Global.StringEquals(Token, "MESSAGES", true)) {
						FCommandBoxState.TotalMessages = Self.ParseNumber(Line, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "UNSEEN", true)) {
						FCommandBoxState.UnseenMessages = Self.ParseNumber(Line, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "RECENT", true)) {
						FCommandBoxState.RecentMessages = Self.ParseNumber(Line, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "UIDNEXT", true)) {
						FCommandBoxState.NextUID = Self.ParseNumber(Line, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "UIDVALIDITY", true)) {
						FCommandBoxState.UIDValidity = Self.ParseNumber(Line, 0);
					} 
				}
			} finally {
				object LineObj = Line;
				SBUtils.__Global.FreeAndNil(ref LineObj);
				
				Line = ((SBIMAPUtils.TElIMAPParser)(LineObj));
			}
		}

		/// <summary>
		/// Turns one "* n FETCH (...)" or "* n EXPUNGE" line into a response line with ID n and
		/// adds it to the chosen target. With no target the line is not stored.
		/// </summary>
		protected internal void ParseFetch(int Number, SBIMAPUtils.TElIMAPParser Parser, TSBIMAPToken Token) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Number: " + SBStrUtils.__Global.IntToStr(Number));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Token: " + SBStrUtils.__Global.IntToStr((int) Token));
			}

			// FFetchResponse takes precedence. Otherwise, during IDLE, FETCH goes to
			// ChangedMessages and EXPUNGE goes to ExpungedMessages.
			TElIMAPFetchResponse Response = FFetchResponse;
			if (Response == null && FIdleUpdate != null) {
				if (Token == TSBIMAPToken.imapFetchToken) {
					Response = FIdleUpdate.ChangedMessages;
				}
				else if (Token == TSBIMAPToken.imapExpungeToken) {
					Response = FIdleUpdate.ExpungedMessages;
				} 
			}

			if (Response != null) {
				TElIMAPFetchResponseLine Line = new TElIMAPFetchResponseLine(Number);
				string Items = Parser.NextToken();
				if (!string.IsNullOrEmpty(Items) && Parser.IsParenthesized) {
					string Name, S;
					SBIMAPUtils.TElIMAPParser Parser2 = new SBIMAPUtils.TElIMAPParser(Items);
					try {
						while (Parser2.HasMoreTokens()) {
							Name = Parser2.NextToken();
							// FLAGS keeps its raw parenthesized text, while other values are
							// unquoted. Inline literals arrive here already quoted by
							// ProcessLiteral.
							if (SBStrUtils.__Global.StringEquals(Name, "FLAGS", true)) {
								S = Parser2.NextToken();
							}
							else {
								S = SBIMAPUtils.__Global.UnQuoteString(Parser2.NextToken(), true);
							}

							// When a name repeats within one line, the first value is kept.
							if (Line.GetByName(Name) == null) {
								Line.Add(new TElIMAPFetchResponseItem(Name, S));
							}
						}
					} finally {
						object ParserObj = Parser2;
						SBUtils.__Global.FreeAndNil(ref ParserObj);
						
						Parser2 = ((SBIMAPUtils.TElIMAPParser)(ParserObj));
					}
				}

				// The line is added even without items, which is how EXPUNGE entries carry only
				// their number.
				Response.Add(Line);
			}
		}

		/// <summary>
		/// Adds one line per numeric token of a SEARCH reply, and only while a fetch response is
		/// installed.
		/// </summary>
		protected internal void ParseSearch(SBIMAPUtils.TElIMAPParser Parser) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSearch", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSearch", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSearch", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
			}

			string Token;
			int ID;
			while (Parser.HasMoreTokens()) {
				Token = Parser.NextToken();
				ID = SBStrUtils.__Global.StrToIntDef(Token, -1);
				if (ID != -1 && FFetchResponse != null) {
					FFetchResponse.Add(new TElIMAPFetchResponseLine(ID));
				}
			}
		}

		/// <summary>
		/// Expands a UID set such as "3:5,8" into single IDs in FetchResponse, which is cleared
		/// first and marked as UID. Reading stops at the first space or at the end of the string.
		/// </summary>
		protected internal void ParseMessageSet(string Value, TElIMAPFetchResponse FetchResponse) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseMessageSet", "Value: " + Value);
			}

			int L = 0, R;
			int State = 0;
			int CurNum, OldNum;
			int I = 0;
			OldNum = I;
			FetchResponse.Clear();
			FetchResponse.FUID = true;
			while (State != 3) {
				// At each ':', ',', space or end of string, the digits since OldNum are parsed. A
				// ':' opens a range, and any other delimiter closes a range or adds a single
				// number.
				if (I >= ((Value != null) ? Value.Length : 0) || Value[I] == ' ') {
					State = 3;
				}
				else {
					if (Value[I] == ':') {
						State = 2;
					}
					else if (Value[I] == ',') {
						State = 1;
					}
					else {
						State = 0;
					} 
				}

				if (State != 0) {
					CurNum = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringSubstring(Value, OldNum, I - OldNum), -1);
					// Only positive numbers count. In "5:*" the "*" parses as -1, so that range
					// adds nothing.
					if (CurNum > 0) {
						// Trace of "3:5,8": ':' stores L=3, ',' adds 3, 4 and 5 and clears L, and
						// the end of the string adds 8.
						if (State == 2) {
							L = CurNum;
						}
						else {
							if (L > 0) {
								for (R = L; R <= CurNum; R++) {
									FetchResponse.AddID(R);
								}

								L = 0;
							}
							else {
								FetchResponse.AddID(CurNum);
							} 
						}
					}

					OldNum = I + 1;
				}

				I++;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseMessageSet", "FetchResponse Count: " + SBStrUtils.__Global.IntToStr(FetchResponse.Count));
			}
		}

		/// <summary>
		/// Handles [APPENDUID validity uids]. The result is cleared first, and the validity is kept
		/// only when it is positive.
		/// </summary>
		protected internal void ParseAppendUID(SBIMAPUtils.TElIMAPParser Parser) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseAppendUID", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseAppendUID", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseAppendUID", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
			}

			string Token;
			int UID;
			FAppendResult.Clear();
			Token = Parser.NextToken();
			UID = SBStrUtils.__Global.StrToIntDef(Token, -1);
			if (UID > 0) {
				FAppendResult.UIDValidity = UID;
			}

			Token = Parser.NextToken();
			Self.ParseMessageSet(Token, FAppendResult.UIDs);
		}

		/// <summary>
		/// Handles [COPYUID validity source destination], where the source and destination UID sets
		/// are expanded separately.
		/// </summary>
		protected internal void ParseCopyUID(SBIMAPUtils.TElIMAPParser Parser) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCopyUID", "Parser Source: " + Parser.Source);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCopyUID", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCopyUID", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
			}

			string Token;
			int UID;
			FCopyResult.Clear();
			Token = Parser.NextToken();
			UID = SBStrUtils.__Global.StrToIntDef(Token, -1);
			if (UID > 0) {
				FCopyResult.UIDValidity = UID;
			}

			Token = Parser.NextToken();
			Self.ParseMessageSet(Token, FCopyResult.SourceUIDs);
			Token = Parser.NextToken();
			Self.ParseMessageSet(Token, FCopyResult.DestinationUIDs);
		}

		/// <summary>
		/// Assembles a MIME message into a memory stream positioned at 0, and the caller owns that
		/// stream. A nonzero assembly code raises an error, and on any exception the stream is
		/// freed before the rethrow.
		/// </summary>
		protected internal System.IO.MemoryStream GetStreamFromMessage(SBMIME.TElMessage Message) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Message != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Message MessageID: " + Message.MessageID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Message Subject: " + Message.Subject);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Message AttachmentsCount: " + SBStrUtils.__Global.IntToStr(Message.AttachmentsCount));
			}

			int Error;
			System.IO.MemoryStream Result = new System.IO.MemoryStream();
			try {
				Error = Message.AssembleMessage(Result, false);
				if (Error != 0) {
					throw new SBMIME.EElMIMEError(161794, Error, "Mail message assembly failed", Error);
				}

				Result.Position = 0;
			} catch (System.Exception) {
				object StreamObj = Result;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				Result = ((System.IO.MemoryStream)(StreamObj));
				throw;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Result != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", Result);
			}

			return Result;
		}

		/// <summary>
		/// Same as GetStreamFromMessage, for the simple MIME message type, written with
		/// SaveToStream.
		/// </summary>
		protected internal System.IO.MemoryStream GetStreamFromSimpleMessage(SBSimpleMIME.TElSimpleMIMEMessage Message) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Message != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Message Sender: " + Message.Sender);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Message Subject: " + Message.Subject);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Message AttachmentCount: " + SBStrUtils.__Global.IntToStr(Message.AttachmentCount));
			}

			System.IO.MemoryStream Result = new System.IO.MemoryStream();
			try {
				Message.SaveToStream(Result);
				Result.Position = 0;
			} catch (System.Exception) {
				object StreamObj = Result;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				Result = ((System.IO.MemoryStream)(StreamObj));
				throw;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Result != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", Result);
			}

			return Result;
		}

		/// <summary>
		/// Runs one tagged command through the full cycle. IDLE is stopped first, because the
		/// connection cannot carry a new command while IDLE is active, and it is restarted after
		/// the final reply.
		/// </summary>
		protected internal TSBIMAPToken ExecuteQueryLog(string Command, string LogCommand) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryLog", "Command: " + LogCommand);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryLog", "LogCommand: " + LogCommand);
			}

			Self.TryIdle(false, true, true);
			Self.SendCommand(Command, LogCommand, true);
			TSBIMAPToken result = Self.ReceiveResponse();
			Self.TryIdle(true, true, true);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryLog", "Result: " + SBStrUtils.__Global.IntToStr((int) result));
			}

			return result;
		}

		/// <summary>
		/// The same cycle, where the command text is also the text shown in logs.
		/// </summary>
		protected internal TSBIMAPToken ExecuteQuery(string Command) {
			TElIMAPClient Self = this;
			TSBIMAPToken result = Self.ExecuteQueryLog(Command, Command);
			return result;
		}

		/// <summary>
		/// Sends a line without a tag and without pausing IDLE. It is used for SASL responses in
		/// the middle of an exchange, and because FLastTag is unchanged the awaited completion is
		/// still the AUTHENTICATE command's.
		/// </summary>
		protected internal TSBIMAPToken ExecuteQueryUntagged(string Command) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryUntagged", "Command: " + Command);
			}

			Self.SendCommand(Command, Command, false);
			TSBIMAPToken result = Self.ReceiveResponse();
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryUntagged", "Result: " + SBStrUtils.__Global.IntToStr((int) result));
			}

			return result;
		}

		/// <summary>
		/// Sends LOGIN with the user name and password quoted when needed. The log line replaces
		/// the password with asterisks.
		/// </summary>
		protected internal void LoginPlain(bool ReportError) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginPlain", "ReportError: " + SBUtils.__Global.SBBoolToStr(ReportError));
			}

			FAuthInProgress = true;
			TSBIMAPToken Result;
			try {
				Result = Self.ExecuteQueryLog("LOGIN " + SBIMAPUtils.__Global.QuoteStringIfNeed(FUsername) + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(FPassword), "LOGIN " + SBIMAPUtils.__Global.QuoteStringIfNeed(FUsername) + " ********");
			} finally {
				FAuthInProgress = false;
			}

			// Failure throws only when ReportError is set, so Login can go on to another method.
			// On success the state becomes authenticated.
			if (Result != TSBIMAPToken.imapOkFinalToken) {
				if (ReportError) {
					throw new EElIMAPError(92174, "Authorization failed. %sServer says: %s", "", FServerResponse);
				}
			}
			else {
				FState = TSBIMAPState.imapAuthenticated;
			}
		}

		/// <summary>
		/// Authenticates with the highest-priority SASL mechanisms. It first builds a name list,
		/// then lets the SASL client produce the initial response and the answers to each server
		/// challenge, and finally requires both client completion and a tagged OK.
		/// </summary>
		protected internal void LoginSASL(bool ReportError) {
			TElIMAPClient Self = this;
			string[] M = null;
			TSBIMAPToken Result;
			string Cmd, ErrorInfo;
			bool InitialResponse, NoSASL;
			SBSASL.TElSASLClient Client;
			int I, Cnt, Pri;
			byte[] ServerChallenge = null;
			byte[] ClientChallenge = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", "ReportError: " + SBUtils.__Global.SBBoolToStr(ReportError));
			}

			NoSASL = false;
			ErrorInfo = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref M, 0);
			FAuthInProgress = true;
			try {
				// SASLPriorities.Count - 1 .. 0 do inclusive
				for (I = FSASLPriorities.Count - 1; I >= 0; I--) {
					Pri = SBStrUtils.__Global.StrToIntDef(FSASLPriorities.Value(I), 0);
					if (Pri > 0) {
						Cnt = ((M != null) ? M.Length : 0);
						SBUtils.__Global.SetLength(ref M, Cnt + 1);
						M[Cnt] = FSASLPriorities.Name(I);
					}
					else {
						break;
					}
				}

				if (((M != null) ? M.Length : 0) > 0) {
					// The client receives the names in descending priority. A null result means no
					// usable mechanism, which is handled as NoSASL.
					Client = SBSASL.__Global.CreateSASLClient(M);
					if (Client != null) {
						try {
							Client["UserName"] = Self.Username;
							Client["Password"] = Self.Password;
							Client["AuthID"] = Self.Username;
							Client["AccessToken"] = Self.Password;
							SBUtils.__Global.SetLength(ref ServerChallenge, 0);
							SBUtils.__Global.SetLength(ref ClientChallenge, 0);
							// Processing an empty challenge yields the initial response. An empty
							// answer means the mechanism waits for the server to speak first.
							Client.ProcessChallenge(ServerChallenge, out ClientChallenge);
							InitialResponse = ((ClientChallenge != null) ? ClientChallenge.Length : 0) > 0;
							Cmd = "AUTHENTICATE " + Client.MechanismName;
							// With SASL-IR, the base64 initial response rides on the AUTHENTICATE
							// line and no separate round trip is needed.
							if (InitialResponse && FSASL_IR) {
								Cmd = Cmd + " " + SBEncoding.__Global.Base64EncodeArray(ClientChallenge, false);
								InitialResponse = false;
							}

							// Without SASL-IR, the initial response is sent as an untagged line
							// once the server answers with a continuation.
							if (InitialResponse) {
								Result = Self.ExecuteQuery(Cmd);
								if (Result == TSBIMAPToken.imapContinueToken) {
									Result = Self.ExecuteQueryUntagged(SBEncoding.__Global.Base64EncodeArray(ClientChallenge, false));
								}
							}
							else {
								Result = Self.ExecuteQuery(Cmd);
							}

							SBUtils.__Global.ReleaseArray(ref ClientChallenge);
							// Each continuation carries a base64 challenge. The answer is sent
							// untagged, and the loop continues until the server sends a final
							// token, which FAuthInProgress lets ReceiveResponse return.
							while (Result == TSBIMAPToken.imapContinueToken) {
								// FParser still holds the continuation line positioned after the
								// "+", so the next token is the challenge.
								ServerChallenge = SBEncoding.__Global.Base64DecodeArray(FParser.NextToken());
								try {
									Client.ProcessChallenge(ServerChallenge, out ClientChallenge);
									Result = Self.ExecuteQueryUntagged(SBEncoding.__Global.Base64EncodeArray(ClientChallenge, false));
								} catch (System.Exception E) {
									if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
										SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", E);
									}

									ErrorInfo = E.Message;
									Self.ExecuteQueryUntagged(SBStrUtils.__Global.EmptyString);
									break;
								}
							}

							// Both conditions must hold. A tagged OK without client completion is
							// not accepted as a login.
							if (Client.Complete && Result == TSBIMAPToken.imapOkFinalToken) {
								FState = TSBIMAPState.imapAuthenticated;
							}
							else if (ReportError) {
								if (!(string.IsNullOrEmpty(ErrorInfo))) {
									ErrorInfo = string.Format(SBUtils.__Global.UnifyFormatString("Protocol %s error: %s. "), Client.MechanismName, ErrorInfo); 
								}

								throw new EElIMAPError(92174, "Authorization failed. %sServer says: %s", ErrorInfo, FServerResponse);
							}
						} finally {
							object ClientObj = Client;
							SBUtils.__Global.FreeAndNil(ref ClientObj);
							
							Client = ((SBSASL.TElSASLClient)(ClientObj));
						}
					}
					else {
						NoSASL = true;
					}
				}
				else {
					NoSASL = true;
				}

				// Without any mechanism to try, an error is raised only when ReportError is set,
				// so Login can fall back to LOGIN.
				if (  NoSASL ? ReportError : false )
				 {
					throw new EElIMAPError(92173, "No SASL mechanisms supported by both the client and the server");
				}
			} finally {
				FAuthInProgress = false;
			}
		}

		/// <summary>
		/// Runs LIST or LSUB, with names encoded to imap4-utf-7 and quoted as needed. Entries land
		/// in List, which is cleared first and reset to null afterwards even if the command fails.
		/// </summary>
		protected internal void InternalList(string Command, string RefName, string MailBox, TElIMAPMailBoxesList List) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalList", "Command: " + Command);
			}

			FCurrBoxesList = List;
			try {
				FCurrBoxesList.Clear();
				var LocRefName = Self.ToUTF7(RefName);
				try {
					var LocMailBox = Self.ToUTF7(MailBox);
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalList", "RefName: " + LocRefName);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalList", "MailBox: " + LocMailBox);
					}

					try {
						Self.ExecuteQuery(Command + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(LocRefName) + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(LocMailBox));
					} finally {
						SBUtils.__Global.ReleaseString(ref LocMailBox);
					}
				} finally {
					SBUtils.__Global.ReleaseString(ref LocRefName);
				}
			} finally {
				FCurrBoxesList = null;
			}
		}

		/// <summary>
		/// Runs SELECT, EXAMINE or STATUS. Parsed data goes into FMailBoxState when ChangeSelected
		/// is set, and into a new state object otherwise.
		/// </summary>
		protected internal TElIMAPMailBoxState InternalBoxState(string Command, bool ChangeSelected, string MailBox, string Arguments) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "ChangeSelected: " + SBUtils.__Global.SBBoolToStr(ChangeSelected));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "MailBox: " + Self.ToUTF7(MailBox));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "Arguments: " + Arguments);
			}

			string LocMailBox, TmpS;
			TElIMAPMailBoxState Result;
			if (ChangeSelected) {
				// The selected-box object is reused without a reset, so fields the server does not
				// report keep their earlier values.
				Result = FMailBoxState;
			}
			else {
				Result = new TElIMAPMailBoxState();
			}

			try {
				// ParseSection and ParseStatus write to FCommandBoxState, so this redirection
				// decides which object receives the data. The finally block restores it.
				FCommandBoxState = Result;
				LocMailBox = Self.ToUTF7(MailBox);
				TmpS = Command + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(LocMailBox);
				SBUtils.__Global.ReleaseString(ref LocMailBox);
				if (!(string.IsNullOrEmpty(Arguments))) {
					TmpS = TmpS + " " + Arguments;
				}

				Self.ExecuteQuery(TmpS);
				SBUtils.__Global.ReleaseString(ref TmpS);
			} finally {
				FCommandBoxState = FMailBoxState;
			}

			// The selected mailbox and state change only after the command succeeded. A thrown NO
			// leaves them as they were.
			if (ChangeSelected) {
				FMailBox = MailBox;
				FState = TSBIMAPState.imapSelected;
			}

			return Result;
		}

		/// <summary>
		/// Arguments is appended with no separator, so callers that pass arguments start them with
		/// a space, as RenameBox does.
		/// </summary>
		protected internal void InternalBoxOperation(string Command, string MailBox, string Arguments) {
			TElIMAPClient Self = this;
			Self.ExecuteQuery(Command + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(Self.ToUTF7(MailBox)) + Arguments);
		}

		/// <summary>
		/// Runs FETCH in the selected state and returns the lines that ParseFetch collected into a
		/// new response object.
		/// </summary>
		protected internal TElIMAPFetchResponse InternalFetch(string Command, bool UID, string DataItemNames) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "DataItemNames: " + DataItemNames);
			}

			Self.CheckState(TSBIMAPState.imapSelected);
			string LocAns;
			TElIMAPFetchResponse Result = new TElIMAPFetchResponse(UID);
			FFetchResponse = Result;
			try {
				// Item lists with a space get parentheses. Fetch(1, 5, false, "FLAGS UID") sends
				// "FETCH 1:5 (FLAGS UID)", while a single "FLAGS" is sent bare.
				if (SBStrUtils.__Global.StringIndexOf(DataItemNames, ' ') >= 0) {
					LocAns = Command + "(" + DataItemNames + ")";
				}
				else {
					LocAns = Command + DataItemNames;
				}

				Self.ExecuteQuery(LocAns);
				SBUtils.__Global.ReleaseString(ref LocAns);
			} finally {
				FFetchResponse = null;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Result != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "Result Count: " + SBStrUtils.__Global.IntToStr(Result.Count));
			}

			return Result;
		}

		/// <summary>
		/// Command already ends with a space, and the destination name is appended encoded and
		/// quoted. COPYUID data reaches FCopyResult during the reply and is then copied out.
		/// </summary>
		protected internal void InternalCopy(string Command, bool UID, string MailBox, TElIMAPCopyResult CopyResult) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalCopy", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalCopy", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalCopy", "MailBox: " + Self.ToUTF7(MailBox));
			}

			Self.ExecuteQuery(Command + SBIMAPUtils.__Global.QuoteStringIfNeed(Self.ToUTF7(MailBox)));
			if (CopyResult != null) {
				CopyResult.CopyFrom(FCopyResult);
			}
		}

		/// <summary>
		/// Builds a STORE command with the flag operation and collects the FETCH replies in
		/// Response, which is cleared first. The response object may be null when no replies are
		/// needed.
		/// </summary>
		protected internal void InternalStore(string Command, bool UID, TSBIMAPStoreFlagsOperation Operation, short Flags, bool Silent, TElIMAPFetchResponse Response) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Operation: " + SBStrUtils.__Global.IntToStr((int) Operation));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Flags: " + MessageFlagsToString(Flags));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Silent: " + SBUtils.__Global.SBBoolToStr(Silent));
			}

			Self.CheckState(TSBIMAPState.imapSelected);
			if (Response != null) {
				Response.Clear();
			}

			FFetchResponse = Response;
			try {
				string TmpS;
				if (Operation == TSBIMAPStoreFlagsOperation.imapAddFlags) {
					TmpS = Command + "+";
				}
				else if (Operation == TSBIMAPStoreFlagsOperation.imapRemoveFlags) {
					TmpS = Command + "-";
				}
				else {
					TmpS = Command;
				}

				// For an add with Silent and Flags 8, the command becomes "STORE 1:3 +FLAGS.SILENT
				// (\Seen)". A replace operation gets no sign.
				TmpS = TmpS + "FLAGS";
				if (Silent) {
					TmpS = TmpS + ".SILENT";
				}

				TmpS = TmpS + " " + MessageFlagsToString(Flags);
				Self.ExecuteQuery(TmpS);
				SBUtils.__Global.ReleaseString(ref TmpS);
			} finally {
				FFetchResponse = null;
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && Response != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Response Count: " + SBStrUtils.__Global.IntToStr(Response.Count));
			}
		}

		/// <summary>
		/// Sends APPEND with a literal of the remaining stream bytes. The server's continuation
		/// must arrive before the body is sent, and then the tagged completion is awaited. IDLE is
		/// paused for the whole exchange and resumed in the finally block.
		/// </summary>
		protected internal void InternalAppend(string MailBox, short Flags, string DateTimeStr, System.IO.Stream Stream, TElIMAPAppendResult AppendResult) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "MailBox: " + Self.ToUTF7(MailBox));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "Flags: " + MessageFlagsToString(Flags));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "DateTimeStr: " + DateTimeStr);
				if (Stream != null) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "Stream:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", Stream);
				}
			}

			Self.TryIdle(false, true, true);
			try {
				int Len;
				string S, LocFlags;
				S = "APPEND " + SBIMAPUtils.__Global.QuoteStringIfNeed(Self.ToUTF7(MailBox)) + " ";
				LocFlags = MessageFlagsToString(Flags);
				if (!(string.IsNullOrEmpty(LocFlags))) {
					S = S + LocFlags + " ";
				}

				SBUtils.__Global.ReleaseString(ref LocFlags);
				if (!(string.IsNullOrEmpty(DateTimeStr))) {
					S = S + "\"" + DateTimeStr + "\" ";
				}

				// The literal length is the bytes from the current position to the end, so only
				// the rest of the stream is sent.
				Len = (int)(SBStreams.__Global.StreamSize(Stream) - SBStreams.__Global.StreamPosition(Stream));
				S = S + "{" + SBStrUtils.__Global.IntToStr(Len) + "}";
				Self.SendCommand(S, S, true);
				// ReturnContinue makes the "+" come back instead of being skipped. An OK or an
				// error ends the command without sending the body.
				if (Self.ReceiveResponse(true) == TSBIMAPToken.imapContinueToken) {
					Self.SendStream(Stream, Len);
					S = SBStrUtils.__Global.EmptyString;
					// The empty line supplies the CRLF that ends the APPEND command after the
					// literal.
					Self.SendCommand(S, S, false);
					SBUtils.__Global.ReleaseString(ref S);
					Self.ReceiveResponse();
					if (AppendResult != null) {
						AppendResult.CopyFrom(FAppendResult);
					}
				}
			} finally {
				Self.TryIdle(true, true, true);
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone && AppendResult != null) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "AppendResult UIDValidity: " + SBStrUtils.__Global.IntToStr(AppendResult.UIDValidity));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "AppendResult UIDs Count: " + SBStrUtils.__Global.IntToStr(AppendResult.UIDs.Count));
			}
		}

		/// <summary>
		/// Composes the command prefix. ("1:5", true, "FETCH", true) gives "UID FETCH 1:5 ", and an
		/// empty sequence leaves out the number part.
		/// </summary>
		protected internal static string MessagesToString(string Sequence, bool UID, string Command, bool AppendSpace) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "Sequence: " + Sequence);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "AppendSpace: " + SBUtils.__Global.SBBoolToStr(AppendSpace));
			}

			string Result;
			if (UID) {
				Result = "UID ";
			}
			else {
				Result = SBStrUtils.__Global.EmptyString;
			}

			Result = Result + Command;
			if (!string.IsNullOrEmpty(Sequence)) {
				Result = Result + " " + Sequence;
			}

			if (AppendSpace) {
				Result = Result + " ";
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "Result: " + Result);
			}

			return Result;
		}

		/// <summary>
		/// Formats a message range. (0, int.MaxValue) gives "1:*", (4, 4) gives "4" and (2, 7)
		/// gives "2:7", because a First of 0 is read as 1.
		/// </summary>
		protected internal static string RangeToString(int First, int Last) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "RangeToString", "First: " + SBStrUtils.__Global.IntToStr(First));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "RangeToString", "Last: " + SBStrUtils.__Global.IntToStr(Last));
			}

			if (First == 0) {
				First = 1;
			}

			string Result = SBStrUtils.__Global.IntToStr(First);
			if (Last == int.MaxValue) {
				Result = Result + ":*";
			}
			else if (First != Last) {
				Result = Result + ":" + SBStrUtils.__Global.IntToStr(Last);
			} 
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "RangeToString", "Result: " + Result);
			}

			return Result;
		}

		protected internal static string MessageRangeToString(int First, int Last, bool UID, string Command, bool AppendSpace) {
			string Result = MessagesToString(RangeToString(First, Last), UID, Command, AppendSpace);
			return Result;
		}

		/// <summary>
		/// Compresses the IDs of a response into ranges, in list order without sorting. For
		/// example, IDs 1, 2, 3, 7, 9, 10 give "1:3,7,9:10".
		/// </summary>
		protected internal static string MessageSetToString(TElIMAPFetchResponse Sequence, bool UID, string Command, bool AppendSpace) {
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "Sequence Count: " + SBStrUtils.__Global.IntToStr(Sequence.Count));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "AppendSpace: " + SBUtils.__Global.SBBoolToStr(AppendSpace));
			}

			int I, L, R, ID;
			string TmpS = SBStrUtils.__Global.EmptyString;
			string Delim = SBStrUtils.__Global.EmptyString;
			if (Sequence != null && Sequence.Count != 0) {
				ID = Sequence.Get(0).ID;
				if (Sequence.Count == 1) {
					TmpS = SBStrUtils.__Global.IntToStr(ID);
				}
				else {
					L = ID;
					R = ID;
					for (I = 1; I <= Sequence.Count - 1; I++) {
						ID = Sequence.Get(I).ID;
						// Consecutive IDs extend the current run. Any gap writes out the run and
						// starts a new one, with commas between pieces.
						if (ID == R + 1) {
							R = ID;
						}
						else {
							TmpS = TmpS + Delim + RangeToString(L, R);
							if (string.IsNullOrEmpty(Delim)) {
								Delim = ",";
							}

							L = ID;
							R = ID;
						} 

						// The last element always writes the open run.
						if (I == Sequence.Count - 1) {
							TmpS = TmpS + Delim + RangeToString(L, R);
						}
					}
				} 
			}

			string Result = MessagesToString(TmpS, UID, Command, AppendSpace);
			SBUtils.__Global.ReleaseString(ref TmpS);
			SBUtils.__Global.ReleaseString(ref Delim);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "Result: " + Result);
			}

			return Result;
		}

		/// <summary>
		/// Bits 1, 2, 4, 8, 16, 32 and 64 map to Answered, Flagged, Deleted, Seen, Draft, \* and
		/// Recent. For example, 9 gives "(\Answered \Seen)" and 0 gives an empty string.
		/// </summary>
		protected internal static string MessageFlagsToString(short Flags) {
			string Result = SBStrUtils.__Global.EmptyString;
			if ((Flags & 1) != 0) {
				Result = Result + " \\Answered";
			}

			if ((Flags & 2) != 0) {
				Result = Result + " \\Flagged";
			}

			if ((Flags & 4) != 0) {
				Result = Result + " \\Deleted";
			}

			if ((Flags & 8) != 0) {
				Result = Result + " \\Seen";
			}

			if ((Flags & 16) != 0) {
				Result = Result + " \\Draft";
			}

			if ((Flags & 32) != 0) {
				Result = Result + " \\*";
			}

			if ((Flags & 64) != 0) {
				Result = Result + " \\Recent";
			}

			// The leading space of the first flag is dropped before the parentheses are added.
			if (!string.IsNullOrEmpty(Result)) {
				Result = SBStrUtils.__Global.StringRemove(Result, 0, 1);
				Result = "(" + Result + ")";
			}

			return Result;
		}

		/// <summary>
		/// The reverse of MessageFlagsToString. Each known flag token sets its bit, and unknown
		/// keywords are skipped, so \Seen together with an unknown keyword gives 8.
		/// </summary>
		protected internal static short StringToMessageFlags(string Value) {
			string Token;
			SBIMAPUtils.TElIMAPParser Parser = new SBIMAPUtils.TElIMAPParser(Value);
			short Result = 0;
			try {
				while (Parser.HasMoreTokens()) {
					Token = Parser.NextToken();
					if (SBStrUtils.__Global.StringEquals(Token, "\\Deleted", true)) {
						Result |= 4;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "\\Flagged", true)) {
						Result |= 2;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "\\Answered", true)) {
						Result |= 1;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "\\Seen", true)) {
						Result |= 8;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "\\Draft", true)) {
						Result |= 16;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "\\*", true)) {
						Result |= 32;
					}
					else if (SBStrUtils.__Global.StringEquals(Token, "\\Recent", true)) {
						Result |= 64;
					} 
				}
			} finally {
				object ParserObj = Parser;
				SBUtils.__Global.FreeAndNil(ref ParserObj);
				
				Parser = ((SBIMAPUtils.TElIMAPParser)(ParserObj));
			}

			return Result;
		}

		/// <summary>
		/// Starts IDLE when the session is past the not-authenticated state, an OnIdle handler
		/// exists, and, for automatic starts, IdleAuto is set. Any active IDLE is ended first, so a
		/// restart sends DONE before the new IDLE.
		/// </summary>
		protected internal void IdleStart(bool Auto, bool RestartTimer) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "IdleStart", "Auto: " + SBUtils.__Global.SBBoolToStr(Auto));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "IdleStart", "RestartTimer: " + SBUtils.__Global.SBBoolToStr(RestartTimer));
			}

			if (FIdleActive) {
				Self.IdleStop(RestartTimer);
			}

			FIdleLock.Acquire();
			try {
				if (FState > TSBIMAPState.imapNotAuthenticated && (Auto ? FIdleAuto : true) && FOnIdle != null) {
					// IDLE is tagged, and the idle and timeout threads start right after it is
					// sent.
					Self.SendCommand("IDLE", "IDLE", true);
					FIdleThread.Start();
					FTimeoutThread.Start();
					FIdleActive = true;
				}
				else {
					FIdleActive = false;
				} 
			} finally {
				FIdleLock.Release();
			}
		}

		/// <summary>
		/// Ends IDLE by sending DONE untagged. The timer stops only when asked, and the method
		/// waits for the idle thread to finish before clearing the flag.
		/// </summary>
		protected internal void IdleStop(bool StopTimer) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "IdleStop", "StopTimer: " + SBUtils.__Global.SBBoolToStr(StopTimer));
			}

			FIdleLock.Acquire();
			try {
				if (FIdleActive) {
					Self.SendCommand("DONE", "DONE", false);
					if (StopTimer) {
						FTimeoutThread.Stop();
					}

					FIdleThread.WaitStop();
					FIdleActive = false;
				}
			} finally {
				FIdleLock.Release();
			}
		}

		/// <summary>
		/// Does nothing unless the server listed IDLE. Otherwise it starts or stops IDLE as asked.
		/// </summary>
		protected internal void TryIdle(bool Start, bool Auto, bool RestartTimer) {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "TryIdle", "Start: " + SBUtils.__Global.SBBoolToStr(Start));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "TryIdle", "Auto: " + SBUtils.__Global.SBBoolToStr(Auto));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "TryIdle", "RestartTimer: " + SBUtils.__Global.SBBoolToStr(RestartTimer));
			}

			if (FIdleSupported) {
				if (Start) {
					Self.IdleStart(Auto, RestartTimer);
				}
				else {
					Self.IdleStop(RestartTimer);
				} 
			}
		}

		/// <summary>
		/// Raises OnIdle with the collected update.
		/// </summary>
		protected internal void DoOnIdle(TElIMAPIdleUpdate Update) {
			if (FOnIdle != null) {
				FOnIdle(this, Update);
			}
		}

		/// <summary>
		/// The setters for IdleAuto, IdleTimeout and OnIdle all restart IDLE at once. Turning
		/// IdleAuto off ends a running IDLE, because the restart condition then fails.
		/// </summary>
		protected internal void SetIdleAuto(bool Value) {
			TElIMAPClient Self = this;
			FIdleAuto = Value;
			Self.TryIdle(true, true, true);
		}

		protected internal void SetIdleTimeout(int Value) {
			TElIMAPClient Self = this;
			FIdleTimeout = Value;
			Self.TryIdle(true, true, true);
		}

		protected internal void SetOnIdle(TSBIMAPIdleEvent Value) {
			TElIMAPClient Self = this;
			FOnIdle = Value;
			Self.TryIdle(true, true, true);
		}

		/// <summary>
		/// Sets the defaults: port 143, a 10000-byte line limit, explicit TLS mode, SASL priority 2
		/// above LOGIN priority 1, and capabilities fetched both on connect and after login.
		/// </summary>
		public TElIMAPClient() : base()
			 {
			TElIMAPClient Self = this;
			FPassword = SBStrUtils.__Global.EmptyString;
			FUsername = SBStrUtils.__Global.EmptyString;
			FPort = 143;
			// Set through the property, so SetMaxLineLength allocates the buffer while both
			// indices are still 0.
			Self.MaxLineLength = 10000;
			FReceiveLock = new SBThreading.TElCriticalSection();
			FTimeoutThread = new TElIMAPTimeoutThread(this);
			FParser = new SBIMAPUtils.TElIMAPParser();
			Self.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
			FSASLMechanisms = new SBStringList.TElStringList();
			FSASLPriorities = new SBStringList.TElStringList();
			FPlainLogin = 1;
			FSASLLogin = 2;
			FSASLSupported = false;
			FSASL_IR = false;
			FAuthInProgress = false;
			FLoginDisabled = false;
			FAutoCAPA = TSBIMAPAutoCAPAMode.capaBoth;
			FCapabilities = new SBStringList.TElStringList();
			FCapabilities.CaseSensitive = false;
			FCapabilities.Sorted = true;
			FFromUTF7 = new SBChSConv.TPlConverter("imap4-utf-7", "utf-16");
			FToUTF7 = new SBChSConv.TPlConverter("utf-16", "imap4-utf-7");
			FMailBoxesList = new TElIMAPMailBoxesList();
			// Until a List call runs, the current list is FMailBoxesList itself, so ParseListItem
			// does not add an entry twice.
			FCurrBoxesList = FMailBoxesList;
			FMailBox = SBStrUtils.__Global.EmptyString;
			FMailBoxState = new TElIMAPMailBoxState();
			FCommandBoxState = FMailBoxState;
			FFetchResponse = null;
			FAppendResult = new TElIMAPAppendResult();
			FCopyResult = new TElIMAPCopyResult();
			FIdleSupported = false;
			FIdleActive = false;
			FIdleAuto = true;
			FIdleTimeout = 29 * 60;
			FIdleUpdate = null;
			FIdleLock = new SBThreading.TElCriticalSection();
			FIdleThread = new TElIMAPIdleThread(this);
		}

		/// <summary>
		/// Destroys the idle and timeout threads first, then frees the shared objects, locks,
		/// converters, parser and lists, and finally releases the credentials before the base
		/// teardown.
		/// </summary>
		public override void Destroy() {
			FTimeoutThread.Destroy();
			FTimeoutThread = null;
			FIdleThread.Destroy();
			FIdleThread = null;
			object Obj = FIdleUpdate;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FIdleUpdate = ((TElIMAPIdleUpdate)(Obj));
			FCommandBoxState = null;
			Obj = FMailBoxState;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FMailBoxState = ((TElIMAPMailBoxState)(Obj));
			SBUtils.__Global.ReleaseString(ref FMailBox);
			FMailBoxesList = null;
			Obj = FAppendResult;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FAppendResult = ((TElIMAPAppendResult)(Obj));
			Obj = FCopyResult;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FCopyResult = ((TElIMAPCopyResult)(Obj));
			Obj = FIdleLock;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FIdleLock = ((SBThreading.TElCriticalSection)(Obj));
			Obj = FReceiveLock;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FReceiveLock = ((SBThreading.TElCriticalSection)(Obj));
			Obj = FFromUTF7;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FFromUTF7 = ((SBChSConv.TPlConverter)(Obj));
			Obj = FToUTF7;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FToUTF7 = ((SBChSConv.TPlConverter)(Obj));
			Obj = FParser;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FParser = ((SBIMAPUtils.TElIMAPParser)(Obj));
			Obj = FSASLMechanisms;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FSASLMechanisms = ((SBStringList.TElStringList)(Obj));
			Obj = FSASLPriorities;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FSASLPriorities = ((SBStringList.TElStringList)(Obj));
			Obj = FCapabilities;
			SBUtils.__Global.FreeAndNil(ref Obj);
			
			FCapabilities = ((SBStringList.TElStringList)(Obj));
			SBUtils.__Global.ReleaseString(ref FServerResponse);
			SBUtils.__Global.ReleaseString(ref FPassword, true);
			SBUtils.__Global.ReleaseString(ref FUsername);

			base.Destroy();
		}

		/// <summary>
		/// Connects, reads the greeting, resets the tag counter and capability lists, and fetches
		/// capabilities when AutoCAPA asks for it on connect.
		/// </summary>
		public override void Open() {
			TElIMAPClient Self = this;
			// A license check runs before any connection work and may throw.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !(SBUtils.__Global.SwSPackageIncluded(19))) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			if (SBUtils.__Global.GetTimeLen() != 1u) {
				__Global.TickCounter();
			}

			string TmpS = null;
			// An empty address is rejected before any connection is attempted.
			if (SBStrUtils.__Global.StringIsEmpty(Address)) {
				throw new EElIMAPError(92163, "No IMAP server address specified");
			}

			base.Open();
			FState = TSBIMAPState.imapNotAuthenticated;
			// The greeting is read as a raw line and not parsed, so a PREAUTH greeting does not
			// change FState.
			TmpS = Self.ReceiveLine();
			SBUtils.__Global.ReleaseString(ref TmpS);
			FTagCounter = 1;
			FLastTag = SBStrUtils.__Global.EmptyString;
			Self.ClearCapabilities();
			if (FAutoCAPA == TSBIMAPAutoCAPAMode.capaOnConnect || FAutoCAPA == TSBIMAPAutoCAPAMode.capaBoth) {
				Self.InternalGetCapabilities();
			}
		}

		/// <summary>
		/// Sends STARTTLS, starts TLS on the open connection, and then asks for capabilities again
		/// over the protected channel.
		/// </summary>
		public void EstablishSSLSession() {
			TElIMAPClient Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "EstablishSSLSession", "Establishing SSL Session");
			}

			Self.CheckState(TSBIMAPState.imapNotAuthenticated);
			Self.ExecuteQuery("STARTTLS");
			StartTLS();
			Self.InternalGetCapabilities();
		}

		public void ObtainCapabilities() {
			TElIMAPClient Self = this;
			Self.InternalGetCapabilities();
		}

		/// <summary>
		/// Authenticates by priority. STARTTLS runs first when UseSSL is set in explicit mode and
		/// TLS is not yet active. Capabilities are fetched afterwards when AutoCAPA includes login.
		/// </summary>
		public void Login() {
			TElIMAPClient Self = this;
			Self.CheckState(TSBIMAPState.imapNotAuthenticated);
			if (FUseSSL && FSSLMode == SBSSLCommon.TSBSSLMode.smExplicit ? !(FClient.Active) : false) {
				Self.EstablishSSLSession();
			}

			int PlainPriority, SASLPriority;
			PlainPriority = FPlainLogin;
			SASLPriority = FSASLLogin;
			// SASL counts only when the server listed an AUTH= capability.
			if (!FSASLSupported) {
				SASLPriority = 0;
			}

			// The loop runs while either priority is positive. Each attempt zeroes its own
			// priority in a finally block, so each method is tried at most once.
			while (  PlainPriority <= 0 ? SASLPriority > 0 : true )
			 {
				if (SASLPriority >= PlainPriority) {
					try {
						// With the defaults and SASL available, SASL (2) goes first with
						// ReportError false, because LOGIN (1) is still left as a fallback.
						Self.LoginSASL(PlainPriority == 0);
					} finally {
						SASLPriority = 0;
					}
				}
				else if (PlainPriority > SASLPriority) {
					try {
						// LOGIN reports its own error only when no SASL attempt remains.
						Self.LoginPlain(SASLPriority == 0);
					} finally {
						PlainPriority = 0;
					}
				} 
				if (FState == TSBIMAPState.imapAuthenticated) {
					break;
				}
			}

			// This is reached when no method was tried or both failed silently.
			if (FState != TSBIMAPState.imapAuthenticated) {
				throw new EElIMAPError(92174, "Authorization failed. %sServer says: %s", "", FServerResponse);
			}

			if (FAutoCAPA == TSBIMAPAutoCAPAMode.capaOnLogin || FAutoCAPA == TSBIMAPAutoCAPAMode.capaBoth) {
				Self.InternalGetCapabilities();
			}
		}

		/// <summary>
		/// Ends IDLE, sends LOGOUT unless Silent is set or the connection is down, then closes the
		/// base connection and resets all session fields even if something throws.
		/// </summary>
		public override void Close(bool Silent = false) {
			TElIMAPClient Self = this;
			Self.TryIdle(false, false, true);
			// The state drops before LOGOUT, so the TryIdle call inside ExecuteQueryLog cannot
			// start IDLE again.
			FState = TSBIMAPState.imapNotAuthenticated;
			try {
				if (!Silent && Self.Active) {
					try {
						Self.ExecuteQuery("LOGOUT");
					} catch (System.Exception E) {
						if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone) {
							SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "Close", E);
						}

						// Any LOGOUT failure, including the error ReceiveResponse raises for an
						// untagged BYE, makes the base close silent.
						Silent = true;
					}
				}

				base.Close(Silent);
			} finally {
				// Resets the tag counter, buffer indices, state and mechanism list. The buffer
				// bytes are zeroed, and Enabled follows the SSL mode again.
				FTagCounter = 1;
				FLastTag = SBStrUtils.__Global.EmptyString;
				Enabled = FSSLMode == SBSSLCommon.TSBSSLMode.smImplicit;
				FBufferFirst = 0;
				FBufferLast = 0;
				FState = TSBIMAPState.imapNotAuthenticated;
				System.Array.Clear(FBuffer, 0, ((FBuffer != null) ? ((System.Array) FBuffer).Length : 0));
				FSASLMechanisms.Clear();
			}
		}

		public void Noop() {
			TElIMAPClient Self = this;
			Self.ExecuteQuery("NOOP");
		}

		public void List(string RefName, string MailBox, TElIMAPMailBoxesList List) {
			TElIMAPClient Self = this;
			Self.InternalList("LIST", RefName, MailBox, List);
		}

		public void LSub(string RefName, string MailBox, TElIMAPMailBoxesList List) {
			TElIMAPClient Self = this;
			Self.InternalList("LSUB", RefName, MailBox, List);
		}

		/// <summary>
		/// SELECT and EXAMINE fill FMailBoxState and, on success, make the box the selected one.
		/// </summary>
		public TElIMAPMailBoxState SelectBox(string MailBox) {
			TElIMAPClient Self = this;
			TElIMAPMailBoxState result = Self.InternalBoxState("SELECT", true, MailBox, "");
			return result;
		}

		public TElIMAPMailBoxState ExamineBox(string MailBox) {
			TElIMAPClient Self = this;
			TElIMAPMailBoxState result = Self.InternalBoxState("EXAMINE", true, MailBox, "");
			return result;
		}

		/// <summary>
		/// STATUS fills a new state object, so the selected box's data is left alone. The items are
		/// formatted by FormatStatusItems and put in parentheses.
		/// </summary>
		public TElIMAPMailBoxState StatusBox(string MailBox, short Items) {
			TElIMAPClient Self = this;
			string StatusBoxRes = null;
			StatusBoxRes = "(" + SBStrUtils.__Global.StringTrimStart(__Global.FormatStatusItems(Items)) + ")";
			TElIMAPMailBoxState result = Self.InternalBoxState("STATUS", false, MailBox, StatusBoxRes);
			SBUtils.__Global.ReleaseString(ref StatusBoxRes);
			return result;
		}

		/// <summary>
		/// Requires the selected state, and after CLOSE returns to the authenticated state with no
		/// mailbox.
		/// </summary>
		public void CloseBox() {
			TElIMAPClient Self = this;
			Self.CheckState(TSBIMAPState.imapSelected);
			Self.ExecuteQuery("CLOSE");
			FMailBox = SBStrUtils.__Global.EmptyString;
			FState = TSBIMAPState.imapAuthenticated;
		}

		public TElIMAPFetchResponse Fetch(int First, int Last, bool UID, string DataItemNames) {
			TElIMAPClient Self = this;
			string Sequence = null;
			Sequence = MessageRangeToString(First, Last, UID, "FETCH", true);
			TElIMAPFetchResponse result = Self.InternalFetch(Sequence, UID, DataItemNames);
			SBUtils.__Global.ReleaseString(ref Sequence);
			return result;
		}

		/// <summary>
		/// The UID mode comes from the sequence object itself, and its IDs are compressed into
		/// ranges by MessageSetToString.
		/// </summary>
		public TElIMAPFetchResponse Fetch(TElIMAPFetchResponse Sequence, string DataItemNames) {
			TElIMAPClient Self = this;
			string SeqStr = null;
			SeqStr = MessageSetToString(Sequence, Sequence.UID, "FETCH", true);
			TElIMAPFetchResponse result = Self.InternalFetch(SeqStr, Sequence.UID, DataItemNames);
			SBUtils.__Global.ReleaseString(ref SeqStr);
			return result;
		}

		public void Store(int First, int Last, bool UID, TSBIMAPStoreFlagsOperation Operation, short Flags, bool Silent, TElIMAPFetchResponse Response) {
			TElIMAPClient Self = this;
			string Sequence = null;
			Sequence = MessageRangeToString(First, Last, UID, "STORE", true);
			Self.InternalStore(Sequence, UID, Operation, Flags, Silent, Response);
			SBUtils.__Global.ReleaseString(ref Sequence);
		}

		public void Store(TElIMAPFetchResponse Sequence, TSBIMAPStoreFlagsOperation Operation, short Flags, bool Silent, TElIMAPFetchResponse Response) {
			TElIMAPClient Self = this;
			string SeqStr = null;
			SeqStr = MessageSetToString(Sequence, Sequence.UID, "STORE", true);
			Self.InternalStore(SeqStr, Sequence.UID, Operation, Flags, Silent, Response);
			SBUtils.__Global.ReleaseString(ref SeqStr);
		}

		/// <summary>
		/// Each EXPUNGE reply adds its message number to Response through the FFetchResponse path
		/// of ParseFetch.
		/// </summary>
		public void Expunge(TElIMAPFetchResponse Response) {
			TElIMAPClient Self = this;
			Self.CheckState(TSBIMAPState.imapSelected);
			if (Response != null) {
				Response.Clear();
			}

			FFetchResponse = Response;
			try {
				Self.ExecuteQuery("EXPUNGE");
			} finally {
				FFetchResponse = null;
			}
		}

		/// <summary>
		/// These overloads serialize the message into a temporary stream, append it, and free the
		/// stream whether or not the append succeeds.
		/// </summary>
		public void Append(string MailBox, short Flags, SBMIME.TElMessage Message, TElIMAPAppendResult AppendResult = null) {
			TElIMAPClient Self = this;
			var MsgStream = Self.GetStreamFromMessage(Message);
			try {
				Self.Append(MailBox, Flags, (System.IO.Stream) MsgStream, AppendResult);
			} finally {
				object StreamObj = MsgStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				MsgStream = ((System.IO.MemoryStream)(StreamObj));
			}
		}

		public void Append(string MailBox, short Flags, System.DateTime DateTime, SBMIME.TElMessage Message, TElIMAPAppendResult AppendResult = null) {
			TElIMAPClient Self = this;
			var MsgStream = Self.GetStreamFromMessage(Message);
			try {
				Self.Append(MailBox, Flags, DateTime, (System.IO.Stream) MsgStream, AppendResult);
			} finally {
				object StreamObj = MsgStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				MsgStream = ((System.IO.MemoryStream)(StreamObj));
			}
		}

		public void Append(string MailBox, short Flags, SBSimpleMIME.TElSimpleMIMEMessage Message, TElIMAPAppendResult AppendResult = null) {
			TElIMAPClient Self = this;
			var MsgStream = Self.GetStreamFromSimpleMessage(Message);
			try {
				Self.Append(MailBox, Flags, (System.IO.Stream) MsgStream, AppendResult);
			} finally {
				object StreamObj = MsgStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				MsgStream = ((System.IO.MemoryStream)(StreamObj));
			}
		}

		public void Append(string MailBox, short Flags, System.DateTime DateTime, SBSimpleMIME.TElSimpleMIMEMessage Message, TElIMAPAppendResult AppendResult = null) {
			TElIMAPClient Self = this;
			var MsgStream = Self.GetStreamFromSimpleMessage(Message);
			try {
				Self.Append(MailBox, Flags, DateTime, (System.IO.Stream) MsgStream, AppendResult);
			} finally {
				object StreamObj = MsgStream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				MsgStream = ((System.IO.MemoryStream)(StreamObj));
			}
		}

		public void Append(string MailBox, short Flags, System.IO.Stream Stream, TElIMAPAppendResult AppendResult = null) {
			TElIMAPClient Self = this;
			Self.InternalAppend(MailBox, Flags, SBStrUtils.__Global.EmptyString, Stream, AppendResult);
		}

		/// <summary>
		/// The date is formatted as an RFC 822 string and reshaped by ChangeTimeString for the
		/// APPEND date argument, which InternalAppend puts in quotes.
		/// </summary>
		public void Append(string MailBox, short Flags, System.DateTime DateTime, System.IO.Stream Stream, TElIMAPAppendResult AppendResult = null) {
			TElIMAPClient Self = this;
			string DateTimeRFC822 = null;
			string DateTimeIMAP = null;
			DateTimeRFC822 = SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(DateTime);
			DateTimeIMAP = __Global.ChangeTimeString(DateTimeRFC822, ' ', '-');
			Self.InternalAppend(MailBox, Flags, DateTimeIMAP, Stream, AppendResult);
			SBUtils.__Global.ReleaseString(ref DateTimeIMAP);
			SBUtils.__Global.ReleaseString(ref DateTimeRFC822);
		}

		public void Copy(int First, int Last, bool UID, string MailBox, TElIMAPCopyResult CopyResult = null) {
			TElIMAPClient Self = this;
			string Sequence = null;
			Sequence = MessageRangeToString(First, Last, UID, "COPY", true);
			Self.InternalCopy(Sequence, UID, MailBox, CopyResult);
			SBUtils.__Global.ReleaseString(ref Sequence);
		}

		public void Copy(TElIMAPFetchResponse Sequence, string MailBox, TElIMAPCopyResult CopyResult = null) {
			TElIMAPClient Self = this;
			string SeqStr = null;
			SeqStr = MessageSetToString(Sequence, Sequence.UID, "COPY", true);
			Self.InternalCopy(SeqStr, Sequence.UID, MailBox, CopyResult);
			SBUtils.__Global.ReleaseString(ref SeqStr);
		}

		/// <summary>
		/// Sends "FETCH n RFC822" or the UID form with FLiteralStream set, so the message literal
		/// is written to Stream instead of being held in the line buffer.
		/// </summary>
		public void FetchMessage(int ID, bool UID, System.IO.Stream Stream) {
			TElIMAPClient Self = this;
			Self.CheckState(TSBIMAPState.imapSelected);
			FLiteralStream = Stream;
			try {
				string Sequence = null;
				Sequence = MessageRangeToString(ID, ID, UID, "FETCH", false);
				Sequence = Sequence + " RFC822";
				Self.ExecuteQuery(Sequence);
				SBUtils.__Global.ReleaseString(ref Sequence);
			} finally {
				FLiteralStream = null;
			}
		}

		/// <summary>
		/// Fetches into a memory stream and parses it from position 0. On a parse exception the
		/// message is freed and the exception rethrown. The return value is ParseMessage's result,
		/// and the stream is always freed.
		/// </summary>
		public int FetchMessage(int ID, bool UID, string HeaderCharset, string BodyCharset, short Options, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool ActivatePartHandlers, out SBMIME.TElMessage Message) {
			TElIMAPClient Self = this;
			System.IO.Stream Stream;
			int Result = 8;
			Stream = new System.IO.MemoryStream();
			try {
				Self.FetchMessage(ID, UID, Stream);
				Message = new SBMIME.TElMessage(SBStrUtils.__Global.EmptyString);
				try {
					Stream.Position = 0;
					Result = Message.ParseMessage(Stream, HeaderCharset, BodyCharset, Options, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, ActivatePartHandlers);
				} catch (System.Exception) {
					object MessageObj = Message;
					SBUtils.__Global.FreeAndNil(ref MessageObj);
					
					Message = ((SBMIME.TElMessage)(MessageObj));
					throw;
				}
			} finally {
				object StreamObj = Stream;
				SBUtils.__Global.FreeAndNil(ref StreamObj);
				
				Stream = ((System.IO.Stream)(StreamObj));
			}

			return Result;
		}

		public void CreateBox(string MailBox) {
			TElIMAPClient Self = this;
			Self.InternalBoxOperation("CREATE", MailBox, "");
		}

		public void RenameBox(string MailBox, string NewName) {
			TElIMAPClient Self = this;
			// The new name is encoded and quoted separately and passed with a leading space.
			Self.InternalBoxOperation("RENAME", MailBox, " " + SBIMAPUtils.__Global.QuoteStringIfNeed(Self.ToUTF7(NewName)));
		}

		public void DeleteBox(string MailBox) {
			TElIMAPClient Self = this;
			Self.InternalBoxOperation("DELETE", MailBox, "");
		}

		public void Check() {
			TElIMAPClient Self = this;
			Self.CheckState(TSBIMAPState.imapSelected);
			Self.ExecuteQuery("CHECK");
		}

		public void SubscribeBox(string MailBox) {
			TElIMAPClient Self = this;
			Self.InternalBoxOperation("SUBSCRIBE", MailBox, "");
		}

		public void UnsubscribeBox(string MailBox) {
			TElIMAPClient Self = this;
			Self.InternalBoxOperation("UNSUBSCRIBE", MailBox, "");
		}

		/// <summary>
		/// ASCII criteria are sent without a charset. Any other criteria are UTF-8 encoded into a
		/// byte-per-char string and sent with CHARSET utf-8.
		/// </summary>
		public TElIMAPFetchResponse Search(bool UID, string Criteria) {
			TElIMAPClient Self = this;
			TElIMAPFetchResponse result;
			if (__Global.StringIsASCII(Criteria)) {
				result = Self.Search(UID, Criteria, "");
			}
			else {
				result = Self.Search(UID, SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.StrToUTF8(Criteria)), "utf-8");
			}

			return result;
		}

		/// <summary>
		/// Builds "SEARCH", or "UID SEARCH", then an optional "CHARSET x" and the criteria.
		/// ParseSearch collects the matching numbers into the returned object.
		/// </summary>
		public TElIMAPFetchResponse Search(bool UID, string Criteria, string Charset) {
			TElIMAPClient Self = this;
			Self.CheckState(TSBIMAPState.imapSelected);
			string Ans = null;
			TElIMAPFetchResponse Result = new TElIMAPFetchResponse(UID);
			FFetchResponse = Result;
			try {
				Ans = MessagesToString("", UID, "SEARCH", true);
				if (!(string.IsNullOrEmpty(Charset))) {
					Ans = Ans + "CHARSET " + Charset + " ";
				}

				Ans = Ans + Criteria;
				Self.ExecuteQuery(Ans);
				SBUtils.__Global.ReleaseString(ref Ans);
			} finally {
				FFetchResponse = null;
			}

			return Result;
		}

		/// <summary>
		/// A manual start that ignores IdleAuto and keeps the timer as it is.
		/// </summary>
		public void Idle() {
			TElIMAPClient Self = this;
			Self.TryIdle(true, false, false);
		}

		/// <summary>
		/// Stops IDLE, then restarts it only if automatic IDLE is on.
		/// </summary>
		public void IdleDone() {
			TElIMAPClient Self = this;
			Self.TryIdle(false, false, false);
			Self.TryIdle(true, true, true);
		}

		/// <summary>
		/// Clears only the announced mechanism list. Priorities and FSASLSupported keep their
		/// values.
		/// </summary>
		public void ClearSASLMechanisms() {
			FSASLMechanisms.Clear();
		}

		public SBStringList.TElStringList Capabilities { get { return FCapabilities; } }

		public bool LoginDisabled { get { return FLoginDisabled; } }

		public int PlainLoginPriority {
			get {
				return FPlainLogin;
			}

			set {
				FPlainLogin = value;
			}
		}

		public int SASLLoginPriority {
			get {
				return FSASLLogin;
			}

			set {
				FSASLLogin = value;
			}
		}

		/// <summary>
		/// Reading reports whether a mechanism is usable now. Writing stores priority 1 or 0.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SASLMechanism")]
		public bool this[string Name] {
			get {
				TElIMAPClient Self = this;
				return Self.GetSASLMechanism(Name);
			}

			set {
				TElIMAPClient Self = this;
				Self.SetSASLMechanism(Name, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int get_SASLMechanismPriorities(string Name) {
			TElIMAPClient Self = this;
			return Self.GetSASLMechanismPriority(Name);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_SASLMechanismPriorities(string Name, int value) {
			TElIMAPClient Self = this;
			Self.SetSASLMechanismPriority(Name, value);
		}

		public string MailBox { get { return FMailBox; } }

		public TElIMAPMailBoxState MailBoxState { get { return FMailBoxState; } }

		public bool IdleSupported { get { return FIdleSupported; } }

		public bool IdleActive { get { return FIdleActive; } }

		public string LastTag { get { return FLastTag; } }

		public override string Address {
			get {
				return FAddress;
			}

			set {
				TElIMAPClient Self = this;
				Self.SetAddress(value);
			}
		}

		/// <summary>
		/// The line limit is the receive buffer length minus one. See SetMaxLineLength for the
		/// allowed range.
		/// </summary>
		public int MaxLineLength {
			get {
				TElIMAPClient Self = this;
				return Self.GetMaxLineLength();
			}

			set {
				TElIMAPClient Self = this;
				Self.SetMaxLineLength(value);
			}
		}

		public override int Port {
			get {
				return FPort;
			}

			set {
				TElIMAPClient Self = this;
				Self.SetPortValue(value);
			}
		}

		/// <summary>
		/// Changing the mode can also move the port between 143 and 993, and it throws while the
		/// connection is open.
		/// </summary>
		public SBSSLCommon.TSBSSLMode SSLMode {
			get {
				return FSSLMode;
			}

			set {
				TElIMAPClient Self = this;
				Self.SetSSLMode(value);
			}
		}

		/// <summary>
		/// Open reads this for capaOnConnect or capaBoth, and Login reads it for capaOnLogin or
		/// capaBoth.
		/// </summary>
		public TSBIMAPAutoCAPAMode AutoCAPA { get { return FAutoCAPA; } set { FAutoCAPA = value; } }

		public override bool UseIPv6 {
			get {
				TElIMAPClient Self = this;
				return Self.GetUseIPv6();
			}

			set {
				TElIMAPClient Self = this;
				Self.SetUseIPv6(value);
			}
		}

		/// <summary>
		/// Read only by Login, which uses it in explicit mode to issue STARTTLS before
		/// authenticating.
		/// </summary>
		public bool UseSSL { get { return FUseSSL; } set { FUseSSL = value; } }

		public string Username { get { return FUsername; } set { FUsername = value; } }

		public string Password { get { return FPassword; } set { FPassword = value; } }

		public bool IdleAuto {
			get {
				return FIdleAuto;
			}

			set {
				TElIMAPClient Self = this;
				Self.SetIdleAuto(value);
			}
		}

		public int IdleTimeout {
			get {
				return FIdleTimeout;
			}

			set {
				TElIMAPClient Self = this;
				Self.SetIdleTimeout(value);
			}
		}

		/// <summary>
		/// Occurs for every capability reported by the server.
		/// </summary>
		public event TSBIMAPTextLineEvent OnCapability {
			// Handlers are combined into FOnCapability, which DoCapability raises once per
			// capability before storing it.
			add {
			{
					FOnCapability = (TSBIMAPTextLineEvent) System.Delegate.Combine(FOnCapability, value);
				} 
			}

			remove {
			{
					FOnCapability = (TSBIMAPTextLineEvent) System.Delegate.Remove(FOnCapability, value);
				} 
			}
		}

		/// <summary>
		/// Occurs every time a line is received from or sent to the server.
		/// </summary>
		public event TSBIMAPLogEvent OnLog {
			// Adding a handler here makes LogNeeded true, so DoLog starts raising the event.
			add {
			{
					FOnLog = (TSBIMAPLogEvent) System.Delegate.Combine(FOnLog, value);
				} 
			}

			remove {
			{
					FOnLog = (TSBIMAPLogEvent) System.Delegate.Remove(FOnLog, value);
				} 
			}
		}

		/// <summary>
		/// Reports the progress of the current outgoing or incoming IMAP operation.
		/// </summary>
		/// <remarks>The event handler receives four parameters. 
		/// Total and Current arguments report the total number of bytes and the number of bytes processed so far, respectively. 
		/// "Cancel" is returned to specify if the client must cancel the current operation.</remarks>
		public event SBTypes.TSBProgressEvent OnProgress {
			// Handlers can set Cancel to stop a literal transfer. The connection is then closed
			// without LOGOUT.
			add {
			{
					FOnProgress = (SBTypes.TSBProgressEvent) System.Delegate.Combine(FOnProgress, value);
				} 
			}

			remove {
			{
					FOnProgress = (SBTypes.TSBProgressEvent) System.Delegate.Remove(FOnProgress, value);
				} 
			}
		}

		/// <summary>
		/// Occurs when the client registers an update from the server in the IDLE mode.
		/// </summary>
		public event TSBIMAPIdleEvent OnIdle {
			// Because the setters of IdleAuto and IdleTimeout restart IDLE, while adding a handler
			// here changes FOnIdle directly, attaching a handler does not by itself start IDLE.
			add {
			{
					FOnIdle = (TSBIMAPIdleEvent) System.Delegate.Combine(FOnIdle, value);
				} 
			}

			remove {
			{
					FOnIdle = (TSBIMAPIdleEvent) System.Delegate.Remove(FOnIdle, value);
				} 
			}
		}
	}
}
