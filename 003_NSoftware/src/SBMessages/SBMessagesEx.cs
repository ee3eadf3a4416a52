/*
 * Defines two exception types for message-processing errors. EElMessageError extends
 * ESecureBlackboxError, and EElMessageUserCancelledError extends EElMessageError, so a handler for
 * EElMessageError also receives the cancellation case. Every constructor in both classes has an
 * empty body and passes its arguments, in the same order, to the matching base constructor.
 * Message text, error codes and any formatting are therefore all settled by ESecureBlackboxError.
 * The two classes offer the same overload lists, so any argument shape one accepts can be thrown
 * as the other.
 */
using System;
using SBBaseClasses;

namespace SBMessages
{
	/// <summary>
	/// Catch this type before EElMessageError when a user cancellation must be handled apart from
	/// other message errors; otherwise the more general handler takes it first.
	/// </summary>
	internal class EElMessageUserCancelledError : EElMessageError 
	{
		public EElMessageUserCancelledError(System.String AMessage):base(AMessage)
		{
			
		}
		
		/// <summary>
		/// Attaches a numeric error code to the message; the code reaches ESecureBlackboxError
		/// unchanged.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessage):base(AErrorCode, AMessage)
		{
			
		}
		
		/// <summary>
		/// ASupplErrorCode sits between the primary code and the text, and both are Int32. Swapping
		/// them still compiles, so callers must keep the order.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessage):base(AErrorCode, ASupplErrorCode, AMessage)
		{
			
		}
		
		/// <summary>
		/// Unlike System.Exception, this overload takes the inner exception last, after the code
		/// and message, and hands it to the base constructor as given.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessage, System.Exception InnerException):base(AErrorCode, AMessage, InnerException)
		{
			
		}
		
		/// <summary>
		/// AInsertErrorCodeToMessage is passed through untouched; the base class decides what it
		/// changes in the final text.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessage, System.Boolean AInsertErrorCodeToMessage):base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
			
		}
		
		/// <summary>
		/// From here on, the overloads take AMessageFormat plus parameters and hand them to the
		/// base constructor separately, so no formatting happens in this class.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1):base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		/// <summary>
		/// The compiler picks between this and the String overload by each argument's static type:
		/// a call with (code, fmt, 5) binds here, while (code, fmt, "5") binds to the one above.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1):base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		/// <summary>
		/// The three- and four-parameter forms exist only in the type combinations listed. A call
		/// such as (code, fmt, 1, "a", 2) matches no overload and does not compile.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2, System.Int32 Param3):base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3):base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3, System.Int32 Param4):base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
			
		}
		
		/// <summary>
		/// These overloads combine ASupplErrorCode with a format and parameters; the two leading
		/// Int32 values are taken as the code, then ASupplErrorCode.
		/// </summary>
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageUserCancelledError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
	}
	
	/// <summary>
	/// Base type for errors raised by message processing. It adds no state or behaviour beyond its
	/// forwarding constructors, so catching it or ESecureBlackboxError also catches
	/// EElMessageUserCancelledError.
	/// </summary>
	internal class EElMessageError : ESecureBlackboxError 
	{
		/// <summary>
		/// This overload supplies no error code; the base constructor decides what code the error
		/// carries.
		/// </summary>
		public EElMessageError(System.String AMessage):base(AMessage)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessage):base(AErrorCode, AMessage)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessage):base(AErrorCode, ASupplErrorCode, AMessage)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessage, System.Exception InnerException):base(AErrorCode, AMessage, InnerException)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessage, System.Boolean AInsertErrorCodeToMessage):base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1):base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1):base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2):base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2, System.Int32 Param3):base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3):base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		/// <summary>
		/// The longest form takes four Int32 parameters after the format; there is no mixed-type
		/// four-parameter variant.
		/// </summary>
		public EElMessageError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3, System.Int32 Param4):base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElMessageError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2):base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
	}
	
}
