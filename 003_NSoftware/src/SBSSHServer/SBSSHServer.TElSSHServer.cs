/*
 * Handles the server side of an SSH connection at the byte level. AnalyseBuffer is called with
 * FInBuffer filled to FInBufferNeeded bytes. Depending on FServerState and FReceiveState, it
 * either looks for the client identification line, parses a packet header, or verifies, decrypts
 * and dispatches a whole packet, and then sets how many bytes to wait for next. Once the client
 * line is parsed, it starts key exchange through SSH2SendKexInit. SendIdentificationString builds
 * and sends the server's version line, and SSH2SendOnTransportLayer frames a payload placed at
 * offset 5 of FOutBuffer with length, padding, encryption and MAC. Closing a tunnel either sends
 * the channel's final messages or defers them while buffered data remains.
 */
using System;
using System.Security.Cryptography;
using SBUtils;
using SBTypes;
using SBConstants;
using SBRandom;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBDSAObfuscation;
using SBECObfuscation;
using SBRSAObfuscation;
using SBSSHKeyStorage;
using SBSSHCommon;
using SBVariantMapInterface;
using SBSimpleVariantMap;
using SBSSHConstants;
using SBSSHExtensionList;
using SBLists;
using SBStrUtils;
using SBSSHTypes;
using SBSSHTerm;
using SBBaseClasses;
using SBStringList;
using SBDumper;
namespace SBSSHServer
{
	public partial class TElSSHServer : SBSSHCommon.TElSSHClass
	{
		protected internal string FClientCloseReason = "";
		protected internal bool FAfterSendKexInit;

