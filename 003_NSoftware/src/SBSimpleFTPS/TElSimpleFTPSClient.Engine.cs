using System;
using System.IO;
using System.Text;
using SBBaseClasses;
using SBCustomFSAdapter;
using SBSocket;
using SBSSLClient;
using SBSSLCommon;
using SBTypes;
using SBUtils;

namespace SBSimpleFTPS
{
	/// <summary>
	/// The FTP engine of the simple FTPS client: life cycle, control-channel TLS plumbing, the reply
	/// engine (RFC 959 4.2 replies), login (RFC 4217 AUTH/PBSZ/PROT), passive/active data
	/// connections and the TLS handlers of the data channel.
	/// </summary>
	public partial class TElSimpleFTPSClient
	{
		/// <summary>What UploadFiles hands to its per-entry helpers.</summary>
		public struct TUploadContext
		{
			public TElCustomFileSystemAdapter FSAdapter;
		}

		// AllowZero of the read the TLS client's OnReceive is serving (one flag per channel).
		private bool FAllowZeroC;
		private bool FAllowZeroD;

		public TElSimpleFTPSClient() : this(null)
		{
		}

		public TElSimpleFTPSClient(TSBComponentBase AOwner) : base(AOwner)
		{
			FClient = new TElSSLClient((Component)null);
			FClient.OnSend += HandleSecureClientSend;
			FClient.OnReceive += HandleSecureClientReceive;
			FClient.OnData += HandleSecureClientData;
			FClient.OnOpenConnection += HandleSecureClientOpenConnection;
			FClient.OnCloseConnection += HandleSecureClientCloseConnection;
			FClient.OnCertificateValidate += HandleSecureClientCertificateValidate;
			FClient.OnCertificateNeededEx += HandleSecureClientCertificateNeededEx;
			FClient.OnError += HandleSecureClientError;
			FClient.OnCertificateStatus += DoCertificateStatus;
			FClient.OnKeyNeeded += DoKeyNeeded;
			FClient.OnExtensionsReceived += DoExtensionsReceived;
			FClient.OnExtensionsPrepared += DoExtensionsPrepared;
			FClient.OnRenegotiationRequest += DoRenegotiationRequest;
			FClient.OnRemoteSign += DoRemoteSign;
			FClient.OnCertValidatorPrepared += DoCertValidatorPrepared;
			FClient.OnCertValidatorFinished += DoCertValidatorFinished;
			FProxySettings = new TElFTPProxySettings();
			FDataSocketBinding = new TElClientSocketBinding();
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			FFTPState = (short)__Global.fsDisconnected;
			FState = (short)__Global.fsPlain;
			FAuthCmd = (short)__Global.acAuto;
			FSSLMode = TSBSSLMode.smExplicit;
			FTransferType = (short)__Global.ttBinary;
			FPassiveMode = true;
			FEncryptDataChannel = false;
			FFTPBufferSize = 65536;
			FFTPTextBufferSize = 8192;
			FFTPWriteBufferSize = 65536;
			FZCompressionLevel = 6;
			FListenTimeout = 60000;
			FTransferTimeout = 60000;
			FCtlPollInterval = 100;
			FUseSIZECmd = true;
			FUseFEATCmd = true;
			FParamQuoteMode = TSBParamQuoteMode.pqmNone;
			FParamQuoteChar = '"';
			FLocalNewLineConvention = Encoding.ASCII.GetBytes(Environment.NewLine);
			FConcurrentConnections = 1;
			FMinSizeForConcurrentDownload = 1048576;
			FOperationErrorHandling = TSBOperationErrorHandling.oehStopOnFailure;
			FUsername = "";
			FPassword = "";
			FAccountInfo = "";
			FVHostName = "";
			FRemoteCharset = "";
			FLastGotString = "";
			FPasvHost = "";
		}

