using System;
using SBSSLCommon;

namespace SBSSLClient
{
	/// <summary>Unit globals of the TLS client; the cipher-suite and wire-value tables are the engine's (SBSSLCommon).</summary>
	public class __Global : SBSSLCommon.__Global
	{
		internal static long G_TickCounter = 0;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// Whether Count bytes at Index start with a DTLS record header (RFC 6347 4.1): a content
		/// type 20-24, major version 0xFE and a length that fits the datagram.
		/// </summary>
		internal static bool LooksLikeDTLSPacket(byte[] Buffer, int Index, int Count)
		{
			if (Buffer == null || Count < 13 || Index < 0 || Index + Count > Buffer.Length)
				return false;
			byte Type = Buffer[Index];
			if (Type < 20 || Type > 24 || Buffer[Index + 1] != 0xFE)
				return false;
			int Len = (Buffer[Index + 11] << 8) | Buffer[Index + 12];
			return Len <= Count - 13;
		}
	}

	/// <summary>Connection details of a TLS client session.</summary>
	public class TElClientSSLConnectionInfo : SBSSLCommon.TElSSLConnectionInfo
	{
		public TElClientSSLConnectionInfo(SBSSLCommon.TElSSLClass Owner) : base(Owner)
		{
		}
	}

	/// <summary>
	/// The state the split halves of the TLS client share: record and handshake buffers, per-version
	/// (SSL 2.0, SSL 3.0, TLS 1.0-1.3, DTLS) secrets, keys, sequence numbers and states, the
	/// negotiated and offered cipher suites, the peer's key parameters and the event handlers.
	/// </summary>
	public partial class TElSSLClient
	{
		protected internal byte[] FOutBuffer;
		protected internal byte[] FSSL2MasterKey;
		protected internal byte[] FSSL2Challenge;
		protected internal byte[] FSSL2ConnectionID;
		protected internal byte[] FSSL3PreMasterSecret;
		protected internal byte[] FSSL3MasterSecret;
		protected internal byte[] FSSL2ClientWriteKey;
		protected internal byte[] FSSL2ClientReadKey;
		protected internal byte[] FTmpBuffer;
		protected internal byte[] FSSL2SessionID;
		protected internal byte[] FSSL3SessionID;
		protected internal byte[] FSSL2CertificateChallengeData;
		protected internal byte[] FTLS1MasterSecret;
		protected internal byte[] FDecBuffer;
		protected internal byte[] FByteHandshakeBuffer;
		protected internal byte[] FTLS1SessionID;
		protected internal byte[] FSSL3ServerWriteMACSecret;
		protected internal byte[] FSSL3DHPreMasterSecret;
		protected internal byte[] FByteBuffer;
		protected internal byte[] FSSL3ServerRandom;
		protected internal byte[] FSSL3ClientRandom;
		protected internal byte[] FSessionTicket;
		protected internal byte[] FSSL3ClientWriteMACSecret;
		protected internal byte[] FECKey;
		protected internal byte[] FTLS1ServerRandom;
		protected internal byte[] FTLS1ClientRandom;
		protected internal byte[] FTLS13ServerTrafficSecret;
		protected internal byte[] FTLS13ClientTrafficSecret;
		protected internal byte[] FSSL3TempServerWriteMACSecret;
		protected internal byte[] FSSL3EncryptedPreMasterSecret;
		protected internal byte[] FDTLSCookie;
		protected internal byte[] FTLS1ServerWriteKey;
		protected internal byte[] FPSKIdentityHint;
		protected internal byte[] FLastClientVerify;
		protected internal byte[] FTLS1ServerWriteIV;
		protected internal byte[] FTLS13ExporterMasterSecret;
		protected internal byte[] FTLS13CertReqCtx;
		protected internal byte[] FSSL3ServerWriteKey;
		protected internal byte[] FSSL3ServerWriteIV;
		protected internal byte[] FSSL2InitVector;
		protected internal byte[] FLastServerVerify;
		protected internal byte[] FTLS1TempServerWriteMACSecret;
		protected internal byte[] FTLS1ServerWriteMACSecret;
		protected internal byte[] FTLS1PrevServerWriteMACSecret;
		protected internal byte[] FTLS1PrevClientWriteMACSecret;
		protected internal byte[] FTLS1PreMasterSecret;
		protected internal byte[] FTLS1PSKPreMasterSecret;
		protected internal byte[] FTLS1ECPreMasterSecret;
		protected internal byte[] FTLS1DHPreMasterSecret;
		protected internal byte[] FTLS1ClientWriteMACSecret;
		protected internal byte[] FTLS1ClientWriteKey;
		protected internal byte[] FTLS1ClientWriteIV;
		protected internal byte[] FTLS13ResMasterSecret;
		protected internal byte[] FTLS13PSKSecret;
		protected internal byte[] FTLS13FinishedHandshakeHash;
		protected internal byte[] FTLS13DHESecret;
		protected internal byte[] FTLS13CertVerifyHandshakeHash;
		protected internal byte[] FSSL3ClientWriteKey;
		protected internal byte[] FSSL3ClientWriteIV;
		protected internal byte[] FInputGCMNonce;
		protected internal byte[] FHandshakeBufferToSecret;
		protected internal byte[] FClientHelloCache;
		protected internal byte[] FTLS13ResMasterHandshakeMsgs;
		protected internal byte[] FTLS13MasterKeyHandshakeMsgs;
		protected internal byte[] FTLS13MasterKeyHandshakeHash;
		protected internal byte[] FSSL2ServerCertificate;
		protected internal byte[] FHandshakeSpool;
		protected internal byte[] FDTLSHandshakeCache;
		protected internal bool FSecureHandshake;
		protected internal bool FRenegotiating;
		protected internal bool FKeyAvailable;
		protected internal bool FSessionClosed;
		protected internal bool FConnectionOpened;
		protected internal bool FCertificateRequestReceived;
		protected internal bool FNegotiationFailed;
		protected internal bool FIsShuttingDown;
		protected internal bool FZlibOutputInitialized;
		protected internal bool FZlibInputInitialized;
		protected internal bool FDTLSHelloVerifyRequestReceived;
		protected internal bool FAllowPlainData;
		protected internal bool FAutoValidateCertificates;
		protected internal bool FUseExtendedMasterSecret;
		protected internal bool FLateCertExchange;
		protected internal bool FEarlyDataDelivered;
		protected internal int FByteHandshakeBufferIndex;
		protected internal int FByteBufferNeeded;
		protected internal int FByteBufferIndex;
		protected internal int FMaxFragmentLength;
		protected internal int FClientCertHashAlgorithm;
		protected internal int FCertHashAlgorithm;
		protected internal int FHandshakeBufferCHSHIndex;
		protected internal int FECCurve;
		protected internal int FSSL2PaddingLength;
		protected internal int FHandshakeBufferToSecretIndex;
		protected internal int FClientRawKeyIndex;
		protected internal int FTLS1ClientEpoch;
		protected internal int FTLS1ServerEpoch;
		protected internal long FTLS1ClientSeqNum;
		protected internal long FTLS1PrevClientSeqNum;
		protected internal long FTLS1ServerSeqNum;
		protected internal long FSSL3ClientSeqNum;
		protected internal long FSSL3ServerSeqNum;
		protected internal long FSSL2ClientSequenceNumber;
		protected internal long FSSL2ServerSequenceNumber;
		protected internal uint FLastKeyUpdateTick;
		protected internal TSSL3CipherSuite FSSL3CurrentCipherSuite;
		protected internal TSSL3CipherSuite FTLS1CurrentCipherSuite;
		protected internal TSSL3CipherSuite FSSL3PrevCipherSuite;
		protected internal TSSL2CipherSuite FSSL2CurrentCipherSuite;
		protected internal TSSL3CipherSuite[] FSSL3CipherSuites;
		protected internal TSSL3CipherSuite[] FTLS1CipherSuites;
		protected internal TSSL2CipherSuite[] FSSL2ClientCipherSuites;
		protected internal TSSL2CipherSuite[] FSSL2ServerCipherSuites;
		protected internal TSSL3State FSSL3State;
		protected internal TSSL3State FTLS1State;
		protected internal TSSL2State FSSL2State;
		protected internal SBSSLCommon.TSBReceiveState FSSL3ReceiveState;
		protected internal SBSSLCommon.TSBReceiveState FTLS1ReceiveState;
		protected internal SBSSLCommon.TSBReceiveState FSSL2ReceiveState;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FInputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FOutputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FPrevInputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricCrypto FPrevOutputCrypto;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FInputKeyMaterial;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FOutputKeyMaterial;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FPrevInputKeyMaterial;
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FPrevOutputKeyMaterial;
		protected internal SBSSLCommon.TElClientSSLExtensions FExtensions;
		protected internal SBSSLCommon.TElServerSSLExtensions FPeerExtensions;
		protected internal SBCustomCertStorage.TElMemoryCertStorage FClientCertificates;
		protected internal SBX509.TElX509CertificateChain FChain;
		protected internal SBCustomCrypto.TElKeyMaterialStorage FClientRawKeys;
		protected internal SBCustomCrypto.TElKeyMaterialStorage FClientRawKeyStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FClientCertStorage;
		protected internal SBPublicKeyCrypto.TElRSAKeyMaterial FRSAParams;
		protected internal SBPublicKeyCrypto.TElECKeyMaterial FECParams;
		protected internal SBPublicKeyCrypto.TElDHKeyMaterial FDHParams;
		protected internal SBPublicKeyCrypto.TElDSAKeyMaterial FDSSParams;
		protected internal SBPublicKeyCrypto.TElSRPKeyMaterial FSRPParams;
		protected internal SBSSLCommon.TElSSLSessionTicketManager FTLS13SessionTickets;
		protected internal SBSSLConstants.TSBCertificateTypeExtension FUsedCertificateTypeExtension;
		protected internal SBSSLCommon.TSBSignatureAlgorithm FClientCertSigAlgorithm;
		protected internal SBSSLConstants.TSSLVersion FSSLServerVersion;
		protected internal SBSSLConstants.TSSLVersion FDTLSVersionID;
		protected internal System.IO.Stream FEarlyData;
		protected internal string FRemoteIP;
		protected internal string FRemoteHost;
		protected internal string FSRPUsername;
		protected internal string FSRPPassword;
		protected internal TSBPlainDataEvent FOnPlainData;
		protected internal SBUtils.TSBCloseConnectionEvent FOnCloseConnection;
		protected internal TSBCertificateNeededEvent FOnCertificateNeeded;
		protected internal TSBCertificateNeededExEvent FOnCertificateNeededEx;
		protected internal TSBRawPublicKeyNeededEvent FOnRawPublicKeyNeeded;
		protected internal TSBClientKeyNeededEvent FOnKeyNeeded;
		protected internal TSBClientKeySelectedEvent FOnKeySelected;
		protected internal TSBCertificateStatusEvent FOnCertificateStatus;
		protected internal TSBChooseCertificateEvent FOnCertificateChoose;
		protected internal TSBSSLCertValidatorPreparedEvent FOnCertValidatorPrepared;
		protected internal TSBSSLCertValidatorFinishedEvent FOnCertValidatorFinished;
		protected internal SBSSLCommon.TSBRenegotiationRequestEvent FOnRenegotiationRequest;
	}
}
