/*
 * Declares an empty class and an exception type that derives from SBECMath.EElECError without
 * adding fields or behaviour. Every constructor of the exception passes its arguments straight to
 * the base constructor with the same parameter list, so message building and error-code storage
 * happen entirely in the base chain. Because the exception is a distinct type, a catch clause can
 * single out these errors, while a catch on EElECError still receives them.
 */
namespace SBECCommon {
    using System;

    /// <summary>
    /// Has no members, so instances carry no state, and the compiler supplies its only constructor,
    /// a public parameterless one.
    /// </summary>
    public class Unit {
    }

    /// <summary>
    /// Each overload below matches one in EElECError by parameter list, so removing or changing one
    /// there stops the matching base call here from compiling.
    /// </summary>
    public class EElECPointCompressionError : SBECMath.EElECError {
        public EElECPointCompressionError(string AMessage) : base(AMessage) { }
        public EElECPointCompressionError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
        public EElECPointCompressionError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
        public EElECPointCompressionError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
        public EElECPointCompressionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
        /// <summary>
        /// Overloads are chosen by argument types at compile time: a call with (1, "fmt", 5) binds
        /// to the int Param1 overload on the next line, while (1, "fmt", "a") binds here.
        /// </summary>
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
        public EElECPointCompressionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
        /// <summary>
        /// From here on, a second int ahead of the format is passed as ASupplErrorCode; a call with
        /// just two leading ints and one string, such as (1, 2, "m"), resolves to the
        /// three-parameter overload near the top instead.
        /// </summary>
        public EElECPointCompressionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElECPointCompressionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
        public EElECPointCompressionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECPointCompressionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
        public EElECPointCompressionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
}
