/*
 * Runs the server side of a secure FTP session without owning any sockets. The host supplies raw
 * bytes through callbacks and drives each cycle with DataAvailable. Command-channel traffic can
 * pass through one TLS object and data-channel traffic through another. Each TLS object reports
 * back through the Handle* callbacks, which move bytes through the spool buffers and update
 * channel state. TLS settings are kept on a template server object, FTplServer, and Open copies
 * them into the command-channel TLS object when implicit TLS is used. Open, the repeated
 * DataAvailable calls and Close form the session lifecycle, and Destroy frees what the constructor
 * allocated.
 */
#pragma warning disable 1573, 1591
using System;

using SBBaseClasses;

using SBSSLServer;

using SBUtils;
using SBConstants;

using SBBinUtils;
using SBRandom;
using SBFTPCommon;
using SBSteganography;
using SBHTTPHandler;
using SBHTTPStringUtils;
using SBClientServer;
using SBX509Ext;
using SBX509Utils;
using SBPKCS7Utils;
using SBDateTime;
using SBSessionPool;
using SBJWCrypt;
using SBDumper;
using SBSSLCommon;
using SBAsn1;
using SBCustomCertStorage;
using SBASN1Tree;
using SBX509;

namespace SBFTPSServer
{
	public partial class TElFTPSServer : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Supplies incoming ciphertext to whichever TLS object asks for it, and tells the two
		/// apart by comparing Sender with the two channel fields. Command bytes are pulled straight
		/// from the host's command-receive handler. Data bytes come from FDataInSSLSpool, which
		/// must have been filled beforehand.
		/// </summary>
		protected internal void HandleSSLServerReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			TElFTPSServer FTPC = this;
			int m  = 0;
			if (Sender == FCmdSSLServer)
			{
				// The host handler gets the full MaxSize as its limit and reports the real byte
				// count through Written.
				m = MaxSize;
				FOnCmdReceive(this, ref Buffer, m, out Written);
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) && m > 0)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerReceive", "Received raw (SSL) CMD data: " + SBStrUtils.__Global.IntToStr(m) + " bytes");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerReceive", Buffer, 0, m);
				}
			}
			else if (Sender == FDataSSLServer)
			{
				// Takes the smaller of what is spooled and what fits. For example, with 10 spooled
				// bytes and MaxSize 4, m is 4 and 6 bytes stay spooled.
				if (MaxSize > FDataInSSLSpoolLen)
					m = FDataInSSLSpoolLen;
				else
					m = MaxSize;

				SBUtils.__Global.SBMove(FDataInSSLSpool, 0, Buffer, 0, m);
				
				
				// Shifts the unread tail to the front so the spool always starts at offset 0. In
				// the example above, bytes 4..9 move to 0..5.
				if (m < FDataInSSLSpoolLen)
					SBUtils.__Global.SBMove(FDataInSSLSpool, m, FDataInSSLSpool, 0, FDataInSSLSpoolLen - m);
				FDataInSSLSpoolLen -= m;
				// Written has to be assigned on every path because it is an out parameter, which
				// is why the branch for an unknown sender sets it to 0.
				Written = m;
			}
			else
				Written = 0;
		}
		
		/// <summary>
		/// Collects the ciphertext produced by a TLS object so it can be sent later.
		/// Command-channel output is appended to FReplySpool and data-channel output to
		/// FDataOutSSLSpool. A null Buffer counts as zero bytes.
		/// </summary>
		protected internal void HandleSSLServerSend(object Sender, byte[] Buffer)
		{
			TElFTPSServer FTPC = this;
			var bufLen = Buffer == null? 0 : Buffer.Length;
			int f = 0;
			if (Sender == FCmdSSLServer)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", Buffer, 0, Buffer == null? 0 : Buffer.Length);
				}
				// The command spool grows to exactly the new total. For example, 5 queued bytes
				// plus a 3-byte buffer gives f = 8, and the buffer is copied in at offset 5.
				f = (FReplySpool == null? 0 : FReplySpool.Length) + bufLen;
				SBUtils.__Global.SetLength(ref FReplySpool, f);
				SBUtils.__Global.SBMove(Buffer, 0, FReplySpool, f - bufLen, bufLen);
			}
			else if (Sender == FDataSSLServer)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", "Buffer:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerSend", Buffer, 0, Buffer == null? 0 : Buffer.Length);
				}
				// The data spool keeps a separate used-length, FDataOutSSLSpoolLen, so its array
				// can be larger than the data it holds.
				f = FDataOutSSLSpoolLen + bufLen;
				if ((FDataOutSSLSpool == null? 0 : FDataOutSSLSpool.Length) < f)
					SBUtils.__Global.SetLength(ref FDataOutSSLSpool, (int)SBUtils.__Global.Max((long)f, (long)((FDataOutSSLSpool == null? 0 : FDataOutSSLSpool.Length) + 16384)));
				SBUtils.__Global.SBMove(Buffer, 0, FDataOutSSLSpool, f - bufLen, bufLen);
				FDataOutSSLSpoolLen = f;
			}
		}
		
		/// <summary>
		/// Handles a completed TLS handshake. On the command channel it flushes replies queued in
		/// FReplySSLSpool, and on the data channel it marks the channel as connected.
		/// </summary>
		protected internal void HandleSSLServerOpenConnection(object Sender)
		{
			TElFTPSServer FTPC = this;
			bool b = false;
			// A command-channel handshake with an empty FReplySSLSpool matches neither branch
			// below, so nothing happens.
			if (Sender == FCmdSSLServer)
				b = (FReplySSLSpool == null? 0 : FReplySSLSpool.Length) > 0;
			
			if (b)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerOpenConnection", "SSL connection for CMD established, spooled data " + SBStrUtils.__Global.IntToStr(FReplySSLSpool == null? 0 : FReplySSLSpool.Length));
				// The spool is emptied only after SendData returns, so the queued replies are sent
				// once.
				FCmdSSLServer.SendData(FReplySSLSpool);
				SBUtils.__Global.SetLength(ref FReplySSLSpool, 0);
			}
			else if (Sender == FDataSSLServer)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerOpenConnection", "SSL connection for CMD established");
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisConnected;
			}
		}
		
		/// <summary>
		/// Records that a TLS layer has closed. For the command channel, a close that happens while
		/// FClearingControlChannel is set does not mark the control channel as closed.
		/// </summary>
		protected internal void HandleSSLServerCloseConnection(object Sender, SBUtils.TSBCloseReason CloseReason)
		{
			TElFTPSServer FTPC = this;
			if (Sender == FCmdSSLServer)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerCloseConnection", "SSL connection for CMD closed");
				if (!FClearingControlChannel)
					FControlChannelClosed = true;
			}
			else if (Sender == FDataSSLServer)
			{
				if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "HandleSSLServerCloseConnection", "SSL connection for Data closed");
				// The data channel moves to a shutting-down state here rather than straight to
				// disconnected.
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisShuttingDownSSL;
			}
		}

		/// <summary>
		/// Passes command-channel certificate checks to the host with false as the data-channel
		/// flag. If no handler is assigned it throws, so the handshake cannot accept a peer
		/// certificate unchecked.
		/// </summary>
		protected internal void HandleSSLServerCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(Sender, X509Certificate, false, ref Validity, ref Reason);
			else
				throw new SBSSLCommon.EElSecureServerError(73740, "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.");
		}

		/// <summary>
		/// Same as the command-channel version, except it passes true so the host can tell that the
		/// certificate came from the data channel.
		/// </summary>
		protected internal void HandleDataSSLServerCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate,
			ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(Sender, X509Certificate, true, ref Validity, ref Reason);
			else
				throw new SBSSLCommon.EElSecureServerError(73740, "Certificate validation handler is not assigned. Please handle the OnCertificateValidate event and implement proper certificate validation code there.");
		}

		/// <summary>
		/// Forwards a signing request to the host with this server as sender. If no handler is
		/// assigned, SignedHash is left as it was.
		/// </summary>
		protected internal void HandleSSLServerRemoteSign(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, 
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
				FOnRemoteSign(this, KeyMaterial, Crypto, Hash, ref SignedHash);
		}
		
		/// <summary>
		/// Forwards a decryption request to the host. If no handler is assigned, DecryptedData is
		/// left unchanged.
		/// </summary>
		protected internal void HandleSSLServerRemoteDecrypt(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, 
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData)
		{
			if (FOnRemoteDecrypt != null)
				FOnRemoteDecrypt(this, KeyMaterial, Crypto, Data, ref DecryptedData);
		}
		
		/// <summary>
		/// Turns a status code from the file-system layer into an FTP reply code. Zero becomes 250,
		/// the three listed codes become 550, 103504 becomes 553 and 103511 becomes 504. Any other
		/// value becomes 450.
		/// </summary>
		protected internal int VFSCodeToFTPCode(int Code)
		{
			int result;
			switch (Code)
			{
				case 0:
					result = 250;
					break;
				case 103426:
				case 103427:
				case 103429:
					result = 550;
					break;
				case 103504:
					result = 553;
					break;
				case 103511:
					result = 504;
					break;
				default:
					result = 450;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// These accessors read and write the template FTplServer, not a live channel. Open copies
		/// the template into the command-channel TLS object through AssignFromTemplate, so these
		/// settings should be in place before Open.
		/// </summary>
		public bool GetCipherSuite(short Index)
		{
			bool result = FTplServer[Index];
			return result;
		}
		
		public void SetCipherSuite(short Index, bool Value)
		{
			FTplServer[Index] = Value;
		}
		
		public int GetCipherSuitePriority(short Index)
		{
			int result = FTplServer.get_CipherSuitePriorities(Index);
			return result;
		}
		
		public void SetCipherSuitePriority(short Index, int Value)
		{
			FTplServer.set_CipherSuitePriorities(Index, Value);
		}
		
		public bool GetCompressionAlgorithms(short Index)
		{
			bool result = FTplServer.get_CompressionAlgorithms(Index);
			return result;
		}
		
		public void SetCompressionAlgorithms(short Index, bool Value)
		{
			FTplServer.set_CompressionAlgorithms(Index, Value);
		}
		
		public short GetVersions()
		{
			short result = FTplServer.Versions;
			return result;
		}
		
		public void SetVersions(short Value)
		{
			FTplServer.Versions = Value;
		}
		
		public bool GetClientAuthentication()
		{
			bool result = FTplServer.ClientAuthentication;
			return result;
		}
		
		public void SetClientAuthentication(bool Value)
		{
			FTplServer.ClientAuthentication = Value;
		}
		
		public TSBAuthenticationLevel GetAuthenticationLevel()
		{
			TSBAuthenticationLevel result = FTplServer.AuthenticationLevel;
			return result;
		}
		
		public void SetAuthenticationLevel(TSBAuthenticationLevel Value)
		{
			FTplServer.AuthenticationLevel = Value;
		}
		
		public bool GetForceCertificateChain()
		{
			bool result = FTplServer.ForceCertificateChain;
			return result;
		}
		
		public void SetForceCertificateChain(bool Value)
		{
			FTplServer.ForceCertificateChain = Value;
		}
		
		public SBCustomCertStorage.TElCustomCertStorage GetCertStorage()
		{
			SBCustomCertStorage.TElCustomCertStorage result = FTplServer.CertStorage;
			return result;
		}
		
		public void SetCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FTplServer.CertStorage = Value;
		}
		
		public SBCustomCertStorage.TElCustomCertStorage GetClientCertStorage()
		{
			SBCustomCertStorage.TElCustomCertStorage result = FTplServer.ClientCertStorage;
			return result;
		}
		
		public void SetClientCertStorage(SBCustomCertStorage.TElCustomCertStorage Value)
		{
			FTplServer.ClientCertStorage = Value;
		}
		
		public SBSessionPool.TElSessionPool GetSessionPool()
		{
			SBSessionPool.TElSessionPool result = FTplServer.SessionPool;
			return result;
		}
		
		public void SetSessionPool(SBSessionPool.TElSessionPool Value)
		{
			FTplServer.SessionPool = Value;
		}
		
		/// <summary>
		/// Only a getter is provided; callers change the returned object itself. Open reads its
		/// CertificateIndex to decide whether to wire up the remote signing callbacks.
		/// </summary>
		public SBPublicKeyCrypto.TElRemoteSigningParams GetRemoteSigningParams()
		{
			SBPublicKeyCrypto.TElRemoteSigningParams result = FTplServer.RemoteSigningParams;
			return result;
		}
		
		/// <summary>
		/// Reports on the live command-channel TLS object and falls back to 0 when none exists.
		/// </summary>
		public short GetControlChannelSSLCompressionAlgorithm()
		{
			short result = 0;
			if (FCmdSSLServer != null)
				result = FCmdSSLServer.CompressionAlgorithm;
			else
				result = 0;
			return result;
		}
		
		public short GetControlChannelSSLCipherSuite()
		{
			short result = 0;
			if (FCmdSSLServer != null)
				result = FCmdSSLServer.CipherSuite;
			else
				result = 0;
			return result;
		}
		
		/// <summary>
		/// Without a command-channel TLS object this returns 1, not 0.
		/// </summary>
		public short GetControlChannelSSLVersion()
		{
			short result = 0;
			if (FCmdSSLServer != null)
				result = FCmdSSLServer.CurrentVersion;
			else
				result = 1;
			return result;
		}
		
		/// <summary>
		/// Returns null when the command channel is not using TLS.
		/// </summary>
		public SBSSLCommon.TElSSLConnectionInfo GetControlChannelSSLConnectionInfo()
		{
			SBSSLCommon.TElSSLConnectionInfo result = null;
			if (FCmdSSLServer != null)
				result = FCmdSSLServer.ConnectionInfo;
			else
				result = null;
			return result;
		}
		
		/// <summary>
		/// Reports on the live data-channel TLS object, with the same fallbacks as the
		/// command-channel getters.
		/// </summary>
		public short GetDataChannelSSLCompressionAlgorithm()
		{
			short result = 0;
			if (FDataSSLServer != null)
				result = FDataSSLServer.CompressionAlgorithm;
			else
				result = 0;
			return result;
		}
		
		public short GetDataChannelSSLCipherSuite()
		{
			short result = 0;
			if (FDataSSLServer != null)
				result = FDataSSLServer.CipherSuite;
			else
				result = 0;
			return result;
		}
		
		/// <summary>
		/// Like the control-channel version, this falls back to 1 when there is no data-channel TLS
		/// object.
		/// </summary>
		public short GetDataChannelSSLVersion()
		{
			short result = 0;
			if (FDataSSLServer != null)
				result = FDataSSLServer.CurrentVersion;
			else
				result = 1;
			return result;
		}
		
		public SBSSLCommon.TElSSLConnectionInfo GetDataChannelSSLConnectionInfo()
		{
			SBSSLCommon.TElSSLConnectionInfo result = null;
			if (FDataSSLServer != null)
				result = FDataSSLServer.ConnectionInfo;
			else
				result = null;
			return result;
		}
		
		/// <summary>
		/// Allocates all spool buffers up front and sets every field to its default. The in/out,
		/// TLS and transfer spools are 1024 bytes larger than FTmpBuffer, FDataBlock and the
		/// 262144-byte FTransferBlockSize. Every event handler starts unassigned, so Open fails
		/// until the host assigns the required ones.
		/// </summary>
		public TElFTPSServer(SBBaseClasses.TSBComponentBase AOwner)
		{
			FDisposed = false;
			FActive = false;
			FPassiveMode = false;
			FExtPassiveOnly = false;
			SBUtils.__Global.SetLength(ref FCommandSpool, 0);
			SBUtils.__Global.SetLength(ref FReplySpool, 0);
			SBUtils.__Global.SetLength(ref FDataInSpool, 263168);
			FDataInSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FDataOutSpool, 263168);
			FDataOutSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FDataInSSLSpool, 263168);
			FDataInSSLSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FDataOutSSLSpool, 263168);
			FDataOutSSLSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FTransferSpool, 263168);
			FTransferSpoolLen = 0;
			SBUtils.__Global.SetLength(ref FTmpBuffer, 262144);
			SBUtils.__Global.SetLength(ref FDataBlock, 262144);
			FUsername = "";
			FSystemType = "WINDOWS";
			FLastCommand = "";
			FLastTransferCommand = "";
			FRenameFrom = "";
			FASCIIMode = true;
			FDownloadInProgress = false;
			FUploadInProgress = false;
			FTransferBlockSize = 262144;
			FTransferListItems = 64;
			FWasRNFR = false;
			FImplicitSSL = false;
			FSecurityOptions = 63;
			FControlChannelEncrypted = false;
			FClearingControlChannel = false;
			FDataChannelEncrypted = false;
			FEncryptDataChannel = false;
			FControlChannelClosed = false;
			FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
			FCmdSSLServer = null;
			FDataSSLServer = null;
			FMLSDFileAttributes = 31;
			FTemporaryFileInfo = new TElFTPSServerFileInfo();
			// The temporary file-info object starts with the same attribute mask that
			// FMLSDFileAttributes holds.
			FTemporaryFileInfo.IncludedAttributes = FMLSDFileAttributes;
			FUseUTF8 = true;
			FOnOpen = null;
			FOnCmdReceive = null;
			FOnCmdSend = null;
			FOnDataReceive = null;
			FOnDataSend = null;
			FOnTransferDataNeeded = null;
			FOnTransferDataAvailable = null;
			FOnTransferProgress = null;
			FOnAbortTransfer = null;
			FOnClose = null;
			FOnCommandReceived = null;
			FOnCommandUnhandled = null;
			FOnCommandProcessed = null;
			FOnUsernameReceived = null;
			FOnBeforeSendReply = null;
			FOnWorkingDirectoryRequest = null;
			FOnMakeDirectoryRequest = null;
			FOnRemoveDirectoryRequest = null;
			FOnRestartTransferRequest = null;
			FOnChangeDirectoryRequest = null;
			FOnDataPortChange = null;
			FOnPassiveModeRequest = null;
			FOnDataConnectionNeeded = null;
			FOnDataConnectionClose = null;
			FOnFileListRequest = null;
			FOnFileListItemRequest = null;
			FOnFileListCompleted = null;
			FOnFileRetrieveRequest = null;
			FOnFileStoreRequest = null;
			FOnFileAppendRequest = null;
			FOnFileInfoNeeded = null;
			FOnFileRemoveRequest = null;
			FOnFileRenameRequest = null;
			FOnTransferCompleted = null;
			FOnStatusRequest = null;
			FOnEstablishSecureConnection = null;
			FMessageTable = null;
			FAllocateSize = 0;
			// The template TLS server is created last; the TLS getters and setters above depend on
			// it being non-null.
			FTplServer = new SBSSLServer.TElSSLServer();
		}
		
		public TElFTPSServer() : this(null)
		{
		}
		
		/// <summary>
		/// Close is called only while active, because Close throws when the server is not open.
		/// FreeAndNil takes an object reference, so each field goes through tmpObject and is
		/// assigned back as null.
		/// </summary>
		public override void Destroy()
		{
			TElFTPSServer FTPC = this;
			if (FActive)
				Close();
			object tmpObject = FTemporaryFileInfo;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FTemporaryFileInfo = (TElFTPSServerFileInfo)tmpObject;
			tmpObject = FTplServer;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FTplServer = (SBSSLServer.TElSSLServer)tmpObject;
			base.Destroy();
		}
		
		/// <summary>
		/// Starts a session. It checks that the required handlers and the message table are set,
		/// resets all per-session state, creates the command-channel TLS object when implicit TLS
		/// is on, and finally sends the 220 greeting.
		/// </summary>
		public void Open()
		{
			TElFTPSServer FTPC = this;
			SBUtils.__Global.CheckLicenseKey();
			// Throws when a key is set but does not include package 10.
			if (SBUtils.__Global.SwSLicenseKeySet() && ! SBUtils.__Global.SwSPackageIncluded(10))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "Opening connection");

			// All three handler pairs and the message table are checked before the already-open
			// check, so a missing handler is reported even on a second call.
			if (FOnCmdReceive == null || FOnCmdSend == null)
				throw new EElFTPSServerError("Receive or send handler not set");

			if (FOnDataReceive == null || FOnDataSend == null)
				throw new EElFTPSServerError("Receive or send handler not set");

			if (FOnTransferDataNeeded == null || FOnTransferDataAvailable == null)
				throw new EElFTPSServerError("Receive or send handler not set");

			if (FMessageTable == null)
				throw new EElFTPSServerError("No message table assigned");

			if (FActive)
				throw new EElFTPSServerError("Server is already open");

			// Seeds the random generator before any TLS object is created.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			// Initialize all states to the defaults
			FControlChannelEncrypted = false;
			FClearingControlChannel = false;
			FDataChannelEncrypted = false;
			FEncryptDataChannel = false;
			FControlChannelClosed = false;
			FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisNotConnected;
			FPassiveMode = false;
			FExtPassiveOnly = false;
			SBUtils.__Global.SetLength(ref FCommandSpool, 0);
			SBUtils.__Global.SetLength(ref FReplySpool, 0);
			SBUtils.__Global.SetLength(ref FReplySSLSpool, 0);
			FDataInSpoolLen = 0;
			FDataOutSpoolLen = 0;
			FReplySent = false;
			FWasRNFR = false;
			FActive = true;

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "ImplicitSSL: " + SBUtils.__Global.SBBoolToStr(FImplicitSSL));
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "Encryption in SecurityOptions: " + SBUtils.__Global.SBBoolToStr((FSecurityOptions&2) != 0));
			// A TLS object is created at open time only when implicit TLS is on and the bit with
			// value 2 of FSecurityOptions is set.
			if (FImplicitSSL && (FSecurityOptions&2) != 0)
			{
				FCmdSSLServer = new SBSSLServer.TElSSLServer((SBBaseClasses.Component)null);
				// Copies the template settings first, so that the handlers and the host callback
				// below work on a configured object.
				FCmdSSLServer.AssignFromTemplate(FTplServer);

				FCmdSSLServer.OnReceive += new SBUtils.TSBReceiveEvent(HandleSSLServerReceive);
				FCmdSSLServer.OnSend += new SBUtils.TSBSendEvent(HandleSSLServerSend);
				FCmdSSLServer.OnData += new SBUtils.TSBDataEvent(HandleSSLServerData);
				FCmdSSLServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(HandleSSLServerOpenConnection);
				FCmdSSLServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(HandleSSLServerCloseConnection);
				FCmdSSLServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HandleSSLServerCertificateValidate);
				// Both the sign and decrypt callbacks are wired only when a certificate index is
				// set and FOnRemoteSign is assigned. FOnRemoteDecrypt alone does not enable them.
				if (RemoteSigningParams.CertificateIndex >= 0 && FOnRemoteSign != null)
				{
					FCmdSSLServer.OnRemoteSign += new TSBSSLRemoteSignEvent(HandleSSLServerRemoteSign);
					FCmdSSLServer.OnRemoteDecrypt += new TSBSSLRemoteDecryptEvent(HandleSSLServerRemoteDecrypt);
				}
				// Gives the host a chance to adjust the command-channel TLS object before its Open
				// call.
				if (FOnEstablishSecureConnection != null)
					FOnEstablishSecureConnection(this, FCmdSSLServer);
				FCmdSSLServer.Open();
				FControlChannelEncrypted = true;
			}

			// in evaluation version output this message as welcome
			if ((1 - (double)SBUtils.__Global.GetTimeLen()) != 0)
				FMessageTable.Greeting = "Welcome to SecureBlackbox FTP server (this is a TIME-LIMITED version that will expire in " + SBUtils.__Global.GetRemainingDays() + " days)";

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Open", "Calling SendReply");
			// The greeting is sent after the TLS object is opened, so with implicit TLS it passes
			// through HandleSSLServerSend into FReplySpool.
			SendReply(220, FMessageTable.Greeting, "", false);
		}
		
		/// <summary>
		/// Ends the session and throws if it is not open. Any running transfer is aborted and its
		/// data connection closed first, then both TLS objects are freed and OnClose fires last.
		/// </summary>
		public void Close()
		{
			TElFTPSServer FTPC = this;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, FTPC.InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "Close", "Closing connection");
			if (!FActive)
				throw new EElFTPSServerError("Server is not opened");

			if (TransferInProgress)
			{
				AbortTransfer();
				DataConnectionClosed(true);
			}

			// FActive and FAuthenticated are cleared before the TLS objects are freed and before
			// OnClose, so code running inside OnClose already sees a closed, unauthenticated
			// server.
			FActive = false;
			FAuthenticated = false;
			object tmpObject;
			if (FCmdSSLServer != null)
			{
				tmpObject = FCmdSSLServer;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				FCmdSSLServer = (SBSSLServer.TElSSLServer)tmpObject;
			}
			if (FDataSSLServer != null)
			{
				tmpObject = FDataSSLServer;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				FDataSSLServer = (SBSSLServer.TElSSLServer)tmpObject;
			}
			if (FOnClose != null)
				FOnClose(this);
		}
		
		/// <summary>
		/// A data channel that never connected keeps its not-connected status. FTransferFinished is
		/// set in every case.
		/// </summary>
		public void CloseDataConnection()
		{
			if (FDataChannelStatus != TSBFTPSInternalConnectionStatus.fcisNotConnected)
				FDataChannelStatus = TSBFTPSInternalConnectionStatus.fcisDisconnected;
			FTransferFinished = true;
		}
		
		/// <summary>
		/// Flushes any remaining transfer data with the final flag set, then fixes the transfer
		/// size at the progress reached, so the size counts as known from here on.
		/// </summary>
		public void TransferDataFinished()
		{
			TElFTPSServer FTPC = this;
			FTPC.ProcessTransferData(true);
			FTransferSize = FTransferProgress;
			FTransferSizeKnown = true;
			FTransferDataFinished = true;
		}
		
		/// <summary>
		/// One processing step, driven by the host whenever input may be waiting. The order is:
		/// read command bytes, process complete commands, send the queued replies, then advance an
		/// upload or download only if one is running. Throws if the server is not open.
		/// </summary>
		public void DataAvailable()
		{
			TElFTPSServer FTPC = this;
			if (!FActive)
				throw new EElFTPSServerError("Server is not opened");
			FTPC.ReadCommandData();
			FTPC.ProcessCommandData();
			FTPC.SendReplyData();
			if (FUploadInProgress || FDownloadInProgress) {
				FTPC.PerformTransfer();
			}
		}
		
		public void SendCustomReply(int Code, string Reply)
		{
			TElFTPSServer FTPC = this;
			// Clears FReplySent before the call, so the custom reply goes out with FLastCommand as
			// the command it answers.
			if (FReplySent)
				FReplySent = false;
			FTPC.SendReply(Code, Reply, FLastCommand, false);
		}
		
		/// <summary>
		/// Copies settings into the template only; a command-channel TLS object that already exists
		/// is not touched.
		/// </summary>
		public void AssignTLSParamsFromTemplate(SBSSLServer.TElSSLServer Tpl)
		{
			FTplServer.AssignFromTemplate(Tpl);
		}
		
		/// <summary>
		/// Applies a predefined configuration to the template FTplServer.
		/// </summary>
		public void ConfigureTLS(TSBSSLPredefinedConfiguration Configuration)
		{
			FTplServer.Configure(Configuration);
		}
		
		/// <summary>
		/// This property is True when the server is active and can accept new commands, and False if it is closed.
		/// </summary>
		public bool Active
		{
			get { return FActive; }
		}
		
		/// <summary>
		/// This property evaluates to True if the server is in ASCII transfer mode.
		/// The default value of this property is True.
		/// </summary>
		public bool ASCIIMode
		{
			get { return FASCIIMode; }
		}
		
		/// <summary>
		/// This property is supposed to be set to True after credentials (for example, password) have been validated by the application.
		/// </summary>
		public bool Authenticated
		{
			get { return FAuthenticated; }
			set { FAuthenticated = value; }
		}
		
		/// <summary>
		/// This property evaluates to True if the server is in passive mode, and False if it is in active mode.
		/// The default value of this property is False.
		/// </summary>
		public bool PassiveMode
		{
			get { return FPassiveMode; }
		}
		
		/// <summary>
		/// This property evaluates to True if the server only accepts passive mode requests.
		/// The default value of this property is False.
		/// </summary>
		public bool ExtPassiveOnly
		{
			get { return FExtPassiveOnly; }
		}
		
		/// <summary>
		/// This property contains the server-side message table, which holds the messages sent to the client.
		/// </summary>
		public TElFTPSServerMessageTable MessageTable
		{
			get { return FMessageTable; }
			set { FMessageTable = value; }
		}
		
		/// <summary>
		/// This property is the most recent command received from the client.
		/// </summary>
		public string LastCommand
		{
			get { return FLastCommand; }
		}
		
		/// <summary>
		/// This property is the most recent data transfer command received from the client.
		/// </summary>
		public string LastTransferCommand
		{
			get { return FLastTransferCommand; }
		}
		
		/// <summary>
		/// This property evaluates to True if a data transfer is currently in progress.
		/// </summary>
		public bool TransferInProgress
		{
			get { TElFTPSServer FTPC = this; return FTPC.GetTransferInProgress(); }
		}
		
		/// <summary>
		/// This property evaluates to True when the command channel of the current client connection has been encrypted with TLS protocol, and False if encryption is not used.
		/// </summary>
		public bool ControlChannelEncrypted
		{
			get { return FControlChannelEncrypted; }
		}
		
		/// <summary>
		/// This property evaluates to True when the data channel of the current client connection has been encrypted with TLS protocol, and False if encryption is not used.
		/// </summary>
		public bool DataChannelEncrypted
		{
			get { return FDataChannelEncrypted; }
		}
		
		/// <summary>
		/// IndexerName exposes this indexer under the name CipherSuites to languages that use named
		/// indexed properties. It reads and writes the template's flag for each suite.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CipherSuites")]
		public bool this[short Index]
		{
			get { TElFTPSServer FTPC = this; return FTPC.GetCipherSuite(Index); }
			set { TElFTPSServer FTPC = this; FTPC.SetCipherSuite(Index, value); }
		}
		
		/// <summary>
		/// The SpecialName accessors present cipher-suite priorities and compression algorithms as
		/// indexed properties, each delegating to the template.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int get_CipherSuitePriorities(short Index)
		{
			TElFTPSServer FTPC = this;
			return FTPC.GetCipherSuitePriority(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_CipherSuitePriorities(short Index, int value)
		{
			TElFTPSServer FTPC = this;
			FTPC.SetCipherSuitePriority(Index, value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_CompressionAlgorithms(short Index)
		{
			TElFTPSServer FTPC = this;
			return FTPC.GetCompressionAlgorithms(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_CompressionAlgorithms(short Index, bool value)
		{
			TElFTPSServer FTPC = this;
			FTPC.SetCompressionAlgorithms(Index, value);
		}
		
		/// <summary>
		/// This property specifies the SSL/TLS versions enabled for the connections.
		/// </summary>
		public short Versions
		{
			get { TElFTPSServer FTPC = this; return FTPC.GetVersions(); }
			set { TElFTPSServer FTPC = this; FTPC.SetVersions(value); }
		}
		
		/// <summary>
		/// This optional property specifies whether the client should be authenticated during SSL or TLS handshake.
		/// </summary>
		public bool ClientAuthentication
		{
			get { TElFTPSServer FTPC = this; return FTPC.GetClientAuthentication(); }
			set { TElFTPSServer FTPC = this; FTPC.SetClientAuthentication(value); }
		}
		
		/// <summary>
		/// This optional property specifies the level of authentication of the peer which is required in order for the handshake to succeed.
		/// </summary>
		public TSBAuthenticationLevel AuthenticationLevel
		{
			get { TElFTPSServer FTPC = this; return FTPC.GetAuthenticationLevel(); }
			set { TElFTPSServer FTPC = this; FTPC.SetAuthenticationLevel(value); }
		}
		
		/// <summary>
		/// This optional property specifies whether the server should advertise the full certificate chain during handshake (as opposed to just end entity certificate).
		/// </summary>
		public bool ForceCertificateChain
		{
			get { TElFTPSServer FTPC = this; return FTPC.GetForceCertificateChain(); }
			set { TElFTPSServer FTPC = this; FTPC.SetForceCertificateChain(value); }
		}
		
		/// <summary>
		/// This property evaluates to the SSL/TLS cipher suite used by the FTP command channel encryption layer.
		/// </summary>
		public short ControlChannelCipherSuite
		{
			// Returns 0 when the command channel has no TLS object.
			get { TElFTPSServer FTPC = this; return FTPC.GetControlChannelSSLCipherSuite(); }
		}
		
		/// <summary>
		/// This property evaluates to the SSL/TLS version used by the FTP command channel encryption layer.
		/// </summary>
		public short ControlChannelSSLVersion
		{
			// Returns 1 when the command channel has no TLS object.
			get { TElFTPSServer FTPC = this; return FTPC.GetControlChannelSSLVersion(); }
		}
	}
	
}
