/*
 * Defines the exception type that the universal key storage raises. Every constructor passes its
 * arguments unchanged to the ESecureBlackboxError constructor with the matching signature, so
 * message formatting, code insertion and inner-exception chaining all happen in the base class.
 * The overloads differ only in what they carry: a plain message, a primary error code, an added
 * supplementary code, an inner exception, a flag for putting the code into the text, or a format
 * string with one to four int or string parameters.
 */
using System;
using SBBaseClasses;

namespace SBUniversalKeyStorage 
{
	/// <summary>
	/// Callers can catch this type to tell storage failures, such as a closed storage or an
	/// unsupported key type, apart from other errors of the same base type.
	/// </summary>
	public class EElUniversalKeyStorageError : ESecureBlackboxError
	{
		public EElUniversalKeyStorageError(string AMessage) : base(
			AMessage)
		{
		}

		/// <summary>
		/// TElUniversalKeyStorage uses this form with the codes 151554 and 151556.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, string AMessage) : base(
			AErrorCode, 
			AMessage)
		{
		}

		/// <summary>
		/// ASupplErrorCode travels beside the primary code and is stored by the base class.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(
			AErrorCode, 
			ASupplErrorCode, 
			AMessage)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(
			AErrorCode, 
			AMessage, 
			InnerException)
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is passed on so the base class decides whether the numeric
		/// code appears in the message text.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(
			AErrorCode, 
			AMessage, 
			AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// The format string and its parameters are combined by the base class.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2, 
			Param3)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2, 
			Param3)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(
			AErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2, 
			Param3, 
			Param4)
		{
		}

		/// <summary>
		/// These overloads combine the supplementary code with a formatted message.
		/// </summary>
		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(
			AErrorCode, 
			ASupplErrorCode, 
			AMessageFormat, 
			Param1)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(
			AErrorCode, 
			ASupplErrorCode, 
			AMessageFormat, 
			Param1)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(
			AErrorCode, 
			ASupplErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(
			AErrorCode, 
			ASupplErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}

		public EElUniversalKeyStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(
			AErrorCode, 
			ASupplErrorCode, 
			AMessageFormat, 
			Param1, 
			Param2)
		{
		}
	}
}
