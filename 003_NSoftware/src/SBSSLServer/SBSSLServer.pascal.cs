/*
 * Implements the server side of a secure connection: its configuration, its runtime state and a
 * set of helpers. Public properties and events wrap private fields, and some setters go through
 * Set methods. RenegotiateCiphers, under a critical section, either updates keys in place (version
 * 32) or resets handshake state and sends a hello request. GenerateExporter derives keying
 * material from the session secrets, choosing the method by version. AssignFromTemplate copies
 * configuration from another server and Reset clears per-connection parameters. Static helpers
 * translate hash codes, encode extensions as type-length-value bytes and pick a signature scheme
 * from the certificate key and the peer's list.
 */
namespace SBSSLServer
{

using System;
using SBSSLCommon;

public partial class TElSSLServer : TElSSLClass
{

	/// <summary>
	/// Requires an active session and a version other than 1; both checks throw before the lock is
	/// taken. The rest runs inside EnterCS, and the finally block releases the lock on every return
	/// or throw.
	/// </summary>
	public void RenegotiateCiphers()
	{
		// Logs only when a dumper exists and its level is not suppressed.
		if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlSuppressed)
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "RenegotiateCiphers", "Start");
		if (!FActive)
			throw new SBSSLCommon.EElSecureServerError("Session closed, cannot renegotiate");
		if (FVersion == 1)
			throw new SBSSLCommon.EElSecureServerError("Unsupported by protocol version");
		EnterCS();
		try
		{
			// Enabled reads FEnabled, so this path needs an enabled connection at version 32.
			// Instead of a new handshake it requires the application-data state, sends a key
			// update request and then switches the outbound keys. The request is sent before the
			// keys change.
			if (Enabled && FVersion == 32)
			{
				if (FServerState != TSBServerState.ssApplicationDataTransfer)
					throw new SBSSLCommon.EElSecureServerError("Invalid protocol state");
				TLS13SendKeyUpdateRequest(true);
				TLS13UpdateOutboundKeys();
				return;
			}
			else
			{
				// Returns to the pre-negotiation state and restarts both handshake digests and the
				// handshake buffer, so the next handshake hashes only its own messages.
				FServerState = TSBServerState.ssBeforeNegotiation;
				FHandshakeMD5.Reset();
				FHandshakeSHA1.Reset();
				InitHandshakeBuffer();
				FRenegotiating = false;
				FStatelessRenegotiating = false;
				FClientCertReceived = false;

				// FVersions is a bit set. Bit 1 together with bit 4 or bit 8, but without bit 2,
				// is rejected. For example 5 (1|4) throws while 7 (1|2|4) passes.
				if ((FVersions & 1) == 1 &&
					((FVersions & 4) == 4 ||
					(FVersions & 8) == 8) &&
				    (FVersions & 2) == 0)
					throw new SBSSLCommon.EElSecureServerError("Invalid SSL version. Please check Versions property.");

				// Bits 2 and 8 without bit 4 are rejected in the same way, so 10 (2|8) throws and
				// 14 (2|4|8) passes.
				if ((FVersions & 2) == 2 &&
					(FVersions & 8) == 8 &&
				    (FVersions & 4) == 0)
					throw new SBSSLCommon.EElSecureServerError("Invalid SSL version. Please check Versions property.");

				FSecureHandshake = true;

				// Drops the spooled handshake bytes and the peer's previous extensions, so those
				// from the next client hello do not mix with stale ones.
				SBUtils.__Global.SetLength(ref FHandshakeSpool, 0);
				FPeerExtensions.Clear();

				// The DTLS counters restart: the incoming sequence goes to -1 and the outgoing one
				// to 0. The cookie is emptied so that none is reused.
				FDTLSIncomingHandshakeMessageSeq = -1;
				FDTLSHandshakeMessageSeq = 0;
				SBUtils.__Global.SetLength(ref FDTLSCookie, 0);
				// With security disabled no handshake is sent. Connection info is set to
				// non-secure and the open-connection notification fires at once.
				if (!FEnabled)
				{
					FConnectionInfo.InitializeNonSecure();
					DoOpenConnection();
				}
				else
				{
					// Version 2 uses the SSL3 hello request. Versions 4, 8 and 16 use the TLS1
					// request, wrapped in a DTLS flight when FUseDTLS is set. Any other version
					// sends nothing.
					if (FVersion == 2)
					{
						SSL3SendServerHelloRequest();
					}
					else
					{
						switch (FVersion)
						{
							case 4:
							case 8:
							case 16:
								{
									// The flight must be opened before the request is queued and
									// flushed afterwards, so the message goes out as one DTLS
									// flight.
									if (FUseDTLS)
										DTLSInitFlight();
									TLS1SendServerHelloRequest();
									if (FUseDTLS)
										DTLSFlushFlight();
									break;
								}
							default:
								{
									break;
								}
						}
					}
				}
				return;
			}
		}
		finally
		{
			LeaveCS();
		}
	}

	/// <summary>
	/// Accepts only another TElSSLServer. FInFiber is cleared before the base class copies the
	/// common settings. Most values then pass through property setters, so the side effects of
	/// SetCertStorage and the other setters apply. Extensions goes through Assign on the existing
	/// object instead of replacing its reference.
	/// </summary>
	public override void AssignFromTemplate(SBSSLCommon.TElSSLClass Tpl)
	{
		if (!(Tpl is TElSSLServer))
			throw new SBSSLCommon.EElSecureServerError("Invalid object type");
		FInFiber = false;
		base.AssignFromTemplate(Tpl);
		FClientAuthentication = (Tpl as TElSSLServer).ClientAuthentication;
		AuthenticationLevel = (Tpl as TElSSLServer).AuthenticationLevel;
		ForceCertificateChain = (Tpl as TElSSLServer).ForceCertificateChain;
		CertStorage = (Tpl as TElSSLServer).CertStorage;
		KeyStorage = (Tpl as TElSSLServer).KeyStorage;
		SessionPool = (Tpl as TElSSLServer).SessionPool;
		ClientCertStorage = (Tpl as TElSSLServer).ClientCertStorage;
		Extensions.Assign((SBSSLCommon.TElCustomSSLExtensions)(Tpl as TElSSLServer).Extensions);
		OnlyWithExtendedMasterSecret = (Tpl as TElSSLServer).OnlyWithExtendedMasterSecret;
		SRPCredentialStore = (Tpl as TElSSLServer).SRPCredentialStore;
		int i;
		{
			// Copies the curve flags at indexes 1 to 30 through the ECCurves indexer.
			int stop0 = 30;
			for (i = 1; i <= stop0; i++)
				this[i] = (Tpl as TElSSLServer)[i];
		}
		{
			// Copies the point flags at indexes 0 to 2.
			int stop1 = 2;
			for (i = 0; i <= stop1; i++)
				this.set_ECPoints(i, (Tpl as TElSSLServer).get_ECPoints(i));
		}
		// These go straight to the fields, so FSetECCurveType is bypassed for the curve type.
		FECCurveType = (Tpl as TElSSLServer).FECCurveType;
		FECParams.Curve = (Tpl as TElSSLServer).FECParams.Curve;
		FMinDHKeyLength = (Tpl as TElSSLServer).FMinDHKeyLength;
		FUseUniqueDHKeys = (Tpl as TElSSLServer).FUseUniqueDHKeys;
		FRemoteSigningParams.Assign((Tpl as TElSSLServer).RemoteSigningParams);
	}

	/// <summary>
	/// After the base reset, clears every key-exchange parameter set for both the server and the
	/// client side. It restores curve type 3 and curve 25101. Both hash fields are set to 32767,
	/// the same value the lookup helpers return for an unknown code.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		FRecordContentType = (byte)0;
		FDHParams.Clear();
		FCertDHParams.Clear();
		FDSSParams.Clear();
		FKeyExchangeDHParams.Clear();
		FSRPParams.Clear();
		FECParams.Clear();
		FECCurveType = 3;
		FECParams.Curve = 25101;
		FClientRSAParams.Clear();
		FClientDSSParams.Clear();
		FClientECParams.Clear();
		FClientCertHashAlgorithm = 32767;
		FClientCertReceived = false;
		// Both extension sets are disabled and then cleared, so no stale extension is sent or
		// treated as received.
		FExtensions.DisableAll();
		FExtensions.Clear();
		FPeerExtensions.DisableAll();
		FPeerExtensions.Clear();
		// Empties the cached hello, the DTLS handshake cache and the stored verify data from the
		// last handshake.
		SBUtils.__Global.SetLength(ref FClientHelloCache, 0);
		SBUtils.__Global.SetLength(ref FDTLSHandshakeCache, 0);
		FCertHashAlgorithm = 32767;
		SBUtils.__Global.SetLength(ref FLastClientVerify, 0);
		SBUtils.__Global.SetLength(ref FLastServerVerify, 0);
	}

