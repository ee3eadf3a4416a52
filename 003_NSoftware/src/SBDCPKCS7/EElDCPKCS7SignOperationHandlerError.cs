/*
 * Defines the exception raised by the PKCS#7 signing handler. Each constructor passes its
 * arguments unchanged to the matching EElDCServerError constructor and adds no state or logic, so
 * the base class builds the message and handles the error codes. Because of that inheritance, a
 * catch for EElDCServerError also catches this type.
 */
using System;
using SBDCServer;

namespace SBDCPKCS7
{
	/// <summary>
	/// TElDCPKCS7SignOperationHandler.Sign throws this with code 131078 when no signing certificate
	/// is available, and with a message only when signing or getting a TSP client fails.
	/// </summary>
	public class EElDCPKCS7SignOperationHandlerError : EElDCServerError
	{
		
		public EElDCPKCS7SignOperationHandlerError(string AMessage) : base(AMessage)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
			
		}
		
		/// <summary>
		/// ASupplErrorCode is a second code passed along with AErrorCode, and its meaning is left
		/// to the base class.
		/// </summary>
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
			
		}
		
		/// <summary>
		/// AInsertErrorCodeToMessage is passed to the base class, which decides whether the code
		/// appears in the message text.
		/// </summary>
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The overloads from here take a format string and one to four typed parameters. Only the
		/// int/string combinations declared here exist, so any other mix needs a message formatted
		/// beforehand.
		/// </summary>
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
			
		}
		
		
		/// <summary>
		/// These are the same format-and-parameter overloads, with the supplementary code placed
		/// before the format.
		/// </summary>
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
			
		}
		
		/// <summary>
		/// Wrapping keeps the underlying failure reachable as the inner exception.
		/// </summary>
		public EElDCPKCS7SignOperationHandlerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
			
		}
	}
}
