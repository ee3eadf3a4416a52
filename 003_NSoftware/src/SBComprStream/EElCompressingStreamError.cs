/*
 * Defines the exception type for the compressing-stream code, derived from
 * SBBaseClasses.ESecureBlackboxError. Every constructor hands its arguments straight to the base
 * constructor with the same parameter shape. None adds fields or logic of its own, so any message
 * formatting or error-code handling happens in the base class.
 */
using System;


namespace SBComprStream
{
	/// <summary>
	/// Being internal, this type cannot be named outside this assembly, so code there can only
	/// catch it through its base type.
	/// </summary>
	internal class EElCompressingStreamError : SBBaseClasses.ESecureBlackboxError
	{
		public EElCompressingStreamError(string AMessage) : base(AMessage)
		{
		}
		
		/// <summary>
		/// The overloads differ only in which error code, supplementary code, message or format
		/// parameters they pass on, so pick the one whose base counterpart matches the values at
		/// hand.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Passes the causing exception on to the base constructor together with the code and
		/// message.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// The variants taking ASupplErrorCode carry a second code alongside AErrorCode. Argument
		/// order matters, because int and string parameters are told apart only by their position.
		/// </summary>
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElCompressingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
