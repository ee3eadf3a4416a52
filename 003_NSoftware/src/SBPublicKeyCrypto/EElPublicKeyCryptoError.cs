/*
 * Declares the general exception type for the public key crypto code as a thin layer over
 * SBBaseClasses.ESecureBlackboxError. Each constructor forwards its arguments unchanged to the
 * base overload of the same shape, so the base alone decides how codes, supplementary codes,
 * format strings and parameters end up in the exception. EElPublicKeyCryptoAsyncError derives from
 * it and repeats each of these constructors.
 */
using SBUtils;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// A custom exception class for public key crypto operations.
	/// </summary>
	public class EElPublicKeyCryptoError : SBBaseClasses.ESecureBlackboxError
	{
		public EElPublicKeyCryptoError(string AMessage) : base(AMessage)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// The parameter types fix which base overload is reached: a string first parameter, as in
		/// (code, fmt, "a", 1, 2), selects this one, while an int first parameter selects the next.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// With two leading ints the second is taken as ASupplErrorCode, so (code, 12, fmt, "x")
		/// lands here, while (code, fmt, 12, "x") picks the format overload with Param1 = 12.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// An overload added here is not available on the async error type until a matching
		/// constructor is written there as well.
		/// </summary>
		public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
