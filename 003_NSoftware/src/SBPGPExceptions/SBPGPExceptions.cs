/*
 * Seven exception types mark failures in separate PGP stream stages. None of them adds a field or
 * any logic, and each of their nineteen constructors hands its arguments unchanged to the base
 * constructor with the same parameter list. The decryption, encryption, dearmoring, compression,
 * decompression and signing types derive directly from EElPGPStreamException. The
 * integrity-violation type narrows the decryption one and the invalid-CRC type narrows the
 * dearmoring one, so a handler for a parent also receives its child. The count, types and order of
 * the arguments fix at compile time which constructor runs, and whatever is done with codes,
 * formats and inner exceptions happens above these types.
 */
using System;

namespace SBPGPExceptions
{
	/// <summary>
	/// Parent of EElPGPIntegrityViolationException, so a catch clause for this type also takes
	/// integrity failures. A catch for the derived type has to come first, because C# rejects a
	/// clause whose type an earlier clause already covers.
	/// </summary>
	public class EElPGPDecryptionStreamException : EElPGPStreamException
	{
		/// <summary>
		/// This is the only one-argument overload and the only one without an error code, so new
		/// EElPGPDecryptionStreamException(null) binds here instead of failing as ambiguous.
		/// </summary>
		public EElPGPDecryptionStreamException(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		/// The sole two-argument overload: every call with a code and one text lands here, and the
		/// text reaches the base as AMessage with no parameters attached.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Both codes come first. For example, (5, 7, "x") binds here with 7 as ASupplErrorCode,
		/// while (5, "x", 7) binds the (int, string, int) overload below with 7 as Param1. The
		/// position of the string decides what the 7 means.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// The only overload that passes an inner exception on. A bare null third argument does not
		/// compile: null converts equally well to string and to Exception, so this overload ties
		/// with the (int, string, string) one. Write (Exception)null instead.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// A bool third argument selects this overload over the int and string Param1 ones, and the
		/// flag reaches the base unchanged.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Any int-convertible argument also lands here: a char 'A' widens to 65, and byte or short
		/// values widen too. A long or an enum value has no implicit conversion to int and fails to
		/// compile without a cast, and the same holds for AErrorCode.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Three parameters exist only as (string, int, int) and (int, int, int), and four only as
		/// all ints. A call such as (code, fmt, 1, "a", 2) therefore matches no constructor and
		/// does not compile.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// After ASupplErrorCode the format parameters come as (string), (int), (int, int), (int,
		/// string) or (string, string). A (string, int) pair in that position matches nothing and
		/// is rejected at compile time.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// Two leading ints followed by a string mark the supplemental form. For example, (5, 7,
		/// "f", 1, 2) binds here as codes 5 and 7 with params 1 and 2, whereas (5, "f", 7, 1, 2)
		/// binds the (int, string, int, int, int) overload with params 7, 1 and 2.
		/// </summary>
		public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Derives from the decryption type, so handlers for EElPGPDecryptionStreamException and for
	/// EElPGPStreamException both match it. Each constructor reaches EElPGPStreamException through
	/// the decryption type's constructor of the same shape, which is two hops instead of one.
	/// </summary>
	public class EElPGPIntegrityViolationException : EElPGPDecryptionStreamException
	{
		public EElPGPIntegrityViolationException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// This is the only overload that chains a cause; the other eighteen pass no inner
		/// exception to the base. A caller rethrowing from a catch block must pick this one to hand
		/// the caught exception on.
		/// </summary>
		public EElPGPIntegrityViolationException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// (int, string, string) and (int, int, string) differ only in the second slot. For
		/// example, (3, "f", "p") lands here with "p" as Param1, while (3, 4, "m") lands on the
		/// supplemental-code overload above with "m" as the message.
		/// </summary>
		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// The only four-parameter form. All four values must be int-convertible, and a string
		/// among them leaves no overload to bind.
		/// </summary>
		public EElPGPIntegrityViolationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Last of the nineteen. Like every constructor here it runs nothing beyond the base call,
		/// so changing how the message is built means changing the ancestor, not this class.
		/// </summary>
		public EElPGPIntegrityViolationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Sibling of the decryption type under EElPGPStreamException, with no subclass in this file. A
	/// handler for EElPGPDecryptionStreamException never receives it; only a catch for this type or
	/// one of its ancestors does.
	/// </summary>
	public class EElPGPEncryptionStreamException : EElPGPStreamException
	{
		public EElPGPEncryptionStreamException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		/// A bool variable selects this overload just as a literal does, as long as its static type
		/// is bool. A bool? value has no implicit conversion to bool and fails to compile.
		/// </summary>
		public EElPGPEncryptionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// (code, fmt, "a", 2) binds here, and reversing to (code, fmt, 2, "a") binds the next
		/// overload. Param1 and Param2 swap types, and the base receives them in the order written.
		/// </summary>
		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPEncryptionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Parent of EElPGPInvalidCRCException, so a handler for this type also receives CRC failures.
	/// A clause aimed at CRC failures alone must be listed before it.
	/// </summary>
	public class EElPGPDearmoringStreamException : EElPGPStreamException
	{
		public EElPGPDearmoringStreamException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		/// For example, the literal 0 picks this int Param1 overload, while the same value written
		/// as "0" picks the string overload above. The base therefore receives a different
		/// parameter type for what reads as the same value.
		/// </summary>
		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDearmoringStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Two levels below EElPGPStreamException. Each constructor goes through the dearmoring type's
	/// matching constructor and then that type's base call, so catches for either ancestor receive
	/// it.
	/// </summary>
	public class EElPGPInvalidCRCException : EElPGPDearmoringStreamException
	{
		public EElPGPInvalidCRCException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// At this depth the cause passes through both ancestors' inner-exception constructors
		/// unchanged before it reaches EElPGPStreamException.
		/// </summary>
		public EElPGPInvalidCRCException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPInvalidCRCException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Compression and decompression failures are separate siblings, and neither derives from the
	/// other. Catching one does not catch the other; only EElPGPStreamException or a type above it
	/// covers both.
	/// </summary>
	public class EElPGPCompressionStreamException : EElPGPStreamException
	{
		public EElPGPCompressionStreamException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		/// Takes three numbers after the format. A fourth int moves the call to the next overload,
		/// and a fifth finds no match.
		/// </summary>
		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPCompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Apart from its name this type has the same shape as the compression type: the same nineteen
	/// parameter lists, the same direct base, and no added members.
	/// </summary>
	public class EElPGPDecompressionStreamException : EElPGPStreamException
	{
		public EElPGPDecompressionStreamException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// For example, (9, "f", "x") selects this (int, string, string) overload. Writing (9, "f",
		/// 'x') instead widens the char to 120 and selects the int Param1 overload.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}


	/// <summary>
	/// Direct child of EElPGPStreamException with no subclass in this file, so it shares nothing
	/// with the decryption or dearmoring branches beyond that base.
	/// </summary>
	public class EElPGPSigningStreamException : EElPGPStreamException
	{
		public EElPGPSigningStreamException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// Swapping the supplemental code with the format silently lands here. For example, (4,
		/// "f", 2, "p") is read as code 4 with Param1 2 and Param2 "p", not as a supplemental code
		/// of 2.
		/// </summary>
		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// For example, (4, 2, "f", "p") binds here as codes 4 and 2 with Param1 "p". Replacing "p"
		/// with an int moves the call to the next overload.
		/// </summary>
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		/// The (string, string) supplemental form. For example, (4, 2, "f", "a", "b") passes codes
		/// 4 and 2 with Param1 "a" and Param2 "b" to the base.
		/// </summary>
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
