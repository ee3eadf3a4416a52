/*
 * Provides an invalid-key exception type whose constructors each forward their parameters, in the
 * same order, to EElPGPKeyException; it keeps no state of its own. Catch blocks written for
 * EElPGPKeyException or EElPGPException also receive it. A handler that needs to tell it apart
 * must list this type before those bases.
 */
using System;

using SecureBlackbox.Base;

namespace SBPGPExceptions
{
	/// <summary>
	/// The exception raised in case of invalid key.
	/// </summary>
	public class EElPGPInvalidKeyException : EElPGPKeyException 
	{

		/// <summary>
		/// In this message-only form, no error code is handed to the base.
		/// </summary>
		public EElPGPInvalidKeyException(string AMessage) : base (AMessage) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessage) : base (AErrorCode, AMessage) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) 
		{
		}

		/// <summary>
		/// AInsertErrorCodeToMessage is passed straight through; whatever it does to the final
		/// message text is decided by the base.
		/// </summary>
		public EElPGPInvalidKeyException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		}

		/// <summary>
		/// A call with a string third argument lands here, and one with an int lands on the next
		/// overload. For example, (4, fmt, "abc") binds here and (4, fmt, 12) binds the next one.
		/// </summary>
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		}

		/// <summary>
		/// This is the longest format form: four int values follow the format, all forwarded in
		/// order.
		/// </summary>
		public EElPGPInvalidKeyException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		}

		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		/// <summary>
		/// Both Param values are strings here. A call such as (1, 2, fmt, "a", "b") binds this form
		/// rather than one without ASupplErrorCode, because its second argument is an int.
		/// </summary>
		public EElPGPInvalidKeyException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
