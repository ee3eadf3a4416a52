/*
 * Declares unit-level constants and an exception type for the PAdES PDF signature handler.
 * __Global repeats the members of three enums as constants. It also defines bit-flag options that
 * are combined by OR and holds message texts for handler errors. Initialize forces the static
 * constructor of TElPDFAdvancedPublicKeySecurityHandler to run. The exception class only forwards
 * each constructor to the matching base constructor and adds no state of its own.
 */
using SBUtils;
using SBDomainUtils;
using SBNetUtils;
using System;




using SBCustomCertStorage;
using SBX509;
using SBJSON;
using SBPDFCore;
using SBPDFSecurity;
using SBPDF;
using System.Runtime.CompilerServices;

namespace SBPAdES
{
	public class __Global
	{
		/// <summary>
		/// Each constant equals the enum member of the same name, so code can write pastBasic or
		/// psesSmart instead of the qualified form.
		/// </summary>
		public const TSBPAdESSignatureType pastBasic = TSBPAdESSignatureType.pastBasic;
		public const TSBPAdESSignatureType pastEnhanced = TSBPAdESSignatureType.pastEnhanced;
		public const TSBPAdESSignatureType pastDocumentTimestamp = TSBPAdESSignatureType.pastDocumentTimestamp;
		public const TSBPAdESSignatureSizeEstimationStrategy psesBasic = TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
		public const TSBPAdESSignatureSizeEstimationStrategy psesSmart = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
		public const TSBPAdESSignatureSizeEstimationStrategy psesSmartAndTrialTimestamp = TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
		public const TSBPAdESSignatureSizeEstimationStrategy psesPredefinedSize = TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
		public const TSBPAdESExtensionIdentifierMode peimNoExtensionIdentifier = TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
		public const TSBPAdESExtensionIdentifierMode peimESIC = TSBPAdESExtensionIdentifierMode.peimESIC;
		public const TSBPAdESExtensionIdentifierMode peimADBE = TSBPAdESExtensionIdentifierMode.peimADBE;
		public const TSBPAdESExtensionIdentifierMode peimADBEIfNotPresent = TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent;
		public const TSBPAdESExtensionIdentifierMode peimBoth = TSBPAdESExtensionIdentifierMode.peimBoth;
		/// <summary>
		/// The options are distinct powers of two from 1 to 64, so several can be held in one
		/// integer. For example, poUseSigningCertificateV2 | poCompressDSS is 33, and testing 33
		/// &amp; poCompressDSS gives 32, which is nonzero, so that option is set.
		/// </summary>
		public const int poUseSigningCertificateV2 = 1;
		public const int poIncludeAllRevInfoToDSS = 2;
		public const int poCreateVRIDictionaries = 4;
		public const int poUseUndefBEREncoding = 8;
		public const int poTolerateMissingSigningCertificate = 16;
		public const int poCompressDSS = 32;
		public const int poCreatePBADCompatibleSignature = 64;

		/// <summary>
		/// Message texts for handler errors. SFPDFTimestampingFailedCode carries a {0} placeholder
		/// for the failure info, so it suits the constructors that take a message format plus
		/// parameters.
		/// </summary>
		internal const string SPDFExactlyOneSignatureIsAllowed = "Exactly one signature is allowed";
		internal const string SPDFInvalidCMSData = "Invalid CMS data";
		internal const string SPDFSignatureNotFound = "Signature not found";
		internal const string SPDFBadSigningCertificateAttribute = "Bad signing certificate attribute";
		internal const string SPDFChainValidationFailed = "Chain validation failed";
		internal const string SPDFBadSignatureType = "Bad signature type (only PKCS#7/CMS signatures are supported by this handler)";
		internal const string SPDFInvalidTSPData = "Invalid TSP data";
		internal const string SPDFBadPresignature = "Pre-signature is bad";
		internal const string SFPDFTimestampingFailedCode = "Timestamping failed (failure info is {0})";

		/// <summary>
		/// Public entry point for unit initialization; it only delegates to InternalInitialize.
		/// </summary>
		static public void Initialize()
		{
			InternalInitialize();
		}

        internal static void InternalInitialize()
        {
            // RunClassConstructor runs the type's static constructor at most once per application
            // domain. Calling Initialize again has no further effect, and the static setup happens
            // at this call rather than on first use of the type.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TypeHandle);
        }

		/// <summary>
		/// Nothing needs tearing down for this unit, so the finalizer hook is empty.
		/// </summary>
		internal static void InternalFinalize()
		{
		}
	}

	/// <summary>
	/// Holds one process-wide mutable integer starting at 0, shared by every caller.
	/// </summary>
	internal static class TSBPAdESOption
    {
		public static int Value = 0;
	}

	/// <summary>
	/// Same shape as TSBPAdESOption: a single shared static integer starting at 0.
	/// </summary>
	internal static class TSBPAdESOptions
    {
		public static int Value = 0;
	}

	/// <summary>
	/// Deriving from __Global makes the inherited static constants reachable as Unit.pastBasic and
	/// so on.
	/// </summary>
	public class Unit : __Global {}

	/// <summary>
	/// Every constructor passes its arguments unchanged to the base constructor with the same
	/// parameter list. A catch for SBPDFSecurity.EElPDFPublicKeySecurityHandlerError still catches
	/// this type, while a narrower catch can single it out.
	/// </summary>
	internal class EElPDFAdvancedPublicKeySecurityHandlerError : SBPDFSecurity.EElPDFPublicKeySecurityHandlerError
	{
		

		public EElPDFAdvancedPublicKeySecurityHandlerError(System.String AMessage) : base(AMessage) 
		{
			
		}
		
		/// <summary>
		/// AErrorCode is a numeric code carried alongside the message; the overloads below add a
		/// supplementary code and an inner exception in various combinations.
		/// </summary>
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessage) : base(AErrorCode, AMessage) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessage, System.Boolean AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
			
		}
		
		/// <summary>
		/// The format overloads pair a format string with values for its placeholders, for example
		/// SFPDFTimestampingFailedCode with an integer Param1. Formatting is left to the base
		/// constructor.
		/// </summary>
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.String Param1, System.Int32 Param2, System.Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3, System.Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
			
		}
		
		/// <summary>
		/// Same format overloads, with ASupplErrorCode passed through as a second code.
		/// </summary>
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.Int32 Param1, System.String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
		
		public EElPDFAdvancedPublicKeySecurityHandlerError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, System.String AMessageFormat, System.String Param1, System.String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
			
		}
	}
}
