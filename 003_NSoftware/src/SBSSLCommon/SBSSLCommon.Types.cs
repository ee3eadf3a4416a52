using System;
using System.Net.Sockets;
using SBStringList;
using SBUtils;
using SBLists;
using SBSocket;
using SBSynchronizedSSLSockets;
using SBPublicKeyCrypto;
using SBOtherCertificateProcessing;
using SBSSHKeyStorage;
using SBBlockCipher;
using SBSSLConstants;
using SBSSHCommon;
using SBX509;
using SBHashFunction;
using SBSymmetricCrypto;
using SBRandom;
using SBDSTU4145;
using SBConstants;
using SBCustomCertStorage;

namespace SBSSLCommon
{
    /// <summary>
    /// Data integrity algorithm.
    /// </summary>
    public enum TSBDigestAlgorithm
    {
        /// <summary>
        /// None.
        /// </summary>
        daNULL,

        /// <summary>
        /// MD5.
        /// </summary>
        daMD5,

        /// <summary>
        /// SHA-1.
        /// </summary>
        daSHA,

        /// <summary>
        /// SHA-256.
        /// </summary>
        daSHA256,

        /// <summary>
        /// SHA-384.
        /// </summary>
        daSHA384,

        /// <summary>
        /// SHA-512.
        /// </summary>
        daSHA512
    }

    /// <summary>
    /// Symmetric encryption algorithm.
    /// </summary>
    public enum TSBEncryptAlgorithm
    {
        /// <summary>
        /// None.
        /// </summary>
        eaNULL,

        /// <summary>
        /// RC4 stream cipher.
        /// </summary>
        eaRC4,

        /// <summary>
        /// RC2 block cipher.
        /// </summary>
        eaRC2,

        /// <summary>
        /// DES block cipher.
        /// </summary>
        eaDES,

        /// <summary>
        /// Triple DES block cipher.
        /// </summary>
        ea3DES,

        /// <summary>
        /// IDEA block cipher.
        /// </summary>
        eaIDEA,

        /// <summary>
        /// AES-128 block cipher.
        /// </summary>
        eaAES128,

        /// <summary>
        /// AES-256 block cipher.
        /// </summary>
        eaAES256,

        /// <summary>
        /// Camellia-128 block cipher.
        /// </summary>
        eaCamellia128,

        /// <summary>
        /// Camellia-256 block cipher.
        /// </summary>
        eaCamellia256,

        /// <summary>
        /// SEED block cipher.
        /// </summary>
        eaSeed,

        /// <summary>
        /// AES-128 GCM mode.
        /// </summary>
        eaAES128GCM,

        /// <summary>
        /// AES-256 GCM mode.
        /// </summary>
        eaAES256GCM,

        /// <summary>
        /// Camellia-128 GCM mode.
        /// </summary>
        eaCamellia128GCM,

        /// <summary>
        /// Camellia-256 GCM mode.
        /// </summary>
        eaCamellia256GCM,

        /// <summary>
        /// ChaCha20Poly1305 cipher from RFC 7905.
        /// </summary>
        eaChaCha20Poly1305,

        /// <summary>
        /// AES-128 CCM mode.
        /// </summary>
        eaAES128CCM,

        /// <summary>
        /// AES-128 CCM-8 mode.
        /// </summary>
        eaAES128CCM8
    }


    /// <summary>
    /// Key exchange algorithm.
    /// </summary>
    public enum TSBKeyExchangeAlgorithm
    {
        /// <summary>
        /// None.
        /// </summary>
        kaNULL,
        /// <summary>
        /// RSA.
        /// </summary>
        kaRSA,

        /// <summary>
        /// Diffie-Hellman.
        /// </summary>
        kaDH,
        /// <summary>
        /// Ephemeral Diffie-Hellman.
        /// </summary>
        kaDHE,

        /// <summary>
        /// Anonymous Diffie-Hellman.
        /// </summary>
        kaDHanon,

        /// <summary>
        /// PSK.
        /// </summary>
        kaPSK,

