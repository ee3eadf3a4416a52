/*
 * Defines the error type for port-knock handling, an error-message constant and a small entry
 * record pairing a port number with a protocol value.
 */
using System;
using SBBaseClasses;

namespace SBPortKnock
{
    /// <summary>
    /// Holds namespace-wide constants; Unit inherits it so the constant can be reached through
    /// either class name.
    /// </summary>
    public class __Global {
    	
    	/// <summary>
    	/// Message for a failed knock-rule parse; it is internal, so code outside this assembly
    	/// cannot reach it.
    	/// </summary>
    	internal const string SErrorParsingKnockRules = "Error occured when trying to parse the knock rule";
    }

    public class Unit : __Global {
    }

    /// <summary>
    /// Gives port-knock failures their own type that can be caught separately, while it still
    /// derives from ESecureBlackboxError; every constructor forwards its arguments unchanged to the
    /// base.
    /// </summary>
    public class EElPortKnockError : ESecureBlackboxError {
    	public EElPortKnockError(string AMessage) : base(AMessage) {}

    	public EElPortKnockError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

    	public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

    	public EElPortKnockError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

    	public EElPortKnockError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

    	/// <summary>
    	/// The format overloads pass the message as a format string with the given parameters; the
    	/// base class does the formatting.
    	/// </summary>
    	public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

    	public EElPortKnockError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

    	public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

    	public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

    	public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    	public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    	public EElPortKnockError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }

    /// <summary>
    /// One knock step: the port to hit and the protocol to use, both kept as plain integers with no
    /// range check in this class.
    /// </summary>
    internal class TElPortKnockEntry {
    	protected internal int Port;
    	protected internal int Protocol;
    }
}
