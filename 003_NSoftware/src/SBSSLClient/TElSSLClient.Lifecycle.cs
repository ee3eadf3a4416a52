/*
 * Sets up, runs and tears down the client side of a secured connection. Init allocates the working
 * buffers, key-material holders, extension sets and default curve choices, and Destroy frees them.
 * Open resets per-connection state and starts negotiation through SSLNegotiate, or, when FEnabled
 * is false, opens the link as plain pass-through. DataAvailable pulls transport bytes through
 * FTmpBuffer into FByteBuffer and hands complete input to AnalyzeBuffer, while SendData cuts
 * outgoing data into chunks and picks a record sender from the negotiated version. Open, Close,
 * SendData, SendEmptyDataPacket and the datagram receive path all run between EnterCS and LeaveCS.
 */
using System;

using SBSymmetricCrypto;
using SBX509;
using SBCustomCertStorage;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using SBCertValidator;
using SBSSLCommon;
using SBSSLConstants;
using SBUtils;

namespace SBSSLClient {
	public partial class TElSSLClient : TElSSLClass {
		/// <summary>
		/// Called from the constructor, so every field set here holds before any other member runs.
		/// Each of the five working buffers comes from the shared memory manager at 65536 bytes and
		/// goes back to it in Destroy.
		/// </summary>
		protected internal void Init() {
			TElSSLClient Self = this;
			this.FByteBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(65536);
			this.FDecBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(65536);
			this.FOutBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(65536);
			this.FByteHandshakeBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(65536);
			this.FHandshakeBufferToSecret = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(65536);
			
			// Random values are sized to 32 bytes and pre-master and master secrets to 48 bytes
			// for both the SSL3 and TLS1 field sets; the SSL2 init vector gets 8 bytes.
			SBUtils.__Global.SetLength(ref FSSL3ClientRandom, 32);
			SBUtils.__Global.SetLength(ref FSSL3ServerRandom, 32);
			SBUtils.__Global.SetLength(ref FSSL3PreMasterSecret, 48);
			SBUtils.__Global.SetLength(ref FSSL3MasterSecret, 48);
			SBUtils.__Global.SetLength(ref FTLS1ClientRandom, 32);
			SBUtils.__Global.SetLength(ref FTLS1ServerRandom, 32);
			SBUtils.__Global.SetLength(ref FTLS1PreMasterSecret, 48);
			SBUtils.__Global.SetLength(ref FTLS1MasterSecret, 48);
			SBUtils.__Global.SetLength(ref FSSL2InitVector, 8);
			// Cipher suite lists start as empty arrays rather than null.
			this.FSSL2ClientCipherSuites = new TSSL2CipherSuite[0];
			this.FSSL3CipherSuites = new TSSL3CipherSuite[0];
			this.FSSL2ServerCipherSuites = new TSSL2CipherSuite[0];
			this.FTLS1CipherSuites = new TSSL3CipherSuite[0];

			this.FUsedCertificateTypeExtension = SBSSLConstants.TSBCertificateTypeExtension.cteAuto;
			
			// Each key-material holder is created up front and freed in Destroy.
			this.FRSAParams = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			// If creating the DH holder throws, the exception is rethrown only when
			// DefaultExceptionHandler returns true; otherwise Init goes on and FDHParams stays
			// null.
			try {
				this.FDHParams = new SBPublicKeyCrypto.TElDHKeyMaterial();
			} catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
					throw;
			}
			this.FDSSParams = new SBPublicKeyCrypto.TElDSAKeyMaterial();
			// Same handling as for the DH holder: a swallowed exception leaves FECParams null.
			try
			{
				this.FECParams = new SBPublicKeyCrypto.TElECKeyMaterial();
			}
			catch(Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
					throw;
			}
			// The EC key starts empty.
			SBUtils.__Global.SetLength(ref FECKey, 0);
			FECCurve = 25088;
			this.FSRPParams = new SBPublicKeyCrypto.TElSRPKeyMaterial();
			this.FEnabled = true;
			this.FZlibInputInitialized = false;
			this.FZlibOutputInitialized = false;
			
