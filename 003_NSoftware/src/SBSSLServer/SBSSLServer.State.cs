using System;
using SBUtils;
using SBSSLCommon;
using SBSSLConstants;
using SBSymmetricCrypto;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBX509;

namespace SBSSLServer
{
	/// <summary>Unit globals of the TLS server; the cipher-suite tables are the engine's (SBSSLCommon).</summary>
	public class __Global : SBSSLCommon.__Global
	{
		/// <summary>Size of the DH group the shared server environment generates by default (RFC 7919 ffdhe2048).</summary>
		public static int G_SSLDHKeyLength = 2048;

		internal static long G_TickCounter = 0;

		private static TElSSLServerEnvironment G_SSLServerEnvironment;
		private static readonly object G_SSLServerEnvironmentLock = new object();

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>Creates the environment shared by all servers of the process (its DH group) once.</summary>
		public static void PrepareSSLServerEnvironment()
		{
			if (G_SSLServerEnvironment != null)
				return;
			lock (G_SSLServerEnvironmentLock)
			{
				if (G_SSLServerEnvironment == null)
					G_SSLServerEnvironment = new TElSSLServerEnvironment();
			}
		}

		public static TElSSLServerEnvironment SSLServerEnvironment()
		{
			PrepareSSLServerEnvironment();
			return G_SSLServerEnvironment;
		}
	}

	/// <summary>
	/// The state the split halves of the TLS server share: record buffers, the SSL 2.0 / SSL 3.0 /
	/// TLS secure parameters, sequence numbers and epochs, record ciphers, handshake transcript,
	/// certificates and key materials, TLS 1.3 secrets and key shares, options and event handlers.
	/// </summary>
	public partial class TElSSLServer
	{
		// record layer
		protected internal byte[] FOutBuffer;
		protected internal byte[] FInBuffer;
		protected internal byte[] FRecvBuffer;
		protected internal byte[] FDecBuffer;
		protected internal int FInBufferIndex;
		protected internal int FInBufferNeeded;
		protected internal TSBReceiveState FReceiveState;
		protected internal byte FRecordContentType;
		protected internal int FMaxFragmentLength;
		protected internal bool FTLS1BatchActive;
		protected internal byte[] FTLS1BatchCache;
		protected internal bool FInFiber;

		// secure parameters, sequence numbers, record ciphers
		protected internal TSSL2SecureParams FSSL2SecureParams;
		protected internal TSSL3SecureParams FSSL3SecureParams;
		protected internal TSSL3SecureParams FTLS1SecureParams;
		protected internal long FServerSeqNum;
		protected internal long FClientSeqNum;
		protected internal long FPrevServerSeqNum;
		protected internal int FTLS1ServerEpoch;
		protected internal int FTLS1ClientEpoch;
		protected internal TElSymmetricCrypto FInputCrypto;
		protected internal TElSymmetricCrypto FOutputCrypto;
		protected internal TElSymmetricCrypto FPrevInputCrypto;
		protected internal TElSymmetricCrypto FPrevOutputCrypto;
		protected internal TElSymmetricKeyMaterial FInputKeyMaterial;
		protected internal TElSymmetricKeyMaterial FOutputKeyMaterial;
		protected internal TElSymmetricKeyMaterial FPrevInputKeyMaterial;
		protected internal TElSymmetricKeyMaterial FPrevOutputKeyMaterial;
		protected internal bool FZlibInitialized;
		protected internal SBZlib.TZlibContext FTLS1ZlibOutputCtx;
		protected internal SBZlib.TZlibContext FTLS1ZlibInputCtx;

		// handshake state and transcript
		protected internal TSBServerState FServerState;
		protected internal bool FError;
		protected internal bool FSecureHandshake;
		protected internal bool FRenegotiating;
		protected internal bool FStatelessRenegotiating;
		protected internal bool FClientHelloReceived;
		protected internal TElHashFunction FHandshakeMD5;
		protected internal TElHashFunction FHandshakeSHA1;
		protected internal byte[] FHandshakeBuffer;
		protected internal byte[] FHandshakeBufferToSecret;
		protected internal byte[] FHandshakeBufferMK;
		protected internal byte[] FHandshakeBufferCHSH;
		protected internal byte[] FHandshakeBufferRes;
		protected internal byte[] FHandshakeSpool;
		protected internal byte[] FClientHelloCache;
		protected internal byte[] FDTLSHandshakeCache;
		protected internal byte[] FDTLSCookie;
		protected internal bool FDTLSUseVerificationRequests;
		protected internal byte[] FLastClientVerify;
		protected internal byte[] FLastServerVerify;
		protected internal byte[] FSessionTicket;
		protected internal uint FSessionTicketLifetime;
		protected internal SBSessionPool.TElSessionPool FSessionPool;

		// certificates and authentication
		protected internal TElCustomCertStorage FCertStorage;
		protected internal SBCustomCrypto.TElKeyMaterialStorage FKeyStorage;
		protected internal TElCustomCertStorage FClientCertStorage;
		protected internal TElCustomCertStorage FClientCerts;
		protected internal TElMemoryCertStorage FLastChain;
		protected internal TElX509CertificateChain FChain;
		protected internal int FCertificateIndex;
		protected internal bool FForceCertificateChain;
		protected internal int FCertHashAlgorithm;
		protected internal int FClientCertHashAlgorithm;
		protected internal bool FClientAuthentication;
		protected internal TSBAuthenticationLevel FAuthenticationLevel;
		protected internal bool FClientCertReceived;
		protected internal bool FCertReqSent;
		protected internal byte[] FCertReqCtx;
		protected internal TSBSSLCertReqResult FCertReqResult;
		protected internal TElSSLCertificateType FSelectedServerCertificateType;
		protected internal TElSSLCertificateType FSelectedClientCertificateType;
		protected internal bool FUseNewCertificateTypeExtension;
		protected internal bool FIgnoreServerNameExtension;

