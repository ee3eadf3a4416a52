/*
 * Defines the curve-arithmetic error class that SBECCommon.EElECPointCompressionError extends,
 * sitting between that type and SBBaseClasses.EZalreNoError. Its constructor set mirrors the
 * derived type's one for one, so a derived constructor compiles only when a same-shaped overload
 * exists both here and in the base.
 */
namespace SBECMath {
    using System;

    /// <summary>
    /// Root of the curve-arithmetic errors here, derived from EZalreNoError; it adds nothing and
    /// passes every argument unchanged to the same-shaped base overload.
    /// </summary>
    public class EElECError : SBBaseClasses.EZalreNoError {
        /// <summary>
        /// Because no parameterless constructor is declared, neither this type nor any subclass can
        /// be built without at least a message argument.
        /// </summary>
        public EElECError(string AMessage) : base(AMessage) { }
        public EElECError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElECError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        /// <summary>
        /// This is the only overload that accepts an inner exception, and it needs an error code
        /// and a plain message with no format parameters.
        /// </summary>
        public EElECError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        /// <summary>
        /// The bool is passed on as AInsertErrorCodeToMessage; a call such as (1, "m", true) binds
        /// here, because no format overload takes a bool.
        /// </summary>
        public EElECError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        public EElECError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElECError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElECError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElECError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        /// <summary>
        /// Widest overload: four int parameters after the format, the most that any constructor
        /// here accepts.
        /// </summary>
        public EElECError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        public EElECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
}