			this.FClientCertificates = new TElMemoryCertStorage((SBBaseClasses.Component)null);
			this.FClientRawKeys = new TElKeyMaterialStorage((SBBaseClasses.Component)null);
			this.FExtensions = new TElClientSSLExtensions();
			this.FPeerExtensions = new TElServerSSLExtensions();
			this.FTLS13SessionTickets = new TElSSLSessionTicketManager();
			this.FMaxFragmentLength = 8192;
			this.FSRPUsername = "";
			this.FSRPPassword = "";
			// ResetCryptos runs before any handshake so the crypto state starts in its reset form.
			Self.ResetCryptos();
			this.FCertHashAlgorithm = 32767;
			this.FClientCertHashAlgorithm = 32767;
			SBUtils.__Global.SetLength(ref FSessionTicket, 0);
			// Curve entries 1 through 30 are switched on; with EnableClientSideFFDHE set in the
			// environment, entries 256 through 260 are switched on as well.
			Int32 Ecc = 30;
			for (Int32 b = 1; b <= Ecc; b++) {
				Self.set_ECCurves(b, true);
			}
			if (SBSSLCommon.__Global.SSLEnvironment().EnableClientSideFFDHE) {
				Ecc = 260;
				for (Int32 b = 256; b <= Ecc; b++) {
					Self.set_ECCurves(b, true);
				}
			}
			// Point-format entries 0, 1 and 2 are all enabled.
			for (Int32 b = (Int32)(0); b <= (Int32)(2); b++) {
				Self.set_ECPoints(b, true);
			}
			this.FRenegotiationAttackPreventionMode = SBSSLCommon.TSBRenegotiationAttackPreventionMode.rapmAuto;
			this.FOptions |= 0x10;
			Self.FVersions = (short)(60);
			// FTmpBuffer starts at 1 << 16 = 65536 bytes; AdjustTemporaryBuffer may later replace
			// it with a larger one.
			this.FTmpBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(1 << 16);
			this.FUseExtendedMasterSecret = false;
			// Records the current tick count as the starting point for key-update timing.
			this.FLastKeyUpdateTick = SBUtils.__Global.GetTickCount();
			this.FEarlyData = null;
			
			this.FRemoteHost = "";
			this.FRemoteIP = "";
			this.FAutoValidateCertificates = true;
			this.FLateCertExchange = true;
			this.FAllowPlainData = false;
		}
		
		/// <summary>
		/// Frees any previously saved input crypto and key material, then moves the current pair
		/// into the saved slots. The move happens only when both FInputCrypto and FInputKeyMaterial
		/// are set; if only one is set, it stays current and the saved slots stay null. After a
		/// move both current fields are null.
		/// </summary>
		protected internal void SaveInputCrypto() {
			Object Tmp;
			if (FPrevInputCrypto != null) {
				Tmp = FPrevInputCrypto;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FPrevInputCrypto = (TElSymmetricCrypto)Tmp;
			}
			if (FPrevInputKeyMaterial != null) {
				Tmp = FPrevInputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FPrevInputKeyMaterial = (TElSymmetricKeyMaterial)Tmp;
			}
			if ((FInputCrypto != null) && (FInputKeyMaterial != null)) {
				FPrevInputCrypto = FInputCrypto;
				FPrevInputKeyMaterial = FInputKeyMaterial;
				FInputCrypto = null;
				FInputKeyMaterial = null;
			}
		}
		
		/// <summary>
		/// Output-side twin of SaveInputCrypto with the same rules: the old saved pair is freed,
		/// and the current pair moves only when both members are non-null.
		/// </summary>
		protected internal void SaveOutputCrypto() {
			Object Tmp;
			if (FPrevOutputCrypto != null) {
				Tmp = FPrevOutputCrypto;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FPrevOutputCrypto = (TElSymmetricCrypto)Tmp;
			}
			if (FPrevOutputKeyMaterial != null) {
				Tmp = FPrevOutputKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FPrevOutputKeyMaterial = (TElSymmetricKeyMaterial)Tmp;
			}
			if ((FOutputCrypto != null) && (FOutputKeyMaterial != null)) {
				FPrevOutputCrypto = FOutputCrypto;
				FPrevOutputKeyMaterial = FOutputKeyMaterial;
				FOutputCrypto = null;
				FOutputKeyMaterial = null;
			}
		}
		
		protected internal override SBSSLCommon.TElSSLConnectionInfo CreateConnectionInfo() {
			SBSSLCommon.TElSSLConnectionInfo Result = new TElClientSSLConnectionInfo(this);
			return Result;
		}
		
