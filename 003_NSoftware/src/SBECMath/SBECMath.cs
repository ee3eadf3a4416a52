/*
 * Declares EElECMathError, an exception type derived from SBBaseClasses.ESecureBlackboxError,
 * together with an empty Unit class. Every EElECMathError constructor passes its arguments
 * unchanged to the base constructor with the same parameter list and adds no fields or logic, so
 * message text and error codes are handled by the base class.
 */
using System;

namespace SBECMath
{
	/// <summary>
	/// Declares no members of its own; anything reached through Unit comes from __Global.
	/// </summary>
	public class Unit : __Global
	{
	}

	/// <summary>
	/// A catch for SBBaseClasses.ESecureBlackboxError also catches this type, because it derives
	/// from it.
	/// </summary>
	public class EElECMathError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// This overload takes only a message; the next ones add an error code, a supplementary
		/// code, an inner exception or a flag for inserting the code into the message.
		/// </summary>
		public EElECMathError(String AMessage) : base(AMessage) {}
		public EElECMathError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
		public EElECMathError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElECMathError(Int32 AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElECMathError(Int32 AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// These format overloads take one to four string or integer parameters, and only the type
		/// orders listed here exist.
		/// </summary>
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3){}
		public EElECMathError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4){}

		/// <summary>
		/// These are the same format forms with a supplementary error code, limited to one or two
		/// parameters.
		/// </summary>
		public EElECMathError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1){}
		public EElECMathError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1){}
		public EElECMathError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2){}
		public EElECMathError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2){}
		public EElECMathError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2){}
	}
};
