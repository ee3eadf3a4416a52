/*
 * Declares the exception type the multipart reader classes throw when content cannot be parsed,
 * such as a missing boundary or a header block with no terminating blank line. It adds no state or
 * behaviour of its own. Every constructor passes its arguments unchanged to the matching
 * EElHTTPSError constructor. Callers can supply a plain message, an error code, a supplementary
 * code, an inner exception, or a format string with up to four int or string parameters.
 */
using System;

namespace SBHTTPSCommon
{
	#pragma warning disable 1591
	/// <summary>
	/// As a subclass of EElHTTPSError, it is caught by any handler for that base type, while a
	/// handler can still tell content-parsing failures apart by type.
	/// </summary>
	public class EElHTTPSContentError : EElHTTPSError
	{
	/// <summary>
	/// The reader classes use this message-only form, with the text "Error parsing multipart
	/// content.".
	/// </summary>
	public EElHTTPSContentError(string AMessage) : base(AMessage)
	{

	}

	 public EElHTTPSContentError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	 {
	}

	/// <summary>
	/// ASupplErrorCode is passed to the base together with AErrorCode; this class never reads
	/// either code itself.
	/// </summary>
	public EElHTTPSContentError(int AErrorCode, int ASupplErrorCode, string AMessage) :  base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessage, Exception InnerException)
	  :  base(AErrorCode, AMessage, InnerException)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
	  :  base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <summary>
	/// The format overloads differ only in the number and types of their parameters; how the
	/// message is formatted is left entirely to the base constructor.
	/// </summary>
	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, string Param1)
	  :  base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, int Param1)
	  :  base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}

	public EElHTTPSContentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
	  :  base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	public EElHTTPSContentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
	  :  base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElHTTPSContentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
	  :  base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElHTTPSContentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
	  :  base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElHTTPSContentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
	  :  base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElHTTPSContentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
	  :  base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	}
	#pragma warning restore 1591
}
