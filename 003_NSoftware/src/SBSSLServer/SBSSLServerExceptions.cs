/*
 * Defines the exception types raised by the SSL server components. EElSSLServerError derives from
 * ESecureBlackboxError, and EElSimpleSSLServerError derives from EElSSLServerError, so a handler
 * for EElSSLServerError also catches EElSimpleSSLServerError. Neither class adds state or
 * behaviour: each constructor hands its arguments unchanged to the matching base constructor, so
 * message formatting, error codes and inner exceptions are all handled in ESecureBlackboxError.
 * The two classes offer the same overloads, so any argument list accepted by one is also valid for
 * the other.
 */
using System;
using SBBaseClasses;
namespace SBSSLServer
{
	/// <summary>
	/// Base exception class for SimpleSSLServer component.
	/// </summary>
	
	public class EElSimpleSSLServerError : EElSSLServerError {
		/// <summary>
		/// Message-only form. No error code is passed, so whatever default the base class applies
		/// is kept.
		/// </summary>
		public EElSimpleSSLServerError(string AMessage) : base(AMessage) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// ASupplErrorCode carries a second code alongside AErrorCode, and both reach the base in
		/// the same order.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Wraps a lower-level failure; InnerException is forwarded so callers can still inspect
		/// the original exception.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// AInsertErrorCodeToMessage is passed through untouched, and the base constructor decides
		/// what it does to the message text.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// From here on, the string argument is a format and Param1 to Param4 are its values. The
		/// overloads differ only in how many values there are and whether each is a string or an
		/// int, so the argument types at the call site pick the overload.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1)	 : base(AErrorCode, AMessageFormat, Param1) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 	 : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)	 : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)   : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// The same formatted forms with a supplementary error code placed before the format
		/// string; these accept at most two values.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)	 : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)		 : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)	 : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	} /* EElSimpleSSLServerError */

	/// <summary>
	/// Base exception class for SSL server component.
	/// </summary>
	public class EElSSLServerError : ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form of the server error; like every constructor in this class, it only
		/// forwards to ESecureBlackboxError.
		/// </summary>
		public EElSSLServerError(string AMessage) : base(AMessage) {}
		public EElSSLServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode,  ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Keeps the causing exception as InnerException when a lower layer fails.
		/// </summary>
		public EElSSLServerError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElSSLServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// Formatted overloads take AMessageFormat plus one to four string or int values, which are
		/// forwarded in order without being formatted here.
		/// </summary>
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1)	: base(AErrorCode, AMessageFormat, Param1) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 	: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2)  : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)	: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)   : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// Formatted overloads that also carry a supplementary code; the base receives AErrorCode,
		/// ASupplErrorCode, the format and then the values, in that order.
		/// </summary>
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	} /* EElSSLServerError */
}
