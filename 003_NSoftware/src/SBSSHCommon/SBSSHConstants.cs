using System;

namespace SBSSHCommon
{
	/// <summary>
	/// Tracks which part of an incoming SSH packet the reader waits for next: header, body, then
	/// MAC.
	/// </summary>
	public enum TSSHReceiveState
	{
		rsRecordHeaderWanted = 0,
		rsRecordWanted = 1,
		rsMACWanted = 2
	}

	/// <summary>
	/// Whether SSH-1 traffic is still plaintext or already encrypted.
	/// </summary>
	public enum TSSH1State
	{
		stNotEncrypted = 0,
		stEncrypted = 1
	}

	/// <summary>
	/// Describes secure shell tunnel type.
	/// </summary>
	public enum TSSHTunnelType
	{
		/// <summary>
		/// Local port to remote TCP address tunnel.
		/// </summary>
		ttLocalPortToRemoteAddress = 0,

		/// <summary>
		/// Remote port to local TCP address tunnel.
		/// </summary>
		ttRemotePortToLocalAddress = 1,

		/// <summary>
		/// X11 tunnel.
		/// </summary>
		ttX11 = 2,

		/// <summary>
		/// Authentication tunnel.
		/// </summary>
		ttAuthenticationAgent = 3,

		/// <summary>
		/// Invocation of the remote subsystem.
		/// </summary>
		ttSubsystem = 4,

		/// <summary>
		/// Invocation of the remote command.
		/// </summary>
		ttCommand = 5,

		/// <summary>
		/// Shell (terminal) session.
		/// </summary>
		ttShell = 6
	}

	/// <summary>
	/// Predefined algorithm priority lists to use by SSH implementations.
	/// </summary>
	public enum TSSHStandardAlgorithmPriorityTemplate
	{
		/// <summary>
		/// Values are positional; reordering members changes the template chosen by any stored
		/// integer.
		/// </summary>
		sapDefault = 0,
		sapDefinite = 1,
		sapUniform = 2
	}

	/// <summary>
	/// Tells how a channel ended: a returned exit status, a signal, or an error.
	/// </summary>
	public enum TSSHCloseType
	{
		ctReturn = 0,
		ctSignal = 1,
		ctError = 2
	}

	/// <summary>
	/// Negotiated SSH-2 algorithms, held separately for each direction (CS and SC); the MAC keys
	/// and session ID are byte arrays, so copying the struct shares them.
	/// </summary>
	public struct TSSH2Params 
	{
		public   int KexAlgorithm;
		public   int ServerHostKeyAlgorithm;
		public   int EncryptionAlgorithmCS; 
		public   int EncryptionAlgorithmSC; 
		/// <summary>
		/// Block size of the client-to-server cipher, used to align packet padding in that
		/// direction.
		/// </summary>
		public   int EncCSBlockSize;
		public   int EncSCBlockSize;
		public   int MacAlgorithmCS; 
		public   int MacAlgorithmSC; 
		public   byte[] MacKeyCS;
		public   byte[] MacKeySC;
		public   int CompAlgorithmCS;
		public   int CompAlgorithmSC;
		public   int LanguageCS;
		public   int LanguageSC;
		public   int HashAlgorithm;
		public   byte[] SessionID;
	};

	#region Events

	/*
	Events feed protocol needs. Used by client & server.
	
	*/

	public delegate void TSSHSendEvent(object Sender, byte[] Buffer);

	/// <summary>
	/// The handler fills Buffer with at most MaxSize bytes and reports the count in Written; zero
	/// means nothing was read.
	/// </summary>
	public delegate void TSSHReceiveEvent(object Sender, ref byte[] Buffer, int MaxSize, out int Written);

	/// <summary>
	/// Indicates the start of the SSH message loop.
	/// </summary>
	public delegate bool TSSHMessageLoopEvent();

	/*
	General-purpose events: error, debug, end of protocol attempts.
	*/

	public delegate void TSSHErrorEvent(object Sender, int ErrorCode);

	/// <summary>
	/// Passes diagnostic text out of the protocol engine.
	/// </summary>
	public delegate void TSSHDebugEvent(object Sender, string DebugStr);

	/// <summary>
	/// AuthParam holds data specific to the method named by AuthType.
	/// </summary>
	public delegate void TSSHAuthenticationAttemptEvent(object Sender, int AuthType, object AuthParam);

	public delegate void TSSHAuthenticationFailedEvent(object Sender, int AuthenticationType);

