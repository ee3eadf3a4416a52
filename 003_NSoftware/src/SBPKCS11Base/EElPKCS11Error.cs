/*
 * Defines the exception type raised for PKCS#11 failures in this namespace. Every constructor only
 * forwards its arguments unchanged to the matching ESecureBlackboxError constructor and adds no
 * state or behaviour of its own. Callers pick an overload by which values they have: an error
 * code, a supplementary code, a format string, and up to four int or string format parameters.
 */
using System;
using SBBaseClasses;

namespace SBPKCS11Base {
    public class EElPKCS11Error : ESecureBlackboxError {
        public EElPKCS11Error(string AMessage) : base(AMessage) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
        }

        /// <summary>
        /// Carries a supplementary code next to the main one, and hands both to the base
        /// constructor, which decides how they are stored or shown.
        /// </summary>
        public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
        }
    
        /// <summary>
        /// Takes a message format and its parameters separately and hands both to the base
        /// constructor, which builds the message. The overloads from here on differ only in how
        /// many parameters they take and whether each is int or string.
        /// </summary>
        public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
        }

        public EElPKCS11Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
        }

        /// <summary>
        /// Same format-and-parameters forwarding as above, with a supplementary error code passed
        /// ahead of the format.
        /// </summary>
        public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
        }

        public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }

        public EElPKCS11Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
        }
    }
}
