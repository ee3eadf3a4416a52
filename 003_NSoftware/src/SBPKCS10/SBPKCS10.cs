/*
 * Declares the error type for PKCS#10 certificate request failures, the numeric codes for request
 * file formats and request options, and the message texts used when raising those errors. The
 * error type's constructors add no logic of their own. The format codes and option flags are plain
 * integer constants, and the options are single bits meant to be combined. Four internal static
 * holders each keep one process-wide value.
 */
using System;

namespace SBPKCS10
{

	/// <summary>
	/// Represents PKCS#10 certificate request errors.
	/// </summary>
	public class EElCertificateRequestError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Each constructor passes its arguments unchanged to the base error type, so message
		/// building and error-code storage happen there and not in this class.
		/// </summary>
		public EElCertificateRequestError(String AMessage) 
			: base(AMessage) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessage) 
			: base(AErrorCode, AMessage) { }
		/// <summary>
		/// ASupplErrorCode is handed to the base as a second code alongside AErrorCode.
		/// </summary>
		public EElCertificateRequestError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessage, System.Exception InnerException) 
			: base(AErrorCode, AMessage, InnerException) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) 
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		/// <summary>
		/// These overloads take a format string plus parameters, and the base does the
		/// substitution.
		/// </summary>
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, String Param1) 
			: base(AErrorCode, AMessageFormat, Param1) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, Int32 Param1) 
			: base(AErrorCode, AMessageFormat, Param1) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElCertificateRequestError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElCertificateRequestError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElCertificateRequestError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElCertificateRequestError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCertificateRequestError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCertificateRequestError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	} // EElCertificateRequestError

	public class __Global
	{
		// Certificate requests file formats
		public const Int32 crfUnknown = 0;
		/// <summary>
		/// crfUnknown is 0, so a format field left at its default value reads as unknown. DER is 1
		/// and PEM is 2.
		/// </summary>
		public const Int32 crfDER = 1;
		public const Int32 crfPEM = 2;

		// Certificate request options
		public const Int16 croGenerateKeyIdentifier = 0x0001;
		/// <summary>
		/// Each option is a distinct bit (0x0001, 0x0002, 0x0004), so options can be OR-ed
		/// together. For example, 0x0001 | 0x0004 gives 0x0005, which sets key identifier
		/// generation and tag type adjustment together.
		/// </summary>
		public const Int16 croUseMSExtensionIdentifier = 0x0002;
		public const Int16 croAutoAdjustTagTypes = 0x0004;

		/// <summary>
		/// These texts are internal, so only code in this assembly can raise errors with them.
		/// </summary>
		internal const String SExceptionInvalidFormat = "Invalid PKCS10 data";
		internal const String SExceptionInvalidAlgorithm = "Invalid public key algorithm";
		internal const String SExceptionInvalidSignatureAlgorithm = "Invalid signature algorithm";
		internal const String SExceptionInvalidPEMData = "Invalid PEM data";
		internal const String SExceptionPrivateKeyNotAvailable = "Private key is not available";
	}

	/// <summary>
	/// Unit declares no members of its own, so the inherited constants can also be reached through
	/// it, for example Unit.crfPEM.
	/// </summary>
	public class Unit : __Global
	{
	}

	// =========================
	// internal unit classes
	// =========================

	internal static class TSBCertReqFileFormat
	{
		/// <summary>
		/// This is a static field shared by every caller in the process. Its default of 0 equals
		/// crfUnknown.
		/// </summary>
		public static Int32 Value;
	}

	internal static class TSBCertificateRequestOption
	{
		public static Int16 Value;
	}

	internal static class TSBCertificateRequestOptions
	{
		/// <summary>
		/// It uses the same Int16 type as a single option, so a bitwise combination of several
		/// options fits in it.
		/// </summary>
		public static Int16 Value;
	}

	internal static class ElCertificateRequest
	{
		/// <summary>
		/// This static reference is null until something assigns it, and it is shared across the
		/// whole process.
		/// </summary>
		public static TElCertificateRequest Value;
	}

}
