/*
 * Represents errors about a signature's subpackets as a group and is a sibling of the
 * single-subpacket exception under EElPGPInvalidSignatureException. The type only re-exposes the
 * base constructor set: each overload calls EElPGPInvalidSignatureException with the same
 * arguments, which in turn relays them to EElPGPException. Error codes, message formatting and
 * inner exceptions are therefore all handled above this class. Catching
 * EElPGPInvalidSignatureException covers this type as well.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{

	/// <summary>
	/// The exception indicating problems with signature subpackets on the whole.
	/// </summary>
	public class EElPGPInvalidSignatureSubpacketsException : EElPGPInvalidSignatureException 
	{

		/// <summary>
		/// Takes a message alone; no error code is passed.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketsException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// A call such as (3, 4, "text") binds here, with 4 taken as ASupplErrorCode.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		/// <summary>
		/// The trailing bool distinguishes this from the string-Param format overload below; it is
		/// forwarded as is.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		/// <summary>
		/// This five-argument form takes a string first value and then two ints, as in (2, fmt,
		/// "k", 1, 0).
		/// </summary>
		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		/// <summary>
		/// Both values after the format are ints. A call such as (1, 2, fmt, 8, 9) lands here, with
		/// 1 and 2 as the two error codes.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidSignatureSubpacketsException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
