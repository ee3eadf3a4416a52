using System;
using System.Net.Sockets;

using SBStringList;
using SBConstants;
using SBUtils;
using SBSSLConstants;
using SBSSLCommon;
using SBX509;
using SBPublicKeyCrypto;
using SBLists;
using SBSymmetricCrypto;

namespace SBSSLClient
{
    /// <summary>
    /// Certificate types a server may request; the chosen type is passed to
    /// TSBCertificateNeededEvent.
    /// </summary>
    public enum TClientCertificateType
    {
        ccRSA,
        ccDSS,
        ccRSADH,
        ccDSSDH,
        ccECDSA,
        ccRSA_ECDH,
        ccECDSA_ECDH
    }

    /// <summary>
    /// SSL connection close explanation.
    /// </summary>
    public enum TCloseExplain
    {
        /// <summary>
        /// Why the SSL connection ended.
        /// </summary>
        ceNormal = 0,
        /// <summary>
        /// The handshake failed before completion.
        /// </summary>
        ceBadHandshake = 1,
        ceServerClose = 2
    }

    /// <summary>
    /// Buffer holds decrypted application data.
    /// </summary>
    public delegate void TSBPlainDataEvent(object Sender, byte[] Buffer);

    /*
     Event through which an SSL client obtains certificate, which will
     be sent to the server.
     * 
     * CertificateBuffer should be large enough to hold certificate.
     * PrivateKeyBuffer should be large enough to hold private key.
    */
    public delegate void TSBCertificateNeededEvent(object Sender, ref byte[] CertificateBuffer, ref int CertificateSize, ref byte[] PrivateKeyBuffer, ref int PrivateKeySize, TClientCertificateType CertificateType);

    /// <summary>
    /// The handler may set Certificate; leaving it null sends no client certificate.
    /// </summary>
    public delegate void TSBCertificateNeededExEvent(object Sender, ref SBX509.TElX509Certificate Certificate);

    /// <summary>
    /// The content of Data depends on StatusType.
    /// </summary>
    public delegate void TSBCertificateStatusEvent(object Sender, SBSSLCommon.TSBCertificateStatusType StatusType, SBLists.ArrayList Data);

    /// <summary>
    /// CertificateIndex selects an entry in Certificates by zero-based index.
    /// </summary>
    public delegate void TSBChooseCertificateEvent(object Sender, SBX509.TElX509Certificate[] Certificates, ref int CertificateIndex);

    /// <summary>
    /// Hint comes from the server; the handler returns Identity and Key and may choose CipherSuite.
    /// </summary>
    public delegate void TSBClientKeyNeededEvent(object Sender, string Hint, ref byte[] Identity, ref byte[] Key, ref int CipherSuite);

    /// <summary>
    /// Identity is the PSK identity that was finally selected.
    /// </summary>
    public delegate void TSBClientKeySelectedEvent(object Sender, byte[] Identity);

    /// <summary>
    /// Certificate and private key in raw form, tagged with their type.
    /// </summary>
    public struct TClientCertificate
    {
        public TClientCertificateType CertificateType;
        public byte[] CertificateData;
        public byte[] PrivateKeyData;
    }

    /// <summary>
    /// Structures describing cipher suite.
    /// </summary>
    public struct TSSL3CipherSuite
    {
        /// <summary>
        /// Index identifies the suite in tables; First and Second are its two-byte wire code.
        /// </summary>
        public Int16 Index;
        public byte First;
        public byte Second;
        /// <summary>
        /// Exportable marks suites with export-grade key sizes.
        /// </summary>
        public Boolean Exportable;
        public TSBEncryptAlgorithm EncryptAlgorithm;
        public TSBDigestAlgorithm DigestAlgorithm;
        public TSBKeyExchangeAlgorithm KeyExchangeAlgorithm;
        public TSBSignatureAlgorithm SignatureAlgorithm;
        /// <summary>
        /// PRF hash selector, kept as an integer rather than an enum value.
        /// </summary>
        public Int32 PRFHashAlgorithm;
        /// <summary>
        /// HashSize is the MAC length used; RealHashSize is the digest length, and the two can
        /// differ.
        /// </summary>
        public byte HashSize;
        public byte RealHashSize;
        /// <summary>
        /// KeySize, IVSize and BlockSize are in bytes.
        /// </summary>
        public byte KeySize;
        public byte IVSize;
        public byte BlockSize;
        public byte PaddingSize;
        /// <summary>
        /// For AEAD suites there is no separate MAC.
        /// </summary>
        public bool AEADCipher;
        /// <summary>
        /// KeyExchangeGroup, KeyExchangeBits and PublicKeyBits record strength after negotiation.
        /// </summary>
        public Int32 KeyExchangeGroup;
        public Int32 KeyExchangeBits;
        public Int32 PublicKeyBits;
    };

    /// <summary>
    /// Structures describing cipher suite.
    /// </summary>
    public struct TSSL2CipherSuite
    {
        /// <summary>
        /// SSL2 suites use a three-byte wire code in First, Second and Third.
        /// </summary>
        public Int16 Index;
        public byte First;
        public byte Second;
        public byte Third;
        public TSBEncryptAlgorithm EncryptAlgorithm;
        public bool Exportable;
        /// <summary>
        /// HashSize is in bytes.
        /// </summary>
        public byte HashSize;
    };

