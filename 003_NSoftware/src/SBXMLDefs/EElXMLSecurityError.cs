/*
 * Defines an XML security exception type that adds no behaviour of its own: each constructor
 * passes every argument unchanged to the EElXMLError constructor with the same parameter list.
 * Callers pick an overload by the mix of error code, optional supplementary code, message or
 * message format, and up to four int or string parameters. The base class decides how these become
 * the final message. Because it derives from EElXMLError, any handler for that base type also
 * receives it.
 */
using System;

namespace SBXMLDefs
{
    /// <summary>
    /// Catching this type separates these errors from other EElXMLError instances, while handlers
    /// written for the base type still receive them.
    /// </summary>
    public class EElXMLSecurityError : EElXMLError
    {
        public EElXMLSecurityError(string AMessage) : base(AMessage)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }   

        /// <summary>
        /// Both codes are forwarded exactly as given; nothing here checks or links the
        /// supplementary code against the main one.
        /// </summary>
        public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// The inner exception is handed to the base constructor as given, so the failure that
        /// caused this error travels with it.
        /// </summary>
        public EElXMLSecurityError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {            
        }

        public EElXMLSecurityError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The Param overloads differ only in the count and the int/string order of their
        /// arguments, and the compiler matches that order. For example, (code, format, "x", 5)
        /// selects the string-then-int form.
        /// </summary>
        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Four int parameters is the largest set offered; a message needing more values must be
        /// built by the caller and passed through a plain-message overload.
        /// </summary>
        public EElXMLSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
