/*
 * Provides the exception type for the Authenticode code. Each constructor passes its arguments
 * unchanged to the ESecureBlackboxError constructor with the same parameter list, so any message
 * building or error-code handling happens in the base class.
 */
using System;

using SBBaseClasses;

namespace SBAuthenticode
{
    /// <summary>
    /// The exception that is thrown when an error related to Authenticode occurs.
    /// </summary>
    internal class EElAuthenticodeError : ESecureBlackboxError
    {
        #region Constructors

        /// <summary>
        /// Message-only form; no error code is given here.
        /// </summary>
        public EElAuthenticodeError(string AMessage) : base(AMessage) { }

        public EElAuthenticodeError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

        /// <summary>
        /// ASupplErrorCode travels next to AErrorCode; the later overloads that take it also take a
        /// format string and one or two values.
        /// </summary>
        public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

        /// <summary>
        /// Forwards InnerException so the failure that led to this error stays reachable from it.
        /// </summary>
        public EElAuthenticodeError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

        /// <summary>
        /// AInsertErrorCodeToMessage only reaches the base class; what it changes in the text is
        /// decided there.
        /// </summary>
        public EElAuthenticodeError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

        /// <summary>
        /// The Param overloads pair a format string with values in the order given, for example
        /// SAuthenticodeInvalidHeaderOffset in __Global, whose {0} and {1} take two values.
        /// </summary>
        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

        /// <summary>
        /// Overloads differ only by the types and order of their parameters, so a call picks one by
        /// its argument types; a second overload with a parameter list already present would not
        /// compile.
        /// </summary>
        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

        public EElAuthenticodeError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

        public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

        public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

        public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        public EElAuthenticodeError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        #endregion
    }
}
