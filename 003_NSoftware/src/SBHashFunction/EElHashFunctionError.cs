/*
 * Defines the exception type for hash-function errors as a subclass of the library's base error.
 * Each constructor passes its arguments unchanged to the base constructor with the same parameter
 * list. The class adds no fields or behaviour, so message building and code storage stay in the
 * base class. Callers can catch this type to tell hash failures apart from other errors.
 */
using System;

namespace SBHashFunction
{
	/// <summary>
	/// This class is also the parent of EElHashFunctionUnsupportedError, so a catch for this type
	/// receives that subtype as well.
	/// </summary>
	public class EElHashFunctionError : SBBaseClasses.ESecureBlackboxError
	{
		#region Implementation of constructors

		public EElHashFunctionError(string AMessage) 
			:base(AMessage) 
		{ 
		}

		public EElHashFunctionError(int AErrorCode, string AMessage) 
			:base(AErrorCode, AMessage) 
		{ 
		}

		/// <summary>
		/// ASupplErrorCode is passed to the base next to AErrorCode; neither value is changed here.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessage) 
			:base(AErrorCode, ASupplErrorCode, AMessage) 
		{ 
		}

		/// <summary>
		/// This is the only overload here that takes an inner exception, which it hands to the base
		/// along with the code and message.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, string AMessage, Exception InnerException)
			:base(AErrorCode, AMessage, InnerException)
		{

		}

		public EElHashFunctionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) 
			:base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		/// <summary>
		/// The overloads from here on take a format string plus one to four int or string values.
		/// Choose the one whose types match the values, since each forwards them exactly as given,
		/// without conversion.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1) 
			:base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1) 
			:base(AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) 
			:base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) 
			:base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) 
			:base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) 
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}

		/// <summary>
		/// These last overloads combine a supplementary code with a format string and one or two
		/// values.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) 
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		

		#endregion

	}
}
