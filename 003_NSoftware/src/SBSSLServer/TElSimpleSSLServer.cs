/*
 * Configures and drives an SSL/TLS server on top of a TCP server, keeping settings that are passed
 * on to per-connection thread objects. Settings include cipher-suite switches with priorities,
 * compression choices, elliptic-curve and point-format choices held in a shared extensions object,
 * certificate, key, session and SRP stores, and a set of multicast events. Activation first makes
 * sure a certificate exists when TLS is wanted and the certificate storage is empty.
 * CreateSessionThread gives each accepted connection a TElSimpleSSLServerThread. SendData,
 * SendKeepAlive and GetConnectionInfo find that thread by connection ID under a shared read lock
 * and hand the call to it. Destroy frees only the objects this instance created or owns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Net.Sockets;
using SBUtils;
using SBTypes;
using SBConstants;
using SBStrUtils;
using TypInfo;
using SBTCPServer;
using SBServerSocket;
using SBSSLCommon;
using SBMessages;
using SBSSLConstants;
using SBX509;
using SBBufferStream;
using SBHandshakeRecords;
using SBSignatureRecord;
using SBPublicKeyCrypto;
using SBPEM;
using SBRSA;
using SBDSA;
using SBBinaryReaders;
using SBDH;
using SBECL;
using SBTLSPRF;
using SBKeyMaterialPRF;
using SBSSLX509Utils;
using SBHashFunction;
using SBSHA;
using SBMD5;
using SBInternetUtils;
using SBAlgorithmValidation;
using SBCustomCrypto;
using SBSRP;
using SBBigIntegerMath;
using SBSingleList;
using SBRandom;
using SBSharedResource;
using SBCustomCertStorage;
using SBCRC32;
using SBX509Ex;
using SBSessionPool;

namespace SBSSLServer
{
public class TElSimpleSSLServer : TElTCPServer
{
	/// <summary>
	/// Name passed to the sample certificate generated by EnsureKeysReady; starts as an empty
	/// string.
	/// </summary>
	protected internal string FCommonName;
	protected internal bool FUseTLS;
	protected internal TElCustomCertStorage FCertStorage;
	/// <summary>
	/// True only while FCertStorage is the TElMemoryCertStorage created in the constructor; Destroy
	/// frees the storage only in that case, so a storage assigned from outside stays the caller's
	/// to free.
	/// </summary>
	protected internal bool FOwnCertStorage;
	/// <summary>
	/// No code in this class reads or writes this field.
	/// </summary>
	protected internal short FCompressionAlgorithm;
	/// <summary>
	/// Two switches indexed 0 and 1; the accessors reject any other index.
	/// </summary>
	protected internal bool[] FCompressionAlgorithms;
	/// <summary>
	/// One switch per cipher-suite index, sized to 242 in the constructor, so valid indices run
	/// from 0 to 241.
	/// </summary>
	protected internal TElBits FCipherSuites;
	/// <summary>
	/// Runs parallel to FCipherSuites with the same 242 indices; a priority is stored independently
	/// of whether the suite is switched on.
	/// </summary>
	protected internal int[] FCipherSuitePriorities;
	protected internal short FVersions;
	protected internal TSBRenegotiationAttackPreventionMode FRenegotiationAttackPreventionMode;
	protected internal bool FClientAuthentication;
	protected internal TElKeyMaterialStorage FKeyStorage;
	protected internal TElSessionPool FSessionPool;
	protected internal TElCustomCertStorage FClientCertStorage;
	protected internal bool FForceCertificateChain;
	protected internal bool FIgnoreServerNameExtension;
	protected internal bool FForceFullAuthWithPSK;
	protected internal TSBAuthenticationLevel FAuthenticationLevel;
	protected internal short FOptions;
	protected internal bool FAllowPSKOnly;
	protected internal uint FSessionTicketLifetime;
	protected internal bool FOnlyWithExtendedMasterSecret;
	protected internal TSBSSLPredefinedConfiguration FConfiguration;
	/// <summary>
	/// Holds the EC curve and point-format settings reached through SetECCurves, SetECPoints and
	/// their getters, plus the StrictCertRequest flag set in the constructor; created in the
	/// constructor and freed in Destroy.
	/// </summary>
	protected internal TElServerSSLExtensions FExtensions;

	protected internal TElRemoteSigningParams FRemoteSigningParams;
	protected internal TSBErrorEvent FOnSSLError;
	protected internal TSBServerKeyNeededEvent FOnKeyNeeded;
	protected internal TSBRenegotiationStartEvent FOnRenegotiationStart;
	protected internal TSBCertificateURLsEvent FOnCertificateURLs;
	protected internal TSBServerSessionReusedEvent FOnSessionReused;
	protected internal TSBServerSessionCreatedEvent FOnSessionCreated;
	protected internal TSBDataEvent FOnData;
	protected internal TSBCertificateValidateEvent FOnCertificateValidate;
	protected internal TNotifyEvent FOnCiphersNegotiated;
	protected internal TSBExtensionsReceivedEvent FOnExtensionsReceived;
	protected internal TSBExtensionsPreparedEvent FOnExtensionsPrepared;
	protected internal TSBSimpleSSLServerDataEvent FOnDataFromClient;
	protected internal TSBSimpleSSLServerRemoteSignEvent FOnRemoteSign;
	protected internal TSBSimpleSSLServerRemoteDecryptEvent FOnRemoteDecrypt;
	/// <summary>
	/// Kept within 1 to 3 by SetECCurveType; the constructor starts it at 3.
	/// </summary>
	protected internal int FECCurveType;
	protected internal TElSRPCredentialStore FSRPCredentialStore;
	/// <summary>
	/// Backing delegate for the OnGetSrpDb event, whose name differs from this field's.
	/// </summary>
	protected internal TSBServerSrpDbNeededEvent FSRPDbNeeded;

	/// <summary>
	/// Stores the reference only; Destroy does not free this store, so its lifetime stays with the
	/// caller.
	/// </summary>
	protected internal void SetSRPCredentialStore(TElSRPCredentialStore Value)
	{
		FSRPCredentialStore = Value;
	}

	/// <summary>
	/// Clearing FOwnCertStorage means Destroy will not free the new storage. A later SetCertStorage
	/// call does not restore ownership.
	/// </summary>
	protected internal void SetCertStorage(TElCustomCertStorage Storage)
	{
		FCertStorage = Storage;
		FOwnCertStorage = false;
	}

	/// <summary>
	/// Plain reference assignment; Destroy never frees the key storage.
	/// </summary>
	protected internal void SetKeyStorage(TElKeyMaterialStorage Storage)
	{
		FKeyStorage = Storage;
	}

	/// <summary>
	/// Plain reference assignment; Destroy never frees the session pool.
	/// </summary>
	protected internal void SetSessionPool(TElSessionPool SessionPool)
	{
		FSessionPool = SessionPool;
	}

	/// <summary>
	/// Plain reference assignment; Destroy never frees the client certificate storage.
	/// </summary>
	protected internal void SetClientCertStorage(TElCustomCertStorage Storage)
	{
		FClientCertStorage = Storage;
	}

	/// <summary>
	/// Fills an empty certificate storage with a generated sample TLS server certificate named
	/// after FCommonName. Nothing happens when UseTLS is false, when the storage is null, or when
	/// it already holds at least one certificate, so a caller-supplied certificate is never
	/// replaced.
	/// </summary>
	protected internal virtual void EnsureKeysReady()
	{
		if (UseTLS && FCertStorage != null && FCertStorage.Count == 0)
		{
			TElX509CertificateEx Cert = new TElX509CertificateEx(null);
			try
			{
				Cert.GenerateSampleForTLSServer(FCommonName);
				FCertStorage.Add(Cert, true);
			}
			finally
			{
				// The local certificate object is released in the finally block, whether
				// generation and Add succeed or throw.
				object Obj = Cert;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Cert = null;
			}
		}
	}

	/// <summary>
	/// Each accepted connection gets this thread type. SendData, SendKeepAlive and
	/// GetConnectionInfo cast back to it with "as", so a thread of any other type would surface
	/// there as a "Wrong connection ID" error.
	/// </summary>
	protected internal override TElTCPServerClientThread CreateSessionThread()
	{
		TElTCPServerClientThread result;
		result = new TElSimpleSSLServerThread();
		return result;
	}

	/// <summary>
	/// Key preparation runs before the base activation, so a sample certificate is in place before
	/// the server goes live. Deactivation skips it and goes straight to the base class.
	/// </summary>
	protected internal override void SetActive(bool Value)
	{
		if (Value)
		{
			EnsureKeysReady();
		}

		base.SetActive(Value);
	}

	public bool GetCipherSuite(short Index)
	{
		bool result;
		// The upper bound matches the 242 entries created in the constructor; index 242 or higher
		// throws before any array access.
		if (Index > 241)
		{
			throw new EElSimpleSSLServerError(string.Format("Invalid cipher suite index [{0}]", Index));
		}

		result = FCipherSuites[Index];
		return result;
	}

	public void SetCipherSuite(short Index, bool Value)
	{
		if (Index > 241)
		{
			throw new EElSimpleSSLServerError(string.Format("Invalid cipher suite index [{0}]", Index));
		}

		FCipherSuites[Index] = Value;
	}

	/// <summary>
	/// Reads the stored priority, which the constructor sets to a value from 0 to 5. Any index not
	/// listed there keeps 0.
	/// </summary>
	public int GetCipherSuitePriority(short Index)
	{
		int result;
		if (Index > 241)
		{
			throw new EElSimpleSSLServerError(string.Format("Invalid cipher suite index [{0}]", Index));
		}

		result = FCipherSuitePriorities[Index];
		return result;
	}

	public void SetCipherSuitePriority(short Index, int Value)
	{
		if (Index > 241)
		{
			throw new EElSimpleSSLServerError(string.Format("Invalid cipher suite index [{0}]", Index));
		}

		FCipherSuitePriorities[Index] = Value;
	}

	/// <summary>
	/// Only indices 0 and 1 are accepted, matching the two-element array made in the constructor;
	/// -1 or 2 throws with the index in the message.
	/// </summary>
	public bool GetCompressionAlgorithms(short Index)
	{
		bool result;
		if (Index < 0 || Index > 1)
		{
			throw new EElSimpleSSLServerError(string.Format("Invalid compression algorithm index [{0}]", Index));
		}

		result = FCompressionAlgorithms[Index];
		return result;
	}

	public void SetCompressionAlgorithms(short Index, bool Value)
	{
		if (Index < 0 || Index > 1)
		{
			throw new EElSimpleSSLServerError(string.Format("Invalid compression algorithm index [{0}]", Index));
		}

		FCompressionAlgorithms[Index] = Value;
	}

	/// <summary>
	/// Besides toggling one curve, every call fixes the curves extension's type code at 10 and
	/// switches the extension on, even when the call disables a curve.
	/// </summary>
	public void SetECCurves(int Index, bool Enabled)
	{
		FExtensions.ECCurves.SetCurves(Index, Enabled);
		FExtensions.ECCurves.ExtensionType = 10;
		FExtensions.ECCurves.Enabled = true;
	}

	/// <summary>
	/// The index is narrowed to a byte before it reaches the point-type list. Like SetECCurves,
	/// every call fixes the type code, here to 11, and switches the extension on.
	/// </summary>
	public void SetECPoints(int Index, bool Enabled)
	{
		FExtensions.ECPoints.SetPointType((byte)(Index), Enabled);
		FExtensions.ECPoints.ExtensionType = 11;
		FExtensions.ECPoints.Enabled = true;
	}

	/// <summary>
	/// Out-of-range values are not rejected; they fall back to 3. For example, 0 or 5 stores 3,
	/// while 2 stores 2.
	/// </summary>
	public void SetECCurveType(int Value)
	{
		if (Value < 1 || Value > 3)
		{
			FECCurveType = 3;
		}
		else
		{
			FECCurveType = Value;
		}
	}

	/// <summary>
	/// Reports the curve flag whether or not the curves extension itself is enabled.
	/// </summary>
	public bool GetECCurves(int Index)
	{
		bool result;
		result = FExtensions.ECCurves.IsCurveEnabled(Index);
		return result;
	}

	/// <summary>
	/// Unlike GetECCurves, this checks whether the point-format extension is enabled. After
	/// construction the extension is off, so every index reads false until some SetECPoints call
	/// turns it on again.
	/// </summary>
	public bool GetECPoints(int Index)
	{
		bool result;
		if (FExtensions.ECPoints.Enabled)
		{
			result = FExtensions.ECPoints.GetPointType((byte)(Index));
		}
		else
		{
			result = false;
		}

		return result;
	}

	/// <summary>
	/// Builds the default configuration. Every cipher suite is first switched on and given priority
	/// 0. Selected indices then get priorities 1 to 5, and a long list is switched back off.
	/// Finally the EC curve and point choices are filled in and the extensions disabled.
	/// </summary>
	public TElSimpleSSLServer() : base()
	{
		int i;
		int cnt;
		FCommonName = "";
		FUseTLS = false;
		FOptions = 0;
		// Size must be set before the loop below, which writes indices 0 to 241.
		FCipherSuites = new TElBits();
		FCipherSuites.Size = 242;
		FRenegotiationAttackPreventionMode = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmCompatible;
		FExtensions = new TElServerSSLExtensions();
		FConfiguration = SBSSLCommon.TSBSSLPredefinedConfiguration.spcDefault;
		FExtensions.StrictCertRequest = false;
		// The built-in memory storage is owned here, so Destroy frees it unless SetCertStorage
		// replaces it.
		FOwnCertStorage = true;
		FCertStorage = new TElMemoryCertStorage();
		FRemoteSigningParams = new TElRemoteSigningParams();
		cnt = 241;
		for (i = 0; i <= cnt; i++)
		{
			FCipherSuites[i] = true;
		}

		// The priority array is allocated with the same 242 entries as the switch set, so one
		// index addresses both.
		SBUtils.__Global.SetLength(ref FCipherSuitePriorities, 242);
		cnt = 241;
		for (i = 0; i <= cnt; i++)
		{
			FCipherSuitePriorities[i] = 0;
		}

		// Priorities are assigned independently of the on/off switches. For example, index 30 gets
		// priority 1 here but is switched off further down, so a nonzero priority alone does not
		// enable a suite.
		FCipherSuitePriorities[30] = 1;
		FCipherSuitePriorities[31] = 1;
		FCipherSuitePriorities[32] = 1;
		FCipherSuitePriorities[33] = 1;
		FCipherSuitePriorities[34] = 1;
		FCipherSuitePriorities[35] = 1;
		FCipherSuitePriorities[36] = 1;
		FCipherSuitePriorities[37] = 1;
		FCipherSuitePriorities[38] = 1;
		FCipherSuitePriorities[39] = 1;
		FCipherSuitePriorities[40] = 1;
		FCipherSuitePriorities[41] = 1;
		FCipherSuitePriorities[42] = 1;
		FCipherSuitePriorities[43] = 1;
		FCipherSuitePriorities[73] = 1;
		FCipherSuitePriorities[49] = 1;

		FCipherSuitePriorities[55] = 1;
		FCipherSuitePriorities[104] = 1;
		FCipherSuitePriorities[105] = 1;
		FCipherSuitePriorities[106] = 1;
		FCipherSuitePriorities[107] = 1;
		FCipherSuitePriorities[119] = 1;
		FCipherSuitePriorities[120] = 1;
		FCipherSuitePriorities[131] = 1;
		FCipherSuitePriorities[132] = 1;
		FCipherSuitePriorities[172] = 1;

		FCipherSuitePriorities[197] = 1;
		FCipherSuitePriorities[198] = 1;
		FCipherSuitePriorities[178] = 1;

		FCipherSuitePriorities[3] = 2;
		FCipherSuitePriorities[5] = 2;
		FCipherSuitePriorities[6] = 2;
		FCipherSuitePriorities[8] = 2;
		FCipherSuitePriorities[10] = 2;
		FCipherSuitePriorities[7] = 2;
		FCipherSuitePriorities[9] = 2;
		FCipherSuitePriorities[11] = 2;
		FCipherSuitePriorities[14] = 2;
		FCipherSuitePriorities[15] = 2;
		FCipherSuitePriorities[18] = 2;
		FCipherSuitePriorities[19] = 2;
		FCipherSuitePriorities[22] = 2;
		FCipherSuitePriorities[23] = 2;
		FCipherSuitePriorities[26] = 2;
		FCipherSuitePriorities[27] = 2;
		FCipherSuitePriorities[57] = 2;
		FCipherSuitePriorities[61] = 2;
		FCipherSuitePriorities[65] = 2;
		FCipherSuitePriorities[74] = 2;
		FCipherSuitePriorities[75] = 2;
		FCipherSuitePriorities[76] = 2;
		FCipherSuitePriorities[84] = 2;
		FCipherSuitePriorities[89] = 2;
		FCipherSuitePriorities[94] = 2;
		FCipherSuitePriorities[99] = 2;

		FCipherSuitePriorities[4] = 2;
		FCipherSuitePriorities[56] = 2;
		FCipherSuitePriorities[60] = 2;
		FCipherSuitePriorities[64] = 2;

		FCipherSuitePriorities[44] = 3;
		FCipherSuitePriorities[45] = 3;
		FCipherSuitePriorities[46] = 3;
		FCipherSuitePriorities[47] = 3;
		FCipherSuitePriorities[48] = 3;
		FCipherSuitePriorities[50] = 3;
		FCipherSuitePriorities[51] = 3;
		FCipherSuitePriorities[52] = 3;
		FCipherSuitePriorities[53] = 3;
		FCipherSuitePriorities[54] = 3;
		FCipherSuitePriorities[58] = 3;
		FCipherSuitePriorities[59] = 3;
		FCipherSuitePriorities[62] = 3;
		FCipherSuitePriorities[63] = 3;
		FCipherSuitePriorities[66] = 3;
		FCipherSuitePriorities[67] = 3;
		FCipherSuitePriorities[68] = 3;
		FCipherSuitePriorities[69] = 3;
		FCipherSuitePriorities[70] = 3;
		FCipherSuitePriorities[71] = 3;
		FCipherSuitePriorities[72] = 3;
		FCipherSuitePriorities[77] = 3;
		FCipherSuitePriorities[78] = 3;
		FCipherSuitePriorities[79] = 3;
		FCipherSuitePriorities[80] = 3;
		FCipherSuitePriorities[81] = 3;
		FCipherSuitePriorities[82] = 3;

		FCipherSuitePriorities[16] = 3;
		FCipherSuitePriorities[17] = 3;
		FCipherSuitePriorities[20] = 3;
		FCipherSuitePriorities[21] = 3;
		FCipherSuitePriorities[85] = 3;
		FCipherSuitePriorities[86] = 3;
		FCipherSuitePriorities[87] = 3;
		FCipherSuitePriorities[90] = 3;
		FCipherSuitePriorities[91] = 3;
		FCipherSuitePriorities[92] = 3;
		FCipherSuitePriorities[95] = 3;
		FCipherSuitePriorities[96] = 3;
		FCipherSuitePriorities[97] = 3;
		FCipherSuitePriorities[100] = 3;
		FCipherSuitePriorities[101] = 3;
		FCipherSuitePriorities[102] = 3;

		FCipherSuitePriorities[12] = 3;
		FCipherSuitePriorities[13] = 3;
		FCipherSuitePriorities[24] = 3;
		FCipherSuitePriorities[25] = 3;
		FCipherSuitePriorities[28] = 3;
		FCipherSuitePriorities[29] = 3;
		FCipherSuitePriorities[109] = 4;
		FCipherSuitePriorities[110] = 4;
		FCipherSuitePriorities[111] = 4;
		FCipherSuitePriorities[112] = 4;
		FCipherSuitePriorities[115] = 4;
		FCipherSuitePriorities[116] = 4;
		FCipherSuitePriorities[135] = 4;
		FCipherSuitePriorities[136] = 4;
		FCipherSuitePriorities[139] = 4;
		FCipherSuitePriorities[140] = 4;
		FCipherSuitePriorities[155] = 4;
		FCipherSuitePriorities[156] = 4;
		FCipherSuitePriorities[163] = 4;
		FCipherSuitePriorities[164] = 4;

		FCipherSuitePriorities[121] = 4;
		FCipherSuitePriorities[122] = 4;
		FCipherSuitePriorities[125] = 4;
		FCipherSuitePriorities[126] = 4;
		FCipherSuitePriorities[129] = 4;
		FCipherSuitePriorities[130] = 4;
		FCipherSuitePriorities[143] = 4;
		FCipherSuitePriorities[144] = 4;
		FCipherSuitePriorities[147] = 4;
		FCipherSuitePriorities[148] = 4;
		FCipherSuitePriorities[149] = 4;
		FCipherSuitePriorities[150] = 4;
		FCipherSuitePriorities[153] = 4;
		FCipherSuitePriorities[154] = 4;
		FCipherSuitePriorities[207] = 4;
		FCipherSuitePriorities[208] = 4;
		FCipherSuitePriorities[211] = 4;
		FCipherSuitePriorities[212] = 4;
		FCipherSuitePriorities[213] = 4;
		FCipherSuitePriorities[214] = 4;
		FCipherSuitePriorities[217] = 4;
		FCipherSuitePriorities[218] = 4;
		FCipherSuitePriorities[221] = 4;
		FCipherSuitePriorities[222] = 4;
		FCipherSuitePriorities[223] = 4;
		FCipherSuitePriorities[224] = 4;
		FCipherSuitePriorities[167] = 4;
		FCipherSuitePriorities[168] = 4;
		FCipherSuitePriorities[169] = 4;
		FCipherSuitePriorities[173] = 4;
		FCipherSuitePriorities[174] = 4;
		FCipherSuitePriorities[175] = 4;
		FCipherSuitePriorities[181] = 4;
		FCipherSuitePriorities[182] = 4;
		FCipherSuitePriorities[185] = 4;
		FCipherSuitePriorities[186] = 4;
		FCipherSuitePriorities[187] = 4;
		FCipherSuitePriorities[188] = 4;
		FCipherSuitePriorities[191] = 4;
		FCipherSuitePriorities[192] = 4;
		FCipherSuitePriorities[195] = 4;
		FCipherSuitePriorities[196] = 4;
		FCipherSuitePriorities[201] = 4;
		FCipherSuitePriorities[202] = 4;
		FCipherSuitePriorities[205] = 4;
		FCipherSuitePriorities[206] = 4;

		FCipherSuitePriorities[159] = 5;
		FCipherSuitePriorities[160] = 5;
		FCipherSuitePriorities[137] = 5;
		FCipherSuitePriorities[138] = 5;
		FCipherSuitePriorities[133] = 5;
		FCipherSuitePriorities[134] = 5;
		FCipherSuitePriorities[117] = 5;
		FCipherSuitePriorities[118] = 5;
		FCipherSuitePriorities[113] = 5;
		FCipherSuitePriorities[114] = 5;
		FCipherSuitePriorities[123] = 5;
		FCipherSuitePriorities[124] = 5;
		FCipherSuitePriorities[127] = 5;
		FCipherSuitePriorities[128] = 5;
		FCipherSuitePriorities[141] = 5;
		FCipherSuitePriorities[142] = 5;
		FCipherSuitePriorities[145] = 5;
		FCipherSuitePriorities[146] = 5;
		FCipherSuitePriorities[151] = 5;
		FCipherSuitePriorities[152] = 5;
		FCipherSuitePriorities[209] = 5;
		FCipherSuitePriorities[210] = 5;
		FCipherSuitePriorities[215] = 5;
		FCipherSuitePriorities[216] = 5;
		FCipherSuitePriorities[219] = 5;
		FCipherSuitePriorities[220] = 5;
		FCipherSuitePriorities[225] = 5;
		FCipherSuitePriorities[226] = 5;
		FCipherSuitePriorities[170] = 5;
		FCipherSuitePriorities[171] = 5;
		FCipherSuitePriorities[176] = 5;
		FCipherSuitePriorities[177] = 5;
		FCipherSuitePriorities[179] = 5;
		FCipherSuitePriorities[180] = 5;
		FCipherSuitePriorities[183] = 5;
		FCipherSuitePriorities[184] = 5;
		FCipherSuitePriorities[189] = 5;
		FCipherSuitePriorities[190] = 5;
		FCipherSuitePriorities[193] = 5;
		FCipherSuitePriorities[194] = 5;
		FCipherSuitePriorities[199] = 5;
		FCipherSuitePriorities[200] = 5;
		FCipherSuitePriorities[203] = 5;
		FCipherSuitePriorities[204] = 5;
		FCipherSuitePriorities[237] = 5;
		FCipherSuitePriorities[238] = 5;
		FCipherSuitePriorities[239] = 5;

		// From here on, suites are switched off after all 242 were enabled above. Indices not
		// named below, such as 11, stay on. Indices 42 and 43 are cleared twice, which leaves them
		// off either way.
		FCipherSuites[0] = false;
		FCipherSuites[1] = false;
		FCipherSuites[2] = false;

		FCipherSuites[227] = false;
		FCipherSuites[228] = false;
		FCipherSuites[229] = false;
		FCipherSuites[7] = false;
		FCipherSuites[6] = false;

		FCipherSuites[56] = false;
		FCipherSuites[57] = false;
		FCipherSuites[58] = false;
		FCipherSuites[59] = false;
		FCipherSuites[60] = false;
		FCipherSuites[61] = false;
		FCipherSuites[62] = false;
		FCipherSuites[63] = false;
		FCipherSuites[64] = false;
		FCipherSuites[65] = false;
		FCipherSuites[66] = false;
		FCipherSuites[67] = false;

		FCipherSuites[149] = false;
		FCipherSuites[150] = false;
		FCipherSuites[151] = false;
		FCipherSuites[152] = false;
		FCipherSuites[153] = false;
		FCipherSuites[154] = false;
		FCipherSuites[155] = false;
		FCipherSuites[156] = false;
		FCipherSuites[159] = false;
		FCipherSuites[160] = false;
		FCipherSuites[163] = false;
		FCipherSuites[164] = false;
		FCipherSuites[207] = false;
		FCipherSuites[208] = false;
		FCipherSuites[209] = false;
		FCipherSuites[210] = false;
		FCipherSuites[211] = false;
		FCipherSuites[212] = false;
		FCipherSuites[213] = false;
		FCipherSuites[214] = false;
		FCipherSuites[215] = false;
		FCipherSuites[216] = false;
		FCipherSuites[217] = false;
		FCipherSuites[218] = false;
		FCipherSuites[219] = false;
		FCipherSuites[220] = false;
		FCipherSuites[221] = false;
		FCipherSuites[222] = false;
		FCipherSuites[223] = false;
		FCipherSuites[224] = false;
		FCipherSuites[225] = false;
		FCipherSuites[226] = false;

		FCipherSuites[68] = false;
		FCipherSuites[69] = false;
		FCipherSuites[70] = false;
		FCipherSuites[71] = false;
		FCipherSuites[72] = false;
		FCipherSuites[73] = false;
		FCipherSuites[74] = false;
		FCipherSuites[75] = false;
		FCipherSuites[76] = false;
		FCipherSuites[77] = false;
		FCipherSuites[78] = false;
		FCipherSuites[79] = false;
		FCipherSuites[80] = false;
		FCipherSuites[81] = false;
		FCipherSuites[82] = false;

		FCipherSuites[14] = false;
		FCipherSuites[16] = false;
		FCipherSuites[17] = false;
		FCipherSuites[30] = false;
		FCipherSuites[31] = false;
		FCipherSuites[32] = false;
		FCipherSuites[33] = false;
		FCipherSuites[34] = false;
		FCipherSuites[42] = false;
		FCipherSuites[43] = false;
		FCipherSuites[45] = false;
		FCipherSuites[46] = false;
		FCipherSuites[49] = false;
		FCipherSuites[51] = false;
		FCipherSuites[52] = false;
		FCipherSuites[55] = false;
		FCipherSuites[83] = false;
		FCipherSuites[88] = false;
		FCipherSuites[93] = false;
		FCipherSuites[98] = false;
		FCipherSuites[103] = false;
		FCipherSuites[104] = false;
		FCipherSuites[105] = false;
		FCipherSuites[106] = false;
		FCipherSuites[107] = false;
		FCipherSuites[172] = false;
		FCipherSuites[197] = false;
		FCipherSuites[198] = false;
		FCipherSuites[178] = false;
		FCipherSuites[4] = false;
		FCipherSuites[99] = false;

		FCipherSuites[3] = false;
		FCipherSuites[36] = false;
		FCipherSuites[37] = false;
		FCipherSuites[5] = false;

		FCipherSuites[8] = false;
		FCipherSuites[10] = false;
		FCipherSuites[9] = false;

		FCipherSuites[18] = false;
		FCipherSuites[22] = false;
		FCipherSuites[26] = false;
		FCipherSuites[35] = false;
		FCipherSuites[38] = false;
		FCipherSuites[39] = false;
		FCipherSuites[40] = false;
		FCipherSuites[41] = false;
		FCipherSuites[42] = false;
		FCipherSuites[43] = false;
		FCipherSuites[108] = false;
		FCipherSuites[119] = false;
		FCipherSuites[120] = false;
		FCipherSuites[131] = false;
		FCipherSuites[132] = false;
		FCipherSuites[157] = false;
		FCipherSuites[158] = false;
		FCipherSuites[165] = false;
		FCipherSuites[166] = false;
		FCipherSuites[161] = false;
		FCipherSuites[162] = false;
		// Each set_ECCurves call goes through SetECCurves, which switches the curves extension on.
		// This is why the extension is explicitly switched off again after both loops.
		for (i = 1; i <= 30; i++)
		{
			set_ECCurves(i, true);
		}

		// The point-format loop covers indices 0 to 2. Like the curve loop, it leaves the
		// extension enabled until the reset below.
		for (i = 0; i <= 2; i++)
		{
			set_ECPoints(i, true);
		}

		FECCurveType = 3;
		// Resetting after the loops keeps the chosen curves and point formats stored but inactive.
		// A later SetECCurves or SetECPoints call re-enables the matching extension.
		FExtensions.ECCurves.Enabled = false;
		FExtensions.ECPoints.Enabled = false;
		FVersions = 48;
		// Compression index 0 starts on and index 1 starts off.
		SBUtils.__Global.SetLength(ref FCompressionAlgorithms, 2);
		FCompressionAlgorithms[0] = true;
		FCompressionAlgorithms[1] = false;
	}

	/// <summary>
	/// Releases the objects created in the constructor. The certificate storage is freed only when
	/// FOwnCertStorage is still true. Key storage, session pool, client certificate storage and SRP
	/// store are left to their owners. The base teardown runs last, after this class's fields are
	/// cleared.
	/// </summary>
	public override void Destroy()
	{
		object Obj;
		SBUtils.__Global.ReleaseString(ref FCommonName);
		Obj = FCipherSuites;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FCipherSuites = null;
		Obj = FExtensions;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FExtensions = null;
		Obj = FRemoteSigningParams;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FRemoteSigningParams = null;
		SBUtils.__Global.ReleaseArray(ref FCompressionAlgorithms);
		SBUtils.__Global.ReleaseArray(ref FCipherSuitePriorities);
		if (FOwnCertStorage)
		{
			Obj = FCertStorage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertStorage = null;
		}

		base.Destroy();
	}

	/// <summary>
	/// Only records the chosen predefined configuration; no cipher, version or extension field is
	/// changed here.
	/// </summary>
	public void Configure(TSBSSLPredefinedConfiguration Configuration)
	{
		FConfiguration = Configuration;
	}

	/// <summary>
	/// Encodes the text as UTF-8 bytes, so non-ASCII characters can take more than one byte each;
	/// "é", for example, becomes two bytes. The temporary array is released after the send returns.
	/// </summary>
	public void SendText(int ConnectionID, string Text)
	{
		byte[] Tmp;
		Tmp = SBStrUtils.__Global.StrToUTF8(Text);
		SendData(ConnectionID, Tmp);
		SBUtils.__Global.ReleaseArray(ref Tmp);
	}

	/// <summary>
	/// A null buffer is sent as a zero-length range rather than throwing here.
	/// </summary>
	public void SendData(int ConnectionID, byte[] Buffer)
	{
		SendData(ConnectionID, Buffer, 0, (Buffer != null) ? (Buffer.Length) : (0));
	}

	/// <summary>
	/// The read lock is taken before the lookup, which is why the NoLock lookup is used. The
	/// finally block releases the lock even when the ID is unknown and the error is thrown.
	/// </summary>
	public void SendData(int ConnectionID, byte[] Buffer, int StartIndex, int Size)
	{
		FConnectionsAccess.WaitToRead();
		try
		{
			TElSimpleSSLServerThread Conn = GetClientThreadByIDNoLock(ConnectionID) as TElSimpleSSLServerThread;
			if (Conn == null)
			{
				throw new EElSimpleSSLServerError("Wrong connection ID");
			}
			else
			{
				Conn.SendData(Buffer, StartIndex, Size);
			}
		}
		finally
		{
			FConnectionsAccess.Done();
		}
	}

	/// <summary>
	/// Returns the connection thread's own result. An unknown ID throws instead of returning false,
	/// and the read lock is released on both paths.
	/// </summary>
	public bool SendKeepAlive(int ConnectionID)
	{
		TElSimpleSSLServerThread Conn;
		bool result = false;
		FConnectionsAccess.WaitToRead();
		try
		{
			Conn = GetClientThreadByIDNoLock(ConnectionID) as TElSimpleSSLServerThread;
			if (Conn == null)
			{
				throw new EElSimpleSSLServerError("Wrong connection ID");
			}

			result = Conn.SendKeepAlive();
		}
		finally
		{
			FConnectionsAccess.Done();
		}

		return result;
	}

	/// <summary>
	/// Fills the caller-supplied Info and CertChain objects through the connection's thread while
	/// holding the same read lock as SendData; an unknown ID throws.
	/// </summary>
	public void GetConnectionInfo(int ConnectionID, TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain)
	{
		FConnectionsAccess.WaitToRead();
		try
		{
			TElSimpleSSLServerThread Conn = GetClientThreadByIDNoLock(ConnectionID) as TElSimpleSSLServerThread;
			if (Conn == null)
			{
				throw new EElSimpleSSLServerError("Wrong connection ID");
			}
			else
			{
				Conn.GetConnectionInfo(Info, CertChain);
			}
		}
		finally
		{
			FConnectionsAccess.Done();
		}
	}

	/// <summary>
	/// The IndexerName attribute exposes this indexer under the name CipherSuites. Both accessors
	/// go through the bounds-checked methods, so index 242 throws.
	/// </summary>
	[IndexerName("CipherSuites")]
	public bool this[short Index]
	{
		get { return GetCipherSuite(Index); }
		set { SetCipherSuite(Index, value); }
	}

	/// <summary>
	/// This get_/set_ pair marked with SpecialName stands in for an indexed property. Like the
	/// pairs below, it only forwards to the checked Get/Set methods.
	/// </summary>
	[SpecialName]
	public int get_CipherSuitePriorities(short Index)
	{
		int result;
		result = GetCipherSuitePriority(Index);
		return result;
	}

	[SpecialName]
	public void set_CipherSuitePriorities(short Index, int value)
	{
		SetCipherSuitePriority(Index, value);
	}

	[SpecialName]
	public bool get_CompressionAlgorithms(short Index)
	{
		bool result;
		result = GetCompressionAlgorithms(Index);
		return result;
	}

	[SpecialName]
	public void set_CompressionAlgorithms(short Index, bool value)
	{
		SetCompressionAlgorithms(Index, value);
	}

	[SpecialName]
	public bool get_ECCurves(int Index)
	{
		bool result;
		result = GetECCurves(Index);
		return result;
	}

	/// <summary>
	/// The constructor uses this setter for its default curves, so any change here also changes
	/// construction.
	/// </summary>
	[SpecialName]
	public void set_ECCurves(int Index, bool value)
	{
		SetECCurves(Index, value);
	}

	[SpecialName]
	public bool get_ECPoints(int Index)
	{
		bool result;
		result = GetECPoints(Index);
		return result;
	}

	[SpecialName]
	public void set_ECPoints(int Index, bool value)
	{
		SetECPoints(Index, value);
	}

	/// <summary>
	/// The setter clamps out-of-range values to 3 through SetECCurveType; the getter returns the
	/// stored value as is.
	/// </summary>
	public int ECCurveType
	{
		get { return FECCurveType; }
		set { SetECCurveType(value); }
	}

	/// <summary>
	/// Returns the live extensions object, so changes made through it alter the same state that the
	/// EC setters and getters use.
	/// </summary>
	public TElServerSSLExtensions Extensions
	{
		get { return FExtensions; }
	}

	public TSBSSLPredefinedConfiguration Configuration
	{
		get { return FConfiguration; }
	}

	public TElRemoteSigningParams RemoteSigningParams
	{
		get { return FRemoteSigningParams; }
	}

	/// <summary>
	/// Read by EnsureKeysReady when the server is activated. A change made after activation has no
	/// effect on a certificate already generated.
	/// </summary>
	public string CommonName
	{
		get { return FCommonName; }
		set { FCommonName = value; }
	}

	/// <summary>
	/// Checked by EnsureKeysReady: with false, no sample certificate is ever generated.
	/// </summary>
	public bool UseTLS
	{
		get { return FUseTLS; }
		set { FUseTLS = value; }
	}

	/// <summary>
	/// Assigning through this property gives up ownership of the storage, as SetCertStorage clears
	/// FOwnCertStorage.
	/// </summary>
	public TElCustomCertStorage CertStorage
	{
		get { return FCertStorage; }
		set { SetCertStorage(value); }
	}

	/// <summary>
	/// The constructor starts this at 48. No check limits the value assigned here.
	/// </summary>
	public short Versions
	{
		get { return FVersions; }
		set { FVersions = value; }
	}

	/// <summary>
	/// Stored without validation; the constructor starts it at 0.
	/// </summary>
	public short Options
	{
		get { return FOptions; }
		set
		{
			FOptions = value;
		}
	}

	public TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
	{
		get { return FRenegotiationAttackPreventionMode; }
		set
		{
			FRenegotiationAttackPreventionMode = value;
		}
	}
	public bool ClientAuthentication
	{
		get { return FClientAuthentication; }
		set
		{
			FClientAuthentication = value;
		}
	}

	public TSBAuthenticationLevel AuthenticationLevel
	{
		get { return FAuthenticationLevel; }
		set { FAuthenticationLevel = value; }
	}

	public bool ForceCertificateChain
	{
		get { return FForceCertificateChain; }
		set { FForceCertificateChain = value; }
	}

	public bool IgnoreServerNameExtension
	{
		get { return FIgnoreServerNameExtension; }
		set { FIgnoreServerNameExtension = value; }
	}

	public bool AllowPSKOnly
	{
		get { return FAllowPSKOnly; }
		set { FAllowPSKOnly = value; }
	}

	public bool ForceFullAuthWithPSK
	{
		get { return FForceFullAuthWithPSK; }
		set { FForceFullAuthWithPSK = value; }
	}

	/// <summary>
	/// Stored as assigned; no range check is applied in this class.
	/// </summary>
	public uint SessionTicketLifetime
	{
		get { return FSessionTicketLifetime; }
		set { FSessionTicketLifetime = value; }
	}

	/// <summary>
	/// Destroy does not free a storage assigned here.
	/// </summary>
	public TElKeyMaterialStorage KeyStorage
	{
		get { return FKeyStorage; }
		set { SetKeyStorage(value); }
	}

	public TElSessionPool SessionPool
	{
		get { return FSessionPool; }
		set { SetSessionPool(value); }
	}

	public TElCustomCertStorage ClientCertStorage
	{
		get { return FClientCertStorage; }
		set { SetClientCertStorage(value); }
	}

	public bool OnlyWithExtendedMasterSecret
	{
		get { return FOnlyWithExtendedMasterSecret; }
		set { FOnlyWithExtendedMasterSecret = value; }
	}

	/// <summary>
	/// Each event uses Delegate.Combine to add handlers and Delegate.Remove to drop them. Removing
	/// a handler that was never added leaves the list unchanged, and removing the last one sets the
	/// field back to null.
	/// </summary>
	public event TSBErrorEvent OnSSLError
	{
		add
		{
			FOnSSLError = (TSBErrorEvent)Delegate.Combine(FOnSSLError, value);
		}
		remove
		{
			FOnSSLError = (TSBErrorEvent)Delegate.Remove(FOnSSLError, value);
		}
	}

	public event TSBCertificateValidateEvent OnCertificateValidate
	{
		add
		{
			FOnCertificateValidate = (TSBCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value);
		}
		remove
		{
			FOnCertificateValidate = (TSBCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value);
		}
	}

	public event TNotifyEvent OnCiphersNegotiated
	{
		add
		{
			FOnCiphersNegotiated = (TNotifyEvent)Delegate.Combine(FOnCiphersNegotiated, value);
		}
		remove
		{
			FOnCiphersNegotiated = (TNotifyEvent)Delegate.Remove(FOnCiphersNegotiated, value);
		}
	}

	public event TSBExtensionsReceivedEvent OnExtensionsReceived
	{
		add
		{
			FOnExtensionsReceived = (TSBExtensionsReceivedEvent)Delegate.Combine(FOnExtensionsReceived, value);
		}
		remove
		{
			FOnExtensionsReceived = (TSBExtensionsReceivedEvent)Delegate.Remove(FOnExtensionsReceived, value);
		}
	}

	public event TSBExtensionsPreparedEvent OnExtensionsPrepared
	{
		add
		{
			FOnExtensionsPrepared = (TSBExtensionsPreparedEvent)Delegate.Combine(FOnExtensionsPrepared, value);
		}
		remove
		{
			FOnExtensionsPrepared = (TSBExtensionsPreparedEvent)Delegate.Remove(FOnExtensionsPrepared, value);
		}
	}

	public event TSBServerKeyNeededEvent OnKeyNeeded
	{
		add
		{
			FOnKeyNeeded = (TSBServerKeyNeededEvent)Delegate.Combine(FOnKeyNeeded, value);
		}
		remove
		{
			FOnKeyNeeded = (TSBServerKeyNeededEvent)Delegate.Remove(FOnKeyNeeded, value);
		}
	}

	public event TSBRenegotiationStartEvent OnRenegotiationStart
	{
		add
		{
			FOnRenegotiationStart = (TSBRenegotiationStartEvent)Delegate.Combine(FOnRenegotiationStart, value);
		}
		remove
		{
			FOnRenegotiationStart = (TSBRenegotiationStartEvent)Delegate.Remove(FOnRenegotiationStart, value);
		}
	}

	public event TSBCertificateURLsEvent OnCertificateURLs
	{
		add
		{
			FOnCertificateURLs = (TSBCertificateURLsEvent)Delegate.Combine(FOnCertificateURLs, value);
		}
		remove
		{
			FOnCertificateURLs = (TSBCertificateURLsEvent)Delegate.Remove(FOnCertificateURLs, value);
		}
	}

	public event TSBServerSessionReusedEvent OnSessionReused
	{
		add
		{
			FOnSessionReused = (TSBServerSessionReusedEvent)Delegate.Combine(FOnSessionReused, value);
		}
		remove
		{
			FOnSessionReused = (TSBServerSessionReusedEvent)Delegate.Remove(FOnSessionReused, value);
		}
	}

	public event TSBServerSessionCreatedEvent OnSessionCreated
	{
		add
		{
			FOnSessionCreated = (TSBServerSessionCreatedEvent)Delegate.Combine(FOnSessionCreated, value);
		}
		remove
		{
			FOnSessionCreated = (TSBServerSessionCreatedEvent)Delegate.Remove(FOnSessionCreated, value);
		}
	}

	public event TSBDataEvent OnData
	{
		add
		{
			FOnData = (TSBDataEvent)Delegate.Combine(FOnData, value);
		}
		remove
		{
			FOnData = (TSBDataEvent)Delegate.Remove(FOnData, value);
		}
	}

	/// <summary>
	/// Backed by FOnDataFromClient, which is separate from the OnData event's FOnData.
	/// </summary>
	public event TSBSimpleSSLServerDataEvent OnDataFromClient
	{
		add
		{
			FOnDataFromClient = (TSBSimpleSSLServerDataEvent)Delegate.Combine(FOnDataFromClient, value);
		}
		remove
		{
			FOnDataFromClient = (TSBSimpleSSLServerDataEvent)Delegate.Remove(FOnDataFromClient, value);
		}
	}

	public event TSBSimpleSSLServerRemoteSignEvent OnRemoteSign
	{
		add
		{
			FOnRemoteSign = (TSBSimpleSSLServerRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value);
		}
		remove
		{
			FOnRemoteSign = (TSBSimpleSSLServerRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value);
		}
	}

	public event TSBSimpleSSLServerRemoteDecryptEvent OnRemoteDecrypt
	{
		add
		{
			FOnRemoteDecrypt = (TSBSimpleSSLServerRemoteDecryptEvent)Delegate.Combine(FOnRemoteDecrypt, value);
		}
		remove
		{
			FOnRemoteDecrypt = (TSBSimpleSSLServerRemoteDecryptEvent)Delegate.Remove(FOnRemoteDecrypt, value);
		}
	}

	/// <summary>
	/// The setter only stores the reference, as SetSRPCredentialStore does no copying or ownership
	/// tracking.
	/// </summary>
	public TElSRPCredentialStore SRPCredentialStore
	{
		get { return FSRPCredentialStore; }
		set { SetSRPCredentialStore(value); }
	}

	/// <summary>
	/// Adds handlers to FSRPDbNeeded; the event name and the backing field name differ.
	/// </summary>
	public event TSBServerSrpDbNeededEvent OnGetSrpDb
	{
		add
		{
			FSRPDbNeeded = (TSBServerSrpDbNeededEvent)Delegate.Combine(FSRPDbNeeded, value);
		}
		remove
		{
			FSRPDbNeeded = (TSBServerSrpDbNeededEvent)Delegate.Remove(FSRPDbNeeded, value);
		}
	}
}
}
