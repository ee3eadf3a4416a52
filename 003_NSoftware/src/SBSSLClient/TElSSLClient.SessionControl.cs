/*
 * Drives session control for the SSL/TLS/DTLS client: renegotiation, resumption, keep-alives,
 * certificate validation, keying-material export and state reset, plus the public properties and
 * events. Each version branch is picked from the integer FVersion (1, 2, 4, 8, 16 or 32), and the
 * value 32 selects the TLS13 routines. Most methods that change connection state take the object's
 * critical section with EnterCS and release it in a finally block, so an exception still leaves
 * the lock free. Join copies session data from another client so that a later Resume can reuse it.
 * Resume clears per-connection state and sends a fresh ClientHello. Reset clears key material and
 * buffers after the base class has reset its own fields.
 */
using System;
using System.IO;
using SBCustomCertStorage;
using SBX509;
using SBSSLCommon;
using SBSSLConstants;
using SBHashFunction;
using SBStrUtils;
using SBUtils;
using SBBaseClasses;

namespace SBSSLClient
{
	public partial class TElSSLClient: TElSSLClass
	{
		/// <summary>
		/// Sends one heartbeat request when FHeartbeatAllowRequest is set and returns that flag, so
		/// false means nothing was sent. The flag is read before the lock is taken.
		/// </summary>
		public bool SendKeepAlive()
		{
			TElSSLClient __self = this;
			byte[] HBRequest = default(byte[]);
			bool result = FHeartbeatAllowRequest;
			if (!FHeartbeatAllowRequest)
				return result;
			// Request creation and the encrypted send happen under the lock, so they cannot
			// interleave with other record output on this connection.
			__self.EnterCS();
		
			try
			{
				HBRequest = __self.CreateHeartbeatRequest();
				
				// The request goes out as a heartbeat content-type record under the current client
				// epoch. A null request is passed with length 0 rather than dereferenced.
				__self.TLS1SendEncrypted(TSSL3ContentType.ctHeartbeat, HBRequest, 0, HBRequest != null ? (HBRequest).Length : 0, FTLS1ClientEpoch);
	
			} 

			finally
			{
				__self.LeaveCS();
				// Runs after the lock is released and also runs when the send throws.
				SBUtils.__Global.ReleaseArray(ref HBRequest);
			}
			return result;
		}

		/// <summary>
		/// Validates the stored peer chain in two stages and reports the outcome through Validity
		/// and Reason. The chain is checked on its own first, and only a cvOk result goes on to
		/// check the chain's last certificate against FCertStorage. With no storage, a null chain
		/// or an empty chain, the result is cvStorageError and Reason is left as passed in.
		/// </summary>
		public void InternalValidate(ref TSBCertificateValidity Validity, ref int Reason)
		{
			TElSSLClient __self = this;
			 
			__self.EnterCS();
		
			try
			{
				if ( ((FCertStorage != null) && (FChain != null)) && (FChain.Count > 0) )
				{
					// Both stages pass the same validation time, DateTimeFromOADate(0), so they
					// judge the chain at one moment.
					Validity = FChain.Validate(ref Reason, SBUtils.__Global.DateTimeFromOADate(0));
					if (Validity == TSBCertificateValidity.cvOk)
					{
						// The second stage overwrites the first result, so the final Validity
						// comes from the storage check once the chain check has succeeded.
						Validity = FCertStorage.Validate(FChain[FChain.Count - 1], ref Reason, SBUtils.__Global.DateTimeFromOADate(0));
					} 
	
				} 

				else 
				{
					Validity = TSBCertificateValidity.cvStorageError;
				} 
	
			} 

			finally
			{
				__self.LeaveCS();
			}
		}

		/// <summary>
		/// Starts a new handshake on this object, usually after Join has copied session data from
		/// another client. Per-connection counters, certificate lists and secrets are cleared
		/// first, then a ClientHello is sent for the current version. When FEnabled is false, no
		/// handshake is sent and the connection is opened as plain, non-secure traffic.
		/// </summary>
		public void Resume()
		{
			TElSSLClient __self = this;
			
			SBUtils.__Global.CheckLicenseKey();
			// Throws when a license key is set but neither package 7 nor package 8 is included.
			// With no key set, this check is skipped.
			if ((SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(7))) && (!SBUtils.__Global.SwSPackageIncluded(8)))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			
			if (((1 - SBUtils.__Global.GetTimeLen()) != 0) && FEnabled)
				 __Global.TickCounter();
			__self.EnterCS();
		
