using System;
using System.Text;

using SBUtils;
using SBTypes;
using SBSocket;
using SBSocketClient;
using SBCustomCertStorage;
using SBSharedResource;
using SBX509;
using SBCRLCommon;
using SBStringList;
using SBRandom;
using SBSSHCommon;
using SBConstants;
using SBSSHConstants;
using SBSSHKeyStorage;

using SBSSHClient;


namespace SBSSHBaseClient
{
	/// <summary>
	/// SSH client component that keeps no protocol state of its own. Credentials, algorithm choices
	/// and window settings live in the owned TElSSHClient engine. The engine's events are re-raised
	/// here with this component as the sender, so handlers never see the engine object.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElSSHBaseClient : SBSocketClient.TElBaseSocketClient, SBSSHCommon.IElSSHAuthHandlerContainer
	{
	
	
			// protected internal
			
			
			protected internal int FCommandTimeout;
			
			protected internal string FKbdIntName;
			
			protected internal string FKbdIntInstruction;
			
			protected internal SBSSHClient.TElSSHClient FClient ;
			
			protected internal SBSSHCommon.TElSSHTunnelList FTunnelList;
			
			protected internal SBSSHCommon.TElCustomSSHTunnel FTunnel;
			
			protected internal bool FRenegDone;
			
			protected internal bool FSocketSilentClose;
			
			protected internal bool FCheckActiveOnClose;
			
			protected internal SBSSHCommon.TSSHAuthenticationFailedEvent FOnAuthenticationFailed;
			
			protected internal SBSSHCommon.TSSHAuthenticationKeyboardEvent FOnAuthenticationKeyboard;
			
			protected internal SBTypes.TNotifyEvent FOnAuthenticationSuccess;
			
			protected internal SBSSHCommon.TSSHAuthenticationStartEvent FOnAuthenticationStart;
			
			protected internal SBSSHCommon.TSSHAuthenticationAttemptEvent FOnAuthenticationAttempt;
			
			protected internal SBSSHCommon.TSSHBannerEvent FOnBanner;
			
			protected internal SBSSHCommon.TSSHKeyValidateEvent FOnKeyValidate;
			
			protected internal SBSSHCommon.TSSHPrivateKeyNeededEvent FOnPrivateKeyNeeded;
			
			protected internal SBTypes.TNotifyEvent FOnCiphersNegotiated;
			
			protected internal SBSSHCommon.TSSHPasswordChangeRequestEvent FOnPasswordChangeRequest;
			
			protected internal SBSSHCommon.TSSHKexInitReceivedEvent FOnKexInitReceived;
			/// <remarks> This is an internal method. </remarks>
			protected internal override void IntClose(bool Force) {
				
				try
				{
					// With FCheckActiveOnClose false, which the constructor sets, the engine's
					// Close is always called, even when it is not active. Only when the flag is
					// true is an inactive engine left alone.
					if (FCheckActiveOnClose ? FClient.Active : true)
						FClient.Close(Force);
				}
				catch(System.Exception E)
				{
					// An engine close failure is rethrown only if the default handler asks for it.
					// When it is swallowed, base.IntClose below still runs, so the socket is
					// closed even after a failed engine close.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
				
				// The base close comes after the engine close, so the engine can still send its
				// final messages over the socket.
				base.IntClose(Force);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal override void DoDataAvailable() {
				// Incoming data is handed to the engine, which parses it and raises the events
				// wired in the constructor.
				FClient.DataAvailable();
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoError(Object Sender, int ErrorCode) {
				// The error code is stored before the socket closes, so RenegotiateCiphers and any
				// code reacting to the close can see it.
				FErrorCode = ErrorCode;
				// FReportClosing is cleared so that closing on an error is not reported as an
				// ordinary close. OnError then gets the code after the socket is already closed.
				FReportClosing = false;
				IntCloseSocket(FSocketSilentClose);
				if (FOnError != null)
					FOnError(this, ErrorCode, true, true);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoAuthenticationFailed(Object Sender, int AuthenticationType) {
				if (FOnAuthenticationFailed != null)
					FOnAuthenticationFailed(this, AuthenticationType);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoAuthenticationKeyboard(Object Sender, TElStringList Prompts, bool[] Echo, TElStringList Responses) {
				// The name and instruction are copied before the handler runs, so handlers can
				// read KbdIntName and KbdIntInstruction from this component. The copies keep their
				// values until the next keyboard-interactive request.
				FKbdIntName = FClient.KbdIntName;
				FKbdIntInstruction = FClient.KbdIntInstruction;
				if (FOnAuthenticationKeyboard != null)
					FOnAuthenticationKeyboard(this, Prompts, Echo, Responses);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoAuthenticationSuccess(Object Sender) {
				if (FOnAuthenticationSuccess != null)
					FOnAuthenticationSuccess(this);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoAuthenticationStart(Object Sender, int SupportedAuths) {
				if (FOnAuthenticationStart != null)
					FOnAuthenticationStart(this, SupportedAuths);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoAuthenticationAttempt(Object Sender, int AuthType, Object AuthParam) {
				if (FOnAuthenticationAttempt != null)
					FOnAuthenticationAttempt(this, AuthType, AuthParam);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoCloseConnection(Object Sender) {
				// The previous FReportClosing is saved and restored in the finally block. This way
				// a close started by the engine is reported as crClose, and the flag is not left
				// altered if the socket close or the handler throws.
				bool OldReportClosing = FReportClosing;
				FReportClosing = true;
				try
				{
					IntCloseSocket(FSocketSilentClose);
					if (FOnCloseConnection != null)
						FOnCloseConnection(this, TSBCloseReason.crClose);
				}
				finally
				{
					FReportClosing = OldReportClosing;
				}
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoKeyValidate(Object Sender, TElSSHKey ServerKey, ref bool Validate) {
				// When a handler is assigned, it alone decides Validate. Without a handler, a
				// non-null TrustedKeys leaves Validate as the engine passed it, and a null
				// TrustedKeys makes the connection fail with an exception instead of accepting the
				// key unchecked.
				if (FOnKeyValidate != null)
					FOnKeyValidate(this, ServerKey, ref Validate);
				else
				{
					if (TrustedKeys == null)
						throw new EElSSHBaseClientError("Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper key validation code there.");
				}
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoBanner(Object Sender, byte[] Text, byte[] Language) {
				if (FOnBanner != null)
					FOnBanner(this, Text, Language);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoPrivateKeyNeeded(Object Sender, TElSSHKey Key, ref bool Skip) {
				// With no handler assigned, the key is skipped rather than left for the engine to
				// wait on.
				if (FOnPrivateKeyNeeded != null)
					FOnPrivateKeyNeeded(this, Key, ref Skip);
				else
					Skip = true;
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoPasswordChangeRequest(Object Sender, string Prompt, ref string NewPassword, ref bool Cancel) {
				// With no handler assigned, NewPassword and Cancel keep the values the engine
				// passed in.
				if (FOnPasswordChangeRequest != null)
					FOnPasswordChangeRequest(this, Prompt, ref NewPassword, ref Cancel);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoKexInitReceived(Object Sender, TElStringList KexLines) {
				if (FOnKexInitReceived != null)
					FOnKexInitReceived(this, KexLines);
			}
			
			/// <remarks> This is an internal method. </remarks>
			protected internal void DoCiphersNegotiated(Object Sender) {
				// The flag is set before the handler runs, so RenegotiateCiphers sees completion
				// even if the handler throws. The flag is also set when the engine negotiates
				// without a RenegotiateCiphers call.
				FRenegDone = true;
				if (FOnCiphersNegotiated != null)
					FOnCiphersNegotiated(this);
			}
			
			/// <summary>
			/// The accessors from here on read and write the engine directly, with nothing cached.
			/// A change made while connected reaches the engine at once, and the engine decides
			/// when it takes effect.
			/// </summary>
			protected internal string GetPassword()
			{
				string Result = FClient.Password;
				return Result;
			}
			
			protected internal void SetPassword(string Value)
			{
				FClient.Password = Value;
			}
			
			protected internal string GetUsername()
			{
				string Result = FClient.UserName;
				return Result;
			}
			
			protected internal void SetUsername(string Value)
			{
				FClient.UserName = Value;
			}
			
			protected internal string GetClientHostname()
			{
				string Result = FClient.ClientHostName;
				return Result;
			}
			
			protected internal void SetClientHostname(string Value)
			{
				FClient.ClientHostName = Value;
			}
			
			protected internal string GetClientUsername()
			{
				string Result = FClient.ClientUserName;
				return Result;
			}
			
			protected internal void SetClientUsername(string Value)
			{
				FClient.ClientUserName = Value;
			}
			
			protected internal string GetSoftwareName()
			{
				string Result = FClient.SoftwareName;
				return Result;
			}
			
			protected internal void SetSoftwareName(string Value)
			{
				FClient.SoftwareName = Value;
			}
			
			protected internal bool GetForceCompression()
			{
				bool Result = FClient.ForceCompression;
				return Result;
			}
			
			protected internal void SetForceCompression(bool Value)
			{
				FClient.ForceCompression = Value;
			}
			
			protected internal int GetCompressionLevel()
			{
				int Result = FClient.CompressionLevel;
				return Result;
			}
			
			protected internal void SetCompressionLevel(int Value)
			{
				FClient.CompressionLevel = Value;
			}
			
			protected internal int GetAuthenticationTypes()
			{
				int Result = FClient.AuthenticationTypes;
				return Result;
			}
			
			protected internal void SetAuthenticationTypes(int Value)
			{
				FClient.AuthenticationTypes = Value;
			}
			
			protected internal string GetServerSoftwareName()
			{
				string Result = FClient.ServerSoftwareName;
				return Result;
			}
			
			protected internal string GetServerCloseReason()
			{
				string Result = FClient.ServerCloseReason;
				return Result;
			}
			
			protected internal short GetEncryptionAlgorithmSC()
			{
				short Result = FClient.EncryptionAlgorithmServerToClient;
				return Result;
			}
			
			protected internal short GetEncryptionAlgorithmCS()
			{
				short Result = FClient.EncryptionAlgorithmClientToServer;
				return Result;
			}
			
			protected internal short GetCompressionAlgorithmSC()
			{
				short Result = FClient.CompressionAlgorithmServerToClient;
				return Result;
			}
			
			protected internal short GetCompressionAlgorithmCS()
			{
				short Result = FClient.CompressionAlgorithmClientToServer;
				return Result;
			}
			
			protected internal short GetMacAlgorithmSC()
			{
				short Result = FClient.MacAlgorithmServerToClient;
				return Result;
			}
			
			protected internal short GetMacAlgorithmCS()
			{
				short Result = FClient.MacAlgorithmClientToServer;
				return Result;
			}
			
			protected internal short GetKexAlgorithm()
			{
				short Result = FClient.KexAlgorithm;
				return Result;
			}
			
			protected internal short GetPublicKeyAlgorithm()
			{
				short Result = FClient.PublicKeyAlgorithm;
				return Result;
			}
			
			protected internal TElSSHCustomKeyStorage GetKeyStorage()
			{
				TElSSHCustomKeyStorage Result = FClient.KeyStorage;
				return Result;
			}
			
			protected internal void SetKeyStorage(TElSSHCustomKeyStorage Value)
			{
				FClient.KeyStorage = Value;
			}
			
			protected internal string GetErrorString()
			{
				string Result = FClient.ErrorString;
				return Result;
			}
			
			public bool GetEncryptionAlgorithms(short Index)
			{
				// The engine indexer is picked by the index type. A short index reaches the
				// boolean encryption-algorithm switch, and an int index (see
				// GetAuthTypePriorities) reaches the authentication type priority.
				bool Result = FClient[Index];
				return Result;
			}
			
			public void SetEncryptionAlgorithms(short Index,  bool Value)
			{
				FClient[Index] = Value;
			}
			
			public bool GetCompressionAlgorithms(short Index)
			{
				bool Result = FClient.get_CompressionAlgorithms(Index);
				return Result;
			}
			
			public void SetCompressionAlgorithms(short Index,  bool Value)
			{
				FClient.set_CompressionAlgorithms(Index, Value);
			}
			
			public bool GetMACAlgorithms(short Index)
			{
				bool Result = FClient.get_MacAlgorithms(Index);
				return Result;
			}
			
			public void SetMACAlgorithms(short Index,  bool Value)
			{
				FClient.set_MacAlgorithms(Index, Value);
			}
			
			public bool GetKexAlgorithms(short Index)
			{
				bool Result = FClient.get_KexAlgorithms(Index);
				return Result;
			}
			
			public void SetKexAlgorithms(short Index,  bool Value)
			{
				FClient.set_KexAlgorithms(Index, Value);
			}
			
			public bool GetPublicKeyAlgorithms(short Index)
			{
				bool Result = FClient.get_PublicKeyAlgorithms(Index);
				return Result;
			}
			
			public void SetPublicKeyAlgorithms(short Index,  bool Value)
			{
				FClient.set_PublicKeyAlgorithms(Index, Value);
			}
			
			public int GetEncryptionAlgorithmPriority(short Index)
			{
				int Result = FClient.get_EncryptionAlgorithmPriorities(Index);
				return Result;
			}
			
			public int GetCompressionAlgorithmPriority(short Index)
			{
				int Result = FClient.get_CompressionAlgorithmPriorities(Index);
				return Result;
			}
			
			public int GetMACAlgorithmPriority(short Index)
			{
				int Result = FClient.get_MacAlgorithmPriorities(Index);
				return Result;
			}
			
			public void SetEncryptionAlgorithmPriority(short Index,  int Value)
			{
				FClient.set_EncryptionAlgorithmPriorities(Index, Value);
			}
			
			public void SetCompressionAlgorithmPriority(short Index,  int Value)
			{
				FClient.set_CompressionAlgorithmPriorities(Index, Value);
			}
			
			public void SetMACAlgorithmPriority(short Index,  int Value)
			{
				FClient.set_MacAlgorithmPriorities(Index, Value);
			}
			
			public int GetKexAlgorithmPriority(short Index)
			{
				int Result = FClient.get_KexAlgorithmPriorities(Index);
				return Result;
			}
			
			public void SetKexAlgorithmPriority(short Index,  int Value)
			{
				FClient.set_KexAlgorithmPriorities(Index, Value);
			}
			
			public int GetPublicKeyAlgorithmPriority(short Index)
			{
				int Result = FClient.get_PublicKeyAlgorithmPriorities(Index);
				return Result;
			}
			
			public void SetPublicKeyAlgorithmPriority(short Index,  int Value)
			{
				FClient.set_PublicKeyAlgorithmPriorities(Index, Value);
			}
			
			public TSBSSHAuthOrder GetAuthOrder()
			{
				TSBSSHAuthOrder Result = FClient.SSHAuthOrder;
				return Result;
			}
			
			public void SetAuthOrder(TSBSSHAuthOrder Value)
			{
				FClient.SSHAuthOrder = Value;
			}
			
			public TSBSSHCertAuthMode GetCertAuthMode()
			{
				TSBSSHCertAuthMode Result = FClient.CertAuthMode;
				return Result;
			}
			
			public void SetCertAuthMode(TSBSSHCertAuthMode Value)
			{
				FClient.CertAuthMode = Value;
			}
			
			public bool GetAutoAdjustCiphers()
			{
				bool Result = FClient.AutoAdjustCiphers;
				return Result;
			}
			
			public void SetAutoAdjustCiphers(bool Value)
			{
				FClient.AutoAdjustCiphers = Value;
			}
			
			public System.Text.Encoding GetCustomEncoding()
			{
				System.Text.Encoding Result = FClient.CustomEncoding;
				return Result;
			}
			
			public void SetCustomEncoding(System.Text.Encoding Value)
			{
				FClient.CustomEncoding = Value;
			}
			
			public bool GetRequestPasswordChange()
			{
				bool Result = FClient.RequestPasswordChange;
				return Result;
			}
			
			public void SetRequestPasswordChange(bool Value)
			{
				FClient.RequestPasswordChange = Value;
			}
			
			public int GetAuthAttempts()
			{
				int Result = FClient.AuthAttempts;
				return Result;
			}
			
			public void SetAuthAttempts(int Value)
			{
				FClient.AuthAttempts = Value;
			}
			
			public int GetAuthTypePriorities(int Index)
			{
				// The int index here selects the engine's integer auth-type priority indexer, not
				// the short-indexed algorithm switch.
				int Result = FClient[Index];
				return Result;
			}
			
			public void SetAuthTypePriorities(int Index,  int Value)
			{
				FClient[Index] = Value;
			}
			
			public TElSSHCustomKeyStorage GetTrustedKeys()
			{
				TElSSHCustomKeyStorage Result = FClient.TrustedKeys;
				return Result;
			}
			
			public void SetTrustedKeys(TElSSHCustomKeyStorage Value)
			{
				FClient.TrustedKeys = Value;
			}
			
			public SBSSHKeyStorage.TElSSHKey GetServerKey()
			{
				SBSSHKeyStorage.TElSSHKey Result = FClient.ServerKey;
				return Result;
			}
			
			public int GetDefaultWindowSize()
			{
				int Result = FClient.DefaultWindowSize;
				return Result;
			}
			
			public void SetDefaultWindowSize(int Value)
			{
				FClient.DefaultWindowSize = Value;
			}
			
			public int GetMinWindowSize()
			{
				int Result = FClient.MinWindowSize;
				return Result;
			}
			
			public void SetMinWindowSize(int Value)
			{
				FClient.MinWindowSize = Value;
			}
			
			public int GetMaxSSHPacketSize()
			{
				int Result = FClient.MaxSSHPacketSize;
				return Result;
			}
			
			public void SetMaxSSHPacketSize(int Value)
			{
				FClient.MaxSSHPacketSize = Value;
			}
			
			public bool GetObfuscateHandshake()
			{
				bool Result = FClient.ObfuscateHandshake;
				return Result;
			}
			
			public void SetObfuscateHandshake(bool Value)
			{
				FClient.ObfuscateHandshake = Value;
			}
			
			public string GetObfuscationPassword()
			{
				string Result = FClient.ObfuscationPassword;
				return Result;
			}
			
			public void SetObfuscationPassword(string Value)
			{
				FClient.ObfuscationPassword = Value;
			}
			
			public SBCryptoProv.TElCustomCryptoProviderManager GetCryptoProviderManager()
			{
				SBCryptoProv.TElCustomCryptoProviderManager Result = FClient.CryptoProviderManager;
				return Result;
			}
			
			public void SetCryptoProviderManager(SBCryptoProv.TElCustomCryptoProviderManager Value)
			{
				FClient.CryptoProviderManager = Value;
			}
			
			public TElSSHClass GetControl()
			{
				// This exposes the engine itself. Events attached to it directly are not routed
				// through this component's handlers.
				SBSSHCommon.TElSSHClass Result = FClient;
				return Result;
			}
			
			/// <summary>
			/// Auth handlers are stored in the engine. This component only forwards calls through
			/// the container interface it implements.
			/// </summary>
			public void AddAuthHandler(SBSSHCommon.TElSSHAuthHandler Handler)
            {
				((IElSSHAuthHandlerContainer)(FClient)).AddAuthHandler(Handler);
            }
            
            public void RemoveAuthHandler(SBSSHCommon.TElSSHAuthHandler Handler)
            {
				((IElSSHAuthHandlerContainer)(FClient)).RemoveAuthHandler(Handler);
            }
            
            public SBSSHCommon.TElSSHAuthHandler GetAuthHandler(int index)
            {
				SBSSHCommon.TElSSHAuthHandler Result = ((IElSSHAuthHandlerContainer)(FClient)).GetAuthHandler(index); return Result;
            }
        
			public TElSSHBaseClient(SBBaseClasses.TSBComponentBase AOwner)
			{
				
				// The engine and tunnel list are created without an owner, so this component owns
				// them and frees them in Destroy.
				FClient = new TElSSHClient(null);
				
				FTunnelList = new TElSSHTunnelList(null);
				// The engine is given this component's tunnel list, so tunnels added through
				// FTunnelList are the ones the engine opens.
				FClient.TunnelList = FTunnelList;
				
				// Every engine event is routed through a Do method. These methods ignore the
				// engine's Sender and pass this component on instead.
				FClient.OnError += DoError;
				FClient.OnAuthenticationFailed += DoAuthenticationFailed;
				FClient.OnAuthenticationSuccess += DoAuthenticationSuccess;
				FClient.OnAuthenticationKeyboard += DoAuthenticationKeyboard;
				FClient.OnAuthenticationStart += DoAuthenticationStart;
				FClient.OnAuthenticationAttempt += DoAuthenticationAttempt;
				FClient.OnCloseConnection += DoCloseConnection;
				// Send and receive go through the base socket client's DoSend and DoReceive, so
				// the engine's traffic uses this component's socket.
				FClient.OnSend += DoSend;
				FClient.OnReceive += DoReceive;
				FClient.OnKeyValidate += DoKeyValidate;
				FClient.OnBanner += DoBanner;
				FClient.OnPrivateKeyNeeded += DoPrivateKeyNeeded;
				FClient.OnCiphersNegotiated += DoCiphersNegotiated;
				FClient.OnPasswordChangeRequest += DoPasswordChangeRequest;
				FClient.OnKexInitReceived += DoKexInitReceived;
				
				// 22 is the standard SSH port.
				FPort = 22;
				// This is set through the property, so the value goes straight into the engine's
				// AuthenticationTypes.
				AuthenticationTypes = 22;
				FCommandTimeout = 60000;
				
				// These two values set the base-class behaviour for close and receive checks
				// described at IntClose.
				FCheckActiveOnClose = false;
				FCheckConnectedInCanReceive = true;
			}
			public TElSSHBaseClient() : this(null)
			{
			}
			public override void Destroy()
			{
				// FreeAndNil takes an object reference, so each field is passed through a local.
				// Casting the local back leaves the field null once it has been freed.
				object o = FClient;
				SBUtils.__Global.FreeAndNil(ref o);
				FClient = (TElSSHClient)o;
				o = FTunnelList;
				SBUtils.__Global.FreeAndNil(ref o);
				FTunnelList = (TElSSHTunnelList)o;

				// The strings captured during keyboard-interactive authentication are released
				// together with the engine.
				SBUtils.__Global.ReleaseString(ref FKbdIntName);
				SBUtils.__Global.ReleaseString(ref FKbdIntInstruction);
				
				// The base is destroyed last, after the engine that uses its socket has been
				// freed.
				base.Destroy();
			}
			
			/// <summary>
			/// Blocks the caller until the renegotiation started on the engine has finished or
			/// failed. It throws at once if the engine is not active, so no message loop runs on a
			/// closed connection.
			/// </summary>
			public void RenegotiateCiphers()
			{
				if (!FClient.Active)
					throw new EElSSHBaseClientError("SSH component not connected");
				FErrorCode = 0;
				FRenegDone = false;
				FClient.RenegotiateCiphers();
				// This loop keeps pumping messages until DoCiphersNegotiated sets FRenegDone or
				// DoError stores a nonzero FErrorCode. Both flags are reset just above. Without
				// that reset, a result left over from an earlier call would end the wait at once.
				while ((!FRenegDone) && (FErrorCode == 0))
					if (!DoMessageLoop(false))
					{
						// A failed message loop is turned into an error here. This makes
						// FErrorCode nonzero, which ends the loop, and also closes the socket and
						// raises OnError through DoError.
						FErrorCode = 501;
						DoError(this, FErrorCode);
					}
			}
			
			
		    #region Properties
		    /// <summary>
		    /// The indexer is named EncryptionAlgorithms, so languages without default indexers see
		    /// it under that name. The other algorithm lists are exposed as get_/set_ method pairs.
		    /// </summary>
		    [System.Runtime.CompilerServices.IndexerName("EncryptionAlgorithms")]
		    public bool this[short Index]
            {
                get { return GetEncryptionAlgorithms(Index); }
				set { SetEncryptionAlgorithms(Index, value); }
            }
		    public bool get_CompressionAlgorithms(short Index)
			{
				return GetCompressionAlgorithms(Index);
			}
		    public void set_CompressionAlgorithms(short Index, bool value)
			{
				SetCompressionAlgorithms(Index, value);
			}
		    public bool get_MacAlgorithms(short Index)
			{
				return GetMACAlgorithms(Index);
			}
		    public void set_MacAlgorithms(short Index, bool value)
			{
				SetMACAlgorithms(Index, value);
			}
		    public bool get_KexAlgorithms(short Index)
			{
				return GetKexAlgorithms(Index);
			}
		    public void set_KexAlgorithms(short Index, bool value)
			{
				SetKexAlgorithms(Index, value);
			}
		    public bool get_PublicKeyAlgorithms(short Index)
			{
				return GetPublicKeyAlgorithms(Index);
			}
		    public void set_PublicKeyAlgorithms(short Index, bool value)
			{
				SetPublicKeyAlgorithms(Index, value);
			}
		    public int get_EncryptionAlgorithmPriorities(short Index)
			{
				return GetEncryptionAlgorithmPriority(Index);
			}
		    public void set_EncryptionAlgorithmPriorities(short Index, int value)
			{
				SetEncryptionAlgorithmPriority(Index, value);
			}
		    public int get_CompressionAlgorithmPriorities(short Index)
			{
				return GetCompressionAlgorithmPriority(Index);
			}
		    public void set_CompressionAlgorithmPriorities(short Index, int value)
			{
				SetCompressionAlgorithmPriority(Index, value);
			}
		    public int get_MacAlgorithmPriorities(short Index)
			{
				return GetMACAlgorithmPriority(Index);
			}
		    public void set_MacAlgorithmPriorities(short Index, int value)
			{
				SetMACAlgorithmPriority(Index, value);
			}
		    public int get_KexAlgorithmPriorities(short Index)
			{
				return GetKexAlgorithmPriority(Index);
			}
		    public void set_KexAlgorithmPriorities(short Index, int value)
			{
				SetKexAlgorithmPriority(Index, value);
			}
		    public int get_PublicKeyAlgorithmPriorities(short Index)
			{
				return GetPublicKeyAlgorithmPriority(Index);
			}
		    public void set_PublicKeyAlgorithmPriorities(short Index, int value)
			{
				SetPublicKeyAlgorithmPriority(Index, value);
			}

			/// <remarks> Specifies authentication type priority.
			/// </remarks>
		    public int get_AuthTypePriorities(int Index)
			{
				return GetAuthTypePriorities(Index);
			}
		    public void set_AuthTypePriorities(int Index, int value)
			{
				SetAuthTypePriorities(Index, value);
			}

			/// <remarks> Specifies the software name of the SSH server to which the client is currently connected.
			/// </remarks>
			public string ServerSoftwareName
			{
				get
				{
					return GetServerSoftwareName();
				}
			}

			/// <remarks> Returns the reason the server supplied when the connection was closed.
			/// </remarks>
			public string ServerCloseReason
			{
				get
				{
					return GetServerCloseReason();
				}
			}

			/// <remarks> Specifies the currently used algorithm for encrypting data from server to client.
			/// </remarks>
			public short EncryptionAlgorithmServerToClient
			{
				get
				{
					return GetEncryptionAlgorithmSC();
				}
			}

			/// <remarks> Specifies the currently used algorithm for encrypting data from client to server.
			/// </remarks>
			public short EncryptionAlgorithmClientToServer
			{
				get
				{
					return GetEncryptionAlgorithmCS();
				}
			}

			/// <remarks> Specifies the currently used algorithm for compressing data from server to client.
			/// </remarks>
			public short CompressionAlgorithmServerToClient
			{
				get
				{
					return GetCompressionAlgorithmSC();
				}
			}

			/// <remarks> Specifies the currently used algorithm for compressing data from client to server.
			/// </remarks>
			public short CompressionAlgorithmClientToServer
			{
				get
				{
					return GetCompressionAlgorithmCS();
				}
			}

			/// <remarks> Specifies the currently used message authentication code algorithm for packets from server to client.
			/// </remarks>
			public short MacAlgorithmServerToClient
			{
				get
				{
					return GetMacAlgorithmSC();
				}
			}

			/// <remarks> Specifies the currently used message authentication code algorithm for packets from client to server.
			/// </remarks>
			public short MacAlgorithmClientToServer
			{
				get
				{
					return GetMacAlgorithmCS();
				}
			}

			/// <remarks> Specifies the currently used key exchange algorithm.
			/// </remarks>
			public short KexAlgorithm
			{
				get
				{
					return GetKexAlgorithm();
				}
			}

			/// <remarks> Specifies the currently used public key algorithm.
			/// </remarks>
			public short PublicKeyAlgorithm
			{
				get
				{
					return GetPublicKeyAlgorithm();
				}
			}

			public TElSSHCustomKeyStorage KeyStorage
			{
				get
				{
					return GetKeyStorage();
				}
				set
				{
					SetKeyStorage(value);
				}
			}

            /// <remarks> 
            /// When the component is executing Keyboard Interactive Authentication method, this returns the title of a server-issued challenge message.
            /// </remarks>
            public string KbdIntName
            {
                // Empty until the first keyboard-interactive request. After that it holds the name
                // from the latest request.
                get { return FKbdIntName; }
            }

            /// <remarks> 
            /// When the component is executing Keyboard Interactive Authentication method, this returns the description of a server-issued challenge message.
            /// </remarks>
            public string KbdIntInstruction
            {
                get { return FKbdIntInstruction; }
            }

			/// <remarks> This property returns the server's public key.  
			/// </remarks>
			public SBSSHKeyStorage.TElSSHKey ServerKey
			{
				get
				{
					return GetServerKey();
				}
			}

			/// <remarks> Returns a description of the last error occured.
			/// </remarks>
			public string ErrorString
			{
				get
				{
					return GetErrorString();
				}
			}

			/// <remarks> Specifies the internal socket component used for connection. 
			/// </remarks>
			public override SBSocket.TElSocket InternalSocket
			{
				get
				{
					// Returns the socket held by the base client, which the engine's send and
					// receive traffic passes through.
					return FSocket;
				}
			}

			/// <remarks> The types of the authentication that the client will try.  
			///
			///        Authentication methods can be OR'ed to make any combination, and be sure make at least 1 authentication type active or the client will never
			///        try to authenticate.   
			/// 
			///       <para>     If necessary, you can specify, in what order the client will attempt the authentication methods in the AuthTypePriorities property.   
			///        </para>
			/// </remarks>
			public int AuthenticationTypes
			{
				get
				{
					return GetAuthenticationTypes();
				}
				set
				{
					SetAuthenticationTypes(value);
				}
			}

			/// <remarks> The hostname to be sent to the server in Public key authentication and in informational packets.
			/// </remarks>
			public string ClientHostname
			{
				get
				{
					return GetClientHostname();
				}
				set
				{
					SetClientHostname(value);
				}
			}

			/// <remarks> The username to be sent to the server in Public key authentication and in informational packets. 
			/// </remarks>
			public string ClientUsername
			{
				get
				{
					return GetClientUsername();
				}
				set
				{
					SetClientUsername(value);
				}
			}

			/// <remarks> The client compression level.  
			/// </remarks>
			public int CompressionLevel
			{
				get
				{
					return GetCompressionLevel();
				}
				set
				{
					SetCompressionLevel(value);
				}
			}

			/// <remarks> Forces compression of the data transferred between the client and the server.  
			/// </remarks>
			public bool ForceCompression
			{
				get
				{
					return GetForceCompression();
				}
				set
				{
					SetForceCompression(value);
				}
			}

			/// <remarks> The password to supply to the SSH server for authentication.   
			/// </remarks>
			public string Password
			{
				get
				{
					return GetPassword();
				}
				set
				{
					SetPassword(value);
				}
			}

			/// <remarks> The name of the SSH client software, for the information purposes.   
			/// </remarks>
			public string SoftwareName
			{
				get
				{
					return GetSoftwareName();
				}
				set
				{
					SetSoftwareName(value);
				}
			}

			/// <remarks> The username to be sent to the SSH server for the authentication.   
			/// </remarks>
			public string Username
			{
				get
				{
					return GetUsername();
				}
				set
				{
					SetUsername(value);
				}
			}

			/// <remarks> If this property is True, then the SBSSHClient class will ask for password change if the password has expired. 
			/// </remarks>
			public bool RequestPasswordChange
			{
				get
				{
					return GetRequestPasswordChange();
				}
				set
				{
					SetRequestPasswordChange(value);
				}
			}

			/// <remarks> The Public Key Storage object that contains a list of known keys.  
			/// </remarks>
			public TElSSHCustomKeyStorage TrustedKeys
			{
				get
				{
					return GetTrustedKeys();
				}
				set
				{
					SetTrustedKeys(value);
				}
			}
			
			/// <remarks> Crypto provider manager to use for cryptographic operations.
			/// </remarks>
			public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
			{
				get
				{
					return GetCryptoProviderManager();
				}
				set
				{
					SetCryptoProviderManager(value);
				}
			}

			/// <remarks> Specifies the default window size.
			///  
			///        This is a window that receiver is ready to allocate on reading.
			/// </remarks>
			public int DefaultWindowSize
			{
				get
				{
					return GetDefaultWindowSize();
				}
				set
				{
					SetDefaultWindowSize(value);
				}
			}

			public int MinWindowSize
			{
				get
				{
					return GetMinWindowSize();
				}
				set
				{
					SetMinWindowSize(value);
				}
			}

			/// <remarks> Specifies maximal size of the packets the client will send.
			/// </remarks>
			public int MaxSSHPacketSize
			{
				get
				{
					return GetMaxSSHPacketSize();
				}
				set
				{
					SetMaxSSHPacketSize(value);
				}
			}
			
			/// <remarks> Event, fires on keyboard-interactive authentication for challenge prompts.
			/// </remarks>
			public event SBSSHCommon.TSSHAuthenticationKeyboardEvent OnAuthenticationKeyboard
			{
				add
				{
					// The handler is kept in a multicast field. The Do methods invoke it only when
					// at least one handler is subscribed, and fall back to the defaults described
					// there when none is.
					FOnAuthenticationKeyboard = (TSSHAuthenticationKeyboardEvent)Delegate.Combine(FOnAuthenticationKeyboard, value) as TSSHAuthenticationKeyboardEvent;
				}
				remove
				{
					FOnAuthenticationKeyboard = (TSSHAuthenticationKeyboardEvent)Delegate.Remove(FOnAuthenticationKeyboard, value) as TSSHAuthenticationKeyboardEvent;
				}
			}
			
			/// <remarks> Occurs when an authentication attempt fails. 
			/// </remarks>
			public event SBSSHCommon.TSSHAuthenticationFailedEvent OnAuthenticationFailed
			{
				add
				{
					FOnAuthenticationFailed = (TSSHAuthenticationFailedEvent)Delegate.Combine(FOnAuthenticationFailed, value) as TSSHAuthenticationFailedEvent;
				}
				remove
				{
					FOnAuthenticationFailed = (TSSHAuthenticationFailedEvent)Delegate.Remove(FOnAuthenticationFailed, value) as TSSHAuthenticationFailedEvent;
				}
			}
			
			/// <remarks> Occurs when the authentication has been successfully completed.
			/// </remarks>
			public event SBTypes.TNotifyEvent OnAuthenticationSuccess
			{
				add
				{
					FOnAuthenticationSuccess = (TNotifyEvent)Delegate.Combine(FOnAuthenticationSuccess, value) as TNotifyEvent;
				}
				remove
				{
					FOnAuthenticationSuccess = (TNotifyEvent)Delegate.Remove(FOnAuthenticationSuccess, value) as TNotifyEvent;
				}
			}
			
			/// <remarks> Occurs when the client attempts to authenticate itself using the authentication method specified in the AuthType property. 
			/// </remarks>
			public event SBSSHCommon.TSSHAuthenticationAttemptEvent OnAuthenticationAttempt
			{
				add
				{
					FOnAuthenticationAttempt = (TSSHAuthenticationAttemptEvent)Delegate.Combine(FOnAuthenticationAttempt, value) as TSSHAuthenticationAttemptEvent;
				}
				remove
				{
					FOnAuthenticationAttempt = (TSSHAuthenticationAttemptEvent)Delegate.Remove(FOnAuthenticationAttempt, value) as TSSHAuthenticationAttemptEvent;
				}
			}
			
			/// <remarks> This event is fired when the authentication conversation begins. 
			/// </remarks>
			public event SBSSHCommon.TSSHAuthenticationStartEvent OnAuthenticationStart
			{
				add
				{
					FOnAuthenticationStart = (TSSHAuthenticationStartEvent)Delegate.Combine(FOnAuthenticationStart, value) as TSSHAuthenticationStartEvent;
				}
				remove
				{
					FOnAuthenticationStart = (TSSHAuthenticationStartEvent)Delegate.Remove(FOnAuthenticationStart, value) as TSSHAuthenticationStartEvent;
				}
			}
			
			/// <remarks> Occurs when the client receives a banner from the server if any. 
			/// </remarks>
			public event SBSSHCommon.TSSHBannerEvent OnBanner
			{
				add
				{
					FOnBanner = (TSSHBannerEvent)Delegate.Combine(FOnBanner, value) as TSSHBannerEvent;
				}
				remove
				{
					FOnBanner = (TSSHBannerEvent)Delegate.Remove(FOnBanner, value) as TSSHBannerEvent;
				}
			}
			
			/// <remarks> Occurs when the client receives server key.  
			/// </remarks>
			public event SBSSHCommon.TSSHKeyValidateEvent OnKeyValidate
			{
				add
				{
					FOnKeyValidate = (TSSHKeyValidateEvent)Delegate.Combine(FOnKeyValidate, value) as TSSHKeyValidateEvent;
				}
				remove
				{
					FOnKeyValidate = (TSSHKeyValidateEvent)Delegate.Remove(FOnKeyValidate, value) as TSSHKeyValidateEvent;
				}
			}
			
			/// <remarks> Occurs when the client needs a private key for authentication.  
			/// </remarks>
			public event SBSSHCommon.TSSHPrivateKeyNeededEvent OnPrivateKeyNeeded
			{
				add
				{
					FOnPrivateKeyNeeded = (TSSHPrivateKeyNeededEvent)Delegate.Combine(FOnPrivateKeyNeeded, value) as TSSHPrivateKeyNeededEvent;
				}
				remove
				{
					FOnPrivateKeyNeeded = (TSSHPrivateKeyNeededEvent)Delegate.Remove(FOnPrivateKeyNeeded, value) as TSSHPrivateKeyNeededEvent;
				}
			}
			
			/// <remarks> Occurs when the client renegotiates the ciphers due to the AutoAdjustCiphers option. 
			/// </remarks>
			public event SBTypes.TNotifyEvent OnCiphersNegotiated
			{
				add
				{
					FOnCiphersNegotiated = (TNotifyEvent)Delegate.Combine(FOnCiphersNegotiated, value) as TNotifyEvent;
				}
				remove
				{
					FOnCiphersNegotiated = (TNotifyEvent)Delegate.Remove(FOnCiphersNegotiated, value) as TNotifyEvent;
				}
			}

			/// <remarks> Occurs when the server sends a request for a password change during password authentication.  
			/// </remarks>
			public event SBSSHCommon.TSSHPasswordChangeRequestEvent OnPasswordChangeRequest
			{
				add
				{
					FOnPasswordChangeRequest = (TSSHPasswordChangeRequestEvent)Delegate.Combine(FOnPasswordChangeRequest, value) as TSSHPasswordChangeRequestEvent;
				}
				remove
				{
					FOnPasswordChangeRequest = (TSSHPasswordChangeRequestEvent)Delegate.Remove(FOnPasswordChangeRequest, value) as TSSHPasswordChangeRequestEvent;
				}
			}
			
			/// <remarks> Occurs when a key exchange method initialization packets are received from the remote side.  
			/// </remarks>
			public event SBSSHCommon.TSSHKexInitReceivedEvent OnKexInitReceived
			{
				add
				{
					FOnKexInitReceived = (TSSHKexInitReceivedEvent)Delegate.Combine(FOnKexInitReceived, value) as TSSHKexInitReceivedEvent;
				}
				remove
				{
					FOnKexInitReceived = (TSSHKexInitReceivedEvent)Delegate.Remove(FOnKexInitReceived, value) as TSSHKexInitReceivedEvent;
				}
			}
			
			/// <summary>
			/// This value is stored only in this component and is not passed to the engine. Its
			/// default from the constructor is 60000.
			/// </summary>
			public int CommandTimeout
			{
				get
				{
					return FCommandTimeout;
				}
				set
				{
					FCommandTimeout = value;
				}
			}

			/// <remarks> Specifies the preferred order of the authentication methods on the clients side.
			/// </remarks>
			public TSBSSHAuthOrder SSHAuthOrder
			{
				get
				{
					return GetAuthOrder();
				}
				set
				{
					SetAuthOrder(value);
				}
			}

			/// <remarks> Specifies what authentication methods to use when the server supports multiple methods.
			/// </remarks>
			public TSBSSHCertAuthMode CertAuthMode
			{
				get
				{
					return GetCertAuthMode();
				}
				set
				{
					SetCertAuthMode(value);
				}
			}

			/// <remarks> Specifies whether the client should perform cipher negotiation with the server as soon as session-specific key parameters are known.
			/// </remarks>
			public bool AutoAdjustCiphers
			{
				get
				{
					return GetAutoAdjustCiphers();
				}
				set
				{
					SetAutoAdjustCiphers(value);
				}
			}


			public bool ObfuscateHandshake
			{
				get
				{
					return GetObfuscateHandshake();
				}
				set
				{
					SetObfuscateHandshake(value);
				}
			}


			/// <remarks> Specifies the obfuscation password.
			/// </remarks>
			public string ObfuscationPassword
			{
				get
				{
					return GetObfuscationPassword();
				}
				set
				{
					SetObfuscationPassword(value);
				}
			}


			/// <remarks> Specifies the ecoding to be used in protocol messages. Defaults to UTF-8.
			/// </remarks>
			public System.Text.Encoding CustomEncoding
			{
				get
				{
					return GetCustomEncoding();
				}
				set
				{
					SetCustomEncoding(value);
				}
			}

			public int AuthAttempts
			{
				get
				{
					return GetAuthAttempts();
				}
				set
				{
					SetAuthAttempts(value);
				}
			}

			public override string Address
			{
				get
				{
					return FAddress;
				}
				set
				{
					// Setting the address goes through the base SetAddress rather than the field,
					// so any checks there still apply.
					SetAddress(value);
				}
			}
			
			public override int Port
			{
				get
				{
					return FPort;
				}
				set
				{
					// Setting the port goes through the base SetPortValue. Its default of 22 is
					// set in the constructor.
					SetPortValue(value);
				}
			}
			
			public override bool UseInternalSocket
			{
				get
				{
					return FUseInternalSocket;
				}
				set
				{
					// Changing UseInternalSocket goes through the base setter, which controls
					// whether FSocket is the socket in use.
					SetUseInternalSocket(value);
				}
			}
			#endregion
	}
	
}
