/*
 * Defines a family of PGP error types that can carry a message, a numeric error code, a
 * supplementary code, format parameters or an inner exception. Every constructor here has an empty
 * body and passes its arguments unchanged, in the same order, to the matching constructor of its
 * base, so all storing and formatting happens in EElPGPException. EElPGPInvalidPGPPacketSequence
 * sits between that base and three narrower packet-sequence types for public keys, secret keys and
 * keyrings. The algorithm, not-implemented, argument and symmetric-cipher types derive from
 * EElPGPException directly. Each class repeats the same set of constructor shapes, so any of them
 * can be raised with the same argument lists.
 */
namespace SBPGPExceptions {
using System;

/// <summary>
/// Middle level of the packet-sequence branch: a handler for this type also receives the
/// public-key, secret-key and keyring variants, because they derive from it. When one try statement
/// catches both this type and a variant, the catch for the variant has to come first, because C#
/// rejects a catch clause that follows one for its own base type.
/// </summary>
public class EElPGPInvalidPGPPacketSequence : EElPGPException {
	/// <summary>
	/// Message-only form: no error code is passed, so any code the exception ends up with is
	/// whatever EElPGPException assigns when it is given just a string.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(string AMessage) : base(AMessage) {
	}

	/// <summary>
	/// The three packet-sequence subclasses chain to these constructors, so any statement added to
	/// one of them would also run whenever those subclasses are created.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	/// <summary>
	/// Two leading integers select the form with a supplementary code: new
	/// EElPGPInvalidPGPPacketSequence(5, 7, "text") binds 5 to AErrorCode and 7 to ASupplErrorCode,
	/// whereas (5, "text") carries only the main code.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	/// <summary>
	/// Keeps the causing exception as the inner exception by way of the base constructor. A literal
	/// null as the third argument does not compile against this set of overloads, because null
	/// converts equally well to Exception and to string and neither is more specific. A cast such
	/// as (Exception)null picks this overload.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	/// <summary>
	/// The flag's effect on the message is decided entirely by the base. An integer third argument
	/// never reaches this overload, because C# has no conversion from int to bool, so (1, "m", 0)
	/// binds to the int format form below instead.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	/// <summary>
	/// From here on the second string is a format with separate parameters, handed over
	/// unformatted, and combining them is left to the base. A string third argument resolves here,
	/// so (3, "f", "x") takes this overload rather than the Exception form or the bool form.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	/// <summary>
	/// Integer counterpart of the previous overload: (3, "f", 42) binds here, and the value reaches
	/// the base as an int rather than as text.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	/// <summary>
	/// The two-parameter forms differ only in the order of string and int, and overload resolution
	/// follows argument positions. (1, "f", "a", 2) lands here, while (1, "f", 2, "a") lands on the
	/// next overload.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	/// <summary>
	/// Parameters are only ever string or int, so arguments of other types, such as long or object,
	/// bind to no overload without an explicit conversion.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	/// <summary>
	/// Three-parameter forms accept a leading string or int followed by two ints. A string in the
	/// second or third parameter slot has no matching overload.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	/// <summary>
	/// Largest parameter list in the class: four integers after the format, with no supplementary
	/// code.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	/// <summary>
	/// Supplementary-code forms start with two ints and then the format. Whether the second
	/// argument is an int or a string decides the family, as in (1, 2, "f", "a") versus (1, "f",
	/// "a").
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	/// <summary>
	/// (1, 2, "f", 9) binds here, passing 2 as the supplementary code and 9 as the single format
	/// parameter.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	/// <summary>
	/// With a supplementary code, at most two parameters can follow the format, and only as
	/// int-int, int-string or string-string. There is no string-then-int pair in this family.
	/// </summary>
	public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

};

/// <summary>
/// Public-key variant of the packet-sequence error. It adds no fields or behaviour, so only its
/// type separates it from the parent, and handlers distinguish it with a type test or a more
/// specific catch clause.
/// </summary>
public class EElPGPInvalidPGPPublicKeyPacketSequence : EElPGPInvalidPGPPacketSequence {
	/// <summary>
	/// Each constructor here chains to the same-shaped constructor of
	/// EElPGPInvalidPGPPacketSequence, which in turn chains to EElPGPException, so construction
	/// passes through two empty bodies before reaching the base.
	/// </summary>
	public EElPGPInvalidPGPPublicKeyPacketSequence(string AMessage) : base(AMessage) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	/// <summary>
	/// The inner exception travels through EElPGPInvalidPGPPacketSequence unchanged to the base, so
	/// the causing error is reachable from a caught public-key sequence error just as from its
	/// parent.
	/// </summary>
	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	/// <summary>
	/// Overloads are resolved at compile time: (2, "f", "x", 5) binds here. Adding an overload with
	/// convertible parameter types to this class or its parent could make existing calls ambiguous.
	/// </summary>
	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPPublicKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};