			try
			{
				// With security enabled, the call is refused while a session is still open, except
				// for version 32. So for versions 1 to 16 the session must be closed first, which
				// Join does by setting FSessionClosed.
				if (FEnabled && (__self.FVersion != 32) && (!FSessionClosed))
					throw new EElSecureClientError("Cannot renegotiate");
				FTotalBytesSent = 0;
				FTotalBytesReceived = 0;
				FConnectionOpened = false;
				FSecureHandshake = false;
				FClientCertificates.Clear();
				FClientRawKeys.Clear();
				FExtensions.ClearAcceptableCAs();
				SBUtils.__Global.SetLength(ref FPSKIdentityHint, 0);
				SBUtils.__Global.SetLength(ref FHandshakeSpool, 0);
				// The TLS13 secrets and handshake hashes are emptied so that nothing from an
				// earlier handshake is used to derive the new keys.
				FTLS13CertVerifyHandshakeHash = SBUtils.__Global.EmptyArray();
				FTLS13FinishedHandshakeHash = SBUtils.__Global.EmptyArray();
				FTLS13CertReqCtx = SBUtils.__Global.EmptyArray();
				FTLS13PSKSecret = SBUtils.__Global.EmptyArray();
				FTLS13DHESecret = SBUtils.__Global.EmptyArray();
				FTLS13MasterKeyHandshakeHash = SBUtils.__Global.EmptyArray();
				FTLS13MasterKeyHandshakeMsgs = SBUtils.__Global.EmptyArray();
				FTLS13ResMasterHandshakeMsgs = SBUtils.__Global.EmptyArray();
				FTLS13ClientTrafficSecret = SBUtils.__Global.EmptyArray();
				FTLS13ServerTrafficSecret = SBUtils.__Global.EmptyArray();
				FTLS13ExporterMasterSecret = SBUtils.__Global.EmptyArray();
				FTLS13ResMasterSecret = SBUtils.__Global.EmptyArray();
				FTLS13CertReqCtx = SBUtils.__Global.EmptyArray();
				FEarlyDataDelivered = false;
				// For version 32, the peer extensions are cleared and disabled, and FSSLVersion is
				// set to major 3, minor 3 before the hello is built.
				if (__self.FVersion == 32)
				{
					FPeerExtensions.Clear();
					FPeerExtensions.DisableAll();
					__self.FSSLVersion.Major = 3;
					__self.FSSLVersion.Minor = 3;
					FCertificateRequestReceived = false;
					FConnectionInfo.ClientAuthRequested = false;
				} 
	
				// DTLS sequence numbers, epochs and the cookie restart from zero. The incoming
				// handshake counter starts at -1, one below the outgoing start value of 0.
				if (FUseDTLS)
				{
					FTLS1ClientSeqNum = 0;
					FTLS1ServerSeqNum = 0;
					FTLS1PrevClientSeqNum = 0;
					SBUtils.__Global.SetLength(ref FDTLSCookie, 0);
					FTLS1ClientEpoch = 0;
					FTLS1ServerEpoch = 0;
					FDTLSHandshakeMessageSeq = 0;
					FDTLSIncomingHandshakeMessageSeq = -1;
					FDTLSHelloVerifyRequestReceived = false;
					if (FDTLSRetransmissionTimer != null)
					{
						// The retransmission timer is returned to its base interval, TimerValue,
						// for the new handshake.
						FDTLSRetransmissionTimer.Interval = TimerValue;
					} 
	
				} 
	
				// The packet windows are reset after the sequence numbers so that they match the
				// restarted counters.
				if (FUseDTLS)
				{
					 __self.DTLSResetPacketWindow();
					 __self.DTLSResetPrevPacketWindow();
				} 
	
				if (FEnabled)
				{
					 
					// FRenegotiating is set and the handshake buffer indexes are rewound before
					// the hello is sent, so incoming handshake bytes are parsed from the start.
					FRenegotiating = true;
					FByteHandshakeBufferIndex = 0;
					FHandshakeBufferCHSHIndex = 0;
					if (__self.FVersion == 1)
					{
						/* SSL2 CH */
						__self.SSL2SendClientHello();
					} 
					else if (__self.FVersion == 2)
					{
						/* SSL3 CH */
						__self.SSL3SendClientHello();
					} 
					else if ((__self.FVersion == 4) || (__self.FVersion == 8) || (__self.FVersion == 16))
					{
						if (FUseDTLS)
						{
							// Under DTLS the hello is wrapped between DTLSInitFlight and
							// DTLSFlushFlight, so it is collected as one flight and sent on flush.
							__self.DTLSInitFlight();
						} 
	
						/* TLS CH */
						__self.TLS1SendClientHello(false);
						if (FUseDTLS)
						{
							__self.DTLSFlushFlight();
						} 
	
					} 
					else if (__self.FVersion == 32)
					{
						/* TLS CH */
						__self.TLS1SendClientHello(false);
					} 
	
				} 

				else 

				{
					// Non-secure mode: the connection is marked active and open at once, and
					// DoOpenConnection is called without any handshake.
					FActive = true;
					FConnectionOpened = true;
					FConnectionInfo.InitializeNonSecure();
					DoOpenConnection();
				} 
	
			} 