/// <summary>
/// Calls GetActiveCipherSuite on each read; the value is not stored.
/// </summary>
public short CipherSuite{
	get{

		return  GetActiveCipherSuite();
	}
}


	/// <summary>
	/// Version 32 derives a secret from the exporter master secret, the label and an empty context.
	/// It then expands that secret under the label "exporter", with the hash of Context, to Len
	/// bytes. Versions 4, 8 and 16 run TLS1PRF over the master secret with a random-based seed.
	/// Other versions return an empty array.
	/// </summary>
	public override byte[] GenerateExporter(byte[] Lbl, byte[] Context, int Len)
	{
		byte[] Seed = null;
		int i;

		byte[] result;
		if (FVersion == 32)
		{
			// The digest of the negotiated cipher suite picks the hash for both the derive step
			// and the expand step. A null Context is hashed as zero bytes.
			i = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1SecureParams.CipherSuite.DigestAlgorithm);
			result = TLS13DeriveSecret(i, FTLS13ExporterMasterSecret, Lbl, SBUtils.__Global.EmptyArray());
			result = HKDFExpandLabel(i, result, SBStrUtils.__Global.StrToUTF8(@"exporter"), SBHashFunction.TElHashFunction.Hash(i, Context, 0, Context != null ? Context.Length : 0), Len);
		}
		else
		{
			switch (FVersion)
			{
				case 4:
				case 8:
				case 16:
					{
						// A non-empty context makes the seed client random (32 bytes), then server
						// random (32 bytes), then a big-endian 2-byte context length, then the
						// context. With 300 bytes Seed[64]=1 and Seed[65]=44, giving a 366-byte
						// seed.
						i = Context != null ? Context.Length : 0;
						if (i > 0)
						{
							SBUtils.__Global.SetLength(ref Seed, 64 + 2);
							SBUtils.__Global.SBMove(FTLS1SecureParams.ClientRandom, 0, Seed, 0, 32);
							SBUtils.__Global.SBMove(FTLS1SecureParams.ServerRandom, 0, Seed, 32, 32);
							Seed[64] = (byte)((i >> 8) & (255));
							Seed[64 + 1] = (byte)((i) & (255));
							// A clone of the master secret is passed to the PRF rather than the
							// field itself.
							result = TLS1PRF(SBUtils.__Global.CloneArray(FTLS1SecureParams.MasterSecret, 0, FTLS1SecureParams.MasterSecret != null ? FTLS1SecureParams.MasterSecret.Length : 0), Lbl, SBUtils.__Global.SBConcatArrays(Seed, Context), Len);
						}
						else
						{
							// With a null or empty context the seed holds only the two randoms, 64
							// bytes, with no length field. A missing context and an empty one
							// therefore give the same output.
							SBUtils.__Global.SetLength(ref Seed, 64);
							SBUtils.__Global.SBMove(FTLS1SecureParams.ClientRandom, 0, Seed, 0, 32);
							SBUtils.__Global.SBMove(FTLS1SecureParams.ServerRandom, 0, Seed, 32, 32);
							result = TLS1PRF(SBUtils.__Global.CloneArray(FTLS1SecureParams.MasterSecret, 0, FTLS1SecureParams.MasterSecret != null ? FTLS1SecureParams.MasterSecret.Length : 0), Lbl, Seed, Len);
						}
						break;
					}
				default:
					{
						result = SBUtils.__Global.EmptyArray();
						break;
					}
			}
		}
		return result;
	}

