/*
 * Supplies the passphrase-failure exception, which derives from EElPGPUserException rather than
 * from the key-related bases, so handlers for EElPGPUserException catch it. Every constructor is a
 * pass-through: it adds no fields and does nothing in its body beyond calling the base constructor
 * with the same arguments.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{
	/// <summary>
	/// The exception is raised if the passphrase defined by the user is incorrect.
	/// </summary>
	public class EElPGPInvalidPassphraseException : EElPGPUserException 
	{

		/// <summary>
		/// Only a message reaches the base here; no error code is passed.
		/// </summary>
		public EElPGPInvalidPassphraseException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// Three-argument forms are told apart by type. (int, int, string) binds here, (int,
		/// string, bool) binds two overloads down, and (int, string, string) and (int, string, int)
		/// bind further on.
		/// </summary>
		public EElPGPInvalidPassphraseException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// Wraps a caught exception: InnerException goes to the base along with the code and
		/// message.
		/// </summary>
		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		/// <summary>
		/// This is the mixed-type five-argument form. A call such as (2, fmt, "x", 1, 2) binds
		/// here, while (2, fmt, 1, 1, 2) binds the all-int overload that follows.
		/// </summary>
		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidPassphraseException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		public EElPGPInvalidPassphraseException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidPassphraseException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidPassphraseException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidPassphraseException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// This is the last ASupplErrorCode form and takes two string values; all five arguments
		/// reach the base unchanged and in the same order.
		/// </summary>
		public EElPGPInvalidPassphraseException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
