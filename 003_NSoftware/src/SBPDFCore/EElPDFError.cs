/*
 * Defines the common PDF exception type derived from ESecureBlackboxError. It is the base of
 * EElPDFDocumentError and EElPDFSecurityHandlerError, and it is what the __Global lookups throw
 * directly. Its constructors only forward their arguments to the matching ESecureBlackboxError
 * constructor, so the meaning of codes, format strings and the insert flag is set there.
 */
namespace SBPDFCore
{
	using System;
	using SBBaseClasses;
	using SBUtils;
	/// <summary>
	/// Catching this type also catches the document and security-handler subclasses.
	/// </summary>
	public class EElPDFError : ESecureBlackboxError
	{
		/* constructors */
		public EElPDFError(string AMessage)
			: base(AMessage)
		{
		}

		public EElPDFError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Both codes are passed upward together with the plain message.
		/// </summary>
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// InnerException is forwarded unchanged so that a wrapped failure stays attached.
		/// </summary>
		public EElPDFError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// The flag reaches the base constructor exactly as given.
		/// </summary>
		public EElPDFError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Each format overload has a fixed mix of string and int parameters, from one to four.
		/// Callers must match that mix, because no conversion happens here.
		/// </summary>
		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPDFError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// Adds the supplementary code to the format overloads; at most two format parameters are
		/// offered in this form.
		/// </summary>
		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPDFError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
