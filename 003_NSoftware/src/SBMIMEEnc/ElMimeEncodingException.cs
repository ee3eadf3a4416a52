/*
 * Exception type for failures in the MIME encoding streams. It derives from
 * SBMIMEStream.ElStreamException, so a handler that catches ElStreamException also catches this
 * one. Each constructor passes its arguments unchanged to the base constructor of the same shape,
 * and the class adds no state or behavior of its own.
 */
using System;
namespace SBMIMEEnc
{
	public class ElMimeEncodingException : SBMIMEStream.ElStreamException
	{
		/// <summary>
		/// Message-only form; no error code is passed on.
		/// </summary>
		public ElMimeEncodingException(string AMessage) : base(AMessage) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		
		/// <summary>
		/// ASupplErrorCode is a second code carried next to AErrorCode, and both go to the base
		/// unchanged.
		/// </summary>
		public ElMimeEncodingException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		/// <summary>
		/// Keeps the causing exception, so a handler can still reach the first failure through
		/// InnerException.
		/// </summary>
		public ElMimeEncodingException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		
		/// <summary>
		/// The AInsertErrorCodeToMessage flag is handed to the base exactly as given.
		/// </summary>
		public ElMimeEncodingException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		/// <summary>
		/// The following overloads take a message format plus one to four string or int values. The
		/// argument types pick the overload at compile time, and the format and values reach the
		/// base as given.
		/// </summary>
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public ElMimeEncodingException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		/// <summary>
		/// These overloads join the supplementary code with a formatted message.
		/// </summary>
		public ElMimeEncodingException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public ElMimeEncodingException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public ElMimeEncodingException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElMimeEncodingException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElMimeEncodingException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