		protected internal byte[] FClientSoftwareName;
		protected internal byte[] FChangePwdPrompt = new byte[16];
		protected internal int dhNMi;
		protected internal int dhNMa;
		protected internal int dhN;
		protected internal bool FOldGexUsed;
		protected internal string FKexLines;
		protected internal TSSHServerState FServerState;
		protected internal TSSHServerProtService FActiveService;
		protected internal TSSHAuthAttemptEvent FOnAuthAttempt;
		protected internal SBSSHCommon.TSSHAuthenticationFailedEvent FOnAuthFailed;
		protected internal SBSSHCommon.TSSHAuthenticationSucceededEvent FOnAuthSucceeded;
		protected internal TSSHAuthBannerEvent FOnAuthBanner;
		protected internal TSSHAuthPasswordEvent FOnAuthPassword;
		protected internal TSSHAuthPasswordChangeEvent FOnAuthPasswordChange;
		protected internal TSSHAuthPublicKeyEvent FOnAuthPublicKey;
		protected internal TSSHAuthHostbasedEvent FOnAuthHostbased;
		protected internal TSSHAuthKeyboardEvent FOnAuthKeyboard;
		protected internal TSSHAuthKeyboardResponseEvent FOnAuthKeyboardResponse;
		protected internal TSSHFurtherAuthNeededEvent FOnFurtherAuthNeeded;
		protected internal TSSHBeforeOpenSessionEvent FOnBeforeOpenSession;
		protected internal TSSHBeforeOpenShellEvent FOnBeforeOpenShell;
		protected internal TSSHBeforeOpenCommandEvent FOnBeforeOpenCommand;
		protected internal TSSHBeforeOpenSubsystemEvent FOnBeforeOpenSubsystem;
		protected internal TSSHBeforeOpenClientForwardingEvent FOnBeforeOpenClientForwarding;
		protected internal TSSHBeforeOpenX11ForwardingEvent FOnBeforeOpenX11Forwarding;
		protected internal TSSHOpenSessionEvent FOnOpenSession;
		protected internal TSSHOpenShellEvent FOnOpenShell;
		protected internal TSSHOpenCommandEvent FOnOpenCommand;
		protected internal TSSHOpenSubsystemEvent FOnOpenSubsystem;
		protected internal TSSHOpenClientForwardingEvent FOnOpenClientForwarding;
		protected internal TSSHOpenServerForwardingEvent FOnOpenServerForwarding;
		protected internal TSSHOpenX11ForwardingEvent FOnOpenX11Forwarding;
		protected internal TSSHServerForwardingFailedEvent FOnServerForwardingFailed;
		protected internal TSSHServerForwardingRequestEvent FOnServerForwardingRequest;
		protected internal TSSHServerForwardingCancelEvent FOnServerForwardingCancel;
		protected internal TSSHX11ForwardingRequestEvent FOnX11ForwardingRequest;
		protected internal TSSHTerminalRequestEvent FOnTerminalRequest;
		protected internal TSSHSpecialMessageEvent FOnSpecialMessageReceived;
		protected internal TSSHEnvironmentVariableReceivedEvent FOnEnvironmentVariableReceived;
		protected internal int FDebugLevel = 1;
		protected internal TElStringList FPassedKeys;
		protected internal TElStringList FKeyboardRequests;
		protected internal ArrayList FChannelPool;
		protected internal TElStringList FAllowedSubsystems;
		protected internal ArrayList FAllowedServerForwardings;
		protected internal TElSSHCustomKeyStorage FKexKeyStorage;
		/// <summary>
		/// Both indexes start at -1, which lies outside any valid list position.
		/// </summary>
		protected internal int FKexKeyIndex = -1;
		protected internal int FAuthKeyIndex = -1;
		protected internal TElTerminalInfo FTermInfo = new TElTerminalInfo();
		protected internal bool FZlibInitialized = false;
		protected internal byte[] FDecompressionBuffer = new byte[2048];
		protected internal bool FIgnoreNextKexPacket = false;
		protected internal bool FRenegotiating = false;
		protected internal bool FNegotiationInProgress = false;
		protected internal bool FKexInitSent = false;
		protected internal Object FPendingKeys = null;
		protected internal TSBSSHBannerSendStage FBannerSendStage = TSBSSHBannerSendStage.bssBeforeAuth;
		protected internal bool FObfuscationSeedReceived = false;
		protected internal bool FObfuscationInitialized = false;
		protected internal bool FObfuscationFailed = false;
		protected internal bool FClientSupportsExtensions = false;
		protected internal bool FExtensionsSent = false;
		protected internal TSBSSHAuthOrder FAuthOrder;
		protected internal int[] FAuthPriorities;
		protected internal int FDefaultWindowSize = 0;
		protected internal int FMinWindowSize = 0;
		protected internal byte[] FClientIV;
		protected internal byte[] FServerIV;
		protected internal UInt32 FClientCounterLow = 0;
		protected internal UInt32 FClientCounterHigh = 0;
		protected internal bool FClientCounterSet = false;
		protected internal UInt32 FServerCounterLow = 0;
		protected internal UInt32 FServerCounterHigh = 0;
		protected internal bool FServerCounterSet = false;
		protected internal SBSSHServer.TElSSHServerAdditionalSettings FAdditionalSettings;


