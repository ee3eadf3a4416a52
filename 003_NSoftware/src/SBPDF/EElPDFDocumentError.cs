/*
 * Defines the exception type for PDF document errors. It is a thin subclass of EElPDFError whose
 * constructors add no state or logic of their own. Each overload passes its arguments, in the same
 * order, to the EElPDFError constructor with the matching signature, so the error code,
 * supplementary code, message text and format parameters are all handled there.
 */
namespace SBPDF
{
	using System;
	using SBUtils;
	using SBPDFCore;
	/// <summary>
	/// Because this type derives from EElPDFError, a handler for EElPDFError also catches it; put a
	/// handler for this type first when document errors need separate treatment.
	/// </summary>
	public class EElPDFDocumentError : EElPDFError
	{
		/* constructors */
		public EElPDFDocumentError(string AMessage)
			: base(AMessage)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// ASupplErrorCode is a second code carried next to AErrorCode; both reach the base
		/// constructor unchanged.
		/// </summary>
		public EElPDFDocumentError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Forwards InnerException to the base constructor so that an underlying failure can travel
		/// with this error.
		/// </summary>
		public EElPDFDocumentError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is forwarded as given; the base class decides how the final
		/// message text is built.
		/// </summary>
		public EElPDFDocumentError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// From here on, the overloads take a format string plus one to four string or int
		/// parameters. Pick the overload whose parameter types match, because nothing here converts
		/// between int and string.
		/// </summary>
		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// These overloads combine the supplementary code with format parameters, and only the type
		/// combinations listed below exist.
		/// </summary>
		public EElPDFDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
