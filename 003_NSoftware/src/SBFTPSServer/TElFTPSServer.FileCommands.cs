/*
 * Handles the FTP file and directory commands of one server session, plus FEAT, OPTS and HELP.
 * Each ProcessCommand method follows one path: it writes the parameter to the debug log, refuses
 * with 530 unless FAuthenticated is set (FEAT, OPTS and HELP skip this check), checks the
 * parameter, then lets an assigned event handler do the work through a ref error code. That code
 * starts nonzero, so a command with no handler is refused. A nonzero code is mapped through
 * VFSCodeToFTPCode into the reply, and zero gives the success reply. Shared state across calls is
 * FTemporaryFileInfo, FWasRNFR with FRenameFrom, and the FMLSDFileAttributes and FUseUTF8 settings
 * written by OPTS.
 */
using System;
using SBUtils;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Starts an upload for STOR. It refuses a second transfer while one is running, asks
		/// FOnFileStoreRequest for permission, then opens the data connection and arms the upload
		/// state. The data itself is moved by other code once FUploadInProgress is set.
		/// </summary>
		protected internal virtual void ProcessCommandStor(string Param)
		{
			// Every debug write in this file is guarded the same way: it runs only when a dumper
			// exists and its level is not ddlNone, so logging costs nothing when it is off.
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStor", "Param: " + Param);
			}
			TElFTPSServer f = this;
			// Reply 530 means the user is not logged in. The parameter is left out of this reply.
			if (!FAuthenticated)
			{
				f.SendCommandReply("STOR", "", 530);
				return;
			}
			// Only one data transfer may run per session, so a STOR that arrives during a running
			// transfer gets 550 and changes nothing.
			if (TransferInProgress)
			{
				f.SendCommandReply("STOR", Param, 550);
				return;
			}

			bool processed = false;
			// Nonzero default: if no store handler is assigned, error keeps this value and the
			// request is refused at the check below. A handler grants the upload by setting error
			// to 0.
			int error = 104448;
			if (FOnFileStoreRequest != null)
				FOnFileStoreRequest(this, Param, ref error);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStor", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				f.SendCommandReply("STOR", Param, f.VFSCodeToFTPCode(error));
				return;
			}

			// Runs only after the handler has approved. processed comes back true only if a data
			// connection was made available.
			f.DoDataConnectionNeeded(ref processed);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandStor", "Success: " + SBUtils.__Global.SBBoolToStr(processed));
			}
			if (processed)
			{
				// Clearing FReplySent lets the final transfer reply be sent later.
				FReplySent = false;
				PrepareTransfer();
				// A positive FAllocateSize replaces the transfer size. This assignment comes after
				// PrepareTransfer, so it is the value in place once that call returns. Zero or a
				// negative value leaves whatever size PrepareTransfer set.
				if (FAllocateSize > 0)
				{
					FTransferSize = FAllocateSize;
				}
				FUploadInProgress = true;
			}
			else
			{
				// Without a data connection the upload is abandoned through AbortTransfer and no
				// upload state is set.
				f.AbortTransfer();
			}
		}

		/// <summary>
		/// Works like ProcessCommandStor step for step, with the append handler
		/// FOnFileAppendRequest deciding the request. It therefore shares the same
		/// one-transfer-at-a-time rule and the same upload set-up.
		/// </summary>
		protected internal virtual void ProcessCommandAppe(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAppe", "Param: " + Param);
			}
			TElFTPSServer f = this;
			if (!FAuthenticated)
			{
				f.SendCommandReply("APPE", "", 530);
				return;
			}
			if (TransferInProgress)
			{
				f.SendCommandReply("APPE", Param, 550);
				return;
			}

			bool processed = false;
			// Stays nonzero, and the append is refused, when no append handler is assigned.
			int error = 104448;
			if (FOnFileAppendRequest != null)
				FOnFileAppendRequest(this, Param, ref error);

			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAppe", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				f.SendCommandReply("APPE", Param, f.VFSCodeToFTPCode(error));
				return;
			}

			f.DoDataConnectionNeeded(ref processed);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandAppe", "Success: " + SBUtils.__Global.SBBoolToStr(processed));
			}
			if (processed)
			{
				FReplySent = false;
				PrepareTransfer();
				if (FAllocateSize > 0)
				{
					FTransferSize = FAllocateSize;
				}
				FUploadInProgress = true;
			}
			else
			{
				f.AbortTransfer();
			}
		}

		/// <summary>
		/// Moves to the parent directory. CDUP takes no argument, so any non-empty parameter gets
		/// 501.
		/// </summary>
		protected internal virtual void ProcessCommandCdup(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandCdup", "Param: " + Param);
			}
			TElFTPSServer g = this;
			if (!FAuthenticated)
			{
				g.SendCommandReply("CDUP", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) > 0)
			{
				g.SendCommandReply("CDUP", "", 501);
				return;
			}
			
			string temp;
			int error;

			error = 104448;
			// The parent move is sent to the same FOnChangeDirectoryRequest handler that a
			// change-directory request uses, as the relative path "..". The handler may rewrite
			// temp through ref, but the reply below uses only Param, which is empty here.
			temp = "..";
			if (FOnChangeDirectoryRequest != null)
				FOnChangeDirectoryRequest(this, ref temp, ref error);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandCdup", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				g.SendCommandReply("CDUP", Param, g.VFSCodeToFTPCode(error));
				return;
			}

			// 250 is the success reply once the handler has set error to 0.
			g.SendCommandReply("CDUP", Param, 250);
		}

		/// <summary>
		/// Answers SIZE with the file size as a decimal string under code 213. The size comes from
		/// FTemporaryFileInfo, which DoFileInfoNeeded fills for the requested path.
		/// </summary>
		protected internal virtual void ProcessCommandSize(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSize", "Param: " + Param);
			}
			TElFTPSServer g = this;
			if (!FAuthenticated)
			{
				g.SendCommandReply("SIZE", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				g.SendCommandReply("SIZE", "", 501);
				return;
			}

			int error = 104448;
			
			// Sizes are looked up only in binary mode. In ASCII mode no lookup is made, so error
			// keeps its nonzero default and the reply is the mapped error code, not a size.
			if (!FASCIIMode)
			{
				// Attribute bit 1 is the one the code logs as the Size attribute. Setting
				// IncludedAttributes to just that bit asks the lookup for the size alone.
				FTemporaryFileInfo.IncludedAttributes = 1;
				g.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref error);
			}
			else
			{
				FTemporaryFileInfo.IncludedAttributes = 0;
			}
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSize", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandSize", "TemporaryFileInfo included Size attribute: " + SBUtils.__Global.SBBoolToStr(FTemporaryFileInfo.AttributeIncluded(1)));
			}
			if (error != 0)
			{
				g.SendCommandReply("SIZE", Param, g.VFSCodeToFTPCode(error));
				return;
			}
			// Even with error 0, the filler must have left bit 1 set in IncludedAttributes, or the
			// size is treated as unavailable and the reply is 550.
			if (!FTemporaryFileInfo.AttributeIncluded(1))
			{
				g.SendCommandReply("SIZE", Param, 550);
				return;
			}
			
			// For example, a Size of 1048576 produces the reply text "1048576" under code 213.
			string temp = SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.Size);
			g.SendReply(213, temp, "SIZE", false);
		}

		/// <summary>
		/// Answers MDTM with the file's modification time under code 213. It follows the same
		/// lookup-and-check steps as SIZE, using attribute bit 8, which the code logs as the
		/// Modification Date attribute, and there is no ASCII-mode restriction.
		/// </summary>
		protected internal virtual void ProcessCommandMdtm(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMdtm", "Param: " + Param);
			}
			TElFTPSServer g = this;
			if (!FAuthenticated)
			{
				g.SendCommandReply("MDTM", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				g.SendCommandReply("MDTM", "", 501);
				return;
			}

			int error = 104448;
			
			FTemporaryFileInfo.IncludedAttributes = 8;
			g.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref error);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMdtm", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMdtm", "TemporaryFileInfo included Modification Date attribute: " + SBUtils.__Global.SBBoolToStr(FTemporaryFileInfo.AttributeIncluded(8)));
			}
			if (error != 0)
			{
				g.SendCommandReply("MDTM", Param, g.VFSCodeToFTPCode(error));
				return;
			}
			if (!FTemporaryFileInfo.AttributeIncluded(8))
			{
				g.SendCommandReply("MDTM", Param, 550);
				return;
			}

			// DateTimeToFTPTimeVal turns the stored ModificationDate into the time-value text sent
			// to the client.
			string temp = SBFTPSCommon.__Global.DateTimeToFTPTimeVal(FTemporaryFileInfo.ModificationDate);
			g.SendReply(213, temp, "MDTM", false);
		}

		/// <summary>
		/// Creates a directory through FOnMakeDirectoryRequest and replies 257 with a message taken
		/// from the message table.
		/// </summary>
		protected internal virtual void ProcessCommandMkd(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMkd", "Param: " + Param);
			}
			TElFTPSServer j = this;
			if (!FAuthenticated)
			{
				j.SendCommandReply("MKD", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				j.SendCommandReply("MKD", "", 501);
				return;
			}
			
			int error;
			string dirName;
			string msg;

			// dirName is passed by ref, so the handler may replace it. The replaced name, not
			// Param, is what fills %dir% in the success message.
			dirName = Param;
			error = 104448;
			if (FOnMakeDirectoryRequest != null)
				FOnMakeDirectoryRequest(this, ref dirName, ref error);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMkd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				j.SendCommandReply("MKD", Param, j.VFSCodeToFTPCode(error));
				return;
			}
			
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMkd", "LastCommand: " + FLastCommand);
			}
			// The 257 text is looked up by FLastCommand, not by a fixed "MKD". The reply below is
			// labelled with that same command, so whichever command name reached this method picks
			// its own message.
			msg = FMessageTable.GetMessage(257, FLastCommand);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandMkd", "Msg: " + msg);
			}
			// The placeholder is filled only when the template contains it. A template such as
			// "\"%dir%\" created" with a handler that sets dirName to "/pub/new" becomes
			// "\"/pub/new\" created".
			if (SBStrUtils.__Global.StringIndexOf(msg, "%dir%") >= 0)
				msg = msg.Replace("%dir%", dirName);
			
			j.SendReply(257, msg, FLastCommand, false);
		}

		/// <summary>
		/// Removes a directory through FOnRemoveDirectoryRequest. Any rewrite the handler makes to
		/// temp is not used, because both replies quote the original Param.
		/// </summary>
		protected internal virtual void ProcessCommandRmd(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRmd", "Param: " + Param);
			}
			TElFTPSServer g = this;
			if (!FAuthenticated)
			{
				g.SendCommandReply("RMD", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				g.SendCommandReply("RMD", "", 501);
				return;
			}
			
			int error;
			string temp;
			error = 104448;
			temp = Param;
			if (FOnRemoveDirectoryRequest != null)
				FOnRemoveDirectoryRequest(this, ref temp, ref error);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRmd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				g.SendCommandReply("RMD", Param, g.VFSCodeToFTPCode(error));
				return;
			}

			g.SendCommandReply("RMD", Param, 250);
		}

		/// <summary>
		/// Deletes a file through FOnFileRemoveRequest. The file name goes to the handler by value,
		/// so the handler cannot rewrite it.
		/// </summary>
		protected internal virtual void ProcessCommandDele(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandDele", "Param: " + Param);
			}
			TElFTPSServer f = this;
			if (!FAuthenticated)
			{
				f.SendCommandReply("DELE", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				f.SendCommandReply("DELE", "", 501);
				return;
			}
			
			int error = 104448;
			if (FOnFileRemoveRequest != null)
				FOnFileRemoveRequest(this, Param, ref error);
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandDele", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				f.SendCommandReply("DELE", Param, f.VFSCodeToFTPCode(error));
				return;
			}
			
			f.SendCommandReply("DELE", Param, 250);
		}

		/// <summary>
		/// First half of a rename. It checks the source through FOnFileInfoNeeded and remembers it
		/// for the RNTO that must follow.
		/// </summary>
		protected internal virtual void ProcessCommandRnfr(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRnfr", "Param: " + Param);
			}
			TElFTPSServer f = this;
			if (!FAuthenticated)
			{
				f.SendCommandReply("RNFR", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				f.SendCommandReply("RNFR", "", 501);
				return;
			}
			
			int error = 104448;
			// The handler is called directly, not through DoFileInfoNeeded. With no handler
			// assigned, error stays nonzero and RNFR is refused, so renaming requires a file-info
			// handler.
			if (FOnFileInfoNeeded != null)
			{
				// Only attribute bit 4 is requested. The code does not read the returned
				// attributes afterwards; the lookup acts as an existence check through error
				// alone.
				FTemporaryFileInfo.IncludedAttributes = 4;
				FOnFileInfoNeeded(this, Param, FTemporaryFileInfo, ref error);
			}
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRnfr", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
			{
				f.SendCommandReply("RNFR", Param, f.VFSCodeToFTPCode(error));
				return;
			}
			
			// These two fields link this command to the next RNTO. 350 tells the client that the
			// server expects that further command.
			FWasRNFR = true;
			FRenameFrom = Param;
			f.SendCommandReply("RNFR", Param, 350);
		}

		/// <summary>
		/// Second half of a rename. It needs a prior successful RNFR and hands the stored source
		/// name and the new name to FOnFileRenameRequest.
		/// </summary>
		protected internal virtual void ProcessCommandRnto(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRnto", "Param: " + Param);
			}
			TElFTPSServer f = this;
			if (!FAuthenticated)
			{
				f.SendCommandReply("RNTO", "", 530);
				return;
			}
			if ((Param != null ? Param.Length : 0) == 0)
			{
				f.SendCommandReply("RNTO", "", 501);
				return;
			}
			
			// Without a remembered source, 503 reports that the commands came in the wrong order.
			if (!FWasRNFR)
			{
				f.SendCommandReply("RNTO", "", 503);
				return;
			}
			
			int error = 104448;
			if (FOnFileRenameRequest != null)
				FOnFileRenameRequest(this, FRenameFrom, Param, ref error);

			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandRnto", "ErrorCode: " + SBStrUtils.__Global.IntToStr(error));
			}
			if (error != 0)
				f.SendCommandReply("RNTO", Param, f.VFSCodeToFTPCode(error));
			else
				f.SendCommandReply("RNTO", Param, 250);
			
			// The rename state is cleared whether the rename succeeded or failed, so each RNTO
			// uses up its RNFR. An empty-parameter 501 returns before this point and leaves the
			// state in place.
			FWasRNFR = false;
			FRenameFrom = "";
		}

		/// <summary>
		/// Builds the multi-line FEAT reply. It starts with "211-" plus the table message, then
		/// adds one feature per line, each beginning with a space, and ends with "211 END". Several
		/// features are listed only when their handler is assigned.
		/// </summary>
		protected internal virtual void ProcessCommandFeat(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandFeat", "Param: " + Param);
			}
			TElFTPSServer g = this;
			if ((Param != null ? Param.Length : 0) > 0)
			{
				g.SendCommandReply("FEAT", "", 501);
				return;
			}

			string str = FMessageTable.GetMessage(211, "FEAT");
			str = SBStrUtils.__Global.IntToStr(211) + "-" + str + "\r\n";

			str += " UTF8\r\n";

			// HOST, SIZE/MDTM and REST STREAM are advertised only when the event that would serve
			// them is assigned. This keeps the list in step with what the commands can actually
			// answer.
			if (FOnHostRequest != null)
			{
				str += " HOST\r\n";
			}

			if (FOnFileInfoNeeded != null)
			{
				str += " SIZE\r\n MDTM\r\n";
			}

			if (FOnRestartTransferRequest != null)
			{
				str += " REST STREAM\r\n";
			}

			// An asterisk marks each MLST fact currently selected in FMLSDFileAttributes, using
			// the same bits OPTS MLST sets: 4 Type, 1 Size, 8 Modify, 16 Create. With bits 4 and 8
			// set the line reads "MLST Type*,Size,Modify*,Create". Bit 32, which OPTS can set, is
			// not listed here.
			str += " MLST ";
			if ((4 & FMLSDFileAttributes) != 0)
			{
				str += "Type*,";
			}
			else
			{
				str += "Type,";
			}
			if ((1 & FMLSDFileAttributes) != 0)
			{
				str += "Size*,";
			}
			else
			{
				str += "Size,";
			}
			if ((8 & FMLSDFileAttributes) != 0)
			{
				str += "Modify*,";
			}
			else
			{
				str += "Modify,";
			}
			if ((16 & FMLSDFileAttributes) != 0)
			{
				str += "Create*";
			}
			else
			{
				str += "Create";
			}
			str += "\r\n MLSD\r\n";
			// PBSZ, AUTH and CCC are listed only when both bits 4 and 2 of FSecurityOptions are
			// set. For example, options 2|4|32 give " PBSZ", " AUTH TLS;TLS-P" and, below, " PROT
			// P".
			if (((4 & FSecurityOptions) != 0) && ((2 & FSecurityOptions) != 0))
			{
				str += " PBSZ\r\n";
				str += " AUTH TLS";
				if ((16 & FSecurityOptions) != 0)
				{
					str += ";SSL;TLS-C";
				}
				if ((32 & FSecurityOptions) != 0)
				{
					str += ";TLS-P";
				}
				str += "\r\n";
				if ((8 & FSecurityOptions) != 0)
				{
					str += " CCC\r\n";
				}
			}

			// PROT depends on bit 2 alone and lists the levels allowed by bits 16 and 32. If bit 2
			// is set but neither of those is, no PROT line is written.
			if ((2 & FSecurityOptions) != 0)
			{
				if ((16 & FSecurityOptions) != 0 && (32 & FSecurityOptions) != 0)
				{
					str += " PROT C;P;\r\n";
				}
				else if ((16 & FSecurityOptions) != 0)
				{
					str += " PROT C\r\n";
				}
				else if ((32 & FSecurityOptions) != 0)
				{
					str += " PROT P\r\n";
				}
			}

			str += SBStrUtils.__Global.IntToStr(211) + " END\r\n";

			// The last argument is true here, as in HELP, where the text is already built with its
			// code prefix. The single-line replies elsewhere pass false.
			g.SendReply(211, str, "FEAT", true);
		}

		/// <summary>
		/// Handles OPTS without an authentication check. It splits the parameter at its first space
		/// into an upper-cased option name and value, and supports MLST fact selection and UTF8
		/// ON/OFF. Anything else gets 501.
		/// </summary>
		protected internal virtual void ProcessCommandOpts(string Param)
		{
			TElFTPSServer u = this;
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandOpts", "Param: " + Param);
			}
			if (((Param != null ? Param.Length : 0) == 0))
			{
				u.SendCommandReply("OPTS", "", 501);
				return;
			}

			string optionName = null;
			string optionValue = null;
			string response = null;
			// Only the first space splits the text, so "MLST type;size;" gives the name "MLST" and
			// the value "type;size;".
			for (int ptr = 0; ptr < (Param != null ? Param.Length : 0); ptr++)
			{
				if (((Param[ptr] == ' ')))
				{
					optionName = Param.Substring(0, ptr - 0);
					optionValue = Param.Substring(ptr + 1, (Param != null ? Param.Length : 0) - ptr - 1);
					break;
				}
			}

			// With no space, or a space at position 0, the whole parameter becomes the name and
			// the value is empty. " UTF8" therefore keeps its leading space, matches no option and
			// ends in 501.
			if (((((optionName != null ? optionName.Length : 0) == 0))))
			{
				optionName = Param;
				optionValue = "";
			}

			optionName = optionName.ToUpper();
			optionValue = optionValue.ToUpper();

			bool processed = false;
			if (SBUtils.__Global.CompareStr(optionName, "MLST") == 0)
			{
				// The fact set is rebuilt from scratch, so facts left out of the list are turned
				// off. An empty list clears them all.
				FMLSDFileAttributes = 0;

				int attrS = 0;
				for (int ptr = 0; ptr < (optionValue != null ? optionValue.Length : 0); ptr++)
				{
					// A fact is taken only when a ';' ends it. "TYPE;SIZE;" sets bits 4 and 1,
					// while "TYPE;SIZE" sets only 4, because the last fact has no terminator.
					// Names that match no known fact are skipped. optionName is reused here to
					// hold each fact.
					if (((optionValue[ptr] == ';')))
					{
						optionName = optionValue.Substring(attrS, ptr - attrS);
						if (SBUtils.__Global.CompareStr(optionName, "TYPE") == 0)
						{
							FMLSDFileAttributes = (4 | FMLSDFileAttributes);
						}
						else
							if (SBUtils.__Global.CompareStr(optionName, "SIZE") == 0)
							{
								FMLSDFileAttributes = (1 | FMLSDFileAttributes);
							}
							else
								if (SBUtils.__Global.CompareStr(optionName, "MODIFY") == 0)
								{
									FMLSDFileAttributes = (8 | FMLSDFileAttributes);
								}
								else
									if (SBUtils.__Global.CompareStr(optionName, "CREATE") == 0)
									{
										FMLSDFileAttributes = (16 | FMLSDFileAttributes);
									}
									else
										if (SBUtils.__Global.CompareStr(optionName, "UNIX.MODE") == 0)
										{
											FMLSDFileAttributes = (32 | FMLSDFileAttributes);
										}
						attrS = ptr + 1;
					}
				}

				// The confirmation lists the selected facts in a fixed order, whatever order the
				// client used, each followed by ';'.
				response = "MLST OPTS ";
				if ((4 & FMLSDFileAttributes) != 0)
				{
					response += "Type;";
				}
				if ((1 & FMLSDFileAttributes) != 0)
				{
					response += "Size;";
				}
				if ((8 & FMLSDFileAttributes) != 0)
				{
					response += "Modify;";
				}
				if ((16 & FMLSDFileAttributes) != 0)
				{
					response += "Create;";
				}
				if ((32 & FMLSDFileAttributes) != 0)
				{
					response += "UNIX.mode;";
				}

				processed = true;
			}
			else if (SBUtils.__Global.CompareStr(optionName, "UTF8") == 0)
			{
				// Only the exact values ON and OFF, after upper-casing, change FUseUTF8. Any other
				// value leaves processed false and gets 501.
				if (SBUtils.__Global.CompareStr(optionValue, "ON") == 0)
				{
					FUseUTF8 = true;
					processed = true;
					response = "OPTS UTF8 " + FMessageTable.GetMessage(200, "");
				}
				else
					if (SBUtils.__Global.CompareStr(optionValue, "OFF") == 0)
					{
						FUseUTF8 = false;
						processed = true;
						response = "OPTS UTF8 " + FMessageTable.GetMessage(200, "");
					}
			}

			if (processed)
			{
				u.SendReply(200, response, "OPTS", false);
			}
			else
			{
				u.SendCommandReply("OPTS", Param, 501);
			}
		}

		/// <summary>
		/// Answers HELP from the message table under code 214 without an authentication check. A
		/// topic-specific entry is used when present, and otherwise the generic one.
		/// </summary>
		protected internal virtual void ProcessCommandHelp(string Param)
		{
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandHelp", "Param: " + Param);
			}
			TElFTPSServer h = this;
			string msg;
			if ((Param != null ? Param.Length : 0) > 0)
			{
				// The lookup key is "HELP " plus the upper-cased topic, so "help stor" looks up
				// "HELP STOR".
				msg = h.FMessageTable.GetMessage(214, "HELP " + Param.ToUpper());
			}
			else
			{
				msg = "";
			}

			// An unknown topic, which returns an empty or null message, falls back to the generic
			// "HELP" entry.
			if ((msg != null ? msg.Length : 0) == 0)
			{
				msg = h.FMessageTable.GetMessage(214, "HELP");
			}
			if ((SBDumper.__Global.Dumper != null && (SBDumper.TSBDumperDetailLevel)SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandHelp", "HelpMessage: " + msg);
			}
			// The 214- prefix is added before placeholder substitution, and every %code% in the
			// text is then replaced with 214.
			msg = SBStrUtils.__Global.IntToStr(214) + "-" + msg;
			if (SBStrUtils.__Global.StringIndexOf(msg, "%code%") >= 0)
				msg = msg.Replace("%code%", SBStrUtils.__Global.IntToStr(214));
			h.SendReply(214, msg, "HELP", true);
		}
	}
}