		/// <summary>
		/// Picks the session id field by FVersion: 1 gives the SSL2 id, 2 the SSL3 id, and 4, 8, 16
		/// or 32 the TLS1 id. Any other value yields an empty array.
		/// </summary>
		protected internal byte[] GetSessionID() {
			TElSSLClient Self = this;
			byte[] Result;
			if (Self.FVersion == 1) {
				Result = SBUtils.__Global.CloneArray(FSSL2SessionID);
			} else if (Self.FVersion == 2) {
				Result = SBUtils.__Global.CloneArray(FSSL3SessionID);
			} else switch (Self.FVersion) {
				case 4:
				case 8:
				case 16:
				case 32: {
					Result = SBUtils.__Global.CloneArray(FTLS1SessionID);
					break;
				}
				default: {
					Result = SBUtils.__Global.EmptyArray();
					break;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Grows FTmpBuffer and never shrinks it. With a 65536-byte buffer, a need of 70000
		/// releases it and fetches a 70000-byte one, while a need of 100 keeps it. Old contents are
		/// not carried over, so call this before filling the buffer, not between fill and use.
		/// </summary>
		protected internal void AdjustTemporaryBuffer(int Needed) {
			int NeededRef = Needed;
			if (NeededRef > (FTmpBuffer == null ? 0 : FTmpBuffer.Length)) {
				SBSSLCommon.__Global.SSLEnvironment().MemoryManager.ReleaseArray(ref this.FTmpBuffer);
				FTmpBuffer = SBSSLCommon.__Global.SSLEnvironment().MemoryManager.GetArray(Needed);
			}
		}
		
		/// <summary>
		/// Signing is delegated entirely to the OnRemoteSign handler. A missing handler, or one
		/// that leaves the result null or empty, raises an EElSSLClientError.
		/// </summary>
		protected internal byte[] SignRemote(TElPublicKeyMaterial KeyMaterial, TElPublicKeyCrypto Crypto, byte[] Hash) {
			byte[] Result = SBUtils.__Global.EmptyArray();
			if (FOnRemoteSign != null)
				FOnRemoteSign(this, KeyMaterial, Crypto, Hash, ref Result);
			if ((Result == null ? 0 : Result.Length) == 0)
				throw new SBSSLCommon.EElSSLClientError(73742, "Remote signing failed");
			return Result;
		}
		
		protected internal void RaiseInternalException() {
			throw new SBSSLCommon.EElSSLClientError(75797, "Internal error");
		}
		
		/// <summary>
		/// Builds a fresh validator with CRL and OCSP checking on, OCSP preferred, and a revocation
		/// check required, then validates Chain[0] as a server certificate against FRemoteHost and
		/// FRemoteIP at the current UTC time. The chain must hold at least one certificate, because
		/// Chain[0] is read both inside the try block and in the finally block.
		/// </summary>
		protected internal void ValidateServerChain(TElX509CertificateChain Chain, ref SBX509.TSBCertificateValidity Validity, ref Int32 Reason) {
			TElSSLClient Self = this;
			Boolean AutoChainingModeDummy = true;
			TElX509CertificateValidator Validator = new TElX509CertificateValidator();
			try {
				Validator.CheckCRL = true;
				Validator.CheckOCSP = true;
				Validator.CheckValidityPeriodForTrusted = true;
				Validator.IgnoreCAKeyUsage = false;
				Validator.MandatoryCRLCheck = false;
				Validator.MandatoryOCSPCheck = false;
				Validator.MandatoryRevocationCheck = true;
				Validator.ValidateInvalidCertificates = false;
				Validator.RevocationCheckPreference = TSBX509RevocationCheckPreference.rcpPreferOCSP;
				Validator.ForceCompleteChainValidationForTrusted = false;
				// The prepared hook receives the validator and the flag by ref, so it can adjust
				// settings, swap the validator, or clear the flag.
				Self.DoCertValidatorPrepared(ref Validator, Chain[0], ref AutoChainingModeDummy);
				Validator.ValidateForSSL(Chain[0], FRemoteHost, FRemoteIP, SBTypes.TSBHostRole.hrServer, (TElCustomCertStorage)null, true, SBUtils.__Global.UTCNow(), ref Validity, ref Reason);
			} finally {
				// The finally block always copies the validator log into the connection info and
				// fires the finished hook, which may still change Validity and Reason. The
				// validator is freed here only if the flag is still true.
				FConnectionInfo.ValidationLog = Validator.InternalLogger.Log.Text;
				Self.DoCertValidatorFinished(Validator, Chain[0], ref Validity, ref Reason);
				if (AutoChainingModeDummy) {
					Object Tmp = Validator;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Validator = (TElX509CertificateValidator)Tmp;
				}
			}
		}
		
		/// <summary>
		/// If automatic validation is off and an OnCertificateValidate handler exists, each
		/// certificate is offered to the handler from the last index down to 0. The loop stops at
		/// the first result that is not cvOk, so Validity reports that certificate. With an empty
		/// chain the loop never runs and Validity and Reason keep the caller's values. Otherwise
		/// the whole chain goes through ValidateServerChain.
		/// </summary>
		protected internal void ProcessServerChain(TElX509CertificateChain Chain, ref SBX509.TSBCertificateValidity Validity, ref Int32 Reason) {
			TElSSLClient Self = this;
			Int32 I = 0;
			if ((!FAutoValidateCertificates) && (FOnCertificateValidate != null)) {
				for (I = Chain.Count - 1; I >= 0; I--) {
					// Each certificate starts as cvInvalid with reason 0, so a handler that sets
					// nothing rejects it.
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
					Reason = 0;
					Self.DoCertificateValidate(Chain[I], ref Validity, ref Reason);
					if (Validity != SBX509.TSBCertificateValidity.cvOk)
						break;
				}
			} else {
				Validity = SBX509.TSBCertificateValidity.cvInvalid;
				Reason = 0;
				ValidateServerChain(Chain, ref Validity, ref Reason);
			}
		}
		
		public TElSSLClient(SBBaseClasses.Component Owner) {
			this.Init();
		}

        public TElSSLClient() : this((SBBaseClasses.Component)null) { }

        /// <summary>
        /// Calls ResetCryptos first, then frees the owned objects, releases every buffer and secret
        /// array, and clears the cipher suite lists. base.Destroy runs last, after all client-side
        /// state is gone.
        /// </summary>
        public override void Destroy() {
			TElSSLClient Self = this;
			Self.ResetCryptos();
			Object Tmp = FRSAParams;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FRSAParams = (TElRSAKeyMaterial)Tmp;
			Tmp = FDHParams;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FDHParams = (TElDHKeyMaterial)Tmp;
			Tmp = FDSSParams;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FDSSParams = (TElDSAKeyMaterial)Tmp;
			Tmp = FECParams;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FECParams = (TElECKeyMaterial)Tmp;
			Tmp = FSRPParams;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FSRPParams = (TElSRPKeyMaterial)Tmp;
			Tmp = FChain;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FChain = (TElX509CertificateChain)Tmp;
			// CertStorage is only detached here, not freed.
			Self.CertStorage = null;
			Self.FinalizeZlib();
			Tmp = FClientCertificates;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FClientCertificates = (TElMemoryCertStorage)Tmp;
			Tmp = FClientRawKeys;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FClientRawKeys = (TElKeyMaterialStorage)Tmp;
			Tmp = FExtensions;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FExtensions = (TElClientSSLExtensions)Tmp;
			Tmp = FPeerExtensions;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FPeerExtensions = (TElServerSSLExtensions)Tmp;
			Tmp = FTLS13SessionTickets;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FTLS13SessionTickets = (TElSSLSessionTicketManager)Tmp;
			// The five working buffers from Init go back through TElSSLEnvironment.ReleaseArray;
			// the key and secret arrays use the general ReleaseArray.
			SBSSLCommon.TElSSLEnvironment.ReleaseArray(ref this.FByteBuffer);
			SBSSLCommon.TElSSLEnvironment.ReleaseArray(ref this.FDecBuffer);
			SBUtils.__Global.ReleaseArray(ref this.FECKey);
			SBSSLCommon.TElSSLEnvironment.ReleaseArray(ref this.FOutBuffer);
			SBSSLCommon.TElSSLEnvironment.ReleaseArray(ref this.FByteHandshakeBuffer);
			SBSSLCommon.TElSSLEnvironment.ReleaseArray(ref this.FHandshakeBufferToSecret);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2Challenge);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2ClientReadKey);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2ClientWriteKey);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2ConnectionID);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2InitVector);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2ServerCertificate);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2CertificateChallengeData);
			SBUtils.__Global.ReleaseArray(ref this.FSSL2SessionID);
			SBUtils.__Global.ReleaseArray(ref this.FInputGCMNonce);
			
			SBUtils.__Global.ReleaseArray(ref FSSL3ClientRandom);
			SBUtils.__Global.ReleaseArray(ref FSSL3ServerRandom);
			SBUtils.__Global.ReleaseArray(ref FSSL3DHPreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3PreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3EncryptedPreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3MasterSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3ClientWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3ServerWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3TempServerWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FSSL3ClientWriteKey);
			SBUtils.__Global.ReleaseArray(ref FSSL3ServerWriteKey);
			SBUtils.__Global.ReleaseArray(ref FSSL3ClientWriteIV);
			SBUtils.__Global.ReleaseArray(ref FSSL3ServerWriteIV);
			SBUtils.__Global.ReleaseArray(ref FTLS1ClientRandom);
			SBUtils.__Global.ReleaseArray(ref FTLS1ServerRandom);
			SBUtils.__Global.ReleaseArray(ref FTLS1PreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1DHPreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1ECPreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1PSKPreMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1MasterSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1ClientWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1ServerWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1TempServerWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1PrevClientWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1PrevServerWriteMACSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS1ClientWriteKey);
			SBUtils.__Global.ReleaseArray(ref FTLS1ServerWriteKey);
			SBUtils.__Global.ReleaseArray(ref FTLS1ClientWriteIV);
			SBUtils.__Global.ReleaseArray(ref FTLS1ServerWriteIV);
			SBUtils.__Global.ReleaseArray(ref FTLS13ClientTrafficSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS13ServerTrafficSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS13ResMasterSecret);
			SBUtils.__Global.ReleaseArray(ref FTLS13ExporterMasterSecret);
			
			SBUtils.__Global.ReleaseArray(ref FPSKIdentityHint);
			SBUtils.__Global.ReleaseArray(ref FHandshakeSpool);
			SBUtils.__Global.ReleaseArray(ref FDTLSCookie);
			SBUtils.__Global.ReleaseArray(ref FDTLSHandshakeCache);
			
			SBUtils.__Global.ReleaseArray(ref FClientHelloCache);
			SBUtils.__Global.ReleaseArray(ref FLastClientVerify);
			SBUtils.__Global.ReleaseArray(ref FLastServerVerify);
			SBUtils.__Global.ReleaseArray(ref FSessionTicket);
			SBSSLCommon.TElSSLEnvironment.ReleaseArray(ref this.FTmpBuffer);
			this.FSRPUsername = "";
			this.FSRPPassword = "";
			
			// Each cipher suite array is first cut to length 0 and then set to null.
			Tmp = FSSL2ClientCipherSuites;
			SBUtils.__Global.SetLength(ref Tmp, 0);
			FSSL2ClientCipherSuites = (TSSL2CipherSuite[])Tmp;
			this.FSSL2ClientCipherSuites = null;
			Tmp = FSSL3CipherSuites;
			SBUtils.__Global.SetLength(ref Tmp, 0);
			FSSL3CipherSuites = (TSSL3CipherSuite[])Tmp;
			this.FSSL3CipherSuites = null;
			Tmp = FSSL2ServerCipherSuites;
			SBUtils.__Global.SetLength(ref Tmp, 0);
			FSSL2ServerCipherSuites = (TSSL2CipherSuite[])Tmp;
			this.FSSL2ServerCipherSuites = null;
			Tmp = FTLS1CipherSuites;
			SBUtils.__Global.SetLength(ref Tmp, 0);
			FTLS1CipherSuites = (TSSL3CipherSuite[])Tmp;
			this.FTLS1CipherSuites = null;
			base.Destroy();
		}
		
		public override void Configure(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration) {
			gpa();
			base.Configure(Configuration);
		}
		/// <summary>
		/// Checks the license state before any connection state changes, then seeds the random
		/// generator.
		/// </summary>
		public override void Open() {
			TElSSLClient Self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (((SBUtils.__Global.SwSLicenseKeySet()) && (!SBUtils.__Global.SwSPackageIncluded(7))) && (!SBUtils.__Global.SwSPackageIncluded(8))) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1 && FEnabled) __Global.TickCounter();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			// Everything from here on runs inside the critical section and resets per-connection
			// state so that Open can be called again on the same object.
			Self.EnterCS();
			try {
				FConnectionInfo.Reset();
				this.FTotalBytesSent = 0;
				this.FTotalBytesReceived = 0;
				this.FSecureHandshake = false;
				this.FConnectionOpened = false;
				this.FRenegotiating = false;
				this.FCertificateRequestReceived = false;
				this.FCompressionAlgorithm = 0;
				this.FCertHashAlgorithm = 32767;
				this.FClientCertHashAlgorithm = 32767;
				FLastClientVerify = SBUtils.__Global.EmptyArray();
				FLastServerVerify = SBUtils.__Global.EmptyArray();
				FTLS13CertVerifyHandshakeHash = SBUtils.__Global.EmptyArray();
				FTLS13FinishedHandshakeHash = SBUtils.__Global.EmptyArray();
				FTLS13CertReqCtx = SBUtils.__Global.EmptyArray();
				FTLS13PSKSecret = SBUtils.__Global.EmptyArray();
				FTLS13DHESecret = SBUtils.__Global.EmptyArray();
				// A server chain left over from an earlier connection is freed here.
				Object Tmp = FChain;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				FChain = (TElX509CertificateChain)Tmp;
				FClientCertificates.Clear();
				FClientRawKeys.Clear();
				FTLS13SessionTickets.Clear();
				FPeerExtensions.Clear();
				FPeerExtensions.DisableAll();
				FExtensions.ClearAcceptableCAs();
				SBUtils.__Global.SetLength(ref FPSKIdentityHint, 0);
				SBUtils.__Global.SetLength(ref FHandshakeSpool, 0);
				Self.ResetCryptos();
				Self.FinalizeZlib();
				SBUtils.__Global.SetLength(ref FSessionTicket, 0);
				FEarlyDataDelivered = false;
				if (FEnabled) {
					FNegotiationFailed = false;
					// Each open resets the fragment length to 8192, matching the value set in
					// Init.
					FMaxFragmentLength = 8192;
					if (FUseDTLS) {
						// On a datagram transport, bit 16 is cleared from FVersions, and the
						// retransmission timer and packet windows are reset before negotiation
						// starts.
						Self.FVersions &= unchecked((Int16)(~16));
						if (FDTLSRetransmissionTimer != null)
							FDTLSRetransmissionTimer.Interval = TimerValue;
						Self.DTLSResetPacketWindow();
						Self.DTLSResetPrevPacketWindow();
					}
					// SSLNegotiate(true) starts the handshake.
					Self.SSLNegotiate(true);
				}
				else {
					// With FEnabled false, no handshake takes place: the connection is marked
					// active and open, the info is set up as non-secure, and the open event fires
					// right away.
					FActive = true;
					FConnectionOpened = true;
					FConnectionInfo.InitializeNonSecure();
					DoOpenConnection();
				}
			} finally {
				Self.LeaveCS();
			}
		}
		
		/// <summary>
		/// A non-silent close on an enabled client goes through SSLNegotiate(false); a disabled
		/// client reports a normal close at once. A silent close sets FSessionClosed and reports
		/// the close without negotiating. The server chain is freed in every case.
		/// </summary>
		public override void Close(Boolean Silent = false) {
			TElSSLClient Self = this;
			Self.EnterCS();
			try {
				if (!Silent) {
					if (FEnabled)
						Self.SSLNegotiate(false);
					else
						DoCloseConnection(SBUtils.TSBCloseReason.crClose);
				} else {
					FSessionClosed = true;
					DoCloseConnection(SBUtils.TSBCloseReason.crClose);
				}
				if (FChain != null) {
					Object Tmp = FChain;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					FChain = (TElX509CertificateChain)Tmp;
				}
			} finally {
				Self.LeaveCS();
			}
		}
		
		/// <summary>
		/// Pulls transport data in one of three ways: a stream transport fills a record of known
		/// size, a datagram transport reads whole packets, and a disabled client passes bytes
		/// straight through.
		/// </summary>
		public override void DataAvailable() {
			TElSSLClient Self = this;

			Int32 Temp = 0;
			if (FEnabled) {
				if (!FUseDTLS) {
					// Stream mode appends only the FByteBufferNeeded bytes still missing at
					// FByteBufferIndex. With index 5 and 100 needed, a 40-byte read leaves index
					// 45 and 60 needed, and AnalyzeBuffer waits until needed reaches 0.
					if (FByteBufferNeeded > 0) {
						Int32 WorkBuffer = FByteBufferIndex + FByteBufferNeeded;
						// A pending total above 1 << 18 = 262144 bytes ends the connection with a
						// fatal record-overflow alert, an error and a close.
						if (WorkBuffer > 1 << 18) {
							Self.SSLSendAlert(SBSSLCommon.TSBAlertLevel.alFatal, SBSSLCommon.TSBAlertDescription.adRecordOverflow);
							Self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adRecordOverflow), true, false);
							DoCloseConnection(SBUtils.TSBCloseReason.crError);
							return;
						}
						if ((FByteBuffer == null ? 0 : FByteBuffer.Length) < WorkBuffer)
							SBSSLCommon.__Global.SSLEnvironment().MemoryManager.ResizeArray(ref this.FByteBuffer, WorkBuffer);
						Self.AdjustTemporaryBuffer(FByteBufferNeeded);
						DoReceive(ref FTmpBuffer, FByteBufferNeeded, out Temp);
						if (Temp > 0)
							SBUtils.__Global.SBMove(this.FTmpBuffer, 0, this.FByteBuffer, this.FByteBufferIndex, Temp);
						// A negative read count returns before the index and the needed count
						// change.
						if (Temp < 0) return;
						FByteBufferIndex += Temp; FByteBufferNeeded -= Temp;
						if (FByteBufferNeeded == 0)
							Self.AnalyzeBuffer();
					}
				} else {
					Self.EnterCS();
					try {
						// Each datagram read asks for up to 65536 bytes and copies them to the
						// start of FByteBuffer. Init allocates FByteBuffer at that size and it is
						// only ever resized upward.
						FByteBufferNeeded = 1 << 16;
						Self.AdjustTemporaryBuffer(FByteBufferNeeded);
						DoReceive(ref FTmpBuffer, FByteBufferNeeded, out Temp);
						if (Temp > 0)
							SBUtils.__Global.SBMove(this.FTmpBuffer, 0, this.FByteBuffer, 0, Temp);
						if (Temp > 0) {
							// When plain data is allowed and the packet does not look like DTLS,
							// it goes to OnPlainData and the index is reset to 0; all other
							// packets go through AnalyzeBuffer.
							if ((FAllowPlainData) && (!__Global.LooksLikeDTLSPacket(this.FByteBuffer, 0, Temp))) {
								if (FOnPlainData != null)
									FOnPlainData(this, SBUtils.__Global.CloneArray(FByteBuffer, 0, Temp));
								FByteBufferIndex = 0;
							} else {
								FByteBufferIndex = Temp;
								Self.AnalyzeBuffer();
							}
						}
					} finally {
						Self.LeaveCS();
					}
				}
			} else {
				// A disabled client reads up to 32768 bytes per call and hands them to DoData
				// unchanged.
				Self.AdjustTemporaryBuffer(1 << 15);
				DoReceive(ref FTmpBuffer, 1 << 15, out Temp);
				if (Temp > 0)
					DoData(SBUtils.__Global.CloneArray(FTmpBuffer, 0, Temp));
			}
		}
		
		public void SendData(byte[] Buffer) {
			TElSSLClient Self = this;
			// A null buffer is sent as size 0.
			Self.SendData(Buffer, 0, (Buffer == null ? 0 : Buffer.Length));
		}
		/// <summary>
		/// Cuts data into chunks of 8192 bytes on a stream transport or MaxDataSize on a datagram
		/// transport; 20000 bytes over a stream go out as 8192, 8192 and 3616. Over a datagram
		/// transport, data larger than MaxDataSize is rejected unless SplitLongData is set. A size
		/// of 0 or less sends nothing when enabled.
		/// </summary>
		public void SendData(byte[] Buffer, Int32 StartIndex, Int32 Size) {
			TElSSLClient Self = this;
			Self.EnterCS();
			try {
				Int32 SizeToSend = 0;
				Int32 UdpPayloadSize;
				if (FUseDTLS) {
					if ((!SplitLongData) && (Size > MaxDataSize))
						throw new SBSSLCommon.EElSSLError("Data too long");
					UdpPayloadSize = MaxDataSize;
				} else
					UdpPayloadSize = 1 << 13;
				if (FEnabled) {
					Int32 Index = StartIndex;
					while (Size > 0) {
						SizeToSend = (Int32)(SBUtils.__Global.Min((long)UdpPayloadSize, (long)Size));
						// The sender is picked from the negotiated version: 3.1 to 3.3 uses TLS1
						// records unless FVersion is 32, and DTLS versions use them too. Version
						// 3.4, or 3.3 with FVersion 32, uses TLS13 records, and 3.0 and 2.0 use
						// the SSL3 and SSL2 senders. Any other version sends nothing, but the loop
						// still advances.
						if (((Self.FSSLVersion.Major == 3) && ((Self.FSSLVersion.Minor == 1) || (Self.FSSLVersion.Minor == 2) || (Self.FSSLVersion.Minor == 3))) && (Self.FVersion != 32))
							Self.TLS1SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, Buffer, Index, SizeToSend, FTLS1ClientEpoch);
						else if (((FUseDTLS) && ((2 & Self.Options) == 2) && (Self.FSSLVersion.Major == 1) && (Self.FSSLVersion.Minor == 0)) || ((FUseDTLS) && (Self.FSSLVersion.Major == 254) && (Self.FSSLVersion.Minor == 255)))
							Self.TLS1SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, Buffer, Index, SizeToSend, FTLS1ClientEpoch);
						else if (((Self.FSSLVersion.Major == 3) && (Self.FSSLVersion.Minor == 4)) || ((Self.FSSLVersion.Major == 3) && (Self.FSSLVersion.Minor == 3) && (Self.FVersion == 32)))
							Self.TLS13SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, Buffer, Index, SizeToSend);
						else if ((Self.FSSLVersion.Major == 3) && (Self.FSSLVersion.Minor == 0))
							Self.SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, Buffer, Index, SizeToSend);
						else if ((Self.FSSLVersion.Major == 2) && (Self.FSSLVersion.Minor == 0))
							Self.SSL2SendEncrypted(Buffer, Index, SizeToSend);

						Index += SizeToSend;
						Size -= SizeToSend;
					}					
				} else
					DoSend(Buffer, StartIndex, Size);
			} finally {
				Self.LeaveCS();
			}
		}
		
		/// <summary>
		/// Sends one zero-length application-data record through the same version choice as
		/// SendData; a disabled client sends an empty buffer.
		/// </summary>
		public void SendEmptyDataPacket() {
			TElSSLClient Self = this;
			Self.EnterCS();
			try {
				if (FEnabled) {
					if (((Self.FSSLVersion.Major == 3) && ((Self.FSSLVersion.Minor == 1) || (Self.FSSLVersion.Minor == 2) || (Self.FSSLVersion.Minor == 3))) && (Self.FVersion != 32))
						Self.TLS1SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, SBUtils.__Global.EmptyArray(), 0, 0, FTLS1ClientEpoch);
					else if (((FUseDTLS) && ((2 & Self.Options) == 2) && (Self.FSSLVersion.Major == 1) && (Self.FSSLVersion.Minor == 0)) || ((FUseDTLS) && (Self.FSSLVersion.Major == 254) && (Self.FSSLVersion.Minor == 255)))
						Self.TLS1SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, SBUtils.__Global.EmptyArray(), 0, 0, FTLS1ClientEpoch);
					else if (((Self.FSSLVersion.Major == 3) && (Self.FSSLVersion.Minor == 4)) || ((Self.FSSLVersion.Major == 3) && (Self.FSSLVersion.Minor == 3) && (Self.FVersion == 32)))
						Self.TLS13SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, SBUtils.__Global.EmptyArray(), 0, 0);
					else if ((Self.FSSLVersion.Major == 3) && (Self.FSSLVersion.Minor == 0))
						Self.SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType.ctApplicationData, SBUtils.__Global.EmptyArray(), 0, 0);
					else if ((Self.FSSLVersion.Major == 2) && (Self.FSSLVersion.Minor == 0))
						Self.SSL2SendEncrypted(SBUtils.__Global.EmptyArray(), 0, 0);
				}
				else {
					DoSend(SBUtils.__Global.EmptyArray());
				}
			} finally {
				Self.LeaveCS();
			}
		}
	}
}
