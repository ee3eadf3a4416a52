using System;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBSSHKeyStorage;
using SBSSHTerm;

namespace SBSSHCommon
{
	/// <summary>
	/// TElSSHAuthHandler is a base class for authentication handlers
	/// </summary>
	public abstract class TElSSHAuthHandler : TSBComponentBase
	{
		protected internal IElSSHAuthHandlerContainer FSSHClass;

		/// <summary>
		/// The abstract method used to calculate AlgorithmID from Host alg received as a part of DH KEX REPLY message.
		/// </summary>
		///
		/// <param name="HostAlg">Host algorithm</param>
		public abstract int GetAlgorithmFromClientKexDHReply(byte[] HostAlg);
		
		public abstract bool ValidateServerSignature(int Algorithm, byte[] PubKeyStr, byte[] Signature, byte[] Hash, int HashAlg
			, ref int ErrCode, ref string ErrMessage);
		
		/// <summary>
		/// Finds the key of the requested algorithm in the key storage.
		/// </summary>
		///
		/// <returns>
		/// index of the key or -1 in the case of failure 
		/// </returns>
		public abstract int FindKeyByAlgorithm(TElSSHCustomKeyStorage Storage, int Algorithm);
		
		/// <summary>
		/// Returns a key blob which can be used over SSH
		/// </summary>
		///
		/// <returns>
		/// a key blob which can be used with SSH compliant servers/clients
		/// </returns>
		public abstract byte[] GetKeyBlob(TElSSHKey Key);
		
		/// <summary>
		/// Creates an object and fills it with information from the SSH-specific key blob
		/// </summary>
		///
		/// <returns>
		/// a pointer to TElSSHKey object or null in case of failure
		/// </returns>
		public abstract TElSSHKey KeyBlobToKey(string AlgName, byte[] Blob);
		
		/// <summary>
		/// Determines the necessary hash algorithm for the key.
		/// </summary>
		public abstract int HashAlgFromKey(TElSSHKey Key);
		
		/// <summary>
		/// Calculates a signature over the hash with the given key
		/// </summary>
		///
		/// <returns>
		/// the signature
		/// </returns>
		public abstract byte[] CalculateServerSignature(TElSSHKey Key, byte[] aHash);
		
		/// <summary>
		/// Validates a client signature for the server authentication
		/// </summary>
		public abstract bool ServerValidateClientSignature(byte[] AlgName, byte[] KeyBlob, byte[] Signature, byte[] Hash
			, ref bool Valid);

		/// <summary>
		/// Assigns the pointer to the SSH container owner and registers the object there
		/// </summary>
		///
		/// <param name="Value">
		/// A reference to the new SSH container object for this authentication handler.
		/// </param>
		protected internal void SetSSHClass(IElSSHAuthHandlerContainer Value)
		{
			// Assigning the same owner again does nothing, so the handler is never registered
			// twice in one container.
			if (FSSHClass != Value)
			{
				if (FSSHClass != null)
				{
					// The handler is unregistered from the old owner before the field changes, so
					// it is never listed in two containers at once.
					FSSHClass.RemoveAuthHandler(this);
				}
				// The field is set before registering, so the container already sees the new owner
				// through SSHClass while AddAuthHandler runs.
				FSSHClass = Value;
				if (FSSHClass != null)
				{
					FSSHClass.AddAuthHandler(this);
				}
			}
		}

		/// <summary>
		/// Returns the SSH2 algorithm control structure. The algorithms may be
		/// passed from the management layers here.
		/// </summary>
		///
		/// <returns>
		/// Currently active SSH2 params 
		/// </returns>
		protected internal TSSH2Params GetSSH2Params()
		{
			// The owner must be assigned first; with no SSHClass this dereferences null.
			TSSH2Params Result = FSSHClass.GetControl().FSSH2Params;
			return Result;
		}

		/// <summary>
		/// Passes the key to the owner's key validation.
		/// </summary>
		///
		/// <param name="Key">
		/// A key to validate
		/// </param>
		///
		/// <param name="Validate">
		/// True, if the key is valid; false otherwise.
		/// </param>
		protected internal void DoKeyValidate(TElSSHKey Key, ref bool Validate)
		{
			// The key check is delegated to the owner's control, which may change Validate through
			// the ref argument. An owner must be set.
			FSSHClass.GetControl().DoKeyValidate(Key, ref Validate);
		}

