/*
 * Handles the connection plumbing of an FTP client that can protect its control and data channels
 * with SSL/TLS. It opens the control socket (through a proxy when one is configured) and starts
 * implicit TLS at once, and it creates, connects, listens on and closes the separate data socket.
 * Outgoing bytes go through SendEnc, which either writes them raw with SendViaProxy or hands them
 * to the TLS objects FClient and FDataClient. ReceiveViaProxy reads raw bytes from either socket
 * and records end of data or failure in shared flags. While waiting for an incoming data
 * connection or a data-channel handshake, the loops keep polling the control socket so server
 * replies are handled during the wait.
 */
using SBX509;
using SBUtils;
using SBSocket;
using SBBaseClasses;
using System;
using SBTypes;
using SBConstants;
using SBCustomCertStorage;
using SBSSLCommon;
using SBSSLConstants;
using SBSSLClient;
using SBHTTPCommon;
using SBTimeoutSocket;
using SBSocketClient;
using SBRegExpr;
using SBDateTime;
using SBFTPProxy;
using SBStringList;
using SBChSConv;
using SBClasses;
using SBFTPCommon;
using SBPublicKeyCrypto;
using SBWinSock;
using SBGeneral;
using SBCustomFSAdapter;
using SBZlib;
using SBDumper;
using SBFTPCore;
using SBWininetProxy;
using System.IO;
namespace SBSimpleFTPS
{
	[ SBTypes.PopulateAsyncMethods(true) ]
	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		/// <summary>
		/// TLS engine for the control connection; SendEnc routes encrypted control writes through
		/// it, and TuneSecureData copies its settings to each data-channel client.
		/// </summary>
		protected internal SBSSLClient.TElSSLClient FClient;
		/// <summary>
		/// TLS engine for the current data connection; TuneSecureData frees and recreates it for
		/// each data connection, and CloseDataConnection closes and frees it before the socket.
		/// </summary>
		protected internal SBSSLClient.TElSSLClient FDataClient;
		/// <summary>
		/// Raw socket of the current data connection, created by ConnectDataViaProxy (outbound
		/// connect) or BindData (listening); the speed-limit setters check it for null.
		/// </summary>
		protected internal SBSocket.TElSocket FDataSocket;
		protected internal short FFTPState;
		protected internal short FAuthCmd;
		protected internal SBSSLCommon.TSBSSLMode FSSLMode;
		protected internal int FFTPBufferSize;
		protected internal int FFTPTextBufferSize;
		protected internal int FFTPWriteBufferSize;
		protected internal bool FUseSSL;
		protected internal bool FModeZSupported;
		protected internal bool FModeZ;
		protected internal bool FModeZSet;
		protected internal bool FModeZFinalize;
		protected internal byte FZCompressionLevel;
		protected internal SBZlib.TZlibContext FZSendContext;
		protected internal SBZlib.TZlibContext FZReceiveContext;
		protected internal bool FZSendContextInitialized;
		protected internal bool FZReceiveContextInitialized;
		protected internal byte[] FZTextBuffer;
		protected internal int FZTextBufferLen;
		/// <summary>
		/// Together with FUseSSL, decides whether SendEnc writes data bytes through FDataClient or
		/// straight to FDataSocket, and whether TuneSecureData enables FDataClient.
		/// </summary>
		protected internal bool FEncryptDataChannel;
		protected internal bool FPassiveMode;
		protected internal string FPassword;
		protected internal string FUsername;
		protected internal string FAccountInfo;
		protected internal bool FActive;
		protected internal string FVHostName;
		protected internal short FTransferType;
		protected internal SBTypes.TSBParamQuoteMode FParamQuoteMode;
		protected internal char FParamQuoteChar;
		protected internal TElFTPProxySettings FProxySettings;
		protected internal SBSocket.TElClientSocketBinding FDataSocketBinding;
		protected internal bool FPreserveExistingFileTimes;
		protected internal TSBFTPSTextDataEvent FOnTextDataLine;
		protected internal TSBFTPSTextDataAsStringEvent FOnTextDataLineAsString;
		protected internal TSBFTPSBinaryDataEvent FOnBinaryData;
		protected internal TSBFTPSTextDataEvent FOnControlSend;
		protected internal TSBFTPSTextDataEvent FOnControlReceive;
		protected internal TSBFTPSTextDataAsStringEvent FOnControlSendAsString;
		protected internal TSBFTPSTextDataAsStringEvent FOnControlReceiveAsString;
		protected internal SBUtils.TSBErrorEvent FOnSSLError;
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal SBSSLClient.TSBCertificateNeededExEvent FOnCertificateNeededEx;
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		protected internal SBTypes.TSBProgressEvent FOnProgressInternal;
		protected internal TSBFTPSDataChannelSetupEvent FOnDataChannelSetup;
		protected internal SBSSLClient.TSBCertificateStatusEvent FOnCertificateStatus;
		protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal SBSSLClient.TSBClientKeyNeededEvent FOnKeyNeeded;
		protected internal TSBFTPSRenegotiationRequestEvent FOnRenegotiationRequest;
		protected internal TSBFTPSRemoteSignEvent FOnRemoteSign;
		protected internal SBSSLClient.TSBSSLCertValidatorPreparedEvent FOnCertValidatorPrepared;
		protected internal SBSSLClient.TSBSSLCertValidatorFinishedEvent FOnCertValidatorFinished;
		protected internal TSBFTPFileOperationEvent FOnFileOperation;
		protected internal TSBFTPFileOperationResultEvent FOnFileOperationResult;
		protected internal TSBFTPSFileNameChangeNeededEvent FOnFileNameChangeNeeded;
		protected internal TSBFTPSBeforeParseFileListEntry FOnBeforeParseFileListEntry;
		protected internal TSBFTPSAfterParseFileListEntry FOnAfterParseFileListEntry;
		/// <summary>
		/// A value of -1 turns off the accept timeout check in ListenData.
		/// </summary>
		protected internal int FListenTimeout;
		protected internal int FTransferTimeout;
		protected internal int FCtlPollInterval;
		protected internal string FLastGotString;
		protected internal string FPasvHost;
		protected internal int FPasvPort;
		protected internal bool FUseSIZECmd;
		protected internal bool FUseFEATCmd;
		protected internal bool FUseIPv6;
		protected internal System.IO.Stream FRecvStream;
		/// <summary>
		/// While this is 0, SendEnc sends control data unencrypted; any other value routes control
		/// writes through FClient.
		/// </summary>
		protected internal short FState;
		protected internal byte[] FRecvBufferC;
		protected internal byte[] FRecvBufferD;
		/// <summary>
		/// Receive status flags: ReceiveViaProxy sets FErrorOccuredC for control failures and
		/// FErrorOccuredD or FEODOccuredD for data failures or end of data; TuneSecureData clears
		/// the data flags and stops waiting for the handshake once either becomes true.
		/// </summary>
		protected internal bool FErrorOccuredC;
		protected internal bool FErrorOccuredD;
		protected internal bool FEODOccuredD;
		protected internal bool FSSLClosedGracefullyD;
		protected internal bool FIgnoreSSLClose;
		protected internal int FLastTLSError;
		/// <summary>
		/// Reply codes treated as acceptable while a data connection is opened; ConnectDataViaProxy
		/// fills it from AcceptCodes and ListenData empties it. FAsyncReply holds the control reply
		/// code seen during that wait, with 0 meaning none.
		/// </summary>
		protected internal short[] FAsyncCodes;
		protected internal int FAsyncReply;
		protected internal byte[] FInBuffer;
		protected internal bool FExtSIZESupported;
		protected internal bool FExtRESTSupported;
		protected internal bool FExtMLSTSupported;
		protected internal bool FExtMDTMSupported;
		protected internal bool FExtMFMTSupported;
		protected internal bool FExtXCRCSupported;
		protected internal bool FExtXMD5Supported;
		protected internal bool FExtXSHA1Supported;
		protected internal bool FExtHOSTSupported;
		protected internal bool FExtOPTSUTF8Supported;
		protected internal bool FAdjustPasvAddress;
		protected internal byte[] FZlibSpool;
		protected internal bool FUseSSLSessionResumption;
		protected internal byte[] FLocalNewLineConvention;
		protected internal int FTransferKeepAliveInterval;
		protected internal bool FCopyEmptyDirs;
		protected internal bool FDeleteFailedDownloads;
		protected internal bool FOpCriteriaNotMet;
		protected internal string FRemoteCharset;
		protected internal SBChSConv.TPlConverter FRemoteEncodingToLocal;
		protected internal SBChSConv.TPlConverter FRemoteEncodingFromLocal;
		protected internal int FConcurrentConnections;
		protected internal bool FForceSingleConnection;
		protected internal long FMinSizeForConcurrentDownload;
		protected internal TElFTPSTransferManager FTransferManager;
		protected internal TSBFTPSInnerClientEvent FOnInnerClientCreated;
		protected internal TSBFTPSInnerClientEvent FOnInnerClientLoggedIn;
		protected internal TSBFTPSInnerClientEvent FOnInnerClientDestroyed;
		protected internal int FOptions;
		protected internal bool FIgnoreSSLCloseNotifyOnInput;
		protected internal bool FUseProxySettingsForDataChannel;
		/// <summary>
		/// Byte totals: control traffic goes into FTotalBytesSent/Received and data traffic into
		/// the FTotalDataBytes pair. Send totals add the whole buffer after SendViaProxy finishes;
		/// receive totals add only positive Received counts.
		/// </summary>
		protected internal long FTotalBytesSent;
		protected internal long FTotalBytesReceived;
		protected internal long FTotalDataBytesSent;
		protected internal long FTotalDataBytesReceived;
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// Optional override of FDefaultFSAdapter; CurrentFSAdapter falls back to the default when
		/// this is null.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal SBTypes.TSBOperationErrorHandling FOperationErrorHandling;
		protected internal SBStringList.TElStringList FCreatedPaths;
		protected internal bool FEvtOriginatesFromDataChannel;
		/// <summary>
		/// Subscribes only the control TLS client, so FClient must already exist; data-channel
		/// clients built by TuneSecureData do not get this handler.
		/// </summary>
		protected internal void AddOnCiphersNegotiated(SBTypes.TNotifyEvent Value)
		{
			this.FClient.OnCiphersNegotiated += Value;
		}
		protected internal void RemoveOnCiphersNegotiated(SBTypes.TNotifyEvent Value)
		{
			this.FClient.OnCiphersNegotiated -= Value;
		}
		protected internal override bool GetActive()
		{
			bool result = default(bool);
			result = this.FActive;
			return result;
		}
		/// <summary>
		/// The base class applies the limit to the control side; an open data socket gets it
		/// immediately, and ConnectDataViaProxy copies FIncomingSpeedLimit into the sockets it
		/// creates later.
		/// </summary>
		protected internal override void SetIncomingSpeedLimit(int Value)
		{
			base.SetIncomingSpeedLimit(Value);
			if (this.FDataSocket != null)
			{
				this.FDataSocket.IncomingSpeedLimit = Value;
			}
		}
		/// <summary>
		/// Same as SetIncomingSpeedLimit, for the outgoing direction.
		/// </summary>
		protected internal override void SetOutgoingSpeedLimit(int Value)
		{
			base.SetOutgoingSpeedLimit(Value);
			if (this.FDataSocket != null)
			{
				this.FDataSocket.OutgoingSpeedLimit = Value;
			}
		}
		/// <summary>
		/// Returns FFileSystemAdapter when one is set, otherwise FDefaultFSAdapter.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result = default(SBCustomFSAdapter.TElCustomFileSystemAdapter);
			if (FFileSystemAdapter == null)
			{
				result = FDefaultFSAdapter;
			}
			else
			{
				result = FFileSystemAdapter;
			}
			return result;
		}
		/// <summary>
		/// Only when a proxy type is set and the proxy host is non-empty does the control socket
		/// target the proxy's host and port; otherwise the base class picks the server address.
		/// </summary>
		protected internal override void SetupSocketAddress()
		{
			if (((0 != ProxySettings.ProxyType)) && ((("" != ProxySettings.Host) && (null != ProxySettings.Host))))
			{
				FSocket.Address = ProxySettings.Host;
				FSocket.Port = ProxySettings.Port;
			}
			else
			{
				base.SetupSocketAddress();
			}
		}
		/// <summary>
		/// Does nothing unless the internal socket is used. When Client.Options contains the flag
		/// value 16, the server name extension is rebuilt with exactly one host-name entry equal to
		/// Address; Clear runs before Add so no earlier entries remain. The remote host and IP are
		/// then copied into the TLS client.
		/// </summary>
		protected internal void PrepareCtlClient(SBSSLClient.TElSSLClient Client)
		{
			TElSimpleFTPSClient Self = this;
			if (FDoUseInternalSocket)
			{
				if (((Int32)16 == ((Int32)16 & Client.Options)))
				{
					Client.Extensions.ServerName.Enabled = true;
					Client.Extensions.ServerName.Clear();
					Client.Extensions.ServerName.Add();
					Client.Extensions.ServerName[0].Name = Address;
					Client.Extensions.ServerName[0].NameType = SBSSLCommon.TSBSSLServerNameType.ntHostName;
				}
				Client.RemoteHost = Self.RemoteHost;
				Client.RemoteIP = Self.RemoteIP;
			}
		}
		/// <summary>
		/// Address and proxy must be set up before OpenSocket. In implicit mode TLS is negotiated
		/// right after the socket opens, before any FTP reply is read, and a failed negotiation
		/// raises through RaiseTLSDrivenError. Without SSL, or in other modes, the socket is left
		/// plain here.
		/// </summary>
		protected internal void ConnectViaProxy()
		{
			TElSimpleFTPSClient Self = this;
			this.SetupSocketAddress();
			this.SetupSocketProxy();
			this.OpenSocket();
			if (FUseSSL && (SBSSLCommon.TSBSSLMode.smImplicit == FSSLMode))
			{
				if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectViaProxy", "Calling EstablishImplicitSession"
						);
				}
				if (!Self.EstablishImplicitSession())
				{
					Self.RaiseTLSDrivenError("Server cannot perform SSL/TLS negotiation");
				}
			}
		}
		/// <summary>
		/// Builds a fresh TLS client for the data socket, copying versions, cipher tables, curves,
		/// certificate storage and validation settings from the control side. It then drives the
		/// handshake by polling both sockets until the client is active, fails, or the transfer
		/// timeout passes.
		/// </summary>
		protected internal void TuneSecureData()
		{
			TElSimpleFTPSClient Self = this;
			int I = 0;
			uint Tc = 0;
			bool Aborted = false;
			bool Cancel = false;
			if (null != FDataClient)
			{
				// Frees any TLS client left over from an earlier data connection before a new one
				// is built.
				object OldClient = FDataClient;
				SBUtils.__Global.FreeAndNil(ref OldClient);
				FDataClient = (SBSSLClient.TElSSLClient)OldClient;
			}
			FDataClient = new SBSSLClient.TElSSLClient((SBBaseClasses.Component)null);
			FDataClient.OnSend += HandleSecureClientSendD;
			FDataClient.OnReceive += HandleSecureClientReceiveD;
			FDataClient.OnData += HandleSecureClientDataD;
			FDataClient.OnOpenConnection += HandleSecureClientOpenConnectionD;
			FDataClient.OnCloseConnection += HandleSecureClientCloseConnectionD;
			FDataClient.OnCertificateValidate += HandleSecureClientCertificateValidateD;
			FDataClient.OnCertificateNeededEx += HandleSecureClientCertificateNeededExD;
			FDataClient.OnError += HandleSecureClientError;
			FDataClient.OnCertificateStatus += DoCertificateStatus;
			FDataClient.OnKeyNeeded += DoKeyNeeded;
			FDataClient.OnExtensionsReceived += DoExtensionsReceived;
			FDataClient.OnExtensionsPrepared += DoExtensionsPrepared;
			FDataClient.OnRenegotiationRequest += DoRenegotiationRequest;
			FDataClient.OnRemoteSign += DoRemoteSign;
			FDataClient.OnCertValidatorPrepared += DoCertValidatorPrepared;
			FDataClient.OnCertValidatorFinished += DoCertValidatorFinished;
			// Settings copied from the control side make the data channel negotiate with the same
			// versions, the suite table and priorities (indexes 0 to 241) and the curves (1 to
			// 30).
			FDataClient.Versions = Self.Versions;
			FDataClient.RenegotiationAttackPreventionMode = FClient.RenegotiationAttackPreventionMode;
			for (I = 0;I <= 241;I++)
			{
				((SBSSLCommon.TElSSLClass)FDataClient)[(short)I] = Self[(short)I];
				FDataClient.set_CipherSuitePriorities((short)I, Self.get_CipherSuitePriorities((short)I));
			}
			for (I = 1;I <= 30;I++)
			{
				FDataClient.set_ECCurves(I, Self.get_ECCurves(I));
			}
			FDataClient.ClientCertStorage = FClient.ClientCertStorage;
			FDataClient.RemoteSigningParams.Assign(FClient.RemoteSigningParams);
			FDataClient.AutoValidateCertificates = FClient.AutoValidateCertificates;
			FDataClient.UseExtendedMasterSecret = FClient.UseExtendedMasterSecret;
			// These flags are reset here because the wait loop below ends as soon as either of
			// them becomes true.
			FErrorOccuredD = false;
			FEODOccuredD = false;
			FSSLClosedGracefullyD = false;
			// The client is created even when SSL is off or the data channel is not to be
			// encrypted; it is only disabled.
			FDataClient.Enabled = Self.UseSSL && FEncryptDataChannel;
			// The control client's session is joined and resumed only when resumption is on, both
			// clients are enabled and the control client is active; otherwise Open starts a full
			// handshake.
			if (FUseSSLSessionResumption && FDataClient.Enabled && FClient.Enabled && FClient.Active)
			{
				FDataClient.Join(FClient);
				FDataClient.Resume();
			}
			else
			{
				FDataClient.Open();
			}
			Aborted = false;
			// Each pass first checks the timeout (0 or less disables it), then handles any pending
			// control reply without waiting, and then waits up to 500 ms for data-socket bytes,
			// which it feeds to DataAvailable. For example, with TransferTimeout 30000 the loop
			// aborts once the tick difference reaches 30000.
			Tc = SBUtils.__Global.GetTickCount();
			while (!(FDataClient.Active || FErrorOccuredD || FEODOccuredD))
			{
				if ((0 < Self.TransferTimeout) && (SBUtils.__Global.TickDiff(Tc, SBUtils.__Global.GetTickCount()) >= ((uint)(Self.TransferTimeout))))
				{
					Aborted = true;
					break;
				}
				if (FSocket.CanReceive(0))
				{
					Cancel = false;
					Self.HandleCtlSocketReply(this, FSocket, 0, ref Cancel);
					// A reply handler that sets Cancel ends the method at once, skipping the
					// failure handling below.
					if (Cancel)
					{
						return;
					}
				}
				if (FDataSocket.CanReceive(500))
				{
					FDataClient.DataAvailable();
				}
			}
			// On failure a still-connected data socket is closed. A timeout raises EElFTPSError
			// with code 73730; any other failure goes through RaiseTLSDrivenError.
			if (!FDataClient.Active)
			{
				if (SBSocket.TSBSocketState.ssConnected == FDataSocket.State)
				{
					FDataSocket.Close(true);
				}
				if (Aborted)
				{
					throw new EElFTPSError(73730, "Timeout occured while establishing SSL/TLS data connection");
				}
				else
				{
					Self.RaiseTLSDrivenError("Error occured while establishing SSL/TLS data connection");
				}
			}
		}
		/// <summary>
		/// Opens an outbound data connection to AHost:APort, optionally through the control proxy.
		/// Returns -1 when FAsyncReply is still 0 after Connect. Otherwise returns that reply code,
		/// after closing the socket if it is not connected or CheckReply rejects the code. Outbound
		/// is only logged.
		/// </summary>
		protected internal int ConnectDataViaProxy(string AHost, int APort, short[] AcceptCodes, bool Outbound)
		{
			TElSimpleFTPSClient Self = this;
			int I = 0;
			int Result = -1;
			string S = null;
			if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "Host: " + AHost
					);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "Port: " + SBStrUtils.__Global.IntToStr(APort)
					);
				// Logs the codes as a comma-separated list; for example {150, 125} gives
				// "AcceptCodes: 150, 125".
				if ((null != AcceptCodes) && (0 < AcceptCodes.Length))
				{
					S = "AcceptCodes: ";
					if (null != AcceptCodes)
					{
						for (I = 0;I < (AcceptCodes.Length - 1);I++)
						{
							S = S + SBStrUtils.__Global.IntToStr((Int32)AcceptCodes[I]) + ", ";
						}
					}
					S = S + SBStrUtils.__Global.IntToStr((Int32)AcceptCodes[(((null != AcceptCodes)) ? (AcceptCodes.Length) : (0)) - 1]);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", S
						);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "AcceptCodes: empty"
						);
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ConnectDataViaProxy", "Outbound: " + SBUtils.__Global.SBBoolToStr(Outbound)
					);
			}
			// FAsyncReply is cleared before connecting so that a nonzero value after Connect
			// belongs to this attempt.
			FAsyncReply = 0;
			FDataSocket = new SBSocket.TElSocket();
			FDataSocket.SocketType = SBSocket.TSBSocketType.stTCP;
			FDataSocket.Address = AHost;
			FDataSocket.Port = APort;
			// The data socket follows the control connection's IPv6 choice; proxy settings are
			// copied only when FUseProxySettingsForDataChannel is set.
			FDataSocket.UseIPv6 = Self.UsingIPv6;
			if (FUseProxySettingsForDataChannel)
			{
				Self.CopyProxySettings(FDataSocket);
			}
			FDataSocket.IncomingSpeedLimit = FIncomingSpeedLimit;
			FDataSocket.OutgoingSpeedLimit = FOutgoingSpeedLimit;
			FDataSocket.ApplySettings(FSocketSettings);
			FDataSocket.OutgoingLocalBinding = FDataSocketBinding;
			// FAsyncCodes becomes a copy of AcceptCodes, or an empty array when AcceptCodes is
			// null.
			SBUtils.__Global.SetLength(ref FAsyncCodes, (((null != AcceptCodes)) ? (AcceptCodes.Length) : (0)));
			if (null != AcceptCodes)
			{
				for (I = 0;I < AcceptCodes.Length;I++)
				{
					FAsyncCodes[I] = AcceptCodes[I];
				}
			}
			FDataSocket.Connect(Self.TransferTimeout);
			if (0 != FAsyncReply)
			{
				Result = FAsyncReply;
				if (((SBSocket.TSBSocketState.ssConnected != FDataSocket.State) || !Self.CheckReply((short)Result, AcceptCodes)))
				{
					// Errors while closing are swallowed unless DefaultExceptionHandler returns
					// true, so the reply code can still be returned.
					try
					{
						FDataSocket.Close(true);
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
						{
							throw ;
						}
					}
					return Result;
				}
			}
			return Result;
		}
		/// <summary>
		/// Creates a listening data socket on the local interface the control socket is bound to,
		/// using the port or port range from FDataSocketBinding. Bind must succeed with state
		/// ssBound before Listen is tried; if either step fails or the state is not ssListen,
		/// EElFTPSError is raised. RetVal may be 0 in that error when only the state check failed.
		/// </summary>
		protected internal void BindData()
		{
			TElSimpleFTPSClient Self = this;
			int RetVal = 0;
			FDataSocket = new SBSocket.TElSocket();
			FDataSocket.SocketType = SBSocket.TSBSocketType.stTCP;
			FDataSocket.ListenBinding.LocalIntfAddress = FSocket.BoundAddress;
			FDataSocket.ListenBinding.Port = FDataSocketBinding.Port;
			FDataSocket.ListenBinding.PortRangeFrom = FDataSocketBinding.PortRangeFrom;
			FDataSocket.ListenBinding.PortRangeTo = FDataSocketBinding.PortRangeTo;
			FDataSocket.ApplySettings(FSocketSettings);
			FDataSocket.UseIPv6 = Self.UsingIPv6;
			RetVal = FDataSocket.Bind();
			if ((0 == RetVal) && (SBSocket.TSBSocketState.ssBound == FDataSocket.State))
			{
				RetVal = FDataSocket.Listen();
			}
			if ((0 != RetVal) || ((SBSocket.TSBSocketState.ssListen != FDataSocket.State)))
			{
				throw new EElFTPSError(RetVal, "Can\'t establish data connection due to error %d", new object[]{RetVal});
			}
		}
		/// <summary>
		/// Waits for the server to connect to the listening data socket. Each pass waits up to 500
		/// ms for an incoming connection, then handles any pending control reply, then checks the
		/// listen timeout.
		/// </summary>
		protected internal void ListenData()
		{
			TElSimpleFTPSClient Self = this;
			int RetVal = 0;
			bool Aborted = false;
			uint Tc = 0;
			int I = 0;
			RetVal = 0;
			Tc = SBUtils.__Global.GetTickCount();
			while (true)
			{
				if (FDataSocket.CanAccept(500))
				{
					RetVal = FDataSocket.Accept(0);
					break;
				}
				if (FSocket.CanReceive(0))
				{
					// The codes and the reply are cleared before each control reply, so only that
					// reply is compared against ActiveModeFailCodes. Either a match or a handler
					// setting Aborted closes the listening socket and ends the wait.
					FAsyncReply = 0;
					SBUtils.__Global.SetLength(ref FAsyncCodes, 0);
					Self.HandleCtlSocketReply(this, FSocket, 0, ref Aborted);
					if ((0 != FAsyncReply) && (null != __Global.ActiveModeFailCodes))
					{
						for (I = 0;I < __Global.ActiveModeFailCodes.Length;I++)
						{
							if (FAsyncReply == __Global.ActiveModeFailCodes[I])
							{
								Aborted = true;
								break;
							}
						}
					}
					if (Aborted)
					{
						FDataSocket.Close(true);
						break;
					}
				}
				// The comparison is strictly greater, so with ListenTimeout 10000 the loop ends
				// once 10001 ms have passed. RetVal 10060 is the same code SendViaProxy uses for
				// its timeout.
				if ((-1 != Self.ListenTimeout) && (SBUtils.__Global.TickDiff(Tc, SBUtils.__Global.GetTickCount()) > ((uint)(Self.ListenTimeout))))
				{
					RetVal = 10060;
					break;
				}
			}
			// There are three outcomes. An accepted connection proceeds to the TLS setup; an abort
			// raises EElFTPSError 115713 carrying the reply code; a failed accept or timeout
			// raises a socket error.
			if (0 == RetVal)
			{
				if (!Aborted)
				{
					Self.TuneSecureData();
				}
				else
				{
					throw new EElFTPSError(115713, FAsyncReply, "Can\'t establish data connection due to unexpected response code %d", new object[]{FAsyncReply});
				}
			}
			else
			{
				throw new EElFTPSError(RetVal, "Socket error %d", new object[]{RetVal});
			}
		}
		/// <summary>
		/// The TLS client is closed and freed before the socket, and the socket is freed in the
		/// finally block even if closing throws. Socket and FTPS errors are logged and swallowed,
		/// so this can run during cleanup without raising them.
		/// </summary>
		protected internal void CloseDataConnection()
		{
			TElSimpleFTPSClient Self = this;
			try
			{
				if (null != FDataSocket)
				{
					object Obj = null;
					try
					{
						if (null != FDataClient)
						{
							FDataClient.Close(false);
							Obj = FDataClient;
							SBUtils.__Global.FreeAndNil(ref Obj);
							FDataClient = (SBSSLClient.TElSSLClient)Obj;
						}
						FDataSocket.Close(false, 500);
					}
					finally
					{
						Obj = FDataSocket;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FDataSocket = (SBSocket.TElSocket)Obj;
					}
				}
			}
			catch (SBSocket.EElSocketError E)
			{
				if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "CloseDataConnection", E);
				}
			}
			catch (EElFTPSError E)
			{
				if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "CloseDataConnection", E);
				}
			}
		}
		/// <summary>
		/// Writes Data raw, without TLS, on the control or data socket, looping because Send may
		/// accept only part of it. For example, with 1000 bytes, Send reporting 600 and then 400
		/// ends the loop at Pos 1000. The first CanSend wait uses -1 when TransferTimeout is 0, and
		/// any nonzero Send result raises. Only control data is logged.
		/// </summary>
		protected internal void SendViaProxy(bool Control, byte[] Data)
		{
			TElSimpleFTPSClient Self = this;
			int Sent = 0;
			int Pos = 0;
			int RetVal = 0;
			if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
			{
				if (Control)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendViaProxy", "Data:"
						);
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendViaProxy", Data, 0, (((null != Data)) ? (Data.Length) : (0))
						);
				}
			}
			SBSocket.TElSocket Sck = default(SBSocket.TElSocket);
			if (Control)
			{
				Sck = FSocket;
			}
			else
			{
				Sck = FDataSocket;
			}
			try
			{
				int LastError = Self.TransferTimeout == 0? -1: Self.TransferTimeout;
				if (!Sck.CanSend(LastError))
				{
					throw new EElFTPSError(10060, "Timeout occured");
				}
				Pos = 0;
				while (Pos < (((null != Data)) ? (Data.Length) : (0)))
				{
					RetVal = Sck.Send(Data, Pos, (((null != Data)) ? (Data.Length) : (0)) - Pos, Self.SocketTimeout, ref Sent);
					if (0 != RetVal)
					{
						if (Control)
						{
							throw new EElFTPSError(RetVal, "Control channel transfer error %d", new object[]{RetVal});
						}
						else
						{
							throw new EElFTPSError(RetVal, "Data channel transfer error %d", new object[]{RetVal});
						}
					}
					Pos += Sent;
				}
			}
			finally
			{
				Sck = null;
			}
			// Totals are added only after the whole buffer has been sent; an exception above skips
			// them.
			if (Control)
			{
				FTotalBytesSent += (((null != Data)) ? (Data.Length) : (0));
			}
			else
			{
				FTotalDataBytesSent += (((null != Data)) ? (Data.Length) : (0));
			}
		}
		/// <summary>
		/// Sends on the control or data channel, choosing between a raw socket write and the
		/// matching TLS client.
		/// </summary>
		protected internal void SendEnc(bool Control, byte[] Data)
		{
			TElSimpleFTPSClient Self = this;
			if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
			{
				if (Control)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendEnc", "Data:"
						);
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "SendEnc", Data, 0, (((null != Data)) ? (Data.Length) : (0))
						);
				}
			}
			// Control data goes raw while FState is 0; data-channel bytes go raw unless both
			// FEncryptDataChannel and FUseSSL are set.
			if ((((0 == FState) && Control)) || ((!Control && (!FEncryptDataChannel || !FUseSSL))))
			{
				Self.SendViaProxy(Control, Data);
			}
			else
			{
				if (Control)
				{
					FClient.SendData(Data);
				}
				else
				{
					FDataClient.SendData(Data);
				}
			}
		}
		/// <summary>
		/// Reads at most DataLen bytes into Data from the control or data socket and returns the
		/// socket result code. A result of 0 with Received 0 means nothing was read, and the status
		/// flags tell why.
		/// </summary>
		protected internal int ReceiveViaProxy(bool Control, ref byte[] Data, int DataLen, bool AllowZero, ref int Received)
		{
			TElSimpleFTPSClient Self = this;
			int RetVal = 0;
			if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Control: " + SBUtils.__Global.SBBoolToStr(Control)
					);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "AllowZero: " + SBUtils.__Global.SBBoolToStr(AllowZero)
					);
			}
			int Pt = 0;

			SBSocket.TElSocket Sck = default(SBSocket.TElSocket);
			if (Control)
			{
				Sck = FSocket;
			}
			else
			{
				Sck = FDataSocket;
			}
			try
			{
				// AllowZero polls with a wait of 0; otherwise a TransferTimeout of 0 is passed as
				// -1 instead of 0, and any other value is used as is.
				if (AllowZero)
				{
					Pt = 0;
				}
				else if (Self.TransferTimeout == 0)
				{
					Pt = -1;
				}
				else
				{
					Pt = Self.TransferTimeout;
				}
				// Nothing arrived within the wait. With AllowZero the call just returns empty;
				// otherwise the data channel is marked at end of data and the control channel as
				// failed.
				if (!Sck.CanReceive(Pt))
				{
					RetVal = 0;
					Received = 0;
					if (!AllowZero)
					{
						if (!Control)
						{
							FEODOccuredD = true;
						}
						else
						{
							FErrorOccuredC = true;
						}
					}
					return RetVal;
				}
				RetVal = Sck.Receive(ref Data, DataLen, Self.SocketTimeout, ref Received);
				// After Receive, a control problem marks an error unless AllowZero is set. On the
				// data channel, zero bytes with no error means end of data, and a nonzero code
				// means a data error.
				if ((0 != RetVal) || (0 == Received))
				{
					if (Control)
					{
						if (!AllowZero)
						{
							FErrorOccuredC = true;
						}
					}
					else if (!Control && (0 == RetVal) && (0 == Received))
					{
						FEODOccuredD = true;
					}
					else if (!Control && (0 != RetVal))
					{
						FErrorOccuredD = true;
					}
				}
				if (Received > 0)
				{
					if (Control)
					{
						FTotalBytesReceived += Received;
					}
					else
					{
						FTotalDataBytesReceived += Received;
					}
				}
			}
			finally
			{
				Sck = null;
			}
			// Only control-channel reads are logged with their result and bytes.
			if ((null != SBDumper.__Global.Dumper) && (SBDumper.TSBDumperDetailLevel.ddlNothing != SBDumper.__Global.Dumper.Level))
			{
				if (Control)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Result: " + SBStrUtils.__Global.IntToStr(RetVal)
						);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Received: " + SBStrUtils.__Global.IntToStr(Received)
						);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", "Data:"
						);
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, Self.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveViaProxy", Data, 0, (((null != Data)) ? (Data.Length) : (0))
						);
				}
			}
			return RetVal;
		}
	}
}
