/*
 * Defines two PGP exception types whose many constructors do no work of their own: each one
 * forwards its arguments, in the same order, to the base EElPGPException constructor with the
 * matching parameter list. All message building, error-code storage and inner-exception handling
 * therefore happen in the base class. The two classes have identical overload sets, so a caller
 * can switch which type it throws without changing the arguments. A static holder at the end keeps
 * one shared invalid-signature exception reference, which starts as null.
 */
using System;

using SBPGPDeclarations;

using SBPGPMessages;

using SBUtils;

namespace SBPGPExceptions
{

/// <summary>
/// Use this exception class to notify of invalid operation errors.
/// </summary>
public class EElPGPInvalidOperationException : EElPGPException
{
    /// <summary>
    /// This is the message-only form, and it passes no error code at all. Use one of the overloads
    /// below when callers need to tell failures apart by code.
    /// </summary>
    public EElPGPInvalidOperationException(string AMessage) : base(AMessage)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }

    /// <summary>
    /// ASupplErrorCode is a second integer code carried next to AErrorCode. Both are passed to the
    /// base separately and are never combined here.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    /// <summary>
    /// The causing exception is handed to the base constructor. That is the only place it can be
    /// kept, because this class declares no fields of its own.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }

    /// <summary>
    /// AInsertErrorCodeToMessage is passed through unchanged. Whether the code ends up in the
    /// message text is decided entirely by the base.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    /// <summary>
    /// From here on, the string argument is named a format and is followed by typed parameters. The
    /// string and int variants let a caller pass values without converting them first. Argument
    /// order matters: (int, string) and (string, int) bind to different overloads.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    /// <summary>
    /// These are the same format-plus-parameter shapes, now preceded by the supplementary code.
    /// Only five such combinations exist, so a call with, for example, three parameters plus a
    /// supplementary code will not compile.
    /// </summary>
    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

}

/// <summary>
/// It has the same constructor set as EElPGPInvalidOperationException, overload for overload, but
/// it is a distinct type. A catch clause can therefore separate file problems from invalid
/// operations even though both derive from EElPGPException.
/// </summary>
public class EElPGPFileException : EElPGPException
{
    public EElPGPFileException(string AMessage) : base(AMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }

    /// <summary>
    /// This is the largest int-only form, taking four integer parameters after the format. No
    /// overload accepts more parameters.
    /// </summary>
    public EElPGPFileException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

    public EElPGPFileException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }

}

/// <summary>
/// Despite its name, this is a static holder and not an exception type. It cannot be instantiated
/// and only exposes one shared field.
/// </summary>
internal static class EElPGPSignatureException
{
    /// <summary>
    /// The field starts as null and is not readonly, so code anywhere in this assembly may assign
    /// it at any time. The internal class limits access to the assembly despite the public
    /// modifier. Readers must test for null before using it.
    /// </summary>
    public static EElPGPInvalidSignatureException Instance = null;
}
}