/// <summary>
/// The indexer is exposed under the name ECCurves and forwards to FGetECCurves and FSetECCurves;
/// AssignFromTemplate walks indexes 1 to 30.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("ECCurves")]
public bool this[int Index]{
	get{

		return  FGetECCurves(Index);
	}
	set{

		FSetECCurves(Index, value);
	}
}

/// <summary>
/// The point flags use a get/set method pair rather than a second indexer.
/// </summary>
public bool get_ECPoints(int Index){

		return  FGetECPoints(Index);
}

public void set_ECPoints(int Index, bool value){

		FSetECPoints(Index, value);
}

/// <summary>
/// Reads come from the field, but writes go through FSetECCurveType.
/// </summary>
public int ECCurveType {
get { return FECCurveType; }
set { FSetECCurveType(value); }
}

/// <summary>
/// Computed by GetSessionID on every read.
/// </summary>
public byte[] SessionID {
get { return GetSessionID(); }
}

public TSBServerState ServerState {
get { return FServerState; }
}

public bool Enabled {
get { return FEnabled; }
set { SetEnabled(value); }
}

public bool ClientAuthentication {
get { return FClientAuthentication; }
set { FClientAuthentication = value; }
}

public TSBAuthenticationLevel AuthenticationLevel {
get { return FAuthenticationLevel; }
set { FAuthenticationLevel = value; }
}

