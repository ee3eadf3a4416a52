/*
 * Wraps an SSL/TLS client engine (FClient) in a socket client component. The constructor creates
 * the engine and subscribes this class's Do* methods to its events, and each Do* method passes the
 * call on to a user handler kept in a matching F-field, with this component as sender. Open and
 * StartTLS start or resume the handshake, then pump the message loop until the engine reports
 * Active or a fatal error sets FErrorCode, and throw EElSimpleSSLClientError on failure.
 * ReceiveData drains the FDataBuf/FDataLen buffer, pumping the socket while it holds fewer bytes
 * than asked for. Most properties pass straight through to FClient, so FClient must exist from
 * construction until Destroy.
 */
using System;

namespace SBSimpleSSL {

[SBTypes.PopulateAsyncMethods(true)]
public class TElCustomSimpleSSLClient : SBSocketClient.TElBaseSocketClient, 
        SBSSLCommon.IElSSLCertificateHandlerContainer {
    /// <summary>
    /// Handler slots filled by the public event accessors further down and invoked by the matching
    /// Do* forwarders; each is null until someone subscribes.
    /// </summary>
    protected internal SBSSLClient.TSBChooseCertificateEvent FOnCertificateChoose;
    protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
    protected internal SBSSLClient.TSBCertificateNeededExEvent FOnCertificateNeededEx;
    protected internal SBSSLCommon.TSBRenegotiationRequestEvent FOnRenegotiationRequest;
    protected internal SBSSLClient.TSBSSLCertValidatorPreparedEvent FOnCertValidatorPrepared;
    protected internal SBSSLClient.TSBSSLCertValidatorFinishedEvent FOnCertValidatorFinished;
    /// <summary>
    /// The wrapped engine, created in the constructor and released in Destroy; nearly every member
    /// of this class reads or writes through it.
    /// </summary>
    protected internal SBSSLClient.TElSSLClient FClient;
    protected internal SBTypes.TNotifyEvent FOnCiphersNegotiated;
    protected internal SBSSLClient.TSBCertificateStatusEvent FOnCertificateStatus;
    protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;
    protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;
    protected internal SBSSLClient.TSBClientKeyNeededEvent FOnKeyNeeded;
    protected internal SBSSLClient.TSBClientKeySelectedEvent FOnKeySelected;
    protected internal SBSSLCommon.TSBSSLRemoteSignEvent FOnRemoteSign;
    /// <summary>
    /// Read only by Open when it decides between FClient.Resume and FClient.Open; false by default.
    /// </summary>
    protected internal bool FUseSSLSessionResumption;
    /// <summary>
    /// When true, Open may resume even if the address or port differs from the last successful
    /// connection over the internal socket.
    /// </summary>
    protected internal bool FForceResumeIfDestinationChanges;
    protected internal SBTypes.TNotifyEvent FOnKeepAliveResponse;
    /// <summary>
    /// Called by the base socket client when socket data is ready; the engine reads and processes
    /// it, which may in turn raise OnData or OnError back into this class.
    /// </summary>
    protected internal override void DoDataAvailable() {
        FClient.DataAvailable();
    }

    /// <summary>
    /// Only fatal errors overwrite FErrorCode. The wait loops in Open and StartTLS end as soon as
    /// FErrorCode is nonzero, so a fatal engine error reported here is what stops a handshake wait.
    /// Non-fatal errors reach the user handler but leave FErrorCode as it was.
    /// </summary>
    protected internal virtual void DoError(object Sender, int ErrorCode, 
        bool Fatal, bool Remote) {
        if (Fatal) {
            FErrorCode = ErrorCode;
        }

        if (FOnError != null) {
            FOnError(this, ErrorCode, Fatal, Remote);
        }
    }

    /// <summary>
    /// Unsubscribes the HandleIncomingData delegate added in the constructor; after this call the
    /// engine's decrypted data no longer reaches this component's handler.
    /// </summary>
    protected internal void RemoveInputDataHandler() {
        FClient.OnData -= new SBUtils.TSBDataEvent(HandleIncomingData);
    }

    /// <summary>
    /// Validity is preset to invalid with reason 0 before the handler runs, so a handler that
    /// leaves it untouched rejects the certificate. With no handler attached this throws error
    /// 73740 instead of returning any verdict, so every server certificate needs a user-supplied
    /// decision.
    /// </summary>
    protected internal void DoCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate,
        ref SBX509.TSBCertificateValidity Validity, ref int Reason) {
        Validity = SBX509.TSBCertificateValidity.cvInvalid;
        Reason = 0;
        if (FOnCertificateValidate != null) {
            FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
        } else {
            throw new EElSimpleSSLClientError(73740,
                "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event " +
                "and implement proper certificate validation code there.");
        }
    }

    /// <summary>
    /// Like the other Do* forwarders below, replaces the engine's Sender with this component and
    /// does nothing when no handler is attached. Any ref arguments then stay as the engine passed
    /// them in.
    /// </summary>
    protected internal void DoCiphersNegotiated(object Sender) {
        if (FOnCiphersNegotiated != null) {
            FOnCiphersNegotiated(this);
        }
    }


    /// <summary>
    /// With no handler attached, Certificate is returned as the engine supplied it.
    /// </summary>
    protected internal void DoCertificateNeededEx(object Sender, ref SBX509.TElX509Certificate Certificate) {
        if (FOnCertificateNeededEx != null) {
            FOnCertificateNeededEx(this, ref Certificate);
        }
    }


