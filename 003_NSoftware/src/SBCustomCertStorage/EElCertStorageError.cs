/*
 * Defines the exception type for certificate storage failures, derived from ESecureBlackboxError.
 * Every constructor passes its arguments unchanged to the base constructor with the same parameter
 * list and adds no state, so message text, codes and formatting come entirely from the base class.
 * A caller picks the overload whose mix of string and int parameters matches the values it wants
 * in the message.
 */
using SBBaseClasses;
using System;

namespace SBCustomCertStorage
{
	public partial class EElCertStorageError : ESecureBlackboxError
	{
		/// <summary>
		/// The only form without an error code; it forwards just the text.
		/// </summary>
		public EElCertStorageError(string AMessage) : base(AMessage) {}
		public EElCertStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// Passes the exception that caused this one, together with the code and text, to the base.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// Forwards the flag as given; whether the code ends up inside the message text is settled
		/// by the base class.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		/// <summary>
		/// From here on the string is a format and the ParamN values go with it; these overloads
		/// differ only in which mix of string and int values they accept, up to four ints.
		/// </summary>
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElCertStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		/// <summary>
		/// These forms put ASupplErrorCode before the format and forward it as a second code beside
		/// AErrorCode.
		/// </summary>
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElCertStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