			finally
			{
				__self.LeaveCS();
			}
		}

		/// <summary>
		/// Copies the negotiated session of ElSecureClient into this object so that a later Resume
		/// can offer that session. The source's versions, session ticket, TLS13 tickets, PSK
		/// exchange modes and some extension settings are copied. FSessionClosed is set to true,
		/// which lets Resume pass its renegotiation check.
		/// </summary>
		public void Join(TElSSLClient ElSecureClient)
		{
			TElSSLClient __self = this;
			
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(7))) && (!SBUtils.__Global.SwSPackageIncluded(8)))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			
			__self.EnterCS();
		
			try
			{
				__self.FVersion = ElSecureClient.CurrentVersion;
				__self.FVersions = ElSecureClient.Versions;
				__self.FSSLVersion = ElSecureClient.GetSSLVersion();
				FSessionClosed = true;
				FSessionTicket = SBUtils.__Global.CloneArray(ElSecureClient.FSessionTicket);
				// StatelessTLS is only ever switched on here. A source with it off leaves this
				// object's own setting unchanged. The same applies to ServerName, which is copied
				// only when the source has it enabled.
				if (ElSecureClient.Extensions.StatelessTLS)
				{
					__self.Extensions.StatelessTLS = true;
				} 
	
				if (ElSecureClient.Extensions.ServerName.Enabled)
				{
					__self.Extensions.ServerName.Assign(ElSecureClient.Extensions.ServerName);
				} 
	
				// Copies the 242 entries at indexes 0 through 241 one by one through the class
				// indexer.
				for (short i = 0; i <= 241; i++)
				{
					__self[i] = ElSecureClient[i];
				} 
	
				FTLS13SessionTickets.Assign(ElSecureClient.FTLS13SessionTickets);
				FExtensions.PSKExchangeModes.Assign(ElSecureClient.Extensions.PSKExchangeModes);
				if (ElSecureClient.CurrentVersion == 1)
				{
					__self.SSL2Initialize();
					// Version 1 copies the session ID, master key and cipher suite after
					// SSL2Initialize, so that initialization cannot clear the copied values.
					FSSL2SessionID = SBStrUtils.__Global.Copy(ElSecureClient.FSSL2SessionID, 0, ElSecureClient.FSSL2SessionID != null ? (ElSecureClient.FSSL2SessionID).Length : 0);
					FSSL2MasterKey = SBStrUtils.__Global.Copy(ElSecureClient.FSSL2MasterKey, 0, ElSecureClient.FSSL2MasterKey != null ? (ElSecureClient.FSSL2MasterKey).Length : 0);
					FSSL2CurrentCipherSuite = ElSecureClient.FSSL2CurrentCipherSuite;
				} 
				else if (__self.FVersion == 2)
				{
					SBUtils.__Global.SetLength(ref FSSL3SessionID, ElSecureClient.FSSL3SessionID != null ? (ElSecureClient.FSSL3SessionID).Length : 0);
					// Version 2 first sizes the session ID to the source's length and then copies
					// that many bytes. Exactly 48 bytes of master secret are moved. SSL3Init runs
					// after the copy.
					SBUtils.__Global.SBMove(ElSecureClient.FSSL3SessionID, 0, FSSL3SessionID, 0, FSSL3SessionID != null ? (FSSL3SessionID).Length : 0);
					SBUtils.__Global.SBMove(ElSecureClient.FSSL3MasterSecret, 0, FSSL3MasterSecret, 0, 48);
					FSSL3CurrentCipherSuite = ElSecureClient.FSSL3CurrentCipherSuite;
					__self.SSL3Init();
				} 
				else if ((__self.FVersion == 4) || (__self.FVersion == 8) || (__self.FVersion == 16) || (__self.FVersion == 32))
				{
					SBUtils.__Global.SetLength(ref FTLS1SessionID, ElSecureClient.FTLS1SessionID != null ? (ElSecureClient.FTLS1SessionID).Length : 0);
					SBUtils.__Global.SBMove(ElSecureClient.FTLS1SessionID, 0, FTLS1SessionID, 0, FTLS1SessionID != null ? (FTLS1SessionID).Length : 0);
					SBUtils.__Global.SBMove(ElSecureClient.FTLS1MasterSecret, 0, FTLS1MasterSecret, 0, 48);
					FTLS1CurrentCipherSuite = ElSecureClient.FTLS1CurrentCipherSuite;
					FMaxFragmentLength = ElSecureClient.FMaxFragmentLength;
					// For the TLS versions, FVersions is narrowed to the single joined version, so
					// the resumed hello offers only that version.
					__self.FVersions = __self.FVersion;
					__self.TLS1Init();
				} 
	
			} 

			finally
			{
				__self.LeaveCS();
			}
		}

		/// <summary>
		/// Without a lock, throws if the client is not active or the version is 1. The rest runs
		/// under the lock. With security enabled, version 32 updates its keys in place instead of
		/// starting a new handshake. Otherwise the handshake data is cleared and a new ClientHello
		/// is sent for version 2 or versions 4, 8 and 16. When FEnabled is false, the connection is
		/// instead reopened as non-secure.
		/// </summary>
		public void RenegotiateCiphers()
		{
			TElSSLClient __self = this;
			
			if (!__self.Active)
				throw new EElSecureClientError("Session closed, ciphers cannot be renegotiated");
			
			if (__self.FVersion == 1)
				throw new EElSecureClientError("Action is unsupported by current protocol version");
			
			__self.EnterCS();
		
			try
			{
				if (__self.Enabled && (__self.FVersion == 32))
				{
					// A key update is allowed only in the encrypted data transfer state.
					if (FTLS1State != SBSSLClient.TSSL3State.st3EncryptedDataTransfer)
						throw new EElSecureClientError("Invalid protocol state");
					
					// The update request is sent before the outbound keys change, so the request
					// itself goes out under the old keys. The true argument is passed on to the
					// request.
					__self.TLS13SendKeyUpdateRequest(true);
					__self.TLS13UpdateOutboundKeys();
				} 
	 				else 
				{
					FClientCertificates.Clear();
					FClientRawKeys.Clear();
					FExtensions.ClearAcceptableCAs();
					SBUtils.__Global.SetLength(ref FPSKIdentityHint, 0);
					SBUtils.__Global.SetLength(ref FHandshakeSpool, 0);
					FPeerExtensions.Clear();
					FPeerExtensions.DisableAll();
					FDTLSHandshakeMessageSeq = 0;
					SBUtils.__Global.SetLength(ref FDTLSCookie, 0);
					// Unlike Resume, this path marks the handshake as secure and leaves
					// FRenegotiating false. It also clears the peer extensions for every version.
					FSecureHandshake = true;
					FByteHandshakeBufferIndex = 0;
					FRenegotiating = false;
					if (FEnabled)
					{
						if (__self.FVersion == 2)
						{
							__self.SSL3GetCipherSuites();
							__self.SSL3SendClientHello();
						} 
						else if ((__self.FVersion == 4) || (__self.FVersion == 8) || (__self.FVersion == 16))
						{
							// Truncated HMAC is turned off when the current suite's hash size
							// already equals its real hash size.
							if (FTLS1CurrentCipherSuite.HashSize == FTLS1CurrentCipherSuite.RealHashSize)
							{
								FExtensions.TruncatedHMAC.Enabled = false;
							} 
	
							// The cipher suite list is rebuilt before the hello is sent, so the
							// hello carries current settings. Under DTLS the timer interval is
							// reset and the hello is sent as one flight, as in Resume.
							__self.TLS1GetCipherSuites();
							if (FUseDTLS)
							{
								if (FDTLSRetransmissionTimer != null)
								{
									FDTLSRetransmissionTimer.Interval = TimerValue;
								} 
	
								__self.DTLSInitFlight();
							} 
	
							__self.TLS1SendClientHello(false);
							if (FUseDTLS)
							{
								__self.DTLSFlushFlight();
							} 
	
						} 
	
					} 

					else 

					{
						// Reached when FEnabled is false, including for version 32.
						FActive = true;
						FConnectionOpened = true;
						FConnectionInfo.InitializeNonSecure();
						DoOpenConnection();
					} 
	
				} 
	
			} 

			finally
			{
				__self.LeaveCS();
			}
		}

		/// <summary>
		/// Calls base.Reset first and then clears client-only state: server version, key exchange
		/// parameters, the SSL2, SSL3 and TLS1 key material, both extension sets, the session
		/// ticket and the caches. FECCurve and both certificate hash algorithm fields go back to
		/// fixed start values rather than zero.
		/// </summary>
		public override void Reset()
		{
			
			base.Reset();
			FSSLServerVersion.Major = 0;
			FSSLServerVersion.Minor = 0;
			FConnectionOpened = false;
			FIsShuttingDown = false;
			FRSAParams.Clear();
			FDHParams.Clear();
			FDSSParams.Clear();
			FSRPParams.Clear();
			FECParams.Clear();
			SBUtils.__Global.SetLength(ref FECKey, 0);
			FECCurve = 25088;
			FCertificateRequestReceived = false;
			SBUtils.__Global.SetLength(ref FSSL2Challenge, 0);
			SBUtils.__Global.SetLength(ref FSSL2ClientReadKey, 0);
			FSSL2ClientSequenceNumber = 0;
			SBUtils.__Global.SetLength(ref FSSL2ClientWriteKey, 0);
			SBUtils.__Global.SetLength(ref FSSL2ConnectionID, 0);
			SBUtils.__Global.SetLength(ref FSSL2MasterKey, 0);
			SBUtils.__Global.SetLength(ref FSSL2ServerCertificate, 0);
			SBUtils.__Global.SetLength(ref FSSL2CertificateChallengeData, 0);
			FSSL2PaddingLength = 0;
			SBUtils.__Global.SetLength(ref FSSL2SessionID, 0);
			SBUtils.__Global.SetLength(ref FInputGCMNonce, 0);
			SBUtils.__Global.SetLength(ref FSSL3DHPreMasterSecret, 0);
			SBUtils.__Global.SetLength(ref FSSL3EncryptedPreMasterSecret, 0);
			SBUtils.__Global.SetLength(ref FSSL3ClientWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FSSL3ServerWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FSSL3TempServerWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FSSL3ClientWriteKey, 0);
			SBUtils.__Global.SetLength(ref FSSL3ServerWriteKey, 0);
			SBUtils.__Global.SetLength(ref FSSL3ClientWriteIV, 0);
			SBUtils.__Global.SetLength(ref FSSL3ServerWriteIV, 0);
			SBUtils.__Global.SetLength(ref FTLS1SessionID, 0);
			SBUtils.__Global.SetLength(ref FTLS1DHPreMasterSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1ECPreMasterSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1PSKPreMasterSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1ClientWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1ServerWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1TempServerWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1PrevClientWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1PrevServerWriteMACSecret, 0);
			SBUtils.__Global.SetLength(ref FTLS1ClientWriteKey, 0);
			SBUtils.__Global.SetLength(ref FTLS1ServerWriteKey, 0);
			SBUtils.__Global.SetLength(ref FTLS1ClientWriteIV, 0);
			SBUtils.__Global.SetLength(ref FTLS1ServerWriteIV, 0);
			FKeyAvailable = false;
			FNegotiationFailed = false;
			FExtensions.Clear();
			FExtensions.DisableAll();
			FPeerExtensions.Clear();
			FPeerExtensions.DisableAll();
			SBUtils.__Global.SetLength(ref FHandshakeSpool, 0);
			SBUtils.__Global.SetLength(ref FDTLSCookie, 0);
			SBUtils.__Global.SetLength(ref FDTLSHandshakeCache, 0);
			SBUtils.__Global.SetLength(ref FClientHelloCache, 0);
			FCertHashAlgorithm = 32767;
			FClientCertHashAlgorithm = 32767;
			FClientCertSigAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saAnonymous;
			SBUtils.__Global.SetLength(ref FSessionTicket, 0);
			SBUtils.__Global.SetLength(ref FLastClientVerify, 0);
			SBUtils.__Global.SetLength(ref FLastServerVerify, 0);
		}

		/// <summary>
		/// Derives Len bytes of exported keying material from the current session's secrets, keyed
		/// by the label Lbl and the optional Context. Versions other than 4, 8, 16 and 32 return an
		/// empty array.
		/// </summary>
		public override byte[] GenerateExporter(byte[] Lbl, byte[] Context, int Len)
		{
			TElSSLClient __self = this;
			 
			int HashAlg;
			byte[] label = null;
			int l;
			byte[] result;
			if (__self.FVersion == 32)
			{
				// The hash comes from the current cipher suite's digest. A secret is first derived
				// from FTLS13ExporterMasterSecret under Lbl. Then Len bytes are expanded from it
				// under the label "exporter", using the hash of Context, where a null Context is
				// hashed as zero bytes.
				HashAlg = SBSSLCommon.__Global.ConvertSSLDigestAlgorithm(FTLS1CurrentCipherSuite.DigestAlgorithm);
				result = HKDFExpandLabel(HashAlg, __self.TLS13DeriveSecret(HashAlg, FTLS13ExporterMasterSecret, Lbl, SBUtils.__Global.EmptyArray()), SBStrUtils.__Global.StrToUTF8("exporter"), TElHashFunction.Hash(HashAlg, Context, 0, Context != null ? (Context).Length : 0), Len);
			} 
	 			else 
			{
				if ((__self.FVersion == 4) || (__self.FVersion == 8) || (__self.FVersion == 16))
				{
					l = Context != null ? (Context).Length : 0;
					// A non-empty context makes the seed 66 bytes plus the context: the client
					// random (32 bytes), the server random (32 bytes) and a big-endian two-byte
					// length. For example, a 300-byte context sets label[64]=0x01 and
					// label[65]=0x2C, giving a 366-byte seed.
					if (l > 0)
					{
						SBUtils.__Global.SetLength(ref label, 66);
						SBUtils.__Global.SBMove(FTLS1ClientRandom, 0, label, 0, 32);
						SBUtils.__Global.SBMove(FTLS1ServerRandom, 0, label, 32, 32);
						label[64] = (byte)((l >> 8) & 0xFF);
						label[65] = (byte)(l & 0xFF);
						// The PRF is given a copy of FTLS1MasterSecret rather than the field
						// itself.
						result = __self.TLS1PRF(SBUtils.__Global.CloneArray(FTLS1MasterSecret, 0, FTLS1MasterSecret != null ? (FTLS1MasterSecret).Length : 0), Lbl, SBUtils.__Global.SBConcatArrays(label, Context), Len);
					} 
					else 
					{
						// A null or empty context uses only the 64 bytes of client random and
						// server random, with no length field.
						SBUtils.__Global.SetLength(ref label, 64);
						SBUtils.__Global.SBMove(FTLS1ClientRandom, 0, label, 0, 32);
						SBUtils.__Global.SBMove(FTLS1ServerRandom, 0, label, 32, 32);
						result = __self.TLS1PRF(SBUtils.__Global.CloneArray(FTLS1MasterSecret, 0, FTLS1MasterSecret != null ? (FTLS1MasterSecret).Length : 0), Lbl, label, Len);
					} 
	
				} 
				else 
				{
					result = SBUtils.__Global.EmptyArray();
				} 
	
			} 
	
			return result;
		}

		/// <summary>
		/// Reads the suite from GetActiveCipherSuite on each access; no value is stored here.
		/// </summary>
		public short CipherSuite
		{
			get
			{
				TElSSLClient __self = this;
				return __self.GetActiveCipherSuite();
			}

		}

		public void AddCertificateType(TElSSLCertificateType C_Type)
		{
			// Each change to the server certificate type list also enables the extension and sets
			// its type code to 9.
			FExtensions.ServerCertificateType.Enabled = true;
			FExtensions.ServerCertificateType.AddCertType(C_Type);
			FExtensions.ServerCertificateType.ExtensionType = 9;
		}

		public void DelCertificateType(TElSSLCertificateType C_Type)
		{
			FExtensions.ServerCertificateType.Enabled = true;
			FExtensions.ServerCertificateType.DelCertType(C_Type);
			FExtensions.ServerCertificateType.ExtensionType = 9;
		}

		/// <summary>
		/// Only reads the count, so unlike the other methods it does not enable the extension.
		/// </summary>
		public int GetCertTypesCount()
		{
			int result = FExtensions.ServerCertificateType.GetCertTypesCount();
			return result;
		}

		public void ClearCertificateType()
		{
			// Clearing still enables the extension, so it can stay enabled with an empty list.
			FExtensions.ServerCertificateType.Enabled = true;
			FExtensions.ServerCertificateType.ClearCertTypes();
			FExtensions.ServerCertificateType.ExtensionType = 9;
		}

		public void AddClientCertificateType(TElSSLCertificateType C_Type)
		{
			// The client-side list works like the server-side one but sets the type code to 19.
			FExtensions.ClientCertificateType.Enabled = true;
			FExtensions.ClientCertificateType.AddCertType(C_Type);
			FExtensions.ClientCertificateType.ExtensionType = 19;
		}

		public void DelClientCertificateType(TElSSLCertificateType C_Type)
		{
			FExtensions.ClientCertificateType.Enabled = true;
			FExtensions.ClientCertificateType.DelCertType(C_Type);
			FExtensions.ClientCertificateType.ExtensionType = 19;
		}

		public int GetClientCertTypesCount()
		{
			int result = FExtensions.ClientCertificateType.GetCertTypesCount();
			return result;
		}

		public void ClearClientCertificateType()
		{
			FExtensions.ClientCertificateType.Enabled = true;
			FExtensions.ClientCertificateType.ClearCertTypes();
			FExtensions.ClientCertificateType.ExtensionType = 19;
		}

		/// <summary>
		/// The CertTypes indexer reads and writes the server certificate type list; Join copies
		/// entries through this indexer.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertTypes")]
		public TElSSLCertificateType this[int Index]
		{
			get
			{
				TElSSLClient __self = this;
				return __self.FGetCertType(Index);
			}
			set
			{
				TElSSLClient __self = this;
				__self.FSetCertType(Index, value);
			}

		}

		public TElSSLCertificateType get_ClientCertTypes(int Index)
		{
			TElSSLClient __self = this;
			return __self.FGetClientCertType(Index);
		}

		public void set_ClientCertTypes(int Index, TElSSLCertificateType value)
		{
			TElSSLClient __self = this;
			__self.FSetClientCertType(Index, value);
		}

		public bool get_ECCurves(int Index)
		{
			TElSSLClient __self = this;
			return __self.FGetECCurves(Index);
		}

		public void set_ECCurves(int Index, bool value)
		{
			TElSSLClient __self = this;
			__self.FSetECCurves(Index, value);
		}

		public bool get_ECPoints(int Index)
		{
			TElSSLClient __self = this;
			return __self.FGetECPoints(Index);
		}

		public void set_ECPoints(int Index, bool value)
		{
			TElSSLClient __self = this;
			__self.FSetECPoints(Index, value);
		}

		public bool CanResume
		{
			get
			{
				TElSSLClient __self = this;
				return __self.GetCanResume();
			}

		} /* Read-only property */

		public SBSSLClient.TSSL3State ClientState
		{
			get
			{
				TElSSLClient __self = this;
				return __self.GetClientState();
			}

		}

		public System.IO.Stream EarlyData
		{
			
			get
			{
				return FEarlyData;
			}

			
			set
			{
				FEarlyData = value;
			}

		}

		public bool EarlyDataDelivered
		{
			
			get
			{
				return FEarlyDataDelivered;
			}

		}

		public string RemoteHost
		{
			
			get
			{
				return FRemoteHost;
			}

			
			set
			{
				FRemoteHost = value;
			}

		}

		public string RemoteIP
		{
			
			get
			{
				return FRemoteIP;
			}

			
			set
			{
				FRemoteIP = value;
			}

		}

		public bool LateCertExchange
		{
			
			get
			{
				return FLateCertExchange;
			}

			
			set
			{
				FLateCertExchange = value;
			}

		}

		/// <summary>
		/// Hides the base Enabled. RenegotiateCiphers reads this property, and Resume reads the
		/// field directly; both give the same FEnabled value.
		/// </summary>
		public new bool Enabled
		{
			
			get
			{
				return FEnabled;
			}

			
			set
			{
				FEnabled = value;
			}

		}

		public SBSSLConstants.TSBCertificateTypeExtension UsedCertificateTypeExtension
		{
			
			get
			{
				return FUsedCertificateTypeExtension;
			}

			
			set
			{
				FUsedCertificateTypeExtension = value;
			}

		}

		public bool UseExtendedMasterSecret
		{
			
			get
			{
				return FUseExtendedMasterSecret;
			}

			
			set
			{
				FUseExtendedMasterSecret = value;
			}

		}

		public bool AutoValidateCertificates
		{
			
			get
			{
				return FAutoValidateCertificates;
			}

			
			set
			{
				FAutoValidateCertificates = value;
			}

		}

		public event TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				// Handlers are chained with Delegate.Combine. After the last handler is removed,
				// Delegate.Remove gives null, so the field must be checked for null before it is
				// invoked.
				FOnCloseConnection = Delegate.Combine(FOnCloseConnection, value) as TSBCloseConnectionEvent;
			}
			remove
			{
				FOnCloseConnection = Delegate.Remove(FOnCloseConnection, value) as TSBCloseConnectionEvent;
			}
		}

		public event TSBChooseCertificateEvent OnCertificateChoose
		{
			add
			{
				FOnCertificateChoose = Delegate.Combine(FOnCertificateChoose, value) as TSBChooseCertificateEvent;
			}
			remove
			{
				FOnCertificateChoose = Delegate.Remove(FOnCertificateChoose, value) as TSBChooseCertificateEvent;
			}
		}

		public event TSBCertificateNeededEvent OnCertificateNeeded
		{
			add
			{
				FOnCertificateNeeded = Delegate.Combine(FOnCertificateNeeded, value) as TSBCertificateNeededEvent;
			}
			remove
			{
				FOnCertificateNeeded = Delegate.Remove(FOnCertificateNeeded, value) as TSBCertificateNeededEvent;
			}
		}

		public event TSBCertificateNeededExEvent OnCertificateNeededEx
		{
			add
			{
				FOnCertificateNeededEx = Delegate.Combine(FOnCertificateNeededEx, value) as TSBCertificateNeededExEvent;
			}
			remove
			{
				FOnCertificateNeededEx = Delegate.Remove(FOnCertificateNeededEx, value) as TSBCertificateNeededExEvent;
			}
		}

		public event TSBClientKeyNeededEvent OnKeyNeeded
		{
			add
			{
				FOnKeyNeeded = Delegate.Combine(FOnKeyNeeded, value) as TSBClientKeyNeededEvent;
			}
			remove
			{
				FOnKeyNeeded = Delegate.Remove(FOnKeyNeeded, value) as TSBClientKeyNeededEvent;
			}
		}

		public event TSBClientKeySelectedEvent OnKeySelected
		{
			add
			{
				FOnKeySelected = Delegate.Combine(FOnKeySelected, value) as TSBClientKeySelectedEvent;
			}
			remove
			{
				FOnKeySelected = Delegate.Remove(FOnKeySelected, value) as TSBClientKeySelectedEvent;
			}
		}

		public event TSBCertificateStatusEvent OnCertificateStatus
		{
			add
			{
				FOnCertificateStatus = Delegate.Combine(FOnCertificateStatus, value) as TSBCertificateStatusEvent;
			}
			remove
			{
				FOnCertificateStatus = Delegate.Remove(FOnCertificateStatus, value) as TSBCertificateStatusEvent;
			}
		}

		public event TSBRenegotiationRequestEvent OnRenegotiationRequest
		{
			add
			{
				FOnRenegotiationRequest = Delegate.Combine(FOnRenegotiationRequest, value) as TSBRenegotiationRequestEvent;
			}
			remove
			{
				FOnRenegotiationRequest = Delegate.Remove(FOnRenegotiationRequest, value) as TSBRenegotiationRequestEvent;
			}
		}

		public event TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared
		{
			add
			{
				FOnCertValidatorPrepared = Delegate.Combine(FOnCertValidatorPrepared, value) as TSBSSLCertValidatorPreparedEvent;
			}
			remove
			{
				FOnCertValidatorPrepared = Delegate.Remove(FOnCertValidatorPrepared, value) as TSBSSLCertValidatorPreparedEvent;
			}
		}

		public event TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished
		{
			add
			{
				FOnCertValidatorFinished = Delegate.Combine(FOnCertValidatorFinished, value) as TSBSSLCertValidatorFinishedEvent;
			}
			remove
			{
				FOnCertValidatorFinished = Delegate.Remove(FOnCertValidatorFinished, value) as TSBSSLCertValidatorFinishedEvent;
			}
		}

		public event TSBPlainDataEvent OnPlainData
		{
			add
			{
				FOnPlainData = Delegate.Combine(FOnPlainData, value) as TSBPlainDataEvent;
			}
			remove
			{
				FOnPlainData = Delegate.Remove(FOnPlainData, value) as TSBPlainDataEvent;
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			
			get
			{
				return FCertStorage;
			}

			
			// Unlike the getter, which reads the field directly, the setter goes through
			// SetCertStorage, so any side effects of assignment happen there.
			set
			{
				TElSSLClient __self = this;
				__self.SetCertStorage(value);
			}

		}

		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage
		{
			
			get
			{
				return FClientCertStorage;
			}

			
			// As with CertStorage, assignment goes through SetClientCertStorage rather than
			// setting FClientCertStorage directly.
			set
			{
				TElSSLClient __self = this;
				__self.SetClientCertStorage(value);
			}

		}

	}
}
