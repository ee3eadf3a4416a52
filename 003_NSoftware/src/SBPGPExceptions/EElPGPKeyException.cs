/*
 * Sets up EElPGPKeyException as an intermediate base under EElPGPException.
 * EElPGPDecryptionFailedException and EElPGPInvalidKeyException derive from it and chain each
 * constructor to the one here with the same signature. The class has no members besides
 * constructors, each of which relays its arguments unchanged. Changing an overload's parameter
 * list here requires the same change in those subclasses.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{

	/// <summary>
	/// Base class for errors occurred while decrypting or processing keyring.
	/// </summary>
	public class EElPGPKeyException : EElPGPException 
	{

		/// <summary>
		/// This message-only form passes no error code.
		/// </summary>
		public EElPGPKeyException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// InnerException is handed up so the underlying failure stays attached.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		/// <summary>
		/// This is the int variant of the single-Param format form. A call such as (7, fmt, 42)
		/// binds here, while (7, fmt, "42") binds the string form above.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		/// <summary>
		/// This is the first of the ASupplErrorCode format overloads that subclasses chain to.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Both string values follow the format and are forwarded unchanged with both codes.
		/// </summary>
		public EElPGPKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