public bool ForceCertificateChain {
get { return FForceCertificateChain; }
set { FForceCertificateChain = value; }
}

public bool IgnoreServerNameExtension {
get { return FIgnoreServerNameExtension; }
set { FIgnoreServerNameExtension = value; }
}

public bool AllowPSKOnly {
get { return FAllowPSKOnly; }
set { FAllowPSKOnly = value; }
}

public bool ForceFullAuthWithPSK {
get { return FForceFullAuthWithPSK; }
set { FForceFullAuthWithPSK = value; }
}

public bool AllowEarlyData {
get { return FAllowEarlyData; }
set { FAllowEarlyData = value; }
}

public uint SessionTicketLifetime {
get { return FSessionTicketLifetime; }
set { FSessionTicketLifetime = value; }
}

/// <summary>
/// Each storage setter goes through its Set method rather than a direct field write.
/// </summary>
public SBCustomCertStorage.TElCustomCertStorage CertStorage {
get { return FCertStorage; }
set { SetCertStorage(value); }
}

public SBCustomCrypto.TElKeyMaterialStorage KeyStorage {
get { return FKeyStorage; }
set { SetKeyStorage(value); }
}

public SBSessionPool.TElSessionPool SessionPool {
get { return FSessionPool; }
set { SetSessionPool(value); }
}

public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage {
get { return FClientCertStorage; }
set { SetClientCertStorage(value); }
}

/// <summary>
/// A read-only reference to the server's own extensions; Reset disables and clears it.
/// </summary>
public SBSSLCommon.TElServerSSLExtensions Extensions {
get { return FExtensions; }
}

/// <summary>
/// The client's extensions; Reset and the renegotiation path both clear them.
/// </summary>
public SBSSLCommon.TElClientSSLExtensions PeerExtensions {
get { return FPeerExtensions; }
}

public bool OnlyWithExtendedMasterSecret {
get { return FOnlyWithExtendedMasterSecret; }
set { FOnlyWithExtendedMasterSecret = value; }
}

public SBSRP.TElSRPCredentialStore SRPCredentialStore {
get { return FSRPCredentialStore; }
set { SetSRPCredentialStore(value); }
}

/// <summary>
/// Each event combines handlers into its private delegate field. Removing the last handler leaves
/// the field null, so code that raises the event must check for null.
/// </summary>
public event TSBServerSrpDbNeededEvent OnGetSrpDb {
	add {
		FSrpDbNeeded = (TSBServerSrpDbNeededEvent) System.Delegate.Combine(FSrpDbNeeded, value);
	}
	remove {
		FSrpDbNeeded = (TSBServerSrpDbNeededEvent) System.Delegate.Remove(FSrpDbNeeded, value);
	}
}

public event TSBServerKeyNeededEvent OnKeyNeeded {
	add {
		FOnKeyNeeded = (TSBServerKeyNeededEvent) System.Delegate.Combine(FOnKeyNeeded, value);
	}
	remove {
		FOnKeyNeeded = (TSBServerKeyNeededEvent) System.Delegate.Remove(FOnKeyNeeded, value);
	}
}

