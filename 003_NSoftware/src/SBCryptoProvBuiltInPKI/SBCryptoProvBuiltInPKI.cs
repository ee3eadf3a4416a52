/*
 * Defines the byte-string names of the three RSA key formats and re-exports members of the
 * built-in RSA and public-key operation enums as constants on __Global, so they can be used
 * without qualifying the enum. It also holds three small helpers: trimming leading zero bytes from
 * a big-endian parameter, checking that an MGF identifier and a hash identifier form an accepted
 * pair, and converting a long integer to a byte array.
 */
using SBConstants;
using SBMath;
using SBStrUtils;
using SBUtils;
using SBRandom;
using SBCryptoProv;
using SBTypes;
using SBASN1Tree;
using SBX509;
using SBRSA;
using SBCryptoProvBuiltIn;
using SBCryptoProvCommon;
using SBPKCS1;


namespace SBCryptoProvBuiltInPKI
{
    /// <summary>
    /// Holds one shared, mutable metaclass reference for TElBuiltInPublicKeyCrypto in a static
    /// field; every reader sees the same value.
    /// </summary>
    internal static class TElBuiltInPublicKeyCryptoClass
    {
        public static TElBuiltInPublicKeyCrypto.MetaClass Value;
    }

    public static class __Global
    {
    /// <summary>
    /// Key-property values naming the RSA formats; they are byte-array constants, so compare them
    /// as bytes rather than as .NET strings.
    /// </summary>
    internal static readonly TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = (
        (TByteArrayConst) "pkcs#1");

    internal static readonly TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_OAEP = (TByteArrayConst) 
        "oaep";

    internal static readonly TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PSS = (TByteArrayConst
        ) "pss";
        
        /// <summary>
        /// Aliases of enum members exposed as constants so callers can write rsaPKCS1 and the
        /// others without the enum type name.
        /// </summary>
        public const TSBBuiltInRSACryptoKeyFormat rsaPKCS1 = TSBBuiltInRSACryptoKeyFormat.
            rsaPKCS1;
        public const TSBBuiltInRSACryptoKeyFormat rsaOAEP = TSBBuiltInRSACryptoKeyFormat.
            rsaOAEP;
        public const TSBBuiltInRSACryptoKeyFormat rsaPSS = TSBBuiltInRSACryptoKeyFormat.
            rsaPSS;
        public const TSBBuiltInPublicKeyOperation pkoEncrypt = TSBBuiltInPublicKeyOperation
            .pkoEncrypt;
        public const TSBBuiltInPublicKeyOperation pkoDecrypt = TSBBuiltInPublicKeyOperation
            .pkoDecrypt;
        public const TSBBuiltInPublicKeyOperation pkoSign = TSBBuiltInPublicKeyOperation.
            pkoSign;
        public const TSBBuiltInPublicKeyOperation pkoSignDetached = TSBBuiltInPublicKeyOperation
            .pkoSignDetached;
        public const TSBBuiltInPublicKeyOperation pkoVerify = TSBBuiltInPublicKeyOperation
            .pkoVerify;
        public const TSBBuiltInPublicKeyOperation pkoVerifyDetached = TSBBuiltInPublicKeyOperation
            .pkoVerifyDetached;
        public const TSBBuiltInRSAPublicKeyCryptoType rsapktPKCS1 = TSBBuiltInRSAPublicKeyCryptoType
            .rsapktPKCS1;
        public const TSBBuiltInRSAPublicKeyCryptoType rsapktOAEP = TSBBuiltInRSAPublicKeyCryptoType
            .rsapktOAEP;
        public const TSBBuiltInRSAPublicKeyCryptoType rsapktPSS = TSBBuiltInRSAPublicKeyCryptoType
            .rsapktPSS;

        public const TSBBuiltInRSAPublicKeyCryptoType rsapktSSL3 = TSBBuiltInRSAPublicKeyCryptoType
            .rsapktSSL3;
        /// <summary>
        /// Skips leading zero bytes and returns the rest; for example [0,0,5,7] gives [5,7]. A
        /// null, empty or all-zero input gives the one-byte array [0], so the result is never
        /// empty.
        /// </summary>
        internal static byte[] TrimParam(byte[] Par)
        {
            int SkipCount = 0;
            
            // The length test runs before the index, so a null Par counts as length zero and is
            // never dereferenced.
            while ((SkipCount < ((Par != null) ? Par.Length : 0)) && (Par[SkipCount] == 0))
                SkipCount = SkipCount + 1;
            byte[] Result = SBStrUtils.__Global.Copy(Par, SkipCount, ((Par != null) ? Par.Length : 0) - SkipCount)
                ;
            if (((Result != null) ? Result.Length : 0) == 0)
            {
                SBUtils.__Global.SetLength(ref Result, 1);
                Result[0] = 0;
            }
            return Result;
        }

        /// <summary>
        /// True when MGFAlg is 513 whatever HashAlg is, or when MGFAlg is one of 514 to 520 and
        /// HashAlg is the single id paired with it below; every other combination, including a
        /// known MGF id with a different hash, gives false.
        /// </summary>
        internal static bool IsConsistentMGF(int MGFAlg, int HashAlg)
        {
            bool Result = (MGFAlg == 513) || ((MGFAlg == 514) && (HashAlg == 28929)) ||
                ((MGFAlg == 515) && (HashAlg == 28935)) || ((MGFAlg == 516) && (HashAlg == 28932)) ||
                ((MGFAlg == 517) && (HashAlg == 28933)) || ((MGFAlg == 518) && (HashAlg == 28934)) ||
                ((MGFAlg == 519) && (HashAlg == 28937)) || ((MGFAlg == 520) && (HashAlg == 28941));
            return Result;
        }

        /// <summary>
        /// Delegates to LIntToPointer; Arr is passed by ref so the callee may replace the array
        /// rather than only fill it.
        /// </summary>
        internal static void LIntToByteArray(SBMath.TLInt V, ref byte[] Arr)
        {
            SBUtils.__Global.LIntToPointer(V, ref Arr);
        }
    }
}
