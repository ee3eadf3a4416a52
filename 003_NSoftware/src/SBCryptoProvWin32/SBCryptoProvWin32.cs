/*
 * Defines the exception type that the Win32 crypto provider raises, plus two internal records. One
 * record describes an algorithm: its identifiers, its capability flags and its default sizes. The
 * other pairs a native CNG handle with a reference count. None of these types does any work
 * itself; other code in the assembly fills and reads their fields directly.
 */
using System;
using SBConstants;
using SBUtils;
using SBCryptoProv;
using SBPointers;
using SBCryptoProvCAPI;
using SBPublicKeyCert;
using SBCustomCrypto;
using SBRandom;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBSHA;
using SBRSA;
using SBDSA;
using SBMD5;
using SBMath;
using SBBlowfish;
using SBCryptoProvCryptoAPI;
using SBSymmetricCrypto;
using SBStrUtils;
using SBCryptoProvCNG;
using SBPEM;
using SBECC;
using SBSASLCommon;
using SBDES;
using SBDH;




namespace SBCryptoProvWin32
{
    #region Definitions

    //useful definitions
    public class EElWin32CryptoProviderError : EElCryptoProviderError
    {

        /// <summary>
        /// Each constructor forwards its arguments unchanged to the base constructor with the same
        /// parameter list. The overloads differ only in whether a supplementary error code is given
        /// and in which string or int parameters go with the message.
        /// </summary>
        public EElWin32CryptoProviderError(string AMessage) : base(AMessage) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessage) : 
                base(AErrorCode, AMessage) {}

        public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
                base(AErrorCode, ASupplErrorCode, AMessage) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessage, Exception InnerException) : 
                base(AErrorCode, AMessage, InnerException) {}

        /// <summary>
        /// AInsertErrorCodeToMessage is passed on as is; the base class decides how the code
        /// appears in the text.
        /// </summary>
        public EElWin32CryptoProviderError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
                base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

        /// <summary>
        /// From here on, AMessageFormat is a format string that the base fills with the trailing
        /// parameters. The order of string and int parameters picks the overload, so (code, fmt,
        /// "x", 5) and (code, fmt, 5, "x") reach different base constructors.
        /// </summary>
        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1) : 
                base(AErrorCode, AMessageFormat, Param1) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, AMessageFormat, Param1) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElWin32CryptoProviderError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
                base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

        /// <summary>
        /// These overloads also carry ASupplErrorCode, a second numeric code that is kept apart
        /// from AErrorCode and forwarded alongside it.
        /// </summary>
        public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) :
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElWin32CryptoProviderError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
                base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
    }

    /// <summary>
    /// This is a field-only record with no constructor or methods. Every field keeps its C# default
    /// (0, false or null) until assembly code sets it, because protected internal opens the fields
    /// to that code.
    /// </summary>
    class TElWin32AlgorithmInfo
    {
        protected internal int FAlgorithm;
        /// <summary>
        /// FAlgorithm and FWin32Algorithm hold two separate identifiers for the same entry, and
        /// nothing in this class keeps them consistent.
        /// </summary>
        protected internal int FWin32Algorithm;
        protected internal int FBits;

        /// <summary>
        /// The capability flags are independent of one another, so an entry can allow, for example,
        /// encryption and signing at once.
        /// </summary>
        protected internal bool FCanGenerate;
        protected internal bool FCanEncrypt;
        protected internal bool FCanSign;
        protected internal bool FCanDigest;
        protected internal bool FCanKex;

        /// <summary>
        /// A zero here means no default was set, since nothing in the class assigns these fields.
        /// </summary>
        protected internal int FDefaultKeySize;
        protected internal int FDefaultBlockSize;
        protected internal string FName;
        protected internal bool FFIPSCompliant;
    }

    /// <summary>
    /// This record wraps a raw native handle; it does not open or close the handle itself.
    /// </summary>
    class TElCNGCryptoProviderHandleInfo
    {
        protected internal IntPtr FHandle;
        /// <summary>
        /// Nothing in this class changes the count; any increment, decrement or release of FHandle
        /// is up to the code that holds the record.
        /// </summary>
        protected internal int FRefCount;

        /// <summary>
        /// The count starts at 1 so that the creator of the record counts as its first holder.
        /// </summary>
        public TElCNGCryptoProviderHandleInfo(IntPtr Handle)
        {
            FHandle = Handle;
            FRefCount = 1;
        }
    }
    #endregion
}