    /// <summary>
    /// CertificateIndex keeps the engine's value unless a handler changes it.
    /// </summary>
    protected internal void DoCertificateChoose(object Sender , SBX509.TElX509Certificate[] Certificates, 
            ref  int CertificateIndex) {
        if (FOnCertificateChoose != null) {
            FOnCertificateChoose(this, Certificates, ref CertificateIndex);
        }
    }


    /// <summary>
    /// Allow keeps the engine's default when no handler is attached.
    /// </summary>
    protected internal void DoRenegotiationRequest(object Sender, ref bool Allow) {
        if (FOnRenegotiationRequest != null) {
            FOnRenegotiationRequest(this, ref Allow);
        }
    }


    /// <summary>
    /// SignedHash comes back unchanged when no remote-sign handler is attached.
    /// </summary>
    protected internal  void DoRemoteSign(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial,
        SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, 
        ref  byte[] SignedHash) {
        if (FOnRemoteSign != null) {
            FOnRemoteSign(this, KeyMaterial, Crypto, Hash, ref SignedHash);
        }
    }


    /// <summary>
    /// The handler receives the validator by reference, so it may adjust it or replace it before
    /// the engine uses it for Cert.
    /// </summary>
    protected internal  void DoCertValidatorPrepared(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, 
        SBX509.TElX509Certificate Cert) {
        if (FOnCertValidatorPrepared != null) {
            FOnCertValidatorPrepared(this, ref CertValidator, Cert);
        }
    }


    /// <summary>
    /// Lets a handler override the validator's Validity and Reason for Cert after validation has
    /// run.
    /// </summary>
    protected internal  void DoCertValidatorFinished(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, 
        SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, 
        ref  int Reason) {
        if (FOnCertValidatorFinished != null) {
            FOnCertValidatorFinished(this, CertValidator, Cert, ref Validity, ref Reason);
        }
    }


    /// <summary>
    /// Closes the engine before the base socket. An exception from the engine goes to
    /// DefaultExceptionHandler and is rethrown only when that returns true; otherwise it is
    /// swallowed so base.IntClose still runs.
    /// </summary>
    protected internal override void IntClose(bool Force) {
        try {
            FClient.Close(Force);
        } catch (Exception E) {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
                throw;
            }
        }

