/*
 * Defines an exception for certificate validation that could not be carried out because of an
 * internal error, so callers can catch that case apart from other ESecureBlackboxError failures.
 * It holds no state of its own. Each constructor passes its arguments unchanged to the matching
 * ESecureBlackboxError constructor, so the message, the error code and any supplementary code are
 * stored and formatted there. The overloads differ only in which mix of error codes, message or
 * format string, typed parameters and inner exception they accept.
 */
using SBBaseClasses;
using System;

namespace SBCertValidator
{
	/// <summary>
	/// Exception that can be thrown when certificate validation is not performed due to an internal error.
	/// </summary>
	public class EElValidationFailedInternalError : ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form: no error code is supplied, so whatever the base class assigns in that
		/// case applies.
		/// </summary>
		public EElValidationFailedInternalError(String AMessage) : base(AMessage) {}
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// Carries a supplementary code next to the main one, and both go to the base together with
		/// the message.
		/// </summary>
		public EElValidationFailedInternalError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// Keeps the underlying exception as InnerException, so a catch block can still reach the
		/// original failure.
		/// </summary>
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// The flag is forwarded as is, and the base constructor decides from it how AErrorCode and
		/// AMessage are combined.
		/// </summary>
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		/// <summary>
		/// From here on the message is a format string, and the String and Int32 parameter types
		/// only select which base overload fills it in.
		/// </summary>
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, String Param1) 
			: base(AErrorCode, AMessageFormat, Param1) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, Int32 Param1)
			: base(AErrorCode, AMessageFormat, Param1) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		/// <summary>
		/// These mirror the format overloads above but also forward ASupplErrorCode to the base.
		/// </summary>
		public EElValidationFailedInternalError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElValidationFailedInternalError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
