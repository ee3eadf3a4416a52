/*
 * Defines the exception type for PKCS#8 errors; RaisePKCS8Error throws it after mapping a numeric
 * result code to a message. Each constructor passes its arguments unchanged to the
 * ESecureBlackboxError constructor of the same shape, so the error code, supplementary code,
 * message formatting and inner exception all behave as in the base class.
 */
using System;
using SBBaseClasses;

namespace SBPKCS8
{
	/// <summary>
	/// Deriving from ESecureBlackboxError lets handlers written for the base error type catch
	/// PKCS#8 failures, while callers can still single them out by this type.
	/// </summary>
	public class EElPKCS8Error : ESecureBlackboxError
	{
		public EElPKCS8Error(string AMessage) : base(AMessage) { }

		public EElPKCS8Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

		/// <summary>
		/// The supplementary code travels as a second number next to AErrorCode; nothing here
		/// combines or checks the two.
		/// </summary>
		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElPKCS8Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElPKCS8Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		/// <summary>
		/// From here on, the overloads take a format string and one to four typed parameters.
		/// RaisePKCS8Error uses the int form, with the error code as Param1.
		/// </summary>
		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElPKCS8Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode,ASupplErrorCode,  AMessageFormat, Param1) { }

		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode,  AMessageFormat, Param1, Param2) { }

		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode,  AMessageFormat, Param1, Param2) { }

		public EElPKCS8Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode,  AMessageFormat, Param1, Param2) { }
	}
}  // namespace