		/// <summary>
		/// Each branch consumes the FInBufferIndex bytes held in FInBuffer and resets
		/// FInBufferIndex and FInBufferNeeded, so the caller knows how much to read next. The three
		/// phases are the identification line, the packet header and the packet body.
		/// </summary>
		protected internal void AnalyseBuffer()
		{
			int i;
			int j;
			int k;
			int r;
			byte[] mac = null;
			bool error = false;
			if (FObfuscateHandshake && (!FObfuscationSeedReceived))
			{
				if (!FObfuscationFailed)
					ParseObfuscationSeed();
				else
				{
					FInBufferIndex = 0;
					FInBufferNeeded = 16;
				}
				return;
			}
			// Until the identification line has been received, buffered bytes are scanned from the
			// start for a line feed (10).
			if (FServerState != TSSHServerState.ssIdentificationLineReceived)
			{
				Int32 tempForLimit1 = (Int32)(FInBufferIndex - 1);
				for (i = 0; i <= tempForLimit1; i++)
				{
					j = i;
					if (FObfuscateHandshake && (j >= FInBufferDeobfuscatedBytes))
					{
						DeobfuscateInput(FInBuffer, j, 1);
						FInBufferDeobfuscatedBytes = j + 1;
					}
					if (FInBuffer[j] == 10)
					{
						// A complete line where MemPos does not report the identifier at position
						// 0 is dropped, and reading starts over with room for up to 255 bytes.
						// Lines that precede the version line are skipped this way.
						k = SBStrUtils.__Global.MemPos((byte[])SBSSHConstants.__Global.SSH_IDENTIFIER, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_IDENTIFIER), FInBuffer, j);
						if (k != 0)
						{
							FInBufferNeeded = 255;
							FInBufferIndex = 0;
							return;
						}
						// The length passed leaves out a carriage return before the line feed, so
						// a line ending in CR LF and one ending in LF alone give the same text.
						if ((j > 0) && (FInBuffer[j - 1] != 13))
							ParseClientIdentificationString(FInBuffer, j);
						else
							ParseClientIdentificationString(FInBuffer, j - 1);
						FServerState = TSSHServerState.ssIdentificationLineReceived;
						// Key exchange is started only if parsing the client line recorded no
						// error.
						if (FLastError == 0)
						{
							SSH2SendKexInit();
						}
						// Bytes after the line feed already belong to binary packets. They are
						// moved to FInSpool and replayed through DataAvailable once the receive
						// state expects an 8-byte packet header.
						j++;
						if (FInBufferIndex > j)
						{
							SBUtils.__Global.SetLength(ref FInSpool, FInBufferIndex - j);
							SBUtils.__Global.SBMove(FInBuffer, j, FInSpool, 0, (FInBufferIndex - j));
						}
						FReceiveState = TSSHReceiveState.rsRecordHeaderWanted;
						FInBufferIndex = 0;
						FInBufferNeeded = 8;
						if (FObfuscatePackets)
						{
							FInBufferDeobfuscatedBytes = 0;
						}
						// The replay stops as soon as an error is recorded or the spool is
						// drained.
						while (((FInSpool != null) ? FInSpool.Length : 0) > 0 && (FLastError == 0))
							DataAvailable();
						return;
					}
				}
				// With no line feed found yet, the connection is closed with error 1 in two cases:
				// at least 4 bytes are buffered and MemPos reports the identifier absent, or 255
				// bytes have arrived without a line end.
				if ((FInBufferIndex >= 4) && (SBStrUtils.__Global.MemPos((byte[])SBSSHConstants.__Global.SSH_IDENTIFIER, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_IDENTIFIER), FInBuffer, FInBufferIndex) < 0))
				{
					DoError(1);
					DoCloseConnection();
					return;
				}
				if (FInBufferIndex >= 255)
				{
					DoError(1);
					DoCloseConnection();
				}
				return;
			}
			else if (FReceiveState == TSSHReceiveState.rsRecordHeaderWanted)
			{
				// The state switches first, so the next call treats the buffer as a packet body.
				FReceiveState = TSSHReceiveState.rsRecordWanted;
				if (FObfuscatePackets)
				{
					DeobfuscateInput(FInBuffer, FInBufferDeobfuscatedBytes, FInBufferIndex - FInBufferDeobfuscatedBytes);
					FInBufferDeobfuscatedBytes = FInBufferIndex;
				}
				SSH2ParseTransportLayerHeader(FInBuffer, FInBufferIndex);
			}
			else if (FReceiveState == TSSHReceiveState.rsRecordWanted)
			{
				if (FObfuscatePackets)
				{
					DeobfuscateInput(FInBuffer, FInBufferDeobfuscatedBytes, FInBufferIndex - FInBufferDeobfuscatedBytes);
					FInBufferDeobfuscatedBytes = FInBufferIndex;
				}
				if (FSSH2State == TSBSSHState.ssEstablished)
				{
					// For MAC codes 19 and 20, the MAC is checked before decryption, over
					// FPreDecryptedBuf and the still-encrypted body. The MAC is taken from the
					// last digest-size bytes of FInBuffer.
					if ((FSSH2Params.MacAlgorithmCS == 19) || (FSSH2Params.MacAlgorithmCS == 20))
					{
						// If fewer bytes than one digest arrived, the index is raised to the
						// digest size only so the copy below stays in range. Error is already set,
						// so the packet is rejected.
						if ((FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]) < 0)
						{
							error = true;
							FInBufferIndex = SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)];
						}
						SBUtils.__Global.SetLength(ref mac, SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]);
						SBUtils.__Global.SBMove(FInBuffer, (FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]), mac, 0, SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]);
						if (!SSH2ValidateMAC(FPreDecryptedBuf, ((FPreDecryptedBuf != null) ? FPreDecryptedBuf.Length : 0), FInBuffer, FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)], mac))
						{
							error = true;
						}
					}
					if (error)
					{
						DoError(105);
						CloseByError(5, "Invalid MAC");
						return;
					}
					SBUtils.__Global.ReleaseArray(ref FPreDecryptedBuf);
					// For encryption codes 31 to 36, everything after FInBufferOffset is
					// decrypted. For other codes, the trailing MAC bytes are kept out of
					// decryption.
					if ((FSSH2Params.EncryptionAlgorithmCS == 31) || (FSSH2Params.EncryptionAlgorithmCS == 32) || (FSSH2Params.EncryptionAlgorithmCS == 33) || (FSSH2Params.EncryptionAlgorithmCS == 34) || (FSSH2Params.EncryptionAlgorithmCS == 35) || (FSSH2Params.EncryptionAlgorithmCS == 36))
					{
						r = FInBufferIndex - FInBufferOffset;
					}
					else
					{
						r = FInBufferIndex - FInBufferOffset - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)];
					}
					if (!SSH2DecryptPacket(FInBuffer, FInBufferOffset, ref FInBuffer, FInBufferOffset, r))
						error = true;
					// MAC codes 4 and 16 to 20 skip this check. Any other code is checked after
					// decryption, over FInBufferHeader plus the body decrypted in place in
					// FInBuffer.
					if ((FSSH2Params.MacAlgorithmCS != 4) && (FSSH2Params.MacAlgorithmCS != 16) && (FSSH2Params.MacAlgorithmCS != 17) && (FSSH2Params.MacAlgorithmCS != 18) && (FSSH2Params.MacAlgorithmCS != 19) && (FSSH2Params.MacAlgorithmCS != 20))
					{
						if ((FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]) < 0)
						{
							error = true;
							FInBufferIndex = SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)];
						}
						try
            {
							SBUtils.__Global.SetLength(ref mac, SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]);
							SBUtils.__Global.SBMove(FInBuffer, (FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]), mac, 0, SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]);
							if (!SSH2ValidateMAC(FInBufferHeader, ((FInBufferHeader != null) ? FInBufferHeader.Length : 0), FInBuffer, FInBufferIndex - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)], mac))
                {
								error = true;
							}
						}
            finally
            {
							SBUtils.__Global.ReleaseArray(ref mac);
            }
					}

					// Any decryption or MAC failure closes the connection with reason 5 before the
					// payload is parsed.
					if (error)
					{
						DoError(105);
						CloseByError(5, "Invalid MAC");
						return;
					}
					// The length handed on is the received bytes minus padding and MAC, and codes
					// 16 to 18 drop one byte more. Example: 48 bytes received, padding 10 and a
					// 16-byte digest give 22, or 21 for codes 16 to 18.
					if ((FSSH2Params.MacAlgorithmCS == 16) || (FSSH2Params.MacAlgorithmCS == 17) || (FSSH2Params.MacAlgorithmCS == 18))
					{
						SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)] - 1);
					}
					else
					{
						SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize - SBSSHConstants.__Global.SSH2MacDigestSizes[(int)(FSSH2Params.MacAlgorithmCS)]);
					}
				}
				else
				{
					// Before the connection is established there is no MAC, so only the padding is
					// subtracted.
					SSH2ParseOnTransportLayer(FInBuffer, FInBufferIndex - FPaddingSize);
				}
				// This sets the size of the next header read. It is 4 bytes for encryption codes
				// 31 to 36 once established, and otherwise one cipher block of at least 8 bytes.
				// Example: a 16-byte block gives 16, and a block size of 0 gives 8.
				if ((FSSH2State == TSBSSHState.ssEstablished) && (FSSH2Params.EncryptionAlgorithmCS == 31 || FSSH2Params.EncryptionAlgorithmCS == 32 || FSSH2Params.EncryptionAlgorithmCS == 33 || FSSH2Params.EncryptionAlgorithmCS == 34 || FSSH2Params.EncryptionAlgorithmCS == 35 || FSSH2Params.EncryptionAlgorithmCS == 36))
				{
					FInBufferNeeded = 4;
				}
				else
				{
					FInBufferNeeded = __Global.Max(8, FSSH2Params.EncCSBlockSize);
				}
				FInBufferIndex = 0;
				if (FObfuscatePackets)
				{
					FInBufferDeobfuscatedBytes = 0;
				}
				FReceiveState = TSSHReceiveState.rsRecordHeaderWanted;
			}
		}
		

		/// <summary>
		/// The version line is built from FSoftwareName, cut at its first space and then at its
		/// first dash, prefixed with SSH_20_IDENTIFIER and capped at 253 bytes. FHandshakeParams
		/// keeps the line without its ending, while the sent copy has FServerNewLine appended.
		/// </summary>
		protected internal void SendIdentificationString()
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SendIdentificationString", "");
				DoDebug("Executing SendIdentificationString", 2);
			}
			// When GetTimeLen returns anything but 1, the configured name is replaced by a
			// formatted name that carries the value of GetRemainingDays.
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
				FSoftwareName = string.Format("SecureBlackbox_EVAL_expires_in_{0}_days", SBUtils.__Global.GetRemainingDays());
			byte[] raw = SBUtils.__Global.BytesOfString(FSoftwareName), tempv2;

			try
      {
				// Byte 32 is a space. For example, "Srv-1.0 beta" becomes "Srv-1.0" here and then
				// "Srv" after the dash cut.
				int pos = SBStrUtils.__Global.SBPos((
                          (byte) 32), raw);
				if (pos >= 0)
					raw = SBStrUtils.__Global.SBCopy(raw, 0, pos);
				pos = SBStrUtils.__Global.SBPos(SBConstants.__Global.DashByteArray, raw, 0);
				if (pos >= 0)
					raw = SBStrUtils.__Global.SBCopy(raw, 0, pos);
				tempv2 = raw;
				raw = SBUtils.__Global.SBConcatArrays((byte[])SBSSHConstants.__Global.SSH_20_IDENTIFIER, (byte[])tempv2);
				SBUtils.__Global.ReleaseArray(ref tempv2);
				if (((raw != null) ? raw.Length : 0) > 253)
					raw = SBStrUtils.__Global.Copy(raw, 0, 253);
				FHandshakeParams.ServerVersionString = raw;
				tempv2 = raw;
				raw = SBUtils.__Global.SBConcatArrays((byte[])tempv2, (byte[])FServerNewLine);
				SBUtils.__Global.ReleaseArray(ref tempv2);
				if (FObfuscatePackets)
					ObfuscateOutput(raw, 0, ((raw != null) ? raw.Length : 0));
				FServerState = TSSHServerState.ssIdentificationLineSent;
				DoSend(raw, ((raw != null) ? raw.Length : 0));
			}
			finally
      {
				SBUtils.__Global.ReleaseArray(ref raw);
			}
		}

		/// <summary>
		/// This forwards to SSH2CloseTunnel. The as-cast yields null for a tunnel that is not a
		/// TElSSHServerTunnelConnection.
		/// </summary>
		protected internal override void CloseTunnel(SBSSHCommon.TElSSHTunnelConnection Tunnel, bool FlushCachedData = false)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
				DoDebug("Executing CloseTunnel", 2);
			SSH2CloseTunnel((object)Tunnel as TElSSHServerTunnelConnection, FlushCachedData);
		}
		
		/// <summary>
		/// The tunnel closes at once when no flush is asked for or its window buffer is empty.
		/// Otherwise it is only marked CloseWhenDataIsSent, and nothing is sent now.
		/// </summary>
		protected internal void SSH2CloseTunnel(SBSSHServer.TElSSHServerTunnelConnection Tunnel, bool FlushCachedData)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2CloseTunnel", "");
				DoDebug("Executing SSH2CloseTunnel", 2);
			}
			if ((FlushCachedData == false) || (((TElSSHTunnelConnection)Tunnel).GetWindowBufferLength() == 0))
			{
				Tunnel.LocalChannelClosed = true;
				// Exit status takes priority, and an exit signal is sent only when no exit status
				// is to be returned. EOF is sent only if not already sent, and the close message
				// always goes last.
				if (Tunnel.ReturnExitStatus)
				{
					SSH2SendChannelExitStatus(Tunnel.RemoteChannel, ((TElSSHTunnelConnection)Tunnel).ExitStatus);
				}
				else if (Tunnel.ReturnExitSignal)
				{
					SSH2SendChannelExitSignal(Tunnel.RemoteChannel, ((TElSSHTunnelConnection)Tunnel).ExitSignal, ((TElSSHTunnelConnection)Tunnel).ExitMessage, false);
				}
				if (!Tunnel.EOFSent)
					SSH2SendChannelEOF(Tunnel.RemoteChannel);
				SSH2SendChannelClose(Tunnel.RemoteChannel);
			}
			else
			{
				Tunnel.CloseWhenDataIsSent = true;
			}
		}

		/// <summary>
		/// The payload must be at FOutBuffer[5..5+Size), with byte 5 as the message code. Bytes 0
		/// to 4 are filled here, and FOutBuffer needs room after the payload for the padding and
		/// the MAC.
		/// </summary>
		protected internal void SSH2SendOnTransportLayer(int Size)
		{
			byte PaddingSize = 0;
			int pSize = 0;
			byte[] Mac = null;
			int blockSize = 0;
			byte[] tempArray = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
				DoDebug("Executing SSH2SendOnTransportLayer", 2);
			FSSH2ServerLastMessage = FOutBuffer[5];
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
				DoDebug("Sent command: " + SBStrUtils.__Global.IntToStr(FSSH2ServerLastMessage), 1);
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendOnTransportLayer", FOutBuffer, 5, Size);
			try
			{
				// Compression runs only once established and after zlib is set up. On failure the
				// connection closes with reason 6 and nothing is sent. On success, Size becomes
				// the compressed length.
				if (((FSSH2Params.CompAlgorithmCS == 1) || (FSSH2Params.CompAlgorithmCS == 2)) && (FSSH2State == TSBSSHState.ssEstablished) && FZlibInitialized)
				{
					try
					{
						SBUtils.__Global.SetLength(ref tempArray, Size);
						SBUtils.__Global.SBMove(FOutBuffer, 5, tempArray, 0, Size);
						SSH2CompressPacket(tempArray, ref tempArray, ref pSize);
						SBUtils.__Global.SBMove(tempArray, 0, FOutBuffer, 5, pSize);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						DoError(106);
						CloseByError(6, E.Message);
						return;
					}
					Size = pSize;
				}
				blockSize = __Global.Max(8, FSSH2Params.EncCSBlockSize);
				// Padding aligns the packet to blockSize, which is at least 8. For encryption
				// codes 31 to 36 or MAC codes 19 and 20, the 4-byte length field is left out of
				// the alignment. Example with block 16 and Size 20: the usual rule gives
				// 16-(25%16)=7, so 5+20+7=32; the other rule gives 16-(21%16)=11, so 1+20+11=32.
				if ((FSSH2State == TSBSSHState.ssEstablished) && ((FEncryptionAlgorithmCS == 31) || (FEncryptionAlgorithmCS == 32) || (FEncryptionAlgorithmCS == 33) || (FEncryptionAlgorithmCS == 34) || (FEncryptionAlgorithmCS == 35) || (FEncryptionAlgorithmCS == 36) || (FMacAlgorithmCS == 19) || (FMacAlgorithmCS == 20)))
				{
					PaddingSize = (byte)(blockSize - ((Size + 1) % blockSize));
				}
				else
				{
					PaddingSize = (byte)(blockSize - ((Size + 5) % blockSize));
				}
				// At least 4 padding bytes are required. Example: block 8 and Size 10 give
				// 8-(15%8)=1, which is raised to 9 for a total of 24.
				if (PaddingSize < 4)
					PaddingSize = (byte)(PaddingSize + blockSize);
				// The big-endian length covers the padding-size byte, the payload and the padding,
				// but not itself or the MAC.
				FOutBuffer[0] = (byte)((Size + PaddingSize + 1) >> 24);
				FOutBuffer[1] = (byte)(((Size + PaddingSize + 1) >> 16) & 255);
				FOutBuffer[2] = (byte)(((Size + PaddingSize + 1) >> 8) & 255);
				FOutBuffer[3] = (byte)((Size + PaddingSize + 1) & 255);
				FOutBuffer[4] = PaddingSize;
				// Padding is zeroed here and replaced with random bytes only once established, so
				// packets sent before that carry zero padding.
				SBUtils.__Global.FillChar(FOutBuffer, PaddingSize, (byte)0, 5 + Size);
				if (FSSH2State == TSBSSHState.ssEstablished)
				{
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperLifetimeLevel.ldlNone)
					{
						DoDebug("Encrypting data: ", 3);
						DoDebug(FormatBuf(FOutBuffer, 5 + Size + PaddingSize), 3);
					}
					Int32 tempForLimit1 = (Int32)(PaddingSize - 1);
					for (pSize = 0; pSize <= tempForLimit1; pSize++)
					{
						FOutBuffer[5 + Size + pSize] = (byte)SBRandom.__Global.SBRndGenerate(255u);
					}
					Mac = SSH2EncryptPacket(FOutBuffer, ref FOutBuffer, 5 + Size + PaddingSize);
				}
				// The sequence number advances for every packet, whether encrypted or not.
				FSSH2ServerSequenceNumber = FSSH2ServerSequenceNumber + 1;
				if ((FSSH2State == TSBSSHState.ssEstablished) && (FSSH2Params.MacAlgorithmSC != 4))
				{
					SBUtils.__Global.SBMove(Mac, 0, FOutBuffer, 5 + Size + PaddingSize, ((Mac != null) ? Mac.Length : 0));
					if (FObfuscatePackets)
					{
						ObfuscateOutput(FOutBuffer, 0, 5 + Size + PaddingSize + ((Mac != null) ? Mac.Length : 0));
					}
					DoSend(FOutBuffer, 5 + Size + PaddingSize + ((Mac != null) ? Mac.Length : 0));
				}
				else
				{
					if (FObfuscatePackets)
					{
						ObfuscateOutput(FOutBuffer, 0, 5 + Size + PaddingSize);
					}
					DoSend(FOutBuffer, 5 + Size + PaddingSize);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Mac);
				SBUtils.__Global.ReleaseArray(ref tempArray);
			}
		}	
	}
}
