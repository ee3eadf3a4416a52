/*
 * Defines a decryption-failure exception that adds no fields or logic of its own. Each constructor
 * hands its arguments unchanged to the matching EElPGPKeyException constructor, so message
 * building and error-code storage happen there. Because it derives from EElPGPKeyException, which
 * derives from EElPGPException, a catch on either of those bases also catches it.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{
	/// <summary>
	/// The exception class for decryption failures.
	/// </summary>
	public class EElPGPDecryptionFailedException : EElPGPKeyException 
	{

		/// <summary>
		/// Takes only message text and passes no error code to the base.
		/// </summary>
		public EElPGPDecryptionFailedException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// The compiler picks an overload by argument types and order. A call such as (5, 7,
		/// "text") binds here, with 7 as ASupplErrorCode, because no format overload takes (int,
		/// int, string).
		/// </summary>
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// Forwards InnerException to the base together with the code and message, so a lower-level
		/// failure can be wrapped and kept.
		/// </summary>
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		/// <summary>
		/// From here to the end, the format overloads differ only in how many Param values follow
		/// and whether each is int or string. For example, (3, fmt, "id", 9) binds the
		/// string-then-int form below.
		/// </summary>
		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPDecryptionFailedException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		/// <summary>
		/// A call such as (1, 2, fmt, 3) binds this overload: the two leading ints become
		/// AErrorCode and ASupplErrorCode, and 3 becomes Param1.
		/// </summary>
		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPDecryptionFailedException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