        base.IntClose(Force);
    }


    protected internal void DoCertificateStatus(object Sender, SBSSLCommon.TSBCertificateStatusType StatusType,
         SBLists.ArrayList Data) {
        if (FOnCertificateStatus != null) {
            FOnCertificateStatus(this, StatusType, Data);
        }
    }


    protected internal void DoExtensionsReceived(object Sender,  SBSSLCommon.TSBSSLExtensionDisposition Disp) {
        if (FOnExtensionsReceived != null) {
            FOnExtensionsReceived(this, Disp);
        }
    }


    protected internal void DoExtensionsPrepared(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disp) {
        if (FOnExtensionsPrepared != null) {
            FOnExtensionsPrepared(this, Disp);
        }
    }


    /// <summary>
    /// Identity, Key and CipherSuite are all by reference: the handler fills in the credentials the
    /// engine will use for the hinted identity.
    /// </summary>
    protected internal void DoKeyNeeded(object Sender, string Hint, ref  byte[] Identity, ref  byte[] Key, 
        ref  int CipherSuite) {
        if (FOnKeyNeeded != null) {
            FOnKeyNeeded(this, Hint, ref Identity, ref Key, ref CipherSuite);
        }
    }


    protected internal void DoKeySelected(object Sender, byte[] Identity) {
        if (FOnKeySelected != null) {
            FOnKeySelected(this, Identity);
        }
    }

    /// <summary>
    /// Acts only while the engine is disabled; if it is already enabled the call returns without
    /// doing anything. The engine is force-closed first to reset its state, then enabled and
    /// opened, and the method blocks until the handshake finishes or fails.
    /// </summary>
    public virtual void StartTLS() {
        if (!FClient.Enabled) {
            FClient.Close(true);
            FClient.Enabled = true;
            FClient.Open();


            var StartTick = SBUtils.__Global.GetTickCount();
            // Both checks run on every pass, so a single pass can report a timeout and a
            // message-loop failure one after the other, each through DoError.
            while (! FClient.Active && (FErrorCode == 0)) {
                // SocketTimeout of 0 disables the limit. Example: SocketTimeout 5000 and StartTick
                // 1000; once the tick count reaches 6000, TickDiff is 5000 and error 73730 is
                // recorded.
                if ((SocketTimeout > 0) && (SBUtils.__Global.TickDiff(StartTick, SBUtils.__Global.GetTickCount()) >= SocketTimeout)) {
                    FErrorCode = 73730;
                    DoError(this, FErrorCode, true, false);
                }

                if (!DoMessageLoop(false)) {
                    FErrorCode = 73729;
                    DoError(this, FErrorCode, true, false);
                }
            }

            // The exception is raised here rather than inside the loop, after DoError has already
            // notified any OnError handler.
            if (FErrorCode != 0) {
                string S;
                // Certificate validation failures get their own message text; every other code
                // uses the generic connection message.
                if (SBSSLCommon.__Global.IsCertificateValidationError(FErrorCode)) {
                    S = "TLS certificate validation failed: error %d; the connection will be terminated";
                } else {
                    S = "Connection failed due to error %d";
                }

                // The code is passed both as the error code and as the argument for the %d in the
                // message.
                throw new EElSimpleSSLClientError(FErrorCode, S, FErrorCode);
            }
        }
    }

    /// <summary>
    /// Acts only while the engine is enabled. Silent is passed to Close as its force argument.
    /// </summary>
    public virtual void StopTLS(bool Silent) {
        const bool Enabled = true;
        if (FClient.Enabled == Enabled) {
            try {
                FClient.Close(Silent);
            } catch (SBSocket.EElSocketError E) {
                // Handle socket error
                if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                    // Socket errors raised while closing are logged at debug level when a dumper
                    // is active and are otherwise ignored, so the engine still gets disabled
                    // below. Other exception types propagate and skip that step.
                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLClient", "SBSimpleSSL", "TElCustomSimpleSSLClient", "StopTLS", E);
                }
            }

            // Leaves the engine disabled so that a later StartTLS performs a fresh handshake.
            FClient.Enabled = false;
        }
    }

    /// <summary>
    /// The socket is opened first, then the engine handshake runs over it; the order matters
    /// because the handshake sends through the open socket.
    /// </summary>
    public override void Open() {
        OpenSocket();

        // Cleared before waiting so a code left over from an earlier attempt does not end the wait
        // loop at once.
        FErrorCode = 0;
        if (FDoUseInternalSocket) {
            // When bit 16 of the engine's Options is set, the server-name extension is rebuilt to
            // hold exactly one host-name entry equal to Address; Clear runs first so repeated
            // Opens do not pile up entries.
            if ((GetControl().Options & 16) == 16) {
                Extensions.ServerName.Enabled = true;
                Extensions.ServerName.Clear();
                Extensions.ServerName.Add();
                Extensions.ServerName[0].Name = Address;
                Extensions.ServerName[0].NameType = SBSSLCommon.TSBSSLServerNameType.ntHostName;
            }

            FClient.RemoteHost = RemoteHost;
            FClient.RemoteIP = RemoteIP;
        }

        // Example: resumption on, internal socket in use, force off, and Address and Port equal to
        // the last successful destination gives true. Change the port and it gives false unless
        // ForceResumeIfDestinationChanges is set. When the internal socket is off, the destination
        // check is skipped.
        bool CanResume = FUseSSLSessionResumption && ((!FUseInternalSocket || FForceResumeIfDestinationChanges) 
                            || (Address == FLastDestAddress) && (Port == FLastDestPort));
        // Drops any bytes still buffered from a previous connection.
        FDataLen = 0;
        // Resumes only when both this component allows it and the engine reports it has a session
        // it can resume; otherwise a full handshake starts.
        if (CanResume && FClient.CanResume) {
            FClient.Resume();
        } else {
            FClient.Open();
        }

        var StartTick = SBUtils.__Global.GetTickCount();
        // Unlike StartTLS, the timeout and the message-loop failure are exclusive, so each pass
        // reports at most one error.
        while (! FClient.Active && (FErrorCode == 0)) {
            if ((SocketTimeout > 0) && (SBUtils.__Global.TickDiff(StartTick, SBUtils.__Global.GetTickCount()) >= SocketTimeout)) {
                FErrorCode = 73730;
                DoError(this, FErrorCode, true, false);
            } else if (!DoMessageLoop(false)) {
                FErrorCode = 73729;
                DoError(this, FErrorCode, true, false);
            }
        }

        // The destination is remembered only after a successful connection over the internal
        // socket; any failure clears it, so the next Open cannot resume on an address match alone.
        if ((FErrorCode == 0) && (FUseInternalSocket)) {
            FLastDestAddress = FAddress;
            FLastDestPort = FPort;
        } else {
            FLastDestAddress = "";
            FLastDestPort = 0;
        }

        // Same message selection and throw as in StartTLS.
        if (FErrorCode != 0) {
            string S;
            if (SBSSLCommon.__Global.IsCertificateValidationError(FErrorCode)) {
                S = "TLS certificate validation failed: error %d; the connection will be terminated";
            } else {
                S = "Connection failed due to error %d";
            }

            throw new  EElSimpleSSLClientError(FErrorCode, S , FErrorCode);
        }
    }

    /// <summary>
    /// The component counts as active only when the base socket and the engine both are.
    /// </summary>
    protected internal override  bool GetActive() {
        bool Result = base.GetActive() && FClient.Active;

        return Result;
    }

    /// <summary>
    /// These accessors read the engine live each time with nothing cached, so values reflect the
    /// current or most recent session.
    /// </summary>
    protected internal short GetActiveCipherSuite() {
        short Result = FClient.CipherSuite;

        return Result;
    }

    protected internal short GetCurrentVersion() {
        short Result = FClient.CurrentVersion;

        return Result;
    }

    protected internal bool GetEnabled() {
        bool Result = FClient.Enabled;

        return Result;
    }

    protected internal SBCustomCertStorage.TElCustomCertStorage GetCertStorage() {
        SBCustomCertStorage.TElCustomCertStorage Result = FClient.CertStorage;

        return Result;
    }

    /// <summary>
    /// Setters like this one write straight into the engine; the values take effect according to
    /// the engine's own rules, typically on the next handshake.
    /// </summary>
    protected internal void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Storage) {
        FClient.CertStorage = Storage;
    }

    protected internal SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage() {
        SBCustomCertStorage.TElCustomCertStorage Result = FClient.ClientCertStorage;

        return Result;
    }

    protected internal void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value) {
        FClient.ClientCertStorage = Value;
    }

    protected internal void SetEnabled(bool Value) {
        FClient.Enabled  = Value;
    }

    protected internal string GetSRPUserName() {
        string Result = FClient.SRPUsername;

        return Result;
    }

    protected internal void SetSRPUserName(string Value) {
        FClient.SRPUsername = Value;
    }

    protected internal string GetSRPPassword() {
        string Result = FClient.SRPPassword;

        return Result;
    }

    protected internal void SetSRPPassword(string Value) {
        FClient.SRPPassword = Value;
    }

    protected internal short GetCompressionAlgorithm() {
        short Result = FClient.CompressionAlgorithm;

        return Result;
    }

    protected internal SBSSLCommon.TElClientSSLExtensions GetExtensions() {
        SBSSLCommon.TElClientSSLExtensions Result = FClient.Extensions;

        return Result;
    }

    protected internal SBSSLCommon.TElCustomSSLExtensions GetPeerExtensions() {
        SBSSLCommon.TElCustomSSLExtensions Result = FClient.PeerExtensions;

        return Result;
    }

    protected internal short GetVersions() {
        short Result = FClient.Versions;

        return Result;
    }

    protected internal void SetVersions(short Value) {
        FClient.Versions = Value;
    }

    protected internal bool GetUseExtendedMasterSecret() {
        bool Result = FClient.UseExtendedMasterSecret;

        return Result;
    }

    protected internal void SetUseExtendedMasterSecret(bool Value) {
        FClient.UseExtendedMasterSecret = Value;
    }

    protected internal short GetSSLOptions() {
        short Result = FClient.Options;

        return Result;
    }

    protected internal void SetSSLOptions(short Value) {
        FClient.Options = Value;
    }

    protected internal SBSSLCommon.TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode() {
        SBSSLCommon.TSBRenegotiationAttackPreventionMode Result = FClient.RenegotiationAttackPreventionMode;

        return Result;
    }

    protected internal void SetRenegotiationAttackPreventionMode(SBSSLCommon.TSBRenegotiationAttackPreventionMode Value) {
        FClient.RenegotiationAttackPreventionMode = Value;
    }

    protected internal long GetTotalBytesSent() {
        long Result = FClient.TotalBytesSent;

        return Result;
    }

    protected internal long GetTotalBytesReceived() {
        long Result = FClient.TotalBytesReceived;

        return Result;
    }

    protected internal SBSSLCommon.TElSSLConnectionInfo GetConnectionInfo() {
        SBSSLCommon.TElSSLConnectionInfo Result = FClient.ConnectionInfo;

        return Result;
    }

    protected internal SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams() {
        SBPublicKeyCrypto.TElRemoteSigningParams Result = FClient.RemoteSigningParams;

        return Result;
    }

    protected internal System.IO.Stream GetEarlyData() {
        System.IO.Stream Result = FClient.EarlyData;

        return Result;
    }

    protected internal void SetEarlyData(System.IO.Stream Value) {
        FClient.EarlyData = Value;
    }

    protected internal bool GetAutoValidateCertificates() {
        bool Result = FClient.AutoValidateCertificates;

        return Result;
    }

    protected internal void SetAutoValidateCertificates(bool Value) {
        FClient.AutoValidateCertificates = Value;
    }

    /// <summary>
    /// Index selects a cipher suite in the engine's table; the result tells whether that suite is
    /// enabled.
    /// </summary>
    public bool GetCipherSuite(short Index) {
        bool Result = FClient.GetCipherSuite(Index);

        return Result;
    }

    public void SetCipherSuite(short Index, bool Value) {
        FClient.SetCipherSuite(Index, Value);
    }

    /// <summary>
    /// Enables or queries one elliptic curve by index in the engine's curve table.
    /// </summary>
    public bool GetECCurve(int Index) {
        bool Result = FClient.get_ECCurves(Index);

        return Result;
    }

    public void SetECCurve(int Index, bool Value) {
        FClient.set_ECCurves(Index, Value);
    }

    /// <summary>
    /// Priority values go straight to the engine and are not checked here.
    /// </summary>
    public int GetCipherSuitePriority(short Index) {
        int Result = FClient.get_CipherSuitePriorities(Index);

        return Result;
    }

    public void SetCipherSuitePriority(short Index, int Value) {
        FClient.set_CipherSuitePriorities(Index, Value);
    }

    public bool GetCompressionAlgorithms(short Index) {
        bool Result = FClient.get_CompressionAlgorithms(Index);

        return Result;
    }

    public void SetCompressionAlgorithms(short Index, bool Value) {
        FClient.set_CompressionAlgorithms(Index, Value);
    }

    /// <summary>
    /// Returns FClient typed as its base SSL class; Open uses it to read the engine's Options.
    /// </summary>
    protected SBSSLCommon.TElSSLClass GetControl() {
        SBSSLCommon.TElSSLClass Result = FClient;

        return Result;
    }


    /// <summary>
    /// Explicit interface members forward to the protected methods, so the certificate-handler API
    /// is reachable through the interface or from subclasses but not publicly on this type.
    /// </summary>
    SBSSLCommon.TElSSLClass SBSSLCommon.IElSSLCertificateHandlerContainer.GetControl() {
        return GetControl();
    }


    /// <summary>
    /// Forwards to FClient through the same interface; the cast throws InvalidCastException if the
    /// engine does not implement it.
    /// </summary>
    protected void AddCertTypeHandler(SBSSLCommon.TElSSLCertificateTypeHandler Handler) {
        ((SBSSLCommon.IElSSLCertificateHandlerContainer)FClient).AddCertTypeHandler(Handler);
    }


    void SBSSLCommon.IElSSLCertificateHandlerContainer.AddCertTypeHandler(SBSSLCommon.TElSSLCertificateTypeHandler Handler) {
        AddCertTypeHandler(Handler);
    }


    /// <summary>
    /// Removal is delegated to the engine, just as adding is.
    /// </summary>
    protected void RemoveCertTypeHandler(SBSSLCommon.TElSSLCertificateTypeHandler Handler) {
        ((SBSSLCommon.IElSSLCertificateHandlerContainer)FClient).RemoveCertTypeHandler(Handler);
    }


    void SBSSLCommon.IElSSLCertificateHandlerContainer.RemoveCertTypeHandler(SBSSLCommon.TElSSLCertificateTypeHandler Handler) {
        RemoveCertTypeHandler(Handler);
    }

    /// <summary>
    /// Looks up the handler registered on the engine for CertType.
    /// </summary>
    protected SBSSLCommon.TElSSLCertificateTypeHandler GetCertTypeHandler(SBSSLConstants.TElSSLCertificateType CertType) {
        SBSSLCommon.TElSSLCertificateTypeHandler Result = ((SBSSLCommon.IElSSLCertificateHandlerContainer)FClient).GetCertTypeHandler(CertType);

        return Result;
    }


    SBSSLCommon.TElSSLCertificateTypeHandler SBSSLCommon.IElSSLCertificateHandlerContainer.GetCertTypeHandler(
            SBSSLConstants.TElSSLCertificateType CertType) {
        return GetCertTypeHandler(CertType);
    }

    /// <summary>
    /// Reads and writes FClient.Enabled, the same flag that StartTLS and StopTLS test and set.
    /// </summary>
    public virtual bool Enabled {
        get {
            return GetEnabled();
        } set {
            SetEnabled(value);
        }
    }

    /// <summary>
    /// The engine is created with no owner, and every engine event this class handles is wired
    /// here, so the Do* forwarders are live from construction. Port defaults to 443, and session
    /// resumption stays off until enabled.
    /// </summary>
    public TElCustomSimpleSSLClient(SBBaseClasses.TSBComponentBase AOwner) {
        FClient = new SBSSLClient.TElSSLClient(null);
        FClient.OnSend +=  DoSend;
        FClient.OnReceive +=  DoReceive;
        FClient.OnData +=  HandleIncomingData;
        FClient.OnCertificateValidate +=  DoCertificateValidate;
        FClient.OnCertificateNeededEx +=  DoCertificateNeededEx;
        FClient.OnError +=  DoError;
        FClient.OnCiphersNegotiated +=  DoCiphersNegotiated;
        FClient.OnCertificateStatus +=  DoCertificateStatus;
        FClient.OnKeyNeeded +=  DoKeyNeeded;
        FClient.OnKeySelected +=  DoKeySelected;
        FClient.OnExtensionsReceived +=  DoExtensionsReceived;
        FClient.OnExtensionsPrepared +=  DoExtensionsPrepared;
        FClient.OnRenegotiationRequest +=  DoRenegotiationRequest;
        FClient.OnRemoteSign +=  DoRemoteSign;
        FClient.OnCertValidatorPrepared +=  DoCertValidatorPrepared;
        FClient.OnCertValidatorFinished +=  DoCertValidatorFinished;
        FClient.OnCertificateChoose +=  DoCertificateChoose;
        Port = 443;
        FDataLen = 0;
        FUseSSLSessionResumption = false;
        FForceResumeIfDestinationChanges = false;
    }

    /// <summary>
    /// Convenience constructor with no owner.
    /// </summary>
    public TElCustomSimpleSSLClient() :
            this(null) {
    }

    /// <summary>
    /// Frees the engine through an object temporary, as FreeAndNil takes an object by reference,
    /// then writes the result back to FClient before base cleanup.
    /// </summary>
    public override void Destroy() {
        object ClientObj = FClient;
        SBUtils.__Global.FreeAndNil(ref ClientObj);
        FClient = ClientObj as SBSSLClient.TElSSLClient;
        base.Destroy();
    }

    /// <summary>
    /// Applies one of the engine's predefined configurations, which may replace earlier version and
    /// cipher settings.
    /// </summary>
    public void Configure(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration) {
        FClient.Configure(Configuration);
    }


    /// <summary>
    /// Sends S.Length bytes of the converted buffer; a null string sends a count of 0. Example:
    /// "abc" sends 3. The temporary buffer is released after sending.
    /// </summary>
    public void SendText(string S) {
        byte[]    Buffer = SBUtils.__Global.BytesOfString(S);
        SendData(Buffer, (S != null) ? S.Length : 0);
        SBUtils.__Global.ReleaseArray(ref Buffer);
    }


    /// <summary>
    /// Copies the other client's component settings, SRP credentials and resumption flag, then
    /// joins the two engines. The last destination is copied only when both sides use the internal
    /// socket, so that resumption checks in Open match the copied state.
    /// </summary>
    public void Join(TElCustomSimpleSSLClient Client) {
        Assign(Client);
        SRPUserName = Client.SRPUserName;
        SRPPassword = Client.SRPPassword;
        FUseSSLSessionResumption = Client.FUseSSLSessionResumption;

        FClient.Join(Client.FClient);
        if ((FUseInternalSocket) && (Client.FUseInternalSocket)) {
            FLastDestAddress = Client.FLastDestAddress;
            FLastDestPort = Client.FLastDestPort;
        }
    }

    /// <summary>
    /// A null buffer is sent with a count of 0.
    /// </summary>
    public void SendData(byte[] Buffer) {
        SendData(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
    }

    /// <summary>
    /// Each send records FLastOpTick before handing the bytes to the engine for encryption.
    /// </summary>
    public void SendData(byte[] Buffer, int Size) {
        FLastOpTick = SBUtils.__Global.GetTickCount();
        FClient.SendData(Buffer, 0, Size);
    }

    public void SendData(byte[] Buffer, int StartIndex, int Count) {
        FLastOpTick = SBUtils.__Global.GetTickCount();
        FClient.SendData(Buffer, StartIndex, Count);
    }

    /// <summary>
    /// Also updates FLastOpTick even though no payload is sent.
    /// </summary>
    public void SendEmptyDataPacket() {
        FLastOpTick = SBUtils.__Global.GetTickCount();
        FClient.SendEmptyDataPacket();
    }

    /// <summary>
    /// Fills Buffer with up to Size bytes and sets Size to the number delivered. With ReadAll it
    /// keeps pumping until Size bytes are buffered; otherwise it returns as soon as any data is
    /// available.
    /// </summary>
    public void ReceiveData(ref byte[] Buffer, ref int Size, bool ReadAll = true) {
        // Buffered data can still be read after the connection drops; the error comes only when
        // the engine is inactive and nothing is buffered.
        if (!FClient.Active && (FDataLen == 0)) {
            throw new  EElSimpleSSLClientError(73739,
                "Connection not present");
        }

        FLastOpTick = SBUtils.__Global.GetTickCount();
        // Set before the loop so its first pass runs; the loop keeps going only while it stays
        // true.
        FDataReceived = true;
        if (FClient.Active) {
            // Runs while fewer bytes are buffered than requested and the engine stays active, so a
            // closed connection ends the wait with whatever data has arrived.
            while ((Size > FDataLen && FDataReceived) && FClient.Active) {
                if (!ReadAll && (FDataLen > 0)) {
                    break;
                }

                // A failed message loop raises error 73729 directly from here, without going
                // through DoError.
                if (DoMessageLoop(true)) {
                    try {
                        if (FDoUseInternalSocket) {
                            int Timeout;
                            // A SocketTimeout of 0 is passed to CanReceive as -1 rather than 0.
                            if (SocketTimeout == 0) {
                                Timeout = -1;
                            } else {
                                Timeout = SocketTimeout;
                            }

                            // When the socket has data within the timeout, the engine processes
                            // it, which can add decrypted bytes to the buffer.
                            if (FSocket.CanReceive(Timeout)) {
                                FClient.DataAvailable();
                            } else if ((ReadAll && !(FDataLen == Size)) || (!ReadAll && FDataLen == 0)) {
                                throw new  EElSimpleSSLClientError(96270,
                                    "Connection timeout");
                            } else {
                                FDataReceived = ReadAll;
                            }
                        } else {
                            // With an external socket there is no wait; the engine is asked to
                            // process data on every pass.
                            FClient.DataAvailable();
                        }
                    } catch (EElSimpleSSLClientError E) {
                        if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)) {
                           SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSLClient", "SBSimpleSSL", "TElCustomSimpleSSLClient", "ReceiveData", E);
                        }
                        // Partial data beats an error: if anything is buffered, the loop ends and
                        // returns it; only an empty buffer lets the exception propagate.
                        if (FDataLen > 0) {
                            break;
                        } else {
                            throw;
                        }
                    }
                } else {
                    throw new  EElSimpleSSLClientError(73729,
                        "Connection error %d",
                            73729);
                }
            }
        }

        // Example: FDataLen 10 and Size 4 copies 4 bytes, shifts the other 6 to the front and
        // leaves FDataLen 6 with Size still 4. A later call with Size 10 copies those 6, sets Size
        // to 6 and FDataLen to 0.
        if (FDataLen > 0) {
            int ReadResult = (int)SBUtils.__Global.Min(Size, FDataLen);
            if ((ReadResult > 0) && (Buffer != null)) {
                SBUtils.__Global.SBMove(FDataBuf, 0, Buffer, 0, ReadResult);
                if (Size < FDataLen) {
                    SBUtils.__Global.SBMove(FDataBuf, Size, FDataBuf, 0, FDataLen - Size);
                    FDataLen -= Size;
                } else {
                    Size = FDataLen;
                    FDataLen = 0;
                }

                // The buffer shrinks to FDataLen once less than half of it is in use. In the
                // example, a 10-byte buffer holding 0 bytes is cut to length 0; holding 6, it is
                // kept.
                if (FDataLen < (((FDataBuf != null) ? FDataBuf.Length : 0) >> 1)) {
                    SBUtils.__Global.SetLength(ref FDataBuf, FDataLen);
                }
            } else {
                // A null Buffer or a non-positive count delivers nothing and leaves the buffered
                // data in place.
                Size = 0;
            }
        } else {
            Size = 0;
        }
    }

    /// <summary>
    /// Reads into a temporary array of Count bytes, copies the delivered bytes to Buffer at
    /// StartIndex and returns their count; the finally block releases the temporary array even when
    /// ReceiveData throws.
    /// </summary>
    public int ReceiveData(byte[] Buffer, int StartIndex, int Count, bool ReadAll = true) {
        byte[] Buf = null; 
        try {
            int BufferLen = Count;
            SBUtils.__Global.SetLength(ref Buf, BufferLen);
            ReceiveData(ref Buf, ref BufferLen, ReadAll);
            int Result = BufferLen;
            SBUtils.__Global.SBMove(Buf, 0, Buffer, StartIndex, BufferLen);
            return Result; 
        } finally { 
            SBUtils.__Global.ReleaseArray(ref Buf); 
        }
    }


    /// <summary>
    /// Returns the engine's result for the keep-alive send.
    /// </summary>
    public bool SendKeepAlive() {
        bool Result = FClient.SendKeepAlive();

        return Result;
    }


    /// <summary>
    /// Runs the engine's own certificate validation and returns its Validity and Reason by
    /// reference.
    /// </summary>
    public void InternalValidate(ref SBX509.TSBCertificateValidity Validity, ref int Reason) {
        FClient.InternalValidate(ref Validity, ref Reason);
    }

    /// <summary>
    /// Asks the engine to renegotiate on the live connection; any renegotiation handling goes
    /// through the events wired in the constructor.
    /// </summary>
    public void RenegotiateCiphers() {
        FClient.RenegotiateCiphers();
    }


    /// <summary>
    /// The cipher suite currently in use, as opposed to the enabled set exposed by the CipherSuites
    /// indexer.
    /// </summary>
    public short CipherSuite {
        get {
            return GetActiveCipherSuite();
        }
    }


    /// <summary>
    /// IndexerName makes this indexer appear as CipherSuites to other languages; it toggles
    /// individual suites by index.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CipherSuites")]
    public bool this[short Index] {
        get {
            return GetCipherSuite(Index);
        } set {
            SetCipherSuite(Index, value);
        }
    }


    /// <summary>
    /// These SpecialName get_/set_ pairs act as indexed properties, since C# allows only one
    /// indexer per class.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int get_CipherSuitePriorities(short Index) {
        return GetCipherSuitePriority(Index);
    }


    [System.Runtime.CompilerServices.SpecialName]
    public void set_CipherSuitePriorities(short Index, int value) {
        SetCipherSuitePriority(Index, value);
    }


    [System.Runtime.CompilerServices.SpecialName]
    public bool get_ECCurves(int  Index) {
        return GetECCurve(Index);
    }


    [System.Runtime.CompilerServices.SpecialName]
    public void set_ECCurves(int  Index, bool value) {
        SetECCurve(Index, value);
    }


    /// <summary>
    /// The compression algorithm in use, as opposed to the enabled set exposed by
    /// get_/set_CompressionAlgorithms.
    /// </summary>
    public short CompressionAlgorithm {
        get {
            return GetCompressionAlgorithm();
        }
    }


    [System.Runtime.CompilerServices.SpecialName]
    public bool get_CompressionAlgorithms(short Index) {
        return GetCompressionAlgorithms(Index);
    }


    [System.Runtime.CompilerServices.SpecialName]
    public void set_CompressionAlgorithms(short Index, bool value) {
        SetCompressionAlgorithms(Index, value);
    }


    public short CurrentVersion {
        get {
            return GetCurrentVersion();
        }
    }


    /// <summary>
    /// Returns the engine's live extension object; Open rewrites its server-name list when bit 16
    /// of Options is set.
    /// </summary>
    public SBSSLCommon.TElClientSSLExtensions Extensions {
        get {
            return GetExtensions();
        }
    }


    /// <summary>
    /// Extensions sent by the peer, read from the engine.
    /// </summary>
    public SBSSLCommon.TElCustomSSLExtensions PeerExtensions {
        get {
            return GetPeerExtensions();
        }
    }


    public long TotalBytesSent {
        get {
            return GetTotalBytesSent();
        }
    }


    public long TotalBytesReceived {
        get {
            return GetTotalBytesReceived();
        }
    }


    /// <summary>
    /// The same object as Client, typed as the base SSL class.
    /// </summary>
    public SBSSLCommon.TElSSLClass Control {
        get {
            return GetControl();
        }
    }


    public SBSSLCommon.TElSSLConnectionInfo ConnectionInfo {
        get {
            return GetConnectionInfo();
        }
    }


    public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams {
        get {
            return GetRemoteSigningParams();
        }
    }


    /// <summary>
    /// The stream is handed to the engine, and this component keeps no reference of its own.
    /// </summary>
    public System.IO.Stream EarlyData {
        get {
            return GetEarlyData();
        } set {
            SetEarlyData(value);
        }
    }


    /// <summary>
    /// Each event stores its subscribers in the matching F-field through Delegate.Combine and
    /// Delegate.Remove. The Do* methods invoke that field, so subscribing here is what makes the
    /// engine's callbacks reach user code.
    /// </summary>
    public event SBSSLClient.TSBChooseCertificateEvent OnCertificateChoose {
        add {
            FOnCertificateChoose = (SBSSLClient.TSBChooseCertificateEvent)Delegate.Combine(FOnCertificateChoose, value);
        } remove {
            FOnCertificateChoose = (SBSSLClient.TSBChooseCertificateEvent)Delegate.Remove(FOnCertificateChoose, value);
        }
    }


    public event SBSSLClient.TSBCertificateNeededExEvent OnCertificateNeededEx {
        add {
            FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)Delegate.Combine(FOnCertificateNeededEx, value);
        } remove {
            FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)Delegate.Remove(FOnCertificateNeededEx, value);
        }
    }


    /// <summary>
    /// At least one subscriber is required: without it, DoCertificateValidate throws during the
    /// handshake.
    /// </summary>
    public event SBX509.TSBCertificateValidateEvent OnCertificateValidate {
        add {
            FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value);
        } remove {
            FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value);
        }
    }


    public event SBTypes.TNotifyEvent OnCiphersNegotiated {
        add {
            FOnCiphersNegotiated = (SBTypes.TNotifyEvent)Delegate.Combine(FOnCiphersNegotiated, value);
        } remove {
            FOnCiphersNegotiated = (SBTypes.TNotifyEvent)Delegate.Remove(FOnCiphersNegotiated, value);
        }
    }


    public event SBSSLCommon.TSBExtensionsReceivedEvent OnExtensionsReceived {
        add {
            FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)Delegate.Combine(FOnExtensionsReceived, value);
        } remove {
            FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)Delegate.Remove(FOnExtensionsReceived, value);
        }
    }


    public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared {
        add {
            FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)Delegate.Combine(FOnExtensionsPrepared, value);
        } remove {
            FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)Delegate.Remove(FOnExtensionsPrepared, value);
        }
    }


    public event SBSSLClient.TSBCertificateStatusEvent OnCertificateStatus {
        add {
            FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)Delegate.Combine(FOnCertificateStatus, value);
        } remove {
            FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)Delegate.Remove(FOnCertificateStatus, value);
        }
    }


    public event SBSSLClient.TSBClientKeyNeededEvent OnKeyNeeded {
        add {
            FOnKeyNeeded = (SBSSLClient.TSBClientKeyNeededEvent)Delegate.Combine(FOnKeyNeeded, value);
        } remove {
            FOnKeyNeeded = (SBSSLClient.TSBClientKeyNeededEvent)Delegate.Remove(FOnKeyNeeded, value);
        }
    }


    public event SBSSLClient.TSBClientKeySelectedEvent OnKeySelected {
        add {
            FOnKeySelected = (SBSSLClient.TSBClientKeySelectedEvent)Delegate.Combine(FOnKeySelected, value);
        } remove {
            FOnKeySelected = (SBSSLClient.TSBClientKeySelectedEvent)Delegate.Remove(FOnKeySelected, value);
        }
    }


    public event SBSSLCommon.TSBRenegotiationRequestEvent OnRenegotiationRequest {
        add {
            FOnRenegotiationRequest = (SBSSLCommon.TSBRenegotiationRequestEvent)Delegate.Combine(FOnRenegotiationRequest, value);
        } remove {
            FOnRenegotiationRequest = (SBSSLCommon.TSBRenegotiationRequestEvent)Delegate.Remove(FOnRenegotiationRequest, value);
        }
    }


    public event SBSSLClient.TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared {
        add {
            FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)Delegate.Combine(FOnCertValidatorPrepared, value);
        } remove {
            FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)Delegate.Remove(FOnCertValidatorPrepared, value);
        }
    }


    public event SBSSLClient.TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished {
        add {
            FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)Delegate.Combine(FOnCertValidatorFinished, value);
        } remove {
            FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)Delegate.Remove(FOnCertValidatorFinished, value);
        }
    }


    public event SBSSLCommon.TSBSSLRemoteSignEvent OnRemoteSign {
        add {
            FOnRemoteSign = (SBSSLCommon.TSBSSLRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value);
        } remove {
            FOnRemoteSign = (SBSSLCommon.TSBSSLRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value);
        }
    }


    /// <summary>
    /// Storage handed to the engine; the engine decides how it is used in validation.
    /// </summary>
    public SBCustomCertStorage.TElCustomCertStorage CertStorage {
        get {
            return GetCertStorage();
        } set {
            SetCertStorage(value);
        }
    }


    public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage {
        get {
            return GetClientCertStorage();
        } set {
            SetClientCertStorage(value);
        }
    }


    /// <summary>
    /// Exposes the engine itself; settings changed through it bypass this wrapper and affect every
    /// pass-through property above.
    /// </summary>
    public SBSSLClient.TElSSLClient Client {
        get {
            return FClient;
        }
    }


    public short Versions {
        get {
            return GetVersions();
        } set {
            SetVersions(value);
        }
    }


    public bool UseExtendedMasterSecret {
        get {
            return GetUseExtendedMasterSecret();
        } set {
            SetUseExtendedMasterSecret(value);
        }
    }


    public short SSLOptions {
        get {
            return GetSSLOptions();
        } set {
            SetSSLOptions(value);
        }
    }


    /// <summary>
    /// Held in this component rather than the engine and read by Open; Join copies it from the
    /// source client.
    /// </summary>
    public bool UseSSLSessionResumption {
        get {
            return FUseSSLSessionResumption;
        } set {
            FUseSSLSessionResumption = value;
        }
    }


    /// <summary>
    /// Only matters when session resumption is on and the internal socket is used; it skips the
    /// same-destination check in Open.
    /// </summary>
    public bool ForceResumeIfDestinationChanges {
        get {
            return FForceResumeIfDestinationChanges;
        } set {
            FForceResumeIfDestinationChanges = value;
        }
    }


    /// <summary>
    /// Stored on the engine; Join copies it from the source client together with SRPPassword.
    /// </summary>
    public string SRPUserName {
        get {
            return GetSRPUserName();
        } set {
            SetSRPUserName(value);
        }
    }


    public string SRPPassword {
        get {
            return GetSRPPassword();
        } set {
            SetSRPPassword(value);
        }
    }


    /// <summary>
    /// Passed straight to the engine's renegotiation protection mode.
    /// </summary>
    public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode {
        get {
            return GetRenegotiationAttackPreventionMode();
        } set {
            SetRenegotiationAttackPreventionMode(value);
        }
    }


    /// <summary>
    /// When this is on, the engine validates certificates itself; the validator events above let
    /// handlers adjust the validator and its result.
    /// </summary>
    public bool AutoValidateCertificates {
        get {
            return GetAutoValidateCertificates();
        } set {
            SetAutoValidateCertificates(value);
        }
    }
}

} // namespace SBSimpleSSL