public event SBUtils.TSBCloseConnectionEvent OnCloseConnection {
	add {
		FOnCloseConnection = (SBUtils.TSBCloseConnectionEvent) System.Delegate.Combine(FOnCloseConnection, value);
	}
	remove {
		FOnCloseConnection = (SBUtils.TSBCloseConnectionEvent) System.Delegate.Remove(FOnCloseConnection, value);
	}
}

public event SBSSLCommon.TSBRenegotiationStartEvent OnRenegotiationStart {
	add {
		FOnRenegotiationStart = (SBSSLCommon.TSBRenegotiationStartEvent) System.Delegate.Combine(FOnRenegotiationStart, value);
	}
	remove {
		FOnRenegotiationStart = (SBSSLCommon.TSBRenegotiationStartEvent) System.Delegate.Remove(FOnRenegotiationStart, value);
	}
}

public event TSBCertificateURLsEvent OnCertificateURLs {
	add {
		FOnCertificateURLs = (TSBCertificateURLsEvent) System.Delegate.Combine(FOnCertificateURLs, value);
	}
	remove {
		FOnCertificateURLs = (TSBCertificateURLsEvent) System.Delegate.Remove(FOnCertificateURLs, value);
	}
}

public event TSBServerSessionReusedEvent OnSessionReused {
	add {
		FOnSessionReused = (TSBServerSessionReusedEvent) System.Delegate.Combine(FOnSessionReused, value);
	}
	remove {
		FOnSessionReused = (TSBServerSessionReusedEvent) System.Delegate.Remove(FOnSessionReused, value);
	}
}

public event TSBServerSessionCreatedEvent OnSessionCreated {
	add {
		FOnSessionCreated = (TSBServerSessionCreatedEvent) System.Delegate.Combine(FOnSessionCreated, value);
	}
	remove {
		FOnSessionCreated = (TSBServerSessionCreatedEvent) System.Delegate.Remove(FOnSessionCreated, value);
	}
}

public event SBUtils.TSBDataExEvent OnEarlyData {
	add {
		FOnEarlyData = (SBUtils.TSBDataExEvent) System.Delegate.Combine(FOnEarlyData, value);
	}
	remove {
		FOnEarlyData = (SBUtils.TSBDataExEvent) System.Delegate.Remove(FOnEarlyData, value);
	}
}

public event SBSSLCommon.TSBSSLRemoteDecryptEvent OnRemoteDecrypt {
	add {
		FOnRemoteDecrypt = (SBSSLCommon.TSBSSLRemoteDecryptEvent) System.Delegate.Combine(FOnRemoteDecrypt, value);
	}
	remove {
		FOnRemoteDecrypt = (SBSSLCommon.TSBSSLRemoteDecryptEvent) System.Delegate.Remove(FOnRemoteDecrypt, value);
	}
}

/// <summary>
/// Returns the shared MetaClass.Instance.
/// </summary>
public override SBSSLCommon.TElSSLClass.MetaClass GetMetaClass()
{ return MetaClass.Instance; }

/// <summary>
/// Maps a one-byte wire code from 1 to 6 to an internal hash identifier; any other code gives
/// 32767.
/// </summary>
static int HashAlgorithmFromTLS(byte Alg)
{
    int result;
    switch (Alg)
    {
        case 1:
            {
                result = 28930;
                break;
            }
        case 2:
            {
                result = 28929;
                break;
            }
        case 3:
            {
                result = 28935;
                break;
            }
        case 4:
            {
                result = 28932;
                break;
            }
        case 5:
            {
                result = 28933;
                break;
            }
        case 6:
            {
                result = 28934;
                break;
            }
        default:
            {
                result= 32767;
                break;
            }
    }
    return result;
}

/// <summary>
/// Sets Server on the extension before reading ExtensionData. The output is a 2-byte big-endian
/// type, a 2-byte length, then the data. Type 16 with 3 data bytes yields 00 10 00 03 followed by
/// the data, 7 bytes in all. Null data yields only the 4-byte header with length zero. Only the low
/// 16 bits of the type and the length are written.
/// </summary>
static byte[] BuildExtension(ref SBSSLServer.TElSSLServer.TExtensionsContext a, SBSSLCommon.TElCustomSSLExtension Extension)
{
    byte[] result;
    byte[] ExtData;
    int Length;
    Extension.Server = true;
    ExtData = Extension.ExtensionData;
    Length = ExtData != null ? ExtData.Length : 0;
    result = new byte[Length + 4];
    result[0] = (byte)((Extension.ExtensionType >> 8) & (255));
    result[0 + 1] = (byte)((Extension.ExtensionType) & (255));
    result[0 + 2] = (byte)((Length >> 8) & (255));
    result[0 + 3] = (byte)((Length) & (255));
    SBUtils.__Global.SBMove(ExtData, 0, result, 4, Length);
    ExtData = null;
    return result;
}