		/// <summary>
		/// Handler's owner
		/// </summary>
		public IElSSHAuthHandlerContainer SSHClass
		{
			get { return FSSHClass; }
			set
			{
				SetSSHClass(value);
			}
		}

		/// <summary>
		/// Creates an instance of the object 
		/// </summary>
		protected TElSSHAuthHandler()
			: base()
		{
		}

		protected TElSSHAuthHandler(string rtk)
			: base(rtk)
		{
		}
	}

	/// <summary>
	/// Contains references to the TElSSHCustomTunnel objects.
	/// </summary>
	public partial class TElSSHTunnelList : TSBControlBase
	{
		protected internal SBLists.ArrayList FList;
		
		protected internal TElSSHClass FSSHClass;

		/// <summary>
		/// Returns the number of objects in the list.
		/// </summary>
		protected internal int GetCount()
		{
			int Result = FList.Count;
			return Result;
		}

		/// <summary>
		/// Adds the tunnel to the list of handled tunnels if it does not yet exist. Returns -1 if it exists, index of being inserted item otherwise.
		/// </summary>
		protected internal int Add(TElCustomSSHTunnel Tunnel)
		{
			int Result;
			// Duplicates are rejected by reference, and -1 is returned. In that case the tunnel's
			// list back-reference is left unchanged.
			if (FList.IndexOf(Tunnel) >= 0)
			{
				Result = -1;
				return Result;
			}
			// A null entry can still be added; only a non-null tunnel gets its back-reference set
			// to this list.
			if (Tunnel != null)
			{
				Tunnel.FTunnelList = this;
			}
			// Returns the index of the new entry, for example 2 when two tunnels are already
			// stored.
			Result = FList.Add(Tunnel);
			return Result;
		}

		/// <summary>
		/// Removes a tunnel by the index from the list.
		/// </summary>
		protected internal void Remove(int Index)
		{
			FList.RemoveAt(Index);
		}

		/// <summary>
		/// Removes a tunnel by the reference from the list.
		/// </summary>
		protected internal void Remove(TElCustomSSHTunnel Tunnel)
		{
			// Only the list entry is removed; the tunnel's back-reference to this list is not
			// cleared here.
			FList.Remove(Tunnel);
		}

		/// <summary>
		/// Returns a tunnel with the given index.
		/// </summary>
		///
		/// <param name="Index">
		/// Index of the requested object
		/// </param>
		public TElCustomSSHTunnel GetTunnels(int Index)
		{
			TElCustomSSHTunnel Result;
			// An index at or past Count yields null instead of an exception. Negative indexes are
			// not checked here.
			if (Index >= FList.Count)
			{
				Result = null;
			}
			else
			{
				// An entry that is not a TElCustomSSHTunnel also yields null through the as cast.
				Result = FList[Index] as TElCustomSSHTunnel;
			}
			return Result;
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElSSHTunnelList(SBBaseClasses.Component AOwner)
		{
			FList = new SBLists.ArrayList();
			fxg = false;
		}

		public TElSSHTunnelList()
			: this(null)
		{
		}

		/// <summary>
		/// Destroys an instance of the object
		/// </summary>
		public override void Destroy()
		{
			int i;
			int stop = FList.Count - 1;
			i = 0;
			// On an empty list stop is -1, so the loop body is skipped. Otherwise stop is raised
			// to Count, and the do-while visits 0..Count-1.
			if (i <= stop)
			{
				stop++;
				do
				{
					(FList[i] as TElCustomSSHTunnel).TunnelList = null;
					i++;
				}
				while(i != stop);
			}
			base.Destroy();
			// The list is freed after base.Destroy, so base teardown can still use it; after this
			// FList is null.
			object tmpfield = FList; SBUtils.__Global.FreeAndNil(ref tmpfield); FList = (SBLists.ArrayList)tmpfield;
		}

		/// <summary>
		/// Finds an SSH tunnel by its subsystem name.
		/// </summary>
		///
		/// <param name="SubSystemType">
		/// Subsystem type (shell, command, subsystem)
		/// </param>
		///
		/// <param name="SubSystemName">
		/// Subsystem name if applicable
		/// </param>
		///
		/// <returns>
		/// The tunnel or null if no tunnel has the subsystem name.
		/// </returns>
		public TElCustomSSHTunnel FindTunnel(string SubSystemType, string SubSystemName)
		{
			int i;
			string tempStr1;
			string tempStr2;
			TElCustomSSHTunnel Result = null;
			// Both arguments are lowered before comparing, so neither may be null. The type
			// comparison ignores case, for example "Shell" matches "shell".
			tempStr1 = SubSystemType.ToLower();
			tempStr2 = SubSystemName.ToLower();
			int stop = FList.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// A match requires the lowered type to be "shell", "command" or "subsystem"
					// and the entry to be of the matching tunnel class. Because && binds tighter
					// than ||, the name check applies only to the subsystem branch, so for shell
					// and command the name argument is ignored. The first match in list order
					// wins.
					if (((tempStr1 == "shell" && FList[i] as TElCustomSSHTunnel is TElShellSSHTunnel) ||
						(tempStr1 == "command" && FList[i] as TElCustomSSHTunnel is TElCommandSSHTunnel) || (tempStr1 == "subsystem" &&
						FList[i] as TElCustomSSHTunnel is TElSubsystemSSHTunnel) && (FList[i] as TElSubsystemSSHTunnel).Subsystem ==
						tempStr2))
					{
						Result = FList[i] as TElCustomSSHTunnel;
						break;
					}
					i++;
				}
				while(i != stop);
			}
			return Result;
		}

