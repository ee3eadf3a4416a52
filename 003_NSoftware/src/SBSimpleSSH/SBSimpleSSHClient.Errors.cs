/*
 * Defines the error type for the simple SSH client, derived from the base SSH client error. Each
 * constructor passes its arguments unchanged to the base constructor with the same parameter list,
 * so the message and error codes are built entirely by the base class.
 */
using System;
using SecureBlackbox.Base;

namespace SBSimpleSSH
{
    /// <summary>
    /// Specific exception class related to a simple SSH client error.
    /// </summary>
	#pragma warning disable 1591
	public class EElSimpleSSHClientError : SBSSHBaseClient.EElSSHBaseClientError
	{
		/// <summary>
		/// Message only, with no error code supplied.
		/// </summary>
		public EElSimpleSSHClientError(String AMessage): base(AMessage) {}

		/// <summary>
		/// The primary error code comes first in every overload that takes one.
		/// </summary>
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessage): base(AErrorCode, AMessage) {}

		/// <summary>
		/// ASupplErrorCode is a second, supplementary code carried alongside AErrorCode.
		/// </summary>
		public EElSimpleSSHClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessage): base(AErrorCode, ASupplErrorCode, AMessage) {}

		/// <summary>
		/// Keeps the exception that caused this one as the inner exception.
		/// </summary>
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessage, Exception InnerException): base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// The flag is forwarded as is; whether the code is written into the text depends on the
		/// base class.
		/// </summary>
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage): base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		/// <summary>
		/// From here on, the string is a message format followed by one to four String or Int32
		/// values; the overloads differ only in which types sit in which position, and the matching
		/// base overload receives them in the same order.
		/// </summary>
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, AMessageFormat, Param1) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1)
			: base(AErrorCode, AMessageFormat, Param1) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, String Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		/// <summary>
		/// Same format-and-values pattern, with the supplementary code placed between the error
		/// code and the format.
		/// </summary>
		public EElSimpleSSHClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public EElSimpleSSHClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, Int32 Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, Int32 Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElSimpleSSHClientError(Int32 AErrorCode, Int32 ASupplErrorCode, String AMessageFormat, String Param1, String Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
	#pragma warning restore 1591
}
