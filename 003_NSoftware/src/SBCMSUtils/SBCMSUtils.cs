/*
 * Declares an empty __Global class and an empty Unit subclass; neither adds any members.
 */
using SBUtils;
using SBConstants;
using SBSimpleBlackbox;
using SBCrypto;
using SBCryptoProv;
using SBCryptoTools;
using SBX509;
using SBRandom;
using SBBlackbox;

namespace SBCMSUtils
{
    public class __Global
    {
    }

    public class Unit : __Global
    {
    }
}
