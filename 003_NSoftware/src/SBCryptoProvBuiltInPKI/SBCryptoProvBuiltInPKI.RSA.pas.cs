/*
 * Releases the instance's buffers and its hash function before handing over to the base class's
 * Destroy.
 */
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBRSA;
using SBSHA;
using SBCustomCertStorage;
using SBMD;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBCryptoProvBuiltInHash;
using SBStrUtils;

namespace SBCryptoProvBuiltInPKI
{
    public partial class TElBuiltInRSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// Deinitializes the instance. 
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FOID);
            SBUtils.__Global.ReleaseArray(ref FSpool);
            SBUtils.__Global.ReleaseArray(ref FSignature);
            SBUtils.__Global.ReleaseArray(ref FHashFuncOID);
            // A hash function still exists only when an Init ran without its matching Final,
            // because both SignFinal and VerifyFinal free it themselves.
            if (FHashFunction != null)
            {
                object HashFunction = FHashFunction;
                SBUtils.__Global.FreeAndNil(ref HashFunction);
                FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)HashFunction;
            }
            base.Destroy();
        }
    }
}
