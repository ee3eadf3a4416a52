/*
 * Base exception for the MIME stream classes, derived from SBBaseClasses.ESecureBlackboxError.
 * Each constructor forwards its arguments unchanged to the base constructor of the same shape. The
 * type adds a catchable category but no state, and ElMimeEncodingException in SBMIMEEnc builds on
 * it.
 */
using System;
namespace SBMIMEStream
{
	public class ElStreamException : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Message-only form, with no error code.
		/// </summary>
		public ElStreamException(string AMessage) : base(AMessage) {}
		
		public ElStreamException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		
		/// <summary>
		/// ASupplErrorCode is a second code carried next to AErrorCode.
		/// </summary>
		public ElStreamException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		/// <summary>
		/// Wraps the causing exception so handlers can reach it through InnerException.
		/// </summary>
		public ElStreamException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		
		public ElStreamException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		
		/// <summary>
		/// The format overloads take one to four string or int values after the format. The
		/// argument types pick the overload at compile time, and the values reach the base as
		/// given.
		/// </summary>
		public ElStreamException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		
		public ElStreamException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		
		/// <summary>
		/// Format overloads that also carry the supplementary code.
		/// </summary>
		public ElStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public ElStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		
		public ElStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		
		public ElStreamException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
}
