/*
 * Exception type for the SSH base client layer that adds no fields or logic of its own. Every
 * constructor forwards its arguments unchanged to the matching EElSocketClientError constructor.
 * As a result, handlers that catch the socket-client error type also catch this one, and code that
 * wants only SSH-level failures can catch this narrower type.
 */
using System;
using SBBaseClasses;
using SBUtils;
using SBSocketClient;
using SBSSHBaseClient;
using SBSocket;

namespace SBSSHBaseClient
{
	/// <summary>
	/// Derives from EElSocketClientError, so any catch block for that base type also receives these
	/// errors; all storage of codes, message and inner exception lives in the base.
	/// </summary>
	public class EElSSHBaseClientError : SBSocketClient.EElSocketClientError
	{
		
		/// <summary>
		/// Message-only form; whether a code is set is left to the base constructor.
		/// </summary>
		public EElSSHBaseClientError(string AMessage) : 
			base(AMessage)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessage) : 
			base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		/// ASupplErrorCode travels alongside AErrorCode as a second, supplementary code; both are
		/// handed to the base as they are.
		/// </summary>
		public EElSSHBaseClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
			base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Passes the causing exception to the base as InnerException together with the code and
		/// message.
		/// </summary>
		public EElSSHBaseClientError(int AErrorCode, string AMessage, Exception InnerException) : 
			base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// AInsertErrorCodeToMessage is passed through, and the base decides what it does to the
		/// message text.
		/// </summary>
		public EElSSHBaseClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
			base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The overloads from here on take a message format plus one to four typed int or string
		/// parameters. Each one picks the base overload with the same parameter types, so argument
		/// order must match that base signature.
		/// </summary>
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
			base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// Same pattern as the format overloads above, with ASupplErrorCode placed before the
		/// format.
		/// </summary>
		public EElSSHBaseClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHBaseClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHBaseClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSSHBaseClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
			base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