/// <summary>
/// Secret-key variant with the same shape as the public-key one. A handler that catches
/// EElPGPInvalidPGPPublicKeyPacketSequence does not receive this type, because the two are siblings
/// under EElPGPInvalidPGPPacketSequence.
/// </summary>
public class EElPGPInvalidPGPSecretKeyPacketSequence : EElPGPInvalidPGPPacketSequence {
	public EElPGPInvalidPGPSecretKeyPacketSequence(string AMessage) : base(AMessage) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	/// <summary>
	/// The supplementary code goes second: (10, 3, "bad order") passes 10 as AErrorCode and 3 as
	/// ASupplErrorCode to the parent.
	/// </summary>
	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessage)
		: base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessage, Exception InnerException)
		: base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
		: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	/// <summary>
	/// Four-integer format form. A longer parameter list would need a new overload both here and in
	/// EElPGPInvalidPGPPacketSequence, because this class can only forward to shapes its parent
	/// declares.
	/// </summary>
	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPSecretKeyPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};

/// <summary>
/// Keyring variant, the third sibling under EElPGPInvalidPGPPacketSequence. Catching the parent
/// covers it along with the public-key and secret-key variants, but catching either of those covers
/// neither this type nor each other.
/// </summary>
public class EElPGPInvalidPGPKeyringPacketSequence : EElPGPInvalidPGPPacketSequence {
	public EElPGPInvalidPGPKeyringPacketSequence(string AMessage) : base(AMessage) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	/// <summary>
	/// Keeps a lower-level failure as the inner exception while handlers can still select on this
	/// keyring type.
	/// </summary>
	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	/// <summary>
	/// In the mixed three-parameter form the string must come first. (4, "f", "k", 1, 2) binds
	/// here, and (4, "f", 1, "k", 2) matches no overload.
	/// </summary>
	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidPGPKeyringPacketSequence(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};

/// <summary>
/// Derives directly from EElPGPException, outside the packet-sequence branch, so a catch for
/// EElPGPInvalidPGPPacketSequence does not receive it. Only a catch for EElPGPException, or for a
/// type it derives from, covers both.
/// </summary>
public class EElPGPUnsupportedAlgorithmException : EElPGPException {
	public EElPGPUnsupportedAlgorithmException(string AMessage) : base(AMessage) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessage)
		: base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessage, Exception InnerException)
		: base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
		: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	/// <summary>
	/// This class runs no checks on the format or its parameters, so null or empty values reach
	/// EElPGPException exactly as given.
	/// </summary>
	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPUnsupportedAlgorithmException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};

/// <summary>
/// Sibling of the algorithm, argument and cipher types under EElPGPException, so one handler for
/// that base receives all of them together with the packet-sequence branch.
/// </summary>
public class EElPGPNotImplementedException : EElPGPException {
	public EElPGPNotImplementedException(string AMessage) : base(AMessage) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	/// <summary>
	/// (1, 2, "m") binds here and passes "m" as literal message text, whereas (1, "m", 2) binds to
	/// the int format overload and passes "m" as a format.
	/// </summary>
	public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
		: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPNotImplementedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPNotImplementedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};

/// <summary>
/// Argument error within the EElPGPException hierarchy. Like the other direct subclasses here, it
/// has no members beyond its constructors.
/// </summary>
public class EElPGPInvalidArgException : EElPGPException {
	public EElPGPInvalidArgException(string AMessage) : base(AMessage) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	/// <summary>
	/// (1, "f", "x") and (1, "f", 7) choose between the string and int single-parameter overloads
	/// purely by the compile-time type of the third argument. A variable typed object matches
	/// neither.
	/// </summary>
	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPInvalidArgException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPInvalidArgException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};

/// <summary>
/// Symmetric-cipher error, the last direct EElPGPException subclass in this namespace. Its
/// constructors mirror the other classes exactly, so switching a throw site to another of these
/// types needs only the type name changed.
/// </summary>
public class EElPGPSymmetricCipherException : EElPGPException {
	public EElPGPSymmetricCipherException(string AMessage) : base(AMessage) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
	}

	/// <summary>
	/// This is the only shape that takes an Exception, and it has no supplementary-code or
	/// format-parameter variant, so a cause cannot be combined with either of those.
	/// </summary>
	public EElPGPSymmetricCipherException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
		: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1, int Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
		: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
	}

	/// <summary>
	/// Two integers after a supplementary code: (1, 2, "f", 3, 4) binds here. Unlike the plain
	/// forms, the supplementary family has no three- or four-parameter variant.
	/// </summary>
	public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}

	public EElPGPSymmetricCipherException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
		: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
	}
};
}
