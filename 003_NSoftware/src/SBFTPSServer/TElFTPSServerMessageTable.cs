using System;
using System.Collections.Generic;

namespace SBFTPSServer
{
	/// <summary>
	/// Reply texts of the FTP server by reply code, optionally per command. GetMessage looks up the
	/// text set for the code and command, then the text set for the code alone, and gives "" when
	/// neither is set (so a caller can fall back, as HELP topics do). Texts may hold the
	/// placeholders the server fills in: %cmd%, %param%, %code%, %dir%, %path%, %pos%, %address%,
	/// %status%.
	/// </summary>
	public class TElFTPSServerMessageTable : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FGreeting;
		protected internal Dictionary<string, string> FMessages;

		public TElFTPSServerMessageTable() : base()
		{
			FGreeting = "";
			FMessages = new Dictionary<string, string>(StringComparer.Ordinal);
		}

		static string Key(int Code, string Command)
		{
			string cmd = (Command ?? "").Trim().ToUpperInvariant();
			return cmd.Length == 0 ? Code.ToString() : Code.ToString() + "," + cmd;
		}

		public string GetMessage(int Code, string Command)
		{
			string result;
			if (FMessages.TryGetValue(Key(Code, Command), out result))
				return result;
			if (FMessages.TryGetValue(Key(Code, ""), out result))
				return result;
			return "";
		}

		/// <summary>Sets the text for the code and command (for the code alone when Command is empty).</summary>
		public void SetMessage(int Code, string Message, string Command = "")
		{
			FMessages[Key(Code, Command)] = Message ?? "";
		}

		public void Clear()
		{
			FMessages.Clear();
			FGreeting = "";
		}

		/// <summary>Fills the table with the reply texts of RFC 959 and its extensions (RFC 2228, 2389, 2428, 3659).</summary>
		public void SetDefaults()
		{
			Clear();
			FGreeting = "FTP server ready";
			SetMessage(110, "Restart marker reply");
			SetMessage(120, "Service ready in a few minutes");
			SetMessage(125, "Data connection already open; transfer starting");
			SetMessage(150, "File status okay; about to open data connection");
			SetMessage(200, "Command okay");
			SetMessage(200, "%status%", "STAT");
			SetMessage(202, "Command not implemented, superfluous at this site");
			SetMessage(211, "System status, or system help reply");
			SetMessage(211, "Extensions supported:", "FEAT");
			SetMessage(212, "Status of %param%:\r\n%status%", "STAT");
			SetMessage(213, "Status of %param%:\r\n%status%", "STAT");
			SetMessage(213, "File status");
			SetMessage(214, "Recognized commands: ABOR ALLO APPE AUTH CCC CDUP CWD DELE EPRT EPSV FEAT HELP HOST LIST MDTM MKD MLSD MLST MODE NLST NOOP OPTS PASS PASV PBSZ PORT PROT PWD QUIT REST RETR RMD RNFR RNTO SIZE STAT STOR STOU STRU SYST TYPE USER", "HELP");
			SetMessage(215, "UNIX Type: L8");
			SetMessage(220, "Service ready for new user");
			SetMessage(221, "Service closing control connection");
			SetMessage(225, "Data connection open; no transfer in progress");
			SetMessage(226, "Closing data connection; requested file action successful");
			SetMessage(227, "Entering Passive Mode (%address%)", "PASV");
			SetMessage(229, "Entering Extended Passive Mode");
			SetMessage(230, "User logged in, proceed");
			SetMessage(234, "Security mechanism accepted");
			SetMessage(250, "Requested file action okay, completed");
			SetMessage(250, "Listing %path%", "MLST");
			SetMessage(257, "\"%dir%\" is the current directory", "PWD");
			SetMessage(257, "\"%dir%\" is the current directory", "XPWD");
			SetMessage(257, "\"%dir%\" created", "MKD");
			SetMessage(257, "\"%dir%\" created", "XMKD");
			SetMessage(331, "User name okay, need password");
			SetMessage(332, "Need account for login");
			SetMessage(350, "Requested file action pending further information");
			SetMessage(350, "Restarting at %pos%", "REST");
			SetMessage(421, "Service not available, closing control connection");
			SetMessage(425, "Can't open data connection");
			SetMessage(426, "Connection closed; transfer aborted");
			SetMessage(450, "Requested file action not taken");
			SetMessage(451, "Requested action aborted: local error in processing");
			SetMessage(452, "Requested action not taken: insufficient storage space");
			SetMessage(500, "Syntax error, command unrecognized");
			SetMessage(501, "Syntax error in parameters or arguments");
			SetMessage(502, "Command not implemented");
			SetMessage(503, "Bad sequence of commands");
			SetMessage(504, "Command not implemented for that parameter");
			SetMessage(522, "Network protocol not supported");
			SetMessage(530, "Not logged in");
			SetMessage(532, "Need account for storing files");
			SetMessage(533, "Command protection level denied for policy reasons");
			SetMessage(534, "Request denied for policy reasons");
			SetMessage(550, "Requested action not taken: file unavailable");
			SetMessage(551, "Requested action aborted: page type unknown");
			SetMessage(552, "Requested file action aborted: exceeded storage allocation");
			SetMessage(553, "Requested action not taken: file name not allowed");
		}

		public string Greeting
		{
			get { return FGreeting; }
			set { FGreeting = value; }
		}
	}
}
