/*
 * Holds numeric opcodes for SSH terminal modes, grouped in ranges (1–18, 30–41, 50–62, 70–75,
 * 90–93) with unused numbers between the groups, plus bounds and a sentinel. TElTerminalInfo uses
 * these values as indices into its 159-slot opcode table, so OPCODE_FIRST and OPCODE_LAST bound
 * the indices it accepts, and OPCODE_NOT_SPECIFIED is the value it stores for modes that are not
 * set.
 */
using System;
using SBUtils;

namespace SBSSHTerm
{
	/// <summary>
	/// SSH terminal opcode constants.
	/// </summary>
	public class __Global
	{
		#region Constants
		/// <summary>
		/// OPCODE_FIRST shares the value 1 with OPCODE_VINTR; it marks the lowest valid index, not
		/// a separate mode.
		/// </summary>
		public const short OPCODE_FIRST = 1;
		public const short OPCODE_VINTR = 1;
		public const short OPCODE_VQUIT = 2;
		public const short OPCODE_VERASE = 3;
		public const short OPCODE_VKILL = 4;
		public const short OPCODE_VEOF = 5;
		public const short OPCODE_VEOL = 6;
		public const short OPCODE_VEOL2 = 7;
		public const short OPCODE_VSTART = 8;
		public const short OPCODE_VSTOP = 9;
		public const short OPCODE_VSUSP = 10;
		public const short OPCODE_VDSUSP = 11;
		public const short OPCODE_VREPRINT = 12;
		public const short OPCODE_VWERASE = 13;
		public const short OPCODE_VLNEXT = 14;
		public const short OPCODE_VFLUSH = 15;
		public const short OPCODE_VSWTCH = 16;
		public const short OPCODE_VSTATUS = 17;
		public const short OPCODE_VDISCARD = 18;
		public const short OPCODE_IGNPAR = 30;
		public const short OPCODE_PARMRK = 31;
		public const short OPCODE_INPCK = 32;
		public const short OPCODE_ISTRIP = 33;
		public const short OPCODE_INLCR = 34;
		public const short OPCODE_IGNCR = 35;
		public const short OPCODE_CRNL = 36;
		public const short OPCODE_IUCLC = 37;
		public const short OPCODE_IXON = 38;
		public const short OPCODE_IXANY = 39;
		public const short OPCODE_IXOFF = 40;
		public const short OPCODE_IMAXBEL = 41;
		public const short OPCODE_ISIG = 50;
		public const short OPCODE_ICANON = 51;
		public const short OPCODE_XCASE = 52;
		public const short OPCODE_ECHO = 53;
		public const short OPCODE_ECHOE = 54;
		public const short OPCODE_ECHOK = 55;
		public const short OPCODE_ECHONL = 56;
		public const short OPCODE_NOFLSH = 57;
		public const short OPCODE_TOSTOP = 58;
		public const short OPCODE_IEXTEN = 59;
		public const short OPCODE_ECHOCTL = 60;
		public const short OPCODE_ECHOKE = 61;
		public const short OPCODE_PENDIN = 62;
		public const short OPCODE_OPOST = 70;
		public const short OPCODE_OLCUC = 71;
		public const short OPCODE_ONLCR = 72;
		public const short OPCODE_OCRNL = 73;
		public const short OPCODE_ONOCR = 74;
		public const short OPCODE_ONLRET = 75;
		public const short OPCODE_CS7 = 90;
		public const short OPCODE_CS8 = 91;
		public const short OPCODE_PARENB = 92;
		public const short OPCODE_PARODD = 93;
		/// <summary>
		/// Equals OPCODE_PARODD, the highest opcode that has a name here; indices from 94 up to
		/// OPCODE_LAST are still accepted by the opcode table but carry no named meaning.
		/// </summary>
		public const short OPCODE_LAST_DEFINED = 93;
		public const short OPCODE_LAST = 159;
		/// <summary>
		/// The smallest short value, used as the marker for a mode with no value; the table getter
		/// also returns it for indices out of range.
		/// </summary>
		public const short OPCODE_NOT_SPECIFIED = -32768;
		#endregion Constants

		#region String constants

		internal const string SInvalidOpcode = "Invalid OPCODE index";
		#endregion String constants
	}

	/// <summary>
	/// SSH terminal opcodes
	/// </summary>
	internal static class TTerminalOpCode
	{
		// This class includes only one static member.
		public static short Reserved;
	}

	/// <summary>
	/// Inherits the constants, so they can be reached as Unit.OPCODE_* as well as
	/// __Global.OPCODE_*.
	/// </summary>
	public class Unit : __Global
	{
		// This class includes only global constants and enumerations; nothing else is allowed in .NET
	}
}
