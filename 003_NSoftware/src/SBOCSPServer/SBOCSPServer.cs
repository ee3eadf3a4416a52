/*
 * Callback that supplies signing certificates through a ref storage parameter.
 */
using SBCustomCertStorage;

namespace SBOCSPServer
{
    public delegate void TSBOCSPSigningCertificatesNeededEvent(object Sender,
        ref TElCustomCertStorage Certificates);
}
