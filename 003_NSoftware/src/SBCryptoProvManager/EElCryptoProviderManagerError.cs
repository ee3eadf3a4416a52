/*
 * Defines an exception type for errors raised by the crypto provider manager, derived from
 * EElCryptoProviderError. Every constructor passes its arguments unchanged to the base constructor
 * with the same parameter list and adds no state or logic of its own. The message text, the codes
 * and any inner exception are therefore all held and handled by the base class. Code that catches
 * EElCryptoProviderError also catches this type.
 */
namespace SBCryptoProvManager
{
    using SBCryptoProv;

    public class EElCryptoProviderManagerError : EElCryptoProviderError
    {
        public EElCryptoProviderManagerError(string AMessage) : base(AMessage)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// The compiler picks an overload by the argument types: two ints and then a string bind
        /// here, with the supplementary code second, while (int, string, string) goes to the format
        /// overload further down.
        /// </summary>
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// A bare null as the third argument matches both this overload and the string-parameter
        /// one, so such a call needs a cast to compile.
        /// </summary>
        public EElCryptoProviderManagerError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
  
        /// <summary>
        /// A bool third argument selects this overload, and a string one selects the format
        /// overload that follows.
        /// </summary>
        public EElCryptoProviderManagerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Argument order decides the overload among these: (5, fmt, "x", 3) binds here, while (5,
        /// fmt, 3, "x") binds to the next one.
        /// </summary>
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        
        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// From here on, each overload also takes a supplementary code between the error code and
        /// the format, and forwards it to the matching base overload.
        /// </summary>
        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElCryptoProviderManagerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