/// <summary>
/// Grows a.Extensions by the length of ExtData and copies the data to the end. A null or empty
/// ExtData leaves the contents unchanged.
/// </summary>
static void AppendExtension(ref SBSSLServer.TElSSLServer.TExtensionsContext a, byte[] ExtData)
{
    int i;
    i = a.Extensions != null ? a.Extensions.Length : 0;
    SBUtils.__Global.SetLength(ref a.Extensions, i + (ExtData != null ? ExtData.Length : 0));
    SBUtils.__Global.SBMove(ExtData, 0, a.Extensions, i, ExtData != null ? ExtData.Length : 0);
}

/// <summary>
/// The inverse of the lookup above: 28932 gives 4, and 4 maps back to 28932. An unknown identifier
/// gives 0 rather than 32767.
/// </summary>
static byte TLSHashFromAlgorithm(int SbbAlg)
{
    byte result;
    switch (SbbAlg)
    {
        case 28930:
            {
                result = 1;
                break;
            }
        case 28929:
            {
                result = 2;
                break;
            }
        case 28935:
            {
                result = 3;
                break;
            }
        case 28932:
            {
                result = 4;
                break;
            }
        case 28933:
            {
                result = 5;
                break;
            }
        case 28934:
            {
                result = 6;
                break;
            }
        default:
            {
                result = (byte)0;
                break;
            }
    }
    return result;
}

/// <summary>
/// The same table as HashAlgorithmFromTLS, taking an int instead of a byte.
/// </summary>
static int HashAlgorithmFromTLSCode(int TlsAlg)
{
    int result;
    switch (TlsAlg)
    {
        case 1:
            {
                result = 28930;
                break;
            }
        case 2:
            {
                result = 28929;
                break;
            }
        case 3:
            {
                result = 28935;
                break;
            }
        case 4:
            {
                result = 28932;
                break;
            }
        case 5:
            {
                result = 28933;
                break;
            }
        case 6:
            {
                result = 28934;
                break;
            }
        default:
            {
                result= 32767;
                break;
            }
    }
    return result;
}

/// <summary>
/// Returns false when the peer's signature algorithms extension is not enabled. Otherwise it scans
/// the TLS13Algorithms entries in order for an exact match.
/// </summary>
static bool PeerSupportsSignatureScheme(ref SBSSLServer.TElSSLServer.TSignatureSchemeContext a, int Alg)
{
    bool result;
    int i;
    result = false;
    if (!a.Server.FPeerExtensions.SignatureAlgorithms.Enabled)
    {
        return result;
    }
    {
        int stop3 = a.Server.FPeerExtensions.SignatureAlgorithms.Count - 1;
        for (i = 0; i <= stop3; i++)
        {
            if (a.Server.FPeerExtensions.SignatureAlgorithms.get_TLS13Algorithms(i) == Alg)
            {
                result = true;
                break;
            }
        }
    }
    return result;
}

