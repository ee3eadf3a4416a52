/*
 * Declares the exception type that belongs to the provider manager and derives from
 * EElCryptoProviderError. Each constructor is a one-line pass-through to the base constructor with
 * the same parameters, so this class adds only a distinct type for catch clauses.
 * TElCustomCryptoProviderManager throws it when a caller tries to unregister the provider that is
 * currently the default. That check runs inside the manager's write lock, and the lock's finally
 * block releases the lock before the exception leaves the method.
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
	
	
	public class EElCryptoProviderManagerError : EElCryptoProviderError
	{
		public EElCryptoProviderManagerError(string AMessage) : base(AMessage) { }
		
		/// <summary>
		/// The manager's two UnregisterCryptoProvider overloads use this form, with code 88087 and
		/// a fixed message, when the target equals the default provider. A caller that wants to
		/// remove that provider has to make another provider the default first.
		/// </summary>
		public EElCryptoProviderManagerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		
		/// <summary>
		/// Format overloads are bound at compile time from the argument types. A call such as
		/// (code, fmt, 7) resolves to the int-parameter form, and (code, fmt, "x") resolves to the
		/// string form.
		/// </summary>
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		
		/// <summary>
		/// Four integer values is the most this class accepts in one call.
		/// </summary>
		public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		
		/// <summary>
		/// These forms carry a supplementary code together with the format and its values, all
		/// forwarded unchanged.
		/// </summary>
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		
		public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