		// extensions and key exchange
		protected internal TElServerSSLExtensions FExtensions;
		protected internal TElClientSSLExtensions FPeerExtensions;
		protected internal TElRSAKeyMaterial FClientRSAParams;
		protected internal TElDSAKeyMaterial FClientDSSParams;
		protected internal TElECKeyMaterial FClientECParams;
		protected internal TElDSAKeyMaterial FDSSParams;
		protected internal TElDHKeyMaterial FDHParams;
		protected internal TElECKeyMaterial FECParams;
		protected internal TElDHKeyMaterial FKeyExchangeDHParams;
		protected internal TElSRPKeyMaterial FSRPParams;
		protected internal TElDHKeyMaterial FCertDHParams;
		protected internal int FECCurveType;
		protected internal int FMinDHKeyLength;
		protected internal bool FUseUniqueDHKeys;
		protected internal bool FOnlyWithExtendedMasterSecret;
		protected internal SBSRP.TElSRPCredentialStore FSRPCredentialStore;

		// TLS 1.3
		protected internal TElSSLKeyShare FTLS13ClientKeyShare;
		protected internal TElSSLKeyShareInfo FTLS13ServerKeyShare;
		protected internal byte[] FTLS13PSKSecret;
		protected internal byte[] FTLS13DHESecret;
		protected internal byte[] FTLS13ClientTrafficSecret;
		protected internal byte[] FTLS13ServerTrafficSecret;
		protected internal byte[] FTLS13ResMasterSecret;
		protected internal byte[] FTLS13ExporterMasterSecret;
		protected internal bool FTLS13SessionReused;
		protected internal bool FAllowPSKOnly;
		protected internal bool FAllowEarlyData;
		protected internal bool FForceFullAuthWithPSK;

		// events
		protected internal TSBCloseConnectionEvent FOnCloseConnection;
		protected internal TSBCertificateURLsEvent FOnCertificateURLs;
		protected internal TSBDataExEvent FOnEarlyData;
		protected internal TSBServerKeyNeededEvent FOnKeyNeeded;
		protected internal TSBSSLRemoteDecryptEvent FOnRemoteDecrypt;
		protected internal TSBRenegotiationStartEvent FOnRenegotiationStart;
		protected internal TSBServerSessionCreatedEvent FOnSessionCreated;
		protected internal TSBServerSessionReusedEvent FOnSessionReused;
		protected internal TSBServerSrpDbNeededEvent FSrpDbNeeded;

		protected internal void SetSRPCredentialStore(SBSRP.TElSRPCredentialStore Value)
		{
			FSRPCredentialStore = Value;
		}

		/// <summary>Whether the named curve (TLS group id) is among the server's supported_groups.</summary>
		protected internal bool FGetECCurves(int Index)
		{
			return FExtensions.ECCurves.IsCurveEnabled(Index);
		}

		protected internal void FSetECCurves(int Index, bool Value)
		{
			FExtensions.ECCurves.SetCurves(Index, Value);
		}

		/// <summary>Whether the EC point format is among the server's ec_point_formats.</summary>
		protected internal bool FGetECPoints(int Index)
		{
			return FExtensions.ECPoints.GetPointType((byte)Index);
		}

		protected internal void FSetECPoints(int Index, bool Value)
		{
			FExtensions.ECPoints.SetPointType((byte)Index, Value);
		}

		/// <summary>ECCurveType of ServerECDHParams (RFC 4492 5.4): 1 explicit prime, 2 explicit char2, 3 named curve.</summary>
		protected internal void FSetECCurveType(int Value)
		{
			if (Value < 1 || Value > 3)
				throw new EElSSLServerError("Invalid EC curve type");
			FECCurveType = Value;
		}
	}
}

namespace SBSSLServer
{
	public partial class TElSSLServer
	{
		// TLS13WriteExtensions builds its block in an ExtensionsWriteContext; these hand it to the
		// encoders of ExtensionsContext.
		private static byte[] EncodeExtension(ref ExtensionsWriteContext Context, SBSSLCommon.TElCustomSSLExtension Extension)
		{
			ExtensionsContext c = new ExtensionsContext();
			c.Extensions = Context.Extensions;
			return EncodeExtension(ref c, Extension);
		}

		private static byte[] EncodeEmptyExtension(ref ExtensionsWriteContext Context, int ExtType)
		{
			ExtensionsContext c = new ExtensionsContext();
			c.Extensions = Context.Extensions;
			return EncodeEmptyExtension(ref c, ExtType);
		}

		private static void AppendExtension(ref ExtensionsWriteContext Context, byte[] ExtData)
		{
			ExtensionsContext c = new ExtensionsContext();
			c.Extensions = Context.Extensions;
			AppendExtension(ref c, ExtData);
			Context.Extensions = c.Extensions;
		}
	}
}

namespace SBSSLConstants
{
	public partial class __Global
	{
		/// <summary>Alert level fatal (RFC 5246 7.2).</summary>
		public const int alrtFATAL = 2;
		/// <summary>unsupported_certificate (RFC 5246 7.2).</summary>
		public const int alrtUnsupportedCertificate = 43;
	}
}
