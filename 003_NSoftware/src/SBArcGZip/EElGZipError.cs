/*
 * Defines the exception types the GZip code raises: a base class and two subclasses, one for fatal
 * errors and one for cancelled operations. None of the three adds fields or logic, and each
 * constructor only forwards its arguments. Both subclasses declare the same 19 signatures as the
 * base class, so a catch on EElGZipError also takes fatal and cancelled errors, while a narrower
 * catch can tell them apart by type alone.
 */
using System;

using SBBaseClasses;

namespace SBArcGZip
{
	/// <summary>
	/// Represents the GZip error.
	/// </summary>
	internal class EElGZipError : EZalreNoError
	{
		/// <summary>
		/// Every constructor passes its arguments unchanged to EZalreNoError, so message
		/// formatting and error codes follow the base class rules.
		/// </summary>
		public EElGZipError(string AMessage) : base(AMessage) {}
		/// <summary>
		/// The leading int is always the error code; where a second int comes before the string, as
		/// in the next overload, that int is the supplementary code.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// The position of the string decides what an int means: new EElGZipError(5, 7, msg) takes
		/// 7 as the supplementary code, whereas new EElGZipError(5, fmt, 7) reaches the single-int
		/// format overload and takes 7 as a format argument.
		/// </summary>
		public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Wraps a lower-level exception; no overload takes an inner exception together with a
		/// supplementary code or format arguments.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// A bool third argument selects this overload rather than the string or int format ones,
		/// and the flag reaches the base class unchanged.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		/// <summary>
		/// From here on, the string after the error code is a format and Param1 to Param4 are its
		/// arguments. Overloads exist only for the type mixes listed, so any other mix, such as a
		/// long or three strings, has to be converted to fit one of them.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElGZipError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		
		/// <summary>
		/// Two-argument formats accept every order of string and int.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		/// <summary>
		/// Three arguments are offered only as string-int-int or int-int-int.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		/// <summary>
		/// Four arguments are offered only as all ints.
		/// </summary>
		public EElGZipError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		/// <summary>
		/// These overloads carry both a supplementary code and format arguments, for one or two
		/// arguments only; at this level there is no string-then-int pair.
		/// </summary>
		public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// Fatal error.
	/// </summary>
	internal class EElGZipFatalError : EElGZipError
	{
		/// <summary>
		/// Each constructor forwards to the EElGZipError overload with the same parameters. The
		/// class adds nothing but its type, which lets a catch clause separate fatal failures from
		/// other GZip errors.
		/// </summary>
		public EElGZipFatalError(string AMessage) : base(AMessage) {}
		public EElGZipFatalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		public EElGZipFatalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElGZipFatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGZipFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElGZipFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		/// <summary>
		/// The supplementary-code overloads repeat the base set exactly, so moving a throw between
		/// the base type and this one needs no change to its arguments.
		/// </summary>
		public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
	/// <summary>
	/// Operation cancelled exception.
	/// </summary>
	internal class EElGZipOperationCancelledError : EElGZipError
	{
		/// <summary>
		/// Like the fatal class, this one only forwards and adds a distinct type. C# requires a
		/// catch for this type to come before a catch for EElGZipError, which would otherwise also
		/// match cancellations.
		/// </summary>
		public EElGZipOperationCancelledError(string AMessage) : base(AMessage) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		public EElGZipOperationCancelledError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public EElGZipOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElGZipOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
