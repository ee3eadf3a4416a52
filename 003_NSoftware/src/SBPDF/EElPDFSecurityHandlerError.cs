/*
 * Defines the exception type for security handler failures as a direct subclass of EElPDFError. It
 * carries no fields or behaviour of its own. Every constructor hands its arguments straight to the
 * EElPDFError constructor with the same parameter list, so any rule about codes, formatting or
 * inner exceptions lives in that base class rather than here.
 */
namespace SBPDF
{
	using System;
	using SBUtils;
	using SBPDFCore;
	/// <summary>
	/// Sits beside EElPDFDocumentError under EElPDFError. Code catching only one of the two sibling
	/// types will not see the other, but a handler for EElPDFError sees both.
	/// </summary>
	public class EElPDFSecurityHandlerError : EElPDFError
	{
		/* constructors */
		public EElPDFSecurityHandlerError(string AMessage)
			: base(AMessage)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The supplementary code travels with the main code and is stored by the base class, not
		/// by this type.
		/// </summary>
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Use this overload to wrap a lower-level exception; InnerException is passed on
		/// unchanged.
		/// </summary>
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag is passed on as given; whether the code appears in the message text is settled
		/// by the base constructor.
		/// </summary>
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format-string overloads differ only in how many parameters they take and in whether
		/// each parameter is a string or an int. With three or four parameters, every overload here
		/// puts a string, if it has one, first.
		/// </summary>
		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// These overloads add the supplementary code in front of the format string. None of them
		/// takes three or more format parameters.
		/// </summary>
		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFSecurityHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