		public override void Destroy()
		{
			try
			{
				CloseDataConnection();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			object Obj = FClient;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FClient = null;
			Obj = FProxySettings;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FProxySettings = null;
			Obj = FDataSocketBinding;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDataSocketBinding = null;
			Obj = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefaultFSAdapter = null;
			Obj = FRemoteEncodingToLocal;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRemoteEncodingToLocal = null;
			Obj = FRemoteEncodingFromLocal;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRemoteEncodingFromLocal = null;
			FPassword = "";
			base.Destroy();
		}

		/// <summary>
		/// Copies the connection, FTP and TLS settings of Source (not its connection state or
		/// handlers), so an inner client of a concurrent download connects as its owner did.
		/// </summary>
		public void Assign(TElSimpleFTPSClient Source)
		{
			base.Assign(Source);
			FAddress = Source.FAddress;
			FPort = Source.FPort;
			FUseIPv6Copy(Source);
			FUsername = Source.FUsername;
			FPassword = Source.FPassword;
			FAccountInfo = Source.FAccountInfo;
			FVHostName = Source.FVHostName;
			FUseSSL = Source.FUseSSL;
			FSSLMode = Source.FSSLMode;
			FAuthCmd = Source.FAuthCmd;
			FEncryptDataChannel = Source.FEncryptDataChannel;
			FPassiveMode = Source.FPassiveMode;
			FTransferType = Source.FTransferType;
			FModeZ = Source.FModeZ;
			FZCompressionLevel = Source.FZCompressionLevel;
			FFTPBufferSize = Source.FFTPBufferSize;
			FFTPTextBufferSize = Source.FFTPTextBufferSize;
			FFTPWriteBufferSize = Source.FFTPWriteBufferSize;
			FParamQuoteMode = Source.FParamQuoteMode;
			FParamQuoteChar = Source.FParamQuoteChar;
			FProxySettings.Assign(Source.FProxySettings);
			FDataSocketBinding.Assign(Source.FDataSocketBinding);
			FListenTimeout = Source.FListenTimeout;
			FTransferTimeout = Source.FTransferTimeout;
			FCtlPollInterval = Source.FCtlPollInterval;
			FUseSIZECmd = Source.FUseSIZECmd;
			FUseFEATCmd = Source.FUseFEATCmd;
			FAdjustPasvAddress = Source.FAdjustPasvAddress;
			FUseSSLSessionResumption = Source.FUseSSLSessionResumption;
			FLocalNewLineConvention = SBUtils.__Global.CloneArray(Source.FLocalNewLineConvention);
			FTransferKeepAliveInterval = Source.FTransferKeepAliveInterval;
			FOptions = Source.FOptions;
			FUseProxySettingsForDataChannel = Source.FUseProxySettingsForDataChannel;
			FOperationErrorHandling = Source.FOperationErrorHandling;
			FFileSystemAdapter = Source.FFileSystemAdapter;
			SetRemoteCharset(Source.FRemoteCharset);
			FClient.AssignFromTemplate(Source.FClient);
			FClient.ClientCertStorage = Source.FClient.ClientCertStorage;
			FClient.CertStorage = Source.FClient.CertStorage;
			FClient.AutoValidateCertificates = Source.FClient.AutoValidateCertificates;
		}

		private void FUseIPv6Copy(TElSimpleFTPSClient Source)
		{
			UseIPv6 = Source.UseIPv6;
		}

		#region Life cycle

		/// <summary>
		/// Connects (through the proxy settings; implicit mode starts TLS at once) and reads the
		/// server greeting (120 "ready in n minutes" is followed by 220). Login is a separate step.
		/// </summary>
		public override void Open()
		{
			if (FActive)
				throw new EElFTPSError(__Global.SConnAlreadyEstablished);
			FState = (short)__Global.fsPlain;
			FFTPState = (short)__Global.fsDisconnected;
			FInBuffer = SBUtils.__Global.EmptyArray();
			FRecvBufferC = SBUtils.__Global.EmptyArray();
			FErrorOccuredC = false;
			FLastTLSError = 0;
			FLastGotString = "";
			FTotalBytesSent = 0;
			FTotalBytesReceived = 0;
			FModeZSupported = false;
			FModeZSet = false;
			ResetExtensionFlags();
			SBUtils.__Global.SetLength(ref FDataBuf, 0);
			FDataLen = 0;
			try
			{
				ConnectViaProxy();
				FActive = true;
				FFTPState = (short)__Global.fsConnected;
				short Code = GetReply(true, 0);
				if (Code == 120)
					Code = GetReply(true, 0);
				if (Code != 220)
					throw new EElFTPSUnacceptedReplyError(Code, __Global.SUnacceptedReply, (int)Code);
			}
			catch (Exception)
			{
				DropConnection();
				throw;
			}
		}

		/// <summary>
		/// Ends the session: QUIT first unless Silent; then the data connection, the TLS layer and
		/// the socket are closed. Silent also keeps errors of the QUIT exchange from surfacing.
		/// </summary>
		public override void Close(bool Silent = false)
		{
			if (!FActive)
			{
				IntCloseSocket(true);
				return;
			}
			try
			{
				if (!Silent)
					SendCmd("QUIT", new short[0]);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			finally
			{
				DropConnection();
			}
		}

		private void DropConnection()
		{
			try
			{
				CloseDataConnection();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
			if (FClient.Active)
			{
				try
				{
					FIgnoreSSLClose = true;
					FClient.Close(true);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
				finally
				{
					FIgnoreSSLClose = false;
				}
			}
			IntClose(true);
			FActive = false;
			FState = (short)__Global.fsPlain;
			FFTPState = (short)__Global.fsDisconnected;
			FInBuffer = SBUtils.__Global.EmptyArray();
			FRecvBufferC = SBUtils.__Global.EmptyArray();
		}

		private void ResetExtensionFlags()
		{
			FExtSIZESupported = false;
			FExtRESTSupported = false;
			FExtMLSTSupported = false;
			FExtMDTMSupported = false;
			FExtMFMTSupported = false;
			FExtXCRCSupported = false;
			FExtXMD5Supported = false;
			FExtXSHA1Supported = false;
			FExtHOSTSupported = false;
			FExtOPTSUTF8Supported = false;
		}

		/// <summary>
		/// Logs in: explicit TLS first (AUTH by AuthCmd, acAuto trying TLS then SSL), the virtual
		/// host (HOST), then the user/password/account exchange as the proxy type asks, the data
		/// channel protection (PBSZ 0 and PROT P or C), features (FEAT), UTF-8 names and MODE Z.
		/// </summary>
		public void Login()
		{
			if (!FActive)
				throw new EElFTPSError(__Global.SConnNotPresent);
			if (FUseSSL && (FSSLMode == TSBSSLMode.smExplicit) && (FState == __Global.fsPlain))
			{
				bool Accepted;
				if ((FAuthCmd <= __Global.acAuto) || (FAuthCmd > __Global.AuthCmdParams.Length))
				{
					Accepted = TrySendCmd("AUTH TLS", __Global.AuthAccCodes);
					if (!Accepted)
						Accepted = TrySendCmd("AUTH SSL", __Global.AuthAccCodes);
				}
				else
					Accepted = TrySendCmd("AUTH " + __Global.AuthCmdParams[FAuthCmd - 1], __Global.AuthAccCodes);
				if (!Accepted)
					throw new EElFTPSError(__Global.SErrorSSLNegotiation);
				if (!EstablishSecureSession())
					RaiseTLSDrivenError(__Global.SErrorSSLEstablish);
			}

			if (!SBStrUtils.__Global.StringIsEmpty(FVHostName))
				TrySendCmd("HOST " + FVHostName, new short[] { 220, 230 });

			string ProxyUser = ProxySettings.Username;
			string ProxyPassword = ProxySettings.Password;
			string Target = Address + ((Port != 21) ? (":" + SBStrUtils.__Global.IntToStr(Port)) : "");
			switch (ProxySettings.ProxyType)
			{
				case (short)__Global.ptUserSite:
					// Log into the firewall, then name the real user and host in one USER.
					LoginUser(ProxyUser, ProxyPassword, "");
					LoginUser(FUsername + "@" + Target, FPassword, FAccountInfo);
					break;
				case (short)__Global.ptSite:
					LoginUser(ProxyUser, ProxyPassword, "");
					SendCmd("SITE " + Target, new short[] { 200, 220, 230 });
					LoginUser(FUsername, FPassword, FAccountInfo);
					break;
				case (short)__Global.ptOpen:
					LoginUser(ProxyUser, ProxyPassword, "");
					SendCmd("OPEN " + Target, new short[] { 200, 220, 230 });
					LoginUser(FUsername, FPassword, FAccountInfo);
					break;
				case (short)__Global.ptUserPass:
					// USER user@proxyuser@host, PASS pass@proxypass.
					LoginUser(FUsername + "@" + ProxyUser + "@" + Target, FPassword + "@" + ProxyPassword, FAccountInfo);
					break;
				case (short)__Global.ptTransparent:
					LoginUser(FUsername + "@" + Target, FPassword, FAccountInfo);
					break;
				default:
					LoginUser(FUsername, FPassword, FAccountInfo);
					break;
			}

			if (FUseSSL)
			{
				SendCmd("PBSZ 0", __Global.PbszAccCodes);
				try
				{
					SendCmd(FEncryptDataChannel ? "PROT P" : "PROT C", __Global.OKAccCodes);
				}
				catch (EElFTPSUnacceptedReplyError)
				{
					throw new EElFTPSError(__Global.SServerDoesNotSupportRequestedDCProtMode);
				}
			}

			if (FUseFEATCmd)
				RequestFeatures();

			if (FExtOPTSUTF8Supported && SBStrUtils.__Global.StringIsEmpty(FRemoteCharset))
				TrySendCmd("OPTS UTF8 ON", new short[] { 200, 202 });

			FFTPState = (short)__Global.fsLoggedIn;
			if (FModeZ && FModeZSupported)
				ApplyModeZ(true);
		}

		/// <summary>USER, then PASS on 331 and ACCT on 332 (RFC 959 5.4 login sequence).</summary>
		private void LoginUser(string User, string Pass, string Account)
		{
			int Code = SendCmd("USER " + User, new short[] { 230, 331, 332 });
			if (Code == 331)
				Code = SendCmd("PASS " + Pass, new short[] { 202, 230, 332 });
			if (Code == 332)
				SendCmd("ACCT " + Account, __Global.AcctAccCodes);
		}

		/// <summary>
		/// FEAT (RFC 2389): each feature line of a 211 reply is one space and the feature name
		/// with its parameters; the flags of what is not listed stay false.
		/// </summary>
		protected internal void RequestFeatures()
		{
			ResetExtensionFlags();
			FModeZSupported = false;
			int Code = SendCmd("FEAT", __Global.FeatAccCodes);
			if (Code != 211)
				return;
			ApplyFeatures(FLastGotString);
		}

		protected internal void ApplyFeatures(string Reply)
		{
			string[] Lines = (Reply ?? "").Replace("\r", "").Split('\n');
			for (int i = 1; i < Lines.Length; i++)
			{
				string L = Lines[i];
				if (L.Length < 2 || L[0] != ' ')
					continue;
				string F = L.Trim().ToUpperInvariant();
				string Name = F;
				int Sp = F.IndexOf(' ');
				if (Sp >= 0)
					Name = F.Substring(0, Sp);
				switch (Name)
				{
					case "SIZE": FExtSIZESupported = true; break;
					case "REST": FExtRESTSupported = true; break;
					case "MLST": case "MLSD": FExtMLSTSupported = true; break;
					case "MDTM": FExtMDTMSupported = true; break;
					case "MFMT": FExtMFMTSupported = true; break;
					case "XCRC": FExtXCRCSupported = true; break;
					case "XMD5": FExtXMD5Supported = true; break;
					case "XSHA1": FExtXSHA1Supported = true; break;
					case "HOST": FExtHOSTSupported = true; break;
					case "UTF8": FExtOPTSUTF8Supported = true; break;
					case "MODE":
						if (F == "MODE Z")
							FModeZSupported = true;
						break;
				}
			}
		}

		protected internal void SetModeZ(bool Value)
		{
			FModeZ = Value;
			if (FActive && (FFTPState == __Global.fsLoggedIn) && FModeZSupported)
				ApplyModeZ(Value);
		}

		/// <summary>MODE Z / MODE S; a server that refuses Z (504, 501) counts as not supporting it.</summary>
		private void ApplyModeZ(bool Value)
		{
			int Code = SendCmd(Value ? "MODE Z" : "MODE S", __Global.ModeZAccCodes);
			if (Value && Code != 200)
				FModeZSupported = false;
			FModeZSet = Value && (Code == 200);
		}

		#endregion

		#region Control channel TLS

		/// <summary>Starts TLS on the control connection right after the TCP connect (implicit FTPS).</summary>
		protected internal bool EstablishImplicitSession()
		{
			return EstablishSecureSession();
		}

		/// <summary>
		/// TLS handshake on the control connection; the raw records go through SendViaProxy and
		/// ReceiveViaProxy. Commands and replies go through the TLS client afterwards (FState 1).
		/// </summary>
		protected internal bool EstablishSecureSession()
		{
			FErrorOccuredC = false;
			FLastTLSError = 0;
			FRecvBufferC = SBUtils.__Global.EmptyArray();
			PrepareCtlClient(FClient);
			FClient.Enabled = true;
			if (FUseSSLSessionResumption && FClient.CanResume)
				FClient.Resume();
			else
				FClient.Open();
			uint Start = SBUtils.__Global.GetTickCount();
			while (!FClient.Active && !FErrorOccuredC)
			{
				if ((SocketTimeout > 0) && (SBUtils.__Global.TickDiff(Start, SBUtils.__Global.GetTickCount()) >= (uint)SocketTimeout))
				{
					FLastTLSError = 73730;
					break;
				}
				DataAvailable(false);
			}
			if (FClient.Active)
			{
				FState = (short)__Global.fsEncrypted;
				return true;
			}
			return false;
		}

		/// <summary>One pull of raw control bytes into the TLS client (AllowZero: do not wait).</summary>
		protected internal void DataAvailable(bool AllowZero)
		{
			FAllowZeroC = AllowZero;
			FClient.DataAvailable();
		}

		/// <summary>The same for the data channel's TLS client.</summary>
		protected internal void DataAvailableD(bool AllowZero)
		{
			FAllowZeroD = AllowZero;
			FDataClient.DataAvailable();
		}

		protected internal void HandleSecureClientSend(object Sender, byte[] Buffer)
		{
			SendViaProxy(true, Buffer);
		}

		protected internal void HandleSecureClientReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int Received = 0;
			ReceiveViaProxy(true, ref Buffer, MaxSize, FAllowZeroC, ref Received);
			Written = Received;
		}

		protected internal void HandleSecureClientData(object Sender, byte[] Buffer)
		{
			AppendBytes(ref FRecvBufferC, Buffer);
		}

		protected internal void HandleSecureClientOpenConnection(object Sender)
		{
			FEvtOriginatesFromDataChannel = false;
		}

		/// <summary>
		/// The peer ended the control TLS session. Expected after CCC (FIgnoreSSLClose); otherwise
		/// the control channel can no longer be read.
		/// </summary>
		protected internal void HandleSecureClientCloseConnection(object Sender, TSBCloseReason CloseReason)
		{
			if (!FIgnoreSSLClose)
				FErrorOccuredC = true;
		}

		protected internal void HandleSecureClientSendD(object Sender, byte[] Buffer)
		{
			SendViaProxy(false, Buffer);
		}

		protected internal void HandleSecureClientReceiveD(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			int Received = 0;
			ReceiveViaProxy(false, ref Buffer, MaxSize, FAllowZeroD, ref Received);
			Written = Received;
		}

		protected internal void HandleSecureClientDataD(object Sender, byte[] Buffer)
		{
			AppendBytes(ref FRecvBufferD, Buffer);
		}

		protected internal void HandleSecureClientOpenConnectionD(object Sender)
		{
			FEvtOriginatesFromDataChannel = true;
		}

		/// <summary>close_notify on the data channel ends the transfer's data.</summary>
		protected internal void HandleSecureClientCloseConnectionD(object Sender, TSBCloseReason CloseReason)
		{
			FSSLClosedGracefullyD = true;
			FEODOccuredD = true;
		}

		/// <summary>
		/// Both channels ask the OnCertificateValidate handler; with no handler assigned the
		/// certificate is refused with an error rather than accepted silently.
		/// </summary>
		protected internal void HandleSecureClientCertificateValidate(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			DoCertificateValidate(false, X509Certificate, ref Validity, ref Reason);
		}

		protected internal void HandleSecureClientCertificateValidateD(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			DoCertificateValidate(true, X509Certificate, ref Validity, ref Reason);
		}

		private void DoCertificateValidate(bool DataChannel, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			FEvtOriginatesFromDataChannel = DataChannel;
			Validity = SBX509.TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FOnCertificateValidate == null)
				throw new EElFTPSError(73740, __Global.SUnassignedValidationHandler);
			FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
		}

		protected internal void HandleSecureClientCertificateNeededEx(object Sender, ref SBX509.TElX509Certificate Certificate)
		{
			FEvtOriginatesFromDataChannel = false;
			if (FOnCertificateNeededEx != null)
				FOnCertificateNeededEx(this, ref Certificate);
		}

		protected internal void HandleSecureClientCertificateNeededExD(object Sender, ref SBX509.TElX509Certificate Certificate)
		{
			FEvtOriginatesFromDataChannel = true;
			if (FOnCertificateNeededEx != null)
				FOnCertificateNeededEx(this, ref Certificate);
		}

		/// <summary>
		/// A fatal TLS error marks its channel failed (the wait loops end on it) and is kept for
		/// RaiseTLSDrivenError; every error goes to OnSSLError.
		/// </summary>
		protected internal void HandleSecureClientError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			bool DataChannel = (Sender != null) && (Sender == FDataClient);
			FEvtOriginatesFromDataChannel = DataChannel;
			if (Fatal)
			{
				FLastTLSError = ErrorCode;
				if (DataChannel)
					FErrorOccuredD = true;
				else
					FErrorOccuredC = true;
			}
			if (FOnSSLError != null)
				FOnSSLError(this, ErrorCode, Fatal, Remote);
		}

		protected internal void DoCertificateStatus(object Sender, TSBCertificateStatusType StatusType, SBLists.ArrayList Data)
		{
			FEvtOriginatesFromDataChannel = (Sender != null) && (Sender == FDataClient);
			if (FOnCertificateStatus != null)
				FOnCertificateStatus(this, StatusType, Data);
		}

		protected internal void DoKeyNeeded(object Sender, string Hint, ref byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			FEvtOriginatesFromDataChannel = (Sender != null) && (Sender == FDataClient);
			if (FOnKeyNeeded != null)
				FOnKeyNeeded(this, Hint, ref Identity, ref Key, ref CipherSuite);
		}

		protected internal void DoExtensionsReceived(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			FEvtOriginatesFromDataChannel = (Sender != null) && (Sender == FDataClient);
			if (FOnExtensionsReceived != null)
				FOnExtensionsReceived(this, Disposition);
		}

		protected internal void DoExtensionsPrepared(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			FEvtOriginatesFromDataChannel = (Sender != null) && (Sender == FDataClient);
			if (FOnExtensionsPrepared != null)
				FOnExtensionsPrepared(this, Disposition);
		}

		protected internal void DoRenegotiationRequest(object Sender, ref bool Allow)
		{
			if (FOnRenegotiationRequest != null)
				FOnRenegotiationRequest(this, (Sender != null) && (Sender == FDataClient), ref Allow);
		}

		protected internal void DoRemoteSign(object Sender, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
				FOnRemoteSign(this, (Sender != null) && (Sender == FDataClient), KeyMaterial, Crypto, Hash, ref SignedHash);
		}

		protected internal void DoCertValidatorPrepared(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			FEvtOriginatesFromDataChannel = (Sender != null) && (Sender == FDataClient);
			if (FOnCertValidatorPrepared != null)
				FOnCertValidatorPrepared(this, ref CertValidator, Cert);
		}

		protected internal void DoCertValidatorFinished(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			FEvtOriginatesFromDataChannel = (Sender != null) && (Sender == FDataClient);
			if (FOnCertValidatorFinished != null)
				FOnCertValidatorFinished(this, CertValidator, Cert, ref Validity, ref Reason);
		}

		/// <summary>
		/// CCC (RFC 4217 12.3): after the 200 reply the control channel goes back to plain text;
		/// GracefulSSLClosure sends close_notify first, otherwise the TLS layer is just dropped.
		/// </summary>
		public void ClearCommandChannel(bool GracefulSSLClosure)
		{
			if (FState != __Global.fsEncrypted)
				return;
			SendCmd("CCC", __Global.CCCAccCodes);
			FIgnoreSSLClose = true;
			try
			{
				if (GracefulSSLClosure)
					FClient.Close(false);
			}
			finally
			{
				FIgnoreSSLClose = false;
			}
			FState = (short)__Global.fsPlain;
			FRecvBufferC = SBUtils.__Global.EmptyArray();
		}

		#endregion

		#region Reply engine

		/// <summary>
		/// Sends one command line (the remote charset, CRLF) and returns the code of its reply. A
		/// reply not among AccCodes raises EElFTPSUnacceptedReplyError whose ErrorCode is the reply
		/// code; an empty AccCodes accepts any reply.
		/// </summary>
		public int SendCmd(string Cmd, short[] AccCodes)
		{
			if (!FActive)
				throw new EElFTPSError(__Global.SConnNotPresent);
			byte[] Line = ConvertToRemoteEncoding(Cmd);
			if (FOnControlSend != null)
				FOnControlSend(this, Line);
			if (FOnControlSendAsString != null)
				FOnControlSendAsString(this, Cmd);
			byte[] Buf = new byte[Line.Length + 2];
			SBUtils.__Global.SBMove(Line, 0, Buf, 0, Line.Length);
			Buf[Line.Length] = 13;
			Buf[Line.Length + 1] = 10;
			SendEnc(true, Buf);
			short Code = GetReply(true, 0);
			if ((AccCodes != null) && (AccCodes.Length > 0) && !CheckReply(Code, AccCodes))
			{
				string Verb = Cmd ?? "";
				int Sp = Verb.IndexOf(' ');
				if (Sp > 0)
					Verb = Verb.Substring(0, Sp);
				throw new EElFTPSUnacceptedReplyError(Code, __Global.SUnacceptedReplyCodeCmd, (int)Code, Verb);
			}
			return Code;
		}

		/// <summary>True when Code is listed in AccCodes, or AccCodes holds the "any" code 999.</summary>
		protected internal bool CheckReply(short Code, short[] AccCodes)
		{
			if (AccCodes == null)
				return false;
			for (int i = 0; i < AccCodes.Length; i++)
			{
				if ((AccCodes[i] == Code) || (AccCodes[i] == 999))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Takes one complete reply off the control input buffer: a single line "ddd text", or a
		/// multi-line reply "ddd-..." up to the line that starts with the same code and a space
		/// (RFC 959 4.2). S is the whole reply text, line ends included. False: not complete yet.
		/// </summary>
		protected internal bool ReadReply(ref string S)
		{
			int Len = (FInBuffer == null) ? 0 : FInBuffer.Length;
			int LineStart = 0;
			int End = -1;
			string Code = null;
			while (LineStart < Len)
			{
				int Lf = Array.IndexOf(FInBuffer, (byte)10, LineStart);
				if (Lf < 0)
					break;
				int LineLen = Lf - LineStart;
				if (Code == null)
				{
					if (LineLen >= 3)
					{
						Code = Encoding.ASCII.GetString(FInBuffer, LineStart, 3);
						if ((LineLen == 3) || (FInBuffer[LineStart + 3] != (byte)'-') || (LineLen > 3 && FInBuffer[LineStart + 3] == 13))
						{
							End = Lf + 1;
							break;
						}
					}
					else
					{
						// A line too short to carry a code is a reply of its own, which GetReply
						// then refuses as invalid.
						End = Lf + 1;
						break;
					}
				}
				else if ((LineLen >= 4) && (Encoding.ASCII.GetString(FInBuffer, LineStart, 3) == Code) && (FInBuffer[LineStart + 3] == (byte)' '))
				{
					End = Lf + 1;
					break;
				}
				else if ((LineLen == 3 || (LineLen == 4 && FInBuffer[LineStart + 3] == 13)) && (Encoding.ASCII.GetString(FInBuffer, LineStart, 3) == Code))
				{
					End = Lf + 1;
					break;
				}
				LineStart = Lf + 1;
			}
			if (End < 0)
				return false;
			byte[] Reply = SBUtils.__Global.CloneArray(FInBuffer, 0, End);
			FInBuffer = SBUtils.__Global.CloneArray(FInBuffer, End, Len - End);
			S = ConvertFromRemoteEncoding(Reply);
			if (FOnControlReceive != null)
				FOnControlReceive(this, Reply);
			if (FOnControlReceiveAsString != null)
				FOnControlReceiveAsString(this, S);
			return true;
		}

		/// <summary>
		/// Reads what the control channel has into the reply buffer. Force makes it one attempt that
		/// may bring nothing (no waiting beyond the poll interval); otherwise it waits, and a channel
		/// that brings nothing (closed, timed out or failed) raises an error.
		/// </summary>
		protected internal void ReadFromCtl(bool Force)
		{
			byte[] Buf = new byte[(FFTPTextBufferSize > 0) ? FFTPTextBufferSize : 8192];
			int Received = 0;
			if (!Force)
				FErrorOccuredC = false;
			else if ((FState == __Global.fsPlain) && (FCtlPollInterval > 0))
				FSocket.CanReceive(Math.Min(FCtlPollInterval, 50));
			int R = ReceiveEnc(true, ref Buf, Force, ref Received);
			if (Received > 0)
			{
				byte[] Chunk = SBUtils.__Global.CloneArray(Buf, 0, Received);
				AppendBytes(ref FInBuffer, Chunk);
				return;
			}
			if (Force)
				return;
			if (FSocket.State != TSBSocketState.ssConnected || R != 0)
				throw new EElFTPSError(__Global.SB_FTPS_ERROR_CONTROL_CHANNEL_HANGUP, "Control channel closed by the server");
			throw new EElFTPSError(__Global.SB_FTPS_ERROR_CONTROL_CHANNEL_NO_DATA, __Global.STimeout);
		}

		/// <summary>
		/// A reply that comes while the client waits for the data connection: its code goes to
		/// FAsyncReply; Cancel when FAsyncCodes lists the acceptable codes and this is not one.
		/// </summary>
		protected internal void HandleCtlSocketReply(object Sender, TElSocket Socket, int Timeout, ref bool Cancel)
		{
			short Code = GetReply(false, Timeout);
			if (Code == 0)
				return;
			FAsyncReply = Code;
			if ((FAsyncCodes != null) && (FAsyncCodes.Length > 0) && !CheckReply(Code, FAsyncCodes))
				Cancel = true;
		}

		/// <summary>Quotes a command parameter as QuoteParameters says (pqmWithSpace: only when it has a space).</summary>
		public string QuoteParams(string Param)
		{
			if (Param == null)
				Param = "";
			switch (FParamQuoteMode)
			{
				case TSBParamQuoteMode.pqmAll:
					return FParamQuoteChar + Param + FParamQuoteChar;
				case TSBParamQuoteMode.pqmWithSpace:
					if (Param.IndexOf(' ') >= 0)
						return FParamQuoteChar + Param + FParamQuoteChar;
					return Param;
				default:
					return Param;
			}
		}

		#endregion

		#region Text helpers

		protected internal static void AppendBytes(ref byte[] Target, byte[] Data)
		{
			int Add = (Data == null) ? 0 : Data.Length;
			if (Add == 0)
				return;
			int Old = (Target == null) ? 0 : Target.Length;
			byte[] N = new byte[Old + Add];
			if (Old > 0)
				Buffer.BlockCopy(Target, 0, N, 0, Old);
			Buffer.BlockCopy(Data, 0, N, Old, Add);
			Target = N;
		}

		/// <summary>Index of the first B1 B2 pair within the first Len bytes, or -1.</summary>
		protected internal static int FindBytePair(byte[] Data, int Len, byte B1, byte B2)
		{
			if (Data == null)
				return -1;
			Len = Math.Min(Len, Data.Length);
			for (int i = 0; i < Len - 1; i++)
			{
				if ((Data[i] == B1) && (Data[i + 1] == B2))
					return i;
			}
			return -1;
		}

		/// <summary>A copy of the first Len bytes.</summary>
		protected internal static byte[] ExtractBytes(byte[] Data, int Len)
		{
			if (Data == null || Len <= 0)
				return SBUtils.__Global.EmptyArray();
			return SBUtils.__Global.CloneArray(Data, 0, Math.Min(Len, Data.Length));
		}

		/// <summary>Remote text to a string: through the remote charset when set, else UTF-8 (RFC 2640).</summary>
		protected internal string ConvertFromRemoteEncoding(byte[] Data)
		{
			if (Data == null)
				Data = SBUtils.__Global.EmptyArray();
			if (FRemoteEncodingToLocal != null)
			{
				string Result;
				FRemoteEncodingToLocal.ConvertToUnicode(Data, out Result, 0);
				return Result;
			}
			return Encoding.UTF8.GetString(Data);
		}

		protected internal byte[] ConvertToRemoteEncoding(string S)
		{
			if (S == null)
				S = "";
			if (FRemoteEncodingFromLocal != null)
			{
				byte[] Result;
				FRemoteEncodingFromLocal.ConvertFromUnicode(S, out Result, 0);
				return Result;
			}
			return Encoding.UTF8.GetBytes(S);
		}

		protected internal void SetRemoteCharset(string Value)
		{
			if (SBStrUtils.__Global.StringIsEmpty(Value))
			{
				object Obj = FRemoteEncodingToLocal;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FRemoteEncodingToLocal = null;
				Obj = FRemoteEncodingFromLocal;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FRemoteEncodingFromLocal = null;
				FRemoteCharset = "";
				return;
			}
			if (FRemoteEncodingToLocal == null)
			{
				FRemoteEncodingToLocal = new SBChSConv.TPlConverter();
				FRemoteEncodingFromLocal = new SBChSConv.TPlConverter();
				FRemoteEncodingToLocal.DstCharsetName = "unicode";
				FRemoteEncodingFromLocal.SrcCharsetName = "unicode";
			}
			FRemoteCharset = Value;
			FRemoteEncodingToLocal.SrcCharsetName = Value;
			FRemoteEncodingFromLocal.DstCharsetName = Value;
		}

		/// <summary>MODE Z output of a binary read: collected in FZlibSpool.</summary>
		protected internal bool ZlibOutputFunc(byte[] Buffer, int Size, object Param)
		{
			if (Size > 0)
				AppendBytes(ref FZlibSpool, SBUtils.__Global.CloneArray(Buffer, 0, Size));
			return true;
		}

		/// <summary>MODE Z output of a text read: appended to the line buffer.</summary>
		protected internal bool ZlibOutputFuncText(byte[] Buffer, int Size, object Param)
		{
			if (Size <= 0)
				return true;
			int Need = FZTextBufferLen + Size;
			if (((FZTextBuffer == null) ? 0 : FZTextBuffer.Length) < Need)
				SBUtils.__Global.SetLength(ref FZTextBuffer, Need);
			SBUtils.__Global.SBMove(Buffer, 0, FZTextBuffer, FZTextBufferLen, Size);
			FZTextBufferLen = Need;
			return true;
		}

		#endregion

		#region Passive / active addresses

		/// <summary>
		/// 227 reply (RFC 959): the six numbers h1,h2,h3,h4,p1,p2 after the code, in parentheses or
		/// not; host h1.h2.h3.h4, port p1*256+p2.
		/// </summary>
		protected internal void ParsePasvReply(ref string Host, ref int Port)
		{
			string S = FLastGotString ?? "";
			int i = (S.Length > 3) ? 4 : S.Length;
			while (i < S.Length)
			{
				if (char.IsDigit(S[i]))
				{
					int j = i;
					int[] N = new int[6];
					int k = 0;
					bool Ok = true;
					while (k < 6)
					{
						int Start = j;
						int V = 0;
						while (j < S.Length && char.IsDigit(S[j]) && j - Start < 4)
						{
							V = V * 10 + (S[j] - '0');
							j++;
						}
						if (j == Start || V > 255)
						{
							Ok = false;
							break;
						}
						N[k++] = V;
						if (k < 6)
						{
							if (j < S.Length && S[j] == ',')
								j++;
							else
							{
								Ok = false;
								break;
							}
						}
					}
					if (Ok)
					{
						Host = N[0] + "." + N[1] + "." + N[2] + "." + N[3];
						Port = N[4] * 256 + N[5];
						return;
					}
					while (i < S.Length && char.IsDigit(S[i]))
						i++;
				}
				else
					i++;
			}
			throw new EElFTPSUnacceptedReplyError(__Global.SB_FTPS_ERROR_INVALID_REPLY, __Global.SInvalidReply);
		}

		/// <summary>229 reply (RFC 2428): "(|||port|)" with the delimiter the server chose.</summary>
		protected internal void ParseEPasvReply(ref string Host, ref int Port)
		{
			PrepareTransfer(ref Host, ref Port);
		}

		/// <summary>The PORT (h1,h2,h3,h4,p1,p2) or EPRT (|2|addr|port|) argument of the bound listener.</summary>
		protected internal void BruteGetAddressAndPortV1(ref string Address, ref int Port)
		{
			PrepareTransferExtended(ref Address, ref Port);
			Port = FDataSocket.BoundPort;
		}

		#endregion

		#region Data connection

		/// <summary>
		/// Opens the data connection for one transfer command and sends the command: passive
		/// mode connects first (PASV/EPSV address) and sets up TLS after the preliminary reply,
		/// active mode sends the command and then accepts the server's connection.
		/// </summary>
		protected internal void OpenDataChannel(string Cmd, short[] AccCodes)
		{
			try
			{
				if (FPassiveMode)
				{
					int Reply = ConnectDataViaProxy(FPasvHost, FPasvPort, AccCodes, false);
					if ((FDataSocket == null) || (FDataSocket.State != TSBSocketState.ssConnected))
					{
						if (Reply > 0)
							throw new EElFTPSError(115713, Reply, __Global.SDataConnWrongResponseError, new object[] { Reply });
						throw new EElFTPSError(10061, __Global.SDataConnError, new object[] { 10061 });
					}
					FAsyncReply = 0;
					SendCmd(Cmd, AccCodes);
					TuneSecureDataIfNeeded(true);
					if (FEncryptDataChannel && (FDataClient != null) && !FDataClient.Active)
					{
						if (FAsyncReply != 0)
							throw new EElFTPSError(115713, FAsyncReply, __Global.SDataConnWrongResponseError, new object[] { FAsyncReply });
						RaiseTLSDrivenError(__Global.SErrorSSLData);
					}
				}
				else
				{
					SendCmd(Cmd, AccCodes);
					ListenData();
				}
			}
			catch (Exception)
			{
				CloseDataConnection();
				throw;
			}
			FRecvBufferD = SBUtils.__Global.EmptyArray();
			FPendingKeepAliveReplies = 0;
			FLastKeepAliveTick = SBUtils.__Global.GetTickCount();
			if (FOnDataChannelSetup != null)
				FOnDataChannelSetup(this);
		}

		/// <summary>Closes the data connection and reads the transfer's final reply (226/250).</summary>
		protected internal void FinishTransfer()
		{
			CloseDataConnection();
			short Code = GetReply(true, 0);
			// Replies to keep-alive NOOPs may come before or after the transfer's own reply.
			while ((FPendingKeepAliveReplies > 0) && (Code == 200))
			{
				FPendingKeepAliveReplies--;
				Code = GetReply(true, 0);
			}
			for (; FPendingKeepAliveReplies > 0; FPendingKeepAliveReplies--)
				GetReply(true, 0);
			if (!CheckReply(Code, __Global.TransAccCodes))
				throw new EElFTPSUnacceptedReplyError(Code, __Global.SUnacceptedReply, (int)Code);
			FinishCompression();
		}

		// Keep-alive state of the running transfer: when the last one went out, and how many NOOP
		// replies are still to come.
		private uint FLastKeepAliveTick;
		private int FPendingKeepAliveReplies;

		/// <summary>
		/// During a long transfer, every TransferKeepAliveInterval seconds: a TLS heartbeat on the
		/// control connection when foTLSLayerKeepAlives is set and it is encrypted, else a NOOP whose
		/// reply is read with the transfer's final reply.
		/// </summary>
		protected internal void TransferKeepAlive()
		{
			if (FTransferKeepAliveInterval <= 0)
				return;
			uint Now = SBUtils.__Global.GetTickCount();
			if (SBUtils.__Global.TickDiff(FLastKeepAliveTick, Now) < (uint)FTransferKeepAliveInterval * 1000u)
				return;
			FLastKeepAliveTick = Now;
			if (((FOptions & __Global.foTLSLayerKeepAlives) != 0) && (FState == __Global.fsEncrypted))
			{
				FClient.SendKeepAlive();
				return;
			}
			byte[] Line = ConvertToRemoteEncoding("NOOP");
			if (FOnControlSend != null)
				FOnControlSend(this, Line);
			if (FOnControlSendAsString != null)
				FOnControlSendAsString(this, "NOOP");
			byte[] Buf = new byte[Line.Length + 2];
			SBUtils.__Global.SBMove(Line, 0, Buf, 0, Line.Length);
			Buf[Line.Length] = 13;
			Buf[Line.Length + 1] = 10;
			SendEnc(true, Buf);
			FPendingKeepAliveReplies++;
		}

		private void FinishCompression()
		{
			if (FZSendContextInitialized)
			{
				FZSendContextInitialized = false;
			}
			if (FZReceiveContextInitialized)
			{
				try
				{
					SBZlib.__Global.FinalizeDecompressionEx(ref FZReceiveContext);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
				FZReceiveContextInitialized = false;
			}
		}

		/// <summary>
		/// ABOR (RFC 959 4.1.3): the data connection is closed, then the replies are read: a 426/451
		/// for the broken transfer is followed by the ABOR answer (225/226); a transfer that ended
		/// anyway may leave its own 226 before it, which is read too.
		/// </summary>
		public void Abort()
		{
			CloseDataConnection();
			FinishCompression();
			int Code = SendCmd("ABOR", new short[0]);
			if ((Code == 426) || (Code == 451))
				Code = GetReply(true, 0);
			if (!CheckReply((short)Code, __Global.AborAccCodes))
				throw new EElFTPSUnacceptedReplyError(Code, __Global.SUnacceptedReply, Code);
			if (((FInBuffer != null) && (FInBuffer.Length > 0)) || ((FRecvBufferC != null) && (FRecvBufferC.Length > 0)) || FSocket.CanReceive(300))
			{
				try
				{
					GetReply(true, 0);
				}
				catch (EElFTPSError E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
		}

		/// <summary>
		/// Ends a transfer the client stopped (cancelled, or its byte range is complete): the data
		/// connection is closed and ABOR sent; the transfer's own reply (426, or 226 when it had
		/// completed) and the ABOR reply (225/226) both come (RFC 959 4.1.3), so both are read.
		/// </summary>
		protected internal void AbortTransfer()
		{
			CloseDataConnection();
			FinishCompression();
			int Pending = FPendingKeepAliveReplies;
			FPendingKeepAliveReplies = 0;
			SendCmd("ABOR", new short[0]);
			short Code = GetReply(true, 0);
			for (; Pending > 0; Pending--)
				Code = GetReply(true, 0);
			if (!CheckReply(Code, __Global.AborAccCodes))
				throw new EElFTPSUnacceptedReplyError(Code, __Global.SUnacceptedReply, (int)Code);
		}

		protected internal void DoProgress(long Total, long Current, ref bool Cancel)
		{
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			if (FOnProgressInternal != null)
				FOnProgressInternal(this, Total, Current, ref Cancel);
		}

		public event SBTypes.TSBProgressEvent OnProgressInternal
		{
			add { FOnProgressInternal = (SBTypes.TSBProgressEvent)Delegate.Combine(FOnProgressInternal, value); }
			remove { FOnProgressInternal = (SBTypes.TSBProgressEvent)Delegate.Remove(FOnProgressInternal, value); }
		}

		protected internal void DoInnerClientCreated(TElSimpleFTPSClient Client)
		{
			if (FOnInnerClientCreated != null)
				FOnInnerClientCreated(this, Client);
		}

		protected internal void DoInnerClientLoggedIn(TElSimpleFTPSClient Client)
		{
			if (FOnInnerClientLoggedIn != null)
				FOnInnerClientLoggedIn(this, Client);
		}

		protected internal void DoInnerClientDestroyed(TElSimpleFTPSClient Client)
		{
			if (FOnInnerClientDestroyed != null)
				FOnInnerClientDestroyed(this, Client);
		}

		protected internal void DoFileOperation(TSBFtpFileOperation Operation, string RemotePath, string LocalPath, ref bool Skip, ref bool Cancel)
		{
			if (FOnFileOperation != null)
				FOnFileOperation(this, Operation, RemotePath, LocalPath, ref Skip, ref Cancel);
		}

		protected internal void DoFileOperationResult(TSBFtpFileOperation Operation, string RemotePath, string LocalPath, int ErrorCode, string Comment, ref bool Cancel)
		{
			if (FOnFileOperationResult != null)
				FOnFileOperationResult(this, Operation, RemotePath, LocalPath, ErrorCode, Comment, ref Cancel);
		}

		#endregion
	}
}
