/*
 * Runs a set of FTP control-channel commands (STAT, AUTH, PBSZ, PROT, CCC, REIN, HOST, MODE, EPRT,
 * EPSV, SITE) and builds their replies. Each ProcessCommand method checks login state, bits of
 * FSecurityOptions and the parameter. It then asks a user-assigned event handler for data or a
 * decision, and answers through SendCommandReply, which fills a message-table template and passes
 * it to SendReply. SendReply formats numbered reply lines, converts them to bytes, and either
 * sends them over the active command SSL server or appends them to a spool. The handlers share
 * session fields such as FAuthenticated, FEncryptDataChannel, FPassiveMode, FExtPassiveOnly and
 * the reused FTemporaryFileInfo object.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace SBFTPSServer {
	public partial class TElFTPSServer : SBBaseClasses.TSBControlBase {
		/// <summary>
		/// With no parameter, reports server status from FOnStatusRequest. With a path, it reports
		/// one listing line for a file (reply 213) or one line per entry for a directory (reply
		/// 212).
		/// </summary>
		protected internal virtual void ProcessCommandStat(string Param) {
			int ErrorCode = 0;
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Param: " + Param);
			}
			if ((!FAuthenticated)) {
				SendCommandReply("STAT", "", 530);
				return;
			}
			if ((Param is null || (Param).Length == 0)) {
				string status = "";
				// Only the handler can supply status text. If no handler is assigned, status stays
				// empty and the command ends with 450.
				if ((FOnStatusRequest != null)) {
					FOnStatusRequest(this, ref status);
				}
				if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Status: " + status);
				}
				if (SBStrUtils.__Global.SBLength(status) > 0) {
					string Msg = FMessageTable.GetMessage(200, "STAT");
					if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Msg: " + Msg);
					}
					// Param is null or empty on this branch, and string.Replace treats a null
					// replacement as empty, so the %param% placeholder is simply removed.
					Msg = Msg.Replace("%param%", Param);
					Msg = Msg.Replace("%status%", status);
					SendReply(200, Msg, "STAT", false);
				}
				else {
					SendCommandReply("STAT", Param, 450);
				}
			}
			else {
				// FTemporaryFileInfo is shared, so the requested attributes are reset to the MLSD
				// set before each lookup, whatever an earlier use left there.
				FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
				DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ErrorCode);
				if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "TemporaryFileInfo included FileType attribute: " + SBUtils.__Global.SBBoolToStr(FTemporaryFileInfo.AttributeIncluded(4)));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "TemporaryFileInfo FileType: " + SBStrUtils.__Global.IntToStr(((int) FTemporaryFileInfo.FileType)));
				}
				// Any nonzero code is mapped to an FTP reply code. This includes the preset value
				// from DoFileInfoNeeded, which remains when no FOnFileInfoNeeded handler is
				// assigned.
				if (ErrorCode != 0) {
					SendCommandReply("STAT", Param, VFSCodeToFTPCode(ErrorCode));
					return;
				}
				// Attribute 4 is the one the log labels FileType. Without it the code cannot
				// choose between the directory and file branches, so it answers 450.
				if ((!FTemporaryFileInfo.AttributeIncluded(4))) {
					SendCommandReply("STAT", Param, 450);
					return;
				}
				if (((int) FTemporaryFileInfo.FileType) == ((int) TSBFTPSServerFileType.fstDirectory)) {
					// A directory listing needs both handlers: one opens the listing for the path,
					// and the other yields items one at a time.
					if ((FOnFileListRequest is null || FOnFileListItemRequest is null)) {
						SendCommandReply("STAT", Param, 450);
						return;
					}
					string TmpPath = Param;
					// The code is preset to a nonzero value, so a handler that never writes
					// ErrorCode counts as a failure rather than a success.
					ErrorCode = 104448;
					FOnFileListRequest(this, ref TmpPath, ref ErrorCode);
					if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
					}
					if (ErrorCode != 0) {
						SendCommandReply("STAT", Param, VFSCodeToFTPCode(ErrorCode));
						return;
					}
					string ListLines = "";
					// Items are pulled until the item handler returns any nonzero code. That final
					// code only ends the listing and is never reported, so an empty directory
					// still gets 212 with an empty status. Attributes are reset before each item
					// so every entry requests the same set.
					while ((ErrorCode == 0)) {
						FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
						FOnFileListItemRequest(this, FTemporaryFileInfo, ref ErrorCode);
						if ((ErrorCode == 0)) {
							ListLines = ListLines + ListLineForFile(FTemporaryFileInfo);
						}
					}
					string Msg = FMessageTable.GetMessage(212, "STAT");
					if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Msg: " + Msg);
					}
					Msg = Msg.Replace("%param%", Param);
					Msg = Msg.Replace("%status%", ListLines);
					SendReply(212, Msg, "STAT", false);
				}
				else {
					// A non-directory gets a single listing line built from the already-filled
					// FTemporaryFileInfo, with no further handler calls.
					string Line = ListLineForFile(FTemporaryFileInfo);
					string Msg = FMessageTable.GetMessage(213, "STAT");
					if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Status: " + Line);
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStat", "Msg: " + Msg);
					}
					Msg = Msg.Replace("%param%", Param);
					Msg = Msg.Replace("%status%", Line);
					SendReply(213, Msg, "STAT", false);
				}
			}
		}

		/// <summary>
		/// Switches the control channel to TLS. Both bits 4 and 2 of FSecurityOptions must be set,
		/// and the mechanism names how the data channel protection starts.
		/// </summary>
		protected internal virtual void ProcessCommandAuth(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAuth", "Param: " + Param);
			}
			if ((Param is null || (Param).Length == 0)) {
				SendCommandReply("AUTH", "", 501);
				return;
			}
			if (!((FSecurityOptions & 4) != 0 && (FSecurityOptions & 2) != 0)) {
				SendCommandReply("AUTH", Param, 534);
				return;
			}
			// The uppercased copy is used only for matching, so "tls" is accepted, and replies
			// echo Param as the client sent it.
			string TmpStr = Param.ToUpper();
			if ((SBUtils.__Global.CompareStr(TmpStr, "TLS") == 0)) {
				// The 234 reply goes through SendReply before EstablishCommandSSLSession runs.
				// Clearing FAuthenticated forces the client to log in again over the secured
				// channel. Plain TLS leaves FEncryptDataChannel unchanged.
				SendCommandReply("AUTH", Param, 234);
				EstablishCommandSSLSession();
				FAuthenticated = false;
			}
			else if ((SBUtils.__Global.CompareStr(TmpStr, "TLS-C") == 0)) {
				// TLS-C needs bit 16 and starts with a clear data channel. SSL and TLS-P need bit
				// 32 (checked below) and start with an encrypted data channel. These are the same
				// bits PROT checks for C and P.
				if ((FSecurityOptions & 16) == 0) {
					SendCommandReply("AUTH", Param, 534);
					return;
				}
				SendCommandReply("AUTH", Param, 234);
				EstablishCommandSSLSession();
				FAuthenticated = false;
				FEncryptDataChannel = false;
			}
			else if ((SBUtils.__Global.CompareStr(TmpStr, "SSL") == 0 || SBUtils.__Global.CompareStr(TmpStr, "TLS-P") == 0)) {
				if ((FSecurityOptions & 32) == 0) {
					SendCommandReply("AUTH", Param, 534);
					return;
				}
				SendCommandReply("AUTH", Param, 234);
				EstablishCommandSSLSession();
				FAuthenticated = false;
				FEncryptDataChannel = true;
			}
			else {
				// An unknown mechanism name gets 504, and no session state changes.
				SendCommandReply("AUTH", Param, 504);
			}
		}

		/// <summary>
		/// Requires bit 4. The value is compared with "0" exactly, so only "0" gets 200; any other
		/// text, including "00", gets 501.
		/// </summary>
		protected internal virtual void ProcessCommandPbsz(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPbsz", "Param: " + Param);
			}
			if ((FSecurityOptions & 4) == 0) {
				SendCommandReply("PBSZ", Param, 534);
				return;
			}
			if ((Param is null || (Param).Length == 0)) {
				SendCommandReply("PBSZ", Param, 501);
				return;
			}
			if (SBUtils.__Global.CompareStr(Param, "0") != 0) {
				SendCommandReply("PBSZ", Param, 501);
			}
			else {
				SendCommandReply("PBSZ", Param, 200);
			}
		}

		/// <summary>
		/// Sets data channel protection. Bit 2 must be set, "C" needs bit 16 and "P" needs bit 32;
		/// any other level gets 504. Unlike AUTH, the parameter is not uppercased before matching.
		/// </summary>
		protected internal virtual void ProcessCommandProt(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandProt", "Param: " + Param);
			}
			if ((FSecurityOptions & 2) == 0) {
				SendCommandReply("PROT", Param, 534);
				return;
			}
			if ((Param is null || (Param).Length == 0)) {
				SendCommandReply("PROT", Param, 501);
				return;
			}
			if ((SBUtils.__Global.CompareStr(Param, "C") == 0)) {
				if ((FSecurityOptions & 16) != 0) {
					FEncryptDataChannel = false;
					SendCommandReply("PROT", Param, 200);
				}
				else {
					SendCommandReply("PROT", Param, 534);
				}
			}
			else if ((SBUtils.__Global.CompareStr(Param, "P") == 0)) {
				if ((FSecurityOptions & 32) != 0) {
					FEncryptDataChannel = true;
					SendCommandReply("PROT", Param, 200);
				}
				else {
					SendCommandReply("PROT", Param, 534);
				}
			}
			else {
				SendCommandReply("PROT", Param, 504);
			}
		}

		/// <summary>
		/// Drops encryption on the control channel. It needs a logged-in user, bits 4 and 8, and no
		/// parameter. It answers 533 when the channel is not encrypted.
		/// </summary>
		protected internal virtual void ProcessCommandCcc(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandCcc", "Param: " + Param);
			}
			if ((!FAuthenticated)) {
				SendCommandReply("CCC", "", 530);
				return;
			}
			if (((FSecurityOptions & 4) == 0 || (FSecurityOptions & 8) == 0)) {
				SendCommandReply("CCC", Param, 534);
				return;
			}
			if ((Param is object && (Param).Length > 0)) {
				SendCommandReply("CCC", "", 501);
				return;
			}
			if ((!FControlChannelEncrypted)) {
				SendCommandReply("CCC", Param, 533);
			}
			else {
				// The 200 is produced before ClearCommandSSLSession, while
				// FControlChannelEncrypted is still true, so SendReply routes it through the SSL
				// path.
				SendCommandReply("CCC", Param, 200);
				ClearCommandSSLSession();
			}
		}

		/// <summary>
		/// Returns the session to its pre-login state. Any parameter is rejected with 501 before
		/// anything is reset.
		/// </summary>
		protected internal virtual void ProcessCommandRein(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRein", "Param: " + Param);
			}
			if ((Param is object && (Param).Length > 0)) {
				SendCommandReply("REIN", Param, 501);
				return;
			}
			// Login, transfer type, username and the pending-rename flag are reset. Control
			// channel encryption, FEncryptDataChannel and the passive-mode flags are left as they
			// are.
			FAuthenticated = false;
			FASCIIMode = true;
			FUsername = "";
			FWasRNFR = false;
			// A running transfer is aborted, and its data connection is closed, before the 220
			// reply is sent.
			if ((TransferInProgress)) {
				AbortTransfer();
				DataConnectionClosed(true);
			}
			SendCommandReply("REIN", Param, 220);
		}

		protected internal virtual void ProcessCommandHost(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandHost", "Param: " + Param);
			}
			if ((Param is null || (Param).Length == 0)) {
				SendCommandReply("HOST", "", 501);
				return;
			}
			// The reply code defaults to 250 and the handler may replace it. Whatever code comes
			// back is sent through the message table unchanged.
			int ErrorCode = 250;
			if ((FOnHostRequest != null)) {
				FOnHostRequest(this, Param, ref ErrorCode);
			}
			SendCommandReply("HOST", Param, ErrorCode);
		}

		protected internal virtual void ProcessCommandMode(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMode", "Param: " + Param);
			}
			// Only stream mode "S" is accepted, in either case. Every other mode, and an empty
			// parameter, gets 501.
			if ((Param is null || (Param).Length == 0 || Param.ToUpper() != "S")) {
				SendCommandReply("MODE", Param, 501);
			}
			else {
				SendCommandReply("MODE", Param, 200);
			}
		}

		/// <summary>
		/// Sets an active-mode data address in the form |proto|address|port|. The parameter is
		/// validated here, and the FOnDataPortChange handler decides whether the address is usable.
		/// </summary>
		protected internal virtual void ProcessCommandEPrt(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPrt", "Param: " + Param);
			}
			if ((!FAuthenticated)) {
				SendCommandReply("EPRT", "", 530);
				return;
			}
			// After EPSV ALL has set FExtPassiveOnly, every later EPRT in the session is refused
			// with 550.
			if (FExtPassiveOnly) {
				SendCommandReply("EPRT", "", 550);
				return;
			}
			if ((Param is null || (Param).Length == 0)) {
				SendCommandReply("EPRT", "", 501);
				return;
			}
			if ((SBUtils.__Global.GetTimeLen() != 1 && !(__Global.TickCounter()))) {
				SendCommandReply("EPRT", "", 421);
				Close();
				return;
			}
			string[] Parts = SBStrUtils.__Global.StringSplit(Param, '|', true);
			if ((Parts is null || (Parts).Length != 3)) {
				SendCommandReply("EPRT", "", 501);
				return;
			}
			int Port = 0;
			bool Result = false;
			// Only the character set is checked: digits and dots for protocol 1, and hex digits
			// and colons for protocol 2. The handler receives the address text unchanged, so its
			// structure is judged there.
			if ((Parts[0] == "1")) {
				string StrVal = Parts[1];
				for (int i = 0, loopTo = StrVal.Length - 1; i <= loopTo; i++) {
					if ((StrVal[i] != '.' && (StrVal[i] < '0' || StrVal[i] > '9'))) {
						SendCommandReply("EPRT", "", 501);
						SBUtils.__Global.ReleaseString(ref StrVal);
						return;
					}
				}
				SBUtils.__Global.ReleaseString(ref StrVal);
			}
			else if ((Parts[0] == "2")) {
				string StrVal = Parts[1];
				for (int i = 0, loopTo1 = StrVal.Length - 1; i <= loopTo1; i++) {
					if ((StrVal[i] != ':' && (StrVal[i] < '0' || StrVal[i] > '9') && (StrVal[i] < 'a' || StrVal[i] > 'f') && (StrVal[i] < 'A' || StrVal[i] > 'F'))) {
						SendCommandReply("EPRT", "", 501);
						SBUtils.__Global.ReleaseString(ref StrVal);
						return;
					}
				}
				SBUtils.__Global.ReleaseString(ref StrVal);
			}
			else {
				// An unknown protocol number gets 522 with "1,2" as the parameter, listing the
				// protocols this method accepts.
				SendCommandReply("EPRT", "1,2", 522);
				return;
			}
			// The port must parse as an integer from 1 to 65535, so "0", "70000" or "x" all give
			// 501.
			if ((!SBStrUtils.__Global.TryStrToInt(Parts[2], out Port) || Port < 1 || Port > 65535)) {
				SendCommandReply("EPRT", "", 501);
				return;
			}
			// Result starts false, so with no FOnDataPortChange handler the command fails with
			// 425.
			Result = false;
			if ((FOnDataPortChange is object)) {
				FOnDataPortChange(this, Parts[1], Port, ref Result);
			}
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPrt", "Success: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			if (!Result) {
				SendCommandReply("EPRT", "", 425);
			}
			else {
				// A successful EPRT switches the session to active mode.
				FPassiveMode = false;
				SendCommandReply("EPRT", "", 200);
			}
		}

		/// <summary>
		/// Opens an extended passive listener. FOnExtPassiveModeRequest reports success and the
		/// port number, and that port is returned to the client in a 229 reply.
		/// </summary>
		protected internal virtual void ProcessCommandEPsv(string Param) {
			bool Result = false;
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPsv", "Param: " + Param);
			}
			if ((!FAuthenticated)) {
				SendCommandReply("EPSV", "", 530);
				return;
			}
			// "ALL" only sets FExtPassiveOnly and answers 200; no listener is requested. After
			// that, EPRT is refused.
			if (SBStrUtils.__Global.StringEquals(Param, "ALL", true)) {
				FExtPassiveOnly = true;
				SendCommandReply("EPSV", "", 200);
				return;
			}
			// Besides ALL, only an empty parameter or protocol "1" or "2" is accepted.
			if ((!SBStrUtils.__Global.StringIsEmpty(Param) && Param != "1" && Param != "2")) {
				SendCommandReply("EPSV", "", 501);
				return;
			}
			if ((SBUtils.__Global.GetTimeLen() != 1 && !(__Global.TickCounter()))) {
				SendCommandReply("EPSV", "", 421);
				Close();
				return;
			}
			int P = 0;
			// With no handler assigned, Result stays false and P stays 0, so the failure branch
			// runs.
			Result = false;
			if ((FOnExtPassiveModeRequest is object)) {
				FOnExtPassiveModeRequest(this, Param, ref P, ref Result);
			}
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPsv", "Port: " + SBStrUtils.__Global.IntToStr(P));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandEPsv", "Success: " + SBUtils.__Global.SBBoolToStr(Result));
			}
			if ((!Result)) {
				// An empty request gets 550. A request for one protocol gets 522 naming the other
				// protocol, for example "1" yields the parameter "2".
				if ((SBStrUtils.__Global.StringIsEmpty(Param))) {
					SendCommandReply("EPSV", Param, 550);
				}
				else if ((Param == "1")) {
					SendCommandReply("EPSV", "2", 522);
				}
				else if ((Param == "2")) {
					SendCommandReply("EPSV", "1", 522);
				}
				else {
					SendCommandReply("EPSV", "1,2", 522);
				}
			}
			else {
				// The port is wrapped in the extended passive form, so P = 50000 gives
				// "|||50000|". Passive mode is set after the reply has been queued.
				SendCommandReply("EPSV", "|||" + SBStrUtils.__Global.IntToStr(P) + "|", 229);
				FPassiveMode = true;
			}
		}

		/// <summary>
		/// Passes the whole SITE parameter to FOnSiteCommand. Without a handler, the reply is 502
		/// from the message table.
		/// </summary>
		protected internal virtual void ProcessCommandSite(string Param) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSite", "Param: " + Param);
			}
			if ((!FAuthenticated)) {
				SendCommandReply("SITE", "", 530);
				return;
			}
			int ReplyCode = 502;
			string ReplyString = SBStrUtils.__Global.EmptyString;
			if ((FOnSiteCommand is object)) {
				FOnSiteCommand(this, Param, ref ReplyCode, ref ReplyString);
			}
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSite", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ReplyCode));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSite", "Response: " + ReplyString);
			}
			// A non-empty text from the handler is sent as a custom reply. Otherwise the code
			// alone selects a message-table template.
			if ((ReplyString is object && (ReplyString).Length > 0)) {
				SendCustomReply(ReplyCode, ReplyString);
			}
			else {
				SendCommandReply("SITE", Param, ReplyCode);
			}
		}

		/// <summary>
		/// Formats, converts and sends or spools one reply. When Raw is true, the text is sent
		/// exactly as given, with no code prefix or line breaks added.
		/// </summary>
		protected internal void SendReply(int Code, string Reply, string Command, bool Raw) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Code: " + SBStrUtils.__Global.IntToStr(Code));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Reply: " + Reply);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "Raw: " + SBUtils.__Global.SBBoolToStr(Raw));
			}
			byte[] Data = SBUtils.__Global.EmptyArray();
			// Once a reply has been recorded, every later call returns immediately until
			// FReplySent is cleared elsewhere, so only one reply goes out per command.
			if ((FReplySent)) {
				return;
			}
			string TmpMsg = Reply;
			// FOnBeforeSendReply may change both the code and the text. The code it returns is the
			// one used for FOnCommandProcessed and for the formatted lines.
			if ((FOnBeforeSendReply is object)) {
				FOnBeforeSendReply(this, ref Code, ref TmpMsg, Command);
			}
			if ((FOnCommandProcessed is object)) {
				// The processed notification is skipped only while a transfer is running and the
				// command is the same one that started it.
				if ((!TransferInProgress || SBUtils.__Global.CompareStr(Command, FLastTransferCommand) != 0)) {
					FOnCommandProcessed(this, Command, Code);
				}
			}
			string ReplyText = "";
			int S = 0;
			int StartBlock = 0;
			string block = "";
			if ((!Raw)) {
				if (TmpMsg is object) {
					// The text is cut at each '\n' and at its last character. Every line gets the
					// code, then '-' for inner lines or ' ' for the last line, then CRLF. For
					// example, code 200 and text "OK" give "200 OK\r\n", and an empty text gives
					// no bytes.
					for (int i = 0, loopTo = TmpMsg.Length - 1; i <= loopTo; i++) {
						if (TmpMsg[i] == '\n' || i == (TmpMsg).Length - 1) {
							StartBlock = i;
							// Characters that IsWhitespace accepts are trimmed backward from the
							// break. The check StartBlock >= S stops trimming at the start of the
							// current line, so an all-blank line gives an empty block.
							while ((StartBlock >= S && SBFTPSCommon.__Global.IsWhitespace((byte) TmpMsg[StartBlock]))) {
								StartBlock = StartBlock - 1;
							}
							block = SBStrUtils.__Global.StringSubstring(TmpMsg, S + 0, StartBlock - S + 1);
							ReplyText = ReplyText + SBStrUtils.__Global.IntToStr(Code) + new string((i == (TmpMsg).Length - 1 ? ' ' : '-'), 1) + block + '\r' + '\n';
							S = i + 1;
						}
					}
				}
			}
			else 
				ReplyText = TmpMsg;
			Data = ConvertStringFromLocal(ReplyText);
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "ReplyData: " + SBUtils.__Global.StringOfBytes(Data));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendReply", "ControlChannelEncrypted: " + SBUtils.__Global.SBBoolToStr(FControlChannelEncrypted));
			}
			int DataLength = (Data == null ? 0 : Data.Length);
			// An encrypted channel with an active SSL server sends at once. An encrypted channel
			// without an active server queues bytes in FReplySSLSpool, and a plain channel queues
			// them in FReplySpool.
			if ((FControlChannelEncrypted)) {
				if ((FCmdSSLServer.Active)) {
					FCmdSSLServer.SendData(Data);
				}
				else {
					// The new bytes are appended after the spool's current length, so replies
					// queued earlier keep their order.
					S = (FReplySSLSpool == null ? 0 : FReplySSLSpool.Length);
					SBUtils.__Global.SetLength(ref FReplySSLSpool, S + DataLength);
					SBUtils.__Global.SBMove(Data, 0, FReplySSLSpool, S, DataLength);
				}
			}
			else {
				S = (FReplySpool == null ? 0 : FReplySpool.Length);
				SBUtils.__Global.SetLength(ref FReplySpool, S + DataLength);
				SBUtils.__Global.SBMove(Data, 0, FReplySpool, S, DataLength);
			}
			FReplySent = true;
		}

		/// <summary>
		/// Looks up the template for this code and command, then replaces every %cmd% and %param%
		/// before passing the text to SendReply as a formatted reply.
		/// </summary>
		protected internal void SendCommandReply(string Command, string Parameters, int Reply) {
			if ((SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNothing)) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendCommandReply", "Command: " + Command);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendCommandReply", "Parameters: " + Parameters);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "SendCommandReply", "Reply: " + SBStrUtils.__Global.IntToStr(Reply));
			}
			string TmpMessage = FMessageTable.GetMessage(Reply, Command);
			if ((SBStrUtils.__Global.StringIndexOf(TmpMessage, "%cmd%") >= 0)) {
				TmpMessage = TmpMessage.Replace("%cmd%", Command);
			}
			if ((SBStrUtils.__Global.StringIndexOf(TmpMessage, "%param%") >= 0)) {
				TmpMessage = TmpMessage.Replace("%param%", Parameters);
			}
			SendReply(Reply, TmpMessage, Command, false);
		}

		/// <summary>
		/// ErrorCode is preset to a nonzero value before the handler runs. With no
		/// FOnFileInfoNeeded handler, callers therefore see a failure, and Info is left as it was.
		/// </summary>
		protected internal void DoFileInfoNeeded(string Path, TElFTPSServerFileInfo Info, ref int ErrorCode) {
			ErrorCode = 104448;
			if ((FOnFileInfoNeeded is object)) {
				FOnFileInfoNeeded(this, Path, Info, ref ErrorCode);
			}
		}
	}
}
