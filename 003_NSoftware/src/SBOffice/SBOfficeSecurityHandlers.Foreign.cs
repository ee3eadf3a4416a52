using System;
using SBBaseClasses;

// The SBOfficeCommon error classes that stood at the end of SBOffice/SBOfficeSecurityHandlers.cs (moved here unchanged).
namespace SBOfficeCommon
{
/// <summary>
/// Error raised for office security failures. Its constructors mirror those of EElOfficeError one
/// for one.
/// </summary>
public class EElOfficeSecurityError : EElOfficeError
{
	public EElOfficeSecurityError(string AMessage) : base(AMessage)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Base of the office error types. Every constructor passes its arguments unchanged to
/// ESecureBlackboxError, so formatting and error codes behave as in that base.
/// </summary>
public class EElOfficeError : ESecureBlackboxError
{
	public EElOfficeError(string AMessage) : base(AMessage)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElOfficeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElOfficeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

/// <summary>
/// Error raised for problems in the structure of a document, such as a missing part or an
/// out-of-range page index.
/// </summary>
public class EElOfficeDocumentError : EElOfficeError
{
	public EElOfficeDocumentError(string AMessage) : base(AMessage)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeDocumentError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

public class EElOfficeReadError : EElOfficeError
{
	public EElOfficeReadError(string AMessage) : base(AMessage)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeReadError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

public class EElOfficeXMLError : EElOfficeError
{
	public EElOfficeXMLError(string AMessage) : base(AMessage)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	
	public EElOfficeXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}
}
