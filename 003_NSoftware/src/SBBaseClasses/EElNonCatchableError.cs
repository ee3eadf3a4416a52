/*
 * Declares an exception class between ESecureBlackboxError and more specific errors such as
 * EElLicenseError, which derives from it. Every constructor only forwards its arguments, in the
 * same order, to the matching ESecureBlackboxError constructor, so its message, codes and inner
 * exception are set up entirely in that base. Its overload set matches its subclass one for one,
 * which lets EElLicenseError pass each of its constructor shapes through to here.
 */
using System;
using SBBaseClasses;
namespace SBBaseClasses
{
    /// <summary>
    /// A catch for ESecureBlackboxError also matches this type, because it is a subclass of it.
    /// </summary>
    public class EElNonCatchableError : ESecureBlackboxError
    {
        public EElNonCatchableError(String AMessage) : base(AMessage)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
        {
        }
        /// <summary>
        /// Takes a supplementary code in addition to the main error code, and hands both to the
        /// base unaltered.
        /// </summary>
        public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
        /// <summary>
        /// The flag is forwarded without being read here.
        /// </summary>
        public EElNonCatchableError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        /// <summary>
        /// Overloads with three or four parameters accept only the int and string mixes listed; a
        /// call with any other combination matches no overload and does not compile.
        /// </summary>
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElNonCatchableError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        /// <summary>
        /// The supplementary code comes before the format string here, so argument order differs
        /// from the single-code forms.
        /// </summary>
        public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
