/*
 * Defines eight exception classes that derive from ESecureBlackboxError, a conversion exception
 * that derives from System.Exception, and a helper that tears down a disposal target. The eight
 * derived classes each declare the same set of constructors and pass every argument to the base
 * constructor with the same signature, so error codes and message handling all come from
 * ESecureBlackboxError. Callers can therefore pick an error category by type alone. The helper
 * keeps one flag per instance, so it runs a target's teardown at most once no matter how often it
 * is called.
 */
using System.Resources;
using System.Security.Cryptography;
using System;
using System.Net.Sockets;

namespace SBBaseClasses
{
    /// <summary>
    /// Adds no fields or logic; every constructor forwards its arguments to ESecureBlackboxError
    /// unchanged. A catch block for this type does not catch its seven siblings, while a catch for
    /// ESecureBlackboxError catches all eight.
    /// </summary>
    public  class EElOutOfBoundsError : ESecureBlackboxError {
		/// <summary>
		/// Passes only the message text, with no error code, so the base receives whatever default
		/// its one-argument constructor applies.
		/// </summary>
		public EElOutOfBoundsError(String AMessage) : base(AMessage) {}

		/// <summary>
		/// Plain form: one primary error code plus a finished message string that needs no
		/// formatting parameters.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		/// <summary>
		/// Carries a second, supplementary code next to the primary one. Argument order matters:
		/// (10, 3, "text") binds here, with 3 as the supplementary code, whereas (10, "text", 3)
		/// binds to the format overload that takes one int parameter.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Keeps the causing exception as the inner exception. No overload that takes a
		/// supplementary code or format parameters also accepts an inner exception.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// The bool goes straight to the base, which decides what inserting the code into the
		/// message means; this class neither reads nor changes it.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// Format overloads pass the format string and its parameters to the base together; the
		/// base decides how they are combined. Here there is one string parameter.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// Same as the overload above but with one int parameter; the compiler picks between them
		/// by the static type of the third argument.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// Two-parameter format overloads cover all four combinations of string and int, so mixed
		/// arguments need no conversion at the throw site.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// Both parameters are strings; a call with two string arguments after the format resolves
		/// here rather than to the mixed overloads.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// Only two three-parameter forms exist: the first parameter may be a string or an int, and
		/// the second and third are always ints.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		/// <summary>
		/// The only four-parameter form, and it takes ints only; a string among four parameters has
		/// no matching overload and will not compile.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// Combines a supplementary code with a format string. These overloads take at most two
		/// parameters, and there is no form with an int first and a string second that takes an
		/// inner exception.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		/// <summary>
		/// With two parameters, the supplementary-code overloads cover only int/int, int/string and
		/// string/string; a string followed by an int has no match here.
		/// </summary>
		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOutOfBoundsError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Declares the same constructor set as EElOutOfBoundsError, so a throw site can change
    /// category by changing only the type name. Nothing in this class adds behaviour.
    /// </summary>
    public  class EElEncryptionError : ESecureBlackboxError {
		public EElEncryptionError(String AMessage) : base(AMessage) {}

		public EElEncryptionError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// When wrapping a lower-level failure, this is the overload that keeps the original
		/// exception reachable as the inner exception, e.g. new EElEncryptionError(code, "text",
		/// ex).
		/// </summary>
		public EElEncryptionError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		public EElEncryptionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// A call such as (code, fmt, "name", 4, 8) resolves here; passing an int first instead
		/// selects the all-int three-parameter overload below.
		/// </summary>
		public EElEncryptionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElEncryptionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// The supplementary code sits between the primary code and the format string, so both
		/// codes stay separate from the format parameters.
		/// </summary>
		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElEncryptionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Another category-only subclass with the identical overload set. Code that catches it must
    /// sit before any catch for ESecureBlackboxError, because the compiler rejects a more specific
    /// catch that follows a more general one.
    /// </summary>
    public  class EElBasicCryptoError : ESecureBlackboxError {
		public EElBasicCryptoError(String AMessage) : base(AMessage) {}

		public EElBasicCryptoError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// The inner-exception overload; the supplementary code cannot be set at the same time as
		/// the cause.
		/// </summary>
		public EElBasicCryptoError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		public EElBasicCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		/// <summary>
		/// Four int parameters, e.g. (code, fmt, 1, 2, 3, 4); all are forwarded in order to the
		/// base.
		/// </summary>
		public EElBasicCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElBasicCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Category-only subclass; its constructors match those of EElOutOfBoundsError exactly, and the
    /// type itself is the only thing that tells it apart.
    /// </summary>
    public  class EElCertificateError : ESecureBlackboxError {
		public EElCertificateError(String AMessage) : base(AMessage) {}

		public EElCertificateError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElCertificateError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElCertificateError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// The bool is forwarded untouched; for a plain message with no flag, use the two-argument
		/// overload above.
		/// </summary>
		public EElCertificateError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElCertificateError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// Supplementary-code form with one string parameter; (code, 5, fmt, "x") binds here,
		/// whereas (code, fmt, "x") without the second int binds to the plain format overload.
		/// </summary>
		public EElCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElCertificateError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Category-only subclass with the same overload set; nothing here checks or parses the message
    /// or its parameters.
    /// </summary>
    public  class EElOIDError : ESecureBlackboxError {
		public EElOIDError(String AMessage) : base(AMessage) {}

