using System;
using SBStringList;
using SBUtils;
using SBSynchronizedSSLSockets;
using SBPublicKeyCrypto;
using SBOtherCertificateProcessing;
using SBSSHKeyStorage;
using SBSSLConstants;
using SBSSLCommon;
using SBSocket;
using SBCustomCertStorage;

namespace SBSSLServer
{
    /// <summary>
    /// Specifies authentication level for server.
    /// </summary>
    public enum TSBAuthenticationLevel
    {
        /// <summary>
        /// Client must send certificate.
        /// </summary>
        alRequestCert,
        /// <summary>
        /// Client must send certificate and it must pass validation.
        /// </summary>
        alRequireCert
    }

    /// <summary>
    /// Type of client certificate request result.
    /// </summary>
    public enum TSBSSLCertReqResult
    {
        /// <summary>
        /// Client did not send neither certificate nor certificate verify message.
        /// </summary>
        crrCertNotReceived,
        /// <summary>
        /// Client did not send certificate.
        /// </summary>
        crrEmptyCertReceived,
        /// <summary>
        /// Client sent certificate, but not certificate verify.
        /// </summary>
        crrCertReceived,
        /// <summary>
        /// Client sent both certificate and certificate verify message.
        /// </summary>
        crrCertAndVerifyReceived
    }

    /// <summary>
    /// Indicates current state of the SSL server.
    /// </summary>
    public enum TSBServerState
    {
        /// <summary>
        /// Before ClientHello arrives.
        /// </summary>
        ssBeforeNegotiation,
        /// <summary>
        /// Received ClientHello message from client.
        /// </summary>
        ssClientHelloReceived,
        /// <summary>
        /// Server hello message has been sent to the client.
        /// </summary>
        ssServerHelloSent,
        /// <summary>
        /// Server certificate message has been sent to the client.
        /// </summary>
        ssServerCertificateSent,
        /// <summary>
        /// Server key exchange message has been sent to the client.
        /// </summary>
        ssServerKeyExchangeSent,
        /// <summary>
        /// Server hello done message has been sent to the client.
        /// </summary>
        ssServerHelloDoneSent,
        /// <summary>
        /// Client key exchange message has been received from the client.
        /// </summary>
        ssClientKeyExchangeReceived,
        /// <summary>
        /// Client change cipher spec message has been received from client.
        /// </summary>
        ssClientChangeCipherSpecReceived,
        /// <summary>
        /// Client finished message has been received from the client.
        /// </summary>
        ssClientFinishedReceived,
        /// <summary>
        /// SSL handshake is complete, server is ready to transfer application data.
        /// </summary>
        ssApplicationDataTransfer,
        /// <summary>
        /// Client or server received client master key message.
        /// </summary>
        ssClientMasterKeyReceived,
        /// <summary>
        /// Client or server received client end of early data message.
        /// </summary>
        ssClientEOEDReceived
    }

    /// <summary>
    /// Contains information about cipher suite used in SSL.
    /// </summary>
    public struct TSSLCipherSuite
    {
        /// <summary>
        /// Shared by SSL2 and SSL3+; First through Third hold the wire code.
        /// </summary>
        public Int16 Index;
        /// <summary>
        /// Second byte of the code.
        /// </summary>
        public byte first;
        /// <summary>
        /// Third byte of the code, used only by SSL2.
        /// </summary>
        public byte second;
        /// <summary>
        /// Zero for SSL3 suites.
        /// </summary>
        public byte third;
        /// <summary>
        /// Export-grade.
        /// </summary>
        public Boolean Exportable;
        /// <summary>
        /// Encryption algorithm.
        /// </summary>
        public TSBEncryptAlgorithm EncryptAlgorithm;
        public TSBDigestAlgorithm DigestAlgorithm; // not valid for SSL2
        public TSBKeyExchangeAlgorithm KeyExchangeAlgorithm; // not valid for SSL2
        /// <summary>
        /// Negotiated key exchange strength.
        /// </summary>
        public Int32 KeyExchangeBits;
        /// <summary>
        /// Key exchange group.
        /// </summary>
        public Int32 KeyExchangeGroup;
        public TSBSignatureAlgorithm SignatureAlgorithm; // not valid for SSL2
        /// <summary>
        /// Server key size in bits.
        /// </summary>
        public Int32 PublicKeyBits;
        public Int32 PRFHashAlgorithm; // not valid for SSL2
        public byte HashSize; // not valid for SSL2
        public byte RealHashSize; // not valid for SSL2
        public byte KeySize; // not valid for SSL2
        public byte IVSize; // not valid for SSL2
        /// <summary>
        /// BlockSize is in bytes.
        /// </summary>
        public byte BlockSize;
        /// <summary>
        /// PaddingSize is in bytes.
        /// </summary>
        public byte PaddingSize;
        /// <summary>
        /// For AEAD suites there is no separate MAC key.
        /// </summary>
        public bool AEADCipher;
    };

