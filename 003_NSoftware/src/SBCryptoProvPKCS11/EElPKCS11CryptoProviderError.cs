using System;

namespace SBCryptoProvPKCS11
{
	/// <summary>
	/// Describes errors raised by PKCS11CryptoProvider.
	/// </summary>
	public class EElPKCS11CryptoProviderError : SBCryptoProv.EElCryptoProviderError
	{
		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AMessage">The message that describes the error.</param>
		public EElPKCS11CryptoProviderError(string AMessage): base(AMessage) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessage">The message that describes the error.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage): base(AErrorCode, AMessage) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="ASupplErrorCode">Supplemental error code.</param>
		/// <param name="AMessage">The message that describes the error.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessage">The message that describes the error.</param>
		/// <param name="InnerException">Inner exception reference.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessage">The message that describes the error.</param>
		/// <param name="AInsertErrorCodeToMessage">Indicates whether message should contain error code.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">A string that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">A string that will be included in the exception message.</param>
		/// <param name="Param2">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		/// <param name="Param2">A string that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		/// <param name="Param2">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">A string that will be included in the exception message.</param>
		/// <param name="Param2">A string that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">A string that will be included in the exception message.</param>
		/// <param name="Param2">An integer that will be included in the exception message.</param>
		/// <param name="Param3">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		/// <param name="Param2">An integer that will be included in the exception message.</param>
		/// <param name="Param3">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		/// <param name="Param2">An integer that will be included in the exception message.</param>
		/// <param name="Param3">An integer that will be included in the exception message.</param>
		/// <param name="Param4">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="ASupplErrorCode">Supplemental error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">A string that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="ASupplErrorCode">Supplemental error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="ASupplErrorCode">Supplemental error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		/// <param name="Param2">An integer that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="ASupplErrorCode">Supplemental error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">An integer that will be included in the exception message.</param>
		/// <param name="Param2">A string that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Creates an instance of EElPKCS11CryptoProviderError class.
		/// </summary>
		/// <param name="AErrorCode">Error code.</param>
		/// <param name="ASupplErrorCode">Supplemental error code.</param>
		/// <param name="AMessageFormat">The message that describes the error.</param>
		/// <param name="Param1">A string that will be included in the exception message.</param>
		/// <param name="Param2">A string that will be included in the exception message.</param>
		public EElPKCS11CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

}