		/// <summary>
		/// The parent SSH client or server object.
		/// </summary>
		public TElSSHClass SSHClass
		{
			get { return FSSHClass; }
		}

		/// <summary>
		/// Returns the specified tunnel.
		/// </summary>
		///
		/// <param name="Index">
		/// Index of the requested tunnel.
		/// </param>
		[System.Runtime.CompilerServices.IndexerName("Tunnels")]
		public TElCustomSSHTunnel this[int Index]
		{ 
			
			get { return GetTunnels(Index); }
		}

		/// <summary>
		/// Returns the number of tunnels in the list.
		/// </summary>
		public int Count
		{ 
			
			get { return GetCount(); }
		}
	}

	/// <summary>
	/// TElSubsystemSSHTunnel handles raw subsystem SSH-2 connections
	/// </summary>
	public class TElSubsystemSSHTunnel : TElCustomSSHTunnel
	{
		private byte[] FSubsystem;
		
		private SBStringList.TElStringList FEnvironment;

		private string GetSubsystem()
		{
			// Subsystem and SubsystemB share the same storage; the string form is converted on
			// each read.
			string Result = SBUtils.__Global.StringOfBytes(FSubsystem);
			return Result;
		}
		
		private void SetSubsystem(string AValue)
		{
			FSubsystem = SBUtils.__Global.BytesOfString(AValue);
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElSubsystemSSHTunnel(SBBaseClasses.Component AOwner)
			: base(AOwner)
		{
			FEnvironment = new SBStringList.TElStringList();
			// The subsystem name starts as an empty byte array, not null.
			SBUtils.__Global.SetLength(ref FSubsystem, 0);
			fxg = false;
		}

		public TElSubsystemSSHTunnel()
			: this(null)
		{
		}

		/// <summary>
		/// Destroys an instance of the object 
		/// </summary>
		public override void Destroy()
		{
			// The environment list is owned by the tunnel and freed before the base teardown.
			object tmpfield = FEnvironment; SBUtils.__Global.FreeAndNil(ref tmpfield); FEnvironment = (SBStringList.TElStringList)tmpfield;
			base.Destroy();
		}

		/// <summary>
		/// Subsystem name for a Subsystem SSH tunnel
		/// </summary>
		public byte[] SubsystemB
		{ 
			
			get { return FSubsystem; }
			set { FSubsystem = value; }
		}

		/// <summary>
		/// Subsystem name for a Subsystem SSH tunnel
		/// </summary>
		public string Subsystem
		{ 
			
			get { return GetSubsystem(); }
			set { SetSubsystem(value); }
		}

		/// <summary>
		/// Subsystem environment
		/// </summary>
		public SBStringList.TElStringList Environment
		{ 
			
			get { return FEnvironment; }
		}
	}

	/// <summary>
	/// TElCommandSSHTunnel handles SSH-2 command connections
	/// </summary>
	public class TElCommandSSHTunnel : TElInteractiveSSHTunnel
	{
		private SBStringList.TElStringList FCommands;
		
		private int FActiveCommand;
		
		protected void SetActiveCommand(int Value)
		{
			// Out-of-range values, including negative ones or any value on an empty list, are
			// ignored silently; the previous index stays.
			if (Value >= 0 && Value < FCommands.Count)
			{
				FActiveCommand = Value;
			}
		}
		
		protected string GetCommand()
		{
			string Result;
			// Command is an alias for the first entry of Commands. An empty list reads as "".
			if (FCommands.Count > 0)
			{
				Result = FCommands[0];
			}
			else
			{
				Result = "";
			}
			return Result;
		}
		
		protected void SetCommand(string ACommand)
		{
			// Setting Command on an empty list adds the first entry; otherwise it replaces entry 0
			// and leaves the rest intact.
			if (FCommands.Count == 0)
			{
				FCommands.Add(ACommand);
			}
			else
			{
				FCommands[0] = ACommand;
			}
		}
		
		protected byte[] GetCommandB()
		{
			byte[] Result = System.Text.Encoding.UTF8.GetBytes(GetCommand());
			return Result;
		}
		
		protected void SetCommandB(byte[] ACommand)
		{
			// A null byte array becomes an empty command because length 0 is passed; bytes are
			// decoded as UTF-8.
			SetCommand(System.Text.Encoding.UTF8.GetString(ACommand, 0, ACommand != null ? ACommand.Length : 0));
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElCommandSSHTunnel(SBBaseClasses.Component AOwner)
			: base(AOwner)
		{
			FCommands = new SBStringList.TElStringList();
			FActiveCommand = 0;
		}

		public TElCommandSSHTunnel()
			: this(null)
		{
		}

		/// <summary>
		/// Destroys an instance of the object
		/// </summary>
		public override void Destroy()
		{
			object tmpfield = FCommands; SBUtils.__Global.FreeAndNil(ref tmpfield); FCommands = (SBStringList.TElStringList)tmpfield;
			base.Destroy();
		}

		/// <summary>
		/// The command to execute in the binary string for Command SSH tunnel
		/// </summary>
		public byte[] CommandB
		{ 
			
			get { return GetCommandB(); }
			set { SetCommandB(value); }
		}

		/// <summary>
		/// The command to execute for Command SSH tunnel
		/// </summary>
		public string Command
		{ 
			
			get { return GetCommand(); }
			set { SetCommand(value); }
		}

		/// <summary>
		/// The list of commands to execute.
		/// </summary>
		public SBStringList.TElStringList Commands
		{ 
			
			get { return FCommands; }
		}

		/// <summary>
		/// Index of the active command in the Commands list.
		/// </summary>
		public int ActiveCommand
		{ 
			
			get { return FActiveCommand; }
			set { SetActiveCommand(value); }
		}
	}

	/// <summary>
	/// Represents an interactive SSH tunnel.
	/// </summary>
	public class TElInteractiveSSHTunnel : TElCustomSSHTunnel
	{
		private TElTerminalInfo FTerminalInfo;
		
		private SBStringList.TElStringList FEnvironment;
		
		private bool FRequestTerminal;
		// Terminal change event handler
		private TSBTerminalChangeNotificationEvent TerminalChangeHandler;
		protected TElTerminalInfo GetTerminalInfo()
		{
			TElTerminalInfo Result = FTerminalInfo;
			return Result;
		}
		protected void SetTerminalInfo(TElTerminalInfo Info)
		{
			// Unsubscribes from the old terminal only when it differs, so re-assigning the same
			// object keeps a single subscription below.
			if ((FTerminalInfo != Info) && (FTerminalInfo != null))
			{
				FTerminalInfo.RemoveChangeNotification(TerminalChangeHandler);
			}
			FTerminalInfo = Info;
			if (FTerminalInfo != null)
			{
				// Re-assigning the same terminal still calls AddChangeNotification, so that call
				// is relied on to tolerate duplicates.
				FTerminalInfo.AddChangeNotification(TerminalChangeHandler);
			}
		}
		protected void TerminalChange(System.Object Sender)
		{
			// Resize is sent only when the tunnel is attached to a list with an owner and has
			// terminal info.
			if ((FTunnelList != null) && (FTunnelList.SSHClass != null) && (FTerminalInfo != null))
			{
				int i;
				int stop = ConnectionCount - 1;
				i = 0;
				// With no connections stop is -1 and nothing is sent; otherwise every open
				// connection receives the new Cols, Rows, Width and Height on its remote channel.
				if (i <= stop)
				{
					stop++;
					do
					{
						this[i].FParent.SendTerminalResize(this[i].FRemoteChannel, FTerminalInfo.Cols, FTerminalInfo.Rows, FTerminalInfo.Width
							, FTerminalInfo.Height);
						i++;
					}
					while(i != stop);
				}
			}
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElInteractiveSSHTunnel(SBBaseClasses.Component AOwner)
			: base(AOwner)
		{
			FTerminalInfo = null;
			FEnvironment = new SBStringList.TElStringList();
			// The delegate is stored once so the same instance can later be passed to
			// RemoveChangeNotification.
			TerminalChangeHandler = TerminalChange;
			// A terminal is requested by default; set RequestTerminal to false to skip it.
			FRequestTerminal = true;
			fxg = false;
		}

		public TElInteractiveSSHTunnel()
			: this(null)
		{
		}

		/// <summary>
		/// Destroys an instance of the object 
		/// </summary>
		public override void Destroy()
		{
			// Only the environment list is freed here. Terminal info is referenced, not owned, so
			// it is not freed.
			object tmpfield = FEnvironment; SBUtils.__Global.FreeAndNil(ref tmpfield); FEnvironment = (SBStringList.TElStringList)tmpfield;
			base.Destroy();
		}

		/// <summary>
		/// The terminal kind and dimensions information used for the current session.
		/// </summary>
		public TElTerminalInfo TerminalInfo
		{ 
			
			get { return GetTerminalInfo(); }
			set { SetTerminalInfo(value); }
		}

		/// <summary>
		/// Terminal environment settings.
		/// </summary>
		public SBStringList.TElStringList Environment
		{ 
			
			get { return FEnvironment; }
		}

		/// <summary>
		/// If set to false, no terminal request is sent.
		/// </summary>
		public bool RequestTerminal
		{  
			get { return FRequestTerminal; }
			set { FRequestTerminal = value; }
		}
	}

	/// <summary>
	/// TElShellSSHTunnel handles SSH-2 shell connections
	/// </summary>
	public class TElShellSSHTunnel : TElInteractiveSSHTunnel
	{

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElShellSSHTunnel(SBBaseClasses.Component AOwner)
			: base(AOwner)
		{
		}

		public TElShellSSHTunnel()
			: base()
		{
		}
	}

	/// <summary>
	/// Signals an SSH-specific error.
	/// </summary>
	public class EElSSHError : SBBaseClasses.ESecureBlackboxError
	{

		public EElSSHError(string AMessage)
			: base(AMessage)
		{
		}

		public EElSSHError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSSHError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSSHError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSHError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSHError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Stores SSH parameters, such as SSH1 ciphers and others.
	/// </summary>
	public struct TSSH1Params
	{
		public int Cipher;
		
		public int Auth;
		
		public byte[] SessionID;
		
		public byte[] SessionKey;
		public TSSH1Params()
		{
			Cipher = 0;
			Auth = 0;
			// SessionID is fixed at 16 bytes and SessionKey at 32 bytes at construction.
			SessionID = new byte[16];
			SessionKey = new byte[32];
		}
	}

	/// <summary>
	/// Provides the configuration parameters for the custom tunnel initialization.
	/// </summary>
	public class TElCustomSSHTunnelParams
	{

		public TElCustomSSHTunnelParams()
		{
		}
	}

	/// <summary>
	/// TElRemotePortForwardSSHTunnel handles reverse port forwarding SSH-2 connections
	/// </summary>
	public class TElRemotePortForwardSSHTunnel : TElCustomSSHTunnel
	{
		private string FHost;
		
		private int FRemotePort;
		
		private byte[] FToHost;
		
		private int FToPort;
		
		private int FBoundPort;
		
		private bool FUseDefaultBindAddress;
		
		private TNotifyEvent FOnSetupSucceeded;
		
		private TNotifyEvent FOnSetupFailed;
		/// <summary>
		/// Both notifiers do nothing when no handler is attached; otherwise they pass this tunnel
		/// as sender.
		/// </summary>
		public void DoSetupSucceeded()
		{
			if (FOnSetupSucceeded != null)
			{
				FOnSetupSucceeded(this);
			}
		}

		public void DoSetupFailed()
		{
			if (FOnSetupFailed != null)
			{
				FOnSetupFailed(this);
			}
		}
		public string GetToHost()
		{
			string Result = SBUtils.__Global.StringOfBytes(FToHost);
			return Result;
		}
		public void SetToHost(string AValue)
		{
			FToHost = SBUtils.__Global.BytesOfString(AValue);
		}

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElRemotePortForwardSSHTunnel(SBBaseClasses.Component AOwner)
			: base(AOwner)
		{
			// ToHost starts empty; the binding address defaults to the server default until
			// UseDefaultBindAddress is cleared.
			SBUtils.__Global.SetLength(ref FToHost, 0);
			FBoundPort = 0;
			FUseDefaultBindAddress = true;
		}

		public TElRemotePortForwardSSHTunnel()
			: this(null)
		{
		}

		/// <summary>
		/// Destroys an instance of the object 
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Closes a port-forwarding remote connection
		/// </summary>
		public void Close()
		{
			// Error 701 is raised when the tunnel has no list or the list has no owner; nothing is
			// cancelled.
			if (FTunnelList == null || FTunnelList.FSSHClass == null)
			{
				DoError(701, null);
				return;
			}
			// Error 702 is raised when the owner exists but is not active.
			if (FTunnelList != null && FTunnelList.FSSHClass != null && !FTunnelList.FSSHClass.FActive)
			{
				DoError(702, null);
				return;
			}
			// Cancellation runs under the owner's write lock. The finally block releases it even
			// if CancelTunnel throws.
			FTunnelList.FSSHClass.FSharedResource.WaitToWrite();
			try
			{
				FTunnelList.FSSHClass.CancelTunnel(this);
			}
			finally
			{
				FTunnelList.FSSHClass.FSharedResource.Done();
			}
		}

		/// <summary>
		/// Host to connect to, in a binary string
		/// </summary>
		public byte[] ToHostB
		{ 
			
			get { return FToHost; }
			set { FToHost = value; }
		}

		/// <summary>
		/// Address to bind on the server side
		/// </summary>
		public string Host
		{ 
			
			get { return FHost; }
			set { FHost = value; }
		}

		/// <summary>
		/// Port to bind on the server side
		/// </summary>
		public int Port
		{ 
			
			get { return FRemotePort; }
			set { FRemotePort = value; }
		}

		/// <summary>
		/// Host to connect to
		/// </summary>
		public string ToHost
		{ 
			
			get { return GetToHost(); }
			set { SetToHost(value); }
		}

		/// <summary>
		/// Port to connect to on the target host
		/// </summary>
		public int ToPort
		{ 
			
			get { return FToPort; }
			set { FToPort = value; }
		}

		/// <summary>
		/// Returns the port number on which the SSH-2 server has bound itself (for port-relay sessions)
		/// </summary>
		public int BoundPort
		{ 
			
			get { return FBoundPort; }
			set { FBoundPort = value; }
		}

		/// <summary>
		/// Indicates whether the default address (empty string as address) is used for the bind operation.
		/// </summary>
		public bool UseDefaultBindAddress
		{ 
			
			get { return FUseDefaultBindAddress; }
			set { FUseDefaultBindAddress = value; }
		}
		
		/// <summary>
		/// Fires when request for remote forwarding was succeeded 
		/// </summary>
		public event TNotifyEvent OnSetupSucceeded
		{
			// Handlers are combined, so several subscribers can be attached and each is called in
			// turn.
			add { FOnSetupSucceeded = (TNotifyEvent)Delegate.Combine(FOnSetupSucceeded, value); }
			remove { FOnSetupSucceeded = (TNotifyEvent)Delegate.Remove(FOnSetupSucceeded, value); }
		}

		/// <summary>
		/// Fires when request for remote forwarding was failed 
		/// </summary>
		public event TNotifyEvent OnSetupFailed
		{
			add { FOnSetupFailed = (TNotifyEvent)Delegate.Combine(FOnSetupFailed, value); }
			remove { FOnSetupFailed = (TNotifyEvent)Delegate.Remove(FOnSetupFailed, value); }
		}
	}

	/// <summary>
	/// Represents an authentication agent forwarding tunnel.
	/// </summary>
	public class TElAuthenticationAgentSSHTunnel : TElCustomSSHTunnel
	{

		/// <summary>
		/// Creates an instance of the object
		/// </summary>
		public TElAuthenticationAgentSSHTunnel(SBBaseClasses.Component AOwner)
			: base(AOwner)
		{
		}

		public TElAuthenticationAgentSSHTunnel()
			: base()
		{
		}
	}
}
