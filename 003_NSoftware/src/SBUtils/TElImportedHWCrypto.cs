/*
 * IsHWCryptoAvailable returns false on every call; the class has no state.
 */
using SBUtils;
namespace SBUtils
{
    public class TElImportedHWCrypto
    {
        public static bool IsHWCryptoAvailable()
        {
            bool Result = false;
            return Result;
        }
    }
}
