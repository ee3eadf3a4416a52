/*
 * Pairs a container file's protection info with one encapsulated element, storing both as given
 * and exposing them through read-only properties.
 */
using SBCryptoProv;
using SBUtils;
using SBRSA;
using SBDSA;
using SBMD5;
using SBSHA1;
using SBSHA256;
using SBSHA512;
using SBDH;
using SBCustomCertStorage;
using SBStreams;
using SBStringList;
using SBRandom;

namespace SBCryptoProvBuiltIn
{
    public class TElBuiltInProtectedObjectInfo 
    {
        protected TElBuiltInCryptoKeyContainerFileProtectionInfo FProtection;
        protected TElBuiltInCryptoKeyContainerFileEncapsulatedElement FElement;

        /// <summary>
        /// Arguments are stored without checks, so null values pass through and appear unchanged in
        /// Protection and Element.
        /// </summary>
        public TElBuiltInProtectedObjectInfo(TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element) : base()
        {
            FProtection = Protection;
            FElement = Element;
        }

        public TElBuiltInCryptoKeyContainerFileProtectionInfo Protection { get { return FProtection; } }
        public TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element { get { return FElement; } }

    }
}