    /// <summary>
    /// Type of event where handshake messages are sent/received.
    /// </summary>
    public enum TSBEndPoint
    {
        /// <summary>
        /// Which side sent or received the handshake message.
        /// </summary>
        epClient,
        /// <summary>
        /// Server side.
        /// </summary>
        epServer
    }

    /// <summary>
    /// Type of server session reused event.
    /// </summary>
    public delegate void TSBServerSessionReusedEvent(Object Sender, Byte[] SessionID, Object SessionInfo);

    /// <summary>
    /// Type of server session created event.
    /// </summary>
    public delegate void TSBServerSessionCreatedEvent(Object Sender, Byte[] SessionID, ref Object SessionInfo, ref bool FreeOnRelease);

    /// <summary>
    /// Identity is the PSK identity from the client; the handler returns Key and may set
    /// CipherSuite.
    /// </summary>
    public delegate void TSBServerKeyNeededEvent(Object Sender, Byte[] Identity, ref Byte[] Key, ref Int32 CipherSuite);

    /// <summary>
    /// Return true if UserName is found; N, G, S and V then hold the SRP parameters.
    /// </summary>
    public delegate bool TSBServerSrpDbNeededEvent(object Sender, string UserName, ref Byte[] N, ref Byte[] G, ref Byte[] S, ref Byte[] V);

    /// <summary>
    /// Certificates is filled with the certificates fetched from URLs.
    /// </summary>
    public delegate void TSBCertificateURLsEvent(Object Sender, TElClientCertURLsSSLExtension URLs, TElMemoryCertStorage
        Certificates);

    /// <summary>
    /// ConnectionID identifies the connection within the server.
    /// </summary>
    public delegate void TSBSimpleSSLServerDataEvent(Object Sender, Int64 ConnectionID, Byte[] Buffer);

    /// <summary>
    /// Remote decryption for the connection given by ConnectionID.
    /// </summary>
    public delegate void TSBSimpleSSLServerRemoteDecryptEvent(Object Sender, Int64 ConnectionID, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, Byte[] Data, ref Byte[] DecryptedData);

    /// <summary>
    /// Remote signing for the connection given by ConnectionID.
    /// </summary>
    public delegate void TSBSimpleSSLServerRemoteSignEvent(Object Sender, Int64 ConnectionID, TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, Byte[] Hash, ref Byte[] SignedHash);
}

namespace SBSessionPool
{
    /// <summary>
    /// SBSessionPool.TSBSessionCreatedEvent type is used to denote an event that is raised when a new server session is created and requires control over handle dispose.
    /// </summary>
    /// <param name="Sender">Object that triggered the event.</param>
    /// <param name="Server">Sessin pool instance where this session handle was created.</param>
    /// <param name="SessionID">SessionID allocated for this session.</param>
    /// <param name="SessionInfo">Handle to the created session.</param>
    /// <param name="FreeOnRelease">Set FreeOnRelease to false in order to take control over the handle dispose and to set FreeOnRelease to true otherwise.</param>
    public delegate void TSBSessionCreatedEvent(Object Sender, Object Server, Byte[] SessionID, ref Object SessionInfo, ref bool FreeOnRelease);

    /// <summary>
    /// TSBSessionReleasedEvent is used to denote an event that is raised when a handle attached to SessionID is being released.
    /// </summary>
    /// <param name="Sender">Object that triggered the event.</param>
    /// <param name="SessionID">SessionID associated with the session being destroyed.</param>
    /// <param name="SessionInfo">Handle to the released session.</param>
    public delegate void TSBSessionReleasedEvent(Object Sender, Byte[] SessionID, Object SessionInfo);
}
