using System;
using SBSocketClient;

namespace SBSimpleSftp
{

	/// <summary>
	///  
	/// <p>This exception is raised when a packet transmission timeout occurs.</p> 
	///  
	/// </summary>
	public class EElSFTPTimeout : EElSocketClientError
	{
		/// <param name='AMessage'/>
		public EElSFTPTimeout(string AMessage) : base(AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		public EElSFTPTimeout(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessage'/>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		/// <param name='InnerException'/>
		public EElSFTPTimeout(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		/// <param name='AInsertErrorCodeToMessage'/>
		public EElSFTPTimeout(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		/// <param name='Param4'/>
		public EElSFTPTimeout(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSFTPTimeout(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	///  
	/// <p>This exception is raised when a generic error occurs.</p> 
	///  
	/// </summary>
	public class EElSimpleSFTPClientError : EElSocketClientError
	{
		/// <param name='AMessage'/>
		public EElSimpleSFTPClientError(string AMessage) : base(AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessage'/>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		/// <param name='InnerException'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		/// <param name='AInsertErrorCodeToMessage'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		/// <param name='Param4'/>
		public EElSimpleSFTPClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElSimpleSFTPClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	///  
	/// <p>This exception is raised when a signal received during multiple file operation.</p> 
	///  
	/// </summary>
	public class EElInternalMultipleFileOperationCancellationException : EElSocketClientError
	{
		/// <param name='AMessage'/>
		public EElInternalMultipleFileOperationCancellationException(string AMessage) : base(AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessage'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		/// <param name='InnerException'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessage'/>
		/// <param name='AInsertErrorCodeToMessage'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		/// <param name='Param3'/>
		/// <param name='Param4'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		/// <param name='AErrorCode'/>
		/// <param name='ASupplErrorCode'/>
		/// <param name='AMessageFormat'/>
		/// <param name='Param1'/>
		/// <param name='Param2'/>
		public EElInternalMultipleFileOperationCancellationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