        /// <summary>
        /// DHE_PSK.
        /// </summary>
        kaDHEPSK,

        /// <summary>
        /// RSA_PSK.
        /// </summary>
        kaRSAPSK,

        /// <summary>
        /// SRP.
        /// </summary>
        kaSRP,

        /// <summary>
        /// KA_ECDH_ECDSA.
        /// </summary>
        kaECDH_ECDSA,

        /// <summary>
        /// KA_ECDHE_ECDSA.
        /// </summary>
        kaECDHE_ECDSA,

        /// <summary>
        /// KA_ECDH_RSA.
        /// </summary>
        kaECDH_RSA,

        /// <summary>
        /// KA_ECDHE_RSA.
        /// </summary>
        kaECDHE_RSA,

        /// <summary>
        /// KA_ECDH_anon.
        /// </summary>
        kaECDH_anon,

        /// <summary>
        /// KA_ECDHE_PSK.
        /// </summary>
        kaECDHE_PSK,
    }

    /// <summary>
    /// Signature algorithm.
    /// </summary>
    public enum TSBSignatureAlgorithm
    {
        /// <summary>
        /// Anonymous.
        /// </summary>
        saAnonymous,

        /// <summary>
        /// RSA.
        /// </summary>
        saRSA,

        /// <summary>
        /// DSA.
        /// </summary>
        saDSA,

        /// <summary>
        /// ECDSA.
        /// </summary>
        saECDSA,

        /// <summary>
        /// Null.
        /// </summary>
        saNull
    }

    /// <summary>
    /// SSL3/TLS content type.
    /// </summary>
    public enum TSSL3ContentType
    {
        /// <summary>
        /// Change cipher spec content type.
        /// </summary>
        ctChangeCipherSpec,

        /// <summary>
        /// Alert content type.
        /// </summary>
        ctAlert,

        /// <summary>
        /// Handshake content type.
        /// </summary>
        ctHandshake,

        /// <summary>
        /// Application data content type.
        /// </summary>
        ctApplicationData,

        /// <summary>
        /// Heartbeat content type.
        /// </summary>
        ctHeartbeat,

        /// <summary>
        /// Unknown
        /// </summary>
        ctUnknown
    }

    /// <summary>
    /// SSL handshake message type.
    /// </summary>
    public enum TSSL3HandshakeType
    {
        /// <summary>
        ///  Hello Request.
        /// </summary>
        htHelloRequest,

        /// <summary>
        /// Client Hello.
        /// </summary>
        htClientHello,

        /// <summary>
        /// Server Hello.
        /// </summary>
        htServerHello,

        /// <summary>
        /// Certificate.
        /// </summary>
        htCertificate,

        /// <summary>
        /// Server Key Exchange.
        /// </summary>
        htServerKeyExchange,

        /// <summary>
        /// Certificate Request.
        /// </summary>
        htCertificateRequest,

        /// <summary>
        /// Server Hello Done.
        /// </summary>
        htServerHelloDone,

        /// <summary>
        /// Certificate Verify.
        /// </summary>
        htCertificateVerify,

        /// <summary>
        /// Client Key Exchange.
        /// </summary>
        htClientKeyExchange,

        /// <summary>
        /// Finished.
        /// </summary>
        htFinished,

        /// <summary>
        /// Certificate URL.
        /// </summary>
        htCertificateURL,

        /// <summary>
        /// Certificate Status.
        /// </summary>
        htCertificateStatus,

        /// <summary>
        /// New Session Ticket.
        /// </summary>
        htNewSessionTicket,

        /// <summary>
        /// Key Update Request.
        /// </summary>
        htKeyUpdateRequest,

        /// <summary>
        /// End Of Early Data.
        /// </summary>
        htEndOfEarlyData
    }

    /// <summary>
    /// SSL/TLS extension disposition.
    /// </summary>
    public enum TSBSSLExtensionDisposition
    {
        /// <summary>
        /// Client Hello message.
        /// </summary>
        tedClientHello,

        /// <summary>
        /// Server Hello message.
        /// </summary>
        tedServerHello,

