/*
 * Defines the exception type used for archive errors. Every constructor passes its arguments
 * unchanged to the matching ESecureBlackboxError constructor. As a result, the error code, the
 * optional supplementary code, the message or format string, the int and string parameters and any
 * inner exception all behave exactly as they do in the base class. The type adds no fields or
 * logic of its own, so code that catches ESecureBlackboxError also catches it.
 */
using System;

namespace SBArcBase
{
	/// <summary>
	/// Indicates a generic SBArchive error.
	/// </summary>
	public class EElArcError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form: no error code is passed, so the code value is whatever the base class
		/// assigns by default.
		/// </summary>
		public EElArcError(string AMessage)
			: base( AMessage)
		{}
		public EElArcError(int AErrorCode, string AMessage)
			: base( AErrorCode, AMessage)
		{}
		public EElArcError(int AErrorCode,  int ASupplErrorCode,  string AMessage)
				: base( AErrorCode,  ASupplErrorCode,  AMessage)
		{}
		public EElArcError(int AErrorCode,  string AMessage,  Exception InnerException)
				: base( AErrorCode,  AMessage,  InnerException)
		{}

		/// <summary>
		/// AInsertErrorCodeToMessage is forwarded as is; whether and how the code appears in the
		/// text is decided by the base class.
		/// </summary>
		public EElArcError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			: base (AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{}

		/// <summary>
		/// The overloads from here on pair a format string with one to four int or string
		/// parameters; parameter order and types must match a base overload exactly, or the call
		/// will not compile.
		/// </summary>
		public EElArcError(int AErrorCode, string AMessageFormat, string Param1) 
			: base (AErrorCode, AMessageFormat, Param1)
		{}
		
		public EElArcError(int AErrorCode, string AMessageFormat, int Param1)
			:base (AErrorCode, AMessageFormat, Param1)
		{}
		
		public EElArcError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base (AErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		public EElArcError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base (AErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base (AErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElArcError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base (AErrorCode, AMessageFormat, Param1, Param2)
		{}
		public EElArcError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}
		
		public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{}

		public EElArcError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{}
		/// <summary>
		/// These forms carry ASupplErrorCode alongside AErrorCode, again forwarded without change.
		/// </summary>
		public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}
		
		public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{}

		public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}

		public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}
		
		public EElArcError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{}
	}
}
