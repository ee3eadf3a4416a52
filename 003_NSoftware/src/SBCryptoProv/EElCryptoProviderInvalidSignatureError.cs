/*
 * Defines an exception class under EElCryptoProviderError with no state of its own. It exists so
 * handlers can catch this one type separately. Each of its constructors calls the base constructor
 * with the identical parameter list and the same arguments. The base class therefore decides how
 * the message, error code, supplementary code, format parameters and inner exception are stored
 * and shown. Any new overload added here has to match a base constructor of the same shape, or the
 * class will not compile.
 */
using System;
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
	using SBEncoding;
	using SBSharedResource;
	using SBStrUtils;
	using SBUtils;
	using SBX509;
	
	
	public class EElCryptoProviderInvalidSignatureError : EElCryptoProviderError
	{
		/// <summary>
		/// Message-only form: no error code is passed, so the base uses whatever it sets in that
		/// case.
		/// </summary>
		public EElCryptoProviderInvalidSignatureError(string AMessage) : base(AMessage) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		
		/// <summary>
		/// The causing exception is passed through, so the original failure is kept with this one
		/// rather than lost.
		/// </summary>
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		
		/// <summary>
		/// AInsertErrorCodeToMessage reaches the base unchanged, and the base alone gives it
		/// meaning.
		/// </summary>
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		
		/// <summary>
		/// Format overloads take a format string plus one to four typed values. The compiler
		/// chooses among them by the argument types, so (code, fmt, "a", "b") selects the
		/// two-string form.
		/// </summary>
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		
		/// <summary>
		/// This is the widest form, with four integer values and no string parameters.
		/// </summary>
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		
		/// <summary>
		/// Supplementary-code overloads place the second int before the format string. This
		/// position keeps them distinct from the (int, string, int) forms during overload
		/// resolution.
		/// </summary>
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderInvalidSignatureError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