        /// <summary>
        /// Encrypted extensions.
        /// </summary>
        tedEncryptedExtensions,

        /// <summary>
        /// Certificate message.
        /// </summary>
        tedCertificate,

        /// <summary>
        /// Certificate request message.
        /// </summary>
        tedCertificateRequest,

        /// <summary>
        /// Hello retry request message.
        /// </summary>
        tedHelloRetryRequest,

        /// <summary>
        /// New session ticket.
        /// </summary>
        tedTicket,

        /// <summary>
        /// Unknown message.
        /// </summary>
        tedUnknown
    }

    /// <summary>
    /// SSL server name type.
    /// </summary>
    public enum TSBSSLServerNameType
    {
        /// <summary>
        /// As defined in RFC 3546.
        /// </summary>
        ntHostName,

        /// <summary>
        /// Unknown.
        /// </summary>
        ntUnknown
    }

    /// <summary>
    /// SSL fragment length.
    /// </summary>
    public enum TSBSSLFragmentLength
    {
        /// <summary>
        /// 512 bytes.
        /// </summary>
        fl512,

        /// <summary>
        /// 1024 bytes.
        /// </summary>
        fl1024,

        /// <summary>
        /// 2048 bytes.
        /// </summary>
        fl2048,

        /// <summary>
        /// 4096 bytes.
        /// </summary>
        fl4096,

        /// <summary>
        /// Unknown.
        /// </summary>
        flUnknown
    }

    /// <summary>
    /// Alert description as defined by RFC 2246.
    /// </summary>
    public enum TSBAlertDescription
    {
        /// <summary>
        /// Members are positional and do not equal the wire codes; they must be mapped on send and
        /// receive.
        /// </summary>
        adCloseNotify,
        /// <summary>
        /// Do not reorder these; indexes are used for translation.
        /// </summary>
        adUnexpectedMessage,
        /// <summary>
        /// Corrupt or forged record.
        /// </summary>
        adBadRecordMac,
        /// <summary>
        /// Decryption of the record failed.
        /// </summary>
        adDecryptionFailed,
        /// <summary>
        /// The record exceeds the permitted length.
        /// </summary>
        adRecordOverflow,
        /// <summary>
        /// Decompression of a record failed.
        /// </summary>
        adDecompressionFailure,
        /// <summary>
        /// No acceptable parameters could be agreed.
        /// </summary>
        adHandshakeFailure,
        /// <summary>
        /// Used only by SSL3.
        /// </summary>
        adNoCertificate,
        /// <summary>
        /// The certificate is corrupt or failed verification.
        /// </summary>
        adBadCertificate,
        /// <summary>
        /// Certificate type not supported.
        /// </summary>
        adUnsupportedCertificate,
        /// <summary>
        /// Certificate revoked.
        /// </summary>
        adCertificateRevoked,
        /// <summary>
        /// Certificate expired.
        /// </summary>
        adCertificateExpired,
        /// <summary>
        /// Other certificate error.
        /// </summary>
        adCertificateUnknown,
        /// <summary>
        /// A handshake field is out of range.
        /// </summary>
        adIllegalParameter,
        /*TLS-added errors*/
        adUnknownCa,
        /// <summary>
        /// Valid certificate, but access denied.
        /// </summary>
        adAccessDenied,
        /// <summary>
        /// Message could not be decoded.
        /// </summary>
        adDecodeError,
        /// <summary>
        /// Signature or Finished check failed.
        /// </summary>
        adDecryptError,
        /// <summary>
        /// Export restriction.
        /// </summary>
        adExportRestriction,
        /// <summary>
        /// Version not supported.
        /// </summary>
        adProtocolVersion,
        /// <summary>
        /// Requires stronger ciphers.
        /// </summary>
        adInsufficientSecurity,
        /// <summary>
        /// Local failure not caused by the peer.
        /// </summary>
        adInternalError,
        /// <summary>
        /// Handshake cancelled by user.
        /// </summary>
        adUserCanceled,
        /// <summary>
        /// Renegotiation refused, sent as a warning.
        /// </summary>
        adNoRenegotiation,
        /// <summary>
        /// Unrequested extension received.
        /// </summary>
        adUnsupportedExtension,
        /// <summary>
        /// No cipher suite in common.
        /// </summary>
        adNoSharedCipher,
        /// <summary>
        /// Inappropriate version fallback detected.
        /// </summary>
        adInappropriateFallback,
        /// <summary>
        /// No PSK identity known.
        /// </summary>
        adUnknownPSKIdentity,
        /// <summary>
        /// Certificate could not be obtained from URL.
        /// </summary>
        adCertificateUnobtainable,
        /// <summary>
        /// Server name not recognised.
        /// </summary>
        adUnrecognizedName,
        /// <summary>
        /// Bad certificate status response.
        /// </summary>
        adBadCertificateStatusResponse,
        /// <summary>
        /// Certificate hash mismatch.
        /// </summary>
        adBadCertificateHashValue
    }

