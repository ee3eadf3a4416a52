/*
 * Defines the keyring error type directly under EElPGPException, outside the EElPGPKeyException
 * branch. A catch on EElPGPKeyException does not see it, while a catch on EElPGPException does.
 * Every constructor has an empty body and passes its arguments as received to the EElPGPException
 * constructor of the same shape, so the type carries no data beyond what that base keeps.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{
	/// <summary>
	/// The class of errors raised during handling the keyring itself.
	/// </summary>
	public class EElPGPKeyringException : EElPGPException 
	{

		/// <summary>
		/// Accepts just a message; no error code goes to the base.
		/// </summary>
		public EElPGPKeyringException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		/// <summary>
		/// Carries a caught exception upward as InnerException alongside the code and message.
		/// </summary>
		public EElPGPKeyringException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		/// <summary>
		/// Takes an int and then a string after the format, as in (4, fmt, 2, "ring"); reversing
		/// the types selects the overload just above.
		/// </summary>
		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		/// <summary>
		/// Takes four int values, all forwarded in order.
		/// </summary>
		public EElPGPKeyringException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}
		public EElPGPKeyringException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPKeyringException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPKeyringException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPKeyringException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Takes two string values along with both codes, as in (1, 2, fmt, "a", "b").
		/// </summary>
		public EElPGPKeyringException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
