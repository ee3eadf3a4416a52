using System;

namespace SBCryptoProvKMIP
{
	/// <summary>Errors raised by the KMIP crypto provider.</summary>
	public class EElKMIPCryptoProviderError : SBCryptoProv.EElCryptoProviderError
	{
		public EElKMIPCryptoProviderError(string AMessage) : base(AMessage) { }

		public EElKMIPCryptoProviderError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElKMIPCryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElKMIPCryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		/// <summary>Message formatted with Param1 ("{0}"), with a supplementary code.</summary>
		public EElKMIPCryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, String.Format(SBBaseClasses.__Global.UnifyFormatString(AMessageFormat), Param1)) { }
	}
}