    /// <summary>
    /// Alert level as defined by RFC 2246.
    /// </summary>
    public enum TSBAlertLevel
    {
        /// <summary>
        /// Warning.
        /// </summary>
        alWarning,

        /// <summary>
        /// Fatal error.
        /// </summary>

        alFatal
    }

    /// <summary>
    /// Type of certificate authority identifier.
    /// </summary>
    public enum TSBCAIdentifierType
    {
        /// <summary>
        /// Pre-agreed.
        /// </summary>
        itPreAgreed,

        /// <summary>
        /// Key hash.
        /// </summary>
        itKeyHash,

        /// <summary>
        /// Relative distinguished name.
        /// </summary>
        itRDN,

        /// <summary>
        /// Certificate hash.
        /// </summary>
        itCertHash,

        /// <summary>
        /// Unknown.
        /// </summary>
        itUnknown
    }

    /// <summary>
    /// Type of certificate status request.
    /// </summary>
    public enum TSBCertificateStatusType
    {
        /// <summary>
        /// OCSP.
        /// </summary>
        cstOCSP,
        /// <summary>
        ///  OCSP multi.
        /// </summary>
        cstMultiOCSP,
        /// <summary>
        /// Unknow.
        /// </summary>
        cstUnknown
    }

    /// <summary>
    /// Certificate chain type.
    /// </summary>
    public enum TSBCertChainType
    {
        /// <summary>
        /// Individual certs.
        /// </summary>
        cctIndividualCerts,

        /// <summary>
        /// PKI path.
        /// </summary>
        cctPKIPath,

        /// <summary>
        /// Unknown chain type.
        /// </summary>
        cctUnknown
    }

    /// <summary>
    /// TLS 1.3 secrecy level.
    /// </summary>
    public enum TSBTLS13SecrecyLevel
    {
        /// <summary>
        /// Secret is derived from PSK.
        /// </summary>
        slEarly,
        /// <summary>
        /// Secret is derived from PSK and ECDH.
        /// </summary>
        slHandshake,
        /// <summary>
        /// Secret is derived from PSK and ECDH.
        /// </summary>
        slMaster
    }

    /// <summary>
    /// Renegotiation attack prevention mode.
    /// </summary>
    public enum TSBRenegotiationAttackPreventionMode
    {
        /// <summary>
        /// Compatible.
        /// </summary>
        rapmCompatible,

        /// <summary>
        /// Strict.
        /// </summary>
        rapmStrict,
        /// <summary>
        /// Auto.
        /// </summary>
        rapmAuto
    }

    /// <summary>
    /// Reader state; OneByteWanted reads the input a single byte at a time.
    /// </summary>
    public enum TSBReceiveState
    {
        /// <summary>
        /// Same numbering as the SSH receive state, apart from the third member.
        /// </summary>
        rsRecordHeaderWanted = 0,
        /// <summary>
        /// Record body.
        /// </summary>
        rsRecordWanted = 1,
        /// <summary>
        /// Single byte.
        /// </summary>
        rsOneByteWanted = 2
    }

