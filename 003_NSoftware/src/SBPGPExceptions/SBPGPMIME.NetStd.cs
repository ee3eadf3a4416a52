using System;

using SBPGPDeclarations;

using SBPGPMessages;

using SBUtils;

namespace SBPGPExceptions
{

/// <summary>
/// Use this exception class to notify of invalid operation errors.
/// </summary>
public class EElPGPInvalidOperationException : EElPGPException
{
    public EElPGPInvalidOperationException(string AMessage) : base(AMessage)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// ASupplErrorCode carries a second code next to AErrorCode. Callers can then tell apart
    /// failures that share the main code.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// AInsertErrorCodeToMessage is passed unchanged to the base constructor, which decides whether
    /// the code appears in the message text.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// Constructors taking AMessageFormat pass Param1..Param4 in order to the base constructor,
    /// which fills them into the format. Their count and types must match the placeholders in the
    /// format string.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

}

/// <summary>
/// Raised for file problems during PGP processing. It has the same constructor set as
/// EElPGPInvalidOperationException, and each constructor passes every argument straight to the
/// matching EElPGPException constructor.
/// </summary>
public class EElPGPFileException : EElPGPException
{
    public EElPGPFileException(string AMessage) : base(AMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

}

/// <summary>
/// EElPGPSignatureException is a static class that only holds one shared
/// EElPGPInvalidSignatureException reference. It cannot be thrown or caught as an exception type.
/// </summary>
internal static class EElPGPSignatureException
{
    /// <summary>
    /// This static field starts as null and nothing here assigns it. Code that reads Instance must
    /// cope with null.
    /// </summary>
    public static EElPGPInvalidSignatureException Instance = null;
}
}

namespace SBPGPMIME
{
public class __Global
{
	/// <summary>
	/// Message kind codes are distinct powers of two. Because of this they can be combined or
	/// tested with bitwise operators, and 0 means no kind at all. pmtSignedEncrypted has a bit of
	/// its own rather than being pmtSigned | pmtEncrypted, which would be 6.
	/// </summary>
	public const int pmtUnknown = 1;
	public const int pmtSigned = 2;
	public const int pmtEncrypted = 4;
	public const int pmtSignedEncrypted = 8;
	/// <summary>
	/// The pme codes run from pmeFirst (1) to pmeLast (256), one bit each. pmeFirst and pmeLast
	/// alias the first and last codes. If a code is added past 256, pmeLast must move to the new
	/// value, or range checks built on these bounds will miss it.
	/// </summary>
	public const int pmeFirst = 1;
	public const int pmeUnknown = 1;
	public const int pmePGPPartNotFound = 2;
	public const int pmeInvalidSignature = 4;
	public const int pmeUnverifiableSignature = 8;
	public const int pmeRecipientKeyNotFound = 16;
	public const int pmeSenderKeyNotFound = 32;
	public const int pmeNoRecipients = 64;
	public const int pmeNoSigners = 128;
	public const int pmeActionNotSelected = 256;
	public const int pmeLast = 256;
	/// <summary>
	/// The key error codes follow the same pattern. pkeFirst is 1, pkeLast is 4, and pkeLast must
	/// be kept equal to the highest pke code.
	/// </summary>
	public const int pkeFirst = 1;
	public const int pkeUnknown = 1;
	public const int pkeKeysPartNotFound = 2;
	public const int pkeNoPublicKeys = 4;
	public const int pkeLast = 4;
	/// <summary>
	/// Public entry point that only forwards to InternalInitialize. Call it before processing
	/// PGP/MIME messages so the handler types are ready.
	/// </summary>
	public static void Initialize()
	{
		InternalInitialize();
	}

	internal static void InternalInitialize()
	{
		// Running the static constructors here forces each handler type's static initialization to
		// happen now instead of on first use. Any setup those constructors do, such as registering
		// the handler, is then in place before MIME parsing starts. RunClassConstructor runs a
		// type's static constructor at most once, so calling Initialize repeatedly is harmless.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElMessagePartHandlerPGPMime).TypeHandle);
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TElMessagePartHandlerPGPKeys).TypeHandle);
	}
	/// <summary>
	/// This has no body and releases nothing. The handlers started in InternalInitialize are not
	/// undone here.
	/// </summary>
	internal static void InternalFinalize()
	{
	}
}
}
