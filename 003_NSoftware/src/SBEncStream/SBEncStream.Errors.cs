/*
 * Defines the exceptions raised for errors in chunked encrypting and chunked decrypting streams.
 * Both classes derive from ESecureBlackboxError and add no fields or behaviour of their own. They
 * offer the same set of constructors, and each one passes its arguments unchanged, in the same
 * order, to the base constructor with the matching signature. Callers choose an overload by what
 * they supply: an error code, a supplementary code, an inner exception, or a format string with up
 * to four parameters.
 */
using System;
using SBBaseClasses;

namespace SBEncStream
{
	/// <summary>
	/// The exception that is thrown when a TElChunkedEncryptingStream component error occurs.
	/// </summary>
	public class EElChunkedEncryptingStreamError : ESecureBlackboxError
	{

		/// <summary>
		/// Message-only overload: no error code is supplied, only the text.
		/// </summary>
		public EElChunkedEncryptingStreamError(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		/// Pairs an error code with a fixed message; the code comes first, matching the base
		/// constructor's order.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Adds a supplementary code after the main code, and both are forwarded ahead of the
		/// message.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Forwards the causing exception to the base class so it travels with this error.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is forwarded as given, so the base class alone decides how it affects the
		/// message text.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From this overload on, the string is passed as a format and the values after it are
		/// passed in the order written; the overloads differ only in the types and count of those
		/// values.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// The three-value forms keep the same order: the first value, which may be a string or an
		/// int, then the integers.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Largest int-only form, with four integer values after the format string.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// The supplementary-code forms put both codes before the format string and its values.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Last overload in this set; the decrypting-stream class below repeats every signature
		/// here.
		/// </summary>
		public EElChunkedEncryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// The exception that is thrown when a TElChunkedDecryptingStream component error occurs.
	/// </summary>
	public class EElChunkedDecryptingStreamError : ESecureBlackboxError
	{

		/// <summary>
		/// Same constructor set as EElChunkedEncryptingStreamError, so code that builds one can
		/// build the other by changing only the type name.
		/// </summary>
		public EElChunkedDecryptingStreamError(string AMessage) : base(AMessage)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessage) :
			base(AErrorCode, AMessage)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The inner exception is forwarded unchanged, alongside the code and message.
		/// </summary>
		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Format overloads follow the same argument order as in the encrypting-stream class, so
		/// callers can swap between the two without reordering arguments.
		/// </summary>
		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Final overload: both codes, then the format string and two string values, forwarded as
		/// given.
		/// </summary>
		public EElChunkedDecryptingStreamError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
