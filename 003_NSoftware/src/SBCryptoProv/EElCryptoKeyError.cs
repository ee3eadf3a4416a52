/*
 * Declares an exception type derived from EElCryptoProviderError that adds no fields, methods or
 * behaviour of its own. Each constructor passes its arguments unchanged, in the same order, to the
 * base constructor with the same parameter list. Message formatting, storing the codes and keeping
 * an inner exception are all handled by the base. Because the type is distinct, a catch clause can
 * pick it out from other EElCryptoProviderError exceptions and leave the rest to propagate.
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
	
	
	public class EElCryptoKeyError : EElCryptoProviderError
	{
		/// <summary>
		/// Takes only a message. Use one of the coded overloads when callers need to branch on a
		/// numeric error code.
		/// </summary>
		public EElCryptoKeyError(string AMessage) : base(AMessage) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		
		/// <summary>
		/// The supplementary code travels beside AErrorCode. Both are handed to the base untouched.
		/// </summary>
		public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		
		/// <summary>
		/// The flag is forwarded as is, so whether the code ends up in the text is decided by the
		/// base.
		/// </summary>
		public EElCryptoKeyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		
		/// <summary>
		/// Among the format overloads, C# overload resolution picks one from the static argument
		/// types. For example, (5, fmt, "id", 3) binds to the string-then-int form, while (5, fmt,
		/// 3, "id") binds to the int-then-string form.
		/// </summary>
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		
		public EElCryptoKeyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		
		/// <summary>
		/// These supplementary-code variants mirror the plain format overloads but accept at most
		/// two parameters.
		/// </summary>
		public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoKeyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
