/*
 * Defines two exception types for SAML code: EElSAMLError extends ESecureBlackboxError, and
 * EElSAMLIDPError extends EElSAMLError. Every constructor forwards its arguments in the same order
 * to the base constructor with the same signature, so neither class adds fields or logic; they
 * serve as types that catch clauses can tell apart. Because EElSAMLIDPError is internal, code
 * outside the assembly can catch it only as EElSAMLError or a wider type.
 */
using System;

using SBUtils;

namespace  SBXMLSAMLCore
{
/// <summary>
/// The overloads take a plain message, a message with an inner exception or a flag, or a format
/// string with one to four int or string parameters, optionally preceded by a supplementary code.
/// </summary>
public class EElSAMLError : SBBaseClasses.ESecureBlackboxError
{
    /// <summary>
    /// This form takes no error code argument, so any code value comes from the base class.
    /// </summary>
    public EElSAMLError(string AMessage) : 
        base(AMessage)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessage) : 
        base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// ASupplErrorCode is a second code carried alongside AErrorCode; both go to the base
    /// unchanged.
    /// </summary>
    public EElSAMLError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
        base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// InnerException is passed to the base together with the code and the message.
    /// </summary>
    public EElSAMLError(int AErrorCode, string AMessage, System.Exception InnerException) : 
        base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// The base receives AInsertErrorCodeToMessage as it is; this class does not change the message
    /// text.
    /// </summary>
    public EElSAMLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
        base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// From here on the text is a format string; it and its parameters go to the base unchanged,
    /// and no formatting happens in this class.
    /// </summary>
    public EElSAMLError(int AErrorCode, string AMessageFormat, string Param1) : 
        base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, int Param1) : 
        base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
        base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElSAMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
        base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// This is the largest overload and takes four ints; no four-parameter form accepts strings.
    /// </summary>
    public EElSAMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
        base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// The forms with a supplementary code take at most two format parameters.
    /// </summary>
    public EElSAMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}
}

namespace  SBSAMLIdentityProvider
{
/// <summary>
/// Matches every EElSAMLError constructor signature one for one, so any arguments that build an
/// EElSAMLError also build this type, and a handler catching EElSAMLError also catches this one.
/// </summary>
internal class EElSAMLIDPError : SBXMLSAMLCore.EElSAMLError
{
    public EElSAMLIDPError(string AMessage) : 
        base(AMessage)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessage) : 
        base(AErrorCode, AMessage)
    {
    }

    public EElSAMLIDPError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
        base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// The inner exception passes through two forwarding constructors before it reaches
    /// ESecureBlackboxError.
    /// </summary>
    public EElSAMLIDPError(int AErrorCode, string AMessage, System.Exception InnerException) : 
        base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
        base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, string Param1) : 
        base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, int Param1) : 
        base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
        base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
        base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
        base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// Like its parent, this class has no four-parameter overload that takes strings.
    /// </summary>
    public EElSAMLIDPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
        base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElSAMLIDPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLIDPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElSAMLIDPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElSAMLIDPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    /// <summary>
    /// Last overload: two codes, a format string and two string parameters, forwarded as they are.
    /// </summary>
    public EElSAMLIDPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
        base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
}
}
