/*
 * Holds the parts of a parsed URL, with the port limited to 0 to 65535 by UInt16.
 */
using System;

namespace SBStrUtils
{
	public struct TElParseURLResult
	{
		public String Protocol;
		public String Username;
		public String Password;
		public String Host;
		public String Path;
		public String Anchor;
		public String Parameters;
		public UInt16 Port;
	}
}
