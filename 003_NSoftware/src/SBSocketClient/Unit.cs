/*
 * Declares EElSocketClientConnectionLostError, an exception type derived from EElSocketClientError
 * whose constructors each pass their arguments on, unchanged, to the base constructor with the
 * same parameter list. It adds no fields or behaviour of its own, so a handler that catches
 * EElSocketClientError also catches this type. The file also declares __Global and Unit, both
 * empty, with Unit deriving from __Global.
 */
using System;

namespace SBSocketClient
{
    /// <summary>
    /// Because every constructor only calls base, the error code, optional supplementary code,
    /// message or message format, and format arguments are all stored and formatted by
    /// EElSocketClientError.
    /// </summary>
    public class EElSocketClientConnectionLostError : EElSocketClientError
    {
        /// <summary>
        /// Message-only overload: no error code is given, so the base class decides the code.
        /// </summary>
        public EElSocketClientConnectionLostError(string AMessage)
        : base(AMessage)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessage)
        : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// ASupplErrorCode goes to the base next to AErrorCode; the overloads further down that
        /// take ASupplErrorCode pass it the same way.
        /// </summary>
        public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessage)
        : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessage, Exception InnerException)
        : base(AErrorCode, AMessage, InnerException)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
        : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// This overload and those after it pass a message format with up to four string or int
        /// arguments. The base receives them in the order given, so the argument types must match
        /// the chosen overload.
        /// </summary>
        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1)
        : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1)
        : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
        : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
        : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElSocketClientConnectionLostError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
        : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

    /// <summary>
    /// Holds no members.
    /// </summary>
    public class __Global
    {
    }

    /// <summary>
    /// Holds no members of its own and inherits none, since __Global is empty.
    /// </summary>
    public class Unit : __Global
    {
    }
}
