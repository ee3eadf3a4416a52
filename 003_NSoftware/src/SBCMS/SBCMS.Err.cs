/*
 * Defines the exception type raised for CMS errors in this namespace. Every constructor passes its
 * arguments unchanged to the base constructor with the same parameter list, so message building,
 * error codes and inner exceptions all work as in ESecureBlackboxError. The class adds no fields
 * or behaviour of its own, so code that catches ESecureBlackboxError also catches this type.
 */
using System;
using SBBaseClasses;

namespace SBCMS
{
    /// <summary>
    /// Separate type so callers can catch CMS failures apart from other ESecureBlackboxError cases
    /// while keeping the base error codes.
    /// </summary>
    public class EElCMSError : ESecureBlackboxError
    {
	public EElCMSError(string AMessage)
	: base(AMessage)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessage)
	: base(AErrorCode, AMessage)
	{
	}
	
	/// <summary>
	/// ASupplErrorCode is a second code carried beside AErrorCode; this overload takes a fixed
	/// message rather than a format.
	/// </summary>
	public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessage)
	: base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessage, Exception InnerException)
	: base(AErrorCode, AMessage, InnerException)
	{
	}
	
	/// <summary>
	/// AInsertErrorCodeToMessage is forwarded as given; whether the code appears in the text is
	/// decided by the base class.
	/// </summary>
	public EElCMSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
	: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <summary>
	/// The overloads from here on take a format string plus one to four int or string values and
	/// hand them all to the base, which builds the final text.
	/// </summary>
	public EElCMSError(int AErrorCode, string AMessageFormat, string Param1)
	    : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCMSError(int AErrorCode, string AMessageFormat, int Param1)
	    : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
	    : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
	    : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
	    : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
	    : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
	    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
	    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
	    : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <summary>
	/// These last overloads combine the supplementary code with a format string and one or two
	/// values.
	/// </summary>
	public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}

	public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}	
	
	public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}

	public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
	: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
    }
}