/// <summary>
/// Outputs start at -1, 32767, 32767, false and 0, so a key type or curve that matches no branch
/// returns -1 with those defaults. Every matched branch also writes the signature algorithm of the
/// server's cipher suite, which is a side effect on shared state.
/// </summary>
static int SelectSignatureScheme(ref SBSSLServer.TElSSLServer.TSignatureSchemeContext a, ref int PKAlg, ref int HashAlg, ref bool PssMode, ref int ECCurve)
{
    int result;
    result = -1;
    PssMode = false;
    HashAlg = 32767;
    PKAlg = 32767;
    ECCurve = 0;
    // For key id 0 the peer's list is tried from 2054 down to 513; the first three set PssMode. If
    // nothing matches, including when the peer sent no list, 1025 is used anyway.
    if (SBX509.__Global.CertAlgorithmId(a.Cert.PublicKeyAlgorithm) == 0)
    {
        if (PeerSupportsSignatureScheme(ref a, 2054))
        {
            result = 2054;
            HashAlg = 28934;
            PKAlg = 29697;
            PssMode = true;
        }
        else if (PeerSupportsSignatureScheme(ref a, 2053))
        {
            result = 2053;
            HashAlg = 28933;
            PKAlg = 29697;
            PssMode = true;
        }
        else if (PeerSupportsSignatureScheme(ref a, 2052))
        {
            result = 2052;
            HashAlg = 28932;
            PKAlg = 29697;
            PssMode = true;
        }
        else if (PeerSupportsSignatureScheme(ref a, 1537))
        {
            result = 1537;
            HashAlg = 28934;
            PKAlg = 29697;
        }
        else if (PeerSupportsSignatureScheme(ref a, 1281))
        {
            result = 1281;
            HashAlg = 28933;
            PKAlg = 29697;
        }
        else if (PeerSupportsSignatureScheme(ref a, 1025))
        {
            result = 1025;
            HashAlg = 28932;
            PKAlg = 29697;
        }
        else if (PeerSupportsSignatureScheme(ref a, 513))
        {
            result = 513;
            HashAlg = 28929;
            PKAlg = 29697;
        }
        else
        {
            result = 1025;
            HashAlg = 28932;
            PKAlg = 29697;
        }
        a.Server.FTLS1SecureParams.CipherSuite.SignatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saRSA;
    }
    else if (SBX509.__Global.CertAlgorithmId(a.Cert.PublicKeyAlgorithm) == 11)
    {
        // For key id 11 only the three PSS schemes are tried, with 2052 as the fallback. Every
        // choice sets PssMode.
        if (PeerSupportsSignatureScheme(ref a, 2065))
        {
            result = 2065;
            HashAlg = 28934;
            PKAlg = 29697;
            PssMode = true;
        }
        else if (PeerSupportsSignatureScheme(ref a, 2064))
        {
            result = 2064;
            HashAlg = 28933;
            PKAlg = 29697;
            PssMode = true;
        }
        else if (PeerSupportsSignatureScheme(ref a, 2057))
        {
            result = 2057;
            HashAlg = 28932;
            PKAlg = 29697;
            PssMode = true;
        }
        else
        {
            result = 2052;
            HashAlg = 28932;
            PKAlg = 29697;
            PssMode = true;
        }
        a.Server.FTLS1SecureParams.CipherSuite.SignatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saRSA;
    }
    else if (a.Cert.KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial)
    {
        // EC keys choose the scheme from their curve alone, without checking the peer's list. A
        // curve other than 25101, 25102 or 25103 keeps result -1, yet the signature algorithm is
        // still set to ECDSA.
        if ((a.Cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve == 25101)
        {
            result = 1027;
            PKAlg = 29702;
            HashAlg = 28932;
            ECCurve = 25101;
        }
        else if ((a.Cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve == 25102)
        {
            result = 1283;
            PKAlg = 29702;
            HashAlg = 28933;
            ECCurve = 25102;
        }
        else if ((a.Cert.KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve == 25103)
        {
            result = 1539;
            PKAlg = 29702;
            HashAlg = 28934;
            ECCurve = 25103;
        }
        a.Server.FTLS1SecureParams.CipherSuite.SignatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saECDSA;
    }
    else if (a.Cert.KeyMaterial is SBPublicKeyCrypto.TElEdDSAKeyMaterial)
    {
        // EdDSA keys choose 2055 or 2056 by certificate algorithm id 88 or 89. The signature
        // algorithm is set to ECDSA here as well, even when neither id matches.
        if (SBX509.__Global.CertAlgorithmId(a.Cert.PublicKeyAlgorithm) == 88)
        {
            result = 2055;
            PKAlg = 29707;
            HashAlg = 28934;
            ECCurve = 25167;
        }
        else if (SBX509.__Global.CertAlgorithmId(a.Cert.PublicKeyAlgorithm) == 89)
        {
            result = 2056;
            PKAlg = 29707;
            HashAlg = 28934;
            ECCurve = 25168;
        }
        a.Server.FTLS1SecureParams.CipherSuite.SignatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saECDSA;
    }
    return result;
}

}

}