    /// <summary>
    /// Protocol predefined configurations.
    /// </summary>
    public enum TSBSSLPredefinedConfiguration
    {
        /// <summary>
        /// Secure configuration compatible with a wide range of srvers and clients.
        /// </summary>
        spcDefault,
        /// <summary>
        /// More compatible configuration.
        /// </summary>
        spcCompatible,
        /// <summary>
        /// All supported protocols, cipheres and algorithms are allowed including insecure.
        /// </summary>
        spcComprehensiveInsecure,
        /// <summary>
        /// All ciphers and protocols that give you high SSL security are allowed.
        /// </summary>
        spcHighlySecure
    }

    /// <summary>
    /// Values are explicit: OnDemand is 0 and therefore the default.
    /// </summary>
    public enum TSBSSLKeyShareProviderMode
    {
        /// <summary>
        /// Generates and caches up to <b>KeyShareProviderCacheSize</b> key shares in background.
        /// </summary>
        kspmBackground = 1,
        /// <summary>
        /// Generates key shares on demand (default).
        /// </summary>
        kspmOnDemand = 0
    }
    /// <summary>
    /// Chooses when TLS negotiation begins.
    /// </summary>
    public enum TSBSSLMode
    {
        /// <summary>
        /// Implicit TLS mode, TLS negotiation is started as soon as connection is etablished.
        /// </summary>
        smImplicit,
        /// <summary>
        /// Explicit TLS mode.
        /// TLS negotiation is not started without receiving a command from the application.
        /// </summary>
        smExplicit,
        /// <summary>
        /// Explicit manual mode.
        /// TLS negotiation is not started without manual calling a method.
        /// </summary>
        smExplicitManual
    }

    /// <summary>
    /// Holds handlers per certificate type; GetCertTypeHandler looks one up by type.
    /// </summary>
    public interface IElSSLCertificateHandlerContainer
    {
        /// <summary>
        /// Returns the SSL object that owns the handlers.
        /// </summary>
        TElSSLClass GetControl();
        /// <summary>
        /// Registers a handler.
        /// </summary>
        void AddCertTypeHandler(TElSSLCertificateTypeHandler Handler);
        /// <summary>
        /// Unregisters a handler.
        /// </summary>
        void RemoveCertTypeHandler(TElSSLCertificateTypeHandler Handler);
        /// <summary>
        /// Finds the handler for CertType.
        /// </summary>
        TElSSLCertificateTypeHandler GetCertTypeHandler(TElSSLCertificateType CertType);
    }

	#region Events

	/// <summary>
	/// Implements extension check event.
	/// </summary>
	/// <param name="Sender"></param>
	/// <param name="Disposition"></param>
	public delegate void TSBExtensionsPreparedEvent(object Sender, TSBSSLExtensionDisposition Disposition);

	/// <summary>
	/// Implements extension check event.
	/// </summary>
	/// <param name="Sender"></param>
	/// <param name="Disposition"></param>
    public delegate void TSBExtensionsReceivedEvent(object Sender, TSBSSLExtensionDisposition Disposition);

    /// <summary>
    /// Safe tells whether the renegotiation is secure; Allow decides whether it proceeds.
    /// </summary>
    public delegate void TSBRenegotiationStartEvent(Object Sender, Boolean Safe, ref Boolean Allow);

    /// <summary>
    /// Allow decides whether a peer's renegotiation request is honoured.
    /// </summary>
    public delegate void TSBRenegotiationRequestEvent(Object Sender, ref Boolean Allow);

    /// <summary>
    /// Hash is signed outside this process; the handler puts the result in SignedHash.
    /// </summary>
    public delegate void TSBSSLRemoteSignEvent(object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, Byte[] Hash, ref Byte[] SignedHash);

    /// <summary>
    /// The handler decrypts Data outside this process and puts the result in DecryptedData.
    /// </summary>
    public delegate void TSBSSLRemoteDecryptEvent(object Sender, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, Byte[] Data, ref Byte[] DecryptedData);

	#endregion
}
