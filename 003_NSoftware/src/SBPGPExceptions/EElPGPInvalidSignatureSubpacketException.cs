/*
 * Gives single-subpacket signature errors their own type beneath EElPGPInvalidSignatureException.
 * A handler can catch them alone, or together with every other signature error through that base.
 * Each constructor is a one-line relay of its arguments, unchanged and in order, to the
 * identically shaped constructor on EElPGPInvalidSignatureException, which forwards them again to
 * EElPGPException. No constructor body does any work.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{
	/// <summary>
	/// The exception indicating an invalid signature subpacket.
	/// </summary>
	public class EElPGPInvalidSignatureSubpacketException : EElPGPInvalidSignatureException 
	{

		/// <summary>
		/// In this message-only overload, no error code travels with the message.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// Keeps the causing exception by forwarding InnerException up the chain.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		/// <summary>
		/// Format overloads start here. The compiler picks one by the count and types of the values
		/// after AMessageFormat; for example, (5, fmt, "tag") uses this string form.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		/// <summary>
		/// Accepts four int values, the most any overload here takes; a call with a fifth value
		/// matches no constructor and does not compile.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// A call such as (1, 2, fmt, "a", "b") binds here, while (1, 2, fmt, 3, "b") binds the
		/// int-then-string form above.
		/// </summary>
		public EElPGPInvalidSignatureSubpacketException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
