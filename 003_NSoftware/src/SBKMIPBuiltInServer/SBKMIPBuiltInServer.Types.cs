/*
 * Event delegates for the built-in KMIP server, each keyed by an Int64 connection id: hooks before
 * and after certificate and key generation, authentication validation, object destruction and
 * request screening.
 */
using System;

using SBX509;
using SBX509Ex;
using SBPKCS10;
using SBKMIP;
using SBKMIPCommon;
using SBKMIPBuiltInServer;
using SBKMIPClient;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBHTTPTSPServer;
using SBKeyStorage;
using SBExternalCryptoProvider;
using SBUtils;
using SBPEM;
using SBCRLCommon;

namespace SBKMIPBuiltInServer
{
    public delegate void TSBKMIPBuiltInAfterGenerateCertificateEvent(object Sender, Int64 ConnectionId, string UniqueIdentifier, SBX509.TElX509Certificate Cert);
    public delegate void TSBKMIPBuiltInAfterGenerateKeyEvent(object Sender, Int64 ConnectionId, string UniqueIdentifier, SBPublicKeyCrypto.TElPublicKeyMaterial Key);
    public delegate void TSBKMIPBuiltInAuthenticationValidateEvent(object Sender, Int64 ConnectionId, SBKMIPCommon.TElKMIPCredentialList Authentications, ref Boolean Validate);
    public delegate void TSBKMIPBuiltInBeforeGenerateCertificateEvent(object Sender, Int64 ConnectionId, SBX509Ex.TElX509CertificateEx Cert, SBPKCS10.TElCertificateRequest CertificateRequest);
    /// <summary>
    /// Key algorithm, length and default EC curve are ref Int32 values, so a handler can change the
    /// parameters of the key about to be generated.
    /// </summary>
    public delegate void TSBKMIPBuiltInBeforeGenerateKeyEvent(object Sender, Int64 ConnectionId, ref Int32 KeyAlgorithm, ref Int32 KeyLength, ref Int32 DefaultECCurve);
    /// <summary>
    /// Remove is ref; object type and state arrive as raw Int32 values.
    /// </summary>
    public delegate void TSBKMIPBuiltInDestroyActionEvent(object Sender, Int64 ConnectionId, string UniqueIdentifier, Int32 ObjectType, Int32 ObjectState, ref Boolean Remove);
    /// <summary>
    /// Reject is ref; Operation is a plain Int32 code.
    /// </summary>
    public delegate void TSBKMIPBuiltInRequestEvent(object Sender, Int64 ConnectionId, Int32 Operation, SBKMIPCommon.TElKMIPCredentialList Authentications, ref Boolean Reject);    
}
