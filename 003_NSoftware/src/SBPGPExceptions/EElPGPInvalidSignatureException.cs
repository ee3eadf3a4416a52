/*
 * Declares the signature-error exception directly under EElPGPException. It also serves as the
 * base for the two subpacket exception types, whose constructors call these with identical
 * argument lists. It holds no state, and every constructor relays its arguments to the matching
 * EElPGPException constructor. Removing or reshaping an overload here therefore breaks the
 * subclasses that chain to it.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{
	/// <summary>
	/// The class for PGP errors concerning signatures.
	/// </summary>
	public class EElPGPInvalidSignatureException : EElPGPException 
	{

		/// <summary>
		/// Passes only the message; no error code is given.
		/// </summary>
		public EElPGPInvalidSignatureException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// ASupplErrorCode is a second int alongside AErrorCode; both go to the base unchanged.
		/// </summary>
		public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		/// <summary>
		/// The bool argument selects this overload over the string-format ones; its effect on the
		/// message is handled by the base.
		/// </summary>
		public EElPGPInvalidSignatureException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		/// <summary>
		/// A call such as (6, fmt, 1, 2) binds here. Swapping either value for a string moves the
		/// call to one of the two mixed forms above or to the string pair below.
		/// </summary>
		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidSignatureException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		/// <summary>
		/// From here on, each form takes ASupplErrorCode before the format; a call such as (1, 2,
		/// fmt, "s") binds this one.
		/// </summary>
		public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidSignatureException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
