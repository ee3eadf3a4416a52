/*
 * Holds integer codes 0, 1 and 2 for the SSL2, SSL3 and TLS 1.3 protocol versions.
 */
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBUtils;
using SBX509;

namespace SBSessionPool
{
	public static class __Global
	{
        public const int SB_SP_VERSION_SSL2 = 0;
        public const int SB_SP_VERSION_SSL3 = 1;
        public const int SB_SP_VERSION_TLS13 = 2;
    }
}
