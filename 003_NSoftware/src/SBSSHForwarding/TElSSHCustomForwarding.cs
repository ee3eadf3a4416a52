/*
 * Configures and drives an SSH port-forwarding client component, and owns the session object that
 * carries the live connection. Settings sit in plain fields and in per-algorithm enable and
 * priority arrays; several setters also push their value into the running session's client, and
 * matching getters refresh the field from it. Open builds the session through the overridable
 * CreateSession and resumes it, while Close terminates it and, when waiting, spins until
 * OnSessionTerminate clears FSession. Tunnels live in FTunnels, and the single-tunnel properties
 * proxy to tunnel 0, creating it on first use. The Do* methods pass session callbacks on to
 * subscribers, naming this component as sender.
 */
using System;
using SBSocket;
using SBSocketClient;
using SBSSHCommon;
using SBSSHClient;
using SBDataStorage;
using SBUtils;
using SBSocks5;
namespace SBSSHForwarding {
/// <summary>
/// Base component for SSH forwarding: public methods bracket their work with PublicMethodStart and
/// PublicMethodEnd, and FSession being non-null is what marks the component as active.
/// </summary>
[
	SBTypes.PopulateAsyncMethods(true) 
]
public class TElSSHCustomForwarding : SBSocketClient.TElBaseSocketClient {
	/// <summary>
	/// Enable flags, indexed by algorithm number. Each array's length must match the loop bound
	/// that SetupSSHProperties uses for it: 37 entries here for indices 0..36. An index outside the
	/// array throws from the Get/Set accessors.
	/// </summary>
	internal bool[] FEncryptionAlgorithms = new bool[37];
	internal bool[] FCompressionAlgorithms = new bool[3];
	internal bool[] FMacAlgorithms = new bool[21];
	internal bool[] FPublicKeyAlgorithms = new bool[41];
	internal bool[] FKexAlgorithms = new bool[29];
	/// <summary>
	/// Priority per algorithm index, with the same lengths as the enable arrays above.
	/// SetupSSHProperties resets every entry to 0.
	/// </summary>
	internal int[] FEncryptionAlgorithmPriorities = new int[37];
	internal int[] FCompressionAlgorithmPriorities = new int[3];
	internal int[] FMACAlgorithmPriorities = new int[21];
	internal int[] FKexAlgorithmPriorities = new int[29];
	internal int[] FPublicKeyAlgorithmPriorities = new int[41];
	/// <summary>
	/// Bitmask of authentication types, exposed as AuthenticationTypes and defaulted in
	/// SetupSSHProperties. Single bits of this kind are the Index values that the auth-priority
	/// accessors map to array slots.
	/// </summary>
	internal int FAuthenticationTypes;
	internal short FVersions;
	internal string FUsername;
	internal string FPassword;
	internal string FClientHostname;
	internal string FClientUsername;
	internal string FSoftwareName;
	internal bool FForceCompression;
	internal int FCompressionLevel;
	/// <summary>
	/// Defaults to 1 in the constructor. SetAuthAttempts also forwards a new value to a running
	/// session.
	/// </summary>
	internal int FAuthAttempts;
	internal SBSSHKeyStorage.TElSSHCustomKeyStorage FKeyStorage;
	/// <summary>
	/// Defaults to true in the constructor. It is exposed as CloseIfNoActiveTunnels.
	/// </summary>
	internal bool FCloseIfNoActiveTunnels;
	internal bool FUseUTF8;
	internal string FKbdIntName;
	internal string FKbdIntInstruction;
	internal bool FRequestPasswordChange;
	internal bool FAutoAdjustPriority;
	internal SBSSHKeyStorage.TElSSHCustomKeyStorage FTrustedKeys;
	internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
	/// <summary>
	/// Allocated once in the constructor and cleared at the start of each Open, so a reconnect does
	/// not keep the previous server's key. Destroy frees it.
	/// </summary>
	internal SBSSHKeyStorage.TElSSHKey FServerKey;
	internal int FInactivityPeriod;
	protected internal bool FActive;
	protected internal bool FOnCloseRaised;
	protected internal SBSSHCommon.TSSHAuthenticationFailedEvent FOnAuthenticationFailed;
	protected internal SBSSHCommon.TSSHAuthenticationKeyboardEvent FOnAuthenticationKeyboard;
	protected internal SBTypes.TNotifyEvent FOnAuthenticationSuccess;
	protected internal SBSSHCommon.TSSHAuthenticationStartEvent FOnAuthenticationStart;
	protected internal SBSSHCommon.TSSHAuthenticationAttemptEvent FOnAuthenticationAttempt;
	protected internal SBSSHCommon.TSSHBannerEvent FOnBanner;
	protected internal SBSSHCommon.TSSHKeyValidateEvent FOnKeyValidate;
	protected internal SBSSHCommon.TSSHDataEvent FOnDebugData;
	protected internal TSBSSHConnectionEvent FOnConnectionOpen;
	protected internal TSBSSHConnectionEvent FOnConnectionClose;
	protected internal TSBSSHConnectionEvent FOnConnectionChange;
	protected internal TSBSSHConnectionErrorEvent FOnConnectionError;
	protected internal TSBSSHConnectionEvent FOnConnectionWork;
	protected internal SBTypes.TNotifyEvent FOnConnectionsRefresh;
	protected SBTypes.TNotifyEvent OnConnectionsRefresh { get { return  FOnConnectionsRefresh; } set { FOnConnectionsRefresh = value; } }
	protected internal TSBSSHForwardingOpenEvent FOnOpen;
	protected internal TSBSSHForwardingCloseEvent FOnClose;
	protected internal SBSSHCommon.TSSHPrivateKeyNeededEvent FOnPrivateKeyNeeded;
	protected internal TSBSSHForwardingCiphersNegotiatedEvent FOnCiphersNegotiated;
	protected internal TSBSSHTunnelOpenEvent FOnTunnelOpen;
	protected internal TSBSSHTunnelCloseEvent FOnTunnelClose;
	protected internal SBSSHCommon.TSSHPasswordChangeRequestEvent FOnPasswordChangeRequest;
	protected internal SBSSHCommon.TSSHKexInitReceivedEvent FOnKexInitReceived;
	protected internal TSBSSHBeforeConnectingEvent FOnBeforeConnecting;
	/// <summary>
	/// Records that an opening knock was sent, so that KnockClose sends a closing knock only after
	/// a matching open. Nothing happens when no port-knock object is set.
	/// </summary>
	protected internal void KnockOpen(string Address){
		if (FPortKnock != null){
			FKnockedToOpen = true;
			FPortKnock.Knock(Address, false);
		}
	}
	/// <summary>
	/// Sends the closing knock at most once per KnockOpen, because the flag is cleared after the
	/// knock. A second call does nothing.
	/// </summary>
	protected internal void KnockClose(string Address){
		if (FKnockedToOpen && FPortKnock != null){
			FPortKnock.Knock(Address, true);
			FKnockedToOpen = false;
		}
	}
	protected internal string FServerSoftwareName;
	protected internal short FVersion;
	protected internal string FServerCloseReason;
	/// <summary>
	/// The negotiated algorithms for each direction, with SC for server to client and CS for client
	/// to server. They are read through the matching public properties.
	/// </summary>
	protected internal short FEncryptionAlgorithmSC;
	protected internal short FEncryptionAlgorithmCS;
	protected internal short FCompressionAlgorithmSC;
	protected internal short FCompressionAlgorithmCS;
	protected internal short FMacAlgorithmSC;
	protected internal short FMacAlgorithmCS;
	protected internal short FKexAlgorithm;
	protected internal short FPublicKeyAlgorithm;
	protected internal string FErrorString;
	/// <summary>
	/// The live session. Open sets it and Open refuses to run while it is non-null. In this class
	/// only OnSessionTerminate sets it back to null, and Close(true) waits for that.
	/// </summary>
	protected internal TElSSHForwardingSession FSession;
	protected internal bool FSynchronizeGUI;
	protected internal TSBSSHForwardingPriority FPriority;
	protected internal int FSessionTimeout;
	protected internal TElSSHForwardingIntercept FIntercept;
	protected internal bool FAutoAdjustCiphers;
	protected internal SBSSHCommon.TSBSSHAuthOrder FSSHAuthOrder;
	/// <summary>
	/// Auth priorities stored by bit position, not by flag value. The constructor gives the array 5
	/// slots, so flags 1, 2, 4, 8 and 16 map to slots 0 through 4.
	/// </summary>
	protected internal int[] FAuthTypePriorities;
	/// <summary>
	/// Tunnels owned by this component. RemoveTunnel and Destroy free them, and many single-tunnel
	/// properties read or write entry 0.
	/// </summary>
	protected internal SBLists.ArrayList FTunnels;
	protected internal int FKeepAlivePeriod;
	protected internal int FGlobalKeepAlivePeriod;
	protected internal int FDefaultWindowSize;
	protected internal int FMinWindowSize;
	protected internal int FMaxSSHPacketSize;
	protected internal SBSSHClient.TSBSSHCertAuthMode FCertAuthMode;
	protected internal bool FFlushCachedDataOnClose;
	protected internal bool FEstablishShellChannel;
	protected internal bool FObfuscateHandshake;
	protected internal string FObfuscationPassword;
	protected internal bool OnErrorAssigned() {
		bool result = FOnError != null;
		return result;
	}
	/// <summary>
	/// Invokes FOnError with no null check, so it relies on OnErrorAssigned having returned true
	/// first.
	/// </summary>
	protected internal void TriggerOnError(int ErrorCode, bool Fatal, bool Remote){
		FOnError(this, ErrorCode, Fatal, Remote);
	}
	/// <summary>
	/// This method and the other Do* methods ignore the incoming Sender and pass this component
	/// instead, so subscribers always see the forwarding component rather than the session. Each
	/// one does nothing when no handler is attached.
	/// </summary>
	protected internal void DoAuthenticationFailed(object Sender, int AuthenticationType){
		if (FOnAuthenticationFailed != null){
			FOnAuthenticationFailed(this, AuthenticationType);
		}
	}
	/// <summary>
	/// Copies the prompt name and instruction from the session before raising the event, so that a
	/// handler can read KbdIntName and KbdIntInstruction on this component while it fills in
	/// Responses.
	/// </summary>
	protected internal void DoAuthenticationKeyboard(object Sender, SBStringList.TElStringList Prompts, bool[] Echo, SBStringList.TElStringList Responses){
		FKbdIntName = FSession.FKbdIntName;
		FKbdIntInstruction = FSession.FKbdIntInstruction;
		if (FOnAuthenticationKeyboard != null){
			FOnAuthenticationKeyboard(this, Prompts, Echo, Responses);
		}
	}
	protected internal void DoAuthenticationSuccess(object Sender){
		if (FOnAuthenticationSuccess != null){
			FOnAuthenticationSuccess(this);
		}
	}
	/// <summary>
	/// Validate is passed by reference. Without a handler it keeps whatever value the caller set,
	/// and with a handler the handler's final value is returned.
	/// </summary>
	protected internal void DoKeyValidate(object Sender, SBSSHKeyStorage.TElSSHKey ServerKey, ref bool Validate){
		if (FOnKeyValidate != null){
			FOnKeyValidate(this, ServerKey, ref Validate);
		}
	}
	protected internal void DoBanner(object Sender, byte[] Text, byte[] Language){
		if (FOnBanner != null){
			FOnBanner(this, Text, Language);
		}
	}
	/// <summary>
	/// With no handler, Skip is forced to true, so the key is passed over instead of waiting for a
	/// private key that nobody will supply.
	/// </summary>
	protected internal void DoPrivateKeyNeeded(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref bool Skip){
		if (FOnPrivateKeyNeeded != null){
			FOnPrivateKeyNeeded(this, Key, ref Skip);
		} else {
			Skip = true;
		}
	}
	protected internal SBSSHKeyStorage.TElSSHCustomKeyStorage GetKeyStorage() {
		SBSSHKeyStorage.TElSSHCustomKeyStorage result = FKeyStorage;
		return result;
	}
	protected internal void SetKeyStorage(SBSSHKeyStorage.TElSSHCustomKeyStorage Value){
		FKeyStorage = Value;
	}
	/// <summary>
	/// Factory that Open calls to get the session object, which Open then sets to free itself on
	/// terminate and resumes. Open dereferences the result straight away.
	/// </summary>
	protected internal virtual TElSSHForwardingSession CreateSession() {
		TElSSHForwardingSession result = null;
		return result;
	}
	/// <summary>
	/// Sets the algorithm tables and authentication defaults. The constructor calls it before
	/// FAuthTypePriorities is allocated, so the priority-reset loop further down sees a count of 0
	/// on that first run.
	/// </summary>
	protected internal void SetupSSHProperties(){
		// Each block here uses the same loop form: when i <= upper, upper is raised by one and the
		// loop runs until i equals it, which covers 0..upper inclusive. For example, upper = 36
		// becomes 37 and indices 0 through 36 are written, one for each slot of the 37-entry
		// array.
		int i = 0;
		int upper = 36;
		if (i <= upper) {
			upper++;
			do {
				this.set_EncryptionAlgorithms((short)(i), true);
				this.set_EncryptionAlgorithmPriorities((short)(i), 0);
				i++;
			}
			while (!(i == upper));
		}
		// Compression covers indices 0..2, which is all 3 slots.
		upper = 2;
		i = 0;
		if (i <= upper) {
			upper++;
			do {
				this.set_CompressionAlgorithms((short)(i), true);
				this.set_CompressionAlgorithmPriorities((short)(i), 0);
				i++;
			}
			while (!(i == upper));
		}
		// MAC covers indices 0..20, which is all 21 slots.
		upper = 20;
		i = 0;
		if (i <= upper) {
			upper++;
			do {
				this.set_MacAlgorithms((short)(i), true);
				this.set_MacAlgorithmPriorities((short)(i), 0);
				i++;
			}
			while (!(i == upper));
		}
		// Public-key algorithms cover indices 0..40, which is all 41 slots.
		upper = 40;
		i = 0;
		if (i <= upper) {
			upper++;
			do {
				this.set_PublicKeyAlgorithms((short)(i), true);
				this.set_PublicKeyAlgorithmPriorities((short)(i), 0);
				i++;
			}
			while (!(i == upper));
		}
		// Every kex index, 0 through 28, is enabled here with priority 0.
		upper = 28;
		i = 0;
		if (i <= upper) {
			upper++;
			do {
				this.set_KexAlgorithms((short)(i), true);
				this.set_KexAlgorithmPriorities((short)(i), 0);
				i++;
			}
			while (!(i == upper));
		}
		FAuthenticationTypes = 22;
		FSoftwareName = "SecureBlackbox";
		FVersions = 2;
		FSSHAuthOrder = TSBSSHAuthOrder.aoDefault;
		// A null array counts as empty. Then upper becomes -1, the i <= upper test fails and the
		// loop is skipped, which is what happens during construction. A later call resets all 5
		// slots to 0.
		int priorityCount = FAuthTypePriorities != null ? FAuthTypePriorities.Length : 0;

		upper = priorityCount - 1;
		i = 0;
		if (i <= upper) {
			upper++;
			do {
				FAuthTypePriorities[i] = 0;
				i++;
			}
			while (!(i == upper));
		}
		// Window and packet defaults in bytes: a minimum window of 2048, a default window of
		// 2048000 (1000 × 2048) and a maximum packet of 262144 (256 × 1024). Setters made before
		// Open are stored in these fields.
		FMinWindowSize = 2048;
		FDefaultWindowSize = 2048000;
		FMaxSSHPacketSize = 262144;
		FCertAuthMode = TSBSSHCertAuthMode.camAuto;
		FObfuscateHandshake = false;
		FObfuscationPassword = "";
	}
	/// <summary>
	/// Clearing FSession here ends the wait loop in Close() and makes GetActive return false again.
	/// </summary>
	protected internal void OnSessionTerminate(object Sender){
		FSession = null;
	}
	/// <summary>
	/// Empty in this class. Every public method calls it and PublicMethodEnd as a pair, with End in
	/// a finally block so that it runs even when the body throws.
	/// </summary>
	protected internal void PublicMethodStart(){
	}
	protected internal void PublicMethodEnd(){
	}
	/// <summary>
	/// Read-only indexer named Connections in metadata. It returns the session's forwarded
	/// connections by position.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Connections")]
	protected TElSSHForwardedConnection this[int Index] { get { return  GetConnection(Index); } }
	/// <summary>
	/// Without a session this throws an out-of-bounds error for any Index, including 0. With a
	/// session the entry is cast with as, so a non-connection entry comes back as null.
	/// </summary>
	protected internal TElSSHForwardedConnection GetConnection(int Index) {
		TElSSHForwardedConnection result;
		if (FSession != null){
			result = ((TElSSHForwardedConnection)(FSession.FConnections[Index] as TElSSHForwardedConnection));
		} else {
			throw new EElSSHForwardingError(string.Format("Index out of bounds ({0})",Index));
		}
		return result;
	}
	protected int ConnectionCount { get { return  GetConnectionCount(); } }
	/// <summary>
	/// Returns 0 when there is no session, so code that loops up to this count never reaches the
	/// throwing path in GetConnection.
	/// </summary>
	protected internal int GetConnectionCount() {
		int result;
		if (FSession != null){
			result = FSession.FConnections.Count;
		} else {
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Active means a session object exists. After Close(false) this stays true until the session's
	/// terminate handler clears FSession.
	/// </summary>
	protected internal override bool GetActive() {
		bool result = FSession != null;
		return result;
	}
	protected internal void SetIntercept(TElSSHForwardingIntercept Value){
		if (!object.ReferenceEquals(FIntercept, Value)) {
			FIntercept = Value;
		}
	}
	public TElSSHCustomForwarding() : base() {
		this.SetupSSHProperties();
		FSynchronizeGUI = true;
		FPriority = TSBSSHForwardingPriority.sfpNormal;
		FSessionTimeout = 0;
		FAutoAdjustCiphers = false;
		FAutoAdjustPriority = true;
		// Default SSH port. It is written straight to the base class field instead of going
		// through the Port setter.
		FPort = 22;
		FTunnels = new SBLists.ArrayList();
		FCloseIfNoActiveTunnels = true;
		FUseUTF8 = false;
		FRequestPasswordChange = false;
		FKeepAlivePeriod = 0;
		FGlobalKeepAlivePeriod = 0;
		FAuthAttempts = 1;
		FFlushCachedDataOnClose = true;
		// Gives FAuthTypePriorities 5 slots, one for each bit position 0..4 that the auth-priority
		// accessors can address.
		SBUtils.__Global.SetLength(ref FAuthTypePriorities, 5);
		FServerKey = new SBSSHKeyStorage.TElSSHKey();
		FEstablishShellChannel = false;
		FInactivityPeriod = 0;

		InitCustomProperties();
	}
	/// <summary>
	/// Tear-down order: close a live session first, with a blocking Close, then free the tunnels,
	/// then the list that held them, then the server key, and finally call base.Destroy.
	/// </summary>
	public override void Destroy() {
		if (FSession != null) {
			this.Close();
		}
		this.ClearTunnels();
		// The field goes through an object-typed local because FreeAndNil takes an object ref. The
		// local is then cast and written back to the field.
		object o_FTunnels = FTunnels;
		SBUtils.__Global.FreeAndNil(ref o_FTunnels);
		FTunnels = (SBLists.ArrayList)(o_FTunnels);
		object o_FServerKey = FServerKey;
		SBUtils.__Global.FreeAndNil(ref o_FServerKey);
		FServerKey = (SBSSHKeyStorage.TElSSHKey)(o_FServerKey);
		base.Destroy();
	}
	protected internal int GetTunnelCount() {
		int result = FTunnels.Count;
		return result;
	}
	/// <summary>
	/// Open is asynchronous. It checks its preconditions, creates the session and returns after
	/// Resume without waiting for the connection or for authentication.
	/// </summary>
	public override void Open() {
		if (FSession != null) {
			throw new EElSSHForwardingError("Component is already connected");
		}
		// Open needs some way to judge the server key, either an OnKeyValidate handler or a
		// TrustedKeys storage. With neither it throws before anything is created.
		if (FOnKeyValidate == null && FTrustedKeys == null) {
			throw new EElSSHForwardingError("Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper certificate key code there.");
		}
		this.PublicMethodStart();
		try {
			FServerKey.Clear();
			FSession = this.CreateSession();
			// The session frees itself when it terminates, so this component only drops its
			// reference to it, in OnSessionTerminate.
			FSession.FreeOnTerminate = true;
			FSession.Resume();
		}
		finally
		{
			this.PublicMethodEnd();
		}
	}
	/// <summary>
	/// Blocking close. It sets the close flags and terminates the session, then yields with
	/// Sleep(0) until FSession is null. The loop ends only when OnSessionTerminate runs, so calling
	/// this from a context that keeps that handler from running would never return.
	/// </summary>
	public void Close() {
		this.PublicMethodStart();
		try {
			if (FSession != null) {
				FSession.FFlushCachedData = FFlushCachedDataOnClose;
				FSession.FCloseWait = true;
				FSession.FCloseCalled = true;
				FSession.Terminate();
				while (FSession != null) {
					System.Threading.Thread.Sleep(0);
				}
			}
		}
		finally
		{
			this.PublicMethodEnd();
		}
	}
	/// <summary>
	/// Close(true) is the same as Close(). With false, the session is told not to wait (FCloseWait
	/// = false) and the method returns straight after Terminate, so FSession and Active may still
	/// be set on return.
	/// </summary>
	public void Close(bool Wait) {
		if (Wait) {
			this.Close();
		} else {
			this.PublicMethodStart();
			try {
				if (FSession != null) {
					FSession.FFlushCachedData = FFlushCachedDataOnClose;
					FSession.FCloseWait = Wait;
					FSession.FCloseCalled = true;
					FSession.Terminate();
				}
			}
			finally
			{
				this.PublicMethodEnd();
			}
		}
	}
	/// <summary>
	/// Does nothing when there is no session. Otherwise it asks the running session to renegotiate.
	/// </summary>
	public void RenegotiateCiphers() {
		this.PublicMethodStart();
		try {
			if (FSession != null) {
				FSession.RenegotiateCiphers();
			}
		}
		finally
		{
			this.PublicMethodEnd();
		}
	}
	/// <summary>
	/// Passes the given slice of Buffer to the session as a scheduled special message. Without a
	/// session the call is silently dropped.
	/// </summary>
	public void SendIgnore(byte[] Buffer, int StartIndex, int Count) {
		this.PublicMethodStart();
		try {
			if (FSession != null) {
				FSession.ScheduleSpecialMessage(2, Buffer, StartIndex, Count);
			}
		}
		finally
		{
			this.PublicMethodEnd();
		}
	}
	/// <summary>
	/// Adds a tunnel and returns its index. A tunnel added before Open is marked to open
	/// automatically, while one added during a session is not, so the caller has to open it.
	/// </summary>
	public int AddTunnel() {
		int result;
		this.PublicMethodStart();
		try {
			int res = FTunnels.Add(new TElSSHForwardingTunnel(this));
			if (FSession != null) {
				((TElSSHForwardingTunnel)(FTunnels[res])).FAutoOpen = false;
			} else {
				((TElSSHForwardingTunnel)(FTunnels[res])).FAutoOpen = true;
			}
			result = res;
		}
		finally
		{
			this.PublicMethodEnd();
		}
		return result;
	}
	/// <summary>
	/// Closes the tunnel first if it is active, then removes it from the list and frees it. Indices
	/// of later tunnels shift down by one.
	/// </summary>
	public void RemoveTunnel(int Index) {
		this.PublicMethodStart();
		try {
			TElSSHForwardingTunnel T = FTunnels[Index] as TElSSHForwardingTunnel;
			if (T.Active) {
				T.Close();
			}
			FTunnels.RemoveAt(Index);
			object o_T = T;
			SBUtils.__Global.FreeAndNil(ref o_T);
			T = (TElSSHForwardingTunnel)(o_T);
		}
		finally
		{
			this.PublicMethodEnd();
		}
	}
	/// <summary>
	/// Always removes entry 0. Each RemoveTunnel lowers TunnelCount by one, so the loop ends, and
	/// with an empty list it does nothing.
	/// </summary>
	public void ClearTunnels() {
		while (this.TunnelCount > 0) {
			this.RemoveTunnel(0);
		}
	}
	public short KexAlgorithm { get { return  FKexAlgorithm; } }
	public short PublicKeyAlgorithm { get { return  FPublicKeyAlgorithm; } }
	/// <summary>
	/// This get_/set_ pair and the ones below forward to Get/Set methods that index the arrays
	/// directly. The short Index is widened to int with no range check of its own.
	/// </summary>
	public bool get_CompressionAlgorithms(short Index) {
		bool result = GetCompressionAlgorithms(Index);
		return result;
	}
	public void set_CompressionAlgorithms(short Index, bool value) {
		SetCompressionAlgorithms(Index, value);
	}
	public bool GetCompressionAlgorithms(short Index) {
		bool result = FCompressionAlgorithms[(int)(Index)];
		return result;
	}
	public void SetCompressionAlgorithms(short Index, bool Value){
		FCompressionAlgorithms[(int)(Index)] = Value;
	}
	public bool get_EncryptionAlgorithms(short Index) {
		bool result = GetEncryptionAlgorithms(Index);
		return result;
	}
	public void set_EncryptionAlgorithms(short Index, bool value) {
		SetEncryptionAlgorithms(Index, value);
	}
	public bool GetEncryptionAlgorithms(short Index) {
		bool result = FEncryptionAlgorithms[(int)(Index)];
		return result;
	}
	public void SetEncryptionAlgorithms(short Index, bool Value){
		FEncryptionAlgorithms[(int)(Index)] = Value;
	}
	public bool get_KexAlgorithms(short Index) {
		bool result = GetKexAlgorithms(Index);
		return result;
	}
	public void set_KexAlgorithms(short Index, bool value) {
		SetKexAlgorithms(Index, value);
	}
	public bool GetKexAlgorithms(short Index) {
		bool result = FKexAlgorithms[(int)(Index)];
		return result;
	}
	public void SetKexAlgorithms(short Index, bool Value){
		FKexAlgorithms[(int)(Index)] = Value;
	}
	public bool get_MacAlgorithms(short Index) {
		bool result = GetMACAlgorithms(Index);
		return result;
	}
	public void set_MacAlgorithms(short Index, bool value) {
		SetMACAlgorithms(Index, value);
	}
	public bool GetMACAlgorithms(short Index) {
		bool result = FMacAlgorithms[(int)(Index)];
		return result;
	}
	public void SetMACAlgorithms(short Index, bool Value){
		FMacAlgorithms[(int)(Index)] = Value;
	}
	public bool get_PublicKeyAlgorithms(short Index) {
		bool result = GetPublicKeyAlgorithms(Index);
		return result;
	}
	public void set_PublicKeyAlgorithms(short Index, bool value) {
		SetPublicKeyAlgorithms(Index, value);
	}
	public bool GetPublicKeyAlgorithms(short Index) {
		bool result = FPublicKeyAlgorithms[(int)(Index)];
		return result;
	}
	public void SetPublicKeyAlgorithms(short Index, bool Value){
		FPublicKeyAlgorithms[(int)(Index)] = Value;
	}
	/// <summary>
	/// Index is an authentication-type bit flag, not an array position. See GetAuthTypePriorities
	/// for how it is mapped.
	/// </summary>
	public int get_AuthTypePriorities(int Index) {
		int result = GetAuthTypePriorities(Index);
		return result;
	}
	public void set_AuthTypePriorities(int Index, int value) {
		SetAuthTypePriorities(Index, value);
	}
	/// <summary>
	/// With a session, the live client's value for the raw flag is returned. Without one, the flag
	/// is turned into its bit position, and that slot is read, or 0 when the position is beyond the
	/// array.
	/// </summary>
	public int GetAuthTypePriorities(int Index) {
		int result;
		if (FSession != null) {
			result = FSession.FClient[Index];
		} else {
			int idx = 0;
			// Halves Index until it is at most 1, counting the steps, which gives the position of
			// the highest set bit. For example 16 → 8 → 4 → 2 → 1 gives idx 4, and 1 or 0 gives
			// idx 0. A value such as 32 gives idx 5, which is past the 5 slots.
			while (Index > 1) {
				Index = Index >> 1;
				idx++;
			}

			int priorityCount = FAuthTypePriorities != null ? FAuthTypePriorities.Length : 0;
			if (idx < priorityCount) {
				result = FAuthTypePriorities[idx];
			} else {
				result = 0;
			}
		}
		return result;
	}
	/// <summary>
	/// Writes the raw flag to the live client when there is one, and always stores the value by bit
	/// position as well, so it survives the session. A position past the array is ignored locally.
	/// </summary>
	public void SetAuthTypePriorities(int Index, int Value) {
		if (FSession != null) {
			FSession.FClient[Index] = Value;
		}
		int idx = 0;
		while (Index > 1) {
			Index = Index >> 1;
			idx++;
		}

		int priorityCount = FAuthTypePriorities != null ? FAuthTypePriorities.Length : 0;
		if (idx < priorityCount) {
			FAuthTypePriorities[idx] = Value;
		}
	}
	/// <summary>
	/// Same bit-position lookup as GetAuthTypePriorities, but it always reads the stored array and
	/// never the session's client.
	/// </summary>
	public int GetAuthTypePrioritiesInt(int Index) {
		int idx = 0;
		while (Index > 1) {
			Index = Index >> 1;
			idx++;
		}

		int priorityCount = FAuthTypePriorities != null ? FAuthTypePriorities.Length : 0;
		int result;
		if (idx < priorityCount) {
			result = FAuthTypePriorities[idx];
		} else {
			result = 0;
		}
		return result;
	}
	public int get_PublicKeyAlgorithmPriorities(short Index) {
		int result = GetPublicKeyAlgorithmPriority(Index);
		return result;
	}
	public void set_PublicKeyAlgorithmPriorities(short Index, int value) {
		SetPublicKeyAlgorithmPriority(Index, value);
	}
	public int get_EncryptionAlgorithmPriorities(short Index) {
		int result = GetEncryptionAlgorithmPriority(Index);
		return result;
	}
	public void set_EncryptionAlgorithmPriorities(short Index, int value) {
		SetEncryptionAlgorithmPriority(Index, value);
	}
	public int get_CompressionAlgorithmPriorities(short Index) {
		int result = GetCompressionAlgorithmPriority(Index);
		return result;
	}
	public void set_CompressionAlgorithmPriorities(short Index, int value) {
		SetCompressionAlgorithmPriority(Index, value);
	}
	public int get_MacAlgorithmPriorities(short Index) {
		int result = GetMACAlgorithmPriority(Index);
		return result;
	}
	public void set_MacAlgorithmPriorities(short Index, int value) {
		SetMACAlgorithmPriority(Index, value);
	}
	public int get_KexAlgorithmPriorities(short Index) {
		int result = GetKexAlgorithmPriority(Index);
		return result;
	}
	public void set_KexAlgorithmPriorities(short Index, int value) {
		SetKexAlgorithmPriority(Index, value);
	}
	/// <summary>
	/// Direct array reads and writes for each algorithm family. The arrays' lengths set the valid
	/// Index range, and anything else throws.
	/// </summary>
	public int GetCompressionAlgorithmPriority(short Index) {
		int result = FCompressionAlgorithmPriorities[(int)(Index)];
		return result;
	}
	public int GetEncryptionAlgorithmPriority(short Index) {
		int result = FEncryptionAlgorithmPriorities[(int)(Index)];
		return result;
	}
	public int GetMACAlgorithmPriority(short Index) {
		int result = FMACAlgorithmPriorities[(int)(Index)];
		return result;
	}
	public void SetEncryptionAlgorithmPriority(short Index, int Value){
		FEncryptionAlgorithmPriorities[(int)(Index)] = Value;
	}
	public void SetCompressionAlgorithmPriority(short Index, int Value){
		FCompressionAlgorithmPriorities[(int)(Index)] = Value;
	}
	public void SetMACAlgorithmPriority(short Index, int Value){
		FMACAlgorithmPriorities[(int)(Index)] = Value;
	}
	public int GetKexAlgorithmPriority(short Index) {
		int result = FKexAlgorithmPriorities[(int)(Index)];
		return result;
	}
	public void SetKexAlgorithmPriority(short Index, int Value){
		FKexAlgorithmPriorities[(int)(Index)] = Value;
	}
	public int GetPublicKeyAlgorithmPriority(short Index) {
		int result = FPublicKeyAlgorithmPriorities[(int)(Index)];
		return result;
	}
	public void SetPublicKeyAlgorithmPriority(short Index, int Value){
		FPublicKeyAlgorithmPriorities[(int)(Index)] = Value;
	}
	public TElSSHForwardingTunnel get_Tunnels(int Index) {
		TElSSHForwardingTunnel result = GetTunnel(Index);
		return result;
	}
	/// <summary>
	/// Algorithms that were actually negotiated, read from fields, as opposed to the enabled sets
	/// configured above.
	/// </summary>
	public short CompressionAlgorithmServerToClient { get { return  FCompressionAlgorithmSC; } }
	public short CompressionAlgorithmClientToServer { get { return  FCompressionAlgorithmCS; } }
	public short EncryptionAlgorithmServerToClient { get { return  FEncryptionAlgorithmSC; } }
	public short EncryptionAlgorithmClientToServer { get { return  FEncryptionAlgorithmCS; } }
	public short MacAlgorithmServerToClient { get { return  FMacAlgorithmSC; } }
	public short MacAlgorithmClientToServer { get { return  FMacAlgorithmCS; } }
	public string ServerCloseReason { get { return  FServerCloseReason; } }
	public string ServerSoftwareName { get { return  FServerSoftwareName; } }
	public short Version { get { return  FVersion; } }
	public int TunnelCount { get { return  GetTunnelCount(); } }
	/// <summary>
	/// Uses as, so an entry that is not a tunnel comes back as null instead of throwing.
	/// </summary>
	public TElSSHForwardingTunnel GetTunnel(int Index) {
		TElSSHForwardingTunnel result = FTunnels[Index] as TElSSHForwardingTunnel;
		return result;
	}
	public string KbdIntName { get { return  FKbdIntName; } }
	public string KbdIntInstruction { get { return  FKbdIntInstruction; } }
	public SBSSHKeyStorage.TElSSHKey ServerKey { get { return  FServerKey; } }
	public int BoundPort { get { return  GetBoundPort(); } }
	/// <summary>
	/// Like the other single-tunnel properties, even a read creates tunnel 0 when the list is
	/// empty, so reading BoundPort on a fresh component makes TunnelCount 1. Tunnels created this
	/// way skip AddTunnel and its FAutoOpen setting.
	/// </summary>
	protected internal int GetBoundPort() {
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		int result = (FTunnels[0] as TElSSHForwardingTunnel).BoundPort;
		return result;
	}
	public long TotalBytesSent { get { return  GetTotalBytesSent(); } }
	/// <summary>
	/// Read from the live client. Without a session, including after a close has finished, it
	/// returns 0 and not the last total.
	/// </summary>
	protected internal long GetTotalBytesSent() {
		long result;
		if (FSession != null) {
			result = FSession.FClient.TotalBytesSent;
		} else {
			result = 0;
		}
		return result;
	}
	public long TotalBytesReceived { get { return  GetTotalBytesReceived(); } }
	protected internal long GetTotalBytesReceived() {
		long result;
		if (FSession != null) {
			result = FSession.FClient.TotalBytesReceived;
		} else {
			result = 0;
		}
		return result;
	}
	public int AuthenticationTypes { get { return  FAuthenticationTypes; } set { FAuthenticationTypes = value; } }
	public bool AutoAdjustCiphers { get { return  FAutoAdjustCiphers; } set { FAutoAdjustCiphers = value; } }
	public string ClientHostname { get { return  FClientHostname; } set { FClientHostname = value; } }
	public string ClientUsername { get { return  FClientUsername; } set { FClientUsername = value; } }
	public int CompressionLevel { get { return  FCompressionLevel; } set { FCompressionLevel = value; } }
	public string DestHost {
		get { return  GetDestHost(); }
		set { SetDestHost(value); }
	}
	/// <summary>
	/// This pattern is shared by every single-tunnel property below: make sure tunnel 0 exists,
	/// then read or write that tunnel's member. Tunnels added later are left alone.
	/// </summary>
	protected internal void SetDestHost(string Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).DestHost = Value;
	}
	protected internal string GetDestHost() {
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		string result = (FTunnels[0] as TElSSHForwardingTunnel).DestHost;
		return result;
	}
	public int DestPort {
		get { return  GetDestPort(); }
		set { SetDestPort(value); }
	}
	protected internal void SetDestPort(int Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).DestPort = Value;
	}
	protected internal int GetDestPort() {
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		int result = (FTunnels[0] as TElSSHForwardingTunnel).DestPort;
		return result;
	}
	public bool ForceCompression { get { return  FForceCompression; } set { FForceCompression = value; } }
	public int ForwardedPort {
		get { return  GetForwardedPort(); }
		set { SetForwardedPort(value); }
	}
	protected internal void SetForwardedPort(int Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).ForwardedPort = Value;
	}
	protected internal int GetForwardedPort() {
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		int result = (FTunnels[0] as TElSSHForwardingTunnel).ForwardedPort;
		return result;
	}
	public string ForwardedHost {
		get { return  GetForwardedHost(); }
		set { SetForwardedHost(value); }
	}
	protected internal void SetForwardedHost(string Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).ForwardedHost = Value;
	}
	protected internal string GetForwardedHost() {
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		string result = (FTunnels[0] as TElSSHForwardingTunnel).ForwardedHost;
		return result;
	}
	public int KeepAlivePeriod { get { return  FKeepAlivePeriod; } set { FKeepAlivePeriod = value; } }
	public int GlobalKeepAlivePeriod { get { return  FGlobalKeepAlivePeriod; } set { FGlobalKeepAlivePeriod = value; } }
	public SBSSHKeyStorage.TElSSHCustomKeyStorage KeyStorage {
		get { return  GetKeyStorage(); }
		set { SetKeyStorage(value); }
	}
	public string Password {
		get { return  FPassword; }
		set { SetPassword(value); }
	}
	/// <summary>
	/// Stored only in the field. Nothing here copies it into a running session.
	/// </summary>
	protected internal void SetUsername(string Value){
		FUsername = Value;
	}
	protected internal void SetPassword(string Value){
		FPassword = Value;
	}
	public string SoftwareName { get { return  FSoftwareName; } set { FSoftwareName = value; } }
	public bool SynchronizeGUI { get { return  FSynchronizeGUI; } set { FSynchronizeGUI = value; } }
	public string Username { get { return  FUsername; } set { SetUsername(value); } }
	public short Versions { get { return  FVersions; } set { FVersions = value; } }
	public int SessionTimeout { get { return  FSessionTimeout; } set { FSessionTimeout = value; } }
	public TSBSSHForwardingPriority Priority { get { return  FPriority; } set { FPriority = value; } }
	public TElSSHForwardingIntercept Intercept { get { return  FIntercept; } set { SetIntercept(value); } }
	public bool CloseIfNoActiveTunnels { get { return  FCloseIfNoActiveTunnels; } set { FCloseIfNoActiveTunnels = value; } }
	public bool UseUTF8 { get { return  FUseUTF8; } set { FUseUTF8 = value; } }
	public bool RequestPasswordChange { get { return  FRequestPasswordChange; } set { FRequestPasswordChange = value; } }
	public SBSSHClient.TSBSSHCertAuthMode CertAuthMode { get { return  GetCertAuthMode(); } set { SetCertAuthMode(value); } }
	/// <summary>
	/// While a session exists, the getter copies the live client's mode into the field, so the last
	/// value seen survives after the session ends. The setter updates both the field and the live
	/// client.
	/// </summary>
	protected internal SBSSHClient.TSBSSHCertAuthMode GetCertAuthMode() {
		if (FSession != null) {
			FCertAuthMode = FSession.FClient.CertAuthMode;
		}
		SBSSHClient.TSBSSHCertAuthMode result = FCertAuthMode;
		return result;
	}
	protected internal void SetCertAuthMode(SBSSHClient.TSBSSHCertAuthMode Value){
		FCertAuthMode = Value;
		if (FSession != null) {
			FSession.FClient.CertAuthMode = Value;
		}
	}
	public bool AutoAdjustPriority { get { return  FAutoAdjustPriority; } set { FAutoAdjustPriority = value; } }
	public int AuthAttempts { get { return  FAuthAttempts; } set { SetAuthAttempts(value); } }
	/// <summary>
	/// Stores the value and also applies it to a running session, so a change takes effect without
	/// reconnecting.
	/// </summary>
	protected internal void SetAuthAttempts(int Value){
		FAuthAttempts = Value;
		if (FSession != null) {
			FSession.SetAuthAttempts(Value);
		}
	}
	public SBSSHCommon.TSBSSHAuthOrder SSHAuthOrder { get { return  FSSHAuthOrder; } set { SetSSHAuthOrder(value); } }
	protected internal void SetSSHAuthOrder(SBSSHCommon.TSBSSHAuthOrder Value){
		FSSHAuthOrder = Value;
		if (FSession != null) {
			FSession.FClient.SSHAuthOrder = Value;
		}
	}
	public SBSSHKeyStorage.TElSSHCustomKeyStorage TrustedKeys { get { return  FTrustedKeys; } set { SetTrustedKeys(value); } }
	/// <summary>
	/// Assigning a storage also satisfies the key-validation precondition in Open. The live client
	/// is updated only when the reference actually changes.
	/// </summary>
	protected internal void SetTrustedKeys(SBSSHKeyStorage.TElSSHCustomKeyStorage Value){
		if (!object.ReferenceEquals(FTrustedKeys, Value)) {
			FTrustedKeys = Value;
			if (FSession != null) {
				FSession.FClient.TrustedKeys = Value;
			}
		}
	}
	public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get { return  FCryptoProviderManager; } set { SetCryptoProviderManager(value); } }
	/// <summary>
	/// The same change check as SetTrustedKeys. A running session's client receives the new
	/// manager.
	/// </summary>
	protected internal void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value){
		if (!object.ReferenceEquals(FCryptoProviderManager, Value)) {
			FCryptoProviderManager = Value;
			if (FSession != null) {
				FSession.FClient.CryptoProviderManager = Value;
			}
		}
	}
	public int DefaultWindowSize { get { return  GetDefaultWindowSize(); } set { SetDefaultWindowSize(value); } }
	/// <summary>
	/// This pair follows the CertAuthMode pattern: the getter refreshes the field from the live
	/// client, and the setter writes the field and then the client. The same applies to
	/// MinWindowSize and MaxSSHPacketSize below.
	/// </summary>
	protected internal int GetDefaultWindowSize() {
		if (FSession != null) {
			FDefaultWindowSize = FSession.FClient.DefaultWindowSize;
		}
		int result = FDefaultWindowSize;
		return result;
	}
	protected internal void SetDefaultWindowSize(int Value){
		FDefaultWindowSize = Value;
		if (FSession != null) {
			FSession.FClient.DefaultWindowSize = Value;
		}
	}
	public int MinWindowSize { get { return  GetMinWindowSize(); } set { SetMinWindowSize(value); } }
	protected internal int GetMinWindowSize() {
		if (FSession != null) {
			FMinWindowSize = FSession.FClient.MinWindowSize;
		}
		int result = FMinWindowSize;
		return result;
	}
	protected internal void SetMinWindowSize(int Value){
		FMinWindowSize = Value;
		if (FSession != null) {
			FSession.FClient.MinWindowSize = Value;
		}
	}
	public int MaxSSHPacketSize { get { return  GetMaxSSHPacketSize(); } set { SetMaxSSHPacketSize(value); } }
	protected internal int GetMaxSSHPacketSize() {
		if (FSession != null) {
			FMaxSSHPacketSize = FSession.FClient.MaxSSHPacketSize;
		}
		int result = FMaxSSHPacketSize;
		return result;
	}
	protected internal void SetMaxSSHPacketSize(int Value){
		FMaxSSHPacketSize = Value;
		if (FSession != null) {
			FSession.FClient.MaxSSHPacketSize = Value;
		}
	}
	public bool FlushCachedDataOnClose { get { return  FFlushCachedDataOnClose; } set { FFlushCachedDataOnClose = value; } }
	public bool EstablishShellChannel { get { return  FEstablishShellChannel; } set { FEstablishShellChannel = value; } }
	public bool ObfuscateHandshake { get { return  FObfuscateHandshake; } set { FObfuscateHandshake = value; } }
	public string ObfuscationPassword { get { return  FObfuscationPassword; } set { FObfuscationPassword = value; } }
	/// <summary>
	/// Reads whether tunnel 0 is set to use IPv6 for the destination, creating tunnel 0 first when
	/// the list is empty.
	/// </summary>
	public bool GetDestUseIPv6(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		bool result = (FTunnels[0] as TElSSHForwardingTunnel).DestUseIPv6;
		return result;
	}
	public virtual bool DestUseIPv6 {
		get { return  this.GetDestUseIPv6(); }
		set { this.SetDestUseIPv6(value); }
	}
	/// <summary>
	/// DestUsingIPv6 and ForwardedUsingIPv6 both read the same UsingIPv6 member of tunnel 0, so
	/// they always return the same value.
	/// </summary>
	public bool GetDestUsingIPv6(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		bool result = (FTunnels[0] as TElSSHForwardingTunnel).UsingIPv6;
		return result;
	}
	public virtual bool DestUsingIPv6 { get { return  this.GetDestUsingIPv6(); } }
	public bool GetForwardedUseIPv6(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		bool result = (FTunnels[0] as TElSSHForwardingTunnel).ForwardedUseIPv6;
		return result;
	}
	public virtual bool ForwardedUseIPv6 {
		get { return  this.GetForwardedUseIPv6(); }
		set { this.SetForwardedUseIPv6(value); }
	}
	public bool GetForwardedUsingIPv6(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		bool result = (FTunnels[0] as TElSSHForwardingTunnel).UsingIPv6;
		return result;
	}
	public virtual bool ForwardedUsingIPv6 { get { return  this.GetForwardedUsingIPv6(); } }
	public void SetDestUseIPv6(bool Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).DestUseIPv6 = Value;
	}
	public void SetForwardedUseIPv6(bool Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).ForwardedUseIPv6 = Value;
	}
	public int SocketReadBufSize {
		get { return  GetSocketReadBufSize(); }
		set { SetSocketReadBufSize(value); }
	}
	/// <summary>
	/// Socket buffer sizes and MaxCacheSize exist only on tunnel 0. Setting them before any tunnel
	/// exists creates it.
	/// </summary>
	protected internal int GetSocketReadBufSize(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		int result = (FTunnels[0] as TElSSHForwardingTunnel).SocketReadBufSize;
		return result;
	}
	protected internal void SetSocketReadBufSize(int Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).SocketReadBufSize = Value;
	}
	public int SocketWriteBufSize {
		get { return  GetSocketWriteBufSize(); }
		set { SetSocketWriteBufSize(value); }
	}
	protected internal int GetSocketWriteBufSize(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		int result = (FTunnels[0] as TElSSHForwardingTunnel).SocketWriteBufSize;
		return result;
	}
	protected internal void SetSocketWriteBufSize(int Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).SocketWriteBufSize = Value;
	}
	public int MaxCacheSize {
		get { return  GetMaxCacheSize(); }
		set { SetMaxCacheSize(value); }
	}
	protected internal int GetMaxCacheSize(){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		int result = (FTunnels[0] as TElSSHForwardingTunnel).MaxCacheSize;
		return result;
	}
	protected internal void SetMaxCacheSize(int Value){
		if (FTunnels.Count == 0) {
			FTunnels.Add(new TElSSHForwardingTunnel(this));
		}
		(FTunnels[0] as TElSSHForwardingTunnel).MaxCacheSize = Value;
	}
	public int InactivityPeriod { get { return  FInactivityPeriod; } set { FInactivityPeriod = value; } }
	/// <summary>
	/// Each event combines handlers with Delegate.Combine, so several subscribers can share one
	/// backing field. Remove leaves the field unchanged when the handler was never added, and
	/// removing the last one sets it back to null.
	/// </summary>
	public event SBSSHCommon.TSSHAuthenticationKeyboardEvent OnAuthenticationKeyboard {
		add { FOnAuthenticationKeyboard = (SBSSHCommon.TSSHAuthenticationKeyboardEvent)(Delegate.Combine(FOnAuthenticationKeyboard, value)); }
		remove { FOnAuthenticationKeyboard = (SBSSHCommon.TSSHAuthenticationKeyboardEvent)(Delegate.Remove(FOnAuthenticationKeyboard, value)); }
	}
	public event SBSSHCommon.TSSHAuthenticationFailedEvent OnAuthenticationFailed {
		add { FOnAuthenticationFailed = (SBSSHCommon.TSSHAuthenticationFailedEvent)(Delegate.Combine(FOnAuthenticationFailed, value)); }
		remove { FOnAuthenticationFailed = (SBSSHCommon.TSSHAuthenticationFailedEvent)(Delegate.Remove(FOnAuthenticationFailed, value)); }
	}
	public event SBTypes.TNotifyEvent OnAuthenticationSuccess {
		add { FOnAuthenticationSuccess = (SBTypes.TNotifyEvent)(Delegate.Combine(FOnAuthenticationSuccess, value)); }
		remove { FOnAuthenticationSuccess = (SBTypes.TNotifyEvent)(Delegate.Remove(FOnAuthenticationSuccess, value)); }
	}
	public event SBSSHCommon.TSSHAuthenticationStartEvent OnAuthenticationStart {
		add { FOnAuthenticationStart = (SBSSHCommon.TSSHAuthenticationStartEvent)(Delegate.Combine(FOnAuthenticationStart, value)); }
		remove { FOnAuthenticationStart = (SBSSHCommon.TSSHAuthenticationStartEvent)(Delegate.Remove(FOnAuthenticationStart, value)); }
	}
	public event SBSSHCommon.TSSHAuthenticationAttemptEvent OnAuthenticationAttempt {
		add { FOnAuthenticationAttempt = (SBSSHCommon.TSSHAuthenticationAttemptEvent)(Delegate.Combine(FOnAuthenticationAttempt, value)); }
		remove { FOnAuthenticationAttempt = (SBSSHCommon.TSSHAuthenticationAttemptEvent)(Delegate.Remove(FOnAuthenticationAttempt, value)); }
	}
	public event SBSSHCommon.TSSHBannerEvent OnBanner {
		add { FOnBanner = (SBSSHCommon.TSSHBannerEvent)(Delegate.Combine(FOnBanner, value)); }
		remove { FOnBanner = (SBSSHCommon.TSSHBannerEvent)(Delegate.Remove(FOnBanner, value)); }
	}
	public event SBSSHCommon.TSSHKeyValidateEvent OnKeyValidate {
		add { FOnKeyValidate = (SBSSHCommon.TSSHKeyValidateEvent)(Delegate.Combine(FOnKeyValidate, value)); }
		remove { FOnKeyValidate = (SBSSHCommon.TSSHKeyValidateEvent)(Delegate.Remove(FOnKeyValidate, value)); }
	}
	public event SBSSHCommon.TSSHDataEvent OnDebugData {
		add { FOnDebugData = (SBSSHCommon.TSSHDataEvent)(Delegate.Combine(FOnDebugData, value)); }
		remove { FOnDebugData = (SBSSHCommon.TSSHDataEvent)(Delegate.Remove(FOnDebugData, value)); }
	}
	public event TSBSSHConnectionEvent OnConnectionOpen {
		add { FOnConnectionOpen = (TSBSSHConnectionEvent)(Delegate.Combine(FOnConnectionOpen, value)); }
		remove { FOnConnectionOpen = (TSBSSHConnectionEvent)(Delegate.Remove(FOnConnectionOpen, value)); }
	}
	public event TSBSSHConnectionEvent OnConnectionClose {
		add { FOnConnectionClose = (TSBSSHConnectionEvent)(Delegate.Combine(FOnConnectionClose, value)); }
		remove { FOnConnectionClose = (TSBSSHConnectionEvent)(Delegate.Remove(FOnConnectionClose, value)); }
	}
	public event TSBSSHConnectionEvent OnConnectionChange {
		add { FOnConnectionChange = (TSBSSHConnectionEvent)(Delegate.Combine(FOnConnectionChange, value)); }
		remove { FOnConnectionChange = (TSBSSHConnectionEvent)(Delegate.Remove(FOnConnectionChange, value)); }
	}
	public event TSBSSHConnectionErrorEvent OnConnectionError {
		add { FOnConnectionError = (TSBSSHConnectionErrorEvent)(Delegate.Combine(FOnConnectionError, value)); }
		remove { FOnConnectionError = (TSBSSHConnectionErrorEvent)(Delegate.Remove(FOnConnectionError, value)); }
	}
	public event TSBSSHConnectionEvent OnConnectionWork {
		add { FOnConnectionWork = (TSBSSHConnectionEvent)(Delegate.Combine(FOnConnectionWork, value)); }
		remove { FOnConnectionWork = (TSBSSHConnectionEvent)(Delegate.Remove(FOnConnectionWork, value)); }
	}
	public event TSBSSHForwardingOpenEvent OnOpen {
		add { FOnOpen = (TSBSSHForwardingOpenEvent)(Delegate.Combine(FOnOpen, value)); }
		remove { FOnOpen = (TSBSSHForwardingOpenEvent)(Delegate.Remove(FOnOpen, value)); }
	}
	public event TSBSSHForwardingCloseEvent OnClose {
		add { FOnClose = (TSBSSHForwardingCloseEvent)(Delegate.Combine(FOnClose, value)); }
		remove { FOnClose = (TSBSSHForwardingCloseEvent)(Delegate.Remove(FOnClose, value)); }
	}
	public event SBSSHCommon.TSSHPrivateKeyNeededEvent OnPrivateKeyNeeded {
		add { FOnPrivateKeyNeeded = (SBSSHCommon.TSSHPrivateKeyNeededEvent)(Delegate.Combine(FOnPrivateKeyNeeded, value)); }
		remove { FOnPrivateKeyNeeded = (SBSSHCommon.TSSHPrivateKeyNeededEvent)(Delegate.Remove(FOnPrivateKeyNeeded, value)); }
	}
	public event TSBSSHForwardingCiphersNegotiatedEvent OnCiphersNegotiated {
		add { FOnCiphersNegotiated = (TSBSSHForwardingCiphersNegotiatedEvent)(Delegate.Combine(FOnCiphersNegotiated, value)); }
		remove { FOnCiphersNegotiated = (TSBSSHForwardingCiphersNegotiatedEvent)(Delegate.Remove(FOnCiphersNegotiated, value)); }
	}
	public event TSBSSHTunnelOpenEvent OnTunnelOpen {
		add { FOnTunnelOpen = (TSBSSHTunnelOpenEvent)(Delegate.Combine(FOnTunnelOpen, value)); }
		remove { FOnTunnelOpen = (TSBSSHTunnelOpenEvent)(Delegate.Remove(FOnTunnelOpen, value)); }
	}
	public event TSBSSHTunnelCloseEvent OnTunnelClose {
		add { FOnTunnelClose = (TSBSSHTunnelCloseEvent)(Delegate.Combine(FOnTunnelClose, value)); }
		remove { FOnTunnelClose = (TSBSSHTunnelCloseEvent)(Delegate.Remove(FOnTunnelClose, value)); }
	}
	public event SBSSHCommon.TSSHPasswordChangeRequestEvent OnPasswordChangeRequest {
		add { FOnPasswordChangeRequest = (SBSSHCommon.TSSHPasswordChangeRequestEvent)(Delegate.Combine(FOnPasswordChangeRequest, value)); }
		remove { FOnPasswordChangeRequest = (SBSSHCommon.TSSHPasswordChangeRequestEvent)(Delegate.Remove(FOnPasswordChangeRequest, value)); }
	}
	public event TSBSSHBeforeConnectingEvent OnBeforeConnecting {
		add { FOnBeforeConnecting = (TSBSSHBeforeConnectingEvent)(Delegate.Combine(FOnBeforeConnecting, value)); }
		remove { FOnBeforeConnecting = (TSBSSHBeforeConnectingEvent)(Delegate.Remove(FOnBeforeConnecting, value)); }
	}
	public event SBSSHCommon.TSSHKexInitReceivedEvent OnKexInitReceived {
		add { FOnKexInitReceived = (SBSSHCommon.TSSHKexInitReceivedEvent)(Delegate.Combine(FOnKexInitReceived, value)); }
		remove { FOnKexInitReceived = (SBSSHCommon.TSSHKexInitReceivedEvent)(Delegate.Remove(FOnKexInitReceived, value)); }
	}
	/// <summary>
	/// The setters go through SetAddress and SetPortValue instead of writing the fields directly.
	/// </summary>
	public override string Address { get { return  FAddress; } set { SetAddress(value); } }
	public override int Port { get { return  FPort; } set { SetPortValue(value); } }
	/// <summary>
	/// Empty hook called as the constructor's last step. An override runs after the base defaults
	/// are set but before a derived class's own constructor body.
	/// </summary>
	protected virtual void InitCustomProperties(){
	}
}}
