/*
 * Defines a set of tar error exceptions built on ESecureBlackboxError, plus an empty public Unit
 * class that derives from __Global. EElTarError derives directly from ESecureBlackboxError, and
 * EElTarFatalError and EElTarOperationCancelledError both derive from EElTarError, so one catch of
 * EElTarError receives all three. Every constructor only passes its arguments unchanged to the
 * matching base constructor and adds no fields or logic, so all message and error-code handling
 * happens in the base classes. C# does not inherit constructors, so each subclass repeats the
 * whole overload list to offer those signatures under its own name.
 */
using System;
using SBBaseClasses;

namespace SBTarUtils
{
	/// <summary>
	/// Subtype of EElTarError. In a try block that catches both, the catch for this class must come
	/// before the catch for EElTarError, because C# rejects a catch clause that follows one for its
	/// own base type.
	/// </summary>
	internal class EElTarFatalError : EElTarError
	{
		/// <summary>
		/// This is the only overload without an error code; every other one takes the code as its
		/// first argument.
		/// </summary>
		public EElTarFatalError(string AMessage) : base(AMessage) {}
		public EElTarFatalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// A call such as (5, 7, "text") lands here with 7 as ASupplErrorCode, while (5, "text", 7)
		/// lands on the (int, string, int) overload with 7 as Param1. The order of the arguments
		/// therefore decides how the base class treats the second number.
		/// </summary>
		public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		/// <summary>
		/// Overloads are chosen purely by argument type. A call like (5, "text", null) matches both
		/// this Exception overload and the (int, string, string) one, and neither is more specific,
		/// so the compiler reports it as ambiguous. A null third argument therefore needs a cast.
		/// </summary>
		public EElTarFatalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// No other overload takes a bool, so a literal true or false as the third argument always
		/// resolves here rather than to a Param1 form.
		/// </summary>
		public EElTarFatalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElTarFatalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarFatalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

	}

	/// <summary>
	/// Common base of the tar errors. It extends ESecureBlackboxError without adding members, so
	/// code that catches ESecureBlackboxError also receives these errors. An overload added here
	/// must be copied into both subclasses, or they cannot be constructed with it.
	/// </summary>
	internal class EElTarError : ESecureBlackboxError
	{
		public EElTarError(string AMessage) : base(AMessage) {}
		public EElTarError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElTarError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElTarError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElTarError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElTarError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElTarError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElTarError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElTarError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		/// <summary>
		/// Overloads with a supplementary code take at most two parameters, while those without one
		/// go up to four ints. A combination not listed, such as a supplementary code with three
		/// parameters, will not compile.
		/// </summary>
		public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// Has the same forwarding list as its siblings. As a separate type, it lets callers handle a
	/// cancellation apart from other EElTarError instances, provided its catch clause comes first.
	/// </summary>
	internal class EElTarOperationCancelledError : EElTarError
	{
		public EElTarOperationCancelledError(string AMessage) : base(AMessage) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElTarOperationCancelledError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElTarOperationCancelledError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// Public class that declares nothing of its own; every member reachable through it comes from
	/// __Global.
	/// </summary>
	public class Unit : __Global
	{
	}
}