	/// <summary>
	/// SupportedAuths is an integer, so it can carry a set of methods rather than a single one.
	/// </summary>
	public delegate void TSSHAuthenticationStartEvent(object Sender, int SupportedAuths);

	public delegate void TSSHAuthenticationSucceededEvent(object Sender, int AuthenticationType);

	/// <summary>
	/// Prompts and Echo line up by index; the handler adds one entry to Responses for each prompt,
	/// in the same order.
	/// </summary>
	public delegate void TSSHAuthenticationKeyboardEvent(object Sender, SBStringList.TElStringList Prompts, bool[] Echo, SBStringList.TElStringList Responses);

	/// <summary>
	/// Setting Cancel to true abandons the password change instead of sending NewPassword.
	/// </summary>
	public delegate void TSSHPasswordChangeRequestEvent(object Sender, string Prompt, ref string NewPassword, ref bool Cancel);

	/// <summary>
	/// Setting Skip to true passes over this key.
	/// </summary>
	public delegate void TSSHPrivateKeyNeededEvent(object Sender, SBSSHKeyStorage.TElSSHKey Key, ref bool Skip);

	/*
	General-purpose events.
	*/
	public delegate void TSSHBannerEvent(object Sender, byte[] Text, byte[] Language);

	/// <summary>
	/// Validate decides whether the server host key is accepted; leaving it false rejects the key.
	/// </summary>
	public delegate void TSSHKeyValidateEvent(object Sender, SBSSHKeyStorage.TElSSHKey ServerKey, ref bool Validate);

	/// <summary>
	/// Both certificate and OCSP storages are passed so the handler can check revocation before
	/// setting Validate.
	/// </summary>
	public delegate void TSSHCertificateValidateEvent(object Sender, SBCustomCertStorage.TElCustomCertStorage CertStorage, SBOCSPStorage.TElOCSPResponseStorage OCSPStorage, ref bool Validate);

	/// <summary>
	/// KexLines holds the lists offered by the peer in its key exchange init message.
	/// </summary>
	public delegate void TSSHKexInitReceivedEvent(object Sender, SBStringList.TElStringList KexLines);


	/*
	SSH 2.0 channel & tunnel events.
	
	*/

	public delegate void TTunnelEvent(object Sender, TElSSHTunnelConnection TunnelConnection);

	/// <summary>
	/// Buffer holds data received on this tunnel connection.
	/// </summary>
	public delegate void TTunnelDataEvent(object Sender, TElSSHTunnelConnection TunnelConnection, byte[] Buffer);

	/// <summary>
	/// Data carries context for the error and has no fixed type.
	/// </summary>
	public delegate void TTunnelErrorEvent(object Sender, int Error, object Data);

	/// <summary>
	/// Allow decides whether the tunnel request is granted.
	/// </summary>
	public delegate void TSSHTunnelRequestEvent(object Sender, TElCustomSSHTunnel Tunnel, ref bool Allow);

    /// <summary>
    /// CloseType tells whether the channel closed with an exit status, a signal or an error.
    /// </summary>
    public delegate void TSSHChannelCloseEvent(object Sender, TSSHCloseType CloseType);

    public delegate void TSSHDataEvent(object Sender, byte[] Buffer);

    /// <summary>
    /// Leaving CloseChannel true closes the channel once the peer sends EOF.
    /// </summary>
    public delegate void TSSHEOFEvent(object Sender, ref bool CloseChannel);

    /// <summary>
    /// CommandIdx gives the position of Command among the commands queued for execution.
    /// </summary>
    public delegate void TSSHCommandExecutionEvent(object Sender, string Command, int CommandIdx);

    /// <summary>
    /// ExitMessage and ExitSignal apply only when the command ended by a signal; otherwise
    /// ExitStatus carries the result.
    /// </summary>
    public delegate void TSSHCommandCompletedEvent(object Sender, string Command, int ExitStatus, string ExitMessage, string ExitSignal);

    /// <summary>
    /// Cols and Rows are in characters; Width and Height are in pixels.
    /// </summary>
    public delegate void TSSHWindowChangedEvent
	(
		object Sender,
		int Cols,
		int Rows,
		int Width,
		int Height
	);


	/*
	SSH 1.0 tunnel events.
	*/

	public delegate void TSSHOpenConnectionEvent(object Sender);

	/// <summary>
	/// Raised when an SSH-1 tunnel connection closes.
	/// </summary>
	public delegate void TSSHCloseConnectionEvent(object Sender);


	#endregion
}
