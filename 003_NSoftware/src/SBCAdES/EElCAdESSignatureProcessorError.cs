/*
 * Defines the exception type for CAdES signature processing errors and adds no fields or logic of
 * its own. Every constructor passes its arguments unchanged to the ESecureBlackboxError
 * constructor with the same parameter list. Callers pick an overload by what they need to report:
 * a plain message, an int error code, a second supplementary code, an inner exception, or a
 * message format with one to four string or int parameters. Any formatting, code storage or
 * message building therefore happens in the base class.
 */
using System;

using SBCustomCertStorage;
using SBBaseClasses;
using SBX509;

namespace SBCAdES
{
	public class EElCAdESSignatureProcessorError : ESecureBlackboxError
	{
		/// <summary>
		/// Message-only overload, with no error code supplied.
		/// </summary>
		public EElCAdESSignatureProcessorError(string AMessage) : base(AMessage)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Adds a supplementary int code next to the main code, and both go to the base in the same
		/// order.
		/// </summary>
		public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Use this when rethrowing a lower-level failure; the inner exception goes to the base
		/// constructor together with the code and the message.
		/// </summary>
		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// This overload and the ones after it differ only in the number and types of the
		/// parameters that follow AMessageFormat. For example, (code, format, "x", 5) binds to the
		/// string, int overload.
		/// </summary>
		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// The same format overloads again, with ASupplErrorCode inserted after the main code.
		/// </summary>
		public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElCAdESSignatureProcessorError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