    /// <summary>
    /// Owner of the SSL2 sequence number.
    /// </summary>
    public enum TSSL2SequenceNumberOwner
    {
        /// <summary>
        /// Server.
        /// </summary>
        snServer,

        /// <summary>
        /// Client.
        /// </summary>
        snClient
    }

    /// <summary>
    /// SSL2 protocol state.
    /// </summary>
    public enum TSSL2State
    {
        /// <summary>
        /// State right after protocol starts.
        /// </summary>
        stAlone,

        /// <summary>
        /// Client hello message is being sent.
        /// </summary>
        stClientHelloSent,

        /// <summary>
        /// Server hello message is being received.
        /// </summary>
        stServerHelloReceived,

        /// <summary>
        /// Client master key was sent.
        /// </summary>
        stClientMasterKeySent,

        /// <summary>
        /// Server verify message is being received.
        /// </summary>
        stServerVerifyReceived,

        /// <summary>
        /// Client finished message is being sent.
        /// </summary>
        stClientFinishedSent,

        /// <summary>
        /// Server finished message is being received.
        /// </summary>
        stServerFinishedReceived,

        /// <summary>
        /// Application data transfer is in progress.
        /// </summary>
        stEncryptedDataTransfer
    }

    /// <summary>
    /// SSL2 content types.
    /// </summary>
    public enum TSSL2ContentType
    {
        /// <summary>
        /// Error content type.
        /// </summary>
        ctError,

        /// <summary>
        /// Client hello content type.
        /// </summary>
        ctClientHello,

        /// <summary>
        /// Client master key content type.
        /// </summary>
        ctClientMasterKey,

        /// <summary>
        /// Client finished content type.
        /// </summary>
        ctClientFinished,

        /// <summary>
        /// Server hello content type.
        /// </summary>
        ctServerHello,

        /// <summary>
        /// Server verify content type.
        /// </summary>
        ctServerVerify,

        /// <summary>
        /// Server finished content type.
        /// </summary>
        ctServerFinished,

        /// <summary>
        /// Request certificate content type.
        /// </summary>
        ctRequestCertificate,

        /// <summary>
        /// Client certificate content type.
        /// </summary>
        ctClientCertificate
    }

    /// <summary>
    /// SSL3 and TLS protocol state.
    /// </summary>
    public enum TSSL3State
    {
        /// <summary>
        /// State right after protocol started, nothing was transferred.
        /// </summary>
        st3Alone,

        /// <summary>
        /// Client hello message was sent.
        /// </summary>
        st3ClientHelloSent,

        /// <summary>
        /// Server hello message was received.
        /// </summary>
        st3ServerHelloReceived,

        /// <summary>
        /// Server certificate message was received.
        /// </summary>
        st3CertificateReceived,

        /// <summary>
        /// Server key exchange message was received.
        /// </summary>
        st3ServerKeyExchangeReceived,

        /// <summary>
        /// Certificate was sent (client only).
        /// </summary>
        st3CertificateSent,

        /// <summary>
        /// Client key exchange message was sent (client only).
        /// </summary>
        st3ClientKeyExchangeSent,

        /// <summary>
        /// Certificate verify message was sent (client only).
        /// </summary>
        st3CertificateVerifySent,

        /// <summary>
        /// Client change cipher spec message was sent (client only).
        /// </summary>
        st3ClientChangeCipherSpecSent,

        /// <summary>
        /// Client finished message was sent (client only).
        /// </summary>
        st3FinishedSent,

        /// <summary>
        /// Server change cipher spec message was received.
        /// </summary>
        st3ServerChangeCipherSpecReceived,

        /// <summary>
        /// Server finished message was received.
        /// </summary>
        st3ServerFinishedReceived,

        /// <summary>
        /// Application data transfer started.
        /// </summary>
        st3EncryptedDataTransfer,

        /// <summary>
        /// Server hello done message was received.
        /// </summary>
        st3ServerHelloDoneReceived,

        /// <summary>
        /// Unknown state.
        /// </summary>
        stUnknown
    }

    /// <summary>
    /// SSL protocol endpoint type.
    /// </summary>
    public enum TSBRole
    {
        /// <summary>
        /// SSL Client.
        /// </summary>
        sClient = 0,

        /// <summary>
        /// SSL Server.
        /// </summary>
        sServer = 1
    }

    /// <summary>
    /// The handler sets RawPublicKey for raw public key certificates.
    /// </summary>
    public delegate void TSBRawPublicKeyNeededEvent(object Sender, ref SBPublicKeyCrypto.TElPublicKeyMaterial RawPublicKey);

    /* event handlers */
    public delegate void TSBSSLCertValidatorPreparedEvent(Object Sender, ref SBCertValidator.TElX509CertificateValidator
        CertValidator, SBX509.TElX509Certificate Cert);

    /// <summary>
    /// Validity and Reason can be changed to override the validator's result for Cert.
    /// </summary>
    public delegate void TSBSSLCertValidatorFinishedEvent(Object Sender, SBCertValidator.TElX509CertificateValidator
        CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref Int32 Reason);
}
