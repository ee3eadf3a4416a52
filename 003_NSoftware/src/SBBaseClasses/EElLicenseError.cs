/*
 * Defines an exception type that adds no logic of its own: each constructor hands its arguments
 * unchanged to EElNonCatchableError, and from there to ESecureBlackboxError. The overloads cover a
 * plain message, a main error code, a supplementary code, an inner exception, a flag about putting
 * the code into the message, and format strings with up to four int or string parameters. Since it
 * derives from EElNonCatchableError, a catch or type test for that base also matches these errors.
 * A catch for EElLicenseError matches only this type and its subclasses.
 */
using System;
namespace SBBaseClasses
{
    public class EElLicenseError : EElNonCatchableError
    {
        public EElLicenseError(String AMessage) : base(AMessage)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessage) : base(AErrorCode, AMessage)
        {
        }
        /// <summary>
        /// The supplementary code is a second integer kept next to the main code; both go to the
        /// base unchanged.
        /// </summary>
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        /// <summary>
        /// The causing exception is passed down the base constructor chain as the inner exception.
        /// </summary>
        public EElLicenseError(int AErrorCode, String AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
        /// <summary>
        /// The boolean is only forwarded; how it changes the message is settled in the base chain.
        /// </summary>
        public EElLicenseError(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        /// <summary>
        /// Format overloads pass the format string and each parameter in the order they were given;
        /// no formatting happens here.
        /// </summary>
        public EElLicenseError(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElLicenseError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        /// <summary>
        /// These overloads put the supplementary code before the format string, so their argument
        /// order differs from the single-code forms.
        /// </summary>
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElLicenseError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
