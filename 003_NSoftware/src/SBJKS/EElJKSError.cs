/*
 * Defines an exception type derived from the library's base error class. It adds no state or logic
 * of its own: each constructor passes its arguments unchanged to the base constructor with the
 * same parameter list. Building the message and handling the error codes therefore happen entirely
 * in the base class.
 */
using System;
using SBConstants;
using SBUtils;

namespace SBJKS
{
	/// <summary>
	/// Code that catches the base error type also catches this one, because the class extends it
	/// without overriding anything.
	/// </summary>
	public class EElJKSError : SBBaseClasses.ESecureBlackboxError
	{
		public EElJKSError(String AMessage) : 
			base(AMessage)
		{
		}
		
		/// <summary>
		/// Overloads that take an error code pass it straight through, and this class keeps no copy
		/// of the code or the message.
		/// </summary>
		public EElJKSError(int AErrorCode, String AMessage) :  
			base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// ASupplErrorCode is a second numeric code passed alongside AErrorCode, and the base class
		/// decides how the two are stored or shown.
		/// </summary>
		public EElJKSError(int AErrorCode, int ASupplErrorCode, String AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The format overloads differ only in how many parameters they take and whether each is an
		/// int or a string. That choice selects the matching base overload at compile time, so a
		/// new combination needs a base constructor with the same signature.
		/// </summary>
		public EElJKSError(int AErrorCode, String AMessageFormat, String Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElJKSError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElJKSError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJKSError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElJKSError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJKSError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElJKSError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
