using System;

using SBPGPDeclarations;

using SBPGPMessages;

using SBUtils;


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
