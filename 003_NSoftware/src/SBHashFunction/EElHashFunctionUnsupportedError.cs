/*
 * Defines a narrower hash-function error for unsupported cases, derived from EElHashFunctionError.
 * Its constructors pass their arguments unchanged to the parent, which in turn forwards them to
 * the library's base error. It adds no fields, so its only difference from the parent is the type
 * itself. Callers can catch unsupported cases separately, or let them fall into a handler for the
 * parent.
 */
using System;

namespace SBHashFunction
{
	/// <summary>
	/// Because this class derives from EElHashFunctionError, a catch clause for this type must come
	/// before any catch clause for the parent.
	/// </summary>
	public class EElHashFunctionUnsupportedError : EElHashFunctionError
	{
		#region Implementation of constructors

		/// <summary>
		/// The constructor list matches the parent's one for one, so any overload used there can be
		/// used here with the same arguments.
		/// </summary>
		public EElHashFunctionUnsupportedError(string AMessage) 
			: base(AMessage) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage) 
			: base(AErrorCode, AMessage) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			: base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// The inner-exception overload lets a lower-level failure be wrapped while still being
		/// raised as this type.
		/// </summary>
		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{

		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		/// <summary>
		/// The format overloads take one to four int or string values. Overload resolution picks
		/// the constructor by the argument types, so an int value reaches the base as an int and a
		/// string as a string.
		/// </summary>
		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		

		#endregion
	}
}
