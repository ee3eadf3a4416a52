/*
 * Defines a SOAP-level security exception type that only forwards its arguments: every constructor
 * calls the EElXMLSOAPError constructor with an identical parameter list and adds no fields or
 * logic. The overload set mirrors the XML security error in SBXMLDefs, offering an error code,
 * optional supplementary code, a message or format string, and up to four int or string
 * parameters. Because it derives from EElXMLSOAPError, code that catches that type, such as the
 * errors the SOAP header block throws, also catches this one.
 */
using System;

using SBXMLDefs;

namespace SBXMLSOAPCore
{
    /// <summary>
    /// Sits below EElXMLSOAPError, so a handler can single out these errors or treat them like any
    /// other SOAP error.
    /// </summary>
    public class EElXMLSOAPSecurityError : EElXMLSOAPError
    {
        public EElXMLSOAPSecurityError(string AMessage) : base(AMessage)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }   

        /// <summary>
        /// The supplementary code is forwarded alongside the main code without any validation here.
        /// </summary>
        public EElXMLSOAPSecurityError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// The inner exception goes to the base constructor unchanged, keeping the underlying cause
        /// attached when this error is thrown.
        /// </summary>
        public EElXMLSOAPSecurityError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {            
        }

        /// <summary>
        /// The flag is only forwarded; whether the code actually appears in the message text
        /// depends on the base class.
        /// </summary>
        public EElXMLSOAPSecurityError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// The format overloads are told apart by argument types and order alone. For example,
        /// (code, format, 3, "y") binds to the int-then-string form, not the string-then-int one.
        /// </summary>
        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Four ints is the widest parameter set available in these overloads.
        /// </summary>
        public EElXMLSOAPSecurityError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElXMLSOAPSecurityError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