		public EElOIDError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElOIDError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElOIDError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// The flag and the message reach the base unchanged; any effect on the final message text
		/// comes from the base.
		/// </summary>
		public EElOIDError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElOIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		/// <summary>
		/// As in the sibling classes, the only four-parameter overload takes ints exclusively.
		/// </summary>
		public EElOIDError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElOIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElOIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElOIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOIDError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Category-only subclass with the same overload set. Strings passed as parameters are handed
    /// to the base as they are; this class applies no encoding or conversion of its own.
    /// </summary>
    public  class EElUnicodeError : ESecureBlackboxError {
		public EElUnicodeError(String AMessage) : base(AMessage) {}

		public EElUnicodeError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElUnicodeError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Chains the causing exception so its stack trace stays reachable through the inner
		/// exception.
		/// </summary>
		public EElUnicodeError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		public EElUnicodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// The string parameter must come first; (code, fmt, 1, "x", 2) matches no three-parameter
		/// overload.
		/// </summary>
		public EElUnicodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) :
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElUnicodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElUnicodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElUnicodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElUnicodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElUnicodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElUnicodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Category-only subclass; its overload set matches the others even though some constructor
    /// headers wrap differently across lines.
    /// </summary>
    public  class EElOperationCancelledError : ESecureBlackboxError {
		public EElOperationCancelledError(String AMessage) : base(AMessage) {}

		public EElOperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Forwards the cause with the code and message; no overload that takes a cause also has a
		/// supplementary code.
		/// </summary>
		public EElOperationCancelledError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		public EElOperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2,
			int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// Supplementary code plus one string parameter, forwarded in the same order to the base.
		/// </summary>
		public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Category-only subclass with the same constructor overloads; nothing in it limits which code
    /// paths may throw it.
    /// </summary>
    public  class EElNotImplementedError : ESecureBlackboxError {
		public EElNotImplementedError(String AMessage) : base(AMessage) {}

		public EElNotImplementedError(int AErrorCode, string AMessage) : base(AErrorCode,AMessage) {}

		public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, string AMessage) :
			base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Keeps a cause as the inner exception together with the primary code.
		/// </summary>
		public EElNotImplementedError(int AErrorCode, string AMessage, Exception InnerException) :
			base(AErrorCode, AMessage, InnerException) {}

		public EElNotImplementedError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) :
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, string Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, int Param1) :
			base(AErrorCode, AMessageFormat, Param1) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, string Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, int Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, int Param1, int Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, string Param1, string Param2) :
			base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, string Param1, int Param2,
			int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		/// <summary>
		/// All-int three-parameter form; (code, fmt, 1, 2, 3) resolves here, not to the
		/// string-first overload above.
		/// </summary>
		public EElNotImplementedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElNotImplementedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3,
			int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		/// <summary>
		/// Last supplementary-code overload: both parameters are strings, matching the two-string
		/// overload without a supplementary code.
		/// </summary>
		public EElNotImplementedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1,
			string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

    /// <summary>
    /// Derives directly from System.Exception, not from ESecureBlackboxError, so catches aimed at
    /// that base do not intercept it and it carries no error codes.
    /// </summary>
    public class EConvertError : Exception {
		/// <summary>
		/// Keeps a cause as the inner exception; the message is used as given, without format
		/// parameters.
		/// </summary>
		public EConvertError(string message, Exception innerException) : base(message, innerException) {}
		public EConvertError(string message) : base(message) {}

		/// <summary>
		/// The SerializationInfo and StreamingContext constructor lets the runtime rebuild the
		/// exception from serialized data.
		/// </summary>
		public EConvertError(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		/// <summary>
		/// With no arguments, System.Exception supplies its default message.
		/// </summary>
		public EConvertError() : base() {}
	}

    /// <summary>
    /// Guards a target's teardown with a single flag, so repeated calls on one helper reach the
    /// target at most once. The helper holds no reference to the target: if one instance is used
    /// for two targets, only the first one passed in is torn down.
    /// </summary>
    public class TElDisposalHelper {
		/// <summary>
		/// Starts false and is set to true once a call gets past the null check. Nothing in the
		/// class clears it again.
		/// </summary>
		private bool FDisposed;

		public TElDisposalHelper() {
			FDisposed = false;
		}

		/// <summary>
		/// Picks the teardown by the flag: true calls Destroy, and false calls DestroyUnmanaged,
		/// but only when the target also implements IElDisposalTargetEx. For a false call on a
		/// target without that interface nothing is called, yet the helper still counts as
		/// disposed, so a later true call will not run Destroy.
		/// </summary>
		public void DisposeOfMe(IElDisposalTarget Target, bool Disposing) {
			// A null target leaves the flag false, so a later call with a real target still
			// performs the teardown.
			if (!FDisposed && (Target != null)) {
				// The try/finally sets the flag even when teardown throws. The exception still
				// reaches the caller, but this helper never retries the teardown.
				try {
					// Only one branch runs per call; because the flag is set afterwards, a target
					// never gets both Destroy and DestroyUnmanaged through the same helper.
					if (Disposing)
						Target.Destroy();
					else
					if (!Disposing && Target is IElDisposalTargetEx)
						((IElDisposalTargetEx)Target).DestroyUnmanaged();
				} finally {
					// Placed in finally so that an exception thrown during teardown still marks
					// the helper as disposed before it propagates.
					FDisposed = true;
				}
			}
		}
	}
}
