/*
 * Handles the FTP control-channel commands TYPE, REST, QUIT, CWD, PASV, LIST, NLST, MLST, MLSD,
 * RETR, ABOR and ALLO for an authenticated session. Each handler follows the same pattern: log the
 * parameter, reply 530 if the session is not authenticated, validate the argument, then ask a user
 * event handler to do the file-system work and map its result to an FTP reply code. The handlers
 * set shared session fields, such as FASCIIMode, FPassiveMode, FAllocateSize and the
 * FDownloadInProgress/FListInProgress pair, which later transfer code reads. Listing and download
 * commands must first open a data connection through DoDataConnectionNeeded and call
 * PrepareTransfer before the transfer flags are raised.
 */
using System;

using SBUtils;
using SBConstants;
using SBSocket;
using SBFTPCommon;
using SBCustomCertStorage;
using SBX509;
using SBIPMux;
using SBProxy;
using SBWinsock;
using SBMessages;
using SBBaseClasses;

using SBFTPSServerMessages;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : TSBControlBase
	{
		/// <summary>
		/// Parses a TYPE argument and sets FASCIIMode. "A" and "A N" select ASCII, "I" selects
		/// image (binary), and "L 8" is accepted without changing the mode. "A T" gets 501, "L 7"
		/// gets 504, and an unknown letter such as "E" also gets 504.
		/// </summary>
		protected internal virtual void ProcessCommandType(string Param)
		{
			TElFTPSServer _this = this;

			char CmdChar;
			string CmdArg = null;

			// The debug write is guarded, so the message string is only built when a dumper is
			// attached and its level is not dlNone.
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandType", "Param: " + Param);

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("TYPE", "", 530);

				return;
			}

			// First, check for parameter string length
			if ((Param == null ? 0 : Param.Length) == 0)
			{
				// OK, no transfer type specified
				_this.SendCommandReply("TYPE", "", 501);

				return;
			}

			// Determine the type: A(SCII) or I(mage) or L(ogical) 
			CmdChar = char.ToUpper(Param[0]);

			// If we have a second byte specified, it must be a space 
			if (Param != null && Param.Length > 1)
			{
				// A two-character parameter such as "A " fails here too, because at least one
				// character must follow the space. "AX" fails because its second character is not
				// a space.
				if ((Param == null ? 0 : Param.Length) < 3 || Param[1] != ' ')
				{
					_this.SendCommandReply("TYPE", Param, 501);

					return;
				}
				else
				{
					// For "A N", this takes the substring from index 2, so CmdArg becomes "N".
					CmdArg = SBStrUtils.__Global.StringSubstring(Param, 2, (Param == null ? 0 : Param.Length) - 2);
				}
			}

			// Determine the alleged transfer mode 
			if (CmdChar == 'A')
			{
				// An empty type argument, or "N", is accepted for ASCII. Any other argument, such
				// as "A C", is rejected with 501.
				if (CmdArg == null || CmdArg.Length == 0 || SBUtils.__Global.CompareStr(CmdArg, "N") == 0)
					FASCIIMode = true;
				else
				{
					_this.SendCommandReply("TYPE", Param, 501);

					return;
				}
			}
			else
				if (CmdChar == 'I')
					FASCIIMode = false;
				else
					if (CmdChar == 'L')
					{
						// Logical type specified; check for single '8' hanging off 
						if (SBUtils.__Global.CompareStr(CmdArg, "8") != 0)
						{
							// Only the byte size "8" is accepted for the logical type. FASCIIMode
							// keeps whatever value it had before.
							_this.SendCommandReply("TYPE", Param, 504);

							return;
						}
					}
					else
					{
						// Bad type specified
						_this.SendCommandReply("TYPE", Param, 504);

						return;
					}

			// Reply positively 
			_this.SendCommandReply("TYPE", Param, 200);
		}

		/// <summary>
		/// Records a restart offset for the next RETR or STOR. The parameter must contain decimal
		/// digits only. The offset is passed to FOnRestartTransferRequest, and the handler must set
		/// Set to true for the offset to be accepted. On success the reply is 350; otherwise it is
		/// 550.
		/// </summary>
		protected internal virtual void ProcessCommandRest(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRest", "Param: " + Param);

			if (!this.FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("REST", "", 530);

				return;
			}

			// First, check for parameter string length
			if ((Param == null ? 0 : Param.Length) == 0)
			{
				// No offset specified, so it's a badly formed parameter string 
				_this.SendCommandReply("REST", "", 501);

				return;
			}

			// Check if the parameter consists only of digits 
			for (int I = 0, stop = (Param == null ? 0 : Param.Length) - 1; I <= stop; I++)
			{
				// Any sign, space or letter is rejected, so "-5" and "10 " both get 501 before any
				// conversion is attempted.
				if (Param[I] < '0' || Param[I] > '9')
				{
					_this.SendCommandReply("REST", "", 501);

					return;
				}
			}

			// Let's try to convert the file position value into integer 
			long Pos = SBStrUtils.__Global.StrToInt64Def(Param, -1);

			// if the conversion fails, the line is badly formed 
			if (Pos == -1)
			{
				// Digits alone can still fail to convert, for example a string too long to fit in
				// a 64-bit value, and the -1 default from StrToInt64Def catches that case.
				_this.SendCommandReply("REST", "", 501);

				return;
			}

			// Now let's do whatever needed according to the event 
			bool Set = false;

			// Set starts false, so with no handler attached every REST is refused with 550.
			if (this.FOnRestartTransferRequest != null)
				this.FOnRestartTransferRequest(this, Pos, ref Set);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRest", "Success: " + SBUtils.__Global.SBBoolToStr(Set));

			// Check if the event completed successfully 
			if (!Set)
			{
				_this.SendCommandReply("REST", "", 550);
			}
			else
			{
				// Everything's OK, so next RETR or STOR will start with position set by the client 
				string Line = this.FMessageTable.GetMessage(350, this.FLastCommand);

				// Insert the offset specified into message
				if (SBStrUtils.__Global.StringIndexOf(Line, "%pos%") >= 0)
					Line = Line.Replace("%pos%", Param);

				// For "REST 1000" with a 350 message that contains %pos%, the client sees the
				// message with "1000" inserted. The message is looked up and sent under
				// FLastCommand instead of a fixed "REST".
				_this.SendReply(350, Line, this.FLastCommand, false);
			}
		}

		/// <summary>
		/// QUIT takes no argument. Any parameter gets 500 and the session stays open.
		/// </summary>
		protected internal virtual void ProcessCommandQuit(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandQuit", "Param: " + Param);

			if ((Param == null ? 0 : Param.Length) > 0)
			{
				_this.SendCommandReply("QUIT", Param, 500);
			}
			else
			{
				// The 221 reply is sent before Close, so it is written while the connection is
				// still open.
				_this.SendCommandReply("QUIT", Param, 221);
				_this.Close();
			}
		}

		/// <summary>
		/// Asks FOnChangeDirectoryRequest to change to the directory named in Param. A zero
		/// ErrorCode from the handler gives 250; any other code is translated by VFSCodeToFTPCode.
		/// </summary>
		protected internal virtual void ProcessCommandCwd(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandCwd", "Param: " + Param);

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("CWD", "", 530);

				return;
			}

			if ((Param == null ? 0 : Param.Length) == 0)
			{
				// Bad command was sent by the client missing the directory specified
				_this.SendCommandReply("CWD", "", 501);
			}
			else
			{
				// The initial value is nonzero, so if no handler is attached, the request is
				// answered as a failure through VFSCodeToFTPCode instead of 250.
				int ErrorCode = 104448;
				// The handler receives Dir by reference and may rewrite it, but the reply still
				// echoes the client's original Param.
				string Dir = Param;

				if (FOnChangeDirectoryRequest != null)
					FOnChangeDirectoryRequest(this, ref Dir, ref ErrorCode);

				if (ErrorCode != 0)
				{
					_this.SendCommandReply("CWD", Param, _this.VFSCodeToFTPCode(ErrorCode));
				}
				else
				{
					_this.SendCommandReply("CWD", Param, 250);
				}
			}
		}

		/// <summary>
		/// Enters passive mode. FOnPassiveModeRequest supplies the listening address and port. The
		/// address must be a dotted decimal IPv4 string. It is packed with the port into the six
		/// comma-separated numbers of a 227 reply, and then FPassiveMode is set.
		/// </summary>
		protected internal virtual void ProcessCommandPasv(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Param: " + Param);

			int Count, Count2, I, P;
			// Slots 0 to 3 receive the address octets and slots 4 and 5 receive the high and low
			// bytes of the port. Octets the address does not supply stay 0.
			int[] AddressFields = new int[6];
			string Reply;
			P = 0;
			Count = 0;
			Count2 = 0;
			string StreamAddress = null;
			int StreamPort = 0;

			if (!this.FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("PASV", "", 530);

				return;
			}

			// When FExtPassiveOnly is set, plain PASV is refused with 421, which leaves only the
			// extended passive command available.
			if (this.FExtPassiveOnly)
			{
				_this.SendCommandReply("PASV", "", 421);

				return;
			}

			if ((Param == null ? 0 : Param.Length) > 0)
			{
				_this.SendCommandReply("PASV", "", 501);

				return;
			}

			if (SBUtils.__Global.GetTimeLen() != 1 && !__Global.TickCounter())
			{
				_this.SendCommandReply("PASV", "", 421);

				return;
			}

			// Try to get the address/port to listen on 
			bool Set = false;

			// Set starts false, so without a handler, or with a handler that leaves it false, the
			// reply is 421.
			if (this.FOnPassiveModeRequest != null)
				this.FOnPassiveModeRequest(this, ref StreamAddress, ref StreamPort, ref Set);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Address: " + StreamAddress);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Port: " + SBStrUtils.__Global.IntToStr(StreamPort));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPasv", "Success: " + SBUtils.__Global.SBBoolToStr(Set));
			}

			if (!Set)
			{
				_this.SendCommandReply("PASV", Param, 421);
			}
			else
			{
				// Walks the address one character at a time. Count marks the start of the current
				// octet, and Count2 counts the octets completed so far. An octet is closed at each
				// '.' and at the final character.
				for (I = 0; I <= (StreamAddress == null ? 0 : StreamAddress.Length) - 1; I++)
				{
					// Any character other than a digit or '.' aborts with 421, so host names and
					// IPv6 addresses are refused.
					if (!(StreamAddress[I] >= '0' && StreamAddress[I] <= '9' ? true : StreamAddress[I] == '.'))
					{
						_this.SendCommandReply("PASV", Param, 421);

						return;
					}
					else
					{
						if (StreamAddress[I] == '.' || (I >= (StreamAddress == null ? 0 : StreamAddress.Length) - 1))
						{
							Count2++;

							// A fifth dot-separated field, as in "1.2.3.4.5", is refused with 421.
							if (Count2 > 4)
							{
								_this.SendCommandReply("PASV", Param, 421);

								return;
							}

							AddressFields[Count2 - 1] = 0;

							for (P = Count; P <= I - 1; P++)
							{
								// Builds the decimal value from the digits between Count and I-1,
								// subtracting 48 to turn each character code into its digit value.
								AddressFields[Count2 - 1] = AddressFields[Count2 - 1] * 10 + System.Convert.ToInt32(StreamAddress[P]) - 48;
							}
							;

							// At the final character, which is not a dot, that last digit still
							// belongs to the octet and is added here.
							if (StreamAddress[I] != '.')
								AddressFields[Count2 - 1] = AddressFields[Count2 - 1] * 10 + System.Convert.ToInt32(StreamAddress[I]) - 48;

							Count = I + 1;
						}
					}
				}
				;

				AddressFields[4] = StreamPort >> 8;
				AddressFields[5] = StreamPort & 0xff;

				// Compose the address string 
				StreamAddress = "(" + SBStrUtils.__Global.IntToStr(AddressFields[0]) + "," + SBStrUtils.__Global.IntToStr(AddressFields[1]) + "," + SBStrUtils.__Global.IntToStr(AddressFields[2]) + "," + SBStrUtils.__Global.IntToStr(AddressFields[3]) + "," + SBStrUtils.__Global.IntToStr(AddressFields[4]) + "," + SBStrUtils.__Global.IntToStr(AddressFields[5]) + ")";

				// Okay, final reply
				Reply = this.FMessageTable.GetMessage(227, "PASV");

				// Insert the address into the reply 
				if (SBStrUtils.__Global.StringIndexOf(Reply, "%address%") >= 0)
					Reply = Reply.Replace("%address%", StreamAddress);

				// Send the reply 
				_this.SendReply(227, Reply, "PASV", false);

				// The flag is set only after the 227 reply has been sent and only on the success
				// path. Every refusal leaves FPassiveMode unchanged.
				this.FPassiveMode = true;
			}
		}

		/// <summary>
		/// Starts a LIST transfer. FOnFileListRequest opens the directory, a data connection is
		/// obtained, and the download and list flags are raised. The entries themselves come from
		/// FOnFileListItemRequest, so both handlers must be attached.
		/// </summary>
		protected internal virtual void ProcessCommandList(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandList", "Param: " + Param);

			int ErrorCode;
			bool Completed = false;

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("LIST", "", 530);

				return;
			}

			// Only one transfer runs at a time. A LIST issued while another transfer is active
			// gets 550.
			if (_this.TransferInProgress)
			{
				_this.SendCommandReply("LIST", Param, 550);

				return;
			}

			if (FOnFileListRequest == null || FOnFileListItemRequest == null)
			{
				_this.SendCommandReply("LIST", Param, 550);

				return;
			}

			// The nonzero start value means the handler must explicitly report 0 for the listing
			// to proceed.
			ErrorCode = 104448;
			string Dir = Param;

			// Try to open the directory specified
			FOnFileListRequest(this, ref Dir, ref ErrorCode);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandList", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));

			if (ErrorCode != 0)
			{
				_this.SendCommandReply("LIST", Param, _this.VFSCodeToFTPCode(ErrorCode));
			}
			else
			{
				// Notify various event handlers about connection #2 establishment
				_this.DoDataConnectionNeeded(ref Completed);

				if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandList", "Success: " + SBUtils.__Global.SBBoolToStr(Completed));

				// If the connection was successfully established, we're ready to
				// send the actual reply over connection #1
				if (Completed)
				{
					FReplySent = false;
					Completed = false;
					// PrepareTransfer runs before the spool is filled and before the transfer
					// flags are set.
					PrepareTransfer();

					// The line produced by ListLineForFile(null) is staged in FTransferSpool as
					// the first bytes to send. It is copied only when it is non-empty and strictly
					// shorter than the spool; otherwise the spool length is 0 and nothing is
					// staged.
					string lineForFile = _this.ListLineForFile(null);
					byte[] _out = SBUtils.__Global.BytesOfString(lineForFile);

					if (_out != null && _out.Length != 0 && FTransferSpool != null && _out.Length < FTransferSpool.Length)
					{
						_this.FTransferSpoolLen = _out.Length;
						SBUtils.__Global.SBMove(_out, 0, FTransferSpool, 0, this.FTransferSpoolLen);
					}
					else
					{
						FTransferSpoolLen = 0;
					}

					// Start the transfer
					FDownloadInProgress = true;
					// Setting both flags hands the transfer over to the download path, which is
					// expected to pull further entries from FOnFileListItemRequest.
					FListInProgress = true;
				}
			}
		}

		/// <summary>
		/// Follows the same steps as ProcessCommandList, including the same handler requirements
		/// and transfer guard, but stages no first line in FTransferSpool before raising the
		/// transfer flags.
		/// </summary>
		protected internal virtual void ProcessCommandNlst(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNlst", "Param: " + Param);

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("NLST", "", 530);

				return;
			}

			if (_this.TransferInProgress)
			{
				_this.SendCommandReply("NLST", Param, 550);

				return;
			}

			if (FOnFileListRequest == null || FOnFileListItemRequest == null)
			{
				_this.SendCommandReply("NLST", Param, 550);

				return;
			}

			int ErrorCode;
			bool Completed = false;
			string Dir = Param;

			// Starts nonzero, so the handler has to write 0 to accept the directory.
			ErrorCode = 104448;

			// Try to open the directory specified
			FOnFileListRequest(this, ref Dir, ref ErrorCode);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNlst", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));

			if (ErrorCode != 0)
			{
				_this.SendCommandReply("NLST", Param, _this.VFSCodeToFTPCode(ErrorCode));
			}
			else
			{
				// Notify various event handlers about connection #2 establishment
				_this.DoDataConnectionNeeded(ref Completed);

				if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandNlst", "Success: " + SBUtils.__Global.SBBoolToStr(Completed));

				// If the connection was successfully established, we're ready to
				// send the actual reply over connection #1 
				if (Completed)
				{
					FReplySent = false;
					Completed = false;
					PrepareTransfer();

					FDownloadInProgress = true;
					// No spool prefill happens here, so the data stream begins with whatever the
					// download path produces.
					FListInProgress = true;

				}
			}
		}

		protected internal virtual void ProcessCommandMlst(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "Param: " + Param);

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("MLST", "", 530);

				return;
			}

			if (_this.TransferInProgress)
			{
				_this.SendCommandReply("MLST", Param, 550);

				return;
			}

			// FOnFileInfoNeeded must be attached; otherwise the reply is 550 even though
			// DoFileInfoNeeded is the method that gets called.
			if (FOnFileInfoNeeded == null)
			{
				_this.SendCommandReply("MLST", Param, 550);

				return;
			}


			string StrOut;
			int ErrorCode = 104448;

			// The requested facts are taken from FMLSDFileAttributes, so MLST and MLSD report the
			// same attribute set.
			FTemporaryFileInfo.IncludedAttributes = this.FMLSDFileAttributes;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				// These values are what FTemporaryFileInfo still holds from the previous request,
				// because they are logged before DoFileInfoNeeded refills the object.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Name: " + FTemporaryFileInfo.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Size: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.Size));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo UnixPermissions: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.UnixPermissions));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo FileType: " + SBStrUtils.__Global.IntToStr((int)FTemporaryFileInfo.FileType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo CreationDate: " + SBUtils.__Global.DateTimeToString(FTemporaryFileInfo.CreationDate));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo ModificationDate: " + SBUtils.__Global.DateTimeToString(FTemporaryFileInfo.ModificationDate));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Owner: " + FTemporaryFileInfo.Owner);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "TemporaryFileInfo Group: " + FTemporaryFileInfo.Group);
			}

			_this.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ErrorCode);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlst", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));

			if (ErrorCode != 0)
			{
				_this.SendCommandReply("MLST", Param, _this.VFSCodeToFTPCode(ErrorCode));
			}
			else
			{
				StrOut = _this.MListLineForFile(FTemporaryFileInfo);

				string temp = FMessageTable.GetMessage(250, "MLST");

				// Insert the path into the reply 
				if (SBStrUtils.__Global.StringIndexOf(temp, "%path%") >= 0)
					temp = temp.Replace("%path%", Param);

				// The reply is built in the multi-line form "250-<message>", then a space followed
				// by the fact line, then "250 End". The space prefix is what marks the fact line
				// as a continuation line.
				temp = SBStrUtils.__Global.IntToStr(250) + "-" + temp + "\r\n";

				temp += (" " + StrOut);
				temp += (SBStrUtils.__Global.IntToStr(250) + " End\r\n");

				// Unlike the single-line replies elsewhere, the assembled text is sent with the
				// final flag set to true.
				_this.SendReply(250, temp, "MLST", true);
			}
		}

		/// <summary>
		/// Starts an MLSD transfer using the same directory-open, data-connection and flag sequence
		/// as ProcessCommandList. It also forces FCurrentASCIIMode off for the listing.
		/// </summary>
		protected internal virtual void ProcessCommandMlsd(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlsd", "Param: " + Param);

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("MLSD", "", 530);

				return;
			}

			if (_this.TransferInProgress)
			{
				_this.SendCommandReply("MLSD", Param, 550);

				return;
			}

			if (FOnFileListRequest == null || FOnFileListItemRequest == null)
			{
				_this.SendCommandReply("MLSD", Param, 550);

				return;
			}

			bool Completed = false;
			string Dir = Param;
			// Nonzero until the list handler reports success with 0.
			int ErrorCode = 104448;

			// Try to open the directory specified
			FOnFileListRequest(this, ref Dir, ref ErrorCode);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlsd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));

			if (ErrorCode != 0)
			{
				_this.SendCommandReply("MLSD", Param, _this.VFSCodeToFTPCode(ErrorCode));
			}
			else
			{
				// Notify various event handlers about connection #2 establishment
				_this.DoDataConnectionNeeded(ref Completed);

				if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMlsd", "Success: " + SBUtils.__Global.SBBoolToStr(Completed));

				// If the connection was successfully established, we're ready to
				// send the actual reply over connection #1 
				if (Completed)
				{
					FReplySent = false;
					Completed = false;

					PrepareTransfer();

					// This assignment comes after PrepareTransfer, so it overrides whatever that
					// call set. The listing is sent with FCurrentASCIIMode false, whatever TYPE
					// selected.
					this.FCurrentASCIIMode = false;

					// Start the transfer
					FDownloadInProgress = true;
					FListInProgress = true;
				}
			}
		}

		/// <summary>
		/// Starts a download. File details are fetched into FTemporaryFileInfo for the transfer
		/// size, FOnFileRetrieveRequest opens the file, and a data connection is obtained. If no
		/// data connection could be made, the opened transfer is aborted.
		/// </summary>
		protected internal virtual void ProcessCommandRetr(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "Param: " + Param);

			int ErrorCode = 0;
			bool Completed = false;

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("RETR", "", 530);

				return;
			}

			if (_this.TransferInProgress)
			{
				_this.SendCommandReply("RETR", Param, 550);

				return;
			}

			// Only attribute set 1 is requested here, instead of the MLSD attribute set used by
			// MLST.
			FTemporaryFileInfo.IncludedAttributes = 1;
			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Name: " + FTemporaryFileInfo.Name);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Size: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.Size));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo UnixPermissions: " + SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.UnixPermissions));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo FileType: " + SBStrUtils.__Global.IntToStr((int)FTemporaryFileInfo.FileType));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo CreationDate: " + SBUtils.__Global.DateTimeToString(FTemporaryFileInfo.CreationDate));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo ModificationDate: " + SBUtils.__Global.DateTimeToString(FTemporaryFileInfo.ModificationDate));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Owner: " + FTemporaryFileInfo.Owner);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "TemporaryFileInfo Group: " + FTemporaryFileInfo.Group);
			}
			// The code written by DoFileInfoNeeded is replaced on the next line, so only the
			// retrieve handler's result decides the reply. FTemporaryFileInfo is still used below
			// for the size.
			_this.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ErrorCode);

			// Try to open the file specified
			ErrorCode = 104448;

			// With no retrieve handler attached, ErrorCode keeps its nonzero start value and the
			// request fails through VFSCodeToFTPCode.
			if (FOnFileRetrieveRequest != null)
				FOnFileRetrieveRequest(this, Param, ref ErrorCode);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));

			if (ErrorCode != 0)
			{
				_this.SendCommandReply("RETR", Param, _this.VFSCodeToFTPCode(ErrorCode));
			}
			else
			{
				// Notify various event handlers about connection #2 establishment
				_this.DoDataConnectionNeeded(ref Completed);

				if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRetr", "Success: " + SBUtils.__Global.SBBoolToStr(Completed));

				// If the connection was successfully established, we're ready to
				// send the actual reply over connection #1
				if (Completed)
				{
					FReplySent = false;
					PrepareTransfer();

					// Try to obtain size
					if (FTemporaryFileInfo.Size >= 0)
					{
						FTransferSizeKnown = true;
						FTransferSize = FTemporaryFileInfo.Size;
					}
					else
					{
						FTransferSizeKnown = false;
						FTransferSize = 0;
					}

					// Start the transfer finally
					FDownloadInProgress = true;
				}
				else
				{
					// Otherwise, abort the transfer and close the file
					_this.AbortTransfer();
				}
			}
		}

		/// <summary>
		/// Handles ABOR, which takes no argument. If a transfer is running, it is aborted, the data
		/// connection is closed, and the client receives 426 followed by 226. With nothing running,
		/// only 226 is sent.
		/// </summary>
		protected internal virtual void ProcessCommandAbor(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAbor", "Param: " + Param);

			if (!FAuthenticated)
			{
				// Let the client know that something's wrong
				_this.SendCommandReply("ABOR", "", 530);

				return;
			}

			// Parameter must be empty
			if ((Param == null ? 0 : Param.Length) > 0) {
				_this.SendCommandReply("ABOR", Param, 500);
				return;
			}
			
			if (_this.TransferInProgress)
			{
				// The transfer is stopped and the data connection closed before any reply, so the
				// 426 and 226 describe a transfer that has already ended.
				_this.AbortTransfer();
				_this.DataConnectionClosed(true);
				_this.SendCommandReply("ABOR", Param, 426);
				// FReplySent is cleared between the two replies so that the 226 is not taken as
				// already sent after the 426.
				FReplySent = false;
				_this.SendCommandReply("ABOR", Param, 226);
			}
			else
			{
				// reply to the client that everything is OK
				_this.SendCommandReply("ABOR", Param, 226);
			}
		}

		/// <summary>
		/// Handles ALLO by passing the requested size to FOnFileAllocate and storing it in
		/// FAllocateSize when accepted. Unlike REST, the digits are not checked first; only
		/// conversion failure is detected.
		/// </summary>
		protected internal virtual void ProcessCommandAllo(string Param)
		{
			TElFTPSServer _this = this;

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAllo", "Param: " + Param);

			if (!FAuthenticated)
			{
				_this.SendCommandReply("ALLO", "", 530);

				return;
			}

			if (_this.TransferInProgress)
			{
				_this.SendCommandReply("ALLO", Param, 550);

				return;
			}


			// The value -1 doubles as the failure marker, so a literal "-1" argument is also
			// rejected with 501.
			long sz = SBStrUtils.__Global.StrToInt64Def(Param, -1);

			// if the conversion fails, the line is badly formed 
			if (sz == -1)
			{
				_this.SendCommandReply("ALLO", Param, 501);

				return;
			}

			// The value starts true, so without a handler every parseable size is accepted with
			// 200.
			bool success = true;

			if (FOnFileAllocate != null)
				FOnFileAllocate(this, sz, ref success);

			if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, _this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAllo", "Success: " + SBUtils.__Global.SBBoolToStr(success));

			if (!success)
			{
				_this.SendCommandReply("ALLO", Param, 452);

				return;
			}

			// The size is stored only after the handler has accepted it. A refused ALLO (452)
			// leaves the earlier FAllocateSize in place.
			FAllocateSize = sz;

			_this.SendCommandReply("ALLO", Param, 200);
		}
	}
}
