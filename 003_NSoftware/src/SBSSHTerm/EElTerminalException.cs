/*
 * Defines the exception type raised for terminal settings errors, such as an opcode index outside
 * 1..159 in TElTerminalInfo.SetOpcodes; its constructors only pass their arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace SBSSHTerm
{
    /// <summary>
    /// Exception related to SSH Terminal-based errors
    /// </summary>
	#pragma warning disable 1591
    
	public class EElTerminalException : Exception
	{
		public EElTerminalException(String message, Exception innerException) : base(message, innerException) {}
		public EElTerminalException(String message) : base(message) {}
		public EElTerminalException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		public EElTerminalException() : base() {} 
	}
	
	#pragma warning restore 1591	
}
