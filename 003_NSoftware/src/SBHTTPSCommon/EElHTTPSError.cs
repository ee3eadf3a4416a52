/*
 * Defines EElHTTPSError, the HTTPS exception type that derives from
 * SBBaseClasses.ESecureBlackboxError and is the base of the client error classes. Each constructor
 * passes its arguments unchanged to the base constructor with the same parameter list, and this
 * class does no formatting or code handling of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SBCMSUtils;
using SBUtils;
using SBHTTPSConstants;

//--------------------------------------------------------------------------
namespace SBHTTPSCommon
{
	using TStringList = List<string>;
	using TStrings = List<string>;
	using TypeNames = System.Collections.Generic.Dictionary<System.Type, string>;
	/// <summary>
	/// Deriving from ESecureBlackboxError lets handlers catch HTTPS failures either by this type or
	/// by the wider base type.
	/// </summary>
	public class EElHTTPSError : SBBaseClasses.ESecureBlackboxError
	{
		//----------------------------------------------------------------------
		public EElHTTPSError(string AMessage) : base(AMessage) {}
		public EElHTTPSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
		/// <summary>
		/// AErrorCode is the main numeric code, and ASupplErrorCode is a second code passed along
		/// with it.
		/// </summary>
		public EElHTTPSError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage){}
		public EElHTTPSError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
		/// <summary>
		/// AInsertErrorCodeToMessage is only handed on; whether and how the code is put into the
		/// message text is up to the base constructor.
		/// </summary>
		public EElHTTPSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
		/// <summary>
		/// The format overloads pair a message format with one to four string or int parameters.
		/// Any filling in of the format is left to the base class.
		/// </summary>
		public EElHTTPSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
		public EElHTTPSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
		public EElHTTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElHTTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
		public EElHTTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElHTTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
		public EElHTTPSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	} // class EElHTTPSError
} // namespace SBHTTPSCommon
